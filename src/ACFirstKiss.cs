/*
 * A one-stage achievement: the first advance that brings the total to 1 shows the completion
 * pop-up and reports achievement 94.
 */
using UnityEngine;

[AddComponentMenu("Achievement/Fashionista")]
public class ACFirstKiss : Achievement
{
	protected override void Start()
	{
		mShortName			= "ACHIEVEMENT_KISS_TITLE";
		mDescription		= "ACHIEVEMENT_KISS_DESCRIPTION";
		stages				= new int[] { 1 };
		achievementIDs		= new int[] { 94 };
		BITrackingNameIndex = 27;
		
		base.Start();
	}
	protected override bool OnAdvance (int amount)
	{
		mProgress += amount;
		// After completion mCurrentGoal is 1, so the bound check keeps later advances from
		// indexing past stages.
		if (mCurrentGoal < stages.Length && mProgress == stages[mCurrentGoal])
		{
			ShowCompletionPopUp();
			
            SocialPlugin.SNS_GotAchievement(achievementIDs[0]);
			Achievement.UnlockedLanvoNoList.Add(achievementIDs[0].ToString());
            mCurrentGoal++;
			return true;
		}
	
		return false;
	}
}
