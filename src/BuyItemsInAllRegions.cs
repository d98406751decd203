using System;
using UnityEngine;

/// <summary>
/// Buy an item in each of the three shopping regions. The region is that of the store the item
/// was bought in; the task completes once all three are ticked.
/// </summary>
[System.Serializable]
[AddComponentMenu("Scripts/Quest/Buy Items In All Regions Task")]
public class BuyItemsInAllRegions : Task
{
	public bool AvenueMontaigne = false;
	public bool LatinQuarter = false;
	public bool LeMarais = false;

	// set up script var bindings when instantiated at run-time
	void Awake()
	{
		taskGroup = Group.Shopping;
		taskType = TaskType.BuyItemsInAllRegions;
	}

	/// <summary>
	/// The store is found among StoreIDs by its shown name, key or scene name; a store in a region
	/// already ticked, or one that is not found, changes nothing. Completion needs all three
	/// regions, whatever quantity says.
	/// </summary>
	public void UpdateItemBought(Item item, Quest quest, string storeName)
	{
		StoreID.StoreLocation location = StoreID.StoreLocation.None;
		if (StoreIDs.Instance)
		{
			foreach (StoreID storeID in StoreIDs.Instance.storeIDs)
			{
				if (storeID != null && (storeID.localizedStoreName == storeName || storeID.storeKey == storeName || storeID.sceneName == storeName))
				{
					location = storeID.location;
					break;
				}
			}
		}

		bool ticked = false;
		if (location == StoreID.StoreLocation.AvenueMontaigne && !AvenueMontaigne)
		{
			AvenueMontaigne = ticked = true;
		}
		else if (location == StoreID.StoreLocation.QuartierLatin && !LatinQuarter)
		{
			LatinQuarter = ticked = true;
		}
		else if (location == StoreID.StoreLocation.LeMarais && !LeMarais)
		{
			LeMarais = ticked = true;
		}

		if (!ticked)
			return;

		// One region fewer to go; the quest text shows (initial - quantity)/initial.
		quantity--;

		if (AvenueMontaigne && LatinQuarter && LeMarais)
		{
			complete = true;
			if (QuestUIController.Instance)
			{
				QuestUIController.Instance.ShowQuestComplete(quest);
			}
		}
		else
		{
			var bar = QuestBarUI.Instance;
			if (bar != null)
			{
				bar.QuestProgress(quest.ID);
			}
		}
	}
}
