// The start: `dotnet run --project host [dataRoot [userDir]]` boots the game, then reads one user action a line
// from standard input (see GameHost.act) until `quit`, the end of input, or the game quits.
// Setting: WARGAME_NEWS_FEED points the main menu's news feed at another address on this machine.
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		// WARGAME_NEWS_FEED: the news feed's address on this machine (a file:// URL or a local server) instead of the shipped one
		GameHost.newsFeedUrl = Environment.GetEnvironmentVariable("WARGAME_NEWS_FEED");
		GameHost.boot(args.Length > 0 ? args[0] : null, args.Length > 1 ? args[1] : null);
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			if (!GameHost.act(line)) break;
		}
		return 0;
	}
}
