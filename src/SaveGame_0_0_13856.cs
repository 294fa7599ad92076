/*
 * Holds one save-game snapshot (level progress, vehicle and upgrade purchase states, credits, and
 * the last level and vehicle) and reads it from a binary stream. Load reads values in a fixed
 * order: the level count, then each level's name, status and highscore; the same pattern for
 * vehicles and then upgrades; then credits and two strings. Load returns null if any count is zero
 * or negative, or if the last vehicle used is not unlocked, which it checks with OwnVehicle.
 */
using UnityEngine;
using System.IO;

public class SaveGame_0_0_13856
{
	public enum LevelStatus
	{
		Hidden		= 0,
		Locked		= 1,
		Unlocked	= 2,
		BailOutUsed	= 3,
	};
	
	public enum PurchaseStatus
	{
		Hidden		= 0,
		Locked		= 1,
		Unlocked	= 2,
	};
	
	[System.Serializable]
	public class LevelDef
	{
		public string m_levelName;
		public LevelStatus m_levelStatus	= LevelStatus.Locked;
		public int m_highscore;
	}
	
	[System.Serializable]
	public class VehicleDef
	{
		public string m_vehicleName;
		public PurchaseStatus m_purchaseStatus	= PurchaseStatus.Locked;
		public int m_costWhenBought;
	}
	
	[System.Serializable]
	public class UpgradeDef
	{
		public string m_upgradeName;
		public PurchaseStatus m_purchaseStatus	= PurchaseStatus.Locked;
	}
	
	/// <summary>
	/// Load never reads the three version fields, so a loaded save keeps minor 13856 and zero for
	/// the other two.
	/// </summary>
	public int m_minorVersion						= 13856;
	public int m_releaseVersion;
	public int m_majorVersion;
	public LevelDef[] m_levels;
	public VehicleDef[] m_vehicles;
	public UpgradeDef[] m_upgrades;
	
	public int m_totalCredits;
	
	/// <summary>
	/// These defaults survive only on a directly constructed instance; Load overwrites both.
	/// </summary>
	public string m_lastLevelLoaded					= "StadiumLevelIntro";
	public string m_lastVehicleUsed					= "PickupTruck";
	
	/// <summary>
	/// Expects all three arrays to be set, as they are after a successful Load; on a freshly
	/// constructed instance they are null and the Length reads throw.
	/// </summary>
	public void DebugDump()
	{
		Debug.Log(ToString());

		Debug.Log("v" + m_releaseVersion + "." + m_majorVersion + "." + m_minorVersion);
		
		Debug.Log("Num levels = " + m_levels.Length);
		foreach(LevelDef level in m_levels)
		{
			Debug.Log(level.m_levelName + " " + level.m_levelStatus + " " + level.m_highscore);
		}
		
		Debug.Log("Num vehicles = " + m_vehicles.Length);
		foreach(VehicleDef vehicle in m_vehicles)
		{
			Debug.Log(vehicle.m_vehicleName + " " + vehicle.m_purchaseStatus + " " + vehicle.m_costWhenBought);
		}
		
		Debug.Log("Num upgrades = " + m_upgrades.Length);
		foreach(UpgradeDef upgrade in m_upgrades)
		{
			Debug.Log(upgrade.m_upgradeName + " " + upgrade.m_purchaseStatus);
		}
		
		Debug.Log("Total credits = $" + m_totalCredits);
		
		Debug.Log("Last level loaded = " + m_lastLevelLoaded);
		Debug.Log("Last vehicle used = " + m_lastVehicleUsed);
	}
	
	public static SaveGame_0_0_13856 Load(BinaryReader reader)
	{
		SaveGame_0_0_13856 saveGame = new SaveGame_0_0_13856();

		int numLevels = reader.ReadInt32();
		if (0 >= numLevels)
		{
			Debug.LogError("Invalid number of levels found when loading save game!");
			return null;
		}
		
		saveGame.m_levels = new LevelDef[numLevels];
		for (int levelIndex = 0; levelIndex < numLevels; ++levelIndex)
		{
			LevelDef level		= new LevelDef();
			level.m_levelName	= reader.ReadString();
			
			// The int is cast without a range check, so a stored 7 becomes a LevelStatus with no
			// named member.
			level.m_levelStatus = (LevelStatus)reader.ReadInt32();
			level.m_highscore	= reader.ReadInt32();
			
			saveGame.m_levels[levelIndex] = level;
		}
		
		int numVehicles = reader.ReadInt32();
		if (0 >= numVehicles)
		{
			Debug.LogError("Invalid number of vehicles found when loading save game!");
			return null;
		}
		
		saveGame.m_vehicles = new VehicleDef[numVehicles];
		for (int vehicleIndex = 0; vehicleIndex < numVehicles; ++vehicleIndex)
		{
			VehicleDef vehicle		= new VehicleDef();
			vehicle.m_vehicleName	= reader.ReadString();
			
			vehicle.m_purchaseStatus = (PurchaseStatus)reader.ReadInt32();
			vehicle.m_costWhenBought = reader.ReadInt32();
			
			saveGame.m_vehicles[vehicleIndex] = vehicle;
		}
		
		int numUpgrades = reader.ReadInt32();
		if (0 >= numUpgrades)
		{
			Debug.LogError("Invalid number of upgrades found when loading save game!");
			return null;
		}
		
		saveGame.m_upgrades = new UpgradeDef[numUpgrades];
		for (int upgradeIndex = 0; upgradeIndex < numUpgrades; ++upgradeIndex)
		{
			UpgradeDef upgrade = new UpgradeDef();
			upgrade.m_upgradeName		= reader.ReadString();
			upgrade.m_purchaseStatus	= (PurchaseStatus)reader.ReadInt32();
			
			saveGame.m_upgrades[upgradeIndex] = upgrade;
		}

		saveGame.m_totalCredits = reader.ReadInt32();
		
		saveGame.m_lastLevelLoaded = reader.ReadString();
		saveGame.m_lastVehicleUsed = reader.ReadString();
		// Must come after the vehicle array is filled, since OwnVehicle scans it; for example,
		// "PickupTruck" stored as Locked fails here and the whole load yields null.
		if (!saveGame.OwnVehicle(saveGame.m_lastVehicleUsed))
		{
			Debug.LogError("Invalid m_lastVehicleUsed " + saveGame.m_lastVehicleUsed + " found when loading save game!");
			return null;
		}
		
		return saveGame;
	}
	
	/// <summary>
	/// Only the first vehicle with a matching name decides the result, and a name not in the list
	/// gives false.
	/// </summary>
	bool OwnVehicle(string vehicleName)
	{
		foreach (VehicleDef vehicle in m_vehicles)
		{
			if (vehicle.m_vehicleName == vehicleName)
			{
				return (PurchaseStatus.Unlocked == vehicle.m_purchaseStatus);
			}
		}
		
		return false;
	}
}
