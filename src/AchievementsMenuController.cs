/*
 * Runs the achievements menu as a lazily created singleton whose achievement grid runs only while
 * the menu is shown. Show and Hide send OnState 1 or 0 to this GameObject, which turns the grid on
 * or off. Close and the back button empty the grid.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/Achievements Menu Controller")]
public class AchievementsMenuController : MenuController
{
	public GameObject scrollList;
	
	GridOfAchievements mGrid;
	
	
	static AchievementsMenuController sInstance = null;
	
	public static AchievementsMenuController Instance
	{
		get
		{
			if (sInstance == null )
			{
                // On first access, the menu prefab is loaded from Resources and placed off screen
                // at y = -2000. If loading fails, the property returns null.
                GameObject go = Instantiate(Resources.Load("GUI/AchievementsMenu"), new Vector3(0, -2000, 0), Quaternion.AngleAxis(0, Vector3.zero)) as GameObject;

				if (go != null)
				{
					sInstance = go.GetComponent<AchievementsMenuController>();
					go.name = "AchievementsMenu";
					Tools.ChangeParent(go, GameObject.Find("New Menu"), true);
				}
			}

			return sInstance;
		}
	}
	
	
	/// <summary>
	/// Only state 1 enables the grid; every other value disables it.
	/// </summary>
	void OnState(int state)
	{
		if (state == 1)
		{
			if (mGrid)
			{
				mGrid.enabled = true;
			}
		}
		else
		{
			if (mGrid)
			{
				mGrid.enabled = false;
			}
		}
	}
	
	
	void Awake()
	{
		mGrid = GetComponentInChildren<GridOfAchievements>();
			
		if (mGrid)
		{
			// Kept off until Show sends OnState 1.
			mGrid.enabled = false;
		}
	}
	
	
	public override void Show()
	{
		base.Show ();

        // SendMessage also reaches OnState handlers on other components of this GameObject.
        gameObject.SendMessage("OnState", 1, SendMessageOptions.DontRequireReceiver);
	}
	
	
	public override void Hide()
	{
		base.Hide ();

        gameObject.SendMessage("OnState", 0, SendMessageOptions.DontRequireReceiver);
	}

    public void Close()
    {
        base.Close();

        ClearGrid();
    }
	
	
	public void OnClickBack()
	{
		PurseMenuController purse = PurseMenuController.Instance;
	
		// The grid is cleared even when there is no purse menu; the menu hides only if the purse
		// exists.
		ClearGrid();
		
		if (purse)
		{
			Hide();
			purse.Show();
		}
	}


    void ClearGrid()
    {
        if (mGrid)
        {
            mGrid.Clear();
        }
    }
}
