/*
 * Draws one character's status frame (HP bar, level number and timer gauge) from battle state on
 * every unpaused frame. Init picks enemy or player mode, finds the child objects by path and
 * clears the bars. It must run before Update, because the timer gauge and HP bar are used without
 * null checks. In enemy mode the enemy is fetched from MapController when none is set. In player
 * mode the player comes from BattleController and the level from SaveData.
 */
using UnityEngine;

/// <summary>
/// ステータスクラス
/// </summary>
public class CharacterStatus : MonoBehaviour {
	/// <summary>
	/// Width of a full HP bar; SetHpBar multiplies it by hp/maxHP.
	/// </summary>
	private const float HpBarWidth = 80f;

	private bool					m_Pause;			// ポーズフラグ
	private bool					m_EnemyFlag;		// エネミーフラグ
	private exSpriteBorder			m_HitPointBar;		// HPゲージ
	private GameObject				m_Level;			// Level表示
	private exSpriteFont			m_LevelNum;			// Level
	private Enemy					m_Enemy;			// エネミー
	private Player					m_Player;			// プレイヤー
	private TimerGauge				m_TimerGauge;		// 時間ゲージ

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterStatus ( ) {
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init ( bool enemy ) {
		Transform Obj = null;
		m_EnemyFlag = enemy;

		// 子オブジェクトの検索
		do {
			Obj = transform.FindChild( "StateFrame/Bar" );
			if ( Obj != null ) { m_HitPointBar = Obj.GetComponent<exSpriteBorder>( ); }
			Obj = transform.FindChild( "StateFrame/Level" );
			if ( Obj != null ) { m_Level = Obj.gameObject; }
			Obj = transform.FindChild( "StateFrame/Level/Text" );
			if ( Obj != null ) { m_LevelNum = Obj.GetComponent<exSpriteFont>( ); }
			Obj = transform.FindChild ( "StateFrame/time" );
			if ( Obj != null ) { m_TimerGauge = Obj.GetComponent<TimerGauge> ( ); }
		} while ( false );

		// Called without a null check, so the "StateFrame/time" child with a TimerGauge must
		// exist.
		m_TimerGauge.Init( );
		// Starts with an empty action gauge and a hidden HP bar (hp 0 of 1).
		Clear ( );
	}

	/// <summary>
	/// クリア
	/// </summary>
	public void Clear ( ) {
		SetActionBar( 0 );
		SetHpBar( 0, 1 );
	}

	/// <summary>
	/// Setting null makes the next UpdateData fetch the next enemy from MapController.
	/// </summary>
	public void SetEnemy ( Enemy enemy ) { m_Enemy = enemy; }

	/// <summary>
	/// ポーズ切り替え
	/// </summary>
	/// <param name='pause'>
	/// Pause.
	/// </param>
	public void SetPause ( bool pause ) { m_Pause = pause; }
	
	/// <summary>
	/// 更新
	/// </summary>
	private void Update ( ) {
		// ポーズチェック
		if ( m_Pause ) { return; }
		UpdateData();
		
	}

	/// <summary>
	/// データ更新
	/// </summary>
	public void UpdateData ( ) {
		if ( m_EnemyFlag ) {
			if ( m_Enemy == null ) {
				// Fetched lazily; it stays null when the map returns none, and the next frame
				// tries again.
				m_Enemy = EL_Singleton<MapController>.GetInstance().GetNextEnemy();
			}
			if ( m_Enemy != null ) {
				// エネミーの時
				EL_Singleton<BattleController>.GetInstance().PlayerAttackGauge.GetValue();
				SetLevel( m_Enemy.DispLV );
				SetHpBar( m_Enemy.CurrentHP, m_Enemy.MaxHP );
				SetActionBar( EL_Singleton<BattleController>.GetInstance().EnemyAttackGauge.GetValue() );
			} else {
				// With no enemy, hp 0 hides the HP bar while the action gauge keeps tracking the
				// enemy attack gauge.
				SetHpBar( 0, 1 );
				SetActionBar( EL_Singleton<BattleController>.GetInstance().EnemyAttackGauge.GetValue() );
			}
		} else {
			m_Player = EL_Singleton<BattleController>.GetInstance().GetPlayer();
			if ( m_Player == null ) { return; }
			int level = SaveData.save_field.level;
			// The shown level is the saved level plus one; for example, a saved 0 displays "1".
			SetLevel ( SaveData.save_field.level + 1 );
			SetHpBar( m_Player.CurrentHP, m_Player.MaXHP );
			SetActionBar( EL_Singleton<BattleController>.GetInstance().PlayerAttackGauge.GetValue() );
		}
	}

	/// <summary>
	/// レベルセット
	/// </summary>
	public void SetLevel ( int level ) {
		// 表示更新
		if ( m_LevelNum != null ) { m_LevelNum.text = "" + level; }
	}

	/// <summary>
	/// ActionBarセット
	/// </summary>
	public void SetActionBar ( float time ) {
		// 更新
		m_TimerGauge.SetTime ( time );
	}

	/// <summary>
	/// HpBarセット
	/// </summary>
	public void SetHpBar ( int hp, int maxHP ) {
		// Float division, so a maxHP of 0 does not throw. For example, hp 30 of 120 gives Rate
		// 0.25 and a bar width of 20.
		float Rate = (float)hp / (float)maxHP;
		// 何もないとき
		if ( Rate <= 0f ) { Rate = 0f; }
		if ( Rate >= 1f ) { Rate = 1f; }
		// 更新
		if ( hp <= 0 ) {
			// At zero HP the bar object is hidden rather than drawn with width 0.
			m_HitPointBar.gameObject.SetActive(false);
		} else {
			m_HitPointBar.gameObject.SetActive(true);
		}
		m_HitPointBar.width = HpBarWidth * Rate;
	}
}
