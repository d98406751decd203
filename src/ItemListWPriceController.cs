/*
 * Builds a priced shop list from the database and places the items two per row, with each row made
 * from listItemPrefab and filled through UIItemContainerWithPrice. SetTheListID joins the left
 * selection (item group) and the top selection (style filter) into one two-digit code that picks
 * one of four UpdateList overloads. Each overload filters Database.Instance.items and hands the
 * result to LoadList, which empties the scroll list and rebuilds the rows together with the page
 * and column counts. Start shows the whole database with no filter.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/UI/Item List With Price Controller")]
public class ItemListWPriceController : ItemListControllerBase
{
	public override void Start()
	{
		base.Start();

		this.UpdateList();
	}
	
	public override void RadioButtonSelectedBase(IUIObject obj)
	{
		base.RadioButtonSelectedBase(obj);

		SetTheListID(mLeftSelection, mTopSelection);
	}

	void SetTheListID(int left, int top)
	{
		int itemNum = 0;
		// The left selection is the tens digit (0 all groups, 1 Top, 2 Bottom, 3 Accessory) and
		// the top selection is the units digit (0 no filter, 1 to 5 become typeNum 0 to 4). For
		// example, left 2 and top 3 give 23, which calls UpdateList(2, Item.Group.Bottom); any
		// code not listed shows every item.
		itemNum = 10*left + (top);

		switch (itemNum)
		{
		case 0:
			this.UpdateList();
			break;

		case 1:
			this.UpdateList(0);
			break;
		case 2:
			this.UpdateList(1);
			break;
		case 3:
			this.UpdateList(2);
			break;
		case 4:
			this.UpdateList(3);
			break;
		case 5:
			this.UpdateList(4);
			break;
		case 10:
			this.UpdateList(Item.Group.Top);
			break;
			
		case 11:
			this.UpdateList(0, Item.Group.Top);
			break;
		case 12:
			this.UpdateList(1, Item.Group.Top);
			break;
		case 13:
			this.UpdateList(2, Item.Group.Top);
			break;
		case 14:
			this.UpdateList(3, Item.Group.Top);
			break;
		case 15:
			this.UpdateList(4, Item.Group.Top);
			break;
			
		case 20:
			this.UpdateList(Item.Group.Bottom);
			break;
		case 21:
			this.UpdateList(0, Item.Group.Bottom);
			break;
		case 22:
			this.UpdateList(1, Item.Group.Bottom);
			break;
		case 23:
			this.UpdateList(2, Item.Group.Bottom);
			break;
		case 24:
			this.UpdateList(3, Item.Group.Bottom);
			break;
		case 25:
			this.UpdateList(4, Item.Group.Bottom);
			break;
		case 30:
			this.UpdateList(Item.Group.Accessory);
			break;
		case 31:
			this.UpdateList(0, Item.Group.Accessory);
			break;
		case 32:
			this.UpdateList(1, Item.Group.Accessory);
			break;
		case 33:
			this.UpdateList(2, Item.Group.Accessory);
			break;
		case 34:
			this.UpdateList(3, Item.Group.Accessory);
			break;
		case 35:
			this.UpdateList(4, Item.Group.Accessory);
			break;
		default:
			UpdateList();
			break;
		}
	}

	void LoadList(List<Item> shopList)
	{
		if (scrollList != null)
		{
			// Reset first because this list may have an even count after an odd one.
			mLastIsSingle = false;
			
			int ii = scrollList.Count;
			// Items are removed from the last index down, so the items still waiting to be removed
			// keep their indices.
			while (ii > 0)
			{
				scrollList.RemoveItem(--ii, true);
			}
			
			float theFloat = 0;
			theFloat = shopList.Count / 6.0f;
			// Six items per page, so seven items give 2 pages.
			mPageTotal = Mathf.Ceil(theFloat);
			
			mTotalColumnNum = 0.0f;
			// Two items per row, so seven items give 4 rows but only 3 full pairs, and the last
			// row holds a single item.
			mTotalColumnNum = Mathf.Ceil(shopList.Count / 2.0f);
			
			
			float theFloatF = Mathf.Floor(shopList.Count / 2.0f);
			
			if (mTotalColumnNum > theFloatF)
			{
				mLastIsSingle = true;
			}
			
			if( listItemPrefab != null )
			{
				// Row i holds items i*2 and i*2+1; an empty list creates no rows.
				for( int i = 0; i < theFloatF; i++ )
				{
					List<Item> containerList = new List<Item>();
					containerList.Add( shopList[i*2] );
					containerList.Add( shopList[i*2+1] );
					
					GameObject objectContainer = scrollList.CreateItem( listItemPrefab ).gameObject;
					UIItemContainerWithPrice containerScript = objectContainer.GetComponent<UIItemContainerWithPrice>();
					containerScript.SetContainerList( containerList );
					
				}
				
				// With an odd count, the last item goes alone into a final row.
				if (mLastIsSingle)
				{
					List<Item> containerList = new List<Item>();
					containerList.Add( shopList[shopList.Count-1] );
					
					GameObject objectContainer = scrollList.CreateItem( listItemPrefab ).gameObject;
					UIItemContainerWithPrice containerScript = objectContainer.GetComponent<UIItemContainerWithPrice>();
					containerScript.SetContainerList( containerList );
				}
			}
		}
	}
	
	void UpdateList(int typeNum, Item.Group theGroup)
	{
		List<Item> shopList = new List<Item>();
		foreach (var item in Database.Instance.items)
		{
			if(item.group == theGroup)
			{
				// Only typeNum 0, 2 and 3 have a filter, each keeping items whose matching
				// effective score is above zero; any other typeNum adds nothing, so the list comes
				// out empty.
				switch (typeNum)
				{
				case 0:
					if (item.effectiveCasual > 0)
					{
						shopList.Add(item);
					}
					break;
				case 2:
					if (item.effectiveNightlife > 0)
					{
						shopList.Add(item);
					}
					break;
				case 3:
					if (item.effectiveFormal > 0)
					{
						shopList.Add(item);
					}
					break;
				}
			}
		}
		
		LoadList(shopList);
	}

	void UpdateList(int typeNum)
	{
		List<Item> shopList = new List<Item>();
		foreach (var item in Database.Instance.items)
		{
            // Applies the same style filter as the group overload, but across every group.
            switch (typeNum)
            {
            case 0:
                if (item.effectiveCasual > 0)
                {
                    shopList.Add(item);
                }
                break;
            case 2:
                if (item.effectiveNightlife > 0)
                {
                    shopList.Add(item);
                }
                break;
            case 3:
                if (item.effectiveFormal > 0)
                {
                    shopList.Add(item);
                }
                break;
            }
		}
		
		LoadList(shopList);
	}
	
	void UpdateList()
	{
		List<Item> shopList = new List<Item>();
		foreach (var item in Database.Instance.items)
		{
			
			shopList.Add(item);
		}
		
		LoadList(shopList);
	}

	void UpdateList(Item.Group theGroup)
	{
		List<Item> shopList = new List<Item>();
		foreach (var item in Database.Instance.items)
		{
			if (item.group == theGroup)
			{
				shopList.Add(item);
			}
		}
		
		LoadList(shopList);
	}

	/// <summary>
	/// Unequips every equipped item except those in the LongHair, ShortHair, Eyes and Mouth slots,
	/// so hair and facial features stay on the player.
	/// </summary>
	void UnDress()
	{
		Clothing clothing = Player.Instance.gameObject.GetComponentInChildren<Clothing>();
		List<int> equippedIDs = new List<int>();
		clothing.GetEquippedItems(equippedIDs);
		foreach (var itemID in equippedIDs)
		{
			Limbs.Slot theSlot = Database.Instance.GetItem(itemID).slot;
			if (theSlot != Limbs.Slot.LongHair && theSlot != Limbs.Slot.ShortHair && theSlot != Limbs.Slot.Eyes && theSlot != Limbs.Slot.Mouth)
			{
				clothing.Unequip(itemID);
			}
		}
	}
}
