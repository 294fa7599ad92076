/*
 * Holds one player's saved progress (levels, vehicles, upgrades, credits, settings and one-time UI
 * flags) and moves it to and from a binary stream. Save writes three version ints, every record,
 * the flags, the device identifier and a digest of the text CalcHashStringInput builds. Load reads
 * the same layout starting after the version ints, and returns null on the first value that fails
 * its check. UpdateFrom copies a SaveGame_1_1_15313 into this layout, and Resolve merges a second
 * instance of this class by keeping the larger progress of each entry. The name-keyed methods
 * change state and set m_dirty; Save clears it, so IsDirty reports whether changes are pending.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class SaveGame_1_1_15474
{

// Update version number in GetVersion when changing any of these
// They should be incremented in this order
#pragma warning disable 414
	private int m_releaseVersion = 1;
	private int m_majorVersion = 1; // When major changes are made to the game
	private int m_minorVersion = 15474;  // increments with each post public release
#pragma warning restore 414

	/// <summary>
	/// One level's progress. Outside the Debug methods the status only moves up, and m_highscore
	/// uses -1 for "no score posted", which HasLevelBeenCompleted and HasEveryLevelBeenCompleted
	/// test for.
	/// </summary>
	[Serializable]
	public class LevelDef
	{
		public string m_levelName;
		public LevelStatus m_levelStatus = LevelStatus.Locked;
		/// <summary>
		/// Load and UpdateFrom reject any value below this -1 marker.
		/// </summary>
		public int m_highscore = -1;

		/// <summary>
		/// A Played level is left alone, so unlocking never demotes it; Hidden, Locked and Unlocked
		/// all end as Unlocked.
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
		/// Stores any score above the current best, but reports newHighScore only when that score
		/// is also above zero. Example: best -1 and score 0 → m_highscore becomes 0, so the level
		/// now counts as completed, while newHighScore is false. Best 120 and score 90 → nothing
		/// changes and highscore returns 120.
		/// </summary>
		public void PostScore(int score, out bool newHighScore, out int highscore)
		{
			if (score > m_highscore)
			{
				newHighScore = (score > 0); // hackey, but we want misfires to be non-highscore events.
				m_highscore = score;
			}
			else
			{
				newHighScore = false;
			}
			highscore = m_highscore;
		}

		/// <summary>
		/// Resetting the score to -1 as well makes the level read as not completed.
		/// </summary>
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
		/// Only Locked or Hidden rise to Unlocked; an Unlocked or Played level keeps its status,
		/// and the score is never touched.
		/// </summary>
		public void DebugUnlockLevel()
		{
			switch (m_levelStatus)
			{
			case LevelStatus.Locked:
			case LevelStatus.Hidden:
				m_levelStatus = LevelStatus.Unlocked;
				break;

			default:
				break;
			}
		}

		/// <summary>
		/// A score of 100000 is above zero, so the level counts as completed; on StadiumLevel15 it
		/// also passes the check Resolve uses to unhide Ambo.
		/// </summary>
		public void DebugGiveHugeScore()
		{
			m_levelStatus = LevelStatus.Played;
			m_highscore = 100000;
		}
	}

	/// <summary>
	/// One vehicle's ownership. GetCredits subtracts m_costWhenBought only while the vehicle is
	/// Unlocked or FinishedLevel, so Hidden and Locked vehicles cost nothing against the balance.
	/// </summary>
	[Serializable]
	public class VehicleDef
	{
		public string m_vehicleName;
		public int m_costWhenBought;
		public PurchaseStatus m_purchaseStatus = PurchaseStatus.Locked;

		/// <summary>
		/// Moves only Hidden to Locked. It never grants ownership, so the vehicle still has to be
		/// bought.
		/// </summary>
		public void Unhide()
		{
			if (m_purchaseStatus == PurchaseStatus.Hidden)
			{
				m_purchaseStatus = PurchaseStatus.Locked;
			}
		}

		/// <summary>
		/// Overwrites the cost rather than adding to it, and sets Unlocked whatever the prior
		/// status, so buying a FinishedLevel vehicle moves it back to Unlocked.
		/// </summary>
		public void Buy(int cost)
		{
			m_costWhenBought = cost;
			m_purchaseStatus = PurchaseStatus.Unlocked;
		}

		/// <summary>
		/// Hidden or Locked is only logged, and FinishedLevel is still set;
		/// FinishedLevelWithVehicle calls this only on Unlocked vehicles.
		/// </summary>
		public void FinishedLevel()
		{
			if ((m_purchaseStatus == PurchaseStatus.Hidden) || (m_purchaseStatus == PurchaseStatus.Locked))
			{
				Debug.LogError("VehicleDef.FinishedLevel() called when " + m_purchaseStatus);
			}
			m_purchaseStatus = PurchaseStatus.FinishedLevel;
		}

		/// <summary>
		/// FinishedLevel counts as owned, so a vehicle keeps ownership after it finishes a level.
		/// </summary>
		public bool IsUnlocked()
		{
			return ((m_purchaseStatus == PurchaseStatus.Unlocked) ||
			        (m_purchaseStatus == PurchaseStatus.FinishedLevel));
		}

		public bool IsHidden()
		{
			return (m_purchaseStatus == PurchaseStatus.Hidden);
		}

		/// <summary>
		/// Zeroes the cost too, and a later Buy records a fresh one.
		/// </summary>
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

	/// <summary>
	/// A consumable upgrade. Outside the Debug methods m_purchasedCount and m_usedCount only grow,
	/// and the stock on hand is their difference. GetCredits subtracts m_totalPurchaseCost whatever
	/// the status.
	/// </summary>
	[Serializable]
	public class UpgradeDef
	{
		public string m_upgradeName;
		public PurchaseStatus m_purchaseStatus = PurchaseStatus.Locked;
		public int m_purchasedCount;
		public int m_totalPurchaseCost;
		public int m_usedCount;

		/// <summary>
		/// Adds to the count and cost rather than replacing them. Example: two Buy(3, 30) calls
		/// leave 6 purchased and 60 spent.
		/// </summary>
		public void Buy(int amount, int cost)
		{
			m_purchaseStatus = PurchaseStatus.Unlocked;
			m_purchasedCount += amount;
			m_totalPurchaseCost += cost;
		}

		public bool IsHidden()
		{
			return (m_purchaseStatus == PurchaseStatus.Hidden);
		}

		public bool IsLocked()
		{
			return (m_purchaseStatus == PurchaseStatus.Locked);
		}

		/// <summary>
		/// Returns 0 for Hidden or Locked whatever the counters hold. Otherwise the result is
		/// purchased minus used, e.g. 6 − 4 = 2; a negative difference is logged but still
		/// returned.
		/// </summary>
		public int GetCount()
		{
			if ((m_purchaseStatus == PurchaseStatus.Hidden) || (m_purchaseStatus == PurchaseStatus.Locked))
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
		/// Both checks only log. The used count is incremented regardless, so consuming past the
		/// stock drives GetCount below zero.
		/// </summary>
		public void Consume()
		{
			if ((m_purchaseStatus == PurchaseStatus.Hidden) || (m_purchaseStatus == PurchaseStatus.Locked))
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
		/// These three Debug resets zero every counter, so the upgrade's spend no longer counts in
		/// GetCredits.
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

	/// <summary>
	/// Values are ordered by progress and stored as ints by Save. Resolve merges them with
	/// Mathf.Max over these ints, so renumbering or reordering changes both the saved data and the
	/// merge results.
	/// </summary>
	public enum LevelStatus
	{
		Hidden = 0,
		Locked = 1,
		Unlocked = 2,
		Played = 3,
	}

	/// <summary>
	/// The ordering rule of LevelStatus applies here too. Load and UpdateFrom accept FinishedLevel
	/// for vehicles but only Hidden, Locked and Unlocked for upgrades.
	/// </summary>
	public enum PurchaseStatus
	{
		Hidden = 0,
		Locked = 1,
		Unlocked = 2,
		FinishedLevel = 3,
	}

	/// <summary>
	/// Entries in all three arrays are found by name with a linear scan. Load and UpdateFrom fill
	/// them, and the methods here read Length or iterate them without null checks.
	/// </summary>
	public LevelDef[] m_levels;
	public VehicleDef[] m_vehicles;
	public UpgradeDef[] m_upgrades;
	/// <summary>
	/// Lifetime credits granted. Spending is not deducted here; GetCredits derives the spendable
	/// balance from this total.
	/// </summary>
	public int m_totalCredits;
	/// <summary>
	/// These defaults hold until Load, UpdateFrom or a Store call replaces them, and Resolve falls
	/// back to the first two names.
	/// </summary>
	public string m_lastLevelLoaded = "StadiumLevelIntro";
	public string m_lastVehicleUsed = "PickupTruck";
	/// <summary>
	/// Only GetLanguage and SetLanguage touch this. It is not written by Save, read by Load or part
	/// of the hash text, and SetLanguage does not set m_dirty.
	/// </summary>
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
	/// <summary>
	/// Neither Save nor Load carries this count or m_freeCreditsTapped, so both start fresh on each
	/// new instance.
	/// </summary>
	private int m_adViewCount = 0;
	private bool m_rateUsTapped = false;
	private bool m_feedbackTapped = false;
	private bool m_directorTapped = false;
	private bool m_freeCreditsTapped = false;
	private bool m_madeIAP = false;
	/// <summary>
	/// -1 is a sentinel: once it is set, AddGameTime stops adding, Resolve keeps it and
	/// GetGameTimeMins returns -1.
	/// </summary>
	private float m_gameTime = 0.0f;
	/// <summary>
	/// Every mutator that reports a change sets this, and so does Resolve; only the end of Save
	/// clears it.
	/// </summary>
	private bool m_dirty = false;

	// variables to store state for intro sequences, in case the app
	// is suspended at the wrong point. If the app is suspended during
	// an intro sequence, the intro might not be played to completion
	// and we need to store that to check at startup
	private string m_toSaveLastLevelLoaded = "StadiumLevelIntro";
	/// <summary>
	/// Each Store(value) call writes both the live field and its m_toSave copy. Load and Resolve
	/// change only the live fields, so afterwards the copies can still hold their defaults, and the
	/// parameterless Store overloads would then write those copies back into the live fields.
	/// </summary>
	private string m_toSaveLastVehicleUsed = "PickupTruck";
	private bool m_toSaveMPH = true;
	private bool m_toSaveSoundOn = true;

	/// <summary>
	/// Logs the exact text whose digest Save writes.
	/// </summary>
	public void DebugDump()
	{
		// there is a "device id" appended to the CalcHashStringInput result
		Debug.Log(CalcHashStringInput());
	}

	/// <summary>
	/// Builds one line per field in the order Save writes them, covering every field Save writes
	/// before the digest, so a change to any of them alters the text. Enum values appear by name,
	/// such as "Played", rather than as the ints Save stores, so renaming an enum member also
	/// changes the text. A field added to Save but not here stays out of the digest.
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

		hashString += "Total credits = $" + m_totalCredits + "\n";
		hashString += "Last level loaded = " + m_lastLevelLoaded + "\n";
		hashString += "Last vehicle used = " + m_lastVehicleUsed + "\n";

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
		hashString += "Rate Us Tapped = " + m_rateUsTapped + "\n";
		hashString += "Feedback Tapped = " + m_feedbackTapped + "\n";
		hashString += "Director Tapped = " + m_directorTapped + "\n";
		hashString += "Made IAP = " + m_madeIAP + "\n";
		hashString += "Game Time = " + m_gameTime + "\n";
		// Read at call time, so the same progress produces different text on another device.
		hashString += "Device ID = " + SystemInfo.deviceUniqueIdentifier + "\n";
		return hashString;
	}

	/// <summary>
	/// Reads fields in Save's order but begins at the levels count, so the reader must already be
	/// past the three version ints. The device identifier and digest that Save writes last are left
	/// unread. Each section is checked as it is read, and the first failure logs and returns null,
	/// discarding the partly built object.
	/// </summary>
	public static SaveGame_1_1_15474 Load(BinaryReader reader)
	{
		SaveGame_1_1_15474 saveGame = new SaveGame_1_1_15474();

		// Zero or negative counts abort the load; a positive count is used as the array size.
		int levelsCount = reader.ReadInt32();
		if (0 >= levelsCount)
		{
			Debug.LogError("Invalid number of levels found when loading save game!");
			return null;
		}
		saveGame.m_levels = new LevelDef[levelsCount];
		for (int i = 0; i < levelsCount; i++)
		{
			LevelDef levelDef = new LevelDef();
			levelDef.m_levelName = reader.ReadString();
			// The int is cast before it is checked, so an out-of-range value such as 7 is caught
			// by the four comparisons below rather than by the cast.
			levelDef.m_levelStatus = (LevelStatus) reader.ReadInt32();
			if ((levelDef.m_levelStatus != LevelStatus.Hidden) &&
			    (levelDef.m_levelStatus != LevelStatus.Locked) &&
			    (levelDef.m_levelStatus != LevelStatus.Unlocked) &&
			    (levelDef.m_levelStatus != LevelStatus.Played))
			{
				Debug.LogError("Unknown LevelStatus!");
				return null;
			}
			levelDef.m_highscore = reader.ReadInt32();
			// -1 is allowed as the no-score marker; -2 or lower fails.
			if (-1 > levelDef.m_highscore)
			{
				Debug.LogError("Highscore less than -1!");
				return null;
			}
			saveGame.m_levels[i] = levelDef;
		}

		int vehiclesCount = reader.ReadInt32();
		if (0 >= vehiclesCount)
		{
			Debug.LogError("Invalid number of vehicles found when loading save game!");
			return null;
		}
		saveGame.m_vehicles = new VehicleDef[vehiclesCount];
		for (int i = 0; i < vehiclesCount; i++)
		{
			VehicleDef vehicleDef = new VehicleDef();
			vehicleDef.m_vehicleName = reader.ReadString();
			vehicleDef.m_purchaseStatus = (PurchaseStatus) reader.ReadInt32();
			if ((vehicleDef.m_purchaseStatus != PurchaseStatus.Hidden) &&
			    (vehicleDef.m_purchaseStatus != PurchaseStatus.Locked) &&
			    (vehicleDef.m_purchaseStatus != PurchaseStatus.Unlocked) &&
			    (vehicleDef.m_purchaseStatus != PurchaseStatus.FinishedLevel))
			{
				Debug.LogError("Unknown PurchaseStatus!");
				return null;
			}
			vehicleDef.m_costWhenBought = reader.ReadInt32();
			saveGame.m_vehicles[i] = vehicleDef;
		}

		int upgradesCount = reader.ReadInt32();
		if (0 >= upgradesCount)
		{
			Debug.LogError("Invalid number of upgrades found when loading save game!");
			return null;
		}
		saveGame.m_upgrades = new UpgradeDef[upgradesCount];
		for (int i = 0; i < upgradesCount; i++)
		{
			UpgradeDef upgradeDef = new UpgradeDef();
			upgradeDef.m_upgradeName = reader.ReadString();
			// Unlike the vehicle check, an upgrade stored as FinishedLevel (3) fails here.
			upgradeDef.m_purchaseStatus = (PurchaseStatus) reader.ReadInt32();
			if ((upgradeDef.m_purchaseStatus != PurchaseStatus.Hidden) &&
			    (upgradeDef.m_purchaseStatus != PurchaseStatus.Locked) &&
			    (upgradeDef.m_purchaseStatus != PurchaseStatus.Unlocked))
			{
				Debug.LogError("Unknown PurchaseStatus!");
				return null;
			}
			// Counts and cost are taken as stored, with no range checks.
			upgradeDef.m_purchasedCount = reader.ReadInt32();
			upgradeDef.m_totalPurchaseCost = reader.ReadInt32();
			upgradeDef.m_usedCount = reader.ReadInt32();
			saveGame.m_upgrades[i] = upgradeDef;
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
		// The name must match a vehicle just loaded that is Unlocked or FinishedLevel, so this
		// check has to stay after the vehicle section.
		if (!saveGame.IsVehicleOwned(saveGame.m_lastVehicleUsed))
		{
			Debug.LogError("Invalid m_lastVehicleUsed " + saveGame.m_lastVehicleUsed + " found when loading save game!");
			return null;
		}

		// Fourteen booleans and then one float, in exactly the order Save writes them; reordering
		// either side misreads every existing file.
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
		saveGame.m_rateUsTapped = reader.ReadBoolean();
		saveGame.m_feedbackTapped = reader.ReadBoolean();
		saveGame.m_directorTapped = reader.ReadBoolean();
		saveGame.m_madeIAP = reader.ReadBoolean();
		saveGame.m_gameTime = reader.ReadSingle();

		return saveGame;
	}

	/// <summary>
	/// Copies an older-format instance into this one field by field and checks statuses and scores
	/// the way Load does. A false return can come after some fields are already overwritten, which
	/// leaves the instance partly updated. m_dirty is not touched.
	/// </summary>
	public bool UpdateFrom(SaveGame_1_1_15313 oldSaveGame)
	{
		// credits
		m_totalCredits = oldSaveGame.m_totalCredits;
		if (0 > m_totalCredits)
		{
			Debug.LogError("Credits less than 0!");
			return false;
		}
		m_lastLevelLoaded = oldSaveGame.m_lastLevelLoaded;
		m_lastVehicleUsed = oldSaveGame.m_lastVehicleUsed;

		// levels
		int levelsCount = oldSaveGame.m_levels.Length;
		m_levels = new LevelDef[levelsCount];
		for (int i = 0; i < levelsCount; i++)
		{
			LevelDef levelDef = new LevelDef();
			SaveGame_1_1_15313.LevelDef oldLevelDef = oldSaveGame.m_levels[i];
			levelDef.m_levelName = oldLevelDef.m_levelName;
			// The cast maps by numeric value, not by name, so the old and new status numbering
			// must match.
			levelDef.m_levelStatus = (LevelStatus) oldLevelDef.m_levelStatus;
			if ((levelDef.m_levelStatus != LevelStatus.Hidden) &&
			    (levelDef.m_levelStatus != LevelStatus.Locked) &&
			    (levelDef.m_levelStatus != LevelStatus.Unlocked) &&
			    (levelDef.m_levelStatus != LevelStatus.Played))
			{
				Debug.LogError("Unknown LevelStatus!");
				return false;
			}
			levelDef.m_highscore = oldLevelDef.m_highscore;
			if (-1 > levelDef.m_highscore)
			{
				Debug.LogError("Highscore less than -1!");
				return false;
			}
			m_levels[i] = levelDef;
		}

		// vehicles
		int vehiclesCount = oldSaveGame.m_vehicles.Length;
		m_vehicles = new VehicleDef[vehiclesCount];
		for (int i = 0; i < vehiclesCount; i++)
		{
			VehicleDef vehicleDef = new VehicleDef();
			SaveGame_1_1_15313.VehicleDef oldVehicleDef = oldSaveGame.m_vehicles[i];
			string vehicleName = oldVehicleDef.m_vehicleName;
			vehicleDef.m_vehicleName = vehicleName;
			vehicleDef.m_purchaseStatus = (PurchaseStatus) oldVehicleDef.m_purchaseStatus;
			if ((vehicleDef.m_purchaseStatus != PurchaseStatus.Hidden) &&
			    (vehicleDef.m_purchaseStatus != PurchaseStatus.Locked) &&
			    (vehicleDef.m_purchaseStatus != PurchaseStatus.Unlocked) &&
			    (vehicleDef.m_purchaseStatus != PurchaseStatus.FinishedLevel))
			{
				Debug.LogError("Unknown PurchaseStatus!");
				return false;
			}
			vehicleDef.m_costWhenBought = oldVehicleDef.m_costWhenBought;
			m_vehicles[i] = vehicleDef;
		}

		// upgrades
		int upgradesCount = oldSaveGame.m_upgrades.Length;
		m_upgrades = new UpgradeDef[upgradesCount];
		for (int i = 0; i < upgradesCount; i++)
		{
			UpgradeDef upgradeDef = new UpgradeDef();
			SaveGame_1_1_15313.UpgradeDef oldUpgradeDef = oldSaveGame.m_upgrades[i];
			upgradeDef.m_upgradeName = oldUpgradeDef.m_upgradeName;
			upgradeDef.m_purchaseStatus = (PurchaseStatus) oldUpgradeDef.m_purchaseStatus;
			if ((upgradeDef.m_purchaseStatus != PurchaseStatus.Hidden) &&
			    (upgradeDef.m_purchaseStatus != PurchaseStatus.Locked) &&
			    (upgradeDef.m_purchaseStatus != PurchaseStatus.Unlocked))
			{
				Debug.LogError("Unknown PurchaseStatus!");
				return false;
			}
			upgradeDef.m_purchasedCount = oldUpgradeDef.m_purchasedCount;
			upgradeDef.m_totalPurchaseCost = oldUpgradeDef.m_totalPurchaseCost;
			upgradeDef.m_usedCount = oldUpgradeDef.m_usedCount;
			m_upgrades[i] = upgradeDef;
		}

		// flags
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
		// Rate-us is reset rather than copied. The lines below force m_madeIAP to true and
		// m_gameTime to the -1 sentinel, which stops AddGameTime for a migrated player.
		m_rateUsTapped = false;
		m_feedbackTapped = oldSaveGame.GetFeedbackTapped();
		m_directorTapped = oldSaveGame.GetDirectorTapped();
		m_madeIAP = true; // the iOS hack that wasn't a hack
		m_gameTime = -1.0f; // as above

		return true;
	}

	/// <summary>
	/// Writes the version ints, each array prefixed by its length, credits, the last level and
	/// vehicle names, fourteen flags, game time, the device identifier and finally the digest, then
	/// clears m_dirty. All three arrays must be non-null.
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
			writer.Write((int) levelDef.m_levelStatus);
			writer.Write(levelDef.m_highscore);
		}

		writer.Write(m_vehicles.Length);
		foreach (VehicleDef vehicleDef in m_vehicles)
		{
			writer.Write(vehicleDef.m_vehicleName);
			writer.Write((int) vehicleDef.m_purchaseStatus);
			writer.Write(vehicleDef.m_costWhenBought);
		}

		writer.Write(m_upgrades.Length);
		foreach (UpgradeDef upgradeDef in m_upgrades)
		{
			writer.Write(upgradeDef.m_upgradeName);
			writer.Write((int) upgradeDef.m_purchaseStatus);
			writer.Write(upgradeDef.m_purchasedCount);
			writer.Write(upgradeDef.m_totalPurchaseCost);
			writer.Write(upgradeDef.m_usedCount);
		}

		writer.Write(m_totalCredits);
		writer.Write(m_lastLevelLoaded);
		writer.Write(m_lastVehicleUsed);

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
		writer.Write(m_rateUsTapped);
		writer.Write(m_feedbackTapped);
		writer.Write(m_directorTapped);
		writer.Write(m_madeIAP);
		writer.Write(m_gameTime);
		writer.Write(SystemInfo.deviceUniqueIdentifier);
		// The digest is computed from the in-memory fields at this moment, so it covers the values
		// just written.
		writer.Write(Utils.Md5Sum(CalcHashStringInput()));

		m_dirty = false;
	}

	/// <summary>
	/// Merges another copy of the same save into this one. Progress and statuses take the larger
	/// value, one-time flags are OR'd, and units, sound and control layout take the other copy's
	/// values. Entries only the other copy has are skipped with a warning, and entries only this
	/// copy has stay as they are.
	/// </summary>
	public void Resolve(SaveGame_1_1_15474 otherSaveGame)
	{
		// Takes the larger lifetime total, not the sum. Example: 800 here and 1000 there → 1000.
		m_totalCredits = Mathf.Max(otherSaveGame.m_totalCredits,m_totalCredits);

		m_dirty = true;

		foreach (LevelDef theirLevelDef in otherSaveGame.m_levels)
		{
			LevelDef myLevelDef = GetLevelDef(theirLevelDef.m_levelName);
			if (myLevelDef == null)
			{
				Debug.LogWarning("Ignoring unknown level " + theirLevelDef.m_levelName);
				continue;
			}

			// Max over the enum ints: Unlocked (2) here and Played (3) there → Played.
			myLevelDef.m_levelStatus = (LevelStatus) Mathf.Max((int) theirLevelDef.m_levelStatus, (int) myLevelDef.m_levelStatus);
			myLevelDef.m_highscore = Mathf.Max(theirLevelDef.m_highscore, myLevelDef.m_highscore);
		}

		foreach (VehicleDef theirVehicleDef in otherSaveGame.m_vehicles)
		{
			VehicleDef myVehicleDef = GetVehicleDef(theirVehicleDef.m_vehicleName);
			if (myVehicleDef == null)
			{
				Debug.LogWarning("Ignoring unknown vehicle " + theirVehicleDef.m_vehicleName);
				continue;
			}

			// Cost follows status. If the other copy is further along, its cost comes with it; if
			// both own the vehicle, the cheaper cost is kept. Example: mine Unlocked at 500 and
			// theirs FinishedLevel at 300 → FinishedLevel at 300; both Unlocked at 500 and 300 →
			// 300; theirs Locked → mine is unchanged.
			if (theirVehicleDef.m_purchaseStatus > myVehicleDef.m_purchaseStatus)
			{
				myVehicleDef.m_costWhenBought = theirVehicleDef.m_costWhenBought;
			}
			else if ((theirVehicleDef.IsUnlocked()) &&
			         (myVehicleDef.IsUnlocked()))
			{
				myVehicleDef.m_costWhenBought = Mathf.Min(theirVehicleDef.m_costWhenBought, myVehicleDef.m_costWhenBought);
			}
			myVehicleDef.m_purchaseStatus = (PurchaseStatus) Mathf.Max((int) theirVehicleDef.m_purchaseStatus, (int) myVehicleDef.m_purchaseStatus);
		}

		foreach (UpgradeDef theirUpgradeDef in otherSaveGame.m_upgrades)
		{
			UpgradeDef myUpgradeDef = GetUpgradeDef(theirUpgradeDef.m_upgradeName);
			if (myUpgradeDef == null)
			{
				Debug.LogWarning("Unknown upgrade!");
				continue;
			}
			myUpgradeDef.m_purchaseStatus = (PurchaseStatus) Mathf.Max((int) theirUpgradeDef.m_purchaseStatus, (int) myUpgradeDef.m_purchaseStatus);
			// Count and cost move together from whichever copy bought more, while the used count
			// takes its own max. Example: mine 5 bought for 50 with 2 used, theirs 3 bought with 4
			// used → 5, 50 and 4, so GetCount gives 1.
			if (theirUpgradeDef.m_purchasedCount > myUpgradeDef.m_purchasedCount)
			{
				myUpgradeDef.m_purchasedCount = theirUpgradeDef.m_purchasedCount;
				myUpgradeDef.m_totalPurchaseCost = theirUpgradeDef.m_totalPurchaseCost;
			}
			myUpgradeDef.m_usedCount = Mathf.Max(theirUpgradeDef.m_usedCount, myUpgradeDef.m_usedCount);
		}

		// Runs after the level merge so the check sees merged statuses. A hidden, locked or
		// unknown name falls back to the intro level, because GetLevelStatus returns Hidden for
		// unknown names.
		m_lastLevelLoaded = otherSaveGame.m_lastLevelLoaded;
		LevelStatus level = GetLevelStatus(m_lastLevelLoaded);
		if ((LevelStatus.Hidden == level) || (LevelStatus.Locked == level))
		{
			m_lastLevelLoaded = "StadiumLevelIntro";
		}

		// Falls back to the default truck when the merged vehicles don't have the other copy's
		// choice as owned.
		m_lastVehicleUsed = otherSaveGame.m_lastVehicleUsed;
		if (!IsVehicleOwned(m_lastVehicleUsed))
		{
			m_lastVehicleUsed = "PickupTruck";
		}

		// A positive score here only moves the vehicle from Hidden to Locked; it is not bought.
		if (0 < GetLevelHighscore("StadiumLevel15"))
		{
			UnhideVehicle("Ambo");
		}

		m_mph = otherSaveGame.m_mph;
		m_soundOn = otherSaveGame.m_soundOn;
		m_switchedAccBrakePos = otherSaveGame.m_switchedAccBrakePos;
		m_helpScreenViewed = m_helpScreenViewed ||otherSaveGame.m_helpScreenViewed;
		m_creditsViewed = m_creditsViewed || otherSaveGame.m_creditsViewed;
		m_achievementsViewed = m_achievementsViewed || otherSaveGame.m_achievementsViewed;
		m_leaderboardsViewed = m_leaderboardsViewed || otherSaveGame.m_leaderboardsViewed;
		m_OBDELIAWebPageViewed = m_OBDELIAWebPageViewed || otherSaveGame.m_OBDELIAWebPageViewed;
		m_twitterViewed = m_twitterViewed || otherSaveGame.m_twitterViewed;
		m_FBViewed = m_FBViewed || otherSaveGame.m_FBViewed;
		m_rateUsTapped = m_rateUsTapped || otherSaveGame.m_rateUsTapped;
		m_feedbackTapped = m_feedbackTapped || otherSaveGame.m_feedbackTapped;
		m_directorTapped = m_directorTapped || otherSaveGame.m_directorTapped;
		m_madeIAP = m_madeIAP || otherSaveGame.m_madeIAP;

		// If either copy holds the -1 sentinel, the sentinel wins over any playtime; otherwise the
		// longer time is kept.
		if ((-1.0f == m_gameTime) ||
		    (-1.0f == otherSaveGame.m_gameTime))
		{
			m_gameTime = -1.0f; // user has done iOS survey
		}
		else
		{
			m_gameTime = Mathf.Max(m_gameTime,otherSaveGame.m_gameTime);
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
	/// Unknown names read as Hidden, the same answer as a hidden level.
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
	/// Completed means any score has been posted, even 0. An unknown name gets -1 from
	/// GetLevelHighscore and so returns false.
	/// </summary>
	public bool HasLevelBeenCompleted(string levelName)
	{
		return (-1 != GetLevelHighscore(levelName));
	}
	
	public bool HasLevelBeenPlayed(string levelName)
	{
		LevelDef levelDef = GetLevelDef(levelName);
		if (levelDef == null)
		{
			return false;
		}
		return (LevelStatus.Played == levelDef.m_levelStatus);
	}

	/// <summary>
	/// An empty level array returns true.
	/// </summary>
	public bool HasEveryLevelBeenCompleted()
	{
		foreach (LevelDef levelDef in m_levels)
		{
			if (-1 == levelDef.m_highscore)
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
			if (vehicleDef.m_purchaseStatus != PurchaseStatus.Hidden)
			{
				++count;
			}
		}
		return count;
	}

	/// <summary>
	/// Unknown names return false here, while GetVehiclePurchaseStatus reports them as Hidden.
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

	/// <summary>
	/// Owned covers both Unlocked and FinishedLevel. Load, Resolve and StoreLastVehicleUsed use
	/// this check for the last vehicle.
	/// </summary>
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
	/// Requires exactly Unlocked; any other status returns false.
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
	/// An unknown name logs an error and returns false. IsUpgradeLocked does the same, and
	/// GetUpgradeCount returns 0.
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
	/// Derives the spendable balance on each call instead of storing it: lifetime credits, minus
	/// the cost of each owned vehicle, minus every upgrade's accumulated cost. Example: 1000 total,
	/// one Unlocked vehicle at 300, a Locked one at 200 and upgrades costing 50 → 650.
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

	public float GetGameTime()
	{
		return m_gameTime;
	}

	/// <summary>
	/// Floors the time divided by 60, e.g. 150 → 2; the -1 sentinel is returned directly.
	/// </summary>
	public int GetGameTimeMins()
	{
		if (-1.0f == m_gameTime)
		{
			return -1;
		}
		return Mathf.FloorToInt(m_gameTime / 60.0f);
	}

	public bool HasVehicleFinishedALevel(string vehicleName)
	{
		foreach (VehicleDef vehicleDef in m_vehicles)
		{
			if (vehicleName == vehicleDef.m_vehicleName)
			{
				return (PurchaseStatus.FinishedLevel == vehicleDef.m_purchaseStatus);
			}
		}
		Debug.LogError("Failed to find vehicle " + vehicleName);
		return false;
	}

	/// <summary>
	/// Returns true and sets m_dirty only on the Unlocked → FinishedLevel step. A vehicle that is
	/// already FinishedLevel, Locked or Hidden returns false with no change, and an unknown name
	/// logs an error.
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
	/// The outs start at false and 0 and are overwritten on a match. For an unknown level nothing
	/// is stored, yet the caller is told it is a new high score equal to score.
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
	/// There is no early return, so every entry with this name is updated, unlike the vehicle and
	/// upgrade methods that stop at the first match. An unknown name does nothing and logs nothing.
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

	/// <summary>
	/// Sets Played from any status, Hidden or Locked included, and like UnlockLevel it updates
	/// every entry with the name.
	/// </summary>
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

	/// <summary>
	/// The cost recorded here is what GetCredits later subtracts; the balance is not checked.
	/// </summary>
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
	/// Grants amount of each upgrade at zero cost, so stock rises while GetCredits is unchanged.
	/// </summary>
	public void UnlockUpgrades(string[] upgrades, int amount)
	{
		foreach (string upgrade in upgrades)
		{
			BuyUpgrade(upgrade, amount, 0);
		}
	}

	/// <summary>
	/// Adds to both stock and spend through UpgradeDef.Buy; the balance is not checked here.
	/// </summary>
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

	/// <summary>
	/// Lowers the stock by raising the used count, while the purchase cost stays counted in
	/// GetCredits.
	/// </summary>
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

	/// <summary>
	/// Raises the lifetime total that GetCredits starts from; purchases are recorded as costs
	/// rather than taken off here.
	/// </summary>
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
	/// Sets m_dirty when either the live or the m_toSave copy differs, so the call also aligns a
	/// pair that Load or Resolve left unequal.
	/// </summary>
	public void StoreLastLevelLoaded(string levelName)
	{
		if ((m_lastLevelLoaded != levelName) ||
		    (m_toSaveLastLevelLoaded != levelName))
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
	/// A vehicle that isn't owned is ignored without a log, so this path never stores a name that
	/// Load's ownership check would reject.
	/// </summary>
	public void StoreLastVehicleUsed(string vehicleName)
	{
		if (IsVehicleOwned(vehicleName) &&
		    ((m_lastVehicleUsed != vehicleName) ||
		     (m_toSaveLastVehicleUsed != vehicleName)))
		{
			m_lastVehicleUsed = vehicleName;
			m_toSaveLastVehicleUsed = vehicleName;
			m_dirty = true;
		}
	}

	public void StoreMPH()
	{
		StoreMPH(m_toSaveMPH);
	}

	public void StoreMPH(bool mph)
	{
		if ((mph != m_mph) ||
		    (mph != m_toSaveMPH))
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
		if ((soundOn != m_soundOn) ||
		    (soundOn != m_toSaveSoundOn))
		{
			m_soundOn = soundOn;
			m_toSaveSoundOn = soundOn;
			m_dirty = true;
		}
	}

	/// <summary>
	/// Returns true only on the first call; later calls change nothing and leave m_dirty alone. The
	/// other Set...Viewed and Set...Tapped methods and SetMadeIAP behave the same way.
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

	/// <summary>
	/// Returns the count after incrementing it, e.g. 1 on the first call; the count restarts with
	/// each new instance.
	/// </summary>
	public int SetAdViewed()
	{
		m_adViewCount++;
		m_dirty = true;

		return m_adViewCount;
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

	public void AddGameTime(float time)
	{
		if (-1.0f != m_gameTime) // User has done iOS survey, no more game time
		{
			m_gameTime += time;
			m_dirty = true;
		}
	}

	/// <summary>
	/// Upgrades are hidden rather than locked. Every vehicle ends Locked, so
	/// IsVehicleOwned(m_lastVehicleUsed) is false until one is bought.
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

		m_dirty = true;
	}

	/// <summary>
	/// Buy(0) owns every vehicle, Hidden ones included, at zero cost, and DebugUnlock zeroes
	/// upgrade counts and spend, so GetCredits returns the full lifetime total. Levels already
	/// Unlocked or Played keep their scores.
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
				return;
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
		if (null != upgradeDef)
		{
			upgradeDef.DebugLock();
			return;
		}
		Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");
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
	/// These three private lookups return the first entry whose name matches, or null on a miss;
	/// Resolve and HasLevelBeenPlayed test for that null.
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

	public void SetLanguage(string language)
	{
		m_language = language;
	}
}
