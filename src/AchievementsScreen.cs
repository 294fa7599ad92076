/*
 * Wraps the achievements list: Show activates the screen and starts the list loading, Update polls
 * the back button or back key and sets a done flag that the caller reads through IsDone, and
 * pausing hides the screen and passes the pause on to the list.
 */
using UnityEngine;

public class AchievementsScreen : GUIScreen 
{
	public AchievementsList	m_achievementsList;
	public GUIButton		m_backButton;
	
	private GameObject	m_gameObject;
	
	private bool		m_done;
	private bool		m_paused;
	
	protected override void Awake () 
	{
		base.Awake();

		if (null == m_backButton)
		{
			Debug.LogError("Missing Back Button!");
		}
		
		m_gameObject = gameObject;
	}
	
	void Update () 
	{
		if (m_done || m_paused)
		{
			return;
		}
		
		m_backButton.Clear();
		UpdateButtonStates();
		
		// Back
		if (m_backButton.IsJustPressed() || Utils.IsBackPressed())
		{
			m_done = true;
		}
	}
	
	public void Show()
	{
		m_gameObject.SetActive(true);
		m_achievementsList.Show();
		
		// Reset here so a finished screen can be opened again.
		m_done = false;
	}
	
	public void Hide()
	{
		m_achievementsList.Hide();
		m_gameObject.SetActive(false);
	}
	
	public void SetPaused(bool paused)
	{
	    m_paused = paused;
	    m_gameObject.SetActive(!paused);
	    
		m_achievementsList.SetPaused(paused);
	}
	
	public bool IsDone()
	{
		return m_done;
	}
}
