/*
 * Holds static ad-system state and wraps the rewarded-video calls on SupersonicMain.Agent, which
 * subclasses reach as protected statics. init stores the app and user ids and records whether
 * setup succeeded. Only when setup succeeds does it start the agent and set up rewarded video.
 * Each later agent call first passes IsAdsAllowed, which needs ads enabled, a successful init and
 * an internet connection at the moment of the call. Logging goes through ads_log and is switched
 * by enable_log_system.
 */
using UnityEngine;

public class Ads {

    private static bool debug_ads = true;
    private static bool enable_ads = true;
    /// <summary>
    /// Starts true, so did_ads_initialise reports true until init runs and overwrites it with the
    /// outcome.
    /// </summary>
    private static bool didAdsInitialise = true;
    private static string app_id;
    private static string user_id;

    private static void ads_log(string p_message){
        if(debug_ads){
            Debug.Log("<Ads> "+p_message);
        }
    }

    /// <summary>
    /// Changing this after init does not undo setup. It only decides whether later IsAdsAllowed
    /// checks pass.
    /// </summary>
    protected static void enable_ads_system(bool condition){
        enable_ads = condition;
        ads_log(" ads system enabled? "+enable_ads);
    }

    protected static bool is_ads_allowed(){
        return enable_ads;
    }

    protected static void enable_log_system(bool condition){
        debug_ads = condition;
        ads_log(" ads logs enabled? "+debug_ads);
    }

    /// <summary>
    /// Each failing condition is logged separately before the combined result, so the log shows
    /// every reason at once.
    /// </summary>
    private static bool IsAdsAllowed(){
        if(!enable_ads)
            ads_log("Error: Ads is disabled.");
        if(!didAdsInitialise)
            ads_log("Error: Ads failed to initialise");
        if(!HasInternet())
            ads_log("Error: Ads failed due to no internet connection.");
        bool allowed = (enable_ads && didAdsInitialise && HasInternet());
        ads_log("Ads Allowed? "+allowed);
        return (allowed);
    }

    private static bool HasInternet(){
        return (Utility.HasInternetConnection());
    }

    protected static bool init(string p_appid, string p_userid){
        ads_log("init: app id and user id received.");
        bool success = true;
        // The ids are stored before any check so that init_rewarded_video, which reads them, sees
        // this call's values.
        app_id = p_appid;
        user_id = p_userid;

        if(!HasInternet()){
            didAdsInitialise = success = false;
            ads_log("Error: Ads failed to initialise due to no internet connection.");
        }else if(is_ads_allowed()){
            ads_log("init success!");
            // This must be set before init_rewarded_video runs, because its IsAdsAllowed check
            // would otherwise fail and skip the agent setup.
            didAdsInitialise = success = true;

            SupersonicMain.Agent.start();
            init_rewarded_video();
        }else{
            // With a connection but ads disabled, setup is skipped and init reports failure.
            didAdsInitialise = success = false;
        }

        return success;
    }

    protected static bool did_ads_initialise(){
        return didAdsInitialise;
    }

    

    protected static void on_resume(){
        ads_log("on resume.");
        if(IsAdsAllowed()){
          SupersonicMain.Agent.onResume();  
        }
    }

    protected static void on_pause(){
        ads_log("on pause.");
        if(IsAdsAllowed()){
            SupersonicMain.Agent.onPause();
        }
    }

    private static void init_rewarded_video(){
        ads_log("init reward video.");
        if(IsAdsAllowed()){
            SupersonicMain.Agent.initRewardedVideo(app_id,user_id);
        }
    }

    protected static void show_rewarded_video(){
        ads_log("show reward video.");
        if(IsAdsAllowed()){
            SupersonicMain.Agent.showRewardedVideo();
        }
    }

    protected static void show_rewarded_video(string placement_name){
        ads_log("show reward video placement: "+placement_name);
         if(IsAdsAllowed()){
            SupersonicMain.Agent.showRewardedVideo(placement_name);
        }
    }

    /// <summary>
    /// Returns false without asking the agent whenever IsAdsAllowed fails.
    /// </summary>
    protected static bool is_reward_video_available(){
        ads_log("is reward video available.");
        bool result = false;
        if(IsAdsAllowed()){
            result = SupersonicMain.Agent.isRewardedVideoAvailable();        
        }
        return result;
    }

    //interstitial
    private static void init_interstitial(){
        ads_log("init interstitial.");
    }

    protected static void show_interstitial(){
        ads_log("show interstitial.");
    }

    protected static bool is_interstitial_ad_available(){
        ads_log("is interstitial available.");
        bool result = false;
        if(IsAdsAllowed()){
        }
        return result;
    }

    //offer wall
    private static void init_offer_wall(){
        ads_log("init offer wall.");
    }

    protected static void show_offer_wall(){
        ads_log("show offer wall.");
    }

    protected static bool is_show_offer_available(){
        bool result = false;
        if(IsAdsAllowed()){
        }
        return result;
    }
}
