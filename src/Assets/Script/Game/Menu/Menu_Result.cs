/*
 * Drives the result screen shown after a stage. When opened it reads the outcome from GameManager,
 * fills in the win/lose, score, combo, time, star and new-record displays, and shows the current
 * chapter's swipe panel and the player model. A per-frame state machine in OnUpdateMain waits for
 * the fade-in, then loops through CHECK to show level-up, class-change, chapter-unlock and
 * chapter-complete popups one at a time, saves, and settles in GAME_START, the only state in which
 * OnButtonPressed acts. From there the player retries or moves on, spending a command point or
 * going through drink dialogs when none remain, or fades back to stage select or the shop. Several
 * private methods are reached only by their name strings, as animation callbacks or common-button
 * handlers, so renaming them breaks those links.
 */
using UnityEngine;
using System;
using System.IO;

//===========================================================================
/*!
 * @file 結果音メニュー
 * @brief 丸投げ
 *
 */
public class Menu_Result : EX2D_GUIController
{
	//! 状態
	public enum STATE
	{
	    /// <summary>
	    /// Idle state: ExecGameWait does nothing, so the screen sits here until Open moves it to
	    /// FADE_IN1.
	    /// </summary>
	    GAME_WAIT           = 0,
	    FADE_IN1            = 1,
	    FADE_IN2            = 2,
	    /// <summary>
	    /// Hub state: each popup sequence below returns here, and ExecCheck picks the next pending
	    /// event or moves on to MODEL_ACTION.
	    /// </summary>
	    CHECK               = 3,
	    /// <summary>
	    /// The members from here on have no explicit values, so they continue from CHECK as 4, 5, 6
	    /// and so on in declaration order.
	    /// </summary>
	    LEVEL_UP_00         , 
	    LEVEL_UP_01         , 
        CLASS_CHANGE_00     , 
    	CLASS_CHANGE_01     , 
        UNLOCK_STAGE_01     ,
	    UNLOCK_STAGE_02     ,
	    CHAPTER_COMPLETE_00 ,
	    CHAPTER_COMPLETE_01 ,
		MODEL_ACTION        ,
		GAME_START          ,
		NEXT_STAGE_FADE_OUT1,
		NEXT_STAGE_FADE_OUT2,
		STAGE_SELECT_FADE_OUT1,
		STAGE_SELECT_FADE_OUT2,
		USE_DRINK_00        ,
		NON_DRINK_00        ,    
		REWARD_DRINK_00     ,    
		/// <summary>
		/// Count of the states above; OnUpdateMain has no case for it.
		/// </summary>
		NUM                 ,
	}
	
	//! 状態
	private STATE LocalState;

	//! チャプターインデックス
	private int		ChapterIndex;
    //! 前回のステージインデックス.
    private int     PrevStageIndex;
	//! チャプター最大数
	private int		ChapterMax;
	//! ステージ番号
	private int		StageIndex;
	//! ステージ最大数
	private int		StageMax;
	//! 勝ち負けフラグ.
    private bool    WinFlag;
	//! スコア.
	private int		Score;
	//! 時間.
	private int		ClearTime;
	//! 次のステージ有り無し.
	private bool	NextFlag;
	//! ランクが更新されたか
	private bool	NewRankFlag;
	//! ハイスコアが更新されたか
	private bool	NewScoreFlag;
	//! コンボ数が更新されたか
	private bool	NewComboFlag;
	//! 数値保持用
	private int		PrevRank;
	//! アンロック可能チャプター数.
	private int     unLockChapterIndex = -1;
	//! 数値保持用
	private int		NewRank;
	//! ショップメニュー
	private bool	ShopFlag;
	//! 数値保持用
	private int		PrevLevel;
	//! 数値保持用
	private int		NowLevel;
	
	/// <summary>
	/// Cleared when the Default open animation starts and set by the StagePanelComplete callback;
	/// ExecFadeIn1 will not advance until it is true.
	/// </summary>
	private bool	StagePanelCompleteFlag;

	//! UI系
	public GameObject	StageFrontPanel;
	/// <summary>
	/// Instantiated once per chapter in Initialize to build the StagePanel array.
	/// </summary>
	public GameObject	StagePanelPrefab;
	public GameObject	AreaPanelPrefab;
	/// <summary>
	/// Instantiated in Initialize; its PlayerStatus component becomes the parent of the player
	/// model built in UpdateModel.
	/// </summary>
	public GameObject	CharacterStatusPrefs;
	//! クリア表示.
	public GameObject	WinObject;
    //! 敗北表示.
	public GameObject	LoseObject;
	//! 進むボタン.
	public GameObject 	NextButton;

	//! 星表示.
	public GameObject	Star01On;
	/// <summary>
	/// Together with Star01On and Star03On these are switched on by rank in UpdateText: a lower
	/// rank number lights more stars.
	/// </summary>
	public GameObject	Star02On;
	public GameObject	Star03On;
	
	//! 新記録表示.
	public GameObject	NewClearRank;
	/// <summary>
	/// Shown or hidden in Open from the new-combo flag returned by GameManager.GetResult.
	/// </summary>
	public GameObject	NewMaxCombo;
	public GameObject	NewHighScore;

	//! テキスト群.
	public exSpriteFont	ClearRankText;
    public exSpriteFont	MaxComboText;
	/// <summary>
	/// Filled with the saved best combo for the current chapter and stage, not a value from this
	/// run's result.
	/// </summary>
	public exSpriteFont	MaxComboCountText;
	public exSpriteFont	HighScoreText;
	public exSpriteFont	HighScoreCountText;
	public exSpriteFont	RankingSendText;
    public exSpriteFont	RankingPtText;
    /// <summary>
    /// Also refreshed on every frame while in GAME_START, so it follows ranking-point changes made
    /// while the screen is open.
    /// </summary>
    public exSpriteFont	RankingCountText;
	public exSpriteFont	ButtonText;
    public exSpriteFont	ChapterText;
    /// <summary>
    /// Set by UpdateStageName; it shows a placeholder name while the chapter is still locked.
    /// </summary>
    public exSpriteFont	StageName;
    public exSpriteFont	TimeText;
	//! 背景テクスチャ
	public Texture2D[] 	StageTexture;
	//! 位置.
	public Vector3		StagePosition;
	//! プレイヤーステータスクラス
	private PlayerStatus		CharacterStatus;
	
	//! モデル
	private Player		PlayerModel;
	//! スワイプパネル群.
	private SwipePanel[]	StagePanel;
	
	//! UI位置関係
	//! パネル位置
	[SerializeField]
	public UIPosition		StagePanelPos;
	//! 外部用
	public UIPosition		StageArrowLeftLoop1Pos;
	//! 外部用
	public UIPosition		StageArrowLeftLoop2Pos;
	//! 外部用
	public UIPosition		StageArrowRightLoop1Pos;
	//! 外部用
	public UIPosition		StageArrowRightLoop2Pos;
	//! 外部用
	public UIPosition		StagePanelLeftOpenPos;
	//! 外部用
	public UIPosition		StagePanelRightOpenPos;
	//! 外部用
	public UIPosition		StagePanelLeftClosePos;
	//! 外部用
	public UIPosition		StagePanelRightClosePos;
	//! ステータス位置
	public UIPosition		StatusPos;
	//! プレイヤー位置
	public UIPosition		PlayerPos;
    
	//===========================================================================
    //! 初期化
    public override void Initialize()
    {
        // Builds one swipe panel per chapter and precomputes the slide positions; it must run
        // before Open, which indexes StagePanel and parents the model under CharacterStatus.
        GameObject  obj = null;
		Vector3		pos = Vector3.zero;
		
		// Runs with ChapterIndex still at its default of 0, so StageMax is read for chapter 1
		// here; Open refreshes both values once the real indices are known.
		UpdateChapterStage();
		StagePanel			= new SwipePanel[ChapterMax];
		// StageTexture is re-created here with the same length as StagePanel.
		StageTexture		= new Texture2D[ChapterMax];
		for(int i=0;i<StagePanel.Length;i++)
		{
			obj					= Instantiate(StagePanelPrefab) as GameObject;
			StagePanel[i]		= obj.GetComponent<SwipePanel>();
			// Panels start without a texture; Open loads each one lazily and OnClosed unloads it
			// again.
			StagePanel[i].renderer.material.mainTexture	= null;
			StagePanel[i].transform.parent	= StageFrontPanel.transform;
			StagePanel[i].transform.localPosition	= Vector3.zero;
			// The swipe panel calls back into this controller by method name, using the two
			// strings set below for left and right swipes.
			StagePanel[i].Owner				= gameObject.GetComponent<EX2D_GUIController>();
			StagePanel[i].LeftMethodInvoke	= "StageLeftSwipe";
			StagePanel[i].RightMethodInvoke	= "StageRightSwipe";
		}

		// Each slide position pairs a Default point 416 units along x from StagePosition with an
		// Open point at StagePosition itself. For example, StagePosition.x = 100 gives left
		// Default x = -316 and right Default x = 516, both with Open x = 100.
		pos									= StagePosition;
		pos.x								-= 416.0f;
		StagePanelLeftOpenPos.Default		= pos;
		pos									= StagePosition;
		StagePanelLeftOpenPos.Open			= pos;
		
		pos									= StagePosition;
		pos.x								+= 416.0f;
		StagePanelRightOpenPos.Default		= pos;
		pos									= StagePosition;
		StagePanelRightOpenPos.Open			= pos;

		// The close positions hold the same values as the open positions on the same side; only
		// the UIPosition object passed to Common.UIClose differs.
		pos									= StagePosition;
		StagePanelLeftClosePos.Open			= pos;
		pos									= StagePosition;
		pos.x								-= 416.0f;
		StagePanelLeftClosePos.Default		= pos;
		
		pos									= StagePosition;
		StagePanelRightClosePos.Open		= pos;
		pos									= StagePosition;
		pos.x								+= 416.0f;
		StagePanelRightClosePos.Default		= pos;

		obj = Instantiate(CharacterStatusPrefs) as GameObject;
        if (obj != null)
		{
			CharacterStatus					= obj.GetComponent<PlayerStatus>();
		}
		// CharacterStatus stays null if the prefab did not instantiate or lacks a PlayerStatus,
		// and later code that uses it does not check for null.
		if (CharacterStatus != null)
		{
			CharacterStatus.transform.parent	= transform;
		}
    }

    //===========================================================================
    /*! 開く
     * @param animationName アニメーション名
     */
    public override void Open(string animationName)
    {
		base.Open(animationName);

        // Only the Default animation loads results and resets the screen; other animation names go
        // to the base class alone.
        if (animationName == "Default")
        {
            for (int i = 0; i < StagePanel.Length; i++)
            {
                if (StagePanel[i].renderer.material.mainTexture == null)
                {
                    // Reloads textures that OnClosed unloaded. Paths are built from the 1-based
                    // panel number, so panel 0 loads "UI/Texture/stage01" and panel 1 loads
                    // "UI/Texture/stage02".
                    StagePanel[i].renderer.material.mainTexture = Resources.Load("UI/Texture/stage0"+(i+1), typeof(Texture2D)) as Texture2D;
                }
            }    
			
			// The model is rebuilt on every open, so it reflects the player's current state.
			UpdateModel();
			
			ChapterIndex 	= EL_Singleton<GameManager>.GetInstance().GetChapterIndex();
			StageIndex		= EL_Singleton<GameManager>.GetInstance().GetStageIndex();
			// Called again so that StageMax matches the chapter just read from GameManager.
			UpdateChapterStage();

            // Fills all the result fields in one call; unLockChapterIndex comes back as -1 when no
            // chapter was unlocked, which ExecCheck relies on.
            EL_Singleton<GameManager>.GetInstance().GetResult(ref WinFlag, ref Score, ref ClearTime, ref NextFlag, ref NewRankFlag, ref NewScoreFlag, ref NewComboFlag, ref unLockChapterIndex);

            EL_Singleton<GUIManager>.GetInstance().SetCommonTitleBarText(EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.TITLE_RESULT));

			WinObject.SetActive(false);
            LoseObject.SetActive(false);
			if (WinFlag == true)
			{
				WinObject.SetActive(true);
			}
            else
            {
                LoseObject.SetActive(true);
            }

			// The clear rank is shown only when the save marks this stage as cleared and this run
			// was a win; the check just below hides it on a loss even if the stage was cleared
			// before.
			if (SaveData.save_field.stage_clear[ChapterIndex, StageIndex] == true)
            {
				ClearRankText.gameObject.SetActive(true);
            }
			else
            {
				ClearRankText.gameObject.SetActive(false);
            }
            if (WinFlag == false)
            {
                ClearRankText.gameObject.SetActive(false);
            }

			if (NewRankFlag == true)
            {
				NewClearRank.SetActive(true);
            }
            else
            {
				NewClearRank.SetActive(false);
            }
			if (NewScoreFlag == true)
			{
				NewHighScore.SetActive(true);
			}
			else
			{
				NewHighScore.SetActive(false);
			}
			if (NewComboFlag == true)
			{
				NewMaxCombo.SetActive(true);
			}
			else
			{
				NewMaxCombo.SetActive(false);
			}
			
			// Must run after GetResult, because the texts, stars and button label depend on Score,
			// ClearTime, WinFlag and NextFlag.
			UpdateText();
			
            EL_Singleton<GUIManager>.GetInstance().Open("Menu_Common", "BoardTop");
			EL_Singleton<GUIManager>.GetInstance().Open("Menu_Common", "TitleBar");
			EL_Singleton<GUIManager>.GetInstance().Open("Menu_Common", "MenuBackGround");

			// Draws the chapter and stage title for the chapter just read from GameManager.
			UpdateStageName(ChapterIndex);
			
			// Only the current chapter's panel is shown. It is placed directly at its open
			// position and tinted by its lock state, while the other chapters' panels are hidden.
			for (int i=0;i<StagePanel.Length;i++)
			{
				if (i != ChapterIndex)
				{
					StagePanel[i].gameObject.SetActive(false);
				}
				else
				{
					StagePanel[i].gameObject.SetActive(true);
					StagePanel[i].transform.localPosition	= StagePanelLeftOpenPos.Open;
					UpdateChapterPanel(i, StagePanel[i].gameObject);
				}
			}
			
            // Starts the fade-in sequence only from GAME_WAIT; any other state is left running as
            // it is.
            if (LocalState == STATE.GAME_WAIT)
            {
                LocalState = STATE.FADE_IN1;
            }
        }
    }
	
	//===========================================================================
    /*! 閉じる
     * @param animationName アニメーション名
     */
    public override void Close(string animationName)
    {
		base.Close(animationName);
    }

    //! 画面ローカライズ群
    protected override void AssignLocalizedStrings()
    {
    }
    /*! ステージ選択オープン完了
     *  @param  none
     *  @param  none
     */
	private void StageOpenComplete()
	{
	    // Calls OnOpened, which registers the back and item buttons, only when StageIndex is 0 or
	    // less.
	    if (StageIndex <= 0)
        {
		    // 初回起動終了
            OnOpened();
        }
	}

    //===========================================================================
    /*! 開くアニメーション開始
     * @param animationName アニメーション名
     */
    protected override void PlayOpenAnimation(string animationName)
    {
		base.PlayOpenAnimation(animationName);
		
		if (animationName.Equals("Default"))
        {
			// Resets the gate that ExecFadeIn1 waits on, and puts the state machine back into its
			// idle state before the panels slide in.
			StagePanelCompleteFlag					= false;
            LocalState 					= STATE.GAME_WAIT;
			// The front panel reports completion by calling StagePanelComplete, which releases
			// ExecFadeIn1; the status panel's completion calls OnOpened.
			Common.UIOpen(StageFrontPanel, StagePanelPos, gameObject, true, 0.4f, 0.75f, "StagePanelComplete");
			Common.UIOpen(CharacterStatus.gameObject, StatusPos, gameObject, true, 0.4f, 0.375f, "OnOpened");
			if (PlayerModel != null)
			{
				// The model is moved with no callback target, so its completion does not call
				// anything back here.
				Common.UIOpen(PlayerModel.gameObject, PlayerPos, null, false, 0.4f, 0.375f, "OnOpened");
			}
		}
		
		if (animationName.Equals("StageOpenLeft"))
        {
			// Slides only the panel at ChapterIndex, so ChapterIndex must already point at the
			// panel to bring in.
			Common.UIOpen(StagePanel[ChapterIndex].gameObject, StagePanelLeftOpenPos, gameObject, true, 0.4f, 0.0f, "StageOpenComplete");
		}
		if (animationName.Equals("StageOpenRight"))
        {
			Common.UIOpen(StagePanel[ChapterIndex].gameObject, StagePanelRightOpenPos, gameObject, true, 0.4f, 0.0f, "StageOpenComplete");
		}
	}

    //===========================================================================
    // 開いた.
	public override void OnOpened()
	{
		base.OnOpened();

		// Hooks the shared back and item buttons to ApplyBackButton and ApplyItemButton by method
		// name. This runs again in ExecModelAction, after ApplyBackButton has cleared the back
		// button.
		EL_Singleton<GUIManager>.GetInstance().SetCommonBackButton(gameObject, "ApplyBackButton", true);
		EL_Singleton<GUIManager>.GetInstance().SetCommonItemButton(gameObject, "ApplyItemButton", true);
	}

    //===========================================================================
    /*! 閉じるアニメーション開始
     * @param animationName アニメーション名
     */
    protected override void PlayCloseAnimation(string animationName)
    {
		base.PlayCloseAnimation(animationName);
		
        if (animationName.Equals("Default"))
        {
			// Slides everything out and closes the shared board and title bar. OnClosed is then
			// called right away, without waiting for the animation callbacks.
			Common.UIClose(StageFrontPanel, StagePanelPos, gameObject, true, 0.4f, 0.75f, "OnClosed");
			Common.UIClose(CharacterStatus.gameObject, StatusPos, null, false, 0.4f, 0.375f, "OnClosed");
			if (PlayerModel != null)
			{
				Common.UIClose(PlayerModel.gameObject, PlayerPos, null, false, 0.4f, 0.375f, "OnClosed");
			}
            EL_Singleton<GUIManager>.GetInstance().Close("Menu_Common", "BoardTop");
            EL_Singleton<GUIManager>.GetInstance().Close("Menu_Common", "TitleBar");
            OnClosed();
        }

		// Used when leaving for stage select or the shop: the front panel's completion calls
		// ChangeCloseComplete, which picks the destination menu.
		if (animationName.Equals("ChangeClose"))
        {
			Common.UIClose(StageFrontPanel, StagePanelPos, gameObject, true, 0.4f, 0.75f, "ChangeCloseComplete");
			Common.UIClose(CharacterStatus.gameObject, StatusPos, null, false, 0.4f, 0.375f, "OnClosed");
			if (PlayerModel != null)
			{
				Common.UIClose(PlayerModel.gameObject, PlayerPos, null, false, 0.4f, 0.375f, "OnClosed");
			}
            
			EL_Singleton<GUIManager>.GetInstance().Close("Menu_Common", "BoardTop");
            EL_Singleton<GUIManager>.GetInstance().Close("Menu_Common", "TitleBar");
        }
        
		if (animationName.Equals("StageCloseLeft"))
        {
			// The completion handlers hide the panel at PrevStageIndex and redraw the title for
			// ChapterIndex.
			Common.UIClose(StagePanel[ChapterIndex].gameObject, StagePanelLeftClosePos, gameObject, true, 0.4f, 0.0f, "CloseLeftComplete");
		}
		if (animationName.Equals("StageCloseRight"))
        {
			Common.UIClose(StagePanel[ChapterIndex].gameObject, StagePanelRightClosePos, gameObject, true, 0.4f, 0.0f, "CloseRightComplete");
		}
	}
	
    //===========================================================================
    // 閉じた.
	public override void OnClosed()
	{
		// Releases each panel's loaded texture and clears the reference, so the next Open loads it
		// again from Resources.
		for (int i=0;i<StagePanel.Length;i++)
		{
			if (StagePanel[i].renderer.material.mainTexture != null)
			{
				Resources.UnloadAsset(StagePanel[i].renderer.material.mainTexture);
				StagePanel[i].renderer.material.mainTexture = null;
			}
		}
		base.OnClosed();
	}
	
    //========================================================================
    /*! ボタンが押された瞬間
     *  @param  iButton 押されたボタンのコンポーネント
     *  @pattern    Façade
     */
    public override void OnButtonPressed(EX2D_Button iButton)
    {
        // Instantiated objects carry a "(Clone)" suffix, which is stripped here so that the switch
        // cases can match the plain button names.
        string  name = iButton.name.Replace("(Clone)", string.Empty);

        if (GameManager.CheckForce())
        {
            return;
        }

        // 操作を受け付けないモード
        if (LocalState != STATE.GAME_START)
        {
            return;
        }

        switch (name)
        {
            case "ButtonBack":
                {
                    ApplyBackButton();
                    break;
                }
			case "NextButton":
				{
					// The forward button's action depends on the result: next stage, back to stage
					// select, or retry, as decided in StagePanelRight.
					StagePanelRight();
					break;
				}
            case "RankingButton":
                {
                    // Does nothing until the player has ranking points. With an empty saved user
                    // name, the name-input dialog is shown instead of the ranking dialog.
                    if (SaveData.save_field.ranking_point > 0)
                    {
                        if (SaveData.save_field.user_name == string.Empty)
                        {
                            Native.ShowRankingInputDialog();
                        }
                        else
                        {
                            Native.ShowRankingDialog();
                        }
                    }
                    break;
                }
			case "ExitButton":
				{
					ApplyBackButton();
					break;
				}
			default:
				{
					break;
				}
		}
	}
    /*! 戻るボタン処理
     *  @param  なし
     *  @param  なし
     */
    private void ApplyBackButton()
    {
        if (GameManager.CheckForce())
        {
            return;
        }
        
        // Starts a fade-out and clears the shared back button. ExecStageSelectFadeOut1 waits for
        // the fade to finish, then ExecStageSelectFadeOut2 plays the ChangeClose animation.
        EL_Singleton<GUIManager>.GetInstance().FadeOut(0f);
        EL_Singleton<GUIManager>.GetInstance().SetCommonBackButton(null, string.Empty, false);
		SoundManager.PlaySE("DECIDE", -1f, 0f, false);
        LocalState = STATE.STAGE_SELECT_FADE_OUT1;
    }
    
    //===========================================================================
    private void ChangeCloseComplete()
    {
		// ShopFlag is set only by ExecNonDrink00 when the player chooses to buy; otherwise the
		// screen returns to stage select. The flag is cleared so that a later exit defaults to
		// stage select again.
		if (ShopFlag == true)
		{
			EL_Singleton<GUIManager>.GetInstance().SetChangeMenuKind(GUIManager.CHANGE_MENU_KIND.SHOP);
		}
		else
		{
			EL_Singleton<GUIManager>.GetInstance().SetChangeMenuKind(GUIManager.CHANGE_MENU_KIND.STAGE_SELECT);
		}
		ShopFlag = false;
		OnClosed();
		// Runs after OnClosed has unloaded the panel textures, then asks GUIManager to open the
		// menu kind chosen above.
		GUIManager.ChangeOpen();
	}
	// 丸薬を使う.
	private void ApplyItemButton()
	{
		if (GameManager.CheckForce())
		{
			return;
		}

		// The drink dialog is offered only when the player holds at least one drink and command
		// points are below their maximum; otherwise the button does nothing. This path does not
		// check LocalState.
		if (SaveData.GetDrink() > 0 && SaveData.GetCommandPoint() < SaveData.CommandPointMax)
		{
			GUIManager.ReqCmnDialog("Select", EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.DIA_DRINK),
															  EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.DIA_DRINK_MSG),
			                                                  EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.USE),
			                                                  EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.NON_USE));
			// ExecUseDrink00 applies the choice once the dialog closes, then moves to GAME_START.
			LocalState		= STATE.USE_DRINK_00;
		}
	}
	
	private void CloseLeftComplete()
	{
		// Completion callback for the StageCloseLeft animation; it hides the panel stored in
		// PrevStageIndex.
		StagePanel[PrevStageIndex].Close("Default");
		StagePanel[PrevStageIndex].gameObject.SetActive(false);
		
		UpdateStageName(ChapterIndex);
	}
	private void CloseRightComplete()
	{
		StagePanel[PrevStageIndex].Close("Default");
		StagePanel[PrevStageIndex].gameObject.SetActive(false);
		
		UpdateStageName(ChapterIndex);
	}
	
	private void UpdateStageName(int index)
	{
        // Chapter numbers are shown 1-based, so index 0 displays the chapter label followed by 1.
        ChapterText.text = EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.CHAPTER) + string.Empty + (index + 1);
        if (SaveData.save_field.chapter_unlock[index] == true)
		{
			// Chapter names are consecutive message ids counted from CHAPTER_NAME_00. For example,
			// index 2 with StageIndex 4 shows the name for CHAPTER_NAME_00 + 2 followed by "-5".
			StageName.text	= EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.CHAPTER_NAME_00 + index) + "-" + (StageIndex+1);
		}
		else
		{
			StageName.text	= EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.STAGE_NAME_UNKOWN);
		}
	}
	
	private bool StagePanelRight()
	{
		// A win with a next stage goes forward; a win without one goes back to stage select; a
		// loss retries the same stage. The method returns true on every path.
		if (WinFlag == true)
		{
			if (NextFlag == true)
			{
				ReqGameStart(true);
			}
			else
			{
				ApplyBackButton();
			}
		}
		else
		{
			ReqGameStart(false);
		}
		
		return true;
	}
	
	//===========================================================================
	/*! ゲームスタート要求
	 * @param flag true=次のステージ false=今のステージ
	 */
	private void ReqGameStart(bool flag)
	{
		// Each start costs one command point. With none left, the player is first given a one-time
		// free drink, then offered a drink if one is held, or otherwise sent to the shop offer.
		if (SaveData.GetCommandPoint() > 0)
		{
			if (flag == true)
			{
				// Moving forward takes the chapter and stage from the save data; a retry keeps the
				// current indices, so the same stage is requested again.
				ChapterIndex	= SaveData.save_field.chapter_no;
				StageIndex		= SaveData.save_field.stage_no;
			}
			// Clears the base controller's ControllerEnabled flag before the fade-out starts the
			// next game.
			ControllerEnabled	= false;
			
			// 挑戦権を消費する.
			SaveData.AddCommandPoint(-1);
						
			EL_Singleton<GUIManager>.GetInstance().FadeOut(0f);
			// ExecNextStageFadeOut1 waits for the fade, then ExecNextStageFadeOut2 closes the
			// screen and asks GameManager to start the chosen stage.
			LocalState	= STATE.NEXT_STAGE_FADE_OUT1;
		}
		else if(!SaveData.save_field.drinkrewardFlag)
		{
			GUIManager.ReqCmnDialog("Check", EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.REWARD_DIA_TITLE),
										   EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.REWARD_DIA_MSG),
			                               EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.OK),
			                               string.Empty);
			// ExecRewardDrink00 grants the drink once this OK dialog closes, then returns to
			// GAME_START, so the player must press the button again to start.
			LocalState		= STATE.REWARD_DRINK_00;
		}
		else if (SaveData.GetDrink() > 0)
		{
			GUIManager.ReqCmnDialog("Select", EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.DIA_DRINK),
										   EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.DIA_DRINK_MSG),
			                               EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.USE),
			                               EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.NON_USE));
			LocalState		= STATE.USE_DRINK_00;
		}
		else
		{
			GUIManager.ReqCmnDialog("Select", EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.DIA_NON_DRINK),
										   EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.DIA_NON_DRINK_MSG),
			                               EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.BUY),
			                               EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.NON_BUY));
			// Choosing the first option in this dialog leads to the shop via ExecNonDrink00.
			LocalState		= STATE.NON_DRINK_00;
		}
	}

	/*! オープンアニメーション終了。
	 *  @param  none
	 *  @param  none
	 */
	private void StagePanelComplete()
	{
		// Animation callback named in PlayOpenAnimation; it releases the wait in ExecFadeIn1.
		StagePanelCompleteFlag		= true;
	}

	private void StatusPanelComplete()
	{
		// Reopens this menu with the "StatusOpen" animation name, which Open passes only to the
		// base class.
		Open("StatusOpen");
	}

	//===========================================================================
    //! アップデート
    protected override void OnUpdateMain()
    {
        // Runs one state step on every update; each Exec method either returns early while it
        // waits, or sets the next state.
        switch (LocalState)
        {
            case STATE.GAME_WAIT:
                {
					ExecGameWait();
                    break;
                }

            case STATE.FADE_IN1:
                {
                    ExecFadeIn1();
                    break;
                }

            case STATE.FADE_IN2:
                {
                    ExecFadeIn2();
                    break;
                }

			case STATE.CHECK:
                {
                    ExecCheck();
                    break;
                }

			case STATE.LEVEL_UP_00:
				{
					ExecLevelUp00();
					break;
				}

			case STATE.LEVEL_UP_01:
				{
					ExecLevelUp01();
					break;
				}

			case STATE.CLASS_CHANGE_00:
				{
					ExecClassChange00();
					break;
				}

			case STATE.CLASS_CHANGE_01:
				{
					ExecClassChange01();
					break;
				}

			case STATE.UNLOCK_STAGE_01:
				{
					ExecUnLockStage01();
					break;
				}

			case STATE.UNLOCK_STAGE_02:
				{
					ExecUnLockStage02();
					break;
				}

			case STATE.CHAPTER_COMPLETE_00:
				{
					ExecChapterComplete00();
					break;
				}

			case STATE.CHAPTER_COMPLETE_01:
				{
					ExecChapterComplete01();
					break;
				}

			case STATE.MODEL_ACTION:
			{
				ExecModelAction();
				break;
			}

			case STATE.GAME_START:
				{
					ExecGameStart();
					break;
				}

			case STATE.NEXT_STAGE_FADE_OUT1:
				{
					ExecNextStageFadeOut1();
					break;
				}

			case STATE.NEXT_STAGE_FADE_OUT2:
				{
					ExecNextStageFadeOut2();
					break;
				}

			case STATE.STAGE_SELECT_FADE_OUT1:
				{
					ExecStageSelectFadeOut1();
					break;
				}

			case STATE.STAGE_SELECT_FADE_OUT2:
				{
					ExecStageSelectFadeOut2();
					break;
				}

			case STATE.USE_DRINK_00:
            	{
                	ExecUseDrink00();
                	break;
            	}

			case STATE.NON_DRINK_00:
            	{
                	ExecNonDrink00();
                	break;
            	}
            
			case STATE.REWARD_DRINK_00:
            	{
                	ExecRewardDrink00();
                	break;
            	}
		}
	}
  
    //===========================================================================
    /*! メイン
     *  @param  none
     *  @param  none
     */
    private void ExecMain()
    {
	}

	//===========================================================================
	/*! 次のステージ操作 フェードアウト１ 
	 * @param none なし
	 * @param none なし
	 */
	private void ExecNextStageFadeOut1()
	{
		// Holds this state until the fade-out started by ReqGameStart has finished.
		if (EL_Singleton<GUIManager>.GetInstance().IsFade(true))
		{
			return;
		}
		LocalState	= STATE.NEXT_STAGE_FADE_OUT2;
	}
	
	//===========================================================================
	/*! 次のステージ操作 フェードアウト2 
	 * @param none なし
	 * @param none なし
	 */
	private void ExecNextStageFadeOut2()
	{
		// Closes the screen with the Default animation and requests the stage; the state returns
		// to GAME_WAIT until the next Open.
		Close("Default");
		EL_Singleton<GameManager>.GetInstance().ReqGame(ChapterIndex, StageIndex);
		LocalState	= STATE.GAME_WAIT;
	}

	//===========================================================================
	/*! ステージ選択操作 フェードアウト１ 
	 * @param none なし
	 * @param none なし
	 */
	private void ExecStageSelectFadeOut1()
	{
		// Holds this state until the fade-out started by ApplyBackButton has finished.
		if (EL_Singleton<GUIManager>.GetInstance().IsFade(true))
		{
			return;
		}
		LocalState	= STATE.STAGE_SELECT_FADE_OUT2;
	}
	
	//===========================================================================
	/*! ステージ選択操作 フェードアウト2 
	 * @param none なし
	 * @param none なし
	 */
	private void ExecStageSelectFadeOut2()
	{
		// The ChangeClose animation ends in ChangeCloseComplete, which switches to the stage
		// select screen or the shop.
		Close("ChangeClose");
		LocalState	= STATE.GAME_WAIT;
	}
	
	//===========================================================================
	/*! ドリンク確認処理
	 * @param none なし
	 * @param none なし
	 */
	private void ExecUseDrink00()
	{
		int		selectIndex = 0;
		
		// Waits until the dialog has closed before reading the choice.
		if (EL_Singleton<GUIManager>.GetInstance().IsDialog())
		{
			return;
		}
		
		selectIndex	= EL_Singleton<GUIManager>.GetInstance().GetDialogSelect();
		// A selection of 0 or less, the first button, uses one drink and adds 5 command points.
		// Any other selection changes nothing, and both paths return to GAME_START.
		if (selectIndex <= 0)
		{
			SaveData.AddDrink(-1, SaveData.MaxDrink);
			SaveData.AddCommandPoint(5);
			SoundManager.PlaySE("HP_RECOVERY", -1f, 0f, false);
		}
		else
		{
		}
		LocalState		= STATE.GAME_START;
	}
	
	//===========================================================================
	/*! ドリンク購入確認処理
	 * @param none なし
	 * @param none なし
	 */
	private void ExecNonDrink00()
	{
		int		selectIndex = 0;
		
		if (EL_Singleton<GUIManager>.GetInstance().IsDialog())
		{
			return;
		}
		
		selectIndex	= EL_Singleton<GUIManager>.GetInstance().GetDialogSelect();
		// A selection of 0 or less sets ShopFlag and starts the change-close to the shop; any
		// other selection just returns to GAME_START.
		if (selectIndex <= 0)
		{
			LocalState	= STATE.GAME_START;
			ShopFlag	= true;
			GUIManager.ChangeClose(GUIManager.CHANGE_MENU_KIND.SHOP);
		}
		else
		{
		}
		LocalState		= STATE.GAME_START;
	}
	
	//===========================================================================
	/*! ドリンク贈与処理
	 * @param none なし
	 * @param none なし
	 */
	private void ExecRewardDrink00()
	{
		if (EL_Singleton<GUIManager>.GetInstance().IsDialog())
		{
			return;
		}
		// The flag is set once the dialog closes, so the free drink is granted only once per save;
		// AddDrink is given SaveData.MaxDrink as its second argument.
		SaveData.save_field.drinkrewardFlag	= true;
		SaveData.AddDrink(1, SaveData.MaxDrink);
		LocalState		= STATE.GAME_START;
	}
	
	//===========================================================================
	/*! ゲーム実行待ち
	 * @param none なし
	 * @param none なし
	 */
	private void ExecGameWait()
	{
	}
		
	//===========================================================================
	/*! フェードイン待ち
	 * @param none なし
	 * @param none なし
	 */
	private void ExecFadeIn1()
	{
		// Waits for both the front panel's open animation and any fade in progress before showing
		// the player's reaction.
		if (StagePanelCompleteFlag == false)
		{
			return;
		}
		if (EL_Singleton<GUIManager>.GetInstance().IsFade(true))
		{
			return;
		}
		// A pending rank-up triggers the winning pose even after a loss; otherwise the pose
		// follows WinFlag.
		if (EL_Singleton<GameManager>.GetInstance().CheckNextRankUp() == true)
		{
			PlayerModel.ChangeState(Player.STATE.RESULT_WIN);
		}
		else if (WinFlag == true)
		{
			PlayerModel.ChangeState(Player.STATE.RESULT_WIN);
		}
		else
		{
			PlayerModel.ChangeState(Player.STATE.RESULT_LOSE);
		}
		EL_Singleton<GUIManager>.GetInstance().FadeIn(0f);
		LocalState	= STATE.FADE_IN2;
	}

	//===========================================================================
	/*! フェードイン待ち
	 * @param none なし
	 * @param none なし
	 */
	private void ExecFadeIn2()
	{
		if (EL_Singleton<GUIManager>.GetInstance().IsFade(true))
		{
			return;
		}
		LocalState 	= STATE.CHECK;
	}

	//===========================================================================
	/*! チェック処理.
	 * @param none なし
	 * @param none なし
	 */
	private void ExecCheck()
	{
		// Events are handled one per pass, in a fixed priority: level-up, class change, chapter
		// unlock, chapter completion, then MODEL_ACTION. Each popup state returns here, so the
		// remaining events are handled in turn.
		if (GameManager.CheckLevelUp() == true)
		{
			// Rank is sampled before and after ExpApply updates the saved level. For example, rank
			// 1 before and rank 2 after sends the next pass to CLASS_CHANGE_00.
			PrevRank = EL_Singleton<BattleController>.GetInstance().GetPlayerRank(SaveData.save_field.level);
			EL_Singleton<GameManager>.GetInstance().ExpApply(ref PrevLevel, ref NowLevel);
			NewRank	= EL_Singleton<BattleController>.GetInstance().GetPlayerRank(SaveData.save_field.level);
			LocalState	= STATE.LEVEL_UP_00;
			return;
		}
		
		// PrevRank and NewRank are set only in the level-up branch, and ExecClassChange01 resets
		// both to 0, so this fires once per rank increase.
		if (PrevRank < NewRank)
		{
			LocalState = STATE.CLASS_CHANGE_00;
			return;
		}
		// unLockChapterIndex comes from GameManager.GetResult and is reset to -1 by
		// ExecUnLockStage02, which ends this branch.
		if (unLockChapterIndex != -1)
		{
			LocalState = STATE.UNLOCK_STAGE_01;
			return;
		}

		// Requires a win and completeFlag still false; ExecChapterComplete01 sets that flag, so
		// the popup is shown at most once per save. The first trigger is only chapter index 4 with
		// stage index 9.
		if (WinFlag && SaveData.save_field.completeFlag == false)
		{ // チャプター終了
			if (ChapterIndex == 4 && StageIndex == 9)
			{
				LocalState = STATE.CHAPTER_COMPLETE_00;
				return;
			}
			// In non-release builds, the STAGE_ALL_UNLOCK debug flag shows the completion popup
			// after any win.
			if (!Property.release && DebugMenu.GetFlag("STAGE_ALL_UNLOCK"))
			{
				LocalState = STATE.CHAPTER_COMPLETE_00;
				return;
			}
		}
		LocalState = STATE.MODEL_ACTION;
	}

	//===========================================================================
	/*! レベルアップ処理.
	 * @param none なし
	 * @param none なし
	 */
	private void ExecLevelUp00()
	{
		// Levels are reported and displayed 1-based; for example, NowLevel 4 is tracked as "/L/5".
		// Attack and HP are looked up with the 0-based values.
		Native.TrackPageView("/L/"+(NowLevel+1));
		Popup_LevelUpDialog.SetText(PrevLevel+1, NowLevel+1,
		                            GameData.PlayerData.GetAttackPower(PrevLevel),
									GameData.PlayerData.GetAttackPower(NowLevel),
									GameData.PlayerData.GetHP(PrevLevel),
									GameData.PlayerData.GetHP(NowLevel));
		EL_Singleton<GUIManager>.GetInstance().OpenPopup("Popup_LevelUpDialog", "Default");
		// The result music is stopped while the level-up sound plays; ExecLevelUp01 brings it
		// back.
		SoundManager.StopBGM("RESULT", 0f);
		SoundManager.PlaySE("LEVEL_UP", -1f, 0f, false);
		LocalState = STATE.LEVEL_UP_01;
	}

	//===========================================================================
	/*! レベルアップ終了.
	 * @param none なし
	 * @param none なし
	 */
	private void ExecLevelUp01()
	{
		if (EL_Singleton<GUIManager>.GetInstance().IsDialog())
		{
			// While the popup is still open, the result music is faded back once the level-up
			// sound has ended.
			if (SoundManager.CheckPlay("LEVEL_UP") == false)
			{
				SoundManager.FadeBGM("RESULT", 0);
			}
			return;
		}
		SoundManager.StopSE("LEVEL_UP", 0f);
		// Returns to CHECK so any further pending event gets its turn.
		LocalState = STATE.CHECK;
	}

	//===========================================================================
	/*! クラスチェンジ処理.
	 * @param none なし
	 * @param none なし
	 */
	private void ExecClassChange00()
	{
		Popup_ClassChangeDialog.SetText(NewRank);
		EL_Singleton<GUIManager>.GetInstance().OpenPopup("Popup_ClassChangeDialog", "Default");		
		
		// The effect is placed at the old model's position before UpdateModel destroys it and
		// builds a new one.
		EL_Singleton<EffectManager>.GetInstance().Create(EffectManager.TYPE.UI_CLASS_CHANGE, PlayerModel.transform.position);
		UpdateModel();
		SoundManager.StopBGM("RESULT", 0f);
		SoundManager.PlaySE("NEW_JOB", -1f, 0f, false);
		LocalState	= STATE.CLASS_CHANGE_01;
	}

	//===========================================================================
	/*! クラスチェンジ終了.
	 * @param none なし
	 * @param none なし
	 */
	private void ExecClassChange01()
	{
		if (EL_Singleton<GUIManager>.GetInstance().IsDialog())
		{
			if (SoundManager.CheckPlay("NEW_JOB") == false)
			{
				SoundManager.FadeBGM("RESULT", 0);
			}
			return;
		}
		// Zeroing both ranks makes the PrevRank < NewRank test fail on the next CHECK pass.
		PrevRank	= 0;
		NewRank		= 0;
		SoundManager.StopSE("NEW_JOB", 0f);
		LocalState	= STATE.CHECK;
	}

	//===========================================================================
	/*! ステージ解放処理.
	 * @param none なし
	 * @param none なし
	 */
	private void ExecUnLockStage01()
	{
		Popup_UnLockChapterDialog.SetText(unLockChapterIndex);
		EL_Singleton<GUIManager>.GetInstance().OpenPopup("Popup_UnLockChapterDialog", "Default");		
		SoundManager.StopBGM("RESULT", 0f);
		SoundManager.PlaySE("NEW_JOB", -1f, 0f, false);
		LocalState = STATE.UNLOCK_STAGE_02;
	}
	
	//===========================================================================
	/*! ステージ解放処理終了.
	 * @param none なし
	 * @param none なし
	 */
	private void ExecUnLockStage02()
	{
		if (EL_Singleton<GUIManager>.GetInstance().IsDialog())
		{
			if (SoundManager.CheckPlay("NEW_JOB") == false)
			{
				SoundManager.FadeBGM("RESULT", 0);
			}
			return;
		}
		// After an unlock with an index of 1 or more, the review prompt is opened once per save;
		// review_flag stops it from repeating.
		if (unLockChapterIndex >= 1 && SaveData.save_field.review_flag == false)
		{
			SaveData.save_field.review_flag = true;
			Native.goReview();
		}
		// Resetting to -1 ends the unlock branch in ExecCheck.
		unLockChapterIndex = -1;
		SoundManager.StopSE("NEW_JOB", 0f);
		LocalState = STATE.CHECK;
	}
	
	//===========================================================================
	/*! チャプター終了処理.
	 * @param none なし
	 * @param none なし
	 */
	private void ExecChapterComplete00()
	{
		Popup_ChapterCompleteDialog.SetText();
		EL_Singleton<GUIManager>.GetInstance().OpenPopup("Popup_ChapterCompleteDialog", "Default");		
		SoundManager.PlaySE("NEW_JOB", -1f, 0f, false);
		LocalState = STATE.CHAPTER_COMPLETE_01;
	}
	
	//===========================================================================
	/*! チャプター終了処理終了.
	 * @param none なし
	 * @param none なし
	 */
	private void ExecChapterComplete01()
	{
		if (EL_Singleton<GUIManager>.GetInstance().IsDialog())
		{
			if (SoundManager.CheckPlay("NEW_JOB") == false)
			{
				SoundManager.FadeBGM("RESULT", 0);
			}
			return;
		}
		SoundManager.StopBGM("RESULT", 0f);
		SoundManager.StopSE("NEW_JOB", 0f);
		// Marks the game as complete so ExecCheck no longer routes to this popup.
		SaveData.save_field.completeFlag	= true;
		LocalState = STATE.CHECK;
	}
	
	//===========================================================================
	/*! モデル動作
	 * @param none なし
	 * @param none なし
	 */
	private void ExecModelAction()
	{
		// Restarts the result music only if it is not already playing, for example after a popup
		// stopped it.
		if (SoundManager.CheckPlay("RESULT") == false)
		{
			SoundManager.FadeBGM("RESULT", 1);
		}
		// Registers the back and item buttons and saves progress before input is accepted in
		// GAME_START.
		OnOpened();
		SaveData.Save();
		LocalState	= STATE.GAME_START;
	}
	
	//===========================================================================
	/*! ゲーム開始
	 * @param none なし
	 * @param none なし
	 */
	private void ExecGameStart()
	{
        if (RankingCountText != null)
        {
			// Refreshed on every frame in this state, so ranking points changed elsewhere appear
			// at once.
			RankingCountText.text = string.Empty + SaveData.GetRankingPoint();
        }
		
		// 自動確認用.
		if(!Property.release && DebugMenu.GetFlag("Auto Debug"))
		{
			if (SaveData.GetCommandPoint() <= 0)
            {
                SaveData.AddCommandPoint(10);
            }
			StagePanelRight();
		}
	}

	private void UpdateChapterStage()
	{
		ChapterMax		= GameData.StageData.GetChapterNum();
		// The stage count is queried with a 1-based chapter number, so ChapterIndex 0 asks about
		// chapter 1.
		StageMax		= GameData.StageData.GetStageNum(ChapterIndex+1);
	}

	private void UpdateChapterPanel(int chapter, GameObject obj)
	{
		exSprite spr = null;

        if (obj == null)
        {
            return;
        }
		
		spr = obj.GetComponent<exSprite>();
		// Unlocked chapters are drawn at full white; locked ones are darkened to 0.18 gray.
		if (SaveData.save_field.chapter_unlock[chapter] == true)
		{
			spr.color	= new Color(1.0f, 1.0f, 1f, 1.0f);
		}
		else
		{
			spr.color	= new Color(0.18f, 0.18f, 0.18f, 1f);
		}
	}

	private void UpdateText()
	{
		int rank = 0;
		ClearRankText.text		= EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.RESULT_CLEAR_RANK);
        MaxComboText.text       = EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.RESULT_MAX_COMBO)+":";
        MaxComboCountText.text	= string.Empty + SaveData.GetStageHighCombo(ChapterIndex, StageIndex);
		HighScoreText.text		= EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.RESULT_SCORE)+":";
		HighScoreCountText.text = string.Empty + Score;
		RankingSendText.text	= EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.BUTTONRANKING_REQ_TEXT);
		RankingPtText.text		= EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.RESULT_PT);
		RankingCountText.text	= string.Empty + SaveData.GetRankingPoint();
		
		// Shows whole seconds followed by the localized suffix; for example, ClearTime 73 gives
		// "73" plus that text.
		TimeText.text			= ClearTime + EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.RESULT_SEC);
		// GetRank returns -1 when no stars apply. Rank 0 lights all three stars, rank 1 lights
		// Star02On and Star01On, rank 2 lights Star01On only, and any higher rank lights none.
		rank = GameManager.GetRank(ChapterIndex, StageIndex, ClearTime);
		Star01On.SetActive(false);
		Star02On.SetActive(false);
		Star03On.SetActive(false);
		if (rank != -1)
		{
			if (rank <= 0)
			{
				Star03On.SetActive(true);
			}
			
			if (rank <= 1)
			{
				Star02On.SetActive(true);
			}
			
			if (rank <= 2)
			{
				Star01On.SetActive(true);
			}
		}
		
        // The button label follows the same three cases that StagePanelRight uses: next stage,
        // back to stage select, or retry.
        if (WinFlag == true)
        {
            if (NextFlag == true)
            {
                ButtonText.text = EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.RESULT_NEXT_STAGE);
            }
            else
            {
                ButtonText.text = EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.RESULT_BACK_STAGE);
            }
        }
        else
        {
            ButtonText.text = EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.RESULT_RETRY);
        }
    }
	
	private void UpdateModel()
	{
		if (PlayerModel != null)
		{
			// The previous model is destroyed first, so only one model exists under the status
			// panel at a time.
			Destroy(PlayerModel.gameObject);
			PlayerModel = null;
		}
		
		PlayerModel = EL_Singleton<BattleController>.GetInstance().CreatePlayer();
		if (PlayerModel != null)
		{
			// Moved to the GUI layer, passing true, so the model renders with the interface.
			Common.SetLayer(PlayerModel.gameObject, LayerMask.NameToLayer("GUI"), true);
			// Parented under CharacterStatus, so Initialize must have created it first; the model
			// then slides along with the status panel.
			PlayerModel.transform.parent		= CharacterStatus.transform;
			PlayerModel.transform.position		= Vector3.zero;
			PlayerModel.transform.localPosition	= PlayerPos.Open;
			PlayerModel.transform.localRotation	= Quaternion.Euler(0, 180, 0);
			// Turned 180 degrees about y and scaled by 1.3 × 100, which gives 130 on each axis.
			PlayerModel.transform.localScale	= new Vector3(1.3f, 1.3f, 1.3f) * 100;
		}
	}
}
