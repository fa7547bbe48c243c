// Shared by the tests: starts the host's scene with a prefs file of its own and runs typed commands, as the
// program does.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
	// A new launch with the given prefs file (a new temp file when none); returns its path.
	public static string Start(string prefs = null)
	{
		// A new GUID name per launch, in "N" form (no hyphens), keeps tests' saves apart.
		prefs = prefs ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".json");
		// As the program does: the game's ranking requests go to the stand-in server on this machine.
		Property.ApiUrl = RankingServer.Start();
		GameScene.Build(prefs);
		// 60 frames (2 s) brings up the title.
		Shell.Exec("frames 60");
		return prefs;
	}

	// Runs the lines; returns all they printed.
	public static string Run(params string[] lines)
	{
		// The lines run one by one in order, and their output is joined in that order.
		return string.Concat(lines.Select(Shell.Exec));
	}

	// Whether the menu or popup of that name is open.
	public static bool IsOpen(string name)
	{
		GUIManager gm = EL_Singleton<GUIManager>.GetInstance();
		// Menus are looked up first, then popups. One name serves both.
		EX2D_GUIController c = gm.GetMenu(name) ?? gm.GetPopup(name);
		// A controller that exists but is hidden counts as closed.
		return c != null && c.gameObject.activeSelf;
	}

	// From the title to stage select: tap, then close the login bonus and its dialog when they come.
	public static string ToStageSelect()
	{
		string log = Run("wait 2", "tap", "wait 3");
		// At most 8 rounds. It gives up without failing, and callers' assertions report it. The
		// log keeps every open and close for them to check.
		for (int i = 0; i < 8 && (!IsOpen("Menu_StageSelect") || GameManager.CheckForce()); i++)
			log += Run(IsOpen("Popup_LoginBonus") ? "tap BackGround" : IsOpen("Popup_CommonDialog") ? "tap ButtonOK" : "wait 1", "wait 1");
		return log;
	}
}
