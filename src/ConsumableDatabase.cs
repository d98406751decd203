/*
 * Keeps one static list of the Consumable components under this object and answers lookups against
 * it. Awake fills the list, filtering it when a native check returns true. createDinamicArrayIAP
 * rebuilds it with a caller-given pack limit. updateFromServer then rewrites the amounts and
 * prices of its cash items, so the list must be built first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class ConsumableDatabase : MonoBehaviour {
			
	/// <summary>
	/// Mirrors Consumable ID's
	/// </summary>
	public enum ConsumableID {
		NastyGossip = 3006,
		BadHairDay = 3004,
		FashionTip = 3005,
		BoyfriendMotivation = 3007,
		SmallEnergy = 4000,
		MediumEnergy = 4001,
		LargeEnergy = 4002,
		SmallConfidence = 3000,
		MediumConfidence = 3001,
		LargeConfidence = 3002
	}
	
	public static List<Consumable> fullList = new List<Consumable>();
	
	[DllImport("androidcore")]
	private extern static bool UnityOS_isKStore();
	
	private static ConsumableDatabase mInstance = null;
	public static ConsumableDatabase Instance {
		get { return mInstance; }
	}
	
	void Awake () {
		mInstance = this;

		Consumable[] all = GetComponentsInChildren<Consumable>();
		fullList.Clear();
		
		int diamondCount = 0;
		int coinCount = 0;
				
		// When the native check is true, diamonds are kept only as Cash items with IDs 1000 to
		// 1004, up to 5. Coins are kept as Cash items with IDs 2000 to 2004 or as item 2006 at any
		// cost, up to 6 in child order. Every other type is kept.
		foreach( Consumable i in all ) {
			if(UnityOS_isKStore()){
				if(i.type == Consumable.Type.Diamonds){
					if(diamondCount < 5 && i.costType == Consumable.CostType.Cash && i.itemID >= 1000 && i.itemID <= 1004){						
						fullList.Add(i);
						diamondCount++;
					}
				}else if(i.type == Consumable.Type.Coins){
					if(coinCount < 6 && i.costType == Consumable.CostType.Cash && i.itemID >= 2000 && i.itemID <= 2004){						
						fullList.Add(i);
						coinCount++;
					}else if(coinCount < 6 && i.itemID == 2006){
						fullList.Add(i);
						coinCount++;
					}
				}else{
					fullList.Add(i);	
				}
			}else{
				fullList.Add(i);	
			}
			
		}
	}
	
	/// <summary>
	/// Needs Awake to have run, since it reads mInstance. It ignores the native check, widens the
	/// ID ranges to 1005 and 2005, and keeps up to size diamond packs and size+1 coin packs (5 and
	/// 6 for size 5).
	/// </summary>
	public static void createDinamicArrayIAP(int size){
		Consumable[] all = mInstance.gameObject.GetComponentsInChildren<Consumable>();
		fullList.Clear();
		
		int diamondCount = 0;
		int coinCount = 0;
		foreach( Consumable i in all ) {
			if(i.type == Consumable.Type.Diamonds){
				if(diamondCount < size && i.costType == Consumable.CostType.Cash && i.itemID >= 1000 && i.itemID <= 1005){						
					fullList.Add(i);
					diamondCount++;
				}
			}else if(i.type == Consumable.Type.Coins){
				if(coinCount < size+1 && i.costType == Consumable.CostType.Cash && i.itemID >= 2000 && i.itemID <= 2005){						
					fullList.Add(i);
					coinCount++;
				}else if(coinCount < size+1 && i.itemID == 2006){
					fullList.Add(i);
					coinCount++;
				}
			}else{
				fullList.Add(i);
			}	
		}
	}
	
	/// <summary>
	/// Pairs products with cash consumables by rank of amount within each group (Diamonds, and
	/// everything else), so the k-th smallest consumable takes the k-th smallest product's amount
	/// and price. With items of 10, 25 and 100 and products of 12, 30 and 120, the 25 item becomes
	/// 30.
	/// </summary>
	public static void updateFromServer(StoreFacade.CProductInfo[] products) {
		// prepare the product lists
		SortedList<int, StoreFacade.CProductInfo> d_productsList = new SortedList<int, StoreFacade.CProductInfo>();
		SortedList<int, StoreFacade.CProductInfo> c_productsList = new SortedList<int, StoreFacade.CProductInfo>();

		int productsLength = products.Length;
		for(int i=0;i<productsLength;i++){
			if(products[i].type == Consumable.Type.Diamonds){
				// SortedList.Add throws on a repeated key, so two products in one group with the
				// same amount stop the update.
				d_productsList.Add(products[i].amount, products[i]);
			}else{
				c_productsList.Add(products[i].amount, products[i]);
			}
		}
		
		SortedList<int, Consumable> d_listSort = new SortedList<int, Consumable>();
		SortedList<int, Consumable> c_listSort = new SortedList<int, Consumable>();
		foreach(Consumable i in fullList) {
			if(i.costType == Consumable.CostType.Cash){
				if(i.type == Consumable.Type.Diamonds){
					d_listSort.Add(i.amount, i);
				}else{
					c_listSort.Add(i.amount, i);
				}
			}
		}
		foreach(Consumable i in fullList) {
			if(i.costType == Consumable.CostType.Cash){
				SortedList<int, Consumable> list;
				SortedList<int, StoreFacade.CProductInfo> plist;
				if(i.type == Consumable.Type.Diamonds){
					list = d_listSort;
					plist = d_productsList;
				}else{
					list = c_listSort;
					plist = c_productsList;
				}
				// Each group needs at least as many products as cash consumables, or Values[index]
				// is out of range. Because amounts are overwritten here, a later call ranks items
				// by the new amounts.
				int index = list.IndexOfValue(i);
				i.amount = plist.Values[index].amount;
				i.price = (float)plist.Values[index].price;
			}
		}
	}
	
	/// <summary>
	/// Clears the instance only if it is this one, so a newer instance set in its own Awake is
	/// kept; fullList is left as it is.
	/// </summary>
	void OnDestroy () {
		if(mInstance == this)
		{
			mInstance = null;
		}
	}
	
	public Consumable GetConsumable (int itemID) {
		foreach(Consumable i in fullList) {
			if(i.itemID == itemID)
			{
				return i;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns true if the player has an energygiving consumable (in possession)
	/// </summary>
	public bool PlayerHasEnergyConsumable () {
		// Weekly bonus entries (bonus other than NULL) are not counted, even when owned.
		foreach(Consumable i in fullList) {
			if(i.type == Consumable.Type.Energy && i.ownedAmount > 0
				&& i.bonus == Consumable.WeeklyBonus.NULL){
				return true; 
			}
		}
		
		return false;
	}
	

	/// <summary>
	/// Returns true if the player has a confidencegiving consumable (in possession)
	/// </summary>
	public bool PlayerHasConfidenceConsumable () {
		foreach(Consumable i in fullList) {
			if(i.type == Consumable.Type.Confidence && i.ownedAmount > 0
				&& i.bonus == Consumable.WeeklyBonus.NULL){
				return true; 
			}
		}
		
		return false;
	}
	
	public void AddConsumable(ConsumableID itemID, int added){
		Consumable item = GetConsumable((int)itemID);
		if(item){
			// Caps the count at 999; an ID that is not in fullList does nothing.
			item.ownedAmount = Mathf.Min(item.ownedAmount + added, 999);
		}
	}
}
