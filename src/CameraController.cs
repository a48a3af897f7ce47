using UnityEngine;
using System.Collections;

/// <summary>
/// Sits on the main camera: gives the visible world height and shakes the camera on a hit.
/// </summary>
public class CameraController : MonoBehaviour {

	public static CameraController Instance;

	[SerializeField]
	private float shakeDuration = 0.3f;
	[SerializeField]
	private float shakeAmount = 0.2f;

	private Camera cam;

	/// <summary>
	/// The world height the orthographic camera shows: twice its size.
	/// </summary>
	public float Height {
		get { return cam.orthographicSize * 2f; }
	}

	void Awake() {
		Instance = this;
		cam = GetComponent<Camera>();
	}

	public void startShake() {
		StartCoroutine("shake");
	}

	/// <summary>
	/// Each frame the previous offset is taken back before a new one is added, so the camera ends
	/// where the other scripts have moved it.
	/// </summary>
	IEnumerator shake() {
		float endTime = Time.time + shakeDuration;
		Vector3 offset = Vector3.zero;
		while (Time.time < endTime) {
			transform.position -= offset;
			offset = new Vector3(Random.Range(-shakeAmount, shakeAmount), Random.Range(-shakeAmount, shakeAmount), 0f);
			transform.position += offset;
			yield return null;
		}
		transform.position -= offset;
	}
}
