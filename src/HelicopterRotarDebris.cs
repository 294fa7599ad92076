/*
 * Stores a debris piece's local position and rotation at Awake. ResetDebris restores that pose and
 * zeroes the piece's linear and angular velocity, so a reused debris set starts from the same
 * layout every time.
 */
using UnityEngine;

public class HelicopterRotarDebris : MonoBehaviour
{
	Transform m_transform;
	Rigidbody m_rigidbody;
	Vector3 m_startPos = Vector3.zero;
	Quaternion m_startRot = Quaternion.identity;
				
	void Awake()
	{
		m_transform = transform;
		
		m_rigidbody = rigidbody;
		
		m_startPos = m_transform.localPosition;
		m_startRot = m_transform.localRotation;
	}
	
	public void ResetDebris()
	{
		m_transform.localPosition = m_startPos;
		m_transform.localRotation = m_startRot;
		m_rigidbody.velocity = Vector3.zero;
		m_rigidbody.angularVelocity = Vector3.zero;
	}
	
}
