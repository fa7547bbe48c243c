/*
 * Drives the player character. Awake registers a state class for each STATE value it uses, caches
 * the transform, animator and game menu, sets HP from the saved level, and starts in WAIT. State
 * classes reach the cached parts through GetTransform and GetAnimator and move the player between
 * states with ChangeState. TakeDamage and CureHP keep current_hp between 0 and max_hp, and
 * EnemyDieCheck chooses the next player and battle states after a hit.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class Player : MonoBehaviour {
	public enum STATE
	{
		PUZZLE_READY,
	    WAIT,
		RUN,
		DOWN,
		BATTLE,
		FIRE_ATTACK,
		ICE_ATTACK,
		THUNDER_ATTACK,
		CURE,
		DEAD,
		AREA_CLEAR,
		STAGE_SELECT,
		KNOCK_BACK,
		DAMAGE,
		
		RESULT_WIN,
		RESULT_LOSE
	}
	
	/// <summary>
	/// Local position and facing that PuzzleReady and Down return the player to; the rotation is 90
	/// degrees about the y axis.
	/// </summary>
	public readonly Vector3 default_position = new Vector3(-3.0f,0.0f,0.0f);
	public readonly Quaternion default_rotation = Quaternion.AngleAxis(90f,Vector3.up);
	
	private Transform cache_trans;
	private Animator cache_animator;
	private Menu_Game menu_game;
	
	[SerializeField]
	private int max_hp;
	[SerializeField]
	private int current_hp;
	private int exp;
	
	private StateManager<STATE,Player> state_manager;
	
	
	public Transform GetTransform() {
		return cache_trans;
	}
	
	public Animator GetAnimator() {
		return cache_animator;
	}
	
	public int MaXHP {
		get {
			return max_hp;
		}
	}
	public int CurrentHP {
		get {
			// While in DEAD the property reports 0, whatever current_hp holds.
			if( GetCurrentState()==STATE.DEAD ) {
				return 0;
			}
			
			return current_hp;
		}
	}
	
	public int TakeDamage( int damage ) {
		//ダメージを受けたときのSEを再生
		SoundManager.PlaySE("ENEMY_ATTACK", -1.0f);
		
		// ダメージを表示
		menu_game.CreateDamageDisp( damage, cache_trans.position, new Vector3(0.0f,30.0f,0.0f) );
	    // ダメージを受けたら、現在のHPを減らす
		current_hp -= damage;
		// HP never drops below 0: 10 HP hit for 15 ends at 0, not -5. The state is not changed
		// here.
		current_hp = Mathf.Max( current_hp, 0 );
		
		PuzzleController puzzle_controller = EL_Singleton<PuzzleController>.GetInstance();
		//ダメージをうけると画面が揺れる
		if( puzzle_controller!=null ) {
			puzzle_controller.PanelController.ShakeAll();
		}
		return current_hp;
	}
	
	/// <summary>
	/// 回復する
	/// </summary>
	/// <param name="cure">回復値</param>
	public int CureHP( int cure ) {
		/*SaveDataに登録したレベルを取得*/
		int player_lv = SaveData.save_field.level;
		/*レベル別の回復率を取得*/
		float cureRate = GameData.PlayerData.GetCureRate(player_lv);
		/*回復値を計算*/
		current_hp += (int)(cure * cureRate);
		/*最大回復値を超えるときは調整*/
		current_hp = Mathf.Min(current_hp,MaXHP);
		
		// The heal is scaled by the level's cure rate, truncated, then capped: cure 30 at rate 0.5
		// adds 15, and the result never exceeds MaXHP.
		return current_hp;
	}
	
	public void ResetCurrentHP() {
		current_hp = MaXHP;
	}
	
	public int Exp {
		get {
			return exp;	
		}
	}
	
	public void AddExp(int point) {
		exp += point;
	}
	
	public void ChangeState( STATE state ) {
		state_manager.ChangeState(state);
	}
	
	public STATE GetCurrentState() {
		return state_manager.GetStateNumber();
	}
	
	public STATE GetOldState() {
		return state_manager.GetOldStateNumber();
	}
	
	/// <summary>
	/// プレイヤー初期化
	/// </summary>
	private void Awake() {
		
		// 状態クラスのインスタンスを生成しておく
		state_manager = new StateManager<STATE, Player>(this);
		// Every state reachable through ChangeState must be registered here; the manager is
		// created first so later calls can use it.
		state_manager.AddState(STATE.PUZZLE_READY, typeof(State_Player_PuzzleReady));
		state_manager.AddState(STATE.WAIT, typeof(State_Player_Wait));
		state_manager.AddState(STATE.RUN, typeof(State_Player_Run));
		state_manager.AddState(STATE.DOWN, typeof(State_Player_Down));
		state_manager.AddState(STATE.BATTLE, typeof(State_Player_Battle));
		state_manager.AddState(STATE.FIRE_ATTACK, typeof(State_Player_FireAttack));
		state_manager.AddState(STATE.ICE_ATTACK, typeof(State_Player_IceAttack));
		state_manager.AddState(STATE.THUNDER_ATTACK, typeof(State_Player_ThunderAttack));
		state_manager.AddState(STATE.CURE, typeof(State_Player_CureSP));
		state_manager.AddState(STATE.DEAD, typeof(State_Player_Dead));
		state_manager.AddState(STATE.AREA_CLEAR, typeof(State_Player_AreaClear));
		state_manager.AddState(STATE.STAGE_SELECT, typeof(State_Player_StageSelect));
		state_manager.AddState (STATE.DAMAGE, typeof(State_Player_Damage));
		state_manager.AddState(STATE.RESULT_WIN, typeof(State_Player_ResultWin));
		state_manager.AddState(STATE.RESULT_LOSE, typeof(State_Player_ResultLose));
		//初期化
		cache_trans = this.transform;
		cache_animator = GetComponent<Animator>();
		menu_game = EL_Singleton<GUIManager>.GetInstance().GetMenu("Menu_Game") as Menu_Game;
		
		InitializeParam();
		
		state_manager.ChangeState(STATE.WAIT);
		
	}
	
	/// <summary>
	/// プレイヤーの諸々をリセットする
	/// </summary>
	public void InitializeParam() {
		// Max HP comes from the saved level, current HP is set to it and experience returns to 0;
		// PuzzleReady calls this again at each puzzle start.
		int player_lv = SaveData.save_field.level;
		// レベルに応じて、最大HPを作成
		max_hp = GameData.PlayerData.GetHP(player_lv);
		// HPをリバイバルする
		ResetCurrentHP();
		// 経験値をリセット
		exp = 0;
		
	}
	
	/// <summary>
	/// 敵が死んだかどうかの判定
	/// </summary>
	/// <returns><c>true</c>, 死んだ場合, <c> false</c> otherwise.</returns>
	/// <param name='enemy'>敵キャラスクリプトのインスタンス</param>
	public bool EnemyDieCheck( Enemy enemy ) {
		// 敵が死んだかの判定
		BattleController controller = EL_Singleton<BattleController>.GetInstance();
		// This local holds the enemy's HP and hides the player's field of the same name.
		int current_hp = enemy.CurrentHP;
		// Only exactly 0 counts as defeated; any other value sends the enemy to DAMAGE.
		if( current_hp==0 ) {
			enemy.ChangeState(Enemy.STATE.DEAD);
			
			// Once the chained defeat count reaches the number the stage requires, the battle
			// moves to CHECK_NEXT_AREA and the player to AREA_CLEAR; otherwise the player runs on.
			if( EL_Singleton<MapController>.GetInstance().GetStageClearDefeatEnemyNum() <= controller.DefeatEnemyChainNum ) {
				controller.ChangeState( BattleController.STATE.CHECK_NEXT_AREA );
				ChangeState(STATE.AREA_CLEAR);
			} else {
				ChangeState(STATE.RUN);
				
			}
			
			return true;
		} else {
			enemy.ChangeState(Enemy.STATE.DAMAGE);
		}
		
		return false;
	}
}
