/*
 * Holds the ResultLose animator flag true for as long as the state lasts.
 */
using UnityEngine;

public class  State_Player_ResultLose: State<Player>{
    //-------------------Method-------------------
	//ステート開始
	//ResultLoseキーをtrueにする
	public override void Enter(){
		owner.GetAnimator().SetBool("ResultLose",true);
	}
	
	//ステート終了
	//ResultLoseキーをfalseにする
	public override void Exit(){
		owner.GetAnimator().SetBool("ResultLose",false);
	}
}
