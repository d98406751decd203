/*
 * Merging task that decrements its quantity each time items are merged. It completes the quest at
 * zero with the completion UI and otherwise advances the quest bar's progress.
 */
using System;
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Quest/Merge Items")]
public class MergeItems : Task
{
	// set up script var bindings when instantiated at run-time
	void Awake()
	{
		taskGroup = Group.Merging;
		taskType = TaskType.MergeItems;
	}

	public void UpdateItemsMerged(Quest quest)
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
