/*
 * Keeps four task flags in mProgress using the bits {1, 2, 4, 8}, and OnAdvance takes a task
 * index. A repeat of an already flagged task returns false at once. A new task advances
 * ACCatchEmAll by one and sets its bit; once all four bits are set, it unlocks gift 1035 when
 * found and reports achievement 90.
 */
using UnityEngine;

[AddComponentMenu("Achievement/Fashionista")]
public class ACLoveHungry : Achievement
{
	protected override void Start()
	{
		mShortName			= "ACHIEVEMENT_22_TITLE";
		mDescription		= "ACHIEVEMENT_22_DESCRIPTION";
		stages				= new int[] { 1, 2, 4, 8 };
		giftIDs				= new int[] { 1035 };
		
		if(Database.Instance)
			gift = Database.Instance.GetItem(giftIDs[mCurrentGift]);
		
		achievementIDs		= new int[] { 90 };
		BITrackingNameIndex = 21;
		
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
		// Because of this early return, the completion check below runs only on a call that sets a
		// new bit.
		if ((mProgress & stages[amount]) == 0)
			Achievement.Advance<ACCatchEmAll>(1);
		else
			return false;
		
		mProgress |= stages[amount];
		
		if (CountPositiveBits(mProgress) == stages.Length)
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
	/// Counts only the bits listed in stages; mask 7 gives 3.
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
