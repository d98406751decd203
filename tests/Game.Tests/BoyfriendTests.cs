// Boyfriends: the relationship (gifts, happiness, the rival, job bonuses, saving), the boyfriend phone, buying a boyfriend job and the collection (rewards, rows, menu).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

public class BoyfriendTests
{
	static BFManager StartOnTheStreet()
	{
		TestGame.StartFresh();
		// A profile without a created and named character starts over, so the character is made first.
		Profile.Instance.Set("IsCharacterCreated", 1);
		Profile.Instance.Set("Name", "Ann");
		PlayerStats.Instance.SetTutorialStage(PlayerStats.TutorialStage.Completed);
		// What the street level holds for its NPCs (scenes are not written): spawn points, wander spots and the boyfriend's spots.
		PlayerLoop.RegisterScene("LatinQuarter", () =>
		{
			new GameObject("LatinQuarter", typeof(SceneRoot));
			NPCsData data = new GameObject("NPCsData", typeof(NPCsData)).GetComponent<NPCsData>();
			data.spawnPoints = new GameObject("SpawnPoints");
			new GameObject("Point").transform.parent = data.spawnPoints.transform;
			data.boyfriendPointsOfInterest = new GameObject("BoyfriendSpots");
			new GameObject("Spot").transform.parent = data.boyfriendPointsOfInterest.transform;
			data.pointsOfInterestSets = new[] { data.boyfriendPointsOfInterest };
			data.npcsRoot = new GameObject("NPCs");
			new GameObject("StyleBattle", typeof(StyleBattle));
		});
		LoadingScreen.Load("LatinQuarter");
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		return BFManager.Instance;
	}

	static NPCClick.BoyFriendData Boy(BFManager.Job job, int manliness)
	{
		return new NPCClick.BoyFriendData { name = "RANDOMNPCBOY_7", job = job, manliness = manliness, skinToneID = 2, hairColorID = 3, lipColorID = 10, eyeColor = Color.green, clothList = new List<int>() };
	}

	/// <summary>Moves the game clock on (the cheat menu's fake hours) and lets a few frames run.</summary>
	static void Wait(float hours)
	{
		Tools.AddFakeHours(hours);
		PlayerLoop.Run(3);
	}

	[Fact]
	public void ABoyfriendGivesHisJobBonusAndTimedGiftsAndIsKeptAcrossARestart()
	{
		BFManager bf = StartOnTheStreet();
		bf.StartRelationship(Boy(BFManager.Job.Trucker, 40), false);
		Xunit.Assert.Equal(0.1f, PlayerStats.Instance.BFJobCoinsBonus);
		int coins = PlayerStats.Instance.coins;
		try
		{
			Wait(11.9f);
			Xunit.Assert.Equal(coins, PlayerStats.Instance.coins);
			Wait(0.2f);
			// Manliness 40 starts at the first gift: 50 coins (plus the Trucker's coin bonus).
			Xunit.Assert.InRange(PlayerStats.Instance.coins - coins, 50, 55);
			Xunit.Assert.Equal(1, bf.GetNumGiftsGiven());
		}
		finally { Tools.AddFakeHours(-12.1f); }

		TestGame.Restart();
		bf = BFManager.Instance;
		Xunit.Assert.True(bf.GetRelationshipStatus());
		Xunit.Assert.Equal("RANDOMNPCBOY_7", bf.GetNameKey());
		Xunit.Assert.Equal(BFManager.JobCategory.Cars, bf.GetBFJobType());
		Xunit.Assert.Equal(40, bf.GetManliness());
		Xunit.Assert.Equal(1, bf.GetNumGiftsGiven());
		Xunit.Assert.InRange((Tools.GetCurrentTime() - bf.GetDatingTime()).TotalHours, -1, 1);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void DatesSavedUnderAnotherCultureReadBack()
	{
		BFManager bf = StartOnTheStreet();
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			bf.StartRelationship(Boy(BFManager.Job.Chef, 120), false);
			DateTime started = bf.GetDatingTime();
			TestGame.Restart();
			Xunit.Assert.InRange((BFManager.Instance.GetDatingTime() - started).TotalSeconds, -1, 1);
		}
		finally { CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void ABoyfriendOfManlinessFiveHundredGivesAllSixGifts()
	{
		BFManager bf = StartOnTheStreet();
		bf.StartRelationship(Boy(BFManager.Job.Athlete, 500), false);
		float waited = 0;
		try
		{
			for (int i = 0; i < 6; i++)
			{
				bf.AddHappiness(1f);
				Wait(12.1f);
				waited += 12.1f;
			}
		}
		finally { Tools.AddFakeHours(-waited); }
		Xunit.Assert.Equal(6, bf.GetNumGiftsGiven());
		Xunit.Assert.DoesNotContain(PlayerLoop.Exceptions, e => e is ArgumentOutOfRangeException);
	}

	[Fact]
	public void UnhappinessBringsWarningsWherePayingDiamondsKeepsHimAndBreakingUpEndsIt()
	{
		BFManager bf = StartOnTheStreet();
		bf.StartRelationship(Boy(BFManager.Job.Model, 120), false);
		PlayerStats.Instance.AddDiamonds(10);
		int diamonds = PlayerStats.Instance.diamonds;
		bf.AddHappiness(-0.85f);
		Xunit.Assert.True(bf.mFlirtEventHappening);
		PlayerLoop.Run(3);

		// The warning's buttons call BFManager's handlers by name: pay, then the confirmation's Yes.
		bf.SendMessage("OnClickPayForHappiness");
		bf.SendMessage("PayForHappiness");
		Xunit.Assert.Equal(diamonds - 5, PlayerStats.Instance.diamonds);
		Xunit.Assert.Equal(1f, bf.GetHappiness());
		Xunit.Assert.False(bf.mFlirtEventHappening);

		// Without diamonds the payment is refused and happiness stays low.
		PlayerStats.Instance.SpendDiamonds(PlayerStats.Instance.diamonds);
		bf.AddHappiness(-1f);
		bf.SendMessage("PayForHappiness");
		Xunit.Assert.Equal(0f, bf.GetHappiness());

		// The break-up warning's Break up, then its confirmation's Yes.
		PlayerLoop.Run(3);
		bf.SendMessage("OnClickBreakup");
		bf.SendMessage("BreakUp");
		Xunit.Assert.False(bf.GetRelationshipStatus());
	}

	[Fact]
	public void ThePhoneKissesAndSendsGiftsForTheirPrice()
	{
		BFManager bf = StartOnTheStreet();
		bf.StartRelationship(Boy(BFManager.Job.Model, 120), false);
		bf.AddHappiness(-0.7f);
		PlayerStats.Instance.AddCoins(1000);
		PlayerStats.Instance.AddDiamonds(10);
		int coins = PlayerStats.Instance.coins, diamonds = PlayerStats.Instance.diamonds;
		// The phone panel as its prefab holds it: a child per widget and the five manliness stars.
		GameObject prefab = Host.Quests.Screen("GUI/TestBFGUI", typeof(BFGUI));
		BFGUI template = prefab.GetComponent<BFGUI>();
		template.bfNPC.prefab = bf.npcPrefab;
		template.manlinessStars = new GameObject[5];
		template.manlinessStarOutlines = new GameObject[5];
		for (int i = 0; i < 5; i++)
		{
			template.manlinessStars[i] = new GameObject("Star" + i, typeof(UISprite));
			template.manlinessStarOutlines[i] = new GameObject("Outline" + i, typeof(UISprite));
		}
		GameObject phone = UnityEngine.Object.Instantiate(prefab) as GameObject;
		PlayerLoop.Run(2);
		BFGUI gui = phone.GetComponent<BFGUI>();
		gui.Show();

		phone.SendMessage("Kiss");
		Xunit.Assert.Equal(0.4f, bf.GetHappiness(), 3);
		Xunit.Assert.False(bf.CanKiss());
		Confirm(phone, "ShowGiftWarning"); // the gift button asks first; Yes sends
		Xunit.Assert.Equal(coins - 300, PlayerStats.Instance.coins);
		Xunit.Assert.Equal(0.9f, bf.GetHappiness(), 3);
		Xunit.Assert.False(bf.CanGiveCheapGift());
		Confirm(phone, "ShowBigGiftWarning");
		Xunit.Assert.Equal(diamonds - 5, PlayerStats.Instance.diamonds);
		Xunit.Assert.Equal(1f, bf.GetHappiness());

		Confirm(phone, "ShowWarning"); // the break-up button
		Xunit.Assert.False(bf.GetRelationshipStatus());
	}

	/// <summary>Presses a phone button that asks first, then the question's Yes.</summary>
	static void Confirm(GameObject phone, string button)
	{
		phone.SendMessage(button);
		WarningPopUp.Instance.btn2.GetComponent<UIInvokeWhenClicked>().SendMessage("OnClick");
		PlayerLoop.Run(3);
	}

	/// <summary>A row of the collection menu, made from the host's menu prefab as its grid makes them.</summary>
	static BoyfriendRow NewCollectionRow()
	{
		GameObject prefab = ((GameObject)Resources.Load("GUI/BoyfriendCollection")).GetComponentInChildren<GridOfBoyfriends>().prefab;
		return ((GameObject)UnityEngine.Object.Instantiate(prefab)).GetComponent<BoyfriendRow>();
	}

	[Fact]
	public void BuyingABoyfriendJobSpendsItsPriceAndStartsTheRelationship()
	{
		BFManager bf = StartOnTheStreet();
		PlayerStats.Instance.AddDiamonds(30);
		int diamonds = PlayerStats.Instance.diamonds;
		BoyfriendItem item = NewCollectionRow().boyfriendJob1;
		item.SetData(BFManager.Job.Trucker, BFManager.JobCategory.Cars, true, 23);
		Xunit.Assert.Equal(22, item.boyfriendCost);	// one diamond less per player level

		TestGame.TapButton(item, "OnClickUnlock");
		WarningPopUp.Instance.btn2.GetComponent<UIInvokeWhenClicked>().SendMessage("OnClick");	// the confirmation's Yes
		Xunit.Assert.True(PlayerLoop.Run(() => bf.GetRelationshipStatus(), 30));
		Xunit.Assert.Equal(diamonds - 22, PlayerStats.Instance.diamonds);
		Xunit.Assert.Equal(BFManager.JobCategory.Cars, bf.GetBFJobType());
		Xunit.Assert.NotNull(GameObject.Find(bf.GetNameKey()));
		Profile.Instance.Save();
		Xunit.Assert.Equal(1 << (int)BFManager.Job.Trucker, Profile.Instance.GetInt("BFUnlocks") & (1 << (int)BFManager.Job.Trucker));

		// Without enough diamonds nothing is bought.
		bf.EndRelationship(false);
		PlayerStats.Instance.SpendDiamonds(PlayerStats.Instance.diamonds - 21);
		item.SendMessage("BuyBoyfriend");
		PlayerLoop.Run(5);
		Xunit.Assert.False(bf.GetRelationshipStatus());
		Xunit.Assert.Equal(21, PlayerStats.Instance.diamonds);
	}

	[Fact]
	public void DatingTheLastCarsJobGivesTheCategoryRewardWithItsPopupAndTheRowShowsIt()
	{
		BFManager bf = StartOnTheStreet();
		GiftPopUpUI gift = ((GameObject)UnityEngine.Object.Instantiate(Host.Quests.Screen("Tests/GiftPopUp", typeof(GiftPopUpUI)))).GetComponent<GiftPopUpUI>();	// the level's gift popup
		BoyfriendRow row = NewCollectionRow();
		PlayerLoop.Run(1);
		foreach (BFManager.Job job in new[] { BFManager.Job.Trucker, BFManager.Job.StuntRacer, BFManager.Job.Mechanic })
			bf.StartRelationship(Boy(job, 120), false);

		row.SetRowData(BFManager.JobCategory.Cars);
		Xunit.Assert.Equal(new[] { 22, 24, 29, 44 }, new[] { row.boyfriendJob1.boyfriendCost, row.boyfriendJob2.boyfriendCost, row.boyfriendJob3.boyfriendCost, row.boyfriendJob4.boyfriendCost });	// cheapest first, less the level
		Xunit.Assert.Equal(9006, row.clothingItem.itemID);
		Xunit.Assert.Equal("Racing jacket", row.txtClothing.Text);
		Xunit.Assert.False(row.iconPurchased.enabled);

		bf.StartRelationship(Boy(BFManager.Job.BusDriver, 120), false);
		Xunit.Assert.True(PlayerClothes.Instance.HasUnlocked(9006));
		PlayerLoop.Run(2);
		Xunit.Assert.Equal("Collection complete!", gift.txtTitle.Text);
		Xunit.Assert.Equal("You dated every Cars boyfriend.", gift.txtMessage.Text);
		row.UpdateRow();
		Xunit.Assert.True(row.iconPurchased.enabled);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void FightingTheRivalTakesItsConfidenceAndLosingTheBattleEndsTheRelationship()
	{
		BFManager bf = StartOnTheStreet();
		bf.StartRelationship(Boy(BFManager.Job.Model, 120), false);
		bf.AddHappiness(-0.85f);
		PlayerLoop.Run(3);	// the rival girl's warning is up
		int cost = StyleBattle.Instance.styleBattleFlirtingCost;
		PlayerStats.Instance.AddConfidence(-1000);
		PlayerStats.Instance.AddConfidence(cost - 1);

		// The warning's Fight button: not enough confidence, so no battle.
		bf.SendMessage("OnClickFightForBoyfriend");
		Xunit.Assert.Equal(cost - 1, PlayerStats.Instance.confidence);
		Xunit.Assert.Equal(StyleBattle.MiniGameType.None, StyleBattle.Instance.GetCurrentMiniGameType());
		PlayerLoop.Run(1);	// the rival it spawned is gone, and so is the warning's stack entry
		Xunit.Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType(typeof(NPCClick)), n => ((NPCClick)n).npcType == NPCClick.NPCType.StyleBattler);
		object warnings = typeof(BFManager).GetField("mWarningMsgs", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(bf);
		Xunit.Assert.Empty((System.Collections.IEnumerable)warnings);

		PlayerStats.Instance.AddConfidence(1);
		bf.SendMessage("OnClickFightForBoyfriend");
		Xunit.Assert.Equal(0, PlayerStats.Instance.confidence);
		Xunit.Assert.Equal(StyleBattle.MiniGameType.Battle, StyleBattle.Instance.GetCurrentMiniGameType());
		StyleBattle.Instance.EndMiniGame(false);	// the lost battle's results are closed
		Xunit.Assert.False(bf.GetRelationshipStatus());
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void TheCollectionMenuListsARowPerJobCategoryAndBackReturnsToThePurse()
	{
		BFManager bf = StartOnTheStreet();
		// Dating the four Cars jobs gives the category's reward (through the menu, made from the host's prefab).
		foreach (BFManager.Job job in BFManager.GetJobs(BFManager.JobCategory.Cars))
			bf.StartRelationship(Boy(job, 120), false);

		PurseMenuController.Instance.Show();
		TestGame.TapButton(PurseMenuController.Instance, "OnClickBoyfriends");
		BoyfriendCollectionController menu = BoyfriendCollectionController.Instance;
		Xunit.Assert.True(PlayerLoop.Run(() => menu.GetComponentsInChildren<BoyfriendRow>().Length > 0, 300), "no rows");
		BoyfriendRow[] rows = menu.GetComponentsInChildren<BoyfriendRow>();
		Xunit.Assert.Equal(8, rows.Length);
		BoyfriendRow cars = Array.Find(rows, r => r.name == "0 4");	// the fifth category
		Xunit.Assert.Equal("Cars", cars.txtTitle.Text);
		Xunit.Assert.True(cars.iconPurchased.enabled);	// its reward is owned
		Xunit.Assert.False(Array.Find(rows, r => r.name == "0 0").iconPurchased.enabled);	// Movies

		TestGame.TapButton(menu, "OnClickBack");
		Xunit.Assert.False(menu.IsActive());
		Xunit.Assert.True(PurseMenuController.Instance.IsActive());
		Xunit.Assert.Empty(menu.GetComponentsInChildren<BoyfriendRow>(true));
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}
}
