/*
 * Player state with no behaviour of its own beyond the base hooks.
 */
using UnityEngine;

public class State_Player_StageSelect : State<Player> {

	void Start () 
	{
	}
	
	void Update () 
	{
	
	}
}
