/*
 * Each frame it hides this object tree when there are no player stats or the tutorial is
 * completed, and shows it otherwise.
 */
using UnityEngine;

public class UIDisableIfGameReset : MonoBehaviour
{
	void Update()
	{
		if(!PlayerStats.Instance)
		{
			gameObject.SetActiveRecursively(false);
		}			
		else if(PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Completed)
		{
			gameObject.SetActiveRecursively(false);
		}
		else
		{
			gameObject.SetActiveRecursively(true);
		}
	}
}
