/*
 * Waiting state that checks every 0.2 seconds, and switches to BATTLE once the battle's enemy
 * attack gauge is over its limit. While the game is paused it only waits, and while the enemy's HP
 * is 0 it rechecks every frame without attacking.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 待機中
/// </summary>
public class State_Enemy_Wait : State<Enemy>
{
	private BattleController battle_controller;

	//===========================================================================
	// 初期化
	//===========================================================================
	public override void Enter()
	{
		// The Start loop reads this controller on every pass.
		battle_controller = EL_Singleton<BattleController>.GetInstance();
	}

	//===========================================================================
	// 開始
	//===========================================================================
	IEnumerator Start()
    {
        while(true)
		{
			// ポーズ中
			if(EL_Singleton<GUIManager>.GetInstance().CheckPause())
			{
				yield return new WaitForSeconds(0.2f);
				continue;
			}

			if(owner.CurrentHP == 0)
			{
				// A dead enemy never starts an attack; it keeps polling each frame.
				yield return null;
				continue;
			}

			if(battle_controller.EnemyAttackGauge.IsOverLimit())
			{
				owner.ChangeState(Enemy.STATE.BATTLE);
				// The loop ends because the state changed.
				break;
			}

			yield return new WaitForSeconds(0.2f);
		}
    }
}
