/*
 * Holds a level's inspector-set data: its names, icon, environment, loading screen, trophy
 * thresholds, next level, and the levels, vehicles and upgrades it unlocks or unhides. It also
 * maps a final score to a trophy.
 */
using UnityEngine;

public class LevelDefinition : MonoBehaviour
{
	public enum Environment
	{
		Farm,
		Desert,
		Stadium,
		Mars,
	}
		
	public string			m_levelName;		
	public string			m_levelDisplayName;
	public GameObject		m_iconPrefab;		
	public bool				m_cutsceneLevel;
	public bool				m_showCreditsAfter;
	public int 				m_bonusScore = 350;
	/// <summary>
	/// Bronze, silver and gold thresholds, in that order. They are expected to rise, and
	/// GetTrophyForScore reads indices 0 to 2.
	/// </summary>
	public int[]			m_scoreForTrophies= { 1000, 9000, 14000 };
	public Texture			m_loadingScreenTexture;		
	public string			m_loadingScreenTextKey;	
	public string			m_vehicleUntilCompleted = null;
	public string[]			m_freeUpgrades = null;
	public LevelDefinition	m_nextLevel;	
	public LevelDefinition[]m_levelsToUnlock;	
	public string			m_vehicleToUnlockOnCompletion;
	public string			m_vehicleUnlockMessage;
	public DirectorBubbles.Size	m_vehicleUnlockBubbleSize;
	public string[]			m_vehiclesToUnhideOnCompletion;
	public string			m_vehicleUnhideMessage;
	public DirectorBubbles.Size	m_vehicleUnhideBubbleSize;
	public string[]			m_upgradeToUnlockOnCompletion;
	public string			m_upgradeUnlockMessage;
	public DirectorBubbles.Size	m_upgradeUnlockBubbleSize;	
	public string			m_unlockedMessage;
	public DirectorBubbles.Size	m_unlockedMessageBubbleSize;
	public bool				m_askToRate;	
	public Environment		m_environment;
	
	public bool IsDesertLevel()						{		return Environment.Desert == m_environment;										}
	public bool IsStadiumLevel()					{		return Environment.Stadium == m_environment;										}
	public bool IsMarsLevel()						{		return Environment.Mars == m_environment;										}
	
	/// <summary>
	/// Checks gold first and works down, and a score equal to a threshold earns that trophy. With
	/// the defaults, 9500 fails 14000 but passes 9000, giving Silver; 999 passes none and gives
	/// Unlocked.
	/// </summary>
	public LoadingScreen.LevelCompletion GetTrophyForScore( int score )
	{
		if( score >= m_scoreForTrophies[ 2 ] )
		{
			return LoadingScreen.LevelCompletion.Gold;
		}
		else if( score >= m_scoreForTrophies[ 1 ] )
		{
			return LoadingScreen.LevelCompletion.Silver;
		}
		else if( score >= m_scoreForTrophies[ 0 ] )
		{
			return LoadingScreen.LevelCompletion.Bronze;
		}
		else
		{
			return LoadingScreen.LevelCompletion.Unlocked;
		}
	}
}
