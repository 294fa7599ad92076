using UnityEngine;

// Full-screen colour drawn over the game cameras by the sprite on this object, faded from its
// current colour to a new one.
public class CameraFade : MonoBehaviour
{
	private tk2dSprite m_sprite;
	private Color m_color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
	private Color m_startColor;
	private Color m_endColor;
	private float m_duration;
	private float m_timer;
	private bool m_fading;
	private bool m_paused;
	
	void Awake()
	{
		m_sprite = GetComponent<tk2dSprite>();
		if(null == m_sprite)
		{
			Debug.LogError("Missing sprite in CameraFade");
		}
	}
	
	// A duration of zero or less sets the colour at once.
	public void StartFade(Color color, float duration)
	{
		m_startColor = m_color;
		m_endColor = color;
		m_duration = duration;
		m_timer = 0.0f;
		m_fading = 0.0f < duration;
		if(!m_fading)
		{
			SetColor(color);
		}
	}
	
	void Update()
	{
		if(m_paused || !m_fading)
		{
			return;
		}
		m_timer = Mathf.Min(m_timer + Time.deltaTime, m_duration);
		Color color;
		Utils.InterpolateColor(m_timer / m_duration, m_startColor, m_endColor, out color);
		SetColor(color);
		m_fading = m_timer < m_duration;
	}
	
	private void SetColor(Color color)
	{
		m_color = color;
		m_sprite.color = color;
	}
	
	public bool IsIdle()
	{
		return !m_fading;
	}
	
	public void SetPaused(bool paused)
	{
		m_paused = paused;
	}
}
