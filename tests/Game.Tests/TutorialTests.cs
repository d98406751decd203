// The tutorials: the main tutorial's stages as the shop exit and the quest screens advance them, the dispatcher that
// picks the sub-tutorial, the battle-tutorial gift, and a feature tutorial (merging) run from the quest screen's "Go now".
using UnityEngine;
using Xunit;

public class TutorialTests
{
	static void Start(PlayerStats.TutorialStage stage)
	{
		TestGame.StartFresh();
		Profile.Instance.Set("IsCharacterCreated", 1);
		PlayerStats.Instance.SetTutorialStage(stage);
		LoadingScreen.Load("LatinQuarter");
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
	}

	static void Press(Component screen, string button)
	{
		screen.SendMessage(button);
		PlayerLoop.Run(2);
	}

	[Fact]
	public void LeavingTheShopAndTheFirstQuestsScreensMoveTheMainTutorialOnToCompleted()
	{
		Start(PlayerStats.TutorialStage.Shopping);
		PlayerStats stats = PlayerStats.Instance;
		PlayerQuests quests = PlayerQuests.Instance;
		TutorialStoreController store = new GameObject("StoreTutorial").AddComponent<TutorialStoreController>();
		store.enabled = false; // as the dispatcher leaves it outside the shop
		store.OnClickExit(); // the exit carpet
		Xunit.Assert.Equal(PlayerStats.TutorialStage.AssignBattleQuest, stats.tutorialStage);
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal("LatinQuarter", LoadingScreen.currentLevel);

		QuestBarUI bar = QuestScreenTests.Bar();
		QuestUIController ui = QuestUIController.Instance;
		ui.ShowQuest(quests.AddQuest(1, false)); // Louise's first quest
		Press(ui, "OnClickOkay");
		Xunit.Assert.Equal(PlayerStats.TutorialStage.AddBattleEvent, stats.tutorialStage);
		Xunit.Assert.Equal(1, bar.GetNumQuests());

		stats.SetTutorialStage(PlayerStats.TutorialStage.Battle); // the tutorial battle event has started
		quests.CompleteQuest(1); // won: the completion screen pays and moves on to flirting
		Xunit.Assert.Equal(PlayerStats.TutorialStage.Flirting, stats.tutorialStage);
		Press(ui, "Close");

		stats.SetTutorialStage(PlayerStats.TutorialStage.FlirtingCompleted); // the tutorial flirt is won
		quests.CompleteQuest(quests.AddQuest(3, false).ID);
		Xunit.Assert.Equal(PlayerStats.TutorialStage.Completed, stats.tutorialStage);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void TheDispatcherEnablesTheSubTutorialOfItsSceneAndLatchesTheShopQuest()
	{
		Start(PlayerStats.TutorialStage.Shopping);
		StatsTests.NewHUD();
		GameObject tutorial = new GameObject("Tutorial", typeof(TutorialController), typeof(UpdateTutorial));
		GameObject closet = new GameObject("Closet", typeof(TutorialClosetController));
		closet.transform.parent = tutorial.transform;
		closet.GetComponent<TutorialClosetController>().enabled = false;
		TutorialLoadingController loading = new GameObject("TutorialLoading").AddComponent<TutorialLoadingController>();
		loading.mode = TutorialController.Mode.Closet;
		loading.shopQuest = 20;
		PlayerLoop.Run(3);
		Xunit.Assert.True(closet.GetComponent<TutorialClosetController>().enabled);
		Xunit.Assert.Equal(20, TutorialLoadingController.shopQuestId);
	}

	// The gift popup as its prefab holds it: the root with the "Normal" (OK) button.
	static TutorialGiftPopUpUI Gift()
	{
		GameObject go = new GameObject("TutorialGiftPopUp");
		TutorialGiftPopUpUI gift = go.AddComponent<TutorialGiftPopUpUI>();
		gift.root = new GameObject("Root");
		gift.root.transform.parent = go.transform;
		new GameObject("Normal", typeof(BoxCollider)).transform.parent = gift.root.transform;
		PlayerLoop.Run(2);
		return gift;
	}

	[Fact]
	public void TheBattleTutorialGiftIsGivenOnceAndNotOfferedAgainAfterARestart()
	{
		Start(PlayerStats.TutorialStage.Flirting);
		QuestScreenTests.Bar();
		TutorialGiftPopUpUI gift = Gift();
		Consumable energy = ConsumableDatabase.Instance.GetConsumable((int)ConsumableDatabase.ConsumableID.SmallEnergy);
		Consumable confidence = ConsumableDatabase.Instance.GetConsumable((int)ConsumableDatabase.ConsumableID.MediumConfidence);
		gift.DisplayGift(); // the door to Montaigne
		Xunit.Assert.True(gift.isTutorialGiftPopUp);
		Xunit.Assert.True(PlayerQuests.Instance.IsQuestActive(3));
		gift.OnClickOkay();
		Xunit.Assert.Equal(1, energy.ownedAmount);
		Xunit.Assert.Equal(1, confidence.ownedAmount);

		TestGame.Restart();
		QuestScreenTests.Bar();
		gift = Gift();
		gift.DisplayGift();
		Xunit.Assert.False(gift.isTutorialGiftPopUp); // no popup, so the back key does not pay again
		Xunit.Assert.False(PopUpManager.Instance.Active());
	}

	static void OK()
	{
		((TutorialMessage)Object.FindObjectOfType(typeof(TutorialMessage))).OnClickOK();
	}

	[Fact]
	public void TheMergeTutorialFromGoNowGivesARingBaseAndCompletesItsQuestWhenTheBoostIsShown()
	{
		Start(PlayerStats.TutorialStage.Completed);
		PlayerQuests quests = PlayerQuests.Instance;
		TutorialManager tutorial = TutorialManager.Instance;
		quests.AddQuest(71, false);
		quests.CompleteQuest(71); // the photo tutorial's quest is done
		QuestUIController ui = QuestUIController.Instance;
		Press(ui, "Close");
		MergeItem.numberOfGems[0] = 1; // won at the casino

		// The closet level's camera (levels are not written), named so that the cleanup before the load spares it.
		GameObject camera = new GameObject("_Main Camera", typeof(Camera));
		camera.tag = "MainCamera";
		Object.DontDestroyOnLoad(camera);
		ui.ShowQuest(quests.AddQuest(72, false)); // "create an item"
		Press(ui, "OnClickGoNow");
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal("Closet", LoadingScreen.currentLevel);
		Xunit.Assert.Equal("Go to Merge Box", tutorial.CurrentTutorialStage());

		MergeListingsController board = MergeTests.Board();
		new GameObject("MergeBox", typeof(GotoMergeListingsClick)).GetComponent<GotoMergeListingsClick>().EmulatedOnMouseTap();
		Xunit.Assert.Equal("View Merge Screen", tutorial.CurrentTutorialStage());
		Xunit.Assert.Equal(1, MergeItem.numberOfBases[0]); // the tutorial's ring base
		MergeItem[] cards = MergeTests.Cards(board);
		OK();
		Xunit.Assert.Equal("Merge Ring", tutorial.CurrentTutorialStage());

		cards[0].SendMessage("OnClickDoMerge"); // orange gem on the ring base
		Xunit.Assert.Equal("Show Boost", tutorial.CurrentTutorialStage());
		Xunit.Assert.True(tutorial.MergeTutorialBuffGiven);
		OK();
		Xunit.Assert.Equal(TutorialManager.FeatureTutorialType.None, tutorial.ActiveTutorial);
		Xunit.Assert.True(tutorial.MergeItemsTutorialCompleted);
		Xunit.Assert.True(quests.IsQuestCompleted(72));
		Xunit.Assert.Equal(5, PlayerClothes.Instance.clothing.buffCasual);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}
}
