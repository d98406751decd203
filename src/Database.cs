using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The item database is an object that exists as a component of a prefab.
/// This object exists in every level and is persistent across all levels.
/// Item database instance is then used for anything look-up related.
/// 
/// 
/// Item database assets are created in the editor allowing to quickly and
/// easily create new game items. See Assets/Art/Wardrobe/Database for
/// all created asset databases.
/// </summary>
[AddComponentMenu("Scripts/Items/Database")]
public class Database : ClothingCollection
{
    /// <summary>
    /// Items whose style scores fall between 0.8x and 1.6x the requested score count as close
    /// matches; with casual 50 the preferred band is 50 to 80 and the safe band 40 to 50.
    /// </summary>
    private const float UPPER_PERCENT = 1.60f;
    private const float LOWER_PERCENT = 0.80f;

    /// <summary>
    /// Created on demand by Instance, so the first call from anywhere builds the database object if
    /// the scene has none.
    /// </summary>
    private static Database mInstance = null;
    private static List<string> m_additionalItemList = null;

    private static object lockerDatabace = new object();

    public static object GetLock()
    {
        return lockerDatabace;
    }

    /// <summary>
    /// Instance property of the item database class.
    /// </summary>
    public static Database Instance
    {
        get
        {
            if ( mInstance == null )
            {
                // The new object starts with an empty item list, so lookups return null until
                // items are added.
                GameObject go = new GameObject("_ItemDatabase");
                mInstance = go.AddComponent<Database>();
            }
            return mInstance;
        }
    }

    /// <summary>
    /// Frees the instance, must be called at the end of the session.
    /// </summary>
    public static void FreeInstance()
    {
        if ( mInstance != null )
        {
            // Destroy is deferred to the end of the frame, so the old object may still exist
            // briefly after the field is cleared.
            GameObject.Destroy(mInstance.gameObject);
            mInstance = null;
        }
    }

    /// <summary>
    /// Return an item with the specified item ID.
    /// </summary>
    /// <returns> An instance. </returns>
    /// <param name="id"> An identifier. </param>
    public Item GetItem( int itemID )
    {
        // Linear scan; the first item with a matching ID wins.
        foreach (Item item in items)
        {
            if (item.itemID == itemID)
                return item;
        }

        NativeUtils.NativeLog("Unable to find the specified item: " + itemID.ToString());

        return null;
    }

    /// <summary>
    /// Adds an item to the database.
    /// </summary>
    /// <param name="item"> The item to add. </param>
    public void AddItem( Item item )
    {
        // Scans from the end so that a later entry with the same ID is the one replaced.
        int i = items.Count;

        while ( i > 0 )
        {
            Item before = items[--i];

            // Adding the same instance twice is a no-op.
            if ( before == item ) return;

            if ( before.itemID == item.itemID )
            {
                // An item with an existing ID replaces the stored one in place, keeping IDs unique
                // in the list.
                items[i] = item;
                return;
            }
        }

        items.Add(item);
    }

    public Item GetRandomItem( Limbs.Slot slot, int casual, int formal, int night )
    {
        return GetRandomItem( slot, casual, formal, night, null );
    }

    public Item GetRandomItem( Limbs.Slot slot, int casual, int formal, int night, List<int> excludeItemsWithTheseIDs )
    {
        List<Item> preferredItems = new List<Item>();
        List<Item> safeItems = new List<Item>();
        List<Item> practicalItems = new List<Item>();
        List<Item> genericItems = new List<Item>();

        // Item 6003 is always left out of short dress picks; a list passed in by the caller gets
        // the ID appended to it.
        if (slot == Limbs.Slot.Dress_Short)
        {
            if (excludeItemsWithTheseIDs == null)
            {
                excludeItemsWithTheseIDs = new List<int>();
            }

            excludeItemsWithTheseIDs.Add(6003);
        }

        float prefCasualMax = casual * UPPER_PERCENT;
        float prefFormalMax = formal * UPPER_PERCENT;
        float prefNightMax = night * UPPER_PERCENT;

        float prefCasualMin = casual * LOWER_PERCENT;
        float prefFormalMin = formal * LOWER_PERCENT;
        float prefNightMin = night * LOWER_PERCENT;

        // Average of the three requested scores, for example (30 + 60 + 90) / 3 = 60, giving a
        // practical band of 48 to 96.
        float targetStyle = (casual + formal + night) / 3.0f;
        float practMax = targetStyle * UPPER_PERCENT;
        float practMin = targetStyle * LOWER_PERCENT;

        foreach (Item item in items)
        {
            // Celebrity items and items named with the "BF_" prefix never take part in random
            // picks.
            if (item.slot == slot && item.CelebrityItem == false && !item.name.StartsWith("BF_"))
            {
                if (excludeItemsWithTheseIDs == null || excludeItemsWithTheseIDs.Contains(item.itemID) == false)
                {
                    // preferred items:
                    if (item.effectiveCasual >= casual && (casual == 0 || item.effectiveCasual <= prefCasualMax) &&
                        item.effectiveFormal >= formal && (formal == 0 || item.effectiveFormal <= prefFormalMax) &&
                        item.effectiveNightlife >= night && (night == 0 || item.effectiveNightlife <= prefNightMax))
                    {
                        preferredItems.Add(item);
                    }
                    // safe items:
                    else if (item.effectiveCasual >= prefCasualMin && (casual == 0 || item.effectiveCasual <= casual) &&
                            item.effectiveFormal >= prefFormalMin && (formal == 0 || item.effectiveFormal <= formal) &&
                            item.effectiveNightlife >= prefNightMin && (night == 0 || item.effectiveNightlife <= night))
                    {
                        safeItems.Add(item);
                    }
                    else
                    {
                        float itemAverageStyle = (item.effectiveCasual + item.effectiveFormal + item.effectiveNightlife) / 3.0f;

                        if (itemAverageStyle >= practMin && itemAverageStyle <= practMax)
                        {
                            practicalItems.Add(item);
                        }
                        else
                        {
                            genericItems.Add(item);
                        }
                    }
                }
            }
        }

        // Tiers are tried in order: preferred, then safe, then practical, then generic; only the
        // first non-empty one is used.
        List<Item> itemTable = preferredItems.Count != 0 ? preferredItems : safeItems.Count != 0 ? safeItems : practicalItems.Count != 0 ? practicalItems : genericItems.Count != 0 ? genericItems : null;

        if (itemTable == null)
        {
            Debug.LogError("Unable to find any items for slot: " + slot.ToString());
            return null;
        }

        // Rounding makes the first and last entries half as likely as the others; with 3 items the
        // chances are 25%, 50% and 25%.
        int itemIndex = Mathf.RoundToInt(UnityEngine.Random.value * (itemTable.Count - 1));

        return itemTable[itemIndex];
    }
}
