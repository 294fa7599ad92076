/*
 * Runs a scrollable list of GUIButtons whose parent transform slides vertically between its start
 * height and an upper limit, with tick objects marking what is selected. Each Update clears the
 * button flags and lets the base class mark presses from touch or mouse input. It then tracks one
 * pressed button until release and calls Select, and drives a three-state scroll machine (Idle,
 * Pressed, Moving). Drag input adds to a pan speed that decays each frame and is clamped to the
 * limits; once a press has dragged far enough it becomes Moving and the pending button press is
 * dropped. m_buttons is not filled here, so Update skips button handling until it is set, and
 * CreateTicks and CalcMaxY or SetMaxY must run before selection or scrolling past the start can
 * work.
 */
using System.Linq;
using UnityEngine;

public class GUIListScreen : GUIScreen
{
	/// <summary>
	/// Idle means no drag; Pressed means the pointer went down on the scroll area but has not yet
	/// moved far enough; Moving means the drag scrolls the list and button presses are ignored.
	/// </summary>
	enum ScrollingState
	{
		Idle,
		Pressed,
		Moving
	}

	public GameObject m_tickPrefab;
	public BoxCollider m_scrollCollider;
	public BoxCollider m_windowSizeCollider;
	public Transform m_buttonPosition;
	public Transform m_tickPosition;
	public float m_buttonSpacing = 0.02f;
	public bool m_multiSelect;
	public bool m_mouseOverToScroll = false;

	protected Transform m_transform;
	protected GUIButton[] m_buttons;
	protected GameObject[] m_tickInstances;

	private float m_minY;
	private float m_maxY;
	private int m_selectedIndex;
	private GUIButton m_pressedButton;
	private int m_pressedButtonIndex;
	private ScrollingState m_scrollingState;
	private Vector2 m_panSpeed = Vector2.zero;
	private float m_panSpeedDelta = 0f;
	/// <summary>
	/// Turns raw screen-pixel drag into pan input and is set per platform in Awake.
	/// </summary>
	private float m_inputScale = 1.0f;
	/// <summary>
	/// Scales drag per second of frame time into pan speed; see UpdateTouchScrolling for a worked
	/// value.
	/// </summary>
	private float m_dragToPanMultipler = 0.04f;
	private Vector3 m_lastMouseDownPos = Vector3.zero;
	private Vector3 m_startLocalPos = Vector3.zero;

	protected override void Awake()
	{
		base.Awake();

		m_transform = transform;

		m_startLocalPos = m_transform.localPosition;
		// The placed position is the lowest scroll limit, so the list only scrolls upward from
		// where it starts.
		m_minY = m_startLocalPos.y;

		// Non-iPhone platforms start at 0.5. An iPad multiplies that by 0.83333 and iPad Retina by
		// a further 320/640, so a platform passing both checks ends near 0.208. Android replaces
		// all of this with 320 / Screen.dpi, for example 0.5 at 640 dpi.
		if (Platform.iPhone != Platforms.platform)
		{
			m_inputScale *= 0.5f;
		}

		if (true == Platforms.IsiPad)
		{
			m_inputScale *= 0.83333f;
		}

		if (Platform.iPadRetina == Platforms.platform)
		{
			m_inputScale *= 320.0f / 640.0f;
		}

		if (Platform.Android == Platforms.platform)
		{
			m_inputScale = 320.0f / Screen.dpi;
		}
	}

	protected virtual void OnEnable()
	{
		// Each time the screen is shown it returns to its start position with no momentum, drag
		// state or pending press.
		ResetList();
	}

	protected void ResetList()
	{
		m_transform.localPosition = m_startLocalPos;

		m_panSpeed = Vector2.zero;
		m_pressedButtonIndex = 0;
		m_pressedButton = null;
		m_scrollingState = ScrollingState.Idle;
		m_panSpeedDelta = 0f;
	}

	protected virtual void OnDestroy()
	{
		// The ticks were instantiated and parented here, so they are destroyed with the list.
		if (null != m_tickInstances)
		{
			for (int i = 0; i < m_tickInstances.Length; ++i)
			{
				GameObject.Destroy(m_tickInstances[i]);
			}

			m_buttons = null;
			m_tickInstances = null;
		}
	}

	/// <summary>
	/// Scans from the end so the last active button by index defines how far the list can scroll;
	/// it returns null when there are no buttons or none is active.
	/// </summary>
	private GameObject GetLastActiveButton()
	{
		if (null == m_buttons)
		{
			return null;
		}

		for (int i = m_buttons.Length - 1; i >= 0; --i)
		{
			GameObject go = m_buttons[i].gameObject;

			if (true == go.activeSelf)
			{
				return go;
			}
		}

		return null;
	}

	protected void CalcMaxY()
	{
		// Derives the upper scroll limit from how far the last active button's collider reaches
		// below the button anchor.
		GameObject go = GetLastActiveButton();

		if (null == go)
		{
			m_maxY = m_minY;
			return;
		}

		// Expects the last active button to have a child named "Collider" carrying a BoxCollider.
		GameObject colliderGO = Utils.FindChild(go, "Collider");
		BoxCollider boxCollider = colliderGO.GetComponent<BoxCollider>();
		// The bottom edge is the collider's y minus its height and one spacing. With the anchor at
		// 1.0, collider at 0.2, height 0.1, spacing 0.02 and window height 0.5, the bottom is 0.08
		// and the list can scroll 0.42 above m_minY. If the content fits in the window, Max keeps
		// the range at zero.
		float localY = colliderGO.transform.position.y;
		localY -= (boxCollider.size.y + m_buttonSpacing);

		m_maxY = m_minY + Mathf.Max(0.0f, m_buttonPosition.position.y - localY - m_windowSizeCollider.size.y);
	}

	/// <summary>
	/// Rejects a limit below the start position and collapses the scroll range to nothing.
	/// </summary>
	protected void SetMaxY(float maxY)
	{
		if (m_minY > maxY)
		{
			Debug.LogError("Invalid MaxY: " + maxY);
			m_maxY = m_minY;
		}
		else
		{
			m_maxY = maxY;
		}
	}

	protected float GetMaxY()
	{
		return m_maxY;
	}

	protected float GetMinY()
	{
		return m_minY;
	}

	/// <summary>
	/// Single select makes one tick that is moved onto the chosen button; multi select makes one
	/// per button and toggles them. Each tick keeps the tick anchor's z offset from the button
	/// anchor.
	/// </summary>
	protected void CreateTicks()
	{
		int len = 1;
		if (true == m_multiSelect)
		{
			len = m_buttons.Length;
		}

		float zDiff = m_tickPosition.position.z - m_buttonPosition.position.z;
		m_tickInstances = new GameObject[len];

		for (int i = 0; i < len; ++i)
		{
			GameObject tick = (GameObject)GameObject.Instantiate(m_tickPrefab);
			if (null == tick)
			{
				Debug.LogError("Failed to tick instance!");
			}

			// Parented to the list so the ticks scroll together with the buttons.
			tick.transform.parent = m_transform;
			tick.transform.localRotation = Quaternion.identity;

			Vector3 pos = m_buttons[i].transform.position;
			pos.z += zDiff;
			tick.transform.position = pos;

			tick.SetActive(false);

			m_tickInstances[i] = tick;
		}

		//Default select first element if single select
		if (false == m_multiSelect)
		{
			m_tickInstances[0].SetActive(true);
		}
	}

	protected virtual void Update()
	{
		// Flags are cleared first so that the marks set by UpdateButtonStates reflect only this
		// frame's input.
		if (null != m_buttons)
		{
			for (int buttonCount = 0; buttonCount < m_buttons.Length; ++buttonCount)
			{
				m_buttons[buttonCount].Clear();
			}

			UpdateButtonStates();
		}

		// While a drag is Moving, no new press is tracked and no release selects.
		if (ScrollingState.Moving != m_scrollingState)
		{
			if (null != m_buttons)
			{
				if (null == m_pressedButton)
				{
					// no button is currently pressed, so check for new presses
					if (false == Utils.IsMultiTouchEnabled() || 1 == Input.touchCount)
					{
						// With multitouch, only a single finger can start a press.
						for (int buttonCount = 0; buttonCount < m_buttons.Length; ++buttonCount)
						{
							GUIButton button = m_buttons[buttonCount];
							if (true == button.IsJustPressed())
							{
								m_pressedButton = button;
								m_pressedButtonIndex = buttonCount;
								break;
							}
						}
					}
				}
				else
				{
					// allready have a button pressed
					if (true == m_pressedButton.IsJustReleased())
					{
						// A release selects only if every touch has ended (this check is skipped
						// while an alert shows) or, with the mouse, the button is no longer held;
						// otherwise the press is dropped.
						bool cancel = false;
						if (true == Utils.IsMultiTouchEnabled())
						{
							if (false == AlertScreen.m_singleton.IsActive())
							{
								for (int i = 0; i < Input.touchCount; ++i)
								{
									if (TouchPhase.Ended != Input.GetTouch(i).phase)
									{
										cancel = true;
									}
								}
							}
						}
						else
						{
							cancel = Utils.GetMouseButton();
						}

						if (false == cancel)
						{
							if (true == Select(m_pressedButtonIndex))
							{
                                SoundSystem.m_singleton.StartEvent(EVENT_ID.MENU_SELECT, "Select");
							}
						}

						// Cleared whether or not a selection happened, so the next press can be
						// detected.
						m_pressedButton = null;
					}
				}
			}

			// A fresh press on the scroll collider enters Pressed, and m_panSpeedDelta restarts so
			// the movement is measured from this press.
			if (ScrollingState.Idle == m_scrollingState)
			{
				if (false == Utils.IsMultiTouchEnabled() || 1 == Input.touchCount)
				{
					if (true == ScrollJustPresssed())
					{
						m_scrollingState = ScrollingState.Pressed;
						m_panSpeedDelta = 0f;
					}
				}
			}
		}

		// Runs every frame, even when Idle, so momentum keeps decaying and the limits are
		// enforced.
		UpdateScrolling();
	}

	public virtual bool Select(int index)
	{
		if (0 > index || index >= m_buttons.Length)
		{
			Debug.LogError("Button index out of range: " + index);
		}

		// Multi select toggles this button's tick; single select slides the one tick to the
		// button's height and keeps its x and z.
		if (true == m_multiSelect)
		{
			//Inverts what we got...
			GameObject go = m_tickInstances[index];
			go.SetActive(!go.activeSelf);
		}
		else
		{
			Transform transform = m_tickInstances[0].transform;
			Vector3 pos = transform.position;
			pos.y = m_buttons[index].transform.position.y;
			transform.position = pos;
		}

		// Always returns true, so Update plays the select sound on every selection.
		m_selectedIndex = index;

		return true;
	}

	protected void Disable(int index)
	{
		if (0 > index || index >= m_buttons.Length)
		{
			Debug.LogError("Button index out of range: " + index);
		}

		m_buttons[index].DisableButton();
	}

	/// <summary>
	/// Only a newly begun touch or mouse press over the scroll collider counts, and none while an
	/// alert is showing.
	/// </summary>
	private bool ScrollJustPresssed()
	{
		//No scrolling with error screen!
		if (true == AlertScreen.m_singleton.IsActive())
		{
			return false;
		}

		if (true == Utils.IsMultiTouchEnabled())
		{
			for (int i = 0; i < Input.touchCount; ++i)
			{
				Touch touch = Input.GetTouch(i);
				if (TouchPhase.Began == touch.phase)
				{
					if (true == ScrollJustPresssed(touch.position))
					{
						return true;
					}
				}
			}
		}
		else
		{
			// replaces calls to GetMouseButtonDown(0)
			if (Utils.GetMouseButtonDown())
			{
				if (true == ScrollJustPresssed((Vector2)Input.mousePosition))
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Casts from the GUI camera through the screen point against m_scrollCollider alone, up to the
	/// far clip distance.
	/// </summary>
	private bool ScrollJustPresssed(Vector2 pos)
	{
		Ray ray = m_GUICamera.ScreenPointToRay((Vector3)pos);
		RaycastHit hit;
		return m_scrollCollider.Raycast(ray, out hit, m_GUICamera.farClipPlane);
	}

	public int GetSelectedIndex()
	{
		return m_selectedIndex;
	}

	private void UpdateScrolling()
	{
		float delta = RealTime.m_singleton.GetDelta();
		// Speed is saved before input is applied; unless the state is Moving it is restored below,
		// so the list does not move while merely pressed.
		Vector2 panSpeedNoUpdate = m_panSpeed;

		if (ScrollingState.Idle != m_scrollingState)
		{
			if (true == Utils.IsMultiTouchEnabled())
			{
				if (false == UpdateTouchScrolling(delta))
				{
					m_scrollingState = ScrollingState.Idle;
				}
			}
			else
			{
				if (false == UpdateMouseScrolling(delta))
				{
					m_scrollingState = ScrollingState.Idle;
				}
			}
		}

		// Sums the vertical input added this press; past 0.006 in either direction the press
		// becomes a drag and the pending button press is cancelled.
		if (ScrollingState.Pressed == m_scrollingState)
		{
			m_panSpeedDelta += m_panSpeed.y - panSpeedNoUpdate.y;

			if (0.006f < Mathf.Abs(m_panSpeedDelta))
			{
				m_scrollingState = ScrollingState.Moving;
				m_pressedButton = null;
			}
		}

		if (ScrollingState.Moving != m_scrollingState)
		{
			m_panSpeed = panSpeedNoUpdate;
		}

		// Damping multiplies speed by 1 - 5 × delta, for example about 0.917 at 60 fps.
		m_panSpeed = m_panSpeed * (1f - (delta * 5f));

		Vector3 pos = m_transform.localPosition;
		// Speed is added as a per-frame position step, not scaled by time here.
		pos.y += m_panSpeed.y;
		m_transform.localPosition = pos;

		CheckScrollLimits();
	}

	/// <summary>
	/// Clamps to the range [m_minY, m_maxY] and zeroes vertical speed at a limit so momentum cannot
	/// push further.
	/// </summary>
	private void CheckScrollLimits()
	{
		Vector3 pos = m_transform.localPosition;

		if (pos.y < m_minY)
		{
			m_panSpeed.y = 0f;
			pos.y = m_minY;
			m_transform.localPosition = pos;
		}
		else if (pos.y > m_maxY)
		{
			m_panSpeed.y = 0f;
			pos.y = m_maxY;
			m_transform.localPosition = pos;
		}
	}

	/// <summary>
	/// Scrolling stays alive only while exactly one touch is down and no alert shows; returning
	/// false sends the state back to Idle.
	/// </summary>
	private bool UpdateTouchScrolling(float timeDelta)
	{
		if (false == AlertScreen.m_singleton.IsActive() && 1 == Input.touchCount)
		{
			Touch touch = Input.GetTouch(0);

			if (TouchPhase.Moved == touch.phase)
			{
				// A 20 px move at scale 0.5 over 1/60 s adds 20 × 0.5 × 0.04 / 60 ≈ 0.0067, just
				// past the 0.006 drag threshold.
				Vector2 moveDir = touch.deltaPosition * m_inputScale;
				m_panSpeed += moveDir * m_dragToPanMultipler * timeDelta;
			}

			return true;
		}

		return false;
	}

	private bool UpdateMouseScrolling(float timeDelta)
	{
		// On the press frame only the position is recorded; later frames add the movement since
		// the previous frame, and a release returns false.
		if (Utils.GetMouseButtonDown())
		{
			m_lastMouseDownPos = Input.mousePosition;
			return true;
		}
		else if (Utils.GetMouseButton())
		{
			Vector3 mousePos = Input.mousePosition;
			Vector2 relMousePos = (mousePos - m_lastMouseDownPos) * m_inputScale;
			m_panSpeed += relMousePos * m_dragToPanMultipler * timeDelta;
			m_lastMouseDownPos = mousePos;

			return true;
		}

		return false;
	}

	/// <summary>
	/// Jumps straight to the upper limit and leaves any pan speed as it is.
	/// </summary>
	public virtual void GoToMaxY()
	{
		Vector3 pos = m_transform.localPosition;
		pos.y = m_maxY;
		m_transform.localPosition = pos;
	}
}
