using UnityEngine;

// The loading screen's backdrop in the level's colour with the level's loading text on it.
public class LoadingScreenText : MonoBehaviour
{
	public tk2dSprite m_background;
	public TextMesh m_text;

	public void Show(Color backgroundColour, string textKey)
	{
		gameObject.SetActive(true);
		m_background.color = backgroundColour;
		m_text.text = (0 < textKey.Length) ? Language.Get(textKey) : string.Empty;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
