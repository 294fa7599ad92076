using System;
using UnityEngine;

[System.Serializable]
public class JointSpringSource
{
	public float m_spring;
	public float m_damper;
	public float m_targetPosition;
}

[System.Serializable]
public class Wheel
{
	public GameObject m_wheelColliderGO;//Object with wheel collider script
	public GameObject m_spinPrefab;
	public GameObject m_skidPrefab;
	public bool m_frontWheel;

	private GameObject m_spinInstance;
	private tk2dAnimatedSprite m_spinAnimatedSprite;

	private GameObject m_skidInstance;
	private tk2dAnimatedSprite m_skidAnimatedSprite;
	private int m_skidID;
	private int m_skidEndID;

	private WheelColliderSource m_wheelCollider;
	private float m_wheelColliderR;

	private float m_spinFXThreshold;
	private float m_skidFXThreshold;

	private float m_tyreFrictionMultiplier;


	/// <summary>
	/// Must run before FixedUpdate or Update, which use the cached collider, its radius and the FX
	/// instances. Skid FX are only created when a spin prefab is set.
	/// </summary>
	public void Spawn(float spinFXThreshold, float skidFXThreshold, float tyreFrictionMultiplier) 
	{
		m_spinFXThreshold = spinFXThreshold;
		m_skidFXThreshold = skidFXThreshold;
		m_tyreFrictionMultiplier = tyreFrictionMultiplier;

		// The StickySprite child is removed only when the multiplier is exactly 1; any other value
		// keeps it.
		if (tyreFrictionMultiplier == 1.0f) {
			var stickySprite = Utils.FindChild (m_wheelColliderGO, "StickySprite");
			if (stickySprite) {
				GameObject.Destroy (stickySprite);
			}
		}

		m_wheelCollider = m_wheelColliderGO.GetComponent<WheelColliderSource> ();
		if (null == m_wheelCollider) {
			Debug.LogError ("Failed to find WheelColliderSource!");
		}
		m_wheelColliderR = m_wheelCollider.m_wheelRadius;

		//Spawn anim spin
		if (null != m_spinPrefab) {
			m_spinInstance = UnityEngine.Object.Instantiate (m_spinPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			if (null == m_spinInstance) {
				Debug.LogError ("Failed to spawn spin!");
			}
			m_spinAnimatedSprite = m_spinInstance.GetComponentInChildren<tk2dAnimatedSprite> ();
			if (null == m_spinAnimatedSprite) {
				Debug.LogError ("Failed to find spin animated sprite component!");
			}
			m_spinInstance.SetActive (false);

			//Spawn anim skid
			if (null == m_skidPrefab) {
				Debug.LogError ("Skid prefab not defined!");
			}
			m_skidInstance = UnityEngine.Object.Instantiate (m_skidPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			if (null == m_skidInstance) {
				Debug.LogError ("Failed to spawn skid!");
			}
			m_skidAnimatedSprite = m_skidInstance.GetComponentInChildren<tk2dAnimatedSprite> ();
			if (null == m_skidAnimatedSprite) {
				Debug.LogError ("Failed to find skid animated sprite component!");
			}
			m_skidID = m_skidAnimatedSprite.GetClipIdByName ("Skid");
			m_skidEndID = m_skidAnimatedSprite.GetClipIdByName ("SkidEnd");
			m_skidInstance.SetActive (false);
		}
	}
	
	public bool GetContactNormal(out Vector3 normal) {
		WheelHitSource wheelHit;
		if (m_wheelCollider.GetGroundHit (out wheelHit)) {
			normal = wheelHit.normal;
			return true;
		}
		normal = Vector3.zero;
		return false;
	}

	/// <summary>
	/// The collider step runs first, so its forces use the stiffness set on the previous step. The
	/// new value takes effect next step.
	/// </summary>
	public void FixedUpdate() {
		m_wheelCollider.MyFixedUpdate();

		//Set Friction with tyres
		WheelHitSource wheelHit;
		// At zero or below, stiffness stays as configured. Otherwise it follows the ground
		// material each step, e.g. dynamicFriction 0.6 * 1.5 = 0.9.
		if (m_tyreFrictionMultiplier > 0.0f) {
			if (m_wheelCollider.GetGroundHit (out wheelHit)) {
				WheelFrictionCurveSource fcs = m_wheelCollider.m_forwardFriction;
				fcs.m_stiffness = wheelHit.collider.material.dynamicFriction * m_tyreFrictionMultiplier; //stiffness multiplier
				m_wheelCollider.m_forwardFriction = fcs;
			}
		}
	}

	public void Update() {

		// Without a spin prefab no FX instances exist, so this also covers skid.
		if (null == m_spinPrefab) {
			return;
		}

		bool doSpin = false;
		bool doSkid = false;

		WheelHitSource wheelHit;
		if (m_wheelCollider.GetGroundHit (out wheelHit)) {
			//lots of slip
			if (wheelHit.forwardSlip < -m_spinFXThreshold) {
				Transform tr = m_spinInstance.transform;
				tr.forward = wheelHit.forwardDir; //z
				tr.right = wheelHit.sidewaysDir; //x
				tr.up = wheelHit.normal; //y
				tr.position = wheelHit.point - tr.forward * 0.5f * m_wheelColliderR; //modify pos so that centred on contact point
				doSpin = true;
			}
			//lots of skid
			else if (wheelHit.forwardSlip > m_skidFXThreshold) {
				Transform tr = m_skidInstance.transform;
				tr.forward = wheelHit.forwardDir;
				tr.right = wheelHit.sidewaysDir;
				tr.up = wheelHit.normal;
				tr.position = wheelHit.point - tr.forward * 0.5f * m_wheelColliderR;
				doSkid = true;
			}
		}
		//handle activation for that FX
		if (doSpin) {
			// Play only on activation so the spin clip is not restarted every frame.
			if (!m_spinInstance.activeSelf) {
				//Turn on spin
				m_spinInstance.SetActive(true);
				m_spinAnimatedSprite.Play ("Spin");
			}
		} else {
			//Hide if inactive
			m_spinInstance.SetActive(false);
		}

		if (doSkid) {
			// Restart Skid if it has finished or SkidEnd is running, so skidding again mid-SkidEnd
			// resumes the loop.
			if (m_skidInstance.activeSelf) {
				if (!m_skidAnimatedSprite.isPlaying () || m_skidEndID == m_skidAnimatedSprite.clipId) {
					//If skid finishes half way, engine continues to play SkidEnd, so setting active is the same as playing Skid and we needs this, not a big deal but keeps anim continous
					m_skidAnimatedSprite.Play ("Skid");
				}
			} else {
				m_skidInstance.SetActive (true);
				m_skidAnimatedSprite.Play ("Skid");
				m_skidAnimatedSprite.SetFrame(0); //force from frame 0
			}
		} else {
			if (m_skidInstance.activeSelf) {
				//when skidding and reduce, we can bail halfway between skid so must play skid end if on Skid anim
				if (m_skidAnimatedSprite.isPlaying ()) {
					if (m_skidID == m_skidAnimatedSprite.clipId) { /* on the skid clip */
						// A frame index above 2 counts as halfway in.
						if (m_skidAnimatedSprite.GetLastFrame () > 2) {
							//if halfway in then play skid end
							m_skidAnimatedSprite.Play ("SkidEnd");
						} else {
							//if at beginning, just stop
							m_skidInstance.SetActive (false);
						}
					}
				} else {
					//no longer playing, so we are on skid end, so turn off skid if active
					m_skidInstance.SetActive (false);
				}
			}
		}
	}

	/// <summary>
	/// The FX instances are created without a parent, so they must be destroyed here with the
	/// wheel.
	/// </summary>
	public void Destroy() {
		GameObject.Destroy (m_spinInstance);
		GameObject.Destroy (m_skidInstance);
	}

	//Skidding
	public bool IsSkidding() {
		// Reports whether the skid FX is shown, including while SkidEnd plays out, not the current
		// slip.
		return m_skidInstance.activeSelf;
	}

	//Wheels
	public void SetBrakeTorque(float brakeTorque) {
		m_wheelCollider.BrakeTorque = brakeTorque;
	}
	public void SetAxleTorque(float axleTorque) {
		m_wheelCollider.MotorTorque = axleTorque;
	}
	public float GetRPM() {
		return m_wheelCollider.RPM;
	}
	public float GetRadius() {
		return m_wheelColliderR;
	}
	public bool IsGround() {
		return m_wheelCollider.IsGrounded;
	}
}
