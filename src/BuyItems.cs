using System;
using UnityEngine;

/// <summary>
/// Base of the shopping tasks that count bought items. An item counts when it meets every style
/// threshold (0 accepts any value) and, if store is set, was bought in that store.
/// </summary>
[System.Serializable]
public class BuyItems : Task
{
	public int nightlife = 0;
	public int formal = 0;
	public int casual = 0;
	/// <summary>
	/// Store the items must be bought in, by key or by shown name; empty accepts any store.
	/// </summary>
	public string store = string.Empty;

	public virtual bool DoesItemPassFilters(Item item, Quest quest, string storeName)
	{
		if (item.effectiveNightlife < nightlife ||
			item.effectiveFormal < formal ||
			item.effectiveCasual < casual)
		{
			Debug.Log("Item failed to survive validity filters");
			return false;
		}

		if (!string.IsNullOrEmpty(store) && store != storeName && LocalizationText.TryGetText(store) != storeName)
		{
			Debug.Log("Item was not bought in " + store);
			return false;
		}

		return true;
	}

	/// <summary>
	/// Each item that passes the filters counts one; completion fires on exactly zero, otherwise
	/// the quest bar shows progress.
	/// </summary>
	public virtual void UpdateItemBought(Item item, Quest quest, string storeName)
	{
		if (DoesItemPassFilters(item, quest, storeName))
		{
			quantity--;
			if (quantity == 0)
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
}
