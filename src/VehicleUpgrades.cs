/*
 * Keeps a vehicle's upgrade flags and turns them into gameplay multipliers, HUD counts, save-game
 * consumption and achievement reports. Init must run first. It clears flags the player neither
 * owns in the save nor gets free from LoadingScreen, then re-enables the free ones, then turns on
 * DanceMoves and Sponsored if the save has them unlocked. SetEnabled, SetFreeUpgrade,
 * ShouldDisableUpgrade and ConsumeUpgrade all key upgrades by the same exact strings, so a new
 * upgrade needs its flag and its name added to each list. ConsumeUpgrades then spends saved copies
 * of enabled consumables that are not free.
 */
using UnityEngine;

public class VehicleUpgrades : MonoBehaviour
{
	/// <summary>
	/// Public so they can be set in the inspector or through SetEnabled; Init may still clear or
	/// set them afterwards.
	/// </summary>
	public bool m_jumpSuspension	= false;
	public bool m_stickierTyres	= false;
	public bool m_antiMono		= false;
	public bool m_antiEndo		= false;
	public bool m_vehicleParachute	= false;
	public bool m_superCharger	= false;
	public bool m_nitro		= false;
	public bool m_quickShift	= false;
	public bool m_unlimitedBoost	= false;
	public bool m_magnetism		= false;
	public bool m_durable		= false;  // makes extra hitpoints
	public bool m_quickTilt		= false;
	public bool m_sponsored		= false;
	public bool m_bailout		= false;
	public bool m_stuntManParachute	= false;
	public bool m_danceMoves	= false;

	/// <summary>
	/// Scales suspension travel, e.g. a base distance of 0.2 becomes 0.3.
	/// </summary>
	private float m_jumpSupensionDistanceMultiplier	= 1.50f;
	private float m_stickierTyresMultiplier		= 1.25f;
	private float m_superChargerTorqueMultiplier	= 1.25f;
	private float m_nitroTorqueMultiplier		= 1.25f;
	private float m_nitroLength			= 2.0f;
	/// <summary>
	/// Shortens shift time to a quarter, e.g. 0.4 s becomes 0.1 s.
	/// </summary>
	private float m_quickShiftMultiplier		= 0.25f;
	private float m_magnetismPickupAttractSizeMultiplier	= 2.0f;
	private	float m_durableHealthMultiplier		= 2f;
	private	float m_quickTiltMultiplier		= 1.5f;
	private	float m_sponsoredScoreMultiplier	= 0.5f;	// extra score

	/// <summary>
	/// These getters return the upgrade's multiplier when its flag is set and a neutral 1
	/// otherwise, so callers can multiply unconditionally, e.g. durable doubles health;
	/// GetNitroLength and GetSponsoredScoreMultiplier follow other rules.
	/// </summary>
	public	float	GetHealthMultiplier()	{	return m_durable		? m_durableHealthMultiplier		: 1f;}
	public	float	GetSuspensionDistanceMultiplier()	{return m_jumpSuspension	? m_jumpSupensionDistanceMultiplier	: 1f;}
	public	float	GetSuperChargerTorqueMultipler()	{return m_superCharger		? m_superChargerTorqueMultiplier		: 1f;}
	public	float	GetNitroTorqueMultipler()		{return m_nitro			? m_nitroTorqueMultiplier		: 1f;}
	/// <summary>
	/// Returns 2.0 whether or not m_nitro is set.
	/// </summary>
	public	float	GetNitroLength()			{return	m_nitroLength;}
	public	float	GetShiftTimeMultiplier()		{return	m_quickShift			? m_quickShiftMultiplier		: 1f;}
	public	float	GetTiltMulitplier()			{return m_quickTilt			? m_quickTiltMultiplier			: 1f;}
	/// <summary>
	/// Falls back to 0 rather than 1, matching the field's extra-score meaning: off adds nothing,
	/// on yields 0.5.
	/// </summary>
	public	float	GetSponsoredScoreMultiplier()		{return m_sponsored		? m_sponsoredScoreMultiplier		: 0f;}
	public	float	GetTyreFrictionMultiplier()		{return m_stickierTyres		? m_stickierTyresMultiplier		: 1f;}
	public	float	GetPickupAttractSizeMultiplier()	{return m_magnetism		? m_magnetismPickupAttractSizeMultiplier: 1f;}

	// informs HUD to how many icons to display
	public int	GetUpgradeCount()
	{
		// Counts fourteen flags; m_sponsored and m_danceMoves are not counted, so with only those
		// two set the result is 0.
		int	result = 0;

		if (m_jumpSuspension)
			result++;
		if (m_stickierTyres)
			result++;
		if (m_antiMono)
			result++;
		if (m_antiEndo)
			result++;
		if (m_vehicleParachute)
			result++;
		if (m_superCharger)
			result++;
		if (m_nitro)
			result++;
		if (m_quickShift)
			result++;
		if (m_unlimitedBoost)
			result++;
		if (m_magnetism)
			result++;
		if (m_durable)
			result++;
		if (m_quickTilt)
			result++;
		if (m_bailout)
			result++;
		if (m_stuntManParachute)
			result++;

		return result;
	}

	/// <summary>
	/// Checks the same fourteen flags as GetUpgradeCount and returns at the first one set; false
	/// when none are.
	/// </summary>
	public bool	AnyUpgradesEnabled()
	{
		// for Sponsored purposes

		if (m_jumpSuspension)
			return true;
		if (m_stickierTyres)
			return true;
		if (m_antiMono)
			return true;
		if (m_antiEndo)
			return true;
		if (m_vehicleParachute)
			return true;
		if (m_superCharger)
			return true;
		if (m_nitro)
			return true;
		if (m_quickShift)
			return true;
		if (m_unlimitedBoost)
			return true;
		if (m_magnetism)
			return true;
		if (m_durable)
			return true;
		if (m_quickTilt)
			return true;
		if (m_bailout)
			return true;
		if (m_stuntManParachute)
			return true;

		return false;
	}

	/// <summary>
	/// Comparison is exact and case-sensitive, so "nitro" matches nothing; unknown or null names
	/// are ignored without error and change no flag.
	/// </summary>
	public void SetEnabled(string upgradeName, bool enabled)
	{
		if ("JumpSuspension" == upgradeName)
			m_jumpSuspension	= enabled;
		else if ("StickierTyres" == upgradeName)
			m_stickierTyres		= enabled;
		else if ("QuickTilt" == upgradeName)
			m_quickTilt		= enabled;
		else if ("AntiMono" == upgradeName)
			m_antiMono		= enabled;
		else if ("AntiEndo" == upgradeName)
			m_antiEndo		= enabled;
		else if ("VehicleParachute" == upgradeName)
			m_vehicleParachute	= enabled;
		else if ("Supercharger" == upgradeName)
			m_superCharger		= enabled;
		else if ("Nitro" == upgradeName)
			m_nitro			= enabled;
		else if ("QuickShift" == upgradeName)
			m_quickShift		= enabled;
		else if ("UnlimitedBoost" == upgradeName)
			m_unlimitedBoost	= enabled;
		else if ("Magnetism" == upgradeName)
			m_magnetism		= enabled;
		else if ("Durable" == upgradeName)
			m_durable		= enabled;
		else if ("Sponsored" == upgradeName)
			m_sponsored		= enabled;
		else if ("Bailout" == upgradeName)
			m_bailout		= enabled;
		else if ("StuntManParachute" == upgradeName)
			m_stuntManParachute	= enabled;
		else if ("DanceMoves" == upgradeName)
			m_danceMoves		= enabled;
	}

	/// <summary>
	/// Passes each flag as the consume argument, so only enabled, non-free upgrades are spent;
	/// VehicleParachute, Bailout, StuntManParachute, Sponsored and DanceMoves are not passed here.
	/// </summary>
	public void	ConsumeUpgrades()
	{
		ConsumeUpgrade("JumpSuspension"	, m_jumpSuspension    );
		ConsumeUpgrade("StickierTyres"	, m_stickierTyres     );
		ConsumeUpgrade("AntiMono"	, m_antiMono          );
		ConsumeUpgrade("AntiEndo"	, m_antiEndo          );
		ConsumeUpgrade("Supercharger"	, m_superCharger      );
		ConsumeUpgrade("Nitro"		, m_nitro             );
		ConsumeUpgrade("QuickShift"	, m_quickShift        );
		ConsumeUpgrade("UnlimitedBoost"	, m_unlimitedBoost    );
		ConsumeUpgrade("Magnetism"	, m_magnetism         );
		ConsumeUpgrade("Durable"	, m_durable           );
		ConsumeUpgrade("QuickTilt"	, m_quickTilt         );
	}

	/// <summary>
	/// A flag survives only if LoadingScreen marks it free or the save holds a count above zero;
	/// m_danceMoves is never touched here.
	/// </summary>
	public void	DisableConsumedUpgrades()
	{
		// make sure only consumable upgrades meant to be enabled will be enabled

		if (ShouldDisableUpgrade("JumpSuspension"))
			m_jumpSuspension	= false;

		if (ShouldDisableUpgrade("StickierTyres"))
			m_stickierTyres		= false;

		if (ShouldDisableUpgrade("AntiMono"))
			m_antiMono		= false;

		if (ShouldDisableUpgrade("AntiEndo"))
			m_antiEndo		= false;

		if (ShouldDisableUpgrade("VehicleParachute"))
			m_vehicleParachute	= false;

		if (ShouldDisableUpgrade("Supercharger"))
			m_superCharger		= false;

		if (ShouldDisableUpgrade("Nitro"))
			m_nitro			= false;

		if (ShouldDisableUpgrade("QuickShift"))
			m_quickShift		= false;

		if (ShouldDisableUpgrade("UnlimitedBoost"))
			m_unlimitedBoost	= false;

		if (ShouldDisableUpgrade("Magnetism"))
			m_magnetism		= false;

		if (ShouldDisableUpgrade("Durable"))
			m_durable		= false;

		if (ShouldDisableUpgrade("QuickTilt"))
			m_quickTilt		= false;

		// unlockable ones

		if (ShouldDisableUpgrade("Sponsored"))
			m_sponsored		= false;

		if (ShouldDisableUpgrade("Bailout"))
			m_bailout		= false;

		if (ShouldDisableUpgrade("StuntManParachute"))
			m_stuntManParachute	= false;
	}

	/// <summary>
	/// Order matters: clearing first and then applying free upgrades keeps a free upgrade on even
	/// when its saved count is 0, and the unlock checks afterwards restore Sponsored if the
	/// clearing step turned it off.
	/// </summary>
	public void	Init()
	{
		DisableConsumedUpgrades();

		SetFreeUpgrades();

		// Only sets, never clears, so an already-set m_danceMoves stays on when not unlocked.
		if (SaveGame.m_singleton.m_saveGameData.IsUpgradeUnlocked("DanceMoves"))
			m_danceMoves = true;

		// For sponsored achievement
		if (SaveGame.m_singleton.m_saveGameData.IsUpgradeUnlocked("Sponsored"))
			m_sponsored = true;
	}

	/// <summary>
	/// Counts the same fourteen flags as GetUpgradeCount but skips free ones, e.g. nitro and
	/// durable enabled with durable free gives 1.
	/// </summary>
	public int GetUpgradesWillBeConsumedCount()
	{
		// informs HUD to how many icons to display

		int	upgradesWillBeConsumedCount = 0;

		if (m_jumpSuspension && !LoadingScreen.m_singleton.IsUpgradeFree("JumpSuspension"))
			upgradesWillBeConsumedCount++;
		if (m_stickierTyres && !LoadingScreen.m_singleton.IsUpgradeFree("StickierTyres"))
			upgradesWillBeConsumedCount++;
		if (m_antiMono && !LoadingScreen.m_singleton.IsUpgradeFree("AntiMono"))
			upgradesWillBeConsumedCount++;
		if (m_antiEndo && !LoadingScreen.m_singleton.IsUpgradeFree("AntiEndo"))
			upgradesWillBeConsumedCount++;
		if (m_vehicleParachute && !LoadingScreen.m_singleton.IsUpgradeFree("VehicleParachute"))
			upgradesWillBeConsumedCount++;
		if (m_superCharger && !LoadingScreen.m_singleton.IsUpgradeFree("Supercharger"))
			upgradesWillBeConsumedCount++;
		if (m_nitro && !LoadingScreen.m_singleton.IsUpgradeFree("Nitro"))
			upgradesWillBeConsumedCount++;
		if (m_quickShift && !LoadingScreen.m_singleton.IsUpgradeFree("QuickShift"))
			upgradesWillBeConsumedCount++;
		if (m_unlimitedBoost && !LoadingScreen.m_singleton.IsUpgradeFree("UnlimitedBoost"))
			upgradesWillBeConsumedCount++;
		if (m_magnetism && !LoadingScreen.m_singleton.IsUpgradeFree("Magnetism"))
			upgradesWillBeConsumedCount++;
		if (m_durable && !LoadingScreen.m_singleton.IsUpgradeFree("Durable"))
			upgradesWillBeConsumedCount++;
		if (m_quickTilt && !LoadingScreen.m_singleton.IsUpgradeFree("QuickTilt"))
			upgradesWillBeConsumedCount++;
		if (m_bailout && !LoadingScreen.m_singleton.IsUpgradeFree("Bailout"))
			upgradesWillBeConsumedCount++;
		if (m_stuntManParachute && !LoadingScreen.m_singleton.IsUpgradeFree("StuntManParachute"))
			upgradesWillBeConsumedCount++;

		return upgradesWillBeConsumedCount;
	}

	/// <summary>
	/// Only ever enables; a non-free upgrade keeps whatever state DisableConsumedUpgrades left it
	/// in.
	/// </summary>
	private void	SetFreeUpgrades()
	{
		SetFreeUpgrade("JumpSuspension");
		SetFreeUpgrade("StickierTyres");
		SetFreeUpgrade("AntiMono");
		SetFreeUpgrade("AntiEndo");
		SetFreeUpgrade("VehicleParachute");
		SetFreeUpgrade("Supercharger");
		SetFreeUpgrade("Nitro");
		SetFreeUpgrade("QuickShift");
		SetFreeUpgrade("UnlimitedBoost");
		SetFreeUpgrade("Magnetism");
		SetFreeUpgrade("Durable");
		SetFreeUpgrade("QuickTilt");
		SetFreeUpgrade("Sponsored");
		SetFreeUpgrade("Bailout");
		SetFreeUpgrade("StuntManParachute");
		SetFreeUpgrade("DanceMoves");
	}

	private void	SetFreeUpgrade(string upgradeName)
	{
		if (LoadingScreen.m_singleton.IsUpgradeFree(upgradeName))
			SetEnabled(upgradeName, true);
	}

	/// <summary>
	/// True only when both conditions hold, e.g. a non-free upgrade with saved count 0 is disabled,
	/// while count 1 or a free upgrade keeps it.
	/// </summary>
	private bool	ShouldDisableUpgrade(string upgradeName)
	{
		return (!LoadingScreen.m_singleton.IsUpgradeFree(upgradeName)
				&& 0 == SaveGame.m_singleton.m_saveGameData.GetUpgradeCount(upgradeName));
	}

	/// <summary>
	/// Public single-upgrade entry; always consumes unless the upgrade is free.
	/// </summary>
	public void	ConsumeUpgrade(string upgradeName)
	{
		ConsumeUpgrade(upgradeName, true);
	}

	/// <summary>
	/// The consume flag lets ConsumeUpgrades pass each enabled state straight through, so disabled
	/// upgrades cost nothing.
	/// </summary>
	private void	ConsumeUpgrade(string upgradeName, bool consume)
	{
		if (consume && !LoadingScreen.m_singleton.IsUpgradeFree(upgradeName))
			SaveGame.m_singleton.m_saveGameData.Consume(upgradeName);
	}


	/// <summary>
	/// Bailout, Sponsored and DanceMoves complete their achievement just by being enabled;
	/// UnlimitedBoost and VehicleParachute also need the matching usage flag from the caller.
	/// </summary>
	public void	ReportAchievementProgress(	bool boostEverPressed,
							bool vehicleParachuteUsed,
							bool stuntManParachuteUsed,
							string vehicleName)
	{
		if (m_bailout)
			SocialManager.m_singleton.ReportCompleted("grp.UsedBailOut", vehicleName);
		if (m_unlimitedBoost && boostEverPressed)
			SocialManager.m_singleton.ReportCompleted("grp.UsedUnlimitedBoost", vehicleName);
		if (m_vehicleParachute && vehicleParachuteUsed)
			SocialManager.m_singleton.ReportCompleted("grp.UsedVehicleParachute", vehicleName);
		if (m_sponsored)
			SocialManager.m_singleton.ReportCompleted("grp.UsedSponsored", vehicleName);
		if (m_danceMoves)
			SocialManager.m_singleton.ReportCompleted("grp.UsedDanceMoves", vehicleName);

		// Either or both anti flags add a single 10.0 of progress, not 20.
		if (m_antiEndo || m_antiMono)
			SocialManager.m_singleton.AddProgress("grp.UpgradeGrounded", 10.0f, vehicleName);
		if (m_superCharger)
			SocialManager.m_singleton.AddProgress("grp.UpgradePowerHungry", 10.0f, vehicleName);
		if (m_nitro)
			SocialManager.m_singleton.AddProgress("grp.UpgradeNitro", 10.0f, vehicleName);
		if (m_quickShift)
			SocialManager.m_singleton.AddProgress("grp.UpgradeShifty", 10.0f, vehicleName);
		if (m_magnetism)
			SocialManager.m_singleton.AddProgress("grp.UpgradeMagnetism", 10.0f, vehicleName);
		if (m_durable)
			SocialManager.m_singleton.AddProgress("grp.UpgradeAmour", 10.0f, vehicleName);
		// Needs both upgrades together; either alone adds nothing.
		if (m_stickierTyres && m_jumpSuspension)
			SocialManager.m_singleton.AddProgress("grp.UpgradeOffroader", 10.0f, vehicleName);
		if (m_stuntManParachute && stuntManParachuteUsed)
			SocialManager.m_singleton.AddProgress("grp.UpgradeSkyDiver", 10.0f, vehicleName);}
}
