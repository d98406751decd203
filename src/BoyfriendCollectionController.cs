/*
 * Lists boyfriend jobs through a child GridOfBoyfriends and grants a clothing reward for each job
 * category. The window is created on first Instance access from the GUI/BoyfriendCollection
 * resource, placed at y -2000 and parented under the "New Menu" object. Show and Hide broadcast
 * OnState, so the grid is enabled only while the window is up, and leaving through Back or Close
 * clears the grid.
 */
using UnityEngine;


[AddComponentMenu("Scripts/UI/Boyfriend Collection Controller")]
public class BoyfriendCollectionController : MenuController
{
	public GameObject scrollList;
	
	private GridOfBoyfriends mGrid = null;
	
	private static BoyfriendCollectionController sInstance = null;
	/// <summary>
	/// Builds the window once, lazily; if the resource can't be instantiated it returns null and
	/// retries on the next access. The new modifier hides the base MenuController.Instance.
	/// </summary>
	public static new BoyfriendCollectionController Instance
	{
		get
		{
			if (sInstance == null)
			{
				GameObject newMenu = Instantiate(Resources.Load("GUI/BoyfriendCollection"), new Vector3(0, -2000, 0), Quaternion.AngleAxis(0, Vector3.zero)) as GameObject;
				
				if (newMenu != null)
				{
					sInstance = newMenu.GetComponent<BoyfriendCollectionController>();
					newMenu.name = "BoyfriendCollection";
					Tools.ChangeParent(newMenu, GameObject.Find("New Menu"), true);
				}
			}
			NativeUtils.NativeLog("BoyfriendCollectionController.Intance().");
			return sInstance;
		}
	}
	
    void Start()
    {
		if (mGrid == null)
		{
			mGrid = GetComponentInChildren<GridOfBoyfriends>();
		}
    }
	
	/// <summary>
	/// Also reached through SendMessage from Show and Hide, possibly before Start has run, hence
	/// the lookup here too; state 1 enables the grid and any other value disables it.
	/// </summary>
	void OnState(int state)
    {
		if (mGrid == null)
		{
			mGrid = GetComponentInChildren<GridOfBoyfriends>();
		}
		if (mGrid != null)
		{
			mGrid.enabled = state == 1;
		}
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
	/// The grid is cleared even when no purse menu exists, and in that case this window stays
	/// visible.
	/// </summary>
	public void OnClickBack()
	{
		PurseMenuController menu = PurseMenuController.Instance;
		ClearGrid();
		if (menu)
		{
			Hide();
			menu.Show();
		}
	}
	
	/// <summary>
	/// This hides the base Close rather than overriding it, so the grid is cleared only when the
	/// call goes through a BoyfriendCollectionController reference.
	/// </summary>
	public new void Close()
	{
		base.Close();
		ClearGrid();
	}
	
	void ClearGrid()
	{
		if (mGrid != null)
		{
			mGrid.Clear();
		}
	}
	
	/// <summary>
	/// Categories without a subtitle key here, such as None, leave the subtitle empty. Nothing is
	/// unlocked or shown unless BFManager, Database and PlayerClothes instances all exist.
	/// </summary>
	public void CollectionReward(BFManager.JobCategory category)
	{
		string titleText = LocalizationText.GetText("EXTRA_TEXT_126");
		string subTitleText = string.Empty;	
		switch (category)
		{
		case BFManager.JobCategory.Movies:
			subTitleText = LocalizationText.GetText("EXTRA_TEXT_130");
			break;
			
		case BFManager.JobCategory.Fashion:
			subTitleText = LocalizationText.GetText("EXTRA_TEXT_127");
			break;
			
		case BFManager.JobCategory.Music:
			subTitleText = LocalizationText.GetText("EXTRA_TEXT_128");
			break;
			
		case BFManager.JobCategory.Media:
			subTitleText = LocalizationText.GetText("EXTRA_TEXT_129");
			break;
			
		case BFManager.JobCategory.Food:
			subTitleText = LocalizationText.GetText("EXTRA_TEXT_131");
			break;
			
		case BFManager.JobCategory.Cars:
			subTitleText = LocalizationText.GetText("EXTRA_TEXT_132");
			break;
			
		case BFManager.JobCategory.Games:
			subTitleText = LocalizationText.GetText("EXTRA_TEXT_133");
			break;
			
		case BFManager.JobCategory.Sports:
			subTitleText = LocalizationText.GetText("EXTRA_TEXT_134");
			break;
		}
		
		//award an item
		BFManager bfManager = BFManager.Instance;
		Database database = Database.Instance;
		PlayerClothes clothes = PlayerClothes.Instance;
		
		if (bfManager && database && clothes)
		{
			int itemID = bfManager.GetCategoryReward(category);
			// The item is unlocked before the popup, so the gift is owned even if no GiftPopUpUI
			// is available.
			clothes.Unlock(itemID);
			Item item = database.GetItem(itemID);
			//tracking
			FashionistaEventTracker.Instance.RegisterEvent("Boyfriend collection Unlocked", new object[]{
				Limbs.GetSlotCategory(item.slot), item.bi_tracking_ID, (int)category});
			
			string clothingItemName = database.GetItem(itemID).name;
			GiftPopUpUI ctrl = GiftPopUpUI.Instance;
			if (ctrl)
			{
				PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Positive);
				ctrl.DisplayGift(titleText, subTitleText, GiftPopUpUI.IconType.None, itemID, clothingItemName);
			}
		}
	}
}
