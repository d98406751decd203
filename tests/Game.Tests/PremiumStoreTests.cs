// The premium store, consumables and prices through the game's own classes, with the game's servers as a local stand-in.
using System;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Stand-in for the game's config, e-commerce and offline-pricing servers (the game's URL settings point at
/// localhost:20001): the config names the other two, the e-commerce server lists two packs in its comma format,
/// the pricing server puts item 1000 on sale for 60 coins (was 100) in the XML the game's parser reads.
/// </summary>
sealed class GameServers : IDisposable
{
	readonly HttpListener mListener = new HttpListener();
	readonly Thread mThread;

	public GameServers()
	{
		mListener.Prefixes.Add("http://localhost:20001/");
		mListener.Start();
		mThread = new Thread(Serve) { IsBackground = true };
		mThread.Start();
	}

	void Serve()
	{
		while (mListener.IsListening)
		{
			HttpListenerContext context;
			try { context = mListener.GetContext(); }
			catch (Exception) { return; }
			string path = context.Request.Url.AbsolutePath, body = "";
			if (path.StartsWith("/config/"))
				body = "{\"apple_iap\":\"http://localhost:20001/iap/\",\"offline_items\":\"http://localhost:20001/offline_ingame/item_list.php\"}";
			else if (path == "/iap/")
				body = new System.IO.StreamReader(context.Request.InputStream).ReadToEnd().Contains("action=consumablelist")
					? "2,diamondpack01,pack01.png,40|50,0.99,coinspack01,pack02.png,500|500,0.99"
					: "<iap_promos><server_time>2030-01-01 00:00:00</server_time><price_promos></price_promos></iap_promos>";
			else if (path == "/offline_ingame/item_list.php" && context.Request.QueryString["product"] == "1279")
				body = "<offline_item_prices><product_id>1279</product_id><product_name>game</product_name><server_time>2030-01-01 00:00:00</server_time>"
					+ "<items><item><item_id>1000</item_id><price_type>coin</price_type><price_value>60</price_value><previous_price_value>100</previous_price_value></item></items>"
					+ "<promos></promos></offline_item_prices>";
			else
				context.Response.StatusCode = 404;
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}

	public void Dispose()
	{
		mListener.Stop();
		mListener.Close();
	}
}

public class PremiumStoreTests : IDisposable
{
	readonly GameServers mServers = new GameServers();

	public void Dispose()
	{
		androidcore_test_set_purchase_state(null, null, null, 0);
		mServers.Dispose();
	}

	[DllImport("androidcore")]
	static extern void androidcore_test_set_purchase_state(string transactionID, string pendingTransaction, string receipt, int sktPurchasePending);

	static GameObject Child(GameObject parent, string name, params Type[] types)
	{
		GameObject go = new GameObject(name, types);
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}

	// A created player past the tutorials, in the street, after the game's own start.
	static PlayerStats Begin(int coins = 500, int diamonds = 50)
	{
		TestGame.StartFresh();
		Profile.Instance.Set("IsCharacterCreated", 1);
		Profile.Instance.Set("Name", "Zoe");
		PlayerStats stats = PlayerStats.Instance;
		stats.SetTutorialStage(PlayerStats.TutorialStage.Completed);
		LoadingScreen.Load("LatinQuarter");
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		stats.coins = coins;
		stats.diamonds = diamonds;
		return stats;
	}

	static void ClickYes()
	{
		WarningPopUp.Instance.SendMessage("OnClickBtn2");
		PlayerLoop.Run(2);
	}

	[Fact]
	public void TheStartLoadsServerPricesAndASaleLowersAnItemsPrice()
	{
		Begin();
		Xunit.Assert.True(PlayerLoop.Run(() => OfflinePricingManager.Instance.IsDataLoaded, 300));
		PlayerLoop.Run(2);

		Item item = Database.Instance.GetItem(1000);
		Xunit.Assert.Equal(60, item.GetAfterSaleCost());
		Xunit.Assert.Equal(100, item.GetBeforeCost());
		Xunit.Assert.True(item.IsOnSale());
		Xunit.Assert.False(Database.Instance.GetItem(3000).IsOnSale());
	}

	// A pack or drink cell of the premium store, as GridOfPremiumItems makes it from its prefab, with its buy button.
	static PremiumStoreBuyBtn StoreCell(int consumableID)
	{
		PremiumStoreBuyBtn buy = null;
		PlayerLoop.Build(() =>
		{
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
		int price = (int)drink.GetPrice();

		StoreCell(4000).OnClick();
		Xunit.Assert.Equal(price.ToString(), WarningPopUp.Instance.diamondCost.Text);
		ClickYes();

		Xunit.Assert.Equal(500 - price, stats.coins);
		Xunit.Assert.Equal(1, drink.ownedAmount);

		StoreCell(5000).OnClick();
		ClickYes();
		Xunit.Assert.Equal(45, stats.diamonds);
		Xunit.Assert.True(stats.isCoinBonusActive);

		StoreCell(5000).OnClick();
		Xunit.Assert.Equal(45, stats.diamonds);
		Xunit.Assert.Equal(LocalizationText.GetText("EXTRA_TEXT_169"), WarningPopUp.Instance.message);
	}

	[Fact]
	public void BuyingWithTooFewCoinsTakesNothingAndAddsNothing()
	{
		PlayerStats stats = Begin(coins: 10);
		StoreCell(3004).OnClick();
		ClickYes();

		Xunit.Assert.Equal(10, stats.coins);
		Xunit.Assert.Equal(0, stats.badHairDay);
	}

	// An inventory slot of the consumables menu, as the "GUI/ConsumablesMenu" prefab holds it.
	static ConsumableItem InventorySlot(int consumableID)
	{
		ConsumableItem slot = null;
		PlayerLoop.Build(() =>
		{
			slot = Child(null, "Slot", typeof(ConsumableItem)).GetComponent<ConsumableItem>();
			slot.consumableItemID = consumableID;
			Child(slot.gameObject, "Count", typeof(SpriteText));
		});
		PlayerLoop.Run(1);
		return slot;
	}

	[Fact]
	public void UsingAnEnergyDrinkRaisesEnergyAndUsesItUpAcrossARestart()
	{
		PlayerStats stats = Begin();
		stats.energy = 3;
		ConsumableDatabase.Instance.AddConsumable(ConsumableDatabase.ConsumableID.SmallEnergy, 2);
		ConsumableItem slot = InventorySlot(4000);

		slot.OnClickIcon();
		ClickYes();

		Xunit.Assert.Equal(8, stats.energy);
		Xunit.Assert.Equal(1, ConsumableDatabase.Instance.GetConsumable(4000).ownedAmount);
		TestGame.Restart();
		PlayerLoop.Run(1);
		Xunit.Assert.Equal(1, ConsumableDatabase.Instance.GetConsumable(4000).ownedAmount);
	}

	[Fact]
	public void AFullStatIsNotToppedUpAndTheStockIsCappedAt999()
	{
		PlayerStats stats = Begin();
		stats.energy = stats.maxEnergy;
		ConsumableDatabase.Instance.AddConsumable(ConsumableDatabase.ConsumableID.SmallEnergy, 1000);
		ConsumableItem slot = InventorySlot(4000);

		slot.OnClickIcon();
		Xunit.Assert.Equal(LocalizationText.GetText("EXTRA_TEXT_070"), WarningPopUp.Instance.message);
		Xunit.Assert.Equal(999, ConsumableDatabase.Instance.GetConsumable(4000).ownedAmount);
	}

	[Fact]
	public void APendingCarrierPurchaseIsCreditedOnceAlsoAcrossARestart()
	{
		PlayerStats stats = Begin(diamonds: 5);
		// What the pack's buy button records before the purchase leaves the game.
		Profile.Instance.Set("Quantity", 40);
		Profile.Instance.Set("ItemType", Consumable.Type.Diamonds.ToString());
		PlayerLoop.Run(5);
		Xunit.Assert.Equal(5, stats.diamonds);

		androidcore_test_set_purchase_state(null, null, null, 1);
		PlayerLoop.Run(5);
		Xunit.Assert.Equal(45, stats.diamonds);
		Xunit.Assert.Equal(0, Profile.Instance.GetInt("Quantity"));

		TestGame.Restart();
		PlayerLoop.Run(5);
		Xunit.Assert.Equal(45, PlayerStats.Instance.diamonds);
	}

	[Fact]
	public void PackIdsComeFromTheEcommerceServerButUnpaidBillingSellsNothing()
	{
		PlayerStats stats = Begin(diamonds: 5);
		StoreFacade store = null;
		PlayerLoop.Build(() => store = Child(null, "StoreFacadeHolder", typeof(StoreFacade)).GetComponent<StoreFacade>());
		PlayerLoop.Run(1);

		store.initializeStore("-1");
		Xunit.Assert.True(PlayerLoop.Run(() => EcommerceManager.products != null && EcommerceManager.products.Length == 2, 300));
		Xunit.Assert.Equal("diamondpack01", EcommerceManager.products[0].id);
		Xunit.Assert.Equal("50", EcommerceManager.products[0].consumableAmount);
		Xunit.Assert.Equal("40", EcommerceManager.products[0].oldConsumableAmount);

		PlayerLoop.Run(30);
		Xunit.Assert.False(store.productInfoReady);
		store.buyProduct("diamondpack01", true);
		PlayerLoop.Run(30);
		Xunit.Assert.Equal(5, stats.diamonds);
		Xunit.Assert.Equal(string.Empty, store.productIDToPurchase);
	}
}
