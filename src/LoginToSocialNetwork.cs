/*
 * Social-network login task that decrements its quantity on each reported login. It completes the
 * quest and shows the completion UI at zero, and otherwise updates the quest bar.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Quest/Login to Social Network")]
public class LoginToSocialNetwork : Task
{
	// set up script var bindings when instantiated at run-time
	void Awake()
	{
		taskGroup = Group.Facebook;
		taskType = TaskType.LoginToSocialNetwork;
	}

	public void UpdateLoginToSocialNetwork(Quest quest)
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
