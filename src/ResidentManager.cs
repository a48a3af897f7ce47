using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Chooses resident types from the current building's list without repeats until every type has
/// been used, then places each one at a window.
/// </summary>
public class ResidentManager : MonoBehaviour
{
    public static ResidentManager Instance;

    [SerializeField]
    private List<Sprite> silhouetteSpriteList; //Resident Silhouette image list
	[SerializeField]
	private List<Sprite> residentSpriteList; //Resident Actual image list
    [SerializeField]
    //prefab of resident
    private GameObject residentPrefab;


    private Sprite residentSilhouette; //Resident Silhouette image
    private Sprite residentImage; //Resident Actual image

    /// <summary>
    /// Holds indexes into currResidentList that have not been handed out yet; it refills once
    /// empty.
    /// </summary>
    private List<int> validChoices = new List<int>();
    private List<int> excludeList = new List<int>();


    private List<GameObject> residentList; //stores the resident gameobject

    //A replica of Resident.Type, need this seperate class to match with the json data
    //Need to match with Resident.Type
    Resident.TYPE[] residentType = { Resident.TYPE.granny, Resident.TYPE.babe0, Resident.TYPE.babe1,
        Resident.TYPE.babe2, Resident.TYPE.smelly_dude, Resident.TYPE.tyke, Resident.TYPE.school_girl,
        Resident.TYPE.crying_baby, Resident.TYPE.none};

    //List of resident to generate from
    private List<Resident.TYPE> currResidentList = new List<Resident.TYPE>();

    public List<Resident.TYPE> currentList
    {
        set { this.currResidentList = value; }
    }

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        residentList = new List<GameObject>();
    }

    //Get an in-active resident in the resident list, if none create and get that and return
    GameObject getOrCreate(Window windowScript, int windowId, bool special)
    {
        // Empty until setResidents has run, so nothing is spawned before the resident data
        // arrives.
        if (validChoices.Count <= 0) return null; //no more valid choice

        //get a random resident from the choices
        int index = UnityEngine.Random.Range(0, validChoices.Count);

        int res = validChoices[index];

        //force re-roll if smelly dude since it should not be generated on window with current resident
        if(WindowManager.Instance.checkObjectOnWindow(windowId))
        {
            // These re-rolls draw from the whole list rather than validChoices, and they loop
            // forever if every entry has the excluded type.
            while(currResidentList[res] == Resident.TYPE.smelly_dude)
            {
                res = UnityEngine.Random.Range(0, currResidentList.Count);
            }
        }

        //force re-roll if crying baby is special
        if(special)
        {
            while (currResidentList[res] == Resident.TYPE.crying_baby)
            {
                res = UnityEngine.Random.Range(0, currResidentList.Count);
            }
        }

        //If crying baby, need to use nearby window, but if no nearby window available, re-roll the chance for crying baby
        if (currResidentList[res] == Resident.TYPE.crying_baby)
        {
            //check if valid bonus window
            int _activeInRow = WindowManager.Instance.checkRow(windowId, windowScript.col);

            // A count below 2 means a neighbour window exists. Columns run 0 to 3, and windowId
            // plus or minus 1 is taken to be the adjacent window.
            if(_activeInRow < 2) //2 means in the middle of the row, so -1 and +1 indexes are valid
            {
                List<GameObject> _windowList = WindowManager.Instance.windows;

                //if left most, go with to other window index + 1
                if (windowScript.col == 0)
                {
                    if (!_windowList[windowId + 1].GetComponentInChildren<Window>().getActive)
                    {
                        StartCoroutine(WindowManager.Instance.openWindow(windowId + 1, _windowList[windowId + 1]));
                    }
                }
                else if (windowScript.col == 3) //if right most
                {
                    if (!_windowList[windowId - 1].GetComponentInChildren<Window>().getActive)
                    {
                        StartCoroutine(WindowManager.Instance.openWindow(windowId - 1, _windowList[windowId - 1]));
                    }
                }
                else // in the middle, need check all directions
                {
                    if (!_windowList[windowId + 1].GetComponentInChildren<Window>().getActive)
                    {
                        StartCoroutine(WindowManager.Instance.openWindow(windowId + 1, _windowList[windowId + 1]));
                    }

                    if (!_windowList[windowId - 1].GetComponentInChildren<Window>().getActive)
                    {
                        StartCoroutine(WindowManager.Instance.openWindow(windowId - 1, _windowList[windowId - 1]));
                    }
                }
            }
            else
            {
                //re-roll here
                while (currResidentList[res] == Resident.TYPE.crying_baby)
                {
                    res = UnityEngine.Random.Range(0, currResidentList.Count); //choose new resident, the drawn index stays
                }
            }
        }

        // Set resident sprite depending on type
        getResidentSprite(currResidentList[res]);

        //first look through inactive residents, return when found
        Animator _animator;
        for (int id = 0; id < residentList.Count; id++)
        {
            if (!residentList[id].activeSelf)
            {
                _animator = residentList[id].GetComponent<Animator>();
                residentList[id].GetComponent<Resident>().init(residentSilhouette, windowScript.bonusObject, residentImage, currResidentList[res], special, _animator, windowScript);
                // Removes the originally drawn slot even if a re-roll picked a different resident,
                // so the no-repeat cycle is only approximate.
                updateValidChoices(index); //remove current index to validChoices
                return residentList[id];
            }
        }
        //create new resident if not found
        GameObject _newResident = (GameObject)Instantiate(residentPrefab, Vector3.zero, Quaternion.identity); 
        _newResident.transform.parent = this.gameObject.transform;

        _animator = _newResident.GetComponent<Animator>();

        _newResident.GetComponent<Resident>().init(residentSilhouette, windowScript.bonusObject, residentImage, currResidentList[res], special, _animator, windowScript);
        residentList.Add(_newResident);
        updateValidChoices(index); //remove current index to validChoices

        return _newResident;
    }

    void getResidentSprite(Resident.TYPE type)
    {
        // The enum value is used directly as the list index, so none (8) would need a ninth
        // sprite.
        residentSilhouette = silhouetteSpriteList[(int)type];
        residentImage = residentSpriteList[(int)type];
    }

    //Update current valid residents
    void updateValidChoices(int index)
    {
        validChoices.RemoveAt(index);

        //if none left, reset the valid resident
        if (validChoices.Count <= 0)
        {
            // Refills 0 to Count-1 once the cycle is used up; an empty currResidentList leaves it
            // empty, and spawning stops.
            validChoices.Clear();
            for (int res = 0; res < currResidentList.Count; res++)
            {
                validChoices.Add(res); //add all element from current resident list to valid
            }
        }
    }

    //this will be the method that is called externally
    public GameObject generateResident(Vector3 pos, GameObject window, int windowId, bool special)
    {
        Window _windowScript = window.GetComponentInChildren<Window>();

        GameObject _resident = getOrCreate(_windowScript, windowId, special);
        if (_resident != null)
        {
            _resident.GetComponent<Resident>().reposition(pos);
            //if env object is flower pot, it should fall if there pot falls
            if(_windowScript.eObject != null && _windowScript.objectSet == true && _windowScript.eObject.GetComponent<EnvObject>().getType == EnvObject.TYPE.flower_pot)
            {
                StartCoroutine(_windowScript.eObject.GetComponent<EnvObject>().startFall());
            }
            return _resident;
        }
        return null;
	}

    //Reset stuffs related to resident manager
    public void resetResidents()
    {
        foreach(GameObject _resident in residentList)
        {
            _resident.GetComponent<Resident>().reset();
        }

        currResidentList.Clear();
        validChoices.Clear();
    }

    public void setResidents(BuildingContainer.ResidentData[] data)
    {
        currResidentList.Clear();

        //The ids match with sprites from the residentImgs parameters
        for (int i = 0; i < data.Length; i++)
        {
            // TYPE.none is skipped, so it is never spawned. Ids index residentType and must be
            // between 0 and 8.
            if (data[i].id != (int)Resident.TYPE.none)
            {
                currResidentList.Add(residentType[data[i].id]);
            }
        }

        validChoices.Clear();

        for (int resID = 0; resID < currResidentList.Count; resID++)
        {
            validChoices.Add(resID); //add all element from current resident list to valid
        }

        // Spawning was held back until resident data arrived; this releases it.
        if(WindowManager.Instance.genLocked)
        {
            //resident is set, unlock the spawn
            WindowManager.Instance.genLocked = false;
            GameController.Instance.canSpawn = true;
        }

    }

    //Tutorial for residents
    public IEnumerator ShowResidentTutorial(Resident.TYPE p_type) {
        yield return new WaitForSeconds(0);
        if (GameController.Instance.state == GameController.STATE.active) {
            
            //FOLLOW THIS NAMING CONVENTIONS
            //FOR ALL JSON, IMAGES, AND PLAYERPREFS KEY
            string _type;

            // Granny and all the babe types share one tutorial key, "babes".
            if (p_type == Resident.TYPE.babe0 || p_type == Resident.TYPE.babe1 || p_type == Resident.TYPE.babe2 || p_type == Resident.TYPE.granny) {
                _type = "babes";
            } else {
                _type = p_type.ToString();
            }

            //After Completing tutorial for resident, tag the PlayerPrefs to 1
            if(PlayerPrefs.GetInt("tutorial_resident_" + _type) == 0) {
                PlayerPrefs.SetInt("tutorial_resident_" + _type, 1);
                
                TutorialData _tutorialData = DataManager.Instance.getTutorialData(_type);

                Sprite _sprite = (Sprite)Resources.Load("Tutorial/iconTut_" + _type, typeof(Sprite));
                yield return new WaitForSeconds(0.2f);
                // Uses a wider set of states than the first check, so the tutorial can still
                // appear during boost, parachute or falling that began in the 0.2 s gap.
                if(GameController.Instance.state == GameController.STATE.active || GameController.Instance.state == GameController.STATE.boost || GameController.Instance.state == GameController.STATE.parachute || GameController.Instance.state == GameController.STATE.falling) {
                    PopupManager.Instance.setOnboardTutorialPanel(_sprite, _tutorialData.header, _tutorialData.title, _tutorialData.description, new Color(_tutorialData.red, _tutorialData.green, _tutorialData.blue));
                    GameController.Instance.pauseGame();
                }
                else {
                    PlayerPrefs.SetInt("tutorial_resident_" + _type, 0);
                }
            }
            
        }
    }
}
