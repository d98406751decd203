/*
 * Runs a five-stage achievement with thresholds 1, 5, 10, 25 and 50 and a single clothing gift.
 * OnAdvance adds the amount. On an exact threshold hit it shows a popup, unlocks the gift if one
 * is due, reports that stage's achievement ID, then advances the stage and refreshes the
 * description.
 */
using UnityEngine;

[AddComponentMenu("Achievement/Fashionista")] // Path in the component menu
public class ACBoyCrazy : Achievement
{
	
	protected override void Start()
	{
		mShortName = "ACHIEVEMENT_03_TITLE";
		SetAchievementDescription();
		
		// How many times must the event be called
		stages[0] = 1;
		stages[1] = 5;
		stages[2] = 10;
		stages[3] = 25;
		stages[4] = 50;
		
		giftIDs = new int[]{ 7055 };// Panties
		stagesWithGifts = new int[]{ 1 };// Give an item at goal 1
		achievementIDs = new int[]{ 10, 11, 12, 13, 14 };// Panties
		BITrackingNameIndex = 2;
		base.Start();
	}
	
	protected override bool OnAdvance(int amount)
	{
		mProgress += amount;
		gift = null;
		if (mCurrentGoal < stages.Length && mProgress == stages[mCurrentGoal]) // we've reached our goal
		{
			// Stage index 1, a total of 5 when counting by ones, is the only gifted stage; no
			// debug log follows this lookup.
			if (mCurrentGoal == stagesWithGifts[ mCurrentGift ])
			{
				if (Database.Instance)
				{
					gift = Database.Instance.GetItem(giftIDs[mCurrentGift]);
				}
			}
	
			if (gift != null)
			{
				ShowCompletionGiftPopUp();
				// The HasUnlocked check skips unlocking an item the player already owns.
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
			SocialPlugin.SNS_GotAchievement(achievementIDs[mCurrentGoal]);
			Achievement.UnlockedLanvoNoList.Add(achievementIDs[mCurrentGoal].ToString());
			mCurrentGoal++;
			SetAchievementDescription();
			return true;
		}
		
		return false;
	}
	/// <summary>
	/// Singular key before the first stage is won, plural key afterwards.
	/// </summary>
	void SetAchievementDescription()
	{
		if (mCurrentGoal == 0)
		{
			mDescription = "ACHIEVEMENT_03_DESCRIPTION_SINGULAR";
		}
		else
		{
			mDescription = "ACHIEVEMENT_03_DESCRIPTION";
		}
	}
}
