// The host's commands: what the device and Unity do for the game, one typed line each.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Host {
	/// <summary>
	/// Out of focus, as on Android, the app gets no frames.
	/// </summary>
	static bool focused;

	/// <summary>
	/// Starts the game as Android with its saves in saveDir, from the given scene.
	/// </summary>
	public static void Start(string saveDir, int scene = 0) {
		focused = true;
		EngineHost.Reset(AppContext.BaseDirectory, saveDir, RuntimePlatform.Android);
		Scenes.Register();
		EngineHost.LoadScene(scene);
	}

	/// <summary>
	/// The named object of the loaded scene, an active one first.
	/// </summary>
	public static GameObject Find(string name) {
		GameObject found = EngineHost.SceneObjects.Where(o => o.name == name).OrderByDescending(o => o.activeInHierarchy).FirstOrDefault();
		if (found == null) throw new ArgumentException("no object named " + name);
		return found;
	}

	public static void Run(string line) {
		string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return;
		Console.WriteLine("> " + line.Trim());
		try {
			switch (words[0]) {
				case "wait": Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
				case "swipe": Swipe(words[1]); break;
				case "key": EngineHost.KeyDown((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); EngineHost.Step(); break;
				case "focus": focused = bool.Parse(words[1]); EngineHost.Focus(focused); if (focused) EngineHost.Step(); break;
				case "drag": Drag(words[1], float.Parse(words[2], CultureInfo.InvariantCulture)); break;
				case "call": Call(words[1], words[2].Split(' ', 2)); break;
				case "show": Show(); break;
				default: Console.WriteLine("unknown command: " + words[0]); break;
			}
		}
		catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException) {
			Console.WriteLine("bad command: " + e.Message);
		}
	}

	public static void Wait(float seconds) {
		for (int i = 0; i < Math.Round(seconds / EngineHost.FrameTime) && !EngineHost.QuitRequested && focused; i++) EngineHost.Step();
	}

	/// <summary>
	/// One finger from the middle of the screen, 50 pixels a frame for four frames, then lifted.
	/// </summary>
	static void Swipe(string direction) {
		Vector2 step = direction == "up" ? new Vector2(0f, 50f) : direction == "down" ? new Vector2(0f, -50f)
			: direction == "left" ? new Vector2(-50f, 0f) : direction == "right" ? new Vector2(50f, 0f)
			: throw new ArgumentException("swipe up, down, left or right");
		Vector2 position = new Vector2(Screen.width / 2f, Screen.height / 2f);
		EngineHost.Touch(TouchPhase.Began, position, Vector2.zero);
		EngineHost.Step();
		for (int i = 0; i < 4; i++) {
			position += step;
			EngineHost.Touch(TouchPhase.Moved, position, step);
			EngineHost.Step();
		}
		EngineHost.Touch(TouchPhase.Ended, position, Vector2.zero);
		EngineHost.Step();
	}

	/// <summary>
	/// The object's drag handlers over six frames: begin, four moves of a quarter of dx, end.
	/// </summary>
	static void Drag(string name, float dx) {
		GameObject go = Find(name);
		var data = new PointerEventData(EventSystem.current) { position = new Vector2(Screen.width / 2f, Screen.height / 2f) };
		foreach (IBeginDragHandler handler in go.GetComponents<IBeginDragHandler>()) handler.OnBeginDrag(data);
		EngineHost.Step();
		for (int i = 0; i < 4; i++) {
			data.position += new Vector2(dx / 4f, 0f);
			foreach (IDragHandler handler in go.GetComponents<IDragHandler>()) handler.OnDrag(data);
			EngineHost.Step();
		}
		foreach (IEndDragHandler handler in go.GetComponents<IEndDragHandler>()) handler.OnEndDrag(data);
		EngineHost.Step();
	}

	/// <summary>
	/// What a button or event trigger does: the public method of the object's component that has
	/// it, with the argument read as the parameter's type (a number, true/false, text, or the named
	/// object's component of that type).
	/// </summary>
	static void Call(string name, string[] methodAndArg) {
		string method = methodAndArg[0], arg = methodAndArg.Length > 1 ? methodAndArg[1] : null;
		foreach (Component c in Find(name).GetComponents<Component>()) {
			MethodInfo m = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
				.Where(x => x.Name == method && x.GetParameters().Length <= 1)
				.OrderBy(x => x.GetParameters().Length == (arg == null ? 0 : 1) ? 0 : 1).FirstOrDefault();
			if (m == null) continue;
			ParameterInfo[] parameters = m.GetParameters();
			object[] args = parameters.Length == 0 ? null : new[] { Argument(arg, parameters[0].ParameterType) };
			try {
				m.Invoke(c, args);
			}
			catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			}
			return;
		}
		throw new ArgumentException(name + " has no public method " + method);
	}

	static object Argument(string arg, Type type) {
		if (arg == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
		if (type == typeof(GameObject)) return Find(arg);
		if (typeof(Component).IsAssignableFrom(type)) return Find(arg).GetComponent(type);
		if (type.IsEnum) return Enum.Parse(type, arg);
		return Convert.ChangeType(arg, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The game state, the popups showing and every active text.
	/// </summary>
	public static void Show() {
		Console.WriteLine("scene: " + EngineHost.LoadedScene + (EngineHost.LoadedScene == 3 ? ", state: " + GameController.Instance.state : ""));
		var objects = EngineHost.SceneObjects.Where(o => o.activeInHierarchy).ToList();
		Console.WriteLine("popups: " + string.Join(", ", objects.Where(o => o.GetComponent<Popup>() != null).Select(o => o.name)));
		foreach (Text text in objects.Select(o => o.GetComponent<Text>()).Where(t => t != null && t.text != "")) {
			Console.WriteLine(text.name + ": " + text.text);
		}
	}
}
