/*
 * Each test starts the program on a fresh data folder, or restarts it on the same folder to read
 * back what was written. It then checks the save data, the alert text and the log. The constructor
 * sends EngineHost.Log into m_log, and Dispose restores it and clears the sign-out flags; both are
 * static, while xUnit builds a new instance for every test. Old save files come from each
 * version's own class filled through reflection, or from hand-written bytes for the one version
 * with no writer. The leaderboard server is fed players directly through its Handle method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Save and reload, leaderboards, achievements, sharing, ads and analytics; then the rules
// they rest on: every older save format upgrades, checksum and device checks, rank and count parsing.
public class SaveAndSocialTests : IDisposable
{
	/// <summary>
	/// Every log line of this test. Logged matches substrings, so the checks only need a
	/// distinctive part of each line.
	/// </summary>
	readonly List<string> m_log = new List<string>();
	string m_data;

	public SaveAndSocialTests() { EngineHost.Log = m_log.Add; }

	public void Dispose() { FacebookSDK.TestSignedOut = TwitterAndroid.TestSignedOut = false; EngineHost.Log = Console.WriteLine; }

	GameController Start(string level = null, string data = null)
	{
		// With data given the folder is reused, so this Start reads the save an earlier run left
		// there; otherwise a new empty folder is made.
		m_data = data ?? StartTests.NewDataFolder();
		Program.Start(m_data, level);
		Program.Run("frames 10");
		// Ten frames pass before the lookup so the scene has built its Game Controller. If it is
		// missing, GetComponent on the null result throws.
		return GameObject.Find("Game Controller").GetComponent<GameController>();
	}

	static SaveGameData Save => SaveGame.m_singleton.m_saveGameData;
	string SaveFile => Path.Combine(m_data, "SaveGames", "savegame.sav");
	/// <summary>
	/// Empty when no alert is up, so a test can assert that a step raised none.
	/// </summary>
	static string AlertText => AlertScreen.m_singleton.IsActive() ? AlertScreen.m_singleton.m_messageText.text : "";
	bool Logged(string text) => m_log.Any(l => l.Contains(text));

	// Completes the running level with this score through the win path's own call.
	static void Win(GameController gc, int score)
	{
		LoadingScreen.LevelCompletion completion;
		bool newHigh;
		int high, next;
		string bonus;
		// The outputs are discarded; only the effect on the save matters to these tests.
		LoadingScreen.m_singleton.CompletedLevel(score, 1, 1, 5f, "PickupTruck", gc.GetComponent<VehicleUpgrades>(), false, false, Vector3.zero,
			out completion, out newHigh, out high, out next, out bonus);
	}

	[Fact]
	public void ProgressIsSavedAndReadBackOnTheNextStart()
	{
		GameController gc = Start();
		Win(gc, 1500);
		// The out values are discarded. Scoring StadiumLevel15 is what opens the reshoot levels
		// checked after the restart.
		Save.PostScore("StadiumLevel15", 1500, out bool _, out int _);
		Save.StoreMPH(false);
		// This save goes to savegame.sav in m_data, the file the restart below reads.
		SaveGame.m_singleton.TriggerSave(false, Application.loadedLevelName);
		Program.Run("frames 10");
		// Read before the restart so the reloaded credit count can be compared with it.
		int credits = Save.GetCredits();

		Start(null, m_data);
		Assert.Equal(1500, Save.GetLevelHighscore(Scenes.FirstLevel));
		Assert.Equal(SaveGameData.LevelStatus.Unlocked, Save.GetLevelStatus(Prefabs.LevelNames[1]));
		Assert.Equal(credits, Save.GetCredits());
		Assert.False(Save.GetMPH());
		Assert.Equal(SaveGameData.LevelStatus.Unlocked, Save.GetLevelStatus("ReShootsLevel1"));   // StadiumLevel15 done: the reshoots open
		Assert.Equal(SaveGameData.LevelStatus.Unlocked, Save.GetLevelStatus("ReShootsLevelFarmHills"));
		Assert.Equal(SaveGameData.PurchaseStatus.Locked, Save.GetVehiclePurchaseStatus("Ambo"));
	}

	[Fact]
	public void AFinishedLevelPostsItsScoreAndTheBoardsShowRanksAndScores()
	{
		GameController gc = Start("FarmLevel3");
		Program.Run("tap " + AlertScreen.m_singleton.m_leftButton.name);   // the Facebook-permission alert: yes
		Assert.True(Save.GetAllowedFBScores());
		// The server gets two other players through direct Handle calls, so the boards below hold
		// three entries in all.
		LeaderboardServer server = LeaderboardServer.Register();
		AddPlayer(server, "fb-2", "Friend", 500);
		AddPlayer(server, "fb-3", "Stranger", 800);
		Win(gc, 900);
		Program.Run("frames 20");

		LevelSelectScreen select = OpenLevelSelect(gc, "LeaderboardsButton");   // allowed scores: straight to the first board
		// Each row joins a list item's name and points text, so one check can match a name and its
		// score together.
		Func<string[]> rows = () => select.m_leaderboardScreen.GetComponentsInChildren<LeaderboardListItem>().Select(i => i.m_name.text + " " + i.m_points.text).ToArray();
		Assert.Contains(rows(), r => r.Contains("Player One") && r.Contains("900"));
		Assert.Contains(rows(), r => r.Contains("Stranger"));
		Program.Run("tap FriendsButton");
		Program.Run("frames 10");
		// The friends board holds exactly two rows, one of them Friend's 500, and Stranger is left
		// out.
		Assert.Equal(2, rows().Length);
		Assert.Contains(rows(), r => r.Contains("Friend") && r.Contains("500"));
		Assert.DoesNotContain(rows(), r => r.Contains("Stranger"));
		Program.Run("tap LeaderboardsButton");
		Program.Run("frames 10");
		// Worked rank: 900 beats Stranger's 800 and Friend's 500, so the player is #1 of 3.
		Assert.Contains("#1 " + Language.Get("LB_OF") + " 3", select.m_leaderboardsScreen.GetComponentsInChildren<TextMesh>().Select(t => t.text));

		EngineHost.RegisterWWWHandler(LeaderboardServer.Host, (url, form) => throw new Exception("Could not resolve host"));   // server unreachable
		Program.Run("tap grp.Chapter_Farm");
		Program.Run("frames 10");
		Assert.Equal(Language.Get("LB_LOADFAIL"), AlertText);
	}

	[Fact]
	public void AchievementsReachTheSaveAndTheScreenShowsHiddenOnesOnlyOnceEarned()
	{
		GameController gc = Start();
		// Progress of 50 leaves TrickExplode unearned, while ReportCompleted earns TrickUpsideDown
		// outright.
		SocialManager.m_singleton.AddProgress("grp.TrickExplode", 50f, "PickupTruck");
		SocialManager.m_singleton.ReportCompleted("grp.TrickUpsideDown", "PickupTruck");
		Program.Run("frames 5");
		Assert.True(Save.HaveAchievement("grp.TrickUpsideDown"));
		Assert.False(Save.HaveAchievement("grp.TrickExplode"));
		Assert.True(Logged("Achievement"));

		LevelSelectScreen select = OpenLevelSelect(gc, "AchievementsButton");
		string[] shown = select.m_achievementsScreen.GetComponentsInChildren<AchievementListItem>().Select(i => i.name).ToArray();
		int all = AchievementManager.m_singleton.m_achievements.Length;
		// One achievement is kept off the list while unearned, so the screen shows all but one.
		Assert.Equal(all - 1, shown.Length);
		// Every level that a take can score done (the cutscene posts none), every vehicle and upgrade owned: the next first win earns the hidden one.
		Save.DebugUnlockAll();
		// Scenes.FirstLevel is left out because the Win below completes it as the running level.
		foreach (LevelDefinition l in LoadingScreen.m_singleton.m_chapterDefinitions.SelectMany(c => c.m_levelDefs).Where(l => !l.m_cutsceneLevel && Scenes.FirstLevel != l.m_levelName))
		{
			Save.PostScore(l.m_levelName, 100, out bool _, out int _);
		}
		Win(gc, 100);
		Program.Run("frames 5");
		// DoneItAll is the hidden one, and once it is earned the refreshed screen lists every
		// achievement.
		Assert.True(Save.HaveAchievement("grp.DoneItAll"));
		select.m_achievementsScreen.Show();
		Program.Run("frames 5");
		Assert.Equal(all, select.m_achievementsScreen.GetComponentsInChildren<AchievementListItem>().Length);
	}

	[Fact]
	public void TheWinScreenSharesByEmailTweetAndFacebook()
	{
		GameController gc = Start();
		// The win screen is a private field of the controller, read by reflection.
		WinScreen win = Field<WinScreen>(gc, "m_winScreen");
		win.gameObject.SetActive(true);
		win.Show(true, 100, LoadingScreen.LevelCompletion.Bronze, 200);
		Program.Run("frames 60");
		Program.Run("key Space");   // skips the tally
		Program.Run("frames 60");
		Program.Run("tap Email");
		Assert.True(Logged("DeviceUI.ShowEmailComposer"));
		StartTests.Run("tap Twitter", "frames 5", "tap " + AlertScreen.m_singleton.m_leftButton.name, "frames 5");   // the tweet prompt: send
		Assert.True(Logged("TwitterAndroid.postStatusUpdate: "));
		StartTests.Run("tap Facebook", "frames 5");
		Assert.True(Logged("FacebookSDK.Post " + Language.Get("WIN_FBPOST_TITLE") + ": " + Language.Get("WIN_FBPOST")));
		// A successful tweet and post raise no alert.
		Assert.Equal("", AlertText);

		// Both services now act signed out. DismissAlerts clears the Twitter failure so the
		// Facebook one is read alone.
		FacebookSDK.TestSignedOut = TwitterAndroid.TestSignedOut = true;
		StartTests.Run("tap Twitter", "frames 5");
		Assert.Equal(Language.Get("WIN_TWEET_LOGIN_FAIL"), AlertText);
		DismissAlerts();
		StartTests.Run("tap Facebook", "frames 5");
		Assert.Equal(Language.Get("WIN_FBPOST_LOGIN_FAIL"), AlertText);
	}

	// The win path caches an interstitial only with no purchase made (and FarmLevel6 passed, no rewards, 10 game minutes on); the next level's start shows it.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void AfterAWinAnAdIsCachedAndShownOnlyWithoutPurchasesAndEventsReachFlurryAndTestFlight(bool purchased)
	{
		Start();
		Save.PostScore("FarmLevel6", 100, out bool _, out int _);
		// Adds 20 × 60 = 1200; counted in seconds that is 20 minutes, over the ten named above.
		Save.AddGameTime(20 * 60);
		if (purchased)
		{
			// The purchase flag is the only difference between the two cases.
			Save.SetMadeIAP();
		}
		StartTests.Run("tap Next", "frames 310");
		StartTests.Run(StartTests.RampAndGo);
		StartTests.Run(StartTests.Land);
		StartTests.Run("frames 1000", "tap Play", "frames 60", "tap LevelButton(Clone)#2", "frames 10");
		// The analytics events are logged in both cases; only the ad lines and the ad count depend
		// on the purchase.
		Assert.True(Logged("TestFlight checkpoint:") && Logged("FlurryAnalytics.StartSession") && Logged("FlurryAnalytics.LogEvent LevelCompleted"));
		Assert.Equal(!purchased, Logged("ChartBoostAndroid.cacheInterstitial: cached"));
		Assert.Equal(!purchased, Logged("ChartBoostAndroid.showInterstitial: shown"));
		// One interstitial is counted when it is shown, none otherwise.
		Assert.Equal(purchased ? 0 : 1, Save.GetInterstitialAdCount());
		Assert.Equal(!purchased, Logged("FlurryAnalytics.LogEvent ViewInterstitialAd"));
	}

	// Each older version's own writer makes the file; the current reader upgrades it on the next start.
	[Theory]
	[InlineData(typeof(SaveGame_0_0_14139))]
	[InlineData(typeof(SaveGame_0_0_14443))]
	[InlineData(typeof(SaveGame_1_1_15313))]
	[InlineData(typeof(SaveGame_1_1_15474))]
	[InlineData(typeof(SaveGame_1_1_15589))]
	[InlineData(typeof(SaveGame_1_2_15770))]
	[InlineData(typeof(SaveGame_1_2_15834))]
	[InlineData(typeof(SaveGame_1_2_15914))]
	[InlineData(null)]
	public void OlderSaveFormatsAreUpgraded(Type version)
	{
		Start();
		// A null version writes the hand-laid 0.0.13856 bytes, since that version has no writer
		// class.
		File.WriteAllBytes(SaveFile, null == version ? Old13856() : OldSave(version));
		Start(null, m_data);
		Assert.Equal(5000, Save.GetCredits());
		Assert.Equal(null == version ? -1 : 1234, Save.GetLevelHighscore(Scenes.FirstLevel));   // 0.0.14139 drops older high scores
		Assert.Equal(SaveGameData.LevelStatus.Unlocked, Save.GetLevelStatus(Prefabs.LevelNames[1]));
		// The restart rewrites the file, so whatever the input format, its first three ints are
		// now the current header 1, 2, 16345.
		Assert.Equal(new[] { 1, 2, 16345 }, ReadHeader(SaveFile));
	}

	[Fact]
	public void DamagedTamperedOrOtherDeviceSavesAreRefusedAndNewerOnesAreKept()
	{
		Start();
		// A different device ID makes the reload refuse the file: it logs the mismatch and shows
		// the loading error.
		EngineHost.DeviceId = "another-device";
		SaveGame.m_singleton.Load();
		Program.Run("frames 5");
		Assert.True(Logged("Different device ID"));
		Assert.Equal(Language.Get("LOADING_ERROR"), AlertText);

		byte[] tampered = File.ReadAllBytes(SaveFile);
		tampered[Array.LastIndexOf(tampered, (byte)0xE8)] = 0xE9;   // 1000 credits made 1001
		File.WriteAllBytes(SaveFile, tampered);
		// On restart the hash no longer matches, so the file is refused and the credits read 1000,
		// not the altered 1001.
		Start(null, m_data);
		Assert.True(Logged("Invalid hash string"));
		Assert.Equal(Language.Get("LOADING_ERROR"), AlertText);
		Assert.Equal(1000, Save.GetCredits());

		File.WriteAllBytes(SaveFile, new byte[] { 1, 0, 0, 0, 2 });   // cut off inside its header
		Start(null, m_data);
		Assert.Equal(Language.Get("LOADING_ERROR"), AlertText);

		// Fourteen bytes whose header ints read 1, 3, 1 rather than the current ones. The game
		// logs a newer version, warns, and leaves the file byte for byte as it was.
		byte[] newer = new byte[] { 1, 0, 0, 0, 3, 0, 0, 0, 1, 0, 0, 0, 9, 9 };
		File.WriteAllBytes(SaveFile, newer);
		Start(null, m_data);
		Assert.True(Logged("Newer save game version found!"));
		Assert.Contains(Language.Get("SAVE_NEWERVERSION"), DismissAlerts());
		Assert.Equal(newer, File.ReadAllBytes(SaveFile));
	}

	[Fact]
	public void RanksAndCountsAreParsedFromTheServersAnswers()
	{
		Start();
		Save.SetAllowedFBScores();
		LeaderboardServer server = LeaderboardServer.Register();
		AddPlayer(server, "a", "a", 500);
		AddPlayer(server, "b", "b", 100);
		Scoreoid.m_singleton.ReportScore("grp.Total", 300);
		Program.Run("frames 20");
		int[] got = null;
		// Worked rank: board 0 holds 500, 300 and 100, so the reported 300 is rank 2 of 3.
		Scoreoid.m_singleton.GetLeaderboardRank(0, (id, rank, count) => got = new[] { id, rank, count });
		Program.Run("frames 5");
		Assert.Equal(new[] { 0, 2, 3 }, got);
		// Board 1 answers -1 for both rank and count; only grp.Total got a score here.
		Scoreoid.m_singleton.GetLeaderboardRank(1, (id, rank, count) => got = new[] { id, rank, count });
		Program.Run("frames 5");
		Assert.Equal(new[] { 1, -1, -1 }, got);
	}

	/// <summary>
	/// Builds the createPlayer form, with a fixed key and game id and difficulty 0, and hands it
	/// straight to the server's Handle rather than sending a request.
	/// </summary>
	static void AddPlayer(LeaderboardServer server, string id, string name, int score)
	{
		WWWForm f = new WWWForm();
		foreach (string[] kv in new[] { new[] { "api_key", "k" }, new[] { "game_id", "g" }, new[] { "username", id }, new[] { "first_name", name }, new[] { "score", score.ToString() }, new[] { "difficulty", "0" } })
			f.AddField(kv[0], kv[1]);
		server.Handle("https://www.scoreoid.com/api/createPlayer", f);
	}

	// Closes every queued alert (the cancel button where there is one) and returns their texts.
	static List<string> DismissAlerts()
	{
		List<string> texts = new List<string>();
		// Capped at ten rounds so an alert that keeps coming back cannot loop forever; two frames
		// follow each tap before the next check.
		for (int i = 0; i < 10 && AlertScreen.m_singleton.IsActive(); i++)
		{
			texts.Add(AlertText);
			GUIButton b = AlertScreen.m_singleton.m_rightButton.gameObject.activeSelf ? AlertScreen.m_singleton.m_rightButton : AlertScreen.m_singleton.m_middleButton;
			Program.Run("tap " + b.name);
			Program.Run("frames 2");
		}
		return texts;
	}

	static LevelSelectScreen OpenLevelSelect(GameController gc, string button)
	{
		// Opens the level select screen directly on the first level, skipping the menus, and then
		// taps the given button.
		LevelSelectScreen select = Field<LevelSelectScreen>(gc, "m_levelSelectScreen");
		select.Show(true, false, false, Scenes.FirstLevel);
		Program.Run("frames 5");
		Program.Run("tap " + button);
		Program.Run("frames 10");
		return select;
	}

	/// <summary>
	/// Reads a public or private instance field by name. An unknown name gives a null FieldInfo and
	/// then a NullReferenceException.
	/// </summary>
	static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);

	/// <summary>
	/// Reads the first three little-endian ints of the file, the header that
	/// OlderSaveFormatsAreUpgraded compares.
	/// </summary>
	static int[] ReadHeader(string file)
	{
		using BinaryReader r = new BinaryReader(File.OpenRead(file));
		return new[] { r.ReadInt32(), r.ReadInt32(), r.ReadInt32() };
	}

	// An old version's save made by its own class: FarmLevel1 scored 1234, FarmLevel2 unlocked, 5000 credits.
	static byte[] OldSave(Type t)
	{
		// Each version class is filled through reflection and then writes itself with its own
		// Save(BinaryWriter), so the bytes are exactly that version's format.
		object save = Activator.CreateInstance(t);
		// Per level: the first two get status value 2 and the rest 1, and only the first has a
		// high score (1234), the others -1. Set turns these ints into the version's enum where the
		// field is one.
		Set(save, "m_levels", Items(t, "LevelDef", Prefabs.LevelNames.Select((n, i) => new object[] { "m_levelName", n, "m_levelStatus", i < 2 ? 2 : 1, "m_highscore", 0 == i ? 1234 : -1 })));
		Set(save, "m_vehicles", Items(t, "VehicleDef", new[] { new object[] { "m_vehicleName", "PickupTruck", "m_purchaseStatus", 2 } }));
		Set(save, "m_upgrades", Items(t, "UpgradeDef", new[] { new object[] { "m_upgradeName", "Nitro", "m_purchaseStatus", 1 } }));
		Set(save, "m_achievements", Items(t, "Achievement", new[] { new object[] { "m_id", "grp.FarmLevel1" } }));
		Set(save, "m_leaderboards", Items(t, "Leaderboard", new[] { new object[] { "m_id", "grp.Total" } }));
		Set(save, "m_totalCredits", 5000);
		Set(save, "m_lastLevelLoaded", Scenes.FirstLevel);
		MemoryStream stream = new MemoryStream();
		t.GetMethod("Save").Invoke(save, new object[] { new BinaryWriter(stream) });
		return stream.ToArray();
	}

	// 0.0.13856 has a reader but no writer in src: its bytes are laid out in the order its Load reads them.
	static byte[] Old13856()
	{
		MemoryStream stream = new MemoryStream();
		BinaryWriter w = new BinaryWriter(stream);
		// Three header ints, the version number last, in the layout ReadHeader reads back.
		w.Write(0); w.Write(0); w.Write(13856);
		w.Write(Prefabs.LevelNames.Length);
		for (int i = 0; i < Prefabs.LevelNames.Length; i++)
		{
			// Per level: name, status value and high score, in that order.
			w.Write(Prefabs.LevelNames[i]); w.Write(i < 2 ? 2 : 1); w.Write(0 == i ? 1234 : 0);
		}
		w.Write(1); w.Write("PickupTruck"); w.Write(2); w.Write(0);
		w.Write(1); w.Write("Nitro"); w.Write(1);
		w.Write(5000); w.Write(Scenes.FirstLevel); w.Write("PickupTruck");
		return stream.ToArray();
	}

	static Array Items(Type t, string nested, IEnumerable<object[]> values)
	{
		// A version without this nested type gets null, and Set then leaves its field untouched.
		Type item = t.GetNestedType(nested);
		if (null == item)
		{
			return null;
		}
		// Each object[] holds name and value pairs, which are set field by field on a new item.
		object[] all = values.Select(v => { object o = Activator.CreateInstance(item); for (int i = 0; i < v.Length; i += 2) Set(o, (string)v[i], v[i + 1]); return o; }).ToArray();
		// The items are copied into an array of the item type, because an object[] could not be
		// stored in the version's typed array field.
		Array array = Array.CreateInstance(item, all.Length);
		Array.Copy(all, array, all.Length);
		return array;
	}

	static void Set(object o, string name, object value)
	{
		FieldInfo f = o.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		if (null != f && null != value)
		{
			// Missing fields and null values are skipped, so one set of data fits every version.
			// Ints are converted with Enum.ToObject when the field is an enum.
			f.SetValue(o, f.FieldType.IsEnum ? Enum.ToObject(f.FieldType, value) : value);
		}
	}
}
