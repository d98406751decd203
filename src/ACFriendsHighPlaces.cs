/*
 * Adds each amount to mProgress and completes a stage only when the total equals
 * stages[mCurrentGoal] (1, 3, 5, 7, 9). Each completion reports IDs 15 to 19 in turn and refreshes
 * the description key.
 */
using UnityEngine;

[AddComponentMenu("Achievement/Fashionista")]
public class ACFriendsHighPlaces : Achievement
{
	protected override void Start()
	{
		mShortName			= "ACHIEVEMENT_04_TITLE";
		SetAchievementDescription();
		stages[0]			= 1;
		stages[1]			= 3;
		stages[2]			= 5;
		stages[3]			= 7;
		stages[4]			= 9;
		giftIDs				= new int[] { 2106 };
		stagesWithGifts		= new int[] { 2 };
		achievementIDs 		= new int[] {15,16,17,18,19};
		BITrackingNameIndex = 3;
		
		base.Start();
	}
	
	protected override bool OnAdvance (int amount)
	{
		mProgress += amount;
		gift = null;
		if (mCurrentGoal < stages.Length && mProgress == stages[mCurrentGoal])
		{
			// Only stage 2 carries a gift (2106). mCurrentGift stays 0 because giftIDs has one
			// entry, and later stages never equal 2 again, so they get the plain pop-up.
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
	/// The singular key is used while the next target is the first stage, which requires 1.
	/// </summary>
	private void SetAchievementDescription()
	{
		if(mCurrentGoal == 0)mDescription = "ACHIEVEMENT_04_DESCRIPTION_SINGULAR";
		else mDescription = "ACHIEVEMENT_04_DESCRIPTION";
	}
}
