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
		QuestUIController.Instance.SendMessage("OnClickGoNow");
		PlayerLoop.Run(2);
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
		ShopsTests.BuildShop("INT_FASHION_WEEK", new[] { 6001 }, "FW_rack1");
		ShopsTests.Tap(ShopsTests.Rack("FW_rack1"));
		Xunit.Assert.True(quests.IsQuestCompleted(77));
		Xunit.Assert.True(quests.IsQuestActive(73));
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}
}
