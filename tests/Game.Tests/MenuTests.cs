using UnityEngine;
using Xunit;

// The loadout, level select and options screens reached by the pause button,
// the alerts, popups and the app-paused overlay, all driven by the example's tap and key commands.
public class MenuTests
{
	static GameController Paused()
	{
		GameController gc = StartTests.StartGame();
		StartTests.Run("frames 5", "tap Next", "frames 310", "tap Pause", "frames 30");
		return gc;
	}

	static bool Shown(string name)
	{
		return null != GameObject.Find(name);
	}

	static string Text(string name)
	{
		return GameObject.Find(name).GetComponent<TextMesh>().text;
	}

	static SaveGameData Save => SaveGame.m_singleton.m_saveGameData;

	// A credits pack goes to the billing stand-in, which answers unpaid: the game's failure
	// alert shows and no credits are given; a vehicle dearer than the credits opens the credits shop.
	[Fact]
	public void LoadoutRefusesUnpaidAndUnaffordablePurchases()
	{
		Paused();
		Assert.True(Shown("LoadOutScreen"));
		Program.Run("tap BuyCreditsButton");
		Program.Run("tap BuyPack1");
		Program.Run("frames 10");
		Assert.Equal(Language.Get("BUY_FAIL"), Text("AlertScreen/MessageText"));
		Program.Run("tap AlertScreen/MiddleButton");
		Program.Run("frames 3");
		Assert.False(Shown("AlertScreen/MessageText"));
		Assert.Equal(1000, Save.GetCredits());

		Program.Run("tap BuyCreditsScreen/CancelButton");
		Program.Run("tap 4WDIcon(Clone)");
		Program.Run("frames 3");
		Program.Run("tap BuyVehicleScreen/BuyButton");
		Program.Run("frames 3");
		Assert.True(Shown("BuyCreditsScreen"));
		Assert.False(Save.IsVehicleOwned("4WD"));
		Assert.Equal(1000, Save.GetCredits());
	}

	// Back from the loadout opens level select; a locked level takes no tap, an unlocked one loads
	// (the loading screen marks it played).
	[Fact]
	public void LevelSelectLoadsOnlyUnlockedLevels()
	{
		Paused();
		Program.Run("tap BackButton");
		Program.Run("frames 10");
		Assert.True(Shown("LevelSelectScreen"));
		Program.Run("tap LevelButton(Clone)#2");
		Program.Run("frames 5");
		Assert.True(Shown("LevelSelectScreen"));
		Assert.Equal(SaveGameData.LevelStatus.Locked, Save.GetLevelStatus(Prefabs.LevelNames[1]));
		Program.Run("tap LevelButton(Clone)#1");
		Program.Run("frames 30");
		Assert.False(Shown("LevelSelectScreen"));
		Assert.Equal(SaveGameData.LevelStatus.Played, Save.GetLevelStatus(Prefabs.LevelNames[0]));
	}

	// The sound toggle mutes the sound system; rate-us pays its reward once only.
	[Fact]
	public void OptionsMuteAndRewardRateUsOnce()
	{
		Paused();
		Program.Run("tap OptionsButton");
		Program.Run("frames 10");
		bool muted = SoundSystem.m_singleton.GetMute();
		Program.Run("tap SoundToggle");
		Program.Run("frames 30");
		Assert.NotEqual(muted, SoundSystem.m_singleton.GetMute());

		Program.Run("tap RateUsButton");
		Program.Run("frames 30");
		for (int i = 0; i < 3; i++)
		{
			Program.Run("key Space");
			Program.Run("frames 30");
		}
		Assert.Equal(3500, Save.GetCredits());
		Program.Run("tap RateUsButton");
		Program.Run("frames 30");
		Assert.Equal(3500, Save.GetCredits());
	}

	// The host pausing the app during the director's speech shows the overlay; Resume hides it.
	[Fact]
	public void AppPauseShowsTheOverlayUntilResumed()
	{
		StartTests.StartGame();
		Program.Run("frames 5");
		Program.Run("pause on");
		Assert.True(Shown("AppPausedScreen"));
		Assert.Equal(0.0f, Time.timeScale);
		Program.Run("tap ResumeButton");
		Program.Run("frames 3");
		Assert.False(Shown("AppPausedScreen"));
		Assert.True(Shown("DirectorSpeechBubble"));
	}

	// A language picked from the options screen relabels its LocalizedTextMesh when the screen
	// comes back; the speed toggle switches the speedo from miles per hour to km/h once the take runs.
	[Fact]
	public void OptionsSwitchLanguageAndSpeedoUnits()
	{
		Paused();
		Program.Run("tap OptionsButton");
		Program.Run("frames 10");
		Assert.Equal("Language", Text("LangButton/Label"));
		StartTests.Run("tap LangButton", "frames 10", "tap DEButton", "frames 10");
		Assert.Equal("Sprache", Text("LangButton/Label"));
		Language.SwitchLanguage(LanguageCode.EN);
		Assert.True(Save.GetMPH());
		StartTests.Run("tap SpeedToggle", "frames 30", "tap PlayButton", "frames 60");
		StartTests.Run(StartTests.RampAndGo);
		Assert.False(Save.GetMPH() || Shown("Speedo MPH"));
		Assert.True(Shown("Speedo KPH"));
	}

	// The level select exit button asks first; cancel keeps the game, confirm quits.
	[Fact]
	public void LevelSelectExitAsksBeforeQuitting()
	{
		Paused();
		System.Collections.Generic.List<string> log = new System.Collections.Generic.List<string>();
		System.Action<string> was = EngineHost.Log;
		EngineHost.Log = log.Add;
		StartTests.Run("tap BackButton", "frames 10", "tap ExitButton", "frames 5", "tap QuitScreen/CancelButton", "frames 5");
		Assert.False(Shown("QuitScreen"));
		Assert.True(Shown("ExitButton"));
		Program.Run("tap ExitButton");
		Program.Run("frames 5");
		Program.Run("tap QuitScreen/ConfirmButton");
		EngineHost.Log = was;
		Assert.Single(log.FindAll(l => "Application.Quit" == l));
		Assert.False(Shown("QuitScreen"));
	}

	// Buying an upgrade pack adds its count and ticks it; a tap unticks it; the help screen closes
	// on a tap; Play with upgrades changed restarts the take with a new car.
	[Fact]
	public void LoadoutTicksUpgradesShowsHelpAndPlays()
	{
		VehicleUpgrades upgrades = Paused().GetVehicleUpgrades();
		Assert.Equal("x0", Text("NitroIcon(Clone)/CountPrefab(Clone)"));
		StartTests.Run("tap NitroIcon(Clone)", "frames 5", "tap BuyUpgradeScreen/Buy1", "frames 10");
		Assert.Equal("x3", Text("NitroIcon(Clone)/CountPrefab(Clone)"));
		Assert.Equal(700, Save.GetCredits());
		Assert.True(upgrades.m_nitro);
		Program.Run("tap NitroIcon(Clone)");
		Program.Run("frames 5");
		Assert.False(upgrades.m_nitro);
		Program.Run("tap HelpButton");
		Program.Run("frames 5");
		Assert.True(Shown("HelpScreen"));
		Program.Run("tap LoadOutScreen");
		Program.Run("frames 10");
		Assert.False(Shown("HelpScreen"));
		GameObject car = GameObject.Find("PickupTruck(Clone)");
		Program.Run("tap PlayButton");
		Program.Run("frames 60");
		Assert.False(car);
		Assert.True(Shown("PickupTruck(Clone)") && Shown("InGameObjectives"));
	}

	// Alerts stack: a new alert covers the shown one, which comes back once the new one is dismissed.
	[Fact]
	public void AlertsCoverAndUncoverInOrder()
	{
		StartTests.StartGame();
		string pressed = null;
		AlertManager.m_singleton.Add("A", "first", new[] { "OK" }, new System.Action[] { () => pressed = "first" }, null);
		AlertManager.m_singleton.Add("B", "second", new[] { "OK" }, new System.Action[] { () => pressed = "second" }, null);
		Program.Run("frames 2");
		Assert.Equal("second", Text("AlertScreen/MessageText"));
		Program.Run("tap AlertScreen/MiddleButton");
		Program.Run("frames 3");
		Assert.Equal("second", pressed);
		Assert.Equal("first", Text("AlertScreen/MessageText"));
		Program.Run("tap AlertScreen/MiddleButton");
		Program.Run("frames 3");
		Assert.Equal("first", pressed);
		Assert.False(AlertScreen.m_singleton.IsActive());
	}

	// Popups queue: each shows for its time, then the next.
	[Fact]
	public void PopupsShowOneAfterAnother()
	{
		StartTests.StartGame();
		PopupManager popups = AchievementManager.m_singleton.m_popupManager;
		popups.Add("T1", "one", 0.5f);
		popups.Add("T2", "two", 0.5f);
		Program.Run("frames 2");
		Assert.Equal("one", PopupDisplay.m_singleton.m_message.text);
		Program.Run("frames 40");
		Assert.Equal("two", PopupDisplay.m_singleton.m_message.text);
	}
}
