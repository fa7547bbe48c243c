/*
 * Drives the chapter-unlock popup. Initialize looks up the frame, check group, OK button and text
 * fonts by child path. The open and close animations scale the frame in and out only for the
 * "Default" animation name, and the close animation runs only when the check group is visible.
 * SetText is static: it finds the popup registered with GUIManager under this class name and fills
 * its title, its message plus the chapter name, and its OK label.
 */
using UnityEngine;
using System;

public class Popup_UnLockChapterDialog : EX2D_GUIController
{
	public GameObject PopupFrame;
	public GameObject CheckDialog;
	public EX2D_Button ButtonOK;
	public exSpriteFont HeaderTextCheck;
	public exSpriteFont MessageTextCheck;
	public exSpriteFont ButtonOkTextCheck;
	public UIPosition FramePos;
	public UIPosition FrameScale;

	public Popup_UnLockChapterDialog()
	{
	}

	public override void Initialize()
	{
		Transform item = null;
		// Each lookup is optional. A missing child leaves the field at whatever the inspector
		// assigned.
		item = transform.FindChild("Frame");
		if (item != null)
		{
			PopupFrame = item.gameObject;
		}

		item = transform.FindChild("Frame/CheckMode");
		if (item != null)
		{
			CheckDialog = item.gameObject;
		}

		item = transform.FindChild("Frame/CheckMode/ButtonOK");
		if (item != null)
		{
			ButtonOK = item.GetComponent<EX2D_Button>();
		}

		item = transform.FindChild("Frame/CheckMode/MessageText");
		if (item != null)
		{
			MessageTextCheck = item.GetComponent<exSpriteFont>();
		}

		item = transform.FindChild("Frame/CheckMode/TitleText");
		if (item != null)
		{
			HeaderTextCheck = item.GetComponent<exSpriteFont>();
		}

		item = transform.FindChild("Frame/CheckMode/ButtonOK/Text");
		if (item != null)
		{
			ButtonOkTextCheck = item.GetComponent<exSpriteFont>();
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

		// The check group is hidden for every animation name and shown again only on the "Default"
		// path, so any other name leaves it hidden.
		CheckDialog.SetActive(false);

		if (animationName.Equals("Default"))
		{
			// Resets the GUIManager selection to -1 on open. CheckButtonOk later sets it to 0
			// before closing.
			EL_Singleton<GUIManager>.GetInstance().SetDialogSelect(-1);

			CheckDialog.SetActive(true);
			PopupFrame.transform.localPosition = Vector3.zero;
			Common.UIOpenScale(PopupFrame, FramePos, gameObject, true, 0.3f, 0.0f, "OnOpened");
		}
	}

	public override void OnOpened()
	{
		base.OnOpened();
	}

	protected override void PlayCloseAnimation(string animationName)
	{
		base.PlayCloseAnimation(animationName);

		if (animationName.Equals("Default"))
		{
			// The scale-out and its "OnClosed" callback run only while the check group is visible.
			if (CheckDialog.activeSelf)
			{
				PopupFrame.transform.localPosition = Vector3.zero;
				Common.UICloseScale(PopupFrame, FramePos, gameObject, true, 0.25f, 0.0f, "OnClosed");
			}
		}
	}

	public override void OnClosed()
	{
		base.OnClosed();
	}

	public override void OnButtonPressed(EX2D_Button iButton)
	{
		// Only a button object named "ButtonBack" is handled, and it closes the popup with the
		// "Default" animation.
		switch (iButton.name)
		{
			case "ButtonBack":
			{
				ApplyBackButton();
			}
			break;
		}
	}

	private void OpenComplete()
	{
		OnOpened();
	}

	private void ApplyBackButton()
	{
		Close("Default");
	}

	private void CheckButtonOk()
	{
		EL_Singleton<GUIManager>.GetInstance().SetDialogSelect(0);
		ApplyBackButton();
	}

	public static void SetText(int chapter)
	{
		EX2D_GUIController popup = null;
		Popup_UnLockChapterDialog dialog = null;
		String str = string.Empty;

		popup = EL_Singleton<GUIManager>.GetInstance().GetPopup(typeof(Popup_UnLockChapterDialog).Name);

		// The method returns silently if the popup is not registered or lacks this component.
		// Otherwise it writes through the text fields, which must already be assigned.
		if (popup == null)
		{
			return;
		}

		dialog = popup.GetComponent<Popup_UnLockChapterDialog>();

		if (dialog == null)
		{
			return;
		}

		dialog.HeaderTextCheck.text = EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.UNLOCK_CHAPTER_TITLE);
		// The chapter name is picked by offsetting from CHAPTER_NAME_00. For example, chapter 2
		// reads the message two entries after it.
		dialog.MessageTextCheck.text = EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.UNLOCK_CHAPTER_MSG) + EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.CHAPTER_NAME_00 + chapter);
		dialog.ButtonOkTextCheck.text = EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.OK);
	}
}
