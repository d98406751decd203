/*
 * Defines a five-stage achievement. Start fills in the thresholds, gift tables and description
 * before calling base.Start. Each OnAdvance adds to a running total. When the total lands on the
 * current threshold, it shows a popup, unlocks any gift clothing, reports that stage's achievement
 * ID and moves on to the next stage.
 */
using UnityEngine;

[AddComponentMenu("Achievement/Fashionista")] // Path in the component menu
public class ACBackstagePass : Achievement
{
	
	protected override void Start()
	{
		mShortName = "ACHIEVEMENT_17_TITLE";
		SetAchievementDescription();
		
		// How many times must the event be called
		stages[0] = 1;
		stages[1] = 5;
		stages[2] = 10;
		stages[3] = 25;
		stages[4] = 50;
		
		giftIDs = new int[]{ 11074 };// EyeLashes
		stagesWithGifts = new int[]{ 3 }; // Give an item at goal 3
		achievementIDs = new int[]{ 80, 81, 82, 83, 84 };// EyeLashes
		BITrackingNameIndex = 16;
		base.Start();
	}
	
	protected override bool OnAdvance(int amount)
	{
		mProgress += amount;
		gift = null;
		// A stage completes only when the total equals its threshold exactly. Counting by ones,
		// the 25th call matches stages[3], and since index 3 is in stagesWithGifts the gift is
		// looked up.
		if (mCurrentGoal < stages.Length && mProgress == stages[mCurrentGoal]) // we've reached our goal
		{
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
				// With one gift entry this guard is false, so mCurrentGift stays 0.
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
	/// Uses the singular key until the first stage is won; OnAdvance calls it after incrementing
	/// mCurrentGoal.
	/// </summary>
	void SetAchievementDescription()
	{
		if (mCurrentGoal == 0)
		{
			mDescription = "ACHIEVEMENT_17_DESCRIPTION_SINGULAR";
		}
		else
		{
			mDescription = "ACHIEVEMENT_17_DESCRIPTION";
		}
	}
}
