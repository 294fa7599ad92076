/*
 * Debug screen that steps through the sound events which use ambience collections. Each press of
 * the centred "Swap" button stops the current event. It then advances a wrapping index through
 * UnitySoundSystem's event list to the next event that has ambience collections, and starts that
 * event through SoundSystem at the origin. The label above the button shows the name of the
 * playing event.
 */
using UnityEngine;

public class AmbienceTest : MonoBehaviour
{
    /// <summary>
    /// Starts at -1 so that the first press selects index 0.
    /// </summary>
    int m_playingIndex = -1;
    System.IntPtr m_eventPtr = System.IntPtr.Zero;
    string m_eventName = string.Empty;

	void Awake()
    {
        // OnGUI uses only GUI calls with explicit rectangles, so the GUILayout pass is not needed.
        useGUILayout = false;
	}

    void OnGUI()
    {
        const int s_buttonSize = 100;
        int buttonSize = s_buttonSize;
        if (Platforms.IsRetina)
        {
            buttonSize *= 2;
        }
        // With buttonSize 100, the label spans from 25 pixels above the screen centre to 25 below
        // it, and the button starts where the label ends.
        GUI.Label(new Rect(0.5f * Screen.width - 0.5f * buttonSize, 0.5f * Screen.height - 0.25f * buttonSize, buttonSize, buttonSize * 0.5f), m_eventName);
        if (GUI.Button(new Rect(0.5f * Screen.width - 0.5f * buttonSize, 0.5f * Screen.height + 0.25f * buttonSize, buttonSize, buttonSize * 0.5f), "Swap"))
        {
            PlayNextEvent();
        }
    }

    void PlayNextEvent()
    {
        SoundSystem soundSystem = SoundSystem.m_singleton;
        // An empty name means nothing has been started yet, so there is no event to stop.
        if (string.Empty != m_eventName)
        {
            soundSystem.StopEvent(m_eventPtr);
        }

        UnitySoundSystem.SoundEvent soundEvent = null;
        // Skips events without ambience collections; at least one event must have them or this
        // search never ends.
        do
        {
            m_playingIndex++;
            UnitySoundSystem.SoundEvent[] soundEvents = UnitySoundSystem.m_singleton.m_soundEvents;
            if (m_playingIndex == soundEvents.Length)
            {
                m_playingIndex = 0;
            }
            soundEvent = soundEvents[m_playingIndex];
        }
        while (0 == soundEvent.m_ambienceCollections.Length);

        m_eventName = soundEvent.m_eventName;
        m_eventPtr = soundSystem.StartEvent(soundEvent.m_eventGroup, m_eventName);
        soundSystem.SetEvent3DAttributes(m_eventPtr, Vector3.zero);
    }
}
