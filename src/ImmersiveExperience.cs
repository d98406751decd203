/*
 * Partying task that counts party entries only while the player wears at least one of the listed
 * quest items. It completes the quest at zero and otherwise updates the quest bar.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Quest/Immersive Experience")]
public class ImmersiveExperience : Task
{
    public List<int> m_QuestItems = new List<int>();

    // set up script var bindings when instantiated at run-time
    void Awake()
    {
        taskGroup = Group.Partying;
    }

    public void UpdateEnterToPartyWithQuestItem(Quest quest)
    {
        bool itemMatch = false;
        // Stops at the first equipped item whose ID is listed; an entry without any listed item
        // returns before the count is touched.
        foreach (Item item in PlayerClothes.Instance.clothing.GetItemsEquipped())
        {
            if (m_QuestItems.Contains(item.itemID))
            {
                itemMatch = true;
                break;
            }
        }

        if (!itemMatch)
            return;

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
