/*
 * Scrollable achievement list that loads asynchronously. Show moves to Loading and asks Scoreoid
 * for the unlocked ids. The callback only stores them and flags Loaded, and the next unpaused
 * Update destroys old rows, builds new ones and goes Idle. Base-class scrolling runs in every
 * state except Loading and Loaded, and Hide tears the rows down again.
 */
using UnityEngine;
using System.Collections;

public class AchievementsList : GUIListScreen
{
	public GameObject 	m_achievementListItemPrefab;
	public GameObject 	m_loadingText;
	
	private bool	m_paused;
	private ArrayList m_achievementList;
	private GameObject[] m_achievementListItems;
	
	/// <summary>
	/// UnInit until the first Show, then Loading, Loaded (ids arrived, rows not yet built) and Idle
	/// (rows shown).
	/// </summary>
	private State m_state;

	protected override void Awake () 
	{
		base.Awake();
		CalcMaxY();
	}
	
	public void SetPaused(bool paused)
	{
		m_paused = paused;
		
		if (!paused)
		{
			// While still Loading the loading text stays visible; in Idle each row applies its
			// icon state again from its stored flag.
			if (m_state != State.Loading)
			{
				m_loadingText.SetActive(false);
			}
			
			if (m_state == State.Idle)
			{
				for (int i = 0; i < m_achievementListItems.Length; ++i)
				{
					AchievementListItem item = m_achievementListItems[i].GetComponent<AchievementListItem>();
					item.UnPause();
				}
			}
		}
	}
	
	public void Show()
	{
		m_state = State.Loading;
		m_loadingText.SetActive(true);
		
		Scoreoid.m_singleton.GetAchievementsReceived(ReceivedAchievements);
	}
	
	void ReceivedAchievements(ArrayList achievementList)
	{
		m_achievementList = achievementList;
		
		m_state = State.Loaded;
	}
	
	protected override void Update () 
	{
		if (m_paused)
		{
			return;
		}
		
		// Rows are built here rather than in the callback, so building waits for an unpaused
		// frame.
		if (State.Loaded == m_state)
		{
			DeleteAchievementList();
			m_loadingText.SetActive(false);
			ShowAchievements();
			m_state = State.Idle;
		}
		else if (State.Loading != m_state)
		{
			base.Update();
		}
	}
	
	private void DeleteAchievementList()
	{
		if (null != m_achievementListItems)
		{
			for (int i = 0; i < m_achievementListItems.Length; ++i)
			{
				Destroy(m_achievementListItems[i]);
			}
			
			m_achievementListItems = null;
		}
	}
	
	public void Hide()
	{
		DeleteAchievementList();
		m_loadingText.SetActive(false);
		
		m_achievementList = null;
	}
	
	private void ShowAchievements()
	{
		AchievementManager.Achievement[] achievements = AchievementManager.m_singleton.m_achievements;
		
		int numAchievements = 0;
		// The first pass counts visible rows, those achieved or not hidden, to size the array; the
		// second pass applies the same test in the same order, so achievementIdx stays within it.
		foreach(AchievementManager.Achievement achievement in achievements)
		{
			if (m_achievementList.Contains(achievement.m_id) || !achievement.m_hidden)
			{
				++numAchievements;
			}
		}
		
		Vector3 position = Vector3.zero;
		
		m_achievementListItems = new GameObject[numAchievements];
		
		int achievementIdx = 0;
		for(int achievementListIdx = 0; achievementListIdx < achievements.Length; ++achievementListIdx)
		{
			string achievementID = achievements[achievementListIdx].m_id;
			bool achieved = m_achievementList.Contains(achievementID);
			
			if (!achieved && achievements[achievementListIdx].m_hidden)
			{
				continue;
			}
			
			GameObject item = Instantiate(m_achievementListItemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			Transform itemTransform = item.transform;
			itemTransform.parent = m_buttonPosition;
			itemTransform.localPosition = position;
			itemTransform.localRotation = Quaternion.identity;
			AchievementListItem achievementItem = item.GetComponent<AchievementListItem>();
			achievementItem.Set(achievementID, achievements[achievementListIdx].m_score, achieved);
			m_achievementListItems[achievementIdx] = item;
			
			++achievementIdx;
			// Each row sits one spacing lower than the previous one, relative to m_buttonPosition.
			position.y -= m_buttonSpacing;
		}
		
		// Scroll limit: with 5 rows, spacing 2 and base y 1 this gives 1 + 2 * 4 = 9.
		SetMaxY(m_buttonPosition.localPosition.y + (m_buttonSpacing * (numAchievements - 1)));
	}
	
	private enum State
	{
		UnInit,
		Loading,
		Loaded,
		Idle
	}
}
