/*
 * Adds to the quest list a lazily created singleton, a lookup by ID, and an add that replaces an
 * entry with the same ID instead of duplicating it.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Quest/Database")]
public class QuestDatabase : QuestCollection
{
    static QuestDatabase mInstance = null;

    public static QuestDatabase Instance
    {
        get
        {
            // Unity's null check is also true for a destroyed instance, in which case a new
            // _QuestDatabase object is created.
            if (mInstance == null)
            {
                GameObject go = new GameObject("_QuestDatabase");
                mInstance = go.AddComponent<QuestDatabase>();
            }
            return mInstance;
        }
    }

    public Quest GetQuest(int ID)
    {
        foreach (var quest in quests)
        {
            if (quest.ID == ID)
            {
                return quest;
            }
        }
        return null;
    }

    public void AddQuest(Quest quest)
    {
        int i = quests.Count;
        // Scans from the end: the same reference is a no-op, the last entry with a matching ID is
        // replaced, and an unmatched quest is appended.
        while (i > 0)
        {
            Quest q = quests[--i];
            if (q == quest) return;

            if (q.ID == quest.ID)
            {
                quests[i] = quest;
                return;
            }
        }
        quests.Add(quest);
    }
}
