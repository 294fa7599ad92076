using UnityEngine;

// The game's achievements: the list the achievements screen shows, and progress reported by the
// game. Progress is kept in the save game; an achievement completes at 100, is given on the
// leaderboard service too (through Scoreoid), sent to analytics and announced with a popup.
public class AchievementManager : MonoBehaviour
{
	[System.Serializable]
	public class Achievement
	{
		public string m_id = string.Empty;
		public bool m_hidden;
		public int m_score;
	}
	
	public Achievement[] m_achievements = new Achievement[0];
	public PopupManager m_popupManager;
	public float m_popupTime = 3.0f;
	
	public static AchievementManager m_singleton = null;
	
	void Awake()
	{
		if(m_singleton)
		{
			return;
		}
		m_singleton = this;
		if(null == m_popupManager)
		{
			Debug.LogError("Missing Popup Manager in AchievementManager");
		}
	}
	
	public void ReportCompleted(string achievementID, string vehicleName)
	{
		AddProgress(achievementID, 100.0f, vehicleName);
	}
	
	// Progress is only added to an achievement the player does not have yet.
	public void AddProgress(string achievementID, float amount, string vehicleName)
	{
		Scoreoid.m_singleton.HaveAchievement(achievementID, amount, vehicleName, HaveAchievement);
	}
	
	void HaveAchievement(string achievementID, float amount, string vehicleName, bool have)
	{
		if(have || !SaveGame.m_singleton.m_saveGameData.AddProgress(achievementID, amount))
		{
			return;
		}
		Scoreoid.m_singleton.GiveAchievement(achievementID);
		Analytics.Achievement(achievementID, vehicleName);
		m_popupManager.Add(Language.Get(string.Format("A_{0}_TITLE", achievementID)),
			Language.Get(string.Format("A_{0}_POST_DESC", achievementID)), m_popupTime);
	}
	
	public void DebugResetAchievements()
	{
		Scoreoid.m_singleton.DebugResetAchievements();
	}
	
	public void DebugAllAchievements()
	{
		Scoreoid.m_singleton.DebugAllAchievements();
	}
}
