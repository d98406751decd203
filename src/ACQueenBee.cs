/*
 * Adds each amount to mProgress and completes the current stage when the total equals 50, 100,
 * 250, 500 or 1000, reporting IDs 5 to 9 in turn.
 */
using UnityEngine;

[AddComponentMenu("Achievement/Fashionista")]
public class ACQueenBee : Achievement
{
	protected override void Start()
	{
		mShortName			= "ACHIEVEMENT_02_TITLE";
		mDescription		= "ACHIEVEMENT_02_DESCRIPTION";
		stages[0]			= 50;
		stages[1]			= 100;
		stages[2]			= 250;
		stages[3]			= 500;
		stages[4]			= 1000;
		giftIDs 			= new int[] {7058, 7054, 1037};
		stagesWithGifts 	= new int[] {0,2,4};
		achievementIDs		= new int[] {5,6,7,8,9};
		BITrackingNameIndex = 1;

		base.Start();
	}
	
	protected override bool OnAdvance (int amount)
	{
		mProgress += amount;
		gift = null;
		if (mCurrentGoal < stages.Length && mProgress == stages[mCurrentGoal])
		{
			// Gifts fall on stages 0, 2 and 4 (7058, 7054, 1037). For example, a total of 49 plus
			// 1 reaches 50; stage 0 matches stagesWithGifts[0], and mCurrentGift then moves to 1.
			if(mCurrentGoal == stagesWithGifts[mCurrentGift])
			{
				if(Database.Instance)
					gift = Database.Instance.GetItem(giftIDs[mCurrentGift]);
				
				if (gift != null) Debug.Log(gift.itemID + ", " + gift.name + ", " + gift.group);
			}
			
			if (gift != null)
			{
				ShowCompletionGiftPopUp();
				
				// Skips the unlock when the item is already owned.
				if(PlayerClothes.Instance != null && !PlayerClothes.Instance.HasUnlocked(gift.itemID))
				{	
					PlayerClothes.Instance.Unlock(gift.itemID);
				}	
				
				if (mCurrentGift < giftIDs.Length - 1)
					++mCurrentGift;
			}
			else
			{
				ShowCompletionPopUp();
			}
			
            SocialPlugin.SNS_GotAchievement(achievementIDs[mCurrentGoal]);
			Achievement.UnlockedLanvoNoList.Add(achievementIDs[mCurrentGoal].ToString());
            mCurrentGoal++;
			return true;
		}
	
		return false;
    }
}
