/*
 * Drives a scripted tutorial as a coroutine that goes through a fixed sequence: dialogs, a
 * one-panel swipe on (4,3), a row swipe from (0,3), waits on the player's battle states, and a
 * touch on a thunder special panel. Each step shows a dialog and, where needed, a finger icon and
 * a black overlay panel, then polls once per frame until its condition holds. While the player is
 * meant to act, only the targeted input is accepted, through CheckTutorialInput or
 * CheckTutorialSpPanelTouch, which share the same touch fields. At the end it records tutorial
 * progress, hands over to the PUZZLE state and switches the battle to BATTLE; Exit destroys the
 * created objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PuzzleState_Tutorial : State<PuzzleController>
{
    Panel m_TouchingPanel = null;
    bool m_TouchMoving = false;
    Vector2 m_MovingDistance = Vector2.zero;
    Vector2 MovingDistance { get { return m_MovingDistance; } }
    /// <summary>
    /// Cached singletons set in Start. PanelToUISpace depends on gui_manager and puzzle_controller,
    /// so it can only run after Start has filled them.
    /// </summary>
    GUIManager gui_manager = null;
    BattleController battle_controller = null;
    PuzzleController puzzle_controller = null;
    /// <summary>
    /// UI objects created in Start that may be null; every use checks for null, and Exit destroys
    /// them.
    /// </summary>
    GameObject finger_icon = null;
    GameObject four_panel = null;
    GameObject five_panel = null;

    // panel_space_pos座標をUIの座標に変換する
    Vector3 PanelToUISpace(Vector3 panel_space_pos)
    {
        // Projects the point through the puzzle camera into screen space, then back out through
        // the GUI camera. The screen point's z, its depth from the puzzle camera, is reused as the
        // distance from the GUI camera.
        Vector3 screen_point = puzzle_controller.PuzzleCamera.WorldToScreenPoint(panel_space_pos);
        Vector3 ui_point = gui_manager.GUICamera.ScreenToWorldPoint(screen_point);
        return ui_point;
    }

    /// <summary>
    /// Each yield return null waits one frame. The steps run strictly in order, and none can be
    /// skipped.
    /// </summary>
    IEnumerator Start()
    {
        // ForceFderを有効にする
        GameManager.SetForce(true); 

        gui_manager = GUIManager.GetInstance();
        battle_controller = BattleController.GetInstance();
        puzzle_controller = PuzzleController.GetInstance();

        // Places the finger icon 30 units below the panel's projected centre in UI space.
        Vector3 finger_icon_offset = new Vector3(0.0f, -30.0f, 0.0f);

        // Objects are created hidden and shown only during the steps that use them.
        finger_icon = gui_manager.CreateFingerIcon();
        if (finger_icon != null)
        {
            finger_icon.SetActive(false);
        }

        four_panel = gui_manager.CreateFourBlackPanel();
        if (four_panel != null)
        {
            four_panel.SetActive(false);
        }

        five_panel = gui_manager.CreateFiveBlackPanel();
        if (five_panel != null)
        {
            five_panel.SetActive(false);
        }

        // Shorthand for fetching message text by key.
        Func<Message.Common_msg, string> GetMessage = (key) => { return gui_manager.GetMessage(key); };

        // 開始会話
        GUIManager.ReqCmnDialog("Tutorial01",
                GetMessage(Message.Common_msg.TUTORIAL_START_CAPTION),
                GetMessage(Message.Common_msg.TUTORIAL_START),
                GetMessage(Message.Common_msg.OK)
                );

        // 会話パネルが表示されているときは処理を待つ。
        while (true)
        {
            // Waits at least one frame before checking, then keeps waiting while any dialog is
            // shown; once it closes, a further 0.3 seconds pass before the next step.
            yield return null;
            if (!gui_manager.IsDialog())
            {
                yield return new UnityEngine.WaitForSeconds(0.3f);
                break;
            }
        }

        // パネル移動の会話
        GUIManager.ReqCmnDialog("Tutorial02_NonBackground",
            GetMessage(Message.Common_msg.TUTORIAL_MOVE_ONE_CAPTION),
            GetMessage(Message.Common_msg.TUTORIAL_MOVE_ONE)
            );

        if (four_panel != null)
        {
            four_panel.SetActive(true);
        }

        if (finger_icon != null)
        {
            finger_icon.SetActive(true);
            // The icon starts at panel (4,3) and, after 0.5 seconds, moves towards (3,3) in a
            // loop, showing a one-cell move.
            finger_icon.transform.position = PanelToUISpace(Panel.CalcPosition(new PanelIndex(4, 3))) + finger_icon_offset;
            iTween.MoveTo(finger_icon, iTween.Hash("delay", 0.5f, "position", PanelToUISpace(Panel.CalcPosition(new PanelIndex(3, 3))) + finger_icon_offset, "looptype", iTween.LoopType.loop));
        }

        // 会話パネルが表示されているときは処理を待つ。
        while (true)
        {
            yield return null;

            // Only a swipe that starts on (4,3) counts, in any direction the controller accepts.
            // The dialog was requested without an OK label and is closed here once the move
            // succeeds.
            if (CheckTutorialInput(new PanelIndex(4, 3)))
            {
                gui_manager.ClosePopup("Popup_CommonDialog");
                if (finger_icon != null)
                {
                    iTween.Stop(finger_icon);
                    // The icon is moved far along x instead of being deactivated.
                    finger_icon.transform.SetX(1000000.0f);
                    if (four_panel != null)
                    {
                        four_panel.SetActive(false);
                    }
                }
                break;
            }
        }

        // 移動してフル装填になるまで待機。
        while (true)
        {
            yield return null;
            // This state has no per-frame board processing of its own, so settling and same-colour
            // erasure run here once per frame until the attack gauge is no longer zero.
            owner.PanelController.DestroyErasedPanelAndFallPanel();
            owner.PanelController.EraseSameColorPanel();

            if (BattleController.GetInstance().PlayerAttackGauge.GetValue() != 0.0f)
            {
                break;
            }
        }

        // 会話パネルが表示されているときは処理を待つ。
        while (true)
        {
            yield return null;
            if (!gui_manager.IsDialog())
            {
                yield return new UnityEngine.WaitForSeconds(0.3f);
                break;
            }
        }

        // 横の移動説明
        GUIManager.ReqCmnDialog("Tutorial02_NonBackground",
        GetMessage(Message.Common_msg.TUTORIAL_MOVE_LINE_CAPTION),
        GetMessage(Message.Common_msg.TUTORIAL_MOVE_LINE)
        );

        if (five_panel != null)
        {
            five_panel.SetActive(true);
        }

        if (finger_icon != null)
        {
            finger_icon.SetActive(true);
            finger_icon.transform.position = PanelToUISpace(Panel.CalcPosition(new PanelIndex(0, 3))) + finger_icon_offset;
            // The icon starts at (0,3) and moves towards (4,3) in a loop, showing a swipe along
            // row 3.
            iTween.MoveTo(finger_icon, iTween.Hash("delay", 0.5f, "position", PanelToUISpace(Panel.CalcPosition(new PanelIndex(4, 3))) + finger_icon_offset, "looptype", iTween.LoopType.loop));
        }

        // 会話パネルが表示されているときは処理を待つ。
        while (true)
        {
            yield return null;

            // Only a swipe that starts on (0,3) is accepted.
            if (CheckTutorialInput(new PanelIndex(0, 3)))
            {
                gui_manager.ClosePopup("Popup_CommonDialog");
                if (finger_icon != null)
                {
                    finger_icon.SetActive(false);
                }
                if (five_panel != null)
                {
                    five_panel.SetActive(false);
                }
                break;
            }
        }

        // Playerが攻撃するまで待機。
        while (true)
        {
            yield return null;

            // The board keeps settling while this step waits for the player to enter BATTLE; the
            // next loop then waits for WAIT, so both state changes are seen in order.
            owner.PanelController.DestroyErasedPanelAndFallPanel();
            owner.PanelController.EraseSameColorPanel();

            if(battle_controller.GetPlayer().GetCurrentState() == Player.STATE.BATTLE)
            {
                break;
            }
        }
        // Playerが攻撃終了するまで待機。
        while (true)
        {
            yield return null;

            if (battle_controller.GetPlayer().GetCurrentState() == Player.STATE.WAIT)
            {
                break;
            }
        }

        // 攻撃ゲージ説明
        GUIManager.ReqCmnDialog("Tips00",
        GetMessage(Message.Common_msg.TUTORIAL_ATTACKGAUGE_CAPTION),
        GetMessage(Message.Common_msg.TUTORIAL_ATTACKGAUGE),
        GetMessage(Message.Common_msg.OK)
        );

        // 会話パネルが表示されているときは処理を待つ。
        while (true)
        {
            yield return null;
            if (!gui_manager.IsDialog())
            {
                yield return new UnityEngine.WaitForSeconds(0.3f);
                break;
            }
        }

        // 攻撃ゲージの解説２
        GUIManager.ReqCmnDialog("Tips01",
            GetMessage(Message.Common_msg.TUTORIAL_MONS_ATTACKGAUGE_CAPTION),
            GetMessage(Message.Common_msg.TUTORIAL_MONS_ATTACKGAUGE),
            GetMessage(Message.Common_msg.OK)
            );

        // 会話パネルが表示されているときは処理を待つ。
        while (true)
        {
            yield return null;
            if (!gui_manager.IsDialog())
            {
                yield return new UnityEngine.WaitForSeconds(0.3f);
                break;
            }
        }

        // SP攻撃の解説
        GUIManager.ReqCmnDialog("Tutorial02_NonBackground",
            GetMessage(Message.Common_msg.TUTORIAL_SP_ATTACK_CAPTION),
            GetMessage(Message.Common_msg.TUTORIAL_SP_ATTACK)
            );

        if (finger_icon != null)
        {
            finger_icon.SetActive(true);
            iTween.Stop(finger_icon);
            // The earlier looping move is stopped first, so the icon stays still on panel (3,2).
            finger_icon.transform.position = PanelToUISpace(Panel.CalcPosition(new PanelIndex(3, 2))) + finger_icon_offset;
        }

        // 会話パネルが表示されているときは処理を待つ。
        while (true)
        {
            yield return null;

            // Only a touch on a THUNDER_SP panel ends this step; touches on other panels are
            // ignored.
            if (CheckTutorialSpPanelTouch())
            {
                gui_manager.ClosePopup("Popup_CommonDialog");
                if (finger_icon != null)
                {
                    iTween.Stop(finger_icon);
                    finger_icon.transform.SetX(1000000.0f);
                    if (four_panel != null)
                    {
                        four_panel.SetActive(false);
                    }
                }
                break;
            }
        }

        // Playerが攻撃開始まで待機。
        while (true)
        {
            yield return null;

            // Board processing continues until the player reaches RUN.
            owner.PanelController.DestroyErasedPanelAndFallPanel();
            owner.PanelController.EraseSameColorPanel();

            if (battle_controller.GetPlayer().GetCurrentState() == Player.STATE.RUN)
            {
                break;
            }
        }

        // 会話パネルが表示されているときは処理を待つ。
        while (true)
        {
            yield return null;
            if (!gui_manager.IsDialog())
            {
                yield return new UnityEngine.WaitForSeconds(0.3f);
                break;
            }
        }

        // チュートリアル完了のメッセージ
        GUIManager.ReqCmnDialog("Tutorial01",
        GetMessage(Message.Common_msg.TUTORIAL_END_CAPTION),
        GetMessage(Message.Common_msg.TUTORIAL_END),
        GetMessage(Message.Common_msg.OK)
        );

        // 会話パネルが表示されているときは処理を待つ。
        while (true)
        {
            yield return null;
            if (!gui_manager.IsDialog())
            {
                yield return new UnityEngine.WaitForSeconds(0.3f);
                break;
            }
        }

        // Progress is recorded before the state is left; the puzzle controller then moves to
        // PUZZLE and the battle to BATTLE.
        SaveData.save_field.tutorial_progress = SaveData.TUTORIAL_PROGRESS.PUZZLE;
        owner.ChangeState(PuzzleController.STATE.PUZZLE);

        battle_controller.ChangeState(BattleController.STATE.BATTLE);

        // ForceFderを無効にする
        GameManager.SetForce(false); 
        yield return null;

    }

    // スワイプ入力が特定のSpパネルを選んでいるかチェック
    bool CheckTutorialSpPanelTouch()
    {
        // 入力情報取得.
        EL_InputManager.Touch finger = new EL_InputManager.Touch();
        // Unlike the tap in the puzzle state, this reacts on the first frame a panel is touched,
        // not on release.
        if (EL_InputManager.GetTouch(ref finger) == false)
        {
            ClearTouchInfo();
            return false;
        }

        // タッチ中入替チェック.
        if (!m_TouchMoving)
        {
            // タッチを開始したパネルを取得.
            Panel panel = owner.getHitPanel();
            if (panel != null)
            {
                // エフェクト再生中は無視.
                if (panel.EraseState != Panel.ERASE_STATE.NORMAL)
                {
                    return false;
                }

                // SPパネル判定
                if (panel.Type == Panel.TYPE.THUNDER_SP)
                {
                    SoundManager.PlaySE("PUZZLE_SP_PANEL");
                    // The trail runs from the panel's own position to the player's position, and
                    // its callback raises the thunder SP request counter.
                    Vector3 toPosition = panel.transform.position + new Vector3(0, 0, -3.0f);
                    EffectManager effman = EffectManager.GetInstance();
                    effman.Create(EffectManager.TYPE.PUZZLE_HIT_SP, toPosition);
                    effman.Create(EffectManager.TYPE.PUZZLE_TRAIL_SP, new EffectParam(panel.transform.position, battle_controller.GetPlayer().GetTransform().position, (erase_type, arg2) => { BattleController.GetInstance().RequestThunderSPCount++; }));
                    panel.Erase(0.3f, 0.3f, iTween.EaseType.easeInCubic);

                    return true;
                }
            }
        }
        else
        {
            // This method never starts a gesture itself, so this branch only clears touch state
            // left over from CheckTutorialInput.
            ClearTouchInfo();
        }

        return false;
    }


    // 指定のPanelを移動しているかチェックする。
    bool CheckTutorialInput(PanelIndex target)
    {
        // 入力情報取得.
        EL_InputManager.Touch finger = new EL_InputManager.Touch();
        // Uses the same swipe logic as the puzzle state, but returns true on the frame a move is
        // accepted and ignores touches that start away from the target.
        if (EL_InputManager.GetTouch(ref finger) == false)
        {
            ClearTouchInfo();
            return false;
        }

        // タッチ中入替チェック.
        if (!m_TouchMoving)
        {
            // タッチを開始したパネルを取得.
            Panel panel = owner.getHitPanel();
            if (panel != null)
            {
                // ターゲットではない場合は無視する。
                if ((panel.Index.x != target.x) ||
                    (panel.Index.y != target.y))
                {
                    // A touch that starts elsewhere never becomes a gesture. Sliding the finger
                    // onto the target can still grab it, because this check repeats every frame
                    // while m_TouchMoving is false.
                    return false;
                }

                // 移動可能なパネルかのチェック.
                if (panel.Type != Panel.TYPE.BLANK)
                {
                    m_TouchingPanel = panel;
                    m_TouchMoving = true;
                    m_MovingDistance = Vector2.zero;
                }
            }
        }
        else
        {
            // 指が離れていなければ、移動を確認.
            if (finger.phase != TouchPhase.Ended)
            {
                // 移動量を加算しておく
                m_MovingDistance += finger.deltaPosition;

                // 今の移動量の絶対値を取得.
                float absX = Mathf.Abs(m_MovingDistance.x);
                float absY = Mathf.Abs(m_MovingDistance.y);

                // X移動
                if (absX >= owner.SwaipXLimit && absX > absY)
                {
                    // 移動方向を出す.
                    PanelController.MOVE_DIRECTION dir = PanelController.MOVE_DIRECTION.RIGHT;
                    if (m_MovingDistance.x < 0)
                    {
                        dir = PanelController.MOVE_DIRECTION.LEFT;
                    }

                    if (owner.PanelController.RequestMovePanel(m_TouchingPanel.Index, dir))
                    {
                        ClearTouchInfo();
                        SoundManager.PlaySE("PUZZLE_SLIDE");
                        return true;
                    }
                }
                // Y移動
                else if (absY >= owner.SwaipYLimit && absY > absX)
                {
                    // 移動方向を出す.
                    PanelController.MOVE_DIRECTION dir = PanelController.MOVE_DIRECTION.UP;
                    if (m_MovingDistance.y < 0)
                    {
                        dir = PanelController.MOVE_DIRECTION.DOWN;
                    }

                    if (owner.PanelController.RequestMovePanel(m_TouchingPanel.Index, dir))
                    {
                        ClearTouchInfo();
                        SoundManager.PlaySE("PUZZLE_SLIDE");
                        return true;
                    }
                }
            }
            else    // タップ
            {
                // A tap in the tutorial only ends the gesture; special panels are not handled
                // here.
                ClearTouchInfo();
            }
        }

        return false;
    }

    /// <summary>
    /// Resets the gesture fields shared by both input checks.
    /// </summary>
    void ClearTouchInfo()
    {
        m_TouchingPanel = null;
        m_TouchMoving = false;
        m_MovingDistance = Vector2.zero;
    }

    public override void Exit()
    {
        // Destroys whichever created objects exist when the tutorial state is left.
        if (finger_icon != null)
        {
            GameObject.Destroy(finger_icon);
        }
        if (four_panel != null)
        {
            GameObject.Destroy(four_panel);
        }
        if (five_panel != null)
        {
            GameObject.Destroy(five_panel);
        }
    }
}
