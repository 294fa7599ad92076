/*
 * Detail screen for an upgrade sold as a store purchase. Show records the UpgradeDef, spawns its
 * icon at the locator, fills the name, description and store price, shows the buy button only when
 * buyOption is true, and hides the ad note after any IAP. Update latches a Result. A buy press
 * asks StoreManager to purchase the upgrade by name, then later frames wait for Buy or a return to
 * Idle. Hide destroys the spawned icon, so each Show needs a matching Hide.
 */
using UnityEngine;
using Prime31;

public class BuyIAPUpgradeScreen : GUIScreen
{
  // EXTERNAL REFERENCES
  public Transform m_upgradeIconLocator;

  public TextMesh  m_name;
  public TextMesh  m_description;

  public GUIButton m_buyButton;

  public GUIButton m_cancelButton;

  public GameObject m_adNote;

  public TextMesh m_cost;

  // INTERNAL MODEL
  public enum Result
  {
    None,
    Cancel,
    Buy,
  }

  enum State
  {
    Idle,
    WaitingForPurchase,
  }

  GameObject m_gameObject; // the menu object

  GameObject m_buyButtonGO;

  Result m_result;

  State m_state;

  GameObject m_iconInstance;

  LoadingScreen.UpgradeDef m_upgradeDef;

  protected override void Awake()
  {
    base.Awake();

    m_gameObject = gameObject;

    m_buyButtonGO = m_buyButton.gameObject;
  }

  void Update()
  {
    if (Result.None != m_result) return;

    // While the store is working, each frame polls it and returns before any button is read.
    if (State.WaitingForPurchase == m_state)
    {
      switch (StoreManager.m_singleton.GetState())
      {
        // ClearPurchaseResult in every branch consumes the store outcome so it is not seen again.
        case StoreManager.State.PurchaseSuccessful:
          m_result = Result.Buy;
          StoreManager.m_singleton.ClearPurchaseResult();
          Utils.HideActivityView();
          break;

        case StoreManager.State.PurchaseCancelled:
          m_state = State.Idle;
          StoreManager.m_singleton.ClearPurchaseResult();
          Utils.HideActivityView();
          break;

        // Failed and Ready both report BUY_FAIL. States not listed keep the screen waiting.
        case StoreManager.State.PurchaseFailed:
        case StoreManager.State.Ready:
          m_state = State.Idle;
          StoreManager.m_singleton.ClearPurchaseResult();
          Utils.HideActivityView();
          Utils.ShowErrorMessage("BUY_FAIL");
          break;

        case StoreManager.State.Idle:
          m_state = State.Idle;
          StoreManager.m_singleton.ClearPurchaseResult();
          Utils.HideActivityView();
          Utils.ShowErrorMessage("BUY_NOSTORE");
          break;
      }

      return;
    }

    // drive the GUI
    m_buyButton.Clear();
    m_cancelButton.Clear();

    UpdateButtonStates();

    if (m_buyButton.IsJustPressed())
    {
      SoundSystem.m_singleton.StartEvent(SoundSystem.Source.FX, "Confirm");

      // The purchase is keyed by m_upgradeDef's upgrade name, set in Show. If the store refuses to
      // start, the screen ends with Cancel.
      if (StoreManager.m_singleton.PurchaseUpgrade(m_upgradeDef.m_upgradeName))
      {
        m_state = State.WaitingForPurchase;
        Utils.ShowBezelActivityViewWithLabel("BUY_CONTACTING_STORE");
      }
      else
      {
        m_result = Result.Cancel;
        Utils.ShowErrorMessage("BUY_NOSTORE");
      }

      return;
    }

    // Cancel or the back key ends the screen. The button is still driven when buying is off.
    if (m_cancelButton.IsJustPressed() || Utils.IsBackPressed())
      m_result = Result.Cancel;
  }

  // buyoption indicates whether to offer the option to buy it, or just show its details
  public void Show(LoadingScreen.UpgradeDef upgradeDef, bool buyOption)
  {
    m_upgradeDef = upgradeDef;

    GameObject iconPrefab = upgradeDef.m_iconPrefab;

    m_result = Result.None;
    m_state  = State.Idle;

    m_gameObject.SetActive(true);

    // The icon is placed at the locator's position and rotation. A failed cast to GameObject
    // yields null and is only logged.
    m_iconInstance = Instantiate(iconPrefab, m_upgradeIconLocator.position, m_upgradeIconLocator.rotation) as GameObject;

    if (null == m_iconInstance)
      Debug.LogError("Failed to create " + iconPrefab.name);

    m_name.text = Language.Get(upgradeDef.m_displayName);

    string description = upgradeDef.m_description;

    // Any Android description other than the empty string replaces the default description before
    // localisation.
    if (string.Empty != upgradeDef.m_descriptionAndroid)
    {
      description = upgradeDef.m_descriptionAndroid;
    }

    m_description.text = Language.Get(description);

    StoreManager sm = StoreManager.m_singleton;

    m_cost.text = sm.GetCost(upgradeDef.m_iapID);

    // With buyOption false, only the buy button is hidden, so the screen just shows the details
    // with Cancel.
    m_buyButtonGO.SetActive(buyOption);

    SaveGameData sg = SaveGame.m_singleton.m_saveGameData;

    if (sg.GetMadeIAP())
      m_adNote.SetActive(false);
    else
      m_adNote.SetActive(true);
  }

  public void Hide()
  {
    // The icon is destroyed before deactivation so the next Show can spawn a fresh one without
    // stacking icons.
    Destroy(m_iconInstance);  m_iconInstance = null;

    m_gameObject.SetActive(false);
  }

  public Result GetResult()
  {
    return m_result;
  }
}
