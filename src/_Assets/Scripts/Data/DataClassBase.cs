using UnityEngine;

// Base of the game's data assets (MessageData, StageData, PlayerParamData, EnemyParamData, MapData).
public class DataClassBase : ScriptableObject
{
}
