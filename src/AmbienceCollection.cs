using UnityEngine;

// One ambience played as a whole: looping beds and randomised one-shots (children of this
// object, so they move with it), started, stopped and placed together by UnitySoundSystem.
public class AmbienceCollection : MonoBehaviour
{
	public AudioSource[] m_loops = new AudioSource[0];
	public RandomisedSound[] m_randomisedSounds = new RandomisedSound[0];
	
	private bool m_playing;
	
	public void Play()
	{
		m_playing = true;
		foreach(AudioSource loop in m_loops)
		{
			loop.Play();
		}
		foreach(RandomisedSound randomisedSound in m_randomisedSounds)
		{
			randomisedSound.PlayLoop();
		}
	}
	
	public void Stop()
	{
		m_playing = false;
		foreach(AudioSource loop in m_loops)
		{
			loop.Stop();
		}
		foreach(RandomisedSound randomisedSound in m_randomisedSounds)
		{
			randomisedSound.Stop();
		}
	}
	
	public bool IsPlaying()
	{
		return m_playing;
	}
	
	public void SetPosition(Vector3 pos)
	{
		transform.position = pos;
	}
}
