/*
 * Keeps a stack of building floor objects and recycles them as the climb goes on. lastFloorPos is
 * the shared cursor for the next free slot, and each floor placed moves it up 4.29 units.
 * generateInitialFloors lays fifteen floors from it, and placeToTempPool with returnFloors moves
 * the lowest floors to the top. Each step calls WindowManager so the windows follow the floors,
 * and ResetFloors hides everything and rewinds the cursor.
 */
using System.Collections.Generic;
using UnityEngine;

public class FloorManager : MonoBehaviour
{
    enum FLOOR
    {
        East1501,
        PeachApartelles,
        MiCasa
    }

    /// <summary>
    /// Names in the same order as allFloorList; setSpriteList uses a name's position here as the
    /// index into allFloorList, so the two lists must stay aligned.
    /// </summary>
    List<string> floorStringList = new List<string>();

    public static FloorManager Instance;

    [SerializeField] List<GameObject> floorPrefabList;
    [SerializeField] List<Sprite> allFloorList;
    List<Sprite> floorSpriteList;
    List<Sprite> tempSpriteList;

    string findName;

    bool floorsAvailable;
    bool hasFloorSign;
    
    /// <summary>
    /// Index 0 is the lowest floor; tempFloorList holds floors taken off the bottom and waiting to
    /// go on top.
    /// </summary>
    List<GameObject> floorList;
	List<GameObject> tempFloorList;
    List<GameObject> startingFloorList = new List<GameObject>();

    GameObject tempObj;

    /// <summary>
    /// Starts at y 25.921, so after the first fifteen floors it reads 25.921 + 15 × 4.29 = 90.271.
    /// </summary>
    Vector3 lastFloorPos;
    Vector3 position;

    int floorCount;
    int permaFloorCount;

    int repositionCounter = 0;

    public float lastPos
    {
        get { return lastFloorPos.y; }
    }

    public int fCount
    {
        get { return floorCount; }
        set { floorCount = value; }
    }

    public int permaFloor
    {
        get { return permaFloorCount; }
    }

	void Awake()
	{
        Instance = this;
        
	}
	
    void Start()
    {
        lastFloorPos = new Vector3(-0.089f, 25.921f, 0);

		floorsAvailable = false;
        hasFloorSign = false;

		floorList = new List<GameObject>();
		tempFloorList = new List<GameObject>();

        floorSpriteList = new List<Sprite>();
        tempSpriteList = new List<Sprite>();

        floorCount = 0;

        floorStringList.Add("bldg_floor_0_0");
        floorStringList.Add("bldg_floor_0_1");
        floorStringList.Add("bldg_floor_0_2");
        floorStringList.Add("bldg_floor_0_3");
        floorStringList.Add("bldg_floor_0_4");
        floorStringList.Add("bldg_floor_1_0");
        floorStringList.Add("bldg_floor_2_0");
        floorStringList.Add("bldg_floor_2_1");
        floorStringList.Add("bldg_floor_2_2");
        floorStringList.Add("bldg_floor_2_3");
	}

    /// <summary>
    /// Draws without repeats: a random sprite is removed from tempSpriteList, which is refilled
    /// from floorSpriteList once empty, so with three sprites the three draws after a refill return
    /// each once. Needs setSpriteList to have loaded at least one sprite.
    /// </summary>
    Sprite getFloorSprite()
    {
        if (tempSpriteList.Count <= 0)
        {
            tempSpriteList = new List<Sprite>(floorSpriteList);
        }

        int i = UnityEngine.Random.Range(0, tempSpriteList.Count);
        Sprite sprite = tempSpriteList[i];
        tempSpriteList.RemoveAt(i);

        return sprite;
    }

    /// <summary>
    /// The first call instantiates fifteen floors and has WindowManager build windows; later calls,
    /// after ResetFloors, reuse the first fifteen entries of floorList and ask WindowManager to
    /// reinit.
    /// </summary>
    public void generateInitialFloors()
    {
        if (!floorsAvailable)
        {
            int rand;

            for (int i = 0; i < 15; i++)
            {
                rand = UnityEngine.Random.Range(0, floorSpriteList.Count);

                GameObject floor = (GameObject)Instantiate(floorPrefabList[0], lastFloorPos, Quaternion.identity);
                floor.transform.parent = gameObject.transform;
                floor.GetComponent<Floor>().init(getFloorSprite());
                floorList.Add(floor);

                lastFloorPos.y += 4.29f;
            }

            floorsAvailable = true;
            WindowManager.Instance.generateInitialWindows();
        }
        else
        {
            for (int i = 0; i < 15; i++)
            {
                GameObject floor = floorList[i];
                floor.SetActive(true);
                floor.transform.position = lastFloorPos;
                floor.GetComponent<Floor>().active = true;
                floor.GetComponent<Floor>().init(getFloorSprite());

                lastFloorPos.y += 4.29f;
            }

            WindowManager.Instance.reinit();
        }
    }

    public void returnFloors()
    {
        // In any other state the queued floors stay in tempFloorList until a later call.
        if (GameController.Instance.state == GameController.STATE.active || GameController.Instance.state == GameController.STATE.boost)
        {
            // Moves every queued floor up, lowest first.
            while (tempFloorList.Count > 0)
            {
                tempObj = tempFloorList[0];

                tempFloorList.Remove(tempObj);
                tempObj.transform.position = lastFloorPos;
                floorList.Add(tempObj);

                lastFloorPos.y += 4.29f;

                tempObj.GetComponent<Floor>().active = true;
                tempObj.GetComponent<Floor>().init(getFloorSprite());
                
                WindowManager.Instance.returnWindowSet();
            }
        }
    }

    /// <summary>
    /// Drops the four lowest floors from rotation without queuing them for reuse; ResetFloors
    /// brings them back for the next run.
    /// </summary>
    public void returnStartingFloors()
    {
        for (int i = 0; i < 4; i++)
        {
            tempObj = floorList[0];

            floorList.Remove(tempObj);
            startingFloorList.Add(tempObj);
            
            tempObj.GetComponent<Floor>().active = true;
            tempObj.SetActive(false);
        }

        WindowManager.Instance.returnStartingWindows();
    }

	/// <summary>
	/// Floors are recycled in pairs: the first call only queues the lowest floor, the second queues
	/// another and, in active or boost state, moves both to the top.
	/// </summary>
	public void placeToTempPool()
	{
        GameObject obj = floorList[0];

        floorList.Remove(obj);
        tempFloorList.Add(obj);

        if (tempFloorList.Count >= 2)
        {
            returnFloors();
        }
	}

    /// <summary>
    /// Queued and dropped starting floors are folded back first so every object is hidden and
    /// reused by the next generateInitialFloors.
    /// </summary>
    public void ResetFloors()
    {
        lastFloorPos.y = 25.921f;

        for (int i = 0; i < tempFloorList.Count; i++)
        {
            floorList.Add(tempFloorList[i]);
        }
        floorList.AddRange(startingFloorList);
        startingFloorList.Clear();

        foreach (GameObject floor in floorList)
        {
            floor.SetActive(false);
        }

        tempFloorList.Clear();

        floorCount = 0;
        permaFloorCount = 0;
    }

    public void clearTemp()
    {
        tempFloorList.Clear();
    }

    /// <summary>
    /// Example: buildIndex 2 and maxSpriteCount 4 give bldg_floor_2_0 to bldg_floor_2_3, found at
    /// positions 6 to 9, so allFloorList[6..9] become the set. Both lists are cleared first so no
    /// sprite of the previous building stays in the bag.
    /// </summary>
    public void setSpriteList(BuildingContainer.BuildingData data)
    {
        int bldIndex = MenuController.Instance.buildIndex;

        floorSpriteList.Clear();
        tempSpriteList.Clear();

        for (int j = 0; j < data.maxSpriteCount; j++)
        {
            findName = "bldg_floor_" + bldIndex + "_" + j;

            int index = floorStringList.FindIndex(isName);

            floorSpriteList.Add(allFloorList[index]);
            tempSpriteList.Add(allFloorList[index]);

            // Get bldg_floor_BUILD_INDEX_BIT_INDEX
        }
    }

    /// <summary>
    /// FindIndex predicate; it reads findName, which setSpriteList sets just before each search.
    /// </summary>
    bool isName(string name)
    {
        return name == findName;
    }
}
