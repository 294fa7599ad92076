/*
 * Holds one player's persistent progress (levels, vehicles, upgrades, achievements, leaderboard
 * scores, credits and settings flags) and moves it between memory and a binary stream. Save writes
 * three version integers and then each section as a count followed by its entries. After the flags
 * come a device identifier and a checksum string built from CalcHashStringInput. Load reads the
 * same layout from the level count through the last flag and returns null on the first value that
 * fails validation. UpdateFrom copies a SaveGame_1_2_15770 into this layout, and Resolve merges
 * another save of this layout by keeping the more advanced value of each field. Mutating methods
 * set m_dirty, which IsDirty reports and Save clears.
 */
using UnityEngine;
using System.Collections;
using System.IO;

[System.Serializable]
public class SaveGame_1_2_15834
{
	/// <summary>
	/// Version triple written at the head of every save and embedded in the checksum input; with
	/// these values GetVersion yields v1.2.15834.
	/// </summary>
	private int m_releaseVersion = 1;
	private int m_majorVersion = 2;
	private int m_minorVersion = 15834;

	/// <summary>
	/// Member order matters: Resolve merges statuses by taking the larger integer value, so when
	/// two saves are combined a level only moves toward Played.
	/// </summary>
	public enum LevelStatus
	{
		Hidden = 0,
		Locked,
		Unlocked,
		Played
	}

	/// <summary>
	/// Per-level progress. A highscore of -1 means the level has never been completed;
	/// HasLevelBeenCompleted and HasEveryLevelBeenCompleted test for exactly that value, and Load
	/// rejects anything below it.
	/// </summary>
	[System.Serializable]
	public class LevelDef
	{
		public string m_levelName;
		public LevelStatus m_levelStatus = LevelStatus.Locked;
		public int m_highscore = -1;

		public LevelDef()
		{
		}

		/// <summary>
		/// Moves Hidden or Locked to Unlocked but never demotes a level already marked Played.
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
		/// Stores the score only when it beats the previous best, but reports newHighScore only for
		/// a strictly positive score. Example: best -1 and score 0 stores 0, so the level now
		/// counts as completed, with newHighScore false; best 40 and score 55 stores 55 with
		/// newHighScore true; best 55 and score 55 changes nothing. highscore always returns the
		/// stored best after the update.
		/// </summary>
		public void PostScore(int score, out bool newHighScore, out int highscore)
		{
			if (score > m_highscore)
			{
				newHighScore = (0 < score);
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
		/// Unlike DebugLockLevel and DebugHide, this keeps the highscore and leaves Unlocked or
		/// Played levels as they are.
		/// </summary>
		public void DebugUnlockLevel()
		{
			switch (m_levelStatus)
			{
				case LevelStatus.Hidden:
				case LevelStatus.Locked:
					m_levelStatus = LevelStatus.Unlocked;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// A fixed score of 100000 also makes the level count as completed.
		/// </summary>
		public void DebugGiveHugeScore()
		{
			m_levelStatus = LevelStatus.Played;
			m_highscore = 100000;
		}
	}
	/// <summary>
	/// Level entries in save order; lookups by name are linear searches, and Load requires at least
	/// one entry.
	/// </summary>
	public LevelDef[] m_levels;

	/// <summary>
	/// Shared by vehicles and upgrades. Resolve merges these by numeric maximum too, so
	/// FinishedLevel ranks above Unlocked; Load and UpdateFrom reject FinishedLevel for upgrades.
	/// </summary>
	public enum PurchaseStatus
	{
		Hidden = 0,
		Locked,
		Unlocked,
		FinishedLevel
	}

	/// <summary>
	/// Per-vehicle ownership. m_costWhenBought is the price charged at purchase, and GetCredits
	/// subtracts it from the earned total for every vehicle whose IsUnlocked is true.
	/// </summary>
	[System.Serializable]
	public class VehicleDef
	{
		public string m_vehicleName;
		public int m_costWhenBought;
		public PurchaseStatus m_purchaseStatus = PurchaseStatus.Locked;

		public VehicleDef()
		{
		}

		/// <summary>
		/// Only a Hidden vehicle changes, and only to Locked, so unhiding never grants ownership or
		/// undoes a purchase.
		/// </summary>
		public void Unhide()
		{
			if(PurchaseStatus.Hidden == m_purchaseStatus)
			{
				m_purchaseStatus = PurchaseStatus.Locked;
			}
		}

		public void Buy(int cost)
		{
			m_costWhenBought = cost;
			m_purchaseStatus = PurchaseStatus.Unlocked;
		}

		/// <summary>
		/// An unowned vehicle only triggers a logged error; the status is still set to
		/// FinishedLevel, so callers need to check ownership first.
		/// </summary>
		public void FinishedLevel()
		{
			if(PurchaseStatus.Hidden == m_purchaseStatus || PurchaseStatus.Locked == m_purchaseStatus)
			{
				Debug.LogError("VehicleDef.FinishedLevel() called when " + m_purchaseStatus);
			}
			m_purchaseStatus = PurchaseStatus.FinishedLevel;
		}

		/// <summary>
		/// FinishedLevel counts as owned, so after finishing a level a vehicle keeps its ownership
		/// and its cost still counts against credits.
		/// </summary>
		public bool IsUnlocked()
		{
			return ((PurchaseStatus.Unlocked == m_purchaseStatus) || (PurchaseStatus.FinishedLevel == m_purchaseStatus));
		}

		public bool IsHidden()
		{
			return (PurchaseStatus.Hidden == m_purchaseStatus);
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
	public VehicleDef[] m_vehicles;

	/// <summary>
	/// Consumable upgrade stock. The remaining amount is purchased minus used; m_totalPurchaseCost
	/// accumulates every purchase price, and GetCredits subtracts it whatever the status.
	/// </summary>
	[System.Serializable]
	public class UpgradeDef
	{
		public string m_upgradeName;
		public PurchaseStatus m_purchaseStatus = PurchaseStatus.Locked;
		public int m_purchasedCount = 0;
		public int m_totalPurchaseCost = 0;
		public int m_usedCount = 0;

		public UpgradeDef()
		{
		}

		/// <summary>
		/// Each purchase adds to the running count and cost. Example: Buy(3, 150) then Buy(2, 100)
		/// leaves 5 purchased at a total of 250, with status Unlocked.
		/// </summary>
		public void Buy(int amount, int cost)
		{
			m_purchaseStatus = PurchaseStatus.Unlocked;
			m_purchasedCount += amount;
			m_totalPurchaseCost += cost;
		}

		public bool IsHidden()
		{
			return (PurchaseStatus.Hidden == m_purchaseStatus);
		}

		public bool IsLocked()
		{
			return (PurchaseStatus.Locked == m_purchaseStatus);
		}

		public bool IsUnlocked()
		{
			return (PurchaseStatus.Unlocked == m_purchaseStatus);
		}

		/// <summary>
		/// Hidden or Locked upgrades report zero whatever the counters hold. Otherwise the result
		/// is purchased minus used: 5 bought and 2 used gives 3. A negative result is logged and
		/// still returned.
		/// </summary>
		public int GetCount()
		{
			if(PurchaseStatus.Hidden == m_purchaseStatus || PurchaseStatus.Locked == m_purchaseStatus)
			{
				return 0;
			}
			
			int count = m_purchasedCount - m_usedCount;
			if(0 > count)
			{
				Debug.LogError(m_upgradeName + " count less than zero!");
			}
			return count;
		}

		/// <summary>
		/// Both checks only log; m_usedCount is incremented in every case, so consuming with none
		/// left drives GetCount negative.
		/// </summary>
		public void Consume()
		{
			if(PurchaseStatus.Hidden == m_purchaseStatus || PurchaseStatus.Locked == m_purchaseStatus)
			{
				Debug.LogError("Trying to consume upgrade " + m_upgradeName + " when it is " + m_purchaseStatus);
			}
			if(m_purchasedCount == m_usedCount)
			{
				Debug.LogError("Trying to consume upgrade " + m_upgradeName + " when there are none left!");
			}
			m_usedCount++;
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
	public UpgradeDef[] m_upgrades;

	/// <summary>
	/// Save does not write m_progress and Load does not read it, so progress starts at zero for
	/// each loaded save; only m_id and m_received persist.
	/// </summary>
	[System.Serializable]
	public class Achievement
	{
		public string m_id = string.Empty;
		public bool m_received = false;
		public float m_progress = 0.0f;

		public Achievement()
		{
		}

		/// <summary>
		/// Clamps progress at 100 and returns true whenever the total reaches it, which includes
		/// every later call with a non-negative amount. Example: 80 plus 30 clamps to 100 and
		/// returns true; 40 plus 30 gives 70 and returns false.
		/// </summary>
		public bool AddProgress(float amount)
		{
			m_progress += amount;
			if(100.0f <= m_progress)
			{
				m_progress = 100.0f;
				return true;
			}
			return false;
	   }
	}
	public Achievement[] m_achievements;

	/// <summary>
	/// An m_score of -1 means no score recorded; Load rejects anything lower.
	/// </summary>
	[System.Serializable]
	public class Leaderboard
	{
		public string m_id = string.Empty;
		public int m_score = -1;

		public Leaderboard()
		{
		}
	}
	public Leaderboard[] m_leaderboards;

	public int m_totalCredits;
	public string m_lastLevelLoaded = "StadiumLevelIntro";
	public string m_lastVehicleUsed = "PickupTruck";
	public string m_language = "N";
	private bool m_mph = true;
	private bool m_soundOn = true;
	private bool m_switchedAccBrakePos = false;
	private bool m_helpScreenViewed = false;
	private bool m_creditsViewed = false;
	private bool m_achievementsViewed = false;
	private bool m_leaderboardsViewed = false;
	private bool m_OBDELIAWebPageViewed = false;
	private bool m_twitterViewed = false;
	private bool m_FBViewed = false;
	private int m_adViewCount = 0;
	private int m_interstitialAdCount = 0;
	private bool m_rateUsTapped = false;
	private bool m_feedbackTapped = false;
	private bool m_directorTapped = false;
	private bool m_freeCreditsTapped = false;
	private bool m_madeIAP = false;
	private float m_gameTime = 0.0f;
	private bool m_askedFBScoresPerm = false;
	private bool m_allowedFBScores = false;
	/// <summary>
	/// Set by mutating methods that change persisted state and cleared only by Save; IsDirty
	/// exposes it so callers know a write is due.
	/// </summary>
	private bool m_dirty;
	/// <summary>
	/// Each m_toSave field mirrors the last value passed to the matching Store method, and the
	/// parameterless Store overloads re-apply that value.
	/// </summary>
	private bool m_toSaveMPH;
	private bool m_toSaveSoundOn;
	private string m_toSaveLastLevelLoaded = "StadiumLevelIntro";
	private string m_toSaveLastVehicleUsed = "PickupTruck";
	public string m_toSaveLanguage = "N";

	public SaveGame_1_2_15834()
	{
	}

	/// <summary>
	/// Logs the checksum input in pieces of at most 512 characters. Example: a 1100-character
	/// string logs as 512, 512 and then 76 characters, because splitSize shrinks to whatever
	/// remains.
	/// </summary>
	public void DebugDump()
	{
		string saveGameString = CalcHashStringInput();
		int splitSize = 512;
		int length = saveGameString.Length;
		int start = 0;
		while(start < length)
		{
			if(start + splitSize > length)
			{
				splitSize = length - start;
			}
			Debug.Log(saveGameString.Substring(start, splitSize));
			start += splitSize;
		}
	}

	/// <summary>
	/// Builds the text that Save passes to Utils.Md5Sum and that DebugDump prints. It covers the
	/// version, every section, all flags and counters and SystemInfo.deviceUniqueIdentifier, so the
	/// checksum depends on the device as well as the data. Achievement progress is not included.
	/// Changing any line here changes the checksum of otherwise identical saves.
	/// </summary>
	private string CalcHashStringInput()
	{
		string hashString = string.Empty;
		hashString += "v" + m_releaseVersion + "." + m_majorVersion + "." + m_minorVersion + "\n";
		hashString += "Num levels = " + m_levels.Length + "\n";
		foreach(LevelDef def in m_levels)
		{
			hashString += def.m_levelName + " " + def.m_levelStatus + " " + def.m_highscore + "\n";
		}
		hashString += "Num vehicles = " + m_vehicles.Length + "\n";
		foreach(VehicleDef def in m_vehicles)
		{
			hashString += def.m_vehicleName + " " + def.m_purchaseStatus + " " + def.m_costWhenBought + "\n";
		}
		hashString += "Num upgrades = " + m_upgrades.Length + "\n";
		foreach(UpgradeDef def in m_upgrades)
		{
			hashString += def.m_upgradeName + " " + def.m_purchaseStatus + " Purchased: " + def.m_purchasedCount + " Total purchase cost: " + def.m_totalPurchaseCost + " Used: " + def.m_usedCount + "\n";
		}
		hashString += "Num achievements = " + m_achievements.Length + "\n";
		foreach(Achievement ach in m_achievements)
		{
			hashString += ach.m_id + " " + ach.m_received + "\n";
		}
		hashString += "Num leaderboards = " + m_leaderboards.Length + "\n";
		foreach(Leaderboard lb in m_leaderboards)
		{
			hashString += lb.m_id + " " + lb.m_score + "\n";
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
		hashString += "Interstitial Ad Count = " + m_interstitialAdCount + "\n";
		hashString += "Rate Us Tapped = " + m_rateUsTapped + "\n";
		hashString += "Feedback Tapped = " + m_feedbackTapped + "\n";
		hashString += "Director Tapped = " + m_directorTapped + "\n";
		hashString += "Free Credits Tapped = " + m_freeCreditsTapped + "\n";
		hashString += "Made IAP = " + m_madeIAP + "\n";
		hashString += "Game Time = " + m_gameTime + "\n";
		hashString += "Asked FB Scores Perm = " + m_askedFBScoresPerm + "\n";
		hashString += "Allowed FB Scores = " + m_allowedFBScores + "\n";
		hashString += "Device ID = " + SystemInfo.deviceUniqueIdentifier + "\n";
		return hashString;
	}

	/// <summary>
	/// Reads the layout Save writes, starting at the level count. The three version integers must
	/// already have been read from the stream, and the device identifier and checksum after the
	/// last flag are left unread. It logs an error and returns null on the first bad value: a count
	/// of zero or less, an unknown enum value, an empty id, a score below -1, negative credits or
	/// an unowned last vehicle. Exceptions from the reader propagate to the caller.
	/// </summary>
	public static SaveGame_1_2_15834 Load(BinaryReader reader)
	{
		SaveGame_1_2_15834 saveGame = new SaveGame_1_2_15834();

		int numLevels = reader.ReadInt32();
		if(0 >= numLevels)
		{
			Debug.LogError("Invalid number of levels found when loading save game!");
			return null;
		}
		saveGame.m_levels = new LevelDef[numLevels];
		for(int i = 0; i < numLevels; ++i)
		{
			LevelDef levelDef = new LevelDef();
			levelDef.m_levelName = reader.ReadString();
			// The integer is cast before it is checked, so the switch below is what rejects values
			// outside the enum's four members.
			levelDef.m_levelStatus = (LevelStatus)reader.ReadInt32();
			switch(levelDef.m_levelStatus)
			{
				case LevelStatus.Hidden:
				case LevelStatus.Locked:
				case LevelStatus.Unlocked:
				case LevelStatus.Played:
					break;
				default:
					Debug.LogError("Unknown LevelStatus!");
					return null;
			}
			levelDef.m_highscore = reader.ReadInt32();
			if(-1 > levelDef.m_highscore)
			{
				Debug.LogError("Highscore less than -1!");
				return null;
			}
			saveGame.m_levels[i] = levelDef;
		}

		int numVehicles = reader.ReadInt32();
		if(0 >= numVehicles)
		{
			Debug.LogError("Invalid number of vehicles found when loading save game!");
			return null;
		}
		saveGame.m_vehicles = new VehicleDef[numVehicles];
		for(int i = 0; i < numVehicles; ++i)
		{
			VehicleDef vehicleDef = new VehicleDef();
			vehicleDef.m_vehicleName = reader.ReadString();
			vehicleDef.m_purchaseStatus = (PurchaseStatus)reader.ReadInt32();
			switch(vehicleDef.m_purchaseStatus)
			{
				case PurchaseStatus.Hidden:
				case PurchaseStatus.Locked:
				case PurchaseStatus.Unlocked:
				case PurchaseStatus.FinishedLevel:
					break;
				default:
					Debug.LogError("Unknown PurchaseStatus!");
					return null;
			}
			vehicleDef.m_costWhenBought = reader.ReadInt32();
			saveGame.m_vehicles[i] = vehicleDef;
		}

		int numUpgrades = reader.ReadInt32();
		if(0 >= numUpgrades)
		{
			Debug.LogError("Invalid number of upgrades found when loading save game!");
			return null;
		}
		saveGame.m_upgrades = new UpgradeDef[numUpgrades];
		for(int i = 0; i < numUpgrades; ++i)
		{
			UpgradeDef upgradeDef = new UpgradeDef();
			upgradeDef.m_upgradeName = reader.ReadString();
			upgradeDef.m_purchaseStatus = (PurchaseStatus)reader.ReadInt32();
			// Upgrades accept only three statuses; FinishedLevel, which is valid for vehicles,
			// fails here.
			switch(upgradeDef.m_purchaseStatus)
			{
				case PurchaseStatus.Hidden:
				case PurchaseStatus.Locked:
				case PurchaseStatus.Unlocked:
					break;
				default:
					Debug.LogError("Unknown PurchaseStatus!");
					return null;
			}
			upgradeDef.m_purchasedCount = reader.ReadInt32();
			upgradeDef.m_totalPurchaseCost = reader.ReadInt32();
			upgradeDef.m_usedCount = reader.ReadInt32();
			saveGame.m_upgrades[i] = upgradeDef;
		}

		int numAchievements = reader.ReadInt32();
		if(0 >= numAchievements)
		{
			Debug.LogError("Invalid number of achievements found when loading save game!");
			return null;
		}
		saveGame.m_achievements = new Achievement[numAchievements];
		for(int i = 0; i < numAchievements; ++i)
		{
			Achievement ach = new Achievement();
			ach.m_id = reader.ReadString();
			if(string.Empty == ach.m_id)
			{
				Debug.LogError("Empty achievement id!");
				return null;
			}
			ach.m_received = reader.ReadBoolean();
			saveGame.m_achievements[i] = ach;
		}

		int numLeaderboards = reader.ReadInt32();
		if(0 >= numLeaderboards)
		{
			Debug.LogError("Invalid number of leaderboards found when loading save game!");
			return null;
		}
		saveGame.m_leaderboards = new Leaderboard[numLeaderboards];
		for(int i = 0; i < numLeaderboards; ++i)
		{
			Leaderboard lb = new Leaderboard();
			lb.m_id = reader.ReadString();
			if(string.Empty == lb.m_id)
			{
				Debug.LogError("Empty leaderboard id!");
				return null;
			}
			lb.m_score = reader.ReadInt32();
			if(-1 > lb.m_score)
			{
				Debug.LogError("Invalid number of leaderboard score found when loading save game!");
				return null;
			}
			saveGame.m_leaderboards[i] = lb;
		}

		int totalCredits = reader.ReadInt32();
		if(0 > totalCredits)
		{
			Debug.LogError("Credits less than 0!");
			return null;
		}
		saveGame.m_totalCredits = totalCredits;

		saveGame.m_lastLevelLoaded = reader.ReadString();
		saveGame.m_lastVehicleUsed = reader.ReadString();
		// Runs after the vehicle section is filled, since IsVehicleOwned searches m_vehicles. A
		// last vehicle that is missing, hidden or locked fails the load.
		if(!saveGame.IsVehicleOwned(saveGame.m_lastVehicleUsed))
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
		saveGame.m_interstitialAdCount = reader.ReadInt32();
		saveGame.m_rateUsTapped = reader.ReadBoolean();
		saveGame.m_feedbackTapped = reader.ReadBoolean();
		saveGame.m_directorTapped = reader.ReadBoolean();
		saveGame.m_freeCreditsTapped = reader.ReadBoolean();
		saveGame.m_madeIAP = reader.ReadBoolean();
		// A value of -1 is a sentinel that AddGameTime, Resolve and GetGameTimeMins all honour.
		saveGame.m_gameTime = reader.ReadSingle();
		saveGame.m_askedFBScoresPerm = reader.ReadBoolean();
		saveGame.m_allowedFBScores = reader.ReadBoolean();

		return saveGame;
	}

	/// <summary>
	/// Converts a SaveGame_1_2_15770 into this layout field by field, checking credits, statuses
	/// and highscores as Load does. Fields are assigned as they are checked, so a false return can
	/// leave this object partly overwritten. Achievements and leaderboards are copied only when the
	/// old save has them; otherwise they stay null here.
	/// </summary>
	public bool UpdateFrom(SaveGame_1_2_15770 oldSaveGame)
	{
		m_totalCredits = oldSaveGame.m_totalCredits;
		if(0 > m_totalCredits)
		{
			Debug.LogError("Credits less than 0!");
			return false;
		}
		m_lastLevelLoaded = oldSaveGame.m_lastLevelLoaded;
		m_lastVehicleUsed = oldSaveGame.m_lastVehicleUsed;
		m_language = oldSaveGame.m_language;

		int numLevels = oldSaveGame.m_levels.Length;
		m_levels = new LevelDef[numLevels];
		for(int i = 0; i < numLevels; ++i)
		{
			LevelDef levelDef = new LevelDef();
			SaveGame_1_2_15770.LevelDef oldLevelDef = oldSaveGame.m_levels[i];
			levelDef.m_levelName = oldLevelDef.m_levelName;
			// The old status is cast by integer value, so the mapping relies on both enums keeping
			// the same member order.
			levelDef.m_levelStatus = (LevelStatus)oldLevelDef.m_levelStatus;
			switch(levelDef.m_levelStatus)
			{
				case LevelStatus.Hidden:
				case LevelStatus.Locked:
				case LevelStatus.Unlocked:
				case LevelStatus.Played:
					break;
				default:
					Debug.LogError("Unknown LevelStatus!");
					return false;
			}
			levelDef.m_highscore = oldLevelDef.m_highscore;
			if(-1 > levelDef.m_highscore)
			{
				Debug.LogError("Highscore less than -1!");
				return false;
			}
			m_levels[i] = levelDef;
		}

		int numVehicles = oldSaveGame.m_vehicles.Length;
		m_vehicles = new VehicleDef[numVehicles];
		for(int i = 0; i < numVehicles; ++i)
		{
			VehicleDef vehicleDef = new VehicleDef();
			SaveGame_1_2_15770.VehicleDef oldVehicleDef = oldSaveGame.m_vehicles[i];
			string vehicleName = oldVehicleDef.m_vehicleName;
			vehicleDef.m_vehicleName = vehicleName;
			vehicleDef.m_purchaseStatus = (PurchaseStatus)oldVehicleDef.m_purchaseStatus;
			switch(vehicleDef.m_purchaseStatus)
			{
				case PurchaseStatus.Hidden:
				case PurchaseStatus.Locked:
				case PurchaseStatus.Unlocked:
				case PurchaseStatus.FinishedLevel:
					break;
				default:
					Debug.LogError("Unknown PurchaseStatus!");
					return false;
			}
			vehicleDef.m_costWhenBought = oldVehicleDef.m_costWhenBought;
			m_vehicles[i] = vehicleDef;
		}

		int numUpgrades = oldSaveGame.m_upgrades.Length;
		m_upgrades = new UpgradeDef[numUpgrades];
		for(int i = 0; i < numUpgrades; ++i)
		{
			UpgradeDef upgradeDef = new UpgradeDef();
			SaveGame_1_2_15770.UpgradeDef oldUpgradeDef = oldSaveGame.m_upgrades[i];
			upgradeDef.m_upgradeName = oldUpgradeDef.m_upgradeName;
			upgradeDef.m_purchaseStatus = (PurchaseStatus)oldUpgradeDef.m_purchaseStatus;
			switch(upgradeDef.m_purchaseStatus)
			{
				case PurchaseStatus.Hidden:
				case PurchaseStatus.Locked:
				case PurchaseStatus.Unlocked:
					break;
				default:
					Debug.LogError("Unknown PurchaseStatus!");
					return false;
			}
			upgradeDef.m_purchasedCount = oldUpgradeDef.m_purchasedCount;
			upgradeDef.m_totalPurchaseCost = oldUpgradeDef.m_totalPurchaseCost;
			upgradeDef.m_usedCount = oldUpgradeDef.m_usedCount;
			m_upgrades[i] = upgradeDef;
		}

		if(null != oldSaveGame.m_achievements)
		{
			int numAchievements = oldSaveGame.m_achievements.Length;
			m_achievements = new Achievement[numAchievements];
			for(int i = 0; i < numAchievements; ++i)
			{
				Achievement ach = new Achievement();
				SaveGame_1_2_15770.Achievement oldAch = oldSaveGame.m_achievements[i];
				ach.m_id = oldAch.m_id;
				ach.m_received = oldAch.m_received;
				m_achievements[i] = ach;
			}
		}

		if(null != oldSaveGame.m_leaderboards)
		{
			int numLeaderboards = oldSaveGame.m_leaderboards.Length;
			m_leaderboards = new Leaderboard[numLeaderboards];
			for(int i = 0; i < numLeaderboards; ++i)
			{
				Leaderboard lb = new Leaderboard();
				SaveGame_1_2_15770.Leaderboard oldLb = oldSaveGame.m_leaderboards[i];
				lb.m_id = oldLb.m_id;
				lb.m_score = oldLb.m_score;
				m_leaderboards[i] = lb;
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
		// The interstitial counter, the rate-us flag and the two FB score flags start fresh rather
		// than being copied from the old save.
		m_interstitialAdCount = 0;
		m_rateUsTapped = false;
		m_feedbackTapped = oldSaveGame.GetFeedbackTapped();
		m_directorTapped = oldSaveGame.GetDirectorTapped();
		m_freeCreditsTapped = oldSaveGame.GetTappedFreeCredits();
		m_madeIAP = oldSaveGame.GetMadeIAP();
		m_gameTime = oldSaveGame.GetGameTime();
		m_askedFBScoresPerm = false;
		m_allowedFBScores = false;

		return true;
	}

	/// <summary>
	/// Load must read fields in this same order, so a field added here must also be added there at
	/// the matching position and to CalcHashStringInput. Every section array must be non-null,
	/// because each Length is read directly.
	/// </summary>
	public void Save(BinaryWriter writer)
	{
		writer.Write(m_releaseVersion);
		writer.Write(m_majorVersion);
		writer.Write(m_minorVersion);

		writer.Write(m_levels.Length);
		foreach(LevelDef def in m_levels)
		{
			writer.Write(def.m_levelName);
			writer.Write((int)def.m_levelStatus);
			writer.Write(def.m_highscore);
		}

		writer.Write(m_vehicles.Length);
		foreach(VehicleDef def in m_vehicles)
		{
			writer.Write(def.m_vehicleName);
			writer.Write((int)def.m_purchaseStatus);
			writer.Write(def.m_costWhenBought);
		}

		writer.Write(m_upgrades.Length);
		foreach(UpgradeDef def in m_upgrades)
		{
			writer.Write(def.m_upgradeName);
			writer.Write((int)def.m_purchaseStatus);
			writer.Write(def.m_purchasedCount);
			writer.Write(def.m_totalPurchaseCost);
			writer.Write(def.m_usedCount);
		}

		writer.Write(m_achievements.Length);
		foreach(Achievement ach in m_achievements)
		{
			writer.Write(ach.m_id);
			writer.Write(ach.m_received);
		}

		writer.Write(m_leaderboards.Length);
		foreach(Leaderboard lb in m_leaderboards)
		{
			writer.Write(lb.m_id);
			writer.Write(lb.m_score);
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

		// Cleared only after every write has been issued, so a writer that throws leaves the save
		// marked dirty.
		m_dirty = false;
	}

	/// <summary>
	/// Merges another save of this version into this one, keeping the furthest progress. Credits,
	/// statuses, highscores, counts and leaderboard scores take their maximum, and the viewed and
	/// tapped flags take a logical OR. Entries in the other save with no match here are logged and
	/// skipped, so only names already present in this save survive. Language, units, sound and
	/// control layout are taken from the other save outright, and the save is always marked dirty.
	/// </summary>
	public void Resolve(SaveGame_1_2_15834 otherSaveGame)
	{
		m_totalCredits = Mathf.Max(otherSaveGame.m_totalCredits, this.m_totalCredits);
		m_dirty = true;

		// Levels
		foreach(LevelDef def in otherSaveGame.m_levels)
		{
			LevelDef thisDef = GetLevelDef(def.m_levelName);
			if(null == thisDef)
			{
				Debug.LogWarning("Ignoring unknown level " + def.m_levelName);
			}
			else
			{
				// Numeric maximum on the enum: Played from either side beats Unlocked, and so on
				// down to Hidden.
				thisDef.m_levelStatus = (LevelStatus)Mathf.Max((int)def.m_levelStatus, (int)thisDef.m_levelStatus);
				thisDef.m_highscore = Mathf.Max(def.m_highscore, thisDef.m_highscore);
			}
		}

		// Vehicles
		foreach(VehicleDef def in otherSaveGame.m_vehicles)
		{
			VehicleDef thisDef = GetVehicleDef(def.m_vehicleName);
			if(null == thisDef)
			{
				Debug.LogWarning("Ignoring unknown vehicle " + def.m_vehicleName);
			}
			else
			{
				// Cost follows the more advanced status. Example: here Locked with cost 0, there
				// Unlocked with cost 500, so the cost becomes 500. When both sides own the vehicle
				// the cheaper price wins: 300 and 500 give 300. The status maximum is taken
				// afterward because this comparison needs the unmerged status.
				if((int)def.m_purchaseStatus > (int)thisDef.m_purchaseStatus)
				{
					thisDef.m_costWhenBought = def.m_costWhenBought;
				}
				else if(def.IsUnlocked() && thisDef.IsUnlocked())
				{
					thisDef.m_costWhenBought = Mathf.Min(def.m_costWhenBought, thisDef.m_costWhenBought);
				}
				thisDef.m_purchaseStatus = (PurchaseStatus)Mathf.Max((int)def.m_purchaseStatus, (int)thisDef.m_purchaseStatus);
			}
		}

		// Upgrades
		foreach(UpgradeDef def in otherSaveGame.m_upgrades)
		{
			UpgradeDef thisDef = GetUpgradeDef(def.m_upgradeName);
			if(null == thisDef)
			{
				Debug.LogWarning("Unknown upgrade!");
			}
			else
			{
				thisDef.m_purchaseStatus = (PurchaseStatus)Mathf.Max((int)def.m_purchaseStatus, (int)thisDef.m_purchaseStatus);

				// Purchased count and total cost move together from whichever side bought more, so
				// the cost stays paired with its count, while the used count is merged on its own.
				// Example: here 5 bought for 250 with 2 used, there 7 bought for 350 with 1 used,
				// gives 7, 350 and 2.
				if(def.m_purchasedCount > thisDef.m_purchasedCount)
				{
					thisDef.m_purchasedCount = def.m_purchasedCount;
					thisDef.m_totalPurchaseCost = def.m_totalPurchaseCost;
				}

				thisDef.m_usedCount = Mathf.Max(def.m_usedCount, thisDef.m_usedCount);
			}
		}

		// Achievements
		if(null != otherSaveGame.m_achievements)
		{
			foreach(Achievement oldAch in otherSaveGame.m_achievements)
			{
				Achievement thisAch = GetAchievement(oldAch.m_id);
				if(null == thisAch)
				{
					Debug.LogWarning("Unknown achievement!");
				}
				else
				{
					thisAch.m_received = thisAch.m_received || oldAch.m_received;
				}
			}
		}

		// Leaderboards
		if(null != otherSaveGame.m_leaderboards)
		{
			foreach(Leaderboard oldLB in otherSaveGame.m_leaderboards)
			{
				Leaderboard thisLB = GetLeaderboard(oldLB.m_id);
				if(null == thisLB)
				{
					Debug.LogWarning("Unknown leaderboard!");
				}
				else
				{
					thisLB.m_score = Mathf.Max(thisLB.m_score, oldLB.m_score);
				}
			}
		}

		// The other save's last level is kept only if it is Unlocked or Played here after the
		// merge; otherwise it falls back to the intro level. An unknown name counts as Hidden
		// through GetLevelStatus.
		m_lastLevelLoaded = otherSaveGame.m_lastLevelLoaded;
		LevelStatus status = GetLevelStatus(m_lastLevelLoaded);
		if(LevelStatus.Hidden == status || LevelStatus.Locked == status)
		{
			m_lastLevelLoaded = "StadiumLevelIntro";
		}

		// The same fallback applies to the vehicle, which must be owned in the merged data.
		m_lastVehicleUsed = otherSaveGame.m_lastVehicleUsed;
		if(!IsVehicleOwned(m_lastVehicleUsed))
		{
			m_lastVehicleUsed = "PickupTruck";
		}

		// Unhide Ambo if we have a high score from Level 15
		if(0 < GetLevelHighscore("StadiumLevel15"))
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
		// A -1 on either side wins, so a stopped timer stays stopped; otherwise the larger play
		// time is kept.
		if(-1.0f == m_gameTime || -1.0f == otherSaveGame.m_gameTime)
		{
			m_gameTime = -1.0f;
		}
		else
		{
			m_gameTime = Mathf.Max(m_gameTime, otherSaveGame.m_gameTime);
		}
		m_askedFBScoresPerm = m_askedFBScoresPerm || otherSaveGame.m_askedFBScoresPerm;
		m_allowedFBScores = m_allowedFBScores || otherSaveGame.m_allowedFBScores;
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
	/// An unknown level reports Hidden rather than failing.
	/// </summary>
	public LevelStatus GetLevelStatus(string levelName)
	{
		foreach(LevelDef def in m_levels)
		{
			if(levelName == def.m_levelName)
			{
				return def.m_levelStatus;
			}
		}
		return LevelStatus.Hidden;
	}

	/// <summary>
	/// True once any score, including 0, has been posted; an unknown level reports -1 and so counts
	/// as not completed.
	/// </summary>
	public bool HasLevelBeenCompleted(string levelName)
	{
		return (-1 != GetLevelHighscore(levelName));
	}

	public bool HasLevelBeenPlayed(string levelName)
	{
		LevelDef def = GetLevelDef(levelName);
		if(null == def)
		{
			return false;
		}

		return (LevelStatus.Played == def.m_levelStatus);
	}

	/// <summary>
	/// An empty level array yields true.
	/// </summary>
	public bool HasEveryLevelBeenCompleted()
	{
		foreach(LevelDef def in m_levels)
		{
			if(-1 == def.m_highscore)
			{
				return false;
			}
		}
		return true;
	}

	public int GetLevelHighscore(string levelName)
	{
		foreach(LevelDef def in m_levels)
		{
			if(levelName == def.m_levelName)
			{
				return def.m_highscore;
			}
		}
		return -1;
	}

	public int GetNumberNonHiddenVehicles()
	{
		int count = 0;
		foreach(VehicleDef def in m_vehicles)
		{
			if(PurchaseStatus.Hidden != def.m_purchaseStatus)
			{
				count++;
			}
		}
		return count;
	}

	public bool IsVehicleHidden(string vehicleName)
	{
		foreach(VehicleDef def in m_vehicles)
		{
			if(vehicleName == def.m_vehicleName)
			{
				return def.IsHidden();
			}
		}
		return false;
	}

	/// <summary>
	/// Owned means Unlocked or FinishedLevel; an unknown name is not owned.
	/// </summary>
	public bool IsVehicleOwned(string vehicleName)
	{
		foreach(VehicleDef def in m_vehicles)
		{
			if(vehicleName == def.m_vehicleName)
			{
				return def.IsUnlocked();
			}
		}
		return false;
	}

	public bool IsEveryVehicleOwned()
	{
		foreach(VehicleDef def in m_vehicles)
		{
			if(!def.IsUnlocked())
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Every upgrade must be exactly Unlocked; an empty array yields true.
	/// </summary>
	public bool IsEveryUpgradeUnlocked()
	{
		foreach(UpgradeDef def in m_upgrades)
		{
			if(PurchaseStatus.Unlocked != def.m_purchaseStatus)
			{
				return false;
			}
		}
		return true;
	}

	public PurchaseStatus GetVehiclePurchaseStatus(string vehicleName)
	{
		foreach(VehicleDef def in m_vehicles)
		{
			if(vehicleName == def.m_vehicleName)
			{
				return def.m_purchaseStatus;
			}
		}
		return PurchaseStatus.Hidden;
	}

	/// <summary>
	/// This and the next two status queries log an error and return false for an unknown upgrade,
	/// so an unknown name answers false to all three.
	/// </summary>
	public bool IsUpgradeHidden(string upgradeName)
	{
		foreach(UpgradeDef def in m_upgrades)
		{
			if(upgradeName == def.m_upgradeName)
			{
				return def.IsHidden();
			}
		}
		Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");
		return false;
	}

	public bool IsUpgradeLocked(string upgradeName)
	{
		foreach(UpgradeDef def in m_upgrades)
		{
			if(upgradeName == def.m_upgradeName)
			{
				return def.IsLocked();
			}
		}
		Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");
		return false;
	}

	public bool IsUpgradeUnlocked(string upgradeName)
	{
		foreach(UpgradeDef def in m_upgrades)
		{
			if(upgradeName == def.m_upgradeName)
			{
				return def.IsUnlocked();
			}
		}
		Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");
		return false;
	}

	public int GetUpgradeCount(string upgradeName)
	{
		foreach(UpgradeDef def in m_upgrades)
		{
			if(upgradeName == def.m_upgradeName)
			{
				return def.GetCount();
			}
		}
		Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");
		return 0;
	}

	/// <summary>
	/// Spendable credits are derived, not stored: the earned total, minus the purchase price of
	/// each owned vehicle, minus every upgrade's total purchase cost. Example: 1000 earned, one
	/// owned vehicle bought for 300 and upgrades costing 150 in all gives 550. Only m_totalCredits
	/// is persisted, so spending is recorded through the vehicle and upgrade costs.
	/// </summary>
	public int GetCredits()
	{
		int credits = m_totalCredits;
		foreach(VehicleDef def in m_vehicles)
		{
			if(def.IsUnlocked())
			{
				credits -= def.m_costWhenBought;
			}
		}
		foreach(UpgradeDef def in m_upgrades)
		{
			credits -= def.m_totalPurchaseCost;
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
	/// Whole minutes rounded down, so 125 seconds gives 2; the -1 sentinel passes through
	/// unchanged.
	/// </summary>
	public int GetGameTimeMins()
	{
		if(-1.0f == m_gameTime)
		{
			return -1;
		}

		return Mathf.FloorToInt(m_gameTime / 60.0f);
	}

	/// <summary>
	/// An unknown vehicle is logged as an error and reports false.
	/// </summary>
	public bool HasVehicleFinishedALevel(string vehicleName)
	{
		foreach(VehicleDef def in m_vehicles)
		{
			if(vehicleName == def.m_vehicleName)
			{
				return (PurchaseStatus.FinishedLevel == def.m_purchaseStatus);
			}
		}

		Debug.LogError("Failed to find vehicle " + vehicleName);
		return false;
	}

	/// <summary>
	/// Returns true only for the first transition from Unlocked; a vehicle already at FinishedLevel
	/// or not owned returns false and is left unchanged.
	/// </summary>
	public bool FinishedLevelWithVehicle(string vehicleName)
	{
		foreach(VehicleDef def in m_vehicles)
		{
			if(vehicleName == def.m_vehicleName)
			{
				// Only unlocked vehicles that don't have a FinishedLevel purchase status
				if(def.m_purchaseStatus == PurchaseStatus.Unlocked)
				{
					def.FinishedLevel();	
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
	/// The outputs default to false and 0 before the search. When the level is not in the save
	/// nothing is stored, yet the caller is told the score is a new high score equal to itself.
	/// </summary>
	public void PostScore(string levelName, int score, out bool newHighScore, out int highscore)
	{
		newHighScore = false;
		highscore = 0;
		foreach(LevelDef def in m_levels)
		{
			if(levelName == def.m_levelName)
			{
				def.PostScore(score, out newHighScore, out highscore);
				m_dirty = true;
				return;
			}
		}

		newHighScore = true;
		highscore = score;
		return;
	}

	/// <summary>
	/// There is no early return, so every entry with a matching name is updated; an unknown name is
	/// silently ignored.
	/// </summary>
	public void UnlockLevel(string levelName)
	{
		foreach(LevelDef def in m_levels)
		{
			if(levelName == def.m_levelName)
			{
				def.UnlockLevel();
				m_dirty = true;
			}
		}
	}

	/// <summary>
	/// Like UnlockLevel, this updates every matching entry and ignores unknown names.
	/// </summary>
	public void PlayedLevel(string levelName)
	{
		foreach(LevelDef def in m_levels)
		{
			if(levelName == def.m_levelName)
			{
				def.PlayedLevel();
				m_dirty = true;
			}
		}
	}
	
	public void UnhideVehicles(string[] vehicleNames)
	{
		foreach(string vehicleName in vehicleNames)
		{
			UnhideVehicle(vehicleName);
		}
	}

	public void UnlockVehicle(string vehicleName, int cost)
	{
		foreach(VehicleDef def in m_vehicles)
		{
			if(vehicleName == def.m_vehicleName)
			{
				def.Buy(cost);
				m_dirty = true;
				return;
			}
		}

		Debug.LogError("Failed to find vehicle " + vehicleName + " in savegame!");
		return;
	}

	public void UnhideVehicle(string vehicleName)
	{
		foreach(VehicleDef def in m_vehicles)
		{
			if(vehicleName == def.m_vehicleName)
			{
				def.Unhide();
				m_dirty = true;
				return;
			}
		}

		Debug.LogError("Failed to find vehicle " + vehicleName + " in savegame!");
		return;
	}

	/// <summary>
	/// Grants amount units at zero cost to each listed upgrade that is still Locked or Hidden;
	/// upgrades already unlocked are left alone. An unknown name is logged by both status queries
	/// and then skipped.
	/// </summary>
	public void UnlockUpgrades(string[] upgrades, int amount)
	{
		foreach(string upgradeName in upgrades)
		{
			if(IsUpgradeLocked(upgradeName) || IsUpgradeHidden(upgradeName))
			{
				BuyUpgrade(upgradeName, amount, 0);
			}
		}
	}

	public void BuyUpgrade(string upgradeName, int amount, int cost)
	{
		foreach(UpgradeDef def in m_upgrades)
		{
			if(upgradeName == def.m_upgradeName)
			{
				def.Buy(amount, cost);
				m_dirty = true;
				return;
			}
		}

		Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");
		return;
	}

	public void Consume(string upgradeName)
	{
		foreach(UpgradeDef def in m_upgrades)
		{
			if(upgradeName == def.m_upgradeName)
			{
				def.Consume();
				m_dirty = true;
				return;
			}
		}

		Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");
		return;
	}
	
	/// <summary>
	/// Adds to the earned total, from which GetCredits subtracts spending.
	/// </summary>
	public void GiveCredits(int credits)
	{
		m_totalCredits += credits;
		m_dirty = true;
	}

	public void StoreLastLevelLoaded()
	{
		this.StoreLastLevelLoaded(m_toSaveLastLevelLoaded);
	}

	/// <summary>
	/// The name is compared with both the live and the pending copy, and the save is marked dirty
	/// only when either one differs; both are then set to the new name.
	/// </summary>
	public void StoreLastLevelLoaded(string levelName)
	{
		if(m_lastLevelLoaded != levelName || m_toSaveLastLevelLoaded != levelName)
		{
			m_lastLevelLoaded = levelName;
			m_toSaveLastLevelLoaded = levelName;
			m_dirty = true;
		}
	}

	public void StoreLastVehicleUsed()
	{
		this.StoreLastVehicleUsed(m_toSaveLastVehicleUsed);
	}

	/// <summary>
	/// Ignored unless the vehicle is owned, which keeps m_lastVehicleUsed valid for the ownership
	/// check Load makes.
	/// </summary>
	public void StoreLastVehicleUsed(string vehicleName)
	{
		if(IsVehicleOwned(vehicleName))
		{
			if(m_lastVehicleUsed != vehicleName || m_toSaveLastVehicleUsed != vehicleName)
			{
				m_lastVehicleUsed = vehicleName;
				m_toSaveLastVehicleUsed = vehicleName;
				m_dirty = true;
			}
		}
	}

	public void StoreLangauge()
	{
		this.StoreLangauge(m_toSaveLanguage);
	}

	public void StoreLangauge(string language)
	{
		if(m_language != language || m_toSaveLanguage != language)
		{				
			m_language = language;
			m_toSaveLanguage = language;
			m_dirty = true;
		}
	}

	public void StoreMPH()
	{
		this.StoreMPH(m_toSaveMPH);
	}

	/// <summary>
	/// Uses the same live-and-pending comparison as StoreLastLevelLoaded. m_toSaveMPH starts false,
	/// so the first StoreMPH(true) marks the save dirty even when m_mph is already true.
	/// </summary>
	public void StoreMPH(bool mph)
	{
		if(mph != m_mph || mph != m_toSaveMPH)
		{
			m_mph = mph;
			m_toSaveMPH = mph;
			m_dirty = true;
		}
	}

	public void StoreSoundOn()
	{
		this.StoreSoundOn(m_toSaveSoundOn);
	}

	public void StoreSoundOn(bool soundOn)
	{
		if(soundOn != m_soundOn || soundOn != m_toSaveSoundOn)
		{
			m_soundOn = soundOn;
			m_toSaveSoundOn = soundOn;
			m_dirty = true;
		}
	}

	/// <summary>
	/// Each Set method for a one-time flag returns true only on the call that first sets the flag,
	/// and only that call marks the save dirty.
	/// </summary>
	public bool SetHelpScreenViewed()
	{
		if(!m_helpScreenViewed)
		{
			m_helpScreenViewed = true;
			m_dirty = true;
			return true;
		}
		return false;
	}

	public bool SetCreditsViewed()
	{
		if(!m_creditsViewed)
		{
			m_creditsViewed = true;
			m_dirty = true;
			return true;
		}
		return false;
	}

	public bool SetAchievementsViewed()
	{
		if(!m_achievementsViewed)
		{
			m_achievementsViewed = true;
			m_dirty = true;
			return true;
		}
		return false;
	}

	public bool SetLeaderboardsViewed()
	{
		if(!m_leaderboardsViewed)
		{
			m_leaderboardsViewed = true;
			m_dirty = true;
			return true;
		}
		return false;
	}

	public bool SetOBDELIAWebPageViewed()
	{
		if(!m_OBDELIAWebPageViewed)
		{
			m_OBDELIAWebPageViewed = true;
			m_dirty = true;
			return true;
		}
		return false;
	}

	public bool SetTwitterViewed()
	{
		if(!m_twitterViewed)
		{
			m_twitterViewed = true;
			m_dirty = true;
			return true;
		}
		return false;
	}
	
	public bool SetFBViewed()
	{
		if(!m_FBViewed)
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
	/// Returns the new count, so the third call on a fresh save returns 3.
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
		if(!m_rateUsTapped)
		{
			m_rateUsTapped = true;
			m_dirty = true;
			return true;
		}
		return false;
	}

	public bool SetFeedbackTapped()
	{
		if(!m_feedbackTapped)
		{
			m_feedbackTapped = true;
			m_dirty = true;
			return true;
		}
		return false;
	}

	public bool SetDirectorTapped()
	{
		if(!m_directorTapped)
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
		if(!m_freeCreditsTapped)
		{
			m_freeCreditsTapped = true;
			m_dirty = true;
			return true;
		}
		return false;
	}

	public bool SetMadeIAP()
	{
		if(!m_madeIAP)
		{
			m_madeIAP = true;
			m_dirty = true;
			return true;
		}
		return false;
	}

	public bool SetAskedFBScoresPerm()
	{
		if(!m_askedFBScoresPerm)
		{
			m_askedFBScoresPerm = true;
			m_dirty = true;
			return true;
		}
		return false;
	}

	public bool SetAllowedFBScores()
	{
		if(!m_allowedFBScores)
		{
			m_allowedFBScores = true;
			m_dirty = true;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Play time accumulates only while it is not the -1 sentinel; once it is -1, this method never
	/// changes it.
	/// </summary>
	public void AddGameTime(float time)
	{
		if(-1.0f != m_gameTime)
		{
			m_gameTime += time;
			m_dirty = true;
		}
	}

	/// <summary>
	/// Resets progress for testing. Credits go to zero, levels to Locked with no score, and
	/// vehicles to Locked with cost 0. Upgrades become Hidden and emptied, and six social and
	/// purchase flags are cleared. The other flags and the achievements are left as they are.
	/// </summary>
	public void DebugLockAll()
	{
		m_totalCredits = 0;

		foreach(LevelDef def in m_levels)
		{
			def.DebugLockLevel();
		}

		foreach(VehicleDef def in m_vehicles)
		{
			def.DebugLock();
		}

		foreach(UpgradeDef def in m_upgrades)
		{
			def.DebugHide();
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
	/// Unlocks levels and upgrades and buys every vehicle at cost 0, so vehicles take nothing from
	/// GetCredits; upgrade counters are reset to zero.
	/// </summary>
	public void DebugUnlockAll()
	{
		foreach(LevelDef def in m_levels)
		{
			def.DebugUnlockLevel();
		}

		foreach(VehicleDef def in m_vehicles)
		{
			def.Buy(0);
		}

		foreach(UpgradeDef def in m_upgrades)
		{
			def.DebugUnlock();
		}

		m_dirty = true;
	}

	public void DebugUnlockAllLevels()
	{
		foreach(LevelDef def in m_levels)
		{
			def.DebugUnlockLevel();
		}

		m_dirty = true;
	}

	public void DebugGiveHugeScore(string levelName)
	{
		foreach(LevelDef def in m_levels)
		{
			if(levelName == def.m_levelName)
			{
				def.DebugGiveHugeScore();
				m_dirty = true;
				return;
			}
		}
	}

	public void DebugHideLevel(string levelName)
	{
		foreach(LevelDef def in m_levels)
		{
			if(levelName == def.m_levelName)
			{
				def.DebugHide();
				m_dirty = true;
			}
		}
	}

	public void DebugLockUpgrade(string upgradeName)
	{
		UpgradeDef def = GetUpgradeDef(upgradeName);
		if(null != def)
		{
			def.DebugLock();
			return;
		}

		Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");
	}

	public void DebugHideVehicle(string vehicleName)
	{
		foreach(VehicleDef def in m_vehicles)
		{
			if(vehicleName == def.m_vehicleName)
			{
				def.DebugHide();
				m_dirty = true;
				return;
			}
		}

		Debug.LogError("Failed to find vehicle " + vehicleName + " in savegame!");
		return;
	}

	public void DebugHideAllVehicles()
	{
		foreach(VehicleDef def in m_vehicles)
		{
			def.DebugHide();
		}

		m_dirty = true;
	}

	/// <summary>
	/// Returns the first match or null; Resolve and HasLevelBeenPlayed rely on the null to detect
	/// unknown names.
	/// </summary>
	private LevelDef GetLevelDef(string levelName)
	{
		foreach(LevelDef def in m_levels)
		{
			if(levelName == def.m_levelName)
			{
				return def;
			}
		}
		return null;
	}

	private VehicleDef GetVehicleDef(string vehicleName)
	{
		foreach(VehicleDef def in m_vehicles)
		{
			if(vehicleName == def.m_vehicleName)
			{
				return def;
			}
		}
		return null;
	}

	private UpgradeDef GetUpgradeDef(string upgradeName)
	{
		foreach(UpgradeDef def in m_upgrades)
		{
			if(upgradeName == def.m_upgradeName)
			{
				return def;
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
	
	/// <summary>
	/// String == compares by value; the first match is returned, or null when the id is absent.
	/// </summary>
	private Achievement GetAchievement(string id)
	{
		foreach(Achievement ach in m_achievements)
		{
			if(ach.m_id == id)
			{
				return ach;
			}
		}
		return null;
	}

	public bool HaveAchievement(string id)
	{
		Achievement ach = GetAchievement(id);
		if(null == ach)
		{
			Debug.LogWarning("Missing achievement in save game " + id);
			return false;
		}
		return ach.m_received;
	}

	/// <summary>
	/// Progress lives only in memory and does not mark the save dirty. The returned flag tells the
	/// caller the target was reached, and marking the achievement received is left to
	/// GiveAchievement.
	/// </summary>
	public bool AddProgress(string id, float amount)
	{
		Achievement ach = GetAchievement(id);
		if(null == ach)
		{
			Debug.LogWarning("Missing achievement in save game " + id);
			return false;
		}
		return ach.AddProgress(amount);
	}

	/// <summary>
	/// Marks the save dirty only on the first grant; a missing id is logged as a warning.
	/// </summary>
	public void GiveAchievement(string id)
	{
		Achievement ach = GetAchievement(id);
		if(null == ach)
		{
			Debug.LogWarning("Missing achievement in save game " + id);
			return;
		}
		if(!ach.m_received)
		{
			ach.m_received = true;
			m_dirty = true;
		}
	}

	public void GiveAchievements(string[] ids)
	{
		foreach(string id in ids)
		{
			GiveAchievement(id);
		}
	}

	public void DebugAllAchievements()
	{
		foreach(Achievement ach in m_achievements)
		{
			ach.m_received = true;
		}
		m_dirty = true;
	}

	public void DebugResetAchievements()
	{
		foreach(Achievement ach in m_achievements)
		{
			ach.m_received = false;
		}
		m_dirty = true;
	}
	
	/// <summary>
	/// Returns the received ids, in save order, as an untyped ArrayList of strings.
	/// </summary>
	public ArrayList GetAchievementsReceived()
	{
		ArrayList received = new ArrayList();
		foreach(Achievement ach in m_achievements)
		{
			if(ach.m_received)
			{
				received.Add(ach.m_id);
			}
		}
		return received;
	}

	private Leaderboard GetLeaderboard(string id)
	{
		foreach(Leaderboard lb in m_leaderboards)
		{
			if(lb.m_id == id)
			{
				return lb;
			}
		}
		return null;
	}

	/// <summary>
	/// Keeps the best score and returns it: stored 40 and reported 30 returns 40. An unknown id
	/// returns the reported score unchanged.
	/// </summary>
	public int ReportScore(string id, int score)
	{
		foreach(Leaderboard lb in m_leaderboards)
		{
			if(id == lb.m_id)
			{
				if(lb.m_score < score)
				{
					lb.m_score = score;
				}
				return lb.m_score;
			}
		}
		Debug.LogWarning("Missing leaderboard " + id);
		return score;
	}
}
