/*
 * Tracks owned consumables and converts owned amounts to and from a profile string of
 * space-separated id/amount pairs. The first component to run Start becomes the shared Instance.
 * GetAmount reads the in-memory list, while Save reads amounts from ConsumableDatabase.fullList
 * and GetProfileList parses a stored string back into id/amount records.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Consumable/Player")]
public class PlayerConsumable : MonoBehaviour
{
    private List<Consumable> mConsumable = new List<Consumable>();

    public class OwnedConsumableItem
    {
        public int itemID
        {
            get;
            set;
        }

        public int itemAmount
        {
            get;
            set;
        }
    }

    private static PlayerConsumable mInstance = null;
    public static PlayerConsumable Instance
    {
        get 
        {
            return mInstance;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Later instances leave the existing Instance unchanged, and Instance stays null until
        // some instance has run Start.
        if (mInstance == null) mInstance = this;
    }

    public List<Consumable> ownedConsumable
    {
        get
        {
            return mConsumable;
        }
    }

    public int GetAmount(int itemID)
    {
        foreach (var item in this.mConsumable)
        {
            if (item.itemID == itemID)
            {
                // A matching entry with zero or negative amount is skipped and the search goes on,
                // so an id with no positive entry yields 0.
                if (item.ownedAmount > 0)
                {
                    return item.ownedAmount;
                }
            }
        }
        return 0;
    }

    private List<OwnedConsumableItem> GetProfileList(string name)
    {
        var value = Profile.Instance.GetString(name);
        var ownedItems = new List<OwnedConsumableItem>();
        if (!string.IsNullOrEmpty(value))
        {
            // Tokens pair up in order, so "3 5 7 2" gives (3,5) and (7,2); an odd last token is
            // dropped, a single token gives an empty list, and a non-numeric token makes int.Parse
            // throw.
            var sub = value.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (sub.Length > 1)
            {
                for (var i = 0; i < sub.Length / 2; i++)
                {
                    var owned = new OwnedConsumableItem();
                    owned.itemID = int.Parse(sub[i * 2]);
                    owned.itemAmount = int.Parse(sub[i * 2 + 1]);
                    ownedItems.Add(owned);
                }
            }
        }
        Debug.Log("GetProfileList: " + ownedItems);
        return ownedItems;
    }

    private void Save(Profile pro)
    {
        var ownedItems = new List<OwnedConsumableItem>();
        foreach (var item in ConsumableDatabase.fullList)
        {

            var owned = new OwnedConsumableItem();
            owned.itemID = item.itemID;
            owned.itemAmount = item.ownedAmount;
            ownedItems.Add(owned);
        }

        // With an empty database nothing is written and the previous profile value stays.
        if (ownedItems.Count > 0)
        {
            var wholeList = new List<int>();
            foreach (var owned in ownedItems)
            {
                wholeList.Add(owned.itemID);
                wholeList.Add(owned.itemAmount);
            }
            var result = string.Empty;
            foreach (var item in wholeList)
            {
                // Each number gets a trailing space, so id 3 with amount 5 becomes "3 5 "; the
                // RemoveEmptyEntries split drops that trailing gap when parsing.
                result += item + " ";
            }
            Debug.Log("save: " + result);
            pro.Set("Consumable", result);
        }
    }
}
