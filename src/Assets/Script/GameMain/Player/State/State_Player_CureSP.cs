/*
 * Special heal state. Enter plays the Cure animation, vibrates the device and spawns the cure
 * effect with its sound. Start then waits in a coroutine for the Cure animator state before
 * healing.
 */
using UnityEngine;
using System.Collections;

public class State_Player_CureSP : State<Player> {
	
	private string cure_state = "Cure";
	private int cure_state_name_hash = Animator.StringToHash( "Base Layer.Cure" );
	
	private Enemy enemy;
	private Animator animator;
	
	private bool cure_effect;
	
	/// <summary>
	/// 必殺回復の開始
	/// </summary>
	public override void Enter () {
		animator = owner.GetAnimator();
		animator.SetBool(cure_state, true);
		//振動させる
		Common.Vibrate();
		
		//エフェクトを発生させる
		EL_Singleton<EffectManager>.GetInstance().Create(EffectManager.TYPE.BATTLE_CURE_SP, owner.GetTransform().position);
		//エフェクト発生時のSE
		SoundManager.PlaySE("BATTLE_CURE_SP", -1.0f);
		
	}
	
	private IEnumerator Start() {
		while( true ) {
			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
			if( info.nameHash != cure_state_name_hash ) {
				yield return null;
				continue;
			}
			if( info.normalizedTime > 0.8f ) {
				// Past 80 percent of the animation, the player heals a third of max HP before the
				// cure rate is applied (100 max gives 33), then returns to WAIT.
				owner.CureHP(owner.MaXHP/3);
				owner.ChangeState(Player.STATE.WAIT);
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// 必殺回復を終了
	/// </summary>
	public override void Exit ()
	{
		animator.SetBool(cure_state, false);
	}
}
