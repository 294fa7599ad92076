using UnityEngine;
using System;

/// <summary>
/// SocialManager is responsible for things like Achievements
/// as well as reporting scores.
/// </summary>
public class SocialManager : MonoBehaviour
{
    public AchievementManager   m_achievementManager;
    
    // NOTE: single level finished achievemetns automatically unlocked if defined here!
    [Serializable]
    public class LevelAchievement
    {
        public string               m_levelName;        // ex: "AZ001"
    }
    
    public LevelAchievement[]   m_levelFinishAchievements;
    
    public static SocialManager m_singleton = null;             ///< Singleton.
    
    void Awake()
    {
        // Only the first instance becomes the singleton; a later one logs an error and leaves the
        // existing reference in place.
        if( m_singleton )
        {
            Debug.LogError( "SocialManager.Awake called for a second time!" );
            return;
        }
        
        m_singleton = this;
    }
    
    // Report a general achievement completed (or whatever)
    public void ReportCompleted( string achievementID, string vehicleName )
    {
        m_achievementManager.ReportCompleted( achievementID, vehicleName );
    }

    // Add progress towards an achievement
    public void AddProgress( string achievementID, float amount, string vehicleName )
    {
        m_achievementManager.AddProgress( achievementID, amount, vehicleName );
    }
    
    // Called when a level has finished
    public void LevelCompleted( string levelName, string vehicleName )
    {
        // Only levels listed in m_levelFinishAchievements unlock anything, and at most one report
        // is made per call because of the break.
        for( int i = 0; i < m_levelFinishAchievements.Length; ++i )
        {
            if( levelName == m_levelFinishAchievements[i].m_levelName )
            {
                // The achievement ID is the level name with "grp." in front, so "AZ001" reports
                // "grp.AZ001".
                m_achievementManager.ReportCompleted( "grp." + levelName, vehicleName );
                break;
            }
        }
    }
    
    // Meant for debug only
    public void DebugResetAchievements()
    {
        m_achievementManager.DebugResetAchievements();
    }
    
    // Meant for debug only
    public void DebugAllAchievements()
    {
        m_achievementManager.DebugAllAchievements();
    }
    
    public void ReportLevelScore( string chapterName, string levelDisplayName, int score )
    {
        // Chapter and display name are joined with no separator, so chapter "AZ" and level "001"
        // report "grp.Level_AZ001".
        Scoreoid.m_singleton.ReportScore( String.Format( "grp.Level_{0}{1}", chapterName, levelDisplayName ), score );
    }
    
    public void ReportScore( string name, int score )
    {
        // Score names take the same "grp." prefix as achievement IDs.
        Scoreoid.m_singleton.ReportScore( "grp."+name, score );
    }
}
