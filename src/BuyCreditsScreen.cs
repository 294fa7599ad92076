/*
 * Credit-pack purchase screen that callers poll. Show resets the state, hides the sponsor offer
 * once a "Sponsored" upgrade is owned, hides the ad note after any IAP, and fills five cost labels
 * from StoreManager. Update latches one Result. A pack press starts a store purchase by button
 * index, and later frames wait on StoreManager's state until it settles on Buy or falls back to
 * Idle with an error message. On Buy the caller reads GetResult and GetAmount, then calls Hide.
 */
using UnityEngine;
using Prime31;

public class BuyCreditsScreen : GUIScreen
{

  // EXTERNAL REFERENCES
  public GUIButton[] m_buyButtons;
  public GUIButton m_sponsorButton;
  public GameObject m_sponsorParent;
  public GUIButton m_freeCreditsButton;
  public GUIButton m_cancelButton;
  public GameObject m_adNote;

  public TextMesh[]  m_costs;

  // INTERNAL MODEL
  public enum Result
  {
    None,
    Cancel,
    Buy,
    Sponsor,
    FreeCredits
  }

  enum State
  {
    Idle,
    WaitingForPurchase
  }

  GameObject m_gameObject; // the menu object

  Result m_result;
  int    m_amount;

  State m_state;
  
  protected override void Awake()
  {
    base.Awake();

    LoadingScreen ls = LoadingScreen.m_singleton;

    // Button k is used as index k into m_creditsPackAmounts and as the pack index for
    // PurchaseCredits, so the counts must match. A mismatch is only logged.
    int[] packAmounts = ls.m_creditsPackAmounts;
    int   count       = packAmounts.Length;

    if (m_buyButtons.Length != count)
      Debug.LogError("Incorrect number of Credit Packs found in BuyCreditsScreen!");

    m_gameObject = gameObject;
  }

  void Update()
  {
    if (Result.None != m_result) return;

    // While a purchase is pending, every frame returns here without reading any button.
    if (State.WaitingForPurchase == m_state)
    {
      switch (StoreManager.m_singleton.GetState())
      {
        // Each branch calls ClearPurchaseResult so the store's outcome is consumed once and the
        // next purchase starts fresh.
        case StoreManager.State.PurchaseSuccessful:
          m_result = Result.Buy;
          StoreManager.m_singleton.ClearPurchaseResult();
          Utils.HideActivityView();
          break;

        // A user-cancelled purchase returns silently to Idle. The result stays None, so the screen
        // stays open for another choice.
        case StoreManager.State.PurchaseCancelled:
          m_state = State.Idle;
          StoreManager.m_singleton.ClearPurchaseResult();
          Utils.HideActivityView();
          break;

        // A failure and a store already back at Ready both report BUY_FAIL. Any state not listed
        // here leaves the screen waiting.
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
    for (int k = 0; k < m_buyButtons.Length; k++)
      m_buyButtons[k].Clear();

    m_sponsorButton.Clear();
    m_freeCreditsButton.Clear();
    m_cancelButton.Clear();

    UpdateButtonStates();

    for (int k = 0; k < m_buyButtons.Length; k++)
    {
      if (m_buyButtons[k].IsJustPressed())
      {
        SoundSystem.m_singleton.StartEvent(SoundSystem.Source.FX, "Confirm");
        
        LoadingScreen ls = LoadingScreen.m_singleton;
        // The amount is recorded at press time, before the store answers. For example, pressing
        // button 2 stores m_creditsPackAmounts[2] for GetAmount to return after Buy.
        m_amount = ls.m_creditsPackAmounts[k];

        if (StoreManager.m_singleton.PurchaseCredits(k))
        {
          m_state = State.WaitingForPurchase;
          Utils.ShowBezelActivityViewWithLabel("BUY_CONTACTING_STORE");
        }
        else
        {
          // If the store refuses to start a purchase, the screen ends with Cancel and shows
          // BUY_NOSTORE.
          m_result = Result.Cancel;
          Utils.ShowErrorMessage("BUY_NOSTORE");
        }
        
        return;
      }
    }

    if (m_sponsorButton.IsJustPressed())
    {
      m_result = Result.Sponsor;
      
      SoundSystem.m_singleton.StartEvent(SoundSystem.Source.FX, "Confirm");
    }
    else if (m_freeCreditsButton.IsJustPressed())
    {
      SaveGameData sg = SaveGame.m_singleton.m_saveGameData;

      // SetTappedFreeCredits' return value is passed to analytics as whether this was the first
      // tap.
      bool firstTap = sg.SetTappedFreeCredits();
      Analytics.TappedFreeCredits(firstTap);
      
      m_result = Result.FreeCredits;
      
      SoundSystem.m_singleton.StartEvent(SoundSystem.Source.FX, "Confirm");
    }
    else if (m_cancelButton.IsJustPressed() || Utils.IsBackPressed())
      m_result = Result.Cancel;
  }

  public void Show()
  {
    m_result = Result.None;
    m_state  = State.Idle;

    m_gameObject.SetActive(true);
    
    SaveGameData sg = SaveGame.m_singleton.m_saveGameData;

    int sponsorCount = sg.GetUpgradeCount("Sponsored");

    // Owning at least one "Sponsored" upgrade hides the sponsor offer.
    if (0 < sponsorCount)
      m_sponsorParent.SetActive(false);
    else
      m_sponsorParent.SetActive(true);

    if (sg.GetMadeIAP())
      m_adNote.SetActive(false);
    else
      m_adNote.SetActive(true);

    StoreManager sm = StoreManager.m_singleton;

    // The indices are fixed, so m_costs needs at least five entries, and entry 4 holds the
    // Sponsored price.
    m_costs[0].text = sm.GetCost(StoreManager.IAPID.CreditsPack1);
    m_costs[1].text = sm.GetCost(StoreManager.IAPID.CreditsPack2);
    m_costs[2].text = sm.GetCost(StoreManager.IAPID.CreditsPack3);
    m_costs[3].text = sm.GetCost(StoreManager.IAPID.CreditsPack4);
    m_costs[4].text = sm.GetCost(StoreManager.IAPID.Sponsored);
  }

  public void Hide()
  {
    m_gameObject.SetActive(false);
  }

  public Result GetResult()
  {
    return m_result;
  }

  public int GetAmount()
  {
    return m_amount;
  }
}
