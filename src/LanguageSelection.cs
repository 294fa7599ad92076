/*
 * Holds the language code that a language button selects, EN by default; LanguageSelect reads it
 * when the button is pressed.
 */
using UnityEngine;

public class LanguageSelection : MonoBehaviour
{
	public LanguageCode m_code = LanguageCode.EN;
}
