// Stand-in for the Unity engine (Component, Behaviour, MonoBehaviour, Transform, coroutines).
// Not Unity's code; only the members the scripts use.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object {
		public GameObject gameObject { get; internal set; }

		public Transform transform {
			get { return gameObject.transform; }
		}

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component {
		[SerializeField] private bool m_Enabled = true;
		internal bool isOn;

		/// <summary>
		/// Turning it on or off on an active object sends OnEnable or OnDisable.
		/// </summary>
		public bool enabled {
			get { return m_Enabled; }
			set {
				if (m_Enabled == value) return;
				m_Enabled = value;
				Engine.Sync(this);
			}
		}
	}

	/// <summary>
	/// Messages (Awake, OnEnable, Start, Update, ...) are found by name, private ones included.
	/// </summary>
	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) {
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName) {
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value) {
			object[] args = value == null ? new object[0] : new[] { value };
			IEnumerator routine = (IEnumerator)Engine.Method(GetType(), methodName).Invoke(this, args);
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName) {
			Engine.StopCoroutines(this, methodName);
		}

		public void StopAllCoroutines() {
			Engine.StopCoroutines(this, null);
		}

		public void Invoke(string methodName, float time) {
			Engine.Invoke(this, methodName, time);
		}
	}

	public class YieldInstruction {}

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal object waitingOn;
		internal float resumeTime;
		internal int lastFrame;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	/// <summary>
	/// World position is the parent's position plus the local position; rotation and scale are
	/// kept but do not move children.
	/// </summary>
	public class Transform : Component {
		private Vector3 local;
		private Transform parentField;
		internal readonly List<Transform> children = new List<Transform>();

		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Vector3 localPosition {
			get { return local; }
			set { local = value; }
		}

		public Vector3 position {
			get { return parentField == null ? local : parentField.position + local; }
			set { local = parentField == null ? value : value - parentField.position; }
		}

		/// <summary>
		/// Setting the parent keeps the world position, as Unity does.
		/// </summary>
		public Transform parent {
			get { return parentField; }
			set {
				Vector3 world = position;
				bool wasActive = gameObject.activeInHierarchy;
				if (parentField != null) parentField.children.Remove(this);
				parentField = value;
				if (value != null) value.children.Add(this);
				position = world;
				if (wasActive != gameObject.activeInHierarchy) Engine.Wake(gameObject);
			}
		}

		internal void SetParentLocal(Transform newParent, Transform source) {
			parentField = newParent;
			if (newParent != null) newParent.children.Add(this);
			local = source.local;
			localRotation = source.localRotation;
			localScale = source.localScale;
		}

		public int childCount {
			get { return children.Count; }
		}

		public Transform GetChild(int index) {
			return children[index];
		}

		public void Translate(Vector3 translation) {
			local += localRotation * translation;
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) {
			localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
		}
	}

	/// <summary>
	/// A UI object's transform: the anchored position and size are plain values.
	/// </summary>
	public class RectTransform : Transform {
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta;
	}
}
