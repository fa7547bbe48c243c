// Stand-in for the person holding the phone: runs one typed command against the running scene and returns what
// the game logged meanwhile, the menus and popups that opened or closed, and the command's own output.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public static partial class Shell
{
	static Dictionary<string, Func<string[], string>> cmds;
	static StringBuilder output = new StringBuilder();
	static int logMark;
	static HashSet<string> shown = new HashSet<string>();
	static Transform sceneOf;
	// The app is in the background (pause until resume): no frames run.
	static bool paused;

	// Game commands (swipe, touch, ...) and the board / battle part of show: Shell_Game.cs.
	static partial void AddGameCommands(Dictionary<string, Func<string[], string>> cmds);
	static partial void ShowGame(StringBuilder sb);

	public static string Exec(string line)
	{
		if (cmds == null) {
			cmds = new Dictionary<string, Func<string[], string>>(StringComparer.OrdinalIgnoreCase) {
				{ "frames", a => { Step(a.Length > 0 ? int.Parse(a[0]) : 1); return ""; } },
				{ "wait", a => { Step((int)Math.Round(float.Parse(a[0], System.Globalization.CultureInfo.InvariantCulture) / EngineLoop.FrameTime)); return ""; } },
				{ "tap", Tap },
				{ "back", a => { EngineLoop.PressEscape(); Step(1); return ""; } },
				{ "answer", a => { AndroidDevice.DialogAnswers.Enqueue(string.Join(" ", a)); return ""; } },
				// Friends who have accepted this player's invite so far (the Android side reports them at stage select).
				{ "invites", a => { AndroidDevice.InvitesAccepted = int.Parse(a[0]); return ""; } },
				// The clock moves on MINUTES: the game's saved times (last point recovery, last login) are set back as much.
				{ "later", a => { Later(double.Parse(a[0], System.Globalization.CultureInfo.InvariantCulture)); Step(1); return ""; } },
				{ "pause", a => { EngineLoop.Broadcast("OnApplicationPause", true); paused = true; return ""; } },
				{ "resume", a => { paused = false; EngineLoop.Broadcast("OnApplicationPause", false); Step(1); return ""; } },
				{ "show", a => Show() },
				{ "quit", a => { EngineLoop.Broadcast("OnApplicationQuit"); EngineLoop.QuitRequested = true; return ""; } },
			};
			AddGameCommands(cmds);
		}
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return "";
		output.Clear();
		if (!ReferenceEquals(sceneOf, GameScene.GuiRoot)) {
			// A new scene: its log from the start, every menu as closed.
			sceneOf = GameScene.GuiRoot;
			logMark = 0;
			shown.Clear();
			paused = false;
		}
		Func<string[], string> cmd;
		string own;
		if (!cmds.TryGetValue(words[0], out cmd)) own = "unknown command; commands: " + string.Join(", ", cmds.Keys);
		else {
			try { own = cmd(words.Skip(1).ToArray()); }
			catch (FormatException) { own = "bad number in: " + line; }
			catch (IndexOutOfRangeException) { own = "missing argument in: " + line; }
		}
		Flush();
		if (!string.IsNullOrEmpty(own)) output.AppendLine(own.TrimEnd('\n'));
		return output.ToString();
	}

	// Steps frames (until the game quits; none while paused); the log lines and menu changes of each frame go to the output.
	public static void Step(int frames)
	{
		for (int i = 0; i < frames && !EngineLoop.QuitRequested && !paused; i++) {
			EngineLoop.Step();
			// The game asked to quit: the player sends OnApplicationQuit as it closes.
			if (EngineLoop.QuitRequested) EngineLoop.Broadcast("OnApplicationQuit");
			Flush();
		}
	}

	// The game reads DateTime.Now: minutes passing are its saved times going back by as much.
	static void Later(double minutes)
	{
		SaveData.save_field.last_time = SaveData.save_field.last_time.AddMinutes(-minutes);
		SaveData.save_field.last_loding_data = SaveData.save_field.last_loding_data.AddMinutes(-minutes);
	}

	// Finger down on target (null: empty space) at pos, a frame, up, a few frames.
	public static void Touch(Vector2 pos, GameObject target)
	{
		EngineLoop.SetPointer(true, pos, target);
		Step(1);
		EngineLoop.SetPointer(false, pos, target);
		Step(3);
	}

	// Where go is on the screen, by the GUI camera.
	public static Vector2 ScreenPos(GameObject go)
	{
		Vector3 p = GameScene.GuiRoot.GetComponent<Camera>().WorldToScreenPoint(go.transform.position);
		return new Vector2(p.x, p.y);
	}

	// "tap NAME": the active button of that name, preferring one whose menu takes input; "tap" alone taps empty space.
	static string Tap(string[] a)
	{
		if (a.Length == 0 || a[0] == "screen") {
			Touch(new Vector2(Screen.width / 2f, Screen.height / 2f), null);
			return "";
		}
		EX2D_Button found = null;
		List<string> names = new List<string>();
		foreach (EX2D_Button b in Buttons()) {
			string name = b.name.Replace("(Clone)", "");
			names.Add(name);
			if (name == a[0] && (found == null || (!Takes(found) && Takes(b)))) found = b;
		}
		if (found == null) return "no button " + a[0] + "; buttons: " + string.Join(" ", names.Distinct());
		Touch(ScreenPos(found.gameObject), found.gameObject);
		return "";
	}

	// "swipe NAME left|right": a finger drawn across the named swipe panel that takes input (a help page, a chapter).
	static string SwipeOn(string[] a)
	{
		SwipePanel found = null;
		List<string> names = new List<string>();
		foreach (SwipePanel p in UnityEngine.Object.FindObjectsOfType(typeof(SwipePanel)))
			if (p.gameObject.activeInHierarchy && p.ControllerEnabled) {
				names.Add(p.name.Replace("(Clone)", ""));
				if (names[names.Count - 1] == a[0]) found = p;
			}
		if (found == null) return "no swipe panel " + a[0] + "; panels: " + string.Join(" ", names.Distinct());
		if (a.Length < 2 || (a[1] != "left" && a[1] != "right")) return "direction left or right";
		Vector2 step = (a[1] == "left" ? -Vector2.right : Vector2.right) * found.SwipeLength;
		Vector2 pos = ScreenPos(found.gameObject);
		EngineLoop.SetPointer(true, pos, found.gameObject);
		EngineLoop.SetPointer(true, pos + step, found.gameObject);
		EngineLoop.SetPointer(true, pos + step * 2f, found.gameObject);
		EngineLoop.SetPointer(false, pos + step * 2f, null);
		Step(4);
		return "";
	}

	// Buttons a finger can hit now: active, with a collider and a live owner, on the screen.
	static IEnumerable<EX2D_Button> Buttons()
	{
		foreach (EX2D_Button b in UnityEngine.Object.FindObjectsOfType(typeof(EX2D_Button)))
			if (b.gameObject.activeInHierarchy && b.GetComponent<Collider>() != null && b.CallBackClass != null && b.CallBackClass.activeInHierarchy
				&& OnScreen(ScreenPos(b.gameObject)))
				yield return b;
	}

	static bool OnScreen(Vector2 p)
	{
		return p.x >= 0f && p.x <= Screen.width && p.y >= 0f && p.y <= Screen.height;
	}

	static bool Takes(EX2D_Button b)
	{
		EX2D_GUIController c = b.CallBackClass.GetComponent<EX2D_GUIController>();
		return c != null && c.ControllerEnabled;
	}

	// New log lines, then the menus and popups opened or closed since the last look.
	static void Flush()
	{
		for (; logMark < EngineLoop.LogLines.Count; logMark++) output.AppendLine(EngineLoop.LogLines[logMark]);
		GUIManager gm = GameScene.GuiRoot.GetComponent<GUIManager>();
		foreach (GameObject go in gm.menuList.Concat(gm.popupList)) {
			if (go == null) continue;
			bool open = go.activeSelf;
			if (open == shown.Contains(go.name)) continue;
			if (open) shown.Add(go.name);
			else shown.Remove(go.name);
			output.AppendLine((open ? "[open " : "[close ") + go.name + "]");
		}
	}

	// The open menus and popups with their texts, the music, a save summary, then the game's part.
	static string Show()
	{
		StringBuilder sb = new StringBuilder();
		GUIManager gm = GameScene.GuiRoot.GetComponent<GUIManager>();
		foreach (GameObject go in gm.menuList.Concat(gm.popupList)) {
			if (go == null || !go.activeSelf) continue;
			sb.AppendLine(go.name + (gm.GetCurrent() == go.name ? " (current)" : ""));
			foreach (exSpriteFont f in go.GetComponentsInChildren<exSpriteFont>())
				if (f.enabled && !string.IsNullOrEmpty(f.text)) sb.AppendLine("  " + (f.name == "Text" ? f.transform.parent.name + "/" : "") + f.name + ": " + f.text.Replace("\n", " / "));
			// The ranking board's medals (rank_1..3 sprites of the rows).
			foreach (exSprite m in go.GetComponentsInChildren<exSprite>())
				if (m.enabled && m.name.StartsWith("rank_")) sb.AppendLine("  medal " + m.name.Substring(5) + ": " + m.transform.parent.name.Replace("(Clone)", " (own row)"));
			// The login card's stamped days.
			if (go.GetComponent<Popup_LoginBonus>() != null)
				sb.AppendLine("  stamps: " + string.Join(" ", Enumerable.Range(1, 7).Where(d => go.transform.FindChild("Frame/Frame0" + d + "/Stamp").gameObject.activeSelf)));
			string buttons = string.Join(" ", Buttons().Where(b => b.CallBackClass == go).Select(b => b.name.Replace("(Clone)", "")).Distinct());
			if (buttons != "") sb.AppendLine("  buttons: " + buttons);
		}
		foreach (SoundManager.SoundKeyValuePair p in GameObject.Find("SoundManager").GetComponent<SoundManager>().g_BGMs)
			if (SoundManager.CheckPlay(p.ID)) sb.AppendLine("BGM " + p.ID);
		SaveData.SaveField s = SaveData.save_field;
		sb.AppendLine("save: level " + (s.level + 1) + ", exp " + s.exp + ", drinks " + s.stone_num + ", CP " + s.command_point + "/5"
			+ ", ranking points " + s.ranking_point + ", opening " + (s.openingFlag ? "seen" : "not seen") + ", tutorial " + (int)s.tutorial_progress);
		StageData data = GameData.StageData;
		for (int c = 0; c < data.GetChapterNum(); c++) {
			if (!s.chapter_unlock[c]) {
				sb.AppendLine("chapter " + (c + 1) + ": locked");
				continue;
			}
			sb.Append("chapter " + (c + 1) + ":");
			for (int st = 0; st < data.GetStageNum(c + 1); st++) {
				int rank = GameManager.GetRank(c, st, s.stage_high_time[c, st]);
				sb.Append(" " + (st + 1) + (rank >= 0 ? ":" + (3 - rank) + "*" : s.stage_unlock[c, st] ? ":open" : ":locked"));
			}
			sb.AppendLine();
		}
		ShowGame(sb);
		return sb.ToString();
	}
}
