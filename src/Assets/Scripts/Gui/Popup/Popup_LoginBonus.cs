/*
 * Shows a login bonus calendar of day frames, each with a Stamp child that marks a collected day.
 * Initialize finds the frame, background and day frames by child path, and SetText stores the day
 * count. Opening hides every stamp and scales the frame in. When that finishes, OpenComplete
 * stamps the days and animates the current day's stamp in two scale steps with a sound. Only after
 * the last step does it call OnOpened.
 */
using UnityEngine;

public class Popup_LoginBonus : EX2D_GUIController
{
	public exSprite BackGround;
	public GameObject PopupFrame;		// アニメーション用

	/// <summary>
	/// Seven slots by default. Initialize fills each one from "Frame/Frame0" plus index+1, and a
	/// slot whose child is missing keeps its previous value.
	/// </summary>
	public GameObject[] DayFrame = new GameObject[7];

	public UIPosition FramePos;
	public UIPosition FrameScale;

	public UIPosition StampScale;
	public UIPosition StampStartScale;

	public GameObject StampTrans;

	public int LoginDays;

	#region EL_Popup staff
	//===============================================
	public override void Initialize ()
	{
		Transform tr = null;

		tr = transform.FindChild("Frame");
		if (tr != null) {
			PopupFrame = tr.gameObject;
		}

		tr = transform.FindChild("BackGround");
		if (tr != null) {
			BackGround = tr.GetComponent<exSprite>();
		}

		for (int i = 0; i < DayFrame.Length; ++i) {
			// For example, i = 0 looks up "Frame/Frame01" and i = 6 looks up "Frame/Frame07"; a
			// tenth slot would look up "Frame/Frame010".
			tr= transform.FindChild("Frame/Frame0" + (i+1));
			if (tr != null) {
				DayFrame[i] = tr.gameObject;
			}
		}
	}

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
		
		
		//デフォルトパラメータ取得
		if(animationName.Equals("Default"))
		{
			// -1 becomes index -2 in SetStamp, so no frame matches or falls below it and every
			// stamp is hidden until the frame finishes opening.
			SetStamp(-1);

			// 背景をフェードさせる
			Color fromColor = new Color(1.0f,1.0f,1.0f,0.5f);
			Common.UIOpenColor(BackGround.gameObject, fromColor, null, false, 0.3f,0.0f,"OnOpened");

			GUIManager.GetInstance().SetDialogSelect(-1);
			
			// フレームのオープンアニメーション
			Common.UIOpenScale(PopupFrame, FramePos, gameObject, true, 0.3f,0.0f, "OpenComplete");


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
			// 背景をフェードさせる
			Color fromColor = new Color(1.0f,1.0f,1.0f,0.5f);
			Common.UIOpenColor(BackGround.gameObject, fromColor, null, false, 0.3f,0.0f,"OnOpened");

			// オープンと逆再生
			Common.UICloseScale(PopupFrame, FramePos, gameObject, true, 0.3f,0.0f,"OnClosed");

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
			// Tapping the background closes the popup just like the back button.
			case "BackGround":
				ApplyBackButton();
				break;
		}
	}
	//===============================================
	#endregion
	
	
	#region Popup dicision staff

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
	

	private void OpenComplete()
	{
		SetStamp(LoginDays);
	}

	private void SetStamp(int days)
	{
		Transform tr = null;

		// Turns the 1-based day count into a zero-based index. With LoginDays 3, frames 0 and 1
		// are stamped at once, frame 2 is animated, and frames 3 to 6 are hidden. If days is 0 or
		// more than the frame count, no stamp is animated and StampStart is not scheduled here.
		days--;
		for (int i = 0; i < DayFrame.Length; ++i) {
			tr = DayFrame[i].transform.FindChild("Stamp");
			if (tr != null) {
				if (i == days) {
					tr.gameObject.SetActive(true);
					StampTrans = tr.gameObject;
					// A 0.01 second scale to the start size after a 0.5 second delay, which then
					// chains to StampStart.
					Common.UIOpenScale(StampTrans, StampStartScale, gameObject, true, 0.01f,0.5f, "StampStart");
				} else if (i < days) {
					tr.gameObject.SetActive(true);
				} else {
					tr.gameObject.SetActive(false);
				}
			}
		}
	}

	private void StampStart()
	{
		SoundManager.PlaySE("PUZZLE_ERASE");
		// The second step scales the same stamp to its final size over 0.1 seconds and then calls
		// StampComplete.
		Common.UIOpenScale(StampTrans.gameObject, StampScale, gameObject, true, 0.1f,0.0f, "StampComplete");
	}

	private void StampComplete()
	{
		// OnOpened is delayed until here, so the popup counts as opened only after the stamp
		// lands.
		OnOpened();
	}

	#endregion

	/// <summary>
	/// Only stores the count; it takes effect the next time the popup finishes opening and
	/// OpenComplete runs. Returns silently if the popup or component is missing.
	/// </summary>
	public static void SetText(int days)
	{
		EX2D_GUIController popup = null;
		Popup_LoginBonus popupLoginBonus = null;
		
		popup = GUIManager.GetInstance().GetPopup("Popup_LoginBonus");
		if (popup == null) {
			return;
		}
		
		popupLoginBonus = popup.GetComponent<Popup_LoginBonus>();
		if (popupLoginBonus == null) {
			return;
		}

		popupLoginBonus.LoginDays = days;
	}
}
