/*
 * Runs the friend invite screen, which shows the remaining invite count and offers invite and
 * ID-entry buttons. Its "Default" open fades the BGM, opens the common title bar with its
 * "TitleBar2" variant, registers ApplyBackButton as the common back-button handler, and slides the
 * background in, with BackGroundComplete then calling OnOpened. Back goes through ApplyBackButton,
 * which clears the handler and closes with "ChangeClose". That closes the title bar and slides the
 * background out, and ChangeCloseComplete then sets the next menu kind to stage select, calls
 * OnClosed and asks GUIManager to open the next menu.
 */
using System.Collections.Generic;
using UnityEngine;

//-----------------------------------------------
// フレンドリストメニュー
//-----------------------------------------------
public class Menu_Friend : EX2D_GUIController
{
	//------------- UI Objects ------------//
	public	GameObject				BackGround;
	//----------- Log Title Class -------------//
	public	UIPosition				BackGroundPos;
	//----------- exSpriteFont Class -------------//
	[SerializeField]
	private exSpriteFont			m_FriendCountText	= null;

	static Dictionary<string, int>	ResponWord;


	//-----------------------------------------------
	// 初期化
	//-----------------------------------------------
	/// <summary>
	/// 最初に呼ばれる
	/// </summary>
	public override void Initialize()
	{
		// The text is looked up by child path. If the path is missing, the serialized
		// m_FriendCountText is kept as it is.
		Transform _Transform = this.transform.FindChild( "Background/TextRemainNumber" );
		if( _Transform != null ){
        	m_FriendCountText = _Transform.gameObject.GetComponent<exSpriteFont>();
			if( m_FriendCountText != null ){
				// The text is the count followed directly by a localized suffix, so a count of 3
				// shows "3" and then that message.
				m_FriendCountText.text = GameManager.GetLastInviteCount().ToString() + EL_Singleton<GUIManager>.GetInstance().GetMessage( Message.Common_msg.FRIEND_INVITE_TEXT_3_2 );
			}
        }
	}
	//-----------------------------------------------
	// 招待数の表示を更新する
	//-----------------------------------------------
	/// <summary>
	/// 招待数の表示を更新する
	/// </summary>
	protected override void OnUpdateMain()
	{
		if( m_FriendCountText != null ){
			// The text is rebuilt with the same format on every update, so a changed invite count
			// shows up without reopening the screen.
			m_FriendCountText.text = GameManager.GetLastInviteCount().ToString() + EL_Singleton<GUIManager>.GetInstance().GetMessage( Message.Common_msg.FRIEND_INVITE_TEXT_3_2 );
		}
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
	//文言を設定する関数
	protected override void AssignLocalizedStrings() {
		// The title is written into the shared common title bar rather than into an object of this
		// menu.
		EL_Singleton<GUIManager>.GetInstance().SetCommonTitleBarText( EL_Singleton<GUIManager>.GetInstance().GetMessage( Message.Common_msg.TITLE_FRIEND ) );
	}

	
	//-----------------------------------------------
	// 開けるアニメーションを呼ぶ
	//-----------------------------------------------
	//開けるアニメーションを呼ぶ
	protected override void PlayOpenAnimation(string animationName)
	{
		base.PlayOpenAnimation(animationName);
		
		//デフォルトの場合に背景を開ける
		if( animationName.Equals( "Default" ) ) {
            SoundManager.FadeBGM( "UI_BGM_2", 1.0f );
			// "TitleBar2" selects the Menu_Common branch that slides the title bar using
			// TitleBar2Pos.
			EL_Singleton<GUIManager>.GetInstance().Open("Menu_Common", "TitleBar2");
			// The common back button is pointed at this object's ApplyBackButton by name, and that
			// link lasts until ApplyBackButton clears it.
			EL_Singleton<GUIManager>.GetInstance().SetCommonBackButton( this.gameObject, "ApplyBackButton", true );
			// "BackGroundComplete" names the method below, which calls OnOpened once the
			// background finishes sliding in.
			Common.UIOpen( BackGround, BackGroundPos, this.gameObject, true, 0.4f, 0.75f, "BackGroundComplete" );
		}
	}
	
	//背景のアニメーションが完了したときに呼び出される関数
	private void BackGroundComplete()
	{
		OnOpened();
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
		
		//メニュー切り替えで閉める場合
		if( animationName.Equals( "ChangeClose" ) ) {
			// Only "ChangeClose" has extra work here. It closes the title bar with the same
			// "TitleBar2" variant it was opened with, then slides the background out toward
			// ChangeCloseComplete.
			EL_Singleton<GUIManager>.GetInstance().Close("Menu_Common", "TitleBar2");
			Common.UIClose( BackGround, BackGroundPos, this.gameObject, true, 0.4f, 0.25f, "ChangeCloseComplete" );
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
	//ボタンが押されたときに呼ばれる
	public override void OnButtonPressed( EX2D_Button iButton )
	{
		if(GameManager.CheckForce()) return ;
		// Buttons are matched by the name of their GameObject.
		switch( iButton.gameObject.name ) {
		case "ButtonBack":
			ApplyBackButton();
			break;

		case "ButtonInvite":
			Native.RequestInviteCreate();
			break;

		case "ButtonID":
			// The native ID input only opens while invite_id_inputed is false. Once the saved flag
			// is set, a "Check" dialog with an OK label appears instead.
			if( SaveData.save_field.invite_id_inputed == false ){
				Native.ShowInviteInput();
			}
			else{
				// IDを入力済みだから入力不可
				string	_strMessage		= EL_Singleton<GUIManager>.GetInstance().GetMessage( Message.Common_msg.CANT_INVITE );
				string	_strMessage02	= EL_Singleton<GUIManager>.GetInstance().GetMessage( Message.Common_msg.OK );
				
				GUIManager.ReqCmnDialog( "Check", string.Empty, _strMessage, _strMessage02, string.Empty );
			}
			break;
		default:
			break;
		}
	}

	// 自身のメニューを戻る
	private void ApplyBackButton()
	{
		// The force check is repeated here because this method can also be reached through the
		// common back button, not only through OnButtonPressed.
		if(GameManager.CheckForce()) return ;
		SoundManager.PlaySE( "DECIDE" );
		
		//戻るボタンを解除
		EL_Singleton<GUIManager>.GetInstance().SetCommonBackButton( null, string.Empty, false );
		// "ChangeClose" matches the branch in PlayCloseAnimation that ends in ChangeCloseComplete.
		Close("ChangeClose");
	}
	
	//-----------------------------------------------
	// 閉めたときに呼ぶ
	//-----------------------------------------------
	/// <summary>
	/// 閉めたときに呼ぶ
	/// </summary>
	void ChangeCloseComplete()
	{
		// 変更できるGUIを現状のGUIステージセレクトに変更する
		EL_Singleton<GUIManager>.GetInstance().SetChangeMenuKind( GUIManager.CHANGE_MENU_KIND.STAGE_SELECT );
		// The next menu kind is set before OnClosed and ChangeOpen, so ChangeOpen finds stage
		// select already chosen.
		OnClosed();
		GUIManager.ChangeOpen();
	}
} // end of class Menu_Friend
