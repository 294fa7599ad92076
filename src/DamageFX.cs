using UnityEngine;

/// <summary>
/// Effect for the vehicle's first damage (Car swaps in its damaged sprite): its damage debris
/// prefab breaks off at the vehicle, moving with it. The next Reset clears it.
/// </summary>
public class DamageFX : MonoBehaviour
{
	private GameObject m_vehicle;
	private Rigidbody m_vehicleRB;
	private Car m_car;
	private GameObject m_debris;

	public void Reset(GameObject vehicle, Rigidbody vehicleRB, Car car)
	{
		m_vehicle = vehicle;
		m_vehicleRB = vehicleRB;
		m_car = car;
		Destroy(m_debris);
	}

	public void Damage()
	{
		GameObject prefab = m_car.GetDamageDebrisPrefab();
		if (null != prefab)
		{
			Transform vehicleT = m_vehicle.transform;
			m_debris = Instantiate(prefab, vehicleT.position, vehicleT.rotation) as GameObject;
			foreach (Rigidbody rb in m_debris.GetComponentsInChildren<Rigidbody>())
			{
				rb.velocity = m_vehicleRB.velocity;
			}
		}
		SoundSystem.m_singleton.StartEvent(1, "Ground Impact");
	}
}
