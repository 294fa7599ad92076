// Stand-in for the Unity engine: AudioSource, AudioClip, AudioListener. Keeps play state; no sound is made.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioListener : Behaviour
	{
		public static bool pause;
		public static float volume = 1;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, ignoreListenerPause;
		public float volume = 1, pitch = 1, pan, time;
		bool m_playing;
		float m_start;

		// Playing from Play until Stop; a non-looping clip of known length (not 0) also ends once it
		// has run through at its pitch, in real time.
		public bool isPlaying => m_playing && clip && (loop || clip.length <= 0 || pitch == 0 ||
			Time.realtimeSinceStartup - m_start < clip.length / Mathf.Abs(pitch));

		public void PlayDelayed(float delay)
		{
			m_playing = clip;
			time = 0;
			m_start = Time.realtimeSinceStartup + delay;
		}
		public void Play() => PlayDelayed(0);
		public void Stop() { m_playing = false; time = 0; }
	}
}
