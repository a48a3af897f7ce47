using UnityEngine;


public class ObjectCollision : MonoBehaviour {

	private EnvObject script;
	private EnvObject.TYPE type;
	/// <summary>
	/// Only assigns the field; Start later overwrites it from the EnvObject's own type.
	/// </summary>
	public EnvObject.TYPE setType {set {type = value;}}



	void Start () {
		script = gameObject.GetComponent<EnvObject> ();
		type = script.getType;
	}




	/// <summary>
	/// A rubber_ducky shield destroys a hazard it touches and spends the power in doing so. Pots
	/// count only while falling, potato bulbs only while the player is idle.
	/// </summary>
	void OnTriggerStay2D (Collider2D coll) {

			if (coll.gameObject.tag == "Shield" && Player.Instance.power == Player.POWER.rubber_ducky) {

				if (script.getType == EnvObject.TYPE.pigeon_poop || script.getType == EnvObject.TYPE.cat) {
					if (script.getActive) {
						Player.Instance.deactivatePower ();
						StartCoroutine (script.destroy ());
					}
				} else if (script.getType == EnvObject.TYPE.flower_pot) {
					if (script.getActive && script.falling) {
						Player.Instance.deactivatePower ();
						StartCoroutine (script.destroy ());
					}
				} else if (script.getType == EnvObject.TYPE.potato_bulb) {
					if (script.getActive && Player.Instance.isIdle ()) {
						Player.Instance.deactivatePower ();
						StartCoroutine (script.destroy ());
					}
				}
			}
	}




	/// <summary>
	/// A cat tips a flower pot only when both are active.
	/// </summary>
	void OnTriggerEnter2D(Collider2D coll) {

		if (script.getType == EnvObject.TYPE.cat) {
			if (coll.gameObject.tag == "EnvObject") {
				EnvObject objScript = coll.gameObject.GetComponent<EnvObject> ();

				if (objScript.getType == EnvObject.TYPE.flower_pot && script.getActive && objScript.getActive) {
					StartCoroutine (objScript.startFall ());
				}
			}
		}
	}
}
