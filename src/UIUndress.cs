using UnityEngine;

[AddComponentMenu("UI/Undress")]
public class UIUndress : MonoBehaviour
{
	/// <summary>
	/// Clicking undresses the player unless no PlayerClothes exists or the quest check below blocks
	/// it.
	/// </summary>
	void OnClick () 
	{
		if(PlayerClothes.Instance != null)
		{
			// Quest 74 "Fashion Week Runway - Package Pickup" does not allow Undress
			if (TutorialManager.Instance &&
				TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.FashionWeekRunaway &&
				QuestUIController.mCurrentQuest.ID == 74)
				return;

			PlayerClothes.Instance.Undress();
		}
	}
}
