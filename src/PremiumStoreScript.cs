/*
 * Runs the premium currency store pop-up: it builds the pack list for the selected tab, shows and
 * hides the store's UI, and carries in-app purchases through to crediting the player. Diamond (tab
 * 0) and coin (tab 1) lists merge ConsumableDatabase entries with product data from a StoreFacade
 * it creates. Confidence and energy tabs use the database alone, and each list reaches
 * GridOfPremiumItems through ProcessItemList. Update registers the singleton, builds items once
 * the store is visible, and retries loading until the facade's product and promo info are ready.
 * StartIAPTransaction blocks input under an overlay until the facade's completion or error event
 * restores it; completion credits the currency, records a tracking event and confirms the purchase
 * natively.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;

public class PremiumStoreScript : PopUp
{	
	/// <summary>
	/// Raised by CloseStore after the store has hidden itself, so subscribers see the pop-up
	/// already popped and the arrival flags cleared.
	/// </summary>
	public static event OnCloseButtonClickDelegate onCloseButtonClick;
	public delegate void OnCloseButtonClickDelegate();
    private bool singleNoInternetWarning = false;
	
	public override bool hudOnTop { get { return true; } }	
	
	public override HUDController.Mode hudMode
	{
		get 
		{ 
			return HUDController.Mode.Showdown;
		}
	}

	/// <summary>
	/// Entry point recorded through SetPackLocation into m_WherePlayerEnteredInIap; nothing in this
	/// class branches on it.
	/// </summary>
	public enum PackLocations{None, Cash, Coins , Confidience , Energy, NotEnoughtPrompt, LifestylePurse, StyleBattle, Cafe}   
	public enum ScreenID { Gems, Cash, Confidence, Energy } // the MenuID of each tab: 0 diamonds, 1 coins, 2 confidence, 3 energy
	
	/// <summary>
	/// Compared in Update against the time of the last store initialization made in Show; once
	/// exceeded while visible, the facade's wasInitialized flag is cleared.
	/// </summary>
	private const int IAP_UPDATE_MINUTES = 25;	
	/// <summary>
	/// Assigned in Update rather than at creation, so Instance stays null until this component's
	/// first frame; OnDestroy clears it only if it still points here.
	/// </summary>
	private static PremiumStoreScript mInstance = null;
	
	public static PremiumStoreScript Instance
	{
		get {return mInstance;}
	}
	
	public static bool iapDiamondSaleOn = false;
	public static bool iapCoinSaleOn = false;
	public static bool isPromoDiamonds_Active = false;
	public static bool isPromoCoins_Active = false;
	/// <summary>
	/// When isGANDBuild is 1 and this is true, LoadItemsFromServer returns before touching any
	/// list.
	/// </summary>
	public static bool EveError = false ;
	
	/// <summary>
	/// Incremented each time tab 0 or 1 loads while online, including every retry attempt.
	/// </summary>
	public static int wasPremiumStoreOpened = 0;
	/// <summary>
	/// Update turns on the scroll bar and drag handling only when the built list holds more than
	/// this many items; with 6, a list of 7 scrolls and a list of 6 does not.
	/// </summary>
	public static int maxItemsWithoutScrollbar = 6;
	/// <summary>
	/// -1 until the first Start runs; Start then sets it to 1 or 0 from the native code string, and
	/// because it is static the check runs once per process.
	/// </summary>
	public static int isGANDBuild = -1;
	
	public GameObject tutorialPrefab;
	public GameObject itemContainersRoot, scrollList;
	public Camera scrollViewCamera;
	public GridOfPremiumItems gridOfPremiumItems;
	public GameObject dragArea, scrollBar;

	private string tutorialTxt;
	private GameObject mTutorial;
	private GameObject PSBackgroundObject;
	private UIBorderedSprite PSBackground;
	private GameObject PSBannerObject;
	private UIBorderedSprite PSBanner;
	private GameObject PSMarkerObject;
	private UISprite PSMarker;
	private GameObject PSTitleObject;
	private SpriteText PSTitle;
	private GameObject BackButtonObject;
	private GameObject ViewAllButtonObject;
	private GameObject FreeCashButton;
	[HideInInspector]
	public bool showFreeCash = false;

	
	private int m_menuID;
	private bool m_visible;
	private int m_itemNumber;
	private Vector3[] m_markerPositions;
	public string currency = string.Empty;
    /// <summary>
    /// Time of the last store initialization made by Show; DateTime.MinValue until then.
    /// </summary>
    private DateTime mIAPpriceCheck = DateTime.MinValue;
	private GameObject m_storeFacade;
	public StoreFacade m_storeFacadeScript;
	/// <summary>
	/// Set while tabs 0 or 1 wait for the facade's product and promo info; Update calls
	/// LoadItemsFromDatabase every frame while it stays true.
	/// </summary>
	private bool m_tryReloadingItems = false;
	private GameObject m_IAPOverlay;
	private GameObject m_loadingWheel;
	/// <summary>
	/// -1 means no minimum; any other value hides packs smaller than it on the next load of that
	/// tab, after which the load resets it to -1.
	/// </summary>
	private int m_minDiamondsNeeded = -1;
	private int m_minCoinsNeeded = -1;
	
	public int MinDiamondsNeeded
	{
		get { return m_minDiamondsNeeded; }
		set { m_minDiamondsNeeded = value; }
	}
	
	public int MinCoinsNeeded
	{
		get { return m_minCoinsNeeded; }
		set { m_minCoinsNeeded = value; }
	}
	
	private PremiumStoreItem m_transactionItem;
	private bool m_ongoingTransaction = false;
	
	public bool arrivedFromRunningLow = false;
	public bool arrivedFromPurse = false;
	public bool arrivedFromCafe = false;
	
	/// <summary>
	/// Null when no promo is running; Update clears it once the countdown reaches zero.
	/// </summary>
	private DateTime? mPromoEndDate;
	/// <summary>
	/// Stored as an absolute value by the setters, so it carries no sign.
	/// </summary>
	private TimeSpan mDiffBetweenDeviceAndServerTime;
	
	private Vector3 mTutorialPos = new Vector3(44, -141, -400);
	private Vector3 mTutorialMSGPos = new Vector3(-85, 117, -5);
	private Vector3 mTutorialBTNPos = new Vector3(42, 84, -10);
	/// <summary>
	/// firstCheckStoreInit and firstCheckMade drive Update's one-time store initialization and
	/// preload; Show also sets firstCheckMade, which ends that preload early.
	/// </summary>
	private float firstCheckTimer = 0;
	private float firstCheckTimeLimit = 30;
	private bool firstCheckStoreInit = false;
	public bool mMusicPaused = false;
	private bool firstCheckMade = false;
	private string notifyId = string.Empty;
	
	public void SetPackLocation(PackLocations fromLocation)
	{
		m_WherePlayerEnteredInIap = fromLocation;
	}
	
	public PackLocations GetPackLocation()
	{
		return m_WherePlayerEnteredInIap;
	}

	/// <summary>
	/// Hide runs before the overlay and loading wheel are looked up; the null check on the wheel
	/// inside Hide copes with that. The StoreFacade lives on its own new GameObject, and its
	/// purchase events are wired here before any purchase can start.
	/// </summary>
	void Start()
	{		
		tutorialTxt = LocalizationText.GetText("TUTORIAL_PREMIUM_STORE_3");
		PSBackgroundObject = transform.Find("PSBackground").gameObject;
		PSBackground = (UIBorderedSprite) PSBackgroundObject.GetComponent("UIBorderedSprite");
		
		PSBannerObject = transform.Find("PSBanner").gameObject;
		PSBanner = (UIBorderedSprite) PSBannerObject.GetComponent("UIBorderedSprite");
		
		PSTitleObject = transform.Find("PSTitle").gameObject;
		PSTitle = (SpriteText) PSTitleObject.GetComponent("SpriteText");
		
		BackButtonObject = transform.Find("PSCloseButton").gameObject;
		ViewAllButtonObject = transform.Find("PSViewAllButton").gameObject;
		FreeCashButton = transform.Find("Button - FreeCash").gameObject;
		showFreeCash = Plugin_addServer.isFreeCashAvailable();
		Hide();

		
		m_IAPOverlay = transform.Find("IAPDisableOverlay").gameObject;
		m_IAPOverlay.SetActiveRecursively(false);
		
		if(scrollViewCamera)
			scrollViewCamera.enabled = true;
		
		m_loadingWheel = transform.Find("LoadingItemsWheel").gameObject;
		m_loadingWheel.SetActiveRecursively(false);
		
		m_storeFacade = new GameObject("StoreFacadeHolder");
		m_storeFacadeScript = m_storeFacade.AddComponent<StoreFacade>();

		m_storeFacadeScript.OnPurchaseComplete += OnPurchaseCompleted;
		m_storeFacadeScript.OnPurchaseError += OnPurchaseError;

         // The native code string is compared with a fixed value; a match sets isGANDBuild to 1,
         // anything else to 0. A null string from the native side would throw at Equals.
         if( isGANDBuild == -1 )
        {
            IntPtr strCode = UnityOS_GetGGICode();
            string tempCode = Marshal.PtrToStringAnsi(strCode);
            if(tempCode.Equals("FSHP"))
            {
                isGANDBuild = 1;
            }else
            {
                isGANDBuild = 0;
            }
        }
	}
	
	private static Comparison <Consumable> gc;
	
	void OnDestroy()
	{
		if (mInstance == this)
			mInstance = null;
	}
	
	/// <summary>
	/// Records the promo end and the device/server clock gap only when wasLoaded is true. Duration
	/// drops the sign, so Update adds the gap to the device time whether the device clock runs
	/// ahead or behind.
	/// </summary>
	public void SetPromoAndroidEndTime(DateTime endDate, DateTime serverTime, bool wasLoaded)
	{
		if (wasLoaded)
		{
            
			mPromoEndDate = endDate;
			mDiffBetweenDeviceAndServerTime = Tools.GetCurrentTime() - serverTime;
			mDiffBetweenDeviceAndServerTime = mDiffBetweenDeviceAndServerTime.Duration();
		}
	}
	
	/// <summary>
	/// Handler for EcommerceManager.PromosLoadedEvent, subscribed in CreateItems. It always
	/// unsubscribes itself at the end, even when nothing loaded, so it acts once per subscription.
	/// </summary>
	private void SetPromoEndTime(bool wasLoaded)
	{
		if (wasLoaded)
		{
			IAPPricingXMLParser.IAPPromoInfo currentPromo = null;
			if(EcommerceManager.IAPPromosInfo != null && EcommerceManager.IAPPromosInfo.m_promos != null)
			{
				// The loop keeps only the last entry the enumeration yields; that promo alone
				// supplies the end date.
				foreach(DictionaryEntry entry in EcommerceManager.IAPPromosInfo.m_promos)
				{
					currentPromo = ((IAPPricingXMLParser.IAPPromoInfo)entry.Value);
				}					
				if (currentPromo != null)
				{
					mPromoEndDate = currentPromo.m_endDate;
					mDiffBetweenDeviceAndServerTime  = Tools.GetCurrentTime() - EcommerceManager.IAPPromosInfo.m_serverTime;
					mDiffBetweenDeviceAndServerTime  = mDiffBetweenDeviceAndServerTime.Duration();
				}
			}
		}
		EcommerceManager.PromosLoadedEvent -= SetPromoEndTime;
	}
	
	void Update() 	
	{
		if(mInstance == null)
			mInstance = this;

		// Clearing wasInitialized is how a store left open past the refresh window gets its prices
		// reloaded; this uses the Minutes component of the elapsed span.
		if ( (DateTime.Now - mIAPpriceCheck).Minutes > IAP_UPDATE_MINUTES && IsVisible() && m_storeFacadeScript)
		{
			m_storeFacadeScript.wasInitialized = false;
		}
		// An inactive scroll list while visible is the trigger to build items; activating it right
		// away keeps this from running again on the next frame.
		if(IsVisible() && scrollList != null && !scrollList.active)
		{
			CreateItems();
			scrollList.SetActiveRecursively(true);
			
			bool useScrollbar = m_itemNumber > maxItemsWithoutScrollbar;
			scrollBar.SetActiveRecursively(useScrollbar);
			dragArea.active = useScrollbar;
			
			UIDrag[] drags = GetComponentsInChildren<UIDrag>();
			foreach (UIDrag drag in drags) 
			{
				drag.enabled = useScrollbar;
			}
		}
		
		// Retry loop: keeps reloading the current tab each frame until the facade reports both
		// product and promo info ready, which clears the flag.
		if(m_tryReloadingItems)
			LoadItemsFromDatabase();
		
		if(m_menuID == 0 || m_menuID == 1)
		{
			if(mPromoEndDate != null)
			{
				// Remaining time is end minus device time plus the gap. Example: end 12:00, device
				// 10:00, gap 0:30 gives 1:30 left. Hours are printed cumulatively, so 1 day 2
				// hours shows as 26.
				TimeSpan timeToDisplay = (TimeSpan)(mPromoEndDate - (Tools.GetCurrentTime() + mDiffBetweenDeviceAndServerTime));
				if(TimeSpan.Compare(timeToDisplay, TimeSpan.Zero) > 0)
				{
					string timeStr = string.Format("{0}{1}{2}", 
					                               string.Format("{0:0}:", timeToDisplay.Days * 24 + timeToDisplay.Hours), 
					                               string.Format("{00:00}:", timeToDisplay.Minutes),
					                               string.Format("{00:00}", timeToDisplay.Seconds)
					                               );
				}
				else
				{
					mPromoEndDate = null;
					mDiffBetweenDeviceAndServerTime = TimeSpan.Zero;
				}
			}
		}
		
		// Before the store is first shown, initializes the facade once and, when online outside
		// the editor, preloads both currency lists as soon as the facade is ready.
		if (!firstCheckMade)
		{
			firstCheckTimer += Time.deltaTime;
			
			
			if(!firstCheckStoreInit)
			{
				m_storeFacadeScript.initializeStore("-1");
				firstCheckStoreInit = true;
			}

			if(Application.internetReachability != NetworkReachability.NotReachable && !Application.isEditor)
			{
				if(m_storeFacadeScript.productInfoReady && m_storeFacadeScript.promoInfoReady) 
				{
					// Set before the two loads so that LoadItemsFromServer passes its list on to
					// the grid.
					firstCheckMade = true;
					LoadItemsFromServer(Consumable.Type.Diamonds);
					LoadItemsFromServer(Consumable.Type.Coins);
				}
			}

		}

		
	}
	
	/// <summary>
	/// Subscribes the promo handler before loading so a promo load that finishes afterwards still
	/// sets the countdown.
	/// </summary>
	public void CreateItems()
	{
		EcommerceManager.PromosLoadedEvent += SetPromoEndTime;
		LoadItemsFromDatabase();
	}
	
	/// <summary>
	/// Invoked by name as the callback of the no-internet warning, so renaming it breaks that
	/// button. Resetting the native item count and the facade flag forces a fresh product fetch
	/// when the store is next used.
	/// </summary>
	public void OnClickOK()
	{
		// Closes the store!
		CloseStore();		
		UnityOS_IAB_ResetmTotalItems();
		m_storeFacadeScript.wasInitialized = false;
	}
	
	/// <summary>
	/// Dispatches on m_menuID: tabs 0 and 1 need the network and the facade, 2 and 3 read only the
	/// local database, and any other value empties the item count.
	/// </summary>
	private void LoadItemsFromDatabase()
	{
		switch(m_menuID)
		{
			case 0:
			
				// The editor is treated like being offline. The first offline call shows the
				// warning and sets the flag; the next offline call clears it, moves to menu 4 and
				// leaves the premium tabs.
				if(Application.internetReachability == NetworkReachability.NotReachable || Application.isEditor)
				{
					if(!singleNoInternetWarning)
					{
						string noInternetMessage = LocalizationText.GetText("SOME_EXTRA_NETWORKING_TEXT_01");
	                    WarningPopUp.ShowOneButtonWithIcon(noInternetMessage, LocalizationText.GetText("EXTRA_TEXT_204"), LocalizationText.GetText("GLOBAL_OK"), this, "OnClickOK", false, MessageBox.IconType.None);
	                    singleNoInternetWarning = true;
					} else
					{
						singleNoInternetWarning = false;
						m_menuID = 4;
						ExitPremiumTabs();
					}                                    
				}
				else
				{
					++wasPremiumStoreOpened;
	
					// If the facade isn't ready, the retry flag hands the work to Update; the
					// wheel appears only while the store is visible.
					if(!m_storeFacadeScript.productInfoReady || !m_storeFacadeScript.promoInfoReady)
					{
						m_tryReloadingItems = true; //We'll try reloading items
						if(m_visible)
							m_loadingWheel.SetActiveRecursively(true);
					}
					else
					{
						LoadItemsFromServer(Consumable.Type.Diamonds);
						m_tryReloadingItems = false;
						m_loadingWheel.SetActiveRecursively(false);
					}
				}

				break;
			
			case 1:
				
				Debug.Log("Coins");
				
				if(Application.internetReachability == NetworkReachability.NotReachable || Application.isEditor)
				{
					if(!singleNoInternetWarning)
					{
						string noInternetMessage = LocalizationText.GetText("SOME_EXTRA_NETWORKING_TEXT_01");
	                    WarningPopUp.ShowOneButtonWithIcon(noInternetMessage, LocalizationText.GetText("EXTRA_TEXT_204"), LocalizationText.GetText("GLOBAL_OK"), this, "OnClickOK", false, MessageBox.IconType.None);
	                    singleNoInternetWarning = true;
					} else
					{
						singleNoInternetWarning = false;
						m_menuID = 4;
						ExitPremiumTabs();
					}                                        
				}
				else
				{
					++wasPremiumStoreOpened;
	
					if(!m_storeFacadeScript.productInfoReady || !m_storeFacadeScript.promoInfoReady)
					{
						m_tryReloadingItems = true;
						if(m_visible)
							m_loadingWheel.SetActiveRecursively(true);

					}
					else
					{
						LoadItemsFromServer(Consumable.Type.Coins);
						m_tryReloadingItems = false;
						m_loadingWheel.SetActiveRecursively(false);
					}
				}
				
				break;
			
			case 2 : LoadItemsFromDatabase(Consumable.Type.Confidence);
				break;
			case 3: LoadItemsFromDatabase(Consumable.Type.Energy);
				break;
			default: m_itemNumber = 0;
				break;
		}
	}
	
	/// <summary>
	/// Builds a tab's list from the database alone: applies any one-shot minimum, keeps items whose
	/// type bits all fall within type, skips currency packs with a nonzero ownedAmount, then sorts
	/// and hands the list to the grid.
	/// </summary>
	private void LoadItemsFromDatabase(Consumable.Type type)
	{
		HideViewAllButton();
		List<Consumable> itemsToInstantiate = new List<Consumable>();
		foreach (Consumable item in ConsumableDatabase.fullList)
		{
			//Skipping items for other menus
			if((type == Consumable.Type.Diamonds && MinDiamondsNeeded != -1 && item.amount < MinDiamondsNeeded) ||
				(type == Consumable.Type.Coins && MinCoinsNeeded != -1 && item.amount < MinCoinsNeeded))
				continue;
			if((type & item.type) != item.type)
				continue;
			if((item.type == Consumable.Type.Diamonds || item.type == Consumable.Type.Coins) && item.ownedAmount != 0)
				continue;
			
			// Setting beforePrice to the current price means no item loaded here shows a discount.
			item.beforePrice = item.GetPrice();
			itemsToInstantiate.Add(item);
		}
		
		itemsToInstantiate.Sort(SortConsumableByIndex);
		
		ProcessItemList(itemsToInstantiate);
		
		// A minimum filter hid some packs, so View All is offered; OnClickViewAll reloads after
		// the minimums below are reset, which shows the full list.
		if((type == Consumable.Type.Coins && MinCoinsNeeded != -1) || (type == Consumable.Type.Diamonds && MinDiamondsNeeded != -1) )
			ViewAllButtonObject.SetActiveRecursively(true);
		
		MinCoinsNeeded = -1;
		MinDiamondsNeeded = -1;
		

		
		if(BackButtonObject)
			BackButtonObject.SetActiveRecursively(true);
		
		
		if(FreeCashButton)
			if(showFreeCash)
				FreeCashButton.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// Merges database entries with the facade's product info for one currency. Diamonds read
	/// productInfo from index 0 and coins from half its length, so coin products are taken to fill
	/// the second half. j counts matched products and stops at half the native total, plus one for
	/// coins to leave room for item 2006.
	/// </summary>
	private void LoadItemsFromServer(Consumable.Type type)
	{
		int minForDiamond = 0;
		int minForCoin = 0;
		float minValFramDiamond = 0;
		float minValFramCoin = 0;

		HideViewAllButton();
		List<Consumable> itemsToInstantiate = new List<Consumable>();
		
		int j = 0;
		int k = 0;
		
		if(isGANDBuild == 1)
		{
			if(EveError == true){
				Debug.Log ("dark: Eve Error Detected, set Return to LoadItemsFromServer, to Avoid LAG ISSUES");
				return;
			}
		}
		int totalItems = UnityOS_IAB_GetTotalItems();

		// The dynamic array is sized only for totals of 1 to 12; a total of 12 gives 6 per
		// currency.
		if(totalItems  > 0 && totalItems <= 12){
			ConsumableDatabase.createDinamicArrayIAP (totalItems /2);
		}
		int totaNumberIAPitems;
		List <Consumable> tempConsumables = new List<Consumable>();
		if(type == Consumable.Type.Coins)
		{
			k = m_storeFacadeScript.productInfo.Length/2;
			totaNumberIAPitems = totalItems/2 +1 ;
		}else
		{
			totaNumberIAPitems = totalItems/2 ;
		}
		// Working on Instantiate copies leaves the entries in ConsumableDatabase.fullList
		// untouched by the price and amount writes below; sorting by itemID fixes the order in
		// which products are paired with items.
		foreach (Consumable item in ConsumableDatabase.fullList)
		{
			Consumable newItem = Instantiate(item) as Consumable;
			tempConsumables.Add(newItem);
		}
		
		tempConsumables.Sort(delegate(Consumable c1, Consumable c2)
		                     {
			return c1.itemID.CompareTo(c2.itemID);
		}
		);
		
		foreach( Consumable item in tempConsumables)
		{
			if((type & item.type) != item.type)
				continue;
			if((item.type == Consumable.Type.Diamonds || item.type == Consumable.Type.Coins) && item.ownedAmount != 0)
				continue;
			
			Consumable itemRes = Instantiate(item) as Consumable;
			if(itemRes != null)
			{
				if(m_storeFacadeScript.productInfoReady)
				{
					if(m_storeFacadeScript.productInfo != null && j < totaNumberIAPitems)
					{					
						string res;
						string des ; 
						string name;
						string typePackage;

						// Item 2006 takes the product just before k and does not advance k, so it
						// shares the entry read last.
						if( item.itemID == 2006)
						{
							res = m_storeFacadeScript.productInfo[k-1].eComProduct.id;
							des = m_storeFacadeScript.productInfo[k-1].description;
							name = m_storeFacadeScript.productInfo[k-1].packName;
							typePackage = m_storeFacadeScript.productInfo[k-1].typePackage ;
						}else{
							res = m_storeFacadeScript.productInfo[k].eComProduct.id;
							des = m_storeFacadeScript.productInfo[k].description;
							name = m_storeFacadeScript.productInfo[k].packName;
							typePackage = m_storeFacadeScript.productInfo[k].typePackage ;
						}
						string bnt =  " " + itemRes.amount +" ";
						
						bool isPackage = false;
						bool isGetCash=false;
						// Diamond items match packages whose type contains "cash", coin items
						// those containing "coin"; a null typePackage throws inside the try,
						// leaving isGetCash false and the item skipped.
						try{
							isGetCash = typePackage.ToLower().Contains(type == Consumable.Type.Diamonds ? "cash" :"coin");
						}catch(Exception e){
							Debug.Log("Excception " + e)
								;
						}
						
						if( isGetCash )
						{
							if( item.itemID != 2006)
							{
								itemRes.ecommerceID = name;
								// int.Parse throws on text that is not a plain integer, and
								// nothing here catches it.
								itemRes.amount = int.Parse(m_storeFacadeScript.productInfo[k].eComProduct.consumableAmount);
								itemRes.price = (float)m_storeFacadeScript.productInfo[k].price;
								item.price = itemRes.price;
								itemRes.beforePrice = (float)m_storeFacadeScript.productInfo[k].oldprice;
								// A strike-through old price above the current one turns on the
								// sale flag for that currency.
								if(itemRes.beforePrice > itemRes.GetPrice())
								{
									if(type == Consumable.Type.Diamonds)
										iapDiamondSaleOn = true;
									else
										iapCoinSaleOn = true;
								}
								
								itemRes.oldAmount = int.Parse(m_storeFacadeScript.productInfo[k].eComProduct.oldConsumableAmount);	
								int newAmount = int.Parse(m_storeFacadeScript.productInfo[k].eComProduct.consumableAmount);
								if(itemRes.oldAmount < newAmount)
								{
									// Bonus percentage from old to new amount: old 100, new 120
									// gives (1.2 - 1) × 100 = 20.
									int freePercentage = Mathf.RoundToInt(((float)newAmount/(float)itemRes.oldAmount - 1.0f) * 100f);
									itemRes.amountFree = freePercentage;
									if(type == Consumable.Type.Diamonds)
										iapDiamondSaleOn = true;
									else
										iapCoinSaleOn = true;
								}
								itemRes.IAPProduct = m_storeFacadeScript.productInfo[k];
								itemRes.IAPStore = m_storeFacadeScript;
							
								// Tracks the smallest pack per currency and its amount per unit
								// price, the baseline for percentMore below; coin packs of amount
								// 1 or less are left out.
								if(itemRes.type == Consumable.Type.Diamonds)
								{
									if(minForDiamond == 0 || minForDiamond > itemRes.amount)
									{
										minForDiamond = itemRes.amount;
										minValFramDiamond = itemRes.amount / itemRes.GetPrice();
									}
								}
								else
									if(itemRes.type == Consumable.Type.Coins && itemRes.amount > 1)
								{
									if(minForCoin == 0 || minForCoin > itemRes.amount)
									{
										minForCoin = itemRes.amount;
										minValFramCoin = itemRes.amount / itemRes.GetPrice();
									}
								}
								if(!(type == Consumable.Type.Diamonds && MinDiamondsNeeded != -1 && itemRes.amount < MinDiamondsNeeded) &&
								   !(type == Consumable.Type.Coins && MinCoinsNeeded != -1 && item.amount < MinCoinsNeeded))
								{
									if(itemRes.IAPProduct != null || item.costType != Consumable.CostType.Cash){
										itemsToInstantiate.Add(itemRes);
									}
								}
								
								// k advances only for matched non-2006 products, keeping the
								// product index aligned with the sorted items.
								k++;
							}
							else if((item.itemID == 2006) && (type == Consumable.Type.Coins) ){
								
								itemsToInstantiate.Add(itemRes);
								
							}
							j++;
						}
					}
				}
			}
		}
		
		itemsToInstantiate.Sort(SortConsumableByIndex);

		// percentMore is value per price over the smallest pack's. Smallest 100 for 1 gives 100; a
		// pack of 500 for 4 gives 125, so (125 / 100 - 1) × 100 = 25. The smallest pack itself
		// gets 0.
		foreach(Consumable cons in itemsToInstantiate)
		{
			if(cons.type == Consumable.Type.Diamonds)
			{
				if(	cons.amount != minForDiamond)
				{
					cons.percentMore = (int)((cons.amount/ cons.GetPrice() / minValFramDiamond - 1.0f) * 100f);
				}
				else
					cons.percentMore = 0;
			}
			else
				if(cons.type == Consumable.Type.Coins && cons.amount > 1)
			{
				if(cons.amount != minForCoin)
				{
					cons.percentMore = (int)((cons.amount / cons.GetPrice() / minValFramCoin - 1.0f) * 100f);
			
				}
				else
					cons.percentMore = 0;
			}
		}
	
		// Lists built before firstCheckMade is set are not pushed to the grid.
		if(firstCheckMade){
			ProcessItemList(itemsToInstantiate);


		}
		

		// The running-low title inserts the needed amount for the current tab; otherwise a
		// non-empty localized server string replaces the title, and if neither applies the title
		// is left as it was.
		if (arrivedFromRunningLow)
		{			
			if (MenuID == 0 && MinDiamondsNeeded > 0)
				PSTitle.Text = LocalizationText.GetText("U2_IAP").Replace("{0}", MinDiamondsNeeded.ToString());
			else if (MenuID == 1 && MinCoinsNeeded > 0 )
				PSTitle.Text = LocalizationText.GetText("U2_IAP").Replace("{0}", MinCoinsNeeded.ToString());
		}
		else if(!string.IsNullOrEmpty(EcommerceManager.GetLocalizedString()))
		{
			PSTitle.Text = EcommerceManager.GetLocalizedString();
		}

		// The minimum reset happens only while visible, so a hidden preload leaves any requested
		// minimum in place for the next visible load.
		if(m_visible){
			if((type == Consumable.Type.Coins && MinCoinsNeeded != -1) || (type == Consumable.Type.Diamonds && MinDiamondsNeeded != -1) )
				ViewAllButtonObject.SetActiveRecursively(true); 
			
			MinCoinsNeeded = -1;
			MinDiamondsNeeded = -1;
			
			if(BackButtonObject)
				BackButtonObject.SetActiveRecursively(true);
			
			if(FreeCashButton)
				if(showFreeCash)
					FreeCashButton.SetActiveRecursively(true);
		}
		
	}

	
	/// <summary>
	/// Orders by index and breaks ties by amount: two packs with the same index and amounts 100 and
	/// 500 list 100 first.
	/// </summary>
	private static int SortConsumableByIndex(Consumable a, Consumable b)
	{
		int res = a.index.CompareTo(b.index);
		if (res == 0)
			res = SortConsumableByAmount(a,b);
		
		return res;
	}
	
	private static int SortConsumableByAmount(Consumable a, Consumable b)
	{
		return a.amount.CompareTo(b.amount);
	}
	
	

	/// <summary>
	/// m_itemNumber feeds Update's scroll bar decision; the grid rebuilds from the list when it
	/// sees refresh set.
	/// </summary>
	private void ProcessItemList(List<Consumable> list)
	{
		m_itemNumber = list.Count;
		if(gridOfPremiumItems){
			gridOfPremiumItems.listConsumables = list;
			gridOfPremiumItems.refresh = true;

		}
	}
	
	/// <summary>
	/// Clears the arrival flags before hiding so the next opening starts without a running-low,
	/// purse or cafe context.
	/// </summary>
	public void CloseStore() 
	{
		arrivedFromRunningLow = false;
		arrivedFromPurse = false;
		arrivedFromCafe = false;
		GlobalAudioListener.instance.Play ("sfx_menu_back", 1.0f);
		HideAll();
		
		if (onCloseButtonClick != null)
			onCloseButtonClick();
	}

	
	/// <summary>
	/// Pops the pop-up through the base class and resumes background music only if ShowAll paused
	/// it.
	/// </summary>
	public void HideAll()
	{
		Pop();
		
		// Resume bkg music.
		if(mMusicPaused)
		{
			Music bkgMusic = Music.FindBackgroundMusic();
			if(bkgMusic)
				bkgMusic.UnPause(this);
			mMusicPaused = false;
		}		
	}
	
	public override void OnClickBack()
	{
		HideAll();	
	}
	
	/// <summary>
	/// Switches off every visible piece of the store and any retry or tutorial; Show turns the
	/// background, banner and title back on, while the buttons return when items load.
	/// </summary>
	public override void Hide()
	{
		m_tryReloadingItems = false;
		if(dragArea)
			dragArea.active = false;
		if(scrollBar)
			scrollBar.SetActiveRecursively(false);
		
		if(PSBackground)
		{
			PSBackground.enabled = false;
			PSBackground.gameObject.SetActiveRecursively(false);
		}
		PSBackgroundObject.collider.enabled = false;

		if(PSBanner)
		{
			PSBanner.gameObject.SetActiveRecursively(false);
			PSBanner.enabled = false;
		}
		PSTitleObject.renderer.enabled = false;
		
		BackButtonObject.SetActiveRecursively(false);
		FreeCashButton.SetActiveRecursively(false);
		HideViewAllButton();
		
		if(m_loadingWheel)
			m_loadingWheel.SetActiveRecursively(false);
		
		m_visible = false;
		
		CloseTutorial();
		
		if(scrollList)
			scrollList.SetActiveRecursively(false);
		

	}
	
	public void HideViewAllButton()
	{
		ViewAllButtonObject.SetActiveRecursively(false);
	}
	
	private void CloseTutorial()
	{
		// Called by name from the tutorial's OK button, which CreateTutorial points at this
		// GameObject.
		if(mTutorial)
			DestroyImmediate(mTutorial);
	}
	
	/// <summary>
	/// Places the tutorial under the store's parent at fixed local positions and wires its OK
	/// button to CloseTutorial on this object.
	/// </summary>
	private void CreateTutorial()
	{
		if (tutorialPrefab)
		{
			mTutorial = (GameObject)Instantiate(tutorialPrefab);
			mTutorial.transform.parent = transform.parent;
			mTutorial.transform.localPosition = mTutorialPos;
			TutorialUIController controller = mTutorial.GetComponent<TutorialUIController>();
			if (controller)
			{
				controller.mainMessageField.Text = tutorialTxt;
				controller.mainMessageField.transform.localPosition = mTutorialMSGPos;
				UISendMessage msg = controller.okButton.GetComponentInChildren<UISendMessage>();
				if(msg)
				{
					msg.targetGO = this.gameObject;
					msg.methodName = "CloseTutorial";
				}
				controller.okButton.transform.localPosition = mTutorialBTNPos;
				controller.ResetArrows();
			}		
		}
	}
	
	/// <summary>
	/// Setting firstCheckMade here ends Update's preload and lets later loads reach the grid.
	/// Reinitializing records the time Update uses for its refresh check, and OnClickViewAll loads
	/// the tab held in m_menuID.
	/// </summary>
	public override void Show()
	{
		m_visible = true;
		firstCheckMade = true;

		if (m_storeFacadeScript.needToReInitializeStore())
		{
			m_storeFacadeScript.initializeStore("-1");
			mIAPpriceCheck = DateTime.Now;
		}
	
		if(PSBackground)
		{
			PSBackground.enabled = true;
			PSBackground.gameObject.SetActiveRecursively(true);
		}
		PSBackgroundObject.collider.enabled = true;

		if(PSBanner)
		{
			PSBanner.gameObject.SetActiveRecursively(true);
			PSBanner.enabled = true;
		}
		PSTitleObject.renderer.enabled = true;

		OnClickViewAll(); 		
	}
	
	/// <summary>
	/// Pushes the pop-up through the base class and pauses background music; mMusicPaused lets
	/// HideAll resume it later.
	/// </summary>
	public void ShowAll()
	{		
		Push();
		// Pause bkg music.
		Music bkgMusic = Music.FindBackgroundMusic();
		if(bkgMusic)
			bkgMusic.Pause(this);
		mMusicPaused = true;		
	}
	
	/// <summary>
	/// Blocks input by showing the overlay and disabling the scroll camera and its mouse handling;
	/// OnPurchaseCompleted or OnPurchaseError restores them. m_ongoingTransaction keeps
	/// OnApplicationPause from resetting the store mid-purchase, and m_transactionItem is read for
	/// tracking on completion.
	/// </summary>
	public void StartIAPTransaction(PremiumStoreItem item)
	{
		transaction = true;
		Debug.Log("Starting IAP transaction");
		m_IAPOverlay.SetActiveRecursively(true);
		if(scrollViewCamera)
		{
			scrollViewCamera.enabled = false;
			UIMouse mouseAction = scrollViewCamera.GetComponent<UIMouse>();
			if (mouseAction)
			mouseAction.enabled = false;
		}
		
		m_ongoingTransaction = true;
		
		m_transactionItem = item;
		
		PauseMenu.isProcessingIAP = true;
		//do things to make IAP transaction start
		Debug.Log("Heading into storeFacade buyProduct script");
		m_storeFacadeScript.buyProduct(item.item.IAPProduct.productID, true);
	}
	
	public void ShowAllAnimated(float timeInSeconds)
	{
		ShowAll();
	}
	
	public string Title
	{
		get { return PSTitle.Text;}
		set { PSTitle.Text = value; }
	}
	
	/// <summary>
	/// Changing the tab stops any pending retry, so Update doesn't keep loading for the previous
	/// tab.
	/// </summary>
	public int MenuID
	{
		get { return m_menuID; }
		set 
		{ 
			m_menuID = value;
			m_tryReloadingItems = false;
		}
	}
	
	public bool IsVisible()
	{
		return m_visible;
	}
	
	public void ExitPremiumTabs()
	{
		HUDController hudController = HUDController.Instance;
		if(hudController != null)		
			hudController.ExitPremiumTabs();
	}

	/// <summary>
	/// Input is restored first, before any early return. The purchased product is found by matching
	/// the native transaction ID against productInfo IDs; if none matches, nothing is credited.
	/// </summary>
	void OnPurchaseCompleted(object sender)
	{
		Debug.Log("OnPurchaseCompleted");
		m_ongoingTransaction = false;
		//after this work...
		m_IAPOverlay.SetActiveRecursively(false);
		if(scrollViewCamera)
		{
			scrollViewCamera.enabled = true;
			UIMouse mouseAction = scrollViewCamera.GetComponent<UIMouse>();
			if (mouseAction)
				mouseAction.enabled = true;
		}

		if (m_transactionItem == null)
			return;

		//Tracking section
		string currencyReal = currency;
		// Keeps the last three characters of the currency text for tracking, or the whole text
		// when it is shorter.
		if(currencyReal != null && currencyReal.Length >=3)
		currencyReal = currencyReal.Substring(currencyReal.Length - 3);
		IntPtr tID = UnityOS_IAB_GetTransactionID();
		string transactionID = Marshal.PtrToStringAnsi(tID);
		int idToCheck = -1;
		for(int i = 0; i < m_storeFacadeScript.productInfo.Length; ++i)
		{
			if(m_storeFacadeScript.productInfo[i].productID.CompareTo(transactionID) == 0)
			{
				idToCheck = i;
				break;
			}
		}
		
		//This only happens when the product list hasn't been read, but the transaction
		//was processed
		if(idToCheck == -1)
			return;
		if(m_storeFacadeScript.productInfo[idToCheck].type == Consumable.Type.Diamonds)
		{
			tID = UnityOS_IAB_GetTransactionID();
			transactionID = Marshal.PtrToStringAnsi(tID);
			idToCheck = -1;
			for(int i = 0; i < m_storeFacadeScript.productInfo.Length; ++i)
			{
				if(m_storeFacadeScript.productInfo[i].productID.CompareTo(transactionID) == 0)
				{
					idToCheck = i;
					break;
				}
			}
			
			if(idToCheck != -1)
			{
				if( !Tools.IsKindleFireDevice() )
				{
					// The message shows the total after the purchase, worked out before the
					// credit: 50 owned plus a 100 pack reads 150. It is skipped on one device
					// family.
					WarningPopUp.ShowOneButtonWithIcon(string.Format(LocalizationText.GetText("PREMIUMSTORE_ONLINE_PURCHASE_SUCCESSFUL"), PlayerStats.Instance.diamonds + m_storeFacadeScript.productInfo[idToCheck].amount ), LocalizationText.GetText("PN_TITLE"), LocalizationText.GetText("GLOBAL_OK"), this);
				}
				PlayerStats.Instance.AddDiamonds(m_storeFacadeScript.productInfo[idToCheck].amount);
				
				// Tracking location is 0 for diamonds, 1 for coins, and 4 when the player arrived
				// from a running-low prompt.
				int locationIAP = 0;
				
				if (arrivedFromRunningLow)
				{
					locationIAP = 4; // 4= RUNNING_LOW
				}
				
				FashionistaEventTracker.Instance.RegisterEvent("IAP Pack Purchased",
				                                               this.fixedEcommerceID (m_transactionItem.item.ecommerceID)
				                                               ,m_transactionItem.item.GetPrice().ToString(),
				                                               currencyReal,
				                                               locationIAP, //location: IAP
				                                               m_transactionItem.item.amount,  //diamonds_amount: amount
				                                               0 );//coins_amount
				
				// The confirmation ID is sent once and then cleared, so a later completion without
				// a new ID sends nothing.
				if(m_storeFacadeScript.m_purchaseConfirmationID != null)
				{
					Debug.Log("IAPD enviado diamonds m_storeFacadeScript.m_purchaseConfirmationID=" + m_storeFacadeScript.m_purchaseConfirmationID);
					UnityOS_SendConfirmTransaction(m_storeFacadeScript.m_purchaseConfirmationID);
					m_storeFacadeScript.m_purchaseConfirmationID = null;
				}

			}
		}
		else
		{
			tID = UnityOS_IAB_GetTransactionID();
			transactionID = Marshal.PtrToStringAnsi(tID);
			idToCheck = -1;
			for(int i = 0; i < m_storeFacadeScript.productInfo.Length; ++i)
			{
				if(m_storeFacadeScript.productInfo[i].productID.CompareTo(transactionID) == 0)
				{
					idToCheck = i;
					break;
				}
			}
			
			if(idToCheck != -1)
			{
				if( !Tools.IsKindleFireDevice() )
				{
					WarningPopUp.ShowOneButtonWithIcon(string.Format(LocalizationText.GetText("PREMIUMSTORE_ONLINE_PURCHASE_SUCCESSFUL"), PlayerStats.Instance.coins + m_storeFacadeScript.productInfo[idToCheck].amount),  LocalizationText.GetText("PN_TITLE"), LocalizationText.GetText("GLOBAL_OK"), this);
				}
				
				int locationIAP = 1;
				
				if (arrivedFromRunningLow)
				{
					locationIAP = 4; // 4= RUNNING_LOW
				}				
				
				PlayerStats.Instance.AddCoins(m_storeFacadeScript.productInfo[idToCheck].amount, false);
				FashionistaEventTracker.Instance.RegisterEvent("IAP Pack Purchased",
				                                               this.fixedEcommerceID(m_transactionItem.item.ecommerceID) ,
				                                               m_transactionItem.item.GetPrice().ToString(),
				                                               currencyReal,
				                                               locationIAP, //location: Cash
				                                               0, //diamonds_amount: 0
				                                               m_transactionItem.item.amount );  //coins_amount: amount
				
				if(m_storeFacadeScript.m_purchaseConfirmationID != null)
				{
					Debug.Log("IAPD enviado coins m_storeFacadeScript.m_purchaseConfirmationID=" + m_storeFacadeScript.m_purchaseConfirmationID);
					UnityOS_SendConfirmTransaction(m_storeFacadeScript.m_purchaseConfirmationID);
					m_storeFacadeScript.m_purchaseConfirmationID = null;
				}
			}	
		}
		if(idToCheck != -1 && Profile.Instance != null)
			Profile.Instance.Set("Quantity", 0); // credited here, so LoadingScreen's pending-purchase check does not credit it again

		PauseMenu.isProcessingIAP = false;
	}

	/// <summary>
	/// Turns an ecommerce ID into a display name for tracking. A bare "pack0" is first replaced by
	/// a full dotted ID chosen by type and index 0 to 5; other indexes keep "pack0". Only the last
	/// dot segment is rewritten: "diamondpack03" becomes "Diamondpack03", then "Diamond Pack 3",
	/// and "coinsPack02" becomes "Coins Pack 2". The segments are then joined back with dots.
	/// </summary>
	private string fixedEcommerceID (string ecommerceID)
	{
		if( ecommerceID.Trim().Equals("pack0")){
			if (m_transactionItem.item.type == Consumable.Type.Diamonds) {
				switch (m_transactionItem.item.index) {
				case 0:
						ecommerceID ="com.ixtarex.fashionistafreemium.diamondpack01";
						break;
				case 1:
						ecommerceID = "com.ixtarex.fashionistafreemium.diamondpack02";
						break;
				case 2:
						ecommerceID = "com.ixtarex.fashionistafreemium.diamondpack03";
						break;
				case 3:
						ecommerceID = "com.ixtarex.fashionistafreemium.diamondpack04";
						break;
				case 4:
						ecommerceID = "com.ixtarex.fashionistafreemium.diamondpack05";
						break;
				case 5:
						ecommerceID = "com.ixtarex.fashionistafreemium.diamondpack06";
						break;
				}
				
			}else if(m_transactionItem.item.type == Consumable.Type.Coins ){
				switch (m_transactionItem.item.index) {
				case 0:
					ecommerceID ="com.ixtarex.fashionistafreemium.coinspack01";
					break;
				case 1:
					ecommerceID = "com.ixtarex.fashionistafreemium.coinspack02";
					break;
				case 2:
					ecommerceID = "com.ixtarex.fashionistafreemium.coinspack03";
					break;
				case 3:
					ecommerceID = "com.ixtarex.fashionistafreemium.coinspack04";
					break;
				case 4:
					ecommerceID = "com.ixtarex.fashionistafreemium.coinspack05";
					break;
				case 5:
					ecommerceID = "com.ixtarex.fashionistafreemium.coinspack06";
					break;
				}
				
			}
		}
		Debug.Log("ecommerceID 1 > " + ecommerceID);
		string[] arr =  ecommerceID.Split('.');
		int pos = arr.Length - 1 ;
		string realEcommerceID = arr [pos];
		string newEcoommerceID = string.Empty;
		
		if (m_transactionItem.item.type == Consumable.Type.Diamonds) {
			if( realEcommerceID.Contains("diamond")){
				realEcommerceID = realEcommerceID.Replace ("diamond", "Diamond");
			}
		}else if(m_transactionItem.item.type == Consumable.Type.Coins ){
			if( realEcommerceID.Contains("coins")){
				realEcommerceID = realEcommerceID.Replace ("coins", "Coins");
			}
		}
		
		// The "pack" check is case-sensitive, so a segment written with "Pack" takes the second
		// branch.
		if( realEcommerceID.Contains("pack")){
			realEcommerceID = realEcommerceID.Replace ("pack0", " Pack ");
		}else{
			realEcommerceID = realEcommerceID.Replace ("Pack0", " Pack ");

		}
		arr [pos] = realEcommerceID;
		for(int x= 0;x < arr.Length ;x++)
		{
			if( x != 0 )
				newEcoommerceID += ".";
			newEcoommerceID+= arr[x];
		}
		Debug.Log("ecommerceID 2 > " + newEcoommerceID);

		return newEcoommerceID;
	}
	
	/// <summary>
	/// Restores input the same way as a completed purchase but credits nothing and keeps
	/// m_transactionItem.
	/// </summary>
	public void OnPurchaseError(object sender)
	{
		Debug.Log("OnPurchaseError");
		m_ongoingTransaction = false;
		
		m_IAPOverlay.SetActiveRecursively(false);
		if(scrollViewCamera)
		{
			scrollViewCamera.enabled = true;
			UIMouse mouseAction = scrollViewCamera.GetComponent<UIMouse>();
			if (mouseAction)
				mouseAction.enabled = true;
		}
		PauseMenu.isProcessingIAP = false;
	}
	
	
	
	/// <summary>
	/// Unless a purchase is in flight, resets the native item count and clears the facade flag so
	/// products are fetched again after resuming.
	/// </summary>
	void OnApplicationPause()
	{
		if(!m_ongoingTransaction)
		{
			UnityOS_IAB_ResetmTotalItems();
			if(m_storeFacadeScript)
				m_storeFacadeScript.wasInitialized = false;
		}
	}
	
	/// <summary>
	/// Native plugin entry points; functions returning IntPtr return ANSI strings, which callers
	/// read with Marshal.PtrToStringAnsi.
	/// </summary>
	[DllImport("androidcore")]
	private static extern bool UnityOS_isKStore();
	
	[DllImport ("androidcore")]
	private static extern void UnityOS_IAB_ResetmTotalItems();
	
	[DllImport("androidcore")]
	private static extern IntPtr UnityOS_IAB_GetTransactionID();
	
	[DllImport ("androidcore")]
	private static extern int UnityOS_IAB_GetTotalItems();
	
	
	[DllImport ("androidcore")]
	private static extern void UnityOS_SendConfirmTransaction(string confirmationID);
	
	[DllImport ("androidcore")]
	private static extern IntPtr UnityOS_GetGGICode();		
	
	[DllImport ("androidcore")]
	private static extern IntPtr UnityOS_GetPendingTransaction();		
	
	private PackLocations m_WherePlayerEnteredInIap = PackLocations.None;
	
	public string itemtype = string.Empty;
	public int itemamount = 0;
	
	/// <summary>
	/// Clears the one-shot minimum view: hides the button and reloads the current tab.
	/// </summary>
	private void OnClickViewAll()
	{
		HideViewAllButton();
		LoadItemsFromDatabase();
	}
	
	/// <summary>
	/// Clearing wasInitialized on the facade makes the store fetch its IAP data again.
	/// </summary>
	public void ForceIAPCheck()
	{
		if(m_storeFacadeScript)
			m_storeFacadeScript.wasInitialized = false;
	}
	
	public bool transaction = false;
}
