/*
 * Runs an options menu as a per-frame state machine, and adds a button type that tints its sprite
 * grey while pressed. In the Idle and toggle states, Update clears and polls every control. A
 * press either sets a Result for the owner to read with GetResult, or starts a sub-flow that
 * Update then drives over later frames: the clapper and out animations before Play, waiting on a
 * store restore, the reward display after a first social or rate tap, or a toggle interaction.
 * Once a Result is set, Update does nothing until Show resets it. Init must provide the
 * RewardScreen before any reward flow starts.
 */
using UnityEngine;

public class OptionsScreenDebug : MonoBehaviour {}

public class OptionButton : GUIButton {
	private tk2dSprite		m_sprite;
	
	protected override void Awake () {
		base.Awake();
	
		m_sprite = GetComponent<tk2dSprite>();
	}
	
	/// <summary>
	/// LateUpdate runs after every Update of the frame, and sets the sprite colour each frame from
	/// IsPressed: grey while pressed, white otherwise.
	/// </summary>
	private void LateUpdate() {
		if(IsPressed()) {
			m_sprite.color = Color.grey;
		} else {
			m_sprite.color = Color.white;
		}
	}
}

/// <summary>
/// The attribute makes Unity add a NonPausingAnimation, which Awake fetches to play the
/// "LoadoutOut" animation.
/// </summary>
[RequireComponent(typeof(NonPausingAnimation))]
public class OptionsScreen : GUIScreen {

	/// <summary>
	/// None means the screen is still running; any other value is final until the next Show.
	/// </summary>
	public enum Result {
		None,
		Back,
		Play,
		SetLanguage,
		Credits
	}

	public GUIButton			m_playButton;
	public GUIButton			m_backButton;
	public GUIButton			m_feedbackButton;		  //feedback
	public OptionButton			m_rateUsButton;			  //rate us
	public OptionButton			m_creditsButton;
	public OptionButton			m_facebookButton;
	public OptionButton			m_twitterButton;
	public OptionButton			m_obdeliaButton;
	public OptionButton			m_restoreIAPButton;          //restore IAP
	public GUIButton			m_privacyPolicyButton;
	public GUIButton			m_langButton;
	public GUIToggle			m_soundToggle;
	public GUIToggle			m_speedToggle;
	public NonPausingAnimation	m_clapperAnimation;
	public GUIBlackBars			m_blackBars;
	
	public VehicleSelect		m_vehicleSelect;

	private GameObject			m_gameObject;
	private Transform			m_transform;
	private NonPausingAnimation m_nonPausingAnimation;

	private Result				m_result = Result.None;
	
	/// <summary>
	/// Idle, SoundToggle and SpeedToggle share the default branch of Update, so buttons stay live
	/// while a toggle is moving. The other states each wait on one outside event.
	/// </summary>
	private enum State {
		Idle,
		WaitingForRestoreResult,
		WaitingForRestoreValidations,
		SoundToggle,
		SpeedToggle,
		WaitingForRewards,
		Rewards,
		ShuttingClapper,
		AnimatingOut
	}
	
	private State				m_state = State.Idle;
	private RewardScreen		m_rewardScreen;
	/// <summary>
	/// Recorded before the caddy is unlocked and passed to ShowRateUsReward, so the reward screen
	/// can tell a new unlock from one the player already had.
	/// </summary>
	private bool				m_alreadyHaveCaddy;

	/// <summary>
	/// Missing references are logged but not fatal; the first use of a missing one will fail later
	/// instead.
	/// </summary>
	protected override void Awake() {
		base.Awake();

		if(null == m_playButton) 				Debug.LogError("Missing Play Button!");
		if(null == m_backButton) 				Debug.LogError("Missing Back Button!");
		if(null == m_feedbackButton) 			Debug.LogError("Missing Feedback Button!");
		if(null == m_rateUsButton) 				Debug.LogError("Missing Rate Us Button!");
		if(null == m_creditsButton) 			Debug.LogError("Missing Credits Button!");
		if(null == m_facebookButton) 			Debug.LogError("Missing Facebook Button!");
		if(null == m_twitterButton) 			Debug.LogError("Missing Twitter Button!");
		if(null == m_obdeliaButton) 				Debug.LogError("Missing OBDELIA Button!");
		if(null == m_restoreIAPButton) 			Debug.LogError("Missing Restore IAP Button!");
		if(null == m_privacyPolicyButton) 		Debug.LogError("Missing Privacy Policy Button!");
		if(null == m_langButton) 				Debug.LogError("Missing Language Button!");
		if(null == m_soundToggle) 				Debug.LogError("Missing Sound Toggle!");
		if(null == m_speedToggle) 				Debug.LogError("Missing Speed Toggle!");
		if(null == m_blackBars)	 				Debug.LogError("Missing Black Bars!");
		if(null == m_vehicleSelect)				Debug.LogError("Missing Vehicle Select!");
		
		m_gameObject = gameObject;
		m_transform = transform;
		m_nonPausingAnimation = GetComponent<NonPausingAnimation>();
		if(null == m_nonPausingAnimation) Debug.LogError("Missing NonPausingAnimation!");
	}
	
	private void Update() {
		// Freezes input and flows once a result is set, so the owner sees a stable value.
		if(Result.None != m_result) return;
		
		switch(m_state) {
		
		case State.WaitingForRestoreResult: {
			StoreManager sm = StoreManager.m_singleton;
			// Any other store state just keeps waiting on later frames.
			switch(sm.GetState()) {
			case StoreManager.State.RestoreFinished:
				m_state = State.WaitingForRestoreValidations;
				break;

			case StoreManager.State.RestoreFailed:
				m_state = State.Idle;
				// Unsubscribes before returning to Idle so later restore events don't reach this
				// screen.
				StoreManager.m_restoreIAPEvent -= RestorePurchaseSuccessful;
				StoreManager.m_singleton.ClearRestoreResult();
				Utils.HideActivityView();
				Utils.ShowErrorMessage("RESTORE_FAIL", null);
				break;
			}
			break;
		}
				
		case State.WaitingForRestoreValidations: {
			StoreManager sm = StoreManager.m_singleton;
			// Restored products arrive through RestorePurchaseSuccessful while this state waits;
			// the activity view stays up until no validations are pending.
			if(sm.NoValidationsPending()) {
				m_state = State.Idle;
				StoreManager.m_restoreIAPEvent -= RestorePurchaseSuccessful;
				StoreManager.m_singleton.ClearRestoreResult();
				Utils.HideActivityView();
			}
			break;
		}
		
		case State.WaitingForRewards:
			//until we're in completely
			if(!m_blackBars.AreIn()) break;
			m_state = State.Rewards;
			m_rewardScreen.ShowRateUsReward(m_alreadyHaveCaddy);
			break;
				
		// The menu's children stay disabled until the reward screen reports it is done, then all
		// of them are turned back on.
		case State.Rewards:
			if(!m_rewardScreen.IsDone()) break;
			
			m_state = State.Idle;
			m_rewardScreen.Hide();
			m_blackBars.Hide();
			for(int i = 0; i < m_transform.childCount; ++i) m_transform.GetChild(i).gameObject.SetActive(true);
			break;
		
		case State.ShuttingClapper:
			// Play is delayed until the clapper has shut, and then again until the out animation
			// finishes, so the result follows both animations.
			if(m_clapperAnimation.IsPlaying("ClapperShut")) break;
			m_state = State.AnimatingOut;
			m_nonPausingAnimation.Play("LoadoutOut");

			SoundSystem ss = SoundSystem.m_singleton;
			ss.StartEvent((int)SoundSystem.Voices.Confirm, "Clapper");
			ss.StartEvent((int)SoundSystem.Voices.Confirm, "Swoosh");
			break;
			
		case State.AnimatingOut:
			if(m_nonPausingAnimation.IsPlaying("LoadoutOut")) break;
			m_result = Result.Play;
			break;
			
		// Clear is called on every control each frame before any of them is polled.
		default:
			m_playButton.Clear();
			m_backButton.Clear();
			m_feedbackButton.Clear();
			m_rateUsButton.Clear();
			m_creditsButton.Clear();
			m_facebookButton.Clear();
			m_twitterButton.Clear();
			m_obdeliaButton.Clear();
			m_restoreIAPButton.Clear();
			m_privacyPolicyButton.Clear();
			m_langButton.Clear();
			m_soundToggle.Clear();
			m_speedToggle.Clear();
	
			UpdateButtonStates();
	
			// Only the first just-pressed button in this order is handled in a frame. Branches
			// that end in break skip the toggle handling below; the feedback, rate, social,
			// OBDELIA and privacy branches fall through to it.
			if(m_playButton.IsJustPressed()) {
				m_state = State.ShuttingClapper;
				m_clapperAnimation.Play("ClapperShut");
				break;
				
			} else if(m_backButton.IsJustPressed() || Utils.IsBackPressed()) {
				m_result = Result.Back;
				break;
				
			} else if(m_feedbackButton.IsJustPressed()) {
				// The returned flag goes straight to analytics along with the tap.
				bool newOneTime = SaveGame.m_singleton.m_saveGameData.SetFeedbackTapped();
				Analytics.TappedFeedback(newOneTime);

				SoundSystem.m_singleton.StartEvent((int)SoundSystem.Voices.Confirm, "Confirm");
				Utils.ShowEmailComposer("feedback@studio.example", Language.Get("OPTIONS_EMAIL_SUBJECT"), Language.Get("OPTIONS_EMAIL_BODY"), false);

			} else if(m_rateUsButton.IsJustPressed()) {
				SaveGameData sgd = SaveGame.m_singleton.m_saveGameData;
				bool newOneTime = sgd.SetRateUsTapped();
				Analytics.TappedRateUs(newOneTime);

				//unlock caddy
				m_alreadyHaveCaddy = sgd.IsVehicleOwned("Caddy");
				if(!m_alreadyHaveCaddy) sgd.UnlockVehicle("Caddy");

				//rate us
				Application.OpenURL(Utils.GetRateUsURL());
				// Only a first-time tap grants 2500 credits and saves. It then waits for the black
				// bars to finish animating in, and disables the menu's children so only the bars
				// and the reward screen show.
				if(newOneTime) {
					int rewards = 2500;
					sgd.GiveCredits(rewards);
					SaveGame.m_singleton.TriggerSave(false, Application.loadedLevelName);

					//black bars
					m_state = State.WaitingForRewards;
					m_blackBars.AnimateIn();
					m_gameObject.SetActive(true);
					for(int i = 0; i < m_transform.childCount; ++i) m_transform.GetChild(i).gameObject.SetActive(false);
				}

			} else if(m_facebookButton.IsJustPressed()) {
				// Same flow as rate us, but opens a web page and records a Facebook view.
				SaveGameData sgd = SaveGame.m_singleton.m_saveGameData;
				bool newOneTime = sgd.SetFBViewed();
				Analytics.ViewFB(newOneTime);

				//unlock caddy
				m_alreadyHaveCaddy = sgd.IsVehicleOwned("Caddy");
				if(!m_alreadyHaveCaddy) sgd.UnlockVehicle("Caddy");

				//show web page
				Utils.ShowWebPage("http://studio.example/StuntStar/FB");
				if(newOneTime) {
					int rewards = 2500;
					sgd.GiveCredits(rewards);
					SaveGame.m_singleton.TriggerSave(false, Application.loadedLevelName);

					//black bars
					m_state = State.WaitingForRewards;
					m_blackBars.AnimateIn();
					m_gameObject.SetActive(true);
					for(int i = 0; i < m_transform.childCount; ++i) m_transform.GetChild(i).gameObject.SetActive(false);
				}

			} else if(m_twitterButton.IsJustPressed()) {
				// Same flow as rate us, for a Twitter view.
				SaveGameData sgd = SaveGame.m_singleton.m_saveGameData;
				bool newOneTime = sgd.SetTwitterViewed();
				Analytics.ViewTwitter(newOneTime);

				//unlock caddy
				m_alreadyHaveCaddy = sgd.IsVehicleOwned("Caddy");
				if(!m_alreadyHaveCaddy) sgd.UnlockVehicle("Caddy");

				//show web page
				Utils.ShowWebPage("http://studio.example/StuntStar/Twitter");
				if(newOneTime) {
					int rewards = 2500;
					sgd.GiveCredits(rewards);
					SaveGame.m_singleton.TriggerSave(false, Application.loadedLevelName);

					//black bars
					m_state = State.WaitingForRewards;
					m_blackBars.AnimateIn();
					m_gameObject.SetActive(true);
					for(int i = 0; i < m_transform.childCount; ++i) m_transform.GetChild(i).gameObject.SetActive(false);
				}

			} else if(m_obdeliaButton.IsJustPressed()) {
				// Records and opens the page, with no caddy unlock or reward.
				bool newOneTime = SaveGame.m_singleton.m_saveGameData.SetOBDELIAWebPageViewed();
				Analytics.ViewOBDELIAWebPage(newOneTime);

				Utils.ShowWebPage("http://studio.example/StuntStar/OBDELIA");
				
			} else if(m_restoreIAPButton.IsJustPressed()) {
				SoundSystem.m_singleton.StartEvent((int)SoundSystem.Voices.Confirm, "Confirm");
			
				// Subscribing before the restore starts catches products reported during it. If
				// the request cannot start, the handler is removed again and an error is shown.
				StoreManager.m_restoreIAPEvent += RestorePurchaseSuccessful;
				if(StoreManager.m_singleton.RestoreCompletedTransactions()) {
					m_state = State.WaitingForRestoreResult;
					Utils.ShowBezelActivityViewWithLabel("BUY_CONTACTING_STORE");
				} else {
					StoreManager.m_restoreIAPEvent -= RestorePurchaseSuccessful;
					Utils.ShowErrorMessage("RESTORE_FAIL", null);
				}
				break;
				
			} else if(m_privacyPolicyButton.IsJustPressed()) {
				Application.OpenURL("http://studio.example/StuntStar/PrivacyPolicy");

			} else if(m_langButton.IsJustPressed()) {
				SoundSystem.m_singleton.StartEvent((int)SoundSystem.Voices.Confirm, "Confirm");
				m_result = Result.SetLanguage;
				break;
				
			} else if(m_creditsButton.IsJustPressed()) {
				m_result = Result.Credits;
				break;
			}
			
			// Handles the two toggles one at a time: the state holds on the toggle being moved
			// until IsFinishedInteracting, so the other toggle is ignored until then.
			switch(m_state) {
			
			case State.Idle:
				if(m_soundToggle.IsJustPressed()) {
					m_soundToggle.SetInteracting(true);
					m_state = State.SoundToggle;
				} else if(m_speedToggle.IsJustPressed()) {
					m_speedToggle.SetInteracting(true);
					m_state = State.SpeedToggle;
				}
				break;

			case State.SoundToggle:
				if(m_soundToggle.IsFinishedInteracting()) {
					m_soundToggle.SetInteracting(false);
					m_state = State.Idle;
				}
				break;
				
			case State.SpeedToggle:
				if(m_speedToggle.IsFinishedInteracting()) {
					m_speedToggle.SetInteracting(false);
					m_state = State.Idle;
				}
				break;
			}
			
			break;
		}
	}
	
	public void Init(RewardScreen rewardScreen) {
		m_rewardScreen = rewardScreen;
	}
	
	/// <summary>
	/// Resets result and state, and snaps both animations to their first frame so the next clapper
	/// shut and out animation play from the start.
	/// </summary>
	public void Show() {
		m_result = Result.None;
		m_state = State.Idle;
		m_gameObject.SetActive(true);
		m_nonPausingAnimation.SetFirstFrame("LoadoutOut");
		m_clapperAnimation.SetFirstFrame("ClapperShut");
	}
	
	/// <summary>
	/// Forces Idle, dropping any wait in progress, and hides both toggles before the object is
	/// deactivated.
	/// </summary>
	public void Hide() {
		m_state = State.Idle;
		m_soundToggle.Hide();
		m_speedToggle.Hide();
		m_gameObject.SetActive(false);
	}
	
	public Result GetResult() {
		return m_result;
	}

	/// <summary>
	/// Acts only on the "sponsored" and "bailout" products. The upgrade name is the id with its
	/// first letter capitalised, so "bailout" becomes "Bailout". A restore for an upgrade that is
	/// already unlocked changes nothing.
	/// </summary>
	private void RestorePurchaseSuccessful(string productId) {
		if(productId == "sponsored" || productId == "bailout") {
			string upgrade = char.ToUpper(productId[0]) + productId.Substring(1);
			
			SaveGameData sgd = SaveGame.m_singleton.m_saveGameData;
			if(sgd.IsUpgradeLocked(upgrade)) {
				sgd.BuyUpgrade(upgrade);
				sgd.SetMadeIAP();
				// The selected vehicle's name is passed to the achievement check after the upgrade
				// is bought.
				string selectedVehicle = m_vehicleSelect.GetSelectedVehicleDef().m_vehicleName;
				LoadingScreen.m_singleton.UpdateAllDoneAchievement(selectedVehicle);
				SaveGame.m_singleton.TriggerSave(false, Application.loadedLevelName);
				SoundSystem.m_singleton.StartEvent((int)SoundSystem.Voices.Confirm, "Purchase");
			}
		}
	}
}
