/*
 * Records four distinct tasks as bits 1, 2, 4 and 8 of mProgress. Each OnAdvance call names a task
 * by its index. A first-time task also advances ACCatchEmAll by one, and the call that completes
 * the set unlocks gift 9000 when found and reports achievement 92.
 */
using UnityEngine;

[AddComponentMenu("Achievement/Fashionista")]
public class ACPlayingAround : Achievement
{	
	protected override void Start()
	{
		mShortName			= "ACHIEVEMENT_24_TITLE";
		mDescription		= "ACHIEVEMENT_24_DESCRIPTION";
		stages				= new int[] { 1, 2, 4, 8 };
		giftIDs				= new int[] { 9000 };
		
		if(Database.Instance)
			gift = Database.Instance.GetItem(giftIDs[mCurrentGift]);
		
		achievementIDs		= new int[] { 92 };
		BITrackingNameIndex = 23;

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
		// Valid indexes are 0 to 3. For example, with mProgress 5 and amount 1, bit 2 is new and
		// mProgress becomes 7, which is three of four flags.
		bool isNewBit = (mProgress & stages[amount]) == 0;
		if (isNewBit)
			Achievement.Advance<ACCatchEmAll>(1);
		
		mProgress |= stages[amount];
		
		// The isNewBit test keeps repeats of a finished set from granting the reward again.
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
