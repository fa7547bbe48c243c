/*
 * Singleton that runs the game's top-level flow. It loads and saves SaveData, owns the state
 * machine, turns the puzzle and battle scene roots on and off, and holds the stage and result
 * values that menus pass to each other. Each frame it turns elapsed wall-clock time into command
 * points. Its level, rank and star helpers read SaveData and the GameData tables. Initialize must
 * run before Start, because Start deactivates the objects Initialize finds by name and enters WAIT
 * through the state machine Initialize creates.
 */
using System;
using UnityEngine;

public class GameManager : EL_Singleton<GameManager> {

	public GameObject DebugMenuPrefab;

	/// <summary>
	/// Keys for state_manager; Initialize registers a state class for WAIT alone.
	/// </summary>
	public enum STATE
	{
		WAIT = 0,
		INIT,
		OPENING,
		TITLE,
		ENDING,
		STAGE_SELECT,
		GAME_PUZZLE,
		GAME_BATTLE,
		RESULT,
		RANKING,
		OPTION,
		HELP,
		CHARACTOR_EDIT,
		PARTY_EDIT,
		SHOP,
		QUEST,
		ACHIEVEMENT,
		NUM
	};

	/// <summary>
	/// Cap on invitations credited to the inviting player, also used for the remaining-invite
	/// count.
	/// </summary>
	const int INVITE_LIMIT = 5;

	private bool m_Pause;
	private GameObject m_PuzzleScene;
	private GameObject m_BattleScene;

	/// <summary>
	/// Milliseconds until command points are full, recomputed every frame by UpdateHitPointTime; 0
	/// while they are already full.
	/// </summary>
	private double m_HitPointTimeSpan;

	private int m_ChapterIndex;
	private int m_StageIndex;
	/// <summary>
	/// -1 means the last clear unlocked no new chapter.
	/// </summary>
	private int m_ChapterUnLockIndex = -1;

	//==================================
	//結果共有パラメータ
	//==================================
	private bool m_WinFlag;
	private int m_Score;
	private int m_Time;
	private bool m_NextFirstFlag;
	private bool m_NewRankFlag;
	private bool m_NewScoreFlag;
	private bool m_NewComboFlag;
	//==================================

	StateManager<STATE, GameManager> state_manager;

	protected override void Initialize()
	{
		if (!Property.release) {
			Instantiate(DebugMenuPrefab);
		}

		// SaveData must be initialized before the calls below read or reset it.
		SaveData.Initialize();
		SaveData.resetRankingPoint();
		int prevLv = 0;
		int nowLv = 0;
		// Converts experience stored since the last run into levels at startup; the reported old
		// and new levels are not used here.
		ExpApply(ref prevLv, ref nowLv);
		state_manager = new StateManager<STATE, GameManager>(this);
		state_manager.AddState(STATE.WAIT, typeof(Game_Wait_State));
		// GameObject.Find only returns active objects, so the roots are looked up here, before
		// Start deactivates them.
		m_PuzzleScene = GameObject.Find("PuzzleScene");
		m_BattleScene = GameObject.Find("BattleScene");
	}

	void Start() {
		SetBattleActive(false);
		SetPuzzleActive(false);
		EL_Singleton<GUIManager>.GetInstance().Open("Menu_Title", "Default");
		EL_Singleton<GUIManager>.GetInstance().Open("Menu_Common", "Default");
		ChangeState(STATE.WAIT);
	}

	/// <summary>
	/// Going to background saves through the quit path, with m_Pause set so the native process-kill
	/// call is skipped.
	/// </summary>
	void OnApplicationPause(bool iPause)
	{
		if (iPause)
		{
			m_Pause = true;
			OnApplicationQuit();
		}
	}

	/// <summary>
	/// Saves, or in debug builds with DATA_RESET wipes the save, then logs a page view whose path
	/// holds the paying flag, e.g. /P/True.
	/// </summary>
	void OnApplicationQuit()
	{
		if(!Property.release) {
			if (DebugMenu.GetFlag("DATA_RESET")) {
				// Key is SaveData plus SaveVersion(), e.g. SaveData10011_ in a non-release build,
				// so the next load finds no save.
				PlayerPrefs.DeleteKey("SaveData"+Property.SaveVersion());
				PlayerPrefs.Save();
				Debug.LogError(" Reset Data ");
			} else {
				SaveData.Save();
			}
		} else {
			SaveData.Save();
		}

		//pview
		Native.TrackPageView("/P/"+SaveData.save_field.pay_user);

		if (!m_Pause)
		{
			Native.ProcessKillCommit();
		}
		// Cleared so that a later real quit commits the process kill.
		m_Pause = false;
	}

	void Update() {
		if (!Property.release) {
			if (DebugMenu.GetFlag("TIME_SCALE")) {
				// Debug flag runs the game at triple speed; otherwise normal speed is restored
				// each frame.
				Time.timeScale = 3;
			} else {
				Time.timeScale = 1;
			}
			// A nonzero debug level is written again every frame while set.
			if (DebugMenu.GetValue("PlayerLV") != 0) {
				SaveData.SetLevel(DebugMenu.GetValue("PlayerLV"));
			}
			if (DebugMenu.GetFlag("PlayerLV Clear")) {
				SaveData.SetLevel(0);
				SaveData.SetExp(0);
				SaveData.Save();
			}
		}
		UpdateHitPointTime();
	}

    /// <summary>
    /// 内部ステートを初期化して繊維
    /// </summary>
	public void ChangeState(STATE state)
	{
		state_manager.ChangeState(state);
	}

	public void ApplyReviewDrink()
	{
		SaveData.AddDrink(1);
	}

	public void SendRankingPoint()
	{
		SaveData.SetRankingPoint(0);
	}

	public void SetPuzzleActive(bool act)
	{
		m_PuzzleScene.SetActive(act);
	}
	public void SetBattleActive(bool act)
	{
		m_BattleScene.SetActive(act);
	}

	/// <summary>
	/// Recovers one command point per CommandPointMinutes of wall-clock time since last_time.
	/// Example with max 5, current 2, 10 minutes per point and 25 minutes elapsed: point_count 3,
	/// prev_point 1,200,000, span 1,200,000 + 600,000 - 1,500,000 = 300,000 ms, recover_minutes
	/// 2.5, so 2 points are added and last_time moves forward 20 minutes.
	/// </summary>
	private void UpdateHitPointTime()
	{
		TimeSpan t;
		DateTime now;
		DateTime prev;
		double recover_minutes = 0.0f;
		int RECOVER_POINT = SaveData.CommandPointMax;
		int point_count = 0;
		int prev_point = 0;
		RECOVER_POINT = SaveData.CommandPointMax;
		// When full, last_time is kept at now so the countdown starts fresh once points are spent.
		if(RECOVER_POINT <= SaveData.GetCommandPoint()){
			m_HitPointTimeSpan = 0;
			SaveData.save_field.last_time = DateTime.Now;
			return;
		}
		point_count = RECOVER_POINT - SaveData.GetCommandPoint();
		if( point_count > 1 ){
			// Time for the missing points beyond the one in progress; zero when only one is
			// missing.
			prev_point = (point_count - 1) * SaveData.CommandPointMinutes * 60 * 1000;
		}
		now = DateTime.Now;
		prev = SaveData.save_field.last_time;
		t = now - prev;
		// Uses the elapsed time before last_time is advanced below, so it can be negative after
		// recovery until the next frame.
		m_HitPointTimeSpan = prev_point + SaveData.CommandPointMinutes * 60 * 1000 - t.TotalMilliseconds;
		recover_minutes = t.TotalMinutes / SaveData.CommandPointMinutes;
		if (recover_minutes < 1) {
			recover_minutes = 0;
		}
		// last_time moves only by whole intervals, keeping the leftover minutes toward the next
		// point.
		if (recover_minutes >= 1) {
			// 回復した分だけ進め、端数の時間は残す
			SaveData.save_field.last_time = prev.AddMinutes((int)recover_minutes * SaveData.CommandPointMinutes);
		}
		// Truncates to whole points; under one interval adds 0.
		SaveData.AddCommandPoint((int)recover_minutes);
	}

	public double GetHitPointTimeSpan()
	{
		return m_HitPointTimeSpan;
	}

	public void SetChapterIndex(int index)
	{
		m_ChapterIndex = index;
	}
	public int GetChapterIndex()
	{
		return m_ChapterIndex;
	}
	public void SetStageIndex(int index)
	{
		m_StageIndex = index;
	}
	public int GetStageIndex()
	{
		return m_StageIndex;
	}

	/// <summary>
	/// Unlocks the stage after the cleared one and records it as the current position. Example:
	/// clearing stage 4 of chapter 0 when that chapter has 5 stages moves to stage 0 of chapter 1.
	/// Past the last chapter it stays on the cleared stage and flags end.
	/// </summary>
	public void StageClear(int chapter, int stage, int score, ref int chapterUnLockIndex)
	{
		bool end = false;
		int now_chapter = chapter;
		int now_stage = stage;
		int chapter_max = GameData.StageData.GetChapterNum();
		// GetStageNum takes a 1-based chapter; the limit is the cleared chapter's stage count.
		int stage_max = GameData.StageData.GetStageNum(chapter + 1);
		stage++;
		if (stage >= stage_max)
		{
			stage = 0;
			chapter++;

			if (chapter >= chapter_max)
			{
				end = true;
				chapter = chapter_max-1;
				stage = stage_max-1;
			}
		}

		// The saved position moves only when the next stage was still locked, so replaying old
		// stages leaves it alone.
		if (!SaveData.save_field.stage_unlock[chapter, stage])
		{
			SaveData.save_field.chapter_no = chapter;
			SaveData.save_field.stage_no = stage;
		}
		// Reports the chapter through the ref only on its first unlock and never at the end of the
		// game.
		if (!SaveData.save_field.chapter_unlock[chapter] && !end)
		{
			chapterUnLockIndex = chapter;
		}
		else
		{
			chapterUnLockIndex = -1;
		}

		SaveData.save_field.chapter_unlock[chapter] = true;
		SaveData.save_field.stage_unlock[chapter,stage] = true;
	}
	/// <summary>
	/// Stores the values the result screen later reads back through GetResult.
	/// </summary>
	public void SetResult(bool flag, int score, int time, bool nextFlag, bool newRankFlag, bool newScoreFlag, bool newComboFlag, int chapterUnLockIndex)
	{
		m_WinFlag = flag;
		m_Score = score;
		m_Time = time;
		m_NextFirstFlag = nextFlag;
		m_NewRankFlag = newRankFlag;
		m_NewScoreFlag = newScoreFlag;
		m_NewComboFlag = newComboFlag;
		m_ChapterUnLockIndex = chapterUnLockIndex;
	}

	public void GetResult(ref bool flag, ref int score, ref int time, ref bool nextFlag, ref bool newRankFlag, ref bool newScoreFlag, ref bool newComboFlag, ref int chapterUnLockIndex)
	{
		flag = m_WinFlag;
		score = m_Score;
		time = m_Time;
		nextFlag = m_NextFirstFlag;
		newRankFlag = m_NewRankFlag;
		newScoreFlag = m_NewScoreFlag;
		newComboFlag = m_NewComboFlag;
		chapterUnLockIndex = m_ChapterUnLockIndex;
	}

	/// <summary>
	/// Stores the chosen chapter and stage, then swaps the menu background for the game menu.
	/// </summary>
	public void ReqGame(int chapter,int area)
	{
		SetChapterIndex(chapter);
		SetStageIndex(area);
		EL_Singleton<GUIManager>.GetInstance().Close("Menu_Common", "MenuBackGround");
		EL_Singleton<GUIManager>.GetInstance().Open("Menu_Game", "Default");
	}

	/// <summary>
	/// True when stored experience covers the next level; level 99 and above never levels up.
	/// </summary>
	public static bool CheckLevelUp()
	{
		int lv = 0;
		int subExp = 0;

		lv = SaveData.save_field.level;
		if (lv >= 99) {
			return false;
		}
		subExp = GameData.PlayerData.GetNextLVExp(lv) - SaveData.save_field.exp;
		if (subExp <= 0) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Simulates ExpApply's level-up loop without writing SaveData, then asks BattleController
	/// whether the reached level maps to a higher rank.
	/// </summary>
	public bool CheckNextRankUp()
	{
		int lv = 0;
		int exp = 0;
		int needExp = 0;

		int prevRank = 0;
		int nowRank = 0;

		int prevLv = 0;
		int nowLv = 0;

		lv = SaveData.save_field.level;
		exp = SaveData.save_field.exp;

		prevLv = lv;
		nowLv = lv;

		///レベルアップでランクが上がる場合を"有り"として調査
		for(int i = lv; i < SaveData.MaxLevel; i++){
			needExp = GameData.PlayerData.GetNextLVExp(nowLv);
			if(exp - needExp < 0){
				break;
			}
			exp -= needExp;
			nowLv++;
		}

		prevRank = EL_Singleton<BattleController>.GetInstance().GetPlayerRank(prevLv);
		nowRank = EL_Singleton<BattleController>.GetInstance().GetPlayerRank(nowLv);

		return prevRank < nowRank;
	}

	/// <summary>
	/// Spends stored experience on as many levels as it covers, writing each new level and the
	/// remaining experience to SaveData. Returns true if any level was gained. Experience is zeroed
	/// once MaxLevel is reached.
	/// </summary>
	public bool ExpApply(ref int prevLv, ref int nowLv)
	{
		bool updateFlag = false;
		int lv = 0;
		int exp = 0;
		int needExp = 0;

		lv = SaveData.save_field.level;
		exp = SaveData.save_field.exp;

		prevLv = lv;
		nowLv = lv;

		for(int i = lv; i < SaveData.MaxLevel; i++){
			needExp = GameData.PlayerData.GetNextLVExp(nowLv);
			if(exp - needExp < 0){
				break;
			}
			exp -= needExp;
			nowLv++;
			if (nowLv >= SaveData.MaxLevel) {
				nowLv = 99;
			}
			// Each step saves both level and the remaining experience, so SaveData stays
			// consistent at every level reached.
			SaveData.AddLevel(1);
			SaveData.SetExp(exp);
			updateFlag = true;
		}

		if (updateFlag && SaveData.save_field.level >= SaveData.MaxLevel) {
			SaveData.SetExp(0);
		}

		return updateFlag;
	}

	/// <summary>
	/// Returns -1 for an uncleared stage, otherwise 2, lowered to 1 and then 0 as the time meets
	/// tighter thresholds. Each later check overwrites the earlier one, so the tightest threshold
	/// met wins.
	/// </summary>
	public static int GetRank(int chapter, int stage, int time){
		int star = -1;
		int stageRank = 0;

		if (SaveData.save_field.stage_clear[chapter,stage]) {
			star = 2;
		} else {
			return star;
		}

		// The table lookups take 1-based chapter and stage numbers.
		stageRank = GameData.StageData.GetClearRankScore(chapter+1,stage+1,StageData.ScoreSet.RANK.STAR_1);
		if(time <= stageRank){
			star = 2;
		}

		stageRank = GameData.StageData.GetClearRankScore(chapter+1,stage+1,StageData.ScoreSet.RANK.STAR_2);
		if(time <= stageRank){
			star = 1;
		}

		stageRank = GameData.StageData.GetClearRankScore(chapter+1,stage+1,StageData.ScoreSet.RANK.STAR_3);
		if(time <= stageRank){
			star = 0;
		}

		return star;
	}

	/// <summary>
	/// Scales score by the star value from GetRank: 1.2 times or 1.1 times for the ranks compared
	/// below, and unchanged otherwise, including -1 for an uncleared stage.
	/// </summary>
	public static int GetRankPoint(int chapter, int stage,int score,int time){
		int star = GetRank(chapter,stage,time);

		if( star == ((int)StageData.ScoreSet.RANK.STAR_1) ){
			return (int)(score * 1.2f);
		}else if( star == ((int)StageData.ScoreSet.RANK.STAR_2) ){
			return (int)(score * 1.1f);
		}else if( star >= ((int)StageData.ScoreSet.RANK.STAR_3) ){
			return score;
		}else{
			return score;
		}
	}

	/// <summary>
	/// Uses the same next-stage step as StageClear and returns false only when both the next
	/// chapter and the next stage are unlocked. On the final stage the clamp points back at that
	/// stage.
	/// </summary>
	public static bool CheckNextNonClear(int chapter, int stage)
	{
		int chapter_num, stage_num;

		chapter_num = GameData.StageData.GetChapterNum();
		stage_num = GameData.StageData.GetStageNum(chapter+1);

		stage++;
		if(stage >= stage_num)
		{
			stage = 0;
			chapter++;

			if(chapter >= chapter_num)
			{
				chapter = chapter_num-1;
				stage = stage_num-1;
			}
		}

		if(SaveData.save_field.chapter_unlock[chapter] && SaveData.save_field.stage_unlock[chapter, stage]){
			return false;
		}

		return true;
	}

	/// <summary>
	/// Set through SetForce; while true, CheckForce reports true regardless of the GUI.
	/// </summary>
	static bool ForceFlag = false;
	/// <summary>
	/// 強制能動フラグセット
	/// </summary>
	public static void SetForce(bool sw)
	{
		ForceFlag = sw;
	}

	/// <summary>
	/// 能動フラグチェック
	/// </summary>
	public static bool CheckForce()
	{
		// The result is true if any of the forced flag, a fade, an open dialog or a pause holds,
		// and false only when none does.
		if (ForceFlag) {
			return true;
		}

		if (EL_Singleton<GUIManager>.GetInstance().IsFade()) {
			return true;
		}

		//ダイアログ中か
		if (EL_Singleton<GUIManager>.GetInstance().IsDialog()) {
			return true;
		}

		//ポーズ中か
		if (EL_Singleton<GUIManager>.GetInstance().CheckPause()) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// 招待者側の成果報告
	/// </summary>
	public void InvitationOwnerSucceed(string aCountString)
	{
		// The count is the inviter's cumulative total and is capped at INVITE_LIMIT. int.Parse
		// throws on text that is not a number.
		int count = int.Parse(aCountString);
		if (count > INVITE_LIMIT) {
			count = INVITE_LIMIT;
		}
		if (count > 0) {
			// Adds only the increase over the stored total. Example: total 2, reported 4 gives
			// current += 2, then total becomes 4.
			SaveData.save_field.current_invite_count += count - SaveData.save_field.total_invite_count;
			if (SaveData.save_field.current_invite_count > 0) {
				SaveData.save_field.total_invite_count = count;
				SaveData.save_field.invite_flag = true;
			}
			SaveData.Save();
		}
	}

	/// <summary>
	/// 被招待者側成果報告
	/// </summary>
	public void InvitationSucceed(string value)
	{
		// Marks the code as entered and grants one stone before showing the reward popup.
		SaveData.save_field.invite_id_inputed = true;
		SaveData.save_field.stone_num++;
		EL_Singleton<GUIManager>.GetInstance().OpenPopup("Popup_InviteRewardsDialog", "Default");
	}

	/// <summary>
	/// 招待可能残数を取得
	/// </summary>
	public static int GetLastInviteCount()
	{
		// Remaining invitations, never below zero.
		return Mathf.Max(0, INVITE_LIMIT - SaveData.save_field.total_invite_count);
	}
}
