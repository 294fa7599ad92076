/*
 * Holds a player's saved progress: levels, vehicles, upgrades, achievements, leaderboards,
 * credits, settings and one-time UI flags. It reads and writes all of it in a fixed binary layout.
 * Load rebuilds an instance from a BinaryReader with range checks and returns null on the first
 * bad value. Save writes the same fields in the same order, with three version integers before
 * them and, after them, the device identifier and an MD5 of a text dump of the state. UpdateFrom
 * copies state from the SaveGame_1_1_15589 layout, and Resolve merges another save into this one
 * by keeping the furthest progress. Most mutators set a dirty flag that Save clears, and lookups
 * scan the arrays in order and use the first entry whose name or id matches.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

[Serializable]
public class SaveGame_1_2_15770
{
	/// <summary>
	/// Member order matters: Resolve merges statuses by taking the larger int, so Hidden &lt;
	/// Locked &lt; Unlocked &lt; Played must run from least to most progress, and Save and Load
	/// store the int value, so reordering or inserting members changes what stored data means.
	/// </summary>
	public enum LevelStatus
	{
		Hidden,
		Locked,
		Unlocked,
		Played
	}

	/// <summary>
	/// Same int ordering rule as LevelStatus: Resolve keeps the larger value and the binary format
	/// stores the int. Vehicles use all four values, while Load and UpdateFrom reject FinishedLevel
	/// for upgrades.
	/// </summary>
	public enum PurchaseStatus
	{
		Hidden,
		Locked,
		Unlocked,
		FinishedLevel
	}

	[Serializable]
	public class LevelDef
	{
		/// <summary>
		/// The name is the key for every lookup on the outer class, which compares with == and
		/// stops at the first match in most methods.
		/// </summary>
		public string m_levelName;

		public LevelStatus m_levelStatus = LevelStatus.Locked;

		/// <summary>
		/// -1 means no score has been recorded. HasLevelBeenCompleted and
		/// HasEveryLevelBeenCompleted test for exactly -1, and Load and UpdateFrom reject anything
		/// below -1.
		/// </summary>
		public int m_highscore = -1;

		/// <summary>
		/// Never moves a Played level back to Unlocked; Hidden, Locked and Unlocked all become
		/// Unlocked.
		/// </summary>
		public void UnlockLevel()
		{
			if (m_levelStatus != LevelStatus.Played)
			{
				m_levelStatus = LevelStatus.Unlocked;
			}
		}

		public void PlayedLevel()
		{
			m_levelStatus = LevelStatus.Played;
		}

		/// <summary>
		/// Stores the score whenever it beats the current best, but reports a new high score only
		/// when the score is also positive. Example: with the best at -1, posting 0 stores 0, so
		/// the level now counts as completed, yet newHighScore is false. Posting 50 after that
		/// stores 50 and reports true. The highscore out value is always the stored best after the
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
			{
				newHighScore = false;
			}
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
		/// Only raises Hidden or Locked to Unlocked. Unlocked and Played levels, and all scores,
		/// stay as they are.
		/// </summary>
		public void DebugUnlockLevel()
		{
			switch (m_levelStatus)
			{
			case LevelStatus.Hidden:
			case LevelStatus.Locked:
				m_levelStatus = LevelStatus.Unlocked;
				break;
			}
		}

		/// <summary>
		/// Forces Played with a fixed score of 100000 whatever the current state, so a real higher
		/// score is overwritten.
		/// </summary>
		public void DebugGiveHugeScore()
		{
			m_levelStatus = LevelStatus.Played;
			m_highscore = 100000;
		}
	}

	[Serializable]
	public class VehicleDef
	{
		public string m_vehicleName;

		public PurchaseStatus m_purchaseStatus = PurchaseStatus.Locked;

		/// <summary>
		/// Subtracted from credits by GetCredits only while the vehicle counts as unlocked. Resolve
		/// merges it from the other save when the other status is higher, and takes the minimum
		/// when both saves own the vehicle.
		/// </summary>
		public int m_costWhenBought;

		/// <summary>
		/// Only Hidden becomes Locked; every other status is left alone, so calling it on an owned
		/// vehicle changes nothing.
		/// </summary>
		public void Unhide()
		{
			if (m_purchaseStatus == PurchaseStatus.Hidden)
			{
				m_purchaseStatus = PurchaseStatus.Locked;
			}
		}

		/// <summary>
		/// Sets Unlocked from any status, including FinishedLevel, and overwrites any earlier cost.
		/// </summary>
		public void Buy(int cost)
		{
			m_costWhenBought = cost;
			m_purchaseStatus = PurchaseStatus.Unlocked;
		}

		/// <summary>
		/// Logs an error when the vehicle is Hidden or Locked but still sets FinishedLevel, so the
		/// vehicle then counts as owned.
		/// </summary>
		public void FinishedLevel()
		{
			if (m_purchaseStatus == PurchaseStatus.Hidden || m_purchaseStatus == PurchaseStatus.Locked)
			{
				Debug.LogError("VehicleDef.FinishedLevel() called when " + m_purchaseStatus);
			}
			m_purchaseStatus = PurchaseStatus.FinishedLevel;
		}

		/// <summary>
		/// Ownership covers both Unlocked and FinishedLevel; the lookups, GetCredits and Resolve
		/// all rely on this.
		/// </summary>
		public bool IsUnlocked()
		{
			return m_purchaseStatus == PurchaseStatus.Unlocked || PurchaseStatus.FinishedLevel == m_purchaseStatus;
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

	[Serializable]
	public class UpgradeDef
	{
		public string m_upgradeName;

		public PurchaseStatus m_purchaseStatus = PurchaseStatus.Locked;

		/// <summary>
		/// Cumulative over all purchases; the remaining stock is this minus m_usedCount, as
		/// computed by GetCount.
		/// </summary>
		public int m_purchasedCount;

		/// <summary>
		/// Cumulative spend on this upgrade. GetCredits subtracts it whatever the upgrade's status.
		/// </summary>
		public int m_totalPurchaseCost;

		public int m_usedCount;

		/// <summary>
		/// Adds to the running totals rather than replacing them. Example: Buy(3, 150) and then
		/// Buy(2, 100) leave a count of 5 and a cost of 250, with the status Unlocked.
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
		/// Returns 0 while the upgrade is Hidden or Locked, even if purchases exist. Otherwise it
		/// returns purchased minus used; for example, 5 purchased and 2 used gives 3. A negative
		/// result is logged and still returned.
		/// </summary>
		public int GetCount()
		{
			if (m_purchaseStatus == PurchaseStatus.Hidden || m_purchaseStatus == PurchaseStatus.Locked)
			{
				return 0;
			}
			int count = m_purchasedCount - m_usedCount;
			if (0 > count)
			{
				Debug.LogError(m_upgradeName + " count less than zero!");
			}
			return count;
		}

		/// <summary>
		/// Both checks only log; the used count is incremented anyway, so consuming with none left
		/// makes GetCount negative.
		/// </summary>
		public void Consume()
		{
			if (m_purchaseStatus == PurchaseStatus.Hidden || m_purchaseStatus == PurchaseStatus.Locked)
			{
				Debug.LogError("Trying to consume upgrade " + m_upgradeName + " when it is " + m_purchaseStatus);
			}
			if (m_purchasedCount == m_usedCount)
			{
				Debug.LogError("Trying to consume upgrade " + m_upgradeName + " when there are none left!");
			}
			m_usedCount++;
		}

		/// <summary>
		/// Zeroes all counters, so an upgrade unlocked this way reports a count of 0 until
		/// something is bought.
		/// </summary>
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

	[Serializable]
	public class Achievement
	{
		/// <summary>
		/// Load and UpdateFrom-era data must carry a non-empty id; Load rejects an empty one.
		/// </summary>
		public string m_id = string.Empty;

		public bool m_received;
	}

	[Serializable]
	public class Leaderboard
	{
		public string m_id = string.Empty;

		/// <summary>
		/// -1 means no score has been reported; ReportScore and Resolve only ever raise it.
		/// </summary>
		public int m_score = -1;
	}

	/// <summary>
	/// The version triple is written first by Save, included in the hashed text, and formatted by
	/// GetVersion as "v1.2.15770".
	/// </summary>
	private int m_releaseVersion = 1;

	private int m_majorVersion = 2;

	private int m_minorVersion = 15770;

	public LevelDef[] m_levels;

	public VehicleDef[] m_vehicles;

	public UpgradeDef[] m_upgrades;

	public Achievement[] m_achievements;

	public Leaderboard[] m_leaderboards;

	/// <summary>
	/// Credits earned over the player's lifetime. Spending is not subtracted here; GetCredits
	/// derives the spendable balance.
	/// </summary>
	public int m_totalCredits;

	/// <summary>
	/// The same defaults are the fallbacks Resolve uses when the merged level is not playable or
	/// the vehicle is not owned.
	/// </summary>
	public string m_lastLevelLoaded = "StadiumLevelIntro";

	public string m_lastVehicleUsed = "PickupTruck";

	public string m_language = "N";

	private bool m_mph = true;

	private bool m_soundOn = true;

	private bool m_switchedAccBrakePos;

	private bool m_helpScreenViewed;

	private bool m_creditsViewed;

	private bool m_achievementsViewed;

	private bool m_leaderboardsViewed;

	private bool m_OBDELIAWebPageViewed;

	private bool m_twitterViewed;

	private bool m_FBViewed;

	/// <summary>
	/// Persisted by Save and merged by maximum in Resolve.
	/// </summary>
	private int m_adViewCount;

	private int m_interstitialAdCount;

	private bool m_rateUsTapped;

	private bool m_feedbackTapped;

	private bool m_directorTapped;

	private bool m_freeCreditsTapped;

	private bool m_madeIAP;

	/// <summary>
	/// Accumulated play time in seconds; GetGameTimeMins divides it by 60. The value -1 stops
	/// accumulation, and Resolve keeps -1 if either side has it.
	/// </summary>
	private float m_gameTime;

	private bool m_askedFBScoresPerm;

	private bool m_allowedFBScores;

	/// <summary>
	/// Set by most mutators and cleared only by Save, so IsDirty reports whether anything changed
	/// since the last write.
	/// </summary>
	private bool m_dirty;

	/// <summary>
	/// The m_toSave fields hold pending setting values. The Store methods update them together with
	/// the live fields and mark the save dirty when either one differs.
	/// </summary>
	private bool m_toSaveMPH;

	private bool m_toSaveSoundOn;

	private string m_toSaveLastLevelLoaded = "StadiumLevelIntro";

	private string m_toSaveLastVehicleUsed = "PickupTruck";

	public string m_toSaveLanguage = "N";

	/// <summary>
	/// Logs the same text that Save hashes, which makes it possible to compare the hash input
	/// between runs.
	/// </summary>
	public void DebugDump()
	{
		Debug.Log(CalcHashStringInput());
	}

	/// <summary>
	/// Builds a text listing of the version, every array entry with its state, credits, settings,
	/// flags, ad count and game time, and the device identifier. Enums print by name and bools as
	/// True or False. Save writes the MD5 of this text, so any field added to it changes the hash
	/// of otherwise equal data.
	/// </summary>
	private string CalcHashStringInput()
	{
		string hashString = string.Empty;
		hashString += "v" + m_releaseVersion + "." + m_majorVersion + "." + m_minorVersion + "\n";
		hashString += "Num levels = " + m_levels.Length + "\n";
		foreach (LevelDef levelDef in m_levels)
		{
			hashString += levelDef.m_levelName + " " + levelDef.m_levelStatus + " " + levelDef.m_highscore + "\n";
		}
		hashString += "Num vehicles = " + m_vehicles.Length + "\n";
		foreach (VehicleDef vehicleDef in m_vehicles)
		{
			hashString += vehicleDef.m_vehicleName + " " + vehicleDef.m_purchaseStatus + " " + vehicleDef.m_costWhenBought + "\n";
		}
		hashString += "Num upgrades = " + m_upgrades.Length + "\n";
		foreach (UpgradeDef upgradeDef in m_upgrades)
		{
			hashString += upgradeDef.m_upgradeName + " " + upgradeDef.m_purchaseStatus + " Purchased: " + upgradeDef.m_purchasedCount + " Total purchase cost: " + upgradeDef.m_totalPurchaseCost + " Used: " + upgradeDef.m_usedCount + "\n";
		}
		hashString += "Num achievements = " + m_achievements.Length + "\n";
		foreach (Achievement achievement in m_achievements)
		{
			hashString += achievement.m_id + " " + achievement.m_received + "\n";
		}
		hashString += "Num leaderboards = " + m_leaderboards.Length + "\n";
		foreach (Leaderboard leaderboard in m_leaderboards)
		{
			hashString += leaderboard.m_id + " " + leaderboard.m_score + "\n";
		}
		hashString += "Total credits = $" + m_totalCredits + "\n";
		hashString += "Last level loaded = " + m_lastLevelLoaded + "\n";
		hashString += "Last vehicle used = " + m_lastVehicleUsed + "\n";
		hashString += "Language = " + m_language + "\n";
		hashString += "MPH = " + m_mph + "\n";
		hashString += "SoundOn = " + m_soundOn + "\n";
		hashString += "SwitchedAccBrakePos = " + m_switchedAccBrakePos + "\n";
		hashString += "Help Screen Viewed = " + m_helpScreenViewed + "\n";
		hashString += "Credits Viewed = " + m_creditsViewed + "\n";
		hashString += "Achievements Viewed = " + m_achievementsViewed + "\n";
		hashString += "Leaderboards Viewed = " + m_leaderboardsViewed + "\n";
		hashString += "OBDELIAWebPage Viewed = " + m_OBDELIAWebPageViewed + "\n";
		hashString += "Twitter Viewed = " + m_twitterViewed + "\n";
		hashString += "FB Viewed = " + m_FBViewed + "\n";
		hashString += "Ad View Count = " + m_adViewCount + "\n";
		hashString += "Rate Us Tapped = " + m_rateUsTapped + "\n";
		hashString += "Feedback Tapped = " + m_feedbackTapped + "\n";
		hashString += "Director Tapped = " + m_directorTapped + "\n";
		hashString += "Free Credits Tapped = " + m_freeCreditsTapped + "\n";
		hashString += "Made IAP = " + m_madeIAP + "\n";
		hashString += "Game Time = " + m_gameTime + "\n";
		hashString += "Device ID = " + SystemInfo.deviceUniqueIdentifier + "\n";
		return hashString;
	}

	/// <summary>
	/// Reads fields in the order Save writes them, beginning at the level count. The reader must
	/// therefore already be past the three version integers that Save writes first. Every check
	/// logs and returns null, so a caller gets either a fully populated save or nothing.
	/// </summary>
	public static SaveGame_1_2_15770 Load(BinaryReader reader)
	{
		SaveGame_1_2_15770 saveGame = new SaveGame_1_2_15770();
		int numLevels = reader.ReadInt32();
		// Each array count must be at least 1; a zero or negative count aborts the load.
		if (0 >= numLevels)
		{
			Debug.LogError("Invalid number of levels found when loading save game!");
			return null;
		}
		saveGame.m_levels = new LevelDef[numLevels];
		for (int i = 0; i < numLevels; i++)
		{
			LevelDef levelDef = new LevelDef();
			levelDef.m_levelName = reader.ReadString();
			levelDef.m_levelStatus = (LevelStatus)reader.ReadInt32();
			// The int is cast without range checking, so this switch rejects any value that is not
			// a declared LevelStatus member.
			switch (levelDef.m_levelStatus)
			{
			default:
				Debug.LogError("Unknown LevelStatus!");
				return null;
			case LevelStatus.Hidden:
			case LevelStatus.Locked:
			case LevelStatus.Unlocked:
			case LevelStatus.Played:
				break;
			}
			levelDef.m_highscore = reader.ReadInt32();
			// Accepts -1 (no score) and above; anything smaller aborts the load.
			if (-1 > levelDef.m_highscore)
			{
				Debug.LogError("Highscore less than -1!");
				return null;
			}
			saveGame.m_levels[i] = levelDef;
		}
		int numVehicles = reader.ReadInt32();
		if (0 >= numVehicles)
		{
			Debug.LogError("Invalid number of vehicles found when loading save game!");
			return null;
		}
		saveGame.m_vehicles = new VehicleDef[numVehicles];
		for (int j = 0; j < numVehicles; j++)
		{
			VehicleDef vehicleDef = new VehicleDef();
			vehicleDef.m_vehicleName = reader.ReadString();
			vehicleDef.m_purchaseStatus = (PurchaseStatus)reader.ReadInt32();
			switch (vehicleDef.m_purchaseStatus)
			{
			default:
				Debug.LogError("Unknown PurchaseStatus!");
				return null;
			case PurchaseStatus.Hidden:
			case PurchaseStatus.Locked:
			case PurchaseStatus.Unlocked:
			case PurchaseStatus.FinishedLevel:
				break;
			}
			vehicleDef.m_costWhenBought = reader.ReadInt32();
			saveGame.m_vehicles[j] = vehicleDef;
		}
		int numUpgrades = reader.ReadInt32();
		if (0 >= numUpgrades)
		{
			Debug.LogError("Invalid number of upgrades found when loading save game!");
			return null;
		}
		saveGame.m_upgrades = new UpgradeDef[numUpgrades];
		for (int k = 0; k < numUpgrades; k++)
		{
			UpgradeDef upgradeDef = new UpgradeDef();
			upgradeDef.m_upgradeName = reader.ReadString();
			upgradeDef.m_purchaseStatus = (PurchaseStatus)reader.ReadInt32();
			// Unlike vehicles, upgrades accept only Hidden, Locked or Unlocked; a stored
			// FinishedLevel aborts the load.
			switch (upgradeDef.m_purchaseStatus)
			{
			default:
				Debug.LogError("Unknown PurchaseStatus!");
				return null;
			case PurchaseStatus.Hidden:
			case PurchaseStatus.Locked:
			case PurchaseStatus.Unlocked:
				break;
			}
			upgradeDef.m_purchasedCount = reader.ReadInt32();
			upgradeDef.m_totalPurchaseCost = reader.ReadInt32();
			upgradeDef.m_usedCount = reader.ReadInt32();
			saveGame.m_upgrades[k] = upgradeDef;
		}
		int numAchievements = reader.ReadInt32();
		if (0 >= numAchievements)
		{
			Debug.LogError("Invalid number of achievements found when loading save game!");
			return null;
		}
		saveGame.m_achievements = new Achievement[numAchievements];
		for (int l = 0; l < numAchievements; l++)
		{
			Achievement achievement = new Achievement();
			achievement.m_id = reader.ReadString();
			// An empty id would match nothing in later lookups, so it aborts the load; the
			// leaderboard loop applies the same rule.
			if (string.Empty == achievement.m_id)
			{
				Debug.LogError("Empty achievement id!");
				return null;
			}
			achievement.m_received = reader.ReadBoolean();
			saveGame.m_achievements[l] = achievement;
		}
		int numLeaderboards = reader.ReadInt32();
		if (0 >= numLeaderboards)
		{
			Debug.LogError("Invalid number of leaderboards found when loading save game!");
			return null;
		}
		saveGame.m_leaderboards = new Leaderboard[numLeaderboards];
		for (int m = 0; m < numLeaderboards; m++)
		{
			Leaderboard leaderboard = new Leaderboard();
			leaderboard.m_id = reader.ReadString();
			if (string.Empty == leaderboard.m_id)
			{
				Debug.LogError("Empty leaderboard id!");
				return null;
			}
			leaderboard.m_score = reader.ReadInt32();
			if (-1 > leaderboard.m_score)
			{
				Debug.LogError("Invalid number of leaderboard score found when loading save game!");
				return null;
			}
			saveGame.m_leaderboards[m] = leaderboard;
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
		// This check must come after the vehicle array is read, because IsVehicleOwned scans
		// m_vehicles. An unowned or unknown last vehicle aborts the load.
		if (!saveGame.IsVehicleOwned(saveGame.m_lastVehicleUsed))
		{
			Debug.LogError("Invalid m_lastVehicleUsed " + saveGame.m_lastVehicleUsed + " found when loading save game!");
			return null;
		}
		saveGame.m_language = reader.ReadString();
		saveGame.m_mph = reader.ReadBoolean();
		saveGame.m_soundOn = reader.ReadBoolean();
		saveGame.m_switchedAccBrakePos = reader.ReadBoolean();
		saveGame.m_helpScreenViewed = reader.ReadBoolean();
		saveGame.m_creditsViewed = reader.ReadBoolean();
		saveGame.m_achievementsViewed = reader.ReadBoolean();
		saveGame.m_leaderboardsViewed = reader.ReadBoolean();
		saveGame.m_OBDELIAWebPageViewed = reader.ReadBoolean();
		saveGame.m_twitterViewed = reader.ReadBoolean();
		saveGame.m_FBViewed = reader.ReadBoolean();
		saveGame.m_adViewCount = reader.ReadInt32();
		saveGame.m_rateUsTapped = reader.ReadBoolean();
		saveGame.m_feedbackTapped = reader.ReadBoolean();
		saveGame.m_directorTapped = reader.ReadBoolean();
		saveGame.m_freeCreditsTapped = reader.ReadBoolean();
		saveGame.m_madeIAP = reader.ReadBoolean();
		// Reading stops after game time. The device identifier and MD5 that Save appends after it
		// are not read here.
		saveGame.m_gameTime = reader.ReadSingle();
		return saveGame;
	}

	/// <summary>
	/// Copies the older save field by field with the same validation as Load. It returns false on
	/// the first bad value, and by then this object is left partly updated. Achievements and
	/// leaderboards are not copied, so those arrays stay as they were before the call.
	/// </summary>
	public bool UpdateFrom(SaveGame_1_1_15589 oldSaveGame)
	{
		// Credits are assigned before they are checked, so a negative value is already stored when
		// false is returned.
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
		for (int i = 0; i < numLevels; i++)
		{
			LevelDef levelDef = new LevelDef();
			SaveGame_1_1_15589.LevelDef oldLevelDef = oldSaveGame.m_levels[i];
			levelDef.m_levelName = oldLevelDef.m_levelName;
			// Old enum values are converted by their int value, so the older enums must keep the
			// same numbering for the switch to accept them.
			levelDef.m_levelStatus = (LevelStatus)oldLevelDef.m_levelStatus;
			switch (levelDef.m_levelStatus)
			{
			default:
				Debug.LogError("Unknown LevelStatus!");
				return false;
			case LevelStatus.Hidden:
			case LevelStatus.Locked:
			case LevelStatus.Unlocked:
			case LevelStatus.Played:
				break;
			}
			levelDef.m_highscore = oldLevelDef.m_highscore;
			if (-1 > levelDef.m_highscore)
			{
				Debug.LogError("Highscore less than -1!");
				return false;
			}
			m_levels[i] = levelDef;
		}
		int numVehicles = oldSaveGame.m_vehicles.Length;
		m_vehicles = new VehicleDef[numVehicles];
		for (int j = 0; j < numVehicles; j++)
		{
			VehicleDef vehicleDef = new VehicleDef();
			SaveGame_1_1_15589.VehicleDef oldVehicleDef = oldSaveGame.m_vehicles[j];
			string vehicleName = oldVehicleDef.m_vehicleName;
			vehicleDef.m_vehicleName = vehicleName;
			vehicleDef.m_purchaseStatus = (PurchaseStatus)oldVehicleDef.m_purchaseStatus;
			switch (vehicleDef.m_purchaseStatus)
			{
			default:
				Debug.LogError("Unknown PurchaseStatus!");
				return false;
			case PurchaseStatus.Hidden:
			case PurchaseStatus.Locked:
			case PurchaseStatus.Unlocked:
			case PurchaseStatus.FinishedLevel:
				break;
			}
			vehicleDef.m_costWhenBought = oldVehicleDef.m_costWhenBought;
			m_vehicles[j] = vehicleDef;
		}
		int numUpgrades = oldSaveGame.m_upgrades.Length;
		m_upgrades = new UpgradeDef[numUpgrades];
		for (int k = 0; k < numUpgrades; k++)
		{
			UpgradeDef upgradeDef = new UpgradeDef();
			SaveGame_1_1_15589.UpgradeDef oldUpgradeDef = oldSaveGame.m_upgrades[k];
			upgradeDef.m_upgradeName = oldUpgradeDef.m_upgradeName;
			upgradeDef.m_purchaseStatus = (PurchaseStatus)oldUpgradeDef.m_purchaseStatus;
			switch (upgradeDef.m_purchaseStatus)
			{
			default:
				Debug.LogError("Unknown PurchaseStatus!");
				return false;
			case PurchaseStatus.Hidden:
			case PurchaseStatus.Locked:
			case PurchaseStatus.Unlocked:
				break;
			}
			upgradeDef.m_purchasedCount = oldUpgradeDef.m_purchasedCount;
			upgradeDef.m_totalPurchaseCost = oldUpgradeDef.m_totalPurchaseCost;
			upgradeDef.m_usedCount = oldUpgradeDef.m_usedCount;
			m_upgrades[k] = upgradeDef;
		}
		// Private fields of the older class are read through its public getters. Rate Us is reset
		// to false rather than copied.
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
		m_rateUsTapped = false;
		m_feedbackTapped = oldSaveGame.GetFeedbackTapped();
		m_directorTapped = oldSaveGame.GetDirectorTapped();
		m_freeCreditsTapped = oldSaveGame.GetTappedFreeCredits();
		m_madeIAP = oldSaveGame.GetMadeIAP();
		m_gameTime = oldSaveGame.GetGameTime();
		return true;
	}

	/// <summary>
	/// Writes the version triple, then every array with its count, then scalars in exactly the
	/// order Load reads them. Changing the order here without changing Load breaks loading.
	/// </summary>
	public void Save(BinaryWriter writer)
	{
		writer.Write(m_releaseVersion);
		writer.Write(m_majorVersion);
		writer.Write(m_minorVersion);
		writer.Write(m_levels.Length);
		foreach (LevelDef levelDef in m_levels)
		{
			writer.Write(levelDef.m_levelName);
			writer.Write((int)levelDef.m_levelStatus);
			writer.Write(levelDef.m_highscore);
		}
		writer.Write(m_vehicles.Length);
		foreach (VehicleDef vehicleDef in m_vehicles)
		{
			writer.Write(vehicleDef.m_vehicleName);
			writer.Write((int)vehicleDef.m_purchaseStatus);
			writer.Write(vehicleDef.m_costWhenBought);
		}
		writer.Write(m_upgrades.Length);
		foreach (UpgradeDef upgradeDef in m_upgrades)
		{
			writer.Write(upgradeDef.m_upgradeName);
			writer.Write((int)upgradeDef.m_purchaseStatus);
			writer.Write(upgradeDef.m_purchasedCount);
			writer.Write(upgradeDef.m_totalPurchaseCost);
			writer.Write(upgradeDef.m_usedCount);
		}
		writer.Write(m_achievements.Length);
		foreach (Achievement achievement in m_achievements)
		{
			writer.Write(achievement.m_id);
			writer.Write(achievement.m_received);
		}
		writer.Write(m_leaderboards.Length);
		foreach (Leaderboard leaderboard in m_leaderboards)
		{
			writer.Write(leaderboard.m_id);
			writer.Write(leaderboard.m_score);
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
		writer.Write(m_rateUsTapped);
		writer.Write(m_feedbackTapped);
		writer.Write(m_directorTapped);
		writer.Write(m_freeCreditsTapped);
		writer.Write(m_madeIAP);
		writer.Write(m_gameTime);
		// The device identifier and the MD5 of CalcHashStringInput are written after all the data;
		// the hash text itself ends with the same device identifier.
		writer.Write(SystemInfo.deviceUniqueIdentifier);
		writer.Write(Utils.Md5Sum(CalcHashStringInput()));
		// Clearing the flag here means IsDirty reports changes made after this write.
		m_dirty = false;
	}

	/// <summary>
	/// Merges another save into this one so that neither side's progress is lost. Counters and
	/// statuses take the maximum, flags are ORed, and settings and the last level and vehicle come
	/// from the other save. Entries the other save has but this one does not are logged and
	/// skipped, and entries only this save has are kept unchanged.
	/// </summary>
	public void Resolve(SaveGame_1_2_15770 otherSaveGame)
	{
		// Lifetime credits take the maximum rather than the sum, so merging the same save twice
		// does not double them.
		m_totalCredits = Mathf.Max(otherSaveGame.m_totalCredits, m_totalCredits);
		m_dirty = true;
		foreach (LevelDef levelDef in otherSaveGame.m_levels)
		{
			LevelDef thisLevelDef = GetLevelDef(levelDef.m_levelName);
			if (thisLevelDef == null)
			{
				Debug.LogWarning("Ignoring unknown level " + levelDef.m_levelName);
				continue;
			}
			// Works because LevelStatus values rise with progress. Example: Unlocked here and
			// Played there gives Played, and the high score is the larger of the two.
			thisLevelDef.m_levelStatus = (LevelStatus)Mathf.Max((int)levelDef.m_levelStatus, (int)thisLevelDef.m_levelStatus);
			thisLevelDef.m_highscore = Mathf.Max(levelDef.m_highscore, thisLevelDef.m_highscore);
		}
		foreach (VehicleDef vehicleDef in otherSaveGame.m_vehicles)
		{
			VehicleDef thisVehicleDef = GetVehicleDef(vehicleDef.m_vehicleName);
			if (thisVehicleDef == null)
			{
				Debug.LogWarning("Ignoring unknown vehicle " + vehicleDef.m_vehicleName);
				continue;
			}
			// The cost must be decided before the status is merged. A strictly higher status on
			// the other side brings its cost along; when both own the vehicle, the lower cost
			// wins. Example: this side is Unlocked at 500 and the other is FinishedLevel at 300,
			// so the result is FinishedLevel at 300. If both were Unlocked at 500 and 300, the
			// result would be Unlocked at 300.
			if (vehicleDef.m_purchaseStatus > thisVehicleDef.m_purchaseStatus)
			{
				thisVehicleDef.m_costWhenBought = vehicleDef.m_costWhenBought;
			}
			else if (vehicleDef.IsUnlocked() && thisVehicleDef.IsUnlocked())
			{
				thisVehicleDef.m_costWhenBought = Mathf.Min(vehicleDef.m_costWhenBought, thisVehicleDef.m_costWhenBought);
			}
			thisVehicleDef.m_purchaseStatus = (PurchaseStatus)Mathf.Max((int)vehicleDef.m_purchaseStatus, (int)thisVehicleDef.m_purchaseStatus);
		}
		foreach (UpgradeDef upgradeDef in otherSaveGame.m_upgrades)
		{
			UpgradeDef thisUpgradeDef = GetUpgradeDef(upgradeDef.m_upgradeName);
			if (thisUpgradeDef == null)
			{
				Debug.LogWarning("Unknown upgrade!");
				continue;
			}
			thisUpgradeDef.m_purchaseStatus = (PurchaseStatus)Mathf.Max((int)upgradeDef.m_purchaseStatus, (int)thisUpgradeDef.m_purchaseStatus);
			// Count and total cost are taken together from whichever side bought more, so the pair
			// stays consistent instead of mixing maxima from different saves. The used count is
			// merged separately by maximum.
			if (upgradeDef.m_purchasedCount > thisUpgradeDef.m_purchasedCount)
			{
				thisUpgradeDef.m_purchasedCount = upgradeDef.m_purchasedCount;
				thisUpgradeDef.m_totalPurchaseCost = upgradeDef.m_totalPurchaseCost;
			}
			thisUpgradeDef.m_usedCount = Mathf.Max(upgradeDef.m_usedCount, thisUpgradeDef.m_usedCount);
		}
		// Achievements and leaderboards from the other save are merged only when its arrays exist;
		// the loops over this save's arrays assume they are non-null.
		if (otherSaveGame.m_achievements != null)
		{
			foreach (Achievement achievement in otherSaveGame.m_achievements)
			{
				Achievement thisAchievement = GetAchievement(achievement.m_id);
				if (thisAchievement == null)
				{
					Debug.LogWarning("Unknown achievement!");
					continue;
				}
				thisAchievement.m_received = thisAchievement.m_received || achievement.m_received;
			}
		}
		if (otherSaveGame.m_leaderboards != null)
		{
			foreach (Leaderboard leaderboard in otherSaveGame.m_leaderboards)
			{
				Leaderboard thisLeaderboard = GetLeaderboard(leaderboard.m_id);
				if (thisLeaderboard == null)
				{
					Debug.LogWarning("Unknown leaderboard!");
					continue;
				}
				thisLeaderboard.m_score = Mathf.Max(thisLeaderboard.m_score, leaderboard.m_score);
			}
		}
		// Takes the other save's last level, then falls back to the intro level if the merged
		// status is Hidden or Locked. Unknown names also fall back, because GetLevelStatus returns
		// Hidden for them.
		m_lastLevelLoaded = otherSaveGame.m_lastLevelLoaded;
		LevelStatus levelStatus = GetLevelStatus(m_lastLevelLoaded);
		if (levelStatus == LevelStatus.Hidden || levelStatus == LevelStatus.Locked)
		{
			m_lastLevelLoaded = "StadiumLevelIntro";
		}
		m_lastVehicleUsed = otherSaveGame.m_lastVehicleUsed;
		if (!IsVehicleOwned(m_lastVehicleUsed))
		{
			m_lastVehicleUsed = "PickupTruck";
		}
		// Any positive high score on StadiumLevel15 in the merged data unhides the Ambo vehicle.
		// It only moves from Hidden to Locked and is not bought.
		if (0 < GetLevelHighscore("StadiumLevel15"))
		{
			UnhideVehicle("Ambo");
		}
		// For these settings the other save wins outright. The one-time flags below are ORed so
		// that once set they stay set.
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
		m_rateUsTapped = m_rateUsTapped || otherSaveGame.m_rateUsTapped;
		m_feedbackTapped = m_feedbackTapped || otherSaveGame.m_feedbackTapped;
		m_directorTapped = m_directorTapped || otherSaveGame.m_directorTapped;
		m_freeCreditsTapped = m_freeCreditsTapped || otherSaveGame.m_freeCreditsTapped;
		m_madeIAP = m_madeIAP || otherSaveGame.m_madeIAP;
		// -1 on either side wins, which keeps accumulation stopped. Otherwise the larger play time
		// is kept.
		if (m_gameTime == -1f || otherSaveGame.m_gameTime == -1f)
		{
			m_gameTime = -1f;
		}
		else
		{
			m_gameTime = Mathf.Max(m_gameTime, otherSaveGame.m_gameTime);
		}
	}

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
	/// Unknown level names report Hidden, so callers cannot tell a hidden level from a missing one.
	/// </summary>
	public LevelStatus GetLevelStatus(string levelName)
	{
		foreach (LevelDef levelDef in m_levels)
		{
			if (levelName == levelDef.m_levelName)
			{
				return levelDef.m_levelStatus;
			}
		}
		return LevelStatus.Hidden;
	}

	/// <summary>
	/// Completion means any recorded score, including 0; an unknown level reports -1 and so is not
	/// completed.
	/// </summary>
	public bool HasLevelBeenCompleted(string levelName)
	{
		if (-1 == GetLevelHighscore(levelName))
		{
			return false;
		}
		return true;
	}

	public bool HasLevelBeenPlayed(string levelName)
	{
		LevelDef levelDef = GetLevelDef(levelName);
		if (levelDef == null)
		{
			return false;
		}
		return LevelStatus.Played == levelDef.m_levelStatus;
	}

	/// <summary>
	/// Returns true for an empty level array, and false as soon as any level still has the -1
	/// sentinel.
	/// </summary>
	public bool HasEveryLevelBeenCompleted()
	{
		foreach (LevelDef levelDef in m_levels)
		{
			if (levelDef.m_highscore == -1)
			{
				return false;
			}
		}
		return true;
	}

	public int GetLevelHighscore(string levelName)
	{
		foreach (LevelDef levelDef in m_levels)
		{
			if (levelName == levelDef.m_levelName)
			{
				return levelDef.m_highscore;
			}
		}
		return -1;
	}

	public int GetNumberNonHiddenVehicles()
	{
		int count = 0;
		foreach (VehicleDef vehicleDef in m_vehicles)
		{
			if (PurchaseStatus.Hidden != vehicleDef.m_purchaseStatus)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// An unknown vehicle reports not hidden here, while GetVehiclePurchaseStatus reports Hidden
	/// for the same name.
	/// </summary>
	public bool IsVehicleHidden(string vehicleName)
	{
		foreach (VehicleDef vehicleDef in m_vehicles)
		{
			if (vehicleDef.m_vehicleName == vehicleName)
			{
				return vehicleDef.IsHidden();
			}
		}
		return false;
	}

	public bool IsVehicleOwned(string vehicleName)
	{
		foreach (VehicleDef vehicleDef in m_vehicles)
		{
			if (vehicleDef.m_vehicleName == vehicleName)
			{
				return vehicleDef.IsUnlocked();
			}
		}
		return false;
	}

	public bool IsEveryVehicleOwned()
	{
		foreach (VehicleDef vehicleDef in m_vehicles)
		{
			if (!vehicleDef.IsUnlocked())
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Requires exactly Unlocked; Hidden or Locked upgrades make this false.
	/// </summary>
	public bool IsEveryUpgradeUnlocked()
	{
		foreach (UpgradeDef upgradeDef in m_upgrades)
		{
			if (upgradeDef.m_purchaseStatus != PurchaseStatus.Unlocked)
			{
				return false;
			}
		}
		return true;
	}

	public PurchaseStatus GetVehiclePurchaseStatus(string vehicleName)
	{
		foreach (VehicleDef vehicleDef in m_vehicles)
		{
			if (vehicleName == vehicleDef.m_vehicleName)
			{
				return vehicleDef.m_purchaseStatus;
			}
		}
		return PurchaseStatus.Hidden;
	}

	/// <summary>
	/// An unknown upgrade name is logged as an error and reported as false; the Locked, Unlocked
	/// and count lookups below behave the same way.
	/// </summary>
	public bool IsUpgradeHidden(string upgradeName)
	{
		foreach (UpgradeDef upgradeDef in m_upgrades)
		{
			if (upgradeName == upgradeDef.m_upgradeName)
			{
				return upgradeDef.IsHidden();
			}
		}
		Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");
		return false;
	}

	public bool IsUpgradeLocked(string upgradeName)
	{
		foreach (UpgradeDef upgradeDef in m_upgrades)
		{
			if (upgradeName == upgradeDef.m_upgradeName)
			{
				return upgradeDef.IsLocked();
			}
		}
		Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");
		return false;
	}

	public bool IsUpgradeUnlocked(string upgradeName)
	{
		foreach (UpgradeDef upgradeDef in m_upgrades)
		{
			if (upgradeName == upgradeDef.m_upgradeName)
			{
				return upgradeDef.IsUnlocked();
			}
		}
		Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");
		return false;
	}

	public int GetUpgradeCount(string upgradeName)
	{
		foreach (UpgradeDef upgradeDef in m_upgrades)
		{
			if (upgradeName == upgradeDef.m_upgradeName)
			{
				return upgradeDef.GetCount();
			}
		}
		Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");
		return 0;
	}

	/// <summary>
	/// The spendable balance is lifetime credits minus the cost of owned vehicles minus all upgrade
	/// spending. Example: with 1000 earned, an owned vehicle bought for 300 and upgrades totalling
	/// 200, the result is 500. A vehicle that is Locked or Hidden subtracts nothing.
	/// </summary>
	public int GetCredits()
	{
		int credits = m_totalCredits;
		foreach (VehicleDef vehicleDef in m_vehicles)
		{
			if (vehicleDef.IsUnlocked())
			{
				credits -= vehicleDef.m_costWhenBought;
			}
		}
		foreach (UpgradeDef upgradeDef in m_upgrades)
		{
			credits -= upgradeDef.m_totalPurchaseCost;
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
	/// The -1 sentinel passes through unchanged; otherwise whole minutes are rounded down, so 125
	/// seconds gives 2.
	/// </summary>
	public int GetGameTimeMins()
	{
		if (m_gameTime == -1f)
		{
			return -1;
		}
		return Mathf.FloorToInt(m_gameTime / 60f);
	}

	public bool HasVehicleFinishedALevel(string vehicleName)
	{
		foreach (VehicleDef vehicleDef in m_vehicles)
		{
			if (vehicleName == vehicleDef.m_vehicleName)
			{
				return vehicleDef.m_purchaseStatus == PurchaseStatus.FinishedLevel;
			}
		}
		Debug.LogError("Failed to find vehicle " + vehicleName);
		return false;
	}

	/// <summary>
	/// Moves a vehicle from Unlocked to FinishedLevel and returns true only on that first move. An
	/// already finished or unowned vehicle returns false and leaves the dirty flag untouched.
	/// </summary>
	public bool FinishedLevelWithVehicle(string vehicleName)
	{
		foreach (VehicleDef vehicleDef in m_vehicles)
		{
			if (vehicleName == vehicleDef.m_vehicleName)
			{
				if (vehicleDef.m_purchaseStatus == PurchaseStatus.Unlocked)
				{
					vehicleDef.FinishedLevel();
					m_dirty = true;
					return true;
				}
				return false;
			}
		}
		Debug.LogError("Failed to find vehicle " + vehicleName);
		return false;
	}

	/// <summary>
	/// When the level is not found, nothing is stored and the caller is told the score is a new
	/// high score equal to the score itself.
	/// </summary>
	public void PostScore(string levelName, int score, out bool newHighScore, out int highscore)
	{
		newHighScore = false;
		highscore = 0;
		foreach (LevelDef levelDef in m_levels)
		{
			if (levelName == levelDef.m_levelName)
			{
				levelDef.PostScore(score, out newHighScore, out highscore);
				m_dirty = true;
				return;
			}
		}
		newHighScore = true;
		highscore = score;
	}

	/// <summary>
	/// Unlike the vehicle and upgrade methods, this loop and PlayedLevel do not stop at the first
	/// match, so every level sharing the name is updated.
	/// </summary>
	public void UnlockLevel(string levelName)
	{
		foreach (LevelDef levelDef in m_levels)
		{
			if (levelName == levelDef.m_levelName)
			{
				levelDef.UnlockLevel();
				m_dirty = true;
			}
		}
	}

	public void PlayedLevel(string levelName)
	{
		foreach (LevelDef levelDef in m_levels)
		{
			if (levelName == levelDef.m_levelName)
			{
				levelDef.PlayedLevel();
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
		foreach (VehicleDef vehicleDef in m_vehicles)
		{
			if (vehicleName == vehicleDef.m_vehicleName)
			{
				vehicleDef.Buy(cost);
				m_dirty = true;
				return;
			}
		}
		Debug.LogError("Failed to find vehicle " + vehicleName + " in savegame!");
	}

	public void UnhideVehicle(string vehicleName)
	{
		foreach (VehicleDef vehicleDef in m_vehicles)
		{
			if (vehicleName == vehicleDef.m_vehicleName)
			{
				vehicleDef.Unhide();
				m_dirty = true;
				return;
			}
		}
		Debug.LogError("Failed to find vehicle " + vehicleName + " in savegame!");
	}

	/// <summary>
	/// Gives the given amount for free, and only to upgrades that are currently Locked or Hidden;
	/// upgrades already Unlocked are skipped. An unknown name is logged by both status lookups and
	/// then skipped.
	/// </summary>
	public void UnlockUpgrades(string[] upgrades, int amount)
	{
		foreach (string upgradeName in upgrades)
		{
			if (IsUpgradeLocked(upgradeName) || IsUpgradeHidden(upgradeName))
			{
				BuyUpgrade(upgradeName, amount, 0);
			}
		}
	}

	public void BuyUpgrade(string upgradeName, int amount, int cost)
	{
		foreach (UpgradeDef upgradeDef in m_upgrades)
		{
			if (upgradeName == upgradeDef.m_upgradeName)
			{
				upgradeDef.Buy(amount, cost);
				m_dirty = true;
				return;
			}
		}
		Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");
	}

	public void Consume(string upgradeName)
	{
		foreach (UpgradeDef upgradeDef in m_upgrades)
		{
			if (upgradeName == upgradeDef.m_upgradeName)
			{
				upgradeDef.Consume();
				m_dirty = true;
				return;
			}
		}
		Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");
	}

	public void GiveCredits(int credits)
	{
		m_totalCredits += credits;
		m_dirty = true;
	}

	/// <summary>
	/// Re-applies the pending value. When the live and pending values already agree with it,
	/// nothing changes and the save is not marked dirty.
	/// </summary>
	public void StoreLastLevelLoaded()
	{
		StoreLastLevelLoaded(m_toSaveLastLevelLoaded);
	}

	/// <summary>
	/// Updates both copies and marks the save dirty when either copy differs from the new name.
	/// </summary>
	public void StoreLastLevelLoaded(string levelName)
	{
		if (m_lastLevelLoaded != levelName || m_toSaveLastLevelLoaded != levelName)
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
	/// Only an owned vehicle can be stored; any other name is ignored silently.
	/// </summary>
	public void StoreLastVehicleUsed(string vehicleName)
	{
		if (IsVehicleOwned(vehicleName) && (m_lastVehicleUsed != vehicleName || m_toSaveLastVehicleUsed != vehicleName))
		{
			m_lastVehicleUsed = vehicleName;
			m_toSaveLastVehicleUsed = vehicleName;
			m_dirty = true;
		}
	}

	public void StoreLangauge()
	{
		StoreLangauge(m_toSaveLanguage);
	}

	public void StoreLangauge(string language)
	{
		if (m_language != language || m_toSaveLanguage != language)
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
		if (mph != m_mph || mph != m_toSaveMPH)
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
		if (soundOn != m_soundOn || soundOn != m_toSaveSoundOn)
		{
			m_soundOn = soundOn;
			m_toSaveSoundOn = soundOn;
			m_dirty = true;
		}
	}

	/// <summary>
	/// Each of these one-time flags returns true only on the call that first sets it, so callers
	/// can act once. Later calls return false without marking the save dirty.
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
	/// Returns the count after the increment, so the first call on a fresh save returns 1.
	/// </summary>
	public int IncrementAdViews()
	{
		m_adViewCount++;
		m_dirty = true;
		return m_adViewCount;
	}

	public int IncrementInterstitialAdCount()
	{
		m_interstitialAdCount++;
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
	/// Once play time is -1 it stays -1; additions are ignored and the save is not marked dirty.
	/// </summary>
	public void AddGameTime(float time)
	{
		if (m_gameTime != -1f)
		{
			m_gameTime += time;
			m_dirty = true;
		}
	}

	/// <summary>
	/// Locks levels and vehicles but hides upgrades, and resets only some flags; credits drop to 0
	/// along with all purchase costs.
	/// </summary>
	public void DebugLockAll()
	{
		m_totalCredits = 0;
		foreach (LevelDef levelDef in m_levels)
		{
			levelDef.DebugLockLevel();
		}
		foreach (VehicleDef vehicleDef in m_vehicles)
		{
			vehicleDef.DebugLock();
		}
		foreach (UpgradeDef upgradeDef in m_upgrades)
		{
			upgradeDef.DebugHide();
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
	/// Buy(0) sets every vehicle to Unlocked at zero cost, which also moves FinishedLevel vehicles
	/// back to Unlocked. Upgrades are unlocked with zero counts.
	/// </summary>
	public void DebugUnlockAll()
	{
		foreach (LevelDef levelDef in m_levels)
		{
			levelDef.DebugUnlockLevel();
		}
		foreach (VehicleDef vehicleDef in m_vehicles)
		{
			vehicleDef.Buy(0);
		}
		foreach (UpgradeDef upgradeDef in m_upgrades)
		{
			upgradeDef.DebugUnlock();
		}
		m_dirty = true;
	}

	public void DebugUnlockAllLevels()
	{
		foreach (LevelDef levelDef in m_levels)
		{
			levelDef.DebugUnlockLevel();
		}
		m_dirty = true;
	}

	public void DebugGiveHugeScore(string levelName)
	{
		foreach (LevelDef levelDef in m_levels)
		{
			if (levelName == levelDef.m_levelName)
			{
				levelDef.DebugGiveHugeScore();
				m_dirty = true;
				break;
			}
		}
	}

	public void DebugHideLevel(string levelName)
	{
		foreach (LevelDef levelDef in m_levels)
		{
			if (levelName == levelDef.m_levelName)
			{
				levelDef.DebugHide();
				m_dirty = true;
			}
		}
	}

	public void DebugLockUpgrade(string upgradeName)
	{
		UpgradeDef upgradeDef = GetUpgradeDef(upgradeName);
		if (upgradeDef != null)
		{
			upgradeDef.DebugLock();
		}
		else
		{
			Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");
		}
	}

	public void DebugHideVehicle(string vehicleName)
	{
		foreach (VehicleDef vehicleDef in m_vehicles)
		{
			if (vehicleName == vehicleDef.m_vehicleName)
			{
				vehicleDef.DebugHide();
				m_dirty = true;
				return;
			}
		}
		Debug.LogError("Failed to find vehicle " + vehicleName + " in savegame!");
	}

	public void DebugHideAllVehicles()
	{
		foreach (VehicleDef vehicleDef in m_vehicles)
		{
			vehicleDef.DebugHide();
		}
		m_dirty = true;
	}

	/// <summary>
	/// These private lookups return the first match or null; Resolve uses the null result to skip
	/// unknown entries.
	/// </summary>
	private LevelDef GetLevelDef(string levelName)
	{
		foreach (LevelDef levelDef in m_levels)
		{
			if (levelName == levelDef.m_levelName)
			{
				return levelDef;
			}
		}
		return null;
	}

	private VehicleDef GetVehicleDef(string vehicleName)
	{
		foreach (VehicleDef vehicleDef in m_vehicles)
		{
			if (vehicleName == vehicleDef.m_vehicleName)
			{
				return vehicleDef;
			}
		}
		return null;
	}

	private UpgradeDef GetUpgradeDef(string upgradeName)
	{
		foreach (UpgradeDef upgradeDef in m_upgrades)
		{
			if (upgradeName == upgradeDef.m_upgradeName)
			{
				return upgradeDef;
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

	private Achievement GetAchievement(string id)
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
	/// A missing id is logged as a warning and treated as not received.
	/// </summary>
	public bool HaveAchievement(string id)
	{
		Achievement achievement = GetAchievement(id);
		if (achievement == null)
		{
			Debug.LogWarning("Missing achievement in save game " + id);
			return false;
		}
		return achievement.m_received;
	}

	/// <summary>
	/// Marks the save dirty only when the achievement actually changes from not received to
	/// received.
	/// </summary>
	public void GiveAchievement(string id)
	{
		Achievement achievement = GetAchievement(id);
		if (achievement == null)
		{
			Debug.LogWarning("Missing achievement in save game " + id);
		}
		else if (!achievement.m_received)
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
		}
		m_dirty = true;
	}

	public void DebugResetAchievements()
	{
		foreach (Achievement achievement in m_achievements)
		{
			achievement.m_received = false;
		}
		m_dirty = true;
	}

	/// <summary>
	/// Returns the ids of received achievements as strings, in array order.
	/// </summary>
	public ArrayList GetAchievementsReceived()
	{
		ArrayList arrayList = new ArrayList();
		foreach (Achievement achievement in m_achievements)
		{
			if (achievement.m_received)
			{
				arrayList.Add(achievement.m_id);
			}
		}
		return arrayList;
	}

	private Leaderboard GetLeaderboard(string id)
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
	/// Keeps the best score reported and returns it, so a lower score returns the earlier best. An
	/// unknown id is logged and the given score is returned without being stored.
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
		Debug.LogWarning("Missing leaderboard " + id);
		return score;
	}
}
