using UnityEngine;

/// <summary>
/// The ejected (ragdoll) stunt man, created once and shown by Spawn, or handed over from the
/// parachute by SpawnCollisionNormal. Wind pushes him while he is in the air; a velocity change of
/// more than m_killSpeed in one physics step kills him.
/// </summary>
public class StuntManEjectSpawner : MonoBehaviour
{
	public GameObject m_stuntManEjectPrefab;
	public float m_ejectSpeed = 10.0f;			// added along the vehicle's up
	public float m_killSpeed = 25.0f;
	public float m_landingNormalY = 0.7f;		// flatter than this and a parachute landing is on his feet
	public float m_groundCheckDistance = 1.0f;	// ground closer than this below him and he is not in the air
	public float m_windArea = 0.5f;

	private GameObject m_stuntManGO;
	private Transform m_stuntManT;
	private Rigidbody m_rigidbody;
	private Collider[] m_colliders;
	private float m_windSpeed = 0.0f;
	private Vector3 m_lastVel = Vector3.zero;
	private bool m_killed = false;
	private bool m_landed = false;

	void Awake()
	{
		m_stuntManGO = Instantiate(m_stuntManEjectPrefab) as GameObject;
		if (null == m_stuntManGO)
		{
			Debug.LogError("Failed to create eject stunt man gameobject!");
		}
		m_stuntManT = m_stuntManGO.transform;
		m_stuntManT.parent = transform;
		m_rigidbody = m_stuntManGO.GetComponentInChildren<Rigidbody>();
		if (null == m_rigidbody)
		{
			Debug.LogError("Failed to find stunt man RB!");
		}
		m_colliders = m_stuntManGO.GetComponentsInChildren<Collider>();
		m_stuntManGO.SetActive(false);
	}

	void OnDestroy()
	{
		Destroy(m_stuntManGO);
		m_stuntManGO = null;
	}

	void FixedUpdate()
	{
		if (!IsSpawned())
		{
			return;
		}
		Vector3 vel = m_rigidbody.velocity;
		if (m_killSpeed < (vel - m_lastVel).magnitude)
		{
			m_killed = true;
		}
		m_lastVel = vel;
		if (IsStuntManInAir())
		{
			// Same drag as StuntManParachuting: quadratic in the speed relative to the wind, along z.
			float windVel = m_windSpeed - vel.z;
			m_rigidbody.AddForce(0.0f, 0.0f, Mathf.Sign(windVel) * windVel * windVel * m_windArea * 0.12f);
		}
	}

	public void Spawn(Vector3 pos, Vector3 vehicleVel, Vector3 vehicleUp)
	{
		Show(pos, vehicleVel + vehicleUp * m_ejectSpeed);
		m_landed = false;
	}

	// Takes over from the parachute when it touched something; the stunt man himself touching
	// ground flat enough is a landing on his feet.
	public void SpawnCollisionNormal(Vector3 pos, Vector3 vel, Vector3 collisionNormal, Vector3 collisionPos, bool stuntMan)
	{
		Show(pos, vel);
		m_landed = stuntMan && m_landingNormalY <= collisionNormal.y;
	}

	private void Show(Vector3 pos, Vector3 vel)
	{
		m_stuntManGO.SetActive(true);
		m_stuntManT.position = pos;
		m_stuntManT.rotation = Quaternion.identity;
		m_rigidbody.velocity = vel;
		m_lastVel = vel;
		m_killed = false;
	}

	public void ResetSpawner(float windSpeed)
	{
		m_windSpeed = windSpeed;
		m_killed = false;
		m_landed = false;
		Disable();
	}

	public void Disable()
	{
		m_stuntManGO.SetActive(false);
	}

	public bool IsSpawned()
	{
		return m_stuntManGO.activeSelf;
	}

	public Rigidbody GetRigidbody()
	{
		return m_rigidbody;
	}

	public Collider[] GetColliders()
	{
		return m_colliders;
	}

	// In the air while no ground tagged Ground is within m_groundCheckDistance below him.
	public bool IsStuntManInAir()
	{
		if (!IsSpawned())
		{
			return false;
		}
		foreach (RaycastHit hit in Physics.RaycastAll(m_rigidbody.position, Vector3.down, m_groundCheckDistance))
		{
			if (hit.collider.CompareTag("Ground"))
			{
				return false;
			}
		}
		return true;
	}

	public bool HasFinishedLanding()
	{
		return m_landed;
	}

	public bool WasKilledByImpact()
	{
		return m_killed;
	}
}
