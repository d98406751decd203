// The menu and popup screens' prefabs that the platform, menu and popup jobs load from Resources ("GUI/..."), built in code since prefabs are not written.
using UnityEngine;

namespace Host
{
	public static class Menus
	{
		/// <summary>Registers each screen as its prefab holds it: the controller, a child for each object its inspector names and a button for each tap handler (see Quests.Screen).</summary>
		public static void Register()
		{
			Quests.Screen("GUI/CreditsMenu", typeof(CreditsController), "OnClickBack");
			Quests.Screen("GUI/HelpMenu", typeof(HelpMenuController), "OnClickBack");
			Quests.Screen("GUI/NotificationsMenu", typeof(NotificationsController), "OnClickBack");
			Quests.Screen("GUI/PurseMenu", typeof(PurseMenuController), "OnClickMyStuff", "OnClickStats", "OnClickAchievements", "OnClickBoyfriends", "OnClickCelebrities", "OnClickSettings", "OnClickBack");
			Quests.Screen("GUI/MyStats", typeof(MyStatsController), "OnClickBack");
			NewItemsInShopPopUp newItems = Screens.Screen<NewItemsInShopPopUp>("GUI/NewItemsInShopPopUp");
			Quests.Buttons(newItems.rootObject, newItems, "OkButton");
			MasteryNotification mastery = Screens.Screen<MasteryNotification>("GUI/MasteryNotification");
			Quests.Buttons(mastery.root, mastery, "OnClickOkay");

			// The inventory: its back button, and a slot (its count, its buy-more icon and its button) per energy, confidence and battle-item consumable.
			ConsumableMenuController inventory = Quests.Screen("GUI/ConsumablesMenu", typeof(ConsumableMenuController)).GetComponent<ConsumableMenuController>();
			Quests.Button(inventory.backButton, inventory, "OnClickBack");
			foreach (Consumable consumable in GameObject.Find("ConsumableDatabase").GetComponentsInChildren<Consumable>())
			{
				if (consumable.type != Consumable.Type.Energy && consumable.type != Consumable.Type.Confidence && consumable.type != Consumable.Type.BattleItems) continue;
				ConsumableItem slot = Quests.Child(inventory.gameObject, consumable.consumableName).AddComponent<ConsumableItem>();
				slot.consumableItemID = consumable.itemID;
				Quests.Child(slot.gameObject, "Count").AddComponent<SpriteText>();
				slot.iconPremium = Quests.Child(slot.gameObject, "iconPremium");
				slot.iconPremium.AddComponent<UISprite>();
				Quests.Button(Quests.Child(slot.gameObject, "OnClickIcon"), slot, "OnClickIcon");
			}
		}
	}
}
