/*
 * Drives a five-stage achievement with thresholds 1, 5, 10, 25 and 50 whose gift comes at the very
 * first stage. OnAdvance adds to a running total. On an exact threshold hit it shows a gift or
 * plain popup, reports that stage's achievement ID, increments the stage and switches the
 * description from singular to plural.
 */
using UnityEngine;

[AddComponentMenu("Achievement/Fashionista")] // Path in the component menu
public class ACCatwalk : Achievement
{
	
	protected override void Start()
	{
		mShortName = "ACHIEVEMENT_15_TITLE";
		SetAchievementDescription();
		
		// How many times must the event be called
		stages[0] = 1;
		stages[1] = 5;
		stages[2] = 10;
		stages[3] = 25;
		stages[4] = 50;
		
		giftIDs = new int[]{ 6198 };// Pants
		// A default int[1] is {0}, so the first call with amount 1 reaches stages[0] and earns the
		// gift.
		stagesWithGifts = new int[1]; // Give an item at goal 0
		achievementIDs = new int[]{ 70, 71, 72, 73, 74 };// Pants
		BITrackingNameIndex = 14;
		base.Start();
	}
	
	protected override bool OnAdvance(int amount)
	{
		mProgress += amount;
		gift = null;
		if (mCurrentGoal < stages.Length && mProgress == stages[mCurrentGoal]) // we've reached our goal
		{
			// For stages 1 to 4 mCurrentGoal never equals 0, so gift stays null and the plain
			// popup runs.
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
	/// Singular wording applies only while mCurrentGoal is 0.
	/// </summary>
	void SetAchievementDescription()
	{
		if (mCurrentGoal == 0)
		{
			mDescription = "ACHIEVEMENT_15_DESCRIPTION_SINGULAR";
		}
		else
		{
			mDescription = "ACHIEVEMENT_15_DESCRIPTION";
		}
	}
}
