using UnityEngine;
using System.Runtime.InteropServices;

/// <summary>
/// Wrapper Class for iOS/Android StoreKit Implementation
/// </summary>

public static class StoreFrameworkWrapper{
	
	//------------------------------------------------------ change for android	
	[DllImport ("androidcore")] extern static private void UnityOS_TestValue(string value);
	/// <summary>
	/// The native library name is resolved at load time; every extern below fails with
	/// DllNotFoundException on the first call if it is not packaged.
	/// </summary>
	[DllImport ("androidcore")] extern static private void UnityOS_RequestPurchase(string productID);
	[DllImport ("androidcore")] extern static private void UnityOS_RequestProductInfo(string productID);
	[DllImport ("androidcore")] extern static private void UnityOS_RegisterUnityObject(string obj);
	[DllImport ("androidcore")] extern static private void UnityOS_ShowAlert(string title, string body, string ok, string cancel);
	[DllImport ("androidcore")] extern static private int UnityOS_IAB_GetTotalItems();
	[DllImport ("androidcore")] extern static private System.IntPtr UnityOS_IAB_GetProductInfo();
	[DllImport ("androidcore")] extern static private System.IntPtr UnityOS_IAB_GetTransactionReceipt(string obj);
	[DllImport ("androidcore")] extern static private bool UnityOS_isKStore();
	[DllImport ("androidcore")] extern static private void UnityOS_IAB_ResetmTotalItems();
	[DllImport ("androidcore")] extern static private System.IntPtr UnityOS_getCurrencySymbol();
	
	//------------------------------------------------------
	public static void init(){
		Debug.Log("StoreKitManager_Init");
		UnityOS_TestValue("1111111111111111111111111111111111111");	//just for test
	}
	/// <summary>
	/// Validate the service availability and request the product information for productIDs.
	/// </summary>
	/// <param name="productIDs">Product identifiers, as recognized by Apple, separated by commas.</param>
	public static void requestProductInfo(string productIDs){
		Debug.Log("requestProductInfo: "+productIDs);
		// The native item count is cleared before a new request, so getProductInfo reads zero
		// until the new product data arrives.
		UnityOS_IAB_ResetmTotalItems();
		UnityOS_RequestProductInfo(productIDs);
	}
	/// <summary>
	/// Purchases the product.
	/// </summary>
	/// <param name="productID">Product ID.</param>
	public static void purchaseProduct(string productID){
		Debug.Log("purchaseProduct: "+productID);
		UnityOS_RequestPurchase(productID);
	}
	
	/// <summary>
	/// Purchases the product multiple times
	/// </summary>
	/// <param name="productID">Product ID to purchase</param>
	/// <param name="nCount">Number of items</param>
	public static void purchaseProduct(string productID,  int nCount){
		Debug.Log("purchaseProduct: "+productID+" count: "+ nCount);
		// nCount is only logged; the native side is asked for a single purchase either way.
		UnityOS_RequestPurchase(productID);
	}
	/// <summary>
	/// Finishs the pending transaction.
	/// </summary>
	/// <param name="transactionID">Transactions I.</param>
	public static void finishPendingTransaction(string transactionID){
		// This only logs; nothing is sent to the native layer.
		Debug.Log("finishPendingTransaction: "+transactionID);
	}
	/// <summary>
	/// Gets the transaction receipt.
	/// </summary>
	/// <returns>The transaction receipt.</returns>
	public static string getTransactionReceipt(string transactionID){
		System.IntPtr pStringResult = UnityOS_IAB_GetTransactionReceipt(transactionID);
		// PtrToStringAnsi returns null for a zero pointer, so callers have to accept a null
		// receipt.
		string StringResult = Marshal.PtrToStringAnsi(pStringResult);
		return StringResult;
	}
	/// <summary>
	/// Registers a callback function on a GameObject that gets called when SKPaymentTransactionObserver returns a request, either a transaction, a restored transaction, a failed transaction or a payment download.
	/// </summary>
	/// <param name="unityObjectName">Unity object name.</param>
	public static void registerUnityObject(string unityObjectName){
		Debug.Log("registerUnityObject: "+unityObjectName);
		UnityOS_RegisterUnityObject(unityObjectName);
	}
	/// <summary>
	/// Returns the price of the requested productID
	/// </summary>
	/// <returns>The localized price.</returns>
	/// <param name="price">Price.</param>
	public static string getLocalizedPrice(float price){
		System.IntPtr pStringResult = UnityOS_getCurrencySymbol();
		string currencyResult = Marshal.PtrToStringAnsi(pStringResult);
		// The native string carries labels and quotes around the symbol; they are stripped so only
		// the symbol text stays, then trimmed.
		currencyResult = currencyResult.Replace("Name:", System.String.Empty);
		currencyResult = currencyResult.Replace("currency_symbol", System.String.Empty);
		currencyResult = currencyResult.Replace("'", System.String.Empty);
		currencyResult = currencyResult.Trim();
		
		// The price is appended with the current culture's float formatting, e.g. symbol "$" and
		// 0.99f give "$0.99".
		return currencyResult + price;
	}
	/// <summary>
	/// Looks up localized product info attached to the productID, such as the price and the currency symbol.
	/// This was added because getLocalizedPrice returns currency for prices regardless of the prodict ID.
	/// </summary>
	/// <returns>The localized price for productID.</returns>
	/// <param name="productID">Product ID.</param>
	public static string getLocalizedPriceForProdictID(string productID){
		// The product ID itself is returned unchanged; no price lookup takes place.
		return productID; 
		
	}
	
	/// <summary>
	/// Shows an ok alert.
	/// </summary>
	/// <param name="buttonCaption">Button caption.</param>
	/// <param name="title">Title.</param>
	/// <param name="body">Body.</param>
	public static void showOkAlert(string buttonCaption, string title, string body){
		UnityOS_ShowAlert(title, body, buttonCaption, string.Empty);
	}
	/// <summary>
	/// Returns a list of product
	/// </summary>
	/// <returns>The product info.</returns>
	public static int getProductInfo(ref string[] strProductInfoArray){
		// The count and the comma-joined info string come from two separate native calls and are
		// read in that order.
		int productInfoItem = UnityOS_IAB_GetTotalItems();
		System.IntPtr pStringResult = UnityOS_IAB_GetProductInfo();
		string productInfoResult = Marshal.PtrToStringAnsi(pStringResult);
		
		// The array is left untouched when the count is zero, over 12 or the string is empty, so
		// callers must check the returned count before reading it.
		if(productInfoItem != 0 && productInfoItem <= 12 && productInfoResult != string.Empty){	// limit no more than 12 items. 
			// Commas inside a field are sent as an escape token, so splitting on raw commas first
			// and restoring them afterwards keeps fields intact.
			strProductInfoArray = productInfoResult.Split(',');
			
			//5.3.0 ver
			for(int i=0; i<strProductInfoArray.Length; i++)
				strProductInfoArray[i] = strProductInfoArray[i].Replace("PK11COMMA", ",");
		}
		
		// The native count is returned even when the array was not filled, so it can differ from
		// strProductInfoArray.Length.
		return productInfoItem;
	}
	/// <summary>
	/// see more detail in StoreKitManager.cs
	/// </summary>
	/// <returns>The invalid product identifiers.</returns>
	public static string getInvalidProductIDs(){
		return null;
	}
	/// <summary>
	/// see more detail in StoreKitManager.cs
	/// </summary>
	/// <returns>The store locale.</returns>
	public static string getStoreLocale(){
		return null;
	}
}
