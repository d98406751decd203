/*
 * Adds each amount to mProgress and completes stage mCurrentGoal when the total equals 10, 25, 50,
 * 100 or 250 in turn, reporting IDs 35 to 39.
 */
using UnityEngine;

[AddComponentMenu("Achievement/Fashionista")]
public class ACGossipGirl : Achievement
{
	protected override void Start()
	{
		mShortName			= "ACHIEVEMENT_08_TITLE";
		mDescription		= "ACHIEVEMENT_08_DESCRIPTION";
		stages[0]			= 10;
		stages[1]			= 25;
		stages[2]			= 50;
		stages[3]			= 100;
		stages[4]			= 250;
		giftIDs 			= new int[] {6191, 7056, 1039};
		stagesWithGifts 	= new int[] {0,1,2};
		achievementIDs 		= new int[] {35,36,37,38,39};
		BITrackingNameIndex = 7;
		base.Start();
	}
	
	protected override bool OnAdvance (int amount)
	{
		mProgress += amount;
		// Cleared on each call so that a gift from an earlier stage is not shown again.
		gift = null;
		if (mCurrentGoal < stages.Length && mProgress == stages[mCurrentGoal])
		{

			// Stages 0, 1 and 2 each bring the next gift (6191, 7056, 1039). mCurrentGift then
			// stays at 2, so stages 3 and 4 show the plain pop-up.
			if(mCurrentGoal == stagesWithGifts[mCurrentGift])
			{
				if(Database.Instance)
					gift = Database.Instance.GetItem(giftIDs[mCurrentGift]);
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
