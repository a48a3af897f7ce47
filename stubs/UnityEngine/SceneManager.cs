// Stand-in for the Unity engine's scene loading. Not Unity's code: scene N is made by the builder
// the host registered for N, and replaces the loaded scene.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction {
		internal int scene;

		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
		public bool allowSceneActivation = true;
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager {
		/// <summary>
		/// Loads at the end of the current frame.
		/// </summary>
		public static void LoadScene(int sceneBuildIndex) {
			LoadSceneAsync(sceneBuildIndex).progress = 0.9f;
		}

		/// <summary>
		/// Progress rises by 0.1 a frame to 0.9; the scene then replaces the loaded one at the end of
		/// the first frame that allows activation.
		/// </summary>
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) {
			Engine.pendingLoad = new AsyncOperation { scene = sceneBuildIndex };
			return Engine.pendingLoad;
		}

		/// <summary>
		/// Loaded scenes replace each other, so the scene asked for is either not loaded or the last
		/// loaded one, which Unity refuses to unload; either way nothing is unloaded.
		/// </summary>
		public static bool UnloadScene(int sceneBuildIndex) {
			if (sceneBuildIndex == Engine.loadedScene) Debug.LogWarning("Unloading the last loaded scene is not supported");
			return false;
		}
	}
}
