/*
 * Lays out and recycles the building's grid of window slides and spawns residents into them.
 * windowList holds slide containers in row order, four per row from the bottom, and lastWindowPos
 * tracks where the next row goes. generateInitialWindows builds 15 rows, returnWindowSet moves the
 * bottom row to the top, and resetWindows followed by reinit lays the grid out again for a new
 * run. While the game is active and the generator unlocked, Update fires a random spawner on a
 * timer drawn between rTimerMin and rTimerMax, picking windows from index 40 upward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class WindowManager : MonoBehaviour {

    private enum WINDOW
    {
        East1501,
        PeachApartelles,
        MiCasa
    }

    public static WindowManager Instance;

    [SerializeField] private List<GameObject> windowPrefabList;
    [SerializeField] private List<Sprite> windowSpriteList;
    [SerializeField] private GameObject bogartPrefab;
    [SerializeField] private GameObject bogart;

    private Player playerScript;

    private List<GameObject> windowList;
    private List<GameObject> startingWindowList = new List<GameObject>();
    private Vector3 lastWindowPos;
    private GameObject window;
    /// <summary>
    /// Grid geometry: columns are 2.643 apart starting at x -4.016, rows start at y 25.594 and
    /// every row step in this class is 4.29.
    /// </summary>
    private float windowStartX = -4.016f, windowStartY = 25.594f, windowAddX = 2.643f, startWindowPos;
    private float residentTimer, minResidentTimer, maxResidentTimer;
    private bool generatorLocked = false;
    private int maxWindowIndex;

    public List<GameObject> windows
    {
        get { return this.windowList; }
    }

    public bool genLocked
    {
        get { return generatorLocked; }
        set { generatorLocked = value; }
    }

    public float rTimerMin
    {
        get { return this.minResidentTimer; }
        set { this.minResidentTimer = value; }
    }

    public float rTimerMax
    {
        get { return this.maxResidentTimer; }
        set { this.maxResidentTimer = value; }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        windowList = new List<GameObject>();
        lastWindowPos = new Vector3(windowStartX, windowStartY, 0);
        playerScript = bogart.GetComponent<Player>();

        // Spawning starts locked and stays so until genLocked is set false.
        this.generatorLocked = true;

        this.minResidentTimer = 1;
        this.maxResidentTimer = 2;

        residentTimer = Random.Range(this.minResidentTimer, this.maxResidentTimer);

        // Exclusive upper bound for the random index in getAvailableWindowPos: indexes 40 to 55 on
        // screens wider than 300 pixels, 40 to 59 otherwise.
        if (Screen.width > 300)
        {
            this.maxWindowIndex = 56;
        }
        else
        {
            this.maxWindowIndex = 60;
        }

    }

    private void Update()
    {
        if(GameController.Instance.state == GameController.STATE.active)
        {
            residentTimer -= Time.deltaTime;

            if(residentTimer < 0)
            {
                // The timer is redrawn on every expiry, even when spawning is locked or canSpawn
                // is false, so a skipped spawn waits a full new interval.
                residentTimer = Random.Range(this.minResidentTimer, this.maxResidentTimer);

                if(generatorLocked == false)
                {
                    if (GameController.Instance.canSpawn)
                    {
                        this.getAvailableWindowPos();
                    }
                    
                }
            }
        }
    }

    /// <summary>
    /// Picks a random window index and spawns a resident there if the window is inactive, allows
    /// spawning, and fewer than three other windows in its row are active; a failed check recurses
    /// with a fresh pick until one passes. A null resident from ResidentManager ends the attempt
    /// without a retry.
    /// </summary>
    private void getAvailableWindowPos()
    {
        int windowId = Random.Range(40, this.maxWindowIndex);
        var tempWindow = this.windowList[windowId];
        if (!tempWindow.GetComponentInChildren<Window>().getActive && tempWindow.GetComponentInChildren<Window>().spawn == true)
        {
            int activeInRow = this.checkRow(windowId, tempWindow.GetComponentInChildren<Window>().col);
            if (activeInRow < 3)
            {
                var residentObj = ResidentManager.Instance.generateResident(tempWindow.transform.position, tempWindow, windowId, false);
                if (residentObj != null)
                {
                    var lightObj = LightManager.Instance.generateLight(tempWindow.transform.position, residentObj.GetComponent<Resident>().type);
                    tempWindow.GetComponentInChildren<Window>().slideUp(residentObj.GetComponent<Resident>().type, true, residentObj, lightObj);
                }
            }
            else
            {
                this.getAvailableWindowPos();
            }

        }
        else
        {
            this.getAvailableWindowPos();
        }
    }

    public void generateAtTop(int p_windowIndex)
    {
        // Checks the three windows starting three slots past p_windowIndex, so index 41 covers 44,
        // 45 and 46; each free, spawnable one gets a resident, with no row count check.
        int point = p_windowIndex + 3;
        for (int i = 0; i < 3; i++)
        {
            var tempWindow = this.windowList[point];
            if (!tempWindow.GetComponentInChildren<Window>().getActive && tempWindow.GetComponentInChildren<Window>().spawn == true)
            {
                var residentObj = ResidentManager.Instance.generateResident(tempWindow.transform.position, tempWindow, point, false);
                if (residentObj != null)
                {
                    var lightObj = LightManager.Instance.generateLight(tempWindow.transform.position, residentObj.GetComponent<Resident>().type);
                    tempWindow.GetComponentInChildren<Window>().slideUp(residentObj.GetComponent<Resident>().type, true, residentObj, lightObj);
                }
            }
            point++;
        }
        
    }

    /// <summary>
    /// Uses windowList and lastWindowPos created in Start, so Start must have run. Builds 15 rows
    /// of 4, so a slide's index is row times 4 plus column; column 2 of row 1 lands at x 1.27, y
    /// 29.884.
    /// </summary>
    public void generateInitialWindows()
    {
        float tempXPos = windowStartX;

        int buildingId = MenuController.Instance.buildIndex;

        for (int j = 0; j < 15; j++)
        {
            for (int i = 0; i < 4; i++)
            {
                GameObject slide = new GameObject("SlideContainer");
                slide.transform.parent = this.gameObject.transform;

                GameObject window = (GameObject)Instantiate(windowPrefabList[0], new Vector3(0, 0, 1), Quaternion.identity);
                window.transform.parent = slide.transform;
                window.GetComponent<Window>().initialize(i, buildingId);
                window.GetComponent<Window>().col = i;
                
                slide.transform.position = this.lastWindowPos;
                windowList.Add(slide);
                
                lastWindowPos.x += windowAddX;
            }

            // After the last row lastWindowPos sits one row above the top row, at y 89.944, where
            // returnWindowSet places the next recycled row.
            lastWindowPos.x = windowStartX;
            lastWindowPos.y += 4.29f;
        }

        playerScript.Init();


        
    }
    

    /// <summary>
    /// Moves the bottom row's four slides to the end of the list and to the height in
    /// lastWindowPos, resetting each, then raises that height by a row. Every remaining index drops
    /// by four, and the Player's row id is decremented afterward.
    /// </summary>
    public void returnWindowSet()
    {
        lastWindowPos.x = windowStartX;
        for (int i = 0; i < 4; i++)
        {
            GameObject tempWindow = this.windowList[0];

            this.windowList.Remove(tempWindow);

            tempWindow.transform.position = this.lastWindowPos;

            this.windowList.Add(tempWindow);

            lastWindowPos.x += windowAddX;
            tempWindow.GetComponentInChildren<Window>().reset();
        }
        lastWindowPos.y += 4.29f;
        
        this.modPlayerRow();
    }

    /// <summary>
    /// Takes the bottom 16 slides, four rows, out of windowList and deactivates them; recycling
    /// no longer reaches them, and resetWindows puts them back for the next run.
    /// </summary>
    public void returnStartingWindows()
    {
        for (int i = 0; i < 16; i++)
        {
            GameObject tempWindow = this.windowList[0];
            this.windowList.Remove(tempWindow);
            this.startingWindowList.Add(tempWindow);
            tempWindow.GetComponentInChildren<Window>().reset();
            tempWindow.SetActive(false);
        }
    }

    /// <summary>
    /// Moves the bottom four slides to the end of the list and places them at posY, leaving
    /// lastWindowPos one row below posY; unlike returnWindowSet, slides are not reset and the
    /// player row is untouched.
    /// </summary>
    public void returnOnFalling(float posY)
    {
        lastWindowPos.x = windowStartX;
        lastWindowPos.y = posY;
        for (int i = 0; i < 4; i++)
        {
            GameObject tempWindow = this.windowList[0];

            this.windowList.Remove(tempWindow);

            tempWindow.transform.position = this.lastWindowPos;

            this.windowList.Add(tempWindow);

            lastWindowPos.x += windowAddX;
        }
        lastWindowPos.y -= 4.29f;
    }

    /// <summary>
    /// Lays every listed slide out again in rows of four from the current lastWindowPos.y, which
    /// resetWindows sets back to the start height, reactivating and reinitializing each with null
    /// in place of a column index.
    /// </summary>
    public void reinit()
    {
        lastWindowPos.x = windowStartX;
        int buildingId = MenuController.Instance.buildIndex;
        int counter = 0;
        for (int i = 0; i < this.windowList.Count; i++)
        {
            GameObject slide = this.windowList[i];
            slide.SetActive(true);
            slide.transform.position = new Vector3(0, 0, 0);
            slide.GetComponentInChildren<Window>().initialize(null, buildingId);
            slide.GetComponentInChildren<Window>().reset();
            slide.transform.position = this.lastWindowPos;
            lastWindowPos.x += windowAddX;

            counter += 1;

            if (counter == 4)
            {
                counter = 0;
                lastWindowPos.x = windowStartX;
                lastWindowPos.y += 4.29f;
            }
        }

        this.playerScript.Init();
    }

    /// <summary>
    /// Deactivates every slide and lists the dropped starting rows again, already reset and
    /// inactive; locks spawning and restores the 1 to 2 second timer range.
    /// </summary>
    public void resetWindows()
    {
        lastWindowPos.y = windowStartY;
        lastWindowPos.x = windowStartX;
        foreach (GameObject slide in windowList)
        {
            slide.transform.position = new Vector3(0, 0, 0);
            slide.GetComponentInChildren<Window>().reset();
            slide.SetActive(false);
        }
        // The returned starting slides go to the end of the list, so the next reinit places them
        // in the top four rows.
        this.windowList.AddRange(this.startingWindowList);
        this.startingWindowList.Clear();

        bogart.GetComponent<Player>().resetPlayer();
        this.generatorLocked = true;

        this.minResidentTimer = 1;
        this.maxResidentTimer = 2;
    }

    public void modPlayerRow()
    {
        this.bogart.GetComponent<Player>().decrementId();
    }

    public void modPlayerRowFalling()
    {
        this.bogart.GetComponent<Player>().decrementId();
    }

    public void stopAnimations()
    {
        for (int i = 0; i < windowList.Count; i++)
        {
            this.windowList[i].GetComponentInChildren<Window>().setAnimSpeed(0);
        }
    }

    public void startAnimations()
    {
        for(int i = 0; i < windowList.Count; i++)
        {
            this.windowList[i].GetComponentInChildren<Window>().setAnimSpeed(1);
        }
    }

    /// <summary>
    /// Counts active windows among the other three in windowId's row, walking right from col and
    /// wrapping to the row start. For windowId 41, col 1 it checks 42 and 43, wraps to 40, then
    /// stops on reaching column 1 again. The result holds only when col equals windowId's position
    /// in its row of four.
    /// </summary>
    public int checkRow(int windowId, int col)
    {
        int iter = col;
        int ctr = 0;
        iter++;
        windowId += 1;
        while(iter != col)
        {
            if(iter < 4)
            {
                if(iter != col)
                {
                    if(this.windowList[windowId].GetComponentInChildren<Window>().getActive == true)
                    {
                        ctr++;
                    }
                }else
                {
                    break;
                }
            }else
            {
                iter = 0;
                windowId -= 4;
                if (iter != col)
                {
                    if (this.windowList[windowId].GetComponentInChildren<Window>().getActive == true)
                    {
                        ctr++;
                    }
                }
                else
                {
                    break;
                }
            }
            iter++;
            windowId += 1;
        }
        return ctr;
    }

    public IEnumerator openWindow(int id, GameObject window)
    {
        // Marked active before the two-second wait, so the random spawner and checkRow treat the
        // window as taken while it opens.
        window.GetComponentInChildren<Window>().getActive = true;
        yield return new WaitForSeconds(2);

        var residentObj = ResidentManager.Instance.generateResident(window.transform.position, window, id, true);
        if (residentObj != null)
        {
            var lightObj = LightManager.Instance.generateLight(window.transform.position, residentObj.GetComponent<Resident>().type);
            window.GetComponentInChildren<Window>().slideUp(residentObj.GetComponent<Resident>().type, false, residentObj, lightObj);
        }
    }

    public bool checkObjectOnWindow(int p_index)
    {
        if (windowList[p_index].GetComponentInChildren<Window>().bonusObjectSet == true)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void releaseAllObjects()
    {
        foreach (GameObject window in windowList)
        {
            // The coroutines run on this component, so they stop if this GameObject is
            // deactivated.
            StartCoroutine(window.GetComponentInChildren<Window>().releaseBonusObject(0));
        }
    }

    public void setResTimer(BuildingContainer.ResTimer p_timerData)
    {
        this.minResidentTimer = p_timerData.min;
        this.maxResidentTimer = p_timerData.max;
        // Redraws the current countdown at once so the new range applies now; setting rTimerMin or
        // rTimerMax alone takes effect only at the next expiry.
        this.residentTimer = Random.Range(this.minResidentTimer, this.maxResidentTimer);
    }

    public Sprite getSprite(int index)
    {
        return this.windowSpriteList[index];
    }

    public void closeWindows()
    {
        foreach (GameObject window in windowList)
        {
            window.GetComponentInChildren<Window>().closeWindow();
        }
    }
}
