using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Buy items from a given list (by item ID), on top of the style and store filters of BuyItems.
/// An empty list accepts any item that passes those filters.
/// </summary>
[System.Serializable]
[AddComponentMenu("Scripts/Quest/Buy Specified Items Task")]
public class BuySpecifiedItems : BuyItems
{
	public List<int> itemIDs = new List<int>();

	// set up script var bindings when instantiated at run-time
	void Awake()
	{
		taskGroup = Group.Shopping;
		taskType = TaskType.BuySpecifiedItems;
	}

	public override bool DoesItemPassFilters(Item item, Quest quest, string storeName)
	{
		if (itemIDs != null && itemIDs.Count > 0 && !itemIDs.Contains(item.itemID))
		{
			return false;
		}

		return base.DoesItemPassFilters(item, quest, storeName);
	}
}
