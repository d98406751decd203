using UnityEngine;
using System.Collections.Generic;


[AddComponentMenu("Scripts/Clothing/Wear Random Clothes")]
public class WearRandomClothes : MonoBehaviour
{
	// Each element is a comma-separated list, where each entry is either
	// a range, or a single number
	public string[] clothesIDs;
	// These are zero-base indices into the colors specified inside of the Clothing
	public int skinToneID;
	public int hairColorID;
	public int lipColorID;
	// The eye color of the character
	public Color eyeColor = WearClothes.defaultEyeColor;
	
	private List<int> Parse(string s)
	{
		// have to split on comma first
		string[] ranges = s.Split(',');
		List<int> list = new List<int>();
		
		foreach(string range in ranges)
		{
			int value = -1;
			// if there's a dash, this is a range
			string[] nums = range.Split('-');
			if(nums.Length == 1)	// only one element = not a range
			{
				if(int.TryParse(nums[0], out value))
				{
					list.Add(value);
				}
			}
			else if(nums.Length == 2)	// another dash means means a range in the form [X-Y]
			{
				int start = 0, end = 0;
				if(int.TryParse(nums[0], out start) && int.TryParse(nums[1], out end))
				{
					// handle ranges in the form [5-3], which, despite being backwards
					// is commonly understood to mean [3,4,5]
					int min = Mathf.Min(start, end);
					int max = Mathf.Max(start, end);
					for(int i = min; i <= max; i++)
					{
						list.Add(i);
					}
				}
				else
				{
					Debug.Log("Can't parse: " + nums[0] + "-" + nums[1]);
				}
			}			
		}
		
		return list;
	}

	// Given a list, return an item randomly
	private int ChooseRandom(List<int> list)
	{	
		// Returns -1 for an empty list; callers treat -1 as nothing chosen.
		if (list.Count == 0)
			return -1;

		if (list.Count == 1)
			return list[0];

		// Scaling by Count-1 and rounding gives the end items half the weight of the middle ones,
		// e.g. with 3 items the chances are 25%, 50%, 25%.
		return list[Mathf.RoundToInt(UnityEngine.Random.value * (list.Count - 1))];
	}

	private int ChooseRandom(string s)
	{
		List<int> choices = Parse(s);
		return ChooseRandom(choices);
	}
	
	void Start()
	{
		WearClothes clothes = gameObject.GetComponent<WearClothes>();
		if(clothes == null)
			clothes = gameObject.AddComponent<WearClothes>();

		/* instantiate */
		clothes.skinToneID = skinToneID;
		clothes.hairColorID = hairColorID;
		clothes.lipColorID = lipColorID;
		clothes.eyeColor = eyeColor;
		List<int> chosen = new List<int>();
		
		if(clothesIDs != null)
		{	
			for(int idx = 0; idx < clothesIDs.Length; ++idx)
			{
				string clothingSet = clothesIDs[idx];
				
				/* This is a special kind of handling for the hair range of boys */
				if (idx == 1)
				{
					// Without an NPCMovement component slot 1 gets no item at all.
					if (gameObject.GetComponent<NPCMovement>() != null)
					{
						if (gameObject.GetComponent<NPCMovement>().gender == NPCMovement.Gender.Male)
						{
							List <int> clothingSetList = Parse(clothingSet);
				
							// The used pool resets once it covers every choice, or when it is
							// empty and BF has no relationship status.
							if (BFManager.Instance.usedHairStyles.Count >= clothingSetList.Count || 
								((BFManager.Instance.usedHairStyles.Count == 0) && !BFManager.Instance.GetRelationshipStatus()))
								BFManager.Instance.ResetAvailableHair();
							
							foreach(int s in BFManager.Instance.usedHairStyles)
							{
								clothingSetList.Remove(s);
							}
							
							int randomHair = ChooseRandom(clothingSetList);
							// A -1 from an exhausted list is still recorded and added here, unlike
							// the other slots.
							BFManager.Instance.usedHairStyles.Add(randomHair);
							chosen.Add(randomHair);
						}
						
						else
						{
							int randomItem = ChooseRandom(clothingSet);
							if (randomItem != -1)
								chosen.Add(randomItem);
						}
					}
				}
				
				/* For every other sliders, it's business as usual */
				
				else
				{
					int randomItem = ChooseRandom(clothingSet);
					if (randomItem != -1)
						chosen.Add(randomItem);
				}
			}
		}

		// Runs before the IDs are handed over, so derived classes can add items to the same list.
		OnFinishedChoosingClothes(chosen);
		
		// With nothing chosen, WearClothes keeps its own clothesIDs.
		if(chosen.Count > 0)
		{
			clothes.clothesIDs = chosen.ToArray();
		}
		
		/*Special purpose codes for shopping mall*/
		CharacterInformation sCharacter = null;
		
		if (SceneRoot.instance.environmentName.Contains("SHOP"))
		{
			SceneRoot.instance.CheckForFollowers();
			sCharacter = SceneRoot.instance.GetFollowerInShop();
		}

        // In a shop a follower's appearance replaces the random choice entirely and gets a
        // follower icon.
        if (sCharacter != null)
        {
            clothes.skinToneID = sCharacter.WearingClothes.skinToneID;
            clothes.hairColorID = sCharacter.WearingClothes.hairColorID;
            clothes.lipColorID = sCharacter.WearingClothes.lipColorID;
            clothes.eyeColor = sCharacter.WearingClothes.eyeColor;

            clothes.clothesIDs = sCharacter.WearingClothes.equippedItems;


            Object preloadIcon = Resources.Load("GUI/FollowerIcon");
            if (preloadIcon != null)
            {
                GameObject newIcon = Instantiate(preloadIcon, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
                Tools.ChangeParent(newIcon, gameObject, false);
                FollowerIconOffset.SetIconType(newIcon, sCharacter.Sns, sCharacter.UId);
            }
        }

		// Removed after one run so choices are never rerolled; WearClothes equips them on its next
		// Update.
		DestroyImmediate(this);
	}

	/// <summary>
	/// Generic callback after we've chosen the random clothes.  Allows derived classes to choose
	/// additional clothes.
	/// </summary>
	/// <param name="clothes"></param>
	protected virtual void OnFinishedChoosingClothes(List<int> clothes)
	{
	}
}
