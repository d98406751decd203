using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Internal Exit Callback usually provided by the host View.
/// </summary>
[AddComponentMenu("UI/Exit Premium Store")]
public class UIExitPremiumStore : MonoBehaviour
{
	public DressupWarningStore warningMessage;

	/// <summary>
	/// Equipped skintone before entering the store
	/// The value stored in the player's savefile
	/// </summary>
	private int mEquippedSkintoneBeforeEntering;
	private List<int> mNewWornItems = new List<int>();
	private static UIExitPremiumStore mInstance;

	public static bool dressed = false;

	public static UIExitPremiumStore Instance { get { return mInstance; } }

	void Start ()
	{
		if (PlayerClothes.Instance)
		{
			mEquippedSkintoneBeforeEntering = PlayerClothes.Instance.clothing.skinToneID;
		}
		if (mInstance == null)
		{
			mInstance = this;
		}
	}

	void OnClick()
	{
		if (enabled)
		{
			onExitVipStore();
		}
	}

	public void onExitVipStore()
	{
		PlayerClothes pc = PlayerClothes.Instance;
		GridOfClothes go = GridOfClothes.Instance;
		Database db     = Database.Instance;

		if (pc && go && db)
		{
			// Tracking context sent with every equip event: 0 by default, 1 when the bottoms tab
			// is loaded, 2 while still in the tutorial, which overrides the tab.
			int wearingOnQuit = 0;
			if(GridOfClothes.tabToLoad == UISlidingTab.Tab.Bottoms) wearingOnQuit = 1;
			if(PlayerStats.Instance && PlayerStats.Instance.tutorialStage < PlayerStats.TutorialStage.Completed) wearingOnQuit = 2;

			// Starts from a bare avatar so only starting clothes and non-clashing bought items end
			// up worn.
			pc.clothing.Unequip();

			
			List<int> preferencesBestItems = go.GetPlayerStartingClothes();
			foreach (var item in preferencesBestItems)
			{
				pc.clothing.Equip(item);
			}

			/// apply the "equipAtEnd" items onto the player
			/// in the order they were bought
			List<int> boughtClothes = go.GetBoughtItems();
			if (boughtClothes.Count > 0)
			{
				// store is most recent to least recent
				// when those are applied, styles can be overwritten by incorrect styles
				// must reverse the list
				boughtClothes.Reverse();
				mNewWornItems.Clear();

				foreach (var itemID in boughtClothes)
				{
					Item item = db.GetItem(itemID);

					// An item whose slot mask overlaps any already-applied bought item is skipped,
					// so the first accepted purchase in a slot wins.
					if (!IsThereConflict(item, mNewWornItems))
					{
						// for the purposes of tracking this item's Bi tracking ID,
						// (as of now), we will count it as equipped from this store context,
						// even if it is being equipped from the main closet
						FashionistaEventTracker.Instance.RegisterEvent("Equip/Use Item", item.GetAppropriatenessBITIndex(), Limbs.GetSlotCategory(item.slot), item.bi_tracking_ID, wearingOnQuit);

						pc.clothing.Equip(item);
						mNewWornItems.Add(itemID);
					}
				}

				Achievement.Advance<ACDressThePart>(pc.CalculateStyleScore());
			}

			// if the player has changed skintone, track which skintone they chose
			if (pc.clothing.skinToneID != mEquippedSkintoneBeforeEntering)
			{
				// There is no tracking associated witht the skintone index,
				// So whichever one is selected is valid
				
				// load the int value that needs to get sent to server based on the master items list 
				int trackingID = ListManager.GetBITrackingIDByIndex(FashionistaEventTracker.Instance.listManager.lists, "avatar", pc.clothing.skinToneID);
				
				// Skin tone changes are logged with fixed category values and the avatar list's
				// tracking ID.
				FashionistaEventTracker.Instance.RegisterEvent("Equip/Use Item", 7, 21, trackingID, wearingOnQuit);
			}
			
			// Leaving is blocked with a warning unless both the player and the static flag report
			// being dressed.
			if (!pc.isDressed || !dressed)
			{
				if (warningMessage)
				{
					warningMessage.ShowDressupWarningWithBoughtClothes();
				}
			}
			else
			{
				Store.arrivedFromStoreInfo = false;
				LoadingScreen.LoadPrevious();
			}
		}
	}

	/// <summary>
	/// True when the item shares any slot bit with an item in the list; false for a null item or
	/// missing database.
	/// </summary>
	public bool IsThereConflict(Item item, List<int> itemList)
	{
		Database db = Database.Instance;

		if (item != null && db != null)
		{
			int mask = Limbs.GetSlotMask(item.slot);
			// Walks the list backwards, most recently added first; any overlap ends the search.
			for (int i = itemList.Count; i > 0; )
			{
				Item part = db.GetItem(itemList[--i]);
				if ((mask & Limbs.GetSlotMask(part.slot)) != 0) return true;
			}
		}
		return false;
	}
}
