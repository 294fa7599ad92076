/*
 * Plays sound events configured in the inspector, looked up by group and name, and hands back an
 * IntPtr handle for later stop, position and parameter calls. Awake indexes the events in a
 * Hashtable. StartEvent plays the event on the first idle member of its backend, checking plain
 * AudioSources, then RandomisedSounds, then AmbienceCollections. It packs the event index plus one
 * into the handle's low byte and the member's index into the next byte. StopEvent,
 * SetEvent3DAttributes and the parameter methods unpack the handle with SplitEventPtr or
 * SplitParamPtr, and check the backends in the same order so the sub-index refers to the same
 * array.
 */
using System.Collections;
using UnityEngine;

public class UnitySoundSystem : MonoBehaviour
{
    /// <summary>
    /// Maps one input value linearly onto a pitch range and a volume range; a range whose two ends
    /// are equal is left untouched.
    /// </summary>
    [System.Serializable]
    public class SoundParam
    {
        public string m_paramName;
        public float m_minPitchValue;
        public float m_minVolValue;
        public float m_maxVolValue;
        public float m_maxPitchValue = 1;
        public float m_minPitch = 1;
        public float m_maxPitch = 1;
        public float m_minVol = 1;
        public float m_maxVol = 1;
    }

    // UnityEditor.OnInspector requires that this class is Serializable
    [System.Serializable]
    public class SoundEvent
    {
        public string m_eventName;
        public int m_eventGroup;
        /// <summary>
        /// Only the first non-empty array of these three is used by this class.
        /// </summary>
        public AudioSource[] m_audioSources;
        public RandomisedSound[] m_randomisedSounds;
        public AmbienceCollection[] m_ambienceCollections;
        public bool m_ignoreListenerPause;
        /// <summary>
        /// Seconds before an AudioSource starts; zero or less plays at once.
        /// </summary>
        public float m_delay;
        public float m_pitchVarience;
        public SoundParam[] m_soundParams;
        /// <summary>
        /// The volume of each AudioSource play is drawn between these two; the defaults of 1 give
        /// full volume every time.
        /// </summary>
        public float m_minVolume = 1.0f;
        public float m_maxVolume = 1.0f;
    }

    public SoundEvent[] m_soundEvents;
    Hashtable m_soundEventHT;
    Vector3 m_listenerPos = Vector3.zero;

    // Singleton
    public static UnitySoundSystem m_singleton = null;

	void Awake()
    {
        // Singleton
        if (m_singleton)
        {
            // A second instance returns before building its table, so OnEnable never makes it the
            // singleton.
            return;
        }
        m_singleton = this;
        
        m_soundEventHT = new Hashtable();
        for (int soundEventIdx = 0; soundEventIdx < m_soundEvents.Length; soundEventIdx++)
        {
            SoundEvent soundEvent = m_soundEvents[soundEventIdx];
            // The key concatenates the group number and the name, e.g. group 4 and "Atmos" give
            // "4Atmos"; a later event with the same key replaces the earlier index.
            m_soundEventHT[soundEvent.m_eventGroup + soundEvent.m_eventName] = soundEventIdx;

            if (soundEvent.m_ignoreListenerPause)
            {
                AudioSource [] audioSources = soundEvent.m_audioSources;
                for (int audioSourceIdx = 0; audioSourceIdx < audioSources.Length; audioSourceIdx++)
                {
                    // Lets these sources keep playing while AudioListener.pause is set.
                    audioSources[audioSourceIdx].ignoreListenerPause = true;
                }
            }
        }
	}

    void OnEnable()
    {
        // Singleton
        if (null != m_soundEventHT) m_singleton = this;
    }

    public System.IntPtr StartEvent(int eventGroupIdx, string eventName)
    {
        // An unknown group and name pair returns IntPtr.Zero, which every other method treats as
        // no event.
        object o = m_soundEventHT[eventGroupIdx + eventName];
        if (null == o)
        {
            return System.IntPtr.Zero;
        }
        int soundEventIdx = (int)o;
        if (0 <= soundEventIdx && soundEventIdx < m_soundEvents.Length)
        {
            SoundEvent soundEvent = m_soundEvents[soundEventIdx];
            int numAudioSources = soundEvent.m_audioSources.Length;
            if (0 < numAudioSources)
            {
                // Find a free source
                int sourceIdx = 0;
                for (int audioSourceIdx = 0; audioSourceIdx < numAudioSources; audioSourceIdx++)
                {
                    AudioSource audioSource = soundEvent.m_audioSources[audioSourceIdx];
                    // When every source is playing, sourceIdx stays 0 and the first source is
                    // restarted.
                    if (!audioSource.isPlaying)
                    {
                        sourceIdx = audioSourceIdx;
                        break;
                    }
                }

                AudioSource playingSource = soundEvent.m_audioSources[sourceIdx];
                // With no variance, the pitch is left as it was, e.g. as set by
                // SetEventParameterValue.
                if (0.0f < soundEvent.m_pitchVarience)
                {
                    playingSource.pitch = 1.0f + Random.Range(-soundEvent.m_pitchVarience, soundEvent.m_pitchVarience);
                }

                playingSource.volume = Random.Range(soundEvent.m_minVolume, soundEvent.m_maxVolume);

                if (0.0f < soundEvent.m_delay)
                {
                    playingSource.PlayDelayed(soundEvent.m_delay);
                }
                else
                {
                    playingSource.Play();
                }

                // Adding one keeps the handle for event 0 on source 0 distinct from IntPtr.Zero;
                // e.g. event 3 on source 2 gives 2 << 8 | 4 = 516.
                return (System.IntPtr)(sourceIdx << 8 | soundEventIdx + 1);
            }
            else
            {
                int numRandomisedSounds = soundEvent.m_randomisedSounds.Length;
                if (0 < numRandomisedSounds)
                {
                    int randomisedSourceIdx = 0;
                    for (int randomisedSoundIdx = 0; randomisedSoundIdx < numRandomisedSounds; randomisedSoundIdx++)
                    {
                        RandomisedSound randomisedSound = soundEvent.m_randomisedSounds[randomisedSoundIdx];
                        // As with AudioSources, the first RandomisedSound is reused when all are
                        // busy.
                        if (!randomisedSound.IsSingleShotPlaying())
                        {
                            randomisedSourceIdx = randomisedSoundIdx;
                            break;
                        }
                    }

                    RandomisedSound playingSource = soundEvent.m_randomisedSounds[randomisedSourceIdx]; ;
                    playingSource.PlaySingleShot();

                    return (System.IntPtr)(randomisedSourceIdx << 8 | soundEventIdx + 1);
                }
                else
                {
                    int numAmbienceCollections = soundEvent.m_ambienceCollections.Length;
                    if (0 < numAmbienceCollections)
                    {
                        int sourceIdx = 0;
                        for (int ambienceCollectionIdx = 0; ambienceCollectionIdx < numAmbienceCollections; ambienceCollectionIdx++)
                        {
                            AmbienceCollection ambienceCollection = soundEvent.m_ambienceCollections[ambienceCollectionIdx];
                            if (!ambienceCollection.IsPlaying())
                            {
                                sourceIdx = ambienceCollectionIdx;
                                break;
                            }
                        }

                        AmbienceCollection playingSource = soundEvent.m_ambienceCollections[sourceIdx];; 
                        playingSource.Play();

                        return (System.IntPtr)(sourceIdx << 8 | soundEventIdx + 1);
                    }
                    else
                    {
                        // Events with all three arrays empty fall through to IntPtr.Zero after
                        // this log.
                        Debug.LogError("UnitySoundSystem.StartEvent Sound event has no data " + eventGroupIdx + " " + eventName);
                    }
                }
            }
        }
        return System.IntPtr.Zero;
    }

    public void StopEvent(System.IntPtr eventPtr)
    {
        int index;
        int subIndex;
        if (!SplitEventPtr(eventPtr, out index, out subIndex))
        {
            return;
        }

        SoundEvent soundEvent = m_soundEvents[index];
        if (0 < soundEvent.m_audioSources.Length)
        {
            AudioSource audioSource = soundEvent.m_audioSources[subIndex];
            if (audioSource)
            {
                audioSource.Stop();
            }
        }
        else if (0 < soundEvent.m_randomisedSounds.Length)
        {
            RandomisedSound randomisedSound = soundEvent.m_randomisedSounds[subIndex];
            if (randomisedSound)
            {
                randomisedSound.Stop();
            }
        }
        else if (0 < soundEvent.m_ambienceCollections.Length)
        {
            AmbienceCollection ambienceCollection = soundEvent.m_ambienceCollections[subIndex];
            if (ambienceCollection)
            {
                ambienceCollection.Stop();
            }
        }
        else
        {
            Debug.LogError("UnitySoundSystem.StopEvent Sound event has no data index = " + index + " subIndex = " + subIndex);
        }
    }

    public void Set3DListenerAttributes(Vector3 pos, Vector3 forward, Vector3 up)
    {
        m_listenerPos = pos;
        // Forward and up are not used; only the position, with x moved by 5, is kept for
        // SetEvent3DAttributes.
        m_listenerPos.x += 5.0f;
    }

    public void SetEvent3DAttributes(System.IntPtr eventPtr, Vector3 pos)
    {
        int index;
        int subIndex;
        if (!SplitEventPtr(eventPtr, out index, out subIndex))
        {
            return;
        }
        // Only y and z of pos are used; e.g. a listener at (10, 0, 0) and pos (3, 4, 5) place the
        // sound at (15, 4, 5).
        pos.x = m_listenerPos.x;

        SoundEvent soundEvent = m_soundEvents[index];
        if (0 < soundEvent.m_audioSources.Length)
        {
            AudioSource audioSource = soundEvent.m_audioSources[subIndex];
            audioSource.transform.position = pos;
        }
        else if (0 < soundEvent.m_randomisedSounds.Length)
        {
            RandomisedSound randomisedSound = soundEvent.m_randomisedSounds[subIndex];
            if (randomisedSound)
            {
                randomisedSound.SetPosition(pos);
            }
        }
        else if (0 < soundEvent.m_ambienceCollections.Length)
        {
            AmbienceCollection ambienceCollection = soundEvent.m_ambienceCollections[subIndex];
            if (ambienceCollection)
            {
                ambienceCollection.SetPosition(pos);
            }
        }
        else
        {
            Debug.LogError("UnitySoundSystem.SetEvent3DAttributes Sound event has no data index = " + index + " subIndex = " + subIndex);
        }
    }

    public System.IntPtr GetEventParameter(System.IntPtr eventPtr, string parameterName)
    {
        int index;
        int subIndex;
        if (!SplitEventPtr(eventPtr, out index, out subIndex))
        {
            return System.IntPtr.Zero;
        }

        SoundEvent soundEvent = m_soundEvents[index];
        SoundParam[] soundParams = soundEvent.m_soundParams;

        for (int soundParamIdx = 0; soundParamIdx < soundParams.Length; soundParamIdx++)
        {
            if (parameterName == soundParams[soundParamIdx].m_paramName)
            {
                // Adds the parameter index as a third byte, e.g. parameter 1 of event 3 on
                // sub-index 0 gives 65536 | 4 = 65540.
                return (System.IntPtr)(soundParamIdx << 16 | subIndex << 8 | index + 1);
            }
        }
        // Also returned for an unknown name, which makes SetEventParameterValue do nothing.
        return System.IntPtr.Zero;
    }

    public void SetEventParameterValue(System.IntPtr eventParameter, float value)
    {
        int eventIdx;
        int subIdx;
        int paramIdx;
        if (!SplitParamPtr(eventParameter, out eventIdx, out subIdx, out paramIdx))
        {
            return;
        }

        SoundEvent soundEvent = m_soundEvents[eventIdx];
        // Parameters only act on AudioSource events; other backends ignore the value.
        if (0 < soundEvent.m_audioSources.Length)
        {
            AudioSource audioSource = soundEvent.m_audioSources[subIdx];
            if (audioSource)
            {
                SoundParam soundParam = soundEvent.m_soundParams[paramIdx];

                float minPitch = soundParam.m_minPitch;
                float maxPitch = soundParam.m_maxPitch;
                if (minPitch != maxPitch)
                {
                    float minPitchValue = soundParam.m_minPitchValue;
                    float maxPitchValue = soundParam.m_maxPitchValue;
                    // e.g. a pitch range of 0.8 to 1.2 over values 0 to 2 maps 1.5 to 1.1, and
                    // maps 3 to 1.4, which is clamped to 1.2.
                    float pitch = minPitch + (((value - minPitchValue) / (maxPitchValue - minPitchValue)) * (maxPitch - minPitch));
                    audioSource.pitch = Mathf.Clamp(pitch, minPitch, maxPitch);
                }

                float minVol = soundParam.m_minVol;
                float maxVol = soundParam.m_maxVol;
                if (minVol != maxVol)
                {
                    float minVolValue = soundParam.m_minVolValue;
                    float maxVolValue = soundParam.m_maxVolValue;
                    float vol = minVol + (((value - minVolValue) / (maxVolValue - minVolValue)) * (maxVol - minVol));
                    audioSource.volume = Mathf.Clamp(vol, minVol, maxVol);
                }
            }
        }
    }

    // Utils
    bool SplitEventPtr(System.IntPtr eventPtr, out int index, out int subIndex)
    {
        // Zero is the no-event handle and fails quietly, without logging.
        if (System.IntPtr.Zero == eventPtr)
        {
            index = subIndex = -1;
            return false;
        }
        // Subtracting one undoes the offset added in StartEvent; e.g. 516 becomes 515, giving
        // index 3 and sub-index 2.
        int indexData = (int)eventPtr - 1;
        index = (indexData & 0xff);
        subIndex = (indexData & 0xff00) >> 8;

        if (0 > index || index >= m_soundEvents.Length)
        {
            Debug.LogError("UnitySoundSystem.SplitEventPtr Invalid index " + eventPtr + " " + index + " " + subIndex);
            return false;
        }

        // Sub-indices of 16 or more are refused, so an event can address at most 16 members.
        if (0 > subIndex || subIndex >= 16)
        {
            Debug.LogError("UnitySoundSystem.SplitEventPtr Invalid subindex " + eventPtr + " " + index + " " + subIndex);
            return false;
        }
        return true;
    }

    bool SplitParamPtr(System.IntPtr eventPtr, out int index, out int subIndex, out int paramIndex)
    {
        if (!SplitEventPtr(eventPtr, out index, out subIndex))
        {
            paramIndex = -1;
            return false;
        }
        int indexData = (int)eventPtr - 1;
        // The third byte holds the parameter index; the two low bytes were already checked by
        // SplitEventPtr.
        paramIndex = (indexData & 0xff0000) >> 16;

        SoundEvent soundEvent = m_soundEvents[index];
        if (0 > paramIndex || paramIndex >= soundEvent.m_soundParams.Length)
        {
            Debug.LogError("UnitySoundSystem.SplitParamPtr Invalid index " + eventPtr + " " + index + " " + subIndex + " " + paramIndex);
            return false;
        }
        return true;
    }
}
