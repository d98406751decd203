using UnityEngine;

[AddComponentMenu("Achievement/Fashionista")]
public class ACTopPops : Achievement
{
	protected override void Start ()
	{
		mShortName = "ACHIEVEMENT_12_TITLE";
		mDescription = "ACHIEVEMENT_12_DESCRIPTION";
		stages[0] = 20;
		stages[1] = 30;
		stages[2] = 40;
		stages[3] = 50;
		stages[4] = 60;
		
		// biên mới, 2 biến này phải có số phần tử bằng nhau theo vị trí
		giftIDs 		= new int [] {17017		, 11075 	, 1041 		, 1036};		// unlock green_evita 		, unlock roulette 	, unlock square 		, unlock gladiator_girl
		// One gift for each of the first four goals; stagesWithGifts must stay in step with
		// giftIDs.
		stagesWithGifts	= new int [] {  0		, 1			, 2			, 3};		// Mang flag dau vao goals, xac dinh level achieve moi nhat nhan quƠ
		
		achievementIDs		= new int[] {55, 56, 57, 58, 59 };
		BITrackingNameIndex	= 11;
		base.Start();
	}

	/// <summary>
	/// Progress is replaced, not added: amount is the current absolute value, and a goal fires once
	/// it reaches the next stage, so a level-up that skips a stage still completes it.
	/// </summary>
	protected override bool OnAdvance (int amount)
	{
		mProgress = amount;
		gift = null;
		if (mCurrentGoal < stages.Length && mProgress >= stages[mCurrentGoal])
		{	
			// Nếu goal hiện tại =  goal có gift => nhận quà
			if(mCurrentGift < stagesWithGifts.Length && mCurrentGoal == stagesWithGifts[mCurrentGift] )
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
