/*
 * Holds the whole game save as one serializable SaveField instance in a static field. Load
 * replaces it from PlayerPrefs under "SaveData" plus Property.SaveVersion(), keeping the current
 * instance when nothing deserializes, and Save writes it back and flushes. Initialize loads and
 * then applies the saved screen-lock setting through Native. The static helpers read and write
 * save_field, clamping counters to their limits and keeping per-stage best records in 6×10 arrays
 * indexed [chapter, stage]. Nothing persists until Save is called.
 */
using UnityEngine;
using System;
using System.Linq;

/****
 * 
 * This class doesn't inherit singleton.
 * If you add the class SaveData at GameObject easily, exchange this class from singleton. 
 * 
 * ********/
public static class SaveData
{
	public const int MAX_INVITE_NUM = 5;
	public const int PRESENT_DRINK_NUM = 1;
	public const string BOOT_SERVER_TIME = "BootServerTime";
    public const int TotalMaxExp = 9999999;
    public const int TotalMaxPoint = 9999999;
	public const int RankingMaxPoint = 99999999;
    public const int MaxLevel = 100;
    public const int MaxDrink = 99;
	public const int CommandPointMinutes = 7;
	public const int CommandPointMax = 5;
	public const int MagazineInviteMax = 10;

    /// <summary>
    /// Every field has an initializer, so a fresh instance is the new-game state. last_time and
    /// last_loding_data take the clock reading at construction.
    /// </summary>
    [Serializable]
    public class SaveField
    {
        const int CHAPTER_FLAG_MAX_NUM = 6;
        const int STAGE_FLAG_MAX_NUM = 10;

        /* alsatro_native.plugin relation */
        public bool review_flag = false;
        public int total_invite_count = 0;
        public int current_invite_count = 0;
        public bool invite_flag = false;
        public bool invite_id_inputed = false;
        public int last_invite_count = 0;
        public bool pay_user = false;

        // ゲーム再開時のチェック用
        public DateTime last_time = DateTime.Now;
        public DateTime last_loding_data = DateTime.Now;					// ロード終了時刻 → GameScene Pause時の判定用
        public int login_count = 1;
        public bool[] login_bonus_flag = new bool[8];

        // 設定
        public bool bgm_enable = true;						// BGM状態
        public bool env_enable = true;						// 環境音状態
        public bool se_enable = true;						// SE状態
        public bool vibrate_enable = true;					// バイブ有効状態
        public bool screenlock_enable = true;				// スクリーンロック有効状態

        // ゲーム結果
        public string user_name = string.Empty;				// ユーザー名
        public int ranking_point = 0;
        public bool name_flag = false;
        public string ranking_date_time = string.Empty;
		



        // パソコンレベル
        public int level = 0;								// 現在のレベル
        public int exp = 0;									// 経験値
        public int stone_num = 0;

        // チャプター関連データ
        public int chapter_no = 0;							// 現在のチャプター数
        public bool[] chapter_unlock = Enumerable.Repeat(false, CHAPTER_FLAG_MAX_NUM).ToArray();					// チャプターが開放されているか

        // ステージ関連データ
        public int stage_no = 0;							// 現在のステージ数
        public bool[,] stage_unlock = new bool[CHAPTER_FLAG_MAX_NUM,STAGE_FLAG_MAX_NUM];			// ステージが解放されているか
        public bool[,] stage_clear = new bool[CHAPTER_FLAG_MAX_NUM,STAGE_FLAG_MAX_NUM];			// ステージをクリア済みか
        public bool[,] stage_new_visible = new bool[CHAPTER_FLAG_MAX_NUM,STAGE_FLAG_MAX_NUM];	// 新着表示が必要か
        public int[,] stage_high_score = new int[CHAPTER_FLAG_MAX_NUM,STAGE_FLAG_MAX_NUM];		// ステージスコアのBEST記録
        public int[,] stage_high_combo = new int[CHAPTER_FLAG_MAX_NUM,STAGE_FLAG_MAX_NUM];		// ステージコンボのBEST記録
        public int[,] stage_high_time = new int[CHAPTER_FLAG_MAX_NUM,STAGE_FLAG_MAX_NUM];		// ステージクリアタイムのBEST記録
        public TUTORIAL_PROGRESS tutorial_progress = TUTORIAL_PROGRESS.NONE;				// チュートリアルの進行状況

		// 育成論データ関連
		public bool openingFlag = false;					// オープニングを見たか
		public bool endingFlag = false;						// エンディングを見たか
		/// <summary>
		/// Starts full at CommandPointMax (5). SetCommandPoint keeps it within 0..5.
		/// </summary>
		public int command_point = CommandPointMax;						// 命令できる回数 <- 7分経過で1回復
		public bool[] magazine_invite = new bool[MagazineInviteMax];
		public bool completeFlag = false;
		public bool drinkrewardFlag = false;
		
		// コンストラクタ
		public SaveField()
		{
			// Fills all 6×10 slots. Every stage is marked as new, and best time starts at 9999 so
			// that SetStageHighTime accepts any lower time.
			for (int i = 0; i < CHAPTER_FLAG_MAX_NUM; i++)
			{
				for (int j = 0; j < STAGE_FLAG_MAX_NUM; j++)
				{
					stage_unlock[i,j] = false;
					stage_clear[i,j] = false;
					stage_new_visible[i,j] = true;
					stage_high_score[i,j] = 0;
					stage_high_combo[i,j] = 0;
					stage_high_time[i,j] = 9999;
				}
			}

			// レベル0のステージは開放
			chapter_unlock[0] = true;
			stage_unlock[0,0] = true;
		}

    }
    
    // セーブデータ
    public static SaveField save_field = new SaveField();
  	/// <summary>
  	/// Starts true. SetLock and GetLock only store and return it.
  	/// </summary>
  	private static bool m_Lock = true;

    public static void Initialize()
    {
		Load();
		if (save_field.screenlock_enable) {
			Native.setScreenLockMode(true);
		}else{
			Native.setScreenLockMode(false);
		}
    }
	
    public static void SetLock(bool flag) {
        m_Lock = flag;
    }
    
    public static bool GetLock() {
        return m_Lock;
    }
    
    public static bool Save()
    {
		if (Property.debugLog) {
			Debug.Log ("!!!!Save!!!!");
		}
		// The key includes the save version, so a different Property.SaveVersion() reads and
		// writes a separate entry.
		SerializeHelper.Serialize<SaveField>("SaveData"+Property.SaveVersion(),SaveData.save_field);
		PlayerPrefs.Save ();
		

        return true;
    }
    
    public static bool Load()
    {
		// Returns true even when nothing was found; save_field then keeps its defaults.
		SaveField sf = SerializeHelper.Deserialize<SaveField>("SaveData"+Property.SaveVersion());
		if (sf != null) {
			save_field = sf;
		}
		return true;
    }

	/// <summary>
	/// Zeroes ranking_point once the boot date passes the saved date, and stores the new date. The
	/// date is written and read with InvariantCulture so the parse matches the format.
	/// </summary>
	public static void resetRankingPoint() {
		DateTime nowtime = Native.GetApplicationBootTime();
		string prevDateTime = save_field.ranking_date_time;

		// 比較するnowtimeが無いのでスキップ
		if (nowtime == DateTime.MinValue) {
			if (Native.IsNativeTimeReceived()) {
				return;
			}
			return;
		}

		// ranking_date_timeが初期値なら現在時刻で初期化
		if (prevDateTime.Equals(string.Empty)) {
			save_field.ranking_date_time = nowtime.ToString(System.Globalization.CultureInfo.InvariantCulture);
			return;
		}

		// DateTime比較
		DateTime prevtime = DateTime.Parse(prevDateTime, System.Globalization.CultureInfo.InvariantCulture);
		// Any later component counts: saved on the 31st, now the 1st of the next month, the day
		// test fails but the month test passes, so the point resets.
		if(nowtime.Day > prevtime.Day || nowtime.Month > prevtime.Month || nowtime.Year > prevtime.Year){
			save_field.ranking_date_time = nowtime.ToString(System.Globalization.CultureInfo.InvariantCulture);
			save_field.ranking_point = 0;
		}
	}

    public static void AddLevel(int addPoint, int max = MaxLevel)
    {
        int point = save_field.level + addPoint;
        SetLevel(point,max);

    }
    /// <summary>
    /// Clamps to 0..max-1, so with MaxLevel 100 the highest stored level is 99. AddLevel(5) at
    /// level 97 gives 99.
    /// </summary>
    public static void SetLevel(int point, int max = MaxLevel)
    {
        if(point < 0){
            point =0;
        }
        if(point >= max)
        {
            point = max-1;
        }
        save_field.level = point;
    }

    public static void AddExp(int addPoint, int max = TotalMaxExp)
    {
        int point = save_field.exp + addPoint;
        SetExp(point,max);
        
    }
    /// <summary>
    /// Unlike SetLevel, the upper bound is inclusive: exp may equal max.
    /// </summary>
    public static void SetExp(int point , int max = TotalMaxExp)
    {
        if(point < 0){
            point =0;
        }
        if(point > max)
        {
            point = max;
        }
        save_field.exp = point;
    }
    
    public static void AddDrink(int addPoint, int max = MaxDrink)
    {
        int point = save_field.stone_num + addPoint;
        SetDrink(point,max);
        
    }
    /// <summary>
    /// stone_num is the drink count, clamped to 0..MaxDrink (99).
    /// </summary>
    public static void SetDrink(int point , int max = MaxDrink)
    {
        if(point < 0){
            point =0;
        }
        if(point > max)
        {
            point = max;
        }
        save_field.stone_num = point;
    }

	public static int GetDrink(){
		return save_field.stone_num;
	}

	/// <summary>
	/// Only a strictly higher score replaces the record, and true reports that it did. Indexes
	/// outside 6×10 throw IndexOutOfRangeException.
	/// </summary>
	public static bool SetStageHighScore(int chapter, int stage, int score)
	{
		int beforeScore = GetStageHighScore(chapter, stage);
		
		if (beforeScore < score)
		{
			save_field.stage_high_score[chapter, stage] = score;
			return true;
		}
		return false;
	}
	
	public static int GetStageHighScore(int chapter, int stage)
	{
		return save_field.stage_high_score[chapter, stage];
	}
	
	/// <summary>
	/// Same rule as SetStageHighScore, applied to combos.
	/// </summary>
	public static bool SetStageHighCombo(int chapter, int stage, int combo)
	{
		int beforeCombo = save_field.stage_high_combo[chapter, stage];
		
		if (beforeCombo < combo)
		{
			save_field.stage_high_combo[chapter, stage] = combo;
			return true;
		}
		return false;
	}
	
	public static int GetStageHighCombo(int chapter, int stage)
	{
		return save_field.stage_high_combo[chapter, stage];
	}
	
	/// <summary>
	/// Lower is better here: a time replaces the record only if it is strictly below it.
	/// </summary>
	public static bool SetStageHighTime(int chapter, int stage, int time)
	{
		int beforeTime = save_field.stage_high_time[chapter, stage];
		
		if (beforeTime > time)
		{
			save_field.stage_high_time[chapter, stage] = time;
			return true;
		}
		return false;
	}
	
	public static int GetStageHighTime(int chapter, int stage)
	{
		return save_field.stage_high_time[chapter, stage];
	}

	// コマンドポイント加算
	public static void AddCommandPoint(int point) {
		SetCommandPoint(GetCommandPoint() + point);
	}

	// コマンドポイント設定
	public static void SetCommandPoint(int point) {
		if (point < 0) {
			point = 0;
		}		
		if (point > CommandPointMax) {
			point = CommandPointMax;
		}
		save_field.command_point = point;
	}

	// コマンドポイント取得
	public static int GetCommandPoint() {
		return save_field.command_point;
	}

	// ランキングポイント加算
	public static void AddRankingPoint(int point) {
		SetRankingPoint(GetRankingPoint() + point);
	}
	
	// ランキングポイント設定
	public static void SetRankingPoint(int point) {
		if (point < 0) {
			point = 0;
		}		
		if (point > RankingMaxPoint) {
			point = RankingMaxPoint;
		}		
		save_field.ranking_point = point;
	}	
	
	// ランキングポイント取得
	public static int GetRankingPoint() {
		return save_field.ranking_point;
	}	

    // チュートリアルの進行状況
    public enum TUTORIAL_PROGRESS
    {
        NONE = 0,
        PUZZLE = 1,
        /// <summary>
        /// Implicitly 2, one past the last real step.
        /// </summary>
        MAX_NUM,
    }
}
