using UnityEngine;

/// <summary>
/// Used to select in game extras that only get consumed when collected.
/// </summary>
public class VehicleUpgrade : GUIListScreen
{
    /// <summary>
    /// Prefabs.
    /// </summary>
    public GameObject m_buyPrefab;
    public GameObject m_buyIAPPrefab;
    public GameObject m_infoPrefab;
    public GameObject m_countPrefab;
    public GameObject m_infinitePrefab;
    public GameObject m_freePrefab;

    private GameObject[] m_upgradeInstances;

    private UpgradeButton[] m_upgradeButtons;

    private VehicleUpgrades m_vehicleUpgrades;
    private bool m_upgradesChanged;

    private Result m_result;

    // Stored when a upgrade is selected to be bought.
    private LoadingScreen.UpgradeDef m_buyUpgradeDef;
    private int m_buyUpgradeIndex;

    /// <summary>
    /// The order here must match the indices passed to SetupButton and the hardcoded 14 and 15 in
    /// SetBuyUpgrade.
    /// </summary>
    private string[] m_upgradeNames = {
        "VehicleParachute",
        "Nitro",
        "JumpSuspension",
        "QuickTilt",
        "AntiMono",
        "AntiEndo",
        "QuickShift",
        "StickierTyres",
        "Supercharger",
        "Magnetism",
        "Durable",
        "StuntManParachute",
        "UnlimitedBoost",
        "DanceMoves",
        "Sponsored",
        "Bailout",
    };

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        if (Platforms.IsiPad)
        {
            // The spacing is changed before base.Awake, so any layout done there already uses it.
            m_buttonSpacing = 0.0f;
        }
        base.Awake();
    }

    /// <summary>
    /// Called when the object is destoyed.
    /// </summary>
    protected override void OnDestroy()
    {
        if (m_upgradeInstances != null)
        {
            for (int i = 0; i < m_upgradeInstances.Length; i++)
            {
                GameObject.Destroy(m_upgradeInstances[i]);
            }
            m_upgradeInstances = null;
            m_upgradeButtons = null;
        }
        base.OnDestroy();
    }

    /// <summary>
    /// Update is called every frame.
    /// </summary>
    protected override void Update()
    {
        if (m_result != Result.None)
        {
            return;
        }
        base.Update();
    }

    /// <summary>
    /// Init buttons.
    /// </summary>
    public void Init()
    {
        m_result = Result.None;
        m_upgradesChanged = false;

        // This needs a scene object named exactly "Game Controller" that has a GameController
        // component.
        GameObject gameController = GameObject.Find("Game Controller");
        GameController gc = gameController.GetComponent<GameController>();
        m_vehicleUpgrades = gc.GetVehicleUpgrades();

        int n = m_upgradeNames.Length;
        m_upgradeInstances = new GameObject[n];
        m_upgradeButtons = new UpgradeButton[n];
        // Each upgrade has two slots: 2i for the icon and 2i+1 for the buy/info button.
        m_buttons = new GUIButton[2*n];

        LoadingScreen loadingScreen = LoadingScreen.m_singleton;
        Vector3 pos = m_buttonPosition.position;

        // Create all upgrades.
        for (int i = 0; i < n; i++)
        {
            LoadingScreen.UpgradeDef upgradeDef = loadingScreen.GetUpgradeDef(m_upgradeNames[i]);

            // Instantiate.
            GameObject upgradeButtonGO = GameObject.Instantiate(upgradeDef.m_iconPrefab) as GameObject;
            if (null == upgradeButtonGO)
            {
                Debug.LogError("Failed to create " + upgradeDef.m_upgradeName);
            }

            // Need these to position the button and the transform sub-parts
            GameObject colliderGO = Utils.FindChild(upgradeButtonGO, "Collider");
            if (null == colliderGO)
            {
                Debug.LogError("Failed to find collider for " + upgradeDef.m_upgradeName);
            }
            BoxCollider colliderBC = colliderGO.GetComponent<BoxCollider>();

            // Move down, except for the lowest in the list.
            if (i != 0)
            {
                pos.y -= 0.5f * colliderBC.size.y + colliderBC.center.y;
            }

            // Set pos. Actually, collider BC extends down as positive z, because the upgrade is rotated about x.
            Transform t = upgradeButtonGO.transform;
            t.parent = m_transform;
            t.localRotation = Quaternion.identity;
            t.position = pos;

            UpgradeButton upgradeButton = upgradeButtonGO.GetComponent<UpgradeButton>();
            if (null == upgradeButton)
            {
                Debug.LogError("Missing UpgradeButton in " + upgradeButtonGO.name);
            }
            upgradeButton.Init(upgradeDef, m_countPrefab, upgradeDef.IsIAPUpgrade()? m_buyIAPPrefab : m_buyPrefab, m_infoPrefab, m_infinitePrefab);

            // Set the arrays.
            m_upgradeInstances[i] = upgradeButtonGO;
            m_upgradeButtons[i] = upgradeButton;
            GUIButton butt0 = upgradeButtonGO.GetComponent<GUIButton>();
            if (null == butt0)
            {
                Debug.LogError("Missing GUIButton in " + upgradeButtonGO.name);
            }

            // Transfer the buttons to the main list.
            m_buttons[2*i] = butt0;
            m_buttons[2*i+1] = upgradeButton.GetBuyGUIButton();

            // This uses the same two-half step as the vehicle list. With size 2, center 0 and
            // spacing 0.1, successive buttons sit 2.1 apart.
            pos.y -= 0.5f * colliderBC.size.y - colliderBC.center.y + m_buttonSpacing;
        }

        CalcMaxY();
        CreateTicksAndFrees();
    }

    /// <summary>
    /// Deinit buttons.
    /// </summary>
    public void DeInit()
    {
        if (m_upgradeInstances != null)
        {
            for (int i = 0; i < m_tickInstances.Length; i++)
            {
                GameObject.Destroy(m_tickInstances[i]);
            }
            for (int i = 0; i < m_upgradeInstances.Length; i++)
            {
                GameObject.Destroy(m_upgradeInstances[i]);
            }
            m_tickInstances = null;
            m_upgradeInstances = null;
            m_upgradeButtons = null;
            m_buttons = null;
        }
    }

    /// <summary>
    /// Show buttons as ticked or free.
    /// </summary>
    public void Show(bool clearUpgradesDirtyFlag, bool bailoutAllowed)
    {
        // Need to reset the result, in case SelectUpgrade->LootExplanationScreen, then exit. It will have the 'LootExplanationScreen' result.
        m_result = Result.None;

        // Tick and un-tick everything. Prior to this, free upgrades were free becasuae you always got an extra one, so by default they were always on, and pressing requested 2. Now they are never on.
        SetupButtons(clearUpgradesDirtyFlag, bailoutAllowed);
    }

    /// <summary>
    /// Create the ticks and the frees.
    /// </summary>
    private void CreateTicksAndFrees()
    {
        // There is one tick per slot, including the buy slots, so index i/2 gives the upgrade
        // name. For example, slots 28 and 29 both map to "Sponsored".
        int n = m_buttons.Length;

        // Determine the z delta. Assumptions: all ticks are the same size and will end up below the buttons, and all buttons are the same and left-to-right.
        float dz = m_tickPosition.position.z - m_buttonPosition.position.z;

        m_tickInstances = new GameObject[n];

        // Position.
        for (int i = 0; i < n; i++)
        {
            GameObject prefab = m_tickPrefab;
    
            // Use free ticks if appropriate.
            string name = m_upgradeNames[i/2];
            // Free upgrades use the free marker in place of the normal tick for both of their
            // slots.
            if (LoadingScreen.m_singleton.IsUpgradeFree(name))
            {
                prefab = m_freePrefab;
            }

            // Instantiate.
            GameObject instance = GameObject.Instantiate(prefab) as GameObject;
            if (null == instance)
            {
                Debug.LogError("Failed to tick instance!");
            }

            // Modify the instance.
            instance.transform.parent = m_transform;
            instance.transform.localRotation = Quaternion.identity;
            Vector3 p = m_buttons[i].transform.position;
            p.z += dz;
            instance.transform.position = p;
            instance.SetActive(false);

            // Store the instance.
            m_tickInstances[i] = instance;
        }
    }

    /// <summary>
    /// Setup the buttons.
    /// </summary>
    private void SetupButtons(bool clearUpgradesDirtyFlag, bool bailoutAllowed)
    {
        // Turn everything off initially.
        for (int i = 0; i < m_tickInstances.Length; i++)
        {
            m_tickInstances[i].SetActive(false);
        }

        // SetupButton calls Select, which sets m_upgradesChanged. The flag is saved here so that
        // setup alone does not mark upgrades as changed unless the caller asks to clear it.
        bool upgradesChanged = m_upgradesChanged;

        // Setup each button.
        SetupButton(0, m_vehicleUpgrades.m_vehicleParachute, "VehicleParachute", false);
        SetupButton(1, m_vehicleUpgrades.m_nitro, "Nitro", false);
        SetupButton(2, m_vehicleUpgrades.m_jumpSuspension, "JumpSuspension", false);
        SetupButton(3, m_vehicleUpgrades.m_quickTilt, "QuickTilt", false);
        SetupButton(4, m_vehicleUpgrades.m_antiMono, "AntiMono", false);
        SetupButton(5, m_vehicleUpgrades.m_antiEndo, "AntiEndo", false);
        SetupButton(6, m_vehicleUpgrades.m_quickShift, "QuickShift", false);
        SetupButton(7, m_vehicleUpgrades.m_stickierTyres, "StickierTyres", false);
        SetupButton(8, m_vehicleUpgrades.m_superCharger, "Supercharger", false);
        SetupButton(9, m_vehicleUpgrades.m_magnetism, "Magnetism", false);
        SetupButton(10, m_vehicleUpgrades.m_durable, "Durable", false);
        SetupButton(11, m_vehicleUpgrades.m_stuntManParachute, "StuntManParachute", false);
        SetupButton(12, m_vehicleUpgrades.m_unlimitedBoost, "UnlimitedBoost", false);
        SetupButton(13, m_vehicleUpgrades.m_danceMoves, "DanceMoves", false);
        SetupButton(14, m_vehicleUpgrades.m_sponsored, "Sponsored", false);
        // Only Bailout can be forced locked, and that happens when the caller disallows it.
        SetupButton(15, m_vehicleUpgrades.m_bailout, "Bailout", !bailoutAllowed);

        if (clearUpgradesDirtyFlag)
        {
            m_upgradesChanged = false;
        }
        else
        {
            m_upgradesChanged = upgradesChanged;                     
        }
    }

    /// <summary>
    /// Determines whether the state of one or more upgrades have changed.
    /// This will return false after calling: Init, Deinit, Show(true), and Clear().
    /// </summary>
    public bool HasUpgradesChanged()
    {
        return m_upgradesChanged;
    }

    /// <summary>
    /// Select an upgrade button at given index. Takes into account that it might not be owned. This calls the function below directly (no QueueButtonPress) so be careful updating this.
    /// </summary>
    public override bool Select(int index)
    {
        return Select(index, false);
    }

    /// <summary>
    /// Used for free buttons to select an upgrade,
    /// </summary>
    private bool Select(int index, bool ignoreOwnership)
    {
        UpgradeButton upgradeButton = m_upgradeButtons[index / 2];
        LoadingScreen.UpgradeDef upgradeDef = upgradeButton.GetUpgradeDef();
        string name = upgradeDef.m_upgradeName; 

        SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;

        // Take into account that buying a hidden upgrade is not possible, but free upgrades must be allowed to be ticked on and off.
        if (saveGameData.IsUpgradeHidden(name) && !LoadingScreen.m_singleton.IsUpgradeFree(name))
        {
            return false;
        }

        int count = saveGameData.GetUpgradeCount(name);

        // Take into accoung that free buttons don't use count.
        if (!ignoreOwnership)
        {
            // Show the buy screen if not owned, or when pressing the question mark.
            if (count == 0 || (index % 2) == 1)
            {
                // Special handling: Show the info screen when the first one is gone. 
                if (count == 1 && (upgradeDef.IsIAPUpgrade() || upgradeDef.IsOneOffUpgrade()))
                {
                    m_result = Result.Info;
                    m_buyUpgradeDef = upgradeDef;
                    m_buyUpgradeIndex = index;
                }
                else
                {
                    m_result = Result.Buy;
                    m_buyUpgradeDef = upgradeDef;
                    m_buyUpgradeIndex = index;
                }
                return true;
            }
        }

        // If it is locked, prevent hitting it.
        if (upgradeButton.IsLocked())
        {
            return false;
        }

        m_upgradesChanged = true;

        // Show it as being selected.
        base.Select(index);
        // The enabled state is read back from the tick's visibility after base.Select, so the
        // saved flag always matches what is shown.
        m_vehicleUpgrades.SetEnabled(name, m_tickInstances[index].activeSelf);

        // Play sound.
        if (!ignoreOwnership)
        {
            SoundSystem.m_singleton.StartEvent(3, "Upgrade_confirm");
        }
        // A toggle returns false, unlike the Buy/Info path, which returns true.
        return false;
    }

    /// <summary>
    /// Set the buy upgrade that is used for each individual unlock.
    /// </summary>
    public void SetBuyUpgrade(LoadingScreen.UpgradeDef buyUpgradeDef)
    {
        m_buyUpgradeDef = buyUpgradeDef;
        string name = buyUpgradeDef.m_upgradeName;
        if ("Sponsored" == name)
        {
            // The slot index is twice the position in m_upgradeNames: Sponsored is at 14, giving
            // 28, and Bailout is at 15, giving 30.
            m_buyUpgradeIndex = 2*14;
        }
        else if ("Bailout" == name)
        {
            m_buyUpgradeIndex = 2*15;
        }
        else
        {
            Debug.LogError("Unknown upgrade!");
        }
    }

    /// <summary>
    /// Buy the selected upgrade.
    /// </summary>
    public void Buy(int amount, int cost, string vehicleName)
    {
        string name = m_buyUpgradeDef.m_upgradeName;

        // Analytics.
        SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
        bool locked = saveGameData.IsUpgradeLocked(name);
        Analytics.BuyUpgrade(name, amount, locked, vehicleName);
        if (m_buyUpgradeDef.IsIAPUpgrade())
        {
          Analytics.BuyIAP(name, amount);
        }

        // Do the purchase.
        saveGameData.BuyUpgrade(name, amount, cost);

        SocialManager.m_singleton.ReportCompleted("grp.BoughtAnUpgrade", string.Format("{0}_{1}", vehicleName, name));
        LoadingScreen.m_singleton.UpdateAllDoneAchievement(vehicleName);

        // Update the button.
        UpgradeButton upgradeButton = m_upgradeButtons[m_buyUpgradeIndex / 2];
        upgradeButton.Buy();

        // Update the buttons, because the buy button might disappear
        int i = (m_buyUpgradeIndex/2)*2;
        // After Buy the button may replace or drop its buy button, so the slot reference is
        // refreshed.
        m_buttons[i+1] = upgradeButton.GetBuyGUIButton();
        // The upgrade is toggled only if it is not already ticked, so buying turns it on and never
        // off.
        if (!m_tickInstances[i].activeSelf)
        {
            Select(i);
        }
        m_result = Result.None;
    }

    /// <summary>
    /// Clear the result.
    /// </summary>
    public void ClearResult()
    {
        m_result = Result.None;
    }

    /// <summary>
    /// Sets that a vehicle has been selected.
    /// </summary>
    public void SetPaused()
    {
        m_result = Result.Paused;
    }

    /// <summary>
    /// Get the result.
    /// </summary>
    public Result GetResult()
    {
        return m_result;
    }

    /// <summary>
    /// Result when either buying or info is selected. Just remember when doing 'buy'!
    /// </summary>
    public LoadingScreen.UpgradeDef GetBuyUpgradeDef()
    {
        return m_buyUpgradeDef;
    }

    /// <summary>
    /// Sets up a button, so it may be bought or ticked. Only activates it if required.
    /// </summary>
    private void SetupButton(int index, bool enabled, string upgradeName, bool locked)
    {
        UpgradeButton upgradeButton = m_upgradeButtons[index];
        upgradeButton.Show();

        int i2 = 2*index;
        m_buttons[i2+1] = upgradeButton.GetBuyGUIButton();

        SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;

        // Free upgrades are always selected.
        if (LoadingScreen.m_singleton.IsUpgradeFree(upgradeName))
        {
            // Free upgrades are ticked without the count or buy checks, and without the confirm
            // sound.
            Select(i2, true);

            // The free buttons cannot be bought.
            m_buttons[i2].EnableButton();
            m_buttons[i2+1].DisableButton();
        }
        else if (enabled)
        {
            Select(i2, true);
        }
        // Make sure the locked or hidden state is displayed.
        else if (locked || saveGameData.IsUpgradeHidden(upgradeName))
        {
            upgradeButton.LockButton();
        }
    }

	public enum Result
	{
        None,
        Buy,
        Info,
        Paused,
	}
}
