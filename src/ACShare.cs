using UnityEngine;

[AddComponentMenu("Achievement/Fashionista")]
public class ACShare : Achievement
{
	/// <summary>
	/// Assigns stages by index into an array the base class provides, so it must already hold at
	/// least five entries.
	/// </summary>
	protected override void Start ()
	{
		mShortName = "ACHIEVEMENT_10_TITLE";
		mDescription = "ACHIEVEMENT_10_DESCRIPTION";
		stages[0] = 10 ;
		stages[1] = 25 ;
		stages[2] = 50 ;
		stages[3] = 200;
		stages[4] = 500 ;
		
		// biên mới, 2 biến này phải có số phần tử bằng nhau theo vị trí
		giftIDs 		= new int [] {6193};		// unlock corset
		stagesWithGifts	= new int [1];		// Mang flag dau vao goals, xac dinh level achieve moi nhat nhan quƠ
		
		achievementIDs		= new int[] {45, 46, 47, 48, 49 };
		BITrackingNameIndex	= 9;
		base.Start();
	}

	/// <summary>
	/// Counted goal: progress adds up and a goal fires only when it lands exactly on
	/// stages[mCurrentGoal], so an advance that jumps past a threshold never completes it.
	/// </summary>
	protected override bool OnAdvance (int amount)
	{
		mProgress += amount;
		gift = null;
		// The mCurrentGoal bound stops any further firing once all five stages have been reached.
		if (mCurrentGoal < stages.Length && mProgress == stages[mCurrentGoal])
		{
			// Nếu goal hiện tại =  goal có gift => nhận quà
			if(mCurrentGoal == stagesWithGifts[mCurrentGift] )
			{
				if(Database.Instance) 
				{
					gift = Database.Instance.GetItem(giftIDs[mCurrentGift]);
				}
				if (gift != null) Debug.Log (gift.itemID + ", " + gift.name + ", " + gift.group);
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
			else{
				ShowCompletionPopUp();
			}
			
			// achievementIDs is indexed by goal, so it needs one entry per stage, five here.
			SocialPlugin.SNS_GotAchievement(achievementIDs[mCurrentGoal]);
			// for gause log of live publish feed 
			Achievement.UnlockedLanvoNoList.Add(achievementIDs[mCurrentGoal].ToString());
			mCurrentGoal++;
			return true;
		}
		return false;
	}
}
