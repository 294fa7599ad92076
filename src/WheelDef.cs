/*
 * Describes one vehicle wheel: a WheelCollider drives physics, while a spawned visual wheel and
 * optional spin and skid effects follow it. Spawn must run first, since it caches the collider,
 * scales its suspension and creates the visual objects. FixedUpdate records the collider position
 * and sets forward friction from the ground material; Update later uses that stored position to
 * place the visual wheel on the ground, toggle effects and spin the wheel. Destroy removes the
 * spawned objects.
 */
using System;
using UnityEngine;

[Serializable]
public class WheelDef
{
	/// <summary>
	/// Must carry a WheelCollider; the other fields are prefabs instantiated by Spawn.
	/// </summary>
	public GameObject	m_wheelColliderGO			= null;
	public GameObject	m_wheelPrefab				= null;
	public GameObject	m_spinPrefab				= null;
	public GameObject	m_skidPrefab				= null;

	public bool		m_frontWheel				= false;

	// client slam FX ---begin

	private	GameObject	m_wheel					= null;
	private	Transform	m_wheelT				= null;
	private	GameObject	m_spinParent				= null;
	private	tk2dAnimatedSprite	m_spinAnimatedSprite			= null;
	private	GameObject	m_skidParent				= null;
	private	ParticleSystem	m_skidParticleSystem			= null;
	private	bool		m_skidOn				= false;

	// client slam FX ---end

	private Vector3		m_oldWCPos				= Vector3.zero;

	private WheelCollider	m_wheelCollider				= null;	// heart of the matter
	private Transform	m_wheelColliderT			= null;
	private float		m_wheelColliderR			= 0.0f;	// wheelCollider.radius

	/// <summary>
	/// Total revolutions accumulated since Spawn, not per frame.
	/// </summary>
	private float		m_revs					= 0.0f;

	// SERVER ONLY
	private	float		m_spinFXThreshold			= 0.0f;
	private	float		m_skidFXThreshold			= 0.0f;
	private	float		m_tyreFrictionMultiplier		= 1.0f;


	public void Spawn(	float spinFXThreshold,
				float skidFXThreshold,
				float tyreFrictionMultiplier,
				float suspensionDistanceMultiplier,
				float springMultiplier,
				float dampingMultiplier )
	{
		m_spinFXThreshold	= spinFXThreshold;
		m_skidFXThreshold	= skidFXThreshold;
		m_tyreFrictionMultiplier= tyreFrictionMultiplier;

		m_wheelCollider		= m_wheelColliderGO.GetComponent<WheelCollider>();
		// LogError does not return, so execution continues past a failed lookup.
		if (null == m_wheelCollider)
			Debug.LogError("Failed to find WheelColliderl!");

		// positive if you want them bouncy
		m_wheelCollider.suspensionDistance *= suspensionDistanceMultiplier;

		// JointSpring is a struct, so the copy must be written back for the scaling to take
		// effect.
		JointSpring	suspensionSpring = m_wheelCollider.suspensionSpring;
		suspensionSpring.spring	*= springMultiplier;
		suspensionSpring.damper	*= dampingMultiplier;
		m_wheelCollider.suspensionSpring = suspensionSpring;

		m_wheelColliderT	= m_wheelCollider.transform;
		m_wheelColliderR	= m_wheelCollider.radius;

		if (null == m_wheelPrefab)
			Debug.LogError("Wheel prefab not defined!");

		m_wheel			= UnityEngine.Object.Instantiate(m_wheelPrefab, m_wheelColliderT.position, m_wheelColliderT.rotation) as GameObject;
		if (null == m_wheel)
			Debug.LogError("Failed to spawn wheel!");

		m_wheelT		= m_wheel.transform;

		// The sticky-tyre sprite is removed when friction is exactly unscaled.
		if (1f == tyreFrictionMultiplier)
		{
			GameObject	go	= Utils.FindChild(m_wheel, "StickySprite");
			if (go)
				UnityEngine.Object.Destroy(go);
		}

		// client slam FX -------------

		if (null != m_spinPrefab)
		{
			m_spinParent	= UnityEngine.Object.Instantiate(m_spinPrefab, m_wheelColliderT.position, m_wheelColliderT.rotation) as GameObject;
			if (null == m_spinParent)
				Debug.LogError("Failed to spawn spin!");

			m_spinAnimatedSprite	= m_spinParent.GetComponentInChildren<tk2dAnimatedSprite>();
			if (null == m_spinAnimatedSprite)
				Debug.LogError("Failed to find spin animated sprite component!");
			m_spinParent.SetActive(false);

			// The skid prefab is checked and spawned only when a spin prefab exists; both effects
			// hang on m_spinPrefab.
			if (null == m_skidPrefab)
				Debug.LogError("Skid prefab not defined!");

			m_skidParent		= UnityEngine.Object.Instantiate(m_skidPrefab, m_wheelColliderT.position, m_wheelColliderT.rotation) as GameObject;
			if (null == m_skidParent)
				Debug.LogError("Failed to spawn skid!");

			m_skidParticleSystem	= m_skidParent.GetComponentInChildren<ParticleSystem>();
			if (null == m_skidParticleSystem)
				Debug.LogError("Failed to find skid Particle System!");

			m_skidOn		= false;
		}
	}

	public bool GetContactNormal(out Vector3 normal)
	{
		WheelHit	wheelHit;

		if (m_wheelCollider.GetGroundHit(out wheelHit))
		{
			normal = wheelHit.normal;
			return true;
		}

		normal = Vector3.zero;
		return false;
	}


	public void FixedUpdate()
	{
		m_oldWCPos		= m_wheelColliderT.position;

		WheelHit	wheelHit;

		// A multiplier of zero or below leaves the collider's own friction untouched.
		if (0f < m_tyreFrictionMultiplier
		    && m_wheelCollider.GetGroundHit(out wheelHit))
		{
			WheelFrictionCurve	wheelFrictionCurve = m_wheelCollider.forwardFriction;
			// E.g. ground dynamic friction 0.6 with multiplier 1.25 gives stiffness 0.75.
			wheelFrictionCurve.stiffness = wheelHit.collider.material.dynamicFriction * m_tyreFrictionMultiplier;
			m_wheelCollider.forwardFriction = wheelFrictionCurve;
		}
	}


	public void Update()
	{
		bool		spinFXAble			= false;
		bool		skidFXAble			= false;

		Transform	wheelColliderT			= m_wheelColliderT;

		Vector3		newWCWPos			= wheelColliderT.position;
		Vector3		newWCWPosOnGround;

		WheelHit	wheelHit;
		if (m_wheelCollider.GetGroundHit(out wheelHit))
		{
			// Drops the visual wheel by the compression measured from the last fixed step, e.g. a
			// centre 0.8 from the hit point with radius 0.5 moves it down 0.3; airborne, it drops
			// by the full suspension distance.
			newWCWPosOnGround	= newWCWPos - wheelColliderT.up * ((m_oldWCPos - wheelHit.point).magnitude - m_wheelColliderR);

			// SERVER ONLY slam FX/SFX

			if (null != m_spinPrefab)
			{
				// Negative slip past the spin threshold shows spin only while no brake is applied;
				// positive slip past the skid threshold shows skid.
				if (wheelHit.forwardSlip		< -m_spinFXThreshold)
				{
					if (0f == m_wheelCollider.brakeTorque)
					{
						// client slam FX
						Transform	spinT	= m_spinParent.transform;
						spinT.forward	= wheelHit.forwardDir;
						spinT.right	= wheelHit.sidewaysDir;
						spinT.up	= wheelHit.normal;
						// Places the effect at the contact point, shifted back by half a radius.
						spinT.position	= newWCWPosOnGround	- wheelColliderT.up * m_wheelColliderR	- wheelColliderT.forward * 0.5f * m_wheelColliderR;
												// 0.5f = I lifted the wheel texture ( UCV_Slam_Wheel_Skid ) side to its irregular shape

						spinFXAble = true;
					}
				}
				else if (wheelHit.forwardSlip	>  m_skidFXThreshold)
				{
					// client slam FX
					Transform	skidT	= m_skidParent.transform;
					skidT.forward	= wheelHit.forwardDir;
					skidT.right	= wheelHit.sidewaysDir;
					skidT.up	= wheelHit.normal;
					skidT.position	= newWCWPosOnGround	- wheelColliderT.up * m_wheelColliderR	- wheelColliderT.forward * 0.5f * m_wheelColliderR;
					skidFXAble	= true;
				}
			}
		}
		else
			newWCWPosOnGround = newWCWPos - wheelColliderT.up * m_wheelCollider.suspensionDistance;

		// client slam FX

		m_wheelT.position	= newWCWPosOnGround;

		if (null != m_spinPrefab)
		{
			if (spinFXAble)
			{
				// Play is called only on the inactive-to-active change, so the animation is not
				// restarted every frame.
				if (!m_spinParent.activeSelf)
				{
					m_spinParent.SetActive(true);
					m_spinAnimatedSprite.Play("Spin");
				}
			}
			else
				m_spinParent.SetActive(false);

			if (skidFXAble)
			{
				if (!m_skidOn)
				{
					m_skidOn = true;
					m_skidParticleSystem.Play();
				}
			}
			else
			{
				if (m_skidOn)
				{
					m_skidOn = false;
					m_skidParticleSystem.Stop();
				}
			}
		}

		{
			// Resetting to the collider rotation before Rotate makes the spin angle absolute:
			// m_revs times 360 degrees.
			m_wheelT.rotation = wheelColliderT.rotation;

			if (0f < m_tyreFrictionMultiplier)
			{
				// E.g. 120 rpm for 0.5 s adds one revolution.
				m_revs += m_wheelCollider.rpm / 60.0f * Time.deltaTime;
				m_wheelT.Rotate(Vector3.left, -m_revs * 2 * Mathf.PI * Mathf.Rad2Deg);
			}
		}
	}


	public void Destroy()
	{
		// client slam FX

		UnityEngine.Object.Destroy(m_spinParent);
		UnityEngine.Object.Destroy(m_skidParent);

		UnityEngine.Object.Destroy(m_wheel);
	}


	public bool	IsSkidding()	{return m_skidOn;}
	/// <summary>
	/// m_spinParent exists only when a spin prefab was given to Spawn.
	/// </summary>
	public bool	IsSpinning()	{return m_spinParent.activeSelf;}


	// SERVER ONLY -----------

	public void SetBrakeTorque(float brakeTorque)	{m_wheelCollider.brakeTorque = brakeTorque;}

	public void SetAxleTorque(float axleTorque)	// Nm
	{
		float	defaultAxleTorque = 150f;
		// Divides by the wheel circumference, e.g. radius 0.5 and axleTorque 1 gives about 47.7.
		m_wheelCollider.motorTorque = defaultAxleTorque * axleTorque / (2 * m_wheelColliderR * Mathf.PI);
	}

	public float GetRPM()	{return m_wheelCollider.rpm;}

	public float GetRadius()	{return m_wheelColliderR;}

	public bool IsGround()	{return m_wheelCollider.isGrounded;}
}
