/*
 * Coordinates four spawners that sit on the same GameObject: eject, parachute, win and fail. An
 * ejected stunt man can switch to the parachute, which takes the ejected body's position and
 * velocity. Update hands a parachuting stunt man back to the eject spawner, with its collision
 * data, as soon as it touches something. Win and fail spawn where the ejected stunt man is, or at
 * the vehicle spawn point when there is none. Reset must run before any spawn that uses the spawn
 * point, since it supplies the vehicle rigidbody, the spawn transform and the bailout position.
 */
using UnityEngine;

public class StuntManSpawner : MonoBehaviour
{
    // private members
    Rigidbody m_vehicleRB = null;
    Transform m_stuntManSpawnT = null;
    StuntManWinSpawner m_stuntManWinSpawner = null;
    StuntManFailSpawner m_stuntManFailSpawner = null;
    StuntManEjectSpawner m_stuntManEjectSpawner = null;
    StuntManParachuteSpawner m_stuntManParachuteSpawner = null;
    Vector3 m_bailoutPos = Vector3.zero;

    void Awake()
    {
        // All four spawners are looked up on this GameObject only, not on its children.
        m_stuntManFailSpawner = GetComponent<StuntManFailSpawner>();
        if (null == m_stuntManFailSpawner)
        {
            Debug.LogError("Missing stunt man fail spawner!");
        }
        m_stuntManWinSpawner = GetComponent<StuntManWinSpawner>();
        if (null == m_stuntManWinSpawner)
        {
            Debug.LogError("Missing stunt man win spawner!");
        }
        m_stuntManEjectSpawner = GetComponent<StuntManEjectSpawner>();
        if (null == m_stuntManEjectSpawner)
        {
            Debug.LogError("Missing stunt man eject spawner!");
        }
        m_stuntManParachuteSpawner = GetComponent<StuntManParachuteSpawner>();
        if (null == m_stuntManParachuteSpawner)
        {
            Debug.LogError("Missing stunt man parachute spawner!");
        }
    }

    void OnDestroy()
    {
        m_vehicleRB = null;
        m_stuntManSpawnT = null;
    }

    void Update()
    {
        if (m_stuntManParachuteSpawner.IsSpawned())
        {
            Vector3 collisionNormal = Vector3.zero;
            Vector3 collisionPos = Vector3.zero;
            bool stuntMan = false;
            // The handoff reads the parachuting body's position and velocity, then Disable hides
            // the parachuting stunt man. IsSpawned is then false on the next frame, so the handoff
            // happens once per contact.
            if (m_stuntManParachuteSpawner.HasTouchedSomething(out collisionNormal, out collisionPos, out stuntMan))
            {
                // pull some state v to put into eject container
                Rigidbody rb = m_stuntManParachuteSpawner.GetRigidbody();
                m_stuntManEjectSpawner.SpawnCollisionNormal(rb.transform.position, rb.velocity, collisionNormal, collisionPos, stuntMan);
                m_stuntManParachuteSpawner.Disable();
            }
        }
    }

    public bool SpawnStuntManWin()
    {
        // Spawns at the ejected stunt man's body if there is one, otherwise at GetSpawnPos. The
        // bool is whatever the win spawner returns, which for StuntManWinSpawner is false when no
        // ground is found.
        Vector3 pos;
        if (m_stuntManEjectSpawner.IsSpawned())
        {
            Rigidbody rb = m_stuntManEjectSpawner.GetRigidbody();
            pos = rb.position;
        }
        else
        {
            pos = GetSpawnPos();
        }
        return m_stuntManWinSpawner.Spawn(pos);
    }

    public bool SpawnStuntManFail()
    {
        // Same position choice as SpawnStuntManWin, passed to the fail spawner.
        Vector3 pos;
        if (m_stuntManEjectSpawner.IsSpawned())
        {
            Rigidbody rb = m_stuntManEjectSpawner.GetRigidbody();
            pos = rb.position;
        }
        else
        {
            pos = GetSpawnPos();
        }
        return m_stuntManFailSpawner.Spawn(pos);
    }

    public void SpawnStuntManEject(Vector3 vehicleVel, Vector3 vehicleUp, bool bailOut)
    {
        // A bailout starts from the stored bailout position as given, without the x offset that
        // GetSpawnPos adds.
        m_stuntManEjectSpawner.Spawn(bailOut ? m_bailoutPos : GetSpawnPos(), vehicleVel, vehicleUp);
    }

    public void SpawnStuntManParachute()
    {
        // Not being ejected is only logged; the eject spawner's rigidbody is still read.
        if (!m_stuntManEjectSpawner.IsSpawned())
        {
            Debug.LogError("Trying to parachute when not ejected");
        }
        Rigidbody rb = m_stuntManEjectSpawner.GetRigidbody();
        m_stuntManParachuteSpawner.Spawn(rb.transform.position, rb.velocity);
    }

    /// <summary>
    /// winSpeed is passed on as the wind speed for the eject and parachute spawners.
    /// </summary>
    public void Reset(GameObject vehicle, Rigidbody vehicleRB, Vector3 bailoutPos, float winSpeed)
    {
        if (null == vehicle)
        {
            Debug.LogError("Vehicle is null!");
        }
        if (null == vehicleRB)
        {
            Debug.LogError("Vehicle RB is null!");
        }
        m_vehicleRB = vehicleRB;
        m_bailoutPos = bailoutPos;
        m_stuntManWinSpawner.ResetSpawner();
        m_stuntManFailSpawner.ResetSpawner();
        m_stuntManEjectSpawner.ResetSpawner(winSpeed);
        m_stuntManParachuteSpawner.ResetSpawner(winSpeed);
        // Without a child named "Stunt Man Spawn" the transform is cleared, so GetSpawnPos falls
        // back to the vehicle rigidbody's position.
        GameObject spawnT = Utils.FindChild(vehicle, "Stunt Man Spawn");
        if (spawnT)
        {
            m_stuntManSpawnT = spawnT.transform;
        }
        else
        {
            m_stuntManSpawnT = null;
        }
    }

    public bool IsFailSpawned()
    {
        return m_stuntManFailSpawner.IsSpawned();
    }

    public bool IsWinSpawned()
    {
        return m_stuntManWinSpawner.IsSpawned();
    }

    public bool IsEjectSpawned()
    {
        return m_stuntManEjectSpawner.IsSpawned();
    }

    public bool IsParachuteSpawned()
    {
        return m_stuntManParachuteSpawner.IsSpawned();
    }

    public bool HasParachuteEverBeenSpawned()
    {
        return m_stuntManParachuteSpawner.HasEverBeenSpawned();
    }

    public void StuntManFailTurnAround()
    {
        m_stuntManFailSpawner.StuntManFailTurnAround();
    }

    public void DisableEjectedStuntMan()
    {
        if (!m_stuntManEjectSpawner.IsSpawned())
        {
            Debug.LogError("Trying to disable ejected stunt man when is isn't spawned!");
        }
        m_stuntManEjectSpawner.Disable();
    }

    public Rigidbody GetEjectedStuntManRB()
    {
        if (!m_stuntManEjectSpawner.IsSpawned())
        {
            Debug.LogError("Trying to get rigid body when not ejected");
        }
        return m_stuntManEjectSpawner.GetRigidbody();
    }

    public Rigidbody GetParachutingStuntManRB()
    {
        return m_stuntManParachuteSpawner.GetRigidbody();
    }

    public Collider[] GetEjectedStuntManColliders()
    {
        if (!m_stuntManEjectSpawner.IsSpawned())
        {
            Debug.LogError("Trying to get colliders when not ejected");
        }
        return m_stuntManEjectSpawner.GetColliders();
    }

    public bool IsEjectedStuntManInAir()
    {
        return m_stuntManEjectSpawner.IsStuntManInAir();
    }

    public bool HasFinishedLanding()
    {
        if (!m_stuntManEjectSpawner.IsSpawned())
        {
            Debug.LogError("Called HasFinishedLanding() when not ejected");
        }
        return m_stuntManEjectSpawner.HasFinishedLanding();
    }

    Vector3 GetSpawnPos()
    {
        Vector3 pos;
        // Example: a spawn point at (10, 1, 0) gives (12.5, 1, 0). The same 2.5 x offset applies
        // to the vehicle-position fallback.
        if(m_stuntManSpawnT)
        {
            pos = m_stuntManSpawnT.position;
        }
        else
        {
            pos = m_vehicleRB.transform.position;
        }
        pos.x += 2.5f;
        return pos;
    }

    /// <summary>
    /// The parachute control methods only forward to the parachute spawner, which applies the state
    /// in its own update loops.
    /// </summary>
    public void ApplyParachuteAccelerator()
    {
        m_stuntManParachuteSpawner.ApplyParachuteAccelerator();
    }

    public void ApplyParachuteBrake()
    {
        m_stuntManParachuteSpawner.ApplyParachuteBrake();
    }

    public void ReleaseParachuteControls()
    {
        m_stuntManParachuteSpawner.ReleaseParachuteControls();
    }

    public bool IsParachuteAccelerating()
    {
        return m_stuntManParachuteSpawner.IsAccelerating();
    }

    public bool IsParachuteBraking()
    {
        return m_stuntManParachuteSpawner.IsBraking();
    }

    public bool WasKilledByImpact()
    {
        return m_stuntManEjectSpawner.WasKilledByImpact();
    }
}
