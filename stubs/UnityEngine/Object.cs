// Stand-in for the Unity engine (UnityEngine.Object, GameObject): the object model the game's
// scripts run on here. Not Unity's code; only the members the scripts use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Models engine objects in plain C#: a destroyed object counts as null, a game object keeps
	/// its components in a list that starts with its transform, and Instantiate clones a hierarchy
	/// by making fresh components and copying their serialized fields, pointing references into the
	/// source hierarchy at the copies.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute {}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		/// <summary>
		/// The type is ignored: unlike Unity, adding a component that carries this attribute does
		/// not add the required component.
		/// </summary>
		public RequireComponent(Type type) {}
	}

	/// <summary>
	/// Base of everything the engine owns. A destroyed object compares equal to null and is false.
	/// </summary>
	public class Object {
		private string objectName;
		internal bool destroyed;

		public string name {
			get { return this is Component c ? c.gameObject.name : objectName; }
			set { if (this is Component c) c.gameObject.name = value; else objectName = value; }
		}

		public static implicit operator bool(Object o) {
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		public static bool operator ==(Object a, Object b) {
			bool aNull = !a, bNull = !b;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public override bool Equals(object o) {
			return ReferenceEquals(this, o);
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		/// <summary>
		/// Copies a game object (or a component's game object) with its children and components:
		/// serialized fields are copied, and references into the copied hierarchy point at the copy.
		/// The copy wakes at once in the loaded scene.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject source = original is Component c ? c.gameObject : (GameObject)original;
			var map = new Dictionary<object, object>();
			GameObject copy = CloneTree(source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (var pair in map) {
				if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
			}
			copy.transform.localPosition = position;
			copy.transform.localRotation = rotation;
			Engine.Wake(copy);
			return original is Component ? (Object)map[original] : copy;
		}

		private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map) {
			var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
			copy.tag = source.tag;
			copy.SetActive(source.activeSelf);
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.SetParentLocal(parent, source.transform);
			foreach (Component comp in source.components) {
				if (comp is Transform) continue;
				Component made = (Component)Activator.CreateInstance(comp.GetType(), true);
				copy.Attach(made);
				map[comp] = made;
			}
			foreach (Transform child in source.transform.children) {
				CloneTree(child.gameObject, copy.transform, map);
			}
			return copy;
		}

		/// <summary>
		/// Public and [SerializeField] fields, as Unity serializes them, from the type up to Component.
		/// </summary>
		internal static IEnumerable<FieldInfo> SerializedFields(Type type) {
			for (Type t = type; t != typeof(Component) && t != null; t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) yield return f;
				}
			}
		}

		private static void CopyFields(Component from, Component to, Dictionary<object, object> map) {
			foreach (FieldInfo f in SerializedFields(from.GetType())) {
				f.SetValue(to, Remap(f.GetValue(from), map));
			}
		}

		private static object Remap(object value, Dictionary<object, object> map) {
			if (value == null || value is string || value.GetType().IsValueType) return value;
			if (map.TryGetValue(value, out object mapped)) return mapped;
			if (value is Array array) {
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType) {
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			// Any other reference, such as a plain serializable class or a public Dictionary, is
			// shared between original and copy, whereas Unity gives the copy its own serialized
			// value.
			return value;
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool live;
		private bool activeSelfField = true;

		public string tag = "Untagged";

		public Transform transform { get; private set; }

		/// <summary>
		/// A RectTransform among the types replaces the plain Transform, as on a UI object.
		/// </summary>
		public GameObject(string name, params Type[] types) {
			this.name = name;
			transform = Array.IndexOf(types, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
			Attach(transform);
			Engine.Register(this);
			foreach (Type t in types) {
				if (t != typeof(RectTransform)) AddComponent(t);
			}
		}

		public bool activeSelf {
			get { return activeSelfField; }
		}

		public bool activeInHierarchy {
			get { return activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			if (activeSelfField == value) return;
			bool before = activeInHierarchy;
			activeSelfField = value;
			if (before != activeInHierarchy) Engine.Wake(this);
		}

		internal void Attach(Component c) {
			c.gameObject = this;
			components.Add(c);
		}

		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Engine.Wake(this);
			return c;
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type type) {
			foreach (Component c in components) {
				if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T GetComponent<T>() {
			foreach (Component c in components) {
				if (c is T found) return found;
			}
			return default(T);
		}

		public Component GetComponent(string type) {
			foreach (Component c in components) {
				if (c.GetType().Name == type) return c;
			}
			return null;
		}

		public T[] GetComponents<T>() {
			var found = new List<T>();
			foreach (Component c in components) {
				if (c is T t) found.Add(t);
			}
			return found.ToArray();
		}

		/// <summary>
		/// Depth first from this object, skipping inactive objects unless told otherwise.
		/// </summary>
		public T GetComponentInChildren<T>(bool includeInactive = false) {
			if (!includeInactive && !activeInHierarchy) return default(T);
			T found = GetComponent<T>();
			if (found != null) return found;
			foreach (Transform child in transform.children) {
				found = child.gameObject.GetComponentInChildren<T>(includeInactive);
				if (found != null) return found;
			}
			return default(T);
		}

		public T GetComponentInParent<T>() {
			for (Transform t = transform; t != null; t = t.parent) {
				T found = t.gameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}
	}
}
