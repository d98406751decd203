/*
 * Tracks five threshold stages for a value that is passed whole to OnAdvance, keeping one flag bit
 * per stage in mProgress (styleStages 1 to 16). OnAdvance scans from the highest stage down and
 * handles each stage the value has reached but not yet flagged: it reports the stage, shows a gift
 * or plain pop-up, then sets the flag. earnedRibbons, percentToNextRibbon and NextRequirement all
 * read those flags. PostTimeline posts the description filled with the threshold at mCurrentGoal.
 */
using UnityEngine;

[AddComponentMenu("Achievement/Fashionista")]
public class ACDressThePart : Achievement
{
	private int[] styleStages = new int[] { 1, 2, 4, 8, 16 };
	
	protected override void Start()
	{
		mShortName			= "ACHIEVEMENT_11_TITLE";
		mDescription		= "ACHIEVEMENT_11_DESCRIPTION";
		stages				= new int[] { 50, 100, 250, 350, 500 };
		stagesWithGifts		= new int[1];
		giftIDs				= new int[] { 6194 };
		achievementIDs 		= new int[] {50,51,52,53,54};
		BITrackingNameIndex = 10;
		
		base.Start();
	}
	
	public override int earnedRibbons	{ get { return stages != null ? CountPositiveBits(mProgress) : 0; } }
	public override float percentToNextRibbon
	{
		get
		{
			if (styleStages == null || styleStages.Length == 0)return 0f;
			
			// Returns a value from 0 to 1, for example 2 of 5 stages gives 0.4.
			float mProgressPercent = (float)CountPositiveBits(mProgress)/(float)styleStages.Length;		
					
			return mProgressPercent;
		}
	}
	/// <summary>
	/// Picks the stage after the highest flagged one, capped at the last stage. With flags 1, 2 and
	/// 4 set it returns stages[3], which is 350; with no flags set it returns 50.
	/// </summary>
	public override int NextRequirement()
	{
		int nextRequirementStage = 0;
		for(int i = 0; i < stages.Length; i++)
		{
			if((mProgress & styleStages[i]) == styleStages[i])
			{
				nextRequirementStage = i+1;
				
				if( nextRequirementStage >= stages.Length)
					nextRequirementStage = stages.Length -1;
			}
			
		}
		return stages[nextRequirementStage];	
	}
	
	
	protected override void PostTimeline()
	{
		string description = string.Format(LocalizationText.GetText(mDescription, true),
			LocalizationText.GetFormattedNumber(stages[mCurrentGoal],false,false));
		
		OpengraphManager.PostTimeline(
			OpengraphManager.Types.Achievement,
			new string[]{LocalizationText.GetText(mShortName, true), description, GetType().ToString()}
		);
		
	}
	
	/// <summary>
	/// Example: amount 260 with no flags reports stages 2, 1 and 0 in that order. Only stage 0
	/// matches stagesWithGifts, whose single entry is zero, so only stage 0 brings gift 6194 when
	/// found. mProgress ends at 7 and mCurrentGoal is left at 0.
	/// </summary>
	protected override bool OnAdvance (int amount)
	{
		gift = null;
		
		if (amount >= stages[0])
		{
			for (int i = stages.Length - 1; i >= 0; --i)
			{
				if (amount >= stages[i])
				{
					if ((mProgress & styleStages[i]) != styleStages[i])
					{
						// temp achievements fix
		            	SocialPlugin.SNS_GotAchievement(achievementIDs[i]);
						Achievement.UnlockedLanvoNoList.Add(achievementIDs[i].ToString());
						mCurrentGoal = i;
						
						if(i == stagesWithGifts[mCurrentGift])
						{
							if(Database.Instance)
								gift = Database.Instance.GetItem(giftIDs[mCurrentGift]);
						}
						
						if ((mProgress & styleStages[mCurrentGoal]) == styleStages[mCurrentGoal])
						{
							continue;
						}
						
						if (gift != null && mCurrentGift != giftIDs.Length)
						{
							ShowCompletionGiftPopUp();
							
							if(PlayerClothes.Instance != null && !PlayerClothes.Instance.HasUnlocked(gift.itemID))
							{
								PlayerClothes.Instance.Unlock(gift.itemID);
							}
							
							if (mCurrentGift < giftIDs.Length - 1)
								++mCurrentGift;
						}
						else
						{
							ShowCompletionPopUp();
						}
						
						mProgress |= styleStages[mCurrentGoal];
					}
				}
			}
			
			// Returns true whenever amount reaches the first threshold, even if every reached
			// stage was already flagged.
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Counts the set bits across all 32 positions of mask.
	/// </summary>
	private static int CountPositiveBits (int mask)
	{
		int count = 0;
	
		for (int i = 0; i < 32; ++i)
		{
			if ((mask & (1 << i)) != 0) ++count;
		}
		
		return count;
	}
	
	private void SetAchievementDescription()
	{
		if (mCurrentGoal == 0)mDescription = "ACHIEVEMENT_11_DESCRIPTION_SINGULAR";
		else mDescription = "ACHIEVEMENT_11_DESCRIPTION";
	}
}
