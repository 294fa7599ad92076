// Stand-in for the Unity engine: legacy ParticleEmitter and ParticleSystem. Keeps emit/play state; a
// system holds only the particles emitted into it, each until its lifetime is up.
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
		// Particles come only from Emit (by the host, as the emission module would) and each lives startLifetime.
		public float startLifetime = 1;
		readonly System.Collections.Generic.List<float> m_births = new System.Collections.Generic.List<float>();
		public void Emit(int count) { for (int i = 0; i < count; i++) m_births.Add(Time.time); }
		public void Clear() => m_births.Clear();
		public int GetParticles(Particle[] particles)
		{
			m_births.RemoveAll(b => Time.time - b >= startLifetime);
			int n = System.Math.Min(m_births.Count, particles.Length);
			for (int i = 0; i < n; i++) particles[i].lifetime = startLifetime - (Time.time - m_births[i]);
			return n;
		}
	}
}
