/*
 * Death state. Enter resets the defeat chain and attack gauge, stops scrolling, starts the Dead
 * animation and drops every puzzle panel. Update tells the BattleController GAME_OVER once the
 * Dead animation has almost finished.
 */
using UnityEngine;

public class State_Player_Dead : State<Player> {
	
	private Animator animator;
	
	private AnimatorStateInfo state_info;
	
	private int dead_animation_state_hash = Animator.StringToHash("Base Layer.Dead");
	
	/// <summary>
	/// キャラが死んだ時の状態開始
	/// </summary>
	public override void Enter () {
		
		// 倒した敵の数のリセット
		BattleController battle_controller = EL_Singleton<BattleController>.GetInstance();
		// Either controller may be absent; each reset runs only when its controller exists.
		if(battle_controller!=null) {
			battle_controller.DefeatEnemyChainNum = 0;
			battle_controller.PlayerAttackGauge.ClearValue();
		}
		
		
		MapController controller = EL_Singleton<MapController>.GetInstance();
		if( controller!=null ) {
			controller.RequestScroll(false);
		} 
		// 死ぬぞ
		animator = owner.GetAnimator();
		animator.SetBool("Dead",true);
		
		// パズルコントローラにつないだ、パネルコントローラを使う
		EL_Singleton<PuzzleController>.GetInstance().PanelController.FallAllPanel();
	}
	
	/// <summary>
	/// 毎フレーム呼ばれる
	/// </summary>
	private void Update() {
		state_info = animator.GetCurrentAnimatorStateInfo(0);
		
		 // Requires both the Dead state hash and at least 99 percent played, so GAME_OVER is not
		 // sent while the animator is still moving into Dead.
		 if( state_info.nameHash==dead_animation_state_hash && state_info.normalizedTime>=0.99f ) {
		    // 戦闘が終わったことを伝える
			EL_Singleton<BattleController>.GetInstance().ChangeState(BattleController.STATE.GAME_OVER);
		}
	}
	
	/// <summary>
	/// キャラが死んだ時の状態終了
	/// </summary>
	public override void Exit ()
	{
		animator.SetBool("Dead",false);
	}
}
