/*
 * Base for resettable obstacles: Awake records the local pose, and ResetObstacle stores the given
 * Score and puts that pose back, so subclasses must call base.Awake first.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour
{
	protected Transform m_transform;
	protected Score m_score;

	private Vector3 m_startPos = Vector3.zero;
	private Quaternion m_startRot = Quaternion.identity;

	protected virtual void Awake()
	{
		m_transform = transform;
		m_startPos = m_transform.localPosition;
		m_startRot = m_transform.localRotation;
	}

	public virtual void ResetObstacle( Score score )
	{
		m_score = score;

		m_transform.localPosition = m_startPos;
		m_transform.localRotation = m_startRot;
	}
}
