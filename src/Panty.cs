/*
 * Collectible panty placed at a window, which it registers with as that window's bonus object. It
 * lasts 15 s of active play, then puffs dust, frees the window and hides. goToTarget starts a 0.2
 * s pull toward the player, re-aimed at the player each frame. collect takes one of two paths: the
 * plain path, for normal and grandma panties with no data, and the special path, which runs a
 * camera sequence before recording the panty. A doubler swaps normal panties to a golden sprite.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Panty : MonoBehaviour
{
	public enum TYPE
	{
		normal_1,
		normal_2,
		grandma,
		angel,
		rubber_ducky,
		penguin,
		galaxy,
		piggy,
		origami,
		sakura,
		paint,
		robot,
		pirate,
		butterfly,
		polka,
		police,
		alien,
		sheriff
	}

	[SerializeField] private ParticleSystem m_specialCollectParticle;
	[SerializeField] private List<Sprite> goldenPantyList;

	private TYPE pantyType;
	
	private SpriteRenderer spriteRenderer;
	private Transform myTransform;

	private bool isActive;
	private bool isMoving;
	private bool isDoublerOn;

	private GameObject window;
	private GameObject player;
	private Vector3 origin;
	private Vector3 dest;
	private float timer = 15.0f;
	private float timeTakenDuringLerp = 0.2f;
	private float lerpStartTime;
	private Sprite originalSprite;

	private PantyItem data;
	private PantyStats stats;

	#region "Getter"

	public bool getActive
	{
		get { return isActive; }
	}

	public TYPE type
	{
		get { return pantyType; }
	}

	public bool moving
	{
		get { return isMoving; }
		set { isMoving = value; }
	}

	#endregion

	void Awake()
	{
		myTransform = transform;
		spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
	}

	void Start()
	{
		isActive = true;
		isMoving = false;
	}

	void Update()
	{
		if (GameController.Instance.state == GameController.STATE.active && isActive)
		{
			//	Update timer
			timer -= Time.deltaTime;

			if (timer < 0.0f)
			{
				//	Play jump dust FX
				ParticleManager.Instance.generateParticle(myTransform.position, ParticleManager.PARTICLE.jump_dust);

				//	Reset this and release its window, as collect does
				window.GetComponentInChildren<Window>().bonusObjectSet = false;
				window.GetComponentInChildren<Window>().bonusObject = null;
				gameObject.SetActive(false);

				isActive = false;
			}
		}

		//	Move towards player if it's ordered
		if (isMoving)
		{
			// The target follows the player every frame while the start point stays fixed. Because
			// Lerp clamps progress, after 0.2 s the panty sits on the player and tracks it.
			dest = new Vector3(Player.Instance.transform.position.x, Player.Instance.transform.position.y, myTransform.position.z);
			LerpToTarget();
		}
	}

	/// <summary>
	/// Unity calls this when the renderer becomes visible to a camera. The manager then runs the
	/// tutorial for this panty's type.
	/// </summary>
	void OnBecameVisible()
	{
		PantyManager.Instance.StartCoroutine("ShowPantyTutorial", type);
	}

	private void LerpToTarget()
	{
		float timeSinceStarted = Time.time - lerpStartTime;
		float percentageComplete = timeSinceStarted / timeTakenDuringLerp;

		myTransform.position = Vector3.Lerp(origin, dest, percentageComplete);
	}

	private void changeSpriteImage(Sprite sprite)
	{
		spriteRenderer.sprite = sprite;
	}

	/// <summary>
	/// The camera zooms, the UI hides and movement pauses while the burst plays. After 2 s the
	/// camera resets, the panty is recorded through DataManager, and only then is the object
	/// hidden.
	/// </summary>
	private IEnumerator collectSpecial()
	{
		//	Show big panty
		StartCoroutine(GameController.Instance.changeCameraView());
		MenuController.Instance.HideGameUI();
		GameController.Instance.pauseMovement();

		//	Activate burst FX
		m_specialCollectParticle.Play();

		yield return new WaitForSeconds(2.0f);

		//	Reset camera bits
		GameController.Instance.resetCamOrtho();

		DataManager.Instance.specialPantyObtained(data, stats);

		gameObject.SetActive(false);
	}

	/// <summary>
	/// When isDoubler is set, isDoublerOn is already true before swap runs, so the shine particle
	/// is skipped at spawn. data and stats are stored last, and a null data later selects the plain
	/// collect path.
	/// </summary>
	public void init(Sprite sprite, TYPE type, GameObject win, PantyItem data, PantyStats stats, bool isSpecial, bool isDoubler)
	{
		//	Panty need not to be a child of window in order to work
		gameObject.SetActive(true);
		
		spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
		originalSprite = sprite;
		timer = 15.0f;
		pantyType = type;
		isActive = true;
		window = win;
		isDoublerOn = isDoubler;

		//	check for scale
		if (isSpecial)
			myTransform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		else
			myTransform.localScale = new Vector3(1, 1, 1);
		
		//	Set the bonus object status to true
		window.GetComponentInChildren<Window>().setBonusObject(gameObject);

		changeSpriteImage(sprite);

		//	Check if doubler is on
		if (isDoublerOn)
			swap(true);

		this.data = data;
		this.stats = stats;
	}

	/// <summary>
	/// Normal panties get a random rise of 0 to 0.8 and, without a doubler, a random mirror. Other
	/// types sit 0.45 above the point. Golden sprites stay unmirrored.
	/// </summary>
	public void reposition(Vector3 p_pos)
	{
		if (type == TYPE.normal_1 || type == TYPE.normal_2)
			myTransform.position = new Vector3(p_pos.x, p_pos.y + Random.Range(0.0f, 0.8f), 0.0f);
		else
			myTransform.position = new Vector3(p_pos.x, p_pos.y + 0.45f, 0.0f);

		if (!isDoublerOn)
		{
			if (type == TYPE.normal_1 || type == TYPE.normal_2)
			{
				if (Random.Range(0, 2) == 1)
					myTransform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
				else
					myTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
			}
		}
	}

	/// <summary>
	/// Both paths clear the window's bonus fields so the window can take a new bonus. The special
	/// path leaves the object visible until collectSpecial hides it 2 s later.
	/// </summary>
	public void collect()
	{
		if (data == null)
		{
			//	Granny panty
			if (pantyType == TYPE.grandma)
			{
				//	Play sounds
				SoundHandler.Instance.PlaySFX(SoundHandler.SFX.collect_panty, 0.75f, true);
				SoundHandler.Instance.PlayCollectSFX(SoundHandler.PANTY_SFX.granny);

				//	Activate collect FX
				ParticleManager.Instance.generateParticle(new Vector3(myTransform.position.x - 0.5f,
				                                                      myTransform.position.y,
				                                                      myTransform.position.z), ParticleManager.PARTICLE.panty_collect);
				
				//	Update granny panty count
				int grannyPanties = DataManager.Instance.grannyPanty;
				
				// Read, increment and write back: a stored count of 4 becomes 5.
				grannyPanties++;
				
				DataManager.Instance.updateGrannyPanty(grannyPanties);
				
				PantyManager.Instance.increasePantyAnalytics(PantyManager.PANTY_ANALYTICS.Collect, false);
			}
			else //	Normal panty
			{
				//	Activate collect FX
				ParticleManager.Instance.generateParticle(new Vector3(myTransform.position.x - 0.5f,
				                                                      myTransform.position.y,
				                                                      myTransform.position.z), ParticleManager.PARTICLE.panty_collect);
				
				//	Check if doubler is on
				if (isDoublerOn)
				{
					//	Play sounds
					SoundHandler.Instance.PlaySFX(SoundHandler.SFX.collect_panty_double, 0.75f, true);
					SoundHandler.Instance.PlayCollectSFX(SoundHandler.PANTY_SFX.normal);
					
					//	Create visual indicators
					MiscManager.Instance.generateObject(myTransform.position, MiscObject.TYPE.plus_20, Player.POWER.none);
					
					// Doubler shows +20; incrementScore doubles the 10 with the multiplier.
					GameController.Instance.incrementScore(10);
				}
				else
				{
					//	Play sounds
					SoundHandler.Instance.PlaySFX(SoundHandler.SFX.collect_panty, 0.75f, true);
					SoundHandler.Instance.PlayCollectSFX(SoundHandler.PANTY_SFX.normal);
					
					//	Create visual indicators
					MiscManager.Instance.generateObject(myTransform.position, MiscObject.TYPE.plus_10, Player.POWER.none);
					
					GameController.Instance.incrementScore(10);
				}
			}

			//	Set the bonus object status to false
			window.GetComponentInChildren<Window>().bonusObjectSet = false;
			window.GetComponentInChildren<Window>().bonusObject = null;

			isActive = false;
			isMoving = false;
			timer = 15.0f;
			
			//	Hide
			gameObject.SetActive(false);
		}
		else //	Special panty
		{
			//	Play sounds
			SoundHandler.Instance.PlayCollectSFX(SoundHandler.PANTY_SFX.special);
			
			StartCoroutine("collectSpecial");
			
			//	Set the bonus object status to false
			window.GetComponentInChildren<Window>().bonusObjectSet = false;
			window.GetComponentInChildren<Window>().bonusObject = null;
			
			isActive = false;
			isMoving = false;
			timer = 15.0f;
		}
	}

	/// <summary>
	/// The golden sprite is picked by (int)type, so only indices 0 and 1 (normal_1, normal_2) are
	/// ever read. Other types pass through unchanged. Shine plays only when a visible panty turns
	/// golden from plain, and dust when it reverts.
	/// </summary>
	public void swap(bool p_willSwap)
	{
		//	Initialize the sprite renderer
		spriteRenderer = gameObject.GetComponent<SpriteRenderer>();

		if (p_willSwap)
		{
			if (type == TYPE.normal_1 || type == TYPE.normal_2)
			{
				//	Activate particle fx
				if (gameObject.activeSelf && !isDoublerOn)
					ParticleManager.Instance.generateParticle(myTransform.position, ParticleManager.PARTICLE.panty_shine);

				myTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
				spriteRenderer.sprite = goldenPantyList[(int)type];

				isDoublerOn = true;
			}
		}
		else
		{
			if (type == TYPE.normal_1 || type == TYPE.normal_2)
			{
				//	Activate particle fx
				if (gameObject.activeSelf)
					ParticleManager.Instance.generateParticle(myTransform.position, ParticleManager.PARTICLE.jump_dust);

				spriteRenderer.sprite = originalSprite;

				isDoublerOn = false;
			}
		}
	}

	/// <summary>
	/// Timer and flags return to their spawn values. Unlike the timeout and collect paths, this
	/// leaves the window's bonus fields as they are.
	/// </summary>
	public void reset()
	{
		//	Activate particle fx
		ParticleManager.Instance.generateParticle(myTransform.position, ParticleManager.PARTICLE.jump_dust);

		timer = 15.0f;

		isActive = false;
		isMoving = false;
		isDoublerOn = false;

		gameObject.SetActive(false);
	}

	/// <summary>
	/// Repeat calls while already moving do not restart the pull. For example, 0.1 s after the call
	/// the panty is halfway to the target.
	/// </summary>
	public void goToTarget(Vector3 pos)
	{
		if (!isMoving)
		{
			lerpStartTime = Time.time;
			
			origin = myTransform.position;
			dest = new Vector3(pos.x, pos.y, myTransform.position.z);

			isMoving = true;
		}
	}
}
