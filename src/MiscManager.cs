/*
 * Pools pop-up indicator objects: generateObject reuses the first inactive one or instantiates a
 * new one, then initialises it with the sprite and type for the requested kind; resetObjects
 * deactivates them all so they can be reused.
 */
using System.Collections.Generic;
using UnityEngine;

public class MiscManager : MonoBehaviour
{
    public static MiscManager Instance;

    [SerializeField] GameObject miscPrefab;

    [SerializeField] List<Sprite> miscSpriteList;

    List<GameObject> miscList;

	void Awake()
	{
        Instance = this;
	}
	
    void Start()
    {
		miscList = new List<GameObject>();
	}

    /// <summary>
    /// The enum value doubles as an index into miscSpriteList and miscType, so the sprite list must
    /// follow the order of miscType.
    /// </summary>
    GameObject getOrCreate(MiscObject.TYPE type, Vector3 pos, Player.POWER pType)
    {
        int i = (int)type;

        for (int j = 0; j < miscList.Count; j++)
        {
            if (!miscList[j].activeSelf)
            {
                miscList[j].GetComponent<MiscObject>().init(miscSpriteList[i], miscType[i], pType, pos);

                return miscList[j];
            }
        }

        // Created at the origin; init receives the real position.
        GameObject obj = (GameObject)Instantiate(miscPrefab, Vector3.zero, Quaternion.identity);

        obj.transform.parent = gameObject.transform;
        obj.GetComponent<MiscObject>().init(miscSpriteList[i], miscType[i], pType, pos);

        miscList.Add(obj);

        return obj;

    }

    public void generateObject(Vector3 pos, MiscObject.TYPE type, Player.POWER pType)
    {
        getOrCreate(type, pos, pType);
    }

    /// <summary>
    /// Maps each index back to its type, in the order the sprite list must follow.
    /// </summary>
    MiscObject.TYPE[] miscType = new MiscObject.TYPE[]
    {
        MiscObject.TYPE.window_indicator,
        MiscObject.TYPE.pigeon_poop_indicator,
        MiscObject.TYPE.cry_indicator,
        MiscObject.TYPE.tape_indicator,
        MiscObject.TYPE.heart,
        MiscObject.TYPE.plus_10,
        MiscObject.TYPE.plus_20,
        MiscObject.TYPE.minus_20
    };

    public void resetObjects()
    {
        foreach (GameObject misc in miscList)
        {
            misc.SetActive(false);
        }
    }
}
