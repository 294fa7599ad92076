/*
 * Restarts the "Atmos" event each time the wind speed is set, driving its "Intensity" parameter
 * with a random value whose range depends on the wind speed and the level type.
 */
using UnityEngine;

public class WindSounds : MonoBehaviour
{
    /// <summary>
    /// Never assigned here, so the event is looked up in group 0.
    /// </summary>
    int m_eventGroup;
    string m_eventName = "Atmos";
    System.IntPtr m_soundPtr = System.IntPtr.Zero;
    public float m_fastWind = 40.0f;

    void OnDestroy()
    {
        SoundSystem.m_singleton.StopEvent(m_soundPtr);
    }

    public void SetWindSpeed(float windSpeed)
    {
        SoundSystem soundSystem = SoundSystem.m_singleton;
        // Stops the previous instance so that only one plays at a time.
        soundSystem.StopEvent(m_soundPtr);

        float atmosParam = 0.0f;
        // e.g. with m_fastWind at 40, speeds of 40 or -40 give an intensity between 2 and 3.
        if (m_fastWind <= Mathf.Abs(windSpeed))
        {
            atmosParam = 2.0f + Random.value;
        }
        else
        {
            if (LoadingScreen.m_singleton.IsDesertLevel() ||
                LoadingScreen.m_singleton.IsMarsLevel())
            {
                atmosParam = 0.5f + 1.5f * Random.value;
            }
            else
            {
                atmosParam = 2.0f * Random.value;
            }
        }

        m_soundPtr = soundSystem.StartEvent(m_eventGroup, m_eventName);
        System.IntPtr eventParameter = soundSystem.GetEventParameter(m_soundPtr, "Intensity");
        soundSystem.SetEventParameterValue(eventParameter, atmosParam);
    }
}
