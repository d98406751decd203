/*
 * A singleton controller for the consumables menu, created on first access from the
 * GUI/ConsumablesMenu resource and parented under "New Menu". Show and Hide send OnState to the
 * object, which sets mMenuOpen. While the menu is open, Update has every ConsumableItem refresh
 * its inventory each frame. Hiding raises mOnCloseInventory and then opens either the job listings
 * or the purse menu.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/Consumables Menu Controller")]
public class ConsumableMenuController : MenuController
{
	public delegate void OnCloseInventory();
	public static event OnCloseInventory mOnCloseInventory;
	
	private static ConsumableMenuController sInstance = null;
    public static ConsumableMenuController Instance
    {
        get
        {
            if (sInstance == null)
            {
                // load the ConsumablesMenu UI
                GameObject obj = (GameObject)GameObject.Instantiate(
                    Resources.Load("GUI/ConsumablesMenu"),
                    new Vector3(0.0f, -2000.0f, 0.0f),
                    Quaternion.AngleAxis(0.0f, Vector3.zero));
                
                if (obj != null)
                {
                	// If the prefab has no ConsumableMenuController, sInstance stays null and the
                	// next access creates another copy.
                	sInstance = obj.GetComponent<ConsumableMenuController>();
					obj.name = "ConsumablesMenu";
					Tools.ChangeParent(obj, GameObject.Find("New Menu"));
                }
            }
            
            return sInstance;
        }
    }
	
	private ConsumableItem[] mConsumableItems;
	private bool mMenuOpen = false;
	
	public GameObject backButton;
	
	private void Update()
	{
		if(mConsumableItems==null)
		{
			// Collected once, inactive children included, so items added later are not picked up.
			mConsumableItems = GetComponentsInChildren<ConsumableItem>(true);
		}
		
		if(mMenuOpen)
		{
			UpdateInventory();
		}
	}
	
	private void OnState( int state )
	{
		// Show sends 1 and Hide sends 0, so any other value counts as closed.
		mMenuOpen = state==1;
	}
	
	private void UpdateInventory()
	{
		foreach(ConsumableItem item in mConsumableItems)
		{
			item.UpdateInventory();
		}
	}
	
	public void ShowWithoutCloseButton()
	{
		// Show enables the back button, so it must be disabled after Show for this to take effect.
		Show();
		
		EnableButton(backButton, false);
	}
	
	public override void Show ()
	{
		base.Show ();
		
		EnableButton(backButton, true);
		
		gameObject.SendMessage("OnState", 1, SendMessageOptions.DontRequireReceiver);
	}
	
	public override void Hide ()
	{
		base.Hide ();

		gameObject.SendMessage("OnState", 0, SendMessageOptions.DontRequireReceiver);
		
		if (mOnCloseInventory != null)
		{
			mOnCloseInventory();
		}
		
		// Job listings take priority when they were left to get energy. Otherwise the purse menu
		// is shown if it exists.
		if (JobListingsController.Instance != null && JobListingsController.Instance.leftToGetEnergy)
		{
			JobListingsController.Instance.Show();
		}
		else
		{
			PurseMenuController pMenu = PurseMenuController.Instance;
			if(pMenu)
			{
				pMenu.Show();
			}
		}
	}
	
	void EnableButton(GameObject button, bool enable)
	{
		// Both the widgets and the colliders are switched, so a hidden button also cannot receive
		// clicks.
		UIWidget[] widgets = button.GetComponentsInChildren<UIWidget>(true);
		foreach (UIWidget widget in widgets)
			widget.enabled = enable;
		
		BoxCollider[] colliders = button.GetComponentsInChildren<BoxCollider>(true);
		foreach (BoxCollider collider in colliders)
			collider.enabled = enable;
	}
	
	public void OnClickBack()
	{
		Hide();
	}
}
