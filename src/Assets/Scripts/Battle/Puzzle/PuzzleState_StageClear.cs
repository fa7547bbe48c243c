/*
 * On entry, makes every panel on the board fall through the shared PuzzleController instance.
 */
using UnityEngine;

public class PuzzleState_StageClear : State<PuzzleController>
{
    public override void Enter()
    {
        PuzzleController.GetInstance().PanelController.FallAllPanel();
    }
}
