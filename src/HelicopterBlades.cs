/*
 * Handles hits on a helicopter's rotor blades. The blades are a child collider whose parent
 * carries the Helicopter. Awake builds one hidden debris instance from a prefab and caches its
 * rigidbodies and pieces. On the first collision, the blades push the other object or explode the
 * player's vehicle through the GameController, show the debris, damage the parent helicopter and
 * deactivate themselves. ResetObstacle hides the debris and turns the blades back on, so the same
 * debris instance is reused each time.
 */
using UnityEngine;

public class HelicopterBlades : Obstacle
{
	public float m_explosionForce;
	public float m_explosionRadius;		
	public GameObject m_debrisPrefab;
	
	GameObject m_gameObject;
	
	// Component cache	
	Collider m_collider;
	GameController m_gameController;
	Helicopter m_helicopter;
		
	GameObject m_debrisInstance;
	Transform m_debrisT;
	Rigidbody[] m_debrisRigidbodies;
	HelicopterRotarDebris[] m_debris;		
		
	protected override void Awake()
	{
		base.Awake();	
		
		m_gameObject = gameObject;
		m_collider = collider;		
		
		// A negative force or radius is only logged; Awake still goes on.
		if( 0 > m_explosionForce ) 
		{
			Debug.LogError( "Explosion Force needs to be greater than or equal to 0 on " + m_gameObject.name );
		}
		if( 0 > m_explosionRadius ) 
		{
			Debug.LogError( "Explosion Radius needs to be greater than or equal to 0 on " + m_gameObject.name );
		}
		
		GameObject gameController = GameObject.Find( "Game Controller" );
		m_gameController = gameController.GetComponent< GameController >();
		
		// The direct parent must hold the Helicopter component that Damage is called on.
		GameObject helicopter = transform.parent.gameObject;
		m_helicopter = helicopter.GetComponent< Helicopter >();
		
		// The debris is instantiated once here and then only repositioned and toggled, so a hit
		// never creates new objects.
		m_debrisInstance = Object.Instantiate( m_debrisPrefab, Vector3.zero, Quaternion.identity ) as GameObject;
		if( null== m_debrisInstance )
		{
			Debug.LogError( "Failed to spawn debris!" );
		}		
		
		m_debrisT = m_debrisInstance.transform;
		m_debrisRigidbodies = m_debrisInstance.GetComponentsInChildren< Rigidbody >();
		m_debris = m_debrisInstance.GetComponentsInChildren< HelicopterRotarDebris >();		
		
		m_debrisInstance.SetActive( false );
	}
		
	public override void ResetObstacle( Score score )
	{
		base.ResetObstacle( score );
	
		m_debrisInstance.SetActive( false );
		m_gameObject.SetActive( true );		
	}
	
	/// <summary>
	/// Returns true as soon as any contact point has the blade collider on either side.
	/// </summary>
	bool AnyContacts( ContactPoint[] contacts )
	{
		foreach( ContactPoint contact in contacts )
		{
			if( contact.thisCollider == m_collider || contact.otherCollider == m_collider )
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// A contact that persists is handled the same as a new one. Once a hit is handled the blades
	/// are inactive, so the check in OnCollisionEnter stops it from being handled again.
	/// </summary>
	public void OnCollisionStay( Collision collision )
	{
		OnCollisionEnter( collision );
	}
	
	public void OnCollisionEnter( Collision collision )
	{		
		if( !m_gameObject.activeSelf ) 
		{
			return;
		}
		
		Vector3 hitPos;
		// Without contact points the blade position becomes the explosion centre, and the
		// blade-collider check is skipped.
		if( 0 < collision.contacts.Length )
		{
			// When the reported contacts don't involve the blade collider, the hit skips the
			// explosion push but still breaks the helicopter with its explosion sound.
			if( !AnyContacts( collision.contacts ) )
			{
				// Not the blades that hit us!  Destroy helicopter as though it was a body hit.
				SpawnDebris();
				m_helicopter.Damage( true );
				m_gameObject.SetActive( false );
				return;
			}
			hitPos = collision.contacts[ 0 ].point;
		}
		else
		{
			hitPos = transform.position;
		}
		
		bool bPlayerHit = false;
		
		GameObject go = collision.gameObject;
		// The player's vehicle is exploded through the game controller only when the controller
		// allows it. Otherwise the player is handled like any other object and pushed if it has a
		// rigidbody.
		if( go.CompareTag( "Player" ) && m_gameController.CanExplodeVehicle() )
		{
			bPlayerHit = true;
			m_gameController.ExplodeVehicle( m_explosionForce, hitPos, m_explosionRadius );
		}		
		else
		{
			Rigidbody body = go.rigidbody;
			if( body )
			{
				body.AddExplosionForce( m_explosionForce, hitPos, m_explosionRadius );
			}
		}
		
		SpawnDebris();
		// The helicopter plays its own explosion sound only when the vehicle was not exploded by
		// this hit.
		m_helicopter.Damage( bPlayerHit ? false : true );
		m_gameObject.SetActive( false );
	}

	public void SpawnDebris()
	{
		// The debris is placed at the blades' current position and rotation before it is shown.
		m_debrisT.position = m_transform.position;
		m_debrisT.rotation = m_transform.rotation;
		
		m_debrisInstance.SetActive( true );
		
		// Each piece is put back to its stored local pose and zero velocity, so motion from an
		// earlier spawn doesn't carry over.
		for( int i = 0; i < m_debris. Length; ++i )
		{
			m_debris[ i ].ResetDebris();
		}
		
		for( int i = 0; i < m_debrisRigidbodies.Length; ++i )
		{			
			// Every debris rigidbody gets an explosion force centred on the blades, which pushes
			// the pieces apart.
			m_debrisRigidbodies[ i ].AddExplosionForce( m_explosionForce, m_transform.position, m_explosionRadius );
		}
	}
}
