/*
 * Opens the merge board on tap, gated by tutorial progress. The tap is ignored until the
 * Take_A_Picture quest is completed, then until Create_An_Item is completed unless the merging
 * tutorial is running, and at any time while the picture-taking tutorial is active. When the board
 * opens during the merging tutorial, that tutorial is advanced to its next stage first.
 */
using UnityEngine;

public class GotoMergeListingsClick : MonoBehaviour
{
	public void EmulatedOnMouseTap()
	{
		// Don't allow clicking it until the take-a-picture tutorial is finished
		if(PlayerQuests.Instance && !PlayerQuests.Instance.questsCompleted.Contains((int)QuestManager.QuestID.Take_A_Picture))
		{
			return;
		}
		
		// Don't allow clicking it until the merge tutorial is finished
		if(PlayerQuests.Instance && !PlayerQuests.Instance.questsCompleted.Contains((int)QuestManager.QuestID.Create_An_Item) && TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.MergingItems)
		{
			return;
		}
		if(TutorialManager.Instance)
		{
			if(TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.TakingPictures)
			{
				return;
			}
		}
		if(MergeListingsController.Instance)
		{
			if(TutorialManager.Instance && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.MergingItems)
			{
				TutorialManager.Instance.ExecuteNextTutorialStage();
			}
			FashionistaEventTracker.Instance.RegisterEvent("Clicks",(int)FashionistaEventTracker.Clicks.MergeBoard);
			MergeListingsController.Instance.Show();
		}
	}
}
