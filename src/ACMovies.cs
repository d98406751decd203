/*
 * Completes stages 1, 5, 10, 25 and 50 when the running total in mProgress lands exactly on the
 * current one. Each completion reports the next of IDs 65 to 69, and the description key switches
 * after the first stage.
 */
using UnityEngine;

[AddComponentMenu("Achievement/Fashionista")]
public class ACMovies : Achievement
{
	protected override void Start()
	{
		mShortName			= "ACHIEVEMENT_14_TITLE";
		SetAchievementDescription();
		stages[0]			= 1;
		stages[1]			= 5;
		stages[2]			= 10;
		stages[3]			= 25;
		stages[4]			= 50;
		giftIDs				= new int[] { 6199 };
		stagesWithGifts		= new int[] { 1 };
		achievementIDs 		= new int[] {65,66,67,68,69};
		BITrackingNameIndex = 13;
		base.Start();
	}
	
	protected override bool OnAdvance (int amount)
	{
		mProgress += amount;
		gift = null;
		if (mCurrentGoal < stages.Length && mProgress == stages[mCurrentGoal])
		{

			// Only stage 1 (a total of 5) brings gift 6199. With a single gift, mCurrentGift never
			// moves, and no later stage index equals 1.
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
            // Called after the increment so that the key matches the new goal.
            SetAchievementDescription();
			return true;
		}
	
		return false;
    }
	
	/// <summary>
	/// While mCurrentGoal is 0 the next requirement is 1, so the singular key is chosen.
	/// </summary>
	private void SetAchievementDescription()
	{
		if(mCurrentGoal == 0)mDescription = "ACHIEVEMENT_14_DESCRIPTION_SINGULAR";
		else mDescription = "ACHIEVEMENT_14_DESCRIPTION";
	}
}
