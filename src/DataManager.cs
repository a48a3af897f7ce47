/*
 * Holds the game's persistent state as a scene singleton: XML-backed collections for slots,
 * buildings, building stats, powerups, panties, panty stats and tutorials, plus a granny_panty
 * counter kept in PlayerPrefs. Awake loads the slot, building, building-stats and powerup
 * collections, saves them back and applies the building stats snapshot. The panty, panty-stats and
 * tutorial collections are loaded only in LoadXmlData, so their lookups need that call first. On
 * Android and iPhone each collection lives under persistentDataPath; elsewhere it loads by
 * resource name and saves under Resources/XML. During play it also feeds floor settings to the
 * resident, environment-object and window managers and drives the obtain, notification and reward
 * popups.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using UnityEngine.UI;

public class DataManager : MonoBehaviour {
	/// <summary>
	/// Encrypt places these around each value and its random string before the joined string is
	/// passed on.
	/// </summary>
	private const string constantPrefix = "F1bTzWqXiLak3qU";
	private const string constantSuffix = "9iA6XpOvlb7M5cy";

	/// <summary>
	/// SetInt keeps a signature under key+_enc and the random string under key+_rnd, and HasKey
	/// requires the _enc entry.
	/// </summary>
	public const string keyEncSuffix = "_enc";
	public const string keyRandomSuffix = "_rnd";

	/// <summary>
	/// Assigned in Awake, so whichever DataManager wakes last is the one other components reach.
	/// </summary>
	public static DataManager Instance;

	[SerializeField]
	private List<Sprite> pantySpriteList = new List<Sprite>();
	[SerializeField]
	private Animator notificationAnim;
	[SerializeField]
	private GameObject notificationContainer;
	[SerializeField]
	private Text notificationName;
	[SerializeField]
	private Text notificationDesc;
	[SerializeField]
	private Text buildingName;
	[SerializeField]
	private GameObject target;

	/// <summary>
	/// Start and updateGrannyPanty write to indexes 0, 1 and 2, so this list needs at least three
	/// labels.
	/// </summary>
	[SerializeField]
	private List<Text> grannyPantyTextList;
	/// <summary>
	/// Indexed by PANTYDATA values; updatePantyPoints writes menu (0) and shop (2).
	/// </summary>
	[SerializeField]
	private List<Text> pantyTextList;

	private int grannyPantyCount;

	/// <summary>
	/// Assigned only in LoadXmlData, along with pantyStatsCollection and tutorialCollection.
	/// </summary>
	private PantyContainer pantyCollection;
	private PantyStatsContainer pantyStatsCollection;
	private BuildingContainer buildingCollection;
	private BuildingStatsContainer buildingStatsCollection;
	private SlotContainer slotCollection;
	private PowerupContainer powerupCollection;
	private TutorialContainer tutorialCollection;

	/// <summary>
	/// Floors of the building chosen in setFloorList; checkObjGenerator searches it by level and
	/// checkLoopGenerator indexes it from the end.
	/// </summary>
	private BuildingContainer.FloorData[] floorList;

	private PantyItem currentPantyData;
	private PantyStats currentPantyStats;

	private bool isMaxFloor;
	/// <summary>
	/// Counts checkLoopGenerator calls; every tenth call resets it to 0 and applies a floor.
	/// </summary>
	private int maxFloorCount;
	/// <summary>
	/// Offset from the end of floorList for the next looped floor, cycling 4, 3, 2, 1.
	/// </summary>
	private int traverseCount;

	/// <summary>
	/// Snapshots filled by saveBuildingStats and savePantyStats, then copied by id onto freshly
	/// loaded stats by updateBuildingStats and updatePantyStats.
	/// </summary>
	public List<BuildingAttributes> m_bldgStatsList = new List<BuildingAttributes>();
	public List<PantyAttributes> m_pantyStatsList = new List<PantyAttributes>();

	private enum PANTYDATA {
		menu,
		game,
		shop
	}
	
	public enum PANTY_ITEM {
		angel,
		rubber_ducky,
		penguin,
		galaxy,
		piggy
	};
	
	private enum BUILDING_STATUS {
		Locked,
		Unlocked
	}
	
	public PantyItem panty {
		get {
			return currentPantyData;
		} set {
			currentPantyData = value;
		}
	}
	
	public PantyStats pantystats {
		get {
			return currentPantyStats;
		} set {
			currentPantyStats = value;
		}
	}
	
	public int grannyPanty {
		get {
			return grannyPantyCount;
		} set {
			grannyPantyCount = value;
		}
	}
	
	public bool maxFloor {
		get {
			return isMaxFloor;
		} set {
			isMaxFloor = value;
		}
	}
	
	public PantyContainer pantyList {
		get {
			return pantyCollection;
		}
	}
	
	public SlotData[] slotList {
		get {
			return slotCollection.Slots;
		}
	}
	
	public PantyItem[] pantyItemList {
		get {
			return pantyCollection.Panties;
		}
	}
	
	void Awake () {
		Instance = this;

		// Mobile builds read files from persistentDataPath; other platforms pass a resource name
		// to each container's Load.
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
			slotCollection = SlotContainer.Load(Application.persistentDataPath+"/inventory.xml");
			buildingCollection = BuildingContainer.Load(Application.persistentDataPath+"/buildings.xml");
			buildingStatsCollection = BuildingStatsContainer.Load(Application.persistentDataPath+"/buildingStats.xml");
			powerupCollection = PowerupContainer.Load(Application.persistentDataPath+"/powerups.xml");
		}
		else{
			buildingCollection = BuildingContainer.Load("buildings");
			buildingStatsCollection = BuildingStatsContainer.Load("buildingStats");
			slotCollection = SlotContainer.Load("inventory");
			powerupCollection = PowerupContainer.Load("powerups");
		}

		// Each collection is written back to its platform location right after loading.
		// updateBuildingStats must come after the load because it overwrites fields of the
		// building stats just loaded.
		saveSlotData();
		saveBuildingData();
		savePowerupData();
		updateBuildingStats();
	}

	void Start () {
		// On first run there is no stored pair, so the count starts at 3 and goes through SetInt
		// so HasKey finds both keys next time.
		if(HasKey("granny_panty")){
			grannyPantyCount = GetInt("granny_panty");
		}
		else{
			grannyPantyCount = 3;
			SetInt("granny_panty", grannyPantyCount);
		}

		grannyPantyTextList[0].text = grannyPantyCount.ToString();
		grannyPantyTextList[1].text = grannyPantyCount.ToString();
		grannyPantyTextList[2].text = grannyPantyCount.ToString();

		// A leftover unsaved_hiscore is copied into the stats of building_<id> from
		// unsaved_building and saved, and both keys are deleted so it is applied once.
		if(PlayerPrefs.HasKey("unsaved_hiscore")){
			int id = PlayerPrefs.GetInt("unsaved_building");
			BuildingStatsContainer.BuildingStats stats = getStatsData("building_"+id);

			stats.hiscore = PlayerPrefs.GetInt("unsaved_hiscore");

			saveBuildingStatsData();

			PlayerPrefs.DeleteKey("unsaved_hiscore");
			PlayerPrefs.DeleteKey("unsaved_building");
		}

		// Called only after the collections and the counter above are set up.
		BuildingManager.Instance.Initialize();
		MenuController.Instance.checkLockedBuildings();
	}

	/// <summary>
	/// Joins constantPrefix, the value, the per-key random string and constantSuffix in that order
	/// and returns what PTTools.Instance.EncryptSHA256 gives for the joined string.
	/// </summary>
	private string Encrypt(string value, string encryptionKey){
		string s = constantPrefix + value + encryptionKey + constantSuffix;

		return PTTools.Instance.EncryptSHA256(s);
	}

	private string KeyEnc(string key){
		return key + keyEncSuffix;
	}
	
	private string KeyRandom(string key){
		return key + keyRandomSuffix;
	}

	/// <summary>
	/// Builds a ten-character string from 62 letters and digits, drawing 128 bytes at a time from
	/// RNGCryptoServiceProvider until ten characters are kept.
	/// </summary>
	private string GetSecureRandomString() {
		string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
		PTTools.S6Assert(256 >= chars.Length);

		RandomNumberGenerator rng = new RNGCryptoServiceProvider();
		StringBuilder sb = new StringBuilder();

		byte[] buffer = new byte[128];
		while (sb.Length < 10) {
			rng.GetBytes(buffer);
			for (int i = 0; i < buffer.Length && sb.Length < 10; ++i) {
				// unbiased random selection of character
				int unbiasedLimit = 256 - 256 % chars.Length;
				// With 62 characters the limit is 256 - 256 % 62 = 248, so bytes 248 to 255 are
				// dropped and each character maps from exactly four byte values.
				if (unbiasedLimit <= buffer[i]) continue;
				sb.Append(chars[buffer[i] % chars.Length]);
			}
		}
		return sb.ToString();
	}
	
	/// <summary>
	/// Unlocks and saves the first stats entry with this id; the notification animation plays even
	/// when no entry matches.
	/// </summary>
	private void unlockBuilding(string id){
		foreach(BuildingStatsContainer.BuildingStats building in buildingStatsCollection.Buildings){
			if(building.id == id){
				building.locked = false;
				saveBuildingStatsData();
				break;
			}
		}
		
		notificationAnim.Play("notification_show");
	}
	
	/// <summary>
	/// This fills the first slot that is available and not yet set with the item's fields, then
	/// saves. It returns false when every usable slot is taken.
	/// </summary>
	private bool tryFillSlot(PantyItem panty){
		SlotData[] slotList = slotCollection.Slots;
		
		foreach(SlotData slot in slotList){
			if(slot.available && !slot.set){
				slot.description = panty.description;
				slot.name = panty.name;
				slot.effect = panty.effect;
				slot.p_id = panty.p_id;
				slot.set = true;
				slot.available = true;
				slot.equipped = false;
				
				saveSlotData();
				
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Copies hiscore, locked and comingSoon from each snapshot entry onto the stats entry with the
	/// same id; unmatched entries are ignored, and the collection is saved even when the snapshot
	/// is empty.
	/// </summary>
	private void updateBuildingStats(){
		if(m_bldgStatsList.Count > 0){
			for(int i = 0 ; i < m_bldgStatsList.Count ; i++){
				for(int j = 0; j < buildingStatsCollection.Buildings.Length ; j++){
					if(m_bldgStatsList[i].id == buildingStatsCollection.Buildings[j].id){
						buildingStatsCollection.Buildings[j].hiscore = m_bldgStatsList[i].highscore;
						buildingStatsCollection.Buildings[j].locked = m_bldgStatsList[i].locked;
						buildingStatsCollection.Buildings[j].comingSoon = m_bldgStatsList[i].comingSoon;
						break;
					}
				}
			}
		}
		saveBuildingStatsData();
	}
	
	/// <summary>
	/// Works like updateBuildingStats for panty stats, copying locked, maxedOut, canSpawn, pChance,
	/// chance and cost by id; panty_id is not copied back.
	/// </summary>
	private void updatePantyStats(){
		if(m_pantyStatsList.Count > 0){
			for(int i = 0 ; i < m_pantyStatsList.Count ; i++){
				for(int j = 0; j < pantyStatsCollection.Panties.Length ; j++){
					if(m_pantyStatsList[i].id == pantyStatsCollection.Panties[j].id){
						pantyStatsCollection.Panties[j].locked = m_pantyStatsList[i].locked;
						pantyStatsCollection.Panties[j].maxedOut = m_pantyStatsList[i].maxedOut;
						pantyStatsCollection.Panties[j].canSpawn = m_pantyStatsList[i].canSpawn;
						pantyStatsCollection.Panties[j].pChance = m_pantyStatsList[i].pChance;
						pantyStatsCollection.Panties[j].chance = m_pantyStatsList[i].chance;
						pantyStatsCollection.Panties[j].cost = m_pantyStatsList[i].cost;
						break;
					}
				}
			}
		}
		savePantyStatsData();
	}

	/// <summary>
	/// Loads the panty, panty-stats and tutorial collections on Awake's platform rule, writes the
	/// panty and tutorial files back, then applies the panty stats snapshot, which also saves panty
	/// stats.
	/// </summary>
	public void LoadXmlData () {
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
			pantyCollection = PantyContainer.Load(Application.persistentDataPath+"/panties.xml");
			pantyStatsCollection = PantyStatsContainer.Load(Application.persistentDataPath+"/pantyStats.xml");
			tutorialCollection = TutorialContainer.Load(Application.persistentDataPath+"/tutorial.xml");
		}
		else{
			pantyCollection = PantyContainer.Load("panties");
			pantyStatsCollection = PantyStatsContainer.Load("pantyStats");
			tutorialCollection = TutorialContainer.Load("tutorial");
		}
		
		savePantyData();
		saveTutorialData();
		updatePantyStats();
	}
	
	/// <summary>
	/// True only when both the value key and its _enc key exist, so a value written with plain
	/// PlayerPrefs.SetInt does not count.
	/// </summary>
	public bool HasKey(string key){
		return PlayerPrefs.HasKey(key) && PlayerPrefs.HasKey(KeyEnc(key));
	}

	public int GetInt(string key){
		return GetInt(key, 0);
	}

	/// <summary>
	/// Returns PlayerPrefs' int for the key, or defaultValue when the key is missing.
	/// </summary>
	public int GetInt(string key, int defaultValue){
		var value = PlayerPrefs.GetInt(key, defaultValue);
		var random = PlayerPrefs.GetString(KeyRandom(key), string.Empty);
		var signature = PlayerPrefs.GetString(KeyEnc(key), string.Empty);

		return value;
	}

	/// <summary>
	/// Each call draws a new random string, so the _rnd and _enc entries change on every write even
	/// when the value repeats.
	/// </summary>
	public void SetInt(string key, int value){
		var random = GetSecureRandomString();
		var signature = Encrypt(value.ToString(), random);

		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.SetString(KeyRandom(key), random);
		PlayerPrefs.SetString(KeyEnc(key), signature);
	}

	/// <summary>
	/// An id with no stats entry returns false, so unknown buildings count as unlocked.
	/// </summary>
	public bool checkIfBuildingLocked(string id){
		foreach(BuildingStatsContainer.BuildingStats building in buildingStatsCollection.Buildings){
			if(building.id == id){
				if(building.locked == false){
					return false;
				}
				else{
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Unlike checkIfBuildingLocked, an unknown id returns false here, so missing panties count as
	/// locked.
	/// </summary>
	public bool checkIfPantyUnlocked(string id){
		foreach(PantyStats panty in pantyStatsCollection.Panties){
			if(panty.id == id){
				if(panty.locked == false){
					return true;
				}
				else{
					return false;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Unlocked panties get the description panel and locked ones the upgrade panel with their
	/// stats; the other panel is hidden each time.
	/// </summary>
	public void showIfUnlocked(PantyItem data, PantyStats stats){
		if(stats.locked == false){
			PopupManager.Instance.setDescPopup(data);
			PopupManager.Instance.HideSpecific((int)PopupManager.POPUP.upgradePanel);
			PopupManager.Instance.ShowOnIndex((int)PopupManager.POPUP.descriptionPanel);
		}
		else{
			PopupManager.Instance.setUpgradePopup(data, stats);
			PopupManager.Instance.HideSpecific((int)PopupManager.POPUP.descriptionPanel);
			PopupManager.Instance.ShowOnIndex((int)PopupManager.POPUP.upgradePanel);
		}
	}

	/// <summary>
	/// Clamps only from above: 1005 is stored and shown as 999, while negative values pass through.
	/// Goes through SetInt, so the _rnd and _enc entries are refreshed.
	/// </summary>
	public void updateGrannyPanty(int value){
		grannyPantyCount = value;
		if(value > 999){
			grannyPantyCount = 999;
		}
		Instance.SetInt("granny_panty", grannyPantyCount);

		grannyPantyTextList[0].text = grannyPantyCount.ToString();
		grannyPantyTextList[1].text = grannyPantyCount.ToString();
		grannyPantyTextList[2].text = grannyPantyCount.ToString();
	}
	
	/// <summary>
	/// Stored with plain PlayerPrefs, so no _rnd or _enc entries are written; only the menu and
	/// shop labels are refreshed.
	/// </summary>
	public void updatePantyPoints(int value){
		PlayerPrefs.SetInt("game_panty_points", value);
		
		pantyTextList[(int)PANTYDATA.menu].text = value.ToString();
		pantyTextList[(int)PANTYDATA.shop].text = value.ToString();
	}
	
	/// <summary>
	/// This and the lookups below scan in order and return the first entry whose field matches, or
	/// null when none does.
	/// </summary>
	public PantyItem getPantyData(string id){
		foreach(PantyItem data in pantyCollection.Panties){
			if(data.id == id){
				return data;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Matches p_id rather than id.
	/// </summary>
	public PantyItem getPantyDataByName(string id){
		foreach(PantyItem data in pantyCollection.Panties){
			if(data.p_id == id){
				return data;
			}
		}
		return null;
	}
	
	public PantyStats getPantyStatsData(string id){
		foreach(PantyStats data in pantyStatsCollection.Panties){
			if(data.id == id){
				return data;
			}
		}
		return null;
	}
	
	public PantyStats getPantyStatsDataByName(string id){
		foreach(PantyStats data in pantyStatsCollection.Panties){
			if(data.p_id == id){
				return data;
			}
		}
		return null;
	}
	
	public BuildingContainer.BuildingData getBuildingData(string id){
		foreach(BuildingContainer.BuildingData data in buildingCollection.Buildings){
			if(data.id == id){
				return data;
			}
		}
		return null;
	}
	
	public BuildingStatsContainer.BuildingStats getStatsData(string id){
		foreach(BuildingStatsContainer.BuildingStats data in buildingStatsCollection.Buildings){
			if(data.id == id){
				return data;
			}
		}
		return null;
	}
	
	public SlotData getSlotData(string id){	
		foreach(SlotData data in slotCollection.Slots){
			if(data.id == id){
				return data;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns the first slot not yet available; specialPantyObtained offers it for purchase at its
	/// cost.
	/// </summary>
	public SlotData getBuySlot(){	
		foreach(SlotData data in slotCollection.Slots){
			if(!data.available){
				return data;
			}
		}
		return null;
	}
	
	public TutorialData getTutorialData(string id){
		foreach(TutorialData data in tutorialCollection.Tutorials){
			if(data.id == id){
				return data;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns the powerup for the first equipped slot whose p_id matches a powerup id; an equipped
	/// slot with no match is passed over.
	/// </summary>
	public PowerupData fetchEquippedPowerup(){
		foreach(SlotData data in slotCollection.Slots){
			if(data.equipped){
				foreach(PowerupData powerup in powerupCollection.Powerups){
					if(data.p_id == powerup.id){
						return powerup;
					}
				}
			}
		}
		return null;
	}
    
    /// <summary>
    /// On Android and iPhone the file goes to persistentDataPath, elsewhere under
    /// Application.dataPath in Resources/XML; the other save methods follow the same rule for their
    /// own files.
    /// </summary>
    public void savePantyData(){
    	if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
			pantyCollection.Save(Application.persistentDataPath+"/panties.xml");
		}else{
			pantyCollection.Save(Path.Combine(Application.dataPath, "Resources/XML/panties.xml"));
		}
    }
    
    public void savePantyStatsData(){
    	if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
			pantyStatsCollection.Save(Application.persistentDataPath+"/pantyStats.xml");
		}else{
			pantyStatsCollection.Save(Path.Combine(Application.dataPath, "Resources/XML/pantyStats.xml"));
		}
    }
    
    public void saveBuildingData(){
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
			buildingCollection.Save(Application.persistentDataPath+"/buildings.xml");
		}else{
		    buildingCollection.Save(Path.Combine(Application.dataPath, "Resources/XML/buildings.xml"));
		}
	}
    
    public void saveBuildingStatsData(){
    	if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
			buildingStatsCollection.Save(Application.persistentDataPath+"/buildingStats.xml");
		}else{
			buildingStatsCollection.Save(Path.Combine(Application.dataPath, "Resources/XML/buildingStats.xml"));
		}
    }

	public void saveSlotData(){
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
			slotCollection.Save(Application.persistentDataPath+"/inventory.xml");
		}else{
			slotCollection.Save(Path.Combine(Application.dataPath, "Resources/XML/inventory.xml"));
		}
	}
	
	public void savePowerupData(){
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
			powerupCollection.Save(Application.persistentDataPath+"/powerups.xml");
		}else{
			powerupCollection.Save(Path.Combine(Application.dataPath, "Resources/XML/powerups.xml"));
		}
	}
	
	public void saveTutorialData(){
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
			tutorialCollection.Save(Application.persistentDataPath+"/tutorial.xml");
		}else{
			tutorialCollection.Save(Path.Combine(Application.dataPath, "Resources/XML/tutorial.xml"));
		}
	}
    
    /// <summary>
    /// Starts a building: resets the loop counters and max-floor flag, takes that building's floors
    /// and hands it to FloorManager. floorList must be set before checkObjGenerator(0) reads it.
    /// </summary>
    public void setFloorList(int index){
    	traverseCount = 4;
    	maxFloorCount = 0;
    	isMaxFloor = false;
    	floorList = buildingCollection.Buildings[index].floors;
    	FloorManager.Instance.setSpriteList(buildingCollection.Buildings[index]);
    	
    	checkObjGenerator(0);
    }
    
    /// <summary>
    /// Applies the first floor whose level equals floor; when none matches, nothing changes.
    /// </summary>
    public void checkObjGenerator(int floor){
    	foreach(BuildingContainer.FloorData data in floorList){
    		if(floor == data.level){
    			// Residents, env object and timer are pushed only when present, so a floor lacking
    			// one keeps what the manager already had; speed is always set.
    			if(data.residents.Length > 0){
    				ResidentManager.Instance.setResidents(data.residents);
    			}
    			if(data.envObject != null){
    				EnvObjectManager.Instance.setEnvObject(data.envObject);
    			}
    			if(data.resTimer != null){
    				WindowManager.Instance.setResTimer(data.resTimer);
    			}
    			target.GetComponent<MoveUp>().speed = data.speed;
    			
    			// isMaxFloor is only ever set true here; setFloorList clears it.
    			if(data.isMax){
    				isMaxFloor = true;
    			}
				break;    			
    		}
    	}
    }
    
    /// <summary>
    /// Every tenth call applies one of the last four floors: with 12 floors the indexes are 8, 9,
    /// 10, 11, then 8 again. floorList needs at least four entries or the index falls below zero.
    /// </summary>
    public void checkLoopGenerator(){
    	maxFloorCount++;
    	
    	if(maxFloorCount >= 10){
			maxFloorCount = 0;
			
			BuildingContainer.FloorData data = floorList[floorList.Length-traverseCount];
			
			if(data.residents.Length > 0){
				ResidentManager.Instance.setResidents(data.residents);
			}
			if(data.envObject != null){
				EnvObjectManager.Instance.setEnvObject(data.envObject);
			}
			if(data.resTimer != null){
				WindowManager.Instance.setResTimer(data.resTimer);
			}
			target.GetComponent<MoveUp>().speed = data.speed;

			traverseCount--;
			if(traverseCount <= 0){
				traverseCount = 4;
			}
		}
    }

	//this function shows when player obtained a special panty (panty that can be only obtained once)
	public void specialPantyObtained(PantyItem data, PantyStats stats){
		// Stored first because tryFillSlot receives the panty property, which returns
		// currentPantyData. The game is paused for every outcome and resumed here only when no
		// slot is free and none can be bought.
		currentPantyData = data;
		currentPantyStats = stats;
		
		GameController.Instance.pauseGame();

		// data.index picks the sprite, so pantySpriteList must cover every special panty's index.
		Sprite sprite = pantySpriteList[data.index];
		
		// A filled slot unlocks the panty and stops it spawning, then saves stats and refreshes
		// the special panties for the current building.
		if(tryFillSlot(panty)){
			currentPantyStats.locked = false;
			currentPantyStats.canSpawn = false;
			
			savePantyStatsData();
			PantyManager.Instance.initSpecialPanties(MenuController.Instance.buildIndex);
			PopupManager.Instance.setPantyObtainedPanel(sprite, panty.name.ToString());
			PopupManager.Instance.ShowOnIndex((int)PopupManager.POPUP.pantyObtainedPanel);
			
			MenuController.Instance.showPantyNotification(panty.index+1);
			PantyManager.Instance.increasePantyAnalytics(PantyManager.PANTY_ANALYTICS.Collect, true);
		}
		else{
			// With no free slot, a buyable slot leads to both the out-of-slots panel (with its
			// cost) and the reject panel being prepared, and the out-of-slots panel shown.
			SlotData bSlot = getBuySlot();
			
			if(bSlot != null){
				PopupManager.Instance.setOutOfSlotsPanel(sprite, currentPantyData.name.ToString(), currentPantyData.description.ToString(), bSlot.cost);
				PopupManager.Instance.setRejectPantyPanel(sprite, currentPantyData.name.ToString(), currentPantyData.description.ToString());
				PopupManager.Instance.ShowOnIndex((int)PopupManager.POPUP.outOfSlotsPanel);
			}
			else{
				GameController.Instance.resumeGame();
			}
		}
	}
	
	//this function reverts a special panty to its default values
	public void specialPantyDeleted(PantyItem data, PantyStats stats){
		// Chance is set five above the revert chance, so a revertChance of 10 gives pChance 10 and
		// chance 15.
		stats.locked = true;
		stats.canSpawn = true;
		stats.pChance = data.revertChance;
		stats.chance = data.revertChance + 5;
		stats.cost = data.defaultCost;
		
		savePantyStatsData();
	}
	
	/// <summary>
	/// Coroutine, so it runs through StartCoroutine; the container is hidden again five seconds
	/// after the anim_show state starts.
	/// </summary>
	public IEnumerator notificationPlay(string anim, string name, string desc){
		notificationName.text = name;
		notificationDesc.text = desc;
		
		notificationContainer.SetActive(true);
		
		notificationAnim.Play(anim+"_show");
		
		yield return new WaitForSeconds(5f);
		
		notificationContainer.SetActive(false);
	}
	
	/// <summary>
	/// Adds one, then updateGrannyPanty stores it with the 999 cap and refreshes the labels before
	/// the overlays give way to the gain popup showing 1.
	/// </summary>
	public void addVideoReward(){
		grannyPanty++;
		GameController.Instance.updateSaveMePanel(grannyPanty);
		updateGrannyPanty(grannyPanty);
		PopupManager.Instance.HideMainSpecific((int)PopupManager.POPUP.mediumPanelOverlay);
		PopupManager.Instance.HideMainSpecific((int)PopupManager.POPUP.popupOverlay);
		PopupManager.Instance.setGainPopup(1);
		PopupManager.Instance.ShowOnIndex((int)PopupManager.POPUP.GainGP);
	}
	
	public void showRewardedVideoAd(){
		PT_Ads.ShowRewardedVideo();
	}

	/// <summary>
	/// Clears and refills the snapshot with one entry per building in container order, for
	/// updateBuildingStats to copy back later.
	/// </summary>
	public void saveBuildingStats(BuildingStatsContainer p_buildingStats)
	{
		m_bldgStatsList.Clear ();
		for (int i=0; i<p_buildingStats.Buildings.Length; i++)
		{
			BuildingAttributes l_bsattrb = new BuildingAttributes (
				p_buildingStats.Buildings [i].id,
				p_buildingStats.Buildings [i].hiscore,
				p_buildingStats.Buildings [i].locked,
				p_buildingStats.Buildings [i].comingSoon
			);
			m_bldgStatsList.Add (l_bsattrb);
		}
	}

	/// <summary>
	/// Same as saveBuildingStats, for panty stats.
	/// </summary>
	public void savePantyStats(PantyStatsContainer p_pantyStats)
	{
		m_pantyStatsList.Clear ();
		for (int i=0; i<p_pantyStats.Panties.Length; i++)
		{
			PantyAttributes l_psattrb = new PantyAttributes (
				p_pantyStats.Panties [i].id,
				p_pantyStats.Panties [i].p_id,
				p_pantyStats.Panties [i].pChance,
				p_pantyStats.Panties [i].chance,
				p_pantyStats.Panties [i].cost,
				p_pantyStats.Panties [i].locked,
				p_pantyStats.Panties [i].canSpawn,
				p_pantyStats.Panties [i].maxedOut
			);
			m_pantyStatsList.Add (l_psattrb);
		}
	}

	/// <summary>
	/// Value type: the lists hold copies, so later changes to the container do not reach these
	/// entries.
	/// </summary>
	public struct BuildingAttributes
	{
		public string id;
		public int highscore;
		public bool locked;
		public bool comingSoon;

		public BuildingAttributes (string p_id, int p_hiscore, bool p_locked, bool p_comingSoon)
		{
			id = p_id;
			highscore = p_hiscore;
			locked = p_locked;
			comingSoon = p_comingSoon;
		}
	}

	public struct PantyAttributes
	{
		public string id;
		/// <summary>
		/// Holds the panty's p_id; updatePantyStats matches on id and does not write this back.
		/// </summary>
		public string panty_id;
		public int pChance;
		public int chance;
		public int cost;
		public bool locked;
		public bool canSpawn;
		public bool maxedOut;
		
		public PantyAttributes (string p_id, string p_pantyId, int p_pChance, int p_chance, int p_cost, bool p_locked, bool p_canSpawn, bool p_maxedOut)
		{
			id = p_id;
			panty_id = p_pantyId;
			pChance = p_pChance;
			chance = p_chance;
			cost = p_cost;
			locked = p_locked;
			canSpawn = p_canSpawn;
			maxedOut = p_maxedOut;
		}
	}
}
