// The premium store, consumables and prices through the game's own classes, with the game's servers as a local stand-in.
using System;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// xUnit makes a new instance for each test, so each test gets its own store server from the field,
/// and Dispose runs after each test.
/// </summary>
public class PremiumStoreTests : IDisposable
{
	readonly Servers.StoreServer mServers = new Servers.StoreServer();

	// A second store stand-in for the store screen beside the HUD (StatsTests.NewStoreBesideHUD points the servers'
	// names at it): two packs, and item 1000 on sale for 60 coins (was 100).
	public PremiumStoreTests()
	{
		// A pack row is id, image, amounts as old|new, and price; the ecommerce test later reads
		// 40 as the old amount and 50 as the new one.
		mServers.Packs.Add("diamondpack01,pack01.png,40|50,0.99");
		mServers.Packs.Add("coinspack01,pack02.png,500|500,0.99");
		// A price row: item id, currency, sale price and price before the sale.
		mServers.Prices.Add("1000,coin,60,100");
	}

	public void Dispose()
	{
		// All fields empty and the pending flag 0, so a purchase left pending by one test is not
		// credited in the next.
		androidcore_test_set_purchase_state(null, null, null, 0);
		mServers.Dispose();
	}

	/// <summary>
	/// Test hook in the native androidcore library that sets the purchase state the game reads:
	/// transaction, pending transaction, receipt and a pending flag.
	/// </summary>
	[DllImport("androidcore")]
	static extern void androidcore_test_set_purchase_state(string transactionID, string pendingTransaction, string receipt, int sktPurchasePending);

	// A created player past the tutorials, in the street, after the game's own start.
	static PlayerStats Begin(int coins = 500, int diamonds = 50)
	{
		TestGame.StartCreated();
		PlayerStats stats = PlayerStats.Instance;
		// Balances are set after the start so every test begins from known coins and diamonds.
		stats.coins = coins;
		stats.diamonds = diamonds;
		return stats;
	}

	static void ClickYes()
	{
		// Btn2 is the popup's yes; two frames let the work it starts run.
		WarningPopUp.Instance.SendMessage("OnClickBtn2");
		PlayerLoop.Run(2);
	}

	[Fact]
	public void TheStartLoadsServerPricesAndASaleLowersAnItemsPrice()
	{
		Begin();
		// Prices load asynchronously; sleeping 5 ms per frame gives the server time to answer, and
		// Run returns true once the condition holds within 1000 frames.
		Xunit.Assert.True(PlayerLoop.Run(() => { Thread.Sleep(5); return OfflinePricingManager.Instance.IsDataLoaded; }, 1000));
		PlayerLoop.Run(2);

		// The start's store stand-in, from its shipped data, puts item 5002 on sale for 60 coins (was 80).
		Item item = Database.Instance.GetItem(5002);
		Xunit.Assert.Equal(60, item.GetAfterSaleCost());
		Xunit.Assert.Equal(80, item.GetBeforeCost());
		Xunit.Assert.True(item.IsOnSale());
		Xunit.Assert.False(Database.Instance.GetItem(3000).IsOnSale());
	}

	// A pack or drink cell of the premium store, as GridOfPremiumItems makes it from its prefab, with its buy button.
	internal static PremiumStoreBuyBtn StoreCell(int consumableID)
	{
		PremiumStoreBuyBtn buy = null;
		PlayerLoop.Build(() =>
		{
			// The child names are the parts PremiumStoreItem looks up; all of them and the item
			// are set in one build, so they exist when the cell starts on the next frame.
			GameObject cell = Child(null, "PremiumStoreItem", typeof(PremiumStoreItem));
			foreach (string part in new[] { "PSBuyButton - Pressed", "PSItemDescription", "PSItemPrice", "PSItemTitle", "PSItemCoinIcon", "PSItemDiamondIcon", "PSItemIcon", "PSItemSecondaryIcon" })
				Child(cell, part);
			buy = Child(cell, "PSBuyButton", typeof(PremiumStoreBuyBtn)).GetComponent<PremiumStoreBuyBtn>();
			cell.GetComponent<PremiumStoreItem>().item = ConsumableDatabase.Instance.GetConsumable(consumableID);
		});
		PlayerLoop.Run(1);
		return buy;
	}

	[Fact]
	public void BuyingADrinkForCoinsAddsItToTheInventoryAndABonusForDiamondsStartsIt()
	{
		PlayerStats stats = Begin(coins: 500, diamonds: 50);
		Consumable drink = ConsumableDatabase.Instance.GetConsumable(4000);
		// The price is read from the drink itself, so the checks below hold whatever price ships.
		int price = (int)drink.GetPrice();

		StoreCell(4000).OnClick();
		// The confirmation popup shows the price before anything is spent.
		Xunit.Assert.Equal(price.ToString(), WarningPopUp.Instance.diamondCost.Text);
		ClickYes();

		// Coins drop by exactly the price, e.g. a price of 20 takes 500 to 480, and one drink goes
		// to the inventory.
		Xunit.Assert.Equal(500 - price, stats.coins);
		Xunit.Assert.Equal(1, drink.ownedAmount);

		StoreCell(5000).OnClick();
		ClickYes();
		// The bonus is paid in diamonds, 50 down to 45, and starts at once rather than going to
		// the inventory.
		Xunit.Assert.Equal(45, stats.diamonds);
		Xunit.Assert.True(stats.isCoinBonusActive);

		StoreCell(5000).OnClick();
		// While the bonus runs a second one is refused with EXTRA_TEXT_169, before any yes, and
		// diamonds stay at 45.
		Xunit.Assert.Equal(45, stats.diamonds);
		Xunit.Assert.Equal(LocalizationText.GetText("EXTRA_TEXT_169"), WarningPopUp.Instance.message);
	}

	[Fact]
	public void BuyingWithTooFewCoinsTakesNothingAndAddsNothing()
	{
		PlayerStats stats = Begin(coins: 10);
		StoreCell(3004).OnClick();
		ClickYes();

		// Ten coins are too few for item 3004, so even after yes neither coins nor badHairDay
		// change.
		Xunit.Assert.Equal(10, stats.coins);
		Xunit.Assert.Equal(0, stats.badHairDay);
	}

	// The open inventory's own slot for the consumable.
	static ConsumableItem InventorySlot(int consumableID)
	{
		// Single throws when the open menu has no slot or more than one for the ID, so a missing
		// or doubled slot fails the test.
		return ConsumableMenuController.Instance.GetComponentsInChildren<ConsumableItem>().Single(s => s.consumableItemID == consumableID);
	}

	[Fact]
	public void UsingAnEnergyDrinkRaisesEnergyAndUsesItUpAcrossARestart()
	{
		PlayerStats stats = Begin();
		stats.energy = 3;
		ConsumableDatabase.Instance.AddConsumable(ConsumableDatabase.ConsumableID.SmallEnergy, 2);
		ConsumableMenuController.Instance.Show();
		PlayerLoop.Run(1);
		ConsumableItem slot = InventorySlot(4000);

		TapButton(slot, "OnClickIcon");
		ClickYes();

		// Energy goes from 3 to 8 and the stock from 2 to 1.
		Xunit.Assert.Equal(8, stats.energy);
		Xunit.Assert.Equal(1, ConsumableDatabase.Instance.GetConsumable(4000).ownedAmount);
		TestGame.Restart();
		PlayerLoop.Run(1);
		// The use is saved: after a restart the stock is still 1, not the 2 added.
		Xunit.Assert.Equal(1, ConsumableDatabase.Instance.GetConsumable(4000).ownedAmount);
	}

	[Fact]
	public void AFullStatIsNotToppedUpAndTheStockIsCappedAt999()
	{
		PlayerStats stats = Begin();
		stats.energy = stats.maxEnergy;
		ConsumableDatabase.Instance.AddConsumable(ConsumableDatabase.ConsumableID.SmallEnergy, 1000);
		ConsumableMenuController.Instance.Show();
		PlayerLoop.Run(1);
		ConsumableItem slot = InventorySlot(4000);

		TapButton(slot, "OnClickIcon");
		// At full energy the drink is refused with EXTRA_TEXT_070 and no question is asked.
		Xunit.Assert.Equal(LocalizationText.GetText("EXTRA_TEXT_070"), WarningPopUp.Instance.message);
		// Adding 1000 leaves 999 in stock, and the refused use took none of it.
		Xunit.Assert.Equal(999, ConsumableDatabase.Instance.GetConsumable(4000).ownedAmount);
	}

	[Fact]
	public void APendingCarrierPurchaseIsCreditedOnceAlsoAcrossARestart()
	{
		PlayerStats stats = Begin(diamonds: 5);
		// What the pack's buy button records before the purchase leaves the game.
		Profile.Instance.Set("Quantity", 40);
		Profile.Instance.Set("ItemType", Consumable.Type.Diamonds.ToString());
		// Quantity and ItemType are stored, but without the pending flag five frames credit
		// nothing.
		PlayerLoop.Run(5);
		Xunit.Assert.Equal(5, stats.diamonds);

		// Flag 1 marks the purchase pending: 40 diamonds are credited, 5 to 45, and Quantity is
		// reset to 0, which keeps the restart below from crediting it again.
		androidcore_test_set_purchase_state(null, null, null, 1);
		PlayerLoop.Run(5);
		Xunit.Assert.Equal(45, stats.diamonds);
		Xunit.Assert.Equal(0, Profile.Instance.GetInt("Quantity"));

		TestGame.Restart();
		PlayerLoop.Run(5);
		Xunit.Assert.Equal(45, PlayerStats.Instance.diamonds);
	}

	[Fact]
	public void APromoFromThePromoServerGivesItsWindowRebatePacksAndTextPerLanguage()
	{
		string langs = "";
		foreach (Languages l in Enum.GetValues(typeof(Languages)))
			langs += "<" + l.ToString().ToLower() + ">" + (l == Languages.FR ? "Soldes" : "<![CDATA[Sale " + l + "]]>") + "</" + l.ToString().ToLower() + ">";
		string xml = "<iap_promos><server_time>2024-03-01 10:00:00</server_time><price_promos><promo><promo_id>7</promo_id><promo_descriptions>" + langs
			+ "</promo_descriptions><promo_start>2024-03-01 00:00:00</promo_start><promo_end>2024-03-03 00:00:00</promo_end>"
			+ "<reduction_percentage>30</reduction_percentage><items_list>diamondpack01,coinspack01</items_list></promo></price_promos></iap_promos>";

		IAPPricingXMLParser.IAPInfo info = new IAPPricingXMLParser().ParseString(xml);
		// Promos are keyed by their promo_id as a string.
		IAPPricingXMLParser.IAPPromoInfo promo = (IAPPricingXMLParser.IAPPromoInfo)info.m_promos["7"];
		Xunit.Assert.Equal(new DateTime(2024, 3, 1, 10, 0, 0), info.m_serverTime);
		Xunit.Assert.Equal(new DateTime(2024, 3, 3), promo.m_endDate);
		Xunit.Assert.Equal(30, promo.m_rebate);
		Xunit.Assert.Equal(new[] { "diamondpack01", "coinspack01" }, promo.m_items);
		Xunit.Assert.Equal("Sale EN", promo.m_description[(int)Languages.EN]);
		Xunit.Assert.Equal("", promo.m_description[(int)Languages.FR]);	// text outside CDATA is not read
		// Renaming the promo_end tag makes ParseString return null instead of a partial result.
		Xunit.Assert.Null(new IAPPricingXMLParser().ParseString(xml.Replace("<promo_end>", "<promo_stop>")));
	}

	[Fact]
	public void PackIdsComeFromTheEcommerceServerButUnpaidBillingSellsNothing()
	{
		PlayerStats stats = Begin(diamonds: 5);
		StoreFacade store = null;
		PlayerLoop.Build(() => store = Child(null, "StoreFacadeHolder", typeof(StoreFacade)).GetComponent<StoreFacade>());
		PlayerLoop.Run(1);

		// The pack list arrives from the ecommerce server with the two packs added in the
		// constructor, in that order.
		store.initializeStore("-1");
		Xunit.Assert.True(PlayerLoop.Run(() => { Thread.Sleep(5); return EcommerceManager.products != null && EcommerceManager.products.Length == 2; }, 1000));
		Xunit.Assert.Equal("diamondpack01", EcommerceManager.products[0].id);
		Xunit.Assert.Equal("50", EcommerceManager.products[0].consumableAmount);
		Xunit.Assert.Equal("40", EcommerceManager.products[0].oldConsumableAmount);

		PlayerLoop.Run(30);
		// Thirty frames on, billing has still given no product details, so buyProduct credits
		// nothing and clears productIDToPurchase.
		Xunit.Assert.False(store.productInfoReady);
		store.buyProduct("diamondpack01", true);
		PlayerLoop.Run(30);
		Xunit.Assert.Equal(5, stats.diamonds);
		Xunit.Assert.Equal(string.Empty, store.productIDToPurchase);
	}

	[Fact]
	public void TheDiamondTabWaitsForPacksThatUnpaidBillingNeverListsAndTakesNothing()
	{
		PlayerStats stats = Begin(diamonds: 5);
		// NewStoreBesideHUD points the servers' names at mServers.
		PremiumStoreScript store = StatsTests.NewStoreBesideHUD(mServers, out _);
		store.MenuID = (int)PremiumStoreScript.ScreenID.Gems;
		store.ShowAll();
		Xunit.Assert.True(PlayerLoop.Run(() => { Thread.Sleep(5); return EcommerceManager.products != null && EcommerceManager.products.Length == 2; }, 1000));
		PlayerLoop.Run(30);

		Xunit.Assert.True(store.IsVisible());
		// With productInfoReady still false the loading wheel stays on and the grid lists nothing.
		Xunit.Assert.True(store.transform.Find("LoadingItemsWheel").gameObject.active);
		Xunit.Assert.False(store.m_storeFacadeScript.productInfoReady);
		Xunit.Assert.Empty(store.gridOfPremiumItems.listConsumables);
		Xunit.Assert.Equal(5, stats.diamonds);
		store.OnClickBack();
		// Back unpushes the store even while it is still loading.
		Xunit.Assert.False(store.IsPushed());
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void MyStuffInThePurseCountsTheDrinksAndAnEmptySlotOpensItsStoreTab()
	{
		Begin();
		PremiumStoreScript store = StatsTests.NewStoreBesideHUD(mServers, out _);
		ConsumableDatabase.Instance.AddConsumable(ConsumableDatabase.ConsumableID.SmallEnergy, 2);
		ConsumableMenuController menu = ConsumableMenuController.Instance;
		PurseMenuController.Instance.Show();

		TapButton(PurseMenuController.Instance, "OnClickMyStuff");
		// My Stuff makes the consumable menu the current one.
		Xunit.Assert.Same(menu, MenuController.currentMenu);
		ConsumableItem energy = InventorySlot(4000), confidence = InventorySlot(3000);
		Xunit.Assert.Equal("2", energy.GetComponentInChildren<SpriteText>().Text);
		// An unowned drink's slot shows no count and turns its premium icon on.
		Xunit.Assert.Equal(string.Empty, confidence.GetComponentInChildren<SpriteText>().Text);
		Xunit.Assert.True(confidence.iconPremium.GetComponent<UISprite>().enabled);

		TapButton(confidence, "OnClickIcon");
		// Tapping the empty slot pushes the store on the Confidence tab, marked as opened from the
		// purse, listing item 3000.
		Xunit.Assert.True(store.IsPushed());
		Xunit.Assert.Equal((int)PremiumStoreScript.ScreenID.Confidence, store.MenuID);
		Xunit.Assert.True(store.arrivedFromPurse);
		Xunit.Assert.Contains(store.gridOfPremiumItems.listConsumables, c => c.itemID == 3000);

		store.OnClickBack();
		// The consumable menu's back button returns to the purse.
		TapButton(menu, "backButton");
		Xunit.Assert.Same(PurseMenuController.Instance, MenuController.currentMenu);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}
}
