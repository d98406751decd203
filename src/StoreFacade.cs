/*
 * Connects the game's in-app purchase flow to a native Android library and a
 * StoreFrameworkWrapper, and keeps the current store step in a swappable StoreState object that
 * Start creates and Update ticks each frame. initializeStore clears the readiness flags and
 * switches to a product-info state. ProductRequestInfoCallback turns the returned comma-separated
 * product records into CProductInfo entries and mirrors them into EcommerceManager.products.
 * buyProduct passes a purchase to the wrapper, and the purchase, error, cancel and pending
 * callbacks either move to a transaction state or raise OnPurchaseError. Coin amounts are adjusted
 * per product and player level through getIncrementOfCoins.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class StoreFacade : MonoBehaviour
{
	/// <summary>
	/// Entry points exported by the native androidcore library; the IntPtr-returning ones hand back
	/// ANSI strings that this class reads with Marshal.PtrToStringAnsi.
	/// </summary>
	[DllImport("androidcore")]
	private static extern bool UnityOS_isAmazonStore();

	[DllImport("androidcore")]
	private static extern bool UnityOS_isKtStore();

	[DllImport("androidcore")]
	private static extern IntPtr UnityOS_IAB_GetPromoTimes(string type);

	[DllImport("androidcore")]
	private static extern bool UnityOS_isKoreanVersion();

	[DllImport("androidcore")]
	private static extern IntPtr UnityOS_GetPendingTransaction();

	[DllImport("androidcore")]
	private static extern IntPtr UnityOS_GetDeviceID();

	[DllImport("androidcore")]
	private static extern bool UnityOS_isKStore();

	[DllImport("androidcore")]
	private static extern void UnityOS_IAB_ResetmTotalItems();

	[DllImport("androidcore")]
	private static extern IntPtr UnityOS_getCurrency();

	/// <summary>
	/// Fetches PremiumStoreScript.Instance.currency from the native library only while it is still
	/// empty, so the first non-empty result is kept for later calls. The raw text has the literal
	/// pieces Name, currency, colon and single quote removed and is then trimmed; for example, a
	/// raw value of currencyName:'X' becomes X. Replace is case-sensitive, so other spellings of
	/// those words stay in the result.
	/// </summary>
	public static void setCurrency()
	{
		if (PremiumStoreScript.Instance.currency.Equals(string.Empty))
		{
			IntPtr intPtr = UnityOS_getCurrency();
			PremiumStoreScript.Instance.currency = Marshal.PtrToStringAnsi(intPtr);
			PremiumStoreScript.Instance.currency = PremiumStoreScript.Instance.currency.Replace("Name", string.Empty);
			PremiumStoreScript.Instance.currency = PremiumStoreScript.Instance.currency.Replace("currency", string.Empty);
			PremiumStoreScript.Instance.currency = PremiumStoreScript.Instance.currency.Replace(":", string.Empty);
			PremiumStoreScript.Instance.currency = PremiumStoreScript.Instance.currency.Replace("'", string.Empty);
			PremiumStoreScript.Instance.currency = PremiumStoreScript.Instance.currency.Trim();
		}
	}

	/// <summary>
	/// Both events pass this facade as the sender; the dispatch methods let other code fire them,
	/// and several callbacks below raise OnPurchaseError directly.
	/// </summary>
	public event PurchaseCompleteHandler OnPurchaseComplete;

	public event PurchaseErrorHandler OnPurchaseError;

	/// <summary>
	/// Invokes the handler only when there is at least one subscriber, because invoking a null
	/// event delegate would throw NullReferenceException.
	/// </summary>
	public void dispatchPurchaseCompleteEvent()
	{
		if (this.OnPurchaseComplete != null)
		{
			this.OnPurchaseComplete(this);
		}
	}

	public void dispatchPurchaseErrorEvent()
	{
		if (this.OnPurchaseError != null)
		{
			this.OnPurchaseError(this);
		}
	}

	/// <summary>
	/// Sets the idle state before initializing the wrapper and registering this GameObject's name
	/// with it, so m_pState is already set when Update first runs.
	/// </summary>
	private void Start()
	{
		this.m_pState = new StoreState_Idle(this);
		this.m_pState.Init();
		StoreFrameworkWrapper.init();
		StoreFrameworkWrapper.registerUnityObject(base.gameObject.name);
	}

	/// <summary>
	/// Forwards every frame to whichever state object is current. States are replaced by assignment
	/// rather than stacked, so only one state is ticked at a time.
	/// </summary>
	private void Update()
	{
		this.m_pState.Update();
	}

	/// <summary>
	/// Lets other code swap the current state. Unlike the switches inside this class, the setter
	/// does not call Init on the new state.
	/// </summary>
	public StoreState state
	{
		get
		{
			return this.m_pState;
		}
		set
		{
			this.m_pState = value;
		}
	}

	/// <summary>
	/// Queries the native library on every read; the device ID is not cached.
	/// </summary>
	public string uniqueDeviceID
	{
		get
		{
			IntPtr intPtr = UnityOS_GetDeviceID();
			string result = Marshal.PtrToStringAnsi(intPtr);
			return result;
		}
	}

	/// <summary>
	/// Reads and writes the same field that initializeStore sets from its first argument.
	/// </summary>
	public string ixtarexLiveID
	{
		get
		{
			return this.m_strLanvoNoID;
		}
		set
		{
			this.m_strLanvoNoID = value;
		}
	}

	public StoreFacade.CProductInfo[] productInfo
	{
		get
		{
			return this.m_aryProductInfo;
		}
		set
		{
			this.m_aryProductInfo = value;
		}
	}

	public bool productInfoReady
	{
		get
		{
			return this.m_bProductInfoReady;
		}
		set
		{
			this.m_bProductInfoReady = value;
		}
	}

	public bool promoInfoReady
	{
		get
		{
			return this.m_bPromosReady;
		}
		set
		{
			this.m_bPromosReady = value;
		}
	}

	public string productIDToPurchase
	{
		get
		{
			return this.m_strProductIDToPurchase;
		}
	}

	public int purchaseCount
	{
		get
		{
			return this.m_nPurchaseCount;
		}
	}

	public bool isConsumable
	{
		get
		{
			return this.m_bIsConsumable;
		}
	}

	public string downloadURL
	{
		get
		{
			return this.m_strDownloadURL;
		}
		set
		{
			this.m_strDownloadURL = value;
		}
	}

	public bool downloadURLReady
	{
		get
		{
			return this.m_bDownloadURLReady;
		}
		set
		{
			this.m_bDownloadURLReady = value;
		}
	}

	public bool wasInitialized
	{
		get
		{
			return this.m_initCalled;
		}
		set
		{
			this.m_initCalled = value;
		}
	}

	/// <summary>
	/// Returns true when init was never called or when any of the four readiness flags is still
	/// false. initializeStore clears all four, so right after it this stays true until each one is
	/// set again. Within this class, only ProductRequestInfoCallback sets
	/// m_appleProductInfoReceived to true.
	/// </summary>
	public bool needToReInitializeStore()
	{
		return !this.m_initCalled || (!this.m_appleProductInfoReceived || !this.m_appleProductInfoReady || !this.productInfoReady || !this.promoInfoReady);
	}

	/// <summary>
	/// Marks init as called and stores the ID. It clears the four readiness flags, then replaces
	/// the current state with StoreState_GetProductInfo and runs its Init. Calling this again
	/// mid-flow discards whatever state was running.
	/// </summary>
	public void initializeStore(string strLanvoNoID, string currency)
	{
		this.m_initCalled = true;
		this.m_strLanvoNoID = strLanvoNoID;
		this.m_appleProductInfoReceived = false;
		this.m_appleProductInfoReady = false;
		this.productInfoReady = false;
		this.promoInfoReady = false;
		this.m_pState = new StoreState_GetProductInfo(this, currency);
		this.m_pState.Init();
	}

	/// <summary>
	/// Overload that passes the currency string "US$".
	/// </summary>
	public void initializeStore(string strLanvoNoID)
	{
		this.initializeStore(strLanvoNoID, "US$");
	}

	/// <summary>
	/// Returns to a newly created StoreState_Idle instead of reusing an earlier one, and calls Init
	/// on it.
	/// </summary>
	public void ProductInfoComplete()
	{
		this.m_pState = new StoreState_Idle(this);
		this.m_pState.Init();
	}

	/// <summary>
	/// Single-item overload that passes a count of 1.
	/// </summary>
	public void buyProduct(string strProductID, bool bIsConsumable)
	{
		this.buyProduct(strProductID, bIsConsumable, 1);
	}

	/// <summary>
	/// Does nothing unless EcommerceManager is IDLE and product info is ready, and raises no error
	/// event when it refuses. Otherwise it records the product, count and consumable flag (readable
	/// through the getters), clears the download URL state and starts the purchase through the
	/// wrapper. A non-consumable request only logs a warning and still goes ahead.
	/// </summary>
	public void buyProduct(string strProductID, bool bIsConsumable, int nCount)
	{
		Debug.Log("Made it into buyProduct");
		if (EcommerceManager.state == EcommerceManager.EcommerceManagerState.IDLE && this.m_bProductInfoReady)
		{
			Debug.Log("Buying " + strProductID + "...");
			this.m_strProductIDToPurchase = strProductID;
			this.m_nPurchaseCount = nCount;
			this.m_bIsConsumable = bIsConsumable;
			if (!bIsConsumable)
			{
				Debug.LogWarning("not consumable items are not supported for Android");
			}
			this.m_strDownloadURL = string.Empty;
			this.m_bDownloadURLReady = false;
			StoreFrameworkWrapper.purchaseProduct(this.m_strProductIDToPurchase, this.m_nPurchaseCount);
		}
	}

	/// <summary>
	/// Handles the product-list result. Any argument other than NoProductsOk counts as success: the
	/// wrapper fills an array of records and returns their count. A null array or a zero count
	/// returns early and leaves m_appleProductInfoReceived unchanged. NoProductsOk clears the local
	/// list and resets the native item total. Every path that does not return early ends by setting
	/// m_appleProductInfoReceived to true.
	/// </summary>
	public void ProductRequestInfoCallback(string arguments)
	{
		Debug.Log("ProductRequestInfoCallback");
		if (arguments != "NoProductsOk")
		{
			// Counts wasPremiumStoreOpened down by one but never below zero.
			if (PremiumStoreScript.wasPremiumStoreOpened > 0)
			{
				PremiumStoreScript.wasPremiumStoreOpened--;
			}
			string[] array = null;
			int num = StoreFrameworkWrapper.getProductInfo(ref array);
			if (array == null || num == 0)
			{
				return;
			}
			// Receives half the record count through integer division, so 7 records give 3.
			ConsumableDatabase.createDinamicArrayIAP(num / 2);
			if (num > 0)
			{
				// Rebuilds both the local array and EcommerceManager.products with one slot per
				// record, so a refresh replaces the old list rather than adding to it.
				this.m_aryProductInfo = null;
				EcommerceManager.products = null;
				this.m_aryProductInfo = new StoreFacade.CProductInfo[num];
				EcommerceManager.initProductArray(num);
				for (int i = 0; i < num; i++)
				{
					StoreFacade.CProductInfo cproductInfo = new StoreFacade.CProductInfo();
					// Each record is split on commas and read by fixed position: 0 description, 1
					// title, 2 product ID, 3 pack name, 4 price, 5 amount, 6 old amount, 7 old
					// price, 8 localized price, 9 promo type, 10 package type. A record with fewer
					// than 11 fields throws IndexOutOfRangeException. Prices are parsed with the
					// current culture, and amounts above 32767 or non-numeric fields throw. None
					// of these exceptions are caught here.
					string[] array2 = array[i].Split(new char[]
					{
						','
					});
					cproductInfo.description = array2[0];
					cproductInfo.title = array2[1];
					cproductInfo.productID = array2[2];
					cproductInfo.packName = array2[3];
					cproductInfo.price = Convert.ToDecimal(array2[4]);
					cproductInfo.amount = Convert.ToInt16(array2[5]);
					cproductInfo.oldamount = Convert.ToInt16(array2[6]);
					cproductInfo.oldprice = Convert.ToDecimal(array2[7]);
					// Any package type that contains "cash", in any letter case, becomes Diamonds;
					// every other value, including an empty one, becomes Coins.
					cproductInfo.type = ((!array2[10].ToString().ToLower().Contains("cash")) ? Consumable.Type.Coins : Consumable.Type.Diamonds);
					cproductInfo.localizedPrice = array2[8];
					cproductInfo.promoType = array2[9];
					cproductInfo.typePackage = array2[10];
					// EcommerceManager.products keeps string copies of the same fields, and the
					// pack-name field is stored as previewImageURL.
					EcommerceManager.products[i].id = array2[2];
					EcommerceManager.products[i].previewImageURL = array2[3];
					EcommerceManager.products[i].price = array2[4];
					EcommerceManager.products[i].consumableAmount = array2[5];
					EcommerceManager.products[i].oldConsumableAmount = array2[6];
					// Runs for every record but only fetches once, because setCurrency does
					// nothing after currency is set. A UnityException from it is swallowed so that
					// parsing continues.
					try
					{
						StoreFacade.setCurrency();
					}
					catch (UnityException)
					{
					}
					EcommerceManager.products[i].localizedPrice = array2[8];
					cproductInfo.eComProduct = EcommerceManager.products[i];
					// Makes the level adjustment positive with Mathf.Abs and adds it to both the
					// local amount and the string amount in EcommerceManager. For product 6351 at
					// level 4, getIncrementOfCoins returns -68, so an amount of 100 becomes 168 in
					// both places. The string is parsed again with Convert.ToInt16 before the
					// addition.
					int num2 = Mathf.Abs(this.getIncrementOfCoins(cproductInfo.productID));
					Debug.Log("IAP tmpProduct.amount=" + cproductInfo.amount);
					Debug.Log("IAP EcommerceManager.products[i].consumableAmount=" + EcommerceManager.products[i].consumableAmount);
					Debug.Log("IAP incCoins=" + num2);
					cproductInfo.amount += num2;
					EcommerceManager.products[i].consumableAmount = Convert.ToString(Convert.ToInt16(EcommerceManager.products[i].consumableAmount) + num2);
					Debug.Log("IAP tmpProduct.amount=" + cproductInfo.amount);
					Debug.Log("IAP EcommerceManager.products[i].consumableAmount=" + EcommerceManager.products[i].consumableAmount);
					this.m_aryProductInfo[i] = cproductInfo;
				}
				// Applies promo times only when both the promo_endtime and server_time strings are
				// longer than one character. Each string is fetched from the native library again
				// for parsing, and DateTime.Parse throws FormatException if either one is not a
				// date.
				if (Marshal.PtrToStringAnsi(StoreFacade.UnityOS_IAB_GetPromoTimes("promo_endtime")).Length > 1 && Marshal.PtrToStringAnsi(StoreFacade.UnityOS_IAB_GetPromoTimes("server_time")).Length > 1)
				{
					PremiumStoreScript.Instance.SetPromoAndroidEndTime(DateTime.Parse(Marshal.PtrToStringAnsi(StoreFacade.UnityOS_IAB_GetPromoTimes("promo_endtime"))), DateTime.Parse(Marshal.PtrToStringAnsi(StoreFacade.UnityOS_IAB_GetPromoTimes("server_time"))), (Marshal.PtrToStringAnsi(StoreFacade.UnityOS_IAB_GetPromoTimes("promo_endtime")).Length > 0 && Marshal.PtrToStringAnsi(StoreFacade.UnityOS_IAB_GetPromoTimes("server_time")).Length > 0) ? true : false);
				}
				// Pushes the array to ConsumableDatabase only after every record has been parsed,
				// so a record that throws leaves the database and the received flag unchanged.
				ConsumableDatabase.updateFromServer(this.m_aryProductInfo);
				// SomeProductsOk still counts as success; the invalid IDs are only logged.
				if (arguments == "SomeProductsOk")
				{
					Debug.LogWarning("The following product IDs were not found in the app store: " + StoreFrameworkWrapper.getInvalidProductIDs());
				}
			}
		}
		else
		{
			this.m_aryProductInfo = null;
			StoreFacade.UnityOS_IAB_ResetmTotalItems();
		}
		this.m_appleProductInfoReceived = true;
	}

	/// <summary>
	/// Returns a zero or negative adjustment looked up by product ID and player level. Level 1
	/// returns 0 before the ID is parsed; at any other level, itemID must be an integer string or
	/// int.Parse throws. Six product IDs have tables for levels 1 to 60, and an unknown ID or a
	/// level outside that range falls through to 0. The caller applies Mathf.Abs, so the negative
	/// sign never lowers an amount.
	/// </summary>
	public int getIncrementOfCoins(string itemID)
	{
		if (PlayerStats.Instance.level == 1)
		{
			return 0;
		}
		int num = int.Parse(itemID);
		Debug.Log("IAP itemID=" + itemID);
		Debug.Log("IAP PlayerStats.Instance.level=" + PlayerStats.Instance.level);
		// Each case holds one inner table indexed by level. For example, 6359 goes from -750 at
		// level 2 to -190000 at level 60.
		switch (num)
		{
		case 6349:
			switch (PlayerStats.Instance.level)
			{
			case 1:
				return 0;
			case 2:
				return -8;
			case 3:
				return -15;
			case 4:
				return -23;
			case 5:
				return -30;
			case 6:
				return -38;
			case 7:
				return -45;
			case 8:
				return -53;
			case 9:
				return -60;
			case 10:
				return -68;
			case 11:
				return -75;
			case 12:
				return -83;
			case 13:
				return -90;
			case 14:
				return -98;
			case 15:
				return -105;
			case 16:
				return -113;
			case 17:
				return -120;
			case 18:
				return -128;
			case 19:
				return -135;
			case 20:
				return -143;
			case 21:
				return -153;
			case 22:
				return -158;
			case 23:
				return -165;
			case 24:
				return -173;
			case 25:
				return -180;
			case 26:
				return -188;
			case 27:
				return -195;
			case 28:
				return -203;
			case 29:
				return -210;
			case 30:
				return -218;
			case 31:
				return -225;
			case 32:
				return -233;
			case 33:
				return -240;
			case 34:
				return -245;
			case 35:
				return -250;
			case 36:
				return -260;
			case 37:
				return -275;
			case 38:
				return -290;
			case 39:
				return -300;
			case 40:
				return -340;
			case 41:
				return -350;
			case 42:
				return -375;
			case 43:
				return -400;
			case 44:
				return -425;
			case 45:
				return -450;
			case 46:
				return -475;
			case 47:
				return -500;
			case 48:
				return -525;
			case 49:
				return -550;
			case 50:
				return -600;
			case 51:
				return -650;
			case 52:
				return -700;
			case 53:
				return -750;
			case 54:
				return -800;
			case 55:
				return -850;
			case 56:
				return -900;
			case 57:
				return -1150;
			case 58:
				return -1400;
			case 59:
				return -1650;
			case 60:
				return -1900;
			}
			break;
		case 6351:
			switch (PlayerStats.Instance.level)
			{
			case 1:
				return 0;
			case 2:
				return -23;
			case 3:
				return -45;
			case 4:
				return -68;
			case 5:
				return -90;
			case 6:
				return -113;
			case 7:
				return -135;
			case 8:
				return -158;
			case 9:
				return -180;
			case 10:
				return -203;
			case 11:
				return -225;
			case 12:
				return -248;
			case 13:
				return -270;
			case 14:
				return -293;
			case 15:
				return -315;
			case 16:
				return -338;
			case 17:
				return -360;
			case 18:
				return -383;
			case 19:
				return -405;
			case 20:
				return -428;
			case 21:
				return -450;
			case 22:
				return -473;
			case 23:
				return -495;
			case 24:
				return -518;
			case 25:
				return -540;
			case 26:
				return -563;
			case 27:
				return -585;
			case 28:
				return -608;
			case 29:
				return -630;
			case 30:
				return -653;
			case 31:
				return -675;
			case 32:
				return -698;
			case 33:
				return -720;
			case 34:
				return -735;
			case 35:
				return -750;
			case 36:
				return -780;
			case 37:
				return -825;
			case 38:
				return -870;
			case 39:
				return -900;
			case 40:
				return -1020;
			case 41:
				return -1050;
			case 42:
				return -1125;
			case 43:
				return -1200;
			case 44:
				return -1275;
			case 45:
				return -1350;
			case 46:
				return -1425;
			case 47:
				return -1500;
			case 48:
				return -1575;
			case 49:
				return -1650;
			case 50:
				return -1800;
			case 51:
				return -1950;
			case 52:
				return -2100;
			case 53:
				return -2250;
			case 54:
				return -2400;
			case 55:
				return -2550;
			case 56:
				return -2700;
			case 57:
				return -3450;
			case 58:
				return -4200;
			case 59:
				return -4950;
			case 60:
				return -5700;
			}
			break;
		case 6353:
			switch (PlayerStats.Instance.level)
			{
			case 1:
				return 0;
			case 2:
				return -49;
			case 3:
				return -98;
			case 4:
				return -146;
			case 5:
				return -195;
			case 6:
				return -244;
			case 7:
				return -293;
			case 8:
				return -341;
			case 9:
				return -390;
			case 10:
				return -439;
			case 11:
				return -488;
			case 12:
				return -536;
			case 13:
				return -585;
			case 14:
				return -634;
			case 15:
				return -683;
			case 16:
				return -731;
			case 17:
				return -780;
			case 18:
				return -829;
			case 19:
				return -878;
			case 20:
				return -926;
			case 21:
				return -975;
			case 22:
				return -1024;
			case 23:
				return -1073;
			case 24:
				return -1121;
			case 25:
				return -1170;
			case 26:
				return -1219;
			case 27:
				return -1268;
			case 28:
				return -1316;
			case 29:
				return -1365;
			case 30:
				return -1414;
			case 31:
				return -1463;
			case 32:
				return -1511;
			case 33:
				return -1560;
			case 34:
				return -1593;
			case 35:
				return -1625;
			case 36:
				return -1690;
			case 37:
				return -1788;
			case 38:
				return -1885;
			case 39:
				return -1950;
			case 40:
				return -2210;
			case 41:
				return -2275;
			case 42:
				return -2438;
			case 43:
				return -2600;
			case 44:
				return -2763;
			case 45:
				return -2925;
			case 46:
				return -3088;
			case 47:
				return -3250;
			case 48:
				return -3413;
			case 49:
				return -3575;
			case 50:
				return -3900;
			case 51:
				return -4225;
			case 52:
				return -4550;
			case 53:
				return -4875;
			case 54:
				return -5200;
			case 55:
				return -5525;
			case 56:
				return -5850;
			case 57:
				return -7475;
			case 58:
				return -9100;
			case 59:
				return -10725;
			case 60:
				return -12350;
			}
			break;
		case 6355:
			switch (PlayerStats.Instance.level)
			{
			case 1:
				return 0;
			case 2:
				return -113;
			case 3:
				return -225;
			case 4:
				return -338;
			case 5:
				return -450;
			case 6:
				return -563;
			case 7:
				return -675;
			case 8:
				return -788;
			case 9:
				return -900;
			case 10:
				return -1013;
			case 11:
				return -1125;
			case 12:
				return -1238;
			case 13:
				return -1350;
			case 14:
				return -1463;
			case 15:
				return -1575;
			case 16:
				return -1688;
			case 17:
				return -1800;
			case 18:
				return -1913;
			case 19:
				return -2025;
			case 20:
				return -2138;
			case 21:
				return -2250;
			case 22:
				return -2363;
			case 23:
				return -2475;
			case 24:
				return -2588;
			case 25:
				return -2700;
			case 26:
				return -2813;
			case 27:
				return -2925;
			case 28:
				return -3038;
			case 29:
				return -3150;
			case 30:
				return -3263;
			case 31:
				return -3375;
			case 32:
				return -3488;
			case 33:
				return -3600;
			case 34:
				return -3675;
			case 35:
				return -3750;
			case 36:
				return -3900;
			case 37:
				return -4125;
			case 38:
				return -4350;
			case 39:
				return -4500;
			case 40:
				return -5100;
			case 41:
				return -5250;
			case 42:
				return -5625;
			case 43:
				return -6000;
			case 44:
				return -6375;
			case 45:
				return -6750;
			case 46:
				return -7125;
			case 47:
				return -7500;
			case 48:
				return -7875;
			case 49:
				return -8250;
			case 50:
				return -9000;
			case 51:
				return -9750;
			case 52:
				return -10500;
			case 53:
				return -11250;
			case 54:
				return -12000;
			case 55:
				return -12750;
			case 56:
				return -13500;
			case 57:
				return -17250;
			case 58:
				return -21000;
			case 59:
				return -24750;
			case 60:
				return -28500;
			}
			break;
		case 6357:
			switch (PlayerStats.Instance.level)
			{
			case 1:
				return 0;
			case 2:
				return -338;
			case 3:
				return -675;
			case 4:
				return -1013;
			case 5:
				return -1350;
			case 6:
				return -1688;
			case 7:
				return -2025;
			case 8:
				return -2363;
			case 9:
				return -2700;
			case 10:
				return -3038;
			case 11:
				return -3375;
			case 12:
				return -3713;
			case 13:
				return -4050;
			case 14:
				return -4388;
			case 15:
				return -4725;
			case 16:
				return -5063;
			case 17:
				return -5400;
			case 18:
				return -5738;
			case 19:
				return -6075;
			case 20:
				return -6413;
			case 21:
				return -6750;
			case 22:
				return -7088;
			case 23:
				return -7425;
			case 24:
				return -7763;
			case 25:
				return -8100;
			case 26:
				return -8438;
			case 27:
				return -8775;
			case 28:
				return -9113;
			case 29:
				return -9450;
			case 30:
				return -9788;
			case 31:
				return -10125;
			case 32:
				return -10463;
			case 33:
				return -10800;
			case 34:
				return -11025;
			case 35:
				return -11250;
			case 36:
				return -11700;
			case 37:
				return -12375;
			case 38:
				return -13050;
			case 39:
				return -13500;
			case 40:
				return -15300;
			case 41:
				return -15750;
			case 42:
				return -16875;
			case 43:
				return -18000;
			case 44:
				return -19125;
			case 45:
				return -20250;
			case 46:
				return -21375;
			case 47:
				return -22500;
			case 48:
				return -23625;
			case 49:
				return -24750;
			case 50:
				return -27000;
			case 51:
				return -29250;
			case 52:
				return -31500;
			case 53:
				return -33750;
			case 54:
				return -36000;
			case 55:
				return -38250;
			case 56:
				return -40500;
			case 57:
				return -51750;
			case 58:
				return -63000;
			case 59:
				return -74250;
			case 60:
				return -85500;
			}
			break;
		case 6359:
			switch (PlayerStats.Instance.level)
			{
			case 1:
				return 0;
			case 2:
				return -750;
			case 3:
				return -1500;
			case 4:
				return -2250;
			case 5:
				return -3000;
			case 6:
				return -3750;
			case 7:
				return -4500;
			case 8:
				return -5250;
			case 9:
				return -6000;
			case 10:
				return -6750;
			case 11:
				return -7500;
			case 12:
				return -8250;
			case 13:
				return -9000;
			case 14:
				return -9750;
			case 15:
				return -10500;
			case 16:
				return -11250;
			case 17:
				return -12000;
			case 18:
				return -12750;
			case 19:
				return -13500;
			case 20:
				return -14250;
			case 21:
				return -15000;
			case 22:
				return -15750;
			case 23:
				return -16500;
			case 24:
				return -17250;
			case 25:
				return -18000;
			case 26:
				return -18750;
			case 27:
				return -19500;
			case 28:
				return -20250;
			case 29:
				return -21000;
			case 30:
				return -21750;
			case 31:
				return -22500;
			case 32:
				return -23250;
			case 33:
				return -24000;
			case 34:
				return -24500;
			case 35:
				return -25000;
			case 36:
				return -26000;
			case 37:
				return -27500;
			case 38:
				return -29000;
			case 39:
				return -30000;
			case 40:
				return -34000;
			case 41:
				return -35000;
			case 42:
				return -37500;
			case 43:
				return -40000;
			case 44:
				return -42500;
			case 45:
				return -45000;
			case 46:
				return -47500;
			case 47:
				return -50000;
			case 48:
				return -52500;
			case 49:
				return -55000;
			case 50:
				return -60000;
			case 51:
				return -65000;
			case 52:
				return -70000;
			case 53:
				return -75000;
			case 54:
				return -80000;
			case 55:
				return -85000;
			case 56:
				return -90000;
			case 57:
				return -115000;
			case 58:
				return -140000;
			case 59:
				return -165000;
			case 60:
				return -190000;
			}
			break;
		}
		return 0;
	}

	/// <summary>
	/// If the native library reports the Korean version, this returns at once: no transaction state
	/// starts and m_purchaseConfirmationID keeps its old value. Otherwise the argument is stored as
	/// the confirmation ID and a new StoreState_Transaction takes over.
	/// </summary>
	public void ProductPurchaseCallback(string arguments)
	{
		if (StoreFacade.UnityOS_isKoreanVersion())
		{
			return;
		}
		Debug.Log("ProductPurchaseCallback: " + arguments);
		this.m_purchaseConfirmationID = arguments;
		this.m_pState = new StoreState_Transaction(this, arguments);
		this.m_pState.Init();
	}

	/// <summary>
	/// skipError is a one-shot flag set by ProductPendingPurchaseCallback. The first error after it
	/// is set only clears the flag, so neither the popup nor OnPurchaseError fires for that error.
	/// </summary>
	public void ProductPurchaseErrorCallback(string arguments)
	{
		Debug.Log("ProductPurchaseErrorCallback");
		if (this.skipError)
		{
			this.skipError = false;
			return;
		}
		// The popup appears only when both native store checks return false, and it routes its
		// button to OnClickOK on this object. OnPurchaseError is raised in either case.
		if (!StoreFacade.UnityOS_isAmazonStore() && !StoreFacade.UnityOS_isKtStore())
		{
			WarningPopUp.ShowOneButtonWithIcon(LocalizationText.GetText("PREMIUMSTORE_FREEMIUM_PURCHASE_ERROR"), LocalizationText.GetText("MAIN_SCREEN_TITLE"), LocalizationText.GetText("GLOBAL_OK"), this, "OnClickOK", false, MessageBox.IconType.None);
		}
		if (this.OnPurchaseError != null)
		{
			this.OnPurchaseError(this);
		}
	}

	/// <summary>
	/// Follows the same popup rule as the error callback, using the cancelled text and no button
	/// handler. Unlike that callback, it does not check skipError.
	/// </summary>
	public void ProductPurchaseUserCancelCallback(string arguments)
	{
		Debug.Log("ProductPurchaseUserCancelCallback");
		if (!StoreFacade.UnityOS_isAmazonStore() && !StoreFacade.UnityOS_isKtStore())
		{
			WarningPopUp.ShowOneButtonWithIcon(LocalizationText.GetText("PREMIUMSTORE_FREEMIUM_PURCHASE_CANCELLED"), LocalizationText.GetText("MAIN_SCREEN_TITLE"), LocalizationText.GetText("GLOBAL_OK"), this, null, false, MessageBox.IconType.None);
		}
		if (this.OnPurchaseError != null)
		{
			this.OnPurchaseError(this);
		}
	}

	/// <summary>
	/// Fetches the pending transaction ID from the native library only while notifyId is empty, so
	/// once an ID is set, later calls reuse it. A non-empty ID sets skipError and is passed to
	/// ProductPurchaseCallback, which treats the pending item as a purchase. Without an ID,
	/// OnPurchaseError is raised instead.
	/// </summary>
	public void ProductPendingPurchaseCallback(string arguments)
	{
		Debug.Log("ProductPendingPurchaseCallback: " + arguments);
		if (this.notifyId == string.Empty)
		{
			IntPtr intPtr = StoreFacade.UnityOS_GetPendingTransaction();
			this.notifyId = Marshal.PtrToStringAnsi(intPtr);
		}
		if (this.notifyId != string.Empty && this.notifyId != null)
		{
			this.skipError = true;
			this.ProductPurchaseCallback(this.notifyId);
		}
		if (this.notifyId != null && this.notifyId != string.Empty)
		{
			Debug.LogWarning(this.notifyId);
		}
		else if (this.OnPurchaseError != null)
		{
			this.OnPurchaseError(this);
		}
	}

	/// <summary>
	/// Passes the argument to the wrapper to finish the pending transaction; no event is raised.
	/// </summary>
	public void ProductRestorePurchaseCallback(string arguments)
	{
		Debug.Log("ProductRestorePurchaseCallback");
		StoreFrameworkWrapper.finishPendingTransaction(arguments);
	}

	/// <summary>
	/// Uses the wrapper's alert instead of WarningPopUp, skips the store checks that the other
	/// callbacks make, and then raises OnPurchaseError.
	/// </summary>
	public void ProductCancelPurchaseCallback(string arguments)
	{
		Debug.Log("ProductCancelPurchaseCallback");
		StoreFrameworkWrapper.showOkAlert(LocalizationText.GetText("GLOBAL_OK"), LocalizationText.GetText("MAIN_SCREEN_TITLE"), LocalizationText.GetText("PREMIUMSTORE_FREEMIUM_PURCHASE_CANCELLED"));
		if (this.OnPurchaseError != null)
		{
			this.OnPurchaseError(this);
		}
	}

	/// <summary>
	/// Shows the purchase-error alert only; it raises no event.
	/// </summary>
	public void showErrorMessage()
	{
		StoreFrameworkWrapper.showOkAlert(LocalizationText.GetText("GLOBAL_OK"), LocalizationText.GetText("MAIN_SCREEN_TITLE"), LocalizationText.GetText("PREMIUMSTORE_FREEMIUM_PURCHASE_ERROR"));
	}

	/// <summary>
	/// Set by ProductPendingPurchaseCallback and cleared by the next ProductPurchaseErrorCallback.
	/// </summary>
	private bool skipError;

	/// <summary>
	/// First assigned in Start; initializeStore, ProductInfoComplete and ProductPurchaseCallback
	/// each replace it with a new state and call Init.
	/// </summary>
	private StoreState m_pState;

	private string m_strLanvoNoID;

	/// <summary>
	/// Public field that is also exposed through productInfo; set to null by a NoProductsOk result.
	/// </summary>
	public StoreFacade.CProductInfo[] m_aryProductInfo;

	public bool m_appleProductInfoReady;

	private bool m_bProductInfoReady;

	private bool m_bPromosReady;

	public bool m_appleProductInfoReceived;

	private int m_nPurchaseCount;

	private bool m_bIsConsumable;

	private bool m_bDownloadURLReady;

	private bool m_initCalled;

	/// <summary>
	/// Holds the last argument that ProductPurchaseCallback accepted after its Korean-version
	/// check.
	/// </summary>
	public string m_purchaseConfirmationID;

	private string m_strProductIDToPurchase = string.Empty;

	private string m_strDownloadURL = string.Empty;

	/// <summary>
	/// Caches the pending transaction ID. It starts empty so that the first pending callback
	/// queries the native library.
	/// </summary>
	private string notifyId = string.Empty;

	/// <summary>
	/// One parsed product record. amount already includes the level adjustment, and eComProduct is
	/// taken from the matching EcommerceManager.products entry.
	/// </summary>
	public class CProductInfo
	{
		public string productID;

		public string title;

		public string description;

		public decimal price;

		public int amount;

		public string packName;

		public int oldamount;

		public decimal oldprice;

		public Consumable.Type type;

		public string localizedPrice;

		public string promoType;

		public string typePackage;

		public EcommerceManager.CECommerceProduct eComProduct;
	}

	/// <summary>
	/// All three handler types receive only the sender. No event in this class uses
	/// PurchaseRestoredHandler.
	/// </summary>
	public delegate void PurchaseCompleteHandler(object sender);

	public delegate void PurchaseErrorHandler(object sender);

	public delegate void PurchaseRestoredHandler(object sender);
}
