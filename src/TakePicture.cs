/*
 * A pictures task that counts photos taken with the TakeAPicture type. It decrements quantity,
 * completes at zero, and reports progress to the quest bar before then.
 */
using UnityEngine;
using System;

[Serializable]
[AddComponentMenu("Scripts/Quest/Take a Picture")]
public class TakePicture : Task
{
    void Awake()
    {
        taskGroup = Task.Group.Pictures;
        taskType = Task.TaskType.TakeAPicture;
    }
    
    public void UpdateTakeAPicture(Quest quest)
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
