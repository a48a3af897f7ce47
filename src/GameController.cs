/*
 * Runs one play session from the menu through a run to game over and back, and acts as the state
 * machine that other scripts read through the static Instance and the state property. Camera moves
 * come in two kinds. Timed traversals are set up by cameraTraverse and finished in Update, which
 * then switches state. During play, LateUpdate makes the camera follow the target every frame. A
 * hit enters initEnd, which either offers a paid save (checkIfSave, then checkForParachute and
 * goParachute) or ends the run at once. Declining the save runs startFall and continueFall.
 * pauseGame records stateBeforePause so resumeGame can restore it. resetGame and restartGame add
 * the run's score to the session total.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour {

	/// <summary>
	/// Only active, boost, end and parachute let LateUpdate follow the target, and only wait or
	/// paused let StartImageFade and PrepareRestart proceed.
	/// </summary>
	public enum STATE: int {
		intro,
		menu,
		pregame,
		active,
		paused,
		pauseActions,
		credits,
		collections,
		bottom,
		end,
		wait,
		parachute,
		boost,
		falling,
		tutorial,
		inventory,
		screenshot,
		restart,
		exit
	};

	/// <summary>
	/// Assigned in Awake, so other scripts can reach it from their Start methods.
	/// </summary>
	public static GameController Instance;

	/// <summary>
	/// LateUpdate makes the camera chase target, and the mask follows target on x and y while
	/// keeping its own z.
	/// </summary>
	[SerializeField]
	private GameObject target, 
					   mask, 
					   player,
					   bogartMenu, 
					   bogartCollection;
	[SerializeField]
	private Text gameScore;
	[SerializeField]
	private Animator notification;
	[SerializeField]
	private GameObject notificationContainer;

	[SerializeField]
	private Text endScreenText;
	[SerializeField]
	private Image endScreenImage;

	[SerializeField]
	private GameObject backgroundContainer;

	[SerializeField]
	private List<GameObject> pantyCollectionList,
									pantyCounterList;

	[SerializeField]
	private List<Sprite> residentEndSpriteList;
	[SerializeField]
	private List<Sprite> objectEndSpriteList,
									tutorialSpriteList;
	
	[SerializeField]
	private Text saveMeCostText;

	[SerializeField]
	private Animator uiAnimator,
					 effectsAnimator;

	[SerializeField]
	private Button useGrannyButton;

	[SerializeField]
	private Text grannyQuantityText;

	[SerializeField]
	private Image uiHighlightImage;

	[SerializeField]
	private List<Color> highlightColorList;

	private Player m_playerScript;
	private PlayerControls m_playerControlsScript;

	/// <summary>
	/// isFirstPlay starts true so the first startGame plays the tutorial effect and ends its
	/// traversal in the tutorial state. It is cleared once that traversal completes.
	/// </summary>
	private bool isMoving,
				 isMovingFast,
				 isFirstPlay = true,
				 isSnap,
				 secondChance,
				 cameraChange,
				 cameraBack,
				 isDead,
				 isSpawning,
				 gameStarted,
				 GOD_MODE;

	/// <summary>
	/// lerpSpeed is a duration in seconds, not a rate, because Update divides elapsed time by it.
	/// offsetY places the camera 3 units below the target when a game starts.
	/// </summary>
	private float lerpStartTime,
				  timeSinceStarted,
				  percentageComplete,
				  offsetY = 3.0f,
				  lerpSpeed = 1.0f,
				  originOrthoSize;

	/// <summary>
	/// multiplier is 1 normally and 2 while startPantyDouble runs. saveMeCost doubles after every
	/// paid save and returns to 1 on each reset. PANTIES_PER_SESSION collects every finished run's
	/// score.
	/// </summary>
	private int multiplier,
				saveMeCost,
				GAME_SCORE,
				PANTIES_PER_GAME,
				PANTIES_PER_SESSION;

	/// <summary>
	/// Either "resident" or an object cause, with deathCauseIndex indexing the matching sprite list
	/// and TYPE enum. resumeGame reads null as no pending death and shows the game UI only then.
	/// </summary>
	private string deathCauseType;
	private int deathCauseIndex;

	private Vector3 originCamPos,
					tempCamPos,
					destCamPos;

	/// <summary>
	/// stateBeforePause is written by pauseGame, pauseMovement and goParachute, and read back by
	/// resumeGame.
	/// </summary>
	private STATE gameState,
				  stateBeforePause;

	private Sprite endSprite;

	private Camera cam;

	public int score {
		get { return GAME_SCORE; }
	}

	public bool canSpawn {
		set { isSpawning = value; }
		get { return isSpawning; }
	}

	public STATE state { 
		set { gameState = value; }
		get { return gameState; }
	}

	public int mult { 
		set { multiplier = value; }
		get { return multiplier; }
	}

	public bool moving { 
		get { return isMoving; }
	}

	public bool isGodMode {
		get { return GOD_MODE; }
	}

	public bool started {
		get { return gameStarted; }
	}

	/// <summary>
	/// Caps the frame rate and publishes the singleton before any Start runs.
	/// </summary>
	void Awake() {
		Application.targetFrameRate = 60;
		Instance = this;
	}
	
	/// <summary>
	/// Sets the per-session counters and the save cost to their starting values, caches the player
	/// components, and unloads the scene at build index 2.
	/// </summary>
	void Start () {
		cam = Camera.main;
		gameState = STATE.intro;

		isMoving = false;
		isSnap = false;
		multiplier = 1;
		GAME_SCORE = 0;
		PANTIES_PER_SESSION = 0;
		PANTIES_PER_GAME = 0;
		saveMeCost = 1;
		m_playerScript = player.GetComponent<Player>();
		m_playerControlsScript = player.GetComponent<PlayerControls>();

		SceneManager.UnloadScene(2);
	}

	/// <summary>
	/// Pushes the final points and building score to MenuController, then logs the session counts.
	/// Most event names get the build index appended, so build index 1 gives
	/// "COUNT_HighestFloor_B1".
	/// </summary>
	void OnApplicationQuit() {
		//set usual data for analytics
		MenuController.Instance.setPantyPoints();
		MenuController.Instance.setBuildingScore(GAME_SCORE);

		//log all events to be logged
		AnalyticsHandler.Instance.LogEvent("COUNT_PantyPointsPerSession", "Panty Points", PANTIES_PER_SESSION.ToString());
		AnalyticsHandler.Instance.LogEvent("COUNT_PocketGain", "Pockets", MenuController.Instance.pocketsPerSession.ToString());
		AnalyticsHandler.Instance.LogEvent("COUNT_GrannyPantySpawn_B" + MenuController.Instance.buildIndex.ToString(), "Granny Panty Spawn", PantyManager.Instance.gpSpawnPerSession.ToString());
		AnalyticsHandler.Instance.LogEvent("COUNT_GrannyPantyCollect_B" + MenuController.Instance.buildIndex.ToString(), "Granny Panty Collect", PantyManager.Instance.gpCollectPerSession.ToString());
		AnalyticsHandler.Instance.LogEvent("COUNT_GrannyPantyUse_B" + MenuController.Instance.buildIndex.ToString(), "Granny Panty Use", PantyManager.Instance.gpUsePerSession.ToString());
		AnalyticsHandler.Instance.LogEvent("COUNT_HeadgearPantySpawn_B" + MenuController.Instance.buildIndex.ToString(), "Special Panty Spawn", PantyManager.Instance.spSpawnPerSession.ToString());
		AnalyticsHandler.Instance.LogEvent("COUNT_HeadgearPantyCollect_B" + MenuController.Instance.buildIndex.ToString(), "Special Panty Collect", PantyManager.Instance.spCollectPerSession.ToString());
		AnalyticsHandler.Instance.LogEvent("COUNT_HeadgearPantyUse_B" + MenuController.Instance.buildIndex.ToString(), "Special Panty Use", PantyManager.Instance.spUsePerSession.ToString());
		// playerFloorList is indexed by buildIndex, so it needs an entry for the current building.
		AnalyticsHandler.Instance.LogEvent("COUNT_HighestFloor_B" + MenuController.Instance.buildIndex.ToString(), "Highest Floor", MenuController.Instance.playerFloorList[MenuController.Instance.buildIndex].ToString());
	}

	/// <summary>
	/// On regaining focus mid-run, time is frozen and the countdown effect plays instead of play
	/// continuing straight away.
	/// </summary>
	void OnApplicationFocus(bool p_focus) {
		if(p_focus && state == STATE.active) {
			pauseGame();
			MenuController.Instance.HideGameUI();
			startCountdown();
		}
	}

	void Update() {
		// In the shop, Escape shows the quit panel with its overlay. Outside the shop it shows the
		// panel only before a run has started, and the confirm sound plays either way.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			if(MenuController.Instance.getInShop) {
				PopupManager.Instance.ShowOnForce((int)PopupManager.POPUP.popupOverlay);
				PopupManager.Instance.ShowOnIndex((int)PopupManager.POPUP.quitPanel);
				MenuController.Instance.playUIConfirmSFX();
			}
			else {
				if(!gameStarted) {
					PopupManager.Instance.ShowOnIndex((int)PopupManager.POPUP.quitPanel);
				}
				MenuController.Instance.playUIConfirmSFX();
			}
		}
		// Drives the traversal started by cameraTraverse. With lerpSpeed 0.4 and 0.2 s elapsed,
		// percentageComplete is 0.5 and the camera sits halfway. Vector3.Lerp clamps t at 1, so
		// late frames land exactly on the destination.
		if(isSnap) {
			//camera traverse
			timeSinceStarted = Time.time - lerpStartTime;
			percentageComplete = timeSinceStarted / lerpSpeed;
			cam.transform.position = Vector3.Lerp(originCamPos, destCamPos, percentageComplete);
			// The mask lerps from its current position rather than a fixed start, so it closes the
			// gap faster than the camera.
			mask.transform.position = Vector3.Lerp(mask.transform.position, new Vector3(destCamPos.x, destCamPos.y, mask.transform.position.z), percentageComplete);
			// Runs once per traversal: isSnap is cleared first, then the state decides what the
			// arrival means.
			if(percentageComplete >= 1.0f) {
				isSnap = false;

				// Arrival from startGame hides the menu scene and begins play. The first run waits
				// in tutorial for checkIfMoving, and later runs go straight to active.
				if(state == STATE.pregame) {
					//start game
					mask.SetActive(true);
					backgroundContainer.SetActive(false);
					bogartMenu.SetActive(false);
					BuildingManager.Instance.Hide();

					if(isFirstPlay) {
						isFirstPlay = false;
						state = STATE.tutorial;
					}
					else {
						isMoving = true;
						state = STATE.active;
						MenuController.Instance.ShowGameUI();
					}
				}
				else if(gameState == STATE.bottom) {
					state = STATE.menu;
					bogartCollection.SetActive(false);
					PTTools.Instance.toggleObjects(pantyCollectionList, false);
					PTTools.Instance.toggleObjects(pantyCounterList, false);
				}
				else if(state == STATE.collections) {
				}
			}
		}
	}

	/// <summary>
	/// Following happens in LateUpdate so the camera moves after the frame's other updates. Lerping
	/// by deltaTime closes about that fraction of the gap per frame (roughly 1/60 at 60 fps),
	/// giving a smooth trail. isMovingFast is five times quicker and applies only when isMoving is
	/// false.
	/// </summary>
	void LateUpdate() {
		if(Instance.state == STATE.active || Instance.state == STATE.boost || Instance.state == STATE.end || Instance.state == STATE.parachute) {
			if(isMoving) {
				cam.transform.position = Vector3.Lerp(cam.transform.position, target.transform.position, Time.deltaTime);
				mask.transform.position = Vector3.Lerp(mask.transform.position, new Vector3(target.transform.position.x, target.transform.position.y, mask.transform.position.z), Time.deltaTime);
			} else if(isMovingFast) {
				cam.transform.position = Vector3.Lerp(cam.transform.position, target.transform.position, Time.deltaTime * 5f);
				mask.transform.position = Vector3.Lerp(mask.transform.position, new Vector3(target.transform.position.x, target.transform.position.y, mask.transform.position.z), Time.deltaTime * 5f);
			}
		}

		// Hit zoom from changeCameraView shrinks the orthographic size by 40 per second while
		// pulling toward the player. From size 5 it reaches 3 in about 0.05 s, and the else branch
		// then snaps it to exactly 3.
		if(cameraChange) {
			if(cam.orthographicSize > 3f) {
				cam.orthographicSize -= Time.deltaTime * 40f;
				cam.transform.position = Vector3.Lerp(cam.transform.position, player.transform.position, Time.smoothDeltaTime * 20f);
			}
			else {
				cam.orthographicSize = 3f;
				cameraChange = false;
			}
    	}
    	else if(cameraBack) {
    		timeSinceStarted = Time.time - lerpStartTime;
			percentageComplete = timeSinceStarted / 1.0f;

    		if(cam.orthographicSize < originOrthoSize) {
				cam.orthographicSize += Time.deltaTime * 40f;
			}

			cam.transform.position = Vector3.Lerp(cam.transform.position, tempCamPos, percentageComplete);
			if(percentageComplete >= 1.0f) {
				cameraBack = false;
			}
    	}
	}
	
	/// <summary>
	/// Game-over sequence for a declined save. Its waits total about 2.5 s of scaled time, which is
	/// why startFall sets timeScale back to 1 before starting it.
	/// </summary>
	IEnumerator continueFall() {
		MenuController.Instance.HideGameUI();
		WindowManager.Instance.closeWindows();
		SoundHandler.Instance.ChangeBGMVolume(0f);
		SoundHandler.Instance.PlaySFX(SoundHandler.SFX.game_over, 0.7f);
		PopupManager.Instance.HideMainSpecific((int)PopupManager.POPUP.panelOverlay);
		MenuController.Instance.HideSpecific((int)MenuController.UI.grannyGame);
		yield return new WaitForSeconds(0.5f);
		state = STATE.wait;
		yield return new WaitForSeconds(0.5f);
		// A negative floor count is shown and logged as 0.
		int floorCount = m_playerScript.floor_count < 0 ? 0 : m_playerScript.floor_count;
		SoundHandler.Instance.PlaySFX(SoundHandler.SFX.game_base_hit, 1f);
		CameraController.Instance.startShake();
		MenuController.Instance.HideGameUI();
		yield return new WaitForSeconds(0.5f);
		endScreenText.text = "END OF TERROR: PANTY THIEF WAS CAUGHT WITH A BAG OF " + GAME_SCORE + " PANTIES AT FLOOR " + floorCount + " OF " + MenuController.Instance.bData.name.ToUpper() + "! @pantyThief";
		endScreenImage.sprite = endSprite;
		toggleNotification("game_over_show");
		
		yield return new WaitForSeconds(0.5f);
		
		SoundHandler.Instance.PlaySFX(SoundHandler.SFX.camera_shutter, 1f);
		
		yield return new WaitForSeconds(0.5f);

		m_playerScript.falling = false;
		// isDead makes StartImageFade and PrepareRestart play the game-over exit animation instead
		// of the white overlay.
		isDead = true;

		// The stored index is logged as the name of the matching enum value, Resident.TYPE for
		// residents and EnvObject.TYPE for everything else.
		string cause = string.Empty;
		if(deathCauseType == "resident") {
			cause = ((Resident.TYPE)deathCauseIndex).ToString();
		}
		else {
			cause = ((EnvObject.TYPE)deathCauseIndex).ToString();
		}
		AnalyticsHandler.Instance.LogEvent("FREQ_DeathCause_B" + MenuController.Instance.buildIndex.ToString(), "Death Cause", cause);
		AnalyticsHandler.Instance.LogEvent("FREQ_DeathArea_B" + MenuController.Instance.buildIndex.ToString(), "Death at Floor", floorCount.ToString());
	}
	
	IEnumerator toggleActive(GameObject p_obj, float p_delay, bool value) {
		yield return new WaitForSeconds(p_delay);
		p_obj.SetActive(value);
	}

	/// <summary>
	/// Waits half a second after the exit animation starts. true returns to the menu through
	/// BackToMenu, and false resets the UI for an immediate restart.
	/// </summary>
	IEnumerator waitForRestart(bool p_isReset) {
		yield return new WaitForSeconds(0.5f);
		
		if(p_isReset) {
			MenuController.Instance.BackToMenu();
		} else {
			MenuController.Instance.ResetUI();
		}
	}

	/// <summary>
	/// p_index must be within the chosen list, or the lookup throws.
	/// </summary>
	void setEndSprite(string p_type, int p_index) {
		endSprite = null;

		if(p_type == "resident") {
			endSprite = residentEndSpriteList[p_index];
		}
		else {
			endSprite = objectEndSpriteList[p_index];
		}
	}

	/// <summary>
	/// Started by name so resetGame can stop it with StopCoroutine("startBGMBuildUp").
	/// </summary>
	IEnumerator startBGMBuildUp() {
		yield return new WaitForSeconds(0f);
		SoundHandler.Instance.StopAllBGM();
		SoundHandler.Instance.ChangeBGM(SoundHandler.BGM.ingame, 1f);
	}

	/// <summary>
	/// In the shop, the shop is reset first. The state is then set to exit and the scene at build
	/// index 3 unloaded, and the application quits after a short wait.
	/// </summary>
	IEnumerator startQuitApplication() {
		if(MenuController.Instance.getInShop) {
			ShopHandler.Instance.Reset();
		}

		SupersonicVideoEvents.Reset();

		state = STATE.exit;
		SceneManager.UnloadScene(3);
		yield return new WaitForSeconds(0.02f);
		Application.Quit();
	}

	/// <summary>
	/// Saves the camera position and zoom before LateUpdate zooms in, so cameraBack and
	/// resetCamOrtho can return to them. originOrthoSize stays 0 until this first runs, which is
	/// why the fade methods check it is above zero.
	/// </summary>
	public IEnumerator changeCameraView() {
		cameraChange = true;
		tempCamPos = cam.transform.position;
		originOrthoSize = cam.orthographicSize;
    	yield return new WaitForSeconds(1.8f);
    	lerpStartTime = Time.time;
    	cameraBack = true;
	}

	/// <summary>
	/// The first input after the tutorial starts the run. Later calls do nothing while the camera
	/// is already moving.
	/// </summary>
	public void checkIfMoving() {
		if(!isMoving) {
			playEffects("tutorial_hide");
			m_playerControlsScript.clearMoves();
			MenuController.Instance.ShowGameUI();
			isMoving = true;
			state = STATE.active;
		}
	}

	/// <summary>
	/// Freezes time and shows the save prompt. The use button is enabled, with a green count, only
	/// when the granny panty stock covers saveMeCost; otherwise the count is red. resetCamOrtho
	/// undoes the hit zoom behind the panel.
	/// </summary>
	public void checkIfSave() {
		pauseGame();
		MenuController.Instance.toggleInteractable((int)MenuController.UI.back, false);

		grannyQuantityText.text = DataManager.Instance.grannyPanty.ToString();
		saveMeCostText.text = "/ " + saveMeCost.ToString();

		useGrannyButton.interactable = false;
		if(DataManager.Instance.grannyPanty >= saveMeCost) {
			grannyQuantityText.color = new Color(0, 1, 0, 1);
			useGrannyButton.interactable = true;
		}
		else {
			grannyQuantityText.color = new Color(1, 0, 0, 1);
		}

		PopupManager.Instance.ShowOnIndex((int)PopupManager.POPUP.saveMePanel);

		resetCamOrtho();
	}

	/// <summary>
	/// Stops spawning and camera following, and records the cause for the end sprite and analytics.
	/// The hit zoom plays only for a hit while the player is neither dead nor already falling.
	/// </summary>
	public IEnumerator initEnd(bool wasHit, string p_type, int p_index, float p_delay) {
		canSpawn = false;
		isMoving = false;
		isMovingFast = false;
		deathCauseType = p_type;
		deathCauseIndex = p_index;
		setEndSprite(p_type, p_index);
		if(!isDead && !m_playerScript.falling && wasHit) {
			StartCoroutine(changeCameraView());
		}
		state = STATE.wait;
		yield return new WaitForSeconds(0.3f);
		// For a hit, the power and back buttons are disabled. The effect delay is shortened by
		// 0.125 s for residents or 0.25 s for objects. For example, p_delay 0.5 waits 0.375 s for
		// a resident, after the 0.3 s above.
		if(wasHit) {
			MenuController.Instance.toggleInteractable((int)MenuController.UI.powerBtn, false);
			MenuController.Instance.toggleInteractable((int)MenuController.UI.powerBtnImage, false);
			MenuController.Instance.toggleInteractable((int)MenuController.UI.back, false);
			if(p_type == "resident") {
				yield return new WaitForSeconds(p_delay - 0.125f);
				ParticleManager.Instance.generateResidentFX(player.transform.position, p_index);
			}
			else {
				yield return new WaitForSeconds(p_delay - 0.25f);
				ParticleManager.Instance.generateObjectFX(player.transform.position, p_index);
				SoundHandler.Instance.PlayObjectSFX(p_index);
			}

			SoundHandler.Instance.PlaySFX(SoundHandler.SFX.generic_hit, 1f);
			CameraController.Instance.startShake();
			playEffects("hit");
			// After 1.5 s the player starts falling, and 0.25 s later the save prompt opens.
			yield return new WaitForSeconds(1.5f);
			m_playerScript.falling = true;
			yield return new WaitForSeconds(0.25f);
			state = STATE.wait;
			checkIfSave();
		} else {
			//immediate game over
			MenuController.Instance.HideGameUI();
			SoundHandler.Instance.ChangeBGMVolume(0f);
			yield return new WaitForSeconds(1f);
			isDead = true;
			state = STATE.wait;
			int floorCount = m_playerScript.floor_count < 0 ? 0 : m_playerScript.floor_count;
			MenuController.Instance.HideGameUI();
			endScreenText.text = "END OF TERROR: PANTY THIEF WAS CAUGHT WITH A BAG OF " + GAME_SCORE + " PANTIES AT FLOOR " + floorCount + " OF " + MenuController.Instance.bData.name.ToUpper() + "! @pantyThief";
			endScreenImage.sprite = endSprite;
			toggleNotification("game_over_show");

			yield return new WaitForSeconds(0.5f);

			SoundHandler.Instance.PlaySFX(SoundHandler.SFX.camera_shutter, 1f);
			
			AnalyticsHandler.Instance.LogEvent("FREQ_DeathCause_B" + MenuController.Instance.buildIndex.ToString(), "Death Cause", "Caught");
			AnalyticsHandler.Instance.LogEvent("FREQ_DeathArea_B" + MenuController.Instance.buildIndex.ToString(), "Death at Floor", m_playerScript.floor_count < 0 ? "0" : m_playerScript.floor_count.ToString());
		}
	}

	/// <summary>
	/// Chosen when the player declines the save. Time is restarted so continueFall's waits can
	/// elapse.
	/// </summary>
	public void startFall() {
		state = STATE.end;
		Time.timeScale = 1;
		PopupManager.Instance.Hide();
    	StartCoroutine(continueFall());
	}

	/// <summary>
	/// Spends saveMeCost granny panties, then doubles the cost. With 5 in stock the first save
	/// leaves 4 (next cost 2), the second leaves 2 (next cost 4), and a third is refused and shows
	/// the out-of-stock popup.
	/// </summary>
	public void checkForParachute() {
		int grannyPanties = DataManager.Instance.grannyPanty;

		if(grannyPanties >= saveMeCost) {
			MenuController.Instance.ShowGameUI();
			MenuController.Instance.toggleInteractable((int)MenuController.UI.back, true);
			MenuController.Instance.HideSpecific((int)MenuController.UI.grannyGame);
			MenuController.Instance.ShowSpecific((int)MenuController.UI.back);
			grannyPanties -= saveMeCost;
			saveMeCost *= 2;

			DataManager.Instance.updateGrannyPanty(grannyPanties);
			state = STATE.parachute;
			Time.timeScale = 1;

			PopupManager.Instance.Hide();
			PopupManager.Instance.HideMainSpecific((int)PopupManager.POPUP.panelOverlay);
			
			// Started by name as a string.
			StartCoroutine("goParachute");
	    }
	    else {
	    	PopupManager.Instance.ShowOnIndex((int)PopupManager.POPUP.OutOfGrannyPanty);
	    }
	    // Refreshed in both branches so the panel shows the doubled cost after a save.
	    saveMeCostText.text = "/ " + saveMeCost.ToString();
	}

	/// <summary>
	/// Clears hazards, rewinds FloorManager.fCount by 3 floors, and floats the player down.
	/// Clearing deathCauseType lets resumeGame show the game UI again.
	/// </summary>
	public IEnumerator goParachute() {
		MenuController.Instance.toggleInteractable((int)MenuController.UI.back, true);
		
		WindowManager.Instance.closeWindows();
        LightManager.Instance.resetLights();
		PantyManager.Instance.resetLight();
        ResidentManager.Instance.resetResidents();
        SoundHandler.Instance.PlaySFX(SoundHandler.SFX.parachute_use, 1f);
        deathCauseType = null;
		m_playerScript.falling = false;
		m_playerScript.parachute = true;
		m_playerScript.startParachute();
        FloorManager.Instance.fCount = FloorManager.Instance.fCount - 3;
        WindowManager.Instance.releaseAllObjects();
        EnvObjectManager.Instance.resetObjects();

        PantyManager.Instance.increasePantyAnalytics(PantyManager.PANTY_ANALYTICS.Use, false);

        isMoving = true;
        if(player.transform.position.y > cam.transform.position.y - CameraController.Instance.Height * 0.2f) {
        	yield return new WaitForSeconds(3f);
    	} else {
    		yield return new WaitForSeconds(3.5f);
    	}

		// The target is lifted 7.25 units. The state is then set to paused with active stored as
		// the previous state, so resumeGame resumes normal play.
		target.transform.position = new Vector3(target.transform.position.x, target.transform.position.y + 7.25f, target.transform.position.z);
		m_playerScript.parachute = false;
		m_playerScript.state = Player.STATE.active;
		stateBeforePause = STATE.active;
		state = STATE.paused;

		m_playerControlsScript.clearMoves();
		resumeGame();
	}

	public void startBoost() {
        state = STATE.boost;
		m_playerScript.goBoost();
		target.GetComponent<MoveUp>().startBoost();
	}

	/// <summary>
	/// Doubles pickups for p_time seconds of scaled time, so pausing with timeScale 0 also stops
	/// the timer.
	/// </summary>
	public IEnumerator startPantyDouble(float p_time) {
		PantyManager.Instance.toggleDoubler(true);
		multiplier = 2;
		yield return new WaitForSeconds(p_time);
		multiplier = 1;
		PantyManager.Instance.toggleDoubler(false);
		m_playerScript.deactivatePower();
	}

	/// <summary>
	/// Restores the zoom captured by changeCameraView.
	/// </summary>
	public void resetCamOrtho() {
		cam.orthographicSize = originOrthoSize;
	}

	/// <summary>
	/// timeScale 0 halts every WaitForSeconds coroutine and every deltaTime-based move until
	/// resumeGame sets it back to 1.
	/// </summary>
	public void pauseGame() {
		Time.timeScale = 0;
		stateBeforePause = state;
		state = STATE.paused;
		SoundHandler.Instance.PauseAllSFX();
	}

	/// <summary>
	/// Like pauseGame but leaves time and sound running.
	/// </summary>
	public void pauseMovement() {
		stateBeforePause = state;
		state = STATE.paused;
	}

	public void startCountdown() {
		m_playerControlsScript.clearMoves();
		
		playEffects("countdown");
	}

	/// <summary>
	/// Only boost, parachute and falling survive a pause; any other previous state resumes as
	/// active. The idle effect is played before the effects animator is disabled.
	/// </summary>
	public void resumeGame() {
		Time.timeScale = 1;

		if(stateBeforePause == STATE.boost || stateBeforePause == STATE.parachute || stateBeforePause == STATE.falling) {
			state = stateBeforePause;
		}
		else {
			state = STATE.active;
		}
		if(deathCauseType == null){MenuController.Instance.ShowGameUI();}
		
		playEffects("idle");
		effectsAnimator.enabled = false;
		canSpawn = true;
		SoundHandler.Instance.UnPauseAllSFX();
	}
	
	/// <summary>
	/// The traversal ends 3 units below the target after one second, and Update then starts the
	/// tutorial or the run.
	/// </summary>
	public void startGame() {
		if(isFirstPlay) {
			playEffects("tutorial");
		}

		gameStarted = true;
		state = STATE.pregame;
		MenuController.Instance.toggleInteractable((int)MenuController.UI.back, true);
    	cameraTraverse(target.transform.position.y - offsetY, 1.0f);
    	StartCoroutine("startBGMBuildUp");
    	
    	FloorManager.Instance.generateInitialFloors();
	}

	/// <summary>
	/// Does nothing while the pointer is over a UI element or any popup is open.
	/// </summary>
	public void goToCredits(float destY) {
	if (EventSystem.current.IsPointerOverGameObject()) 
	{
	}
	else if(PopupManager.Instance.popupOpen || PopupManager.Instance.subpopupOpen)
	{
	}
	else{
    	cameraTraverse(destY, 0.4f);
	    state = STATE.credits;

		TouchControls.Instance.onPointerUp();
	}
	}

	/// <summary>
	/// Ignored while TouchControls is lerping or a sub-popup is open.
	/// </summary>
	public void goToCollection(float destY) {
		if(!TouchControls.Instance.lerping) {
			if(PopupManager.Instance.subpopupOpen) {return;}
			bogartCollection.SetActive(true);
    		cameraTraverse(destY, 0.4f);
    		state = STATE.collections;

			TouchControls.Instance.onPointerUp();
    	}
	}

	/// <summary>
	/// Setting bottom makes Update return to the menu when this traversal finishes.
	/// </summary>
	public void returnToBase(float destY) {
		if(!PopupManager.Instance.subpopupOpen)
		{	
		if(PopupManager.Instance.subpopupOpen) {return;}
		state = STATE.bottom;
    	cameraTraverse(destY, 0.4f);
    	MenuController.Instance.BackToBase();}
	}
	
	/// <summary>
	/// Captures the start position now and keeps the camera z at -10. Update then moves the camera
	/// over speed seconds.
	/// </summary>
	public void cameraTraverse(float destY, float speed) {
        originCamPos = Camera.main.transform.position;
        destCamPos = new Vector3(Camera.main.transform.position.x, destY, - 10.0f);
		lerpStartTime = Time.time;
		lerpSpeed = speed;
		isSnap = true;
    }

	/// <summary>
	/// Ends a run and returns to the menu. The camera goes back to the start of the most recent
	/// traversal, the target to its start height and speed, and every manager is reset.
	/// </summary>
	public void resetGame() {
		StopCoroutine("startBGMBuildUp");

		cam.transform.position = originCamPos;
		mask.transform.position = Vector3.zero;
		target.transform.position = new Vector3(0, 66.0f, -10.0f);
		target.GetComponent<MoveUp>().speed = 4.5f;
		isSnap = false;
    	isMoving = false;
    	secondChance = false;
    	isDead = false;
    	canSpawn = false;
    	deathCauseType = null;

    	FloorManager.Instance.ResetFloors();
    	WindowManager.Instance.resetWindows();
        ResidentManager.Instance.resetResidents();
        LightManager.Instance.resetLights();
        MiscManager.Instance.resetObjects();
        EnvObjectManager.Instance.resetObjects();
        PantyManager.Instance.resetObjects();

        BuildingManager.Instance.Show();
        MenuController.Instance.setPantyPoints();
        SoundHandler.Instance.StopAllSFX();
        PopupManager.Instance.reset();

        MenuController.Instance.setBuildingScore(GAME_SCORE);

		DataManager.Instance.setFloorList(MenuController.Instance.buildIndex);
		DataManager.Instance.maxFloor = false;

		// The per-game count is logged before it is zeroed. The run's score then joins the session
		// total, so a 30-point run adds 30 to PANTIES_PER_SESSION.
		AnalyticsHandler.Instance.LogEvent("COUNT_PantyPointsPerGame", "Panty Points", PANTIES_PER_GAME.ToString());
		PANTIES_PER_SESSION += GAME_SCORE;
		GAME_SCORE = 0;
		PANTIES_PER_GAME = 0;
		saveMeCost = 1;
		gameScore.text = GAME_SCORE.ToString();
		backgroundContainer.SetActive(true);
		bogartMenu.SetActive(true);
		mask.SetActive(false);
		gameStarted = false;

		multiplier = 1;
		PantyManager.Instance.toggleDoubler(false);
		m_playerScript.deactivatePower();

		MenuController.Instance.resetPosterAnim();
		SoundHandler.Instance.ChangeBGM(SoundHandler.BGM.menu, 0.3f);
	}

	/// <summary>
	/// Performs the same reset as resetGame but keeps the menu scene hidden. It also reinitialises
	/// special panties and the headgear, then starts the next run at once.
	/// </summary>
	public void restartGame() {
		cam.transform.position = originCamPos;
		mask.transform.position = Vector3.zero;
		target.transform.position = new Vector3(0, 66.0f, -10.0f);
		target.GetComponent<MoveUp>().speed = 4.5f;
		isSnap = false;
    	isMoving = false;
    	secondChance = false;
    	isDead = false;
    	canSpawn = false;
    	deathCauseType = null;

    	FloorManager.Instance.ResetFloors();
    	WindowManager.Instance.resetWindows();
        ResidentManager.Instance.resetResidents();
        LightManager.Instance.resetLights();
        MiscManager.Instance.resetObjects();
        EnvObjectManager.Instance.resetObjects();
        PantyManager.Instance.resetObjects();

        MenuController.Instance.setPantyPoints();
        SoundHandler.Instance.StopAllSFX();
        PopupManager.Instance.reset();

        MenuController.Instance.setBuildingScore(GAME_SCORE);

		DataManager.Instance.setFloorList(MenuController.Instance.buildIndex);
		PantyManager.Instance.initSpecialPanties(MenuController.Instance.buildIndex);
		DataManager.Instance.maxFloor = false;

		AnalyticsHandler.Instance.LogEvent("COUNT_PantyPointsPerGame", "Panty Points", PANTIES_PER_GAME.ToString());
		PANTIES_PER_SESSION += GAME_SCORE;
		GAME_SCORE = 0;
		PANTIES_PER_GAME = 0;
		saveMeCost = 1;
		gameScore.text = GAME_SCORE.ToString();

		multiplier = 1;
		PantyManager.Instance.toggleDoubler(false);
		m_playerScript.deactivatePower();
		m_playerScript.changeHeadgear(Player.HEADGEAR_STATE.ready);
		startGame();
	}

	/// <summary>
	/// Acts only from wait or paused. After a death, the game-over card slides out, its container
	/// is hidden 2 s later, and any captured zoom is restored. Otherwise the white overlay plays.
	/// </summary>
	public void StartImageFade() {
		if(state == STATE.wait || state == STATE.paused) {
			AnalyticsHandler.Instance.LogSimpleEvent("GAME_ReturnToHome");
			state = STATE.menu;
			Time.timeScale = 1;

			if(isDead) {
				StartCoroutine(toggleActive(notificationContainer, 2f, false));
				toggleNotification("game_over_out");
				if(originOrthoSize > 0f) {
					cam.orthographicSize = originOrthoSize;
				}
			} else {
	        	toggleNotification("white_overlay_show");
			}

			StartCoroutine(waitForRestart(true));
		}
    }

    /// <summary>
    /// Mirrors StartImageFade but enters the restart state and resets the UI instead of going back
    /// to the menu.
    /// </summary>
    public void PrepareRestart() {
    	if(state == STATE.wait || state == STATE.paused) {
    		AnalyticsHandler.Instance.LogSimpleEvent("GAME_Reset");
			state = STATE.restart;
			Time.timeScale = 1;
			if(isDead) {
				StartCoroutine(toggleActive(notificationContainer, 2f, false));
				toggleNotification("game_over_out");
				if(originOrthoSize > 0f) {
					cam.orthographicSize = originOrthoSize;
				}
			} else {
				toggleNotification("white_overlay_show");
			}

			StartCoroutine(waitForRestart(false));
		}
    }

    /// <summary>
    /// Applies the multiplier to every counter, so a value of 3 during a doubler adds 6 to the
    /// score, the per-game count and the points.
    /// </summary>
    public void incrementScore(int value) {
		GAME_SCORE += (value * multiplier);
		PANTIES_PER_GAME += (value * multiplier);
		gameScore.text = GAME_SCORE.ToString();
		MenuController.Instance.incrementPoints(value * multiplier);
		MenuController.Instance.checkPantyHiscore(GAME_SCORE);
	}

	/// <summary>
	/// The score floors at 0. Points are reduced only when the score did not go below zero.
	/// </summary>
	public void decrementScore(int value) {
		GAME_SCORE -= value;
		if(GAME_SCORE < 0) {
			GAME_SCORE = 0;
		}
		else {
			MenuController.Instance.decrementPoints(value);
		}
		gameScore.text = GAME_SCORE.ToString();
	}

	/// <summary>
	/// The container is activated first so the animator can play. Playing the idle clip before
	/// notif means each call switches to notif from the idle clip.
	/// </summary>
	public void toggleNotification(string notif) {
		notificationContainer.SetActive(true);
		notification.Play("notification_idle");
		notification.Play(notif);
	}

	/// <summary>
	/// Re-enables the animator that resumeGame disables, and plays the effect as "effects_" plus
	/// the given name.
	/// </summary>
	public void playEffects(string effect) {
		effectsAnimator.enabled = true;
		effectsAnimator.Play("effects_" + effect);
	}

	/// <summary>
	/// Counts above 99 leave the display unchanged. Otherwise the button and colour follow the same
	/// rule as checkIfSave.
	/// </summary>
	public void updateSaveMePanel(int gPoints) {
        if(gPoints <= 99) {
            grannyQuantityText.text = gPoints.ToString();

            useGrannyButton.interactable = false;

            if(gPoints >= saveMeCost) {
                grannyQuantityText.color = new Color(0, 1, 0, 1);
                useGrannyButton.interactable = true;
            }
            else {
                grannyQuantityText.color = new Color(1, 0, 0, 1);
            }
        }
    }

    public void checkOnResume() {
    	PopupManager.Instance.HideSpecific((int)PopupManager.POPUP.quitPanel);
    	PopupManager.Instance.HideMainSpecific((int)PopupManager.POPUP.mediumPanelOverlay);
    	PopupManager.Instance.HideMainSpecific((int)PopupManager.POPUP.popupOverlay);
    }

    /// <summary>
    /// index must be within highlightColorList.
    /// </summary>
    public void changeHighlight(int index) {
    	uiHighlightImage.color = highlightColorList[index];
    }

    public void toggleGodMode() {
    	GOD_MODE = !GOD_MODE;
    }

    public void quitApplication() {
    	StartCoroutine("startQuitApplication");
    }
}
