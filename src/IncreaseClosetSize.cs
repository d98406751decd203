/*
 * Shopping task that captures a closet-score baseline at start. It counts down once for each
 * closet addition that lifts the score by at least the required percentage.
 */
using System;
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Quest/Increase Closet Bonus")]
public class IncreaseClosetSize : Task
{
    public int percentageOfIncrease;
    [HideInInspector]
    public int initialClosetSize = -1;

	// set up script var bindings when instantiated at run-time
	void Awake()
	{
		taskGroup = Group.Shopping;
		taskType = TaskType.IncreaseClosetSize;
	}

    void Start()
    {
        // The -1 sentinel means no baseline has been set yet, so an existing value is kept;
        // without a clothes manager the baseline falls back to 1.
        if (initialClosetSize == -1)
            initialClosetSize = PlayerClothes.Instance ? PlayerClothes.Instance.CalculateClosetScore() : 1;
    }


	public void UpdateItemAddedToCloset(Quest quest)
	{
		int current = PlayerClothes.Instance.CalculateClosetScore();
		// Example: a baseline of 200 and a current score of 250 give 25, so a target of 20 counts
		// on this call.
		float closetBonus = 100.0f * ((float)current / (float)initialClosetSize) - 100;
        if (closetBonus >= percentageOfIncrease)
			quantity--;
		if (quantity <= 0)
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
