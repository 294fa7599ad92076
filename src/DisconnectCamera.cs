/*
 * Continues a handed-over camera motion, moving by a velocity that decays to zero, then hands
 * control to the base camera's per-frame update; AnimateBlackBarsIn later zooms in while shrinking
 * the viewport into a letterbox.
 */
using UnityEngine;

public class DisconnectCamera : PlayerCamera
{
	private enum State
	{
		Decelerating,
		Free,
		AnimatingBlackBars,
		Idle
	};
	private State m_state;
	private float m_startSize;
	private float m_endSize;
	
	public float m_decelerationTime = 0.5f;
	private Vector3 m_startVel = Vector3.zero;
	private Vector3 m_vel = Vector3.zero;
	private float m_animateBlackBarsTime = 1.0f;

	public void Activate(Vector3 pos, float size, Vector3 vel)
	{
		transform.position = pos;
		camera.orthographicSize = size;
		// m_startVel stays fixed as the blend start, while m_vel is overwritten with the decayed
		// velocity each frame.
		m_startVel = m_vel = vel;
		m_state = State.Decelerating;
		SetMovementEnabled(false);
		Activate();
	}
	public void AnimateBlackBarsIn()
	{
		m_state = State.AnimatingBlackBars;
		m_timer = 0.0f;
		m_startSize = camera.orthographicSize;
		// A size of 10 becomes 7 while the rect goes from y 0, height 1 to y 0.15, height 0.7,
		// leaving a 0.15 bar above and below.
		m_endSize = 0.7f * m_startSize;
	}
	public bool AreBlackBarsIn()
	{
		if(m_state != State.AnimatingBlackBars && m_state != State.Idle)
		{
			Debug.LogError("DisconnectCamera.AreBlackBarsIn() called during invalid state! " + m_state);
		}
		return State.Idle == m_state;
	}
	public override void UpdateState()
	{
		switch(m_state)
		{
		case State.Decelerating:
			transform.position += m_vel * Time.deltaTime;
			if(InterpolateVec3(m_decelerationTime, m_startVel, Vector3.zero, out m_vel))
			{
				m_state = State.Free;
				SetMovementEnabled(true);
			}
			CheckCameraLimits();
			break;
		case State.Free:
			base.UpdateState();
			break;
		case State.AnimatingBlackBars:
			if(InterpolateZoomRectYRectH(m_animateBlackBarsTime, m_startSize, m_endSize, 0.0f, 0.15f, 1.0f, 0.7f))
                m_state = State.Idle;
            break;
		}
	}
}
