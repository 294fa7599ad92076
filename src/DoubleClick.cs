using UnityEngine;

// Double-tap detector polled once a frame by its owner; real time, so it works while paused.
public class DoubleClick
{
	public float m_maxInterval = 0.4f;

	private float m_lastClickTime = -1.0f;

	public void Reset()
	{
		m_lastClickTime = -1.0f;
	}

	// True on the second click of a pair; that click does not start a new pair.
	public bool Update()
	{
		if (!Utils.GetMouseButtonDown())
		{
			return false;
		}
		float now = Time.realtimeSinceStartup;
		if (0.0f <= m_lastClickTime && now - m_lastClickTime <= m_maxInterval)
		{
			Reset();
			return true;
		}
		m_lastClickTime = now;
		return false;
	}
}
