// Stand-in for the Unity scene file: builds the objects, components and inspector values the game's scene
// held (blank art) and starts them in Unity's order. Menus and popups: Scene_Menus.cs; puzzle and battle: Scene_Game.cs.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class GameScene
{
	// The GUI camera object; menus and popups are its children under "GUI/...".
	public static Transform GuiRoot;
	// Become GUIManager.menuList and popupList.
	public static List<GameObject> Menus, Popups;
	// Shared with the result screen: the chapter panel and player status templates, the common atlas.
	public static GameObject StagePanelPrefab, CharacterStatusPrefab;
	public static exAtlas CommonAtlas;
	public static LayerMask GuiMask;

	static readonly string[] BgmKeys = { "TITLE", "UI_BGM_1", "UI_BGM_2", "RESULT", "STRAIN" };
	static readonly string[] SeKeys = { "DECIDE", "CANCEL", "PUZZLE_SLIDE", "PUZZLE_ERASE", "PUZZLE_CHAIN", "PUZZLE_SP_PANEL",
		"SWORD_ATTACK", "FIRE", "ICE", "THUNDER", "BATTLE_CURE_SP", "ENEMY_ATTACK", "HP_RECOVERY", "BATTLE_WIN", "BATTLE_LOSE",
		"LEVEL_UP", "NEW_JOB" };
	// The map BGMs, found by MapData.bgm_no (their UniqueNumber).
	public const int MapBgmCount = 10;

	static partial void BuildGameParts();

	public static void Build(string prefsPath = null)
	{
		if (prefsPath != null) PlayerPrefs.FilePath = prefsPath;
		EngineLoop.Reset();
		EngineLoop.Loading = true;
		// What a new process starts with.
		SaveData.save_field = new SaveData.SaveField();
		GameManager.SetForce(false);
		Menus = new List<GameObject>();
		Popups = new List<GameObject>();
		// One bit per layer index, so a GUI layer at index 8 gives a mask of 256.
		GuiMask = 1 << LayerMask.NameToLayer("GUI");
		CommonAtlas = new exAtlas();
		CommonAtlas.spriteNames.AddRange(new[] { "chain", "chains" });
		// Adds the ten digit sprites "num_0" to "num_9" after "chain" and "chains".
		for (int i = 0; i < 10; i++) CommonAtlas.spriteNames.Add("num_" + i);

		// The GUI camera comes first: GUIManager's Start (which hides every menu) runs before GameManager's.
		GuiRoot = Kit.Obj("GUI", null, typeof(Camera), typeof(GUIManager)).transform;
		// ex2D's pixel-perfect camera: a GUI world unit is a screen pixel.
		GuiRoot.GetComponent<Camera>().orthographicSize = Screen.height / 2f;
		Kit.Obj("Layer_100/FadeIn", GuiRoot, typeof(MeshRenderer));
		Kit.Obj("Layer_100/FadeOut", GuiRoot, typeof(MeshRenderer));
		Kit.Obj("GameManager", null, typeof(GameManager));
		BuildSound();
		GameData data = Kit.Add<GameData>("GameData");
		Kit.Set(data, "stage_data", Resources.Load("Data/StageData", typeof(StageData)));
		Kit.Set(data, "player_data", Resources.Load("Data/PlayerParamData", typeof(PlayerParamData)));
		EnemyParamData[] enemies = new EnemyParamData[(int)Enemy.KIND.NUM];
		// Index 0 is left null. Kind k loads a two-digit file, so kind 7 reads
		// "Data/EnemyParamData_07".
		for (int k = 1; k < enemies.Length; k++)
			enemies[k] = Resources.Load("Data/EnemyParamData_" + k.ToString("00"), typeof(EnemyParamData)) as EnemyParamData;
		Kit.Set(data, "enemy_data", enemies);
		// Named as the Android side addresses its answers.
		Kit.Obj("RankingController", null, typeof(RankingController));
		Kit.Obj("LoginController", null, typeof(LoginController));
		Kit.Obj("ItemShop", null, typeof(ItemShop));
		BuildMenus();
		BuildPopups();
		BuildGameParts();

		GUIManager gm = GuiRoot.GetComponent<GUIManager>();
		gm.menuList = Menus.ToArray();
		gm.popupList = Popups.ToArray();
		// Runs only after every builder has set its fields, and passes only root objects to
		// FillBlanks.
		foreach (UnityEngine.Object t in UnityEngine.Object.FindObjectsOfType(typeof(Transform)))
			if (((Transform)t).parent == null) Kit.FillBlanks(((Transform)t).gameObject);
		// Loading is cleared before EndLoad is called.
		EngineLoop.Loading = false;
		EngineLoop.EndLoad();
	}

	static void BuildSound()
	{
		SoundManager sm = Kit.Add<SoundManager>("SoundManager");
		List<SoundManager.SoundKeyValuePair> bgms = Sounds(BgmKeys);
		// The map BGMs go after the named keys as "BGM_00" to "BGM_09", with UniqueNumber 0 to 9.
		for (int i = 0; i < MapBgmCount; i++) {
			SoundManager.SoundKeyValuePair p = Sounds(new[] { "BGM_" + i.ToString("00") })[0];
			p.UniqueNumber = i;
			bgms.Add(p);
		}
		sm.g_BGMs = bgms.ToArray();
		sm.g_SEs = Sounds(SeKeys).ToArray();
		// An empty array rather than null.
		sm.g_ENVs = new SoundManager.SoundKeyValuePair[0];
		sm.g_BGMSource = Kit.Prefab(Kit.Obj("BGMSource", null, typeof(AudioSource)));
		sm.g_SESource = Kit.Prefab(Kit.Obj("SESource", null, typeof(AudioSource)));
		sm.g_EnvSource = Kit.Prefab(Kit.Obj("EnvSource", null, typeof(AudioSource)));
	}

	// A blank clip per key.
	static List<SoundManager.SoundKeyValuePair> Sounds(string[] keys)
	{
		List<SoundManager.SoundKeyValuePair> list = new List<SoundManager.SoundKeyValuePair>();
		foreach (string key in keys) {
			SoundManager.SoundKeyValuePair p = new SoundManager.SoundKeyValuePair();
			p.ID = key;
			p.Object = new AudioClip();
			p.Object.name = key;
			list.Add(p);
		}
		return list;
	}

	// Makes the objects of specs under parent, one spec each: "[*]path[:Method][=Field][#Type]".
	// * makes it a button of owner (its OnButtonPressed, or Method); Field of owner is set to the object
	// (or to its component of the field's type); Type adds that component. Every object gets a renderer.
	public static void Parts(Component owner, Transform parent, params string[] specs)
	{
		foreach (string spec in specs) {
			string s = spec;
			bool button = s.StartsWith("*");
			if (button) s = s.Substring(1);
			// Each Cut takes everything after the first separator, so the parts must come in the
			// order path:Method=Field#Type. "*Close:Hide=close_btn#BoxCollider" gives type
			// "BoxCollider", field "close_btn", method "Hide" and path "Close".
			string type = Cut(ref s, '#'), field = Cut(ref s, '='), method = Cut(ref s, ':');
			GameObject go = Kit.Obj(s, parent, typeof(MeshRenderer));
			if (button) Kit.Button(s, parent, owner.gameObject, method);
			if (type != null) Kit.Comp(go, FindType(type));
			if (field != null) {
				FieldInfo f = Kit.MustField(owner.GetType(), field);
				// A GameObject field gets the object itself. Any other field gets the component of
				// the field's type on it.
				f.SetValue(owner, f.FieldType == typeof(GameObject) ? (object)go : Kit.Comp(go, f.FieldType));
			}
		}
	}

	// Every still-null GameObject or component field of c (public or serialized) gets the object of that name
	// under c, or a new child of parent named after the field.
	public static void Bind(Component c, Transform parent)
	{
		// Walks from the concrete type up through its bases and stops before EX2D_GUIController or
		// MonoBehaviour, so their fields are never bound. DeclaredOnly visits each field once, at
		// its own level.
		for (Type t = c.GetType(); t != typeof(EX2D_GUIController) && t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(Kit.All | BindingFlags.DeclaredOnly)) {
				bool obj = f.FieldType == typeof(GameObject);
				if (!obj && !typeof(Component).IsAssignableFrom(f.FieldType)) continue;
				// The cast makes Unity's overloaded null test apply. Fields that already hold an
				// object are left untouched.
				if (!Kit.Serialized(f) || (UnityEngine.Object)f.GetValue(c) != null) continue;
				// The name is searched under c, but a new object is made under parent.
				Transform found = Find(c.transform, f.Name);
				GameObject go = found != null ? found.gameObject : Kit.Obj(f.Name, parent, typeof(MeshRenderer));
				f.SetValue(c, obj ? (object)go : Kit.Comp(go, f.FieldType));
			}
	}

	// A descendant by name, nearest first.
	static Transform Find(Transform t, string name)
	{
		// All direct children are checked first. After that, each child's subtree is searched
		// depth-first in child order.
		for (int i = 0; i < t.GetChildCount(); i++)
			if (t.GetChild(i).name == name) return t.GetChild(i);
		for (int i = 0; i < t.GetChildCount(); i++) {
			Transform c = Find(t.GetChild(i), name);
			if (c != null) return c;
		}
		return null;
	}

	static Type FindType(string name)
	{
		// Tries the game assembly, then UnityEngine by full name, then with a "UnityEngine."
		// prefix. Returns null if none of them match.
		return typeof(GameManager).Assembly.GetType(name) ?? typeof(GameObject).Assembly.GetType(name)
			?? typeof(GameObject).Assembly.GetType("UnityEngine." + name);
	}

	// Removes "<sep>rest" from the end of s and returns rest (null when absent).
	static string Cut(ref string s, char sep)
	{
		// Returns null and leaves s unchanged when sep is absent.
		int i = s.IndexOf(sep);
		if (i < 0) return null;
		string rest = s.Substring(i + 1);
		s = s.Substring(0, i);
		return rest;
	}
}
