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

// The plug-in's events, kept as delegate fields so that GoogleIAB below can raise them.
public static class GoogleIABManager
{
	public static Action billingSupportedEvent;
	public static Action<string> billingNotSupportedEvent;
	public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static Action<string> queryInventoryFailedEvent;
	public static Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static Action<GooglePurchase> purchaseSucceededEvent;
	public static Action<string> purchaseFailedEvent;
	public static Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static Action<string> consumePurchaseFailedEvent;
}

public static class GoogleIAB
{
	// Set only by a test's own call: the store then takes the payment.
	public static bool Paid;
	private static List<string> _owned = new List<string>();

	public static void init(string publicKey)
	{
		GoogleIABManager.billingSupportedEvent?.Invoke();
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
		GoogleIABManager.queryInventorySucceededEvent?.Invoke(new List<GooglePurchase>(), infos);
	}

	public static void purchaseProduct(string sku)
	{
		if (!Paid) {
			GoogleIABManager.purchaseFailedEvent?.Invoke("payment declined: " + sku);
			return;
		}
		_owned.Add(sku);
		GooglePurchase purchase = new GooglePurchase();
		purchase.productId = sku;
		GoogleIABManager.purchaseSucceededEvent?.Invoke(purchase);
	}

	public static void consumeProduct(string sku)
	{
		if (!_owned.Remove(sku)) {
			GoogleIABManager.consumePurchaseFailedEvent?.Invoke("item not owned: " + sku);
			return;
		}
		GooglePurchase purchase = new GooglePurchase();
		purchase.productId = sku;
		GoogleIABManager.consumePurchaseSucceededEvent?.Invoke(purchase);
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
