using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game keeps its state in statics (singletons, the engine stand-in): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests that run the program: each test starts it the way host/ does (GameHost.boot), with its own
/// user folder, and the engine is reset afterwards.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string userDir = Path.Combine(Path.GetTempPath(), "wargame-test-" + Guid.NewGuid().ToString("N"));

	/// <summary>The shipped scenario's folder.</summary>
	protected static string scenarioDir => Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(Application.dataPath)), "Scenarios", "Default");

	/// <summary>Starts the program; true when the main menu is up.</summary>
	protected bool boot() { return GameHost.boot(null, userDir); }

	/// <summary>One typed user action, as on the host's standard input.</summary>
	protected bool act(string line) { return GameHost.act(line); }

	/// <summary>The live component of type T, or null.</summary>
	protected static T live<T>() where T : Component { return UnityEngine.Object.FindObjectOfType<T>(); }

	/// <summary>
	/// Behind the licence check: the shipped scenario has no valid hash, so the menu does not list it. As the menu
	/// does once a scenario is chosen, load it by its path, set up its sides, then launch it through the loading screen;
	/// returns when the game scene is up.
	/// </summary>
	protected bool startNewGame(Func<string> copy = null)
	{
		Assert.True(boot());
		string dir = copy?.Invoke();	// after the start, which sets the data paths
		Assert.True(ScenarioController.loadScenarioFile(Path.Combine(dir ?? scenarioDir, PathGameData.ScenarioDataFileName), false, out ScenarioModel scenario));
		GM.sc.Current = scenario;
		GM.sc.updateLocalization();
		GM.sc.loadNewPlayersSides(true);
		GM.sc.initCurrentPlayer();
		live<LoadingScreen>().launchGame(scenario);
		return EngineLoop.RunUntil(() => live<GameSceneManager>() != null, 600);
	}

	/// <summary>A copy of the shipped scenario in the user folder, each (file, text, replacement) edit made in it; its folder.</summary>
	protected string scenarioCopy(params (string file, string text, string replacement)[] edits)
	{
		string dir = Path.Combine(userDir, "Scenario");
		foreach (string f in Directory.GetFiles(scenarioDir, "*", SearchOption.AllDirectories))
		{
			string to = Path.Combine(dir, Path.GetRelativePath(scenarioDir, f));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(f, to);
		}
		foreach (var edit in edits)
		{
			string file = Path.Combine(dir, edit.file);
			Assert.Contains(edit.text, File.ReadAllText(file));
			File.WriteAllText(file, File.ReadAllText(file).Replace(edit.text, edit.replacement));
		}
		return dir;
	}

	/// <summary>The phase screen that is up, or null.</summary>
	protected static GUIScene screen => UnityEngine.Object.FindObjectsOfType<GUIScene>().FirstOrDefault(g => g.isPhaseScene);

	/// <summary>The human's answer to what the game shows: the question asked, the phase's screen, the cards to play,
	/// the drawn cards to collect (Return), or the HUD's next phase button.</summary>
	protected virtual void answer()
	{
		HUD hud = live<HUD>();
		if (live<GUIMessageBox>() != null) act("GUIMessageBox.onOkButton");
		else if (screen != null) act(screen.GetType().Name + ".onNextPhase");
		else if (live<GUICards>().prePhaseCardPlay) act("GUICards.stopPrePhaseCardPlay");
		else if (hud.nextPhaseButton.gameObject.activeInHierarchy) hud.nextPhaseButton.OnPointerClick(null);
		else act("key Return");
		EngineLoop.RunFrames(10);
	}

	/// <summary>Answers until cond holds (true) or too many answers were given (false).</summary>
	protected bool answerUntil(Func<bool> cond, int max = 60)
	{
		for (int i = 0; i < max && !cond(); i++) answer();
		return cond();
	}

	/// <summary>The exceptions logged while run runs: thrown by the game, or in a tween's callback (DOTween kills the tween with a warning).</summary>
	protected static System.Collections.Generic.List<string> exceptionsLogged(Action run)
	{
		var exceptions = new System.Collections.Generic.List<string>();
		Application.LogCallback onLog = (message, stackTrace, type) => { if (type == LogType.Exception || message.StartsWith("DOTween: tween killed")) exceptions.Add(message); };
		Application.logMessageReceived += onLog;
		try { run(); }
		finally { Application.logMessageReceived -= onLog; }
		return exceptions;
	}

	public virtual void Dispose()
	{
		EngineLoop.Reset();
		try { Directory.Delete(userDir, true); } catch (IOException) { }
		// Read from the user's debugParams.json into statics, again by a singleton that the reset asks for: the next
		// start, a new process in play, begins without them.
		SharedData.debugMode = SharedData.debugNoRailroad = false;
	}
}
