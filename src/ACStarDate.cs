/*
 * Treats the achievement as four one-time parts held as bits in mProgress. The first hit on each
 * part also feeds ACCatchEmAll, and completing all four unlocks the lipstick gift and reports the
 * single achievement ID.
 */
using UnityEngine;

[AddComponentMenu("Achievement/Fashionista")]
public class ACStarDate : Achievement
{
	protected override void Start ()
	{
		mShortName = "ACHIEVEMENT_18_TITLE";
		mDescription = "ACHIEVEMENT_18_DESCRIPTION";
		// The values are powers of two, so OR-ing them into mProgress never mixes two parts.
		stages = new int[]{ 1 , 2, 4, 8 };

		giftIDs = new int[]{2107};// lip stick
		achievementIDs			= new int[] {85};
		if(Database.Instance)
		{
			gift = Database.Instance.GetItem(giftIDs[mCurrentGift]);
		}
		
		BITrackingNameIndex	= 17;
		base.Start();
	}
	
	public override int earnedRibbons {
		get {
			return stages == null ? 0 : CountPositiveBits(mProgress);
		}
	}
	
	public override float percentToNextRibbon {
		get {
			// For example, three parts done (mask 7) gives 3 / 4 = 0.75.
			return stages == null || stages.Length == 0 ? 0f : (float)CountPositiveBits(mProgress) / stages.Length;
		}
	}
	
	protected override bool OnAdvance (int amount)
	{
		// Repeating a part returns false before any state changes, so ACCatchEmAll counts each
		// part only once.
		if ((mProgress & stages[amount]) == 0) 
		{
			 //add stamp cho achievement Catching up
			Achievement.Advance<ACCatchEmAll>(1);
		}
		else
		{
			return false;
		}
		
		mProgress |= stages[amount];
		
		// nếu mask hiện tại bằng mask Completion
		if (CountPositiveBits(mProgress) == stages.Length)
		{
			if(Database.Instance)
			{
				gift = Database.Instance.GetItem(giftIDs[mCurrentGift]);
			}
			
			if(gift != null) {
				ShowCompletionGiftPopUp();

				if (PlayerClothes.Instance && !PlayerClothes.Instance.HasUnlocked(gift.itemID))
				{
					PlayerClothes.Instance.Unlock(gift.itemID);
				}
				
				// nếu vẫn còn gift để dành
				if(mCurrentGift < giftIDs.Length -1)
				{
					mCurrentGift++;
				}		
			}
			
			// Only one achievement ID exists here, so index 0 is reported regardless of which part
			// finished last.
			SocialPlugin.SNS_GotAchievement(achievementIDs[0]);
			// for gause log of live publish feed 
			Achievement.UnlockedLanvoNoList.Add(achievementIDs[0].ToString());
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Tests each stage bit against mask; mask 10 (2 and 8) yields 2.
	/// </summary>
	private int CountPositiveBits(int mask)
	{
		int result = 0 ;
		for (int i = 0 ; i<stages.Length ; ++i) {
			if ((mask & stages[i]) != 0) result ++;
		}
		return result;
	}
}
