/*
 * Moves a spotlight. startMove shows it and sweeps it back and forth between world x -10 and 10 at
 * 5 units per second. goToObject stops the sweep and glides it over 0.2 s to a target's x and y,
 * and reset hides it at its starting point.
 */
using UnityEngine;

public class Spotlight : MonoBehaviour {
	private Transform myTransform;
	Vector3 origin;
	Vector3 dest;
	/// <summary>
	/// Screen x -40 and y 20 at a depth of 20 from the camera; Start and reset convert it to the
	/// world starting position.
	/// </summary>
	Vector3 screenPosition = new Vector3(-40,20,20);
	bool isMovingRight,isMovingLeft,isLerping;
	float lerpStartTime;
	float timeTakenDuringLerp = 0.2f;
	
	void Awake() {
		isMovingRight = false;
		isMovingLeft = false;
		isLerping = false;
		myTransform = transform;
	}
	
	void Start () {
		myTransform.position = Camera.main.ScreenToWorldPoint(screenPosition);
	}
	
	void LateUpdate() {
		// Ping-pong sweep: the direction flips once x passes 10 or -10.
		if(isMovingRight)
		{
			if(transform.position.x<10f)
				myTransform.Translate(Vector3.right * Time.deltaTime *5);
			
			else 
			{
				isMovingRight = false;
				isMovingLeft = true;
			}
		}
		else if(isMovingLeft)
		{
			if(myTransform.position.x>-10f)
				myTransform.Translate(Vector3.left * Time.deltaTime *5);
			
			else
			{
				isMovingLeft = false;
				isMovingRight = true;
			}
		}
		
		if(isLerping)
			LerpToTarget();
		
	}
	
	void LerpToTarget() {
		float timeSinceStarted = Time.time - lerpStartTime;
		float percentageComplete = timeSinceStarted / timeTakenDuringLerp;
		myTransform.position = Vector3.Lerp(origin, dest, percentageComplete);
		if (percentageComplete >= 1.0f)
		{
			isLerping = false;
		}
	}
	
	public void startMove(){
		gameObject.SetActive (true);
		isMovingRight = true;
	}
	
	public void reset(){
		isMovingRight = false;
		isMovingLeft = false;
		gameObject.SetActive (false);
		myTransform.position = Camera.main.ScreenToWorldPoint(screenPosition);
	}
	
	public void goToObject(Transform transObj){
		isMovingLeft = false;
		isMovingRight = false;
		isLerping = true;
		origin = myTransform.position;
		dest = new Vector3(transObj.position.x,transObj.position.y,myTransform.position.z);
		lerpStartTime =  Time.time;
	}
}
