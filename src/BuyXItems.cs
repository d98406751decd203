/*
 * Shopping task that counts down purchases of items passing the filters it inherits from BuyItems.
 * It completes the quest at zero and otherwise reports progress to the quest bar.
 */
using System;
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Quest/Buy X Items Task")]
public class BuyXItems : BuyItems
{
	// set up script var bindings when instantiated at run-time
	void Awake()
	{
		taskGroup = Group.Shopping;
		taskType = TaskType.BuyXItems;
	}

    public override void UpdateItemBought(Item item, Quest quest, string storeName)
    {
        // Purchases rejected by the inherited filters leave the count unchanged.
        if (DoesItemPassFilters(item, quest, storeName))
        {
            
            quantity--;
            // Completion triggers only when the decrement lands exactly on zero.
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
