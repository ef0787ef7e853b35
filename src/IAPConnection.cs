/*
 * Gives the game one lazily created object through which store purchases are started. On Android
 * each buy method hands a fixed product id to the GoogleIAB plugin, asking it first to consume
 * that id and then to purchase it. Results come back as GoogleIABManager events, which
 * MyGoogleIABEventListener handles.
 */
using System.Runtime.InteropServices;

using UnityEngine;


public class IAPConnection {
	
	private const int IAP_CONNECTION_TIME_OUT = 60;
	
	private bool _purchasing;

	
	/// <summary>
	/// Set by GetInstance on its first call; the private constructor means no other code can create
	/// a second instance.
	/// </summary>
	private static IAPConnection _instance;
	
	/// <summary>
	/// "__Internal" makes Unity resolve these functions from code statically linked into the
	/// player, as on iOS, rather than from a separate library.
	/// </summary>
	[DllImport ("__Internal")]
	private static extern bool CanPurchase();
	
	[DllImport ("__Internal")]
	private static extern void Buy2000C();
	
	[DllImport ("__Internal")]
	private static extern void Buy5000C();
	
	[DllImport ("__Internal")]
	private static extern void Buy12000C();
	
	[DllImport ("__Internal")]
	private static extern void Buy21000C();
	
	[DllImport ("__Internal")]
	private static extern void Buy32000C();
	
	[DllImport ("__Internal")]
	private static extern void Buy45000C();
	
	[DllImport ("__Internal")]
	private static extern void Buy99999C();
	
	[DllImport ("__Internal")]
	private static extern void BuyiAD();
	
	[DllImport ("__Internal")]
	private static extern void Buy2Minetes();
	
	[DllImport ("__Internal")]
	private static extern void Buy5Minutes();
	
	[DllImport ("__Internal")]
	private static extern void BuyFullPackage();
	
	[DllImport ("__Internal")]
	private static extern void RestorePurchase();
	
	private IAPConnection() {
		
	}
	
	/// <summary>
	/// Not locked, so the first call should come from a single thread such as Unity's main thread.
	/// </summary>
	public static IAPConnection GetInstance() {
		if ( _instance == null ) {
			_instance = new IAPConnection();
		}
		return _instance;
	}
	
	// api
	public void ReadProductInfo() {
		
	}
	
	/// <summary>
	/// Always reports true; no connectivity check is made.
	/// </summary>
	public bool NetworkActive() {
		return true;
	}
	
	// Android
	public void Buy2000Corns() {
		// Every buy method issues a consume request and then a purchase request for the same id.
		// That id must also appear in MyGoogleIABEventListener.purchaseSucceededEvent, or a
		// completed purchase is never credited to the game.
		GoogleIAB.consumeProduct("eq4_2000coins");
		GoogleIAB.purchaseProduct("eq4_2000coins");
	}
	
	public void Buy5000Corns() {
		GoogleIAB.consumeProduct("eq4_5000coins");
		GoogleIAB.purchaseProduct("eq4_5000coins");
	}
	
	public void Buy12000Corns() {
		GoogleIAB.consumeProduct("eq4_12000coins");
		GoogleIAB.purchaseProduct("eq4_12000coins");
	}
	
	public void Buy21000Corns() {
		GoogleIAB.consumeProduct("eq4_21000coins");
		GoogleIAB.purchaseProduct("eq4_21000coins");
	}
	
	public void Buy32000Corns() {
		GoogleIAB.consumeProduct("eq4_32000coins");
		GoogleIAB.purchaseProduct("eq4_32000coins");
	}
	
	public void Buy45000Corns() {
		GoogleIAB.consumeProduct("eq4_45000coins");
		GoogleIAB.purchaseProduct("eq4_45000coins");
	}
	
	public void Buy99999Corns() {
		GoogleIAB.consumeProduct("eq4_99999coins");
		GoogleIAB.purchaseProduct("eq4_99999coins");
	}
	
	public void BuyiADRemove() {
		GoogleIAB.consumeProduct("eq4_removead");
		GoogleIAB.purchaseProduct("eq4_removead");
	}
	
	public void Buy2Min() {
		GoogleIAB.consumeProduct("eq4_2min");
		GoogleIAB.purchaseProduct("eq4_2min");
	}
	
	public void Buy5Min() {
		GoogleIAB.consumeProduct("eq4_5min");
		GoogleIAB.purchaseProduct("eq4_5min");
	}
	
	public void BuyFullPack() {
		GoogleIAB.consumeProduct("eq4_full");
		GoogleIAB.purchaseProduct("eq4_full");
	}
	
	public void RestorePurchaseEx() {
	}

	/// <summary>
	/// A plain flag with no logic; nothing in this class reads or sets it.
	/// </summary>
	public bool Purchasing
	{
		get 
		{
			return _purchasing;
		}
		set
		{
			_purchasing = value;
		}
	}
}
