/*
 * Shows the player's stats menu, created on first use from a resource prefab and parented under
 * the "New Menu" object. Follower count, closet score and bonus icons are refreshed when Show
 * sends OnState with 1 to this object and again when the sliding window reports it has finished
 * showing. Going back hides this menu and opens the purse menu.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/My Stats Controller")]
public class MyStatsController : MenuController
{
	/// <summary>
	/// A separate flag from the base class's one; IsActive reads this one, and the Show and Hide
	/// overrides keep it in step.
	/// </summary>
	private bool mIsActive = false;
	
	public SpriteText txtFollowers;
	public SpriteText txtClosetSize;
	
	// Bonus Icons
	public GameObject bonusIconsRoot; // Parent of all Bonus icons
	
    private static MyStatsController sInstance = null;
    public static MyStatsController Instance {
        get
        {
            if (sInstance == null)
            {
                GameObject prefab = Instantiate(Resources.Load("GUI/MyStats"), new Vector3(0, -2000, 0), Quaternion.AngleAxis(0, Vector3.zero)) as GameObject;
                if (prefab != null)
                {
                    sInstance = prefab.GetComponent<MyStatsController>();
                    prefab.name = "MyStats";

                    GameObject menu = GameObject.Find("New Menu");
                    Tools.ChangeParent(prefab, menu, true);
                }
            }
            return sInstance;
        }
    }
	
	private UISlidingWindow mSlidingWindow;
	
	void Start()
	{
		mSlidingWindow = GetComponent<UISlidingWindow>();
		if (mSlidingWindow) {
			// The handler is removed again in OnDestroy so the window never calls into a destroyed
			// controller.
			mSlidingWindow.OnFinishShowWindow += OnFinishShowing;
		}
	}
	
	void OnDestroy()
	{
		if (mSlidingWindow) {
			mSlidingWindow.OnFinishShowWindow -= OnFinishShowing;
		}	
	}
	
	/// <summary>
	/// Reached through SendMessage from Show and Hide; only 1, the opening state, triggers a
	/// refresh, and the 0 sent by Hide does nothing.
	/// </summary>
	void OnState(int state)
	{
		// UI IS OPENING
		if (state == 1)
		{
			UpdateStats();
        }
	}
	
	// Returns whether the menu is active
	public override bool IsActive()
	{
		return mIsActive;
	}
	
	// Show this menu
	public override void Show()
	{
		mIsActive = true;
		
		// call any base methods
		base.Show();
		
		// send out any messages
        base.gameObject.SendMessage("OnState", 1, SendMessageOptions.DontRequireReceiver);
	}

	// Hide this menu	
	public override void Hide()
	{
		mIsActive = false;
			
		// call any base methods
		base.Hide();
		
		// send out any messages	
		base.gameObject.SendMessage("OnState", 0, SendMessageOptions.DontRequireReceiver);
	}
	
	public void OnClickBack()
	{
		PurseMenuController purseController = PurseMenuController.Instance;
		// Without a purse menu nothing happens and this menu stays open.
		if (purseController)
		{
			Hide();
			purseController.Show();
		} 
	}

	private void OnFinishShowing()
	{
		UpdateStats();
	}
	
	private void UpdateStats()
	{
		PlayerStats playerStats = PlayerStats.Instance;
		PlayerClothes playerClothes = PlayerClothes.Instance;

		if (playerStats && playerClothes)
		{
			if (txtFollowers)
			{
				txtFollowers.Text = playerStats.followers.ToString();
			}
			
			if (txtClosetSize)
			{
				txtClosetSize.Text = playerClothes.CalculateClosetScore().ToString();
			}
		}
		
		// Bonus Icons
		if (bonusIconsRoot != null)
		{
			// Each icon refreshes itself; an empty result means there is nothing to update.
			BonusIcon[] icon = bonusIconsRoot.GetComponentsInChildren<BonusIcon>();
			if (icon != null)
			{
				foreach (BonusIcon i in icon)
				{
					i.UpdateIcon();
				}
			}
		}
	}
}
