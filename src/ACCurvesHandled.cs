/*
 * Tracks a four-part achievement as a bit mask, with each task owning one bit of mProgress taken
 * from stages {1, 2, 4, 8}. OnAdvance receives a task index and sets that task's bit. The first
 * time a bit appears it also advances ACCatchEmAll by one. On the fourth distinct bit it unlocks
 * the gift item through PlayerClothes, reports achievement 87 and adds it to UnlockedLanvoNoList.
 */
using UnityEngine;

[AddComponentMenu("Achievement/Fashionista")]
public class ACCurvesHandled : Achievement
{
	protected override void Start()
	{
		mShortName			= "ACHIEVEMENT_23_TITLE";
		mDescription		= "ACHIEVEMENT_23_DESCRIPTION";
		stages				= new int[] { 1, 2, 4, 8 };
		giftIDs				= new int[] { 2108 };
		
		if(Database.Instance)
			gift = Database.Instance.GetItem(giftIDs[mCurrentGift]);
		
		achievementIDs		= new int[] { 87 };
		BITrackingNameIndex = 22;
		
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
		// amount is an index into stages, so only 0 to 3 are valid; for example, amount 2 tests
		// bit 4.
		bool newBit = (mProgress & stages[amount]) == 0;
		if (newBit)
			Achievement.Advance<ACCatchEmAll>(1);
		
		mProgress |= stages[amount];
		
		// Completion needs all four bits and a newly set one, so repeating a task already done
		// never reaches this branch again.
		if (newBit && CountPositiveBits(mProgress) == stages.Length)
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
	/// Counts only the bits that appear in stages and ignores any other bits in mask; mask 11
	/// (1+2+8) gives 3.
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
