// Stand-in for the Unity engine's Animator. Not Unity's code. There is no controller asset: it
// keeps the current state's name and time; each state lasts a default clip length unless the
// scene gives it another; a state that ends goes back to the entry state (the first state
// played) and may call an end event, a method on the scripts of its object.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum AnimatorUpdateMode { Normal = 0, UnscaledTime = 2 }

	public struct AnimatorStateInfo {
		private readonly string state;

		internal AnimatorStateInfo(string state, float normalizedTime) {
			this.state = state;
			this.normalizedTime = normalizedTime;
		}

		public float normalizedTime { get; }

		public bool IsName(string name) {
			return state == name;
		}
	}

	public class Animator : Behaviour {
		internal const float DefaultClipLength = 1f;

		public float speed = 1f;
		public AnimatorUpdateMode updateMode = AnimatorUpdateMode.Normal;

		[SerializeField] internal Dictionary<string, float> clipLengths = new Dictionary<string, float>();
		[SerializeField] internal Dictionary<string, string> endEvents = new Dictionary<string, string>();

		private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		[SerializeField] private string entryState;
		private string currentState;
		private float stateTime;
		private bool stopped;

		private float Length(string state) {
			return clipLengths.TryGetValue(state, out float length) ? length : DefaultClipLength;
		}

		public void Play(string stateName) {
			if (entryState == null) entryState = stateName;
			currentState = stateName;
			stateTime = 0f;
			stopped = false;
		}

		public void Stop() {
			stopped = true;
		}

		public void SetBool(string name, bool value) {
			bools[name] = value;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
			return new AnimatorStateInfo(currentState, currentState == null ? 0f : stateTime / Length(currentState));
		}

		internal void Advance() {
			if (!isOn || stopped || currentState == null) return;
			stateTime += (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
			if (stateTime < Length(currentState) || currentState == entryState) return;
			endEvents.TryGetValue(currentState, out string endEvent);
			currentState = entryState;
			stateTime = 0f;
			if (endEvent == null) return;
			foreach (MonoBehaviour m in gameObject.components.OfType<MonoBehaviour>().ToList()) {
				if (m.isOn) Engine.Send(m, endEvent);
			}
		}
	}
}
