/*
 * Shows either the locked or the unlocked door model for the Door on unlockedDoor. Update calls
 * RefreshLock once, on the first frame StoreIDs exists, and Door.UnlockStore calls it again after
 * a purchase. An event door is locked when the EventsManager location whose enum name equals its
 * shopName is not unlocked. Any other door is locked when the player's level is below the matching
 * store's unlockLevel and the store has not been bought.
 */
using UnityEngine;

public class DoorLock : MonoBehaviour
{
    public GameObject unlockedDoor;
    public GameObject lockedDoor;

    private bool mLocked = false;
    private bool mInitialized = false;

    void Update()
    {
        // Waits until StoreIDs exists, because the lock state depends on it. mInitialized stops
        // any later automatic refresh.
        if (!mInitialized && StoreIDs.Instance)
        {
            RefreshLock();
            mInitialized = true;
        }
    }

    public void RefreshLock()
    {
        // Reset on every call, so with no Door, no manager or no matching entry, the unlocked
        // model is shown.
        mLocked = false;
        string shopName = string.Empty;
        Door door = unlockedDoor.GetComponent<Door>();
        if (door)
        {
            shopName = door.shopName;

            if (door.isEvent)
            {
                EventsManager manager = EventsManager.Instance;
                if (manager)
                {
                    // Matches the door to an event location by comparing each enum value's name
                    // with shopName.
                    foreach (EventsManager.EventLocation eventLocation in System.Enum.GetValues(typeof(EventsManager.EventLocation)))
                    {
                        if (string.Equals(eventLocation.ToString(), shopName))
                        {
                            if (!manager.IsEventUnlocked(eventLocation))
                            {
                                mLocked = true;
                            }
                        }
                    }
                }
            }
            else
            {

                if (StoreIDs.Instance)
                {
                    foreach (StoreID storeId in StoreIDs.Instance.storeIDs)
                    {
                        if (!string.IsNullOrEmpty(shopName) && string.Equals(storeId.sceneName, shopName))
                        {
                            if (PlayerStats.Instance != null && PlayerStats.Instance.level < storeId.unlockLevel && storeId.unlocked == false)
                            {
                                mLocked = true;
                            }
                        }
                    }
                }
            }
        }

        if( mLocked )
        {
            lockedDoor.SetActiveRecursively( true );
            unlockedDoor.SetActiveRecursively( false );
        }
        else
        {
            lockedDoor.SetActiveRecursively(false);
            unlockedDoor.SetActiveRecursively(true);
        }
    }
}
