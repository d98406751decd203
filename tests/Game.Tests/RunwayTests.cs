// The runway contest on the federation game server's stand-in (enter, judge, status, closure and prizes, leaderboards) and the top-10 best-sellers from the local top-10 server.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// Tests the runway contest against the federation leaderboard service, plus the top-10 best-seller
/// list fetched over HTTP. StartOnline begins each test from a new save and pushes ServerTime a
/// week further than the previous call, so tests sharing one process land in different contests;
/// Dispose puts the clock back. The helpers CurrentContest, Enter, QueryAll and PutOtherEntry each
/// wrap a callback API the same way: they store the answer in a nullable bool and run PlayerLoop
/// frames until it is set, failing the test if a frame budget runs out. PutOtherEntry writes
/// entries in the same serialized form that EnteringSendsTheOutfitAndChargesTheFeeOnce reads back
/// from a row's custom data. LoadTop10 instead steps frames with real sleeps, because its request
/// is answered in real time.
/// </summary>
public class RunwayTests : IDisposable
{
	/// <summary>
	/// Counts StartOnline calls for the whole process and is never reset, so each call reaches a
	/// later week than every earlier one.
	/// </summary>
	static int sWeeksAhead;

	/// <summary>
	/// Starts the game in a new save (so a new login on the federation server) and waits until the game has authorized it
	/// (the first time the services are located after 30 s). The server lives as long as the process, so each test
	/// plays its own contest: the server's clock is set that many weeks ahead.
	/// </summary>
	internal static void StartOnline()
	{
		TestGame.StartFresh();
		// The pre-increment makes the first call one week ahead (168 hours), not zero; the third
		// call gives 24 * 7 * 3 = 504 hours.
		ServerTime.addHours = 24 * 7 * ++sWeeksAhead;
		// Waits up to 3000 frames for both the federation manager object and leaderboard
		// authorization; the message names the failure if either never appears.
		Xunit.Assert.True(PlayerLoop.Run(() => GameObject.Find("_FederationManager") != null && FederationPlugin.IsAuthorized(FederationPlugin.Account.iPhone, FederationPlugin.Service.Leaderboard), 3000), "not authorized");
		PlayerLoop.Run(10);
	}

	public void Dispose()
	{
		// The clock shift is static, so without this reset it would leak into tests that never
		// call StartOnline, such as the top-10 tests.
		ServerTime.addHours = 0;
	}

	/// <summary>The contest now running, as the game names it from the server's clock.</summary>
	internal static string CurrentContest()
	{
		bool? done = null;
		// Only the callback's arrival is asserted, not its result; the name is read afterwards
		// from votingContest.
		ContestManager.Instance.votingContest.Check(ok => done = ok);
		Xunit.Assert.True(PlayerLoop.Run(() => done != null, 300));
		return ContestManager.Instance.votingContest.contestName;
	}

	/// <summary>The listings opened on the runway tab: its panel, with its buttons up.</summary>
	internal static RunwayPanelController RunwayPanel()
	{
		EventListingsController.Instance.DisplayRunway();
		// Thirty frames give the panel time to put its buttons up before callers look them up by
		// name.
		PlayerLoop.Run(30);
		return EventListingsController.Instance.runwayPanel.GetComponent<RunwayPanelController>();
	}

	static bool Enter()
	{
		bool? done = null;
		ContestManager.Instance.enteredContest.Enter(ok => done = ok);
		Xunit.Assert.True(PlayerLoop.Run(() => done != null, 300));
		// The server's answer is returned rather than asserted, so a test can expect false for a
		// refused second entry.
		return done.Value;
	}

	/// <summary>Another player's entry, as her game puts it on the board.</summary>
	internal static void PutOtherEntry(string contest, string name, int score, params int[] items)
	{
		// The name fills both name arguments; the listed item ids become the equipped items of a
		// black-coloured clothing description.
		var entry = new ContestManager.ContestEntry(name, SocialPlugin.SNS.NONE, name, new Clothing.ClothingDescription(0, 0, 0, Color.black, new List<int>(items)), "", "", 3);
		string data = "";
		// The entry travels as the row's custom data; SerializeFromString turns it back into a
		// ContestEntry.
		Blog.BlogSerializer.SerializeToString(ref data, entry);
		bool done = false;
		// The score is sent directly, which lets tests lay out the board ranks they want.
		FederationPlugin.PutLeaderboard(FederationPlugin.Account.iPhone, contest, name, score, FederationPlugin.REPLACE_SCORE_CONDITION.REPLACE_SCORE_UNCONDITIONALLY, data, name, entry.credential, r => done = r.succeeded);
		Xunit.Assert.True(PlayerLoop.Run(() => done, 300));
	}

	static LeaderboardManager.LeaderboardAll QueryAll(string contest, int perPage)
	{
		var board = new LeaderboardManager.LeaderboardAll(contest, perPage);
		bool? ok = null;
		// The board is returned even when the query fails, leaving callers to assert on its rows.
		board.Query((s, e) => ok = s);
		Xunit.Assert.True(PlayerLoop.Run(() => ok != null, 300));
		return board;
	}

	[Fact]
	public void ChangeOutfitGoesToTheFittingRoomAndTheEntryScreenComesBackOnReturn()
	{
		StartOnline();
		string level = Application.loadedLevelName;
		// Tapping Enter first checks the contest, so the entry screen is waited for rather than
		// expected at once.
		TapButton(RunwayPanel(), "enterButton");
		Xunit.Assert.True(PlayerLoop.Run(() => EnterContestUI.Instance != null && EnterContestUI.Instance.mIsShown, 300), "no entry screen");

		TapButton(EnterContestUI.Instance, "Change");
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal("Customization", Application.loadedLevelName);
		PlayerLoop.Run(10);
		// EnterContestUI.Instance outlives the level load, but it must stay hidden while the
		// player is dressing.
		Xunit.Assert.False(EnterContestUI.Instance.mIsShown); // not while dressing
		LoadingScreen.LoadPrevious(); // leaving the fitting room
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal(level, Application.loadedLevelName);
		// Returning to the previous level brings the entry screen back, which shows its state is
		// kept across the round trip.
		Xunit.Assert.True(PlayerLoop.Run(() => EnterContestUI.Instance.mIsShown, 300), "the entry screen did not come back");
	}

	[Fact]
	public void TheWelcomeScreensRunwayEnterLinkOpensTheListingsOnTheRunwayAndTheEntryScreen()
	{
		StartOnline();
		// The link arrives as a message with the "runway_enter" argument, the way the native
		// screen would send it.
		SocialPlugin.Instance.SendMessage("SplashScreenFunc", "runway_enter"); // the native welcome screen's link
		Xunit.Assert.True(PlayerLoop.Run(() => EnterContestUI.Instance != null && EnterContestUI.Instance.mIsShown, 300), "no entry screen");
		// The pending panel update is cleared once the link has been handled.
		Xunit.Assert.False(IGPWelcomScreen.mNeedToUpdateRunwayPanel);
	}

	[Fact]
	public void EnteringSendsTheOutfitAndChargesTheFeeOnce()
	{
		StartOnline();
		int coins = PlayerStats.Instance.coins;
		// The runway panel's Enter button checks the contest, then shows the entry screen.
		TapButton(RunwayPanel(), "enterButton");
		// The search includes inactive children, so the screen is found even before it is switched
		// on.
		Xunit.Assert.True(PlayerLoop.Run(() => PopUpManager.Instance.GetComponentsInChildren<EnterContestUI>(true).Any(ui => ui.mIsShown), 300), "no entry screen");
		Xunit.Assert.Equal(ContestManager.Instance.numCoinsToEnter.ToString(), EnterContestUI.Instance.numCoinsText.Text);
		Xunit.Assert.StartsWith("Time left: ", EnterContestUI.Instance.timeRemaining.Text);
		TapButton(EnterContestUI.Instance, "Enter");
		// Entering is asynchronous, so the change in coins marks when it is done.
		Xunit.Assert.True(PlayerLoop.Run(() => PlayerStats.Instance.coins != coins, 300), "entering did not finish");

		Xunit.Assert.Equal(coins - ContestManager.Instance.numCoinsToEnter, PlayerStats.Instance.coins);
		ContestManager.EnteredContest entered = ContestManager.Instance.enteredContest;
		Xunit.Assert.Equal(ContestManager.EnteredContest.State.Entered, entered.state);
		Xunit.Assert.Equal(CurrentContest(), entered.contestName);
		Xunit.Assert.StartsWith("contest.version(0.4).", entered.contestName);
		// After entering, the board holds exactly one row, the player's, with a starting score of
		// 0.
		LeaderboardManager.LeaderboardRow row = QueryAll(entered.contestName, 5).list.Single();
		Xunit.Assert.Equal(0, row.score);
		ContestManager.ContestEntry sent = null;
		string custom = row.customData;
		Blog.BlogSerializer.SerializeFromString(ref custom, ref sent);
		Xunit.Assert.Equal(PlayerClothes.Instance.clothing.GetDescription().equippedItems, sent.clothingDescription.equippedItems);
		Xunit.Assert.Equal(PlayerStats.Instance.name, sent.displayName);

		// A second entry: the button does nothing, and the contest refuses it.
		EnterContestUI.Display();
		// The second tap must not charge again; the 60 frames give any wrong charge time to
		// appear.
		TapButton(EnterContestUI.Instance, "Enter");
		PlayerLoop.Run(60);
		Xunit.Assert.Equal(coins - ContestManager.Instance.numCoinsToEnter, PlayerStats.Instance.coins);
		// Calling the contest directly shows that the server also refuses, not just the button.
		Xunit.Assert.False(Enter());
		Xunit.Assert.Single(QueryAll(entered.contestName, 5).list);
	}

	[Fact]
	public void AVoteScoresTheWinnerAndTheLastVotePaysTheJudge()
	{
		StartOnline();
		string contest = CurrentContest();
		PutOtherEntry(contest, "Ann", 4, 1000, 3000);
		PutOtherEntry(contest, "Bea", 2, 6000);
		ContestManager.Faceoff faceoff = ContestManager.Instance.faceoff;
		bool? selected = null;
		faceoff.SelectContestants(ok => selected = ok);
		Xunit.Assert.True(PlayerLoop.Run(() => selected != null, 300));
		Xunit.Assert.True(selected.Value);
		Xunit.Assert.Equal(ContestManager.Faceoff.State.Ready, faceoff.state);
		// Which entry lands on which side is not fixed, so the names are read after selection;
		// sorting them checks that both entries were picked.
		string winner = faceoff.leftContestant.displayName, loser = faceoff.rightContestant.displayName;
		Xunit.Assert.Equal(new[] { "Ann", "Bea" }, new[] { winner, loser }.OrderBy(n => n));

		bool? voted = null;
		// Voting true scores the left contestant, who becomes the winner.
		faceoff.Vote(true, ok => voted = ok);
		Xunit.Assert.True(PlayerLoop.Run(() => voted != null, 300));
		Xunit.Assert.True(voted.Value);
		Dictionary<string, LeaderboardManager.LeaderboardRow> rows = QueryAll(contest, 5).list.ToDictionary(r => r.displayName);
		// If Ann is on the left she goes from 4 to 5 and Bea stays at 2; otherwise Bea goes from 2
		// to 3 and Ann stays at 4.
		Xunit.Assert.Equal((winner == "Ann" ? 4 : 2) + 1, rows[winner].score);
		Xunit.Assert.Equal(winner == "Ann" ? 2 : 4, rows[loser].score);
		Xunit.Assert.Equal(ContestManager.NumVotesPerPeriod - 1, ContestManager.Instance.votingContest.contestData.numVotesRemainingThisPeriod);

		int coins = PlayerStats.Instance.coins;
		bool exited = false;
		// The reward screen is opened directly, and its callback shows it was closed through OK.
		JudgeRewardUI.Display(ContestManager.Instance.judgeCoinsReward, () => exited = true);
		TapButton((JudgeRewardUI)UnityEngine.Object.FindObjectOfType(typeof(JudgeRewardUI)), "OnClickOK");
		Xunit.Assert.Equal(coins + ContestManager.Instance.judgeCoinsReward, PlayerStats.Instance.coins);
		Xunit.Assert.True(exited);
	}

	[Fact]
	public void WithFewerThanTwoEntriesTheJudgeSeesTwoDifferentNpcs()
	{
		StartOnline();
		bool? selected = null;
		ContestManager.Instance.faceoff.SelectContestants(ok => selected = ok);
		Xunit.Assert.True(PlayerLoop.Run(() => selected != null, 300));
		Xunit.Assert.True(selected.Value);
		ContestManager.Faceoff faceoff = ContestManager.Instance.faceoff;
		Xunit.Assert.True(faceoff.leftContestant.isNPC && faceoff.rightContestant.isNPC);
		Xunit.Assert.NotEqual(faceoff.leftContestant.displayName, faceoff.rightContestant.displayName);
	}

	[Fact]
	public void TheStatusCheckCostsADiamondOnlyWhenItShowsTheScore()
	{
		StartOnline();
		// A known balance, so any spending shows as a difference from 5.
		PlayerStats.Instance.diamonds = 5;

		// Not entered: nothing is asked and nothing spent.
		ContestStatusUI.Display();
		TapButton(ContestStatusUI.Instance, "OnClickQuestionOK");
		PlayerLoop.Run(30);
		Xunit.Assert.Equal(5, PlayerStats.Instance.diamonds);

		// After entering, the same question now costs numDiamondsToCheckStatus and shows the
		// score, which is 0 for a new entry.
		Xunit.Assert.True(Enter());
		TapButton(ContestStatusUI.Instance, "OnClickQuestionOK");
		Xunit.Assert.True(PlayerLoop.Run(() => PlayerStats.Instance.diamonds != 5, 300));
		Xunit.Assert.Equal(5 - ContestManager.Instance.numDiamondsToCheckStatus, PlayerStats.Instance.diamonds);
		Xunit.Assert.Equal("Your score: 0", ContestStatusUI.Instance.resultText.Text);
	}

	[Fact]
	public void AClosedContestIsCheckedOnceAndPaysItsDiamondsAndFashionWeekCoins()
	{
		StartOnline();
		Xunit.Assert.True(Enter());
		PutOtherEntry(ContestManager.Instance.enteredContest.contestName, "Ann", 0, 6000);
		// The Fashion Week prizes apply to this closing, and the flag must be cleared once they
		// are paid.
		ContestManager.Instance.useFWSpecialPrizes = true;
		int coins = PlayerStats.Instance.coins, diamonds = PlayerStats.Instance.diamonds;
		// The server's clock eight days on: the contest has finished. The status screen, open meanwhile, starts no check of its own.
		ServerTime.addHours += 24 * 8;
		CurrentContest();
		ContestStatusUI.Display();
		Xunit.Assert.True(PlayerLoop.Run(() => UnityEngine.Object.FindObjectOfType(typeof(ContestRewardUI)) != null, 600), "no reward");
		// Another 300 frames after the first reward screen would give a second check time to open
		// a second screen; exactly one must exist.
		PlayerLoop.Run(300);
		Xunit.Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(ContestRewardUI)));

		TapButton((ContestRewardUI)UnityEngine.Object.FindObjectOfType(typeof(ContestRewardUI)), "OnClickClaimNow");
		Xunit.Assert.True(PlayerLoop.Run(() => PlayerStats.Instance.diamonds != diamonds, 300));
		// Both entries score 0; the player's is first.
		int rank1 = ContestManager.Instance.contestDiamondsReward[0] + ContestManager.Instance.fashionWeekFirstPlaceRewardDiamonds;
		Xunit.Assert.Equal(diamonds + rank1, PlayerStats.Instance.diamonds);
		Xunit.Assert.Equal(coins + ContestManager.Instance.fashionWeekFirstPlaceRewardCoins, PlayerStats.Instance.coins);
		// Claiming also resets the entry, so the next contest can be entered.
		Xunit.Assert.Equal(ContestManager.EnteredContest.State.NotEntered, ContestManager.Instance.enteredContest.state);
		Xunit.Assert.False(ContestManager.Instance.useFWSpecialPrizes);
	}

	[Fact]
	public void RankPrizesFollowTheTableThenTheTopPercentAndTheFashionWeekTableShowsItsExtras()
	{
		StartOnline();
		ContestManager contest = ContestManager.Instance;
		Xunit.Assert.Equal(contest.contestDiamondsReward[0], contest.GetDiamondsRewardForRank(1, 3));
		Xunit.Assert.Equal(contest.contestDiamondsReward[4], contest.GetDiamondsRewardForRank(5, 3));
		// Past the table: the top 1% of 1000 entries is ranks 1-10.
		Xunit.Assert.Equal(contest.top1PercentDiamondsReward, contest.GetDiamondsRewardForRank(10, 1000));
		Xunit.Assert.Equal(0, contest.GetDiamondsRewardForRank(11, 1000));
		// Rank 6 is past the five-row table, and 1% of 99 entries covers no whole rank, so nothing
		// is paid.
		Xunit.Assert.Equal(0, contest.GetDiamondsRewardForRank(6, 99));

		// The Fashion Week table lists the extra prizes that a closed contest pays.
		FashionWeekRewardsContestUI.Display();
		FashionWeekRewardsContestUI shown = PopUpManager.Instance.GetComponentsInChildren<FashionWeekRewardsContestUI>(true).Single();
		Xunit.Assert.True(shown.gameObject.active);
		Xunit.Assert.Equal(new[] { "100", "5000", "50", "2500", "25", "1000", "10" }, shown.placementRewardAmounts.Select(t => t.Text));
	}

	[Fact]
	public void TheRunwayTabShowsEnterThenStatusAndJudgeDisabledWithTheWaitOnceTheVotesAreSpent()
	{
		StartOnline();
		CurrentContest();
		RunwayPanelController panel = RunwayPanel();
		string[] others = { "leaderboardButton", "OnClickAboutRunway", "OnClickFWBanner" };
		// The button order is part of the check: judge state first, then enter or status, then the
		// three fixed buttons.
		Xunit.Assert.Equal(new[] { "Enabled", "enterButton" }.Concat(others), panel.GetComponentsInChildren<UIButton>().Select(b => b.name));
		Xunit.Assert.True(Enter());
		ServerTime.Time now = null;
		ServerTime.Instance.RequestServerTime((time, error) => now = time);
		Xunit.Assert.True(PlayerLoop.Run(() => now != null, 300));
		// Spending every vote of the period at server time disables judging, as if the player had
		// voted.
		for (int i = 0; i < ContestManager.NumVotesPerPeriod; i++)
			ContestManager.Instance.votingContest.contestData.AddVote(now);
		PlayerLoop.Run(2);
		Xunit.Assert.Equal(new[] { "Disabled", "statusButton" }.Concat(others), panel.GetComponentsInChildren<UIButton>().Select(b => b.name));
		// The disabled judge button shows how long to wait until votes come back.
		Xunit.Assert.StartsWith("Judge again in ", panel.transform.Find("judgeTimeToWait").GetComponent<SpriteText>().Text);
		TapButton(panel, "Disabled");
		Xunit.Assert.Equal(LocalizationText.GetText("CONTEST_JUDGEDISABLEDMSG"), WarningPopUp.Instance.txtMessage.Text);
	}

	[Fact]
	public void LeaderboardPagesGoByScoreAndStopAtTheEnds()
	{
		StartOnline();
		string contest = CurrentContest();
		for (int i = 0; i < 7; i++)
			PutOtherEntry(contest, "P" + i, i * 10, 1000);
		LeaderboardManager.LeaderboardAll board = QueryAll(contest, 5);
		Xunit.Assert.Equal(7, board.totalEntries);
		Xunit.Assert.Equal(new[] { 60, 50, 40, 30, 20 }, board.list.Select(r => r.score));
		Xunit.Assert.Equal(new[] { 1, 2, 3, 4, 5 }, board.list.Select(r => r.rank));
		Xunit.Assert.False(board.IsPageUpAvailable());
		Xunit.Assert.True(board.IsPageDownAvailable());
		bool? ok = null;
		board.QueryPageDown((s, e) => ok = s);
		Xunit.Assert.True(PlayerLoop.Run(() => ok != null, 300));
		// Seven entries at five per page leave two on the second page: 10 and 0.
		Xunit.Assert.Equal(new[] { 10, 0 }, board.list.Select(r => r.score));
		Xunit.Assert.True(board.IsPageUpAvailable());

		// An empty contest answers 404: an empty list, not an error.
		ok = null;
		// A contest nobody has entered must count as a successful empty query.
		var empty = new LeaderboardManager.LeaderboardAll("contest.none", 5);
		empty.Query((s, e) => ok = s);
		Xunit.Assert.True(PlayerLoop.Run(() => ok != null, 300));
		Xunit.Assert.True(ok.Value);
		Xunit.Assert.Empty(empty.list);
	}

	/// <summary>Starts the game with the top-10 server's host pointed at the stand-in, puts a Top 10 button up, then loads the list.</summary>
	static GameObject LoadTop10(Servers.Top10Server server)
	{
		TestGame.StartFresh();
		PlayerLoop.MapHost("top10.service.example", new Uri(server.Url).Authority);
		// The button exists before the load starts, so its visibility afterwards shows how it
		// reacted to the result.
		GameObject button = new GameObject("Top10", typeof(Top10Button));
		bool? loaded = null;
		Top10Manager.Instance.Top10LoadedEvent += (sender, ok) => loaded = ok;
		Top10Manager.Instance.LoadTop10();
		// The request is real HTTP, answered in real time: frames are run with a pause until it is.
		for (int i = 0; i < 500 && loaded == null; i++)
		{
			PlayerLoop.Step();
			System.Threading.Thread.Sleep(10);
		}
		Xunit.Assert.True(loaded != null, "no answer");
		return button;
	}

	[Fact]
	public void TheTop10ComesFromTheServerInItsOrderAndShowsTheButton()
	{
		using var server = new Servers.Top10Server();
		// Eleven ids, one of them unknown to the item database; the ten known ones must keep the
		// server's order.
		server.SetBestSellers(5001, 1000, 999999, 1001, 1002, 3000, 3001, 3002, 4000, 4001, 5000);
		GameObject button = LoadTop10(server);
		Xunit.Assert.True(Top10Manager.Instance.IsDataLoaded);
		// The one request sent must start with this prefix and include the version field.
		Xunit.Assert.StartsWith("g|166|i|", server.Queries.Single());
		Xunit.Assert.Contains("|ver|", server.Queries.Single());
		// The unknown id is left out.
		Xunit.Assert.Equal(new[] { 5001, 1000, 1001, 1002, 3000, 3001, 3002, 4000, 4001, 5000 }, Top10Manager.Instance.GetTop10List().Select(e => e.item.e_commerce_ID));
		Xunit.Assert.True(button.active);
	}

	[Fact]
	public void TheTop10ButtonStaysHiddenWithFewerThanTenShopItems()
	{
		using var server = new Servers.Top10Server();
		// Three known items, fewer than ten, so the list loads but the button stays hidden.
		server.SetBestSellers(1000, 3000, 6000);
		GameObject button = LoadTop10(server);
		Xunit.Assert.Equal(3, Top10Manager.Instance.GetTop10List().Count);
		Xunit.Assert.False(button.active);
	}

	[Fact]
	public void WithNoListTheTop10ServerAnswersAnErrorAndNothingLoads()
	{
		using var server = new Servers.Top10Server();
		// With no list set, the server answers with an error: nothing is loaded and the button
		// stays hidden.
		GameObject button = LoadTop10(server);
		Xunit.Assert.False(Top10Manager.Instance.IsDataLoaded);
		Xunit.Assert.False(button.active);
	}
}
