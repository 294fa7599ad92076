using UnityEngine;

// Letterbox bars that grow in from the screen edges; timed on real time as the options screen runs
// while the game is paused.
public class GUIBlackBars : MonoBehaviour
{
	public Transform[] m_bars;
	public float m_animateTime = 1.0f;

	private Vector3[] m_barScales;
	private float m_startTime;

	private void Awake()
	{
		if (0.0f >= m_animateTime)
		{
			Debug.LogError("Animate Time must be greater than zero!");
		}
		m_barScales = new Vector3[m_bars.Length];
		for (int i = 0; i < m_bars.Length; ++i)
		{
			m_barScales[i] = m_bars[i].localScale;
		}
	}

	private void Update()
	{
		float f = Mathf.Min((Time.realtimeSinceStartup - m_startTime) / m_animateTime, 1.0f);
		for (int i = 0; i < m_bars.Length; ++i)
		{
			Vector3 scale = m_barScales[i];
			scale.y *= f;
			m_bars[i].localScale = scale;
		}
	}

	public void AnimateIn()
	{
		gameObject.SetActive(true);
		m_startTime = Time.realtimeSinceStartup;
		Update();
	}

	public bool AreIn()
	{
		return Time.realtimeSinceStartup - m_startTime >= m_animateTime;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
