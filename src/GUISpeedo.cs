/*
 * Chooses among four speedometer objects: SD on iPhone and HD elsewhere, each in km/h or mph
 * according to the saved setting. Init hides the objects not in use and records the resolution;
 * Enable and Disable then show or hide the objects for that resolution, reading the unit setting
 * again each time.
 */
using UnityEngine;

public class GUISpeedo : MonoBehaviour
{
	public GameObject m_speedoKPHSD;
	public GameObject m_speedoKPHHD;
	public GameObject m_speedoMPHSD;
	public GameObject m_speedoMPHHD;

	private bool m_hd;

	public void	Init()
	{
		if (Platform.iPhone == Platforms.platform)
		{
			m_hd = false;
			m_speedoKPHHD.SetActive(false);
			m_speedoMPHHD.SetActive(false);

			if (SaveGame.m_singleton.m_saveGameData.GetMPH())
			{
				m_speedoKPHSD.SetActive(false);
			}
			else
			{
				m_speedoMPHSD.SetActive(false);
			}
		}
		else
		{
			m_hd = true;

			// The SD objects may be unassigned on non-iPhone setups, so they are hidden only when
			// present.
			if (m_speedoKPHSD)
			{
				m_speedoKPHSD.SetActive(false);
				m_speedoMPHSD.SetActive(false);
			}

			if (SaveGame.m_singleton.m_saveGameData.GetMPH())
			{
				m_speedoKPHHD.SetActive(false);
			}
			else
			{
				m_speedoMPHHD.SetActive(false);
			}
		}
	}

	public void	Enable()
	{
		// The unit is read again here, so a change since Init picks the matching dial; Disable
		// hides both units.
		if (SaveGame.m_singleton.m_saveGameData.GetMPH())
		{
			if (m_hd)
			{
				m_speedoMPHHD.SetActive(true);
			}
			else
			{
				m_speedoMPHSD.SetActive(true);
			}
		}
		else
		{
			if (m_hd)
			{
				m_speedoKPHHD.SetActive(true);
			}
			else
			{
				m_speedoKPHSD.SetActive(true);
			}
		}
	}

	public void	Disable()
	{
		if (m_hd)
		{
			m_speedoKPHHD.SetActive(false);
			m_speedoMPHHD.SetActive(false);
		}
		else
		{
			m_speedoKPHSD.SetActive(false);
			m_speedoMPHSD.SetActive(false);
		}
	}
}
