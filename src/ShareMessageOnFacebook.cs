/*
 * A Facebook task that counts shares. Each call lowers quantity by one; at zero it sets complete
 * and shows the quest-complete screen, otherwise it reports progress for the quest's ID.
 */
using UnityEngine;


[AddComponentMenu("Scripts/Quest/Share Message On Facebook")]
public class ShareMessageOnFacebook : Task
{
    void Awake()
    {
        taskGroup = Task.Group.Facebook;
        taskType = Task.TaskType.ShareMessageOnFacebook;
    }

    public void UpdateFacebookShare(Quest quest)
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
