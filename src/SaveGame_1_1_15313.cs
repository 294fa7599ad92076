/*
 * Holds one player's progress for this save layout: each level's status and best score, each
 * vehicle's purchase state and the price paid, each upgrade's stock, the credit total, options and
 * one-time markers. Load reads the binary layout that Save writes, field for field in the same
 * order, and returns null if any range check or the trailing hash of CalcHashStringInput fails.
 * UpdateFrom fills the same state from a SaveGame_0_0_14443 instead. Gameplay calls find entries
 * by name, change them and set m_dirty, which Save clears. Resolve merges a second copy into this
 * one.
 */
using UnityEngine;
using System;
using System.IO;

/// <summary>
/// Top-level save state; nested LevelDef, VehicleDef and UpgradeDef hold the per-item entries that
/// the arrays further down contain.
/// </summary>
[System.Serializable]
public class SaveGame_1_1_15313
{
    /// <summary>
    /// Save writes these three fields first, and they also open the hash text and the GetVersion
    /// string, but Load never reads them back from the stream.
    /// </summary>
    private int m_releaseVersion = 1;
    private int m_majorVersion = 1;
    private int m_minorVersion = 15313;

    /// <summary>
    /// Member order is part of the data: Save and Load store the int value, and Resolve merges two
    /// statuses by taking the larger int, so Hidden &lt; Locked &lt; Unlocked &lt; Played;
    /// reordering or inserting members changes how existing files are read and merged.
    /// </summary>
    public enum LevelStatus
    {
        Hidden,
        Locked,
        Unlocked,
        Played
    }

    /// <summary>
    /// As with LevelStatus, the int values are stored and compared, giving Hidden &lt; Locked &lt;
    /// Unlocked &lt; FinishedLevel; VehicleDef.IsUnlocked counts both Unlocked and FinishedLevel as
    /// owned.
    /// </summary>
    public enum PurchaseStatus
    {
        Hidden,
        Locked,
        Unlocked,
        FinishedLevel
    }

    /// <summary>
    /// One level's entry, found by m_levelName; the owning class searches the m_levels array
    /// linearly for it.
    /// </summary>
    [System.Serializable]
    public class LevelDef
    {
        public string m_levelName;
        public LevelStatus m_levelStatus = LevelStatus.Locked;
        /// <summary>
        /// -1 means no score has been posted: HasLevelBeenCompleted and HasEveryLevelBeenCompleted
        /// test against it, GetLevelHighscore returns it for unknown names, and Load and UpdateFrom
        /// reject anything below it.
        /// </summary>
        public int m_highscore = -1;

        public LevelDef() {}

        /// <summary>
        /// Moves Hidden or Locked to Unlocked but leaves Played alone, so unlocking a level that
        /// was already played does not lower its status.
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
        /// Any score above the stored one is kept, but only a positive score is reported as new;
        /// for example, stored -1 and score 0 stores 0 with newHighScore false, yet the level then
        /// counts as completed because 0 is not -1.
        /// </summary>
        public void PostScore(int score, out bool newHighScore, out int highscore)
        {
            if (score > m_highscore)
            {
                // If we have a score that is higher than 0, we have a new score. Otherwise, don't bother.
                newHighScore = (score > 0);

                m_highscore = score;
            }
            else
            {
                newHighScore = false;
            }

            highscore = m_highscore;
        }

        /// <summary>
        /// The debug setters below reset a level to a chosen status, with the score cleared back to
        /// -1 for the hide and lock cases.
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
        /// Only Hidden and Locked change; Unlocked and Played levels and all high scores stay as
        /// they are.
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
        /// Marks the level Played and stores a fixed high score, which also makes it count as
        /// completed.
        /// </summary>
        public void DebugGiveHugeScore()
        {
            m_levelStatus = LevelStatus.Played;
            m_highscore = 100000;
        }
    }

    /// <summary>
    /// One vehicle's entry, found by m_vehicleName in m_vehicles.
    /// </summary>
    [System.Serializable]
    public class VehicleDef
    {
        public string m_vehicleName;
        /// <summary>
        /// Price recorded by Buy; GetCredits subtracts it only while IsUnlocked is true, and
        /// Resolve chooses between two copies' values.
        /// </summary>
        public int m_costWhenBought;

        public PurchaseStatus m_purchaseStatus = PurchaseStatus.Locked;

        public VehicleDef() {}

        /// <summary>
        /// Moves Hidden to Locked only; a vehicle that is Locked, Unlocked or FinishedLevel keeps
        /// its status.
        /// </summary>
        public void Unhide()
        {
            if (m_purchaseStatus == PurchaseStatus.Hidden)
            {
                m_purchaseStatus = PurchaseStatus.Locked;
            }
        }

        /// <summary>
        /// Overwrites the cost and sets Unlocked unconditionally, so calling it on a FinishedLevel
        /// vehicle sets it back to Unlocked.
        /// </summary>
        public void Buy(int cost)
        {
            m_costWhenBought = cost;
            m_purchaseStatus = PurchaseStatus.Unlocked;
        }

        /// <summary>
        /// The error is only logged; the status becomes FinishedLevel whatever it was before.
        /// </summary>
        public void FinishedLevel()
        {
            if (m_purchaseStatus == PurchaseStatus.Hidden || m_purchaseStatus == PurchaseStatus.Locked)
            {
                Debug.LogError("VehicleDef.FinishedLevel() called when " + m_purchaseStatus);
            }

            m_purchaseStatus = PurchaseStatus.FinishedLevel;
        }

        public bool IsUnlocked()
        {
            return (m_purchaseStatus == PurchaseStatus.Unlocked || PurchaseStatus.FinishedLevel == m_purchaseStatus);
        }

        public bool IsHidden()
        {
            return PurchaseStatus.Hidden == m_purchaseStatus;
        }

        /// <summary>
        /// The debug resets also zero the recorded cost, so GetCredits stops subtracting it.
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
    /// One upgrade's entry: a stock that purchases raise and uses lower, found by m_upgradeName in
    /// m_upgrades.
    /// </summary>
    [System.Serializable]
    public class UpgradeDef
    {
        public string m_upgradeName;
        /// <summary>
        /// The available stock is purchased minus used (see GetCount), and m_totalPurchaseCost is
        /// what GetCredits subtracts, whatever the status.
        /// </summary>
        public int m_purchasedCount;
        public int m_totalPurchaseCost;
        public int m_usedCount;

        public PurchaseStatus m_purchaseStatus = PurchaseStatus.Locked;

        public UpgradeDef() {}

        /// <summary>
        /// Purchases accumulate rather than replace; for example, Buy(3, 150) twice gives a
        /// purchased count of 6 and a total cost of 300, with the status Unlocked.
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

        /// <summary>
        /// Hidden and Locked report 0 whatever the counters hold; otherwise purchased minus used,
        /// e.g. 6 purchased and 2 used gives 4. A negative result is logged and still returned.
        /// </summary>
        public int GetCount()
        {
            if (m_purchaseStatus == PurchaseStatus.Hidden || m_purchaseStatus == PurchaseStatus.Locked)
            {
                return 0;
            }

            int count = (m_purchasedCount - m_usedCount);

            if (0 > count)
            {
                Debug.LogError(m_upgradeName + " count less than zero!");
            }

            return count;
        }

        /// <summary>
        /// Both checks only log; the used count is incremented in every case, so consuming with no
        /// stock left makes GetCount negative.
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
        /// Each debug reset sets the status and zeroes all three counters, which also removes the
        /// upgrade's cost from GetCredits.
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
    /// The three arrays are filled by Load or UpdateFrom, and every name lookup scans them
    /// linearly. Most lookups stop at the first match, but UnlockLevel, PlayedLevel and
    /// DebugHideLevel change every entry with the name.
    /// </summary>
    public LevelDef[] m_levels;
    public VehicleDef[] m_vehicles;
    public UpgradeDef[] m_upgrades;
    /// <summary>
    /// Credits earned in total; spending is not subtracted here but derived in GetCredits from the
    /// recorded vehicle and upgrade costs.
    /// </summary>
    public int m_totalCredits;
    /// <summary>
    /// These defaults are also the names Resolve falls back to when the merged last level or
    /// vehicle is not usable.
    /// </summary>
    public string m_lastLevelLoaded = "StadiumLevelIntro";
    public string m_lastVehicleUsed = "PickupTruck";
    /// <summary>
    /// Read and written only through GetLanguage and SetLanguage.
    /// </summary>
    public string m_language = "N";
    /// <summary>
    /// Options and one-time markers. Save, Load, CalcHashStringInput and UpdateFrom each list them
    /// in one fixed order, and that order must match across all four.
    /// </summary>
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
    private bool m_rateUsTapped = false;
    private bool m_feedbackTapped = false;
    private bool m_directorTapped = false;
    private bool m_madeIAP = false;
    private float m_gameTime = 0f;

    // "dirty" flag. Set to true (dirty) whenever a change is made to the save game.
    // Set to false (clean) after saving.
    bool m_dirty = false;

    /// <summary>
    /// Shadow copies used by the Store methods: Store with an argument sets both the live field and
    /// this copy, and Store without one re-applies this copy. Load, UpdateFrom and Resolve don't
    /// touch them, so they keep these initial values until a Store call with an argument.
    /// </summary>
    private string m_toSaveLastLevelLoaded = "StadiumLevelIntro";
    private string m_toSaveLastVehicleUsed = "PickupTruck";
    private bool m_toSaveMPH = true;
    private bool m_toSaveSoundOn = true;

    /// <summary>
    /// Logs the exact text that is hashed, for comparing with a file whose hash check fails.
    /// </summary>
    public void DebugDump()
    {
        Debug.Log(CalcHashStringInput());
    }

    // Calculate the string to be hashed to create the md5 hash at the end of the save game.
    private string CalcHashStringInput()
    {
        // Builds one line per value. Enum statuses go in by member name and bools as True or
        // False, so renaming a member changes the hash of existing files even though Save stores
        // ints. Null arrays would throw here, so the arrays must be set first.
        var hashString = string.Empty;
        hashString += "v" + m_releaseVersion + "." + m_majorVersion + "." + m_minorVersion + "\n";
        hashString += "Num levels = " + m_levels.Length + "\n";
        foreach (var levelDef in m_levels)
        {
            hashString += levelDef.m_levelName + " " + levelDef.m_levelStatus + " " + levelDef.m_highscore + "\n";
        }
        hashString += "Num vehicles = " + m_vehicles.Length + "\n";
        foreach (var vehicleDef in m_vehicles)
        {
            hashString += vehicleDef.m_vehicleName + " " + vehicleDef.m_purchaseStatus + " " + vehicleDef.m_costWhenBought + "\n";
        }
        hashString += "Num upgrades = " + m_upgrades.Length + "\n";
        foreach (var upgradeDef in m_upgrades)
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

        return hashString;
    }

    // Load this version of the save game. We're assuming it's been verified before we're called.
    public static SaveGame_1_1_15313 Load(BinaryReader reader)
    {
        // The caller must already have read the three version ints that Save writes first, because
        // reading here starts at the level count. The reads mirror Save's writes one for one; any
        // failed check returns null and leaves the reader partway through the stream.
        var saveGame = new SaveGame_1_1_15313();

        // Load the levels
        int numLevels = reader.ReadInt32();
        // Zero as well as negative counts are rejected, so a valid file always has at least one
        // level; the vehicle and upgrade counts below follow the same rule.
        if (0 >= numLevels)
        {
            Debug.LogError("Invalid number of levels found when loading save game!");
            return null;
        }
        saveGame.m_levels = new LevelDef[numLevels];
        for (int i = 0; i < numLevels; ++i)
        {
            var levelDef = new LevelDef();
            levelDef.m_levelName = reader.ReadString();
            // Any int can be cast to the enum, so the switch is what rejects values outside the
            // four defined members.
            levelDef.m_levelStatus = (LevelStatus)reader.ReadInt32();
            switch (levelDef.m_levelStatus)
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
            // -1 is the no-score marker, so -1 and up pass; e.g. -2 fails.
            if (-1 > levelDef.m_highscore)
            {
                Debug.LogError("Highscore less than -1!");
                return null;
            }
            saveGame.m_levels[i] = levelDef;
        }

        // Load the vehicles
        int numVehicles = reader.ReadInt32();
        if (0 >= numVehicles)
        {
            Debug.LogError("Invalid number of vehicles found when loading save game!");
            return null;
        }
        saveGame.m_vehicles = new VehicleDef[numVehicles];
        for (int i = 0; i < numVehicles; ++i)
        {
            var vehicleDef = new VehicleDef();
            vehicleDef.m_vehicleName = reader.ReadString();
            vehicleDef.m_purchaseStatus = (PurchaseStatus)reader.ReadInt32();
            switch (vehicleDef.m_purchaseStatus)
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
            // The cost is read without a range check.
            vehicleDef.m_costWhenBought = reader.ReadInt32();
            saveGame.m_vehicles[i] = vehicleDef;
        }

        // Load the upgrades
        int numUpgrades = reader.ReadInt32();
        if (0 >= numUpgrades)
        {
            Debug.LogError("Invalid number of upgrades found when loading save game!");
            return null;
        }
        saveGame.m_upgrades = new UpgradeDef[numUpgrades];
        for (int i = 0; i < numUpgrades; ++i)
        {
            var upgradeDef = new UpgradeDef();
            upgradeDef.m_upgradeName = reader.ReadString();
            upgradeDef.m_purchaseStatus = (PurchaseStatus)reader.ReadInt32();
            // Upgrades accept only Hidden, Locked or Unlocked; a stored FinishedLevel value is
            // rejected here although vehicles allow it.
            switch (upgradeDef.m_purchaseStatus)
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

        // Load the rest of the data
        int totalCredits = reader.ReadInt32();
        // Zero credits is valid; only negative totals fail.
        if (0 > totalCredits)
        {
            Debug.LogError("Credits less than 0!");
            return null;
        }
        saveGame.m_totalCredits = totalCredits;
        saveGame.m_lastLevelLoaded = reader.ReadString();
        saveGame.m_lastVehicleUsed = reader.ReadString();
        // This needs m_vehicles already loaded, and the named vehicle must be Unlocked or
        // FinishedLevel; an unknown name also fails because IsVehicleOwned returns false for it.
        if (!saveGame.IsVehicleOwned(saveGame.m_lastVehicleUsed))
        {
            Debug.LogError("Invalid m_lastVehicleUsed " + saveGame.m_lastVehicleUsed + " found when loading save game!");
            return null;
        }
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
        // The hash is read last and compared with Utils.Md5Sum of text rebuilt from the fields
        // just loaded plus this class's version fields, so changing any hashed field in the file
        // makes the strings differ.
        if (reader.ReadString() != Utils.Md5Sum(saveGame.CalcHashStringInput()))
        {
            Debug.LogError("Invalid hash string found when loading save game!");
            return null;
        }

        return saveGame;
    }

    /// <summary>
    /// Copies the old save's data with the same validity rules as Load but reports failure as
    /// false. Fields assigned before a failed check stay assigned, so a false return can leave this
    /// object partly filled.
    /// </summary>
    public bool UpdateFrom(SaveGame_0_0_14443 oldSaveGame)
    {
        // Import the data

        m_totalCredits = oldSaveGame.m_totalCredits;
        // The old total is assigned before it is checked, so on failure m_totalCredits holds the
        // negative value.
        if (0 > m_totalCredits)
        {
            Debug.LogError("Credits less than 0!");
            return false;
        }
        m_lastLevelLoaded = oldSaveGame.m_lastLevelLoaded;
        m_lastVehicleUsed = oldSaveGame.m_lastVehicleUsed;

        // Levels
        int numLevels = oldSaveGame.m_levels.Length;
        // The old arrays' lengths carry over as they are; unlike Load, an empty array is not
        // rejected here.
        m_levels = new LevelDef[numLevels];
        for (int i = 0; i < numLevels; ++i)
        {
            var levelDef = new LevelDef();
            SaveGame_0_0_14443.LevelDef oldLevelDef = oldSaveGame.m_levels[i];
            levelDef.m_levelName = oldLevelDef.m_levelName;
            // Old statuses convert by int value, so each old member maps to the member with the
            // same position here; values with no matching member fail the switch below.
            levelDef.m_levelStatus = (LevelStatus)oldLevelDef.m_levelStatus;
            switch (levelDef.m_levelStatus)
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
            if (-1 > levelDef.m_highscore)
            {
                Debug.LogError("Highscore less than -1!");
                return false;
            }
            m_levels[i] = levelDef;
        }

        // Vehicles
        int numVehicles = oldSaveGame.m_vehicles.Length;
        m_vehicles = new VehicleDef[numVehicles];
        for (int i = 0; i < numVehicles; ++i)
        {
            var vehicleDef = new VehicleDef();
            SaveGame_0_0_14443.VehicleDef oldVehicleDef = oldSaveGame.m_vehicles[i];
            vehicleDef.m_vehicleName = oldVehicleDef.m_vehicleName;
            // Same positional int conversion as for levels, with all four purchase statuses
            // allowed for vehicles.
            vehicleDef.m_purchaseStatus = (PurchaseStatus)oldVehicleDef.m_purchaseStatus;
            switch (vehicleDef.m_purchaseStatus)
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

        // Upgrades
        int numUpgrades = oldSaveGame.m_upgrades.Length;
        m_upgrades = new UpgradeDef[numUpgrades];
        for (int i = 0; i < numUpgrades; ++i)
        {
            var upgradeDef = new UpgradeDef();
            SaveGame_0_0_14443.UpgradeDef oldUpgradeDef = oldSaveGame.m_upgrades[i];
            upgradeDef.m_upgradeName = oldUpgradeDef.m_upgradeName;
            // Upgrades again accept only Hidden, Locked or Unlocked after conversion.
            upgradeDef.m_purchaseStatus = (PurchaseStatus)oldUpgradeDef.m_purchaseStatus;
            switch (upgradeDef.m_purchaseStatus)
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

        // Options and markers from 0.0.14443; the ones it lacks start cleared.
        m_mph = oldSaveGame.GetMPH();
        m_soundOn = oldSaveGame.GetSoundOn();
        m_switchedAccBrakePos = false;
        m_helpScreenViewed = oldSaveGame.GetHelpScreenViewed();
        m_creditsViewed = oldSaveGame.GetCreditsViewed();
        m_achievementsViewed = oldSaveGame.GetAchievementsViewed();
        m_leaderboardsViewed = oldSaveGame.GetLeaderboardsViewed();
        m_OBDELIAWebPageViewed = oldSaveGame.GetOBDELIAWebPageViewed();
        m_twitterViewed = oldSaveGame.GetTwitterViewed();
        m_FBViewed = oldSaveGame.GetFBViewed();
        m_rateUsTapped = false;
        m_feedbackTapped = oldSaveGame.GetFeedbackTapped();
        m_directorTapped = oldSaveGame.GetDirectorTapped();

        return true;
    }

    // Save the given (dirty) save game.
    public void Save(BinaryWriter writer)
    {
        // Writes the three version ints and then the same sequence Load reads back, ending with
        // the hash of CalcHashStringInput. It writes whether or not the state is dirty, and clears
        // the flag only after the last write.
        writer.Write(m_releaseVersion);
        writer.Write(m_majorVersion);
        writer.Write(m_minorVersion);
        writer.Write(m_levels.Length);
        foreach (var levelDef in m_levels)
        {
            writer.Write(levelDef.m_levelName);
            writer.Write((int)levelDef.m_levelStatus);
            writer.Write(levelDef.m_highscore);
        }
        writer.Write(m_vehicles.Length);
        foreach (var vehicleDef in m_vehicles)
        {
            writer.Write(vehicleDef.m_vehicleName);
            writer.Write((int)vehicleDef.m_purchaseStatus);
            writer.Write(vehicleDef.m_costWhenBought);
        }
        writer.Write(m_upgrades.Length);
        foreach (var upgradeDef in m_upgrades)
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
        writer.Write(Utils.Md5Sum(CalcHashStringInput()));

        m_dirty = false;
    }

    // Conflict handler. Assumes that this is the new localy stored save game,
    // and the one passed in is the cloud copy. We'll try and resolve any
    // conflicts by merging the two.
    public void Resolve(SaveGame_1_1_15313 otherSaveGame)
    {
        // Credits keep the larger of the two totals; for example, local 800 and cloud 1200 give
        // 1200.
        m_totalCredits = Mathf.Max(otherSaveGame.m_totalCredits, m_totalCredits);

        // Set before merging so the result gets written even if the merge changes nothing.
        m_dirty = true;  // Force a save

        // Level definitions: merge level statuses and high scores
        foreach (LevelDef otherLevelDef in otherSaveGame.m_levels)
        {
            LevelDef levelDef = GetLevelDef(otherLevelDef.m_levelName);
            if (null == levelDef)
            {
                Debug.LogWarning("Ignoring unknown level " + otherLevelDef.m_levelName);
                continue;
            }
            // Status takes the further-along value and the score the higher one; e.g. local
            // Unlocked with -1 and cloud Played with 540 give Played with 540.
            levelDef.m_levelStatus = (LevelStatus)Mathf.Max((int)otherLevelDef.m_levelStatus, (int)levelDef.m_levelStatus);
            levelDef.m_highscore = Mathf.Max(otherLevelDef.m_highscore, levelDef.m_highscore);
        }

        // Vehicle definitions: merge (un)locked statuses and purchase costs
        foreach (VehicleDef otherVehicleDef in otherSaveGame.m_vehicles)
        {
            VehicleDef vehicleDef = GetVehicleDef(otherVehicleDef.m_vehicleName);
            if (null == vehicleDef)
            {
                Debug.LogWarning("Ignoring unknown vehicle " + otherVehicleDef.m_vehicleName);
                continue;
            }
            // When the other copy is further along by enum order, its cost is taken, e.g. local
            // Locked and cloud Unlocked at 500 gives 500; when both are owned, the cheaper cost
            // wins, e.g. 300 and 500 give 300; otherwise the local cost stays.
            if (otherVehicleDef.m_purchaseStatus > vehicleDef.m_purchaseStatus)
            {
                vehicleDef.m_costWhenBought = otherVehicleDef.m_costWhenBought;
            }
            else if (otherVehicleDef.IsUnlocked() && vehicleDef.IsUnlocked())
            {
                vehicleDef.m_costWhenBought = Math.Min(otherVehicleDef.m_costWhenBought, vehicleDef.m_costWhenBought);
            }
            // The status merge runs after the cost choice, which needs the unmerged local status
            // for its comparison.
            vehicleDef.m_purchaseStatus = (PurchaseStatus)Mathf.Max((int)otherVehicleDef.m_purchaseStatus, (int)vehicleDef.m_purchaseStatus);
        }

        // Upgrade definitions: take the highest values
        foreach (UpgradeDef otherUpgradeDef in otherSaveGame.m_upgrades)
        {
            UpgradeDef upgradeDef = GetUpgradeDef(otherUpgradeDef.m_upgradeName);
            if (null == upgradeDef)
            {
                Debug.LogWarning("Unknown upgrade!");
                continue;
            }
            // Upgrade statuses merge by the same larger-int rule as vehicles.
            upgradeDef.m_purchaseStatus = (PurchaseStatus)Mathf.Max((int)otherUpgradeDef.m_purchaseStatus, (int)upgradeDef.m_purchaseStatus);
            // Count and cost are taken together from whichever copy bought more, so GetCredits
            // subtracts the cost that belongs to that count.
            if (otherUpgradeDef.m_purchasedCount > upgradeDef.m_purchasedCount)
            {
                upgradeDef.m_purchasedCount = otherUpgradeDef.m_purchasedCount;
                upgradeDef.m_totalPurchaseCost = otherUpgradeDef.m_totalPurchaseCost;
            }
            // Used count takes the larger value on its own; e.g. local 3 bought and 1 used with
            // cloud 5 bought and 2 used gives 5 and 2, for a stock of 3.
            upgradeDef.m_usedCount = Mathf.Max(otherUpgradeDef.m_usedCount, upgradeDef.m_usedCount);
        }

        // Last level / vehicle loaded
        m_lastLevelLoaded = otherSaveGame.m_lastLevelLoaded;
        // GetLevelStatus returns Hidden for a name not in m_levels, so an unknown level also falls
        // back to the default.
        LevelStatus lastLevelStatus = GetLevelStatus(m_lastLevelLoaded);
        if (LevelStatus.Hidden == lastLevelStatus || LevelStatus.Locked == lastLevelStatus)
        {
            m_lastLevelLoaded = "StadiumLevelIntro";
        }
        // The merged vehicle must be owned in the merged local data (Unlocked or FinishedLevel),
        // or the default name replaces it.
        m_lastVehicleUsed = otherSaveGame.m_lastVehicleUsed;
        if (!IsVehicleOwned(m_lastVehicleUsed))
        {
            m_lastVehicleUsed = "PickupTruck";
        }

        // Ambo unlock, if level 15 was completed
        if (0 < GetLevelHighscore("StadiumLevel15"))
        {
            // Runs after the merge so a score from either copy counts; UnhideVehicle only moves
            // Hidden to Locked, sets m_dirty, and logs an error if no vehicle has that name.
            UnhideVehicle("Ambo");
        }

        // Options
        m_mph = otherSaveGame.m_mph;
        m_soundOn = otherSaveGame.m_soundOn;
        m_switchedAccBrakePos = otherSaveGame.m_switchedAccBrakePos;

        // Seen markers (OR them together)
        m_helpScreenViewed = m_helpScreenViewed || otherSaveGame.m_helpScreenViewed;
        m_creditsViewed = m_creditsViewed || otherSaveGame.m_creditsViewed;
        m_achievementsViewed = m_achievementsViewed || otherSaveGame.m_achievementsViewed;
        m_leaderboardsViewed = m_leaderboardsViewed || otherSaveGame.m_leaderboardsViewed;
        m_OBDELIAWebPageViewed = m_OBDELIAWebPageViewed || otherSaveGame.m_OBDELIAWebPageViewed;
        m_twitterViewed = m_twitterViewed || otherSaveGame.m_twitterViewed;
        m_FBViewed = m_FBViewed || otherSaveGame.m_FBViewed;
        m_rateUsTapped = m_rateUsTapped || otherSaveGame.m_rateUsTapped;
        m_feedbackTapped = m_feedbackTapped || otherSaveGame.m_feedbackTapped;
        m_directorTapped = m_directorTapped || otherSaveGame.m_directorTapped;
    }

    // Version.
    public string GetVersion()
    {
        // Built from the three version fields, e.g. v1.1.15313 with the current values.
        return "v" + m_releaseVersion + "." + m_majorVersion + "." + m_minorVersion;
    }

    // Dirty flag.
    public bool IsDirty()
    {
        return m_dirty;
    }

    public int GetTotalCredits()
    {
        return m_totalCredits;
    }

    /// <summary>
    /// Unknown names report Hidden rather than failing.
    /// </summary>
    public LevelStatus GetLevelStatus(string levelName)
    {
        foreach (var levelDef in m_levels)
        {
            if (levelName == levelDef.m_levelName)
            {
                return levelDef.m_levelStatus;
            }
        }

        return LevelStatus.Hidden;
    }

    // The level has not been completed if there is no high score for it.
    public bool HasLevelBeenCompleted(string levelName)
    {
        // Any stored score, including 0, counts as completed; only -1 or an unknown name gives
        // false.
        return (-1 != GetLevelHighscore(levelName));
    }

    // True if the level has been marked as played.
    public bool HasLevelBeenPlayed(string levelName)
    {
        // Uses GetLevelDef so an unknown name gives false.
        LevelDef levelDef = GetLevelDef(levelName);
        if (null == levelDef)
        {
            return false;
        }
        return (LevelStatus.Played == levelDef.m_levelStatus);
    }

    // True if every level has a high score.
    public bool HasEveryLevelBeenCompleted()
    {
        // Returns true for an empty array.
        foreach (var levelDef in m_levels)
        {
            if (levelDef.m_highscore == -1)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns the first matching level's score, or -1 when no level has the name.
    /// </summary>
    public int GetLevelHighscore(string levelName)
    {
        foreach (var levelDef in m_levels)
        {
            if (levelName == levelDef.m_levelName)
            {
                return levelDef.m_highscore;
            }
        }

        return -1;
    }

    /// <summary>
    /// Counts Locked, Unlocked and FinishedLevel vehicles alike.
    /// </summary>
    public int GetNumberNonHiddenVehicles()
    {
        int count = 0;
        foreach (var vehicleDef in m_vehicles)
        {
            if (PurchaseStatus.Hidden != vehicleDef.m_purchaseStatus)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// An unknown vehicle name returns false without logging, unlike the upgrade lookups below.
    /// </summary>
    public bool IsVehicleHidden(string vehicleName)
    {
        foreach (var vehicleDef in m_vehicles)
        {
            if (vehicleDef.m_vehicleName == vehicleName)
            {
                return vehicleDef.IsHidden();
            }
        }

        return false;
    }

    /// <summary>
    /// Owned means Unlocked or FinishedLevel; unknown names give false.
    /// </summary>
    public bool IsVehicleOwned(string vehicleName)
    {
        foreach (var vehicleDef in m_vehicles)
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
        // Returns true for an empty array, and false as soon as one vehicle is Hidden or Locked.
        foreach (var vehicleDef in m_vehicles)
        {
            if (!vehicleDef.IsUnlocked())
            {
                return false;
            }
        }

        return true;
    }

    public bool IsEveryUpgradeUnlocked()
    {
        foreach (var upgradeDef in m_upgrades)
        {
            // Requires exactly Unlocked for every upgrade.
            if (PurchaseStatus.Unlocked != upgradeDef.m_purchaseStatus)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Unknown names report Hidden.
    /// </summary>
    public PurchaseStatus GetVehiclePurchaseStatus(string vehicleName)
    {
        foreach (var vehicleDef in m_vehicles)
        {
            if (vehicleName == vehicleDef.m_vehicleName)
            {
                return vehicleDef.m_purchaseStatus;
            }
        }

        return PurchaseStatus.Hidden;
    }

    /// <summary>
    /// Unknown names log an error and return false, the same as a found upgrade that isn't hidden.
    /// </summary>
    public bool IsUpgradeHidden(string upgradeName)
    {
        foreach (var upgradeDef in m_upgrades)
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
        foreach (var upgradeDef in m_upgrades)
        {
            if (upgradeName == upgradeDef.m_upgradeName)
            {
                return upgradeDef.IsLocked();
            }
        }

        Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");
        return false;
    }

    /// <summary>
    /// Unknown names log an error and return 0, the same as an empty stock.
    /// </summary>
    public int GetUpgradeCount(string upgradeName)
    {
        foreach (var upgradeDef in m_upgrades)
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
    /// Spendable credits are derived, not stored: the total minus every owned vehicle's recorded
    /// cost and every upgrade's total cost. For example, 1000 total, an owned vehicle at 300 and
    /// upgrades totalling 150 gives 550; a locked vehicle's cost is not subtracted.
    /// </summary>
    public int GetCredits()
    {
        int credits = m_totalCredits;
        foreach (var vehicleDef in m_vehicles)
        {
            if (vehicleDef.IsUnlocked())
            {
                credits -= vehicleDef.m_costWhenBought;
            }
        }
        foreach (var upgradeDef in m_upgrades)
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

    public int GetGameTimeMins()
    {
        // Treats m_gameTime as seconds and rounds down; e.g. 125.5 gives 2.
        return Mathf.FloorToInt(m_gameTime / 60.0f);
    }

    /// <summary>
    /// Unknown names log an error and return false.
    /// </summary>
    public bool HasVehicleFinishedALevel(string vehicleName)
    {
        foreach (var vehicleDef in m_vehicles)
        {
            if (vehicleName == vehicleDef.m_vehicleName)
            {
                return (vehicleDef.m_purchaseStatus == PurchaseStatus.FinishedLevel);
            }
        }

        Debug.LogError("Failed to find vehicle " + vehicleName);
        return false;
    }

    // Mark that a level was finished on the given vehicle.
    // Returns true if this is the first time.
    public bool FinishedLevelWithVehicle(string vehicleName)
    {
        foreach (var vehicleDef in m_vehicles)
        {
            if (vehicleName == vehicleDef.m_vehicleName)
            {
                // Only an Unlocked vehicle changes, so true comes back once per vehicle;
                // FinishedLevel, Hidden and Locked vehicles return false and are not changed.
                if (vehicleDef.m_purchaseStatus == PurchaseStatus.Unlocked)
                {
                    vehicleDef.FinishedLevel();
                    m_dirty = true;
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        Debug.LogError("Failed to find vehicle " + vehicleName);
        return false;
    }

    // Post the score for the given level.
    // - newHighScore is true if this score is higher than the current one and is also greater than 0
    // - highscore is the new high score for that level
    public void PostScore(string levelName, int score, out bool newHighScore, out int highscore)
    {
        // Defaults for the out parameters, so they are set on every path.
        newHighScore = false;
        highscore = 0;

        foreach (var levelDef in m_levels)
        {
            if (levelName == levelDef.m_levelName)
            {
                levelDef.PostScore(score, out newHighScore, out highscore);
                // Marks dirty even when the score did not beat the stored one.
                m_dirty = true;
                return;
            }
        }

        newHighScore = true;
        highscore = score;
    }

    /// <summary>
    /// Changes every level with the name and marks dirty only if one matched; an unknown name is
    /// silently ignored.
    /// </summary>
    public void UnlockLevel(string levelName)
    {
        foreach (var levelDef in m_levels)
        {
            if (levelName == levelDef.m_levelName)
            {
                levelDef.UnlockLevel();
                m_dirty = true;
            }
        }
    }

    /// <summary>
    /// Sets Played on every matching level whatever its earlier status; no match leaves the state
    /// clean.
    /// </summary>
    public void PlayedLevel(string levelName)
    {
        foreach (var levelDef in m_levels)
        {
            if (levelName == levelDef.m_levelName)
            {
                levelDef.PlayedLevel();
                m_dirty = true;
            }
        }
    }

    // Unhide a series of vehicles for free.
    public void UnhideVehicles(string[] vehicleNames)
    {
        // Each name goes through UnhideVehicle, so a missing name logs an error and the loop
        // carries on.
        foreach (var vehicleName in vehicleNames)
        {
            UnhideVehicle(vehicleName);
        }
    }

    /// <summary>
    /// Checks neither the current status nor the credit balance; the cost is only recorded, and
    /// GetCredits takes it off the balance while the vehicle stays owned.
    /// </summary>
    public void UnlockVehicle(string vehicleName, int cost)
    {
        foreach (var vehicleDef in m_vehicles)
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

    // Unhide a vechicle for free.
    public void UnhideVehicle(string vehicleName)
    {
        // Marks dirty whenever the name is found, even if Unhide changed nothing.
        foreach (var vehicleDef in m_vehicles)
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

    // Unlock a series of upgrades at the same level for free.
    public void UnlockUpgrades(string[] upgrades, int amount)
    {
        // Each upgrade gets the amount added at zero cost, so repeated calls keep adding stock.
        foreach (var upgrade in upgrades)
        {
            BuyUpgrade(upgrade, amount, 0);
        }
    }

    /// <summary>
    /// The first matching upgrade gets the amount and cost added and becomes Unlocked, even from
    /// Hidden.
    /// </summary>
    public void BuyUpgrade(string upgradeName, int amount, int cost)
    {
        foreach (var upgradeDef in m_upgrades)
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
    /// Marks dirty even when UpgradeDef.Consume only logs, because the used count still goes up.
    /// </summary>
    public void Consume(string upgradeName)
    {
        foreach (var upgradeDef in m_upgrades)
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
    /// No sign check: a negative argument lowers the total, and a total below zero would then be
    /// rejected by Load.
    /// </summary>
    public void GiveCredits(int credits)
    {
        m_totalCredits += credits;
        m_dirty = true;
    }

    public void StoreLastLevelLoaded()
    {
        // Re-applies the stored shadow name; after Resolve changed m_lastLevelLoaded this puts the
        // shadow value back.
        StoreLastLevelLoaded(m_toSaveLastLevelLoaded);
    }

    public void StoreLastLevelLoaded(string levelName)
    {
        // Dirty only when the live value or the shadow differs; for example, live A, shadow A and
        // argument A changes nothing, while argument B sets both to B.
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

    public void StoreLastVehicleUsed(string vehicleName)
    {
        // Vehicles that aren't owned are ignored entirely, leaving the live value, the shadow
        // value and the dirty flag unchanged.
        if (IsVehicleOwned(vehicleName) &&
            ((m_lastVehicleUsed != vehicleName) || (m_toSaveLastVehicleUsed != vehicleName)))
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
        // Same live-or-shadow comparison as StoreLastLevelLoaded.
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
        // Same pattern for the sound option.
        if ((soundOn != m_soundOn) || (soundOn != m_toSaveSoundOn))
        {
            m_soundOn = soundOn;
            m_toSaveSoundOn = soundOn;
            m_dirty = true;
        }
    }

    // Return true if this is the first time the viewed marker as been set.
    public bool SetHelpScreenViewed()
    {
        // Every Set marker method below follows this pattern: the first call sets the flag, marks
        // dirty and returns true, and later calls return false without touching m_dirty.
        if (!m_helpScreenViewed)
        {
            m_helpScreenViewed = true;
            m_dirty = true;
            return true;
        }
        else
        {
            return false;
        }
    }

    // Return true if this is the first time the viewed marker as been set.
    public bool SetCreditsViewed()
    {
        if (!m_creditsViewed)
        {
            m_creditsViewed = true;
            m_dirty = true;
            return true;
        }
        else
        {
            return false;
        }
    }

    // Return true if this is the first time the viewed marker as been set.
    public bool SetAchievementsViewed()
    {
        if (!m_achievementsViewed)
        {
            m_achievementsViewed = true;
            m_dirty = true;
            return true;
        }
        else
        {
            return false;
        }
    }

    // Return true if this is the first time the viewed marker as been set.
    public bool SetLeaderboardsViewed()
    {
        if (!m_leaderboardsViewed)
        {
            m_leaderboardsViewed = true;
            m_dirty = true;
            return true;
        }
        else
        {
            return false;
        }
    }

    // Return true if this is the first time the viewed marker as been set.
    public bool SetOBDELIAWebPageViewed()
    {
        if (!m_OBDELIAWebPageViewed)
        {
            m_OBDELIAWebPageViewed = true;
            m_dirty = true;
            return true;
        }
        else
        {
            return false;
        }
    }

    // Return true if this is the first time the viewed marker as been set.
    public bool SetTwitterViewed()
    {
        if (!m_twitterViewed)
        {
            m_twitterViewed = true;
            m_dirty = true;
            return true;
        }
        else
        {
            return false;
        }
    }

    // Return true if this is the first time the viewed marker as been set.
    public bool SetFBViewed()
    {
        if (!m_FBViewed)
        {
            m_FBViewed = true;
            m_dirty = true;
            return true;
        }
        else
        {
            return false;
        }
    }

    // Return true if this is the first time we've tapped to rate us on the app store.
    public bool SetRateUsTapped()
    {
        if (!m_rateUsTapped)
        {
            m_rateUsTapped = true;
            m_dirty = true;
            return true;
        }
        else
        {
            return false;
        }
    }

    // Return true if this is the first time we've tapped to leave us feedback on the app store.
    public bool SetFeedbackTapped()
    {
        if (!m_feedbackTapped)
        {
            m_feedbackTapped = true;
            m_dirty = true;
            return true;
        }
        else
        {
            return false;
        }
    }

    // Return true if this is the first time we've tapped for more info on why the director was fired.
    public bool SetDirectorTapped()
    {
        if (!m_directorTapped)
        {
            m_directorTapped = true;
            m_dirty = true;
            return true;
        }
        else
        {
            return false;
        }
    }

    // Return true if this is the first time we've made an in-app purchase.
    public bool SetMadeIAP()
    {
        // Same first-time pattern; Resolve and UpdateFrom don't touch this marker.
        if (!m_madeIAP)
        {
            m_madeIAP = true;
            m_dirty = true;
            return true;
        }
        else
        {
            return false;
        }
    }

    public void AddGameTime(float time)
    {
        // Any call marks dirty, even with a zero time.
        m_gameTime += time;
        m_dirty = true;
    }

    // Lock everything.
    public void DebugLockAll()
    {
        // Lock every thing.
        m_totalCredits = 0;
        // Levels go to Locked with no score, vehicles to Locked with zero cost, and upgrades to
        // Hidden with zeroed counters, so GetCredits then returns 0.
        foreach (var levelDef in m_levels)
        {
            levelDef.DebugLockLevel();
        }
        foreach (var vehicleDef in m_vehicles)
        {
            vehicleDef.DebugLock();
        }
        foreach (var upgradeDef in m_upgrades)
        {
            upgradeDef.DebugHide();
        }

        // Clear the marker so we get the promotion dialog again.
        m_rateUsTapped = false;
        m_dirty = true;
    }

    public void DebugUnlockAll()
    {
        // Levels only rise to Unlocked, keeping scores and Played status; vehicles are rebought at
        // zero cost, so FinishedLevel ones drop back to Unlocked; upgrades become Unlocked with
        // zeroed counters and no stock.
        foreach (var levelDef in m_levels)
        {
            levelDef.DebugUnlockLevel();
        }
        foreach (var vehicleDef in m_vehicles)
        {
            vehicleDef.Buy(0);
        }
        foreach (var upgradeDef in m_upgrades)
        {
            upgradeDef.DebugUnlock();
        }
        m_dirty = true;
    }

    public void DebugUnlockAllLevels()
    {
        // Raises Hidden and Locked levels to Unlocked; vehicles and upgrades are left alone.
        foreach (var levelDef in m_levels)
        {
            levelDef.DebugUnlockLevel();
        }
        m_dirty = true;
    }

    public void DebugGiveHugeScore(string levelName)
    {
        // Only the first matching level changes; an unknown name is silently ignored.
        foreach (var levelDef in m_levels)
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
        // Hides every level with the name and clears its score.
        foreach (var levelDef in m_levels)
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
        // Locks the upgrade and zeroes its counters through the shared lookup.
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
        foreach (var vehicleDef in m_vehicles)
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

    /// <summary>
    /// Hides every vehicle and zeroes its recorded cost.
    /// </summary>
    public void DebugHideAllVehicles()
    {
        foreach (var vehicleDef in m_vehicles)
        {
            vehicleDef.DebugHide();
        }
        m_dirty = true;
    }

    /// <summary>
    /// The three private lookups return the first entry with the name or null; Resolve,
    /// HasLevelBeenPlayed and DebugLockUpgrade rely on the null case.
    /// </summary>
    private LevelDef GetLevelDef(string levelName)
    {
        foreach (var levelDef in m_levels)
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
        foreach (var vehicleDef in m_vehicles)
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
       foreach (var upgradeDef in m_upgrades)
        {
            if (upgradeName == upgradeDef.m_upgradeName)
            {
                return upgradeDef;
            }
        }
        return null;
    }

    // Get the last level loaded.
    public string GetLastLoadedLevel()
    {
        return m_lastLevelLoaded;
    }

    // Get the last loaded vehicle.
    public string GetLastVehicleUsed()
    {
        return m_lastVehicleUsed;
    }
    
    public string GetLanguage()
    {
        return m_language;
    }
    
    /// <summary>
    /// Stores the value only; it goes through Load, Save or the hash text nowhere.
    /// </summary>
    public void SetLanguage(string language)
    {
        m_language = language;
    }
};
