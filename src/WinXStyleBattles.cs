/*
 * A party task that counts style battles won with at least level style points. Qualifying wins
 * lower quantity, zero completes the quest, and earlier wins report progress.
 */
using UnityEngine;


[AddComponentMenu("Scripts/Quest/Win X Style Battles Task")]
public class WinXStyleBattles : Task
{
    public int level;
    
    void Awake()
    {
        taskGroup = Task.Group.Partying;
        taskType = Task.TaskType.WinXStyleBattles;
    }
    
    public bool DoesItemPassFilters(Quest quest, int stylePoints)
    {       
        if (stylePoints < level)
        {
            return false;
        }       

        return true;
    }
    
    /// <summary>
    /// Wins below the threshold leave quantity untouched. With level 30 and quantity 2, wins of 20,
    /// 35 and 40 points leave 1 after the 35 and complete on the 40.
    /// </summary>
    public void UpdateStyleBattlesWon(Quest quest, int stylePoints)
    {
        if (DoesItemPassFilters(quest, stylePoints))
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
}
