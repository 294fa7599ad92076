using UnityEngine;

// Ramp-placing camera: eases from the last intro shot (or back from a take) to frame the ramp
// zones, then waits while the player drags it around.
public class SwipeCamera : PlayerCamera
{
	private enum State
	{
		Interpolating,
		Waiting
	};
	private State m_state;
	
	// Full-screen black camera behind the letterboxed intro shots; off once this camera fills
	// the screen.
	public GameObject m_introBackingCamera;
	public float m_introToSwipeTime = 1.0f;
	public float m_backToSwipeTime = 1.0f;
	// Added to the centre of the ramp zones to give the camera position.
	public Vector3 m_rampZoneOffset = Vector3.zero;
	
	private Vector3 m_swipePos;
	private float m_swipeSize;
	private Vector3 m_startPos;
	private float m_startSize;
	private float m_startRectY;
	private float m_startRectH;
	private float m_duration;
	
	protected override void Awake()
	{
		base.Awake();
		m_swipeSize = m_camera.orthographicSize;
		if(null == m_introBackingCamera)
		{
			Debug.LogError("Missing Intro Backing Camera in "+name);
		}
	}
	
	public void SetRampZonePositions(Vector3[] rampZonePositions)
	{
		if(null == rampZonePositions || 0 == rampZonePositions.Length)
		{
			return;
		}
		Vector3 centre = Vector3.zero;
		foreach(Vector3 pos in rampZonePositions)
		{
			centre += pos;
		}
		centre = centre / rampZonePositions.Length + m_rampZoneOffset;
		// The camera keeps its placed x, as the other game cameras do. This can run before Awake.
		centre.x = transform.position.x;
		m_swipePos = centre;
	}
	
	public void IntroToSwipe(Vector3 startPos, float startSize, float startRectY, float startRectH)
	{
		Begin(startPos, startSize, startRectY, startRectH, m_introToSwipeTime);
	}
	
	public void BackToSwipe(Vector3 startPos, float startSize)
	{
		Begin(startPos, startSize, 0.0f, 1.0f, m_backToSwipeTime);
	}
	
	private void Begin(Vector3 startPos, float startSize, float startRectY, float startRectH, float duration)
	{
		m_startPos = startPos;
		m_startSize = startSize;
		m_startRectY = startRectY;
		m_startRectH = startRectH;
		m_duration = duration;
		m_state = State.Interpolating;
		
		m_transform.position = startPos;
		m_camera.orthographicSize = startSize;
		Rect r = m_camera.rect;
		r.y = startRectY;
		r.height = startRectH;
		m_camera.rect = r;
		SetMovementEnabled(true);
		Activate();
	}
	
	public override void UpdateState()
	{
		switch(m_state)
		{
		case State.Interpolating:
			if(InterpolatePosZoomRectYRectH(m_duration, m_startPos, m_swipePos, m_startSize, m_swipeSize,
				m_startRectY, 0.0f, m_startRectH, 1.0f))
			{
				m_introBackingCamera.SetActive(false);
				m_state = State.Waiting;
			}
			break;
		case State.Waiting:
			base.UpdateState();
			break;
		}
	}
	
	public bool IsWaiting()
	{
		return State.Waiting == m_state;
	}
}
