/*
 * Holds one player's progress and moves it to and from a binary stream: each level's status and
 * best score, each vehicle's purchase state and price, each upgrade's bought and used counts, a
 * credit total, and the last level and vehicle. Save writes three version ints and then each
 * section, while Load starts reading at the level count, so whoever reads the stream has to
 * consume the version ints before passing the reader in. UpdateFrom builds this layout from a
 * SaveGame_0_0_13856. Resolve merges another copy in, keeping the further-progressed value field
 * by field. Mutators set a dirty flag that only Save clears, and the credits left to spend are
 * worked out in GetCredits rather than stored.
 */
using System;
using System.IO;
using UnityEngine;

//=========================================================================//

[Serializable]
public class SaveGame_0_0_14139
{
    //=========================================================================//
    // Constants
    //=========================================================================//
    public const int        	kMinorVersionNumber = 14139;

    //=========================================================================//

    public enum LevelStatus
    {
        /// <summary>
        /// Members are ordered by progress (Hidden 0, Locked 1, Unlocked 2, BailOutUsed 3), and
        /// Resolve merges two statuses with Mathf.Max on these ints, so the higher value always
        /// wins and BailOutUsed outranks Unlocked.
        /// </summary>
        Hidden,
        Locked,
        Unlocked,
        BailOutUsed,
    }

    /// <summary>
    /// Ordered the same way as LevelStatus (Hidden 0 &lt; Locked 1 &lt; Unlocked 2), and Resolve
    /// keeps the larger of two values; the vehicle and upgrade code treat Unlocked as owned.
    /// </summary>
    public enum PurchaseStatus
    {
        Hidden,
        Locked,
        Unlocked,
    }

    //=========================================================================//

    [Serializable]
    public class LevelDef
    {
        /// <summary>
        /// Key for every lookup in the outer class, compared with ==. Most lookups stop at the
        /// first match, while UnlockLevel visits every entry with the name.
        /// </summary>
        public string           m_levelName;
        public LevelStatus      m_levelStatus = LevelStatus.Locked;
        /// <summary>
        /// -1 marks a level with no posted score. HasLevelBeenCompleted tests for exactly this
        /// value, and Resolve rejects any incoming value below it.
        /// </summary>
        public int              m_highscore = -1;

        /// <summary>
        /// Hidden and Locked both become Unlocked, but BailOutUsed is left in place, so a level
        /// that reached that status is never moved back to Unlocked.
        /// </summary>
        public void UnlockLevel()
        {
            if (LevelStatus.BailOutUsed != m_levelStatus)
            {
                m_levelStatus = LevelStatus.Unlocked;
            }
        }

        /// <summary>
        /// A posted score replaces the stored one only when it is strictly greater, and it counts
        /// as a new high score only when it is also positive. Starting from -1, posting 0 stores 0
        /// and reports false, posting 0 again changes nothing, and posting 120 then stores 120 and
        /// reports true. highscore always returns the stored value after the update.
        /// </summary>
        public void PostScore(int score, out bool newHighScore, out int highscore)
        {
            if (score > m_highscore)
            {
                // Only high score if actually won something!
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
        /// Restores the initial Locked and -1 state, which also clears BailOutUsed and makes
        /// HasLevelBeenCompleted false for this level.
        /// </summary>
        public void DebugLockLevel()
        {
            m_levelStatus = LevelStatus.Locked;
            m_highscore = -1;
        }

        /// <summary>
        /// Only Hidden and Locked are promoted. Unlocked and BailOutUsed pass through the switch
        /// untouched, and the high score is kept.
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
        /// Unlike UnlockLevel, this also overwrites BailOutUsed, and it sets the score to 100000
        /// even when the stored score was higher.
        /// </summary>
        public void DebugGiveHugeScore()
        {
            m_levelStatus = LevelStatus.Unlocked;
            m_highscore = 100000;
        }
    }

    /// <summary>
    /// One vehicle's purchase state. The price paid is kept so that GetCredits can subtract it
    /// while the vehicle stays Unlocked.
    /// </summary>
    [Serializable]
    public class VehicleDef
    {
        public string           m_vehicleName;
        public PurchaseStatus   m_purchaseStatus = PurchaseStatus.Locked;
        /// <summary>
        /// Price recorded by Buy. It counts against credits only while m_purchaseStatus is
        /// Unlocked, so a vehicle that is Locked again no longer reduces GetCredits.
        /// </summary>
        public int              m_costWhenBought;

        /// <summary>
        /// Moves only Hidden to Locked, so an owned vehicle is never demoted by this call.
        /// </summary>
        public void Unhide()
        {
            if (PurchaseStatus.Hidden == m_purchaseStatus)
            {
                m_purchaseStatus = PurchaseStatus.Locked;
            }
        }

        /// <summary>
        /// Sets Unlocked from any status and overwrites any earlier price, so buying twice keeps
        /// only the last cost.
        /// </summary>
        public void Buy(int cost)
        {
            m_costWhenBought = cost;
            m_purchaseStatus = PurchaseStatus.Unlocked;
        }

        /// <summary>
        /// Resets the vehicle to the initial Locked state with no recorded price.
        /// </summary>
        public void DebugLock()
        {
            m_purchaseStatus = PurchaseStatus.Locked;
            m_costWhenBought = 0;
        }
    }

    /// <summary>
    /// Tracks a stock of a consumable. Bought and used amounts are counted separately, so the
    /// remainder is computed in GetCount rather than stored, and Resolve can merge each count on
    /// its own.
    /// </summary>
    [Serializable]
    public class UpgradeDef
    {
        public string           m_upgradeName;
        public PurchaseStatus   m_purchaseStatus = PurchaseStatus.Locked;
        public int              m_purchasedCount;
        /// <summary>
        /// Running sum of every cost passed to Buy. GetCredits subtracts it whatever the purchase
        /// status is.
        /// </summary>
        public int              m_totalPurchaseCost;
        /// <summary>
        /// Incremented by Consume, and GetCount subtracts it from m_purchasedCount.
        /// </summary>
        public int              m_usedCount;

        /// <summary>
        /// Unlocks the upgrade and adds to both totals: buying 3 for 30 and then 2 for 25 gives a
        /// count of 5 and a total cost of 55. Amount and cost are added as given, so a negative
        /// value lowers the totals.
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

        /// <summary>
        /// Hidden and Locked report 0 even when counts are stored. Otherwise the remainder is
        /// bought minus used: 5 bought and 2 used gives 3. A negative result is logged but still
        /// returned.
        /// </summary>
        public int GetCount()
        {
            if ((PurchaseStatus.Hidden == m_purchaseStatus) ||
                (PurchaseStatus.Locked == m_purchaseStatus))
            {
                return 0;
            }

            var count = m_purchasedCount - m_usedCount;
            if (count < 0)
            {
                Debug.LogError(m_upgradeName + " count less than zero!");
            }
            return count;
        }

        /// <summary>
        /// Both checks only log, and the used count is incremented regardless. With 5 bought and 5
        /// used, one more Consume leaves GetCount at -1.
        /// </summary>
        public void Consume()
        {
            if ((PurchaseStatus.Hidden == m_purchaseStatus) ||
                (PurchaseStatus.Locked == m_purchaseStatus))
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
        /// Grants Unlocked with empty stock, so GetCount returns 0 until something is bought.
        /// </summary>
        public void DebugUnlock()
        {
            m_purchaseStatus = PurchaseStatus.Unlocked;
            m_purchasedCount = 0;
            m_totalPurchaseCost = 0;
            m_usedCount = 0;
        }

        /// <summary>
        /// Resets all counts and spend exactly as DebugUnlock does; the only difference is the
        /// status left behind.
        /// </summary>
        public void DebugLock()
        {
            m_purchaseStatus = PurchaseStatus.Locked;
            m_purchasedCount = 0;
            m_totalPurchaseCost = 0;
            m_usedCount = 0;
        }

        /// <summary>
        /// DebugLockAll uses this variant, so it leaves upgrades Hidden rather than Locked.
        /// </summary>
        public void DebugHide()
        {
            m_purchaseStatus = PurchaseStatus.Hidden;
            m_purchasedCount = 0;
            m_totalPurchaseCost = 0;
            m_usedCount = 0;
        }
    }

    //=========================================================================//
    // MEMBER DATA
    //=========================================================================//

    public int              m_releaseVersion;
    /// <summary>
    /// The release and major versions default to 0, which is what Resolve requires of an incoming
    /// copy. Load never assigns them, so a loaded instance keeps these defaults.
    /// </summary>
    public int              m_majorVersion;

    // Minor version is in here so that version checks resolving on loading are not overridden!
    public int              m_minorVersion = kMinorVersionNumber;

    // Levels and infos
    public LevelDef[]       m_levels;

    // Vehicles and infos
    public VehicleDef[]     m_vehicles;

    // Power ups and infos
    public UpgradeDef[]     m_upgrades;

    // Totals
    public int              m_totalCredits;

    // Last level played
    public string           m_lastLevelLoaded = "StadiumLevelIntro";

    // Last vehicle used
    public string           m_lastVehicleUsed = "PickupTruck";
    /// <summary>
    /// Second copy of the last vehicle name. Save never writes it and Load never sets it, so after
    /// Load it keeps its initializer while m_lastVehicleUsed holds the loaded name. The
    /// parameterless StoreLastVehicleUsed re-applies this value.
    /// </summary>
    private string          m_toSaveLastVehicleUsed = "PickupTruck";

    // Run time data

    // Dirty?
    private bool            m_dirty = false;

    //=========================================================================//
    //=========================================================================//

    public void DebugDump()
    {
        // Logs the text that CalcHashString builds, with one line per entry.
        string str = CalcHashString();
        Debug.Log(str);
    }

    //=========================================================================//

    public string CalcHashString()
    {
        // Builds a readable multi-line listing of every stored field except the dirty flag and the
        // unsaved vehicle copy, in the same order Save writes them. It reads Length on each array,
        // so it throws if an array is still null; a newly constructed instance has no arrays until
        // Load or UpdateFrom assigns them.
        string str = string.Empty;

        // Version
        str += "v" + m_releaseVersion + "." + m_majorVersion + "." + m_minorVersion + "\n";

        // Levels
        str += "Num levels = " + m_levels.Length + "\n";
        foreach (LevelDef ld in m_levels)
        {
            str += ld.m_levelName + " " + ld.m_levelStatus + " " + ld.m_highscore + "\n";
        }

        // Vehicles
        str += "Num vehicles = " + m_vehicles.Length + "\n";
        foreach (VehicleDef vd in m_vehicles)
        {
            str += vd.m_vehicleName + " " + vd.m_purchaseStatus + " " + vd.m_costWhenBought + "\n";
        }

        // Upgrades
        str += "Num upgrades = " + m_upgrades.Length + "\n";
        foreach (UpgradeDef id in m_upgrades)
        {
            str += id.m_upgradeName + " " + id.m_purchaseStatus + " Purchased: " + id.m_purchasedCount + " Total purchase cost: " + id.m_totalPurchaseCost + " Used: " + id.m_usedCount + "\n";
        }

        // Totals
        str += "Total credits = $" + m_totalCredits + "\n";

        // Last level loaded
        str += "Last level loaded = " + m_lastLevelLoaded + "\n";

        // Last vehicle used
        str += "Last vehicle used = " + m_lastVehicleUsed + "\n";

        return str;
    }

    //=========================================================================//

    static public SaveGame_0_0_14139 Load(BinaryReader reader)
    {
        // Every field not read below keeps its default, including the three version numbers (0, 0,
        // kMinorVersionNumber) and m_toSaveLastVehicleUsed.
        SaveGame_0_0_14139 saveGame = new SaveGame_0_0_14139();

        // Levels and infos

        int numLevels = reader.ReadInt32();
        // A zero or negative count makes the whole load return null; the vehicle and upgrade
        // sections apply the same check. A stream that ends early makes the BinaryReader calls
        // throw instead.
        if (0 >= numLevels)
        {
            Debug.LogError("Invalid number of levels found when loading save game!");
            return null;
        }
        saveGame.m_levels = new LevelDef[numLevels];
        for (int i = 0; i < numLevels; i++)
        {
            var level = new LevelDef();
            // ReadString expects the length-prefixed form that BinaryWriter.Write(string) produces
            // in Save, and the order of reads here mirrors Save field for field.
            level.m_levelName = reader.ReadString();
            // The int is cast without a range check, so an out-of-range value is kept as is.
            // Resolve rejects such values when this copy is later merged into another.
            level.m_levelStatus = (LevelStatus)reader.ReadInt32();
            level.m_highscore = reader.ReadInt32();

            saveGame.m_levels[i] = level;
        }

        // Vehicles and infos

        int numVehicles = reader.ReadInt32();
        if (0 >= numVehicles)
        {
            Debug.LogError("Invalid number of vehicles found when loading save game!");
            return null;
        }
        saveGame.m_vehicles = new VehicleDef[numVehicles];
        for (int i = 0; i < numVehicles; i++)
        {
            var vehicle = new VehicleDef();
            vehicle.m_vehicleName = reader.ReadString();
            vehicle.m_purchaseStatus = (PurchaseStatus)reader.ReadInt32();
            vehicle.m_costWhenBought = reader.ReadInt32();

            saveGame.m_vehicles[i] = vehicle;
        }

        // Upgrades and infos

        int numUpgrades = reader.ReadInt32();
        if (0 >= numUpgrades)
        {
            Debug.LogError("Invalid number of upgrades found when loading save game!");
            return null;
        }
        saveGame.m_upgrades = new UpgradeDef[numUpgrades];
        for (int i = 0; i < numUpgrades; i++)
        {
            var upgrade = new UpgradeDef();
            upgrade.m_upgradeName = reader.ReadString();
            upgrade.m_purchaseStatus = (PurchaseStatus)reader.ReadInt32();
            upgrade.m_purchasedCount = reader.ReadInt32();
            upgrade.m_totalPurchaseCost = reader.ReadInt32();
            upgrade.m_usedCount = reader.ReadInt32();

            saveGame.m_upgrades[i] = upgrade;
        }

        // Totals

        saveGame.m_totalCredits = reader.ReadInt32();

        // Last level loaded 

        saveGame.m_lastLevelLoaded = reader.ReadString();

        // Last vehicle player 

        saveGame.m_lastVehicleUsed = reader.ReadString();

        // Final consistency check: the last vehicle has to be in the list with Unlocked status.
        // Otherwise everything read so far is discarded and null is returned.
        if (!saveGame.IsVehicleOwned(saveGame.m_lastVehicleUsed))
        {
            Debug.LogError("Invalid m_lastVehicleUsed " + saveGame.m_lastVehicleUsed + " found when loading save game!");
            return null;
        }

        return saveGame;
    }

    //=========================================================================//

    public bool IsVehicleOwned(string vehicleName)
    {
        // The first entry with the name decides. A name that is absent from the list, or present
        // but Hidden or Locked, counts as not owned.
        foreach (VehicleDef vd in m_vehicles)
        {
            if (vd.m_vehicleName == vehicleName)
            {
                return (PurchaseStatus.Unlocked == vd.m_purchaseStatus);
            }
        }

        return false;
    }

    //=========================================================================//

    public void UpdateFrom(SaveGame_0_0_13856 oldSaveGame)
    {
        // Totals
        m_totalCredits = oldSaveGame.m_totalCredits;

        // Last level loaded
        m_lastLevelLoaded = oldSaveGame.m_lastLevelLoaded;

        // Last vehicle used
        m_lastVehicleUsed = oldSaveGame.m_lastVehicleUsed;

        // Levels

        int numLevels = oldSaveGame.m_levels.Length;

        // Levels keep their name and status, converted by numeric value, but every high score
        // restarts at -1, so no level counts as completed after the conversion. UpdateFrom leaves
        // m_dirty and the version fields untouched, and it builds new entry objects rather than
        // sharing the old ones.
        m_levels = new LevelDef[numLevels];
        for (int i = 0; i < numLevels; i++)
        {
            var level = new LevelDef();

            var oldLevel = oldSaveGame.m_levels[i];
            level.m_levelName = oldLevel.m_levelName;
            level.m_levelStatus = (LevelStatus)oldLevel.m_levelStatus;
            level.m_highscore = -1;

            m_levels[i] = level;
        }

        // Vehicles

        int numVehicles = oldSaveGame.m_vehicles.Length;
        // Vehicles come over with their status and price paid, so GetCredits keeps subtracting the
        // price of owned vehicles.
        m_vehicles = new VehicleDef[numVehicles];
        for (int i = 0; i < numVehicles; i++)
        {
            var vehicle = new VehicleDef();

            var oldVehicle = oldSaveGame.m_vehicles[i];

            var vehicleName = oldVehicle.m_vehicleName;

            vehicle.m_vehicleName = vehicleName;
            vehicle.m_purchaseStatus = (PurchaseStatus)oldVehicle.m_purchaseStatus;
            vehicle.m_costWhenBought = oldVehicle.m_costWhenBought;

            m_vehicles[i] = vehicle;
        }

        // Upgrades

        int numUpgrades = oldSaveGame.m_upgrades.Length;
        // Upgrades keep their status but lose all counts and spend. An Unlocked upgrade arrives
        // with zero stock and with nothing subtracted for it in GetCredits.
        m_upgrades = new UpgradeDef[numUpgrades];
        for (int i = 0; i < numUpgrades; i++)
        {
            var upgrade = new UpgradeDef();

            var oldUpgrade = oldSaveGame.m_upgrades[i];
            upgrade.m_upgradeName = oldUpgrade.m_upgradeName;
            upgrade.m_purchaseStatus = (PurchaseStatus)oldUpgrade.m_purchaseStatus;
            upgrade.m_purchasedCount = 0;
            upgrade.m_totalPurchaseCost = 0;
            upgrade.m_usedCount = 0;

            m_upgrades[i] = upgrade;
        }
    }

    //=========================================================================//

    public void Save(BinaryWriter writer)
    {
        // Version
        writer.Write(m_releaseVersion);
        // BinaryWriter writes each int as four little-endian bytes and each string with a length
        // prefix, so a reader has to use the matching BinaryReader calls in exactly this order.
        writer.Write(m_majorVersion);
        writer.Write(m_minorVersion);

        // Levels and infos
        writer.Write(m_levels.Length);
        foreach (var level in m_levels)
        {
            writer.Write(level.m_levelName);
            writer.Write((int)level.m_levelStatus);
            writer.Write(level.m_highscore);
        }

        // Vehicles and infos
        writer.Write(m_vehicles.Length);
        foreach (var vehicle in m_vehicles)
        {
            writer.Write(vehicle.m_vehicleName);
            writer.Write((int)vehicle.m_purchaseStatus);
            writer.Write(vehicle.m_costWhenBought);
        }

        // Upgrades and infos
        writer.Write(m_upgrades.Length);
        foreach (var upgrade in m_upgrades)
        {
            writer.Write(upgrade.m_upgradeName);
            writer.Write((int)upgrade.m_purchaseStatus);
            writer.Write(upgrade.m_purchasedCount);
            writer.Write(upgrade.m_totalPurchaseCost);
            writer.Write(upgrade.m_usedCount);
        }

        // Totals
        writer.Write(m_totalCredits);

        writer.Write(m_lastLevelLoaded);

        writer.Write(m_lastVehicleUsed);

        // The flag is cleared only after every field has been written, so if a write throws first,
        // the save stays dirty.
        m_dirty = false;
    }

    //=========================================================================//

    public bool Resolve(SaveGame_0_0_14139 otherSaveGame)
    {
        //
        // Sanity check
        //

        if ((otherSaveGame.m_releaseVersion != 0)
            || (otherSaveGame.m_majorVersion != 0)
            || (otherSaveGame.m_minorVersion != kMinorVersionNumber))
        {
            // The incoming copy must carry exactly version 0.0.kMinorVersionNumber. A copy
            // returned by Load or newly constructed passes, because those values are its defaults.
            Debug.LogError("Mismatched version!");
            return false;
        }

        //
        // Apply totals
        //

        // Sanity check
        int totalCredits = otherSaveGame.m_totalCredits;
        // A negative total rejects the merge before anything has been changed.
        if (totalCredits < 0)
        {
            Debug.LogError("Credits less than 0!");
            return false;
        }

        // Credits merge as the larger total, not the sum: 300 here and 450 incoming gives 450. The
        // dirty flag is set here whether or not anything changed.
        m_totalCredits = Mathf.Max(totalCredits, m_totalCredits);
        m_dirty = true;

        //
        // Apply levels
        //

        foreach (var level in otherSaveGame.m_levels)
        {
            // Entries are matched by name. An incoming level unknown here is skipped with a
            // warning, and local levels missing from the incoming copy are left as they are.
            var localLevel = GetLevelDef(level.m_levelName);
            if (localLevel == null)
            {
                Debug.LogWarning("Ignoring unknown level " + level.m_levelName);
                continue;
            }

            // Apply level status
            switch (level.m_levelStatus)
            {
                case LevelStatus.Hidden:
                case LevelStatus.Locked:
                case LevelStatus.Unlocked:
                case LevelStatus.BailOutUsed:
                    break;

                default:
                    // Validation happens per entry, after credits and any earlier entries have
                    // already been written, so a false return can leave this object partly merged.
                    Debug.LogError("Unknown LevelStatus!");
                    return false;
            }
            // The larger enum value wins: local Unlocked with incoming BailOutUsed becomes
            // BailOutUsed, and incoming Locked never demotes a local Unlocked.
            localLevel.m_levelStatus = (LevelStatus)Mathf.Max((int)level.m_levelStatus, (int)localLevel.m_levelStatus);

            // Apply highscore
            int highScore = level.m_highscore;
            // -1 is allowed because it is the no-score marker. The merge keeps the better score,
            // so an incoming -1 against a local 80 stays 80.
            if (highScore < -1)
            {
                Debug.LogError("Highscore less than -1!");
                return false;
            }
            localLevel.m_highscore = Mathf.Max(highScore, localLevel.m_highscore);
        }

        //
        // Apply vehicles
        //

        foreach (var vehicle in otherSaveGame.m_vehicles)
        {
            var localVehicle = GetVehicleDef(vehicle.m_vehicleName);
            if (localVehicle == null)
            {
                Debug.LogWarning("Ignoring unknown vehicle " + vehicle.m_vehicleName);
                continue;
            }

            // Apply purchase status
            switch (vehicle.m_purchaseStatus)
            {
                case PurchaseStatus.Hidden:
                case PurchaseStatus.Locked:
                case PurchaseStatus.Unlocked:
                    break;

                default:
                    Debug.LogError("Unknown PurchaseStatus!");
                    return false;
            }
            // Credits
            if (vehicle.m_purchaseStatus > localVehicle.m_purchaseStatus)
            {
                // Copy cost over
                localVehicle.m_costWhenBought = vehicle.m_costWhenBought;
            }
            else
            {
                // Reached when the incoming status is not higher. If both are Unlocked, the
                // cheaper price is kept: 200 here and 150 incoming leaves 150, which raises
                // GetCredits by 50. Any other pairing keeps the local price.
                if ((vehicle.m_purchaseStatus == PurchaseStatus.Unlocked) &&
                    (localVehicle.m_purchaseStatus == PurchaseStatus.Unlocked))
                {
                    // Give to player cheapest known cost for vehicle
                    localVehicle.m_costWhenBought = Mathf.Min(vehicle.m_costWhenBought, localVehicle.m_costWhenBought);
                }
            }

            // The status is raised only after the price logic, because that logic compares the two
            // statuses before the local one changes.
            localVehicle.m_purchaseStatus = (PurchaseStatus)Mathf.Max((int)vehicle.m_purchaseStatus, (int)localVehicle.m_purchaseStatus);
        }

        //
        // Apply upgrades
        //

        foreach (var upgrade in otherSaveGame.m_upgrades)
        {
            var localUpgrade = GetUpgradeDef(upgrade.m_upgradeName);
            if (localUpgrade == null)
            {
                Debug.LogWarning("Unknown upgrade!");
                continue;
            }

            // Apply purchase status
            switch (upgrade.m_purchaseStatus)
            {
                case PurchaseStatus.Hidden:
                case PurchaseStatus.Locked:
                case PurchaseStatus.Unlocked:
                    break;

                default:
                    Debug.LogError("Unknown PurchaseStatus!");
                    return false;
            }
            localUpgrade.m_purchaseStatus = (PurchaseStatus)Mathf.Max((int)upgrade.m_purchaseStatus, (int)localUpgrade.m_purchaseStatus);
            // The purchased count and its total cost are taken together from whichever side bought
            // more, so the cost stays consistent with the count: local 3 for 30 and incoming 5 for
            // 55 gives 5 for 55. Equal counts keep the local cost.
            if (upgrade.m_purchasedCount > localUpgrade.m_purchasedCount)
            {
                localUpgrade.m_purchasedCount = upgrade.m_purchasedCount;

                // Use full total cost
                localUpgrade.m_totalPurchaseCost = upgrade.m_totalPurchaseCost;
            }

            // The used count takes its own maximum. Incoming 5 bought and 4 used, against local 6
            // bought and 1 used, gives 6 bought, 4 used and 2 remaining.
            localUpgrade.m_usedCount = Mathf.Max(upgrade.m_usedCount, localUpgrade.m_usedCount);
        }

        //
        // Last level loaded
        //

        m_lastLevelLoaded = otherSaveGame.m_lastLevelLoaded;
        // Validate
        var levelStatus = GetLevelStatus(m_lastLevelLoaded);
        // Runs after the level merge. GetLevelStatus reports unknown names as Hidden, which is how
        // they reach this fallback, and BailOutUsed is accepted as playable.
        if ((levelStatus == LevelStatus.Hidden) ||
            (levelStatus == LevelStatus.Locked))
        {
            // If level in save game is locked, hidden or non-existent then revert to the intro level!
            m_lastLevelLoaded = "StadiumLevelIntro";
        }

        //
        // Last vehicle used
        //

        m_lastVehicleUsed = otherSaveGame.m_lastVehicleUsed;
        // Validate
        var status = GetVehiclePurchaseStatus(m_lastVehicleUsed);
        // Runs after the vehicle merge, so a vehicle owned in either copy qualifies.
        // m_toSaveLastVehicleUsed is not updated here.
        if (status != PurchaseStatus.Unlocked)
        {
            // If vehicle in save game isnt owned then revert to pick up truck!
            m_lastVehicleUsed = "PickupTruck";
        }           


        return true;
    }

    //=========================================================================//

    public string GetVersion()
    {
        // With the default version fields this returns "v0.0.14139", the same text as the first
        // line of CalcHashString.
        return "v" + m_releaseVersion + "." + m_majorVersion + "." + m_minorVersion;
    }

    //=========================================================================//

    public bool IsDirty()
    {
        // True after any mutator or Resolve since the last Save. A newly constructed or loaded
        // instance starts false.
        return m_dirty;
    }

    //=========================================================================//

    public int GetTotalCredits()
    {
        // This is the total of credits received, before purchases are subtracted; GetCredits gives
        // the amount left to spend.
        return m_totalCredits;
    }

    //=========================================================================//

    public LevelStatus GetLevelStatus(string levelName)
    {
        foreach (LevelDef ld in m_levels)
        {
            if (levelName == ld.m_levelName)
            {
                return ld.m_levelStatus;
            }
        }

        // An unknown name reads as Hidden, the lowest status.
        return LevelStatus.Hidden;
    }

    //=========================================================================//

    public bool HasLevelBeenCompleted(string levelName)
    {
        // True for any stored score other than -1, including 0. An unknown level returns -1 and so
        // counts as not completed.
        return !(-1 == GetLevelHighscore(levelName));
    }

    //=========================================================================//

    public int GetLevelHighscore(string levelName)
    {
        foreach (LevelDef ld in m_levels)
        {
            if (levelName == ld.m_levelName)
            {
                return ld.m_highscore;
            }
        }

        return -1;
    }

    //=========================================================================//

    public int GetNumberNonHiddenVehicles()
    {
        // Counts both Locked and Unlocked entries.
        int num = 0;
        foreach (VehicleDef vd in m_vehicles)
        {
            if (vd.m_purchaseStatus != PurchaseStatus.Hidden)
                ++num;
        }

        return num;
    }

    //=========================================================================//

    public PurchaseStatus GetVehiclePurchaseStatus(string vehicleName)
    {
        foreach (VehicleDef vd in m_vehicles)
        {
            if (vehicleName == vd.m_vehicleName)
            {
                return vd.m_purchaseStatus;
            }
        }

        // An unknown name reads as Hidden, which Resolve and StoreLastVehicleUsed both treat as
        // not owned.
        return PurchaseStatus.Hidden;
    }

    //=========================================================================//

    public bool IsUpgradeHidden(string upgradeName)
    {
        // An unknown name is logged and reported as not hidden.
        foreach (UpgradeDef ud in m_upgrades)
        {
            if (upgradeName == ud.m_upgradeName)
            {
                return ud.IsHidden();
            }
        }

        Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");
        return false; // Return non-purchased state
    }

    //=========================================================================//

    public bool IsUpgradeLocked(string upgradeName)
    {
        foreach (UpgradeDef ud in m_upgrades)
        {
            if (upgradeName == ud.m_upgradeName)
            {
                return ud.IsLocked();
            }
        }

        Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");
        return false; // Return non-purchased state
    }

    //=========================================================================//

    public int GetUpgradeCount(string upgradeName)
    {
        // Delegates to UpgradeDef.GetCount, so a Hidden or Locked upgrade reports 0. An unknown
        // name is logged and also reports 0.
        foreach (UpgradeDef ud in m_upgrades)
        {
            if (upgradeName == ud.m_upgradeName)
            {
                return ud.GetCount();
            }
        }

        Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");
        return 0;
    }

    //=========================================================================//

    public int GetCredits()
    {
        // Get total
        int credits = m_totalCredits;

        // Remove costs on purchased vehicles
        foreach (var vd in m_vehicles)
        {
            // The amount is worked out from the total, minus the price of every Unlocked vehicle,
            // minus all upgrade spend. With a total of 500, one Unlocked vehicle at 200, a Locked
            // vehicle whose cost field holds 100, and 50 spent on upgrades, the result is 250. The
            // result is negative when the recorded spend exceeds the total.
            if (vd.m_purchaseStatus == PurchaseStatus.Unlocked)
            {
                credits -= vd.m_costWhenBought;
            }
        }

        // Remove costs on purchased upgrades
        foreach (var id in m_upgrades)
        {
            // Subtracted whatever the upgrade's status. Only the Debug reset methods set this
            // spend back to 0.
            credits -= id.m_totalPurchaseCost;
        }

        return credits;
    }

    //=========================================================================//

    public void PostScore(string levelName, int score, out bool newHighScore, out int highscore)
    {
        // Defaults are assigned first because out parameters must be set on every path.
        newHighScore = false;
        highscore = 0;

        foreach (LevelDef ld in m_levels)
        {
            if (levelName == ld.m_levelName)
            {
                // The dirty flag is set even when the score did not beat the stored one.
                ld.PostScore(score, out newHighScore, out highscore);
                m_dirty = true;
                return;
            }
        }

        // A name not in the list stores nothing and leaves the flag unchanged, yet the score is
        // reported as a new high score.
        newHighScore = true;
        highscore = score;
    }

    //=========================================================================//

    public void UnlockLevel(string levelName)
    {
        // Unlike the other name lookups, this loop does not stop at the first match, so every
        // entry with the name is unlocked and marks the save dirty.
        foreach (LevelDef ld in m_levels)
        {
            if (levelName == ld.m_levelName)
            {
                ld.UnlockLevel();
                m_dirty = true;
            }
        }
    }

    //=========================================================================//

    public void UnlockVehicles(string[] vehicleNames)
    {
        foreach (string vehicleName in vehicleNames)
        {
            // Each vehicle is unlocked at cost 0, so it reduces GetCredits by nothing. An unknown
            // name logs an error and the loop continues.
            UnlockVehicle(vehicleName, 0);
        }
    }

    //=========================================================================//

    public void UnhideVehicles(string[] vehicleNames)
    {
        foreach (string vehicleName in vehicleNames)
        {
            UnhideVehicle(vehicleName);
        }
    }

    //=========================================================================//

    public void UnlockVehicle(string vehicleName, int cost)
    {
        foreach (var vehicle in m_vehicles)
        {
            if (vehicleName == vehicle.m_vehicleName)
            {
                // Buy overwrites the stored price even for a vehicle that is already Unlocked.
                vehicle.Buy(cost);
                m_dirty = true;
                return;
            }
        }

        Debug.LogError("Failed to find vehicle " + vehicleName + " in savegame!");
    }

    //=========================================================================//

    public void UnhideVehicle(string vehicleName)
    {
        foreach (var vehicle in m_vehicles)
        {
            if (vehicleName == vehicle.m_vehicleName)
            {
                // Dirty is set even when the vehicle was not Hidden and Unhide changed nothing.
                vehicle.Unhide();
                m_dirty = true;
                return;
            }
        }

        Debug.LogError("Failed to find vehicle " + vehicleName + " in savegame!");
    }

    //=========================================================================//

    public void BuyUpgrade(string upgradeName, int amount, int cost)
    {
        foreach (UpgradeDef ud in m_upgrades)
        {
            if (upgradeName == ud.m_upgradeName)
            {
                // The cost is the total for this purchase and is added to the upgrade's running
                // spend.
                ud.Buy(amount, cost);
                m_dirty = true;
                return;
            }
        }

        Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");
    }

    public void Consume(string upgradeName)
    {
        foreach (UpgradeDef ud in m_upgrades)
        {
            if (upgradeName == ud.m_upgradeName)
            {
                // UpgradeDef.Consume increments the used count even after logging, so a matching
                // name always marks the save dirty.
                ud.Consume();
                m_dirty = true;
                return;
            }
        }

        Debug.LogError("Failed to find upgrade " + upgradeName + " in savegame!");
    }

    //=========================================================================//

    public void GiveCredits(int credits)
    {
        // The amount is added as given, so a negative value lowers the total.
        m_totalCredits += credits;
        m_dirty = true;
    }

    //=========================================================================//

    public void SetLastLevelLoaded(string levelName)
    {
        // The name is not checked against the level list, and dirty is set only when the name
        // actually changes.
        if (m_lastLevelLoaded != levelName)
        {
            m_lastLevelLoaded = levelName;
            m_dirty = true;
        }
    }

    //=========================================================================//

    public void StoreLastVehicleUsed()
    {
        // Re-applies the last name that passed validation, after checking ownership again. Right
        // after Load this is the initializer value, not the loaded m_lastVehicleUsed.
        StoreLastVehicleUsed(m_toSaveLastVehicleUsed);
    }

    //=========================================================================//

    public void StoreLastVehicleUsed(string vehicleName)
    {
        // Also validate in here that this is an unlocked vehicle
        if (GetVehiclePurchaseStatus(vehicleName) == PurchaseStatus.Unlocked)
        {
            // Both fields are compared because they can differ, for example after Load, and any
            // mismatch rewrites both and marks the save dirty. A vehicle that is not Unlocked is
            // ignored without logging.
            if ((m_lastVehicleUsed != vehicleName) || (m_toSaveLastVehicleUsed != vehicleName))
            {
                m_lastVehicleUsed = vehicleName;
                m_toSaveLastVehicleUsed = vehicleName;
                m_dirty = true;
            }
        }
    }

    //=========================================================================//
    // DEBUG
    //=========================================================================//

    public void DebugLockAll()
    {
        // Totals

        m_totalCredits = 0;

        // Levels

        foreach (LevelDef ld in m_levels)
        {
            // Every level is locked and every high score cleared, including levels marked
            // BailOutUsed.
            ld.DebugLockLevel();
        }

        // Vehicles

        foreach (VehicleDef vd in m_vehicles)
        {
            // Vehicles become Locked with no price, and m_lastVehicleUsed is left naming a vehicle
            // that is no longer owned.
            vd.DebugLock();
        }

        // Upgrades

        foreach (UpgradeDef ud in m_upgrades)
        {
            // Upgrades go to Hidden here, not to Locked.
            ud.DebugHide();
        }

        m_dirty = true;
    }

    //=========================================================================//

    public void DebugUnlockAll()
    {
        // Levels

        foreach (LevelDef ld in m_levels)
        {
            // Levels already Unlocked or BailOutUsed keep their status.
            ld.DebugUnlockLevel();
        }

        // Vehicles

        foreach (VehicleDef vd in m_vehicles)
        {
            // Every vehicle is bought at 0, replacing any recorded price, so GetCredits stops
            // subtracting vehicle costs.
            vd.Buy(0);
        }

        // Upgrades

        foreach (UpgradeDef ud in m_upgrades)
        {
            // Upgrades become Unlocked with their counts and spend reset to 0.
            ud.DebugUnlock();
        }

        m_dirty = true;
    }

    //=========================================================================//

    public void DebugUnlockAllLevels()
    {
        // Levels

        foreach (LevelDef ld in m_levels)
        {
            ld.DebugUnlockLevel();
        }

        m_dirty = true;
    }

    //=========================================================================//

    public void DebugGiveHugeScore(string levelName)
    {
        // Only the first level with the name is changed. An unknown name does nothing and leaves
        // the flag unchanged.
        foreach (LevelDef ld in m_levels)
        {
            if (levelName == ld.m_levelName)
            {
                ld.DebugGiveHugeScore();
                m_dirty = true;
                return;
            }
        }
    }

    //=========================================================================//

    private LevelDef GetLevelDef(string levelName)
    {
        // LevelDef is a class, so this returns the live entry and Resolve edits this save's data
        // directly through it. Null marks an unknown name.
        foreach (LevelDef ld in m_levels)
        {
            if (levelName == ld.m_levelName)
            {
                return ld;
            }
        }

        return null;
    }

    //=========================================================================//

    private VehicleDef GetVehicleDef(string vehicleName)
    {
        // Uses the same first-match lookup as GetLevelDef and returns the live entry, or null for
        // an unknown name.
        foreach (VehicleDef vd in m_vehicles)
        {
            if (vehicleName == vd.m_vehicleName)
            {
                return vd;
            }
        }

        return null;
    }

    //=========================================================================//

    private UpgradeDef GetUpgradeDef(string upgradeName)
    {
        foreach (UpgradeDef ud in m_upgrades)
        {
            if (upgradeName == ud.m_upgradeName)
            {
                return ud;
            }
        }

        return null;
    }

    //=========================================================================//

    public string GetLastLoadedLevel()
    {
        return m_lastLevelLoaded;
    }

    //=========================================================================//

    public string GetLastVehicleUsed()
    {
        return m_lastVehicleUsed;
    }

    //=========================================================================//
}
