// Achievements and collections: the achievement components that "_Start" holds, advanced by the game's own callers,
// their ribbons and gifts, and the achievement menu row.
using UnityEngine;
using Xunit;

public class AchievementTests
{
	// A created character past the tutorial, so that the profile is kept across a restart.
	static void StartCreated()
	{
		TestGame.StartFresh();
		Profile.Instance.Set("IsCharacterCreated", 1);
		PlayerStats.Instance.SetTutorialStage(PlayerStats.TutorialStage.Completed);
		LoadingScreen.Load("LatinQuarter");
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
	}

	static T Get<T>() where T : Achievement
	{
		return (T)Achievement.list.Find(a => a is T);
	}

	[Fact]
	public void FlirtWinsReachBoyCrazyStagesAndTheProgressSurvivesARestart()
	{
		StartCreated();
		Achievement.UnlockedLanvoNoList.Clear();
		Achievement.Advance<ACBoyCrazy>(1); // the first won flirt (StyleBattle)
		Xunit.Assert.Equal(1, Get<ACBoyCrazy>().earnedRibbons);
		Xunit.Assert.Equal(new[] { "10" }, Achievement.UnlockedLanvoNoList);

		TestGame.Restart();
		Xunit.Assert.Equal(1, Profile.Instance.GetInt("ACBoyCrazy"));
		Xunit.Assert.Equal(1, Profile.Instance.GetInt("ACBoyCrazyCG"));
		Xunit.Assert.Equal(5, Get<ACBoyCrazy>().NextRequirement());
		for (int i = 0; i < 4; i++) Achievement.Advance<ACBoyCrazy>(1);
		Xunit.Assert.Equal(2, Get<ACBoyCrazy>().earnedRibbons);
		Xunit.Assert.Contains("11", Achievement.UnlockedLanvoNoList);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void DatingNewJobsSetsCollectionBitsAndFeedsCatchEmAllOncePerJob()
	{
		StartCreated();
		// three of the four Games jobs (the fourth also gives the category's collection reward)
		foreach (BFManager.Job job in new[] { BFManager.Job.Waiter + 1, BFManager.Job.Waiter + 2, BFManager.Job.Waiter + 3, BFManager.Job.Waiter + 1 })
			BFManager.Instance.StartRelationship(new NPCClick.BoyFriendData { name = job.ToString(), job = job, clothList = new System.Collections.Generic.List<int>() }, false);

		Xunit.Assert.Equal(3, Get<ACPlayingAround>().earnedRibbons);
		Xunit.Assert.Equal(3 / 32f, Get<ACCatchEmAll>().percentToNextRibbon);
		Xunit.Assert.Equal(0, Get<ACStarDate>().earnedRibbons);
	}

	[Fact]
	public void ThresholdAchievementsReportEachStageReachedAndFillTheBarUpToOne()
	{
		StartCreated();
		Achievement.UnlockedLanvoNoList.Clear();
		Achievement.Advance<ACMsPopular>(10); // follower total (SocialNetwork)
		Xunit.Assert.Equal(2, Get<ACMsPopular>().earnedRibbons);
		Xunit.Assert.Equal(new[] { "41", "40" }, Achievement.UnlockedLanvoNoList);
		Xunit.Assert.Equal(0.4f, Get<ACMsPopular>().percentToNextRibbon, 3);
		Achievement.Advance<ACMsPopular>(10);
		Xunit.Assert.Equal(2, Achievement.UnlockedLanvoNoList.Count);

		Achievement.Advance<ACDressThePart>(260); // style total
		Xunit.Assert.Equal(new[] { "41", "40", "52", "51", "50" }, Achievement.UnlockedLanvoNoList);
		Xunit.Assert.Equal(0.6f, Get<ACDressThePart>().percentToNextRibbon, 3);
	}

	[Fact]
	public void ALevelJumpPastAStageStillCompletesTopPops()
	{
		StartCreated();
		Achievement.Advance<ACTopPops>(19);
		Xunit.Assert.Equal(0, Get<ACTopPops>().earnedRibbons);
		Achievement.Advance<ACTopPops>(21); // two levels in one experience gain
		Xunit.Assert.Equal(1, Get<ACTopPops>().earnedRibbons);
		Xunit.Assert.Equal(30, Get<ACTopPops>().NextRequirement());
	}

	[Fact]
	public void SpendingCoinsCompletesShopaholicEvenWhenItsGiftItemIsMissing()
	{
		StartCreated();
		Xunit.Assert.Null(Database.Instance.GetItem(13040));
		PlayerStats.Instance.AddCoins(1500);
		Xunit.Assert.True(PlayerStats.Instance.SpendCoins(1200));
		Xunit.Assert.Equal(1, Get<ACShopaholic>().earnedRibbons);
		Xunit.Assert.Contains("25", Achievement.UnlockedLanvoNoList);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void TheMenuRowShowsTitleNextGoalRibbonsAndProgress()
	{
		StartCreated();
		Achievement.Advance<ACQueenBee>(1);
		for (int i = 0; i < 59; i++) Achievement.Advance<ACQueenBee>(1); // 60 battles won: past 50, on the way to 100

		GameObject row = new GameObject("AchievementItem");
		row.active = false;
		AchievementMenuItem item = row.AddComponent<AchievementMenuItem>();
		item.achievementTitle = Child(row, "Title").AddComponent<SpriteText>();
		item.achievementDescription = Child(row, "Description").AddComponent<SpriteText>();
		item.ribbon1 = Child(row, "Ribbon1"); item.ribbon1.AddComponent<UISprite>();
		item.ribbon2 = Child(row, "Ribbon2"); item.ribbon2.AddComponent<UISprite>();
		GameObject bar = Child(row, "Bar");
		bar.AddComponent<UISprite>();
		bar.AddComponent<UISpriteProgressBar>();
		row.active = true;

		ACQueenBee queenBee = Get<ACQueenBee>();
		item.SetData(queenBee);
		Xunit.Assert.Equal(queenBee.shortName, item.achievementTitle.Text);
		Xunit.Assert.Equal(string.Format(queenBee.description, LocalizationText.GetFormattedNumber(100, false, false)), item.achievementDescription.Text);
		Xunit.Assert.True(item.ribbon1.GetComponent<UISprite>().enabled);
		Xunit.Assert.False(item.ribbon2.GetComponent<UISprite>().enabled);
		Xunit.Assert.Equal(0.2f, bar.transform.localScale.x, 3); // (60 - 50) / (100 - 50)
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}
}
