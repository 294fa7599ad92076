/*
 * Manages one deployable drag parachute for a vehicle as a state machine. Reset spawns a hidden
 * instance hinged to the vehicle's rigidbody, and ActivateParachute shows it and plays the bag
 * animation. FixedUpdate moves it to active once the animation ends and detaches it once forward
 * speed drops. The class is not a component, so its owner must call Reset, FixedUpdate and Destroy
 * itself.
 */
using UnityEngine;

public class VehicleParachute
{
	private enum ParachuteState
	{
		NoParachute,
		ParachuteAvailable,
		ParachuteOpening,
		ParachuteActive,
		ParachuteDetached
	};

	private ParachuteState m_parachuteState = ParachuteState.NoParachute;
	private GameObject m_parachuteInstance;
	private VehicleParachuteRopes m_parachuteRopes;
	private Transform m_parachuteInstanceT;
	private Rigidbody m_parachuteInstanceRB;
	private tk2dAnimatedSprite m_parachuteBagAnim;
	private Vector3 m_parachuteAnchorOffset = Vector3.zero;

    /// <summary>
    /// Threshold compared against the squared value computed in the active state of FixedUpdate.
    /// </summary>
    private float m_minParachuteSpeedSqr = 48.0f;
	
	public void Reset(bool available, GameObject parachutePrefab, GameObject parentGO, Rigidbody parentRB)
	{
		GameObject parachuteBag = Utils.FindChild(parentGO, "ParachuteBag" );
		// Without a parachute the bag visual is hidden and nothing is spawned.
		if (!available)
		{
			m_parachuteState = ParachuteState.NoParachute;
			if (parachuteBag)
			{
				parachuteBag.SetActive(false);
			}
			return;
		}
		
		if( null == parachutePrefab )
		{
			Debug.LogError("Missing parachute prefab!");
		}
		
		if( null == parentGO )
		{
			Debug.LogError("Missing parent GameObject!");
		}
				
		if ( null == parentRB)
		{
			Debug.LogError("Missing parent Rigidbody!");
		}
		
		if (parachuteBag)
		{
			m_parachuteBagAnim = parachuteBag.GetComponent<tk2dAnimatedSprite>();
			if ( null == m_parachuteBagAnim)
			{
				Debug.LogError("Missing tk2dAnimatedSprite on Parachute Bag!");
			}
		}
		
		m_parachuteState = ParachuteState.ParachuteAvailable;
		// The spawn position does not matter here, because the instance is reparented below and
		// positioned on activation.
		m_parachuteInstance = Object.Instantiate(parachutePrefab, Vector3.zero, Quaternion.identity) as GameObject;

		if( null == m_parachuteInstance)
		{
			Debug.LogError("Failed to spawn parachute!");
		}
		
		m_parachuteInstanceT = m_parachuteInstance.transform;
		m_parachuteInstanceRB = m_parachuteInstance.rigidbody;
		
		m_parachuteRopes = m_parachuteInstance.GetComponent<VehicleParachuteRopes>();
		if( null == m_parachuteRopes )
		{
			Debug.LogError("Failed to find vehicle parachute ropes!");
		}
		
		HingeJoint joint = m_parachuteInstance.GetComponent<HingeJoint>();
		if( null == joint )
		{
			Debug.LogError("Failed to find parachute hinge joint!");
		}
		
		joint.connectedBody = parentRB;
		// The joint anchor is kept so ActivateParachute can offset the instance.
		m_parachuteAnchorOffset = joint.anchor;
		
		m_parachuteInstance.SetActive(false);
		
		GameObject parachuteHingeLocator = Utils.FindChild(parentGO, "Parachute Hinge Locator" );
		
		if(null == parachuteHingeLocator)
		{
			Debug.LogError("Missing Parachute Hinge Locator");
		}
		
		m_parachuteInstanceT.parent = parachuteHingeLocator.transform;
	}
	
	public void Destroy()
	{
		Object.Destroy(m_parachuteInstance);
		m_parachuteInstance = null;
	}
	
	public void FixedUpdate()
	{
		switch(m_parachuteState)
		{
			case ParachuteState.ParachuteOpening:
			{
				// The state advances when the bag animation finishes, or at once when there is no
				// bag animation; the ropes appear only then.
				if (!m_parachuteBagAnim || !m_parachuteBagAnim.isPlaying())
				{
					m_parachuteState = ParachuteState.ParachuteActive;
					m_parachuteRopes.Show();
				}
				break;
			}
		
			case ParachuteState.ParachuteActive:
			{
				// have we slowed down enough yet?
				Vector3 velocity = m_parachuteInstanceRB.velocity;
				float forwardSpeedOH = Vector3.Dot(velocity, m_parachuteInstanceT.forward);
                // This is the velocity scaled by its own forward component, so its squared
                // magnitude is speed squared times forward speed squared; for example, moving
                // straight forward at 3 gives 81, which is above 48.
                Vector3 forwardVelocity = velocity * forwardSpeedOH;
                
				if (m_minParachuteSpeedSqr > forwardVelocity.sqrMagnitude)
				{
					// Detaching is one-way, since no state here leads back from it.
					m_parachuteState = ParachuteState.ParachuteDetached;
					m_parachuteInstance.SetActive(false);
					m_parachuteRopes.Hide();
				}
                
				break;
			}
		}
	}
	
	public bool IsParachuteAvailable()
	{
		return ParachuteState.ParachuteAvailable == m_parachuteState;
	}
	
	public bool HasParachuteBeenActive()
	{
		// True from activation onward, including after detachment.
		return (m_parachuteState == ParachuteState.ParachuteOpening ||
				m_parachuteState == ParachuteState.ParachuteActive ||
				ParachuteState.ParachuteDetached == m_parachuteState);
	}
	
	public void ActivateParachute()
	{
		// Only logged; the parachute opens anyway.
		if(m_parachuteState != ParachuteState.ParachuteAvailable)
		{
			Debug.LogError("Trying to activate paracute when it is not available!");
		}
		
		m_parachuteState = ParachuteState.ParachuteOpening;
		if (m_parachuteBagAnim)
		{
			m_parachuteBagAnim.Play();	
		}
		
		// The negated anchor places the hinge anchor on the locator that the instance is parented
		// to.
		m_parachuteInstanceT.localPosition = -m_parachuteAnchorOffset;
		m_parachuteInstance.SetActive(true);
		m_parachuteRopes.Hide();
        
        SoundSystem soundSystem = SoundSystem.m_singleton;
        // One-shot opening sound at the parachute's position; the event pointer is not kept.
        System.IntPtr parachuteOpenSoundPtr = soundSystem.StartEvent((int) SoundSystem.SoundGroup.AmbientLocation, "Parachute");
        soundSystem.SetEvent3DAttributes(parachuteOpenSoundPtr, m_parachuteInstanceT.position );
	}
}
