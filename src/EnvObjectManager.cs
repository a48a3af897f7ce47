/*
 * Spawns environment objects at random windows from a reusable pool. setEnvObject takes floor data
 * and sets the type, count and timer range. Update counts down while the game is active and
 * spawning is allowed, calls spawn, then draws a new delay between minTimer and maxTimer.
 * resetObjects deactivates the pool and stops spawning until the next setEnvObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnvObjectManager : MonoBehaviour {
	public static EnvObjectManager Instance;
	
	[SerializeField]
	private List<Sprite> objectImageList;
	[SerializeField]
	private GameObject objectPrefab;
	[SerializeField]
	private List<Sprite> poopSpriteList;
	
	private List<GameObject> objectList;
	
	private float objectTimer;
	private float minTimer = 6f;
	private float maxTimer = 7f;
	
	private int maxWindowIndex;
	private int minWindowIndex;
	
	private bool canSpawn;
	
	/// <summary>
	/// Indexed by currentTypeIndex: setEnvObject uses 1 for flower_pot and 5 for pigeon.
	/// </summary>
	private readonly EnvObject.TYPE[] objectType = {
		EnvObject.TYPE.potato_bulb,
		EnvObject.TYPE.flower_pot,
		EnvObject.TYPE.pigeon_poop,
		EnvObject.TYPE.smelly_brief,
		EnvObject.TYPE.cat,
		EnvObject.TYPE.pigeon,
		EnvObject.TYPE.falling_flower_pot,
		EnvObject.TYPE.projectile,
		EnvObject.TYPE.radial
	};
	
	private GameObject envObject;
	/// <summary>
	/// Set by spawn and passed to EnvObject.init in getOrCreate, so it must be chosen before
	/// generateObject runs.
	/// </summary>
	private GameObject window;
	
	private int currentTypeIndex;
	
	private int spawnCount;
	
	void Awake () {
		Instance = this;
	}
	
	void Start () {
		currentTypeIndex = 1;
		spawnCount = 0;
		
		objectList = new List<GameObject>();
		objectTimer = 7f;
		
		//windows tend to be smaller on small screens, so for optimization purposes, we set different spawn indexes
		if(Screen.width > 300){
			// Integer Random.Range excludes the top bound, so wide screens pick windows 52 to 55
			// and narrow ones 56 to 59.
			maxWindowIndex = 56;
			minWindowIndex = 52;
		}
		else{
			maxWindowIndex = 60;
			minWindowIndex = 56;
		}
	}
	
	void Update () {
		if(GameController.Instance.state == GameController.STATE.active && GameController.Instance.canSpawn && canSpawn){
			objectTimer -= Time.deltaTime;
			if(objectTimer < 0){
				spawn();
				objectTimer = Random.Range(minTimer,maxTimer);
			}
		}
	}
	
	private void spawn(){
		int type = currentTypeIndex;
		int count = spawnCount;
		
		// Each of spawnCount attempts picks a random window and skips it when it is active or
		// already holds an object, so fewer objects than spawnCount can appear.
		if(count > 0){
			for(int i = 0; i < count ; i++){
				List<GameObject> windowList = WindowManager.Instance.windows;
				int index = Random.Range(minWindowIndex,maxWindowIndex);
				
				Window window = windowList[index].GetComponentInChildren<Window>();
				
				//check if the window is active (if it has a slamming resident)
				//if the window already has an env object set to false - this is to prevent overlapping objects
				if(!window.getActive && !window.objectSet){
					this.window = windowList[index];
					generateObject(windowList[index].transform.position, objectType[type]);
					
					EnvObject eo = envObject.GetComponent<EnvObject>();
					if(eo.getType == EnvObject.TYPE.flower_pot){
						window.setEnvObject(envObject);
					}
					else if(eo.getType == EnvObject.TYPE.pigeon){
						window.releaseObject();
					}

					// Cats leave objectSet false, so that window can still receive another object.
					if (eo.getType != EnvObject.TYPE.cat)
					{
						window.objectSet = true;
					}
				}
			}
		}
		
	}
	
	private GameObject getOrCreate(EnvObject.TYPE type){
		Sprite sprite;
		
		// Pigeon poop uses one of the first three poop sprites at random. Other types index
		// objectImageList by their enum value, so that list must follow the order of the enum.
		if(type == EnvObject.TYPE.pigeon_poop){
			sprite = poopSpriteList[Random.Range(0,3)];
		}
		else{
			sprite = objectImageList[(int) type];
		}
		
		// Reuses the first inactive pooled object; only when every one is in use is a new one
		// created under this manager and pooled.
		for(int i = 0 ; i < objectList.Count ; i++){
			if(!objectList[i].activeSelf){
				objectList[i].GetComponent<EnvObject>().init(sprite, type, window);
				return objectList[i];
			}
		}
		
		GameObject g = (GameObject) Instantiate(objectPrefab, Vector3.zero, Quaternion.identity);
		g.transform.parent = gameObject.transform;
		g.GetComponent<EnvObject>().init(sprite, type, window);
		objectList.Add(g);
		
		return g;
	}
	
	public void generateObject(Vector3 pos, EnvObject.TYPE type){
		envObject = getOrCreate(type);
		envObject.GetComponent<EnvObject>().reposition(pos);
	}
	
	public void resetObjects(){
		foreach(GameObject obj in objectList){
			obj.SetActive(false);
			obj.GetComponent<EnvObject>().reset();
		}
		objectTimer = 7f;
		spawnCount = 0;
		canSpawn = false;
	}
	
	//set the env object type, count, timer and speed
	public void setEnvObject(BuildingContainer.EnvObjectData data){
		// Null data keeps the current settings; any id other than pigeon gets the flower pot type,
		// and a count of 0 turns spawning off.
		if(data != null){
			switch(data.id){
				case "pigeon":
				currentTypeIndex = 5;
				break;
				case "flower pot":
				currentTypeIndex = 1;
				break;
				default:
				currentTypeIndex = 1;
				break;
			}
			spawnCount = data.count;
			minTimer = data.minTimer;
			maxTimer = data.maxTimer;
			objectTimer = data.startTimer;			
			
			if(spawnCount > 0){
				canSpawn = true;
			}
			else{
				canSpawn = false;
			}
		}
	}

	/// <summary>
	/// Shows each type's tutorial once: the tutorial_object_&lt;type&gt; flag is set before the
	/// two-second wait and cleared if the game is then not active, boosting, on parachute or
	/// falling, so a later spawn can show it.
	/// </summary>
	public IEnumerator ShowObjectTutorial(EnvObject.TYPE p_type)
	{
		yield return new WaitForSeconds (0);

		if (GameController.Instance.state == GameController.STATE.active)
		{
			string _type = p_type.ToString ();

			if (PlayerPrefs.GetInt ("tutorial_object_" + _type) == 0)
			{
				PlayerPrefs.SetInt ("tutorial_object_" + _type, 1);
				TutorialData _tutorialData = DataManager.Instance.getTutorialData (_type);
				Sprite _sprite = Resources.Load ("Tutorial/iconTut_" + _type, typeof(Sprite)) as Sprite;
				yield return new WaitForSeconds (2);
				if (GameController.Instance.state == GameController.STATE.active || GameController.Instance.state == GameController.STATE.boost || GameController.Instance.state == GameController.STATE.parachute || GameController.Instance.state == GameController.STATE.falling)
				{
					PopupManager.Instance.setOnboardTutorialPanel (_sprite, _tutorialData.header, _tutorialData.title, _tutorialData.description, new Color (_tutorialData.red, _tutorialData.green, _tutorialData.blue));
					GameController.Instance.pauseGame ();
				}
				else
				{
					PlayerPrefs.SetInt ("tutorial_object_" + _type, 0);
				}
			}
		}
	}
}
