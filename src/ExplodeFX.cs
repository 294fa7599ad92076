using UnityEngine;

/// <summary>
/// Blows up the vehicle it was given in Reset: its debris prefab replaces it, thrown by an
/// explosion force, with the explosion effect at the vehicle's locator. The next Reset clears them.
/// </summary>
public class ExplodeFX : MonoBehaviour
{
	public GameObject m_explosionPrefab;

	private GameObject m_vehicle;
	private Rigidbody m_vehicleRB;
	private GameObject m_debrisPrefab;
	private Transform m_locator;
	private GameObject m_debris;
	private GameObject m_explosion;

	void Awake()
	{
		if (null == m_explosionPrefab)
		{
			Debug.LogError("Missing explosion prefab!");
		}
	}

	public void Reset(GameObject vehicle, Rigidbody vehicleRB, GameObject debrisPrefab, Transform locator)
	{
		m_vehicle = vehicle;
		m_vehicleRB = vehicleRB;
		m_debrisPrefab = debrisPrefab;
		m_locator = locator;
		Destroy(m_debris);
		Destroy(m_explosion);
	}

	// Centred on the vehicle.
	public void Explode(float force, float radius)
	{
		Explode(force, m_vehicleRB.position, radius);
	}

	public void Explode(float force, Vector3 pos, float radius)
	{
		Transform vehicleT = m_vehicle.transform;
		m_debris = Instantiate(m_debrisPrefab, vehicleT.position, vehicleT.rotation) as GameObject;
		foreach (Rigidbody rb in m_debris.GetComponentsInChildren<Rigidbody>())
		{
			rb.velocity = m_vehicleRB.velocity;
			rb.AddExplosionForce(force, pos, radius);
		}
		Transform fxT = m_locator ? m_locator : vehicleT;
		m_explosion = Instantiate(m_explosionPrefab, fxT.position, fxT.rotation) as GameObject;
		SoundSystem soundSystem = SoundSystem.m_singleton;
		soundSystem.SetEvent3DAttributes(soundSystem.StartEvent(4, "Explode"), fxT.position);
	}
}
