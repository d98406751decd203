/*
 * Adds each amount to the running total in mProgress and fires a stage each time the total lands
 * exactly on stages[mCurrentGoal] (1, 5, 10, 25, 50). If the stage's index is the next entry of
 * stagesWithGifts, it shows a gift pop-up and unlocks the item; otherwise it shows a plain pop-up.
 * It then reports that stage's ID and moves mCurrentGoal on.
 */
using UnityEngine;

[AddComponentMenu("Achievement/Fashionista")]
public class ACFinestOnly : Achievement
{
	protected override void Start()
	{
		mShortName			= "ACHIEVEMENT_13_TITLE";
		SetAchievementDescription();
		stages[0]			= 1;
		stages[1]			= 5;
		stages[2]			= 10;
		stages[3]			= 25;
		stages[4]			= 50;
		giftIDs				= new int[] { 6197, 1040 };
		stagesWithGifts		= new int[] { 2,4 };
		achievementIDs	 	= new int[] {60,61,62,63,64};		
		BITrackingNameIndex = 12;
		
		base.Start();
	}
	
	protected override bool OnAdvance (int amount)
	{
		mProgress += amount;
		gift = null;
		if (mCurrentGoal < stages.Length && mProgress == stages[mCurrentGoal])
		{
			// mCurrentGift only advances after a gift, so stage 2 brings 6197, stage 4 brings
			// 1040, and no other stage brings a gift.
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
            SetAchievementDescription();
			return true;
		}
	
		return false;
    }
	
	/// <summary>
	/// The singular key is used only while the next goal is the first stage, whose requirement is
	/// 1.
	/// </summary>
	private void SetAchievementDescription()
	{
		if(mCurrentGoal == 0)mDescription = "ACHIEVEMENT_13_DESCRIPTION_SINGULAR";
		else mDescription = "ACHIEVEMENT_13_DESCRIPTION";
	}
}
