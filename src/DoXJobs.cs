/*
 * Jobs task that decrements its quantity each time a job is reported done. It completes the quest
 * with the completion UI at zero and otherwise advances the quest bar.
 */
using System;
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Quest/Do X Jobs Task")]
public class DoXJobs : Task
{
	// set up script var bindings when instantiated at run-time
	void Awake()
	{
		taskGroup = Group.Jobs;
		taskType = TaskType.DoXJobs;
	}

	public void UpdateJobDone(Quest quest)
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
