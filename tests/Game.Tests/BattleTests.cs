// The battle around the puzzle, stage 1-1 (two slimes) started from stage select.
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
	static Enemy Enemy { get { return MapController.GetInstance().GetNextEnemy(); } }
	static Player Player { get { return Play.Battle.GetPlayer(); } }

	// Taps an SP panel of that type put at 0,0 and waits for the player's attack to end.
	static string TapSP(Panel.TYPE type)
	{
		Play.Grid[0, 0].Initialize(new PanelIndex(0, 0), type);
		return TestGame.Run("touch 0 0", "wait 4");
	}

	// Erased panels fill the player's gauge, the player hits the enemy (damage shown, HP bar), the enemy's gauge
	// fills and it strikes back; a kill gives its exp and the player runs to the next one ("2 / 2").
	[Fact]
	public void Battle_PanelsPowerAttacks_EnemyStrikesBack_KillRunsOn()
	{
		Play.StartStage();
		// Kept before the fight, because Enemy asks the map again on every read and moves on to
		// the next enemy after the kill; NotSame below depends on this.
		Enemy first = Enemy;
		Play.PlayUntil(() => first.CurrentHP < first.MaxHP);
		// Each hit takes GetAttackPower(0), so the HP lost is a whole multiple of it however many
		// hits landed.
		Assert.Equal(0, (first.MaxHP - first.CurrentHP) % GameData.PlayerData.GetAttackPower(0));
		// Two frames so the HP bar has caught up before its width is read.
		TestGame.Run("frames 2");
		// The bar is 80 wide at full HP and scales with HP left, e.g. 50 of 100 gives 40; compared
		// to 2 decimal places.
		Assert.Equal(80f * first.CurrentHP / first.MaxHP, Play.Game.EnemyStatus.transform.FindChild("StateFrame/Bar").GetComponent<exSpriteBorder>().width, 2);

		// Long enough for the enemy's gauge to fill and for it to strike.
		TestGame.Run("wait 10");
		Assert.True(Player.CurrentHP < Player.MaXHP);

		// Exp is compared with >= below because the player may already hold exp from before the
		// kill.
		Play.PlayUntil(() => Play.Battle.DefeatEnemyChainNum == 1);
		Assert.True(Player.Exp >= first.Exp);
		TestGame.Run("wait 4");
		Assert.True(MapController.GetInstance().isExistEnemyInCamera());
		Assert.NotSame(first, Enemy);
		// The second of the stage's two slimes.
		Assert.Equal("2 / 2", Play.Game.BattleCountText.text);
	}

	// A fire SP panel makes the magic attack (x3), a cure SP panel heals.
	[Fact]
	public void SPPanels_FireHitsHard_CureHeals()
	{
		Play.StartStage();
		Play.Grid[0, 0].Initialize(new PanelIndex(0, 0), Panel.TYPE.FIRE_SP);
		TestGame.Run("touch 0 0");
		// Bounded to 120 frames, so a missed hit fails at the assert below instead of hanging.
		for (int i = 0; i < 120 && Enemy.CurrentHP == Enemy.MaxHP; i++) TestGame.Run("frames 1");
		Assert.Equal(Enemy.MaxHP - 3 * GameData.PlayerData.GetAttackPower(0), Enemy.CurrentHP);
		// The damage shown over the enemy.
		TestGame.Run("frames 1");
		// The shown damage is 3 × GetAttackPower(0), so "60" holds only while that power is 20.
		Assert.Contains(Play.Game.transform.FindChild("DamageDisps").GetComponentsInChildren<exSpriteFont>(), f => f.text == "60");
		TestGame.Run("wait 3");

		// The enemy needs time to hit back, so the cure below has HP to restore.
		TestGame.Run("wait 8");
		int hurt = Player.CurrentHP;
		Assert.True(hurt < Player.MaXHP);
		TapSP(Panel.TYPE.CURE_SP);
		Assert.True(Player.CurrentHP > hurt);
	}

	// The last kill -> "Stage Clear" -> records -> Menu_Result; stage 1-2 opens.
	[Fact]
	public void StageClear_LastKill_WritesRecordsAndShowsResult()
	{
		Play.StartStage();
		TapSP(Panel.TYPE.THUNDER_SP);
		// A thunder SP panel kills a slime outright; the second one below clears the stage.
		Assert.Equal(1, Play.Battle.DefeatEnemyChainNum);
		TestGame.Run("wait 4");
		// The logs are joined so the open line is caught whichever run prints it.
		string log = TapSP(Panel.TYPE.THUNDER_SP) + TestGame.Run("wait 12");
		Assert.Contains("[open Menu_Result]", log);
		// [0, 0] is stage 1-1 and [0, 1] is stage 1-2.
		Assert.True(SaveData.save_field.stage_clear[0, 0]);
		Assert.True(SaveData.save_field.stage_unlock[0, 1]);
		Assert.True(SaveData.save_field.ranking_point > 0);
		Assert.True(SaveData.save_field.stage_high_time[0, 0] > 0);
		Menu_Result result = (Menu_Result)EL_Singleton<GUIManager>.GetInstance().GetMenu("Menu_Result");
		Assert.True(result.WinObject.activeSelf);
	}

	// HP 0 -> the red frame came first, the board falls away -> "Lose" -> Menu_Result.
	[Fact]
	public void GameOver_HPZero_BoardFallsThenLoseResult()
	{
		Play.StartStage();
		string log = "";
		// Waits in steps of 5 until HP is at or under 40%, at most 60 steps, so the red frame is
		// checked before HP reaches 0.
		for (int i = 0; i < 60 && Player.CurrentHP > Player.MaXHP * 0.4f; i++) log += TestGame.Run("wait 5");
		log += TestGame.Run("wait 1");
		Assert.True(Play.Game.RedFrame.gameObject.activeSelf);
		for (int i = 0; i < 150 && Player.CurrentHP > 0; i++) log += TestGame.Run("wait 1");
		log += TestGame.Run("wait 1");
		// The board has fallen below y 0 before the result shows.
		Assert.True(Play.Grid[0, 0].transform.position.y < 0f);
		// Bounded, so a result that never opens fails at the assert.
		for (int i = 0; i < 30 && !TestGame.IsOpen("Menu_Result"); i++) log += TestGame.Run("wait 1");
		Assert.Contains("[open Menu_Result]", log);
		Menu_Result result = (Menu_Result)EL_Singleton<GUIManager>.GetInstance().GetMenu("Menu_Result");
		Assert.True(result.LoseObject.activeSelf);
		Assert.False(SaveData.save_field.stage_clear[0, 0]);
	}

	// PauseBtn or the back key opens the pause popup ("1 / 2") and freezes everything; its back button resumes.
	[Fact]
	public void Pause_FreezesPlay_BackResumes()
	{
		Play.StartStage();
		TestGame.Run("tap PauseBtn");
		Assert.True(TestGame.IsOpen("Popup_PauseDialog"));
		Assert.Contains("1 / 2", TestGame.Run("show"));
		// Compared exactly below: paused frames must not change them at all.
		float timer = Play.Battle.BattleTimer, gauge = Play.Battle.EnemyAttackGauge.GetValue();
		// The swipe is ignored while the popup is up.
		Assert.Equal("nothing moved", TestGame.Run("wait 2", "swipe 3 4 down").Trim());
		Assert.Equal(timer, Play.Battle.BattleTimer);
		Assert.Equal(gauge, Play.Battle.EnemyAttackGauge.GetValue());

		TestGame.Run("back", "wait 1");
		Assert.False(TestGame.IsOpen("Popup_PauseDialog"));
		Assert.True(Play.Battle.BattleTimer > timer);
		// The same swipe that did nothing while paused now slides the panel up one row.
		Assert.Equal("slid 3,4 to 3,3", TestGame.Run("swipe 3 4 down").Trim().Split('\n').Last());

		TestGame.Run("back");
		Assert.True(TestGame.IsOpen("Popup_PauseDialog"));
		TestGame.Run("wait 1", "tap ButtonOK", "wait 1");
		Assert.False(TestGame.IsOpen("Popup_PauseDialog"));
	}

	// Common's line-side test: left of the line from seg1 to seg2 is side 1, right of it side 0.
	[Fact]
	public void Common_PointLineSide_TellsTheSides()
	{
		// The point above the x axis, left of the line from the origin to Vector3.right, is side
		// 1.
		Assert.Equal(1, Common.PointLineSide(new Vector3(0f, 1f, 0f), Vector3.zero, Vector3.right));
		Assert.Equal(0, Common.PointLineSide(new Vector3(0f, -1f, 0f), Vector3.zero, Vector3.right));
	}

	// The editor's map preview lays out a MapData's blocks, roads, enemies and sky, then clears it.
	[Fact]
	public void MapPreview_LaysOutTheMap()
	{
		TestGame.Start();
		string log = TestGame.Run("map 1 1 1");
		Assert.Contains("MapData_1011", log);
		Assert.Contains("block 002 x=10:", log);
		Assert.Contains("[SLIME Lv1 HP 100]", log);
		Assert.Contains("sky: sky_01", log);
		Assert.Contains("no map MapData_9099", TestGame.Run("map 9 9 9"));
		// One frame for the preview's objects to be destroyed before the checks.
		TestGame.Run("frames 1");
		Assert.Null(GameObject.Find("MapEditor(Clone)"));
		Assert.Empty(Object.FindObjectsOfType(typeof(Enemy)));
	}
}
