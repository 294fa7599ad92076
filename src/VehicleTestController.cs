/*
 * Runs a timed acceleration-and-braking test. It spawns one vehicle prefab at the current mode's
 * respawn point, waits m_waitTime, applies the accelerator until the finish line reports a
 * crossing, then brakes until the rigidbody nearly stops. A four-state machine (Waiting, Accel,
 * Braking, Done), advanced each Update, shares a single m_timer that is zeroed at every
 * transition, so it measures only the current phase. ResetVTC fills the vehicle fields that Update
 * and LateUpdate use; Start calls it first, and key presses and the on-screen Go button call it
 * again. The timing UI reads live or stored times each frame, and the follow camera tracks the
 * vehicle's rigidbody in LateUpdate.
 */
using UnityEngine;

public class VehicleTestController : MonoBehaviour
{
    [System.Serializable]
    public class VehicleDef
    {
        public GameObject m_vehiclePrefab;
        /// <summary>
        /// Assigned to Physics.gravity whenever this vehicle is spawned, so it changes gravity for
        /// every rigidbody in the scene, not only this vehicle.
        /// </summary>
        public Vector3 m_gravity = new Vector3(0.0F, -9.81F, 0.0F);
    }

    [System.Serializable]
    public class ModeDef
    {
        public Transform m_respawn;
        public GameObject m_wideCameraGO;
    
    }

    public float m_waitTime;
    public VehicleDef[] m_vehicleDefs;
    /// <summary>
    /// Indexed by (int)m_mode, so it needs one entry per Mode value before NumOf, in enum order;
    /// m_vehicleDefs is indexed by m_vehicleNum, which cycles through its whole length.
    /// </summary>
    public ModeDef[] m_modeDefs;
    public GameObject m_followCameraGO;
    public TimingUI m_timingUI;
    public ShiftSpeedUI m_shiftSpeedUI;
    public ShiftRPMUI m_shiftRPMUI;
    public GameObject m_finishLineGO;

    private GameObject m_vehicleSpawn;
    private GameObject m_vehicle;
    private Rigidbody m_vehicleRB;
    private Car m_car;
    private Engine m_engine;
    private CarUI m_carUI;
    private float m_timer;
    private State m_state;
    private FollowCamera m_followCamera;
    private FinishLine m_finishLine;
    private int m_vehicleNum;
    private Results m_results;
    private bool m_reset;
    /// <summary>
    /// Side length in pixels of the square Go! button drawn in the top-left corner.
    /// </summary>
    private int m_buttonSize = 60;
    private VehicleUpgrades m_vehicleUpgrades;

    private Mode m_mode = Mode.ZeroToOneHundred;

    /// <summary>
    /// NumOf is not a mode but the count of modes, used as the modulus when cycling with the m key.
    /// </summary>
    enum Mode 
    {
        ZeroToOneHundred,
        ZeroToTwoHundred,
        ZeroToFourHundred,
        NumOf,
    };

    enum State
    {
        Waiting,
        Accel,
        Braking,
        Done,
    };

    /// <summary>
    /// Holds the finished phase durations; GetAccelTime and GetBrakingTimer return these once their
    /// phase is no longer running.
    /// </summary>
    struct Results 
    {
        public float accelTime;
        public float brakeTime;

        public void Reset()
        {
            this.accelTime = (0.0f);
            this.brakeTime = (0.0f);
        }
    };

	void Awake()
    {
        // Skips the GUILayout pass, since OnGUI only draws a fixed-rect GUI.Button.
        useGUILayout = false;

        // Each check only logs, and execution continues past every missing reference.
        if( null == m_followCameraGO )
        {
            Debug.LogError("Missing Follow Camera GO!");
        }

        m_followCamera = m_followCameraGO.GetComponent<FollowCamera>();
        if( null == m_followCamera )
        {
            Debug.LogError("Missing Follow Camera component!");
        }

        if( null == m_timingUI )
        {
            Debug.LogError("Missing Timing UI component!");
        }

        if( null == m_shiftSpeedUI )
        {
            Debug.LogError("Missing Shift Speed UI component!");
        }

        if( null == m_shiftRPMUI )
        {
            Debug.LogError("Missing Shift RPM UI component!");
        }

        if( null == m_finishLineGO )
        {
            Debug.LogError("Missing Finish Line GO!");
        }

        m_finishLine = m_finishLineGO.GetComponent<FinishLine>();
        if( null == m_finishLine )
        {
            Debug.LogError("Missing Finish Line component!");
        }

        // The Car UI is located by its exact GameObject name rather than assigned in the
        // inspector.
        GameObject carUIGO = GameObject.Find("Car UI");
        if( null == carUIGO )
        {
            Debug.LogError("Missing Car UI");
        }

        m_carUI = carUIGO.GetComponent<CarUI>();
        if( null == m_carUI )
        {
            Debug.LogError("Missing Car UI component");
        }

        m_vehicleUpgrades = GetComponent<VehicleUpgrades>();
        if (null == m_vehicleUpgrades)
        {
            Debug.LogError("Missing VehicleUpgrades component!");
        }

        // Starts with the default mode's wide camera active and the follow camera off.
        EnableWideCamera();
    }

	// Use this for initialization
	void Start () 
    {
        ResetVTC();
	}

    void Update()
    {
        // A reset requested by the OnGUI button is deferred to here, so the vehicle is replaced in
        // Update rather than during GUI event handling.
        if( m_reset )
        {
            m_reset = false;
            ResetVTC();
        }
        
        UpdateInput();
        UpdateState();

        // Called every frame, so the UI shows the running timer during Accel and Braking and the
        // stored results otherwise.
        m_timingUI.UpdateText( GetAccelTime(), GetBrakingTimer() );
    }

    void LateUpdate()
    {
        m_followCamera.UpdatePos( GetVehiclePos() );
    }

    void OnGUI()
    {
        if( State.Done == m_state )
        {
            if( GUI.Button( new Rect(0.0f, 0.0f, m_buttonSize, m_buttonSize), "Go!" ) )
            {
                m_reset = true;
            }
        }
    }

    void ResetVTC()
    {
        // Destroy takes effect at the end of the frame, so the old and new vehicles briefly
        // coexist.
        Destroy( m_vehicle );
        
        Transform xform = m_modeDefs[(int)m_mode].m_respawn;
        m_vehicle = Instantiate( m_vehicleDefs[m_vehicleNum].m_vehiclePrefab, xform.position, xform.rotation) as GameObject;
        
        if( null == m_vehicle )
        {
            Debug.LogError("Failed to spawn vechicle!");
        }

        m_vehicleRB = m_vehicle.GetComponentInChildren<Rigidbody>();
        if( null == m_vehicleRB )
        {
            Debug.LogError("Failed to find rigidbody!");
        }
        
        // The first Car found in the spawned hierarchy is the driven car; a second one, if
        // present, is attached to it as a trailer.
        Car[] cars = m_vehicle.GetComponentsInChildren<Car>();
        m_car = cars[0];
        if( null == m_car )
        {
            Debug.LogError("Failed to find Car script!");
        }       
        
        if( 1 < cars.Length )
        {
            m_car.SetTrailer( cars[1] );
        }

        Physics.gravity = m_vehicleDefs[m_vehicleNum].m_gravity;

        m_car.Reset(null, false, false, m_vehicleUpgrades, true);

        m_engine = m_vehicle.GetComponentInChildren<Engine>();
        m_carUI.Reset( m_car, m_engine );
        m_shiftSpeedUI.Reset( m_car, m_engine );
        m_shiftRPMUI.Reset( m_engine );
        // Waiting with a zero timer begins the pause before takeoff; results and finish-line state
        // are cleared for the new run.
        m_state = State.Waiting;
        m_timer = 0.0f;
        m_results.Reset();
        m_finishLine.Reset();
    }

    void UpdateState()
    {
        // The one timer accumulates in every state, and each transition zeroes it for the next
        // phase. With m_waitTime 2, the car launches on the first frame m_timer reaches 2 s, and
        // accel timing restarts at 0.
        m_timer += Time.deltaTime;

        switch (m_state)
        {
            case State.Waiting :
                // Wait a short time after spawn to take off
                if( m_waitTime <= m_timer )
                {
                    m_car.ApplyAccelerator();
                    m_timer = 0.0f;
                    m_state = State.Accel;
                }
                break;
            case State.Accel :
                // Wait till we've crossed the finish line.
                // Then wait till we've stopped.
                if( m_finishLine.IsFinished() )
                {
                    // Finish only acts in Accel, so accelTime is recorded once whether the
                    // crossing is seen here or Finish is called from elsewhere.
                    Finish();
                }
                break;
            case State.Braking :
                // Wait till the velocity is near zero to race is done.
                if( 0.01 > m_vehicleRB.velocity.sqrMagnitude )
                {
                    m_results.brakeTime = m_timer;
                    m_timer = 0.0f;
                    m_state = State.Done;
                }
                break;
            default:
                break;
        }
    }

    void UpdateInput()
    {
        if(Input.GetKeyDown("r"))
        {
            // Reset the controller.
            ResetVTC();
        }

        if(Input.GetKeyDown("v"))
        {
            // Cycle to the next vehicle.
            m_vehicleNum = (m_vehicleNum + 1) % m_vehicleDefs.Length;
            ResetVTC();
        }

        // The old wide camera is switched off before m_mode changes, because afterwards the index
        // points at the new mode; the new mode's wide camera is enabled only if the old one was
        // active, so a follow-camera view is kept.
        if( Input.GetKeyDown("m") )
        {
            GameObject wideCamera = m_modeDefs[(int)m_mode].m_wideCameraGO;
            bool enabled = wideCamera.activeSelf;
            if( enabled )
                wideCamera.SetActive(false);
            // For example, ZeroToFourHundred (2) + 1 = 3, and 3 % 3 = 0, giving ZeroToOneHundred.
            m_mode = (Mode)(((int)m_mode + 1) % (int)Mode.NumOf);
            ResetVTC();
            if( enabled )
                m_modeDefs[(int)m_mode].m_wideCameraGO.SetActive(true);           
        }
       
        if(Input.GetKeyDown("c"))
        {
            ToggleCamera();
        }
    }

    void ToggleCamera()
    {
        // The active camera is judged from the current mode's wide camera alone.
        if( m_modeDefs[(int)m_mode].m_wideCameraGO.activeSelf )
        {
            EnableFollowCamera();
        }
        else
        {
            EnableWideCamera();
        }
    }

    void EnableWideCamera()
    {
        m_modeDefs[(int)m_mode].m_wideCameraGO.SetActive(true);
        m_followCameraGO.SetActive(false);
    }
     
    void EnableFollowCamera()
    {
        m_modeDefs[(int)m_mode].m_wideCameraGO.SetActive(false);
        m_followCameraGO.SetActive(true);       
    }

    public GameObject GetVehicle()
    {
        return m_vehicle;
    }

    public Car GetCar()
    {
        return m_car;
    }

    public Engine GetEngine()
    {
        return m_engine;
    }

    public void Finish()
    {
        if( State.Accel == m_state )
        {
            m_results.accelTime = m_timer;
            m_timer = 0.0f;
            m_state = State.Braking;
            m_car.ApplyBrakes();
        }
    }

    public float GetAccelTime()
    {
        // Before acceleration starts, this falls through to results.accelTime, which ResetVTC set
        // to 0.
        if( State.Accel == m_state )
            return m_timer;

        return m_results.accelTime;
    }

    public float GetBrakingTimer()
    {
        if( State.Braking == m_state )
            return m_timer;

        return m_results.brakeTime;
    }

    public Vector3 GetVehiclePos()
    {
        // Uses the rigidbody's own transform, which can belong to a child of the spawned root
        // because it came from GetComponentInChildren.
        return m_vehicleRB.transform.position;
    }
}
