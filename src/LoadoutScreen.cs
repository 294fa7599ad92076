/*
 * Runs the loadout menu shown before play as a per-frame state machine. Update first advances the
 * animation states, then polls the vehicle selector, the upgrade panel and the buttons while in
 * Normal, and then polls whichever dialog is open: buy vehicle, buy upgrade, one-off upgrade,
 * in-app purchase upgrade, credits, free credits, help or quit. Show resets the outcome and
 * chooses the starting state. GetResult reports None until Update sets an outcome. Purchases
 * change credits and upgrades through the SaveGame singleton. Hide stores the selected vehicle
 * index so that a later Show that is not the first activation can restore it.
 */
using UnityEngine;

//############################################################################

[RequireComponent(typeof(NonPausingAnimation))]
public class LoadoutScreen : GUIScreen
{
	//============================

	public BuyVehicleScreen m_buyVehicleScreen;
	/// <summary>
	/// The dialogs below are shown and hidden only by this class. Each one stays open until its
	/// GetResult or IsDone reports an outcome, which Update polls every frame.
	/// </summary>
	public BuyUpgradeScreen m_buyUpgradeScreen;
	public BuyOneOffUpgradeScreen m_buyOneOffUpgradeScreen;
	public BuyIAPUpgradeScreen m_buyIAPUpgradeScreen;
	public FreeCreditsScreen m_freeCreditsScreen;
	public HelpScreen m_helpScreen;
	public QuitScreen m_quitScreen;
	public BuyCreditsScreen m_buyCreditsScreen;

	/// <summary>
	/// The play button starts the clapper-shut and outro sequence instead of setting a result at
	/// once.
	/// </summary>
	public FlashingButton m_playButton;
	public GUIButton m_backButton;
	public GUIButton m_optionsButton;
	public GUIButton m_directorButton;
	public GUIButton m_helpButton;
	public GUIButton m_buyCreditsButton;
	public VehicleSelect m_vehicleSelect;
	public VehicleUpgrade m_vehicleUpgrade;
	public ObjectivesDisplay m_objectivesDisplay;
	public TextMesh m_credits;

	/// <summary>
	/// Separate from m_nonPausingAnimation. It plays the "ClapperShut" clip that must finish before
	/// the "LoadoutOut" clip starts.
	/// </summary>
	public NonPausingAnimation m_clapperAnimation;

	/// <summary>
	/// Toggled together with the main buttons by HideButtons and ShowButtons, so it is off while
	/// any dialog is open.
	/// </summary>
	public GameObject m_loadoutOffScreenCameraGO;

	//============================

	private GameObject m_gameObject;
	private GameObject m_backButtonGO;
	private GameObject m_playButtonGO;
	private GameObject m_optionsButtonGO;
	private GameObject m_directorButtonGO;
	private GameObject m_helpButtonGO;
	private GameObject m_buyCreditsButtonGO;
	private GameObject m_vehicleUpgradeGO;
	private NonPausingAnimation m_nonPausingAnimation;

	//============================

	public enum Result
	{
		None,
		Back,
		Options,
		Play,
		Reset,
		Director,
		Quit
	};
	private Result m_result;

	/// <summary>
	/// The Buy*For* states record which purchase ran out of funds, so that leaving the credits
	/// screen returns to that same dialog. BuyIAPUpgradeFromBuyCredits marks a sponsor offer
	/// reached from a credits screen, and its Cancel goes back to the general BuyCredits state.
	/// </summary>
	private enum State
	{
		AnimatingIn,
		Normal,
		BuyVehicle,
		BuyUpgrade,
		BuyOneOffUpgrade,
		BuyIAPUpgrade,
		BuyIAPUpgradeFromBuyCredits,
		FreeCredits,
		Help,
		QuitConfirmation,
		BuyCredits,
		BuyCreditsForVehicle,
		BuyCreditsForUpgrade,
		BuyCreditsForOneOffUpgrade,
		ShuttingClapper,
		AnimatingOut
	};
	/// <summary>
	/// Show always overwrites this, with AnimatingIn on first activation and Normal otherwise.
	/// ShowBackground then replaces it with FreeCredits.
	/// </summary>
	private State m_state = State.Normal;

	/// <summary>
	/// Written by Hide and read by Show when it is not the first activation. For example, Hide with
	/// index 2 selected means the next Show calls Select(2).
	/// </summary>
	int m_lastVehicleSelected = 0;

	/// <summary>
	/// Kept so that ShowButtons re-enables the director button only when it was allowed, and so
	/// that ShowBackground can repeat the last Show arguments.
	/// </summary>
	bool m_directorButtonEnabled = false;
	bool m_upgradesEnabled = false;

	bool m_bailoutAllowed = false;

	/// <summary>
	/// Read when the intro animation ends. If it is set, the "Bailout" upgrade dialog opens instead
	/// of the Normal state.
	/// </summary>
	bool m_goToBailout = false;


	//============================

	protected override void Awake ()
	{
		// Runs the GUIScreen setup before caching. The null checks below only log errors and do
		// not stop initialisation.
		base.Awake ();

		m_gameObject = gameObject;
		m_playButtonGO = m_playButton.gameObject;
		m_backButtonGO = m_backButton.gameObject;
		m_optionsButtonGO = m_optionsButton.gameObject;
		m_directorButtonGO = m_directorButton.gameObject;
		m_helpButtonGO = m_helpButton.gameObject;
		m_buyCreditsButtonGO = m_buyCreditsButton.gameObject;
		m_vehicleUpgradeGO = m_vehicleUpgrade.gameObject;
		m_nonPausingAnimation = GetComponent<NonPausingAnimation> ();

		if (null == m_nonPausingAnimation)
		{
			Debug.LogError ("Missing NonPausingAnimation!");
		}

		if (null == m_playButton)
		{
			Debug.LogError ("Missing Play Button!");
		}

		if (null == m_backButton)
		{
			Debug.LogError ("Missing Back Button!");
		}

		if (null == m_optionsButton)
		{
			Debug.LogError ("Missing Options Button!");
		}

		if (null == m_directorButton)
		{
			Debug.LogError ("Missing Director Button!");
		}

		if (null == m_helpButton)
		{
			Debug.LogError ("Missing Help Button!");
		}

		if (null == m_buyCreditsButton)
		{
			Debug.LogError ("Missing Buy Credits Button!");
		}
		
		if (null == m_vehicleSelect)
		{
			Debug.LogError ("Missing Vehicle Select!");
		}

		if (null == m_objectivesDisplay)
		{
			Debug.LogError ("Missing Objectives Display!");
		}
	}

	//---------------------------------------------------------------

	void Update ()
	{
		// If result set, early exit, no more updating.
		if (Result.None != m_result)
		{
			return;
		}

		// Gamebot gets one free car, chooses a random car for us and returns result
		if (LoadingScreen.m_singleton.IsGamebotActive())
		{
			m_vehicleSelect.ChooseRandomVehicle();
			m_result = Result.Play;
			return;
		}

		switch (m_state)
		{
		case State.AnimatingIn:
		{
			// Waits for the intro clip to finish before accepting input, so the Normal block below
			// cannot act until then.
			if (false == m_nonPausingAnimation.IsPlaying ("LoadoutIn"))
			{
				if (m_goToBailout)
				{
					LoadingScreen.UpgradeDef upgradeDef = LoadingScreen.m_singleton.GetUpgradeDef("Bailout");
					// Makes the bailout upgrade the panel's pending purchase, so that a later Buy
					// of the IAP dialog rewards this upgrade.
					m_vehicleUpgrade.SetBuyUpgrade(upgradeDef);

					m_buyIAPUpgradeScreen.Show(upgradeDef, true);
					m_state = State.BuyIAPUpgrade;
				}
				else
				{
					m_state = State.Normal;
				}
			}
		}
		break;

		case State.ShuttingClapper:
		{
			// The outro starts only after the clapper has fully shut. These two steps run in
			// sequence across frames.
			if (false == m_clapperAnimation.IsPlaying ("ClapperShut"))
			{
				// Now out!
				m_state = State.AnimatingOut;
				m_nonPausingAnimation.Play ("LoadoutOut");

				SoundSystem soundSystem = SoundSystem.m_singleton;
				soundSystem.StartEvent (3, "Clapper");
				soundSystem.StartEvent (3, "Swoosh");
			}
		}
		break;

		case State.AnimatingOut:
		{
			if (false == m_nonPausingAnimation.IsPlaying ("LoadoutOut"))
			{
				// Chooses Reset when purchases changed upgrades during this visit, and Play
				// otherwise.
				if (m_vehicleUpgrade.HasUpgradesChanged())
				{
					m_result = Result.Reset;
				}
				else
				{
					m_result = Result.Play;
				}
			}
		}
		break;
		}

		// Normal state: handle selection results and buttons
		if (State.Normal == m_state)
		{
			// The vehicle selector is checked before the upgrade panel, so if both report a
			// result, the vehicle dialog wins. The other panel is paused while a dialog is open.
			if (VehicleSelect.Result.Buy == m_vehicleSelect.GetResult ())
			{
				// Pop buy vehicle screen
				HideButtons ();
				m_buyVehicleScreen.Show (m_vehicleSelect.GetBuyVehicleDef (), true);
				m_vehicleUpgrade.SetPaused ();
				m_state = State.BuyVehicle;
			}
			else if (VehicleSelect.Result.Info == m_vehicleSelect.GetResult ())
			{
				// Pop buy vehicle screen in "info" mode (no buy button)
				HideButtons ();
				m_buyVehicleScreen.Show (m_vehicleSelect.GetBuyVehicleDef (), false);
				m_vehicleUpgrade.SetPaused ();
				m_state = State.BuyVehicle;
			}
			else if (VehicleUpgrade.Result.Buy == m_vehicleUpgrade.GetResult ())
			{
				// Buy or show the upgrade

				HideButtons ();

				LoadingScreen.UpgradeDef upgradeDef = m_vehicleUpgrade.GetBuyUpgradeDef();

				// The upgrade kind picks the dialog. IAP is tested first, then one-off, and any
				// other upgrade goes to the regular screen, which takes an amount.
				if (upgradeDef.IsIAPUpgrade())
				{
					// IAP
					m_buyIAPUpgradeScreen.Show (upgradeDef, true);
					m_state = State.BuyIAPUpgrade;
				}
				else if (upgradeDef.IsOneOffUpgrade())
				{
					// One Off upgrades
					m_buyOneOffUpgradeScreen.Show (upgradeDef, true);
					m_state = State.BuyOneOffUpgrade;
				}
				else
				{
					// Regular upgrades
					m_buyUpgradeScreen.Show (upgradeDef);
					m_state = State.BuyUpgrade;
				}

				m_vehicleSelect.SetPaused ();
			}
			else if (VehicleUpgrade.Result.Info == m_vehicleUpgrade.GetResult ())
			{
				// Pop info screen in (no buy button).

				HideButtons ();

				LoadingScreen.UpgradeDef upgradeDef = m_vehicleUpgrade.GetBuyUpgradeDef();

				// Info mode only expects IAP or one-off upgrades. Any other kind is logged as an
				// error but still shown in the one-off dialog.
				if (upgradeDef.IsIAPUpgrade())
				{
					// IAP
					m_buyIAPUpgradeScreen.Show (upgradeDef, false);
					m_state = State.BuyIAPUpgrade;
				}
				else
				{
					// One Off upgrades
					if (false == upgradeDef.IsOneOffUpgrade())
					{
						Debug.LogError ("Upgrade isn't one off!");
					}
					m_buyOneOffUpgradeScreen.Show (upgradeDef, false);
					m_state = State.BuyOneOffUpgrade;
				}

				m_vehicleSelect.SetPaused ();
			}
			else
			{
				// Press flags are cleared before the inherited UpdateButtonStates refreshes them,
				// so IsJustPressed reflects only this frame.
				m_playButton.Clear ();
				m_backButton.Clear ();
				m_optionsButton.Clear ();
				m_directorButton.Clear ();
				m_helpButton.Clear ();
				m_buyCreditsButton.Clear ();

				UpdateButtonStates ();

				// The platform back key is handled like the play button and starts the outro. It
				// does not set Result.Back.
				if (m_playButton.IsJustPressed () || Utils.IsBackPressed())
				{
					m_state = State.ShuttingClapper;
					m_clapperAnimation.Play ("ClapperShut");
				}
				else if (m_backButton.IsJustPressed ())
				{
					m_result = Result.Back;
				}
				else if (m_optionsButton.IsJustPressed ())
				{
					m_result = Result.Options;
				}
				else if (m_directorButton.IsJustPressed ())
				{
					m_result = Result.Director;

					// Analytics
					bool tappedDirectorFirstTime = SaveGame.m_singleton.m_saveGameData.SetDirectorTapped();
					Analytics.TappedDirector(tappedDirectorFirstTime);
				}
				else if (m_helpButton.IsJustPressed ())
				{
					HideButtons ();
					m_helpScreen.Show ();
					m_vehicleSelect.SetPaused ();
					m_vehicleUpgrade.SetPaused ();
					m_state = State.Help;
					SoundSystem soundSystem = SoundSystem.m_singleton;
					soundSystem.StartEvent (3, "Confirm");
				}
				else if (m_buyCreditsButton.IsJustPressed())
				{
					HideButtons ();
					m_buyCreditsScreen.Show();
					m_vehicleSelect.SetPaused ();
					m_vehicleUpgrade.SetPaused ();
					m_state = State.BuyCredits;
					SoundSystem soundSystem = SoundSystem.m_singleton;
					soundSystem.StartEvent (3, "Confirm");
				}
			}
		}

		// Buy/Info Vehicle
		if (State.BuyVehicle == m_state)
		{
			switch (m_buyVehicleScreen.GetResult ())
			{
			// The vehicle dialog is swapped for the credits screen. State BuyCreditsForVehicle
			// makes both a purchase and a cancel reopen this same vehicle dialog.
			case BuyVehicleScreen.Result.InsufficientFunds:
			{
				m_buyVehicleScreen.Hide();
				m_buyCreditsScreen.Show();
				m_state = State.BuyCreditsForVehicle;
				SoundSystem soundSystem = SoundSystem.m_singleton;
				soundSystem.StartEvent (3, "Confirm");
			}
			break;

			case BuyVehicleScreen.Result.Buy:
			{
				ShowButtons ();
				m_buyVehicleScreen.Hide ();

				// Reward
				m_vehicleSelect.Buy ();
				m_vehicleUpgrade.ClearResult ();
				UpdateCreditsText();

				m_state = State.Normal;
				SoundSystem soundSystem = SoundSystem.m_singleton;
				soundSystem.StartEvent (3, "Purchase");
			}
			break;

			case BuyVehicleScreen.Result.Cancel:
			{
				ShowButtons ();
				m_buyVehicleScreen.Hide ();
				// Both child results are cleared so the Normal block starts from a cleared result
				// instead of re-reading the Buy or Info result that opened the dialog.
				m_vehicleSelect.ClearResult ();
				m_vehicleUpgrade.ClearResult ();
				m_state = State.Normal;
				SoundSystem soundSystem = SoundSystem.m_singleton;
				soundSystem.StartEvent (3, "Cancel");
			}
			break;
			}
		}

		// Buy Upgrade
		else if (State.BuyUpgrade == m_state)
		{
			switch (m_buyUpgradeScreen.GetResult ())
			{
			case BuyUpgradeScreen.Result.InsufficientFunds:
			{
				m_buyUpgradeScreen.Hide();
				m_buyCreditsScreen.Show();
				m_state = State.BuyCreditsForUpgrade;
				SoundSystem soundSystem = SoundSystem.m_singleton;
				soundSystem.StartEvent (3, "Confirm");
			}
			break;

			case BuyUpgradeScreen.Result.Buy:
			{
				ShowButtons ();
				m_buyUpgradeScreen.Hide ();

				// Reward
				m_vehicleUpgrade.Buy (m_buyUpgradeScreen.GetAmount (), m_buyUpgradeScreen.GetCost(), m_vehicleSelect.GetSelectedVehicleDef().m_vehicleName);
				m_vehicleSelect.ClearResult ();
				UpdateCreditsText();

				m_state = State.Normal;
				SoundSystem soundSystem = SoundSystem.m_singleton;
				soundSystem.StartEvent (3, "Purchase");
			}
			break;

			case BuyUpgradeScreen.Result.Cancel:
			{
				ShowButtons ();
				m_buyUpgradeScreen.Hide ();
				m_vehicleUpgrade.ClearResult ();
				m_vehicleSelect.ClearResult ();
				m_state = State.Normal;
				SoundSystem soundSystem = SoundSystem.m_singleton;
				soundSystem.StartEvent (3, "Cancel");
			}
			break;
			}
		}

		// Buy One Off Upgrade
		else if (State.BuyOneOffUpgrade == m_state)
		{
			switch (m_buyOneOffUpgradeScreen.GetResult ())
			{
			case BuyOneOffUpgradeScreen.Result.InsufficientFunds:
			{
				m_buyOneOffUpgradeScreen.Hide();
				m_buyCreditsScreen.Show();
				m_state = State.BuyCreditsForOneOffUpgrade;
				SoundSystem soundSystem = SoundSystem.m_singleton;
				soundSystem.StartEvent (3, "Confirm");
			}
			break;

			case BuyOneOffUpgradeScreen.Result.Buy:
			{
				ShowButtons ();
				m_buyOneOffUpgradeScreen.Hide ();

				// Reward
				m_vehicleUpgrade.Buy (1, m_buyOneOffUpgradeScreen.GetCost(), m_vehicleSelect.GetSelectedVehicleDef().m_vehicleName);
				m_vehicleSelect.ClearResult ();
				UpdateCreditsText();

				m_state = State.Normal;
				SoundSystem soundSystem = SoundSystem.m_singleton;
				soundSystem.StartEvent (3, "Purchase");
			}
			break;

			case BuyOneOffUpgradeScreen.Result.Cancel:
			{
				ShowButtons ();
				m_buyOneOffUpgradeScreen.Hide ();
				m_vehicleUpgrade.ClearResult ();
				m_vehicleSelect.ClearResult ();
				m_state = State.Normal;
				SoundSystem soundSystem = SoundSystem.m_singleton;
				soundSystem.StartEvent (3, "Cancel");
			}
			break;
			}
		}

		// Buy IAP Upgrade
		else if ((State.BuyIAPUpgrade == m_state) || (State.BuyIAPUpgradeFromBuyCredits == m_state))
		{
			switch (m_buyIAPUpgradeScreen.GetResult ())
			{
			case BuyIAPUpgradeScreen.Result.Buy:
			{
				ShowButtons ();
				m_buyIAPUpgradeScreen.Hide ();

				// Reward
				m_vehicleUpgrade.Buy (1, 0, m_vehicleSelect.GetSelectedVehicleDef().m_vehicleName);
				SaveGame.m_singleton.TriggerSave(false, Application.loadedLevelName);
				m_vehicleSelect.ClearResult ();

				m_state = State.Normal;
				SoundSystem soundSystem = SoundSystem.m_singleton;
				soundSystem.StartEvent (3, "Purchase");
			}
			break;

			case BuyIAPUpgradeScreen.Result.Cancel:
			{
				m_buyIAPUpgradeScreen.Hide ();

				SoundSystem soundSystem = SoundSystem.m_singleton;
				soundSystem.StartEvent (3, "Cancel");

				// Was the IAP approach from the loadout screen (versus the buy credits screen)?
				if (State.BuyIAPUpgrade == m_state)
				{
					ShowButtons ();
					m_vehicleUpgrade.ClearResult ();
					m_vehicleSelect.ClearResult ();
					m_state = State.Normal;
				}
				else // accessed via buy credits screen - this calls the buy credit screen to favor just ugprade workflow
				{
					// The buttons stay hidden, and the selector and upgrades are paused again,
					// because another dialog is replacing this one.
					m_buyCreditsScreen.Show();

					m_vehicleSelect.SetPaused ();
					m_vehicleUpgrade.SetPaused ();
					m_state = State.BuyCredits;
				}
			}
			break;
			}
		}

		// Free Credits
		else if (State.FreeCredits == m_state)
		{
			// The free-credits screen has no result enum. It only reports completion, after which
			// the game is saved before returning to Normal.
			if (m_freeCreditsScreen.IsDone ())
			{
				ShowButtons ();
				m_freeCreditsScreen.Hide ();

				SaveGame.m_singleton.TriggerSave(false, Application.loadedLevelName);
				m_vehicleUpgrade.ClearResult ();
				m_vehicleSelect.ClearResult ();

				m_state = State.Normal;
				SoundSystem soundSystem = SoundSystem.m_singleton;
				soundSystem.StartEvent (3, "Cancel");
			}
		}

		// Buy Credits
		else if (State.BuyCredits == m_state)
		{
			switch (m_buyCreditsScreen.GetResult ())
			{
			case BuyCreditsScreen.Result.Buy:
			{
				m_buyCreditsScreen.Hide ();
				// Credits are granted before the buttons come back, so the label already shows the
				// new total.
				BuyCredits();
				ShowButtons ();
				m_vehicleSelect.ClearResult ();
				m_vehicleUpgrade.ClearResult();
				m_state = State.Normal;
			}
			break;

			case BuyCreditsScreen.Result.Sponsor:
			{
				m_buyCreditsScreen.Hide();
				// A sponsor offer is handled as the "Sponsored" in-app purchase upgrade, so its
				// Buy path grants it through the upgrade panel.
				LoadingScreen.UpgradeDef upgradeDef = LoadingScreen.m_singleton.GetUpgradeDef("Sponsored");
				m_vehicleUpgrade.SetBuyUpgrade(upgradeDef);
				m_buyIAPUpgradeScreen.Show(upgradeDef, true);
				m_state = State.BuyIAPUpgradeFromBuyCredits;
			}
			break;

			case BuyCreditsScreen.Result.FreeCredits:
			{
				m_buyCreditsScreen.Hide ();
				m_freeCreditsScreen.Show ();
				m_state = State.FreeCredits;
			}
			break;

			case BuyCreditsScreen.Result.Cancel:
			{
				ShowButtons ();
				m_buyCreditsScreen.Hide ();
				m_vehicleSelect.ClearResult ();
				m_vehicleUpgrade.ClearResult ();
				m_state = State.Normal;
				SoundSystem soundSystem = SoundSystem.m_singleton;
				soundSystem.StartEvent (3, "Cancel");
			}
			break;
			}
		}

		// Buy Credits For Vehicle
		else if (State.BuyCreditsForVehicle == m_state)
		{
			switch (m_buyCreditsScreen.GetResult ())
			{
			case BuyCreditsScreen.Result.Buy:
			{
				m_buyCreditsScreen.Hide ();
				// After buying credits, the vehicle dialog that lacked funds is reopened so the
				// purchase can be retried.
				BuyCredits();

				m_buyVehicleScreen.Show (m_vehicleSelect.GetBuyVehicleDef (), true);

				m_state = State.BuyVehicle;
			}
			break;

			case BuyCreditsScreen.Result.Sponsor:
			{
				m_buyCreditsScreen.Hide();
				LoadingScreen.UpgradeDef upgradeDef = LoadingScreen.m_singleton.GetUpgradeDef("Sponsored");
				m_vehicleUpgrade.SetBuyUpgrade(upgradeDef);
				m_buyIAPUpgradeScreen.Show(upgradeDef, true);
				m_state = State.BuyIAPUpgradeFromBuyCredits;
			}
			break;

			case BuyCreditsScreen.Result.FreeCredits:
			{
				m_buyCreditsScreen.Hide();
				m_freeCreditsScreen.Show();
				m_state = State.FreeCredits;
			}
			break;

			case BuyCreditsScreen.Result.Cancel:
			{
				m_buyCreditsScreen.Hide ();
				// Cancelling the credits screen also returns to the vehicle dialog and not to
				// Normal.
				m_buyVehicleScreen.Show (m_vehicleSelect.GetBuyVehicleDef (), true);
				m_state = State.BuyVehicle;
				SoundSystem soundSystem = SoundSystem.m_singleton;
				soundSystem.StartEvent (3, "Cancel");
			}
			break;
			}
		}

		// Buy Credits For Upgrade
		else if (State.BuyCreditsForUpgrade == m_state)
		{
			switch (m_buyCreditsScreen.GetResult ())
			{
			case BuyCreditsScreen.Result.Buy:
			{
				m_buyCreditsScreen.Hide ();
				BuyCredits();

				// The upgrade definition is still held by the upgrade panel, so the same upgrade
				// reopens in the regular dialog.
				m_buyUpgradeScreen.Show (m_vehicleUpgrade.GetBuyUpgradeDef ());
				m_state = State.BuyUpgrade;
			}
			break;

			case BuyCreditsScreen.Result.Sponsor:
			{
				m_buyCreditsScreen.Hide();
				LoadingScreen.UpgradeDef upgradeDef = LoadingScreen.m_singleton.GetUpgradeDef("Sponsored");
				m_vehicleUpgrade.SetBuyUpgrade(upgradeDef);
				m_buyIAPUpgradeScreen.Show(upgradeDef, true);
				m_state = State.BuyIAPUpgradeFromBuyCredits;
			}
			break;

			case BuyCreditsScreen.Result.FreeCredits:
			{
				m_buyCreditsScreen.Hide();
				m_freeCreditsScreen.Show();
				m_state = State.FreeCredits;
			}
			break;

			case BuyCreditsScreen.Result.Cancel:
			{
				m_buyCreditsScreen.Hide ();
				m_buyUpgradeScreen.Show (m_vehicleUpgrade.GetBuyUpgradeDef ());
				m_state = State.BuyUpgrade;
				SoundSystem soundSystem = SoundSystem.m_singleton;
				soundSystem.StartEvent (3, "Cancel");
			}
			break;
			}
		}

		// Buy Credits For One Off Upgrade
		else if (State.BuyCreditsForOneOffUpgrade == m_state)
		{
			switch (m_buyCreditsScreen.GetResult ())
			{
			case BuyCreditsScreen.Result.Buy:
			{
				m_buyCreditsScreen.Hide ();
				BuyCredits();

				// Reopens the one-off dialog with its buy button for the same pending upgrade
				// definition.
				m_buyOneOffUpgradeScreen.Show (m_vehicleUpgrade.GetBuyUpgradeDef (), true);
				m_state = State.BuyOneOffUpgrade;
			}
			break;

			case BuyCreditsScreen.Result.Sponsor:
			{
				m_buyCreditsScreen.Hide();
				LoadingScreen.UpgradeDef upgradeDef = LoadingScreen.m_singleton.GetUpgradeDef("Sponsored");
				m_vehicleUpgrade.SetBuyUpgrade(upgradeDef);
				m_buyIAPUpgradeScreen.Show(upgradeDef, true);
				m_state = State.BuyIAPUpgradeFromBuyCredits;
			}
			break;

			case BuyCreditsScreen.Result.FreeCredits:
			{
				m_buyCreditsScreen.Hide();
				m_freeCreditsScreen.Show();
				m_state = State.FreeCredits;
			}
			break;
				
			case BuyCreditsScreen.Result.Cancel:
			{
				m_buyCreditsScreen.Hide ();
				m_buyOneOffUpgradeScreen.Show (m_vehicleUpgrade.GetBuyUpgradeDef (), true);
				m_state = State.BuyOneOffUpgrade;
				SoundSystem soundSystem = SoundSystem.m_singleton;
				soundSystem.StartEvent (3, "Cancel");
			}
			break;
			}
		}

		// Help
		else if (State.Help == m_state)
		{
			// Like free credits, the help screen only reports completion.
			if (m_helpScreen.IsDone ())
			{
				ShowButtons ();
				m_helpScreen.Hide ();
				m_vehicleSelect.ClearResult ();
				m_vehicleUpgrade.ClearResult ();
				m_state = State.Normal;
				SoundSystem soundSystem = SoundSystem.m_singleton;
				soundSystem.StartEvent (3, "Cancel");
			}
		}

		// Quit Confirmation
		else if (State.QuitConfirmation == m_state)
		{
			switch (m_quitScreen.GetResult ())
			{
			case QuitScreen.Result.Done:
			{
				ShowButtons ();
				m_quitScreen.Hide ();
				m_vehicleSelect.ClearResult ();
				m_vehicleUpgrade.ClearResult();
				m_state = State.Normal;
				SoundSystem soundSystem = SoundSystem.m_singleton;
				soundSystem.StartEvent (3, "Cancel");
			}
			break;

			case QuitScreen.Result.Quit:
			{
				// Quit is set as the result before Utils.Quit is called. The screen is then
				// restored and the result is set back to None.
				m_result = Result.Quit;
				Utils.Quit();
				ShowButtons ();
				m_quitScreen.Hide ();
				m_vehicleSelect.ClearResult ();
				m_vehicleUpgrade.ClearResult();
				m_state = State.Normal;
				m_result = Result.None;
			}
			break;
			}
		}
	}

	//============================

	public void Init (RewardScreen rewardScreen, bool cutsceneActive)
	{
		m_objectivesDisplay.Init ();
		m_vehicleSelect.Init (cutsceneActive);
		m_vehicleUpgrade.Init();
		m_freeCreditsScreen.Init (this, rewardScreen);
	}

	public void DeInit ()
	{
		m_objectivesDisplay.DeInit ();
		m_vehicleSelect.DeInit ();
		m_vehicleUpgrade.DeInit();
	}

	//---------------------------------------------------------------

	public void Show (bool directorButtonEnabled, bool upgradesEnabled, bool firstActivation, bool bailoutAllowed, LoadingScreen.VehicleDef vehicleDef, bool goToBailout)
	{
		m_directorButtonEnabled = directorButtonEnabled;
		m_upgradesEnabled = upgradesEnabled;
		m_bailoutAllowed = bailoutAllowed;
		m_goToBailout = goToBailout;

		m_result = Result.None;

		m_gameObject.SetActive (true);

		if (firstActivation)
		{
			m_state = State.AnimatingIn;

			m_nonPausingAnimation.Play ("LoadoutIn");
			// Poses the clapper on the first frame of its shut clip, so that ShuttingClapper can
			// later play it from the start.
			m_clapperAnimation.SetFirstFrame ("ClapperShut");
		}
		else
		{
			m_state = State.Normal;
		}

		m_directorButtonGO.SetActive (directorButtonEnabled);

		if (upgradesEnabled)
		{
			m_vehicleUpgradeGO.SetActive (true);
			m_vehicleUpgrade.Show (firstActivation, bailoutAllowed);
		}
		else
		{
			m_vehicleUpgradeGO.SetActive (false);
		}

		m_vehicleSelect.Show ();

		// On first activation, the caller's vehicle definition is selected. Otherwise, the index
		// that Hide stored is restored and vehicleDef is not used.
		if (firstActivation)
		{
			m_vehicleSelect.Select (vehicleDef);
		}
		else
		{
			m_vehicleSelect.Select (m_lastVehicleSelected);
		}

		m_objectivesDisplay.Show ();

		UpdateCreditsText();

		// For the bailout route, the buttons are hidden and both panels are paused now. The dialog
		// itself opens in Update once the intro has finished.
		if (goToBailout)
		{
			HideButtons ();
			m_vehicleSelect.SetPaused ();
			m_vehicleUpgrade.SetPaused ();
		}
	}

	//============================

	public void Hide ()
	{
		// Save responses for next time
		m_lastVehicleSelected = m_vehicleSelect.GetSelectedIndex();

		m_buyUpgradeScreen.Hide ();
		m_buyOneOffUpgradeScreen.Hide ();
		m_buyIAPUpgradeScreen.Hide ();
		m_buyVehicleScreen.Hide ();
		m_freeCreditsScreen.Hide ();
		m_helpScreen.Hide ();
		m_quitScreen.Hide ();
		m_buyCreditsScreen.Hide ();

		m_gameObject.SetActive (false);
	}

	//============================

	public Result GetResult ()
	{
		return m_result;
	}

	//============================

	public LoadingScreen.VehicleDef GetSelectedVehicleDef ()
	{
		return m_vehicleSelect.GetSelectedVehicleDef ();
	}

	//============================

	public bool GetUpgradesChanged()
	{
		return m_vehicleUpgrade.HasUpgradesChanged();
	}

	//============================

	public void UpdateCreditsText()
	{
		// Builds the label from the saved credit count and the localized currency suffix.
		int credits = SaveGame.m_singleton.m_saveGameData.GetCredits ();
		m_credits.text = credits.ToString () + " " + Language.Get ("CURRENCY_SHORT");
	}

	//============================

	private void BuyCredits()
	{
		// Buy the credits
		int amount = m_buyCreditsScreen.GetAmount ();
		SaveGame saveGame = SaveGame.m_singleton;
		saveGame.m_saveGameData.GiveCredits (amount);

		// Analytics
		Analytics.BuyCredits (amount);
		Analytics.BuyIAP("Credits", amount);

		saveGame.TriggerSave(false, Application.loadedLevelName);

		UpdateCreditsText();

		SoundSystem soundSystem = SoundSystem.m_singleton;
		soundSystem.StartEvent (3, "Purchase");
	}

	//============================

	private void HideButtons ()
	{
		m_playButtonGO.SetActive (false);
		m_backButtonGO.SetActive (false);
		m_optionsButtonGO.SetActive (false);
		m_directorButtonGO.SetActive (false);
		m_helpButtonGO.SetActive (false);
		m_buyCreditsButtonGO.SetActive (false);
		m_loadoutOffScreenCameraGO.SetActive(false);
	}

	//---------------------------------------------------------------

	private void ShowButtons ()
	{
		m_playButtonGO.SetActive (true);
		m_backButtonGO.SetActive (true);
		m_optionsButtonGO.SetActive (true);
		// The director button is re-enabled only when the last Show allowed it. HideButtons turns
		// it off unconditionally.
		if (m_directorButtonEnabled)
		{
			m_directorButtonGO.SetActive (true);
		}
		m_helpButtonGO.SetActive (true);
		m_buyCreditsButtonGO.SetActive (true);
		m_loadoutOffScreenCameraGO.SetActive(true);
	}

	//---------------------------------------------------------------

	public void ShowBackground()
	{
		// Re-runs Show with the stored flags as a non-first activation, so the previously selected
		// index is restored and the null vehicle definition is never read.
		Show(m_directorButtonEnabled, m_upgradesEnabled, false, m_bailoutAllowed, null, false);
		// Forces FreeCredits after Show has set Normal, so Update waits for the free-credits
		// screen and then calls ShowButtons.
		m_state = State.FreeCredits;

		HideButtons();

		m_vehicleSelect.SetPaused ();
		m_vehicleUpgrade.SetPaused ();
	}

} // LoadoutScreen

//############################################################################
