/*
 * Follows the game controller's camera target at an offset, first blending in from a handed-over
 * position and size, then tracking it exactly, while ZoomTo blends size and offset over a given
 * time. The camera's x stays at its scene x, stored in the offset, because the target's x is
 * zeroed. Velocity is measured each frame from the change in position.
 */
using UnityEngine;

public class FallingCamera : GameCamera
{
	private enum State
	{
		Interpolating,
		Running,
		InterpolatingZoom
	};
	private State m_state;
	
	public float m_runningToFallingTime = 1.0f;
	private Vector3 m_startPos = Vector3.zero;
	private Vector3 m_endPos = Vector3.zero;
	private Vector3 m_diffPos = Vector3.zero;
	
	private Vector3 m_startOffset = Vector3.zero;
	private Vector3 m_endOffset = Vector3.zero;
	private float m_initSize;
	private float m_startSize;
	private float m_endSize;
	
	private Vector3 m_oldPos = Vector3.zero;
	private Vector3 m_vel = Vector3.zero;
	
	private GameController m_gameController;
	private float m_duration;
	
	public Vector3 m_stuntManOffset = new Vector3(0, 2.5f, 5);
	private Vector3 m_currentStuntManOffset = Vector3.zero;

	protected override void Awake()
	{
		base.Awake();
		
		m_initSize = camera.orthographicSize;
		// Storing the scene x here, with GetTargetOffsetPosition zeroing the target's x, pins the
		// camera's x to where it was placed.
		m_stuntManOffset.x = this.transform.position.x;
		m_currentStuntManOffset = m_stuntManOffset;
		
		GameObject gameControllerObject = GameObject.Find("Game Controller");
		m_gameController = gameControllerObject.GetComponent<GameController>();
	}
	public void StartInterpolating(Vector3 startPos, float startSize)
	{
		m_currentStuntManOffset = m_stuntManOffset;

		m_state = State.Interpolating;
		m_startPos = startPos;
		m_startSize = startSize;
		m_startOffset = m_stuntManOffset;

		transform.position = startPos;
		camera.orthographicSize = startSize;
		m_endPos = GetTargetOffsetPosition();
		// The blend-in ends at the size the camera had in the scene.
		m_endSize = m_initSize;
		m_endOffset = m_stuntManOffset;
		
		m_diffPos = m_endPos - m_startPos;
		m_duration = m_runningToFallingTime;
		Activate();
	}
	public void ZoomTo(float size, float duration,
		bool useStuntManOffset, Vector3 stuntManOffset)
	{
		// Mid blend-in, a zoom restarts the blend from the current position and size and keeps the
		// Interpolating state, so position still converges on the moving target.
		if(State.Interpolating == m_state)
		{
			m_startPos = transform.position;
			m_startSize = camera.orthographicSize;
			m_startOffset = m_currentStuntManOffset;
			m_endPos = GetTargetOffsetPosition();
			m_endSize = size;
			if(useStuntManOffset)
			{
				m_endOffset = stuntManOffset;
			}
			else
			{
				m_endOffset = m_currentStuntManOffset;
			}
			// x is forced back to the stored scene x so a passed offset cannot move the camera
			// sideways.
			m_endOffset.x = m_stuntManOffset.x;
			
			m_diffPos = m_endPos - m_startPos;
			m_duration = duration;
			m_timer = 0;
		}
		else
		{
			m_state = State.InterpolatingZoom;
			m_startSize = m_camera.orthographicSize;
			m_startOffset = m_currentStuntManOffset;
			m_endSize = size;
			if(useStuntManOffset)
			{
				m_endOffset = stuntManOffset;
			}
			else
			{
				m_endOffset = m_currentStuntManOffset;
			}
			m_endOffset.x = m_stuntManOffset.x;
			m_duration = duration;
			m_timer = 0;
		}
	}
	//private triggers
	private void UpdateInterpolating()
	{
		m_timer += Time.deltaTime;
		// Clamping makes the last step land exactly on m_duration, so t reaches 1 and the equality
		// test below fires.
		if(m_timer > m_duration)
		{
			m_timer = m_duration;
		}
		float t = m_timer/m_duration;
		
		Utils.InterpolateVec3(
			t, m_startOffset, m_endOffset,
			out m_currentStuntManOffset);
		// Compute a new d
		m_endPos = GetTargetOffsetPosition();
		// Adjust the start position by the delta d
		m_startPos = m_endPos - m_diffPos;

		// With m_diffPos fixed, the blend travels with the target: if the end is (0,10,0) and the
		// diff is (0,4,0), the start is (0,6,0), and when the target rises by 2 both move up by 2.
		Vector3 targetPos;
		Utils.InterpolateVec3(t, m_startPos, m_endPos, out targetPos);
		float targetSize = Utils.InterpolateFloat(t, m_startSize, m_endSize);
		
		if(m_timer == m_duration)
		{
			m_timer = 0;
			m_state = State.Running;
		}

		m_transform.position = targetPos;
		m_camera.orthographicSize = targetSize;
	}
	//public triggers
	public void UpdateState()
	{
		m_oldPos = m_transform.position;
		
		switch(m_state)
		{
		case State.Interpolating:
			UpdateInterpolating();
			break;
		case State.Running:
			transform.position = GetTargetOffsetPosition();
			break;
		case State.InterpolatingZoom:
			float targetSize = 0;
			if(InterpolateVec3Float(m_duration, m_startOffset, m_endOffset,
					m_startSize, m_endSize, out m_currentStuntManOffset, out targetSize))
			{
				m_state = State.Running;
			}
			m_transform.position = GetTargetOffsetPosition();
			m_camera.orthographicSize = targetSize;
			break;
		}
		
		float dt = Time.deltaTime;
		// A zero frame time, as when paused, keeps the last velocity instead of dividing by zero.
		if(0.0f < dt)
		{
			m_vel = (m_transform.position - m_oldPos)/dt;
		}
	}
	public Vector3 GetVel()
	{
		return m_vel;
	}
	public bool IsRunning()
	{
		return State.Running == m_state;
	}
	//private queries
	
    private Vector3 GetTargetOffsetPosition()
	{
        Vector3 pos = m_gameController.GetCameraTargetPos();
		pos.x = 0.0f;
        return m_currentStuntManOffset + pos;
	}
};
