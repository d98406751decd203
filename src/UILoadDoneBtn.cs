/*
 * On click, loads the welcome screen during the AttributeCheck tutorial stage; otherwise, if
 * enabled, returns to the previous screen and hides the last menu.
 */
using UnityEngine;

public class UILoadDoneBtn : MonoBehaviour {
	
	void OnClick()
	{
		if(PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.AttributeCheck)
		{
			LoadingScreen.Load(LoadingScreen.welcomeScreenName);
		}
		else if (enabled)
		{
			LoadingScreen.LoadPrevious();
			if(MenuController.ShowLastMenu())
			{
				MenuController.MenuShouldRemain(false);
				MenuController.lastMenu.Hide();
			}
		}
	}
}
