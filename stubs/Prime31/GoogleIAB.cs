// Stand-in for the Google Play in-app billing plug-in: a store that answers unpaid (no purchase is made).
using System;
using System.Collections.Generic;
using Prime31;

public class GooglePurchase
{
	public string productId;
	public string developerPayload;
}

public class GoogleSkuInfo
{
	public string productId;
	public string price;
}

public static class GoogleIAB
{
	static bool s_paid;
	static List<GooglePurchase> s_owned = new List<GooglePurchase>();

	// Test-only: makes purchases succeed (true) or fail as in play (false, the default); clears owned items.
	public static void TestSetPaid(bool paid)
	{
		s_paid = paid;
		s_owned.Clear();
	}

	/// <summary>
	/// These three have no effect in this stub, unlike the plug-in's versions.
	/// </summary>
	public static void enableLogging(bool on) { }
	public static void setAutoVerifySignatures(bool on) { }
	public static void unbindService() { }
	/// <summary>
	/// The public key is ignored and billing is always reported as supported. This stub never
	/// raises billingNotSupportedEvent, queryInventoryFailedEvent or
	/// purchaseCompleteAwaitingVerificationEvent.
	/// </summary>
	public static void init(string publicKey) => PluginCallbacks.Later(GoogleIABManager.BillingSupported);

	public static void queryInventory(string[] skus)
	{
		List<GooglePurchase> purchases = new List<GooglePurchase>(s_owned);
		List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
			infos.Add(new GoogleSkuInfo { productId = sku, price = "--" });
		PluginCallbacks.Later(() => GoogleIABManager.QueryInventorySucceeded(purchases, infos));
	}

	public static void purchaseProduct(string sku, string developerPayload)
	{
		if (!s_paid)
		{
			PluginCallbacks.Later(() => GoogleIABManager.PurchaseFailed("Purchase of " + sku + " failed: no payment was made"));
			return;
		}
		GooglePurchase purchase = new GooglePurchase { productId = sku, developerPayload = developerPayload };
		s_owned.Add(purchase);
		PluginCallbacks.Later(() => GoogleIABManager.PurchaseSucceeded(purchase));
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase = s_owned.Find(p => p.productId == sku);
		if (null == purchase)
		{
			PluginCallbacks.Later(() => GoogleIABManager.ConsumePurchaseFailed(sku + " is not owned"));
			return;
		}
		s_owned.Remove(purchase);
		PluginCallbacks.Later(() => GoogleIABManager.ConsumePurchaseSucceeded(purchase));
	}

	public static void consumeProducts(string[] skus)
	{
		foreach (string sku in skus)
			consumeProduct(sku);
	}
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void BillingSupported() => billingSupportedEvent?.Invoke();
	internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) => queryInventorySucceededEvent?.Invoke(purchases, skus);
	internal static void PurchaseSucceeded(GooglePurchase purchase) => purchaseSucceededEvent?.Invoke(purchase);
	internal static void PurchaseFailed(string error) => purchaseFailedEvent?.Invoke(error);
	internal static void ConsumePurchaseSucceeded(GooglePurchase purchase) => consumePurchaseSucceededEvent?.Invoke(purchase);
	internal static void ConsumePurchaseFailed(string error) => consumePurchaseFailedEvent?.Invoke(error);
}
