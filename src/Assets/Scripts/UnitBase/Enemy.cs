/*
 * Enemy unit. Awake caches the transform, registers the five state classes with a state machine
 * starting in NOP, and finds the game menu used for damage numbers. Initialize then sets level and
 * kind, fills HP from the stats asset and spawns the model whose Animator the states drive, so it
 * must run before any state that uses GetAnimator. Each stat is looked up from GameData by kind
 * and level on every read, and TakeDamage lowers HP down to 0, the value callers treat as death.
 */
using UnityEngine;

/// <summary>
/// 敵クラス
/// </summary>
public class Enemy : MonoBehaviour
{
	//===========================================================================
	// 種類列挙
	//===========================================================================
	public enum KIND
	{
		/// <summary>
		/// The members' integer values index ATTACK_START_FRAME in State_Enemy_Battle, so any
		/// insertion or reordering must be mirrored there.
		/// </summary>
		NONE,

		SLIME,             // スライム

		YELLOW_SMALL_BEE,	// 小黄蜂
		YELLOW_BIG_BEE,		// 大黄蜂
		BLACK_SMALL_BEE,	// 小黒蜂
		BLACK_BIG_BEE,		// 大黒蜂
		QUEEN_BEE,			// 女王

		SMALL_DRUID,		// 新人ドルイド
		BIG_DRUID,			// ベテラン

		FIGHTER,			// ファイター
		KNITE,				// ナイト
		SWORD_MASTER,		// 剣豪

		MAGE,				// 魔導師
		SORCERER,			// ソーサラー
		WARROCK,			// ウォーロック

		PALADIN,			// パラディン
		EVIL,				// 魔王

		/// <summary>
		/// Count of kinds, not a real kind.
		/// </summary>
		NUM,				// 総数
	}

    //===========================================================================
    // 状態列挙
    //===========================================================================
    public enum STATE
    {
        NOP,
        WAIT,
        BATTLE,
        DEAD,
        DAMAGE,
        MAX_NUM
    }

	//===========================================================================
	// 描画用のオブジェクト
	//===========================================================================
	[SerializeField]
	private GameObject enemy_model_prefab = null;
	/// <summary>
	/// Created in Initialize as a child of the enemy.
	/// </summary>
	private GameObject enemy_model_instance = null;
	/// <summary>
	/// Stays null until Initialize finds an Animator on the model.
	/// </summary>
	private Animator enemy_model_animator = null;

	//===========================================================================
	// 様々な攻撃パターン
	//===========================================================================
	[SerializeField]
	private GameObject attack_object_prefab = null;

	//===========================================================================
	// 各データ
	//===========================================================================
	private Menu_Game menu_game;
	private KIND kind;
	private StateManager<STATE, Enemy> state_manager;
	protected Transform cached_transform;
	/// <summary>
	/// 1-based level, used as an index into the stats asset.
	/// </summary>
	private int lv = 1;
	private bool boss_alert;
	/// <summary>
	/// Set to MaxHP in Initialize and lowered only by TakeDamage.
	/// </summary>
	private int current_hp;


	//===========================================================================
	// 種類ゲッタセッタ
	//===========================================================================
	public KIND GetKind() { return kind; }
	/// <summary>
	/// Changing the kind does not reset HP; the stat getters follow the new kind.
	/// </summary>
	public void SetKind(KIND enemy_kind) { kind = enemy_kind; }

    //===========================================================================
    // 状態ゲッタセッタ
    //===========================================================================
    public void ChangeState(STATE state) { state_manager.ChangeState(state); }
    public STATE GetCurrentState() { return state_manager.GetStateNumber(); }

    //===========================================================================
    // 自分Transformのゲッタ
    //===========================================================================
    public Transform GetTransform(){ return cached_transform; }

    //===========================================================================
    // ボスアラートゲッタセッタ
    //===========================================================================
    public bool BossAlert 
	{
		get{ return boss_alert;	}
		set{ boss_alert = value; }
	}

	//===========================================================================
	// レベルゲッタセッタ
	//===========================================================================
	public int LV 
	{
		get{ return lv;	}
		set{ lv = value; }
	}

	//===========================================================================
	// 残りHPゲッタ
	//===========================================================================
	public int CurrentHP
	{
		get{ return current_hp; }
	}

	//===========================================================================
	// ダメージを受けた
	//===========================================================================
	public int TakeDamage(int damage)
	{
		// The damage number is shown even when the debug flag below leaves HP unchanged.
		menu_game.CreateDamageDisp(damage, cached_transform.position, new Vector3(0f, 30f, 0f));

		//============================
		// デバックコード
		//============================
		if((Property.release == false) && DebugMenu.GetFlag("MUTEKI_ENEMY"))
		{
			return current_hp; // 無敵
		}

		current_hp -= damage;
		// For example, 5 HP minus 8 damage gives -3, which is clamped to 0.
		current_hp = Mathf.Max(current_hp, 0);

		return current_hp;
	}

	//===========================================================================
	// 最大HPゲッタ
	//===========================================================================
	public int MaxHP
	{
		get
		{
			// A missing stats asset for the kind gives 0 instead of a lookup.
			EnemyParamData enemy_data = GameData.EnemyData(kind);
			if(enemy_data == null){ return 0; }

			return enemy_data.GetHP(lv);
		}
	}

	//===========================================================================
	// 表示上のレベル
	//===========================================================================
	public int DispLV
	{
		get
		{
			EnemyParamData enemy_data = GameData.EnemyData(kind);
			if(enemy_data == null){ return 0; }

			return enemy_data.GetDispLV(lv);
		}
	}

	//===========================================================================
	// 攻撃力
	//===========================================================================
	public int AttackPoint
	{
		get
		{
			EnemyParamData enemy_data = GameData.EnemyData(kind);
			if(enemy_data == null){ return 0; }

			return enemy_data.GetAttackPoint(lv);
		}
	}

	//===========================================================================
	// 攻撃間隔
	//===========================================================================
	public float AttackInterval
	{
		get
		{
			EnemyParamData enemy_data = GameData.EnemyData(kind);
			if(enemy_data == null){ return 0f; }

			return enemy_data.GetAttackInterval(lv);
		}
	}

	//===========================================================================
	// 倒した時の獲得経験値
	//===========================================================================
	public int Exp
	{
		get
		{
			EnemyParamData enemy_data = GameData.EnemyData(kind);
			if(enemy_data == null){ return 0; }
			
			return enemy_data.GetExp(lv);
		}
	}

	//===========================================================================
	// スタートで実行
	//===========================================================================
	void Awake()
	{
		cached_transform = transform;

		// States are registered by type, and the machine starts in NOP until something switches
		// it.
		state_manager = new StateManager<STATE, Enemy>(this);
		state_manager.AddState(STATE.NOP, typeof(State_Enemy_Nop));
        state_manager.AddState(STATE.WAIT, typeof(State_Enemy_Wait));
        state_manager.AddState(STATE.BATTLE, typeof(State_Enemy_Battle));
        state_manager.AddState(STATE.DEAD, typeof(State_Enemy_Dead));
        state_manager.AddState(STATE.DAMAGE, typeof(State_Enemy_Damage));

		state_manager.ChangeState(STATE.NOP);
		// The cast yields null if the "Menu_Game" entry is not a Menu_Game.
		menu_game = ((EL_Singleton<GUIManager>.GetInstance().GetMenu("Menu_Game"))as Menu_Game);

		CircleShadow shadow = GetComponent<CircleShadow>();
		if(shadow != null)
		{
			shadow.SetShadowActive(true);
		}
	}

	//===========================================================================
	// 初期化処理
	//===========================================================================
	public void Initialize(int lv, KIND kind)
	{
		this.lv = lv;
		this.kind = kind;
		// Must follow the lv and kind assignments, since MaxHP is looked up from them.
		current_hp = MaxHP;
		
		if(enemy_model_prefab != null)
		{
			enemy_model_instance = GameObject.Instantiate(enemy_model_prefab)as GameObject;
			if(enemy_model_instance != null)
			{
				enemy_model_instance.transform.parent = transform;
				enemy_model_instance.transform.ClearLocal();
				enemy_model_animator = enemy_model_instance.GetComponent<Animator>();
			}
		}
	}
	
	//===========================================================================
	// アニメータゲッタ
	//===========================================================================
	public Animator GetAnimator()
	{
		return enemy_model_animator;
	}

	//===========================================================================
	// 攻撃に使うオブジェクトを生成
	//===========================================================================
	public GameObject CreateAttackObject()
	{
		// Returns null for enemies that have no attack prefab.
		if(attack_object_prefab == null){ return null; }
		return GameObject.Instantiate(attack_object_prefab)as GameObject;
	}
}
