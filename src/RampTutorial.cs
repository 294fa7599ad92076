/*
 * Demonstrates drawing a jump across the ramp zone: this object, the finger, glides from the
 * zone's lower-left corner as seen on screen to just below its upper-right corner. Meanwhile a
 * spawned jump is stretched from a fixed start point to the point under the finger, with a control
 * point at each end. UpdateState drives the sequence by timing Waiting, Start, Running and End
 * until Done, and returns false once done. Update, also called by Unity while enabled, places the
 * finger, so Init must run before the state leaves Waiting.
 */
using UnityEngine;

public class RampTutorial : MonoBehaviour
{
	public GameObject m_rampZoneGO;
	public GameObject m_jumpPrefab;
	public GameObject m_controlPoint1GO;
	public GameObject m_controlPoint2GO;
	public Vector2 m_fingerOffset;

	private State m_state;
	private float m_timer;
	private GameObject m_jump;
	private Transform m_jumpT;
	private Vector3 m_fingerPos;
	private Vector3 m_startPos;
	private Ramp m_ramp;
	private Camera m_GUICamera;
	private float m_startX;
	private float m_rampHalfWidth;
	private ControlPoint m_controlPoint1;
	private ControlPoint m_controlPoint2;

	private float m_startTime = 0.5f;
	private float m_moveTime = 1.0f;
	private float m_endTime = 0.5f;
	private float m_minRampLength = 0.5f;

	public bool m_notInEditor = true;
	
	enum State
	{
		Waiting,
		Start,
		Running,
		End,
		Done
	}

	void Awake()
	{
		useGUILayout = false;
		// The platform factor is applied first, then the height factor: an offset of (40, -20) on
		// Platform.iPhone with a 1280-pixel-high screen becomes (20, -10), then times 1280 / 640 =
		// 2, back to (40, -20).
		if(Platform.iPhone == Platforms.platform)
			m_fingerOffset *= 0.5f;
		if(Platform.iPadRetina == Platforms.platform)
			m_fingerOffset *= 2.0f;
		m_fingerOffset *= Screen.height / 640.0f;

		// Created without a parent, so OnDestroy must destroy it itself; it stays hidden until
		// Running begins.
		m_jump = Instantiate(m_jumpPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		if(null == m_jump)
			Debug.LogError("Failed to spawn jump!");
		m_jumpT = m_jump.transform;
		m_rampHalfWidth = m_jumpT.localScale.x * 0.5f;
		m_jump.SetActive(false);

		m_startX = transform.position.x;

		if(null == m_controlPoint1GO)
			Debug.LogError("Missing Control Point 1!");
		m_controlPoint1 = m_controlPoint1GO.GetComponent<ControlPoint>();
		if(null == m_controlPoint1)
			Debug.LogError("Missing Control Point 1 component!");
		m_controlPoint1GO.SetActive(false);

		if(null == m_controlPoint2GO)
			Debug.LogError("Missing Control Point 2!");
		m_controlPoint2 = m_controlPoint2GO.GetComponent<ControlPoint>();
		if(null == m_controlPoint2)
			Debug.LogError("Missing Control Point 2 component!");
		m_controlPoint2GO.SetActive(false);
	}

	public void Init()
	{
		GameObject GUICameraGO = GameObject.Find("GUI Camera");
		if(null == GUICameraGO)
			Debug.LogError("Missing GUICamera!");
		m_GUICamera = GUICameraGO.camera;
		if(null == m_GUICamera)
			Debug.LogError("Missing GUICamera component!");
	}

	void OnEnable()
	{
		if(null == m_rampZoneGO)
			Debug.LogError("Missing Ramp Zone!");
		m_ramp = m_rampZoneGO.GetComponent<Ramp>();
		if(null == m_ramp)
			Debug.LogError("Missing Ramp component!");
	}

	void OnDestroy()
	{
		Destroy(m_jump);
		m_jump = null;
	}

	public void Update()
	{
		switch(m_state)
		{
			case State.Start:
			{
				Vector2 fingerPos = GetLeft() + m_fingerOffset;
				Vector3 worldPos = m_GUICamera.ScreenToWorldPoint(fingerPos);
				// Only y and z come from the GUI camera point; x stays at the value taken in
				// Awake.
				worldPos.x = m_startX;
				transform.position = worldPos;
				break;
			}
			case State.Running:
			{
				Vector2 screenStartPos = GetLeft();
				Vector2 screenEndPos = GetRight();
				Vector2 screenCurrentPos;
				// The traced point moves from GetLeft to GetRight by the fraction m_timer /
				// m_moveTime.
				Utils.InterpolateVec2(m_timer / m_moveTime, screenStartPos, screenEndPos, out screenCurrentPos);
				// The traced point without the finger offset, projected with the gameplay camera,
				// is the jump's far end; its x is set to the start's x so both ends share one x.
				m_fingerPos = CameraController.m_sSingleton.GetCamera().ScreenToWorldPoint(screenCurrentPos);
				m_fingerPos = new Vector3(m_startPos.x, m_fingerPos.y, m_fingerPos.z);

				screenCurrentPos += m_fingerOffset;
				Vector3 worldPos = m_GUICamera.ScreenToWorldPoint(screenCurrentPos);
				worldPos.x = m_startX;
				transform.position = worldPos;
				break;
			}
			case State.End:
			{
				Vector2 fingerPos = GetRight() + m_fingerOffset;
				Vector3 worldPos = m_GUICamera.ScreenToWorldPoint(fingerPos);
				worldPos.x = m_startX;
				transform.position = worldPos;
				break;
			}
		}
	}

	public bool IsFinished()
	{
		return (State.Done == m_state);
	}
	
	public bool UpdateState()
	{
		switch(m_state)
		{
			case State.Waiting:
				// The start point is the zone's minimum corner, shifted in x by half the jump's x
				// scale; it stays fixed for the rest of the sequence.
				m_startPos = m_ramp.GetRampZonePos() - m_ramp.GetRampZoneHalfSize();
				m_startPos.x += m_rampHalfWidth;
				m_state = State.Start;
				break;
			case State.Start:
				m_timer += Time.deltaTime;
				if(m_startTime <= m_timer)
				{
					m_state = State.Running;
					m_timer = 0.0f;
					m_jump.SetActive(true);
					m_controlPoint1GO.SetActive(true);
					m_controlPoint2GO.SetActive(true);
					// Update runs here in the new Running state so m_fingerPos is current before
					// UpdateJump; otherwise the first jump would aim at the previous finger
					// position.
					Update();
					UpdateJump();
				}
				break;
			case State.Running:
				m_timer += Time.deltaTime;
				if(m_moveTime <= m_timer)
				{
					m_state = State.End;
					m_timer = 0.0f;
				}
				UpdateJump();
				break;
			case State.End:
				m_timer += Time.deltaTime;
				if(m_endTime <= m_timer)
					Disable();
				break;
		}

		return (State.Done != m_state);
	}

	/// <summary>
	/// Hides the jump and control points, marks Done and disables the component so Unity stops
	/// calling Update.
	/// </summary>
	public void Disable()
	{
		m_jump.SetActive(false);
		m_controlPoint1GO.SetActive(false);
		m_controlPoint2GO.SetActive(false);
		m_state = State.Done;
		enabled = false;
	}

	void UpdateJump()
	{
		// The jump is centred between start and finger, with its z scale set to their distance:
		// start (0,0,0) and finger (0,0.3,0.4) give centre (0,0.15,0.2) and length 0.5, enough to
		// turn toward the finger.
		m_jumpT.position = (m_startPos + m_fingerPos) * 0.5f;
		float length = (m_fingerPos - m_startPos).magnitude;
		// A distance below the minimum keeps the old orientation and uses the minimum length, so
		// 0.3 becomes 0.5.
		if(m_minRampLength <= length)
			m_jumpT.LookAt(m_fingerPos);
		else
			length = m_minRampLength;
		Vector3 scale = m_jumpT.localScale;
		scale.z = length;
		m_jumpT.localScale = scale;

		UpdateControlPointPositions();
	}

	void UpdateControlPointPositions()
	{
		// The control points sit at both ends along forward; point1 is the end facing the finger
		// after LookAt.
		Vector3 point1 = m_jumpT.position + m_jumpT.forward * m_jumpT.localScale.z * 0.5f;
		m_controlPoint1.SetPosition(point1);

		Vector3 point2 = m_jumpT.position - m_jumpT.forward * m_jumpT.localScale.z * 0.5f;
		m_controlPoint2.SetPosition(point2);
	}

	Vector2 GetLeft()
	{
		Vector3 rampZonePos = m_ramp.GetRampZonePos();
		Vector3 rampZoneHalfSize = m_ramp.GetRampZoneHalfSize();
		Vector3 side = rampZonePos - rampZoneHalfSize;
		Vector3 screenPos = CameraController.m_sSingleton.GetCamera().WorldToScreenPoint(side);
		return new Vector2(screenPos.x, screenPos.y);
	}

	Vector2 GetRight()
	{
		Vector3 rampZonePos = m_ramp.GetRampZonePos();
		Vector3 rampZoneHalfSize = m_ramp.GetRampZoneHalfSize();
		Vector3 side = rampZonePos + rampZoneHalfSize;
		// The point is lowered by a quarter of the half height: centre (0,2,0) with half size
		// (1,1,1) gives (1,3,1), then y becomes 2.75.
		side.y -= 0.25f * rampZoneHalfSize.y;
		Vector3 screenPos = CameraController.m_sSingleton.GetCamera().WorldToScreenPoint(side);
		return new Vector2(screenPos.x, screenPos.y);
	}
}
