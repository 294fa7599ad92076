using UnityEngine;

// Touch button whose state is set by the GUIScreen that raycasts to its collider child. The screen
// clears it each frame before updating, so just pressed and just released last one frame.
public class GUIButton : MonoBehaviour
{
	protected GameObject m_gameObject;
	private bool m_enabled = true;
	private bool m_pressed = false;
	private bool m_justPressed = false;
	private bool m_wasPressed = false;

	protected virtual void Awake()
	{
		m_gameObject = gameObject;
	}

	public void Clear()
	{
		m_wasPressed = m_pressed;
		m_pressed = false;
		m_justPressed = false;
	}

	// A disabled button ignores touches.
	public void SetJustPressed()
	{
		if (m_enabled)
		{
			m_justPressed = true;
			m_pressed = true;
		}
	}

	public void SetPressed()
	{
		if (m_enabled)
		{
			m_pressed = true;
		}
	}

	public bool IsPressed()
	{
		return m_pressed;
	}

	public bool IsJustPressed()
	{
		return m_justPressed;
	}

	public bool IsJustReleased()
	{
		return m_wasPressed && !m_pressed;
	}

	public virtual void EnableButton()
	{
		m_enabled = true;
	}

	public virtual void DisableButton()
	{
		m_enabled = false;
		m_pressed = false;
		m_justPressed = false;
	}
}
