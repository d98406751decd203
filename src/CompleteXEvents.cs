/*
 * Partying task that counts completed social events whose style meets a threshold for their
 * category. It completes the quest at zero and otherwise updates the quest bar.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Quest/Complete X Events")]
public class CompleteXEvents : Task
{
    /// <summary>
    /// Minimum style per event category; zero disables that category, so an event can match only
    /// through a category it has whose threshold is positive.
    /// </summary>
    public int nightlife = 0;
    public int formal = 0;
    public int casual = 0;

	// set up script var bindings when instantiated at run-time
	void Awake()
	{
		taskGroup = Group.Partying;
		taskType = TaskType.CompleteXEvents;
	}

	public bool DoesItemPassFilters(EventsManager.SocialEvent so)
	{
        // Example: with formal = 3 and the others 0, a formal event of style 4 passes, while a
        // night event of any style fails.
        if ((so.night && nightlife > 0 && so.style >= nightlife) ||
            (so.formal && formal > 0 && so.style >= formal) ||
            (so.casual && casual > 0 && so.style >= casual))
            return true;
        
        return false;
	}

    public void UpdateEventCompleted(EventsManager.SocialEvent so, Quest quest)
	{
        if (DoesItemPassFilters(so))
		{
            quantity--;
            if (quantity == 0)
            {
                complete = true;
                QuestUIController.Instance.ShowQuestComplete(quest);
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
