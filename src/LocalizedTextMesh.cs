using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class LocalizedTextMesh : MonoBehaviour
{
    // assigned in editor
    [SerializeField] TextMesh m_textMesh;

    [SerializeField] string       m_textKey = string.Empty;
    LanguageCode                  m_langCode; // language that the text is in, to detect language change

    // make sure that no other objects try to use this TextMesh before this has been initialized
    void Awake()
    {
        SetLocalizedText();
    }

    // in editor, can turn this script off and on for serialized strings too (sigh)
    public void OnEnable()
    {
        // The text is re-localized only when the language changed while the object was disabled.
        if (Language.CurrentLanguage() != m_langCode)
            ChangedLanguage();
    }

    public void ChangedLanguage()
    {
        SetLocalizedText();
    }

    public void SetTextKey(string textKey)
    {
        m_textKey = textKey;
        SetLocalizedText();
    }

    void SetLocalizedText()
    {
        // Outside play mode the text is left as serialized. An empty key also leaves the mesh text
        // unchanged.
        if (Application.isPlaying)
        { 
            m_langCode = Language.CurrentLanguage();

            if (!string.IsNullOrEmpty(m_textKey))
                m_textMesh.text = Language.Get(m_textKey);
        }
    }
}
