/*
 * Pools light objects: generateLight takes the first inactive pooled object, or instantiates a new
 * one under this manager, and places it just below the given position. resetLights deactivates
 * every pooled object so later calls can reuse them. Start creates the list, so it must run before
 * any generateLight call.
 */
using UnityEngine;
using System.Collections.Generic;

public class LightManager : MonoBehaviour
{
	public static LightManager Instance;

	[SerializeField]
	private GameObject lightPrefab;

	private List<GameObject> lightList;
	private Vector3 targetPos;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		lightList = new List<GameObject>();
		// Only x and y are overwritten later, so every placed light keeps z at -1.
		targetPos = new Vector3(0f, 0f, -1f);
	}

	GameObject getOrCreate(Resident.TYPE type)
	{
		for (int x = 0; x < lightList.Count; x++)
		{
			// An inactive object counts as free for reuse.
			if (!lightList[x].activeSelf)
			{
				lightList[x].GetComponent<LightObj>().reinit(type);
				return lightList[x];
			}
		}

		GameObject lightObj = (GameObject)Object.Instantiate(lightPrefab, Vector3.zero, Quaternion.identity);
		lightObj.transform.parent = gameObject.transform;
		lightObj.GetComponent<LightObj>().reinit(type);
		lightList.Add(lightObj);
		return lightObj;
	}

	public GameObject generateLight(Vector3 pos, Resident.TYPE type)
	{
		GameObject lightObj = getOrCreate(type);
		targetPos.x = pos.x;
		// For example, pos (3, 2) places the light at (3, 1.8, -1).
		targetPos.y = pos.y - 0.2f;
		lightObj.transform.position = targetPos;
		return lightObj;
	}

	public void resetLights()
	{
		foreach (GameObject lightObj in lightList)
			lightObj.SetActive(false);
	}
}
