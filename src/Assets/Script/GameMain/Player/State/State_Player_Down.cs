/*
 * Knock-down state. Enter sets the battle to GAME_OVER, stops scrolling, and tweens the player
 * back to default_position over 2.5 seconds while scrolling the ground by the same x distance. It
 * then sets the battle to WAIT, and the tween's completion returns the player to WAIT.
 */
using UnityEngine;

public class State_Player_Down : State<Player> {
	
	public void OnCompleteDownMove() {
		owner.ChangeState(Player.STATE.WAIT);	
	}
	
	public override void Enter () {
		MapController controller = EL_Singleton<MapController>.GetInstance();
		BattleController battle_controller = EL_Singleton<BattleController>.GetInstance();
		// ステイト変更
		battle_controller.ChangeState( BattleController.STATE.GAME_OVER );
		controller.RequestScroll(false);
		
		// 転がる
		iTween.MoveTo(
			this.gameObject,
			iTween.Hash(
				"position", owner.default_position,
				"islocal", true,
				"time",2.5f,
				"oncomplete","OnCompleteDownMove"
			)
		);
		// The scroll distance is default x minus current x: at x 1 this is -3 - 1 = -4.
		controller.ScrollGround( owner.default_position.x - owner.GetTransform().position.x , null );
		battle_controller.ChangeState( BattleController.STATE.WAIT );
	}
	
}
