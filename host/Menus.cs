// The menu and popup screens' prefabs that the platform, menu and popup jobs load from Resources ("GUI/..."), built in code since prefabs are not written.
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
			Quests.Screen("GUI/NewItemsInShopPopUp", typeof(NewItemsInShopPopUp));
			Quests.Screen("GUI/ConsumablesMenu", typeof(ConsumableMenuController));
			Quests.Screen("GUI/MasteryNotification", typeof(MasteryNotification));
		}
	}
}
