/*
 * On click, switches the sliding tab to FittingRoom, resets the clothes grid to dresses with no
 * price filter, sends state 0 to the parent and color filters, enables the tutorial camera, shows
 * the name input and logs the avatar choices.
 */
using UnityEngine;

/// <summary>
/// Next page button.
/// </summary>

public class UITutorialNextButton : MonoBehaviour
{
	public GameObject colorFilters;
	public GameObject inputPlayerName;
	
	void OnClick ()
	{
		if (enabled)
		{
			PlayerClothes clothes = PlayerClothes.Instance;
			// Blocked entirely while the player wears a locked item, so nothing resets.
			if (clothes != null && clothes.isWearingLockedItem)
				return;
			
			UISlidingTab.activeTab = UISlidingTab.Tab.FittingRoom;
			GridOfClothes.page = GridOfClothes.Page.Clothes;
			GridOfClothes.group = Item.Group.Dress;
			GridOfClothes.price = UIItem.Price.None;
			transform.parent.SendMessage("OnState", 0, SendMessageOptions.DontRequireReceiver);
			
			if (colorFilters != null)
			{
				Transform[] transforms = colorFilters.GetComponentsInChildren<Transform>();
		        foreach (Transform go in transforms)
					go.gameObject.SendMessage("OnState", 0, SendMessageOptions.DontRequireReceiver);
			}
			
			if(TutorialCustomizationController.Instance)
				TutorialCustomizationController.Instance.EnableCamera();
			if(inputPlayerName)
				inputPlayerName.SetActiveRecursively(true);
			
			// Logged only when both player singletons exist, recording skin tone, hair, eye and
			// lip IDs and the player name.
			if (PlayerClothes.Instance != null &&
				PlayerStats.Instance != null)
			{
				FashionistaEventTracker.Instance.RegisterEvent(
					"Avatar / User Customization at First Launch of the Game",
					0,
					0,
					0, 
					PlayerClothes.Instance.clothing.skinToneID,
					PlayerClothes.Instance.clothing.GetHairBITID(),
					PlayerClothes.Instance.clothing.GetEyesBITID(),
					PlayerClothes.Instance.clothing.GetLipsBITID(),
					PlayerStats.Instance.name
				);
			}
		}
	}
}
