/*
 * Singleton holding stage, player and per-kind enemy data set in the inspector. Static accessors
 * return null when no instance exists, and Initialize asks the stage data to load itself.
 */
using UnityEngine;

public class GameData : EL_Singleton<GameData> {
	[SerializeField]
	private StageData stage_data;
	public static StageData StageData { 
		get{
			GameData instance = GameData.GetInstance();
			if(instance == null)  return null;
			return instance.stage_data;
		}
	}
	
	[SerializeField]
	private PlayerParamData player_data;
	public static PlayerParamData PlayerData { 
		get{
			GameData instance = GameData.GetInstance();
			if(instance == null)  return null;
			return instance.player_data;
		}
	}
	
	/// <summary>
	/// Indexed by Enemy.KIND and sized to its NUM count, so EnemyData expects a kind below NUM.
	/// </summary>
	[SerializeField]
	private EnemyParamData[] enemy_data = new EnemyParamData[(int)Enemy.KIND.NUM];
	
	public static EnemyParamData EnemyData(Enemy.KIND kind)
	{
		GameData instance = GameData.GetInstance();
		if(instance == null)  return null;
		return instance.enemy_data[(int)kind];
	}

	// ==================================
	// # Protected Functions
	// ==================================
	protected override void Initialize() {
		// 本番ロード
		if(stage_data != null) {
			// Skipped when no stage data is assigned.
			stage_data.Load();
		}
	}

}
