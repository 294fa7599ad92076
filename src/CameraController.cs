/*
 * Switches which of several camera objects drives the view as the game moves through loading,
 * intro, swipe, running, falling and disconnected phases. LateUpdate switches on a private state
 * each frame and calls UpdateState on the camera that owns that phase, while public methods such
 * as StartIntro, StartRunning, StartFalling, BackToSwipe and Disconnect change the phase from
 * outside. On each handover the outgoing camera's position, orthographic size and sometimes
 * viewport rect or velocity are passed to the next camera, so it starts from the same framing. A
 * shared CameraFade object handles screen fades and is switched off in Update once it reports
 * idle.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {
	
	public GameObject m_introObject;
	
	// Camera state objects.
	public GameObject m_firstIntroCamera;
	public GameObject m_swipeCamera;
	public GameObject m_runningCamera;
	public GameObject m_fallingCamera;
	public GameObject m_disconnectCamera;
	
	enum State {
		WaitingForLoadingScreen,
		WaitingForLoadoutScreen,
		Intro,
		Swipe,
		Running,
		Falling,
		Disconnected
	}
	/// <summary>
	/// Starts as WaitingForLoadingScreen, the first enum value, because an unset enum field holds
	/// zero.
	/// </summary>
	State m_state;
	
	IntroCamera m_firstIntroCameraComponent;
	/// <summary>
	/// Walks along the chain of intro cameras through GetNextIntroCamera, while
	/// m_firstIntroCameraComponent keeps the first one.
	/// </summary>
	IntroCamera m_currentIntroCamera;
	SwipeCamera m_swipeCameraComponent;
	RunningCamera m_runningCameraComponent;
	FallingCamera m_fallingCameraComponent;
	DisconnectCamera m_disconnectCameraComponent;
	
    /// <summary>
    /// Set in OnEnable, so it points at the most recently enabled controller.
    /// </summary>
    public static CameraController m_sSingleton = null;
	GameObject m_cameraFadeGO;
	CameraFade m_cameraFade;
	
	bool m_noSwipeCamera; // user can't swipe, so the intro goes straight to the running camera
	
	bool m_paused;
	/// <summary>
	/// Sampled in Update and read by the Intro case of LateUpdate; SetPaused and StartIntro clear
	/// it so an earlier press cannot skip the intro.
	/// </summary>
	bool m_mouseDown;

    void OnEnable()
    {
        m_sSingleton = this;
    }
	
    /// <summary>
    /// Each missing inspector reference is logged, but setup carries on to the next lookup.
    /// </summary>
    void Awake () {
		if (null == m_firstIntroCamera) {
			Debug.LogError("Missing First Intro Camera in Camera Controller");
		}
		if (null == m_swipeCamera) {
			Debug.LogError("Missing Swipe Camera in Camera Controller");
		}
		if (null == m_runningCamera) {
			Debug.LogError("Missing Running Camera in Camera Controller");
		}
		if (null == m_disconnectCamera) {
			Debug.LogError("Missing Disconnect Camera in Camera Controller");
		}
		if (null == m_fallingCamera) {
			Debug.LogError("Missing Falling Camera in Camera Controller");
		}
		
		m_currentIntroCamera = m_firstIntroCamera.GetComponent<IntroCamera>();
		if (null == m_currentIntroCamera) {
			Debug.LogError("Missing Intro Camera in " + m_firstIntroCamera.name);
		}
		// The first intro camera is also where the chain starts, so both fields hold the same
		// component after Awake.
		m_firstIntroCameraComponent = m_currentIntroCamera;
		
		m_swipeCameraComponent = m_swipeCamera.GetComponent<SwipeCamera>();
		if (null == m_swipeCameraComponent) {
			Debug.LogError("Missing Swipe Camera in " + m_swipeCamera.name);
		}
		m_runningCameraComponent = m_runningCamera.GetComponent<RunningCamera>();
		if (null == m_runningCameraComponent) {
			Debug.LogError("Missing Running Camera in " + m_runningCamera.name);
		}
		m_fallingCameraComponent = m_fallingCamera.GetComponent<FallingCamera>();
		if (null == m_fallingCameraComponent) {
			Debug.LogError("Missing Falling Camera in " + m_fallingCamera.name);
		}
		m_disconnectCameraComponent = m_disconnectCamera.GetComponent<DisconnectCamera>();
		if (null == m_disconnectCameraComponent) {
			Debug.LogError("Missing Disconnect Camera in " + m_disconnectCamera.name);
		}
    }
	
	/// <summary>
	/// Runs after every Awake, so the camera components looked up there are available; the fade
	/// object is found by its scene name.
	/// </summary>
	void Start() {
		m_cameraFadeGO = GameObject.Find("CameraFade");
		if (null == m_cameraFadeGO) {
			Debug.LogError("Missing Camera Fade gameobject!");
		}
		m_cameraFade = m_cameraFadeGO.GetComponent<CameraFade>();
		if (null == m_cameraFade) {
			Debug.LogError("Missing Camera Fade component!");
		}
		
		m_currentIntroCamera.Activate();
		if (null != m_introObject) {
			m_introObject.SetActive( true );
		}
	}

    void Update ()
	{
		if (true == m_paused) {
			return;
		}
		
		// Turning the fade object off once idle means it is active only while a fade is running.
		if (true == m_cameraFadeGO.activeSelf) {
			if (true == m_cameraFade.IsIdle()) {
				m_cameraFadeGO.SetActive(false);
			}
		}
		
		// Unity runs all Update calls before any LateUpdate in a frame, so the Intro case sees the
		// press from this same frame.
		m_mouseDown = Utils.IsSkipPressed();
	}
	
	void LateUpdate() {
		if (true == m_paused) {
			return;
		}
		// While the loading screen is up nothing advances, so the WaitingForLoadingScreen case
		// runs on the first frame after it goes away.
		if ( true == LoadingScreen.m_singleton.IsActive() ) {
			return;
		}
		
		switch (m_state) {
			case State.WaitingForLoadingScreen:
				{ // fade out the loading screen, then fade in the intro
				Color fadeColor = LoadingScreen.m_singleton.GetBackgroundColor();
				m_cameraFadeGO.SetActive(true);
				// The fade first takes the loading screen's background colour, then is sent to
				// that same colour at zero alpha over a duration of 1.0.
				m_cameraFade.StartFade(fadeColor, -1.0f);
				fadeColor.a = 0.0f;
				m_cameraFade.StartFade(fadeColor, 1.0f);
				}
				// No case handles WaitingForLoadoutScreen, so the controller idles here until
				// StartIntro switches to Intro.
				m_state = State.WaitingForLoadoutScreen;
				break;
				
			case State.Intro: 
				// Skipping needs both the current intro camera to allow it and a press sampled
				// this frame; otherwise the intro plays on.
				if ((true == m_currentIntroCamera.IsSkippable()) && (m_mouseDown)) {
					// Leave the intro early!
					// Save the start position.
					Camera introCamera = m_currentIntroCamera.camera;
					Vector3 startPos = introCamera.transform.position;
					float startSize = introCamera.orthographicSize;
					float startViewportRectY = introCamera.rect.y;
					float startViewportRectH = introCamera.rect.height;
					// Deactivate the current camera.
					m_currentIntroCamera.Deactivate();
					if (null != m_introObject) {
						m_introObject.SetActive( false );
					}
					// Activate the next camera, which continues from the same spot.
					if (true == m_noSwipeCamera) {
						m_state = State.Running;
						m_runningCameraComponent.StartInterpolating( startPos, startSize, startViewportRectY, startViewportRectH );
					} else {
						m_state = State.Swipe;
						m_swipeCameraComponent.IntroToSwipe( startPos, startSize, startViewportRectY, startViewportRectH );
					}
				} else {
					m_currentIntroCamera.UpdateState();
					if (true == m_currentIntroCamera.IsFinished()) {
						// Save the end position.
						Camera introCamera = m_currentIntroCamera.camera;
						Vector3 endPos = introCamera.transform.position;
						float endSize = introCamera.orthographicSize;
						float endViewportRectY = introCamera.rect.y;
						float endViewportRectH = introCamera.rect.height;
						// Deactivate the current camera.
						m_currentIntroCamera.Deactivate();
						// Get the next camera.
						m_currentIntroCamera = m_currentIntroCamera.GetNextIntroCamera();
						// The cast uses UnityEngine.Object's bool conversion, which is false for a
						// null or destroyed object and so marks the end of the chain.
						if (true == (bool)m_currentIntroCamera) {
							// Activate the next camera, which continues from the same spot.
							m_currentIntroCamera.Activate();
						} else {
							if (null != m_introObject) {
								m_introObject.SetActive( false );
							}
							// Otherwise we're done.
							if (true == m_noSwipeCamera) {
								m_state = State.Running;
								m_runningCameraComponent.StartInterpolating( endPos, endSize, endViewportRectY, endViewportRectH );
							} else {
								m_state = State.Swipe;
								m_swipeCameraComponent.IntroToSwipe( endPos, endSize, endViewportRectY, endViewportRectH );
							}
						}
					}
				}
				break;
				
			case State.Swipe:
				m_swipeCameraComponent.UpdateState();
				break;
				
			case State.Running:
				m_runningCameraComponent.UpdateState();
				break;
				
			case State.Falling:
				m_fallingCameraComponent.UpdateState();
				break;
				
			case State.Disconnected:
				m_disconnectCameraComponent.UpdateState();
				break;
		}
	}
	
	/// <summary>
	/// Only the intro, swipe and disconnect cameras are told about the pause; Running and Falling
	/// cameras stop simply because LateUpdate returns early while m_paused is set.
	/// </summary>
	public void SetPaused( bool paused ) {
		m_paused = paused;
		m_mouseDown = false;
		m_cameraFade.SetPaused(paused);
		switch (m_state) {
			case State.WaitingForLoadoutScreen:
				if (null != m_introObject) {
					m_introObject.SetActive( !paused );
				}
				m_currentIntroCamera.SetPaused(paused);
				break;
				
			case State.Intro:
				if (null != m_introObject) {
					m_introObject.SetActive( !paused );
				}
				m_currentIntroCamera.SetPaused(paused);
				break;
				
			case State.Swipe:
				m_swipeCameraComponent.SetPaused(paused);
				break;
				
			case State.Disconnected:
				m_disconnectCameraComponent.SetPaused(paused);
				break;
		}
	}
	
	/// Sets whether the swipe camera is skipped after the intro, and passes the ramp zone positions to the swipe camera.
	public void ResetCameraController( bool noSwipeCamera, Vector3[] rampZonePositions ) {
		// The ramp zone positions are forwarded straight to the swipe camera and are not kept
		// here.
		m_noSwipeCamera = noSwipeCamera;
		m_swipeCameraComponent.SetRampZonePositions(rampZonePositions);
	}
	
	/// Returns the currently used camera.
	public Camera GetCamera() {
		// States without a case fall back to Camera.main.
		switch (m_state) {
			case State.WaitingForLoadingScreen:
			case State.WaitingForLoadoutScreen:
			case State.Intro:
				return m_currentIntroCamera.camera;
				
			case State.Swipe:
				return m_swipeCameraComponent.camera;

			case State.Running:
				return m_runningCameraComponent.camera;

			case State.Falling:
				return m_fallingCameraComponent.camera;

			case State.Disconnected:
				return m_disconnectCameraComponent.camera;
		}
		return Camera.main;
	}
	
	public string GetState() {
		return m_state.ToString();
	}
	
	public bool IsInIntroState() {
		return (State.Intro == m_state);
	}
	/// <summary>
	/// True once the intro states are left, except that in Swipe it waits until the swipe camera
	/// reports IsWaiting, so it stays false while the intro-to-swipe move is still running.
	/// </summary>
	public bool IsIntroOver() {
		return ((State.Intro != m_state) &&
				(State.WaitingForLoadingScreen != m_state) &&
				(State.WaitingForLoadoutScreen != m_state) &&
				((State.Swipe != m_state) || m_swipeCameraComponent.IsWaiting()));
	}
	
	public bool IsInSwipeState() {
		return ((State.Swipe == m_state) && m_swipeCameraComponent.IsWaiting());
	}
	
	public bool IsRunning() {
		return ((State.Running == m_state) && m_runningCameraComponent.IsRunning());
	}
	
	/// <summary>
	/// The current camera is read before m_state changes, because GetCamera picks its camera by
	/// state.
	/// </summary>
	public void StartRunning() {
		// Grab camera data.
		Camera currentCamera = GetCamera();
		Vector3 startPos = currentCamera.transform.position;
		float startSize = currentCamera.orthographicSize;
		float startViewportRectY = currentCamera.rect.y;
		float startViewportRectH = currentCamera.rect.height;
		
		m_state = State.Running;
		m_swipeCameraComponent.Deactivate();
		// The running camera is deactivated too before StartInterpolating restarts it; the intro
		// camera is not touched here.
		m_runningCameraComponent.Deactivate();
		m_fallingCameraComponent.Deactivate();
		m_disconnectCameraComponent.Deactivate();
		m_runningCameraComponent.StartInterpolating( startPos, startSize, startViewportRectY, startViewportRectH );
	}
	
	/// <summary>
	/// Any call outside Running is ignored; only position and size carry over to the falling
	/// camera.
	/// </summary>
	public void StartFalling() {
		if (State.Running != m_state) {
			return; // only go into falling state from running state
		}
		
		// Grab camera data.
		Camera currentCamera = GetCamera();
		Vector3 startPos = currentCamera.transform.position;
		float startSize = currentCamera.orthographicSize;
		
		m_state = State.Falling;
		m_runningCameraComponent.Deactivate();
		m_fallingCameraComponent.StartInterpolating( startPos, startSize );
	}
	
	/// <summary>
	/// No state check is made, so this switches to Swipe from any phase using whatever camera
	/// GetCamera returns.
	/// </summary>
	public void BackToSwipe() {
		// Grab camera data.
		Camera currentCamera = GetCamera();
		Vector3 startPos = currentCamera.transform.position;
		float startSize = currentCamera.orthographicSize;
		
		m_runningCameraComponent.Deactivate();
		m_fallingCameraComponent.Deactivate();
		m_disconnectCameraComponent.Deactivate();
		
		m_state = State.Swipe;
		m_swipeCameraComponent.BackToSwipe( startPos, startSize );
	}
	
	/// <summary>
	/// Repeat calls return early; from a state other than Running or Falling it logs but still goes
	/// on, and the else branch then takes velocity from the falling camera.
	/// </summary>
	public void Disconnect() {
		if (State.Disconnected == m_state) {
			return;
		}
		if ((State.Running != m_state) && (State.Falling != m_state)) {
			Debug.LogError("CameraController.Disconnect() Unknown state " + m_state.ToString());
		}
		
		// Grab camera data.
		Camera currentCamera = GetCamera();
		Vector3 startPos = currentCamera.transform.position;
		float startSize = currentCamera.orthographicSize;
		// Velocity is handed over as well as framing, so the disconnect camera keeps the motion of
		// the camera it replaces.
		Vector3 startVel;
		if (State.Running == m_state) {
			startVel = m_runningCameraComponent.GetVel();
			m_runningCameraComponent.Deactivate();
		} else {
			startVel = m_fallingCameraComponent.GetVel();
			m_fallingCameraComponent.Deactivate();
		}
		
		// Start up the new camera in the correct state for a smooth transition...
		m_disconnectCameraComponent.Activate( startPos, startSize, startVel );
		// The state changes only after Activate, so GetCamera above still returned the outgoing
		// camera.
		m_state = State.Disconnected;
	}
	
	public void AnimateBlackBarsIn() {
		if (m_state != State.Disconnected) {
			Debug.LogError("CameraController.AnimateBlackBarsIn() called when not in Disconnected state! " + m_state.ToString());
		}
		// Need to add in the black screen across entire screen...
		m_swipeCameraComponent.m_introBackingCamera.SetActive(true);
		m_disconnectCameraComponent.AnimateBlackBarsIn();
	}
	
	public bool AreBlackBarsIn() {
		if (m_state != State.Disconnected) {
			Debug.LogError("CameraController.AreBlackBarsIn() called when not in Disconnected state! " + m_state.ToString());
		}
		return m_disconnectCameraComponent.AreBlackBarsIn();
	}
	
	/// <summary>
	/// Outside Swipe and Disconnected the call is logged and otherwise has no effect.
	/// </summary>
	public void SetMovementEnabled(bool enabled) {
		if ((m_state != State.Swipe) && (m_state != State.Disconnected)) {
			Debug.LogError("CameraController.SetMovementEnabled unknown state " + m_state.ToString());
		}
		switch (m_state)
		{
		case State.Swipe:
			m_swipeCameraComponent.SetMovementEnabled(enabled);
			break;
		
		case State.Disconnected:
			m_disconnectCameraComponent.SetMovementEnabled(enabled);
			break;
		}
	}
	
	/// <summary>
	/// Returns false outside Disconnected, even in Swipe where SetMovementEnabled does act.
	/// </summary>
	public bool GetMovementEnabled() {
		if (m_state != State.Disconnected) {
			Debug.LogError("CameraController.SetMovementEnabled unknown state " + m_state.ToString());
			return false;
		}
		return m_disconnectCameraComponent.GetMovementEnabled();
	}
	
	/// <summary>
	/// Update turns the fade object off again once the fade reports idle.
	/// </summary>
	public void FadeOut( Color color, float duration ) {
		m_cameraFadeGO.SetActive(true);
		m_cameraFade.StartFade(color, duration);
	}
	
	public bool IsFadedOut() {
		return m_cameraFade.IsIdle();
	}
	
	/// <summary>
	/// Running zooms use the vehicle offset and Falling zooms the stunt man offset; in any other
	/// state the call does nothing.
	/// </summary>
	public void ZoomTo( float size, float duration, bool useVehicleOffset, Vector3 vehicleOffset, bool useStuntManOffset, Vector3 stuntManOffset ) {
		if (State.Running == m_state) {
			m_runningCameraComponent.ZoomTo(size, duration, useVehicleOffset, vehicleOffset);
		} else if (State.Falling == m_state) {
			m_fallingCameraComponent.ZoomTo(size, duration, useStuntManOffset, stuntManOffset);
		}
	}
	
	/// <summary>
	/// Only the state changes; the first intro camera was already activated in Start.
	/// </summary>
	public void StartIntro() {
		m_state = State.Intro;
		m_mouseDown = false;
	}
	
	/// <summary>
	/// Returns the start of the chain even after LateUpdate has moved on to later intro cameras.
	/// </summary>
	public IntroCamera GetFirstIntroCamera() {
		return m_firstIntroCameraComponent;
	}
}
