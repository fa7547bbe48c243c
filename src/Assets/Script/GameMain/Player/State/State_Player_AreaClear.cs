/*
 * Plays the area clear animation and, once the animator reaches Base Layer.AreaOut, slides the
 * player 8 units forward on local z over 1.2 seconds, then asks the BattleController to check the
 * next area. Start polls every frame as a coroutine, and Exit clears the AreaClear flag.
 */
using UnityEngine;
using System.Collections;

public class State_Player_AreaClear : State<Player> {
	private string area_clear_value = "AreaClear";
	
	public override void Enter () {
		Animator animator = owner.GetAnimator();
		animator.SetBool(area_clear_value,true);
	}
	
	private IEnumerator Start(){
		
		Animator animator = owner.GetAnimator();
		while( true ) {
			//備考
			//ここからアニメーションの速さを遅くしても別ステートにする必要はなくなる
			int area_out_state_hash = Animator.StringToHash("Base Layer.AreaOut");
			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
			if( info.nameHash==area_out_state_hash ) {
				
				// iTween calls OnCompleteMoveToOutOfArea by its name, so renaming that method
				// breaks the callback.
				iTween.MoveAdd(
					owner.gameObject,
					iTween.Hash(
						"z", 8.0f,
						"islocal", true,
						"time",1.2f,
						"easetype",iTween.EaseType.easeInQuad
						,"oncomplete","OnCompleteMoveToOutOfArea"
					)
				);
			    break;
			}
			
			yield return null;
		}
	}
	
	private void OnCompleteMoveToOutOfArea(){
		EL_Singleton<BattleController>.GetInstance().ChangeState( BattleController.STATE.CHECK_NEXT_AREA );
	}
	
	/// <summary>
	///  Update this instance.
	/// </summary>
	private void Update() {
		
	}
	
	/// <summary>
	///  エリアクリア終了
	/// </summary>
	public override void Exit ()
	{
		Animator animator = owner.GetAnimator();
		animator.SetBool(area_clear_value,false);
	}
}
