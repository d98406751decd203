/*
 * Tracks four task flags in mProgress with the bits {1, 2, 4, 8}, and OnAdvance takes a task
 * index. When that flag is new, it advances ACCatchEmAll by one and sets the flag. On the call
 * that sets the fourth flag, it unlocks gift 9001 when found and reports achievement 91.
 */
using UnityEngine;

[AddComponentMenu("Achievement/Fashionista")]
public class ACPlayToWin : Achievement
{
	protected override void Start()
	{
		mShortName			= "ACHIEVEMENT_25_TITLE";
		mDescription		= "ACHIEVEMENT_25_DESCRIPTION";
		stages				= new int[] { 1, 2, 4, 8 };
		giftIDs				= new int[] { 9001 };
		
		if(Database.Instance)
			gift = Database.Instance.GetItem(giftIDs[mCurrentGift]);
		
		achievementIDs		= new int[] { 91 };
		BITrackingNameIndex = 24;

		base.Start();
	}
	
	public override int earnedRibbons	{ get { return stages != null ? CountPositiveBits(mProgress) : 0; } }
	public override float percentToNextRibbon
	{
		get
		{
			if (stages == null || stages.Length == 0)return 0f;
			return (float)CountPositiveBits(mProgress)/(float)stages.Length;
		}
	}
	
	protected override bool OnAdvance (int amount)
	{
		// amount indexes stages, so only 0 to 3 are valid; for example, amount 3 checks bit 8.
		bool isNewBit = (mProgress & stages[amount]) == 0;
		if (isNewBit)
			Achievement.Advance<ACCatchEmAll>(1);
		
		mProgress |= stages[amount];
		
		// Requiring a new bit keeps repeat calls after completion from granting the reward again.
		if (isNewBit && CountPositiveBits(mProgress) == stages.Length)
		{
			if(Database.Instance)
				gift = Database.Instance.GetItem(giftIDs[mCurrentGift]);
			
			if(gift != null)
			{
				ShowCompletionGiftPopUp();
				
				if(PlayerClothes.Instance != null && !PlayerClothes.Instance.HasUnlocked(gift.itemID))
				{	
					PlayerClothes.Instance.Unlock(gift.itemID);
				}	
				
				if (mCurrentGift < giftIDs.Length - 1)
					++mCurrentGift;
			}
			
            SocialPlugin.SNS_GotAchievement(achievementIDs[0]);
			Achievement.UnlockedLanvoNoList.Add(achievementIDs[0].ToString());
			return true;
		}
	
		return false;
    }
	
	/// <summary>
	/// Ignores bits not in stages; mask 13 gives 3.
	/// </summary>
	private int CountPositiveBits (int mask)
	{
		int count = 0;
		
		for (int i = 0; i < stages.Length; ++i)
		{
			if ((mask & stages[i]) != 0) ++count;
		}
		
		return count;
	}	
}
