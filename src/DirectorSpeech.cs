using UnityEngine;

// One thing the director says, shown in the scene's director bubble.
public class DirectorSpeech : MonoBehaviour
{
	public string m_textKey;
	public DirectorBubbles.Size m_size = DirectorBubbles.Size.Small;

	private bool m_showing = false;
	private bool m_nextButton = false;
	private bool m_backButton = false;

	// The back button also counts as next where nothing else takes it, as over the pause screen.
	public void Show(bool nextButton, bool backButton)
	{
		DirectorBubbles bubbles = DirectorBubbles.m_singleton;
		if (null == bubbles)
		{
			Debug.LogError("Missing DirectorBubbles!");
		}
		m_showing = true;
		m_nextButton = nextButton;
		m_backButton = backButton;
		bubbles.Show(Language.Get(m_textKey), m_size);
		bubbles.m_nextButton.gameObject.SetActive(nextButton);
	}

	// The speech on show is shown again in the language now in use (the saved one, once the save is read).
	public void Relocalize()
	{
		if (m_showing)
		{
			Show(m_nextButton, m_backButton);
		}
	}

	// Only the speech on show hides the bubble, which the speeches share.
	public void Hide()
	{
		if (m_showing)
		{
			m_showing = false;
			DirectorBubbles.m_singleton.Hide();
		}
	}

	public bool GetNextPressed()
	{
		return m_showing && ((m_nextButton && DirectorBubbles.m_singleton.m_nextButton.IsJustPressed()) || (m_backButton && Utils.IsBackPressed()));
	}
}
