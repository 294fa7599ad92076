/*
 * Reports player hits to the Score object found by name at Start, and deactivates itself on such a
 * hit if breakable.
 */
using UnityEngine;

public class ObstaclePiece : MonoBehaviour
{
	public bool m_breakable = false; 

	private GameObject m_gameObject;
	private Score m_score;


	private void Awake()
	{
		m_gameObject = gameObject;
	}


	private void Start()
	{
		GameObject scoreGo = GameObject.Find( "Score" );
		if( scoreGo )
		{
			m_score = scoreGo.GetComponent<Score>();
		}
	}


	void OnCollisionEnter( Collision collision )
	{
		// If no Score object was found, collisions are ignored entirely.
		if( null == m_score )
		{
			return;
		}

		GameObject go = collision.gameObject;
		if( go.CompareTag( "Player" ) ) // if it collides with the player
		{
			m_score.Collision( collision.relativeVelocity.magnitude );

			if( m_breakable )
			{
				m_gameObject.SetActive( false );
			}
		}
	}
}
