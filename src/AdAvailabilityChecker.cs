/*
 * Sets a UI Button's interactable state each time this component is enabled, based on whether the
 * ad type chosen in the Inspector can be shown right now. Rewarded video also needs m_adsEnabled
 * to be on.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdAvailabilityChecker : MonoBehaviour {

    enum AdType{
        Interstitial,
        OfferedWall,
        RewardedVideo
    }

    [SerializeField]
    private int m_type;

    [SerializeField]
    private bool m_adsEnabled;

    void OnEnable(){
        Button button = this.GetComponent<Button>();
        // m_type maps by position: 0 is Interstitial, 1 is OfferedWall and 2 is RewardedVideo. Any
        // other value matches no case and leaves the button as it was.
        AdType type = (AdType)m_type;

        switch(type){
            case AdType.Interstitial:
            if(PT_Ads.IsInterstitialAvailable()){
                button.interactable =true;
            }else{
                button.interactable = false;
            }
            break;

            case AdType.OfferedWall:
            if(PT_Ads.IsShowOfferWallAvailable()){
                button.interactable = true;
            }else{
                button.interactable = false;
            }
            break;

            case AdType.RewardedVideo:
            if(m_adsEnabled){
                if(PT_Ads.IsRewardVideoAvailable()){
                    button.interactable =true;
                }else{
                    button.interactable = false;
                }
            }else{
                button.interactable = false;
            }
            break;
        }
    }

}
