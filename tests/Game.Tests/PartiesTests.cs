// Parties, celebrities, style battles and flirting: the party roster, attending a party, celebrity events and the invitation's style check.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class PartiesTests
{
	/// <summary>A named character past the tutorial (a profile without one starts over), on the given street.</summary>
	static void StartOn(string street)
	{
		// StartFresh resets the game before anything is written, so the three profile and stats
		// settings that follow must come after it; together they make the fresh profile hold a
		// created, named character whose tutorial is marked done.
		TestGame.StartFresh();
		Profile.Instance.Set("IsCharacterCreated", 1);
		Profile.Instance.Set("Name", "Ann");
		PlayerStats.Instance.SetTutorialStage(PlayerStats.TutorialStage.Completed);
		// Load only begins the scene change; RunUntilLoaded then pumps frames until the street is
		// the loaded level and the loading screen reports Ready.
		LoadingScreen.Load(street);
		RunUntilLoaded(street);
	}

	/// <summary>
	/// Internal so other test classes can start from the same point: the player on LatinQuarter
	/// with the district rosters filled, returning the manager that owns those rosters.
	/// </summary>
	internal static EventsManager StartPastTutorial()
	{
		StartOn("LatinQuarter");
		// PopulateEvents is what tops the districts up; StartOn alone leaves them empty, which the
		// listings test relies on when it finds Events_LeMarais empty until the listings are
		// shown.
		EventsManager.Instance.PopulateEvents();
		return EventsManager.Instance;
	}

	/// <summary>What a party level holds (scenes are not written): NPCsData with a spawn point and a wander set, and "NPCs" with the guest prefabs.</summary>
	static void RegisterPartyScenes()
	{
		// The two prefabs are made once, outside the scene callback, so every party scene
		// registered below spawns guests from the same templates; only the male one carries
		// NPCClick, and it is marked as a Boy.
		GameObject female = Host.StartScene.Prefab("Test/FemaleNPC", typeof(NPCMovement), typeof(WearClothes));
		GameObject male = Host.StartScene.Prefab("Test/MaleNPC", typeof(NPCMovement), typeof(NPCClick), typeof(WearClothes));
		male.GetComponent<WearClothes>().clothesIDs = new[] { 26000, 27000 };	// the boy's outfit
		male.GetComponent<NPCClick>().npcType = NPCClick.NPCType.Boy;
		// One builder is registered per party scene name, and the lambda lays out that scene's
		// objects when the scene loads; a restart has to register them again before loading a
		// party scene.
		foreach (var scene in new[] { "WineCellar", "Club", "Banquet", "Park" })
			PlayerLoop.RegisterScene(scene, () =>
			{
				new GameObject(scene, typeof(SceneRoot));
				var data = new GameObject("NPCsData", typeof(NPCsData)).GetComponent<NPCsData>();
				data.spawnPoints = new GameObject("SpawnPoints");
				// One spawn point and one spot under a single wander set are enough for a guest to
				// be placed and given somewhere to walk.
				new GameObject("Point").transform.parent = data.spawnPoints.transform;
				var poi = new GameObject("POI");
				new GameObject("Spot").transform.parent = poi.transform;
				data.pointsOfInterestSets = new[] { poi };
				data.celebritySpawnPoint = new GameObject("CelebritySpawn");
				var npcs = new GameObject("NPCs", typeof(OverridePredefinedNPCs)).GetComponent<OverridePredefinedNPCs>();
				npcs.femaleNPCPrefab = female;
				npcs.maleNPCPrefab = male;
				// Location enum names match the scene names except NightClub, whose scene is Club;
				// Enum.Parse throws for a name with no EventLocation member, so any new scene name
				// here needs a matching enum value. For example, "Banquet" parses to
				// EventLocation.Banquet.
				npcs.location = scene == "Club" ? EventsManager.EventLocation.NightClub : (EventsManager.EventLocation)Enum.Parse(typeof(EventsManager.EventLocation), scene);
			});
	}

	/// <summary>
	/// The inverse of the mapping in RegisterPartyScenes: NightClub gives "Club", and every other
	/// location gives its own enum name.
	/// </summary>
	static string SceneOf(EventsManager.EventLocation location)
	{
		return location == EventsManager.EventLocation.NightClub ? "Club" : location.ToString();
	}

	internal static void RunUntilLoaded(string scene)
	{
		// Fails with a message naming the scene if the level is not loaded and Ready within the
		// limit passed to PlayerLoop.Run; the three extra frames let the newly loaded scene run
		// before the caller inspects it.
		Xunit.Assert.True(PlayerLoop.Run(() => Application.loadedLevelName == scene && LoadingScreen.Instance.GetLoadingStage() == (int)LoadingScreen.Stage.Ready, 5000), "did not reach " + scene);
		PlayerLoop.Run(3);
	}

	[Fact]
	public void RosterIsToppedUpToSixPerDistrictSavedRestoredAndPurged()
	{
		EventsManager em = StartPastTutorial();
		var districts = new[] { em.Events_QuartierLatin, em.Events_AvenueMontaigne, em.Events_LeMarais, em.Events_FaubourgSaintHonore };
		// Each of the four districts is topped up to exactly six events.
		Xunit.Assert.All(districts, d => Xunit.Assert.Equal(6, d.Count));
		// Level 1 reads the first row of GameData/RandomEventsData: Quartier Latin style 6 to 8.
		Xunit.Assert.All(em.Events_QuartierLatin, e => Xunit.Assert.InRange(e.style, 6, 8));
		// A celebrity event can be added only once: the first call returns true, and a repeat for
		// the same celebrity returns false instead of adding a duplicate.
		Xunit.Assert.True(em.AddCelebrityEvent(2));
		Xunit.Assert.False(em.AddCelebrityEvent(2));
		// The celebrity's event is expected at the front of the Avenue Montaigne list, and every
		// value it carries is fixed.
		EventsManager.SocialEvent celeb = em.Events_AvenueMontaigne[0];
		Xunit.Assert.Equal(new object[] { 2, 600, 300, 120, BFManager.JobCategory.Fashion, EventsManager.EventLocation.NightClub, true },
			new object[] { celeb.ID, celeb.XP, celeb.coins, celeb.style, celeb.exclusiveType, celeb.location, celeb.night });
		// IDs are captured per district, in order, so that after the restart the same events can
		// be checked in the same positions.
		var ids = districts.Select(d => d.Select(e => e.ID).ToArray()).ToArray();

		// Restart reloads the game from the saved profile, so em and districts must be fetched
		// again; the old references belong to the previous manager.
		TestGame.Restart();
		em = EventsManager.Instance;
		districts = new[] { em.Events_QuartierLatin, em.Events_AvenueMontaigne, em.Events_LeMarais, em.Events_FaubourgSaintHonore };
		Xunit.Assert.Equal(ids, districts.Select(d => d.Select(e => e.ID).ToArray()).ToArray());
		int randomID = em.Events_LeMarais[0].ID;
		// Each random event is saved under its own profile key, "RndEvent" followed by its ID.
		Xunit.Assert.False(string.IsNullOrEmpty(Profile.Instance.GetString("RndEvent" + randomID)));

		// Purging removes every random event from these same lists, along with its saved key, but
		// keeps the celebrity event, so ID 2 is the only one left.
		em.PurgeRandomEvents();
		Xunit.Assert.Equal(new[] { 2 }, districts.SelectMany(d => d).Select(e => e.ID).ToArray());
		Xunit.Assert.True(string.IsNullOrEmpty(Profile.Instance.GetString("RndEvent" + randomID)));
		// PlayerLoop.Exceptions gathers errors raised during pumped frames; asserting it empty
		// catches failures that would never be thrown back to this method.
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void PartyIsAttendedWonAndResumedWithItsGuestsAfterARestart()
	{
		EventsManager em = StartPastTutorial();
		RegisterPartyScenes();
		EventsManager.SocialEvent party = em.Events_LeMarais[0];
		// Starting takes the event out of the roster, so FindEvent no longer returns it, makes it
		// mActiveEvent and activates its quest, all before the party scene has loaded.
		em.StartEvent(party.ID);
		Xunit.Assert.Same(party, em.mActiveEvent);
		Xunit.Assert.Null(em.FindEvent(party.ID));
		Xunit.Assert.True(PlayerQuests.Instance.IsQuestActive(em.mEventQuest.ID));
		RunUntilLoaded(SceneOf(party.location));
		// Guests are generated for this party and spawned under their own names, so each name in
		// randomNPCs has to be found as an object in the loaded scene.
		var guests = party.randomNPCs.Select(n => n.name).ToArray();
		Xunit.Assert.NotEmpty(guests);
		Xunit.Assert.All(guests, g => Xunit.Assert.NotNull(GameObject.Find(g)));
		// One win leaves battlesLeftToComplete at 2, so a party here begins with three battles to
		// win (3 − 1 = 2).
		em.UpdateActiveEventWithBattleWon();
		Xunit.Assert.Equal(2, party.battlesLeftToComplete);

		// After the restart the scenes are registered again and the party scene is loaded by hand;
		// the manager then restores the active event, its remaining battles and the same guest
		// names from the save.
		TestGame.Restart();
		RegisterPartyScenes();
		LoadingScreen.Load(SceneOf(party.location));
		RunUntilLoaded(SceneOf(party.location));
		em = EventsManager.Instance;
		Xunit.Assert.Equal(party.ID, em.mActiveEvent.ID);
		Xunit.Assert.Equal(2, em.mActiveEvent.battlesLeftToComplete);
		Xunit.Assert.Equal(guests, em.mActiveEvent.randomNPCs.Select(n => n.name).ToArray());
		Xunit.Assert.All(guests, g => Xunit.Assert.NotNull(GameObject.Find(g)));

		// Winning the last two battles completes the party; leaving clears its save.
		em.UpdateActiveEventWithBattleWon();
		// The two further wins take battlesLeftToComplete from 2 to 0.
		em.UpdateActiveEventWithBattleWon();
		Xunit.Assert.Equal(0, em.mActiveEvent.battlesLeftToComplete);
		// EndEvent(false) clears mActiveEvent and empties the saved "currentEvent" string.
		em.EndEvent(false);
		Xunit.Assert.Null(em.mActiveEvent);
		Xunit.Assert.Equal(string.Empty, Profile.Instance.GetString("currentEvent"));
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void SavedPartyTimeCountsEachSpanOnce()
	{
		EventsManager em = StartPastTutorial();
		RegisterPartyScenes();
		EventsManager.SocialEvent party = em.Events_QuartierLatin[0];
		em.StartEvent(party.ID);
		// Moving startTime back 100 seconds makes the party look 100 seconds old. Saving twice
		// shows that each span is counted once: if the second save added the span again, the
		// stored value would be about 200 rather than 100 to 105.
		party.startTime = party.startTime.AddSeconds(-100);
		Profile.Instance.Save();
		Profile.Instance.Save();
		// The saved "currentEvent" value is a comma-separated record, and the field at index 28
		// holds the elapsed seconds checked by the range.
		int saved = int.Parse(Profile.Instance.GetString("currentEvent").Split(',')[28]);
		Xunit.Assert.InRange(saved, 100, 105);
	}

	[Fact]
	public void WinningTheCelebrityBattleCompletesHerAndUnlocksHerGift()
	{
		EventsManager em = StartPastTutorial();
		RegisterPartyScenes();
		CelebrityEvent task = null;
		PlayerLoop.Build(() =>
		{
			// The task counts style battle wins toward event 1, which the next assertion confirms
			// is the first Quartier Latin event; with quantity 1, a single counted win completes
			// it.
			task = new GameObject("CelebrityQuest", typeof(CelebrityEvent)).GetComponent<CelebrityEvent>();
			task.eventID = 1;
			task.quantity = 1;
		});
		Xunit.Assert.Equal(1, em.Events_QuartierLatin[0].ID);
		// The quest is built by hand with only the text keys it needs, so it can be passed to the
		// task directly.
		var quest = new Quest { ID = 500, task = task, titleKey = "QUEST_CELEBRITY", shortDescriptionKey = "QUEST_CELEBRITY_SHORT", longDescriptionKey = "QUEST_CELEBRITY_LONG", completionTextKey = "QUEST_CELEBRITY_DONE", introDescriptionKey = "QUEST_CELEBRITY_INTRO" };
		PlayerLoop.Run(2);

		// A win reported while no party is active is ignored.
		task.UpdateStyleBattlesWon(quest);
		Xunit.Assert.False(task.complete);	// no active party: the win does not count
		// Event 1 is held in the Banquet scene, so that is the level to wait for.
		em.StartEvent(1);
		RunUntilLoaded("Banquet");
		// The gift popup is created, and a frame is run, before the win is reported, because
		// completing the celebrity unlocks her gift.
		new GameObject("GiftPopUp", typeof(GiftPopUpUI));	// the level's gift popup
		PlayerLoop.Run(1);
		task.UpdateStyleBattlesWon(quest);

		// The counted win completes the task, marks celebrity 1 as unlocked and completed, and
		// unlocks the clothing item named by her giftID.
		Xunit.Assert.True(task.complete);
		Xunit.Assert.True(em.IsCelebrityUnlocked(1));
		Xunit.Assert.Contains("1", em.completedCelebs);
		int gift = em.Celebrities.First(c => c.ID == 1).giftID;
		Xunit.Assert.True(PlayerClothes.Instance.HasUnlocked(gift));
		// Saving writes the two achievement counters and completedCelebs as a comma-terminated
		// list of IDs, which is "1," for a single celebrity.
		Profile.Instance.Save();
		Xunit.Assert.Equal(1, Profile.Instance.GetInt("ACFriendsHighPlaces"));
		Xunit.Assert.Equal(1, Profile.Instance.GetInt("ACLifeOfParty"));
		Xunit.Assert.Equal("1,", Profile.Instance.GetString("completedCelebs"));
	}

	[Fact]
	public void TheInvitationChecksTheOutfitsRunningStyleSumAndGoesToTheParty()
	{
		EventsManager em = StartPastTutorial();
		RegisterPartyScenes();
		// The player is already at a party.
		EventsManager.SocialEvent current = em.Events_LeMarais[0];
		em.StartEvent(current.ID);
		RunUntilLoaded(SceneOf(current.location));
		Quest currentQuest = em.mEventQuest;
		// What the level holds: the GUI root that the invitation goes under.
		GameObject ui = new GameObject("PlayerUI");
		new GameObject("EZScreenCenter").transform.parent = ui.transform;
		Clothing outfit = PlayerClothes.Instance.clothing;
		// The starting outfit must have a casual score above zero; otherwise formal alone would
		// already meet the requirement.
		Xunit.Assert.True(outfit.casual > 0);

		// Formal alone falls short; formal and casual together reach the requirement.
		EventsManager.SocialEvent party = em.Events_AvenueMontaigne[0];
		// Clearing night, followers and exclusivity leaves style as the only requirement. With
		// formal and casual both asked for, the player's style is the sum of those two outfit
		// scores: formal 3 and casual 5 give 8, which exactly meets a requirement of 8.
		party.formal = party.casual = true;
		party.night = false;
		party.following = 0;
		party.exclusiveType = BFManager.JobCategory.None;
		party.style = outfit.formal + outfit.casual;
		GetDressed popup = GetDressed.Instance;
		// DisplayEvent fills the invitation, and two frames are run before the button states are
		// read.
		popup.DisplayEvent(party);
		PlayerLoop.Run(2);
		Xunit.Assert.True(popup.btnGoToParty.active);
		Xunit.Assert.False(popup.btnNotEnough.active);
		// The box shows the party's name, what to do there, and the style asked and reached.
		Xunit.Assert.NotEqual(party.eventNameKey, party.GetLocalizedEventName());
		// The player's style is shown after a "[#000000]" markup prefix, and the requirement as
		// the bare number.
		Xunit.Assert.Equal(new[] { party.GetLocalizedEventName(), "[#000000]" + party.style, party.style.ToString() },
			new[] { popup.bannerText.Text, popup.txtPlayerStyle.Text, popup.txtRequiredStyle.Text });
		Xunit.Assert.Equal("Win the style battles at the party", popup.objectiveText.Text); // a random party

		// One point above the sum hides the go button and shows "not enough", so the check passes
		// only when the player's style is at least the requirement.
		party.style++;
		popup.DisplayEvent(party);
		PlayerLoop.Run(2);
		Xunit.Assert.False(popup.btnGoToParty.active);
		Xunit.Assert.True(popup.btnNotEnough.active);

		// Going asks first, and the warning's OK leaves the current party for this one.
		party.style--;
		// With the requirement met again, tapping go while another party is active only asks; the
		// current party stays active until the warning's OK arrives as OnClickLeaveEvent on the
		// manager.
		popup.DisplayEvent(party);
		TestGame.TapButton(popup, "btnGoToParty");
		Xunit.Assert.Same(current, em.mActiveEvent);
		em.SendMessage("OnClickLeaveEvent");
		// The OK ends the current party's quest, makes the new party active and loads its scene.
		Xunit.Assert.Same(party, em.mActiveEvent);
		Xunit.Assert.False(PlayerQuests.Instance.IsQuestActive(currentQuest.ID));
		RunUntilLoaded(SceneOf(party.location));
	}

	[Fact]
	public void TheListingsShowTheDistrictsPartiesAndARowOpensItsInvitation()
	{
		// StartOn skips PopulateEvents, so the district rosters start empty here.
		StartOn("LatinQuarter");
		// What the level holds: the menu and GUI roots.
		new GameObject("New Menu");
		GameObject ui = new GameObject("PlayerUI");
		new GameObject("EZScreenCenter").transform.parent = ui.transform;
		EventsManager em = EventsManager.Instance;
		Xunit.Assert.Empty(em.Events_LeMarais);

		EventListingsController listings = EventListingsController.Instance;
		// Showing the listings fills the rosters by itself, topping Le Marais up to six.
		listings.Show();
		Xunit.Assert.Equal(6, em.Events_LeMarais.Count);
		// radiobuttons is indexed by the EventListTab value.
		EventListTabBtn tab = (EventListTabBtn)listings.radiobuttons[(int)EventListingsController.EventListTab.LeMarais];
		tab.OnClick();
		Xunit.Assert.Equal(EventListingsController.EventListTab.LeMarais, listings.tab);
		Xunit.Assert.Same(tab, listings.selectedRadioBtn);

		// A listing row made from the grid's row prefab.
		EventItem row = (UnityEngine.Object.Instantiate(listings.grid.prefab) as GameObject).GetComponent<EventItem>();
		row.SetEventData(em.Events_LeMarais[2]);
		// Tapping a row's action button opens the invitation on that row's event.
		TestGame.TapButton(row, "actionButton");
		Xunit.Assert.Same(em.Events_LeMarais[2], GetDressed.Instance.CurrentEvent());
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void TheListingsOpenedOnTheRunwayShowTheRunwayPanelAndAPartyTabBringsTheListBack()
	{
		StartOn("LatinQuarter");
		new GameObject("New Menu");
		EventListingsController listings = EventListingsController.Instance;
		// Opened on the runway, the Runway tab and its button are selected, and the runway panel
		// is shown in place of the scroll list; the rosters are still topped up to six.
		listings.DisplayRunway();
		PlayerLoop.Run(30);
		Xunit.Assert.Equal(EventListingsController.EventListTab.Runway, listings.tab);
		Xunit.Assert.Equal(new[] { false, true }, new[] { listings.quartierLatinButton.selected, listings.runwayButton.selected });
		Xunit.Assert.Equal(new[] { true, false }, new[] { listings.runwayPanel.active, listings.scrollList.active });
		Xunit.Assert.Equal(6, EventsManager.Instance.Events_QuartierLatin.Count);

		// Switching to a party tab swaps the panels back and fills the scroll list with one
		// EventItem per event, six here.
		listings.quartierLatinButton.OnClick();
		PlayerLoop.Run(30);
		Xunit.Assert.Equal(new[] { false, true }, new[] { listings.runwayPanel.active, listings.scrollList.active });
		Xunit.Assert.Equal(6, listings.scrollList.GetComponentsInChildren<EventItem>().Length);	// a row per party
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void AFriendsShowdownWonPaysTheBattleRewardsAndALostOnePaysNothing()
	{
		StartPastTutorial();
		new GameObject("StyleBattle", typeof(StyleBattle));	// the level's battle object
		PlayerLoop.Run(2);
		PlayerStats stats = PlayerStats.Instance;
		// Baselines are taken before the result so that the payout can be checked as a difference.
		int coins = stats.coins, diamonds = stats.diamonds, xp = stats.currentXP;

		// A won showdown pays the three battle rewards at once and opens the result screen, with
		// the opponent's name in its text.
		ShowDownResultUI.OnShowShowdownResult(true, "Zoe");
		ShowDownResultUI ui = ShowDownResultUI.Instance;
		Xunit.Assert.True(ShowDownResultUI.IsShown());
		Xunit.Assert.Equal(new[] { coins + StyleBattle.cashReward, diamonds + StyleBattle.diamondReward, xp + StyleBattle.xpReward }, new[] { stats.coins, stats.diamonds, stats.currentXP });
		Xunit.Assert.Equal(new[] { "You won the showdown!", "You beat Zoe!", StyleBattle.cashReward.ToString() }, new[] { ui.title1completed.Text, ui.completionTextCompleted.Text, ui.coinRewardCompleted.Text });
		TestGame.TapButton(ui, "OK");
		Xunit.Assert.False(ShowDownResultUI.IsShown());

		// A loss reuses the same screen instance, pays nothing (coins stay at the post-win total)
		// and shows the lose buttons in place of the win buttons.
		ShowDownResultUI.OnShowShowdownResult(false, "Zoe");
		Xunit.Assert.Equal(coins + StyleBattle.cashReward, stats.coins);
		Xunit.Assert.Equal("Zoe won this time.", ui.completionTextCompleted.Text);
		Xunit.Assert.Equal("You lose!", ui.title1completed.Text);
		Xunit.Assert.Equal(new[] { false, true }, new[] { ui.winButtons.active, ui.loseButtons.active });
	}

	[Fact]
	public void TheStreetFillsWithWanderingNPCsAndOneSuperBattlerOnceTheFirstQuestIsDone()
	{
		StartOn("LatinQuarter");
		// Marking quest 1 as done is the condition named for the street's one super battler.
		PlayerQuests.Instance.questsCompleted.Add(1);
		GameObject female = Host.StartScene.Prefab("Test/StreetGirl", typeof(NPCMovement), typeof(WearClothes));
		// The male template dresses from WearRandomBoyClothesSets rather than from a fixed outfit.
		GameObject male = Host.StartScene.Prefab("Test/StreetBoy", typeof(NPCMovement), typeof(NPCClick), typeof(WearRandomBoyClothesSets));
		male.GetComponent<NPCClick>().npcType = NPCClick.NPCType.Boy;
		// What the street level holds: its NPC data and the spawner with the NPC prefabs.
		PlayerLoop.RegisterScene("LeMarais", () =>
		{
			new GameObject("LeMarais", typeof(SceneRoot));
			NPCsData data = new GameObject("NPCsData", typeof(NPCsData)).GetComponent<NPCsData>();
			data.spawnPoints = new GameObject("SpawnPoints");
			new GameObject("Point").transform.parent = data.spawnPoints.transform;
			data.pointsOfInterestSets = new[] { new GameObject("POI") };
			new GameObject("Spot").transform.parent = data.pointsOfInterestSets[0].transform;
			SpawnStreetNPCs spawner = new GameObject("Spawner", typeof(SpawnStreetNPCs)).GetComponent<SpawnStreetNPCs>();
			spawner.femaleNPCPrefab = female;
			spawner.maleNPCPrefab = male;
			spawner.region = EventsManager.Region.LeMarais;
		});
		LoadingScreen.Load("LeMarais");
		RunUntilLoaded("LeMarais");

		// Among the spawned NPCs that carry NPCClick there must be at least one style battler, at
		// least one boy and exactly one super battler, and every one of them must have a wander
		// set.
		NPCClick[] npcs = UnityEngine.Object.FindObjectsOfType(typeof(NPCClick)).Cast<NPCClick>().ToArray();
		Xunit.Assert.Contains(npcs, n => n.npcType == NPCClick.NPCType.StyleBattler);
		Xunit.Assert.Contains(npcs, n => n.npcType == NPCClick.NPCType.Boy);
		Xunit.Assert.Single(npcs, n => n.stats.superBattler);
		Xunit.Assert.All(npcs, n => Xunit.Assert.NotNull(n.GetComponent<NPCMovement>().pointsOfInterest));
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void GuestsAskedForBeforeThePlayersStatsExistAreNoneAndTheGameGoesOn()
	{
		StartOn("LatinQuarter");
		// PlayerStats is destroyed before guests are generated, so generation runs with no player
		// stats.
		UnityEngine.Object.DestroyImmediate(PlayerStats.Instance);
		EventsManager.SocialEvent party = new EventsManager.SocialEvent();
		// Generation runs on a worker thread and is waited on for at most 5000 ms, so a hang fails
		// the check instead of blocking the run; the party is expected to end with no guests.
		var generating = System.Threading.Tasks.Task.Run(() => RandomEventsGenData.Instance.GenerateRandomNPCsEvent(party));
		Xunit.Assert.True(generating.Wait(5000), "the generation never returned");
		Xunit.Assert.Empty(party.randomNPCs);
	}

	/// <summary>What a street level holds for a style battle (scenes are not written): its environment and battle spot art,
	/// path finding, the main camera, the battle object, the battle screen, the NPC popup and one NPC standing there.</summary>
	internal static GameObject BattleStreet(NPCClick.NPCType type)
	{
		Host.StartScene.Prefab("Environments/LatinQuarter/BattleBackground");
		Host.StartScene.Prefab("Environments/LatinQuarter/Environment");
		GameObject battleUI = Host.Quests.Screen("GUI/TestStyleBattleUI", typeof(StyleBattleUIController));
		GameObject popup = Host.Quests.Screen("GUI/TestNPCPopUp", typeof(NPCPopUp));
		GameObject npcUI = Host.Quests.Screen("GUI/TestNPCUI", typeof(NPC_UIController));
		// Their labels and icons: each widget of the two screens carries its text; the icon widgets are drawn on the screen itself.
		foreach (Component screen in new Component[] { battleUI.GetComponent<StyleBattleUIController>(), popup.GetComponent<NPCPopUp>() })
			foreach (var f in screen.GetType().GetFields())
			{
				if (f.FieldType == typeof(UIWidget) && f.GetValue(screen) as UIWidget == null)
					f.SetValue(screen, screen.GetComponent<UISprite>() ?? screen.gameObject.AddComponent<UISprite>());
				object v = f.GetValue(screen);
				// The `c &&` test uses Unity's bool conversion, so a destroyed component is
				// treated as null and skipped.
				GameObject g = v is GameObject go ? go : v is Component c && c ? c.gameObject : null;
				if (g && !g.GetComponent<SpriteText>()) g.AddComponent<SpriteText>();
			}
		// npc is assigned inside the scene callback, so it is set only once LatinQuarter has
		// loaded; it is returned after RunUntilLoaded.
		GameObject npc = null;
		PlayerLoop.RegisterScene("LatinQuarter", () =>
		{
			new GameObject("LatinQuarter", typeof(SceneRoot));
			new GameObject("Environment", typeof(EnvironmentLevel)).GetComponent<EnvironmentLevel>().environmentRoot = new GameObject("EnvironmentRoot");
			new GameObject("PathFinding", typeof(PathFinding)).GetComponent<PathFinding>().walkableArea = new Rect(-100, -100, 200, 200);
			new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
			GameObject battle = new GameObject("StyleBattle", typeof(StyleBattle), typeof(AudioSource));
			battle.GetComponent<StyleBattle>().sourceBGM = battle.GetComponent<AudioSource>();
			battle.GetComponent<StyleBattle>().girlFlirtingSoundsString = new System.Collections.Generic.List<string> { "sfx_flirt_girl" };
			UnityEngine.Object.Instantiate(battleUI);
			NPCPopUp shownPopup = (UnityEngine.Object.Instantiate(popup) as GameObject).GetComponent<NPCPopUp>();
			shownPopup.manlinessStars = Enumerable.Range(0, 5).Select(i => new GameObject("Star" + i, typeof(UISprite))).ToArray();
			UnityEngine.Object.Instantiate(npcUI);
			// The NPC's name depends on its type; the flirting check expects the boyfriend's name
			// key to equal this GameObject name.
			npc = new GameObject(type == NPCClick.NPCType.Boy ? "RANDOMNPCBOY_3" : "RANDOMNPCGIRL_3", typeof(NPCClick), typeof(NPCMovement), typeof(WearClothes), typeof(BoxCollider));
			NPCClick click = npc.GetComponent<NPCClick>();
			click.npcType = type;
			// Level 1, style 1 and confidence 50 make a weak opponent by default; callers
			// overwrite stats to tune a fight.
			click.stats = new NPCClick.NPCData { level = 1, style = 1, confidence = 50 };
			click.manlinessScore = 60;
			// The Chef job is what the flirting check later expects to become the Food job
			// category.
			click.npcJob = BFManager.Job.Chef;
		});
		LoadingScreen.Load("LatinQuarter");
		RunUntilLoaded("LatinQuarter");
		// Confidence is added after the scene loads, so the battle's flirting cost can be paid.
		PlayerStats.Instance.AddConfidence(100);
		return npc;
	}

	[Fact]
	public void ABattleStartedFromTheNPCPopupSpendsConfidenceAndAWinPaysAndRemovesTheNPC()
	{
		StartPastTutorial();
		GameObject npc = BattleStreet(NPCClick.NPCType.StyleBattler);
		PlayerStats stats = PlayerStats.Instance;
		int confidence = stats.confidence, coins = stats.coins, xp = stats.currentXP, diamonds = stats.diamonds;

		// The tap opens the NPC popup, and its ActionButton starts the battle, taking the flirting
		// cost from confidence at once.
		npc.SendMessage("EmulatedOnMouseTap");
		NPCPopUp.Instance.SendMessage("ActionButton");
		Xunit.Assert.Equal(confidence - StyleBattle.Instance.styleBattleFlirtingCost, stats.confidence);
		Xunit.Assert.True(PlayerLoop.Run(() => StyleBattle.Instance.StyleBattleModeActive(), 30));
		// Style poses on each of the player's turns until the results show.
		for (int turn = 0; turn < 10; turn++)
		{
			StyleBattleUIController.Instance.SendMessage("Button1");
			PlayerLoop.Run(150);
		}
		StyleBattleUIController.Instance.SendMessage("OnClickExitResults");
		PlayerLoop.Run(30);

		// Once the results are closed, battle mode ends, the three rewards are paid and the NPC
		// object is destroyed, so Unity's bool conversion reads false.
		Xunit.Assert.False(StyleBattle.Instance.StyleBattleModeActive());
		Xunit.Assert.Equal(new[] { coins + StyleBattle.cashReward, xp + StyleBattle.xpReward, diamonds + StyleBattle.diamondReward }, new[] { stats.coins, stats.currentXP, stats.diamonds });
		Xunit.Assert.False(npc);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void AFlirtWonWithInsiderInfoMakesTheBoyHerBoyfriend()
	{
		StartPastTutorial();
		GameObject boy = BattleStreet(NPCClick.NPCType.Boy);
		// Five diamonds cover up to five turns of insider info, at one diamond per turn.
		PlayerStats.Instance.AddDiamonds(5);
		int diamonds = PlayerStats.Instance.diamonds;

		boy.SendMessage("EmulatedOnMouseTap");
		NPCPopUp.Instance.SendMessage("ActionButton");
		// Tapping a Boy starts the flirting minigame rather than a style battle.
		Xunit.Assert.True(PlayerLoop.Run(() => StyleBattle.Instance.currentMiniGameType == StyleBattle.MiniGameType.Flirting, 30));
		PlayerLoop.Run(10);
		// Insider info: the topic popup's Yes calls UseInsiderInfo by name; one diamond a turn.
		for (int turn = 0; turn < 5 && !BFManager.Instance.GetRelationshipStatus(); turn++)
		{
			StyleBattleUIController.Instance.SendMessage("FlirtInsiderInfo");
			StyleBattleUIController.Instance.SendMessage("UseInsiderInfo");
			PlayerLoop.Run(150);
		}
		Xunit.Assert.True(BFManager.Instance.GetRelationshipStatus());
		Xunit.Assert.InRange(diamonds - PlayerStats.Instance.diamonds, 1, 5);
		StyleBattleUIController.Instance.SendMessage("OnClickExitResults");
		PlayerLoop.Run(30);

		// The boy becomes her boyfriend: his name key is the GameObject name, his Chef job maps to
		// the Food category, which gives a 0.1 job XP bonus, and his NPC type becomes Boyfriend.
		Xunit.Assert.Equal("RANDOMNPCBOY_3", BFManager.Instance.GetNameKey());
		Xunit.Assert.Equal(BFManager.JobCategory.Food, BFManager.Instance.GetBFJobType());
		Xunit.Assert.Equal(0.1f, PlayerStats.Instance.BFJobXPBonus);
		Xunit.Assert.Equal(NPCClick.NPCType.Boyfriend, boy.GetComponent<NPCClick>().npcType);
		Xunit.Assert.False(StyleBattle.Instance.StyleBattleModeActive());
	}

	/// <summary>Taps the NPC, picks the popup's battle action and waits for the player's first turn.</summary>
	internal static StyleBattle StartBattle(GameObject npc)
	{
		// The call fails if the player's turn does not arrive.
		npc.SendMessage("EmulatedOnMouseTap");
		NPCPopUp.Instance.SendMessage("ActionButton");
		Xunit.Assert.True(PlayersTurn());
		return StyleBattle.Instance;
	}

	internal static bool PlayersTurn()
	{
		// Waits up to 500 for the PlayerTurn state and returns false on timeout, so callers can
		// assert on it.
		return PlayerLoop.Run(() => StyleBattle.Instance.GetCurrentBattleState() == StyleBattle.BattleGameState.PlayerTurn, 500);
	}

	/// <summary>The number a damage icon floats over a battler: negative for a hit, positive for a heal.</summary>
	static int Floated(GameObject icon)
	{
		// int.Parse throws on empty text, so this reads only icons that have floated a number; a
		// hit of 12 reads as -12.
		return int.Parse(icon.GetComponent<SpriteText>().Text);
	}

	[Fact]
	public void TheSpecialMovesHitByTheirPowerUseTheirStockOrOfferToBuyIt()
	{
		StartPastTutorial();
		GameObject npc = BattleStreet(NPCClick.NPCType.StyleBattler);
		PlayerStats stats = PlayerStats.Instance;
		// One nasty gossip and one motivation in stock, no bad hair day and 100 coins let each
		// special move's stock path, and its buy path, be checked.
		stats.nastyGossip = 1;
		stats.motivation = 1;
		stats.badHairDay = 0;
		stats.coins = 100;
		// Her level and outfit style against the NPC's: a ratio from 1 to 1.5, so that no single move but the last knocks the NPC out.
		float player = stats.level + PlayerClothes.Instance.CalculateStyleScore();
		int npcPower = (int)Math.Ceiling(player / 1.5f);
		npc.GetComponent<NPCClick>().stats = new NPCClick.NPCData { level = 1, style = npcPower - 1, confidence = 50 };
		float ratio = player / npcPower;
		StyleBattle battle = StartBattle(npc);
		StyleBattleUIController ui = StyleBattleUIController.Instance;
		// A move of power p is expected to land between 7.5·ratio·p and 12.5·ratio·p, floated as
		// negatives, so hit gives the [low, high] bounds for InRange: at ratio 1.5 and power 3,
		// this is −56 to −33.
		Func<float, int[]> hit = power => new[] { -(int)(12.5f * ratio * power), -(int)(7.5f * ratio * power) };

		// A fashion tip does nothing but spends the turn; the NPC hits back.
		ui.SendMessage("Button4");
		// The tip moves straight to Animating and floats nothing over the NPC.
		Xunit.Assert.Equal(StyleBattle.BattleGameState.Animating, battle.GetCurrentBattleState());
		Xunit.Assert.Equal("", ui.rightDamageIconRoot.GetComponent<SpriteText>().Text);
		Xunit.Assert.True(PlayersTurn());
		int taken = -Floated(ui.leftDamageIconRoot);
		// The NPC's return hit is scaled by 1/ratio: at ratio 1.5 it lies between 5 and 8.
		Xunit.Assert.InRange(taken, (int)(7.5f / ratio), (int)(12.5f / ratio));
		// Boyfriend motivation heals her back to full.
		ui.SendMessage("Button5");
		// Motivation is used up, and the heal floated over the player equals exactly the damage
		// she took.
		Xunit.Assert.Equal(new[] { 0, taken }, new[] { stats.motivation, Floated(ui.leftDamageIconRoot) });
		Xunit.Assert.True(PlayersTurn());

		// Without a bad hair day in stock the move offers to buy one (45 coins at level 1) and keeps her turn; buying uses it at once.
		ui.SendMessage("Button3");
		// With none in stock, the move offers to buy one, keeps the turn and charges nothing until
		// Yes.
		Xunit.Assert.Equal(StyleBattle.BattleGameState.PlayerTurn, battle.GetCurrentBattleState());
		Xunit.Assert.Equal(100, stats.coins);
		WarningPopUp.Instance.SendMessage("OnClickBtn2");	// Yes: its action runs on the next frame
		PlayerLoop.Run(1);
		// Buying costs 45 coins (100 → 55), and the item is used at once, leaving the stock at 0;
		// the hit is checked at power 1.5.
		Xunit.Assert.Equal(new[] { 55, 0 }, new[] { stats.coins, stats.badHairDay });
		Xunit.Assert.InRange(Floated(ui.rightDamageIconRoot), hit(1.5f)[0], hit(1.5f)[1]);
		Xunit.Assert.True(PlayersTurn());

		// Nasty gossip hits three times as hard as a pose and knocks her out.
		ui.SendMessage("Button2");
		Xunit.Assert.Equal(0, stats.nastyGossip);
		// Gossip at power 3 uses the last of its stock and finishes the NPC, so the battle reaches
		// Results.
		Xunit.Assert.InRange(Floated(ui.rightDamageIconRoot), hit(3)[0], hit(3)[1]);
		Xunit.Assert.True(PlayerLoop.Run(() => battle.GetCurrentBattleState() == StyleBattle.BattleGameState.Results, 500));
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void ALostBattleCanBeRematchedForConfidenceAndAutoWinCostsADiamond()
	{
		StartPastTutorial();
		GameObject npc = BattleStreet(NPCClick.NPCType.StyleBattler);
		// Level 1000 makes a single NPC pose end the fight, so one Button1 leads straight to a
		// loss.
		npc.GetComponent<NPCClick>().stats.level = 1000;	// one pose of hers knocks the player out
		PlayerStats stats = PlayerStats.Instance;
		stats.diamonds = 0;
		StyleBattle battle = StartBattle(npc);
		StyleBattleUIController ui = StyleBattleUIController.Instance;

		// Auto-win with zero diamonds is refused, and the turn stays with the player.
		ui.ButtonAutoWin();	// no diamond: refused
		Xunit.Assert.Equal(StyleBattle.BattleGameState.PlayerTurn, battle.GetCurrentBattleState());
		ui.SendMessage("Button1");
		Xunit.Assert.True(PlayerLoop.Run(() => battle.GetCurrentBattleState() == StyleBattle.BattleGameState.Results, 500));
		Xunit.Assert.True(ui.tryAgainButton.active);

		// Too little confidence: the rematch is refused and the results stay.
		stats.SpendConfidence(stats.confidence - 10);
		ui.Rematch();
		Xunit.Assert.Equal(StyleBattle.BattleGameState.Results, battle.GetCurrentBattleState());
		stats.AddConfidence(30);
		int coins = stats.coins, xp = stats.currentXP;
		// At 40 confidence the rematch goes through and leaves 10, so a rematch costs 30 (40 − 30
		// = 10).
		ui.Rematch();
		Xunit.Assert.Equal(10, stats.confidence);
		Xunit.Assert.True(PlayersTurn());

		stats.AddDiamonds(1);
		// One diamond buys an auto-win, which jumps straight to Results and spends it; since the
		// balance started at 0, diamonds end at exactly diamondReward once the results are closed.
		ui.ButtonAutoWin();
		Xunit.Assert.Equal(StyleBattle.BattleGameState.Results, battle.GetCurrentBattleState());
		Xunit.Assert.Equal(0, stats.diamonds);
		PlayerLoop.Run(30);
		ui.SendMessage("OnClickExitResults");
		Xunit.Assert.Equal(new[] { coins + StyleBattle.cashReward, xp + StyleBattle.xpReward, StyleBattle.diamondReward }, new[] { stats.coins, stats.currentXP, stats.diamonds });
		Xunit.Assert.False(npc);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void GetDressedOpensTheClosetOnTheDressCodeWhichItsBoxShowsAndTheInvitationComesBack()
	{
		EventsManager em = StartPastTutorial();
		// The GUI root that the invitation waits under while she dresses: the HUD's, which the level loads spare.
		GameObject playerUI = new GameObject("PlayerUI");
		playerUI.transform.parent = new GameObject("HUD").transform;
		new GameObject("EZScreenCenter").transform.parent = playerUI.transform;
		// What the closet level holds: the dress-code box with its three style icons and the number, and the shop button.
		PreEventRequirementsBox box = null;
		// The grid and its icon prefab are made before the scene is registered, so the
		// Customization builder can instantiate the grid with tiles to fill.
		GameObject grid = Host.Quests.Screen("GUI/TestClothesGrid", typeof(GridOfClothes));
		grid.GetComponent<GridOfClothes>().prefab = Host.Quests.Screen("GUI/TestClothingIcon", typeof(UIItem));
		PlayerLoop.RegisterScene("Customization", () =>
		{
			new GameObject("Customization", typeof(SceneRoot));
			box = new GameObject("PreEventRequirements", typeof(PreEventRequirementsBox), typeof(SpriteText)).GetComponent<PreEventRequirementsBox>();
			box.casual = new GameObject("Casual", typeof(UISprite)).GetComponent<UISprite>();
			box.nightlife = new GameObject("Nightlife", typeof(UISprite)).GetComponent<UISprite>();
			box.formal = new GameObject("Formal", typeof(UISprite)).GetComponent<UISprite>();
			box.txtRequiredStyle = box.GetComponent<SpriteText>();
			UnityEngine.Object.Instantiate(grid);
			new GameObject("GoShopping", typeof(GetDressedShopBtn));
		});
		EventsManager.SocialEvent party = em.Events_AvenueMontaigne[0];
		party.casual = true;
		party.formal = party.night = false;
		// Only casual is asked for, at a style equal to the casual score, so the current clothes
		// meet it.
		party.style = PlayerClothes.Instance.clothing.casual;	// what her casual clothes reach
		GetDressed.Instance.DisplayEvent(party);
		// Get dressed pops the invitation off the screen stack and loads the closet.
		GetDressed.Instance.SendMessage("OnClickGetDressed");
		Xunit.Assert.False(GetDressed.Instance.IsPushed());
		RunUntilLoaded("Customization");

		// The closet grid filters to the styles the party asks for, casual only here; the box
		// enables only the casual icon and shows the required number.
		Xunit.Assert.Equal(new[] { true, false, false }, new[] { GridOfClothes.includeCasual, GridOfClothes.includeFormal, GridOfClothes.includeNightlife });
		Xunit.Assert.True(box.gameObject.active);
		Xunit.Assert.Equal(new[] { true, false, false }, new[] { box.casual.enabled, box.formal.enabled, box.nightlife.enabled });
		Xunit.Assert.Equal(party.style.ToString(), box.txtRequiredStyle.Text);
		// Going shopping turns the closet grid into the premium store, every style shown.
		GameObject.Find("GoShopping").SendMessage("OnClickGoShopping");
		Xunit.Assert.Equal(UISlidingTab.Tab.PremiumStore, UISlidingTab.activeTab);
		Xunit.Assert.Equal(new object[] { UIItem.Price.Diamonds, true, true, true }, new object[] { GridOfClothes.price, GridOfClothes.includeCasual, GridOfClothes.includeFormal, GridOfClothes.includeNightlife });
		PlayerLoop.Run(3);
		// After three frames the grid has built its tiles, each priced in diamonds.
		UIItem[] tiles = GridOfClothes.Instance.GetComponentsInChildren<UIItem>();
		Xunit.Assert.NotEmpty(tiles);
		Xunit.Assert.All(tiles, t => Xunit.Assert.Equal(UIItem.Price.Diamonds, t.price));

		// Going back reloads the street and pushes the invitation again, still on the same party.
		LoadingScreen.LoadPrevious();
		RunUntilLoaded("LatinQuarter");
		Xunit.Assert.True(GetDressed.Instance.IsPushed());
		Xunit.Assert.Same(party, GetDressed.Instance.CurrentEvent());
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void AnInvitationNeedingMoreFollowersWarnsAboutThemAndOffersTheSocialScreen()
	{
		EventsManager em = StartPastTutorial();
		new GameObject("EZScreenCenter").transform.parent = new GameObject("PlayerUI").transform;
		EventsManager.SocialEvent party = em.Events_AvenueMontaigne[0];
		party.exclusiveType = BFManager.JobCategory.None;
		// A follower requirement far above a fresh player's 0 hides the go button; the two labels
		// show the required count and her own.
		party.following = 100000;
		GetDressed popup = GetDressed.Instance;
		popup.DisplayEvent(party);
		PlayerLoop.Run(2);
		Xunit.Assert.False(popup.btnGoToParty.active);
		Xunit.Assert.Equal(new[] { "100000", "0" }, new[] { popup.requiredFollowers, popup.playerFollowers }.Select(f => f.GetComponentInChildren<SpriteText>().Text));

		// "Not enough" opens a warning whose second button offers more followers; clicking it
		// opens the social panel and pops the invitation.
		TestGame.TapButton(popup, "btnNotEnough");
		Xunit.Assert.Equal(LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_FOLLOWERS"), WarningPopUp.Instance.txtMessage.Text);
		Xunit.Assert.Equal(LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_FOLLOWERS_OPTION_GET"), WarningPopUp.Instance.btn2.GetComponentInChildren<SpriteText>().Text);
		WarningPopUp.Instance.btn2.GetComponent<UIInvokeWhenClicked>().SendMessage("OnClick");
		PlayerLoop.Run(3);
		Xunit.Assert.True(SocialUI.Instance.socialPanel.gameObject.active); // the invitation gives way to the social screen
		Xunit.Assert.False(popup.IsPushed());
	}
}
