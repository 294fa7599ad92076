using UnityEngine;

// Win-screen firework: its particle systems are fired from a point and cleared when hidden.
public class Firework : MonoBehaviour
{
	public void Show(Vector3 position)
	{
		transform.position = position;
		gameObject.SetActive(true);
		ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < systems.Length; ++i)
		{
			systems[i].Clear();
			systems[i].Play();
		}
	}

	public void Hide()
	{
		ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < systems.Length; ++i)
		{
			systems[i].Stop();
			systems[i].Clear();
		}
		// Particles cleared here must not be heard as bangs.
		FireworkSound[] sounds = GetComponentsInChildren<FireworkSound>();
		for (int i = 0; i < sounds.Length; ++i)
		{
			sounds[i].Stop();
		}
		gameObject.SetActive(false);
	}
}
