// Stand-in for the Unity engine's rendering, camera, particle and audio components: plain holders
// of what the scripts set and read. Not Unity's code; nothing is drawn or played aloud. A played
// particle effect only ends: after its duration, the stop action Disable deactivates its object.
using System.Linq;

namespace UnityEngine
{
	public class Renderer : Component {
		public bool enabled = true;
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
		public int sortingOrder;
	}

	/// <summary>
	/// An orthographic camera whose view has the screen's aspect.
	/// </summary>
	public class Camera : Behaviour {
		private static Camera mainCamera;

		public float orthographicSize = 5f;

		/// <summary>
		/// The enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main {
			get {
				if (!mainCamera || !mainCamera.isOn || mainCamera.gameObject.tag != "MainCamera") {
					mainCamera = Engine.All<Camera>().FirstOrDefault(c => c.isOn && c.gameObject.tag == "MainCamera");
				}
				return mainCamera;
			}
		}

		private float HalfWidth {
			get { return orthographicSize * Screen.width / Screen.height; }
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) {
			Vector3 p = transform.position;
			return new Vector3(p.x + (position.x / Screen.width - 0.5f) * 2f * HalfWidth,
			                   p.y + (position.y / Screen.height - 0.5f) * 2f * orthographicSize,
			                   p.z + position.z);
		}

		internal bool Sees(Vector3 point) {
			Vector3 p = transform.position;
			return System.Math.Abs(point.x - p.x) <= HalfWidth && System.Math.Abs(point.y - p.y) <= orthographicSize;
		}
	}

	public enum ParticleSystemStopAction { None, Disable }

	/// <summary>
	/// A played effect ends after its duration of game time (one second unless the scene gives
	/// another); with the stop action Disable its object is then deactivated, as in Unity.
	/// </summary>
	public class ParticleSystem : Component {
		[SerializeField] internal float duration = 1f;
		[SerializeField] internal ParticleSystemStopAction stopAction;
		private float endTime = float.PositiveInfinity;

		public void Play() {
			endTime = Time.time + duration;
		}

		internal void Advance() {
			if (Time.time < endTime || !gameObject.activeInHierarchy) return;
			endTime = float.PositiveInfinity;
			if (stopAction == ParticleSystemStopAction.Disable) gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// A placeholder sound: a name and a length in seconds.
	/// </summary>
	public class AudioClip : Object {
		public float length { get; private set; }

		public AudioClip(string name, float length) {
			this.name = name;
			this.length = length;
		}
	}

	/// <summary>
	/// Plays for its clip's length in real time unless it loops.
	/// </summary>
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;

		private bool playing, paused;
		private float startTime, pausedAt;

		public bool isPlaying {
			get { return playing && !paused && (loop || Time.unscaledTime - startTime < clip.length); }
		}

		public void Play() {
			playing = clip != null;
			paused = false;
			startTime = Time.unscaledTime;
		}

		public void Stop() {
			playing = paused = false;
		}

		public void Pause() {
			if (!isPlaying) return;
			paused = true;
			pausedAt = Time.unscaledTime;
		}

		public void UnPause() {
			if (!paused) return;
			paused = false;
			startTime += Time.unscaledTime - pausedAt;
		}
	}
}
