/*
 * Damage state that sets the animator's Damage flag on entry, returns to WAIT on its first update
 * and clears the flag on exit.
 */
using UnityEngine;

/// <summary>
/// ダメージ
/// </summary>
public class State_Enemy_Damage : State<Enemy>
{
	private Animator animator;

	public override void Enter()
	{
		animator = owner.GetAnimator();
		animator.SetBool("Damage", true);
	}

	void Update()
	{
		owner.ChangeState(Enemy.STATE.WAIT);
	}

	public override void Exit()
	{
		animator.SetBool("Damage", false);
	}
}
