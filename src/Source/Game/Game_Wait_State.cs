/*
 * Idle state for WAIT; Enter and Update do nothing.
 */
using UnityEngine;

public class Game_Wait_State : State<GameManager> {

	public override void Enter()
	{

	}

	void Update()
	{

	}

}
