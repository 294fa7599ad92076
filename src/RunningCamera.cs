using UnityEngine;

// Follows the running vehicle as the falling camera follows the stunt man (the target comes from
// GameController.GetCameraTargetPos, m_stuntManOffset is the offset from the vehicle), and also
// opens a letterboxed viewport out to the full screen over the same time.
public class RunningCamera : FallingCamera
{
	private float m_rectTimer;
	private float m_startRectY;
	private float m_startRectH;
	
	public void StartInterpolating(Vector3 startPos, float startSize, float startRectY, float startRectH)
	{
		m_startRectY = startRectY;
		m_startRectH = startRectH;
		m_rectTimer = 0.0f;
		StartInterpolating(startPos, startSize);
		UpdateRect();
	}
	
	public new void UpdateState()
	{
		base.UpdateState();
		m_rectTimer = Mathf.Min(m_rectTimer + Time.deltaTime, m_runningToFallingTime);
		UpdateRect();
	}
	
	private void UpdateRect()
	{
		float t = m_rectTimer / m_runningToFallingTime;
		Rect r = m_camera.rect;
		r.y = Utils.InterpolateFloat(t, m_startRectY, 0.0f);
		r.height = Utils.InterpolateFloat(t, m_startRectH, 1.0f);
		m_camera.rect = r;
	}
}
