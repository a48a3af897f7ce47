// Stand-in for the Unity engine's runtime services (Time, Input, Screen, Application, SystemInfo,
// Debug). Not Unity's code; only the members the scripts use. The host sets what the device would.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Time {
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float smoothDeltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale = 1f;

		internal static void Advance(float seconds) {
			unscaledDeltaTime = seconds;
			unscaledTime += seconds;
			deltaTime = smoothDeltaTime = seconds * timeScale;
			time += deltaTime;
		}

		internal static void Reset() {
			time = deltaTime = smoothDeltaTime = unscaledTime = unscaledDeltaTime = 0f;
			timeScale = 1f;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { None = 0, Escape = 27 }

	public struct Touch {
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	/// <summary>
	/// Holds what the host injected for the current frame.
	/// </summary>
	public static class Input {
		internal static readonly List<Touch> touches = new List<Touch>();
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		public static int touchCount {
			get { return touches.Count; }
		}

		public static Touch GetTouch(int index) {
			return touches[index];
		}

		public static bool GetKeyDown(KeyCode key) {
			return keysDown.Contains(key);
		}
	}

	public static class Screen {
		public static int width { get; internal set; } = 720;
		public static int height { get; internal set; } = 1280;
	}

	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

	public static class Application {
		public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;
		public static string dataPath { get; internal set; } = AppContext.BaseDirectory;
		public static string persistentDataPath { get; internal set; } = AppContext.BaseDirectory;
		public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate = -1;

		/// <summary>
		/// Ends the host's frame loop after the current frame.
		/// </summary>
		public static void Quit() {
			Engine.quitRequested = true;
		}
	}

	public static class SystemInfo {
		/// <summary>
		/// Stable for this machine: a hash of its name.
		/// </summary>
		public static string deviceUniqueIdentifier {
			get {
				using (SHA1 sha = SHA1.Create()) {
					return Convert.ToHexString(sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
				}
			}
		}
	}

	/// <summary>
	/// Prints each line to standard output.
	/// </summary>
	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}

		public static void LogWarning(object message) {
			Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message) {
			Console.WriteLine("Error: " + message);
		}

		public static void LogException(Exception exception) {
			Console.WriteLine("Exception: " + exception);
		}
	}
}
