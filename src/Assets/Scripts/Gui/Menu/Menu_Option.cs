/*
 * Settings screen with four on/off switches: BGM, sound effects, sleep/screen lock and vibration.
 * Each switch is stored in SaveData.save_field. Each press writes its flag, applies any immediate
 * effect, and calls UpdateButton to redraw all four switches from the saved flags. The screen's
 * frame slides in on open, and the back button is only registered after it arrives. Back closes
 * with "ChangeClose", whose completion hands control to stage select.
 */
using ex2D;
using UnityEngine;

public class Menu_Option : EX2D_GUIController {
    public GameObject MenuFrame;
    [SerializeField]
    public UIPosition MenuFramePos;
    public exSpriteFont BgmText;
    public exSpriteFont SeText;
    public exSpriteFont SleepText;
    public exSpriteFont VibeText;
    /// <summary>
    /// Each setting has four sprites. When it is on, the red On and grey Off sprites show; when it
    /// is off, the grey On and blue Off sprites show. UpdateButton keeps exactly two of each set
    /// active.
    /// </summary>
    public GameObject BgmOnRed;
    public GameObject BgmOnGrey;
    public GameObject BgmOffBlue;
    public GameObject BgmOffGrey;
    public GameObject SeOnRed;
    public GameObject SeOnGrey;
    public GameObject SeOffBlue;
    public GameObject SeOffGrey;
    public GameObject SleepOnRed;
    public GameObject SleepOnGrey;
    public GameObject SleepOffBlue;
    public GameObject SleepOffGrey;
    public GameObject VibeOnRed;
    public GameObject VibeOnGrey;
    public GameObject VibeOffBlue;
    public GameObject VibeOffGrey;

    public override void Initialize() {
    }

    /// <summary>
    /// The title bar and the BGM fade start here and the title bar closes in Close, independent of
    /// which animation name is passed.
    /// </summary>
    public override void Open(string animationName) {
        base.Open(animationName);
        EL_Singleton<GUIManager>.GetInstance().Open("Menu_Common", "TitleBar2");
        SoundManager.FadeBGM("UI_BGM_2", 1f);
    }

    public override void Close(string animationName) {
        base.Close(animationName);
        EL_Singleton<GUIManager>.GetInstance().Close("Menu_Common", "TitleBar2");
    }

    protected override void AssignLocalizedStrings() {
        EL_Singleton<GUIManager>.GetInstance().SetCommonTitleBarText(EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.CONFIG_TITLE_BAR));
        BgmText.text = EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.CONFIG_BGM);
        SeText.text = EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.CONFIG_SE);
        SleepText.text = EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.CONFIG_SLEEP);
        VibeText.text = EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.CONFIG_VIBE);
    }

    protected override void PlayOpenAnimation(string animationName) {
        base.PlayOpenAnimation(animationName);
        // UpdateButton runs before the slide-in, so the frame shows the saved state from its first
        // frame.
        if (animationName.Equals("Default")) {
            UpdateButton();
            Common.UIOpen(MenuFrame, MenuFramePos, gameObject, true, 0.4f, 0.75f, "OnOpened");
        }
    }

    public override void OnOpened() {
        base.OnOpened();
        // OnOpened is the frame's UIOpen callback, so the back button becomes active only after
        // the slide-in ends.
        EL_Singleton<GUIManager>.GetInstance().SetCommonBackButton(gameObject, "ApplyBackButton", true);
    }

    protected override void PlayCloseAnimation(string animationName) {
        base.PlayCloseAnimation(animationName);
        if (animationName.Equals("ChangeClose")) {
            Common.UIClose(MenuFrame, MenuFramePos, gameObject, true, 0.4f, 0.25f, "ChangeCloseComplete");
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
            // Only grey sprite names are matched, and the grey sprite is always the choice not
            // currently selected. The BGM switch also sets env_enable and pauses or resumes sound
            // through SoundManager.PauseAll.
            case "BGM_ON_GREY":
                SaveData.save_field.bgm_enable = true;
                SaveData.save_field.env_enable = true;
                SoundManager.PauseAll(false);
                UpdateButton();
                break;
            case "BGM_OFF_GREY":
                SaveData.save_field.bgm_enable = false;
                SaveData.save_field.env_enable = false;
                SoundManager.PauseAll(true);
                UpdateButton();
                break;
            // DECIDE plays after enabling, so the player hears the confirm sound. In the off case
            // the flag was just cleared, so nothing plays.
            case "SE_ON_GREY":
                SaveData.save_field.se_enable = true;
                if (SaveData.save_field.se_enable) {
                    SoundManager.PlaySE("DECIDE");
                }
                UpdateButton();
                break;
            case "SE_OFF_GREY":
                SaveData.save_field.se_enable = false;
                if (SaveData.save_field.se_enable) {
                    SoundManager.PlaySE("DECIDE");
                }
                UpdateButton();
                break;
            // Vibration only stores the flag; nothing else happens here.
            case "VIBE_ON_GREY":
                SaveData.save_field.vibrate_enable = true;
                UpdateButton();
                break;
            case "VIBE_OFF_GREY":
                SaveData.save_field.vibrate_enable = false;
                UpdateButton();
                break;
            // The sleep setting is stored and the same value is passed straight to
            // Native.setScreenLockMode.
            case "SLEEP_ON_GREY":
                SaveData.save_field.screenlock_enable = true;
                Native.setScreenLockMode(true);
                UpdateButton();
                break;
            case "SLEEP_OFF_GREY":
                SaveData.save_field.screenlock_enable = false;
                Native.setScreenLockMode(false);
                UpdateButton();
                break;
        }
    }

    private void ApplyBackButton() {
        // The check is repeated because this method also runs as the back button callback
        // registered in OnOpened.
        if (GameManager.CheckForce()) {
            return;
        }
        SoundManager.PlaySE("DECIDE");
        EL_Singleton<GUIManager>.GetInstance().SetCommonBackButton(null, string.Empty, false);
        Close("ChangeClose");
    }

    /// <summary>
    /// Reached as the "ChangeClose" callback. It stores stage select as the next menu kind, then
    /// calls GUIManager.ChangeOpen.
    /// </summary>
    private void ChangeCloseComplete() {
        EL_Singleton<GUIManager>.GetInstance().SetChangeMenuKind(GUIManager.CHANGE_MENU_KIND.STAGE_SELECT);
        OnClosed();
        GUIManager.ChangeOpen();
    }

    /// <summary>
    /// All sixteen sprite states come from the four flags. For example, with bgm_enable false,
    /// BgmOnGrey and BgmOffBlue show, so "BGM_ON_GREY" is the button the player can press.
    /// </summary>
    private void UpdateButton() {
        if (SaveData.save_field.bgm_enable) {
            BgmOnRed.SetActive(true);
            BgmOnGrey.SetActive(false);
            BgmOffBlue.SetActive(false);
            BgmOffGrey.SetActive(true);
        }
        else {
            BgmOnRed.SetActive(false);
            BgmOnGrey.SetActive(true);
            BgmOffBlue.SetActive(true);
            BgmOffGrey.SetActive(false);
        }
        if (SaveData.save_field.se_enable) {
            SeOnRed.SetActive(true);
            SeOnGrey.SetActive(false);
            SeOffBlue.SetActive(false);
            SeOffGrey.SetActive(true);
        }
        else {
            SeOnRed.SetActive(false);
            SeOnGrey.SetActive(true);
            SeOffBlue.SetActive(true);
            SeOffGrey.SetActive(false);
        }
        if (SaveData.save_field.vibrate_enable) {
            VibeOnRed.SetActive(true);
            VibeOnGrey.SetActive(false);
            VibeOffBlue.SetActive(false);
            VibeOffGrey.SetActive(true);
        }
        else {
            VibeOnRed.SetActive(false);
            VibeOnGrey.SetActive(true);
            VibeOffBlue.SetActive(true);
            VibeOffGrey.SetActive(false);
        }
        if (SaveData.save_field.screenlock_enable) {
            SleepOnRed.SetActive(true);
            SleepOnGrey.SetActive(false);
            SleepOffBlue.SetActive(false);
            SleepOffGrey.SetActive(true);
        }
        else {
            SleepOnRed.SetActive(false);
            SleepOnGrey.SetActive(true);
            SleepOffBlue.SetActive(true);
            SleepOffGrey.SetActive(false);
        }
    }
}
