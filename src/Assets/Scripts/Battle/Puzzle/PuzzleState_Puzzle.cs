/*
 * Runs the main puzzle phase each frame. Unless paused, it first lets the panel controller settle
 * erased and falling panels and erase same-colour groups, then turns touch input into panel moves.
 * A touch grabs a panel, and finger movement is summed until it passes the owner's swipe limit on
 * one axis, which requests a move in that direction. Lifting the finger without an accepted move
 * counts as a tap: on a special panel this starts a trail towards the player whose callback raises
 * a battle counter. The three touch fields carry one gesture across frames, and ClearTouchInfo
 * resets them whenever a gesture ends or is abandoned.
 */
using System;
using UnityEngine;

public class PuzzleState_Puzzle : State<PuzzleController>
{
    /// <summary>
    /// Panel grabbed when the touch started; it is only meaningful while m_TouchMoving is true.
    /// </summary>
    Panel m_TouchingPanel = null;
    bool m_TouchMoving = false;
    /// <summary>
    /// Finger movement summed since the grab and compared against SwaipXLimit and SwaipYLimit.
    /// </summary>
    Vector2 m_MovingDistance = Vector2.zero;
    public Vector2 MovingDistance { get { return m_MovingDistance; } }

    /// <summary>
    /// Runs on every entry into this state, so each puzzle phase starts counting chains from a
    /// fresh maximum.
    /// </summary>
    public override void Enter()
    {
        // 連鎖数のリセット.
        owner.ResetMaxChainNum();
    }

    /// <summary>
    /// Board settling runs before input, so a swipe in this frame acts on the board after this
    /// frame's falls and erasures.
    /// </summary>
    void Update()
    {
        // ポーズ状態をチェック
        if (GUIManager.GetInstance().CheckPause())
        {
            // Nothing is cleared while paused, so a gesture that was already under way can
            // continue after the pause if the finger is still down.
            return;
        }

        // 揃ったパネルの処理.
        owner.PanelController.DestroyErasedPanelAndFallPanel();

        // 同色パネルを消す.
        owner.PanelController.EraseSameColorPanel();

        // タッチチェック＆パネル行入替.
        CheckTouchAndMoveLine();
    }

    void CheckTouchAndMoveLine()
    {
        // AUTOチェック
        if (!Property.release && DebugMenu.GetFlag("AUTO"))
        {
            // Debug auto-play scans only the cells whose column is at least stX and whose row is
            // at least stY, trying DOWN, UP, LEFT and RIGHT on each one. The first accepted move
            // ends input handling for this frame; if no move is accepted, the real touch is read
            // as usual.
            int stX = UnityEngine.Random.Range(0, PanelController.GRID_WIDTH);
            int stY = UnityEngine.Random.Range(0, PanelController.GRID_HEIGHT);
            for (int i = stX; i < PanelController.GRID_WIDTH; ++i)
            {
                for (int j = stY; j < PanelController.GRID_HEIGHT; ++j)
                {
                    if (owner.PanelController.RequestMovePanel(new PanelIndex(i, j), PanelController.MOVE_DIRECTION.DOWN))
                    {
                        return;
                    }
                    if (owner.PanelController.RequestMovePanel(new PanelIndex(i, j), PanelController.MOVE_DIRECTION.UP))
                    {
                        return;
                    }
                    if (owner.PanelController.RequestMovePanel(new PanelIndex(i, j), PanelController.MOVE_DIRECTION.LEFT))
                    {
                        return;
                    }
                    if (owner.PanelController.RequestMovePanel(new PanelIndex(i, j), PanelController.MOVE_DIRECTION.RIGHT))
                    {
                        return;
                    }
                }
            }
        }

        // 入力情報取得.
        EL_InputManager.Touch finger = new EL_InputManager.Touch();
        // Losing the touch abandons any gesture in progress, so the next touch starts a fresh
        // grab.
        if (EL_InputManager.GetTouch(ref finger) == false)
        {
            ClearTouchInfo();
            return;
        }

        // タッチ中入替チェック.
        if (!m_TouchMoving)
        {
            // タッチを開始したパネルを取得.
            Panel panel = owner.getHitPanel();
            // The grab frame only records the panel; movement is summed from the following frames
            // on.
            if (panel != null)
            {
                // エフェクト再生中は無視.
                if (panel.EraseState != Panel.ERASE_STATE.NORMAL)
                {
                    // A panel that is still being erased cannot be grabbed, and the check repeats
                    // on the next frame while the finger stays down.
                    return;
                }

                // 移動可能なパネルかのチェック.
                if (panel.Type != Panel.TYPE.BLANK)
                {
                    // Blank panels are never grabbed, so a touch on a blank cell starts no
                    // gesture.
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
                // The larger axis wins; when absX equals absY neither branch fires and the
                // distance keeps growing. Example: a summed distance of (-40, 10) with SwaipXLimit
                // at 30 gives absX 40 ≥ 30 and 40 > 10, so LEFT is requested.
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

                    // If the controller refuses the move, the gesture stays open and keeps
                    // summing, so a later frame retries with the larger distance.
                    if (owner.PanelController.RequestMovePanel(m_TouchingPanel.Index, dir))
                    {
                        ClearTouchInfo();
                        SoundManager.PlaySE("PUZZLE_SLIDE");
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
                    }
                }
            }
            else    // タップ
            {
                // SPパネル判定
                if (Panel.TYPE.MAX_NORMAL_PANEL_NUM <= m_TouchingPanel.Type)
                {
                    // Reached when the finger lifts before any move was accepted. Types ordered at
                    // or after MAX_NORMAL_PANEL_NUM count as special panels, and their hit effect
                    // is placed 3 units lower on z than the panel.
                    Panel panel = m_TouchingPanel;
                    Vector3 toPosition = panel.transform.position + new Vector3(0f, 0f, -3f);
                    EffectManager effman = EffectManager.GetInstance();
                    if (panel.Type != Panel.TYPE.BLANK)
                    {
                        effman.Create(EffectManager.TYPE.PUZZLE_HIT_SP, toPosition);
                        SoundManager.PlaySE("PUZZLE_SP_PANEL");
                    }

                    // プレイヤーの位置を基準にエフェクトを出す。
                    Vector3 uiPos = BattleController.GetInstance().GetPlayer().GetTransform().position + new Vector3(0f, 1f, 0f);
                    // Trails start from the panel shifted by fromPos and end one unit above the
                    // player.
                    Vector3 fromPos = new Vector3(0f, 0f, -2f);

                    // SPパネルを消した時の処理
                    switch (panel.Type)
                    {
                        // Every special case follows the same pattern: only a panel still in
                        // NORMAL erase state gets a trail whose callback raises the matching
                        // BattleController request counter, and is then erased with a cubic
                        // ease-in. A special type without a case gets only the hit effect and
                        // sound.
                        case Panel.TYPE.FIRE_SP:
                            {
                                if (panel.EraseState == Panel.ERASE_STATE.NORMAL)
                                {
                                    toPosition = panel.transform.position + fromPos;
                                    effman.Create(EffectManager.TYPE.PUZZLE_TRAIL_SP,
                                        new EffectParam(toPosition, uiPos, (erase_type, arg2) => { BattleController.GetInstance().RequestFireSPCount++; }));
                                    panel.Erase(0.3f, 0.3f, iTween.EaseType.easeInCubic);
                                }
                            }
                            break;
                        case Panel.TYPE.ICE_SP:
                            {
                                if (panel.EraseState == Panel.ERASE_STATE.NORMAL)
                                {
                                    toPosition = panel.transform.position + fromPos;
                                    effman.Create(EffectManager.TYPE.PUZZLE_TRAIL_SP,
                                        new EffectParam(toPosition, uiPos, (erase_type, arg2) => { BattleController.GetInstance().RequestIceSPCount++; }));
                                    panel.Erase(0.3f, 0.3f, iTween.EaseType.easeInCubic);
                                }
                            }
                            break;
                        case Panel.TYPE.THUNDER_SP:
                            {
                                if (panel.EraseState == Panel.ERASE_STATE.NORMAL)
                                {
                                    toPosition = panel.transform.position + fromPos;
                                    effman.Create(EffectManager.TYPE.PUZZLE_TRAIL_SP,
                                        new EffectParam(toPosition, uiPos, (erase_type, arg2) => { BattleController.GetInstance().RequestThunderSPCount++; }));
                                    panel.Erase(0.3f, 0.3f, iTween.EaseType.easeInCubic);
                                }
                            }
                            break;
                        case Panel.TYPE.CURE_SP:
                            {
                                if (panel.EraseState == Panel.ERASE_STATE.NORMAL)
                                {
                                    toPosition = panel.transform.position + fromPos;
                                    effman.Create(EffectManager.TYPE.PUZZLE_TRAIL_SP,
                                        new EffectParam(toPosition, uiPos, (erase_type, arg2) => { BattleController.GetInstance().RequestCureSPCount++; }));
                                    panel.Erase(0.3f, 0.3f, iTween.EaseType.easeInCubic);
                                }
                            }
                            break;
                    }
                }

                // Every release ends the gesture, whether or not a special panel was handled.
                ClearTouchInfo();
            }
        }
    }

    /// <summary>
    /// Resets the gesture; it is called on release, when the touch is lost and after every accepted
    /// move.
    /// </summary>
    void ClearTouchInfo()
    {
        m_TouchingPanel = null;
        m_TouchMoving = false;
        m_MovingDistance = Vector2.zero;
    }
}
