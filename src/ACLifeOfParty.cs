/*
 * Adds each amount to mProgress and completes the current stage when the total equals 10, 25, 50,
 * 100 or 250, reporting IDs 0 to 4 in order.
 */
using UnityEngine;

[AddComponentMenu("Achievement/Fashionista")]
public class ACLifeOfParty : Achievement
{
	protected override void Start()
	{
		mShortName			= "ACHIEVEMENT_01_TITLE";
		mDescription		= "ACHIEVEMENT_01_DESCRIPTION";
		stages[0]			= 10;
		stages[1]			= 25;
		stages[2]			= 50;
		stages[3]			= 100;
		stages[4]			= 250;
		giftIDs 			= new int[] {7057, 17016};
		stagesWithGifts 	= new int[] {0,3};
		achievementIDs 		= new int[] {0,1,2,3,4};
		BITrackingNameIndex = 0;
		base.Start();
	}
	
	protected override bool OnAdvance (int amount)
	{
		mProgress += amount;
		gift = null;
		if (mCurrentGoal < stages.Length && mProgress == stages[mCurrentGoal])
		{

			// Stage 0 gives 7057 and moves mCurrentGift to 1. Stage 3 gives 17016, but
			// mCurrentGift stays at 1 because it is the last index, so stage 4 gets the plain
			// pop-up.
			if(mCurrentGoal == stagesWithGifts[mCurrentGift])
			{
				if(Database.Instance)
					gift = Database.Instance.GetItem(giftIDs[mCurrentGift]);
				
				// Logs the fetched item's ID, name and group.
				if (gift != null) Debug.Log(gift.itemID + ", " + gift.name + ", " + gift.group);
			}
			
			if (gift != null)
			{
				ShowCompletionGiftPopUp();
				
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
