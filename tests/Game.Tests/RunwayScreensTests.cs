// The runway contest's screens (judging, leaderboards, the prize table), reached through the runway panel and the popup manager as the host builds them, on the federation game server's stand-in.
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

public class RunwayScreensTests : IDisposable
{
	public void Dispose()
	{
		ServerTime.addHours = 0;
	}

	static T Shown<T>() where T : PopUp
	{
		return PopUpManager.Instance.GetComponentsInChildren<T>(true).SingleOrDefault();
	}

	[Fact]
	public void TheJudgeScreenShowsTwoEntriesSendsEachVoteAndPaysAfterTheLastOne()
	{
		RunwayTests.StartOnline();
		string contest = RunwayTests.CurrentContest();
		RunwayTests.PutOtherEntry(contest, "Ann", 4, 1000, 3000);
		RunwayTests.PutOtherEntry(contest, "Bea", 2, 6000);
		HUDController hud = StatsTests.NewHUD();
		UnityEngine.Object.DontDestroyOnLoad(hud.gameObject);
		string level = Application.loadedLevelName;
		// The runway panel's Judge button checks the contest, then loads the judge screen.
		TapButton(RunwayTests.RunwayPanel(), "Enabled");
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal("JudgeUI", Application.loadedLevelName);
		Xunit.Assert.True(hud.isInJudgeScreen());

		// The level holds the judge screen; each contestant stands on a dummy NPC with its own clothing.
		GameObject prefab = Host.Quests.Screen("Tests/JudgeUI", typeof(JudgeUI));
		JudgeUI screen = prefab.GetComponent<JudgeUI>();
		screen.leftNPC.dummyNPC = Child(screen.leftNPC.gameObject, "Dummy", typeof(Clothing));
		screen.rightNPC.dummyNPC = Child(screen.rightNPC.gameObject, "Dummy", typeof(Clothing));
		JudgeUI judge = ((GameObject)UnityEngine.Object.Instantiate(prefab)).GetComponent<JudgeUI>();
		judge.gameObject.active = true;
		int coins = PlayerStats.Instance.coins, playerVotes = 0;

		for (int vote = 1; vote <= ContestManager.NumVotesPerPeriod; vote++)
		{
			Xunit.Assert.True(PlayerLoop.Run(() => judge.rightVoteState.GetState() == "Voting" && judge.leftName.Text != "", 300), "no faceoff for vote " + vote);
			ContestManager.Faceoff faceoff = ContestManager.Instance.faceoff;
			Xunit.Assert.Equal(faceoff.leftContestant.displayName, judge.leftName.Text);
			var worn = new System.Collections.Generic.List<int>();
			judge.rightNPC.GetComponentInChildren<Clothing>().GetEquippedItems(worn);
			Xunit.Assert.Subset(new System.Collections.Generic.HashSet<int>(worn), new System.Collections.Generic.HashSet<int>(faceoff.rightContestant.clothingDescription.equippedItems));
			Xunit.Assert.Equal("Choose your favorite!", judge.topTitle.Text);
			Xunit.Assert.False(judge.nextButton.active);
			int remaining = ContestManager.Instance.votingContest.contestData.numVotesRemainingThisPeriod;
			Xunit.Assert.Equal(string.Format("Cast {0} more votes to earn your reward", remaining), judge.castMoreVotesText.Text);

			bool left = vote % 2 == 1;
			if (!(left ? faceoff.leftContestant : faceoff.rightContestant).isNPC) playerVotes++;
			judge.SendMessage(left ? "OnClickVoteLeft" : "OnClickVoteRight");
			Xunit.Assert.True(PlayerLoop.Run(() => judge.nextButton.active, 300), "vote " + vote + " not sent");
			Xunit.Assert.Equal("Winner", (left ? judge.leftVoteState : judge.rightVoteState).GetState());
			Xunit.Assert.Equal("Loser", (left ? judge.rightVoteState : judge.leftVoteState).GetState());
			Xunit.Assert.Contains((left ? judge.leftComment : judge.rightComment).Text, new[] { "Fabulous!", "Stunning!", "Gorgeous!" });
			Xunit.Assert.Equal(remaining - 1, ContestManager.Instance.votingContest.contestData.numVotesRemainingThisPeriod);
			judge.leftName.Text = ""; // so that the wait above sees the next faceoff's names
			judge.SendMessage("OnClickNext");
		}

		// The votes for players' entries were counted on the board (NPCs have none), and the last Next shows the judge's reward instead of a new faceoff.
		bool? ok = null;
		var board = new LeaderboardManager.LeaderboardAll(contest, 5);
		board.Query((s, e) => ok = s);
		Xunit.Assert.True(PlayerLoop.Run(() => ok != null, 300));
		Xunit.Assert.True(playerVotes > 0);
		Xunit.Assert.Equal(4 + 2 + playerVotes, board.list.Sum(r => r.score));
		JudgeRewardUI reward = Shown<JudgeRewardUI>();
		Xunit.Assert.NotNull(reward);
		Xunit.Assert.Equal("You judged 15 contestants!", reward.youJudgedText.Text);
		TapButton(reward, "OnClickOK");
		Xunit.Assert.Equal(coins + ContestManager.Instance.judgeCoinsReward, PlayerStats.Instance.coins);
		Xunit.Assert.True(PlayerLoop.Run(() => Application.loadedLevelName != "JudgeUI", 300) && Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal(level, Application.loadedLevelName);
		Xunit.Assert.False(hud.isInJudgeScreen());
	}

	static string[] Column(LeaderboardUI board, string text)
	{
		return board.listEntries.Where(e => e.active).Select(e => e.transform.Find(text).GetComponent<SpriteText>().Text).ToArray();
	}

	[Fact]
	public void TheLeaderboardPagesThroughAllEntriesAndShowsThePlayersOwnRow()
	{
		RunwayTests.StartOnline();
		string contest = RunwayTests.CurrentContest();
		bool? entered = null;
		ContestManager.Instance.enteredContest.Enter(ok => entered = ok);
		Xunit.Assert.True(PlayerLoop.Run(() => entered != null, 300) && entered.Value);
		for (int i = 1; i <= 7; i++)
			RunwayTests.PutOtherEntry(contest, "P" + i, i * 10, 1000);
		LeaderboardUI.Display();
		LeaderboardUI board = Shown<LeaderboardUI>();
		// The board asks the contest's name first, then loads the first page of everyone.
		Xunit.Assert.True(PlayerLoop.Run(() => Column(board, "Text - Rank").Length == 6, 300), "no rows");
		Xunit.Assert.Equal(new[] { "1", "2", "3", "4", "5", "6" }, Column(board, "Text - Rank"));
		Xunit.Assert.Equal(new[] { "P7", "P6", "P5", "P4", "P3", "P2" }, Column(board, "Text - Name"));
		Xunit.Assert.True(board.commonHeader.active);
		Xunit.Assert.False(board.pageUpButton.active);
		Xunit.Assert.True(board.pageDownButton.active);

		TapButton(board, "pageDownButton");
		Xunit.Assert.True(PlayerLoop.Run(() => Column(board, "Text - Rank").Length == 2, 300));
		Xunit.Assert.Equal(new[] { "P1", PlayerStats.Instance.name }, Column(board, "Text - Name"));
		// Paging down stops only at the last entry, so it is still offered.
		Xunit.Assert.True(board.pageUpButton.active && board.pageDownButton.active);
		TapButton(board, "pageUpButton");
		Xunit.Assert.True(PlayerLoop.Run(() => Column(board, "Text - Rank").Length == 6, 300));
		Xunit.Assert.Equal("P7", Column(board, "Text - Name")[0]);

		// "Me" starts the board at the player's own entry, selected, with no paging.
		TapButton(board, "OnClickMe");
		Xunit.Assert.True(PlayerLoop.Run(() => Column(board, "Text - Rank").Length == 1, 300));
		Xunit.Assert.Equal(new[] { "8" }, Column(board, "Text - Rank"));
		Xunit.Assert.Equal(0, board.currentEntry.selection);
		Xunit.Assert.False(board.pageUpButton.active || board.pageDownButton.active);
		TapButton(board, "OnClickAll");
		Xunit.Assert.True(PlayerLoop.Run(() => Column(board, "Text - Rank").Length == 6, 300));
	}

	[Fact]
	public void TheFriendsBoardWhileSignedOutWarnsAndSendsThePlayerToTheSocialScreen()
	{
		RunwayTests.StartOnline();
		// The social screen goes under the player UI's screen centre.
		Child(new GameObject("PlayerUI"), "EZScreenCenter");
		LeaderboardUI.Display();
		LeaderboardUI board = Shown<LeaderboardUI>();
		Xunit.Assert.True(PlayerLoop.Run(() => ContestManager.Instance.leaderboardFriends != null, 300));
		TapButton(board, "OnClickFriends");
		Xunit.Assert.True(board.followerHeader.active);
		// The friends board waits up to ten seconds of the clock for the followers' rows, then asks.
		for (int i = 0; i < 1500 && WarningPopUp.Instance == null; i++)
		{
			PlayerLoop.Step();
			System.Threading.Thread.Sleep(10);
		}
		Xunit.Assert.NotNull(WarningPopUp.Instance);
		Xunit.Assert.Equal(LocalizationText.GetText("Update_3_warrning_SN_login"), WarningPopUp.Instance.txtMessage.Text);
		Xunit.Assert.True(SocialUI.Instance.socialPanel.gameObject.active);
		Xunit.Assert.Null(Shown<LeaderboardUI>());
	}

	[Fact]
	public void AboutTheContestListsTheRankPrizesAndCloses()
	{
		TestGame.StartFresh();
		TapButton(RunwayTests.RunwayPanel(), "OnClickAboutRunway");
		AboutContestUI about = Shown<AboutContestUI>();
		Xunit.Assert.True(about.gameObject.active);
		Xunit.Assert.Equal(new[] { "50", "30", "20", "10", "10" }, about.placementRewardAmounts.Select(t => t.Text));
		Xunit.Assert.Equal("5", about.top1PercentRewardAmount.Text);
		TapButton(about, "OnClickOK");
		Xunit.Assert.Null(Shown<AboutContestUI>());
	}
}
