/*
 * Shows one of two objects, selected or unselected, activating exactly one.
 */
using UnityEngine;

public class ChapterButton : GUIButton
{
	public GameObject m_selectedGO;

	public GameObject m_unselectedGO;

	public void SetSelected(bool selected)
	{
		m_selectedGO.SetActive(selected);
		m_unselectedGO.SetActive(!selected);
	}
}
