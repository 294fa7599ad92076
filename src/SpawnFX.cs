/*
 * Keeps one hidden instance of a prefab. Spawn shows it, restarts its sprite animation and
 * optionally fires a positional sound event; Stop hides it again, clears its particles and stops
 * the sound. The instance is created once in Awake, reused for every spawn and destroyed along
 * with this component.
 */
using UnityEngine;

public class SpawnFX : MonoBehaviour
{
    public GameObject m_prefab;
    public string m_sound;

    tk2dAnimatedSprite m_animatedSprite;
    GameObject m_instance;
    ParticleSystem m_particleSystem;
    System.IntPtr m_soundPtr = System.IntPtr.Zero;
    /// <summary>
    /// Every sound from this component is started in event group 4.
    /// </summary>
    int m_soundEventGroup = 4;

    void Awake()
    {
        m_instance = Instantiate(m_prefab, transform.position, transform.rotation) as GameObject;
        if (null == m_instance)
        {
            Debug.LogError("Failed to spawn " + m_prefab);
        }

        m_animatedSprite = m_instance.GetComponentInChildren<tk2dAnimatedSprite>();
        m_particleSystem = m_instance.GetComponent<ParticleSystem>();

        m_instance.SetActive(false);
    }

    void OnDestroy()
    {
        Destroy(m_instance);
        m_instance = null;
    }

    public void Spawn()
    {
        // An instance that is already visible keeps running, and no second sound is started.
        if (m_instance.activeSelf)
        {
            return;
        }

        if (m_animatedSprite)
        {
            m_animatedSprite.Play();
            // Rewinds to the first frame so that each spawn shows the animation from its start.
            m_animatedSprite.SetFrame(0);
        }

        m_instance.SetActive(true);

        // An empty m_sound skips the sound here and in Stop.
        if (0 < m_sound.Length)
        {
            SoundSystem soundSystem = SoundSystem.m_singleton;
            m_soundPtr = soundSystem.StartEvent(m_soundEventGroup, m_sound);
            soundSystem.SetEvent3DAttributes(m_soundPtr, transform.position);
        }
    }

    public void Stop()
    {
        if (null != m_particleSystem)
        {
            // Clearing removes live particles so they do not reappear when the instance is next
            // activated.
            m_particleSystem.Clear();
        }
        m_instance.SetActive(false);

        if (0 < m_sound.Length)
        {
            SoundSystem.m_singleton.StopEvent(m_soundPtr);
        }
    }
}
