/*
 * Provides pause-time UI. Two toggles write mute and speed-unit settings to the sound system and
 * the save game, and a button tints its sprite on request. PauseScreen moves between the loadout,
 * level select, options, director speech and language screens: each Update it polls the current
 * screen's result, then either hides that screen, shows the next one and changes state, or sets a
 * PauseScreenResult. Once set, that result freezes it until Show is called again. Awake finds the
 * three main screens by object name, and Show stores flags reused whenever the loadout is shown
 * again.
 */
using UnityEngine;

public class SoundToggle : GUIToggle {
	protected override void Start () {
		base.Start();
		// The toggle starts from the current mute setting, passing true when sound is not muted.
		SetInitialPos(!SoundSystem.m_singleton.GetMute());
	}
	
	protected override void SetPosition(State state) {
		base.SetPosition(state);
		// Left means muted. The save stores sound-on, the inverse of that flag.
		bool on = State.Left == state;
		SoundSystem.m_singleton.SetMute(on);
		SaveGame.m_singleton.m_saveGameData.StoreSoundOn(!on);
	}
}

public class SpeedToggle : GUIToggle {
	protected override void Start () {
		base.Start();
		SetInitialPos(SaveGame.m_singleton.m_saveGameData.GetMPH());
	}
	
	protected override void SetPosition(State state) {
		base.SetPosition(state);
		// Right means miles per hour; the choice is saved as soon as the toggle moves.
		bool mph = State.Right == state;
		SaveGame.m_singleton.m_saveGameData.StoreMPH(mph);
	}
}

public class PauseScreenDebug : MonoBehaviour {
	public PauseScreen		m_pauseScreen;
}

public class PauseButton : FlashingButton {
	public void Tint() {
		m_sprite.color = Color.grey;
	}
	
	public void UnTint() {
		m_sprite.color = Color.white;
	}
}

public class PauseScreen : MonoBehaviour {

	public enum PauseScreenResult {
		None,
		ChangeVehicle,
		Reset,
		Credits,
		ExplodeVehicle,
		DamageVehicle,
	}
	
	private bool				m_vehicleButtons;
	private bool				m_upgradesAllowed;
	private bool				m_bailoutAllowed;
	/// <summary>
	/// Anything other than None stops Update. ExplodeVehicle and DamageVehicle set it from outside
	/// the state machine.
	/// </summary>
	private PauseScreenResult	m_result = PauseScreenResult.None;

	private LoadoutScreen		m_loadoutScreen;
	private LevelSelectScreen	m_levelSelectScreen;
	private OptionsScreen		m_optionsScreen;

	private enum State {
		LevelSelect,
		OptionsScreen,
		LevelLoadout,
		DirectorsSpeech,
		SetLanguage,
	}
	
	private State				m_state = State.LevelLoadout;
	private DirectorSpeech		m_GCDirectorSpeech;
	private DirectorSpeech		m_currentDirectorSpeech;
	private IntroCamera			m_currentIntroCamera;

	/// <summary>
	/// Each screen is found by its exact object name, and a missing one is logged.
	/// </summary>
	private void Awake() {
		GameObject loadout = GameObject.Find("LoadOutScreen");
		if(null == loadout) Debug.LogError("Missing LoadOutScreen!");
		m_loadoutScreen = loadout.GetComponent<LoadoutScreen>();
		if(null == m_loadoutScreen) Debug.LogError("Missing Loadout Screen component!");
		
		GameObject levelselect = GameObject.Find("LevelSelectScreen");
		if(null == levelselect) Debug.LogError("Missing LevelSelectScreen!");
		m_levelSelectScreen = levelselect.GetComponent<LevelSelectScreen>();
		if(null == m_levelSelectScreen) Debug.LogError("Missing Level Select Screen component!");
		
		GameObject options = GameObject.Find("OptionsScreen");
		if(null == options) Debug.LogError("Missing OptionsScreen!");
		m_optionsScreen = options.GetComponent<OptionsScreen>();
		if(null == m_optionsScreen) Debug.LogError("Missing Options Screen component!");
	}
	
	private void Update() {
		// Once a result is set, the sub-screens are no longer polled.
		if(PauseScreenResult.None != m_result) return;
				
		switch(m_state) {
		
		case State.LevelLoadout:
			switch(m_loadoutScreen.GetResult()) {
			case LoadoutScreen.Result.Play:
				m_result = PauseScreenResult.ChangeVehicle;
				m_loadoutScreen.Hide();
				break;
			
			case LoadoutScreen.Result.Reset:
				m_result = PauseScreenResult.Reset;
				m_loadoutScreen.Hide();
				break;
				
			case LoadoutScreen.Result.Back:
				m_loadoutScreen.Hide();
				m_levelSelectScreen.Show(true, false, false, Application.loadedLevelName);
				SoundSystem.m_singleton.StartEvent((int)SoundSystem.Voices.Confirm, "Back");
				m_state = State.LevelSelect;
				break;
				
			case LoadoutScreen.Result.Options:
				m_loadoutScreen.Hide();
				m_optionsScreen.Show();
				SoundSystem.m_singleton.StartEvent((int)SoundSystem.Voices.Confirm, "Back");
				m_state = State.OptionsScreen;
				break;
				
			case LoadoutScreen.Result.Director:
				m_loadoutScreen.Hide();
				m_currentDirectorSpeech = m_GCDirectorSpeech;
				m_currentDirectorSpeech.Show(true, true);
				SoundSystem.m_singleton.StartEvent((int)SoundSystem.Voices.Confirm, "Back");
				m_state = State.DirectorsSpeech;
				break;
			}
			break;
		
		case State.LevelSelect:
			switch(m_levelSelectScreen.GetResult()) {
			case LevelSelectScreen.Result.Play:
				// Changed upgrades turn Play into a Reset instead of a plain vehicle change.
				if(m_loadoutScreen.GetUpgradesChanged()) {
					m_result = PauseScreenResult.Reset;
				} else {
					m_result = PauseScreenResult.ChangeVehicle;
				}
				m_levelSelectScreen.Hide();
				break;
				
			case LevelSelectScreen.Result.Back:
				m_levelSelectScreen.Hide();
				// Returning to the loadout reuses the flags stored by Show. Its first flag is true
				// only when a director speech was given.
				m_loadoutScreen.Show(null != m_GCDirectorSpeech, m_upgradesAllowed, false, m_bailoutAllowed, null, false);
				SoundSystem.m_singleton.StartEvent((int)SoundSystem.Voices.Confirm, "Back");
				m_state = State.LevelLoadout;
				break;
			}
			break;
			
		case State.OptionsScreen:
			switch(m_optionsScreen.GetResult()) {
			case OptionsScreen.Result.Play:
				if(m_loadoutScreen.GetUpgradesChanged()) {
					m_result = PauseScreenResult.Reset;
				} else {
					m_result = PauseScreenResult.ChangeVehicle;
				}
				m_optionsScreen.Hide();
				break;
				
			case OptionsScreen.Result.SetLanguage:
				m_optionsScreen.Hide();
				LanguageSelect.m_singleton.Show(true);
				m_state = State.SetLanguage;
				break;
				
			case OptionsScreen.Result.Credits:
				m_result = PauseScreenResult.Credits;
				m_optionsScreen.Hide();
				break;
				
			case OptionsScreen.Result.Back:
				m_optionsScreen.Hide();
				m_loadoutScreen.Show(null != m_GCDirectorSpeech, m_upgradesAllowed, false, m_bailoutAllowed, null, false);
				SoundSystem.m_singleton.StartEvent((int)SoundSystem.Voices.Confirm, "Back");
				m_state = State.LevelLoadout;
				break;
			}
			break;
			
		case State.DirectorsSpeech:
			// The speech sequence starts with the speech passed to Show, then walks the intro
			// cameras from the first one. For example, if cameras A, B and C have speeches only on
			// A and C, Next goes to A, then C, then back to the loadout.
			if(m_currentDirectorSpeech.GetNextPressed()) {
				SoundSystem.m_singleton.StartEvent((int)SoundSystem.Voices.Confirm, "Confirm");

				//get next one
				m_currentDirectorSpeech.Hide();
				if(m_currentDirectorSpeech == m_GCDirectorSpeech) {
					m_currentIntroCamera = CameraController.m_sSingleton.GetFirstIntroCamera();
				} else {
					m_currentIntroCamera = m_currentIntroCamera.GetNextIntroCamera();
				}
				
				//any there?
				if(m_currentIntroCamera) {
					//get the director speech
					m_currentDirectorSpeech = m_currentIntroCamera.GetDirectorSpeech();
					
					//if there are director speeches but none on this camera...
					while(null == m_currentDirectorSpeech && null != m_currentIntroCamera) {
						//get the next camera and it's director speech
						m_currentIntroCamera = m_currentIntroCamera.GetNextIntroCamera();
						if(m_currentIntroCamera) {
							m_currentDirectorSpeech = m_currentIntroCamera.GetDirectorSpeech();
						}
					}
		
					if(m_currentDirectorSpeech) {
						m_currentDirectorSpeech.Show(true, true);
						break;
					}
				}
				
				// When no speech is left, the loadout comes back with its first flag forced true.
				m_loadoutScreen.Show(true, m_upgradesAllowed, false, m_bailoutAllowed, null, false);
				m_state = State.LevelLoadout;
			}
			break;
			
		case State.SetLanguage:
			// After a language is picked, the options screen is shown again rather than the
			// loadout.
			if(LanguageSelect.m_singleton.IsDone()) {
				LanguageSelect.m_singleton.Hide();
				m_optionsScreen.Show();
				m_state = State.OptionsScreen;
			}
			break;
		}
	}
	
	//show
	public void Show(DirectorSpeech directorSpeech, bool vehicleButtons, bool upgradesAllowed, bool bailoutAllowed, LoadingScreen.VehicleDef vehicleDef, bool goToBailout) {
		// These flags are kept so that every later return to the loadout uses the same settings.
		m_GCDirectorSpeech = directorSpeech;
		m_vehicleButtons = vehicleButtons;
		m_upgradesAllowed = upgradesAllowed;
		m_bailoutAllowed = bailoutAllowed;
		m_result = PauseScreenResult.None;
		m_state = State.LevelLoadout;
		// Only this call passes true as the third argument; the returns from other screens pass
		// false.
		m_loadoutScreen.Show(null != directorSpeech, upgradesAllowed, true, bailoutAllowed, vehicleDef, goToBailout);
	}
	
	//get the result
	public PauseScreenResult GetResult() {
		return m_result;
	}
	
	public bool ShouldShowVehicleButtons() {
		// Vehicle buttons show only when enabled and while the loadout is the current screen.
		return m_vehicleButtons && State.LevelLoadout == m_state;
	}
	
	public void ExplodeVehicle() {
		m_result = PauseScreenResult.ExplodeVehicle;
		m_loadoutScreen.Hide();
	}

	public void DamageVehicle() {
		m_result = PauseScreenResult.DamageVehicle;
		m_loadoutScreen.Hide();
	}
}
