using UnityEngine;

// Button whose sprite blinks between white and the flash colour to draw the eye; the blink runs on
// real time so it carries on while the game is paused.
public class FlashingButton : GUIButton
{
	public Color m_flashColour = Color.grey;
	public float m_flashPeriod = 0.25f;

	protected tk2dSprite m_sprite;
	private bool m_flashing = false;

	protected override void Awake()
	{
		base.Awake();
		m_sprite = GetComponent<tk2dSprite>();
		if (null == m_sprite)
		{
			Debug.LogError("Missing tk2dSprite!");
		}
	}

	private void Update()
	{
		if (m_flashing)
		{
			bool on = 0 == Mathf.FloorToInt(Time.realtimeSinceStartup / m_flashPeriod) % 2;
			m_sprite.color = on ? m_flashColour : Color.white;
		}
	}

	public void StartFlashing()
	{
		m_flashing = true;
	}

	public void StopFlashing()
	{
		// May be called before Awake when the button has not been active yet.
		if (m_flashing && m_sprite)
		{
			m_sprite.color = Color.white;
		}
		m_flashing = false;
	}
}
