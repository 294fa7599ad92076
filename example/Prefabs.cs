// The Persistent and GameScripts prefabs and the game's definitions, as Unity's inspector would have set
// them: the singletons with their screens, chapters and levels, vehicles, upgrades, credit packs,
// achievements, leaderboards, sound events, and the starting save. Placeholder parts, no art.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Pack = LoadingScreen.Pack;

/// <summary>
/// Builds everything through static calls with Build as the only entry point; the GUI fields below
/// are shared state that ties each new part to whichever GUI root GuiRoot set up last.
/// </summary>
public static class Prefabs
{
	/// <summary>
	/// Both stay null until Build runs; BuildPersistent assigns Persistent and BuildGameScripts
	/// assigns GameScripts.
	/// </summary>
	public static GameObject Persistent, GameScripts;
	/// <summary>
	/// Every level name in chapter order, bonus levels included: 8 Farm, 7 Desert, 17 Stadium and
	/// 12 ReShoots, 44 in all.
	/// </summary>
	public static string[] LevelNames;
	/// <summary>
	/// TutorialLevel is passed as the second Farm level, and CutsceneLevel is the first Stadium
	/// level, whose definition Chapter marks with m_cutsceneLevel.
	/// </summary>
	public const string TutorialLevel = "FarmLevelTutorial", CutsceneLevel = "StadiumLevelIntro";

	/// <summary>
	/// The order here is the order of both the upgrade definitions and the save's upgrade entries.
	/// "Bailout" and "Sponsored" get no packs, so their names must also be members of
	/// StoreManager.IAPID, or Enum.Parse throws.
	/// </summary>
	static readonly string[] s_upgrades = { "JumpSuspension", "StickierTyres", "AntiMono", "AntiEndo", "VehicleParachute", "Supercharger", "Nitro",
		"QuickShift", "UnlimitedBoost", "Magnetism", "Durable", "QuickTilt", "StuntManParachute", "DanceMoves", "Bailout", "Sponsored" };
	/// <summary>
	/// Used twice, for the save's achievement entries and for AchievementManager's list, so the two
	/// always hold the same ids in the same order.
	/// </summary>
	static readonly string[] s_achievements = { "grp.FarmLevel1", "grp.TrickUpsideDown", "grp.TrickExplode", "grp.TrickFreefall", "grp.TrickTimeLeft",
		"grp.TrickNoParachute", "grp.TrickDestroyedHelicopter", "grp.GoldChpt1", "grp.GoldChpt2", "grp.GoldChpt3", "grp.GoldChpt4", "grp.BoughtAVehicle", "grp.BoughtAnUpgrade",
		"grp.OwnAllVehicles", "grp.OwnAllVehicles1", "grp.OwnAllVehicles2", "grp.UsedEveryVehicle", "grp.UsedBailOut", "grp.UsedUnlimitedBoost",
		"grp.UsedVehicleParachute", "grp.UsedSponsored", "grp.UsedDanceMoves", "grp.UpgradeGrounded", "grp.UpgradeNitro", "grp.UpgradePowerHungry",
		"grp.UpgradeShifty", "grp.UpgradeMagnetism", "grp.UpgradeAmour", "grp.UpgradeOffroader", "grp.UpgradeSkyDiver", "grp.ScoreFrontFlip",
		"grp.ScoreBackFlip", "grp.ReShootsLevel5", "grp.DoneItAll" };
	/// <summary>
	/// Each id drives a save entry, Scoreoid's list, a LeaderboardButton and a title key; the key
	/// drops the first four characters, so "grp.Chapter_Farm" becomes "LB_CHAPTER_FARM".
	/// </summary>
	static readonly string[] s_leaderboards = { "grp.Total", "grp.Chapter_Farm", "grp.Chapter_Desert", "grp.Chapter_Stadium", "grp.Chapter_ReShoots",
		"grp.Level_FarmB", "grp.Level_DesertB", "grp.Level_StadiumB", "grp.Level_ReShootsB" };
	/// <summary>
	/// s_cam, s_layer, s_slot and s_y are set by GuiRoot and read by Part and Fill, so every button
	/// built after a GuiRoot call lands on that root's camera, layer and grid.
	/// </summary>
	static GameObject s_cam;
	static int s_layer, s_slot;
	static float s_y;

	/// <summary>
	/// The order matters: chapters must exist before BuildPersistent stores them, and
	/// BuildGameScripts calls GuiRoot again, which ends all placement on Persistent's GUI.
	/// </summary>
	public static void Build()
	{
		// Icon caches prefabs by name; without this clear, a second Build would hand the new
		// vehicles the previous build's wheels, effects and icons.
		s_icons.Clear();
		LoadingScreen.ChapterDef[] chapters = {
			Chapter("Farm", LevelDefinition.Environment.Farm, "4WD", new[] { "WRX" }, "FarmLevel1", TutorialLevel, "FarmLevel2", "FarmLevel3", "FarmLevel4", "FarmLevel5", "FarmLevel6", "FarmLevelBonus"),
			Chapter("Desert", LevelDefinition.Environment.Desert, "DuneBuggy", new[] { "BigWheel", "BusMonsterTruck" }, "DesertLevel1", "DesertLevel2", "DesertLevel3", "DesertLevel4", "DesertLevel5", "DesertLevel6", "DesertLevelBonus"),
			Chapter("Stadium", LevelDefinition.Environment.Stadium, "StadiumRacer", new[] { "GeneralLee" }, CutsceneLevel, "StadiumLevel1", "StadiumLevel2", "StadiumLevel3", "StadiumLevel4", "StadiumLevel5", "StadiumLevel6",
				"StadiumLevel7", "StadiumLevel8", "StadiumLevel9", "StadiumLevel10", "StadiumLevel11", "StadiumLevel12", "StadiumLevel13", "StadiumLevel14", "StadiumLevel15", "StadiumLevelBonus"),
			Chapter("ReShoots", LevelDefinition.Environment.Mars, "MoonBuggy", new[] { "BatMobile", "Truckasaurus" }, "ReShootsLevel1", "ReShootsLevel2", "ReShootsLevel3", "ReShootsLevel4", "ReShootsLevel5",
				"ReShootsLevelBumpyLoopBack", "ReShootsLevelCaveEscape", "ReShootsLevelMXTrack", "ReShootsLevelThreadTheNeedle", "ReShootsLevel-Loop", "ReShootsLevelFarmHills", "ReShootsLevelBonus") };
		// Farm, Desert and Stadium play on in a row; LoadingScreen.UpdateUnlockBonus unlocks the reshoots (on Mars, the last on the farm)
		// once StadiumLevel15 is done.
		for (int i = 0; i < 2; i++)
		{
			// Chapter leaves the last regular level's m_nextLevel null, so this fills it in. For i
			// = 0, FarmLevel6 (index 6 of 8) leads to DesertLevel1; for i = 1, DesertLevel6 (index
			// 5 of 7) leads to StadiumLevelIntro.
			chapters[i].m_levelDefs[chapters[i].m_levelDefs.Length - 2].m_nextLevel = chapters[i + 1].m_levelDefs[0];
		}
		// Index 10 of ReShoots is ReShootsLevelFarmHills, which overrides the Mars environment
		// that Chapter gave every level in the chapter.
		chapters[3].m_levelDefs[10].m_environment = LevelDefinition.Environment.Farm;
		List<string> names = new List<string>();
		foreach (LoadingScreen.ChapterDef c in chapters)
		{
			foreach (LevelDefinition l in c.m_levelDefs)
			{
				names.Add(l.m_levelName);
			}
		}
		// Built by the flat walk above, so a level's index here is its chapter offset plus its
		// index within the chapter.
		LevelNames = names.ToArray();
		// Persistent is built first. Its parts all take layer 14 and slots near y 3000 before
		// BuildGameScripts resets the GUI state to layer 13.
		BuildPersistent(chapters);
		BuildGameScripts();
	}

	// Chapter levels chain by m_nextLevel; the last one is the chapter's bonus level ("B"), hidden at first. The fourth level
	// gives the vehicle, the last before the bonus level puts the others up for sale.
	static LoadingScreen.ChapterDef Chapter(string name, LevelDefinition.Environment env, string vehicle, string[] unhide, params string[] levels)
	{
		LevelDefinition[] defs = new LevelDefinition[levels.Length];
		// The loop runs backwards so that defs[i + 1] already exists when m_nextLevel links to it.
		for (int i = levels.Length - 1; i >= 0; i--)
		{
			// Fill gets no GameObject here, so it only gives unset strings "" and unset arrays an
			// empty array; any reference fields stay null.
			LevelDefinition d = defs[i] = Fill(EngineHost.Prefab(levels[i], typeof(LevelDefinition)).GetComponent<LevelDefinition>());
			d.m_levelName = levels[i];
			// Regular levels are numbered from 1 and the last entry shows "B". For Farm,
			// FarmLevel1 is "1", the tutorial is "2" and FarmLevelBonus is "B".
			d.m_levelDisplayName = i < levels.Length - 1 ? (i + 1).ToString() : "B";
			d.m_environment = env;
			d.m_loadingScreenTextKey = "LOADING_" + name.ToUpper();
			d.m_cutsceneLevel = levels[i] == CutsceneLevel;
			// Only indices below Length - 2 link forward. With 8 levels, indices 0 to 5 point at
			// the next level, and FarmLevel6 and the bonus level get null.
			d.m_nextLevel = i < levels.Length - 2 ? defs[i + 1] : null;
			// Thresholds grow with position: index 0 needs 500/1000/1500, and index 3 needs
			// 800/1450/2100.
			d.m_scoreForTrophies = new[] { 500 + 100 * i, 1000 + 150 * i, 1500 + 200 * i };
			d.m_unlockedMessage = "MSG_LEVEL_UNLOCKED";
		}
		// Only the first Farm level asks for a rating; for the other chapters the flag is false.
		defs[0].m_askToRate = "Farm" == name;
		// These fixed indices apply in every chapter, so every chapter needs at least four levels.
		// In Farm, index 1 is the tutorial.
		defs[1].m_freeUpgrades = new[] { "Nitro" };
		defs[1].m_vehicleUntilCompleted = "PickupTruck";
		defs[2].m_freeUpgrades = new[] { "VehicleParachute", "StuntManParachute" };
		defs[2].m_upgradeToUnlockOnCompletion = new[] { "JumpSuspension", "StickierTyres", "AntiMono" };
		defs[2].m_upgradeUnlockMessage = "MSG_UPGRADES_UNLOCKED";
		// The fourth level unlocks the chapter's own vehicle, such as "4WD" for Farm.
		defs[3].m_vehicleToUnlockOnCompletion = vehicle;
		defs[3].m_vehicleUnlockMessage = "MSG_VEHICLE_UNLOCKED";
		// Length - 2 is the last regular level. The vehicles it unhides are the ones
		// BuildPersistent hides in the starting save.
		defs[levels.Length - 2].m_vehiclesToUnhideOnCompletion = unhide;
		defs[levels.Length - 2].m_vehicleUnhideMessage = "MSG_VEHICLE_UNHIDDEN";
		// Only Stadium's last regular level (StadiumLevel15) shows the credits.
		defs[levels.Length - 2].m_showCreditsAfter = "Stadium" == name;
		return new LoadingScreen.ChapterDef { m_chapterName = name, m_chapterDisplayName = "CHAPTER_" + name.ToUpper(), m_levelDefs = defs };
	}

	static void BuildPersistent(LoadingScreen.ChapterDef[] chapters)
	{
		// One prefab carries all these managers, so the later GetComponent calls on root find them
		// without creating anything.
		GameObject root = Persistent = EngineHost.Prefab("Persistent", typeof(Persistent), typeof(RealTime), typeof(SaveGame), typeof(LoadingScreen),
			typeof(StoreManager), typeof(SocialManager), typeof(Scoreoid), typeof(AchievementManager), typeof(Chartboost), typeof(FBManager), typeof(TWManager));
		root.transform.position = new Vector3(0, 3000, 0);
		// Puts Persistent's GUI camera on layer 14 at y 3000; every button Part makes until the
		// next GuiRoot call is placed on this grid.
		GuiRoot(root, 14, 3000);
		LoadingScreen ls = root.GetComponent<LoadingScreen>();
		ls.m_chapterDefinitions = chapters;
		// Order, cost and the chapter that unlocks each vehicle. The starting save follows this
		// order, and Caddy, costing 0 with chapter -1, is kept hidden there.
		ls.m_vehicleDefinitions = new[] { Vehicle("PickupTruck", 0, 1, "Truck"), Vehicle("4WD", 2000, 1, "Truck"), Vehicle("WRX", 3000, 1, "Buggy"),
			Vehicle("DuneBuggy", 5000, 2, "Buggy"), Vehicle("BigWheel", 6000, 2, "Truck"), Vehicle("BusMonsterTruck", 7000, 2, "Truck"), Vehicle("StadiumRacer", 8000, 3, "Buggy"),
			Vehicle("GeneralLee", 9000, 3, "Truck"), Vehicle("Ambo", 10000, 3, "Truck"), Vehicle("MoonBuggy", 12000, 4, "Buggy"), Vehicle("BatMobile", 14000, 4, "Truck"),
			Vehicle("Truckasaurus", 16000, 4, "Truck"), Vehicle("Caddy", 0, -1, "Truck") };
		List<LoadingScreen.UpgradeDef> upgrades = new List<LoadingScreen.UpgradeDef>();
		foreach (string u in s_upgrades)
		{
			// Bailout and Sponsored get no packs, DanceMoves gets one (1 for 3000), and every
			// other upgrade gets three (3 for 300, 10 for 900, 25 for 2000).
			Pack[] packs = "Bailout" == u || "Sponsored" == u ? new Pack[0] : "DanceMoves" == u ? new[] { new Pack { m_amount = 1, m_cost = 3000 } }
				: new[] { new Pack { m_amount = 3, m_cost = 300 }, new Pack { m_amount = 10, m_cost = 900 }, new Pack { m_amount = 25, m_cost = 2000 } };
			// m_iapID is parsed only for upgrades without packs; the rest get IAPID.None. Each
			// icon is an UpgradeButton item named after the upgrade, such as "NitroIcon".
			upgrades.Add(new LoadingScreen.UpgradeDef { m_upgradeName = u, m_displayName = "UPGRADE_" + u.ToUpper(), m_description = "UPGRADE_" + u.ToUpper() + "_DESC",
				m_descriptionAndroid = "UPGRADE_" + u.ToUpper() + "_DESC", m_iconPrefab = Item<UpgradeButton>(u + "Icon"), m_packs = packs,
				m_iapID = 0 == packs.Length ? (StoreManager.IAPID)Enum.Parse(typeof(StoreManager.IAPID), u) : StoreManager.IAPID.None });
		}
		ls.m_upgradeDefinitions = upgrades.ToArray();
		// Four amounts, as many as the BuyPack buttons BuildGameScripts puts on the credits
		// screen.
		ls.m_creditsPackAmounts = new[] { 5000, 12000, 30000, 80000 };
		ls.m_gamebotExtraLevels = new string[0];
		ls.m_loadingScreenText = Part<LoadingScreenText>(root, "LoadingScreenText");
		// The text is made as a filled part and then switched off.
		ls.m_loadingScreenText.gameObject.SetActive(false);

		// The starting save: every level (bonus levels hidden), vehicle (hidden where a level unhides it later, or the code: the director's gift
		// and the ambulance; the others for sale), upgrade, achievement and board
		SaveGameData save = root.GetComponent<SaveGame>().m_saveGameData = new SaveGameData { m_totalCredits = 1000 };
		List<SaveGameData.LevelDef> levels = new List<SaveGameData.LevelDef>();
		// Caddy and Ambo start hidden; the loop below adds every vehicle some level unhides.
		List<string> hidden = new List<string> { "Caddy", "Ambo" };
		foreach (LoadingScreen.ChapterDef c in chapters)
		{
			for (int i = 0; i < c.m_levelDefs.Length; i++)
			{
				// The last entry of each chapter (its bonus level) starts Hidden; all other
				// levels, the first included, start Locked.
				levels.Add(new SaveGameData.LevelDef { m_levelName = c.m_levelDefs[i].m_levelName, m_levelStatus = i == c.m_levelDefs.Length - 1 ? SaveGameData.LevelStatus.Hidden : SaveGameData.LevelStatus.Locked });
				// This relies on Fill having given every other level an empty array rather than
				// null, so only each chapter's last regular level adds names.
				hidden.AddRange(c.m_levelDefs[i].m_vehiclesToUnhideOnCompletion);
			}
		}
		save.m_levels = levels.ToArray();
		// PickupTruck starts Unlocked; Caddy, Ambo, WRX, BigWheel, BusMonsterTruck, GeneralLee,
		// BatMobile and Truckasaurus start Hidden; 4WD, DuneBuggy, StadiumRacer and MoonBuggy
		// start Locked.
		save.m_vehicles = Array.ConvertAll(ls.m_vehicleDefinitions, v => new SaveGameData.VehicleDef { m_vehicleName = v.m_vehicleName,
			m_purchaseStatus = "PickupTruck" == v.m_vehicleName ? SaveGameData.PurchaseStatus.Unlocked : hidden.Contains(v.m_vehicleName) ? SaveGameData.PurchaseStatus.Hidden : SaveGameData.PurchaseStatus.Locked });
		save.m_upgrades = Array.ConvertAll(s_upgrades, u => new SaveGameData.UpgradeDef { m_upgradeName = u, m_purchaseStatus = "DanceMoves" == u ? SaveGameData.PurchaseStatus.Hidden : SaveGameData.PurchaseStatus.Locked });
		save.m_achievements = Array.ConvertAll(s_achievements, a => new SaveGameData.Achievement { m_id = a });
		save.m_leaderboards = Array.ConvertAll(s_leaderboards, b => new SaveGameData.Leaderboard { m_id = b });
		// A fresh save points at FarmLevel1, the first entry of m_levels.
		save.m_lastLevelLoaded = save.m_levels[0].m_levelName;

		AchievementManager am = root.GetComponent<AchievementManager>();
		// Every achievement is worth 10, and only grp.DoneItAll is hidden.
		am.m_achievements = Array.ConvertAll(s_achievements, a => new AchievementManager.Achievement { m_id = a, m_hidden = "grp.DoneItAll" == a, m_score = 10 });
		am.m_popupManager = Part<PopupManager>(root, "PopupManager");
		SocialManager sm = root.GetComponent<SocialManager>();
		sm.m_achievementManager = am;
		// Only FarmLevel1 has a level-finish achievement entry.
		sm.m_levelFinishAchievements = new[] { new SocialManager.LevelAchievement { m_levelName = "FarmLevel1" } };
		root.GetComponent<Scoreoid>().m_leaderboards = s_leaderboards;

		// Alerts, popups, the busy spinner and the language list, drawn by the Persistent GUI camera
		AlertScreen alert = Part<AlertScreen>(root, "AlertScreen");
		// Made without Fill, so m_alertScreen can be set first; Fill then skips the live reference
		// instead of making a new AlertScreen. The same pattern recurs below.
		AlertManager alerts = Part<AlertManager>(root, "AlertManager", false);
		alerts.m_alertScreen = alert;
		Fill(alerts, alerts.gameObject);
		Part<PopupDisplay>(root, "PopupDisplay");
		Part<BusyScreen>(root, "BusyScreen");
		LanguageSelect lang = Part<LanguageSelect>(root, "LanguageSelect");
		// Each language button takes the next free slot on Persistent's GUI grid, since GuiRoot
		// has not yet been called for GameScripts.
		lang.m_langButtons = new[] { Lang(lang, LanguageCode.EN), Lang(lang, LanguageCode.DE) };
	}

	static GUIButton Lang(LanguageSelect lang, LanguageCode code)
	{
		// The button is named from the enum value, such as "ENButton", and sits under the
		// LanguageSelect object.
		GUIButton b = Part<GUIButton>(lang.gameObject, code + "Button");
		// The LanguageSelection component on the button carries the code it selects.
		b.gameObject.AddComponent<LanguageSelection>().m_code = code;
		return b;
	}

	static void BuildGameScripts()
	{
		GameObject root = GameScripts = EngineHost.Prefab("GameScripts", typeof(GameScripts), typeof(LevelTime), typeof(SoundSystem), typeof(UnitySoundSystem),
			typeof(SoundListener), typeof(TimerSound), typeof(WindSounds), typeof(EnvironmentSounds));
		// The listener lives on the same root, so the environment sounds follow GameScripts' own
		// SoundListener.
		root.GetComponent<EnvironmentSounds>().m_soundListener = root.GetComponent<SoundListener>();
		GameObject sounds = Child(root, "Sounds");
		List<UnitySoundSystem.SoundEvent> events = new List<UnitySoundSystem.SoundEvent>();
		// Each call adds events in order with one group number and loop flag. Group 3 holds the
		// menu sounds, which are the only ones that ignore a listener pause.
		Sounds(events, sounds, 3, true, "Counter_Beep", "Ramp");
		Sounds(events, sounds, 3, false, "Confirm", "Cancel", "Select", "Back", "Swoosh", "Purchase", "Clapper", "Timer_click", "Star", "Upgrade_confirm", "power_chord", "Sponsor_Stamp", "counter_beep_single", "Firework_bang");
		Sounds(events, sounds, 0, true, "Crowd", "Environment", "Atmos", "Music01");
		// Ambiences go in group 0 with the other looping beds.
		Ambience(events, sounds, "Hawk_Desert", "Moonscape");
		Sounds(events, sounds, 0, false, "Crowd_Cheer", "Crowd_Cheer_Delay", "Crowd_aww");
		Sounds(events, sounds, 1, true, "Truck", "Buggy", "Bike01", "Road_Noise", "Metal_track_crush", "Skid");
		Sounds(events, sounds, 1, false, "Ground Impact", "Start_Skid");
		Sounds(events, sounds, 2, true, "Helicopter", "Helicopter Large", "Road");
		Sounds(events, sounds, 4, true, "Parachute_Flap", "Rocket", "Super_Charger", "Nitro");
		Sounds(events, sounds, 4, false, "Explode", "Parachute", "Doh", "Magnet", "Vehicle_Landing", "Gate_Triggers", "Crash");
		root.GetComponent<UnitySoundSystem>().m_soundEvents = events.ToArray();

		// The menu screens under GUI (GameController and CreditsController reactivate them on each load)
		GameObject gui = Child(root, "GUI", 0, 2000);
		GuiRoot(gui, 13, 2000);
		GameObject offScreenCam = Child(gui, "OffScreenCamera", 0, -1000);
		// Child copied the GUI layer 13 from its parent, so it is set back to 0 here.
		offScreenCam.layer = 0;
		offScreenCam.AddComponent<Camera>().orthographic = true;
		// The menu area that the off-screen camera shows, clipped to the GUI camera's view.
		OffScreenWindow window = Part<OffScreenWindow>(gui, "OffScreenWindow", false);
		window.gameObject.AddComponent<BoxCollider>().size = new Vector3(1.2f, 1, 0.1f);
		// Assigned by hand because the window is never filled; s_cam is now the GameScripts GUI
		// camera from the GuiRoot call above.
		window.m_GUICameraGO = s_cam;
		window.m_offScreenCameraGO = offScreenCam;
		QuitScreen quit = Part<QuitScreen>(gui, "QuitScreen");
		AppPausedScreen paused = Part<AppPausedScreen>(gui, "AppPausedScreen", false);
		paused.m_quitScreen = quit;
		Fill(paused, paused.gameObject);
		// Loadout is filled only after its sub-screens are assigned, so Fill keeps them and
		// creates just the parts still missing.
		LoadoutScreen loadout = Part<LoadoutScreen>(gui, "LoadOutScreen", false);
		loadout.m_quitScreen = quit;
		loadout.m_loadoutOffScreenCameraGO = offScreenCam;
		loadout.m_buyUpgradeScreen = Part<BuyUpgradeScreen>(loadout.gameObject, "BuyUpgradeScreen", false);
		loadout.m_buyUpgradeScreen.m_buyButtons = new[] { Part<FlashingButton>(loadout.m_buyUpgradeScreen.gameObject, "Buy1"), Part<FlashingButton>(loadout.m_buyUpgradeScreen.gameObject, "Buy2"), Part<FlashingButton>(loadout.m_buyUpgradeScreen.gameObject, "Buy3") };
		// Gives one Cost text under each buy button, in the same order as m_buyButtons.
		loadout.m_buyUpgradeScreen.m_costTexts = Array.ConvertAll(loadout.m_buyUpgradeScreen.m_buyButtons, b => Part<TextMesh>(b.gameObject, "Cost"));
		Fill(loadout.m_buyUpgradeScreen, loadout.m_buyUpgradeScreen.gameObject);
		loadout.m_buyCreditsScreen = Part<BuyCreditsScreen>(loadout.gameObject, "BuyCreditsScreen", false);
		loadout.m_buyCreditsScreen.m_buyButtons = new GUIButton[4];
		// Five cost slots: four for the packs, set in the loop, and a fifth for the sponsor
		// button.
		loadout.m_buyCreditsScreen.m_costs = new TextMesh[5];
		for (int i = 0; i < 4; i++)
		{
			loadout.m_buyCreditsScreen.m_buyButtons[i] = Part<GUIButton>(loadout.m_buyCreditsScreen.gameObject, "BuyPack" + (i + 1));
			loadout.m_buyCreditsScreen.m_costs[i] = Part<TextMesh>(loadout.m_buyCreditsScreen.m_buyButtons[i].gameObject, "Cost");
		}
		Fill(loadout.m_buyCreditsScreen, loadout.m_buyCreditsScreen.gameObject);
		// m_sponsorButton exists only once the Fill above has run, so slot 4 can be set only now.
		// Fill left it unset because the array was already non-null.
		loadout.m_buyCreditsScreen.m_costs[4] = Part<TextMesh>(loadout.m_buyCreditsScreen.m_sponsorButton.gameObject, "Cost");
		// Creates m_objectivesDisplay, m_vehicleSelect and m_vehicleUpgrade, which the lines below
		// read, so it must come before them.
		Fill(loadout, loadout.gameObject);
		ObjectivesDisplay objectives = loadout.m_objectivesDisplay;
		// Two separate prefabs share the name "ObjectiveText"; the bonus text prefabs reuse the
		// first one.
		objectives.m_maxUpgradesTextPrefab = new[] { Item<TextMesh>("ObjectiveText"), Item<TextMesh>("ObjectiveText") };
		objectives.m_bonusTextPrefab = objectives.m_bonusTextLongPrefab = objectives.m_maxUpgradesTextPrefab[0];
		// Singular and plural keys, each paired with the width at the same index on the next line.
		objectives.m_maxUpgradesText = new[] { "OBJECTIVES_ADDON", "OBJECTIVES_ADDONS" };
		objectives.m_maxUpgradesTextWidth = new[] { 0.5f, 0.55f };
		objectives.m_bonusText = "CURRENCY_NAME";
		objectives.m_bonusTextLong = "OBJECTIVES_BONUS";
		loadout.m_vehicleSelect.m_buttonSpacing = loadout.m_vehicleUpgrade.m_buttonSpacing = 0.02f;
		loadout.m_vehicleSelect.transform.localPosition = new Vector3(-3, 1.2f, 0);
		loadout.m_vehicleUpgrade.transform.localPosition = new Vector3(2.5f, 1.2f, 0);
		loadout.m_vehicleUpgrade.m_multiSelect = true;

		LevelSelectScreen select = Part<LevelSelectScreen>(gui, "LevelSelectScreen", false);
		select.m_quitScreen = quit;
		select.m_offScreenCameraGO = offScreenCam;
		// Four chapter buttons, one for each chapter Build defines.
		select.m_chapterButtons = new[] { Part<ChapterButton>(select.gameObject, "Chapter1"), Part<ChapterButton>(select.gameObject, "Chapter2"), Part<ChapterButton>(select.gameObject, "Chapter3"),
			Part<ChapterButton>(select.gameObject, "Chapter4") };
		select.m_leaderboardsScreen = Part<LeaderboardsScreen>(select.gameObject, "LeaderboardsScreen", false);
		select.m_leaderboardsScreen.m_leaderboardsList = Part<LeaderboardsList>(select.m_leaderboardsScreen.gameObject, "LeaderboardsList", false);
		LeaderboardsList boards = select.m_leaderboardsScreen.m_leaderboardsList;
		boards.transform.localPosition = new Vector3(4.5f, 2.8f, 0);
		boards.m_leaderboardsList = Array.ConvertAll(s_leaderboards, b => Part<LeaderboardButton>(boards.gameObject, b));
		for (int i = 0; i < s_leaderboards.Length; i++)
		{
			// Rows are spaced 0.4 apart, starting one step down, so grp.Total sits at y -0.4 and
			// the ninth board at -3.6.
			boards.m_leaderboardsList[i].transform.localPosition = new Vector3(0, -0.4f * (i + 1), 0);
		}
		// The list is filled before its screen so that the screen's Fill finds the list already
		// set and leaves it alone.
		Fill(select.m_leaderboardsScreen.m_leaderboardsList, select.m_leaderboardsScreen.m_leaderboardsList.gameObject);
		Fill(select.m_leaderboardsScreen, select.m_leaderboardsScreen.gameObject);
		select.m_leaderboardScreen = Part<LeaderboardScreen>(select.gameObject, "LeaderboardScreen", false);
		// Key example: "grp.Level_FarmB" becomes "LB_LEVEL_FARMB".
		select.m_leaderboardScreen.m_leaderboardTitleKeys = Array.ConvertAll(s_leaderboards, b => "LB_" + b.Substring(4).ToUpper());
		Fill(select.m_leaderboardScreen, select.m_leaderboardScreen.gameObject);
		// m_friendsButton and m_allTimeButton are created by the Fill just above, so the labels
		// can only be added after it.
		Part<TextMesh>(select.m_leaderboardScreen.m_friendsButton.gameObject, "Label");
		Part<TextMesh>(select.m_leaderboardScreen.m_allTimeButton.gameObject, "Label");
		// m_leaderboardList also comes from that Fill.
		select.m_leaderboardScreen.m_leaderboardList.m_leaderboardListItemPrefab = Item<LeaderboardListItem>("LeaderboardListItem");
		// Creates m_achievementsScreen and m_levelButtons, which the next lines depend on.
		Fill(select, select.gameObject);
		select.m_achievementsScreen.m_achievementsList.m_achievementListItemPrefab = Item<AchievementListItem>("AchievementListItem");
		// Item puts LevelButton prefabs on layer 15, the layer of the camera made below.
		select.m_levelButtons.m_levelButtonPrefab = Item<LevelButton>("LevelButton");
		select.m_levelButtons.m_buttonSpacingX = select.m_levelButtons.m_buttonSpacing = 0.5f;
		// The level buttons are laid out along z, so their own camera looks along -x (layer 15, found by tap).
		GameObject side = select.m_levelButtons.m_GUICameraGO = Child(gui, "LevelButtonsCamera", 10, 0);
		// Overrides the (10, 0, 0) position Child gave it.
		side.transform.localPosition = new Vector3(10, 0, 6);
		side.transform.rotation = Quaternion.Euler(0, -90, 0);
		side.layer = 15;
		side.AddComponent<Camera>().orthographic = true;
		side.camera.orthographicSize = 3.2f;
		// m_buttonPosition is the Transform that Fill created.
		select.m_levelButtons.m_buttonPosition.localPosition = new Vector3(0, 1, 3);

		OptionsScreen options = Part<OptionsScreen>(gui, "OptionsScreen", false);
		// Options uses the same vehicle select as the loadout screen instead of a second one.
		options.m_vehicleSelect = loadout.m_vehicleSelect;
		options.m_blackBars = Part<GUIBlackBars>(gui, "GUIBlackBars");
		options.m_blackBars.m_bars = new[] { Child(options.m_blackBars.gameObject, "Top Bar").transform, Child(options.m_blackBars.gameObject, "Bottom Bar").transform };
		options.m_soundToggle = Part<SoundToggle>(options.gameObject, "SoundToggle");
		options.m_speedToggle = Part<SpeedToggle>(options.gameObject, "SpeedToggle");
		// Creates m_langButton, among other parts, which the label below needs.
		Fill(options, options.gameObject);
		// The language button's label: a LocalizedTextMesh, re-localized when the screen is shown again after LanguageSelect.
		TextMesh label = Part<TextMesh>(options.m_langButton.gameObject, "Label");
		LocalizedTextMesh loc = label.gameObject.AddComponent<LocalizedTextMesh>();
		// Set by reflection because Fill and plain assignment reach only public fields. GetField
		// returns null if the name is missing, and SetValue would then throw.
		typeof(LocalizedTextMesh).GetField("m_textMesh", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(loc, label);
		typeof(LocalizedTextMesh).GetField("m_textKey", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(loc, "OPTIONS_LANGUAGE");
		RewardScreen reward = Part<RewardScreen>(gui, "RewardScreen", false);
		// Two vehicle rewards and three upgrade rewards. RewardItem is not a component, so each
		// one is filled onto its own child below.
		reward.m_unhideVehicleRewards = new[] { new RewardScreen.RewardItem(), new RewardScreen.RewardItem() };
		reward.m_unlockedUpgradeRewards = new[] { new RewardScreen.RewardItem(), new RewardScreen.RewardItem(), new RewardScreen.RewardItem() };
		for (int i = 0; i < 3; i++)
		{
			// Children are named "UpgradeReward0" to "UpgradeReward2" and "VehicleReward0" to
			// "VehicleReward1".
			Fill(reward.m_unlockedUpgradeRewards[i], Child(reward.gameObject, "UpgradeReward" + i));
			if (i < 2)
			{
				Fill(reward.m_unhideVehicleRewards[i], Child(reward.gameObject, "VehicleReward" + i));
			}
		}
		reward.m_rateUsMessage = "MSG_RATE_US";
		reward.m_rateUsRewardMessage = "MSG_RATE_US_REWARD";
		reward.m_rateUsRewardCreditsMessage = "MSG_RATE_US_CREDITS";
		reward.m_rateUsButtonPrefab = Item<GUIButton>("RateUsButton");
		// Runs after the reward arrays are set, so it fills only the remaining fields.
		Fill(reward, reward.gameObject);
	}

	// One event a name, each played by its own AudioSource with a blank clip (a one-shot's a second long); loops carry their parameters.
	static void Sounds(List<UnitySoundSystem.SoundEvent> events, GameObject parent, int group, bool loop, params string[] names)
	{
		foreach (string name in names)
		{
			// The child name starts with the group, such as "3Confirm", so one name used in two
			// groups still gets two distinct objects.
			AudioSource source = Child(parent, group + name).AddComponent<AudioSource>();
			// Loops get a clip length of 0 and one-shots a length of 1.
			source.clip = new AudioClip { name = name, length = loop ? 0 : 1 };
			source.loop = loop;
			// Only loops get parameters, all seven of them. Each name must be a key of s_paramMax
			// or the lookup throws. Volume-only parameters fix pitch at 1, while the others span
			// pitch 0.5 to 2.
			UnitySoundSystem.SoundParam[] ps = Array.ConvertAll(loop ? new[] { "rpm", "RPM", "load", "Speed", "ground contact", "Intensity", "param00" } : new string[0],
				p => new UnitySoundSystem.SoundParam { m_paramName = p, m_maxPitchValue = s_paramMax[p], m_maxVolValue = s_paramMax[p], m_minPitch = s_volumeOnly.Contains(p) ? 1 : 0.5f,
					m_maxPitch = s_volumeOnly.Contains(p) ? 1 : 2, m_minVol = 0.25f });
			// Each event has exactly one source and no randomised or ambience parts. Only group 3
			// ignores a listener pause.
			events.Add(new UnitySoundSystem.SoundEvent { m_eventName = name, m_eventGroup = group, m_audioSources = new[] { source }, m_ignoreListenerPause = 3 == group,
				m_randomisedSounds = new RandomisedSound[0], m_ambienceCollections = new AmbienceCollection[0], m_soundParams = ps });
		}
	}

	// The top of each parameter's range: pitch 0.5-2 and volume 0.25-1 follow it from 0 to there; load and
	// ground contact set only the volume, so the engine's pitch follows rpm and the road noise's its speed.
	static readonly Dictionary<string, float> s_paramMax = new Dictionary<string, float> { ["rpm"] = 5000, ["RPM"] = 5000, ["load"] = 1, ["Speed"] = 1, ["ground contact"] = 1, ["Intensity"] = 3, ["param00"] = 10 };
	/// <summary>
	/// Pitch stays fixed at 1 for these parameters in Sounds.
	/// </summary>
	static readonly HashSet<string> s_volumeOnly = new HashSet<string> { "load", "ground contact" };

	// An ambience played as a whole: a looping bed and a randomised one-shot (AmbienceCollection).
	static void Ambience(List<UnitySoundSystem.SoundEvent> events, GameObject parent, params string[] names)
	{
		foreach (string name in names)
		{
			// The "0" prefix matches group 0, the group the event below is filed under.
			AmbienceCollection amb = Child(parent, "0" + name).AddComponent<AmbienceCollection>();
			AudioSource bed = Child(amb.gameObject, "Bed").AddComponent<AudioSource>();
			bed.clip = new AudioClip { name = name + "_bed" };
			bed.loop = true;
			GameObject callGO = Child(amb.gameObject, "Call");
			// The AudioSource is added before the RandomisedSound on the same object.
			callGO.AddComponent<AudioSource>();
			RandomisedSound call = callGO.AddComponent<RandomisedSound>();
			call.m_audioClips = new[] { new AudioClip { name = name + "_call", length = 1 } };
			amb.m_loops = new[] { bed };
			amb.m_randomisedSounds = new[] { call };
			// The event plays nothing directly; its only sound is the ambience collection.
			events.Add(new UnitySoundSystem.SoundEvent { m_eventName = name, m_eventGroup = 0, m_audioSources = new AudioSource[0], m_randomisedSounds = new RandomisedSound[0],
				m_ambienceCollections = new[] { amb }, m_soundParams = new UnitySoundSystem.SoundParam[0] });
		}
	}

	// A vehicle: body with Car and Engine, its named parts, two wheels, a rider, and the prefabs it spawns.
	static LoadingScreen.VehicleDef Vehicle(string name, int cost, int chapter, string sound)
	{
		// Each vehicle gets its own prefab, named after it, with a 1200 mass.
		GameObject root = EngineHost.Prefab(name, typeof(Rigidbody), typeof(Car), typeof(Engine));
		root.GetComponent<Rigidbody>().mass = 1200;
		Car car = root.GetComponent<Car>();
		foreach (string part in new[] { "Sprite", "DamagedSprite", "Rocket", "Rocket2", "Supercharger" })
		{
			GameObject body = Child(root, part);
			body.tag = "Player";
			body.AddComponent<MeshCollider>().sharedMesh = Box();
		}
		foreach (string part in new[] { "Rocket FX Locator", "Explode FX Locator", "Nitro FX Locator", "Stunt Man Spawn", "Parachute Hinge Locator", "JumpSuspension", "SponsorLogo", "Armour" })
		{
			Child(root, part);
		}
		// The parachute bag is the only plain part that gets an animated sprite.
		Child(root, "ParachuteBag").AddComponent<tk2dAnimatedSprite>();
		car.m_upgradeTextLocator = Child(root, "UpgradeTextLocator").transform;
		Rider rider = Child(root, "Rider").AddComponent<Rider>();
		car.m_riderGO = rider.gameObject;
		// Three poses, ordered from leaning back to leaning forward.
		rider.m_poses = new[] { Child(rider.gameObject, "LeanBack"), Child(rider.gameObject, "Upright"), Child(rider.gameObject, "LeanForward") };
		rider.m_head = Child(rider.gameObject, "Head", 0, 1.2f).transform;
		rider.m_shoulder = Child(rider.gameObject, "Shoulder", 0, 0.8f).transform;
		car.m_rocketFX = Icon("RocketFX", typeof(ParticleEmitter));
		// Debris is cached per vehicle name, while RocketFX and VehicleParachute come from Icon's
		// cache and are shared by every vehicle.
		car.m_debrisPrefab = car.m_damageDebrisPrefab = Icon(name + "Debris", typeof(Rigidbody), typeof(BoxCollider));
		car.m_parachutePrefab = Icon("VehicleParachute", typeof(Rigidbody), typeof(HingeJoint), typeof(VehicleParachuteRopes));
		// The shared parachute prefab gets its rope array set again on every Vehicle call.
		car.m_parachutePrefab.GetComponent<VehicleParachuteRopes>().m_ropeMeshs = new RopeMesh[0];
		car.m_rocketForce = 20000;
		car.m_soundEvent = sound;
		// Icon's cache gives every vehicle the same three wheel prefabs, so only the first call
		// after Build clears the cache finds Spin with no children and adds the Spin and Skid
		// children.
		GameObject wheel = Icon("Wheel", typeof(MeshRenderer)), spin = Icon("WheelSpin"), skid = Icon("WheelSkid");
		if (0 == spin.transform.childCount)
		{
			Child(spin, "Spin").AddComponent<tk2dAnimatedSprite>();
			Child(skid, "Skid").AddComponent<ParticleSystem>();
		}
		// The free front wheel sits at x 1.3 and the driven back wheel at x -1.3, both at y -0.4.
		car.m_freeWheels = new[] { new WheelDef { m_wheelColliderGO = Child(root, "FrontWheel", 1.3f, -0.4f), m_wheelPrefab = wheel, m_spinPrefab = spin, m_skidPrefab = skid, m_frontWheel = true } };
		car.m_driveWheels = new[] { new WheelDef { m_wheelColliderGO = Child(root, "BackWheel", -1.3f, -0.4f), m_wheelPrefab = wheel, m_spinPrefab = spin, m_skidPrefab = skid } };
		car.m_freeWheels[0].m_wheelColliderGO.AddComponent<WheelCollider>();
		car.m_driveWheels[0].m_wheelColliderGO.AddComponent<WheelCollider>();
		Engine engine = root.GetComponent<Engine>();
		// Thresholds are kept in order: min 1000 < shift down 2500 < shift up 5500 < max 6500.
		engine.m_gears = new[] { 3.5f, 2.2f, 1.5f, 1.1f };
		engine.m_finalRatio = 3.4f;
		engine.m_sound = sound;
		engine.m_minRPM = 1000;
		engine.m_shiftDownRPM = 2500;
		engine.m_shiftUpRPM = 5500;
		engine.m_maxRPM = 6500;
		engine.m_maxTorque = 400;
		engine.m_nitroFX = Icon("NitroFX", typeof(ParticleEmitter));
		engine.m_exhaustFX = Icon("ExhaustFX", typeof(ParticleEmitter));
		// The key example for "4WD" is "VEHICLE_4WD", and the description key is
		// "VEHICLE_4WD_DESC".
		string key = "VEHICLE_" + name.ToUpper();
		return new LoadingScreen.VehicleDef { m_vehicleName = name, m_displayName = key, m_description = key + "_DESC", m_iconPrefab = Item<VehicleButton>(name + "Icon"),
			m_vehiclePrefab = root, m_bestWithIconPrefab1 = Icon("NitroIcon"), m_bestWithIconPrefab2 = Icon("DurableIcon"), m_bestWithIconPrefab3 = Icon("MagnetismIcon"),
			m_cost = cost, m_unlockedWithChpt = chapter };
	}

	// A collider mesh with one vertex per triangle corner, as the car's wind normals need.
	static Mesh Box()
	{
		// Two triangles over x -2 to 2 and y -0.5 to 0.5, with six vertices so that no corner is
		// shared.
		Vector3[] v = { new Vector3(-2, -0.5f, 0), new Vector3(2, -0.5f, 0), new Vector3(2, 0.5f, 0), new Vector3(-2, -0.5f, 0), new Vector3(2, 0.5f, 0), new Vector3(-2, 0.5f, 0) };
		return new Mesh { vertices = v, triangles = new[] { 0, 1, 2, 3, 4, 5 } };
	}

	/// <summary>
	/// The first call for a name decides its components; later calls with other types get the
	/// cached object unchanged.
	/// </summary>
	static readonly Dictionary<string, GameObject> s_icons = new Dictionary<string, GameObject>();
	static GameObject Icon(string name, params Type[] types)
	{
		GameObject go;
		if (!s_icons.TryGetValue(name, out go))
		{
			// With no types given, the prefab gets a tk2dSprite.
			s_icons[name] = go = EngineHost.Prefab(name, 0 == types.Length ? new[] { typeof(tk2dSprite) } : types);
		}
		return go;
	}

	// A list item prefab with its parts filled in.
	static GameObject Item<T>(string name) where T : Component
	{
		// A standalone prefab, not parented under the caller.
		GameObject go = EngineHost.Prefab(name);
		T c = go.AddComponent<T>();
		if (c is GUIButton)
		{
			// Drawn by the menu (GameScripts GUI) camera; a buy or info part sits right of its icon.
			go.AddComponent<tk2dSprite>();
			// The layer is fixed and does not come from s_layer: 15 for level buttons, to match
			// their own camera, and 13 for all other buttons.
			go.layer = c is LevelButton ? 15 : 13;
			// Names starting with "Buy" or "Info" shift the collider 0.45 to the right.
			Child(go, "Collider", name.StartsWith("Buy") || name.StartsWith("Info") ? 0.45f : 0).AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.25f, 0.1f);
			// GetChild(0) is taken to be the Collider just added; it moves to layer 12.
			go.transform.GetChild(0).gameObject.layer = 12;
			if (c is LevelButton lb)
			{
				lb.m_collider = go.transform.GetChild(0).gameObject;
			}
		}
		Fill(c, go);
		return go;
	}

	// The GUI camera of a prefab: its own layer for the buttons and its own strip of the world, above the level's.
	static void GuiRoot(GameObject parent, int layer, float y)
	{
		// Resets the grid, so the first button under this root takes slot 0.
		s_layer = layer;
		s_slot = 0;
		s_y = y;
		s_cam = Child(parent, "GUICamera");
		// The camera sits 10 units in front, at z -10, on the strip at height y, and shows a 3.2
		// orthographic half-height.
		s_cam.transform.position = new Vector3(0, y, -10);
		s_cam.layer = layer;
		Camera cam = s_cam.AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = 3.2f;
	}

	static GameObject Sprite(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<tk2dSprite>();
		return go;
	}

	static GameObject Child(GameObject parent, string name, float x = 0, float y = 0)
	{
		// Child copies the parent's layer and sits at z 0 locally.
		GameObject go = EngineHost.Prefab(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, 0);
		go.layer = parent.layer;
		return go;
	}

	// A part on its own child; a button gets the next free spot on its GUI camera and a layer-12 collider child.
	static T Part<T>(GameObject parent, string name, bool fill = true) where T : Component
	{
		GameObject go = Child(parent, name);
		T c = go.AddComponent<T>();
		NonPausingAnimation anim = go.GetComponent<NonPausingAnimation>();
		// Applies only when the new object has a NonPausingAnimation: it does not start on its own
		// and plays once.
		if (anim)
		{
			anim.m_startOn = false;
			anim.m_wrapMode = WrapMode.Once;
			foreach (string clip in new[] { "LoadoutIn", "LoadoutOut", "ClapperShut", "ClapperOpen" })
			{
				// Four half-second clips are added under the same names.
				go.animation.AddClip(new AnimationClip { name = clip, length = 0.5f }, clip);
			}
		}
		if (c is GUIButton)
		{
			go.AddComponent<tk2dSprite>();
			go.layer = s_layer;
			// The grid is 18 buttons per row, 0.5 apart from x -4.4, with rows 0.4 apart from s_y
			// + 2.8. Slot 19 lands at (-3.9, s_y + 2.4).
			go.transform.position = new Vector3(-4.4f + 0.5f * (s_slot % 18), s_y + 2.8f - 0.4f * (s_slot / 18), 0);
			s_slot++;
			GameObject col = Child(go, "Collider");
			// Colliders go on layer 12, apart from the button's own layer.
			col.layer = 12;
			col.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.3f, 0.1f);
		}
		if (fill)
		{
			// With fill set to false, the caller can set some fields first and call Fill itself,
			// which then keeps them.
			Fill(c, go);
		}
		return c;
	}

	// What Unity's serializer and a tidy inspector give every field left unset: "" for strings, empty
	// arrays, and a placeholder part (child, prefab, button, sub-screen) for each reference.
	static T Fill<T>(T o, GameObject go = null, int depth = 0)
	{
		// Only public instance fields are touched; private fields have to be set by hand.
		foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			Type t = f.FieldType;
			object v = f.GetValue(o);
			// Skips fields of types that have a namespace, non-Unity values already set, and live
			// Unity objects; a null or destroyed reference counts as unset.
			if (null != f.DeclaringType.Namespace || (null != v && !(v is UnityEngine.Object)) || (v is UnityEngine.Object uo && uo))
			{
				continue;
			}
			// The "m_" prefix is dropped and the next letter capitalised, so "m_quitScreen"
			// becomes "QuitScreen" and names the child or prefab.
			string name = f.Name.StartsWith("m_") ? char.ToUpper(f.Name[2]) + f.Name.Substring(3) : f.Name;
			if (typeof(string) == t)
			{
				f.SetValue(o, "");
			}
			else if (t.IsArray)
			{
				f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
			}
			else if (null == go || depth > 4 || "m_inputCollider" == f.Name)
			{
				continue;
			}
			else if ("m_GUICameraGO" == f.Name)
			{
				// Every camera field gets the GUI camera of the last GuiRoot call.
				f.SetValue(o, s_cam);
			}
			else if (typeof(GameObject) == t)
			{
				// Names not ending in "Prefab" become sprite children. For names ending in
				// "Prefab", a "Buy" or "Info" prefix gives a button item, a "Cost" or "Count"
				// prefix gives a text item, and any other name gives a cached sprite from Icon.
				f.SetValue(o, !name.EndsWith("Prefab") ? Sprite(go, name) : name.StartsWith("Buy") || name.StartsWith("Info") ? Item<GUIButton>(name)
					: name.StartsWith("Cost") || name.StartsWith("Count") ? Item<TextMesh>(name) : Icon(name));
			}
			else if (typeof(Transform) == t)
			{
				f.SetValue(o, Child(go, name).transform);
			}
			else if (typeof(Component).IsAssignableFrom(t))
			{
				// Part is reached by reflection to make it generic over the field's type, with
				// fill false so that this call controls the depth. Only one method is named Part,
				// so the lookup is unambiguous.
				Component c = (Component)typeof(Prefabs).GetMethod("Part", BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(t).Invoke(null, new object[] { go, name, false });
				Fill(c, c.gameObject, depth + 1);
				f.SetValue(o, c);
			}
			else if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false))
			{
				// Serializable plain classes are created new and filled onto a child named after
				// the field.
				f.SetValue(o, Fill(Activator.CreateInstance(t), Child(go, name), depth + 1));
			}
		}
		if (o is GUIToggle toggle && null != go)
		{
			// Runs after the fields are filled, since the locators are the Transforms Fill just
			// made; the two sit 0.15 either side on z.
			toggle.m_leftToggleLocator.localPosition = new Vector3(0, 0, -0.15f);
			toggle.m_rightToggleLocator.localPosition = new Vector3(0, 0, 0.15f);
		}
		return o;
	}
}
