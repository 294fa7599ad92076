/*
 * Records, for each gear, the lowest engine RPM seen while accelerating and shows one rounded
 * value per line; Reset must run before Update uses the engine.
 */
using UnityEngine;

public class ShiftRPMUI : MonoBehaviour
{
	private Engine m_engine;

	private float[] m_gearMinRPM = new float[6];

	public void Reset(Engine engine) {
		m_engine = engine;

		if (m_engine.m_gears.Length > m_gearMinRPM.Length) {
			Debug.LogError ("Engine has more gears than ShiftRPMUI!");
		}
		
		guiText.text = string.Empty;
		for (int i = 0; i < m_engine.m_gears.Length; i++) {
			m_gearMinRPM [i] = -1.0f;
		}
	}


	void Update() {

		if (m_engine.GetAccel ()) {
			int gear = m_engine.GetGear ();
			float rpm = m_engine.GetRPM ();

			// -1 marks a gear with no sample yet, so its first reading always replaces it.
			if ((rpm < m_gearMinRPM [gear]) || (m_gearMinRPM [gear] == -1.0f)) {
				m_gearMinRPM [gear] = rpm;
			}
		}

		guiText.text = string.Empty;
		for (int i = 0; i < m_engine.m_gears.Length; i++) {
			guiText.text += Mathf.RoundToInt( m_gearMinRPM [i]) + "\n";
		}
	}
}
