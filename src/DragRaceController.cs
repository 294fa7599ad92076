/*
 * Runs a single-player drag race. It spawns the selected vehicle prefab at the object tagged
 * "Respawn", counts down, times the run to the finish line, then times braking until the vehicle
 * stops. A state machine (Waiting, Accel, Braking, Done), advanced in Update, drives the flow.
 * ResetVTC rebuilds the vehicle and rewires the engine, UI, tacho and explosion effect to it.
 * Hitting maximum RPM while accelerating explodes the vehicle and ends the run, and restart
 * requests are deferred through a flag to the next Update.
 */
using UnityEngine;

public class DragRaceController: MonoBehaviour
{
	public float m_waitTime;
	public VehicleDef[] m_vehicleDefs;
	public GameObject m_wideCameraGO;
	public GameObject m_followCameraGO;
	private GameObject m_vehicleSpawn;
	private GameObject m_vehicle;
	private Rigidbody m_vehicleRB;
	private DragVehicle m_dragVehicle;
	private Engine m_engine;
	public GameObject m_timingUIGO;
	public GameObject m_finishLineGO;
	public GameObject m_guiTachoGO;
	public GameObject m_guiTachoNeedleGO;
	public GameObject m_explodeFXGO;
	public GameObject m_dragVehicleUIGO;
	private DragVehicleUI m_dragVehicleUI;
	private float m_timer;
	private State m_state;
	private FollowCamera m_followCamera;
	private DragRaceTimingUI m_timingUI;
	private FinishLine m_finishLine;
	private GUITachoNeedle m_guiTachoNeedle;
	private ExplodeFX m_explodeFX;
	private int m_buttonSize = 60;
    /// <summary>
    /// Pairs a prefab with the global gravity applied while that vehicle is in use.
    /// </summary>
    [System.Serializable] public class VehicleDef
    {
        public GameObject m_vehiclePrefab;
        public Vector3 m_gravity = new Vector3(0, -9.81f, 0);
    }
	private int m_vehicleNum;
	private Results m_results;
	/// <summary>
	/// A negative value means no finished run yet, and DragRaceTimingUI then shows "N/A".
	/// </summary>
	private float m_bestTime = -1;
	private enum State
	{
		Waiting,
		Accel,
		Braking,
		Done,
	};
	private struct Results
	{
		public float accelTime;
		public float brakeTime;

		public void Reset()
		{
			accelTime = 0;
			brakeTime = 0;
		}
	};
	/// <summary>
	/// Set by OnGUI or the R key and consumed at the top of Update, so the rebuild happens before
	/// that frame's input and state updates.
	/// </summary>
	private bool m_reset;
	private VehicleUpgrades m_vehicleUpgrades;

	// Use this for initialization
	void Awake()
	{
		useGUILayout = false;

		m_vehicleSpawn = GameObject.FindWithTag("Respawn");
		if (m_vehicleSpawn == null)
		{
			Debug.LogError("Missing Vehicle Spawn");
		}

		if (m_wideCameraGO == null)
		{
			Debug.LogError("Missing Wide Camera GO!");
		}
		if (m_followCameraGO == null)
		{
			Debug.LogError("Missing Follow Camera GO!");
		}
		m_followCamera = m_followCameraGO.GetComponent<FollowCamera>();
		if (m_followCamera == null)
		{
			Debug.LogError("Missing Follow Camera component!");
		}

		if (m_timingUIGO == null)
		{
			Debug.LogError("Missing Timing UI GO!");
		}
		m_timingUI = m_timingUIGO.GetComponent<DragRaceTimingUI>();
		if (m_timingUI == null)
		{
			Debug.LogError("Missing Timing UI component!");
		}

		if (m_finishLineGO == null)
		{
			Debug.LogError("Missing Finish Line GO!");
		}
		m_finishLine = m_finishLineGO.GetComponent<FinishLine>();
		if (m_finishLine == null)
		{
			Debug.LogError("Missing Finish Line component!");
		}

		if (m_guiTachoNeedleGO == null)
		{
			Debug.LogError("Missing GUI Tacho Needle GO!");
		}
		m_guiTachoNeedle = m_guiTachoNeedleGO.GetComponent<GUITachoNeedle>();
		if (m_guiTachoNeedle == null)
		{
			Debug.LogError("Missing GUI Tacho Needle component!");
		}

		if (m_explodeFXGO == null)
		{
			Debug.LogError("Missing ExplodeFX GameObject");
		}
		m_explodeFX = m_explodeFXGO.GetComponent<ExplodeFX>();
		if (m_explodeFX == null)
		{
			Debug.LogError("Missing ExplodeFX component");
		}

		m_dragVehicleUI = m_dragVehicleUIGO.GetComponent<DragVehicleUI>();
		if (m_dragVehicleUI == null)
		{
			Debug.LogError("Missing Drag Vehicle UI component");
		}

		m_vehicleUpgrades = GetComponent<VehicleUpgrades>();
		if (m_vehicleUpgrades == null)
		{
			Debug.LogError("Missing VehicleUpgrades component!");
		}

		// The follow camera is the starting view, and ToggleCamera switches it afterwards.
		EnableFollowCamera();
	}

	void Start()
	{
		ResetVTC();
	}

	void Update()
	{
		if (m_reset)
		{
			m_reset = false;
			ResetVTC();
		}

		UpdateInput();
		UpdateState();

		// Shows the live accel time while running and the stored result otherwise.
		m_timingUI.UpdateText(m_bestTime, GetAccelTime());

		// m_engine is null after an explosion, so the tacho stops updating.
		if (m_engine)
		{
			m_guiTachoNeedle.UpdateTacho(m_engine.GetRPM(), m_engine.m_maxRPM);
		}
	}

	void LateUpdate()
	{
		// Follows in LateUpdate, after this frame's Update calls. It is skipped once the vehicle
		// has exploded and m_vehicleRB is null.
		if (m_vehicleRB)
		{
			m_followCamera.UpdatePos(GetVehiclePos());
		}
	}

    void OnGUI()
    {
		switch (m_state)
		{
		case State.Waiting:
			// The countdown shows seconds rounded up, so 2.3 remaining shows as 3.
			GUI.Label(new Rect(0.5f * Screen.width, 0, m_buttonSize, m_buttonSize),
				      Mathf.CeilToInt(m_timer).ToString());
			break;
		case State.Done:
			// Restart is only offered in Done.
			if (GUI.Button(new Rect(0f, 0f, m_buttonSize, m_buttonSize), "Go!") ||
			    Input.GetKeyDown(KeyCode.Space))
			{
				m_reset = true;
			}
			break;
		}
	}

	private void ResetVTC()
	{
		// Removes the previous vehicle before the current definition is spawned.
		Destroy(m_vehicle);

		//spawn vehicle
		m_vehicle = Instantiate(m_vehicleDefs[m_vehicleNum].m_vehiclePrefab, m_vehicleSpawn.transform.position,
			                    m_vehicleSpawn.transform.rotation) as GameObject;
		if (null == m_vehicle)
		{
			Debug.LogError("Failed to spawn vechicle!");
		}

		m_vehicleRB = m_vehicle.GetComponentInChildren<Rigidbody>();
		if (null == m_vehicleRB)
		{
			Debug.LogError("Failed to find rigidbody!");
		}

		m_dragVehicle = m_vehicle.GetComponentInChildren<DragVehicle>();
		if (null == m_dragVehicle)
		{
			Debug.LogError("Failed to find DragVehicle script!");
		}

		//override vehicle gravity
		Physics.gravity = m_vehicleDefs[m_vehicleNum].m_gravity;

		//reset all dynamic components
		m_dragVehicle.Reset(false, false, m_vehicleUpgrades, true);
		m_engine = m_vehicle.GetComponentInChildren<Engine>();
		// Gears are shifted by hand during the run, and Finish switches to automatic for braking.
		m_engine.SetAutomatic(false);
		m_explodeFX.Reset(m_vehicle, m_vehicleRB, m_dragVehicle.GetDebrisPrefab(), m_dragVehicle.GetExplodeFXLocator());
		m_dragVehicleUIGO.SetActive(true);
		m_dragVehicleUI.Reset(m_dragVehicle, m_engine);
		m_guiTachoGO.SetActive(true);
		m_guiTachoNeedleGO.SetActive(true);
		m_guiTachoNeedle.Reset();

		//reset states
		m_state = State.Waiting;
		// The countdown restarts from m_waitTime, and the previous results are cleared to 0.
		m_timer = m_waitTime;
		m_results.Reset();
		m_finishLine.Reset();
	}

	private void ExplodeVehicle()
	{
		// The effect is triggered before the vehicle is destroyed. The references are then nulled
		// so the checks in Update and LateUpdate skip the tacho and camera.
		m_explodeFX.Explode(20000, 10);
		Destroy(m_vehicle);
		m_vehicle = null;
		m_vehicleRB = null;
		m_dragVehicle = null;
		m_engine = null;

		m_dragVehicleUIGO.SetActive(false);
		m_guiTachoGO.SetActive(false);
		m_guiTachoNeedleGO.SetActive(false);

		m_state = State.Done;
	}

	private void UpdateState()
	{
		switch (m_state)
		{
		case State.Waiting:
			m_timer -= Time.deltaTime;
			// Leftover negative time is dropped, so Accel timing starts at exactly 0.
			if (0 >= m_timer)
			{
				m_timer = 0;
				m_state = State.Accel;
			}
			break;
		case State.Accel:
			// Exact equality means only an engine reporting exactly m_maxRPM explodes. After an
			// explosion the rest of this case still runs, but Finish does nothing because the
			// state is already Done.
			if (m_engine.GetRPM() == m_engine.m_maxRPM)
			{
				ExplodeVehicle();
			}
			m_timer += Time.deltaTime;

			if (m_finishLine.IsFinished())
			{
				Finish();
			}
			break;
		case State.Braking:
			m_timer += Time.deltaTime;
			// The vehicle counts as stopped once its speed is below 0.1 m/s, since the squared
			// speed is compared with 0.01.
			if (0.01 > m_vehicleRB.velocity.sqrMagnitude)
			{
				m_results.brakeTime = m_timer;
				m_timer = 0;
				m_state = State.Done;
			}
			break;
		default:
			break;
		}
	}

	private void UpdateInput()
	{
		if (Input.GetButtonDown("Next Vehicle"))
		{
			// Wraps around, so with 3 definitions index 2 goes to 0. The rebuild happens
			// immediately rather than through m_reset.
			m_vehicleNum = (m_vehicleNum + 1) % m_vehicleDefs.Length;
			ResetVTC();
		}

		if (Input.GetButtonDown("Next Camera"))
		{
			ToggleCamera();
		}

		if (Input.GetKeyDown(KeyCode.R))
		{
			m_reset = true;
		}

		// Throttle and shifting are only read during Accel, and Finish takes over the controls
		// afterwards.
		switch (m_state)
		{
		case State.Accel:
			//gas
			if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.W))
			{
				m_dragVehicle.ApplyAccelerator();
			}
			else
			{
				m_dragVehicle.ReleaseAccelerator();
			}

			//manual shift
			if (Input.GetKeyDown(KeyCode.Space))
			{
				// Space shifts up here, while in Done, OnGUI reads Space as a restart.
				m_engine.ShiftUp();
			}
			break;
		default:
			break;
		}
	}

	private void ToggleCamera()
	{
		// Only the wide camera's flag is checked, which relies on the Enable methods always
		// setting the two opposite each other.
		if (m_wideCameraGO.activeSelf)
		{
			EnableFollowCamera();
		}
		else
		{
			EnableWideCamera();
		}
	}

	private void EnableWideCamera()
	{
		m_wideCameraGO.SetActive(true);
		m_followCameraGO.SetActive(false);
	}

	private void EnableFollowCamera()
	{
		m_wideCameraGO.SetActive(false);
		m_followCameraGO.SetActive(true);
	}

	public GameObject GetVehicle()
	{
		return m_vehicle;
	}

    public DragVehicle GetDragVehicle()
    {
        return m_dragVehicle;
    }

    public Engine GetEngine()
    {
        return m_engine;
    }

	public void Finish()
	{
		// Only the first call during Accel records a time, and later calls do nothing.
		if (m_state == State.Accel)
		{
			m_results.accelTime = m_timer;
			// Takes the first result or any faster one. For example, a best of 9.2 and a run of
			// 8.7 give 8.7.
			if (0 > m_bestTime || m_bestTime > m_timer)
			{
				m_bestTime = m_timer;
			}
			m_timer = 0;
			m_state = State.Braking;

			//brake
			m_dragVehicle.ReleaseAccelerator();
			m_dragVehicle.ApplyBrakes();
			m_dragVehicle.ActivateParachute();

			//drivetrain reset
			m_engine.SetAutomatic(true);
		}
	}

	public float GetAccelTime()
	{
		// Returns the live timer during Accel and the stored result otherwise, which is 0 after a
		// reset until a run finishes.
		if (m_state == State.Accel)
		{
			return m_timer;
		}
		else
		{
			return m_results.accelTime;
		}
	}

	public float GetBrakingTimer()
	{
		// Same pattern for braking: the live timer during Braking, else the stored brake time.
		if (m_state == State.Braking)
		{
			return m_timer;
		}
		else
		{
			return m_results.brakeTime;
		}
	}

	public Vector3 GetVehiclePos()
    {
        return m_vehicleRB.transform.position;
    }
}
