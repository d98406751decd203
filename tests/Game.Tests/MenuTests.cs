// The phone (lifestyle) menu, the purse and stats screens, the one-menu-at-a-time rule and the pause and resume tidy-up, through the game's own classes.
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// Each test drives the menus through their own handlers (SendMessage, TapButton) and the player
/// loop, and checks MenuController.currentMenu for the single menu that is active.
/// </summary>
public class MenuTests
{
	/// <summary>The HUD scene's phone: the lifestyle menu it looks for and the phone controller.</summary>
	internal static SmartphoneUIController Phone()
	{
		SmartphoneUIController phone = null;
		PlayerLoop.Build(() =>
		{
			// The lifestyle menu object is made in the same build as the phone, so it already
			// exists when the phone looks for it during the frame run below.
			Child(null, "LifestyleMenu(Clone)");
			phone = Child(null, "Smartphone", typeof(SmartphoneUIController)).GetComponent<SmartphoneUIController>();
		});
		// One frame lets the new components start before the test calls into the phone.
		PlayerLoop.Run(1);
		return phone;
	}

	[Fact]
	public void ThePhoneOpensThePurseAndBackReturnsToThePhone()
	{
		StatsTests.StartNamedPlayer();
		SmartphoneUIController phone = Phone();
		phone.Show();
		Xunit.Assert.Same(phone, MenuController.currentMenu);

		// The purse takes over as current menu and the phone goes inactive, so only one of the two
		// is active at a time.
		phone.SendMessage("OnClickPurse");
		Xunit.Assert.Same(PurseMenuController.Instance, MenuController.currentMenu);
		Xunit.Assert.False(phone.IsActive());

		// Back from the purse brings back the phone it was opened from.
		TapButton(PurseMenuController.Instance, "OnClickBack");
		Xunit.Assert.Same(phone, MenuController.currentMenu);
		phone.OnClickExit();
		Xunit.Assert.False(MenuController.IsAnyMenuActive());
		// PlayerLoop.Exceptions gathers what frames threw, so an empty list means no handler
		// failed along the way.
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void ThePhonesClosetButtonLoadsTheClosetOffAParty()
	{
		StatsTests.StartNamedPlayer();
		SmartphoneUIController phone = Phone();
		phone.Show();
		phone.SendMessage("OnClickCloset");
		Xunit.Assert.False(phone.IsActive());
		// The closet button hides the phone and starts a level load; RunUntilLevelLoaded returns
		// true once the new level is in.
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal("Closet", Application.loadedLevelName);
	}

	[Fact]
	public void BeforeTheCasinoTutorialTheCasinoButtonGivesItsQuestOnce()
	{
		StatsTests.StartNamedPlayer();
		SmartphoneUIController phone = Phone();
		// Tapped twice without Show, the casino button still adds quest 70 only once, and two
		// frames later LatinQuarter is loaded.
		phone.SendMessage("OnClickCasino");
		phone.SendMessage("OnClickCasino");
		PlayerLoop.Run(2);
		Xunit.Assert.Single(PlayerQuests.Instance.quests, q => q.ID == 70);
		Xunit.Assert.Equal("LatinQuarter", Application.loadedLevelName);
	}

	[Fact]
	public void AMenuShownPutsTheHUDInMenuModeAndOneLeftToRemainComesBackFirst()
	{
		StatsTests.StartNamedPlayer();
		StatsTests.NewLevelUpUI();
		HUDController hud = StatsTests.NewHUD();
		PurseMenuController purse = PurseMenuController.Instance;
		purse.Show();
		// Two frames let the HUD see the shown menu and switch to Menu mode.
		PlayerLoop.Run(2);
		Xunit.Assert.Equal(HUDController.Mode.Menu, hud.GetMode());
		purse.Show(); // shown again, it stays the active one that the back key closes
		Xunit.Assert.True(purse.IsActive());

		// Another menu takes over; one hidden to remain is the one a later Show brings back.
		MyStatsController.Instance.Show();
		Xunit.Assert.False(purse.IsActive());
		Xunit.Assert.Same(MyStatsController.Instance, MenuController.currentMenu);
		// HideAndRemain hides the stats screen but keeps it as the menu to bring back, which is
		// why ShowLastMenu then returns true.
		MyStatsController.Instance.HideAndRemain();
		Xunit.Assert.True(MenuController.ShowLastMenu());
		// With stats back, showing the purse leaves stats current, and nothing is left to bring
		// back, so ShowLastMenu returns false.
		purse.Show();
		Xunit.Assert.Same(MyStatsController.Instance, MenuController.currentMenu);
		Xunit.Assert.False(MenuController.ShowLastMenu());

		// Close, unlike HideAndRemain, leaves no menu active, and after two frames the HUD is out
		// of Menu mode.
		MyStatsController.Instance.Close();
		PlayerLoop.Run(2);
		Xunit.Assert.False(MenuController.IsAnyMenuActive());
		Xunit.Assert.NotEqual(HUDController.Mode.Menu, hud.GetMode());
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void TheStatsScreenShowsFollowersClosetScoreAndTheBonusCountdowns()
	{
		PlayerStats ps = StatsTests.StartNamedPlayer();
		// The coin bonus starts now, so its countdown begins just under a full day, hence the
		// "23:59:" prefix checked below.
		ps.StartCoinsBonus(Tools.GetCurrentTime());
		MyStatsController stats = MyStatsController.Instance;
		// The icon and its countdown label sit under bonusIconsRoot so the stats screen finds and
		// fills them.
		BonusIcon coins = Child(stats.bonusIconsRoot, "Coin Bonus", typeof(BonusIcon)).GetComponent<BonusIcon>();
		coins.countdownText = Child(coins.gameObject, "Countdown", typeof(SpriteText)).GetComponent<SpriteText>();

		PurseMenuController.Instance.Show();
		TapButton(PurseMenuController.Instance, "OnClickStats");
		Xunit.Assert.Equal(ps.followers.ToString(), stats.txtFollowers.Text);
		Xunit.Assert.Equal(PlayerClothes.Instance.CalculateClosetScore().ToString(), stats.txtClosetSize.Text);
		Xunit.Assert.StartsWith("23:59:", coins.countdownText.Text);
	}

	[Fact]
	public void PausingStopsGameTimeAndOKResumesIt()
	{
		TestGame.StartFresh();
		GameObject menu = Child(null, "PauseMenu", typeof(PauseMenu));
		// Setting paused alone stops game time at once; OnClickOK clears it and puts timeScale
		// back to 1.
		PauseMenu.paused = true;
		Xunit.Assert.Equal(0f, Time.timeScale);
		menu.SendMessage("OnClickOK");
		Xunit.Assert.False(PauseMenu.paused);
		Xunit.Assert.Equal(1f, Time.timeScale);
	}
}
