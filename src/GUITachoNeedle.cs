/*
 * Rotates a needle about z to show engine RPM, smoothing the value and limiting how fast the
 * needle can move.
 */
using UnityEngine;

public class GUITachoNeedle : MonoBehaviour
{
	private float m_oldRPM;
	private Transform m_transform;
	private float m_maxAcc = 10000;

	void Awake()
	{
		m_transform = transform;
	}

	public void Reset()
	{
		m_oldRPM = 0;
	}

	public void UpdateTacho(float rpm, float maxRPM)
	{
		//add low pass filter on RPM
		float interpRPM = (rpm + m_oldRPM) * 0.5f;
		if (m_maxAcc < (interpRPM - m_oldRPM) / Time.deltaTime)
		{
			interpRPM = m_oldRPM + m_maxAcc * Time.deltaTime;
		}
		else if (m_maxAcc < (m_oldRPM - interpRPM) / Time.deltaTime)
		{
			interpRPM = m_oldRPM - m_maxAcc * Time.deltaTime;
		}

		// 0 RPM maps to 90° and maxRPM to -90°. Lerp clamps, so readings above maxRPM stay at
		// -90°.
		float angle = Mathf.Lerp(90f, -90f, (interpRPM / maxRPM));
		m_oldRPM = interpRPM;

		Vector3 rotation = Vector3.zero;
		rotation.z = angle;
		
		m_transform.localEulerAngles = rotation;
    }
}
