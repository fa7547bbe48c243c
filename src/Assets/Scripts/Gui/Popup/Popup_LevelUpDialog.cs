/*
 * Shows a level-up popup with the level, attack and hit points before and after. The static
 * SetText finds the registered popup through GUIManager and writes the labels directly,
 * independent of opening. Open with "Default" positions the popup, resets the dialog selection to
 * -1 and scales the frame in. Close with "Default" scales it back out, but only if the open made
 * the dialog visible.
 */
using UnityEngine;

public class Popup_LevelUpDialog : EX2D_GUIController
{
	public exSprite BackGround;
	public GameObject PopupFrame;		// アニメーション用
	
	public GameObject CheckDialog;

	public EX2D_Button ButtonOK;

	public exSpriteFont ButtonOkTextCheck;

	public UIPosition FramePos;
	public UIPosition FrameScale;

	public exSpriteFont AttackString;
	public exSpriteFont AttackBeforeString;
	public exSpriteFont AttackAfterString;
	
	public exSpriteFont HitPointString;
	public exSpriteFont HitPointBeforeString;
	public exSpriteFont HitPointAfterString;

	public exSpriteFont LevelString;
	public exSpriteFont LevelBeforeString;
	public exSpriteFont LevelAfterString;

	public exSpriteFont ButtonString;

	#region EL_Popup staff
	//===============================================
	public override void Open(string animationName)
	{

		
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
		
		// Hidden first; only the "Default" branch shows it, so any other name leaves the dialog
		// invisible.
		CheckDialog.SetActive(false);

		
		//デフォルトパラメータ取得
		if(animationName.Equals("Default"))
		{
			Vector3 pos = new Vector3(0,50,0);
			// The whole popup sits 50 units above the origin, plus the offset from
			// GetAdsCompensation, while the frame itself is reset to zero.
			this.transform.localPosition = pos + GUIManager.GetAdsCompensation();

			
			GUIManager.GetInstance().SetDialogSelect(-1);

			CheckDialog.SetActive(true);
			PopupFrame.transform.localPosition = Vector3.zero;
			
			// フレームのオープンアニメーション
			Common.UIOpenScale(PopupFrame, FramePos, gameObject, true, 0.3f,0.0f, "OnOpened");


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
			// Checks whether the dialog is active, which is true only after a "Default" open;
			// otherwise no close tween is started.
			if( CheckDialog.activeSelf)
			{
				// オープンと逆再生
				PopupFrame.transform.localPosition = Vector3.zero;
				Common.UICloseScale(PopupFrame, FramePos, gameObject, true, 0.25f,0.0f,"OnClosed");
			}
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
	

	//okボタン押下
	private void ApplyBackButton()
	{
		Close("Default");

	}
	
	//ポップアップ OK
	private void CheckButtonOk()
	{
		
		GUIManager.GetInstance().SetDialogSelect(0);
		this.ApplyBackButton();
	}

	#endregion

	/// <summary>
	/// Returns silently if no popup is registered under this name or it lacks this component, so
	/// nothing is written in that case.
	/// </summary>
	public static void SetText(int oldLv, int newLv, int oldAtk, int newAtk, int oldHP, int newHP)
	{
		EX2D_GUIController popup = null;
		Popup_LevelUpDialog popupLevelUpDialog = null;

		popup = GUIManager.GetInstance().GetPopup("Popup_LevelUpDialog");
		if (popup == null) {
			return;
		}
		
		popupLevelUpDialog = popup.GetComponent<Popup_LevelUpDialog>();
		if (popupLevelUpDialog == null) {
			return;
		}

		popupLevelUpDialog.ButtonString.text = GUIManager.GetInstance().GetMessage(Message.Common_msg.OK);
		popupLevelUpDialog.AttackString.text = GUIManager.GetInstance().GetMessage(Message.Common_msg.STATUS_ATK);
		// Concatenating with "" turns the int into its decimal text, so 120 becomes "120".
		popupLevelUpDialog.AttackBeforeString.text = "" + oldAtk;
		popupLevelUpDialog.AttackAfterString.text = "" + newAtk;
		
		popupLevelUpDialog.HitPointString.text = GUIManager.GetInstance().GetMessage(Message.Common_msg.STATUS_HP);
		popupLevelUpDialog.HitPointBeforeString.text = "" + oldHP;
		popupLevelUpDialog.HitPointAfterString.text = "" + newHP;

		// A period is appended to the level heading, and the numbers go into the separate before
		// and after labels.
		popupLevelUpDialog.LevelString.text = GUIManager.GetInstance().GetMessage(Message.Common_msg.STATUS_LV) + ".";
		popupLevelUpDialog.LevelBeforeString.text = "" + oldLv;
		popupLevelUpDialog.LevelAfterString.text = "" + newLv;

	}


}
