// The runway contest's screens (judging, leaderboards, the prize table) built as their prefabs would be, on the federation game server's stand-in.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class RunwayScreensTests : IDisposable
{
	static int sWeeksAhead = 50;

	/// <summary>A fresh save, authorized on the federation server, in a contest week of its own (the server lives as long as the process).</summary>
	static void StartOnline()
	{
		TestGame.StartFresh();
		ServerTime.addHours = 24 * 7 * ++sWeeksAhead;
		Xunit.Assert.True(PlayerLoop.Run(() => GameObject.Find("_FederationManager") != null && FederationPlugin.IsAuthorized(FederationPlugin.Account.iPhone, FederationPlugin.Service.Leaderboard), 3000), "not authorized");
		PlayerLoop.Run(10);
	}

	public void Dispose()
	{
		ServerTime.addHours = 0;
	}

	static string CurrentContest()
	{
		bool? done = null;
		ContestManager.Instance.votingContest.Check(ok => done = ok);
		Xunit.Assert.True(PlayerLoop.Run(() => done != null, 300));
		return ContestManager.Instance.votingContest.contestName;
	}

	/// <summary>Another player's entry, as her game puts it on the board.</summary>
	static void PutOtherEntry(string contest, string name, int score, params int[] items)
	{
		var entry = new ContestManager.ContestEntry(name, SocialPlugin.SNS.NONE, name, new Clothing.ClothingDescription(0, 0, 0, Color.black, new System.Collections.Generic.List<int>(items)), "", "", 3);
		string data = "";
		Blog.BlogSerializer.SerializeToString(ref data, entry);
		bool done = false;
		FederationPlugin.PutLeaderboard(FederationPlugin.Account.iPhone, contest, name, score, FederationPlugin.REPLACE_SCORE_CONDITION.REPLACE_SCORE_UNCONDITIONALLY, data, name, entry.credential, r => done = r.succeeded);
		Xunit.Assert.True(PlayerLoop.Run(() => done, 300));
	}

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		go.transform.parent = parent.transform;
		return go;
	}

	static T Shown<T>() where T : PopUp
	{
		return PopUpManager.Instance.GetComponentsInChildren<T>(true).SingleOrDefault();
	}

	[Fact]
	public void TheJudgeScreenShowsTwoEntriesSendsEachVoteAndPaysAfterTheLastOne()
	{
		StartOnline();
		string contest = CurrentContest();
		PutOtherEntry(contest, "Ann", 4, 1000, 3000);
		PutOtherEntry(contest, "Bea", 2, 6000);
		HUDController hud = StatsTests.NewHUD();
		UnityEngine.Object.DontDestroyOnLoad(hud.gameObject);
		string level = Application.loadedLevelName;
		JudgeUI.Load();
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
		PopUpManager.Instance.judgeRewardUI = Host.Quests.Screen("Tests/JudgeRewardUI", typeof(JudgeRewardUI)).GetComponent<JudgeRewardUI>();
		int coins = PlayerStats.Instance.coins, playerVotes = 0;

		for (int vote = 1; vote <= ContestManager.NumVotesPerPeriod; vote++)
		{
			Xunit.Assert.True(PlayerLoop.Run(() => judge.rightVoteState.GetState() == "Voting" && judge.leftName.Text != "", 300), "no faceoff for vote " + vote);
			ContestManager.Faceoff faceoff = ContestManager.Instance.faceoff;
			Xunit.Assert.Equal(faceoff.leftContestant.displayName, judge.leftName.Text);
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
			judge.leftName.Text = "";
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
		reward.OnClickOK();
		Xunit.Assert.Equal(coins + ContestManager.Instance.judgeCoinsReward, PlayerStats.Instance.coins);
		Xunit.Assert.True(PlayerLoop.Run(() => Application.loadedLevelName != "JudgeUI", 300) && Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal(level, Application.loadedLevelName);
		Xunit.Assert.False(hud.isInJudgeScreen());
	}
}
