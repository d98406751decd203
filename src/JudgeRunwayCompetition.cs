/*
 * Runway task that counts judged competitions down from its quantity. It completes the quest and
 * shows the completion UI at zero, and otherwise updates the quest bar when one is present.
 */
using System;
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Quest/Judge a Runway Competition")]
public class JudgeRunwayCompetition : Task
{
	// set up script var bindings when instantiated at run-time
	void Awake()
	{
		taskGroup = Group.Runway;
		taskType = TaskType.JudgeRunwayCompetition;
	}

	public void UpdateJudgedRunwayCompetition(Quest quest)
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
