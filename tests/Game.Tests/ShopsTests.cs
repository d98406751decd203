// Shops through the game's own classes: racks, the store panel, scenery searches, doors and the shop directory.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static TestGame;

public class ShopsTests
{
	// A created player past the tutorials, after the game's own start, in the given scene.
	static PlayerStats Begin(int coins = 500, int diamonds = 50, string scene = "Int_BEO")
	{
		// Coins, diamonds and energy are set to known values after the start, so each later check
		// is exact: one search takes energy from 10 to 9.
		TestGame.StartCreated(scene);
		PlayerStats stats = PlayerStats.Instance;
		stats.coins = coins;
		stats.diamonds = diamonds;
		stats.energy = 10;
		return stats;
	}

	static StoreID StoreOf(string scene)
	{
		// First throws when no store has that scene, so a wrong scene name fails the test here.
		return StoreIDs.Instance.storeIDs.First(s => s.sceneName == scene);
	}

	// A shop interior as its scene holds it: the store, its racks (each with a stand point), the shop menu and the search bar.
	internal static Store BuildShop(string scene, int[] items, params string[] racks)
	{
		// A shop that the directory does not list (Fashion Week) holds its own store ID.
		StoreID id = StoreIDs.Instance.storeIDs.FirstOrDefault(s => s.sceneName == scene) ?? Child(null, scene, typeof(StoreID)).GetComponent<StoreID>();
		// For a store the directory lists this writes back the same name; for a new StoreID it
		// gives the blank one its scene.
		id.sceneName = scene;
		PlayerLoop.Build(() =>
		{
			Store store = Child(null, "Store", typeof(Store)).GetComponent<Store>();
			store.storeID = id;
			// A single collection named "all" holds every given item, and each rack points at it,
			// so every rack draws from the same list.
			store.storeCollections = new[] { new Store.ItemCollection { name = "all", items = items } };
			foreach (string rackID in racks)
			{
				// The rack's object is named after its rack ID, which is how Rack finds it again
				// by name.
				GameObject rack = Child(null, rackID, typeof(ClothingRackClick));
				rack.GetComponent<ClothingRackClick>().rackID = rackID;
				rack.GetComponent<ClothingRackClick>().collections = new[] { "all" };
				// The player walks to the stand point before the search starts.
				Child(rack, "StandPoint").transform.position = new Vector3(1, 0, 0);
			}
			GameObject shop = Child(null, "ShopMenu", typeof(ShopGUIController));
			ShopGUIController gui = shop.GetComponent<ShopGUIController>();
			gui.shopMenuRoot = Child(shop, "Root");
			gui.buyButton = Child(gui.shopMenuRoot, "Buy");
			gui.purchasedIcon = Child(gui.shopMenuRoot, "Purchased");
			GameObject thumb = new GameObject("RackThumbnail", typeof(RackThumbnailController));
			// The thumbnail is both registered as a resource and set on the shop menu, so either
			// lookup finds it.
			PlayerLoop.RegisterResource("Tests/RackThumbnail", thumb);
			gui.thumbnailPopUpPrefab = thumb;
			GameObject bar = Child(null, "SearchBar", typeof(SearchBarUI));
			bar.GetComponent<SearchBarUI>().searchBarRoot = Child(bar, "Root");
		});
		// Two frames let the new objects start before Store.Instance is read.
		PlayerLoop.Run(2);
		return Store.Instance;
	}

	internal static ClothingRackClick Rack(string rackID)
	{
		// GameObject.Find only sees active objects, so the rack must still be active.
		return GameObject.Find(rackID).GetComponent<ClothingRackClick>();
	}

	// The tap the mouse emulator sends, then the walk and the search bar.
	internal static void Tap(Component target)
	{
		target.gameObject.SendMessage("EmulatedOnMouseTap", Vector2.zero);
		// The 150 frames are a fixed budget for the walk and the search bar; if these take longer,
		// the checks see the rack before its search.
		PlayerLoop.Run(150);
	}

	[Fact]
	public void SearchingARackThenBuyingItsItemSpendsEnergyAndThePriceAndUnlocksIt()
	{
		PlayerStats stats = Begin();
		int xp = stats.currentXP;
		BuildShop("Int_BEO", new[] { 1000 }, "BEO_rack1", "BEO_rack2");

		Tap(Rack("BEO_rack1"));

		Xunit.Assert.Empty(PlayerLoop.Exceptions);
		// Energy falls from 10 to 9 for the first search of a rack.
		Xunit.Assert.Equal(9, stats.energy);
		Xunit.Assert.True(stats.currentXP > xp);
		Xunit.Assert.Equal(1000, Rack("BEO_rack1").mCurrentItem.itemID);
		Xunit.Assert.True(ShopGUIController.Instance.IsActive());
		// One of the two racks is searched.
		Xunit.Assert.Equal(1, Store.Instance.NumberOfRacksSearched);

		ShopGUIController.Instance.BuyClothing();

		// 500 coins less the 100 that item 1000 costs leaves 400.
		Xunit.Assert.Equal(400, stats.coins);
		Xunit.Assert.True(PlayerClothes.Instance.HasUnlocked(1000));
		Xunit.Assert.True(Rack("BEO_rack1").itemWasBought);
		// The shop menu closes after a purchase.
		Xunit.Assert.False(ShopGUIController.Instance.IsActive());
	}

	// The popup's right-hand button (Yes / OK), as a tap on it calls it, and the frame its Invoke runs in.
	static void ClickYes()
	{
		WarningPopUp.Instance.SendMessage("OnClickBtn2");
		PlayerLoop.Run(2);
	}

	[Fact]
	public void BuyingWithTooLittleMoneyKeepsTheMenuOpenAndReopeningASearchedRackIsFree()
	{
		PlayerStats stats = Begin(diamonds: 10);
		BuildShop("Int_BEO", new[] { 5001 }, "BEO_rack1");
		Tap(Rack("BEO_rack1"));

		ShopGUIController.Instance.BuyClothing();

		// The failed purchase leaves the 10 diamonds untouched and keeps the menu open.
		Xunit.Assert.Equal(10, stats.diamonds);
		Xunit.Assert.False(PlayerClothes.Instance.HasUnlocked(5001));
		Xunit.Assert.True(ShopGUIController.Instance.IsActive());

		ShopGUIController.Instance.Close();
		// With no energy left, the second tap can only open the rack if a searched rack needs
		// none.
		stats.energy = 0;
		Tap(Rack("BEO_rack1"));
		Xunit.Assert.True(ShopGUIController.Instance.IsActive());
		Xunit.Assert.Equal(5001, Rack("BEO_rack1").mCurrentItem.itemID);
		// The count stays at 1, so the rack is not searched a second time.
		Xunit.Assert.Equal(1, Store.Instance.NumberOfRacksSearched);
	}

	[Fact]
	public void ARackNeedsEnergyForItsFirstSearch()
	{
		PlayerStats stats = Begin();
		// Energy is set to 0 before the shop is built, so the first search cannot start.
		stats.energy = 0;
		BuildShop("Int_BEO", new[] { 1000 }, "BEO_rack1");

		Tap(Rack("BEO_rack1"));

		Xunit.Assert.Null(Rack("BEO_rack1").mCurrentItem);
		Xunit.Assert.False(ShopGUIController.Instance.IsActive());
		Xunit.Assert.Equal(0, Store.Instance.NumberOfRacksSearched);
	}

	// The store panel and the racks-searched popup, as the shop's HUD holds them.
	static StorePanelUIController StorePanel()
	{
		StorePanelUIController panel = null;
		PlayerLoop.Build(() =>
		{
			panel = Child(null, "StorePanel", typeof(StorePanelUIController)).GetComponent<StorePanelUIController>();
			GameObject popUp = Child(null, "RacksSearched", typeof(RacksSearchedPopUpUI));
			RacksSearchedPopUpUI racks = popUp.GetComponent<RacksSearchedPopUpUI>();
			racks.root = Child(popUp, "Root");
			racks.okayButton = Child(racks.root, "Ok");
			racks.restockNowButton = Child(racks.root, "Restock");
		});
		// Two frames let the panel and the popup start before they are used.
		PlayerLoop.Run(2);
		return panel;
	}

	[Fact]
	public void SearchingEveryRackGivesTwoXpARackAndAPaidRestockRefillsThemAtTheStoresPrice()
	{
		PlayerStats stats = Begin(diamonds: 50);
		Store store = BuildShop("Int_BEO", new[] { 1000 }, "BEO_rack1", "BEO_rack2");
		StorePanelUIController panel = StorePanel();
		Tap(Rack("BEO_rack1"));
		// XP is read after the first rack, so only the second search and the all-racks bonus are
		// measured.
		int xp = stats.currentXP;

		Tap(Rack("BEO_rack2"));

		// The second search gives 1 XP, and searching every rack adds 2 per rack: 1 + 2 × 2 = 5.
		Xunit.Assert.Equal(xp + 1 + 4, stats.currentXP);
		Xunit.Assert.True(RacksSearchedPopUpUI.Instance.root.active);
		// The popup is closed first; restock is then asked for from the store panel.
		RacksSearchedPopUpUI.Instance.OnClickExit();
		Xunit.Assert.True(store.AllRacksSearched);

		// With a restock price of 5 the confirmation shows "5", and paying takes 50 to 45
		// diamonds.
		store.restockPrice = 5;
		panel.SendMessage("OnClickRestock");
		Xunit.Assert.Equal("5", WarningPopUp.Instance.diamondCost.Text);
		ClickYes();

		Xunit.Assert.Equal(45, stats.diamonds);
		Xunit.Assert.Equal(0, store.NumberOfRacksSearched);
		Xunit.Assert.False(store.AllRacksSearched);
		Xunit.Assert.False(Rack("BEO_rack1").hasBeenSearched);
		// A restock clears the racks' found items as well as their searched flags.
		Xunit.Assert.Null(Rack("BEO_rack2").mCurrentItem);
	}

	[Fact]
	public void RacksKeepTheirFoundItemAcrossARestartAndRestockWhenTheHourIsUp()
	{
		Begin();
		BuildShop("Int_BEO", new[] { 1000 }, "BEO_rack1", "BEO_rack2");
		Tap(Rack("BEO_rack1"));

		TestGame.Restart();
		// The shop is built again with the same scene and rack IDs, so the racks pick up their
		// saved state.
		Store store = BuildShop("Int_BEO", new[] { 1000 }, "BEO_rack1", "BEO_rack2");

		Xunit.Assert.True(Rack("BEO_rack1").hasBeenSearched);
		Xunit.Assert.Equal(1000, Rack("BEO_rack1").mCurrentItem.itemID);
		Xunit.Assert.Equal(1, store.NumberOfRacksSearched);

		// An hour and a half passes the hour; the finally block takes the hours back so the clock
		// offset does not carry into other tests.
		Tools.AddFakeHours(1.5f);
		try { PlayerLoop.Run(2); }
		finally { Tools.AddFakeHours(-1.5f); }
		Xunit.Assert.False(Rack("BEO_rack1").hasBeenSearched);
		Xunit.Assert.Equal(0, store.NumberOfRacksSearched);
	}

	// A magazine rack of the street scene, with its stand point, once quest 9 has opened scenery searches.
	static EnvironmentClick BuildMagazineRack(MagazineRackManager.Region region)
	{
		// Completing quest 9 is what opens scenery searches.
		PlayerQuests.Instance.questsCompleted.Add(9);
		EnvironmentClick rack = null;
		PlayerLoop.Build(() =>
		{
			rack = Child(null, "MagazineRack", typeof(EnvironmentClick)).GetComponent<EnvironmentClick>();
			rack.type = EnvironmentClick.EnvironmentType.MagazineRack;
			rack.regionOfObject = region;
			Child(rack.gameObject, "StandPoint").transform.position = new Vector3(1, 0, 0);
			GameObject bar = Child(null, "SearchBar", typeof(SearchBarUI));
			bar.GetComponent<SearchBarUI>().searchBarRoot = Child(bar, "Root");
		});
		PlayerLoop.Run(2);
		return rack;
	}

	[Fact]
	public void AMagazineRackGivesOneBattleItemAndStaysEmptyUntilItsDistrictsTurnComesRound()
	{
		PlayerStats stats = Begin(scene: "LatinQuarter");
		EnvironmentClick rack = BuildMagazineRack(MagazineRackManager.Region.QuartierLatin);
		int xp = stats.currentXP;

		Tap(rack);

		Xunit.Assert.Equal(9, stats.energy);
		Xunit.Assert.Equal(xp + 1, stats.currentXP);
		// Exactly one battle item is given, whichever of the three it is.
		Xunit.Assert.Equal(1, stats.badHairDay + stats.nastyGossip + stats.motivation);
		Xunit.Assert.True(rack.hasBeenSearched);
		Xunit.Assert.False(MagazineRackManager.Instance.GetStockData(MagazineRackManager.Region.QuartierLatin));
		// A second tap on the empty rack costs no energy.
		Tap(rack);
		Xunit.Assert.Equal(9, stats.energy);

		// Each day one district restocks, in the order Montaigne, Le Marais, Quartier Latin.
		Tools.AddFakeHours(24 * 2);
		try
		{
			// Two days on, Montaigne and Le Marais have had their turn, so the Quartier Latin rack
			// is still searched.
			PlayerLoop.Run(3);
			Xunit.Assert.True(rack.hasBeenSearched);
			Tools.AddFakeHours(24);
			PlayerLoop.Run(3);
		}
		finally { Tools.AddFakeHours(-24 * 3); }
		Xunit.Assert.False(rack.hasBeenSearched);
		Xunit.Assert.True(MagazineRackManager.Instance.GetStockData(MagazineRackManager.Region.QuartierLatin));
	}

	[Fact]
	public void SalonAndCafeRackStockIsReadBackFromTheSave()
	{
		Begin(scene: "LatinQuarter");
		MagazineRackManager.Instance.RackSearched(MagazineRackManager.Region.Cafe);

		TestGame.Restart();
		// A new process starts with the manager's static stock table at its defaults.
		typeof(MagazineRackManager).GetField("stocked", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new bool[5]);

		Xunit.Assert.True(MagazineRackManager.Instance.GetStockData(MagazineRackManager.Region.Salon));
		Xunit.Assert.False(MagazineRackManager.Instance.GetStockData(MagazineRackManager.Region.Cafe));
		Xunit.Assert.True(MagazineRackManager.Instance.GetStockData(MagazineRackManager.Region.LeMarais));
	}

	[Fact]
	public void AQuestToSearchARackGoesToTheNextStockedDistrictOnceLeMaraisIsSearched()
	{
		Begin(scene: "LatinQuarter");
		MagazineRackManager.Instance.RackSearched(MagazineRackManager.Region.LeMarais);
		// With Le Marais searched, the next district that still has stock is Montaigne.
		Xunit.Assert.Equal("Montaigne", MagazineRackManager.Instance.GetSceneWithStockedRack());
	}

	// A store door of the street, as the scene holds it: the lock with the open door and the locked one, each a Door to the store.
	static DoorLock BuildDoor(string shopName)
	{
		DoorLock doorLock = null;
		PlayerLoop.Build(() =>
		{
			doorLock = Child(null, "DoorLock", typeof(DoorLock)).GetComponent<DoorLock>();
			doorLock.unlockedDoor = Child(doorLock.gameObject, "Door", typeof(Door));
			doorLock.unlockedDoor.GetComponent<Door>().shopName = shopName;
			doorLock.unlockedDoor.GetComponent<Door>().spawnPointName = "Entrance";
			doorLock.lockedDoor = Child(doorLock.gameObject, "LockedDoor", typeof(Door));
			// The locked door gets no spawn point; only the open door leads into the store.
			doorLock.lockedDoor.GetComponent<Door>().shopName = shopName;
		});
		PlayerLoop.Run(2);
		return doorLock;
	}

	[Fact]
	public void AStoreAboveThePlayersLevelIsLockedUntilBoughtForDiamondsAndThenItsDoorLeadsIn()
	{
		PlayerStats stats = Begin(diamonds: 20, scene: "Montaigne");
		DoorLock doorLock = BuildDoor("Int_Amour");
		Xunit.Assert.True(doorLock.lockedDoor.active);
		Xunit.Assert.False(doorLock.unlockedDoor.active);

		doorLock.lockedDoor.SendMessage("ConfirmUnlockStore");
		// Unlocking costs 5 diamonds, so 20 becomes 15.
		Xunit.Assert.Equal("5", WarningPopUp.Instance.diamondCost.Text);
		ClickYes();

		Xunit.Assert.Equal(15, stats.diamonds);
		Xunit.Assert.True(StoreOf("Int_Amour").unlocked);
		Xunit.Assert.False(doorLock.lockedDoor.active);
		Xunit.Assert.True(doorLock.unlockedDoor.active);

		doorLock.unlockedDoor.SendMessage("EmulatedOnMouseTap", Vector2.zero);
		Xunit.Assert.True(PlayerLoop.Run(() => Application.loadedLevelName == "Int_Amour", 300));
		// The door passes its spawn point through a static field to the level it loads.
		Xunit.Assert.Equal("Entrance", Door.targetSpawnPoint);

		TestGame.Restart();
		StoreID store = StoreOf("Int_Amour");
		// One frame runs before the check, after the restart.
		PlayerLoop.Run(1);
		Xunit.Assert.True(store.unlocked);
	}

	[Fact]
	public void UnlockingAStoreWithTooFewDiamondsKeepsItsDoorLocked()
	{
		PlayerStats stats = Begin(diamonds: 4, scene: "Montaigne");
		DoorLock doorLock = BuildDoor("Int_Amour");

		doorLock.lockedDoor.SendMessage("ConfirmUnlockStore");
		ClickYes();

		// Four diamonds are below the price of 5, so nothing is spent and the store stays locked.
		Xunit.Assert.Equal(4, stats.diamonds);
		Xunit.Assert.False(StoreOf("Int_Amour").unlocked);
		Xunit.Assert.True(doorLock.lockedDoor.active);
	}

	// The shop list screen, opened from the phone's Shops button.
	static ShopListingController ShopList()
	{
		MenuTests.Phone().SendMessage("OnClickShops");
		PlayerLoop.Run(2);
		return ShopListingController.Instance;
	}

	static ShopListItem[] Cells(ShopListingController list)
	{
		return list.GetComponentsInChildren<ShopListItem>().ToArray();
	}

	static ShopListItem Cell(ShopListingController list, string storeName)
	{
		// First throws if no cell has that name, which fails the test at the lookup.
		return Cells(list).First(c => c.storeName.Text == storeName);
	}

	[Fact]
	public void TheShopListShowsADistrictsStoresByLevelAndUnlocksOrTravelsFromThem()
	{
		PlayerStats stats = Begin(diamonds: 50, scene: "LatinQuarter");
		ShopListingController list = ShopList();

		string[] names = Cells(list).Select(c => c.storeName.Text).ToArray();
		Xunit.Assert.Contains("Beo", names);
		Xunit.Assert.DoesNotContain("Amour", names);
		// Single throws unless exactly one premium, one salon and one cafe cell are listed.
		Xunit.Assert.True(Cells(list).Single(c => c.isPremiumStore) != null && Cells(list).Single(c => c.isSalon) != null && Cells(list).Single(c => c.isCafe) != null);
		Xunit.Assert.True(Cell(list, "Vibrante").lockedRoot.active);
		Xunit.Assert.False(Cell(list, "Vibrante").actionButton.gameObject.active); // a locked cell shows no Go
		Xunit.Assert.False(Cell(list, "Beo").lockedRoot.active);

		list.avenueMontaigneBtn.SendMessage("OnClick"); // the district's tab
		PlayerLoop.Run(2);
		names = Cells(list).Select(c => c.storeName.Text).ToArray();
		// The Montaigne tab lists exactly these three stores, in this order.
		Xunit.Assert.Equal(new[] { "Premium store", "Amour", "Bef" }, names);
		list.quartierLatinBtn.SendMessage("OnClick");
		PlayerLoop.Run(2);

		TapButton(Cell(list, "Vibrante"), "OnClickUnlock");
		// The Vibrante unlock costs 20 diamonds, so 50 becomes 30.
		Xunit.Assert.Equal("20", WarningPopUp.Instance.diamondCost.Text);
		ClickYes();
		Xunit.Assert.Equal(30, stats.diamonds);
		Xunit.Assert.True(StoreOf("Int_Vibrante").unlocked);
		Xunit.Assert.False(Cell(list, "Vibrante").lockedRoot.active);

		// Once unlocked, the cell's Go button loads the store's level.
		TapButton(Cell(list, "Vibrante"), "actionButton");
		Xunit.Assert.True(PlayerLoop.Run(() => Application.loadedLevelName == "Int_Vibrante", 300));
	}
	[Fact]
	public void OnTheStandInsTabletWideScreenTheListFillsItsRowsAndNeverStartsThePhoneScrollGrid()
	{
		Begin(scene: "LatinQuarter");
		ShopListingController list = ShopList(); // the screen is 1024 wide, over the phones' 960
		// The grid is never enabled or filled; cells go into the fixed rows instead.
		Xunit.Assert.False(list.grid.enabled);
		Xunit.Assert.True(list.grid.isEmpty);
		Xunit.Assert.False(list.grid.refresh);
		Xunit.Assert.Same(list.shopItemsRow1.transform, Cells(list)[0].transform.parent);
		// Hiding and showing the list again must still leave the grid unused.
		list.Hide();
		list.Show();
		PlayerLoop.Run(2);
		Xunit.Assert.False(list.grid.enabled);
		Xunit.Assert.True(list.grid.isEmpty);
		Xunit.Assert.Contains("Beo", Cells(list).Select(c => c.storeName.Text));
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}
}
