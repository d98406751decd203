/*
 * A gifting task that lowers quantity once per gift given. At zero it marks itself complete and
 * shows the completion UI; otherwise it updates the quest bar.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Quest/Send X Gifts")]
public class SendXGifts : Task
{
    void Awake()
    {
        taskGroup = Task.Group.Gifting;
        taskType = Task.TaskType.GiveXGifts;
    }
    
    public void UpdateGiftGiven(Quest quest)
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
