/*
 * Plays an explosion sound for each particle that disappears from the attached ParticleSystem.
 * Each frame Update reads the live particle count. When the count has dropped since the previous
 * frame, it starts one event per lost particle. Stop clears the remembered count, so the next
 * frame cannot trigger a burst.
 */
using UnityEngine;

public class FireworkSound : MonoBehaviour
{
    ParticleSystem              m_particleSystem;

    int                         m_oldParticleCount;
    
    const int                   MAX_PARTICLES = 16;
    
    /// <summary>
    /// GetParticles fills at most this buffer's length, so the count it returns is capped at
    /// MAX_PARTICLES.
    /// </summary>
    ParticleSystem.Particle[]   m_particles = new ParticleSystem.Particle[ MAX_PARTICLES ];
    
    public string               m_explodeSound = "Firework_bang";
    
    void Awake()
    {
        m_particleSystem = GetComponent<ParticleSystem>();
        if(null == m_particleSystem)
        {
            Debug.LogError( "Missing ParticleSystem!" );            
        }
    }
    
    void OnDestroy()
    {
        Stop();
    }
    
    void Update()
    {
        // Scan our particles to see how many are left
        int currentParticleCount = m_particleSystem.GetParticles( m_particles );
        // Hitting the cap means more particles may exist than were read, so drops can be
        // miscounted.
        if( currentParticleCount == MAX_PARTICLES )
        {
            Debug.LogError( "Need to increase FireworksSound particle array size!" );
        }
        
        SoundSystem soundSystem = SoundSystem.m_singleton;
        
        // If we were expecting more particles then we should go boom!
        if( m_oldParticleCount > currentParticleCount )
        {
            int emiterGroup = 3;
            
            // Boom!
            for( int i = 0; i < (m_oldParticleCount - currentParticleCount); ++i )
            {
                soundSystem.StartEvent( emiterGroup, m_explodeSound );
            }
        }
                
        // Keep track of number of particles
        m_oldParticleCount = currentParticleCount;
    }
    
    public void Stop()
    {
        m_oldParticleCount = 0;
    }
}
