// Stand-in for the Unity player on the phone: loads the scene, steps its first frames, then runs typed commands
// (one a line from standard input) and prints what each did; "quit" or the end of input ends it.
using System;
using System.IO;
using UnityEngine;

static class Program
{
	static void Main()
	{
		string prefs = Environment.GetEnvironmentVariable("GAME_PREFS");
		if (string.IsNullOrEmpty(prefs)) prefs = Path.Combine(AppContext.BaseDirectory, "playerprefs.json");
		string url = RankingServer.Start();
		string setting = Environment.GetEnvironmentVariable("RANKING_URL");
		Property.ApiUrl = string.IsNullOrEmpty(setting) ? url : setting;
		GameScene.Build(prefs);
		Console.Write(Shell.Exec("frames 60"));
		bool prompt = !Console.IsInputRedirected;
		while (!EngineLoop.QuitRequested) {
			if (prompt) Console.Write("> ");
			string line = Console.ReadLine();
			// The end of input closes the app as the phone would.
			Console.Write(Shell.Exec(line ?? "quit"));
		}
		RankingServer.Stop();
	}
}
