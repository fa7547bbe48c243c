/*
 * Holds the ResultWin animator flag true for as long as the state lasts.
 */
using UnityEngine;

public class  State_Player_ResultWin: State<Player>{
    //-------------------Method-------------------
	
	//ステート開始
	//ResultWinキーをtrueにする
	public override void Enter(){
		owner.GetAnimator().SetBool("ResultWin",true);
	}
	
	//ステート終了
	//ResultWinキーをfalseにする
	public override void Exit(){
		owner.GetAnimator().SetBool("ResultWin",false);
	}
}
