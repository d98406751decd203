/*
 * A followers task that counts blog visits. Each visit lowers quantity; reaching zero marks it
 * complete and shows the quest-complete screen, and other visits update quest bar progress.
 */
using UnityEngine;
using System;

[Serializable]
[AddComponentMenu("Scripts/Quest/Visit Follower Blogs")]
public class VisitXFollowerBlogs : Task
{
    void Awake()
    {
        taskGroup = Task.Group.Followers;
        taskType = Task.TaskType.VisitXFollowersBlog;
    }
    
	public void UpdateVisitedFollowerBlog(Quest quest)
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
            QuestBarUI questBarUI = QuestBarUI.Instance;
            
            if (questBarUI != null)
            {
                questBarUI.QuestProgress(quest.ID);
            }
        }
    }
}
