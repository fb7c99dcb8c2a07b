using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The debug console and its commands, achievements, and the game-state check (issue 13).</summary>
public class DebugTests : GameTest
{
	/// <summary>A new game with the user's debug parameters on (the game's own debugParams.json in the user folder), then its console key.</summary>
	DebugCommand openConsole()
	{
		Directory.CreateDirectory(userDir);
		File.WriteAllText(Path.Combine(userDir, PathGameData.DebugParamsFileName), "{\"debugParams\": {\"pelvabexDebugMode\": true}}");
		Assert.True(startNewGame());
		EngineLoop.RunFrames(30);
		Assert.True(act("key " + InputManager.keyShortcutDebug));
		DebugCommand console = live<DebugCommand>();
		Assert.NotNull(console);
		return console;
	}

	/// <summary>The user types a command into the console and validates it; returns the console's output.</summary>
	static string type(DebugCommand console, string command)
	{
		console.inputCommand.text = command;
		Assert.True(GameHost.act("DebugCommand.onValidateCommand"));
		return console.outputCommand.text;
	}

	[Fact]
	public void J84_TheConsoleOpensFromItsKeyRunsCommandsKeepsHistoryAndAliasesShowsHelpAndSavesItsLog()
	{
		DebugCommand console = openConsole();
		string output = type(console, "help");
		Assert.Contains("listRegions", output);
		output = type(console, "alias regs listRegions");
		Assert.Contains("Alias added", output);
		output = type(console, "!regs");
		Assert.Contains("SK_Region_Ashmoor", output);
		output = type(console, "cmdHistory");
		Assert.Contains("alias regs listRegions", output);
		Assert.Contains("Unknown command : nope", type(console, "nope"));
		Assert.Contains("Log output saved", type(console, "saveLog"));
		Assert.Contains("Unknown command : nope", File.ReadAllText(Path.Combine(PathGameData.PathToLogDir, DebugCommandDefs.pSaveLogFileName)));
		type(console, "close");
		Assert.False(console.isVisible);

		// After a restart with the same user folder: the history and the alias are still there.
		EngineLoop.Reset();
		console = openConsole();
		Assert.Contains("alias regs listRegions", type(console, "cmdHistory"));
		Assert.Contains("SK_Region_Ashmoor", type(console, "!regs"));
	}
}
