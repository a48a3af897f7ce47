/*
 * Public static facade over the protected Ads helpers, plus the handlers that
 * SupersonicVideoEvents attaches to rewarded-video events. Each show call checks availability
 * first. Interstitial and offer wall log an error when unavailable, while rewarded video silently
 * does nothing. The rewarded-video availability check retries Start whenever the initialised flag
 * is false. Among the event handlers, only the rewarded one changes game state.
 */
using UnityEngine;

public class PT_Ads : Ads {

    public static bool DidAdsInitialize(){
        return Ads.did_ads_initialise();
    }

    public static void EnableAds(bool condition){
        Ads.enable_ads_system(condition);
    }

    public static void EnableAdsLogs(bool condition){
        Ads.enable_log_system(condition);
    }

    public static bool Start(string app_id,string user_id){
        return Ads.init(app_id,user_id);
    }

    public static void ShowRewardedVideo(){
        if(IsRewardVideoAvailable()){
            Ads.show_rewarded_video();

            // Logged only after a show request; this needs AnalyticsHandler.Instance to have been
            // assigned by its Awake.
            AnalyticsHandler.Instance.LogSimpleEvent("FREQ_IncentivizedAds");

        }
    }

    public static void CallbackCloseVideoRewardPopup(){
    }

    public static void ShowInterstitial(){
        if(IsInterstitialAvailable()){
            Ads.show_interstitial();
        }else{
            Debug.LogError("PT_Ads: Failed to show interstitial.");
        }
    }

    public static void ShowOfferWall(){
        if(IsShowOfferWallAvailable()){
            Ads.show_offer_wall();
        }else{
            Debug.LogError("PT_Ads: Failed to show offer wall.");
        }
    }

    public static bool IsInterstitialAvailable(){
        return Ads.is_interstitial_ad_available();
    }

    public static bool IsShowOfferWallAvailable(){
        return Ads.is_show_offer_available();
    }

    public static bool IsRewardVideoAvailable(){
        // While init has not succeeded, each check re-runs Start with the device id, so ads can
        // still come up once a connection appears.
        if(DidAdsInitialize()){
            return Ads.is_reward_video_available();
        }else{
            string appkey = "YOUR_SUPERSONIC_APP_KEY";
            string user_id = SystemInfo.deviceUniqueIdentifier;
            Start(appkey,user_id);
            return Ads.is_reward_video_available();
        }
    }

    public static void RewardedVideoInitSuccessEvent(){
        Debug.Log("event reward video init success.");
    }

    public static void RewardedVideoInitFailEvent(SupersonicError error){
        Debug.Log("event reward video init fail.");
    }

    public static void RewardedVideoAdOpenedEvent(){
        Debug.Log("event reward video ad opened.");
    }

    public static void RewardedVideoAdRewardedEvent(SupersonicPlacement placement){
        Debug.Log("event reward video ad rewarded.");
        // Grants the reward. It runs once per subscription, so duplicate handler registrations
        // grant duplicate rewards.
        DataManager.Instance.addVideoReward();
    }

    public static void RewardedVideoAdClosedEvent(){
        Debug.Log("event reward video ad closed.");
    }
    public static void VideoAvailabilityChangedEvent(bool available){
        Debug.Log("event video availability changed..");
    }
    public static void VideoStartEvent(){
        Debug.Log("event video start.");
    }
    public static void VideoEndEvent(){
        Debug.Log("event video end.");
    }
}
