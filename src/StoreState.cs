/*
 * Runs the store's purchase flows as small state objects that share one StoreFacade. The facade
 * holds the current state and polls its Update, and a state hands over by assigning a new state to
 * m_pStore.state and calling its Init. Progress is read from the static EcommerceManager.state,
 * and each state calls resetState after it consumes a RESPONSE_RECEIVED so the next request's
 * response is not mistaken for the last one. Product info loading goes from ecommerce IDs to
 * platform prices, then to a second ecommerce request in the store currency, then to promos. A
 * transaction registers its receipt with ecommerce and then returns the facade to idle.
 */
using UnityEngine;
using System;

public class StoreState {
	protected StoreFacade m_pStore;
	
	/// <summary>
	/// Hidden so every state is built with a facade; derived constructors must go through the
	/// protected one.
	/// </summary>
	private StoreState() {}
	
	protected StoreState( StoreFacade pStore )
	{
		m_pStore = pStore;
	}
	/// <summary>
	/// Called after a state is installed on the facade; the base Init and Update do nothing, so
	/// overrides may call them at any point.
	/// </summary>
	public virtual void Init()
	{
	}
	
	public virtual void Update()
	{
	}
}


public class StoreState_GetProductInfo : StoreState {
	private bool mLoadPromos                   = false;
	private bool mLoadApplePrices              = false;
	public bool m_isProductInfoReady           = false;
	public bool m_isPromoInfoReady             = false;
	private string m_currency;
	public GetProductInfoState m_State;
	
	public enum GetProductInfoState {
		STATE_IDLE,
		STATE_GET_PRODUCTS_INFO,
		STATE_GET_ITUNES_INFO,
		STATE_GET_PRODUCT_INFO_CURRENCY,
		STATE_GET_PROMOS
	}

	public StoreState_GetProductInfo(StoreFacade pStore, string currency) : base (pStore)
	{
		m_currency = currency;
		// Update does nothing until Init moves the state off STATE_IDLE.
		m_State = GetProductInfoState.STATE_IDLE;
	}
	
	public override void Init()
	{
		base.Init();
		
		mLoadPromos = false;
		mLoadApplePrices = false;
		m_isProductInfoReady = false;
		
		m_State = GetProductInfoState.STATE_GET_PRODUCTS_INFO;
		// The request runs as a coroutine on the facade, and its first response is awaited in
		// STATE_GET_PRODUCTS_INFO.
		m_pStore.StartCoroutine(EcommerceManager.retrieveProductIDs(m_currency));
	}

	public override void Update()
	{
		base.Update();
		
		switch (m_State)
		{
			case GetProductInfoState.STATE_IDLE:
				break;
			
			case GetProductInfoState.STATE_GET_PRODUCTS_INFO:

				if (EcommerceManager.state == EcommerceManager.EcommerceManagerState.RESPONSE_RECEIVED)
				{
					// Reset before LoadPrices so the RESPONSE_RECEIVED checked later in
					// STATE_GET_PRODUCT_INFO_CURRENCY can only come from the second request.
					EcommerceManager.resetState();
					m_State = GetProductInfoState.STATE_GET_ITUNES_INFO;
					LoadPrices();
				}
				break;
			
			case GetProductInfoState.STATE_GET_ITUNES_INFO:
				// Waits here until the facade sets m_appleProductInfoReceived after the platform
				// price request made by LoadPrices.
				if (m_pStore.m_appleProductInfoReceived)
				{
					//copy over all the eCommerce info into the Apple Info Wrapper
					if (m_pStore.m_aryProductInfo != null)
					{
						// Pairs each platform product with the ecommerce product of the same id by
						// a full scan. If ids repeat in EcommerceManager.products, the last match
						// wins, and entries with no match keep their previous eComProduct.
						for (int i=0;i<m_pStore.m_aryProductInfo.Length;i++)
						{
							for (int j=0; j<EcommerceManager.products.Length;j++)
							{
								if (EcommerceManager.products[j].id == m_pStore.m_aryProductInfo[i].productID)
								{
									m_pStore.m_aryProductInfo[i].eComProduct = EcommerceManager.products[j];
								}
							}
						}
					}
					else
					{
						Debug.Log ("m_aryProductInfo is null");
					}
				
					Debug.Log ("ECommerce prices with right currency loaded");
					//get user currency from ET to communicate that to eCommerce in the second request
					string s = StoreFrameworkWrapper.getStoreLocale();
					if (s != null && s.Length >= 3)
					{
						// For example, a locale ending in JPY gives JPY, which maps to YEN. A code
						// not in the list falls back to US$, as does a null locale or one shorter
						// than three characters.
						s = s.Substring(s.Length-3); //Extract the last 3 chars from the store locale
						//Map it to the appropiate supported Symbol
						switch (s)
						{
						case "USD": s = "US$"; break;
						case "CAD": s = "CAD"; break;
						case "MXN": s = "MXP"; break;
						case "AUD": s = "AUD"; break;
						case "NZD": s = "NZD"; break;
						case "JPY": s = "YEN"; break;
						case "EUR": s = "EURO"; break;
						case "CHF": s = "CHF"; break;
						case "NOK": s = "NOK"; break;
						case "GBP": s = "GBP"; break;
						case "CNY": s = "CNY"; break;
						case "DKK": s = "DKK"; break;
						case "SEK": s = "SEK"; break;
						default: 
							s = "US$"; 
							Debug.Log ("unsupported currency! " + s);
							break;
						}
					}
					else
					{
						s = "US$";
					}
					
					// Replaces the currency passed to the constructor, so the second
					// retrieveProductIDs fetches prices in the store's currency.
					m_currency = s; 
					
					Debug.Log ("user itunes currency is " + s);
					
					EcommerceManager.resetState();
					m_State = GetProductInfoState.STATE_GET_PRODUCT_INFO_CURRENCY;
					m_pStore.StartCoroutine(EcommerceManager.retrieveProductIDs(m_currency));
				}
				break;
				
			case GetProductInfoState.STATE_GET_PRODUCT_INFO_CURRENCY:
				if (EcommerceManager.state == EcommerceManager.EcommerceManagerState.RESPONSE_RECEIVED)
				{
					EcommerceManager.resetState();
					//copy over all the eCommerce info into the Apple Info Wrapper
					if (m_pStore.m_aryProductInfo != null)
					{
						// Same matching as in STATE_GET_ITUNES_INFO; this pass overwrites
						// eComProduct with the products returned for the store currency.
						for (int i=0;i<m_pStore.m_aryProductInfo.Length;i++)
						{
							for (int j=0; j<EcommerceManager.products.Length;j++)
							{
								if (EcommerceManager.products[j].id == m_pStore.m_aryProductInfo[i].productID)
								{
									m_pStore.m_aryProductInfo[i].eComProduct = EcommerceManager.products[j];
								}
							}
						}
					}
					else
					{
						Debug.Log ("m_aryProductInfo is null");
					}
            
					m_isPromoInfoReady = false;
					
					m_State = GetProductInfoState.STATE_GET_PROMOS;
					m_pStore.StartCoroutine(EcommerceManager.retrievePromos());
					// PromosLoaded removes itself after one call, and the flag it sets is the only
					// thing that moves STATE_GET_PROMOS on.
					EcommerceManager.PromosLoadedEvent += PromosLoaded;
				}
				break;
				
			case GetProductInfoState.STATE_GET_PROMOS:
				if(m_isPromoInfoReady){
					// All readiness flags are set together before ProductInfoComplete, so the
					// facade sees a finished load when it is notified.
					m_pStore.m_appleProductInfoReady = true;
					m_pStore.productInfoReady         = true;
					m_pStore.promoInfoReady           = true;
					m_isProductInfoReady = true;
					EcommerceManager.resetState();
					m_pStore.ProductInfoComplete();
				}
				break;
			
			default:
				break;
		}
	}
	
	private void LoadPrices()
	{
		if (EcommerceManager.products != null && EcommerceManager.products.Length > 0)
		{
			string productIDsList = string.Empty;
			
			for	(int i  = 0; i < EcommerceManager.products.Length; ++i)
			{
				productIDsList = productIDsList + EcommerceManager.products[i].id + ",";
			}
			// Drops the trailing comma: products a and b build "a,b," and leave "a,b" for the
			// wrapper's comma-separated request.
			productIDsList = productIDsList.Substring(0, productIDsList.LastIndexOf(","));
			StoreFrameworkWrapper.requestProductInfo(productIDsList);
		}
		else
		{
			Debug.Log("StoreFacade: No product IDs returned from eCommerce!");
			// With no IDs the load is abandoned: the facade's info is cleared and an idle state
			// replaces this one.
			m_pStore.productInfo = null;
			m_pStore.productInfoReady = false;
			m_pStore.state = new StoreState_Idle(m_pStore);
			m_pStore.state.Init();
			
			//only display error message if we can connect
			if(Application.internetReachability != NetworkReachability.NotReachable)
			{
				WarningPopUp.ShowOneButtonWithIcon( LocalizationText.GetText("EXTRA_TEXT_208"), LocalizationText.GetText("EXTRA_TEXT_204"), LocalizationText.GetText("GLOBAL_OK"), PremiumStoreScript.Instance, "OnClickOK", false);
			}
		}
	}
	
	private void PromosLoaded(bool wasLoaded)
	{
		EcommerceManager.PromosLoadedEvent -= PromosLoaded;
		Debug.Log("IAP Promos loaded " + wasLoaded);
		m_isPromoInfoReady = true;
	}
}

public class StoreState_Idle : StoreState {
	public StoreState_Idle(StoreFacade pStore) : base (pStore)
	{
		
	}
	
	public override void Init()
	{
		base.Init();
	}

	public override void Update()
	{
		base.Update();
	}
}
public class StoreState_Transaction : StoreState {
	private string m_transactionID;
	public StoreState_Transaction(StoreFacade pStore, string transactionID) : base (pStore)
	{
		m_transactionID = transactionID;
	}
	
	public override void Init()
	{
		base.Init();
	}

	public override void Update()
	{	
		base.Update();
		
		// Driven by the shared manager state: IDLE sends the receipt, RESPONSE_RECEIVED ends the
		// purchase.
		switch (EcommerceManager.state)
		{
			//waiting for the response
			case EcommerceManager.EcommerceManagerState.IDLE:
				// The receipt is read again on each update while the manager is IDLE; a null or
				// empty receipt returns here and is retried on the next call.
				string transactionReceipt = StoreFrameworkWrapper.getTransactionReceipt(m_transactionID);
				Debug.Log ("Transaction Receipt: " + transactionReceipt);
		
				if (transactionReceipt == null || transactionReceipt == string.Empty)
				{
					return;
				}
				else
				{
					// Nothing moves the manager out of IDLE here, so this branch can start a
					// registration coroutine on every frame until the request changes the state.
					if(m_pStore.isConsumable)
						m_pStore.StartCoroutine(EcommerceManager.registerConsumableTransaction(m_pStore.productIDToPurchase, transactionReceipt, m_pStore.ixtarexLiveID));
					else
						m_pStore.StartCoroutine(EcommerceManager.registerTransaction(m_pStore.productIDToPurchase, transactionReceipt));
				}
				break;
	
			case EcommerceManager.EcommerceManagerState.RESPONSE_RECEIVED:
				// Reset first so the next state or purchase starts from a fresh manager state.
				EcommerceManager.resetState();
				
				if (EcommerceManager.lastResponseError)
				{
					// In both outcomes the facade is put back to idle before the event is
					// dispatched, so handlers already see the idle state.
					m_pStore.showErrorMessage();
					m_pStore.state = new StoreState_Idle(m_pStore);
					m_pStore.state.Init();
					m_pStore.dispatchPurchaseErrorEvent();
				}
				else
				{
					//set the download URL in the facade to be used while crating the download requests
					if(!m_pStore.isConsumable)
					{
						// Only non-consumable purchases set a download URL; consumables leave
						// downloadURL and downloadURLReady untouched.
						m_pStore.downloadURL = EcommerceManager.downloadURL;
						m_pStore.downloadURLReady = true;
					}
					
					// Reached only when the registration response had no error; the error branch
					// never calls it.
					StoreFrameworkWrapper.finishPendingTransaction(m_transactionID);
					
					m_pStore.state = new StoreState_Idle(m_pStore);
					m_pStore.state.Init();
					m_pStore.dispatchPurchaseCompleteEvent();	//success
				}
				break;
		}
	}
}
