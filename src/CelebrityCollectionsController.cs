/*
 * Celebrity collection window, created on first Instance access from the GUI/CelebrityCollection
 * resource and placed at y -2000 under "New Menu". Show and Hide broadcast OnState to the window's
 * components, and Back returns to the purse menu.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/Celebrity Collections Controller")]
public class CelebrityCollectionsController : MenuController
{
	private static CelebrityCollectionsController sInstance = null;
	public static new CelebrityCollectionsController Instance
	{
		get
		{
			if (sInstance == null)
			{
				GameObject newMenu = Instantiate(Resources.Load("GUI/CelebrityCollection"), new Vector3(0, -2000, 0), Quaternion.AngleAxis(0, Vector3.zero)) as GameObject;
				
				if (newMenu != null)
				{
					sInstance = newMenu.GetComponent<CelebrityCollectionsController>();
					newMenu.name = "CelebrityCollection";
					Tools.ChangeParent(newMenu, GameObject.Find("New Menu"), true);
				}
			}
			return sInstance;
		}
	}
	
	/// <summary>
	/// Requires a UISlidingWindow on this object and a GridOfCelebrities among its children; if
	/// either is missing, the subscription throws.
	/// </summary>
	void Awake()
	{
		// The grid is filled once the window has slid in, as the other collection grids are.
		GetComponent<UISlidingWindow>().OnFinishShowWindow += GetComponentInChildren<GridOfCelebrities>().Refresh;
	}
	
	public override void Show()
	{
		base.Show();		
		gameObject.SendMessage("OnState", 1, SendMessageOptions.DontRequireReceiver);
	}
	public override void Hide()
	{		
		base.Hide();
		gameObject.SendMessage("OnState", 0, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// If no purse menu instance exists the button does nothing, and this window stays open.
	/// </summary>
	public void OnClickBack()
	{
		PurseMenuController menu = PurseMenuController.Instance;
		if (menu)
		{
			Hide();
			menu.Show();
		}
	}
}
