/*
 * Draws a white "Tap to Continue" label centred near the bottom of the screen, with the size
 * doubled and the medium font used on retina displays.
 */
using UnityEngine;

public class IntroText : MonoBehaviour
{
	public Font m_fontSmall;
	public Font m_fontMedium;
	private Font m_loadingFont;
	private int m_buttonSize = 64;

	void Awake()
	{
		useGUILayout = false;
		if(Platforms.IsRetina)
		{
			m_buttonSize *= 2;
			m_loadingFont = m_fontMedium;
		}
		else
		{
			m_loadingFont = m_fontSmall;
		}
	}

	void OnGUI()
	{
		// The colour and font are restored afterwards so other OnGUI code is unaffected.
		Color savedColor = GUI.color;
		Font savedFont = GUI.skin.font;

		GUI.color = Color.white;
		GUI.skin.font = m_loadingFont;
		GUI.Label(new Rect(0.5f*Screen.width-1.1f*m_buttonSize,
				Screen.height-0.5f*m_buttonSize, 2.2f*m_buttonSize,
				m_buttonSize), "Tap to Continue");

		GUI.skin.font = savedFont;
		GUI.color = savedColor;
	}
}
