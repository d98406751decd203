/*
 * Opens the job listings on tap and records a JobBoard click event, except while the
 * picture-taking or item-merging tutorial is active.
 */
using UnityEngine;

public class GotoJobListingsClick : MonoBehaviour
{
	public void EmulatedOnMouseTap()
	{
		if(TutorialManager.Instance)
		{
			if(TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.TakingPictures
				|| TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.MergingItems)
			{
				return;
			}
		}
		if(JobListingsController.Instance)
		{
			FashionistaEventTracker.Instance.RegisterEvent("Clicks",(int)FashionistaEventTracker.Clicks.JobBoard);
			JobListingsController.Instance.Show();
		}
	}
}
