/*
 * Switches straight to the PAUSE state on update; CheckSameColorPanel erases same-colour panels
 * only when a search request is pending.
 */
using UnityEngine;

public class PuzzleState_ReadyForPause : State<PuzzleController>
{
    void Update()
    {
        owner.ChangeState(PuzzleController.STATE.PAUSE);
        return;
    }

    bool CheckSameColorPanel()
    {
        // 同一色検索依頼を受けているかチェック
        if (!owner.PanelController.CheckSameColorSearchRequest()) { return false; }

        // 同色パネルを消す.
        owner.PanelController.EraseSameColorPanel();

        return true;
    }
}
