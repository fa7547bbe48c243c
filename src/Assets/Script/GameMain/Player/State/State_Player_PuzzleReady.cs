/*
 * Puzzle start state. Enter puts the player back at the default position and rotation and resets
 * HP and experience, and Start turns on the circle shadow and moves to WAIT.
 */
using UnityEngine;

public class State_Player_PuzzleReady : State<Player> {
	
	/// <summary>
	/// パズル開始
	/// </summary>
	public override void Enter () {
		Transform owner_transform = owner.GetTransform();
		
		owner_transform.localPosition = owner.default_position;
		owner_transform.localRotation = owner.default_rotation;
		
		// Paramの初期化
		owner.InitializeParam();
	}
	
	/// <summary>
	/// 開始
	/// </summary>
	private void Start() {
		CircleShadow shadow = owner.GetComponent<CircleShadow>();
		if( shadow!=null ) {
			shadow.SetShadowActive( true );
		}
		
		owner.ChangeState( Player.STATE.WAIT );
	}
}
