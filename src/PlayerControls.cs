/*
 * Turns single-finger touches into grid moves for the Player on the same object, but only in the
 * active and tutorial states. A touch that starts over UI, or while a popup is open, is dropped.
 * Otherwise its drag is measured from the start point and, once long enough, becomes up, down,
 * left or right; a release with no such drag counts as up. The move starts at once when the player
 * is idle with nothing queued, or else waits in a short queue that jump() also fills and
 * dequeueMove() reads. A queued move expires shortly after the finger lifts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;

public class PlayerControls : MonoBehaviour {
	private Vector2 touchStartPos;
	private Vector2 touchCurrentPos;
	/// <summary>
	/// Drag from touchStartPos to the current touch in screen pixels, normalized in place once it
	/// is long enough to classify.
	/// </summary>
	private Vector3 currentSwipe;

	private Vector3 deltaPos;
	private float dragSpeed = .02f;
	private float dragValue;
	private float dragTime;
	private float dragTreshold = 10f;
	/// <summary>
	/// Drag length in pixels a touch must reach to count as a swipe; shorter touches end as a tap
	/// on release.
	/// </summary>
	private float minSwipeLength = 50f;
	
	/// <summary>
	/// Values are cast to int for player.move, so up is 0, down 1, left 2 and right 3.
	/// </summary>
	public enum DIRECTION {
		up, down, left, right, none
	};
	/// <summary>
	/// Seconds a queued move survives while no finger is down; reset to the same value whenever a
	/// swipe or tap is handled.
	/// </summary>
	private float moveQueueTimer = .018f;

	/// <summary>
	/// Pending moves; Update keeps at most one entry, while jump() allows a second.
	/// </summary>
	private Queue<DIRECTION> moveQueueList;
	private DIRECTION moveDirection;
	/// <summary>
	/// True from a clean touch start until that touch yields a move, so each touch gives at most
	/// one move; jump() also consumes it.
	/// </summary>
	private bool swipeEnabled = true;
	private int touchCount;
	private bool pointerDown;

	private Player player;

	void Start () {
		player = gameObject.GetComponent<Player> ();

		moveQueueList = new Queue<DIRECTION>();
		touchCount = 0;
	}
	
	void Update () {
		// Detect swipe
			if(GameController.Instance.state == GameController.STATE.active || GameController.Instance.state == GameController.STATE.tutorial) {
			
			if(Input.touchCount > 0) {
				Touch touch = Input.GetTouch(0);
				
				int id = touch.fingerId;

				if(touch.phase == TouchPhase.Began){
					// A touch starting on a UI element is dropped so button presses don't also
					// move the player.
					if(UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(id)){
						pointerDown = false;
						swipeEnabled = false;
						moveDirection = DIRECTION.none;
					return;
					} else if(PopupManager.Instance.popupOpen || PopupManager.Instance.subpopupOpen){
						pointerDown = false;
						swipeEnabled = false;
						moveDirection = DIRECTION.none;
						return;
					} else {
						pointerDown = true;
						swipeEnabled = true;
						
						touchStartPos = new Vector2(touch.position.x, touch.position.y);
						currentSwipe = Vector3.zero;
						
						
						moveDirection = DIRECTION.none;
					}
				} else if(touch.phase == TouchPhase.Ended) {
					if(UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(id)){	
						pointerDown = false;
						swipeEnabled = false;
						moveDirection = DIRECTION.none;
					return;
					} else if(PopupManager.Instance.popupOpen || PopupManager.Instance.subpopupOpen){
						pointerDown = false;
						swipeEnabled = false;
						moveDirection = DIRECTION.none;
						return;
					} else {
						// swipeEnabled still true here means no drag reached minSwipeLength during
						// this touch, so the release is a tap and moves up.
						if(swipeEnabled) {
							moveQueueTimer = .018f;

							moveDirection = DIRECTION.up;
							if(player.isIdle()) {
								if(moveQueueList.Count <= 0) {
									StartCoroutine(player.move((int)moveDirection, 0f));
								} else if(moveQueueList.Count < 1) {
									enqueueMove(moveDirection);
								}
							} else {
								if(moveQueueList.Count < 1) {
									enqueueMove(moveDirection);
								}
							}
						}
						
						pointerDown = false;
						swipeEnabled = false;
						moveDirection = DIRECTION.none;
					}
				}

				// Also runs on the Began frame, so the drag check starts on the very first frame
				// of the touch.
				if(pointerDown){					
					if(UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(id)){	
						swipeEnabled = false;
						moveDirection = DIRECTION.none;
					return;
					} else if(PopupManager.Instance.popupOpen || PopupManager.Instance.subpopupOpen){
						swipeEnabled = false;
						moveDirection = DIRECTION.none;
						return;
					} else {
						if(swipeEnabled) {
							touchCurrentPos = new Vector2(touch.position.x, touch.position.y);
							currentSwipe = new Vector3(touchCurrentPos.x - touchStartPos.x, touchCurrentPos.y - touchStartPos.y);
							
							// Example: start (100, 100), now (130, 180) gives a drag of (30, 80)
							// with length about 85.4, past 50; normalized it is about (0.35,
							// 0.94), so |x| < 0.5 and y > 0 make it an up swipe.
							if(currentSwipe.magnitude >= minSwipeLength) {
								moveQueueTimer = .018f;

								currentSwipe.Normalize();
				
								swipeEnabled = false;
								// A unit vector can't have both |x| and |y| below 0.5, so at most
								// one test below matches; a diagonal such as (0.71, 0.71) matches
								// none and stays none. Sideways moves are refused at edge columns
								// 0 and 3.
								moveDirection = DIRECTION.none;
								// Up swipe
								if(currentSwipe.y > 0 && currentSwipe.x > -.5f && currentSwipe.x < .5f) {
									moveDirection = DIRECTION.up;
								}
								// Down swipe
								if(currentSwipe.y < 0 && currentSwipe.x > -.5f && currentSwipe.x < .5f) {
									moveDirection = DIRECTION.down;
								}
								// Left swipe
								if(currentSwipe.x < 0 && currentSwipe.y > -.5f && currentSwipe.y < .5f && player.column > 0) {
									moveDirection = DIRECTION.left;
								}
								// Right swipe
								if(currentSwipe.x > 0 && currentSwipe.y > -.5f && currentSwipe.y < .5f && player.column < 3) {
									moveDirection = DIRECTION.right;
								}
				
								if(player.isIdle()) {
									if(moveQueueList.Count <= 0) {
										// Direction none falls to the default case, so nothing
										// starts.
										switch(moveDirection) {
											case DIRECTION.left:			
												StartCoroutine(player.move((int)DIRECTION.left, 0f));
												break;
											case DIRECTION.right:
												StartCoroutine(player.move((int)DIRECTION.right, 0f));
												break;
											case DIRECTION.up:
												StartCoroutine(player.move((int)DIRECTION.up, 0f));
												break;
											case DIRECTION.down:
												StartCoroutine(player.move((int)DIRECTION.down, 0f));
												break;
											default:
												break;
										}
									}else if(moveQueueList.Count < 1 && moveDirection != DIRECTION.none) {
										enqueueMove(moveDirection);
									}
								} else {
									if(moveQueueList.Count < 1 && moveDirection != DIRECTION.none) {
										enqueueMove(moveDirection);
									}
								}
							}
						}
					}
				}
			} else {
				// Returning here skips the queue timer, so with no touch at all a queued move is
				// kept.
				pointerDown = false;
				swipeEnabled = false;
				moveDirection = DIRECTION.none;
				return;
			}
			// While no finger is down the timer counts down from 0.018 s, about two frames at 60
			// fps, and then clearMoves discards any queued move.
			if(!pointerDown) {
				moveQueueTimer -= Time.deltaTime;
				if(moveQueueTimer <= 0){
					moveQueueTimer = .018f;
					if(moveQueueList.Count > 0) {
						clearMoves();
					}
				}
			}
		}
	}

	public void enqueueMove(DIRECTION direction) {
		moveQueueList.Enqueue(direction);
	}
	
	/// <summary>
	/// Returns none instead of throwing when the queue is empty.
	/// </summary>
	public DIRECTION dequeueMove() {
		if(moveQueueList.Count > 0) {
			return moveQueueList.Dequeue();
		} else {
			return DIRECTION.none;
		}
	}
	
	/// <summary>
	/// Also ends the current touch's swipe, so a touch in progress can't add another move after the
	/// queue is emptied.
	/// </summary>
	public void clearMoves() {
		moveQueueList.Clear();
		swipeEnabled = false;
		moveDirection = DIRECTION.none;
		
	}

	public int moveCount {
		get { return moveQueueList.Count; }
	}
	
	/// <summary>
	/// Acts only in the active state while the player isn't jumping, and only if the current touch
	/// hasn't produced a move yet; it then consumes that touch so its release won't add a second up
	/// move.
	/// </summary>
	public void jump(){
		if(GameController.Instance.state == GameController.STATE.active && !player.jumping){
			if(swipeEnabled) {
			
			moveDirection = DIRECTION.up;
				
			if(player.isIdle()) {
				if(moveQueueList.Count == 0) {
					StartCoroutine(player.move((int)moveDirection, 0f));
				}
			} else {
				// Unlike the swipe path, up to two moves may wait here.
				if(moveQueueList.Count < 2 && moveDirection != DIRECTION.none) {
					enqueueMove(moveDirection);
				}
			}
		}
		swipeEnabled = false;
		moveDirection = DIRECTION.none;
			
		}
	}
	
}
