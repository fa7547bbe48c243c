/// <summary>
/// Fade in.
/// </summary>
public class MenuGame_State_FadeIn : State<Menu_Game>
{
	public override void Enter()
	{
	}

	public override void Exit()
	{
	}

	private void Start()
	{
	}

	/// <summary>
	/// Does nothing while the owner is paused or a GUIManager fade is still running, then hands
	/// control to PUZZLE_START_00.
	/// </summary>
	private void Update ()
	{
		if (owner.CheckPause() == true) {
			return;
		}

		// With its default argument, IsFade stays true until the fade's completion callback sets
		// its flag, so this state holds for the whole fade-in.
		if(EL_Singleton<GUIManager>.GetInstance().IsFade() == true) {
			return;
		}

		owner.ChangeState(Menu_Game.STATE.PUZZLE_START_00);
	}
}

/// <summary>
/// Fade out.
/// </summary>
public class MenuGame_State_FadeOut : State<Menu_Game>
{
	public override void Enter()
	{
	}	
	
	public override void Exit()
	{
	}

	private void Start()
	{
	}
	
	/// <summary>
	/// Once the fade-out has finished, garbage is collected, the save data is written, and the
	/// owner is asked to leave the game screen.
	/// </summary>
	private void Update ()
	{
		if (owner.CheckPause() == true) {
			return;
		}

		if(EL_Singleton<GUIManager>.GetInstance().IsFade() == true) {
			return;
		}

		// The save is issued before ReqGameEscape, so it runs while this state is still current
		// and the screen is covered by the finished fade.
		Common.GarbageCollection();
		SaveData.Save();
		owner.ReqGameEscape();
	}
}


/// <summary>
/// GameOver.
/// </summary>
public class MenuGame_State_GameOver : State<Menu_Game>
{
	public override void Enter()
	{
	}	
	
	public override void Exit()
	{
	}

	private void Start()
	{
	}
	
	/// <summary>
	/// Repeats FadeOut's sequence. It is reached from LOSE_01, which has already started a
	/// fade-out, so it waits for that fade to finish.
	/// </summary>
	private void Update ()
	{
		if (owner.CheckPause() == true) {
			return;
		}

		if(EL_Singleton<GUIManager>.GetInstance().IsFade() == true) {
			return;
		}

		Common.GarbageCollection();
		SaveData.Save();
		owner.ReqGameEscape();
	}
}

/// <summary>
/// Lose.
/// </summary>
public class MenuGame_State_Lose00 : State<Menu_Game>
{
	public override void Enter()
	{
	}	
	
	public override void Exit()
	{
	}

	private void Start()
	{
	}
	
	/// <summary>
	/// Opens the "Lose" panel and leaves in the same frame, so the open call is issued only once.
	/// </summary>
	private void Update ()
	{
		if (owner.CheckPause() == true) {
			return;
		}

		owner.Open("Lose");
		owner.ChangeState(Menu_Game.STATE.LOSE_01);
	}
}

public class MenuGame_State_Lose01 : State<Menu_Game>
{
	public override void Enter()
	{
	}	
	
	public override void Exit()
	{
	}

	private void Start()
	{
	}
	
	/// <summary>
	/// Waits for owner.LoseCompleteFlag, then for the BATTLE_LOSE sound to finish, then starts a
	/// fade-out and moves to GAME_OVER, which waits for that fade.
	/// </summary>
	private void Update ()
	{
		if (owner.CheckPause() == true) {
			return;
		}
		
		if(owner.LoseCompleteFlag == false) {
			return;
		}
		
		// If no button was released and BATTLE_LOSE is still playing, the state returns and checks
		// again next frame. A button release stops the sound with a zero fade time and falls
		// straight through to the fade-out.
		if(Common.IsButtonUp() == false) {
			if(SoundManager.CheckPlay("BATTLE_LOSE") == true) {
				return;
			}
		}else{
			SoundManager.StopSE("BATTLE_LOSE", 0f);
		}
		
		EL_Singleton<GUIManager>.GetInstance().FadeOut();
		owner.ChangeState(Menu_Game.STATE.GAME_OVER);
	}
}


/// <summary>
/// Main puzzle.
/// </summary>
public class MenuGame_State_MainPuzzle : State<Menu_Game>
{
	public override void Enter()
	{
	}	
	
	public override void Exit()
	{
	}

	private void Start()
	{
	}
	
	/// <summary>
	/// Each frame it updates the red frame and watches the battle for game over or a pending stage
	/// clear. Either branch converts the result to rank points, writes records to SaveData, passes
	/// a result to GameManager, closes ComboPanel and moves to LOSE_00 or STAGE_CLEAR_00.
	/// </summary>
	private void Update ()
	{
		int				sec		   = 0;
		int				exp		   = 0;
		bool			score_up   = false;
		bool			combo_up   = false;
		bool			highscore = false;

		if (owner.CheckPause() == true) {
			return;
		}

        // The player's Exp is read before the checks because GetRankPoint takes it as input; the
        // same variable is then overwritten with the rank-point result.
        exp = EL_Singleton<BattleController>.GetInstance().GetPlayer().Exp;

		// レッドフレーム要求
		BattleController contollerBattle = EL_Singleton<BattleController>.GetInstance();
		owner.UpdateRedFrame();

		// ゲームオーバー
		if (contollerBattle.IsGameOver()) {
			owner.ReleaseTips();

			EL_Singleton<GameManager>.GetInstance().SetChapterIndex(owner.GetChapterIndex());
			EL_Singleton<GameManager>.GetInstance().SetStageIndex(owner.GetStageIndex());
			// The cast drops the fraction of BattleTimer, so a timer of 83.9 becomes 83 seconds.
			sec = (int)EL_Singleton<BattleController>.GetInstance().BattleTimer;
			exp = GameManager.GetRankPoint(owner.GetChapterIndex(), owner.GetStageIndex(), exp, sec);
			SaveData.AddExp (exp, SaveData.TotalMaxExp);
            SaveData.AddRankingPoint(exp);
			
			// On a loss, score_up is always false and SetStageHighTime is not called, so a losing
			// time is never stored as a stage time.
			score_up = false;
			// The bool results of the SetStageHigh calls are forwarded unchanged to SetResult.
			combo_up = SaveData.SetStageHighCombo (owner.GetChapterIndex(), owner.GetStageIndex(), EL_Singleton<PuzzleController>.GetInstance().MaxChainNum);
			highscore = SaveData.SetStageHighScore (owner.GetChapterIndex(), owner.GetStageIndex(), exp);
			
			EL_Singleton<GameManager>.GetInstance().SetResult (false, exp, sec, false, score_up, highscore, combo_up, -1);
			
			owner.Close("ComboPanel");
			owner.ChangeState(Menu_Game.STATE.LOSE_00);
		}
		else if (contollerBattle.IsWaitStageClear()) {
			owner.ReleaseTips();

			int	ad_id = -1;			// 報酬広告ID (-1ならなし)
			// This is computed before the stage_clear entry is set on the next line, so it sees
			// the save data as it was before this clear.
			bool next_non_clear = GameManager.CheckNextNonClear(owner.GetChapterIndex(), owner.GetStageIndex());
			SaveData.save_field.stage_clear[owner.GetChapterIndex(), owner.GetStageIndex()] = true;
			// Chapter and stage are sent 1-based: chapter index 0 and stage index 4 give "/C/1/5".
			Native.TrackPageView("/C/" + (owner.GetChapterIndex() + 1) + "/" + (owner.GetStageIndex() + 1));

			sec = (int)EL_Singleton<BattleController>.GetInstance().BattleTimer;
			exp = GameManager.GetRankPoint(owner.GetChapterIndex(), owner.GetStageIndex(), exp, sec);
			score_up = SaveData.SetStageHighTime (owner.GetChapterIndex(), owner.GetStageIndex(), sec);
			SaveData.AddExp (exp, SaveData.TotalMaxExp);
            SaveData.AddRankingPoint(exp);

			combo_up = SaveData.SetStageHighCombo (owner.GetChapterIndex(), owner.GetStageIndex(), EL_Singleton<PuzzleController>.GetInstance().MaxChainNum);
			highscore = SaveData.SetStageHighScore (owner.GetChapterIndex(), owner.GetStageIndex(), exp);
			
			EL_Singleton<GameManager>.GetInstance().SetChapterIndex(owner.GetChapterIndex());
			EL_Singleton<GameManager>.GetInstance().SetStageIndex(owner.GetStageIndex());
			// ad_id is passed by ref, so StageClear can replace the -1 before SetResult reads it.
			EL_Singleton<GameManager>.GetInstance().StageClear (owner.GetChapterIndex(), owner.GetStageIndex(), exp, ref ad_id);
			EL_Singleton<GameManager>.GetInstance().SetResult (true, exp, sec, next_non_clear, score_up, highscore, combo_up, ad_id);
			
			owner.Close("ComboPanel");
			owner.ChangeState(Menu_Game.STATE.STAGE_CLEAR_00);
		}
	}
}

public class MenuGame_State_Pause : State<Menu_Game>
{
	public override void Enter()
	{
	}	
	
	public override void Exit()
	{
	}

	private void Start()
	{
	}
	
	/// <summary>
	/// Pause does no per-frame work. Nothing in this class changes the owner's state.
	/// </summary>
	private void Update ()
	{
	}
}

public class MenuGame_State_PuzzleStart00 : State<Menu_Game>
{
	public override void Enter()
	{
	}	
	
	public override void Exit()
	{
	}

	private void Start()
	{
	}
	
	/// <summary>
	/// Waits until the puzzle controller is in PAUSE with its pause fade complete and a next enemy
	/// exists, then shows that enemy's status.
	/// </summary>
	private void Update ()
	{
		Enemy enemy = null;
		if (owner.CheckPause() == true) {
			return;
		}

		// パズルコントローラの解放フェーズまで待つ
		if (EL_Singleton<PuzzleController>.GetInstance().GetCurrentState () != PuzzleController.STATE.PAUSE) {
			return;
		}
		if(EL_Singleton<PuzzleController>.GetInstance().IsPauseFadeComplete() == false) {
			return;
		}
		// 次に出現する敵を検索する
		enemy = EL_Singleton<MapController>.GetInstance().GetNextEnemy();
		// A null enemy makes the state retry every frame, with no time limit.
		if(enemy == null) {
			return;
		}
		// 敵ステータスの表示
		owner.EnemyStatus.SetEnemy(enemy);

		owner.ChangeState(Menu_Game.STATE.PUZZLE_START_01);
	}
}

public class MenuGame_State_PuzzleStart01 : State<Menu_Game>
{
	public override void Enter()
	{
	}	
	
	public override void Exit()
	{
	}
	
	private void Start()
	{
	}
	
	/// <summary>
	/// Starts four animations in one frame and moves on at once. PUZZLE_START_02 is the step that
	/// waits for them.
	/// </summary>
	private void Update ()
	{
		if (owner.CheckPause() == true) {
			return;
		}

		// オープン要求
		owner.PlayAnim("BattleStart", true);
		owner.PlayAnim("BattleCount", true);
		owner.PlayAnim("PlayerStatus", true);
		owner.PlayAnim("EnemyStatus", true);
						
		owner.ChangeState(Menu_Game.STATE.PUZZLE_START_02);
	}
}

public class MenuGame_State_PuzzleStart02 : State<Menu_Game>
{
	public override void Enter()
	{
	}	
	
	public override void Exit()
	{
	}
	
	private void Start()
	{
	}
	
	private void Update ()
	{
		if (owner.CheckPause() == true) {
			return;
		}

		// Only the BattleCount and EnemyStatus open flags are awaited; BattleStart and
		// PlayerStatus are not checked.
		if(owner.BattleCountOpenCompleteFlag == false) {
			return;
		}
		
		if(owner.EnemyStatusOpenCompeleteFlag == false) {
			return;
		}
		
		// PlayAnim is called for BattleCount with false, and PUZZLE_START_03 then waits on
		// BattleCountCloseCompleteFlag.
		owner.PlayAnim("BattleCount", false);
		
		owner.ChangeState(Menu_Game.STATE.PUZZLE_START_03);
	}
}

public class MenuGame_State_PuzzleStart03 : State<Menu_Game>
{
	public override void Enter()
	{
	}	
	
	public override void Exit()
	{
	}
	
	private void Start()
	{
	}
	
	private void Update ()
	{
		if (owner.CheckPause() == true) {
			return;
		}

		// クローズ待ち
		if (owner.BattleCountCloseCompleteFlag == false) {
			return;
		}
		owner.ChangeState(Menu_Game.STATE.PUZZLE_START_04);
	}
}

public class MenuGame_State_PuzzleStart04 : State<Menu_Game>
{
	public override void Enter()
	{
	}	
	
	public override void Exit()
	{
	}
	
	private void Start()
	{
	}
	
	/// <summary>
	/// A one-frame pass-through step that only respects pause.
	/// </summary>
	private void Update ()
	{
		if (owner.CheckPause() == true) {
			return;
		}
		
		owner.ChangeState(Menu_Game.STATE.PUZZLE_START_05);
	}
}

public class MenuGame_State_PuzzleStart05 : State<Menu_Game>
{
	public override void Enter()
	{
	}	
	
	public override void Exit()
	{
	}
	
	private void Start()
	{
	}
	
	/// <summary>
	/// Resets the timer-back values, puts both controllers into matching modes, enables input,
	/// unlocks the game timer and enters MAIN_PUZZLE.
	/// </summary>
	private void Update ()
	{
		if (owner.CheckPause() == true) {
			return;
		}
		
		// パズルコントローラを解放
		owner.TimerBackTime      = 0.0f;
		owner.TimerBackTimeFlag = false;
		owner.TimerBackSpeed    = 1.0f;
		// A tutorial_progress of exactly 0 selects TUTORIAL for both controllers. Any other value
		// selects BATTLE and PUZZLE, so the two controllers always switch together.
		if(SaveData.save_field.tutorial_progress == 0) {
			EL_Singleton<BattleController>.GetInstance().ChangeState (BattleController.STATE.TUTORIAL);
			EL_Singleton<PuzzleController>.GetInstance().ChangeState (PuzzleController.STATE.TUTORIAL);
		}else{
			EL_Singleton<BattleController>.GetInstance().ChangeState (BattleController.STATE.BATTLE);
			EL_Singleton<PuzzleController>.GetInstance().ChangeState (PuzzleController.STATE.PUZZLE);
		}
		owner.ControllerEnabled = true;
		
		// ゲームタイマーの減少を許可
		owner.TimeRedLockFlag = false;
		
		owner.ChangeState(Menu_Game.STATE.MAIN_PUZZLE);
	}
}

public class MenuGame_State_Ready : State<Menu_Game>
{
	public override void Enter()
	{
	}	
	
	public override void Exit()
	{
	}
	
	private void Start()
	{
	}
	
	/// <summary>
	/// Apart from the pause check it does nothing, and it never changes state itself.
	/// </summary>
	private void Update ()
	{
		if (owner.CheckPause() == true) {
			return;
		}
		
	}
}

public class MenuGame_State_Reset00 : State<Menu_Game>
{
	public override void Enter()
	{
	}	
	
	public override void Exit()
	{
	}
	
	private void Start()
	{
	}
	
	/// <summary>
	/// Start of the stage setup chain: RESET_00, RESET_01, FADE_IN, PUZZLE_START_00 to 05, then
	/// MAIN_PUZZLE.
	/// </summary>
	private void Update ()
	{
		if (owner.CheckPause() == true) {
			return;
		}
		
		// ゲームに必要なオブジェクトを生成済みにする
		EL_Singleton<GameManager> .GetInstance ().SetBattleActive (true);	// バトル コントローラー、プレイヤー、エネミー HP
		EL_Singleton<GameManager>.GetInstance ().SetPuzzleActive (true);	// パズル コントローラー、タイマー、コンボ

		// Chapter and stage are passed 1-based, so indices 2 and 0 become 3 and 1.
		EL_Singleton<BattleController>.GetInstance().InitializeGame (owner.GetChapterIndex()+1, owner.GetStageIndex()+1, 1);
		
		// オブジェクト初期化
		EL_Singleton<PuzzleController>.GetInstance().ChangeState (PuzzleController.STATE.READY_FOR_PAUSE);
		
		owner.ChangeState(Menu_Game.STATE.RESET_01);
	}
}

public class MenuGame_State_Reset01 : State<Menu_Game>
{
	public override void Enter()
	{
	}	
	
	public override void Exit()
	{
	}
	
	private void Start()
	{
	}
	
	/// <summary>
	/// Waits for the puzzle pause fade and a next enemy, then shows the enemy, fades in if an
	/// overlay is up, switches the BGM, hides the red frame and sets the battle to WAIT.
	/// </summary>
	private void Update ()
	{
		int	bgm_no = -1;
		Enemy enemy = null;
		if (owner.CheckPause() == true) {
			return;
		}
		
		// パズルコントローラの解放フェーズまで待つ
		if (EL_Singleton<PuzzleController>.GetInstance().IsPauseFadeComplete() == false) {
			return;
		}
		// 次に出現する敵を検索する
		enemy = EL_Singleton<MapController>.GetInstance().GetNextEnemy();
		if(enemy == null) {
			return;
		}
		// 敵ステータスの表示
		owner.EnemyStatus.SetEnemy(enemy);
		
		// フェードイン
		if(EL_Singleton<GUIManager>.GetInstance().IsFade(false)) {
			EL_Singleton<GUIManager>.GetInstance().FadeIn();
		}
		
		bgm_no = EL_Singleton<MapController>.GetInstance().GetBGMNo();
		// The current BGM is stopped over 1 second and the map's track is faded in; if FadeBGM
		// returns false for bgm_no, "STRAIN" is used instead.
		SoundManager.StopBGM("", 1f);
		bool res=SoundManager.FadeBGM(bgm_no, 1f);
		if(!res) SoundManager.FadeBGM("STRAIN", 1f);
		
		//敵にあわせたBGM再生

		//レッドフレームを非表示にしておく
		owner.RedFrame.gameObject.SetActive(false);
		owner.TimeRedFrame       = 0;
		owner.TimeRedFlag        = false;
		owner.TimeRedFrame       = 1;
		
		// バトルを開始待ち状態へ移行
		EL_Singleton<BattleController>.GetInstance().ChangeState(BattleController.STATE.WAIT);
		
		owner.ChangeState(Menu_Game.STATE.FADE_IN);
	}
}

public class MenuGame_State_StageClear00 : State<Menu_Game>
{
	public override void Enter()
	{
	}	
	
	public override void Exit()
	{
	}
	
	private void Start()
	{
	}
	
	/// <summary>
	/// Opens "StageClear" once and leaves in the same frame.
	/// </summary>
	private void Update ()
	{
		if (owner.CheckPause() == true) {
			return;
		}
		
		owner.Open("StageClear");
		owner.ChangeState(Menu_Game.STATE.STAGE_CLEAR_01);
	}
}

public class MenuGame_State_StageClear01 : State<Menu_Game>
{
	public override void Enter()
	{
	}	
	
	public override void Exit()
	{
	}
	
	private void Start()
	{
	}
	
	/// <summary>
	/// Same wait as LOSE_01, but for StageClearCompleteFlag and BATTLE_WIN, and it goes to FADE_OUT
	/// instead of GAME_OVER.
	/// </summary>
	private void Update ()
	{
		if (owner.CheckPause() == true) {
			return;
		}
		
		if(owner.StageClearCompleteFlag == false) {
			return;
		}
		
		if(Common.IsButtonUp() == false) {
			if(SoundManager.CheckPlay("BATTLE_WIN") == true) {
				return;
			}
		}else{
			SoundManager.StopSE("BATTLE_WIN", 0f);
		}
		
		EL_Singleton<GUIManager>.GetInstance().FadeOut();
		owner.ChangeState(Menu_Game.STATE.FADE_OUT);
	}
}
