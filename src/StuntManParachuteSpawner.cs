/*
 * Owns one parachuting stunt man, built from a prefab in Awake and kept inactive until Spawn
 * places it at a world position and velocity. While it is spawned, Update forwards the steering
 * state to the ParachuteRider, shows the ropes once every StuntManParachuting animation has
 * stopped, and moves the flap sound with the body. FixedUpdate turns the same state into torque on
 * the parachute and force on the stunt man. The Apply and Release methods only set that state.
 * Disable and ResetSpawner hide the ropes, stop the flap sound and deactivate the object, which is
 * what IsSpawned reads.
 */
using System;
using UnityEngine;

public class StuntManParachuteSpawner : MonoBehaviour
{
    // public parameters
    public GameObject m_stuntManParachutePrefab;           // stunt man
    public float m_steeringParachuteTorque = 4000f;
    public float m_steeringStuntManForce = 1000f;

    // private members
    private GameObject m_stuntManGO;
    private Transform m_stuntManT;
    private Rigidbody m_stuntManRB;
    private Transform m_stuntManRBT;
    private StuntManParachuting[] m_stuntManParachuting;
    private ParachuteRider m_parachuteRider;
    private bool m_hasEverBeenSpawned = false;
    private Rigidbody m_parachuteRB;
    private bool m_ropesActive = false;
    /// <summary>
    /// Set by the Apply and Release methods, and read in each Update and FixedUpdate.
    /// </summary>
    private enum State { Accelerate, Brake, None, };
    private State m_state = State.None;
    private IntPtr m_flapSoundPtr = new IntPtr(0);
    private int m_flapSoundGroup = 4;
    private string m_flagSoundEvent = "Parachute_Flap";

    void Awake()
    {
        m_stuntManGO = Instantiate(m_stuntManParachutePrefab) as GameObject;
        if (null == m_stuntManGO)
        {
            Debug.LogError("Failed to create parachute stunt man gameobject!");
        }
        // Parented to the spawner and placed at the world origin; Spawn moves it later.
        m_stuntManT = m_stuntManGO.transform;
        m_stuntManT.parent = transform;
        m_stuntManT.position = Vector3.zero;
        m_stuntManT.rotation = Quaternion.identity;
        m_stuntManParachuting = m_stuntManGO.GetComponentsInChildren<StuntManParachuting>();
        if (0 == m_stuntManParachuting.Length)
        {
            Debug.LogError("Failed to find a stunt man parachuting component!");
        }
        m_parachuteRider = m_stuntManGO.GetComponentInChildren<ParachuteRider>();
        if (null == m_parachuteRider)
        {
            Debug.LogError("Failed to find parachute rider!");
        }
        m_stuntManRB = m_stuntManGO.GetComponentInChildren<Rigidbody>();
        if (null == m_stuntManRB)
        {
            Debug.LogError("Failed to find stunt man RB!");
        }
        m_stuntManRBT = m_stuntManRB.transform;
        GameObject parachute = Utils.FindChild(m_stuntManGO, "Parachute");
        if (null == parachute)
        {
            Debug.LogError("Couldn't find the Parachute!");
        }
        m_parachuteRB = parachute.rigidbody;
        if (null == m_parachuteRB)
        {
            Debug.LogError("Couldn't find the Parachute RB!");
        }
        // Starts hidden, so IsSpawned is false until Spawn activates it.
        m_stuntManGO.SetActive(false);
    }

    void OnDestroy()
    {
        SoundSystem.m_singleton.StopEvent(m_flapSoundPtr);
        Destroy(m_stuntManGO);
        m_stuntManGO = null;
        m_stuntManRB = null;
        m_stuntManRBT = null;
        m_stuntManParachuting = null;
        m_parachuteRB = null;
    }

    void Update()
    {
        // The spawner stays active while the stunt man object is off, so both per-frame methods
        // check IsSpawned first.
        if (!IsSpawned())
        {
            return;
        }

        // Maps the state to 1 for accelerate, -1 for brake and 0 for none.
        int controlState = 0;
        switch(m_state)
        {
            case State.Accelerate: controlState = 1; break;
            case State.Brake: controlState = -1; break;
        }
        m_parachuteRider.UpdateState(controlState);
        // Ropes stay hidden until every parachuting animation has stopped. m_ropesActive makes
        // ShowRopes run once per spawn, and Spawn clears it again.
        if (!m_ropesActive)
        {
            bool animationsFinished = true;
            for(int child = 0; child < m_stuntManParachuting.Length; ++child)
            {
                if (m_stuntManParachuting[child].IsAnimPlaying())
                {
                    animationsFinished = false;
                    break;
                }
            }
            if (animationsFinished)
            {
                m_parachuteRider.ShowRopes();
                m_ropesActive = true;
            }
        }

        SoundSystem system = SoundSystem.m_singleton;
        system.SetEvent3DAttributes(m_flapSoundPtr, m_stuntManRBT.position);
    }

    void FixedUpdate()
    {
        if (!IsSpawned())
        {
            return;
        }

        // Accelerate adds positive torque about the x axis to the parachute and positive z force
        // to the stunt man, and brake applies the same amounts with the sign negated. Example:
        // with the defaults of 4000 and 1000, brake gives torque (-4000, 0, 0) and force (0, 0,
        // -1000) on each physics step.
        if (State.Accelerate == m_state)
        {
            m_parachuteRB.AddTorque(m_steeringParachuteTorque, 0f, 0f);
            m_stuntManRB.AddForce(0f, 0f, m_steeringStuntManForce);
        }
        else if(State.Brake == m_state)
        {
            m_parachuteRB.AddTorque(-m_steeringParachuteTorque, 0f, 0f);
            m_stuntManRB.AddForce(0f, 0f, -m_steeringStuntManForce);
        }
    }

    // parameters are world space
    public void Spawn(Vector3 pos, Vector3 vel)
    {
        m_stuntManGO.SetActive(true);
        m_parachuteRider.ResetState();
        m_parachuteRider.HideRopes();
        m_ropesActive = false;
        for (int child = 0; child < m_stuntManParachuting.Length; ++child)
        {
            m_stuntManParachuting[child].PlayAnim();
        }
        m_stuntManT.position = pos;
        // Both rigidbodies take the same world velocity, so the parachute and the stunt man start
        // moving together. m_hasEverBeenSpawned stays true until ResetSpawner clears it.
        m_stuntManRB.velocity = vel;
        m_parachuteRB.velocity = vel;
        m_hasEverBeenSpawned = true;

        // clear any input state when this spawns, especially if a wind gust spawns a new stunt man while we're holding accelerate or brake
        m_state = State.None;

        // start sounds
        SoundSystem system = SoundSystem.m_singleton;
        // Only the flap event's handle is stored, so it can follow the body in Update and be
        // stopped later; this event's handle is used just to set its position.
        IntPtr result = system.StartEvent(4, "Parachute");
        system.SetEvent3DAttributes(result, pos);

        m_flapSoundPtr = system.StartEvent(m_flapSoundGroup, m_flagSoundEvent);
        system.SetEvent3DAttributes(m_flapSoundPtr, pos);
    }

    public Rigidbody GetRigidbody()
    {
        return m_stuntManRB;
    }

    public void Disable()
    {
        m_parachuteRider.HideRopes();
        SoundSystem.m_singleton.StopEvent(m_flapSoundPtr);
        m_stuntManGO.SetActive(false);
    }

    public void ResetSpawner(float windSpeed)
    {
        // Unlike Disable, this also clears the ever-spawned flag and passes the wind speed to
        // every parachuting part, which restores that part's starting local pose.
        m_hasEverBeenSpawned = false;
        for (int child = 0; child < m_stuntManParachuting.Length; ++child)
        {
            m_stuntManParachuting[child].ResetParachuting(windSpeed);
        }
        m_parachuteRider.HideRopes();
        SoundSystem.m_singleton.StopEvent(m_flapSoundPtr);
        m_stuntManGO.SetActive(false);
    }

    public bool IsSpawned()
    {
        return m_stuntManGO.activeSelf;
    }

    public bool HasEverBeenSpawned()
    {
        return m_hasEverBeenSpawned;
    }

    public bool HasTouchedSomething(out Vector3 collisionNormal, out Vector3 collisionPos, out bool stuntMan)
    {
        // Not being spawned is only logged; the children are still checked.
        if (!IsSpawned())
        {
            Debug.LogError("Trying to get rigid body when not spawned!");
        }
        // Returns the first part that reports a collision, with that part's normal, point and
        // stunt-man flag. When no part has collided, the outputs are zeroed and false is returned.
        for (int child = 0; child < m_stuntManParachuting.Length; ++child)
        {
            if (m_stuntManParachuting[child].HasCollidedWithSomething(out collisionNormal, out collisionPos, out stuntMan))
            {
                return true;
            }
        }
        collisionNormal = Vector3.zero;
        collisionPos = Vector3.zero;
        stuntMan = false;
        return false;
    }

    public void ApplyParachuteAccelerator()
    {
        m_state = State.Accelerate;
    }

    public void ApplyParachuteBrake()
    {
        m_state = State.Brake;
    }

    public void ReleaseParachuteControls()
    {
        m_state = State.None;
    }

    public bool IsAccelerating()
    {
        return State.Accelerate == m_state;
    }

    public bool IsBraking()
    {
        return State.Brake == m_state;
    }
}
