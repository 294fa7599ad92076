/*
 * Starts a sound event on each collision whose strongest impact speed along a contact normal
 * reaches a threshold, placing it at the object when m_3D is set. SetOn mutes or unmutes it.
 */
using UnityEngine;

public class PlaySoundOnCollision : MonoBehaviour
{
    Transform   m_transform;
    
    public int  m_eventGroup = 4;   // Default is "score" : Look in SoundSystemGcBank.cs
    public string m_event = "Crash";
    public bool m_3D = true;
    
    /// <summary>
    /// Zero or a negative value skips the speed check, so every collision plays.
    /// </summary>
    public float m_collisionThreshold = 7.5f;   ///> Collision Velocity threshold in meters per second
    
    // If false, no sound will be played
    bool        m_on = true;
    
    void Awake()
    {
        m_transform = transform;
    }
    
    void OnCollisionEnter( Collision collision )
    {
        if( !m_on )
        {
            return;
        }
        
        // Is the velocity acceptable?
        bool play = true;
        if( 0.0f < m_collisionThreshold )
        {
            // This holds the largest projected speed, not a sum. Because it starts at 0, contacts
            // whose normal points away from the relative velocity never count.
            float summedVelocity = 0.0f;
            
            foreach( ContactPoint contact in collision.contacts )
            {
                float projectedVelocity = Vector3.Dot( contact.normal, collision.relativeVelocity );
                if( projectedVelocity > summedVelocity )
                {
                    summedVelocity = projectedVelocity;
                }
            }
            
            // Example: a threshold of 7.5 with contact speeds 3 and 8 gives 8, so the sound plays;
            // speeds 3 and 7 give 7, so it stays silent.
            if( m_collisionThreshold > summedVelocity )
            {
                play = false;
            }
        }
        
        if( play )
        {
            SoundSystem soundSystem = SoundSystem.m_singleton;
        
            // The handle is not kept, so nothing here ever stops this event.
            System.IntPtr soundPtr = soundSystem.StartEvent( m_eventGroup, m_event );
            
            if( m_3D )
            {
                soundSystem.SetEvent3DAttributes( soundPtr, m_transform.position );
            }
        }
    }
    
    public void SetOn( bool on )
    {
        m_on = on;
    }
}
