/*
 * Shows one of three dialog layouts (check, message or select) inside a shared frame that scales
 * in, and picks the layout, the frame position and whether the dimmed background stays visible
 * from the animation name. Header, message and button labels are copied from the GUIManager
 * singleton, so the caller must fill those texts before opening. For each layout name it
 * recognises, the open resets the singleton's dialog selection to -1. The OK, Yes and No handlers
 * write 0 or 1 there and then close with "Default", which plays the reverse scale on whichever
 * layout is active.
 */
using UnityEngine;


public class Popup_CommonDialog : EX2D_GUIController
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
	public exSpriteFont TipsTextCheck;

	public exSpriteFont HeaderTextMessage;
	public exSpriteFont MessageTextMessage;

	public exSpriteFont HeaderTextSelect;
	public exSpriteFont MessageTextSelect;

	public exSpriteFont ButtonOkTextCheck;
	public exSpriteFont ButtonOkTextSelect;
	public exSpriteFont ButtonNoTextSelect;

	public UIPosition FramePos;
	public UIPosition FrameScale;

	public GameObject Tips00;
	public GameObject Tips01;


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
	
	/// <summary>
	/// Each name test below is a separate if, not else-if, so one name can match a layout branch
	/// and also the final Up/Down test. For example, "Check_Up" first puts the frame at the origin
	/// and then moves it to y 140.
	/// </summary>
	protected override void PlayOpenAnimation(string animationName)
	{
		base.PlayOpenAnimation(animationName);

		// Everything is hidden first, so only the layout chosen below is visible even if an
		// earlier open left another one on. A name that matches no branch leaves the whole dialog
		// hidden.
		CheckDialog.SetActive(false);		
		MessageDialog.SetActive(false);
		SelectDialog.SetActive(false);

		Tips00.SetActive(false);
		Tips01.SetActive(false);
		TipsTextCheck.gameObject.SetActive(false);
 
		//デフォルトパラメータ取得
		if(animationName.Equals("Default")) {}

		//Open CheckDialog into popup frame.　チェックダイアログ
		if(animationName.Equals("Check")|| animationName.Equals("Check_Up") || animationName.Equals("Check_Down"))
		{
			// 背景をフェードさせる
			Color fromColor = new Color(1.0f,1.0f,1.0f,0.5f);
			Common.UIOpenColor(BackGround.gameObject, fromColor, null, false, 0.3f,0.0f,"OnOpened");

			// -1 differs from the 0 and 1 written by the button handlers, so a caller reading the
			// selection can tell that no button has been pressed yet.
			GUIManager.GetInstance().SetDialogSelect(-1);
			
			CheckDialog.SetActive(true);
			// The frame is put back at the origin because the tips and tutorial branches move it.
			PopupFrame.transform.localPosition = Vector3.zero;
			
			// フレームのオープンアニメーション
			Common.UIOpenScale(PopupFrame, FramePos, gameObject, true, 0.3f,0.0f, "OnOpened");


			//ヘッダー
			this.HeaderTextCheck.text = GUIManager.GetInstance().DialogHeaderTextSelect;

			//メッセージ
			this.MessageTextCheck.text = GUIManager.GetInstance().DialogMessageTextSelect;

			//ボタンラベル
			this.ButtonOkTextCheck.text = GUIManager.GetInstance().DialogButtonOkTextSelect;

		}


		//Open Tips Dialog into popup frame.　Tipsダイアログ
		if(animationName.Equals("Tips00") || animationName.Equals("Tips01"))
		{
			// Tips reuses the check layout but shows the separate tips label and lowers the frame
			// by 20.
			TipsTextCheck.gameObject.SetActive(true);
			PopupFrame.transform.localPosition = new Vector3(0,-20,0);

			// 背景をフェードさせる
			Color fromColor = new Color(1.0f,1.0f,1.0f,0.5f);
			Common.UIOpenColor(BackGround.gameObject, fromColor, null, false, 0.3f,0.0f,"OnOpened");

			
			GUIManager.GetInstance().SetDialogSelect(-1);
			
			CheckDialog.SetActive(true);

			// フレームのオープンアニメーション
			Common.UIOpenScale(PopupFrame, FramePos, gameObject, true, 0.3f,0.0f, "OnOpened");


			//ヘッダー
			this.HeaderTextCheck.text = string.Empty;
			// The header text goes into the tips label and the normal check header is blanked, so
			// the text is not shown twice.
			this.TipsTextCheck.text = GUIManager.GetInstance().DialogHeaderTextSelect;
			
			//メッセージ
			this.MessageTextCheck.text = GUIManager.GetInstance().DialogMessageTextSelect;
			
			//ボタンラベル
			this.ButtonOkTextCheck.text = GUIManager.GetInstance().DialogButtonOkTextSelect;
			
			
			// Only the image that matches the name is shown; the other stays hidden from the reset
			// above.
			if(animationName.Equals("Tips00"))
			{
				Tips00.SetActive(true);
			}
			if(animationName.Equals("Tips01"))
			{
				Tips01.SetActive(true);
			}
		}


		if(animationName.Equals("Message") || animationName.Equals("Message_Up") ||  animationName.Equals("Message_Down") ||  animationName.Equals("Message_Up_NonBackground") )
		{

			// 背景をフェードさせる
			Color fromColor = new Color(1.0f,1.0f,1.0f,0.5f);
			Common.UIOpenColor(this.BackGround.gameObject, fromColor, null, false, 0.3f,0.0f,"OnOpened");

			// The NonBackground variants still start the colour fade but then deactivate the
			// background object, so no dimming is visible.
			if(animationName.Contains ("NonBackground")){
				this.BackGround.gameObject.SetActive (false);
			}

			GUIManager.GetInstance().SetDialogSelect(-1);
			
			
			MessageDialog.SetActive(true);
			PopupFrame.transform.localPosition = Vector3.zero;

			// フレームのオープンアニメーション
			Common.UIOpenScale(PopupFrame, FramePos, gameObject, true, 0.3f,0.0f, "OnOpened");
			
			
			//ヘッダー
			this.HeaderTextMessage.text = GUIManager.GetInstance().DialogHeaderTextSelect;
			
			//メッセージ
			this.MessageTextMessage.text = GUIManager.GetInstance().DialogMessageTextSelect;
		}

		
		//Open SelectDialog into popup frame.　セレクトダイアログ
		if(animationName.Equals("Select"))
		{
			// 背景をフェードさせる
			Color fromColor = new Color(1.0f,1.0f,1.0f,0.5f);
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
			// The select layout is the only one that needs both the OK and the No labels.
			this.ButtonNoTextSelect.text = GUIManager.GetInstance().DialogButtonNoTextSelect;
		}
	
		
		//チュートリアル エピソード1-1アニメーション
		if(animationName.Equals("Tutorial01"))
		{
			// Tutorial01 reuses the check layout with the frame raised by 20; its name holds
			// neither Up nor Down, so this position stays.
			PopupFrame.transform.localPosition = new Vector3(0,20,0);

			// 背景をフェードさせる
			Color fromColor = new Color(1.0f,1.0f,1.0f,0.5f);
			Common.UIOpenColor(BackGround.gameObject, fromColor, null, false, 0.3f,0.0f,"OnOpened");

			
			GUIManager.GetInstance().SetDialogSelect(-1);
			
			CheckDialog.SetActive(true);
			
			// フレームのオープンアニメーション
			Common.UIOpenScale(PopupFrame, FramePos, gameObject, true, 0.3f,0.0f, "OnOpened");
			
			
			//ヘッダー
			this.HeaderTextCheck.text = GUIManager.GetInstance().DialogHeaderTextSelect;
			
			//メッセージ
			this.MessageTextCheck.text = GUIManager.GetInstance().DialogMessageTextSelect;
			
			//ボタンラベル
			this.ButtonOkTextCheck.text = GUIManager.GetInstance().DialogButtonOkTextSelect;
			
		}


		//チュートリアル メッセージ
		if(animationName.Equals("Tutorial02") || animationName.Equals("Tutorial02_NonBackground"))
		{
			
			// Tutorial02 reuses the message layout at y 190, which the Up/Down test below does not
			// change.
			PopupFrame.transform.localPosition = new Vector3(0,190,0);
			
			// 背景をフェードさせる
			Color fromColor = new Color(1.0f,1.0f,1.0f,0.5f);
			Common.UIOpenColor(BackGround.gameObject, fromColor, null, false, 0.3f,0.0f,"OnOpened");
			
			if(animationName.Contains ("NonBackground")){
				this.BackGround.gameObject.SetActive (false);
			}

			GUIManager.GetInstance().SetDialogSelect(-1);
			
			
			MessageDialog.SetActive(true);
			
			// フレームのオープンアニメーション
			Common.UIOpenScale(PopupFrame, FramePos, gameObject, true, 0.3f,0.0f, "OnOpened");
			
			
			//ヘッダー
			this.HeaderTextMessage.text = GUIManager.GetInstance().DialogHeaderTextSelect;
			
			//メッセージ
			this.MessageTextMessage.text = GUIManager.GetInstance().DialogMessageTextSelect;
		}
		
		// 表示位置の確認
		if (animationName.Contains ("Up")) {
			
			// Runs after every branch and overrides any position set there.
			// "Message_Up_NonBackground" contains "Up", so it ends at y 140.
			PopupFrame.transform.localPosition = new Vector3(0,140,0);
			
		} else if (animationName.Contains ("Down")) {
			
			PopupFrame.transform.localPosition = new Vector3(0,-70,0);
		}
	}
	
	public override void OnOpened()
	{
		base.OnOpened();
	}
	
	/// <summary>
	/// Only "Default" animates the close; the other names run only the base behaviour.
	/// </summary>
	protected override void PlayCloseAnimation(string animationName)
	{
		base.PlayCloseAnimation(animationName);
		
		//デフォルトパラメータ取得
		if(animationName.Equals("Default"))
		{
			// Because each open turns on at most one layout, at most one of these close tweens
			// starts. If no layout is active, for example after an unrecognised open name, no
			// close tween is requested here.
			if( CheckDialog.activeSelf)
			{
				// オープンと逆再生
				Common.UICloseScale(PopupFrame, FramePos, gameObject, true, 0.25f,0.0f,"OnClosed");
			}
			if(MessageDialog.activeSelf)
			{
				Common.UICloseScale(PopupFrame, FramePos, gameObject, true, 0.25f,0.0f,"OnClosed");
			}
			if(SelectDialog.activeSelf)
			{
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
			
			case "ButtonBack":
				// The back button is ignored while the select dialog is showing, so a select can
				// only be answered with Yes or No.
				if (!this.SelectDialog.activeSelf) {
					ApplyBackButton();
				}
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
		
		// The selection is written before closing, so the result is already stored when the close
		// begins.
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
		
		// No is the only handler that stores 1; OK and Yes both store 0.
		GUIManager.GetInstance().SetDialogSelect(1);
		this.ApplyBackButton();
	}
	
	
	
	#endregion
}
