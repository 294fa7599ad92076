/*
 * Plays randomly chosen clips on the attached AudioSource with randomised pitch, volume and
 * optionally pan. It plays either once on demand or repeatedly with a random pause between plays.
 * PlayLoop enables the component so that Update alternates between counting down a random delay
 * and waiting for the current clip to finish; Stop disables it again. Awake leaves the component
 * disabled, so nothing repeats until PlayLoop is called.
 */
using UnityEngine;

public class RandomisedSound : MonoBehaviour
{
    private enum State
    {
        Waiting,
        Playing
    }

    public AudioClip[] m_audioClips;
    public float m_minWaitTime = 0.1f;
    public float m_maxWaitTime = 0.325f;
    public float m_pitchVarience = 0.06f;
    public float m_volumeVarience = 0.413f;
    public bool m_randomisePan;

    Transform m_transform;
    AudioSource m_audioSource;
    protected float m_startVolume = 1.0f;

    State m_state;
    protected float m_waitTime;

    protected virtual void Awake()
    {
        m_transform = transform;
        m_audioSource = GetComponent<AudioSource>();

        if (m_audioSource)
        {
            // Update detects the end of a clip through isPlaying, which a looping source never
            // clears, so the loop would stay in Playing.
            if (m_audioSource.loop)
            {
                Debug.LogError("Source set to loop " + gameObject.name);
            }
            // The volume set in the inspector becomes the centre of the random volume range used
            // in Play.
            m_startVolume = m_audioSource.volume;
        }

        if (m_minWaitTime > m_maxWaitTime)
        {
            Debug.LogError("m_minWaitTime > m_maxWaitTime " + gameObject.name);
            // Clamps the range so that Random.Range always gets min no greater than max.
            m_minWaitTime = m_maxWaitTime;
        }
        enabled = false;
    }

    public void PlaySingleShot()
    {
        // Plays one clip without enabling the component, so no further plays follow.
        Play(m_audioSource);
    }

    public virtual void PlayLoop()
    {
        m_state = State.Waiting;
        m_waitTime = Random.Range(m_minWaitTime, m_maxWaitTime);
        enabled = true;
    }

    public virtual void Stop()
    {
        if (m_audioSource)
        {
            m_audioSource.Stop();
        }
        enabled = false;
    }

    public void SetPosition(Vector3 pos)
    {
        m_transform.position = pos;
    }

    public bool IsSingleShotPlaying()
    {
        return m_audioSource.isPlaying;
    }

    protected virtual void Update()
    {
        // Playing: once the clip ends, pick a new pause, e.g. between 0.1 and 0.325 seconds with
        // the defaults.
        if (m_state == State.Playing)
        {
            if (!m_audioSource.isPlaying)
            {
                m_state = State.Waiting;
                m_waitTime = Random.Range(m_minWaitTime, m_maxWaitTime);
            }
        }
        else // State.Waiting
        {
            m_waitTime -= Time.deltaTime;
            if (0.0f >= m_waitTime)
            {
                m_state = State.Playing;
                Play(m_audioSource);
            }
        }
    }

    protected void Play(AudioSource audioSource)
    {
        // The integer overload of Random.Range excludes its upper bound, so every clip index from
        // 0 to Length-1 can be chosen.
        audioSource.clip = m_audioClips[Random.Range(0, m_audioClips.Length)];
        audioSource.pitch = 1.0f + Random.Range(-m_pitchVarience, m_pitchVarience);
        // e.g. a start volume of 1.0 with the default variance of 0.413 gives a value between
        // 0.587 and 1.413.
        audioSource.volume = m_startVolume + Random.Range(-m_volumeVarience, m_volumeVarience);
        if (m_randomisePan)
        {
            audioSource.pan = Random.Range(-1.0f, 1.0f);
        }
        audioSource.Play();
    }
}
