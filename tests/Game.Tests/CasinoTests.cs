// The casino wheel (a free daily spin or a bid of diamonds) and the daily login lotto, and the prizes they give.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;
using static TestGame;

public class CasinoTests : IDisposable
{
	// The lotto tests move the clock a day on.
	public void Dispose() { Tools.hoursAdded = 0; }

	static Prize Coins(int amount) { return new Prize { type = Prize.Type.Coins, amount = amount, itemID = 0 }; }

	internal static Casino.Wheel Wheel(int bid, Prize prize)
	{
		Casino.Wheel wheel = new Casino.Wheel { requiredBid = bid, results = new List<Casino.CasinoResult> { new Casino.CasinoResult { chance = 1, prize = prize } } };
		for (int i = 0; i < 8; i++)
			wheel.segments[i] = new Casino.WheelSegment { type = i == 3 ? prize.type : Prize.Type.Coins, amount = i == 3 ? prize.amount : 10 };
		return wheel;
	}

	/// <summary>The "Casino" scene's root as the scene holds it: the wheel with its eight wedges, the wheel definitions prefab, the bid buttons and the result dialog.</summary>
	internal static Casino NewCasino(params Casino.Wheel[] wheels)
	{
		Casino casino = null;
		PlayerLoop.Build(() =>
		{
			GameObject root = new GameObject("Casino Root");
			casino = root.AddComponent<Casino>();
			// The stand-in has no touch input to drag the wheel with: with no minimum speed the wheel is let go at once.
			casino.maximumSpeed = 400;
			GameObject definitions = new GameObject("WheelDefinitions");
			definitions.AddComponent<CasinoWheelDefinitions>().wheels = wheels;
			PlayerLoop.RegisterResource("Casino/WheelDefinitions", definitions);
			casino.wheelDataPrefab = definitions;
			casino.wheelCamera = Child<Camera>(root, "WheelCamera");
			casino.wheelObject = Child(root, "Wheel").transform;
			for (int i = 0; i < 8; i++)
			{
				CasinoWedge wedge = Child<CasinoWedge>(casino.wheelObject.gameObject, "Wedge" + i);
				wedge.amount = Child<SpriteText>(wedge.gameObject, "Amount");
				wedge.mergeIcon = Child<UISprite>(wedge.gameObject, "Merge");
				wedge.box = Child<UISprite>(wedge.gameObject, "Box");
				wedge.xpIcon = Child<UISprite>(wedge.gameObject, "XP");
				wedge.coinIcon = Child<UISprite>(wedge.gameObject, "Coin");
				wedge.poseIcon = Child<UISprite>(wedge.gameObject, "Pose");
				wedge.consumableIcon = Child<UISprite>(wedge.gameObject, "Consumable");
				wedge.wedge = Child<UISprite>(wedge.gameObject, "Wedge");
				wedge.lossIcon = Child<UISprite>(wedge.gameObject, "Loss");
			}
			casino.casinoAvatar = Child(root, "Avatar");
			Child<Clothing>(casino.casinoAvatar, "Model");
			casino.animationDummyBase = Child(root, "Dummy");
			casino.leaveButton = Child(root, "Leave");
			casino.lowBidButton = Child(root, "Bid Low");
			casino.midBidButton = Child(root, "Bid Mid");
			casino.highBidButton = Child(root, "Bid High");
			casino.mActiveIcon = Child(root, "Free");
			casino.biddingTimer = Child<SpriteText>(root, "Timer");
			casino.availableSpinText = Child<SpriteText>(root, "Available");
			casino.evoSprite = Child<UISprite>(root, "Evo");
			casino.origSprite = Child<UISprite>(root, "Orig");
			casino.topPrizeDisplayArea = Child(root, "Top Prize");
			casino.topPrizeDisplayName = Child<SpriteText>(casino.topPrizeDisplayArea, "Name");
			casino.topPrizeInfo = Child<UIItem>(casino.topPrizeDisplayArea, "Info");
			casino.topPrizeMerge = Child<UISprite>(casino.topPrizeDisplayArea, "Merge");
			casino.rewardDialog = Child(root, "Reward");
			casino.titleText = Child<SpriteText>(casino.rewardDialog, "Title");
			casino.instructionText = Child<SpriteText>(casino.rewardDialog, "Instruction");
			Casino.ItemDisplayArea item = casino.middleItem = new Casino.ItemDisplayArea();
			item.root = Child(casino.rewardDialog, "Item");
			item.nameText = Child<SpriteText>(item.root, "Name");
			item.messageText = Child<SpriteText>(item.root, "Message");
			item.coinIcon = Child(item.root, "Coin");
			item.xpIcon = Child(item.root, "XP");
			item.diamondIcon = Child(item.root, "Diamond");
			item.consumableIcon = Child(item.root, "Consumable");
			item.consumableIconSprite = Child<UISprite>(item.consumableIcon, "Sprite");
			item.mergeIcon = Child(item.root, "Merge");
			item.mergeIconSprite = Child<UISprite>(item.mergeIcon, "Sprite");
			item.styleParent = Child(item.root, "Styles");
			item.casualStyleSprite = Child(item.styleParent, "Casual");
			item.formalStyleSprite = Child(item.styleParent, "Formal");
			item.nightStyleSprite = Child(item.styleParent, "Night");
			item.topStylePosition = Child(item.root, "Top");
			item.midStylePosition = Child(item.root, "Mid");
			item.botStylePosition = Child(item.root, "Bot");
			item.clothingThumbnailObj = Child(item.root, "Thumbnail");
			item.clothingUI = Child<UIItem>(item.clothingThumbnailObj, "UI");
			casino.AnimationClassToSlotMapping = new List<Casino.ListContainer>();
		});
		return casino;
	}

	internal static void SpinUntilTheResultShows(Casino casino)
	{
		Xunit.Assert.True(PlayerLoop.Run(() => casino.isRewardShowing(), 3000), "the wheel did not stop");
	}

	internal static void StartAfterTheCasinoTutorial()
	{
		TestGame.StartFresh();
		TutorialManager.Instance.CasinoTutorialCompleted = true;
		PlayerStats.Instance.AddDiamonds(28);
	}

	[Fact]
	public void AFreeDailySpinThenABidOfFiveGiveTheirPrizesOnce()
	{
		StartAfterTheCasinoTutorial();
		Casino.SetLastFreeSpinDate(Tools.GetCurrentTime().AddDays(-1).AddMinutes(-1));
		Xunit.Assert.True(Casino.HasFreeSpin());
		Casino casino = NewCasino(Wheel(0, Coins(50)), Wheel(5, new Prize { type = Prize.Type.Diamonds, amount = 12, itemID = 0 }), Wheel(20, Coins(500)));
		PlayerLoop.Run(2);

		SpinUntilTheResultShows(casino);
		Xunit.Assert.Equal(30, PlayerStats.Instance.diamonds);               // the free spin costs nothing
		Xunit.Assert.False(Casino.HasFreeSpin());                            // and the next is a day away
		Xunit.Assert.Equal("0 50 0 False 0 0", Profile.Instance.GetString("Casino.wit"));
		Xunit.Assert.Equal("50 coins", casino.middleItem.nameText.Text);
		casino.HandleOkay();
		Xunit.Assert.Equal(150, PlayerStats.Instance.coins);
		Xunit.Assert.Equal(string.Empty, Profile.Instance.GetString("Casino.wit"));

		SpinUntilTheResultShows(casino);                                     // OK spins again: no free spin left, so wheel 1 and a bid of 5
		Xunit.Assert.Equal(25, PlayerStats.Instance.diamonds);
		casino.HandleQuit();
		Xunit.Assert.Equal(37, PlayerStats.Instance.diamonds);
		Xunit.Assert.Equal(150, PlayerStats.Instance.coins);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void TheHighBidButtonSpendsTwentyDiamondsAndPaysFromTheHighWheel()
	{
		StartAfterTheCasinoTutorial();
		Casino.SetLastFreeSpinDate(Tools.GetCurrentTime()); // today's free spin is used
		Casino casino = NewCasino(Wheel(0, Coins(50)), Wheel(5, Coins(60)), Wheel(20, Coins(500)));
		casino.minimumSpeed = float.MaxValue; // the wheel waits for a flick while the bid buttons work
		PlayerLoop.Run(2);
		casino.SendMessage("SetBidHigh");
		casino.minimumSpeed = 0; // let go
		SpinUntilTheResultShows(casino);
		Xunit.Assert.Equal(10, PlayerStats.Instance.diamonds);
		casino.HandleQuit();
		Xunit.Assert.Equal(600, PlayerStats.Instance.coins);
	}

	/// <summary>A player on the street with the lotto's scene pieces, one day after her last login: the lotto pops up, on the given day of her streak.</summary>
	static DailyLotto StartOnANewDay(int streakDay = 1)
	{
		StatsTests.StartNamedPlayer();
		if (streakDay > 1)	// she spun yesterday
		{
			Profile.Instance.Set("NextBonusTime", DateTime.Now.ToString());
			Profile.Instance.Set("ConsecutiveDays", streakDay);
		}
		// What the street scene holds: the HUD, the level-up popup, the lotto's parent and its check.
		StatsTests.NewHUD();
		StatsTests.NewLevelUpUI();
		new GameObject("DailyLotto", typeof(DailyLottoCheck));
		// The boyfriend panel hides itself on load, which lets low-priority popups such as the lotto through.
		PopUpManager.Instance.minimumPriorityLevelEnabled = PopUpManager.PriorityLevel.Low;
		PlayerLoop.Run(5);
		Xunit.Assert.False(PopUpManager.Instance.Active());   // already played today

		Tools.AddFakeHours(24);
		PlayerLoop.Run(5);
		Xunit.Assert.True(DailyLotto.Instance.IsPushed());
		return DailyLotto.Instance;
	}

	/// <summary>Spins the wheel until the winner popup shows, and returns the coins won: one of the shipped prizes times the streak's day, as the popup says.</summary>
	static int FlickTheWheel(DailyLotto lotto, int streakDay = 1)
	{
		int coins = PlayerStats.Instance.coins;
		lotto.wheel.OnEZInput(new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.PRESS });
		Xunit.Assert.True(PlayerLoop.Run(() => lotto.winnerPopUp.IsPushed(), 3000), "the wheel did not stop");
		lotto.wheel.OnEZInput(new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.RELEASE });
		int won = PlayerStats.Instance.coins - coins;
		Xunit.Assert.Contains(lotto.prizes, p => p.type == Prize.Type.Coins && p.amount * streakDay == won);
		Xunit.Assert.Equal(won + " coins", lotto.winnerPopUp.txtReward.Text);
		PlayerLoop.Run(1);	// the winner's window shows its parts as it slides in
		return won;
	}

	[Fact]
	public void TheDailyLottoShowsOnANewDayAndGivesItsPrizeOnce()
	{
		DailyLotto lotto = StartOnANewDay();
		Xunit.Assert.Equal("Day 1", lotto.consecutiveDaysText.Text);	// the login streak
		FlickTheWheel(lotto);
		int coins = PlayerStats.Instance.coins;
		TestGame.TapButton(lotto.winnerPopUp, "OnClickOkay");
		PlayerLoop.Run(30);
		Xunit.Assert.False(PopUpManager.Instance.Active());
		Xunit.Assert.Equal(coins, PlayerStats.Instance.coins);
	}

	[Fact]
	public void OnTheSecondDayOfAStreakTheLottoPaysAndShowsTwiceThePrize()
	{
		DailyLotto lotto = StartOnANewDay(2);
		Xunit.Assert.Equal("Day 2", lotto.consecutiveDaysText.Text);
		FlickTheWheel(lotto, 2);
		TestGame.TapButton(lotto.winnerPopUp, "OnClickBack");	// the back key claims it as Okay does
		Xunit.Assert.True(PlayerLoop.Run(() => !PopUpManager.Instance.Active(), 30));
	}

	[Fact]
	public void TheLottosExitAsksFirstAndLeavesWithoutASpin()
	{
		DailyLotto lotto = StartOnANewDay();
		TestGame.TapButton(lotto, "Exit");
		WarningPopUp.Instance.btn2.GetComponent<UIInvokeWhenClicked>().SendMessage("OnClick");	// Yes
		Xunit.Assert.True(PlayerLoop.Run(() => !PopUpManager.Instance.Active(), 30));
	}

	[Fact]
	public void SpinningTheLottoAgainCostsADiamondAndIsRefusedWithoutOne()
	{
		DailyLotto lotto = StartOnANewDay();
		FlickTheWheel(lotto);
		TestGame.TapButton(lotto.winnerPopUp, "OnClickSpinAgain");
		Xunit.Assert.Equal(1, PlayerStats.Instance.diamonds);
		Xunit.Assert.False(lotto.winnerPopUp.IsPushed());
		FlickTheWheel(lotto);	// pays again

		PlayerStats.Instance.SpendDiamonds(1);
		int coins = PlayerStats.Instance.coins;
		TestGame.TapButton(lotto.winnerPopUp, "OnClickSpinAgain");
		Xunit.Assert.True(lotto.winnerPopUp.IsPushed());
		Xunit.Assert.Equal(coins, PlayerStats.Instance.coins);
	}

	[Fact]
	public void APrizeLeftUnclaimedWhenTheAppClosedIsShownAgainAndClaimedOnQuit()
	{
		StartAfterTheCasinoTutorial();
		Profile.Instance.Set("Casino.wit", new Prize { type = Prize.Type.Diamonds, amount = 4, itemID = 0 }.ToString());
		Profile.Instance.Set("Casino.windex", 1);
		Casino casino = NewCasino(Wheel(0, Coins(50)), Wheel(5, Coins(100)), Wheel(20, Coins(500)));
		PlayerLoop.Run(30);
		Xunit.Assert.True(casino.isRewardShowing());
		Xunit.Assert.Equal(30, PlayerStats.Instance.diamonds);   // no new spin, nothing charged
		casino.HandleQuit();
		Xunit.Assert.Equal(34, PlayerStats.Instance.diamonds);
		Xunit.Assert.Equal(string.Empty, Profile.Instance.GetString("Casino.wit"));
	}

	[Fact]
	public void TheFreeSpinDateReadsBackWhateverTheMachineCulture()
	{
		TestGame.StartFresh();
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			Casino.SetLastFreeSpinDate(Tools.GetCurrentTime().AddDays(-2));
			Xunit.Assert.True(Casino.HasFreeSpin());
			Casino.SetLastFreeSpinDate(Tools.GetCurrentTime().AddHours(-23));
			Xunit.Assert.False(Casino.HasFreeSpin());
		}
		finally { CultureInfo.CurrentCulture = culture; }
	}
}
