// The quests and consumables that the code gives by id, from the start: the level-up quests, the social and friends
// leaderboard quests with their tutorials, the photo and merge quests after the lottery one, the medium energy drink
// and the battle moves bought mid-battle.
using UnityEngine;
using Xunit;

/// <summary>
/// Builds every scene object a test needs through the shared helpers of TestGame and the other test
/// classes, so each test starts from its own fresh or created profile and checks quest ids and
/// prices as the code hands them out.
/// </summary>
public class QuestRowsTests
{
	[Fact]
	public void Levels20To60GiveTheirQuestsWhichShowTheirTextsAndCount()
	{
		TestGame.StartCreated();
		PlayerStats stats = PlayerStats.Instance;
		PlayerQuests quests = PlayerQuests.Instance;
		// Each pair is a level and the quest id it gives; the levels rise, so the experience loop
		// only ever moves the player forward from the previous level.
		foreach (var (level, id) in new[] { (20, 32), (30, 37), (45, 42), (60, 47) })
		{
			// Checked before levelling so the quest is known to come from reaching that level and
			// not from the created profile.
			Xunit.Assert.False(quests.IsQuestActive(id));
			while (stats.level < level) stats.AddExperience(50);
			Xunit.Assert.True(quests.IsQuestActive(id), "no quest " + id);
			Quest quest = quests.GetQuest(id);
			// An empty string in any of the four texts fails the test, which catches a quest row
			// whose localized text is blank.
			Xunit.Assert.DoesNotContain("", new[] { quest.titleText, quest.shortDescriptionText, quest.longDescriptionText, quest.completionTextText });
		}
		// Five jobs finish the level-20 quest (32), while quest 42, given at level 45, stays
		// active because it counts more jobs than these.
		for (int i = 0; i < 5; i++) quests.UpdateJobDone();
		Xunit.Assert.True(quests.IsQuestCompleted(32));
		Xunit.Assert.True(quests.IsQuestActive(42)); // ten jobs
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void TheLotteryQuestLeadsToThePhotoThenTheMergeQuestAfterWhichTheMergeBoardOpens()
	{
		TestGame.StartCreated();
		PlayerQuests quests = PlayerQuests.Instance;
		MergeListingsController board = MergeTests.Board();
		// A loose button with no parent; tapping it is how the merge board is asked to open.
		GotoMergeListingsClick button = TestGame.Child(null, "MergeButton", typeof(GotoMergeListingsClick)).GetComponent<GotoMergeListingsClick>();
		quests.AddQuest(70, false);
		// Spinning the wheel completes lottery quest 70 and gives the photo quest 71.
		quests.UpdateLotteryWheelSpun();
		Xunit.Assert.True(quests.IsQuestActive(71));
		Xunit.Assert.Equal("Take a picture", quests.GetQuest(71).shortDescriptionText); // the objective its quest screen shows
		quests.UpdateTakeAPicture();
		Xunit.Assert.True(quests.IsQuestActive(72));
		// Tapped while quest 72 is still open, so the board must stay closed.
		button.EmulatedOnMouseTap();
		Xunit.Assert.False(board.IsActive()); // locked until the merge quest is done
		quests.UpdateItemsMerged();
		Xunit.Assert.True(quests.IsQuestCompleted(72));
		button.EmulatedOnMouseTap();
		Xunit.Assert.True(board.IsActive());
	}

	[Fact]
	public void AFoodTableCanHoldAMediumEnergyDrinkWhichIsAddedAndPricedByLevel()
	{
		TestGame.StartCreated();
		PlayerStats stats = PlayerStats.Instance;
		// A food table as a level holds it; a search finds one of four drinks.
		EnvironmentClick table = ScreensTests.Scenery(EnvironmentClick.EnvironmentType.FoodTable);
		Consumable drink = ConsumableDatabase.Instance.GetConsumable(4001);
		// Each pass sets energy back to 10 and restocks the table so every tap can search again;
		// the loop stops at the first medium energy drink or after 100 tries.
		for (int i = 0; i < 100 && drink.ownedAmount == 0; i++)
		{
			stats.energy = 10;
			table.Restock();
			ShopsTests.Tap(table);
		}
		// Exactly one, because the loop ends on the first find.
		Xunit.Assert.Equal(1, drink.ownedAmount);
		Xunit.Assert.Equal("You found a medium energy drink!", WarningPopUp.Instance.txtMessageWithIcon.Text);
		Xunit.Assert.Equal("Medium energy drink", LocalizationText.GetText(drink.consumableName));
		Xunit.Assert.Equal(300, drink.GetPrice()); // level 1
	}

	[Fact]
	public void MovesBoughtMidBattleFindTheirConsumablesAndCostTheirPrices()
	{
		PartiesTests.StartPastTutorial();
		GameObject npc = PartiesTests.BattleStreet(NPCClick.NPCType.StyleBattler);
		PlayerStats stats = PlayerStats.Instance;
		// Both stocks are zero so each move must be bought, and 1000 coins gives a known base:
		// 1000 - 60 = 940, then 940 - 90 = 850.
		stats.nastyGossip = 0;
		stats.motivation = 0;
		stats.coins = 1000;
		PartiesTests.StartBattle(npc);
		StyleBattleUIController ui = StyleBattleUIController.Instance;

		ui.SendMessage("Button5"); // boyfriend motivation, none in stock: 60 coins at level 1
		Xunit.Assert.Equal("Boyfriend Motivation", WarningPopUp.Instance.txtMessageWithIcon.Text);
		WarningPopUp.Instance.SendMessage("OnClickBtn2");
		PlayerLoop.Run(1);
		Xunit.Assert.Equal(940, stats.coins);
		// Buying and using a move still leaves the player to act, so the second move can be
		// bought.
		Xunit.Assert.True(PartiesTests.PlayersTurn());
		ui.SendMessage("Button2"); // nasty gossip: its price, 90 coins
		WarningPopUp.Instance.SendMessage("OnClickBtn2");
		PlayerLoop.Run(1);
		Xunit.Assert.Equal(850, stats.coins);
		Xunit.Assert.Equal(new[] { 0, 0 }, new[] { stats.nastyGossip, stats.motivation }); // each used at once
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void TheSocialQuestsGoNowStartsItsTutorialWhichABattleWithAFollowerRunsToItsEnd()
	{
		PartiesTests.StartPastTutorial();
		PlayerQuests quests = PlayerQuests.Instance;
		PartiesTests.BattleStreet(NPCClick.NPCType.Follower);
		// A follower whose character has loaded, as the followers' loader keeps it; the loader then gives the quest.
		lock (CharacterLoadController.FollowerCharacterInfoLock)
			CharacterLoadController.FollowerCharacterInfo["zoe"] = new CharacterInformation(null, "Zoe", 3) { UniqueName = "zoe", UId = "u1", Sns = SocialPlugin.SNS.FACEBOOK };
		// Reads the loaded follower from that dictionary and gives quest 75.
		PlayerQuests.AddSocialNPCQuest();
		QuestUIController.Instance.ShowQuest(quests.GetQuest(75));
		TestGame.TapButton(QuestUIController.Instance, "btnGoNow");
		PartiesTests.RunUntilLoaded("LatinQuarter");
		TutorialManager tutorial = TutorialManager.Instance;
		Xunit.Assert.Equal(TutorialManager.FeatureTutorialType.SocialNPC, tutorial.ActiveTutorial);
		Xunit.Assert.Equal("Generate Follower NPC", tutorial.CurrentTutorialStage());

		GameObject follower = GameObject.Find("RANDOMNPCGIRL_3");
		// Renames the spawned follower so her tap links to the loaded character "zoe".
		follower.GetComponent<NPCClick>().stats.uniqueName = "zoe";
		follower.SendMessage("EmulatedOnMouseTap");
		Xunit.Assert.Equal("Follower PopUp", tutorial.CurrentTutorialStage());
		NPCPopUp.Instance.SendMessage("ActionShowdownButton");
		Xunit.Assert.Equal("StyleBattle with Follower", tutorial.CurrentTutorialStage());
		// The tutorial's message box, found in the scene, whose Okay tap starts the battle.
		TutorialMessage message = (TutorialMessage)Object.FindObjectOfType(typeof(TutorialMessage));
		Xunit.Assert.Equal(LocalizationText.GetText("UPDATE_3_SOCIAL_NPC_BATTLE"), message.txtMessage.Text);
		TestGame.TapButton(message, "btnOkay");
		Xunit.Assert.True(PartiesTests.PlayersTurn());
		StyleBattleUIController.Instance.SendMessage("Button1"); // a pose knocks her out in the tutorial
		// Steps frames, up to 500, until the battle reaches its results screen.
		Xunit.Assert.True(PlayerLoop.Run(() => StyleBattle.Instance.GetCurrentBattleState() == StyleBattle.BattleGameState.Results, 500));
		StyleBattleUIController.Instance.SendMessage("OnClickExitResults");

		// Leaving the results ends the feature tutorial and completes the social quest together.
		Xunit.Assert.True(tutorial.SocialNPCTutorialCompleted);
		Xunit.Assert.Equal(TutorialManager.FeatureTutorialType.None, tutorial.ActiveTutorial);
		Xunit.Assert.True(quests.IsQuestCompleted(75));
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void TappingTheShownFollowerAgainKeepsHerForTheShowdown()
	{
		// Same setup as the previous test; the difference is the second tap on the follower.
		PartiesTests.StartPastTutorial();
		PartiesTests.BattleStreet(NPCClick.NPCType.Follower);
		lock (CharacterLoadController.FollowerCharacterInfoLock)
			CharacterLoadController.FollowerCharacterInfo["zoe"] = new CharacterInformation(null, "Zoe", 3) { UniqueName = "zoe", UId = "u1", Sns = SocialPlugin.SNS.FACEBOOK };
		PlayerQuests.AddSocialNPCQuest();
		QuestUIController.Instance.ShowQuest(PlayerQuests.Instance.GetQuest(75));
		TestGame.TapButton(QuestUIController.Instance, "btnGoNow");
		PartiesTests.RunUntilLoaded("LatinQuarter");
		GameObject follower = GameObject.Find("RANDOMNPCGIRL_3");
		follower.GetComponent<NPCClick>().stats.uniqueName = "zoe";

		follower.SendMessage("EmulatedOnMouseTap");
		follower.SendMessage("EmulatedOnMouseTap"); // the same follower again, her pop-up still open
		NPCPopUp.Instance.SendMessage("ActionShowdownButton");
		Xunit.Assert.Equal("StyleBattle with Follower", TutorialManager.Instance.CurrentTutorialStage());
		// The battle is filed under the network and id "u1" given to the character info above, so
		// a second tap must not lose the follower.
		Xunit.Assert.NotNull(StyleBattleManager.Instance.GetBattleInfo(SocialPlugin.SNS.FACEBOOK, "u1"));
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void TheFriendsLeaderboardQuestsGoNowStartsItsTutorialWhichTheFriendsBoardRunsToItsEnd()
	{
		RunwayTests.StartOnline();
		// An online start followed by character creation, so the leaderboard quest can be given to
		// a created player.
		TestGame.Create();
		TestGame.Child(new GameObject("PlayerUI"), "EZScreenCenter"); // the social screen goes under it
		PlayerQuests quests = PlayerQuests.Instance;
		// A follower's runway row, as the followers' loader keeps it; the loader then gives the quest.
		lock (CharacterLoadController.FollowerLeaderboardLock)
			CharacterLoadController.mFollowerLeaderboard.Add(new LeaderboardManager.LeaderboardRow(1, 100, "Zoe", "zoe", ""));
		// Gives quest 76 from that row.
		PlayerQuests.AddLeaderboardQuest();
		QuestUIController.Instance.ShowQuest(quests.GetQuest(76));
		TestGame.TapButton(QuestUIController.Instance, "btnGoNow");
		TutorialManager tutorial = TutorialManager.Instance;
		Xunit.Assert.Equal("Runway Menu", tutorial.CurrentTutorialStage());
		// Go now opens the listings on the runway tab, where the tutorial's first stage is.
		Xunit.Assert.Equal(EventListingsController.EventListTab.Runway, EventListingsController.Instance.tab);

		TestGame.TapButton(EventListingsController.Instance.runwayPanel.transform, "leaderboardButton");
		Xunit.Assert.Equal("Enter Friends Leaderboard", tutorial.CurrentTutorialStage());
		LeaderboardUI board = PopUpManager.Instance.GetComponentInChildren<LeaderboardUI>();
		// Waits, up to 300 steps, for the friends leaderboard data before the Friends tap.
		Xunit.Assert.True(PlayerLoop.Run(() => ContestManager.Instance.leaderboardFriends != null, 300));
		TestGame.TapButton(board, "OnClickFriends");
		// Polls until the tutorial marks itself done, after which no feature tutorial is active
		// and the quest is completed.
		Xunit.Assert.True(TestGame.Wait(() => tutorial.FriendsLeaderboardTutorialCompleted));
		Xunit.Assert.Equal(TutorialManager.FeatureTutorialType.None, tutorial.ActiveTutorial);
		Xunit.Assert.True(quests.IsQuestCompleted(76));
	}
}
