/*
 * Runs the player's idle state during battle. Enter stops the map scroll. The Start coroutine then
 * checks every 0.2 seconds for a queued special attack or a full attack gauge and switches to the
 * matching state.
 */
using UnityEngine;
using System.Collections;

public class State_Player_Wait : State<Player>
{
    public override void Enter()
    {
        MapController map_controller = EL_Singleton<MapController>.GetInstance();
        if (map_controller != null)
        {
            map_controller.RequestScroll(false);
        }
    }

    /// <summary>
    /// The checks run in a fixed priority order: fire, ice, thunder, cure, then the normal attack.
    /// Only one request is used each time this state is entered, so queued requests run one after
    /// another.
    /// </summary>
    IEnumerator Start()
    {
        BattleController battle_controller = EL_Singleton<BattleController>.GetInstance();
        while (true)
        {
            //GUIの表示中は動けない
            if (EL_Singleton<GUIManager>.GetInstance().CheckPause())
            {
                //暫く待って再チェック
                yield return new WaitForSeconds(0.2f);
                continue;
            }

            if ( battle_controller.RequestFireSPCount > 0)
            {
                owner.ChangeState(Player.STATE.FIRE_ATTACK);
                // This still runs after ChangeState, because Unity destroys this component only at
                // the end of the frame.
                --battle_controller.RequestFireSPCount;
                break;
            }
            else if (battle_controller.RequestIceSPCount > 0)
            {
                owner.ChangeState(Player.STATE.ICE_ATTACK);
                --battle_controller.RequestIceSPCount;
                break;
            }
            else if (battle_controller.RequestThunderSPCount > 0)
            {
                owner.ChangeState(Player.STATE.THUNDER_ATTACK);
                --battle_controller.RequestThunderSPCount;
                break;
            }
            else if (battle_controller.RequestCureSPCount > 0)
            {
                owner.ChangeState(Player.STATE.CURE);
                --battle_controller.RequestCureSPCount;
                break;
            }
            else if (battle_controller.PlayerAttackGauge.IsOverLimit())
            {
                // The attack gauge is not reset here.
                owner.ChangeState(Player.STATE.BATTLE);
                break;
            }

            yield return new WaitForSeconds(0.2f);
        }
    }
}
