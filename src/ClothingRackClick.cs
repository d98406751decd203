using System;
using System.Text;
using UnityEngine;

/// <summary>
/// This class is used to control a cloth rack in the level.
/// </summary>
[AddComponentMenu("Game/Searchable/Clothing Rack Click")]
public class ClothingRackClick : SearchableClick
{
    // The ID of the cloth rack
    public string rackID;
    // The collections types of clothing items that exist accross this rack
    public string[] collections;

    // Has this rack been searched
    public bool hasBeenSearched;        // set to be true of the rack has been searched and some form of item was found
    // Item is not longer available if someone buys it so change the state on this setting
    public bool itemWasBought;
    public Transform customPopUpLocation;
    public Transform sparkleLocation;
    // The item that the player bought
    [HideInInspector]
    public Item mCurrentItem;			// The item highlight on this rack

    // Tutorial support
    protected bool tutHasBeenSearched;

    /// <summary>
    /// Static, so it is shared by every rack.
    /// </summary>
    public static bool isSearching = false;

    public void setTutorialRackChecked()
    {
        tutHasBeenSearched = true;
    }

    public void Restock()
    {
        hasBeenSearched = false;
        itemWasBought = false;
        mCurrentItem = null;
        if (mHighlight)
        {
            mHighlight.reactive = true;
        }
    }

    public void UpdateItemBought()
    {
        itemWasBought = true;
        if (mHighlight)
        {
            mHighlight.reactive = false;
        }
    }

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// The first frame loads state from the profile rather than Start, so Store and Database
    /// singletons are expected to exist by then.
    /// </summary>
    private void Update()
    {
        if (!mStoreRegistered)
        {

            // Registered once per instance and removed in OnDestroy; without the removal a
            // destroyed rack would still be saved.
            Profile.onAboutToSave += Save;
            mStoreRegistered = true;
            // load from profile
            string info = Profile.Instance.GetString(rackID);
            if (string.IsNullOrEmpty(info))
            {
                // Ensure that it's resetted
                Restock();
            }
            else
            {
                // Saved format is "searched bought itemId|NA", written by Save.
                string[] split = info.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (split.Length > 1)
                {
                    hasBeenSearched = split[0] != "0";
                    itemWasBought = split[1] != "0";
                    if (hasBeenSearched)
                    {
                        // A searched rack with fewer than three fields throws here; a searched
                        // rack returns before the highlight and thumbnail steps this frame.
                        mCurrentItem = (split[2] != "NA") ? Database.Instance.GetItem(int.Parse(split[2])) : null;

						// A searched rack registers here and returns, so it is not registered
						// twice by the call below.
						Store.Instance.UpdateRackSearched(true);
                        // only update the count if the rack has not been bought
                        Store.Instance.RegisterRack(gameObject);
                        return;
                    }
                    else
                    {
                        if (mHighlight)
                        {
                            mHighlight.reactive = true;
                        }
                    }
                }
                else
                {
                    if (mHighlight)
                    {
                        mHighlight.reactive = true;
                    }
                }
            }

            Store.Instance.RegisterRack(gameObject);
        }

        // Runs once, after profile loading, so a bought rack cannot be highlighted again.
        if (!mHighlightSet)
        {
            if (itemWasBought && mHighlight)
            {
                mHighlight.reactive = false;
            }
            mHighlightSet = true;
        }

        ShopGUIController shopGUI = ShopGUIController.Instance;
        if (shopGUI != null)
        {
            shopGUI.UpdatePopUpLocation(gameObject);

            // The thumbnail is made once, and only when a found item is still unbought.
            if (!mCreatedThumbnailOnLoad)
            {
                if (hasBeenSearched && !itemWasBought)
                {
                    shopGUI.CreateRackThumbnail(gameObject);
                }
                mCreatedThumbnailOnLoad = true;
            }
        }
    }

    private void Save(Profile pro)
    {
        string info = (hasBeenSearched ? "1" : "0") + " " + (itemWasBought ? "1" : "0") + " " + ((mCurrentItem != null) ? mCurrentItem.itemID.ToString() : "NA");
        Profile.Instance.Set(rackID, info);
    }

    void OnDestroy()
    {
        Profile.onAboutToSave -= Save;
    }

    private bool mStoreRegistered;
    private bool mCreatedThumbnailOnLoad;
    private bool mHighlightSet;
    private bool mFakeClick;


    public void FakeClick()
    {
        mFakeClick = true;
        EmulatedOnMouseTap(new Vector2(0, 0));
    }

    protected override void EmulatedOnMouseTap(Vector2 screenPos)
    {
        if (itemWasBought)
        {
            return;
        }

        Store store = Store.Instance;
        // A real tap may be queued by the Store; FakeClick skips the queue so a dequeued rack is
        // actually processed.
        if (store && !mFakeClick && store.EnqueueRack(gameObject))
        {
            return;
        }

        // Reset before the base call so only the one emulated tap bypasses the queue.
        mFakeClick = false;

        ShopGUIController shopGUI = ShopGUIController.Instance;
        if(shopGUI)
        {
            shopGUI.Close();
        }

        base.EmulatedOnMouseTap(screenPos);
    }

    /// <summary>
    /// Fired when this object has finished moving.
    /// </summary>
    /// <param name='reachedDestination'>
    /// True if we arrived at our intended destination.
    /// </param>
    protected override void OnFinishedMoving(bool reachedDestination)
    {
        if (!reachedDestination) return;

        // The base handling runs only when the search succeeded, so a failed energy check leaves
        // the move unfinished.
        if (SearchRack())
        {
            base.OnFinishedMoving(reachedDestination);
        }
    }

    /// <summary>
    /// Searchs the rack and populates the item.
    /// </summary>
    private bool SearchRack()
    {
        // Is not actaully searched
        // Lets make sure we can find an item and the player has the energy to search
        if (Player.Instance != null)
        {
            if (Store.Instance == null || itemWasBought)
            {
                return false;
            }

            var searched = false;
            // Energy is checked only on the first search; reopening a searched rack shows the same
            // item for free.
            if (!hasBeenSearched)
            {
                PlayerStats stats = PlayerStats.Instance;
                if (stats != null)
                {
                    if(TutorialManager.Instance != null)
                    {
                        // Don't check for the tutorial
                        if(TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.FashionWeek)
                        {
                            if (!stats.CanSpendEnergy(1))
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        if (!stats.CanSpendEnergy(1))
                        {
                            return false;
                        }
                    }
                }

                // decrement the counter
                mCurrentItem = Store.Instance.GetRandomItem(gameObject);
                searched = true;
            }

            if (ShopGUIController.Instance)
            {
                ShopGUIController.Instance.Search(mCurrentItem, gameObject, searched);
            }
            return true;
        }
        else
        {
            Debug.Log("missing player instance");
            return false;
        }
    }


    /// <summary>
    /// The store counters change only on the first call; quests are notified on every call.
    /// </summary>
    public void RackSearched()
    {
        // only check for racks searched count if the rack has not yet been searched, which is handled during its Instance' restock
        if (!hasBeenSearched)
        {
            Store store = Store.Instance;
            if (store)
            {
                store.UpdateRackSearched(!hasBeenSearched);
                store.CheckAllRacksSearched();
            }

            hasBeenSearched = true;
        }

        // notify quests that this was searched earlier
        if (PlayerQuests.Instance)
        {
            PlayerQuests.Instance.UpdateMagazineRackSearched();
        }
    }
}
