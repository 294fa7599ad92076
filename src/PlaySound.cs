/*
 * Starts a configured sound event when the object starts, optionally placed at its position, and
 * stops the event when the object is destroyed.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour
{
    public int  m_eventGroup = 2;   // Default is "misc" : Look in SoundSystemGcBank.cs
    public string m_event = "Helicopter";
    public bool m_3D = true;
    
    System.IntPtr m_soundPtr = (System.IntPtr)0;
    
	void Start ()
    {
        m_soundPtr = SoundSystem.m_singleton.StartEvent( m_eventGroup, m_event );
        
        // The position is set only once, so the sound does not follow the object if it moves.
        if( m_3D )
        {            
            SoundSystem.m_singleton.SetEvent3DAttributes( m_soundPtr, transform.position );
        }
	}
    
    void OnDestroy()
    {
        SoundSystem.m_singleton.StopEvent( m_soundPtr );
    }
}
