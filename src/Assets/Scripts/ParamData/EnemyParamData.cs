/*
 * Per-level enemy stats asset. lv_param holds one entry per level, and each getter turns a 1-based
 * level into a 0-based index and returns one field of that entry.
 */
using UnityEngine;

public class EnemyParamData : DataClassBase
{
	//===========================================================================
	// レベルに依存する情報
	//===========================================================================
	[System.Serializable]
	public class InnerClass
	{
		/// <summary>
		/// Defaults used for entries not set in the asset.
		/// </summary>
		public int attack_power = 1;
		public int disp_lv = 1;
		public int hp = 10;
		public float attack_interval = 10.0f;
		public int exp = 1;
	}
	
	//===========================================================================
	// データ
	//===========================================================================
	[SerializeField]
	private InnerClass[] lv_param;
	
	//===========================================================================
	// LVを指定すると現在の表示用のレベルを渡す
	//===========================================================================
	public int GetDispLV(int lv)
	{
		// Level 1 reads lv_param[0]; lv must be between 1 and lv_param.Length.
		int target_num = lv - 1;
		return lv_param[target_num].disp_lv;
	}

	//===========================================================================
	// LVを指定すると与えるダメージ量を渡す
	//===========================================================================
	public int GetAttackPoint(int lv)
	{
		// Same 1-based indexing as the other getters, for example level 3 reads lv_param[2].
		int target_num = lv - 1;
		return lv_param[target_num].attack_power;
	}

	//===========================================================================
	// LVを指定するHPを返す
	//===========================================================================
	public int GetHP(int lv)
	{
		// Enemy.Initialize uses this value as the starting HP.
		int target_num = lv - 1;
		return lv_param[target_num].hp;
	}

	//===========================================================================
	// 倒した時に得られる経験値を返す
	//===========================================================================
	public int GetExp(int lv)
	{
		int target_num = lv - 1;
		return lv_param[target_num].exp;
	}

	//===========================================================================
	// 攻撃間隔を返す
	//===========================================================================
	public float GetAttackInterval(int lv)
	{
		// Read through Enemy.AttackInterval.
		int target_num = lv - 1;
		return lv_param[target_num].attack_interval;
	}
}
