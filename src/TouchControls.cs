/*
 * Turns single-finger horizontal drags on the menu into a stepped carousel. While the finger
 * drags, the building container, the UI canvas and the character move with it. On release, the
 * accumulated drag decides whether to step one stop left or right or to snap back to the current
 * stop. Snap sets up a timed interpolation that LerpToTarget advances from LateUpdate, after the
 * touch is handled. Stop 0 is the poster with the menu UI hidden, and stop n above 0 maps to
 * building n-1. Update shows a tutorial pointer after 10 seconds of menu time without a touch.
 */
using UnityEngine;
using UnityEngine.UI;

public class TouchControls : MonoBehaviour
{
    public static TouchControls Instance;

    [SerializeField] private GameObject buildingContainer;
    [SerializeField] private Transform uiCanvas;
    [SerializeField] private GameObject bogart;
    /// <summary>
    /// These are the container x positions for each stop. Snap can reach indices 0 to 3, so the
    /// list needs four entries.
    /// </summary>
    [SerializeField] private float[] targetPosList;
    [SerializeField] private Animator bogartAnimator;
    [SerializeField] private GameObject tutorialPointer;

    public float drag
    {
        get
        {
            return dragValue;
        }
    }
    public int target
    {
        get
        {
            return targetIndex;
        }
    }
    public bool lerping
    {
        get
        {
            return isLerping;
        }
    }

    private Vector3 touchStartPos;
    private Vector3 touchCurrentPos;
    private Vector3 origin;
    private Vector3 dest;
    private Vector3 originBogart;
    private Vector3 destBogart;
    private Vector3 originBackground;
    private Vector3 destBackground;
    private int targetIndex;
    private int previousIndex;
    /// <summary>
    /// Snap sets this to 0 when it steps right and 1 when it steps left; a finished snap sets it to
    /// 2.
    /// </summary>
    private int snapDirection;
    /// <summary>
    /// Each pixel of horizontal finger movement adds 0.08; a positive value means the finger moved
    /// right.
    /// </summary>
    private float dragValue;
    private const float DRAG_SPEED = 0.02f;
    private const float SLOW_DRAG_SPEED = 0.005f;
    private float dragSpeed = 0.04f;
    private float slowDragSpeed = 0.01f;
    private float dragTreshold = 30.0f;
    /// <summary>
    /// A swipe needs an absolute dragValue above this; at 0.08 per pixel that is 50 pixels of net
    /// movement.
    /// </summary>
    private float dragTresholdMobile = 4f;
    private float currentTimeDiff;
    private float lerpStartTime;
    private float lerpBldgStartTime;
    private float bogartMenuOffset;

    private float timeTakenDuringLerpBldg = 0.2f;
    private float timeTakenDuringLerp = 0.2f;
    private float tutorialTimer;

    private bool tutorialActive;
    private bool isSnapping;
    private bool pointerDown;
    private bool isLerping;

    private Vector3 distance;
    private Vector3 slowDistance;
    private Vector2 deltaPos;

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        distance = Vector3.zero;
        slowDistance = Vector3.zero;
        buildingContainer.transform.position = Vector3.zero;
        tutorialTimer = 0;
        // Lowers the character by a fraction of the camera height. A height of 18 lowers it by 0.6
        // units and a height of 30 by 2 units. The result is also the height it returns to on
        // every snap.
        if (CameraController.Instance.Height <= 20f)
        {
            bogartMenuOffset =  bogart.transform.position.y - (CameraController.Instance.Height / 30);
        }
        else
        {
            bogartMenuOffset = bogart.transform.position.y - (CameraController.Instance.Height / 15);
        }
        bogart.transform.position = new Vector3(bogart.transform.position.x, bogartMenuOffset, bogart.transform.position.z);
    }

    void LateUpdate()
    {
        if (GameController.Instance.state == GameController.STATE.menu
            && Input.touchCount > 0)
        {
            // Only the first touch is read. An open popup or subpopup cancels the gesture in every
            // phase and returns before LerpToTarget, so a release over a popup never steps.
            Touch touch = Input.GetTouch(0);
            TouchPhase phase = touch.phase;
            if (phase == TouchPhase.Began)
            {
                
                if (PopupManager.Instance.popupOpen || PopupManager.Instance.subpopupOpen)
                {
                    dragValue = 0.0f;
                    dragSpeed = DRAG_SPEED;
                    pointerDown = false;
                    return;
                }
                tutorialTimer = 0;
                pointerDown = true;
                isSnapping = false;
                deltaPos = Vector2.zero;
                distance = Vector3.zero;
                // A new touch interrupts a running snap by clearing isSnapping. isLerping stays
                // true, so determineWalk later re-snaps over 0.9 seconds.
                if (isLerping)
                {
                    SoundHandler.Instance.StopAllSFX();
                    bogartAnimator.Play("bogart_front_idle");
                }
            }
            else if (phase == TouchPhase.Moved)
            {
                if (PopupManager.Instance.popupOpen || PopupManager.Instance.subpopupOpen)
                {
                    dragValue = 0.0f;
                    dragSpeed = DRAG_SPEED;
                    pointerDown = false;
                    return;
                }
            
                deltaPos = Vector2.zero;
                distance = Vector3.zero;
                tutorialTimer = 0;
                deltaPos = touch.deltaPosition;
                // Example: moving 10 pixels right adds 0.8 to dragValue and, at DRAG_SPEED, moves
                // the container, canvas and character 0.2 units right.
                dragValue += deltaPos.x * 0.08f;
                distance.x = deltaPos.x * dragSpeed;
                buildingContainer.transform.position += distance;
                uiCanvas.transform.position += distance;
                bogart.transform.position += distance;
                // Past the ends of the strip, further movement drops to a quarter of the normal
                // speed (0.005 against 0.02), which gives resistance until the snap on release.
                if (buildingContainer.transform.position.x < -52 || buildingContainer.transform.position.x >= 0.9f)
                {
                    dragSpeed = SLOW_DRAG_SPEED;
                }
                else
                {
                    dragSpeed = DRAG_SPEED;
                }

            }
            else if (phase == TouchPhase.Ended)
            {
                if (PopupManager.Instance.popupOpen || PopupManager.Instance.subpopupOpen)
                {
                    dragValue = 0.0f;
                    dragSpeed = DRAG_SPEED;
                    pointerDown = false;
                    return;
                }

                // dragValue is read here before it is cleared.
                determineWalk(dragValue, true);
                dragValue = 0;
                dragSpeed = DRAG_SPEED;
                pointerDown = false;
            }
       }
        LerpToTarget();
    }

    /// <summary>
    /// When 10 seconds pass, the count resets and the pointer appears. The pointer stays until a
    /// snap finishes, toggleTutorialPointer hides it or resetBeforeStart runs.
    /// </summary>
    void Update()
    {
        if (!tutorialActive && GameController.Instance.state == GameController.STATE.menu)
        {
            if (tutorialTimer < 10)
            {
                tutorialTimer += Time.deltaTime;
            }
            else
            {
                tutorialTimer = 0;
                tutorialActive = true;
                tutorialPointer.SetActive(true);
            }
        }
    }

    void CheckTouch(Vector3 pos)
    {
        Vector3 wp = Camera.main.ScreenToWorldPoint(pos);
        Vector2 localTouchPos = new Vector2(wp.x, wp.y);
        Collider2D col = Physics2D.OverlapPoint(localTouchPos);
        if (col)
        {
            col.transform.gameObject.GetComponent<Building>().SelectEnd();
        }
    }

    /// <summary>
    /// Buildings and canvas use one duration, the character another; the snap ends only when both
    /// reach 110% of their time, so Lerp's clamp holds whichever is done at the destination
    /// meanwhile.
    /// </summary>
    void LerpToTarget()
    {
        if (isSnapping)
        {
            float timeSinceLerpStarted = Time.time - lerpStartTime;
            float timeSinceBldgLerp = Time.time - lerpBldgStartTime;
            // Example: a step with 0.9 seconds for the character and 0.5 seconds for the buildings
            // ends once 0.99 seconds have passed, which is 1.1 × 0.9.
            float percentCompleteBldg = timeSinceBldgLerp / timeTakenDuringLerpBldg;
            isLerping = true;
            float percentCompleteBogart = timeSinceLerpStarted / timeTakenDuringLerp;
            buildingContainer.transform.position = Vector3.Lerp(origin, dest, percentCompleteBldg);
            // The canvas uses the container's endpoints, not its own position, so it stays aligned
            // with the container.
            uiCanvas.transform.position = Vector3.Lerp(origin, dest, percentCompleteBldg);
            bogart.transform.position = Vector3.Lerp(originBogart, destBogart, percentCompleteBogart);
            if (percentCompleteBogart >= 1.1f && percentCompleteBldg >= 1.1f)
            {
                snapDirection = 2;
                SoundHandler.Instance.StopAllSFX();
                bogartAnimator.Play("bogart_front_idle");
                isSnapping = false;
                previousIndex = targetIndex;
                isLerping = false;

                if(GameController.Instance.state == GameController.STATE.menu)
                {
                    if(tutorialActive)
                    {
                        tutorialTimer = 0;
                        tutorialActive = false;
                        tutorialPointer.SetActive(false);
                    }
                    // Ending on a building stop shows the menu UI and pulses building targetIndex
                    // - 1; stop 0 was handled when the snap began.
                    if (targetIndex > 0)
                    {
                        MenuController.Instance.ShowMenuUI();
                        BuildingManager.Instance.pulseBuildingAnim(targetIndex - 1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Direction 0 steps right, up to index 3, and direction 1 steps left, down to 0; any other
    /// value re-snaps to the current stop. Buildings take 0.5 seconds and the character takes
    /// timeTakenBogart, except when a step at an end is refused, where the character also takes 0.5
    /// seconds.
    /// </summary>
    public void Snap(int direction, float timeTakenBogart)
    {
        timeTakenDuringLerpBldg = 0.5f;
         timeTakenDuringLerp = timeTakenBogart;
        switch (direction)
        {
            case 0:
                if (targetIndex < 3)
                    {
                    snapDirection = 0;
                    SoundHandler.Instance.PlaySFX(SoundHandler.SFX.bogart_walk, 0.1f);
                    bogartAnimator.Play("bogart_walk_right");
                    targetIndex++;
                }
                else
                {
                    timeTakenDuringLerp = 0.5f;
                }
                break;
            case 1:
                if (targetIndex > 0)
                {
                    snapDirection = 1;
                    SoundHandler.Instance.PlaySFX(SoundHandler.SFX.bogart_walk, 0.1f);
                    bogartAnimator.Play("bogart_walk_left");
                    targetIndex--;
                }
                else
                {
                    timeTakenDuringLerp = 0.5f;
                }
                break;
            default:
                break;
        }
        if (targetIndex == 0)
        {
            MenuController.Instance.HideMenuUI();
            MenuController.Instance.togglePosterAnim(true);
        }
        // The value is -1 at stop 0.
        MenuController.Instance.buildIndex = targetIndex - 1;
        originBogart = bogart.transform.position;
        // The character always goes back to x -0.12 at its menu height, because it was dragged
        // along with the container.
        destBogart = new Vector3(-0.12f, bogartMenuOffset, 0);
        origin = buildingContainer.transform.position;
        dest = new Vector3(targetPosList[targetIndex], 0, 0);
        lerpStartTime = Time.time;
        lerpBldgStartTime = Time.time;
        // isSnapping makes LerpToTarget start on its next call; after a touch release that is in
        // the same LateUpdate.
        isSnapping = true;
    }

    private void toggleBuilding()
    {
        switch(targetIndex)
        {
            case 0:
                MenuController.Instance.toggleBuilding(2, false);
                break;
            case 1:
                MenuController.Instance.toggleBuilding(0, true);
                MenuController.Instance.toggleBuilding(2, true);
                break;
            case 2:
                MenuController.Instance.toggleBuilding(0, false);
                break;
            default:
                break;
        }
    }
    
    /// <summary>
    /// Clears the drag and tutorial state. With p_willSnap true it re-snaps to the current stop
    /// over 0.5 seconds without changing the index.
    /// </summary>
    public void resetBeforeStart(bool p_willSnap)
    {
        pointerDown = false;
        dragValue = 0.0f;
        dragSpeed = DRAG_SPEED;
        tutorialActive = false;
        tutorialPointer.SetActive(false);
        tutorialTimer = 0;
        if(p_willSnap)
        {
            Snap(2, 0.5f);
        }
    }

    public void onPointerUp()
    {
        pointerDown = false;
        dragValue = 0.0f;
        dragSpeed = DRAG_SPEED;
    }

    public void toggleTutorialPointer(bool p_active)
    {
        tutorialTimer = 0;
        tutorialActive = p_active;
        tutorialPointer.SetActive(p_active);
    }

    /// <summary>
    /// A drag beyond the threshold steps one stop: a positive drag steps left and a negative drag
    /// steps right. Smaller drags re-snap in place, taking 0.9 seconds after an interrupted snap
    /// and 0.2 seconds otherwise. Example: -6 gives Snap(0, 0.9f).
    /// </summary>
    public void determineWalk(float p_drag, bool p_soundEnabled)
    {
        if (Mathf.Abs(p_drag) > dragTresholdMobile)
        {
            if (p_drag > 0)
            {
                Snap(1, 0.9f);
            }
            else
            {
                Snap(0, 0.9f);
            }
        }
        else
        {
            if(isLerping)
            {
                Snap(2, 0.9f);
            }
            else
            {
                Snap(2, 0.2f);
            }
        }

        // An in-place re-snap does not change snapDirection, so after an interrupted step this
        // replays that step's walk.
        if (snapDirection == 0)
        {
            bogartAnimator.Play("bogart_walk_right");
        }
        else if (snapDirection == 1)
        {
            bogartAnimator.Play("bogart_walk_left");
        }

        if (snapDirection != 2)
        {
            if (p_soundEnabled)
            {
                SoundHandler.Instance.PlaySFX(SoundHandler.SFX.bogart_walk, 0.1f);
            }
        }
    }
}
