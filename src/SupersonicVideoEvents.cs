/*
 * Attaches the PT_Ads rewarded-video handlers to the static SupersonicEvents while this component
 * is enabled, and detaches them when it is disabled. Both steps are skipped while PT_Ads reports
 * ads as not initialised. Reset detaches all eight handlers regardless of that flag; removing a
 * handler that is not attached does nothing.
 */
using UnityEngine;

public class SupersonicVideoEvents : MonoBehaviour
{
    void OnEnable()
    {
        if (!PT_Ads.DidAdsInitialize()) { return; }
        // Each enabled instance adds its own copy of every handler. Keep one enabled at a time, or
        // callbacks such as the reward grant run once per copy.
        SupersonicEvents.onRewardedVideoInitSuccessEvent += PT_Ads.RewardedVideoInitSuccessEvent;
        SupersonicEvents.onRewardedVideoInitFailEvent += PT_Ads.RewardedVideoInitFailEvent;
        SupersonicEvents.onRewardedVideoAdOpenedEvent += PT_Ads.RewardedVideoAdOpenedEvent;
        SupersonicEvents.onRewardedVideoAdRewardedEvent += PT_Ads.RewardedVideoAdRewardedEvent;
        SupersonicEvents.onRewardedVideoAdClosedEvent += PT_Ads.RewardedVideoAdClosedEvent;
        SupersonicEvents.onVideoAvailabilityChangedEvent += PT_Ads.VideoAvailabilityChangedEvent;
        SupersonicEvents.onVideoStartEvent += PT_Ads.VideoStartEvent;
        SupersonicEvents.onVideoEndEvent += PT_Ads.VideoEndEvent;
    }

    void OnDisable()
    {
        if(!PT_Ads.DidAdsInitialize()){ return; }
        SupersonicEvents.onRewardedVideoInitSuccessEvent -= PT_Ads.RewardedVideoInitSuccessEvent;
        SupersonicEvents.onRewardedVideoInitFailEvent -= PT_Ads.RewardedVideoInitFailEvent;
        SupersonicEvents.onRewardedVideoAdOpenedEvent -= PT_Ads.RewardedVideoAdOpenedEvent;
        SupersonicEvents.onRewardedVideoAdRewardedEvent -= PT_Ads.RewardedVideoAdRewardedEvent;
        SupersonicEvents.onRewardedVideoAdClosedEvent -= PT_Ads.RewardedVideoAdClosedEvent;
        SupersonicEvents.onVideoAvailabilityChangedEvent -= PT_Ads.VideoAvailabilityChangedEvent;
        SupersonicEvents.onVideoStartEvent -= PT_Ads.VideoStartEvent;
        SupersonicEvents.onVideoEndEvent -= PT_Ads.VideoEndEvent;
    }

    /// <summary>
    /// Static, so the subscriptions can be cleared without any instance of this component.
    /// </summary>
    public static void Reset(){
        SupersonicEvents.onRewardedVideoInitSuccessEvent -= PT_Ads.RewardedVideoInitSuccessEvent;
        SupersonicEvents.onRewardedVideoInitFailEvent -= PT_Ads.RewardedVideoInitFailEvent;
        SupersonicEvents.onRewardedVideoAdOpenedEvent -= PT_Ads.RewardedVideoAdOpenedEvent;
        SupersonicEvents.onRewardedVideoAdRewardedEvent -= PT_Ads.RewardedVideoAdRewardedEvent;
        SupersonicEvents.onRewardedVideoAdClosedEvent -= PT_Ads.RewardedVideoAdClosedEvent;
        SupersonicEvents.onVideoAvailabilityChangedEvent -= PT_Ads.VideoAvailabilityChangedEvent;
        SupersonicEvents.onVideoStartEvent -= PT_Ads.VideoStartEvent;
        SupersonicEvents.onVideoEndEvent -= PT_Ads.VideoEndEvent;

    }
}
