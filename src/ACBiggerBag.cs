/*
 * Sets up a five-stage achievement with thresholds from 50 to 900. OnAdvance adds to a running
 * total. On an exact threshold hit it shows a popup, grants any gift item, reports the stage's
 * achievement ID and moves on. The description is fixed here and never changes with the stage.
 */
using UnityEngine;

[AddComponentMenu("Achievement/Fashionista")] // Path in the component menu
public class ACBiggerBag : Achievement
{
	
	protected override void Start()
	{
		mShortName = "ACHIEVEMENT_05_TITLE";
		mDescription = "ACHIEVEMENT_05_DESCRIPTION";
		
		// How many times must the event be called
		stages[0] = 50;
		stages[1] = 100;
		stages[2] = 250;
		stages[3] = 500;
		stages[4] = 900;
		
		giftIDs = new int[]{ 13039 };
		stagesWithGifts = new int[]{ 1 }; // Give an item at goal 1
		achievementIDs = new int[]{ 20, 21, 22, 23, 24 }; // Cowgirl chaps
		BITrackingNameIndex = 4;
		base.Start();
	}
	
	protected override bool OnAdvance(int amount)
	{
		mProgress += amount;
		gift = null;
		if (mCurrentGoal < stages.Length && mProgress == stages[mCurrentGoal]) // we've reached our goal
		{
			// Only stage index 1, reached at a total of 100, matches stagesWithGifts and loads the
			// gift.
			if (mCurrentGoal == stagesWithGifts[ mCurrentGift ])
			{
				if (Database.Instance)
				{
					gift = Database.Instance.GetItem(giftIDs[mCurrentGift]);
				}
				if (gift != null) Debug.Log(gift.itemID + ", " + gift.name + ", " + gift.group);
			}
	
			if (gift != null)
			{
				ShowCompletionGiftPopUp();
				if (PlayerClothes.Instance && !PlayerClothes.Instance.HasUnlocked(gift.itemID))
				{
					PlayerClothes.Instance.Unlock(gift.itemID);
				}
				if (mCurrentGift < giftIDs.Length - 1)
				{
					mCurrentGift++;
				}
			}
			else
			{
				ShowCompletionPopUp();
			}
			// The ID is read before mCurrentGoal is incremented, so each stage reports its own
			// entry.
			SocialPlugin.SNS_GotAchievement(achievementIDs[mCurrentGoal]);
			Achievement.UnlockedLanvoNoList.Add(achievementIDs[mCurrentGoal].ToString());
			mCurrentGoal++;
			return true;
		}
		
		return false;
	}
}
