/*
 * Shows one achievement row: Set fills the localized title, description and points and switches
 * between the achieved and not-achieved icons, remembering the flag so UnPause can apply the icons
 * again later.
 */
using UnityEngine;

public class AchievementListItem : MonoBehaviour 
{
	public TextMesh		m_name;
	public TextMesh		m_desc;
	public TextMesh		m_points;
	public GameObject	m_achievedIcon;
	public GameObject	m_notAchievedIcon;
	
	private bool		m_achieved;

	public void Set (string achievementID, int points, bool achieved)
	{
		m_achieved 			= achieved;
		
		m_name.text			= Language.Get(string.Format("A_{0}_TITLE", achievementID));
		// For id X, an achieved entry uses key A_X_POST_DESC and any other uses A_X_PRE_DESC.
		m_desc.text			= Language.Get(string.Format("A_{0}{1}", achievementID, achieved ? "_POST_DESC" : "_PRE_DESC"));
		m_points.text		= points + Language.Get("A_POINTS");
		
		m_achievedIcon.SetActive(achieved);
		m_notAchievedIcon.SetActive(!achieved);
	}
	
	public void UnPause()
	{
	    m_achievedIcon.SetActive(m_achieved);
	    m_notAchievedIcon.SetActive(!m_achieved);
	}
}
