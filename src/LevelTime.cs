/*
 * Measures real time since Restart while leaving out time the application spent paused. On resume,
 * the start time is moved forward by the pause length: with a 30 s pause, m_fStartTime grows by 30
 * and GetLevelTime ignores that span.
 */
using UnityEngine;

public class LevelTime : MonoBehaviour
{
	public static LevelTime m_singleton = null;	
	
	float m_fStartTime;
	float m_fPauseTime;
	
	void Awake()
	{
		if (m_singleton) 
		{
			return;
		}

		m_singleton = this;
	}
	
	void OnEnable()
	{		
		m_singleton = this;	
	}
	
	void OnApplicationPause( bool paused )
	{
		if( paused )
		{
			m_fPauseTime = Time.realtimeSinceStartup;
		}
		else
		{
			float fPauseTime = Time.realtimeSinceStartup - m_fPauseTime;
			m_fStartTime += fPauseTime;
		}
	}

	public void Restart()
	{
		m_fStartTime = Time.realtimeSinceStartup;		
	}
	
	public float GetLevelTime()
	{
		return Time.realtimeSinceStartup - m_fStartTime;
	}
	
	public int GetLevelTimeInMins()
	{
		// Whole minutes, rounded down: 125 s gives 2.
		return Mathf.FloorToInt( GetLevelTime() / 60.0f );
	}
}
