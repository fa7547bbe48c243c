using UnityEngine;

public class State_Player_Damage : State<Player> {
	
	private Animator animator;
	
	/// <summary>
	/// ダメージの開始
	/// </summary>
	public override void Enter () {
		animator = owner.GetAnimator();
		animator.SetBool("Damage", true);
		
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update() {
		// Switches to WAIT on the first Update, so Damage stays true for about one frame.
		owner.ChangeState( Player.STATE.WAIT );
	}
	
	/// <summary>
	/// ダメージの終了
	/// </summary>
	public override void Exit ()
	{
		animator.SetBool("Damage", false);
	}
}
