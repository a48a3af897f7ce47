/*
 * Moves the player character up a grid of windows by turning queued directions into timed hops,
 * and handles the floor count, powerups, parachute recovery, the fly boost and the hit sequence
 * that ends a run. Update takes the next move from PlayerControls only while the idle animation
 * plays and no jump or action is running. move sets origin, dest and lerpStartTime, and LateUpdate
 * then calls LerpToTarget each frame until progress reaches 1, which clears isJumping and inAction
 * for the next move. A powerup is stored as reserved by setPower, made current by activatePowerup
 * and cleared by deactivatePower. The flags isHit, inAction, isJumping, isBoost and isParachute
 * are shared by these paths, and resetPlayer clears most of them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Other controllers reach this component through the static Instance, which Awake assigns, so the
/// most recently awakened Player wins.
/// </summary>
public class Player : MonoBehaviour
{
    [SerializeField]
    private Sprite parachuteSprite;
    [SerializeField]
    private SpriteRenderer headgearSprite;
    [SerializeField]
    private Animator headgear_animator;
    [SerializeField]
    private Animator object_animator;
    [SerializeField]
    private GameObject headgearContainer;
    [SerializeField]
    private GameObject objectContainer;
    [SerializeField]
    private Text floor;
    /// <summary>
    /// Indexed by the resident's TYPE value in the resident branch of enterFallState.
    /// </summary>
    [SerializeField]
    private List<Sprite> hitSpriteList;
    /// <summary>
    /// Indexed by the EnvObject TYPE value in the object branch of enterFallState, except that
    /// pigeon poop always uses entry 2.
    /// </summary>
    [SerializeField]
    private List<Sprite> objectHitSpriteList;
    /// <summary>
    /// Active and inactive headgear lists are indexed directly by PowerupData.index.
    /// </summary>
    [SerializeField]
    private List<Sprite> activeHeadgearSpriteList;
    [SerializeField]
    private List<Sprite> inactiveHeadgearSpriteList;
    /// <summary>
    /// Entry 0 is the sprite shown when no power is reserved, so a powerup's ready sprite sits at
    /// its PowerupData.index plus one.
    /// </summary>
    [SerializeField]
    private List<Sprite> readyHeadgearSpriteList;
    [SerializeField]
    private GameObject player;
    [SerializeField]
    private Animator highlightAnimator;
    [SerializeField]
    private Animator powerupAnimator;
    /// <summary>
    /// Switched on only for the fly boost and off when the boost lerp finishes or the player
    /// resets.
    /// </summary>
    [SerializeField]
    private GameObject fx_fly;

    public static Player Instance;

    private PlayerControls playerControls;
    private STATE playerState;
    /// <summary>
    /// basePower and reservedPower hold what setPower stored; currentBasePower and currentPower
    /// hold them only between activatePowerup and deactivatePower, and are none otherwise.
    /// </summary>
    private BASE_POWER basePower;
    private BASE_POWER currentBasePower;
    private POWER reservedPower;
    private POWER currentPower;
    private PowerupData currentPowerupData;
    private List<GameObject> windows;
    private int floorCount;
    private int floorThreshold;
    /// <summary>
    /// Holds a PlayerControls.DIRECTION cast to int, compared against those values in move and
    /// setDistanceOffset.
    /// </summary>
    private int jumpDirection;
    private bool isJumping;
    private bool isLanding;
    private bool inAction;
    private bool isFalling;
    private bool isParachute;
    private bool isBoost;
    private bool isTape;
    private bool isMagnet;
    /// <summary>
    /// Once set, Update skips movement and the caught check, and move refuses to start a jump.
    /// </summary>
    private bool isHit;
    private float distanceOffset;
    private float lerpStartTime;
    private float dieOffset;
    /// <summary>
    /// Seconds spent continuously near the top of the screen; see the check in Update.
    /// </summary>
    private float cheatTimer;
    /// <summary>
    /// Start and end points of the current hop, boost or parachute glide, read by LerpToTarget.
    /// </summary>
    private Vector3 origin;
    private Vector3 dest;
    private Transform cam;
    private Transform myTransform;
    private Animator animator;
    private Window currentWindow;
    private GameObject collidedObject;
    private Vector3 contactPointPosition;
    private AudioSource currentPantyBG;
    private AudioSource currentPantySFX;
    /// <summary>
    /// Index into WindowManager's window list, which this code walks as rows of four: up and down
    /// step by 4, left and right by 1. The start value 37 gives 37 % 4 = 1, matching the starting
    /// col.
    /// </summary>
    private int windowId = 37;
    private int row = 2;
    private int col = 1;
    private int windowsToSubtract = 16;
    private bool powerReady = true;
    /// <summary>
    /// Duration in seconds of the current lerp; move sets 0.13 or 0.18, goParachute 2.9 and goBoost
    /// 2.2.
    /// </summary>
    private float timeTakenDuringLerp = 0.2f;

    /// <summary>
    /// Indexed by PowerupData.index, so position 0 holds angel, whose POWER value is 1; each
    /// entry's enum value is its position plus one.
    /// </summary>
    private POWER[] powerList = new POWER[]
    {
        POWER.angel, POWER.rubber_ducky, POWER.penguin, POWER.galaxy, POWER.piggy,
        POWER.origami, POWER.sakura, POWER.paint, POWER.robot, POWER.pirate,
        POWER.butterfly, POWER.polka, POWER.police, POWER.alien, POWER.sheriff
    };

    /// <summary>
    /// Indexed by PowerupData.basePowerIndex; the order matches the BASE_POWER values, so each
    /// position equals its enum value.
    /// </summary>
    private BASE_POWER[] basePowerList = new BASE_POWER[]
    {
        BASE_POWER.none, BASE_POWER.fly, BASE_POWER.shield, BASE_POWER.blocker, BASE_POWER.magnet, BASE_POWER.doubler
    };

    public bool falling
    {
        get { return isFalling; }
        set { isFalling = value; }
    }

    public bool parachute
    {
        set { isParachute = value; }
    }

    public STATE state
    {
        get { return playerState; }
        set { playerState = value; }
    }

    public bool jumping
    {
        get { return isJumping; }
    }

    public bool action
    {
        get { return inAction; }
    }

    public int wId
    {
        set { windowId = value; }
    }

    public bool tape
    {
        get { return isTape; }
    }

    public bool p_ready
    {
        get { return powerReady; }
        set { powerReady = value; }
    }

    public int floor_count
    {
        get { return floorCount; }
        set { floorCount = value; }
    }

    public PowerupData powerupData
    {
        get { return currentPowerupData; }
        set { currentPowerupData = value; }
    }

    public POWER power
    {
        get { return currentPower; }
    }

    public POWER r_power
    {
        get { return reservedPower; }
    }

    public BASE_POWER bPower
    {
        get { return currentBasePower; }
    }

    public int column
    {
        get { return col; }
    }

    public int jumpDir
    {
        get { return jumpDirection; }
    }

    public bool hit
    {
        get { return isHit; }
    }

    private void Awake()
    {
        Instance = this;
        animator = GetComponent<Animator>();
        myTransform = transform;
        // Camera.main is null when no camera carries the MainCamera tag, and then this line
        // throws.
        cam = Camera.main.transform;
    }

    private void Start()
    {
        // PlayerControls must sit on the same GameObject, since move and Update call it without a
        // null check.
        playerControls = GetComponent<PlayerControls>();
        playerState = STATE.active;
    }

    private void Update()
    {
        if (GameController.Instance.state == GameController.STATE.active && !isHit)
        {
            // Caught when the player drops below the bottom edge of the view, the camera centre
            // minus half its height: with the camera at y 10 and Height 12, any y under 4 ends the
            // run.
            if (myTransform.position.y < cam.position.y - CameraController.Instance.Height * 0.5f)
            {
                SoundHandler.Instance.PlaySFX(SoundHandler.SFX.bogart_caught_helicopter, 0.25f, false);
                SoundHandler.Instance.PlaySFX(SoundHandler.SFX.bogart_caught, 1f, false);
                isHit = true;
                deactivatePower();
                headgearContainer.SetActive(false);
                animator.Play("player_caught");
                StartCoroutine(GameController.Instance.initEnd(false, "resident", 8, 0.5f));
                powerupAnimator.Play("powerup_inactive");
                MenuController.Instance.p_cooldown = false;
            }

            // isIdle reads the animator state, so a queued move waits until the landing animation
            // has returned to player_idle as well as until the flags clear.
            if (isIdle() && !isFalling && !isJumping && !inAction)
            {
                PlayerControls.DIRECTION nextMove = playerControls.dequeueMove();
                if (nextMove != PlayerControls.DIRECTION.none)
                {
                    StartCoroutine(move((int)nextMove, 0.01f));
                }
            }

            // Staying above the camera centre plus 40% of its height for 5 seconds in a row makes
            // WindowManager generate at the top for the current window; dropping below that line
            // restarts the count.
            if (myTransform.position.y > cam.position.y + CameraController.Instance.Height * 0.4f)
            {
                cheatTimer += Time.deltaTime;
                if (cheatTimer >= 5f)
                {
                    cheatTimer = 0f;
                    WindowManager.Instance.generateAtTop(windowId);
                }
            }
            else
            {
                cheatTimer = 0f;
            }
        }

        // Runs whatever the game state, for as long as a magnet power is active.
        if (isMagnet)
        {
            PantyManager.Instance.checkPlayerDistance();
        }
    }

    private void LateUpdate()
    {
        // Done in LateUpdate, after every Update of the frame, so the lerped position is written
        // last.
        if (GameController.Instance.state == GameController.STATE.active || GameController.Instance.state == GameController.STATE.boost || GameController.Instance.state == GameController.STATE.parachute || GameController.Instance.state == GameController.STATE.wait)
        {
            if (inAction)
            {
                if (isJumping || isBoost)
                {
                    LerpToTarget();
                }
            }
        }

        if (isFalling)
        {
            // Falling moves the player down 25 units per second regardless of game state or other
            // flags.
            myTransform.position += -Vector3.up * Time.deltaTime * 25f;
        }
    }

    /// <summary>
    /// Places the player on the line from origin to dest by elapsed time over timeTakenDuringLerp.
    /// With 0.13 s and 0.065 s elapsed, progress is 0.5 and the player is halfway. Vector3.Lerp
    /// clamps progress to 1, so a late frame lands exactly on dest.
    /// </summary>
    private void LerpToTarget()
    {
        if (isFalling || isHit || playerState == STATE.collided)
        {
            return;
        }

        if (GameController.Instance.state == GameController.STATE.active || GameController.Instance.state == GameController.STATE.parachute || GameController.Instance.state == GameController.STATE.boost || GameController.Instance.state == GameController.STATE.wait)
        {
            float elapsed = Time.time - lerpStartTime;
            float progress = elapsed / timeTakenDuringLerp;
            myTransform.position = Vector3.Lerp(origin, dest, progress);

            // Completion clears the jump flags first, then handles whichever kind of lerp just
            // finished.
            if (progress >= 1f)
            {
                isJumping = false;
                inAction = false;

                // Parachute landing: the hit flag is cleared so play can resume, and the headgear
                // comes back 0.2 s later through requipPanty.
                if (isParachute)
                {
                    isHit = false;
                    isParachute = false;
                    animator.Play("player_granPanty_close");
                    StartCoroutine(requipPanty());
                    MenuController.Instance.togglePowerup(false);
                    MenuController.Instance.toggleCooldown();
                    powerupAnimator.Play("powerup_inactive");
                }
                else if (isBoost)
                {
                    windows = WindowManager.Instance.windows;
                    GameController.Instance.state = GameController.STATE.active;
                    // Snaps the height to 0.4 below the window goBoost advanced windowId to, the
                    // same offset used for every standing position.
                    myTransform.position = new Vector3(myTransform.position.x, windows[windowId].transform.position.y - 0.4f, myTransform.position.z);
                    animator.Play("player_idle");
                    fx_fly.SetActive(false);
                    deactivatePower();
                    isBoost = false;
                }
                else
                {
                    // An ordinary hop spawns landing dust 0.15 s later, 1.2 units below the
                    // player.
                    StartCoroutine(startParticleEffect(0.15f, ParticleManager.PARTICLE.jump_dust, new Vector3(myTransform.position.x, myTransform.position.y - 1.2f, myTransform.position.z)));
                }
            }
        }
    }

    /// <summary>
    /// Polls once per frame, since WaitForSeconds(0) still yields a frame, until the base layer is
    /// idle or its animation has run past one full loop, then clears the jump flags.
    /// </summary>
    private IEnumerator AnimChecker()
    {
        bool isDone = false;
        while (!isDone)
        {
            yield return new WaitForSeconds(0f);
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("player_idle"))
            {
                isDone = true;
                inAction = false;
                isJumping = false;
            }
            else if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1f)
            {
                isDone = true;
                inAction = false;
                isJumping = false;
            }
        }
    }

    /// <summary>
    /// Ends a timed power after waitDelay seconds. Only the shield starts it by name, and
    /// StopCoroutine("startTimedPower") in deactivatePower stops only coroutines started that way.
    /// </summary>
    private IEnumerator startTimedPower(float waitDelay)
    {
        yield return new WaitForSeconds(waitDelay);
        deactivatePower();
    }

    private void shootObject()
    {
        deactivatePower();
    }

    /// <summary>
    /// Brings back the headgear, in its inactive look, 0.2 s after the parachute landing animation
    /// begins.
    /// </summary>
    private IEnumerator requipPanty()
    {
        yield return new WaitForSeconds(0.2f);
        headgearContainer.SetActive(true);
        changeHeadgear(HEADGEAR_STATE.inactive);
    }

    private IEnumerator startParticleEffect(float p_delay, ParticleManager.PARTICLE p_particle, Vector3 p_pos)
    {
        yield return new WaitForSeconds(p_delay);
        ParticleManager.Instance.generateParticle(p_pos, p_particle);
    }

    /// <summary>
    /// Looped sound indices are the enum value minus one, so fly (1) and angel (1) both map to 0;
    /// the none checks keep the index from reaching -1.
    /// </summary>
    private void playPantySFX()
    {
        if (currentBasePower != BASE_POWER.none)
        {
            currentPantyBG = SoundHandler.Instance.PlayOnLoopSFX((int)currentBasePower - 1, 0.2f, true);
        }
        if (currentPower != POWER.none)
        {
            currentPantySFX = SoundHandler.Instance.PlayOnLoopSFX((int)currentPower - 1, 0.2f, false);
        }
    }

    /// <summary>
    /// Stops only the loop whose power is now none, which is why deactivatePower clears both powers
    /// before calling it.
    /// </summary>
    private void stopPantySFX()
    {
        if (currentBasePower == BASE_POWER.none && currentPantyBG != null)
        {
            currentPantyBG.Stop();
            currentPantyBG = null;
        }
        if (currentPower == POWER.none && currentPantySFX != null)
        {
            currentPantySFX.Stop();
            currentPantySFX = null;
        }
    }

    /// <summary>
    /// Only penguin, paint and police have a blocker sound; any other reserved power plays nothing
    /// here.
    /// </summary>
    private void playBlockerSFX()
    {
        switch (reservedPower)
        {
            case POWER.penguin:
                SoundHandler.Instance.PlayBlockerSFX((int)SoundHandler.BLOCKER_SFX.penguin);
                break;
            case POWER.paint:
                SoundHandler.Instance.PlayBlockerSFX((int)SoundHandler.BLOCKER_SFX.paint);
                break;
            case POWER.police:
                SoundHandler.Instance.PlayBlockerSFX((int)SoundHandler.BLOCKER_SFX.police);
                break;
        }
    }

    public void Init()
    {
        windows = WindowManager.Instance.windows;
        playerState = STATE.active;
        // The start is always window 37, with the player 0.4 below the window's centre.
        origin = windows[37].transform.position;
        origin.y -= 0.4f;
        floorCount = 0;
        floorThreshold = 0;
        floor.text = "0 flr.";
        gameObject.SetActive(true);
        myTransform.position = origin;
        animator.enabled = true;
        animator.Play("player_idle");
    }

    /// <summary>
    /// The collided object and contact point are stored in fields first, because enterFallState
    /// reads them across its waits.
    /// </summary>
    public void initFallState(string p_type, GameObject p_object, Vector3 p_pos)
    {
        collidedObject = p_object;
        contactPointPosition = p_pos;
        StartCoroutine("enterFallState", p_type);
    }

    /// <summary>
    /// The isHit check makes a second collision during the sequence do nothing. The game is put in
    /// wait, the animator is stopped so hit sprites can be set directly, queued moves are dropped
    /// and any power is ended before a branch is chosen.
    /// </summary>
    public IEnumerator enterFallState(string p_type)
    {
        if (!isHit)
        {
            SoundHandler.Instance.StopAllSFX();
            float _delayAnim = 0.5f;
            isHit = true;
            EnvObject _eObj = null;
            Resident _rObj = null;
            PantyManager.Instance.resetLight();
            GameController.Instance.state = GameController.STATE.wait;
            animator.Stop();
            animator.enabled = false;
            playerControls.clearMoves();
            deactivatePower();

            if (p_type == "resident")
            {
                if (collidedObject != null)
                {
                    _rObj = collidedObject.GetComponent<Resident>();
                    _rObj.StopActions();
                    int _residentIndex = (int)_rObj.type;
                    // The granny uses a shorter delay before the end sequence.
                    if (_residentIndex == (int)Resident.TYPE.granny)
                    {
                        _delayAnim = 0.25f;
                    }
                    MenuController.Instance.p_cooldown = false;
                    // The end sequence is started before the hit plays out, so it runs alongside
                    // the remaining steps of this coroutine.
                    StartCoroutine(GameController.Instance.initEnd(true, p_type, _residentIndex, _delayAnim));
                    // After 0.2 s the resident plays its hit and sound; 0.5 s later the player
                    // takes the matching hit sprite and drops 1 unit.
                    yield return new WaitForSeconds(0.2f);
                    StartCoroutine(_rObj.hit());
                    SoundHandler.Instance.PlayResidentSFX(_residentIndex);
                    yield return new WaitForSeconds(0.5f);
                    changeSpriteOnHit(hitSpriteList, _residentIndex);
                    myTransform.position = new Vector3(myTransform.position.x, myTransform.position.y - 1f, myTransform.position.z);
                    collidedObject = null;
                }
            }
            else if (collidedObject != null)
            {
                MenuController.Instance.p_cooldown = false;
                _eObj = collidedObject.GetComponent<EnvObject>();
                int _objectIndex = (int)_eObj.getType;
                // Objects always use a 0.5 s delay, whatever their type.
                StartCoroutine(GameController.Instance.initEnd(true, p_type, _objectIndex, 0.5f));

                if (_eObj.getType == EnvObject.TYPE.pigeon_poop)
                {
                    yield return new WaitForSeconds(0.3f);
                    // Pigeon poop shows the hit sprite at index 2.
                    _objectIndex = 2;
                    if (isIdle())
                    {
                        // An idle player is moved to the contact height; one caught mid-jump goes
                        // 0.5 below it.
                        myTransform.position = new Vector3(myTransform.position.x, contactPointPosition.y, myTransform.position.z);
                    }
                    else if (isJumping)
                    {
                        myTransform.position = new Vector3(myTransform.position.x, contactPointPosition.y - 0.5f, myTransform.position.z);
                    }
                }
                else if (_eObj.getType == EnvObject.TYPE.cat)
                {
                    yield return new WaitForSeconds(0.3f);
                    if (isIdle())
                    {
                        myTransform.position = new Vector3(myTransform.position.x, myTransform.position.y - 0.3f, myTransform.position.z);
                    }
                    else if (isJumping)
                    {
                        // A cat caught mid-jump also pulls the player to 0.2 right of the contact
                        // point.
                        myTransform.position = new Vector3(contactPointPosition.x + 0.2f, myTransform.position.y - 0.5f, myTransform.position.z);
                    }
                }
                else if (_eObj.getType == EnvObject.TYPE.potato_bulb)
                {
                    yield return new WaitForSeconds(0.3f);
                    myTransform.position = new Vector3(myTransform.position.x, myTransform.position.y - 0.5f, myTransform.position.z);
                }
                else
                {
                    yield return new WaitForSeconds(0.3f);
                    myTransform.position = new Vector3(myTransform.position.x, myTransform.position.y - 0.5f, myTransform.position.z);
                }

                yield return new WaitForSeconds(0.3f);
                changeSpriteOnHit(objectHitSpriteList, _objectIndex);
                // WaitForSeconds uses scaled time, so 0.25 s at a time scale of 0.25 lasts about
                // one real second of slow motion before normal speed returns.
                Time.timeScale = 0.25f;
                yield return new WaitForSeconds(0.25f);
                Time.timeScale = 1f;
                collidedObject = null;
            }
        }
    }

    /// <summary>
    /// Starts a hop after delay if the player is free, idle and the game is active or in the
    /// tutorial; otherwise the direction goes to the move queue. The yield break after a started
    /// hop means only rejected moves are queued.
    /// </summary>
    public IEnumerator move(int direction, float delay)
    {
        yield return new WaitForSeconds(delay);

        if (!inAction && !isJumping && !isHit)
        {
            if (GameController.Instance.state == GameController.STATE.active || GameController.Instance.state == GameController.STATE.tutorial)
            {
                if (isIdle())
                {
                    isJumping = true;
                    jumpDirection = direction;

                    if (jumpDirection == (int)PlayerControls.DIRECTION.up)
                    {
                        timeTakenDuringLerp = 0.13f;
                        gameObject.GetComponent<Animator>().Play("player_jump");
                        SoundHandler.Instance.PlaySFX(SoundHandler.SFX.bogart_jump_up, 0.4f, true);
                    }
                    else if (jumpDirection == (int)PlayerControls.DIRECTION.down)
                    {
                        timeTakenDuringLerp = 0.13f;
                        gameObject.GetComponent<Animator>().Play("player_jump_down");
                        SoundHandler.Instance.PlaySFX(SoundHandler.SFX.bogart_jump_down, 0.4f, true);
                        // A down jump lowers the floor count at once and waits 0.2 s before the
                        // lerp starts; isJumping is already true, so no other move can begin
                        // during that wait.
                        updateFloor(-1);
                        yield return new WaitForSeconds(0.2f);
                    }
                    else
                    {
                        timeTakenDuringLerp = 0.13f;
                        gameObject.GetComponent<Animator>().Play("player_jump_side");
                        SoundHandler.Instance.PlaySFX(SoundHandler.SFX.bogart_jump_side, 0.4f, true);
                    }

                    // Setting inAction with lerpStartTime and origin is what makes LateUpdate
                    // start the lerp.
                    inAction = true;
                    windows = WindowManager.Instance.windows;
                    lerpStartTime = Time.time;
                    origin = myTransform.position;
                    // dest starts at the current position, so a blocked move lerps in place and
                    // just completes.
                    dest = myTransform.position;

                    switch (direction)
                    {
                        case (int)PlayerControls.DIRECTION.up:
                            // Up is allowed only when the window one row higher lies below the
                            // camera centre plus 70% of its height; otherwise the hop stays in
                            // place and the floor does not change.
                            if (windows[windowId + 4].transform.position.y < cam.position.y + CameraController.Instance.Height * 0.7f)
                            {
                                currentWindow = windows[windowId + 4].GetComponentInChildren<Window>();
                                dest.y = windows[windowId + 4].transform.position.y - 0.4f;
                                windowId += 4;
                                updateFloor(1);
                            }
                            break;
                        case (int)PlayerControls.DIRECTION.down:
                            currentWindow = windows[windowId - 4].GetComponentInChildren<Window>();
                            dest.y = windows[windowId - 4].transform.position.y - 0.4f;
                            windowId -= 4;
                            break;
                        case (int)PlayerControls.DIRECTION.left:
                            // col stays within 0 to 3, the four columns of a row; side hops take
                            // 0.18 s instead of 0.13 s.
                            if (col > 0)
                            {
                                timeTakenDuringLerp = 0.18f;
                                currentWindow = windows[windowId - 1].GetComponentInChildren<Window>();
                                dest.x = windows[windowId - 1].transform.position.x;
                                windowId--;
                                col--;
                            }
                            break;
                        case (int)PlayerControls.DIRECTION.right:
                            if (col < 3)
                            {
                                timeTakenDuringLerp = 0.18f;
                                currentWindow = windows[windowId + 1].GetComponentInChildren<Window>();
                                dest.x = windows[windowId + 1].transform.position.x;
                                windowId++;
                                col++;
                            }
                            break;
                    }

                    GameController.Instance.checkIfMoving();
                    yield break;
                }
            }
        }

        // The queue is capped at two moves: with 0 or 1 queued the direction is added, with 2 it
        // is dropped.
        if (playerControls.moveCount < 2)
        {
            playerControls.enqueueMove((PlayerControls.DIRECTION)direction);
        }
    }

    /// <summary>
    /// Adds value to the floor count. The label and the menu counter change only while the count is
    /// above zero, so at zero or below they keep their last value.
    /// </summary>
    public void updateFloor(int value)
    {
        floorCount += value;
        if (floorCount > 0)
        {
            floor.text = floorCount.ToString() + " flr.";
            MenuController.Instance.incrementPlayerFloor(value);
        }
        // Every floor that is a multiple of 50 awards 100 points once. floorThreshold stops the
        // same floor, or a lower one, from paying out again. At floor 0 the threshold is also 0,
        // so no award is given.
        if (floorCount % 50 == 0 && floorCount > floorThreshold)
        {
            floorThreshold = floorCount;
            MenuController.Instance.showScorePopup();
            GameController.Instance.incrementScore(100);
        }
    }

    /// <summary>
    /// Shifts windowId down one row of four without moving the player or changing col.
    /// </summary>
    public void decrementId()
    {
        windowId -= 4;
    }

    /// <summary>
    /// Returns the player to the start window and column, clears the movement and hit flags and
    /// queued moves, hides the object in the hidden state and stops all its coroutines.
    /// </summary>
    public void resetPlayer()
    {
        windowId = 37;
        col = 1;
        floorCount = 0;
        floorThreshold = 0;
        floor.text = "0 flr.";
        isJumping = false;
        isLanding = false;
        inAction = false;
        isFalling = false;
        isTape = false;
        isHit = false;
        isBoost = false;
        animator.enabled = false;
        gameObject.transform.position = Vector3.zero;
        player.transform.position = Vector3.zero;
        fx_fly.SetActive(false);
        gameObject.SetActive(false);
        playerState = STATE.hidden;
        currentPower = POWER.none;
        powerReady = true;
        animator.enabled = true;
        animator.Play("player_idle");
        object_animator.enabled = true;
        object_animator.Play("player_object_idle");
        playerControls.clearMoves();
        StopAllCoroutines();
    }

    /// <summary>
    /// Picks 20 after an up jump and 16 for any other direction.
    /// </summary>
    public void setDistanceOffset()
    {
        if (jumpDirection == (int)PlayerControls.DIRECTION.up)
        {
            windowsToSubtract = 20;
        }
        else
        {
            windowsToSubtract = 16;
        }
    }

    public void startParachute()
    {
        // Started by name, so it can be stopped by name or by StopAllCoroutines in resetPlayer.
        StartCoroutine("goParachute");
    }

    /// <summary>
    /// The player pops up 2.13 units, then glides for 2.9 s to the window 16 indices lower, which
    /// is four rows, and the floor count drops by 4 to match: windowId 57 and floor 10 become 41
    /// and 6. The label is set directly, bypassing updateFloor's menu and score updates.
    /// </summary>
    public IEnumerator goParachute()
    {
        playerState = STATE.parachute;
        isHit = false;
        isFalling = false;
        animator.enabled = true;
        myTransform.position = new Vector3(myTransform.position.x, myTransform.position.y + 2.13f, myTransform.position.z);
        windows = WindowManager.Instance.windows;
        windowId -= 16;
        floorCount -= 4;
        floor.text = floorCount.ToString() + " flr.";
        isParachute = true;
        lerpStartTime = Time.time;
        origin = transform.position;
        dest = transform.position;
        dest.x = windows[windowId].transform.position.x;
        dest.y = windows[windowId].transform.position.y - 0.3f;
        inAction = true;
        isJumping = true;
        timeTakenDuringLerp = 2.9f;
        powerupAnimator.Play("powerup_inactive");
        animator.Play("player_granPanty_open");
        yield return new WaitForSeconds(0.5f);
        animator.Play("player_granPanty_idle");
    }

    /// <summary>
    /// Lines up with the current window's x and rises 51.5 units over 2.2 s. windowId moves 48
    /// ahead, twelve rows, so the landing in LerpToTarget snaps to that window's height.
    /// </summary>
    public void goBoost()
    {
        windows = WindowManager.Instance.windows;
        lerpStartTime = Time.time;
        origin = new Vector3(myTransform.position.x, myTransform.position.y, myTransform.position.z);
        dest = new Vector3(windows[windowId].transform.position.x, myTransform.position.y, myTransform.position.z);
        dest.y = myTransform.position.y + 51.5f;
        inAction = true;
        isBoost = true;
        windowId += 48;
        timeTakenDuringLerp = 2.2f;
        playerControls.clearMoves();
    }

    /// <summary>
    /// A null powerupData leaves no reserved power and shows the default headgear sprite; otherwise
    /// both lookup lists are indexed to pick the reserved base power and power.
    /// </summary>
    public void setPower(PowerupData powerupData)
    {
        currentPowerupData = powerupData;
        if (powerupData != null)
        {
            basePower = basePowerList[powerupData.basePowerIndex];
            reservedPower = powerList[powerupData.index];
            changeHeadgear(HEADGEAR_STATE.ready);
            headgearContainer.SetActive(true);
        }
        else
        {
            reservedPower = POWER.none;
            changeHeadgear(HEADGEAR_STATE.ready);
            headgearContainer.SetActive(true);
        }
        object_animator.enabled = true;
        object_animator.Play("player_object_idle");
    }

    public void activatePowerup()
    {
        // Only fires when ready, during active play and with a power reserved.
        if (!powerReady || GameController.Instance.state != GameController.STATE.active || reservedPower == POWER.none)
        {
            return;
        }

        SoundHandler.Instance.PlaySFX(SoundHandler.SFX.button_confirm, 1f, true);
        currentPower = reservedPower;
        currentBasePower = basePower;
        changeHeadgear(HEADGEAR_STATE.active);
        MenuController.Instance.togglePowerup(false);

        if (basePower == BASE_POWER.fly)
        {
            animator.Play("player_fly");
            fx_fly.SetActive(true);
            GameController.Instance.startBoost();
        }
        else if (basePower == BASE_POWER.doubler)
        {
            // Doubler, blocker and magnet all end after the powerup's duration; fly ends when the
            // boost lerp lands.
            StartCoroutine(GameController.Instance.startPantyDouble(currentPowerupData.duration));
        }
        else if (basePower == BASE_POWER.blocker)
        {
            StartCoroutine(startTimedPower(currentPowerupData.duration));
        }
        else if (basePower == BASE_POWER.shield)
        {
            SoundHandler.Instance.PlaySFX(SoundHandler.SFX.shield_on, 1f, false);
            // Started by name so that deactivatePower can stop it early when the shield is used
            // up.
            StartCoroutine("startTimedPower", currentPowerupData.duration);
            object_animator.Play("player_object_idle");
            // The clip name is built from the enum name, for example player_penguin_shieldUp.
            object_animator.Play("player_" + reservedPower.ToString() + "_shieldUp");
        }
        else if (basePower == BASE_POWER.magnet)
        {
            StartCoroutine(startTimedPower(currentPowerupData.duration));
            isMagnet = true;
        }

        PantyManager.Instance.increasePantyAnalytics(PantyManager.PANTY_ANALYTICS.Use, true);
        AnalyticsHandler.Instance.LogEvent("POP_Item", "Panty Headgear", currentPowerupData.name);
        playPantySFX();
    }

    /// <summary>
    /// Returns true when the active power absorbs the collision, so the caller can skip the hit. A
    /// blocker only stops residents and stays active until its timer ends; a shield stops
    /// residents, falling objects and objects, and is used up on the first one.
    /// </summary>
    public bool checkPower(string collidedObj, GameObject gObj)
    {
        switch (collidedObj)
        {
            case "resident":
                if (currentBasePower == BASE_POWER.blocker)
                {
                    playBlockerSFX();
                    MiscManager.Instance.generateObject(myTransform.position, MiscObject.TYPE.tape_indicator, reservedPower);
                    // currentWindow is the window the last move targeted.
                    currentWindow.idle();
                    currentWindow.stopWindowOpen();
                    // The window cannot spawn again for 3.8 s.
                    StartCoroutine(currentWindow.disableSpawn(3.8f));
                    return true;
                }
                if (currentBasePower == BASE_POWER.shield)
                {
                    SoundHandler.Instance.PlaySFX(SoundHandler.SFX.shield_hit, 1f, false);
                    currentWindow.idle();
                    currentWindow.stopWindowOpen();
                    deactivatePower();
                    return true;
                }
                break;
            case "fallingObj":
                if (currentBasePower == BASE_POWER.shield)
                {
                    SoundHandler.Instance.PlaySFX(SoundHandler.SFX.shield_hit, 1f, false);
                    gObj.GetComponent<EnvObject>().reset();
                    deactivatePower();
                    return true;
                }
                break;
            case "object":
                if (currentBasePower == BASE_POWER.shield)
                {
                    SoundHandler.Instance.PlaySFX(SoundHandler.SFX.shield_hit, 1f, false);
                    gObj.GetComponent<EnvObject>().reset();
                    deactivatePower();
                    return true;
                }
                break;
        }
        return false;
    }

    /// <summary>
    /// Works whether or not a power is active: an active one is cleared, its headgear turns
    /// inactive and the cooldown is toggled. Otherwise only the powerup button animation returns to
    /// idle. Sounds, music volume and effects are reset in both cases.
    /// </summary>
    public void deactivatePower()
    {
        if (currentPower != POWER.none)
        {
            if (basePower == BASE_POWER.shield)
            {
                StopCoroutine("startTimedPower");
                object_animator.Play("player_" + reservedPower.ToString() + "_shieldDown");
            }
            currentBasePower = BASE_POWER.none;
            currentPower = POWER.none;
            isMagnet = false;
            changeHeadgear(HEADGEAR_STATE.inactive);
            MenuController.Instance.toggleCooldown();
        }
        else
        {
            powerupAnimator.Play("powerup_idle");
        }
        stopPantySFX();
        SoundHandler.Instance.ChangeBGMVolume(1f);
        GameController.Instance.playEffects("idle");
    }

    public bool isIdle()
    {
        // Checks only layer 0 of the animator.
        return animator.GetCurrentAnimatorStateInfo(0).IsName("player_idle");
    }

    /// <summary>
    /// The animator is disabled first so it cannot overwrite the sprite set by hand.
    /// </summary>
    public void changeSpriteOnHit(List<Sprite> p_hitList, int p_index)
    {
        animator.enabled = false;
        headgearContainer.SetActive(false);
        player.GetComponent<SpriteRenderer>().sprite = p_hitList[p_index];
    }

    /// <summary>
    /// Shows the headgear for state and sets powerReady to match. It stays false after a use until
    /// setPower or resetPlayer sets it back to true. With no reserved power, the default ready
    /// sprite at index 0 is shown instead.
    /// </summary>
    public void changeHeadgear(HEADGEAR_STATE state)
    {
        headgearContainer.SetActive(true);
        if (reservedPower != POWER.none)
        {
            Sprite sprite;
            switch (state)
            {
                case HEADGEAR_STATE.inactive:
                    powerReady = false;
                    headgear_animator.Play("headgear_idle");
                    headgear_animator.enabled = false;
                    sprite = inactiveHeadgearSpriteList[currentPowerupData.index];
                    powerupAnimator.Play("powerup_inactive");
                    break;
                case HEADGEAR_STATE.ready:
                    powerReady = true;
                    headgear_animator.enabled = false;
                    // Offset by one because entry 0 of the ready list is the no-power sprite.
                    sprite = readyHeadgearSpriteList[currentPowerupData.index + 1];
                    powerupAnimator.Play("powerup_ready");
                    break;
                case HEADGEAR_STATE.active:
                    powerReady = false;
                    sprite = activeHeadgearSpriteList[currentPowerupData.index];
                    headgear_animator.enabled = true;
                    headgear_animator.Play("headgear_" + currentPowerupData.id + "_active");
                    powerupAnimator.Play("powerup_use");
                    break;
                default:
                    sprite = null;
                    break;
            }

            if (sprite != null)
            {
                headgearSprite.sprite = sprite;
            }
            else
            {
                // A missing sprite hides the headgear rather than showing a blank.
                headgearContainer.SetActive(false);
            }
        }
        else
        {
            headgear_animator.enabled = false;
            Sprite defaultSprite = readyHeadgearSpriteList[0];
            if (defaultSprite != null)
            {
                headgearSprite.sprite = defaultSprite;
            }
            else
            {
                headgearContainer.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns the raw entry, so index 0 is the no-power sprite and a powerup's sprite is at its
    /// PowerupData.index plus one.
    /// </summary>
    public Sprite getPantyReadySprite(int p_index)
    {
        return readyHeadgearSpriteList[p_index];
    }

    /// <summary>
    /// Values match positions in basePowerList and are offset by one to pick the looped background
    /// sound.
    /// </summary>
    public enum BASE_POWER
    {
        none = 0,
        fly = 1,
        shield = 2,
        blocker = 3,
        magnet = 4,
        doubler = 5,
    }

    public enum HEADGEAR_STATE
    {
        inactive = 0,
        ready = 1,
        active = 2,
    }

    /// <summary>
    /// Each value is one above its position in powerList and one above its looped sound index.
    /// </summary>
    public enum POWER
    {
        none = 0,
        angel = 1,
        rubber_ducky = 2,
        penguin = 3,
        galaxy = 4,
        piggy = 5,
        origami = 6,
        sakura = 7,
        paint = 8,
        robot = 9,
        pirate = 10,
        butterfly = 11,
        polka = 12,
        police = 13,
        alien = 14,
        sheriff = 15,
    }

    /// <summary>
    /// collided stops LerpToTarget; Init sets active, resetPlayer sets hidden and goParachute sets
    /// parachute.
    /// </summary>
    public enum STATE
    {
        hidden = 0,
        active = 1,
        collided = 2,
        falling = 3,
        parachute = 4,
    }
}
