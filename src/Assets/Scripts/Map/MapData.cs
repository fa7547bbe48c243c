using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// マップデータクラス
/// </summary>
public class MapData : DataClassBase
{
	public int sky_no;

	/// <summary>
	/// BGM再生用
	/// </summary>
	public int bgm_no;

    /// <summary>
    /// 地図（道）種類
    /// </summary>
    public int road_no;

	/// <summary>
	/// 開始ブロック位置
	/// </summary>
	public int start_no;

	/// <summary>
	/// ゴールに必要な討伐数
	/// </summary>
	public int clear_enemy_num;
	
	[System.Serializable]
	public class BlockData
	{
		public int background_no;
		
		public Enemy.KIND enemy_no;

        public bool boss_alert;			// ボスアラートの発生有無

		public int enemy_lv = 1;			// 敵のレベル
			
	};
	
	/// <summary>
	/// Entries are read from index start_no - 2, so start_no must be at least 2. Entries must
	/// extend three past the last counted enemy block.
	/// </summary>
	public List<BlockData> data = new List<BlockData>();
}
