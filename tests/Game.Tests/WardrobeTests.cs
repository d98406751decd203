// The avatar, the clothing database and the wardrobe, through the game's own classes after the start.
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestGame;

public class WardrobeTests
{
	static Clothing Avatar { get { return PlayerClothes.Instance.clothing; } }

	// A screen object as its prefab holds it: created, then woken like a loaded prefab.
	static GameObject Screen(string name, params System.Type[] components)
	{
		GameObject go = null;
		PlayerLoop.Build(() => go = new GameObject(name, components));
		return go;
	}

	// A grid tile as the grid's icon prefab holds it: the item script and its thumbnail.
	static UIItem Tile(int itemID, UIItem.Price price)
	{
		UIItem tile = null;
		PlayerLoop.Build(() =>
		{
			tile = new GameObject("Tile", typeof(UISprite), typeof(UIItem)).GetComponent<UIItem>();
			GameObject thumb = new GameObject("Thumbnail", typeof(MeshRenderer), typeof(ItemThumbnail));
			thumb.transform.parent = tile.transform;
			tile.thumbnail = thumb.GetComponent<ItemThumbnail>();
			tile.itemID = itemID;
			tile.price = price;
		});
		return tile;
	}

	// The clothing grid as the customization screen holds it, with its icon prefab.
	static GridOfClothes Grid(UISlidingTab.Tab tab)
	{
		GridOfClothes.tabToLoad = tab;
		GridOfClothes grid = null;
		PlayerLoop.Build(() =>
		{
			GameObject icon = new GameObject("Icon", typeof(UISprite), typeof(UIItem));
			GameObject thumb = new GameObject("Thumbnail", typeof(MeshRenderer), typeof(ItemThumbnail));
			thumb.transform.parent = icon.transform;
			icon.GetComponent<UIItem>().thumbnail = thumb.GetComponent<ItemThumbnail>();
			PlayerLoop.RegisterResource("GUI/ClothingIcon", icon);

			grid = new GameObject("Grid", typeof(GridOfClothes), typeof(UIShowTxtWhenNoItem)).GetComponent<GridOfClothes>();
			grid.prefab = icon;
			grid.scrollViewCamera = new GameObject("ScrollCamera", typeof(Camera)).GetComponent<Camera>();
			grid.closetBanner = new GameObject("ClosetBanner");
			grid.saleButton = new GameObject("SaleButton");
			grid.allButtonColor = new GameObject("All", typeof(UIButtonColor)).GetComponent<UIButtonColor>();
			grid.newButtonColor = new GameObject("New", typeof(UIButtonColor)).GetComponent<UIButtonColor>();
			grid.saleButtonColor = new GameObject("Sale", typeof(UIButtonColor)).GetComponent<UIButtonColor>();
			grid.top10ButtonColor = new GameObject("Top10", typeof(UIButtonColor)).GetComponent<UIButtonColor>();
			grid.GetComponent<UIShowTxtWhenNoItem>().txt = new GameObject("NoItems", typeof(SpriteText)).GetComponent<SpriteText>();
		});
		PlayerLoop.Run(3);
		return grid;
	}

	static List<int> Shown(GridOfClothes grid)
	{
		List<int> ids = new List<int>();
		foreach (UIItem tile in grid.GetComponentsInChildren<UIItem>())
			ids.Add(tile.itemID);
		ids.Sort();
		return ids;
	}

	static List<int> Worn()
	{
		List<int> ids = new List<int>();
		Avatar.GetEquippedItems(ids);
		return ids;
	}

	// A created character past the tutorial, in the given level (a profile whose character was never finished starts over).
	static void Created(string level = "LatinQuarter")
	{
		TestGame.StartCreated(level);
	}

	static void NoErrors()
	{
		Xunit.Assert.True(PlayerLoop.Exceptions.Count == 0, string.Join("\n", PlayerLoop.Exceptions));
	}

	[Fact]
	public void TheDatabaseHoldsTheCollectionsWithTheStatsFileApplied()
	{
		TestGame.StartFresh();
		Database db = Database.Instance;

		Item blazer = db.GetItem(1002);
		Xunit.Assert.Equal(Limbs.Slot.Jacket, blazer.slot);
		Xunit.Assert.Equal(Item.Group.Top, blazer.group);
		Xunit.Assert.Equal(3, blazer.unlockLevel);
		// Rank 1 is the best quality; an unranked style gets no points
		Xunit.Assert.Equal(Item.Quality.Purple, blazer.qualityFormal);
		Xunit.Assert.Equal(Item.Quality.Gray, blazer.qualityCasual);
		Xunit.Assert.Equal(20, blazer.formal);
		Xunit.Assert.Equal(0, blazer.casual);
		Xunit.Assert.Equal((int)ClothingInfo.RarityLevel.RARITY_UNCOMMON, blazer.rarity);
		Xunit.Assert.Equal(40f / 255f, blazer.color0.b, 4);
		Xunit.Assert.Equal(300, blazer.cost);
		Xunit.Assert.Equal(30, blazer.diamonds);

		// Collection 28's sixth item
		Xunit.Assert.Equal("BF_MAKEUP_5", db.GetItem(28005).key);
		Xunit.Assert.Null(db.GetItem(28006));

		// A premium item is priced in diamonds whatever is asked for
		Item bag = db.GetItem(5001);
		Xunit.Assert.True(bag.isPremium);
		Xunit.Assert.Equal(25, bag.GetAfterSaleCost(UIItem.Price.Coins));
		Xunit.Assert.False(bag.IsOnSale());

		// A time-limited item stays out of the shop until its window opens
		Xunit.Assert.False(db.GetItem(6004).m_IsItemNeedShowInShop);
		Xunit.Assert.True(db.GetItem(6000).m_IsItemNeedShowInShop);

		// "TRUE" is new at every level, "1,5" only from level 1 to 5
		List<int> NewAt(int level) => ClothingInfo.Instance.GetWhatsNewList(level).ConvertAll(e => e.item.itemID);
		Xunit.Assert.Equal(new[] { 3001, 6000 }, NewAt(1).ToArray());
		Xunit.Assert.Equal(new[] { 6000 }, NewAt(6).ToArray());

		// An item added under a known id takes the old one's place
		int count = db.items.Count;
		Item replacement = new Item { itemID = 1000, key = "TOP_BASIC_TEE", slot = Limbs.Slot.Shirt };
		db.AddItem(replacement);
		Xunit.Assert.Same(replacement, db.GetItem(1000));
		Xunit.Assert.Equal(count, db.items.Count);
		NoErrors();
	}

	[Fact]
	public void RandomPicksLeaveOutTheTutorialDressBoysClothesAndCelebrityItems()
	{
		TestGame.StartFresh();
		Database db = Database.Instance;
		for (int i = 0; i < 20; i++)
		{
			Xunit.Assert.NotEqual(6003, db.GetRandomItem(Limbs.Slot.Dress_Short, 0, 0, 0).itemID);
			Xunit.Assert.False(db.GetRandomItem(Limbs.Slot.Pants, 0, 0, 0).key.StartsWith("BF_"));
			// Only the gown fits formal 40 / nightlife 20; the celebrity gown never comes
			Xunit.Assert.Equal(6001, db.GetRandomItem(Limbs.Slot.Dress_Long, 0, 40, 20).itemID);
			Xunit.Assert.NotEqual(8000, db.GetRandomItem(Limbs.Slot.Dress_Long, 0, 40, 20, new List<int> { 6001 }).itemID);
		}
		Xunit.Assert.Null(db.GetRandomItem(Limbs.Slot.Socks, 0, 0, 0));
	}

	[Fact]
	public void EquippingReplacesOverlappingItemsAndTheDescriptionDressesAnother()
	{
		TestGame.StartFresh();
		Xunit.Assert.Equal(new[] { 1000, 3000, 4000, 7000, 101000, 102000 }, Worn().ToArray());

		// A dress covers top and bottom; the shoes stay
		Xunit.Assert.True(Avatar.Equip(6000));
		Xunit.Assert.False(Avatar.IsEquipped(1000) || Avatar.IsEquipped(3000));
		Xunit.Assert.True(Avatar.IsEquipped(4000));
		Xunit.Assert.False(Avatar.Equip(6000));
		Xunit.Assert.False(Avatar.Equip(99999));

		// With the top taken off, the underwear is put back on at the remerge
		Avatar.Equip(1000);
		Avatar.Equip(3000);
		Avatar.Unequip(1000);
		PlayerLoop.Run(2);
		Xunit.Assert.True(Avatar.IsEquipped(2000));
		Xunit.Assert.False(Avatar.IsEquipped(18000));

		Avatar.skinToneID = 2;
		Clothing.ClothingDescription outfit = Avatar.GetDescription();
		Clothing npc = Screen("NPC", typeof(Clothing)).GetComponent<Clothing>();
		npc.ApplyDescription(outfit);
		Xunit.Assert.Equal(outfit.equippedItems, npc.GetDescription().equippedItems);
		Xunit.Assert.Equal(2, npc.skinToneID);
		PlayerLoop.Run(2);
		NoErrors();
	}

	[Fact]
	public void SwatchesAndSkinTilesRecolourTheAvatar()
	{
		TestGame.StartFresh();
		GameObject hair = Screen("Hair", typeof(UISprite), typeof(UIHairColor));
		hair.GetComponent<UIHairColor>().index = 2;
		GameObject lips = Screen("Lips", typeof(UISprite), typeof(UILipColor));
		lips.GetComponent<UILipColor>().index = 1;
		GameObject eyes = Screen("Eyes", typeof(UISprite), typeof(UIEyeColor));
		eyes.GetComponent<UIEyeColor>().index = 2;
		GameObject hair2 = Screen("Hair 2", typeof(UISprite), typeof(UIHairColor));
		hair2.GetComponent<UIHairColor>().index = 1;
		PlayerLoop.Run(1);

		// Swatches tapped in a row each take
		hair.SendMessage("OnClick");
		Xunit.Assert.Equal(2, Avatar.hairColorID);
		lips.SendMessage("OnClick");
		eyes.SendMessage("OnClick");
		hair2.SendMessage("OnClick");
		Xunit.Assert.Equal(1, Avatar.lipColorID);
		Xunit.Assert.Equal(Tools.ColorToInt(EyeColors.instance.list[2]), Tools.ColorToInt(Avatar.eyeColor));
		Xunit.Assert.Equal(1, Avatar.hairColorID);

		// Skin tile -11 is tone 1
		UIItem tile = Tile(-11, UIItem.Price.None);
		tile.SendMessage("OnClick");
		Xunit.Assert.Equal(1, Avatar.skinToneID);
		PlayerLoop.Run(2);
		NoErrors();
	}

	[Fact]
	public void TheClosetAndOutfitAreKeptAfterARestartAndUndressLeavesHairAndFace()
	{
		Created();
		PlayerClothes pc = PlayerClothes.Instance;
		Xunit.Assert.True(pc.isDressed);
		Xunit.Assert.Equal(6, pc.CalculateClosetScore());
		// Tee 12 + jeans 10 + sneakers 8 casual, nothing else
		Xunit.Assert.Equal(30, pc.CalculateStyleScore());
		Xunit.Assert.Equal(Clothing.StyleType.Casual, pc.GetMaxStyle());
		Xunit.Assert.False(pc.CanMeetStyleRequirements(40, Clothing.StyleType.Formal));

		pc.Unlock(6001);
		Avatar.Equip(6001);
		Avatar.skinToneID = 2;
		Xunit.Assert.True(pc.isValidForSaving);
		// The gown (formal 40) alone reaches formal 40
		Xunit.Assert.True(pc.CanMeetStyleRequirements(40, Clothing.StyleType.Formal));
		TestGame.Restart();

		pc = PlayerClothes.Instance;
		Xunit.Assert.True(pc.HasUnlocked(6001) && pc.HasUnlocked(1000));
		Xunit.Assert.True(Avatar.IsEquipped(6001) && Avatar.IsEquipped(4000));
		Xunit.Assert.Equal(2, Avatar.skinToneID);

		Screen("Undress", typeof(UIUndress)).SendMessage("OnClick");
		Xunit.Assert.False(pc.isDressed);
		Xunit.Assert.Equal(new[] { 7000, 101000, 102000 }, Worn().ToArray());

		// Wearing an item not owned is not kept: the last good outfit comes back
		Avatar.Equip(6000);
		Avatar.Equip(4000);
		Xunit.Assert.True(pc.isWearingLockedItem);
		pc.WearPlayerClothes();
		Xunit.Assert.True(Avatar.IsEquipped(6001) && !Avatar.IsEquipped(6000));
		NoErrors();
	}

	[Fact]
	public void ATileTriesOnThenBuysForDiamondsAndLeavingTheStoreKeepsThePurchase()
	{
		TestGame.StartFresh();
		PlayerStats stats = PlayerStats.Instance;
		stats.diamonds = 100;
		Screen("Selection", typeof(CurrentSelection));
		UIItem gown = Tile(6001, UIItem.Price.Diamonds);
		UIItem bag = Tile(5001, UIItem.Price.Diamonds);
		PlayerLoop.Run(2);

		// First click tries on, the next tile's try-on takes the unbought gown off again
		gown.SendMessage("OnClick");
		Xunit.Assert.True(Avatar.IsEquipped(6001) && UIExitPremiumStore.dressed);
		Xunit.Assert.True(PlayerClothes.Instance.isWearingLockedItem);
		bag.SendMessage("OnClick");
		Xunit.Assert.False(Avatar.IsEquipped(6001));
		gown.SendMessage("OnClick");
		PlayerLoop.Run(1);

		// Second click buys at the sale price
		gown.SendMessage("OnClick");
		Xunit.Assert.Equal(40, stats.diamonds);
		Xunit.Assert.True(PlayerClothes.Instance.HasUnlocked(6001));
		Xunit.Assert.False(PlayerClothes.Instance.isWearingLockedItem);

		// Too dear: nothing is charged or unlocked
		stats.diamonds = 10;
		bag.SendMessage("OnClick");
		PlayerLoop.Run(1);
		bag.SendMessage("OnClick");
		Xunit.Assert.Equal(10, stats.diamonds);
		Xunit.Assert.False(PlayerClothes.Instance.HasUnlocked(5001));
		NoErrors();
	}

	[Fact]
	public void NpcsWearARandomPickFromTheirRangesAndTheirJobClothes()
	{
		TestGame.StartFresh();
		GameObject girl = null, boy = null;
		PlayerLoop.Build(() =>
		{
			girl = new GameObject("Girl", typeof(Clothing), typeof(WearRandomClothes));
			girl.GetComponent<WearRandomClothes>().clothesIDs = new[] { "1000-1001", "x", "3000", "4000,4001" };
			girl.GetComponent<WearRandomClothes>().skinToneID = 1;
			boy = new GameObject("Boy", typeof(Clothing), typeof(WearRandomClothesEventBoy));
			boy.GetComponent<WearRandomClothesEventBoy>().clothesIDs = new[] { "26001" };
			boy.GetComponent<WearRandomClothesEventBoy>().SetJobClothes(BFManager.Job.Actor);
		});
		PlayerLoop.Run(3);

		List<int> worn = new List<int>();
		girl.GetComponent<Clothing>().GetEquippedItems(worn);
		Xunit.Assert.Contains(worn[0], new[] { 1000, 1001 });
		Xunit.Assert.Equal(3000, worn[1]);
		Xunit.Assert.Contains(worn[2], new[] { 4000, 4001 });
		Xunit.Assert.Equal(1, girl.GetComponent<Clothing>().skinToneID);

		// The actor's jeans take the pants slot from the random khakis
		boy.GetComponent<Clothing>().GetEquippedItems(worn);
		Xunit.Assert.Equal(new[] { 26000, 27000, 28005 }, worn.ToArray());
		NoErrors();
	}

	[Fact]
	public void TheGridShowsTheTabsItemsThroughItsFiltersAndSaysWhenThereAreNone()
	{
		TestGame.StartFresh();
		PlayerClothes.Instance.Unlock(1002);
		// The fitting room opens on dresses, and she owns none
		GridOfClothes grid = Grid(UISlidingTab.Tab.FittingRoom);
		UIShowTxtWhenNoItem none = grid.GetComponent<UIShowTxtWhenNoItem>();
		Xunit.Assert.Empty(Shown(grid));
		Xunit.Assert.True(none.showTxt);
		Xunit.Assert.Equal(LocalizationText.GetText("DRESSUP_HAVE_NONE"), none.txt.Text);

		GameObject tops = Screen("Tops", typeof(UIClothingTab));
		tops.GetComponent<UIClothingTab>().tabID = UISlidingTab.Tab.FittingRoom;
		tops.GetComponent<UIClothingTab>().page = GridOfClothes.Page.Clothes;
		tops.GetComponent<UIClothingTab>().group = Item.Group.Top;
		tops.SendMessage("OnClick");
		PlayerLoop.Run(3);
		Xunit.Assert.Equal(new[] { 1000, 1002 }, Shown(grid).ToArray());
		Xunit.Assert.False(none.showTxt);

		// Casual off leaves the formal blazer; all three off turns them all back on
		GameObject styles = Screen("Styles", typeof(UICustomizationStyleToggle));
		styles.SendMessage("OnClickCasual");
		PlayerLoop.Run(3);
		Xunit.Assert.Equal(new[] { 1002 }, Shown(grid).ToArray());
		styles.SendMessage("OnClickFormal");
		styles.SendMessage("OnClickNightlife");
		PlayerLoop.Run(3);
		Xunit.Assert.True(GridOfClothes.includeCasual && GridOfClothes.includeFormal && GridOfClothes.includeNightlife);

		// Sorting by formal leaves out what has no formal points; a second click undoes it
		GameObject formal = Screen("SortFormal", typeof(UISortByStyle));
		formal.GetComponent<UISortByStyle>().style = UISortByStyle.Style.Formal;
		PlayerLoop.Run(1);
		formal.SendMessage("OnClick");
		PlayerLoop.Run(3);
		Xunit.Assert.Equal(new[] { 1002 }, Shown(grid).ToArray());
		formal.SendMessage("OnClick");
		PlayerLoop.Run(3);
		Xunit.Assert.Equal(GridOfClothes.SortCriteria.Either, GridOfClothes.sortCriteria);
		Xunit.Assert.Equal(2, Shown(grid).Count);
		NoErrors();
	}

	[Fact]
	public void ThePremiumStoresDressesTabListsTheNewOnesFirstEachCheapestFirst()
	{
		TestGame.StartFresh();
		Database db = Database.Instance;
		ClothingInfo.m_DateTimeItemListOfNewItems.AddRange(new[] { db.GetItem(6000).e_commerce_ID, db.GetItem(6002).e_commerce_ID });
		db.UpdateDateTimeNewItems();
		try
		{
			GridOfClothes grid = Grid(UISlidingTab.Tab.PremiumStore);
			UIClothingTab dresses = Screen("Dresses", typeof(UIClothingTab)).GetComponent<UIClothingTab>();
			dresses.tabID = UISlidingTab.Tab.PremiumStore;
			dresses.page = GridOfClothes.Page.Clothes;
			dresses.group = Item.Group.Dress;
			dresses.price = UIItem.Price.Diamonds;
			dresses.SendMessage("OnClick");
			PlayerLoop.Run(3);
			// The new dresses at 25 and 40 diamonds, then the one at 60; tiles fill down each column
			List<UIItem> tiles = new List<UIItem>(grid.GetComponentsInChildren<UIItem>());
			tiles.Sort((a, b) => a.transform.localPosition.x != b.transform.localPosition.x ? a.transform.localPosition.x.CompareTo(b.transform.localPosition.x) : b.transform.localPosition.y.CompareTo(a.transform.localPosition.y));
			Xunit.Assert.Equal(new[] { 6002, 6000, 6001 }, tiles.ConvertAll(t => t.itemID).ToArray());
		}
		finally
		{
			ClothingInfo.m_DateTimeItemListOfNewItems.Clear();
			db.UpdateDateTimeNewItems();
		}
		NoErrors();
	}

	[Fact]
	public void LeavingThePremiumStoreWearsTheStartingClothesWithThePurchasesOnTop()
	{
		TestGame.StartFresh();
		PlayerStats.Instance.diamonds = 100;
		GridOfClothes grid = Grid(UISlidingTab.Tab.PremiumStore);
		UIItem gown = Tile(6001, UIItem.Price.Diamonds);
		PlayerLoop.Run(2);
		gown.SendMessage("OnClick");
		PlayerLoop.Run(1);
		gown.SendMessage("OnClick");
		Xunit.Assert.Equal(new[] { 6001 }, grid.GetBoughtItems().ToArray());
		// She then tries on the bag but leaves without buying it
		Avatar.Equip(5001);

		GameObject exit = Screen("Exit", typeof(UIExitPremiumStore));
		PlayerLoop.Run(1);
		exit.SendMessage("OnClick");
		Xunit.Assert.True(Avatar.IsEquipped(6001) && Avatar.IsEquipped(4000));
		Xunit.Assert.False(Avatar.IsEquipped(5001) || Avatar.IsEquipped(1000) || Avatar.IsEquipped(3000));
		NoErrors();
	}

	[Fact]
	public void TheDressUpWarningNamesWhatIsMissing()
	{
		TestGame.StartFresh();
		GameObject box = null;
		PlayerLoop.Build(() =>
		{
			box = new GameObject("DressupWarning", typeof(UISlidingWindow), typeof(DressupWarningMessageController));
			box.GetComponent<DressupWarningMessageController>().warningTxt = new GameObject("Text", typeof(SpriteText)).GetComponent<SpriteText>();
		});
		SpriteText text = box.GetComponent<DressupWarningMessageController>().warningTxt;
		string Shown(string key)
		{
			box.SendMessage("OnState", UISlidingWindow.State.Closed);
			PlayerLoop.Run(1);
			box.SendMessage("OnState", UISlidingWindow.State.Opened);
			PlayerLoop.Run(1);
			return text.Text == LocalizationText.GetText(key) ? key : text.Text;
		}

		PlayerClothes.Instance.Unlock(1002);
		PlayerClothes.Instance.Undress();
		Xunit.Assert.Equal("DRESSUP_WARNING_TEXT1", Shown("DRESSUP_WARNING_TEXT1"));
		Avatar.Equip(1002);
		Avatar.Equip(3000);
		Avatar.Equip(4000);
		Xunit.Assert.Equal("DRESSUP_WARNING_JACKET_NO_TOP", Shown("DRESSUP_WARNING_JACKET_NO_TOP"));
		// A tried-on item she does not own overrides the rest
		Avatar.Equip(6000);
		Xunit.Assert.Equal("EXTRA_TEXT_043", Shown("EXTRA_TEXT_043"));
		NoErrors();
	}

	// A fitting-room list screen as its prefab holds it: the top and left tab rows, the list with its row prefab, the style totals.
	static T ListScreen<T>(params System.Type[] tile) where T : ItemListControllerBase
	{
		T screen = null;
		PlayerLoop.Build(() =>
		{
			GameObject row = Host.StartScene.Prefab("GUI/Tests/" + typeof(T).Name + "Row", typeof(UIListItemContainer), tile[0]);
			foreach (string name in new[] { "TopItem", "BottomItem" })
			{
				GameObject item = Child(row, name, tile[1]);
				// The editor gives a serializable field its default object
				if (item.GetComponent<UIShopItemWithPrice>() is UIShopItemWithPrice priced) priced.shopItem = new Item();
				Child(item, "Button", typeof(MeshRenderer), typeof(UIButton)).GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
				Child(item, "price", typeof(SpriteText));
				Child(item, "buy", typeof(MeshRenderer), typeof(SpriteText));
			}
			screen = new GameObject("ItemList", typeof(T)).GetComponent<T>();
			screen.listItemPrefab = row;
			screen.scrollList = Child(screen.gameObject, "List", typeof(UIScrollList)).GetComponent<UIScrollList>();
			GameObject top = Child(screen.gameObject, "Top"), left = Child(screen.gameObject, "Left");
			for (int i = 0; i < 11; i++)
			{
				string name = i < 7 ? "top" + i : "left" + (i - 7);
				typeof(ItemListControllerBase).GetField(name).SetValue(screen, Child(i < 7 ? top : left, name, typeof(UIRadioBtn)).GetComponent<UIRadioBtn>());
			}
			if (screen is ItemListController room)
			{
				room.imgHotnessCasual = Child(room.gameObject, "Casual", typeof(UIButton)).GetComponent<UIButton>();
				room.imgHotnessNightlife = Child(room.gameObject, "Nightlife", typeof(UIButton)).GetComponent<UIButton>();
				room.imgHotnessFormal = Child(room.gameObject, "Formal", typeof(UIButton)).GetComponent<UIButton>();
				room.mcName = Child(room.gameObject, "Name", typeof(SpriteText)).GetComponent<SpriteText>();
			}
		});
		PlayerLoop.Run(2);
		return screen;
	}

	// The items the list's rows show, in order.
	static List<int> Listed(ItemListControllerBase screen)
	{
		List<int> ids = new List<int>();
		foreach (GenericItemController tile in screen.scrollList.GetComponentsInChildren<GenericItemController>(true))
			if (tile.itemData is GenericItemData<Item> data) ids.Add(data.item.itemID);
		foreach (UIShopItemWithPrice tile in screen.scrollList.GetComponentsInChildren<UIShopItemWithPrice>(true))
			if (tile.visible) ids.Add(tile.shopItem.itemID);
		return ids;
	}

	static void Tab(UIRadioBtn tab)
	{
		tab.Value = true;
		PlayerLoop.Run(2);
	}

	[Fact]
	public void TheFittingRoomListsOwnedItemsOfATabTwoToARowTotalsTheOutfitAndDoneLeavesOnlyWhenDressed()
	{
		Created();
		PlayerClothes.Instance.Unlock(1002);
		PlayerClothes.Instance.Unlock(2000);
		// The only item tile script in the game's scripts stands in the rows
		ItemListController room = ListScreen<ItemListController>(typeof(GenericItemContainer), typeof(SkinItemController));
		// It opens on dresses, and she owns none; tee 12 + jeans 10 + sneakers 8 casual
		Xunit.Assert.Empty(Listed(room));
		Xunit.Assert.Equal(new[] { "30", "0", "0" }, new[] { room.imgHotnessCasual.Text, room.imgHotnessNightlife.Text, room.imgHotnessFormal.Text });

		// Tops: the tee and the blazer in one row, the underwear left out
		Tab(room.top1);
		Xunit.Assert.Equal(new[] { 1000, 1002 }, Listed(room).ToArray());
		Xunit.Assert.Equal(1, room.scrollList.Count);
		Avatar.Equip(1002);
		ItemListController.ReloadStylePoints();
		PlayerLoop.Run(1);
		Xunit.Assert.Equal("20", room.imgHotnessFormal.Text);

		// Undressed, Done stays; in character creation it shows her name, afterwards it goes to the closet
		room.SendMessage("UnDress");
		Xunit.Assert.False(PlayerClothes.Instance.isDressed);
		room.SendMessage("OnClickDone");
		Xunit.Assert.Equal("", room.mcName.Text);
		PlayerClothes.Instance.WearPlayerClothes();
		PlayerStats.Instance.SetTutorialStage(PlayerStats.TutorialStage.CharacterCreation);
		room.SendMessage("OnClickDone");
		Xunit.Assert.Equal(PlayerStats.Instance.name, room.mcName.Text);
		PlayerStats.Instance.SetTutorialStage(PlayerStats.TutorialStage.Completed);
		room.SendMessage("OnClickDone");
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal("Closet", Application.loadedLevelName);
		NoErrors();
	}

	[Fact]
	public void ThePriceListFiltersByGroupAndStyleAndATileOnlyPutsItsItemOn()
	{
		Created();
		ItemListWPriceController shop = ListScreen<ItemListWPriceController>(typeof(UIItemContainerWithPrice), typeof(UIShopItemWithPrice));
		Xunit.Assert.Equal(Database.Instance.items.Count, Listed(shop).Count);
		Tab(shop.left2);
		Xunit.Assert.All(Listed(shop), id => Xunit.Assert.Equal(Item.Group.Bottom, Database.Instance.GetItem(id).group));
		// Style tab 4 is formal: the pencil skirt and the boys' khakis
		Tab(shop.top4);
		Xunit.Assert.Equal(new[] { 3002, 26001 }, Listed(shop).ToArray());
		// On the "all" column a style tab filters every group
		Tab(shop.left0);
		Xunit.Assert.Contains(1002, Listed(shop));
		Xunit.Assert.Contains(6001, Listed(shop));

		int coins = PlayerStats.Instance.coins;
		UIShopItemWithPrice skirt = System.Array.Find(shop.scrollList.GetComponentsInChildren<UIShopItemWithPrice>(), t => t.shopItem.itemID == 3002);
		skirt.SendMessage("OnSelected");
		PlayerLoop.Run(1);
		Xunit.Assert.True(Avatar.IsEquipped(3002) && skirt.selected);
		Xunit.Assert.Equal(coins, PlayerStats.Instance.coins);
		Xunit.Assert.False(PlayerClothes.Instance.HasUnlocked(3002));

		shop.SendMessage("UnDress");
		Xunit.Assert.Equal(new[] { 7000, 101000, 102000 }, Worn().ToArray());
		NoErrors();
	}

	// A shop interior's rack menu and the try-on popup as their prefabs hold them, with the dummy the popup dresses.
	static TryOnPopUp TryOnScreen()
	{
		TryOnPopUp popup = null;
		PlayerLoop.Build(() =>
		{
			new GameObject("Store", typeof(Store)).GetComponent<Store>().storeCollections = new Store.ItemCollection[0];
			ShopGUIController shop = new GameObject("ShopMenu", typeof(ShopGUIController)).GetComponent<ShopGUIController>();
			shop.shopMenuRoot = Child(shop.gameObject, "Root");
			GameObject dummy = new GameObject("DummyNPC", typeof(DummyNPC));
			dummy.GetComponent<DummyNPC>().dummyNPC = Child(dummy, "Dummy", typeof(Clothing), typeof(BoxCollider));
			popup = new GameObject("TryOn", typeof(TryOnPopUp)).GetComponent<TryOnPopUp>();
			popup.styleOffset = Child(popup.gameObject, "Styles").transform;
			popup.casualIconHolder = Child(popup.styleOffset.gameObject, "Casual");
			popup.formalIconHolder = Child(popup.styleOffset.gameObject, "Formal");
			popup.nightlifeIconHolder = Child(popup.styleOffset.gameObject, "Nightlife");
			popup.txtPrice = Child(popup.gameObject, "Price", typeof(SpriteText)).GetComponent<SpriteText>();
			popup.purchasedIcon = Child(popup.gameObject, "Purchased", typeof(UISprite)).GetComponent<UISprite>();
			popup.playerLocation = Child(popup.gameObject, "PlayerLocation").transform;
			popup.playerLocation.position = new Vector3(5, 6, 0);
		});
		PlayerLoop.Run(2);
		return popup;
	}

	[Fact]
	public void TheTryOnPopUpShowsTheItemOnTheDummyAndBuysItInItsOwnCurrency()
	{
		Created("Int_BEO");
		PlayerStats stats = PlayerStats.Instance;
		stats.coins = 500;
		stats.diamonds = 100;
		TryOnPopUp popup = TryOnScreen();
		GameObject dummy = DummyNPC.Instance.dummyNPC;
		void TryOn(int itemID)
		{
			ShopGUIController.Instance.OpenBuyMenu(Database.Instance.GetItem(itemID), new GameObject("Rack"));
			ShopGUIController.Instance.TryClothing();
			PlayerLoop.Run(3);
		}

		// The dummy wears her outfit with the gown, shown in the popup's spot on the GUI layer
		TryOn(6001);
		Xunit.Assert.True(popup.IsPushed());
		Xunit.Assert.Equal("60", popup.txtPrice.Text);
		Xunit.Assert.True(dummy.GetComponent<Clothing>().IsEquipped(6001) && dummy.GetComponent<Clothing>().IsEquipped(4000));
		Xunit.Assert.Equal(popup.playerLocation.position, dummy.transform.position);
		Xunit.Assert.Equal(LayerMask.NameToLayer("GUI"), dummy.layer);
		Xunit.Assert.False(dummy.GetComponent<BoxCollider>().enabled);

		// Buying charges diamonds and closes the popup, which puts the dummy back
		popup.SendMessage("BuyClothing");
		Xunit.Assert.Equal(40, stats.diamonds);
		Xunit.Assert.True(PlayerClothes.Instance.HasUnlocked(6001));
		Xunit.Assert.False(popup.IsPushed());
		Xunit.Assert.Null(dummy.GetComponent<CharacterToGUI>());
		Xunit.Assert.Equal(Vector3.zero, dummy.transform.position);
		Xunit.Assert.True(dummy.GetComponent<BoxCollider>().enabled);

		// A coin item is paid in coins
		TryOn(1002);
		popup.SendMessage("BuyClothing");
		Xunit.Assert.Equal(200, stats.coins);
		Xunit.Assert.Equal(40, stats.diamonds);
		Xunit.Assert.True(PlayerClothes.Instance.HasUnlocked(1002));

		// Too dear: nothing is charged or unlocked; the game shows no message, the popup just closes
		stats.diamonds = 10;
		TryOn(5001);
		popup.SendMessage("BuyClothing");
		Xunit.Assert.Equal(10, stats.diamonds);
		Xunit.Assert.False(PlayerClothes.Instance.HasUnlocked(5001));
		Xunit.Assert.False(popup.IsPushed());
		NoErrors();
	}

	[Fact]
	public void ABlogOwnerWearsTheOutfitOfTheBlogBeingReadOnceItHasOne()
	{
		TestGame.StartFresh();
		BlogUIController.blogType = BlogUIController.BlogType.External;
		GameObject owner = Screen("BlogOwner", typeof(Clothing), typeof(WearBlogClothes));
		PlayerLoop.Run(2);
		Xunit.Assert.NotNull(owner.GetComponent<WearBlogClothes>());

		Avatar.Equip(6000);
		Avatar.skinToneID = 2;
		ExternalBlog.Instance.clothingDescription = Avatar.GetDescription();
		PlayerLoop.Run(2);
		Xunit.Assert.Equal(ExternalBlog.Instance.clothingDescription.equippedItems, owner.GetComponent<Clothing>().GetDescription().equippedItems);
		Xunit.Assert.Equal(2, owner.GetComponent<Clothing>().skinToneID);
		Xunit.Assert.Null(owner.GetComponent<WearBlogClothes>());
		NoErrors();
	}

	[Fact]
	public void TheStyleSortButtonsFollowTheOpenTab()
	{
		TestGame.StartFresh();
		SortingButtonsController sorting = null;
		PlayerLoop.Build(() =>
		{
			sorting = new GameObject("Sorting", typeof(SortingButtonsController)).GetComponent<SortingButtonsController>();
			sorting.casualRoot = Child(sorting.gameObject, "Casual", typeof(BoxCollider));
			sorting.formalRoot = Child(sorting.gameObject, "Formal", typeof(BoxCollider));
			sorting.nightlifeRoot = Child(sorting.gameObject, "Nightlife", typeof(BoxCollider));
		});
		// They show, and are clickable except while the battle event is being added
		sorting.formalRoot.SetActiveRecursively(false);
		PlayerStats.Instance.SetTutorialStage(PlayerStats.TutorialStage.AddBattleEvent);
		sorting.SetMode(UISlidingTab.Tab.FittingRoom);
		Xunit.Assert.False(sorting.casualRoot.GetComponent<BoxCollider>().enabled);
		PlayerStats.Instance.SetTutorialStage(PlayerStats.TutorialStage.Completed);
		sorting.SetMode(UISlidingTab.Tab.FittingRoom);
		Xunit.Assert.True(sorting.formalRoot.active && sorting.casualRoot.GetComponent<BoxCollider>().enabled);
		NoErrors();
	}
}
