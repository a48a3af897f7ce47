/*
 * Drives the game through whole player journeys, one scenario per test, using the shared base to
 * launch into a fresh save folder and to send host commands. Each test reaches its starting point
 * the way a player would: splash, menu, building select, then a first swipe. It then asserts on UI
 * text, controller state, the data singletons and the XML tables written back into the save
 * folder. Some tests write saved tables or pockets before launch so the game loads them as earlier
 * progress. Costs, balances and scores asserted here are the ones the test expects from the
 * bundled tables.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of the design's list, driving the game as the start does.
/// </summary>
public class JobTests : GameTest {
	[Fact]
	public void Start_PlaysSplashAndSkippedIntroIntoTheMenuWithTablesAndThreeGrannyPanties() {
		// Launches with 0 rather than the 3 that StartAtMenu passes, then waits for scene 1 and
		// later scene 3, so the splash and intro scenes are walked through in order.
		Host.Start(saveDir, 0);
		Assert.True(WaitUntil(() => EngineHost.LoadedScene == 1, 3f));
		// The intro is skipped by calling SkipAnimIntro directly; scene 3 must then load within
		// two seconds, still in the intro state, and reach the menu within five more.
		Run("call AnimIntro SkipAnimIntro");
		Assert.True(WaitUntil(() => EngineHost.LoadedScene == 3, 2f));
		Assert.Equal(GameController.STATE.intro, State);
		Assert.True(WaitUntil(() => State == GameController.STATE.menu, 5f));

		Assert.False(Shown("Bus"));
		// The save folder starts empty, so these values come from the bundled tables: three granny
		// panties, with panties.xml already written into the save folder by the time the menu
		// shows.
		Assert.NotNull(DataManager.Instance.getTutorialData("grandma"));
		Assert.Equal(3, DataManager.Instance.grannyPanty);
		Assert.Equal("3", Text("GrannyMenu"));
		Assert.True(File.Exists(Path.Combine(saveDir, "panties.xml")));
	}

	[Fact]
	public void Menu_SwipesWalkBetweenBuildingsPulsesOutlinesHintsAndShowsLockedPopups() {
		StartAtMenu();
		// Building 0's outline pulses while it is the selection; one swipe left moves the target
		// to 2 and buildIndex to 1, and outline 0 goes idle.
		Assert.True(Host.Find("Outline0").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("outline_pulse_0"));
		Run("swipe left", "wait 1");
		Assert.Equal(2, TouchControls.Instance.target);
		Assert.Equal(1, MenuController.Instance.buildIndex);
		Assert.True(Host.Find("Outline0").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("outline_idle_0"));
		// A raw 30-pixel drag is fed as Began, Moved and Ended touches with a frame stepped
		// between each; the test expects it not to change the target, and the building strip to
		// settle at x = -34.
		Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
		EngineHost.Touch(TouchPhase.Began, centre, Vector2.zero);
		EngineHost.Step();
		EngineHost.Touch(TouchPhase.Moved, centre + new Vector2(30f, 0f), new Vector2(30f, 0f));
		EngineHost.Step();
		EngineHost.Touch(TouchPhase.Ended, centre + new Vector2(30f, 0f), Vector2.zero);
		Run("wait 1");
		Assert.Equal(2, TouchControls.Instance.target);
		Assert.Equal(-34f, Host.Find("Buildings").transform.position.x, 3);

		// Ten idle seconds on the menu must bring up the tutorial pointer.
		Run("wait 10");
		Assert.True(Shown("TutorialPointer"));

		// Building 1 is locked at a cost of 1000; building 2 shows the coming-soon popup, and
		// openBldgPanel stays hidden after the earlier Hide.
		Run("call Building1 showLocked");
		Assert.True(Shown("openBldgPanel"));
		Assert.Equal("Open Peach Apartelles?", Text("OpenBuildingName"));
		Assert.Equal("1000", Text("OpenBuildingCost"));
		Run("call PopupManager Hide", "wait 0.1", "call Building2 showLocked");
		Assert.True(Shown("comingSoonPanel"));
		Assert.False(Shown("openBldgPanel"));
	}

	[Fact]
	public void Unlock_ShortOfPointsOffersPointsThenUnlocksWithPoints() {
		StartAtMenu();
		// The balance is 0 in a new save, so the check offers points for sale instead of
		// unlocking.
		Run("call Building1 showLocked", "call MenuController checkPointsForBldg");
		Assert.True(Shown("buyPantyPointsPanel"));
		Assert.Equal("0", Text("BuyPointsBalance"));

		// 1500 points less the 1000 cost leaves 500. The unlock must show in the data, the menu
		// balance, the empty hiscore text, the hidden lock and the saved buildingStats table, and
		// the 4-second wait lets the game settle back in the menu state.
		MenuController.Instance.pPoints = 1500;
		Run("call MenuController checkPointsForBldg", "wait 4");
		Assert.False(DataManager.Instance.checkIfBuildingLocked("building_1"));
		Assert.Equal("500", Text("PantyPointsMenu"));
		Assert.Equal("---", Text("HiscoreText1"));
		Assert.False(Shown("Lock1"));
		Assert.Equal(GameController.STATE.menu, State);
		Assert.False(BuildingStatsContainer.LoadFromText(SavedTable("buildingStats")).Buildings[1].locked);
	}

	[Fact]
	public void Run_LaysTheBuildingClimbsWithTheCameraSpawnsResidentsAndScoresAPanty() {
		StartAtMenu();
		// Selecting building 0 lays 60 window slots and puts the camera between 60 and 66, waiting
		// in the tutorial state until the first swipe.
		Run("call Building0 SelectEnd", "wait 1.5");
		Assert.Equal(GameController.STATE.tutorial, State);
		Assert.Equal(60, WindowManager.Instance.windows.Count);
		float cameraY = Camera.main.transform.position.y;
		Assert.InRange(cameraY, 60f, 66f);

		// God mode is switched on before the first swipe, which moves the run to the active state
		// on floor 1.
		Run("call GameController toggleGodMode", "swipe up", "wait 0.5");
		Assert.Equal(GameController.STATE.active, State);
		Assert.Equal("1 flr.", Text("FloorText"));

		// A normal panty is worth 10, the score gained in the step Steer reports it taken; the
		// camera must have risen more than 3 units by then.
		Panty panty = Spawned<Panty>(p => p.type == Panty.TYPE.normal_1 || p.type == Panty.TYPE.normal_2, 10f);
		Assert.NotNull(panty);
		Assert.Equal(10, Steer(panty.gameObject, 20f));
		Assert.True(Camera.main.transform.position.y > cameraY + 3f);
		Assert.NotNull(Spawned<Resident>(r => true, 10f));
		// Every resident object in the scene, active or pooled, must be a granny or babe0.
		Resident[] residents = EngineHost.SceneObjects.Select(o => o.GetComponent<Resident>()).Where(r => r != null).ToArray();
		Assert.NotEmpty(residents);
		Assert.All(residents, r => Assert.Contains(r.type, new[] { Resident.TYPE.granny, Resident.TYPE.babe0 }));
	}

	[Fact]
	public void End_HitOffersSaveMeParachutesBackThenGivesUpToGameOverAndTheMenu() {
		// Unlike most runs here, this one starts without god mode; one 10-point panty is scored
		// before the player walks into residents.
		StartRun(godMode: false);
		Assert.Equal(10, Steer(Spawned<Panty>(p => p.type <= Panty.TYPE.normal_2, 10f).gameObject, 20f));
		Assert.True(GetHit(60f));
		Assert.True(WaitUntil(() => Shown("saveMePanel"), 4f));
		// The first save-me costs one of the three granny panties; the parachute spends it,
		// leaving 2, and the run returns to active with the hit cleared.
		Assert.Equal("/ 1", Text("SaveMeCost"));
		Assert.Equal("3", Text("GrannyQuantity"));

		Run("call GameController checkForParachute");
		Assert.Equal(GameController.STATE.parachute, State);
		Assert.Equal(2, DataManager.Instance.grannyPanty);
		Assert.True(WaitUntil(() => State == GameController.STATE.active, 5f));
		Assert.False(Player.Instance.hit);

		// A second hit in the same run doubles the cost to 2; startFall declines the save and
		// after 3 seconds the end text quotes the current score.
		Assert.True(GetHit(60f));
		Assert.True(WaitUntil(() => Shown("saveMePanel"), 4f));
		Assert.Equal("/ 2", Text("SaveMeCost"));
		Run("call GameController startFall", "wait 3");
		Assert.StartsWith("END OF TERROR: PANTY THIEF WAS CAUGHT WITH A BAG OF " + GameController.Instance.score + " PANTIES AT FLOOR", Text("EndScreenText"));

		// The score is read before fading out, since the menu must then show it as building 0's
		// hiscore, save it to buildingStats and credit it as panty points.
		int score = GameController.Instance.score;
		Run("call GameController StartImageFade", "wait 1");
		Assert.Equal(GameController.STATE.menu, State);
		Assert.Equal(score.ToString(), Text("HiscoreText0"));
		Assert.Equal(score, BuildingStatsContainer.LoadFromText(SavedTable("buildingStats")).Buildings[0].hiscore);
		Assert.Equal(score.ToString(), Text("PantyPointsMenu"));
	}

	[Fact]
	public void Pause_ResumesAfterTheCountdownPausesOnFocusEscapeOffersQuitAndQuits() {
		// Once paused, the Target's height must not move over two waited seconds, while the
		// options show the return-to-menu button.
		StartRun();
		Run("wait 1", "call GameController pauseGame", "call MenuController checkOptionsIfGame");
		Assert.True(Shown("returnToMenu"));
		float targetY = Host.Find("Target").transform.position.y;
		Run("wait 2");
		Assert.Equal(targetY, Host.Find("Target").transform.position.y);
		// The countdown keeps the game paused for about three seconds: still paused at 2.9, active
		// by 3.1, with time scale back at 1.
		Run("call PopupManager Hide", "call GameController startCountdown", "wait 2.9");
		Assert.Equal(GameController.STATE.paused, State);
		Run("wait 0.2");
		Assert.Equal(GameController.STATE.active, State);
		Assert.Equal(1f, Time.timeScale);

		string floor = Text("FloorText");
		float y = Host.Find("Target").transform.position.y;
		// Losing focus freezes the floor text and the Target for five seconds; regaining it leaves
		// the game paused until the countdown resumes it 3.1 seconds later.
		Run("focus false", "wait 5");
		Assert.Equal(floor, Text("FloorText"));
		Assert.Equal(y, Host.Find("Target").transform.position.y);
		Run("focus true");
		Assert.Equal(GameController.STATE.paused, State);
		Run("wait 3.1");
		Assert.Equal(GameController.STATE.active, State);

		// Back in the menu, escape offers the quit panel, and quitApplication must set the host's
		// quit flag.
		Run("call GameController pauseGame", "call GameController StartImageFade", "wait 1", "key escape");
		Assert.Equal(GameController.STATE.menu, State);
		Assert.True(Shown("quitPanel"));
		Run("call GameController quitApplication", "wait 0.1");
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void Powerups_InventoryEquipsUnequipsDeletesBuysPocketsAndTheRunFiresTheHeadgear() {
		// Pocket 0 is unequipped and pocket 1 made the set, equipped angel headgear, so the run
		// launches with that power-up ready.
		SaveSlots(slots => {
			slots[0].equipped = false;
			slots[1].p_id = "angel";
			slots[1].name = "Angel Panty";
			slots[1].set = slots[1].equipped = true;
		});
		StartRun();
		Run("wait 1");
		float y = Player.Instance.transform.position.y;
		// Firing the power-up enters the boost state, lifts the player 51 to 52 units and past
		// floor 5, and leaves it not ready; the up-to-11-second wait, closing tutorials, checks
		// that it recharges.
		Run("call Player activatePowerup");
		Assert.Equal(GameController.STATE.boost, State);
		Assert.True(WaitUntil(() => State == GameController.STATE.active, 4f));
		Assert.InRange(Player.Instance.transform.position.y - y, 51f, 52f);
		Assert.True(int.Parse(Text("FloorText").Split(' ')[0]) > 5);
		Assert.False(Player.Instance.p_ready);
		Assert.True(WaitUntil(() => { CloseTutorial(); return Player.Instance.p_ready; }, 11f));

		// In the menu, choosing pocket 0 and checking equip leaves no power-up equipped, while
		// pocket 1 equips angel and shows its title.
		Run("call GameController pauseGame", "call GameController StartImageFade", "wait 1");
		Run("call SlotItemManager initializeSlotItems");
		Assert.True(Shown("equipPanel"));
		Run("call Pocket0 setSlotData", "call SlotItemManager checkIfEquip");
		Assert.Null(DataManager.Instance.fetchEquippedPowerup());
		Run("call Pocket1 setSlotData", "call SlotItemManager checkIfEquip");
		Assert.Equal("Angel Panty", Text("SlotTitle"));
		Assert.Equal("angel", DataManager.Instance.fetchEquippedPowerup().id);

		// Deleting the set pocket clears it in memory, leaves nothing equipped and writes the
		// change into the saved inventory table.
		Run("call SlotItemManager checkIfSet");
		Assert.True(Shown("deleteSlotPanel"));
		Run("call SlotItemManager checkIfDelete");
		Assert.False(DataManager.Instance.slotList[1].set);
		Assert.Null(DataManager.Instance.fetchEquippedPowerup());
		Assert.False(SlotContainer.LoadFromText(SavedTable("inventory")).Slots[1].set);

		// Pocket 3 is offered for 500; with 600 points the purchase makes it available and leaves
		// 100.
		MenuController.Instance.pPoints = 600;
		Run("call Pocket3 setSlotData");
		Assert.True(Shown("buySlotPanel"));
		Assert.Equal("500", Text("SlotCost"));
		Run("call MenuController checkPointsForSlot");
		Assert.True(DataManager.Instance.slotList[3].available);
		Assert.Equal(100, MenuController.Instance.pPoints);
	}

	[Fact]
	public void SpecialPanty_SpawnsInItsFloorRangeAndUnlocksIntoAFreePocket() {
		// pChance of the first panty is raised to 100 in the saved stats, and the test climbs
		// until the angel panty shows.
		SavePantyStats(stats => stats[0].pChance = 100);
		StartRun();
		Panty special = null;
		Assert.True(Climb(() => (special = EngineHost.SceneObjects.Select(o => o.GetComponent<Panty>())
			.FirstOrDefault(p => p != null && p.getActive && p.type == Panty.TYPE.angel)) != null, 40f));
		Assert.True(MenuController.Instance.playerFloorList[0] >= 0);
		// Catching a special panty scores 0 and pauses the run on the obtained popup; the angel
		// goes into pocket 1, the first free one, in memory and in the saved inventory, and
		// panty_0_0 is unlocked.
		Assert.Equal(0, Steer(special.gameObject, 20f));
		Assert.True(WaitUntil(() => Shown("pantyObtainedPanel"), 3f));
		Assert.Equal(GameController.STATE.paused, State);
		Assert.Equal("Angel Panty", Text("ObtainedName"));
		Assert.Equal("angel", DataManager.Instance.slotList[1].p_id);
		Assert.True(DataManager.Instance.checkIfPantyUnlocked("panty_0_0"));
		Assert.Equal("angel", SlotContainer.LoadFromText(SavedTable("inventory")).Slots[1].p_id);
	}

	[Fact]
	public void Collections_ShowLockedAndUnlockedPantiesAndBuyAHigherChance() {
		// With the second panty of collection 0 unlocked in the saved stats, its counter reads
		// 1/5, while collection 1 has none unlocked.
		SavePantyStats(stats => stats[1].locked = false);
		StartAtMenu();
		Run("call MenuController GoToCollections", "wait 1");
		Assert.Equal(GameController.STATE.collections, State);
		Assert.True(Shown("Collection0"));
		Assert.Equal("1/5", Text("CounterText0"));
		Run("call Collection1 UpdatePantyItems");
		Assert.Equal(0, Host.Find("Collection1").GetComponent<PantyItemManager>().unlocked);

		// Dragging collection 0 by -300 opens the Rubber Ducky description and snaps the page to
		// about -210, within 1.3 either way.
		Run("drag Collection0 -300", "wait 1");
		Assert.True(Shown("descriptionPanel"));
		Assert.Equal("Rubber Ducky Panty", Text("DescTitle"));
		Vector2 page = ((RectTransform)Host.Find("Content0").transform).anchoredPosition;
		Assert.InRange(page.x, -211.3f, -208.7f);
		Assert.Equal(0f, page.y);

		// The first panty starts at 10% for 220 points; one upgrade with 300 points adds 5%,
		// raises the cost to 440, leaves 80 and saves the new chance.
		Run("call PantyItem0_0 pantySelect 0");
		Assert.True(Shown("upgradePanel"));
		Assert.Equal("Has a 10% chance to appear at floors 5 to 40.", Text("UpgradeText"));
		Assert.Equal("INCREASE TO 15% CHANCE", Text("UpgradeChance"));
		Assert.Equal("220", Text("UpgradeCost"));
		MenuController.Instance.pPoints = 300;
		Run("call MenuController checkPoints");
		Assert.Equal("Has a 15% chance to appear at floors 5 to 40.", Text("UpgradeText"));
		Assert.Equal("440", Text("UpgradeCost"));
		Assert.Equal(80, MenuController.Instance.pPoints);
		Assert.Equal(15, PantyStatsContainer.LoadFromText(SavedTable("pantyStats")).Panties[0].pChance);
	}

	[Fact]
	public void Shop_SellsGrannyPantiesForPointsAndReportsTheUnpaidPointBundles() {
		StartAtMenu();
		// With no test products set, opening the shop logs a failed product request, and buying a
		// point bundle leaves the balance at 0.
		Run("call MenuController checkBeforeShopOpen");
		Assert.True(Shown("shopPanel"));
		Assert.True(Shown("logPanel"));
		Assert.StartsWith("Product request failed.", Text("LogText"));
		Run("call PopupManager HideMainSpecific 25", "call shopPanel buyConsumableIAPItem IAPItem0");
		Assert.True(Shown("logPanel"));
		Assert.Equal(0, MenuController.Instance.pPoints);

		// A granny panty costs 100: with 0 points the insufficient panel shows; with 150 the
		// purchase leaves 50 and raises the count from 3 to 4.
		Run("call shopPanel checkPointsInShop ShopItem0");
		Assert.True(Shown("insufficientPanel"));
		MenuController.Instance.pPoints = 150;
		Run("call shopPanel checkPointsInShop ShopItem0");
		Assert.True(Shown("ConfirmBuyGP"));
		Assert.Equal("100", Text("ConfirmGrannyPrice"));
		Run("call shopPanel buyGP");
		Assert.True(Shown("GainGP"));
		Assert.Equal(4, DataManager.Instance.grannyPanty);
		Assert.Equal("50", Text("PantyPointsShop"));
		Assert.Equal("4", Text("GrannyShop"));
	}

	[Fact]
	public void RewardedVideo_IsOfferedWhenShortOfGrannyPantiesAndItsPantySavesTheRun() {
		// The granny panty count is set to 0 before the hit, so the save-me panel offers the video
		// button instead of a parachute.
		StartRun(godMode: false);
		DataManager.Instance.updateGrannyPanty(0);
		Assert.True(GetHit(60f));
		Assert.True(WaitUntil(() => Shown("saveMePanel"), 4f));
		Run("call GameController checkForParachute");
		Assert.True(Shown("OutOfGrannyPanty") && Shown("VideoButton"));
		Assert.True(Host.Find("VideoButton").GetComponent<UnityEngine.UI.Button>().interactable);
		// The video grants one granny panty and logs the incentivized-ads event; afterGain returns
		// to the save-me panel, where that one panty pays for the parachute, leaving 0.
		Run("call DataManager showRewardedVideoAd");
		Assert.True(Shown("GainGP"));
		Assert.Equal("1", Text("GainGrannyQuantity"));
		Assert.Contains("Flurry: FREQ_IncentivizedAds", Output);

		Run("call shopPanel afterGain");
		Assert.True(Shown("saveMePanel"));
		Assert.Equal("1", Text("GrannyQuantity"));
		Run("call GameController checkForParachute");
		Assert.Equal(GameController.STATE.parachute, State);
		Assert.Equal(0, DataManager.Instance.grannyPanty);
	}

	[Fact]
	public void Settings_KeepMusicAndSoundTogglesInPreferencesAndShowCredits() {
		// Both toggles are flipped, then a second StartAtMenu relaunches into the same save
		// folder, where music, sound and the sound source must still be off.
		StartAtMenu();
		Run("call PopupManager ShowOnIndex 23", "call PopupManager setSettingsPopup");
		Assert.True(Host.Find("SettingsMusicToggle").GetComponent<UnityEngine.UI.Toggle>().isOn);
		Run("call SettingsMusicToggle OnPointerClick", "call SettingsSoundToggle OnPointerClick");
		Assert.False(Host.Find("SoundHandler").GetComponent<AudioSource>().isPlaying);

		StartAtMenu();
		Run("call PopupManager setSettingsPopup");
		Assert.False(Host.Find("SettingsMusicToggle").GetComponent<UnityEngine.UI.Toggle>().isOn);
		Assert.False(Host.Find("PauseSoundToggle").GetComponent<UnityEngine.UI.Toggle>().isOn);
		Assert.False(Host.Find("SoundHandler").GetComponent<AudioSource>().isPlaying);

		Run("call MenuController showCredits");
		Assert.True(Shown("creditsPanel"));
	}

	[Fact]
	public void Tutorials_ShowOncePerKindAndPauseTheRun() {
		// Each tutorial title is recorded while the run is paused on the onboarding panel; the
		// condition never ends the climb, so all 40 seconds are played, and no title may appear
		// twice.
		StartRun();
		var seen = new System.Collections.Generic.List<string>();
		Climb(() => {
			if (State == GameController.STATE.paused && Shown("onboardTutorialPanel")) seen.Add(Text("TutorialTitle"));
			return false;
		}, 40f);
		Assert.Contains("RESIDENTS", seen);
		Assert.Contains("CLASSIC PANTY", seen);
		Assert.Equal(seen.Distinct(), seen);
		Assert.Equal(1, PlayerPrefs.GetInt("tutorial_resident_babes"));
	}

	[Fact]
	public void SavedProgress_IsSignedWrittenBackAndRecoveredAtTheNextLaunch() {
		// One normal panty leaves an unsaved_hiscore preference of 10; relaunching moves it into
		// the saved buildingStats table and deletes the preference.
		StartRun();
		Assert.Equal(10, Steer(Spawned<Panty>(p => p.type <= Panty.TYPE.normal_2, 10f).gameObject, 20f));
		Assert.Equal(10, PlayerPrefs.GetInt("unsaved_hiscore"));

		StartAtMenu();
		Assert.Equal("10", Text("HiscoreText0"));
		Assert.False(PlayerPrefs.HasKey("unsaved_hiscore"));
		Assert.Equal(10, BuildingStatsContainer.LoadFromText(SavedTable("buildingStats")).Buildings[0].hiscore);
		// granny_panty is kept signed: its _enc preference is filled and GetInt reads back the
		// starting 3.
		Assert.True(DataManager.Instance.HasKey("granny_panty"));
		Assert.NotEqual("", PlayerPrefs.GetString("granny_panty_enc"));
		Assert.Equal(3, DataManager.Instance.GetInt("granny_panty"));
	}

	[Fact]
	public void Analytics_EventsReachFlurryAndQuitSendsTheSessionSummary() {
		// Quit is called on the host after one second of play; the captured output must hold the
		// session start, the building played and the per-session counts.
		StartRun();
		Run("wait 1");
		EngineHost.Quit();
		Assert.Contains("Flurry: session started", Output);
		Assert.Contains("Flurry: FREQ_BuildingPlayed {Building=East 1501}", Output);
		Assert.Contains("Flurry: VISIT_Game", Output);
		Assert.Contains("Flurry: COUNT_PantyPointsPerSession {Panty Points=0}", Output);
		Assert.Contains("Flurry: COUNT_HighestFloor_B0 {Highest Floor=1}", Output);
	}
}
