// The menu and popup screens' prefabs that the platform, menu, shop and popup jobs load from Resources ("GUI/..."), built in code since prefabs are not written.
using UnityEngine;

namespace Host
{
	public static class Menus
	{
		/// <summary>Registers each screen as its prefab holds it: the controller and a child for each object its inspector names (see Quests.Screen).</summary>
		public static void Register()
		{
			Quests.Screen("GUI/CreditsMenu", typeof(CreditsController));
			Quests.Screen("GUI/HelpMenu", typeof(HelpMenuController));
			Quests.Screen("GUI/NotificationsMenu", typeof(NotificationsController));
			Quests.Screen("GUI/PurseMenu", typeof(PurseMenuController));
			Quests.Screen("GUI/MyStats", typeof(MyStatsController));
			Quests.Screen("GUI/NEW_EventsListings", typeof(EventListingsController)).GetComponent<EventListingsController>().runwayPanel.AddComponent<RunwayPanelController>();
			Quests.Screen("GUI/NewItemsInShopPopUp", typeof(NewItemsInShopPopUp));
			Quests.Screen("GUI/ConsumablesMenu", typeof(ConsumableMenuController));
			Quests.Screen("GUI/MasteryNotification", typeof(MasteryNotification));
			ShopList();
		}

		/// <summary>The shop list's prefab (GUI/NEW_ShopListings): its two rows, 100 apart, and its cell prefab (ShopListItem with its parts).</summary>
		static void ShopList()
		{
			ShopListingController list = StartScene.Prefab("GUI/NEW_ShopListings", typeof(ShopListingController)).GetComponent<ShopListingController>();
			list.shopItemPrefab = Quests.Screen("GUI/ShopListItem", typeof(ShopListItem));
			list.shopItemsRow1 = new GameObject("Row1");
			list.shopItemsRow2 = new GameObject("Row2");
			list.shopItemsRow1.transform.parent = list.shopItemsRow2.transform.parent = list.transform;
			list.mCellSpacing = 100;
		}
	}
}
