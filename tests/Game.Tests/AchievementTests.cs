// Achievements and collections: the achievement components that "_Start" holds, advanced by the game's own callers,
// their ribbons, gifts and completion popup, and the achievements menu with its rows.
using UnityEngine;
using Xunit;

public class AchievementTests
{
	// A created character past the tutorial, so that the profile is kept across a restart.
	static void StartCreated()
	{
		TestGame.StartCreated();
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

		AchievementMenuItem item = ((GameObject)Object.Instantiate(AchievementRow())).GetComponent<AchievementMenuItem>();
		ACQueenBee queenBee = Get<ACQueenBee>();
		item.SetData(queenBee);
		Xunit.Assert.Equal(queenBee.shortName, item.achievementTitle.Text);
		Xunit.Assert.Equal(string.Format(queenBee.description, LocalizationText.GetFormattedNumber(100, false, false)), item.achievementDescription.Text);
		Xunit.Assert.True(item.ribbon1.GetComponent<UISprite>().enabled);
		Xunit.Assert.False(item.ribbon2.GetComponent<UISprite>().enabled);
		Xunit.Assert.Equal(0.2f, item.GetComponentInChildren<UISpriteProgressBar>().transform.localScale.x, 3); // (60 - 50) / (100 - 50)
	}

	[Fact]
	public void ReachingAStageShowsTheCongratulationsPopupThatOkCloses()
	{
		StartCreated();
		Achievement.Advance<ACBoyCrazy>(1);
		WarningPopUp popUp = WarningPopUp.Instance;
		Xunit.Assert.NotNull(popUp);
		Xunit.Assert.Equal("Congratulations!", popUp.txtTitle.Text);
		Xunit.Assert.Equal("Boy Crazy\nWin 1 flirt.", popUp.txtMessage.Text);
		popUp.SendMessage("OnClickBtn1");	// OK
		PlayerLoop.Run(2);
		Xunit.Assert.Null(WarningPopUp.Instance);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void TheMenuListsTheAchievementsNearTheViewInIdOrderAndBackReturnsToThePurse()
	{
		StartCreated();
		Achievement.Advance<ACBoyCrazy>(1);
		PurseMenuController.Instance.Show();	// the host's menu prefab: its grid makes the rows as the view scrolls
		TestGame.TapButton(PurseMenuController.Instance, "OnClickAchievements");
		AchievementsMenuController menu = AchievementsMenuController.Instance;
		Xunit.Assert.True(PlayerLoop.Run(() => menu.GetComponentsInChildren<AchievementMenuItem>().Length > 0, 300), "no rows");
		AchievementMenuItem[] rows = menu.GetComponentsInChildren<AchievementMenuItem>();
		Xunit.Assert.Equal(8, rows.Length);	// of 27: only the rows less than 1200 below the view are built
		AchievementMenuItem third = System.Array.Find(rows, r => r.name == "0 2");
		Xunit.Assert.Equal("Boy Crazy", third.achievementTitle.Text);	// id 3
		Xunit.Assert.True(third.ribbon1.GetComponent<UISprite>().enabled);

		TestGame.TapButton(menu, "OnClickBack");
		Xunit.Assert.False(menu.IsActive());
		Xunit.Assert.True(PurseMenuController.Instance.IsActive());
		Xunit.Assert.Empty(menu.GetComponentsInChildren<AchievementMenuItem>(true));
	}

	/// <summary>The menu row's prefab, as the host's menu prefab holds it for its grid.</summary>
	internal static GameObject AchievementRow()
	{
		return ((GameObject)Resources.Load("GUI/AchievementsMenu")).GetComponentInChildren<GridOfAchievements>().prefab;
	}
}
