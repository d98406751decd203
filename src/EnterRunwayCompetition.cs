/*
 * Runway task that decrements its quantity for each competition entry reported. It marks itself
 * complete and shows quest completion at zero, and otherwise updates progress on the quest bar if
 * one exists.
 */
using System;
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Quest/Enter a Runway Competition")]
public class EnterRunwayCompetition : Task
{
	// set up script var bindings when instantiated at run-time
	void Awake()
	{
		taskGroup = Group.Runway;
		taskType = TaskType.EnterRunwayCompetition;
	}

	public void UpdateEnteredRunwayCompetition(Quest quest)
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
