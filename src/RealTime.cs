/*
 * Measures the unscaled time between consecutive Update calls with Time.realtimeSinceStartup, so
 * it ignores Time.timeScale. GetDelta returns it on a static instance set by whichever was enabled
 * last.
 */
using UnityEngine;

public class RealTime : MonoBehaviour
{
	float m_delta;
	float m_lastTime;

	public static RealTime m_singleton = null;
	
	void Awake()
	{
		if(m_singleton)
			return;
		transform.parent = null;
		m_singleton = this;
	}

	void Start()
	{
		m_lastTime = Time.realtimeSinceStartup;
	}

	void OnEnable()
	{
		m_singleton = this;
	}

	void Update()
	{
		float currentTime = Time.realtimeSinceStartup;
		m_delta = currentTime - m_lastTime;
		m_lastTime = currentTime;
	}

	public float GetDelta()
	{
		return m_delta;
	}
}
