/*
 * Checks the rules the journeys depend on, one at a time: each test launches through the shared
 * base, then calls the singletons directly, sets their fields, or reads private lists by
 * reflection. Some tests write saved tables, pockets or stats before launch so the game loads them
 * as earlier progress. Tests that change a global switch, such as billing products or ads, set it
 * back in a finally block so later tests start from the defaults. Expected values are traced
 * numbers: costs, caps, cost doubling, window positions and timers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules, branches and error paths the jobs rest on.
/// </summary>
public class RulesTests : GameTest {
	[Fact]
	public void SignedPreferences_NeedTheSignatureKeyAndTakeAFreshSaltEachWrite() {
		// A key written with plain PlayerPrefs has no signature, so HasKey is false, yet GetInt
		// still reads its 5; a missing key falls back to the default 7.
		StartAtMenu();
		DataManager data = DataManager.Instance;
		PlayerPrefs.SetInt("plain", 5);
		Assert.False(data.HasKey("plain"));
		Assert.Equal(5, data.GetInt("plain"));
		Assert.Equal(7, data.GetInt("missing", 7));

		// SetInt stores a _rnd salt of 10 letters or digits and an _enc signature of 64 lowercase
		// hex characters; writing the same 42 again must change both, so a new salt is drawn on
		// each write.
		data.SetInt("coins", 42);
		Assert.True(data.HasKey("coins"));
		Assert.Equal(42, data.GetInt("coins"));
		string salt = PlayerPrefs.GetString("coins_rnd"), signature = PlayerPrefs.GetString("coins_enc");
		Assert.Matches("^[a-zA-Z0-9]{10}$", salt);
		Assert.Matches("^[0-9a-f]{64}$", signature);
		data.SetInt("coins", 42);
		Assert.NotEqual(salt, PlayerPrefs.GetString("coins_rnd"));
		Assert.NotEqual(signature, PlayerPrefs.GetString("coins_enc"));
	}

	[Fact]
	public void TablesOnAndroid_KeepTheSavedCopyUnlessTheBundledVersionIsNewerAndCarryProgressOver() {
		// Saved panties and buildingStats are given a lower version, tutorial only an edited
		// title. The older panties table must be replaced by the bundled one, the tutorial kept as
		// saved, and the older stats replaced but keeping the saved hiscore of 70, written back at
		// version 1.
		SaveTable("panties", xml => xml.Replace("<Version>1</Version>", "<Version>0</Version>").Replace("Angel Panty", "Old Angel"));
		SaveTable("tutorial", xml => xml.Replace("Residents", "Saved Residents"));
		SaveTable("buildingStats", xml => xml.Replace("<Version>1</Version>", "<Version>0</Version>").Replace("<hiscore>0</hiscore>", "<hiscore>70</hiscore>"));
		StartAtMenu();
		Assert.Equal("Angel Panty", DataManager.Instance.getPantyData("panty_0_0").name);
		Assert.Equal("Saved Residents", DataManager.Instance.getTutorialData("babes").title);
		Assert.Equal(70, DataManager.Instance.getStatsData("building_0").hiscore);
		Assert.Equal(1, BuildingStatsContainer.LoadFromText(SavedTable("buildingStats")).Version);
		Assert.Contains("Angel Panty", SavedTable("panties"));
	}

	[Fact]
	public void TablesElsewhere_LoadFromResourcesAndSaveBackIntoThem() {
		// The bundled tables are copied into a data folder and the host reset as a Linux player
		// with prefs kept apart; the scene is loaded directly, and unlocking building 1 must be
		// written into the copied Resources table, not the prefs folder.
		string data = Path.Combine(saveDir, "data");
		foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "XML"))) {
			Directory.CreateDirectory(Path.Combine(data, "Resources", "XML"));
			File.Copy(file, Path.Combine(data, "Resources", "XML", Path.GetFileName(file)));
		}
		EngineHost.Reset(data, Path.Combine(saveDir, "prefs"), RuntimePlatform.LinuxPlayer);
		Scenes.Register();
		EngineHost.LoadScene(3);
		Assert.True(WaitUntil(() => State == GameController.STATE.menu, 10f));
		MenuController.Instance.pPoints = 1000;
		Run("wait 1", "call Building1 showLocked", "call MenuController checkPointsForBldg");
		string saved = File.ReadAllText(Path.Combine(data, "Resources", "XML", "buildingStats.xml"));
		Assert.False(BuildingStatsContainer.LoadFromText(saved).Buildings[1].locked);
		Assert.False(File.Exists(Path.Combine(saveDir, "prefs", "buildingStats.xml")));
	}

	[Fact]
	public void SaveMe_CostDoublesWithinARunFailsWhenShortAndResetsOnRestart() {
		// Two hits cost 1 and then 2, using all three granny panties; the third hit's cost of 4
		// cannot be paid, so the use button is off and the out-of-stock panel shows. After
		// PrepareRestart, the new run's first hit costs 1 again.
		StartRun(godMode: false);
		foreach (int cost in new[] { 1, 2 }) {
			Assert.True(GetHit(60f));
			Assert.True(WaitUntil(() => Shown("saveMePanel"), 4f));
			Assert.Equal("/ " + cost, Text("SaveMeCost"));
			Run("call GameController checkForParachute");
			Assert.True(WaitUntil(() => State == GameController.STATE.active, 5f));
		}
		Assert.Equal(0, DataManager.Instance.grannyPanty);
		Assert.True(GetHit(60f));
		Assert.True(WaitUntil(() => Shown("saveMePanel"), 4f));
		Assert.False(Host.Find("UseGrannyButton").GetComponent<UnityEngine.UI.Button>().interactable);
		Run("call GameController checkForParachute");
		Assert.True(Shown("OutOfGrannyPanty"));
		Assert.Equal("/ 4", Text("SaveMeCost"));

		Run("call GameController startFall", "wait 3", "call GameController PrepareRestart", "wait 2", "swipe up");
		Assert.True(GetHit(60f));
		Assert.True(WaitUntil(() => Shown("saveMePanel"), 4f));
		Assert.Equal("/ 1", Text("SaveMeCost"));
	}

	[Fact]
	public void RestartedRun_StillOffersTheBuildingsLockedPanties() {
		// After a restart mid-run, the angel panty with pChance 100 must still show within 90
		// seconds of climbing.
		SavePantyStats(stats => stats[0].pChance = 100);
		StartRun();
		Run("call GameController pauseGame", "call GameController PrepareRestart", "wait 2", "swipe up");
		Assert.True(Climb(() => EngineHost.SceneObjects.Any(o => o.GetComponent<Panty>() is Panty p && p.getActive && p.type == Panty.TYPE.angel), 90f));
	}

	[Fact]
	public void ScoreAndPoints_AreCappedAndFloored() {
		StartRun();
		GameController game = GameController.Instance;
		// Points cap at 99999, so 99995 plus 10 stops there. Losing 20 from a score of 10 floors
		// the score at 0 and points stay at 99999; gaining 10 and losing 5 gives score 5 and
		// points 99994; losing 5 with 3 points floors points at 0.
		MenuController.Instance.pPoints = 99995;
		game.incrementScore(10);
		Assert.Equal(99999, MenuController.Instance.pPoints);
		game.decrementScore(20);
		Assert.Equal(0, game.score);
		Assert.Equal(99999, MenuController.Instance.pPoints);
		game.incrementScore(10);
		game.decrementScore(5);
		Assert.Equal(5, game.score);
		Assert.Equal(99994, MenuController.Instance.pPoints);
		MenuController.Instance.pPoints = 3;
		game.decrementScore(5);
		Assert.Equal(0, MenuController.Instance.pPoints);

		// Granny panties cap at 999, and the run's counter shows the capped value.
		DataManager.Instance.updateGrannyPanty(1500);
		Assert.Equal(999, DataManager.Instance.grannyPanty);
		Assert.Equal("999", Text("GrannyGame"));
	}

	[Fact]
	public void PantyUpgrade_AddsFivePercentAndCostsMoreUpToSixtyThenMaxesAtAHundred() {
		StartAtMenu();
		// With 0 points the first upgrade offers points; with 99999 the loop upgrades until
		// maxedOut, noting each cost before paying it. Costs rise by 220 to 2200 on the tenth and
		// stay there, 17 upgrades in all, so pChance ends at 10 + 5 × 17 = 95 while chance reads
		// 100.
		Run("call MenuController GoToCollections", "wait 1", "call PantyItem0_0 pantySelect 0");
		Run("call MenuController checkPoints");
		Assert.True(Shown("buyPantyPointsPanel"));
		MenuController.Instance.pPoints = 99999;
		var costs = new List<int>();
		PantyStats stats = DataManager.Instance.getPantyStatsData("panty_0_0");
		while (!stats.maxedOut) {
			costs.Add(stats.cost);
			Run("call MenuController checkPoints");
		}
		Assert.Equal(new[] { 220, 440, 660, 880, 1100, 1320, 1540, 1760, 1980, 2200, 2200, 2200, 2200, 2200, 2200, 2200, 2200 }, costs);
		Assert.Equal(100, stats.chance);
		Assert.Equal(95, stats.pChance);
		Assert.True(Shown("UpgradeLocked"));
		Assert.False(Host.Find("UpgradeButton").GetComponent<UnityEngine.UI.Button>().interactable);
		Assert.Equal(99999 - costs.Sum(), MenuController.Instance.pPoints);
	}

	[Fact]
	public void WindowGrid_StaysInRowsOfFourAsRowsAreRecycledAndIsLaidAgainNextRun() {
		StartRun();
		// The private tempFloorList is read by reflection so the climb ends only once no floors
		// are queued and lastPos has passed 110.
		var queuedFloors = (List<GameObject>)typeof(FloorManager).GetField("tempFloorList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(FloorManager.Instance);
		Assert.True(Climb(() => FloorManager.Instance.lastPos > 110f && queuedFloors.Count == 0, 30f));
		List<GameObject> windows = WindowManager.Instance.windows;
		Assert.Equal(60, windows.Count);
		// Slots keep rows of four: slot i sits in column i % 4 at x = -4.016 + 2.643 × column, and
		// slot i + 4 is 4.29 above it; slot 6, for example, is column 2 at x = 1.270. After
		// climbing, the lowest slot is above 30 and the player stands 0.4 below some slot's
		// centre.
		for (int i = 0; i < 56; i++) {
			Assert.Equal(-4.016f + 2.643f * (i % 4), windows[i].transform.position.x, 3);
			Assert.Equal(4.29f, windows[i + 4].transform.position.y - windows[i].transform.position.y, 3);
		}
		Assert.True(windows[0].transform.position.y > 30f);
		Vector3 player = Player.Instance.transform.position;
		Assert.Contains(windows, w => Math.Abs(w.transform.position.x - player.x) < 0.01f && Math.Abs(w.transform.position.y - 0.4f - player.y) < 0.01f);

		// Leaving to the menu and selecting building 0 again lays the grid afresh, with the first
		// slot back at 25.594.
		Run("call GameController pauseGame", "call GameController StartImageFade", "wait 1", "call Building0 SelectEnd", "wait 1.5");
		Assert.Equal(25.594f, WindowManager.Instance.windows[0].transform.position.y, 3);
	}

	[Fact]
	public void StartingFloorsDropped_AreLaidAgainByTheNextRun() {
		StartRun();
		// returnStartingFloors is called mid-run before leaving; the next run must still lay 15
		// active floors and 60 slots, the last one in column 3.
		Run("call GameController pauseGame", "call FloorManager returnStartingFloors", "call GameController StartImageFade", "wait 1", "call Building0 SelectEnd", "wait 1.5", "swipe up", "wait 2");
		Assert.Equal(15, EngineHost.SceneObjects.Count(o => o.activeInHierarchy && o.GetComponent<Floor>() != null));
		Assert.Equal(60, WindowManager.Instance.windows.Count);
		Assert.Equal(3, WindowManager.Instance.windows[59].GetComponentInChildren<Window>().col);
	}

	[Fact]
	public void WindowClosedWhileOpen_StaysOpenWhenOpenedAgainBeforeItsOldSlideDown() {
		StartRun();
		SkipTutorials();
		// An open window is closed and at once reopened through the openWindow coroutine; after 4
		// seconds it must still be open.
		Window window = Spawned<Window>(w => w.getActive, 20f);
		GameObject slide = window.transform.parent.gameObject;
		WindowManager.Instance.closeWindows();
		WindowManager.Instance.StartCoroutine(WindowManager.Instance.openWindow(WindowManager.Instance.windows.IndexOf(slide), slide));
		Run("wait 4");
		Assert.True(window.getActive);
	}

	[Fact]
	public void Pigeon_ReleasesItsWindowWhenItFliesOff() {
		StartRun();
		SkipTutorials();
		// A single pigeon is set to appear after 0.1 seconds with 60-second timers; exactly one
		// window is marked as holding it, and its flying off must clear that mark.
		EnvObjectManager.Instance.setEnvObject(new BuildingContainer.EnvObjectData { id = "pigeon", count = 1, startTimer = 0.1f, minTimer = 60f, maxTimer = 60f });
		EnvObject pigeon = Spawned<EnvObject>(e => e.getType == EnvObject.TYPE.pigeon, 2f);
		Window window = WindowManager.Instance.windows.Select(s => s.GetComponentInChildren<Window>()).Single(w => w.objectSet);
		Assert.True(WaitUntil(() => !pigeon.gameObject.activeSelf, 6f));
		Assert.False(window.objectSet);
	}

	[Fact]
	public void PantyLeftUncollected_ReleasesItsWindowWhenItExpires() {
		StartRun();
		SkipTutorials();
		// The panty chosen lies more than 1 unit sideways from the player, and Climb only moves up
		// in the player's column, so it is left uncollected; when it expires its window's bonus
		// flag must be cleared.
		Panty panty = Spawned<Panty>(p => p.type <= Panty.TYPE.normal_2 && Math.Abs(p.transform.position.x - Player.Instance.transform.position.x) > 1f, 10f);
		Window window = WindowManager.Instance.windows.Select(s => s.GetComponentInChildren<Window>()).Single(w => w.bonusObject == panty.gameObject);
		Assert.True(Climb(() => !panty.gameObject.activeSelf, 20f));
		Assert.False(window.bonusObjectSet);
	}

	[Fact]
	public void RunLeftFromPauseWithAWindowOpen_LeavesNoWindowActiveForTheNextRun() {
		StartRun();
		// Leaving from pause while a window is open must leave every slot's window inactive once
		// the next run is laid.
		Assert.NotNull(Spawned<Window>(w => w.getActive, 20f));
		Run("call GameController pauseGame", "call GameController StartImageFade", "wait 1", "call Building0 SelectEnd", "wait 1.5");
		Assert.DoesNotContain(WindowManager.Instance.windows, w => w.GetComponentInChildren<Window>().getActive);
	}

	[Fact]
	public void Residents_AreChosenWithoutRepeatsUntilEveryTypeHasCome() {
		StartRun();
		// Four resident types are set and eight residents made in the first eight slots; each
		// group of four must hold all four types, so no type comes twice before every type has
		// come.
		ResidentManager.Instance.setResidents(new[] { 0, 1, 2, 3 }.Select(id => new BuildingContainer.ResidentData { id = id }).ToArray());
		List<GameObject> windows = WindowManager.Instance.windows;
		var types = new List<Resident.TYPE>();
		for (int i = 0; i < 8; i++) {
			GameObject resident = ResidentManager.Instance.generateResident(windows[i].transform.position, windows[i], i, false);
			types.Add(resident.GetComponent<Resident>().type);
		}
		Assert.Equal(4, types.Take(4).Distinct().Count());
		Assert.Equal(4, types.Skip(4).Distinct().Count());
	}

	[Fact]
	public void Residents_ReRolledForAWindowWithAnObjectArePlacedAndUseUpOnlyTheDrawnSlot() {
		StartRun();
		// Ids 4 and 0 are set and both slots flagged as holding a bonus object; each resident made
		// must be a granny placed 0.05 right of its slot, and the private validChoices list, read
		// by reflection, must hold 1 entry after the first and 2 after the second.
		ResidentManager.Instance.setResidents(new[] { 4, 0 }.Select(id => new BuildingContainer.ResidentData { id = id }).ToArray());
		var validChoices = (List<int>)typeof(ResidentManager).GetField("validChoices", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ResidentManager.Instance);
		List<GameObject> windows = WindowManager.Instance.windows;
		for (int i = 0; i < 2; i++) {
			windows[i].GetComponentInChildren<Window>().bonusObjectSet = true;
			Resident resident = ResidentManager.Instance.generateResident(windows[i].transform.position, windows[i], i, false).GetComponent<Resident>();
			Assert.Equal(Resident.TYPE.granny, resident.type);
			Assert.Equal(windows[i].transform.position.x + 0.05f, resident.transform.position.x, 3);
			Assert.Equal(i == 0 ? 1 : 2, validChoices.Count);
		}
	}

	[Fact]
	public void Inventory_ASetPocketShowsItsDescriptionAndItsDeleteEventNamesTheDeletedPanty() {
		// Pockets 1 and 2 are set before launch, pocket 1 with a description; choosing it shows
		// that text, and deleting it logs an event naming Angel Panty.
		SaveSlots(slots => {
			slots[1].p_id = "angel";
			slots[1].name = "Angel Panty";
			slots[1].description = "Heavenly wings lift you skyward.";
			slots[2].p_id = "rubber_ducky";
			slots[2].name = "Rubber Ducky Panty";
			slots[1].set = slots[2].set = true;
		});
		StartAtMenu();
		Run("call SlotItemManager initializeSlotItems", "call Pocket1 setSlotData");
		Assert.Equal("Heavenly wings lift you skyward.", Text("SlotText"));

		Run("call SlotItemManager checkIfSet", "call SlotItemManager checkIfDelete");
		Assert.Contains("DEL_Item {Panty Headgear=Angel Panty}", Output);
	}

	[Fact]
	public void ParticleEffects_EndAndTheirPooledObjectIsReused() {
		StartAtMenu();
		// Two generic hit effects are made three seconds apart; the second must reuse the first
		// one's pooled object, leaving one such particle in the scene.
		for (int i = 0; i < 2; i++) {
			ParticleManager.Instance.generateParticle(Vector3.zero, ParticleManager.PARTICLE.generic_hit);
			Run("wait 3");
		}
		Assert.Single(EngineHost.SceneObjects, o => o.GetComponent<Particle>()?.type == ParticleManager.PARTICLE.generic_hit);
	}

	[Fact]
	public void Popups_AreRoutedByTheirKey() {
		StartAtMenu();
		// Index 10 opens openBldgPanel with the medium overlay; 4 adds the upgrade confirm
		// subpopup; 3 swaps the main panel for the description but keeps the subpopup; 20 opens
		// the shop and log and drops both. Hide must leave no popup active and both flags false.
		Run("call PopupManager ShowOnIndex 10");
		Assert.True(Shown("openBldgPanel") && Shown("mediumPanelOverlay") && PopupManager.Instance.popupOpen);
		Run("call PopupManager ShowOnIndex 4");
		Assert.True(Shown("openBldgPanel") && Shown("upgradeConfirmPanel") && Shown("mediumPanel") && PopupManager.Instance.subpopupOpen);
		Run("call PopupManager ShowOnIndex 3");
		Assert.False(Shown("openBldgPanel"));
		Assert.True(Shown("descriptionPanel") && Shown("upgradeConfirmPanel"));
		Run("call PopupManager ShowSubPopup 3");
		Assert.True(Shown("descriptionPanel") && Shown("upgradeConfirmPanel"));
		Run("call PopupManager ShowOnIndex 20");
		Assert.True(Shown("shopPanel") && Shown("popupOverlay") && Shown("logPanel"));
		Assert.False(Shown("upgradeConfirmPanel") || Shown("descriptionPanel"));
		Run("call PopupManager Hide", "wait 0.1");
		Assert.DoesNotContain(EngineHost.SceneObjects, o => o.activeInHierarchy && o.GetComponent<Popup>() != null);
		Assert.False(PopupManager.Instance.popupOpen || PopupManager.Instance.subpopupOpen);
	}

	[Fact]
	public void Billing_UnpaidFailsThePurchaseAndATestSetPaidOneAddsCappedPoints() {
		// Two bundles are put on sale through the billing plugin's test hook; the finally block
		// empties the list so later tests see none.
		try {
			GoogleIAB.TestSetProductsForSale(
				new GoogleSkuInfo { productId = "pantybundle_small", price = "0.99", priceCurrencyCode = "USD" },
				new GoogleSkuInfo { productId = "pantybundle_large", price = "4.99", priceCurrencyCode = "USD" });
			StartAtMenu();
			Run("call MenuController checkBeforeShopOpen");
			Assert.False(Shown("logPanel"));
			Assert.Equal("USD 0.99", Text("IAPPrice0"));
			// IAPItem2 asks for a promo bundle not in the list, so the purchase fails with
			// response 4 and no points; IAPItem0 then adds 1000, also stored in the
			// game_panty_points preference.
			Run("call shopPanel buyConsumableIAPItem IAPItem2");
			Assert.Contains("purchaseFailedEvent: Item unavailable: pantybundle_promo is not for sale., response: 4", Output);
			Assert.Equal(0, MenuController.Instance.pPoints);

			Run("call shopPanel buyConsumableIAPItem IAPItem0");
			Assert.Equal(1000, MenuController.Instance.pPoints);
			Assert.True(Shown("GainPP"));
			Assert.Equal(1000, PlayerPrefs.GetInt("game_panty_points"));
			Assert.Contains("Flurry: BUY_PantyPoints {Panty Points=1000}", Output);

			// From 95000, the large bundle asks to continue and then stops at the 99999 cap; at
			// the cap, even the small bundle shows the max-points panel.
			MenuController.Instance.pPoints = 95000;
			Run("call shopPanel afterGainPP", "wait 0.1", "call MenuController checkBeforeShopOpen", "call shopPanel buyConsumableIAPItem IAPItem1");
			Assert.True(Shown("continuePurchasePanel"));
			Run("call shopPanel continuePurchaseIAPItem");
			Assert.Equal(99999, MenuController.Instance.pPoints);
			Run("call shopPanel afterGainPP", "wait 0.1", "call MenuController checkBeforeShopOpen", "call shopPanel buyConsumableIAPItem IAPItem0");
			Assert.True(Shown("maxPPPanel"));
		}
		finally {
			GoogleIAB.TestSetProductsForSale();
		}
	}

	[Fact]
	public void RewardedVideo_ButtonIsOffWhileAdsAreDisabled() {
		StartAtMenu();
		// Ads are turned off before the save-me popup at index 16 opens, and turned back on in
		// finally so other tests keep them.
		PT_Ads.EnableAds(false);
		try {
			Run("call PopupManager ShowOnIndex 16");
			Assert.False(Host.Find("VideoButton").GetComponent<UnityEngine.UI.Button>().interactable);
			Assert.Contains("<Ads>  ads system enabled? False", Output);
		}
		finally {
			PT_Ads.EnableAds(true);
		}
	}

	[Fact]
	public void CaughtBelowTheScreen_EndsTheRunWithoutSaveMeAndReportsTheFloor() {
		StartRun();
		// Apart from closing tutorials the player stays idle after the first swipe; the run must
		// end within 40 seconds without a save-me offer and be logged as caught on floor 1.
		Assert.True(WaitUntil(() => { CloseTutorial(); return Text("EndScreenText") != ""; }, 40f));
		Run("wait 1");
		Assert.False(Shown("saveMePanel"));
		Assert.Contains("Flurry: FREQ_DeathCause_B0 {Death Cause=Caught}", Output);
		Assert.Contains("Flurry: FREQ_DeathArea_B0 {Death at Floor=1}", Output);
	}

	[Fact]
	public void QuitFromTheMenu_SendsTheSessionSummary() {
		// Quitting straight from the menu still sends the highest floor for building 0, here 0.
		StartAtMenu();
		EngineHost.Quit();
		Assert.Contains("Flurry: COUNT_HighestFloor_B0 {Highest Floor=0}", Output);
	}

	[Fact]
	public void RowCount_WrapsToTheFirstColumnSoAFullRowIsSeen() {
		StartRun();
		List<GameObject> windows = WindowManager.Instance.windows;
		// Slots 40 to 43 are one row set active, active, inactive, active; checkRow(42, 2) must
		// count 3, and with slot 43 also off, checkRow(43, 3) must count 2, the active windows of
		// the whole row including its first two slots.
		bool[] active = { true, true, false, true };
		for (int i = 0; i < 4; i++) windows[40 + i].GetComponentInChildren<Window>().getActive = active[i];
		Assert.Equal(3, WindowManager.Instance.checkRow(42, 2));
		windows[43].GetComponentInChildren<Window>().getActive = false;
		Assert.Equal(2, WindowManager.Instance.checkRow(43, 3));
	}

	[Fact]
	public void PotatoBulb_TurnsDangerousAfterThreeSecondsAndLivesTwoMore() {
		StartRun();
		SkipTutorials();
		// A potato bulb is made 8 above the player: it must turn active between 2.9 and 3.1
		// seconds and be gone between 4.9 and 5.1.
		EnvObjectManager.Instance.generateObject(Player.Instance.transform.position + new Vector3(0f, 8f, 0f), EnvObject.TYPE.potato_bulb);
		EnvObject bulb = EngineHost.SceneObjects.Select(o => o.GetComponent<EnvObject>()).First(e => e != null && e.gameObject.activeSelf);
		Run("wait 2.9");
		Assert.False(bulb.getActive);
		Run("wait 0.2");
		Assert.True(bulb.getActive);
		Run("wait 1.8");
		Assert.True(bulb.gameObject.activeSelf);
		Run("wait 0.2");
		Assert.False(bulb.gameObject.activeSelf);
	}

	[Fact]
	public void Tables_ResolveEveryIdTheScriptsLookUp() {
		StartAtMenu();
		DataManager data = DataManager.Instance;
		// Headgear i maps to panty_(i / 5)_(i % 5), so index 7, paint, is panty_1_2; each id must
		// agree across the panty, stats and power-up tables, with a base power index from 1 to 5.
		string[] headgear = { "angel", "rubber_ducky", "penguin", "galaxy", "piggy", "origami", "sakura", "paint", "robot", "pirate", "butterfly", "polka", "police", "alien", "sheriff" };
		PowerupContainer powerups = PowerupContainer.LoadFromText(SavedTable("powerups"));
		for (int i = 0; i < 15; i++) {
			string id = "panty_" + i / 5 + "_" + i % 5;
			Assert.Equal(headgear[i], data.getPantyData(id).p_id);
			Assert.Equal(i, data.getPantyDataByName(headgear[i]).index);
			Assert.Equal(headgear[i], data.getPantyStatsData(id).p_id);
			PowerupData powerup = powerups.Powerups.Single(p => p.id == headgear[i]);
			Assert.Equal(i, powerup.index);
			Assert.InRange(powerup.basePowerIndex, 1, 5);
		}
		// Each of the three buildings needs stats, at least four floors starting at level 0 and
		// ending on a max floor, and resident ids from 0 to 7.
		for (int b = 0; b < 3; b++) {
			BuildingContainer.BuildingData building = data.getBuildingData("building_" + b);
			Assert.NotNull(data.getStatsData("building_" + b));
			Assert.True(building.floors.Length >= 4 && building.floors[0].level == 0 && building.floors.Last().isMax);
			Assert.All(building.floors, f => Assert.All(f.residents, r => Assert.InRange(r.id, 0, 7)));
		}
		foreach (string id in new[] { "babes", "tyke", "smelly_dude", "school_girl", "crying_baby", "classic", "special", "grandma", "pigeon", "flower_pot" }) {
			Assert.NotNull(data.getTutorialData(id));
			Assert.NotNull(Resources.Load("Tutorial/iconTut_" + id, typeof(Sprite)));
		}
		// Pocket 0 holds the default item, and three pockets are available at the start.
		Assert.Equal("default", data.slotList[0].p_id);
		Assert.Equal(3, data.slotList.Count(s => s.available));
	}

	[Fact]
	public void Scoring_NoticesANewHighScoreDoublesWithTheDoublerPaysEveryFiftyFloorsAndChargesBriefs() {
		// A saved hiscore of 5 makes the first 10-point panty a new high score; piggy is equipped
		// in pocket 1 for the doubling later on.
		SaveTable("buildingStats", xml => xml.Replace("<hiscore>0</hiscore>", "<hiscore>5</hiscore>"));
		SaveSlots(slots => {
			slots[0].equipped = false;
			slots[1].p_id = "piggy";
			slots[1].set = slots[1].equipped = true;
		});
		StartRun();
		Assert.Equal(10, Steer(Spawned<Panty>(p => p.type <= Panty.TYPE.normal_2, 10f).gameObject, 20f));
		Assert.Equal("New high score!", Text("NotificationText"));

		// floor_count is set to 49 and swipes repeat until it reaches 50; the score gained in that
		// last step must be between 100 and 110, with the bonus panty shown.
		Player.Instance.floor_count = 49;
		int gained = 0;
		for (int i = 0; i < 20 && Player.Instance.floor_count < 50; i++) {
			CloseTutorial();
			int before = GameController.Instance.score;
			Run("swipe up", "wait 0.5");
			gained = GameController.Instance.score - before;
		}
		Assert.Equal(50, Player.Instance.floor_count);
		Assert.InRange(gained, 100, 110);
		Assert.True(Shown("BonusPanty"));

		// The piggy power-up sets the multiplier to 2, so the next normal panty scores 20; once
		// the multiplier is back to 1, a smelly brief made at the player takes 20 points.
		Run("call Player activatePowerup");
		Assert.Equal(2, GameController.Instance.mult);
		Assert.Equal(20, Steer(Spawned<Panty>(p => p.type <= Panty.TYPE.normal_2 && p.transform.position.y < Player.Instance.transform.position.y + 5f, 10f).gameObject, 20f));
		Assert.True(Climb(() => GameController.Instance.mult == 1, 10f));
		int score = GameController.Instance.score;
		EnvObjectManager.Instance.generateObject(Player.Instance.transform.position + new Vector3(0f, 0.4f, 0f), EnvObject.TYPE.smelly_brief);
		Run("wait 0.2");
		Assert.Equal(score - 20, GameController.Instance.score);
	}

	[Fact]
	public void SpecialPantyWithFullPockets_OffersAPocketBoughtInTheRun() {
		// With pockets 1 and 2 also set and pocket 3 not bought, catching the angel offers a
		// pocket for 500 and leaves the panty locked; paying with 600 puts the angel in pocket 3,
		// unlocks it and leaves 100.
		SavePantyStats(stats => stats[0].pChance = 100);
		SaveSlots(slots => {
			slots[1].p_id = "penguin";
			slots[2].p_id = "galaxy";
			slots[1].set = slots[2].set = true;
		});
		StartRun();
		Panty special = null;
		Assert.True(Climb(() => (special = EngineHost.SceneObjects.Select(o => o.GetComponent<Panty>())
			.FirstOrDefault(p => p != null && p.getActive && p.type == Panty.TYPE.angel)) != null, 40f));
		Steer(special.gameObject, 20f);
		Assert.True(WaitUntil(() => Shown("outOfSlotsPanel"), 3f));
		Assert.Equal("500", Text("OutOfSlotsCost"));
		Assert.True(DataManager.Instance.getPantyStatsData("panty_0_0").locked);

		MenuController.Instance.pPoints = 600;
		Run("call MenuController checkPointsInGameForSlot");
		Assert.True(Shown("pantyPurchasedPanel"));
		Assert.False(Shown("pantyObtainedPanel"));
		Assert.Equal("angel", DataManager.Instance.slotList[3].p_id);
		Assert.False(DataManager.Instance.getPantyStatsData("panty_0_0").locked);
		Assert.Equal(100, MenuController.Instance.pPoints);
	}
}
