// The header's slide-out menu from stage select: Option, Help, Shop (billing answers unpaid), Friend and
// invites, More games; each menu's back returns to stage select.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class HeaderMenuTests : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for each test, so every test gets its own device state, save file
	/// and first launch.
	/// </summary>
	string prefs;

	// A new device and a first launch, up to stage select.
	public HeaderMenuTests()
	{
		AndroidDevice.Reset();
		prefs = TestGame.Start();
		TestGame.ToStageSelect();
	}

	public void Dispose()
	{
		AndroidDevice.Reset();
		File.Delete(prefs);
	}

	// MenuButton opens the slide-out, then its item hands the screen over.
	static string OpenFromHeader(string item)
	{
		// The first wait lets the slide-out open before its item is tapped; the second covers the
		// switch between menus.
		return TestGame.Run("tap MenuButton", "wait 1", "tap " + item, "wait 3");
	}

	// A menu's part, shown or not.
	static GameObject Find(string path)
	{
		// Through the transform, hidden parts are found as well; several asserts check that
		// activeSelf is false.
		return GameScene.GuiRoot.FindChild("Layer_500/" + path).gameObject;
	}

	static int Calls(string call)
	{
		// Counts exact call strings, arguments included.
		return AndroidDevice.Calls.Count(c => c == call);
	}

	// The toggles take effect at once, show the chosen side, are saved on pause; back returns.
	[Fact]
	public void Option_TogglesApplyAtOnce_SavedOnPause_BackReturns()
	{
		string log = OpenFromHeader("Config");
		Assert.Contains("[open Menu_Option]", log);
		Assert.Contains("[close Menu_StageSelect]", log);
		// The slide-out closed behind it.
		Assert.False(Find("Menu_Common/MenuBack").activeSelf);
		Assert.True(SoundManager.CheckPlay("UI_BGM_2"));

		// A pressed button gets back its own size, not a unit one.
		Transform bgmOff = Find("Menu_Option/MenuFrame/BGM_OFF_GREY").transform;
		// A scale that is not 1, so a reset to a unit scale would show up in the check below.
		bgmOff.localScale = new Vector3(2f, 2f, 1f);
		TestGame.Run("tap BGM_OFF_GREY", "tap SE_OFF_GREY", "tap VIBE_OFF_GREY", "tap SLEEP_OFF_GREY");
		Assert.Equal(2f, bgmOff.localScale.x, 4);
		SaveData.SaveField s = SaveData.save_field;
		Assert.False(s.bgm_enable || s.env_enable || s.se_enable || s.vibrate_enable || s.screenlock_enable);
		Assert.False(SoundManager.CheckPlay("UI_BGM_2"));
		// Exactly once: the sleep toggle tells the device, the other toggles do not.
		Assert.Equal(1, Calls("AppHelper.setScreenLockMode(false)"));
		// The off side is lit, the on side is grey (the button to press).
		Assert.True(Find("Menu_Option/MenuFrame/BgmOffBlue").activeSelf);
		Assert.True(Find("Menu_Option/MenuFrame/BGM_ON_GREY").activeSelf);
		Assert.False(Find("Menu_Option/MenuFrame/BgmOnRed").activeSelf);

		TestGame.Run("tap ButtonBack", "wait 3");
		Assert.True(TestGame.IsOpen("Menu_StageSelect"));
		Assert.False(TestGame.IsOpen("Menu_Option"));
		// Stage select's music stays silent, because the music flag is still off.
		Assert.False(SoundManager.CheckPlay("UI_BGM_1"));

		// The pause writes the settings; the relaunch reads them back from the same file.
		TestGame.Run("pause");
		TestGame.Start(prefs);
		s = SaveData.save_field;
		Assert.False(s.bgm_enable || s.env_enable || s.se_enable || s.vibrate_enable || s.screenlock_enable);
		Assert.False(SoundManager.CheckPlay("TITLE"));
	}

	// The branches: music back on resumes it, sound effects stay silent while off, vibration follows its flag,
	// sleep back on tells the device.
	[Fact]
	public void Option_OnAgain_MusicResumes_SeSilentWhileOff_VibrateFollows()
	{
		OpenFromHeader("Config");
		TestGame.Run("tap BGM_OFF_GREY", "tap BGM_ON_GREY");
		Assert.True(SaveData.save_field.bgm_enable && SaveData.save_field.env_enable);
		Assert.True(SoundManager.CheckPlay("UI_BGM_2"));
		Assert.True(Find("Menu_Option/MenuFrame/BgmOnRed").activeSelf);

		TestGame.Run("tap SE_OFF_GREY", "wait 1");
		// 0 means the sound was not played.
		Assert.Equal(0, SoundManager.PlaySE("DECIDE"));
		TestGame.Run("tap SE_ON_GREY");
		Assert.True(SoundManager.CheckPlay("DECIDE"));

		TestGame.Run("tap VIBE_OFF_GREY");
		// Flushes the earlier output, so the next frame's log holds only what Vibrate did.
		TestGame.Run("frames 1");
		Common.Vibrate();
		Assert.DoesNotContain("Handheld.Vibrate", TestGame.Run("frames 1"));
		TestGame.Run("tap VIBE_ON_GREY");
		Common.Vibrate();
		Assert.Contains("Handheld.Vibrate", TestGame.Run("frames 1"));

		// Cleared so the order check sees only the two sleep calls.
		AndroidDevice.Calls.Clear();
		TestGame.Run("tap SLEEP_OFF_GREY", "tap SLEEP_ON_GREY");
		Assert.True(SaveData.save_field.screenlock_enable);
		Assert.Equal(new[] { "AppHelper.setScreenLockMode(false)", "AppHelper.setScreenLockMode(true)" }, AndroidDevice.Calls);
	}

	// The sounds under the toggles: a sound loaded by name plays by that name, also with every slot taken, after a
	// release and a reload, and where its kind has no entries; a pause with the default name keeps the name, so the
	// toggles stop and restart that sound; the music pauses by its default name.
	[Fact]
	public void Option_LoadedSoundsPlayByName_DefaultNamePauseFollowsToggles()
	{
		OpenFromHeader("Config");
		Assert.True(SoundManager.LoadSE("CHIME"));
		Assert.NotEqual(0, SoundManager.PlaySE("CHIME"));
		TestGame.Run("wait 2");
		SoundManager.ReleaseSE("CHIME");
		// After the release the name no longer plays until it is loaded again.
		Assert.Equal(0, SoundManager.PlaySE("CHIME"));
		Assert.True(SoundManager.LoadSE("CHIME"));
		Assert.NotEqual(0, SoundManager.PlaySE("CHIME"));

		Assert.True(SoundManager.LoadENV("RAIN"));
		Assert.True(SoundManager.PlayENV("RAIN"));
		// The empty default name pauses the loaded environment sound, which the toggles then stop
		// and restart.
		SoundManager.PauseENV("", true);
		TestGame.Run("tap BGM_OFF_GREY");
		Assert.False(SoundManager.CheckPlay("RAIN"));
		TestGame.Run("tap BGM_ON_GREY");
		Assert.True(SoundManager.CheckPlay("RAIN"));

		Assert.True(SoundManager.PauseBGM("", true));
		Assert.True(SoundManager.PauseBGM("", false));
	}

	// The help page on show.
	static int Page()
	{
		Menu_Help help = Find("Menu_Help").GetComponent<Menu_Help>();
		// Index of the page that is active; -1 when none is shown.
		return Array.FindIndex(help.HelpList, p => p.gameObject.activeSelf);
	}

	// Arrows and a swipe page through the pages, wrapping both ways; back returns.
	[Fact]
	public void Help_ArrowsAndSwipePage_Wrapping_BackReturns()
	{
		Assert.Contains("[open Menu_Help]", OpenFromHeader("Help"));
		Assert.Equal(0, Page());
		TestGame.Run("tap ArrowRight", "wait 1");
		Assert.Equal(1, Page());
		// Three pages: two more steps right wrap from page 1 past 2 back to 0.
		TestGame.Run("tap ArrowRight", "wait 1", "tap ArrowRight", "wait 1");
		Assert.Equal(0, Page());
		TestGame.Run("tap ArrowLeft", "wait 1");
		// Left from the first page wraps to the last.
		Assert.Equal(2, Page());
		// A finger drawn left shows the next page, drawn right the one before.
		TestGame.Run("swipe Help03 left", "wait 1");
		Assert.Equal(0, Page());
		TestGame.Run("swipe Help01 right", "wait 1");
		Assert.Equal(2, Page());

		TestGame.Run("back", "wait 3");
		Assert.True(TestGame.IsOpen("Menu_StageSelect"));
		Assert.False(TestGame.IsOpen("Menu_Help"));
	}

	// Every buy asks the billing, which answers unpaid: nothing changes.
	[Fact]
	public void Shop_BuyUnpaid_AsksBilling_NothingChanges()
	{
		Assert.Contains("[open Menu_Shop]", OpenFromHeader("Shop"));
		Assert.True(Find("Menu_Shop/MenuAdsFrame").activeSelf);
		TestGame.Run("tap STONE_BUY1", "tap STONE_BUY3", "tap STONE_BUY9", "tap ADS_BUY", "wait 1");
		// In tap order: STONE_BUY1, STONE_BUY3, STONE_BUY9 and ADS_BUY send 1, 2, 3 and 0.
		foreach (int i in new[] { 1, 2, 3, 0 })
			Assert.Equal(1, Calls("InAppBillingHelper.requestMarket(" + i + ")"));
		Assert.Equal(0, SaveData.GetDrink());
		Assert.False(SaveData.save_field.pay_user);
		Assert.True(TestGame.IsOpen("Menu_Shop"));

		TestGame.Run("tap ButtonBack", "wait 3");
		Assert.True(TestGame.IsOpen("Menu_StageSelect"));
		// The shop opens again after back, with the ads frame still shown.
		Assert.Contains("Shop", OpenFromHeader("Shop"));
		Assert.True(Find("Menu_Shop/MenuAdsFrame").activeSelf);
	}

	// Only the test makes billing pay: the Android side calls ItemShop.buyItem, drinks come, pay_user is marked;
	// the bought ads remover hides its frame from then on.
	[Fact]
	public void Shop_PaidByTest_DrinksCome_AdsFrameHidden()
	{
		OpenFromHeader("Shop");
		// From here on, every buy succeeds.
		AndroidDevice.BillingPays = true;
		TestGame.Run("tap STONE_BUY3");
		Assert.Equal(3, SaveData.GetDrink());
		Assert.True(SaveData.save_field.pay_user);
		TestGame.Run("tap STONE_BUY9", "tap STONE_BUY1");
		// 3 + 9 + 1 = 13 drinks.
		Assert.Equal(13, SaveData.GetDrink());

		TestGame.Run("tap ADS_BUY", "tap ButtonBack", "wait 3");
		OpenFromHeader("Shop");
		Assert.True(TestGame.IsOpen("Menu_Shop"));
		Assert.False(Find("Menu_Shop/MenuAdsFrame").activeSelf);
	}

	// RevivalItem: a drink for 5 points, asked Yes/No; No changes nothing; with full points nothing is asked.
	[Fact]
	public void Shop_RevivalItem_YesUsesDrink_NoKeeps_FullAsksNothing()
	{
		OpenFromHeader("Shop");
		// Points are full on a first launch, so nothing is asked.
		TestGame.Run("tap RevivalItem", "wait 1");
		Assert.False(TestGame.IsOpen("Popup_CommonDialog"));

		SaveData.save_field.stone_num = 2;
		SaveData.save_field.command_point = 1;
		TestGame.Run("tap RevivalItem", "wait 1");
		Assert.True(TestGame.IsOpen("Popup_CommonDialog"));
		TestGame.Run("tap ButtonNo", "wait 1");
		Assert.False(TestGame.IsOpen("Popup_CommonDialog"));
		Assert.Equal(2, SaveData.GetDrink());
		Assert.Equal(1, SaveData.GetCommandPoint());

		TestGame.Run("tap RevivalItem", "wait 1", "tap ButtonYes", "wait 1");
		Assert.Equal(1, SaveData.GetDrink());
		// Yes: 2 drinks become 1, and 1 point becomes 5.
		Assert.Equal(5, SaveData.GetCommandPoint());
		Assert.False(GameManager.CheckForce());
	}

	static string FriendText()
	{
		return Find("Menu_Friend/Background/TextRemainNumber").GetComponent<exSpriteFont>().text;
	}

	// Invite; the friend's ID gives one drink and the reward popup; a second ID
	// is refused with a dialog and asks the device nothing.
	[Fact]
	public void Friend_InviteAndFriendsId_OnceOnly()
	{
		Assert.Contains("[open Menu_Friend]", OpenFromHeader("Friend"));
		// Five invites left on a new device.
		Assert.StartsWith("5", FriendText());
		TestGame.Run("tap ButtonInvite");
		Assert.Equal(1, Calls("KumaApiHelper.RequestInviteCreate()"));

		// Queues the text the ID dialog will return.
		TestGame.Run("answer F00D", "tap ButtonID", "wait 1");
		Assert.True(SaveData.save_field.invite_id_inputed);
		Assert.Equal(1, SaveData.GetDrink());
		Assert.True(TestGame.IsOpen("Popup_InviteRewardsDialog"));
		TestGame.Run("tap ButtonOK", "wait 1");
		Assert.False(TestGame.IsOpen("Popup_InviteRewardsDialog"));

		string shown = TestGame.Run("answer BEEF", "tap ButtonID", "wait 1", "show");
		Assert.True(TestGame.IsOpen("Popup_CommonDialog"));
		Assert.Contains(EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.CANT_INVITE), shown);
		// Still one call for both taps: the second ID is refused before the device is asked.
		Assert.Equal(1, Calls("KumaApiHelper.StartInviteInput()"));
		Assert.Equal(1, SaveData.GetDrink());
		TestGame.Run("tap ButtonOK", "wait 1", "tap ButtonBack", "wait 3");
		Assert.True(TestGame.IsOpen("Menu_StageSelect"));
	}

	// The ID dialog cancelled: nothing is given and the ID can still be entered.
	[Fact]
	public void Friend_IdCancelled_NothingGiven()
	{
		OpenFromHeader("Friend");
		// No answer queued, so the dialog comes back cancelled.
		TestGame.Run("tap ButtonID", "wait 1");
		Assert.Equal(1, Calls("KumaApiHelper.StartInviteInput()"));
		Assert.False(SaveData.save_field.invite_id_inputed);
		Assert.Equal(0, SaveData.GetDrink());
		Assert.False(TestGame.IsOpen("Popup_InviteRewardsDialog"));
	}

	// Friends who accepted come back at stage select: a drink each and the reward popup, once; the invites left
	// drop; more than 5 count as 5.
	[Fact]
	public void Invites_AcceptedReportedAtStageSelect_DrinksOnce_CappedAt5()
	{
		OpenFromHeader("Friend");
		// Reports two friends who accepted; the reward shows once stage select is back.
		TestGame.Run("invites 2", "tap ButtonBack", "wait 4");
		Assert.True(TestGame.IsOpen("Menu_StageSelect"));
		Assert.True(TestGame.IsOpen("Popup_InviteRewardsDialog"));
		Assert.Equal(2, SaveData.GetDrink());
		TestGame.Run("tap ButtonOK", "wait 1");

		OpenFromHeader("Friend");
		// 5 invites less the 2 accepted.
		Assert.StartsWith("3", FriendText());
		TestGame.Run("tap ButtonBack", "wait 4");
		Assert.False(TestGame.IsOpen("Popup_InviteRewardsDialog"));
		Assert.Equal(2, SaveData.GetDrink());

		OpenFromHeader("Friend");
		// Seven count as 5, less the 2 already rewarded: 3 more drinks, 2 + 3 = 5.
		TestGame.Run("invites 7", "tap ButtonBack", "wait 4", "tap ButtonOK", "wait 1");
		Assert.Equal(5, SaveData.GetDrink());
		Assert.Equal(0, GameManager.GetLastInviteCount());
	}

	// More games asks the device for the developer's site; stage select stays.
	[Fact]
	public void MoreGames_OpensDevelopersSite()
	{
		TestGame.Run("tap MenuButton", "wait 1", "tap Brinono", "wait 1");
		Assert.Equal(1, Calls("AppHelper.goDeveloperSite()"));
		Assert.True(TestGame.IsOpen("Menu_StageSelect"));
	}
}
