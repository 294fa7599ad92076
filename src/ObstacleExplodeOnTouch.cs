/*
 * Trigger obstacle: when a Player- or Wheel-tagged collider enters, it explodes at once or after
 * m_delay seconds. Explode checks whether the player is inside m_explodeRadius, pushes the other
 * rigidbodies within m_pushRadius, then either blows up the vehicle through the GameController or
 * plays a crowd cheer. It then plays a trigger sound at the push position and deactivates itself.
 * ResetObstacle reactivates it and clears the timer.
 */
using UnityEngine;

public class ObstacleExplodeOnTouch : Obstacle
{
	public Transform  m_pushPosition;
	public float m_pushForce = 20000.0f;
	public float m_pushRadius = 10.0f;
	public float m_delay;
	public float m_explodeForce = 200000.0f;
	public float m_explodeRadius = 5.0f;

	private GameObject  m_gameObject;
	private GameController m_gameController;
	private float m_delayTimer;

	protected override void Awake()
	{
		base.Awake();

		m_gameObject = gameObject;

		// These checks only log; Awake carries on with the bad values.
		if ( null == m_pushPosition )
		{
			Debug.LogError( "Missing Push Position in " + m_gameObject.name );
		}

		if ( 0.0f > m_pushForce )
		{
			Debug.LogError( "Push Force must be greater than or equal to zero in " + m_gameObject.name );
		}

		if ( m_explodeRadius > m_pushRadius )
		{
			Debug.LogError( "Explode Radius must be less than or equal to Push Radius in " + m_gameObject.name );
		}

		GameObject gameControllerGo = GameObject.Find( "Game Controller" );
		m_gameController = gameControllerGo.GetComponent<GameController>();	
	}

	private void OnTriggerEnter( Collider other )
	{
		// A zero timer means idle; while a countdown runs, further entries are ignored.
		if( 0.0f == m_delayTimer )
		{
			GameObject go = other.gameObject;

			if ( go.CompareTag("Player") || go.CompareTag("Wheel") )
			{
				if ( 0.0f < m_delay )
				{
					m_delayTimer = m_delay;
				}
				else
				{
					Explode();
				}
			}
		}
	}

	private void Update()
	{
		if( 0.0f < m_delayTimer )
		{
			// With m_delay 1.5 the timer reaches zero after about 90 frames at 60 fps, then
			// Explode runs once.
			m_delayTimer -= Time.deltaTime;
			if( 0.0f >= m_delayTimer )
			{
				Explode();
			}
		}
	}

	private void Explode()
	{
		bool playerIsWithinExplodeRadius = false;

		Vector3 position = m_pushPosition.position;
		Collider[] colliders = Physics.OverlapSphere( position, m_explodeRadius );
		foreach( Collider collider in colliders )
		{
			if ( collider.CompareTag( "Player" ) || collider.CompareTag( "Wheel" ) )
			{
				playerIsWithinExplodeRadius = true;
				break;
			}
		}

		colliders = Physics.OverlapSphere( position, m_pushRadius );
		foreach( Collider collider in colliders )
		{
			// When the player is inside the explode radius its colliders are skipped here, since
			// ExplodeVehicle handles them.
			if ( ( collider.CompareTag( "Player" ) || collider.CompareTag( "Wheel" ) ) && playerIsWithinExplodeRadius )
			{
				continue;
			}

			Rigidbody rb = collider.attachedRigidbody;
			if( rb )
			{
				rb.AddExplosionForce( m_pushForce, position, m_pushRadius, 0.0f, ForceMode.Acceleration );
			}
		}

		SoundSystem soundSystem = SoundSystem.m_singleton;
		if ( playerIsWithinExplodeRadius )
		{
			m_gameController.ExplodeVehicle( m_explodeForce, position, m_pushRadius );
		}
		else
		{
			soundSystem.StartEvent( 0, "Crowd_Cheer_Delay" );
		}

		System.IntPtr soundPtr = soundSystem.StartEvent( 4, "Gate_Triggers" );
		soundSystem.SetEvent3DAttributes( soundPtr, position );

		m_gameObject.SetActive( false );
	}

	public override void ResetObstacle( Score score )
	{
		m_gameObject.SetActive( true );
		m_delayTimer = 0.0f;
	}
}
