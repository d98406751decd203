/*
 * Flirting task that counts flirt battles won against boys whose manliness is at least the
 * configured minimum. It completes the quest at zero and otherwise updates the quest bar.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Quest/Flirt with Boy of X Manliness")]
public class FlirtBoyOfXManliness : Task
{
    public int manliness;

	// set up script var bindings when instantiated at run-time
	void Awake()
	{
		taskGroup = Group.Flirting;
		taskType = TaskType.FlirtWithBoyOfXManliness;
	}

    public bool DoesItemPassFilters(Quest quest, int boyManliness)
	{
        // Equal values pass: with manliness = 5, a boy of 5 counts and a boy of 4 does not.
        if (boyManliness < manliness)
		{
			return false;
		}

		return true;
	} 

    /// <summary>
    /// The parameter named manliness carries the boy's value and shadows the field of the same
    /// name.
    /// </summary>
    public void UpdateFlirtBattlesWon(Quest quest, int manliness)
	{
		if (DoesItemPassFilters(quest, manliness))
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
                var bar = QuestBarUI.Instance;
                if (bar != null)
                {
                    bar.QuestProgress(quest.ID);
                }
            }
		}
	}
}
