/*
 * A task that counts distinct stores whose racks were searched. Each new store name is recorded
 * once and lowers quantity; reaching zero completes the quest, while earlier steps report progress
 * to the quest bar.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
[AddComponentMenu("Scripts/Quest/Search All Racks")]
public class SearchAllRacks : Task
{
    public List<string> storesSearched = new List<string>();
     
    void Awake()
    {
        taskGroup = Task.Group.Shopping;
        taskType = Task.TaskType.SearchAllRacks;
    }
    
    /// <summary>
    /// Passes only store names not yet in storesSearched, so repeat visits never count.
    /// </summary>
    public bool DoesItemPassFilters(string storeName)
    {       
        if (storesSearched.Contains(storeName))
        {
            return false;
        }

        return true;
    }
    
    public void UpdateStoreRacksSearched(Quest quest, string storeName)
    {
        // With quantity 2 and stores A, A, B: the first A counts (1 left), the second A is
        // skipped, and B reaches 0 and completes.
        if (DoesItemPassFilters(storeName))
        {
            storesSearched.Add(storeName);
            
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
}
