/*
 * Once quests are loaded and the loading screen is ready, checks a single time whether quest 1 is
 * complete and, if it is, loads the StreetTutorial scene.
 */
using UnityEngine;

public class ResumeTutorialAfterStyleBattle : MonoBehaviour
{
	private bool testedAlready = false;

	void Update ()
	{
		if(!testedAlready && PlayerQuests.Instance && PlayerQuests.Instance.loadedQuests && LoadingScreen.Instance && LoadingScreen.Instance.stage == LoadingScreen.Stage.Ready)
		{
			if(PlayerQuests.Instance.questsCompleted.Contains(1))
			{
				LoadingScreen.Load("StreetTutorial");
			}
			testedAlready = true;
		}
	}
}
