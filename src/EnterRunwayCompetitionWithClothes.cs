/*
 * Runway task that counts competition entries only when the player wears at least one item whose
 * ID is in the configured list. Qualifying entries count down to completion and otherwise update
 * the quest bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Quest/Enter a Runway Competition With Special clothes")]
public class EnterRunwayCompetitionWithClothes : Task
{
    /// <summary>
    /// Item IDs that qualify an entry; with an empty list no entry ever counts.
    /// </summary>
    public List<int> m_SpecifiedItems = new List<int>();

    // set up script var bindings when instantiated at run-time
    void Awake()
	{
		taskGroup = Group.Runway;
		taskType = TaskType.EnterRunwayCompetitionWithClothes;
	}

	public void UpdateEnteredRunwayCompetition(Quest quest)
	{
        bool itemMatch = false;
        foreach (Item item in PlayerClothes.Instance.clothing.GetItemsEquipped())
        {
            if(m_SpecifiedItems.Contains(item.itemID))
            {
                itemMatch = true;
                break;
            }
        }

        if (!itemMatch)
            return;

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
