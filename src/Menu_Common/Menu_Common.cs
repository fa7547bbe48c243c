/*
 * Drives the shared menu frame: a top board with the command point (CP) bar and counters, a title
 * bar that can slide in from either of two position sets, a slide-out menu with a dimming backing,
 * and a black overlay. Initialize lays out the ten CP bar segments under CPFrame, makes the
 * overlay transparent, and shows the segments covered by the saved points. PlayOpenAnimation and
 * PlayCloseAnimation branch on the animation name. They hand objects to Common.UIOpen, UIClose and
 * UIOpenColor, whose string arguments match completion methods here (BoardTopOpen, TitleBarClose,
 * MenuCloseComplete) or the base OnOpened. OnUpdateMain refreshes the counters and bar on every
 * update, and OnButtonPressed routes buttons by name, closing the slide-out menu before
 * GUIManager.ChangeClose moves to another menu.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// <see cref="Menu_Common"/>内に出てくるであろうコマンドのようなものをまとめたもの
/// </summary>
public class Menu_Common : EX2D_GUIController
{
	//--------- UI Class ---------//
    public GameObject BoardTop;
	/// <summary>
	/// TitleBar is one object, used by both the "TitleBar" and "TitleBar2" animations, each with
	/// its own position set.
	/// </summary>
	public GameObject TitleBar;
	public GameObject UIBackGround;
	public GameObject Menu;
	public GameObject MenuBack;
	/// <summary>
	/// Shown on the board only when the current GUI is "Menu_StageSelect", and it toggles the
	/// slide-out menu.
	/// </summary>
	public GameObject MenuButton;
	public GameObject BackButton;
	public GameObject CPFrame;
	/// <summary>
	/// Its alpha starts at zero in Initialize and fades to 0.5 in the "BlackObj" open animation.
	/// </summary>
	public GameObject BlackObj;
	public GameObject CompleteObj;		// 2014.05.02 ステージコンプリートの画像表示用

	public exSpriteFont HitPointText;		// CPテキスト 2014.02.19
	public exSpriteFont HitPointTimeText;	// CT(Command Time) 2014.02.19
	public exSpriteFont HitPointLimitText;
	
	public exSpriteFont StoneText;
	public exSpriteFont ShopText;
	public exSpriteFont ConfigText;
	public exSpriteFont HelpText;
	public exSpriteFont FriendText;
	public exSpriteFont BrinonoText;
	public exSpriteFont RankingText;

	//-------- Localize Class ------//
	[SerializeField]
    public UIPosition BoardTopPos;
	/// <summary>
	/// TitleBarPos and TitleBar2Pos hold the two sets of positions for the same TitleBar object.
	/// </summary>
	public UIPosition TitleBarPos;
	public UIPosition TitleBar2Pos;
	public UIPosition MenuBarPos;

	static Dictionary<string, int>	ResponWord;

	/// <summary>
	/// CPバーのUIを格納する配列
	/// </summary>
	private GameObject[]	CPList		= new GameObject[10];

	//-----------------------------------------------
	// 初期化
	//-----------------------------------------------
	/// <summary>
	/// 最初に呼ばれる
	/// </summary>
	public override void Initialize()
	{
		// Each segment steps BarWidth / 5 = 35.2 along x and is drawn 4 units narrower (31.2),
		// which leaves a gap between neighbours.
		float	BarWidth	= 176;					// CPバーの全体幅
		string	TextWork	= "";
		
		// This is the base local position for segment 0. Only x changes per segment; y and z stay
		// at 0 and -1.
		Vector3	vec			= new Vector3(-86.0f ,0f ,-1f);
		Vector3	vecWork		= new Vector3(-86.0f ,0f ,-1f);

		exSpriteBorder	bord;

		// オブジェクトに位置と幅を入力していく
		for( int i = 0;i < CPList.Length;i++ ) {
			// Children are found by name, so i = 0 looks for "CPBar00" and i = 9 looks for
			// "CPBar09".
			TextWork = "CPBar0" + i;
			CPList[i] = CPFrame.transform.FindChild( TextWork ).gameObject;
			// vecWork is reset from vec on each pass, so each x is computed from the base and
			// never accumulates.
			vecWork	 = vec;
			if( CPList[i] != null ) {
				// For example, i = 0 gives x = -86, i = 1 gives -86 + 35.2 = -50.8, and i = 4
				// gives 54.8.
				vecWork.x = vec.x + ( BarWidth / 5.0f) * i;
				bord = CPList[i].GetComponent<exSpriteBorder>();
				CPList[i].transform.localPosition = vecWork;
				if( bord != null ) {
					bord.width = BarWidth / 5.0f - 4.0f;
				}
				// Every segment starts hidden. The UpdateCommandPoint call below re-enables the
				// ones that current points cover.
				CPList[i].SetActive( false );
			}
		}

		// Alpha 0 gives the overlay a transparent starting colour, which the "BlackObj" open
		// animation later fades to half-transparent black.
		BlackObj.gameObject.renderer.material.color = new Color( 0f,0f,0f,0f );

		UpdateCommandPoint();
	}
	
	//-----------------------------------------------
	// 開ける前の時に呼ばれる
	//-----------------------------------------------
	/// <summary>
	/// Guiを開ける前の時に呼ばれる
	/// </summary>
	/// <param name="animationName">Animation name.</param>
	public override void Open(string animationName)
	{
		base.Open(animationName);
	}
	
	//-----------------------------------------------
	// 閉める前の時に呼ばれる
	//-----------------------------------------------
	/// <summary>
	/// Guiを閉める前の時に呼ばれる
	/// </summary>
	/// <param name="animationName">Animation name.</param>
	public override void Close(string animationName)
	{
		base.Close(animationName);
	}
	
	//-----------------------------------------------
	// 文言を設定する
	//-----------------------------------------------
	protected override void AssignLocalizedStrings() {
		// ボトムタブ
		ShopText.text		= EL_Singleton<GUIManager>.GetInstance().GetMessage( Message.Common_msg.MENU_SHOP );
		ConfigText.text		= EL_Singleton<GUIManager>.GetInstance().GetMessage( Message.Common_msg.MENU_OPTION );
		HelpText.text		= EL_Singleton<GUIManager>.GetInstance().GetMessage( Message.Common_msg.MENU_HELP );
		FriendText.text		= EL_Singleton<GUIManager>.GetInstance().GetMessage( Message.Common_msg.MENU_FRIEND );
		BrinonoText.text		= EL_Singleton<GUIManager>.GetInstance().GetMessage( Message.Common_msg.MENU_MORE_GAMES );
		RankingText.text	= EL_Singleton<GUIManager>.GetInstance().GetMessage( Message.Common_msg.MENU_RANKING );

		// トップタブ
		HitPointLimitText.text	= EL_Singleton<GUIManager>.GetInstance().GetMessage( Message.Common_msg.STATUS_TIME_LIMIT );	//	'time limit'

        // update
		UpdateStatus();
	}
	
	//-----------------------------------------------
	// 開けるアニメーションを呼ぶ
	//-----------------------------------------------
	/// <summary>
	/// Guiを開けるアニメーションを呼ぶ
	/// </summary>
	/// <param name="animationName">Animation name.</param>
	protected override void PlayOpenAnimation(string animationName)
	{
		// The base call runs first. The checks below are separate ifs on distinct names, so one
		// call runs at most one branch, and an unknown name only runs the base.
		base.PlayOpenAnimation(animationName);
		
		if( animationName.Equals( "Default" ) ) {
			// "Default" snaps the board and title bar back to their default positions and hides
			// them along with the menu backing. It reports opened at once, without any tween.
			BoardTop.transform.localPosition	= BoardTopPos.Default;
			TitleBar.transform.localPosition	= TitleBarPos.Default;
			BoardTop.SetActive(false);
			TitleBar.SetActive(false);
			MenuBack.SetActive(false);

			OnOpened();
		}
		//ボードの開けるアニメーションを呼ぶ場合
		if( animationName.Equals( "BoardTop" ) == true ) {
			// Whether the menu button shows depends on which GUI is current at the moment the
			// board opens, so opening order matters.
			if( EL_Singleton<GUIManager>.GetInstance().GetCurrent() == "Menu_StageSelect" ) {
				MenuButton.SetActive( true );
			}
			else {
				MenuButton.SetActive( false );
			}

			BoardTop.SetActive( true );
			Common.UIOpen( BoardTop, BoardTopPos, base.gameObject, true, 0.4f, 0.25f, "BoardTopOpen" );
		}
		//タイトルバーの開けるアニメーションを呼ぶ場合
		if( animationName.Equals( "TitleBar" ) == true ) {
			// The complete image is hidden first. It comes back only on stage select with the
			// saved completeFlag set, and on stage select the back button is hidden instead.
			CompleteObj.SetActive( false );
			if( EL_Singleton<GUIManager>.GetInstance().GetCurrent() == "Menu_StageSelect" ) {
				if( SaveData.save_field.completeFlag == true ) {
					CompleteObj.SetActive( true );
				}
				BackButton.SetActive( false );
			}
			else {
				BackButton.SetActive( true );
			}

			TitleBar.SetActive( true );
			Common.UIOpen( TitleBar, TitleBarPos, base.gameObject, true, 0.4f, 0.5f, "TitleBarOpen" );
		}
		//タイトルバーの反対から現れる用の開けるアニメーションを呼ぶ場合
		if( animationName.Equals( "TitleBar2" ) == true ) {
			// This branch is the same as "TitleBar" except that it uses TitleBar2Pos and names
			// TitleBar2Open as its completion.
			CompleteObj.SetActive( false );
			if( EL_Singleton<GUIManager>.GetInstance().GetCurrent() == "Menu_StageSelect" ) {
				if( SaveData.save_field.completeFlag == true ) {
					CompleteObj.SetActive( true );
				}
				BackButton.SetActive( false );
			}
			else {
				BackButton.SetActive( true );
			}

			TitleBar.SetActive( true );
			Common.UIOpen( TitleBar, TitleBar2Pos, base.gameObject, true, 0.4f, 0.5f, "TitleBar2Open" );
		}
		//暗幕の開けるアニメーションを呼ぶ場合
		if( animationName.Equals( "BlackObj" ) == true ) {
			Color	color = new Color( 0.0f,0.0f,0.0f,0.5f );
			// The overlay fades to half-transparent black, and "OnOpened" is named for when it
			// finishes.
			Common.UIOpenColor( BlackObj.gameObject, color, null, false, 0.25f, 0.25f, "OnOpened" );
		}
		//Menuの背景の開けるアニメーションを呼ぶ場合
		if( animationName.Equals( "MenuBackGround" ) == true ) {
			// The background appears at once, with no tween and no OnOpened call.
			UIBackGround.SetActive( true );
		}
	}
	
	//-----------------------------------------------
	// Guiを開ける
	//-----------------------------------------------
	/// <summary>
	/// Guiを開ける
	/// </summary>
	public override void OnOpened()
	{
		base.OnOpened();
	}
	
	//-----------------------------------------------
	// 閉めるアニメーションを呼ぶ
	//-----------------------------------------------
	/// <summary>
	/// Guiを閉めるアニメーションを呼ぶ
	/// </summary>
	/// <param name="animationName">Animation name.</param>
	protected override void PlayCloseAnimation(string animationName)
	{
		base.PlayCloseAnimation(animationName);
		
		// "Default" hides the background and calls the close completion methods directly, so the
		// board and title bar vanish without animating.
		if( animationName.Equals( "Default" ) ) {
			UIBackGround.SetActive(false);
			BoardTopClose();
			TitleBarClose();
			TitleBar2Close();
		}
		//ボードの閉めるアニメーションを呼ぶ場合
		if( animationName.Equals( "BoardTop" ) == true ) {
			// The string "BoardTopClose" matches the method below that deactivates BoardTop once
			// the slide-out ends.
			Common.UIClose( BoardTop, BoardTopPos, base.gameObject, true, 0.4f, 0, "BoardTopClose" );
		}
		//タイトルバーの閉めるアニメーションを呼ぶ場合
		if( animationName.Equals( "TitleBar" ) == true ) {
			Common.UIClose( TitleBar, TitleBarPos, base.gameObject, true, 0.4f, 0, "TitleBarClose" );
		}
		//タイトルバーの反対から現れるアニメーションを呼ぶ場合
		if( animationName.Equals( "TitleBar2" ) == true ) {
			Common.UIClose( TitleBar, TitleBar2Pos, base.gameObject, true, 0.4f, 0, "TitleBar2Close" );
		}
		//Menuの背景の閉めるアニメーションを呼ぶ場合
		if( animationName.Equals( "MenuBackGround" ) == true ) {
			// The background is hidden at once, with no tween.
			UIBackGround.SetActive( false );
		}
	}
	
	//-----------------------------------------------
	// Guiを閉める
	//-----------------------------------------------
	/// <summary>
	/// Guiを閉める
	/// </summary>
	public override void OnClosed()
	{
		base.OnClosed();
	}
	
	//-----------------------------------------------
	// ボタンが押されたときに呼ばれる
	//-----------------------------------------------
	/// <summary>
	/// ボタンが押されたときに呼ばれる
	/// </summary>
	/// <param name="iButton">I button.</param>
	public override void OnButtonPressed(EX2D_Button iButton)
	{
		// While GameManager.CheckForce is true, every press is ignored.
		if(GameManager.CheckForce()) return;
		// 現在のメニューが使用可能状態ではないならば
		{
			// Presses are dropped while the current GUI's controller exists but is disabled. If no
			// controller is found for the current name, the press still goes through.
			string					_CurrentUIName		= EL_Singleton<GUIManager>.GetInstance().GetCurrent();
			EX2D_GUIController		_MenuController		= EL_Singleton<GUIManager>.GetInstance().GetMenu(_CurrentUIName);
			if( _MenuController != null ){
				if( !_MenuController.ControllerEnabled ){
					return ;
				}
			}
		}
		switch(iButton.name)
		{
		case "ButtonBack":
			// Back only closes the slide-out menu. While MenuBack is inactive it does nothing.
			if(MenuBack.activeSelf == true) {
				MenuClose();
			}
			break;
		case "MenuButton":
			// MenuBack's active state is what marks the menu as open. It goes false only in
			// MenuCloseComplete, so during a close tween a second press calls MenuClose again.
			if(MenuBack.activeSelf == false) {
				MenuOpen();
			}
			else {
				MenuClose();
			}
			break;
		case "Config":
			// Each of these cases closes the slide-out menu first and then asks GUIManager to
			// switch to the matching menu kind.
			MenuClose();
			GUIManager.ChangeClose(GUIManager.CHANGE_MENU_KIND.OPTION);
			break;
		case "Friend":
			MenuClose();
			GUIManager.ChangeClose(GUIManager.CHANGE_MENU_KIND.FRIEND);
			break;
		case "Help":
			MenuClose();
			GUIManager.ChangeClose(GUIManager.CHANGE_MENU_KIND.HELP);
			break;
		case "Brinono":
			// This case calls Native.goDeveloperSite and leaves the slide-out menu and the current
			// GUI as they are.
			Native.goDeveloperSite();
			break;
		case "Shop":
			MenuClose();
			GUIManager.ChangeClose(GUIManager.CHANGE_MENU_KIND.SHOP);
			break;
		case "Ranking":
			MenuClose();
			GUIManager.ChangeClose(GUIManager.CHANGE_MENU_KIND.RANKING);
			break;
		case "RevivalItem":
			break;

		default:
			break;
		}
	}
	
	//-----------------------------------------------
	// 開けたときに呼ぶ
	//-----------------------------------------------
	/// <summary>
	/// 開けたときに呼ぶ
	/// </summary>
	private void BoardTopOpen()
	{
		// This method runs only through the "BoardTopOpen" name passed to Common.UIOpen, since
		// nothing in this class calls it directly.
		OnOpened();
	}
	
	//-----------------------------------------------
	// 開けたときに呼ぶ
	//-----------------------------------------------
	/// <summary>
	/// 開けたときに呼ぶ
	/// </summary>
	private void TitleBarOpen()
	{
		OnOpened();
	}
	
	//-----------------------------------------------
	/// <summary>
	/// 開けたときに呼ぶ
	/// </summary>
	private void TitleBar2Open()
	{
		OnOpened();
	}
	
	//-----------------------------------------------
	// 閉めるときに呼ぶ
	//-----------------------------------------------
	/// <summary>
	/// 閉めるときに呼ぶ
	/// </summary>
	private void BoardTopClose()
	{
		// It is called directly by the "Default" close and is also named as the board's close
		// completion.
		BoardTop.SetActive(false);
	}
	
	//-----------------------------------------------
	// 閉めるときに呼ぶ
	//-----------------------------------------------
	/// <summary>
	/// 閉めるときに呼ぶ
	/// </summary>
	private void TitleBarClose()
	{
		TitleBar.SetActive(false);
	}
	
	//-----------------------------------------------
	// 閉めるときに呼ぶ
	//-----------------------------------------------
	/// <summary>
	/// 閉めるときに呼ぶ
	/// </summary>
	private void TitleBar2Close()
	{
		// It hides the same TitleBar object as TitleBarClose, because "TitleBar2" only changes the
		// positions.
		TitleBar.SetActive(false);
	}
	
	//-----------------------------------------------
	// 開けたときに呼ぶ
	//-----------------------------------------------
	/// <summary>
	/// 開けたときに呼ぶ
	/// </summary>
	private void MenuOpenComplete()
	{
	}
	
	//-----------------------------------------------
	// 閉めるときに呼ぶ
	//-----------------------------------------------
	/// <summary>
	/// 閉めるときに呼ぶ
	/// </summary>
	private void MenuCloseComplete()
	{
		// Until this runs, MenuBack.activeSelf stays true, so the button cases still treat the
		// menu as open.
		MenuBack.SetActive( false );
	}

	/// <summary>
	/// ミリ秒の時間を「分:秒」の文字列に変換して返す
	/// ex) 61000 ⇒ 01:01
	/// </summary>
	/// <returns>The time text.</returns>
	/// <param name="count">CT</param>
	private string GetTimeText( int count )
	{
		// Time beyond an hour is dropped: 3725000 ms gives second = 3725 % 60 = 5 and minute = 62
		// % 60 = 2, so "02:05".
		int		second		= (count / 1000) % 60;
		int		minute		= (count / 60000) % 60;

		// The D2 format pads each part to at least two digits, for example minute 2 becomes "02".
		string	time		= string.Format( "{0:D2}",minute ) + ":" + string.Format( "{0:D2}",second );
		return time;
	}

	//-----------------------------------------------
	// CP ボードをアップデートする
	//-----------------------------------------------
	/// <summary>
	/// CP ボードをアップデートする
	/// </summary>
	protected override void OnUpdateMain()
	{
		// This runs on every update, so the counters and the bar follow the saved values without
		// any explicit refresh call.
		UpdateStatus();
		UpdateCommandPoint();
	}

	/// <summary>
	/// CP、CTの表示を更新
	/// </summary>
	private void UpdateStatus()
	{
		// The text reads the localized label, a space, then current/max, so 3 of 5 points gives
		// the label followed by " 3/5".
		HitPointText.text	= EL_Singleton<GUIManager>.GetInstance().GetMessage( Message.Common_msg.STATUS_CP ) + " " + SaveData.GetCommandPoint() + "/" + SaveData.CommandPointMax;	//ＣＰ
		// The time span is cast to int milliseconds, dropping any fraction, before it is turned
		// into "mm:ss".
		HitPointTimeText.text	= GetTimeText((int)EL_Singleton<GameManager>.GetInstance().GetHitPointTimeSpan()); 
		// Unlike the CP line, no space is added between the label and the count.
		StoneText.text		= EL_Singleton<GUIManager>.GetInstance().GetMessage( Message.Common_msg.STATUS_COUNT) + SaveData.GetDrink();
	}
	
	//-----------------------------------------------
	// Menuを開けるアニメーションを呼ぶ
	//-----------------------------------------------
	/// <summary>
	/// Menuを開けるアニメーションを呼ぶ
	/// </summary>
	private void MenuOpen() {
		Color	color = new Color( 0.0f,0.0f,0.0f,0.5f );
		// Menu を開けるとき メニューを開けるアニメーション
		MenuBack.SetActive( true );
		Common.UIOpen( Menu, MenuBarPos, base.gameObject, true, 0.4f, 0.0f, "OnOpened" );
		// 暗幕を開けるアニメーション
		Common.UIOpenColor( MenuBack, color, null, false, 0.4f, 0.0f, "OnOpened" );
	}
	
	//-----------------------------------------------
	// Menuを閉めるアニメーションを呼ぶ
	//-----------------------------------------------
	/// <summary>
	/// Menuを閉めるアニメーションを呼ぶ
	/// </summary>
	private void MenuClose() {
		// Alpha 0 fades the backing to transparent. MenuBack itself is only deactivated when the
		// menu tween reaches MenuCloseComplete.
		Color	color = new Color( 0.0f,0.0f,0.0f,0.0f );
		// Menu を閉めるとき メニューを閉めるアニメーション
		Common.UIClose( Menu, MenuBarPos, base.gameObject, true, 0.4f, 0.0f, "MenuCloseComplete" );
		// 暗幕を透明にするアニメーション
		Common.UIOpenColor( MenuBack, color, null, false, 0.4f, 0.0f, "OnOpened" );
	}
	
	//-----------------------------------------------
	// CP バーのみアップデートする
	//-----------------------------------------------
	/// <summary>
	/// CPバーを更新する
	/// </summary>
	private void UpdateCommandPoint() {

		// The bar reads save_field.command_point directly. With 3 points, segments 0 to 2 show.
		// With 0 or fewer, none show, and with more than ten, all ten show.
		for( int i = 0;i < CPList.Length;i++ ) {
			// 格納しているオブジェクトに誤りが無いか
			if( CPList[i] != null ) {
				// CPの文と現在のCP量を比較し、オブジェクトを有効化するor無効化する処理
				if( i < SaveData.save_field.command_point ) {
					CPList[i].SetActive( true );
				}
				else {
					CPList[i].SetActive( false );
				}
			}
		}
	}
} // end of class Menu_Common
