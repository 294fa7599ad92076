/*
 * One scripted stunt: Init shifts the car's centre of mass and starts a coroutine that, after a
 * delay, holds the accelerator with optional nitro, optionally brakes, and raises a done flag that
 * StuntController polls.
 */
using UnityEngine;
using System.Collections;

public class Stunt : MonoBehaviour 
{
	public GameObject m_vehiclePrefab;
	public Transform m_spawnPoint;
	public float m_startTime;
	public Vector3 m_centreOfGravityOffset = Vector3.zero;
	public float m_nitroMultiplier = 1;
	public float m_nitroLength;
	public float m_maxTime = 8;
	public float m_brakeTime;
	
	private Car m_car;
	private Engine m_engine;
	private bool m_done;
	
	void Awake()
	{
		if (0 >= m_nitroMultiplier)
		{
			Debug.LogError("Nitro Multiplier must be greater than 0!");
		}
	}

	public void Init(Car car, Engine engine)
	{
		m_car = car;
		m_engine = engine;
		m_done = false;
		
		// Add COM offset
		Vector3 com = car.m_centreOfMass;
		// The offset is added to the car's current value rather than replacing it.
		com += m_centreOfGravityOffset;
		car.SetCentreOfMass(com);
		
		StartCoroutine(UpdateStunt());
	}
	
	/// <summary>
	/// Timeline after m_startTime: accelerate, brake at m_brakeTime if positive, done at m_maxTime;
	/// brake 3 and max 8 brakes after 3 s and finishes 5 s later.
	/// </summary>
	IEnumerator UpdateStunt()
	{
		yield return new WaitForSeconds(m_startTime);
		
		m_car.ApplyAccelerator();
		if (0 < m_nitroLength)
		{
			m_engine.ActivateNitro(m_nitroMultiplier, m_nitroLength);
		}
		
		if (0 < m_brakeTime)
		{
			yield return new WaitForSeconds(m_brakeTime);
			
			m_engine.DeactivateNitro();
			m_car.ReleaseAccelerator();
			m_car.ApplyBrakes();
		}
		
		yield return new WaitForSeconds(m_maxTime - m_brakeTime);
		
		m_done = true;
	}
	
	public GameObject GetVehiclePrefab()
	{
		return m_vehiclePrefab;
	}
	
	public Transform GetSpawnPoint()
	{
		return m_spawnPoint;
	}
	
	public bool IsDone()
	{
		return m_done;
	}
}
