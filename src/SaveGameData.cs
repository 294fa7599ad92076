/*
 * Holds one player's whole persistent game state and moves it between memory and a binary stream.
 * That state covers levels, vehicles, upgrades, achievements, leaderboards, credits, settings and
 * one-time UI flags. Load reads fields in exactly the order Save writes them, rejects out-of-range
 * values, and accepts the data only if the stored device identifier and the stored digest of
 * CalcHashStringInput match those recomputed now. Mutating methods set m_dirty and Save clears it,
 * so callers can use IsDirty to decide when to write. Resolve merges a second copy of the state
 * into this one, mostly by keeping the larger or "further along" value of each field. UpdateFrom
 * copies state over from the SaveGame_1_2_15914 type.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Collections;

[System.Serializable]
public class SaveGameData
{
    /// <summary>
    /// Status values are compared as integers in Resolve, so the declaration order Hidden &lt;
    /// Locked &lt; Unlocked &lt; Played is also the progress order; inserting a value in the middle
    /// would change how merges pick a winner and how stored integers are read back.
    /// </summary>
    public enum LevelStatus
    {
        Hidden = 0
        , Locked
        , Unlocked
        , Played
    }

    /// <summary>
    /// Also merged by integer maximum in Resolve, so FinishedLevel (3) outranks Unlocked (2), which
    /// outranks Locked (1) and Hidden (0). Upgrades are only ever loaded as Hidden, Locked or
    /// Unlocked.
    /// </summary>
    public enum PurchaseStatus
    {
        Hidden = 0
        , Locked
        , Unlocked
        , FinishedLevel
    }

    [System.Serializable]
    public class LevelDef
    {
        /// <summary>
        /// Lookup key for every by-name method on SaveGameData; the comparison is an exact,
        /// case-sensitive string match.
        /// </summary>
        public string m_levelName;
        public LevelStatus m_levelStatus = LevelStatus.Locked;
        /// <summary>
        /// A value of -1 means no score has been posted yet; HasLevelBeenCompleted and
        /// HasEveryLevelBeenCompleted treat any other value, including 0, as completed, and Load
        /// rejects anything below -1.
        /// </summary>
        public int m_highscore = -1;

        public LevelDef()
        { }

        /// <summary>
        /// Never moves a level backwards: a Played level stays Played, while Hidden, Locked or
        /// Unlocked all become Unlocked.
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
        /// Stores any score that beats the current best, but reports a new high score only when it
        /// is also positive. For example, with m_highscore -1 and score 0, m_highscore becomes 0
        /// and newHighScore is false. With m_highscore 40 and score 55, it becomes 55 and
        /// newHighScore is true. The out highscore is always the stored best after the update.
        /// </summary>
        public void PostScore(int score, out bool newHighScore, out int highscore)
        {
            if (score > m_highscore)
            {
                if (0 < score)
                {
                    newHighScore = true;
                }
                else
                {
                    newHighScore = false;
                }
                m_highscore = score;
            }
            else
            {
                newHighScore = false;
            }
            highscore = m_highscore;
        }

        /// <summary>
        /// Debug helper that returns the level to its hidden, never-scored state.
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
        /// Only promotes Hidden or Locked levels; Unlocked and Played are left as they are, and the
        /// high score is untouched.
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
        /// Marks the level Played and overwrites the high score with a fixed large value, whatever
        /// score was stored before.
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
        /// <summary>
        /// Credits spent on this vehicle; GetCredits subtracts it only while the vehicle is
        /// unlocked, so a locked or hidden vehicle's cost does not reduce the balance.
        /// </summary>
        public int m_costWhenBought = 0;
        public PurchaseStatus m_purchaseStatus = PurchaseStatus.Locked;

        public VehicleDef()
        { }

        /// <summary>
        /// Only a Hidden vehicle moves, and only as far as Locked; an already visible vehicle keeps
        /// its status.
        /// </summary>
        public void Unhide()
        {
            if ((int)(m_purchaseStatus) == (int)(PurchaseStatus.Hidden))
            {
                m_purchaseStatus = PurchaseStatus.Locked;
            }
        }

        /// <summary>
        /// Sets Unlocked unconditionally, so calling this on a vehicle that is already
        /// FinishedLevel moves it back to Unlocked and replaces the recorded cost.
        /// </summary>
        public void Buy(int cost)
        {
            m_costWhenBought = cost;
            m_purchaseStatus = PurchaseStatus.Unlocked;
        }

        /// <summary>
        /// Expects the vehicle to be Unlocked or FinishedLevel already; from Hidden or Locked it
        /// logs an error but still sets FinishedLevel.
        /// </summary>
        public void FinishedLevel()
        {
            if (((int)m_purchaseStatus == (int)PurchaseStatus.Hidden) || (PurchaseStatus.Locked == m_purchaseStatus))
            {
                Debug.LogError("VehicleDef.FinishedLevel() called when " + m_purchaseStatus);
            }
            m_purchaseStatus = PurchaseStatus.FinishedLevel;
        }

        /// <summary>
        /// FinishedLevel counts as owned, so ownership checks and credit totals keep treating the
        /// vehicle as bought after its first finished level.
        /// </summary>
        public bool IsUnlocked()
        {
            return ((m_purchaseStatus == PurchaseStatus.Unlocked) || (PurchaseStatus.FinishedLevel == m_purchaseStatus));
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

    /// <summary>
    /// Tracks stock for one consumable upgrade: available = m_purchasedCount - m_usedCount, and
    /// m_totalPurchaseCost is what GetCredits subtracts from the balance.
    /// </summary>
    [System.Serializable]
    public class UpgradeDef
    {
        public string m_upgradeName;
        public int m_purchasedCount;
        public int m_totalPurchaseCost;
        public int m_usedCount;
        public PurchaseStatus m_purchaseStatus = PurchaseStatus.Locked;

        public UpgradeDef()
        { }

        /// <summary>
        /// Adds to the running totals rather than replacing them, so buying 3 for 30 and then 2 for
        /// 20 gives m_purchasedCount 5 and m_totalPurchaseCost 50.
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
        /// Reports zero while the upgrade is Hidden or Locked, whatever the counters hold.
        /// Otherwise it returns purchased minus used, for example 5 - 2 = 3. A negative result is
        /// logged but still returned.
        /// </summary>
        public int GetCount()
        {
            if (((int)(m_purchaseStatus) == (int)(PurchaseStatus.Hidden)) || (PurchaseStatus.Locked == m_purchaseStatus))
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
        /// Both checks only log; m_usedCount is incremented even when the upgrade is not unlocked
        /// or when nothing is left, so GetCount can go negative.
        /// </summary>
        public void Consume()
        {
            if ((((int)(m_purchaseStatus) == (int)(PurchaseStatus.Hidden)) || (PurchaseStatus.Locked == m_purchaseStatus)))
            {
                Debug.LogError("Trying to consume upgrade " + m_upgradeName + " when it is " + m_purchaseStatus);
            }
            if (m_purchasedCount == m_usedCount)
            {
                Debug.LogError("Trying to consume upgrade " + m_upgradeName + " when there are none left!");
            }
            ++m_usedCount;
        }

        /// <summary>
        /// The three debug resets differ only in the status they set; all of them zero the counters
        /// and the recorded spend, which also returns that spend to GetCredits.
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
    /// Progress runs from 0 to 100; m_received is the flag that HaveAchievement and
    /// GetAchievementsReceived read.
    /// </summary>
    [System.Serializable]
    public class Achievement
    {
        public string m_id = string.Empty;
        public bool m_received = false;
        public float m_progress = 0.0f;

        public Achievement()
        { }

        /// <summary>
        /// Adds to the progress and, once it reaches 100, clamps it to 100 and marks the
        /// achievement received. It returns true on every call that ends at or above 100, including
        /// calls on an achievement that was already complete. For example, 95 + 10 gives 100 and
        /// true.
        /// </summary>
        public bool AddProgress(float amount)
        {
            m_progress += amount;
            if (100.0f <= m_progress)
            {
                m_received = true;
                m_progress = 100.0f;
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
        /// Uses -1 for no score submitted; Load rejects anything below -1, and ReportScore only
        /// ever raises it.
        /// </summary>
        public int m_score = -1;

        public Leaderboard()
        { }
    }

    /// <summary>
    /// These three arrays define the fixed set of known items; by-name lookups search them
    /// linearly, and Resolve ignores entries in the other save whose names are not present here.
    /// </summary>
    public LevelDef[] m_levels;
    public VehicleDef[] m_vehicles;
    public UpgradeDef[] m_upgrades;

    public Achievement[] m_achievements;
    public Leaderboard[] m_leaderboards;

    /// <summary>
    /// Lifetime credits earned, not the spendable balance; GetCredits derives the balance by
    /// subtracting vehicle and upgrade spend from this total.
    /// </summary>
    public int m_totalCredits;

    /// <summary>
    /// The version numbers go both into the stream header written by Save and into the hashed text,
    /// so data hashed under different values fails the check in Load.
    /// </summary>
    int m_releaseVersion = 1;
    int m_majorVersion = 2;
    int m_minorVersion = 16345;
    /// <summary>
    /// Defaults for a fresh save; Resolve and UpdateFrom can overwrite them, and Resolve falls back
    /// to these same names when the merged values are not usable.
    /// </summary>
    public string m_lastLevelLoaded = "StadiumLevelIntro";
    public string m_lastVehicleUsed = "PickupTruck";
    public string m_language = "N";
    bool m_mph = true;
    bool m_soundOn = true;

    bool m_switchedAccBrakePos = false;
    bool m_helpScreenViewed = false;
    bool m_creditsViewed = false;
    bool m_achievementsViewed = false;
    bool m_leaderboardsViewed = false;
    bool m_OBDELIAWebPageViewed = false;
    bool m_twitterViewed = false;
    bool m_FBViewed = false;
    int m_adViewCount = 0;
    int m_interstitialAdCount = 0;
    bool m_rateUsTapped = false;
    bool m_feedbackTapped = false;
    bool m_directorTapped = false;
    bool m_freeCreditsTapped = false;
    bool m_madeIAP = false;
    /// <summary>
    /// Accumulated play time in seconds. The value -1 is a sentinel that stops AddGameTime from
    /// adding, makes GetGameTimeMins return -1, and wins in Resolve when either side holds it.
    /// </summary>
    float m_gameTime = 0;
    bool m_askedFBScoresPerm = false;
    bool m_allowedFBScores = false;

    /// <summary>
    /// Set by every state-changing method and cleared only by Save; Resolve always sets it.
    /// </summary>
    bool m_dirty = false;
    /// <summary>
    /// Pending values for the no-argument Store methods. A null nullable means nothing is pending,
    /// so StoreMPH() and StoreSoundOn() do nothing until their bool overloads have run once.
    /// </summary>
    bool? m_toSaveMPH;
    bool? m_toSaveSoundOn;
    string m_toSaveLastLevelLoaded = "StadiumLevelIntro";
    string m_toSaveLastVehicleUsed = "PickupTruck";
    /// <summary>
    /// Public and null until StoreLangauge(string) runs; the no-argument StoreLangauge skips the
    /// store while it is null.
    /// </summary>
    public string m_toSaveLanguage;


    public SaveGameData()
    { }

    /// <summary>
    /// Logs the hash input text in pieces of at most 512 characters. For example, a 1100-character
    /// string is logged as 512, 512 and then 76 characters, with the final step shortened so
    /// Substring stays within the string.
    /// </summary>
    public void DebugDump()
    {
        string inputToMD5 = CalcHashStringInput();
        int step = 512;
        int stringLength = inputToMD5.Length;
        int currentPos = 0;
        while (currentPos < stringLength)
        {
            if (currentPos + step > stringLength)
            {
                step = stringLength - currentPos;
            }
            Debug.Log(inputToMD5.Substring(currentPos, step));
            currentPos += step;
        }
    }

    /// <summary>
    /// Builds the exact text whose digest Save writes and Load checks. Any change to which fields
    /// appear, their order or their formatting changes the digest and makes every existing save
    /// fail to load. The text ends with the current device's identifier, so the digest is tied to
    /// the device that produced it.
    /// </summary>
    private string CalcHashStringInput()
    {
        StringBuilder stringBuilder = new StringBuilder();

        stringBuilder.Append("v");
        stringBuilder.Append(m_releaseVersion);
        stringBuilder.Append(".");
        stringBuilder.Append(m_majorVersion);
        stringBuilder.Append(".");
        stringBuilder.Append(m_minorVersion);
        stringBuilder.Append("\n");
        // The arrays are dereferenced without null checks, so m_levels, m_vehicles, m_upgrades,
        // m_achievements and m_leaderboards must all be set before this runs.
        AppendLine(stringBuilder, "Num levels = ", m_levels.Length.ToString());
        foreach (LevelDef levelDef in m_levels)
        {
            stringBuilder.Append(levelDef.m_levelName);
            stringBuilder.Append(" ");
            // Enum values are appended by their names, not their integer values, so renaming a
            // LevelStatus or PurchaseStatus member also changes the digest.
            stringBuilder.Append(levelDef.m_levelStatus);
            stringBuilder.Append(" ");
            stringBuilder.Append(levelDef.m_highscore);
            stringBuilder.Append("\n");
        }

        AppendLine(stringBuilder, "Num vehicles = ", m_vehicles.Length.ToString());
        foreach (VehicleDef vehicleDef in m_vehicles)
        {
            stringBuilder.Append(vehicleDef.m_vehicleName);
            stringBuilder.Append(" ");
            stringBuilder.Append(vehicleDef.m_purchaseStatus);
            stringBuilder.Append(" ");
            stringBuilder.Append(vehicleDef.m_costWhenBought);
            stringBuilder.Append("\n");
        }
        AppendLine(stringBuilder, "Num upgrades = ", m_upgrades.Length.ToString());
        foreach (UpgradeDef upgradeDef in m_upgrades)
        {
            stringBuilder.Append(upgradeDef.m_upgradeName);
            stringBuilder.Append(" ");
            stringBuilder.Append(upgradeDef.m_purchaseStatus);
            stringBuilder.Append(" Purchased: ");
            stringBuilder.Append(upgradeDef.m_purchasedCount);
            stringBuilder.Append(" Total purchase cost: ");
            stringBuilder.Append(upgradeDef.m_totalPurchaseCost);
            stringBuilder.Append(" Used: ");
            stringBuilder.Append(upgradeDef.m_usedCount);
            stringBuilder.Append("\n");
        }

        AppendLine(stringBuilder, "Num achievements = ", m_achievements.Length.ToString());
        foreach (Achievement achievement in m_achievements)
        {
            stringBuilder.Append(achievement.m_id);
            stringBuilder.Append(" ");
            stringBuilder.Append(achievement.m_received);
            stringBuilder.Append(" ");
            // Floats such as progress and game time are formatted with the default float-to-string
            // conversion, so their text form feeds straight into the digest.
            stringBuilder.Append(achievement.m_progress);
            stringBuilder.Append("\n");
        }
        AppendLine(stringBuilder, "Num leaderboards = ", m_leaderboards.Length.ToString());
        foreach (Leaderboard leaderboard in m_leaderboards)
        {
            stringBuilder.Append(leaderboard.m_id);
            stringBuilder.Append(" ");
            stringBuilder.Append(leaderboard.m_score);
            stringBuilder.Append("\n");
        }

        AppendLine(stringBuilder, "Total credits = $", m_totalCredits.ToString());
        AppendLine(stringBuilder, "Last level loaded = ", m_lastLevelLoaded);
        AppendLine(stringBuilder, "Last vehicle used = ", m_lastVehicleUsed);
        AppendLine(stringBuilder, "Language = ", m_language);
        AppendLine(stringBuilder, "MPH = ", m_mph.ToString());
        AppendLine(stringBuilder, "SoundOn = ", m_soundOn.ToString());
        AppendLine(stringBuilder, "SwitchedAccBrakePos = ", m_switchedAccBrakePos.ToString());
        AppendLine(stringBuilder, "Help Screen Viewed = ", m_helpScreenViewed.ToString());
        AppendLine(stringBuilder, "Credits Viewed = ", m_creditsViewed.ToString());
        AppendLine(stringBuilder, "Achievements Viewed = ", m_achievementsViewed.ToString());
        AppendLine(stringBuilder, "Leaderboards Viewed = ", m_leaderboardsViewed.ToString());
        AppendLine(stringBuilder, "OBDELIAWebPage Viewed = ", m_OBDELIAWebPageViewed.ToString());
        AppendLine(stringBuilder, "Twitter Viewed = ", m_twitterViewed.ToString());
        AppendLine(stringBuilder, "FB Viewed = ", m_FBViewed.ToString());
        AppendLine(stringBuilder, "Ad View Count = ", m_adViewCount.ToString());
        AppendLine(stringBuilder, "Interstitial Ad Count = ", m_interstitialAdCount.ToString());
        AppendLine(stringBuilder, "Rate Us Tapped = ", m_rateUsTapped.ToString());
        AppendLine(stringBuilder, "Feedback Tapped = ", m_feedbackTapped.ToString());
        AppendLine(stringBuilder, "Director Tapped = ", m_directorTapped.ToString());
        AppendLine(stringBuilder, "Free Credits Tapped = ", m_freeCreditsTapped.ToString());
        AppendLine(stringBuilder, "Made IAP = ", m_madeIAP.ToString());
        AppendLine(stringBuilder, "Game Time = ", m_gameTime.ToString());
        AppendLine(stringBuilder, "Asked FB Scores Perm = ", m_askedFBScoresPerm.ToString());
        AppendLine(stringBuilder, "Allowed FB Scores = ", m_allowedFBScores.ToString());

        AppendLine(stringBuilder, "Device ID = ", SystemInfo.deviceUniqueIdentifier);

        return stringBuilder.ToString();
    }

    /// <summary>
    /// Writes label, value and a newline, giving one "label value" line per field in the hash
    /// input.
    /// </summary>
    private void AppendLine(StringBuilder sb, string label, string value)
    {
        sb.Append(label);
        sb.Append(value);
        sb.Append("\n");
    }

    /// <summary>
    /// Reads the stream in the order Save writes it, starting at the level count; the three version
    /// integers that Save writes first must already have been read off the reader. Any invalid
    /// value logs an error and returns null instead of a partial object. Reading past the end of
    /// the stream throws from BinaryReader rather than returning null.
    /// </summary>
    public static SaveGameData Load(BinaryReader reader)
    {
        SaveGameData sgd = new SaveGameData();

        // A zero or negative count is treated as corrupt data for every section, so a valid save
        // always has at least one entry of each kind.
        int numLevels = reader.ReadInt32();
        if (0 >= numLevels)
        {
            Debug.LogError("Invalid number of levels found when loading save game!");
            return null;
        }
        sgd.m_levels = new LevelDef[numLevels];
        for (int i = 0; i < numLevels; ++i)
        {
            LevelDef ld = new LevelDef();
            sgd.m_levels[i] = ld;
            ld.m_levelName = reader.ReadString();
            // The integer is cast to the enum first and then checked against the four known
            // members, because a cast alone accepts any integer.
            ld.m_levelStatus = (LevelStatus)reader.ReadInt32();
            switch (ld.m_levelStatus)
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
            ld.m_highscore = reader.ReadInt32();
            // -1 is the no-score marker, so only values below -1 are rejected.
            if (-1 > ld.m_highscore)
            {
                Debug.LogError("Highscore less than -1!");
                return null;
            }
        }

        int numVehicles = reader.ReadInt32();
        if (0 >= numVehicles)
        {
            Debug.LogError("Invalid number of vehicles found when loading save game!");
            return null;
        }
        sgd.m_vehicles = new VehicleDef[numVehicles];
        for (int i = 0; i < numVehicles; ++i)
        {
            VehicleDef vd = new VehicleDef();
            sgd.m_vehicles[i] = vd;
            vd.m_vehicleName = reader.ReadString();
            vd.m_purchaseStatus = (PurchaseStatus)reader.ReadInt32();
            switch (vd.m_purchaseStatus)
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
            vd.m_costWhenBought = reader.ReadInt32();
        }

        int numUpgrades = reader.ReadInt32();
        if (0 >= numUpgrades)
        {
            Debug.LogError("Invalid number of upgrades found when loading save game!");
            return null;
        }
        sgd.m_upgrades = new UpgradeDef[numUpgrades];
        for (int i = 0; i < numUpgrades; ++i)
        {
            UpgradeDef ud = new UpgradeDef();
            sgd.m_upgrades[i] = ud;
            ud.m_upgradeName = reader.ReadString();
            ud.m_purchaseStatus = (PurchaseStatus)reader.ReadInt32();
            // Unlike vehicles, upgrades accept only Hidden, Locked or Unlocked; a stored
            // FinishedLevel fails the load.
            switch (ud.m_purchaseStatus)
            {
                case PurchaseStatus.Hidden:
                case PurchaseStatus.Locked:
                case PurchaseStatus.Unlocked:
                    break;
                default:
                    Debug.LogError("Unknown PurchaseStatus!");
                    return null;
            }
            ud.m_purchasedCount = reader.ReadInt32();
            ud.m_totalPurchaseCost = reader.ReadInt32();
            ud.m_usedCount = reader.ReadInt32();
        }

        int numAchievements = reader.ReadInt32();
        if (0 >= numAchievements)
        {
            Debug.LogError("Invalid number of achievements found when loading save game!");
            return null;
        }
        sgd.m_achievements = new Achievement[numAchievements];
        for (int i = 0; i < numAchievements; ++i)
        {
            Achievement achievement = new Achievement();
            sgd.m_achievements[i] = achievement;
            achievement.m_id = reader.ReadString();
            // Ids must be non-empty because GetAchievement and GetLeaderboard match entries by id.
            if (string.Empty == achievement.m_id)
            {
                Debug.LogError("Empty achievement id!");
                return null;
            }
            achievement.m_received = reader.ReadBoolean();
            achievement.m_progress = reader.ReadSingle();
        }

        int numLeaderboards = reader.ReadInt32();
        if (0 >= numLeaderboards)
        {
            Debug.LogError("Invalid number of leaderboards found when loading save game!");
            return null;
        }
        sgd.m_leaderboards = new Leaderboard[numLeaderboards];
        for (int i = 0; i < numLeaderboards; ++i)
        {
            Leaderboard leaderboard = new Leaderboard();
            sgd.m_leaderboards[i] = leaderboard;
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
        }

        // Lifetime credits must not be negative; the derived balance from GetCredits is not
        // checked here.
        int totalCredits = reader.ReadInt32();
        if (0 > totalCredits)
        {
            Debug.LogError("Credits less than 0!");
            return null;
        }
        sgd.m_totalCredits = totalCredits;

        sgd.m_lastLevelLoaded = reader.ReadString();
        sgd.m_lastVehicleUsed = reader.ReadString();
        // Runs after the vehicle array is filled, since IsVehicleOwned searches m_vehicles; a
        // last-used vehicle that is missing, hidden or locked fails the load.
        if (!sgd.IsVehicleOwned(sgd.m_lastVehicleUsed))
        {
            Debug.LogError("Invalid m_lastVehicleUsed " + sgd.m_lastVehicleUsed + " found when loading save game!");
            return null;
        }

        sgd.m_language = reader.ReadString();
        sgd.m_mph = reader.ReadBoolean();
        sgd.m_soundOn = reader.ReadBoolean();
        sgd.m_switchedAccBrakePos = reader.ReadBoolean();
        sgd.m_helpScreenViewed = reader.ReadBoolean();
        sgd.m_creditsViewed = reader.ReadBoolean();
        sgd.m_achievementsViewed = reader.ReadBoolean();
        sgd.m_leaderboardsViewed = reader.ReadBoolean();
        sgd.m_OBDELIAWebPageViewed = reader.ReadBoolean();
        sgd.m_twitterViewed = reader.ReadBoolean();
        sgd.m_FBViewed = reader.ReadBoolean();
        sgd.m_adViewCount = reader.ReadInt32();
        sgd.m_interstitialAdCount = reader.ReadInt32();
        sgd.m_rateUsTapped = reader.ReadBoolean();
        sgd.m_feedbackTapped = reader.ReadBoolean();
        sgd.m_directorTapped = reader.ReadBoolean();
        sgd.m_freeCreditsTapped = reader.ReadBoolean();
        sgd.m_madeIAP = reader.ReadBoolean();
        sgd.m_gameTime = reader.ReadSingle();
        sgd.m_askedFBScoresPerm = reader.ReadBoolean();
        sgd.m_allowedFBScores = reader.ReadBoolean();

        // Compares against Unity's SystemInfo.deviceUniqueIdentifier, so a save read on a
        // different device is rejected even when its digest is valid.
        string deviceID = reader.ReadString();
        if (deviceID != SystemInfo.deviceUniqueIdentifier)
        {
            Debug.LogError("Different device ID found when loading save game!");
            return null;
        }

        // The digest is recomputed from the freshly loaded fields plus this object's own version
        // numbers and the current device identifier, then compared with the last string in the
        // stream.
        if (reader.ReadString() != Utils.Md5Sum(sgd.CalcHashStringInput()))
        {
            Debug.LogError("Invalid hash string found when loading save game!");
            return null;
        }

        return sgd;
    }

    /// <summary>
    /// Copies state from a SaveGame_1_2_15914 instance field by field and applies the same range
    /// checks as Load. It returns false at the first invalid value, leaving the fields assigned up
    /// to that point already changed. It does not set m_dirty.
    /// </summary>
    public bool UpdateFrom(SaveGame_1_2_15914 oldSaveGame)
    {
        m_totalCredits = oldSaveGame.m_totalCredits;
        // Credits are assigned before they are checked, so a negative value stays in
        // m_totalCredits when false is returned.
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
        for (int i = 0; i < numLevels; ++i)
        {
            LevelDef ld = new LevelDef();
            SaveGame_1_2_15914.LevelDef old_ld = oldSaveGame.m_levels[i];
            m_levels[i] = ld;
            ld.m_levelName = old_ld.m_levelName;
            // The old status is cast by its integer value, so the old type's numbering must line
            // up with LevelStatus for the switch below to accept it.
            ld.m_levelStatus = (LevelStatus)old_ld.m_levelStatus;
            switch (ld.m_levelStatus)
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
            ld.m_highscore = old_ld.m_highscore;
            if (-1 > ld.m_highscore)
            {
                Debug.LogError("Highscore less than -1!");
                return false;
            }
        }

        int numVehicles = oldSaveGame.m_vehicles.Length;
        m_vehicles = new VehicleDef[numVehicles];
        for (int i = 0; i < numVehicles; ++i)
        {
            VehicleDef vd = new VehicleDef();
            SaveGame_1_2_15914.VehicleDef old_vd = oldSaveGame.m_vehicles[i];
            m_vehicles[i] = vd;
            string vehicleName = old_vd.m_vehicleName;
            vd.m_vehicleName = vehicleName;
            vd.m_purchaseStatus = (PurchaseStatus)old_vd.m_purchaseStatus;
            switch (vd.m_purchaseStatus)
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
            vd.m_costWhenBought = old_vd.m_costWhenBought;
        }

        int numUpgrades = oldSaveGame.m_upgrades.Length;
        m_upgrades = new UpgradeDef[numUpgrades];
        for (int i = 0; i < numUpgrades; ++i)
        {
            UpgradeDef ud = new UpgradeDef();
            SaveGame_1_2_15914.UpgradeDef old_ud = oldSaveGame.m_upgrades[i];
            m_upgrades[i] = ud;
            ud.m_upgradeName = old_ud.m_upgradeName;
            ud.m_purchaseStatus = (PurchaseStatus)old_ud.m_purchaseStatus;
            switch (ud.m_purchaseStatus)
            {
                case PurchaseStatus.Hidden:
                case PurchaseStatus.Locked:
                case PurchaseStatus.Unlocked:
                    break;
                default:
                    Debug.LogError("Unknown PurchaseStatus!");
                    return false;
            }
            ud.m_purchasedCount = old_ud.m_purchasedCount;
            ud.m_totalPurchaseCost = old_ud.m_totalPurchaseCost;
            ud.m_usedCount = old_ud.m_usedCount;
        }

        // When the old object has no achievement or leaderboard array, these fields keep whatever
        // value this object already held.
        if (null != oldSaveGame.m_achievements)
        {
            int numAchievements = oldSaveGame.m_achievements.Length;
            m_achievements = new Achievement[numAchievements];
            for (int i = 0; i < numAchievements; ++i)
            {
                Achievement achievement = new Achievement();
                SaveGame_1_2_15914.Achievement old_achievement = oldSaveGame.m_achievements[i];
                m_achievements[i] = achievement;
                achievement.m_id = old_achievement.m_id;
                achievement.m_received = old_achievement.m_received;
                achievement.m_progress = old_achievement.m_progress;
            }
        }

        if (null != oldSaveGame.m_leaderboards)
        {
            int numLeaderboards = oldSaveGame.m_leaderboards.Length;
            m_leaderboards = new Leaderboard[numLeaderboards];
            for (int i = 0; i < numLeaderboards; ++i)
            {
                Leaderboard leaderboard = new Leaderboard();
                SaveGame_1_2_15914.Leaderboard old_leaderboard = oldSaveGame.m_leaderboards[i];
                m_leaderboards[i] = leaderboard;
                leaderboard.m_id = old_leaderboard.m_id;
                leaderboard.m_score = old_leaderboard.m_score;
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
        // Always cleared here rather than copied from the old object.
        m_rateUsTapped = false;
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
    /// Writes the version header first, then exactly the sequence Load reads, then the device
    /// identifier and the digest of CalcHashStringInput. Adding, removing or reordering a write
    /// here needs the matching change in Load and, for hashed fields, in CalcHashStringInput.
    /// </summary>
    public void Save(BinaryWriter writer)
    {
        writer.Write(m_releaseVersion);
        writer.Write(m_majorVersion);
        writer.Write(m_minorVersion);

        writer.Write(m_levels.Length);
        foreach (LevelDef ld in m_levels)
        {
            writer.Write(ld.m_levelName);
            writer.Write((int)(ld.m_levelStatus));
            writer.Write(ld.m_highscore);
        }

        writer.Write(m_vehicles.Length);
        foreach (VehicleDef vd in m_vehicles)
        {
            writer.Write(vd.m_vehicleName);
            writer.Write((int)(vd.m_purchaseStatus));
            writer.Write(vd.m_costWhenBought);
        }

        writer.Write(m_upgrades.Length);
        foreach (UpgradeDef ud in m_upgrades)
        {
            writer.Write(ud.m_upgradeName);
            writer.Write((int)(ud.m_purchaseStatus));
            writer.Write(ud.m_purchasedCount);
            writer.Write(ud.m_totalPurchaseCost);
            writer.Write(ud.m_usedCount);
        }

        writer.Write(m_achievements.Length);
        foreach (Achievement achievement in m_achievements)
        {
            writer.Write(achievement.m_id);
            writer.Write(achievement.m_received);
            writer.Write(achievement.m_progress);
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
        writer.Write(m_interstitialAdCount);
        writer.Write(m_rateUsTapped);
        writer.Write(m_feedbackTapped);
        writer.Write(m_directorTapped);
        writer.Write(m_freeCreditsTapped);
        writer.Write(m_madeIAP);
        writer.Write(m_gameTime);
        writer.Write(m_askedFBScoresPerm);
        writer.Write(m_allowedFBScores);

        // The device identifier is written in plain form ahead of the digest; Load compares it
        // directly before checking the digest.
        writer.Write(SystemInfo.deviceUniqueIdentifier);
        writer.Write(Utils.Md5Sum(CalcHashStringInput()));

        // Cleared only after every write has been issued; if a write throws, the object stays
        // dirty.
        m_dirty = false;
    }

    /// <summary>
    /// Merges another copy of the state into this one, entry by entry and matched by name or id.
    /// Progress, counters and flags take the larger or "true" side, while several settings such as
    /// language, units and sound take the other save's value outright. Entries known only to the
    /// other save are logged and dropped, and entries known only to this one keep their values.
    /// </summary>
    public void Resolve(SaveGameData otherSaveGame)
    {
        // Keeps the larger lifetime total, for example 1200 here and 900 there gives 1200.
        m_totalCredits = Mathf.Max(otherSaveGame.m_totalCredits, m_totalCredits);
        m_dirty = true;

        foreach (LevelDef otherLevel in otherSaveGame.m_levels)
        {
            // The other levels may be different from this one - so pick out
            // the highest highscore and the highest completion status per level
            LevelDef thisLevel = GetLevelDef(otherLevel.m_levelName);
            if (null == thisLevel)
            {
                Debug.LogWarning("Ignoring unknown level " + otherLevel.m_levelName);
            }
            else
            {
                // Because the enum order is progress order, Locked (1) against Played (3) yields
                // Played; the high score is merged independently, so the result can pair the
                // status from one side with the score from the other.
                thisLevel.m_levelStatus = (LevelStatus)Mathf.Max((int)(otherLevel.m_levelStatus), (int)(thisLevel.m_levelStatus));
                thisLevel.m_highscore = Mathf.Max(otherLevel.m_highscore, thisLevel.m_highscore);
            }
        }

        foreach (VehicleDef otherVehicle in otherSaveGame.m_vehicles)
        {
            // The other vehicles may be different from this one - so pick out the
            // highest unlocked state per vehicle
            VehicleDef thisVehicle = GetVehicleDef(otherVehicle.m_vehicleName);
            if (null == thisVehicle)
            {
                Debug.LogWarning("Ignoring unknown vehicle " + otherVehicle.m_vehicleName);
            }
            else
            {
                // The cost is settled before the status is merged, comparing the two original
                // statuses. If the other side is further along, its cost is taken. If both own the
                // vehicle, the cheaper cost wins, for example 500 and 300 give 300. Otherwise this
                // side's cost stays.
                if ((int)(otherVehicle.m_purchaseStatus) > (int)(thisVehicle.m_purchaseStatus))
                {
                    thisVehicle.m_costWhenBought = otherVehicle.m_costWhenBought;
                }
                else if (otherVehicle.IsUnlocked() && thisVehicle.IsUnlocked())
                {
                    thisVehicle.m_costWhenBought = Mathf.Min(otherVehicle.m_costWhenBought, thisVehicle.m_costWhenBought);
                }
                // For example, this side Locked (1) and the other FinishedLevel (3) ends as
                // FinishedLevel with the other side's cost from the step above.
                thisVehicle.m_purchaseStatus = (PurchaseStatus)Mathf.Max((int)(otherVehicle.m_purchaseStatus), (int)(thisVehicle.m_purchaseStatus));
            }
        }

        foreach (UpgradeDef otherUpgrade in otherSaveGame.m_upgrades)
        {
            // The other upgrades may be different from this one - so pick out the
            // highest unlocked state and purchase count per upgrade
            UpgradeDef thisUpgrade = GetUpgradeDef(otherUpgrade.m_upgradeName);
            if (null == thisUpgrade)
            {
                Debug.LogWarning("Unknown upgrade!");
            }
            else
            {
                thisUpgrade.m_purchaseStatus = (PurchaseStatus)Mathf.Max((int)(otherUpgrade.m_purchaseStatus), (int)(thisUpgrade.m_purchaseStatus));
                // Purchase count and total cost move together from whichever side bought more, so
                // the spend matches the count it came with; on a tie this side's pair is kept.
                if (otherUpgrade.m_purchasedCount > thisUpgrade.m_purchasedCount)
                {
                    thisUpgrade.m_purchasedCount = otherUpgrade.m_purchasedCount;
                    thisUpgrade.m_totalPurchaseCost = otherUpgrade.m_totalPurchaseCost;
                }
                // The used count is merged separately by maximum, so it can come from the other
                // side even when the purchase pair did not.
                thisUpgrade.m_usedCount = Mathf.Max(otherUpgrade.m_usedCount, thisUpgrade.m_usedCount);
            }
        }

        if (null != otherSaveGame.m_achievements)
        {
            foreach (Achievement otherAchievement in otherSaveGame.m_achievements)
            {
                Achievement thisAchievement = GetAchievement(otherAchievement.m_id);
                if (null == thisAchievement)
                {
                    Debug.LogWarning("Unknown achievement!");
                }
                else
                {
                    // A received flag is never cleared by a merge, and progress takes the higher
                    // of the two values.
                    thisAchievement.m_received = thisAchievement.m_received || otherAchievement.m_received;
                    thisAchievement.m_progress = Mathf.Max(thisAchievement.m_progress, otherAchievement.m_progress);
                }
            }
        }
        if (null != otherSaveGame.m_leaderboards)
        {
            foreach (Leaderboard otherLeaderboard in otherSaveGame.m_leaderboards)
            {
                Leaderboard thisLeaderboard = GetLeaderboard(otherLeaderboard.m_id);
                if (null == thisLeaderboard)
                {
                    Debug.LogWarning("Unknown leaderboard!");
                }
                else
                {
                    // Only the higher leaderboard score is kept, with -1 losing to any submitted
                    // score.
                    thisLeaderboard.m_score = Mathf.Max(thisLeaderboard.m_score, otherLeaderboard.m_score);
                }
            }
        }

        m_lastLevelLoaded = otherSaveGame.m_lastLevelLoaded;
        // Check if the level still exists or is locked...
        LevelStatus levelStatus = GetLevelStatus(m_lastLevelLoaded);
        // GetLevelStatus returns Hidden for unknown names, so a level name missing from m_levels
        // also falls back to the intro level.
        if ((LevelStatus.Hidden == levelStatus)
            || (LevelStatus.Locked == levelStatus))
        {
            m_lastLevelLoaded = "StadiumLevelIntro";
        }
        // Load last "selected" vehicle...
        m_lastVehicleUsed = otherSaveGame.m_lastVehicleUsed;
        if (!IsVehicleOwned(m_lastVehicleUsed))
        {
            m_lastVehicleUsed = "PickupTruck";
        }

        // Do we deserve an ambulance?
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
        // The -1 sentinel takes priority over any real time. For example, 300 against -1 gives -1,
        // while 300 against 450 gives 450.
        if ((-1.0f == m_gameTime) || (-1.0f == otherSaveGame.m_gameTime))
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

    /// <summary>
    /// Formats the three version fields with a leading "v" and dots, matching the first line of the
    /// hash input.
    /// </summary>
    public string GetVersion()
    {
        return string.Format("v{0}.{1}.{2}", m_releaseVersion, m_majorVersion, m_minorVersion);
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
    /// Unknown names report Hidden rather than failing, which callers such as Resolve rely on to
    /// treat missing levels as unusable.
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
    /// Any stored high score other than -1 counts as completion, including a posted score of 0.
    /// </summary>
    public bool HasLevelBeenCompleted(string levelName)
    {
        return (-1 != GetLevelHighscore(levelName));
    }

    public bool HasLevelBeenPlayed(string levelName)
    {
        LevelDef levelDef = GetLevelDef(levelName);
        if (null == levelDef)
        {
            return false;
        }
        return (LevelStatus.Played == levelDef.m_levelStatus);
    }

    /// <summary>
    /// The intro level is skipped; every other level needs a posted score. An empty level array
    /// returns true.
    /// </summary>
    public bool HasEveryLevelBeenCompleted()
    {
        foreach (LevelDef levelDef in m_levels)
        {
            if ((levelDef.m_levelName != "StadiumLevelIntro") && (-1 == levelDef.m_highscore))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns the first match's score, or -1 for an unknown name, which reads the same as "never
    /// completed".
    /// </summary>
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
        int numVisibleVehicles = 0;
        for (int i = 0; i < m_vehicles.Length; ++i)
        {
            // Compares the raw integer against 0, which is PurchaseStatus.Hidden.
            if (0 != (int)(m_vehicles[i].m_purchaseStatus))
            {
                numVisibleVehicles++;
            }
        }
        return numVisibleVehicles;
    }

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
    /// Owned means Unlocked or FinishedLevel; unknown names return false without logging, unlike
    /// most upgrade lookups.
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
    /// <summary>
    /// True only if every vehicle is Unlocked or FinishedLevel; an empty vehicle array returns
    /// true.
    /// </summary>
    public bool IsEveryVehicleOwned()
    {
        for (int i = 0; i < m_vehicles.Length; ++i)
        {
            if (!m_vehicles[i].IsUnlocked())
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Requires exactly Unlocked for every upgrade, so any Hidden or Locked upgrade makes this
    /// false.
    /// </summary>
    public bool IsEveryUpgradeUnlocked()
    {
        for (int i = 0; i < m_upgrades.Length; ++i)
        {
            if (PurchaseStatus.Unlocked != m_upgrades[i].m_purchaseStatus)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Unknown names report Hidden, the same fallback as GetLevelStatus.
    /// </summary>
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
    /// These three lookups log an error and return false for an unknown name, so a missing upgrade
    /// reads as neither hidden, locked nor unlocked.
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

    /// <summary>
    /// Returns the available stock from UpgradeDef.GetCount, or 0 with an error logged when the
    /// name is unknown.
    /// </summary>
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
    /// Derives the spendable balance on demand instead of storing it. For example, with
    /// m_totalCredits 1000, one owned vehicle bought for 300, a locked vehicle with cost 200 and
    /// upgrade spend of 150, the result is 1000 - 300 - 150 = 550. The result can be negative;
    /// nothing here prevents it.
    /// </summary>
    public int GetCredits()
    {
        int credits = m_totalCredits;
        foreach (VehicleDef vehicleDef in m_vehicles)
        {
            // Only owned vehicles count, so returning a vehicle to Locked or Hidden gives its cost
            // back to the balance.
            if (vehicleDef.IsUnlocked())
            {
                credits -= vehicleDef.m_costWhenBought;
            }
        }
        for (int i = 0; i < m_upgrades.Length; ++i)
        {
            // Upgrade spend is subtracted whatever the upgrade's status.
            credits -= m_upgrades[i].m_totalPurchaseCost;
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
    /// Whole minutes, rounded down, or -1 while the sentinel is set. For example, 150 seconds gives
    /// FloorToInt(2.5) = 2.
    /// </summary>
    public int GetGameTimeMins()
    {
        if (m_gameTime == -1f)
            return -1;
        return Mathf.FloorToInt(m_gameTime / 60f);
    }

    /// <summary>
    /// Unknown names log an error and return false, the same result as a vehicle that has not
    /// finished a level.
    /// </summary>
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
    /// Moves a vehicle from Unlocked to FinishedLevel and returns true only for that transition. A
    /// vehicle that is already FinishedLevel, locked or hidden returns false without changes, so
    /// true is returned at most once per vehicle.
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
                else
                {
                    return false;
                }
            }
        }
        Debug.LogError("Failed to find vehicle " + vehicleName);
        return false;
    }

    /// <summary>
    /// The out values are preset so they are defined whichever path returns; a matching level
    /// delegates to LevelDef.PostScore and marks the data dirty.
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
        // For an unknown level nothing is stored and the data is not marked dirty, yet the caller
        // is told the score is a new high score equal to itself.
        newHighScore = true;
        highscore = score;
    }

    /// <summary>
    /// Does not stop at the first match, so every entry with this name is updated; an unknown name
    /// changes nothing and logs nothing.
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
    /// Also applies to every entry with the name, and unlike UnlockLevel it overwrites any status,
    /// including Hidden or Locked, with Played.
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
        for (int i = 0; i < vehicleNames.Length; ++i)
        {
            UnhideVehicle(vehicleNames[i]);
        }
    }
    
    /// <summary>
    /// Buys the first vehicle with this name at the given cost, default 0, which then counts
    /// against the balance in GetCredits.
    /// </summary>
    public void UnlockVehicle(string vehicleName, int cost = 0)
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

    /// <summary>
    /// Marks the data dirty whenever the name is found, even if the vehicle was already visible and
    /// Unhide changed nothing.
    /// </summary>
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
    /// Grants the amount for free, only to upgrades that are Locked or Hidden. An unknown name
    /// makes both checks log an error and return false, so it is skipped with two errors.
    /// </summary>
    public void UnlockUpgrades(string[] upgrades, int amount)
    {
        for (int i = 0; i < upgrades.Length; ++i)
        {
            if (IsUpgradeLocked(upgrades[i]) || IsUpgradeHidden(upgrades[i]))
            {
                BuyUpgrade(upgrades[i], amount, 0);
            }
        }
    }

    /// <summary>
    /// Delegates to UpgradeDef.Buy, which unlocks the upgrade and adds to its count and spend;
    /// unknown names only log.
    /// </summary>
    public void BuyUpgrade(string upgradeName, int amount = 1, int cost = 0)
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
    /// Any error about an upgrade that is not unlocked or has no stock comes from
    /// UpgradeDef.Consume; the data is still marked dirty and the used count still rises.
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
    /// Adds to the lifetime total with no sign check, so a negative argument reduces it and could
    /// make a later Load fail its non-negative check.
    /// </summary>
    public void GiveCredits(int credits)
    {
        m_totalCredits += credits;
        m_dirty = true;
    }

    /// <summary>
    /// Re-applies the pending level name through the overload, which also keeps m_lastLevelLoaded
    /// in step with it.
    /// </summary>
    public void StoreLastLevelLoaded()
    {
        StoreLastLevelLoaded(m_toSaveLastLevelLoaded);
    }

    public void StoreLastLevelLoaded(string levelName)
    {
        // Writes when either the current or the pending value differs, so the two fields end up
        // equal and the data is marked dirty only on a real change.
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
    /// Names that IsVehicleOwned rejects are ignored without logging, which keeps m_lastVehicleUsed
    /// owned, as Load requires.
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

    /// <summary>
    /// Skips the store while no language has ever been set through the overload.
    /// </summary>
    public void StoreLangauge()
    {
        if (null != m_toSaveLanguage)
            StoreLangauge(m_toSaveLanguage);
    }

    /// <summary>
    /// Same pattern as StoreLastLevelLoaded: m_language and m_toSaveLanguage are set together, and
    /// the data is marked dirty only when one of them differs.
    /// </summary>
    public void StoreLangauge(string language)
    {
        if ((m_language != language) || (m_toSaveLanguage != language))
        {
            m_language = language;
            m_toSaveLanguage = language;
            m_dirty = true;
        }
    }

    /// <summary>
    /// Casting the nullable to bool is reached only after the null check, since the cast would
    /// throw on null.
    /// </summary>
    public void StoreMPH()
    {
        if (null != m_toSaveMPH)
            StoreMPH((bool)m_toSaveMPH);
    }

    public void StoreMPH(bool mph)
    {
        // Comparing a bool with a null bool? is always unequal, so the first call always writes
        // and marks dirty even when mph already equals m_mph.
        if ((mph != m_mph) || (mph != m_toSaveMPH))
        {
            m_mph = mph;
            m_toSaveMPH = mph;
            m_dirty = true;
        }
    }

    /// <summary>
    /// Same pattern as StoreMPH: nothing is stored until StoreSoundOn(bool) has run once.
    /// </summary>
    public void StoreSoundOn()
    {
        if (null != m_toSaveSoundOn)
            StoreSoundOn((bool)m_toSaveSoundOn);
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
    /// Each Set...Viewed or Set...Tapped method is one-way. It returns true and marks dirty only on
    /// the call that first sets the flag, and returns false on every later call.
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
    /// Returns the count after incrementing, so the first call on a fresh save returns 1.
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
    /// Adds nothing while the -1 sentinel is set, so once game time becomes -1 it stays -1 until
    /// something assigns it directly.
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
    /// Resets progress for testing. Credits go to zero, levels and vehicles are locked with their
    /// scores and costs cleared, and upgrades are hidden with their counters cleared. Only some of
    /// the flags are reset; the rest keep their values.
    /// </summary>
    public void DebugLockAll()
    {
        m_totalCredits = 0;
        for (int i = 0; i < m_levels.Length; ++i)
        {
            m_levels[i].DebugLockLevel();
        }
        for (int i = 0; i < m_vehicles.Length; ++i)
        {
            m_vehicles[i].DebugLock();
        }
        for (int i = 0; i < m_upgrades.Length; ++i)
        {
            m_upgrades[i].DebugHide();
        }

        m_twitterViewed = false;
        m_FBViewed = false;
        m_rateUsTapped = false;
        m_madeIAP = false;
        m_askedFBScoresPerm = false;
        m_allowedFBScores = false;

        m_dirty = true;
    }
    public void DebugUnlockAll()
    {
        for (int i = 0; i < m_levels.Length; ++i)
        {
            m_levels[i].DebugUnlockLevel();
        }
        for (int i = 0; i < m_vehicles.Length; ++i)
        {
            // Buy(0) sets every vehicle to Unlocked at no cost, which also moves FinishedLevel
            // vehicles back to Unlocked.
            m_vehicles[i].Buy(0);
        }
        for (int i = 0; i < m_upgrades.Length; ++i)
        {
            m_upgrades[i].DebugUnlock();
        }

        m_dirty = true;
    }

    public void DebugUnlockAllLevels()
    {
        for (int i = 0; i < m_levels.Length; ++i)
        {
            m_levels[i].DebugUnlockLevel();
        }

        m_dirty = true;
    }

    /// <summary>
    /// Stops at the first level with the name, unlike DebugHideLevel, which applies to every match.
    /// </summary>
    public void DebugGiveHugeScore(string levelName)
    {
        foreach (LevelDef ld in m_levels)
        {
            if (levelName == ld.m_levelName)
            {
                ld.DebugGiveHugeScore();
                m_dirty = true;
                break;
            }
        }
    }

    public void DebugHideLevel(string levelName)
    {
        foreach (LevelDef ld in m_levels)
        {
            if (levelName == ld.m_levelName)
            {
                ld.DebugHide();
                m_dirty = true;
            }
        }
    }

    /// <summary>
    /// Unlike the other debug helpers, this one does not set m_dirty.
    /// </summary>
    public void DebugLockUpgrade(string upgradeName)
    {
        UpgradeDef thisUpgrade = GetUpgradeDef(upgradeName);
        if (null != thisUpgrade)
        {
            thisUpgrade.DebugLock();
        }
        else
        {
            Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");
        }
    }

    public void DebugHideVehicle(string vehicleName)
    {
        foreach (VehicleDef vd in m_vehicles)
        {
            if (vehicleName == vd.m_vehicleName)
            {
                vd.DebugHide();
                m_dirty = true;
                return;
            }
        }
        Debug.LogError("Failed to find vehicle " + vehicleName + " in savegame!");
    }

    /// <summary>
    /// Hides every vehicle, including the last-used one, so a Save followed by Load fails the
    /// ownership check until a vehicle is unlocked again.
    /// </summary>
    public void DebugHideAllVehicles()
    {
        for (int i = 0; i < m_vehicles.Length; ++i)
        {
            m_vehicles[i].DebugHide();
        }
        m_dirty = true;
    }

    /// <summary>
    /// These private lookups return the first entry with the name, or null; callers in Resolve log
    /// and skip the null case.
    /// </summary>
    LevelDef GetLevelDef(string levelName)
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

    VehicleDef GetVehicleDef(string vehicleName)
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

    UpgradeDef GetUpgradeDef(string upgradeName)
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

    /// <summary>
    /// Matches by exact id and returns null when absent; the public achievement methods turn null
    /// into a logged warning.
    /// </summary>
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
    /// An unknown id logs a warning and reads as not received.
    /// </summary>
    public bool HaveAchievement(string id)
    {
        Achievement achievement = GetAchievement(id);
        if (null == achievement)
        {
            Debug.LogWarning("Missing achievement in save game " + id);
            return false;
        }
        return achievement.m_received;
    }

    /// <summary>
    /// Returns false for an unknown id. Otherwise it returns the result of Achievement.AddProgress,
    /// which is true whenever progress ends at or above 100, including for achievements that were
    /// already received.
    /// </summary>
    public bool AddProgress(string id, float amount)
    {
        Achievement achievement = GetAchievement(id);
        if (null == achievement)
        {
            Debug.LogWarning("Missing achievement in save game " + id);
            return false;
        }
        else if (!achievement.m_received)
        {
            // Dirty is set only while the achievement is still unreceived, even though the
            // progress value is changed in both cases.
            m_dirty = true;
        }
        return achievement.AddProgress(amount);
    }

    /// <summary>
    /// Sets the received flag directly and leaves m_progress as it was, so a given achievement can
    /// be received with progress below 100.
    /// </summary>
    public void GiveAchievement(string id)
    {
        Achievement achievement = GetAchievement(id);
        if (null == achievement)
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
        for (int i = 0; i < ids.Length; ++i)
        {
            GiveAchievement(ids[i]);
        }
    }

    /// <summary>
    /// Marks every achievement received with full progress; DebugResetAchievements below clears
    /// both.
    /// </summary>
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
    /// Collects the ids, as strings, of received achievements in array order; the list is new on
    /// each call.
    /// </summary>
    public ArrayList GetAchievementsReceived()
    {
        ArrayList achievementsReceived = new ArrayList();
        foreach (Achievement achievement in m_achievements)
        {
            if (achievement.m_received)
            {
                achievementsReceived.Add(achievement.m_id);
            }
        }
        return achievementsReceived;
    }

    /// <summary>
    /// Exact-id lookup that returns null when absent; ReportScore does its own search instead.
    /// </summary>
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
    /// Raises the stored score only if the new one is higher and returns the best stored score. For
    /// example, stored 120 with score 90 returns 120 and stored 120 with score 150 returns 150. The
    /// data is not marked dirty.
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
        // For an unknown id nothing is stored and the submitted score is returned as if it were
        // the best.
        Debug.LogWarning("Missing leaderboard " + id);
        return score;
    }
}
