/*
 * A followers-group task for social NPC quests. It lowers quantity on each finish call, completes
 * the quest at zero, and reports progress to the quest bar before that.
 */
using UnityEngine;
using System;

[AddComponentMenu("Scripts/Quest/Social NPC Quest")]
[Serializable]
public class SocialNPCQuest : Task
{
    void Awake()
    {
        taskGroup = Task.Group.Followers;
        taskType = Task.TaskType.SocialNPC;
    }
    
    public void FinishSocialNPCQuest(Quest quest)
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
