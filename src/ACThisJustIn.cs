using UnityEngine;

[AddComponentMenu("Achievement/Fashionista")]
public class ACThisJustIn : Achievement
{
	protected override void Start ()
	{
		mShortName = "ACHIEVEMENT_20_TITLE";
		mDescription = "ACHIEVEMENT_20_DESCRIPTION";
		stages = new int[]{ 1 , 2, 4, 8 };
		giftIDs = new int[]{ 17015 }; // plum
		if(Database.Instance)
		{
			gift = Database.Instance.GetItem(giftIDs[mCurrentGift]);
		}
		
		achievementIDs			= new int[] {88};
		BITrackingNameIndex		= 19;
		base.Start();
	}
	
	public override int earnedRibbons {
		get {
			return stages == null ? 0 : CountPositiveBits(mProgress);
		}
	}
	
	/// <summary>
	/// Fraction of bits collected, for example 2 of 4 gives 0.5.
	/// </summary>
	public override float percentToNextRibbon {
		get {
			return stages == null || stages.Length == 0 ? 0f : (float)CountPositiveBits(mProgress) / stages.Length;
		}
	}
	
	/// <summary>
	/// amount selects which of the four bits to set; the same amount twice changes nothing.
	/// </summary>
	protected override bool OnAdvance (int amount)
	{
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
			
			SocialPlugin.SNS_GotAchievement(achievementIDs[0]);
			// for gause log of live publish feed 
			Achievement.UnlockedLanvoNoList.Add(achievementIDs[0].ToString());
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Bit counter limited to the bits listed in stages, so stray bits in mask are ignored.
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
