/*
 * Walks the player through end-of-stage rewards one step at a time: an unlocked vehicle, unhidden
 * vehicles, unlocked upgrades, a bonus level message and a rate-us prompt. Each step shows
 * RewardItem icons and a director bubble, and skip input in Update hides that step's items and
 * calls GoToNextState. GoToNextState moves forward through the State values, passing over steps
 * for which LoadingScreen or the save data give nothing, until it shows something or reaches Done.
 * Init must supply the DirectorBubbles before Show or ShowRateUsReward is called, and callers poll
 * IsDone to know the sequence has ended. Tapping the rate-us button grants rewards, saves, opens
 * the rating URL and moves to a reward message.
 */
using UnityEngine;

// RewardScreen handles the Locked vehicle (if there is one), the
// Upgrades (if there are any), and then "Rate Us" (if it is to be done)
// one at a time.
//
// This is different than other GUIScreens and not modular.
// It is created specifically as the "Reward screen", only used
// within StageView, and must always be there.
//
public class RewardScreen : GUIScreen
{
    /// <summary>
    /// One reward slot: Show instantiates the icon prefab under m_locator at zero local position
    /// and rotation and shows the name, and Hide destroys that icon and hides the name.
    /// </summary>
    [System.Serializable]
    public class RewardItem
    {
        public Transform m_locator;
        public TextMesh m_name;
        public GameObject m_nameGO;
        private GameObject m_iconInstance;

        public void Show(string displayName, GameObject iconPrefab)
        {
            m_iconInstance = GameObject.Instantiate(iconPrefab) as GameObject;
            if (null == m_iconInstance)
            {
                Debug.LogError("Failed to create " + iconPrefab.name);
            }
            Transform iconT = m_iconInstance.transform;
            iconT.parent = m_locator;
            iconT.localPosition = Vector3.zero;
            iconT.localRotation = Quaternion.identity;
            m_nameGO.SetActive(true);
            m_name.text = displayName;
        }

        public void Hide()
        {
            Object.Destroy(m_iconInstance);
            m_iconInstance = null;
            m_nameGO.SetActive(false);
        }
    }

    public Transform m_rewardItemParentT;
    public RewardItem m_unlockVehicleReward;
    /// <summary>
    /// Slots are filled by index, so the number of vehicles to unhide must not exceed this array's
    /// length; the same rule holds for m_unlockedUpgradeRewards.
    /// </summary>
    public RewardItem[] m_unhideVehicleRewards;
    public RewardItem[] m_unlockedUpgradeRewards;

    // The "Rate Us" button will be placed along the bottom of the bubble,
    // which varies in size. We could use a director mesh as a place holder,
    // but hopefully it is easier to just use one place holder.
    public Transform m_rateUsButtonLocator;

    // The "Rate Us" button, used for the "Rate Us" message.
    public GameObject m_rateUsButtonPrefab;

    // What director should say for the Rate Us prompt
    public string m_rateUsMessage;
    public DirectorBubbles.Size m_rateUsMessageBubbleSize = DirectorBubbles.Size.Small;

    // The Rate Us reward
    public RewardItem m_rateUsReward;

    // What director should say if the got the Caddy.
    // If they already owned the Caddy they will be messaged to get the credits instead.
    public string m_rateUsRewardMessage;
    public DirectorBubbles.Size m_rateUsRewardMessageBubbleSize = DirectorBubbles.Size.Small;
    public string m_rateUsRewardCreditsMessage;
    public DirectorBubbles.Size m_rateUsRewardCreditsBubbleSize = DirectorBubbles.Size.Small;

    /// <summary>
    /// Cached in Awake so that Show and Hide can switch the screen on and off.
    /// </summary>
    private GameObject m_gameObject;
    private DirectorBubbles m_directorBubbles;

    /// <summary>
    /// Exists only while the rate-us prompt is up; it is destroyed on tap, skip or Hide, and the
    /// locator is then returned to m_rewardItemParentT.
    /// </summary>
    private GameObject m_rateUsButtonInstance;
    private GUIButton m_rateUsButton;

    // This screen only has the back and select button input.
    private bool m_paused;

    // Backbutton handling differs depending on the state.
    private bool m_backButton;

    /// <summary>
    /// GoToNextState moves through UnlockedVehicle to RateUs in this declared order; the two
    /// RateUsReward states are reached only through GoToRateUsReward.
    /// </summary>
    private enum State
    {
        UnlockedVehicle,
        UnhideVehicles,
        UnlockUpgrades,
        UnlockedBonusLevel,
        RateUs,
        RateUsRewardCaddy,
        RateUsRewardCredits,
        Done
    }
    /// <summary>
    /// Starts as Done so IsDone reports true before the first Show.
    /// </summary>
    private State m_state = State.Done;

    /// <summary>
    /// An empty value means no bonus level step.
    /// </summary>
    private string m_bonusLevelUnlocked = string.Empty;

    protected override void Awake()
    {
        base.Awake();
        m_gameObject = gameObject;
    }

    void Update()
    {
        // While paused no input is read, so the current step stays on screen.
        if (m_paused)
            return;

        switch(m_state)
        {
        case State.UnlockedVehicle:
            if (Utils.IsSkipPressed())
            {
                // Icons are hidden before moving on because GoToNextState may immediately show the
                // next step's icons.
                m_unlockVehicleReward.Hide();
                GoToNextState();
            }
            break;

        case State.UnhideVehicles:
            if (Utils.IsSkipPressed())
            {
                for (int i = 0; i < m_unhideVehicleRewards.Length; ++i)
                {
                    m_unhideVehicleRewards[i].Hide();
                }
                GoToNextState();
            }
            break;

        case State.UnlockUpgrades:
            if (Utils.IsSkipPressed())
            {
                for (int i = 0; i < m_unlockedUpgradeRewards.Length; ++i)
                {
                    m_unlockedUpgradeRewards[i].Hide();
                }
                GoToNextState();
            }
            break;

        case State.UnlockedBonusLevel:
            if (Utils.IsSkipPressed())
            {
                GoToNextState();
            }
            break;

        case State.RateUs:
            m_rateUsButton.Clear();
            UpdateButtonStates();
            if (m_rateUsButton.IsJustPressed())
            {
                // SetRateUsTapped's return value goes to analytics, the Caddy is unlocked only
                // when not already owned, and 2500 credits are given in both cases; the save is
                // triggered before the rating URL opens.
                SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
                bool originalCaddyOwnership = saveGameData.SetRateUsTapped();
                Analytics.TappedRateUs(originalCaddyOwnership);
                bool alreadyHaveCaddy = saveGameData.IsVehicleOwned("Caddy");
                if (! alreadyHaveCaddy)
                {
                    saveGameData.UnlockVehicle("Caddy", 0);
                }
                saveGameData.GiveCredits(2500);
                SaveGame.m_singleton.TriggerSave(false, Application.loadedLevelName);
                Application.OpenURL(Utils.GetRateUsURL());

                // The locator was reparented under the bubble when the prompt was built, so it is
                // moved back before the button is discarded.
                GameObject.Destroy(m_rateUsButtonInstance);
                m_rateUsButtonInstance = null;
                m_rateUsButtonLocator.parent = m_rewardItemParentT;

                GoToRateUsReward(alreadyHaveCaddy);
            }
            else if ( Utils.IsSkipPressed() )
            {
                // Skipping declines the prompt: the sequence ends with no reward and no save.
                m_state = State.Done;
                GameObject.Destroy(m_rateUsButtonInstance);
                m_rateUsButtonInstance = null;
                m_rateUsButtonLocator.parent = m_rewardItemParentT;
                m_directorBubbles.Hide();
            }
            break;

        case State.RateUsRewardCaddy:
            // Back is honored only when m_backButton is set, which only ShowRateUsReward does; the
            // Show path leaves it false.
            if ( Utils.IsSkipPressed() || ( m_backButton && Utils.IsBackPressed() ) )
			{
                // The Caddy message is always followed by the credits message, since credits are
                // granted whether or not the Caddy was new.
                m_state = State.RateUsRewardCredits;
                m_rateUsReward.Hide();
                m_directorBubbles.Show(Language.Get(m_rateUsRewardCreditsMessage), m_rateUsRewardCreditsBubbleSize);
                PlaySound();
            }
            break;

        case State.RateUsRewardCredits:
            if ( Utils.IsSkipPressed() || ( m_backButton && Utils.IsBackPressed() ) )
			{
                m_state = State.Done;
                m_directorBubbles.Hide();
            }
            break;
        }
    }

    public void Init(DirectorBubbles directorBubbles)
    {
        m_directorBubbles = directorBubbles;
    }

    /// <summary>
    /// An empty bonusLevelUnlocked skips the bonus level step. If LoadingScreen reports no vehicle
    /// to unlock, GoToNextState runs at once, and a false result means the whole sequence had
    /// nothing to show and the state is already Done.
    /// </summary>
    public void Show(string bonusLevelUnlocked)
    {
        m_bonusLevelUnlocked = bonusLevelUnlocked;
        m_backButton = false;
        m_gameObject.SetActive(true);

        HideEverything();
        m_state = State.UnlockedVehicle;

        LoadingScreen.VehicleDef vehicleDef = null;
        string bubbleText = string.Empty;
        DirectorBubbles.Size bubbleSize = DirectorBubbles.Size.Small;
        LoadingScreen.m_singleton.GetVehicleToUnlockOnCompletion(out vehicleDef,
                                                                  out bubbleText,
                                                                  out bubbleSize);
        if (null != vehicleDef)
        {
            m_unlockVehicleReward.Show(Language.Get(vehicleDef.m_displayName), vehicleDef.m_iconPrefab);
            m_directorBubbles.Show(Language.Get(bubbleText), bubbleSize);
            PlaySound();
        }
        else if (!GoToNextState())
        {
            Debug.LogError("No rewards to show!");
        }
    }

    /// <summary>
    /// Enters the sequence directly at the rate-us reward step, turns on back-button handling and
    /// starts every NonPausingAnimation under the screen.
    /// </summary>
    public void ShowRateUsReward(bool alreadyHaveCaddy)
    {
        m_backButton = true;
        m_gameObject.SetActive(true);

        HideEverything();

        NonPausingAnimation[] anims = m_gameObject.GetComponentsInChildren<NonPausingAnimation>();
        for (int i = 0; i < anims.Length; ++i)
        {
            anims[i].Play();
        }

        GoToRateUsReward(alreadyHaveCaddy);
    }

    /// <summary>
    /// Clears every reward slot, including the rate-us reward, but leaves the director bubble and
    /// any rate-us button alone.
    /// </summary>
    private void HideEverything()
    {
        m_rateUsReward.Hide();
        m_unlockVehicleReward.Hide();
        for (int i = 0; i < m_unhideVehicleRewards.Length; ++i)
        {
            m_unhideVehicleRewards[i].Hide();
        }
        for (int i = 0; i < m_unlockedUpgradeRewards.Length; ++i)
        {
            m_unlockedUpgradeRewards[i].Hide();
        }
    }
    public void SetPaused(bool paused)
    {
        m_paused = paused;
    }

    /// <summary>
    /// An owned Caddy goes straight to the credits message. Otherwise the Caddy icon and message
    /// are shown, and the next skip moves on to credits. The Caddy definition is looked up by name
    /// from LoadingScreen.
    /// </summary>
    private void GoToRateUsReward(bool alreadyHaveCaddy)
    {
        if (alreadyHaveCaddy)
        {
            m_state = State.RateUsRewardCredits;
            m_rateUsReward.Hide();
            m_directorBubbles.Show(Language.Get(m_rateUsRewardCreditsMessage), m_rateUsRewardCreditsBubbleSize);
        }
        else
        {
            m_state = State.RateUsRewardCaddy;
            m_directorBubbles.Show(Language.Get(m_rateUsRewardMessage), m_rateUsRewardMessageBubbleSize);
            LoadingScreen.VehicleDef vehicleDef = LoadingScreen.m_singleton.GetVehicleDef("Caddy");
            m_rateUsReward.Show(Language.Get(vehicleDef.m_displayName), vehicleDef.m_iconPrefab);
        }
        PlaySound();
    }

    /// <summary>
    /// The checks are separate ifs, not else-ifs, so a step with nothing to show advances the state
    /// and the next check runs in the same call. For example, from UnlockedVehicle with no unhidden
    /// vehicles, no upgrades, an empty bonus level and no rate-us prompt, all four checks advance
    /// the state and the method ends at Done with the bubble hidden. It returns true only when a
    /// step was shown.
    /// </summary>
    private bool GoToNextState()
    {
        LoadingScreen loadingScreen = LoadingScreen.m_singleton;

        // It's possible that the LoadingScreen doesn't have anything it wants to
        // report. When that happens, the director bubbles should not be animated.
        // Good to know!
        if (State.UnlockedVehicle == m_state)
        {
            m_state = State.UnhideVehicles;
            LoadingScreen.VehicleDef[] vehicleDefs = null;
            string bubbleText = string.Empty;
            DirectorBubbles.Size bubbleSize = DirectorBubbles.Size.Small;
            loadingScreen.GetVehiclesToUnhideOnCompletion(out vehicleDefs,
                                                          out bubbleText,
                                                          out bubbleSize);
            if (null != vehicleDefs)
            {
                if (vehicleDefs.Length > m_unhideVehicleRewards.Length)
                {
                    Debug.LogError("Too many vehicles to unhide! " + vehicleDefs.Length);
                }
                for(int i = 0; i < vehicleDefs.Length; ++i)
                {
                    m_unhideVehicleRewards[i].Show(Language.Get(vehicleDefs[i].m_displayName),
                                                   vehicleDefs[i].m_iconPrefab);
                }
                m_directorBubbles.Show(Language.Get(bubbleText), bubbleSize);
                PlaySound();
                return true;
            }
        }
        if (State.UnhideVehicles == m_state)
        {
            m_state = State.UnlockUpgrades;
            LoadingScreen.UpgradeDef[] upgradeDefs = null;
            string bubbleText = string.Empty;
            DirectorBubbles.Size bubbleSize = DirectorBubbles.Size.Small;
            loadingScreen.GetUpgradesToUnlockOnCompletion(out upgradeDefs,
                                                          out bubbleText,
                                                          out bubbleSize);
            if (null != upgradeDefs)
            {
                if (upgradeDefs.Length > m_unlockedUpgradeRewards.Length)
                {
                    Debug.LogError("Too many upgrades to unlock! " + upgradeDefs.Length);
                }
                for(int i = 0; i < upgradeDefs.Length; ++i)
                {
                    m_unlockedUpgradeRewards[i].Show(Language.Get(upgradeDefs[i].m_displayName),
                                                     upgradeDefs[i].m_iconPrefab);
                }
                m_directorBubbles.Show(Language.Get(bubbleText), bubbleSize);
                PlaySound();
                return true;
            }
        }
        if (State.UnlockUpgrades == m_state)
        {
            m_state = State.UnlockedBonusLevel;
            if (string.Empty != m_bonusLevelUnlocked)
            {
                string bubbleText = string.Empty;
                DirectorBubbles.Size bubbleSize = DirectorBubbles.Size.Small;
                loadingScreen.GetLevelUnlockedMessage(m_bonusLevelUnlocked, out bubbleText, out bubbleSize);
                m_directorBubbles.Show(Language.Get(bubbleText), bubbleSize);
                PlaySound();
                return true;
            }
        }
        if (State.UnlockedBonusLevel == m_state)
        {
            m_state = State.RateUs;
            // The prompt appears only when the level asks for it and the player has never tapped
            // rate-us before.
            if (loadingScreen.GetLevelRateUs() &&
                !SaveGame.m_singleton.m_saveGameData.GetRateUsTapped())
            {
                m_rateUsButtonInstance = GameObject.Instantiate(m_rateUsButtonPrefab) as GameObject;
                if (null == m_rateUsButtonInstance)
                {
                    Debug.LogError("Failed to create " + m_rateUsButtonPrefab.name);
                }
                Transform rateUsButtonT = m_rateUsButtonInstance.transform;
                rateUsButtonT.parent = m_rateUsButtonLocator;

                // I dislike this especially, but it works.
                switch (Language.CurrentLanguage())
                {
                case LanguageCode.DE:
                    rateUsButtonT.localPosition = new Vector3(-0.17f, 0, 0);
                    break;
                case LanguageCode.ES:
                    rateUsButtonT.localPosition = new Vector3(0.1f, 0, 0);
                    break;
                default:
                    rateUsButtonT.localPosition = Vector3.zero;
                    break;
                }
                rateUsButtonT.localRotation = Quaternion.identity;
                m_rateUsButton = m_rateUsButtonInstance.GetComponent<GUIButton>();
                if (null == m_rateUsButton)
                {
                    Debug.LogError("Failed to find GUIButton!");
                }

                // The bubble's scale is reset and the locator is parented to the bubble's
                // transform, so the button sits on the bubble shown just below.
                m_directorBubbles.ResetScale(m_rateUsMessageBubbleSize);
                m_rateUsButtonLocator.parent = m_directorBubbles.GetBubbleTransform(m_rateUsMessageBubbleSize);
                string rateUsMessage = Language.Get(m_rateUsMessage);
                // The <button> marker in the localized text is replaced by three spaces to leave
                // room where the button overlays the bubble.
                rateUsMessage = rateUsMessage.Replace("<button>", "   ");
                m_directorBubbles.Show(rateUsMessage, m_rateUsMessageBubbleSize, false);
                PlaySound();
                return true;

            }
        }
        // Reached when every remaining step had nothing to show.
        m_state = State.Done;
        m_directorBubbles.Hide();
        return false;
    }

    public void Hide()
    {
        m_state = State.Done;
        m_directorBubbles.Hide();
        m_unlockVehicleReward.Hide();
        for (int i = 0; i < m_unhideVehicleRewards.Length; ++i)
        {
            m_unhideVehicleRewards[i].Hide();
        }
        for (int i = 0; i < m_unlockedUpgradeRewards.Length; ++i)
        {
            m_unlockedUpgradeRewards[i].Hide();
        }
        // Unity's object-to-bool test is false for null or destroyed objects, so the locator is
        // restored only when a prompt button still exists.
        if (m_rateUsButtonInstance)
        {
            GameObject.Destroy(m_rateUsButtonInstance);
            m_rateUsButtonInstance = null;
            m_rateUsButtonLocator.parent = m_rewardItemParentT;
        }
        m_gameObject.SetActive(false);
    }

    public bool IsDone()
    {
        return (State.Done == m_state);
    }

    private void PlaySound()
    {
        // Each reward step plays the same two sound events.
        SoundSystem.m_singleton.StartEvent(SoundEvent.SOUND___SFX, "power_chord");
        SoundSystem.m_singleton.StartEvent(SoundEvent.SOUND___CROWD_CHEER, "Crowd_Cheer");
    }
}
