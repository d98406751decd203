/*
 * Records four separate parts of an achievement as bits in mProgress. Each OnAdvance call picks
 * one part by index, and the first hit on a part also advances ACCatchEmAll. Once all four bits
 * are set, the gift is unlocked and the achievement is reported.
 */
using UnityEngine;

[AddComponentMenu("Achievement/Fashionista")]
public class ACSharpBoys : Achievement
{
	protected override void Start ()
	{
		mShortName = "ACHIEVEMENT_19_TITLE";
		mDescription = "ACHIEVEMENT_19_DESCRIPTION";
		// Each stage is its own bit, so mProgress stores which parts are done, not a running
		// count.
		stages = new int[]{ 1 , 2, 4, 8 };
		giftIDs = new int[]{11072}; // Wardrobe name art
		if(Database.Instance)
		{
			gift = Database.Instance.GetItem(giftIDs[mCurrentGift]);
		}
		
		achievementIDs		= new int[] {86};
		BITrackingNameIndex	= 18;
		base.Start();
	}
	
	public override int earnedRibbons {
		get {
			// For example, mProgress 5 (bits 1 and 4) gives 2 ribbons, and percentToNextRibbon
			// gives 0.5.
			return stages == null ? 0 : CountPositiveBits(mProgress);
		}
	}
	
	public override float percentToNextRibbon {
		get {
			return stages == null || stages.Length == 0 ? 0f : (float)CountPositiveBits(mProgress) / stages.Length;
		}
	}
	
	protected override bool OnAdvance (int amount)
	{
		// amount indexes stages (0 to 3); a part already set returns false and adds nothing to
		// ACCatchEmAll.
		if ((mProgress & stages[amount]) == 0) 
		{
			 //add stamp cho achievement Catching up
			Achievement.Advance<ACCatchEmAll>(1);
		}
		else
		{
			return false;
		}
		
		// The fourth distinct part makes the count equal stages.Length; any later call hits the
		// early return, so completion fires once.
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
			
			SocialPlugin.SNS_GotAchievement(achievementIDs[0]);
			// for gause log of live publish feed 
			Achievement.UnlockedLanvoNoList.Add(achievementIDs[0].ToString());
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Counts how many stage bits are set in mask; other bits are ignored.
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
