/*
 * A tutorial variant of the style-battle task. A win counts only when its style points reach level
 * and the player is at the Battle tutorial stage, and each counted win lowers quantity toward
 * completion.
 */
using UnityEngine;


[AddComponentMenu("Scripts/Quest/Tutorial Task")]
public class TutorialQuest : Task
{
    public int level;
    
    void Awake()
    {
        taskGroup = Task.Group.Partying;
        taskType = Task.TaskType.WinXStyleBattles;
    }
    
    /// <summary>
    /// The threshold is inclusive: with level 50, 49 points fail and 50 pass.
    /// </summary>
    public bool DoesItemPassFilters(Quest quest, int stylePoints)
    {       
        if (stylePoints < level)
        {
            return false;
        }       

        return true;
    }
    
    public void UpdateStyleBattlesWon(Quest quest, int stylePoints)
    {
        // PlayerStats.Instance must exist here, because its tutorialStage is read whenever the
        // filter passes.
        if (DoesItemPassFilters(quest, stylePoints)
			&& PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Battle)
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
