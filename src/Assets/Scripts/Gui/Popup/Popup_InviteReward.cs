/*
 * Opens a reward popup by fading the background in, resetting GUIManager's dialog selection to -1
 * and scaling the frame up from the origin. Closing scales the frame back down whatever close name
 * is passed.
 */
using UnityEngine;

public class Popup_InviteReward : EX2D_GUIController
{
	[SerializeField]
	private GameObject background;

	[SerializeField]
	private GameObject frame;

	public UIPosition FramePos;
	public UIPosition FrameScale;

	protected override void PlayOpenAnimation (string animationName)
	{
		base.PlayOpenAnimation (animationName);

		Color fromColor = new Color (1.0f, 1.0f, 1.0f, 0.5f);
		Common.UIOpenColor (background.gameObject, fromColor, null, false, 0.3f,0.0f,"OnOpened");
		
		GUIManager.GetInstance().SetDialogSelect(-1);

		frame.transform.localPosition = Vector3.zero;
		Common.UIOpenScale(frame, FramePos, gameObject, true, 0.3f,0.0f, "OnOpened");
	}

	protected override void PlayCloseAnimation (string animationName)
	{
		base.PlayCloseAnimation (animationName);

		frame.transform.localPosition = Vector3.zero;
		Common.UICloseScale(frame, FramePos, gameObject, true, 0.25f,0.0f,"OnClosed");
	}

	public override void OnButtonPressed (EX2D_Button iButton)
	{
		// Both buttons close the popup, and since PlayCloseAnimation ignores the name, both play
		// the same close tween.
		switch (iButton.name) {
		case "ButtonBack":
			Close ("Defaulat");
			break;
		case "ButtonOK":
			Close ("Default");
			break;
		}
	}
}
