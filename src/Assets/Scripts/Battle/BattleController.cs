using UnityEngine;

/// <summary>
/// Battle core: mode, player, enemies, gauges, timer
/// </summary>
public class BattleController : EL_Singleton<BattleController>
{
	public enum STATE
	{
		WAIT,
		BATTLE,
		TUTORIAL,
		CHECK_NEXT_AREA,
		GAME_OVER,
	}

	// local x of an enemy on its block (isExistEnemyInCamera wants 0..1.5 in front of the player)
	private const float ENEMY_POSITION_X = 0.5f;

	//===========================================================================
	// Inspector
	//===========================================================================
	public GameObject player_prefab;
	public GameObject[] enemy_prefabs = new GameObject[(int)Enemy.KIND.NUM];	// indexed by Enemy.KIND
	public int[] rank_level = { 20, 50 };	// levels (0-based) where class 1 and class 2 begin

	// limits: erased panels (x chain bonus) for the player and SP gauges; 1 = one attack interval for the enemy
	public BattleGauge player_attack_gauge = new BattleGauge { limit = 15f };
	public BattleGauge enemy_attack_gauge = new BattleGauge { limit = 1f };
	public BattleGauge fire_attack_gauge = new BattleGauge { limit = 20f };
	public BattleGauge ice_attack_gauge = new BattleGauge { limit = 20f };
	public BattleGauge thunder_attack_gauge = new BattleGauge { limit = 20f };
	public BattleGauge cure_attack_gauge = new BattleGauge { limit = 20f };

	//===========================================================================
	// Data
	//===========================================================================
	private STATE state = STATE.WAIT;
	private bool is_wait_stage_clear;
	private bool is_pause;
	private float battle_timer;
	private Player player;
	private Enemy gauge_target;
	private Camera battle_camera;
	private int chapter_no;
	private int stage_no;
	private int area_no;

	public BattleGauge PlayerAttackGauge { get { return player_attack_gauge; } }
	public BattleGauge EnemyAttackGauge { get { return enemy_attack_gauge; } }
	public BattleGauge FireAttackGauge { get { return fire_attack_gauge; } }
	public BattleGauge IceAttackGauge { get { return ice_attack_gauge; } }
	public BattleGauge ThunderAttackGauge { get { return thunder_attack_gauge; } }
	public BattleGauge CureAttackGauge { get { return cure_attack_gauge; } }

	// queued SP attacks (tapped SP panels)
	public int RequestFireSPCount { get; set; }
	public int RequestIceSPCount { get; set; }
	public int RequestThunderSPCount { get; set; }
	public int RequestCureSPCount { get; set; }

	// enemies killed in this stage
	public int DefeatEnemyChainNum { get; set; }

	// seconds of battle in this stage
	public float BattleTimer { get { return battle_timer; } }

	public Camera BattleCamera { get { return battle_camera; } }

	public Player GetPlayer() { return player; }
	public STATE GetCurrentState() { return state; }
	public bool IsGameOver() { return state == STATE.GAME_OVER; }
	public bool IsWaitStageClear() { return is_wait_stage_clear; }

	//===========================================================================
	// Initialize
	//===========================================================================
	protected override void Initialize()
	{
		Transform camera = transform.FindChild("BattleCamera");
		if(camera != null)
		{
			battle_camera = camera.gameObject.GetComponent<Camera>();
		}
	}

	//===========================================================================
	// Stage start (1-based numbers)
	//===========================================================================
	public void InitializeGame(int chapter, int stage, int area)
	{
		chapter_no = chapter;
		stage_no = stage;
		area_no = area;

		state = STATE.WAIT;
		is_wait_stage_clear = false;
		battle_timer = 0f;
		DefeatEnemyChainNum = 0;
		RequestFireSPCount = 0;
		RequestIceSPCount = 0;
		RequestThunderSPCount = 0;
		RequestCureSPCount = 0;
		player_attack_gauge.ClearValue();
		enemy_attack_gauge.ClearValue();
		fire_attack_gauge.ClearValue();
		ice_attack_gauge.ClearValue();
		thunder_attack_gauge.ClearValue();
		cure_attack_gauge.ClearValue();

		// the battle player is made once and lives under this object
		if(player == null)
		{
			player = CreatePlayer();
			player.transform.parent = transform;
		}

		StartArea();

		// a new board for every stage
		PuzzleController.GetInstance().InitializePuzzleScene();
	}

	// Loads the current area's map and readies the player
	private void StartArea()
	{
		gauge_target = null;
		player.ChangeState(Player.STATE.PUZZLE_READY);
		MapController.GetInstance().InitializeStage(chapter_no * 1000 + stage_no * 10 + area_no);
	}

	//===========================================================================
	// Mode change; a repeat does nothing, except the second CHECK_NEXT_AREA
	// (the player has walked out) which goes on to the next area
	//===========================================================================
	public void ChangeState(STATE next)
	{
		if(state == next)
		{
			if((next == STATE.CHECK_NEXT_AREA) && !is_wait_stage_clear)
			{
				area_no++;
				StartArea();
				state = STATE.BATTLE;
			}
			return;
		}

		state = next;
		if(next == STATE.CHECK_NEXT_AREA)
		{
			// no further area: the stage is cleared, the board falls away
			if(GameData.StageData.GetAreaNum(chapter_no, stage_no) <= area_no)
			{
				is_wait_stage_clear = true;
				PuzzleController.GetInstance().ChangeState(PuzzleController.STATE.STAGE_CLEAR);
			}
		}
	}

	//===========================================================================
	// Timer and enemy gauge
	//===========================================================================
	void Update()
	{
		if(is_pause || (state != STATE.BATTLE))
		{
			return;
		}

		battle_timer += Time.deltaTime;

		MapController map = MapController.GetInstance();
		Enemy enemy = map.GetNextEnemy();
		if(enemy != gauge_target)
		{
			gauge_target = enemy;
			enemy_attack_gauge.ClearValue();
		}
		// fills only while the enemy faces the player
		if((enemy != null) && map.isExistEnemyInCamera() && (enemy.AttackInterval > 0f))
		{
			enemy_attack_gauge.AddValue(Time.deltaTime / enemy.AttackInterval);
		}
	}

	//===========================================================================
	// Power of erased panels: player gauge and the colour's SP gauge
	//===========================================================================
	public void AddPuzzlePower(Panel.TYPE type, float power)
	{
		player_attack_gauge.AddValue(power);

		switch(type)
		{
		case Panel.TYPE.FIRE:		fire_attack_gauge.AddValue(power);		break;
		case Panel.TYPE.HP:			cure_attack_gauge.AddValue(power);		break;
		case Panel.TYPE.ICE:		ice_attack_gauge.AddValue(power);		break;
		case Panel.TYPE.THUNDER:	thunder_attack_gauge.AddValue(power);	break;
		}
	}

	//===========================================================================
	// Pause: timer, gauges and the player stop
	//===========================================================================
	public void SetPause(bool pause)
	{
		is_pause = pause;
		if(player != null)
		{
			player.gameObject.SetUpdateEnable(!pause);
		}
	}

	//===========================================================================
	// A new player (idle, for the menus' model)
	//===========================================================================
	public Player CreatePlayer()
	{
		GameObject obj = GameObject.Instantiate(player_prefab) as GameObject;
		Player new_player = obj.GetComponent<Player>();
		new_player.ChangeState(Player.STATE.STAGE_SELECT);
		return new_player;
	}

	//===========================================================================
	// A new enemy on the newest ground block (null for NONE)
	//===========================================================================
	public Enemy CreateEnemy(Enemy.KIND kind, int lv)
	{
		if(kind == Enemy.KIND.NONE)
		{
			return null;
		}

		GameObject obj = GameObject.Instantiate(enemy_prefabs[(int)kind]) as GameObject;
		Enemy enemy = obj.GetComponent<Enemy>();
		enemy.Initialize(lv, kind);

		MapController map = MapController.GetInstance();
		if(map != null)
		{
			map.SetEnemy(obj);
			obj.transform.localPosition = new Vector3(ENEMY_POSITION_X, 0f, 0f);
		}
		return enemy;
	}

	//===========================================================================
	// Class of a level (0-based): 0, 1, 2
	//===========================================================================
	public int GetPlayerRank(int level)
	{
		int rank = 0;
		while((rank < rank_level.Length) && (rank_level[rank] <= level))
		{
			rank++;
		}
		return rank;
	}
}

/// <summary>
/// A gauge filled up to a limit (attack and SP gauges)
/// </summary>
[System.Serializable]
public class BattleGauge
{
	public float limit = 1f;
	[System.NonSerialized]
	private float value;

	public bool IsOverLimit() { return value >= limit; }
	public void ClearValue() { value = 0f; }
	public void AddValue(float add) { value += add; }

	// one attack's worth is used, the rest is kept
	public void UseOneGauge() { value = Mathf.Max(value - limit, 0f); }

	// fill ratio 0..1
	public float GetValue() { return Mathf.Clamp01(value / limit); }
}
