// Stage select. Chapter and stage choice, the score view, GO, command points and their recovery, drinks,
// the zero-point offers and the login bonus. Time passes through the host's "later" (the saved times go back).
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StageSelectTests : IDisposable
{
	/// <summary>
	/// Path of this test's own prefs file. The constructor creates it and Dispose deletes it, so no
	/// save state carries over between tests.
	/// </summary>
	string prefs;

	// A new device, the title on screen.
	public StageSelectTests()
	{
		// Each test starts from an empty save, which is why the tests set the save fields they
		// rely on before opening stage select.
		prefs = TestGame.Start();
	}

	public void Dispose()
	{
		// File.Delete does not throw when the file was never written.
		File.Delete(prefs);
	}

	/// <summary>
	/// This reads SaveData.save_field on every use, so it follows the field after NextDay starts a
	/// new launch.
	/// </summary>
	static SaveData.SaveField Save { get { return SaveData.save_field; } }

	// A part of a menu under GUI/Layer_500, shown or not.
	static GameObject Part(string path)
	{
		// Transform.FindChild returns null for a wrong path, so a mistyped path fails here with a
		// NullReferenceException rather than at the assertion.
		return GameScene.GuiRoot.FindChild("Layer_500/" + path).gameObject;
	}

	static string Text(string path)
	{
		return Part(path).GetComponent<exSpriteFont>().text;
	}

	static string DialogText()
	{
		Transform t = GameScene.GuiRoot.FindChild("Layer_600/Popup_CommonDialog/Frame");
		foreach (exSpriteFont f in t.GetComponentsInChildren<exSpriteFont>())
			if (f.name == "MessageText") return f.text;
		// Returning null makes Assert.Contains fail when no dialog message is up.
		return null;
	}

	// Steps frames until done (the dialog's close animation), at most 3 s.
	static void Until(Func<bool> done)
	{
		// 90 frames is 3 s at 30 frames a second. It returns quietly when time runs out, and the
		// caller's next assertion reports the failure.
		for (int i = 0; i < 90 && !done(); i++) TestGame.Run("frames 1");
	}

	// The progress of a player who has cleared 1-1 in 70 s (1234 points, combo 7) and reached chapter 2 and stage 1-6.
	static void Played()
	{
		// PUZZLE is the progress saved after the tutorial ends, so stages start without it.
		Save.tutorial_progress = SaveData.TUTORIAL_PROGRESS.PUZZLE;
		Save.chapter_unlock[1] = true;
		Save.stage_unlock[0, 1] = true;
		// Indices are [chapter, stage] from zero, so [0, 5] is stage 1-6.
		Save.stage_unlock[0, 5] = true;
		Save.stage_unlock[1, 0] = true;
		Save.stage_clear[0, 0] = true;
		// With star times of 120, 80 and 50 s, a 70 s time earns two stars, as checked below.
		Save.stage_high_time[0, 0] = 70;
		Save.stage_high_score[0, 0] = 1234;
		Save.stage_high_combo[0, 0] = 7;
	}

	// Arrows change chapter and page the stages; an open stage shows its score view; CancelButton goes back.
	[Fact]
	public void ChapterAndStage_ArrowsPagesScoreViewCancel()
	{
		Played();
		TestGame.ToStageSelect();
		// The wait covers the chapter slide before the chapter number is read.
		TestGame.Run("tap StageArrowRight", "wait 2");
		Assert.Equal(1, Save.chapter_no);
		Assert.StartsWith("Chapter 2\nBee Forest", Text("Menu_StageSelect/ChapterName"));
		TestGame.Run("tap StageArrowLeft", "wait 2");
		Assert.Equal(0, Save.chapter_no);

		TestGame.Run("tap AreaArrowRight", "wait 1");
		// Stages page by five. From stage 0 the arrow lands on index 5, shows AreaPanel5, and
		// focuses the second page mark.
		Assert.Equal(5, Save.stage_no);
		Assert.True(Part("Menu_StageSelect/MenuStage/AreaPanel5").activeSelf);
		Assert.False(Part("Menu_StageSelect/MenuStage/AreaPanel0").activeSelf);
		Assert.True(Part("Menu_StageSelect/MenuStage/PageArround2/Forcus").activeSelf);
		TestGame.Run("tap AreaArrowLeft", "wait 1");
		Assert.True(Part("Menu_StageSelect/MenuStage/AreaPanel0").activeSelf);

		TestGame.Run("tap AreaPanel0", "wait 1");
		// The score view adds "-" and the stage number to the chapter name. CancelButton drops it
		// again.
		Assert.Equal("Chapter 1\nGreen Meadow-1", Text("Menu_StageSelect/ChapterName"));
		Assert.Equal("70 sec", Text("Menu_StageSelect/MenuScore/TimeText"));
		Assert.Equal("7", Text("Menu_StageSelect/MenuScore/MaxComboCountText"));
		Assert.Equal("1234", Text("Menu_StageSelect/MenuScore/HighScoreCountText"));
		Assert.True(Part("Menu_StageSelect/MenuScore/Star02On").activeSelf);
		Assert.False(Part("Menu_StageSelect/MenuScore/Star03On").activeSelf);

		TestGame.Run("tap CancelButton", "wait 1");
		Assert.Equal("Chapter 1\nGreen Meadow", Text("Menu_StageSelect/ChapterName"));
		Assert.True(Part("Menu_StageSelect/StageArrowRight").activeSelf);
	}

	// The status panel's class-change pop: opened a second time, it is done only once that opening ends.
	[Fact]
	public void StatusPanel_SecondClassChangePop_DoneWhenOpened()
	{
		TestGame.ToStageSelect();
		PlayerStatus status = Part("Menu_StageSelect").GetComponentInChildren<PlayerStatus>();
		status.ReqClassChangeOpen();
		TestGame.Run("wait 1");
		Assert.True(status.CheckClassChangeOpen());
		status.ReqClassChangeClose();
		TestGame.Run("wait 3");
		status.ReqClassChangeOpen();
		// Right after the second request the pop is not yet done. It takes a frame run to get
		// there.
		Assert.False(status.CheckClassChangeOpen());
		TestGame.Run("wait 1");
		Assert.True(status.CheckClassChangeOpen());
	}

	// Toward a locked chapter: no arrow, and a swipe is refused.
	[Fact]
	public void Chapter_LockedChapterRefused()
	{
		TestGame.ToStageSelect();
		Assert.False(Part("Menu_StageSelect/StageArrowRight").activeSelf);
		Assert.False(Part("Menu_StageSelect/StageArrowLeft").activeSelf);
		// The shell prints "no swipe panel" when the panel is missing. Ruling that out means the
		// swipe landed, so the refusal comes from the game.
		Assert.DoesNotContain("no swipe panel", TestGame.Run("swipe StagePanel left", "wait 1"));
		Assert.Equal(0, Save.chapter_no);
		Assert.False(SoundManager.CheckPlay("PUZZLE_SLIDE"));
		Assert.StartsWith("Chapter 1", Text("Menu_StageSelect/ChapterName"));
	}

	// A swipe on the chapter panel changes chapter (SE PUZZLE_SLIDE): finger to the left, the next chapter.
	[Fact]
	public void Chapter_SwipeChangesChapter()
	{
		Played();
		TestGame.ToStageSelect();
		TestGame.Run("swipe StagePanel left");
		Assert.True(SoundManager.CheckPlay("PUZZLE_SLIDE"));
		TestGame.Run("wait 2");
		Assert.Equal(1, Save.chapter_no);
		Assert.StartsWith("Chapter 2", Text("Menu_StageSelect/ChapterName"));
		TestGame.Run("swipe StagePanel right", "wait 2");
		Assert.Equal(0, Save.chapter_no);
	}

	// A locked stage (its Lock shown) refuses a tap with SE CANCEL; no score view.
	[Fact]
	public void Stage_LockedRefusesTap()
	{
		TestGame.ToStageSelect();
		Assert.True(Part("Menu_StageSelect/MenuStage/AreaPanel1/Lock").activeSelf);
		TestGame.Run("tap AreaPanel1");
		// The SE is checked right after the tap, before the wait lets it end.
		Assert.True(SoundManager.CheckPlay("CANCEL"));
		TestGame.Run("wait 1");
		Assert.Equal("Chapter 1\nGreen Meadow", Text("Menu_StageSelect/ChapterName"));
		TestGame.Run("tap AreaPanel0");
		Assert.True(SoundManager.CheckPlay("DECIDE"));
	}

	// Stars from StageData's star times for 1-1 (120, 80, 50 s); none before a clear.
	[Theory]
	[InlineData(true, 45, 3)]
	[InlineData(true, 80, 2)]
	[InlineData(true, 100, 1)]
	[InlineData(true, 500, 1)]
	[InlineData(false, 9999, 0)]
	public void ScoreView_StarsFromStarTimes(bool cleared, int time, int stars)
	{
		Save.stage_clear[0, 0] = cleared;
		Save.stage_high_time[0, 0] = time;
		TestGame.ToStageSelect();
		TestGame.Run("tap AreaPanel0", "wait 1");
		int shown = 0;
		foreach (string s in new[] { "Star01On", "Star02On", "Star03On" })
			if (Part("Menu_StageSelect/MenuScore/" + s).activeSelf) shown++;
		Assert.Equal(stars, shown);
		// The best time only once cleared.
		Assert.Equal(cleared, Part("Menu_StageSelect/MenuScore/TimeText").activeSelf);
	}

	// The back key leaves the score view too.
	[Fact]
	public void ScoreView_BackKeyGoesBack()
	{
		TestGame.ToStageSelect();
		TestGame.Run("tap AreaPanel0", "wait 1", "back", "wait 1");
		Assert.Equal("Chapter 1\nGreen Meadow", Text("Menu_StageSelect/ChapterName"));
		Assert.True(TestGame.IsOpen("Menu_StageSelect"));
	}

	// GO spends a point, fades out and opens Menu_Game with the chosen chapter and stage saved.
	[Fact]
	public void Go_SpendsPointAndOpensGameWithTheStage()
	{
		Played();
		TestGame.ToStageSelect();
		string log = TestGame.Run("tap AreaArrowRight", "wait 1", "tap AreaPanel5", "wait 1", "tap GoButton", "wait 3");
		Assert.Contains("[open Menu_Game]", log);
		Assert.Contains("[close Menu_StageSelect]", log);
		// A new save starts at 5 points, so one GO leaves 4.
		Assert.Equal(4, Save.command_point);
		Assert.Equal(0, Save.chapter_no);
		Assert.Equal(5, Save.stage_no);
	}

	// One point back every 7 minutes up to 5; the header shows the points, the time to the next one, the drinks.
	[Fact]
	public void CommandPoints_OneBackEvery7Minutes_HeaderShowsThem()
	{
		Save.command_point = 3;
		Save.stone_num = 2;
		TestGame.ToStageSelect();
		Assert.Equal("CP 3/5", Text("Menu_Common/BoardTop/HitPointText"));
		Assert.Equal("x2", Text("Menu_Common/BoardTop/StoneText"));
		// Six minutes gives nothing. The seventh completes the step.
		TestGame.Run("later 6");
		Assert.Equal(3, Save.command_point);
		TestGame.Run("later 1");
		Assert.Equal(4, Save.command_point);
		Assert.Equal("CP 4/5", Text("Menu_Common/BoardTop/HitPointText"));
		// The next point in 7 minutes: 7:00 less the frames since.
		Assert.Contains(Text("Menu_Common/BoardTop/HitPointTimeText"), new[] { "07:00", "06:59" });
		TestGame.Run("later 3");
		Assert.Contains(Text("Menu_Common/BoardTop/HitPointTimeText"), new[] { "04:00", "03:59" });
	}

	// Points come back by whole 7-minute steps and stop at 5.
	[Theory]
	[InlineData(0, 15, 2)]
	[InlineData(1, 29, 5)]
	[InlineData(2, 600, 5)]
	public void CommandPoints_WholeStepsUpTo5(int points, int minutes, int after)
	{
		Save.command_point = points;
		TestGame.ToStageSelect();
		TestGame.Run("later " + minutes);
		Assert.Equal(after, Save.command_point);
		Assert.Equal("CP " + after + "/5", Text("Menu_Common/BoardTop/HitPointText"));
	}

	// At 0 points GO offers, in order: a free drink once, then "use a drink?", then "buy?" which opens the shop.
	[Fact]
	public void ZeroPoints_FreeDrinkThenUseThenBuy()
	{
		// drinkrewardFlag starts false and there are no drinks, so the free drink comes first.
		Save.command_point = 0;
		TestGame.ToStageSelect();
		TestGame.Run("tap AreaPanel0", "wait 1", "tap GoButton", "wait 1");
		Assert.True(TestGame.IsOpen("Popup_CommonDialog"));
		Assert.Contains("free Drink", DialogText());
		TestGame.Run("tap ButtonOK", "wait 1");
		Assert.Equal(1, Save.stone_num);
		Assert.True(Save.drinkrewardFlag);
		// The free drink is only given, not used, so the points stay at 0.
		Assert.Equal(0, Save.command_point);

		TestGame.Run("tap GoButton", "wait 1");
		Assert.Contains("refill your CP", DialogText());
		TestGame.Run("tap ButtonYes");
		// The refill runs over frames.
		Until(() => Save.command_point == 5);
		Assert.True(SoundManager.CheckPlay("HP_RECOVERY"));
		Assert.Equal(0, Save.stone_num);

		Save.command_point = 0;
		// The wait lets the previous dialog close before GO is tapped again.
		TestGame.Run("wait 1", "tap GoButton", "wait 1");
		Assert.Contains("Buy Drinks", DialogText());
		string log = TestGame.Run("tap ButtonYes", "wait 3");
		Assert.Contains("[open Menu_Shop]", log);
		Assert.Contains("[close Menu_StageSelect]", log);
		Assert.False(TestGame.IsOpen("Menu_Game"));
	}

	// GO with no points and no drinks, "buy?" declined: nothing changes, no game, no shop.
	[Fact]
	public void ZeroPoints_NoDrinks_DeclineBuy_NothingChanges()
	{
		Save.command_point = 0;
		// With the free drink already taken and no drinks left, only "buy?" remains.
		Save.drinkrewardFlag = true;
		TestGame.ToStageSelect();
		string log = TestGame.Run("tap AreaPanel0", "wait 1", "tap GoButton", "wait 1", "tap ButtonNo", "wait 3");
		Assert.DoesNotContain("Menu_Shop", log);
		Assert.DoesNotContain("Menu_Game", log);
		Assert.Equal(0, Save.command_point);
		Assert.Equal(0, Save.stone_num);
		// Still on the score view, and GO asks again.
		TestGame.Run("tap GoButton", "wait 1");
		Assert.Contains("Buy Drinks", DialogText());
	}

	// Declining the drink at 0 points keeps both.
	[Fact]
	public void ZeroPoints_DeclineDrink_KeepsIt()
	{
		Save.command_point = 0;
		// One drink in hand makes GO ask "use a drink?" rather than "buy?".
		Save.drinkrewardFlag = true;
		Save.stone_num = 1;
		TestGame.ToStageSelect();
		string log = TestGame.Run("tap AreaPanel0", "wait 1", "tap GoButton", "wait 1", "tap ButtonNo", "wait 3");
		Assert.DoesNotContain("Menu_Game", log);
		Assert.Equal(0, Save.command_point);
		Assert.Equal(1, Save.stone_num);
	}

	// The header's item button with drinks and points < 5: Yes takes a drink and fills the points to 5.
	[Fact]
	public void ItemButton_YesDrinksAndFillsPoints()
	{
		Save.command_point = 2;
		Save.stone_num = 2;
		TestGame.ToStageSelect();
		TestGame.Run("tap RevivalItem", "wait 1");
		Assert.True(TestGame.IsOpen("Popup_CommonDialog"));
		TestGame.Run("tap ButtonYes");
		Until(() => Save.command_point == 5);
		Assert.True(SoundManager.CheckPlay("HP_RECOVERY"));
		TestGame.Run("wait 1");
		Assert.Equal(1, Save.stone_num);
		Assert.Equal("CP 5/5", Text("Menu_Common/BoardTop/HitPointText"));
		Assert.Equal("x1", Text("Menu_Common/BoardTop/StoneText"));
	}

	// No changes nothing; with full points or no drinks the button asks nothing.
	[Theory]
	[InlineData(2, 2, true)]
	[InlineData(5, 2, false)]
	[InlineData(2, 0, false)]
	public void ItemButton_NoOrNothingToDo_ChangesNothing(int points, int drinks, bool asks)
	{
		Save.command_point = points;
		Save.stone_num = drinks;
		TestGame.ToStageSelect();
		TestGame.Run("tap RevivalItem", "wait 1");
		Assert.Equal(asks, TestGame.IsOpen("Popup_CommonDialog"));
		if (asks) TestGame.Run("tap ButtonNo", "wait 1");
		Assert.Equal(points, Save.command_point);
		Assert.Equal(drinks, Save.stone_num);
	}

	// Opens the next launch one day later, up to the title.
	void NextDay()
	{
		// 1440 minutes is one day. Quitting and starting again with the same prefs file keeps the
		// save.
		TestGame.Run("later 1440", "quit");
		TestGame.Start(prefs);
	}

	// On a new day the counter moves on; stage select claims day 2: a drink, the card with two stamps, "got 1".
	[Fact]
	public void LoginBonus_NextDay_StampAndDrink()
	{
		string log = TestGame.Run("wait 2", "tap", "wait 4");
		Assert.Contains("[open Popup_LoginBonus]", log);
		Assert.Contains("stamps: 1\n", TestGame.Run("show").Replace("\r", ""));
		TestGame.ToStageSelect();
		// Day 1 stamps the card but gives no drink.
		Assert.Equal(0, Save.stone_num);

		NextDay();
		Assert.Equal(2, Save.login_count);
		log = TestGame.Run("wait 2", "tap", "wait 4");
		Assert.Contains("[open Popup_LoginBonus]", log);
		Assert.Contains("stamps: 1 2\n", TestGame.Run("show").Replace("\r", ""));
		// The day's flag and the drink are both set while the card is still up, before its dialog.
		Assert.True(Save.login_bonus_flag[2]);
		Assert.Equal(1, Save.stone_num);
		log = TestGame.Run("tap BackGround", "wait 2");
		Assert.Contains("[open Popup_CommonDialog]", log);
		Assert.Contains("received 1 Drinks", DialogText());
		TestGame.Run("tap ButtonOK", "wait 1");
		// ToStageSelect also waits while CheckForce is true, so false here means the screen takes
		// input again.
		Assert.False(GameManager.CheckForce());
	}

	// Drinks on days 2, 5 and 7 (1, 2, 3); the card ends after day 7.
	[Fact]
	public void LoginBonus_WeekGivesDrinksOnDays2_5_7()
	{
		TestGame.ToStageSelect();
		// The array is indexed by day. Days 0, 1 and 8 stay 0.
		int[] drinks = new int[9];
		for (int day = 2; day <= 8; day++) {
			NextDay();
			int before = Save.stone_num;
			string log = TestGame.ToStageSelect();
			drinks[day] = Save.stone_num - before;
			// Day 8 is past the week, so no card opens.
			Assert.Equal(day < 8, log.Contains("[open Popup_LoginBonus]"));
			Assert.Equal(drinks[day] > 0, log.Contains("[open Popup_CommonDialog]"));
		}
		// Over the week that is 1 + 2 + 3 = 6 drinks.
		Assert.Equal(new[] { 0, 0, 1, 0, 0, 2, 0, 3, 0 }, drinks);
	}

	// The same day gives nothing twice, across a new launch or a pause and resume.
	[Fact]
	public void LoginBonus_SameDayNothingTwice()
	{
		TestGame.ToStageSelect();
		NextDay();
		TestGame.ToStageSelect();
		Assert.Equal(1, Save.stone_num);

		TestGame.Run("quit");
		TestGame.Start(prefs);
		// A pause and resume on the same day must not claim again.
		string log = TestGame.ToStageSelect() + TestGame.Run("pause", "resume", "wait 1");
		Assert.DoesNotContain("Popup_LoginBonus", log);
		Assert.Equal(2, Save.login_count);
		Assert.Equal(1, Save.stone_num);
	}

	// A day that turns during a stage: back at stage select the card, then the "got 1" dialog, then input.
	[Fact]
	public void LoginBonus_AfterAStage_DialogFollowsTheCard()
	{
		Play.StartStage();
		// Two thunder SP kills end the stage. The corner panel is set again before each touch.
		for (int kill = 0; kill < 2; kill++) {
			Play.Grid[0, 0].Initialize(new PanelIndex(0, 0), Panel.TYPE.THUNDER_SP);
			TestGame.Run("touch 0 0", "wait 4");
		}
		TestGame.Run("wait 15");
		Assert.True(TestGame.IsOpen("Menu_Result"));
		// The day turns while the result is up. The resume comes before leaving it.
		TestGame.Run("later 1440", "pause", "resume", "tap ExitButton", "wait 8");
		Assert.True(TestGame.IsOpen("Popup_LoginBonus"));
		Assert.Equal(1, Save.stone_num);
		string log = TestGame.Run("tap BackGround", "wait 2");
		Assert.Contains("[open Popup_CommonDialog]", log);
		TestGame.Run("tap ButtonOK", "wait 1", "tap AreaPanel0", "wait 1");
		// A tap now opens the score view, so input is free again after the dialog.
		Assert.Equal("Chapter 1\nGreen Meadow-1", Text("Menu_StageSelect/ChapterName"));
	}
}
