using UnityEngine;

// Camera the player drags around the level with one finger (or the mouse), kept inside the
// limits set on it.
public class PlayerCamera : GameCamera
{
	// Limits for the camera position along y and z (the level plane); x stays where it is.
	public Vector3 m_minPos = new Vector3(0.0f, -1000.0f, -1000.0f);
	public Vector3 m_maxPos = new Vector3(0.0f, 1000.0f, 1000.0f);
	
	private bool m_movementEnabled = true;
	private bool m_paused;
	private bool m_dragging;
	private Vector3 m_lastInputPos;
	
	public virtual void UpdateState()
	{
		if(m_paused || !m_movementEnabled || !Utils.GetMouseButton())
		{
			m_dragging = false;
			return;
		}
		Vector3 inputPos = (Utils.IsMultiTouchEnabled() && 0 < Input.touchCount) ? (Vector3)Input.GetTouch(0).position : Input.mousePosition;
		// The press frame only records the anchor; after that the camera moves by the world
		// distance the input moved, so the ground stays under the finger.
		if(m_dragging)
		{
			Vector3 move = m_camera.ScreenToWorldPoint(m_lastInputPos) - m_camera.ScreenToWorldPoint(inputPos);
			move.x = 0.0f;
			m_transform.position += move;
			CheckCameraLimits();
		}
		m_lastInputPos = inputPos;
		m_dragging = true;
	}
	
	protected void CheckCameraLimits()
	{
		Vector3 pos = m_transform.position;
		pos.y = Mathf.Clamp(pos.y, m_minPos.y, m_maxPos.y);
		pos.z = Mathf.Clamp(pos.z, m_minPos.z, m_maxPos.z);
		m_transform.position = pos;
	}
	
	public void SetPaused(bool paused)
	{
		m_paused = paused;
		m_dragging = false;
	}
	
	public void SetMovementEnabled(bool enabled)
	{
		m_movementEnabled = enabled;
		m_dragging = false;
	}
	
	public bool GetMovementEnabled()
	{
		return m_movementEnabled;
	}
}
