/*
 * Shopping task that counts consumable purchases down from its quantity, and marks itself complete
 * and shows the quest-complete UI when the count reaches zero.
 */
using System;
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Quest/Buy X Consumables Task")]
public class BuyXConsumables : Task
{
	// set up script var bindings when instantiated at run-time
	void Awake()
	{
		taskGroup = Group.Shopping;
		taskType = TaskType.BuyXConsumables;
	}

	public void UpdateConsumablesBought(Quest quest)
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
	}
}
