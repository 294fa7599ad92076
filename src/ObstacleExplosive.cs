/*
 * Obstacle that, when hit hard enough, becomes heavy, plays its audio and swells over
 * m_explodeTime before its rigidbody is removed and it is hidden.
 */
using UnityEngine;

public class ObstacleExplosive : MonoBehaviour
{
	public float m_collisionExplodeSpeed = 5.0f;

	public float m_size = 10.0f;
	public float m_explodeTime = 0.25f;

	private bool m_bExploding;
	private float m_timer;

	private Vector3 m_initialSize;

	private void Start()
	{
		m_bExploding = false;
		m_timer = 0.0f;

		m_initialSize = transform.localScale;
	}

	private void Update()
	{
		if (m_bExploding && rigidbody)
		{
			m_timer += Time.deltaTime;

			if (m_timer >= m_explodeTime)
			{
				Destroy(rigidbody);
				collider.enabled = false;
				renderer.enabled = false;
			}
			else
			{
				// Scales linearly from 1x to m_size times the start scale: with m_size 10 at half
				// the time, 1 + 0.5 * 9 = 5.5x.
				transform.localScale = m_initialSize + (m_timer / m_explodeTime * (m_initialSize * (m_size - 1.0f)));
			}
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (false == m_bExploding)
		{
			if (m_collisionExplodeSpeed <= collision.relativeVelocity.magnitude)
			{
				m_bExploding = true;

				rigidbody.drag = 0.0f;
				rigidbody.mass = 5000.0f;

				audio.Play();
			}
		}
	}
}
