/*
 * A task that counts magazine rack searches. Each call lowers quantity by one; completion is shown
 * when it lands exactly on zero, and every other call reports progress on the quest bar.
 */
using UnityEngine;
using System;

[Serializable]
[AddComponentMenu("Scripts/Quest/Search Magazine Rack")]
public class SearchMagazineRack : Task
{  
    void Awake()
    {
        taskGroup = Task.Group.MagazineRacks;
        taskType = Task.TaskType.SearchMagazineRack;
    }
    
    public void UpdateMagazineRackSearched(Quest quest)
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
