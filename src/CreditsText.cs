/*
 * Start appends the localized string for each key, each on a new line, after the mesh's existing
 * text.
 */
using System.Text;

using UnityEngine;

public class CreditsText : MonoBehaviour 
{
	public TextMesh m_textMesh;
	public string[] m_stringKeys;
	
	void Start()
	{
		StringBuilder sb = new StringBuilder();
		for (int i=0; i<m_stringKeys.Length; i++)
		{
			sb.Append("\n");
			sb.Append(Language.Get(m_stringKeys[i]));
		}
		m_textMesh.text += sb.ToString();
	}
}
