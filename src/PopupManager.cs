/*
 * Shows and hides UI panels kept in an inspector list and fills their texts, images and toggles
 * from game data. It tracks one main panel and one sub panel, so showing a new panel deactivates
 * the one it replaces. Each panel's Popup key ("regular", "medium", "shop", "equip") decides which
 * backdrop or overlay comes with it and whether an Animator bool is set. Closing runs through the
 * hidePopup coroutine, so the tracking fields change only when it resumes, and 0.2 seconds later
 * when an equip panel is animating out. setOnboardTutorialPanel fills its panel and then opens it
 * through ShowOnIndex.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Scene-wide manager for pop-up panels: tracks one main panel and one sub panel, and toggles
/// shared overlays by fixed POPUP indexes into popupList (mediumPanel as the sub panel backdrop,
/// panelOverlay, popupOverlay and mediumPanelOverlay as overlays).
/// </summary>
public class PopupManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake, so the last instance to wake is the one other scripts reach, such as
    /// ResidentManager opening the tutorial panel.
    /// </summary>
    public static PopupManager Instance;

    //Pop-up Values
    public enum POPUP
    {
        /// <summary>
        /// The integer value of each entry is used as an index into popupList, so the inspector
        /// order must follow this enum. For example, mediumPanel is 15, so popupList[15] must be
        /// the medium backdrop.
        /// </summary>
        returnToMenu, saveMePanel, upgradePanel, descriptionPanel, upgradeConfirmPanel, insufficientPanel, equipPanel, buySlotPanel, buyPantyPointsPanel, deleteSlotPanel, 
        openBldgPanel, pantyObtainedPanel, outOfSlotsPanel, pantyPurchasedPanel, rejectPantyPanel, mediumPanel, OutOfGrannyPanty, ConfirmBuyGP, GainGP, NoVideoPanel, 
        shopPanel, GainPP, LoadingOverlay, optionsPanel, creditsPanel, logPanel, panelOverlay, pantyInfoPanel, gpInfoPanel, onboardTutorialPanel, popupOverlay, comingSoonPanel,
        mediumPanelOverlay, quitPanel, maxGPPanel, maxPPPanel, continuePurchasePanel
    }

    /// <summary>
    /// Each value's integer is an index into popupListAnim, so the two must keep the same order.
    /// </summary>
    public enum POPUP_ANIM
    {
        upgrade, description, equip
    }

    /// <summary>
    /// Null when nothing is tracked. A "medium" panel opened through Show is held in both fields at
    /// once.
    /// </summary>
    private GameObject currentPopup;
    private GameObject currentSubPopup;


    /// <summary>
    /// Only Start touches this field. The animation methods fetch the Animator on this GameObject
    /// with GetComponent.
    /// </summary>
    [SerializeField]
    private Animator animator;

    /// <summary>
    /// Every entry is expected to carry a Popup component, because each Show and Hide path reads
    /// its key without a null check.
    /// </summary>
    [SerializeField]
    private List<GameObject> popupList;

    /// <summary>
    /// These are Animator bool parameter names, looked up by POPUP_ANIM value. For example,
    /// POPUP_ANIM.equip is 2, which maps to "equip".
    /// </summary>
    private string[] popupListAnim = { "upgrade", "description", "equip" };

    [SerializeField]
    //For Description Popup
    Text descPopup_title;

    [SerializeField]
    Text descPopup_desc;

    [SerializeField]
    Text descPopup_effect;

    [SerializeField]
    //For Upgrade Popup
    private Text upgradePopup_title;

    [SerializeField]
    private Text upgradePopup_desc;

    [SerializeField]
    private Text upgradePopup_cost;

    [SerializeField]
    private Text upgradePopup_chance;

    [SerializeField]
    private GameObject upgradePopup_btn;

    [SerializeField]
    private GameObject upgradePopup_amount;

    [SerializeField]
    private GameObject upgradePopup_locked;

    [SerializeField]
    //For Upgrade Confirm Popup
    private Text upgradeConfirm_cost;

    [SerializeField]
    //For Slot Popup
    private Text slotPopup_title;

    [SerializeField]
    private Text slotPopup_desc;

    [SerializeField]
    private Text slotPopup_effect;

    [SerializeField]
    private Text slotPopup_cost;

    [SerializeField]
    //For Building Open Popup
    Text buildingOpen_name;

    [SerializeField]
    Text buildingOpen_cost;

    [SerializeField]
    //For Granny Panty Confirmation Popup
    private Text gp_quantity;

    [SerializeField]
    private Text gp_price;

    [SerializeField]
    //For Granny Panty Gain Popup
    private Text gain_quantity;

    [SerializeField]
    //For Panty Points Gain Popup
    private Text gain_pp_quantity;

    [SerializeField]
    //For Save Me Panel
    private Text save_quantity;

    [SerializeField]
    //For Panty Obtained Panel
    private Text panty_obtained_name;

    [SerializeField]
    private Image panty_obtained_image;

    [SerializeField]
    //For Out Of Slots Panel
    private Image outOfSlots_image;

    [SerializeField]
    private Text outOfSlots_name;

    [SerializeField]
    private Text outOfSlots_desc;

    [SerializeField]
    private Text outOfSlots_cost;

    [SerializeField]
    //For Reject Panty Panel
    private Image rejectPanty_image;

    [SerializeField]
    private Text rejectPanty_name;

    [SerializeField]
    private Text rejectPanty_desc;

    [SerializeField]
    //For Out of Panty Points Panel
    private Text outOfPantyPoints;

    [SerializeField]
    //For Buy Panty Points Panel
    private Text buyPantyPoints;

    [SerializeField]
    //For IAP Debug Log Panel
    private Text iapLog;

    [SerializeField]
    //For Panty Onboard Tutorial Panel
    private Text onboardTutorial_desc;

    [SerializeField]
    private Text onboardTutorial_title;

    [SerializeField]
    private Image onboardTutorial_img;

    [SerializeField]
    private Text onboardTutorial_header;

    [SerializeField]
    private Toggle pause_toggleSfx;

    [SerializeField]
    private Toggle pause_toggleBgm;

    [SerializeField]
    private Toggle settings_toggleSfx;

    [SerializeField]
    private Toggle settings_toggleBgm;

    [SerializeField]
    //For Debug Log
    private Text text_log;

    /// <summary>
    /// These mirror whether a tracked main or sub panel is up. The hide coroutine clears them only
    /// after its delay.
    /// </summary>
    bool isPopupOpen;
    bool isSubPopupOpen;

    /// <summary>
    /// Filled only by setUpgradePopup and read back through the panty and pantystats properties.
    /// </summary>
    PantyItem currentPantyItem;
    PantyStats currentPantyStats;

    public PantyItem panty
    {
        get { return this.currentPantyItem; }
    }

    public PantyStats pantystats
    {
        get { return this.currentPantyStats; }
    }

    #region Properties
    /// <summary>
    /// The public setter lets outside code flip the flag without any panel being shown or hidden.
    /// </summary>
    public bool popupOpen
    {
        get { return this.isPopupOpen; }
        set { this.isPopupOpen = value; }
    }

    public bool subpopupOpen
    {
        get { return this.isSubPopupOpen; }
    }
    #endregion

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// The serialized animator must be assigned, or enabling it throws here.
    /// </summary>
    void Start() {
        currentPopup = null;
        isPopupOpen = false;
        isSubPopupOpen = false;
        animator.enabled = true;
    }

    /// <summary>
    /// Swaps the tracked main panel for this one and always hides the tracked sub panel. The key
    /// then decides whether the medium backdrop and mediumPanelOverlay are on or off.
    /// </summary>
    public void Show(GameObject popup) {
        // This is set before the same-panel check, so re-showing the current panel still marks a
        // popup as open.
        isPopupOpen = true;
        //if this is the same popup, ignore
        if (currentPopup == popup) {
            return;
        }
       
        if (currentPopup == null) {
            popup.SetActive(true);
            currentPopup = popup;
        } else {
            currentPopup.SetActive(false);
            popup.SetActive(true);
            currentPopup = popup;
        }

        //If sub popup is opened, hide sub popup
        if (currentSubPopup != null) {
            // Only the GameObject is hidden and the flag cleared. The field itself is left for the
            // key checks below to overwrite or keep.
            currentSubPopup.SetActive(false);
            isSubPopupOpen = false;
        }

        // A "medium" panel shown here is tracked as both the main and the sub panel, and brings in
        // the mediumPanel backdrop and mediumPanelOverlay.
        if (popup.GetComponent<Popup>().key == "medium") {
            currentSubPopup = popup;
            popupList[(int)POPUP.mediumPanel].SetActive(true);
            isSubPopupOpen = true;
            ShowOnForce((int)POPUP.mediumPanelOverlay);
        } else {
            // Any other key clears the backdrop and mediumPanelOverlay but leaves currentSubPopup
            // pointing at the panel hidden above.
            popupList[(int)POPUP.mediumPanel].SetActive(false);
            isSubPopupOpen = false;
            HideMainSpecific((int)POPUP.mediumPanelOverlay);
        }

        //Show different animation if popup is equip
        if (popup.GetComponent<Popup>().key == "equip") {
            // Only "equip" gets a show animation. Hide later sets the same bool to false.
            popupShowAnim(popup.GetComponent<Popup>().key);
        }
    }

    /// <summary>
    /// The Popup key selects the path. "regular" swaps the main panel and adds mediumPanelOverlay.
    /// "medium" and "shop" swap only the sub panel and turn on the backdrop. Any other key, such as
    /// "equip", swaps the main panel with no overlay.
    /// </summary>
    public void ShowOnIndex(int index) {
        if (popupList[index].GetComponent<Popup>().key == "regular") {
            GameObject popup = popupList[index];
            isPopupOpen = true;
            if (currentPopup == null) {
                popup.SetActive(true);
                currentPopup = popup;
            } else {
                currentPopup.SetActive(false);
                popup.SetActive(true);
                currentPopup = popup;
            }

            // A regular panel brings mediumPanelOverlay but not the medium backdrop.
            ShowOnForce((int)POPUP.mediumPanelOverlay);
        } else if (popupList[index].GetComponent<Popup>().key == "medium") {
            // A medium panel replaces the tracked sub panel and leaves any main panel open
            // underneath.
            if (currentSubPopup != null) {
                currentSubPopup.SetActive(false);
            }
            currentSubPopup = popupList[index];
            currentSubPopup.SetActive(true);
            popupList[(int)POPUP.mediumPanel].SetActive(true);
            isSubPopupOpen = true;

            ShowOnForce((int)POPUP.mediumPanelOverlay);
        } else if (popupList[index].GetComponent<Popup>().key == "shop") {
            if (currentSubPopup != null) {
                currentSubPopup.SetActive(false);
            }
            currentSubPopup = popupList[index];
            currentSubPopup.SetActive(true);
            popupList[(int)POPUP.mediumPanel].SetActive(true);
            isSubPopupOpen = true;

            // Shop panels use popupOverlay instead of mediumPanelOverlay, and Hide clears both of
            // them.
            ShowOnForce((int)POPUP.popupOverlay);
        } else {
            // Panels with any other key, "equip" included, become the main panel with no backdrop
            // or overlay.
            GameObject popup = popupList[index];
            isPopupOpen = true;
            if (currentPopup == null) {
                popup.SetActive(true);
                currentPopup = popup;
            } else {
                currentPopup.SetActive(false);
                popup.SetActive(true);
                currentPopup = popup;
            }
        }

        //Show different animation if popup is equip
        if (popupList[index].GetComponent<Popup>().key == "equip") {
            popupShowAnim(popupList[index].GetComponent<Popup>().key);
        }
    }

    //for sub popup
    public void ShowSubPopup(int index) {
        // Does nothing unless the key is "medium". Unlike ShowOnIndex, it also closes and untracks
        // the main panel, so only the sub panel stays up.
        if (popupList[index].GetComponent<Popup>().key == "medium") {
            if (currentSubPopup != null) {
                currentSubPopup.SetActive(false);
            }
            currentSubPopup = popupList[index];
            currentSubPopup.SetActive(true);
            popupList[(int)POPUP.mediumPanel].SetActive(true);
            isSubPopupOpen = true;
            // Once this runs, popupOpen reads false while subpopupOpen reads true.
            if (currentPopup != null) {
                currentPopup.SetActive(false);
                currentPopup = null;
                isPopupOpen = false;
            }

            ShowOnForce((int)POPUP.mediumPanelOverlay);
        }
    }

    //for opening panel inside the panel
    public void ShowWithoutHide(int index) {
        // For "medium" or "shop" keys, this tracks the panel as the sub panel and leaves the main
        // panel visible. For any other key, the panel is only activated at the end, untracked, so
        // Hide will not close it.
        if (popupList[index].GetComponent<Popup>().key == "medium") {
            if (currentSubPopup != null) {
                currentSubPopup.SetActive(false);
            }
            currentSubPopup = popupList[index];
            popupList[(int)POPUP.mediumPanel].SetActive(true);
            isSubPopupOpen = true;

            ShowOnForce((int)POPUP.mediumPanelOverlay);
        } else if (popupList[index].GetComponent<Popup>().key == "shop") {
            if (currentSubPopup != null) {
                currentSubPopup.SetActive(false);
            }
            currentSubPopup = popupList[index];
            popupList[(int)POPUP.mediumPanel].SetActive(true);
            isSubPopupOpen = true;

            ShowOnForce((int)POPUP.popupOverlay);
        }
        
        // This runs after the old sub panel was hidden. Re-opening the current sub panel therefore
        // deactivates it and then activates it again.
        popupList[index].SetActive(true);
    }


    /// <summary>
    /// Activates without touching the tracking fields. Hiding the panel again goes through
    /// HideMainSpecific or the hide coroutine.
    /// </summary>
    public void ShowOnForce(int index) {
        if (!popupList[index].activeSelf) {
            popupList[index].SetActive(true);
        }
    }

    public void Hide() {
       
        float waitDelay = 0f;

        // If main or sub panel is trying to closed, close with delay to prevent visual bug
        if (currentPopup != null && currentPopup.GetComponent<Popup>().key == "equip") {
            // Sets the equip Animator bool to false and waits 0.2 seconds so the hide animation
            // can play before the panel is deactivated.
            popupHideAnim(currentPopup.GetComponent<Popup>().key);
            waitDelay = 0.2f;
        }

        if (currentSubPopup != null && currentSubPopup.GetComponent<Popup>().key == "equip") {
            popupHideAnim(currentSubPopup.GetComponent<Popup>().key);
            waitDelay = 0.2f;
        }

        // A null index means closing everything that is tracked. The tracking fields and popupOpen
        // stay as they are until the coroutine resumes.
        StartCoroutine(hidePopup(null, waitDelay));
    }

    //Hide other panels rather than the current (ex. Slot Panel needed hide per cases)
    public void HideSpecific(int index)
    {
        // The changes land when the coroutine resumes, not during this call. The tracked sub panel
        // is closed as well.
        StartCoroutine(hidePopup(index, 0f));
    }

    /// <summary>
    /// Counterpart of ShowOnForce. It deactivates the entry and leaves the tracking fields
    /// untouched.
    /// </summary>
    public void HideMainSpecific(int index) {
        if (popupList[index].activeSelf) {
            popupList[index].SetActive(false);
        }
    }

    public void HideWithoutDelay() {
        // Skipped when only a sub panel is tracked, so a lone sub panel stays open.
        if (currentPopup != null) {
            StartCoroutine(hidePopup(null, 0));
        }
    }

    IEnumerator hidePopup(int? index, float waitDelay) {
        // Even with a delay of zero, everything below runs only after the coroutine resumes.
        yield return new WaitForSeconds(waitDelay);

        if (index == null) {
            if (currentPopup != null) {
                currentPopup.SetActive(false);
                currentPopup = null;
                isPopupOpen = false;

            }

            if (currentSubPopup != null) {
                currentSubPopup.SetActive(false);
                currentSubPopup = null;
                isSubPopupOpen = false;
                // The backdrop goes off only when a sub panel was tracked. Both overlays below are
                // cleared in either case.
                popupList[(int)POPUP.mediumPanel].SetActive(false);
            }

            // Clears the overlays that ShowOnIndex, ShowSubPopup and ShowWithoutHide turn on.
            HideMainSpecific((int)POPUP.mediumPanelOverlay);
            HideMainSpecific((int)POPUP.popupOverlay);
        } else {
            // If the index names the tracked main panel, it is deactivated here, but currentPopup
            // and popupOpen are left unchanged.
            if(popupList[(int)index].activeSelf)
            {
                popupList[(int)index].SetActive(false);
            }

            // The tracked sub panel is always closed here, with its backdrop, even when the index
            // names a different panel.
            if(currentSubPopup != null)
            {
                currentSubPopup.SetActive(false);
                currentSubPopup = null;
                isSubPopupOpen = false;
                popupList[(int)POPUP.mediumPanel].SetActive(false);
            }

            // The key of the indexed panel, not of the tracked sub panel, decides which overlay is
            // cleared.
            if (popupList[(int)index].GetComponent<Popup>().key == "medium")
            {
                popupList[(int)POPUP.mediumPanel].SetActive(false);
                isSubPopupOpen = false;

                // While paused, mediumPanelOverlay is kept up because the pause screen is still
                // using it.
                if(GameController.Instance.state != GameController.STATE.paused) 
                {
                    HideMainSpecific((int)POPUP.mediumPanelOverlay);
                }
            }
            else if (popupList[(int)index].GetComponent<Popup>().key == "shop")
            {
                // Shop panels come with popupOverlay, so that is the overlay removed here.
                popupList[(int)POPUP.mediumPanel].SetActive(false);
                isSubPopupOpen = false;
                HideMainSpecific((int)POPUP.popupOverlay);
            }

            
        }
    }

    /// <summary>
    /// Only clears the tracking and popupOverlay and mediumPanelOverlay; the panels themselves and
    /// the mediumPanel backdrop stay as they are.
    /// </summary>
    public void reset()
    {
        currentPopup = null;
        currentSubPopup = null;
        isPopupOpen = false;
        isSubPopupOpen = false;
        HideMainSpecific((int)POPUP.popupOverlay);
        HideMainSpecific((int)POPUP.mediumPanelOverlay);
    }

    /*---SETTERS FOR PANELS---*/
    //Setter for sound and music toggle
    public void setSettingsPopup() {
       

        // PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install shows both toggles
        // off. The settings and pause toggles always end up matching. Setting isOn raises
        // onValueChanged when the value actually changes.
        if (PlayerPrefs.GetInt("isBGM") == 1) {
            settings_toggleBgm.isOn = true;
            pause_toggleBgm.isOn = true;
        } else {
            settings_toggleBgm.isOn = false;
            pause_toggleBgm.isOn = false;
        }

        if (PlayerPrefs.GetInt("isSFX") == 1) {
            settings_toggleSfx.isOn = true;
            pause_toggleSfx.isOn = true;
        } else {
            settings_toggleSfx.isOn = false;
            pause_toggleSfx.isOn = false;
        }
    }

    //Setter for Description Popup
    public void setDescPopup(PantyItem panty) {
        descPopup_title.text = panty.name;
        descPopup_desc.text = panty.description;
    }

    //Setter for Upgrade Popup
    public void setUpgradePopup(PantyItem panty, PantyStats pantyStats) {
        // The building key is built from the menu's build index. For example, buildIndex 3 gives
        // "building_3".
        int _index = MenuController.Instance.buildIndex;
        BuildingContainer.BuildingData _data = DataManager.Instance.getBuildingData("building_" + _index);
        BuildingStatsContainer.BuildingStats _stats = DataManager.Instance.getStatsData("building_" + _index);
        // Fresh stats are fetched by id, and these, not the passed pantyStats, are cached and
        // shown.
        PantyStats _currPantyStats = DataManager.Instance.getPantyStatsData(pantyStats.id);

        currentPantyItem = panty;
        currentPantyStats = _currPantyStats;

        // The title is always masked, whatever the panty.
        upgradePopup_title.text = "???";

        // Picks the article by chance. For example, pChance 85 with floors 3 to 7 gives "Has an
        // 85% chance to appear at floors 3 to 7.", while 50 gives "Has a 50% chance…".
        if(currentPantyStats.pChance >= 80 && currentPantyStats.pChance <= 89)
        {
            upgradePopup_desc.text = "Has an " + currentPantyStats.pChance + "% chance to appear at floors " + panty.floorMin + " to " + panty.floorMax + ".";
        }
        else
        {
            upgradePopup_desc.text = "Has a " + currentPantyStats.pChance + "% chance to appear at floors " + panty.floorMin + " to " + panty.floorMax + ".";
        }

        // A locked building and a maxed-out panty give the same view: amount hidden, locked shown,
        // button disabled. The chance and cost texts keep whatever values they held before.
        if (_stats.locked)
        {
            upgradePopup_amount.SetActive(false);
            upgradePopup_locked.SetActive(true);
            upgradePopup_btn.GetComponent<Button>().interactable = false;
        }
        else if (currentPantyStats.maxedOut)
        {
            upgradePopup_amount.SetActive(false);
            upgradePopup_locked.SetActive(true);
            upgradePopup_btn.GetComponent<Button>().interactable = false;
        }
        else
        {
            upgradePopup_amount.SetActive(true);
            upgradePopup_locked.SetActive(false);
            upgradePopup_chance.text = "INCREASE TO " + currentPantyStats.chance + "% CHANCE";
            upgradePopup_cost.text = currentPantyStats.cost.ToString();
            // The confirm panel's cost is filled at the same time, so it matches the upgrade panel
            // without a setter of its own.
            upgradeConfirm_cost.text = currentPantyStats.cost.ToString();
            upgradePopup_btn.GetComponent<Button>().interactable = true;
        }

    }

    //Setter for Buy Slot Cost
    public void setSlotPopupCost(SlotData slot) {
        // Concatenating with an empty string turns the numeric cost into text.
        slotPopup_cost.text = slot.cost + "";
    }

    //Setter for Panty Inventory Description
    public void setSlotPopup(SlotData slot) {
        // The checks run in order. A null slot shows the inventory intro, a set slot shows its own
        // data, and an unset slot shows available or locked. A slot with set true never reaches
        // the available text.
        if (slot == null) {
            slotPopup_title.text = "Panty Inventory";
            slotPopup_desc.text = "Welcome to oh my awesome panty collection";
            slotPopup_effect.text = "Pick your headgear";
        }
        else if (slot.set) {
            slotPopup_title.text = slot.name;
            slotPopup_desc.text = slot.description;
            slotPopup_effect.text = slot.effect;
        }
        else if (slot.available) {
            slotPopup_title.text = "Pocket available!";
            slotPopup_desc.text = string.Empty;
            slotPopup_effect.text = "Grab those panties now!";
        }
        else {
            slotPopup_title.text = "Pocket locked!";
            slotPopup_desc.text = string.Empty;
            slotPopup_effect.text = "This pocket is locked";
        }
    }

    //Setter for Building Open Popup
    public void setOpenBldgPopup(BuildingContainer.BuildingData building)
    {
        // For example, a building named "Mall" shows "Open Mall?".
        buildingOpen_name.text = "Open " + building.name + "?";
        buildingOpen_cost.text = building.cost.ToString();
    }

    //For Granny Panty confirmation panel
    public void setConfirmGP(ShopItemScript item)
    {
        gp_quantity.text = item.quantity.ToString();
        gp_price.text = item.price.ToString();
    }

    //For Granny Panty gain panel
    public void setGainPopup(int quantity)
    {
        gain_quantity.text = quantity.ToString();
    }

    public void setGainPPPopupQuantity(int quantity) {
        gain_pp_quantity.text = quantity.ToString();
    }

    //For Save Me panel
    public void setSaveMePopup(int quantity)
    {
        save_quantity.text = quantity.ToString();
    }

    public void setSaveMePanel()
    {
        // Unlike setSaveMePopup, this reads the current granny panty count from DataManager
        // instead of taking a quantity.
        save_quantity.text = DataManager.Instance.grannyPanty.ToString();
    }

    //Run Animation for Panels
    public void popupRunAnim(POPUP_ANIM anim, bool state) {
        // Maps the enum to its parameter name through popupListAnim. For example,
        // POPUP_ANIM.upgrade sets the "upgrade" bool.
        gameObject.GetComponent<Animator>().SetBool(popupListAnim[(int)anim], state);
    }

    public void popupShowAnim(string key) {
        // The key string is used directly as the Animator parameter name, so a key with no
        // matching bool has no effect on the animation.
        gameObject.GetComponent<Animator>().SetBool(key, true);
    }

    public void popupHideAnim(string key) {
        gameObject.GetComponent<Animator>().SetBool(key, false);
    }

    public void setPantyObtainedPanel(Sprite p_sprite, string p_name)
    {
        panty_obtained_image.sprite = p_sprite;
        panty_obtained_name.text = p_name;
    }

    public void setOutOfSlotsPanel(Sprite p_sprite, string p_name, string p_desc, int p_cost)
    {
        outOfSlots_image.sprite = p_sprite;
        outOfSlots_name.text = p_name;
        outOfSlots_desc.text = p_desc;
        outOfSlots_cost.text = p_cost.ToString();
    }

    public void setRejectPantyPanel(Sprite p_sprite, string p_name, string p_desc)
    {
        rejectPanty_image.sprite = p_sprite;
        rejectPanty_name.text = p_name;
        rejectPanty_desc.text = p_desc;
    }

    public void setOutOfPantyPointsPanel(int p_points)
    {
        outOfPantyPoints.text = p_points.ToString();
    }

    public void setBuyPantyPointsPanel(int p_points)
    {
        buyPantyPoints.text = p_points.ToString();
    }

    public void setLogPanel(string p_text)
    {
        iapLog.text = p_text;
    }

    public void setOnboardTutorialPanel(Sprite p_sprite, string p_header, string p_title, string p_desc, Color p_color)
    {
        onboardTutorial_img.sprite = p_sprite;
        // The header and title are upper-cased, and only the header takes the given colour. The
        // description is left as passed.
        onboardTutorial_header.text = p_header.ToUpper();
        onboardTutorial_header.color = p_color;
        onboardTutorial_title.text = p_title.ToUpper();
        onboardTutorial_desc.text = p_desc;
            
        // ShowOnIndex then routes the tutorial panel by its Popup key, like any other index.
        MenuController.Instance.HideGameUI();
        // The game UI is hidden first.
        ShowOnIndex((int)POPUP.onboardTutorialPanel);
    }

    public void toggleOverlay(bool p_toggle) {
        if (p_toggle) {
            // panelOverlay is used only here, apart from the hide paths, which leave it alone.
            ShowOnForce((int)POPUP.panelOverlay);
        } else {
            HideMainSpecific((int)POPUP.panelOverlay);
        }
    }

    //THIS IS FOR GIFT DEBUGGING
    public void resetScrollPosition(Transform scrollContent) {
        // Sets the world-space y to -2000 and keeps x and z.
        scrollContent.position = new Vector3(scrollContent.position.x, -2000, scrollContent.position.z);
    }

    public void resetScrollToZero(Transform scrollContent) {
        // Sets the world-space y to -4000 and keeps x and z. The position set is not zero,
        // whatever the method name says.
        scrollContent.position = new Vector3(scrollContent.position.x, -4000, scrollContent.position.z);
    }

    //SET TEXT LOG HERE
    public void setLogText(string p_logText) {
        text_log.text = p_logText;
    }
}
