// The start. Boot to stage select; progress kept across a quit and a new launch.
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests
{
	// Whether stage (0-based) of the chapter on show is locked, as its panel says.
	static bool Locked(int stage)
	{
		// The path follows the scene's hierarchy; stage is 0-based, so Locked(1) is stage 1-2.
		return GameObject.Find("GUI/Layer_500/Menu_StageSelect/MenuStage/AreaPanel" + stage).GetComponent<AreaPanelControl>().CheckLock();
	}

	[Fact]
	public void FirstLaunch_TitleOpeningThenStageSelect()
	{
		string prefs = TestGame.Start();
		Assert.True(TestGame.IsOpen("Menu_Title"));
		Assert.True(SoundManager.CheckPlay("TITLE"));

		string log = TestGame.ToStageSelect();
		Assert.Contains("[open Menu_Opening]", log);
		Assert.True(TestGame.IsOpen("Menu_StageSelect"));
		Assert.Contains("Chapter 1", TestGame.Run("show"));
		Assert.False(Locked(0));
		Assert.True(Locked(1));
		Assert.True(Locked(4));
		// Removes this run's save, so later tests start as a first launch again.
		File.Delete(prefs);
	}

	[Fact]
	public void Progress_KeptAcrossQuit()
	{
		string prefs = TestGame.Start();
		TestGame.ToStageSelect();
		int unlocked = -1;
		// The rule a won stage 1-1 goes through: stage 1-2 opens.
		EL_Singleton<GameManager>.GetInstance().StageClear(0, 0, 100, ref unlocked);
		// Quits, then Start(prefs) relaunches on the same saved file.
		TestGame.Run("quit");

		TestGame.Start(prefs);
		Assert.True(SaveData.save_field.openingFlag);
		string log = TestGame.ToStageSelect();
		Assert.DoesNotContain("Menu_Opening", log);
		Assert.DoesNotContain("Popup_LoginBonus", log);
		// Stage 1-2 opened by the clear above; stage 1-3 still locked.
		Assert.False(Locked(1));
		Assert.True(Locked(2));
		File.Delete(prefs);
	}
}
