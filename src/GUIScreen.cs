/*
 * Serves as the base for screens that turn touches or mouse clicks into GUIButton states.
 * UpdateButtonStates is skipped while an alert shows unless told to ignore it. It marks buttons
 * under newly begun touches or a mouse down as just pressed, and buttons under held touches or a
 * held mouse as pressed. Buttons are found by casting along the GUI camera's forward axis from the
 * pointer position.
 */
using UnityEngine;

public class GUIScreen : MonoBehaviour
{
	public GameObject m_GUICameraGO;
	public BoxCollider m_inputCollider;
	protected Camera m_GUICamera;

	protected virtual void Awake()
	{
		if (null == m_GUICameraGO)
		{
			Debug.LogError("Missing GUICamera!");
		}

		// Derived screens use this camera for their own raycasts.
		m_GUICamera = m_GUICameraGO.camera;
		if (null == m_GUICamera)
		{
			Debug.LogError("Missing GUICamera component!");
		}
	}

	public void UpdateButtonStates()
	{
		UpdateButtonStates(false);
	}

	public void UpdateButtonStates(bool ignoreErrorState)
	{
		if (false == ignoreErrorState && true == AlertScreen.m_singleton.IsActive())
		{
			return;
		}

		if (true == Utils.IsMultiTouchEnabled())
		{
			for (int i = 0; i < Input.touchCount; ++i)
			{
				Touch t = Input.GetTouch(i);
				if (TouchPhase.Began == t.phase)
				{
					GUIButton button = GetButton(t.position);
					
					if (null != button)
					{
						button.SetJustPressed();
					}
				}
			}
		}
		else
		{
			if (Input.GetMouseButtonDown(0))
			{
				GUIButton button = GetButton(Input.mousePosition);
				if (null != button)
				{
					button.SetJustPressed();
				}
			}
		}

		if (true == Utils.IsMultiTouchEnabled())
		{
			for (int i = 0; i < Input.touchCount; ++i)
			{
				Touch t = Input.GetTouch(i);
				if (TouchPhase.Moved == t.phase || TouchPhase.Stationary == t.phase)
				{
					GUIButton button = GetButton(t.position);

					if (null != button)
					{
						button.SetPressed();
					}
				}
			}
		}
		else
		{
			if (Input.GetMouseButton(0))
			{
				GUIButton button = GetButton(Input.mousePosition);
				if (null != button)
				{
					button.SetPressed();
				}
			}
		}
	}

	/// <param name="pos">Position in screen coordinates.</param>
	private GUIButton GetButton(Vector2 pos)
	{
		Vector3 cameraOrigin = m_GUICamera.ScreenToWorldPoint(pos);
		Ray cameraRay = new Ray(cameraOrigin, m_GUICameraGO.transform.forward);
		RaycastHit hit;

		// When an input collider is set, points outside it hit no button.
		if (m_inputCollider && !m_inputCollider.Raycast(cameraRay, out hit, m_GUICamera.farClipPlane))
		{
			return null;
		}

		GUIButton button = null;

		// Hits are limited by the layer mask, and the GUIButton is looked up on the hit collider's
		// parent, so each collider must sit as a child of its button.
		if (true == Physics.Raycast(cameraOrigin, m_GUICameraGO.transform.forward, out hit, m_GUICamera.farClipPlane, 4096))
		{
			GameObject buttonAndColliderGO = hit.transform.parent.gameObject;
			button = buttonAndColliderGO.GetComponent<GUIButton>();
		}

		return button;
	}
}
