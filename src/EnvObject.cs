/*
 * Drives one pooled hazard or effect object placed at a building window. Each use starts with
 * init, which sets the type, sprite and window and enables the object, and then reposition, which
 * offsets the position, sets the lifetime and starts the type's coroutines. Update counts the
 * lifetime down while the object is active, moves falling and projectile objects, and runs a
 * shared lerp that carries both cat hops and pigeon flights. Every exit path (timeout, end of a
 * hop or flight, flip, destroy) goes through reset, which stops coroutines, releases the window
 * and hides the object.
 */
using UnityEngine;
using System.Collections;

public class EnvObject : MonoBehaviour
{
	public enum TYPE
	{
		potato_bulb = 0,
		flower_pot,
		pigeon_poop,
		smelly_brief,
		cat,
		pigeon,
		falling_flower_pot,
		projectile,
		radial
	}

	[SerializeField] private Animator animator;
	[SerializeField] private GameObject objectChild;
	
	private TYPE objectType;

	private SpriteRenderer spriteRenderer;
	private Vector3 origin;
	/// <summary>
	/// Start point of the current lerp. It is used for cat hops and for the pigeon's flight away.
	/// </summary>
	private Vector3 catOrigin;
	private Vector3 dest;
	private Transform myTransform;
	/// <summary>
	/// Lifetime left, in seconds. It only decreases while isActive is true, so delayed activation
	/// adds to the total time on screen.
	/// </summary>
	private float timer = 5.0f;
	private float timeTakenDuringLerp = 0.5f;
	private float lerpStartTime;
	private float fallSpeed;
	private bool isActive;
	private bool isFalling;
	private bool isWalking;
	/// <summary>
	/// Hop direction: 0 moves the cat right, 1 moves it left. It flips when the cat reaches the 3.5
	/// or -3.5 turnaround.
	/// </summary>
	private int initialCatDir;
	private GameObject parentWindow;

	#region "Getter"
	public bool getActive
	{
		get { return isActive; }
	}

	public TYPE getType
	{
		get { return objectType; }
	}

	public bool falling
	{
		get { return isFalling; }
	}

	#endregion

	void Awake()
	{
		spriteRenderer = gameObject.GetComponentInChildren<SpriteRenderer>();
		myTransform = transform;
	}

	void Update()
	{
		// The lifetime and the projectile's rise (15 units per second) only advance in the active
		// or wait states, while falling and lerping also run in the other states that are not
		// paused.
		if (GameController.Instance.state == GameController.STATE.active 
		    || GameController.Instance.state == GameController.STATE.wait)
		{
			if (isActive)
			{
				//	Update timer
				timer -= Time.deltaTime;

				if (timer < 0.0f)
				{
					reset();
				}
				else if (objectType == TYPE.projectile)
					myTransform.position += Vector3.up * Time.smoothDeltaTime * 15.0f;
			}
		}

		if (GameController.Instance.state != GameController.STATE.paused)
		{
			if (isFalling)
			{
				//	Move the falling pot
				if (objectType == TYPE.flower_pot
				    || objectType == TYPE.pigeon_poop)
					myTransform.position += -Vector3.up * Time.smoothDeltaTime * fallSpeed;
			}

			LerpToTarget();
		}
		else
		{
			// While paused, the start time is pushed forward by the paused time so lerp progress
			// freezes. For example, pausing 2 s into a 0.5 s hop at 0.2 s elapsed still resumes at
			// 40%.
			lerpStartTime += Time.deltaTime;
		}
	}

	/// <summary>
	/// Moves between catOrigin and dest over timeTakenDuringLerp seconds (0.5 for a cat hop, 1.5
	/// for a pigeon flight). Vector3.Lerp clamps progress above 1, so the object ends exactly on
	/// dest.
	/// </summary>
	private void LerpToTarget()
	{
		if (isWalking && isActive)
		{
			float timeSinceStarted = Time.time - lerpStartTime;
			float percentageComplete = timeSinceStarted / timeTakenDuringLerp;

			myTransform.position = Vector3.Lerp(catOrigin, dest, percentageComplete);

			if (percentageComplete >= 1.0f)
			{
				isWalking = false;

				// A cat chains hops until it is back near its origin; a pigeon is reset, which
				// releases its window, when its flight ends.
				if (objectType == TYPE.cat)
					isCatBack(myTransform.position);
				else
					reset();
			}
		}
	}

	/// <summary>
	/// The animator is turned off first so the assigned sprite is not replaced by an animation.
	/// Projectile and radial objects ignore the argument and show the sprite for the player's
	/// current powerup index.
	/// </summary>
	private void changeSpriteImage(Sprite sprite)
	{
		animator.enabled = false;
		
		if (objectType != TYPE.projectile
		    && objectType != TYPE.radial)
			spriteRenderer.sprite = sprite;
		else
		{
			var powerData = Player.Instance.powerupData;
			spriteRenderer.sprite = PantyManager.Instance.getPantySprite(powerData.index);
		}
	}

	/// <summary>
	/// A pot that has not already begun falling starts its shake-and-fall sequence 2.25 s after it
	/// is placed.
	/// </summary>
	IEnumerator initPotFall()
	{
		yield return new WaitForSeconds(2.25f);

		if (!isFalling)
			StartCoroutine("startFall");
	}

	/// <summary>
	/// The starting side of the screen sets the facing: an origin left of x = 0 faces right. After
	/// 0.2 s the current position, already set by reposition, becomes the home point for the return
	/// check.
	/// </summary>
	IEnumerator startCatWalk()
	{
		//	Play the catwalk animation
		animator.enabled = true;

		//	Set the animation flavor
		if (origin.x < 0.0f)
		{
			animator.Play("obj_cat_idle_right");
			
			initialCatDir = 0;
		}
		else
		{
			animator.Play("obj_cat_idle");

			initialCatDir = 1;
		}
		
		//	Wait for 0.2 seconds
		yield return new WaitForSeconds(0.2f);
		
		origin = myTransform.position;

		//	Move the cat
		StartCoroutine("moveCat", origin);
	}

	/// <summary>
	/// The cat goes home once a hop lands within 1 unit of origin. Otherwise it hops again from
	/// where it landed. From x = -2 it hops to 0.5, 3.0 and 5.5, turns to 2.9, 0.3 and -2.3, then
	/// stops, because -2.3 is within 1.0 of -2.
	/// </summary>
	private void isCatBack(Vector3 pos)
	{
		if (isActive)
		{
			if (Vector3.Distance(pos, origin) < 1.0f)
			{
				gameObject.SetActive(false);
				reset();
			}
			else
				StartCoroutine("moveCat", pos);
		}
	}

	IEnumerator moveCat(Vector3 pos)
	{
		// Even a zero wait defers the rest of the coroutine to a later frame.
		yield return new WaitForSeconds(0.0f);

		if (GameController.Instance.state != GameController.STATE.paused)
		{
			//	Play the catwalk animation
			animator.enabled = true;
			
			//	Set the animation flavor
			if (initialCatDir == 0)
				animator.Play("obj_cat_idle_right");
			else
				animator.Play("obj_cat_idle");
			
			//	Wait for 0.2 seconds
			yield return new WaitForSeconds(0.2f);
			
			//	Set values
			catOrigin = pos;
			
			lerpStartTime = Time.time;
			
			// Past x = 3.5 a right-moving cat turns and hops 2.6 left, and past -3.5 a left-moving
			// cat turns and hops 2.5 right, so it paces between those bounds.
			if (initialCatDir == 0)
			{
				if (pos.x < 3.5)
				{
					animator.Play("obj_cat_hop_right");
					dest = new Vector3(catOrigin.x + 2.5f, catOrigin.y, catOrigin.z);
					
				}
				else
				{
					animator.Play("obj_cat_hop");
					dest = new Vector3(catOrigin.x - 2.6f, catOrigin.y, catOrigin.z);
					
					initialCatDir = 1;
				}
			}
			else if (pos.x > -3.5)
			{
				animator.Play("obj_cat_hop");
				dest = new Vector3(catOrigin.x - 2.6f, catOrigin.y, catOrigin.z);
			}
			else
			{
				animator.Play("obj_cat_hop_right");
				dest = new Vector3(catOrigin.x + 2.5f, catOrigin.y, catOrigin.z);
				
				initialCatDir = 0;
			}
			
			isWalking = true;
		}
	}

	/// <summary>
	/// Plays the build-up sound and the spawn animation 0.2 s after placement. With
	/// toggleActive(3.0) and timer 2.0, the bulb stays about 3 s inactive and then 2 s active
	/// before the timeout reset.
	/// </summary>
	IEnumerator spawnPotatoBulb()
	{
		yield return new WaitForSeconds(0.2f);

		SoundHandler.Instance.PlaySFX(SoundHandler.SFX.potato_build_up, 0.3f, false);
		animator.enabled = true;
		animator.Play("obj_potato_spawn");
	}

	/// <summary>
	/// Radial bursts are ended by this coroutine after 1 s, not by the lifetime countdown, because
	/// reposition never activates them.
	/// </summary>
	IEnumerator startRadialBurst()
	{
		animator.enabled = true;
		animator.Play("obj_radial");

		yield return new WaitForSeconds(1.0f);

		reset();
	}

	/// <summary>
	/// Delay 0 still waits a frame, so most objects turn active on the frame after they are
	/// placed; the potato bulb waits 3 s.
	/// </summary>
	IEnumerator toggleActive(float p_delay)
	{
		yield return new WaitForSeconds(p_delay);

		isActive = true;
	}

	/// <summary>
	/// The effect point sits 0.75 below the object. Pots, poop and briefs are only hidden here,
	/// without the flag and window cleanup that reset does; potato bulbs and cats are left as they
	/// are.
	/// </summary>
	private void activateCollideFX()
	{
		Vector3 pos = new Vector3(myTransform.position.x,
		                          myTransform.position.y - 0.75f,
		                          myTransform.position.z);

		switch (objectType)
		{
		case TYPE.potato_bulb:
			break;
			
		case TYPE.pigeon_poop:
			resetObject();
			break;
			
		case TYPE.flower_pot:
			resetObject();
			break;
			
		case TYPE.cat:
			break;
			
		case TYPE.smelly_brief:
			ParticleManager.Instance.generateParticle(pos, ParticleManager.PARTICLE.brief_collect);
			resetObject();
			break;
		}
	}

	/// <summary>
	/// A 180° turn about Y mirrors the sprite horizontally, with even odds when randomizing.
	/// </summary>
	private void randomizeRotation(bool p_willRandom)
	{
		if (p_willRandom)
		{
			if (Random.Range(0, 2) == 1)
				myTransform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
			else
				myTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
		}
		else
			myTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
	}

	/// <summary>
	/// Must be called before reposition: it enables the object, which Unity needs before
	/// StartCoroutine, and it sets objectType, which reposition switches on. It leaves isActive and
	/// the timer to reposition.
	/// </summary>
	public void init(Sprite sprite, TYPE type, GameObject window)
	{
		//	Init values
		animator.enabled = false;
		spriteRenderer = objectChild.GetComponent<SpriteRenderer>();
		spriteRenderer.sortingOrder = 4;
		spriteRenderer.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		myTransform.localRotation = Quaternion.identity;

		objectType = type;
		gameObject.GetComponent<ObjectCollision>().setType = objectType;

		isFalling = false;
		isWalking = false;

		parentWindow = window;

		timeTakenDuringLerp = 0.5f;

		//	Change the object sprite
		changeSpriteImage(sprite);

		gameObject.SetActive(true);

		if (objectType == TYPE.pigeon
		    || objectType == TYPE.flower_pot)
			EnvObjectManager.Instance.StartCoroutine("ShowObjectTutorial", objectType);
			
		// Only poop, smelly briefs, projectiles, radial bursts and falling pots get a random
		// mirror.
		if (objectType != TYPE.cat
		    && objectType != TYPE.pigeon
		    && objectType != TYPE.potato_bulb
		    && objectType != TYPE.flower_pot)
		{
			randomizeRotation(true);
		}
	}

	/// <summary>
	/// Applies the per-type offset to the window position and sets the lifetime. Coroutines started
	/// here run to their first yield at once, before the last line places the object, so
	/// startCatWalk's delayed read of the position sees the final spot.
	/// </summary>
	public void reposition(Vector3 pos)
	{
		//	cache the origin
		origin = pos;

		switch (objectType)
		{
		case TYPE.potato_bulb:
			
			//	Change the value of those 
			origin.x -= 0.4f;
			origin.y -= 0.05f;
			timer = 2.0f;

			StartCoroutine("spawnPotatoBulb");
			StartCoroutine(toggleActive(3.0f));
			
			break;
			
		case TYPE.flower_pot:

			isActive = false;

			origin.x -= 0.05f;
			origin.y += 1.5f;
			timer = 7.0f;
			fallSpeed = 15.0f;
			
			//	Set sorting order
			spriteRenderer.sortingOrder = 6;
			
			// The pot becomes active one frame later, so its 7 s countdown runs alongside the 2.25
			// s wait before the fall.
			StartCoroutine(toggleActive(0.0f));
			
			StartCoroutine(initPotFall());
			
			break;
			
		case TYPE.pigeon:

			isActive = false;
			
			origin.y -= 0.94f;
			timer = 10.0f;
			
			animator.enabled = true;
			
			if (Random.Range(0, 2) == 1)
				animator.Play("obj_pigeon_idle");
			else
				animator.Play("obj_pigeon_idle_left");
			
			// The pigeon's poop drop and flight away are scripted by spawnPoop, and the flight's
			// end resets it, normally before its 10 s lifetime runs out.
			StartCoroutine(spawnPoop());
			StartCoroutine(toggleActive(0.0f));
			
			break;
			
		case TYPE.pigeon_poop:
			
			// Poop is live and falling at 12.5 units per second from the moment it is placed,
			// starting 1.5 below the spawn point.
			isActive = true;
			
			isFalling = true;
			
			origin.y -= 1.5f;
			timer = 6.0f;
			fallSpeed = 12.5f;
			
			//	Set sorting order
			spriteRenderer.sortingOrder = 15;
			StartCoroutine(toggleActive(0.0f));
			
			break;
			
		case TYPE.smelly_brief:
			
			origin.y += Random.Range(0.4f, 0.85f);
			timer = 10.0f;
			
			StartCoroutine(toggleActive(0.0f));
			
			break;
			
		case TYPE.cat:
			
			origin.x += 0.2f;
			origin.y -= 0.4f;
			timer = 12.0f;
			
			spriteRenderer.sortingOrder = 5;
			
			//	For the initial walk of the cat
			StartCoroutine("startCatWalk");
			StartCoroutine(toggleActive(0.0f));
			
			break;

		case TYPE.projectile:
			timer = 3.0f;
			
			StartCoroutine(toggleActive(0.0f));
			break;

		case TYPE.radial:
			timer = 1.0f;

			StartCoroutine(startRadialBurst());
			break;
		}

		// The child is re-centred so offsets left by earlier animations do not carry over into the
		// new placement.
		objectChild.transform.localPosition = Vector3.zero;
		myTransform.position = origin;
	}

	/// <summary>
	/// A shield suppresses the sound and the -20 indicator. The window is not released here, unlike
	/// in collide.
	/// </summary>
	public void collect(bool isShieldOn)
	{
		activateCollideFX();

		if (!isShieldOn)
		{
			SoundHandler.Instance.PlaySFX(SoundHandler.SFX.collect_smelly, 1.0f, true);
			
			MiscManager.Instance.generateObject(myTransform.position, MiscObject.TYPE.minus_20, Player.POWER.none);
		}
		
		isActive = false;
	}

	/// <summary>
	/// The window is released and its reference cleared, so a later reset does not notify the
	/// window a second time.
	/// </summary>
	public void collide()
	{
		activateCollideFX();

		isActive = false;
		isFalling = false;
		timer = 5.0f;

		//	Set the status of parent window to false
		if (parentWindow != null)
		{
			parentWindow.GetComponentInChildren<Window>().releaseObject();
			parentWindow = null;
		}
	}

	/// <summary>
	/// Plays the flip animation for 0.5 s, then resets. isActive is cleared first so the lifetime
	/// stops during the flip.
	/// </summary>
	public IEnumerator flip()
	{
		isActive = false;
		animator.enabled = true;
		animator.Play("obj_flip");

		yield return new WaitForSeconds(0.5f);

		reset();
	}

	/// <summary>
	/// Timeline: the drop indicator appears at 1 s, the poop spawns at 2.5 s, and at 3.25 s the
	/// pigeon flies 20 units sideways and 0 to 9 units up (integer Random.Range excludes 10) over
	/// 1.5 s, and its arrival resets it.
	/// </summary>
	public IEnumerator spawnPoop()
	{
		yield return new WaitForSeconds(1.0f);

		MiscManager.Instance.generateObject(myTransform.position, MiscObject.TYPE.pigeon_poop_indicator, Player.POWER.none);

		yield return new WaitForSeconds(1.5f);

		SoundHandler.Instance.PlaySFX(SoundHandler.SFX.object_poop, 1.0f, false);

		EnvObjectManager.Instance.generateObject(myTransform.position, EnvObject.TYPE.pigeon_poop);

		yield return new WaitForSeconds(0.75f);

		animator.enabled = true;

		catOrigin = myTransform.position;
			
		lerpStartTime = Time.time;

		int randDirection = Random.Range(0, 2);

		if (randDirection == 0)
		{
			animator.Play("obj_pigeon_fly");
			dest = new Vector3(catOrigin.x + 20.0f, catOrigin.y + Random.Range(0, 10), catOrigin.z);
		}
		else
		{
			animator.Play("obj_pigeon_fly_left");
			dest = new Vector3(catOrigin.x - 20.0f, catOrigin.y + Random.Range(0, 10), catOrigin.z);
		}

		isWalking = true;

		timeTakenDuringLerp = 1.5f;
	}

	/// <summary>
	/// Stops the object at once, then resets it on a later frame.
	/// </summary>
	public IEnumerator destroy()
	{
		isActive = false;

		yield return new WaitForSeconds(0.0f);

		reset();
	}

	/// <summary>
	/// Common end point: pending fall, hop, flight or spawn coroutines are cancelled, and all state
	/// flags return to idle, so a pooled object can be re-initialised cleanly.
	/// </summary>
	public void reset()
	{
		//	Activate dust fx
		if (objectType == TYPE.potato_bulb
		    || objectType == TYPE.smelly_brief
		    || objectType == TYPE.flower_pot)
			ParticleManager.Instance.generateParticle(new Vector3(myTransform.position.x,
		                                                      myTransform.position.y - 0.5f,
		                                                      myTransform.position.z), ParticleManager.PARTICLE.jump_dust);

		animator.enabled = true;

		//	Revert to its original pose
		animator.Play("obj_idle");
		
		animator.enabled = false;
		
		//	Stop all coroutines
		StopAllCoroutines();
		
		isActive = false;
		isFalling = false;
		isWalking = false;

		//	Timer
		timer = 5.0f;
		
		//	Set the status of parent window to false
		if (parentWindow != null)
		{
			// The window reference is cleared after notifying, so each placement releases its
			// window at most once across collide, startFall and reset.
			if (parentWindow.GetComponentInChildren<Window>() != null)
				parentWindow.GetComponentInChildren<Window>().resetEnvObject();

			parentWindow = null;
		}
		
		//	Deactivates the game object
		gameObject.SetActive(false);
	}

	/// <summary>
	/// The pot shakes for 0.5 s, then falls. Update moves it down at fallSpeed while isFalling is
	/// true. Sorting order 15 draws it in front of the scene during the fall.
	/// </summary>
	public IEnumerator startFall()
	{
		if (!isFalling)
		{
			gameObject.GetComponentInChildren<SpriteRenderer>().sortingOrder = 15;
			
			animator.enabled = true;
			
			SoundHandler.Instance.PlaySFX(SoundHandler.SFX.pot_shake, 1.0f, false);
			gameObject.GetComponent<Animator>().Play("obj_pot_shake");
			
			yield return new WaitForSeconds(0.5f);

			SoundHandler.Instance.PlaySFX(SoundHandler.SFX.pot_fall, 0.2f, false);
			gameObject.GetComponent<Animator>().Play("obj_pot_fall");
			
			isFalling = true;
			isActive = true;

			// Once the pot leaves, its window is freed and can hold a new object.
			if (parentWindow != null)
			{
				parentWindow.GetComponentInChildren<Window>().resetEnvObject();
				parentWindow = null;
			}
		}
	}

	/// <summary>
	/// Stops the cat mid-hop, because LerpToTarget needs isWalking and isActive, and faces it
	/// toward p_position: the unsuffixed animation faces left, used when the cat is right of the
	/// target. After 1 s it returns to the idle pose for its current hop direction.
	/// </summary>
	public IEnumerator startCatScratch(Vector3 p_position)
	{
		isActive = false;
		isWalking = false;

		animator.enabled = true;

		//	Play the animation
		if (myTransform.position.x > p_position.x)
			gameObject.GetComponent<Animator>().Play("obj_cat_scratch");
		else
			gameObject.GetComponent<Animator>().Play("obj_cat_scratch_right");

		yield return new WaitForSeconds(0.5f);

		//	Activate the magical effect fx
		activateCollideFX();

		yield return new WaitForSeconds(0.5f);

		if (initialCatDir == 0)
			gameObject.GetComponent<Animator>().Play("obj_cat_idle_right");
		else
			gameObject.GetComponent<Animator>().Play("obj_cat_idle");
	}

	/// <summary>
	/// Cancels running coroutines but leaves flags, timer and window untouched, unlike reset.
	/// </summary>
	public void stopActions()
	{
		StopAllCoroutines();
	}

	/// <summary>
	/// Only hides the object. The flags, the timer and the window reference are kept.
	/// </summary>
	public void resetObject()
	{
		gameObject.SetActive(false);
	}
}
