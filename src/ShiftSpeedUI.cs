/*
 * Records, for each gear, the highest drive-wheel speed seen while accelerating and shows one
 * rounded value per line; Reset must run first.
 */
using UnityEngine;

public class ShiftSpeedUI : MonoBehaviour
{
	private Car m_car;
	private Engine m_engine;

	private float[] m_gearMaxSpeed = new float[6];


	public void Reset(Car car, Engine engine) {
		m_car = car;
		m_engine = engine;

		if (m_engine.m_gears.Length > m_gearMaxSpeed.Length) {
			Debug.LogError ("Engine has more gears than ShiftSpeedUI!");
		}

		guiText.text = string.Empty;
		for (int i = 0; i < m_engine.m_gears.Length; i++) {
			m_gearMaxSpeed [i] = 0.0f;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if (m_engine.GetAccel ()) {
			int gear = m_engine.GetGear ();
			//Speed from the drive wheel RPM and radius
			float speed = m_car.GetDriveWheelRPM () * Mathf.PI * 2.0f * m_car.GetDriveWheelRadius () * 0.001f * 60.0f;
			// Revolutions per minute times circumference gives metres per minute, and times 60 and
			// 0.001 gives km/h; negative speeds clamp to zero and never raise a maximum.
			speed = Mathf.Max (0.0f, speed);

			if (speed > m_gearMaxSpeed [gear]) {
				m_gearMaxSpeed [gear] = speed;
			}
		}

		guiText.text = string.Empty;
		for (int i = 0; i < m_engine.m_gears.Length; i++) {
			guiText.text += Mathf.RoundToInt (m_gearMaxSpeed [i]) + "\n";
		}
	}
}
