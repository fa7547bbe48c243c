// Stand-in for the Unity scene's puzzle and battle parts (PuzzleScene, BattleScene, EffectManager), their prefabs
// (panels, player, enemies, road blocks, effects) and the in-game menus Menu_Game and Menu_Result; art is blank.
using UnityEngine;

public static partial class GameScene
{
	// Animator bools -> the states the scripts wait for ("Base Layer." + name); the first true bool wins.
	static readonly string[] PlayerAnims = { "Dead:Dead", "Battle:Attack", "FireAttack:FireAttack", "Cure:Cure", "AreaClear:AreaOut",
		"Damage:Damage", "Run:Run", "ResultWin:ResultWin", "ResultLose:ResultLose" };
	static readonly string[] EnemyAnims = { "Dead:Dead", "Attack:Attack", "Damage:Damage" };
	// The effects EffectManager loads (under Effect/): the trails fly the power to the battle, the others vanish after a second.
	static readonly string[] Trails = { "3D/Trail_ATK", "3D/Trail_AGL", "3D/Trail_STA", "3D/Trail_Time", "3D/Projectile/RainbowBallBase" };
	static readonly string[] Effects = { "puzzle/Eff_blue", "3D/sp_hitEffect", "3D/Proton Bolt", "3D/Warp Blast", "3D/Slash05", "3D/Slash09",
		"3D/cloud_of_dust", "3D/monster_die/die_blue", "3D/healing/heailngRitual", "3D/player/aura/forceFieldBase",
		"3D/player/fire/MagmaEffect", "3D/player/ice/iceBlockBase", "3D/player/thunder/LightningStrike", "3D/healing/sp_heailng", "UI/crass_change" };

	static partial void BuildGameParts()
	{
		BuildPuzzle();
		BuildBattle();
		BuildMenuGame();
		BuildMenuResult();
	}

	// PuzzleScene/PuzzleController with PanelController/Panels and PuzzleCamera; the panel prefabs by Panel.TYPE.
	static void BuildPuzzle()
	{
		PuzzleController puzzle = Kit.Add<PuzzleController>("PuzzleScene/PuzzleController");
		PanelController panels = Kit.Add<PanelController>("PanelController", puzzle.transform);
		Kit.Obj("Panels", panels.transform);
		Camera camera = Kit.Add<Camera>("PuzzleCamera", puzzle.transform);
		camera.transform.position = new Vector3(3f, 3f, -10f);
		camera.orthographicSize = 4f;

		GameObject model = Kit.Prefab(Kit.Obj("internal_panel", null, typeof(MeshRenderer)));
		panels.blank_panel_prefab = PanelPrefab("blank_panel", null);
		panels.panel_prefab = new GameObject[(int)Panel.TYPE.MAX_NUM];
		for (int t = 0; t < panels.panel_prefab.Length; t++) panels.panel_prefab[t] = PanelPrefab("panel_" + (Panel.TYPE)t, model);
		Kit.Set(puzzle, "back_ground_panel_prefab", Kit.Prefab(Kit.Obj("back_ground_panel", null, typeof(MeshRenderer))));
		Kit.Set(puzzle, "back_ground_panel_piller", Kit.Prefab(Kit.Obj("back_ground_panel_piller", null, typeof(MeshRenderer))));
		puzzle.black_panel_prefab = Kit.Prefab(Kit.Obj("black_panel", null, typeof(MeshRenderer), typeof(FadeColor)));

		// The tutorial's GUI parts (GUIManager's prefabs): the finger icon and the black masks that leave four or five panels lit.
		GUIManager gm = GuiRoot.GetComponent<GUIManager>();
		Kit.Set(gm, "finger_icon", Kit.Prefab(Kit.Obj("FingerIcon", null, typeof(MeshRenderer))));
		Kit.Set(gm, "four_piece_blackpnael_prefab", Kit.Prefab(Kit.Obj("FourBlackPanel", null, typeof(MeshRenderer))));
		Kit.Set(gm, "five_piece_blackpnael_prefab", Kit.Prefab(Kit.Obj("FiveBlackPanel", null, typeof(MeshRenderer))));
	}

	// A panel: the script, a collider on the root (the raycast reads Panel on the hit object), the model Erase hides.
	static GameObject PanelPrefab(string name, GameObject model)
	{
		GameObject go = Kit.Obj(name, null, typeof(Panel), typeof(BoxCollider));
		go.layer = LayerMask.NameToLayer("Panel");
		go.GetComponent<Panel>().internal_panel = model;
		return Kit.Prefab(go);
	}

	// BattleScene: BattleController (camera, player and enemy prefabs), MapController (layers, road blocks);
	// EffectManager (camera, folder) and the effect prefabs.
	static void BuildBattle()
	{
		Transform scene = Kit.Obj("BattleScene").transform;
		BattleController battle = Kit.Add<BattleController>("BattleController", scene);
		Kit.Add<Camera>("BattleCamera", battle.transform).transform.position = new Vector3(0f, 1.5f, -10f);
		battle.player_prefab = Unit("Player", PlayerAnims, typeof(Rigidbody), typeof(CircleShadow), typeof(Player));

		GameObject model = Unit("enemy_model", EnemyAnims);
		GameObject attack = Kit.Obj("SwordAttack", null, typeof(SwordAttack));
		SwordAttack sword = attack.GetComponent<SwordAttack>();
		Kit.Set(sword, "attack_effect_prefab", Effect("Effect/3D/sword_swing"));
		Kit.Set(sword, "hit_effect_prefab", Effect("Effect/3D/sword_hit"));
		Kit.Set(sword, "attack_locator_name", "");
		Kit.Prefab(attack);
		for (int k = 1; k < battle.enemy_prefabs.Length; k++) {
			GameObject enemy = Kit.Obj("Enemy_" + (Enemy.KIND)k, null, typeof(Enemy), typeof(CircleShadow));
			Kit.Set(enemy.GetComponent<Enemy>(), "enemy_model_prefab", model);
			Kit.Set(enemy.GetComponent<Enemy>(), "attack_object_prefab", attack);
			battle.enemy_prefabs[k] = Kit.Prefab(enemy);
		}

		MapController map = Kit.Add<MapController>("MapController", scene);
		foreach (string layer in new[] { "Front", "Middle", "BackGround" }) Kit.Obj(layer, map.transform);
		// The road blocks, also where the map editor loads them.
		for (int i = 0; i < map.map_prefabs.Length; i++)
			map.map_prefabs[i] = Kit.Prefab(Kit.Obj("road_" + i.ToString("D2"), null, typeof(MapBlock)), "Prefabs/road/road_" + i.ToString("D2"));

		EffectManager effects = Kit.Add<EffectManager>("EffectManager");
		Kit.Add<Camera>("EffectCamera", effects.transform).transform.position = new Vector3(0f, 0f, -10f);
		Kit.Obj("Effects", effects.transform);
		foreach (string path in Trails)
			Kit.Prefab(Kit.Obj(path.Substring(path.LastIndexOf('/') + 1), null, typeof(TrailRenderer), typeof(PauseTrailHelper),
				typeof(EffectTweenPanelToBattle)), "Effect/" + path);
		foreach (string path in Effects) Effect("Effect/" + path);
	}

	// A unit's prefab: an Animator whose bools lead to the named states, and the components.
	static GameObject Unit(string name, string[] anims, params System.Type[] comps)
	{
		GameObject go = Kit.Obj(name, null, comps);
		Animator animator = (Animator)Kit.Comp(go, typeof(Animator));
		foreach (string a in anims) animator.controller[a.Split(':')[0]] = "Base Layer." + a.Split(':')[1];
		return Kit.Prefab(go);
	}

	// A blank effect that removes itself after a second, registered under its resource path.
	static GameObject Effect(string path)
	{
		GameObject go = Kit.Obj(path.Substring(path.LastIndexOf('/') + 1), null, typeof(DestroyByTime));
		go.GetComponent<DestroyByTime>().destroyTime = 1f;
		return Kit.Prefab(go, path);
	}

	// The in-game HUD: status panels, banners, battle count, chain popups, damage numbers, red frame, pause button.
	static void BuildMenuGame()
	{
		Menu_Game game = (Menu_Game)Menu("Menu_Game", typeof(Menu_Game), true, false, "*PauseBtn=PauseButton",
			"PauseBackGround=PauseBackGround#BoxCollider", "BattleCount=BattleCount", "BattleCount/Text=BattleCountText", "DamageDisps");
		foreach (string status in new[] { "PlayerStatus", "EnemyStatus" }) {
			Parts(game, game.transform, status + "=" + status, status + "/StateFrame/Bar#exSpriteBorder",
				status + "/StateFrame/Level/Text#exSpriteFont", status + "/StateFrame/time#TimerGauge");
			for (int i = 0; i < 10; i++) Parts(game, game.transform, status + "/StateFrame/time/group1/time_" + i.ToString("D2"));
		}
		Parts(game, game.transform, "ComboBumpup=ComboBumpup");
		for (int i = 1; i <= 4; i++) Parts(game, game.transform, "ComboBumpup/Count" + i + "/Text#exSprite");
		game.CommonAtlas = CommonAtlas;
		game.ChainPanelPrefabs = Template("ChainPanel", typeof(ChainPanel), typeof(exSprite), "Count#CountGraphics", "Count/Count1/Text#exSprite",
			"Count/Count2/Text#exSprite", "Count/Count3/Text#exSprite", "Count/Count4/Text#exSprite").GetComponent<ChainPanel>();
		game.ChainPanelPrefabs.Atlas = CommonAtlas;
		Kit.Set(game, "DamageDisp_Prefab", Template("DamageDisp", typeof(BattleUIDamageDisp), typeof(exSpriteFont)));
		Bind(game, game.transform);
		game.ChainPanelObj.owner = game;
		game.ChainPanelObj.Atlas = CommonAtlas;
	}

	// The result screen: chapter panel, status panel with the player model, win / lose, stars, NEW badges, texts, buttons.
	static void BuildMenuResult()
	{
		Menu_Result result = (Menu_Result)Menu("Menu_Result", typeof(Menu_Result), true, true, "*NextButton=NextButton",
			"NextButton/Text=ButtonText", "*RankingButton", "RankingButton/Text=RankingSendText", "*ExitButton");
		result.StagePanelPrefab = StagePanelPrefab;
		result.AreaPanelPrefab = Kit.Prefab(new GameObject("AreaPanel"));
		result.CharacterStatusPrefs = CharacterStatusPrefab;
		Bind(result, result.transform);
	}
}
