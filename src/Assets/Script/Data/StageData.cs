/*
 * Holds per-chapter stage counts, per-stage area counts and per-stage star results in dictionaries
 * keyed by composite numbers. Save flattens these dictionaries into the lists marked
 * SerializeField, because Unity does not serialize Dictionary fields, and Load rebuilds the
 * dictionaries from those lists. Call Save before the object is serialized and Load once after it
 * is read back.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageData : DataClassBase
{
	/** チャプターIDを格納した配列 */
	public List<int> chapter = new List<int>();
	/** ステージ数を格納した辞書 */
	public Dictionary<int,int> stage_num = new Dictionary<int, int>();
	/** エリア数を格納した辞書 */
	public Dictionary<int,int> area_num = new Dictionary<int, int>();
	/** １つのステージが持つ星１～星３の取得状況を保存しておくクラス */
	public Dictionary<int,int[]> score_set = new Dictionary<int, int[]>();
	
	
	/** シリアライズ対策にint型とint型をペアにしたクラスを作成し、 */
	/** ステージ数を格納した辞書と、エリア数を格納した辞書を先頭から順にキー・バリューとし、格納しておく */ 
	[System.Serializable]
	public class IntPair {
		public int key;
		public int val;
		
		public IntPair(int a, int b) {
			key = a;
			val = b;
		}
	}
	
	[SerializeField]
	private List<IntPair> stage_serialize = new List<IntPair>();
	[SerializeField]
	private List<IntPair> area_serialize = new List<IntPair>();
	
	/** １つのステージで発生する星１～星３の取得状況を持つクラスのシリアライズ情報 */
	[System.Serializable]
	public class ScoreSet {
		/** RANK配列の番号で星１～星３の取得状況を参照できるようにしておく */
		public enum RANK {
			STAR_1,
			STAR_2,
			STAR_3,
			MAX_NUM,
		}
		
		public int key;
		/// <summary>
		/// Sized by MAX_NUM (3), so STAR_1 to STAR_3 index the array as 0 to 2.
		/// </summary>
		public int[] rank = new int[(int)RANK.MAX_NUM];
		
		public ScoreSet(int chapter_stage_no, int rank1, int rank2, int rank3) {
			key = chapter_stage_no;
			rank[(int)RANK.STAR_1] = rank1;
			rank[(int)RANK.STAR_2] = rank2;
			rank[(int)RANK.STAR_3] = rank3;
		}
	}
	
	[SerializeField]
	private List<ScoreSet> score_serialize = new List<ScoreSet>();
	
	
	/** StageDataクラスのインスタンスを生成する */	
	public StageData() {
		;
	}
	
	/** 全チャプター数を取得する */
	public int GetChapterNum() {
		return chapter.Count;
	}
	
	/** インデックスを指定して、対応するチャプターIDを取得する */
	public int GetChapterId(int index) {
		// Throws ArgumentOutOfRangeException when index is outside 0 to GetChapterNum()-1.
		return chapter[index];
	}
	
	/** 指定したチャプターの全てのステージ数を取得する */
	public int GetStageNum(int chapter_no) {
		if( !stage_num.ContainsKey(chapter_no) ) {
			return 0;
		}
		return stage_num[chapter_no];
	}
	
	/** 指定したチャプター番号の指定したステージ番号の全てのエリア数を取得する */
	public int GetAreaNum(int chapter_no, int stage_no) {
		// The composite key is chapter*1000 + stage*10, so chapter 2, stage 3 gives 2030; a
		// missing key yields 0 rather than an exception.
		int area_num_key = chapter_no * 1000 + stage_no * 10;
		if( !area_num.ContainsKey(area_num_key) ) {
			return 0;
		}
		return area_num[area_num_key];
	}
	
	/** 指定したチャプター、指定したステージで、指定したランク以上のスコアを取得しているかどうかを取得する */
	public int GetClearRankScore(int chapter_no, int stage_no, ScoreSet.RANK rank ) {
		// Uses the same key formula as GetAreaNum; an unknown stage reports 0 for every rank.
		int score_set_key = chapter_no * 1000 + stage_no * 10;
		if( !score_set.ContainsKey(score_set_key) ) {
			return 0;
		}
		return score_set[score_set_key][(int)rank];
	}
	
	/** 辞書型をシリアライズ可能なクラスに置き換える */
	public void Save() {
		// Clearing first means repeated Save calls rebuild the lists instead of appending
		// duplicates.
		stage_serialize.Clear();
		area_serialize.Clear();
		score_serialize.Clear();
		
		foreach( KeyValuePair<int,int> pair in stage_num ) {
			stage_serialize.Add( new IntPair(pair.Key,pair.Value) );
		}
		
		foreach( KeyValuePair<int,int> pair in area_num ) {
			area_serialize.Add( new IntPair(pair.Key,pair.Value) );
		}
		
		foreach( KeyValuePair<int,int[]> pair in score_set ) {
			score_serialize.Add( new ScoreSet(pair.Key,pair.Value[(int)ScoreSet.RANK.STAR_1],pair.Value[(int)ScoreSet.RANK.STAR_2],pair.Value[(int)ScoreSet.RANK.STAR_3]) );
		}
	}
	
	/** シリアライズ可能なクラスから辞書型を作り直す */
	public void Load() {
		// Dictionary.Add throws on a key already present, so Load expects empty dictionaries, for
		// example a single call after deserialization.
		foreach( IntPair pair in stage_serialize ) {
			stage_num.Add( pair.key, pair.val );
		}
		foreach( IntPair pair in area_serialize ) {
			area_num.Add( pair.key, pair.val );
		}
		foreach( ScoreSet score_set in score_serialize ) {
			// The deserialized rank array is stored by reference, so later writes through
			// score_set change the same array that score_serialize holds.
			this.score_set.Add( score_set.key, score_set.rank );
		}
	}
	
}
