/*
 * Plays one ambient sound event chosen by the current level type and keeps it at the listener's
 * position. Init stops any earlier event and then starts a stadium, Mars, desert or default event,
 * depending on what LoadingScreen reports. The default event also gets a random "param00" value.
 * LateUpdate moves the event to the SoundListener's position every frame, and OnDestroy stops it.
 */
using UnityEngine;

public class EnvironmentSounds : MonoBehaviour
{
    public SoundListener m_soundListener; 
    /// <summary>
    /// This field is never assigned in this class, so it stays 0 for every StartEvent call.
    /// </summary>
    int m_eventGroup;
    System.IntPtr m_soundPtr = (System.IntPtr)0;
    string m_eventName = string.Empty;
    
    void OnDestroy()
    {
        SoundSystem soundSystem = SoundSystem.m_singleton;
        soundSystem.StopEvent(m_soundPtr);
    }

    void LateUpdate()
    {
        SoundSystem soundSystem = SoundSystem.m_singleton;
        Vector3 soundListenerPos = m_soundListener.GetPos();
        soundSystem.SetEvent3DAttributes(m_soundPtr, soundListenerPos);
    }

    public void Init()
    {
        SoundSystem soundSystem = SoundSystem.m_singleton;
        // Stopping first lets Init run again without leaving the previous event playing; before
        // the first Init the handle is zero.
        soundSystem.StopEvent(m_soundPtr);

        LoadingScreen loadingScreen = LoadingScreen.m_singleton;
        int chapterIdx = loadingScreen.GetCurrentChapterIdx();

        if (loadingScreen.IsStadiumLevel())
        {
            m_eventName = "Crowd";
            m_soundPtr = soundSystem.StartEvent(m_eventGroup, m_eventName);
        }
        else if (loadingScreen.IsMarsLevel())
        {
            m_eventName = "Moonscape";
            m_soundPtr = soundSystem.StartEvent(m_eventGroup, m_eventName);			
            // Disabling the component stops LateUpdate, so this event is never moved to the
            // listener.
            enabled = false;	// disable w/o listener!
        }
        else if (loadingScreen.IsDesertLevel())
        {
            m_eventName = "Hawk_Desert";
            m_soundPtr = soundSystem.StartEvent(m_eventGroup, m_eventName);
        }
		
        // default for other levels
        else
        {
            m_eventName = "Environment";
            m_soundPtr = soundSystem.StartEvent(m_eventGroup, m_eventName);

            System.IntPtr parameterName = soundSystem.GetEventParameter(m_soundPtr, "param00");		
		    float parameterValue = 0.0f;
			
            // Chapter 0 picks a value from 6.5 to 10.0 (Random.value 0.4 gives 6.5 + 1.4 = 7.9);
            // other chapters pick from 0 to 10.
            if (0 == chapterIdx)
            {
				parameterValue = 6.5f + (3.5f * UnityEngine.Random.value);
            }
            else  
            {
				parameterValue = 10.0f * UnityEngine.Random.value;
            }

            soundSystem.SetEventParameterValue(parameterName, parameterValue);			
        }
    }
}    
