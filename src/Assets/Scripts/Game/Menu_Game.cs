/*
 * Runs the in-game HUD: it registers the menu's states in Initialize and pools the chain-count
 * panels. It also plays tweened effect panels, spawns damage popups, pulses a red frame at low HP,
 * and handles pause. Effect panels are started through Common.UIOpen/UIClose helpers that call a
 * private method of this class by its string name when a tween ends. Those callbacks set the
 * public completion flags or chain into the next tween. Pausing freezes the tweens, the child
 * panels and the four controller singletons together.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; // Queue用.

public class Menu_Game : EX2D_GUIController
{
	/// <summary>
	/// Count of chain panels instantiated in Initialize and the starting capacity of
	/// chain_panel_queue. SetChainCount takes one panel from the queue per call, and this file only
	/// adds panels during Initialize.
	/// </summary>
	private const int	CHAIN_PANEL_MAX_NUM	= 20;	// 最大表示数.

	public  exAtlas	    CommonAtlas;						// 共通アトラス.

	// ゲーム中に表示/非表示を切り替えるオブジェクト.
	public GameObject	EffBattleStart;
	public GameObject	EffStageClear;
	public GameObject	EffLose;
	public GameObject	ComboPanel;
	public GameObject	BattleCount;
	public GameObject	CompeObj;
	public GameObject   PauseButton;
	public GameObject   BossAlert;
	public GameObject   PauseBackGround;
	public GameObject	PauseText;

	public ChainPanel	  ChainPanelPrefabs;

	public exSpriteBorder	RedFrame;

	public CharacterStatus	PlayerStatus;
	public CharacterStatus	EnemyStatus;
	public ChainPanel		ChainPanelObj;
	public CountGraphics	ComboBumpup;

	public Vector3			BattleStartPos;
	public Vector3			PuzzleTimePos;
	public Vector3			StageClearPos;
	public exSpriteFont		BattleCountText;

	// ローカル変数(メインループだけで使う)
	private StateManager<STATE, Menu_Game>  state_manager;

	public  float   TimerBackTime;
	public  float   TimerBackSpeed;
	public  bool    TimerBackTimeFlag;
	/// <summary>
	/// These completion flags are cleared when PlayAnim or PlayOpenAnimation starts a tween. They
	/// turn true only when the named tween callback runs, so a reader can wait on them to know an
	/// animation finished.
	/// </summary>
	public	bool	BattleStartFlag;
	public	bool	LoseCompleteFlag;
	public	bool	StageClearCompleteFlag;
	public	bool	BattleCountOpenCompleteFlag;
	public	bool	BattleCountCloseCompleteFlag;
	public	bool	PauseOpenCompeleteFlag;
	public	bool	PauseCloseCompeleteFlag;
	public	bool	PlayerStatusOpenCompeleteFlag;
	public	bool	PlayerStatusCloseCompeleteFlag;
	public	bool	EnemyStatusOpenCompeleteFlag;
	public	bool	EnemyStatusCloseCompeleteFlag;
	public int      BattleGameCount;
	/// <summary>
	/// Written only through SetPause, so the paused state and the frozen tweens and controllers
	/// change together.
	/// </summary>
	private bool	Pause;
	/// <summary>
	/// TimeRedFrame is the red frame's alpha, kept between 0 and 1. TimeRedSpeed scales
	/// Time.deltaTime, TimeRedFlag true means the alpha is rising, and TimeRedLockFlag, once set by
	/// ClearRedFrame, stops UpdateRedFrame. No code here clears the lock.
	/// </summary>
	public  float	TimeRedFrame;
	public  float   TimeRedSpeed = 1.0f;
	public	bool	TimeRedFlag;
	public	bool	TimeRedLockFlag;

	[SerializeField]
	public UIPosition	BumpupPanelPos;
	public UIPosition	StateBumpupPos;
	public UIPosition	EffectPos;
	public UIPosition   ComboPos;
	public UIPosition   TimeUpPos;
	public UIPosition   PauseTextPos;
	public UIPosition	BattleCountPos;
	public UIPosition	PlayerStatusPos;
	public UIPosition	EnemyStatusPos;

	public Color		PauseOpenColor;
	public Color		PauseCloseColor;

	[SerializeField]
	private GameObject DamageDisp_Prefab = null;		/// ダメージ表示用プレハブ.
	/// <summary>
	/// Looked up by name in PlayOpenAnimation("Default"); CreateDamageDisp parents every popup
	/// under it.
	/// </summary>
	private Transform  DamageDisp_Instance_Folder = null;		/// ダメージ表示格納フォルダ.

	/// <summary>
	/// 画面上部の連鎖数表示用パネル(キュー)
	/// </summary>
	private Queue<ChainPanel> chain_panel_queue = new Queue<ChainPanel>(CHAIN_PANEL_MAX_NUM);

	/// 内部クラスの宣言.
	/// <summary>クラスの状態を表します.</summary>
	public enum STATE
	{
		/// <summary>
		/// Initialize registers a state class for every value here except STAGE_START and
		/// GAME_CLEAR.
		/// </summary>
		READY,		// 初期化(ここ以外遷移禁止)
		WAIT,		// 待機.
		RESET_00,
		RESET_01,
		FADE_IN,		// Panelを表示する.
		PUZZLE_START_00,
		PUZZLE_START_01,
		PUZZLE_START_02,
		PUZZLE_START_03,
		PUZZLE_START_04,
		PUZZLE_START_05,
		STAGE_START,
		MAIN_PUZZLE,	// メインで動いている
		STAGE_CLEAR_00,
		STAGE_CLEAR_01,
		LOSE_00,
		LOSE_01,
		GAME_OVER,				// ゲームオーバー.
		GAME_CLEAR,			// ゲームクリア.(チュートリアル用)
		FADE_OUT,
		PAUSE,
	};

	/// <summary>
	/// Delegates to state_manager, so it must not be called before Initialize has created it.
	/// </summary>
	public void ChangeState(STATE state){
		state_manager.ChangeState(state);
	}

	// 現在のステートを返す.
	public STATE  GetCurrentState(){ return  state_manager.GetStateNumber(); }
	// 前回のステートを返す.
	public STATE  GetOldState(){ return state_manager.GetOldStateNumber();  }


	// 初期化.
	public override void Initialize()
	{
		// The pause background starts with its collider off and the closed colour; SetPause
		// switches the collider with the pause state.
		PauseBackGround.collider.enabled = false;
		PauseBackGround.renderer.material.color = PauseCloseColor;
		// ステートマネージャー作成.
		this.state_manager = new StateManager<STATE,Menu_Game>( this );

		// ステートマネージャーにステート追加.
		this.state_manager.AddState( STATE.READY,	   typeof(MenuGame_State_Ready) );
		this.state_manager.AddState( STATE.WAIT,	   typeof(MenuGame_State_Wait) );
		this.state_manager.AddState( STATE.RESET_00,	   typeof(MenuGame_State_Reset00) );
		this.state_manager.AddState( STATE.RESET_01,	   typeof(MenuGame_State_Reset01) );
		this.state_manager.AddState( STATE.FADE_IN,	   typeof(MenuGame_State_FadeIn) );
		this.state_manager.AddState( STATE.PUZZLE_START_00, typeof(MenuGame_State_PuzzleStart00) );
		this.state_manager.AddState( STATE.PUZZLE_START_01, typeof(MenuGame_State_PuzzleStart01) );
		this.state_manager.AddState( STATE.PUZZLE_START_02, typeof(MenuGame_State_PuzzleStart02) );
		this.state_manager.AddState( STATE.PUZZLE_START_03, typeof(MenuGame_State_PuzzleStart03) );
		this.state_manager.AddState( STATE.PUZZLE_START_04, typeof(MenuGame_State_PuzzleStart04) );
		this.state_manager.AddState( STATE.PUZZLE_START_05, typeof(MenuGame_State_PuzzleStart05) );
		this.state_manager.AddState( STATE.MAIN_PUZZLE,	   typeof(MenuGame_State_MainPuzzle) );
		this.state_manager.AddState( STATE.STAGE_CLEAR_00,	   typeof(MenuGame_State_StageClear00) );
		this.state_manager.AddState( STATE.STAGE_CLEAR_01,	   typeof(MenuGame_State_StageClear01) );
		this.state_manager.AddState( STATE.LOSE_00,	typeof(MenuGame_State_Lose00) );
		this.state_manager.AddState( STATE.LOSE_01,	typeof(MenuGame_State_Lose01) );
		this.state_manager.AddState( STATE.FADE_OUT,typeof(MenuGame_State_FadeOut) );
		this.state_manager.AddState( STATE.GAME_OVER, typeof(MenuGame_State_GameOver) );
		this.state_manager.AddState( STATE.PAUSE, typeof(MenuGame_State_Pause) );
		// デフォルトのステートを設定.
		this.state_manager.ChangeState( STATE.READY );

		// 連鎖数表示用パネルの生成.
		for (int i = 0; i < CHAIN_PANEL_MAX_NUM; i++)
		{
			// A null instantiation result is skipped, so the pool can hold fewer than
			// CHAIN_PANEL_MAX_NUM panels.
			ChainPanel		panel = (ChainPanel) Instantiate(ChainPanelPrefabs);
			if (panel != null)
			{
				chain_panel_queue.Enqueue(panel);
			}
		}
	}

	/// <summary>
	/// 文字列指定によるオープン
	/// </summary>
	/// <param name="animationName">Open-Nameとなる文字列</param>
	public override void Open(string animationName)
	{		
		base.Open( animationName );	
	}

	/// <summary>
	/// 文字列指定によるクローズ
	/// </summary>
	/// <param name="animationName">Close-Nameとなる文字列</param>
	public override void Close(string animationName)
	{
		base.Close( animationName );
	}

	protected override void AssignLocalizedStrings()
	{
	}

	/// <summary>
	/// Each name is checked in a separate if, so only the block whose name matches runs; an unknown
	/// name only runs the base animation.
	/// </summary>
	protected override void PlayOpenAnimation( string animationName )
	{
		base.PlayOpenAnimation( animationName );
		
		if( animationName.Equals( "Default" ) )
		{
			// Opening "Default" resets the screen: it goes back to WAIT, hides the chain and combo
			// panels, and returns tweens and positions to their defaults through Clear.
			state_manager.ChangeState(STATE.WAIT);
			if (ChainPanelObj != null)
			{
				ChainPanelObj.gameObject.SetActive(false);
			}
			if (ComboPanel != null)
			{
				ComboPanel.gameObject.SetActive(false);
			}

			Clear ();

			// ダメージ表示格納フォルダの取得
			this.DamageDisp_Instance_Folder = this.transform.FindChild("DamageDisps");
			OnOpened();
		}
		if( animationName.Equals( "Lose" ) )
		{
			// The first tween reports OnOpened and the scale tween calls LoseComplete.
			// LoseComplete sets the flag and starts the close after a 6 second delay, and
			// SetLoseCompleteFlag sets the flag again when that close ends.
			LoseCompleteFlag = false;
			Common.UIOpen(EffLose, StageClearPos, StageClearPos, null, false, 0.2f, 0.0f, "OnOpened" );
			Common.UIOpenScale(EffLose, EffectPos, gameObject, true, 0.5f, 0.0f, "LoseComplete" );
			SoundManager.StopBGM(string.Empty, 0.1f);
			SoundManager.PlaySE("BATTLE_LOSE");

		}
		if( animationName.Equals( "StageClear" ) )
		{
			// Unlike the lose path, SetStageClearCompleteFlag is empty, so the flag comes only
			// from StageClearComplete, before the 6 second close finishes.
			StageClearCompleteFlag =false;
			Common.UIOpen(EffStageClear, StageClearPos, StageClearPos, null, false, 0.2f, 0.0f, "OnOpened" );
			Common.UIOpenScale(EffStageClear, EffectPos, gameObject, true, 0.5f, 0.0f, "StageClearComplete" );
			SoundManager.StopBGM(string.Empty, 0.1f);
			SoundManager.PlaySE("BATTLE_WIN");
		}
		if(animationName.Equals("ComboPanel"))
		{
			// The panel slides in only for the first defeat in a chain. With chain counts 1, 2, 3
			// it opens on 1 and only updates the count on 2 and 3.
			if(BattleController.GetInstance().DefeatEnemyChainNum <= 1)
			{
				Common.UIOpen(ComboPanel, ComboPos ,null, false, 0.4f, 0.0f, "OnOpened" );
			}


			ComboBumpup.SetCount(BattleController.GetInstance().DefeatEnemyChainNum);
		}
	}

	/// <summary>
	/// オープン終了イベントの受け取り
	/// </summary>
	public override void OnOpened()
	{
		base.OnOpened();
	}


	protected override void PlayCloseAnimation( string animationName )
	{
		base.PlayCloseAnimation( animationName );

		if( animationName.Equals( "Default" ) )
		{
			OnClosed();
		}
		if(animationName.Equals("ComboPanel"))
		{
			// When this close tween ends, ComboPanelComplete resets ComboBumpup to its empty
			// count.
			Common.UIClose(ComboPanel, ComboPos, gameObject, true, 0.4f, 0.0f, "ComboPanelComplete" );
		}

	}

	/// <summary>
	/// クローズ終了イベントの受け取り
	/// </summary>
	public override void OnClosed()
	{
		base.OnClosed();
	}

	/// -------------------------------------
	/// コールバック.
	/// -------------------------------------
	private void BattleStartComplete()
	{
		// Holds the banner for 0.5 seconds, shrinks it away, and then raises BattleStartFlag
		// through SetBattleStartFlag.
		Common.UICloseScale(EffBattleStart, EffectPos, gameObject, true, 0.4f, 0.5f, "SetBattleStartFlag" );
	}
 	private void BossAlertComplete()
	{
		// The close passes no target object, so no method of this class runs when the boss alert
		// finishes.
		Common.UICloseScale(BossAlert, EffectPos, null, false, 0.4f, 0.5f, "OnClosed" );
	}

	private void SetBattleStartFlag()
	{
		BattleStartFlag = true;
	}
	private void LoseComplete()
	{
		LoseCompleteFlag = true;
		Common.UICloseScale(EffLose, EffectPos, gameObject, true, 0.4f, 6.0f, "SetLoseCompleteFlag" );
	}
	private void StageClearComplete()
	{
		StageClearCompleteFlag = true;
		Common.UICloseScale(EffStageClear, EffectPos, gameObject, true, 0.4f, 6.0f, "SetStageClearCompleteFlag" );
	}
	private void BattleCountOpenComplete()
	{
		BattleCountOpenCompleteFlag = true;
	}
	private void BattleCountCloseComplete()
	{
		BattleCountCloseCompleteFlag = true;
	}
	private void BattleCountComplete()
	{
		// Closes the counter as soon as it has opened; the 0.5 second delay in the close is what
		// keeps it readable.
		PlayAnim("BattleCountAuto", false);
	}

	private void SetLoseCompleteFlag()
	{
		LoseCompleteFlag = true;
	}
	private void SetStageClearCompleteFlag()
	{
	}
	private void PauseOpenCompelete()
	{
		PauseOpenCompeleteFlag = true;
	}
	private void PauseCloseCompelete()
	{
		PauseCloseCompeleteFlag = true;
	}
	private void PlayerStatusOpenCompelete()
	{
		PlayerStatusOpenCompeleteFlag = true;
	}
	private void PlayerStatusCloseCompelete()
	{
		PlayerStatusCloseCompeleteFlag = true;
	}
	private void EnemyStatusOpenCompelete()
	{
		EnemyStatusOpenCompeleteFlag = true;
	}
	private void EnemyStatusCloseCompelete()
	{
		// Closing the enemy status panel at once reopens it. That clears both enemy flags, so
		// EnemyStatusCloseCompeleteFlag is not set by this path.
		PlayAnim("EnemyStatus", true);
	}
	/// <summary>
	/// ボタン押されたコールバック
	/// </summary>
	/// <param name="iButton">Menu.</param>
	public override void OnButtonPressed( EX2D_Button iButton )
	{
		// Buttons are matched by their GameObject name. "ButtonBack" and unknown names do nothing.
		switch( iButton.name )
		{
		case "ButtonBack":
			break;
		case "PauseBtn":
				ReqPause();
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// 連鎖数表示用パネルの取得
	/// </summary>
	public Queue<ChainPanel> ChainPanelQueue
	{
		get
		{
			// Returns the live queue itself, so callers that enqueue or dequeue change the pool
			// SetChainCount draws from.
			return this.chain_panel_queue;
		}
	}


	/// <summary>
	/// 連鎖数を画面上部に表示
	/// </summary>
	public void SetChainCount(Vector3 pos, int count)
	{
		// A count of 0 or less returns before any panel is taken. A panel is only dequeued when
		// ChainPanelPrefabs is set. For count 3 at pos, the next pooled panel is given this menu,
		// shows 3 at pos, and is moved under CompeObj.
		ChainPanel		panel = null;
		if (count <= 0)
		{
			// 連鎖数が 0 以下は表示しない.
			return;
		}
		if (this.ChainPanelPrefabs != null)
		{
			panel = chain_panel_queue.Dequeue();
		}

		if (panel != null)
		{
			panel.Init(this);
			panel.SetCount(pos, count);
			panel.transform.parent = CompeObj.transform;
		}
	}



	protected override void OnUpdateMain()
	{
		// The state logging runs only in non-release builds with the SS_DEBUG debug flag on.
		if(Property.release == false)
		{
			if(DebugMenu.GetFlag("SS_DEBUG") == true)
			{
				Debug.Log("m_State " + this.state_manager.GetCurrentState());
				Debug.Log("BattleController " + BattleController.GetInstance().GetCurrentState());
			}
		}

		if(Pause == true)
		{
			// Pause画面以外では消せたらまずい
			if(PauseOpenCompeleteFlag && EL_Singleton<GUIManager>.GetInstance().IsDialog() == false)
			{
				PlayAnim("Pause", false);
				SetPause(false);
				
			}
		}
        else if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Releasing Escape takes the same path as the on-screen pause button, including
            // ReqPause's state checks.
            ReqPause();
        }
	}

	/// <summary>
	/// コンボパネルの更新処理
	/// </summary>
	private void UpdateComboPanel()
	{
		// Opens the combo panel whenever the displayed count is behind the current chain count;
		// the open then updates the count.
		if(ComboBumpup.GetCount() < BattleController.GetInstance().DefeatEnemyChainNum)
		{
			Open("ComboPanel");
		}
	}

	/// <summary>
	/// コンボパネルが終了
	/// </summary>
	private void ComboPanelComplete()
	{
		ComboBumpup.Clear();
	}

	/// <summary>
	/// ダメージ表示を XY Plane 平面上に生成して移動させる処理.
	/// </summary>
	/// <param name="damage">Damage.</param>
	public void CreateDamageDisp(int damage, Vector3 battle_space_pos, Vector3 verocity)
	{
		// --------------------------
		// 表示座標の算出
		// --------------------------
		// ダメージ表示の出現座標にブレを出す.
		float		shift_x = Random.Range(-0.5f, 0.5f);
		// The spawn point is jittered by up to ±0.5 in x and 1.8 to 2.2 upward in battle space.
		// For a hit at (0,0,0) with shifts 0.2 and 2.0, the point projected is (0.2,2,0).
		float		shift_y = Random.Range(1.8f, 2.2f);
		Vector3		shift = new Vector3(shift_x, shift_y, 0.0f);

		// The battle camera turns the point into screen coordinates, and the GUI camera turns
		// those back into a world point. The screen depth from the battle camera is reused as-is
		// by the GUI camera.
		Vector3		screen_pos = BattleController.GetInstance().BattleCamera.WorldToScreenPoint(battle_space_pos + shift);
		Vector3		disp_pos = GUIManager.GetInstance().GUICamera.ScreenToWorldPoint(screen_pos);

		// 生成.
		GameObject		disp_instance = (GameObject)Instantiate(DamageDisp_Prefab);
		if (disp_instance != null)
		{
			disp_instance.transform.parent = this.DamageDisp_Instance_Folder;
			// The converted world point is assigned as a local position under
			// DamageDisp_Instance_Folder.
			disp_instance.transform.localPosition = disp_pos;

			// ダメージ表示にパラメータをセット.
			BattleUIDamageDisp		disp = disp_instance.GetComponent<BattleUIDamageDisp>();
			if (disp != null)
			{
				disp.SetDamage(damage);
				disp.SetVerocity(verocity);
			}
		}
	}

	/// <summary>
	/// 章番号の取得
	/// </summary>
	/// <returns>章番号</returns>
	public int GetChapterIndex()
	{
		return SaveData.save_field.chapter_no;
	}

	/// <summary>
	/// ステージ番号の取得
	/// </summary>
	/// <returns>ステージ番号</returns>
	public int GetStageIndex()
	{
		return SaveData.save_field.stage_no;
	}

	/// <summary>
	/// ゲーム終了
	/// </summary>
	public void ReqGameEscape()
	{
		// Exit order: fade out the BGM over 1 second, stop battle and puzzle, clear the combo
		// count, switch to Menu_Result, and put this menu back in READY for the next run.
		SoundManager.StopBGM(string.Empty, 1.0f);
		EL_Singleton<GameManager>.GetInstance().SetBattleActive(false);
		EL_Singleton<GameManager>.GetInstance().SetPuzzleActive(false);
		ComboBumpup.Clear();
		GUIManager.SwitchMenu("Menu_Result", "Default");
		
		ChangeState(STATE.READY);
		
	}
	/// <summary>
	/// 上部にある赤色枠をクリア.
	/// </summary>
	public void ClearRedFrame()
	{
		// Locking stops UpdateRedFrame from showing the frame again, and zeroing speed and alpha
		// hides it right away.
		TimeRedLockFlag = true;
		TimeRedFlag = false;
		TimeRedSpeed = 0.0f;
		TimeRedFrame = 0.0f;
		RedFrame.gameObject.SetActive(false);
	}

	/// <summary>
	/// 上部にある赤色枠を更新.
	/// </summary>
	public void UpdateRedFrame()
	{
		// 赤色の枠を表示する処理
		float		pHP = 0;
		Player		player = null;
		
		// 赤色枠ロックされていたら処理しない.
		if (this.TimeRedLockFlag)
		{
			return;
		}

		player = BattleController.GetInstance().GetPlayer();
		if(player == null)
		{
			return;
		}
		
		// HP ratio: 25 of 100 HP gives 0.25.
		pHP = (float)player.CurrentHP/(float)player.MaXHP;
		
		// Speed is chosen only when the frame turns on, from 0.4 and below with steps at 0.3, 0.2
		// and 0.1. A ratio of 0.25 gives 1.3, and a later HP drop keeps 1.3 until the frame has
		// hidden and shown again.
		if(pHP <= 0.4f && RedFrame.gameObject.activeSelf == false)
		{
			TimeRedFlag = true;
			TimeRedSpeed = 1.0f;
			RedFrame.gameObject.SetActive(true);
			if(pHP <= 0.3f)
			{
				TimeRedSpeed = 1.3f;
			}
			if(pHP <= 0.2f)
			{
				TimeRedSpeed = 1.6f;
			}
			if(pHP <= 0.1f)
			{
				TimeRedSpeed = 2.0f;
			}
			
		}
		if(RedFrame.gameObject.activeSelf == false)
		{
			return;
		}
		// The alpha rises to 1 and then falls to 0 at TimeRedSpeed per second. At speed 2.0 each
		// half takes 0.5 seconds, so one pulse lasts 1 second.
		if(TimeRedFlag)
		{
			TimeRedFrame += Time.deltaTime*TimeRedSpeed;
			
			if(TimeRedFrame >= 1.0f)
			{
				TimeRedFrame = 1.0f;
				TimeRedFlag = false;
			}
		}
		else
		{
			TimeRedFrame -= Time.deltaTime*TimeRedSpeed;
			if(TimeRedFrame <= 0.0f)
			{
				TimeRedFlag = true;
				TimeRedFrame = 0.0f;
				// The frame hides only at the bottom of a pulse, and only once HP is back above
				// 40%; otherwise it pulses again.
				if(pHP > 0.4f)
				{
					RedFrame.gameObject.SetActive(false);
				}
			}
		}
		
		RedFrame.color = new Color(1.0f, 1.0f, 1.0f, TimeRedFrame);
	}



	/// <summary>
	/// アニメーションを表示する.
	/// </summary>
	/// <param name="animationName">Animation name.</param>
	public void PlayAnim( string animationName, bool open )
	{
		// BattleStart and BossAlert only react when open is true; calling them with false does
		// nothing.
		if( animationName.Equals( "BattleStart" ) && open )
		{
			BattleStartFlag = false;
			Common.UIOpen(EffBattleStart, BattleStartPos, BattleStartPos, null, false, 0.2f, 0.0f, "OnOpened" );
			Common.UIOpenScale(EffBattleStart, EffectPos, gameObject, true, 0.2f, 0.0f, "BattleStartComplete" );

		}
		if( animationName.Equals( "BossAlert" ) && open )
		{
			Common.UIOpen(BossAlert, BattleStartPos, BattleStartPos, null, false, 0.2f, 0.0f, "OnOpened" );
			Common.UIOpenScale(BossAlert, EffectPos, gameObject, true, 0.2f, 0.0f, "BossAlertComplete" );

		}
		if(animationName.Equals("BattleCount"))
		{
			if(open)
			{
				BattleCountOpenCompleteFlag = false;
				BattleCountCloseCompleteFlag = false;
				// Shows defeated count against the stage's clear target, e.g. "3 / 10".
				BattleCountText.text = BattleGameCount + " / " + MapController.GetInstance().GetStageClearDefeatEnemyNum();
				Common.UIOpen(BattleCount, BattleCountPos, gameObject, true, 0.4f, 0.0f, "BattleCountOpenComplete" );
			}
			else
			{
				BattleCountOpenCompleteFlag = false;
				BattleCountCloseCompleteFlag = false;
				Vector3		close_pos = BattleCountPos.Default;
				// The counter closes toward the mirror of its default x, e.g. 300 becomes -300, so
				// it leaves on the opposite side.
				close_pos.x = -close_pos.x;
				Common.UIClose(BattleCount, close_pos, BattleCountPos.Open, gameObject, true, 0.4f, 0.5f, "BattleCountCloseComplete" );
			}

		}
		if(animationName.Equals("BattleCountAuto"))
		{
			if(open)
			{
				BattleCountText.text = BattleGameCount + " / " + MapController.GetInstance().GetStageClearDefeatEnemyNum();
				Common.UIOpen(BattleCount, BattleCountPos, gameObject, true, 0.4f, 0.0f, "BattleCountComplete" );
			}
			else
			{
				Vector3		close_pos = BattleCountPos.Default;
				close_pos.x = -close_pos.x;
				Common.UIClose(BattleCount, close_pos, BattleCountPos.Open, null, false, 0.4f, 0.5f, "OnClosed" );
			}
		}
		// Pause has no tween: exactly one of the two flags is set at once. OnUpdateMain needs
		// PauseOpenCompeleteFlag before it can resume.
		if(animationName.Equals("Pause"))
		{
			PauseOpenCompeleteFlag = false;
			PauseCloseCompeleteFlag = false;
			if(open)
			{	
				PauseOpenCompeleteFlag = true;
			}
			else
			{
				PauseCloseCompeleteFlag = true;
			}
		}
		if(animationName.Equals("PlayerStatus"))
		{
			PlayerStatusOpenCompeleteFlag = false;
			PlayerStatusCloseCompeleteFlag = false;
			if(open)
			{	
				Common.UIOpen(PlayerStatus.gameObject, PlayerStatusPos, gameObject, true, 0.5f, 0.0f, "PlayerStatusOpenCompelete" );
			}
			else
			{
				Common.UIClose(PlayerStatus.gameObject, PlayerStatusPos, gameObject, true, 0.5f, 0.0f, "PlayerStatusCloseCompelete" );
			}
		}
		if(animationName.Equals("EnemyStatus"))
		{
			EnemyStatusOpenCompeleteFlag = false;
			EnemyStatusCloseCompeleteFlag = false;
			if(open)
			{	
				Common.UIOpen(EnemyStatus.gameObject, EnemyStatusPos, gameObject, true, 0.5f, 0.0f, "EnemyStatusOpenCompelete" );
			}
			else
			{
				Common.UIClose(EnemyStatus.gameObject, EnemyStatusPos, gameObject, true, 0.5f, 0.0f, "EnemyStatusCloseCompelete" );
			}
		}
	}

	/// <summary>
	/// UIParameterをまとめてクリアする.
	/// </summary>
	private void Clear()
	{
		// Stops leftover tweens and returns every effect panel to ComboPos.Default and the status
		// panels to their own defaults before a new run.
		iTween.Init(EffBattleStart);
		iTween.Init(EffStageClear);
		iTween.Init(EffLose);
		iTween.Init(ComboPanel);
		iTween.Init(BattleCount);
		ComboBumpup.Init(CommonAtlas);

		EffBattleStart.transform.position = ComboPos.Default;
		EffStageClear.transform.position = ComboPos.Default;
		EffLose.transform.position = ComboPos.Default;
		ComboPanel.transform.position = ComboPos.Default;
		BattleCount.transform.position = ComboPos.Default;
		this.PlayerStatus.transform.position = PlayerStatusPos.Default;
		EnemyStatus.transform.position = EnemyStatusPos.Default;
		this.PlayerStatus.Init(false);
		EnemyStatus.Init(true);
	}
	

	public bool ReqPause()
	{
		// No pause is allowed while GameManager.CheckForce() is true. Otherwise it starts only in
		// MAIN_PUZZLE when not already paused, and it returns true only when the pause really
		// started.
		if(GameManager.CheckForce())
		{
			return false;
		}
		if(GetCurrentState() == Menu_Game.STATE.MAIN_PUZZLE && Pause == false)
		{
			SetPause(true);
			// The pause popup gets the same defeated and target counts as the battle counter.
			Popup_PauseDialog.SetText(BattleGameCount, MapController.GetInstance().GetStageClearDefeatEnemyNum());
			EL_Singleton<GUIManager>.GetInstance().OpenPopup("Popup_PauseDialog", "Default");
			PlayAnim("Pause", true);
			SoundManager.PlaySE("DECIDE");
			return true;
		}
		return false;
	}

	public bool CheckPause()
	{
		return Pause;
	}
	/// <summary>
	/// 事前に読み込んでいたヒントUI画像を削除.
	/// </summary>
	public void ReleaseTips()
	{
		Texture			old_texture = null;
		Texture			new_texture = null;
		
		// Each tips texture is loaded to get a reference and then unloaded.
		old_texture = (Texture)Resources.Load("UI/Another/tips_00");
		new_texture = (Texture)Resources.Load("UI/Another/tips_01");
		Resources.UnloadAsset(old_texture);
		Resources.UnloadAsset(new_texture);
		old_texture = null;
		new_texture = null;
	}

	/// <summary>
	/// Pausing freezes the tweens and hides the pause button. It also enables the background
	/// collider, so taps land on the background and not on the game.
	/// </summary>
	private void SetPause(bool pause)
	{
		Pause = pause;
		if(Pause)
		{
			iTween.Pause(EffBattleStart);
			iTween.Pause(EffStageClear);
			iTween.Pause(EffLose);
			iTween.Pause(ComboPanel);
			iTween.Pause(BattleCount);
			iTween.Pause(PlayerStatus.gameObject);
			iTween.Pause(EnemyStatus.gameObject);
			PauseButton.SetActive(false);
			PauseBackGround.collider.enabled = true;
		}
		else
		{
			iTween.Resume(EffBattleStart);
			iTween.Resume(EffStageClear);
			iTween.Resume(EffLose);
			iTween.Resume(ComboPanel);
			iTween.Resume(BattleCount);
			iTween.Resume(PlayerStatus.gameObject);
			iTween.Resume(EnemyStatus.gameObject);
			PauseButton.SetActive(true);
			PauseBackGround.collider.enabled = false;
		}
		// The same flag is passed to the child panels and to the puzzle, battle, map and effect
		// singletons so that they stop and resume together.
		PlayerStatus.SetPause(pause);
		EnemyStatus.SetPause(pause);
		ChainPanelObj.SetPause(pause);
		ComboBumpup.SetPause(pause);


		EL_Singleton<PuzzleController>.GetInstance().SetPause(pause);
		EL_Singleton<BattleController>.GetInstance().SetPause(pause);
		EL_Singleton<MapController>.GetInstance().SetPause(pause);
		EL_Singleton<EffectManager>.GetInstance().SetPause(pause);
	}
}
