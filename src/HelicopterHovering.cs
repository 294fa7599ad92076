/*
 * Drives an animated helicopter obstacle that hovers kinematically until a collision breaks it,
 * then hands it over to physics. LateUpdate pins the animated position and tracks a velocity
 * estimate each frame. OnCollisionEnter forwards hits to the child blades, explodes the player
 * vehicle or pushes another rigidbody, and calls Damage, which makes the body dynamic with that
 * velocity. ResetObstacle restores the kinematic, animated state. The collision sound stays off
 * until the helicopter is broken.
 */
using UnityEngine;

[RequireComponent(typeof(PlaySoundOnCollision))]
public class HelicopterHovering : Helicopter
{
	public float m_explosionForce = 50000.0f;
	public float m_explosionRadius = 10.0f;
	public Vector3 m_centreOfMass;

	private Collider m_collider;
	private Rigidbody m_rigidbody;
	private HelicopterBlades[] m_blades;
	private GameController m_gameController;
	private PlaySoundOnCollision m_playSoundOnCollision;

	private Vector3 m_position = Vector3.zero;
	private Vector3 m_lastPosition = Vector3.zero;
	/// <summary>
	/// Velocity estimated in LateUpdate, which Damage gives to the body so it keeps the motion it
	/// had while animated.
	/// </summary>
	private Vector3 m_vel = Vector3.zero;

	protected override void Awake()
	{
		base.Awake();

		m_collider = m_spriteGo.collider;
		m_rigidbody = rigidbody;
		m_position = m_transform.position;
		m_lastPosition = m_position;

		m_rigidbody.centerOfMass = m_centreOfMass;

		m_blades = GetComponentsInChildren<HelicopterBlades>();

		m_playSoundOnCollision = GetComponent<PlaySoundOnCollision>();
		if (null == m_playSoundOnCollision )
		{
			Debug.LogError("Missing PlaySoundOnCollision!");
		}

		GameObject gameControllerGo = GameObject.Find( "Game Controller" );
		m_gameController = gameControllerGo.GetComponent<GameController>();	
	}

	private void Start()
	{
		m_playSoundOnCollision.SetOn( false );
	}

	private void LateUpdate()
	{
		if ( m_broken )
		{
			m_playSoundOnCollision.SetOn( true );
		}
		else
		{
			// x stays at the value captured in Awake, while y and z are the current transform
			// values offset by the Awake values.
			Vector3 position = m_position;

			position.y += m_transform.position.y;
			position.z += m_transform.position.z;

			m_transform.position = position;
			// Divides by the fixed step, not the frame time: moving 0.1 units with a 0.02 s step
			// gives 5 units/s.
			m_vel = (position - m_lastPosition) / Time.fixedDeltaTime;

			m_lastPosition = position;

			SoundSystem.m_singleton.SetEvent3DAttributes( m_soundPtr, position );
		}
	} 

	private void OnDrawGizmos() {
		Gizmos.DrawWireSphere(rigidbody.transform.TransformPoint(rigidbody.centerOfMass), 0.2f);
	}

	bool AnyContacts( ContactPoint[] contacts )
	{
		foreach( ContactPoint contact in contacts )
		{
			// True if any contact has the collider cached in Awake on either side; an empty array
			// gives false.
			if( contact.thisCollider == m_collider || contact.otherCollider == m_collider )
			{
				return true;
			}
		}

		return false;
	}

	private void OnCollisionEnter(Collision collision)
	{
		bool wasAlreadyBroken = m_broken;

		for( int index = 0; index < m_blades.Length; ++index )
		{
			m_blades[ index ].OnCollisionEnter( collision );
		}

		if ( false == wasAlreadyBroken )
		{
			bool didExplode = false;

			if ( 0 < collision.contacts.Length )
			{
				Vector3 position = collision.contacts[ 0 ].point;
				if( AnyContacts( collision.contacts ) )
				{
					GameObject go = collision.gameObject;

					// if it collides with the player
					if ( go.CompareTag( "Player" ) && m_gameController.CanExplodeVehicle() )
					{
						didExplode = true;
						m_gameController.ExplodeVehicle( m_explosionForce, position, m_explosionRadius );
					}
					else
					{
						Rigidbody goRigidBody = go.rigidbody;
						if ( goRigidBody )
						{
							goRigidBody.AddExplosionForce( m_explosionForce, position, m_explosionRadius );
						}
					}
				}
			}

			// Runs once per break even when no contact involved the cached collider; didExplode
			// only says whether the vehicle explosion fired.
			Damage( didExplode );
		}

		m_rigidbody.centerOfMass = m_centreOfMass;
	}

	public override void Damage( bool playExplodeSound )
	{
		base.Damage( playExplodeSound );

		m_rigidbody.isKinematic = false;
		animation.enabled = false;
		m_rigidbody.velocity = m_vel;
	}

	public override void ResetObstacle( Score score )
	{
		base.ResetObstacle( score );

		m_playSoundOnCollision.SetOn( false );

		m_rigidbody.isKinematic = true;
		animation.enabled = true;

		m_rigidbody.centerOfMass = m_centreOfMass;
	}
}
