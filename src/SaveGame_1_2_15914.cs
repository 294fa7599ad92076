/*
 * Holds one player's progress (levels, vehicles, upgrades, achievements, leaderboard scores,
 * credits, settings and many one-shot UI flags) and moves it to and from a binary stream. Load
 * rebuilds an instance field by field from a BinaryReader and returns null when a value is out of
 * range. Save writes the same fields in the same order, preceded by three version integers and
 * followed by the device identifier and a digest of the text built by CalcHashStringInput.
 * UpdateFrom copies data out of a SaveGame_1_2_15834 instance, and Resolve merges a second
 * instance so the further progress on each field wins. Mutating methods set m_dirty and Save
 * clears it; lookups are linear scans by name or id.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System;

[System.Serializable]
public class SaveGame_1_2_15914
{
	/// <summary>
	/// Per-level state, matched by m_levelName. The Get methods return the first matching entry,
	/// while UnlockLevel, PlayedLevel and DebugHideLevel update every entry with that name.
	/// </summary>
	public LevelDef[] m_levels;
	
	/// <summary>
	/// A vehicle counts as owned when its status is Unlocked or FinishedLevel. GetCredits subtracts
	/// m_costWhenBought only for owned vehicles.
	/// </summary>
	public VehicleDef[] m_vehicles;
	
	/// <summary>
	/// Each upgrade carries a bought count, the summed price paid and a used count; GetCount gives
	/// the stock left from these.
	/// </summary>
	public UpgradeDef[] m_upgrades;

	/// <summary>
	/// Achievements keyed by m_id. Load rejects empty ids, and UpdateFrom and Resolve leave this
	/// array untouched when the source array is null.
	/// </summary>
	public Achievement[] m_achievements;

	/// <summary>
	/// Best score per leaderboard id, with -1 meaning none reported; ReportScore only ever raises
	/// it.
	/// </summary>
	public Leaderboard[] m_leaderboards;

	/// <summary>
	/// Running total that GiveCredits adds to and purchases never reduce. The spendable balance is
	/// derived in GetCredits by subtracting costs, and Load rejects a negative total.
	/// </summary>
	public int m_totalCredits;

	bool
		m_switchedAccBrakePos;
	bool
		m_helpScreenViewed;
	bool
		m_creditsViewed;
	bool
		m_achievementsViewed;
	bool
		m_leaderboardsViewed;
	bool
		m_OBDELIAWebPageViewed;
	bool
		m_twitterViewed;
	bool
		m_FBViewed;
	int
		m_adViewCount;
	int
		m_interstitialAdCount;
	bool
		m_rateUsTapped;
	bool
		m_feedbackTapped;
	bool
		m_directorTapped;
	bool
		m_freeCreditsTapped;
	bool
		m_madeIAP;
	/// <summary>
	/// Accumulated play time added by AddGameTime, which GetGameTimeMins divides by 60. The value
	/// -1 acts as a sentinel: it stops accumulation, makes GetGameTimeMins return -1 and survives
	/// Resolve.
	/// </summary>
	float
		m_gameTime;
	
	bool
		m_askedFBScoresPerm;
	bool
		m_allowedFBScores;

	/// <summary>
	/// Version triple. Save writes it first, CalcHashStringInput puts it on the first line of the
	/// hash text, and GetVersion formats it. Load begins at the level count and does not read these
	/// values.
	/// </summary>
	int m_releaseVersion = 1;
	int m_majorVersion = 2;
	int m_minorVersion = 15914;

	/// <summary>
	/// Set by the mutating methods that assign it and cleared at the end of Save. IsDirty therefore
	/// reports changes made through those methods since the last save.
	/// </summary>
	bool m_dirty;

	/// <summary>
	/// Defaults used until Load, UpdateFrom or Resolve assigns them. Resolve falls back to the same
	/// literal names when the merged level is hidden or locked, or the merged vehicle is not owned.
	/// </summary>
	public string m_lastLevelLoaded = "StadiumLevelIntro";
	public string m_lastVehicleUsed = "PickupTruck";
	public string m_language = "N";
	bool m_mph = true;
	bool m_soundOn = true;

	/// <summary>
	/// Second copies of the stored settings, updated together with the live fields by the Store
	/// methods; the parameterless Store overloads re-apply these copies. m_toSaveMPH and
	/// m_toSaveSoundOn start false while m_mph and m_soundOn start true, so calling StoreMPH() or
	/// StoreSoundOn() before the bool overload switches that setting off.
	/// </summary>
	string m_toSaveLastLevelLoaded = "StadiumLevelIntro";
	string m_toSaveLastVehicleUsed = "PickupTruck";
	public string m_toSaveLanguage = "N";
	bool m_toSaveMPH;
	bool m_toSaveSoundOn;

	/// <summary>
	/// Values are ordered by progress, and Resolve merges them with Mathf.Max on the integer value,
	/// so renumbering them would change which state wins. Save writes them as int, and Load rejects
	/// anything outside 0 to 3.
	/// </summary>
	public enum LevelStatus
	{
		Hidden = 0,
		Locked = 1,
		Unlocked = 2,
		Played = 3
	}

	/// <summary>
	/// Ordered like LevelStatus so Resolve can keep the higher value. FinishedLevel applies only to
	/// vehicles; Load rejects it for upgrades.
	/// </summary>
	public enum PurchaseStatus
	{
		Hidden = 0,
		Locked = 1,
		Unlocked = 2,
		FinishedLevel=3,
	}

	[System.Serializable]
	public class LevelDef
	{
		public string m_levelName;
		/// <summary>
		/// A high score of -1 means no score has been recorded, which HasLevelBeenCompleted and
		/// HasEveryLevelBeenCompleted test for.
		/// </summary>
		public LevelStatus m_levelStatus = LevelStatus.Locked;
		public int m_highscore = -1;

		/// <summary>
		/// Raises Hidden or Locked to Unlocked, but never demotes a level that has already been
		/// Played.
		/// </summary>
		public void UnlockLevel()
		{
			if (LevelStatus.Played != m_levelStatus)
			{
				m_levelStatus = LevelStatus.Unlocked;
			}
		}

		public void PlayedLevel()
		{
			m_levelStatus = LevelStatus.Played;
		}

		/// <summary>
		/// Stores any score above the current best, but reports a new high score only when that
		/// score is also positive. Example: with best -1, a score of 0 stores 0 and sets
		/// newHighScore false; with best 0, a score of 250 stores 250 and reports true. A score
		/// equal to the best changes nothing, and highscore returns the stored best after the
		/// update.
		/// </summary>
		public void PostScore(int score, out bool newHighScore, out int highscore)
		{
			if (score > m_highscore)
			{
				newHighScore = score > 0;
				m_highscore = score;
			}
			else
				newHighScore = false;

			highscore = m_highscore;
		}

		public void DebugHide()
		{
			m_levelStatus = LevelStatus.Hidden;
			m_highscore = -1;
		}

		public void DebugLockLevel()
		{
			m_levelStatus = LevelStatus.Locked;
			m_highscore = -1;
		}

		/// <summary>
		/// Only Hidden and Locked change; Unlocked and Played stay as they are, and the high score
		/// is kept.
		/// </summary>
		public void DebugUnlockLevel()
		{
			switch (m_levelStatus)
			{
			case SaveGame_1_2_15914.LevelStatus.Hidden:
			case SaveGame_1_2_15914.LevelStatus.Locked:
				m_levelStatus = LevelStatus.Unlocked;
				break;
			}
		}

		/// <summary>
		/// Marks the level Played with a score of 100000. This passes the completion checks and
		/// wins any Resolve high-score comparison against a lower score.
		/// </summary>
		public void DebugGiveHugeScore()
		{
			m_levelStatus = LevelStatus.Played;
			m_highscore = 100000;
		}
	}
		
	[System.Serializable]
	public class VehicleDef
	{
		public string m_vehicleName;
		public PurchaseStatus m_purchaseStatus = PurchaseStatus.Locked;
		public int m_costWhenBought;

		/// <summary>
		/// Only Hidden moves to Locked; bought or finished vehicles are unaffected.
		/// </summary>
		public void Unhide()
		{
			if (PurchaseStatus.Hidden == m_purchaseStatus)
			{
				m_purchaseStatus = PurchaseStatus.Locked;
			}
		}

		/// <summary>
		/// Records the price for GetCredits to subtract, and sets Unlocked from any status,
		/// including FinishedLevel.
		/// </summary>
		public void Buy(int cost)
		{
			m_costWhenBought = cost;
			m_purchaseStatus = PurchaseStatus.Unlocked;
		}

		/// <summary>
		/// Logs an error when the vehicle was never bought, but still sets FinishedLevel.
		/// FinishedLevelWithVehicle calls this only from Unlocked.
		/// </summary>
		public void FinishedLevel()
		{
			if ((PurchaseStatus.Hidden == m_purchaseStatus) || (PurchaseStatus.Locked == m_purchaseStatus))
			{
				Debug.LogError("VehicleDef.FinishedLevel() called when "+m_purchaseStatus);
			}

			m_purchaseStatus = PurchaseStatus.FinishedLevel;
		}

		/// <summary>
		/// FinishedLevel also counts as owned, so a vehicle stays owned after it finishes a level.
		/// </summary>
		public bool IsUnlocked()
		{
			return (PurchaseStatus.Unlocked == m_purchaseStatus) ||
				(PurchaseStatus.FinishedLevel == m_purchaseStatus);
		}

		public bool IsHidden()
		{
			return PurchaseStatus.Hidden == m_purchaseStatus;
		}

		public void DebugLock()
		{
			m_purchaseStatus = PurchaseStatus.Locked;
			m_costWhenBought = 0;
		}

		public void DebugHide()
		{
			m_purchaseStatus = PurchaseStatus.Hidden;
			m_costWhenBought = 0;
		}
	}

	[System.Serializable]
	public class UpgradeDef
	{
		public string m_upgradeName;
		public PurchaseStatus m_purchaseStatus = PurchaseStatus.Locked;
		public int m_purchasedCount;
		public int m_totalPurchaseCost;
		public int m_usedCount;

		/// <summary>
		/// Adds to the counts rather than replacing them. Example: two buys of 3 at 100 each leave
		/// m_purchasedCount 6 and m_totalPurchaseCost 200. The status becomes Unlocked whatever it
		/// was before.
		/// </summary>
		public void Buy(int amount, int cost)
		{
			m_purchaseStatus = PurchaseStatus.Unlocked;
			m_purchasedCount += amount;
			m_totalPurchaseCost += cost;
		}

		public bool IsHidden()
		{
			return PurchaseStatus.Hidden == m_purchaseStatus;
		}

		public bool IsLocked()
		{
			return PurchaseStatus.Locked == m_purchaseStatus;
		}

		public bool IsUnlocked()
		{
			return PurchaseStatus.Unlocked == m_purchaseStatus;
		}

		/// <summary>
		/// Returns 0 while Hidden or Locked, otherwise bought minus used; for example, 5 bought and
		/// 2 used gives 3. A negative result is logged but still returned.
		/// </summary>
		public int GetCount()
		{
			if ((PurchaseStatus.Hidden == m_purchaseStatus) || (PurchaseStatus.Locked == m_purchaseStatus))
			{
				return 0;
			}

			int numLeft = m_purchasedCount-m_usedCount;
			if (0 > numLeft)
			{
				Debug.LogError(m_upgradeName+" count less than zero!");
			}

			return numLeft;
		}

		/// <summary>
		/// Both errors are only logged. m_usedCount is incremented in every case, so consuming with
		/// none left drives GetCount negative.
		/// </summary>
		public void Consume()
		{
			if ((PurchaseStatus.Hidden == m_purchaseStatus) || (PurchaseStatus.Locked == m_purchaseStatus))
			{
				Debug.LogError("Trying to consume upgrade "+m_upgradeName+" when it is "+m_purchaseStatus);
			}

			if (m_purchasedCount == m_usedCount)
			{
				Debug.LogError("Trying to consume upgrade "+m_upgradeName+" when there are none left!");
			}

			++m_usedCount;
		}

		public void DebugUnlock()
		{
			m_purchaseStatus = PurchaseStatus.Unlocked;
			m_purchasedCount = 0;
			m_totalPurchaseCost = 0;
			m_usedCount = 0;
		}

		public void DebugLock()
		{
			m_purchaseStatus = PurchaseStatus.Locked;
			m_purchasedCount = 0;
			m_totalPurchaseCost = 0;
			m_usedCount = 0;
		}

		public void DebugHide()
		{
			m_purchaseStatus = PurchaseStatus.Hidden;
			m_purchasedCount = 0;
			m_totalPurchaseCost = 0;
			m_usedCount = 0;
		}
	}

	[System.Serializable]
	public class Achievement
	{
		public string m_id = string.Empty;
		public bool m_received;
		public float m_progress;

		/// <summary>
		/// Accumulates percentage progress and clamps it at 100 once reached. Example: 60 plus 50
		/// gives 110, which is clamped to 100, sets received and returns true. Because progress
		/// stays at 100, any later call with a non-negative amount also returns true.
		/// </summary>
		public bool AddProgress(float amount)
		{
			m_progress += amount;
			
			if (100.0f <= m_progress)
			{
				m_received = true;
				m_progress = 100.0f; //Don't give back any excess....

				return true;
			}

			return false;
		}
	}
	
	[System.Serializable]
	public class Leaderboard
	{
		public string m_id = string.Empty;
		/// <summary>
		/// -1 means no score has been reported; Load rejects anything lower.
		/// </summary>
		public int m_score = -1;
	}

	/// <summary>
	/// Leaves every array null. Load or UpdateFrom assigns them, and the lookup methods, Save and
	/// CalcHashStringInput all iterate them.
	/// </summary>
	public SaveGame_1_2_15914()
	{
	}

	/// <summary>
	/// Logs the hash text in slices of 512 characters, shortening the last slice to what remains.
	/// Example: 1100 characters gives slices at 0, 512 and 1024, the last one 76 characters long.
	/// </summary>
	public void DebugDump()
	{
		string saveGameInput = CalcHashStringInput();
		int MAXCHARSTOPRINT = 512;
		int len = saveGameInput.Length;
		for (int i=0; i<len; i+= MAXCHARSTOPRINT)
		{
			if ((i + MAXCHARSTOPRINT) > len)
			{
				MAXCHARSTOPRINT = len - i;
			}

			Debug.Log(saveGameInput.Substring(i, MAXCHARSTOPRINT));
		}
	}

	/// <summary>
	/// Builds the text that Save hashes: the version, each array with its count and entries, then
	/// credits, settings and flags, one per line. Changing any line or its order changes the digest
	/// for the same data. Bool, enum and float values use their default string conversion.
	/// </summary>
	string CalcHashStringInput()
	{
		string saveGameInput = string.Empty;
		saveGameInput += "v" + m_releaseVersion + "." + m_majorVersion + "." + m_minorVersion + "\n";
		saveGameInput += "Num levels = " + m_levels.Length + "\n";
		foreach (LevelDef level in m_levels)
		{
			saveGameInput += level.m_levelName + " " + level.m_levelStatus + " " + level.m_highscore + "\n";
		}
		saveGameInput += "Num vehicles = " + m_vehicles.Length + "\n";
		foreach (VehicleDef vehicle in m_vehicles)
		{
			saveGameInput += vehicle.m_vehicleName + " " + vehicle.m_purchaseStatus + " " + vehicle.m_costWhenBought + "\n";
		}
		saveGameInput += "Num upgrades = " + m_upgrades.Length + "\n";
		foreach (UpgradeDef upgrade in m_upgrades)
		{
			saveGameInput += upgrade.m_upgradeName + " " + upgrade.m_purchaseStatus + " Purchased: " + upgrade.m_purchasedCount + " Total purchase cost: " + upgrade.m_totalPurchaseCost + " Used: " + upgrade.m_usedCount + "\n";
		}
		saveGameInput += "Num achievements = " + m_achievements.Length + "\n";
		foreach (Achievement achievement in m_achievements)
		{
			saveGameInput += achievement.m_id + " " + achievement.m_received + " " + achievement.m_progress + "\n";
		}
		saveGameInput += "Num leaderboards = " + m_leaderboards.Length + "\n";
		foreach (Leaderboard leaderboard in m_leaderboards)
		{
			saveGameInput += leaderboard.m_id + " " + leaderboard.m_score + "\n";
		}
		saveGameInput += "Total credits = $" + m_totalCredits + "\n";
		saveGameInput += "Last level loaded = " + m_lastLevelLoaded + "\n";
		saveGameInput += "Last vehicle used = " + m_lastVehicleUsed + "\n";
		saveGameInput += "Language = " + m_language + "\n";
		saveGameInput += "MPH = " + m_mph + "\n";
		saveGameInput += "SoundOn = " + m_soundOn + "\n";

		saveGameInput += "SwitchedAccBrakePos = " + m_switchedAccBrakePos + "\n";
		saveGameInput += "Help Screen Viewed = " + m_helpScreenViewed + "\n";
		saveGameInput += "Credits Viewed = " + m_creditsViewed + "\n";
		saveGameInput += "Achievements Viewed = " + m_achievementsViewed + "\n";
		saveGameInput += "Leaderboards Viewed = " + m_leaderboardsViewed + "\n";
		saveGameInput += "OBDELIAWebPage Viewed = " + m_OBDELIAWebPageViewed + "\n";
		saveGameInput += "Twitter Viewed = " + m_twitterViewed + "\n";
		saveGameInput += "FB Viewed = " + m_FBViewed + "\n";
		saveGameInput += "Ad View Count = " + m_adViewCount + "\n";
		saveGameInput += "Interstitial Ad Count = " + m_interstitialAdCount + "\n";
		saveGameInput += "Rate Us Tapped = " + m_rateUsTapped + "\n";
		saveGameInput += "Feedback Tapped = " + m_feedbackTapped + "\n";
		saveGameInput += "Director Tapped = " + m_directorTapped + "\n";
		saveGameInput += "Free Credits Tapped = " + m_freeCreditsTapped + "\n";
		saveGameInput += "Made IAP = " + m_madeIAP + "\n";
		saveGameInput += "Game Time = " + m_gameTime + "\n";
		saveGameInput += "Asked FB Scores Perm = " + m_askedFBScoresPerm + "\n";
		saveGameInput += "Allowed FB Scores = " + m_allowedFBScores + "\n";

		// The device identifier is part of the text, so the same data on a different device
		// produces a different hash input.
		saveGameInput += "Device ID = " + SystemInfo.deviceUniqueIdentifier + "\n";

		return saveGameInput;
	}

	/// <summary>
	/// Reads the fields in the order Save writes them, starting at the level count. The version
	/// integers before them and the device identifier and digest after them are not read here. Any
	/// invalid value logs an error and returns null, leaving the reader positioned partway through
	/// the record.
	/// </summary>
	public static SaveGame_1_2_15914 Load(BinaryReader reader)
	{
		SaveGame_1_2_15914 saveGame = new SaveGame_1_2_15914();

		// Every array must hold at least one entry; a zero or negative count returns null.
		int numLevels = reader.ReadInt32();
		if (0 >= numLevels)
		{
			Debug.LogError("Invalid number of levels found when loading save game!");
			return null;
		}

		saveGame.m_levels = new LevelDef[numLevels];
		for (int i=0; i<numLevels; ++i)
		{
			LevelDef level = new LevelDef();
			level.m_levelName = reader.ReadString();
			// The cast accepts any integer, so the switch is what rejects values outside the four
			// defined states.
			level.m_levelStatus = (LevelStatus)reader.ReadInt32();
			switch (level.m_levelStatus)
			{
			case LevelStatus.Hidden:
			case LevelStatus.Locked:
			case LevelStatus.Unlocked:
			case LevelStatus.Played:
				//Nothing to do...
				break;

			default:
				Debug.LogError("Unknown LevelStatus!");
				return null;
			}

			level.m_highscore = reader.ReadInt32();
			// -1 is the no-score marker, so only values below it are rejected.
			if (-1 > level.m_highscore)
			{
				Debug.LogError("Highscore less than -1!");
				return null;
			}

			saveGame.m_levels[i] = level;
		}

		int numVehicles = reader.ReadInt32();
		if (0 >= numVehicles)
		{
			Debug.LogError("Invalid number of vehicles found when loading save game!");
			return null;
		}

		saveGame.m_vehicles = new VehicleDef[numVehicles];
		for (int i=0; i<numVehicles; ++i)
		{
			VehicleDef vehicle = new VehicleDef();
			vehicle.m_vehicleName = reader.ReadString();
			vehicle.m_purchaseStatus = (PurchaseStatus)reader.ReadInt32();
			switch (vehicle.m_purchaseStatus)
			{
			case PurchaseStatus.Hidden:
			case PurchaseStatus.Locked:
			case PurchaseStatus.Unlocked:
			case PurchaseStatus.FinishedLevel:
				//Nothing to do...
				break;
				
			default:
				Debug.LogError("Unknown PurchaseStatus!");
				return null;
			}
			vehicle.m_costWhenBought = reader.ReadInt32();

			saveGame.m_vehicles[i] = vehicle;
		}

		int numUpgrades = reader.ReadInt32();
		if (0 >= numUpgrades)
		{
			Debug.LogError("Invalid number of upgrades found when loading save game!");
			return null;
		}

		saveGame.m_upgrades = new UpgradeDef[numUpgrades];
		for (int i=0; i<numUpgrades; ++i)
		{
			UpgradeDef upgrade = new UpgradeDef();
			upgrade.m_upgradeName = reader.ReadString();
			// Upgrades may only be Hidden, Locked or Unlocked; FinishedLevel, which vehicles
			// accept, is rejected here.
			upgrade.m_purchaseStatus = (PurchaseStatus)reader.ReadInt32();
			switch (upgrade.m_purchaseStatus)
			{
			case PurchaseStatus.Hidden:
			case PurchaseStatus.Locked:
			case PurchaseStatus.Unlocked:
				//Nothing to do...
				break;
				
			default:
				Debug.LogError("Unknown PurchaseStatus!");
				return null;
			}
			upgrade.m_purchasedCount = reader.ReadInt32();
			upgrade.m_totalPurchaseCost = reader.ReadInt32();
			upgrade.m_usedCount = reader.ReadInt32();

			saveGame.m_upgrades[i] = upgrade;
		}

		int numAchievements = reader.ReadInt32();
		if (0 >= numAchievements)
		{
			Debug.LogError ("Invalid number of achievements found when loading save game!");
			return null;
		}

		saveGame.m_achievements = new Achievement[numAchievements];
		for (int i=0; i<numAchievements; ++i)
		{
			Achievement achievement = new Achievement();

			achievement.m_id = reader.ReadString();
			if (string.Empty == achievement.m_id)
			{
				Debug.LogError ("Empty achievement id!");
				return null;
			}

			achievement.m_received = reader.ReadBoolean();

			achievement.m_progress = reader.ReadSingle();

			saveGame.m_achievements[i] = achievement;
		}
		
		int numLeaderboards = reader.ReadInt32();
		if (0 >= numLeaderboards)
		{
			Debug.LogError ("Invalid number of leaderboards found when loading save game!");
			return null;
		}
		
		saveGame.m_leaderboards = new Leaderboard[numLeaderboards];
		for (int i=0; i<numLeaderboards; ++i)
		{
			Leaderboard leaderboard = new Leaderboard();
			
			leaderboard.m_id = reader.ReadString();
			if (string.Empty == leaderboard.m_id)
			{
				Debug.LogError ("Empty leaderboard id!");
				return null;
			}
			
			leaderboard.m_score = reader.ReadInt32();
			if (-1 > leaderboard.m_score)
			{
				Debug.LogError ("Invalid number of leaderboard score found when loading save game!");
				return null;
			}
			
			saveGame.m_leaderboards[i] = leaderboard;
		}
		
		int totalCredits = reader.ReadInt32();
		if (0 > totalCredits)
		{
			Debug.LogError("Credits less than 0!");
			return null;
		}
		saveGame.m_totalCredits = totalCredits;

		saveGame.m_lastLevelLoaded = reader.ReadString();
		saveGame.m_lastVehicleUsed = reader.ReadString();
		// This check relies on m_vehicles already being filled above, so the vehicle section must
		// be read first. The last vehicle used must be Unlocked or FinishedLevel.
		if (!saveGame.IsVehicleOwned(saveGame.m_lastVehicleUsed))
		{
			Debug.LogError("Invalid m_lastVehicleUsed "+saveGame.m_lastVehicleUsed+" found when loading save game!");
			return null;
		}

		saveGame.m_language = reader.ReadString();
		saveGame.m_mph = reader.ReadBoolean();
		saveGame.m_soundOn = reader.ReadBoolean();

		// The flag block follows the exact sequence Save writes. Adding or moving a field needs
		// the same change in Save and CalcHashStringInput.
		saveGame.m_switchedAccBrakePos = reader.ReadBoolean();
		saveGame.m_helpScreenViewed = reader.ReadBoolean();
		saveGame.m_creditsViewed = reader.ReadBoolean();
		saveGame.m_achievementsViewed = reader.ReadBoolean();
		saveGame.m_leaderboardsViewed = reader.ReadBoolean();
		saveGame.m_OBDELIAWebPageViewed = reader.ReadBoolean();
		saveGame.m_twitterViewed = reader.ReadBoolean();
		saveGame.m_FBViewed = reader.ReadBoolean();
		saveGame.m_adViewCount = reader.ReadInt32();
		saveGame.m_interstitialAdCount = reader.ReadInt32();
		saveGame.m_rateUsTapped = reader.ReadBoolean();
		saveGame.m_feedbackTapped = reader.ReadBoolean();
		saveGame.m_directorTapped = reader.ReadBoolean();
		saveGame.m_freeCreditsTapped = reader.ReadBoolean();
		saveGame.m_madeIAP = reader.ReadBoolean();
		saveGame.m_gameTime = reader.ReadSingle();
		saveGame.m_askedFBScoresPerm = reader.ReadBoolean();
		saveGame.m_allowedFBScores = reader.ReadBoolean();

		return saveGame;
	}

	/// <summary>
	/// Fills this instance from a SaveGame_1_2_15834 record. It casts that record's status values
	/// to this class's enums and validates them as Load does. It returns false on the first invalid
	/// value, possibly after some fields have already been replaced, and it does not set m_dirty.
	/// </summary>
	public bool UpdateFrom(SaveGame_1_2_15834 oldSaveGame)
	{
		m_totalCredits = oldSaveGame.m_totalCredits;
		if (0 > m_totalCredits)
		{
			Debug.LogError("Credits less than 0!");
			return false;
		}

		m_lastLevelLoaded = oldSaveGame.m_lastLevelLoaded;
		m_lastVehicleUsed = oldSaveGame.m_lastVehicleUsed;

		m_language = oldSaveGame.m_language;

		int numLevels = oldSaveGame.m_levels.Length;
		m_levels = new LevelDef[numLevels];
		for (int i=0; i<numLevels; ++i)
		{
			LevelDef level = new LevelDef();

			SaveGame_1_2_15834.LevelDef oldLevel = oldSaveGame.m_levels[i];
			level.m_levelName = oldLevel.m_levelName;
			// The cast carries the integer value across unchanged; the switch then rejects
			// anything outside 0 to 3.
			level.m_levelStatus = (LevelStatus)oldLevel.m_levelStatus;
			switch (level.m_levelStatus)
			{
			case LevelStatus.Hidden:
			case LevelStatus.Locked:
			case LevelStatus.Unlocked:
			case LevelStatus.Played:
				//Nothing to do...
				break;
				
			default:
				Debug.LogError("Unknown LevelStatus!");
				return false;
			}
			
			level.m_highscore = oldLevel.m_highscore;
			if (-1 > level.m_highscore)
			{
				Debug.LogError("Highscore less than -1!");
				return false;
			}
			
			m_levels[i] = level;
		}

		int numVehicles = oldSaveGame.m_vehicles.Length;
		m_vehicles = new VehicleDef[numVehicles];
		for (int i=0; i<numVehicles; ++i)
		{
			VehicleDef vehicle = new VehicleDef();
			
			SaveGame_1_2_15834.VehicleDef oldVehicle = oldSaveGame.m_vehicles[i];
			string vehicleName = oldVehicle.m_vehicleName;
			vehicle.m_vehicleName = vehicleName;

			vehicle.m_purchaseStatus = (PurchaseStatus)oldVehicle.m_purchaseStatus;
			switch (vehicle.m_purchaseStatus)
			{
			case PurchaseStatus.Hidden:
			case PurchaseStatus.Locked:
			case PurchaseStatus.Unlocked:
			case PurchaseStatus.FinishedLevel:
				//Nothing to do...
				break;
				
			default:
				Debug.LogError("Unknown PurchaseStatus!");
				return false;
			}
			vehicle.m_costWhenBought = oldVehicle.m_costWhenBought;
			
			m_vehicles[i] = vehicle;
		}

		int numUpgrades = oldSaveGame.m_upgrades.Length;
		m_upgrades = new UpgradeDef[numUpgrades];
		for (int i=0; i<numUpgrades; ++i)
		{
			UpgradeDef upgrade = new UpgradeDef();

			SaveGame_1_2_15834.UpgradeDef oldUpgrade = oldSaveGame.m_upgrades[i];
			upgrade.m_upgradeName = oldUpgrade.m_upgradeName;
			upgrade.m_purchaseStatus = (PurchaseStatus)oldUpgrade.m_purchaseStatus;
			switch (upgrade.m_purchaseStatus)
			{
			case PurchaseStatus.Hidden:
			case PurchaseStatus.Locked:
			case PurchaseStatus.Unlocked:
				//Nothing to do...
				break;
				
			default:
				Debug.LogError("Unknown PurchaseStatus!");
				return false;
			}
			upgrade.m_purchasedCount = oldUpgrade.m_purchasedCount;
			upgrade.m_totalPurchaseCost = oldUpgrade.m_totalPurchaseCost;
			upgrade.m_usedCount = oldUpgrade.m_usedCount;
			
			m_upgrades[i] = upgrade;
		}

		// When the old record has no achievements, the current array is left as it is.
		if (null != oldSaveGame.m_achievements)
		{
			int numAchievements = oldSaveGame.m_achievements.Length;
			m_achievements = new Achievement[numAchievements];
			for (int i=0; i<numAchievements; ++i)
			{
				Achievement achievement = new Achievement();
				
				SaveGame_1_2_15834.Achievement oldAchievement = oldSaveGame.m_achievements[i];
				achievement.m_id = oldAchievement.m_id;
				achievement.m_received = oldAchievement.m_received;
				// Progress starts at 0 for every migrated achievement, even one already received;
				// only the received flag carries over.
				achievement.m_progress = 0.0f;
				
				m_achievements[i] = achievement;
			}
		}

		if (null != oldSaveGame.m_leaderboards)
		{
			int numLeaderboards = oldSaveGame.m_leaderboards.Length;
			m_leaderboards = new Leaderboard[numLeaderboards];
			for (int i=0; i<numLeaderboards; ++i)
			{
				Leaderboard leaderboard = new Leaderboard();
				
				SaveGame_1_2_15834.Leaderboard oldLeaderboard = oldSaveGame.m_leaderboards[i];
				leaderboard.m_id = oldLeaderboard.m_id;
				leaderboard.m_score = oldLeaderboard.m_score;

				m_leaderboards[i] = leaderboard;
			}
		}

		m_mph = oldSaveGame.GetMPH();
		m_soundOn = oldSaveGame.GetSoundOn();

		m_switchedAccBrakePos = oldSaveGame.GetSwitchedAccBrakePos();
		m_helpScreenViewed = oldSaveGame.GetHelpScreenViewed();
		m_creditsViewed = oldSaveGame.GetCreditsViewed();
		m_achievementsViewed = oldSaveGame.GetAchievementsViewed();
		m_leaderboardsViewed = oldSaveGame.GetLeaderboardsViewed();
		m_OBDELIAWebPageViewed = oldSaveGame.GetOBDELIAWebPageViewed();
		m_twitterViewed = oldSaveGame.GetTwitterViewed();
		m_FBViewed = oldSaveGame.GetFBViewed();
		m_adViewCount = oldSaveGame.GetAdViewCount();
		m_interstitialAdCount = oldSaveGame.GetInterstitialAdCount();
		m_rateUsTapped = false; //not in the old version so initialise to false...
		m_feedbackTapped = oldSaveGame.GetFeedbackTapped();
		m_directorTapped = oldSaveGame.GetDirectorTapped();
		m_freeCreditsTapped = oldSaveGame.GetTappedFreeCredits();
		m_madeIAP = oldSaveGame.GetMadeIAP();
		m_gameTime = oldSaveGame.GetGameTime();
		m_askedFBScoresPerm = oldSaveGame.GetAskedFBScoresPerm();
		m_allowedFBScores = oldSaveGame.GetAllowedFBScores();

		return true;
	}

	/// <summary>
	/// Writes the version triple, then each array as a count followed by its entries, then credits,
	/// settings and flags in the order Load reads them. It ends with the device identifier and the
	/// Utils.Md5Sum result of CalcHashStringInput. Enums go out as Int32 and strings with
	/// BinaryWriter's length prefix. m_dirty is cleared only after every write returns, so an
	/// exception from the writer leaves it set.
	/// </summary>
	public void Save(BinaryWriter writer)
	{
		writer.Write(m_releaseVersion);
		writer.Write(m_majorVersion);
		writer.Write(m_minorVersion);

		writer.Write(m_levels.Length);
		foreach (LevelDef level in m_levels)
		{
			writer.Write(level.m_levelName);
			writer.Write((int)level.m_levelStatus);
			writer.Write(level.m_highscore);
		}

		writer.Write(m_vehicles.Length);
		foreach (VehicleDef vehicle in m_vehicles)
		{
			writer.Write(vehicle.m_vehicleName);
			writer.Write((int)vehicle.m_purchaseStatus);
			writer.Write(vehicle.m_costWhenBought);
		}

		writer.Write(m_upgrades.Length);
		foreach (UpgradeDef upgrade in m_upgrades)
		{
			writer.Write(upgrade.m_upgradeName);
			writer.Write((int)upgrade.m_purchaseStatus);
			writer.Write(upgrade.m_purchasedCount);
			writer.Write(upgrade.m_totalPurchaseCost);
			writer.Write(upgrade.m_usedCount);
		}
		
		writer.Write (m_achievements.Length);
		foreach (Achievement achievement in m_achievements)
		{
			writer.Write (achievement.m_id);
			writer.Write (achievement.m_received);
			writer.Write (achievement.m_progress);
		}

		writer.Write (m_leaderboards.Length);
		foreach (Leaderboard leaderboard in m_leaderboards)
		{
			writer.Write (leaderboard.m_id);
			writer.Write (leaderboard.m_score);
		}

		writer.Write(m_totalCredits);
		writer.Write(m_lastLevelLoaded);
		writer.Write(m_lastVehicleUsed);
		writer.Write(m_language);
		writer.Write(m_mph);
		writer.Write(m_soundOn);

		writer.Write(m_switchedAccBrakePos);
		writer.Write(m_helpScreenViewed);
		writer.Write(m_creditsViewed);
		writer.Write(m_achievementsViewed);
		writer.Write(m_leaderboardsViewed);
		writer.Write(m_OBDELIAWebPageViewed);
		writer.Write(m_twitterViewed);
		writer.Write(m_FBViewed);
		writer.Write(m_adViewCount);
		writer.Write(m_interstitialAdCount);
		writer.Write(m_rateUsTapped);
		writer.Write(m_feedbackTapped);
		writer.Write(m_directorTapped);
		writer.Write(m_freeCreditsTapped);
		writer.Write(m_madeIAP);
		writer.Write(m_gameTime);
		writer.Write(m_askedFBScoresPerm);
		writer.Write(m_allowedFBScores);

		writer.Write(SystemInfo.deviceUniqueIdentifier);
		writer.Write(Utils.Md5Sum(CalcHashStringInput()));

		m_dirty = false;
	}

	/// <summary>
	/// Merges another copy of the save into this one, keeping the further progress on each field:
	/// the maximum credits, statuses and scores, and the OR of one-shot flags. Settings are taken
	/// from the other copy. Entries in the other copy whose name or id is not found here are logged
	/// and skipped, and entries present only here are kept unchanged.
	/// </summary>
	public void Resolve(SaveGame_1_2_15914 otherSaveGame)
	{
		// Only the larger total is kept; the two totals are not added, so merging two copies never
		// doubles the credits.
		m_totalCredits = Mathf.Max(otherSaveGame.m_totalCredits, m_totalCredits);

		m_dirty = true;

		foreach (LevelDef otherLevel in otherSaveGame.m_levels)
		{
			LevelDef level = GetLevelDef(otherLevel.m_levelName);
			if (null == level)
			{
				Debug.LogWarning("Ignoring unknown level "+otherLevel.m_levelName);
				continue;
			}

			// Mathf.Max on the enum's integer value picks the later state; for example, Locked (1)
			// against Played (3) gives Played.
			level.m_levelStatus = (LevelStatus)Mathf.Max((int)otherLevel.m_levelStatus, (int)level.m_levelStatus);
			level.m_highscore = Mathf.Max(otherLevel.m_highscore, level.m_highscore);
		}

		foreach (VehicleDef otherVehicle in otherSaveGame.m_vehicles)
		{
			VehicleDef vehicle = GetVehicleDef(otherVehicle.m_vehicleName);
			if (null == vehicle)
			{
				Debug.LogWarning("Ignoring unknown vehicle "+otherVehicle.m_vehicleName);
				continue;
			}

			// Cost follows status. If the other copy is further along, its price is taken; if both
			// copies own the vehicle, the lower price is kept, so 300 here and 500 there stays
			// 300. Otherwise this copy's cost stays. The status is merged only after this
			// comparison, because the comparison needs the original value.
			if ((int)otherVehicle.m_purchaseStatus > (int)vehicle.m_purchaseStatus)
			{
				vehicle.m_costWhenBought = otherVehicle.m_costWhenBought;
			}
			else if (otherVehicle.IsUnlocked() && vehicle.IsUnlocked())
			{
				vehicle.m_costWhenBought = Mathf.Min(otherVehicle.m_costWhenBought, vehicle.m_costWhenBought);
			}

			vehicle.m_purchaseStatus = (PurchaseStatus)Mathf.Max((int)otherVehicle.m_purchaseStatus, (int)vehicle.m_purchaseStatus);
		}

		foreach (UpgradeDef otherUpgrade in otherSaveGame.m_upgrades)
		{
			UpgradeDef upgrade = GetUpgradeDef(otherUpgrade.m_upgradeName);
			if (null == upgrade)
			{
				Debug.LogWarning("Unknown upgrade!");
				continue;
			}

			upgrade.m_purchaseStatus = (PurchaseStatus)Mathf.Max((int)otherUpgrade.m_purchaseStatus, (int)upgrade.m_purchaseStatus);
			// Bought count and total cost are taken as a pair from whichever copy bought more, so
			// the cost stays matched to the count; the used count is merged separately by maximum.
			// Example: 3 bought for 150 here and 5 for 250 there, with 1 and 4 used, gives 5
			// bought for 250 with 4 used.
			if (otherUpgrade.m_purchasedCount > upgrade.m_purchasedCount)
			{
				upgrade.m_purchasedCount = otherUpgrade.m_purchasedCount;
				upgrade.m_totalPurchaseCost = otherUpgrade.m_totalPurchaseCost;
			}
			upgrade.m_usedCount = Mathf.Max(otherUpgrade.m_usedCount, upgrade.m_usedCount);
		}

		if (null != otherSaveGame.m_achievements)
		{
			foreach (Achievement otherAchievement in otherSaveGame.m_achievements)
			{
				Achievement achievement = GetAchievement(otherAchievement.m_id);
				if (null == achievement)
				{
					Debug.LogWarning("Unknown achievement!");
					continue;
				}
				
				achievement.m_received = achievement.m_received || otherAchievement.m_received;
				achievement.m_progress = Mathf.Max(achievement.m_progress, otherAchievement.m_progress);
			}
		}

		if (null != otherSaveGame.m_leaderboards)
		{
			foreach (Leaderboard otherLeaderboard in otherSaveGame.m_leaderboards)
			{
				Leaderboard leaderboard = GetLeaderboard(otherLeaderboard.m_id);
				if (null == leaderboard)
				{
					Debug.LogWarning("Unknown leaderboard!");
					continue;
				}
				
				leaderboard.m_score = Mathf.Max(leaderboard.m_score, otherLeaderboard.m_score);
			}
		}

		m_lastLevelLoaded = otherSaveGame.m_lastLevelLoaded;

		// GetLevelStatus returns Hidden for a name not in m_levels, so an unknown last level also
		// falls back to the default.
		LevelStatus lastStatus = GetLevelStatus(m_lastLevelLoaded);
		if ((LevelStatus.Hidden == lastStatus) || (LevelStatus.Locked == lastStatus))
		{
			m_lastLevelLoaded = "StadiumLevelIntro";
		}

		m_lastVehicleUsed = otherSaveGame.m_lastVehicleUsed;
		// Checked against the ownership statuses already merged above.
		if (!IsVehicleOwned(m_lastVehicleUsed))
		{
			m_lastVehicleUsed = "PickupTruck";
		}

		// Runs after the level merge, so a high score taken from the other copy counts. A positive
		// high score on that level moves the named vehicle from Hidden to Locked.
		if (0 < GetLevelHighscore("StadiumLevel15"))
		{
			UnhideVehicle("Ambo");
		}

		m_language = otherSaveGame.m_language;
		m_mph = otherSaveGame.m_mph;
		m_soundOn = otherSaveGame.m_soundOn;

		m_switchedAccBrakePos = otherSaveGame.m_switchedAccBrakePos;

		m_helpScreenViewed = m_helpScreenViewed || otherSaveGame.m_helpScreenViewed;
		m_creditsViewed = m_creditsViewed || otherSaveGame.m_creditsViewed;
		m_achievementsViewed = m_achievementsViewed || otherSaveGame.m_achievementsViewed;
		m_leaderboardsViewed = m_leaderboardsViewed || otherSaveGame.m_leaderboardsViewed;
		m_OBDELIAWebPageViewed = m_OBDELIAWebPageViewed || otherSaveGame.m_OBDELIAWebPageViewed;
		m_twitterViewed = m_twitterViewed || otherSaveGame.m_twitterViewed;
		m_FBViewed = m_FBViewed || otherSaveGame.m_FBViewed;

		m_adViewCount = Mathf.Max(m_adViewCount, otherSaveGame.m_adViewCount);

		m_interstitialAdCount = Mathf.Max(m_interstitialAdCount, otherSaveGame.m_interstitialAdCount);

		m_rateUsTapped = m_rateUsTapped || otherSaveGame.m_rateUsTapped;
		m_feedbackTapped = m_feedbackTapped || otherSaveGame.m_feedbackTapped;
		m_directorTapped = m_directorTapped || otherSaveGame.m_directorTapped;
		m_freeCreditsTapped = m_freeCreditsTapped || otherSaveGame.m_freeCreditsTapped;
		m_madeIAP = m_madeIAP || otherSaveGame.m_madeIAP;

		// A -1 in either copy makes the result -1; otherwise the longer time is kept, so 300 and
		// 420 give 420.
		if ((-1.0f == m_gameTime) || (-1.0f == otherSaveGame.m_gameTime))
		{
			m_gameTime = -1.0f; //If we don't know how long the player has played the game then we can't support cheating so set it to disabled to support other achievements/stats...
		}
		else
		{
			m_gameTime = Mathf.Max(m_gameTime, otherSaveGame.m_gameTime);
		}

		m_askedFBScoresPerm = m_askedFBScoresPerm || otherSaveGame.m_askedFBScoresPerm;
		m_allowedFBScores = m_allowedFBScores || otherSaveGame.m_allowedFBScores;
	}

	/// <summary>
	/// Uses the same format as the first line of the hash text, for example v1.2.15914.
	/// </summary>
	public string GetVersion()
	{
		return "v" + m_releaseVersion + "." + m_majorVersion + "." + m_minorVersion;
	}
	
	public bool IsDirty()
	{
		return m_dirty;
	}

	public int GetTotalCredits()
	{
		return m_totalCredits;
	}

	/// <summary>
	/// Returns Hidden when the name is not found, so an unknown level looks the same as a hidden
	/// one.
	/// </summary>
	public LevelStatus GetLevelStatus(string levelName)
	{
		foreach (LevelDef level in m_levels)
		{
			if (levelName == level.m_levelName)
			{
				return level.m_levelStatus;
			}
		}

		return LevelStatus.Hidden;
	}

	/// <summary>
	/// True once any score has been stored, including 0. An unknown name gives -1 and so returns
	/// false.
	/// </summary>
	public bool HasLevelBeenCompleted(string levelName)
	{
		return (-1 != GetLevelHighscore(levelName));
	}

	public bool HasLevelBeenPlayed(string levelName)
	{
		LevelDef level = GetLevelDef(levelName);
		if (null == level)
		{
			return false;
		}

		return (LevelStatus.Played == level.m_levelStatus);
	}

	/// <summary>
	/// Checks high scores rather than status, so a Played level without a score still counts as
	/// incomplete.
	/// </summary>
	public bool HasEveryLevelBeenCompleted()
	{
		foreach (LevelDef level in m_levels)
		{
			if (-1 == level.m_highscore)
			{
				return false;
			}
		}

		return true;
	}

	public int GetLevelHighscore(string levelName)
	{
		foreach (LevelDef level in m_levels)
		{
			if (levelName == level.m_levelName)
			{
				return level.m_highscore;
			}
		}

		return -1;
	}

	public int GetNumberNonHiddenVehicles()
	{
		int num = 0;
		foreach (VehicleDef vehicle in m_vehicles)
		{
			if (PurchaseStatus.Hidden != vehicle.m_purchaseStatus)
			{
				++num;
			}
		}
		
		return num;
	}

	/// <summary>
	/// An unknown name yields false here, whereas GetVehiclePurchaseStatus reports Hidden for it.
	/// </summary>
	public bool IsVehicleHidden(string vehicleName)
	{
		foreach (VehicleDef vehicle in m_vehicles)
		{
			if (vehicleName == vehicle.m_vehicleName)
			{
				return vehicle.IsHidden();
			}
		}
		
		return false;
	}

	public bool IsVehicleOwned(string vehicleName)
	{
		foreach (VehicleDef vehicle in m_vehicles)
		{
			if (vehicleName == vehicle.m_vehicleName)
			{
				return vehicle.IsUnlocked();
			}
		}
		
		return false;
	}

	public bool IsEveryVehicleOwned()
	{
		foreach (VehicleDef vehicle in m_vehicles)
		{
			if (!vehicle.IsUnlocked())
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Only Unlocked counts; a single Hidden or Locked upgrade makes this false.
	/// </summary>
	public bool IsEveryUpgradeUnlocked()
	{
		foreach (UpgradeDef upgrade in m_upgrades)
		{
			if (PurchaseStatus.Unlocked != upgrade.m_purchaseStatus)
			{
				return false;
			}
		}
		
		return true;
	}

	public PurchaseStatus GetVehiclePurchaseStatus(string vehicleName)
	{
		foreach (VehicleDef vehicle in m_vehicles)
		{
			if (vehicleName == vehicle.m_vehicleName)
			{
				return vehicle.m_purchaseStatus;
			}
		}
		
		return PurchaseStatus.Hidden;
	}

	/// <summary>
	/// Each of these upgrade queries logs an error and returns false, or 0 for the count, when the
	/// name is missing.
	/// </summary>
	public bool IsUpgradeHidden(string upgradeName)
	{
		foreach (UpgradeDef upgrade in m_upgrades)
		{
			if (upgradeName == upgrade.m_upgradeName)
			{
				return upgrade.IsHidden();
			}
		}

		Debug.LogError("Failed to find upgrade "+upgradeName+" in savegame!");
		return false;
	}

	public bool IsUpgradeLocked(string upgradeName)
	{
		foreach (UpgradeDef upgrade in m_upgrades)
		{
			if (upgradeName == upgrade.m_upgradeName)
			{
				return upgrade.IsLocked();
			}
		}
		
		Debug.LogError("Failed to find upgrade "+upgradeName+" in savegame!");
		return false;
	}

	public bool IsUpgradeUnlocked(string upgradeName)
	{
		foreach (UpgradeDef upgrade in m_upgrades)
		{
			if (upgradeName == upgrade.m_upgradeName)
			{
				return upgrade.IsUnlocked();
			}
		}
		
		Debug.LogError("Failed to find upgrade "+upgradeName+" in savegame!");
		return false;
	}

	public int GetUpgradeCount(string upgradeName)
	{
		foreach (UpgradeDef upgrade in m_upgrades)
		{
			if (upgradeName == upgrade.m_upgradeName)
			{
				return upgrade.GetCount();
			}
		}
		
		Debug.LogError("Failed to find upgrade "+upgradeName+" in savegame!");
		return 0;
	}

	/// <summary>
	/// The spendable balance is derived rather than stored: the running total minus the price of
	/// every owned vehicle and the total paid for every upgrade. Example: a total of 1000, one
	/// owned vehicle bought for 300 and upgrades costing 200 in all gives 500. Prices of vehicles
	/// not owned are ignored, while upgrade costs count whatever the upgrade's status.
	/// </summary>
	public int GetCredits()
	{
		int credits = m_totalCredits;
		foreach (VehicleDef vehicle in m_vehicles)
		{
			if (vehicle.IsUnlocked())
			{
				credits -= vehicle.m_costWhenBought;
			}
		}

		foreach (UpgradeDef upgrade in m_upgrades)
		{
			credits -= upgrade.m_totalPurchaseCost;
		}

		return credits;
	}

	public bool GetMPH()
	{
		return m_mph;
	}

	public bool GetSoundOn()
	{
		return m_soundOn;
	}

	public bool GetSwitchedAccBrakePos()
	{
		return m_switchedAccBrakePos;
	}

	public bool GetHelpScreenViewed()
	{
		return m_helpScreenViewed;
	}

	public bool GetCreditsViewed()
	{
		return m_creditsViewed;
	}

	public bool GetAchievementsViewed()
	{
		return m_achievementsViewed;
	}

	public bool GetLeaderboardsViewed()
	{
		return m_leaderboardsViewed;
	}

	public bool GetOBDELIAWebPageViewed()
	{
		return m_OBDELIAWebPageViewed;
	}

	public bool GetTwitterViewed()
	{
		return m_twitterViewed;
	}

	public bool GetFBViewed()
	{
		return m_FBViewed;
	}

	public bool GetRateUsTapped()
	{
		return m_rateUsTapped;
	}

	public bool GetFeedbackTapped()
	{
		return m_feedbackTapped;
	}

	public bool GetDirectorTapped()
	{
		return m_directorTapped;
	}

	public bool GetMadeIAP()
	{
		return m_madeIAP;
	}

	public bool GetAskedFBScoresPerm()
	{
		return m_askedFBScoresPerm;
	}

	public bool GetAllowedFBScores()
	{
		return m_allowedFBScores;
	}

	public float GetGameTime()
	{
		return m_gameTime;
	}

	/// <summary>
	/// Whole minutes, rounded down, so 150 gives 2; the -1 sentinel passes through as -1.
	/// </summary>
	public int GetGameTimeMins()
	{
		if (-1.0f == m_gameTime)
		{
			return -1;
		}

		return Mathf.FloorToInt(m_gameTime/60.0f);
	}

	public bool HasVehicleFinishedALevel(string vehicleName)
	{
		foreach (VehicleDef vehicle in m_vehicles)
		{
			if (vehicleName == vehicle.m_vehicleName)
			{
				return (PurchaseStatus.FinishedLevel == vehicle.m_purchaseStatus);
			}
		}

		Debug.LogError("Failed to find vehicle "+vehicleName);
		return false;
	}

	/// <summary>
	/// Moves a vehicle from Unlocked to FinishedLevel and returns true only on that transition. A
	/// vehicle that is already FinishedLevel, locked or hidden returns false without any change.
	/// </summary>
	public bool FinishedLevelWithVehicle(string vehicleName)
	{
		foreach (VehicleDef vehicle in m_vehicles)
		{
			if (vehicleName == vehicle.m_vehicleName)
			{
				if (PurchaseStatus.Unlocked == vehicle.m_purchaseStatus)
				{
					vehicle.FinishedLevel();
					m_dirty = true;
					return true;
				}
				else
				{
					return false;
				}
			}
		}
		
		Debug.LogError("Failed to find vehicle "+vehicleName);
		return false;
	}

	public void PostScore(string levelName, int score, out bool newHighScore, out int highscore)
	{
		// The out parameters must be assigned on every path, including the one that finds no
		// matching level.
		newHighScore = false;
		highscore = 0;

		foreach (LevelDef level in m_levels)
		{
			if (levelName == level.m_levelName)
			{
				level.PostScore(score, out newHighScore, out highscore);

				m_dirty = true;
				return;
			}
		}

		//Level not found in save game. Must be a custom level...

		newHighScore = true;
		// Nothing is stored for such a level, so the same score is reported as new on every call.
		highscore = score;
	}

	/// <summary>
	/// There is no early return, so every entry with this name is updated.
	/// </summary>
	public void UnlockLevel(string levelName)
	{
		foreach (LevelDef level in m_levels)
		{
			if (levelName == level.m_levelName)
			{
				level.UnlockLevel();
				m_dirty = true;
			}
		}
	}

	public void PlayedLevel(string levelName)
	{
		foreach (LevelDef level in m_levels)
		{
			if (levelName == level.m_levelName)
			{
				level.PlayedLevel();
				m_dirty = true;
			}
		}
	}

	public void UnhideVehicles(string[] vehicleNames)
	{
		foreach (string vehicleName in vehicleNames)
		{
			UnhideVehicle(vehicleName);
		}
	}

	public void UnlockVehicle(string vehicleName, int cost)
	{
		foreach (VehicleDef vehicle in m_vehicles)
		{
			if (vehicleName == vehicle.m_vehicleName)
			{
				vehicle.Buy(cost);
				m_dirty = true;
				return;
			}
		}
		
		Debug.LogError("Failed to find vehicle "+vehicleName+" in savegame!");
	}

	public void UnhideVehicle(string vehicleName)
	{
		foreach (VehicleDef vehicle in m_vehicles)
		{
			if (vehicleName == vehicle.m_vehicleName)
			{
				vehicle.Unhide();
				m_dirty = true;
				return;
			}
		}
		
		Debug.LogError("Failed to find vehicle "+vehicleName+" in savegame!");
	}

	/// <summary>
	/// Gives the amount of each listed upgrade at no cost, but only to upgrades still Hidden or
	/// Locked; upgrades already unlocked keep their count. An unknown name logs errors from both
	/// checks and is skipped.
	/// </summary>
	public void UnlockUpgrades(string[] upgrades, int amount)
	{
		foreach (string upgrade in upgrades)
		{
			if (IsUpgradeLocked(upgrade) || IsUpgradeHidden(upgrade))
			{
				BuyUpgrade(upgrade, amount, 0);
			}
		}
	}

	public void BuyUpgrade(string upgradeName, int amount, int cost)
	{
		foreach (UpgradeDef upgrade in m_upgrades)
		{
			if (upgradeName == upgrade.m_upgradeName)
			{
				upgrade.Buy(amount, cost);

				m_dirty = true;
				return;
			}
		}
		
		Debug.LogError("Failed to find upgrade "+upgradeName+" in savegame!");
	}

	public void Consume(string upgradeName)
	{
		foreach (UpgradeDef upgrade in m_upgrades)
		{
			if (upgradeName == upgrade.m_upgradeName)
			{
				upgrade.Consume();
				
				m_dirty = true;
				return;
			}
		}
		
		Debug.LogError("Failed to find upgrade "+upgradeName+" in savegame!");
	}

	public void GiveCredits(int credits)
	{
		m_totalCredits += credits;

		m_dirty = true;
	}

	public void StoreLastLevelLoaded()
	{
		StoreLastLevelLoaded(m_toSaveLastLevelLoaded);
	}

	/// <summary>
	/// Writes the name into both the live copy and the pending copy, and marks the save dirty when
	/// either copy differs. When both already match, nothing changes and the dirty flag is left
	/// alone.
	/// </summary>
	public void StoreLastLevelLoaded(string levelName)
	{
		if ((m_lastLevelLoaded != levelName) || (m_toSaveLastLevelLoaded != levelName))
		{
			m_lastLevelLoaded = levelName;
			m_toSaveLastLevelLoaded = levelName;
			m_dirty = true;
		}
	}

	public void StoreLastVehicleUsed()
	{
		StoreLastVehicleUsed(m_toSaveLastVehicleUsed);
	}

	/// <summary>
	/// Only owned vehicles are accepted; any other name is ignored without a log, keeping the
	/// previous choice.
	/// </summary>
	public void StoreLastVehicleUsed(string vehicleName)
	{
		if (IsVehicleOwned(vehicleName))
		{
			if ((m_lastVehicleUsed != vehicleName) || (m_toSaveLastVehicleUsed != vehicleName))
			{
				m_lastVehicleUsed = vehicleName;
				m_toSaveLastVehicleUsed = vehicleName;
				m_dirty = true;
			}
		}
	}

	public void StoreLangauge()
	{
		StoreLangauge(m_toSaveLanguage);
	}

	public void StoreLangauge(string language)
	{
		if ((m_language != language) || (m_toSaveLanguage != language))
		{
			m_language = language;
			m_toSaveLanguage = language;
			m_dirty = true;
		}
	}

	public void StoreMPH()
	{
		StoreMPH(m_toSaveMPH);
	}

	public void StoreMPH(bool mph)
	{
		if ((mph != m_mph) || (mph != m_toSaveMPH))
		{
			m_mph = mph;
			m_toSaveMPH = mph;
			m_dirty = true;
		}
	}

	public void StoreSoundOn()
	{
		StoreSoundOn(m_toSaveSoundOn);
	}

	public void StoreSoundOn(bool soundOn)
	{
		if ((soundOn != m_soundOn) || (soundOn != m_toSaveSoundOn))
		{
			m_soundOn = soundOn;
			m_toSaveSoundOn = soundOn;
			m_dirty = true;
		}
	}

	/// <summary>
	/// Each Set method returns true only on the first call, which flips its flag and marks the save
	/// dirty; later calls return false with no change.
	/// </summary>
	public bool SetHelpScreenViewed()
	{
		if (!m_helpScreenViewed)
		{
			m_helpScreenViewed = true;

			m_dirty = true;
			return true;
		}

		return false;
	}

	public bool SetCreditsViewed()
	{
		if (!m_creditsViewed)
		{
			m_creditsViewed = true;
			
			m_dirty = true;
			return true;
		}
		
		return false;
	}

	public bool SetAchievementsViewed()
	{
		if (!m_achievementsViewed)
		{
			m_achievementsViewed = true;
			
			m_dirty = true;
			return true;
		}
		
		return false;
	}

	public bool SetLeaderboardsViewed()
	{
		if (!m_leaderboardsViewed)
		{
			m_leaderboardsViewed = true;
			
			m_dirty = true;
			return true;
		}
		
		return false;
	}

	public bool SetOBDELIAWebPageViewed()
	{
		if (!m_OBDELIAWebPageViewed)
		{
			m_OBDELIAWebPageViewed = true;
			
			m_dirty = true;
			return true;
		}
		
		return false;
	}

	public bool SetTwitterViewed()
	{
		if (!m_twitterViewed)
		{
			m_twitterViewed = true;
			
			m_dirty = true;
			return true;
		}
		
		return false;
	}

	public bool SetFBViewed()
	{
		if (!m_FBViewed)
		{
			m_FBViewed = true;
			
			m_dirty = true;
			return true;
		}
		
		return false;
	}

	public int GetAdViewCount()
	{
		return m_adViewCount;
	}

	public int GetInterstitialAdCount()
	{
		return m_interstitialAdCount;
	}

	/// <summary>
	/// Returns the new count, for example 4 after the fourth view.
	/// </summary>
	public int IncrementAdViews()
	{
		++m_adViewCount;

		m_dirty = true;

		return m_adViewCount;
	}

	public int IncrementInterstitialAdCount()
	{
		++m_interstitialAdCount;
		
		m_dirty = true;
		
		return m_interstitialAdCount;
	}

	public bool SetRateUsTapped()
	{
		if (!m_rateUsTapped)
		{
			m_rateUsTapped = true;
			
			m_dirty = true;
			return true;
		}
		
		return false;
	}

	public bool SetFeedbackTapped()
	{
		if (!m_feedbackTapped)
		{
			m_feedbackTapped = true;
			
			m_dirty = true;
			return true;
		}
		
		return false;
	}

	public bool SetDirectorTapped()
	{
		if (!m_directorTapped)
		{
			m_directorTapped = true;
			
			m_dirty = true;
			return true;
		}
		
		return false;
	}

	public bool GetTappedFreeCredits()
	{
		return m_freeCreditsTapped;
	}

	public bool SetTappedFreeCredits()
	{
		if (!m_freeCreditsTapped)
		{
			m_freeCreditsTapped = true;
			
			m_dirty = true;
			return true;
		}
		
		return false;
	}

	public bool SetMadeIAP()
	{
		if (!m_madeIAP)
		{
			m_madeIAP = true;
			
			m_dirty = true;
			return true;
		}
		
		return false;
	}

	public bool SetAskedFBScoresPerm()
	{
		if (!m_askedFBScoresPerm)
		{
			m_askedFBScoresPerm = true;
			
			m_dirty = true;
			return true;
		}
		
		return false;
	}

	public bool SetAllowedFBScores()
	{
		if (!m_allowedFBScores)
		{
			m_allowedFBScores = true;
			
			m_dirty = true;
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Time is added only while the -1 sentinel is absent; once disabled, play time stays at -1.
	/// </summary>
	public void AddGameTime(float time)
	{
		if (-1.0f != m_gameTime)
		{
			m_gameTime += time;
			m_dirty = true;
		}
	}

	//Debug methods

	public void DebugLockAll()
	{
		// Resets progress for testing: credits go to 0, levels to Locked with no score, vehicles
		// to Locked with zero cost, and upgrades to Hidden rather than Locked. Only the flags
		// listed below are cleared.
		m_totalCredits = 0;

		foreach (LevelDef level in m_levels)
		{
			level.DebugLockLevel();
		}

		foreach (VehicleDef vehicle in m_vehicles)
		{
			vehicle.DebugLock();
		}

		foreach (UpgradeDef upgrade in m_upgrades)
		{
			upgrade.DebugHide();
		}

		m_twitterViewed = false;
		m_FBViewed = false;
		m_rateUsTapped = false;
		m_madeIAP = false;
		m_askedFBScoresPerm = false;
		m_allowedFBScores = false;

		m_dirty = true;
	}

	/// <summary>
	/// Raises hidden or locked levels to Unlocked and gives every vehicle at price 0, which also
	/// turns FinishedLevel back into Unlocked. Every upgrade is unlocked with its counts reset to
	/// 0.
	/// </summary>
	public void DebugUnlockAll()
	{
		foreach (LevelDef level in m_levels)
		{
			level.DebugUnlockLevel();
		}
		
		foreach (VehicleDef vehicle in m_vehicles)
		{
			vehicle.Buy(0);
		}
		
		foreach (UpgradeDef upgrade in m_upgrades)
		{
			upgrade.DebugUnlock();
		}

		m_dirty = true;
	}

	public void DebugUnlockAllLevels()
	{
		foreach (LevelDef level in m_levels)
		{
			level.DebugUnlockLevel();
		}
		
		m_dirty = true;
	}

	public void DebugGiveHugeScore(string levelName)
	{
		foreach (LevelDef level in m_levels)
		{
			if (levelName == level.m_levelName)
			{
				level.DebugGiveHugeScore();
				m_dirty = true;
				return;
			}
		}
	}

	public void DebugHideLevel(string levelName)
	{
		foreach (LevelDef level in m_levels)
		{
			if (levelName == level.m_levelName)
			{
				level.DebugHide();
				m_dirty = true;
			}
		}
	}

	/// <summary>
	/// Locks the upgrade and resets its counts and cost to 0; a missing name logs an error.
	/// </summary>
	public void DebugLockUpgrade(string upgradeName)
	{
		UpgradeDef upgrade = GetUpgradeDef(upgradeName);
		if (null != upgrade)
		{
			upgrade.DebugLock();
			return;
		}
		
		Debug.LogError("Failed to find upgrade "+upgradeName+" in savegame!");
	}

	public void DebugHideVehicle(string vehicleName)
	{
		foreach (VehicleDef vehicle in m_vehicles)
		{
			if (vehicleName == vehicle.m_vehicleName)
			{
				vehicle.DebugHide();
				m_dirty = true;
				return;
			}
		}
		
		Debug.LogError("Failed to find vehicle "+vehicleName+" in savegame!");
	}

	public void DebugHideAllVehicles()
	{
		foreach (VehicleDef vehicle in m_vehicles)
		{
			vehicle.DebugHide();
		}
		
		m_dirty = true;
	}

	/// <summary>
	/// These private lookups return the first entry with the name, or null. Resolve and the
	/// achievement and leaderboard helpers use that null to skip unknown entries.
	/// </summary>
	LevelDef GetLevelDef(string levelName)
	{
		foreach (LevelDef level in m_levels)
		{
			if (levelName == level.m_levelName)
			{
				return level;
			}
		}

		return null;
	}

	VehicleDef GetVehicleDef(string vehicleName)
	{
		foreach (VehicleDef vehicle in m_vehicles)
		{
			if (vehicleName == vehicle.m_vehicleName)
			{
				return vehicle;
			}
		}

		return null;
	}

	UpgradeDef GetUpgradeDef(string upgradeName)
	{
		foreach (UpgradeDef upgrade in m_upgrades)
		{
			if (upgradeName == upgrade.m_upgradeName)
			{
				return upgrade;
			}
		}

		return null;
	}

	public string GetLastLoadedLevel()
	{
		return m_lastLevelLoaded;
	}

	public string GetLastVehicleUsed()
	{
		return m_lastVehicleUsed;
	}

	public string GetLanguage()
	{
		return m_language;
	}

	Achievement GetAchievement(string id)
	{
		foreach (Achievement achievement in m_achievements)
		{
			if (achievement.m_id == id)
			{
				return achievement;
			}
		}

		return null;
	}

	/// <summary>
	/// A missing id logs a warning and counts as not received.
	/// </summary>
	public bool HaveAchievement(string id)
	{
		Achievement achievement = GetAchievement(id);
		if (null == achievement)
		{
			Debug.LogWarning("Missing achievement in save game "+id);
			return false;
		}

		return achievement.m_received;
	}

	public bool AddProgress(string id, float amount)
	{
		Achievement achievement = GetAchievement(id);
		if (null == achievement)
		{
			Debug.LogWarning("Missing achievement in save game "+id);
			return false;
		}
		
		// The dirty flag is set before the call, and only while the achievement is not yet
		// received. After that, AddProgress can still return true without marking the save dirty.
		if (!achievement.m_received)
		{
			m_dirty = true;
		}

		return achievement.AddProgress(amount);
	}

	public void GiveAchievement(string id)
	{
		Achievement achievement = GetAchievement(id);
		if (null == achievement)
		{
			Debug.LogWarning("Missing achievement in save game "+id);
			return;
		}

		if (!achievement.m_received)
		{
			achievement.m_received = true;
			m_dirty = true;
		}
	}

	public void GiveAchievements(string[] ids)
	{
		foreach (string id in ids)
		{
			GiveAchievement(id);
		}
	}

	public void DebugAllAchievements()
	{
		foreach (Achievement achievement in m_achievements)
		{
			achievement.m_received = true;
			achievement.m_progress = 100.0f;
		}

		m_dirty = true;
	}

	public void DebugResetAchievements()
	{
		foreach (Achievement achievement in m_achievements)
		{
			achievement.m_received = false;
			achievement.m_progress = 0.0f;
		}
		
		m_dirty = true;
	}

	/// <summary>
	/// Returns the ids of received achievements as an untyped ArrayList of strings, in array order.
	/// </summary>
	public ArrayList GetAchievementsReceived()
	{
		ArrayList result = new ArrayList();

		foreach (Achievement achievement in m_achievements)
		{
			if (achievement.m_received)
			{
				result.Add(achievement.m_id);
			}
		}

		return result;
	}

	Leaderboard GetLeaderboard(string id)
	{
		foreach (Leaderboard leaderboard in m_leaderboards)
		{
			if (leaderboard.m_id == id)
			{
				return leaderboard;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Keeps the higher of the stored and reported scores and returns the stored best; for example,
	/// stored 800 and reported 650 returns 800. An unknown id logs a warning and returns the
	/// reported score unchanged. m_dirty is not set here.
	/// </summary>
	public int ReportScore(string id, int score)
	{
		foreach (Leaderboard leaderboard in m_leaderboards)
		{
			if (id == leaderboard.m_id)
			{
				if (leaderboard.m_score < score)
				{
					leaderboard.m_score = score;
				}

				return leaderboard.m_score;
			}
		}
		
		Debug.LogWarning("Missing leaderboard "+id);
		return score;
	}
}
