using UnityEngine;

// HUD gauge whose bar shrinks along x as the car's rocket time runs out.
public class GUIBoostGauge : MonoBehaviour
{
	public Transform m_bar;

	private Car m_car;
	private Vector3 m_barScale;

	private void Awake()
	{
		if (null == m_bar)
		{
			Debug.LogError("Missing Bar!");
		}
		m_barScale = m_bar.localScale;
	}

	private void Update()
	{
		if (m_car)
		{
			Vector3 scale = m_barScale;
			scale.x *= Mathf.Clamp(m_car.GetRocketTimeLeft() / m_car.m_rocketDuration, 0.0f, 1.0f);
			m_bar.localScale = scale;
		}
	}

	public void SetCar(Car car)
	{
		m_car = car;
	}

	public void Enable()
	{
		gameObject.SetActive(true);
		Update();
	}

	public void Disable()
	{
		gameObject.SetActive(false);
	}
}
