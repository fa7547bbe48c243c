/*
 * Shows a chapter-complete popup with a message and an OK button. Initialize fills the frame,
 * check panel, button and label fields from fixed child paths. The static SetText reaches the
 * registered popup through GUIManager and fills both labels from the message table. A "Default"
 * open sets the dialog selection to -1, shows the check panel and scales the frame in. A close
 * scales it out only while the panel is active. CheckButtonOk sets the selection to 0 before
 * closing, while ButtonBack closes and leaves it unchanged.
 */
using UnityEngine;

public class Popup_ChapterCompleteDialog : EX2D_GUIController
{
	public GameObject PopupFrame;


	public GameObject	CheckDialog;
	
	
	public EX2D_Button	ButtonOK;
	
	
	
	public exSpriteFont MessageTextCheck;
	public exSpriteFont ButtonOkTextCheck;

	//フレームのポジションデータ
	public UIPosition FramePos = new UIPosition();
	public UIPosition FrameScale = new UIPosition();

		/// <summary>
		/// Finds the child objects of the dialog.
		/// </summary>
		public override void Initialize()
		{
			Transform obj = null;
		
			// Each lookup keeps the field's existing value when the child path is not found.
			obj = transform.FindChild("Frame");
			if ( obj != null )
			{
				PopupFrame = obj.gameObject;
			}

			obj = transform.FindChild("Frame/CheckMode");
			if ( obj != null )
			{
				CheckDialog = obj.gameObject;
			}

			obj = transform.FindChild("Frame/CheckMode/ButtonOK");
			if ( obj != null )
			{
				ButtonOK = obj.GetComponent<EX2D_Button>();
			}
			
			
			obj = transform.FindChild("Frame/CheckMode/MessageText");
			if ( obj != null )
			{
				MessageTextCheck = obj.GetComponent<exSpriteFont>();
			}
			
			
			obj = transform.FindChild("Frame/CheckMode/ButtonOK/Text");
			if ( obj != null )
			{
				ButtonOkTextCheck = obj.GetComponent<exSpriteFont>();
			}
		}
	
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
		
		// Hiding the panel first leaves it hidden for any animation name other than Default, which
		// also stops PlayCloseAnimation from running its scale-out.
		CheckDialog.SetActive( false );
		

		if (animationName.Equals("Default"))
		{
			GUIManager.GetInstance().SetDialogSelect(-1);
			CheckDialog.SetActive(true);

			PopupFrame.transform.localPosition = Vector3.zero;
			// The frame is put back at its local origin before scaling in with FramePos, and
			// OnOpened is named as the completion callback.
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

		// The scale-out, and with it the OnClosed callback name, is used only when the check panel
		// is showing.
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
		// The selection becomes 0 here, so after the close it differs from the -1 set when the
		// popup opened.
		GUIManager.GetInstance().SetDialogSelect(0);
		
		ApplyBackButton();
	}

	public static void SetText()
	{
		// Nothing is done if no popup is registered under this name or it lacks this component, so
		// the text only changes once the popup exists.
		EX2D_GUIController GUIController = GUIManager.GetInstance().GetPopup("Popup_ChapterCompleteDialog");
		if ( GUIController == null ){
			return;
		}

		Popup_ChapterCompleteDialog Script = GUIController.GetComponent<Popup_ChapterCompleteDialog>();
		if( Script == null ){
			return;
		}

		Script.MessageTextCheck.text = GUIManager.GetInstance().GetMessage(Message.Common_msg.COMPLETE_CHAPTER);
		Script.ButtonOkTextCheck.text = GUIManager.GetInstance().GetMessage(Message.Common_msg.OK);
	}
	
}
