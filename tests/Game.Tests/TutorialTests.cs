// The tutorial on a new player's first stage, played with the host's plain commands.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests
{
	/// <summary>
	/// The instance is fetched on each use rather than kept.
	/// </summary>
	static GUIManager Gui { get { return EL_Singleton<GUIManager>.GetInstance(); } }

	// The tutorial dialog up now, as "mode: caption"; null when none.
	static string Dialog()
	{
		if (!TestGame.IsOpen("Popup_CommonDialog")) return null;
		Popup_CommonDialog d = (Popup_CommonDialog)Gui.GetPopup("Popup_CommonDialog");
		// The background being shown is what tells Tutorial02 from Tutorial02_NonBackground.
		if (d.MessageDialog.activeSelf) return (d.BackGround.gameObject.activeSelf ? "Tutorial02: " : "Tutorial02_NonBackground: ") + d.HeaderTextMessage.text;
		if (d.Tips00.activeSelf || d.Tips01.activeSelf) return (d.Tips00.activeSelf ? "Tips00: " : "Tips01: ") + d.TipsTextCheck.text;
		// Any other dialog counts as Tutorial01.
		return "Tutorial01: " + d.HeaderTextCheck.text;
	}

	static string Caption(string mode, Message.Common_msg key)
	{
		return mode + ": " + Gui.GetMessage(key);
	}

	static string Last(string log)
	{
		// Trim drops the trailing newline, so Last is the final printed line and not an empty one.
		return log.Trim().Split('\n').Last();
	}

	// The job: dialogs with the finger and masks, the two slides (gauge, attack), the tips, the thunder SP kill, the run
	// on, END; then the stage plays on as a normal one, the result saves the progress and the next start has no tutorial.
	[Fact]
	public void FirstStage_TutorialLeadsToTheKill_SavedWithTheResult()
	{
		Play.StartStage(false);
		// Kept so the restart below reopens this same save.
		string prefs = PlayerPrefs.FilePath;
		Enemy first = MapController.GetInstance().GetNextEnemy();
		Assert.Equal(Caption("Tutorial01", Message.Common_msg.TUTORIAL_START_CAPTION), Dialog());
		Assert.Equal(BattleController.STATE.TUTORIAL, Play.Battle.GetCurrentState());

		TestGame.Run("wait 1", "tap ButtonOK", "wait 1");
		Assert.Equal(Caption("Tutorial02_NonBackground", Message.Common_msg.TUTORIAL_MOVE_ONE_CAPTION), Dialog());
		Assert.Contains("tutorial: finger on 4,3, black mask (four panels)", TestGame.Run("show"));
		Assert.Equal("slid 4,3 to 3,3", Last(TestGame.Run("swipe 4 3 left")));
		// Sliding 4,3 to 3,3 leaves fire in columns 1 to 3 of row 3.
		Assert.All(new[] { 1, 2, 3 }, x => Assert.Equal(Panel.TYPE.FIRE, Play.Grid[x, 3].Type));
		TestGame.Run("wait 1");
		Assert.True(Play.Battle.PlayerAttackGauge.GetValue() > 0f);

		Assert.Equal(Caption("Tutorial02_NonBackground", Message.Common_msg.TUTORIAL_MOVE_LINE_CAPTION), Dialog());
		Assert.Contains("tutorial: finger on 0,3, black mask (five panels)", TestGame.Run("show"));
		Assert.Equal("slid 0,3 to 1,3", Last(TestGame.Run("swipe 0 3 right")));
		// Four columns of three go at once.
		Assert.All(Enumerable.Range(1, 4), x => Assert.All(new[] { 1, 2, 3 }, y => Assert.NotEqual(Panel.ERASE_STATE.NONE, Play.Grid[x, y].EraseState)));
		TestGame.Run("wait 1");
		Assert.Equal(Player.STATE.BATTLE, Play.Battle.GetPlayer().GetCurrentState());
		Assert.True(first.CurrentHP < first.MaxHP);

		TestGame.Run("wait 3");
		Assert.Equal(Caption("Tips00", Message.Common_msg.TUTORIAL_ATTACKGAUGE_CAPTION), Dialog());
		TestGame.Run("tap ButtonOK", "wait 1");
		Assert.Equal(Caption("Tips01", Message.Common_msg.TUTORIAL_MONS_ATTACKGAUGE_CAPTION), Dialog());
		TestGame.Run("tap ButtonOK", "wait 1");
		Assert.Equal(Caption("Tutorial02_NonBackground", Message.Common_msg.TUTORIAL_SP_ATTACK_CAPTION), Dialog());
		Assert.Equal(Panel.TYPE.THUNDER_SP, Play.Grid[3, 2].Type);
		Assert.Contains("tutorial: finger on 3,2", TestGame.Run("show"));

		TestGame.Run("touch 3 2", "wait 4");
		Assert.Equal(0, first.CurrentHP);
		Assert.Equal(1, Play.Battle.DefeatEnemyChainNum);
		Assert.Equal(Player.STATE.RUN, Play.Battle.GetPlayer().GetCurrentState());
		Assert.Equal(Caption("Tutorial01", Message.Common_msg.TUTORIAL_END_CAPTION), Dialog());
		// Progress stays NONE until the END dialog is closed.
		Assert.Equal(SaveData.TUTORIAL_PROGRESS.NONE, SaveData.save_field.tutorial_progress);

		TestGame.Run("tap ButtonOK", "wait 1");
		Assert.Equal(SaveData.TUTORIAL_PROGRESS.PUZZLE, SaveData.save_field.tutorial_progress);
		Assert.Equal(PuzzleController.STATE.PUZZLE, Play.Puzzle.GetCurrentState());
		Assert.Equal(BattleController.STATE.BATTLE, Play.Battle.GetCurrentState());
		Assert.DoesNotContain("tutorial:", TestGame.Run("show"));

		// Not saved yet: the stage plays on to its result, which saves it.
		Assert.False(File.Exists(prefs) && File.ReadAllText(prefs).Contains("\"tutorial_progress\":1"));
		Play.PlayUntil(() => TestGame.IsOpen("Menu_Result"));
		Assert.True(TestGame.IsOpen("Menu_Result"));
		TestGame.Start(prefs);
		Assert.Equal(SaveData.TUTORIAL_PROGRESS.PUZZLE, SaveData.save_field.tutorial_progress);

		// The second start of the first stage has no tutorial.
		TestGame.ToStageSelect();
		// The wait covers the fade and the stage start.
		TestGame.Run("tap AreaPanel0", "wait 1", "tap GoButton", "wait 5");
		Assert.Equal(PuzzleController.STATE.PUZZLE, Play.Puzzle.GetCurrentState());
		Assert.Equal(BattleController.STATE.BATTLE, Play.Battle.GetCurrentState());
		Assert.Null(Dialog());
	}

	// While it waits for the marked panel, a slide of another one is ignored; the marked one still goes.
	[Fact]
	public void WaitingForTheMarkedPanel_AnotherSlide_IsIgnored()
	{
		Play.StartStage(false);
		TestGame.Run("wait 1", "tap ButtonOK", "wait 1");
		string[] board = Play.Rows();
		// 3,4 is not the marked panel, so the board is compared row by row and must be unchanged.
		Assert.Equal("nothing moved", Last(TestGame.Run("swipe 3 4 down")));
		Assert.Equal(board, Play.Rows());
		Assert.Equal(Caption("Tutorial02_NonBackground", Message.Common_msg.TUTORIAL_MOVE_ONE_CAPTION), Dialog());
		Assert.Equal("slid 4,3 to 3,3", Last(TestGame.Run("swipe 4 3 left")));
	}
}
