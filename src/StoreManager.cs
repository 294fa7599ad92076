/*
 * Drives Google Play in-app billing through the GoogleIAB plugin as a state machine that callers
 * poll with GetState. Start subscribes to the plugin's events and initialises billing. When
 * billing is supported, the inventory is queried, any owned credit packs are consumed, and their
 * IDs are queued until ResetUnconsumedCredits turns them into a credit total; the state then
 * settles at Ready. A purchase or restore started from Idle initialises billing again and
 * continues once the inventory arrives. Result states remain until the caller calls
 * ClearPurchaseResult or ClearRestoreResult.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoreManager : MonoBehaviour
{
    /// <summary>
    /// The first six values index m_productIds in order; None has no product ID.
    /// </summary>
    public enum IAPID
    {
        CreditsPack1,
        CreditsPack2,
        CreditsPack3,
        CreditsPack4,
        Bailout,
        Sponsored,
        None
    }

    /// <summary>
    /// Idle means billing is not initialised or has failed; Ready means the inventory is loaded and
    /// a purchase or restore may start.
    /// </summary>
    public enum State
    {
        Idle,
        Initialising,
        WaitingForProductList,
        Consuming,
        Ready,

        PurchaseWaitingForProductList,
        Purchase,
        PurchaseVerifying,
        PurchaseSuccessful,
        PurchaseFailed,

        PurchaseCancelled,

        Restore,
        RestoreFailed,
        RestoreFinished
    }

    public static StoreManager m_singleton = null;
    /// <summary>
    /// Raised once for each owned product ID when a restore's inventory query succeeds.
    /// </summary>
    public static event Action<string> m_restoreIAPEvent;

    State m_state;
    /// <summary>
    /// SKU details from the latest successful inventory query, read by GetCost for prices.
    /// </summary>
    List<GoogleSkuInfo> m_skus;

    /// <summary>
    /// The two halves are concatenated and passed to GoogleIAB.init at every initialisation.
    /// </summary>
    string publicKey0 = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_PART_1";
    string publicKey1 = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_PART_2";

    string[] m_productIds = new string[]
    {
        "creditspack1",
        "creditspack2",
        "creditspack3",
        "creditspack4",
        "bailout",
        "sponsored"
    };
    /// <summary>
    /// The product held while billing initialises for a purchase that was started from Idle.
    /// </summary>
    string m_productID = string.Empty;

    /// <summary>
    /// Credit packs sent for consumption after a start-up inventory query; each is removed as its
    /// consumption succeeds.
    /// </summary>
    List<string> m_IDsToConsume = new List<string>();
    /// <summary>
    /// Credit packs consumed from the inventory but not yet added to the player's credits; drained
    /// by ResetUnconsumedCredits.
    /// </summary>
    List<string> m_consumableIDsNotCredited = new List<string>();

    void Awake()
    {
        // A second instance leaves the first one as the singleton.
        if (m_singleton)
        {
            Debug.LogError("StoreManager.Awake called for a second time!");
            return;
        }

        m_singleton = this;
    }
    
    public State GetState()
    {
        return m_state;
    }

    public void ClearPurchaseResult()
    {
        // Nothing to clear when no operation is in progress.
        if (State.Idle == m_state || State.Ready == m_state)
        {
            return;
        }
        else if (State.PurchaseSuccessful != m_state && State.PurchaseCancelled != m_state && State.PurchaseFailed != m_state)
        {
            Debug.LogError("StoreManager.ClearPurchaseResult() called with invalid state " + m_state);
        }
        // Any other state is still reset to Ready after the error is logged.
        m_state = State.Ready;
    }

    public void ClearRestoreResult()
    {
        if (State.Idle == m_state || State.Ready == m_state)
        {
            return;
        }
        else if (State.RestoreFinished != m_state && State.RestoreFailed != m_state)
        {
            Debug.LogError("StoreManager.ClearRestoreResult() called with invalid state " + m_state);
        }
        // Restore results return to Idle rather than Ready.
        m_state = State.Idle;
    }

    void Start()
    {
        m_state = State.Initialising;

        GoogleIAB.enableLogging(false);

        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;

        // The result of this call arrives through billingSupportedEvent or
        // billingNotSupportedEvent.
        GoogleIAB.init(publicKey0 + publicKey1);
    }

    void OnDestroy()
    {
        GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;

        GoogleIAB.unbindService();
    }

    public string GetCost(IAPID productID)
    {
        // Prices are unknown until an inventory query has succeeded, so callers get an empty
        // string.
        if (null == m_skus)
        {
            return string.Empty;
        }

        int productIDInt = (int)productID; 
        // e.g. IAPID.None is 6, past the last product ID, so it is logged and gives an empty
        // string.
        if (productIDInt >= m_productIds.Length)
        {
            Debug.LogError("StoreManager.GetCost() Invalid productID " + productID);
            return string.Empty;            
        }

        string productIdString = m_productIds[productIDInt];
        for (int i = 0; i < m_skus.Count; i++)
        {
            if (productIdString == m_skus[i].productId)
            {
                return m_skus[i].price;
            }
        }

        Debug.LogError("StoreManager.GetCost() Missing " + productIdString);
        return string.Empty;
    }

    public bool PurchaseCredits(int packNum)
    {
        // Only the four credit packs, indices 0 to 3, can be bought through this method.
        if (0 > packNum || packNum >= 4)
        {
            return false;
        }
        return Purchase(m_productIds[packNum]);
    }

    public bool PurchaseUpgrade(string upgradeName)
    {
        // Names are lowercased to match the product IDs, e.g. "Bailout" becomes "bailout".
        return Purchase(upgradeName.ToLower());
    }

    public int ResetUnconsumedCredits()
    {
        int creditsToAdd = 0;
        // Drains the list so each consumed pack is credited once; e.g. creditspack1 and
        // creditspack3 add 20000 + 150000 = 170000, and unknown IDs add nothing.
        while (0 < m_consumableIDsNotCredited.Count)
        {
            string consumedID = m_consumableIDsNotCredited[0];
            m_consumableIDsNotCredited.Remove(consumedID);

            if (m_productIds[0] == consumedID)
            {
                creditsToAdd += 20000;
            }
            else if (m_productIds[1] == consumedID)
            {
                creditsToAdd += 50000;
            }
            else if (m_productIds[2] == consumedID)
            {
                creditsToAdd += 150000;
            }
            else if (m_productIds[3] == consumedID)
            {
                creditsToAdd += 350000;
            }
        }
        return creditsToAdd;
    }

    public bool RestoreCompletedTransactions()
    {
        // Only one operation runs at a time; any in-progress or uncleared result state refuses the
        // restore.
        if (m_state != State.Ready && State.Idle != m_state)
        {
            return false;
        }
        bool wasIdle = State.Idle == m_state;
        m_state = State.Restore;

        // From Idle, billing is initialised again; billingSupportedEvent keeps the Restore state
        // and queries the inventory, whose result is then handled as a restore.
        if (wasIdle)
        {
            GoogleIAB.init(publicKey0 + publicKey1);
        }
        else
        {
            GoogleIAB.queryInventory(m_productIds);
        }    
        return true;
    }

    public bool NoValidationsPending()
    {
        return true;
    }

    bool Purchase(string productID)
    {
        if (m_state != State.Ready && State.Idle != m_state)
        {
            return false;
        }
        // Billing is initialised first, and queryInventorySucceededEvent starts the stored
        // purchase once the inventory arrives.
        if (State.Idle == m_state)
        {
            m_productID = productID;
            GoogleIAB.init(publicKey0 + publicKey1);
            m_state = State.PurchaseWaitingForProductList;
            return true;
        }
        m_state = State.Purchase;
        // The device identifier is sent as the developer payload; the success events treat any
        // purchase whose payload differs as fake.
        GoogleIAB.purchaseProduct(productID, SystemInfo.deviceUniqueIdentifier);
        return true;
    }

    void billingSupportedEvent()
    {
        // Signature checking is handed to the plugin before the first inventory query.
        GoogleIAB.setAutoVerifySignatures(true);
        GoogleIAB.queryInventory(m_productIds);

        // A pending purchase or restore keeps its state so that queryInventorySucceededEvent can
        // route the result to it.
        if (State.PurchaseWaitingForProductList != m_state && State.Restore != m_state)
        {
            m_state = State.WaitingForProductList;
        }
    }

    void billingNotSupportedEvent(string error)
    {
        // A purchase waiting for billing falls back to Idle here, so its stored product is never
        // bought.
        if (State.Restore == m_state)
        {
            m_state = State.RestoreFailed;
        }
        else
        {
            m_state = State.Idle;
        }
    }

    void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        // Cached on every success, including the purchase and restore routes below.
        m_skus = skus;

        if (State.PurchaseWaitingForProductList == m_state)
        {
            m_state = State.Purchase;
            GoogleIAB.purchaseProduct(m_productID, SystemInfo.deviceUniqueIdentifier);
            return;
        }
        else if (State.Restore == m_state)
        {
            if (null != m_restoreIAPEvent)
            {
                for (int purchaseIdx = 0; purchaseIdx < purchases.Count; purchaseIdx++)
                {
                    m_restoreIAPEvent(purchases[purchaseIdx].productId);
                }
            }
            m_state = State.RestoreFinished;
        }
        else
        {
            // No purchase or restore is pending, so this is the start-up query: owned credit packs
            // are consumed and every other product is left as it is.
            m_IDsToConsume.Clear();
            for (int purchaseIdx = 0; purchaseIdx < purchases.Count; purchaseIdx++)
            {
                string productId = purchases[purchaseIdx].productId;
                // We only want to consume our credits
                if (m_productIds[0] == productId ||
                    m_productIds[1] == productId ||
                    m_productIds[2] == productId ||
                    m_productIds[3] == productId)
                {
                    m_IDsToConsume.Add(productId);
                }
            }
            if (0 < m_IDsToConsume.Count)
            {
                // Ready is reached once every consumption has succeeded, or as soon as one fails.
                m_state = State.Consuming;
                GoogleIAB.consumeProducts(m_IDsToConsume.ToArray());
            }
            else
            {
                m_state = State.Ready;
            }
        }
    }

    void queryInventoryFailedEvent(string error)
    {
        if (State.Restore == m_state)
        {
            m_state = State.RestoreFailed;
        }
        else
        {
            m_state = State.Idle;
        }
    }

    void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
    }

    void purchaseSucceededEvent(GooglePurchase purchase)
    {
        if (m_state == State.Purchase)
        {
            if (SystemInfo.deviceUniqueIdentifier == purchase.developerPayload)
            {
                string purchaseId = purchase.productId;
                // Bailout and sponsored are never consumed and succeed at once; credit packs stay
                // in Purchase until consumePurchaseSucceededEvent sets PurchaseSuccessful.
                if (m_productIds[4] == purchaseId || m_productIds[5] == purchaseId)
                {
                    // Bailout - no need to validate on the server
                    // Sponsored
                    m_state = State.PurchaseSuccessful;
                }
                else
                {
                    // Consumable product
                    GoogleIAB.consumeProduct(purchaseId);
                }
            }
            else
            {
                // Fake purchase
                m_state = State.PurchaseFailed;
            }
        }
    }

    void purchaseFailedEvent(string error)
    {
        // Failure reports outside an active purchase are ignored.
        if (m_state == State.Purchase)
        {
            m_state = State.PurchaseFailed;
        }
    }

    void consumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        if (SystemInfo.deviceUniqueIdentifier == purchase.developerPayload)
        {
            // A start-up consumption queues the ID for crediting; a consumption that follows a
            // purchase only reports success and queues nothing.
            if (State.Consuming == m_state)
            {
                m_IDsToConsume.Remove(purchase.productId);
                m_consumableIDsNotCredited.Add(purchase.productId);
                if (0 == m_IDsToConsume.Count)
                {
                    m_state = State.Ready;
                }
            }
            else
            {
                m_state = State.PurchaseSuccessful;
            }
        }
        else
        {
            // Fake purchase
            m_state = State.PurchaseFailed;
        }
    }

    void consumePurchaseFailedEvent(string error)
    {
        if (State.Consuming == m_state)
        {
            // One failed consumption ends the start-up pass at Ready; the remaining IDs are
            // collected again at the next inventory query.
            m_state = State.Ready;
        }
        else
        {
            m_state = State.PurchaseFailed;
        }
    }
}
