/*
 * Defines a one-stage achievement completed at a total of exactly 32, which awards a single
 * clothing gift. Start replaces stages with a one-element array and looks up the gift once.
 * OnAdvance repeats the threshold check. After the single stage, mCurrentGoal becomes 1 and the
 * bounds guard stops any further completion.
 */
using UnityEngine;

[AddComponentMenu("Achievement/Fashionista")] // Path in the component menu
public class ACCatchEmAll : Achievement
{
	
	protected override void Start()
	{
		mShortName = "ACHIEVEMENT_26_TITLE";
		mDescription = "ACHIEVEMENT_26_DESCRIPTION";
		
		// How many times must the event be called
		stages = new int[1]{ 32 };
		// A fresh int[1] holds 0, so the only stage, index 0, is the gifted one.
		stagesWithGifts = new int[1];
		giftIDs = new int[]{ 6195 };// Flame crown
		if (Database.Instance)
		{
			gift = Database.Instance.GetItem(giftIDs[mCurrentGift]);
		}
		achievementIDs = new int[]{ 93 }; // Flame crown
		BITrackingNameIndex = 25;
		base.Start();
	}
	
	protected override bool OnAdvance(int amount)
	{
		mProgress += amount;
		// Clears the gift loaded in Start, so the lookup below decides the popup.
		gift = null;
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
	
			// No plain-popup branch: if the gift lookup fails, no popup is shown.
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
			// Index 0 is used directly because there is only one achievement ID.
			SocialPlugin.SNS_GotAchievement(achievementIDs[0]);
			Achievement.UnlockedLanvoNoList.Add(achievementIDs[0].ToString());
			mCurrentGoal++;
			return true;
		}
		
		return false;
	}
}
