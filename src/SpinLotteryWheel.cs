/*
 * A lottery task that counts wheel spins. Each spin lowers quantity; reaching zero sets complete
 * and shows the completion screen, and earlier spins update the quest bar.
 */
using UnityEngine;
using System;

[AddComponentMenu("Scripts/Quest/Spin Lottery Wheel")]
[Serializable]
public class SpinLotteryWheel : Task
{
    void Awake()
    {
        taskGroup = Task.Group.Lottery;
        taskType = Task.TaskType.SpinLotteryWheel;
    }
    
    public void UpdateLotteryWheelSpun(Quest quest)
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
