/*
 * Loops demo stunts: whenever the current Stunt reports done, the vehicle is destroyed and a
 * different random stunt is spawned, wired to the car UI and started.
 */
using UnityEngine;

public class StuntController : MonoBehaviour 
{
	public Stunt[]	m_stunts;
	
	private GameObject m_vehicle;
	private Car m_car;
	private Engine m_engine;
	private CarUI m_carUI;
	private Stunt m_currentStunt;
	private VehicleUpgrades m_vehicleUpgrades;
	
	private int m_lastStuntIdx = -1;
	
	void Awake()
	{
		GameObject carUIGO = GameObject.Find("Car UI");
		if (null == carUIGO)
		{
			Debug.LogError("Missing Car UI");
		}
		m_carUI = carUIGO.GetComponent<CarUI>();
		if (null == m_carUI)
		{
			Debug.LogError("Missing Car UI component");
		}
		
		m_vehicleUpgrades = GetComponent<VehicleUpgrades>();
		if (null == m_vehicleUpgrades)
		{
			Debug.LogError("Missing VehicleUpgrades component!");
		}
	}
	
	private void Start () 
	{
		ResetStunt();
	}
	
	void Update ()
	{
		if (m_currentStunt.IsDone())
		{
			ResetStunt();
		}
	}
	
	public void ResetStunt()
	{
		Destroy(m_vehicle);
		
		// Randomly pick a stunt
		int stuntIdx = 0;
		// Random.Range excludes its maximum, so indices run 0 to Length-1; with 3 stunts and last
		// index 1 it redraws until it gets 0 or 2, while a single stunt is always reused.
		if (m_stunts.Length > 1)
		{
			do
			{
				stuntIdx = Random.Range(0, m_stunts.Length);
			}
			while (stuntIdx == m_lastStuntIdx);
		}
		m_lastStuntIdx = stuntIdx;
		m_currentStunt = m_stunts[stuntIdx];
		
		Transform spawnPoint = m_currentStunt.GetSpawnPoint();
		m_vehicle = Instantiate(m_currentStunt.GetVehiclePrefab(), 
				spawnPoint.position, spawnPoint.rotation) as GameObject;
		if (null == m_vehicle)
		{
			Debug.LogError("Failed to spawn vechicle!");
		}
		
		// The first Car found is driven, and a second one becomes its trailer.
		Car[] cars = m_vehicle.GetComponentsInChildren<Car>();
		m_car = cars[0];
		
		if (null == m_car)
		{
			Debug.LogError("Failed to find Car script!");
		}

		if (cars.Length > 1)
		{
			m_car.SetTrailer(cars[1]);
		}
	
		m_car.Reset(null, false, false, m_vehicleUpgrades, false);
		
		m_engine = m_vehicle.GetComponentInChildren<Engine>();

		m_carUI.Reset(m_car, m_engine);
		
		// Init comes last so the stunt acts on a car that is already reset and bound to the UI.
		m_currentStunt.Init(m_car, m_engine);
	}
}
