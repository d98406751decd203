/*
 * Customization task that decrements its quantity on each appearance change. It completes the
 * quest and shows the completion UI at zero, and otherwise updates the quest bar's progress for
 * that quest.
 */
using System;
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Quest/Change Appearance")]
public class ChangeAppearance : Task
{
	// set up script var bindings when instantiated at run-time
	void Awake()
	{
		taskGroup = Group.Customization;
		taskType = TaskType.ChangeAppearance;
	}

	public void UpdateAppearanceChanged(Quest quest)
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
