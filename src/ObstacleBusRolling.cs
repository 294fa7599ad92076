/*
 * Same wheel forwarding as the braked bus, but wheels are spawned with a different third argument
 * and no brake torque is ever set.
 */
using UnityEngine;

public class ObstacleBusRolling : Obstacle
{
	public Vector3 m_centreOfMass;
	public WheelDef[]  m_freeWheels;

	private Rigidbody  m_rigidBody;

	protected override void Awake()
	{
		base.Awake();

		m_rigidBody = rigidbody;
		m_rigidBody.centerOfMass = m_centreOfMass;

		for (int wheelIndex = 0; wheelIndex < m_freeWheels.Length; ++wheelIndex)
		{
			m_freeWheels[wheelIndex].Spawn( 0.0f, 0.0f, 1.0f, 1.0f, 1.0f, 1.0f );
		}
	}

	private void Update()
	{
		for (int wheelIndex = 0; wheelIndex < m_freeWheels.Length; ++wheelIndex)
		{
			m_freeWheels[wheelIndex].Update();
		}
	}

	private void FixedUpdate()
	{
		for (int wheelIndex = 0; wheelIndex < m_freeWheels.Length; ++wheelIndex)
		{
			m_freeWheels[wheelIndex].FixedUpdate();
		}
	}

	private void OnDestroy()
	{
		for (int wheelIndex = 0; wheelIndex < m_freeWheels.Length; ++wheelIndex)
		{
			m_freeWheels[wheelIndex].Destroy();
		}
	}

	public override void ResetObstacle( Score score )
	{
		base.ResetObstacle( score );

		// Reset restores the pose and stops all motion but leaves the wheels as they are.
		m_rigidBody.velocity = Vector3.zero;
		m_rigidBody.angularVelocity = Vector3.zero;
	}
}
