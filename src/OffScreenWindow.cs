/*
 * Shows a second camera only while this object's box-collider area overlaps the GUI camera's
 * vertical view, and limits that camera to the shared band. Awake caches the transforms and
 * cameras, and works out the collider's horizontal size as a viewport fraction and its vertical
 * half-size in world units. Each LateUpdate compares the area's top and bottom with the GUI
 * camera's centre plus or minus m_GUICameraSize, and disables the second camera when they don't
 * overlap. When they do, it clips the span to the view, centres the second camera on it, and sets
 * its orthographic size and viewport rect so it draws only that band.
 */
using UnityEngine;

public class OffScreenWindow : MonoBehaviour {
	
	public GameObject			m_GUICameraGO;
	public GameObject			m_offScreenCameraGO;
	private Transform			m_offScreenCameraT;
	private Camera				m_offScreenCamera;

	private Transform			m_transform;
	private float				m_menuAreaHalfSizeX;
	private float				m_menuAreaHalfSizeY;
	
	private Camera				m_GUICamera;
	private Transform			m_GUICameraT;
	/// <summary>
	/// Used as the GUI camera's half-height in world units, so its view spans camera y minus 1 to
	/// camera y plus 1.
	/// </summary>
	private float				m_GUICameraSize = 1.0f;
	
	private void Awake() {
		m_transform = transform;
		BoxCollider mycollider = gameObject.GetComponent<BoxCollider>();
		
		// Scales the collider width by height over width so it reads as a viewport fraction.
		// Example: width 1.5 on a 1024x768 screen gives 0.5 * 1.5 / 1024 * 768 = 0.5625, which
		// later becomes the rect width.
		m_menuAreaHalfSizeX = 0.5f * mycollider.size.x / Screen.width * Screen.height;
		m_menuAreaHalfSizeY = 0.5f * mycollider.size.y;
		
		//off camera
		m_offScreenCameraT = m_offScreenCameraGO.transform;
		m_offScreenCamera = m_offScreenCameraGO.camera;

		//get the cameras
		if(null == m_offScreenCameraGO) Debug.LogError("Missing Off Screen Camera!");
		if(null == m_GUICameraGO) Debug.LogError("Missing GUICamera!");
		m_GUICameraT = m_GUICameraGO.transform;
		m_GUICamera = m_GUICameraGO.camera;
		if(null == m_GUICamera) Debug.LogError("Missing GUICamera component!");
	}

	private void LateUpdate() {
		//get the high and low of this area
		float menuLow = m_transform.position.y - m_menuAreaHalfSizeY;
		float menuHigh = m_transform.position.y + m_menuAreaHalfSizeY;

		//get the high and low of the camera
		float cameraLow = m_GUICameraT.position.y - m_GUICameraSize;
		float cameraHigh = m_GUICameraT.position.y + m_GUICameraSize;

		//switch it on or off
		if(menuLow >= cameraHigh || menuHigh <= cameraLow) {
			m_offScreenCamera.enabled = false;
			return;
		} else {
			m_offScreenCamera.enabled = true;
		}
		
		//clip to camera
		if(menuLow < cameraLow) menuLow = cameraLow;
		if(menuHigh > cameraHigh) menuHigh = cameraHigh;
		
		//move off screen camera
		Vector3 newPos = m_offScreenCameraT.position;
		newPos.y = 0.5f * (menuLow + menuHigh);
		m_offScreenCameraT.position = newPos;

		//set size of camera
		float halfSize = 0.5f * (menuHigh - menuLow);
		// Orthographic size is half the visible height, so half the clipped span shows exactly
		// that span.
		m_offScreenCamera.orthographicSize = halfSize;
		
		//set off screen camera rect
		Rect rect = m_offScreenCamera.rect;
		// Centres the rect horizontally: with width 0.5625, x = 0.5 * (1 - 0.5625) = 0.21875.
		rect.x = 0.5f * (1 - m_menuAreaHalfSizeX);
		// Maps world y from -1..1 onto viewport 0..1; for example, menuLow -0.5 gives rect.y 0.25.
		// The GUI camera's position is not subtracted here.
		rect.y = 0.5f * (menuLow + 1);
		// A 2-unit-tall view maps to a viewport height of 1, so the span's viewport height is
		// (menuHigh - menuLow) / 2, which equals halfSize.
		rect.height = halfSize;
		rect.width = m_menuAreaHalfSizeX;
		m_offScreenCamera.rect = rect;
	}
}
