/*
 * Obstacle whose reset also zeroes the rigidbody's velocities, so it starts at rest at the
 * restored pose.
 */
using UnityEngine;

public class ObstacleRigidbody : Obstacle
{
	protected Rigidbody  m_rigidbody;

	protected override void Awake()
	{
		base.Awake();

		m_rigidbody = rigidbody;
	}

	public override void ResetObstacle( Score score )
	{
		base.ResetObstacle( score );

		m_rigidbody.velocity = Vector3.zero;
		m_rigidbody.angularVelocity = Vector3.zero;
	}
}
