/*
 * Records the clothing and skin tone equipped when the closet opens and, on click, logs an
 * analytics event for each item equipped since then and for a changed skin tone.
 */
using UnityEngine;
using System.Collections.Generic;

public class BiTrackEquippedItems : MonoBehaviour 
{
	int equippedSkintoneBeforeEntering = 0;
	List<int> equippedItemsBeforeEnteringCloset = new List<int>();
	
	/// <summary>
	/// If PlayerClothes is missing here the snapshot stays empty, so every item equipped at click
	/// time counts as new.
	/// </summary>
	void Start () 
	{	
		if(PlayerClothes.Instance)
		{
			PlayerClothes.Instance.clothing.GetEquippedItems(equippedItemsBeforeEnteringCloset);
			equippedSkintoneBeforeEntering = PlayerClothes.Instance.clothing.skinToneID;
		}
		
	}
	
	void OnClick()
	{
		List<int> equippedItemsAfterExitingCloset = new List<int>();
		if(PlayerClothes.Instance)
		{
			// Location code: 0 closet, 1 starter wardrobe, 2 tutorial; the tutorial check runs
			// last, so it overrides the wardrobe case.
			int gridLocationLoadedFrom = 0; //closet
			if(GridOfClothes.tabToLoad == UISlidingTab.Tab.Wardrobe && LoadingScreen.previousStoreTypeBITID == 0)
			{
				gridLocationLoadedFrom = 1;	// starter wardrobe
			}
			if(PlayerStats.Instance && (int) PlayerStats.Instance.tutorialStage < 4)
			{
				gridLocationLoadedFrom = 2; // tutorial
			}
			PlayerClothes.Instance.clothing.GetEquippedItems(equippedItemsAfterExitingCloset);
			
			Database db = Database.Instance;
			if(db)
			{
				foreach(int i in equippedItemsAfterExitingCloset)
				{
					// Only additions are logged; removed items are not reported.
					if(!equippedItemsBeforeEnteringCloset.Contains(i))
					{
						Item clothingItem = db.GetItem(i);
						FashionistaEventTracker.Instance.RegisterEvent("Equip/Use Item",
						new object[] { clothingItem.GetAppropriatenessBITIndex(), Limbs.GetSlotCategory(clothingItem.slot),clothingItem.bi_tracking_ID, gridLocationLoadedFrom});
					}
				}
			}
			if(PlayerClothes.Instance.clothing.skinToneID != equippedSkintoneBeforeEntering)
			{
				int bittrackingID = ListManager.GetBITrackingIDByIndex(FashionistaEventTracker.Instance.listManager.lists, "avatar", PlayerClothes.Instance.clothing.skinToneID);
				FashionistaEventTracker.Instance.RegisterEvent("Equip/Use Item",
					new object[] { 7, 21, bittrackingID, gridLocationLoadedFrom});
			}
			
		}
	}

}
