/*
 * Drives the stage select menu: one swipeable background per chapter, a row of stage panels shown
 * a page at a time, a score view for the chosen stage, and the invite, login bonus and drink
 * dialogs that run before play. Initialize builds every panel once and computes the slide
 * positions. PlayOpenAnimation and PlayCloseAnimation start tweens through Common.UIOpen and
 * UIClose, and each tween names a method of this class to call when it ends, so most of the flow
 * continues in those small callbacks. OnUpdateMain runs a per-frame state machine in m_State that
 * waits on fades and dialogs, and buttons work only in SELECT_STAGE and SCORE_STAGE. Chapter and
 * page moves write chapter_no and stage_no into SaveData.save_field, and the Default open reads
 * them back, so the menu reopens where it was left.
 */
using UnityEngine;

public class Menu_StageSelect : EX2D_GUIController {

	/// <summary>
	/// Screen states run by OnUpdateMain. Their order matters because StageSelectOpen compares
	/// states with &lt; and &gt;. NONE, NON_DRINK_01 and NUM have no handler, so the menu idles in
	/// them until a callback changes the state.
	/// </summary>
	public enum STATE {
		NONE,
		GAME_WAIT,
		UI_OPEN_WAIT,
		FADE_IN1,
		FADE_IN2,
		CHECK_00,
		CHECK_01,
		LOGIN_BONUS_00,
		LOGIN_BONUS_01,
		LOGIN_BONUS_02,
		LOGIN_BONUS_03,
		SELECT_STAGE,
		SCORE_STAGE,
		USE_DRINK_00,
		NON_DRINK_00,
		NON_DRINK_01,
		REWARD_DRINK_00,
		FADE_OUT,
		INVITE_BONUS,
		NUM
	}

#region パブリック変数
	public GameObject		StageArrowLeft;
	public GameObject		StageArrowRight;
	
	public GameObject		AreaArrowLeft;
	public GameObject		AreaArrowRight;
	
	public GameObject		StageFrontPanel;
	
	public GameObject		StagePanelPrefab;
	public GameObject		AreaPanelPrefab;
	public GameObject		CharacterStatusPrefs;

	/// <summary>
	/// Page markers for up to four pages of stages. UpdateStageArrow centers the ones in use and
	/// shows the Forcus child of the current page.
	/// </summary>
	public GameObject		PageArround1;
	public GameObject		PageArround2;
	public GameObject		PageArround3;
	public GameObject		PageArround4;

	public GameObject		MenuStage;
	public GameObject		MenuScore;

	/// <summary>
	/// Initialize replaces this with an empty array sized to the chapter count. Chapter backgrounds
	/// are loaded straight onto each panel's material in PlayOpenAnimation.
	/// </summary>
	public Texture2D[]		StageTexture;
	public Vector3			StagePosition;
	public Vector3			AreaPosition;

	public exSpriteFont		ChapterName;
	public exSpriteFont		StageName;

	public exSpriteFont		ChapterAccountText;
	public exSprite			ChapterAccountFrame;

	public exSpriteFont		GoText;
	public exSpriteFont		BackText;
	
	public exSpriteFont		TimeText;	
	
	/// <summary>
	/// Distance between the centers of two visible stage panel slots.
	/// </summary>
	public float			AreaPanelWidth;
	/// <summary>
	/// Slot count including one off-screen slot at each end.
	/// </summary>
	public int				AreaPanelNum;
	/// <summary>
	/// Initialize overwrites this with AreaPanelNum - 2, the number of stage panels on one page.
	/// </summary>
	public int				AreaVisiblePanelNum;
#endregion

#region プライベート変数
	/// <summary>
	/// State that the drink, no-drink and reward dialog states return to once their dialog closes.
	/// </summary>
	private STATE			m_PrevState = STATE.NONE;
	/// <summary>
	/// Idles in UI_OPEN_WAIT until the open chain reaches StageSelectOpen, which starts the checks
	/// at CHECK_00.
	/// </summary>
	private STATE			m_State = STATE.UI_OPEN_WAIT;
	
	private Player			PlayerModel		= null;
	
	/// <summary>
	/// While true, chapter moves stop at either end and at locked chapters, and those arrows are
	/// hidden. In non-release builds OnUpdateMain clears it while the STAGE_ALL_UNLOCK debug flag
	/// is on.
	/// </summary>
	private bool			ChapterHide		= true;
	
	/// <summary>
	/// Zero-based chapter; GameData receives it as ChapterIndex + 1.
	/// </summary>
	private int				ChapterIndex	= 0;
	private int				PrevChapterIndex= 0;
	private int				ChapterMax		= 0;
	
	/// <summary>
	/// First stage of the visible page; paging moves it by AreaVisiblePanelNum.
	/// </summary>
	private int				StageIndex		= 0;
	/// <summary>
	/// Page start before the last page or chapter change, kept so the outgoing panels can be
	/// animated out and then hidden.
	/// </summary>
	private int				PrevStageIndex	= 0;
	private int				StageMax		= 0;

	/// <summary>
	/// Stage whose panel was pressed. It feeds the score view and is saved as stage_no when play
	/// starts.
	/// </summary>
	private int				SelectStageIndex= 0;
	
	/// <summary>
	/// Drinks granted by the current login bonus, read again by the follow-up dialog.
	/// </summary>
	private int				DrinkCount		= 0;
	
	private SwipePanel[]	ChapterPanel	= null;
	private AreaPanelControl[]	StagePanel	= null;

	/// <summary>
	/// Slot positions: index 0 is off-screen left at x -700, the last is off-screen right at x 700,
	/// and the ones between are the visible slots.
	/// </summary>
	private Vector3[]		AreaPanelPos	= null;
	
	private PlayerStatus	CharacterStatus	= null;

#endregion

#region UIパラメーター
	[SerializeField]
	public UIPosition		StagePanelPos;
	public UIPosition		StageArrowLeftLoop1Pos;
	public UIPosition		StageArrowLeftLoop2Pos;
	public UIPosition		StageArrowRightLoop1Pos;
	public UIPosition		StageArrowRightLoop2Pos;

	public UIPosition		AreaArrowLeftLoop1Pos;
	public UIPosition		AreaArrowLeftLoop2Pos;
	public UIPosition		AreaArrowRightLoop1Pos;
	public UIPosition		AreaArrowRightLoop2Pos;

	public UIPosition		HelpOpenPos;
	public UIPosition		HelpOpenLeftPos;
	public UIPosition		HelpOpenRightPos;
	public UIPosition		HelpCloseLeftPos;
	public UIPosition		HelpCloseRightPos;
	
	public UIPosition		StagePanelLeftOpenPos;
	public UIPosition		StagePanelRightOpenPos;
	public UIPosition		StagePanelLeftClosePos;
	public UIPosition		StagePanelRightClosePos;

	public UIPosition		StatusPos;
	public UIPosition		PlayerPos;

	public UIPosition		MenuStagePos;
	public UIPosition		MenuScorePos;

	public exSpriteFont		ClearRankText;
	public exSpriteFont		MaxComboText;
	public exSpriteFont		MaxComboCountText;
	public exSpriteFont		HighScoreText;
	public exSpriteFont		HighScoreCountText;
	public exSpriteFont		RankingSendText;
	public exSpriteFont		RankingPtText;
	public exSpriteFont		RankingCountText;

	public GameObject		Star01On;
	public GameObject		Star02On;
	public GameObject		Star03On;

#endregion
	//=============================
	/*!	共通初期化
	*/
	public override void Initialize()
	{
		GameObject	work		= null;
		Vector3		tmp_pos		= Vector3.zero;
		EX2D_Button button 		= null;

		// The saved chapter must be set before UpdateChapterStage, which looks up that chapter's
		// stage count. ChapterMax must be known before the panel arrays below are sized.
		ChapterIndex	= SaveData.save_field.chapter_no;
		StageIndex		= SaveData.save_field.stage_no;

		UpdateChapterStage();


		ChapterPanel	= new SwipePanel[ChapterMax];
		StageTexture	= new Texture2D[ChapterMax];

		// A fixed pool of ten stage panels, indexed by stage number within a chapter. Every loop
		// that indexes it also requires the id to be below StageMax.
		StagePanel		= new AreaPanelControl[10];

		for(int i =0 ;i < ChapterPanel.Length;i++)
		{
			// 背景パネルの作成
			work = (GameObject)Instantiate(StagePanelPrefab);
			// Backgrounds start without a texture. PlayOpenAnimation loads any that are missing,
			// and the full-close callbacks unload them again.
			ChapterPanel[i] = work.GetComponent<SwipePanel>();
			ChapterPanel[i].renderer.material.mainTexture = null;
			ChapterPanel[i].transform.parent = StageFrontPanel.transform;
			ChapterPanel[i].transform.localPosition = Vector3.zero;
			ChapterPanel[i].Owner = gameObject.GetComponent<EX2D_GUIController>();
			// The swipe panel calls these methods on Owner by name, so renaming StageLeftSwipe or
			// StageRightSwipe means changing these strings too.
			ChapterPanel[i].LeftMethodInvoke = "StageLeftSwipe";
			ChapterPanel[i].RightMethodInvoke = "StageRightSwipe";
		}
	
		for (int i=0; i<StagePanel.Length; i++)
		{
			// ステージパネルの作成
			work = (GameObject)Instantiate(AreaPanelPrefab);
			work.name = "AreaPanel" + i;
			StagePanel[i] = work.GetComponent<AreaPanelControl>();
			StagePanel[i].Init();
			button = work.GetComponent<EX2D_Button>();
			StagePanel[i].transform.parent = MenuStage.transform;
			StagePanel[i].transform.localPosition = Vector3.zero;
			StagePanel[i].Owner = gameObject.GetComponent<EX2D_GUIController>();
			// The panel's left method runs AreaRightSwipe, which pages back. Its right method runs
			// AreaLeftSwipe, which pages forward.
			StagePanel[i].LeftMethodInvoke = "AreaRightSwipe";
			StagePanel[i].RightMethodInvoke = "AreaLeftSwipe";
			// The object is named AreaPanel plus its index, which OnButtonPressed matches. The
			// button id carries the stage index that PressAreaPanel reads.
			button.CallBackClass = gameObject;
			button.MethodToInvoke = "";
			button.id = i;
		}

		// キャラクターのステータス表示パネルの作成
		work = (GameObject)Instantiate(CharacterStatusPrefs);
		if (work != null)
		{
			CharacterStatus = work.GetComponent<PlayerStatus>();
		}
		if (CharacterStatus != null)
		{
			CharacterStatus.transform.parent = transform;
		}


		// パネルの位置の調整
		tmp_pos = StagePosition;
		// Each chapter background slides between StagePosition and a point 416 units to one side.
		// The Left positions lie off to the left, the Right positions off to the right, and Open
		// is always StagePosition itself.
		tmp_pos.x -= 416.0f;
		StagePanelLeftOpenPos.Default = tmp_pos;
		tmp_pos = StagePosition;
		StagePanelLeftOpenPos.Open = tmp_pos;

		tmp_pos = StagePosition;
		tmp_pos.x += 416.0f;
		StagePanelRightOpenPos.Default = tmp_pos;
		tmp_pos = StagePosition;
		StagePanelRightOpenPos.Open = tmp_pos;

		tmp_pos = StagePosition;
		StagePanelLeftClosePos.Open = tmp_pos;
		tmp_pos = StagePosition;
		tmp_pos.x -= 416.0f;
		StagePanelLeftClosePos.Default = tmp_pos;

		tmp_pos = StagePosition;
		StagePanelRightClosePos.Open = tmp_pos;
		tmp_pos = StagePosition;
		tmp_pos.x += 416.0f;
		StagePanelRightClosePos.Default = tmp_pos;


		float total_width = 0.0f;


		AreaPanelPos	= new Vector3[AreaPanelNum];
		// One slot at each end is off-screen, so a page shows AreaPanelNum - 2 panels. This
		// replaces any value set in the inspector.
		AreaVisiblePanelNum = AreaPanelNum - 2;

		// The end slots keep AreaPosition's y and z but use fixed x values, so panels always enter
		// and leave from the same points.
		tmp_pos	= AreaPosition;
		tmp_pos.x = -700.0f;
		AreaPanelPos[0] = tmp_pos;

		tmp_pos	= AreaPosition;
		tmp_pos.x = 700.0f;
		AreaPanelPos[AreaPanelPos.Length-1] = tmp_pos;


		if (AreaVisiblePanelNum > 0)
		{
			// Half the width of the visible row, used to center it on AreaPosition.x. With no
			// visible slots it stays 0.
			total_width = AreaVisiblePanelNum * AreaPanelWidth / 2;
		}

		for (int i=1; i<AreaPanelPos.Length-1; i++)
		{
			AreaPanelPos[i] = AreaPosition;
			// Centers of the visible slots. Example: AreaPanelNum 5 gives 3 visible; with width
			// 200, total_width is 300, so slots 1, 2 and 3 land at AreaPosition.x - 200, + 0 and +
			// 200.
			AreaPanelPos[i].x = AreaPosition.x - total_width + ((i - 1) * AreaPanelWidth) + (AreaPanelWidth / 2);
		}

		// Draws the chapter description frame at half opacity.
		ChapterAccountFrame.renderer.material.color = new Color( 1.0f, 1.0f, 1.0f, 0.5f );

	}
	//=============================
	/*!	開く演出の初期化
	*/
	public override void Open(string animationName)
	{
		base.Open(animationName);
	}
	//=============================
	/*!	閉じたときの演出の初期化
	*/
	public override void Close(string animationName)
	{
		base.Close(animationName);
	}
    protected override void AssignLocalizedStrings()
    {
		int level = SaveData.save_field.level;

		// Sets the shared title bar text and the start and back labels from the message table.
		EL_Singleton<GUIManager>.GetInstance().SetCommonTitleBarText( EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.TITLE_STAGE_SELECT));
        GoText.text         = EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.STAGE_START);
        BackText.text       = EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.STAGE_BACK);
    }
	//============================
	/*!	オープン時の演出
	*/
	private void StageOpenComplete()
	{
		// Callback of a chapter slide-in. When the chapter has stages, the stage panels' own
		// tweens report the open. An empty chapter starts no such tween, so the open is reported
		// here instead.
		if ( StageMax <= 0 ) 
		{
			// 空のステージの場合はそのまま通知
			OnOpened();
			return;
		}
	}
	//============================
	/*!	オープン時の演出
	*/
	protected override void PlayOpenAnimation(string animationName)
	{
		base.PlayOpenAnimation(animationName);


	    // オープン演出
	    if( animationName.Equals( "Default" ) )
	    {
			// The Default open loads any missing chapter background from Resources by 1-based
			// chapter number, restores the saved chapter and page, slides in the front panel and
			// the current page, and opens the shared menu parts.
			for (int i=0; i<ChapterPanel.Length; i++)
			{
				if ( ChapterPanel[i].renderer.material.mainTexture == null )
				{
					ChapterPanel[i].renderer.material.mainTexture	= (Texture2D)Resources.Load("UI/Texture/stage0" + (i+1), typeof(Texture2D));
					
				}
			}


			ChapterIndex	= SaveData.save_field.chapter_no;
			StageIndex		= SaveData.save_field.stage_no;
			// Rounds the saved stage down to the start of its page. Example: stage_no 4 with 3 per
			// page gives StageIndex 3, so the page holding stages 3 to 5 opens.
			StageIndex		= (StageIndex / AreaVisiblePanelNum) * AreaVisiblePanelNum;

			UpdateChapterArrow();
			UpdateChapterStage();
			
			// The stage list is placed at its open position and the score view at
			// MenuStagePos.Default, the point the StageSelect branch slides it in from.
			MenuStage.transform.localPosition = MenuStagePos.Open;
			MenuScore.transform.localPosition = MenuStagePos.Default;
			
			// When the front panel arrives, StagePanelComplete requests AreaOpen, and that tween
			// ends in StageSelectOpen; this chain is what starts the state machine.
			Common.UIOpen(StageFrontPanel	, StagePanelPos				, gameObject,   true, 0.4f, 90f/120, "StagePanelComplete"	);
			
			// Starts looping tweens on all four arrows between their Loop1 positions.
			ArrowLeftLoop1();
			ArrowRightLoop1();

			for (int i=0; i<AreaVisiblePanelNum; i++)
			{
				// Each stage of the page slides from the right off-screen slot into slot 1 + i,
				// with a longer delay than the front panel.
				if ((StageIndex + i >= 0) && (StageMax > StageIndex+i) && (StagePanel[StageIndex+i] != null))
				{
					Common.UIOpen(StagePanel[StageIndex+i].gameObject, AreaPanelPos[AreaPanelPos.Length-1], AreaPanelPos[1+i], null, false, 0.4f, 135f/120, "OnOpened");
				}
			}

			EL_Singleton<GUIManager>.GetInstance().Open("Menu_Common", "Default");

			EL_Singleton<GUIManager>.GetInstance().Open("Menu_Common", "BoardTop");
			EL_Singleton<GUIManager>.GetInstance().Open("Menu_Common", "TitleBar");
			
			SoundManager.FadeBGM("UI_BGM_1", 1.0f);
			

			UpdateStageName(ChapterIndex);
			
			// 選択中を除くすべてのチャプターの背景を消す
			for (int i=0; i<ChapterPanel.Length; i++)
			{
				// Only the current chapter's background stays active, placed at StagePosition and
				// tinted by its lock state. The others are closed and hidden until a chapter move
				// shows them.
				if (i != ChapterIndex)
				{
					ChapterPanel[i].gameObject.SetActive(false);
					ChapterPanel[i].Close("Default");
				}
				else
				{
					ChapterPanel[i].gameObject.SetActive(true);
					ChapterPanel[i].Open("Default");
					ChapterPanel[i].transform.localPosition = StagePanelLeftOpenPos.Open;
					UpdateChapterPanel(i, ChapterPanel[i].gameObject);
				}
			}
			// Chapter swipes stay off until ExecCheck01 or StageScoreClose turns them back on.
			ChapterPanelTouchActive(false);

			for (int i=0; i<StagePanel.Length; i++)
			{
				// Panels outside the page are hidden. Panels on the page get their chapter and
				// stage status and start at the right off-screen slot.
				if (i < StageIndex || StageIndex + AreaVisiblePanelNum <= i)
				{
					StagePanel[i].gameObject.SetActive(false);
					StagePanel[i].Close("Default");
				}
				else
				{
					StagePanel[i].gameObject.SetActive(true);
					StagePanel[i].SetStatus(ChapterIndex, i);
					StagePanel[i].Open("Default");
					StagePanel[i].transform.localPosition = AreaPanelPos[AreaPanelPos.Length-1];
				}
			}
			UpdateStageArrow();

			
			// Rebuilds the player model shown on the status panel.
			UpdateModel();
	    }


		// StageOpenLeft and StageOpenRight slide the newly chosen chapter's background from the
		// left or right off-screen point to StagePosition.
		if(animationName.Equals( "StageOpenLeft" ))
		{
			Common.UIOpen(ChapterPanel[ChapterIndex].gameObject	, StagePanelLeftOpenPos	, gameObject,   true, 0.4f, 0f/120, "StageOpenComplete"	);
		}

		if(animationName.Equals( "StageOpenRight" ))
		{
			Common.UIOpen(ChapterPanel[ChapterIndex].gameObject	, StagePanelRightOpenPos	, gameObject,   true, 0.4f, 0f/120, "StageOpenComplete"	);
		}

		if(animationName.Equals( "AreaOpen" ))
		{
			// Shows the status panel; its callback StageSelectOpen moves the state machine into
			// the checks.
			Common.UIOpen(CharacterStatus.gameObject		, StatusPos					, gameObject,   true, 0.4f, 45f/120, "StageSelectOpen");
		}

		// AreaOpenLeft and AreaOpenRight bring the current page in after 0.5 s.
		// StageChangeAreaClear2 brings it in from the right with no delay, after a chapter change
		// has cleared the old page.
		if(animationName.Equals( "AreaOpenLeft" ))
		{
			AreaOpenLeft(0.5f);
		}
		if(animationName.Equals( "AreaOpenRight" ))
		{
			AreaOpenRight(0.5f);
		}
		if(animationName.Equals( "StageChangeAreaClear2" ))
		{
			AreaOpenRight(0f);
		}



	}
	public override void OnOpened()
	{
		base.OnOpened();

		// Each time an open completes, the shared back button is pointed at ApplyBackButton and
		// the item button at ApplyItemButton.
		EL_Singleton<GUIManager>.GetInstance().SetCommonBackButton( gameObject, "ApplyBackButton", true );
		EL_Singleton<GUIManager>.GetInstance().SetCommonItemButton( gameObject, "ApplyItemButton", true );
	}
	//============================
	/*!	クローズ時の演出
	*/
	protected override void PlayCloseAnimation(string animationName)
	{
		bool visible = false;
		
		base.PlayCloseAnimation(animationName);
		

	    // クローズ演出
	    if( animationName.Equals( "ChangeClose" ) || animationName.Equals( "Default" ))
	    {
			// Both full closes remove the board top and title bar and slide the front and status
			// panels out. Only the callback differs: ChangeCloseComplete ends in
			// GUIManager.ChangeOpen, and GameCloseComplete sets FADE_IN1.
			EL_Singleton<GUIManager>.GetInstance().Close("Menu_Common", "BoardTop");
			EL_Singleton<GUIManager>.GetInstance().Close("Menu_Common", "TitleBar");

			if ( animationName.Equals( "ChangeClose" ))
			{
				Common.UIClose(StageFrontPanel	, StagePanelPos				, gameObject,   true, 0.4f, 24f/120, "ChangeCloseComplete"	);
			}
			else
			{
				Common.UIClose(StageFrontPanel	, StagePanelPos				, gameObject,   true, 0.4f, 24f/120, "GameCloseComplete"	);
			}

			
			Common.UIClose(CharacterStatus.gameObject		, StatusPos					, null,			false,	0.4f, 0f, "OnClosed");
	    }


		// The outgoing background leaves on the side opposite the incoming one: StagePanelLeft
		// requests StageCloseRight, and StagePanelRight requests StageCloseLeft.
		if(animationName.Equals( "StageCloseLeft" ))
		{
			Common.UIClose(ChapterPanel[ChapterIndex].gameObject	, StagePanelLeftClosePos	, gameObject,   true, 0.4f, 0f/120, "CloseLeftComplete"	);
		}
		if(animationName.Equals( "StageCloseRight" ))
		{
			Common.UIClose(ChapterPanel[ChapterIndex].gameObject	, StagePanelRightClosePos	, gameObject,   true, 0.4f, 0f/120, "CloseRightComplete"	);
		}
		if(animationName.Equals( "AreaCloseLeft" ))
		{
			// AreaCloseLeft pages forward. The old page from PrevStageIndex slides out to the left
			// slot while the new page from StageIndex comes in from the right slot. Delays grow by
			// 0.1 s per slot from left to right, so with 3 per page the panels start at 0, 0.1 and
			// 0.2 s.
			visible = false;
			for (int i=AreaVisiblePanelNum-1; i>=0; i--)
			{
				int id = PrevStageIndex + i;
				if ((id >= 0) && (StageMax > id) && (StagePanel[id] != null))
				{
					// Scanning from the right end, the first existing panel carries the callback
					// to this object, and the rest use null and OnClosed. That panel has the
					// largest delay, so its 0.4 s tween ends last, and AreaCloseLeftComplete hides
					// the old page after all panels have left.
					if(visible != true)
					{
						visible = true;
						Common.UIClose(StagePanel[id].gameObject, AreaPanelPos[0], AreaPanelPos[1+i], gameObject, true, 0.4f, 0.1f * i, "AreaCloseLeftComplete");
					}
					else
					{
						Common.UIClose(StagePanel[id].gameObject, AreaPanelPos[0], AreaPanelPos[1+i], null, false, 0.4f, 0.1f * i, "OnClosed");
					}
				}
			}

			visible = false;
			for (int i=AreaVisiblePanelNum-1; i>=0; i--)
			{
				int id = StageIndex + i;
				if ((id >= 0) && (StageMax > id) && (StagePanel[id] != null))
				{

					// Incoming panels are activated and given their status before they move. The
					// panel with the callback runs AreaOpenComplete, which turns area input back
					// on.
					StagePanel[id].gameObject.SetActive(true);
					StagePanel[id].SetStatus(ChapterIndex, id);
					if(visible != true)
					{
						visible = true;
						Common.UIOpen(StagePanel[id].gameObject, AreaPanelPos[AreaPanelPos.Length-1], AreaPanelPos[1+i], gameObject, true, 0.4f, 0.1f * i, "AreaOpenComplete");
					}
					else
					{
						Common.UIOpen(StagePanel[id].gameObject, AreaPanelPos[AreaPanelPos.Length-1], AreaPanelPos[1+i], null, false, 0.4f, 0.1f * i, "OnOpened");
					}
				}
			}
		}

		if(animationName.Equals( "AreaCloseRight" ))
		{
			// AreaCloseRight pages back with the motion mirrored: panels leave to the right and
			// enter from the left. Each delay is 0.1 s times the number of slots to the panel's
			// right, so the rightmost panel moves first.
			visible = false;
			for (int i=AreaVisiblePanelNum-1; i>=0; i--)
			{
				int id = PrevStageIndex + i;
				if ((id >= 0) && (StageMax > id) && (StagePanel[id] != null))
				{
					if(visible != true)
					{
						visible = true;
						Common.UIClose(StagePanel[id].gameObject, AreaPanelPos[AreaPanelPos.Length-1], AreaPanelPos[1+i], gameObject, true, 0.4f, 0.1f * (AreaVisiblePanelNum - 1 - i), "AreaCloseRightComplete");
					}
					else
					{
						Common.UIClose(StagePanel[id].gameObject, AreaPanelPos[AreaPanelPos.Length-1], AreaPanelPos[1+i], null, false, 0.4f, 0.1f * (AreaVisiblePanelNum - 1 - i), "OnClosed");
					}
				}
			}

			visible = false;
			for (int i=AreaVisiblePanelNum-1; i>=0; i--)
			{
				int id = StageIndex + i;
				if ((id >= 0) && (StageMax > id) && (StagePanel[id] != null))
				{
					StagePanel[id].gameObject.SetActive(true);
					StagePanel[id].SetStatus(ChapterIndex, id);
					if(visible != true)
					{
						visible = true;
						Common.UIOpen(StagePanel[id].gameObject, AreaPanelPos[0], AreaPanelPos[1+i], gameObject, true, 0.4f, 0.1f * (AreaVisiblePanelNum - 1 - i), "AreaOpenComplete");
					}
					else
					{
						Common.UIOpen(StagePanel[id].gameObject, AreaPanelPos[0], AreaPanelPos[1+i], null, false, 0.4f, 0.1f * (AreaVisiblePanelNum - 1 - i), "OnOpened");
					}
				}
			}
		}

		if(animationName.Equals( "StageChangeAreaClear1" ))
		{
			// StageChangeAreaClear1 clears the old chapter's page to the left after a chapter
			// move. It is requested while StageMax still holds the old chapter's count, so the
			// bounds match the outgoing panels. With no stages there is no tween to wait for, so
			// the new count is loaded and the next step is called directly.
			if ( StageMax <= 0 ) 
			{
				// 空のステージの場合はそのまま通知
				UpdateChapterStage();
				StageChangeAreaClear2();
				return;
			}


			visible = false;
			for (int i=AreaVisiblePanelNum-1; i>=0; i--)
			{
				int id = PrevStageIndex + i;
				if ((id >= 0) && (StageMax > id) && (StagePanel[id] != null))
				{
					if(visible != true)
					{
						visible = true;
						// The rightmost existing panel has the longest delay. Its completion runs
						// StageChangeAreaClear2, which hides the old page and brings in the new
						// one.
						Common.UIClose(StagePanel[id].gameObject, AreaPanelPos[0], AreaPanelPos[1+i], gameObject, true, 0.4f, 0.1f * i, "StageChangeAreaClear2");
					}
					else
					{
						Common.UIClose(StagePanel[id].gameObject, AreaPanelPos[0], AreaPanelPos[1+i], null, false, 0.4f, 0.1f * i, "OnClosed");
					}
				}
			}
		}

		if(animationName.Equals( "StageSelect" ))
		{
			// StageSelect switches to the score view. It fills the view for SelectStageIndex,
			// hides the chapter arrows, slides the stage list out toward -MenuStagePos.Default,
			// and slides the score view in.
			UpdateMenuScore();
			StageArrowLeft.SetActive(false);
			StageArrowRight.SetActive(false);
			
			
			
			Common.UIClose(MenuStage	, -MenuStagePos.Default, MenuStagePos.Open, gameObject,   false, 0.4f, 0f/120, "OnClosed"	);
			Common.UIOpen(MenuScore		, MenuStagePos.Default, MenuStagePos.Open, gameObject,   true,  0.4f, 0f/120, "OnOpened"	);
		}

		if(animationName.Equals( "StageScore" ))
		{
			// StageScore returns to the list. The chapter name loses its stage suffix, the chapter
			// arrows are re-evaluated, and StageScoreClose re-enables chapter swipes once the list
			// is in place.
			UpdateStageName(ChapterIndex);
			UpdateChapterArrow();
			
			Common.UIOpen(MenuStage		, MenuStagePos.Default, MenuStagePos.Open, gameObject,   true,  0.4f, 0f/120, "StageScoreClose"	);
			Common.UIClose(MenuScore	, -MenuStagePos.Default, MenuStagePos.Open, gameObject,   false, 0.4f, 0f/120, "OnClosed"	);
		}
	}
	// 実際に終了する関数
	public override void OnClosed()
	{
		base.OnClosed();
	}

	
	//============================
	/*!	ボタン押下時の共通コントローラー
		isPressedはボタンが押されている間はtrue
	
		@param	iButton		ボタンの情報
	*/
	public override void OnButtonPressed( EX2D_Button iButton )
	{
		// Instantiate appends (Clone) to copied objects, so the suffix is stripped to match the
		// prefab button names.
		string	name = iButton.name.Replace( "(Clone)", string.Empty );

        // Nothing is handled while GameManager.CheckForce reports true. CheckInputState also drops
        // presses outside SELECT_STAGE and SCORE_STAGE, such as during dialogs or fades.
        if (GameManager.CheckForce () == true) {
            return;
        }


		if ( !CheckInputState() )
		{
			return;
		}

		// Stage buttons are named AreaPanel0 to AreaPanel9. They share one case, and
		// PressAreaPanel tells them apart by button id.
		if (name.Contains( "AreaPanel" ))
		{
			name = "AreaPanel";
		}

		switch( name )
		{
			case "ButtonBack"		:	ApplyBackButton();		break;
			case "MenuButton"		:	ApplyMenuButton();		break;
			case "RevivalItem"		:	ApplyItemButton();		break;
			case "StageArrowLeft"	:	StagePanelLeft();		break;
			case "StageArrowRight"	:	StagePanelRight();		break;
			case "AreaArrowLeft"	:	AreaPanelLeft();		break;
			case "AreaArrowRight"	:	AreaPanelRight();		break;
			
			case "AreaPanel"		:	PressAreaPanel(iButton);	break;
			
			case "CancelButton"						: StageScoreCancel();		break;
			case "GoButton"							: ReqGameStart();			break;
			case "RankingButton"					: Native.ShowRankingInputDialog();			break;
		}
	}

	private void StageScoreCancel()
	{
		// Sets both states to SELECT_STAGE, so a dialog opened later also returns to the list.
		Close("StageScore");
		m_PrevState	= STATE.SELECT_STAGE;
		m_State		= STATE.SELECT_STAGE;
	}

	// アプリ終了
	private void ApplyBackButton()
	{
		// Quits the application through the native layer.
		Native.applicationQuit();
	}
    private void ApplyItemButton()
    {
		if (GameManager.CheckForce () == true) {
            return;
        }

		// Offers a drink only when one is held and command points are below CommandPointMax.
		// ExecUseDrink00 handles the answer and then returns to m_PrevState.
		if ( SaveData.GetDrink() > 0 && SaveData.GetCommandPoint() < SaveData.CommandPointMax ) {
			GUIManager.ReqCmnDialog(	"Select",
										EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.DIA_DRINK),
										EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.DIA_DRINK_MSG),
										EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.USE),
										EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.NON_USE)
										);
			m_State = STATE.USE_DRINK_00;
		}
    }
	// メニューボタン演出
	private void ApplyMenuButton()
	{
	}
	// チャプター切り替え時の終了コールバック
	private void ChangeCloseComplete()
	{
		// Unloads each chapter background loaded by the Default open and clears the reference, so
		// the next open loads it again. It then finishes the close and calls
		// GUIManager.ChangeOpen.
		for (int i=0; i<ChapterPanel.Length; i++)
		{
			if (ChapterPanel[i].renderer.material.mainTexture != null)
			{
				Resources.UnloadAsset(ChapterPanel[i].renderer.material.mainTexture);
				ChapterPanel[i].renderer.material.mainTexture = null;
			}
		}
		OnClosed();
		GUIManager.ChangeOpen();
	}
	// ゲーム開始時の終了コールバック
	private void GameCloseComplete()
	{
		// Unloads textures the same way as ChangeCloseComplete. Afterwards the state machine waits
		// for the fade in FADE_IN1.
		for (int i=0; i<ChapterPanel.Length; i++)
		{
			if (ChapterPanel[i].renderer.material.mainTexture != null)
			{
				Resources.UnloadAsset(ChapterPanel[i].renderer.material.mainTexture);
				ChapterPanel[i].renderer.material.mainTexture = null;
			}
		}
		OnClosed();
		m_State = STATE.FADE_IN1;
	}
	// ステージ選択終了時の終了コールバック
	private void CloseLeftComplete()
	{
		// Runs when the outgoing chapter's slide ends: closes and hides that panel, then shows the
		// new chapter's name.
		ChapterPanel[PrevChapterIndex].Close("Default");
		ChapterPanel[PrevChapterIndex].gameObject.SetActive(false);
		UpdateStageName(ChapterIndex);
	}
	// ステージ選択終了時の終了コールバック
	private void CloseRightComplete()
	{
		ChapterPanel[PrevChapterIndex].Close("Default");
		ChapterPanel[PrevChapterIndex].gameObject.SetActive(false);
		UpdateStageName(ChapterIndex);
	}
	// ステージ表示の更新
	private void UpdateStageName(int index)
	{
		// The chapter number is 1-based. The name and description come from message ids offset
		// from CHAPTER_NAME_00 and ACCOUNT_CHAPTER_00 by the chapter index, so those ids must run
		// consecutively per chapter.
		ChapterName.text = EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.CHAPTER) + "" + (index + 1);

		if (SaveData.save_field.chapter_unlock[index] == true)
		{
			ChapterName.text += "\n" + EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.CHAPTER_NAME_00 + index);
			ChapterAccountText.text	= EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.ACCOUNT_CHAPTER_00 + index);
		}
		else
		{
			// Outside release builds, a STAGE_UNLOCK debug value greater than index shows a locked
			// chapter as unlocked. The arrows, panel tint and chapter moves follow the same rule.
			if( !Property.release )
			{
				if(DebugMenu.GetValue("STAGE_UNLOCK") > index)
				{
					ChapterName.text += "\n" + EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.CHAPTER_NAME_00 + index);
					ChapterAccountText.text	= EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.ACCOUNT_CHAPTER_00 + index);
				}
				else
				{
					// A locked chapter gets the unknown-name text on the same line as its number,
					// and no description.
					ChapterName.text += " " + EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.STAGE_NAME_UNKOWN);
					ChapterAccountText.text	= "";
				}
			}
			else
			{
				ChapterName.text += " " + EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.STAGE_NAME_UNKOWN);
				ChapterAccountText.text	= "";
			}
		}
		// StageName is always cleared; the chapter line carries the whole name.
		StageName.text = "";
	}
	// ステージ表示の更新
	private void UpdateStageName(int index, int stage)
	{
		// Works like the single-argument version, but an unlocked name gets a 1-based stage
		// suffix. Example: index 1, stage 2 gives the label with 2, a line break, then the chapter
		// name followed by -3.
		ChapterName.text = EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.CHAPTER) + "" + (index + 1);
		
		if (SaveData.save_field.chapter_unlock[index] == true)
		{
			ChapterName.text += "\n" + EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.CHAPTER_NAME_00 + index) + "-" + (stage + 1);
			ChapterAccountText.text	= EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.ACCOUNT_CHAPTER_00 + index);
		}
		else
		{
			if( !Property.release )
			{
				if(DebugMenu.GetValue("STAGE_UNLOCK") > index)
				{
					ChapterName.text += "\n" + EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.CHAPTER_NAME_00 + index) + "-" + (stage + 1);
					ChapterAccountText.text	= EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.ACCOUNT_CHAPTER_00 + index);
				}
				else
				{
					ChapterName.text += " " + EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.STAGE_NAME_UNKOWN);
					ChapterAccountText.text	= "";
				}
			}
			else
			{
				ChapterName.text += " " + EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.STAGE_NAME_UNKOWN);
				ChapterAccountText.text	= "";
			}
		}
		StageName.text = "";
	}
	//============================
	/*!	arrow有効非有効確認
	*/
	private void UpdateChapterArrow()
	{
		// With ChapterHide set, each arrow shows unless it would lead past the first or last
		// chapter or into a locked chapter. Without it, both arrows always show, which matches the
		// wrap-around in StagePanelLeft and StagePanelRight.
		if( ChapterHide )
		{
			StageArrowLeft.SetActive(true);
			StageArrowRight.SetActive(true);

			if (ChapterIndex <= 0)
			{
				StageArrowLeft.SetActive(false);
			}
			else if (SaveData.save_field.chapter_unlock[ChapterIndex-1] != true)
			{
				if( !Property.release )
				{
					if(DebugMenu.GetValue("STAGE_UNLOCK") <= ChapterIndex-1)
					{
						StageArrowLeft.SetActive(false);
					}
				}
				else
				{
					StageArrowLeft.SetActive(false);
				}
			}
			if (ChapterIndex >= ChapterMax-1)
			{
				StageArrowRight.SetActive(false);
			}
			else if (SaveData.save_field.chapter_unlock[ChapterIndex+1] != true)
			{
				if( !Property.release )
				{
					if(DebugMenu.GetValue("STAGE_UNLOCK") <= ChapterIndex+1)
					{
						StageArrowRight.SetActive(false);
					}
				}
				else
				{
					StageArrowRight.SetActive(false);
				}
			}
		}
		else
		{
			StageArrowLeft.SetActive(true);
			StageArrowRight.SetActive(true);
		}
	}

	//============================
	/*!	エリア選択のアロー有効非有効確認
	*/
	private void UpdateStageArrow()
	{
		// Gap between neighboring page markers.
		float		step	= 40;
		int			index	= 0;
		int			max		= 0;
		Vector3		pos		= Vector3.zero;

		// The left arrow needs a full page before StageIndex. The right arrow needs a stage at or
		// after StageIndex + AreaVisiblePanelNum. Example: 7 stages, 3 per page, pages start at 0,
		// 3 and 6; at 0 only the right arrow shows, at 6 only the left.
		if (0 > StageIndex - AreaVisiblePanelNum)
		{
			AreaArrowLeft.SetActive(false);
		}
		else
		{
			AreaArrowLeft.SetActive(true);
		}
		
		if (StageMax <= StageIndex + AreaVisiblePanelNum)
		{
			AreaArrowRight.SetActive(false);
		}
		else
		{
			AreaArrowRight.SetActive(true);
		}




		// All markers and their Forcus children are turned off first; only the ones needed are
		// turned back on.
		PageArround1.SetActive(false);
		PageArround2.SetActive(false);
		PageArround3.SetActive(false);
		PageArround4.SetActive(false);
		PageArround1.transform.FindChild("Forcus").gameObject.SetActive(false);
		PageArround2.transform.FindChild("Forcus").gameObject.SetActive(false);
		PageArround3.transform.FindChild("Forcus").gameObject.SetActive(false);
		PageArround4.transform.FindChild("Forcus").gameObject.SetActive(false);


		// 表示数
		max		= StageMax / AreaVisiblePanelNum;
		if (StageMax % AreaVisiblePanelNum > 0)
		{
			max++;
		}

		// 位置決定
		index	= StageIndex / AreaVisiblePanelNum;

		// Markers are spaced step apart and centered on x 0; with 3 pages they sit at -40, 0 and
		// 40. Below, the page StageIndex / AreaVisiblePanelNum gets its Forcus child shown, and an
		// index of 0 or less lights the first marker.
		for (int i=0; i<max; i++)
		{
			if (i == 0)
			{
				pos = PageArround1.transform.localPosition;
				pos.x = -(((max - 1) * step) / 2) + (i * step);
				PageArround1.transform.localPosition = pos;
				PageArround1.SetActive(true);
			}
			if (i == 1)
			{
				pos = PageArround2.transform.localPosition;
				pos.x = -(((max - 1) * step) / 2) + (i * step);
				PageArround2.transform.localPosition = pos;
				PageArround2.SetActive(true);
			}
			if (i == 2)
			{
				pos = PageArround3.transform.localPosition;
				pos.x = -(((max - 1) * step) / 2) + (i * step);
				PageArround3.transform.localPosition = pos;
				PageArround3.SetActive(true);
			}
			if (i == 3)
			{
				pos = PageArround4.transform.localPosition;
				pos.x = -(((max - 1) * step) / 2) + (i * step);
				PageArround4.transform.localPosition = pos;
				PageArround4.SetActive(true);
			}
		}
		
		if (index <= 0)
		{
			PageArround1.transform.FindChild("Forcus").gameObject.SetActive(true);
		}
		if (index == 1)
		{
			PageArround2.transform.FindChild("Forcus").gameObject.SetActive(true);
		}
		if (index == 2)
		{
			PageArround3.transform.FindChild("Forcus").gameObject.SetActive(true);
		}
		if (index == 3)
		{
			PageArround4.transform.FindChild("Forcus").gameObject.SetActive(true);
		}
	}
	#region ステージ選択結果系
	// チャプターの左へ移動
	private bool StagePanelLeft()
	{
		int index = 0;
		// Moves back one chapter. It is refused while the controller is disabled, and with
		// ChapterHide set also at chapter 0 or when the previous chapter is locked. The result
		// tells the swipe handler whether to play its sound.
		if ( !ControllerEnabled ) return false;
		
		if (ChapterHide)
		{
			if (ChapterIndex <= 0)
			{
				return false;
			}
			if (SaveData.save_field.chapter_unlock[ChapterIndex-1] != true)
			{
				if( !Property.release )
				{
					if(DebugMenu.GetValue("STAGE_UNLOCK") <= ChapterIndex-1)
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
		}

		// Requested while ChapterIndex still names the outgoing chapter, because the
		// StageCloseRight branch animates ChapterPanel[ChapterIndex].
		Close("StageCloseRight");

		PrevChapterIndex = ChapterIndex;

		ChapterIndex --;
		// Wrapping to the last chapter can only happen with ChapterHide false; otherwise the guard
		// above stops at chapter 0.
		if (ChapterIndex < 0)
		{
			ChapterIndex = ChapterPanel.Length - 1;
		}
		// The new chapter is saved with stage 0, so reopening starts on its first page.
		SaveData.save_field.chapter_no	= ChapterIndex;
		SaveData.save_field.stage_no	= 0;

		// The incoming background is activated and tinted before StageOpenLeft slides it in from
		// the left.
		ChapterPanel[ChapterIndex].gameObject.SetActive(true);
		ChapterPanel[ChapterIndex].Open("Default");
		UpdateChapterPanel(ChapterIndex, ChapterPanel[ChapterIndex].gameObject);
		Open("StageOpenLeft");
		

		
		// The old page start is kept for the StageChangeAreaClear1 close, which is requested
		// before UpdateChapterStage loads the new chapter's stage count.
		PrevStageIndex = StageIndex;
		StageIndex = 0;
		Close("StageChangeAreaClear1");

		UpdateChapterStage();
		UpdateChapterArrow();
		UpdateStageArrow();
		
		return true;
	}
	// チャプターの右へ移動
	private bool StagePanelRight()
	{
		// Mirror of StagePanelLeft: moves forward one chapter. The old background leaves to the
		// left, the new one enters from the right, and the index wraps to 0 past the last chapter
		// only with ChapterHide false.
		if ( !ControllerEnabled ) return false;

		if (ChapterHide)
		{
			if (ChapterIndex >= ChapterMax-1)
			{
				return false;
			}
			if (SaveData.save_field.chapter_unlock[ChapterIndex+1] != true)
			{
				if( !Property.release )
				{
					if(DebugMenu.GetValue("STAGE_UNLOCK") <= ChapterIndex+1)
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
		}

		Close("StageCloseLeft");

		PrevChapterIndex = ChapterIndex;

		ChapterIndex ++;
		if (ChapterIndex >= ChapterPanel.Length)
		{
			ChapterIndex = 0;
		}
		SaveData.save_field.chapter_no	= ChapterIndex;
		SaveData.save_field.stage_no	= 0;

		ChapterPanel[ChapterIndex].gameObject.SetActive(true);
		ChapterPanel[ChapterIndex].Open("Default");
		UpdateChapterPanel(ChapterIndex, ChapterPanel[ChapterIndex].gameObject);
		Open("StageOpenRight");


		
		PrevStageIndex = StageIndex;
		StageIndex = 0;
		Close("StageChangeAreaClear1");

		UpdateChapterStage();
		UpdateChapterArrow();
		UpdateStageArrow();

		return true;
	}
	//============================
	/*!	左のエリアに移動
	*/
	private bool AreaPanelLeft()
	{
		// Goes back one page, and is refused when less than a full page lies before StageIndex.
		// Example: at 3 per page, StageIndex 3 becomes 0 and PrevStageIndex becomes 3.
		if (0 > StageIndex - AreaVisiblePanelNum)
		{
			return false;
		}
		

		PrevStageIndex = StageIndex;
		StageIndex = StageIndex - AreaVisiblePanelNum;

		if (StageIndex < 0)
		{
			StageIndex = 0;
		}
		if (StageIndex >= StageMax)
		{
			StageIndex = StageMax - 1;
		}

		SaveData.save_field.chapter_no	= ChapterIndex;
		SaveData.save_field.stage_no	= StageIndex;


		// Area input is off until AreaOpenComplete turns it back on as the new page arrives.
		// AreaCloseRight moves both pages to the right.
		AreaPanelActive(false);
		Close("AreaCloseRight");
		
		UpdateStageArrow();

		return true;
	}
	//============================
	/*!	右のエリアに移動
	*/
	private bool AreaPanelRight()
	{
		// Goes forward one page, and is refused when no stage lies at or past the next page start.
		// Example: 7 stages, 3 per page; StageIndex 3 becomes 6, and from 6 the move is refused.
		if (StageMax <= StageIndex + AreaVisiblePanelNum)
		{
			return false;
		}
		
		
		PrevStageIndex = StageIndex;
		StageIndex = StageIndex + AreaVisiblePanelNum;
		if (StageIndex < 0)
		{
			StageIndex = 0;
		}		
		if (StageIndex >= StageMax)
		{
			StageIndex = StageMax - 1;
		}	
		
		SaveData.save_field.chapter_no	= ChapterIndex;
		SaveData.save_field.stage_no	= StageIndex;

		
		AreaPanelActive(false);
		// AreaCloseLeft moves the old panels out to the left and the new ones in from the right.
		Close("AreaCloseLeft");

		UpdateStageArrow();
		
		return true;
	}
	// ステージ切り替えの左スワイブ
	private void StageLeftSwipe()
	{
		// The slide sound plays only when the move was accepted.
		if (StagePanelLeft())
		{
			SoundManager.PlaySE("PUZZLE_SLIDE");
		}
	}
	// ステージ切り替えの右スワイブ
	private void StageRightSwipe()
	{
		if (StagePanelRight())
		{
			SoundManager.PlaySE("PUZZLE_SLIDE");
		}
	}
	// エリア切り替えの左スワイブ
	private void AreaLeftSwipe()
	{
		// A left swipe on the stage row pages forward and a right swipe pages back.
		if (AreaPanelRight())
		{
			SoundManager.PlaySE("PUZZLE_SLIDE");
		}
	}
	// エリア切り替えの右スワイブ
	private void AreaRightSwipe()
	{
		if (AreaPanelLeft())
		{
			SoundManager.PlaySE("PUZZLE_SLIDE");
		}
	}




	//============================
	/*!	エリアパネル選択演出を開始
	*/
	private bool AreaPanelOpen()
	{
        if (!ControllerEnabled)
        {
			return false;
        }
		
		Close("AreaPanelOpen");
		return true;
	}










	// エリア選択時
	private void PressAreaPanel(EX2D_Button iButton)
	{
		// A stage is accepted only with a non-negative id and a panel whose CheckLock reports
		// false. The stage is then stored, the score view opens, chapter swipes are blocked, and
		// both states become SCORE_STAGE so dialogs return there. Otherwise only the cancel sound
		// plays.
		if ((0 <= iButton.id) && (!StagePanel[iButton.id].CheckLock()))
		{
			SelectStageIndex = iButton.id;
			

			SoundManager.PlaySE("DECIDE");

			Close("StageSelect");

			ChapterPanelTouchActive(false);
			m_PrevState = STATE.SCORE_STAGE;
			m_State = STATE.SCORE_STAGE;
		}
		else 
		{	
			SoundManager.PlaySE("CANCEL");
		}
	}

	// チャプター変更のステージ遷移コールバック
	private void StagePanelComplete()
	{
		// Callback of the front panel in the Default open; continues the chain with AreaOpen.
		Open("AreaOpen");
	}
	
	// ステータス画面遷移演出のステータス画面遷移コールバック
	private void StatusPanelComplete()
	{
		Open("StatusOpen");
	}
	// エリア選択のステータス画面遷移コールバック
	private void StageSelectOpen()
	{
		// Starts the checks only from NONE, GAME_WAIT or UI_OPEN_WAIT, or from SELECT_STAGE and
		// any later state except INVITE_BONUS. The fade, check and login bonus states in between
		// are left to finish.
		if (m_State < STATE.FADE_IN1 || (m_State > STATE.LOGIN_BONUS_03 && m_State != STATE.INVITE_BONUS)) m_State = STATE.CHECK_00;	// not again while the return's checks run
	}
	//============================
	/*!	エリア変更時のコールバック
	*/
	private void AreaOpenComplete()
	{
		// The last incoming panel has arrived, so the stage buttons become usable again and the
		// open is reported.
		AreaPanelActive(true);

		OnOpened();
	}
	//============================
	/*!	エリア変更時のアウトコールバック
	*/
	private void AreaCloseLeftComplete()
	{
		// Hides the panels of the page that just left.
		AreaPanelVisibleActive(false, PrevStageIndex);
	}
	//============================
	/*!	エリア変更時のアウトコールバック
	*/
	private void AreaCloseRightComplete()
	{
		AreaPanelVisibleActive(false, PrevStageIndex);
	}
	//============================
	/*!	エリア変更時のインコールバック
	*/
	private void AreaOpenRight(float delay)
	{
		// Brings the page starting at StageIndex in from the right off-screen slot, every panel
		// with the same delay. Only the panel in page slot 0 reports OnOpened to this object.
		for (int i=0; i<AreaVisiblePanelNum; i++)
		{
			int id = StageIndex + i;
			if ((id >= 0) && (StageMax > id) && (StagePanel[id] != null))
			{
				StagePanel[id].gameObject.SetActive(true);
				StagePanel[id].SetStatus(ChapterIndex, id);
				if (i == 0)
				{
					Common.UIOpen(StagePanel[id].gameObject, AreaPanelPos[AreaPanelPos.Length-1], AreaPanelPos[1+i], gameObject, true, 0.4f, delay, "OnOpened");
				}
				else
				{
					Common.UIOpen(StagePanel[id].gameObject, AreaPanelPos[AreaPanelPos.Length-1], AreaPanelPos[1+i], null, false, 0.4f, delay, "OnOpened");
				}
			}
		}
	}
	//============================
	/*!	エリア変更時のインコールバック
	*/
	private void AreaOpenLeft(float delay)
	{
		// Same as AreaOpenRight, but the panels enter from the left off-screen slot.
		for (int i=0; i<AreaVisiblePanelNum; i++)
		{
			int id = StageIndex + i;
			if ((id >= 0) && (StageMax > id) && (StagePanel[id] != null))
			{
				StagePanel[id].gameObject.SetActive(true);
				StagePanel[id].SetStatus(ChapterIndex, id);
				if (i == 0)
				{
					Common.UIOpen(StagePanel[id].gameObject, AreaPanelPos[0], AreaPanelPos[1+i], gameObject, true, 0.4f, delay, "OnOpened");
				}
				else
				{
					Common.UIOpen(StagePanel[id].gameObject, AreaPanelPos[0], AreaPanelPos[1+i], null, false, 0.4f, delay, "OnOpened");
				}
			}
		}
	}
	//============================
	/*!	エリアパネルの有効状態の更新
	*/
	private void AreaPanelVisibleActive(bool act, int offset)
	{
		// Sets the active state of AreaVisiblePanelNum panels starting at offset, skipping ids
		// outside the pool. Example: offset 3 with 3 per page touches panels 3, 4 and 5.
		int id = 0;
		for (int i=0; i<AreaVisiblePanelNum; i++)
		{
			id = offset + i;
			if ((0 <= id) && (StagePanel.Length > id) && (StagePanel[id] != null))
			{
				StagePanel[id].gameObject.SetActive(act);
			}
		}
	}
	//============================
	/*!	エリアパネルの有効状態の更新
	*/
	private void AreaPanelActive(bool act)
	{
		// Switches swipe control and the button of every pooled stage panel together, so neither
		// swiping nor pressing works during a page change.
		int id = 0;
		EX2D_Button	button = null;
		for (int i=0; i<StagePanel.Length; i++)
		{
			if (StagePanel[i] != null)
			{
				StagePanel[i].enabled = act;
				StagePanel[i].ControllerEnabled = act;
				button = StagePanel[i].GetComponent<EX2D_Button>();
				if (button != null)
				{
					button.enabled = act;
					button.ButtonEnable = act;
				}
			}
		}
	}
	//============================
	/*!	エリアパネルの有効状態の更新
	*/
	private void AreaPanelControlActive(bool act)
	{
		// Switches only the swipe control of each panel and leaves the buttons as they are.
		int id = 0;
		EX2D_Button	button = null;
		for (int i=0; i<StagePanel.Length; i++)
		{
			if (StagePanel[i] != null)
			{
				StagePanel[i].ControllerEnabled = act;
			}
		}
	}
	// エリアパネル変更りおコールバック(エリアクリアの時)
	private void StageChangeAreaClear2()
	{
		// Runs after the old chapter's page has left: hides it and brings the new chapter's first
		// page in from the right.
		AreaPanelVisibleActive(false, PrevStageIndex);
		Open("StageChangeAreaClear2");
	}
	// ステージスコアクローズ時
	private void StageScoreClose()
	{
		// The list is back in place after the score view, so chapter swipes are allowed again and
		// the open is reported.
		ChapterPanelTouchActive(true);

		OnOpened();
	}
	#endregion

	/*!	更新関数
		純粋な仮想関数
	*/
	protected override void OnUpdateMain()
	{
		// Outside release builds, ChapterHide follows the STAGE_ALL_UNLOCK debug flag every frame.
		// In release it keeps its initial true.
		if( !Property.release )
		{
			// デバッグメニューによるステージ選択の制御
			if(DebugMenu.GetFlag("STAGE_ALL_UNLOCK"))
			{
				ChapterHide = false;
			}
			else
			{
				ChapterHide = true;
			}
		}


		// One handler per state. States without a case wait for a callback to change m_State.
		switch(m_State)
		{
		case STATE.GAME_WAIT		:	ExecGameWait();			break;
		case STATE.UI_OPEN_WAIT		:	ExecUIOpenWait();		break;
		case STATE.FADE_IN1			:	ExecFadeIn1();			break;
		case STATE.FADE_IN2			:	ExecFadeIn2();			break;
		case STATE.CHECK_00			:	ExecCheck00();			break;
		case STATE.CHECK_01			:	ExecCheck01();			break;
		case STATE.LOGIN_BONUS_00	:	ExecLoginBonus00();		break;
		case STATE.LOGIN_BONUS_01	:	ExecLoginBonus01();		break;
		case STATE.LOGIN_BONUS_02	:	ExecLoginBonus02();		break;
		case STATE.LOGIN_BONUS_03	:	ExecLoginBonus03();		break;
		case STATE.SELECT_STAGE		:	ExecSelectStage();		break;
		case STATE.SCORE_STAGE		:	ExecScoreStage();		break;
			
		case STATE.USE_DRINK_00		:	ExecUseDrink00();		break;
			
		case STATE.NON_DRINK_00		:	ExecNonDrink00();		break;
			
		case STATE.REWARD_DRINK_00	:	ExecRewardDrink00();	break;
			
		case STATE.FADE_OUT			:	ExecFadeOut();			break;
		case STATE.INVITE_BONUS		:	ExecInviteBonus();		break;
		}
	}


	private void ExecUIOpenWait()
	{

	}

	//============================
	/*!	招待コードチェック
	*/
	private void ExecCheck00()
	{
		// Asks the native layer for an invite check. The next state reads the result from
		// invite_flag on a later frame.
		Native.RequestInviteCheck();
		m_State = STATE.CHECK_01;
	}
	//============================
	/*!	招待コードチェック
	*/
	private void ExecCheck01()
	{
		int id = 0;
		// Invite rewards come before login bonuses. Both paths return to CHECK_00, so the checks
		// repeat until nothing is pending.
		if ( SaveData.save_field.invite_flag )
		{
			m_PrevState	= STATE.CHECK_00;
			m_State		= STATE.INVITE_BONUS;
		}
		else
		{
			id = SaveData.save_field.login_count;
			// Outside release builds, a DAILY_BONUS debug value from 1 to 8 replaces the login
			// count.
			if ( !Property.release )
			{
				int day = DebugMenu.GetValue("DAILY_BONUS");
				if (( 8 >= day ) && ( 0 < day ))
				{
					id = day;
				}
			}
			// A bonus is due when the day is between 0 and BONUS_COUNT_LIMIT - 1 and its flag is
			// unset. Otherwise the menu finishes opening, chapter swipes are enabled and the state
			// settles in SELECT_STAGE.
			if ( ( LoginController.BONUS_COUNT_LIMIT > id ) && ( 0 <= id ) && ( !SaveData.save_field.login_bonus_flag[id] ))
			{
				m_State = STATE.LOGIN_BONUS_00;
			}
			else
			{
				OnOpened();
				ChapterPanelTouchActive(true);
				m_PrevState	= STATE.SELECT_STAGE;
				m_State		= STATE.SELECT_STAGE;
			}
		}
	}

	//============================
	/*!	ログインボーナス状態１
	*/
	private void ExecLoginBonus00()
	{
		int id = 0;
		// Derives the day index the same way ExecCheck01 does, so the flag set here is the one
		// that check reads, and the next pass sees this day as done.
		id = SaveData.save_field.login_count;
		
		if( !Property.release )
		{
			int day = DebugMenu.GetValue("DAILY_BONUS");
			if (( 8 >= day ) && ( 0 < day ))
			{
				id = day;
			}
		}
		// Days 0 and 1 also call UpdateLoginBonus(true) on the LoginController.
		if (id <= 1)
		{
			SaveData.save_field.login_bonus_flag[id] = true;
			
			EL_Singleton<LoginController>.GetInstance().UpdateLoginBonus(true);
		}
		else
		{
			SaveData.save_field.login_bonus_flag[id] = true;
		}
		
		// Drinks per day: day 2 gives 1, day 5 gives 2, day 7 gives 3, and any other day gives 0.
		DrinkCount = 0;
		if (id == 2)
		{
			DrinkCount = 1;
		}
		if (id == 5)
		{
			DrinkCount = 2;
		}
		if (id == 7)
		{
			DrinkCount = 3;
		}
		
		SaveData.AddDrink(DrinkCount);
		
		
		
		Popup_LoginBonus.SetText(id);
		
		
		EL_Singleton<GUIManager>.GetInstance().OpenPopup("Popup_LoginBonus", "Default");
		// The next state waits until the bonus popup is no longer open.
		m_State = STATE.LOGIN_BONUS_01;
	}
	//============================
	/*!	ログインボーナス状態１
	*/
	private void ExecLoginBonus01()
	{
		if (EL_Singleton<GUIManager>.GetInstance().IsDialog() == true)
		{
			return;
		}

		// The drink message follows only when drinks were given; otherwise the checks run again.
		if (DrinkCount > 0)
		{
			m_State = STATE.LOGIN_BONUS_02;
		}
		else
		{
			m_State = STATE.CHECK_00;
		}
	}
	//============================
	/*!	ログインボーナス状態１
	*/
	private void ExecLoginBonus02()
	{
		// The dialog text is built from two message parts with the drink count between them.
		GUIManager.ReqCmnDialog("Check", EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.LOGIN_BONUS_TITLE), EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.LOGIN_BONUS_MSG_00) + DrinkCount + EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.LOGIN_BONUS_MSG_01), EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.OK), "");
		m_State = STATE.LOGIN_BONUS_03;
	}
	//============================
	/*!	ログインボーナス状態１
	*/
	private void ExecLoginBonus03()
	{
		if (EL_Singleton<GUIManager>.GetInstance().IsDialog() == true)
		{
			return;
		}
		
		// After the drink dialog closes the checks repeat, which can lead to an invite reward or
		// to SELECT_STAGE.
		m_State = STATE.CHECK_00;
	}
	//============================
	// 招待ボーナス状態
	private void ExecInviteBonus()
	{
		// On the first frame with invite_flag set, it adds one stone per pending invite, clears
		// the counter and flag, writes the save and opens the reward popup. Example: 3 pending
		// invites add 3 stones. Later frames only wait for the dialog to close before returning to
		// CHECK_00.
		if ( SaveData.save_field.invite_flag )
		{
			int		inviteStone = SaveData.save_field.current_invite_count * 1;
			SaveData.save_field.current_invite_count = 0;

			SaveData.save_field.stone_num += inviteStone;
			SaveData.save_field.invite_flag = false;

			SaveData.Save();

			EL_Singleton<GUIManager>.GetInstance().OpenPopup("Popup_InviteRewardsDialog", "Default");
		}
		if ( EL_Singleton<GUIManager>.GetInstance().IsDialog() != true )
		{
			m_State = STATE.CHECK_00;
		}
	}
	//============================
	/*!	フェードアウト待ち
	*/
	private void ExecFadeOut()
	{
		// Waits for the fade-out started by ReqGameStart. It then closes this menu with Default,
		// saves the chosen chapter and stage, swaps the menu background for Menu_Game, and stays
		// in GAME_WAIT until GameCloseComplete sets FADE_IN1.
		if ( EL_Singleton<GUIManager>.GetInstance().IsFade(true) ) return;
		{			
			Close("Default");
			
			SaveData.save_field.chapter_no	= ChapterIndex;
			SaveData.save_field.stage_no	= SelectStageIndex;
			

			EL_Singleton<GUIManager>.GetInstance().Close("Menu_Common", "MenuBackGround");
			EL_Singleton<GUIManager>.GetInstance().Open("Menu_Game", "Default");
			m_State = STATE.GAME_WAIT;
		}
	}
	//============================
	/*!	終了
	*/
	private void ExecGameWait()
	{
		
	}
	//============================
	/*!	フェードイン待ち
	*/
	private void ExecFadeIn1()
	{
		// Once no fade is running, calls FadeIn(0f) and waits for it in FADE_IN2 before the checks
		// run again.
		if(EL_Singleton<GUIManager>.GetInstance().IsFade(true) == true)
		{
			return;
		}
		
		EL_Singleton<GUIManager>.GetInstance().FadeIn(0f);
		m_State = STATE.FADE_IN2;
	}
	//============================
	/*!	フェードイン待ち
	*/
	private void ExecFadeIn2()
	{
		if(EL_Singleton<GUIManager>.GetInstance().IsFade(true) == true)
		{
			return;
		}
		
		m_State = STATE.CHECK_00;
	}


	//============================
	/*!	ゲーム開始
	*/
	private void ExecGameStart()
	{
		
	}
	//============================
	/*!	ステージ選択
	*/
	private void ExecSelectStage()
	{
	}
	//============================
	/*!	ステージスコア
	*/
	private void ExecScoreStage()
	{
		// Refreshes the score view every frame. The Escape key leaves it while the controller is
		// enabled.
		UpdateMenuScore();
		
		if( Input.GetKeyUp( KeyCode.Escape ) )
		{
			if ( ControllerEnabled )
			{
				StageScoreCancel();
			}
		}
	}
	//============================
	/*!	ドリンク使用確認
	*/
	private void ExecUseDrink00()
	{
		// Waits for the dialog to close. A selection of 0 or less spends one drink for 5 command
		// points; any other choice changes nothing. Either way the state returns to m_PrevState.
		int result = 0;

		if (EL_Singleton<GUIManager>.GetInstance().IsDialog() == true)
		{
			return;
		}
		
		result = EL_Singleton<GUIManager>.GetInstance().GetDialogSelect();
		
		if (result <= 0)
		{
			SaveData.AddDrink(-1);
			
			SaveData.AddCommandPoint(5);

			SoundManager.PlaySE("HP_RECOVERY");
		}

		m_State = m_PrevState;
	}
		
	//============================
	/*!	ドリンク使用確認
	*/
	private void ExecNonDrink00()
	{
		// After the dialog closes, a selection of 0 or less switches to the shop through
		// GUIManager.ChangeClose. In every case the state returns to m_PrevState.
		int result = 0;

		if (EL_Singleton<GUIManager>.GetInstance().IsDialog() == true)
		{
			return;
		}
		
		result = EL_Singleton<GUIManager>.GetInstance().GetDialogSelect();
		
		if (result <= 0)
		{
			m_State = m_PrevState;
			GUIManager.ChangeClose(GUIManager.CHANGE_MENU_KIND.SHOP);
		}

		m_State = m_PrevState;
	}
	//============================
	/*!	ドリンク使用確認
	*/
	private void ExecRewardDrink00()
	{
		// After the dialog closes, marks the one-time reward as given and adds one drink.
		// ReqGameStart offers this dialog only while drinkrewardFlag is unset.
		if( EL_Singleton<GUIManager>.GetInstance().IsDialog() == true ) return;

		SaveData.save_field.drinkrewardFlag = true;
		SaveData.AddDrink(1);

		m_State	= m_PrevState;
	}




























	private void ArrowLeftLoop1()
	{
		// Loops the chapter and area left arrows between their Loop1 Default and Open positions.
		Common.UILoop(StageArrowLeft	, StageArrowLeftLoop1Pos.Default	, StageArrowLeftLoop1Pos.Open	, 0.4f, 0f/120);
		Common.UILoop(AreaArrowLeft		, AreaArrowLeftLoop1Pos.Default		, AreaArrowLeftLoop1Pos.Open		, 0.4f, 0f/120);
	}
	private void ArrowLeftLoop2()
	{
		// Plays the Loop2 motion once, and the chapter arrow's callback hands back to
		// ArrowLeftLoop1.
		Common.UIOpen(StageArrowLeft	, StageArrowLeftLoop2Pos	, gameObject,   true, 0.2f, 0f/120, "ArrowLeftLoop1"	);
		Common.UIOpen(AreaArrowLeft		, AreaArrowLeftLoop2Pos		, null,			false,0.2f, 0f/120, "OnOpened"		);
	}
	
	private void ArrowRightLoop1()
	{
		Common.UILoop(StageArrowRight	, StageArrowRightLoop1Pos.Default	, StageArrowRightLoop1Pos.Open	, 0.4f, 0f/120);
		Common.UILoop(AreaArrowRight	, AreaArrowRightLoop1Pos.Default	, AreaArrowRightLoop1Pos.Open	, 0.4f, 0f/120);
	}
	private void ArrowRightLoop2()
	{
		Common.UIOpen(StageArrowRight	, StageArrowRightLoop2Pos	, gameObject,   true, 0.2f, 0f/120, "ArrowRightLoop1"	);
		Common.UIOpen(AreaArrowRight	, AreaArrowRightLoop2Pos	, null,			false,0.2f, 0f/120, "OnOpened"			);
	}
	
	// チャプター数変更の取得
	private void UpdateChapterStage()
	{
		// GameData counts chapters from 1, so the stage count is looked up with ChapterIndex + 1.
		ChapterMax	= GameData.StageData.GetChapterNum();
		StageMax	= GameData.StageData.GetStageNum(ChapterIndex + 1);
	}
	
	// ステージ選択の背景画像関係の更新
	private void UpdateChapterPanel(int chapter, GameObject obj)
	{
		exSprite spr = null;
		// Unlocked chapters, and debug-unlocked ones outside release, draw at full color; locked
		// ones are darkened to 0.18 grey at full alpha.
		if (obj == null)
		{
			return;
		}

		spr = obj.GetComponent<exSprite>();

		if (SaveData.save_field.chapter_unlock[chapter] == true)
		{
			spr.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		}
		else
		{
			if( !Property.release )
			{
				if(DebugMenu.GetValue("STAGE_UNLOCK") > chapter)
				{
					spr.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
				}
				else
				{
					spr.color = new Color( 0.18f, 0.18f, 0.18f, 1.0f );
				}
			}
			else
			{
				spr.color = new Color( 0.18f, 0.18f, 0.18f, 1.0f );
			}
		}
	}
	
	//============================
	/*!	モデル更新
	*/
	private void UpdateModel()
	{
		// プレイヤーオブジェクトの破棄
		if (PlayerModel != null)
		{
			// The old model is destroyed first, so repeated opens leave only one player model.
			Destroy(PlayerModel.gameObject);
			PlayerModel = null;
		}
		
		// プレイヤーオブジェクトの作成
		PlayerModel = EL_Singleton<BattleController>.GetInstance().CreatePlayer();
		if (PlayerModel != null)
		{
			// Moved to the GUI layer, parented to the status panel, turned 180 degrees about y and
			// scaled by 130.
			Common.SetLayer(PlayerModel.gameObject, LayerMask.NameToLayer("GUI"), true);

			PlayerModel.transform.parent	= CharacterStatus.transform;
			PlayerModel.transform.position	= Vector3.zero;
			PlayerModel.transform.localPosition	= PlayerPos.Open;
			PlayerModel.transform.localRotation	= Quaternion.Euler(0f, 180f, 0f );
			PlayerModel.transform.localScale	= new Vector3(130f,130f,130f);
		}
	}

	//============================
	/*!	入力状態チェック
	
		@retval	true : タッチ開始入力可能	false : どの位置でも不可
	*/
	private bool CheckInputState()
	{
		switch( m_State )
		{
			// Button input is accepted only in the stage list and the score view.
			case STATE.SELECT_STAGE		: return true;

			case STATE.SCORE_STAGE		: return true;

			default						: break;
		}

		return false;
	}
	private void StageSelectCloseComplete()
	{
		Open("StageScore");
	}

    private void ReqGameStart()
    {
		// With command points left, it spends one, turns off input and the shared back button, and
		// starts the fade-out; ExecFadeOut continues once the fade ends.
		if (SaveData.GetCommandPoint() > 0)
		{
			ControllerEnabled = false;
			
			EL_Singleton<GUIManager>.GetInstance().SetCommonBackButton( null, string.Empty, false );
			
			SaveData.AddCommandPoint(-1);
			
			EL_Singleton<GUIManager>.GetInstance().FadeOut(0f);
			
			m_State	= STATE.FADE_OUT;
		}
		else
		{
			// Without command points, the first fallback is the one-time reward drink, then the
			// offer to use a held drink, and last the offer to buy. Each dialog is answered in its
			// own state.
			if (SaveData.save_field.drinkrewardFlag != true)
			{
				GUIManager.ReqCmnDialog(	"Check",
											EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.REWARD_DIA_TITLE),
											EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.REWARD_DIA_MSG),
											EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.OK),
											""
											);
				m_State = STATE.REWARD_DRINK_00;
			}
			else if (SaveData.GetDrink() > 0)
			{
				GUIManager.ReqCmnDialog(	"Select",
											EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.DIA_DRINK),
											EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.DIA_DRINK_MSG),
											EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.USE),
											EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.NON_USE)
											);
				m_State = STATE.USE_DRINK_00;
			}
			else
			{
				GUIManager.ReqCmnDialog(	"Select",
											EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.DIA_NON_DRINK),
											EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.DIA_NON_DRINK_MSG),
											EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.BUY),
											EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.NON_BUY)
											);
				m_State = STATE.NON_DRINK_00;
			}
		}
    }
	void ChapterPanelTouchActive(bool act)
	{
		// Enables or disables swiping on every chapter background, skipping empty entries.
		for(int i =0 ;i < ChapterPanel.Length;i++)
		{
			if( ChapterPanel[i] == null ) continue;
			ChapterPanel[i].ControllerEnabled = act;
		}
	}

	private void UpdateMenuScore()
	{
		int rank = 0;
		
		// Fills the score view for ChapterIndex and SelectStageIndex; the best time is shown only
		// once the stage has been cleared.
		UpdateStageName(ChapterIndex, SelectStageIndex);
		
		if (SaveData.save_field.stage_clear[ChapterIndex, SelectStageIndex])
		{
			TimeText.gameObject.SetActive(true);
		}
		else
		{
			TimeText.gameObject.SetActive(false);
		}

		ClearRankText.text = EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.RESULT_CLEAR_RANK);
		MaxComboText.text = EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.RESULT_MAX_COMBO) + ":";
		MaxComboCountText.text = "" + SaveData.GetStageHighCombo(ChapterIndex, SelectStageIndex);
		HighScoreText.text = EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.RESULT_HIGHT_SCORE) + ":";
		HighScoreCountText.text = "" + SaveData.GetStageHighScore(ChapterIndex, SelectStageIndex);

		RankingSendText.text = EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.BUTTONRANKING_REQ_TEXT);
		RankingPtText.text = EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.RESULT_PT);
		RankingCountText.text = "" + SaveData.GetRankingPoint();
		
		TimeText.text = SaveData.GetStageHighTime(ChapterIndex, SelectStageIndex) + EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.RESULT_SEC);
		
		// Stars come from the rank of the best time: -1 shows none, 0 shows all three, 1 shows
		// Star02 and Star01, 2 shows only Star01, and any higher rank shows none.
		rank = GameManager.GetRank(ChapterIndex, SelectStageIndex, SaveData.GetStageHighTime(ChapterIndex, SelectStageIndex));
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
	}
}
