/*
 * Starts the ad system when the scene starts, using the device identifier as the user id. It
 * forwards button clicks to PT_Ads and passes app pause and resume on to the ad agent.
 */
using UnityEngine;

public class AdsController : MonoBehaviour {

    private string uniqueUserId = string.Empty;
    private string appKey = "YOUR_SUPERSONIC_APP_KEY";

    // Use this for initialization
    void Start () {
        uniqueUserId = SystemInfo.deviceUniqueIdentifier;
        PT_Ads.Start(appKey, uniqueUserId);
    }

    // example of show interstitial
    public void OnClickShowInsterstitial(){
        PT_Ads.ShowInterstitial();
    }

    // example of show offerwall
    public void OnClickShowOfferwall(){
        PT_Ads.ShowOfferWall();
    }

    // example of show rewarded video
    public void OnClickShowRewardedVideo(){
        PT_Ads.ShowRewardedVideo();
    }

    /// <summary>
    /// Calls the agent directly, without the enable, init and connection checks that Ads.on_pause
    /// and on_resume apply.
    /// </summary>
    void OnApplicationPause(bool isPaused) {
        Debug.Log("OnApplicationPause = " + isPaused);
        if (isPaused) {  
            SupersonicMain.Agent.onPause();     
        } else {
            SupersonicMain.Agent.onResume();
        }
    }

}
