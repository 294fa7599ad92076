/*
 * Confirmation screen that records whether the player cancelled or confirmed quitting. The owner
 * calls Show, then polls GetResult until it is no longer None.
 */
using UnityEngine;

public class QuitScreen : GUIScreen
{
	public GUIButton m_cancelButton = null;
	public GUIButton m_confirmButton = null;

	public enum Result { None, Done, Quit };
	private GameObject m_gameObject = null;
	private Result m_result = Result.None;

	protected override void Awake()
	{
		base.Awake();

		if (null == m_cancelButton)
		{
			Debug.LogError("Missing Cancel Button!");
		}
		if (null == m_confirmButton)
		{
			Debug.LogError("Missing Confirm Button!");
		}

		m_gameObject = gameObject;
	}

	public void Show()
	{
		m_result = Result.None;
		m_gameObject.SetActive(true);
	}

	public void Hide()
	{
		m_gameObject.SetActive(false);
	}

	public Result GetResult()
	{
		return m_result;
	}

	private void Update()
	{
		// Once a result is set, input is ignored until Show resets it to None.
		if (Result.None != m_result)
		{
			return;
		}
		m_cancelButton.Clear();
		m_confirmButton.Clear();
		UpdateButtonStates();
		if (m_cancelButton.IsJustPressed() || Utils.IsBackPressed())
		{
			m_result = Result.Done;
		}
		// This is checked after cancel, so if both happen in the same frame the result is Quit.
		if (m_confirmButton.IsJustPressed())
		{
			m_result = Result.Quit;
		}
	}
}
