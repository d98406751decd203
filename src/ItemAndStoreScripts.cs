/*
 * Runs a shop scene's clothing racks. A Store component registers its racks, queues rack clicks so
 * they are searched one after another, picks weighted random items for a rack from named item
 * collections, and restocks all racks once the restock period has passed. On the first Update it
 * reads back its restock time, all-racks-searched flag and rack count from the player profile, and
 * Save writes them as one space-separated string whenever the profile is about to save. Buying
 * every item in the store's collections unlocks a loyalty prize through a gift popup. StoreID
 * holds per-store settings and an unlocked flag saved under its key, StoreIDs loads the prefab
 * that holds every StoreID and maps scene names to tracking indexes, and StoreManager builds a
 * fixed list of store names and unlock levels per district.
 */
#region usings
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Globalization;
#endregion

#region Definitions

#region Store

/// <summary>
/// Documentation
///		Desc:       Store Controller for objects such as the clothing racks and other collecables 
/// </summary>
[AddComponentMenu("Game/Store")]
public class Store : MonoBehaviour
{
    public enum ShoppingLocation
    {
        ClosetGetDressed,   //Appears when searching racks in the main closet through the get dressed room
        AvatarSalon,        //Appears when interacting with the main mirror in the salon
        AvatarCloset,       //Appears when you open the remake/customization interface in the closet
        ShopRacks,          //Appears when you are in the shop interior and doing a rack search
        LifestyleShop,      //Appears when buying lifestyle 
        VIPWhatsNew,        //Appears when buying items from the vip shop
        VIPTop10,           //Appears when buying items from the vip shop
        StoreOwnerCheckTheShop, //Appears when you start purchasing items from the store owner avatar options menu
        StoreInfo,              //Appears after purchasing items in the store info popup window (Right hand side menu)
        NotEnoughStyle,  
    }

    /// <summary>
    /// A named group of item IDs. GetRandomItem matches these names against the collection names
    /// listed on a rack, and the IDs are looked up in Database.Instance.
    /// </summary>
    [Serializable]
    public class ItemCollection
    {
        public string name;
        public int[] items;
    }

    #region Inspector Variables

    /// <summary>
    /// Racks set in the inspector plus any added through RegisterRack. Click queuing, restocking,
    /// highlighting and sparkle cleanup all walk this list.
    /// </summary>
    public List<GameObject> clothingRacks = new List<GameObject>();
    public StoreID storeID;
    /// <summary>
    /// Every item ID across these collections counts toward uniqueItems, so buying all of them is
    /// what triggers the loyalty prize.
    /// </summary>
    public ItemCollection[] storeCollections;

    public bool isTutorial;

    public int restockPrice = 3;

    /// <summary>
    /// Start checks this ID with PlayerClothes.HasUnlocked, and BoughtAllStoreItemsPopup unlocks it
    /// and shows it in the gift popup.
    /// </summary>
    public int LoyaltyPrizeID; // The prize given to completeing a store
    #endregion

    public static bool arrivedFromStoreInfo = false;
    public static bool arrivedFromNotEnoughStyle = false;
    #region Singleton Data
    /// <summary>
    /// Set by the first Store to run Start. A later Store does not replace it, and OnDestroy clears
    /// it only when it still points at the destroyed store.
    /// </summary>
    private static Store mInstance = null;
    public static Store Instance
    {
        get
        {
            return mInstance;
        }
    }
    #endregion

    /// <summary>
    /// Time of the last restock. Update and RestockStore add restockPeriodInMinutes to it to get
    /// the next restock, and Save writes it to the profile.
    /// </summary>
    private DateTime lastRestock = new DateTime();
    /// <summary>
    /// Shows the countdown to the next restock. Its m_nextRestockTime and timerEnabled are set both
    /// on load and on each restock.
    /// </summary>
    RestockTimer restockTimer = new RestockTimer();

    public string storeName
    {
        get
        {
            return storeID != null ? storeID.localizedStoreName : string.Empty;
        }
    }
    public string storeKey
    {
        get
        {
            return storeID != null ? storeID.storeKey : string.Empty;
        }
    }
    /// <summary>
    /// Falls back to 60 minutes when no StoreID is assigned, matching StoreID's own default.
    /// </summary>
    public int restockPeriodInMinutes
    {
        get
        {
            return (storeID != null ? storeID.restockPeriodInMinutes : 60);
        }
    }
    
    /// <summary>
    /// Stays false until the first Update, which loads profile data once and subscribes Save to
    /// Profile.onAboutToSave. Every later frame takes the restock-check branch instead.
    /// </summary>
    bool storeDataLoaded;
    int numberOfRacks;
    int numberOfRacksSearched;
    /// <summary>
    /// Holds -1 until LoadStoreData finds a rack count after the '*' in the saved string.
    /// </summary>
    int lastSavedNumberOfRacks = -1;

    /// <summary>
    /// After all your racks on what you have searched, this is true, as it gives you the bonus for searching the racks
    /// </summary>
    public bool AllRacksSearched;

    /// <summary>
    /// Racks waiting to be searched, in click order. Index 0 is the rack being searched now, and
    /// DequeueRack removes it and starts the next one.
    /// </summary>
    public List<ClothingRackClick> rackQueue = new List<ClothingRackClick>();

    public int NumberOfRacks
    {
        get
        {
            return numberOfRacks;
        }
    }

    public int NumberOfRacksSearched
    {
        get
        {
            return numberOfRacksSearched;
        }
    }

    public int UniqueItems
    {
        get
        {
            return uniqueItems;
        }
    }

    /// <summary>
    /// IDs of this store's items the player owns. It is filled on load from PlayerClothes and grows
    /// through UpdatePreferredItemBought, with no duplicates.
    /// </summary>
    List<int> uniqueItemsBought = new List<int>();
    /// <summary>
    /// Counted in the first Update, once for each collection entry whose ID Database.GetItem
    /// resolves to an item.
    /// </summary>
    public int uniqueItems;



    #region MouseEventManager
    /// <summary>
    /// Lets Update subscribe OnMouseClick only once, retrying each frame until a MouseEventManager
    /// instance exists.
    /// </summary>
    private bool mMouseEventManagerLinked = false;
    #endregion

    /// <summary>
    /// Reset queuing when clicking elsewhere
    /// </summary>
    /// <param name="mouseTarget"></param>
    void OnMouseClick(GameObject mouseTarget)
    {
        // A click on any of this store's racks leaves the queue as it is, so racks can keep being
        // queued.
        foreach (GameObject rackObj in clothingRacks)
        {
            if (rackObj == mouseTarget)
            {
                return;
            }
        }

        // A click anywhere else empties the queue, stops the current search and removes the
        // darkened highlight from every rack.
        ResetClickQueue();

        foreach (GameObject rackObj in clothingRacks)
        {
            Highlight highlightScript = rackObj.GetComponent<Highlight>();
            if (highlightScript)
            {
                highlightScript.slightlyDarkened = false;
            }
        }
    }

    #region Public Methods
    public string GetRestockTimerText()
    {
        return restockTimer.Text;
    }

    public RestockTimer GetRestockTimer()
    {
        return restockTimer;
    }

    public int PreferredItemsBoughtCount()
    {
        return uniqueItemsBought.Count;
    }

    /// <summary>
    /// Queues the given item into the click queue, for the store owners to quickly search.
    /// </summary>
    /// <param name="rack"></param>
    public bool EnqueueRack(GameObject rack)
    {
        // True when the queue already held a rack before this call, so the given rack waits behind
        // another one. On an empty queue the caller gets false.
        bool isFront = false;
        if (rackQueue.Count > 0)
        {
            isFront = true;
        }

        foreach (GameObject rackObj in clothingRacks)
        {
            ClothingRackClick racks = rackObj.GetComponent<ClothingRackClick>();
            if (racks != null)
            {
                if (rackObj == rack)
                {
                    // A rack that is already queued is not added twice and keeps its place. The
                    // loop still stops at the matching rack either way.
                    if (!rackQueue.Contains(racks))
                    {
                        Highlight highlightScript = rackObj.GetComponent<Highlight>();
                        if (highlightScript)
                        {
                            highlightScript.slightlyDarkened = true;
                        }

                        rackQueue.Add(racks);
                    }
                    break;
                }
            }
        }
        return isFront;
    }

    /// <summary>
    /// Does the same as a click away from the racks: clears the queue, stops searching and
    /// undarkens every rack.
    /// </summary>
    public void UnselectRacks()
    {
        ResetClickQueue();

        foreach (GameObject rackObj in clothingRacks)
        {
            Highlight highlightScript = rackObj.GetComponent<Highlight>();
            if (highlightScript)
            {
                highlightScript.slightlyDarkened = false;
            }
        }
    }

    /// <summary>
    /// Finishes processing off the top of the rack queue, and triggers the next rack in the queue.
    /// </summary>
    /// <returns></returns>
    public bool DequeueRack()
    {
        // Remove first item from queue.
        if (rackQueue.Count > 0)
        {
            // The front rack is the one whose search has just finished. RackSearched reports it,
            // and its sparkle is hidden because it no longer holds fresh items.
            ClothingRackClick racks = rackQueue[0];
            if (racks)
            {
                racks.RackSearched();

                if(SparkleManager.Instance && racks.sparkleLocation)
                {
                    GameObject sparkle = SparkleManager.Instance.FindSparkleInObject(racks.sparkleLocation.gameObject);
                    if(sparkle)
                    {
                        SparkleManager.Instance.HideSparkle(sparkle);
                    }
                }
            }

            // Queue is cleared from RackSearched() sometimes, so we need this check.
            if (rackQueue.Count > 0)
            {
                // Unhighlight rack before removing it from the queue.
                Highlight highlightScript = racks.gameObject.GetComponent<Highlight>();
                if (highlightScript)
                {
                    highlightScript.slightlyDarkened = false;
                }
                rackQueue.Remove(racks);
            }
        }

        // Dequeue the front of the queue.
        if (rackQueue.Count > 0)
        {
            // When more racks are queued, the new front rack is clicked by code, so queued racks
            // are searched one after another. The return value tells the caller whether a search
            // continues.
            ClothingRackClick racks = rackQueue[0];

            if (racks)
            {
                racks.FakeClick();
            }
            return true;
        }
        else
        {
            // Queue is empty
            return false;
        }
    }

    /// <summary>
    /// Emptying the queue alone would leave a search running, so the active SearchableClick search
    /// is stopped as well.
    /// </summary>
    public void ResetClickQueue()
    {
        rackQueue.Clear();
        SearchableClick.StopSearching();
    }

    /// <summary>
    /// Used to track when stores need restocking.
    /// </summary>
    void Update()
    {
        #region MouseEventManager
        // Subscribes once, on the first frame an instance exists. OnDestroy removes the handler
        // again.
        if(!mMouseEventManagerLinked && MouseEventManager.Instance)
        {
            MouseEventManager.Instance.OnMouseClick += OnMouseClick;
            mMouseEventManagerLinked = true;
        }

        #endregion
        if (storeDataLoaded == false)
        {
            storeDataLoaded = true;
            // Subscribing here, inside the once-only branch, adds Save to the event exactly once
            // for this store. OnDestroy unsubscribes it.
            Profile.onAboutToSave += Save;

            // The profile key is the store key with a fixed suffix. A store with no saved data
            // starts its restock period now.
            string storeData = Profile.Instance.GetString(GetProfileKeyForStoreKey(storeKey));

            if (string.IsNullOrEmpty(storeData))
            {
                lastRestock = Tools.GetCurrentTime();
            }
            else
            {
                // lastRestock, AllRacksSearched and lastSavedNumberOfRacks are overwritten in
                // place by the parsed values. lastRestock falls back to now when parsing fails.
                LoadStoreData(storeData, ref lastRestock, ref AllRacksSearched, ref lastSavedNumberOfRacks);

                // If the saved flag is false and the current searched count equals the saved rack
                // count, the quest progress is updated and the flag is set, so this happens once
                // per loaded state.
                if ( AllRacksSearched==false && NumberOfRacksSearched == lastSavedNumberOfRacks )
                {                 
                    PlayerQuests.Instance.UpdateAllRacksSearched(Instance.storeName);
                    Instance.AllRacksSearched = true;
                }
            }

            // The countdown starts from the loaded or fresh restock time. For example, a restock
            // at 10:00 with a 60-minute period shows the next restock at 11:00.
            restockTimer.m_nextRestockTime = lastRestock.AddMinutes(restockPeriodInMinutes);
            restockTimer.timerEnabled = true;

            // calculate number of unique items in the store
            foreach (ItemCollection coll in storeCollections)
            {
                // go through all items in this collection
                foreach (int item in coll.items)
                {
                    // IDs that Database.GetItem cannot resolve are ignored, so they count neither
                    // toward uniqueItems nor toward the items already owned.
                    Item itemObject = Database.Instance.GetItem(item);
                    if (itemObject != null)
                    {
                        uniqueItems++;
                        if (PlayerClothes.Instance && PlayerClothes.Instance.HasUnlocked(item))
                        {
                            uniqueItemsBought.Add(item);
                        }
                    }
                }
            }
        }
        else
        {
            // Check if restock
            DateTime nextRestock = lastRestock.AddMinutes(restockPeriodInMinutes);
            // Restocks on the first frame after lastRestock plus the period. RestockStore moves
            // lastRestock to now, so this fires once per period and not every frame.
            if (Tools.GetCurrentTime() > nextRestock)
            {
                RestockStore(false,0);
            }

            //Fire the timer update
            restockTimer.Update();
        }
    }

    /// <summary>
    /// Called by Update when the period runs out (false, 0) and by other callers for a paid
    /// restock. The two arguments only go into the tracking event.
    /// </summary>
    public void RestockStore(bool userPurchasedRestock, int cashSpentToRestock)
    {
        // Clears any queued rack searches first, so no search runs on a rack while it is being
        // refilled.
        ResetClickQueue();
        lastRestock = Tools.GetCurrentTime();
        restockTimer.m_nextRestockTime = lastRestock.AddMinutes(restockPeriodInMinutes);
        restockTimer.timerEnabled = true;

        // Each rack is refilled and its sparkle is shown again. A rack with no existing sparkle
        // gets a new one from CreateSparkles.
        foreach (GameObject rack in clothingRacks)
        {
            if (rack != null)
            {
                ClothingRackClick rackClick = rack.GetComponent<ClothingRackClick>();
                if (rackClick)
                {
                    rackClick.Restock();
                }

                if(SparkleManager.Instance && rackClick && rackClick.sparkleLocation)
                {
                    GameObject sparkle = SparkleManager.Instance.FindSparkleInObject(rackClick.sparkleLocation.gameObject);
                    if(sparkle)
                    {
                        SparkleManager.Instance.ShowSparkle(sparkle);
                        // The integer Random.Range excludes its upper bound, so the initial timer
                        // is 1 to 4 and the rate is 24 to 31. Each rack gets its own values, so
                        // the sparkles do not pulse in step.
                        SparkleManager.Instance.SetInitialSparkleTimer(sparkle, UnityEngine.Random.Range(1, 5));
                        SparkleManager.Instance.SetSparkleRate(sparkle, UnityEngine.Random.Range(24, 32));
                    }
                    else
                    {
                        CreateSparkles(rack);
                    }
                }
            }
            else
            {
                // rack not active and assigned
                Debug.LogError("Missing a rack?");
            }
        }

        // Destroy thumbnails
        ShopGUIController shopGUI = ShopGUIController.Instance;
        if (shopGUI)
        {
            shopGUI.DestroyThumbnails();
        }

        // A restock starts the search count over, so CheckAllRacksSearched can award the all-racks
        // bonus again in the next period.
        numberOfRacksSearched = 0;
        AllRacksSearched = false;

        // The restock notice is shown only after the player has passed the closet tutorial stage.
        if (PlayerStats.Instance && PlayerStats.Instance.tutorialStage > PlayerStats.TutorialStage.Closet)
        {
            WarningPopUp.ShowOneButtonWithIcon(LocalizationText.GetText("EXTRA_TEXT_032"), LocalizationText.GetText("PN_STORE_GO"), LocalizationText.GetText("GLOBAL_OK"), this, null, false,
                MessageBox.IconType.Restock);
        }

        // Tracks the region index, store-name index, store type, whether the restock was bought (1
        // or 0) and the cash spent.
        FashionistaEventTracker.Instance.RegisterEvent("Restock Shop Racks", new object[] { storeID.GetRegionBITrackingID(),
            StoreIDs.GetBITrackingStoreNameIndex(storeID.sceneName), storeID.GetStoreTypeBITrackingID(), userPurchasedRestock ? 1 : 0, cashSpentToRestock });
    }

	/// <summary>
	/// For example, store key "X" gives the profile key "XreStockData". Update and Save both build
	/// the key through this method, so they read and write the same entry.
	/// </summary>
	public static string GetProfileKeyForStoreKey(string storeKey)
	{
		return storeKey + "reStockData";
	}

    /// <summary>
    /// Parses the string that Save writes, for example "05/03/2020 14:30:00 True*6 12 40": date,
    /// time, then the flag and the rack count joined by '*'. Any item IDs after these are not read
    /// here.
    /// </summary>
    public static void LoadStoreData(string storeData, ref DateTime lastRestock, ref bool allRacksSearched, ref int lastSavedNumberOfRacks)
    {
        // Empty entries are removed, so repeated spaces do not shift the positions of the parts.
        string[] split = storeData.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // With fewer than two parts there is no date and time to parse, so lastRestock becomes now
        // and the other ref values stay as they were passed in.
        if (split.Length > 1)
        {
            try 
            {

                  // The invariant culture and the fixed pattern match what Save writes, so the
                  // value reads back the same on any device locale.
                  lastRestock = DateTime.ParseExact(split[0] + " " + split[1], "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);

                string[] split2 = split[2].Split(new char[] { '*' }, StringSplitOptions.RemoveEmptyEntries);

                // bool.Parse accepts "True" and "False" in any letter case, which covers what
                // bool.ToString writes in Save.
                allRacksSearched = bool.Parse(split2[0]);

                if (split2.Length > 1)
                {
                    // Without a '*' part, lastSavedNumberOfRacks keeps the value the caller passed
                    // in.
                    lastSavedNumberOfRacks = Int32.Parse(split2[1]);
                }
          
            }
                catch
            {
                // Any exception, including a missing third part or an unreadable date, flag or
                // count, lands here. Only lastRestock is reset to now, and values already assigned
                // keep what they parsed.
                lastRestock = Tools.GetCurrentTime();
            }
        }
        else
        {
            lastRestock = Tools.GetCurrentTime();
        }
    }
    
    /// <summary>
    /// Adds the given rack to the list of racks connected to this store.
    /// </summary>
    /// <param name="rack"></param>
    public void RegisterRack(GameObject rack)
    {
        // numberOfRacks counts only racks added through this method, not racks set in the
        // inspector list. CheckAllRacksSearched compares the searched count against it.
        clothingRacks.Add(rack);
        numberOfRacks++;

        ClothingRackClick rackClick = rack.GetComponent<ClothingRackClick>();
        // Don't create sparkles if the rack has already been searched or they aren't unlocked yet.
        if(rackClick && !rackClick.hasBeenSearched && PlayerStats.Instance && PlayerStats.Instance.tutorialStage > PlayerStats.TutorialStage.Closet)
        {
            CreateSparkles(rack);
        }
    }

    #region Random Item Data (Cached)

    /// <summary>
    /// Gets a random item.
    /// </summary>
    /// <returns></returns>
    public Item GetRandomItem(GameObject rack)
    {
        Item item = null;

        List<int> items = new List<int>(); ;

        #region Get Random Shop Items
        // Tutorial stores read their collection names from a TutorialClothingRackClick on the
        // rack, and normal stores read them from a ClothingRackClick.
        if (isTutorial)
        {
            TutorialClothingRackClick rackClick = rack.GetComponent<TutorialClothingRackClick>();

            foreach (string coll in rackClick.collections)
            {
                foreach (Store.ItemCollection storeColl in storeCollections)
                {
                    if (storeColl.name == coll)
                    {
                        // collection found - add items from this collection
                        foreach (int i in storeColl.items)
                        {
                            items.Add(i);
                        }
                    }
                }
            }
        }
        else
        {
            ClothingRackClick rackClick = rack.GetComponent<ClothingRackClick>();
            if (rackClick == null)
            {
                Debug.LogError("Unable to find TutorialClothingRackClick script on " + rack.name);
                return null;
            }

            foreach (string coll in rackClick.collections)
            {
                foreach (Store.ItemCollection storeColl in storeCollections)
                {
                    if (storeColl.name == coll)
                    {
                        // collection found - add items from this collection
                        foreach (int i in storeColl.items)
                        {
                            items.Add(i);
                        }
                    }
                }
            }
        }
        #endregion

        #region Hide New items
        // filter items based on whether they are within our day range
        List<Item> chooseItems = new List<Item>();
        // loop through all items in data
        foreach (Item data in Database.Instance.items)
        {
            // look for item id in this type of store
            foreach (int i in items)
            {
                // Only items flagged to show in the shop are candidates. An ID listed in several
                // collections adds the item several times, which raises its weight.
                if (i == data.itemID && data.m_IsItemNeedShowInShop)
                {
                    chooseItems.Add(data);
                }
            }
        }

        // Rarity acts as a weight: the item is chosen with probability rarity divided by
        // totalRarity.
        int totalRarity = 0;
        foreach (Item checkItem in chooseItems)
        {
            totalRarity += checkItem.rarity;
        }

        // For example, rarities 2, 3 and 5 give a total of 10 and rand from 1 to 10. With rand = 4
        // the running sum passes 2 and then reaches 5, so the second item is chosen. With no
        // candidates the total is 0, Range(1, 1) returns 1, the loop never runs and null is
        // returned.
        int rand = UnityEngine.Random.Range(1, totalRarity + 1);
        int currentRarity = 0;
        foreach (Item checkItem in chooseItems)
        {
            currentRarity += checkItem.rarity;
            if (currentRarity >= rand)
            {
                item = checkItem;
                break;
            }
        }
        #endregion

        items = null;

        return item;
    }
    #endregion

    #region Fitting Room Data Handling
    
    /// <summary>
    /// Copies this store's data into GridOfClothes statics and then loads the Customization scene,
    /// which reads those values, so every assignment has to come before the Load call.
    /// </summary>
    public void LoadStoreCollection()
    {
        // pass this store's items to CharacterControl.storeClothes
        if (storeID != null)
        {
            GridOfClothes.storeLocation = storeID.location;
        }
        else
        {
            GridOfClothes.storeLocation = StoreID.StoreLocation.None;
        }

        GridOfClothes.StoreName = storeName;
        GridOfClothes.LoyaltyPrizeItemID = LoyaltyPrizeID;

        GridOfClothes.lastShopScene = LoadingScreen.currentLevel;

        GridOfClothes.storeClothes = new List<int>();
        GridOfClothes.price = UIItem.Price.Diamonds;

        foreach (ItemCollection coll in storeCollections)
        {
            foreach (int i in coll.items)
            {
                // Unlike uniqueItems, this list keeps an ID only once, even when it appears in
                // several collections.
                if (!GridOfClothes.storeClothes.Contains(i))
                {
                    GridOfClothes.storeClothes.Add(i);
                }
            }
        }

        // The clothes are ordered with GridOfClothes' cost comparison before the scene shows them.
        GridOfClothes.storeClothes.Sort(GridOfClothes.CompareItemsByCost);

        // A copy is handed over, so later changes to this store's list do not alter what the
        // customization screen was given.
        GridOfClothes.storeClothesAlreadyBought = new List<int>(uniqueItemsBought);
        GridOfClothes.uniqueStoreClothesItems = uniqueItems;

        GridOfClothes.tabToLoad = UISlidingTab.Tab.StoreOwner;

        LoadingScreen.Load("Customization");
    }

    #endregion

    /// <summary>
    /// The rack search count only grows when incrementSearch is true. CheckAllRacksSearched
    /// compares this count with numberOfRacks, and RestockStore sets it back to 0.
    /// </summary>
    public void UpdateRackSearched(bool incrementSearch)
    {
        // asumption that if a rack was searched, fresh items were displayed

        if (incrementSearch)
            numberOfRacksSearched++;
    }

    /// <summary>
    /// Adds an item to the bought set once and awards the loyalty prize when the set reaches
    /// uniqueItems.
    /// </summary>
    public void UpdatePreferredItemBought(int itemID)
    {
        // If not in top 10 tutorial, don't track stats on the number of items bought.
        if(PlayerStats.Instance && PlayerStats.Instance.tutorialStage < PlayerStats.TutorialStage.Top10Shop)
        {
            return;
        }

        // Buying the same item again does not count twice, so only new IDs can move the count
        // toward uniqueItems.
        if (!uniqueItemsBought.Contains(itemID))
        {
            uniqueItemsBought.Add(itemID);

            // The comparison uses >=, so the prize also fires when the count goes past
            // uniqueItems. Each new ID bought at or beyond that point shows the popup again.
            if (uniqueItemsBought.Count >= uniqueItems)
            {// all items have been bought

                BoughtAllStoreItemsPopup(LoyaltyPrizeID,new ClickOkayDelegate(LoyaltyPrizeID));
            }
        }
    }

    /// <summary>
    /// Callback for the gift popup. It holds the prize ID so that pressing OK can name the prize.
    /// </summary>
    public class ClickOkayDelegate : GiftPopUpUI.GiftPopUpCallbacksDelegate
    {
        int m_PrizeID = 0;
        public ClickOkayDelegate(int _PrizeID)
        {
            m_PrizeID = _PrizeID;
        }
        public override void OnClickOkay()
        {
            // Posts a reward entry with the prize's localized name, then removes itself from the
            // popup so the next gift does not reuse it.
            OpengraphManager.PostTimeline(OpengraphManager.Types.Reward, new string[] { LocalizationText.GetText(Database.Instance.GetItem(m_PrizeID).key, true) });
            GiftPopUpUI.Instance.CallbacksDelegate = null;
        }
    }

    /// <summary>
    /// Static, so callers outside a Store can also award a prize. The popup and its tracking event
    /// need both the database item and the popup instance.
    /// </summary>
    public static void BoughtAllStoreItemsPopup(int prizeID,GiftPopUpUI.GiftPopUpCallbacksDelegate _Delegate)
    {
        if (Database.Instance)
        {
            Item item = Database.Instance.GetItem(prizeID);

            if (item != null && GiftPopUpUI.Instance)
            {
                GiftPopUpUI.Instance.DisplayGift(LocalizationText.GetText("GIFT_TITLE"), LocalizationText.GetText("GIFT_FROMSTOREOWNER"), GiftPopUpUI.IconType.None, prizeID, item.name);
                GiftPopUpUI.Instance.CallbacksDelegate = _Delegate;

                FashionistaEventTracker.Instance.RegisterEvent("Rewards Earned", new object[] { (int)MultiPurposeCurrency.Type.Item, item.bi_tracking_ID, (int)MultiPurposeCurrency.SceneID.ShopInAnyStore, (int)BankingManager.MPCType.Item, 0, 0, 0});
            }
        }

        // The unlock does not depend on the popup: the prize is unlocked whenever PlayerClothes
        // exists, even if the item or popup is missing.
        if (PlayerClothes.Instance)
        {
            PlayerClothes.Instance.Unlock(prizeID);
        }
    }
    /// <summary>
    /// Checks if all racks have been searched.
    /// </summary>
    public void CheckAllRacksSearched()
    {
        // The bonus is paid only when the counts are exactly equal. For example, 6 registered
        // racks with 6 searched gives 6 × 2 = 12 experience.
        if (numberOfRacksSearched == numberOfRacks)
        {
            int experienceReward = numberOfRacks * 2;

            RacksSearchedPopUpUI rsUI = RacksSearchedPopUpUI.Instance;
            if (rsUI)
            {
                rsUI.DisplayAllRacksSearched(experienceReward,true);
                // The rewards event is tracked only when the popup instance exists, but the
                // experience below is added regardless.
                FashionistaEventTracker.Instance.RegisterEvent("Rewards Earned", new object[] { (int)MultiPurposeCurrency.Type.Experience, 0, (int)MultiPurposeCurrency.SceneID.ShopInAnyStore, (int)BankingManager.MPCType.Item, 0, 0, experienceReward});
            }

            if (PlayerStats.Instance)
            {
                PlayerStats.Instance.AddExperience(experienceReward);
            }
        }
    }

    void CreateSparkles(GameObject rack)
    {
        if(SparkleManager.Instance)
        {
            // The sparkle scale is 0.3 divided by the larger of the rack's x and y world scale,
            // but never below 0.3. For example, a scale of 2 gives 0.15, which is raised to 0.3,
            // while a scale of 0.5 gives 0.6.
            float scaler = 0f;

            float defaultSize = 0.3f;

            if(rack.transform.lossyScale.x > rack.transform.lossyScale.y)
            {
                scaler = defaultSize / rack.transform.lossyScale.x;
            }
            else
            {
                scaler = defaultSize / rack.transform.lossyScale.y;
            }

            if(scaler < defaultSize)
            {
                scaler = defaultSize;
            }

            // The sparkle is placed at the rack's own transform unless its ClothingRackClick names
            // a separate sparkle location.
            Transform sparkleLocationTransform = rack.transform;

            ClothingRackClick rackClick = rack.GetComponent<ClothingRackClick>();
            if(rackClick && rackClick.sparkleLocation)
            {
                sparkleLocationTransform = rackClick.sparkleLocation;  
            }

            // The sparkle is created under that location with no offset, turned 180° about the y
            // axis, and scaled only in x and y.
            GameObject sparkle = SparkleManager.Instance.CreateSparkleFromScratch(sparkleLocationTransform.gameObject,
                                                                                  SparkleManager.SparklePrefab.ClothingRack,
                                                                                  sparkleLocationTransform, Vector3.zero, Quaternion.AngleAxis(180, new Vector3(0,1,0)), new Vector3(scaler, scaler, 1f));
            SparkleManager.Instance.SetInitialSparkleTimer(sparkle, UnityEngine.Random.Range(1, 5));    
        }
    }

    #endregion


    #region Private Methods
    /// <summary>
    /// Takes the static instance if none is set, records the shopping start time and tracking
    /// event, and checks for the loyalty prize.
    /// </summary>
    private void Start()
    {
        if (mInstance == null)
        {
            mInstance = this;
        }

        // Track the store.
        if(storeID && PlayerStats.Instance)
        {
            FashionistaEventTracker.Instance.RegisterEvent("Shopping Started", new object[] { storeID.GetRegionBITrackingID(),
                 StoreIDs.GetBITrackingStoreNameIndex(storeID.sceneName), storeID.GetStoreTypeBITrackingID(), (int)BankingManager.MPCType.Style});
        }

        // Start timer
        startTime = Tools.GetCurrentTime();

        // Give loyalty item popup.
        if (PlayerClothes.Instance && PlayerClothes.Instance.HasUnlocked(LoyaltyPrizeID) == false)
        {
            // verify that the user has all items
            bool hasAll = true;
            // The break leaves only the inner loop, and the hasAll check then skips the remaining
            // items. With no collections or no items, hasAll stays true and the prize is given.
            foreach (ItemCollection xcoll in storeCollections)
            {
                foreach (int x in xcoll.items)
                {
                    if (hasAll && PlayerClothes.Instance.HasUnlocked(x) == false)
                    {
                        hasAll = false;
                        break;
                    }
                }
            }

            // This grants the prize on entry to players who already own every item but never
            // received it, for example because their items were unlocked elsewhere.
            if (hasAll)
            {
                BoughtAllStoreItemsPopup(LoyaltyPrizeID,new ClickOkayDelegate(LoyaltyPrizeID));
            }
        }
    }

    void OnAboutToLoadLevel()
    {
        FashionistaEventTracker.Instance.RegisterEvent("Game Interrupt", new object[] { 0, 0 });
    }
    
    void OnDestroy()
    {
        #region MouseEventManager
        if(MouseEventManager.Instance)
        {
            MouseEventManager.Instance.OnMouseClick -= OnMouseClick;
        }
        #endregion
        if (clothingRacks != null)
        {
            // Walks the first numberOfRacks entries and removes each rack's sparkle, so that no
            // sparkles are left on racks after the store is gone.
            for (int i = 0; i < numberOfRacks; i++)
            {
                if (clothingRacks[i] != null)
                {
                    ClothingRackClick rackClick = clothingRacks[i].GetComponent<ClothingRackClick>();
                    if(SparkleManager.Instance && rackClick && rackClick.sparkleLocation)
                    {
                        SparkleManager.Instance.RemoveSparkleFromObject(rackClick.sparkleLocation.gameObject);
                    }
                }
            }
        }

        // The static instance is cleared only when this object holds it, so destroying a second
        // store does not remove the active one.
        if (mInstance == this)
        {
            mInstance = null;
        }

        // Unsubscribes to match the subscription in the first Update, so the profile no longer
        // calls Save on a destroyed store.
        Profile.onAboutToSave -= Save;
    }

    /// <summary>
    /// Builds the string that LoadStoreData reads: the restock time in a fixed pattern, then the
    /// flag and rack count joined by '*', then the bought item IDs, each after a space.
    /// </summary>
    private void Save(Profile pro)
    {
        string dateTime = lastRestock.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);

        dateTime += " " + AllRacksSearched.ToString() + "*" + numberOfRacks.ToString();

        foreach (int i in uniqueItemsBought)
        {
            dateTime += " " + i.ToString();
        }

        // Writes through Profile.Instance and not the pro argument.
        Profile.Instance.Set(GetProfileKeyForStoreKey(storeKey), dateTime);
    }

    [HideInInspector]
    public DateTime startTime;
    /// <summary>
    /// Holds the accumulated seconds. Each read of the property below adds the whole seconds
    /// elapsed since startTime to this total and returns it, and the setter replaces the total.
    /// </summary>
    private int mSecondsPassedSinceStarted = 0;
    [HideInInspector]
    public int secondsPassedSinceStarted //The time spent in the shop updates when you open up the shopping pop up, retrieving it will work out all of the elapsed seconds since you began shopping.
    {
        get
        {
            TimeSpan elapsedSpan = Tools.GetCurrentTime().Subtract(startTime);
            mSecondsPassedSinceStarted += (int)elapsedSpan.TotalSeconds;
            return mSecondsPassedSinceStarted;
        }
        set
        {
            mSecondsPassedSinceStarted = value;
        }
    }
    #endregion

}

#endregion

#region StoreID

/// <summary>
/// Per-store settings placed in the scene. The serialized storeName is also the profile key under
/// which the unlocked flag is stored.
/// </summary>
[AddComponentMenu("Game/StoreID")]
public class StoreID : MonoBehaviour
{
    public enum StoreLocation
    {
        QuartierLatin,
        AvenueMontaigne,
        LeMarais,
        FaubourgSaintHonore,
        None,
    }
    public enum StoreServicesFlags { ClothingStore = 1 } // tracking id of a clothing store, as GetStoreTypeBITrackingID gives it (the salon is 0)

    /// <summary>
    /// The key used for the profile entries and for the localization lookup. It is exposed through
    /// storeKey and localizedStoreName.
    /// </summary>
    [SerializeField]
    private string storeName = string.Empty;
    public StoreLocation location;
    public int unlockLevel;				// level needed to unlock this store
    public int restockPeriodInMinutes = 60;
    public bool unlocked;					// whether or not store is unlocked
    public int price = 1;					// price of store (unlock it_
    public string sceneName = "Int_BEO";    // the name of the shop
    public Rect thumbnail;					// the texture coordinates on the sunburst texture sheet for the thumbnail
    public int rotation;					// the rotation of the store. Used for collision/fading of store owner
    
    /// <summary>
    /// Subscribes Save to profile saves and loads the unlocked flag. A stored 0 means locked and
    /// any other value means unlocked. With no profile, the inspector value stays.
    /// </summary>
    void Start()
    {
        Profile.onAboutToSave += Save;

        Profile profile = Profile.Instance;
        if (profile != null)
        {
            int sUnlocked = profile.GetInt(storeKey);
            if (sUnlocked == 0)
            {
                unlocked = false;
            }
            else
            {
                unlocked = true;
            }
        }
    }
    void Awake()
    {
    }

    /// <summary>
    /// Saves the unlocked flag as an int (1 or 0) under storeKey, the format that Start reads back.
    /// </summary>
    void Save(Profile pro)
    {
        int sUnlocked = 0;

        if (unlocked)
        {
            sUnlocked = 1;
        }

        pro.Set(storeKey, sUnlocked);
    }

    public string storeKey
    {
        get { return storeName; }
    }

    /// <summary>
    /// Passes the store key to LocalizationText.TryGetText, which is also what Store.storeName
    /// returns.
    /// </summary>
    public string localizedStoreName
    {
        get { return LocalizationText.TryGetText(storeName); }
    }

    /// <summary>
    /// Returns 0 if the store is in the salon.
    /// Returns 1 if the store is on a street.
    /// </summary>
    /// <returns></returns>
    public int GetStoreTypeBITrackingID()
    {
        // The comparison ignores case because of ToUpper: any scene named "salon" in any casing
        // gives 0, and all other scenes give 1.
        switch(sceneName.ToUpper())
        {
            case "SALON": 
                return 0; // Store in the salon
            default:
                return 1; // Store on a street
        }
    }

    /// <summary>
    /// Returns 0 if the store is in the Quartier Latin area.
    /// Returns 1 if the store is in the Avenue Montaigne area.
    /// Returns 2 if the store is in the Le Marais area.
    /// </summary>
    /// <returns></returns>
    public int GetRegionBITrackingID()
    {
        // FaubourgSaintHonore and None both fall to the default and give -1.
        switch(location)
        {
            case StoreLocation.QuartierLatin:
                return 0;
            case StoreLocation.AvenueMontaigne:
                return 1;
            case StoreLocation.LeMarais:
                return 2;
            default: 
                return -1;
        }
    }
}
#endregion

#region StoreKeys

/// <summary>
/// Holds every StoreID as a child of one prefab. Instance loads and instantiates that prefab on
/// first use.
/// </summary>
[AddComponentMenu("Game/StoreKeys")]
public class StoreIDs : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Replaced in Awake by all StoreID components under this object, including inactive ones.
    /// </summary>
    public StoreID[] storeIDs = new StoreID[0];

    private static StoreIDs sInstance = null;
    public static StoreIDs Instance
    {
        get
        {
            // Loads the prefab only while no instance is held. If loading fails or the component
            // is missing, null is returned and the next access tries again.
            if (sInstance == null)
            {
                GameObject obj = Instantiate(Resources.Load("GameData/StoreIDs")) as GameObject;

                if (obj != null)
                {
                    // The new object is parented under "_Persistent Objects", so it is kept with
                    // the other persistent objects.
                    obj.transform.parent = GameObject.Find("_Persistent Objects").transform;

                    sInstance = obj.GetComponent<StoreIDs>();

                    // A prefab without the component is destroyed straight away, so no stray copy
                    // is left in the scene.
                    if (!sInstance)
                    {
                        Debug.LogError("StoreIDs is missing StoreIDs component");
                        DestroyImmediate(obj);
                    }
                }
            }
            return sInstance;
        }
    }

    /// <summary>
    /// Maps a scene name to a store index for event tracking. During the shopping tutorial stage
    /// every store reports the tutorial store ID instead.
    /// </summary>
    public static int GetBITrackingStoreNameIndex(string storeName)
    {
        if (PlayerStats.Instance && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Shopping)
        {
            return (int)MultiPurposeCurrency.SceneID.TutorialStore;
        }

        // Matching ignores case because of ToUpper. "Customization" reports 17 while a clothing
        // sale is on and 16 otherwise.
        switch (storeName.ToUpper())
        {
            case "CUSTOMIZATION":
                if (OfflinePricingManager.clothingSaleOn) // clothing sale itemized
                {
                    return 17;
                }
                else // Entered into customization through a close up item (like the MakeupManager)
                {
                    return 16;
                }            
            case "INT_BI":              return 0;
            case "INT_COUTURE":         return 1;
            case "INT_ETOFFE":          return 2;
            case "INT_GLAM-MODE":       return 3;
            case "INT_L'EMOTION":       return 4;
            case "INT_LA-RENARDE":      return 5;
            case "INT_AMOUR":           return 6;
            case "INT_HE":              return 7;
            case "INT_BEF":             return 9;
            case "INT_L'ENFANT":        return 10;
            case "INT_BEO":             return 11;
            case "INT_PENSEE":          return 8;
            case "INT_GENIAL":          return 12;
            case "INT_SOYEUX":          return 13;
            case "INT_VIBRANTE":        return 15;
            case "INT_FASHION_WEEK":    return 18;
            // Names not listed share index 0 with INT_BI.
            default:                    return 0;
        }
    }
    #endregion

    void Awake()
    {
        // Fill the array of store IDs.
        storeIDs = GetComponentsInChildren<StoreID>(true);
    }
}
#endregion

#region StoreManager
/// <summary>
/// Plain record of a store's name, district, unlock level and unlocked state, filled by
/// StoreManager.
/// </summary>
public class StoreData : MonoBehaviour
{
    public string storeName;
    public StoreManager.StoreLocation location;

    public int unlockLevel;
    public bool unlocked;
}


/// <summary>
/// Keeps a fixed list of stores with their unlock levels per district and returns them by district
/// with the unlocked flag updated from the player's level.
/// </summary>
public class StoreManager : MonoBehaviour
{
    /// <summary>
    /// Separate from StoreID.StoreLocation and has no None value, so the two enums are not
    /// interchangeable.
    /// </summary>
    public enum StoreLocation
    {
        QuartierLatin,
        AvenueMontaigne,
        LeMarais,
        FaubourgSaintHonore
    }

    public List<StoreData> storeList;

    #region SingletonData
    private static StoreManager mInstance = null;
    public static StoreManager Instance
    {
        get
        {
            return mInstance;
        }
    }
    #endregion

    #region UnityFunctions
    /// <summary>
    /// The first StoreManager becomes the instance. Every StoreManager that runs Start adds the
    /// full list of stores to its own storeList.
    /// </summary>
    void Start()
    {
        if (mInstance == null)
        {
            mInstance = this;
        }
        //add list of stores
        AddStoreData("Premium Store", StoreLocation.QuartierLatin, 1);
        AddStoreData("Mon Trésor", StoreLocation.QuartierLatin, 1);
        AddStoreData("Vibrante", StoreLocation.QuartierLatin, 36);

        AddStoreData("Premium Store", StoreLocation.AvenueMontaigne, 5);
        AddStoreData("L'Enfant Terrible", StoreLocation.AvenueMontaigne, 5);
        AddStoreData("L'Amour Toujours", StoreLocation.AvenueMontaigne, 5);
        AddStoreData("Songe", StoreLocation.AvenueMontaigne, 7);
        AddStoreData("Les petites dames", StoreLocation.AvenueMontaigne, 9);
        AddStoreData("Aux Beaux Bijoux", StoreLocation.AvenueMontaigne, 11);
        AddStoreData("Mademoiselle", StoreLocation.AvenueMontaigne, 14);
        AddStoreData("Rendez-Vous", StoreLocation.AvenueMontaigne, 22);

        AddStoreData("Premium Store", StoreLocation.LeMarais, 17);
        AddStoreData("La Renarde", StoreLocation.LeMarais, 17);
        AddStoreData("Couture", StoreLocation.LeMarais, 19);
        AddStoreData("Glam Mode", StoreLocation.LeMarais, 24);
        AddStoreData("Majestique", StoreLocation.LeMarais, 27);
        AddStoreData("Pensée", StoreLocation.LeMarais, 30);
        AddStoreData("L’émotion", StoreLocation.LeMarais, 33);

        AddStoreData("Premium Store", StoreLocation.FaubourgSaintHonore, 40);
        AddStoreData("Le Baiser", StoreLocation.FaubourgSaintHonore, 40);
        AddStoreData("Folie", StoreLocation.FaubourgSaintHonore, 45);
        AddStoreData("Rébellion", StoreLocation.FaubourgSaintHonore, 50);
        AddStoreData("L’étoile", StoreLocation.FaubourgSaintHonore, 55);
        AddStoreData("Étoffe", StoreLocation.FaubourgSaintHonore, 60);
    }
    #endregion

    #region PUblic Functions
    /// <summary>
    /// Adds one entry to storeList. Each district's entries are added in order of unlock level.
    /// </summary>
    void AddStoreData(string sName, StoreLocation sLocation, int sLevel)
    {
        StoreData storeData = new StoreData();
        storeData.storeName = sName;
        storeData.location = sLocation;
        storeData.unlockLevel = sLevel;
        storeList.Add(storeData);
    }

    /// <summary>
    /// Returns every store in the district, locked or not. Entries are the shared StoreData
    /// objects, so setting unlocked here also changes storeList.
    /// </summary>
    public List<StoreData> LoadStoreListByLocation(StoreLocation sLocation)
    {
        List<StoreData> temp = new List<StoreData>();

        foreach (StoreData storeData in storeList)
        {
            if (storeData.location == sLocation)
            {
                // Without a PlayerStats instance nothing is added, so the result is empty.
                if (PlayerStats.Instance)
                {
                    // Only ever sets unlocked to true. For example, a level-17 player unlocks Le
                    // Marais stores at levels up to 17, while Couture at 19 keeps whatever
                    // unlocked value it already had.
                    if (PlayerStats.Instance.level >= storeData.unlockLevel)
                        storeData.unlocked = true;

                    temp.Add(storeData);
                }
            }
        }
        return temp;
    }
    #endregion
}
#endregion

#endregion
