// Stand-in for the player's finger on the puzzle board and for the editor's map preview: the shell's game
// commands (swipe, touch, map) and the board and battle part of "show".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public static partial class Shell
{
	// Panel.TYPE FIRE..THUNDER_SP as the board shows them (* an SP panel).
	static readonly string[] PanelCodes = { "F", "H", "I", "T", "F*", "C*", "I*", "T*" };
	// Frames stepped after a finger leaves the board: the slide (0.15 s) ends and a match starts erasing.
	const int AfterRelease = 10;

	static partial void AddGameCommands(Dictionary<string, Func<string[], string>> cmds)
	{
		cmds["swipe"] = Swipe;
		cmds["touch"] = TouchPanel;
		cmds["map"] = MapPreview;
	}

	// The panel at grid x,y (y 0 at the bottom), or why there is none.
	static Panel PanelAt(string[] a, out string error)
	{
		int x = int.Parse(a[0]), y = int.Parse(a[1]);
		PuzzleController puzzle = PuzzleController.GetInstance();
		error = null;
		if (x < 0 || x >= PanelController.GRID_WIDTH || y < 0 || y >= PanelController.GRID_HEIGHT) error = "no cell " + x + "," + y + " (x and y 0..6)";
		else if (puzzle == null || !puzzle.gameObject.activeInHierarchy) error = "no puzzle on screen";
		else if (puzzle.PanelController.grid[x, y] == null) error = "no panel at " + x + "," + y;
		return error == null ? puzzle.PanelController.grid[x, y] : null;
	}

	static Vector2 PanelScreenPos(Panel panel)
	{
		Vector3 p = PuzzleController.GetInstance().PuzzleCamera.WorldToScreenPoint(panel.transform.position);
		return new Vector2(p.x, p.y);
	}

	// "swipe X Y up|down|left|right": finger down on the panel, two frames of drag past the swipe limit, release.
	static string Swipe(string[] a)
	{
		int n;
		// "swipe NAME left|right": a swipe panel of a menu (Shell.cs).
		if (a.Length > 0 && !int.TryParse(a[0], out n)) return SwipeOn(a);
		string error;
		Panel panel = PanelAt(a, out error);
		if (panel == null) return error;
		Vector2 dir;
		switch (a[2].ToLowerInvariant()) {
			case "up": dir = Vector2.up; break;
			case "down": dir = -Vector2.up; break;
			case "left": dir = -Vector2.right; break;
			case "right": dir = Vector2.right; break;
			default: return "direction up, down, left or right";
		}
		PuzzleController puzzle = PuzzleController.GetInstance();
		Vector2 step = dir * Mathf.Max(puzzle.SwaipXLimit, puzzle.SwaipYLimit);
		Vector2 pos = PanelScreenPos(panel);
		PanelIndex from = panel.Index;
		EngineLoop.SetPointer(true, pos, panel.gameObject);
		EngineLoop.SetPointer(true, pos + step, panel.gameObject);
		EngineLoop.SetPointer(true, pos + step * 2f, panel.gameObject);
		EngineLoop.SetPointer(false, pos + step * 2f, null);
		Step(4 + AfterRelease);
		return panel != null && panel.Index != from ? "slid " + from.x + "," + from.y + " to " + panel.Index.x + "," + panel.Index.y : "nothing moved";
	}

	// "touch X Y": a tap on the panel (fires an SP panel).
	static string TouchPanel(string[] a)
	{
		string error;
		Panel panel = PanelAt(a, out error);
		if (panel == null) return error;
		Vector2 pos = PanelScreenPos(panel);
		EngineLoop.SetPointer(true, pos, panel.gameObject);
		EngineLoop.SetPointer(false, pos, panel.gameObject);
		Step(2 + AfterRelease);
		return "";
	}

	// "map CHAPTER STAGE [AREA]": the map editor's part on that MapData (TestMapObject: init, UpdateMapObject,
	// SetAndUpdateRoad, UpdateEnemy), what it laid out, then DestroyAll. Outside a stage: the tool finds the
	// battle controller by name, so the battle scene is on meanwhile.
	static string MapPreview(string[] a)
	{
		int no = int.Parse(a[0]) * 1000 + int.Parse(a[1]) * 10 + (a.Length > 2 ? int.Parse(a[2]) : 1);
		string name = "MapData_" + no.ToString("D4");
		MapData data = Resources.Load("MapData/" + name) as MapData;
		if (data == null) return "no map " + name;
		GameObject battle = BattleController.GetInstance().transform.root.gameObject;
		if (battle.activeSelf) return "the map preview is the editor's: not during a stage";
		battle.SetActive(true);
		TestMapObject tool = new GameObject("MapEditor(Clone)").AddComponent<TestMapObject>();
		tool.data = data;
		tool.init();
		tool.UpdateMapObject();
		tool.SetAndUpdateRoad(data.road_no);
		tool.UpdateEnemy();

		StringBuilder sb = new StringBuilder();
		sb.AppendLine(name + ": sky " + data.sky_no + ", bgm " + data.bgm_no + ", road " + data.road_no + ", start block " + data.start_no
			+ ", " + data.clear_enemy_num + " kills to clear, " + data.data.Count + " blocks");
		foreach (IGrouping<int, Transform> block in tool.transform.Cast<Transform>().GroupBy(t => Mathf.RoundToInt(t.position.x / MapController.BLOCK_WIDTH))) {
			sb.Append("  block " + block.Key.ToString("D3") + " x=" + block.Key * MapController.BLOCK_WIDTH + ":");
			foreach (Transform t in block) {
				sb.Append(" " + t.name.Replace("(Clone)", ""));
				foreach (Enemy e in t.GetComponentsInChildren<Enemy>()) sb.Append(" [" + e.GetKind() + " Lv" + e.LV + " HP " + e.MaxHP + "]");
			}
			sb.AppendLine();
		}
		GameObject sky = (GameObject)Kit.Get(tool, "sky_instance");
		if (sky != null) sb.AppendLine("  sky: " + sky.name.Replace("(Clone)", ""));

		tool.DestroyAll();
		UnityEngine.Object.Destroy(tool.gameObject);
		battle.SetActive(false);
		return sb.ToString();
	}

	// The board (y 6 on top) and the battle, while a stage is on screen.
	static partial void ShowGame(StringBuilder sb)
	{
		// The result screen's pictures: win or lose, stars, NEW badges, the player model's pose.
		Menu_Result result = (Menu_Result)EL_Singleton<GUIManager>.GetInstance().GetMenu("Menu_Result");
		Player model = result != null ? result.GetComponentInChildren<Player>() : null;
		if (result != null && result.gameObject.activeSelf)
			sb.AppendLine("result: " + (result.WinObject.activeSelf ? "win" : result.LoseObject.activeSelf ? "lose" : "?") + ", stars "
				+ new[] { result.Star01On, result.Star02On, result.Star03On }.Count(s => s.activeSelf)
				+ (result.NewClearRank.activeSelf ? ", NEW time" : "") + (result.NewHighScore.activeSelf ? ", NEW score" : "")
				+ (result.NewMaxCombo.activeSelf ? ", NEW combo" : "") + (model != null ? ", model " + model.GetCurrentState() : ""));
		PuzzleController puzzle = PuzzleController.GetInstance();
		if (puzzle == null || !puzzle.gameObject.activeInHierarchy) return;
		Menu_Game game = (Menu_Game)EL_Singleton<GUIManager>.GetInstance().GetMenu("Menu_Game");
		sb.AppendLine("stage " + (SaveData.save_field.chapter_no + 1) + "-" + (SaveData.save_field.stage_no + 1) + ": " + game.GetCurrentState()
			+ ", puzzle " + puzzle.GetCurrentState() + ", chain " + puzzle.ChainNum + " (best " + puzzle.MaxChainNum + ")");
		Panel[,] grid = puzzle.PanelController.grid;
		for (int y = PanelController.GRID_HEIGHT - 1; y >= 0; y--) {
			sb.Append("  " + y + " |");
			for (int x = 0; x < PanelController.GRID_WIDTH; x++) {
				Panel p = grid[x, y];
				string cell = p == null ? "." : p.Type == Panel.TYPE.BLANK ? "_" : PanelCodes[(int)p.Type];
				if (p != null && p.EraseState != Panel.ERASE_STATE.NONE) cell += "-";
				sb.Append(" " + cell.PadRight(3));
			}
			sb.AppendLine();
		}
		sb.AppendLine("      0   1   2   3   4   5   6    (F fire, H hp, I ice, T thunder, * SP, _ blank, - erasing)");
		string marks = TutorialMarks(puzzle);
		if (marks != "") sb.AppendLine("tutorial: " + marks);

		BattleController battle = BattleController.GetInstance();
		sb.AppendLine("battle: " + battle.GetCurrentState() + ", time " + battle.BattleTimer.ToString("0.0") + " s, kills "
			+ battle.DefeatEnemyChainNum + " / " + MapController.GetInstance().GetStageClearDefeatEnemyNum()
			+ (battle.IsWaitStageClear() ? ", stage clear" : ""));
		Player player = battle.GetPlayer();
		if (player != null) sb.AppendLine("player: HP " + player.CurrentHP + "/" + player.MaXHP + ", " + player.GetCurrentState() + ", exp " + player.Exp);
		sb.AppendLine("gauges: player " + Percent(battle.PlayerAttackGauge) + ", enemy " + Percent(battle.EnemyAttackGauge) + ", fire "
			+ Percent(battle.FireAttackGauge) + ", ice " + Percent(battle.IceAttackGauge) + ", thunder " + Percent(battle.ThunderAttackGauge)
			+ ", cure " + Percent(battle.CureAttackGauge));
		if (battle.RequestFireSPCount + battle.RequestIceSPCount + battle.RequestThunderSPCount + battle.RequestCureSPCount > 0)
			sb.AppendLine("SP queued: fire " + battle.RequestFireSPCount + ", ice " + battle.RequestIceSPCount + ", thunder "
				+ battle.RequestThunderSPCount + ", cure " + battle.RequestCureSPCount);
		Enemy enemy = MapController.GetInstance().GetNextEnemy();
		if (enemy != null) sb.AppendLine("enemy: " + enemy.GetKind() + " Lv" + enemy.DispLV + ", HP " + enemy.CurrentHP + "/" + enemy.MaxHP + ", " + enemy.GetCurrentState());
	}

	// The tutorial's finger icon (the panel it points at, back through its cameras and offset) and black masks, while on screen.
	static string TutorialMarks(PuzzleController puzzle)
	{
		List<string> marks = new List<string>();
		GameObject finger = GameObject.Find("FingerIcon(Clone)");
		if (finger != null) {
			Vector3 screen = EL_Singleton<GUIManager>.GetInstance().GUICamera.WorldToScreenPoint(finger.transform.position + new Vector3(0f, 30f, 0f));
			Vector3 p = puzzle.PuzzleCamera.ScreenToWorldPoint(screen);
			int x = Mathf.RoundToInt(p.x), y = Mathf.RoundToInt(p.y);
			if (x >= 0 && x < PanelController.GRID_WIDTH && y >= 0 && y < PanelController.GRID_HEIGHT) marks.Add("finger on " + x + "," + y);
		}
		if (GameObject.Find("FourBlackPanel(Clone)") != null) marks.Add("black mask (four panels)");
		if (GameObject.Find("FiveBlackPanel(Clone)") != null) marks.Add("black mask (five panels)");
		return string.Join(", ", marks);
	}

	static string Percent(BattleGauge gauge)
	{
		return Mathf.RoundToInt(gauge.GetValue() * 100f) + "%";
	}
}
