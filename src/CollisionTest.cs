/*
 * Logs a message each time this object's physics collision begins.
 */
using UnityEngine;

public class CollisionTest : MonoBehaviour
{
	void OnCollisionEnter( Collision collision )
	{
		Debug.Log( "CollisionTest.OnCollisionEnter" );
	}	
}
