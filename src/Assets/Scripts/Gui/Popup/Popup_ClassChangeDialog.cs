/*
 * Shows a class-change popup built the same way as the chapter-complete dialog, but with its
 * fields assigned in the inspector. A "Default" open moves the whole popup 50 units up plus the
 * ads compensation from GUIManager, sets the dialog selection to -1, shows the check panel and
 * scales the frame in. Closing scales out only while that panel is active. The static SetText
 * builds the message from a rank-dependent class name.
 */
using UnityEngine;

public class Popup_ClassChangeDialog : EX2D_GUIController
{
	public exSprite BackGround;
	public GameObject PopupFrame;


	public GameObject CheckDialog;
	
	
	public EX2D_Button	ButtonOK;
	
	
	
	public exSpriteFont MessageTextCheck;
	public exSpriteFont ButtonOkTextCheck;

	//フレームのポジションデータ
	public UIPosition FramePos = new UIPosition();
	public UIPosition FrameScale = new UIPosition();
	
	
	public override void Open( string animationName )
	{
		base.Open( animationName );
	}
	
	public override void Close( string animationName )
	{
		base.Close( animationName );
	}
	
	protected override void AssignLocalizedStrings()
	{}
	
	protected override void PlayOpenAnimation( string animationName )
	{
		base.PlayOpenAnimation( animationName );
		
		// Any animation name other than Default leaves the panel hidden, which also blocks the
		// close animation.
		CheckDialog.SetActive( false );
		
		
		if (animationName.Equals("Default"))
		{
			// The offset is applied to the popup's own transform, not the frame; for example, a
			// compensation of (0, 20, 0) places it at y = 70.
			Vector3 correction = new Vector3(0.0f, 50.0f, 0.0f);
			transform.localPosition = correction + GUIManager.GetAdsCompensation();
			GUIManager.GetInstance().SetDialogSelect(-1);
			CheckDialog.SetActive(true);
			
			PopupFrame.transform.localPosition = Vector3.zero;
			Common.UIOpenScale(PopupFrame, FramePos, gameObject, true, 0.3f, 0.0f, "OnOpened");
		}
	}
	
	public override void OnOpened()
	{
		base.OnOpened();
		
	}
	
	protected override void PlayCloseAnimation( string animationName )
	{
		base.PlayCloseAnimation( animationName );
		
		// Without an active check panel, no close animation starts and OnClosed is not named here.
		if (animationName.Equals("Default") && CheckDialog.activeSelf==true ) {
			
			PopupFrame.transform.localPosition = Vector3.zero;
			Common.UICloseScale(PopupFrame, FramePos, gameObject, true, 0.25f, 0.0f, "OnClosed");
		}
	}
	
	public override void OnClosed()
	{
		base.OnClosed();
	}
	
	public override void OnButtonPressed(EX2D_Button iButton)
	{
		switch( iButton.name )
		{
		case "ButtonBack":
			ApplyBackButton();
			break;
			
		}
		
	}
	
	void OpenComplete()
	{
		OnOpened();
	}
	
	void ApplyBackButton()
	{
		
		Close("Default");
	}
	
	// チェックダイアログボタンが押された
	void CheckButtonOk() {
		// Setting the selection to 0 separates the OK path from the -1 set when the popup opened.
		GUIManager.GetInstance().SetDialogSelect(0);
		
		ApplyBackButton();
	}
	
	public static void SetText(int rank)
	{
		EX2D_GUIController GUIController = GUIManager.GetInstance().GetPopup("Popup_ClassChangeDialog");
		if ( GUIController == null ){
			return;
		}
		
		Popup_ClassChangeDialog Script = GUIController.GetComponent<Popup_ClassChangeDialog>();
		if( Script == null ){
			return;
		}

		string titleText = string.Empty;
		// JOB_01 is the default, rank 1 picks JOB_02 and rank 2 picks JOB_03; any other rank, such
		// as 0 or 3, keeps JOB_01.
		titleText = GUIManager.GetInstance().GetMessage(Message.Common_msg.JOB_01);
		if (rank == 1 ) {
			titleText = GUIManager.GetInstance().GetMessage(Message.Common_msg.JOB_02);
		}
		if (rank == 2 ) {
			titleText = GUIManager.GetInstance().GetMessage(Message.Common_msg.JOB_03);
		}

		// The class name is appended with no separator; for rank 2 the label reads
		// RESULT_CLASS_CHANGE text followed directly by JOB_03 text.
		Script.MessageTextCheck.text = GUIManager.GetInstance().GetMessage(Message.Common_msg.RESULT_CLASS_CHANGE) + titleText;
		Script.ButtonOkTextCheck.text = GUIManager.GetInstance().GetMessage(Message.Common_msg.OK);
	}
	
	
}
