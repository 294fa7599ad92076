/*
 * Runs the free-credits menu as a three-state machine polled in Update. Idle reads the buttons,
 * Rewards waits for the reward screen, and Done holds until the owner sees IsDone and hides the
 * screen. Init must supply both screens before any reward, and Show returns the machine to Idle.
 * Each offer records its tap in the save data and gets back a first-time flag. It then logs the
 * tap, opens the link and calls Reward, which pays only on that first tap and saves at once.
 */
using UnityEngine;

// Loadout sub-screen offering credits for rating the game or visiting its Facebook and Twitter
// pages. The first tap of each offer unlocks the Caddy and pays the reward, shown by the reward
// screen, after which the loadout is shown again behind this screen with the new balance.
public class FreeCreditsScreen : GUIScreen
{
	public GUIButton m_rateUsButton;
	public GUIButton m_facebookButton;
	public GUIButton m_twitterButton;
	public GUIButton m_backButton;
	/// <summary>
	/// Credits paid once for each of the three offers. The inspector value overrides 2500.
	/// </summary>
	public int m_reward = 2500;
	public string m_facebookURL = "http://studio.example/StuntStar/FB";
	public string m_twitterURL = "http://studio.example/StuntStar/Twitter";

	private enum State
	{
		Idle,
		Rewards,
		Done
	}

	private State m_state = State.Idle;
	private LoadoutScreen m_loadoutScreen;
	private RewardScreen m_rewardScreen;
	private Transform m_transform;

	protected override void Awake()
	{
		base.Awake();
		if (null == m_rateUsButton)
		{
			Debug.LogError("Missing Rate Us Button!");
		}
		if (null == m_facebookButton)
		{
			Debug.LogError("Missing Facebook Button!");
		}
		if (null == m_twitterButton)
		{
			Debug.LogError("Missing Twitter Button!");
		}
		if (null == m_backButton)
		{
			Debug.LogError("Missing Back Button!");
		}
		m_transform = transform;
	}

	private void Update()
	{
		if (State.Rewards == m_state)
		{
			if (m_rewardScreen.IsDone())
			{
				m_rewardScreen.Hide();
				m_loadoutScreen.ShowBackground();
				ShowChildren(true);
				m_state = State.Idle;
			}
			// While the reward screen is up, the hidden buttons are not read.
			return;
		}
		if (State.Idle != m_state)
		{
			return;
		}

		m_rateUsButton.Clear();
		m_facebookButton.Clear();
		m_twitterButton.Clear();
		m_backButton.Clear();
		UpdateButtonStates();

		SaveGameData sgd = SaveGame.m_singleton.m_saveGameData;
		// Back is checked first and the chain is else-if, so at most one action happens per frame
		// and back wins over an offer tapped in the same frame.
		if (m_backButton.IsJustPressed() || Utils.IsBackPressed())
		{
			m_state = State.Done;
		}
		else if (m_rateUsButton.IsJustPressed())
		{
			bool firstTime = sgd.SetRateUsTapped();
			Analytics.TappedRateUs(firstTime);
			Application.OpenURL(Utils.GetRateUsURL());
			Reward(firstTime);
		}
		else if (m_facebookButton.IsJustPressed())
		{
			bool firstTime = sgd.SetFBViewed();
			Analytics.ViewFB(firstTime);
			Utils.ShowWebPage(m_facebookURL);
			Reward(firstTime);
		}
		else if (m_twitterButton.IsJustPressed())
		{
			bool firstTime = sgd.SetTwitterViewed();
			Analytics.ViewTwitter(firstTime);
			Utils.ShowWebPage(m_twitterURL);
			Reward(firstTime);
		}
	}

	public void Init(LoadoutScreen loadoutScreen, RewardScreen rewardScreen)
	{
		m_loadoutScreen = loadoutScreen;
		m_rewardScreen = rewardScreen;
	}

	public void Show()
	{
		m_state = State.Idle;
		gameObject.SetActive(true);
		ShowChildren(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public bool IsDone()
	{
		return State.Done == m_state;
	}

	private void Reward(bool firstTime)
	{
		SoundSystem.m_singleton.StartEvent((int)SoundSystem.Voices.Confirm, "Confirm");
		if (!firstTime)
		{
			return;
		}
		SaveGameData sgd = SaveGame.m_singleton.m_saveGameData;
		// Ownership is read before unlocking so the reward screen can tell a new Caddy from one
		// already owned.
		bool alreadyHaveCaddy = sgd.IsVehicleOwned("Caddy");
		if (!alreadyHaveCaddy)
		{
			sgd.UnlockVehicle("Caddy", 0);
		}
		sgd.GiveCredits(m_reward);
		SaveGame.m_singleton.TriggerSave(false, Application.loadedLevelName);
		// Only the reward screen shows over the loadout until it is done.
		ShowChildren(false);
		m_rewardScreen.ShowRateUsReward(alreadyHaveCaddy);
		m_state = State.Rewards;
	}

	private void ShowChildren(bool show)
	{
		// Only the direct children are toggled. The screen object stays active, so Update keeps
		// running and can see the reward screen finish.
		for (int i = 0; i < m_transform.childCount; ++i)
		{
			m_transform.GetChild(i).gameObject.SetActive(show);
		}
	}
}
