/*
 * Blogging task that counts blog status-line edits down from its quantity. Reaching zero marks it
 * complete and shows quest completion, while earlier edits update the quest bar's progress.
 */
using System;
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Quest/Edit Blog Status line")]
public class EditBlogStatusLine : Task
{
	// set up script var bindings when instantiated at run-time
	void Awake()
	{
		taskGroup = Group.Blogging;
		taskType = TaskType.EditBlogStatusLine;
	}

	public void UpdateEditedBlogStatusLine(Quest quest)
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
