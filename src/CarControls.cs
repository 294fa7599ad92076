/*
 * Shows and hides the driving HUD's buttons for each phase of a run (in the car, ejected,
 * parachuting, off) and answers per-frame questions about them. Awake gathers the buttons into one
 * array, which UpdateControls clears and refreshes every frame. Reset must supply the car before
 * EnableCarUI runs. Each Enable method sets all six driving buttons, either directly or through
 * Disable, so only its own buttons stay shown. Pause and restart are switched separately.
 */
using UnityEngine;

// The driving HUD's buttons on the GUI camera: accelerator, brake, boost, eject, vehicle parachute
// and the stunt man's parachute, plus pause and restart. The game controller calls UpdateControls
// once a frame and then reads the buttons. The accelerator and brake also steer the parachuting
// stunt man.
public class CarControls : GUIScreen
{
	public FlashingButton m_accButton;
	public FlashingButton m_brakeButton;
	public FlashingButton m_boostButton;
	public FlashingButton m_ejectButton;
	public GUIButton m_vehicleParachuteButton;
	public FlashingButton m_stuntManParachuteButton;
	public PauseButton m_pauseButton;
	public GUIButton m_restartButton;

	private GUIButton[] m_buttons;
	private Car m_car;
	/// <summary>
	/// Whether the stunt man carries a parachute this run, taken from Reset. EnableEjectedUI shows
	/// the stunt man's parachute button only when this is true.
	/// </summary>
	private bool m_stuntManParachute = false;

	protected override void Awake()
	{
		base.Awake();
		m_buttons = new GUIButton[] { m_accButton, m_brakeButton, m_boostButton, m_ejectButton, m_vehicleParachuteButton, m_stuntManParachuteButton, m_pauseButton, m_restartButton };
		for (int i = 0; i < m_buttons.Length; ++i)
		{
			if (null == m_buttons[i])
			{
				Debug.LogError("Missing button " + i + "!");
			}
		}
	}

	public void Reset(GameObject vehicle, Rigidbody vehicleRB, Car car, bool stuntManParachute, StuntManSpawner stuntManSpawner)
	{
		// Only the car and the parachute flag are kept. EnableCarUI and IsBoostPressed both read
		// the car.
		m_car = car;
		m_stuntManParachute = stuntManParachute;
		// SetShown does not stop flashing, so every flashing button is stopped here. The vehicle
		// parachute button is a plain GUIButton and has no flash to stop.
		m_accButton.StopFlashing();
		m_brakeButton.StopFlashing();
		m_boostButton.StopFlashing();
		m_ejectButton.StopFlashing();
		m_stuntManParachuteButton.StopFlashing();
	}

	public void UpdateControls()
	{
		for (int i = 0; i < m_buttons.Length; ++i)
		{
			m_buttons[i].Clear();
		}
		UpdateButtonStates();

		if (m_pauseButton.IsPressed())
		{
			m_pauseButton.Tint();
		}
		else
		{
			m_pauseButton.UnTint();
		}
	}

	public void EnableCarUI(bool parachuteAvailable)
	{
		SetShown(m_accButton, true);
		SetShown(m_brakeButton, true);
		// m_car must already be set by Reset, because IsRocketAvailable is called on it without a
		// check.
		SetShown(m_boostButton, m_car.IsRocketAvailable());
		SetShown(m_ejectButton, true);
		SetShown(m_vehicleParachuteButton, parachuteAvailable);
		SetShown(m_stuntManParachuteButton, false);
	}

	public void Disable()
	{
		SetShown(m_accButton, false);
		SetShown(m_brakeButton, false);
		SetShown(m_boostButton, false);
		SetShown(m_ejectButton, false);
		SetShown(m_vehicleParachuteButton, false);
		SetShown(m_stuntManParachuteButton, false);
	}

	// Falling: the parachute, if the stunt man has one.
	public void EnableEjectedUI()
	{
		Disable();
		SetShown(m_stuntManParachuteButton, m_stuntManParachute);
	}

	public void EnableStuntManParachutingUI()
	{
		Disable();
		SetShown(m_accButton, true);
		SetShown(m_brakeButton, true);
	}

	public void DisableStuntManParchute()
	{
		// The flash is stopped before hiding because SetShown only clears and deactivates the
		// button, leaving the flash running.
		m_stuntManParachuteButton.StopFlashing();
		SetShown(m_stuntManParachuteButton, false);
	}

	public void DisableStuntManParchuting()
	{
		SetShown(m_accButton, false);
		SetShown(m_brakeButton, false);
	}

	public void DisableVehicleParachute()
	{
		SetShown(m_vehicleParachuteButton, false);
	}

	public bool IsAcceleratorPressed()
	{
		return m_accButton.IsPressed();
	}

	public bool IsBrakePressed()
	{
		return m_brakeButton.IsPressed();
	}

	// Once the rocket is spent the button does nothing.
	public bool IsBoostPressed()
	{
		// Unity's bool conversion makes this false before Reset has set a car, and after the car
		// object is destroyed.
		return m_boostButton.IsPressed() && m_car && m_car.IsRocketAvailable();
	}

	public bool IsEjectPressed()
	{
		// Eject and the vehicle parachute fire once per tap through IsJustPressed. Accelerator,
		// brake and boost report a button that is being held.
		return m_ejectButton.IsJustPressed();
	}

	public bool IsVehicleParachutePressed()
	{
		return m_vehicleParachuteButton.IsJustPressed();
	}

	/// <summary>
	/// The same buttons as IsAcceleratorPressed and IsBrakePressed. EnableStuntManParachutingUI
	/// leaves only these two shown.
	/// </summary>
	public bool IsParachuteAcceleratorPressed()
	{
		return m_accButton.IsPressed();
	}

	public bool IsParachuteBrakePressed()
	{
		return m_brakeButton.IsPressed();
	}

	// The parachute button rides over the falling stunt man, as the score items ride over the
	// vehicle; a tap on the stunt man himself pulls the parachute too.
	public bool IsParachutePressed(Vector3 stuntManPos, Collider[] stuntManColliders)
	{
		// While the button is hidden it is not moved and the stunt man is not tested.
		if (!m_stuntManParachuteButton.gameObject.activeSelf)
		{
			return false;
		}
		Camera camera = CameraController.m_sSingleton.GetCamera();
		Transform buttonT = m_stuntManParachuteButton.transform;
		// The stunt man's position is projected to the screen through the game camera, then back
		// into the GUI camera's world. The button keeps its own x and takes y and z from that
		// point.
		Vector3 buttonPos = m_GUICamera.ScreenToWorldPoint(camera.WorldToScreenPoint(stuntManPos));
		buttonPos.x = buttonT.position.x;
		buttonT.position = buttonPos;

		if (m_stuntManParachuteButton.IsJustPressed())
		{
			return true;
		}
		// The stunt man himself is tested only when Utils.GetMouseButtonDown reports a press.
		if (!Utils.GetMouseButtonDown())
		{
			return false;
		}
		// The mouse position is the fallback. The first touch that began this frame replaces it,
		// so with touch 0 held and touch 1 just begun, touch 1 is used.
		Vector2 tapPos = Input.mousePosition;
		for (int i = 0; i < Input.touchCount; ++i)
		{
			Touch touch = Input.GetTouch(i);
			if (TouchPhase.Began == touch.phase)
			{
				tapPos = touch.position;
				break;
			}
		}
		Ray ray = camera.ScreenPointToRay(tapPos);
		RaycastHit hit;
		for (int i = 0; i < stuntManColliders.Length; ++i)
		{
			// A hit on any collider within the far clip distance counts as a tap. An empty
			// collider array gives false.
			if (stuntManColliders[i].Raycast(ray, out hit, camera.farClipPlane))
			{
				return true;
			}
		}
		return false;
	}

	public void EnablePauseButton()
	{
		SetShown(m_pauseButton, true);
	}

	public void DisablePauseButton()
	{
		SetShown(m_pauseButton, false);
	}

	public bool IsPauseButtonEnabled()
	{
		return m_pauseButton.gameObject.activeSelf;
	}

	public bool WasPauseJustPressed()
	{
		return m_pauseButton.IsJustPressed();
	}

	public void EnableRestartButton()
	{
		SetShown(m_restartButton, true);
	}

	public void DisableRestartButton()
	{
		SetShown(m_restartButton, false);
	}

	public bool WasRestartJustPressed()
	{
		return m_restartButton.IsJustPressed();
	}

	public void StartFlashingAcc()
	{
		m_accButton.StartFlashing();
	}

	public void StopFlashingAcc()
	{
		m_accButton.StopFlashing();
	}

	public void StartFlashingBrake()
	{
		m_brakeButton.StartFlashing();
	}

	public void StopFlashingBrake()
	{
		m_brakeButton.StopFlashing();
	}

	public void StartFlashingBoost()
	{
		m_boostButton.StartFlashing();
	}

	public void StopFlashingBoost()
	{
		m_boostButton.StopFlashing();
	}

	public void StartFlashingEject()
	{
		m_ejectButton.StartFlashing();
	}

	public void StartFlashingStuntManParachute()
	{
		m_stuntManParachuteButton.StartFlashing();
	}

	// A hidden button takes no touches, so its press from this frame is dropped too.
	private void SetShown(GUIButton button, bool shown)
	{
		if (!shown)
		{
			button.Clear();
		}
		button.gameObject.SetActive(shown);
	}
}
