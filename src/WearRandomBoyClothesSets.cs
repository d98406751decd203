using System;
using System.Collections.Generic;
using UnityEngine;

public class WearRandomBoyClothesSets : WearRandomClothes
{

	public string[] clothesSets;
	public string[] setGroups;

	[HideInInspector]
	public static List<int> claimedGroups;

	protected override void OnFinishedChoosingClothes(List<int> clothes)
	{
		// Without defined sets the chosen clothes stay unchanged.
		if (clothesSets.Length == 0)
			return;

		if (claimedGroups == null)
			ResetClaimedGroups();

		/* 
		 * If BF has a relationship status, she must be on a date with him.
		 * Therefore, any boy she chooses (at random) must have be wearing those set of clothes. 
		 */
		if ((BFManager.Instance) && (BFManager.Instance.GetRelationshipStatus()) && (claimedGroups.Count == 0))
		{
			int index = GetSetIndexThatHasBFClothes();

			if (index > -1)
			{
				int group = GetGroupIndexThatContainsSet(index);

				if (group > -1)
				{
					claimedGroups.Add(group);
				}
			}
		}

		/* determine unclaimed groups */
		List<int> unclaimedGroups = new List<int>();
		for (int i = 0; i < setGroups.Length; ++i)
		{
			if (!claimedGroups.Contains(i))
				unclaimedGroups.Add(i);
		}

		/* pick a random set group */
		int setGroup = -1;
		if (unclaimedGroups.Count > 0)
		{
			// Groups are claimed per boy so each boy gets a different group until they run out.
			setGroup = unclaimedGroups[UnityEngine.Random.Range(0, unclaimedGroups.Count)];
		}
		/* sometimes activities span more boys than we can accomodate, in that case
		 * we'll have to just fall through and let repeats happen
		 */
		else 
		{
			Debug.LogError("NO VALID GROUP FOR MALE CLOTHING CHOICE.  Choosing random group");

			// When every group is claimed, repeats are allowed rather than failing.
			setGroup = UnityEngine.Random.Range(0, setGroups.Length);
		}

		claimedGroups.Add(setGroup);

		/* split the different sets out from this one group */
		string[] sets = setGroups[setGroup].Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);

		/* pick a random clothes set */
		string randomSet = sets[UnityEngine.Random.Range(0, sets.Length)];

		/* Get number defined for clothesSets */
		string s = clothesSets[int.Parse(randomSet)];

		/* add defined clothing set */
		string[] numbers = s.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
		foreach (string number in numbers)
		{
			clothes.Add(int.Parse(number));
		}
	}

	/// <summary>
	/// Must be called between activities, otherwise claimed groups pile up and only the fallback
	/// path remains.
	/// </summary>
	public static void ResetClaimedGroups()
	{
		claimedGroups = new List<int>();
	}

	/* Check each clothes set in clothesSets, and determine if any of them have all of BF's clothes in it.
	 * If any clothes set has 1 or more pieces of BF's clothes, it is not returned.
	 * If no set has all of BF's clothes in it, return -1.
	 */ 
	private int GetSetIndexThatHasBFClothes()
	{// Find all sets that have all of BF's clothes in it
		if (BFManager.Instance)
		{
			// Assumes GetClothList returns a list; a null would throw on Contains.
			List<int> clothList = BFManager.Instance.GetClothList();

			if (clothesSets != null)
			{
				for (int i = 0; i < clothesSets.Length; ++i)
				{
					int count = 0;

					/* split the different sets out from this one comma separated list */
					string[] allIDsForOneOutfit = clothesSets[i].Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);

					foreach(string ID_pieceOfClothing_String in allIDsForOneOutfit)
					{
						int ID_pieceOfClothing_int = 0;
						if ((int.TryParse(ID_pieceOfClothing_String, out ID_pieceOfClothing_int)) && (clothList.Contains(ID_pieceOfClothing_int)))
						{
							// BF's clothing was found in this outfit, so increment counter
							count++;
						}
					}

					/* BF must be contained in all 3 pieces of one outfit */
					if (count == 3)
					{
						return i;	// Found a set with BF's clothes
					}
				}
			}
		}
		
		return -1;
	}

	private int GetGroupIndexThatContainsSet(int setIndex)
	{// Find the group that contains a boy with the given clothes set
		for (int i = 0; i < setGroups.Length; ++i)
		{
			string[] sets = setGroups[i].Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);

			foreach (string s in sets)
			{
				int index = 0;
				// Non-numeric entries are ignored here, unlike the int.Parse in
				// OnFinishedChoosingClothes.
				if ((int.TryParse(s, out index)) && (setIndex == index))
				{
					return i;	// Found a group
				}
			}
		}

		return -1;
	}
}
