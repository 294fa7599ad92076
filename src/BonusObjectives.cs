using UnityEngine;

/// <summary>
/// The level's bonus objectives, set per level on the Game Controller. ObjectivesDisplay shows
/// them; Score checks them when a take is won and then pays the level's bonus.
/// </summary>
public class BonusObjectives : MonoBehaviour
{
	public bool m_vehicle = false;			// finish with m_vehicleName
	public string m_vehicleName = string.Empty;
	public bool m_noUpgrades = false;
	public bool m_backFlip = false;
	public bool m_frontFlip = false;
	public bool m_star = false;				// collect a star pickup
	public bool m_upright = false;			// stop on all wheels
	public int m_maxUpgrades = 0;			// at most this many upgrades; zero for no limit
	public bool m_longBonusText = false;

	public int GetObjectiveCount()
	{
		int count = 0;
		foreach (bool objective in new bool[] { m_vehicle, m_noUpgrades, m_backFlip, m_frontFlip, m_star, m_upright, 0 < m_maxUpgrades })
		{
			if (objective)
			{
				count++;
			}
		}
		return count;
	}
}
