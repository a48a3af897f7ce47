// Scene 3, the game: camera, managers, menu, game UI, popups, collections, shop, inventory, the
// player and the prefabs the managers copy. Every serialized field the scripts use is filled.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Scenes;

/// <summary>
/// Builds the game scene by code: Build creates every object, then fills every script it added, and
/// the private methods keep handles in fields so that later steps can wire them up. The order of
/// calls in Build matters because later methods read fields that earlier ones set.
/// </summary>
class GameScene {
	/// <summary>
	/// Collects every script added through Script&lt;T&gt;, so that Build can fill them all in one
	/// pass once the whole scene exists. Prefab components are not added here; Asset fills them
	/// instead.
	/// </summary>
	readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();

	/// <summary>
	/// Handles that one build step sets and a later one reads. For example, Popups sets shopPanel
	/// and equipPanel, and Shop and Inventory then use them.
	/// </summary>
	GameObject target, mask, player, canvas, buildings, bogartMenu, bogart, notifications, popups, shopPanel, equipPanel;
	/// <summary>
	/// canvasList is indexed by (int)MenuController.UI and panels by (int)PopupManager.POPUP.
	/// buildingObjects, collections and counters each hold one entry per building, three in all.
	/// </summary>
	List<GameObject> canvasList, panels, buildingObjects, collections, counters;
	/// <summary>
	/// pointsTexts has four slots: menu, game, shop and inventory. grannyTexts has three: menu,
	/// game and shop. Canvas fills the first two of each and leaves null placeholders, which Shop
	/// and Inventory fill later.
	/// </summary>
	List<Text> pointsTexts, grannyTexts;
	Animator uiAnimator;

	/// <summary>
	/// Adds the component and records it, so the Fill loop at the end of Build reaches it.
	/// </summary>
	T Script<T>(GameObject go) where T : MonoBehaviour {
		T script = go.AddComponent<T>();
		scripts.Add(script);
		return script;
	}

	/// <summary>
	/// Same as above, for a new object made by Obj under the given parent.
	/// </summary>
	T Script<T>(string name, GameObject parent = null) where T : MonoBehaviour {
		return Script<T>(Obj(name, parent));
	}

	/// <summary>
	/// Maps each prefab to its own script components. These are filled by Asset, not by Build's
	/// final loop.
	/// </summary>
	readonly Dictionary<GameObject, List<MonoBehaviour>> prefabScripts = new Dictionary<GameObject, List<MonoBehaviour>>();

	/// <summary>
	/// Keeps only the types that derive from MonoBehaviour. For Window, built with SpriteRenderer,
	/// Animator and Window, the recorded list holds only the Window component if Window is a
	/// MonoBehaviour.
	/// </summary>
	GameObject Prefab(string name, string tag, params Type[] types) {
		GameObject go = Obj(name, null, true, types);
		go.tag = tag;
		prefabScripts[go] = types.Where(t => typeof(MonoBehaviour).IsAssignableFrom(t)).Select(t => (MonoBehaviour)go.GetComponent(t)).ToList();
		return go;
	}

	/// <summary>
	/// Fills the prefab's scripts, then takes it out of the scene as an asset.
	/// </summary>
	GameObject Asset(GameObject prefab) {
		// A GameObject that did not come from Prefab is not a key here, so the dictionary indexer
		// throws KeyNotFoundException. For this reason the particle effects in Managers call
		// MakePrefab directly.
		foreach (MonoBehaviour script in prefabScripts[prefab]) Fill(script);
		return EngineHost.MakePrefab(prefab);
	}

	/// <summary>
	/// Build is the only public entry point. It makes the objects that several steps share first,
	/// then runs the steps in the order their fields require.
	/// </summary>
	public void Build() {
		GameObject camera = Obj("Main Camera", null, true, typeof(Camera));
		camera.tag = "MainCamera";
		// The camera sits at z = -10 so that sprites at z = 0 fall in front of it. With an
		// orthographic size of 11, the view is 22 world units tall.
		camera.GetComponent<Camera>().orthographicSize = 11f;
		camera.transform.position = new Vector3(0f, 0f, -10f);
		Script<CameraController>(camera);
		Obj("EventSystem", null, true, typeof(EventSystem));
		target = Obj("Target");
		// Target starts 66 units up, at the camera's depth. MoveUp and the managers that receive
		// it move it from there.
		target.transform.position = new Vector3(0f, 66f, -10f);
		Script<MoveUp>(target);
		mask = Obj("Mask", null, false, typeof(SpriteRenderer));

		// Canvas must come first: Menu, PlayerObject and Popups all parent to canvas, and
		// PlayerObject reads canvasList. Popups must precede Shop and Inventory, which fill the
		// null text slots. Managers goes last because it gathers everything.
		Canvas();
		Menu();
		PlayerObject();
		Popups();
		Collections();
		Shop();
		Inventory();
		Managers();
		// Filling runs only after every step has created its objects, so no script is filled while
		// the objects it may refer to are still missing.
		foreach (MonoBehaviour script in scripts) Fill(script);
	}

	void Canvas() {
		canvas = Obj("Canvas", null, true, typeof(Animator));
		uiAnimator = canvas.GetComponent<Animator>();
		// This is a precondition: canvasList is built in the order of Enum.GetNames, so indexing
		// it with (int)UI.x is correct only while the enum's values run 0, 1, 2 and so on in
		// declaration order.
		string[] names = Enum.GetNames(typeof(MenuController.UI));
		var gameOnly = new[] { MenuController.UI.pointsGame, MenuController.UI.back, MenuController.UI.floorIndicator, MenuController.UI.powerBtn,
			MenuController.UI.pantyIndicator, MenuController.UI.backToBaseBtn, MenuController.UI.grannyGame };
		// Each name is parsed back to its enum value. Entries found in gameOnly get false as the
		// third Obj argument, and all the others get true. Every entry gets a Button and an Image.
		canvasList = names.Select(n => Obj(n, canvas, !gameOnly.Contains(Enum.Parse<MenuController.UI>(n)), typeof(Button), typeof(Image))).ToList();
		pointsTexts = new List<Text> {
			Child<Text>(canvasList[(int)MenuController.UI.pointsMenu], "PantyPointsMenu"),
			Child<Text>(canvasList[(int)MenuController.UI.pointsGame], "GameScore"),
			null, null };
		grannyTexts = new List<Text> {
			Child<Text>(canvasList[(int)MenuController.UI.grannyMenu], "GrannyMenu"),
			Child<Text>(canvasList[(int)MenuController.UI.grannyGame], "GrannyGame"),
			null };
		// The power button gets its Animator here, after the Obj call above. PlayerObject's
		// powerupAnimator reads it with GetComponent, so Canvas must run before PlayerObject.
		canvasList[(int)MenuController.UI.powerBtn].AddComponent<Animator>();
	}

	void Menu() {
		buildings = Obj("Buildings");
		buildingObjects = new List<GameObject>();
		for (int i = 0; i < 3; i++) {
			GameObject b = Obj("Building" + i, buildings, true, typeof(Animator));
			// Buildings sit at local x 17, 34 and 51. The TouchControls targetPosList after 0
			// holds the negatives of these values.
			b.transform.localPosition = new Vector3(17f * (i + 1), 0f, 0f);
			// The loop index becomes the building type, so building i has BUILDING_TYPE value i.
			Set(Script<Building>(b), ("buildingType", (BuildingManager.BUILDING_TYPE)i));
			Anim(Child<Animator>(b, "Outline" + i), "outline_idle_" + i);
			Obj("Roof" + i, b);
			Obj("ExtraFloor" + i, b, false);
			buildingObjects.Add(b);
		}
		Obj("Background");
		bogartMenu = Obj("BogartMenu");
		bogart = Obj("Bogart", bogartMenu, false, typeof(Animator));
		bogart.transform.position = new Vector3(-0.12f, -4f, 0f);
		// MenuHeadgear is looked up later as Bogart's child 0, for both menuHeadgear and
		// menuHeadgearRenderer, so nothing may be added to Bogart before it.
		Child<SpriteRenderer>(bogart, "MenuHeadgear");
		Child<SpriteRenderer>(Obj("BogartCollection", null, false), "CollectionsHeadgear");
		Obj("Bus", null, true, typeof(Animator));
		Obj("Posters", null, true, typeof(Animator));
		Obj("TutorialPointer", null, false);
		Obj("BonusPanty", null, false, typeof(Animator));

		GameObject menuCanvas = Obj("MenuCanvas", canvas);
		GameObject hiscores = Obj("HiscoreContainer", menuCanvas);
		// Each index i gets a hiscore image and text, a lock and a start button. Managers finds
		// them again by name through Named, as prefix plus 0 to 2.
		for (int i = 0; i < 3; i++) {
			Obj("HiscoreImage" + i, hiscores);
			Child<Text>(hiscores, "HiscoreText" + i);
			Obj("Lock" + i, menuCanvas);
			Obj("StartButton" + i, menuCanvas, true, typeof(Button));
		}

		notifications = Obj("Notifications", canvas, false);
		// Managers reads these five by child index: 0 is the animator, 1 and 2 the notification
		// text and image, and 3 and 4 the end-screen text and image. The order of the calls here
		// has to match those indices.
		Child<Animator>(notifications, "Notification");
		Child<Text>(notifications, "NotificationText");
		Child<Image>(notifications, "NotificationImage");
		Child<Text>(notifications, "EndScreenText");
		Child<Image>(notifications, "EndScreenImage");
		GameObject dataNotification = Obj("DataNotification", canvas, false);
		// DataManager likewise reads children 0, 1 and 2 of this object as the animator, the name
		// and the description.
		Child<Animator>(dataNotification, "DataNotificationAnim");
		Child<Text>(dataNotification, "NotificationName");
		Child<Text>(dataNotification, "NotificationDesc");
	}

	void PlayerObject() {
		player = Obj("Player", null, true, typeof(Animator), typeof(SpriteRenderer), typeof(BoxCollider2D));
		// The collider is 1.2 by 2 world units. Residents use 1 by 1.5.
		player.GetComponent<BoxCollider2D>().size = new Vector2(1.2f, 2f);
		// Each tuple gives a clip name and its length in seconds. The player_idle clip is named
		// before them.
		Anim(player.GetComponent<Animator>(), "player_idle",
			("player_jump", 0.25f, null), ("player_jump_down", 0.25f, null), ("player_jump_side", 0.25f, null),
			("player_fly", 2.5f, null), ("player_caught", 3f, null), ("player_granPanty_open", 0.5f, null),
			("player_granPanty_idle", 3f, null), ("player_granPanty_close", 0.3f, null));
		// Three scripts share the player object, and only Player receives fields here.
		Player script = Script<Player>(player);
		Script<PlayerControls>(player);
		Script<PlayerCollisions>(player);
		GameObject headgearContainer = Obj("HeadgearContainer", player);
		GameObject headgear = Obj("Headgear", headgearContainer, true, typeof(SpriteRenderer), typeof(Animator));
		GameObject objectContainer = Obj("ObjectContainer", player);
		// The shield is a tagged circle trigger area of radius 1.5 around the player, a separate
		// child from the player's own box.
		GameObject shield = Obj("Shield", player, true, typeof(CircleCollider2D));
		shield.tag = "Shield";
		shield.GetComponent<CircleCollider2D>().radius = 1.5f;
		Set(script,
			("headgearSprite", headgear.GetComponent<SpriteRenderer>()),
			("headgear_animator", headgear.GetComponent<Animator>()),
			("object_animator", Child<Animator>(objectContainer, "PlayerObject")),
			("headgearContainer", headgearContainer),
			("objectContainer", objectContainer),
			("floor", Child<Text>(canvasList[(int)MenuController.UI.floorIndicator], "FloorText")),
			("hitSpriteList", Sprites("hit", 9)),
			("objectHitSpriteList", Sprites("object_hit", 9)),
			("activeHeadgearSpriteList", Sprites("headgear_active", 15)),
			("inactiveHeadgearSpriteList", Sprites("headgear_inactive", 15)),
			("readyHeadgearSpriteList", Sprites("headgear_ready", 16)),
			("player", player),
			("powerupAnimator", canvasList[(int)MenuController.UI.powerBtn].GetComponent<Animator>()),
			("fx_fly", Obj("FxFly", player, false)));

		GameObject effects = Obj("Effects", null, true, typeof(Animator));
		// The countdown clip lasts 3 seconds and carries the name ResumeGame as its third value.
		Animator effectsAnimator = Anim(effects.GetComponent<Animator>(), "effects_idle", ("effects_countdown", 3f, "ResumeGame"));
		// With UnscaledTime the effects animator advances even while Time.timeScale is 0, so the
		// countdown can play while the game is paused.
		effectsAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
		Script<StateHandler>(effects);
	}

	/// <summary>
	/// The panels in PopupManager.POPUP order, each with its key: "medium" for the panels shown over
	/// another, "shop" for the shop, "equip" for the inventory, "regular" for the rest. The panel
	/// that continues a purchase leaves the shop open, whose handler hears the purchase.
	/// </summary>
	void Popups() {
		popups = Obj("PopupManager", canvas, true, typeof(Animator));
		// Panels in this set get the medium key. The set is checked first, so a panel listed here
		// would stay medium even if it were the shop or the equip panel.
		var medium = new HashSet<PopupManager.POPUP> {
			PopupManager.POPUP.upgradeConfirmPanel, PopupManager.POPUP.insufficientPanel, PopupManager.POPUP.buySlotPanel,
			PopupManager.POPUP.buyPantyPointsPanel, PopupManager.POPUP.deleteSlotPanel, PopupManager.POPUP.pantyObtainedPanel,
			PopupManager.POPUP.pantyPurchasedPanel, PopupManager.POPUP.rejectPantyPanel, PopupManager.POPUP.OutOfGrannyPanty,
			PopupManager.POPUP.ConfirmBuyGP, PopupManager.POPUP.GainGP, PopupManager.POPUP.NoVideoPanel, PopupManager.POPUP.GainPP,
			PopupManager.POPUP.optionsPanel, PopupManager.POPUP.pantyInfoPanel, PopupManager.POPUP.gpInfoPanel,
			PopupManager.POPUP.maxGPPanel, PopupManager.POPUP.maxPPPanel };
		panels = new List<GameObject>();
		// Panels are created in enum value order, so panels[(int)p] is panel p only while POPUP's
		// values run 0, 1, 2 and so on.
		foreach (PopupManager.POPUP p in Enum.GetValues(typeof(PopupManager.POPUP))) {
			GameObject panel = Obj(p.ToString(), popups, false);
			// For example, shopPanel is not in medium, so it gets the shop key. logPanel matches
			// none of the cases and gets regular.
			string key = medium.Contains(p) ? "medium" : p == PopupManager.POPUP.shopPanel ? "shop" : p == PopupManager.POPUP.equipPanel ? "equip" : "regular";
			Set(Script<Popup>(panel), ("animKey", key));
			panels.Add(panel);
		}
		GameObject P(PopupManager.POPUP p) => panels[(int)p];
		Text T(PopupManager.POPUP p, string name) => Child<Text>(P(p), name);
		Image I(PopupManager.POPUP p, string name) => Child<Image>(P(p), name);
		Toggle Tg(PopupManager.POPUP p, string name) => Child<Toggle>(P(p), name);

		// The game hands a video's reward back to the save-me panel, so the video is offered there.
		GameObject video = Obj("VideoButton", P(PopupManager.POPUP.OutOfGrannyPanty), true, typeof(Button));
		Set(Script<AdAvailabilityChecker>(video), ("m_type", 2), ("m_adsEnabled", true));

		GameObject upgradeButton = Obj("UpgradeButton", P(PopupManager.POPUP.upgradePanel), true, typeof(Button));
		// PopupManager gets the panel list along with each text, image, toggle and button it
		// writes to. Several panels supply more than one field.
		Set(Script<PopupManager>(popups),
			("animator", popups.GetComponent<Animator>()),
			("popupList", panels),
			("descPopup_title", T(PopupManager.POPUP.descriptionPanel, "DescTitle")),
			("descPopup_desc", T(PopupManager.POPUP.descriptionPanel, "DescText")),
			("descPopup_effect", T(PopupManager.POPUP.descriptionPanel, "DescEffect")),
			("upgradePopup_title", T(PopupManager.POPUP.upgradePanel, "UpgradeTitle")),
			("upgradePopup_desc", T(PopupManager.POPUP.upgradePanel, "UpgradeText")),
			("upgradePopup_cost", T(PopupManager.POPUP.upgradePanel, "UpgradeCost")),
			("upgradePopup_chance", T(PopupManager.POPUP.upgradePanel, "UpgradeChance")),
			("upgradePopup_btn", upgradeButton),
			("upgradePopup_amount", Obj("UpgradeAmount", P(PopupManager.POPUP.upgradePanel))),
			("upgradePopup_locked", Obj("UpgradeLocked", P(PopupManager.POPUP.upgradePanel))),
			("upgradeConfirm_cost", T(PopupManager.POPUP.upgradeConfirmPanel, "UpgradeConfirmCost")),
			("slotPopup_title", T(PopupManager.POPUP.equipPanel, "SlotTitle")),
			("slotPopup_desc", T(PopupManager.POPUP.equipPanel, "SlotText")),
			("slotPopup_effect", T(PopupManager.POPUP.equipPanel, "SlotEffect")),
			("slotPopup_cost", T(PopupManager.POPUP.buySlotPanel, "SlotCost")),
			("buildingOpen_name", T(PopupManager.POPUP.openBldgPanel, "OpenBuildingName")),
			("buildingOpen_cost", T(PopupManager.POPUP.openBldgPanel, "OpenBuildingCost")),
			("gp_quantity", T(PopupManager.POPUP.ConfirmBuyGP, "ConfirmGrannyQuantity")),
			("gp_price", T(PopupManager.POPUP.ConfirmBuyGP, "ConfirmGrannyPrice")),
			("gain_quantity", T(PopupManager.POPUP.GainGP, "GainGrannyQuantity")),
			("gain_pp_quantity", T(PopupManager.POPUP.GainPP, "GainPointsQuantity")),
			("save_quantity", T(PopupManager.POPUP.saveMePanel, "SaveQuantity")),
			("panty_obtained_name", T(PopupManager.POPUP.pantyObtainedPanel, "ObtainedName")),
			("panty_obtained_image", I(PopupManager.POPUP.pantyObtainedPanel, "ObtainedImage")),
			("outOfSlots_image", I(PopupManager.POPUP.outOfSlotsPanel, "OutOfSlotsImage")),
			("outOfSlots_name", T(PopupManager.POPUP.outOfSlotsPanel, "OutOfSlotsName")),
			("outOfSlots_desc", T(PopupManager.POPUP.outOfSlotsPanel, "OutOfSlotsText")),
			("outOfSlots_cost", T(PopupManager.POPUP.outOfSlotsPanel, "OutOfSlotsCost")),
			("rejectPanty_image", I(PopupManager.POPUP.rejectPantyPanel, "RejectImage")),
			("rejectPanty_name", T(PopupManager.POPUP.rejectPantyPanel, "RejectName")),
			("rejectPanty_desc", T(PopupManager.POPUP.rejectPantyPanel, "RejectText")),
			("outOfPantyPoints", T(PopupManager.POPUP.insufficientPanel, "InsufficientPoints")),
			("buyPantyPoints", T(PopupManager.POPUP.buyPantyPointsPanel, "BuyPointsBalance")),
			("iapLog", T(PopupManager.POPUP.logPanel, "LogText")),
			("onboardTutorial_desc", T(PopupManager.POPUP.onboardTutorialPanel, "TutorialText")),
			("onboardTutorial_title", T(PopupManager.POPUP.onboardTutorialPanel, "TutorialTitle")),
			("onboardTutorial_img", I(PopupManager.POPUP.onboardTutorialPanel, "TutorialImage")),
			("onboardTutorial_header", T(PopupManager.POPUP.onboardTutorialPanel, "TutorialHeader")),
			("pause_toggleSfx", Tg(PopupManager.POPUP.returnToMenu, "PauseSoundToggle")),
			("pause_toggleBgm", Tg(PopupManager.POPUP.returnToMenu, "PauseMusicToggle")),
			("settings_toggleSfx", Tg(PopupManager.POPUP.optionsPanel, "SettingsSoundToggle")),
			("settings_toggleBgm", Tg(PopupManager.POPUP.optionsPanel, "SettingsMusicToggle")),
			("text_log", T(PopupManager.POPUP.logPanel, "DebugLog")));
		// Shop and Inventory read these two fields, which are set only here, so Popups must run
		// before them.
		shopPanel = P(PopupManager.POPUP.shopPanel);
		equipPanel = P(PopupManager.POPUP.equipPanel);
	}

	void Collections() {
		GameObject parent = Obj("Collections", canvas);
		collections = new List<GameObject>();
		counters = new List<GameObject>();
		for (int b = 0; b < 3; b++) {
			// Each building gets a scroll view whose Content child holds five 200 by 200 items.
			// The view, its item manager and its counter share index b.
			GameObject collection = Obj("Collection" + b, parent, false, typeof(RectTransform), typeof(ScrollRect));
			GameObject content = Obj("Content" + b, collection, true, typeof(RectTransform));
			var items = new List<GameObject>();
			for (int i = 0; i < 5; i++) {
				GameObject item = Obj("PantyItem" + b + "_" + i, content, true, typeof(RectTransform), typeof(Image));
				((RectTransform)item.transform).sizeDelta = new Vector2(200f, 200f);
				Script<PantyItemScript>(item);
				items.Add(item);
			}
			// The ScrollRect scrolls the Content transform made above, which holds the five items.
			collection.GetComponent<ScrollRect>().content = (RectTransform)content.transform;
			// PantyItemManager learns which building the collection belongs to and which five
			// items it manages.
			Set(Script<PantyItemManager>(collection), ("buildingIndex", b), ("pantyItemList", items));
			Script<ScrollSnap>(collection);
			collections.Add(collection);
			GameObject counter = Obj("Counter" + b, parent, false);
			Child<Text>(counter, "CounterText" + b);
			counters.Add(counter);
		}
		// The collections container is placed at y 32.8 in world units.
		parent.transform.position = new Vector3(0f, 32.8f, 0f);
	}

	void Shop() {
		// This fills the shop's placeholder slots, index 2 of both lists. Without this step,
		// MenuController and DataManager would receive a null in those slots.
		pointsTexts[2] = Child<Text>(shopPanel, "PantyPointsShop");
		grannyTexts[2] = Child<Text>(shopPanel, "GrannyShop");
		// Each pair is a quantity and its price: 1 for 100, 5 for 450 and 10 for 800. ShopItem i
		// takes pair i.
		int[][] grannyBundles = { new[] { 1, 100 }, new[] { 5, 450 }, new[] { 10, 800 } };
		for (int i = 0; i < grannyBundles.Length; i++) {
			Set(Script<ShopItemScript>("ShopItem" + i, shopPanel), ("itemQuantity", grannyBundles[i][0]), ("itemPrice", grannyBundles[i][1]));
		}
		string[] products = { "pantybundle_small", "pantybundle_large", "pantybundle_promo", "pantybundle_xl" };
		int[] quantities = { 1000, 6000, 2500, 15000 };
		var prices = new List<Text>();
		// Product i pairs with quantity i, for example pantybundle_promo with 2500. Each item's
		// price text is added in the same order, so ShopHandler's price list lines up with the
		// products.
		for (int i = 0; i < products.Length; i++) {
			IAPShopItemScript item = Script<IAPShopItemScript>("IAPItem" + i, shopPanel);
			Set(item, ("itemProductID", products[i]), ("itemQuantity", quantities[i]));
			prices.Add(Child<Text>(item.gameObject, "IAPPrice" + i));
		}
		Set(Script<ShopHandler>(shopPanel), ("scrollContentTransform", Obj("ShopContent", shopPanel).transform), ("m_iapPricesTextList", prices));
	}

	void Inventory() {
		// This fills the inventory slot, index 3 of pointsTexts. DataManager takes only the first
		// three slots, so this text reaches MenuController alone.
		pointsTexts[3] = Child<Text>(equipPanel, "PantyPointsEquip");
		GameObject content = Obj("InventoryContent", equipPanel);
		var pockets = new List<GameObject>();
		// There are eight pockets. Each has five state images, all created with false as the
		// active flag; SlotItemScript receives them and shows whichever state applies.
		for (int i = 0; i < 8; i++) {
			SlotItemScript pocket = Script<SlotItemScript>("Pocket" + i, content);
			Set(pocket,
				("panty_image", Obj("PantyImage" + i, pocket.gameObject, false, typeof(Image))),
				("addSlot_image", Obj("AddSlot" + i, pocket.gameObject, false)),
				("locked_image", Obj("Locked" + i, pocket.gameObject, false)),
				("selected_image", Obj("Selected" + i, pocket.gameObject, false)),
				("equipped_image", Obj("Equipped" + i, pocket.gameObject, false)));
			pockets.Add(pocket.gameObject);
		}
		// SlotItemManager sits on its own root object but works on the equip panel's content, its
		// eight pockets and the delete button from canvasList.
		Set(Script<SlotItemManager>("SlotItemManager"),
			("equip_image", Obj("EquipImage", equipPanel)),
			("slotItemList", pockets),
			("slotSpriteList", Sprites("slot", 16)),
			("scrollContentTransform", content.transform),
			("deleteBtn", canvasList[(int)MenuController.UI.deleteBtn].GetComponent<Button>()));
	}

	void Managers() {
		// The save-me panel supplies GameController's cost text, granny button and quantity text.
		GameObject saveMe = panels[(int)PopupManager.POPUP.saveMePanel];
		// GameController is wired to most of the scene. The notification parts are fetched by the
		// child indices that Menu set up.
		Set(Script<GameController>("GameController"),
			("target", target), ("mask", mask), ("player", player), ("bogartMenu", bogartMenu),
			("bogartCollection", Find("BogartCollection")),
			("gameScore", pointsTexts[1]),
			("notification", notifications.transform.GetChild(0).GetComponent<Animator>()),
			("notificationContainer", notifications),
			("endScreenText", notifications.transform.GetChild(3).GetComponent<Text>()),
			("endScreenImage", notifications.transform.GetChild(4).GetComponent<Image>()),
			("backgroundContainer", Find("Background")),
			("pantyCollectionList", collections), ("pantyCounterList", counters),
			("residentEndSpriteList", Sprites("resident_end", 9)), ("objectEndSpriteList", Sprites("object_end", 9)),
			("tutorialSpriteList", Sprites("tutorial", 10)),
			("saveMeCostText", Child<Text>(saveMe, "SaveMeCost")),
			("uiAnimator", uiAnimator), ("effectsAnimator", Find("Effects").GetComponent<Animator>()),
			("useGrannyButton", Child<Button>(saveMe, "UseGrannyButton")),
			("grannyQuantityText", Child<Text>(saveMe, "GrannyQuantity")),
			("uiHighlightImage", Child<Image>(canvas, "UIHighlight")),
			("highlightColorList", new List<Color> { new Color(1f, 0.4f, 0.7f), new Color(0.4f, 0.8f, 1f), new Color(1f, 0.8f, 0.2f) }));

		GameObject hiscores = Find("HiscoreContainer");
		// This returns the objects named prefix0, prefix1 and prefix2, in that order.
		// BuildingManager uses it again below.
		List<GameObject> Named(string prefix) => Enumerable.Range(0, 3).Select(i => Find(prefix + i)).ToList();
		GameObject bonus = Find("BonusPanty");
		Set(Script<MenuController>("MenuController"),
			("hiscoreContainer", hiscores), ("mask", mask),
			("buildingObjList", buildingObjects), ("buildingList", buildingObjects.Select(b => b.GetComponent<Building>()).ToList()),
			("player", player.GetComponent<Player>()), ("player_menu", bogart),
			("hiscoreImageList", Named("HiscoreImage")), ("canvasList", canvasList), ("startBtnList", Named("StartButton")),
			("maskColorList", new List<Color> { new Color(0.9f, 0.5f, 0.5f), new Color(1f, 0.8f, 0.6f), new Color(0.6f, 0.8f, 0.6f) }),
			("powerupImage", Child<Image>(canvasList[(int)MenuController.UI.powerBtnImage], "PowerupImage")),
			("powerupTimer", Obj("PowerupTimer", canvasList[(int)MenuController.UI.powerBtn], true, typeof(Image))),
			("textList", pointsTexts),
			("hiscoreTextList", Named("HiscoreText").Select(t => t.GetComponent<Text>()).ToList()),
			("lockList", Named("Lock")), ("pantyCollectionList", collections), ("pantyCounterList", counters),
			("powerupSpriteList", Sprites("powerup", 15)), ("frontHeadgearSpriteList", Sprites("headgear_front", 16)),
			("collectionSpriteList", Sprites("collection", 15)), ("collectionLockedSpriteList", Sprites("collection_locked", 15)),
			("uiAnimator", uiAnimator), ("overlayAnimator", Child<Animator>(canvas, "Overlay")),
			("busAnimator", Find("Bus").GetComponent<Animator>()),
			("posterAnimator", Find("Posters").GetComponent<Animator>()),
			("busObj", Find("Bus")),
			("menuHeadgear", bogart.transform.GetChild(0).gameObject),
			("menuHeadgearRenderer", bogart.transform.GetChild(0).GetComponent<SpriteRenderer>()),
			("collectionsHeadgearRenderer", Find("CollectionsHeadgear").GetComponent<SpriteRenderer>()),
			("m_notificationText", notifications.transform.GetChild(1).GetComponent<Text>()),
			("m_notificationImage", notifications.transform.GetChild(2).GetComponent<Image>()),
			("m_notificationSpriteList", Sprites("notification", 16)),
			("m_bonusPantyAnim", bonus.GetComponent<Animator>()), ("m_bonusPantyObj", bonus));

		GameObject dataNotification = Find("DataNotification");
		Set(Script<DataManager>("DataManager"),
			("pantySpriteList", Sprites("panty", 15)),
			("notificationAnim", dataNotification.transform.GetChild(0).GetComponent<Animator>()),
			("notificationContainer", dataNotification),
			("notificationName", dataNotification.transform.GetChild(1).GetComponent<Text>()),
			("notificationDesc", dataNotification.transform.GetChild(2).GetComponent<Text>()),
			("target", target),
			("grannyPantyTextList", grannyTexts),
			("pantyTextList", pointsTexts.Take(3).ToList()));

		GameObject sound = Obj("SoundHandler", null, true, typeof(AudioSource));
		// The background music source loops, and its starting clip lasts 60 seconds.
		sound.GetComponent<AudioSource>().clip = new AudioClip("bgm_menu", 60f);
		sound.GetComponent<AudioSource>().loop = true;
		Set(Script<SoundHandler>(sound),
			("m_bgmAudioSource", sound.GetComponent<AudioSource>()), ("m_sfxAudioObject", Obj("SFX", sound)),
			("m_bgmAudioList", Clips("bgm", 2)), ("m_sfxAudioList", Clips("sfx", 28)),
			("m_sfxPantyCollectList", Clips("collect", 4)), ("m_sfxResidentHitList", Clips("resident_hit", 9)),
			("m_sfxObjectHitList", Clips("object_hit", 9)), ("m_sfxBlockerList", Clips("blocker", 3)),
			("m_sfxPantyBackgroundList", Clips("panty_background", 5)), ("m_sfxPantyList", Clips("panty", 15)));
		// These names match the toggles that Popups created under returnToMenu and optionsPanel.
		// The lambdas look up SoundHandler.Instance only when a toggle changes, and they pass the
		// toggle itself rather than its new value.
		foreach (string prefix in new[] { "Pause", "Settings" }) {
			Toggle music = Find(prefix + "MusicToggle").GetComponent<Toggle>(), sfx = Find(prefix + "SoundToggle").GetComponent<Toggle>();
			music.onValueChanged.AddListener(on => SoundHandler.Instance.ToggleBGM(music));
			sfx.onValueChanged.AddListener(on => SoundHandler.Instance.ToggleSFX(sfx));
		}

		// Each manager below builds its prefab, sets any of its fields, and only then calls Asset.
		// This way Fill and MakePrefab see a finished object.
		GameObject window = Prefab("Window", "Untagged", typeof(SpriteRenderer), typeof(Animator), typeof(Window));
		Set(Script<WindowManager>("WindowManager"),
			("windowPrefabList", new List<GameObject> { Asset(window) }), ("windowSpriteList", Sprites("window", 3)),
			("bogartPrefab", player), ("bogart", player));

		GameObject floor = Prefab("Floor", "Untagged", typeof(SpriteRenderer), typeof(Floor));
		// Floor's renderer is set before Asset turns the object into a prefab.
		Set(floor.GetComponent<Floor>(), ("spriteRenderer", floor.GetComponent<SpriteRenderer>()));
		// There are ten floor sprites, each named bldg_floor_ followed by an entry here, for
		// example bldg_floor_2_3.
		string[] floorSprites = { "0_0", "0_1", "0_2", "0_3", "0_4", "1_0", "2_0", "2_1", "2_2", "2_3" };
		Set(Script<FloorManager>("FloorManager"),
			("floorPrefabList", new List<GameObject> { Asset(floor) }),
			("allFloorList", floorSprites.Select(s => new Sprite("bldg_floor_" + s)).ToList()));

		GameObject resident = Prefab("Resident", "Resident", typeof(SpriteRenderer), typeof(Animator), typeof(BoxCollider2D), typeof(Resident));
		resident.GetComponent<BoxCollider2D>().size = new Vector2(1f, 1.5f);
		Set(Script<ResidentManager>("ResidentManager"),
			("silhouetteSpriteList", Sprites("silhouette", 9)), ("residentSpriteList", Sprites("resident", 9)),
			("residentPrefab", Asset(resident)));

		GameObject panty = Prefab("Panty", "Panty", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Panty));
		Set(panty.GetComponent<Panty>(), ("m_specialCollectParticle", Child<ParticleSystem>(panty, "SpecialCollect")), ("goldenPantyList", Sprites("golden_panty", 2)));
		Set(Script<PantyManager>("PantyManager"),
			("pantyImageList", Sprites("panty", 8)), ("specialPantyImageList", Sprites("special_panty", 15)),
			("pantyPrefab", Asset(panty)));

		GameObject envObject = Prefab("EnvObject", "EnvObject", typeof(Animator), typeof(BoxCollider2D), typeof(EnvObject), typeof(ObjectCollision));
		Set(envObject.GetComponent<EnvObject>(), ("animator", envObject.GetComponent<Animator>()), ("objectChild", Obj("Sprite", envObject, true, typeof(SpriteRenderer))));
		Set(Script<EnvObjectManager>("EnvObjectManager"),
			("objectImageList", Sprites("object", 9)), ("objectPrefab", Asset(envObject)), ("poopSpriteList", Sprites("poop", 3)));

		GameObject misc = Prefab("Misc", "Untagged", typeof(SpriteRenderer), typeof(Animator), typeof(MiscObject));
		Set(misc.GetComponent<MiscObject>(), ("animator", misc.GetComponent<Animator>()));
		Set(Script<MiscManager>("MiscManager"), ("miscPrefab", Asset(misc)), ("miscSpriteList", Sprites("misc", 8)));

		GameObject light = Prefab("Light", "Untagged", typeof(SpriteRenderer), typeof(LightObj));
		Set(Script<LightManager>("LightManager"), ("lightPrefab", Asset(light)));

		// With stopAction set to Disable, Unity deactivates the object when its particle system
		// stops, so the effect can be reused later.
		GameObject Pooled(GameObject effect) {
			Set(effect.GetComponent<ParticleSystem>(), ("stopAction", ParticleSystemStopAction.Disable));
			return effect;
		}
		// These effects are built without Prefab and so have no prefabScripts entry. They go
		// straight to MakePrefab, since Asset would throw for them.
		List<GameObject> Effects(string name, int count) => Enumerable.Range(0, count)
			.Select(i => EngineHost.MakePrefab(Obj(name + i, null, true, typeof(ParticleSystem)))).ToList();
		Set(Script<ParticleManager>("ParticleManager"),
			("particlePrefabList", Enum.GetNames(typeof(ParticleManager.PARTICLE))
				.Select(n => Asset(Pooled(Prefab("Particle_" + n, "Untagged", typeof(ParticleSystem), typeof(Particle))))).ToList()),
			("residentFxList", Effects("ResidentFX", 9)), ("objectFxList", Effects("ObjectFX", 9)));

		// BuildingManager sits on the Buildings container, and its lists use building order 0 to
		// 2.
		Set(Script<BuildingManager>(buildings),
			("buildingList", buildingObjects.Select(b => b.GetComponent<Building>()).ToList()),
			("roofList", Named("Roof")), ("extraFloorList", Named("ExtraFloor")),
			("animatorList", buildingObjects.Select(b => b.GetComponent<Animator>()).ToList()),
			("outlineAnimatorList", Named("Outline").Select(o => o.GetComponent<Animator>()).ToList()),
			("outlineObjectList", Named("Outline")));

		Set(Script<TouchControls>("TouchControls"),
			("buildingContainer", buildings), ("uiCanvas", Find("MenuCanvas").transform), ("bogart", bogart),
			("targetPosList", new[] { 0f, -17f, -34f, -51f }), ("bogartAnimator", bogart.GetComponent<Animator>()),
			("tutorialPointer", Find("TutorialPointer")));

		// The analytics flag is set to true here.
		Set(Script<AnalyticsHandler>("AnalyticsHandler"), ("ANALYTICS_ENABLED", true));
		Script<PTTools>("PTTools");
		Script<AdsController>("AdsController");
		Script<SupersonicVideoEvents>("SupersonicVideoEvents");
	}
}
