/*
 * Shopping task that counts found items meeting minimum effective style scores. It completes the
 * quest at zero and otherwise updates the quest bar.
 */
using System;
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Quest/Find Items Task")]
public class FindXItems : Task
{
    /// <summary>
    /// All three minimums must be met together, and a zero minimum accepts any non-negative score.
    /// </summary>
    public int nightlife = 0;
    public int formal = 0;
    public int casual = 0;

	// set up script var bindings when instantiated at run-time
	void Awake()
	{
		taskGroup = Group.Shopping;
		taskType = TaskType.FindXItems;
	}

	public bool DoesItemPassFilters(Item item, Quest quest)
	{
        // Example: with formal = 2, an item with effective formal 1 is rejected even if its other
        // scores are high; the quest argument is unused.
        if (item.effectiveNightlife  < nightlife ||
            item.effectiveFormal < formal ||
            item.effectiveCasual < casual)
        {
            Debug.Log("Item failed to survive validity filters");
            return false;
        }

		return true;
	} 

    public void UpdateItemFound(Item item, Quest quest)
	{
		if ( DoesItemPassFilters(item, quest))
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
