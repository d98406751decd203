using UnityEngine;

[AddComponentMenu("Achievement/Fashionista")]
public class ACShopaholic : Achievement
{
	protected override void Start ()
	{
		mShortName = "ACHIEVEMENT_06_TITLE";
		mDescription = "ACHIEVEMENT_06_DESCRIPTION" ;
		stages[0] = 1000;
		stages[1] = 2500  ;
		stages[2] = 5000  ;
		stages[3] = 10000 ;
		stages[4] = 25000 ;
		
		// biên mới, 2 biến này phải có số phần tử bằng nhau theo vị trí
		giftIDs 		= new int [] {13040		, 7060 	};	// unlock bell top 	, unlock bootcut jeans
		// Gifts arrive at goals 0 and 2; stagesWithGifts must list goal indexes in ascending
		// order, matching giftIDs position by position.
		stagesWithGifts	= new int [] {  0		, 2		};	// Mang flag dau vao goals, xac dinh level achieve moi nhat nhan quƠ	
		
		achievementIDs		= new int[] {25, 26, 27, 28, 29 };
		BITrackingNameIndex	= 5;
		base.Start();
	}

	/// <summary>
	/// Unlike the exact-match goals, this uses &gt;=, so a large purchase that skips past a
	/// threshold still completes the current goal, but only one goal per call.
	/// </summary>
	protected override bool OnAdvance (int amount)
	{
		mProgress += amount;
		gift = null;
		if (mCurrentGoal < stages.Length && mProgress >= stages[mCurrentGoal])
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
			
			SocialPlugin.SNS_GotAchievement(achievementIDs[mCurrentGoal]);
			// for gause log of live publish feed 
			Achievement.UnlockedLanvoNoList.Add(achievementIDs[mCurrentGoal].ToString());
			mCurrentGoal++;
			return true;
		}
		return false;
	}
}
