/*
 * Connects the GoogleIAB plugin's billing events to the game while the component is enabled. Once
 * billing is reported as supported, it queries the store for the eleven product ids that
 * IAPConnection buys; inventory results and errors are only logged. A successful purchase is
 * mapped from its product id to a code for GameEngine.PurchaseCorns and then consumed, while a
 * failed purchase sends the code "FAIL". Handlers are added in OnEnable and removed in OnDisable,
 * so the two lists must stay in step.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;


public class MyGoogleIABEventListener : MonoBehaviour
{
	public MyGoogleIABEventListener() {
	}

// Listens to all the GoogleIABManager events. All event listeners MUST be removed before this object is disposed!
	void OnEnable()
	{
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
		
	}


	/// <summary>
	/// Each -= must name the same method added in OnEnable. Because the events are static, a
	/// handler left attached would keep being called after this component is disabled.
	/// </summary>
	void OnDisable()
	{
		// Remove all event handlers
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -=
			purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
		
	}


	void billingSupportedEvent()
	{
		Debug.Log( GetType().ToString() + "billingSupportedEvent" );
		
		// These ids must match those passed to GoogleIAB by IAPConnection and those tested in
		// purchaseSucceededEvent.
		string[] skus = new string[]
		{
			"eq4_2000coins",
			"eq4_5000coins",
			"eq4_12000coins",
			"eq4_21000coins",
			"eq4_32000coins",
			"eq4_45000coins",
			"eq4_99999coins",
			"eq4_removead",
			"eq4_2min",
			"eq4_5min",
			"eq4_full"
		};
		
		GoogleIAB.queryInventory( skus );
	}


	void billingNotSupportedEvent( string error )
	{
		Debug.Log( GetType().ToString() + "billingNotSupportedEvent: " + error );
	}


	/// <summary>
	/// Nothing from the result is stored: purchases the user already owns are not credited here.
	/// Only the counts and each sku's id, title and price reach the log.
	/// </summary>
	void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		Debug.Log( GetType().ToString() + string.Format( "queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count ) );
		Prime31.Utils.logObject( purchases );
		Prime31.Utils.logObject( skus );
		
		for( int i = 0; i < skus.Count; i++ )
		{
			Debug.Log( GetType().ToString() + " sku[" + i + "].productId=" + skus[i].productId );
			Debug.Log( GetType().ToString() + " sku[" + i + "].title=" + skus[i].title );
			Debug.Log( GetType().ToString() + " sku[" + i + "].price=" + skus[i].price );
		}
	}


	void queryInventoryFailedEvent( string error )
	{
		Debug.Log( GetType().ToString() + "queryInventoryFailedEvent: " + error );
	}

	void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		Debug.Log( GetType().ToString() + "purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature );
	}


	/// <summary>
	/// Each product id is tested against every branch, but the ids are distinct, so at most one
	/// branch runs. An id not listed is only logged: it is neither credited nor consumed. Every
	/// listed product, including eq4_removead and eq4_full, is consumed right after its code is
	/// passed to the game, so the store lets it be bought again.
	/// </summary>
	void purchaseSucceededEvent( GooglePurchase purchase )
	{
		Debug.Log( GetType().ToString() + "purchaseSucceededEvent: " + purchase );
		
		if( purchase.productId.Equals( "eq4_2000coins" ) )
		{
			GameEngine.GetInstance().PurchaseCorns("2000C");
			
			GoogleIAB.consumeProduct("eq4_2000coins");
		}
		
		if( purchase.productId.Equals( "eq4_5000coins" ) )
		{
			GameEngine.GetInstance().PurchaseCorns("5000C");
			
			GoogleIAB.consumeProduct("eq4_5000coins");
		}
		
		if( purchase.productId.Equals( "eq4_12000coins" ) )
		{
			GameEngine.GetInstance().PurchaseCorns("12000C");
			
			GoogleIAB.consumeProduct("eq4_12000coins");
		}
		
		if( purchase.productId.Equals( "eq4_21000coins" ) )
		{
			GameEngine.GetInstance().PurchaseCorns("21000C");
			
			GoogleIAB.consumeProduct("eq4_21000coins");
		}
		
		if( purchase.productId.Equals( "eq4_32000coins" ) )
		{
			GameEngine.GetInstance().PurchaseCorns("32000C");
			
			GoogleIAB.consumeProduct("eq4_32000coins");
		}
		
		if( purchase.productId.Equals( "eq4_45000coins" ) )
		{
			GameEngine.GetInstance().PurchaseCorns("45000C");

			GoogleIAB.consumeProduct("eq4_45000coins");
		}
		
		if( purchase.productId.Equals( "eq4_99999coins" ) )
		{
			GameEngine.GetInstance().PurchaseCorns("99999C");

			GoogleIAB.consumeProduct("eq4_99999coins");
		}
		
		if( purchase.productId.Equals( "eq4_removead" ) )
		{
			GameEngine.GetInstance().PurchaseCorns("IADRemove");
			
			GoogleIAB.consumeProduct("eq4_removead");
		}
		
		if( purchase.productId.Equals( "eq4_2min" ) )
		{
			GameEngine.GetInstance().PurchaseCorns("2MIN");

			GoogleIAB.consumeProduct("eq4_2min");
		}
		
		if( purchase.productId.Equals( "eq4_5min" ) )
		{
			GameEngine.GetInstance().PurchaseCorns("5MIN");
			
			GoogleIAB.consumeProduct("eq4_5min");
		}
		
		if( purchase.productId.Equals( "eq4_full" ) )
		{
			GameEngine.GetInstance().PurchaseCorns("FULL");

			GoogleIAB.consumeProduct("eq4_full");
		}
	}


	/// <summary>
	/// The game receives the same "FAIL" code for every failure; the error text goes only to the
	/// log.
	/// </summary>
	void purchaseFailedEvent( string error )
	{
		Debug.Log( GetType().ToString() + "purchaseFailedEvent: " + error );

		GameEngine.GetInstance().PurchaseCorns("FAIL");
	}


	/// <summary>
	/// Only logs. Crediting already happened in purchaseSucceededEvent, before consumption was
	/// requested.
	/// </summary>
	void consumePurchaseSucceededEvent( GooglePurchase purchase )
	{
		Debug.Log( GetType().ToString() + "consumePurchaseSucceededEvent: " + purchase );
	}


	void consumePurchaseFailedEvent( string error )
	{
		Debug.Log( GetType().ToString() + "consumePurchaseFailedEvent: " + error );
	}
}
