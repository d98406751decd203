/*
 * Drives one cell of a clothing store grid. It shows an item's thumbnail, coin or diamond price,
 * sale and NEW ribbons and style icons, and it turns clicks into equipping, unequipping, diamond
 * purchases or skin tone changes. Start, OnEnable and OnAboutToLoadLevel only raise mRefresh.
 * Update waits until loading and thumbnail rendering finish, then rebuilds the display through
 * UpdateThumbnail and RefreshThumbnail whenever itemID, price or that flag changes.
 * RefreshThumbnail caches mItem and mSalePrice, which OnClick later reads, so a click needs at
 * least one refresh first. During the AddBattleEvent tutorial stage, sparkles and an arrow mark
 * the tutorial item.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("UI/Item")]
[RequireComponent(typeof(UIWidget))]
public class UIItem : MonoBehaviour
{
    /// <summary>
    /// Currency the item is sold for. None means free or already paid, and OnClick sets the field
    /// to None after a diamond purchase.
    /// </summary>
    public enum Price
    {
        None, Coins, Diamonds
    }
	
    /// <summary>
    /// -1 marks an empty cell whose clicks are ignored. OnClick treats other negative values as
    /// skin tones, for example -12 selects skin tone 2. Non-negative values are database item ids.
    /// </summary>
    public int itemID = -1;
    public Price price;
    public ItemThumbnail thumbnail;
    public UIWidget background;

    public UIWidget casualIcon;
    public UIWidget formalIcon;
    public UIWidget nightlifeIcon;
    public UIWidget goldIcon;
    public UIWidget diamondIcon;
    public UIWidget boughtIcon;
    
    public UIWidget overlay;
    public SpriteText costText;

	/// <summary>
	/// When true, RefreshThumbnail shows boughtIcon for unlocked items. When false, boughtIcon is
	/// left untouched.
	/// </summary>
	public bool showBoughtStatus = false;

    /// <summary>
    /// Slots for the visible style icons, filled in order by RefreshThumbnail. Only their
    /// localPosition is read.
    /// </summary>
    public Transform positionTopRight;
    public Transform positionMiddleRight;
    public Transform positionBottomRight;
    public string purchaseSoundString;

    public GameObject saleUIParent;

    /// <summary>
    /// Set once the tutorial sparkles have been resized and relayered. It is cleared when the
    /// thumbnail goes out of view, so that step runs again.
    /// </summary>
    bool mSparklesResized = false;
    GameObject mTutorialSparkles = null;
    GameObject mTutorialArrow = null;
    /// <summary>
    /// Sparkle effect attached to the NEW ribbon. It is removed on each refresh and in OnDestroy.
    /// </summary>
    GameObject m_RibbonParticle = null;

	public UIPositionOffset diamondPositionOffset;

    public SpriteText beforeCostText;
    public UIWidget saleSlash;
    public UISaleStamp saleStamp;
    public UISaleStamp dateTimeFicheNewLongStamp;

	/// <summary>
	/// Snapshot of the values last used by RefreshThumbnail. Update compares itemID and price
	/// against mItemID and mPrice to detect changes. mItem stays null for negative ids.
	/// </summary>
	Item mItem = null;
	int mItemID = -1;
	Price mPrice = Price.None;
	SpriteText mOverlayText;
	/// <summary>
	/// Style icons visible after the last refresh, kept in casual, nightlife, formal order so they
	/// can be packed into the right-hand slots.
	/// </summary>
	List <UIWidget> mIcons = new List<UIWidget>();
	/// <summary>
	/// True while this item or skin tone is worn, and recomputed every Update. OnClick uses it to
	/// choose between taking the item off, buying it and trying it on.
	/// </summary>
	bool mIsSelected = false;
    /// <summary>
    /// Price after and before any sale, from the last refresh. mSalePrice is the amount a diamond
    /// purchase charges.
    /// </summary>
    int mSalePrice = 0;
    int mOriginalPrice = 0;
	/// <summary>
	/// Forces Update to rebuild the display on its next run, even when id and price are unchanged.
	/// </summary>
	bool mRefresh = false;

    private void Start()
    {
        if(overlay != null)
        {
            // Caches the overlay's label so Update can fade it together with the overlay.
            mOverlayText = overlay.GetComponentInChildren<SpriteText>();
        }
        mRefresh = true;
    }

	private void OnDestroy()
	{
        if (mTutorialSparkles != null)
        {
            // The sparkle is only removed while the tutorial is still at the AddBattleEvent stage.
            // The arrow is destroyed only when sparkles exist, since that check is nested inside.
            if (PlayerStats.Instance && 
                PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.AddBattleEvent &&
                SparkleManager.Instance)
            {
                SparkleManager.Instance.RemoveSparkle(mTutorialSparkles);
            }
            if(mTutorialArrow)
            {
                DestroyImmediate(mTutorialArrow);
            }
        }

       if (m_RibbonParticle != null && SparkleManager.Instance != null)
        {
            SparkleManager.Instance.RemoveSparkle(m_RibbonParticle);
        }
	}

    private void OnClick()
    {
        // During the AddBattleEvent tutorial stage, any click points the player at the Done
        // button. It attaches a sparkle sized to half the button collider's width and height,
        // placed 5 units lower in z.
        if (PlayerStats.Instance && 
            PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.AddBattleEvent)
        {
            GameObject button = GameObject.Find("Button - Done (Clothed)");
            if (button)
            {
                BoxCollider doneCollider = button.GetComponentInChildren<BoxCollider>();
                Vector3 size = new Vector3(1f, 1f, 1f);
                if (doneCollider)
                {
                    size = new Vector3(doneCollider.size.x * 0.5f, doneCollider.size.y * 0.5f, 1f);
                }

                SparkleManager.Instance.CreateSparkleFromScratch(doneCollider.gameObject, 
                                                                 SparkleManager.SparklePrefab.Button, 
                                                                 doneCollider.gameObject.transform,
                                                                 new Vector3(0f, 0f, -5f),
                                                                 Quaternion.AngleAxis(180f, Vector3.zero),
                                                                 size);
            }
        }

        // Empty cells still trigger the tutorial sparkle above, but nothing past this point.
        if (itemID == -1) return;
        // Only a diamond purchase fills priceDiamond. priceCoin stays 0, and both values go into
        // the analytics event.
        int priceCoin = 0;
        int priceDiamond = 0;

        Clothing clothing = Player.Instance.GetComponentInChildren<Clothing>();

        // Skin tone is a special case
        if (itemID < 0)
        {
            if (clothing != null)
            {
                // Skin tone ids are stored as -10 minus the tone index, so itemID -12 gives
                // skinToneID 2. Update reverses this mapping to mark the cell selected.
                clothing.skinToneID = -10 - itemID;
            }
            CurrentSelection.itemID = itemID;
            mIsSelected = false;
        }
        else if (mIsSelected)
        {
            // A worn item that is free or already unlocked is taken off on click. Face and hair
            // are the exception: a click cannot remove them.
            if (mPrice == Price.None || PlayerClothes.Instance.HasUnlocked(itemID))
            {
                if (mItem.group != Item.Group.Face && mItem.group != Item.Group.Hair)
                {
                    if (clothing != null)
                    {
                        clothing.Unequip(itemID);
                        // Taking off anything except an accessory marks the player as no longer
                        // dressed for the premium store exit.
                        if (mItem.group != Item.Group.Accessory) UIExitPremiumStore.dressed = false;
                    }
                    // If toggled off twice fast, the item won't get unselected unless we do this.
                    if (IsMainSelectedItem(itemID))
                    {
                        CurrentSelection.itemID = -1;
                    }
					mIsSelected = false;
                }
            }
            else if (price == Price.Coins)
            {
            }
            else if (price == Price.Diamonds)
            {
                // The branch is chosen by the public price field, but the amount charged is the
                // cached sale price. When SpendDiamonds returns false, the whole purchase block is
                // skipped.
                if(PlayerStats.Instance.SpendDiamonds(mSalePrice))
                {
                    if((bool)GridOfClothes.Instance)
                    {
                        GridOfClothes.Instance.AddBoughtItem(itemID);
                    }

					PlayerClothes.Instance.Unlock(itemID);
                    if (clothing != null) clothing.Equip(itemID);

                    // Clearing price makes Update see mPrice != price on the next frame and
                    // refresh the cell as bought.
                    price = Price.None;

                    Achievement.Advance<ACFinestOnly>(1);

                    Database db = Database.Instance;
                    if(db)
                    {
                        Item scriptItem = db.GetItem(itemID);

                        PlayerQuests questTracker = Player.Instance.GetComponent<PlayerQuests>();
                        if (questTracker != null)
                        {
                            questTracker.UpdateItemBought(scriptItem, GridOfClothes.StoreName);
                        }

                        // Items with dynamic stats remember the player level at purchase time,
                        // stored under a per-item profile key.
                        if (scriptItem.m_itemUseDynamicStats)
                        {
                            Profile.Instance.Set("ItemDynamicScaleLevel" + scriptItem.itemID, PlayerStats.Instance.level);
                        }
                    }

                    priceDiamond = mSalePrice;

                    // The rest of the block only gathers analytics values. A missing store
                    // location falls back to QuartierLatin.
                    int location = (int) GridOfClothes.storeLocation;
                    if (GridOfClothes.storeLocation == StoreID.StoreLocation.None)
                    {
                        location = (int) StoreID.StoreLocation.QuartierLatin;
                    }

                    int storeIDX = -1;
                    // An unknown store name falls back to index 16. That index becomes 17 below
                    // when the offline clothing sale is on.
                    storeIDX = ListManager.GetIndexByNameInList(FashionistaEventTracker.Instance.listManager.lists, "store_name", GridOfClothes.StoreName);
                    if (storeIDX == -1)
                    {
                        storeIDX = 16;
                    }

                    // browseType stays 1 except on the avatar customization tab. entryPoint stays
                    // -1 when no tab case matches.
                    int browseType = 1;
                    int entryPoint = -1;
                    switch(GridOfClothes.tabToLoad)
                    {
                        case UISlidingTab.Tab.AvatarCustomization:
                            browseType = 0;
                            // Entry point 1 when the previous store type equals this browse type
                            // (0), otherwise 2.
                            if(LoadingScreen.previousStoreTypeBITID == browseType)
                            {
                                entryPoint = 1;
                            }
                            else
                            {
                                entryPoint = 2;
                            }
                            break;
                        case UISlidingTab.Tab.PremiumStore:
                            if (GridOfClothes.page == GridOfClothes.Page.WhatsNew)
                            {
                                entryPoint = 5;
                            }
                            else if (GridOfClothes.page == GridOfClothes.Page.Top10)
                            {
                                entryPoint = 6;
                            }
                            else
                            {
                                entryPoint = 0;
                            }
                            break;
                        case UISlidingTab.Tab.StoreOwner:
                            entryPoint = 7;
                            break;
                    }

                    // Arrival flags override the tab-based entry point, and store info takes
                    // precedence over not-enough-style.
                    if(Store.arrivedFromStoreInfo)
                    {
                        entryPoint = 8;
                    }
                    else if(Store.arrivedFromNotEnoughStyle)
                    {
                        entryPoint = 9;
                    }

                    // The shopping event is only registered when some entry point was found. The
                    // purchase sound plays either way.
                    if(entryPoint != -1)
                    {
                        if(storeIDX == 16)
                        {
                            if(OfflinePricingManager.clothingSaleOn)
                            {
                                storeIDX = 17;
                            }
                        }

                        // Payload order: appropriateness, slot category, tracking id, location,
                        // store index, browse type, entry point, two zeros, then the diamond and
                        // coin prices.
                        FashionistaEventTracker.Instance.RegisterEvent("Shopping", 
                                                                       new object[] {mItem.GetAppropriatenessBITIndex(), 
                                                                                     Limbs.GetSlotCategory(mItem.slot), 
                                                                                     mItem.bi_tracking_ID, 
                                                                                     location,
                                                                                     storeIDX,
                                                                                     browseType,
                                                                                     entryPoint,
                                                                                     0,
                                                                                     0,
                                                                                     priceDiamond,
                                                                                     priceCoin});
                    }

                    this.PlaySound(purchaseSoundString);
                }
            }
        }
        else
        {
            // Trying on: a previewed current selection the player does not own is taken off before
            // this item is equipped, so the previous unbought preview is not left on.
            if (!PlayerClothes.Instance.HasUnlocked(CurrentSelection.itemID))
                if (clothing != null) clothing.Unequip(CurrentSelection.itemID);
            if (clothing != null)
            {
                clothing.Equip(itemID);
                UIExitPremiumStore.dressed = true;
            }
            // Recording the selection lets Update fade in the overlay when this is an unbought
            // paid item.
            CurrentSelection.itemID = itemID;
        }
    }
	
    /// <summary>
    /// Forces a full redraw on the next Update.
    /// </summary>
    void OnAboutToLoadLevel()
    {
        mRefresh = true;
    }
	
	void OnEnable()
	{
		mRefresh = true;
	}
	
    void Update ()
    {
        // Nothing is updated while resources load or dynamic thumbnails are still rendering,
        // including the tutorial markers.
        if (LoadingResourceTracker.isLoading) return;
        if (!DynamicThumbnail.finishedRendering) return;

        CreateTutorialItems();

		bool purchased = PlayerClothes.Instance.HasUnlocked(itemID);
		// 1 only when this is a paid, not yet bought item that is also the current selection,
		// which fades the overlay in. Otherwise it is 0 and the overlay fades out.
		float tutorialClothed = ((mPrice != Price.None) && IsMainSelectedItem(itemID) && !purchased) ? 1f : 0f;

        // Overlay with some fade in/out
        if (overlay != null)
        {
            // Starting from transparent when hidden makes each reappearance fade in. The lerp
            // factor deltaTime*10 closes about a sixth of the gap per frame at 60 fps. The widget
            // is disabled once alpha falls to 0.01 or below.
            if (!overlay.enabled) overlay.color.a = 0f;
            overlay.color.a = Mathf.Lerp(overlay.color.a, tutorialClothed, Time.deltaTime * 10f);
            overlay.enabled = (overlay.color.a > 0.01f);
        }
        if (mOverlayText != null)
        {
            if (!mOverlayText.renderer.enabled) mOverlayText.color.a = 0f;
            Color c = mOverlayText.color;
            c.a = Mathf.Lerp(c.a, tutorialClothed, Time.deltaTime * 10f);
            mOverlayText.SetColor(c);
            mOverlayText.renderer.enabled = (c.a > 0.01f);
        }

		// Reload the thumbnails if the price changed
		if (mItemID != itemID || mPrice != price || mRefresh)
		{
			// mRefresh is cleared only after the rebuild, so a pending request is not lost.
			UpdateThumbnail();
			mRefresh = false;
		}

        if (PlayerClothes.Instance != null)
        {
            // Skin tone cells (-10 and below) are selected when the worn tone matches. Ids from -9
            // to -1 leave mIsSelected unchanged.
            if (itemID <= -10)
            {
                 mIsSelected = (PlayerClothes.Instance.clothing.skinToneID == -10 - itemID);
            }
            else if(itemID >= 0)
            {
                mIsSelected = PlayerClothes.Instance.clothing.IsEquipped(itemID);
            }

            if (background != null)
            {
                // The factor is clamped so a long frame snaps straight to the target tint.
                // Selected cells turn blue, others white.
                float fd = Mathf.Clamp01(Time.deltaTime * 10f);
                background.color = Color.Lerp(background.color, mIsSelected ? new Color(0.35f, 0.65f, 1f) : Color.white, fd);
            }
        }
    }

    private void PlaySound(string sound)
    {
        if (GlobalAudioListener.instance != null)
        {
            GlobalAudioListener.instance.Play(sound, 1);
        }
    }

    /// <summary>
    /// Compares against the single shared current selection, not this cell's mIsSelected.
    /// </summary>
    private bool IsMainSelectedItem(int id)
    {
        return id == CurrentSelection.itemID;
    }

    private void CreateTutorialItems()
    {
        // Off-screen cells drop their tutorial arrow and sparkles and re-arm the resize step.
        if (!thumbnail.isVisible)
        {
            if (mTutorialArrow != null)
            {
                DestroyImmediate(mTutorialArrow);
            }

            if (mTutorialSparkles != null && SparkleManager.Instance != null)
            {
                SparkleManager.Instance.RemoveSparkle(mTutorialSparkles);
            }
            mSparklesResized = false;

            return;
        }

        // Sets the sparkle particle size to 50 and moves the sparkles onto this cell's layer,
        // once. The flag is set even outside the tutorial stage, so the step is not retried.
        if (mTutorialSparkles != null && !mSparklesResized && SparkleManager.Instance)
        {
            if (PlayerStats.Instance &&
                PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.AddBattleEvent)
            {
				ParticleEmitter sparklesEmitter = mTutorialSparkles.GetComponentInChildren<ParticleEmitter>();
				if (sparklesEmitter)
				{
					sparklesEmitter.minSize = 50;
					sparklesEmitter.maxSize = 50;
				}
		
				SparkleManager.Instance.SetLayerRecursively(mTutorialSparkles, true, LayerMask.LayerToName(this.gameObject.layer));
			}
			mSparklesResized = true;
        }

        // Runs every frame during the tutorial stage until sparkles exist. For cells other than
        // the tutorial item they never exist, so those cells keep having their collider and drag
        // disabled.
        if (mTutorialSparkles == null &&
            PlayerStats.Instance &&
            PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.AddBattleEvent)
        {
            bool showTutorial = TutorialController.Instance && itemID == TutorialController.Instance.tutorialClothingItemID;
            if (showTutorial)
            {
                if (SparkleManager.Instance)
                {
                    Debug.Log("Create sparkles");
                    mTutorialSparkles = SparkleManager.Instance.CreateSparkleFromScratch(this.gameObject, 
                                                                                         SparkleManager.SparklePrefab.Button, 
                                                                                         this.transform,
                                                                                         new Vector3(0.25f, -0.25f, -5f),
                                                                                         Quaternion.AngleAxis(180f, Vector3.zero),
                                                                                         new Vector3(0.5f, 0.5f, 1f));
                }

                if (TutorialController.Instance)
                {
                    Debug.Log("Create arrow");
                    mTutorialArrow = Instantiate(TutorialController.Instance.arrowPrefab) as GameObject;
                    if (mTutorialArrow)
                    {
                        mTutorialArrow.transform.parent = this.transform;

                         // Places the arrow right of and below the cell, offset by 250 and 75
                         // units times the cell's scale, and 10 units lower in z.
                         Vector3 arrowPos = new Vector3(this.transform.position.x + this.transform.localScale.x * 250f, 
                                                        this.transform.position.y - this.transform.localScale.y * 75f, 
                                                        this.transform.position.z - 10f);
                        Vector3 arrowScale = new Vector3(0.5f, 1f, 1f);

                        mTutorialArrow.transform.position = arrowPos;
                        mTutorialArrow.transform.localScale = arrowScale;
                        // The arrow is rotated 270 degrees about z and bobs 0.1 along x.
                        mTutorialArrow.transform.rotation = Quaternion.AngleAxis(270f, new Vector3(0f, 0f, 1f));
                        mTutorialArrow.layer = LayerMask.NameToLayer("GUI Scroll View");

                        SineMovement sineMovement = mTutorialArrow.GetComponent<SineMovement>();
                        if (sineMovement)
                        {
                            sineMovement.movement = new Vector3(0.1f, 0f, 0f);
                        }
                    }
                }
            }

            // Only the tutorial item stays clickable at this stage, and no cell can be dragged.
            BoxCollider boxCollider = GetComponent<BoxCollider>();
            if (boxCollider)
            {
                boxCollider.enabled = showTutorial;
            }

            UIDrag dragThumb = GetComponent<UIDrag>();
            if (dragThumb)
            {
                dragThumb.enabled = false;
            }
        }
    }
	
	/// <summary>
	/// Forces a redraw. It hides the current thumbnail, points it at the new id, rebuilds labels
	/// and icons, then asks the thumbnail to re-render. Without a thumbnail it does nothing, so
	/// mItem is never loaded.
	/// </summary>
	public void UpdateThumbnail ()
	{
		if (thumbnail != null)
		{
			DisableThumbnail();
			thumbnail.itemID = itemID;
			RefreshThumbnail();
			thumbnail.ManualRefresh();
		}
	}

	public void DisableThumbnail()
	{
		if(thumbnail != null)
		{
			thumbnail.DisableRenderer();
		}
	}
	
	void RefreshThumbnail()
	{
        bool purchased = PlayerClothes.Instance.HasUnlocked(itemID);
		// Recording mItemID and mPrice here is what stops Update from refreshing again on the next
		// frame.
		mItem = (itemID >= 0) ? Database.Instance.GetItem(itemID) : null;
		mItemID = itemID;
		mPrice = price;
        
        // Fully transparent white hides widgets while leaving them enabled.
        Color disabledColor = new Color(1f, 1f, 1f, 0f);
        
        bool showSale = false;
        bool showNew = false;

        // With no database item, every price widget keeps its previous state and neither sale nor
        // NEW is shown.
        if(mItem != null)
        {
            mSalePrice = mItem.GetAfterSaleCost(mPrice);
            mOriginalPrice = mItem.GetBeforeCost(mPrice);
            showNew = mItem.m_IsEnableNewRibbon;

            // Price display, first match wins: an unbought diamond item with a diamond price and
            // no complete promo; then a complete promo, even if bought; then an unbought coin item
            // with a positive cost. Anything else shows no price and hides both currency icons.
            if( (!purchased) && 
                mPrice == Price.Diamonds && 
                mItem.diamonds > 0 &&
                mItem.isCompletePromo == false)
            {
                showSale = mItem.IsOnSale(Price.Diamonds);

                if (beforeCostText != null)
                {
                    // beforeCostText carries the original price that saleSlash strikes through.
                    // costText shows the price actually charged.
                    beforeCostText.Text = mOriginalPrice.ToString();
                }
                if (costText != null)
                {
                    costText.Text = mSalePrice.ToString();
                }
                if (goldIcon != null)
                {
                    goldIcon.color = disabledColor;
                }
                if (diamondIcon != null)
                {
                    diamondIcon.color = Color.white;
                }
            }
            else if(mItem.isCompletePromo)
            {
                // A complete promo shows as a sale down to 0, and OnClick would then charge 0
                // diamonds.
                mSalePrice = 0;
                showSale = true;

                if (beforeCostText != null)
                {
                    beforeCostText.Text = mOriginalPrice.ToString();
                }
                if (costText != null)
                {
                    costText.Text = mSalePrice.ToString();
                }
                if (goldIcon != null)
                {
                    goldIcon.color = disabledColor;
                }
                if (diamondIcon != null)
                {
                    diamondIcon.color = Color.white;
                }
            }
            else if( (!purchased) &&
                     mPrice == Price.Coins &&
                     mItem.cost > 0)
            {
                if(costText != null)
                {
                    costText.Text = mItem.cost.ToString();
                }
                if (goldIcon != null)
                {
                    goldIcon.color = Color.white;
                }
                if(diamondIcon != null)
                {
                    diamondIcon.color = disabledColor;
                }
            }
            else
            {
                if (costText != null)
                {
                    costText.Text = string.Empty;
                }
                if(goldIcon != null)
                {
                    goldIcon.color = disabledColor;
                }
                if (diamondIcon != null)
                {
                    diamondIcon.color = disabledColor;
                }
            }
        }

        // The whole sale group is switched on or off as one.
        if (saleUIParent)
        {
            UITools.EnableRecursive(saleUIParent, showSale);
        }

        if( dateTimeFicheNewLongStamp)
        {
            // The long stamp's percent is cleared on every refresh. Only its NEW text is set
            // below.
            dateTimeFicheNewLongStamp.SetSalePercent(0);
        }

        // Any existing ribbon sparkle is removed before deciding whether a new one is needed.
        if (m_RibbonParticle != null && SparkleManager.Instance != null)
        {
            SparkleManager.Instance.RemoveSparkle(m_RibbonParticle);
        }

        // A NEW item that is not bought and not on sale reuses the sale stamp as a NEW ribbon. A
        // sale takes priority, and then the NEW text moves to the long stamp.
        if(showNew && 
           !purchased &&
           !showSale)
        {  
            if(saleStamp)
            {
                UITools.EnableRecursive(saleStamp.gameObject, true);
                saleStamp.SetSaleRibbonText(LocalizationText.GetText("PREMIUMSTORE_TOPIC_NEW"));

                if (m_RibbonParticle == null && SparkleManager.Instance != null)
                {
                    m_RibbonParticle = SparkleManager.Instance.CreateSparkleFromScratch(saleStamp.gameObject, 
                                                                 SparkleManager.SparklePrefab.RibbonFX, 
                                                                 saleStamp.transform,
                                                                 new Vector3(0f, 0f, -20f),
                                                                 Quaternion.AngleAxis(0f, Vector3.zero),
                                                                 new Vector3(0.4f, 0.4f, 1f));
                }
            }
        }
        else if(showSale)
        {
            if(saleStamp)
            {
                // mItem is non-null here, because showSale is only set inside the mItem block.
                saleStamp.SetSalePercent(mItem.GetRebate(mPrice));
            }

            if( (dateTimeFicheNewLongStamp != null) &&
                (showNew))
            {
                dateTimeFicheNewLongStamp.SetSaleRibbonText(LocalizationText.GetText("PREMIUMSTORE_TOPIC_NEW"));

                if (m_RibbonParticle == null && SparkleManager.Instance != null)
                {
                    m_RibbonParticle = SparkleManager.Instance.CreateSparkleFromScratch(dateTimeFicheNewLongStamp.gameObject, 
                                                                 SparkleManager.SparklePrefab.RibbonFX, 
                                                                 dateTimeFicheNewLongStamp.transform,
                                                                 new Vector3(0f, 0f, -20f),
                                                                 Quaternion.AngleAxis(0f, Vector3.zero),
                                                                 new Vector3(0.4f, 0.4f, 1f));
                }
            }
        }
        else if(saleStamp)
        {
            saleStamp.SetSalePercent(0);
        }
		
		// Shifts the diamond layout when a sale is shown. Without a sale, the original price is
		// hidden and the slash made transparent.
		if (diamondPositionOffset)
		{
			diamondPositionOffset.Set(showSale);
		}

        if( beforeCostText)
        {
            beforeCostText.Hide(!showSale);
        }
			
        if( saleSlash)
        {
            saleSlash.color.a = showSale ? 1 : 0;
        }

		// Rebuilt from scratch on each refresh, so slot assignment reflects only the currently
		// visible icons.
		mIcons.Clear();

        if (PlayerClothes.Instance != null)
        {
            if (casualIcon != null)
            {
				// Each style icon shows when the item's effective value is above 0. Its renderers,
				// including inactive ones, are toggled, and its labels get the value.
				bool visible = (mItem != null && mItem.effectiveCasual > 0);
                casualIcon.color = visible ? Color.white : disabledColor;
                Renderer[] renderers = casualIcon.gameObject.GetComponentsInChildren<Renderer>(true);
                if (renderers != null)
                {
                    foreach (Renderer rend in renderers) rend.enabled = visible;
                }
                SpriteText[] texts = casualIcon.GetComponentsInChildren<SpriteText>(true);
                foreach (SpriteText st in texts) st.Text = (mItem != null) ? mItem.effectiveCasual.ToString() : string.Empty;
                if (visible) mIcons.Add(casualIcon);
            }

            if (nightlifeIcon != null)
            {
				bool visible = (mItem != null && mItem.effectiveNightlife > 0);
                nightlifeIcon.color = visible ? Color.white : disabledColor;
                Renderer[] renderers = nightlifeIcon.gameObject.GetComponentsInChildren<Renderer>(true);
                if (renderers != null)
                {
                    foreach (Renderer rend in renderers) rend.enabled = visible;
                }
                SpriteText[] texts = nightlifeIcon.GetComponentsInChildren<SpriteText>(true);
                foreach (SpriteText st in texts) st.Text = (mItem != null) ? mItem.effectiveNightlife.ToString() : string.Empty;
                if (visible) mIcons.Add(nightlifeIcon);
            }
            
			if (formalIcon != null)
            {
				bool visible = (mItem != null && mItem.effectiveFormal > 0);
                formalIcon.color = visible ? Color.white : disabledColor;
                Renderer[] renderers = formalIcon.gameObject.GetComponentsInChildren<Renderer>(true);
                if (renderers != null)
                {
                    foreach (Renderer rend in renderers) rend.enabled = visible;
                }
                SpriteText[] texts = formalIcon.GetComponentsInChildren<SpriteText>(true);
                foreach (SpriteText st in texts) st.Text = (mItem != null) ? mItem.effectiveFormal.ToString() : string.Empty;
                if (visible) mIcons.Add(formalIcon);
            }

            // The bought icon toggles only renderers on active children and is never placed in a
            // slot.
            if (boughtIcon != null && showBoughtStatus)
			{
				bool visible = (mItem != null && PlayerClothes.Instance.HasUnlocked(mItem.itemID));
				boughtIcon.color = visible ? Color.white : disabledColor;
				
				Renderer[] renderers = boughtIcon.gameObject.GetComponentsInChildren<Renderer>();
				if(renderers != null)
				{
					foreach (Renderer rend in renderers)
					{
						rend.enabled = visible;
					}
				}

			}

            // Visible icons fill the slots from the top. If only casual and formal show, casual
            // goes top right and formal goes middle right.
            if (mIcons.Count >= 1 && positionTopRight != null)
            {
                mIcons[0].transform.localPosition = positionTopRight.localPosition;
            }

            if (mIcons.Count >= 2 && positionMiddleRight != null)
            {
                mIcons[1].transform.localPosition = positionMiddleRight.localPosition;
            }

            if (mIcons.Count >= 3 && positionBottomRight != null)
            {
                mIcons[2].transform.localPosition = positionBottomRight.localPosition;
            }
        }
	}
}
