/*
 * Drives a five-stage achievement with thresholds 1, 5, 10, 25 and 50. Start sets the tables and
 * the singular description, then calls base.Start. OnAdvance accumulates progress. When the total
 * equals the current threshold, it shows a gift or plain popup, unlocks the gift clothing if
 * needed, reports the stage's achievement ID and updates the description.
 */
using UnityEngine;

[AddComponentMenu("Achievement/Fashionista")] // Path in the component menu
public class ACCamsFlashing : Achievement
{
	protected override void Start()
	{
		mShortName = "ACHIEVEMENT_16_TITLE";
		SetAchievementDescription();
		
		// How many times must the event be called
		stages[0] = 1;
		stages[1] = 5;
		stages[2] = 10;
		stages[3] = 25;
		stages[4] = 50;
		
		giftIDs = new int[]{ 11073 };// Backstage passes
		stagesWithGifts = new int[]{ 2 }; // Give an item at goal 2
		achievementIDs = new int[]{ 75, 76, 77, 78, 79 };// Backstage passes
		BITrackingNameIndex = 15;
		base.Start();
	}
	
	protected override bool OnAdvance(int amount)
	{
		mProgress += amount;
		gift = null;
		if (mCurrentGoal < stages.Length && mProgress == stages[mCurrentGoal]) // we've reached our goal
		{
			// Index 2 in stagesWithGifts means the gift arrives at a total of 10 when counting by
			// ones.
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
				// With one gift entry mCurrentGift never moves past 0.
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
	/// Called again after each completed stage, so the plural key applies from the second stage on.
	/// </summary>
	void SetAchievementDescription()
	{
		if (mCurrentGoal == 0)
		{
			mDescription = "ACHIEVEMENT_16_DESCRIPTION_SINGULAR";
		}
		else
		{
			mDescription = "ACHIEVEMENT_16_DESCRIPTION";
		}
	}
}
