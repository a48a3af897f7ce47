/*
 * Handles the player's trigger contacts on every physics step. While the player is active, unhit
 * and not jumping, it collects panties and smelly briefs. Unless god mode is on, and only while
 * the game is active, contact with a resident or a hazard puts the player in the collided state
 * and calls initFallState. Every hazard branch requires the state not to be collided, so setting
 * it before initFallState stops the same contact from starting a second fall on later steps.
 * checkPower is asked first for each hazard, and a true result skips the fall.
 */
using UnityEngine;


public class PlayerCollisions : MonoBehaviour {

	private Player playerScript;
	private Transform playerTransform;




	/// <summary>
	/// GetComponentInParent also searches this object itself, so playerTransform is this object's
	/// own Transform, and the Player script may sit here or on an ancestor.
	/// </summary>
	void Awake () {
		playerTransform = gameObject.GetComponentInParent<Transform> ();
		playerScript = gameObject.GetComponentInParent<Player> ();
	}




	void OnTriggerStay2D (Collider2D coll) {
		if (coll.gameObject.tag == "Panty" && playerScript.state == Player.STATE.active && !playerScript.hit && !playerScript.jumping){
			Panty panty = coll.gameObject.GetComponent<Panty> ();

			if (panty.getActive) {
				panty.collect ();
			}
		}


		if (coll.gameObject.tag == "EnvObject" && playerScript.state == Player.STATE.active && !playerScript.hit && !playerScript.jumping){
			EnvObject envObjBriefs = coll.gameObject.GetComponent<EnvObject> ();

			// A brief costs 20 points unless the base power is shield, and collect receives true
			// only in the shield case.
			if (envObjBriefs.getActive && envObjBriefs.getType == EnvObject.TYPE.smelly_brief) {
				if (playerScript.bPower != Player.BASE_POWER.shield) {
					GameController.Instance.decrementScore (20);
					envObjBriefs.collect (false);
				} else {
					envObjBriefs.collect (true);
				}
			}
		}


		if (!GameController.Instance.isGodMode) {
			if (GameController.Instance.state == GameController.STATE.active) {

				// A resident knocks the player down only while the player is idle and is not
				// jumping, acting, hit or already collided.
				if (coll.gameObject.tag == "Resident" && playerScript.state != Player.STATE.collided && playerScript.isIdle () && !playerScript.jumping && !playerScript.action && !playerScript.hit) {
					Resident resScript = coll.gameObject.GetComponent<Resident> ();

					if (resScript.active && !playerScript.checkPower("resident", coll.gameObject)) {
						coll.gameObject.GetComponent<Resident>().checkIfObjectAvailable();

						playerScript.state = Player.STATE.collided;
						playerScript.initFallState("resident", coll.gameObject, playerTransform.position);
					}
				}

				if (coll.gameObject.tag == "EnvObject") {
					EnvObject envObj = coll.gameObject.GetComponent<EnvObject> ();

					if (envObj.getActive && coll.gameObject.activeSelf) {
						// Pots and poop are hazards only while falling, and the fall starts the
						// same way whether or not the player is jumping.
						if (envObj.getType == EnvObject.TYPE.flower_pot || envObj.getType == EnvObject.TYPE.pigeon_poop) {	// falling object
							if (envObj.falling && playerScript.state != Player.STATE.collided && !playerScript.hit) {
								if (!playerScript.checkPower ("fallingObj", coll.gameObject)) {

									if (playerScript.jumping) {
										envObj.collide ();
										playerScript.state = Player.STATE.collided;
										playerScript.initFallState ("envObject", coll.gameObject, playerTransform.position);
									} else {
										envObj.collide ();
										playerScript.state = Player.STATE.collided;
										playerScript.initFallState ("envObject", coll.gameObject, playerTransform.position);
									}
								}
							}
						}
						else if (envObj.getType == EnvObject.TYPE.potato_bulb || envObj.getType == EnvObject.TYPE.cat) {
							if (playerScript.state != Player.STATE.collided && !playerScript.hit && !playerScript.checkPower ("object", coll.gameObject)) {

								// A potato bulb hurts only an idle player.
								if (envObj.getType == EnvObject.TYPE.potato_bulb) {
									if (playerScript.isIdle ()) {
										envObj.collide ();
										playerScript.state = Player.STATE.collided;
										playerScript.initFallState ("envObject", coll.gameObject, playerTransform.position);
									}
								}
								else if (envObj.getType == EnvObject.TYPE.cat) {
									// A cat needs no idle check: it stops its actions and
									// scratches at the player's current position before the player
									// falls.
									envObj.stopActions ();
									StartCoroutine (envObj.startCatScratch (gameObject.GetComponentInParent<Transform> ().position));

									playerScript.state = Player.STATE.collided;
									playerScript.initFallState ("envObject", coll.gameObject, playerTransform.position);
								}
							}
						}
					}
				}
			}
		}
	}
}
