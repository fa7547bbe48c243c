// The puzzle. A stage started from stage select; boards arranged with the game's own Panel.Initialize where a
// rule needs known colours; swipes and taps through the host's commands.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Shared by the puzzle and battle tests.
public static class Play
{
	/// <summary>
	/// Each access looks the instance up again, so a property read after a relaunch gets the new
	/// scene's object.
	/// </summary>
	public static PuzzleController Puzzle { get { return PuzzleController.GetInstance(); } }
	public static BattleController Battle { get { return BattleController.GetInstance(); } }
	public static Panel[,] Grid { get { return Puzzle.PanelController.grid; } }
	public static Menu_Game Game { get { return (Menu_Game)EL_Singleton<GUIManager>.GetInstance().GetMenu("Menu_Game"); } }

	// Board A (y 6 on top, blank at 3,3): "swipe 4 3 left" lines up F at 1..3,3; then "swipe 5 3 left" lines up I at 4,2..4.
	// No other line forms before, between or after (rows 7..11 are the hidden ones that fall in).
	public static readonly string[] BoardA = {
		"F F T F F I T", "F I H T H F H", "T T H T H F F", "F T I H I I F", "H F I H F H I",
		"F I F H I T F", "H I T T F F H", "T T F H I H H", "I F F _ F I F", "F F H F I H I", "T H F T H H T", "I F H F T T I" };

	// A new player (or one past the tutorial) from the title to stage 1-1 on screen and playable.
	public static string StartStage(bool tutorialDone = true)
	{
		// A fixed seed draws the same colours on every run for the board build and its refills.
		// Tests that compare exact rows or gauge values rely on this.
		Random.seed = 1;
		TestGame.Start();
		string log = TestGame.ToStageSelect();
		if (tutorialDone) SaveData.save_field.tutorial_progress = SaveData.TUTORIAL_PROGRESS.PUZZLE;
		log += TestGame.Run("tap AreaPanel0", "wait 1", "tap GoButton");
		// Waits at most 20 x 0.5 s = 10 s for Menu_Game to be open and in MAIN_PUZZLE. The log
		// comes back either way, so callers assert on it.
		for (int i = 0; i < 20 && (!TestGame.IsOpen("Menu_Game") || Game.GetCurrentState() != Menu_Game.STATE.MAIN_PUZZLE); i++)
			log += TestGame.Run("wait 0.5");
		return log;
	}

	// Gives every panel the colour of the rows (top row first, rows 11..0 or 6..0), as a stage's build would.
	public static void Arrange(string[] rows)
	{
		for (int r = 0; r < rows.Length; r++) {
			string[] cells = rows[r].Split(' ');
			// The first string is the top row: with 12 rows, rows[0] goes to y 11; with 7 rows,
			// rows[0] goes to y 6.
			int y = rows.Length - 1 - r;
			for (int x = 0; x < 7; x++)
				if (cells[x] != "_") Grid[x, y].Initialize(new PanelIndex(x, y), Type(cells[x]));
		}
	}

	public static Panel.TYPE Type(string code)
	{
		// The position in the list is the enum value; an unknown code becomes -1. Rows() and this
		// list must keep the same order.
		return (Panel.TYPE)System.Array.IndexOf(new[] { "F", "H", "I", "T", "F*", "C*", "I*", "T*" }, code);
	}

	// The visible board as the rows of show (y 6 first), "_" the blank, "." an empty cell.
	public static string[] Rows()
	{
		string[] rows = new string[7];
		for (int y = 6; y >= 0; y--)
			rows[6 - y] = string.Join(" ", Enumerable.Range(0, 7).Select(x => Grid[x, y] == null ? "." : Grid[x, y].Type == Panel.TYPE.BLANK ? "_"
				: new[] { "F", "H", "I", "T", "F*", "C*", "I*", "T*" }[(int)Grid[x, y].Type]));
		return rows;
	}

	// Three or more of one normal colour in a visible row or column.
	public static bool HasLine()
	{
		for (int x = 0; x < 7; x++)
			for (int y = 0; y < 7; y++) {
				Panel.TYPE t = Grid[x, y].Type;
				// Only types from 0 up to MAX_NORMAL_PANEL_NUM count as colours; SP types and
				// anything negative never make a line.
				if (t < 0 || t >= Panel.TYPE.MAX_NORMAL_PANEL_NUM) continue;
				// Only rightward and upward runs are checked; every line has a leftmost or lowest
				// cell, so none is missed.
				if (x + 2 < 7 && Grid[x + 1, y].Type == t && Grid[x + 2, y].Type == t) return true;
				if (y + 2 < 7 && Grid[x, y + 1].Type == t && Grid[x, y + 2].Type == t) return true;
			}
		return false;
	}

	// Swipes (up to three) that end in a line of three on the current board, as a player would find them; null: none.
	public static List<string> FindLine(int depth = 3)
	{
		// The search works on a snapshot of type names and never moves real panels.
		string[,] t = new string[7, 7];
		for (int x = 0; x < 7; x++)
			for (int y = 0; y < 7; y++) t[x, y] = Grid[x, y].Type == Panel.TYPE.BLANK ? "_" : Grid[x, y].Type.ToString();
		// Depth 1 is tried before 2, and 2 before 3, so the shortest sequence of swipes is
		// returned.
		for (int d = 1; d <= depth; d++) {
			List<string> found = Search(t, d);
			if (found != null) return found;
		}
		return null;
	}

	static readonly string[] Dirs = { "right", "left", "up", "down" };
	static readonly int[,] Steps = { { 1, 0 }, { -1, 0 }, { 0, 1 }, { 0, -1 } };

	static List<string> Search(string[,] t, int depth)
	{
		// The last "_" found is taken, which assumes the board has a single blank.
		int bx = 0, by = 0;
		for (int x = 0; x < 7; x++)
			for (int y = 0; y < 7; y++)
				if (t[x, y] == "_") { bx = x; by = y; }
		for (int k = 0; k < 4; k++)
			for (int n = 1; n < 7; n++) {
				// This is the panel n cells behind the blank, as seen from direction k. Blank 3,3,
				// k 1 (left), n 1 gives "swipe 4 3 left".
				int sx = bx - Steps[k, 0] * n, sy = by - Steps[k, 1] * n;
				// A larger n would also be off the board, so this direction is done.
				if (sx < 0 || sx > 6 || sy < 0 || sy > 6) break;
				string[,] u = (string[,])t.Clone();
				// Each of the n cells moves one step toward the blank, reading from the unshifted
				// t so no value is copied twice.
				for (int i = n; i > 0; i--) u[bx - Steps[k, 0] * (i - 1), by - Steps[k, 1] * (i - 1)] = t[bx - Steps[k, 0] * i, by - Steps[k, 1] * i];
				u[sx, sy] = "_";
				string move = "swipe " + sx + " " + sy + " " + Dirs[k];
				if (Line(u)) return new List<string> { move };
				// Earlier swipes in the returned list need not form a line themselves; only the
				// last one must.
				List<string> more = depth > 1 ? Search(u, depth - 1) : null;
				if (more != null) { more.Insert(0, move); return more; }
			}
		return null;
	}

	static bool Line(string[,] u)
	{
		for (int x = 0; x < 7; x++)
			for (int y = 0; y < 7; y++) {
				string v = u[x, y];
				// Type names ending in "_SP" never line up; the blank is skipped too.
				if (v == "_" || v.EndsWith("_SP")) continue;
				if (x + 2 < 7 && u[x + 1, y] == v && u[x + 2, y] == v) return true;
				if (y + 2 < 7 && u[x, y + 1] == v && u[x, y + 2] == v) return true;
			}
		return false;
	}

	// Plays found lines until done() or the tries run out; returns the log.
	public static string PlayUntil(System.Func<bool> done, int tries = 300)
	{
		string log = "";
		// Every try costs at least one wait, so the loop ends after `tries` even if no line is
		// ever found.
		for (int i = 0; i < tries && !done(); i++) {
			// Swipes are only sent while both the menu and the puzzle take input. Otherwise time
			// just passes.
			if (Game.GetCurrentState() != Menu_Game.STATE.MAIN_PUZZLE || Puzzle.GetCurrentState() != PuzzleController.STATE.PUZZLE) {
				log += TestGame.Run("wait 0.5");
				continue;
			}
			List<string> moves = FindLine();
			// When no line is within three swipes, time passes so the game can change the board.
			log += moves == null ? TestGame.Run("wait 0.5") : TestGame.Run(moves.ToArray()) + TestGame.Run("wait 0.3");
		}
		return log;
	}
}

public class PuzzleTests
{
	// A stage start builds 7x7 panels, the blank at 3,3, no three in a line.
	[Fact]
	public void StageStart_BuildsBoardWithBlankInTheMiddle()
	{
		string log = Play.StartStage();
		Assert.Contains("[open Menu_Game]", log);
		Assert.Equal(Panel.TYPE.BLANK, Play.Grid[3, 3].Type);
		// 48 = 7 x 7 cells minus the blank.
		Assert.Equal(48, Play.Rows().Sum(r => r.Split(' ').Count(c => c != "_" && c != ".")));
		Assert.False(Play.HasLine());
		Assert.Contains("3 | ", TestGame.Run("show"));
	}

	// The tutorial's branch: a new player's first stage gets the fixed board.
	[Fact]
	public void FirstStage_NewPlayer_GetsTheTutorialBoard()
	{
		Play.StartStage(false);
		Assert.Equal(new[] { "T H I T H F F", "F I T H F F T", "F T H I T T F", "I F F _ F T F", "F I T H I I T",
			"F I T H I I T", "T F I T H F I" }, Play.Rows());
	}

	// The build's rule over many boards: never three in a line, always one blank at 3,3.
	[Fact]
	public void Build_NeverLinesUpThree()
	{
		Play.StartStage();
		for (int i = 0; i < 30; i++) {
			// Rebuilds the board 30 times in the same stage. Each build must keep the rule on its
			// own.
			Play.Puzzle.PanelController.InitializePanel();
			Assert.False(Play.HasLine());
			Assert.Single(Play.Rows().SelectMany(r => r.Split(' ')).Where(c => c == "_"));
			Assert.Equal(Panel.TYPE.BLANK, Play.Grid[3, 3].Type);
		}
	}

	// At a second stage: after a game over (every panel fell away) the retry plays on a new board, reserve 20.
	[Fact]
	public void Retry_AfterGameOver_BuildsANewBoard()
	{
		Play.StartStage();
		// No input at all: up to 60 x 5 s for the game over to open the result.
		for (int i = 0; i < 60 && !TestGame.IsOpen("Menu_Result"); i++) TestGame.Run("wait 5");
		TestGame.Run("wait 3", "tap NextButton");
		for (int i = 0; i < 20 && Play.Game.GetCurrentState() != Menu_Game.STATE.MAIN_PUZZLE; i++) TestGame.Run("wait 0.5");
		Assert.Equal(Menu_Game.STATE.MAIN_PUZZLE, Play.Game.GetCurrentState());
		Assert.All(Play.Grid.Cast<Panel>(), p => Assert.True(p.transform.position.y >= 0f));
		Assert.False(Play.HasLine());
		Assert.Equal(20, Play.Puzzle.PanelController.reserve_panel.Count);
		// Only the last log line is the slide; earlier lines belong to the retry.
		Assert.Equal("slid 3,4 to 3,3", TestGame.Run("swipe 3 4 down").Trim().Split('\n').Last());
	}

	// A slide moves every panel between the finger and the blank one cell toward it; SE PUZZLE_SLIDE.
	[Fact]
	public void Swipe_TowardTheBlank_SlidesTheLine()
	{
		Play.StartStage();
		Play.Arrange(Play.BoardA);
		// The finger's panel is named in the log; the two panels between it and the blank move
		// with it.
		Assert.Equal("slid 3,6 to 3,5", TestGame.Run("swipe 3 6 down").Trim());
		Assert.True(SoundManager.CheckPlay("PUZZLE_SLIDE"));
		// Column 3 (rows 6..0) was H T H _ F T F: the three above the blank went down one, the blank is on top.
		Assert.Equal("_ H T H F T F", string.Join(" ", Play.Rows().Select(r => r.Split(' ')[3])));
	}

	// Toward no blank, or dragging the blank itself, nothing moves.
	[Fact]
	public void Swipe_TowardNoBlank_MovesNothing()
	{
		Play.StartStage();
		string[] before = Play.Rows();
		// Column 0 holds no blank; 3,2 pushes away from the blank at 3,3; 3,3 is the blank itself.
		Assert.Equal("nothing moved", TestGame.Run("swipe 0 0 up").Trim());
		Assert.Equal("nothing moved", TestGame.Run("swipe 3 2 down").Trim());
		Assert.Equal("nothing moved", TestGame.Run("swipe 3 3 left").Trim());
		Assert.Equal(before, Play.Rows());
	}

	// Jobs 3 and 4: three in a row disappear, their power reaches the gauges, the columns fall and refill.
	[Fact]
	public void Erase_ThreeInARow_PowersGaugesThenFallAndRefill()
	{
		Play.StartStage();
		Play.Arrange(Play.BoardA);
		TestGame.Run("swipe 4 3 left");
		Assert.True(SoundManager.CheckPlay("PUZZLE_ERASE"));
		TestGame.Run("wait 1");
		// Power 3 (3 panels, no chain) into the player gauge (limit 15) and the fire gauge (limit 20).
		Assert.Equal(3f / 15f, Play.Battle.PlayerAttackGauge.GetValue(), 3);
		Assert.Equal(3f / 20f, Play.Battle.FireAttackGauge.GetValue(), 3);
		// Columns 1..3 came down one row (row 4 is now row 3), the board is full again.
		Assert.Equal("I T F H _ I F", Play.Rows()[3]);
		Assert.DoesNotContain(".", string.Concat(Play.Rows()));
		Assert.All(Play.Grid.Cast<Panel>().Where(p => p != null), p => Assert.Equal(Panel.ERASE_STATE.NONE, p.EraseState));
	}

	// The erase rule's branches: a row, then a column of three go and only those; the column above comes down.
	[Fact]
	public void Erase_RowThenColumn_OnlyTheLineGoes()
	{
		Play.StartStage();
		Play.Arrange(Play.BoardA);
		TestGame.Run("swipe 4 3 left", "wait 1");
		Assert.Equal(3f / 20f, Play.Battle.FireAttackGauge.GetValue(), 3);
		string[] before = Play.Rows();
		// Column 4, y 5..9. After the column erase these must sit at y 2..6.
		Panel.TYPE[] above = Enumerable.Range(5, 5).Select(y => Play.Grid[4, y].Type).ToArray();
		TestGame.Run("swipe 5 3 left", "wait 1");
		string[] after = Play.Rows();
		// Columns 0..3 and 6 as they were; 5 only lost the slid panel; 4 kept rows 0 and 1, rows 5..9 came down to 2..6.
		foreach (int x in new[] { 0, 1, 2, 3, 6 }) Assert.Equal(Column(before, x), Column(after, x));
		Assert.Equal(Column(before, 5).Replace("I", "_"), Column(after, 5));
		Assert.Equal(above, Enumerable.Range(2, 5).Select(y => Play.Grid[4, y].Type).ToArray());
		// In the joined column "a b c d e f g", Substring(10) is "f g", i.e. rows 1 and 0.
		Assert.Equal(Column(before, 4).Substring(10), Column(after, 4).Substring(10));
		Assert.True(Play.Battle.IceAttackGauge.GetValue() > 0f);
	}

	static string Column(string[] rows, int x)
	{
		return string.Join(" ", rows.Select(r => r.Split(' ')[x]));
	}

	// An erase within 2 s of the last is a chain (bonus 1.1, "1 chain" popup); the best chain is kept.
	[Fact]
	public void Chain_WithinTwoSeconds_RaisesCountAndBonus()
	{
		Play.StartStage();
		Play.Arrange(Play.BoardA);
		// Both swipes go in one run with no wait, so the second erase falls within the 2 s window.
		TestGame.Run("swipe 4 3 left", "swipe 5 3 left");
		Assert.Equal(2, Play.Puzzle.ChainNum);
		Assert.Equal(2, Play.Puzzle.MaxChainNum);
		// The popup in flight under the HUD: "chain", with the count 1 (the count before this erase).
		ChainPanel popup = Play.Game.CompeObj.GetComponentsInChildren<ChainPanel>().Single();
		Assert.Equal(GameScene.CommonAtlas.GetIndexByName("chain"), popup.GetComponent<exSprite>().index);
		Assert.Equal(GameScene.CommonAtlas.GetIndexByName("num_1"), popup.transform.FindChild("Count/Count4/Text").GetComponent<exSprite>().index);
		TestGame.Run("wait 1");
		// Ice got 3 x 1.1.
		Assert.Equal(3.3f / 20f, Play.Battle.IceAttackGauge.GetValue(), 3);
		Assert.Contains("chain 2 (best 2)", TestGame.Run("show"));
	}

	// A chain whose second erase is a row only: its power is count x chain bonus too (thunder 3 x 1.1).
	[Fact]
	public void Chain_RowOnlyErase_GetsTheBonus()
	{
		Play.StartStage();
		Play.Arrange(Play.BoardA);
		TestGame.Run("swipe 4 3 left", "wait 1");
		// The blank is at 4,3 now; row 3 gets T T _ T, no line before the slide.
		Play.Arrange(new[] { "I F H I F H I", "H I F H I F H", "F H I F H I F", "I F H I F H I", "H I F H I F H", "F H I F H I F",
			"I F H I F H I", "H I F H I F H", "F H T T _ T F", "I F H I F H I", "H I F H I F H", "F H I F H I F" });
		Assert.False(Play.HasLine());
		TestGame.Run("swipe 5 3 left", "wait 1");
		Assert.Equal(2, Play.Puzzle.MaxChainNum);
		Assert.Equal(3.3f / 20f, Play.Battle.ThunderAttackGauge.GetValue(), 3);
	}

	// After more than 2 s the count starts over: no bonus, the best stays 1.
	[Fact]
	public void Chain_AfterTwoSeconds_StartsOver()
	{
		Play.StartStage();
		Play.Arrange(Play.BoardA);
		// The wait of 3 s is past the 2 s window, so the second erase is a chain of one.
		TestGame.Run("swipe 4 3 left", "wait 3", "swipe 5 3 left", "wait 1");
		Assert.Equal(1, Play.Puzzle.MaxChainNum);
		Assert.Equal(3f / 20f, Play.Battle.IceAttackGauge.GetValue(), 3);
	}

	// SP panels: with the gauges over their limits the refills come as Thunder, Fire, Ice, Cure SP, in that order.
	[Fact]
	public void Refill_GaugesOverLimit_GivesSPPanelsInOrder()
	{
		Play.StartStage();
		Play.Arrange(Play.BoardA);
		foreach (Panel.TYPE t in new[] { Panel.TYPE.FIRE, Panel.TYPE.HP, Panel.TYPE.ICE, Panel.TYPE.THUNDER })
			Play.Battle.AddPuzzlePower(t, 20f);
		// Columns 1, 2, 3 are refilled at their top (row 11), then column 4 (row 9) after the second line.
		TestGame.Run("swipe 4 3 left", "wait 1", "swipe 5 3 left", "wait 1");
		Assert.Equal(new[] { Panel.TYPE.THUNDER_SP, Panel.TYPE.FIRE_SP, Panel.TYPE.ICE_SP, Panel.TYPE.CURE_SP },
			new[] { Play.Grid[1, 11].Type, Play.Grid[2, 11].Type, Play.Grid[3, 11].Type, Play.Grid[4, 9].Type });
		Assert.False(Play.Battle.CureAttackGauge.IsOverLimit());
	}

	// A tap on an SP panel erases it and queues its attack.
	[Fact]
	public void Touch_SPPanel_QueuesItsAttack()
	{
		Play.StartStage();
		Play.Arrange(Play.BoardA);
		Play.Grid[0, 0].Initialize(new PanelIndex(0, 0), Panel.TYPE.FIRE_SP);
		// Column 6 is given a normal panel. Touching it must change nothing, which sets the SP tap
		// apart.
		Play.Grid[6, 6].Initialize(new PanelIndex(6, 6), Panel.TYPE.FIRE);
		string log = TestGame.Run("touch 6 6", "touch 0 0");
		Assert.True(SoundManager.CheckPlay("PUZZLE_SP_PANEL"));
		Assert.Equal(Panel.TYPE.FIRE, Play.Grid[6, 6].Type);
		TestGame.Run("wait 1");
		// The player took the queued fire attack at once (or it waits in the queue).
		Assert.True(Play.Battle.RequestFireSPCount == 1 || Play.Battle.GetPlayer().GetCurrentState() == Player.STATE.FIRE_ATTACK);
		Assert.NotEqual(Panel.TYPE.FIRE_SP, Play.Grid[0, 0].Type);
		// The tapped SP panel is gone for good: not on the board, not in the reserve.
		Assert.DoesNotContain(Play.Puzzle.PanelController.GetComponentsInChildren<Panel>(true), p => p.Type == Panel.TYPE.FIRE_SP);
	}
}
