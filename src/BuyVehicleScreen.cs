/*
 * Detail screen for a vehicle. Show spawns the vehicle icon and three best-with upgrade icons at
 * their locators, fills the name and description and, when buyOptions is true, shows the buy
 * button with the vehicle's credit cost. Update latches a Result. A buy press becomes Buy or
 * InsufficientFunds by comparing saved credits with m_cost, and cancel or back becomes Cancel.
 * Both Hide and OnDestroy destroy the spawned icons.
 */
using UnityEngine;
using Prime31;

public class BuyVehicleScreen : GUIScreen
{
  // EXTERNAL REFERENCES
  public Transform m_vehicleIconLocator;

  public TextMesh  m_name;
  public TextMesh  m_description;

  public Transform m_upgradeIconLocator1;
  public Transform m_upgradeIconLocator2;
  public Transform m_upgradeIconLocator3;

  public TextMesh      m_costText;
  public FlashingButton       m_buyButton;

  public GUIButton m_cancelButton;

  // INTERNAL MODEL
  public enum Result
  {
    None,
    Cancel,
    InsufficientFunds,
    Buy,
  }

  GameObject m_gameObject; // the menu object

  GameObject m_costTextGO;
  GameObject m_buyButtonGO;

  Result m_result;

  GameObject m_iconInstance;
  GameObject m_upgradeIconInstance1;
  GameObject m_upgradeIconInstance2;
  GameObject m_upgradeIconInstance3;

  int m_cost;

  protected override void Awake()
  {
    base.Awake();

    m_gameObject = gameObject;

    m_costTextGO = m_costText.gameObject;
    m_buyButtonGO  = m_buyButton.gameObject;
  }

  void OnDestroy()
  {
    // The icons are separate scene objects, so they are destroyed here too in case the screen is
    // destroyed while showing them.
    Destroy(m_iconInstance);

    Destroy(m_upgradeIconInstance1);
    Destroy(m_upgradeIconInstance2);
    Destroy(m_upgradeIconInstance3);
  }

  void Update()
  {
    if (Result.None != m_result) return;

    // drive the GUI
    m_buyButton.Clear();
    m_cancelButton.Clear();

    UpdateButtonStates();

    if (m_buyButton.IsJustPressed())
    {
      int credits = SaveGame.m_singleton.m_saveGameData.GetCredits();

      // Only the buy path of Show sets m_cost. For example, a cost of 2000 with 1500 credits gives
      // InsufficientFunds.
      if (credits < m_cost)
        m_result = Result.InsufficientFunds;
      else
        m_result = Result.Buy;
    }
    else if (m_cancelButton.IsJustPressed() || Utils.IsBackPressed())
      m_result = Result.Cancel;
  }

  // buyOptions indicates whether to display the credit buy options (unlocked levels are false)
  public void Show(LoadingScreen.VehicleDef vehicleDef, bool buyOptions)
  {
    m_result = Result.None;

    m_gameObject.SetActive(true);

    m_iconInstance = CreateIcon(vehicleDef.m_iconPrefab, m_vehicleIconLocator);

    m_upgradeIconInstance1 = CreateIcon(vehicleDef.m_bestWithIconPrefab1, m_upgradeIconLocator1);
    m_upgradeIconInstance2 = CreateIcon(vehicleDef.m_bestWithIconPrefab2, m_upgradeIconLocator2);
    m_upgradeIconInstance3 = CreateIcon(vehicleDef.m_bestWithIconPrefab3, m_upgradeIconLocator3);

    m_name.text = Language.Get(vehicleDef.m_displayName);

    m_description.text = Language.Get(vehicleDef.m_description);

    // With buyOptions false, the cost and buy button are hidden and m_cost is left untouched.
    if (buyOptions)
    {
      m_costTextGO.SetActive(true);
      m_buyButtonGO.SetActive(true);

      m_cost = vehicleDef.m_cost;

      // For example, a cost of 1500 reads as "1500" followed by a space and the localised currency
      // name.
      m_costText.text = string.Format("{0} {1}", m_cost.ToString(), Language.Get("CURRENCY_NAME"));
    }
    else
    {
      m_costTextGO.SetActive(false);
      m_buyButtonGO.SetActive(false);
    }
  }

  public void Hide()
  {
    // The references are cleared after destruction so each Show fills them with fresh instances.
    Destroy(m_iconInstance);                m_iconInstance = null;
    Destroy(m_upgradeIconInstance1);  m_upgradeIconInstance1 = null;
    Destroy(m_upgradeIconInstance2);  m_upgradeIconInstance2 = null;
    Destroy(m_upgradeIconInstance3);  m_upgradeIconInstance3 = null;

    m_gameObject.SetActive(false);
  }

  public Result GetResult()
  {
    return m_result;
  }

  public int GetCost()
  {
    return m_cost;
  }

  /// <summary>
  /// Spawns a prefab at a locator's position and rotation. If the cast to GameObject fails, it logs
  /// the prefab name and returns null.
  /// </summary>
  GameObject CreateIcon(GameObject iconPrefab, Transform iconLocator)
  {
    GameObject go = Instantiate(iconPrefab, iconLocator.position, iconLocator.rotation) as GameObject;

    if (null == go)
      Debug.LogError("Failed to create " + iconPrefab.name);

    return go;
  }
}
