/*
 * Awards five stages on a value passed whole to OnAdvance (5, 10, 25, 50, 100), keeping one flag
 * per stage in mProgress through followerStages. OnAdvance walks the stages from highest to
 * lowest; for each stage the value has reached but not yet flagged, it reports it, shows a pop-up
 * and sets the flag. earnedRibbons, percentToNextRibbon and NextRequirement read those flags, and
 * PostTimeline posts the threshold at mCurrentGoal.
 */
using UnityEngine;

[AddComponentMenu("Achievement/Fashionista")]
public class ACMsPopular : Achievement
{
	private int[] followerStages = new int[] { 1, 2, 4, 8, 16 };
	
	protected override void Start()
	{
		mShortName			= "ACHIEVEMENT_09_TITLE";
		mDescription		= "ACHIEVEMENT_09_DESCRIPTION";
		stages[0]			= 5;
		stages[1]			= 10;
		stages[2]			= 25;
		stages[3]			= 50;
		stages[4]			= 100;
		giftIDs				= new int[] { 6192 };
		stagesWithGifts		= new int[1];
		achievementIDs 		= new int[] {40,41,42,43,44};
		BITrackingNameIndex = 8;
		base.Start();
	}
	
	public override int earnedRibbons	{ get { return stages != null ? CountPositiveBits(mProgress) : 0; } }
	public override float percentToNextRibbon
	{
		get
		{
			if (followerStages == null || followerStages.Length == 0)return 0f;
			
			// Ranges from 0 to 1; 3 of 5 flags gives 0.6.
			float mProgressPercent = (float)CountPositiveBits(mProgress)/(float)followerStages.Length;		
					
			return mProgressPercent;
		}
	}
	/// <summary>
	/// Returns the threshold after the highest flagged stage, capped at the last. Flags 1 and 2 set
	/// give stages[2], which is 25; all five flags set give 100.
	/// </summary>
	public override int NextRequirement()
	{
		int nextRequirementStage = 0;
		for(int i = 0; i < stages.Length; i++)
		{
			if((mProgress & followerStages[i]) == followerStages[i])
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
		// The formatted number is the threshold of the last stage handled in OnAdvance.
		string description = string.Format(LocalizationText.GetText(mDescription, true),
			LocalizationText.GetFormattedNumber(stages[mCurrentGoal],false,false));
		
		OpengraphManager.PostTimeline(
			OpengraphManager.Types.Achievement,
			new string[]{LocalizationText.GetText(mShortName, true), description, GetType().ToString()}
		);
		
	}
	
	protected override bool OnAdvance (int amount)
	{
		gift = null;
		
		if (amount >= stages[0])
		{
			// Example: amount 30 with no flags reports IDs 42, 41 and 40 in that order. It sets
			// mProgress to 7 and leaves mCurrentGoal at 0. Only stage 0, matching the single
			// zeroed entry of stagesWithGifts, brings gift 6192 when found.
			for (int i = stages.Length - 1; i >= 0; --i)
			{
				if (amount >= stages[i])
				{
					if ((mProgress & followerStages[i]) != followerStages[i])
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
						
						if ((mProgress & followerStages[mCurrentGoal]) == followerStages[mCurrentGoal])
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
						
						mProgress |= followerStages[mCurrentGoal];
					}
				}
			}
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Counts the set bits in all 32 positions of mask.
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
}
