/*
 * Celebrity task tied to one event ID. It registers that ID with the events manager on wake, and
 * counts down style battles won only while that event is the active one. On reaching zero it
 * records the celebrity as completed, advances an achievement, delivers the celebrity's gift item
 * and shows quest completion. Earlier wins only update the quest bar.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Quest/Celebrity Event Task")]
public class CelebrityEvent : Task
{
    public int eventID;

	// set up script var bindings when instantiated at run-time
	void Awake()
	{
		taskGroup = Group.Celebrity;
		taskType = TaskType.Celebrity;

        // Registration runs in Awake, so eventID must already hold its serialized value; without
        // an events manager the task skips registration.
        if (EventsManager.Instance)
            EventsManager.Instance.AddCelebrityEvent(eventID);
	}

	public bool DoesItemPassFilters(Quest quest)
	{
        // Fails when no event is active or when the active event belongs to another celebrity; the
        // quest argument is not used.
        if (EventsManager.Instance.mActiveEvent == null || EventsManager.Instance.mActiveEvent.ID != eventID)
        {
            Debug.Log("Item failed to survive validity filters");
            return false;
        }

		return true;
	} 

	public void UpdateStyleBattlesWon(Quest quest)
	{
		if (DoesItemPassFilters(quest))
		{
		    quantity--;
			if (quantity == 0)
			{
                EventsManager.Instance.UpdateActiveEventWithBattleWon();

		        complete = true;

                // Complete
                EventsManager.Instance.completedCelebs.Add(eventID.ToString());

                // This test matches only at the moment the tenth entry is added, so the collection
                // event fires once at that point.
                if (EventsManager.Instance.completedCelebs.Count == 10)
                {
                    FashionistaEventTracker.Instance.RegisterEvent("Celebrity Collection Completed", new object[0]);
                }

                Achievement.Advance<ACFriendsHighPlaces>(1);

		        // Marks the matching celebrity completed and stops at the first match; the gift is
		        // granted only when the gift UI, the database and the gift item all exist.
		        foreach (var c in EventsManager.Instance.Celebrities)
		        {
                    if (c.ID == eventID)
                    {
                        c.completed = true;

                        var giftUI = GiftPopUpUI.Instance;
                        var dataBase = Database.Instance;
                        if (giftUI && dataBase)
                        {
                            Item gift = dataBase.GetItem(c.giftID);
                            if (gift != null)
                            {
                                giftUI.DisplayGift(LocalizationText.GetText("GIFT_TITLE"), LocalizationText.GetText("GIFT_FROMCELEBRITY"), GiftPopUpUI.IconType.None, gift.itemID, gift.name);

                                PlayerClothes.Instance.Unlock(gift.itemID);

                                FashionistaEventTracker.Instance.RegisterEvent("Rewards Earned",
                                    new object[] { (int)BIEarnedReward.CELEBRITY_REWARDS, gift.bi_tracking_ID, (int)BIForSale.NONE, (int)BISeason.SPRING, 0, 0, 0 });
                            }
                        }

                        break;
                    }
                }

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
