// The quest and consumable rows that ship: the intros the quest bar opens, the quest chain a new profile plays on to the
// blog-status, celebrity, appearance and drink quests (with the celebrity's party in the listings), and the medium
// confidence drink's price.
using UnityEngine;
using Xunit;
using static TestGame;

public class QuestDataTests
{
	[Fact]
	public void TheFirstTapOnTheFirstQuestsIconOpensItsIntro()
	{
		StartCreated();
		PlayerQuests quests = PlayerQuests.Instance;
		QuestBarUI bar = QuestScreenTests.Bar();
		MissionUIController mission = ((GameObject)Object.Instantiate(Host.Quests.Screen("Tests/MissionUI", typeof(MissionUIController)))).GetComponent<MissionUIController>();
		PlayerLoop.Step();
		bar.QueueQuest(quests.AddQuest(1, false)); // Louise's first quest
		PlayerLoop.Run(10);

		bar.scrollList.transform.Find("Quest Icon 1").SendMessage("OnClickIcon");
		Xunit.Assert.True(mission.IsActive());
		Xunit.Assert.Equal(LocalizationText.GetText("QUEST_LOUISE_02_INTRO"), mission.missionDescription.Text);
		mission.SendMessage("OnClickOkayButton"); // then the quest screen
		PlayerLoop.Run(2);
		Xunit.Assert.Same(quests.GetQuest(1), QuestUIController.mCurrentQuest);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
		// every shipped quest has an intro for its first tap, and the headlines that its completion offers to blog
		Xunit.Assert.All(QuestDatabase.Instance.quests, q => Xunit.Assert.DoesNotContain("", new[] { q.introDescriptionText, q.blogStatus1Text, q.blogStatus2Text, q.blogStatus3Text }));
	}

	[Fact]
	public void TheChainANewProfilePlaysLeadsToTheBlogCelebrityAppearanceAndDrinkQuests()
	{
		StartCreated();
		PlayerQuests quests = PlayerQuests.Instance;
		EventsManager em = EventsManager.Instance;
		// What the level holds: the menu and GUI roots.
		new GameObject("New Menu");
		Child(new GameObject("PlayerUI"), "EZScreenCenter");

		quests.AddQuest(3, false); // Josiane's flirt, the tutorial's last quest
		quests.CompleteQuest(3);
		Xunit.Assert.Equal(Task.TaskType.EditBlogStatusLine, quests.GetQuest(6).task.taskType);
		Xunit.Assert.Null(em.FindEvent(1)); // Miss Gala's party is not listed yet
		quests.UpdateBlogStatusLine(); // the blog's status line is edited
		Xunit.Assert.True(quests.IsQuestCompleted(6));

		Quest celebrity = quests.GetQuest(58);
		Xunit.Assert.Equal(Task.TaskType.Celebrity, celebrity.task.taskType);
		QuestUIController ui = QuestUIController.Instance;
		ui.ShowQuest(celebrity);
		TapButton(ui, "btnGoNow"); // the listings open on the Latin Quarter, her party first
		Xunit.Assert.Equal(EventListingsController.EventListTab.QuartierLatin, EventListingsController.Instance.tab);
		EventsManager.SocialEvent party = em.Events_QuartierLatin[0];
		Xunit.Assert.True(party.ID == 1 && party.isCelebrityEvent);
		Xunit.Assert.Equal("Miss Gala", party.hostName);
		quests.CompleteQuest(58);
		Xunit.Assert.True(quests.enableViralizationRandomQuests);

		Xunit.Assert.Equal(Task.TaskType.ChangeAppearance, quests.GetQuest(65).task.taskType);
		quests.UpdateAppearanceChanged();
		Xunit.Assert.True(quests.IsQuestCompleted(65));
		Xunit.Assert.True(quests.enableMonetizationRandomQuests);

		Xunit.Assert.Equal(Task.TaskType.BuyXConsumables, quests.GetQuest(8).task.taskType);
		Xunit.Assert.Equal("Buy a drink", quests.GetQuest(8).shortDescriptionText); // the quest bar's text
		quests.CompleteQuest(8);
		Xunit.Assert.True(quests.IsQuestCompleted(8));
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void TheMediumConfidenceDrinkCostsMoreCoinsThanTheSmallOneAndIsRefusedToAPlayerWhoCannotPay()
	{
		StartCreated();
		PlayerStats stats = PlayerStats.Instance;
		Consumable drink = ConsumableDatabase.Instance.GetConsumable((int)ConsumableDatabase.ConsumableID.MediumConfidence);
		Consumable small = ConsumableDatabase.Instance.GetConsumable((int)ConsumableDatabase.ConsumableID.SmallConfidence);
		Xunit.Assert.Equal(Consumable.CostType.Coins, drink.costType);
		Xunit.Assert.True(drink.GetPrice() > small.GetPrice());

		PremiumStoreBuyBtn buy = PremiumStoreTests.StoreCell(drink.itemID);
		PlayerLoop.Run(1);
		stats.coins = 2;
		buy.OnClick();
		WarningPopUp.Instance.SendMessage("OnClickBtn2"); // yes, buy it
		PlayerLoop.Run(2);
		Xunit.Assert.Equal(2, stats.coins);
		Xunit.Assert.Equal(0, drink.ownedAmount);
	}
}
