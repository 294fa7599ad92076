// Stand-in for the Unity engine: legacy ParticleEmitter and ParticleSystem. Keeps emit/play state; no
// particles are simulated, so a system holds none.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public Vector3 localVelocity;
	}

	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position, velocity;
			public float lifetime;
		}

		bool m_playing;
		public bool isPlaying => m_playing;
		public void Play() { m_playing = true; }
		public void Stop() { m_playing = false; }
		public void Clear() { }
		public int GetParticles(Particle[] particles) => 0;
	}
}
