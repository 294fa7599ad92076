/*
 * Shows or hides every rope mesh together, for the parachute's open and detach steps.
 */
using UnityEngine;

public class VehicleParachuteRopes : MonoBehaviour
{
	public RopeMesh[] m_ropeMeshs;
	
    public void Show()
	{
		for(int i = 0; i < m_ropeMeshs.Length; ++i)
		{
			m_ropeMeshs[i].Show();
		}
	}
	
	public void Hide()
	{
		for(int i = 0; i < m_ropeMeshs.Length; ++i)
		{
			m_ropeMeshs[i].Hide();
		}	
	}
}
