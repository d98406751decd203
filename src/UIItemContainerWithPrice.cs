/*
 * Fills a two-slot price container: the child shop item named TopItem gets the first list entry,
 * and any other child gets the second when the list has more than one.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/UI/Item Container With Price")]
public class UIItemContainerWithPrice : MonoBehaviour
{
	private List<Item> mTotalItemList;
	private UIShopItemWithPrice mBottomBtn;
	private UIShopItemWithPrice mTopBtn;
	
	public void SetContainerList( List<Item> list)
	{
		FindButtons();
		// A one-item list fills only the top slot, and an empty list throws on list[0].
		if(list.Count > 1)
		{
			mTopBtn.shopItem = list[0];
			mTopBtn.visible = true;
			
			if(mBottomBtn)
			{
				mBottomBtn.shopItem = list[1];
				mBottomBtn.visible = true;
			}
		}
		else
		{
			mTopBtn.shopItem = list[0];
			mTopBtn.visible = true;
		}
	}
	
	/// <summary>
	/// When several children are not named TopItem, the last one found becomes the bottom button.
	/// </summary>
	private void FindButtons()
	{
		UIShopItemWithPrice[] shopItems = this.gameObject.GetComponentsInChildren<UIShopItemWithPrice>(true);
		
		foreach(UIShopItemWithPrice item in shopItems)
		{
			if( string.Compare(item.name, "TopItem") == 0)
			{
				mTopBtn = item;
			}
			else
			{
				mBottomBtn = item;
			}
		}
	}
}
