using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ContestNPC
{
    public string name;
    public Clothing.ClothingDescription clothing;
}

public class ContestNPCs : MonoBehaviour
{
    public ContestNPC[] npcs;

    private List<ContestNPC> mUnselectedList = null; // List of unselected npc's

    private static ContestNPCs sInstance = null;
    public static ContestNPCs Instance
    {
        get
        {
            if (sInstance == null)
            {
                GameObject contestNPCsPrefab = Instantiate(Resources.Load("GameData/ContestNPCs")) as GameObject;
                if (contestNPCsPrefab != null)
                {
                    sInstance = contestNPCsPrefab.GetComponent<ContestNPCs>();
                    contestNPCsPrefab.name = "_ContestNPCs";

                    DontDestroyOnLoad(contestNPCsPrefab);
                }
            }

            return sInstance;
        }
    }

    void OnDestroy()
    {
        if (sInstance == this)
        {
            sInstance = null;
        }
    }

    /// <summary>
    /// Picks an NPC without repeats until the list runs low, then starts again from the full list.
    /// Returns null when fewer than two NPCs exist.
    /// </summary>
    public ContestNPC SelectRandomContestant(Clothing.ClothingDescription otherClothing)
    {
        ContestNPC selectedNpc = null;

        UpdateUnselectedList();

        // Select random npc's but leave at least one left in unselected list for when you enter a contest
        // (i.e 2 is count when the unselectedList is null)
        if (mUnselectedList != null && mUnselectedList.Count >= 2)
        {
            int index = Random.Range(0, mUnselectedList.Count);
            selectedNpc = mUnselectedList[index];

			// Check that our selected npc and the opponent's clothing are not too similar
			// to avoid making them look identical. Select next one if they are.
			if (selectedNpc != null
			    && otherClothing != null
			    && ContestManager.IsClothingTooSimilar(selectedNpc.clothing, otherClothing))
			{
				selectedNpc = null;
				// Tries just the next index, wrapping to 0; the result is not checked for
				// similarity again.
				index++;
				if (index >= mUnselectedList.Count)
				{
					index = 0;
				}
				if (index >= 0 && index < mUnselectedList.Count)
				{
					selectedNpc = mUnselectedList[index];
				}
			}

			if (selectedNpc != null)
			{
	            mUnselectedList.RemoveAt(index);
			}
        }

        return selectedNpc;
    }

    private void UpdateUnselectedList()
    {
        // Refilled once fewer than two remain, so a selection always leaves at least one
        // unselected NPC.
        if (mUnselectedList == null || mUnselectedList.Count < 2)
        {
            mUnselectedList = new List<ContestNPC>();
            foreach (ContestNPC npc in npcs)
            {
                if (npc != null)
                {
                    mUnselectedList.Add(npc);
                }
            }
        }
    }
}
