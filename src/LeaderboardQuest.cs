/*
 * Followers-group leaderboard task whose finish call decrements its quantity. It completes the
 * quest with the completion UI at zero and otherwise reports progress to the quest bar.
 */
using System;
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Quest/Leaderboard Quest")]
public class LeaderboardQuest : Task
{
	// set up script var bindings when instantiated at run-time
	void Awake()
	{
		taskGroup = Group.Followers;
		taskType = TaskType.FriendsLeaderboard;
	}

	public void FinishLeaderboardQuest(Quest quest)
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
