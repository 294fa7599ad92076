using UnityEngine;

/// <summary>
/// Used to select a vehicle.
/// </summary>
public class VehicleSelect : GUIListScreen
{
    /// <summary>
    /// Prefabs.
    /// </summary>
    public GameObject m_costPrefab;
    public GameObject m_buyPrefab;
    public GameObject m_infoPrefab;

    private GameObject[] m_vehicleButtonGOs;

    private VehicleButton[] m_vehicleButtons;

    private Result m_result;

    // Stored when a vehicle is selected to be bought.
    private LoadingScreen.VehicleDef m_buyVehicleDef;
    private int m_buyVehicleIndex;

    // True if the cutscene is open and playing, which blocks the initial vehicle. See usage.
    private bool m_cutsceneActive;

    /// <summary>
    /// Choose a random vehicle button.
    /// </summary>
    public void ChooseRandomVehicle()
    {
        // Each vehicle owns three slots in m_buttons, so multiplying by 3 targets the vehicle's
        // icon slot rather than its buy or info slot.
        Select(3*Random.Range(0, m_vehicleButtonGOs.Length));
    }

    /// <summary>
    /// Called when the object is destoyed.
    /// </summary>
    protected override void OnDestroy()
    {
        if (m_vehicleButtonGOs != null)
        {
            for (int i = 0; i < m_vehicleButtonGOs.Length; i++)
            {
                GameObject.Destroy(m_vehicleButtonGOs[i]);
            }
            m_vehicleButtonGOs = null;
            m_vehicleButtons = null;
        }
        base.OnDestroy();
    }

    /// <summary>
    /// Update is called every frame.
    /// </summary>
    protected override void Update()
    {
        // While a Buy, Info or Paused result is waiting, the list takes no input until the caller
        // clears it with ClearResult, Buy or Show.
        if (m_result != Result.None)
        {
            return;
        }
        base.Update();
    }

    /// <summary>
    /// Init buttons.
    /// </summary>
    public void Init(bool cutsceneActive)
    {
        m_cutsceneActive = cutsceneActive;
        m_result = Result.None;

        int i = 0;
        Vector3 pos = m_buttonPosition.position;

        LoadingScreen loadingScreen = LoadingScreen.m_singleton;
        SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
        LoadingScreen.VehicleDef vehicleDef;
        vehicleDef = loadingScreen.GetVehicleUntilCompleted();
        // In the single-vehicle case only one vehicle is shown, but it still needs its three slots
        // (icon, buy, info).
        if (IgnoreOwnerShip())
        {
            m_vehicleButtonGOs = new GameObject[1];
            m_vehicleButtons = new VehicleButton[1];
            m_buttons = new GUIButton[3];
            CreateButton(vehicleDef, i, ref pos, true);
        }
        else
        {
            // The arrays are sized from the save data's non-hidden count, and the loop below must
            // fill exactly that many. If the loop finds fewer, the trailing slots stay null. If it
            // finds more, CreateButton indexes past the end of the arrays before this check runs.
            int numNonHiddenVehicles = saveGameData.GetNumberNonHiddenVehicles();

            m_vehicleButtonGOs = new GameObject[numNonHiddenVehicles];
            m_vehicleButtons = new VehicleButton[numNonHiddenVehicles];
            m_buttons = new GUIButton[3*numNonHiddenVehicles];

            foreach (LoadingScreen.VehicleDef vehicleUntilCompletedDef in loadingScreen.m_vehicleDefinitions)
            {
                var purchase = saveGameData.GetVehiclePurchaseStatus(vehicleUntilCompletedDef.m_vehicleName);
                if (purchase == SaveGameData.PurchaseStatus.Hidden)
                {
                    continue;
                }
                CreateButton(vehicleUntilCompletedDef, i, ref pos, false);
                i++;
            }
            // This catches a mismatch between GetNumberNonHiddenVehicles and the Hidden checks
            // done in the loop.
            if (i != numNonHiddenVehicles)
            {
                Debug.LogError("Logic error!");
            }
        }

        CalcMaxY();
        CreateTicks();
    }

    /// <summary>
    /// Deinit buttons.
    /// </summary>
    public void DeInit()
    {
        if (m_vehicleButtonGOs != null)
        {
            // DeInit assumes CreateTicks ran in Init, so m_tickInstances is set whenever
            // m_vehicleButtonGOs is set.
            for (int i = 0; i < m_tickInstances.Length; i++)
            {
                GameObject.Destroy(m_tickInstances[i]);
            }
            for (int i = 0; i < m_vehicleButtonGOs.Length; i++)
            {
                GameObject.Destroy(m_vehicleButtonGOs[i]);
            }
            m_tickInstances = null;
            m_vehicleButtonGOs = null;
            m_buttons = null;
        }
    }

    /// <summary>
    /// Determine if the ownership should be ignored.
    /// </summary>
    private bool IgnoreOwnerShip()
    {
        LoadingScreen loadingScreen = LoadingScreen.m_singleton;
        SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
        LoadingScreen.VehicleDef vehicleDef;
        vehicleDef = loadingScreen.GetVehicleUntilCompleted();
        // The first level: everyone gets the Popo (and the Popo only). And during the cutscene: we want a single-sized button.
        return (null != vehicleDef) &&
            (!saveGameData.HasLevelBeenCompleted(Application.loadedLevelName) || m_cutsceneActive);
    }

    /// <summary>
    /// Check if the hidden vehicles have changed since init.
    /// </summary>
    private bool HiddenVehiclesChanged()
    {
        LoadingScreen loadingScreen = LoadingScreen.m_singleton;
        LoadingScreen.VehicleDef[] vehicleDefs = loadingScreen.m_vehicleDefinitions;
        SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
        int i = 0;
        for (int vi = 0; vi < vehicleDefs.Length; vi++)
        {
            LoadingScreen.VehicleDef vehicleDef = vehicleDefs[vi];
            var purchase = saveGameData.GetVehiclePurchaseStatus(vehicleDef.m_vehicleName);
            if (purchase == SaveGameData.PurchaseStatus.Hidden)
            {
                continue;
            }
            // The list counts as changed if the non-hidden vehicles differ from the buttons in
            // count or in order, since button i must match the i-th non-hidden definition.
            if (i >= m_vehicleButtons.Length)
            {
                return true;
            }
            if (vehicleDef != m_vehicleButtons[i].GetVehicleDef())
            {
                return true;
            }
            i++;
        }
        if (i != m_vehicleButtons.Length)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Show buttons.
    /// </summary>
    public void Show()
    {
        // Need to reset the result, in case SelectVehicle->LootExplanationScreen, then exit. It will have the 'LootExplanationScreen' result.
        m_result = Result.None;

        if (IgnoreOwnerShip())
        {
            m_vehicleButtons[0].SetOwned(true);
        }
        else
        {
            // The buttons are rebuilt only when the visible vehicle set changed. Otherwise only
            // their owned state is refreshed from the save data.
            if (HiddenVehiclesChanged())
            {
                DeInit();
                Init(m_cutsceneActive);
            }
            else
            {
                SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
                foreach (VehicleButton vb in m_vehicleButtons)
                {
                    vb.SetOwned(IgnoreOwnerShip() || saveGameData.IsVehicleOwned(vb.GetVehicleDef().m_vehicleName));
                }
            }
        }
    }

    /// <summary>
    /// Get selected vehicle def.
    /// </summary>
    public LoadingScreen.VehicleDef GetSelectedVehicleDef()
    {
        // Integer division maps any of a vehicle's three slots to its button. For example, slots
        // 6, 7 and 8 all give button 2.
        VehicleButton b = m_vehicleButtons[GetSelectedIndex() / 3];
        return b.GetVehicleDef();
    }

    /// <summary>
    /// Select a vehicle. Takes into account that it might not be owned yet.
    /// </summary>
    public override bool Select(int index)
    {
        LoadingScreen loadingScreen = LoadingScreen.m_singleton;
        SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
        LoadingScreen.VehicleDef vehicleDef = loadingScreen.GetVehicleUntilCompleted();
        // This is the same test as IgnoreOwnerShip, minus the cutscene case. On an uncompleted
        // first level, ownership is not checked.
        if ((null != vehicleDef) && !saveGameData.HasLevelBeenCompleted(Application.loadedLevelName))
        {
            if ((index % 3) == 2)
            {
                m_result = Result.Info;
                m_buyVehicleDef = vehicleDef;
                m_buyVehicleIndex = index;
            }
            else
            {
                // The icon and buy slots both collapse to the icon slot. For example, index 7
                // becomes 6.
                base.Select(3 * (index / 3)); // pick the index to funnel to the button press.
            }
        }
        else
        {
            VehicleButton vehicleButton = m_vehicleButtons[index / 3];
            vehicleDef = vehicleButton.GetVehicleDef();
            var purchase = saveGameData.GetVehiclePurchaseStatus(vehicleDef.m_vehicleName);
            // For a locked vehicle, any of its slots, including info, gives a Buy result instead
            // of selecting it.
            if (purchase == SaveGameData.PurchaseStatus.Locked)
            {
                m_result = Result.Buy;
                m_buyVehicleDef = vehicleDef;
                m_buyVehicleIndex = index;
            }
            else
            {
                if ((index % 3) == 2)
                {
                    m_result = Result.Info;
                    m_buyVehicleDef = vehicleDef;
                    m_buyVehicleIndex = index;
                }
                else
                {
                    base.Select(3 * (index / 3)); // pick the index to funnel to the button press.
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Buy the selected vehicle.
    /// </summary>
    public void Buy()
    {
        string name = m_buyVehicleDef.m_vehicleName;

        // Do the purchase.
        SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
        saveGameData.UnlockVehicle(name, m_buyVehicleDef.m_cost);

        SocialManager.m_singleton.ReportCompleted("grp.BoughtAVehicle", name);
        LoadingScreen.m_singleton.UpdateAllDoneAchievement(name);

        int unlockedWithChpt = m_buyVehicleDef.m_unlockedWithChpt;
        // Chapters 1 and 2 each have their own collection achievement, with the chapter number
        // appended to the id. For example, chapter 2 gives "grp.OwnAllVehicles2".
        if(1 == unlockedWithChpt || 2 == unlockedWithChpt)
        {
            // check if all additional vehicles are owned
            bool ownsAllVehicles = true;
            foreach (LoadingScreen.VehicleDef vehicleDef in LoadingScreen.m_singleton.m_vehicleDefinitions)
            {
                if (unlockedWithChpt == vehicleDef.m_unlockedWithChpt &&
                    !saveGameData.IsVehicleOwned(vehicleDef.m_vehicleName))
                {
                    ownsAllVehicles = false;
                    break;
                }
            }
            if (ownsAllVehicles)
                SocialManager.m_singleton.ReportCompleted("grp.OwnAllVehicles" + unlockedWithChpt, name);
        }
        // Any vehicle with a chapter above 0 also counts toward the overall collection. So one
        // purchase in chapter 1 or 2 can report both achievements.
        if (0 < unlockedWithChpt)
        {
            // check if all additional vehicles are owned
            bool ownsAllVehicles = true;
            foreach (LoadingScreen.VehicleDef vehicleDef in LoadingScreen.m_singleton.m_vehicleDefinitions)
            {
                if (0 < vehicleDef.m_unlockedWithChpt &&
                    !saveGameData.IsVehicleOwned(vehicleDef.m_vehicleName))
                {
                    ownsAllVehicles = false;
                    break;
                }
            }
            if (ownsAllVehicles)
                SocialManager.m_singleton.ReportCompleted("grp.OwnAllVehicles", name);
        }

        // analytics
        Analytics.BuyVehicle(name);

        // Update the button and delete the cost.
        GameObject vehicleButtonGO = m_vehicleButtonGOs[m_buyVehicleIndex / 3];
        // m_buyVehicleIndex is a slot index, so dividing by 3 recovers the vehicle from whichever
        // slot was pressed.
        VehicleButton vehicleButton = m_vehicleButtons[m_buyVehicleIndex / 3];
        vehicleButton.SetOwned(true);
        GameObject costGO = Utils.FindChild(vehicleButtonGO, m_costPrefab.name + "(Clone)");
        if (null == costGO)
        {
            Debug.LogError("Failed to find cost GO!");
        }
        costGO.SetActive(false);

        // Select it.
        base.Select(m_buyVehicleIndex);
        // The result is cleared after selecting, so Update resumes handling input.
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
    public LoadingScreen.VehicleDef GetBuyVehicleDef()
    {
        return m_buyVehicleDef;
    }


    /// <summary>
    /// Select the specified vehicle.
    /// </summary>
    public void Select(LoadingScreen.VehicleDef vehicleDef)
    {
        if (vehicleDef == null)
        {
            Debug.LogError("Null vehicle def!");
        }
        for (int i = 0; i < m_vehicleButtons.Length; i++)
        {
            VehicleButton vb = m_vehicleButtons[i];
            if (vb.GetVehicleDef() == vehicleDef)
            {
                // The vehicle is selected through its icon slot, which applies the same ownership
                // and Buy/Info handling as a tap.
                Select(3*i);

                Vector3 p = m_transform.localPosition;
                // This scrolls the list in proportion to the button's position. For example,
                // button 2 of 8 sits 0.25 of the way from min Y to max Y.
                p.y = Utils.InterpolateFloat((float)i/(float)m_vehicleButtons.Length, GetMinY(), GetMaxY());
                m_transform.localPosition = p;

                return;
            }
        }
        Debug.LogError("Invalid vehicle def " + vehicleDef.m_vehicleName);
    }

    /// <summary>
    /// Create the button.
    /// </summary>
    private void CreateButton(LoadingScreen.VehicleDef vehicleDef, int i, ref Vector3 pos, bool ignoreOwnership)
    {
        // Instantiate.
        if (null == vehicleDef.m_iconPrefab)
        {
            Debug.LogError("Missing Icon Prefab in " + vehicleDef.m_vehicleName);
        }
        GameObject vehicleButtonGO = GameObject.Instantiate(vehicleDef.m_iconPrefab) as GameObject;
        if (null == vehicleButtonGO)
        {
            Debug.LogError("Failed to create " + vehicleDef.m_iconPrefab.name);
        }

        // Need these to position the button and the transform sub-parts
        GameObject colliderGO = Utils.FindChild(vehicleButtonGO, "Collider");
        if (null == colliderGO)
        {
            Debug.LogError("Failed to find collider for " + vehicleDef.m_iconPrefab.name);
        }
        BoxCollider colliderBC = colliderGO.GetComponent<BoxCollider>();

        // Move down, except for the lowest in the list.
        if (i != 0)
        {
            // The spacing between buttons is split in two. The previous button subtracted half its
            // height minus its center plus m_buttonSpacing, and this line subtracts half of this
            // button's height plus its center. With size 2, center 0 and spacing 0.1, each step is
            // 2.1.
            pos.y -= 0.5f * colliderBC.size.y + colliderBC.center.y;
        }

        // Set pos. Actually, collider BC extends down as positive z, because the vehicle is rotated about x.
        Transform t = vehicleButtonGO.transform;
        t.parent = m_transform;
        t.localRotation = Quaternion.identity;
        t.position = pos;

        // Buy and info prefabs
        // Make sure everything is positioned appropriately above a centerish position of the trunk.
        float y = colliderGO.transform.position.y + colliderBC.center.y;

        // Make child instances and parent them to this transform.
        GameObject buyGO = CreateButtonChild(m_buyPrefab, t, y);
        GameObject infoGO = CreateButtonChild(m_infoPrefab, t, y);
        GameObject m_costInstance = CreateButtonChild(m_costPrefab, t, y);

        bool owned = true;

        // Owned? Check the save data.
        SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
        var purchase = saveGameData.GetVehiclePurchaseStatus(vehicleDef.m_vehicleName);
        if (!ignoreOwnership)
        {
            if (purchase == SaveGameData.PurchaseStatus.Locked)
            {
                owned = false;
            }
        }

        // Set the arrays.
        m_vehicleButtonGOs[i] = vehicleButtonGO;
        // The slot layout is 3i for the icon, 3i+1 for buy and 3i+2 for info. Select and Buy rely
        // on this with / 3 and % 3.
        int i3 = 3*i;
        m_buttons[i3] = vehicleButtonGO.GetComponent<GUIButton>();
        if (null == m_buttons[i3])
        {
            Debug.LogError("Missing GUIButton in " + vehicleButtonGO.name);
        }
        m_buttons[i3+1] = buyGO.GetComponentInChildren<GUIButton>();
        if (null == m_buttons[i3+1])
        {
            Debug.LogError("Missing GUIButton in " + buyGO.name);
        }
        m_buttons[i3+2] = infoGO.GetComponentInChildren<GUIButton>();
        if (null == m_buttons[i3+2])
        {
            Debug.LogError("Missing GUIButton in " + infoGO.name);
        }

        VehicleButton vehicleButton = vehicleButtonGO.GetComponent<VehicleButton>();
        if (null == vehicleButton)
        {
            Debug.LogError("Missing VehicleButton in " + vehicleButtonGO.name);
        }
        vehicleButton.Init(vehicleDef, buyGO, m_costInstance, infoGO, owned);
        m_vehicleButtons[i] = vehicleButton;

        // Position for next time.
        pos.y -= 0.5f*colliderBC.size.y - colliderBC.center.y + m_buttonSpacing;
    }

    /// <summary>
    /// Create the button child.
    /// </summary>
    private GameObject CreateButtonChild(GameObject prefab, Transform parentT, float posY)
    {
        GameObject instance = GameObject.Instantiate(prefab) as GameObject;
        Transform t = instance.transform;
        t.parent = parentT;
        t.localRotation = Quaternion.identity;
        // The child starts at the parent's origin, and then only its world Y is overridden, so X
        // and Z follow the parent.
        t.localPosition = Vector3.zero;
        Vector3 p = t.position;
        p.y = posY;
        t.position = p;
        return instance;
    }


	public enum Result
	{
        None,
        Buy,
        Info,
        Paused,
	}
}
