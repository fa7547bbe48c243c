// The ranking board (daily, weekly) and sending the ranking points, against the stand-in ranking server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

public class RankingTests : IDisposable
{
	/// <summary>
	/// One client is shared by every test, so each send does not open a new one.
	/// </summary>
	static readonly HttpClient client = new HttpClient();
	readonly string server;

	// Each test: the server up and empty, the game pointed at it, a device with no answers pending.
	public RankingTests()
	{
		server = RankingServer.Start();
		RankingServer.Clear();
		// Set for each test because a test may point the game at a closed port.
		Property.ApiUrl = server;
		AndroidDevice.Reset();
	}

	public void Dispose()
	{
		// Puts the URL back so a closed-port URL does not carry over into the next test.
		Property.ApiUrl = server;
	}

	static Menu_Ranking Board { get { return (Menu_Ranking)EL_Singleton<GUIManager>.GetInstance().GetMenu("Menu_Ranking"); } }

	static string Msg(Message.Common_msg id)
	{
		return EL_Singleton<GUIManager>.GetInstance().GetMessage(id);
	}

	// Another phone sends its points (as the game does: a form POST to ranking/send).
	void Other(string key, string name, int score, int level)
	{
		Dictionary<string, string> form = new Dictionary<string, string> {
			{ "user_key", key }, { "os", "android" }, { "app_id", "7" }, { "ranking_id", "0" }, { "ranking_type", "0" },
			{ "score", score.ToString() }, { "user_name", name }, { "data", level.ToString() } };
		// Blocks until the server answers. A refused send throws here, in setup, not later in an
		// assert.
		client.PostAsync(server + "ranking/send", new FormUrlEncodedContent(form)).Result.EnsureSuccessStatusCode();
	}

	static int CallCount(string call)
	{
		return AndroidDevice.Calls.Count(c => c.StartsWith(call));
	}

	// Steps frames until every request the game made has been answered (LoadingStop after each LoadingStart).
	static string AwaitServer()
	{
		string log = "";
		// Done when every LoadingStart has its LoadingStop, or after 100 x 0.1 s = 10 s. The two
		// frames let the answer reach the UI.
		for (int i = 0; i < 100 && CallCount("KumaApiHelper.LoadingStop") < CallCount("KumaApiHelper.LoadingStart"); i++)
			log += TestGame.Run("wait 0.1");
		return log + TestGame.Run("frames 2");
	}

	// Header menu -> Ranking; the first (daily) list answered.
	static string OpenBoard()
	{
		string log = TestGame.Run("tap MenuButton", "wait 1", "tap Ranking", "wait 1");
		return log + AwaitServer();
	}

	// The board's list rows as "rank|name|point|lv", the rank a medal ("medal1") or the rank text.
	static List<string> Rows()
	{
		return Board.transform.FindChild("RankingList").GetComponentsInChildren<RankingScore>().Select(Row).ToList();
	}

	// The player's own row in the footer.
	static string Own()
	{
		return Row(Board.FooterObject.GetComponentInChildren<RankingScore>());
	}

	static string Row(RankingScore s)
	{
		exSpriteFont number = s.transform.FindChild("rank").GetComponent<exSpriteFont>();
		// A rank with a disabled font reads as empty; an enabled medal sprite below replaces it.
		string rank = number.enabled ? number.text : "";
		for (int i = 1; i <= 3; i++)
			if (s.transform.FindChild("rank_" + i).GetComponent<exSprite>().enabled) rank = "medal" + i;
		string[] texts = new[] { "name", "point", "lv" }.Select(n => s.transform.FindChild(n).GetComponent<exSpriteFont>().text).ToArray();
		return rank + "|" + string.Join("|", texts);
	}

	// A port on 127.0.0.1 that nobody listens on.
	static string ClosedUrl()
	{
		// Port 0 lets the system pick a free port. Stopping the probe frees it, so nothing is
		// listening there afterwards.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return "http://127.0.0.1:" + port + "/";
	}

	// Stage select's RankingButton (in the first stage's score view) with the name typed into the native dialog.
	static string SendFromStageSelect(string name)
	{
		// The answer is queued before the tap so the native dialog finds it when it opens.
		return TestGame.Run("tap AreaPanel0", "wait 1", "answer " + name, "tap RankingButton") + AwaitServer();
	}

	// The header menu's Ranking opens the board with the daily list (medals for 1-3, numbers after, name, points,
	// level) and the player's own row; the weekly tab asks again; back returns to stage select.
	[Fact]
	public void Board_ShowsDailyListAndOwnRow_WeeklyTabAsksAgain()
	{
		TestGame.Start();
		TestGame.ToStageSelect();
		Other("k1", "Bob", 300, 12);
		Other("k2", "Carol", 200, 8);
		Other("k3", "Dave", 100, 5);
		Other("k4", "Eve", 50, 3);

		string log = OpenBoard();
		Assert.Contains("[open Menu_Ranking]", log);
		Assert.Equal(new[] { "medal1|Bob|300 pt|Lv.12", "medal2|Carol|200 pt|Lv.8", "medal3|Dave|100 pt|Lv.5", "4|Eve|50 pt|Lv.3" }, Rows());
		// Outside the list the own row has the out-of-ranking text with empty name and points.
		Assert.Equal(Msg(Message.Common_msg.RANKING_OUT) + "|||Lv.1", Own());
		Assert.True(Board.ButtonDaylySelectButton.activeSelf);
		Assert.False(Board.ButtonWeeklySelectButton.activeSelf);

		int asked = CallCount("KumaApiHelper.LoadingStart");
		TestGame.Run("tap Grey_Weekly");
		AwaitServer();
		// Exactly one more request: the weekly tab asks the server again instead of reusing the
		// daily answer.
		Assert.Equal(asked + 1, CallCount("KumaApiHelper.LoadingStart"));
		Assert.True(Board.ButtonWeeklySelectButton.activeSelf);
		Assert.True(Board.ButtonDaylyNotSelectButton.activeSelf);
		Assert.Equal(4, Rows().Count);

		log = TestGame.Run("tap ButtonBack", "wait 2");
		Assert.Contains("[open Menu_StageSelect]", log);
	}

	// With no name yet, stage select's RankingButton opens the name dialog; the name typed there goes with the
	// points; the game keeps the name the server returns, the points go to 0 and the board shows the player.
	[Fact]
	public void Send_FromStageSelect_NewName_StoresNameClearsPoints_BoardShowsPlayer()
	{
		TestGame.Start();
		TestGame.ToStageSelect();
		Other("k1", "Bob", 300, 12);
		SaveData.save_field.ranking_point = 150;

		SendFromStageSelect("Alice");
		Assert.Contains("KumaApiHelper.ShowRankingInputDialog()", AndroidDevice.Calls);
		Assert.Equal("Alice", SaveData.save_field.user_name);
		Assert.Equal(0, SaveData.save_field.ranking_point);

		OpenBoard();
		Assert.Equal(new[] { "medal1|Bob|300 pt|Lv.12", "medal2|Alice|150 pt|Lv.1" }, Rows());
		Assert.Equal("medal2|Alice|150 pt|Lv.1", Own());
	}

	// From the result screen: a won stage gives ranking points; with a name already, RankingButton sends them
	// without a dialog (sendData) and the server adds them to the player's; with none left the button does nothing.
	[Fact]
	public void Send_FromResult_WithName_AddsPoints()
	{
		Play.StartStage();
		SaveData.save_field.user_name = "Alice";
		// The player's own key, so the server adds the sent points to this entry.
		Other(RankingController.GetInstance().encryptedUniqueId, "Alice", 40, 1);
		for (int i = 0; i < 2; i++) {
			Play.Grid[0, 0].Initialize(new PanelIndex(0, 0), Panel.TYPE.THUNDER_SP);
			TestGame.Run("touch 0 0", "wait 4");
		}
		// The result screen takes buttons once its popups are done (state GAME_START).
		Menu_Result result = (Menu_Result)EL_Singleton<GUIManager>.GetInstance().GetMenu("Menu_Result");
		// LocalState is not public, so it is read by reflection; the name must match the field.
		FieldInfo state = typeof(Menu_Result).GetField("LocalState", BindingFlags.NonPublic | BindingFlags.Instance);
		for (int i = 0; i < 30 && !Menu_Result.STATE.GAME_START.Equals(state.GetValue(result)); i++)
			TestGame.Run(EL_Singleton<GUIManager>.GetInstance().IsDialog() ? "tap ButtonOK" : "wait 1");
		int points = SaveData.save_field.ranking_point;
		Assert.True(points > 0);

		TestGame.Run("tap RankingButton");
		AwaitServer();
		Assert.Contains("KumaApiHelper.ShowRankingDialog()", AndroidDevice.Calls);
		Assert.DoesNotContain("KumaApiHelper.ShowRankingInputDialog()", AndroidDevice.Calls);
		Assert.Equal(0, SaveData.save_field.ranking_point);

		AndroidDevice.Calls.Clear();
		TestGame.Run("tap RankingButton", "wait 1");
		// With no points left, the button makes no KumaApiHelper call at all.
		Assert.DoesNotContain(AndroidDevice.Calls, c => c.StartsWith("KumaApiHelper."));

		TestGame.Run("tap ExitButton", "wait 3");
		OpenBoard();
		// 40 sent earlier for this key plus the points won here.
		Assert.Equal("medal1|Alice|" + (40 + points) + " pt|Lv.1", Own());
	}

	// Sending: a dialog closed without a name sends nothing; an empty name is refused by the server (the name error shown);
	// both keep the points and leave the player nameless.
	[Fact]
	public void Send_NoNameOrEmptyName_KeepsPoints()
	{
		TestGame.Start();
		TestGame.ToStageSelect();
		SaveData.save_field.ranking_point = 80;

		TestGame.Run("tap AreaPanel0", "wait 1", "tap RankingButton", "wait 1");
		// A dialog closed without an answer sends nothing: no request was started.
		Assert.Equal(0, CallCount("KumaApiHelper.LoadingStart"));

		// An empty answer is sent and refused by the server.
		TestGame.Run("answer", "tap RankingButton");
		AwaitServer();
		Assert.Equal(1, CallCount("KumaApiHelper.ShowMessage(" + Msg(Message.Common_msg.RANKING_USER_NAME_ERROR_TITLE) + ", "
			+ Msg(Message.Common_msg.RANKING_USER_NAME_ERROR_MESSAGE)));
		Assert.Equal(80, SaveData.save_field.ranking_point);
		Assert.Equal("", SaveData.save_field.user_name);
	}

	// The board: a player outside the list gets the "out of ranking" row; more than 100 players show 100 rows.
	[Fact]
	public void Board_PlayerNotListed_OutRow_AtMost100Rows()
	{
		TestGame.Start();
		TestGame.ToStageSelect();
		// 105 players scoring 1000 down to 896, so row 100 is P99 with 901.
		for (int i = 0; i < 105; i++) Other("k" + i, "P" + i, 1000 - i, 1);

		OpenBoard();
		List<string> rows = Rows();
		Assert.Equal(100, rows.Count);
		Assert.Equal("100|P99|901 pt|Lv.1", rows[99]);
		Assert.Equal(Msg(Message.Common_msg.RANKING_OUT) + "|||Lv.1", Own());
		Assert.True(Board.ScrollBarObject.activeSelf);
	}

	// The server not answering: sending shows the network error and keeps the points (and no name);
	// the board shows the same message and no rows.
	[Fact]
	public void ServerDown_SendAndBoard_ShowNetworkError_KeepPoints()
	{
		TestGame.Start();
		TestGame.ToStageSelect();
		Property.ApiUrl = ClosedUrl();
		SaveData.save_field.ranking_point = 70;
		string error = "KumaApiHelper.ShowMessage(" + Msg(Message.Common_msg.RANKING_NETWORK_ERROR_TITLE) + ", "
			+ Msg(Message.Common_msg.RANKING_NETWORK_ERROR_MESSAGE);

		SendFromStageSelect("Alice");
		Assert.Equal(1, CallCount(error));
		Assert.Equal(70, SaveData.save_field.ranking_point);
		Assert.Equal("", SaveData.save_field.user_name);

		OpenBoard();
		// One error from the send and a second from the board.
		Assert.Equal(2, CallCount(error));
		Assert.Empty(Rows());
	}

	// At start-up the points of an earlier day are reset; today's are kept; a first start dates them.
	[Fact]
	public void DailyReset_AtStartUp_ClearsOnlyAnEarlierDaysPoints()
	{
		string prefs = TestGame.Start();
		Assert.NotEqual("", SaveData.save_field.ranking_date_time);

		SaveData.save_field.ranking_point = 60;
		SaveData.Save();
		// Relaunches on the saved prefs, so the start-up check sees today's date.
		TestGame.Start(prefs);
		Assert.Equal(60, SaveData.save_field.ranking_point);

		// Yesterday's date makes the next start treat the points as from an earlier day.
		SaveData.save_field.ranking_date_time = DateTime.Now.AddDays(-1).ToString();
		SaveData.Save();
		TestGame.Start(prefs);
		Assert.Equal(0, SaveData.save_field.ranking_point);
		Assert.Equal(DateTime.Now.Date, DateTime.Parse(SaveData.save_field.ranking_date_time).Date);
	}
}
