/*
 * Holds one player's progress and settings for save data version 1.1.15589. It stores per-level
 * status and best score, per-vehicle and per-upgrade purchase state, lifetime credits, last
 * selections, option and one-time prompt flags, and accumulated play time. Load rebuilds an
 * instance from a BinaryReader, UpdateFrom builds one from a SaveGame_1_1_15474, and Resolve
 * merges another instance of this version into this one, mostly keeping whichever side shows more
 * progress. Callers change state through the setter methods, and most of them set m_dirty when
 * something actually changes. Save writes the state in the same field order Load reads, then
 * appends the device identifier and a check value, and clears m_dirty. Lookups are linear scans by
 * name or id, and an unknown name gets a default value, a log message, or no action, never an
 * exception.
 */
using System;
using UnityEngine;
using System.IO;
using System.Collections;
using System.Security.Cryptography;

/// <summary>
/// The version triple Save writes first is 1.1.15589, matching the class name, and UpdateFrom takes
/// the 1.1.15474 class by type.
/// </summary>
[System.Serializable]
public class SaveGame_1_1_15589
{
	// ---------------------------------------------------------------------------------------------------------
	public enum PurchaseStatus
	{
		/// <summary>
		/// The integer order Hidden &lt; Locked &lt; Unlocked &lt; FinishedLevel matters. Save
		/// writes these values as ints, and Resolve merges statuses with Mathf.Max, so reordering
		/// or inserting a value changes both the meaning of stored files and the result of merges.
		/// </summary>
		Hidden,
		Locked,
		Unlocked,
		FinishedLevel
	}

	// ---------------------------------------------------------------------------------------------------------
	public enum LevelStatus
	{
		/// <summary>
		/// The same rule as PurchaseStatus applies here. Hidden &lt; Locked &lt; Unlocked &lt;
		/// Played is stored as ints and compared with Mathf.Max in Resolve, so the order must not
		/// change.
		/// </summary>
		Hidden,
		Locked,
		Unlocked,
		Played
	}

	// ---------------------------------------------------------------------------------------------------------
	[System.Serializable]
	public class LevelDef
	{
		/// <summary>
		/// The name is the lookup key for every by-name method. Most lookups stop at the first
		/// match, while UnlockLevel, PlayedLevel and DebugHideLevel change every entry that has
		/// this name.
		/// </summary>
		public string m_levelName;
		public LevelStatus m_levelStatus = LevelStatus.Locked;
		/// <summary>
		/// -1 marks a level with no recorded score. HasLevelBeenCompleted and
		/// HasEveryLevelBeenCompleted test for exactly -1, and Load and UpdateFrom reject any value
		/// below it.
		/// </summary>
		public int m_highscore = -1;

		// -----------------------------------------------------------------------------------------------------
		public void UnlockLevel()
		{
			// This never downgrades a level: a Played level stays Played, and Hidden or Locked
			// becomes Unlocked.
			if(m_levelStatus != LevelStatus.Played)
				m_levelStatus = LevelStatus.Unlocked;
		}

		// -----------------------------------------------------------------------------------------------------
		public void PlayedLevel()
		{
			m_levelStatus = LevelStatus.Played;
		}

		// -----------------------------------------------------------------------------------------------------
		public void PostScore(int score, out bool newHighScore, out int highscore)
		{
			// The test is strictly greater, so an equal score neither replaces the record nor
			// counts as new. A first score of 0 against the initial -1 is stored, which makes the
			// level count as completed, yet newHighScore stays false because it also needs a
			// positive score.
			if(score > m_highscore)
			{
				newHighScore = score > 0;
				m_highscore = score;
			}
			else
				newHighScore = false;

			// The value returned is always the stored best, which is the new score when that score
			// was higher.
			highscore = m_highscore;
		}

		// -----------------------------------------------------------------------------------------------------
		public void DebugHide()
		{
			// Clearing the score as well makes HasLevelBeenCompleted report false for this level
			// again.
			m_levelStatus = LevelStatus.Hidden;
			m_highscore = -1;
		}

		// -----------------------------------------------------------------------------------------------------
		public void DebugLockLevel()
		{
			m_levelStatus = LevelStatus.Locked;
			m_highscore = -1;
		}

		// -----------------------------------------------------------------------------------------------------
		public void DebugUnlockLevel()
		{
			// Only Hidden and Locked move to Unlocked. Unlocked and Played are left as they are,
			// so a played level keeps its Played status.
			switch(m_levelStatus)
			{
			case LevelStatus.Hidden:
				// intentional fall through
			case LevelStatus.Locked:
				m_levelStatus = LevelStatus.Unlocked;
				break;
			}
		}

		// -----------------------------------------------------------------------------------------------------
		public void DebugGiveHugeScore()
		{
			// This marks the level Played with a score of 100000, which also makes it count as
			// completed.
			m_levelStatus = LevelStatus.Played;
			m_highscore = 100000;
		}
	}

	// ---------------------------------------------------------------------------------------------------------
	[System.Serializable]
	public class VehicleDef
	{
		public string m_vehicleName;
		/// <summary>
		/// GetCredits subtracts this cost from the balance only while the vehicle is Unlocked or
		/// FinishedLevel. Resolve may replace it with the other save's cost.
		/// </summary>
		public int m_costWhenBought;
		public PurchaseStatus m_purchaseStatus = PurchaseStatus.Locked;

		// -----------------------------------------------------------------------------------------------------
		public void Unhide()
		{
			// Only Hidden moves to Locked. A vehicle that is already visible keeps its status, so
			// calling this cannot undo a purchase.
			if(m_purchaseStatus == PurchaseStatus.Hidden)
				m_purchaseStatus = PurchaseStatus.Locked;
		}

		// -----------------------------------------------------------------------------------------------------
		public void Buy(int cost)
		{
			// Buy overwrites any earlier cost and sets Unlocked even when the vehicle was
			// FinishedLevel. It neither checks nor spends credits, because GetCredits derives the
			// balance from these recorded costs.
			m_costWhenBought = cost;
			m_purchaseStatus = PurchaseStatus.Unlocked;
		}

		// -----------------------------------------------------------------------------------------------------
		public void FinishedLevel()
		{
			// A Hidden or Locked status is only logged as an error; the status is still set to
			// FinishedLevel below.
			if(m_purchaseStatus == PurchaseStatus.Hidden ||
				m_purchaseStatus == PurchaseStatus.Locked)
				Debug.LogError("VehicleDef.FinishedLevel() called when " + m_purchaseStatus);

			m_purchaseStatus = PurchaseStatus.FinishedLevel;
		}

		// -----------------------------------------------------------------------------------------------------
		public bool IsUnlocked()
		{
			// Owned means Unlocked or FinishedLevel. Both count as bought for GetCredits,
			// IsVehicleOwned, and Resolve's cost rule.
			return (m_purchaseStatus == PurchaseStatus.Unlocked || PurchaseStatus.FinishedLevel == m_purchaseStatus);
		}

		// -----------------------------------------------------------------------------------------------------
		public bool IsHidden()
		{
			return (PurchaseStatus.Hidden == m_purchaseStatus);
		}

		// -----------------------------------------------------------------------------------------------------
		public void DebugLock()
		{
			m_purchaseStatus = PurchaseStatus.Locked;
			m_costWhenBought = 0;
		}

		// -----------------------------------------------------------------------------------------------------
		public void DebugHide()
		{
			m_purchaseStatus = PurchaseStatus.Hidden;
			m_costWhenBought = 0;
		}
	}

	// ---------------------------------------------------------------------------------------------------------
	[System.Serializable]
	public class UpgradeDef
	{
		public string m_upgradeName;
		public PurchaseStatus m_purchaseStatus = PurchaseStatus.Locked;

		/// <summary>
		/// This is a running total of units bought. The units left are this value minus
		/// m_usedCount, as computed in GetCount.
		/// </summary>
		public int m_purchasedCount;

		/// <summary>
		/// This is the sum of all prices paid for the upgrade. GetCredits subtracts it whatever the
		/// upgrade's status.
		/// </summary>
		public int m_totalPurchaseCost;

		/// <summary>
		/// This counts units consumed. Consume raises it even when nothing is left, so it can
		/// exceed m_purchasedCount.
		/// </summary>
		public int m_usedCount;

		// -----------------------------------------------------------------------------------------------------
		public void Buy(int amount, int cost)
		{
			// Purchases accumulate: amount and cost add to the totals. For example, two buys of 3
			// units at 50 give 6 units and a total cost of 100.
			m_purchaseStatus = PurchaseStatus.Unlocked;
			m_purchasedCount += amount;
			m_totalPurchaseCost += cost;
		}

		// -----------------------------------------------------------------------------------------------------
		public bool IsHidden()
		{
			return (PurchaseStatus.Hidden == m_purchaseStatus);
		}

		// -----------------------------------------------------------------------------------------------------
		public bool IsLocked()
		{
			return (PurchaseStatus.Locked == m_purchaseStatus);
		}

		// -----------------------------------------------------------------------------------------------------
		public bool IsUnlocked()
		{
			return (PurchaseStatus.Unlocked == m_purchaseStatus);
		}

		// -----------------------------------------------------------------------------------------------------
		public int GetCount()
		{
			// A Hidden or Locked upgrade reports zero regardless of the stored counters.
			if(m_purchaseStatus == PurchaseStatus.Hidden ||
				m_purchaseStatus == PurchaseStatus.Locked)
				return 0;

			// For example, 5 purchased and 2 used gives 3. A negative result is logged but still
			// returned, so callers can receive a value below zero.
			int count = m_purchasedCount - m_usedCount;
			if( count < 0 )
				Debug.LogError(m_upgradeName + " count less than zero!");

			return count;
		}

		// -----------------------------------------------------------------------------------------------------
		public void Consume()
		{
			// Both checks only log. m_usedCount is incremented regardless, which is how it can
			// overtake m_purchasedCount.
			if(m_purchaseStatus == PurchaseStatus.Hidden ||
				m_purchaseStatus == PurchaseStatus.Locked)
				Debug.LogError("Trying to consume upgrade " + m_upgradeName + " when it is " + m_purchaseStatus);

			if(m_purchasedCount == m_usedCount)
				Debug.LogError("Trying to consume upgrade " + m_upgradeName + " when there are none left!");

			m_usedCount++;
		}

		// -----------------------------------------------------------------------------------------------------
		public void DebugUnlock()
		{
			// This unlocks the upgrade with every counter cleared, so GetCount returns 0 until
			// something is bought.
			m_purchaseStatus = PurchaseStatus.Unlocked;
			m_purchasedCount = 0;
			m_totalPurchaseCost = 0;
			m_usedCount = 0;
		}

		// -----------------------------------------------------------------------------------------------------
		public void DebugLock()
		{
			m_purchaseStatus = PurchaseStatus.Locked;
			m_purchasedCount = 0;
			m_totalPurchaseCost = 0;
			m_usedCount = 0;
		}

		// -----------------------------------------------------------------------------------------------------
		public void DebugHide()
		{
			m_purchaseStatus = PurchaseStatus.Hidden;
			m_purchasedCount = 0;
			m_totalPurchaseCost = 0;
			m_usedCount = 0;
		}
	}

	/// <summary>
	/// The order of entries in these arrays is the order Save writes and Load reads them. The names
	/// inside them are the keys every lookup matches against.
	/// </summary>
	public LevelDef[] m_levels;
	public VehicleDef[] m_vehicles;
	public UpgradeDef[] m_upgrades;
	/// <summary>
	/// Neither the achievements array nor the leaderboards array is written by Save or read by
	/// Load.
	/// </summary>
	public Achievement[] m_achievements;

	public Leaderboard[] m_leaderboards;

	/// <summary>
	/// This is the lifetime total of credits given. Purchases do not reduce it; GetCredits
	/// subtracts recorded costs from it to get the spendable balance.
	/// </summary>
	public int m_totalCredits;

	/// <summary>
	/// These defaults are also the fallbacks Resolve uses when the merged last level is Hidden or
	/// Locked, or when the merged last vehicle is not owned.
	/// </summary>
	public string m_lastLevelLoaded = "StadiumLevelIntro";
	public string m_lastVehicleUsed = "PickupTruck";
	public string m_language = "N";

	/// <summary>
	/// These are option values and one-time prompt flags. Save writes them in a fixed order that
	/// Load must match, and Resolve merges them field by field.
	/// </summary>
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
	private int m_adViewCount;
	private bool m_rateUsTapped;
	private bool m_feedbackTapped;
	private bool m_directorTapped;
	private bool m_freeCreditsTapped;
	private bool m_madeIAP;

	/// <summary>
	/// This version triple is written at the head of every Save. Load does not read it. GetVersion
	/// and CalcHashStringInput format it as text.
	/// </summary>
	private int m_releaseVersion = 1;
	private int m_majorVersion = 1;
	private int m_minorVersion = 15589;

	/// <summary>
	/// Seconds of play accumulated by AddGameTime. -1 is a sentinel: it stops accumulation, makes
	/// GetGameTimeMins return -1, and Resolve keeps it if either side holds it.
	/// </summary>
	private float m_gameTime = 0.0f;

	/// <summary>
	/// The flag is set by state changes and by Resolve, and cleared only by Save. IsDirty exposes
	/// it.
	/// </summary>
	private bool m_dirty;

	/// <summary>
	/// These are pending copies for the argument-less Store methods. Each Store(value) overload
	/// writes the value to both the live field and its copy, and the matching Store() reapplies
	/// whatever the copy holds. Load and UpdateFrom do not set the copies, so after loading they
	/// keep the defaults declared here, for example false for the MPH and sound copies.
	/// </summary>
	private string m_toSaveLastLevelLoaded = "StadiumLevelIntro";
	private string m_toSaveLastVehicleUsed = "PickupTruck";
	private bool m_toSaveMPH;
	/// <summary>
	/// Unlike the other pending copies this one is public, so callers can set the value that
	/// StoreLangauge() applies.
	/// </summary>
	public string m_toSaveLanguage = "N";
	private bool m_toSaveSoundOn;

	// -----------------------------------------------------------------------------------------------------
	public SaveGame_1_1_15589()
	{
	}

	// -----------------------------------------------------------------------------------------------------
	public int ReportScore(string id, int score)
	{
		// Keeps the best score per leaderboard id. The stored value only rises, and the method
		// returns the best value after this report. It does not set m_dirty.
		foreach(Leaderboard lb in m_leaderboards)
		{
			if(id == lb.m_id)
			{
				// For example, with 120 stored, a report of 90 returns 120, while a report of 150
				// stores and returns 150.
				if(lb.m_score < score)
				{
					lb.m_score = score;
				}

				return lb.m_score;
			}
		}

		// An unknown id is only warned about. The reported score is returned unchanged, as if it
		// were the best.
		Debug.LogWarning("Missing leaderboard " + id);

		return score;
	}

	// -----------------------------------------------------------------------------------------------------
	public void DebugDump()
	{
		// This logs the same text that Save passes to Utils.Md5Sum.
		Debug.Log(CalcHashStringInput());
	}

	// -----------------------------------------------------------------------------------------------------
	private string CalcHashStringInput()
	{
		// Builds a multi-line text of the whole saved state plus the device identifier, and Save
		// passes that text to Utils.Md5Sum. Any change to a label, to the order, or to the
		// formatting here changes the value Save writes for identical data. Enum values appear by
		// name rather than by number.
		string text = string.Empty;

		// Version.
		text += "v" + m_releaseVersion  + "." + m_majorVersion + "." + m_minorVersion + "\n";

		// Levels.
		text += "Num levels = " + m_levels.Length + "\n";
		foreach(LevelDef ld in m_levels)
		{
			text += ld.m_levelName + " " + ld.m_levelStatus + " " + ld.m_highscore + "\n";
		}

		// Vehicles.
		text += "Num vehicles = " + m_vehicles.Length + "\n";
		foreach(VehicleDef vd in m_vehicles)
		{
			text += vd.m_vehicleName + " " + vd.m_purchaseStatus + " " + vd.m_costWhenBought + "\n";
		}

		// Upgrades
		text += "Num upgrades = " + m_upgrades.Length + "\n";
		foreach(UpgradeDef ud in m_upgrades)
		{
			text += ud.m_upgradeName + " " + ud.m_purchaseStatus +
				" Purchased: " + ud.m_purchasedCount + " Total purchase cost: " + ud.m_totalPurchaseCost +
				" Used: " + ud.m_usedCount + "\n";
		}

		// Total credits.
		text += "Total credits = $" + m_totalCredits + "\n";

		// Last level loaded
		text += "Last level loaded = " + m_lastLevelLoaded + "\n";

		// Last vehicle used
		text += "Last vehicle used = " + m_lastVehicleUsed + "\n";

		// Language
		text += "Language = " + m_language + "\n";

		// MPH?
		text += "MPH = " + m_mph + "\n";

		// SoundOn?
		text += "SoundOn = " + m_soundOn + "\n";

		// m_switchedAccBrakePos
		text += "SwitchedAccBrakePos = " + m_switchedAccBrakePos + "\n";	// m_helpScreenViewed
		text += "Help Screen Viewed = " + m_helpScreenViewed + "\n";

		// m_creditsViewed
		text += "Credits Viewed = " + m_creditsViewed + "\n";

		// m_achievementsViewed
		text += "Achievements Viewed = " + m_achievementsViewed + "\n";

		// m_leaderboardsViewed
		text += "Leaderboards Viewed = " + m_leaderboardsViewed + "\n";

		// m_OBDELIAWebPageViewed
		text += "OBDELIAWebPage Viewed = " + m_OBDELIAWebPageViewed + "\n";

		// m_twitterViewed
		text += "Twitter Viewed = " + m_twitterViewed + "\n";

		// m_FBViewed
		text += "FB Viewed = " + m_FBViewed + "\n";

		// m_adViewCount
		text += "Ad View Count = " + m_adViewCount + "\n";

		// m_rateUsTapped
		text += "Rate Us Tapped = " + m_rateUsTapped + "\n";

		// m_feedbackTapped
		text += "Feedback Tapped = " + m_feedbackTapped + "\n";

		// m_directorTapped
		text += "Director Tapped = " + m_directorTapped + "\n";

		// m_freeCreditsTapped
		text += "Free Credits Tapped = " + m_freeCreditsTapped + "\n";

		// m_madeIAP
		text += "Made IAP = " + m_madeIAP + "\n";

		// m_gameTime
		text += "Game Time = " + m_gameTime + "\n";

		// Device ID
		text += "Device ID = " + SystemInfo.deviceUniqueIdentifier + "\n";

		return text;
	}

	// -----------------------------------------------------------------------------------------------------
	public static SaveGame_1_1_15589 Load(BinaryReader reader)
	{
		// Reads fields in exactly the order Save writes them, starting at the level count. The
		// three version integers that Save writes first must therefore already have been read from
		// the stream. Reading stops after the game time, so the device identifier and check value
		// that Save appends are left unread.
		SaveGame_1_1_15589 saveGame = new SaveGame_1_1_15589();

		// Read levels.
		int numLevels = reader.ReadInt32();

		// A zero or negative count rejects the whole file, so a loaded save always holds at least
		// one level; the vehicle and upgrade counts below follow the same rule. Every validation
		// failure returns null rather than a partly filled object.
		if(0 >= numLevels)
		{
			Debug.LogError("Invalid number of levels found when loading save game!");
			return null;
		}

		saveGame.m_levels = new LevelDef[ numLevels ];
		for(int i = 0; i < numLevels; i++)
		{
			LevelDef levelDef = new LevelDef();

			levelDef.m_levelName = reader.ReadString();

			// The cast accepts any int, so the switch below is what rejects values outside Hidden
			// to Played. For example, 7 casts without error but reaches the default case and fails
			// the load.
			levelDef.m_levelStatus = (LevelStatus)reader.ReadInt32();
			switch(levelDef.m_levelStatus)
			{
			case LevelStatus.Hidden:
				// Intentional fall through.
			case LevelStatus.Locked:
				// Intentional fall through.
			case LevelStatus.Unlocked:
				// Intentional fall through.
			case LevelStatus.Played:
				break;

			default:
				Debug.LogError("Unknown LevelStatus!");
				return null;
			}

			levelDef.m_highscore = reader.ReadInt32();
			// -1 is allowed as the no-score marker, while -2 or lower fails the load.
			if(-1 > levelDef.m_highscore)
			{
				Debug.LogError("Highscore less than -1!");
				return null;
			}

			saveGame.m_levels[ i ] = levelDef;
		}

		// Read vehicles.
		int numVehicles = reader.ReadInt32();

		if(0 >= numVehicles)
		{
			Debug.LogError("Invalid number of vehicles found when loading save game!");
			return null;
		}

		saveGame.m_vehicles = new VehicleDef[ numVehicles ];
		for(int i = 0; i < numVehicles; i++)
		{
			VehicleDef vehicleDef = new VehicleDef();

			vehicleDef.m_vehicleName = reader.ReadString();

			vehicleDef.m_purchaseStatus = (PurchaseStatus)reader.ReadInt32();
			switch(vehicleDef.m_purchaseStatus)
			{
			case PurchaseStatus.Hidden:
				// Intentional fall through.
			case PurchaseStatus.Locked:
				// Intentional fall through.
			case PurchaseStatus.Unlocked:
				// Intentional fall through.
			case PurchaseStatus.FinishedLevel:
				break;

			default:
				Debug.LogError("Unknown PurchaseStatus!");
				return null;
			}

			vehicleDef.m_costWhenBought = reader.ReadInt32();

			saveGame.m_vehicles[ i ] = vehicleDef;
		}

		// Read upgrades.
		int numUpgrades = reader.ReadInt32();

		if(0 >= numUpgrades)
		{
			Debug.LogError("Invalid number of upgrades found when loading save game!");
			return null;
		}

		saveGame.m_upgrades = new UpgradeDef[ numUpgrades ];
		for(int i = 0; i < numUpgrades; i++)
		{
			UpgradeDef upgradeDef = new UpgradeDef();

			upgradeDef.m_upgradeName = reader.ReadString();
	
			// Unlike vehicles, an upgrade with FinishedLevel is rejected. Only Hidden, Locked and
			// Unlocked are valid for upgrades.
			upgradeDef.m_purchaseStatus = (PurchaseStatus)reader.ReadInt32();
			switch(upgradeDef.m_purchaseStatus)
			{
			case PurchaseStatus.Hidden:
				// Intentional fall through.
			case PurchaseStatus.Locked:
				// Intentional fall through.
			case PurchaseStatus.Unlocked:
				break;

			default:
				Debug.LogError("Unknown PurchaseStatus!");
				return null;
			}

			// The counts and the cost are taken as stored, without range checks.
			upgradeDef.m_purchasedCount = reader.ReadInt32();

			upgradeDef.m_totalPurchaseCost = reader.ReadInt32();

			upgradeDef.m_usedCount = reader.ReadInt32();

			saveGame.m_upgrades[ i ] = upgradeDef;
		}

		// Read credits.
		int credits = reader.ReadInt32();
		// Negative lifetime credits fail the load; zero is allowed.
		if(0 > credits)
		{
			Debug.LogError("Credits less than 0!");
			return null;
		}
		saveGame.m_totalCredits = credits;

		saveGame.m_lastLevelLoaded = reader.ReadString();

		saveGame.m_lastVehicleUsed = reader.ReadString();
		// This check depends on m_vehicles having been read above, so the vehicle section must
		// come before this string. A last vehicle that is missing, or that is neither Unlocked nor
		// FinishedLevel, fails the whole load.
		if(!saveGame.IsVehicleOwned(saveGame.m_lastVehicleUsed))
		{
			Debug.LogError("Invalid m_lastVehicleUsed " + saveGame.m_lastVehicleUsed + " found when loading save game!");
			return null;
		}

		// The language and the options that follow are not validated.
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
		// The ad view count is the only int among these flags. Its position between the FB and
		// rate-us flags must match Save.
		saveGame.m_adViewCount = reader.ReadInt32();
		saveGame.m_rateUsTapped = reader.ReadBoolean();
		saveGame.m_feedbackTapped = reader.ReadBoolean();
		saveGame.m_directorTapped = reader.ReadBoolean();
		saveGame.m_freeCreditsTapped = reader.ReadBoolean();
		saveGame.m_madeIAP = reader.ReadBoolean();

		// The game time is read as a 4-byte float, matching Save's write of the float field.
		saveGame.m_gameTime = reader.ReadSingle();

		return saveGame;
	}

	// -----------------------------------------------------------------------------------------------------
	public bool UpdateFrom( SaveGame_1_1_15474 oldSaveGame )
	{
		// Copies a 1.1.15474 save into this object field by field, applying the same status and
		// score checks as Load. It returns false at the first failure, and fields already copied
		// by then stay changed; credits, for example, are assigned before they are checked.
		m_totalCredits = oldSaveGame.m_totalCredits;
		if(0 > m_totalCredits)
		{
			Debug.LogError("Credits less than 0!");
			return false;
		}

		m_lastLevelLoaded = oldSaveGame.m_lastLevelLoaded;
		m_lastVehicleUsed = oldSaveGame.m_lastVehicleUsed;
		// The language is not carried over from the old save; it is set to "N".
		m_language = "N";

		// Update levels
		int numLevels = oldSaveGame.m_levels.Length;
		m_levels = new LevelDef[numLevels];
		for(int i = 0; i < numLevels; i++)
		{
			LevelDef levelDef = new LevelDef();

			SaveGame_1_1_15474.LevelDef oldLevelDef = oldSaveGame.m_levels[i];

			levelDef.m_levelName = oldLevelDef.m_levelName;

			// The cast maps by numeric value, so the old and new statuses must share their
			// numbering. An old value outside Hidden to Played fails the update.
			levelDef.m_levelStatus = (LevelStatus)oldLevelDef.m_levelStatus;
			switch(levelDef.m_levelStatus)
			{
			case LevelStatus.Hidden:
				// Intentional fall through.
			case LevelStatus.Locked:
				// Intentional fall through.
			case LevelStatus.Unlocked:
				// Intentional fall through.

			case LevelStatus.Played:
				break;

			default:
				Debug.LogError("Unknown LevelStatus!");
				return false;
			}

			// Error check highscore
			levelDef.m_highscore = oldLevelDef.m_highscore;
			if(-1 > levelDef.m_highscore)
			{
				Debug.LogError("Highscore less than -1!");
				return false;
			}

			// Store level def
			m_levels[i] = levelDef;
		}

		// Update vehicles
		int numVehicles = oldSaveGame.m_vehicles.Length;
		m_vehicles = new VehicleDef[numVehicles];
		for(int i = 0; i < numVehicles; i++)
		{
			VehicleDef vehicleDef = new VehicleDef();

			SaveGame_1_1_15474.VehicleDef oldVehicleDef = oldSaveGame.m_vehicles[i];

			String vehicleName = oldVehicleDef.m_vehicleName;
			vehicleDef.m_vehicleName = vehicleName;

			vehicleDef.m_purchaseStatus = (PurchaseStatus)oldVehicleDef.m_purchaseStatus;
			switch(vehicleDef.m_purchaseStatus)
			{
			case PurchaseStatus.Hidden:
				// Intentional fall through.
			case PurchaseStatus.Locked:
				// Intentional fall through.
			case PurchaseStatus.Unlocked:
				// Intentional fall through.
			case PurchaseStatus.FinishedLevel:
				break;

			default:
				Debug.LogError("Unknown PurchaseStatus!");
				return false;
			}

			vehicleDef.m_costWhenBought = oldVehicleDef.m_costWhenBought;

			// Store vehicle def
			m_vehicles[i] = vehicleDef;
		}

		// Read upgrades.
		int numUpgrades = oldSaveGame.m_upgrades.Length;
		m_upgrades = new UpgradeDef[numUpgrades];
		for(int i = 0; i < numUpgrades; i ++)
		{
			UpgradeDef upgradeDef = new UpgradeDef();

			SaveGame_1_1_15474.UpgradeDef oldUpgradeDef = oldSaveGame.m_upgrades[i];

			upgradeDef.m_upgradeName = oldUpgradeDef.m_upgradeName;

			upgradeDef.m_purchaseStatus = (PurchaseStatus)oldUpgradeDef.m_purchaseStatus;
			// As in Load, FinishedLevel is not accepted for upgrades.
			switch(upgradeDef.m_purchaseStatus)
			{
			case PurchaseStatus.Hidden:
				// Intentional fall through.
			case PurchaseStatus.Locked:
				// Intentional fall through.
			case PurchaseStatus.Unlocked:
				break;

			default:
				Debug.LogError("Unknown PurchaseStatus!");
				return false;
			}

			upgradeDef.m_purchasedCount = oldUpgradeDef.m_purchasedCount;

			upgradeDef.m_totalPurchaseCost = oldUpgradeDef.m_totalPurchaseCost;

			upgradeDef.m_usedCount = oldUpgradeDef.m_usedCount;

			// Store upgrade def
			m_upgrades[i] = upgradeDef;
		}

		// The old object's getters supply the options and flags. The ad view count, the rate-us
		// flag and the free-credits flag are not copied and start fresh instead.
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
		m_adViewCount = 0;
		m_rateUsTapped = false;
		m_feedbackTapped = oldSaveGame.GetFeedbackTapped();
		m_directorTapped = oldSaveGame.GetDirectorTapped();
		m_freeCreditsTapped = false;
		m_madeIAP = oldSaveGame.GetMadeIAP();
		m_gameTime = oldSaveGame.GetGameTime();

		return true;
	}

	// -----------------------------------------------------------------------------------------------------
	public void Save(BinaryWriter writer)
	{
		// The field order below is the file format. Load reads the same sequence after the version
		// integers, so a field added, removed or moved must be changed in both methods together.
		writer.Write(m_releaseVersion);
		writer.Write(m_majorVersion);
		writer.Write(m_minorVersion);

		writer.Write(m_levels.Length);
		foreach(LevelDef levelDef in m_levels)
		{
			writer.Write(levelDef.m_levelName);
			writer.Write((int)levelDef.m_levelStatus);
			writer.Write(levelDef.m_highscore);
		}

		writer.Write(m_vehicles.Length);
		foreach(VehicleDef vehicleDef in m_vehicles)
		{
			writer.Write(vehicleDef.m_vehicleName);
			writer.Write((int)vehicleDef.m_purchaseStatus);
			writer.Write(vehicleDef.m_costWhenBought);
		}

		writer.Write(m_upgrades.Length);
		foreach(UpgradeDef upgradeDef in m_upgrades)
		{
			writer.Write(upgradeDef.m_upgradeName);
			writer.Write((int)upgradeDef.m_purchaseStatus);
			writer.Write(upgradeDef.m_purchasedCount);
			writer.Write(upgradeDef.m_totalPurchaseCost);
			writer.Write(upgradeDef.m_usedCount);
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

		// These come after the data that Load reads: first the device identifier, then
		// Utils.Md5Sum of the CalcHashStringInput text, which also contains that identifier.
		writer.Write(SystemInfo.deviceUniqueIdentifier);
		writer.Write(Utils.Md5Sum( CalcHashStringInput() ));
		
		// Once this is cleared, IsDirty reports false until the next change.
		m_dirty = false;
	}

	// -----------------------------------------------------------------------------------------------------
	public void Resolve(SaveGame_1_1_15589 otherSaveGame)
  	{
		// Merges another save of this version into this one, mostly keeping the more advanced
		// value of each field, and always marks this save dirty. Entries found only in
		// otherSaveGame are skipped with a warning, and entries found only in this save are left
		// as they are.
		m_totalCredits = Mathf.Max(otherSaveGame.m_totalCredits, m_totalCredits);
		m_dirty = true;

		foreach(LevelDef levelDef in otherSaveGame.m_levels)
		{
			LevelDef ourLevelDef = GetLevelDef( levelDef.m_levelName );
			if(null == ourLevelDef)
			{
				Debug.LogWarning("Ignoring unknown level " + levelDef.m_levelName );
				continue;
			}

			// Status merges by enum order; for example, our Unlocked and their Played give Played.
			// The highscore takes the larger of the two, so a -1 never overwrites a real score.
			ourLevelDef.m_levelStatus = (LevelStatus)Mathf.Max((int)levelDef.m_levelStatus, (int)ourLevelDef.m_levelStatus);
			if(levelDef.m_highscore > ourLevelDef.m_highscore)
				ourLevelDef.m_highscore = levelDef.m_highscore;
		}

		foreach(VehicleDef vehicleDef in otherSaveGame.m_vehicles)
		{
			VehicleDef ourVehicleDef = GetVehicleDef( vehicleDef.m_vehicleName );
			if(null == ourVehicleDef)
			{
				Debug.LogWarning("Ignoring unknown vehicle " + vehicleDef.m_vehicleName );
				continue;
			}

			// If their status is further along, their cost comes with it; if both sides own the
			// vehicle, the lower cost wins. For example, ours FinishedLevel at 500 and theirs
			// Unlocked at 300 keep FinishedLevel but take 300. GetCredits subtracts these costs,
			// so this choice changes the spendable balance.
			if((int)vehicleDef.m_purchaseStatus > (int)ourVehicleDef.m_purchaseStatus)
			{
				// otherSaveGame upgraded, so update cost.
				ourVehicleDef.m_costWhenBought = vehicleDef.m_costWhenBought;
			}
			else if(vehicleDef.IsUnlocked() &&
				ourVehicleDef.IsUnlocked())
			{
				ourVehicleDef.m_costWhenBought = Mathf.Min(vehicleDef.m_costWhenBought,ourVehicleDef.m_costWhenBought);
			}

			// The status is merged only after the cost rule, because that rule compares both
			// original statuses.
			ourVehicleDef.m_purchaseStatus = (PurchaseStatus)Mathf.Max((int)vehicleDef.m_purchaseStatus, (int)ourVehicleDef.m_purchaseStatus);
		}

		foreach(UpgradeDef upgradeDef in otherSaveGame.m_upgrades)
		{
			UpgradeDef ourUpgradeDef = GetUpgradeDef( upgradeDef.m_upgradeName );
			if(null == ourUpgradeDef)
			{
				Debug.LogWarning("Unknown upgrade!");
				continue;
			}

			// The status merges by enum order, as for levels.
			ourUpgradeDef.m_purchaseStatus = (PurchaseStatus)Mathf.Max((int)upgradeDef.m_purchaseStatus, (int)ourUpgradeDef.m_purchaseStatus);

			// The purchased count and the total cost come as a pair from whichever side bought
			// more, and on a tie ours is kept. The used count merges separately with Max. For
			// example, theirs 5 bought and 1 used against ours 3 bought and 2 used gives 5 bought
			// at their cost, with 2 used.
			if(upgradeDef.m_purchasedCount > ourUpgradeDef.m_purchasedCount)
			{
				ourUpgradeDef.m_purchasedCount = upgradeDef.m_purchasedCount;
				ourUpgradeDef.m_totalPurchaseCost = upgradeDef.m_totalPurchaseCost;
			}

			ourUpgradeDef.m_usedCount = Mathf.Max(upgradeDef.m_usedCount, ourUpgradeDef.m_usedCount);
		}

		// This check runs after the level merge above, so it sees the merged statuses. A name that
		// is not found reads as Hidden through GetLevelStatus and also falls back to
		// StadiumLevelIntro.
		m_lastLevelLoaded = otherSaveGame.m_lastLevelLoaded;
		LevelStatus lastLevelLoadedStatus = GetLevelStatus(m_lastLevelLoaded);
		if(LevelStatus.Hidden == lastLevelLoadedStatus ||
			lastLevelLoadedStatus == LevelStatus.Locked)
			m_lastLevelLoaded = "StadiumLevelIntro";

		// Likewise, the last vehicle must be owned after the merge, or PickupTruck is used
		// instead.
		m_lastVehicleUsed = otherSaveGame.m_lastVehicleUsed;
		if(!IsVehicleOwned(m_lastVehicleUsed))
			m_lastVehicleUsed = "PickupTruck";

		// UnhideVehicle only moves Hidden to Locked, so an owned Ambo is untouched, and the call
		// logs an error if no such vehicle exists. A best score of exactly 0 does not trigger
		// this, although HasLevelBeenCompleted would count that level as completed.
		if(0 < GetLevelHighscore("StadiumLevel15"))
		{
			// Make sure player has the Ambo if they've completed the last level.
			UnhideVehicle("Ambo");
		}

		// The language, units, sound and control layout are taken from otherSaveGame outright
		// rather than merged.
		m_language = otherSaveGame.m_language;

		m_mph = otherSaveGame.m_mph;

		m_soundOn = otherSaveGame.m_soundOn;

		m_switchedAccBrakePos = otherSaveGame.m_switchedAccBrakePos;

		// Don't set m_helpScreenViewed to otherSaveGame.m_helpScreenViewed as if the help screen
		// has been viewed it forces the documents screen to appear.
		m_helpScreenViewed = m_helpScreenViewed || otherSaveGame.m_helpScreenViewed;

		// The once-only flags merge with OR, so a prompt seen or tapped on either side stays
		// recorded.
		m_creditsViewed = m_creditsViewed || otherSaveGame.m_creditsViewed;
		m_achievementsViewed = m_achievementsViewed || otherSaveGame.m_achievementsViewed;
		m_leaderboardsViewed = m_leaderboardsViewed || otherSaveGame.m_leaderboardsViewed;
		m_OBDELIAWebPageViewed = m_OBDELIAWebPageViewed || otherSaveGame.m_OBDELIAWebPageViewed;
		m_twitterViewed = m_twitterViewed || otherSaveGame.m_twitterViewed;
		m_FBViewed = m_FBViewed || otherSaveGame.m_FBViewed;

		// Take the larger value for ad views.
		m_adViewCount = Mathf.Max(m_adViewCount, otherSaveGame.m_adViewCount);
		
		m_rateUsTapped = m_rateUsTapped || otherSaveGame.m_rateUsTapped;
		m_feedbackTapped = m_feedbackTapped || otherSaveGame.m_feedbackTapped;
		m_directorTapped = m_directorTapped || otherSaveGame.m_directorTapped;
		m_freeCreditsTapped = m_freeCreditsTapped || otherSaveGame.m_freeCreditsTapped;
		
		m_madeIAP = m_madeIAP || otherSaveGame.m_madeIAP;

		// If for any reason the gameTime is -1 it will always be equal to -1, otherwise we'll use the
		// player with the biggest time.
		if( -1.0f == m_gameTime ||
			-1.0f == otherSaveGame.m_gameTime )
			m_gameTime = -1.0f;
		else
			m_gameTime = Mathf.Max(m_gameTime, otherSaveGame.m_gameTime);
	}

	// -----------------------------------------------------------------------------------------------------
	public String GetVersion()
	{
		// This is the same version text as the first line of CalcHashStringInput, without the
		// newline.
		return "v" + m_releaseVersion  + "." + m_majorVersion + "." + m_minorVersion;
	}

	// -----------------------------------------------------------------------------------------------------
	public bool IsDirty()
	{
		return m_dirty;
	}

	// -----------------------------------------------------------------------------------------------------
	public int GetTotalCredits()
	{
		return m_totalCredits;
	}

	// -----------------------------------------------------------------------------------------------------
	public LevelStatus GetLevelStatus(string levelName)
	{
		foreach(LevelDef ld in m_levels)
		{
			if(levelName == ld.m_levelName)
			{
				return ld.m_levelStatus;
			}
		}

		// An unknown name reads as Hidden, which Resolve treats like a level that is not yet
		// available.
		return LevelStatus.Hidden;
	}

	// -----------------------------------------------------------------------------------------------------
	public bool HasLevelBeenCompleted(string levelName)
	{
		// Completed means any recorded score, including 0. An unknown name gets -1 from
		// GetLevelHighscore and so reads as not completed.
		return !(-1 == GetLevelHighscore(levelName));
	}

	// -----------------------------------------------------------------------------------------------------
	public bool HasLevelBeenPlayed(string levelName)
	{
		LevelDef levelDef = GetLevelDef( levelName );
		if( null == levelDef )
			return false;

		// Only Played counts as played, and an unknown name gives false.
		return LevelStatus.Played == levelDef.m_levelStatus;
	}

	// -----------------------------------------------------------------------------------------------------
	public bool HasEveryLevelBeenCompleted()
	{
		// An empty array returns true, since no level fails the test.
		foreach(LevelDef ld in m_levels)
		{
			if( -1 == ld.m_highscore)
			{
				return false;
			}
		}

		return true;
	}

	// -----------------------------------------------------------------------------------------------------
	public int GetLevelHighscore(string levelName)
	{
		foreach(LevelDef ld in m_levels)
		{
			if(levelName == ld.m_levelName)
			{
				return ld.m_highscore;
			}
		}

		return -1;
	}

	// -----------------------------------------------------------------------------------------------------
	public int GetNumberNonHiddenVehicles()
	{
		int numVehicles = 0;

		foreach(VehicleDef vehicleDef in m_vehicles)
		{
			// Locked, Unlocked and FinishedLevel vehicles all count.
			if( vehicleDef.m_purchaseStatus != PurchaseStatus.Hidden )
				numVehicles++;
		}

		return numVehicles;
	}

	// -----------------------------------------------------------------------------------------------------
	public bool IsVehicleHidden(string vehicleName)
	{
		foreach(VehicleDef vd in m_vehicles)
		{
			if( vd.m_vehicleName == vehicleName )
				return vd.IsHidden();
		}

		// An unknown vehicle is reported as not hidden here, and as not owned by IsVehicleOwned.
		return false;
	}

	// -----------------------------------------------------------------------------------------------------
	public bool IsVehicleOwned(string vehicleName)
	{
		foreach(VehicleDef vd in m_vehicles)
		{
			if( vd.m_vehicleName == vehicleName )
				return vd.IsUnlocked();
		}

		return false;
	}

	// -----------------------------------------------------------------------------------------------------
	public bool IsEveryVehicleOwned()
	{
		foreach(VehicleDef vd in m_vehicles)
		{
			if(!vd.IsUnlocked())
			{
				return false;
			}
		}

		return true;
	}

	// -----------------------------------------------------------------------------------------------------
	public bool IsEveryUpgradeUnlocked()
	{
		foreach(UpgradeDef ud in m_upgrades)
		{
			// This requires exactly Unlocked, so one Hidden or Locked upgrade makes it false; an
			// empty array passes.
			if( ud.m_purchaseStatus != PurchaseStatus.Unlocked )
			{
				return false;
			}
		}

		return true;
	}

	// -----------------------------------------------------------------------------------------------------
	public PurchaseStatus GetVehiclePurchaseStatus(string vehicleName)
	{
		foreach(VehicleDef vd in m_vehicles)
		{
			if( vehicleName == vd.m_vehicleName)
				return vd.m_purchaseStatus;
		}

		// An unknown name reports Hidden, with no log message.
		return PurchaseStatus.Hidden;
	}

	// -----------------------------------------------------------------------------------------------------
	public bool IsUpgradeHidden(string upgradeName)
	{
		foreach(UpgradeDef upgradeDef in m_upgrades)
		{
			if( upgradeName == upgradeDef.m_upgradeName )
				return upgradeDef.IsHidden();
		}

		// The not-found path logs and returns false, so a misspelled name reads as neither hidden,
		// locked nor unlocked across these three methods.
		Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");

		return false;
	}

	// -----------------------------------------------------------------------------------------------------
	public bool IsUpgradeLocked(string upgradeName)
	{
		foreach(UpgradeDef upgradeDef in m_upgrades)
		{
			if( upgradeName == upgradeDef.m_upgradeName )
				return upgradeDef.IsLocked();
		}

		Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");

		return false;
	}

	// -----------------------------------------------------------------------------------------------------
	public bool IsUpgradeUnlocked(string upgradeName)
	{
		foreach(UpgradeDef upgradeDef in m_upgrades)
		{
			if( upgradeName == upgradeDef.m_upgradeName )
				return upgradeDef.IsUnlocked();
		}

		Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");

		return false;
	}

	// -----------------------------------------------------------------------------------------------------
	public int GetUpgradeCount(string upgradeName)
	{
		foreach(UpgradeDef upgradeDef in m_upgrades)
		{
			if( upgradeName == upgradeDef.m_upgradeName )
				return upgradeDef.GetCount();
		}

		Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");

		// An unknown upgrade counts as zero after the error is logged.
		return 0;
	}

	// -----------------------------------------------------------------------------------------------------
	public int GetCredits()
	{
		// The spendable balance is derived on every call: lifetime credits, minus the cost of each
		// owned vehicle, minus every upgrade's total purchase cost. For example, 1000 earned, one
		// owned vehicle at 400 and upgrades totalling 150 give 450. Hidden or Locked vehicles with
		// a recorded cost are not subtracted, while upgrade costs are subtracted whatever the
		// upgrade's status.
		int credits = m_totalCredits;

		foreach(VehicleDef vehicleDef in m_vehicles)
		{
			if( vehicleDef.IsUnlocked() )
				credits -= vehicleDef.m_costWhenBought;
		}

		foreach(UpgradeDef upgradeDef in m_upgrades)
		{
			credits -= upgradeDef.m_totalPurchaseCost;
		}

		return credits;
	}

	// -----------------------------------------------------------------------------------------------------
	public bool GetMPH()
	{
		return m_mph;
	}

	// -----------------------------------------------------------------------------------------------------
	public bool GetSoundOn()
	{
		return m_soundOn;
	}

	// -----------------------------------------------------------------------------------------------------
	public bool GetSwitchedAccBrakePos()
	{
		return m_switchedAccBrakePos;
	}

	// -----------------------------------------------------------------------------------------------------
	public bool GetHelpScreenViewed()
	{
		return m_helpScreenViewed;
	}

	// -----------------------------------------------------------------------------------------------------
	public bool GetCreditsViewed()
	{
		return m_creditsViewed;
	}

	// -----------------------------------------------------------------------------------------------------
	public bool GetAchievementsViewed()
	{
		return m_achievementsViewed;
	}

	// -----------------------------------------------------------------------------------------------------
	public bool GetLeaderboardsViewed()
	{
		return m_leaderboardsViewed;
	}

	// -----------------------------------------------------------------------------------------------------
	public bool GetOBDELIAWebPageViewed()
	{
		return m_OBDELIAWebPageViewed;
	}

	// -----------------------------------------------------------------------------------------------------
	public bool GetTwitterViewed()
	{
		return m_twitterViewed;
	}

	// -----------------------------------------------------------------------------------------------------
	public bool GetFBViewed()
	{
		return m_FBViewed;
	}

	// -----------------------------------------------------------------------------------------------------
	public bool GetRateUsTapped()
	{
		return m_rateUsTapped;
	}

	// -----------------------------------------------------------------------------------------------------
	public bool GetFeedbackTapped()
	{
		return m_feedbackTapped;
	}

	// -----------------------------------------------------------------------------------------------------
	public bool GetDirectorTapped()
	{
		return m_directorTapped;
	}

	// -----------------------------------------------------------------------------------------------------
	public bool GetMadeIAP()
	{
		return m_madeIAP;
	}

	// -----------------------------------------------------------------------------------------------------
	public float GetGameTime()
	{
		return m_gameTime;
	}

	// -----------------------------------------------------------------------------------------------------
	public int GetGameTimeMins()
	{
		// -1 passes through as the no-time sentinel. Otherwise seconds are floored to whole
		// minutes, so 125.5 gives 2.
		if( -1.0f == m_gameTime )
			return -1;

		return Mathf.FloorToInt( m_gameTime / 60.0f );
	}

	// -----------------------------------------------------------------------------------------------------
	public bool HasVehicleFinishedALevel(string vehicleName)
	{
		foreach(VehicleDef vehicleDef in m_vehicles)
		{
			if( vehicleName == vehicleDef.m_vehicleName )
				return vehicleDef.m_purchaseStatus == PurchaseStatus.FinishedLevel;
		}

		Debug.LogError("Failed to find vehicle " + vehicleName);

		return false;
	}

	// -----------------------------------------------------------------------------------------------------
	public bool FinishedLevelWithVehicle(string vehicleName)
	{
		foreach(VehicleDef vehicleDef in m_vehicles)
		{
			if( vehicleName == vehicleDef.m_vehicleName )
			{
				// Only vehicles that are unlocked can finish levels.
				if( vehicleDef.m_purchaseStatus == PurchaseStatus.Unlocked )
				{
					// Only the step from Unlocked to FinishedLevel returns true. A vehicle that
					// has already finished a level returns false with nothing changed.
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

	// -----------------------------------------------------------------------------------------------------
	public void PostScore(string levelName, int score, out bool newHighScore, out int highscore)
	{
		newHighScore = false;
		highscore = 0;

		foreach(LevelDef ld in m_levels)
		{
			if(levelName == ld.m_levelName)
			{
				ld.PostScore(score, out newHighScore, out highscore);
				m_dirty = true;
				return;
			}
		}

		// An unknown level reports the score as a new high score without storing it or marking the
		// save dirty.
		newHighScore = true;
		highscore = score;
	}

	// -----------------------------------------------------------------------------------------------------
	public void UnlockLevel(string levelName)
	{
		foreach(LevelDef ld in m_levels)
		{
			if(levelName == ld.m_levelName)
			{
				// There is no return after a match, so every entry with this name is unlocked. The
				// save is marked dirty only if at least one entry matched.
				ld.UnlockLevel();
				m_dirty = true;
			}
		}
	}

	// -----------------------------------------------------------------------------------------------------
	public void PlayedLevel(string levelName)
	{
		foreach(LevelDef ld in m_levels)
		{
			if(levelName == ld.m_levelName)
			{
				// As in UnlockLevel, every matching entry is marked Played.
				ld.PlayedLevel();
				m_dirty = true;
			}
		}
	}

	// -----------------------------------------------------------------------------------------------------
	public void UnhideVehicles(string[] vehicleNames)
	{
		foreach(string vehicleName in vehicleNames)
		{
			// Each unknown name logs an error, and the remaining names are still processed.
			UnhideVehicle(vehicleName);
		}
	}

	// -----------------------------------------------------------------------------------------------------
	public void UnlockVehicle(string vehicleName, int cost)
	{
		foreach(VehicleDef vd in m_vehicles)
		{
			if( vehicleName == vd.m_vehicleName )
			{
				// No credit check is made here; the cost is recorded and GetCredits reflects it.
				// Calling this again replaces the earlier cost.
				vd.Buy( cost );
				m_dirty = true;
				return;
			}
		}

		Debug.LogError("Failed to find vehicle " + vehicleName + " in savegame!");
	}

	// -----------------------------------------------------------------------------------------------------
	public void UnhideVehicle(string vehicleName)
	{
		foreach(VehicleDef vd in m_vehicles)
		{
			if( vehicleName == vd.m_vehicleName )
			{
				// The save is marked dirty even when the vehicle was already visible and nothing
				// changed.
				vd.Unhide();
				m_dirty = true;
				return;
			}
		}

		Debug.LogError("Failed to find vehicle " + vehicleName + " in savegame!");
	}

	// -----------------------------------------------------------------------------------------------------
	public void UnlockUpgrades(string[] upgrades, int amount)
	{
		foreach(string upgradeName in upgrades)
		{
			// Only upgrades that are still Locked or Hidden are granted, free of charge, so owned
			// upgrades keep their counts. An unknown name logs errors from both IsUpgradeLocked
			// and IsUpgradeHidden and is then skipped.
			if(IsUpgradeLocked(upgradeName) || IsUpgradeHidden(upgradeName))
				BuyUpgrade(upgradeName, amount, 0);
		}
	}

	// -----------------------------------------------------------------------------------------------------
	public void BuyUpgrade(string upgradeName, int amount, int cost)
	{
		foreach(UpgradeDef ud in m_upgrades)
		{
			if( upgradeName == ud.m_upgradeName )
			{
				// Counts and cost accumulate through UpgradeDef.Buy rather than being replaced.
				ud.Buy( amount, cost );
				m_dirty = true;
				return;
			}
		}

		Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");
	}

	// -----------------------------------------------------------------------------------------------------
	public void Consume(string upgradeName)
	{
		foreach(UpgradeDef ud in m_upgrades)
		{
			if( upgradeName == ud.m_upgradeName )
			{
				// Errors logged by UpgradeDef.Consume do not stop the use count from rising or the
				// save from being marked dirty.
				ud.Consume();
				m_dirty = true;
				return;
			}
		}

		Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");
	}

	// -----------------------------------------------------------------------------------------------------
	public void GiveCredits(int credits)
	{
		// This adds to lifetime credits, so GetCredits rises by the same amount. There is no range
		// check, and a negative amount lowers both values.
		m_totalCredits += credits;
		m_dirty = true;
	}

	// -----------------------------------------------------------------------------------------------------
	public void StoreLastLevelLoaded()
	{
		StoreLastLevelLoaded(m_toSaveLastLevelLoaded);
	}

	// -----------------------------------------------------------------------------------------------------
	public void StoreLastLevelLoaded(string levelName)
	{
		// The update runs when either the live value or the pending copy differs, which keeps the
		// two in step and marks the save dirty only when something changes.
		if(m_lastLevelLoaded != levelName || m_toSaveLastLevelLoaded != levelName)
		{
			m_lastLevelLoaded = levelName;
			m_toSaveLastLevelLoaded = levelName;
			m_dirty = true;
		}
	}

	// -----------------------------------------------------------------------------------------------------
	public void StoreLastVehicleUsed()
	{
		StoreLastVehicleUsed(m_toSaveLastVehicleUsed);
	}

	// -----------------------------------------------------------------------------------------------------
	public void StoreLastVehicleUsed(string vehicleName)
	{
		// A vehicle that is not Unlocked or FinishedLevel is ignored silently. This keeps the
		// rule, checked by Load, that the last vehicle is owned.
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

	// -----------------------------------------------------------------------------------------------------
	public void StoreLangauge()
	{
		// This reapplies m_toSaveLanguage, the only pending copy that callers can set directly.
		StoreLangauge(m_toSaveLanguage);
	}

	// -----------------------------------------------------------------------------------------------------
	public void StoreLangauge(string language)
	{
		if(m_language != language || m_toSaveLanguage != language)
		{
			m_language = language;
			m_toSaveLanguage = language;
			m_dirty = true;
		}
	}

	// -----------------------------------------------------------------------------------------------------
	public void StoreMPH()
	{
		// m_toSaveMPH is set only by StoreMPH(bool), so this reapplies the last value passed
		// there, or false if there has been none.
		StoreMPH(m_toSaveMPH);
	}

	// -----------------------------------------------------------------------------------------------------
	public void StoreMPH(bool mph)
	{
		if(mph != m_mph || mph != m_toSaveMPH)
		{
			m_mph = mph;
			m_toSaveMPH = mph;
			m_dirty = true;
		}
	}

	// -----------------------------------------------------------------------------------------------------
	public void StoreSoundOn()
	{
		// As with StoreMPH(), this reapplies the last value passed to StoreSoundOn(bool), or false
		// if there has been none.
		StoreSoundOn(m_toSaveSoundOn);
	}

	// -----------------------------------------------------------------------------------------------------
	public void StoreSoundOn(bool soundOn)
	{
		if(soundOn != m_soundOn || soundOn != m_toSaveSoundOn)
		{
			m_soundOn = soundOn;
			m_toSaveSoundOn = soundOn;
			m_dirty = true;
		}
	}

	// -----------------------------------------------------------------------------------------------------
	public bool SetHelpScreenViewed()
	{
		// This method and the other Set...() flag methods below return true only on the call that
		// flips the flag, so callers can act exactly once. Later calls change nothing and do not
		// mark the save dirty.
		if(!m_helpScreenViewed)
		{
			m_helpScreenViewed = true;
			m_dirty = true;
			return true;
		}

		return false;
	}

	// -----------------------------------------------------------------------------------------------------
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

	// -----------------------------------------------------------------------------------------------------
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

	// -----------------------------------------------------------------------------------------------------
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

	// -----------------------------------------------------------------------------------------------------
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

	// -----------------------------------------------------------------------------------------------------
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

	// -----------------------------------------------------------------------------------------------------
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

	// -----------------------------------------------------------------------------------------------------
	public int GetAdViewCount()
	{
		return m_adViewCount;
	}

	// -----------------------------------------------------------------------------------------------------
	public int IncrementAdViews()
	{
		// Unlike the flags, this counter rises on every call, and the method returns the new
		// count.
		m_adViewCount ++;
		m_dirty = true;

		return m_adViewCount;
	}

	// -----------------------------------------------------------------------------------------------------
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

	// -----------------------------------------------------------------------------------------------------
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

	// -----------------------------------------------------------------------------------------------------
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

	// -----------------------------------------------------------------------------------------------------
	public bool GetTappedFreeCredits()
	{
		return m_freeCreditsTapped;
	}

	// -----------------------------------------------------------------------------------------------------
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

	// -----------------------------------------------------------------------------------------------------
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

	// -----------------------------------------------------------------------------------------------------
	public void AddGameTime(float time)
	{
		// Only accumulate time if we've had a successful load.
		if(-1.0f != m_gameTime)
		{
			m_gameTime += time;
			m_dirty = true;
		}
	}

	// -----------------------------------------------------------------------------------------------------
	public void DebugLockAll()
	{
		// Resets progress for testing: credits go to 0, levels to Locked with their scores
		// cleared, vehicles to Locked with zero cost, and upgrades to Hidden rather than Locked.
		// Only the Twitter, FB and rate-us flags are reset; the last level, the last vehicle and
		// the other flags are left as they are.
		m_totalCredits = 0;

		foreach(LevelDef levelDef in m_levels)
		{
			levelDef.DebugLockLevel();
		}

		foreach(VehicleDef vehicleDef in m_vehicles)
		{
			vehicleDef.DebugLock();
		}

		foreach(UpgradeDef upgradeDef in m_upgrades)
		{
			upgradeDef.DebugHide();
		}

		m_twitterViewed = false;
		m_FBViewed = false;
		m_rateUsTapped = false;
		m_dirty = true;
	}

	// -----------------------------------------------------------------------------------------------------
	public void DebugUnlockAll()
	{
		// Levels become Unlocked unless they are already Played. Vehicles are bought at cost 0,
		// which also moves FinishedLevel back to Unlocked. Upgrades are unlocked with every
		// counter cleared, and credits are left unchanged.
		foreach(LevelDef levelDef in m_levels)
		{
			levelDef.DebugUnlockLevel();
		}

		foreach(VehicleDef vehicleDef in m_vehicles)
		{
			vehicleDef.Buy( 0 );
		}

		foreach(UpgradeDef upgradeDef in m_upgrades)
		{
			upgradeDef.DebugUnlock();
		}

		m_dirty = true;
	}

	// -----------------------------------------------------------------------------------------------------
	public void DebugUnlockAllLevels()
	{
		foreach(LevelDef ld in m_levels)
		{
			ld.DebugUnlockLevel();
		}

		m_dirty = true;
	}

	// -----------------------------------------------------------------------------------------------------
	public void DebugGiveHugeScore(string levelName)
	{
		foreach(LevelDef ld in m_levels)
		{
			if(levelName == ld.m_levelName)
			{
				ld.DebugGiveHugeScore();
				m_dirty = true;
				return;
			}
		}
	}

	// -----------------------------------------------------------------------------------------------------
	public void DebugHideLevel(string levelName)
	{
		foreach(LevelDef ld in m_levels)
		{
			if(levelName == ld.m_levelName)
			{
				ld.DebugHide();
				m_dirty = true;
			}
		}
	}

	// -----------------------------------------------------------------------------------------------------
	public void DebugLockUpgrade(string upgradeName)
	{
		UpgradeDef upgradeDef = GetUpgradeDef( upgradeName );
		if(null != upgradeDef)
		{
			upgradeDef.DebugLock();
			return;
		}

		Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");
	}

	// -----------------------------------------------------------------------------------------------------
	public void DebugHideVehicle(string vehicleName)
	{
		foreach(VehicleDef vd in m_vehicles)
		{
			if( vehicleName == vd.m_vehicleName )
			{
				vd.DebugHide();
				m_dirty = true;
				return;
			}
		}

		Debug.LogError("Failed to find vehicle " + vehicleName + " in savegame!");
	}

	// -----------------------------------------------------------------------------------------------------
	public void DebugHideAllVehicles()
	{
		foreach(VehicleDef vd in m_vehicles)
		{
			vd.DebugHide();
		}

		m_dirty = true;
	}

	// -----------------------------------------------------------------------------------------------------
	private LevelDef GetLevelDef(string levelName)
	{
		// These private lookups return the first entry with the name, or null. Resolve relies on
		// the null to skip entries that this save does not have.
		foreach(LevelDef ld in m_levels)
		{
			if(levelName == ld.m_levelName)
			{
				return ld;
			}
		}

		return null;
	}

	// -----------------------------------------------------------------------------------------------------
	private VehicleDef GetVehicleDef(string vehicleName)
	{
		foreach(VehicleDef vd in m_vehicles)
		{
			if( vehicleName == vd.m_vehicleName )
				return vd;
		}

		return null;
	}

	// -----------------------------------------------------------------------------------------------------
	private UpgradeDef GetUpgradeDef(string upgradeName)
	{
		foreach(UpgradeDef upgradeDef in m_upgrades)
		{
			if( upgradeName == upgradeDef.m_upgradeName )
				return upgradeDef;
		}

		return null;
	}

	// -----------------------------------------------------------------------------------------------------
	public string GetLastLoadedLevel()
	{
		return m_lastLevelLoaded;
	}

	// -----------------------------------------------------------------------------------------------------
	public string GetLastVehicleUsed()
	{
		return m_lastVehicleUsed;
	}

	// -----------------------------------------------------------------------------------------------------
	public string GetLanguage()
	{
		return m_language;
	}

	/////////////////////////////////////////////////////////////////////////////////
	// IPlatform-like interface
	/////////////////////////////////////////////////////////////////////////////////
	[System.Serializable]
	public class Achievement
	{
		/// <summary>
		/// Outside the Debug methods, this flag only goes from false to true, through
		/// GiveAchievement.
		/// </summary>
		public bool m_received;
		public string m_id	= string.Empty;
	}

	// -----------------------------------------------------------------------------------------------------
	Achievement GetAchievement(string id)
	{
		// This returns the first achievement whose id matches, or null.
		foreach( Achievement achievement in m_achievements )
		{
			if( achievement.m_id == id )
			{
				return achievement;
			}
		}

		return null;
	}

	// -----------------------------------------------------------------------------------------------------
	public bool HaveAchievement(string id)
	{
		Achievement achievement = GetAchievement(id);

		if(null == achievement)
		{
			// A missing id reads as not received, with a warning.
			Debug.LogWarning("Missing achievement in save game " + id);
			return false;
		}

		return achievement.m_received;
	}

	// -----------------------------------------------------------------------------------------------------
	public void GiveAchievement(string id)
	{
		Achievement achievement = GetAchievement(id);

		if(null == achievement)
		{
			Debug.LogWarning("Missing achievement in save game " + id);
			return;
		}

		// The save is marked dirty only when the flag actually changes, so granting the same
		// achievement again does not set m_dirty.
		if(!achievement.m_received)
		{
			achievement.m_received = true;
			m_dirty = true;
		}
	}

	// -----------------------------------------------------------------------------------------------------
	public void GiveAchievements(string[] ids)
	{
		foreach(string id in ids)
		{
			GiveAchievement(id);
		}
	}

	// -----------------------------------------------------------------------------------------------------
	public void DebugAllAchievements()
	{
		foreach( Achievement achievement in m_achievements )
		{
			achievement.m_received = true;
		}

		m_dirty = true;
	}

	// -----------------------------------------------------------------------------------------------------
	public void DebugResetAchievements()
	{
		foreach( Achievement achievement in m_achievements )
		{
			achievement.m_received = false;
		}

		m_dirty = true;
	}

	// -----------------------------------------------------------------------------------------------------
	public ArrayList GetAchievementsReceived()
	{
		// This returns the ids of received achievements as strings, in array order.
		ArrayList receivedIDs = new ArrayList();

		foreach( Achievement achievement in m_achievements )
		{
			if(achievement.m_received)
				receivedIDs.Add(achievement.m_id);
		}

		return receivedIDs;
	}

	[System.Serializable]
	public class Leaderboard
	{
		/// <summary>
		/// This id is matched against the id passed to ReportScore.
		/// </summary>
		public string m_id = string.Empty;

		// Leaderboards are in descanding order, so initialise to -1 so that
		// score 0 is sortable in the right order.
		public int m_score = -1;
	}
}
