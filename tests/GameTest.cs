using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's singletons are static: one test at a time, each from a fresh scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as the start does, with its saves in a fresh folder and its output captured.
/// </summary>
public abstract class GameTest : IDisposable {
	protected readonly string saveDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	private readonly StringWriter output = new StringWriter();
	private readonly TextWriter console = Console.Out;

	protected GameTest() {
		Console.SetOut(output);
		UnityEngine.Random.InitState(7);
	}

	/// <summary>
	/// A test fails on any exception the game logged.
	/// </summary>
	public void Dispose() {
		Console.SetOut(console);
		if (Directory.Exists(saveDir)) Directory.Delete(saveDir, true);
		Assert.DoesNotContain("Exception: ", Output);
	}

	protected string Output {
		get { return output.ToString(); }
	}

	protected static GameController.STATE State {
		get { return GameController.Instance.state; }
	}

	protected void StartAtMenu() {
		Host.Start(saveDir, 3);
		Assert.True(WaitUntil(() => State == GameController.STATE.menu, 10f));
		Host.Wait(1f);
	}

	protected void StartRun(bool godMode = true) {
		StartAtMenu();
		Run("call Building0 SelectEnd");
		Assert.True(WaitUntil(() => State == GameController.STATE.tutorial, 3f));
		if (godMode) Run("call GameController toggleGodMode");
		Run("swipe up");
	}

	/// <summary>
	/// The host's commands; a command the host cannot carry out fails the test.
	/// </summary>
	protected void Run(params string[] lines) {
		foreach (string line in lines) {
			int start = output.GetStringBuilder().Length;
			Host.Run(line);
			Assert.DoesNotContain("bad command", output.ToString().Substring(start));
		}
	}

	protected static bool WaitUntil(Func<bool> condition, float seconds) {
		for (float t = 0f; t < seconds; t += EngineHost.FrameTime) {
			if (condition()) return true;
			EngineHost.Step();
		}
		return condition();
	}

	protected static string Text(string name) {
		return Host.Find(name).GetComponent<Text>().text;
	}

	protected static bool Shown(string name) {
		return Host.Find(name).activeInHierarchy;
	}

	private static string Bundled(string table) {
		return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "XML", table + ".xml"));
	}

	/// <summary>
	/// A saved table as the game would have left it: the bundled one, edited.
	/// </summary>
	protected void SaveTable(string name, Func<string, string> edit) {
		Directory.CreateDirectory(saveDir);
		File.WriteAllText(Path.Combine(saveDir, name + ".xml"), edit(Bundled(name)));
	}

	/// <summary>
	/// Saved pockets as the game would have left them, from the bundled table edited.
	/// </summary>
	protected void SaveSlots(Action<SlotData[]> edit) {
		SlotContainer slots = SlotContainer.LoadFromText(Bundled("inventory"));
		edit(slots.Slots);
		Directory.CreateDirectory(saveDir);
		slots.Save(Path.Combine(saveDir, "inventory.xml"));
	}

	protected void SavePantyStats(Action<PantyStats[]> edit) {
		PantyStatsContainer stats = PantyStatsContainer.LoadFromText(Bundled("pantyStats"));
		edit(stats.Panties);
		Directory.CreateDirectory(saveDir);
		stats.Save(Path.Combine(saveDir, "pantyStats.xml"));
	}

	protected string SavedTable(string name) {
		return File.ReadAllText(Path.Combine(saveDir, name + ".xml"));
	}

	/// <summary>
	/// Marks the tutorials of the first floors seen, so that none pauses the run.
	/// </summary>
	protected static void SkipTutorials() {
		foreach (string tutorial in new[] { "resident_babes", "object_pigeon", "classic", "grandma" }) PlayerPrefs.SetInt("tutorial_" + tutorial, 1);
	}

	/// <summary>
	/// What the tutorial popup's button does.
	/// </summary>
	protected void CloseTutorial() {
		if (State == GameController.STATE.paused && Shown("onboardTutorialPanel")) Run("call PopupManager Hide", "call GameController resumeGame");
	}

	/// <summary>
	/// One swipe toward the window at the position, or a short wait where the player already is.
	/// </summary>
	protected void StepToward(Vector3 position) {
		CloseTutorial();
		int column = (int)Math.Round((position.x + 4.016f) / 2.643f);
		float dy = position.y - Player.Instance.transform.position.y;
		if (State != GameController.STATE.active) { }
		else if (column > Player.Instance.column) Run("swipe right");
		else if (column < Player.Instance.column) Run("swipe left");
		else if (dy > 2.5f) Run("swipe up");
		else if (dy < -2.5f) Run("swipe down");
		Host.Wait(0.2f);
	}

	/// <summary>
	/// Steers the player to the target's window until the target is gone, or pooled and placed
	/// again elsewhere within the step; gives the score gained in the step that took it, or null
	/// when the time is up first.
	/// </summary>
	protected int? Steer(GameObject target, float seconds) {
		for (float t = 0f; t < seconds; t += 0.2f) {
			int score = GameController.Instance.score;
			Vector3 position = target.transform.position;
			StepToward(position);
			if (!target.activeInHierarchy || !target.transform.position.Equals(position)) return GameController.Instance.score - score;
		}
		return null;
	}

	/// <summary>
	/// Walks into the residents showing in the player's row or the next, climbing when none is
	/// near, until one knocks the player down.
	/// </summary>
	protected bool GetHit(float seconds) {
		Transform player = Player.Instance.transform;
		for (float t = 0f; t < seconds && !Player.Instance.hit; t += 0.2f) {
			Resident near = EngineHost.SceneObjects.Select(o => o.GetComponent<Resident>())
				.FirstOrDefault(r => r != null && r.gameObject.activeInHierarchy && r.type != Resident.TYPE.crying_baby
					&& r.transform.position.y > player.position.y - 1f && r.transform.position.y < player.position.y + 6f);
			if (near != null) StepToward(near.transform.position);
			else StepToward(player.position + (player.position.y < Camera.main.transform.position.y - 2f ? new Vector3(0f, 4.29f, 0f) : Vector3.zero));
		}
		return Player.Instance.hit;
	}

	/// <summary>
	/// Keeps the player climbing with the camera, closing tutorials, until the condition holds.
	/// </summary>
	protected bool Climb(Func<bool> until, float seconds) {
		for (float t = 0f; t < seconds; t += 0.2f) {
			if (until()) return true;
			Transform player = Player.Instance.transform;
			StepToward(player.position + (player.position.y < Camera.main.transform.position.y - 2f ? new Vector3(0f, 4.29f, 0f) : Vector3.zero));
		}
		return until();
	}

	/// <summary>
	/// The first active object with the component that the test is after.
	/// </summary>
	protected T Spawned<T>(Func<T, bool> wanted, float seconds) where T : Component {
		T found = null;
		WaitUntil(() => {
			CloseTutorial();
			found = EngineHost.SceneObjects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null && wanted(c));
			return found != null;
		}, seconds);
		return found;
	}
}
