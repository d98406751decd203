/*
 * On start, loads the date-time items file and recalculates the stats of every listed item.
 * UpdateDateTimeNewItems turns an item's new ribbon on exactly when its e-commerce ID is in
 * ClothingInfo's list of new items, and off otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Clothing/Collection")]
public class ClothingCollection : MonoBehaviour
{
    public List<Item> items = new List<Item>();

    private void Start()
    {
        ClothingInfo.ReadDateTimeItemsFile();
        UpdateClothes();
    }

    public void UpdateClothes()
    {
        foreach (Item item in items)
        {
            item.CalculateStats(false);
        }
    }

    public void UpdateDateTimeNewItems()
    {
        foreach (Item item in items)
        {
            if (ClothingInfo.m_DateTimeItemListOfNewItems.Contains(item.e_commerce_ID))
            {
                item.m_IsEnableNewRibbon = true;
            }
            else
            {
                item.m_IsEnableNewRibbon = false;
            }
        }
    }
}
