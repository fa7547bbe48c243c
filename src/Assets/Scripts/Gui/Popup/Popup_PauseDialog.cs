/*
 * Shows the pause popup. Open with "Default" positions the popup and fills the check layout with
 * pause texts from GUIManager's message table, plus a "num / max" battle count stored earlier by
 * SetText. "Select" shows a yes/no layout with texts the caller placed in GUIManager. Each
 * recognised open hides all three layouts first and resets GUIManager's dialog selection to -1.
 * The OK, Yes and No handlers write 0 or 1 and then close with "Default", which scales the frame
 * out from whichever layout is active.
 */
using UnityEngine;


public class Popup_PauseDialog : EX2D_GUIController
{
	public exSprite BackGround;
	public GameObject PopupFrame;		// アニメーション用

	public GameObject CheckDialog;
	public GameObject MessageDialog;
	public GameObject SelectDialog;

	public EX2D_Button ButtonOK;
	public EX2D_Button ButtonYes;
	public EX2D_Button ButtonNo;

	public exSpriteFont HeaderTextCheck;
	public exSpriteFont MessageTextCheck;
	public exSpriteFont BattleCountTextCheck;

	public exSpriteFont HeaderTextMessage;
	public exSpriteFont MessageTextMessage;

	public exSpriteFont HeaderTextSelect;
	public exSpriteFont MessageTextSelect;

	public exSpriteFont ButtonOkTextCheck;
	public exSpriteFont ButtonOkTextSelect;
	public exSpriteFont ButtonNoTextSelect;

	public UIPosition FramePos;
	public UIPosition FrameScale;

	public Vector3 FrameDefaultPos;

	/// <summary>
	/// Set through SetText and read only when opening with "Default", so they must be set before
	/// that open to show current numbers.
	/// </summary>
	public int BattleNum;
	public int BattleMax;

	#region EL_Popup staff
	//===============================================
	public override void Open(string animationName)
	{
		PauseGame(true);

		
		base.Open(animationName);
	}
	
	public override void Close(string animationName)
	{
		
		base.Close(animationName);
	}
	
	protected override void AssignLocalizedStrings()
	{


	}
	
	protected override void PlayOpenAnimation(string animationName)
	{
		base.PlayOpenAnimation(animationName);

		CheckDialog.SetActive(false);		
		MessageDialog.SetActive(false);
		SelectDialog.SetActive(false);
		
		//デフォルトパラメータ取得
		if(animationName.Equals("Default"))
		{
			Vector3 pos = new Vector3(0,-90,0);
			// The popup is placed 90 units below the origin plus the ads compensation offset,
			// while the frame inside is reset to zero.
			this.transform.localPosition = pos + GUIManager.GetAdsCompensation();


			// 背景をフェードさせる
			Color fromColor = new Color(1.0f,1.0f,1.0f,0.5f);
			Common.UIOpenColor(BackGround.gameObject, fromColor, null, false, 0.3f,0.0f,"OnOpened");

			GUIManager.GetInstance().SetDialogSelect(-1);
			
			CheckDialog.SetActive(true);
			PopupFrame.transform.localPosition = Vector3.zero;
			
			// フレームのオープンアニメーション
			Common.UIOpenScale(PopupFrame, FramePos, gameObject, true, 0.3f,0.0f, "OnOpened");


			//ヘッダー
			this.HeaderTextCheck.text = GUIManager.GetInstance().GetMessage(Message.Common_msg.PAUSE_NOW);
			
			//メッセージ
			this.MessageTextCheck.text = GUIManager.GetInstance().GetMessage(Message.Common_msg.PAUSE_BATTLE);
			
			//ボタンラベル
			this.ButtonOkTextCheck.text = GUIManager.GetInstance().GetMessage(Message.Common_msg.PAUSE_BACK);

			//残りバトル数
			this.BattleCountTextCheck.text = "" + BattleNum + " / " + BattleMax;

		}

		
		//Open SelectDialog into popup frame.　セレクトダイアログ
		if(animationName.Equals("Select"))
		{
			// 背景をフェードさせる
			Color fromColor = new Color(1.0f,1.0f,1.0f,0.5f);
			// The Select branch does not move the popup itself, so it keeps whatever position an
			// earlier "Default" open or the scene gave it.
			Common.UIOpenColor(BackGround.gameObject, fromColor, null, false, 0.3f,0.0f,"OnOpened");

			GUIManager.GetInstance().SetDialogSelect(-1);



			SelectDialog.SetActive(true);
			PopupFrame.transform.localPosition = Vector3.zero;
			
			// フレームのオープンアニメーション
			Common.UIOpenScale(PopupFrame, FramePos, gameObject, true, 0.3f,0.0f, "OnOpened");

			//ヘッダー
			this.HeaderTextSelect.text = GUIManager.GetInstance().DialogHeaderTextSelect;
			
			//メッセージ
			this.MessageTextSelect.text = GUIManager.GetInstance().DialogMessageTextSelect;
			
			//ボタンラベル
			this.ButtonOkTextSelect.text = GUIManager.GetInstance().DialogButtonOkTextSelect;
			this.ButtonNoTextSelect.text = GUIManager.GetInstance().DialogButtonNoTextSelect;
		}
	}
	
	public override void OnOpened()
	{
		base.OnOpened();
	}
	
	protected override void PlayCloseAnimation(string animationName)
	{
		base.PlayCloseAnimation(animationName);
		
		//デフォルトパラメータ取得
		if(animationName.Equals("Default"))
		{
			// Only the layout turned on by the last open is active, so at most one close tween
			// starts; with none active, nothing is requested here.
			if(CheckDialog.activeSelf)
			{
				// オープンと逆再生
				PopupFrame.transform.localPosition = Vector3.zero;
				Common.UICloseScale(PopupFrame, FramePos, gameObject, true, 0.25f,0.0f,"OnClosed");
			}
			if(MessageDialog.activeSelf)
			{
				PopupFrame.transform.localPosition = Vector3.zero;
				Common.UICloseScale(PopupFrame, FramePos, gameObject, true, 0.25f,0.0f,"OnClosed");
			}
			if(SelectDialog.activeSelf)
			{
				PopupFrame.transform.localPosition = Vector3.zero;
				Common.UICloseScale(PopupFrame, FramePos, gameObject, true, 0.25f,0.0f,"OnClosed");
			}
		}
		
		
		if(animationName.Equals("Check"))
		{
			
		}
		
		if(animationName.Equals("Message"))
		{
			
		}
		
		if(animationName.Equals("Select"))
		{
			
		}
		
	}
	
	public override void OnClosed()
	{
		base.OnClosed();
	}
	
	
	public override void OnButtonPressed(EX2D_Button iButton)
	{
		switch(iButton.name)
		{
			
			// The back button always closes, even while the select layout is showing, so the
			// selection stays -1 in that case.
			case "ButtonBack":

				ApplyBackButton();

				break;
		}
	}
	//===============================================
	#endregion
	
	
	#region Popup dicision staff
	
	private void OpenComplete()
	{
		OnOpened();
	}
	
	//ポーズ（ゲーム停止・再開）
	private void PauseGame(bool flag)
	{

	}
	
	//okボタン押下
	private void ApplyBackButton()
	{


		// "Default" is the only close name that plays the frame's close tween.
		Close("Default");

	}
	
	//ポップアップ OK
	private void CheckButtonOk()
	{
		
		GUIManager.GetInstance().SetDialogSelect(0);
		this.ApplyBackButton();
	}
	
	//ポップアップ Yes
	private void SelectButtonYes()
	{
		
		GUIManager.GetInstance().SetDialogSelect(0);
		this.ApplyBackButton();
	}
	
	//ポップアップ No
	private void SelectButtonNo()
	{
		
		// No is the only handler that stores 1; OK and Yes store 0.
		GUIManager.GetInstance().SetDialogSelect(1);
		this.ApplyBackButton();
	}

	#endregion

	/// <summary>
	/// Returns silently if no popup is registered under this name or it lacks this component.
	/// Otherwise it only stores the two counts for the next "Default" open.
	/// </summary>
	public static void SetText(int num, int max)
	{
		EX2D_GUIController popup = null;
		Popup_PauseDialog popupPauseDialog = null;
		
		popup = GUIManager.GetInstance().GetPopup("Popup_PauseDialog");
		if (popup == null) {
			return;
		}
		
		popupPauseDialog = popup.GetComponent<Popup_PauseDialog>();
		if (popupPauseDialog == null) {
			return;
		}

		popupPauseDialog.BattleNum = num;
		popupPauseDialog.BattleMax = max;
	}
}
