using UnityEngine;

/// <summary>
/// Drives the vehicle in place of the player (cutscene levels): from Go it accelerates after
/// m_startTime, boosts at m_boostTime and brakes from m_brakeTime (a negative time: never).
/// </summary>
public class CarControlScript : MonoBehaviour
{
	public float m_startTime = 0.0f;
	public float m_boostTime = -1.0f;
	public float m_brakeTime = -1.0f;

	private Car m_car;
	private float m_timer;

	public void Go(Car car)
	{
		m_car = car;
		m_timer = 0.0f;
	}

	// Called every frame of the take while the vehicle is driven.
	public void UpdateState()
	{
		m_timer += Time.deltaTime;
		if (0.0f <= m_brakeTime && m_brakeTime <= m_timer)
		{
			m_car.ApplyBrakes();
		}
		else if (m_startTime <= m_timer)
		{
			m_car.ReleaseBrakes();
			m_car.ApplyAccelerator();
		}
		if (0.0f <= m_boostTime && m_boostTime <= m_timer && m_car.IsRocketAvailable() && !m_car.IsRocketActive())
		{
			m_car.ActivateRocket();
		}
	}
}
