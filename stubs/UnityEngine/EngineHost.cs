// Stand-in for the Unity engine: the host side, what only the program that plays the game does
// (register scene builders, start, step frames, inject touches, keys and focus, set paths and
// platform). Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class EngineHost {
		public const float FrameTime = 1f / 60f;

		private static readonly List<Touch> nextTouches = new List<Touch>();
		private static readonly List<KeyCode> nextKeys = new List<KeyCode>();

		/// <summary>
		/// Starts over: no scene, no builders, time 0, and the device as given, its preferences read
		/// from persistentDataPath.
		/// </summary>
		public static void Reset(string dataPath, string persistentDataPath, RuntimePlatform platform) {
			Engine.Clear();
			Engine.builders.Clear();
			Engine.pendingLoad = null;
			Engine.quitRequested = false;
			Time.Reset();
			nextTouches.Clear();
			nextKeys.Clear();
			Application.dataPath = dataPath;
			Application.persistentDataPath = persistentDataPath;
			System.IO.Directory.CreateDirectory(persistentDataPath);
			Application.platform = platform;
			PlayerPrefs.Load();
		}

		public static void RegisterScene(int buildIndex, Action build) {
			Engine.builders[buildIndex] = build;
		}

		/// <summary>
		/// Loads the scene now, replacing the loaded one.
		/// </summary>
		public static void LoadScene(int buildIndex) {
			Engine.Load(buildIndex);
		}

		/// <summary>
		/// Takes an object made by a scene builder out of the scene, as a prefab asset: it never
		/// wakes or runs, and Object.Instantiate copies it.
		/// </summary>
		public static GameObject MakePrefab(GameObject root) {
			foreach (GameObject go in Engine.Tree(root)) {
				go.live = false;
				Engine.objects.Remove(go);
			}
			return root;
		}

		/// <summary>
		/// How long a state of this animator lasts, and the method its end calls on the object's
		/// scripts.
		/// </summary>
		public static void SetClip(Animator animator, string state, float length, string endEvent = null) {
			animator.clipLengths[state] = length;
			if (endEvent != null) animator.endEvents[state] = endEvent;
		}

		public static IList<GameObject> SceneObjects {
			get { return Engine.objects.ToList(); }
		}

		public static int LoadedScene {
			get { return Engine.loadedScene; }
		}

		public static bool QuitRequested {
			get { return Engine.quitRequested; }
		}

		/// <summary>
		/// A touch for the next frame.
		/// </summary>
		public static void Touch(TouchPhase phase, Vector2 position, Vector2 deltaPosition) {
			nextTouches.Add(new Touch { fingerId = nextTouches.Count, phase = phase, position = position, deltaPosition = deltaPosition });
		}

		/// <summary>
		/// A key press for the next frame.
		/// </summary>
		public static void KeyDown(KeyCode key) {
			nextKeys.Add(key);
		}

		/// <summary>
		/// Runs one frame of FrameTime seconds with the injected input.
		/// </summary>
		public static void Step() {
			Input.touches.Clear();
			Input.touches.AddRange(nextTouches);
			Input.keysDown.Clear();
			Input.keysDown.UnionWith(nextKeys);
			nextTouches.Clear();
			nextKeys.Clear();
			Engine.Step(FrameTime);
		}

		/// <summary>
		/// The app leaves (false) or comes back to (true) the foreground, in Android's order.
		/// </summary>
		public static void Focus(bool focus) {
			if (!focus) Engine.SendAll("OnApplicationFocus", false);
			Engine.SendAll("OnApplicationPause", !focus);
			if (focus) Engine.SendAll("OnApplicationFocus", true);
		}

		public static void Quit() {
			Engine.SendAll("OnApplicationQuit", null);
		}
	}
}
