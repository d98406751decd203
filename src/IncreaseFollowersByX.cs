/*
 * Followers task that decrements its quantity once per follower added. It marks itself complete
 * and shows quest completion when the count reaches zero, and otherwise updates the quest bar's
 * progress.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Quest/Increase Followers by X")]
public class IncreaseFollowersByX : Task
{
	// set up script var bindings when instantiated at run-time
	void Awake()
	{
		taskGroup = Group.Followers;
		taskType = TaskType.IncreaseFollowersByX;
	}

	public void UpdateFollowerAdded(Quest quest)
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
