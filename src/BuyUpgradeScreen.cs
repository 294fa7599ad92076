/*
 * Detail screen for a consumable upgrade offered in several credit packs. Unless the upgrade is
 * hidden and free, Show spawns the icon, shows the owned count and one flashing buy button per
 * pack, and hides the rest. Update latches a Result. Pressing button k reads pack k's cost and
 * amount and compares the cost with the saved credits. The caller then reads GetResult, GetCost
 * and GetAmount and calls Hide, which destroys the icon.
 */
using UnityEngine;
using Prime31;

public class BuyUpgradeScreen : GUIScreen
{
  // EXTERNAL REFERENCES
  public Transform m_upgradeIconLocator;

  public TextMesh m_name;
  public TextMesh m_count;
  public TextMesh m_description;

  public FlashingButton[] m_buyButtons;
  public TextMesh[]       m_costTexts;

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

  GameObject m_countGO;

  Result m_result;

  LoadingScreen.UpgradeDef m_upgradeDef;

  GameObject m_iconInstance;

  int m_cost;
  int m_amount;

  protected override void Awake()
  {
    base.Awake();

    // The cost texts and buttons are paired by index, so their counts must match. A mismatch is
    // only logged.
    if (m_costTexts.Length != m_buyButtons.Length)
      Debug.LogError("Incorrect number of Buy Buttons in BuyUpgradeScreen!");

    m_gameObject = gameObject;

    m_countGO = m_count.gameObject;
  }

  void Update()
  {
    if (Result.None != m_result) return;

    // drive the GUI
    for (int k = 0; k < m_buyButtons.Length; k++)
      m_buyButtons[k].Clear();

    m_cancelButton.Clear();

    UpdateButtonStates();

    for (int k = 0; k < m_buyButtons.Length; k++)
    {
      // Button k maps to pack k. Show activates only the buttons that have a pack, so inactive
      // ones are not expected to report presses.
      if (m_buyButtons[k].IsJustPressed())
      {
        LoadingScreen.Pack pack = m_upgradeDef.m_packs[k];

        m_cost   = pack.m_cost;
        m_amount = pack.m_amount;

        int credits = SaveGame.m_singleton.m_saveGameData.GetCredits();

        // The cost and amount are kept even when the purchase is refused. For example, a cost of
        // 100 with 99 credits gives InsufficientFunds, and 100 gives Buy.
        if (credits < m_cost)
          m_result = Result.InsufficientFunds;
        else
          m_result = Result.Buy;

        return;
      }
    }

    if (m_cancelButton.IsJustPressed() || Utils.IsBackPressed())
      m_result = Result.Cancel;
  }

  public void Show(LoadingScreen.UpgradeDef upgradeDef)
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

    // A hidden and free upgrade shows only its details: the count and every buy control are turned
    // off.
    if (sg.IsUpgradeHidden(name) && LoadingScreen.m_singleton.IsUpgradeFree(name))
    {
      m_countGO.SetActive(false);

      for (int k = 0; k < m_buyButtons.Length; k++)
      {
        m_buyButtons[k].gameObject.SetActive(false);
        m_costTexts[k].gameObject.SetActive(false);
      }

      return;
    }

    m_countGO.SetActive(true);

    int count = SaveGame.m_singleton.m_saveGameData.GetUpgradeCount(upgradeDef.m_upgradeName);

    // The display is capped, so an owned count of 1500 shows as "x999".
    m_count.text = "x" + Mathf.Min(count, 999);   // limit the number of displayed upgrades to 999

    LoadingScreen.Pack[] packs = upgradeDef.m_packs;

    // Extra packs are only logged here.
    if (packs.Length > m_buyButtons.Length)
      Debug.LogError("Too many upgrade packs in " + name + ". Max is " + m_buyButtons.Length);

    for (int k = 0; k < packs.Length; k++)
    {
      m_buyButtons[k].gameObject.SetActive(true);
      m_costTexts[k].gameObject.SetActive(true);

      LoadingScreen.Pack pack = packs[k];
      int cost = pack.m_cost;

      // No space is inserted, so a cost of 100 reads as "100" directly followed by the short
      // currency text.
      m_costTexts[k].text = cost + Language.Get("CURRENCY_SHORT");
    }

    // make sure unused buttons are hidden
    for (int k = packs.Length; k < m_buyButtons.Length; k++)
    {
      m_buyButtons[k].gameObject.SetActive(false);
      m_costTexts[k].gameObject.SetActive(false);
    }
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

  public int GetAmount()
  {
    return m_amount;
  }
}
