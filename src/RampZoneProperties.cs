/*
 * Shares three rest thresholds (time, linear and angular speed) through a static reference, set by
 * whichever instance was enabled last.
 */
using UnityEngine;

public class RampZoneProperties : MonoBehaviour
{
	public float m_atRestTime = 0.25f;
	public float m_atRestLinearSpeed = 0.2f;
	public float m_atRestAngularSpeed = 0.1f;

	public static RampZoneProperties m_singleton = null;
	
	void Awake()
	{
		if(m_singleton)
			return;
		m_singleton = this;
	}

	void OnEnable()
	{
		m_singleton = this;
	}
}
