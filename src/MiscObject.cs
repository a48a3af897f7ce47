/*
 * Short-lived indicator objects such as window alerts and score pop-ups. init enables the object,
 * zeroes its x and y scale, sets the sprite and type, then reposition applies the type's offset,
 * lifetime and animation. Update counts the lifetime down whenever the object is enabled, whatever
 * the game state, and hides it when the time runs out.
 */
using UnityEngine;

public class MiscObject : MonoBehaviour
{
	public enum TYPE
	{
		window_indicator,
		pigeon_poop_indicator,
		cry_indicator,
		tape_indicator,
		heart,
		plus_10,
		plus_20,
		minus_20
	}
	
	private TYPE miscType;
	private Player.POWER powerType;
	
	private SpriteRenderer spriteRenderer;
	private Transform myTransform;
	
	[SerializeField] private Animator animator;

	private Vector3 origin;
	private bool isActive;
	private float timer = 1.5f;
	
	void Awake()
	{
		spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
		myTransform = transform;
	}
	
	void Update()
	{
		if (gameObject.activeSelf)
		{
			//	Update timer
			timer -= Time.deltaTime;
			
			if (timer < 0.0f)
			{
				gameObject.SetActive(false);
				
				isActive = false;
			}
		}
	}
	
	private void changeSpriteImage(Sprite sprite, Vector3 pos)
	{
		animator.enabled = false;
		
		gameObject.GetComponent<SpriteRenderer>().sprite = sprite;
		
		reposition(pos);
	}
	
	public void init(Sprite sprite, TYPE type, Player.POWER pType, Vector3 pos)
	{
		gameObject.SetActive(true);
		gameObject.transform.localScale = new Vector3(0.0f, 0.0f, transform.localScale.z);
		// The type must be stored before changeSpriteImage, because it calls reposition, which
		// switches on miscType.
		miscType = type;
		powerType = pType;
		
		changeSpriteImage(sprite, pos);
		
		isActive = true;
	}
	
	public void reposition(Vector3 pos)
	{
		animator.enabled = true;
		
		//	Revert to its original pose
		animator.Play("misc_idle");
		
		origin = pos;
		switch (miscType)
		{
		case TYPE.window_indicator:
			origin.y -= 0.2f;
			timer = 2.0f;
			
			animator.Play("misc_window_indicator");
			break;
			
		case TYPE.pigeon_poop_indicator:
			origin.y -= 2.3f;
			timer = 4.0f;
			
			animator.Play("misc_poop_indicator");
			break;
			
		case TYPE.cry_indicator:
			timer = 3.0f;
			
			animator.Play("misc_cry_indicator");
			break;
			
		case TYPE.tape_indicator:
			origin.x -= 0.03f;
			origin.y += 0.2f;
			timer = 5.0f;
			
			// The animation name is built from the power's enum name, so Player.POWER.none gives
			// "misc_none_indicator".
			animator.Play("misc_" + powerType + "_indicator");
			break;
			
		// Heart and score pop-ups all appear 1 unit up and right of the point and last 2 s.
		case TYPE.heart:
			origin.x += 1.0f;
			origin.y += 1.0f;
			timer = 2.0f;
			
			animator.Play("misc_heart");
			break;
			
		case TYPE.plus_10:
			origin.x += 1.0f;
			origin.y += 1.0f;
			timer = 2.0f;
			
			animator.Play("misc_plus_10");
			break;
			
		case TYPE.plus_20:
			origin.x += 1.0f;
			origin.y += 1.0f;
			timer = 2.0f;
			
			animator.Play("misc_plus_20");
			break;
			
		case TYPE.minus_20:
			origin.x += 1.0f;
			origin.y += 1.0f;
			timer = 2.0f;
			
			animator.Play("misc_minus_20");
			break;
		}
		
		myTransform.position = origin;
	}
}
