using System;
using System.IO;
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
	protected bool startNewGame()
	{
		Assert.True(boot());
		Assert.True(ScenarioController.loadScenarioFile(Path.Combine(scenarioDir, PathGameData.ScenarioDataFileName), false, out ScenarioModel scenario));
		GM.sc.Current = scenario;
		GM.sc.updateLocalization();
		GM.sc.loadNewPlayersSides(true);
		GM.sc.initCurrentPlayer();
		live<LoadingScreen>().launchGame(scenario);
		return EngineLoop.RunUntil(() => live<GameSceneManager>() != null, 600);
	}

	public virtual void Dispose()
	{
		EngineLoop.Reset();
		try { Directory.Delete(userDir, true); } catch (IOException) { }
	}
}
