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
		StartAtMenu();
		DataManager data = DataManager.Instance;
		PlayerPrefs.SetInt("plain", 5);
		Assert.False(data.HasKey("plain"));
		Assert.Equal(5, data.GetInt("plain"));
		Assert.Equal(7, data.GetInt("missing", 7));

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
	public void ScoreAndPoints_AreCappedAndFloored() {
		StartRun();
		GameController game = GameController.Instance;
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

		DataManager.Instance.updateGrannyPanty(1500);
		Assert.Equal(999, DataManager.Instance.grannyPanty);
		Assert.Equal("999", Text("GrannyGame"));
	}

	[Fact]
	public void PantyUpgrade_AddsFivePercentAndCostsMoreUpToSixtyThenMaxesAtAHundred() {
		StartAtMenu();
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
		Climb(() => FloorManager.Instance.lastPos > 110f, 30f);
		List<GameObject> windows = WindowManager.Instance.windows;
		Assert.Equal(60, windows.Count);
		for (int i = 0; i < 56; i++) {
			Assert.Equal(-4.016f + 2.643f * (i % 4), windows[i].transform.position.x, 3);
			Assert.Equal(4.29f, windows[i + 4].transform.position.y - windows[i].transform.position.y, 3);
		}
		Assert.True(windows[0].transform.position.y > 30f);
		Vector3 player = Player.Instance.transform.position;
		Assert.Contains(windows, w => Math.Abs(w.transform.position.x - player.x) < 0.01f && Math.Abs(w.transform.position.y - 0.4f - player.y) < 0.01f);

		Run("call GameController pauseGame", "call GameController StartImageFade", "wait 1", "call Building0 SelectEnd", "wait 1.5");
		Assert.Equal(25.594f, WindowManager.Instance.windows[0].transform.position.y, 3);
	}

	[Fact]
	public void Residents_AreChosenWithoutRepeatsUntilEveryTypeHasCome() {
		StartRun();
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
	public void Popups_AreRoutedByTheirKey() {
		StartAtMenu();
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
		try {
			GoogleIAB.TestSetProductsForSale(
				new GoogleSkuInfo { productId = "pantybundle_small", price = "0.99", priceCurrencyCode = "USD" },
				new GoogleSkuInfo { productId = "pantybundle_large", price = "4.99", priceCurrencyCode = "USD" });
			StartAtMenu();
			Run("call MenuController checkBeforeShopOpen");
			Assert.False(Shown("logPanel"));
			Assert.Equal("USD 0.99", Text("IAPPrice0"));
			Run("call shopPanel buyConsumableIAPItem IAPItem2");
			Assert.Contains("purchaseFailedEvent: Item unavailable: pantybundle_promo is not for sale., response: 4", Output);
			Assert.Equal(0, MenuController.Instance.pPoints);

			Run("call shopPanel buyConsumableIAPItem IAPItem0");
			Assert.Equal(1000, MenuController.Instance.pPoints);
			Assert.True(Shown("GainPP"));
			Assert.Equal(1000, PlayerPrefs.GetInt("game_panty_points"));
			Assert.Contains("Flurry: BUY_PantyPoints {Panty Points=1000}", Output);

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
		PT_Ads.EnableAds(false);
		try {
			Run("call MenuController checkBeforeShopOpen");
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
		Assert.True(WaitUntil(() => { CloseTutorial(); return Text("EndScreenText") != ""; }, 40f));
		Run("wait 1");
		Assert.False(Shown("saveMePanel"));
		Assert.Contains("Flurry: FREQ_DeathCause_B0 {Death Cause=Caught}", Output);
		Assert.Contains("Flurry: FREQ_DeathArea_B0 {Death at Floor=1}", Output);
	}

	[Fact]
	public void QuitFromTheMenu_SendsTheSessionSummary() {
		StartAtMenu();
		EngineHost.Quit();
		Assert.Contains("Flurry: COUNT_HighestFloor_B0 {Highest Floor=0}", Output);
	}

	[Fact]
	public void RowCount_WrapsToTheFirstColumnSoAFullRowIsSeen() {
		StartRun();
		List<GameObject> windows = WindowManager.Instance.windows;
		bool[] active = { true, true, false, true };
		for (int i = 0; i < 4; i++) windows[40 + i].GetComponentInChildren<Window>().getActive = active[i];
		Assert.Equal(3, WindowManager.Instance.checkRow(42, 2));
		windows[43].GetComponentInChildren<Window>().getActive = false;
		Assert.Equal(2, WindowManager.Instance.checkRow(43, 3));
	}

	[Fact]
	public void PotatoBulb_TurnsDangerousAfterThreeSecondsAndLivesTwoMore() {
		StartRun();
		foreach (string tutorial in new[] { "resident_babes", "classic", "grandma" }) PlayerPrefs.SetInt("tutorial_" + tutorial, 1);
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
}
