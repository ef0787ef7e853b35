// Stand-in for the Google Play billing plug-in (GoogleIAB, GoogleIABManager events, purchases,
// sku details, Prime31.Utils). Billing is supported and the inventory holds no purchases. A
// purchase answers unpaid (purchaseFailedEvent) unless a test sets Paid; consuming a product
// that is not owned fails.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchase
{
	public string productId;

	public override string ToString()
	{
		return "GooglePurchase " + productId;
	}
}

public class GoogleSkuInfo
{
	public string productId;
	public string title;
	public string price;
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

	internal static void BillingSupported()
	{
		billingSupportedEvent?.Invoke();
	}

	internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		queryInventorySucceededEvent?.Invoke(purchases, skus);
	}

	internal static void PurchaseSucceeded(GooglePurchase purchase)
	{
		purchaseSucceededEvent?.Invoke(purchase);
	}

	internal static void PurchaseFailed(string error)
	{
		purchaseFailedEvent?.Invoke(error);
	}

	internal static void ConsumePurchaseSucceeded(GooglePurchase purchase)
	{
		consumePurchaseSucceededEvent?.Invoke(purchase);
	}

	internal static void ConsumePurchaseFailed(string error)
	{
		consumePurchaseFailedEvent?.Invoke(error);
	}
}

public static class GoogleIAB
{
	// Set only by a test's own call: the store then takes the payment.
	public static bool Paid;
	private static List<string> _owned = new List<string>();

	public static void init(string publicKey)
	{
		GoogleIABManager.BillingSupported();
	}

	public static void queryInventory(string[] skus)
	{
		List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
		foreach (string sku in skus) {
			GoogleSkuInfo info = new GoogleSkuInfo();
			info.productId = sku;
			info.title = sku;
			info.price = "";
			infos.Add(info);
		}
		GoogleIABManager.QueryInventorySucceeded(new List<GooglePurchase>(), infos);
	}

	public static void purchaseProduct(string sku)
	{
		if (!Paid) {
			GoogleIABManager.PurchaseFailed("payment declined: " + sku);
			return;
		}
		_owned.Add(sku);
		GooglePurchase purchase = new GooglePurchase();
		purchase.productId = sku;
		GoogleIABManager.PurchaseSucceeded(purchase);
	}

	public static void consumeProduct(string sku)
	{
		if (!_owned.Remove(sku)) {
			GoogleIABManager.ConsumePurchaseFailed("item not owned: " + sku);
			return;
		}
		GooglePurchase purchase = new GooglePurchase();
		purchase.productId = sku;
		GoogleIABManager.ConsumePurchaseSucceeded(purchase);
	}
}

namespace Prime31
{
	public static class Utils
	{
		public static void logObject(object obj)
		{
			List<string> items = new List<string>();
			foreach (object item in (IEnumerable)obj) {
				items.Add(item is GoogleSkuInfo ? ((GoogleSkuInfo)item).productId : item.ToString());
			}
			Debug.Log("[" + string.Join(", ", items) + "]");
		}
	}
}
