// Quests and the job board: the quest engine (add, notify, complete, rewards, follow-ups, random quests, saving),
// the quest screen's paid completion, and a job done on the job board.
using UnityEngine;
using Xunit;

public class QuestTests
{
	// A created character past the tutorial, so that the profile is kept across a restart.
	static PlayerQuests StartCreated()
	{
		TestGame.StartCreated();
		return PlayerQuests.Instance;
	}

	/// <summary>
	/// The task's quantity counts down what is left: quest 20 starts at 3, two jobs leave 1, and
	/// coins stay unchanged until the third job completes it.
	/// </summary>
	[Fact]
	public void ThreeJobsCompleteTheJobQuestPayItsRewardsAndTheNextQuestSurvivesARestart()
	{
		PlayerQuests quests = StartCreated();
		PlayerStats stats = PlayerStats.Instance;
		// Coins and diamonds are read before the quest is added, so the reward shows as a
		// difference and not as a fixed total.
		int coins = stats.coins, diamonds = stats.diamonds;
		quests.AddQuest(20, false); // "do 3 jobs": 50 coins, 1 diamond, then quest 61

		quests.UpdateJobDone();
		quests.UpdateJobDone();
		Xunit.Assert.Equal(1, quests.GetQuest(20).task.quantity);
		Xunit.Assert.Equal(coins, stats.coins);
		quests.UpdateJobDone();
		Xunit.Assert.True(quests.IsQuestCompleted(20));
		// The expected coins pass through the same CalculateCoinRewardWithBonuses as the payout,
		// so any bonus the player holds is counted on both sides.
		Xunit.Assert.Equal(coins + stats.CalculateCoinRewardWithBonuses(50), stats.coins);
		Xunit.Assert.Equal(diamonds + 1, stats.diamonds);
		// Completing quest 20 adds quest 61 at once, in the same call that pays the reward.
		Xunit.Assert.True(quests.IsQuestActive(61));
		// Quest 61 starts with 2 left (see the next test), so one battle win leaves 1; the restart
		// must keep that progress and not only the quest.
		quests.UpdateStyleBattleWon(0, StyleBattle.MiniGameType.Battle);

		TestGame.Restart();
		// Restart leaves a new quest engine behind, so the reference is read again.
		quests = PlayerQuests.Instance;
		Xunit.Assert.True(quests.IsQuestCompleted(20));
		Xunit.Assert.Equal(1, quests.quests.Find(q => q.ID == 61).task.quantity);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void OnlyStyleBattlesAdvanceTheBattleQuestAndFinishingItOpensRandomBattleQuests()
	{
		PlayerQuests quests = StartCreated();
		Quest battle = quests.AddQuest(61, false);
		// A flirting win is not a battle, so the count stays at 2 and only the two battles after
		// it complete the quest.
		quests.UpdateStyleBattleWon(0, StyleBattle.MiniGameType.Flirting);
		Xunit.Assert.Equal(2, battle.task.quantity);
		quests.UpdateStyleBattleWon(0, StyleBattle.MiniGameType.Battle);
		quests.UpdateStyleBattleWon(0, StyleBattle.MiniGameType.Battle);
		Xunit.Assert.True(quests.IsQuestCompleted(61));
		// Completing quest 61 is what turns on the battle group of random quests.
		Xunit.Assert.True(quests.enableBattleRandomQuests);

		// Assert.Single requires exactly one quest back from the first call.
		Quest random = Xunit.Assert.Single(quests.GetRandomizedQuests());
		Xunit.Assert.True(quests.IsQuestRandom(random.ID) && quests.IsQuestActive(random.ID));
		Xunit.Assert.Empty(quests.GetRandomizedQuests()); // one generated quest per group at a time
	}

	[Fact]
	public void ARandomRackSearchQuestKeepsItsSearchedStoresAcrossARestart()
	{
		PlayerQuests quests = StartCreated();
		quests.enableMonetizationRandomQuests = true;
		Quest search = null;
		// The 50 tries bound the loop; if no rack-search quest turns up, search stays null and the
		// assert below fails.
		for (int i = 0; i < 50 && search == null; i++)
		{
			Quest q = quests.GetRandomizedQuests()[0];
			if (q.task.taskType == Task.TaskType.SearchAllRacks) search = q;
			else quests.CompleteQuest(q.ID);
		}
		Xunit.Assert.NotNull(search);

		TestGame.Restart();
		quests = PlayerQuests.Instance;
		SearchAllRacks task = (SearchAllRacks)quests.quests.Find(q => q.ID == search.ID).task;
		Xunit.Assert.Equal(search.task.quantity, task.quantity);
		Xunit.Assert.DoesNotContain("SearchAllRacks", task.storesSearched); // the type tag is not a searched store
		// One store notification completes the reloaded quest, which shows that the restored task
		// still reacts to it.
		quests.UpdateAllRacksSearched("Shop A");
		Xunit.Assert.True(quests.IsQuestCompleted(search.ID));
		Xunit.Assert.False(quests.activeMonetizationRandomQuest); // the group is free for a new random quest
	}

	[Fact]
	public void ARandomRunwayQuestWithClothesKeepsItsTypeAndClothesAcrossARestart()
	{
		PlayerQuests quests = StartCreated();
		quests.enableViralizationRandomQuests = true;
		Quest runway = RandomQuestOf(quests, Task.TaskType.EnterRunwayCompetitionWithClothes);
		Xunit.Assert.NotNull(runway);
		((EnterRunwayCompetitionWithClothes)runway.task).m_SpecifiedItems.Add(1000);

		// The clothing item added before the restart must come back in the saved task.
		TestGame.Restart();
		Task task = PlayerQuests.Instance.quests.Find(q => q.ID == runway.ID).task;
		Xunit.Assert.Equal(Task.TaskType.EnterRunwayCompetitionWithClothes, task.taskType);
		// Exact equality also shows that loading adds no second copy of the item.
		Xunit.Assert.Equal(new[] { 1000 }, ((EnterRunwayCompetitionWithClothes)task).m_SpecifiedItems);
	}

	[Fact]
	public void AQuestMadeInCodeWithItsGiversClothesStartsDressingHerInThem()
	{
		PlayerQuests quests = StartCreated();
		// The giver's clothes are given as a comma-separated string of item IDs.
		Quest quest = new Quest { ID = 20, prefab = QuestDatabase.Instance.GetQuest(20).prefab, nonRandomQuestGiverClothes = "1000,2000" };
		// AddQuest hands back the same object it was given, so later checks on quest see the
		// engine's state.
		Xunit.Assert.Same(quest, quests.AddQuest(quest, false));
		// The string "1000,2000" is split into the array {1000, 2000} when the quest is added.
		Xunit.Assert.Equal(new[] { 1000, 2000 }, quest.questGiverClothes);
	}

	[Fact]
	public void ARandomQuestsCompleteNowButtonChargesADiamondAndCompletesItButWithoutOneChangesNothing()
	{
		PlayerQuests quests = StartCreated();
		PlayerStats stats = PlayerStats.Instance;
		quests.enableMonetizationRandomQuests = true;
		Quest random = quests.GetRandomizedQuests()[0];
		// Adding minus the current balance leaves the player with 0 diamonds.
		stats.AddDiamonds(-stats.diamonds);
		QuestUIController ui = QuestUIController.Instance;
		ui.ShowQuest(random);
		// Two frames let the quest screen lay itself out before the button is tapped.
		PlayerLoop.Run(2);
		TestGame.TapButton(ui, "completeNowRoot");
		Xunit.Assert.True(quests.IsQuestActive(random.ID)); // not enough diamonds: nothing changes

		// With 1 diamond the button can pay: 1 is spent and the quest's realCash is added, so the
		// balance ends at realCash.
		stats.AddDiamonds(1);
		TestGame.TapButton(ui, "completeNowRoot");
		Xunit.Assert.True(quests.IsQuestCompleted(random.ID));
		Xunit.Assert.Equal(random.realCash, stats.diamonds); // 1 - 1 + the quest's diamonds
	}

	[Fact]
	public void DoingAJobSpendsEnergyPaysCoinsAndAdvancesTheJobQuest()
	{
		PlayerQuests quests = StartCreated();
		PlayerStats stats = PlayerStats.Instance;
		Quest jobQuest = quests.AddQuest(20, false);

		// a job row as the job list prefab holds it, with the first job of GridOfJobs
		GameObject row = new GameObject("JobItem");
		// The row stays inactive while its parts are added, so JobItem's Unity startup runs only
		// after barXP has been set.
		row.active = false;
		JobItem item = row.AddComponent<JobItem>();
		GameObject bar = new GameObject("BarXP", typeof(UISprite), typeof(UISpriteProgressBar));
		bar.transform.parent = row.transform;
		item.barXP = bar.GetComponent<UISpriteProgressBar>();
		row.active = true;
		// One frame lets the row finish starting before the job data is set.
		PlayerLoop.Step();
		// Job 1 costs 1 energy and pays 3 coins at no ribbons, which is the amount checked below.
		item.SetJobData(new JobItem.JobData { jobID = 1, jobNameLocKey = "JOB_NAME_1", levelRequired = 1, coinsEarned0Ribbon = 3, coinsEarned1Ribbon = 4,
			coinsEarned2Ribbons = 5, energyRequired = 1, diamondReward = 1, bitrackingIndex = 32, unlocked = true });

		int energy = stats.energy, coins = stats.coins;
		row.SendMessage("OnClickDoJob");
		Xunit.Assert.Equal(energy - 1, stats.energy);
		Xunit.Assert.Equal(coins + stats.CalculateCoinRewardWithBonuses(3), stats.coins);
		Xunit.Assert.Equal(1, item.GetXpEarned());
		// Quest progress comes later than the payout, so up to 300 frames are allowed for quest 20
		// to drop from 3 to 2.
		PlayerLoop.Run(() => jobQuest.task.quantity == 2, 300); // after the sparkle
		Xunit.Assert.Equal(2, jobQuest.task.quantity);
		// The profile key stays empty because the quest is not yet completed.
		Xunit.Assert.Equal("", Profile.Instance.GetString("PendingJobQuestCompleted"));

		// Spending the whole balance leaves 0 energy for the second tap.
		stats.SpendEnergy(stats.energy);
		row.SendMessage("OnClickDoJob"); // no energy: nothing is paid
		// XP is still 1, so the failed job added nothing.
		Xunit.Assert.Equal(1, item.GetXpEarned());
	}

	/// <summary>Random quests of the group until one of this type comes up; the others are completed.</summary>
	static Quest RandomQuestOf(PlayerQuests quests, Task.TaskType type)
	{
		// The 80 tries bound the search; null is returned when the type never comes up.
		for (int i = 0; i < 80; i++)
		{
			Quest q = quests.GetRandomizedQuests()[0];
			if (q.task.taskType == type) return q;
			// Completing the quest frees its group, so the next call can draw another.
			quests.CompleteQuest(q.ID);
		}
		return null;
	}

	[Fact]
	public void ARandomBuyQuestCountsOnlyItemsOfItsStyleAndPaysOnTheLastOne()
	{
		PlayerQuests quests = StartCreated();
		quests.enableMonetizationRandomQuests = true;
		Quest buy = RandomQuestOf(quests, Task.TaskType.BuyXItems);
		Xunit.Assert.NotNull(buy);
		BuyXItems task = (BuyXItems)buy.task;
		Item tee = Database.Instance.GetItem(1000), underwear = Database.Instance.GetItem(2000);
		task.casual = tee.effectiveCasual; task.formal = task.nightlife = 0; // a casual quest the tee just meets
		Xunit.Assert.True(tee.effectiveCasual > underwear.effectiveCasual);

		int left = task.quantity;
		// The underwear's casual stat is below the tee's, so it misses the quest's threshold and
		// the count does not move.
		quests.UpdateItemBought(underwear, "Shop A");
		Xunit.Assert.Equal(left, task.quantity);
		int coins = PlayerStats.Instance.coins;
		// Exactly the remaining number of tees is bought, so the last one completes the quest.
		for (int i = 0; i < left; i++) quests.UpdateItemBought(tee, "Shop A");
		Xunit.Assert.True(quests.IsQuestCompleted(buy.ID));
		// Only a rise is checked, since the exact coin reward comes with the random quest.
		Xunit.Assert.True(PlayerStats.Instance.coins > coins);
		Xunit.Assert.False(quests.activeMonetizationRandomQuest);
	}

	[Fact]
	public void ARandomFollowersQuestCountsOnlyNewFollowersAndCompletesOnTheLastOne()
	{
		PlayerQuests quests = StartCreated();
		quests.enableViralizationRandomQuests = true;
		Quest followers = RandomQuestOf(quests, Task.TaskType.IncreaseFollowersByX);
		Xunit.Assert.NotNull(followers);
		int left = followers.task.quantity;
		quests.UpdateEnteredRunwayCompetition(); // another social task's notifier
		quests.UpdateFollowerBlogVisited();
		Xunit.Assert.Equal(left, followers.task.quantity);
		// Each follower counts one, so left calls bring the count to zero.
		for (int i = 0; i < left; i++) quests.UpdateFollowerAdded();
		Xunit.Assert.True(quests.IsQuestCompleted(followers.ID));
		Xunit.Assert.False(quests.activeViralizationRandomQuest);
	}
}
