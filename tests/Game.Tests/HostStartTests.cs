// What the start (host/) brings up and builds: the server stand-ins it maps the game's server names to, the order of the "_Start" scene, and the prefab fields it fills.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

public class HostStartTests
{
	[Fact]
	public void TheStartAsksTheServerStandInsAndARestartSendsTheLastSessionsEventsToTheAnalyticsStandIn()
	{
		TestGame.StartCreated();
		int sent = Host.Program.AnalyticsServer.Events.Length;

		TestGame.Restart(); // the saved, named player: the first load of the game leaves the top 10 to the next level
		Xunit.Assert.True(Wait(() => OfflinePricingManager.Instance.IsDataLoaded));
		LoadingScreen.Load("LatinQuarter");
		Xunit.Assert.True(Wait(() => Top10Manager.Instance.IsDataLoaded));
		Xunit.Assert.Equal(new[] { 6000, 3001, 1001, 5000, 4001, 1002, 3000, 6002, 5002, 4000 }, Top10Manager.Instance.ItemIDs);
		PlayerLoop.Run(2);
		Xunit.Assert.Equal(60, Database.Instance.GetItem(5002).GetAfterSaleCost()); // the price that the data file holds
		Xunit.Assert.True(Wait(() => Host.Program.AnalyticsServer.Events.Skip(sent).Any(e => e["type"] == "1"))); // Launch Game
	}

	// A promo of 20% on item 7001 (50 coins) and item 6004 on sale in a window around now.
	[Fact]
	public void ThePromoAndTheTimeLimitedItemOfTheStoreStandInReachTheGame()
	{
		TestGame.StartCreated();
		Xunit.Assert.True(Wait(() => OfflinePricingManager.Instance.IsDataLoaded));
		PlayerLoop.Run(2);
		Xunit.Assert.Equal(40, Database.Instance.GetItem(7001).GetAfterSaleCost());
		Xunit.Assert.Equal("Summer sale", GridOfClothes.currentPromoString);
		Xunit.Assert.Contains(6004, ClothingInfo.m_DateTimeItemListIncoming);
		Xunit.Assert.True(Database.Instance.GetItem(6004).m_IsItemNeedShowInShop); // the wardrobe's time-limited dress, in the shop while its window is open

		LoadingScreen.Load("LatinQuarter");
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal("True", Profile.Instance.GetString("ShopHasNewItems")); // the new-items popup was raised
	}

	[Fact]
	public void AfterARestartThePendingFreeCashAwardShowsAndItsOKClearsTheFlag()
	{
		TestGame.StartCreated();
		Profile.Instance.Set("AwardingCashInProgress", "You got 5 diamonds");
		TestGame.Restart();

		Xunit.Assert.Equal("You got 5 diamonds", WarningPopUp.Instance.txtMessageWithIcon.Text);
		WarningPopUp.Instance.SendMessage("OnClickBtn1");
		PlayerLoop.Run(2);
		Xunit.Assert.Equal(string.Empty, Profile.Instance.GetString("AwardingCashInProgress"));
	}

	[Fact]
	public void TheQuestDialogOpensForAQuestWithAStyleRequirement()
	{
		TestGame.StartCreated();
		QuestUIController ui = QuestUIController.Instance;
		ui.ShowQuest(PlayerQuests.Instance.AddQuest(3, false));
		PlayerLoop.Run(2);

		Xunit.Assert.Empty(PlayerLoop.Exceptions);
		Xunit.Assert.True(ui.completeNowRoot.active);
	}

	[Fact]
	public void AConsumableCasinoPrizeShowsItsIconAndName()
	{
		CasinoTests.StartAfterTheCasinoTutorial();
		Casino.SetLastFreeSpinDate(Tools.GetCurrentTime().AddDays(-1).AddMinutes(-1));
		Prize drink = new Prize { type = Prize.Type.Consumable, amount = 1, itemID = ConsumableDatabase.Instance.GetComponentsInChildren<Consumable>()[0].itemID };
		Casino casino = CasinoTests.NewCasino(CasinoTests.Wheel(0, drink), CasinoTests.Wheel(5, drink), CasinoTests.Wheel(20, drink));
		PlayerLoop.Run(2);
		CasinoTests.SpinUntilTheResultShows(casino);

		Xunit.Assert.Empty(PlayerLoop.Exceptions);
		Xunit.Assert.True(casino.middleItem.consumableIconSprite.enabled);
		Xunit.Assert.Equal("Handful of diamonds", casino.middleItem.nameText.Text);
	}

	[Fact]
	public void ALaunchFromALocalNotificationIsRecorded()
	{
		TestGame.StartCreated();
		File.WriteAllText(Application.persistentDataPath + "/StartFromLocalPN.trk", "{\"type\": \"BoyfriendHappiness\"}");
		int sent = Host.Program.AnalyticsServer.Events.Length;
		TestGame.Restart(); // the launch reads the notification's file, and the next level load records it
		LoadingScreen.Load("LatinQuarter");
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		FashionistaEventTracker.Instance.ForceSend();

		Xunit.Assert.True(Wait(() => Host.Program.AnalyticsServer.Events.Skip(sent).Any(e => e["type"] == "6"))); // Launch Game from Local PN
	}
}
