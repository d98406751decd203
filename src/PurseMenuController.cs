/*
 * A singleton hub menu whose buttons open the controllers of other screens, and whose Show and
 * Hide also send OnState 1 or 0 to the components on the same object.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/Purse Menu Controller")]
public class PurseMenuController : MenuController
{
	static PurseMenuController sInstance = null;
	public static PurseMenuController Instance
	{
		get
		{
			if(sInstance == null)
			{
				// The menu is created on first access: the GUI/PurseMenu prefab is instantiated at
				// y -2000, renamed and parented under the New Menu object. If the prefab does not
				// load, null is returned and the next access tries again.
				GameObject obj = GameObject.Instantiate(Resources.Load("GUI/PurseMenu"), new Vector3(0f, -2000f, 0f), Quaternion.AngleAxis(0f, Vector3.zero)) as GameObject;

				if(obj != null)
				{
					sInstance = obj.GetComponent<PurseMenuController>();
					obj.name = "PurseMenu";
					Tools.ChangeParent(obj, GameObject.Find("New Menu"), true);
				}				
			}

			return sInstance;
		}
	}

	private void Start ()
	{
	
	}
	
	
	void OnClickMyStuff()
	{
		if(ConsumableMenuController.Instance)
			ConsumableMenuController.Instance.Show();
	}
	
	void OnClickStats()
	{
		// Skipped while the stats screen is already active, so a second tap does not show it
		// again.
		if(MyStatsController.Instance && !MyStatsController.Instance.IsActive())
			MyStatsController.Instance.Show();
	}
	
	void OnClickAchievements()
	{
		if(AchievementsMenuController.Instance)
			AchievementsMenuController.Instance.Show();
	}
	
	void OnClickBoyfriends()
	{
		if(BoyfriendCollectionController.Instance)
			BoyfriendCollectionController.Instance.Show();
	}
	
	void OnClickCelebrities()
	{
		if(CelebrityCollectionsController.Instance)
			CelebrityCollectionsController.Instance.Show();
	}

	void OnClickSettings()
	{
		if(SettingsMenuController.Instance)
			SettingsMenuController.Instance.Show();
	}
	
	public void OnClickBack()
	{
		if(SmartphoneUIController.Instance)
			SmartphoneUIController.Instance.Show();
	}
	
	public override void Show()
	{
		// While the tutorial gift popup is up, the menu is closed instead of shown, and the NPC
		// popup is closed in either case.
		if (TutorialGiftPopUpUI.Instance && TutorialGiftPopUpUI.Instance.isTutorialGiftPopUp){
			PurseMenuController.Instance.Close();
		}else{
				base.Show();
				this.gameObject.SendMessage("OnState", 1, SendMessageOptions.DontRequireReceiver);
		}
		
		if(NPCPopUp.Instance)
			NPCPopUp.Instance.Close();
	}
	
	public override void Hide()
	{
		base.Hide();
		// DontRequireReceiver keeps both OnState messages silent when no component handles them.
		this.gameObject.SendMessage("OnState", 0, SendMessageOptions.DontRequireReceiver);
	}
}
