/*
 * Moves its object each frame according to GameController.Instance.state. It rises at a settable
 * speed while active and falls at 10 units per second during parachute. In boost, after
 * startBoost, it climbs 50.7 units over one second.
 */
using UnityEngine;

public class MoveUp : MonoBehaviour {

	private Transform myTransform;
	Vector3 origin;
	Vector3 dest;
	private float lerpStartTime;
	private float moveSpeed;
	float timeTakenDuringLerp = 0.2f;
	bool isBoost = false;

	public float speed{
		set{
			moveSpeed = value;
		}
		get{
			return moveSpeed;
		}
	}

	void Awake() {
		myTransform = transform;
	}

	void Start () {
		moveSpeed	= 3.0f;
	}

	/// <summary>
	/// Time.smoothDeltaTime makes these rates per second: at speed 3 and a 0.02 s frame, the object
	/// rises 0.06 units.
	/// </summary>
	void LateUpdate() {
		if (GameController.Instance.state == GameController.STATE.active) 
			myTransform.position += Vector3.up * Time.smoothDeltaTime * moveSpeed;
		
		else if (GameController.Instance.state == GameController.STATE.parachute)
			myTransform.position -= Vector3.up * Time.smoothDeltaTime * 10.0f;

		if (GameController.Instance.state == GameController.STATE.boost)
			if (isBoost)
				LerpToTarget ();
	}

	void LerpToTarget() {
		float timeSinceStarted = Time.time - lerpStartTime;
		float percentageComplete = timeSinceStarted / timeTakenDuringLerp;
		// Vector3.Lerp clamps t to 0..1, so a late frame lands exactly on dest rather than past
		// it.
		myTransform.position = Vector3.Lerp(origin, dest, percentageComplete);
		if (percentageComplete >= 1.0f) {
			isBoost = false;
		}

	}

	//Call every time u jump to boost
	public void startBoost(){
		origin = myTransform.position;
		dest = myTransform.position;
		dest.y += 50.7f;
		timeTakenDuringLerp = 1f;
		lerpStartTime =  Time.time;
		isBoost = true;
	}

	public void startEnd(){
		float newY = (myTransform.position.y)-27.5f;
		myTransform.position = new Vector3(myTransform.position.x,newY,myTransform.position.z);
	}
}
