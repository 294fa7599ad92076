/*
 * Holds one player's persistent progress (levels with status and best score, vehicles with
 * purchase status and price paid, upgrades with bought and used counts, earned credits, last level
 * and vehicle, and settings and viewed/tapped flags) and reads, writes and merges it. Game code
 * changes it through the named setters, which set a dirty flag that Save clears. Save writes a
 * fixed binary layout ending in a checksum string, and Load reads that layout back in the same
 * order, checking each value and rejecting the whole file on the first bad one. UpdateFrom
 * converts an instance of the 14139 layout, and Resolve merges a second copy of this layout so
 * progress only moves forward. Most name lookups scan the arrays in order and fall back to a
 * default such as Hidden, false or -1 when the name is missing.
 */
using UnityEngine;

[System.Serializable]
public class SaveGame_0_0_14443
{
	/// <summary>
	/// The declaration order matters: Resolve merges statuses with Mathf.Max on their integer
	/// values, so Hidden (0) &lt; Locked (1) &lt; Unlocked (2) &lt; Played (3) and the later member
	/// wins a merge. Save and Load also store these as integers.
	/// </summary>
	public enum LevelStatus
	{
		Hidden,
		Locked,
		Unlocked,
		Played,
	}
	
	/// <summary>
	/// FinishedLevel (3) ranks above Unlocked (2), so merges keep it, and VehicleDef.IsUnlocked
	/// counts both as owned. Load and UpdateFrom accept FinishedLevel for vehicles but reject it
	/// for upgrades.
	/// </summary>
	public enum PurchaseStatus
	{
		Hidden,
		Locked,
		Unlocked,
		FinishedLevel,
	}
	
	// WARNING: Adding items to the save game requires bumping the MinorVersion and adding the appropriate
	//          code to ensure backwards compatibility!
	int m_releaseVersion = 0;
	int m_majorVersion = 0;
	/// <summary>
	/// These three values are written at the start of Save and go into the checksum text. They come
	/// from these initializers rather than from the file, so Load hashes with this class's own
	/// version. Load does not read them, so a caller must consume the three leading integers before
	/// calling Load.
	/// </summary>
	int m_minorVersion = 14443;
	
	/// <summary>
	/// One level's progress. m_highscore uses -1 for never scored. Load and UpdateFrom reject
	/// anything below -1, and the completion checks treat any other value, including 0, as
	/// completed.
	/// </summary>
	[System.Serializable]
	public class LevelDef
	{
		public string m_levelName;
		public LevelStatus m_levelStatus = LevelStatus.Locked;
		public int m_highscore = -1;
		
		public void UnlockLevel() 
		{
			// Never demotes: a Played level stays Played, while Hidden, Locked or Unlocked become
			// Unlocked.
			if( LevelStatus.Played != m_levelStatus ) 
			{
				m_levelStatus = LevelStatus.Unlocked;
			}
		}
		
		public void PlayedLevel() 
		{
			m_levelStatus = LevelStatus.Played;
		}
		
		/// <summary>
		/// The stored best is replaced whenever score is strictly greater, but a new high score is
		/// reported only for a positive score. Example: with -1 stored, a score of 0 stores 0 and
		/// reports false with highscore 0. A following 250 stores 250 and reports true, and another
		/// 250 then reports false because it is not greater. highscore returns the stored value
		/// after the update.
		/// </summary>
		public void PostScore( int score, out bool newHighScore, out int highscore) 
		{
			if( score > m_highscore ) {
				newHighScore = score > 0 ? true : false;
				m_highscore = score;
			} else {
				newHighScore = false;
			}
			highscore = m_highscore;
		}
		
		/// <summary>
		/// The debug resets put the score back to -1, so the level counts as not completed again.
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
		public void DebugUnlockLevel() 
		{
			// Only promotes Hidden or Locked. Unlocked and Played are left as they are, and the
			// score is not touched.
			switch( m_levelStatus ) {
			case LevelStatus.Hidden:
			case LevelStatus.Locked:
				m_levelStatus = LevelStatus.Unlocked;
				break;
			default:
				break;
			}
		}
		public void DebugGiveHugeScore() 
		{
			// A score of 100000 also makes the level count as completed.
			m_levelStatus = LevelStatus.Played;
			m_highscore = 100000;
		}
	};
	
	/// <summary>
	/// One vehicle's ownership. m_costWhenBought is the price charged, which GetCredits subtracts
	/// from the earned total while the vehicle counts as unlocked, and which Resolve may rewrite
	/// when merging.
	/// </summary>
	[System.Serializable]
	public class VehicleDef
	{
		public string m_vehicleName;
		public PurchaseStatus m_purchaseStatus = PurchaseStatus.Locked;
		public int m_costWhenBought = 0;
		
		public void Unhide() 
		{
			// Only moves Hidden to Locked. Any other status, including owned ones, is left alone.
			if( PurchaseStatus.Hidden == m_purchaseStatus ) {
				m_purchaseStatus = PurchaseStatus.Locked;
			}
		}
		
		public void Buy( int cost ) 
		{
			// Sets Unlocked unconditionally, so buying a vehicle that had reached FinishedLevel
			// drops it back to Unlocked. The previous price is overwritten, not added to.
			m_costWhenBought = cost;
			m_purchaseStatus = PurchaseStatus.Unlocked;
		}
		
		public void FinishedLevel() 
		{
			// An out-of-order call is only logged. The status still becomes FinishedLevel, which
			// also makes the vehicle count as owned.
			if( (PurchaseStatus.Hidden == m_purchaseStatus) || (PurchaseStatus.Locked == m_purchaseStatus) ) {
				Debug.LogError("VehicleDef.FinishedLevel() called when "+m_purchaseStatus);
			}
			m_purchaseStatus = PurchaseStatus.FinishedLevel;
		}
		
		public bool IsUnlocked() {
			return (PurchaseStatus.Unlocked == m_purchaseStatus) || (PurchaseStatus.FinishedLevel == m_purchaseStatus);
		}
		
		public bool IsHidden() {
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
	};
	
	/// <summary>
	/// A consumable stock: the number available is m_purchasedCount minus m_usedCount.
	/// m_totalPurchaseCost is the running sum of prices paid, which GetCredits subtracts whatever
	/// the status.
	/// </summary>
	[System.Serializable]
	public class UpgradeDef
	{
		public string m_upgradeName;
		public PurchaseStatus m_purchaseStatus = PurchaseStatus.Locked;
		public int m_purchasedCount = 0;
		public int m_totalPurchaseCost = 0;
		public int m_usedCount = 0;
		
		public void Buy( int amount, int cost ) 
		{
			// Counts and cost accumulate across calls. Example: Buy(3, 90) then Buy(2, 60) leaves
			// 5 purchased, a total cost of 150 and status Unlocked.
			m_purchaseStatus = PurchaseStatus.Unlocked;
			m_purchasedCount += amount;
			m_totalPurchaseCost += cost;
		}
		
		public bool IsHidden() {
			return PurchaseStatus.Hidden == m_purchaseStatus;
		}
		
		public bool IsLocked() {
			return PurchaseStatus.Locked == m_purchaseStatus;
		}
		
		public int GetCount() {
			// Hidden or Locked upgrades report 0 even if purchases are recorded. Otherwise the
			// difference can go below zero, which is logged and still returned.
			if( (PurchaseStatus.Hidden == m_purchaseStatus) || (PurchaseStatus.Locked == m_purchaseStatus) ) {
				return 0;
			}
			
			int count = m_purchasedCount - m_usedCount;
			
			if( 0 > count ) {
				Debug.LogError(m_upgradeName+" count less than zero!");
			}
			
			return count;
		}
		
		public void Consume() 
		{
			// Both checks only log, and m_usedCount is incremented regardless. Consuming with none
			// left makes the stock negative: for example, 2 bought and 2 used becomes -1
			// available.
			if( (PurchaseStatus.Hidden == m_purchaseStatus) || (PurchaseStatus.Locked == m_purchaseStatus) ) {
				Debug.LogError("Trying to consume upgrade "+m_upgradeName+" when it is "+m_purchaseStatus);
			}
			if( m_purchasedCount == m_usedCount ) {
				Debug.LogError("Trying to consume upgrade "+m_upgradeName+" when there are none left!");
			}
			
			m_usedCount++;
		}
		
		public void DebugUnlock()
		{
			// Counts and cost go to zero, so the unlocked upgrade starts with an empty stock.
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
	};
	
	/// <summary>
	/// A new instance leaves these arrays null; Load or UpdateFrom fills them, and every method
	/// that loops over them needs them set first. Names are matched by exact string equality, and
	/// the lookups that return stop at the first match.
	/// </summary>
	public LevelDef[] m_levels;
	public VehicleDef[] m_vehicles;
	public UpgradeDef[] m_upgrades;
	public int m_totalCredits = 0;
	public string m_lastLevelLoaded = "StadiumLevelIntro";
	public string m_lastVehicleUsed = "PickupTruck";
	/// <summary>
	/// Each of these settings and once-only flags is saved and hashed. Resolve copies the two
	/// settings from the other save, and it ORs the viewed/tapped flags so that once set they stay
	/// set.
	/// </summary>
	bool m_mph = true;
	bool m_soundOn = true;	
	bool m_helpScreenViewed = false;
	bool m_creditsViewed = false;
	bool m_achievementsViewed = false;
	bool m_leaderboardsViewed = false;
	bool m_OBDELIAWebPageViewed = false;
	bool m_twitterViewed = false;
	bool m_FBViewed = false;
	bool m_rateUsTapped = false;
	bool m_feedbackTapped = false;
	bool m_directorTapped = false;
	bool m_dirty = false; // Do we need to save the game?
	/// <summary>
	/// Pending copies of the four stored settings. Each Store method writes the live field and this
	/// copy together, and its parameterless overload re-applies the copy. That puts back a value
	/// that Resolve or Load replaced. These copies are not saved, so after Load they hold their
	/// initializers.
	/// </summary>
	bool m_toSaveMPH = true;
	bool m_toSaveSoundOn = true;
	string m_toSaveLastLevelLoaded = "StadiumLevelIntro";
	string m_toSaveLastVehicleUsed = "PickupTruck";
	
	/// <summary>
	/// These two public flags are not part of Save, Load, the checksum text or Resolve, so they do
	/// not persist through this class's binary layout.
	/// </summary>
	public bool m_switchedTilt = false;
	public bool m_switchedAccBrakePos = false;
	
	// Constructors
	public SaveGame_0_0_14443() 
	{
	}
	
	public void DebugDump() 
	{
		Debug.Log(CalcHashStringInput());
	}
	
	/// <summary>
	/// Builds the text the checksum covers, one entry per line: the version, each array's length
	/// and every field of every element, then credits, last level and vehicle, and the settings and
	/// flag values. Changing any of these, their order or their formatting changes the checksum, so
	/// previously written files would then fail Load. The pending copies, m_dirty and the two
	/// switched flags are not included.
	/// </summary>
	string CalcHashStringInput()
	{
		string input = string.Empty;
		input += "v"+m_releaseVersion+"."+m_majorVersion+"."+m_minorVersion+"\n";
		
		input += "Num levels = "+m_levels.Length+"\n";
		foreach( LevelDef level in m_levels ) {
			input += level.m_levelName+" "+level.m_levelStatus+" "+level.m_highscore+"\n";
		}
		
		input += "Num vehicles = "+m_vehicles.Length+"\n";
		foreach( VehicleDef vehicle in m_vehicles ) {
			input += vehicle.m_vehicleName+" "+vehicle.m_purchaseStatus+" "+vehicle.m_costWhenBought+"\n";
		}
		
		input += "Num upgrades = "+m_upgrades.Length+"\n";
		foreach( UpgradeDef upgrade in m_upgrades ) {
			input += upgrade.m_upgradeName+" "+upgrade.m_purchaseStatus+" Purchased: "+upgrade.m_purchasedCount+" Total purchase cost: "+upgrade.m_totalPurchaseCost+" Used: "+upgrade.m_usedCount+"\n";
		}
		
		input += "Total credits = $"+m_totalCredits+"\n";
		input += "Last level loaded = "+m_lastLevelLoaded+"\n";
		input += "Last vehicle used = "+m_lastVehicleUsed+"\n";
		input += "MPH = "+m_mph+"\n";
		input += "SoundOn = "+m_soundOn+"\n";
		input += "Help Screen Viewed = "+m_helpScreenViewed+"\n";
		input += "Credits Viewed = "+m_creditsViewed+"\n";
		input += "Achievements Viewed = "+m_achievementsViewed+"\n";
		input += "Leaderboards Viewed = "+m_leaderboardsViewed+"\n";
		input += "OBDELIAWebPage Viewed = "+m_OBDELIAWebPageViewed+"\n";
		input += "Twitter Viewed = "+m_twitterViewed+"\n";
		input += "FB Viewed = "+m_FBViewed+"\n";
		input += "Rate Us Tapped = "+m_rateUsTapped+"\n";
		input += "Feedback Tapped = "+m_feedbackTapped+"\n";
		input += "Director Tapped = "+m_directorTapped+"\n";
		
		return input;
	}

	/// <summary>
	/// Reads the layout that Save writes, starting after the three version integers. Any invalid
	/// value logs an error and returns null, discarding the partly built instance; a stream that
	/// ends early makes the BinaryReader throw instead. A count of zero or less is rejected for
	/// each of the three arrays.
	/// </summary>
	public static SaveGame_0_0_14443 Load(System.IO.BinaryReader reader)
	{		
		SaveGame_0_0_14443 newSaveGame = new SaveGame_0_0_14443();
		
		int n = reader.ReadInt32();
		if( 0 >= n ) {
			Debug.LogError("Invalid number of levels found when loading save game!");
			return null;
		}
		newSaveGame.m_levels = new LevelDef[n];
		// LevelDef
		for( int i = 0; i < n; ++i ) {
			LevelDef levelDef = new LevelDef();
			
			levelDef.m_levelName = reader.ReadString();
			
			// The cast accepts any integer, so the switch is what rejects values outside 0 to 3.
			levelDef.m_levelStatus = (LevelStatus)reader.ReadInt32();
			switch( levelDef.m_levelStatus ) {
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
			if( -1 > levelDef.m_highscore ) {
				Debug.LogError("Highscore less than -1!");
				return null;
			}
			
			newSaveGame.m_levels[i] = levelDef;
		}
		
		n = reader.ReadInt32();
		if( 0 >= n ) {
			Debug.LogError("Invalid number of vehicles found when loading save game!");
			return null;
		}
		newSaveGame.m_vehicles = new VehicleDef[n];
		// VehicleDef
		for( int i = 0; i < n; ++i ) {
			VehicleDef vehicleDef = new VehicleDef();
			
			vehicleDef.m_vehicleName = reader.ReadString();
			
			vehicleDef.m_purchaseStatus = (PurchaseStatus)reader.ReadInt32();
			switch( vehicleDef.m_purchaseStatus ) {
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
			
			newSaveGame.m_vehicles[i] = vehicleDef;
		}
		
		n = reader.ReadInt32();
		if( 0 >= n ) {
			Debug.LogError("Invalid number of upgrades found when loading save game!");
			return null;
		}
		newSaveGame.m_upgrades = new UpgradeDef[n];
		// UpgradeDef
		for( int i = 0; i < n; ++i ) {
			UpgradeDef upgradeDef = new UpgradeDef();
			
			upgradeDef.m_upgradeName = reader.ReadString();
			
			upgradeDef.m_purchaseStatus = (PurchaseStatus)reader.ReadInt32();
			// Upgrades accept only the first three statuses, so a stored FinishedLevel (3) fails
			// the load.
			switch( upgradeDef.m_purchaseStatus ) {
			case PurchaseStatus.Hidden:
			case PurchaseStatus.Locked:
			case PurchaseStatus.Unlocked:
				break;
			default:
				Debug.LogError("Unknown PurchaseStatus!");
				return null;
			}
			
			// Upgrade counts and costs are not range-checked here, unlike scores and credits.
			upgradeDef.m_purchasedCount = reader.ReadInt32();
			upgradeDef.m_totalPurchaseCost = reader.ReadInt32();
			upgradeDef.m_usedCount = reader.ReadInt32();
			
			newSaveGame.m_upgrades[i] = upgradeDef;
		}
		
		newSaveGame.m_totalCredits = reader.ReadInt32();
		if( 0 > newSaveGame.m_totalCredits ) {
			Debug.LogError("Credits less than 0!");
			return null;
		}
		newSaveGame.m_lastLevelLoaded = reader.ReadString();
		newSaveGame.m_lastVehicleUsed = reader.ReadString();
		// The last vehicle must exist in the just-read vehicle array and be Unlocked or
		// FinishedLevel, so the vehicles must already be read before this check. The last level
		// name is not checked.
		if( false == newSaveGame.IsVehicleOwned(newSaveGame.m_lastVehicleUsed) ) {
			Debug.LogError("Invalid m_lastVehicleUsed "+newSaveGame.m_lastVehicleUsed+" found when loading save game!");
			return null;
		}
		
		newSaveGame.m_mph = reader.ReadBoolean();
		newSaveGame.m_soundOn = reader.ReadBoolean();
		
		newSaveGame.m_helpScreenViewed = reader.ReadBoolean();
        newSaveGame.m_creditsViewed = reader.ReadBoolean();
        newSaveGame.m_achievementsViewed = reader.ReadBoolean();
        newSaveGame.m_leaderboardsViewed = reader.ReadBoolean();
        newSaveGame.m_OBDELIAWebPageViewed = reader.ReadBoolean();
        newSaveGame.m_twitterViewed = reader.ReadBoolean();
        newSaveGame.m_FBViewed = reader.ReadBoolean();
        newSaveGame.m_rateUsTapped = reader.ReadBoolean();
        newSaveGame.m_feedbackTapped = reader.ReadBoolean();
        newSaveGame.m_directorTapped = reader.ReadBoolean();
		
		// The checksum is recomputed from the values just read, plus this class's own version
		// constants, and compared with the stored string. An edit to any hashed field without a
		// matching checksum therefore fails the load.
		string hash = reader.ReadString();
		if( hash != Utils.Md5Sum(newSaveGame.CalcHashStringInput()) ) {
			Debug.LogError("Invalid hash string found when loading save game!");
			return null;
		}
		
		return newSaveGame;
	}
	
	/// <summary>
	/// Copies progress from an instance of the 14139 layout, with the same range and status checks
	/// as Load, and returns false on the first failure, which can leave this instance partly
	/// filled. Statuses carry over by integer value. The settings and every viewed/tapped flag are
	/// reset to their defaults rather than copied, and m_dirty is left unchanged.
	/// </summary>
	public bool UpdateFrom( SaveGame_0_0_14139 oldSaveGame ) 
	{
		m_totalCredits = oldSaveGame.m_totalCredits;
		if( 0 > m_totalCredits ) {
			Debug.LogError("Credits less than 0!");
			return false;
		}
		m_lastLevelLoaded = oldSaveGame.m_lastLevelLoaded;
		
		// Unlike Load, the last vehicle is copied without an ownership check. oldSaveGame and its
		// three arrays must be non-null here.
		m_lastVehicleUsed = oldSaveGame.m_lastVehicleUsed;
		
		int n = oldSaveGame.m_levels.Length;
		m_levels = new LevelDef[n];
		// LevelDef
		for( int i = 0; i < n; ++i ) {
			LevelDef levelDef = new LevelDef();
			SaveGame_0_0_14139.LevelDef oldLevelDef = oldSaveGame.m_levels[i];
			
			levelDef.m_levelName = oldLevelDef.m_levelName;
			
			levelDef.m_levelStatus = (LevelStatus)oldLevelDef.m_levelStatus;
			switch( levelDef.m_levelStatus ) {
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
			if( -1 > levelDef.m_highscore ) {
				Debug.LogError("Highscore less than -1!");
				return false;
			}
			
			m_levels[i] = levelDef;
		}
		
		n = oldSaveGame.m_vehicles.Length;
		m_vehicles = new VehicleDef[n];
		// VehicleDef
		for( int i = 0; i < n; ++i ) {
			VehicleDef vehicleDef = new VehicleDef();
			SaveGame_0_0_14139.VehicleDef oldVehicleDef = oldSaveGame.m_vehicles[i];

			string vehicleName = oldVehicleDef.m_vehicleName;
			vehicleDef.m_vehicleName = vehicleName;
			
			vehicleDef.m_purchaseStatus = (PurchaseStatus)oldVehicleDef.m_purchaseStatus;
			switch( vehicleDef.m_purchaseStatus ) {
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
		
		n = oldSaveGame.m_upgrades.Length;
		m_upgrades = new UpgradeDef[n];
		// UpgradeDef
		for( int i = 0; i < n; ++i ) {
			UpgradeDef upgradeDef = new UpgradeDef();
			SaveGame_0_0_14139.UpgradeDef oldUpgradeDef = oldSaveGame.m_upgrades[i];
			
			upgradeDef.m_upgradeName = oldUpgradeDef.m_upgradeName;
			
			upgradeDef.m_purchaseStatus = (PurchaseStatus)oldUpgradeDef.m_purchaseStatus;
			// As in Load, FinishedLevel is not accepted for an upgrade.
			switch( upgradeDef.m_purchaseStatus ) {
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
		
		m_mph = true;
		m_soundOn = true;
		m_helpScreenViewed = false;
		m_creditsViewed = false;
		m_achievementsViewed = false;
		m_leaderboardsViewed = false;
		m_OBDELIAWebPageViewed = false;
		m_twitterViewed = false;
		m_FBViewed = false;
		m_rateUsTapped = false;
		m_feedbackTapped = false;
		m_directorTapped = false;
		
		return true;
	}
	
	/// <summary>
	/// Writes the version, then each array as a count followed by its elements, then the scalar
	/// fields, and finally the checksum of CalcHashStringInput. Load must read in exactly this
	/// order. m_dirty is cleared only after all writes.
	/// </summary>
	public void Save(System.IO.BinaryWriter writer)
	{
		writer.Write(m_releaseVersion);
		writer.Write(m_majorVersion);
		writer.Write(m_minorVersion);
		
		writer.Write(m_levels.Length);
		foreach( LevelDef levelDef in m_levels ) {		
			writer.Write(levelDef.m_levelName);
			
			writer.Write((int)levelDef.m_levelStatus);
			writer.Write(levelDef.m_highscore);
		}
		
		writer.Write(m_vehicles.Length);
		foreach( VehicleDef vehicleDef in m_vehicles ) {		
			writer.Write(vehicleDef.m_vehicleName);
			
			writer.Write((int)vehicleDef.m_purchaseStatus);
			writer.Write(vehicleDef.m_costWhenBought);
		}
		
		writer.Write(m_upgrades.Length);
		foreach( UpgradeDef upgradeDef in m_upgrades ) {		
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
	
	/// <summary>
	/// Merges otherSaveGame into this one so nothing regresses: credits, statuses, scores and used
	/// counts take the larger value. Entries whose names this save lacks are logged and skipped,
	/// and entries present only here are kept as they are. m_dirty is set whatever changes.
	/// </summary>
	public void Resolve( SaveGame_0_0_14443 otherSaveGame ) {
		
		// Should never move backwards
		m_totalCredits = Mathf.Max(otherSaveGame.m_totalCredits,m_totalCredits);
		m_dirty = true;
		foreach( LevelDef otherLevelDef in otherSaveGame.m_levels ) {
			LevelDef baseLevelDef = GetLevelDef(otherLevelDef.m_levelName);
			if( null == baseLevelDef ) {
				Debug.LogWarning("Ignoring unknown level "+otherLevelDef.m_levelName);
				continue;
			}
			
			baseLevelDef.m_levelStatus = (LevelStatus)Mathf.Max((int)otherLevelDef.m_levelStatus, (int)baseLevelDef.m_levelStatus);
			
			baseLevelDef.m_highscore = Mathf.Max(otherLevelDef.m_highscore,baseLevelDef.m_highscore);
			
		}
		
		// Resolve vehicle purchase prices
		foreach( VehicleDef otherVehicleDef in otherSaveGame.m_vehicles ) {
			VehicleDef baseVehicleDef = GetVehicleDef(otherVehicleDef.m_vehicleName);
			if( null == baseVehicleDef ) {
				Debug.LogWarning("Ignoring unknown vehicle "+otherVehicleDef.m_vehicleName);
				continue;
			}
			
			// Cost follows status. If the other copy is further along, its price is taken;
			// otherwise, if both own the vehicle, the lower price is kept. Example: here Unlocked
			// at 500 and the other FinishedLevel at 700 gives FinishedLevel at 700, while both
			// Unlocked at 500 and 300 gives 300. A lower price leaves more credits in GetCredits.
			if( otherVehicleDef.m_purchaseStatus > baseVehicleDef.m_purchaseStatus ) {
				baseVehicleDef.m_costWhenBought = otherVehicleDef.m_costWhenBought;
			} else if( (true == otherVehicleDef.IsUnlocked()) && (true == baseVehicleDef.IsUnlocked()) ) {
				baseVehicleDef.m_costWhenBought = Mathf.Min(otherVehicleDef.m_costWhenBought, baseVehicleDef.m_costWhenBought);
			}
			baseVehicleDef.m_purchaseStatus = (PurchaseStatus)Mathf.Max((int)otherVehicleDef.m_purchaseStatus, (int)baseVehicleDef.m_purchaseStatus);
		}
		
		// Resolve upgrades
		foreach( UpgradeDef otherUpgradeDef in otherSaveGame.m_upgrades ) {
			UpgradeDef baseUpgradeDef = GetUpgradeDef(otherUpgradeDef.m_upgradeName);
			if( null == baseUpgradeDef ) {
				Debug.LogWarning("Unknown upgrade!"); // Ignore
				continue;
			}
			
			baseUpgradeDef.m_purchaseStatus = (PurchaseStatus)Mathf.Max((int)otherUpgradeDef.m_purchaseStatus,(int)baseUpgradeDef.m_purchaseStatus);
			// Purchase count and total cost move together from whichever copy bought more, so they
			// stay consistent, and on a tie this copy's values stay. Used count takes the larger
			// value on its own. Example: here 5 bought for 150 with 2 used, the other 7 for 210
			// with 4 used, gives 7, 210 and 4.
			if( otherUpgradeDef.m_purchasedCount > baseUpgradeDef.m_purchasedCount ) {
				baseUpgradeDef.m_purchasedCount = otherUpgradeDef.m_purchasedCount;
				baseUpgradeDef.m_totalPurchaseCost = otherUpgradeDef.m_totalPurchaseCost;
			}
			baseUpgradeDef.m_usedCount = Mathf.Max(otherUpgradeDef.m_usedCount,baseUpgradeDef.m_usedCount);
		}
		
		m_lastLevelLoaded = otherSaveGame.m_lastLevelLoaded;
		// The other copy's last level is taken but falls back to StadiumLevelIntro if the merged
		// state has it Hidden or Locked. That includes a name missing from m_levels, because
		// GetLevelStatus returns Hidden for unknown names.
		LevelStatus lastLevelLoadedStatus = GetLevelStatus(m_lastLevelLoaded);
		if( (LevelStatus.Hidden == lastLevelLoadedStatus) || (LevelStatus.Locked == lastLevelLoadedStatus) ) {
			m_lastLevelLoaded = "StadiumLevelIntro";
		}
		
		m_lastVehicleUsed = otherSaveGame.m_lastVehicleUsed;
		// The last vehicle likewise falls back to PickupTruck unless it is owned after the merge.
		if( false == IsVehicleOwned(m_lastVehicleUsed) ) {
			m_lastVehicleUsed = "PickupTruck";
		}
		
		// Unhide the ambo.
		if( 0 < GetLevelHighscore("StadiumLevel15") ) {
			UnhideVehicle("Ambo");
		}
		
		m_mph = otherSaveGame.m_mph;
		m_soundOn = otherSaveGame.m_soundOn;
		
		m_helpScreenViewed |= otherSaveGame.m_helpScreenViewed;
		m_creditsViewed |= otherSaveGame.m_creditsViewed;
		m_achievementsViewed |= otherSaveGame.m_achievementsViewed;
		m_leaderboardsViewed |= otherSaveGame.m_leaderboardsViewed;
		m_OBDELIAWebPageViewed |= otherSaveGame.m_OBDELIAWebPageViewed;
		m_twitterViewed |= otherSaveGame.m_twitterViewed;
		m_FBViewed |= otherSaveGame.m_FBViewed;
		m_rateUsTapped |= otherSaveGame.m_rateUsTapped;
		m_feedbackTapped |= otherSaveGame.m_feedbackTapped;
		m_directorTapped |= otherSaveGame.m_directorTapped;
	}
	
	public string GetVersion() {
		return "v"+m_releaseVersion+"."+m_majorVersion+"."+m_minorVersion;
	}
	
	public bool IsDirty() {
		return m_dirty;
	}
	
	public int GetTotalCredits() {
		return m_totalCredits;
	}
	
	/// <summary>
	/// Unknown names read as Hidden, which Resolve relies on for its last-level fallback.
	/// </summary>
	public LevelStatus GetLevelStatus( string levelName ) {
		foreach( LevelDef levelDef in m_levels ) {
			if( levelName == levelDef.m_levelName ) {
				return levelDef.m_levelStatus;
			}
		}
		return LevelStatus.Hidden;
	}
	
	public bool HasLevelBeenCompleted( string levelName ) {
		// Compares against -1 only, so a stored 0 counts as completed and an unknown name counts
		// as not completed.
		return -1 != GetLevelHighscore(levelName) ? true : false;
	}
	
	public bool HasLevelBeenPlayed( string levelName ) {
		LevelDef levelDef = GetLevelDef( levelName );
		if( null == levelDef ) {
			return false;
		}
		return (LevelStatus.Played == levelDef.m_levelStatus) ? true : false;
	}
	
	public bool HasEveryLevelBeenCompleted() {
		// An empty level array yields true.
		foreach( LevelDef levelDef in m_levels ) {
			if( -1 == levelDef.m_highscore ) {
				return false;
			}
		}
		return true;
	}
	
	public int GetLevelHighscore( string levelName ) {
		foreach( LevelDef levelDef in m_levels ) {
			if( levelName == levelDef.m_levelName ) {
				return levelDef.m_highscore;
			}
		}
		return -1;
	}
	
	public int GetNumberNonHiddenVehicles() {
		int count = 0;
		foreach( VehicleDef vehicleDef in m_vehicles ) {
			if (vehicleDef.m_purchaseStatus != PurchaseStatus.Hidden)
				count++;
		}
		return count;
	}
	
	public bool IsVehicleHidden( string vehicleName ) {
		// An unknown vehicle reads as not hidden, whereas GetVehiclePurchaseStatus reads it as
		// Hidden.
		foreach( VehicleDef vehicleDef in m_vehicles ) {
			if( vehicleDef.m_vehicleName == vehicleName ) {
				return vehicleDef.IsHidden();
			}
		}
		return false;
	}
	
	public bool IsVehicleOwned( string vehicleName ) {
		// Owned means Unlocked or FinishedLevel. An unknown name is not owned, which Load, Resolve
		// and StoreLastVehicleUsed use to reject a last vehicle.
		foreach( VehicleDef vehicleDef in m_vehicles ) {
			if( vehicleDef.m_vehicleName == vehicleName ) {
				return vehicleDef.IsUnlocked();
			}
		}
		return false;
	}
	
	public bool IsEveryVehicleOwned( ) {
		foreach( VehicleDef vehicleDef in m_vehicles ) {
			if (vehicleDef.IsUnlocked() == false)
				return false;
		}
		return true;
	}
	
	public bool IsEveryUpgradeUnlocked( ) {
		// Requires exactly Unlocked for each upgrade, and an empty array yields true.
		foreach( UpgradeDef upgradeDef in m_upgrades ) {
			if (upgradeDef.m_purchaseStatus != PurchaseStatus.Unlocked)
				return false;
		}
		return true;
	}
	
	public PurchaseStatus GetVehiclePurchaseStatus( string vehicleName ) {
		foreach( VehicleDef vehicleDef in m_vehicles ) {
			if ( vehicleName == vehicleDef.m_vehicleName ) {
				return vehicleDef.m_purchaseStatus;
			}
		}
		return PurchaseStatus.Hidden;
	}
	
	public bool IsUpgradeHidden( string upgradeName ) {
		// Unknown names log an error and return false.
		foreach( UpgradeDef upgradeDef in m_upgrades ) {
			if( upgradeName == upgradeDef.m_upgradeName ) {
				return upgradeDef.IsHidden();
			}
		}
		Debug.LogError("Failed to find upgrade "+upgradeName+" in savegame!");
		return false;
	}
	
	public bool IsUpgradeLocked( string upgradeName ) {
		foreach( UpgradeDef upgradeDef in m_upgrades ) {
			if( upgradeName == upgradeDef.m_upgradeName ) {
				return upgradeDef.IsLocked();
			}
		}
		Debug.LogError("Failed to find upgrade "+upgradeName+" in savegame!");
		return false;
	}
	
	public int GetUpgradeCount( string upgradeName ) {
		foreach( UpgradeDef upgradeDef in m_upgrades ) {
			if( upgradeName == upgradeDef.m_upgradeName ) {
				return upgradeDef.GetCount();
			}
		}
		Debug.LogError("Failed to find upgrade "+upgradeName+" in savegame!");
		return 0;
	}
	
	public int GetCredits() {
		// Spendable credits are derived rather than stored: the earned total minus the price of
		// each owned vehicle and the total paid for each upgrade, whatever its status. Example:
		// 1000 earned, an owned vehicle bought at 300, a locked one at 0 and upgrades totalling
		// 150 give 550. The result is not clamped.
		int credits = m_totalCredits;
		foreach( VehicleDef vehicleDef in m_vehicles ) {
			if( true == vehicleDef.IsUnlocked() ) {
				credits -= vehicleDef.m_costWhenBought;
			}
		}
		foreach( UpgradeDef upgradeDef in m_upgrades ) {
			credits -= upgradeDef.m_totalPurchaseCost;
		}
		
		return credits;
	}
	
	public bool GetMPH() {
		return m_mph;
	}
	
	public bool GetSoundOn() {
		return m_soundOn;
	}
	
	public bool GetHelpScreenViewed() {
		return m_helpScreenViewed;
	}
	
	public bool GetCreditsViewed() {
		return m_creditsViewed;
	}
	
	public bool GetAchievementsViewed() {
		return m_achievementsViewed;
	}
	
	public bool GetLeaderboardsViewed() {
		return m_leaderboardsViewed;
	}
	
	public bool GetOBDELIAWebPageViewed() {
		return m_OBDELIAWebPageViewed;
	}
	
	public bool GetTwitterViewed() {
		return m_twitterViewed;
	}
	
	public bool GetFBViewed() {
		return m_FBViewed;
	}
	
	public bool GetRateUsTapped() {
		return m_rateUsTapped;
	}
	
	public bool GetFeedbackTapped() {
		return m_feedbackTapped;
	}
	
	public bool GetDirectorTapped() {
		return m_directorTapped;
	}
	
	// Setters
	// ===========================================
	
	public bool HasVehicleFinishedALevel(string vehicleName) {
		foreach( VehicleDef vehicleDef in m_vehicles ) {
			if( vehicleName == vehicleDef.m_vehicleName ) {
				return vehicleDef.m_purchaseStatus == PurchaseStatus.FinishedLevel;
			}
		}
		Debug.LogError("Failed to find vehicle "+vehicleName);
		return false;
	}
	
	public bool FinishedLevelWithVehicle(string vehicleName) {
		// Returns true only for the Unlocked to FinishedLevel change. A vehicle that is already
		// FinishedLevel, Locked or Hidden returns false with no change.
		foreach( VehicleDef vehicleDef in m_vehicles ) {
			if( vehicleName == vehicleDef.m_vehicleName ) {		
				if ( vehicleDef.m_purchaseStatus == PurchaseStatus.Unlocked) {
					vehicleDef.FinishedLevel();
					m_dirty = true;
					return true;
				}
				return false;
			}
		}
		Debug.LogError("Failed to find vehicle "+vehicleName);
		return false;
	}
	
	/// <summary>
	/// For a known level this delegates to LevelDef.PostScore and marks the save dirty. For an
	/// unknown name nothing is stored, yet it reports a new high score equal to the posted score.
	/// </summary>
	public void PostScore( string levelName, int score, out bool newHighScore, out int highscore ) {
		newHighScore = false;
		highscore = 0;
		foreach ( LevelDef levelDef in m_levels ) {
			if( levelName == levelDef.m_levelName ) {
				levelDef.PostScore(score, out newHighScore,out highscore);
				m_dirty = true;
				return;
			}
		}
		newHighScore = true;
		highscore = score;
		return;
	}
	
	public void UnlockLevel( string levelName ) {
		// The loop does not stop at the first match, so every level sharing the name is unlocked.
		// The dirty flag is set only when a name matches.
		foreach ( LevelDef levelDef in m_levels ) {
			if( levelName == levelDef.m_levelName ) {
				levelDef.UnlockLevel();
				m_dirty = true;
			}
		}
	}
	
	public void PlayedLevel( string levelName ) {
		foreach ( LevelDef levelDef in m_levels ) {
			if( levelName == levelDef.m_levelName ) {
				levelDef.PlayedLevel();
				m_dirty = true;
			}
		}
	}
	
	public void UnhideVehicles( string[] vehicleNames ) {
		foreach( string vehicleName in vehicleNames ) {
			UnhideVehicle(vehicleName);
		}
	}
	
	public void UnlockVehicle( string vehicleName, int cost ) {
		// Through VehicleDef.Buy, any earlier price is overwritten and a FinishedLevel vehicle
		// drops back to Unlocked.
		foreach ( VehicleDef vehicleDef in m_vehicles ) {
			if( vehicleName == vehicleDef.m_vehicleName ) {
				vehicleDef.Buy( cost );
				m_dirty = true;
				return;
			}
		}
		Debug.LogError("Failed to find vehicle "+vehicleName+" in savegame!");
		return;
	}	
	
	public void UnhideVehicle( string vehicleName ) {
		// Marks dirty whenever the name matches, even when the vehicle was not Hidden and nothing
		// changed.
		foreach ( VehicleDef vehicleDef in m_vehicles ) {
			if( vehicleName == vehicleDef.m_vehicleName ) {
				vehicleDef.Unhide();
				m_dirty = true;
				return;
			}
		}
		Debug.LogError("Failed to find vehicle "+vehicleName+" in savegame!");
		return;
	}	
	
	public void UnlockUpgrades( string[] upgrades, int amount ) {
		// Grants amount of each named upgrade at zero cost, so GetCredits is unaffected.
		// BuyUpgrade logs any unknown name.
		foreach( string upgrade in upgrades ) {
			BuyUpgrade(upgrade,amount,0);
		}
	}
	
	public void BuyUpgrade( string upgradeName, int amount, int cost ) {
		foreach ( UpgradeDef upgradeDef in m_upgrades ) {
			if( upgradeName == upgradeDef.m_upgradeName ) {
				upgradeDef.Buy(amount,cost);
				m_dirty = true;
				return;
			}
		}
		Debug.LogError("Failed to find upgrade "+upgradeName+" in savegame!");
		return;
	}	
	
	public void Consume( string upgradeName ) {
		foreach ( UpgradeDef upgradeDef in m_upgrades ) {
			if( upgradeName == upgradeDef.m_upgradeName ) {
				upgradeDef.Consume();
				m_dirty = true;
				return;
			}
		}
		Debug.LogError("Failed to find upgrade "+upgradeName+" in savegame!");
		return;
	}	
	
	public void GiveCredits(int credits) {
		// A negative argument lowers the total, and Load rejects a saved total below zero.
		m_totalCredits += credits;
		m_dirty = true;
	}
	
	public void StoreLastLevelLoaded() {
		StoreLastLevelLoaded(m_toSaveLastLevelLoaded);
	}
		
	public void StoreLastLevelLoaded( string levelName ) {
		// Marks dirty if either the live value or the pending copy differs, so both are resynced.
		// Example: after Resolve sets m_lastLevelLoaded to StadiumLevelIntro while the pending
		// copy holds another level, the parameterless overload restores that level and sets the
		// dirty flag.
		if( (m_lastLevelLoaded != levelName) || (m_toSaveLastLevelLoaded != levelName) ) {
			m_lastLevelLoaded = levelName;
			m_toSaveLastLevelLoaded = levelName;
			m_dirty = true;
		}
	}
	
	public void StoreLastVehicleUsed() {
		StoreLastVehicleUsed(m_toSaveLastVehicleUsed);
	}
	
	public void StoreLastVehicleUsed( string vehicleName ) {
		// A vehicle that is not owned is ignored without a log, leaving both copies unchanged.
		if( true == IsVehicleOwned(vehicleName) ) {
			if( (m_lastVehicleUsed != vehicleName) || (m_toSaveLastVehicleUsed != vehicleName) ) {
				m_lastVehicleUsed = vehicleName;
				m_toSaveLastVehicleUsed = vehicleName;
				m_dirty = true;
			}
		}
	}	
	
	public void StoreMPH( ) {
		StoreMPH(m_toSaveMPH);
	}
	
	public void StoreMPH( bool mph ) {
		// Same pattern as StoreLastLevelLoaded, applied to the speed unit setting.
		if( (mph != m_mph) || (mph != m_toSaveMPH) ){
			m_mph = mph;
			m_toSaveMPH = mph;
			m_dirty = true;
		}
	}
	
	public void StoreSoundOn( ) {
		StoreSoundOn(m_toSaveSoundOn);
	}
	
	public void StoreSoundOn( bool soundOn ) {
		if( (soundOn != m_soundOn) || (soundOn != m_toSaveSoundOn) ){
			m_soundOn = soundOn;
			m_toSaveSoundOn = soundOn;
			m_dirty = true;
		}
	}
	
	public bool SetHelpScreenViewed() {
		// Returns true only on the call that first sets the flag, so a caller can act once. Later
		// calls return false without marking dirty.
		if( false == m_helpScreenViewed ) {
			m_helpScreenViewed = true;
			m_dirty = true;
			return true;
		}
		return false;
	}	
	
	public bool SetCreditsViewed() {
		if( false == m_creditsViewed ) {
			m_creditsViewed = true;
			m_dirty = true;
			return true;
		}
		return false;
	}	
	
	public bool SetAchievementsViewed() {
		if( false == m_achievementsViewed ) {
			m_achievementsViewed = true;
			m_dirty = true;
			return true;
		}
		return false;
	}	
	
	public bool SetLeaderboardsViewed() {
		if( false == m_leaderboardsViewed ) {
			m_leaderboardsViewed = true;
			m_dirty = true;
			return true;
		}
		return false;
	}
	
	public bool SetOBDELIAWebPageViewed() {
		if( false == m_OBDELIAWebPageViewed ) {
			m_OBDELIAWebPageViewed = true;
			m_dirty = true;
			return true;
		}
		return false;
	}
	
	public bool SetTwitterViewed() {
		if( false == m_twitterViewed ) {
			m_twitterViewed = true;
			m_dirty = true;
			return true;
		}
		return false;
	}
	
	public bool SetFBViewed() {
		if( false == m_FBViewed ) {
			m_FBViewed = true;
			m_dirty = true;
			return true;
		}
		return false;
	}
	
	public bool SetRateUsTapped() {
		if( false == m_rateUsTapped ) {
			m_rateUsTapped = true;
			m_dirty = true;
			return true;
		}
		return false;
	}
	
	public bool SetFeedbackTapped() {
		if( false == m_feedbackTapped ) {
			m_feedbackTapped = true;
			m_dirty = true;
			return true;
		}
		return false;
	}
	
	public bool SetDirectorTapped() {
		if( false == m_directorTapped ) {
			m_directorTapped = true;
			m_dirty = true;
			return true;
		}
		return false;
	}
	
	public void DebugLockAll()
	{
		// Zeroes earned credits, locks every level and vehicle with scores and prices reset, and
		// hides every upgrade rather than locking it. Among the flags, only the rate-us one is
		// cleared.
		m_totalCredits = 0;
		foreach( LevelDef levelDef in m_levels ) {
			levelDef.DebugLockLevel();
		}
		foreach( VehicleDef vehicleDef in m_vehicles ) {
			vehicleDef.DebugLock();
		}
		foreach( UpgradeDef upgradeDef in m_upgrades ) {
			upgradeDef.DebugHide();
		}
		m_rateUsTapped = false;
		
		m_dirty = true;		
	}
	
	public void DebugUnlockAll()
	{
		// Levels become Unlocked unless already Played, each vehicle is bought at price 0 and each
		// upgrade is unlocked with an empty stock. GetCredits then equals the earned total.
		foreach( LevelDef levelDef in m_levels ) {
			levelDef.DebugUnlockLevel();
		}
		foreach( VehicleDef vehicleDef in m_vehicles ) {
			vehicleDef.Buy(0);
		}
		foreach( UpgradeDef upgradeDef in m_upgrades ) {
			upgradeDef.DebugUnlock();
		}
		
		m_dirty = true;		
	}
	
	public void DebugUnlockAllLevels()
	{
		foreach( LevelDef levelDef in m_levels ) {
			levelDef.DebugUnlockLevel();
		}
		
		m_dirty = true;		
	}
	
	public void DebugGiveHugeScore( string levelName )
	{
		foreach( LevelDef levelDef in m_levels ) {
			if( levelName == levelDef.m_levelName ) {
				levelDef.DebugGiveHugeScore();
				m_dirty = true;
				return;
			}
		}		
		return;
	}
	
	public void DebugHideLevel( string levelName )
	{
		// Like UnlockLevel, this applies to every level with that name.
		foreach( LevelDef levelDef in m_levels ) {
			if( levelName == levelDef.m_levelName ) {
				levelDef.DebugHide();
				m_dirty = true;
			}
		}
	}
	
	public void DebugLockUpgrade( string upgradeName )
	{
		// Locks the upgrade with counts and cost reset, and logs unknown names; m_dirty is not
		// touched here.
		UpgradeDef upgradeDef = GetUpgradeDef(upgradeName);
		if( null != upgradeDef ) {
			upgradeDef.DebugLock();
		} else {
			Debug.LogError("Failed to find upgrade "+upgradeName+" in savegame!");
		}
		
	}
	
	public void DebugHideVehicle( string vehicleName ) 
	{
		foreach( VehicleDef vehicleDef in m_vehicles ) {
			if( vehicleName == vehicleDef.m_vehicleName ) {
				vehicleDef.DebugHide();
				m_dirty = true;
				return;
			}
		}
		Debug.LogError("Failed to find vehicle "+vehicleName+" in savegame!");
		return;
	}	
	
	public void DebugHideAllVehicles() 
	{
		foreach( VehicleDef vehicleDef in m_vehicles ) {
			vehicleDef.DebugHide();
		}
		
		m_dirty = true;
	}		
	
	// Private helpers
	// ===========================================
	
	LevelDef GetLevelDef( string levelName ) {
		// These private lookups return the first match or null, and Resolve uses the null to skip
		// entries it does not know.
		foreach( LevelDef levelDef in m_levels ) {
			if( levelName == levelDef.m_levelName ) {
				return levelDef;
			}
		}
		return null;
	}
	
	VehicleDef GetVehicleDef( string vehicleName ) {
		foreach( VehicleDef vehicleDef in m_vehicles ) {
			if( vehicleName == vehicleDef.m_vehicleName ) {
				return vehicleDef;
			}
		}
		return null;
	}
	
	UpgradeDef GetUpgradeDef( string upgradeName ) {
		foreach( UpgradeDef upgradeDef in m_upgrades ) {
			if( upgradeName == upgradeDef.m_upgradeName ) {
				return upgradeDef;
			}
		}
		return null;
	}
	
	public string GetLastLoadedLevel() {
		return m_lastLevelLoaded;
	}
	
	public string GetLastVehicleUsed() {
		return m_lastVehicleUsed;
	}
}
