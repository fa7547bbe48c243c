/*
 * Shows a looping carousel of help panels that the player steps through with left and right arrow
 * buttons. The "Default" open loads the help atlas texture into a shared material, shows only the
 * current panel, slides it and both arrows in, and starts the arrows' looping motion through named
 * tween callbacks. A panel change locks input, slides the current panel out, moves the index with
 * wrap-around and slides the new panel in from the opposite side. When the old panel finishes, its
 * completion callback hides it and unlocks input. The back button closes with "ChangeClose", whose
 * completion frees the texture and hands control to stage select.
 */
using ex2D;
using UnityEngine;

public class Menu_Help : EX2D_GUIController {
    /// <summary>
    /// Index into HelpList of the panel on screen, kept within 0..Length-1 by the wrap in PanelLeft
    /// and PanelRight. It starts at 0 and is not reset in this class, so a later open shows the
    /// panel last viewed.
    /// </summary>
    private int m_HelpIndex;
    /// <summary>
    /// Panel that is sliding out. CloseLeftComplete and CloseRightComplete read it after
    /// m_HelpIndex has already moved on to the new panel.
    /// </summary>
    private int m_PrevHelpIndex;
    public SwipePanel[] HelpList;
    public GameObject ArrowLeft;
    public GameObject ArrowRight;
    /// <summary>
    /// Its texture is loaded on the "Default" open and unloaded in ChangeCloseComplete.
    /// </summary>
    public Material HelpAtlasMat;
    [SerializeField]
    public UIPosition ArrowLeftPos;
    public UIPosition ArrowLeftLoop1Pos;
    public UIPosition ArrowLeftLoop2Pos;
    public UIPosition ArrowRightPos;
    public UIPosition ArrowRightLoop1Pos;
    public UIPosition ArrowRightLoop2Pos;
    public UIPosition HelpOpenPos;
    public UIPosition HelpOpenLeftPos;
    public UIPosition HelpOpenRightPos;
    public UIPosition HelpCloseLeftPos;
    public UIPosition HelpCloseRightPos;

    public override void Open(string animationName) {
        base.Open(animationName);
    }

    public override void Close(string animationName) {
        base.Close(animationName);
    }

    protected override void AssignLocalizedStrings() {
        EL_Singleton<GUIManager>.GetInstance().SetCommonTitleBarText(EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.TITLE_HELP));
    }

    protected override void PlayOpenAnimation(string animationName) {
        base.PlayOpenAnimation(animationName);
        // Only "Default" does the full setup. "OpenLeft" and "OpenRight" just slide the newly
        // chosen panel in from one side, with no delay.
        if (animationName.Equals("Default")) {
            HelpAtlasMat.mainTexture = (Texture) Resources.Load("UI/Atlas/HelpAtlas/HelpAtlas");
            // Every panel except the current one is deactivated and closed, so exactly one is
            // visible. HelpList must hold at least one entry, because HelpList[m_HelpIndex] is
            // read right after this loop.
            for (int i = 0; i < HelpList.Length; i++) {
                if (i != m_HelpIndex) {
                    HelpList[i].gameObject.SetActive(false);
                    HelpList[i].Close("Default");
                }
                else {
                    HelpList[i].gameObject.SetActive(true);
                    HelpList[i].Open("Default");
                }
            }
            Common.UIOpen(HelpList[m_HelpIndex].gameObject, HelpOpenPos, gameObject, true, 0.4f, 0.75f, "OnOpened");
            // When each arrow finishes sliding in, ArrowLeftLoop1 or ArrowRightLoop1 is called,
            // which starts that arrow's looping tween between its Loop1 positions.
            Common.UIOpen(ArrowLeft, ArrowLeftPos, gameObject, true, 0.4f, 0.75f, "ArrowLeftLoop1");
            Common.UIOpen(ArrowRight, ArrowRightPos, gameObject, true, 0.4f, 0.75f, "ArrowRightLoop1");
            SoundManager.FadeBGM("UI_BGM_2", 1f);
            EL_Singleton<GUIManager>.GetInstance().Open("Menu_Common", "TitleBar2");
            // Registers ApplyBackButton by name as the common back button's handler for this
            // screen.
            EL_Singleton<GUIManager>.GetInstance().SetCommonBackButton(gameObject, "ApplyBackButton", true);
        }
        if (animationName.Equals("OpenLeft")) {
            Common.UIOpen(HelpList[m_HelpIndex].gameObject, HelpOpenLeftPos, gameObject, true, 0.4f, 0f, "OnOpened");
        }
        if (animationName.Equals("OpenRight")) {
            Common.UIOpen(HelpList[m_HelpIndex].gameObject, HelpOpenRightPos, gameObject, true, 0.4f, 0f, "OnOpened");
        }
    }

    public override void OnOpened() {
        base.OnOpened();
    }

    protected override void PlayCloseAnimation(string animationName) {
        base.PlayCloseAnimation(animationName);
        // Of the three tweens, only ArrowLeft's names ChangeCloseComplete, so the handoff to stage
        // select runs once, when that tween ends.
        if (animationName.Equals("ChangeClose")) {
            Common.UIClose(HelpList[m_HelpIndex].gameObject, HelpOpenPos, gameObject, false, 0.4f, 0.25f, "OnClosed");
            Common.UIClose(ArrowLeft, ArrowLeftPos, gameObject, true, 0.4f, 0.25f, "ChangeCloseComplete");
            Common.UIClose(ArrowRight, ArrowRightPos, gameObject, false, 0.4f, 0.25f, "OnClosed");
            EL_Singleton<GUIManager>.GetInstance().Close("Menu_Common", "TitleBar2");
        }
        // These move the panel at m_HelpIndex. That is still the outgoing panel, because PanelLeft
        // and PanelRight call Close before they change the index.
        if (animationName.Equals("CloseLeft")) {
            Common.UIOpen(HelpList[m_HelpIndex].gameObject, HelpCloseLeftPos, gameObject, true, 0.4f, 0f, "CloseLeftComplete");
        }
        if (animationName.Equals("CloseRight")) {
            Common.UIOpen(HelpList[m_HelpIndex].gameObject, HelpCloseRightPos, gameObject, true, 0.4f, 0f, "CloseRightComplete");
        }
    }

    public override void OnClosed() {
        base.OnClosed();
    }

    public override void OnButtonPressed(EX2D_Button iButton) {
        // Button presses are ignored while GameManager.CheckForce() returns true.
        if (GameManager.CheckForce()) {
            return;
        }
        switch (iButton.name) {
            case "ButtonBack":
                ApplyBackButton();
                break;
            case "ArrowLeft":
                LeftSwipe();
                break;
            case "ArrowRight":
                RightSwipe();
                break;
        }
    }

    private void ApplyBackButton() {
        // The check is repeated here because this method also runs as the back button callback
        // registered in PlayOpenAnimation, not only from OnButtonPressed.
        if (GameManager.CheckForce()) {
            return;
        }
        SoundManager.PlaySE("DECIDE");
        // The back button handler is cleared before closing, so it cannot start a second close
        // while this one is animating.
        EL_Singleton<GUIManager>.GetInstance().SetCommonBackButton(null, string.Empty, false);
        Close("ChangeClose");
    }

    /// <summary>
    /// Reached as the "ChangeClose" callback. The next menu kind is stored before
    /// GUIManager.ChangeOpen runs, so stage select is already chosen when the change starts.
    /// </summary>
    private void ChangeCloseComplete() {
        if (HelpAtlasMat.mainTexture != null) {
            Resources.UnloadAsset(HelpAtlasMat.mainTexture);
            HelpAtlasMat.mainTexture = null;
        }
        EL_Singleton<GUIManager>.GetInstance().SetChangeMenuKind(GUIManager.CHANGE_MENU_KIND.STAGE_SELECT);
        OnClosed();
        GUIManager.ChangeOpen();
    }

    private void ArrowLeftLoop1() {
        Common.UILoop(ArrowLeft, ArrowLeftLoop1Pos.Default, ArrowLeftLoop1Pos.Open, 0.4f, 0f);
    }

    private void ArrowLeftLoop2() {
        Common.UIOpen(ArrowLeft, ArrowLeftLoop2Pos, gameObject, true, 0.2f, 0f, "ArrowLeftLoop1");
    }

    private void ArrowRightLoop1() {
        Common.UILoop(ArrowRight, ArrowRightLoop1Pos.Default, ArrowRightLoop1Pos.Open, 0.4f, 0f);
    }

    private void ArrowRightLoop2() {
        Common.UIOpen(ArrowRight, ArrowRightLoop2Pos, gameObject, true, 0.2f, 0f, "ArrowRightLoop1");
    }

    /// <summary>
    /// Runs when the outgoing panel has slid off to the left. It hides that panel and re-enables
    /// input, ending the lock that PanelRight set.
    /// </summary>
    private void CloseLeftComplete() {
        ControllerEnabled = true;
        HelpList[m_PrevHelpIndex].gameObject.SetActive(false);
        HelpList[m_PrevHelpIndex].Close("Default");
    }

    private void CloseRightComplete() {
        ControllerEnabled = true;
        HelpList[m_PrevHelpIndex].gameObject.SetActive(false);
        HelpList[m_PrevHelpIndex].Close("Default");
    }

    /// <summary>
    /// Returns false while a change is still running, because ControllerEnabled is false, so
    /// LeftSwipe plays no sound. The old panel leaves to the right and the index wraps from 0 to
    /// the last entry; with 3 panels, 0 becomes 2.
    /// </summary>
    private bool PanelLeft() {
        if (!ControllerEnabled) {
            return false;
        }
        ControllerEnabled = false;
        Close("CloseRight");
        m_PrevHelpIndex = m_HelpIndex;
        m_HelpIndex--;
        if (m_HelpIndex < 0) {
            m_HelpIndex = HelpList.Length - 1;
        }
        HelpList[m_HelpIndex].gameObject.SetActive(true);
        HelpList[m_HelpIndex].Open("Default");
        Open("OpenLeft");
        return true;
    }

    /// <summary>
    /// Mirror of PanelLeft: the old panel leaves to the left and the index wraps past the end; with
    /// 3 panels, 2 becomes 0.
    /// </summary>
    private bool PanelRight() {
        if (!ControllerEnabled) {
            return false;
        }
        ControllerEnabled = false;
        Close("CloseLeft");
        m_PrevHelpIndex = m_HelpIndex;
        m_HelpIndex++;
        if (m_HelpIndex >= HelpList.Length) {
            m_HelpIndex = 0;
        }
        HelpList[m_HelpIndex].gameObject.SetActive(true);
        HelpList[m_HelpIndex].Open("Default");
        Open("OpenRight");
        return true;
    }

    private void LeftSwipe() {
        if (PanelLeft()) {
            SoundManager.PlaySE("PUZZLE_SLIDE");
        }
    }

    private void RightSwipe() {
        if (PanelRight()) {
            SoundManager.PlaySE("PUZZLE_SLIDE");
        }
    }
}
