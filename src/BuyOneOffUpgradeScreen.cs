/*
 * Detail screen for a single-pack upgrade bought with in-game credits. Show spawns the icon and
 * fills the texts. It shows the buy button and the first pack's cost unless buying is off or the
 * upgrade is both hidden and free. Update latches a Result, and a buy press compares the saved
 * credits with the first pack's cost to give InsufficientFunds or Buy. The caller reads the cost
 * through GetCost, since no credits are deducted here.
 */
using UnityEngine;
using Prime31;

public class BuyOneOffUpgradeScreen : GUIScreen
{
  // EXTERNAL REFERENCES
  public Transform m_upgradeIconLocator;

  public TextMesh  m_name;
  public TextMesh  m_description;

  public GUIButton m_buyButton;
  public TextMesh  m_costText;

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

  GameObject m_buyButtonGO;
  GameObject m_costTextGO;

  Result m_result;

  LoadingScreen.UpgradeDef m_upgradeDef;

  GameObject m_iconInstance;

  int m_cost;

  protected override void Awake()
  {
    base.Awake();

    m_gameObject = gameObject;

    m_buyButtonGO = m_buyButton.gameObject;
    m_costTextGO  = m_costText.gameObject;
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
      // The cost is read at press time from pack 0. For example, a cost of 500 with 300 credits
      // gives InsufficientFunds, while exactly 500 gives Buy.
      LoadingScreen.Pack pack = m_upgradeDef.m_packs[0];
      m_cost = pack.m_cost;

      int credits = SaveGame.m_singleton.m_saveGameData.GetCredits();

      if (credits < m_cost)
        m_result = Result.InsufficientFunds;
      else
        m_result = Result.Buy;

      return;
    }

    if (m_cancelButton.IsJustPressed() || Utils.IsBackPressed())
      m_result = Result.Cancel;
  }

  // buyoption indicates whether to offer the option to buy it, or just show its details
  public void Show(LoadingScreen.UpgradeDef upgradeDef, bool buyOption)
  {
    m_upgradeDef = upgradeDef;

    GameObject iconPrefab = upgradeDef.m_iconPrefab;

    m_result = Result.None;

    m_gameObject.SetActive(true);

    m_iconInstance = Instantiate(iconPrefab, m_upgradeIconLocator.position, m_upgradeIconLocator.rotation) as GameObject;

    if (null == m_iconInstance)
      Debug.LogError("Failed to create " + iconPrefab.name);

    m_name.text = Language.Get(upgradeDef.m_displayName);

    m_description.text = Language.Get(upgradeDef.m_description);

    SaveGameData sg = SaveGame.m_singleton.m_saveGameData;

    string name = upgradeDef.m_upgradeName;

    // The buy controls are hidden when the upgrade is both hidden and free, or when buying is off.
    // The early return leaves the cost text unchanged.
    if ((sg.IsUpgradeHidden(name) && LoadingScreen.m_singleton.IsUpgradeFree(name)) ||
        (false == buyOption))
    {
      m_buyButtonGO.SetActive(false);
      m_costTextGO.SetActive(false);

      return;
    }

    m_buyButtonGO.SetActive(true);
    m_costTextGO.SetActive(true);

    LoadingScreen.Pack[] packs = upgradeDef.m_packs;

    // Only packs[0] is ever used, so extra packs are logged but ignored.
    if (1 < packs.Length)
      Debug.LogError("Too many upgrade packs in " + name + ". Max is 1");

    LoadingScreen.Pack pack = packs[0];
    int cost = pack.m_cost;

    // For example, a cost of 250 shows as "250" followed by a space and the localised currency
    // name.
    m_costText.text = cost + " " + Language.Get("CURRENCY_NAME");
  }

  public void Hide()
  {
    Destroy(m_iconInstance);  m_iconInstance = null;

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
}
