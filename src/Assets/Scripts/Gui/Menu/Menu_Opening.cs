/*
 * Records in the save data that the opening has been seen and switches to stage select from the
 * per-frame update hook. The open and close animations finish at once, and both screen-button
 * handlers match "ScreenButton" but do nothing.
 */
using System;
using UnityEngine;

public class Menu_Opening : EX2D_GUIController {
    public override void Open(string animationName) {
        base.Open(animationName);
    }

    public override void Close(string animationName) {
        base.Close(animationName);
    }

    protected override void PlayOpenAnimation(string animationName) {
        base.PlayOpenAnimation(animationName);
        if (animationName.Equals("Default")) {
            OnOpened();
        }
    }

    public override void OnOpened() {
        base.OnOpened();
    }

    protected override void PlayCloseAnimation(string animationName) {
        base.PlayCloseAnimation(animationName);
        if (animationName.Equals("Default")) {
            OnClosed();
        }
    }

    public override void OnClosed() {
        base.OnClosed();
    }

    protected override void OnUpdateSub() {
        // The flag is set before SwitchMenu, so the opening already counts as seen when stage
        // select opens.
        SaveData.save_field.openingFlag = true;
        GUIManager.SwitchMenu("Menu_StageSelect", "Default");
    }

    public override void OnButtonPressed(EX2D_Button iButton) {
        switch (iButton.name) {
            case "ScreenButton":
                break;
        }
    }

    public override void OnButtonTouched(EX2D_Button iButton) {
        switch (iButton.name) {
            case "ScreenButton":
                break;
        }
    }
}
