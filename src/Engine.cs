/*
 * Simulates a geared engine for a vehicle. Each LateUpdate derives engine RPM from the drive
 * wheels through the current gear ratio, runs automatic shifting with a timed shift window, and
 * clamps RPM to the configured range. GetAxleTorque turns that RPM into drive torque through a
 * normalized torque curve, supercharger and nitro multipliers, and the gearing. Reset must run
 * first, because it supplies the VehicleUpgrades and sound setting that shifting, torque and audio
 * read, and it starts the engine. Nitro and exhaust particle emitters swap as the active emitter,
 * and while running, the sound events receive RPM, load and position every frame.
 */
using UnityEngine;
using System;

public class Engine : MonoBehaviour
{
	// params

	public float[] m_gears;
	public float m_finalRatio;
	public string m_sound = "Bike01";
	public float m_minRPM;
	public float m_shiftDownRPM;
	public float m_shiftUpRPM;
	public float m_maxRPM;
	public float m_maxTorque;
	public float m_shiftTime = 0.5f;
	public bool m_noLoadWhenChangingGears = true;
	public AnimationCurve m_torqueCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
	public GameObject m_nitroFX;
	public GameObject m_exhaustFX;

	/// <summary>
	/// Zero-based index into m_gears; GetGearString shows it as m_gear+1.
	/// </summary>
	private int m_gear;
	private float m_rpm;
	/// <summary>
	/// RPM floor used in place of the real RPM in gear 0 when computing torque, so pulling away
	/// samples the torque curve at this point rather than near the bottom.
	/// </summary>
	private float m_takeoffRPM;
	private bool m_accelerating;
	private enum GearState { InGear, ShiftingUp, ShiftingDown };
	private GearState m_gearState;
	private float m_shiftingTimer;
	private bool m_nitroActive;
	private float m_nitroMultiplier = 1.0f;
	private Car m_car;
	private DragVehicle m_dragVehicle;
	
	private float m_nitroTimer;
	
	private GameObject m_nitroFXLocator;
	private GameObject m_nitroFXInstance;
	private ParticleEmitter m_nitroFXEmitter;
	private GameObject m_exhaustFXInstance;
	private ParticleEmitter m_exhaustFXEmitter;
	/// <summary>
	/// Whichever of the exhaust or nitro emitter is currently in use; ActivateNitro and
	/// DeactivateNitro swap it.
	/// </summary>
	private ParticleEmitter m_activeFXEmitter;
	
	private IntPtr m_soundPtr = IntPtr.Zero;
	private VehicleUpgrades m_vehicleUpgrades;
	private bool m_engineRunning;
	private bool m_inAir;
	private int m_soundGroup = (int) SoundSystem.SoundGroup.Vehicle;
	private IntPtr m_rpmParameter = IntPtr.Zero;
	private IntPtr m_loadParameter = IntPtr.Zero;
	
	private bool m_automatic = true;
	
	private Transform m_transform;
	
	private IntPtr m_superchargerSoundPtr = IntPtr.Zero;
	private int m_superchargerSoundGroup = (int) SoundSystem.SoundGroup.AmbientLocation;
	private string m_superchargerSoundEvent = "Super_Charger";
	private IntPtr m_superchargerRpmParameter = IntPtr.Zero;
	
	private IntPtr m_nitroSoundPtr = IntPtr.Zero;
	private int m_nitroSoundGroup = (int) SoundSystem.SoundGroup.AmbientLocation;
	private string m_nitroSoundEvent = "Nitro";

	
	/// <summary>
	/// Latches on the first accelerator press that fires nitro; nothing in this class clears it.
	/// </summary>
	private bool m_accelerated;
	private bool m_soundOn;
	
	// monobehaviours
	
	void Awake()
	{
		// Checks the ordering min <= shift-down < shift-up <= max that automatic shifting relies
		// on; violations are only logged and Awake carries on.
		if(m_minRPM>m_shiftDownRPM)
		{
			Debug.LogError("m_minRPM > m_shiftDownRPM");
		}
		
		if(m_shiftDownRPM>=m_shiftUpRPM)
		{
			Debug.LogError("m_shiftDownRPM >= m_shiftUpRPM");
		}
		
		if(m_shiftUpRPM>m_maxRPM)
		{
			Debug.LogError("m_shiftUpRPM > m_maxRPM");
		}
		
		m_transform = transform;
	
		if(1==m_gears.Length) // this is for bird and crow monsters which only have neutral and forward
		{
			m_takeoffRPM = m_minRPM;
		}
		else // takeoff just past middle to give torque for acceleration
		{
			// For example, min 1000 and max 7000 give a takeoff RPM of 4000.
			m_takeoffRPM = 0.5f * (m_maxRPM + m_minRPM);
		}
		
		
		m_car = GetComponent<Car>();
		m_dragVehicle = GetComponent<DragVehicle>();
		
		if(null == m_car && null == m_dragVehicle)
		{
			Debug.LogError("Failed to find Car!" );
		}
		
		// Both effect instances are spawned at, and parented to, the same locator; without the
		// locator neither emitter exists, m_activeFXEmitter stays null, and the emitter guards
		// elsewhere skip the effects.
		m_nitroFXLocator = Utils.FindChild(gameObject, "Nitro FX Locator" );
		if(m_nitroFXLocator)
		{
			m_nitroFXInstance = Instantiate(m_nitroFX, m_nitroFXLocator.transform.position, m_nitroFXLocator.transform.rotation) as GameObject;
			if (null == m_nitroFXInstance)
			{
				Debug.LogError("Failed to create nitro fx!");
			}
			m_nitroFXEmitter = m_nitroFXInstance.GetComponent<ParticleEmitter>();
			if (null == m_nitroFXEmitter)
			{
				Debug.LogError("Failed to find nitro fx emitter!");
			}
			// Emission stays off until StartEngine turns on the active emitter.
			m_nitroFXEmitter.emit = false;
			
			m_nitroFXInstance.transform.parent = m_nitroFXLocator.transform;
			
			m_exhaustFXInstance = Instantiate(m_exhaustFX, m_nitroFXLocator.transform.position, m_nitroFXLocator.transform.rotation) as GameObject;
			if (null == m_exhaustFXInstance)
			{
				Debug.LogError("Failed to create exhaust fx!");
			}
			m_exhaustFXEmitter = m_exhaustFXInstance.GetComponent<ParticleEmitter>();
			if (null == m_exhaustFXEmitter)
			{
				Debug.LogError("Failed to find exhaust fx emitter!");
			}
			m_exhaustFXEmitter.emit = false;
			
			m_exhaustFXInstance.transform.parent = m_nitroFXLocator.transform;
		}
		
		// Exhaust is the active emitter until nitro fires.
		m_activeFXEmitter = m_exhaustFXEmitter;
    }
	
	
	void OnDestroy()
	{
		// Sound events only exist when Reset enabled sound, so they are only stopped in that case.
		if (m_soundOn)
		{
			SoundSystem soundSystem = SoundSystem.m_singleton;
			
			if (m_engineRunning)
			{
				soundSystem.StopEvent(m_soundPtr);
				soundSystem.StopEvent(m_superchargerSoundPtr);
				m_engineRunning = false;
			}
			
			if (m_nitroActive)
			{
				soundSystem.StopEvent(m_nitroSoundPtr);
				m_nitroActive = false;
			}
			
		}

		Destroy(m_exhaustFXInstance);
		Destroy(m_nitroFXInstance);
	}
	
	
	void Update()
	{
		// Nitro lasts for the length passed to ActivateNitro and switches itself off once the
		// countdown reaches zero.
		if(m_nitroActive)
		{
			m_nitroTimer-=Time.deltaTime;
			if(0.0f >= m_nitroTimer)
			{
				DeactivateNitro();
			}
		}
		
		if(m_activeFXEmitter)
		{
			// Particles are pushed backward faster while the throttle is held.
			if(m_accelerating)
			{
				Vector3 localVelocity = m_activeFXEmitter.localVelocity;
				localVelocity.z = -3.0f;
				m_activeFXEmitter.localVelocity = localVelocity;
			}
			else
			{
				Vector3 localVelocity = m_activeFXEmitter.localVelocity;
				localVelocity.z = -1.0f;
				m_activeFXEmitter.localVelocity = localVelocity;
			}
		}
	}
	
	void LateUpdate()
	{
		// RPM from before this frame's update, kept to measure how fast RPM climbs for the audio
		// load value.
		float prevRPM = m_rpm;
		
		UpdateRPM();
			
		// Automatic shifting is only considered when in gear; during a shift the timer counts down
		// and the gear stays locked.
		if(GearState.InGear == m_gearState)
		{
			if(m_automatic)
			{
				UpdateGear();
			}
		}
		else
		{
			m_shiftingTimer-=Time.deltaTime;
			if(0.0f>=m_shiftingTimer)
			{
				m_gearState = GearState.InGear;
			}
		}
		
		// Clamping after shifting caps an RPM jump from a downshift at m_maxRPM, which
		// GetAxleTorque treats as zero torque.
		m_rpm = Mathf.Max(m_minRPM, m_rpm); // clamp to escape mad revving
		m_rpm = Mathf.Min(m_maxRPM, m_rpm);
		
		// For the audio system
		if (m_engineRunning && m_soundOn)
		{
			SoundSystem soundSystem = SoundSystem.m_singleton; 
			
			// Scales RPM to a 0–5000 range for the sound event; for example, 4000 of a maximum of
			// 8000 gives 2500.
			float soundRPM = 5000.0f * m_rpm / m_maxRPM;
			soundSystem.SetEventParameterValue(m_rpmParameter, soundRPM);
			if (m_vehicleUpgrades.m_superCharger)
			{
				soundSystem.SetEventParameterValue(m_superchargerRpmParameter, soundRPM);
			}
			
			float load = 1.0f;
			// No load while coasting, while airborne, or mid-shift when m_noLoadWhenChangingGears
			// is set.
			if (!m_accelerating || m_inAir || (GearState.InGear != m_gearState && m_noLoadWhenChangingGears))
			{
				load = 0.0f;
			}
			else
			{
				float slowestAcc = m_maxRPM / 0.5f; // i.e. from minRPM (0) to maxRPM (0.5) in 0.5 seconds
				float fastestAcc = m_maxRPM / 8.0f; // i.e. from minRPM (0) to maxRPM (0.5) in 8.0 seconds
				
				float deltaRPM = (m_rpm - prevRPM) / Time.deltaTime;
				deltaRPM = Mathf.Clamp(deltaRPM, fastestAcc, slowestAcc);
				// A slow RPM climb maps to high load. With m_maxRPM 8000 the bounds are 16000/s
				// and 1000/s: climbing 1000/s or less gives 1, 16000/s or more gives 0, and 8500/s
				// gives 0.5.
				load = (deltaRPM - slowestAcc) / (fastestAcc - slowestAcc);
			}
			soundSystem.SetEventParameterValue(m_loadParameter, load);
			
			Vector3 location = m_transform.position;
			soundSystem.SetEvent3DAttributes(m_soundPtr, location);
			if (m_vehicleUpgrades.m_superCharger)
			{
				soundSystem.SetEvent3DAttributes(m_superchargerSoundPtr, location);
			}
			if (m_nitroActive)
			{
				soundSystem.SetEvent3DAttributes(m_nitroSoundPtr, location);
			}
		}
	}
	
	//
	// api
	//
	
	public void StartEngine()
	{
		// Only logged; the start proceeds regardless.
		if(m_engineRunning)
		{
			Debug.LogError("StartEngine called when engine already started!");
		}
		
		if(m_activeFXEmitter)
		{
			m_activeFXEmitter.emit = true;
		}
		
		if (m_soundOn)
		{
			SoundSystem soundSystem = SoundSystem.m_singleton;
			
			m_soundPtr = soundSystem.StartEvent(m_soundGroup, m_sound);
			Vector3 location = m_transform.position;
			soundSystem.SetEvent3DAttributes(m_soundPtr, location);
			
			m_rpmParameter = soundSystem.GetEventParameter(m_soundPtr, "rpm");
			m_loadParameter = soundSystem.GetEventParameter(m_soundPtr, "load");

			// The supercharger sound is a separate event with its own "RPM" parameter, which
			// LateUpdate feeds alongside the main engine event.
			if (m_vehicleUpgrades.m_superCharger)
			{
				m_superchargerSoundPtr = soundSystem.StartEvent(m_superchargerSoundGroup, m_superchargerSoundEvent);
				soundSystem.SetEvent3DAttributes(m_superchargerSoundPtr, location);
				m_superchargerRpmParameter = soundSystem.GetEventParameter(m_superchargerSoundPtr, "RPM");
			}
		}

		m_engineRunning = true;
		m_inAir = false;
	}
	
	public void StopEngine()
	{
		// Sound and nitro teardown happen only while running, but the emitter is switched off
		// either way.
		if(m_engineRunning)
		{
			if (m_soundOn)
			{
				SoundSystem soundSystem = SoundSystem.m_singleton;
				soundSystem.StopEvent(m_soundPtr);

				if (m_vehicleUpgrades.m_superCharger)
				{
					soundSystem.StopEvent(m_superchargerSoundPtr);
				}
			}
			
			
			if(m_nitroActive)
			{
				DeactivateNitro();
			}
		}
		
		if(m_activeFXEmitter)
		{
			m_activeFXEmitter.emit = false;
		}
		
		m_engineRunning = false;
	}
	
	/// <summary>
	/// Uses the upgrade's nitro length as the duration.
	/// </summary>
	public void ActivateNitro(float nitroMultiplier)
	{
		ActivateNitro(nitroMultiplier, m_vehicleUpgrades.GetNitroLength());
	}
	
	public void ActivateNitro(float nitroMultiplier, float nitroLength)
	{
		m_nitroActive = true;
		m_nitroMultiplier = nitroMultiplier;
		m_nitroTimer = nitroLength;
		
		if(m_nitroFXEmitter)
		{
			// The nitro emitter inherits the current emit state, so nitro fired with the engine
			// stopped shows no particles.
			m_nitroFXEmitter.emit = m_activeFXEmitter.emit;
			m_exhaustFXEmitter.emit = false;
			m_activeFXEmitter = m_nitroFXEmitter;
		}
		
		if (m_soundOn)
		{
			SoundSystem soundSystem = SoundSystem.m_singleton;
			m_nitroSoundPtr = soundSystem.StartEvent(m_nitroSoundGroup, m_nitroSoundEvent);
			soundSystem.SetEvent3DAttributes(m_nitroSoundPtr, m_transform.position);
		}
	}
	
	public void DeactivateNitro()
	{
		m_nitroActive = false;
		
		if(m_nitroFXEmitter)
		{
			m_nitroFXEmitter.emit = false;
			// Exhaust emission is turned back on regardless of whether the engine is running.
			m_exhaustFXEmitter.emit = true;
			m_activeFXEmitter = m_exhaustFXEmitter;
		}
		
		if (m_soundOn)
		{
			SoundSystem.m_singleton.StopEvent(m_nitroSoundPtr);
		}
	}
	
	public void ShiftDown()
	{
		// Shifts are refused mid-shift and below gear 0. The gear index and RPM change at once,
		// while the timer blocks torque and further shifts.
		if (0 < m_gear && GearState.InGear == m_gearState)
		{
			m_gearState = GearState.ShiftingDown;
			// Shift duration scales with the upgrade multiplier; for example, 0.5 s × 0.8 gives
			// 0.4 s.
			m_shiftingTimer = m_shiftTime * m_vehicleUpgrades.GetShiftTimeMultiplier();
			--m_gear;
			UpdateRPM();
		}	
	}
	
	public void ShiftUp()
	{	
		if(m_gears.Length-1 > m_gear && GearState.InGear == m_gearState)
		{
			m_gearState = GearState.ShiftingUp;
			m_shiftingTimer = m_shiftTime * m_vehicleUpgrades.GetShiftTimeMultiplier();
			++m_gear;
			UpdateRPM();
		}
	}
	
	public int GetGear()
	{
		return m_gear;
	}
	
	/// <summary>
	/// m_gear has already changed during a shift, so the text rebuilds the old gear: shifting up to
	/// index 2 shows "2 -&gt; 3", and shifting down to index 1 shows "3 -&gt; 2".
	/// </summary>
	public string GetGearString()
	{
		if(GearState.ShiftingDown == m_gearState)
		{
			return (m_gear+2) + " -> " + (m_gear+1);
		}
		
		if(GearState.ShiftingUp == m_gearState)
		{
			return (m_gear) + " -> " + (m_gear+1);
		}
		
		return (m_gear+1) + "";
	}
	
	public float GetRPM()
	{
		return m_rpm;
	}
	
	public float GetAxleTorque()
	{
		// No torque without throttle, at the rev limit that LateUpdate clamps to, or during a
		// shift.
		if(!m_accelerating || m_maxRPM == m_rpm || GearState.InGear != m_gearState)
		{
			return 0.0f;
		}
		else
		{
			float rpm = m_rpm;
			
			if(0==m_gear && rpm<m_takeoffRPM)
			{
				rpm = m_takeoffRPM;
			}
			
			// The curve is sampled on RPM normalized to 0..1, then scaled by m_maxTorque and the
			// supercharger multiplier; for example, 4000 with min 1000 and max 7000 samples 0.5.
			float torque = m_torqueCurve.Evaluate((rpm-m_minRPM) / (m_maxRPM-m_minRPM)) * m_maxTorque * m_vehicleUpgrades.GetSuperChargerTorqueMultipler();
			
			// for now, nitro boost is applied to the torque of each axle, we could apply the impuse throughout the body instead
			if(m_nitroActive)
			{
				torque *= m_nitroMultiplier;
			}
			
			// Torque is multiplied by the same final and gear ratios that multiply wheel RPM in
			// UpdateRPM.
			return(torque * m_finalRatio * m_gears[m_gear]);
		}
	}
	
	public void SetAccelerator(bool value)
	{
		// Nitro fires on the first true value only, and only when the upgrades include nitro.
		if(m_vehicleUpgrades.m_nitro && !m_accelerated && value)
		{
			m_accelerated = true;
			ActivateNitro(m_vehicleUpgrades.GetNitroTorqueMultipler());
			
		}
		
		m_accelerating = value;
	}
	
	public bool GetAccel()
	{
		return m_accelerating;
	}
	
	/// <summary>
	/// Must be called before the engine is used: it supplies the upgrades read by shifting, torque
	/// and audio, then starts the engine.
	/// </summary>
	public void Reset(VehicleUpgrades vehicleUpgrades, bool soundOn)
	{
		m_vehicleUpgrades = vehicleUpgrades;
		m_soundOn = soundOn;
		StartEngine();
	}
	
	public void SetAutomatic(bool automatic)
	{
		m_automatic = automatic;
	}
	
	//
	// impl
	//
		
	private void UpdateRPM()
	{	
		// Engine RPM is drive-wheel RPM times the final ratio and the current gear ratio, taken
		// from Car if present and otherwise from DragVehicle.
		m_rpm = (m_car ? m_car.GetDriveWheelRPM() : m_dragVehicle.GetDriveWheelRPM())*m_finalRatio*m_gears[m_gear]; 
	}
	
	private void UpdateGear()
	{
		// Downshifting takes priority. Upshifting also needs every drive wheel grounded, so wheel
		// speed while airborne cannot trigger it.
		if(0<m_gear && m_shiftDownRPM>=m_rpm)
		{
			ShiftDown();
		}
		else
		if((m_car ? m_car.AreAllDriveWheelsGrounded() : m_dragVehicle.AreAllDriveWheelsGrounded()) && m_gears.Length-1 > m_gear && m_shiftUpRPM<=m_rpm)
		{
			ShiftUp();
		}
	}
	
	public void SetInAir(bool inAir)
	{
		// LateUpdate reads this to zero the audio load while airborne.
		m_inAir = inAir;
	}
}
