/*
 * Runs the in-store buy popup for clothing racks. Search records the rack and item and starts the
 * search bar, whose callback FinishSearching gives the search rewards and then calls LoadBuyMenu.
 * LoadBuyMenu fills in the price, rarity, sale and currency widgets, runs tutorial steps and
 * creates the rack's floating thumbnail; when asked, it also shows the menu and pans the camera.
 * BuyClothing spends the currency, unlocks the item, notifies quests and tracking, and then closes
 * the menu. mCurrentItem and mCurrentRack are shared by all of these and must be set through
 * Search or OpenBuyMenu first. The singleton and the thumbnail list are only created in the first
 * Update.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/UI/Store/Shop UI Controller")]
public class ShopGUIController : MonoBehaviour
{
	/// <summary>
	/// Root of the popup hierarchy. It is activated and deactivated as a whole, placed in GUI space
	/// by UpdatePopUpLocation, and clicks on it or its active children never close the menu.
	/// </summary>
	public GameObject shopMenuRoot;
	public SimpleSprite thumbnail;
	public SpriteText txtPrice;
	public SpriteText clothingName;
	public SpriteText txtRarity;
	public GameObject purchasedIcon;
	public UIItem clothingThumbnail;
	/// <summary>
	/// Reset to false on the first Update. When it is true, BuyClothing passes the bought item to
	/// the tutorial store controller.
	/// </summary>
	public bool isTutorial = false;
	public GameObject thumbnailPopUpPrefab;
	public UISprite coinIcon;
	public UISprite diamondIcon;
	public GameObject buyButton;
	public GameObject tryButton;
	public GameObject itemAlreadyBoughtText;
	public string buyMenuPopupSfxString;
	public string buyButtonSfxString;
	public UIPositionOffset pricePositionOffset;
	
	public SpriteText beforeCostText;
	public GameObject saleParent;
	public UISaleStamp saleStamp;
	public UISprite coinSaleIcon;
	public UISprite diamondSaleIcon;

	/// <summary>
	/// Assigned in the first Update rather than at load time, so Instance is null until this
	/// component has run one frame.
	/// </summary>
	private static ShopGUIController mInstance = null;
	public static ShopGUIController Instance {
		get { return mInstance; }
	}
	
	private Item mCurrentItem = null;
	private GameObject mTryOnPlayer = null;
	private GameObject mCurrentRack = null;
	/// <summary>
	/// True when the rack's item is not new. Search then force-finishes the search bar instead of
	/// letting it run.
	/// </summary>
	private bool mItemAlreadyFound = false;
	/// <summary>
	/// Keeps OnMouseClick from being subscribed more than once, since Update retries the
	/// subscription every frame until it succeeds.
	/// </summary>
	private bool mMouseEventManagerLinked = false;
	/// <summary>
	/// Set by Search and cleared only when Close passes its tutorial gate.
	/// </summary>
	public bool playerIsSearching = false;
	/// <summary>
	/// Set by Show. Every Close clears it, even when Close leaves the menu visible.
	/// </summary>
	private bool mActive = false;
	
	/// <summary>
	/// Set by TryClothing just before Close, so that during the Shopping tutorial stage Close still
	/// hides the menu.
	/// </summary>
	private bool goingToTryOn = false;
	
    public UISaleStamp m_NewRibbonStamp;
	/// <summary>
	/// Pairs a rack with its floating thumbnail instance. BuyClothing destroys an entry's popUp but
	/// leaves the entry in the list, so every lookup checks popUp for null as well as matching the
	/// rack.
	/// </summary>
	private class ThumbnailPopUp
	{
		public GameObject rack = null;
		public GameObject popUp = null;
	}
		
	/// <summary>
	/// Created in the first Update. Methods that walk this list need that frame to have run.
	/// </summary>
	private List<ThumbnailPopUp> rackThumbnails;
	
	public bool IsActive() { return mActive; }
	
	void Update()
	{
		// Close runs while mInstance is still null. Its first condition is then true, so the menu
		// is fully hidden whatever the tutorial stage, and PlayerStats is not read.
		if (mInstance == null)
		{
			isTutorial = false;
			rackThumbnails = new List<ThumbnailPopUp>();
			Close();
			mInstance = this;
		}
		
		// The mouse manager may not exist yet when this component starts, so the check repeats
		// each frame until the handler can be attached.
		if (!mMouseEventManagerLinked && MouseEventManager.Instance)
		{
			MouseEventManager.Instance.OnMouseClick += OnMouseClick;
			mMouseEventManagerLinked = true;
		}
	}
	
	void OnDestroy()
	{
		// Only clears the singleton if it still points at this object, so a newer instance is not
		// cleared by an older one being destroyed.
		if (mInstance == this) { mInstance = null; }

		if (MouseEventManager.Instance)
		{
			MouseEventManager.Instance.OnMouseClick -= OnMouseClick;
		}
	}

    void OnAboutToLoadLevel()
    {
        Close();
        DestroyThumbnails(); // Remove thumbnails; otherwise, we can see "floating boxes" in the next level.
    }
	
	/// <summary>
	/// Ignores clicks on the menu root or any active child. Any other click closes the menu, but
	/// only once the tutorial has reached the Shopping stage, so earlier stages keep it open.
	/// </summary>
	private void OnMouseClick(GameObject mouseTarget)
	{
		//early exit if the click hit the shop menu
		Transform[] transforms = shopMenuRoot.GetComponentsInChildren<Transform>();
		foreach (Transform t in transforms) {
			if (mouseTarget == t.gameObject) {
				return;
			}
		}
		
		PlayerStats stats = PlayerStats.Instance;
		if (stats.tutorialStage>= PlayerStats.TutorialStage.Shopping) {
			Close();
		}
	}

    /// <summary>
    /// Needs mCurrentItem and mCurrentRack set. With loadShopMenu false it fills the widgets and
    /// creates the thumbnail but does not show the menu, set the buttons or pan the camera.
    /// FinishSearching uses false when the store reports all racks closed; OpenBuyMenu always
    /// passes true.
    /// </summary>
    private void LoadBuyMenu(bool loadShopMenu)
    {
        // Positions the menu at the rack before anything is shown.
        UpdatePopUpLocation(mCurrentRack);

        // play intro sfx of the pop up
        PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Normal);

        //do the tutorial stuff first
        if (Player.Instance != null && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Shopping)
        {
            TutorialStoreController tutStore = TutorialStoreController.Instance;
            if (tutStore)
            {
                // In the Shopping tutorial stage, moves the arrow and message to the try and buy
                // step, then replaces the tutorial sparkles with a button sparkle on the try
                // button.
                tutStore.MoveArrow(new Vector3(115, 25, 0), TutorialStoreController.Instance.arrow2);
                tutStore.UpdateMsg(LocalizationText.GetText("TUTORIAL_TRYBUY_TEXT"));
                tutStore.MoveMsgBox(new Vector3(0, 0, 0) );
                tutStore.ShowTutorial(true);
                tutStore.ShowIcons(false);
                GameObject currentSparkles = tutStore.sparkles;
                if (currentSparkles != null)
                {
                    SparkleManager sparkleManager = SparkleManager.Instance;

                    if (sparkleManager && tryButton)
                    {
                        Transform currentTransform = transform;
                        BoxCollider[] cols = tryButton.GetComponentsInChildren<BoxCollider>(true);
                        if (cols != null && cols.Length > 0)
                        {
                            // The sparkle is parented to the first BoxCollider under the try
                            // button, including inactive ones. If none is found, it falls back to
                            // this component's transform.
                            currentTransform = cols[0].transform;
                        }

                        sparkleManager.RemoveSparkle(currentSparkles);
                        currentSparkles = sparkleManager.CreateSparkleFromScratch(tryButton, SparkleManager.SparklePrefab.Button, currentTransform, new Vector3(0, 0, -5), Quaternion.AngleAxis(180, Vector3.zero), new Vector3(1, 1, 1));
                        tutStore.currentSparkleParent = currentTransform.gameObject;
                    }
                }
            }
        }
        
        // The ribbon text is only set when the item enables it; otherwise the stamp keeps whatever
        // it showed before.
        if (m_NewRibbonStamp != null && mCurrentItem.m_IsEnableNewRibbon)
        {
            m_NewRibbonStamp.SetSaleRibbonText(LocalizationText.GetText("PREMIUMSTORE_TOPIC_NEW"));
        }
        
        // Check Whether this item is on sale or not
        bool bIsOnSale = mCurrentItem.IsOnSale();
        
        if (pricePositionOffset) {
            // Shifts the price layout according to whether the item is on sale.
            pricePositionOffset.Set(bIsOnSale);
        }
        
        // The before-sale cost is always written. It is only seen when saleParent is activated for
        // a sale.
        if (beforeCostText)
        {
            // Use GetBeforeCost to FORCE it to cost. We display before cost in here, so forcing it is ok.
            beforeCostText.Text = LocalizationText.GetFormattedNumber(
                mCurrentItem.GetBeforeCost());
        }
        
        if (txtRarity != null) {
            txtRarity.Text = mCurrentItem.GetRarityAsString();
        }
        
        if (clothingName != null) {
            clothingName.Text = mCurrentItem.name;
        }

        // Premium items are priced in diamonds and others in coins. Only the matching base icon is
        // shown, its sale icon only when on sale, and the sale stamp takes the rebate for that
        // currency.
        if (mCurrentItem.isPremium) {        
            DisplayIcon(diamondIcon, true);
            DisplayIcon(diamondSaleIcon, bIsOnSale);       
            DisplayIcon(coinIcon, false);
            DisplayIcon(coinSaleIcon, false);
                      
	        if ( saleStamp )
	            saleStamp.SetSalePercent( mCurrentItem.GetRebate(UIItem.Price.Diamonds) );
        } else {        
            DisplayIcon(diamondIcon, false);
            DisplayIcon(diamondSaleIcon, false);
            DisplayIcon(coinIcon, true);
            DisplayIcon(coinSaleIcon, bIsOnSale);
            
	        if ( saleStamp )
    		    saleStamp.SetSalePercent( mCurrentItem.GetRebate() );
        }

        //load thumbnails
        if (clothingThumbnail) {
            // The item ID must be assigned before UpdateThumbnail, which refreshes from it.
            clothingThumbnail.itemID = mCurrentItem.itemID;
            clothingThumbnail.UpdateThumbnail();
        }

        if (txtPrice) {
            txtPrice.Text = LocalizationText.GetFormattedNumber(mCurrentItem.GetAfterSaleCost());
        }

        //If we are shopping for the first time we need to update the bottom box which is different for free items
        if (TutorialManager.Instance != null && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.FashionWeek)
        {
            // During the FashionWeek tutorial, an item the player already has advances two stages
            // and is reported to quests as bought. Otherwise all currency icons are hidden, the
            // price reads as free and moves to x = 15.
            if (PlayerClothes.Instance.HasUnlocked(mCurrentItem.itemID))
            {
                TutorialManager.Instance.ExecuteNextTutorialStage(); //advance to Shop for an outfit step
                TutorialManager.Instance.ExecuteNextTutorialStage(); //advance to Klick on rack
                PlayerQuests pQuests = Player.Instance.GetComponent<PlayerQuests>();
                if(pQuests != null) {
                    pQuests.UpdateItemBought(mCurrentItem, Store.Instance.storeName);
                }
            }
            else //the item is not unlocked so we just display the default information
            {
                DisplayIcon(diamondIcon, false);
                DisplayIcon(diamondSaleIcon, false);
                DisplayIcon(coinIcon, false);
                DisplayIcon(coinSaleIcon, false);
                txtPrice.Text = LocalizationText.GetText("PREMIUMSTORE_GETFREE");
                txtPrice.transform.localPosition = new Vector3(15, txtPrice.transform.localPosition.y, txtPrice.transform.localPosition.z);

                // These stage checks run in sequence. If the tutorial is at "Klick on rack", it
                // advances first, and the following check can then see "Buy item" and show the
                // gift popup in the same call.
                if (string.Equals(TutorialManager.Instance.CurrentTutorialStage(), "Klick on rack"))
                {
                    //advance to Shop for an outfit step
                    TutorialManager.Instance.ExecuteNextTutorialStage();
                }

                if (string.Equals(TutorialManager.Instance.CurrentTutorialStage(), "Buy item"))
                {
                    TutorialManager.Instance.ShowMessagePopup(LocalizationText.GetText("FW_Quest_Gift"), new Vector3(0, -50, -1400), TutorialManager.MessagePopupType.OKButtonDisabled);
                }
            }
        }

        // Only creates a thumbnail if the current rack has no live one.
        LoadThumbnail();
        
        if (loadShopMenu) {
            // Show Shop Menu
            Show();
            
            
            if ( saleParent )
                saleParent.SetActiveRecursively( bIsOnSale );
            
            // Stays false when PlayerClothes or purchasedIcon is missing. In that case the buy and
            // try buttons are hidden and the already-bought text is shown.
            bool itemNotPurchased = false;
            PlayerClothes playerClothes = PlayerClothes.Instance;
            if (playerClothes != null && purchasedIcon != null) {
                purchasedIcon.active = playerClothes.HasUnlocked(mCurrentItem.itemID);
                if (!purchasedIcon.active) {
                    itemNotPurchased = true;
                }
            }
            
            if (buyButton) {
                //if player already has the item, disable the buy button
                buyButton.SetActiveRecursively(itemNotPurchased);
            }
            
            if (tryButton) {
                tryButton.SetActiveRecursively(itemNotPurchased);
            }
            
            if (itemAlreadyBoughtText) {
                itemAlreadyBoughtText.SetActiveRecursively(!itemNotPurchased);
            }
            
            // Make camera follow the shop menu
            PanCameraTowardsShopMenu();
        }
    }

	/// <summary>
	/// A null icon does nothing. Hiding sets the icon and every child sprite, including inactive
	/// ones, to transparent white, and disables the SpriteText renderers. The objects stay active,
	/// so the layout does not change.
	/// </summary>
	private void DisplayIcon(UIWidget icon, bool show)
	{
		Color c = new Color(1, 1, 1, 0);
        if (icon != null)
        {
            icon.color = show ? Color.white : c;

            UISprite[] sprites = icon.GetComponentsInChildren<UISprite>(true);
            if (sprites != null)
            {
                foreach (UISprite sprite in sprites)
                {
                    sprite.color = show ? Color.white : c;
                }
            }

            SpriteText[] texts = icon.GetComponentsInChildren<SpriteText>(true);
            if (texts != null)
            {
                foreach (SpriteText text in texts)
                {
                    Renderer renderer = text.gameObject.GetComponent<Renderer>();
                    if (renderer != null)
                    {
                        renderer.enabled = show;
                    }
                }
            }
        }
	}
	
	/// <summary>
	/// Returns early when the current rack already has a live popup, so repeated loads do not stack
	/// duplicates. A rack whose popup was destroyed gets a new one.
	/// </summary>
	private void LoadThumbnail()
	{
		foreach(ThumbnailPopUp popUp in rackThumbnails)
		{
			if (popUp.rack == mCurrentRack && popUp.popUp != null)
			{
				return;
			}
		}
		
		if (mCurrentItem != null)
		{
			if (mCurrentRack != null)
			{
				CreateRackThumbnail(mCurrentRack);
			}
		}
	}

    /// <summary>
    /// With no player, item or stats, nothing is bought but the menu still closes and the rack
    /// popup is destroyed. If the player cannot afford the item, it returns before anything else:
    /// the menu stays open and nothing is unlocked.
    /// </summary>
    public void BuyClothing()
    {
        if (Player.Instance != null && mCurrentItem != null)
        {
            PlayerStats stats = PlayerStats.Instance;
            if (stats != null)
            {
                int iSpendCoins = 0;
                int iSpendDiamonds = 0;
                if (mCurrentItem.isPremium)
                {
                    // Example: a diamond item whose after-sale cost is 120, with enough diamonds,
                    // spends 120 and reports iSpendDiamonds = 120 and iSpendCoins = 0 to the
                    // tracker.
                    int diamondCost = mCurrentItem.GetAfterSaleCost();
                    // Track $ spent. Do not track FashionWeek purchases.
                    iSpendDiamonds = diamondCost;
                    
                    // In the FashionWeek tutorial no currency is spent. The stage advances and the
                    // tracked amount is zeroed.
                    if (TutorialManager.Instance != null && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.FashionWeek)
                    {
                        TutorialManager.Instance.ExecuteNextTutorialStage();
                        iSpendDiamonds = 0;
                    }
                    else
                    {
                        if (stats.CanSpendDiamonds(diamondCost))
                        {
                            stats.SpendDiamonds(diamondCost);
                            PlaySound(buyButtonSfxString);
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                else
                {
                    int coinCost = mCurrentItem.GetAfterSaleCost();
                    // Track coins spent. Do not track FashionWeek purchases.
                    iSpendCoins = coinCost;
                    
                    if (TutorialManager.Instance != null && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.FashionWeek)
                    {
                        TutorialManager.Instance.ExecuteNextTutorialStage();
                        iSpendCoins = 0;
                    }
                    else
                    {
                        if (stats.CanSpendCoins(coinCost))
                        {
                            stats.SpendCoins(coinCost);
                            PlaySound(buyButtonSfxString);
                        }
                        else
                        {
                            return;
                        }
                    }
                }

                // Set on the first Update and otherwise only from outside; hides the tutorial and
                // gives it the bought item.
                if (isTutorial)
                {
                    TutorialStoreController tutStore = TutorialStoreController.Instance;
                    if (tutStore)
                    {
                        tutStore.ShowTutorial(false);
                        tutStore.SetTutorialClothingItem(mCurrentItem);
                    }
                }
                
                // Notify quests
                PlayerQuests pQuests = Player.Instance.GetComponent<PlayerQuests>();
                if(pQuests != null) {
                    pQuests.UpdateItemBought(mCurrentItem, Store.Instance.storeName);
                }

                // Unlocks after quests are notified, so quest handlers run before the item counts
                // as owned.
                PlayerClothes.Instance.Unlock(mCurrentItem.itemID);


                //set the items dynamic scale values for the player
                if(mCurrentItem.m_itemUseDynamicStats){
                    // Stores the player's level at purchase under a key built from the prefix and
                    // the item ID.
                    Profile.Instance.Set("ItemDynamicScaleLevel" + mCurrentItem.itemID, PlayerStats.Instance.level);
                }

                // Track the purchase of this item
                StoreID.StoreLocation location = StoreID.StoreLocation.QuartierLatin;
                if (StoreIDs.Instance)
                {
                    foreach (StoreID storeID in StoreIDs.Instance.storeIDs)
                    {
                        if (string.Equals(storeID.sceneName, LoadingScreen.currentLevel))
                        {
                            location = storeID.location;
                        }
                    }
                }
				
				//track how the item was purchased
				int purchaseMethod = 3;
				// The value is 3 by default and becomes 9 when Store.arrivedFromNotEnoughStyle is
				// set.
				if(Store.arrivedFromNotEnoughStyle) {purchaseMethod=9;}
				
				//track the purchase
                FashionistaEventTracker.Instance.RegisterEvent("Shopping",
                                                               mCurrentItem.GetAppropriatenessBITIndex(),
                                                               Limbs.GetSlotCategory(mCurrentItem.slot),
                                                               mCurrentItem.bi_tracking_ID,
                                                               (int)location,
                                                               LoadingScreen.storeNameBITID,
                                                               LoadingScreen.currentStoreTypeBITID,
                                                               purchaseMethod,
                                                               0,
                                                               1,
                                                               iSpendDiamonds,
                                                               iSpendCoins);
                Store.Instance.UpdatePreferredItemBought(mCurrentItem.itemID);
            }
        }

        // Closes first, then updates the rack and destroys its popup. The list entry is kept with
        // a destroyed popup, which LoadThumbnail treats as absent.
        Close();

        //destroy the popup of the rack
        if (mCurrentRack != null)
        {
            ClothingRackClick rackClick = mCurrentRack.GetComponent<ClothingRackClick>();
            if (rackClick)
            {
                rackClick.UpdateItemBought();
            }
            foreach (ThumbnailPopUp popUp in rackThumbnails)
            {
                if (popUp.rack == mCurrentRack && popUp.popUp != null)
                {
                    GameObject.DestroyImmediate(popUp.popUp);
                }
            }
        }
        
    }
    
    /// <summary>
    /// The flag must be set before Close so that Close's tutorial gate lets the menu hide during
    /// the Shopping stage.
    /// </summary>
    public void TryClothing()
    {
        if(TryOnPopUp.Instance) { TryOnPopUp.Instance.TryOn(mCurrentItem); }
        goingToTryOn = true;
        Close();
    }

	/// <summary>
	/// Fully hides the menu, frees the camera to follow the player again and shows the rack
	/// thumbnail again. This happens only before the singleton exists, after the Shopping tutorial
	/// stage, or during it with a try-on pending. Otherwise the menu stays up, but mActive is still
	/// cleared and the FashionWeek message popup is still hidden.
	/// </summary>
	public void Close()
	{
		PlayerStats stats = PlayerStats.Instance;
		if (mInstance == null ||
			(stats.tutorialStage == PlayerStats.TutorialStage.Shopping && goingToTryOn) || //it's the first item and the item is being tried on
			stats.tutorialStage > PlayerStats.TutorialStage.Shopping //buying
			)
		{	
			//if we are no longer searching we need to turn the camera back on for free play
			playerIsSearching = false;

            if (Camera.main)
            {
                PanCamera cam = Camera.main.GetComponent<PanCamera>();
                if (cam != null)
                {
                    cam.ToggleFollowPlayer(true);
                }
            }
		
			//show the camera thumbnail
			if (mCurrentRack) {
				// Restores the thumbnail that Show hid while the menu was open.
				ToggleRackThumbnail(mCurrentRack, true);
			}

            if (shopMenuRoot)
            {
                shopMenuRoot.SetActiveRecursively(false);
            }
		}

		mActive = false;
		
		// Close the Shop Menu closes the Tutorial Menu
		if (TutorialManager.Instance != null && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.FashionWeek)
		{
			TutorialManager.Instance.HideMessagePopup();
		}
    }

    /// <summary>
    /// Returns false for a null item, but by then the menu has been closed and mCurrentRack
    /// updated. With a valid item it starts the search bar with FinishSearching as its callback.
    /// Without a search bar, nothing here triggers FinishSearching.
    /// </summary>
    public bool Search(Item itemForSale, GameObject clothingRack, bool isNewItem)
    {
        Close();
		
        mCurrentRack = clothingRack;
        UpdatePopUpLocation(mCurrentRack);
		
		if (itemForSale != null) {
            mCurrentItem = itemForSale;
            mItemAlreadyFound = !isNewItem;

			Close();
			
            SearchBarUI searchBarUI = SearchBarUI.Instance;
			if (searchBarUI) {
				searchBarUI.Search(FinishSearching);
                if (mItemAlreadyFound)
                {
                    searchBarUI.ForceFinish();
                }
			}

			if (TutorialStoreController.Instance != null) {
				GameObject currentSparkles = TutorialStoreController.Instance.sparkles;
				// Moves any tutorial sparkles to a fixed position while the search runs.
				if (currentSparkles) { TutorialStoreController.Instance.MoveSparkles(new Vector3(1000, -1.7f, 46), currentSparkles); }
			}

			playerIsSearching = true;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Callback of the search bar, and needs mCurrentRack set. Rewards are only given for a rack
    /// not yet searched: 1 energy is spent, and 1 XP is passed through AddExperience, whose return
    /// value is what the XP indicator shows. The store's DequeueRack result then decides whether
    /// the menu is shown.
    /// </summary>
    public void FinishSearching()
    {
        Store store = Store.Instance;
        if (store)
        {
            ClothingRackClick clothingRackClick = mCurrentRack.GetComponent<ClothingRackClick>();
            if (clothingRackClick && !clothingRackClick.hasBeenSearched)
            {
                clothingRackClick.setTutorialRackChecked();

                int xp = 1;

                PlayerStats stats = PlayerStats.Instance;
                if (stats != null)
                {
                    // Check Tutorial Manager
                    if (TutorialManager.Instance != null && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.FashionWeek)
                    {
                        // reduce value if positive, never set < 0
                        if (stats.energy > 0)
                        {
                            stats.SpendEnergy(1);
                        }
                    }
                    else
                    {
                        stats.SpendEnergy(1);
                    }
                    xp = stats.AddExperience(xp);
                }

                if (PlayerStats.Instance)
                {
                    FashionistaEventTracker.Instance.RegisterEvent("Interactions ",
                                                                    0,
                                                                    3,
                                                                    0,
                                                                    1,
                                                                    1
                                                                    );
                }

                Achievement.Advance<ACSearchRacks>(1);

                Notifications notifications = Notifications.Instance;
                if (notifications)
                {
                    notifications.SpawnIndicator(-1, Indicator.Icon.Energy);
                    notifications.SpawnIndicator(xp, Indicator.Icon.XP);
                }

                if (PlayerQuests.Instance)
                {
                    PlayerQuests.Instance.UpdateItemFound(mCurrentItem);
                }
            }

            // When DequeueRack reports all racks closed, the widgets are still filled and the
            // thumbnail created, but the menu stays hidden.
            bool bAllClosed = store.DequeueRack();
            LoadBuyMenu(!bAllClosed);
        }
    }

    /// <summary>
    /// Opens the menu straight away without a search. It needs Player.Instance to exist, stops the
    /// player's movement and closes any open menu before loading the new item and rack.
    /// </summary>
    public void OpenBuyMenu(Item item, GameObject rack)
    {
        Movement movement = Player.Instance.GetComponent<Movement>();
        if (movement)
        {
            movement.StopMovement();
        }

        //close the current menu
        Close();
        
        mCurrentItem = item;
        mCurrentRack = rack;
        
        LoadBuyMenu(true);
    }

	/// <summary>
	/// Acts only on the first live entry for the rack. It shows or hides every
	/// RackThumbnailController under that popup, including inactive ones.
	/// </summary>
	void ToggleRackThumbnail(GameObject clothingRack, bool turnOn)
	{
		if (clothingRack != null)
		{
			foreach(ThumbnailPopUp popUp in rackThumbnails)
			{
				if (popUp.rack == clothingRack && popUp.popUp != null)
				{
					RackThumbnailController[] rtcArr = popUp.popUp.GetComponentsInChildren<RackThumbnailController>(true);
					foreach (RackThumbnailController rtc in rtcArr)
					{
                        if( rtc!= null )
                        {
                            if ( turnOn ) 
                                rtc.Show();
                            else
                                rtc.Hide();
                        }
					}
					break;
				}
			}
		}
	}

    /// <summary>
    /// The anchor is the rack's custom popup location if it has one, otherwise the rack's position.
    /// The menu only moves when this rack is the current one, and it sits higher above the anchor
    /// than the thumbnail (50 versus 21 GUI units).
    /// </summary>
    public void UpdatePopUpLocation(GameObject clothingRack)
    {
        ClothingRackClick clothingRackClick = clothingRack.GetComponent<ClothingRackClick>();
		if (clothingRackClick != null)
		{
			Transform customPopUpLocation = clothingRackClick.customPopUpLocation;
			Vector3 location = clothingRack.transform.position;
			
			//overwrite location if custom pop up location found
			if (customPopUpLocation != null)
			{
				location = customPopUpLocation.position;
			}

			if(mCurrentRack == clothingRack && shopMenuRoot != null)
			{
				Transform trans = shopMenuRoot.transform;
				trans.position = TranslateWorldToGUI(location, -700, 50);
			}

			if (thumbnailPopUpPrefab == null) { return ;}
			
			foreach(ThumbnailPopUp popUp in rackThumbnails)
			{
				if (popUp.rack == clothingRack && popUp.popUp != null)
				{
					popUp.popUp.transform.position = TranslateWorldToGUI(location, -50, 21);
					break;
				}
			}
		}
		
		//WE NEED TO DO THESE LOCATION CHANGES TO ACCOMODATE THE AWESOME FTUE
		//this is only needed if traveling and we are just going towards our first clothing item
		if (PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Shopping && mCurrentRack == clothingRack && shopMenuRoot != null)
		{
			Transform trans = shopMenuRoot.transform;
			trans.localPosition = new Vector3(69, 30, 50);
		}

        if (TutorialManager.Instance != null && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.FashionWeek
                && mCurrentRack == clothingRack && shopMenuRoot != null)
		{
			Transform trans = shopMenuRoot.transform;
			trans.localPosition = new Vector3(0, 40, 50);
		}
    }

	/// <summary>
	/// Instantiates the popup under the scene root and turns it to match the GUI camera. It fills
	/// the popup with a 128-pixel thumbnail of the rack's item, links the controller back to the
	/// rack, records the pair and then positions it. A rack without ClothingRackClick gets no popup
	/// but is still positioned.
	/// </summary>
	public void CreateRackThumbnail(GameObject clothingRack)
	{
		ClothingRackClick clothingRackClick = clothingRack.GetComponent<ClothingRackClick>();
		if (clothingRackClick != null)
		{
			ThumbnailPopUp t = new ThumbnailPopUp();
			t.rack = clothingRack;
			t.popUp = Instantiate(thumbnailPopUpPrefab) as GameObject;
			if (SceneRoot.instance)
			{
				t.popUp.transform.parent = SceneRoot.instance.gameObject.transform;
			}
            if (GUICamera.Instance)
            {
                t.popUp.transform.rotation = GUICamera.Instance.transform.rotation;
            }
			
			RackThumbnailController thumbnail = t.popUp.GetComponentInChildren<RackThumbnailController>();
            // Load Thumbnail
            if (clothingRackClick.mCurrentItem != null)
            {
                MeshRenderer meshRenderer = thumbnail.thumbnailMeshRenderer;
                if (meshRenderer)
                {
                    DynamicThumbnail.Replace(meshRenderer, clothingRackClick.mCurrentItem.itemID).size = 128;
                }
            }
            
			if (thumbnail != null)
			{
				thumbnail.clothingRack = clothingRack;
				thumbnail.popUp = t.popUp;
                thumbnail.Show();
			}
			
			rackThumbnails.Add(t);
		}
		
		if (clothingRack != null)
		{
			UpdatePopUpLocation(clothingRack);
		}
	}

    /// <summary>
    /// Hides the current rack's thumbnail while the menu covers it; Close shows it again.
    /// </summary>
    private void Show()
    {
        if (shopMenuRoot)
        {
            shopMenuRoot.SetActiveRecursively(true);
        }
		
		ToggleRackThumbnail(mCurrentRack, false);

        mActive = true;
    }

	/// <summary>
	/// Skipped during the Shopping tutorial stage, where the menu has a fixed position. Otherwise
	/// it stops the camera following the player; Close turns following back on.
	/// </summary>
	private void PanCameraTowardsShopMenu()
	{
		//pan camera towards the shop ui
        if (Camera.main != null && PlayerStats.Instance.tutorialStage != PlayerStats.TutorialStage.Shopping)
        {
            PanCamera cam = Camera.main.GetComponent<PanCamera>();
            if (cam != null)
            {
                cam.ToggleFollowPlayer(false);
                cam.ManualPan(CalculatePan());
            }
		}
	}
	
	/// <summary>
	/// Moves the camera only as far as needed to bring the menu anchor into a central rectangle; an
	/// anchor already inside leaves the camera where it is. Example: orthographic size 5 at
	/// 1600x900 (ratio 1.778) gives a 6.32 by 3 rectangle around a camera at (0,0). An anchor at
	/// (5,0) is raised by 2.5 to (5,2.5) and clamped to (3.16,1.5). The result is (1.84,1.0), and z
	/// is always 0.
	/// </summary>
	private Vector3 CalculatePan()
	{
		Vector3 destPos, finalPos = new Vector3();
		//destination
		ClothingRackClick clothingRackClick = mCurrentRack.GetComponent<ClothingRackClick>();
		if (clothingRackClick != null && clothingRackClick.customPopUpLocation != null)
		{
			destPos = clothingRackClick.customPopUpLocation.transform.position;
		}
        else
        {
		    destPos = mCurrentRack.transform.position;
        }
        Vector3 clampedDestPos = new Vector3();
		//source
        Vector3 sourcePos = Camera.main.transform.position;
		
		//calculate screen rect
		float screenRatio = Camera.main.orthographicSize;
		Vector2 screenSize = new Vector2();
		float ratio = (float)Screen.width / Screen.height;
		screenSize.x = screenRatio * ratio * 2;
		screenSize.y = screenRatio * 2;
        // Now we have Screen width and Screen height

        // Make the screen smaller in the code
        screenSize.x = screenSize.x * 0.2f * ratio;
        screenSize.y = screenSize.y * 0.3f;

        // We need to determine the Rectangle that the camera can freely see.
        Rect screenRect = new Rect(sourcePos.x - screenSize.x / 2, sourcePos.y - screenSize.y / 2, screenSize.x, screenSize.y);
        // We also need to know the dest pos
         destPos.y += ConvertGUItoWorldSize(50);

        // Rect stuff
        clampedDestPos.x = Mathf.Clamp( destPos.x, screenRect.xMin, screenRect.xMax );
        clampedDestPos.y = Mathf.Clamp( destPos.y, screenRect.yMin, screenRect.yMax ); 

        // Pan Camera opposite direction of clampedDestPos - destPos
        finalPos.x = sourcePos.x - (clampedDestPos.x - destPos.x);
        finalPos.y = sourcePos.y - (clampedDestPos.y - destPos.y);
        return finalPos;
	}
	
	/// <summary>
	/// Treats the GUI as 100 units tall against the camera's orthographic size. Example: size 5
	/// turns 50 GUI units into 2.5 world units. Without a main camera it logs a warning and returns
	/// 0.
	/// </summary>
	private float ConvertGUItoWorldSize(float x)
	{
        Camera camera = Camera.main;
		if (camera != null)
		{
			float worldSize = camera.orthographicSize;
			//assume gui size is 100
			float guiSize = 100;
			
			return x * (worldSize / guiSize);
		}
		Debug.LogWarning("Camera not found");
		return 0;
	}
	
	
	/// <summary>
	/// Scales the rack's offset from the world camera by the GUI-to-world orthographic ratio and
	/// flips x. popUpSize is converted to world units before scaling, so it ends up added unchanged
	/// in GUI units. Example: sizes 5 and 100 give a factor of 20, so an offset of (2,1) with size
	/// 50 maps to (-40,70,z). Without both cameras it returns the origin.
	/// </summary>
	private Vector3 TranslateWorldToGUI(Vector3 worldPos, float z, float popUpSize)
	{
        Camera worldCamera = Camera.main;
        GUICamera stupGUIcam = GUICamera.Instance;
        Camera guiCamera = null;
        if (stupGUIcam)
        {
            guiCamera = stupGUIcam.GetComponent<Camera>();
        }
		
		if (worldCamera != null && guiCamera != null)
		{
			Vector3 worldCameraPos = worldCamera.transform.position;
			float worldRatio = worldCamera.orthographicSize;
			float guiRatio = guiCamera.orthographicSize;
			
			float popupScreenSize = popUpSize * (worldRatio / guiRatio);
			
			Vector3 guiPos = new Vector3((float)(guiRatio / worldRatio) * -(worldPos.x - worldCameraPos.x),
				(float)(guiRatio / worldRatio) * (worldPos.y - worldCameraPos.y + popupScreenSize), z);
			return guiPos;
		}
		Debug.LogWarning("Camera not found");
		
		return new Vector3(0, 0, 0);
	}
	
	/// <summary>
	/// Destroys every live popup immediately and empties the list, including entries whose popups
	/// are already gone.
	/// </summary>
	public void DestroyThumbnails()
	{
		//destroy all of the popups
		foreach (ThumbnailPopUp popUp in rackThumbnails)
		{
			if (popUp.popUp != null) {
				GameObject.DestroyImmediate(popUp.popUp);
			}
		}
        rackThumbnails.Clear();
	}
	
	private void PlaySound(string sound)
	{
		// Does nothing when no global audio listener exists.
		if (GlobalAudioListener.instance != null)
		{
			GlobalAudioListener.instance.Play(sound);
		}
	}
}
