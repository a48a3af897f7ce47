/*
 * Reports when the camera has climbed past a floor. Once the floor's y plus 35 is below the
 * camera's y during active or boost play, it reports to FloorManager and increments the floor
 * counter, once until re-armed through the active setter.
 */
using UnityEngine;
using System.Collections.Generic;

public class Floor : MonoBehaviour
{
	[SerializeField] private SpriteRenderer spriteRenderer;
	
	private List<Sprite> floorSpriteList;
	private List<Sprite> tempFloorSpriteList;
	private Transform myTransform;
	private float offset = 35.0f;
	private bool isActive = true;

	#region "Getter & Setter"

	public bool active
	{
		set { isActive = value; }
	}

	#endregion

	void Awake()
	{
		myTransform = transform;
	}

	void Update()
	{
		if (GameController.Instance.state == GameController.STATE.active
		    ||  GameController.Instance.state == GameController.STATE.boost)
		{
			if (gameObject.activeSelf)
			{
				// For example, a floor at y = 10 reports when the camera passes y = 45. The
				// isActive guard stops it reporting again on every later frame.
				if (myTransform.position.y + offset < Camera.main.transform.position.y && isActive)
				{
					isActive = false;
				
					FloorManager.Instance.placeToTempPool();
				
					MenuController.Instance.incrementFloor();
				}
			}
		}
	}

	public void init(Sprite p_sprite)
	{
		spriteRenderer.sprite = p_sprite;
	}
}
