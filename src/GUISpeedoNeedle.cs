/*
 * Rotates a needle to show the vehicle rigidbody's forward speed, smoothed and rate-limited;
 * Enable supplies the GameController that Update needs.
 */
using UnityEngine;

public class GUISpeedoNeedle : MonoBehaviour
{
	private GameController m_gameController;
	private float m_oldSpeed;
	private GameObject m_gameObject;
	private float m_maxAcc = 500f;	//deg/s/s

	void Awake()
	{
		m_gameObject = gameObject;
	}

	void Update()
	{
		float km_h = 0f;
		Rigidbody vehicleRB = m_gameController.GetVehicleRB();
		if (vehicleRB)
		{
			// Converts m/s along the forward axis to km/h, so reversing reads as 0.
			km_h = 3.6f * Vector3.Dot(vehicleRB.transform.forward, vehicleRB.velocity);
			km_h = Mathf.Max(0f, km_h);
		}

		// Moves halfway toward the new reading, then caps the change at 500 per second, which is
		// about 8.3 per frame at 60 fps.
		float speed = 0.5f * (km_h + m_oldSpeed);

		if ((speed - m_oldSpeed) / Time.deltaTime > m_maxAcc)
		{
			speed = m_oldSpeed + m_maxAcc * Time.deltaTime;
		}
		else if ((m_oldSpeed - speed) / Time.deltaTime > m_maxAcc)
		{
			speed = m_oldSpeed - m_maxAcc * Time.deltaTime;
		}

		// Speed is capped at 200 and mapped to 90 - 0.9 × speed degrees, so 0 gives 90, 100 gives
		// 0 and 200 gives -90.
		speed = Mathf.Min(speed, 200f);

		float angle = 180f - speed * 0.9f - 90f;

		m_oldSpeed = speed;
		Vector3 eulerAngles = Vector3.zero;
		eulerAngles.z = angle;
		transform.localEulerAngles = eulerAngles;
	}

	public void Enable(GameController gameController)
	{
		m_gameController = gameController;
		m_gameObject.SetActive(true);
		m_oldSpeed = 0f;
		// Sets the needle at once instead of waiting for the next frame.
		Update();
	}

	public void Disable()
	{
		m_gameObject.SetActive(false);
	}
}
