// The result screen after a stage, and the level up, class change, chapter unlock and all clear it chains;
// then the save and the Next / Exit / back buttons. Stages are played from stage select; a win comes from thunder SP
// panels tapped on the board, a loss from one blow worth the player's HP.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ResultTests
{
	static readonly string[] ChainPopups = { "Popup_LevelUpDialog", "Popup_ClassChangeDialog", "Popup_UnLockChapterDialog", "Popup_ChapterCompleteDialog" };
	// The prefs file of the current launch; the Android calls logged before it.
	static string prefs;
	/// <summary>
	/// The call count at launch, so Reviewed() only looks at this launch's calls.
	/// </summary>
	static int callMark;

	static Menu_Result Result { get { return (Menu_Result)EL_Singleton<GUIManager>.GetInstance().GetMenu("Menu_Result"); } }
	static Player Model { get { return Result.GetComponentInChildren<Player>(); } }
	static SaveData.SaveField Save { get { return SaveData.save_field; } }

	// A new player past the tutorial; setup, then the stage (1-based) opened, chosen at stage select and started with GO.
	static void StartStage(int chapter, int stage, System.Action setup = null)
	{
		Random.seed = 1;
		prefs = TestGame.Start();
		callMark = AndroidDevice.Calls.Count;
		Save.tutorial_progress = SaveData.TUTORIAL_PROGRESS.PUZZLE;
		// Chapter and stage come in 1-based; the save is 0-based.
		Save.chapter_unlock[chapter - 1] = true;
		Save.stage_unlock[chapter - 1, stage - 1] = true;
		Save.chapter_no = chapter - 1;
		Save.stage_no = stage - 1;
		// Runs after the unlocks and before stage select opens, so stage select shows the setup's
		// save.
		if (setup != null) setup();
		TestGame.ToStageSelect();
		TestGame.Run("tap AreaPanel" + (stage - 1), "wait 1", "tap GoButton");
		ToPuzzle();
	}

	// Steps until the stage on its way takes slides; returns the log.
	static string ToPuzzle()
	{
		string log = "";
		for (int i = 0; i < 20 && (!TestGame.IsOpen("Menu_Game") || Play.Game.GetCurrentState() != Menu_Game.STATE.MAIN_PUZZLE); i++)
			log += TestGame.Run("wait 0.5");
		return log;
	}

	// Plays the stage on screen until the result opens: won with thunder SP panels (Panel.Initialize, as the board's
	// refill makes them) tapped whenever the puzzle takes a finger, or lost to one blow worth the player's HP.
	static void PlayToResult(bool win, float waitFirst = 0f)
	{
		if (waitFirst > 0f) TestGame.Run("wait " + waitFirst);
		// Up to 60 rounds of 1 s for the result to open.
		for (int i = 0; i < 60 && !TestGame.IsOpen("Menu_Result"); i++) {
			if (TestGame.IsOpen("Menu_Game") && Play.Game.GetCurrentState() == Menu_Game.STATE.MAIN_PUZZLE
				&& Play.Puzzle.GetCurrentState() == PuzzleController.STATE.PUZZLE) {
				Player player = Play.Battle.GetPlayer();
				if (win) {
					Play.Grid[0, 0].Initialize(new PanelIndex(0, 0), Panel.TYPE.THUNDER_SP);
					TestGame.Run("touch 0 0");
				} else if (player.CurrentHP > 0) player.TakeDamage(player.CurrentHP);
			}
			TestGame.Run("wait 1");
		}
	}

	// Steps until the popup opens; false when it doesn't within a few seconds.
	static bool WaitFor(string popup)
	{
		for (int i = 0; i < 40 && !TestGame.IsOpen(popup); i++) TestGame.Run("frames 5");
		return TestGame.IsOpen(popup);
	}

	// Lets the result run its chain, pressing OK on each popup; returns the popups in the order they came.
	static List<string> Settle()
	{
		List<string> seen = new List<string>();
		// Ends after 3 quiet seconds in a row, or after 30 rounds.
		for (int quiet = 0, i = 0; quiet < 3 && i < 30; i++) {
			string open = ChainPopups.FirstOrDefault(TestGame.IsOpen);
			if (open == null) {
				quiet++;
				TestGame.Run("wait 1");
				continue;
			}
			quiet = 0;
			seen.Add(open);
			TestGame.Run("wait 0.5", "tap ButtonOK", "wait 0.5");
		}
		return seen;
	}

	// Whether the review page was opened in this launch.
	static bool Reviewed()
	{
		return AndroidDevice.Calls.Skip(callMark).Contains("AppHelper.goReview()");
	}

	static bool PoseIs(Player model, string state)
	{
		// The pose is read on layer 0, whose state names carry the "Base Layer." prefix.
		return model.GetAnimator().GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash("Base Layer." + state);
	}

	static bool StarsOn(int stage, int n)
	{
		Transform panel = GameObject.Find("AreaPanel" + stage).transform;
		// A star is on when StarOn under StarOff1..3 is active.
		return Enumerable.Range(1, 3).Count(k => panel.FindChild("StarOff" + k + "/StarOn").gameObject.activeSelf) == n;
	}

	// A stage played with slides to a win shows win, the time, the score, three stars for a time within the last
	// star time, the best combo, the ranking points and NEW on the new best time, score and combo; the model takes the win pose.
	[Fact]
	public void Win_ShowsTimeScoreStarsRecordsAndWinPose()
	{
		StartStage(1, 1);
		Play.PlayUntil(() => TestGame.IsOpen("Menu_Result"));
		string show = TestGame.Run("wait 3", "show");
		Menu_Result r = Result;
		Assert.True(r.WinObject.activeSelf);
		Assert.False(r.LoseObject.activeSelf);
		int time = Save.stage_high_time[0, 0];
		Assert.InRange(time, 1, 50);
		Assert.Equal(time + " sec", r.TimeText.text);
		Assert.True(Save.exp > 0);
		Assert.Equal(Save.exp.ToString(), r.HighScoreCountText.text);
		Assert.Equal(Save.ranking_point.ToString(), r.RankingCountText.text);
		Assert.True(Save.stage_high_combo[0, 0] > 0);
		Assert.Equal(Save.stage_high_combo[0, 0].ToString(), r.MaxComboCountText.text);
		Assert.Contains("result: win, stars 3, NEW time, NEW score, NEW combo, model RESULT_WIN", show);
		Assert.True(PoseIs(Model, "ResultWin"));
		Assert.Equal("Next Stage", r.ButtonText.text);
	}

	// A loss: lose, no clear rank, the retry button; the model takes the lose pose.
	[Fact]
	public void Lose_ShowsLoseAndLosePose()
	{
		StartStage(1, 1);
		PlayToResult(false);
		string show = TestGame.Run("wait 3", "show");
		Assert.True(Result.LoseObject.activeSelf);
		Assert.False(Result.ClearRankText.gameObject.activeSelf);
		Assert.Equal("Retry", Result.ButtonText.text);
		Assert.Contains("result: lose, stars 0, model RESULT_LOSE", show);
		Assert.True(PoseIs(Model, "ResultLose"));
		Assert.False(Save.stage_clear[0, 0]);
	}

	// A slower time than the last star time gives two stars and less ranking points; no record beaten, no NEW badge.
	[Fact]
	public void SlowWin_NoRecordBeaten_TwoStarsNoBadges()
	{
		StartStage(1, 1, () => {
			Save.level = 40;
			Save.stage_clear[0, 0] = Save.stage_unlock[0, 1] = true;
			Save.stage_high_time[0, 0] = 5;
			Save.stage_high_score[0, 0] = 99999;
			Save.stage_high_combo[0, 0] = 99;
		});
		// The wait of 52 s puts the clear time past the last star time, which gives two stars.
		PlayToResult(true, 52f);
		string show = TestGame.Run("wait 3", "show");
		Assert.InRange(int.Parse(Result.TimeText.text.Split(' ')[0]), 51, 80);
		Assert.Contains("result: win, stars 2, model RESULT_WIN", show);
		Assert.Equal("99", Result.MaxComboCountText.text);
		Assert.Equal(5, Save.stage_high_time[0, 0]);
		// 20 x 1.1 = 22; three stars would give 20 x 1.2 = 24.
		Assert.Equal(22, Save.ranking_point);	// the two slimes' 20 exp x 1.1 for two stars (x 1.2 for three)
	}

	// The score goes to exp; crossing next_lv opens the level-up popup (Lv, ATK, HP before and after) with
	// SE LEVEL_UP; OK closes it; the new level is saved and kept on the next launch.
	[Fact]
	public void LevelUp_PopupShowsBeforeAndAfter_LevelKept()
	{
		// Exp 49 at level 0 is one short of the next_lv of 50.
		StartStage(1, 1, () => Save.exp = 49);
		PlayToResult(true);
		Assert.True(WaitFor("Popup_LevelUpDialog"));
		Assert.True(SoundManager.CheckPlay("LEVEL_UP"));
		Popup_LevelUpDialog p = EL_Singleton<GUIManager>.GetInstance().GetPopup("Popup_LevelUpDialog").GetComponent<Popup_LevelUpDialog>();
		// The popup shows levels 1-based: save level 0 -> 1 reads "1" -> "2".
		Assert.Equal(new[] { "1", "2", "20", "25", "100", "120" }, new[] { p.LevelBeforeString, p.LevelAfterString, p.AttackBeforeString,
			p.AttackAfterString, p.HitPointBeforeString, p.HitPointAfterString }.Select(f => f.text));
		int score = int.Parse(Result.HighScoreCountText.text);
		Assert.Equal(new[] { "Popup_LevelUpDialog" }, Settle());
		Assert.False(TestGame.IsOpen("Popup_LevelUpDialog"));
		Assert.Equal(1, Save.level);
		// The 50 of next_lv is taken off; the rest carries over.
		Assert.Equal(49 + score - 50, Save.exp);

		TestGame.Start(prefs);
		Assert.Equal(1, Save.level);
		Assert.Equal(49 + score - 50, Save.exp);
	}

	// Exp short of next_lv gives no popup; exp past two levels gives one popup from the old level to the new.
	[Fact]
	public void LevelUp_NoneWhenShort_SeveralLevelsInOnePopup()
	{
		StartStage(1, 1);
		PlayToResult(true);
		Assert.Empty(Settle());
		Assert.Equal(0, Save.level);

		// 50 + 71 - 1: one short of two levels together, so the win's score crosses both (shown
		// "1" -> "3").
		StartStage(1, 1, () => Save.exp = 50 + 71 - 1);
		PlayToResult(true);
		Assert.True(WaitFor("Popup_LevelUpDialog"));
		Popup_LevelUpDialog p = EL_Singleton<GUIManager>.GetInstance().GetPopup("Popup_LevelUpDialog").GetComponent<Popup_LevelUpDialog>();
		Assert.Equal("1", p.LevelBeforeString.text);
		Assert.Equal("3", p.LevelAfterString.text);
		Assert.Equal(new[] { "Popup_LevelUpDialog" }, Settle());
		Assert.Equal(2, Save.level);
	}

	// A level crossing a class bound (Lv 20 -> 21, 0-based 20) opens the class change popup naming the new class
	// after the level-up one, with the effect; the model is rebuilt. The win pose comes first.
	[Fact]
	public void ClassChange_NamesNewClass_RebuildsModel()
	{
		// Save level 19 -> 20, shown as Lv 20 -> 21.
		StartStage(1, 1, () => { Save.level = 19; Save.exp = 790; });
		PlayToResult(true);
		Assert.True(WaitFor("Popup_LevelUpDialog"));
		Player before = Model;
		Assert.True(PoseIs(before, "ResultWin"));
		TestGame.Run("wait 0.5", "tap ButtonOK");
		Assert.True(WaitFor("Popup_ClassChangeDialog"));
		Assert.Equal("Your class is now Knight", EL_Singleton<GUIManager>.GetInstance().GetPopup("Popup_ClassChangeDialog")
			.GetComponent<Popup_ClassChangeDialog>().MessageTextCheck.text);
		Assert.Contains(Object.FindObjectsOfType(typeof(Transform)), t => t.name == "crass_change(Clone)");
		// Unity destroys the old model at the end of the frame. After one frame the old reference
		// compares equal to null.
		TestGame.Run("frames 1");
		Assert.True(before == null);
		Assert.NotNull(Model);
		Assert.Equal(new[] { "Popup_ClassChangeDialog" }, Settle());
		// Rank 1 is the second class.
		Assert.Equal(1, EL_Singleton<BattleController>.GetInstance().GetPlayerRank(Save.level));
	}

	// The second bound (0-based 50) names the third class.
	[Fact]
	public void ClassChange_SecondBound_NamesThirdClass()
	{
		StartStage(1, 1, () => { Save.level = 49; Save.exp = 3431; });
		PlayToResult(true);
		Assert.True(WaitFor("Popup_LevelUpDialog"));
		TestGame.Run("wait 0.5", "tap ButtonOK");
		Assert.True(WaitFor("Popup_ClassChangeDialog"));
		Assert.Equal("Your class is now Hero", EL_Singleton<GUIManager>.GetInstance().GetPopup("Popup_ClassChangeDialog")
			.GetComponent<Popup_ClassChangeDialog>().MessageTextCheck.text);
	}

	// Clearing a chapter's last stage unlocks the next chapter with its popup; the first time the review page
	// opens (review_flag) and the Android side answers with one drink.
	[Fact]
	public void ChapterUnlock_PopupThenReviewOnce()
	{
		StartStage(1, 10, () => Save.level = 60);
		PlayToResult(true);
		Assert.True(WaitFor("Popup_UnLockChapterDialog"));
		Assert.Equal("Unlocked: Bee Forest", EL_Singleton<GUIManager>.GetInstance().GetPopup("Popup_UnLockChapterDialog")
			.GetComponent<Popup_UnLockChapterDialog>().MessageTextCheck.text);
		Assert.True(Save.chapter_unlock[1]);
		Assert.True(Save.stage_unlock[1, 0]);
		Assert.False(Reviewed());
		Assert.Equal(new[] { "Popup_UnLockChapterDialog" }, Settle());
		Assert.True(Reviewed());
		Assert.True(Save.review_flag);
		// The review's answer: one drink.
		Assert.Equal(1, Save.stone_num);

		// The result saved them.
		TestGame.Start(prefs);
		Assert.True(Save.review_flag);
		Assert.Equal(1, Save.stone_num);
	}

	// A later unlock opens the popup without the review; a chapter already open gives no popup.
	[Fact]
	public void ChapterUnlock_LaterNoReview_OpenChapterNoPopup()
	{
		StartStage(2, 10, () => { Save.level = 60; Save.review_flag = true; });
		PlayToResult(true);
		Assert.Equal(new[] { "Popup_UnLockChapterDialog" }, Settle());
		Assert.True(Save.chapter_unlock[2]);
		Assert.False(Reviewed());
		Assert.Equal(0, Save.stone_num);

		StartStage(1, 10, () => { Save.level = 60; Save.chapter_unlock[1] = true; });
		PlayToResult(true);
		Assert.Empty(Settle());
		// With the chapter already open, no popup is shown and review_flag stays false.
		Assert.False(Save.review_flag);
	}

	// Winning chapter 5 stage 10 opens the all-clear popup once (completeFlag); Next then goes to stage select.
	[Fact]
	public void AllClear_PopupOnce()
	{
		StartStage(5, 10, () => Save.level = 60);
		PlayToResult(true);
		Assert.Equal(new[] { "Popup_ChapterCompleteDialog" }, Settle());
		Assert.True(Save.completeFlag);
		Assert.Equal("Stage Select", Result.ButtonText.text);

		StartStage(5, 10, () => { Save.level = 60; Save.completeFlag = true; });
		PlayToResult(true);
		Assert.Empty(Settle());
	}

	// A loss on chapter 5 stage 10 is no all clear.
	[Fact]
	public void AllClear_NotOnLoss()
	{
		StartStage(5, 10, () => Save.level = 60);
		PlayToResult(false);
		Assert.Empty(Settle());
		Assert.False(Save.completeFlag);
	}

	// Next after a win that opened the next stage starts it for one point.
	[Fact]
	public void Next_AfterWinWithNewStage_StartsIt()
	{
		StartStage(1, 1);
		PlayToResult(true);
		Settle();
		// 5 points minus the one spent on the first start.
		Assert.Equal(4, Save.command_point);
		string log = TestGame.Run("tap NextButton", "wait 2") + ToPuzzle();
		Assert.Contains("[open Menu_Game]", log);
		Assert.Equal(3, Save.command_point);
		Assert.Equal(0, Save.chapter_no);
		Assert.Equal(1, Save.stage_no);
		Assert.Contains("stage 1-2: MAIN_PUZZLE", TestGame.Run("show"));
	}

	// Next after a win whose next stage was already open goes to stage select (no point); after a loss it retries.
	[Fact]
	public void Next_WinOnLastOpenToStageSelect_LossRetries()
	{
		StartStage(1, 1, () => { Save.stage_clear[0, 0] = Save.stage_unlock[0, 1] = true; });
		PlayToResult(true);
		Settle();
		Assert.Equal("Stage Select", Result.ButtonText.text);
		string log = TestGame.Run("tap NextButton", "wait 3");
		Assert.Contains("[open Menu_StageSelect]", log);
		// Going to stage select spends no point.
		Assert.Equal(4, Save.command_point);

		StartStage(1, 1);
		PlayToResult(false);
		Settle();
		log = TestGame.Run("tap NextButton", "wait 2") + ToPuzzle();
		Assert.Contains("[open Menu_Game]", log);
		Assert.Equal(3, Save.command_point);
		Assert.Contains("stage 1-1: MAIN_PUZZLE", TestGame.Run("show"));
	}

	// ExitButton goes to stage select, which shows the new stars and the newly opened stage; so does the back key.
	[Fact]
	public void ExitAndBack_ToStageSelect_ShowsStarsAndOpenedStage()
	{
		StartStage(1, 1);
		PlayToResult(true);
		Settle();
		string log = TestGame.Run("tap ExitButton", "wait 3");
		Assert.Contains("[open Menu_StageSelect]", log);
		Assert.False(TestGame.IsOpen("Menu_Result"));
		Assert.True(StarsOn(0, 3));
		Assert.False(GameObject.Find("AreaPanel1").transform.FindChild("Lock").gameObject.activeSelf);
		Assert.True(GameObject.Find("AreaPanel2").transform.FindChild("Lock").gameObject.activeSelf);
		Assert.Equal(4, Save.command_point);

		StartStage(1, 1);
		PlayToResult(false);
		Settle();
		Assert.Contains("[open Menu_StageSelect]", TestGame.Run("back", "wait 3"));
		Assert.True(StarsOn(0, 0));
	}

	// No points: Next offers the free drink once, then "use a drink?" (Yes fills the points), then Next plays.
	[Fact]
	public void Next_NoPoints_FreeDrinkThenUseDrink()
	{
		// One point, spent by this start, leaves none for Next.
		StartStage(1, 1, () => SaveData.SetCommandPoint(1));
		PlayToResult(false);
		Settle();
		TestGame.Run("tap NextButton", "wait 1");
		Assert.True(TestGame.IsOpen("Popup_CommonDialog"));
		TestGame.Run("tap ButtonOK", "wait 1");
		Assert.True(Save.drinkrewardFlag);
		Assert.Equal(1, Save.stone_num);
		Assert.True(TestGame.IsOpen("Menu_Result"));

		TestGame.Run("tap NextButton", "wait 1", "tap ButtonYes", "wait 1");
		Assert.Equal(0, Save.stone_num);
		// Yes turned the one drink into full points: stone 1 -> 0, points 0 -> 5.
		Assert.Equal(5, Save.command_point);
		Assert.Contains("[open Menu_Game]", TestGame.Run("tap NextButton", "wait 2"));
		Assert.Equal(4, Save.command_point);
	}

	// Next with no points and no drinks offers the shop; No changes nothing, Yes opens Menu_Shop.
	[Fact]
	public void Next_NoPointsNoDrinks_OffersShop()
	{
		StartStage(1, 1, () => { SaveData.SetCommandPoint(1); Save.drinkrewardFlag = true; });
		PlayToResult(false);
		Settle();
		TestGame.Run("tap NextButton", "wait 1");
		Assert.Contains("Out of CP", TestGame.Run("show"));
		TestGame.Run("tap ButtonNo", "wait 1");
		Assert.False(TestGame.IsOpen("Popup_CommonDialog"));
		Assert.True(TestGame.IsOpen("Menu_Result"));
		Assert.Equal(0, Save.command_point);
		Assert.Equal(0, Save.stone_num);

		string log = TestGame.Run("tap NextButton", "wait 1", "tap ButtonYes", "wait 3");
		Assert.Contains("[open Menu_Shop]", log);
		Assert.False(TestGame.IsOpen("Menu_Game"));
	}
}
