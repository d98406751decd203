// The list screens' prefabs that the game loads from Resources ("GUI/..."), built in code since prefabs are not written: the
// purse's achievements, boyfriend and celebrity collections, the party listings and the daily lotto, each with the parts its
// code looks up and the row prefab its grid makes rows from. Art is blank.
using UnityEngine;

namespace Host
{
	public static class Collections
	{
		/// <summary>Registers the five screens under their Resources paths.</summary>
		public static void Register()
		{
			AchievementsMenu();
			BoyfriendCollection();
			CelebrityCollection();
			EventListings();
			Lotto();
		}

		/// <summary>The achievements menu: a scroll list whose grid makes a row per achievement (title, description, five ribbons and their outlines, the progress bar).</summary>
		static void AchievementsMenu()
		{
			GameObject row = Part(null, "AchievementItem", typeof(AchievementMenuItem));
			AchievementMenuItem item = row.GetComponent<AchievementMenuItem>();
			item.achievementTitle = Part<SpriteText>(row, "Title");
			item.achievementDescription = Part<SpriteText>(row, "Description");
			for (int i = 1; i <= 5; i++)
			{
				typeof(AchievementMenuItem).GetField("ribbon" + i).SetValue(item, Part(row, "Ribbon" + i, typeof(UISprite)));
				typeof(AchievementMenuItem).GetField("ribbon" + i + "Outline").SetValue(item, Part(row, "Ribbon" + i + "Outline", typeof(UISprite)));
			}
			Part(row, "Bar", typeof(UISprite), typeof(UISpriteProgressBar));
			PlayerLoop.RegisterResource("GUI/AchievementsMenu/AchievementItem", row);

			GameObject menu = Menu("AchievementsMenu", typeof(AchievementsMenuController));
			GridOfAchievements grid = Grid<GridOfAchievements>(menu, row);
			menu.GetComponent<AchievementsMenuController>().scrollList = grid.transform.parent.gameObject;
			grid.slidingWindow = menu.GetComponent<UISlidingWindow>();
			grid.scrollViewCamera = Part<Camera>(menu, "ScrollCamera");
			grid.cameraInput = grid.scrollViewCamera.gameObject.AddComponent<UIMouse>();
			PlayerLoop.RegisterResource("GUI/AchievementsMenu", menu);
		}

		/// <summary>The boyfriend collection: a scroll list whose grid makes a row per job category (its title, its four jobs, the reward's tile and name, and whether it is owned).</summary>
		static void BoyfriendCollection()
		{
			GameObject row = Part(null, "BoyfriendRow", typeof(BoyfriendRow));
			BoyfriendRow boyfriends = row.GetComponent<BoyfriendRow>();
			boyfriends.txtTitle = Part<SpriteText>(row, "Title");
			for (int i = 1; i <= 4; i++)
			{
				BoyfriendItem job = Part<BoyfriendItem>(row, "Job" + i);
				job.lockedRoot = Part(job.gameObject, "Locked", typeof(UISprite));
				Quests.Buttons(job.lockedRoot, job, "OnClickUnlock");	// the locked job's unlock button
				job.unlockedRoot = Part(job.gameObject, "Unlocked", typeof(UISprite));
				job.iconJob = Part<UISprite>(job.gameObject, "Icon");
				job.txtJobTitle = Part<SpriteText>(job.gameObject, "Title");
				job.txtCost = Part<SpriteText>(job.gameObject, "Cost");
				typeof(BoyfriendRow).GetField("boyfriendJob" + i).SetValue(boyfriends, job);
			}
			boyfriends.clothingItem = Part(row, "Reward", typeof(UISprite), typeof(UIItem)).GetComponent<UIItem>();
			boyfriends.clothingItem.thumbnail = Part<ItemThumbnail>(boyfriends.clothingItem.gameObject, "Thumbnail");
			boyfriends.txtClothing = Part<SpriteText>(row, "Clothing");
			boyfriends.iconPurchased = Part<UISprite>(row, "Purchased");
			PlayerLoop.RegisterResource("GUI/BoyfriendCollection/BoyfriendRow", row);

			GameObject menu = Menu("BoyfriendCollection", typeof(BoyfriendCollectionController));
			GridOfBoyfriends grid = Grid<GridOfBoyfriends>(menu, row);
			menu.GetComponent<BoyfriendCollectionController>().scrollList = grid.transform.parent.gameObject;
			grid.slidingWindow = menu.GetComponent<UISlidingWindow>();
			grid.scrollViewCamera = Part<Camera>(menu, "ScrollCamera");
			grid.cameraInput = grid.scrollViewCamera.gameObject.AddComponent<UIMouse>();
			PlayerLoop.RegisterResource("GUI/BoyfriendCollection", menu);
		}

		/// <summary>The celebrity collection: a grid, filled once the window has slid in, that makes a row per celebrity category with an icon per celebrity of it (one each in the shipped data).</summary>
		static void CelebrityCollection()
		{
			GameObject row = Part(null, "CelebrityRow", typeof(CelebrityListItem));
			row.GetComponent<CelebrityListItem>().categoryTxt = Part<SpriteText>(row, "Category");
			CelebrityIcon icon = Part<CelebrityIcon>(row, "Icon");
			icon.npcName = Part<SpriteText>(icon.gameObject, "Name");
			icon.checkMark = Part<UISprite>(icon.gameObject, "CheckMark");
			icon.silhouette = Part<UISprite>(icon.gameObject, "Silhouette");
			PlayerLoop.RegisterResource("GUI/CelebrityCollection/CelebrityRow", row);

			GameObject menu = Menu("CelebrityCollection", typeof(CelebrityCollectionsController));
			GridOfCelebrities grid = Grid<GridOfCelebrities>(menu, row);
			grid.enabled = true;	// no OnState switches it: it stays on, and fills when the window has slid in
			grid.scrollViewCamera = Part<Camera>(menu, "ScrollCamera");
			PlayerLoop.RegisterResource("GUI/CelebrityCollection", menu);
		}

		/// <summary>
		/// The party listings: a tab (radio button) per district and one for the runway, the scroll list whose grid makes a row per
		/// party of the district (the row with a child per widget, see Quests.Screen), the drag area and scroll bar, and the runway panel.
		/// </summary>
		static void EventListings()
		{
			GameObject row = Quests.Screen("GUI/NEW_EventsListings/EventItem", typeof(EventItem));
			EventItem item = row.GetComponent<EventItem>();
			Quests.Button(item.actionButton.gameObject, item, "OnClickAction");
			GameObject menu = Menu("NEW_EventsListings", typeof(EventListingsController));
			EventListingsController listings = menu.GetComponent<EventListingsController>();
			listings.slideWindow = menu.GetComponent<UISlidingWindow>();
			listings.eventItemPrefab = row;
			listings.grid = Grid<GridOfEvents>(menu, row);
			listings.scrollList = listings.grid.transform.parent.gameObject;
			listings.grid.scrollViewCamera = listings.scrollListCamera = Part<Camera>(menu, "ScrollCamera");
			listings.dragAreaCollider = Part<BoxCollider>(menu, "DragArea");
			listings.scrollBarObject = Part(menu, "ScrollBar");
			listings.runwayPanel = Part(menu, "Runway Panel", typeof(RunwayPanelController));
			// The runway panel's private fields: the judge button (the "Enabled" state of its toggle, whose "Disabled" state warns), the
			// wait's text, and the enter, status and leaderboard buttons; with the about and Fashion Week banner buttons.
			RunwayPanelController runway = listings.runwayPanel.GetComponent<RunwayPanelController>();
			UIStateToggle judge = Part<UIStateToggle>(listings.runwayPanel, "judgeButtonStates");
			GameObject[] states = { Part(judge.gameObject, "Enabled"), Part(judge.gameObject, "Disabled") };
			Screens.Set(judge, "states", states);
			Screens.Set(runway, "judgeButtonStates", judge);
			Screens.Set(runway, "judgeButton", states[0]);
			Screens.Set(runway, "judgeTimeToWait", Part<SpriteText>(listings.runwayPanel, "judgeTimeToWait"));
			Quests.Button(states[0], runway, "OnClickJudge");
			Quests.Button(states[1], runway, "OnClickJudgeDisabled");
			foreach (var (part, handler) in new[] { ("enterButton", "OnClickEnterRunway"), ("statusButton", "OnClickStatus"), ("leaderboardButton", "OnClickLeaderboards") })
			{
				GameObject button = Part(listings.runwayPanel, part);
				Quests.Button(button, runway, handler);
				Screens.Set(runway, part, button);
			}
			Quests.Buttons(listings.runwayPanel, runway, "OnClickAboutRunway", "OnClickFWBanner");
			listings.radiobuttons = new UIRadioButton[4];
			foreach (EventListingsController.EventListTab tab in System.Enum.GetValues(typeof(EventListingsController.EventListTab)))
			{
				EventListTabBtn button = Part(menu, tab + "Tab", typeof(EventListTabBtn), typeof(BoxCollider)).GetComponent<EventListTabBtn>();
				button.tab = tab;
				listings.radiobuttons[(int)tab] = button;
			}
			listings.quartierLatinButton = (EventListTabBtn)listings.radiobuttons[(int)EventListingsController.EventListTab.QuartierLatin];
			listings.quartierLatinButton.selected = true;
			listings.runwayButton = (EventListTabBtn)listings.radiobuttons[(int)EventListingsController.EventListTab.Runway];
			PlayerLoop.RegisterResource("GUI/NEW_EventsListings", menu);
		}

		/// <summary>
		/// The daily lotto: the popup, whose root holds the wheel, the streak's text and five arrows, the exit button and the girl's
		/// place, with the prizes around the wheel (four quarters of coins); and the winner popup sliding in with the reward, an
		/// icon per reward type and its back, okay and spin-again buttons.
		/// </summary>
		static void Lotto()
		{
			GameObject prefab = Part(null, "Daily Lotto Root");
			DailyLotto lotto = Part<DailyLotto>(prefab, "Daily Lotto");
			lotto.root = Part(lotto.gameObject, "Root");
			lotto.wheel = Part<UIButton>(lotto.root, "Wheel");
			lotto.consecutiveDaysText = Part<SpriteText>(lotto.root, "Days");
			for (int i = 1; i <= 5; i++)
				typeof(DailyLotto).GetField("progressArrow" + i).SetValue(lotto, Part<UISprite>(lotto.root, "Arrow" + i));
			lotto.exitButtonRoot = Part(lotto.root, "Exit");
			Quests.Button(lotto.exitButtonRoot, lotto, "OnClickBack");	// asks whether to leave
			lotto.playerLocation = Part(lotto.root, "PlayerLocation");
			lotto.minimumSpeed = 10;
			lotto.RandomItems = new int[0];
			int[] coins = { 20, 50, 100, 200 };
			lotto.prizes = new Prize[coins.Length];
			for (int i = 0; i < coins.Length; i++)
				lotto.prizes[i] = new Prize { type = Prize.Type.Coins, amount = coins[i], startAngle = -180 + 90 * i, endAngle = -90 + 90 * i };

			DailyLottoWinnerUI winner = lotto.winnerPopUp = Part<DailyLottoWinnerUI>(prefab, "Winner");
			winner.root = Part(winner.gameObject, "Root", typeof(UISlidingWindow));
			winner.root.GetComponent<UISlidingWindow>().activeState = UISlidingWindow.State.Opened;
			winner.txtReward = Part<SpriteText>(winner.root, "Reward");
			winner.icons = new System.Collections.Generic.List<UISprite>();
			foreach (DailyLottoWinnerUI.IconType type in new[] { DailyLottoWinnerUI.IconType.Diamonds, DailyLottoWinnerUI.IconType.Coins, DailyLottoWinnerUI.IconType.XP })
				winner.icons.Add(Part<UISprite>(winner.root, type.ToString()));
			Quests.Buttons(winner.root, winner, "OnClickBack", "OnClickOkay", "OnClickSpinAgain");
			PlayerLoop.RegisterResource("GUI/Daily Lotto Root", prefab);
		}

		/// <summary>A menu's root: the controller on a sliding window that comes in from y = -2000, where the menu is placed, and its back button.</summary>
		static GameObject Menu(string name, System.Type controller)
		{
			GameObject menu = Part(null, name, controller, typeof(UISlidingWindow));
			UISlidingWindow window = menu.GetComponent<UISlidingWindow>();
			window.activeState = UISlidingWindow.State.Opened;
			window.inactivePos = new Vector3(0, -2000, 0);
			Quests.Buttons(menu, (MonoBehaviour)menu.GetComponent(controller), "OnClickBack");
			return menu;
		}

		/// <summary>The menu's scroll list and its grid, one row a cell down a column; the grid runs only while the menu is shown.</summary>
		static T Grid<T>(GameObject menu, GameObject row) where T : GridOfIcons
		{
			T grid = Part<T>(Part(menu, "ScrollList"), "Grid");
			grid.enabled = false;
			grid.prefab = row;
			grid.maxColumns = 1;
			grid.maxRows = 100;
			grid.cellSize = new Vector2(600, 150);
			return grid;
		}

		/// <summary>A prefab part, built inactive so that nothing wakes before the prefab is registered as an asset.</summary>
		static GameObject Part(GameObject parent, string name, params System.Type[] components)
		{
			GameObject go = new GameObject(name);
			go.active = false;
			foreach (System.Type t in components) go.AddComponent(t);
			if (parent != null) go.transform.parent = parent.transform;
			return go;
		}

		static T Part<T>(GameObject parent, string name) where T : Component
		{
			return Part(parent, name, typeof(T)).GetComponent<T>();
		}
	}
}
