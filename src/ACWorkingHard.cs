using UnityEngine;

[AddComponentMenu("Achievement/Fashionista")]
public class ACWorkingHard : Achievement
{
	protected override void Start ()
	{
		mShortName = "ACHIEVEMENT_27_TITLE";
		SetAchievementDescription();
		
		stages[0] = 1;
		stages[1] = 5;
		stages[2] = 10;
		stages[3] = 15;
		stages[4] = 21;
		
		// biên mới, 2 biến này phải có số phần tử bằng nhau theo vị trí
		giftIDs 		= new int [] {1038, 11076 };	// unlock super_skinnies, unlock judging_table
		// Gifts come at goals 0 and 2; keep this array aligned with giftIDs.
		stagesWithGifts	= new int [] {0	, 2	};	// Mang flag dau vao goals, xac dinh level achieve moi nhat nhan quƠ	
		
		achievementIDs		= new int[] {95, 96, 97, 98, 99 };
		BITrackingNameIndex	= 26;
		base.Start();
	}

	/// <summary>
	/// Counts up one at a time: the exact match means amount must step through 1, 5, 10, 15 and 21
	/// without skipping.
	/// </summary>
	protected override bool OnAdvance (int amount)
	{
		mProgress += amount;
		gift = null;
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
			
			SocialPlugin.SNS_GotAchievement(achievementIDs[mCurrentGoal]);
			// for gause log of live publish feed 
			Achievement.UnlockedLanvoNoList.Add(achievementIDs[mCurrentGoal].ToString());
			mCurrentGoal++;
			// Runs after mCurrentGoal++, so the text moves to the plural form once the first goal
			// is done.
			SetAchievementDescription();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Goal 0 needs a single occurrence, so it gets the singular wording.
	/// </summary>
	void SetAchievementDescription()
	{
		if(mCurrentGoal == 0)
		{
			mDescription = "ACHIEVEMENT_27_DESCRIPTION_SINGULAR";
		}else{
			mDescription = "ACHIEVEMENT_27_DESCRIPTION";	
		}		
	}
}
