/*
 * Adds each amount to mProgress and completes the current stage when the total equals 10, 100,
 * 500, 1000 or 2500, reporting IDs 30 to 34 in order.
 */
using UnityEngine;

[AddComponentMenu("Achievement/Fashionista")]
public class ACSearchRacks : Achievement
{
	protected override void Start()
	{
		mShortName			= "ACHIEVEMENT_07_TITLE";
		mDescription		= "ACHIEVEMENT_07_DESCRIPTION";
		stages[0]			= 10;
		stages[1]			= 100;
		stages[2]			= 500;
		stages[3]			= 1000;
		stages[4]			= 2500;
		giftIDs				= new int[] { 13041, 11077 };
		stagesWithGifts		= new int[] { 0, 1 };
		achievementIDs 		= new int[] {30,31,32,33,34};
		BITrackingNameIndex = 6;
		base.Start();
	}
	
	protected override bool OnAdvance (int amount)
	{
		mProgress += amount;
		gift = null;
		// The total must land exactly on a threshold; once stage 0 is done, a total of 95 plus 5
		// gives 100, matching stages[1].
		if (mCurrentGoal < stages.Length && mProgress == stages[mCurrentGoal])
		{
			// Stage 0 gives 13041 and stage 1 gives 11077. mCurrentGift then stays at 1, so stages
			// 2 to 4 show the plain pop-up.
			if(mCurrentGoal == stagesWithGifts[mCurrentGift])
			{
				if(Database.Instance)
					gift = Database.Instance.GetItem(giftIDs[mCurrentGift]);
				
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
