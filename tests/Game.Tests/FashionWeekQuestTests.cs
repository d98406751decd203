// The Fashion Week quests (77, 73, 74) from the start: 77 once quest 3 is done, its rack search inside Fashion Week, the
// FashionWeek tutorial from 73's Go now and from the Fashion Week door, and the runway tutorial from 74's Go now.
using System.Reflection;
using UnityEngine;
using Xunit;
using static TestGame;

public class FashionWeekQuestTests
{
	static void GoNow(Quest quest)
	{
		QuestUIController.Instance.ShowQuest(quest);
		TestGame.TapButton(QuestUIController.Instance, "btnGoNow");
		PlayerLoop.Run(2);
	}

	/// <summary>The text of the tutorial's message on screen.</summary>
	static string Message()
	{
		return ((TutorialMessage)Object.FindObjectOfType(typeof(TutorialMessage))).txtMessage.Text;
	}

	[Fact]
	public void AfterQuestThreeTheRackQuestComesAndASearchInsideFashionWeekGivesTheGownQuest()
	{
		StartCreated();
		PlayerQuests quests = PlayerQuests.Instance;
		quests.questsCompleted.Add(3);
		// 30 s on: the quest checks again whether Fashion Week can be entered.
		typeof(PlayerQuests).GetField("m_TimerCheckQuestReachability", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(quests, GameEventTracker.GetTimestamp() - 31);
		PlayerLoop.Run(2);
		Xunit.Assert.True(quests.IsQuestActive(77));

		GoNow(quests.GetQuest(77));
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal("INT_FASHION_WEEK", LoadingScreen.currentLevel);
		FashionWeekShop();
		ShopsTests.Tap(ShopsTests.Rack("FW_rack1"));
		Xunit.Assert.True(quests.IsQuestCompleted(77));
		Xunit.Assert.True(quests.IsQuestActive(73));
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	/// <summary>The Fashion Week shop as its level holds it: the gown's rack, the rack menu and the try-on popup with their prices.</summary>
	static void FashionWeekShop()
	{
		ShopsTests.BuildShop("INT_FASHION_WEEK", new[] { 6001 }, "FW_rack1");
		ShopGUIController.Instance.txtPrice = Child<SpriteText>(ShopGUIController.Instance.shopMenuRoot, "Price");
		TryOnPopUp tryOn = new GameObject("TryOn").AddComponent<TryOnPopUp>();
		tryOn.txtPrice = Child<SpriteText>(tryOn.gameObject, "Price");
		PlayerLoop.Run(2);
	}

	/// <summary>The street's Fashion Week door, which lands in Fashion Week at the tutorial's rack stage.</summary>
	static void EnterFashionWeekAtTheRack()
	{
		Door door = new GameObject("FashionWeekDoor").AddComponent<Door>();
		door.shopName = "INT_FASHION_WEEK";
		door.SendMessage("EmulatedOnMouseTap", Vector2.zero);
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal("INT_FASHION_WEEK", LoadingScreen.currentLevel);
		Xunit.Assert.Equal("Klick on rack", TutorialManager.Instance.CurrentTutorialStage());
	}

	[Fact]
	public void WhileTheGownQuestIsOnTheFashionWeekDoorStartsItsTutorial()
	{
		StartCreated();
		TutorialTests.MainCamera();
		PlayerQuests.Instance.AddQuest(73, false);
		EnterFashionWeekAtTheRack();
		Xunit.Assert.Equal(TutorialManager.FeatureTutorialType.FashionWeek, TutorialManager.Instance.ActiveTutorial);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void TheGownQuestsGoNowRunsTheFashionWeekTutorialToItsFreeGownWhichTheQuestKeeps()
	{
		StartCreated();
		TutorialTests.MainCamera();
		PlayerQuests quests = PlayerQuests.Instance;
		TutorialManager tutorial = TutorialManager.Instance;
		GoNow(quests.AddQuest(73, false));
		Xunit.Assert.Equal("Go to Fashion Week Store", tutorial.CurrentTutorialStage());
		EnterFashionWeekAtTheRack();

		FashionWeekShop();
		ShopsTests.Tap(ShopsTests.Rack("FW_rack1"));
		Xunit.Assert.Equal("Buy item", tutorial.CurrentTutorialStage());
		Xunit.Assert.Equal(LocalizationText.GetText("FW_Quest_Gift"), Message());
		int diamonds = PlayerStats.Instance.diamonds;
		ShopGUIController.Instance.BuyClothing();
		Xunit.Assert.True(tutorial.FashionWeekTutorialCompleted);
		Xunit.Assert.Equal(TutorialManager.FeatureTutorialType.None, tutorial.ActiveTutorial);
		Xunit.Assert.True(PlayerClothes.Instance.HasUnlocked(6001));
		Xunit.Assert.Equal(diamonds, PlayerStats.Instance.diamonds); // a gift
		Xunit.Assert.True(quests.IsQuestCompleted(73));
		Xunit.Assert.True(quests.IsQuestActive(74));
		Xunit.Assert.Equal(6001, Profile.Instance.GetInt("FashionWeekTutorialItem"));
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void TheRunwayQuestsGoNowRunsTheRunwayTutorialInTheGownAndItsEntryTurnsOnTheFashionWeekPrizes()
	{
		StartCreated();
		TutorialTests.MainCamera();
		PlayerQuests quests = PlayerQuests.Instance;
		TutorialManager tutorial = TutorialManager.Instance;
		quests.AddQuest(73, false);
		quests.UpdateItemBought(Database.Instance.GetItem(6001), ""); // the gown, as the shop reports it
		PlayerClothes.Instance.Unlock(6001);
		QuestUIController.Instance.SendMessage("Close"); // its completion screen
		GoNow(quests.GetQuest(74));
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal("Closet", LoadingScreen.currentLevel);
		Xunit.Assert.Equal("Enter in flitting room", tutorial.CurrentTutorialStage());
		Xunit.Assert.Equal(LocalizationText.GetText("FW_Runway_1"), Message());

		Door door = new GameObject("FittingRoomDoor").AddComponent<Door>();
		door.shopName = "Fitting Room";
		door.SendMessage("EmulatedOnMouseTap", Vector2.zero);
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal("Wear fw item", tutorial.CurrentTutorialStage());
		UILoadPreviousScene back = new GameObject("Back", typeof(UILoadPreviousScene)).GetComponent<UILoadPreviousScene>();
		back.SendMessage("OnClick");
		PlayerLoop.Run(2);
		Xunit.Assert.Equal("Customization", LoadingScreen.currentLevel); // the fitting room: not left without the gown
		PlayerClothes.Instance.clothing.Equip(6001);
		back.SendMessage("OnClick");
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal("Closet", LoadingScreen.currentLevel);
		Xunit.Assert.Equal("Login in LanvoNo", tutorial.CurrentTutorialStage());

		TapButton(RunwayTests.RunwayPanel(), "enterButton");
		Xunit.Assert.True(tutorial.FashionWeekRunawayTutorialCompleted);
		Xunit.Assert.Equal(TutorialManager.FeatureTutorialType.None, tutorial.ActiveTutorial);
		quests.UpdateEnteredRunwayCompetition(); // the entry is recorded, as the entry screen reports it
		Xunit.Assert.True(quests.IsQuestCompleted(74));
		Xunit.Assert.True(ContestManager.Instance.useFWSpecialPrizes);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}
}
