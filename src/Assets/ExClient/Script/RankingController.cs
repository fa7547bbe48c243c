/*
 * Sends the player's score to a ranking server and fetches ranking lists from it, with Unity
 * coroutines that post form fields and parse the JSON reply. Start asks Native for the user key,
 * and getUniqueId stores whatever value it is handed in encryptedUniqueId; every public entry
 * point reads that field as user_key, so it is null until getUniqueId has run. The entry points
 * gather values from SaveData and Property, and sendData2 or getData starts the matching
 * coroutine. Replies update SaveData or are pushed into the Menu_Ranking component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RankingController : EL_Singleton<RankingController>
{
	public string encryptedUniqueId;
	public JSONObject rankingData;
	public JSONObject sendResponse;

	override protected void Initialize()
	{
	}

	void Start ()
	{
		Native.getUserKey();
	}
	
	public void getUniqueId(string uniqueId){
		encryptedUniqueId = uniqueId;
	}


	/// <summary>
	/// Wraps the request between Native.loadingStart and loadingStop. The reply is parsed into
	/// sendResponse before the error check. On status true it adopts the server's userName only
	/// when no name is saved yet, and zeroes the local ranking point. A false status with any
	/// message other than "User name error" shows no dialog.
	/// </summary>
	public IEnumerator sendScore(string url, string userKey, string os, int appId, int rankingId, int rankingType, int score, string userName, string data) {
		WWWForm form = new WWWForm();
		form.AddField("user_key", userKey);
		form.AddField("os", os);
		form.AddField("app_id", appId);
		form.AddField("ranking_id", rankingId);
		form.AddField("ranking_type", rankingType);
		form.AddField("score", score);
		form.AddField("user_name", userName);
		form.AddField("data", data);
		
		WWW www = new WWW(url, form);
		
		Native.loadingStart();
		
		yield return www;
		
		sendResponse = new JSONObject(www.text);
		if (www.error == null && sendResponse != null) {
			JSONObject response = sendResponse;
			if ( response.GetField("status").b == true ){
				// ユーザー名登録済み
				if (SaveData.save_field.user_name == string.Empty)
				{
					SaveData.save_field.user_name = response.GetField("userName").str;
				}

				SaveData.save_field.ranking_point = 0;
			}else if (response.GetField("status").b == false && response.GetField("message").str == "User name error"){
				Native.ShowMessage(
					                EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.RANKING_USER_NAME_ERROR_TITLE),
					                EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.RANKING_USER_NAME_ERROR_MESSAGE),
					                EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.RANKING_USER_NAME_ERROR_BUTTONCAPTION)
				                );
			}
			

		} else {
			Native.ShowMessage(
				                EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.RANKING_NETWORK_ERROR_TITLE),
				                EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.RANKING_NETWORK_ERROR_MESSAGE),
				                EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.RANKING_USER_NAME_ERROR_BUTTONCAPTION)
			                );
			
		}		
		Native.loadingStop();
	}

	public IEnumerator getRankingData(string url, string userKey, string os, int appId, int rankingId, int rankingType, int rankingTerm, string order, int limit) {
		WWWForm form = new WWWForm();
		form.AddField("user_key", userKey);
		form.AddField("os", os);
		form.AddField("app_id", appId);
		form.AddField("ranking_id", rankingId);
		form.AddField("ranking_type", rankingType);
		form.AddField("ranking_term", rankingTerm);
		form.AddField("order", order);
		form.AddField("limit", limit);
		
		WWW www = new WWW(url,form);
		
		Native.loadingStart();
		
		yield return www;
		
		rankingData = new JSONObject(www.text);
		if (www.error == null && rankingData != null) {
			JSONObject rd = rankingData.GetField("rankingData");
			// rd is the outer "rankingData" object, and the rows sit under a second "rankingData"
			// key inside it, so both the status flag and that nested key must be present.
			bool ranking_status = rankingData.GetField("status").b && rd.keys.Contains("rankingData");
			if (ranking_status == true) {
				JSONObject in_rankingData = rd.GetField("rankingData");
				
				List<RankingData> list = new List<RankingData>();
				// Rows are keyed "1", "2", … and read until the next key is missing, so a gap ends
				// the list: keys 1, 2 and 4 give two rows.
				for (int i=1; in_rankingData.keys.Contains(i.ToString()); i++) {
					RankingData data = new RankingData();
					JSONObject ranking = in_rankingData.GetField(i.ToString());
					data.name = ranking.GetField("userName").str;
					// The numeric score is truncated to int before being turned into text, so
					// 120.9 shows as "120".
					data.score = ((int)ranking.GetField("score").n).ToString();
					// The "data" field carries the level string that sendDataAndUserCreate and
					// sendData post.
					data.lv = ranking.GetField("data").str;
					list.Add(data);
				}
				
				int my_rank = 0;
				if (rd.keys.Contains("userRanking")) {
					// Stays 0 when the server sends no userRanking. Convert.ToInt32 rounds to the
					// nearest integer instead of truncating like the score cast.
					my_rank = System.Convert.ToInt32(rd.GetField("userRanking").n);
				}
				
				// If this object or its Menu_Ranking component is absent, the parsed list is
				// dropped and only the rankingData field keeps the reply.
				GameObject ui_ranking = GameObject.Find("GUI/Layer_500/Menu_Ranking");
				if (ui_ranking != null){
					Menu_Ranking menu_ranking = ui_ranking.GetComponent<Menu_Ranking>();
					if(menu_ranking != null){
						menu_ranking.UpdateRanking(my_rank,list);
					}
				}

			}

		} else {
			Native.ShowMessage(
				EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.RANKING_NETWORK_ERROR_TITLE),
				EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.RANKING_NETWORK_ERROR_MESSAGE),
				EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.RANKING_USER_NAME_ERROR_BUTTONCAPTION)
				);

		}		
		Native.loadingStop();
	}

	/// <summary>
	/// Posts to ApiUrl + "ranking/send" with os fixed to "android", the normal ranking id and the
	/// increment ranking type. StartCoroutine runs the request on this component.
	/// </summary>
	public void sendData2(string userKey, int score, string userName, string data)
	{
		string os = string.Empty;
		os = "android";
		
		string apiUrl = Property.ApiUrl;
		
		StartCoroutine(sendScore(apiUrl + "ranking/send", userKey, os, Property.APP_ID, Property.RANKING_ID_NORMAL, Property.RANKING_TYPE_INCREMENT, score, userName, data));
		
	}
	/// <summary>
	/// Same fixed values as sendData2, but it targets "ranking/get" and adds term, order and limit.
	/// </summary>
	public void getData(string userKey, int term, string order,int limit)
	{
		string os = string.Empty;
		os = "android";
		
		string apiUrl = Property.ApiUrl;
		
		StartCoroutine(getRankingData(apiUrl + "ranking/get", userKey, os, Property.APP_ID, Property.RANKING_ID_NORMAL,Property.RANKING_TYPE_INCREMENT, term, order, limit));
	}

	// sendDataAndUserCreate() : メインメニューでのユーザー新規登録
	public void sendDataAndUserCreate(string userName) {
		string userKey = EL_Singleton<RankingController>.GetInstance().encryptedUniqueId;
		int score = SaveData.save_field.ranking_point;
		// The stored level is 0-based, so it is sent plus one: level 0 goes out as "1".
		string level = (SaveData.save_field.level + 1).ToString();

		sendData2(userKey, score, userName, level);
	}

	// sendData() : ゲーム結果でのランキング送信
	public void sendData() {
		string userKey = EL_Singleton<RankingController>.GetInstance().encryptedUniqueId;
		int score = SaveData.save_field.ranking_point;
		string userName = SaveData.save_field.user_name;
		string level = (SaveData.save_field.level + 1).ToString();
		sendData2(userKey, score, userName, level);
	}
	/// <summary>
	/// Requests the weekly term in descending order, up to Property.RANKING_MAX_LIMIT rows.
	/// </summary>
	public void getDataTotal() {
		string userKey = EL_Singleton<RankingController>.GetInstance().encryptedUniqueId;
		int term = Property.RANKING_TERM_WEEKLY;
		string order = "DESC";
		int limit = Property.RANKING_MAX_LIMIT;

		getData(userKey, term,order,limit);
	}
	/// <summary>
	/// Same as getDataTotal but with the daily term.
	/// </summary>
	public void getDataDaily() {
		string userKey = EL_Singleton<RankingController>.GetInstance().encryptedUniqueId;
		int term = Property.RANKING_TERM_DAILY;
		string order = "DESC";
		int limit = Property.RANKING_MAX_LIMIT;

		getData(userKey, term,order,limit);
	}

	/// <summary>
	/// One displayed ranking row. All values are strings, and the score is already formatted.
	/// </summary>
	public struct RankingData
	{
		public string name;
		public string score;
		public string lv;
	}
}
