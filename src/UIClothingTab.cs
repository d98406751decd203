/*
 * A click sets this tab as the active sliding tab and writes its page, group and price into the
 * shared GridOfClothes filters.
 */
using UnityEngine;

[AddComponentMenu("UI/Clothing Tab")]
public class UIClothingTab : MonoBehaviour 
{
	public GridOfClothes.Page page;
	public UIItem.Price price;
	
	public UISlidingTab.Tab tabID = UISlidingTab.Tab.None;
	
	public Item.Group group = Item.Group.Face;
	
	void OnClick()
	{
		UISlidingTab.activeTab = tabID;
        GridOfClothes.page = page;
		GridOfClothes.group = group;
		GridOfClothes.price = price;
	}
}
