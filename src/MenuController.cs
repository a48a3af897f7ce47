/*
 * Drives the game's UI canvas and the saved point balance, which is the currency and is kept apart
 * from score. Views switch by turning canvasList entries on and off and by playing named
 * uiAnimator states. Start loads the balance and runs a timed intro that ends in GameController's
 * menu state. BuildingSelect starts a run for one building, setBuildingScore closes it, and
 * BackToMenu or ResetUI leave or restart it. Update moves one fill image through two power-up
 * phases: a cooldown that fills it and a use that drains it. The buy methods check the balance
 * against a cost, subtract it, refresh the point texts and save.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This script manages the entire UI Canvas. This has nothing to do with 
/// gameplay-related aspects. This script also serves as the setters and getters
/// for points, which, notably, is different from score. This script also checks
/// if the items selected can be purchased by checking if the player has enough
/// points to do so.
/// </summary>
public class MenuController : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake, so other components reach the controller through MenuController.Instance;
    /// a second MenuController in the scene would overwrite it.
    /// </summary>
    public static MenuController Instance;

    /// <summary>
    /// Set in BuildingSelect. Its int value indexes highscoreList and highFloorList in the score
    /// methods, so it must name the same building as buildingIndex during a run.
    /// </summary>
    private BuildingManager.BUILDING_TYPE buildingType;

    /// <summary>
    /// Each member's int value is an index into canvasList, so the inspector order of canvasList
    /// must follow this declaration order; for example (int)UI.powerBtn is 7 and
    /// (int)UI.powerBtnImage is 12.
    /// </summary>
    public enum UI
    {
        pointsMenu,
        pointsGame,
        back,
        grannyMenu,
        pantyIndicator,
        equipBtn,
        floorIndicator,
        powerBtn,
        backToBaseBtn,
        grannyGame,
        deleteBtn,
        goCollection,
        powerBtnImage
    };

    /// <summary>
    /// Indexes into textList: menu is 0, game 1, shop 2, equip 3. BuildingSelect resets the game
    /// text to "0", and the other three are rewritten together each time the balance changes.
    /// </summary>
    private enum PANTYPOINTS
    {
        menu,
        game,
        shop,
        equip
    }

    public enum POWERUP_IMG
    {
        empty,
        police,
        wings,
        blue_stripped
    }

    private const bool UI_ENABLED = true;

    [SerializeField] private GameObject hiscoreContainer;
    [SerializeField] private GameObject mask;
    /// <summary>
    /// Indexed by toggleBuilding, one GameObject per building.
    /// </summary>
    [SerializeField] private List<GameObject> buildingObjList;
    [SerializeField] private List<Building> buildingList;
    [SerializeField] private Player player;
    [SerializeField] private GameObject player_menu;
    [SerializeField] private List<GameObject> hiscoreImageList;
    [SerializeField] private List<GameObject> canvasList;
    [SerializeField] private List<GameObject> startBtnList;
    /// <summary>
    /// Indexed by buildingIndex in setMaskColor, so it needs one color for every building index.
    /// </summary>
    [SerializeField] private List<Color> maskColorList;
    [SerializeField] private Image powerupImage;
    [SerializeField] private GameObject powerupTimer;
    [SerializeField] private List<Text> textList;
    [SerializeField] private List<Text> hiscoreTextList;
    /// <summary>
    /// lockList, startBtnList, hiscoreImageList and hiscoreTextList are indexed by building in
    /// checkLockedBuildings, so each needs at least as many entries as highscoreList.
    /// </summary>
    [SerializeField] private List<GameObject> lockList;
    [SerializeField] private List<GameObject> pantyCollectionList;
    [SerializeField] private List<GameObject> pantyCounterList;
    /// <summary>
    /// Indexed directly by the equipped powerup's index, with no offset, unlike the headgear sprite
    /// lists.
    /// </summary>
    [SerializeField] private List<Sprite> powerupSpriteList;
    /// <summary>
    /// Slot 0 is the sprite for no equipped powerup, and slot index + 1 holds each powerup, so the
    /// list has one more entry than the powerup index range.
    /// </summary>
    [SerializeField] private List<Sprite> frontHeadgearSpriteList;
    [SerializeField] private List<Sprite> collectionSpriteList;
    [SerializeField] private List<Sprite> collectionLockedSpriteList;
    [SerializeField] private Animator uiAnimator;
    [SerializeField] private Animator overlayAnimator;
    [SerializeField] private Animator busAnimator;
    [SerializeField] private Animator posterAnimator;
    [SerializeField] private GameObject busObj;
    [SerializeField] private GameObject menuHeadgear;
    [SerializeField] private SpriteRenderer menuHeadgearRenderer;
    [SerializeField] private SpriteRenderer collectionsHeadgearRenderer;
    [SerializeField] private Text m_notificationText;
    [SerializeField] private Image m_notificationImage;
    [SerializeField] private List<Sprite> m_notificationSpriteList;
    [SerializeField] private Animator m_bonusPantyAnim;
    [SerializeField] private GameObject m_bonusPantyObj;
    [SerializeField] private ScrollRect m_inventoryScroll;

    /// <summary>
    /// X value that resetScrollPosition writes into a content transform's world position.
    /// </summary>
    private readonly float COLLECTION_SCROLL_BASE_X = 546f;
    private int pantyPoints;
    private int buildingIndex;
    private int floorCount;
    private int pantyPointsGame;
    private int playerFloor;
    /// <summary>
    /// Set to 0 in Start and raised by one for each slot bought through checkPointsForSlot.
    /// </summary>
    private int POCKETS_PER_SESSION;
    /// <summary>
    /// Fill added per second during cooldown, taken straight from the equipped powerup's cooldown
    /// value. For example, 0.25 fills the timer from 0 to 1 in 4 seconds.
    /// </summary>
    private float cooldownSpeed;
    /// <summary>
    /// Reciprocal of the powerup's duration, so draining the timer from 1 to 0 takes duration
    /// seconds. For example, a duration of 5 gives 0.2 per second.
    /// </summary>
    private float powerDuration;
    /// <summary>
    /// True while Update is filling the timer; toggleCooldown sets it and Update clears it when the
    /// fill reaches 1.
    /// </summary>
    private bool powerupCooldown;
    /// <summary>
    /// True while Update is draining the timer; togglePowerup(false) sets it.
    /// </summary>
    private bool powerupInUse;
    /// <summary>
    /// Marks that this run's score has already passed the cached hiscore once, so checkPantyHiscore
    /// shows the notification only once. BackToMenu clears it.
    /// </summary>
    private bool isNewHiscore;
    private bool inShop;
    /// <summary>
    /// Holds one entry for each building index. checkLockedBuildings loops over its length, which
    /// sets how many buildings get locks, buttons and hiscores.
    /// </summary>
    private int[] highscoreList = new int[3];
    /// <summary>
    /// Filled only by setBuildingScore, from playerFloor; nothing here loads it from storage.
    /// </summary>
    private int[] highFloorList = new int[3];
    private ShopItemScript currentShopItem;
    private BuildingContainer.BuildingData buildingData;
    private BuildingStatsContainer.BuildingStats buildingStats;



    #region Setters and Getters

    public BuildingManager.BUILDING_TYPE bType
    {
        get { return buildingType; }
    }
    public BuildingContainer.BuildingData bData
    {
        get { return buildingData; }
    }

    // This value contains the index for: panties spawning and hiscore
    public int buildIndex
    {
        get { return buildingIndex; }
        set { buildingIndex = value; }
    }

    // the cooldown bool for the power ups
    public bool p_cooldown
    {
        get { return powerupCooldown; }
        set { powerupCooldown = value; }
    }

    // Points is the in-game currency
    // Basically loads points from local storage, sets the text, and provides a spot to
    // get and set points

    // Setting points is without a cap to make sure soft lock does not occur
    public int pPoints
    {
        // The setter stores the value without saving it or refreshing any text. setPantyPoints
        // does both.
        get { return pantyPoints; }
        set { pantyPoints = value; }
    }

    public int pocketsPerSession
    {
        get { return POCKETS_PER_SESSION; }
    }

    public int[] playerFloorList
    {
        get { return highFloorList; }
    }

    public bool getInShop
    {
        get { return inShop; }
    }
    #endregion

    #region MENU LOGIC

    private void Awake()
    {
        // Unity runs Awake on scene objects before any Start, so Instance is set before other
        // components' Start methods use it.
        Instance = this;
    }

    // Use this for initialization
    void Start() {
        // Per-session flags and counters start from zero here, before the saved balance is read.
        POCKETS_PER_SESSION = 0;
        floorCount = 0;
        playerFloor = 0;
        powerupCooldown = false;
        powerupInUse = false;
        isNewHiscore = false;
        inShop = false;

        // Retrieves the player's points from local storage
        // Sets text for all three panty point text
        pantyPoints = DataManager.Instance.GetInt("game_panty_points");
        // Only the menu, shop and equip texts get the saved balance. The in-game text is set
        // separately in BuildingSelect.
        textList[(int)PANTYPOINTS.menu].text = pantyPoints.ToString();
        textList[(int)PANTYPOINTS.shop].text = pantyPoints.ToString();
        textList[(int)PANTYPOINTS.equip].text = pantyPoints.ToString();

        // The intro switches GameController to menu only at its end, so menu-gated actions such as
        // GoToCollections and showCredits do nothing during it.
        StartCoroutine(startIntro());
    }

    // Update is called once per frame
    void Update() {

        // The fill phase advances only while the game is active, so any other state freezes the
        // timer where it is.
        if (powerupCooldown && GameController.Instance.state == GameController.STATE.active)
        {
            // Fill gained this frame. For example, with cooldownSpeed 0.25 at 60 fps it adds about
            // 0.0042 per frame.
            powerupTimer.GetComponent<Image>().fillAmount += Time.deltaTime * cooldownSpeed;

            // Once full, the fill is clamped to exactly 1 and the fill phase ends.
            // togglePowerup(true) then marks the player ready and re-enables the buttons.
            if (powerupTimer.GetComponent<Image>().fillAmount >= 1.0f)
            {
                SoundHandler.Instance.PlaySFX(SoundHandler.SFX.powerup_ready,1,false);
                powerupTimer.GetComponent<Image>().fillAmount = 1.0f;
                powerupCooldown = false;
                togglePowerup(true);
            }
        }

        // Drain phase, also frozen outside the active state, so a pause keeps the remaining power
        // time.
        if (powerupInUse && GameController.Instance.state == GameController.STATE.active)
        {
            powerupTimer.GetComponent<Image>().fillAmount -= Time.deltaTime * powerDuration;

            if (powerupTimer.GetComponent<Image>().fillAmount <= 0.0f)
            {
                // A gray tint marks the power as spent. The buttons stay non-interactable, as
                // togglePowerup(false) left them, until a later cooldown fill ends in
                // togglePowerup(true).
                canvasList[(int)UI.powerBtn].GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
                canvasList[(int)UI.powerBtnImage].GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
                powerupTimer.GetComponent<Image>().fillAmount = 0.0f;
                powerupInUse = false;
            }
        }
    }

    /// <summary>
    /// Timed intro of about 4.5 seconds: the bus animation, then posters, headgear and the menu
    /// player, then the bus hidden, a snap through TouchControls and the XML data load, and finally
    /// the menu state.
    /// </summary>
    IEnumerator startIntro()
    {
        busAnimator.Play("bus_move2");
        yield return new WaitForSeconds(2.0f);
        posterAnimator.Play("posters_show");
        setMenuHeadgear();
        player_menu.SetActive(true);
        yield return new WaitForSeconds(2.0f);
        busObj.SetActive(false);
        TouchControls.Instance.Snap(0,0.5f);
        // Data loads only after the bus is hidden and the snap has run, and half a second before
        // the menu state allows input.
        DataManager.Instance.LoadXmlData();
        yield return new WaitForSeconds(0.5f);
        GameController.Instance.state = GameController.STATE.menu;
    }

    /// <summary>
    /// Configures the power-up for a run from the equipped powerup. Its index picks the button
    /// sprite, and its cooldown and duration set the fill and drain rates. With nothing equipped,
    /// the player gets null and the buttons keep their current state. In both cases the run starts
    /// with the power ready and the menu UI hidden.
    /// </summary>
    private void setPowerupUI()
    {
        PowerupData data = DataManager.Instance.fetchEquippedPowerup();

        if (data != null) {
            Sprite powerup = powerupSpriteList[data.index];
            powerupImage.sprite = powerup;
            cooldownSpeed = data.cooldown;
            // For example, a duration of 4 gives a drain rate of 0.25 per second, which empties a
            // full timer in 4 seconds.
            powerDuration = 1.0f / data.duration;
            player.setPower(data);
            canvasList[(int)UI.powerBtn].GetComponent<Button>().interactable = true;
            canvasList[(int)UI.powerBtn].SetActive(true);
            canvasList[(int)UI.powerBtnImage].GetComponent<Button>().interactable = true;
            canvasList[(int)UI.powerBtnImage].SetActive(true);

        } else {
            player.setPower(null);
        }

        // togglePowerup(true) sets p_ready back to true and the fill to 1, so every run begins
        // with the power ready and no cooldown running.
        player.p_ready = false;
        powerupCooldown = false;
        togglePowerup(true);

        HideMenuUI();
    }

    // Tints the mask with the selected building's color
    private void setMaskColor()
    {
        // Reads buildingIndex, so BuildingSelect assigns the index before calling this.
        mask.GetComponent<SpriteRenderer>().color = maskColorList[buildingIndex];
    }

    // Unlock building routine
    IEnumerator openBuilding()
    {
        DataManager.Instance.saveBuildingStatsData();
        BuildingManager.Instance.unlockBuilding(buildingIndex);
        player_menu.GetComponent<Animator>().Play("bogart_open_lock");
        yield return new WaitForSeconds(0.2f);
        switchHeadgear(true);
        yield return new WaitForSeconds(1.5f);
        // Rebuilds locks and buttons from the saved lock flags, so the newly bought building shows
        // its start button and hiscore here.
        checkLockedBuildings();
        SoundHandler.Instance.PlaySFX(SoundHandler.SFX.open_building,1,false);
        yield return new WaitForSeconds(0.6f);
        switchHeadgear(false);
        yield return new WaitForSeconds(1.0f);
        GameController.Instance.state = GameController.STATE.menu;
        ShowMenuUI();
    }

    /// <summary>
    /// Waits 0.25 seconds and then shows the menu UI. It is started by name from showMenuUIDelayed,
    /// so the method name must stay as it is.
    /// </summary>
    IEnumerator startShowMenuUI()
    {
        yield return new WaitForSeconds(0.25f);
        ShowMenuUI();
    }

    /// <summary>
    /// true = ready headgear sprite, false = front headgear sprite
    /// </summary>
    private void switchHeadgear(bool p_switch)
    {
        PowerupData data = DataManager.Instance.fetchEquippedPowerup();

        if (p_switch)
        {
            if (data != null) {
                menuHeadgearRenderer.sprite = player.getPantyReadySprite(data.index + 1);
            } else {
                menuHeadgearRenderer.sprite = player.getPantyReadySprite(0);
            }
        }
        else if (data != null)
        {
            menuHeadgearRenderer.sprite = frontHeadgearSpriteList[data.index + 1];
        }
        else
        {
            menuHeadgearRenderer.sprite = frontHeadgearSpriteList[0];
        }
    }

    /// <summary>
    /// Updates locks, start buttons and hiscores of every building
    /// </summary>
    public void checkLockedBuildings()
    {
        for (int i = 0; i < highscoreList.Length; i++)
        {
            string building_id = "building_" + i.ToString();
            BuildingStatsContainer.BuildingStats stats = DataManager.Instance.getStatsData(building_id);
            BuildingContainer.BuildingData data = DataManager.Instance.getBuildingData(building_id);

            if (!DataManager.Instance.checkIfBuildingLocked(building_id))
            {
                lockList[i].SetActive(false);
                startBtnList[i].SetActive(true);
                hiscoreImageList[i].SetActive(true);
                highscoreList[i] = stats.hiscore;

                // A stored hiscore of 0 shows as "---". A stored 150 shows as "150".
                if (highscoreList[i] != 0)
                {
                    hiscoreTextList[i].text = highscoreList[i].ToString();
                }
                else
                {
                    hiscoreTextList[i].text = "---";
                }

                BuildingManager.Instance.openBuildingAnim(i);
            }
            else
            {
                // On a locked building the coming-soon text wins over the price. Otherwise a cost
                // of 500 reads "500 TO UNLOCK".
                if (stats.comingSoon)
                {
                    hiscoreTextList[i].text = "COMING SOON";
                }
                else
                {
                    hiscoreTextList[i].text = data.cost.ToString() + " TO UNLOCK";
                }

                hiscoreImageList[i].SetActive(false);
                lockList[i].SetActive(true);
                startBtnList[i].SetActive(false);
            }
        }

        // Pulses the currently selected building after all locks are updated.
        BuildingManager.Instance.pulseBuildingAnim(buildingIndex);
    }

    // Will show UI at building select
    public void BuildingSelect(BuildingManager.BUILDING_TYPE type)
    {
        buildingIndex = (int)type;
        buildingData = DataManager.Instance.getBuildingData("building_" + buildingIndex);
        buildingStats = DataManager.Instance.getStatsData("building_" + buildingIndex);

        buildingType = type;

        foreach (GameObject canvas in canvasList)
        {
            canvas.SetActive(false);
        }

        // Keeps only the start button at TouchControls' current target visible. BackToMenu turns
        // the others back on.
        for (int i = 0; i < startBtnList.Count; i++)
        {
            if (i != TouchControls.Instance.target)
            {
                startBtnList[i].SetActive(false);
            }
        }

        //Reset floor
        playerFloor = 0;
        //hide building hiscores
        hiscoreContainer.SetActive(false);
        //reset the in-game score text
        textList[(int)PANTYPOINTS.game].text = "0";

        // activates the main UI
        canvasList[(int)UI.pointsGame].SetActive(true);
        canvasList[(int)UI.back].SetActive(true);
        canvasList[(int)UI.floorIndicator].SetActive(true);
        canvasList[(int)UI.pointsMenu].SetActive(true);
        canvasList[(int)UI.grannyMenu].SetActive(true);
        canvasList[(int)UI.equipBtn].SetActive(true);

        uiAnimator.enabled = true;

        // setPowerupUI also plays the hide-all menu animation.
        setPowerupUI();

        // Update Mask Color
        setMaskColor();

        // This will prime the list of floors for floor generation
        DataManager.Instance.setFloorList(buildingIndex);

        // Initialize the special panties
        PantyManager.Instance.initSpecialPanties(buildingIndex);

        //show building roof
        BuildingManager.Instance.toggleRoof(buildingIndex, true);
        // stop pulsating building
        BuildingManager.Instance.pulseBuildingAnim(null);
        // The state becomes active before startGame, and Update's power timers run only in that
        // state.
        GameController.Instance.state = GameController.STATE.active;
        GameController.Instance.startGame();
        AnalyticsHandler.Instance.LogEvent("FREQ_BuildingPlayed", "Building", buildingData.name);
        AnalyticsHandler.Instance.LogSimpleEvent("VISIT_Game");
    }

    // Will show UI back to back to menu UI
    public void BackToMenu()
    {
        // Leaves a run for the menu. All canvases are turned on and then the game-only ones are
        // turned off. Power state is reset, the roof is restored and the scene is reset.
        // checkLockedBuildings then refreshes locks and cached hiscores before the menu UI is
        // shown.
        canvasList[(int)UI.floorIndicator].GetComponentInChildren<Text>().text = floorCount.ToString();
        powerupTimer.GetComponent<Image>().fillAmount = 0.0f;
        GameController.Instance.state = GameController.STATE.menu;
        foreach (GameObject canvas in canvasList)
        {
            canvas.SetActive(true);
        }

        // Restores the start buttons that BuildingSelect hid, leaving the target's button as it
        // is.
        for (int i = 0; i < startBtnList.Count; i++)
        {
            if (i != TouchControls.Instance.target)
            {
                startBtnList[i].SetActive(true);
            }
        }

        hiscoreContainer.SetActive(true);
        m_bonusPantyObj.SetActive(false);
        isNewHiscore = false;

        // deactivates game UI
        canvasList[(int)UI.pointsGame].SetActive(false);
        canvasList[(int)UI.back].SetActive(false);
        canvasList[(int)UI.floorIndicator].SetActive(false);
        canvasList[(int)UI.powerBtn].SetActive(false);
        canvasList[(int)UI.pantyIndicator].SetActive(false);
        canvasList[(int)UI.backToBaseBtn].SetActive(false);
        canvasList[(int)UI.grannyGame].SetActive(false);

        // activates menu UI
        uiAnimator.enabled = true;

        uiAnimator.Play("ui_show_menu");

        // Clears any active power and leaves the button ready. togglePowerup(true) sets the fill
        // back to 1.
        player.deactivatePower();
        powerupCooldown = false;
        player.p_ready = false;
        togglePowerup(true);

        //show building roof
        BuildingManager.Instance.toggleRoof(buildingIndex, false);

        //Resets scene
        GameController.Instance.resetGame();
        checkLockedBuildings();
        ShowMenuUI();
    }

    /// <summary>
    /// Restarts the same building without leaving the game view. Canvases and the building
    /// selection stay as they are, the power state is reset as in BackToMenu, and restartGame is
    /// called instead of resetGame.
    /// </summary>
    public void ResetUI()
    {
        canvasList[(int)UI.floorIndicator].GetComponentInChildren<Text>().text = floorCount.ToString();
        powerupTimer.GetComponent<Image>().fillAmount = 0.0f;

        uiAnimator.enabled = true;

        player.deactivatePower();
        powerupCooldown = false;
        player.p_ready = false;
        togglePowerup(true);

        // Resets scene
        GameController.Instance.restartGame();
    }

    public void GoToCredits()
    {
        // Ignores the tap when the pointer is over a UI element or any popup is open.
        if (EventSystem.current.IsPointerOverGameObject()
            || PopupManager.Instance.popupOpen || PopupManager.Instance.subpopupOpen)
        {
            return;
        }

        canvasList[(int)UI.equipBtn].SetActive(false);
    }

    public void GoToCollections()
    {
        // Acts only in the menu state while TouchControls isn't lerping.
        if (!TouchControls.Instance.lerping && GameController.Instance.state == GameController.STATE.menu){

                // The camera move, collections animation and sound happen before the popup check,
                // so with a popup open the view moves but the building's collection list isn't
                // turned on.
                GameController.Instance.goToCollection(32.8f);
								showCollectionsUI();
            playUIConfirmSFX();

                if (PopupManager.Instance.popupOpen || PopupManager.Instance.subpopupOpen)
                {
                    return;
                }

            TouchControls.Instance.toggleTutorialPointer(false);

                GameObject pantyCollection = pantyCollectionList[buildingIndex];
                pantyCollection.GetComponent<PantyItemManager>().UpdatePantyItems();
                pantyCollection.SetActive(true);
                pantyCounterList[buildingIndex].SetActive(true);

                // The counter shows the unlocked count against a fixed 5 per building, for example
                // "3/5".
                pantyCounterList[buildingIndex].GetComponentInChildren<Text>().text = pantyCollection.GetComponent<PantyItemManager>().unlocked.ToString() +"/5";
            }
    }

    public void BackToBase()
    {
        // Restores the equip button that GoToCredits hides.
        canvasList[(int)UI.equipBtn].SetActive(true);
        PopupManager.Instance.HideWithoutDelay();
        ShowMenuUI();
    }

    public void resetPosterAnim()
    {
        posterAnimator.Play("posters_idle");
        posterAnimator.Play("posters_show");
    }

    public void toggleOverlay(bool p_toggle)
    {
        if (p_toggle)
        {
            overlayAnimator.Play("popup_overlay_show");
        }
        else
        {
            overlayAnimator.Play("popup_overlay_hide");
        }
    }

    public void HideMenuUI()
    {
        uiAnimator.enabled = true;
        uiAnimator.Play("ui_hide_all");
    }

    /// <summary>
    /// The end animation depends on whether the player currently has a power (r_power), while
    /// ShowGameUI decides from the equipped powerup data.
    /// </summary>
    public void HideGameUI()
    {
        uiAnimator.enabled = true;
        if (player.r_power != Player.POWER.none) {
            uiAnimator.Play("ui_show_end");

        } else {
            uiAnimator.Play("ui_show_end_default");
        }
    }

    public void HideCollectionsUI()
    {
        uiAnimator.enabled = true;
        uiAnimator.Play("ui_collections_hide");
    }

    public void HideSpecific(int index)
    {
        canvasList[index].SetActive(false);
    }

    public void ShowGameUI()
    {
        PowerupData data = DataManager.Instance.fetchEquippedPowerup();

        uiAnimator.enabled = true;

        if (data != null) {
            uiAnimator.Play("ui_show_game");

        } else {
            uiAnimator.Play("ui_show_game_default");
        }

    }

    /// <summary>
    /// Leaves the bottom state untouched and otherwise returns to menu. The collection button is
    /// interactable only when the selected building is unlocked.
    /// </summary>
    public void ShowMenuUI()
    {
        uiAnimator.enabled = true;
        uiAnimator.Play("ui_show");

        if (GameController.Instance.state != GameController.STATE.bottom)
        {
            GameController.Instance.state = GameController.STATE.menu;
        }

        //activate or deactivate use button if building is locked
        string building_id = "building_"+buildingIndex.ToString();
        if (DataManager.Instance.checkIfBuildingLocked(building_id))
        {
            canvasList[(int)UI.goCollection].GetComponent<Button>().interactable = false;
        }
        else
        {
            canvasList[(int)UI.goCollection].GetComponent<Button>().interactable = true;
        }
    }
    public void showCollectionsUI()
    {
        uiAnimator.enabled = true;
        uiAnimator.Play("ui_collections_show");
    }

    /// <summary>
    /// index is an int value of UI, as in HideSpecific.
    /// </summary>
    public void ShowSpecific(int index)
    {
        canvasList[index].SetActive(true);
    }

    /// <summary>
    /// The canvas entry at index must carry a Button component.
    /// </summary>
    public void toggleInteractable(int index, bool value)
    {
        canvasList[index].GetComponent<Button>().interactable = value;
    }

    public void toggleBuilding(int index, bool value)
    {
        buildingObjList[index].SetActive(value);
    }

    /// <summary>
    /// Ready - false = white power up key
    /// Ready - true = colored power up key
    /// </summary>
    public void togglePowerup(bool toggle)
    {
        if (!toggle)
        {
            powerupInUse = true;
            player.p_ready = false;
            canvasList[(int)UI.powerBtn].GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            canvasList[(int)UI.powerBtnImage].GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            canvasList[(int)UI.powerBtn].GetComponent<Button>().interactable = false;
            canvasList[(int)UI.powerBtnImage].GetComponent<Button>().interactable = false;
        }
        else
        {
            player.p_ready = true;
            powerupImage.color = new Color(1f, 1f, 1f, 1f);
            canvasList[(int)UI.powerBtn].GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            canvasList[(int)UI.powerBtn].GetComponent<Button>().interactable = true;
            canvasList[(int)UI.powerBtnImage].GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            canvasList[(int)UI.powerBtnImage].GetComponent<Button>().interactable = true;
            powerupTimer.GetComponent<Image>().fillAmount = 1f;
            player.changeHeadgear(Player.HEADGEAR_STATE.ready);
        }
    }

    /// <summary>
    /// Ends any drain and starts the fill phase from an empty timer. Update then fills it at
    /// cooldownSpeed and calls togglePowerup(true) when it is full.
    /// </summary>
    public void toggleCooldown()
    {
        powerupInUse = false;
        powerupCooldown = true;
        powerupTimer.GetComponent<Image>().fillAmount = 0.0f;
    }

    /// <summary>
    /// The posters are put in intro_idle before the animator is disabled, so they rest on that pose
    /// while it is off.
    /// </summary>
    public void togglePosterAnim(bool p_isRunning)
    {
        if (p_isRunning)
        {
            posterAnimator.enabled = true;
            posterAnimator.Play("posters_show");
        }
        else
        {
            posterAnimator.Play("intro_idle");
            posterAnimator.enabled = false;
        }
    }

    /// <summary>
    /// Called when player passes a floor.
    /// </summary>
    public void incrementFloor()
    {
        floorCount++;

        if (GameController.Instance.state == GameController.STATE.boost)
        {
            player.updateFloor(1);
        }

        // Increments panty spawn chances
        PantyManager.Instance.setSpecialPanties(floorCount);

        if (DataManager.Instance.maxFloor) {
            DataManager.Instance.checkLoopGenerator();

        } else {
            DataManager.Instance.checkObjGenerator(floorCount);
        }

    }

    /// <summary>
    /// playerFloor is kept apart from floorCount. setBuildingScore records it as the high floor,
    /// and BuildingSelect resets it.
    /// </summary>
    public void incrementPlayerFloor(int value)
    {
        playerFloor += value;
    }

    /// <summary>
    /// Caps the balance at 99999; for example, 99990 + 20 gives 99999. It doesn't save or update
    /// text; setPantyPoints does that.
    /// </summary>
    public void incrementPoints(int value)
    {
        pantyPoints = pantyPoints + value;

        if (pantyPoints > 99999)
        {
            pantyPoints = 99999;
        }
    }

    /// <summary>
    /// Floors the balance at 0; for example, 30 - 50 gives 0. Like incrementPoints, it doesn't
    /// save.
    /// </summary>
    public void decrementPoints(int value)
    {
        pantyPoints = pantyPoints - value;

        if (pantyPoints < 0)
        {
            pantyPoints = 0;
        }
    }

    /// <summary>
    /// Saves the balance under the key Start reads and refreshes the menu, shop and equip texts.
    /// The in-game text is left alone.
    /// </summary>
    public void setPantyPoints()
    {
        DataManager.Instance.SetInt("game_panty_points", pantyPoints);
        textList[(int)PANTYPOINTS.menu].text = pantyPoints.ToString();
        textList[(int)PANTYPOINTS.shop].text = pantyPoints.ToString();
        textList[(int)PANTYPOINTS.equip].text = pantyPoints.ToString();
    }

    /// <summary>
    /// sets player headgear sprite on ui.
    /// </summary>
    public void setMenuHeadgear()
    {
        Sprite sprite;
        PowerupData data = DataManager.Instance.fetchEquippedPowerup();

        menuHeadgear.SetActive(true);
        if (data != null){
            sprite = frontHeadgearSpriteList[data.index + 1];
        } else {
            sprite = frontHeadgearSpriteList[0];
        }

        //Set both the menu and collection headgear to currently equipped powerup
        menuHeadgearRenderer.sprite = sprite;
        collectionsHeadgearRenderer.sprite = sprite;
    }

    /// <summary>
    /// Call at the end of a run. Only a score above the hiscore is saved. floorCount goes
    /// back to 0 here, so BackToMenu and ResetUI show the count from before this call.
    /// </summary>
    public void setBuildingScore(int p_score)
    {
        int bldg_hiscore = highscoreList[(int)buildingType];
        int bldg_floorscore = highFloorList[(int)buildingType];
        //Check High Score
        if (p_score > bldg_hiscore)
        {
            highscoreList[(int)buildingType] = p_score;
            // Writes to the stats fetched in BuildingSelect and then saves them.
            buildingStats.hiscore = p_score;
            DataManager.Instance.saveBuildingStatsData();
            PlayerPrefs.DeleteKey("unsaved_hiscore");
            PlayerPrefs.DeleteKey("unsaved_building");
        }
        //Check High Floor
        if (playerFloor >= bldg_floorscore)
        {
            highFloorList[(int)buildingType] = playerFloor;
        }

        floorCount = 0;
    }

    public void checkPoints()
    {
        PantyItem pi = PopupManager.Instance.panty;
        PantyStats stats = PopupManager.Instance.pantystats;

        // When the balance is short, the top-up panel is shown with the current balance and
        // nothing is deducted or upgraded.
        if (pantyPoints < stats.cost)
        {
            PopupManager.Instance.setBuyPantyPointsPanel(pantyPoints);
            PopupManager.Instance.ShowWithoutHide((int)PopupManager.POPUP.buyPantyPointsPanel);
        }
        else
        {
            SoundHandler.Instance.PlaySFX(SoundHandler.SFX.purchase_success,1,false);
            // All buy paths follow the same order: check the balance, take the cost, refresh the
            // menu, shop and equip texts, then save. The in-game text is left alone.
            pantyPoints -= stats.cost;
            textList[(int)PANTYPOINTS.menu].text = pantyPoints.ToString();
            textList[(int)PANTYPOINTS.shop].text = pantyPoints.ToString();
            textList[(int)PANTYPOINTS.equip].text = pantyPoints.ToString();
            DataManager.Instance.SetInt("game_panty_points", pantyPoints);
            // pChance keeps the old chance, then chance rises by 5. Cost rises by 220 only while
            // the new chance is at most 60: 55 goes to 60 with +220, and 60 goes to 65 at the same
            // cost. The item counts as maxed once chance reaches 100.
            stats.pChance = stats.chance;
            stats.chance += 5;
            if (stats.chance <= 60)
            {
                stats.cost += 220;
            }

            if (stats.chance >= 100)
            {
                stats.maxedOut = true;
            }

            //Save Data
            DataManager.Instance.savePantyStatsData();

            //Update popup
            PopupManager.Instance.setUpgradePopup(pi, stats);
            PopupManager.Instance.HideSpecific((int)PopupManager.POPUP.upgradeConfirmPanel);

            AnalyticsHandler.Instance.LogEvent("FREQ_HeadgearPantyGainChance", "Panty Headgear", pi.name);
        }
    }

    /// <summary>
    /// Buys an empty slot. It becomes available but is neither set nor equipped, and each purchase
    /// adds one to pocketsPerSession.
    /// </summary>
    public void checkPointsForSlot()
    {
        SlotData slot = SlotItemManager.Instance.slotData;

        if (pantyPoints < slot.cost)
        {
            PopupManager.Instance.setBuyPantyPointsPanel(pantyPoints);
            PopupManager.Instance.ShowWithoutHide((int)PopupManager.POPUP.buyPantyPointsPanel);
        }
        else
        {
            SoundHandler.Instance.PlaySFX(SoundHandler.SFX.purchase_success,1,false);
            pantyPoints -= slot.cost;
            textList[(int)PANTYPOINTS.menu].text = pantyPoints.ToString();
            textList[(int)PANTYPOINTS.shop].text = pantyPoints.ToString();
            textList[(int)PANTYPOINTS.equip].text = pantyPoints.ToString();
            DataManager.Instance.SetInt("game_panty_points", pantyPoints);

            slot.available = true;
            slot.set = false;
            slot.equipped = false;
            DataManager.Instance.saveSlotData();

            SlotItemManager.Instance.updateSlotItems();

            PopupManager.Instance.HideSpecific((int)PopupManager.POPUP.buySlotPanel);
            POCKETS_PER_SESSION++;
        }
    }

    /// <summary>
    /// Unlocks a building
    /// </summary>
    public void checkPointsForBldg()
    {
        BuildingContainer.BuildingData bldgdata = DataManager.Instance.getBuildingData("building_"+buildingIndex);
        BuildingStatsContainer.BuildingStats bldgstats = DataManager.Instance.getStatsData("building_" + buildingIndex);


        if (pantyPoints < bldgdata.cost)
        {
            PopupManager.Instance.setBuyPantyPointsPanel(pantyPoints);
            PopupManager.Instance.ShowWithoutHide((int)PopupManager.POPUP.buyPantyPointsPanel);
        }
        else
        {
            SoundHandler.Instance.PlaySFX(SoundHandler.SFX.purchase_success,1,false);
            PopupManager.Instance.Hide();
            HideMenuUI();

            pantyPoints -= bldgdata.cost;
            textList[(int)PANTYPOINTS.menu].text = pantyPoints.ToString();
            textList[(int)PANTYPOINTS.shop].text = pantyPoints.ToString();
            textList[(int)PANTYPOINTS.equip].text = pantyPoints.ToString();
            DataManager.Instance.SetInt("game_panty_points", pantyPoints);
            
            bldgstats.locked = false;
            bldgstats.hiscore = 0;

            // pauseActions leaves the menu state, so menu-gated actions stay blocked until
            // openBuilding sets menu again at its end.
            GameController.Instance.state = GameController.STATE.pauseActions;
            //unlock building routine
            StartCoroutine("openBuilding");
        }
    }

    /// <summary>
    /// Buys a slot and fills it at once with the panty DataManager currently holds. The panty is
    /// marked unlocked and no longer spawnable. The special panties are then set up again for the
    /// current building, after the canSpawn change.
    /// </summary>
    public void checkPointsInGameForSlot()
    {
        SlotData slot = DataManager.Instance.getBuySlot();
        PantyItem pantyData = DataManager.Instance.panty;
        PantyStats pstat = DataManager.Instance.pantystats;

        if (pantyPoints < slot.cost)
        {
            PopupManager.Instance.setBuyPantyPointsPanel(pantyPoints);
            PopupManager.Instance.ShowWithoutHide((int)PopupManager.POPUP.buyPantyPointsPanel);
        }
        else
        {
            SoundHandler.Instance.PlaySFX(SoundHandler.SFX.purchase_success,1,false);
            pantyPoints -= slot.cost;
            textList[(int)PANTYPOINTS.menu].text = pantyPoints.ToString();
            textList[(int)PANTYPOINTS.shop].text = pantyPoints.ToString();
            textList[(int)PANTYPOINTS.equip].text = pantyPoints.ToString();
            DataManager.Instance.SetInt("game_panty_points", pantyPoints);

            slot.p_id = pantyData.p_id;
            slot.name = pantyData.name;
            slot.effect = pantyData.effect;
            slot.description = pantyData.description;
            slot.available = true;
            slot.set = true;
            slot.equipped = false;
            pstat.locked = false;
            pstat.canSpawn = false;
            DataManager.Instance.savePantyStatsData();

            DataManager.Instance.saveSlotData();

            PantyManager.Instance.initSpecialPanties(MenuController.Instance.buildIndex);

            PopupManager.Instance.ShowSubPopup((int)PopupManager.POPUP.pantyPurchasedPanel);
        }
    }

    /// <summary>
    /// checks where the player currently is and open store accordingly
    /// </summary>
    public void checkShopIfMenu()
    {
        if (GameController.Instance.state == GameController.STATE.menu ||
            GameController.Instance.state == GameController.STATE.collections
            || GameController.Instance.state == GameController.STATE.inventory)
        {
            PopupManager.Instance.HideWithoutDelay();
            if(GameController.Instance.state == GameController.STATE.collections)
            {
                uiAnimator.Play("ui_collections_only_show");
                pantyCollectionList[buildingIndex].GetComponent<PantyItemManager>().SnapToTarget(0);
                pantyCollectionList[buildingIndex].GetComponent<PantyItemManager>().ShowPantyItem(0);
            }
            else
            {
                ShowMenuUI();
            }
        }
        else if (GameController.Instance.state == GameController.STATE.paused)
        {
            ShowGameUI();
            if (player.hit)
            {
                PopupManager.Instance.ShowSubPopup((int)PopupManager.POPUP.OutOfGrannyPanty);
            }
            else
            {
                PopupManager.Instance.ShowOnIndex((int)PopupManager.POPUP.outOfSlotsPanel);
            }
        }
        else
        {
            PopupManager.Instance.ShowOnIndex((int)PopupManager.POPUP.OutOfGrannyPanty);
        }
    }

    /// <summary>
    /// In inventory the options panel is only hidden; elsewhere the return-to-menu popup opens.
    /// </summary>
    public void checkOptionsIfGame()
    {
        if(GameController.Instance.state == GameController.STATE.inventory)
        {
            PopupManager.Instance.HideSpecific((int)PopupManager.POPUP.optionsPanel);
        }
        else
        {
            PopupManager.Instance.ShowOnIndex((int)PopupManager.POPUP.returnToMenu);
        }
    }

    /// <summary>
    /// Opens the shop only from menu or collections, and only while TouchControls isn't lerping and
    /// no subpopup is open.
    /// </summary>
    public void checkBeforeShopOpen()
    {
        if (GameController.Instance.state == GameController.STATE.collections || GameController.Instance.state == GameController.STATE.menu)
        {
            if (!TouchControls.Instance.lerping && !PopupManager.Instance.subpopupOpen)
            {
                Instance.playUIConfirmSFX();

                uiAnimator.enabled = true;
                uiAnimator.Play("ui_hide_all");
                PopupManager.Instance.ShowOnIndex((int)PopupManager.POPUP.shopPanel);

                //Log Shop Visit
                AnalyticsHandler.Instance.LogSimpleEvent("VISIT_Shop");
            }
        }
    }

    /// <summary>
    /// Compares the running score with the cached hiscore. The first time it passes, the score and
    /// building go into PlayerPrefs as unsaved values, and the notification shows only when an
    /// earlier hiscore exists. With a cached 0 the keys are written silently. Later passes in the
    /// same run only update the keys.
    /// </summary>
    public void checkPantyHiscore(int p_score)
    {
        //Show new high score notification if it isn't the first time.
        if(!isNewHiscore)
        {
            int bldg_hiscore = highscoreList[(int)buildingType];
            if (p_score > bldg_hiscore)
            {
                PlayerPrefs.SetInt("unsaved_hiscore", p_score);
                PlayerPrefs.SetInt("unsaved_building", buildingIndex);
                //Show notification if not first time
                if (bldg_hiscore > 0)
                {
                    SoundHandler.Instance.PlaySFX(SoundHandler.SFX.hiscore_achievement,1,false);
                    m_notificationText.text = "New high score!";
                    m_notificationImage.sprite = m_notificationSpriteList[0];
                    GameController.Instance.toggleNotification("notification_show");
                }

                isNewHiscore = true;
            }
        }
        else
        {
            setLocalBuildingScore(p_score);
        }

    }

    /// <summary>
    /// Overwrites the unsaved keys each time the score beats the cached hiscore; setBuildingScore
    /// deletes them when it saves.
    /// </summary>
    private void setLocalBuildingScore(int p_score)
    {
        int bldg_hiscore = highscoreList[(int)buildingType];
        if (p_score > bldg_hiscore)
        {
            PlayerPrefs.SetInt("unsaved_hiscore", p_score);
            PlayerPrefs.SetInt("unsaved_building", buildingIndex);
        }
    }

    /// <summary>
    /// p_index selects the notification sprite; checkPantyHiscore uses index 0 for its own notice.
    /// </summary>
    public void showPantyNotification(int p_index)
    {
        m_notificationText.text = "New panty obtained!";
        m_notificationImage.sprite = m_notificationSpriteList[p_index];
        GameController.Instance.toggleNotification("notification_show");
    }
    #endregion

    #region ANIMATION LOGIC

    /// <summary>
    /// BackToMenu hides the bonus object again.
    /// </summary>
    public void showScorePopup()
    {
        SoundHandler.Instance.PlaySFX(SoundHandler.SFX.bonus_panties,0.5f,false);
        m_bonusPantyObj.SetActive(true);
        m_bonusPantyAnim.enabled = true;
        m_bonusPantyAnim.Play("BonusPanty");
    }

    public void playUIConfirmSFX()
    {
        SoundHandler.Instance.PlaySFX(SoundHandler.SFX.button_confirm,0.8f,false);
    }

    public void playUICancelSFX()
    {
        SoundHandler.Instance.PlaySFX(SoundHandler.SFX.button_cancel,1,false);
    }

    /// <summary>
    /// Started by name, so the coroutine method must keep the name startShowMenuUI.
    /// </summary>
    public void showMenuUIDelayed()
    {
        StartCoroutine("startShowMenuUI");
    }

    public void showCredits()
    {
        // Opens credits only from the menu state, after stopping all sound effects.
        if (GameController.Instance.state == GameController.STATE.menu)
        {
            SoundHandler.Instance.StopAllSFX();
            playUIConfirmSFX();
            PopupManager.Instance.ShowOnIndex((int)PopupManager.POPUP.creditsPanel);
            AnalyticsHandler.Instance.LogSimpleEvent("VISIT_CREDITS");
            TouchControls.Instance.determineWalk(0,false);
        }
    }

    public void resetScrollPosition(RectTransform p_content)
    {
        // Sets the world-space x to the base value and keeps the current y and z.
        p_content.position = new Vector3(COLLECTION_SCROLL_BASE_X, p_content.position.y, p_content.position.z);
    }

    /// <summary>
    /// Both sprite lists are indexed by the same p_index, so they need matching lengths and order.
    /// </summary>
    public Sprite getCollectionSprite(bool p_locked, int p_index)
    {
        if (!p_locked)
        {
            return collectionSpriteList[p_index];
        }
        else
        {
            return collectionLockedSpriteList[p_index];
        }
    }


    public void setInShop(bool p_toggle)
    {
        // Only stores the flag; other code reads it through getInShop.
        inShop = p_toggle;
    }
    #endregion
}
