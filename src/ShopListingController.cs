/*
 * Runs the store-listing menu as a lazily created singleton. Show and tab changes only set the
 * refresh flag; the next Update performs one rebuild. On iPhone devices the grid component builds
 * the list, and the scroll list appears once the slide window reaches its active position. On
 * other devices RefreshList lays out cells by hand in two rows. The order is VIP first, then the
 * salon and cafe for Quartier Latin, and the tab's stores sorted by unlock level. Hide destroys
 * every cell, so each Show starts from an empty list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/UI/Shop Listings Controller")]
public class ShopListingController : MenuController
{
	public enum ShopListTab
	{
		QuartierLatin = 0,
		AvenueMontaigne = 1,
		LeMarais = 2
	}

	public UISlidingWindow slideWindow;

	public GameObject shopItemPrefab;

	public BoxCollider quartierLatinBtn;

	public BoxCollider avenueMontaigneBtn;

	public BoxCollider leMaraisBtn;

	public ShopListTab tab;

	/// <summary>
	/// Tab the list was last built for. Update compares it with the public tab, so assigning tab
	/// from outside triggers a rebuild.
	/// </summary>
	private ShopListTab mTab;

	public UIRadioButton[] radiobuttons;

	public UIRadioButton selectedRadioBtn;

	public UIRadioButton currentSelectedRadioBtn;

	/// <summary>
	/// Cells owned by this controller, in layout order. RefreshList reuses them by index and
	/// ClearList destroys them.
	/// </summary>
	private List<ShopListItem> mListStores = new List<ShopListItem>();

	public GameObject shopItemsRow1;

	public GameObject shopItemsRow2;

	public GridOfStores grid;

	public Camera scrollListCamera;

	public GameObject scrollList;

	/// <summary>
	/// Horizontal distance between neighbouring cells in a row. It is also the unit used to centre
	/// each row.
	/// </summary>
	public int mCellSpacing;

	/// <summary>
	/// Set by Show, Cheat or a tab change, and consumed by the next Update, which calls RefreshList
	/// once.
	/// </summary>
	private bool refresh;

	/// <summary>
	/// On iPhone devices this is false between Show and the slide window's arrival. The scroll list
	/// and grid are only enabled after that.
	/// </summary>
	private bool mGridIsShowing = true;

	private bool mIphoneMode;

	private bool mIsOpen;

	public bool supressVIPStoreHighlight;

	/// <summary>
	/// Cells per row, set in RefreshList: 3 for Quartier Latin and 4 for the other tabs.
	/// </summary>
	private int mShopsPerRow = 4;

	private static ShopListingController sInstance = null;

	public static ShopListingController Instance
	{
		get
		{
			// Created on first access from the Resources prefab, spawned at y -2000 and parented
			// under the New Menu object. If instantiation fails, null is returned and the next
			// access tries again.
			if (sInstance == null)
			{
				UnityEngine.Object prefab = Resources.Load("GUI/NEW_ShopListings");
				GameObject gameObject = UnityEngine.Object.Instantiate(prefab, new Vector3(0f, -2000f, 0f), Quaternion.AngleAxis(0f, Vector3.zero)) as GameObject;
				if (gameObject != null)
				{
					sInstance = gameObject.GetComponent<ShopListingController>();
					gameObject.name = "NEW_ShopListings";
					Tools.ChangeParent(gameObject, GameObject.Find("New Menu"), true);
				}
			}
			return sInstance;
		}
	}

	public bool isOpen()
	{
		return mIsOpen;
	}

	private void Awake()
	{
		mIphoneMode = Tools.IsIPhoneDevice();
		// On non-iPhone devices the grid component stays disabled, because RefreshList builds the
		// rows itself.
		if (!mIphoneMode && grid)
		{
			grid.enabled = false;
		}
	}

	private void Update()
	{
		if (mIphoneMode)
		{
			// Compares the squared distance to the slide window's active position against 0.25, so
			// the grid appears once the window is within 0.5 units.
			if (!mGridIsShowing && slideWindow != null && (slideWindow.transform.localPosition.x - slideWindow.activePos.x) * (slideWindow.transform.localPosition.x - slideWindow.activePos.x) + (slideWindow.transform.localPosition.y - slideWindow.activePos.y) * (slideWindow.transform.localPosition.y - slideWindow.activePos.y) <= 0.25f)
			{
				if (scrollList)
				{
					scrollList.SetActiveRecursively(true);
				}
				if (grid)
				{
					grid.enabled = true;
				}
				mGridIsShowing = true;
			}
			if (mIsOpen && PopUpManager.Instance)
			{
				if (PopUpManager.Instance.Active())
				{
					scrollListCamera.gameObject.active = false;
				}
				else
				{
					scrollListCamera.gameObject.active = true;
				}
			}
		}
		// When a different radio button becomes selected, every other button in radiobuttons is
		// deselected.
		if (currentSelectedRadioBtn != selectedRadioBtn)
		{
			foreach (UIRadioButton radioButton in radiobuttons)
			{
				if (radioButton != selectedRadioBtn)
				{
					radioButton.selected = false;
					currentSelectedRadioBtn = selectedRadioBtn;
				}
			}
		}
		bool tabChanged = false;
		// A tab change forces a rebuild; tabChanged keeps the gambling tutorial from advancing on a tab
		// switch, so only Show-triggered refreshes advance it.
		if (mTab != tab)
		{
			mTab = tab;
			refresh = true;
			tabChanged = true;
		}
		if (refresh && shopItemPrefab != null)
		{
			RefreshList();
			refresh = false;
			if (TutorialManager.Instance && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.Gambling && !Tools.IsIPhoneDevice() && !tabChanged)
			{
				TutorialManager.Instance.ExecuteNextTutorialStage();
			}
		}
	}

	/// <summary>
	/// Sorts ascending by unlock level. Levels 5 and 12 give -7, which places the level-5 store
	/// first.
	/// </summary>
	private static int SortStoreByLevel(StoreID a, StoreID b)
	{
		return a.unlockLevel - b.unlockLevel;
	}

	public void Cheat()
	{
		refresh = true;
	}

	/// <summary>
	/// Marks the list for a rebuild on the next Update. On iPhone it also clears mGridIsShowing, so
	/// the grid waits for the slide-in.
	/// </summary>
	public override void Show()
	{
		mIsOpen = true;
		if (mIphoneMode)
		{
			mGridIsShowing = false;
			if (grid)
			{
				grid.refresh = true;
			}
			if (scrollListCamera)
			{
				scrollListCamera.enabled = true;
			}
		}
		refresh = true;
		base.gameObject.SendMessage("OnState", 1, SendMessageOptions.DontRequireReceiver);
		base.Show();
	}

	public override void Hide()
	{
		supressVIPStoreHighlight = false;
		mIsOpen = false;
		if (mIphoneMode)
		{
			if (grid)
			{
				grid.enabled = false;
			}
			if (scrollListCamera)
			{
				scrollListCamera.enabled = false;
			}
			if (scrollList)
			{
				scrollList.SetActiveRecursively(false);
			}
		}
		// Because every cell is destroyed here, the first rebuild after Show instantiates fresh
		// cells. Cells are only reused when the tab changes while the list is open.
		ClearList();
		base.gameObject.SendMessage("OnState", 0, SendMessageOptions.DontRequireReceiver);
		base.Hide();
	}

	private void ClearList()
	{
		foreach (ShopListItem store in mListStores)
		{
			UnityEngine.Object.DestroyImmediate(store.gameObject);
		}
		mListStores.Clear();
		// Devices that are not high-end also free assets that are no longer referenced once the
		// cells are gone.
		if (!Tools.IsHighEndDevice())
		{
			Resources.UnloadUnusedAssets();
		}
	}

	private void RefreshList()
	{
		// iPhone devices hand the rebuild to the grid component and skip the manual layout below.
		if (mIphoneMode)
		{
			if (grid)
			{
				grid.refresh = true;
			}
			return;
		}
		UIMouse[] componentsInChildren = base.gameObject.GetComponentsInChildren<UIMouse>(true);
		foreach (UIMouse mouse in componentsInChildren)
		{
			if (mouse)
			{
				mouse.enabled = false;
			}
		}
		// Maps the tab to a store location, with Quartier Latin as the default when no case
		// matches.
		StoreID.StoreLocation storeLocation = StoreID.StoreLocation.QuartierLatin;
		switch (mTab)
		{
		case ShopListTab.AvenueMontaigne:
			storeLocation = StoreID.StoreLocation.AvenueMontaigne;
			break;
		case ShopListTab.LeMarais:
			storeLocation = StoreID.StoreLocation.LeMarais;
			break;
		}
		int placedCount = 0;
		int cellIndex = 0;
		GameObject vipCell = null;
		// Cells are reused by index when mListStores already holds one, otherwise a new one is
		// instantiated; cellIndex is that index and placedCount counts cells parented to a row.
		vipCell = ((mListStores.Count < cellIndex + 1) ? (UnityEngine.Object.Instantiate(shopItemPrefab, Vector3.one, Quaternion.identity) as GameObject) : mListStores[cellIndex].gameObject);
		// The VIP cell always comes first, at index 0 of mListStores, in row 1.
		if (vipCell)
		{
			if (shopItemsRow1 != null)
			{
				placedCount++;
				vipCell.transform.parent = shopItemsRow1.transform;
			}
			vipCell.transform.localScale = Vector3.one;
			vipCell.transform.localPosition = Vector3.zero;
			vipCell.transform.localPosition += new Vector3(0f, 0f, -10f);
			ShopListItem vipItem = vipCell.GetComponent<ShopListItem>();
			if (vipItem)
			{
				vipItem.SetVIPStore();
			}
			if (mListStores.Count < cellIndex + 1)
			{
				mListStores.Add(vipItem);
			}
			cellIndex++;
		}

		// Only Quartier Latin gets the salon as its second cell, and that tab uses 3 cells per
		// row.
		if (storeLocation == StoreID.StoreLocation.QuartierLatin)
		{
			GameObject salonCell = null;
			salonCell = ((mListStores.Count < cellIndex + 1) ? (UnityEngine.Object.Instantiate(shopItemPrefab, Vector3.one, Quaternion.identity) as GameObject) : mListStores[cellIndex].gameObject);
			if (salonCell)
			{
				if (shopItemsRow1 != null)
				{
					placedCount++;
					salonCell.transform.parent = shopItemsRow1.transform;
				}
				salonCell.transform.localScale = Vector3.one;
				salonCell.transform.localPosition = Vector3.zero;
				salonCell.transform.localPosition += new Vector3(0f, 0f, -10f);
				ShopListItem salonItem = salonCell.GetComponent<ShopListItem>();
				if (salonItem)
				{
					salonItem.SetSalon();
				}
				if (mListStores.Count < cellIndex + 1)
				{
					mListStores.Add(salonItem);
				}
				cellIndex++;
			}
		}
		List<StoreID> storeIDs = new List<StoreID>(StoreIDs.Instance.storeIDs);
		storeIDs.Sort(SortStoreByLevel);
		if (storeLocation == StoreID.StoreLocation.QuartierLatin)
		{
			mShopsPerRow = 3;
		}
		else
		{
			mShopsPerRow = 4;
		}
		foreach (StoreID item in storeIDs)
		{
			if (item.location != storeLocation)
			{
				continue;
			}
			GameObject storeCell = null;
			storeCell = ((mListStores.Count < cellIndex + 1) ? (UnityEngine.Object.Instantiate(shopItemPrefab, Vector3.one, Quaternion.identity) as GameObject) : mListStores[cellIndex].gameObject);
			if (!storeCell)
			{
				continue;
			}
			// Cells fill row 1 until placedCount reaches mShopsPerRow, then go to row 2. In
			// Quartier Latin, VIP and salon already take two of row 1's three places, so only the
			// first store joins them.
			if (placedCount < mShopsPerRow)
			{
				if (shopItemsRow1 != null)
				{
					placedCount++;
					storeCell.transform.parent = shopItemsRow1.transform;
				}
			}
			else if (shopItemsRow2 != null)
			{
				placedCount++;
				storeCell.transform.parent = shopItemsRow2.transform;
			}
			storeCell.transform.localScale = Vector3.one;
			storeCell.transform.localPosition = Vector3.zero;
			storeCell.transform.localPosition += new Vector3(0f, 0f, -10f);
			// A reused cell may have been deactivated by an earlier build that had more stores, so
			// it is reactivated.
			if (!storeCell.active)
			{
				storeCell.SetActiveRecursively(true);
			}
			ShopListItem storeItem = storeCell.GetComponent<ShopListItem>();
			if (!storeItem)
			{
				continue;
			}
			storeItem.SetStoreData(item);
			if (mListStores.Count < cellIndex + 1)
			{
				mListStores.Add(storeItem);
			}
			cellIndex++;
		}
		if (storeLocation == StoreID.StoreLocation.QuartierLatin)
		{
			GameObject cafeCell = null;
			// The cafe cell is always newly instantiated and goes into row 2. Inserting it at
			// index 3 makes it the first cell of row 2 in the position loop below, since with 3
			// per row index 3 is offset by (3-3) spacing.
			cafeCell = UnityEngine.Object.Instantiate(shopItemPrefab, Vector3.one, Quaternion.identity) as GameObject;
			if (cafeCell)
			{
				if (shopItemsRow2 != null)
				{
					placedCount++;
					cafeCell.transform.parent = shopItemsRow2.transform;
				}
				cafeCell.transform.localScale = Vector3.one;
				cafeCell.transform.localPosition = Vector3.zero;
				cafeCell.transform.localPosition += new Vector3(0f, 0f, -10f);
				ShopListItem cafeItem = cafeCell.GetComponent<ShopListItem>();
				if (cafeItem)
				{
					cafeItem.SetCafe();
				}
				mListStores.Insert(3, cafeItem);
			}
		}
		// Cells past placedCount are left over from a previous tab with more stores, so they are
		// deactivated.
		if (placedCount < mListStores.Count)
		{
			for (int j = placedCount; j < mListStores.Count; j++)
			{
				mListStores[j].gameObject.SetActiveRecursively(false);
			}
		}
		// Each cell's x becomes its index within its row times mCellSpacing, added to the
		// (0,0,-10) position set earlier. With 4 per row, cell 5 sits at (5-4) spacing in row 2.
		for (int l = 0; l < placedCount; l++)
		{
			if (l >= mShopsPerRow)
			{
				mListStores[l].gameObject.transform.localPosition += new Vector3((l - mShopsPerRow) * mCellSpacing, 0f, 0f);
			}
			else
			{
				mListStores[l].gameObject.transform.localPosition += new Vector3(l * mCellSpacing, 0f, 0f);
			}
		}
		// Each row moves left by spacing*(n/2) - spacing/2 + spacing, where n is the row's cell
		// count. With spacing 100, 4 per row and 6 placed, row 1 goes to x -250 and row 2 (n = 2)
		// to x -150. The int casts truncate.
		int rowOffset = 0;
		if (shopItemsRow1)
		{
			if (placedCount >= mShopsPerRow)
			{
				rowOffset = (int)(mCellSpacing * (mShopsPerRow / 2f) - mCellSpacing / 2f);
			}
			else
			{
				rowOffset = (int)(mCellSpacing * (placedCount / 2f) - mCellSpacing / 2f);
			}
			rowOffset += (int)(mCellSpacing / 1f);
			shopItemsRow1.transform.localPosition = new Vector3(-rowOffset, shopItemsRow1.transform.localPosition.y, shopItemsRow1.transform.localPosition.z);
		}
		// Row 2 is only repositioned once row 1 is full.
		if (shopItemsRow2 && placedCount >= mShopsPerRow)
		{
			rowOffset = (int)(mCellSpacing * ((placedCount - mShopsPerRow) / 2f) - mCellSpacing / 2f);
			rowOffset += (int)(mCellSpacing / 1f);
			shopItemsRow2.transform.localPosition = new Vector3(-rowOffset, shopItemsRow2.transform.localPosition.y, shopItemsRow2.transform.localPosition.z);
		}
	}

	/// <summary>
	/// Hides the listing, then tells the smartphone UI to go back to state 1.
	/// </summary>
	public void OnClickBack()
	{
		Hide();
		if (SmartphoneUIController.Instance)
		{
			SmartphoneUIController.Instance.SendMessage("OnState", 1);
		}
	}

	/// <summary>
	/// Clears the grid's contents before the base close.
	/// </summary>
	public override void Close()
	{
		if (grid)
		{
			grid.Clear();
		}
		base.Close();
	}
}
