/*
 * Builds a scrollable grid of clothing, skin-tone and face-part icons for several shop tabs, and
 * creates icon objects only when their cells scroll into view. The public statics act as shared
 * filter state, written by LoadTab and other UI. Update compares them with the m-prefixed instance
 * copies and calls Refresh when any differ, which leads to the PopulateList override and one of
 * the Populate routines. Each routine records cells through AddIcon, then calls
 * OnDraggedHorizontal to give the visible cells a transform from a pool. Cells that scroll out
 * return their transform through RegisterFreeIconTransform, or wait in a queue while their
 * thumbnail is still rendering. In the store-owner tab, Start loads the store's items and progress
 * from Profile, and Save writes them back when Profile.onAboutToSave fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("UI/Grid of Clothes")]
public partial class GridOfClothes : GridOfIcons
{
	/// <summary>
	/// Subtracted from the compared value of new-ribbon items in SortAscending and
	/// CompareItemsByCost so they sort ahead. For example, a ribbon item costing 50 compares as
	/// -950 and goes before a plain item costing 5.
	/// </summary>
	const int k_SortValueForDateTimeItems = 1000;

	//these are so they can be manually just set in the scene editor
	public enum Page { Skin, Hair, Eyes, Lips, Clothes, WhatsNew, Sale, Top10, All}
	/// <summary>
	/// Either scores an item by the largest of its casual, formal and nightlife values. Coins and
	/// Diamonds score it by price.
	/// </summary>
	public enum SortCriteria { None, Casual, Formal, Nightlife, Either, Coins, Diamonds }
	public enum SortOrder { None, Ascending, Descending }
	
	/// <summary>
	/// These statics persist across scene loads. Update copies them into the instance fields below
	/// and refreshes when they differ, so a change by any writer shows up on the next frame.
	/// </summary>
	public static Page page;
	public static UISlidingTab.Tab tabToLoad = UISlidingTab.Tab.None;
	public static Item.Group group = Item.Group.Face;
	public static UIItem.Price price = UIItem.Price.None;
	public static SortOrder sortOrder = SortOrder.Descending;
	public static SortCriteria sortCriteria = SortCriteria.Either;
	public static bool includeCasual = true;
	public static bool includeNightlife = true;
	public static bool includeFormal = true;
	public static string StoreName;
	public static string currentPromoString = string.Empty;
	/// <summary>
	/// Both lists stay null until Start runs in the store-owner tab and fills them from Profile.
	/// After that, the in-memory lists are reused instead of being reloaded.
	/// </summary>
	public static List<int> storeClothes = null;
	public static List<int> storeClothesAlreadyBought = null;
	/// <summary>
	/// AddBoughtItem compares the bought count against this value. Zero counts as not loaded, so
	/// Start reads it from Profile.
	/// </summary>
	public static int uniqueStoreClothesItems = 0;
	/// <summary>
	/// Zero counts as unset, and Start then reloads the id from Profile.
	/// </summary>
	public static int LoyaltyPrizeItemID = 0;
	public static string lastShopScene;
	public static StoreID.StoreLocation storeLocation = StoreID.StoreLocation.None;
	
	/// <summary>
	/// Copies of the statics as of the last refresh. Several start with values that differ from the
	/// static defaults, for example mCriteria None against Either, so the first Update normally
	/// refreshes.
	/// </summary>
	Page mPage = Page.Clothes;
	Item.Group mGroup = Item.Group.Underwear;
	bool mIncludeCasual = true;
	bool mIncludeNightlife = true;
	bool mIncludeFormal = true;

	/// <summary>
	/// Only the first instance whose Start runs takes this slot and subscribes Save.
	/// </summary>
	private static GridOfClothes mInstance;
	public static GridOfClothes Instance {get{return mInstance;}}
	public UIDrag dragToCopy;
	public SpriteText txtStoreName;
	public GameObject loyaltyPrizeGameObject;
	public GameObject loyalityPrizeText;
	public GameObject scrollBar;
	public Camera scrollViewCamera;
	public SpriteText txtNoItemsWarning;
	public GameObject storeBanner;
	public SpriteText txtStoreBanner;
	public GameObject saleButton;
	public GameObject closetBanner;
	public UIButtonColor allButtonColor;
	public UIButtonColor saleButtonColor;
	public UIButtonColor newButtonColor;
	public UIButtonColor top10ButtonColor;

	/// <summary>
	/// Captured in Awake, and used as the origin for the scroll offset in OnDraggedHorizontal.
	/// PopulateItems moves its x while the list holds two or fewer items and keeps the original in
	/// the backup field.
	/// </summary>
	Vector3 mCamInitialPosition;
	Vector3 mCamInitialPositionBackUp;
	bool changeCamInitial = false;
	/// <summary>
	/// Number of icons that OnDraggedHorizontal makes visible whatever the camera shows. It is set
	/// while the clothes list has two or fewer entries.
	/// </summary>
	public int mustshowIcon = 0;
	
	/// <summary>
	/// Static so that OnOfflinePricingLoaded can force a rebuild on the next Update even when no
	/// filter changed.
	/// </summary>
	static bool mRefresh = false;
	UIItem.Price mPrice = UIItem.Price.None;
	SortCriteria mCriteria = SortCriteria.None;
	SortOrder mOrder = SortOrder.None;
	UIShowTxtWhenNoItem mNoItemTxt;
	List<int> mStartingItems = new List<int>();
	List<int> mClothesBought = new List<int>();
	/// <summary>
	/// Holds one entry per grid cell in layout order. An entry keeps its position even when it has
	/// no transform.
	/// </summary>
	List<IconInfoContainer> m_iconInfoList = new List<IconInfoContainer>();
	/// <summary>
	/// Entries that scrolled out while their thumbnail was still rendering. Update retries them
	/// each frame.
	/// </summary>
	List<IconInfoContainer> m_iconsWaitingForRender = new List<IconInfoContainer>();
	/// <summary>
	/// Deactivated icon objects ready for reuse by GetFreeIconTransform.
	/// </summary>
	List<Transform> m_freeIconTransforms = new List<Transform>();

	bool mHudSet = false;
	bool mPrizeItemWasSet = false;
	bool mSaveStoreData = false;
	
	public static bool cameFromHudButton = false;
	
	bool m_isDragEventRegistered = false;
	
	/// <summary>
	/// Describes one grid cell. m_iconTransform is null while the cell has no pooled object
	/// assigned.
	/// </summary>
	public class IconInfoContainer
	{
		public Transform m_iconTransform;
		public Transform m_parent;
		public Vector3 m_localPosition;
		public int m_itemID;
		public UIItem.Price m_price;
		public bool m_showBoughtStatus;
		public string m_name;
		public int m_indexInList;
		public GridOfClothes m_owner;
		public bool m_isVisible;
		
		/// <summary>
		/// Pushes the stored parent, position, name, item id, price and bought flag onto the
		/// assigned object and its child UIItem. It does nothing while no transform is assigned.
		/// </summary>
		public void UpdateTransform ()
		{
			if (m_iconTransform != null)
			{
				m_iconTransform.parent = m_parent;
				m_iconTransform.localPosition = m_localPosition;
				m_iconTransform.name = m_name;
				UIItem item = m_iconTransform.GetComponentInChildren<UIItem>();
				item.itemID = m_itemID;
				item.price = m_price;
				item.showBoughtStatus = m_showBoughtStatus;
			}
		}
	}

	/// <summary>
	/// PopulateItems fills sortValue from the sort criteria, and SortAscending and SortDescending
	/// order by it.
	/// </summary>
	public class ItemEntry
	{
		public Item item;
		public int sortValue;
	}

	//get a transform for a new icon - either a recycled one or a new one
	Transform GetFreeIconTransform()
	{		
		// A pooled object is reused first. A new prefab copy is made only when the pool is empty,
		// and it receives the dragToCopy settings.
		if (m_freeIconTransforms.Count > 0)
		{
			Transform recycledTransform = m_freeIconTransforms[0];
			m_freeIconTransforms.RemoveAt(0);
			if (recycledTransform != null)
			{
				recycledTransform.gameObject.SetActiveRecursively (true);
			}
			return recycledTransform;
		}
		
		GameObject iconObj = Instantiate(prefab) as GameObject;
		CopyDrag(iconObj.transform);
		
		return iconObj.transform;
	}
	
	/// <summary>
	/// The transform is hidden, deactivated, pooled and detached from the entry only after its
	/// thumbnail has finished rendering. Until then the entry is queued, and Update calls this
	/// again once rendering stops.
	/// </summary>
	void RegisterFreeIconTransform (IconInfoContainer iconInfo)
	{
		UIItem item = iconInfo.m_iconTransform.GetComponentInChildren<UIItem>();
		if (!item.thumbnail.isRendering)
		{
			item.thumbnail.isVisible = false;
			item.thumbnail.DoInvisible();
			m_freeIconTransforms.Add(iconInfo.m_iconTransform);
			
			iconInfo.m_iconTransform.gameObject.SetActiveRecursively(false);
			iconInfo.m_iconTransform = null;
			iconInfo.m_isVisible = false;
		}
		else
		{
			m_iconsWaitingForRender.Add(iconInfo);
		}
	}
	
	void Awake()
	{
		// Taken before any scrolling, so later resets return the camera to the scene's layout
		// position.
		if(scrollViewCamera)
			mCamInitialPosition = scrollViewCamera.transform.localPosition;
	}
	
	void OnEnable()
	{
		mNoItemTxt = gameObject.GetComponent<UIShowTxtWhenNoItem>();
		
		// The flag stops a second subscription when the object is enabled again. OnDisable clears
		// it.
		if (!m_isDragEventRegistered)
		{
			UIDrag.k_horizontalSliderEvent += OnDraggedHorizontal;
			m_isDragEventRegistered = true;
		}
	}
	
	protected override void Start()
	{
		// If tabToLoad was not set, the last tab stored under "SlidingActiveTab" is restored, a
		// value that Save writes.
		if(mInstance == null)
		{
			mInstance = this;
			Profile.onAboutToSave += Save;
			
			if(tabToLoad != UISlidingTab.Tab.None)
			{
				LoadTab(tabToLoad);
			}		
			else if(tabToLoad == UISlidingTab.Tab.None)
			{
				tabToLoad = (UISlidingTab.Tab)Profile.Instance.GetInt( "SlidingActiveTab");
				//If it is still null after this, that means this entire module is being dumped into its own scene and no user has ever selected a tab before, so just do nothing.
				if( tabToLoad != UISlidingTab.Tab.None) {
					LoadTab( tabToLoad);
				}
			}
		}
	
		// A snapshot of what the player wore on entry, returned by GetPlayerStartingClothes.
		mStartingItems.Clear();
		
		if(PlayerClothes.Instance)
			PlayerClothes.Instance.clothing.GetEquippedItems(mStartingItems);
		
		mClothesBought.Clear();
		// Each piece is loaded only while its static still holds its empty value, so progress kept
		// in memory from an earlier scene wins over the saved copy. mSaveStoreData makes Save
		// write the data back.
		if(UISlidingTab.activeTab == UISlidingTab.Tab.StoreOwner) //store keeper
		{
			mSaveStoreData = true;
			if(storeClothes == null)
			{
				storeClothes = new List<int>();
				string str = Profile.Instance.GetString( "StoreClothesCollection");
				if( !string.IsNullOrEmpty( str))
				{
					// Save writes ids joined with a trailing comma, for example "12,34,".
					// RemoveEmptyEntries drops the empty last piece, and int.Parse throws on any
					// other non-numeric piece.
					string[] strings = str.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
					for( int i=0; i <strings.Length; ++i)
					{
						storeClothes.Add( int.Parse( strings[i]));
					}
					// Orders the items by diamond price, with ribbon items first.
					storeClothes.Sort( new Comparison<int>(CompareItemsByCost));
				}
			}

			if(storeClothesAlreadyBought == null)
			{
				storeClothesAlreadyBought = new List<int>();
				string str = Profile.Instance.GetString( "StoreClothesAlreadyBought");
				if( !string.IsNullOrEmpty( str))
				{
					string[] strings = str.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
					for (int i=0; i <strings.Length; ++i)
					{
						storeClothesAlreadyBought.Add( int.Parse( strings[i]));
					}
				}
			}

			if( uniqueStoreClothesItems == 0)
				uniqueStoreClothesItems = Profile.Instance.GetInt( "UniqueStoreClothesItems");

			if( string.IsNullOrEmpty( StoreName)) // will retrieve progress of Store even if player switches  scenes
			{
				string savedStoreName = Profile.Instance.GetString("StoreClothesCollectionName");
				if( !string.IsNullOrEmpty( savedStoreName))
					StoreName = savedStoreName;
			}
			if( LoyaltyPrizeItemID == 0)
				LoyaltyPrizeItemID = Profile.Instance.GetInt( "LoyaltyPrizeItemID");

			if( string.IsNullOrEmpty( lastShopScene))
				lastShopScene = Profile.Instance.GetString( "lastShopScene");
			if( storeLocation == StoreID.StoreLocation.None) //store keeper
				storeLocation = (StoreID.StoreLocation)Profile.Instance.GetInt( "StoreOwnerStoreLocation");		
				
			if(txtStoreName)
				txtStoreName.Text = LocalizationText.TryGetText(StoreName);
		}
		else if( PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Completed)
		{
			// Shopping is recorded only outside the store-owner tab and after the tutorial is
			// completed.
			FashionistaEventTracker.Instance.RegisterEvent("Shopping Started", new object[] {LoadingScreen.lastStreetBITID, LoadingScreen.storeNameBITID,LoadingScreen.previousStoreTypeBITID,(int)StoreID.StoreServicesFlags.ClothingStore} );
		}
	}
	
	void OnDestroy()
	{
		// A later instance that never took the singleton slot leaves it unchanged.
		if(mInstance == this)
			mInstance = null;
		
		Profile.onAboutToSave -= Save;
		
		if (mStartingItems != null && PlayerClothes.Instance != null && PlayerClothes.Instance.clothing != null)
		{
			// do not reset equipped items as it causes problem when player goes from the store to streetview
			m_iconInfoList.Clear();
			m_freeIconTransforms.Clear(); // also clears this array so we don't get possibly bad transforms in there
		}
		
		// OnDisable checks its flag, so calling it after Unity has already disabled the object
		// does nothing more.
		OnDisable();
	}
	
	void OnApplicationQuit()
	{
		if (mStartingItems != null && PlayerClothes.Instance != null && PlayerClothes.Instance.clothing != null)
		{
			// do not reset equipped items as it causes problem when player goes from the store to streetview
			m_iconInfoList.Clear();
			m_freeIconTransforms.Clear();
		}
		
		OnDisable();
	}
	
	void OnDisable()
	{
		if (m_isDragEventRegistered)
		{
			UIDrag.k_horizontalSliderEvent -= OnDraggedHorizontal;
			m_isDragEventRegistered = false;
		}
	}
	
	void Update()
	{
		// While mHudSet is false, the HUD mode is retried each frame until both the HUD and the
		// scene root are ready. The IGPWelcomScreen calls also run on each of those frames.
		// RemoveHUDMode clears the flag so the mode is applied again.
		if(!mHudSet)
		{
			SceneRoot scnRoot = SceneRoot.instance;
			HUDController hud = HUDController.Instance;
			if( hud != null && scnRoot != null && scnRoot.HUDSet())
			{
				switch(UISlidingTab.activeTab)
				{
				case UISlidingTab.Tab.PremiumStore:
					hud.SetMode(HUDController.Mode.Basic, this.gameObject);
					break;
				case UISlidingTab.Tab.StoreOwner:
					hud.SetMode(HUDController.Mode.Basic, this.gameObject);
					break;
				case UISlidingTab.Tab.AvatarCustomization:
					if(PlayerStats.Instance)
					{
						if(PlayerStats.Instance.tutorialStage >= PlayerStats.TutorialStage.ShopTutorialComplete2)
							hud.SetMode(HUDController.Mode.Basic, this.gameObject);
						else
							hud.SetMode(HUDController.Mode.Hidden, this.gameObject);
					}
					break;
				default:
					hud.SetMode(HUDController.Mode.Hidden, this.gameObject);
					break;
				}
				
				mHudSet = true;
			}
			if(IGPWelcomScreen.Instance)
			{
				IGPWelcomScreen.Instance.UpdateStoreGrid();
				IGPWelcomScreen.Instance.TriggerFreeCash();
			}
		}
			
		// When any filter changed, the camera goes back to its start position before the rebuild,
		// so the new list is shown from its first column.
		if(mRefresh || mGroup != group || mPage != page || mPrice != price || mCriteria != sortCriteria || mOrder != sortOrder
		   || mIncludeCasual != includeCasual || mIncludeNightlife != includeNightlife || mIncludeFormal != includeFormal)
		{
			if(scrollViewCamera)
				scrollViewCamera.transform.localPosition = mCamInitialPosition;
			
			mRefresh = false;
			mPage = page;
			mGroup = group;
			mPrice = price;
			mCriteria = sortCriteria;
			mOrder = sortOrder;
			mIncludeCasual = includeCasual;
			mIncludeNightlife = includeNightlife;
			mIncludeFormal = includeFormal;
			Refresh();
		}
		
		// The prize icon is assigned once. If the prize object has no UIItem, the error is logged
		// again on each frame.
		if(!mPrizeItemWasSet && loyaltyPrizeGameObject)
		{
			UIItem itemIcon = loyaltyPrizeGameObject.GetComponentInChildren<UIItem>();
			if(itemIcon)
			{
				itemIcon.itemID = LoyaltyPrizeItemID;
				mPrizeItemWasSet = true;
			}
			else
				Debug.LogError("Missing loyalty prize item script");
		}
				
		// After returning from the fashion-week scene in the store-owner tab, the loyalty prize is
		// hidden if any store item is missing from the database or no longer shown in the shop.
		// This check runs on each frame while the conditions hold.
		if(LoadingScreen.previousLevel == "INT_FASHION_WEEK" && 
			UISlidingTab.activeTab == UISlidingTab.Tab.StoreOwner &&
			storeClothes != null && Database.Instance != null)
		{
			bool loyaltyPrizeCheck = true;
			foreach(int itemID in storeClothes)
			{
				Item clothingItem = Database.Instance.GetItem(itemID);
				if (clothingItem != null && !clothingItem.m_IsItemNeedShowInShop)
				{
					loyaltyPrizeCheck = false;
					break;
				}
				else if(clothingItem == null)
				{
					loyaltyPrizeCheck = false;
					break;
				}
			}			
			if(loyaltyPrizeGameObject != null && (loyaltyPrizeCheck == false))
			{
				loyaltyPrizeGameObject.SetActiveRecursively(false);
				if(loyalityPrizeText!=null)
					{loyalityPrizeText.SetActiveRecursively(false);}
			}

		}
		
		// The loop walks backwards so that RemoveAt does not skip the next entry. Entries whose
		// transform is null stay in the queue.
		for (int i = m_iconsWaitingForRender.Count - 1; i >= 0; i--)
		{
			IconInfoContainer iconInfo = m_iconsWaitingForRender[i];
			if (iconInfo.m_iconTransform != null)
			{
				UIItem item = iconInfo.m_iconTransform.GetComponentInChildren<UIItem>();
				if (!item.thumbnail.isRendering)
				{
					m_iconsWaitingForRender.RemoveAt(i);
					RegisterFreeIconTransform(iconInfo);
				}
			}
		}
		
		// The banner and the sale button are toggled only when their state differs, so
		// SetActiveRecursively is not called every frame.
		bool showClosetBanner = UISlidingTab.activeTab == UISlidingTab.Tab.FittingRoom && OfflinePricingManager.clothingSaleOn;
		if(showClosetBanner && !closetBanner.active)
		{
			closetBanner.SetActiveRecursively(true);
		}else if(!showClosetBanner && closetBanner.active)
		{
			closetBanner.SetActiveRecursively(false);
		}
	        
		bool showSaleButton = group == Item.Group.Specials && OfflinePricingManager.clothingSaleOn;
		if(showSaleButton && !saleButton.active)
		{
			saleButton.SetActiveRecursively(true);
		}else if(!showSaleButton && saleButton.active)
		{
			saleButton.SetActiveRecursively(false);
		}
		
	}
	
	void OnAboutToLoadLevel()
	{
		RemoveHUDMode();
	}
	
	/// <summary>
	/// Clearing the pool only forgets the pooled objects. The store-owner tab takes precedence over
	/// page, and Slot._Unused0 means that no slot filter applies.
	/// </summary>
	protected override void PopulateList(Transform root)
	{
		m_iconInfoList.Clear();
		m_freeIconTransforms.Clear(); // forget all the icon's freed up
		
		if(UISlidingTab.activeTab == UISlidingTab.Tab.StoreOwner)
		{
			PopulateStoreItems(root);
		}else if(page == Page.Skin)
		{
			PopulateSkin(root);
		}else if(page == Page.Eyes)
		{
			PopulateItems(root, price == UIItem.Price.None, Limbs.Slot.Eyes);
		}else if(page == Page.Lips)
		{
			PopulateItems(root, price == UIItem.Price.None, Limbs.Slot.Mouth);
		}else//clothes
		{
			PopulateItems(root, price == UIItem.Price.None, Limbs.Slot._Unused0);
		}
		
		if(dragToCopy != null)
			dragToCopy.ResetTargetPosition();
		
		// Scrolling is enabled only for more than four items. With fewer, the camera snaps back
		// and every drag is disabled so the short row stays fixed.
		bool enableScrolling = (numItems > 4);
		if(enableScrolling)
		{
			if(dragToCopy) dragToCopy.enabled = true;
			SetDragState(true);
		}else{
			if(scrollViewCamera)
				scrollViewCamera.transform.localPosition = mCamInitialPosition;
			
			if(dragToCopy) dragToCopy.enabled = false;
			SetDragState(false);
		}
		
		if(scrollBar)
			scrollBar.SetActiveRecursively(enableScrolling);
		
		if (txtNoItemsWarning)
		{
			// The empty-list warning is shown only in the fitting room.
			if( (numItems == 0) && (UISlidingTab.activeTab == UISlidingTab.Tab.FittingRoom) )  
				txtNoItemsWarning.Hide(false);
			else
				txtNoItemsWarning.Hide(true);
		}
		UpdateBanner();
	}
	
	//turn on/off the UIDrags
	public void SetDragState(bool state)
	{
		UIDrag[] drags = GetComponentsInChildren<UIDrag>(true);
		foreach(UIDrag drag in drags)
		{
			drag.enabled = state;
		}
	}
	
	/// <summary>
	/// Copies the template's settings so that dragging any icon moves the one shared scroll target
	/// within the same bounds.
	/// </summary>
	void CopyDrag(Transform t)
	{		
		//copy over the drag script
		UIDrag myDraggerController = t.GetComponentInChildren<UIDrag>(); 
		if ( myDraggerController != null && dragToCopy != null )
		{
			myDraggerController.scale = dragToCopy.scale;
			myDraggerController.target = dragToCopy.target;
			myDraggerController.padding = dragToCopy.padding;
			myDraggerController.horizontalSlider = dragToCopy.horizontalSlider;
			myDraggerController.verticalSlider = dragToCopy.verticalSlider;    
			myDraggerController.rootForBounds = dragToCopy.rootForBounds;
		}  	
	}
	
	/// <summary>
	/// Reads the mInclude copies, which Update has just synced. Start must already have loaded
	/// storeClothes.
	/// </summary>
	void PopulateStoreItems( Transform root)
	{
		if(PlayerClothes.Instance == null)
		{
			Debug.LogError("No player clothes found!");
			return;
		}

		foreach( int itemID in storeClothes)
		{
			Item item = Database.Instance.GetItem( itemID);
			// Items are skipped if they have no texture, a zero diamond price or the hidden flag.
			// The rest need a positive value in at least one included style.
			if( string.IsNullOrEmpty( item.textureName))
				continue;
			if( item.diamonds == 0)
				continue; // Full/complete items should not show up in the list
			if (!item.m_IsItemNeedShowInShop)
				continue;

			bool matchfound = false;
			if( mIncludeCasual && item.effectiveCasual > 0) matchfound = true;
			if( mIncludeNightlife && item.effectiveNightlife > 0) matchfound = true;
			if( mIncludeFormal && item.effectiveFormal > 0) matchfound = true;
			if( !matchfound) continue;
			
			IconInfoContainer icon = AddIcon(root);
			// AddIcon leaves m_iconTransform null, so these branches do not run here.
			// OnDraggedHorizontal applies the fields later through UpdateTransform.
			if (icon.m_iconTransform != null)
			{
				CopyDrag(icon.m_iconTransform);
			}
			icon.m_showBoughtStatus = true;
			icon.m_price = UIItem.Price.Diamonds; // always use diamonds/cash price, even if it's "free"
			icon.m_itemID = itemID;
			
			if (icon.m_iconTransform != null)
				icon.UpdateTransform();
		}
		
		// An offset of 0 recomputes visibility at the current camera position, so the cells on
		// screen get objects now.
		OnDraggedHorizontal(this, 0);
	}
	
	void PopulateSkin(Transform root)
	{
		if(SkinToneDatabase.Instance == null)
		{
			Debug.LogError("No skin tone database found!");
			return;
		}
		

		// Skin tones use negative ids. Index i maps to -10 - i, so tone 3 becomes -13, and -10 -
		// (-13) gives back 3 for the comparison with skinToneID.
		CurrentSelection.itemID = -1;
		for(int i = 0; i < SkinToneDatabase.Instance.skinTones.Length; i++)
		{
			IconInfoContainer icon = AddIcon(root);
			if (icon.m_iconTransform != null)
			{
				CopyDrag(icon.m_iconTransform);
			}
			icon.m_itemID = (-10)-i;
			
			if (icon.m_iconTransform != null)
				icon.UpdateTransform();

			if(CurrentSelection.itemID == -1 && icon != null && PlayerClothes.Instance != null && icon.m_itemID <= -10 && PlayerClothes.Instance.clothing.skinToneID == (-10 - icon.m_itemID))
				CurrentSelection.itemID = icon.m_itemID;
		}
		
		OnDraggedHorizontal(this, 0);
	}
	
	/// <summary>
	/// Ribbon items compare 1000 lower, so they come first. For example, values 40 with a ribbon
	/// and 5 without compare as -960 and 5.
	/// </summary>
	static int SortAscending(ItemEntry a, ItemEntry b) {

		int aSortValue = a.sortValue;
		int bSortValue = b.sortValue;
		if(a.item.m_IsEnableNewRibbon)
		{
			// New-ribbon entries compare 1000 lower, so they sort first; the stored sortValue is
			// left as it is.
			aSortValue -= k_SortValueForDateTimeItems;
			
		}
		if(b.item.m_IsEnableNewRibbon)
		{
			bSortValue -= k_SortValueForDateTimeItems;
		}


		return aSortValue.CompareTo(bSortValue);
	}
	
	/// <summary>
	/// Puts the highest value first and ignores the new ribbon.
	/// </summary>
	static int SortDescending(ItemEntry a, ItemEntry b) {
		return b.sortValue.CompareTo(a.sortValue);
	}
	
	/// <summary>
	/// Appends to first each entry of second whose Item reference is not already in first, and
	/// returns first, which is modified in place. Duplicates that exist only within second are all
	/// added.
	/// </summary>
	List<ItemEntry> MergeLists(List<ItemEntry> first, List<ItemEntry> second)
	{
		bool found = false;

		for( int i=0; i<second.Count; ++i)
		{
			for( int j=0; j<first.Count; ++j)
			{
				if( second[i].item == first[j].item)
				{
					found = true;
					break;
				}
			}
			if( !found)
				first.Add( second[i]);
			found = false;
		}

		return first;
	}
	
	/// <summary>
	/// onlyUnlocked is true when the price filter is None. The feature pages build their list from
	/// ClothingInfo or Top10Manager. When that list ends up empty, and on every other page, the
	/// database scan below fills it.
	/// </summary>
	void PopulateItems(Transform root, bool onlyUnlocked, Limbs.Slot slot)
	{
		if(PlayerClothes.Instance == null)
		{
			Debug.LogError("No player clothes found!");
			return;
		}
		
		if(PlayerStats.Instance == null)
		{
			Debug.LogError("Player stats not found");
			return;
		}
		// All four buttons turn grey first, then the current page's button turns green.
		allButtonColor.SetColor(UIButtonColor.ColorType.Grey);
		newButtonColor.SetColor(UIButtonColor.ColorType.Grey);
		saleButtonColor.SetColor(UIButtonColor.ColorType.Grey);
		top10ButtonColor.SetColor(UIButtonColor.ColorType.Grey);
		List<ItemEntry> whatsNewList;
		if(page == Page.WhatsNew)
		{
			if(newButtonColor)
			{
				newButtonColor.SetColor(UIButtonColor.ColorType.Green);
			}

            whatsNewList = ClothingInfo.Instance.GetWhatsNewList(PlayerStats.Instance.level);

			if(whatsNewList == null)
			{
				whatsNewList = new List<ItemEntry>();
			}
			// Sort the list here
            	whatsNewList.Sort(new Comparison<ItemEntry>(CompareItemsByNewRibbon));
            
		}else if(page == Page.Top10)
		{
			if(top10ButtonColor)
			{
				top10ButtonColor.SetColor(UIButtonColor.ColorType.Green);
			}
			whatsNewList = Top10Manager.Instance.GetTop10List();
			if(whatsNewList == null)
			{
				whatsNewList = new List<ItemEntry>();
			}
		}
		else if(page == Page.Sale)
		{
			if(saleButtonColor)
			{
				saleButtonColor.SetColor(UIButtonColor.ColorType.Green);
			}
			whatsNewList = ClothingInfo.Instance.GetOnSaleItems();
			if(whatsNewList == null)
			{
				whatsNewList = new List<ItemEntry>();
			}
		}
		else if(page == Page.All)
		{
			if(allButtonColor)
			{
				allButtonColor.SetColor(UIButtonColor.ColorType.Green);
			}
			// Sale entries come first, then new items, then Top10 entries that are not already
			// present. Top10 data is used only once it has loaded, and a non-empty sale list
			// switches the global sale flag on.
			whatsNewList = ClothingInfo.Instance.GetOnSaleItems();
			if(whatsNewList != null && whatsNewList.Count>0)
			{
				OfflinePricingManager.clothingSaleOn = true;
			}
			List<ItemEntry> newList =  ClothingInfo.Instance.GetWhatsNewList(PlayerStats.Instance.level);
			List<ItemEntry> topList = null;
			if(Top10Manager.Instance.IsDataLoaded){
				topList = Top10Manager.Instance.GetTop10List();
			}
			
			if(whatsNewList == null && newList == null && topList == null)
			{
				whatsNewList = new List<ItemEntry>();
			}
			else if(whatsNewList == null && newList == null && topList!=null)
			{
				whatsNewList = topList;
			}
			else if(whatsNewList == null && newList!=null && topList == null)
			{
				whatsNewList = newList;
			}
			else if(whatsNewList == null && newList != null && topList != null)
			{
				whatsNewList = newList;
				 MergeLists(whatsNewList,topList);
			}
			else if(whatsNewList != null && newList == null && topList!=null)
			{
				 MergeLists(whatsNewList,topList);
			}
			else if( whatsNewList != null && newList!=null && topList == null)
			{
				 MergeLists(whatsNewList,newList);
			}
			else if( whatsNewList != null && newList != null && topList != null)
			{
				 MergeLists(whatsNewList,newList);
				 MergeLists(whatsNewList,topList);
			}
			// Sort the list here
            	whatsNewList.Sort(new Comparison<ItemEntry>(CompareItemsByNewRibbon));
            
		}
		else
		{
			whatsNewList = new List<ItemEntry>();
		}
		
		if(page == Page.WhatsNew)
		{
			// Hair entries are collected first because removing from a list during foreach throws.
			List<ItemEntry> removeList = new List<ItemEntry>();
			foreach( ItemEntry itemEntry in whatsNewList)
			{
				if(itemEntry.item.group == Item.Group.Hair){
					removeList.Add(itemEntry);
				}
			}
			foreach( ItemEntry itemEntry in removeList)
			{
				whatsNewList.Remove(itemEntry);
			}
		}
		
		if(whatsNewList.Count == 0)
		{
			foreach(Item item in Database.Instance.items)
			{
				if(item.group == group || group == Item.Group.AllClothing)
				{
					// give the Clothing tab all clothing except for faces and haircuts
					if( group == Item.Group.AllClothing && (item.group == Item.Group.Hair || item.group == Item.Group.Face) )
						continue;
						
					bool unlocked = PlayerClothes.Instance.HasUnlocked(item.itemID);
					// A locked item is skipped when only unlocked items are wanted or when it is
					// hidden from the shop, except long and short hair once ShopTutorialComplete1
					// is reached. For example, locked short hair with onlyUnlocked set is still
					// kept after that stage.
					if( ((!unlocked && onlyUnlocked) || (!unlocked && !item.m_IsItemNeedShowInShop)) &&
						((item.slot != Limbs.Slot.LongHair && item.slot != Limbs.Slot.ShortHair) || PlayerStats.Instance.tutorialStage < PlayerStats.TutorialStage.ShopTutorialComplete1))
						continue;
					if(slot != Limbs.Slot._Unused0 && item.slot != slot)
						continue;
					// The Diamonds and Coins views show only locked items that have a non-zero
					// price in that currency.
					if(mPrice == UIItem.Price.Diamonds && (unlocked || item.diamonds == 0))
						continue;
					if(mPrice == UIItem.Price.Coins && (unlocked || item.cost == 0))
						continue;
					if( item.key.StartsWith("BF_"))
						continue; // don't show boyfriend clothes
					if(string.IsNullOrEmpty(item.textureName)) // Don't show items without textures
						continue;
					int sortValue = 0;
					if(page == Page.Clothes)
					{
						bool matchfound = false;
						if( mIncludeCasual && item.effectiveCasual > 0) matchfound = true;
						if( mIncludeNightlife && item.effectiveNightlife > 0) matchfound = true;
						if( mIncludeFormal && item.effectiveFormal > 0) matchfound = true;
						if( !matchfound) continue;
					}
					
					// Top10 and WhatsNew panel should not display any hair
					if( (page == Page.Top10 || page == Page.WhatsNew) && (item.slot == Limbs.Slot.LongHair || item.slot==Limbs.Slot.ShortHair))
					{
						continue;
					}
					// On the Clothes page with a criteria set, an item that scores 0 is dropped.
					// For example, under Casual an item with effectiveCasual 0 disappears.
					if(sortCriteria != SortCriteria.None && page == Page.Clothes)
					{
						switch(sortCriteria)
						{
						case SortCriteria.Casual:
							sortValue = item.effectiveCasual;
							break;
						case SortCriteria.Formal:
							sortValue = item.effectiveFormal;
							break;
						case SortCriteria.Nightlife:
							sortValue = item.effectiveNightlife;
							break;
						case SortCriteria.Coins:
							sortValue = item.cost;
							break;
						case SortCriteria.Diamonds:
							sortValue = item.diamonds;
							break;
						case SortCriteria.Either:
							sortValue = Mathf.Max(item.effectiveCasual, Mathf.Max(item.effectiveFormal, item.effectiveNightlife));
							break;
						}
						
						if(sortValue == 0)
							continue;
					}
					
					// During the fashion-week tutorial, the tutorial item gets the highest value
					// so that the descending sort puts it first.
					if( (TutorialManager.Instance != null) &&
						(TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.FashionWeekRunaway))
					{
						int tutItem = Profile.Instance.GetInt( "FashionWeekTutorialItem");
						if( tutItem != 0 && ( item.itemID == tutItem))
						{
							sortValue = 99999;
						}
					}
					
					ItemEntry itemEntry = new ItemEntry();
					itemEntry.item = item;
					itemEntry.sortValue = sortValue;
					whatsNewList.Add(itemEntry);
				}
			}
		}
		
		if(page == Page.Clothes)
		{
			if(sortOrder == SortOrder.Ascending)
				whatsNewList.Sort(new Comparison<ItemEntry>(SortAscending));
			else if(sortOrder == SortOrder.Descending)
				whatsNewList.Sort(new Comparison<ItemEntry>(SortDescending));
			// With two or fewer entries, the start x is moved to -116 once, with the original
			// backed up, and mustshowIcon forces those icons visible. Growing past two restores
			// the backup and clears the count.
			if (whatsNewList.Count <= 2)
			{
			    
			    if(changeCamInitial==false)
                {
                mCamInitialPositionBackUp = mCamInitialPosition;
                mCamInitialPosition = new UnityEngine.Vector3(-116, mCamInitialPosition.y, mCamInitialPosition.z);
                changeCamInitial = true;
                }
			mustshowIcon = whatsNewList.Count;
            }
			else if (changeCamInitial == true)//to maintain same position for increasing again
			{
			    changeCamInitial = false;
			    mustshowIcon = 0;
				mCamInitialPosition = mCamInitialPositionBackUp;
			}
		}
		
		// The selection is the first equipped item in list order. Only non-negative ids take part,
		// which excludes skin tones.
		CurrentSelection.itemID = -1;
		foreach(ItemEntry itemEntry in whatsNewList)
		{
			IconInfoContainer icon = AddIcon(root);
			if (icon.m_iconTransform != null)
			{
				CopyDrag(icon.m_iconTransform);
			}
			icon.m_itemID = itemEntry.item.itemID;

			
			Database database = Database.Instance;
			if(database)
			{
				Item dbItem = database.GetItem(icon.m_itemID);
				// If the database has no such item, m_price is not set here.
				if(dbItem!=null && dbItem.slot != Limbs.Slot.LongHair && dbItem.slot != Limbs.Slot.ShortHair)//Player should not get prices as Diamonds for Long/Short Hair after he has unlocked it.
				{
					icon.m_price = mPrice;
				}
				else if(dbItem != null){
					if(!PlayerClothes.Instance.HasUnlocked(dbItem.itemID)){
						icon.m_price = UIItem.Price.Diamonds;
					}
					else{icon.m_price = mPrice;
					}
				}
				
			}
			if(CurrentSelection.itemID == -1 && icon != null && PlayerClothes.Instance != null && icon.m_itemID >= 0 && PlayerClothes.Instance.clothing.IsEquipped(icon.m_itemID))
				CurrentSelection.itemID = icon.m_itemID;
			
			if (icon.m_iconTransform != null)
				icon.UpdateTransform();
		}
		
		OnDraggedHorizontal(this, 0);
		
		// Tells the no-item text which group is empty.
		if (mNoItemTxt != null)
		{
			if (whatsNewList.Count == 0)
			{	
				mNoItemTxt.showTxt = true;
				mNoItemTxt.categoryName = group.ToString();
			}else
				mNoItemTxt.showTxt = false;
		}
	}
	
	//create a new icon object and return information about it in an IconInfoContainer
	protected IconInfoContainer AddIcon(Transform root)
	{
		// A grid with more columns than rows fills each column top to bottom before moving right.
		// Otherwise it fills each row left to right. For example, with maxColumns 3 and maxRows 2,
		// the cells come in the order (0,0), (0,1), (1,0). Each cell sits at (cellSize.x*x,
		// -cellSize.y*y) and is named "x y".
		if(prefab == null) return null;

		// On a mismatch, the error is logged and the old m_root is kept, but the cell still uses
		// the root it was given as its parent.
		if(m_root != null && m_root != root)  // should always be attached to the same root
		{
			Debug.LogError("ERROR - Icons should be attached to the same root");
		}
		else
		{
			m_root = root;
		}
		
		// The cell only records its layout here. An object is attached once the cell becomes
		// visible.
		Transform icon = null; // should always be null so we force lazy instantiation - reduce slowdown at the start of scenes
		
		IconInfoContainer iconInfo = new IconInfoContainer();
		iconInfo.m_indexInList = m_iconInfoList.Count;
		m_iconInfoList.Add(iconInfo);
		iconInfo.m_owner = this;
		
		//go to next column or row if possible
		if(maxColumns > maxRows)
		{
			if(y + 1 > maxRows)
			{
				y = 0;
				x++;
			}
		}else{
			if(x + 1 > maxColumns)
			{
				x = 0;
				y++;
			}
		}
		
		iconInfo.m_parent = root;
		if (icon != null)
			icon.parent = root;//set parent immediately for the prefab icon
		
		iconInfo.m_localPosition = new Vector3(cellSize.x * x, - cellSize.y * y, 0);

		iconInfo.m_name = x + " " + y;
		iconInfo.m_iconTransform = icon;

		//go to next column or row if possible
		if(maxColumns > maxRows)
		{
			y++;
		}else{
			x++;
		}
		
		m_numberOfItems++;
		
		return iconInfo;
	}

	//Called when the DraggingController moves horizontally - go through each icon with its shadow and check if it is in view
	void OnDraggedHorizontal(object sender, float offset)
	{
		Vector3 cameraOffset = scrollViewCamera.transform.localPosition - mCamInitialPosition;
		float cameraWidth = scrollViewCamera.orthographicSize * 2 * scrollViewCamera.aspect;
		
		foreach (IconInfoContainer iconInfo in m_iconInfoList)
		{
			//check in horizontal plane only, vertical can be done later if needed
			bool iconShouldBeVisible = iconInfo.m_localPosition.x < cameraOffset.x + cameraWidth
					&& iconInfo.m_localPosition.x + cellSize.x > cameraOffset.x;
			
			// && binds tighter than ||, so the test reads (in view and not yet visible) or
			// mustshowIcon non-zero. A forced cell that is out of view gets its thumbnail marked
			// not visible.
			if (iconShouldBeVisible && !iconInfo.m_isVisible||	mustshowIcon!=0)
			{
				if(mustshowIcon>0)
					mustshowIcon--;
				iconInfo.m_isVisible = true;//should have set up the icon before this
				
				if (iconInfo.m_iconTransform == null)
				{
					iconInfo.m_iconTransform = GetFreeIconTransform();
					
					UIItem itemIcon = iconInfo.m_iconTransform.GetComponentInChildren<UIItem>();
					
					iconInfo.UpdateTransform();
					
					//item has become visible, should have setup the owner and item ID before this
					itemIcon.thumbnail.isVisible = iconShouldBeVisible;
					itemIcon.thumbnail.DoVisible();
				}else if (m_iconsWaitingForRender.Contains(iconInfo))
				{
					m_iconsWaitingForRender.Remove(iconInfo);
				}
				else
				{
					iconInfo.m_isVisible = false;
				}
			}else if(!iconShouldBeVisible && iconInfo.m_isVisible)
			{
				iconInfo.m_isVisible = false;
				//item has become invisible
				if (iconInfo.m_iconTransform == null)
				{
					continue;
				}	

				RegisterFreeIconTransform(iconInfo);				
			}
		}
	}

	/// <summary>
	/// Sets the statics for the chosen tab, and Update picks them up on its next change check. The
	/// Override tab and the fields that a case does not set keep their values. RemoveHUDMode makes
	/// Update apply the HUD mode again.
	/// </summary>
	public void LoadTab(UISlidingTab.Tab screen)
	{
		mStartingItems.Clear();
		mClothesBought.Clear();
		PlayerClothes.Instance.clothing.GetEquippedItems(mStartingItems);
		
		RemoveHUDMode();
		
		switch(screen)
		{
		case UISlidingTab.Tab.AvatarCustomization: //Plastic Surgery Shop
			UISlidingTab.activeTab = UISlidingTab.Tab.AvatarCustomization;
			page = Page.Skin;
			group = Item.Group.Face;
			price = UIItem.Price.None;
			sortCriteria = SortCriteria.Either;
			sortOrder = SortOrder.Descending;
			break;
		case UISlidingTab.Tab.FittingRoom:
			// During the fashion-week tutorial, the group of the saved tutorial item is used. A
			// saved id of 0 falls back to Dress, and a non-zero id not found in the database
			// leaves the group unchanged.
			if( (TutorialManager.Instance != null) &&
				(TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.FashionWeekRunaway))
			{
				int item = Profile.Instance.GetInt( "FashionWeekTutorialItem");
				foreach( Item i in Database.Instance.items)
				{
					if( i.itemID == item)
					{
						group = i.group;
						break; // this is so it shows the correct group after the fashion week clothing shop tutorial is complete
					}
				}
				if( item == 0)
					group = Item.Group.Dress; // Tutorial hasn't been completed yet, so let the player shop
			}
			else
				group = Item.Group.Dress;
			UISlidingTab.activeTab = UISlidingTab.Tab.FittingRoom;
			page = Page.Clothes;
			price = UIItem.Price.None;
			sortCriteria = SortCriteria.Either;
			sortOrder = SortOrder.Descending;
			includeCasual = true;
			includeFormal = true;
			includeNightlife = true;
			
			break;
		case UISlidingTab.Tab.PremiumStore: //Premium Clothing Shop
			UISlidingTab.activeTab = UISlidingTab.Tab.PremiumStore;
			page = Page.All;
			// The premium store opens on All, or on WhatsNew when the HUD button led here. That
			// flag is cleared after one use.
			if(PlayerStats.Instance.tutorialStage >= PlayerStats.TutorialStage.ShopTutorialComplete1)
				Profile.Instance.Set("ShopHasNewItems", false.ToString());
			
			if( cameFromHudButton)
			{
				cameFromHudButton = false;
				page = Page.WhatsNew;
			}
			
			group = Item.Group.Specials;
			price = UIItem.Price.Diamonds;
			sortCriteria = SortCriteria.Diamonds;
			sortOrder = SortOrder.Ascending;
			includeCasual = true;
			includeFormal = true;
			includeNightlife = true;
			UpdateBanner();
			break;
		case UISlidingTab.Tab.StoreOwner:
			UISlidingTab.activeTab = UISlidingTab.Tab.StoreOwner;
			page = Page.Clothes;
			price = UIItem.Price.Diamonds;
			includeCasual = true;
			includeFormal = true;
			includeNightlife = true;
			break;
		case UISlidingTab.Tab.Override:
			break;
		}
	}
	
	/// <summary>
	/// A one-shot handler that unsubscribes itself. It forces a rebuild only when pricing actually
	/// loaded.
	/// </summary>
	void OnOfflinePricingLoaded(object sender, bool wasLoaded)
	{
		OfflinePricingManager.Instance.PricingLoadedEvent -= OnOfflinePricingLoaded;
		
		if(wasLoaded)
		{
			mRefresh = true;
			UpdateBanner();
		}
	}
	
	/// <summary>
	/// The banner shows only in the premium store and only for a non-empty promo string.
	/// </summary>
	void UpdateBanner()
	{
        Debug.Log(UISlidingTab.activeTab);
		
		if(UISlidingTab.activeTab == UISlidingTab.Tab.PremiumStore)
		{
			if(txtStoreBanner)
			{
				// don't localise here, it's already localised
					txtStoreBanner.Text = currentPromoString;
			}
			if(storeBanner)
			{
				storeBanner.SetActiveRecursively( currentPromoString != string.Empty);
			}
		}else{
			if(storeBanner)
			{
				storeBanner.SetActiveRecursively(false);
			}
		}
	}
	
	/// <summary>
	/// Clearing mHudSet makes Update set the HUD mode again once the HUD is ready.
	/// </summary>
	void RemoveHUDMode()
	{
		HUDController hud = HUDController.Instance;
		if(hud) hud.RemoveMode(gameObject);
		
		mHudSet = false;
	}
		
	/// <summary>
	/// Purchases are not deduplicated. In the store-owner tab, the popup appears as soon as the
	/// bought count reaches uniqueStoreClothesItems, and again on each later purchase.
	/// </summary>
	public void AddBoughtItem(int id)
	{
		mClothesBought.Add(id);
		if( UISlidingTab.activeTab == UISlidingTab.Tab.StoreOwner)
		{
			storeClothesAlreadyBought.Add( id);
			if( storeClothesAlreadyBought.Count >= uniqueStoreClothesItems)
			{	
				Store.BoughtAllStoreItemsPopup(LoyaltyPrizeItemID, new Store.ClickOkayDelegate(LoyaltyPrizeItemID));
			}
		}
	}
	
	/// <summary>
	/// Returns the live list rather than a copy. The same holds for GetPlayerStartingClothes.
	/// </summary>
	public List<int> GetBoughtItems()
	{
		return mClothesBought;
	}
	
	public List<int> GetPlayerStartingClothes()
	{
		return mStartingItems;
	}

	#region StoreOwner

	/// <summary>
	/// Compares two ids by diamond price, with the same ribbon offset as SortAscending. Both ids
	/// are expected to exist in the database.
	/// </summary>
	public static int CompareItemsByCost(int x, int y)
	{
		Item xItem = Database.Instance.GetItem(x);
		Item yItem = Database.Instance.GetItem(y);
		DebugUtils.Assert(xItem != null, "No item in shop!: " + x);
		DebugUtils.Assert(yItem != null, "No item in shop!: " + y);
		
		int xItemShopValue = xItem.diamonds;
		int yItemShopValue = yItem.diamonds;

		if(xItem.m_IsEnableNewRibbon)
		{
			xItemShopValue -= k_SortValueForDateTimeItems;	
		}
		if(yItem.m_IsEnableNewRibbon)
		{
			yItemShopValue -= k_SortValueForDateTimeItems;	

		}
		
		return xItemShopValue.CompareTo( yItemShopValue);
	}
	
	public static int CompareItemsByNewRibbon(ItemEntry x, ItemEntry y)
	{
		// Compares y against x so that items with the ribbon (true) come before items without it.
		return y.item.m_IsEnableNewRibbon.CompareTo(x.item.m_IsEnableNewRibbon);
	}
	
	/// <summary>
	/// The active tab is always saved. Store data is saved only once Start ran in the store-owner
	/// tab, as ids with a trailing comma that Start's split accepts. It writes through
	/// Profile.Instance rather than the pro argument.
	/// </summary>
	void Save(Profile pro)
	{
		Profile.Instance.Set( "SlidingActiveTab", (int)UISlidingTab.activeTab); //pre-generated tabs
		
		if( mSaveStoreData)
		{
			string str = string.Empty;
			foreach(int storeClothing in storeClothes)
			{
				str += storeClothing.ToString() + ",";
			}
			Profile.Instance.Set( "StoreClothesCollection", str);
			
			str = string.Empty;
			foreach(int storeClothing in storeClothesAlreadyBought)
			{
				str += storeClothing.ToString() + ",";
			}
			Profile.Instance.Set( "StoreClothesAlreadyBought", str);

			Profile.Instance.Set( "UniqueStoreClothesItems", uniqueStoreClothesItems);
			Profile.Instance.Set( "StoreClothesCollectionName", StoreName);
			Profile.Instance.Set( "LoyaltyPrizeItemID", LoyaltyPrizeItemID);
			Profile.Instance.Set( "lastShopScene", lastShopScene);
			Profile.Instance.Set( "StoreOwnerStoreLocation", (int)storeLocation);
		}	
	}
	#endregion
}
