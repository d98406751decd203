using UnityEngine;

[AddComponentMenu("Achievement/Fashionista")]
public class ACWithTheBand : Achievement
{
	protected override void Start ()
	{
		mShortName = "ACHIEVEMENT_21_TITLE";
		mDescription = "ACHIEVEMENT_21_DESCRIPTION";
		stages = new int[]{ 1 , 2, 4, 8 };
		
		giftIDs = new int[]{ 7059 }; // stockings
		
		if(Database.Instance)
		{
			gift = Database.Instance.GetItem(giftIDs[mCurrentGift]);
		}
		
		achievementIDs		= new int[] {89};
		BITrackingNameIndex	= 20;
		base.Start();
	}
	
	public override int earnedRibbons {
		get {
			return stages == null ? 0 : CountPositiveBits(mProgress);
		}
	}
	
	/// <summary>
	/// Returns 0 when there are no stages, avoiding a divide by zero.
	/// </summary>
	public override float percentToNextRibbon {
		get {
			return stages == null || stages.Length == 0 ? 0f : (float)CountPositiveBits(mProgress) / stages.Length;
		}
	}
	
	/// <summary>
	/// Collection goal with four bits; amount must be a valid index into stages.
	/// </summary>
	protected override bool OnAdvance (int amount)
	{
		// nếu chưa hoàn thành stage này, thì add thêm 1 vào achievement Catching up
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
	/// Counts set stage bits; mask 6 gives 2.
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
