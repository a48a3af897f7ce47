/*
 * Spawns collectible panties in windows above the player and keeps per-session counts of them.
 * Update runs three countdowns: a grandma roll every 20 seconds and a special roll every 7.5
 * seconds, both in active state only, and classic panties every one to three seconds in active or
 * boost state. Every spawn goes through generateObject, which pulls a pooled object, initialises
 * it and places it at a window. initSpecialPanties picks the building's still-locked specials,
 * setSpecialPanties makes one spawnable as the floor reaches its range, and removeSpecialPanty
 * withdraws it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PantyManager : MonoBehaviour
{
    public static PantyManager Instance;

    public enum PANTY_ANALYTICS
    {
        Spawn,
        Collect,
        Use
    };

    [SerializeField] List<Sprite> pantyImageList;
    [SerializeField] List<Sprite> specialPantyImageList;
    [SerializeField] GameObject pantyPrefab;

    List<GameObject> pantyList;
    List<PantyItem> specialPantyList;
    /// <summary>
    /// spawnSpecialList and spawnSpecialStatsList are parallel: entry i of one belongs with entry i
    /// of the other, which Update relies on when it uses the same random index in both.
    /// </summary>
    List<PantyItem> spawnSpecialList;

    List<PantyStats> specialPantyStatsList;
    List<PantyStats> spawnSpecialStatsList;
    PantyItem currentSpecialPanty;
    /// <summary>
    /// currentPantyStats keeps the last special pick and is also passed to non-special panties by
    /// getOrCreate.
    /// </summary>
    PantyStats currentPantyStats;

    /// <summary>
    /// Indexed by the spawn index: 0 and 1 are the classic types, 2 is grandma. pantyImageList is
    /// looked up with the same index.
    /// </summary>
    Panty.TYPE[] pantyType = new Panty.TYPE[]
    {
        Panty.TYPE.normal_1,
        Panty.TYPE.normal_2,
        Panty.TYPE.grandma,
        Panty.TYPE.angel,
        Panty.TYPE.rubber_ducky,
        Panty.TYPE.penguin,
        Panty.TYPE.galaxy,
        Panty.TYPE.piggy
    };

    /// <summary>
    /// Indexed by a special item's index, the same index used into specialPantyImageList.
    /// </summary>
    Panty.TYPE[] specialPanties = new Panty.TYPE[]
    {
        Panty.TYPE.angel,
        Panty.TYPE.rubber_ducky,
        Panty.TYPE.penguin,
        Panty.TYPE.galaxy,
        Panty.TYPE.piggy,
        Panty.TYPE.origami,
        Panty.TYPE.sakura,
        Panty.TYPE.paint,
        Panty.TYPE.robot,
        Panty.TYPE.pirate,
        Panty.TYPE.butterfly,
        Panty.TYPE.polka,
        Panty.TYPE.police,
        Panty.TYPE.alien,
        Panty.TYPE.sheriff
    };

	float pantyTimer;
    float grannyPantyTimer;
    float pantyPowerupTimer;
	float specialPantyTimer;

    bool isNextChance;
    bool isDoublerOn;

    /// <summary>
    /// Session counters raised by increasePantyAnalytics: GP for non-special and SP for special
    /// spawns, collections and uses.
    /// </summary>
    int GP_SPAWN_PER_SESSION, SP_SPAWN_PER_SESSION;
    int GP_COLLECT_PER_SESSION, SP_COLLECT_PER_SESSION;
    int GP_USE_PER_SESSION, SP_USE_PER_SESSION;

    public bool nextChance
    {
        get { return isNextChance; }
        set { isNextChance = value; }
    }

    public int gpSpawnPerSession
    {
        get { return GP_SPAWN_PER_SESSION; }
    }

    public int spSpawnPerSession
    {
        get { return SP_SPAWN_PER_SESSION; }
    }

    public int gpCollectPerSession
    {
        get { return GP_COLLECT_PER_SESSION; }
    }

    public int spCollectPerSession
    {
        get { return SP_COLLECT_PER_SESSION; }
    }

    public int gpUsePerSession
    {
        get { return GP_USE_PER_SESSION; }
    }

    public int spUsePerSession
    {
        get { return SP_USE_PER_SESSION; }
    }

	void Awake()
	{
        Instance = this;
    }
	
    void Start()
    {
        pantyList = new List<GameObject>();
        specialPantyList = new List<PantyItem>();
        spawnSpecialList = new List<PantyItem>();

        specialPantyStatsList = new List<PantyStats>();
        spawnSpecialStatsList = new List<PantyStats>();

        pantyTimer = 0;
        grannyPantyTimer = 20f;
        pantyPowerupTimer = 10f;
        specialPantyTimer = 7.5f;

        isNextChance = false;
        isDoublerOn = false;

        GP_SPAWN_PER_SESSION = 0;
        SP_SPAWN_PER_SESSION = 0;
        GP_COLLECT_PER_SESSION = 0;
        SP_COLLECT_PER_SESSION = 0;
        GP_USE_PER_SESSION = 0;
        SP_USE_PER_SESSION = 0;
    }
	
	void Update ()
    {
        if (GameController.Instance.state == GameController.STATE.active)
        {
            grannyPantyTimer -= Time.deltaTime;

            if (grannyPantyTimer < 0)
            {
                grannyPantyTimer = 20f;
                // Integer Range excludes the upper bound, so rand is 0 to 9 and the check passes
                // one time in ten.
                int rand = UnityEngine.Random.Range(0, 10);

                if (rand == 1)
                {
                    // Counted before the window is checked, so a roll that lands on a busy window
                    // still raises the count.
                    increasePantyAnalytics(PANTY_ANALYTICS.Spawn, false);
                     
                    int windowIndex = UnityEngine.Random.Range(48, 55);

				    List<GameObject> _windows = WindowManager.Instance.windows;

				    if (!_windows[windowIndex].GetComponentInChildren<Window>().getActive && !_windows[windowIndex].GetComponentInChildren<Window>().bonusObjectSet)
                    {
                        generateObject(_windows[windowIndex].transform.position, _windows[windowIndex], 2, pantyType, false);
                    }
                }
            }

            specialPantyTimer -= Time.deltaTime;

            if (specialPantyTimer < 0)
            {
                specialPantyTimer = 7.5f;
                
                if (spawnSpecialList.Count > 0)
                {
                    int rand = UnityEngine.Random.Range(0, spawnSpecialList.Count);
                    currentSpecialPanty = spawnSpecialList[rand];
                    currentPantyStats = spawnSpecialStatsList[rand];

                    float chance = UnityEngine.Random.Range(0f, 1f);

                    // pChance is a percentage: with pChance 25 the roll passes when chance is
                    // below 0.25.
                    if (chance < currentPantyStats.pChance / 100f)
                    {
                        increasePantyAnalytics(PANTY_ANALYTICS.Spawn, true);

                        int windowIndex = UnityEngine.Random.Range(48, 55);

                        List<GameObject> _windows = WindowManager.Instance.windows;

                        if (!_windows[windowIndex].GetComponentInChildren<Window>().getActive && !_windows[windowIndex].GetComponentInChildren<Window>().bonusObjectSet)
                        {
                            generateObject(_windows[windowIndex].transform.position, _windows[windowIndex], currentSpecialPanty.index, specialPanties, true);
                        }
                    }
                }
                else
                {
                    currentSpecialPanty = null;
                }
            }
        }

        if (GameController.Instance.state == GameController.STATE.active || GameController.Instance.state == GameController.STATE.boost)
        {
            pantyTimer -= Time.deltaTime;

            if (pantyTimer < 0)
            {
                // Window index 52 to 59; the timer is only reset when the window is free, so a
                // busy window makes the spawn retry on the next frame.
                int windowIndex = UnityEngine.Random.Range(52, 60);

                List<GameObject> _windows = WindowManager.Instance.windows;

                if (!_windows[windowIndex].GetComponentInChildren<Window>().getActive && !_windows[windowIndex].GetComponentInChildren<Window>().bonusObjectSet)
                {
                    // 1, 2 or 3 seconds until the next classic panty; rand below then picks
                    // normal_1 or normal_2.
                    pantyTimer = UnityEngine.Random.Range(1, 4);

                    int rand = UnityEngine.Random.Range(0, 2);

                    generateObject(_windows[windowIndex].transform.position, _windows[windowIndex], rand, pantyType, false);
                }
            }
        }
    }

    /// <summary>
    /// Reuses the first inactive pooled panty, otherwise instantiates one under this object and
    /// adds it to the pool. Non-special panties take their sprite from pantyImageList[index];
    /// special ones take it from specialPantyImageList by currentSpecialPanty.index, so
    /// currentSpecialPanty must be set before a special call.
    /// </summary>
    GameObject getOrCreate(GameObject window, int index, Panty.TYPE[] pantyTypeList, bool special)
	{
        for (int j = 0; j < pantyList.Count; j++)
        {
            if (!pantyList[j].activeSelf)
            {
                if (!special)
                {
                    pantyList[j].GetComponent<Panty>().init(pantyImageList[index], pantyTypeList[index], window, null, currentPantyStats, special, isDoublerOn);
                }
                else
                {
                    Sprite img = specialPantyImageList[currentSpecialPanty.index];
                    pantyList[j].GetComponent<Panty>().init(img, pantyTypeList[index], window, currentSpecialPanty, currentPantyStats, special, isDoublerOn);
                }

                return pantyList[j];
            }
        }

        GameObject panty = (GameObject)Instantiate(pantyPrefab, Vector3.zero, Quaternion.identity);

        panty.transform.parent = gameObject.transform;

        if (!special)
        {
            panty.GetComponent<Panty>().init(pantyImageList[index], pantyTypeList[index], window, null, currentPantyStats, special, isDoublerOn);
        }
        else
        {
            Sprite img = specialPantyImageList[currentSpecialPanty.index];
            panty.GetComponent<Panty>().init(img, pantyTypeList[index], window, currentSpecialPanty, currentPantyStats, special, isDoublerOn);
        }

        pantyList.Add(panty);

        return panty;
	}

    public void generateObject(Vector3 pos, GameObject window, int index, Panty.TYPE[] pantyTypeList, bool special)
    {
        GameObject obj = getOrCreate(window, index, pantyTypeList, special);

        // init receives the window object; the position is applied afterwards through reposition.
        obj.GetComponent<Panty>().reposition(pos);
    }

    /// <summary>
    /// Full reset between runs: every pooled panty is reset, timers rewound, and candidate and
    /// spawnable specials cleared, so initSpecialPanties must run again before specials can spawn.
    /// The first classic panty comes after 3, 4 or 5 seconds.
    /// </summary>
    public void resetObjects()
    {
        foreach (GameObject panty in pantyList)
        {
            panty.GetComponent<Panty>().reset();
        }

        pantyTimer = UnityEngine.Random.Range(3, 6);
        grannyPantyTimer = 20f;
        pantyPowerupTimer = 10f;
        specialPantyTimer = 7.5f;

        specialPantyList.Clear();
        spawnSpecialList.Clear();

        specialPantyStatsList.Clear();
        spawnSpecialStatsList.Clear();
    }

	/// <summary>
	/// Same as resetObjects but keeps the special candidate and spawnable lists.
	/// </summary>
	public void resetLight()
	{
		foreach (GameObject panty in pantyList)
		{
			panty.GetComponent<Panty>().reset();
		}

		pantyTimer = UnityEngine.Random.Range(3, 6);
		grannyPantyTimer = 20f;
		pantyPowerupTimer = 10f;
        specialPantyTimer = 7.5f;
	}

    public void toggleNextChance()
    {
        isNextChance = !isNextChance;
    }

    /// <summary>
    /// Reads panty_&lt;building&gt;_0 to panty_&lt;building&gt;_4 and keeps only those whose stats
    /// are still locked, so unlocked specials never become candidates. Items and stats are added
    /// together and stay index-aligned.
    /// </summary>
    public void initSpecialPanties(int buildingIndex)
    {
        specialPantyList.Clear();
        spawnSpecialList.Clear();

        specialPantyStatsList.Clear();
        spawnSpecialStatsList.Clear();

        for (int i = 0; i < 5; i++)
        {
            PantyItem _item = DataManager.Instance.getPantyData("panty_" + buildingIndex + "_" + i);
            PantyStats _stats = DataManager.Instance.getPantyStatsData("panty_" + buildingIndex + "_" + i);

            if (_stats.locked)
            {
                specialPantyList.Add(_item);
                specialPantyStatsList.Add(_stats);
            }
        }
    }

    /// <summary>
    /// Called with the current floor. A candidate whose floorMin equals it becomes spawnable only
    /// when nothing is spawnable yet, so at most one special is spawnable at a time; a candidate
    /// whose floorMax equals it clears the spawnable list, whichever special is in it. Example:
    /// with floorMin 10 and floorMax 20 the special can spawn from floor 10 until floor 20. Exact
    /// equality means a floor number that is never passed in triggers nothing.
    /// </summary>
    public void setSpecialPanties(int floor)
    {
        for (int i = 0; i < specialPantyList.Count; i++)
        {
            if (specialPantyList[i].floorMin == floor)
            {
                if (spawnSpecialList.Count == 0 && spawnSpecialStatsList.Count == 0)
                {
                    spawnSpecialList.Add(specialPantyList[i]);
                    spawnSpecialStatsList.Add(specialPantyStatsList[i]);
                }
            }
            else if (specialPantyList[i].floorMax == floor)
            {
                spawnSpecialList.Clear();
                spawnSpecialStatsList.Clear();
            }
        }
    }

    /// <summary>
    /// Removes by equality from both lists; pass the pair that was picked together so the lists
    /// stay aligned.
    /// </summary>
    public void removeSpecialPanty(PantyItem panty, PantyStats stats)
    {
        spawnSpecialList.Remove(panty);
        spawnSpecialStatsList.Remove(stats);
    }

    /// <summary>
    /// Pulls idle classic panties toward the player: any active, non-moving normal_1 or normal_2
    /// within 7.5 units is sent to the player's current position. Grandma and special panties are
    /// left alone.
    /// </summary>
    public void checkPlayerDistance()
    {
        foreach (GameObject panty in pantyList)
        {
            Panty _panty = panty.GetComponent<Panty>();

            if (_panty.getActive && !_panty.moving)
            {
                if (_panty.type == Panty.TYPE.normal_1 || _panty.type == Panty.TYPE.normal_2)
                {
                    float distance = Vector3.Distance(Player.Instance.transform.position, _panty.transform.position);

                    if (distance <= 7.5f)
                    {
                        _panty.goToTarget(Player.Instance.transform.position);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stored for panties initialised later and pushed through swap to every pooled panty, active
    /// or not.
    /// </summary>
    public void toggleDoubler(bool p_toggle)
    {
        isDoublerOn = p_toggle;

        for (int i = 0; i < pantyList.Count; i++)
        {
            pantyList[i].GetComponent<Panty>().swap(isDoublerOn);
        }
    }

    /// <summary>
    /// Shows the tutorial for a panty's category the first time it is met, tracked by a PlayerPrefs
    /// flag per category.
    /// </summary>
    public IEnumerator ShowPantyTutorial(Panty.TYPE p_type)
    {
        yield return new WaitForSeconds(0);

        if (GameController.Instance.state == GameController.STATE.active)
        {
            string _pantyType;

            if (p_type == Panty.TYPE.normal_1 || p_type == Panty.TYPE.normal_2)
            {
                _pantyType = "classic";
            }
            else if (p_type > Panty.TYPE.grandma)
            {
                // Any type declared after grandma in Panty.TYPE counts as special, so this depends
                // on the enum's declaration order.
                _pantyType = "special";
            }
            else
            {
                _pantyType = "grandma";
            }

            // GetInt returns 0 for an unset key, so a category never seen before passes.
            if (PlayerPrefs.GetInt("tutorial_" + _pantyType) == 0)
            {
                // Set before the one-second wait so another call during the wait does not show the
                // same tutorial again.
                PlayerPrefs.SetInt("tutorial_" + _pantyType, 1);

                TutorialData _tutorialData = DataManager.Instance.getTutorialData(_pantyType);
                Sprite _sprite = (Sprite)Resources.Load("Tutorial/iconTut_" + _pantyType, typeof(Sprite));

                yield return new WaitForSeconds(1);

                if (GameController.Instance.state == GameController.STATE.active
                    || GameController.Instance.state == GameController.STATE.boost
                    || GameController.Instance.state == GameController.STATE.parachute
                    || GameController.Instance.state == GameController.STATE.falling)
                {
                    PopupManager.Instance.setOnboardTutorialPanel(_sprite, _tutorialData.header, _tutorialData.title, _tutorialData.description, new Color(_tutorialData.red, _tutorialData.green, _tutorialData.blue));
                    GameController.Instance.pauseGame();
                }
                else
                {
                    // Outside these play states the flag is cleared, so the tutorial can still
                    // show on a later call.
                    PlayerPrefs.SetInt("tutorial_" + _pantyType, 0);
                }
            }
        }
    }

    public void increasePantyAnalytics(PANTY_ANALYTICS p_type, bool p_isSpecial)
    {
        switch (p_type)
        {
            case PANTY_ANALYTICS.Spawn:

                if (p_isSpecial) { SP_SPAWN_PER_SESSION += 1; }
                else { GP_SPAWN_PER_SESSION += 1; }

                break;

            case PANTY_ANALYTICS.Collect:

                if (p_isSpecial) { SP_COLLECT_PER_SESSION += 1; }
                else { GP_COLLECT_PER_SESSION += 1; }

                break;

            case PANTY_ANALYTICS.Use:

                if (p_isSpecial) { SP_USE_PER_SESSION += 1; }
                else { GP_USE_PER_SESSION += 1; }

                break;
        }
    }
    
    public Sprite getPantySprite(int p_index)
    {
        return specialPantyImageList[p_index];
    }
}
