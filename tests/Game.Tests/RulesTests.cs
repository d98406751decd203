// Rules that gave a wrong result: the merge boost after a restart, a pricing answer with no items, the sale percentage,
// dates and numbers saved under a comma-decimal culture, and a banned word in the blog status.
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using static TestGame;

public class RulesTests
{
	// After the start, the game's config, e-commerce and pricing servers pointed at a stand-in that prices the given items alone.
	static Servers.StoreServer PricingServer(params string[] prices)
	{
		Servers.StoreServer servers = new Servers.StoreServer();
		servers.Prices.AddRange(prices);
		foreach (string host in new[] { "eve.example", "eve.config.example", "iap.example", "confirmation.pricing.example" })
			PlayerLoop.MapHost(host, new Uri(servers.Url).Authority);
		return servers;
	}

	static void WaitForPricing()
	{
		Xunit.Assert.True(PlayerLoop.Run(() => { Thread.Sleep(5); return OfflinePricingManager.Instance.IsDataLoaded; }, 1000));
		PlayerLoop.Run(2);
	}

	[Fact]
	public void TheMergeBoostStillAddsItsStyleAfterARestart()
	{
		StartCreated();
		MergeItem.numberOfGems[(int)MergeItem.TypesOfGems.Green] = 1;
		MergeItem.numberOfBases[(int)MergeItem.TypesOfBases.RingStat20] = 1;
		MergeListingsController board = MergeTests.Board();
		board.Show();
		MergeTests.Cards(board)[18 + 1].SendMessage("OnClickDoMerge"); // Green on RingStat20: nightlife +20

		TestGame.Restart();
		MergeTests.Board();
		Clothing clothes = PlayerClothes.Instance.clothing;
		Xunit.Assert.Equal(clothes.unbuffedNightlife + 20, clothes.nightlife);
		Xunit.Assert.Equal(clothes.unbuffedCasual, clothes.casual);
	}

	[Fact]
	public void APricingAnswerWithNoItemsLeavesThePricesAndFinishesTheClothesUpdate()
	{
		StartFresh();
		using Servers.StoreServer servers = PricingServer();
		Create();
		WaitForPricing();
		Item item = Database.Instance.GetItem(1000);
		Xunit.Assert.Equal(100, item.cost);
		Xunit.Assert.False(item.IsOnSale());
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void FifteenDiamondsAgainstTwentyFiveShowFortyPercentOff()
	{
		StartFresh();
		using Servers.StoreServer servers = PricingServer("1000,cash,15,25");
		Create();
		WaitForPricing();
		Xunit.Assert.Equal(40, Database.Instance.GetItem(1000).GetRebate(UIItem.Price.Diamonds));
	}

	// A settings menu as its prefab holds it, with the music slider: a bar with its sprite, and a knob.
	static SettingsMenuController SettingsMenu()
	{
		GameObject go = new GameObject("SettingsMenu");
		SettingsMenuController menu = go.AddComponent<SettingsMenuController>();
		GameObject slider = Child(go, "Slider");
		slider.active = false;
		GameObject bar = Child(slider, "Bar", typeof(UIBorderedSprite));
		bar.GetComponent<UIBorderedSprite>().size = new Vector2(200f, 20f);
		menu.musicVolume = slider.AddComponent<UISettingsSlider>();
		menu.musicVolume.bar = bar;
		menu.musicVolume.knob = Child(slider, "Knob");
		menu.musicVolume.maxVal = 1f;
		menu.musicVolume.defaultVal = 1f;
		slider.active = true;
		PlayerLoop.Run(1);
		return menu;
	}

	// A shop as its scene holds it, without racks.
	static Store Shop()
	{
		PlayerLoop.Build(() => Child(null, "Store", typeof(Store)).GetComponent<Store>().storeID = StoreIDs.Instance.storeIDs.First(s => s.sceneName == "Int_BEO"));
		PlayerLoop.Run(2);
		return Store.Instance;
	}

	[Fact]
	public void UnderACommaDecimalCultureTheVolumeTrackerDateRestockRacksAndAQuestGiversLooksComeBackAfterARestart()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			StartCreated("Int_BEO");
			SettingsMenuController menu = SettingsMenu();
			menu.musicVolume.SendMessage("OnDrag", new Vector3(-20f, 0f, 0f));
			PlayerLoop.Run(1);
			menu.OnClickBack();
			Shop().AllRacksSearched = true;
			MagazineRackManager.Instance.RackSearched(MagazineRackManager.Region.Cafe);
			string sent = Profile.Instance.GetString("UsersDeviceEventSended");
			PlayerQuests.Instance.enableMonetizationRandomQuests = true;
			Quest random = PlayerQuests.Instance.GetRandomizedQuests()[0]; // its giver's looks are saved with her eye colour

			TestGame.Restart(); // the tracker reads its date back in LoadingScreen.Update
			Xunit.Assert.Empty(PlayerLoop.Exceptions);
			Xunit.Assert.Equal(sent, Profile.Instance.GetString("UsersDeviceEventSended"));
			Xunit.Assert.Equal(0.75f, SettingsMenu().musicVolume.currentVal, 3);
			Xunit.Assert.True(Shop().AllRacksSearched);
			Xunit.Assert.False(MagazineRackManager.Instance.GetStockData(MagazineRackManager.Region.Cafe));
			Quest loaded = PlayerQuests.Instance.quests.Find(q => q.ID == random.ID);
			Xunit.Assert.Equal(random.eyeColor, loaded.eyeColor);
			Xunit.Assert.Equal(random.questGiverClothes, loaded.questGiverClothes);
		}
		finally { CultureInfo.CurrentCulture = culture; Music.volume = 1f; }
	}

	[Fact]
	public void ABannedWordInTheBlogStatusIsNotSavedAndTheOldStatusStays()
	{
		StartCreated();
		PlayerBlog.Instance.status = "Off to Paris";
		BlogUIController.GoToBlog(BlogUIController.BlogType.Player);
		Xunit.Assert.True(PlayerLoop.Run(() => Application.loadedLevelName == "BlogUI", 600) && Host.Program.RunUntilLevelLoaded());
		// The blog screen as the "BlogUI" level holds it: its list, with the header (the status line) and entry prefabs.
		GameObject go = new GameObject("BlogUI");
		go.active = false;
		BlogUIController blog = go.AddComponent<BlogUIController>();
		blog.scrollList = Child(go, "List", typeof(UIScrollList)).GetComponent<UIScrollList>();
		blog.headerPrefab = Child(null, "Header", typeof(UIListItemContainer));
		blog.headerPrefab.active = false;
		Child(blog.headerPrefab, "Status", typeof(UIEZInput));
		blog.itemPrefab = Child(null, "Entry", typeof(UIListItemContainer));
		blog.itemPrefab.active = false;
		go.active = true;
		PlayerLoop.Run(2);
		UIEZInput status = blog.scrollList.GetItem(0).gameObject.GetComponentInChildren<UIEZInput>();

		status.EditText("you nitwit", true);
		PlayerLoop.Run(5);
		Xunit.Assert.Equal("Off to Paris", PlayerBlog.Instance.status);
		Xunit.Assert.Equal("Off to Paris", status.text);
	}
}
