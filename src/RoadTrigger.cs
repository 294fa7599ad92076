/*
 * Road obstacle that plays a positioned "Road" sound event. When the stunt man enters it, it stops
 * its animations and sprite animations, disables their colliders, deactivates its turn-around
 * trigger objects and stops the sound. Awake caches the components of m_animatedObjects into flat
 * arrays, so the trigger only has to walk arrays. The turn-around objects come back when a
 * collider tagged StuntMan or StuntManFail leaves, and ResetObstacle reactivates them and restarts
 * the sound.
 */
using UnityEngine;
using System;

public class RoadTrigger : Obstacle
{
    public GameObject[] m_animatedObjects;
    public GameObject[] m_turnAroundTriggers;

    // animations cache
    Animation[] m_anims;
    Collider[] m_colliders;
    tk2dAnimatedSprite[] m_animatedSprites;

    IntPtr m_soundPtr = new IntPtr(0);
    int m_roadSoundGroup = 2;
    string m_roadSoundEvent = "Road";

    protected override void Awake()
    {
        // The first pass only counts components, so each cache array is allocated at its exact
        // size. The second pass fills the arrays, with each counter serving as the write offset.
        // Animations come from each object itself only, while colliders and sprites come from the
        // object and its children. Example: objects holding 2 and 3 colliders give an array of 5,
        // filled at offsets 0 and 2.
        int animCount = 0;
        int colliderCount = 0;
        int animatedSpritesCount = 0;
        foreach (var obj in m_animatedObjects)
        {
            Animation[] anims = obj.GetComponents<Animation>();
            animCount += anims.Length;
            Collider[] colliders = obj.GetComponentsInChildren<Collider>();
            colliderCount += colliders.Length;
            tk2dAnimatedSprite[] animatedSprites = obj.GetComponentsInChildren<tk2dAnimatedSprite>();
            animatedSpritesCount += animatedSprites.Length;
        }

        // allocate the animation cache
        m_anims = new Animation[animCount];
        m_colliders = new Collider[colliderCount];
        m_animatedSprites = new tk2dAnimatedSprite[animatedSpritesCount];

        animCount = 0;
        colliderCount = 0;
        animatedSpritesCount = 0;
        foreach (var obj in m_animatedObjects)
        {
            Animation[] anims = obj.GetComponents<Animation>();
            anims.CopyTo(m_anims, animCount);
            animCount += anims.Length;
            Collider[] colliders = obj.GetComponentsInChildren<Collider>();
            colliders.CopyTo(m_colliders, colliderCount);
            colliderCount += colliders.Length;
            tk2dAnimatedSprite[] animatedSprites = obj.GetComponentsInChildren<tk2dAnimatedSprite>();
            animatedSprites.CopyTo(m_animatedSprites, animatedSpritesCount);
            animatedSpritesCount += animatedSprites.Length;
        }
    }

    void Start()
    {
        StartSound();
    }

    void OnDestroy()
    {
        StopSound();
    }

    void OnTriggerEnter(Collider other)
    {        
        GameObject go = other.gameObject;
        if (go.CompareTag("StuntMan"))
        {
            for (int i = 0; i < m_anims.Length; i++)
            {
                m_anims[i].Stop();
            }
            for (int i = 0; i < m_colliders.Length; i++)
            {
                m_colliders[i].enabled = false;
            }
            for (int i = 0; i < m_animatedSprites.Length; i++)
            {
                m_animatedSprites[i].Stop();
            }
            for (int i = 0; i < m_turnAroundTriggers.Length; i++)
            {
                m_turnAroundTriggers[i].SetActive(false);
            }

            StopSound();
        }
    }

    void OnTriggerExit(Collider other)
    {
        GameObject go = other.gameObject;
        if (go.CompareTag("StuntManFail") || go.CompareTag("StuntMan")) // accounts for stunt men coming in and out of fail state
        {
            for (int i = 0; i < m_turnAroundTriggers.Length; i++)
            {
                m_turnAroundTriggers[i].SetActive(true);
            }
        }
    }

    public override void ResetObstacle(Score score)
    {
        for (int i = 0; i < m_turnAroundTriggers.Length; i++)
        {
            m_turnAroundTriggers[i].SetActive(true);
        }

        StartSound();
    }

    private void StartSound()
    {
        // Any handle already held is stopped first, so the event started in Start is stopped
        // before ResetObstacle starts a new one. The new handle replaces m_soundPtr and is
        // positioned once, at this trigger.
        StopSound();

        SoundSystem system = SoundSystem.m_singleton;
        m_soundPtr = system.StartEvent(m_roadSoundGroup, m_roadSoundEvent);
        system.SetEvent3DAttributes(m_soundPtr, transform.position);
    }

    private void StopSound()
    {
        SoundSystem system = SoundSystem.m_singleton;
        system.StopEvent(m_soundPtr);
    }
}
