/*
 * Declares a puzzle state with no members of its own beyond the base state.
 */
using UnityEngine;

public class PuzzleState_Wait : State<PuzzleController>
{
}
