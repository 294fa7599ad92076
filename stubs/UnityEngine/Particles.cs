// Stand-in for the Unity engine: legacy ParticleEmitter and ParticleSystem. Keeps emit/play state; a
// playing system emits emissionRate particles a second, each living startLifetime.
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
		float m_emitted;   // when the last particle was emitted (or play began)
		public float emissionRate = 10, startLifetime = 1;
		readonly System.Collections.Generic.List<float> m_births = new System.Collections.Generic.List<float>();
		public void Play() { if (!m_playing) m_emitted = Time.time; m_playing = true; }
		public void Stop() { Advance(); m_playing = false; }
		public void Clear() => m_births.Clear();
		public int GetParticles(Particle[] particles)
		{
			Advance();
			int n = System.Math.Min(m_births.Count, particles.Length);
			for (int i = 0; i < n; i++) particles[i].lifetime = startLifetime - (Time.time - m_births[i]);
			return n;
		}

		// Brings the particles up to now: those emitted since the last, less those whose lifetime is up.
		void Advance()
		{
			for (float t = m_emitted + 1 / emissionRate; m_playing && t <= Time.time; t += 1 / emissionRate) m_births.Add(m_emitted = t);
			m_births.RemoveAll(b => Time.time - b >= startLifetime);
		}
	}
}
