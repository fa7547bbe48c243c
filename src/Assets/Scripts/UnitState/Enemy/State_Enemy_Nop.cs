using UnityEngine;

/// <summary>
/// なんもしてない
/// </summary>
public class State_Enemy_Nop : State<Enemy>
{
}
