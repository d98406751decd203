// The player's wallet, level, energy and confidence, their regeneration over time, and the HUD that shows them.
using System;
using System.Globalization;
using UnityEngine;
using Xunit;
using static TestGame;

public class StatsTests
{
	/// <summary>The level-up popup as its prefab holds it: a root, the star and rank texts, and the row of reward icons.</summary>
	internal static LevelUpUI NewLevelUpUI()
	{
		// Every field the popup uses is set before its first frame runs: the texts hang under root
		// and the four reward icons under iconsRoot.
		GameObject go = new GameObject("LevelUpUI");
		LevelUpUI ui = go.AddComponent<LevelUpUI>();
		ui.root = Child(go, "Root");
		ui.txtStarLevel = Child<SpriteText>(ui.root, "Star");
		ui.txtStarLevelOutline = Child<SpriteText>(ui.root, "StarOutline");
		ui.txtLevelRank = Child<SpriteText>(ui.root, "Rank");
		ui.txtCoinsGained = Child<SpriteText>(ui.root, "Coins Gained");
		ui.iconsRoot = Child(ui.root, "Icons");
		ui.iconCoinsIncreased = Child<UISprite>(ui.iconsRoot, "Coins").gameObject;
		ui.iconDiamondsIncreased = Child<UISprite>(ui.iconsRoot, "Diamonds").gameObject;
		ui.iconConfidenceIncreased = Child<UISprite>(ui.iconsRoot, "Confidence").gameObject;
		ui.iconEnergyIncreased = Child<UISprite>(ui.iconsRoot, "Energy").gameObject;
		// Two frames let the popup's own start-up run, so it can be pushed when a level-up
		// happens.
		PlayerLoop.Run(2);
		return ui;
	}

	/// <summary>A player past the name screen and the tutorial, on the street, so that a restart reads her back.</summary>
	internal static PlayerStats StartNamedPlayer()
	{
		TestGame.StartCreated();
		return PlayerStats.Instance;
	}

	/// <summary>A HUD bar as the "PlayerUI" prefab holds it: its icon, its text or bordered progress bar, its sparkle and its tool tip.</summary>
	static GameObject Bar(GameObject parent, string name, bool counter, out UISprite icon)
	{
		GameObject bar = Child(parent, name);
		// Coin and diamond counters carry a text child, and the other bars carry a bordered
		// progress bar and a tool tip with its own text, which is where values such as "17/20" are
		// read.
		if (counter) Child<SpriteText>(bar, "Text");
		else Child<UIBorderedProgressBar>(bar, "Progress");
		icon = Child<UISprite>(bar, "Icon");
		Child<ButtonFX>(bar, "FX");
		if (!counter) Child<SpriteText>(Child<ToolTip>(bar, "ToolTip").gameObject, "Text");
		return bar;
	}

	internal static HUDController NewHUD()
	{
		HUDController hud = null;
		// Every reference is assigned inside this one PlayerLoop.Build call, before the two frames
		// below let the HUD run.
		PlayerLoop.Build(() =>
		{
			GameObject go = new GameObject("HUD");
			hud = go.AddComponent<HUDController>();
			hud.rootMainHUD = Child(go, "Main");
			hud.hudBackgroundParent = Child(hud.rootMainHUD, "Background");
			hud.coinsBar = Bar(hud.rootMainHUD, "Coins", true, out hud.coinIcon);
			hud.diamondsBar = Bar(hud.rootMainHUD, "Diamonds", true, out hud.diamondIcon);
			hud.xpProgressBar = Bar(hud.rootMainHUD, "XP", false, out hud.xpIcon);
			hud.confidenceProgressBar = Bar(hud.rootMainHUD, "Confidence", false, out hud.confidenceIcon);
			hud.energyProgressBar = Bar(hud.rootMainHUD, "Energy", false, out hud.energyIcon);
			hud.confidenceRefillTimer = Child<SpriteText>(hud.confidenceProgressBar, "Timer");
			hud.energyRefillTimer = Child<SpriteText>(hud.energyProgressBar, "Timer");
			hud.btnMyLife = Child<UISprite>(hud.rootMainHUD, "My Life").gameObject;
			hud.btnMyBoyfriend = Child<UISprite>(hud.rootMainHUD, "My Boyfriend").gameObject;
			hud.btnFreeSpin = Child<UISprite>(hud.rootMainHUD, "Free Spin").gameObject;
			hud.btnNewShopItems = Child<UISprite>(hud.rootMainHUD, "New Items").gameObject;
			hud.TopTempPosition = Child(hud.rootMainHUD, "Top").transform;
			hud.BottomTempPosition = Child(hud.rootMainHUD, "Bottom").transform;
			hud.diamondPromoIcon = Child(hud.rootMainHUD, "Diamond Promo");
			hud.coinPromoIcon = Child(hud.rootMainHUD, "Coin Promo");
			hud.freemiumBtns = new GameObject[0];
		});
		PlayerLoop.Run(2);
		return hud;
	}

	/// <summary>
	/// The HUD scene's "PlayerUI" root: the HUD and beside it the premium store screen with the children it finds by
	/// name, its grid pointing back at it, and the level-up popup; the store's config, e-commerce and pricing servers
	/// are the given stand-in, which prices one item.
	/// </summary>
	internal static PremiumStoreScript NewStoreBesideHUD(Servers.StoreServer servers, out HUDController hud)
	{
		servers.Prices.Add("1000,coin,60,100");
		NewLevelUpUI();
		foreach (string host in new[] { "eve.example", "eve.config.example", "iap.example", "confirmation.pricing.example" })
			PlayerLoop.MapHost(host, new Uri(servers.Url).Authority);
		HUDController h = hud = NewHUD();
		PremiumStoreScript store = null;
		PlayerLoop.Build(() =>
		{
			GameObject root = new GameObject("PlayerUI");
			// HUD and store share the "PlayerUI" root, as they do in the HUD scene.
			h.transform.parent = root.transform;
			GameObject go = (GameObject)UnityEngine.Object.Instantiate(Host.Quests.Screen("Tests/PremiumStore", typeof(PremiumStoreScript)));
			go.transform.parent = root.transform;
			// Each child is created under the name the store looks it up by; the background also
			// gets a collider and the title a renderer.
			Child<UIBorderedSprite>(go, "PSBackground").gameObject.AddComponent<BoxCollider>();
			Child<UIBorderedSprite>(go, "PSBanner");
			Child<SpriteText>(go, "PSTitle").gameObject.AddComponent<MeshRenderer>();
			foreach (string name in new[] { "PSCloseButton", "PSViewAllButton", "Button - FreeCash", "IAPDisableOverlay", "LoadingItemsWheel" })
				Child(go, name);
			store = go.GetComponent<PremiumStoreScript>();
			store.gridOfPremiumItems.storeScript = store;
		});
		PlayerLoop.Run(2);
		return store;
	}

	[Fact]
	public void TheHUDCountsUpToTheWalletShowsBarsAndRefillTimersAndHidesForAPopUp()
	{
		PlayerStats ps = StartNamedPlayer();
		HUDController hud = NewHUD();
		ps.AddCoins(50);
		ps.SpendEnergy(3);
		// Runs 90 frames so that the coin count-up has finished before the labels are read.
		PlayerLoop.Run(90);

		// 100 starting coins plus the 50 just added.
		Xunit.Assert.Equal("150", hud.coinsBar.GetComponentInChildren<SpriteText>().Text);
		// 20 - 3 = 17 of a maximum of 20, shown in the energy bar's tool tip text.
		Xunit.Assert.Equal("17/20", hud.energyProgressBar.GetComponentInChildren<ToolTip>().GetComponentInChildren<SpriteText>().Text);
		// A unit comes back every five minutes, so the timer shows 04:xx, or 05:xx if the interval
		// has barely begun.
		Xunit.Assert.Matches("^0[45]:[0-5][0-9]$", hud.energyRefillTimer.Text);

		GameObject popUp = new GameObject("PopUp");
		// Modes are set per owner: the popup's Hidden mode hides the HUD, and removing it leaves
		// the Menu mode set under the HUD's own object.
		hud.SetMode(HUDController.Mode.Hidden, popUp);
		Xunit.Assert.False(hud.coinIcon.enabled);
		hud.SetMode(HUDController.Mode.Menu, hud.gameObject);
		hud.RemoveMode(popUp);
		Xunit.Assert.Equal(HUDController.Mode.Menu, hud.GetMode());
		Xunit.Assert.True(hud.coinIcon.enabled);
		// In Menu mode the coin icon shows but the My Life button stays off.
		Xunit.Assert.False(hud.btnMyLife.GetComponent<UISprite>().enabled);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void TheHUDLabelsFollowTheWalletTheExperienceAndTheOutfitsStyle()
	{
		PlayerStats ps = StartNamedPlayer();
		SpriteText coins = new GameObject("Coins", typeof(SpriteText), typeof(UIPlayerCoins)).GetComponent<SpriteText>();
		SpriteText diamonds = new GameObject("Diamonds", typeof(SpriteText), typeof(UIPlayerDiamonds)).GetComponent<SpriteText>();
		SpriteText xp = new GameObject("XP", typeof(SpriteText), typeof(UIPlayerExp)).GetComponent<SpriteText>();
		GameObject formal = new GameObject("Formal", typeof(SpriteText));
		formal.AddComponent<UIEffectiveStyle>().style = UIEffectiveStyle.Style.Formal;
		ps.AddCoins(25);
		ps.AddDiamonds(4);
		ps.AddExperience(7);
		PlayerClothes.Instance.clothing.Equip(1002);	// the blazer: formal 20
		PlayerLoop.Run(2);

		Xunit.Assert.Equal(ps.coins.ToString(), coins.Text);
		Xunit.Assert.Equal(ps.diamonds.ToString(), diamonds.Text);
		// Seven points stay below the first level-up, so the label shows them unchanged.
		Xunit.Assert.Equal("7", xp.Text);
		Xunit.Assert.NotEqual(0, PlayerClothes.Instance.clothing.formal);
		Xunit.Assert.Equal(PlayerClothes.Instance.clothing.formal.ToString(), formal.GetComponent<SpriteText>().Text);
		Xunit.Assert.Equal(Color.black, formal.GetComponent<SpriteText>().color);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void LevellingUpRefillsPaysThroughThePopupAndIsReadBackAfterARestart()
	{
		PlayerStats ps = StartNamedPlayer();
		LevelUpUI ui = NewLevelUpUI();
		ps.SpendEnergy(5);
		ps.SpendConfidence(30);

		// 105 points cross into level 2 and the level-up happens at once; the asserts below run
		// without stepping the loop.
		ps.AddExperience(105);

		Xunit.Assert.Equal(2, ps.level);
		// Energy spent down to 15 is refilled to 21, above level 1's maximum of 20.
		Xunit.Assert.Equal(21, ps.energy);
		Xunit.Assert.Equal(124, ps.confidence);
		Xunit.Assert.True(ui.IsPushed());
		Xunit.Assert.Equal("2", ui.txtStarLevel.Text);
		Xunit.Assert.Equal("Rising Star", ui.txtLevelRank.Text);
		Xunit.Assert.Equal(110, ps.coins);   // level 2 pays 2 x 5 coins
		Xunit.Assert.Equal(3, ps.diamonds);  // and the 1 diamond the table adds at level 2
		ui.SendMessage("OnClickOkay");
		Xunit.Assert.False(ui.IsPushed());

		TestGame.Restart();
		ps = PlayerStats.Instance;
		// Level, experience, coins and diamonds all come back from the profile saved on the
		// restart.
		Xunit.Assert.Equal(new[] { 2, 105, 110, 3 }, new[] { ps.level, ps.currentXP, ps.coins, ps.diamonds });
		Xunit.Assert.Equal("wqy", Profile.Instance.GetString("NPC1"));
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void SpendingMoreThanTheWalletHoldsChangesNothing()
	{
		PlayerStats ps = StartNamedPlayer();
		// Each over-spend fails and leaves its wallet as it was: 101 coins against 100, 3 diamonds
		// against 2, 21 energy against 20.
		Xunit.Assert.False(ps.SpendCoins(101));
		Xunit.Assert.False(ps.SpendDiamonds(3));
		Xunit.Assert.False(ps.SpendEnergy(21));
		Xunit.Assert.Equal(new[] { 100, 2, 20 }, new[] { ps.coins, ps.diamonds, ps.energy });
		// Spending exactly what is held succeeds and empties the wallet.
		Xunit.Assert.True(ps.SpendCoins(100));
		Xunit.Assert.Equal(0, ps.coins);
	}

	[Fact]
	public void CoinBonusAddsHalfForADayAndTheBoyfriendJobBonusOnTop()
	{
		PlayerStats ps = StartNamedPlayer();
		// Without a bonus, adding 10 coins adds exactly 10.
		Xunit.Assert.Equal(10, ps.AddCoins(10));
		ps.StartCoinsBonus(Tools.GetCurrentTime());
		ps.BFJobCoinsBonus = 0.2f;
		// During the day's bonus: 10 + half of it (5) + the boyfriend job's 20% (2) = 17.
		Xunit.Assert.Equal(17, ps.AddCoins(10));
		ps.StartCoinsBonus(Tools.GetCurrentTime().AddDays(-1).AddMinutes(-1));
		// A bonus started one day and one minute ago has run out, so only the job bonus remains:
		// 10 + 2 = 12.
		Xunit.Assert.Equal(12, ps.AddCoins(10));
		// 100 + 10 + 17 + 12 = 139.
		Xunit.Assert.Equal(139, ps.coins);
	}

	[Fact]
	public void ExperienceCrossingTwoLevelsQueuesBothDiamondRewards()
	{
		PlayerStats ps = StartNamedPlayer();
		ps.AddExperience(330);   // levels 2, 3 and 4 at once: no popup in this scene, the rewards wait in the queue
		Xunit.Assert.Equal(4, ps.level);
		Xunit.Assert.Equal(22, ps.maxEnergy);
		// Each call pays one queued reward; three levels were crossed, and the three calls take
		// the diamonds from 2 to 5.
		ps.RewardDiamonds();
		ps.RewardDiamonds();
		ps.RewardDiamonds();
		Xunit.Assert.Equal(5, ps.diamonds);
	}

	[Fact]
	public void AProfileSavedUnderAnotherLocaleLoadsBack()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			PlayerStats ps = StartNamedPlayer();
			ps.AddCoins(50);
			// The save made by the restart and the load that follows both run under de-DE, whose
			// number and date formats differ from the invariant ones; the finally puts the culture
			// back.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			TestGame.Restart();
			Xunit.Assert.Equal(150, PlayerStats.Instance.coins);
			Xunit.Assert.Empty(PlayerLoop.Exceptions);
		}
		finally { CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void EnergyComesBackOneUnitEveryFiveMinutesAndCatchesUpAfterARestart()
	{
		try
		{
			PlayerStats ps = StartNamedPlayer();
			// 20 - 10 leaves 10 energy.
			ps.SpendEnergy(10);
			// A level scene that holds its own copy of the player: the copy steps aside for the first one.
			new GameObject("Player", typeof(PlayerStats), typeof(RegeneratePlayerStats));
			// 5.1 fake minutes pass one five-minute unit, so 10 becomes 11.
			Tools.AddFakeHours(5.1f / 60);
			PlayerLoop.Run(2);
			Xunit.Assert.Equal(11, ps.energy);
			Xunit.Assert.Empty(PlayerLoop.Exceptions);

			// The next start (a new process, without the fake hours) finds the next unit due 12 minutes ago: units fell due at +0, +5 and +10, and the next is at +15.
			Profile.onAboutToSave += pro =>
			{
				string[] saved = pro.GetString("RegeneratePlayerStats").Split(' ');
				string due = DateTime.Now.AddMinutes(-12).ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
				// The stamp format has a space between date and time, so the stamp fills the first
				// two split fields; Join keeps the four fields after them, and only the stamp is
				// replaced.
				pro.Set("RegeneratePlayerStats", due + " " + string.Join(" ", saved, 2, 4));
			};
			TestGame.Restart();
			PlayerLoop.Run(5);
			// 11 plus three units that fell due 12, 7 and 2 minutes ago = 14.
			Xunit.Assert.Equal(14, PlayerStats.Instance.energy);
			double toNext = (RegeneratePlayerStats.Instance.energyRegen.nextUpdate - Tools.GetCurrentTime()).TotalMinutes;
			// The next unit is due 15 minutes after the stamp, which is 3 minutes from now; the
			// range allows for the time the restart takes.
			Xunit.Assert.InRange(toNext, 2.5, 3.1);
		}
		finally { Tools.hoursAdded = 0; }
	}

	[Fact]
	public void AConsumableBoostHalvesTheConfidenceInterval()
	{
		try
		{
			PlayerStats ps = StartNamedPlayer();
			int before = ps.confidence;
			RegeneratePlayerStats.Instance.confidenceRegen.SetConsumableBoostActive(true);
			// 3.1 fake minutes cover units at 1, 1.5, 2, 2.5 and 3 minutes, five in all.
			Tools.AddFakeHours(3.1f / 60);
			PlayerLoop.Run(10);
			Xunit.Assert.Equal(before + 5, ps.confidence);   // due at 1 minute as before the boost, then every half minute
		}
		finally { Tools.hoursAdded = 0; }
	}

	[Fact]
	public void TheCoinBonusIconCountsDownADayAndCannotBeClickedMeanwhile()
	{
		try
		{
			PlayerStats ps = StartNamedPlayer();
			GameObject go = new GameObject("Coin Bonus");
			BonusIcon icon = go.AddComponent<BonusIcon>();
			icon.countdownText = Child<SpriteText>(go, "Countdown");
			icon.iconRoot = Child<UISprite>(go, "Icon").gameObject;
			BoxCollider button = Child<BoxCollider>(go, "Button");
			// A bonus started now leaves just under 24 hours, so the countdown starts at 23:59 and
			// the button's collider is off.
			ps.StartCoinsBonus(Tools.GetCurrentTime());
			PlayerLoop.Run(1);
			Xunit.Assert.StartsWith("23:59:", icon.countdownText.Text);
			Xunit.Assert.False(button.enabled);

			// 24.01 hours passes the bonus's end: the countdown empties and the button can be
			// clicked again.
			Tools.AddFakeHours(24.01f);
			PlayerLoop.Run(1);
			Xunit.Assert.Equal(string.Empty, icon.countdownText.Text);
			Xunit.Assert.True(button.enabled);
		}
		finally { Tools.hoursAdded = 0; }
	}

	[Fact]
	public void SpendingMoreEnergyThanIsLeftShowsTheRunningLowPopUp()
	{
		PlayerStats ps = StartNamedPlayer();
		new GameObject("RunningLowUI", typeof(RunningLowUI));   // a scene object, found once it has run a frame
		PlayerLoop.Run(2);
		// 25 is more than the 20 held, so the spend fails, the running-low warning is pushed and
		// energy stays at 20.
		Xunit.Assert.False(ps.SpendEnergy(25));
		Xunit.Assert.True(WarningPopUp.Instance.IsPushed());
		WarningPopUp.Instance.SendMessage("OnClickBtn1");   // "not now"
		PlayerLoop.Run(2);
		// "Not now" closes the warning and leaves no popup active.
		Xunit.Assert.False(PopUpManager.Instance.Active());
		Xunit.Assert.Equal(20, ps.energy);
	}

	[Fact]
	public void FreeCashStaysHiddenForThisGameIdAndItsAwardIsKeptUntilOK()
	{
		PlayerStats ps = StartNamedPlayer();
		GameObject button = new GameObject("Button - FreeCash");
		GameObject label = Child(button, "Label");
		button.AddComponent<UIFreeCashButton>();
		Xunit.Assert.False(label.active);   // the native layer's game id is not the one the offer wall runs for

		// The award pays at once (2 + 5 = 7 diamonds) and stays noted in the profile until the
		// warning's OK is pressed, which clears the note.
		UIFreeCashButton.OnAwardFreeCash(5);
		Xunit.Assert.Equal(7, ps.diamonds);
		Xunit.Assert.Equal("5 diamonds", Profile.Instance.GetString("AwardingCashInProgress"));
		WarningPopUp.Instance.SendMessage("OnClickBtn1");   // OK
		PlayerLoop.Run(1);
		Xunit.Assert.Equal(string.Empty, Profile.Instance.GetString("AwardingCashInProgress"));
	}

	[Fact]
	public void TheBonusIconsOpenTheirTabOfThePremiumStore()
	{
		using var servers = new Servers.StoreServer();
		StartNamedPlayer();
		PremiumStoreScript store = NewStoreBesideHUD(servers, out _);
		BonusIcon icon = new GameObject("Energy Bonus").AddComponent<BonusIcon>();
		icon.countdownText = Child<SpriteText>(icon.gameObject, "Countdown");
		icon.bonusType = BonusIcon.BonusType.Energy;

		icon.SendMessage("OnClickIcon");
		PlayerLoop.Run(2);
		Xunit.Assert.True(store.IsPushed());
		// The Energy bonus opens the store on its Energy screen, with the matching title and only
		// energy consumables in the grid.
		Xunit.Assert.Equal((int)PremiumStoreScript.ScreenID.Energy, store.MenuID);
		Xunit.Assert.Equal(LocalizationText.GetText("EXTRA_TEXT_014"), store.Title);
		Xunit.Assert.All(store.gridOfPremiumItems.listConsumables, c => Xunit.Assert.Equal(Consumable.Type.Energy, c.type));
		Xunit.Assert.NotEmpty(store.gridOfPremiumItems.listConsumables);

		// A second click with the coin type switches the open store to its Cash screen without
		// another loop step.
		icon.bonusType = BonusIcon.BonusType.Coins;
		icon.SendMessage("OnClickIcon");
		Xunit.Assert.Equal((int)PremiumStoreScript.ScreenID.Cash, store.MenuID);
		Xunit.Assert.Equal(LocalizationText.GetText("EXTRA_TEXT_012"), store.Title);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void RunningLowOnEnergyOffersTheDrinkOwnedOrElseTheStoresEnergyTab()
	{
		using var servers = new Servers.StoreServer();
		PlayerStats ps = StartNamedPlayer();
		PremiumStoreScript store = NewStoreBesideHUD(servers, out _);
		new GameObject("RunningLowUI", typeof(RunningLowUI));
		PlayerLoop.Run(2);

		// With no drink owned, "get more" leads to the store's Energy tab and marks the store as
		// reached from the running-low warning.
		ps.SpendEnergy(25);
		Xunit.Assert.Equal(LocalizationText.GetText("RUNNINGLOW_WARNING_TEXTENERGY"), WarningPopUp.Instance.txtMessageWithIcon.Text);
		WarningPopUp.Instance.SendMessage("OnClickBtn2");   // get more
		PlayerLoop.Run(2);
		Xunit.Assert.True(store.IsPushed());
		Xunit.Assert.Equal((int)PremiumStoreScript.ScreenID.Energy, store.MenuID);
		Xunit.Assert.True(store.arrivedFromRunningLow);
		store.OnClickBack();
		PlayerLoop.Run(2);

		// Owning one small energy drink changes the warning's text and sends "get more" to the
		// inventory instead of the store.
		ConsumableDatabase.Instance.AddConsumable(ConsumableDatabase.ConsumableID.SmallEnergy, 1);
		BoxCollider back = ConsumableMenuController.Instance.backButton.GetComponent<BoxCollider>();   // the inventory's back button
		ps.SpendEnergy(25);
		Xunit.Assert.Equal(LocalizationText.GetText("EXTRA_TEXT_019"), WarningPopUp.Instance.txtMessageWithIcon.Text);
		WarningPopUp.Instance.SendMessage("OnClickBtn2");   // to the inventory, without its back button
		PlayerLoop.Run(2);
		Xunit.Assert.Same(ConsumableMenuController.Instance, MenuController.currentMenu);
		Xunit.Assert.False(back.enabled);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void TheHUDsCasinoAndVIPStoreButtonsLoadTheirScenes()
	{
		StartNamedPlayer();
		HUDController hud = NewHUD();
		hud.GoToCasino();
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal("Casino", Application.loadedLevelName);

		// The casino load left the earlier HUD behind, so a new one is built before the VIP store
		// button is used.
		hud = NewHUD();
		hud.GoToVIPStore();
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal("Customization", Application.loadedLevelName);   // the VIP store is the dressing scene's store tab
		Xunit.Assert.Equal(UISlidingTab.Tab.PremiumStore, GridOfClothes.tabToLoad);
		Xunit.Assert.True(PlayerStats.Instance.insidePremiumStore);
		Xunit.Assert.True(GridOfClothes.cameFromHudButton);
	}
}
