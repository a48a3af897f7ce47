// Stand-in for the Unity engine: the player loop that runs the scripts (messages, coroutines,
// invokes, animators, triggers, visibility, scene loading). Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
		internal static bool loading, quitRequested;
		internal static int frame, loadedScene = -1;
		internal static AsyncOperation pendingLoad;

		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<Tuple<MonoBehaviour, string, float>> invokes = new List<Tuple<MonoBehaviour, string, float>>();
		private static readonly Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo>();
		private static HashSet<Tuple<Collider2D, Collider2D>> touching = new HashSet<Tuple<Collider2D, Collider2D>>();
		private static readonly HashSet<Renderer> visible = new HashSet<Renderer>();

		internal static void Register(GameObject go) {
			go.live = true;
			objects.Add(go);
		}

		internal static MethodInfo Method(Type type, string name) {
			var key = Tuple.Create(type, name);
			if (!methods.TryGetValue(key, out MethodInfo found)) {
				for (Type t = type; t != null && found == null; t = t.BaseType) {
					found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name);
				}
				methods[key] = found;
			}
			return found;
		}

		/// <summary>
		/// Calls a message by name if the script has it; an exception is logged and play goes on.
		/// </summary>
		internal static void Send(MonoBehaviour target, string name, params object[] args) {
			MethodInfo m = Method(target.GetType(), name);
			if (m == null) return;
			try {
				object result = m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
				if (result is IEnumerator routine) StartCoroutine(target, routine, name);
			}
			catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			}
		}

		internal static IEnumerable<GameObject> Tree(GameObject root) {
			yield return root;
			foreach (Transform child in root.transform.children.ToArray()) {
				foreach (GameObject go in Tree(child.gameObject)) yield return go;
			}
		}

		internal static List<T> All<T>() where T : Component {
			var found = new List<T>();
			foreach (GameObject go in objects.ToArray()) {
				foreach (Component c in go.components) {
					if (c is T t) found.Add(t);
				}
			}
			return found;
		}

		/// <summary>
		/// Brings a script in step with its object: Awake the first time the object is active, then
		/// OnEnable or OnDisable as it turns on or off; a deactivated object loses its coroutines.
		/// </summary>
		internal static void Sync(Component c) {
			if (loading || !c.gameObject.live || c.destroyed || !(c is Behaviour b)) return;
			bool active = c.gameObject.activeInHierarchy;
			MonoBehaviour m = b as MonoBehaviour;
			if (m != null && active && !m.awoken) {
				m.awoken = true;
				Send(m, "Awake");
			}
			bool on = active && b.enabled;
			if (on != b.isOn) {
				b.isOn = on;
				if (m != null) Send(m, on ? "OnEnable" : "OnDisable");
			}
			if (!active && m != null) StopCoroutines(m, null);
		}

		internal static void Wake(GameObject root) {
			foreach (GameObject go in Tree(root).ToList()) {
				foreach (Component c in go.components.ToArray()) Sync(c);
			}
		}

		internal static void Destroy(GameObject root) {
			foreach (GameObject go in Tree(root).ToList()) {
				foreach (Component c in go.components) {
					if (c is Behaviour b && b.isOn) {
						b.isOn = false;
						if (b is MonoBehaviour m) Send(m, "OnDisable");
					}
					if (c is MonoBehaviour mono) StopCoroutines(mono, null);
					c.destroyed = true;
				}
				go.destroyed = true;
				objects.Remove(go);
			}
			if (root.transform.parent != null) root.transform.parent.children.Remove(root.transform);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name) {
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, routine = routine, methodName = name };
			coroutines.Add(co);
			Resume(co);
			return co;
		}

		private static void Resume(Coroutine co) {
			bool more;
			try {
				more = co.routine.MoveNext();
			}
			catch (Exception e) {
				Debug.LogException(e);
				more = false;
			}
			if (!more) {
				co.done = true;
				return;
			}
			co.lastFrame = frame;
			co.waitingOn = co.routine.Current;
			if (co.waitingOn is WaitForSeconds wait) co.resumeTime = Time.time + wait.seconds;
		}

		private static bool Ready(Coroutine co) {
			if (co.lastFrame == frame) return false;
			if (co.waitingOn is WaitForSeconds) return Time.time >= co.resumeTime;
			if (co.waitingOn is Coroutine inner) return inner.done;
			if (co.waitingOn is AsyncOperation op) return op.isDone;
			return true;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name) {
			foreach (Coroutine co in coroutines) {
				if (co.owner == owner && (name == null || co.methodName == name)) co.done = true;
			}
		}

		internal static void Invoke(MonoBehaviour owner, string name, float delay) {
			invokes.Add(Tuple.Create(owner, name, Time.time + delay));
		}

		private static void RunCoroutines() {
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.done) continue;
				if (!co.owner || !co.owner.gameObject.activeInHierarchy) co.done = true;
				else if (Ready(co)) Resume(co);
			}
			coroutines.RemoveAll(co => co.done);
			foreach (var call in invokes.ToArray()) {
				if (Time.time < call.Item3) continue;
				invokes.Remove(call);
				if (call.Item1) Send(call.Item1, call.Item2);
			}
		}

		private static void SendAll(string message, bool onlyStarted) {
			foreach (MonoBehaviour m in All<MonoBehaviour>()) {
				if (m.isOn && (m.started || !onlyStarted)) Send(m, message);
			}
		}

		internal static void SendAll(string message, object arg) {
			foreach (MonoBehaviour m in All<MonoBehaviour>()) {
				if (m.isOn) Send(m, message, arg);
			}
		}

		/// <summary>
		/// One frame in Unity's order: Start, triggers, Update, coroutines and invokes, animators,
		/// particle effects, LateUpdate, visibility, then any scene load that is due.
		/// </summary>
		internal static void Step(float seconds) {
			frame++;
			Time.Advance(seconds);
			foreach (MonoBehaviour m in All<MonoBehaviour>()) {
				if (m.isOn && !m.started) {
					m.started = true;
					Send(m, "Start");
				}
			}
			Triggers();
			SendAll("Update", true);
			RunCoroutines();
			foreach (Animator a in All<Animator>()) a.Advance();
			foreach (ParticleSystem p in All<ParticleSystem>()) p.Advance();
			SendAll("LateUpdate", true);
			Visibility();
			LoadDue();
		}

		private static void Triggers() {
			var colliders = All<Collider2D>().Where(c => c.isOn).ToList();
			var now = new HashSet<Tuple<Collider2D, Collider2D>>();
			for (int i = 0; i < colliders.Count; i++) {
				for (int j = i + 1; j < colliders.Count; j++) {
					Collider2D a = colliders[i], b = colliders[j];
					if (!a.Overlaps(b)) continue;
					var pair = Tuple.Create(a, b);
					now.Add(pair);
					string message = touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
					foreach (MonoBehaviour m in a.gameObject.components.OfType<MonoBehaviour>().ToList()) {
						if (m.isOn && b.isOn) Send(m, message, b);
					}
					foreach (MonoBehaviour m in b.gameObject.components.OfType<MonoBehaviour>().ToList()) {
						if (m.isOn && a.isOn) Send(m, message, a);
					}
				}
			}
			touching = now;
		}

		/// <summary>
		/// A renderer whose object is active becomes visible when its position enters the main
		/// camera's orthographic view; OnBecameVisible goes to the scripts on its object.
		/// </summary>
		private static void Visibility() {
			Camera cam = Camera.main;
			foreach (Renderer r in All<Renderer>()) {
				bool inView = cam != null && r.enabled && r.gameObject.activeInHierarchy && cam.Sees(r.transform.position);
				if (!inView) {
					visible.Remove(r);
				}
				else if (visible.Add(r)) {
					foreach (MonoBehaviour m in r.gameObject.components.OfType<MonoBehaviour>().ToList()) {
						if (m.isOn) Send(m, "OnBecameVisible");
					}
				}
			}
		}

		private static void LoadDue() {
			AsyncOperation op = pendingLoad;
			if (op == null) return;
			if (op.progress < 0.9f) {
				op.progress = Math.Min(0.9f, op.progress + 0.1f);
			}
			else if (op.allowSceneActivation) {
				pendingLoad = null;
				Load(op.scene);
				op.progress = 1f;
				op.isDone = true;
			}
		}

		internal static void Clear() {
			foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToList()) Destroy(go);
			coroutines.Clear();
			invokes.Clear();
			touching.Clear();
			visible.Clear();
			loadedScene = -1;
		}

		/// <summary>
		/// Replaces the loaded scene: its scripts get OnDisable, its objects are destroyed, then the
		/// host's builder makes the new scene, which wakes once it is complete.
		/// </summary>
		internal static void Load(int index) {
			Clear();
			loadedScene = index;
			loading = true;
			try {
				builders[index]();
			}
			finally {
				loading = false;
			}
			foreach (GameObject go in objects.ToList()) {
				foreach (Component c in go.components.ToArray()) Sync(c);
			}
		}
	}
}
