// The tutorials: the first-launch avatar tutorial, the street, shop, closet, first-quest and flirting sub-tutorials, the
// main tutorial's stages as they advance, the dispatcher that picks the sub-tutorial, the battle-tutorial gift, and the
// feature tutorials (merging, casino, photo) run from the quest screen's "Go now", also from inside a party.
using UnityEngine;
using Xunit;

/// <summary>
/// Each test boots its own game through TestGame, which clears the game's statics and uses a new
/// save folder, so state only carries over within a test through TestGame.Restart; TestGame's
/// assembly attribute runs the tests one at a time.
/// </summary>
public class TutorialTests
{
	/// <summary>
	/// StartCreated loads LatinQuarter with the stage at Completed, so the stage given here is set
	/// after that level has loaded, and only code that runs afterwards sees it.
	/// </summary>
	static void Start(PlayerStats.TutorialStage stage)
	{
		TestGame.StartCreated();
		PlayerStats.Instance.SetTutorialStage(stage);
	}

	static void Press(Component screen, string button)
	{
		// SendMessage on a component calls the named method on every script of that component's
		// GameObject; the two frames that follow let the screen's reaction play out.
		screen.SendMessage(button);
		PlayerLoop.Run(2);
	}

	/// <summary>
	/// Walks the main tutorial stage by stage: Shopping, AssignBattleQuest, AddBattleEvent, Battle,
	/// Flirting, FlirtingCompleted, Completed; the stages the test does not play through (battle,
	/// flirt) are set by hand.
	/// </summary>
	[Fact]
	public void LeavingTheShopAndTheFirstQuestsScreensMoveTheMainTutorialOnToCompleted()
	{
		Start(PlayerStats.TutorialStage.Shopping);
		PlayerStats stats = PlayerStats.Instance;
		PlayerQuests quests = PlayerQuests.Instance;
		TutorialStoreController store = new GameObject("StoreTutorial").AddComponent<TutorialStoreController>();
		store.enabled = false; // as the dispatcher leaves it outside the shop
		// Calling the exit directly moves the stage on at once and starts a level load, which the
		// next assertions check in that order.
		store.OnClickExit(); // the exit carpet
		Xunit.Assert.Equal(PlayerStats.TutorialStage.AssignBattleQuest, stats.tutorialStage);
		// RunUntilLevelLoaded drives frames until the load the exit started has finished, so the
		// level name is read only after that.
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal("LatinQuarter", LoadingScreen.currentLevel);

		QuestBarUI bar = QuestScreenTests.Bar();
		QuestUIController ui = QuestUIController.Instance;
		ui.ShowQuest(quests.AddQuest(1, false)); // Louise's first quest
		// TapButton picks the single UIButton named btnDialogOK whose collider is enabled, so the
		// dialog must be showing for this to find it.
		TestGame.TapButton(ui, "btnDialogOK");
		Xunit.Assert.Equal(PlayerStats.TutorialStage.AddBattleEvent, stats.tutorialStage);
		// The bar holds exactly one quest: quest 1, taken on by the dialog's OK.
		Xunit.Assert.Equal(1, bar.GetNumQuests());

		stats.SetTutorialStage(PlayerStats.TutorialStage.Battle); // the tutorial battle event has started
		quests.CompleteQuest(1); // won: the completion screen pays and moves on to flirting
		Xunit.Assert.Equal(PlayerStats.TutorialStage.Flirting, stats.tutorialStage);
		// Closes the completion screen so it is not still open when quest 3 completes below.
		Press(ui, "Close");

		stats.SetTutorialStage(PlayerStats.TutorialStage.FlirtingCompleted); // the tutorial flirt is won
		// AddQuest returns the quest itself; its ID is what CompleteQuest takes.
		quests.CompleteQuest(quests.AddQuest(3, false).ID);
		Xunit.Assert.Equal(PlayerStats.TutorialStage.Completed, stats.tutorialStage);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	/// <summary>
	/// The dispatcher is the TutorialLoadingController: its mode picks which disabled sub-tutorial
	/// under the Tutorial object gets enabled, and its shopQuest is copied into a static.
	/// </summary>
	[Fact]
	public void TheDispatcherEnablesTheSubTutorialOfItsSceneAndLatchesTheShopQuest()
	{
		Start(PlayerStats.TutorialStage.Shopping);
		StatsTests.NewHUD();
		GameObject tutorial = new GameObject("Tutorial", typeof(TutorialController), typeof(UpdateTutorial));
		GameObject closet = new GameObject("Closet", typeof(TutorialClosetController));
		closet.transform.parent = tutorial.transform;
		// Disabled at first, so the assertion below can only pass if the dispatcher turned it on.
		closet.GetComponent<TutorialClosetController>().enabled = false;
		TutorialLoadingController loading = new GameObject("TutorialLoading").AddComponent<TutorialLoadingController>();
		loading.mode = TutorialController.Mode.Closet;
		loading.shopQuest = 20;
		// A few frames let the new components start and run their first updates.
		PlayerLoop.Run(3);
		Xunit.Assert.True(closet.GetComponent<TutorialClosetController>().enabled);
		// shopQuestId is static, so it outlives the dispatcher object; ResetGameStatics clears it
		// at each start, which is why InAShopOnTheShoppingStage sets it by hand.
		Xunit.Assert.Equal(20, TutorialLoadingController.shopQuestId);
	}

	// The gift popup as its prefab holds it: the root with the "Normal" (OK) button.
	static TutorialGiftPopUpUI Gift()
	{
		GameObject go = new GameObject("TutorialGiftPopUp");
		TutorialGiftPopUpUI gift = go.AddComponent<TutorialGiftPopUpUI>();
		gift.root = new GameObject("Root");
		gift.root.transform.parent = go.transform;
		// The "Normal" button gets a BoxCollider so it has a collider as the prefab's button
		// would.
		new GameObject("Normal", typeof(BoxCollider)).transform.parent = gift.root.transform;
		// Two frames let the popup's own start-up run before DisplayGift is called on it.
		PlayerLoop.Run(2);
		return gift;
	}

	/// <summary>
	/// The payout is checked on the owned amounts; after a restart the gift must not be offered,
	/// which rests on what the profile saved when the game quit.
	/// </summary>
	[Fact]
	public void TheBattleTutorialGiftIsGivenOnceAndNotOfferedAgainAfterARestart()
	{
		Start(PlayerStats.TutorialStage.Flirting);
		QuestScreenTests.Bar();
		TutorialGiftPopUpUI gift = Gift();
		// The two consumables the gift pays, fetched by their database IDs so their owned amounts
		// can be read after OK.
		Consumable energy = ConsumableDatabase.Instance.GetConsumable((int)ConsumableDatabase.ConsumableID.SmallEnergy);
		Consumable confidence = ConsumableDatabase.Instance.GetConsumable((int)ConsumableDatabase.ConsumableID.MediumConfidence);
		gift.DisplayGift(); // the door to Montaigne
		Xunit.Assert.True(gift.isTutorialGiftPopUp);
		Xunit.Assert.True(PlayerQuests.Instance.IsQuestActive(3));
		// The OK pays: one small energy and one medium confidence, as the next two assertions
		// check.
		gift.OnClickOkay();
		Xunit.Assert.Equal(1, energy.ownedAmount);
		Xunit.Assert.Equal(1, confidence.ownedAmount);

		// Restart quits so the profile saves, then boots again on the same save folder with
		// statics reset, so the second DisplayGift sees only what was saved.
		TestGame.Restart();
		QuestScreenTests.Bar();
		// Built again because the restarted game starts from a new boot.
		gift = Gift();
		gift.DisplayGift();
		// With no popup the gift is not shown at all, so nothing can pay a second time.
		Xunit.Assert.False(gift.isTutorialGiftPopUp); // no popup, so the back key does not pay again
		Xunit.Assert.False(PopUpManager.Instance.Active());
	}

	// Taps the OK of the tutorial manager's message, a frame after its stage (the last stage's message goes at the frame's end).
	static void OK()
	{
		// One frame first, since the stage's message may only appear at the end of the frame in
		// which the stage began.
		PlayerLoop.Run(1);
		// FindObjectOfType returns one TutorialMessage, so this expects a single message on
		// screen.
		TestGame.TapButton((TutorialMessage)Object.FindObjectOfType(typeof(TutorialMessage)), "btnOkay");
	}

	/// <summary>
	/// Drives the merge tutorial from the quest screen's Go now through its four stages, then
	/// checks the flags, the quest and the boost it leaves behind.
	/// </summary>
	[Fact]
	public void TheMergeTutorialFromGoNowGivesARingBaseAndCompletesItsQuestWhenTheBoostIsShown()
	{
		Start(PlayerStats.TutorialStage.Completed);
		PlayerQuests quests = PlayerQuests.Instance;
		TutorialManager tutorial = TutorialManager.Instance;
		quests.AddQuest(71, false);
		// Completing quest 71 first puts the player where quest 72 follows, which is fetched below
		// with GetQuest rather than added.
		quests.CompleteQuest(71); // the photo tutorial's quest is done
		QuestUIController ui = QuestUIController.Instance;
		// Closes the completion screen that CompleteQuest opened.
		Press(ui, "Close");
		// One gem in slot 0, the orange gem the merge on the ring base uses below.
		MergeItem.numberOfGems[0] = 1; // won at the casino

		// The closet level's camera (levels are not written), named so that the cleanup before the load spares it.
		GameObject camera = new GameObject("_Main Camera", typeof(Camera));
		// The MainCamera tag is what Camera.main looks for.
		camera.tag = "MainCamera";
		// DontDestroyOnLoad keeps it through the load of the Closet level that Go now starts.
		Object.DontDestroyOnLoad(camera);
		ui.ShowQuest(quests.GetQuest(72)); // "create an item", which the photo quest leads to
		TestGame.TapButton(ui, "btnGoNow");
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal("Closet", LoadingScreen.currentLevel);
		// CurrentTutorialStage returns the active stage's name, so each step is checked by name.
		Xunit.Assert.Equal("Go to Merge Box", tutorial.CurrentTutorialStage());

		MergeListingsController board = MergeTests.Board();
		// Tapping the merge box moves the tutorial on and hands out the ring base checked next.
		new GameObject("MergeBox", typeof(GotoMergeListingsClick)).GetComponent<GotoMergeListingsClick>().EmulatedOnMouseTap();
		Xunit.Assert.Equal("View Merge Screen", tutorial.CurrentTutorialStage());
		Xunit.Assert.Equal(1, MergeItem.numberOfBases[0]); // the tutorial's ring base
		// The cards are read before OK so the merge below can use the first of them.
		MergeItem[] cards = MergeTests.Cards(board);
		OK();
		Xunit.Assert.Equal("Merge Ring", tutorial.CurrentTutorialStage());

		cards[0].SendMessage("OnClickDoMerge"); // orange gem on the ring base
		Xunit.Assert.Equal("Show Boost", tutorial.CurrentTutorialStage());
		Xunit.Assert.True(tutorial.MergeTutorialBuffGiven);
		OK();
		// After the last OK no feature tutorial is active; the completion flag, quest 72 and a
		// casual buff of 5 show what finishing left behind.
		Xunit.Assert.Equal(TutorialManager.FeatureTutorialType.None, tutorial.ActiveTutorial);
		Xunit.Assert.True(tutorial.MergeItemsTutorialCompleted);
		Xunit.Assert.True(quests.IsQuestCompleted(72));
		Xunit.Assert.Equal(5, PlayerClothes.Instance.clothing.buffCasual);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	// The level's main camera (levels are not written), named so that the cleanup before a load spares it.
	internal static void MainCamera()
	{
		// The same camera the merge test builds inline; internal, so other test classes in this
		// assembly can call it too.
		GameObject camera = new GameObject("_Main Camera", typeof(Camera));
		camera.tag = "MainCamera";
		Object.DontDestroyOnLoad(camera);
	}

	/// <summary>
	/// Go now on quest 70 with the phone's casino index set loads the Casino and starts at the
	/// diamonds stage; the completion flag must survive a restart.
	/// </summary>
	[Fact]
	public void TheCasinoTutorialFromThePhoneStartsInTheCasinoAndItsCompletionIsKeptAcrossARestart()
	{
		Start(PlayerStats.TutorialStage.Completed);
		PlayerQuests quests = PlayerQuests.Instance;
		TutorialManager tutorial = TutorialManager.Instance;
		QuestUIController ui = QuestUIController.Instance;
		tutorial.mAlternateStartIndex = 1; // the phone's casino button
		ui.ShowQuest(quests.AddQuest(70, false)); // "spin the wheel"
		TestGame.TapButton(ui, "btnGoNow");
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal("Casino", LoadingScreen.currentLevel);
		Xunit.Assert.Equal("Given 5 Diamonds", tutorial.CurrentTutorialStage());
		// Starting the tutorial sets the alternate start index back to -1.
		Xunit.Assert.Equal(-1, tutorial.mAlternateStartIndex);
		OK();
		Xunit.Assert.Equal("Explain Bets", tutorial.CurrentTutorialStage());
		OK();
		Xunit.Assert.Equal("Spin", tutorial.CurrentTutorialStage());
		// ExecuteNextTutorialStage stands in for the casino's own calls, advancing one stage per
		// call.
		tutorial.ExecuteNextTutorialStage(); // the first spin stops, as the casino calls it
		Xunit.Assert.Equal("Finish Quest", tutorial.CurrentTutorialStage());
		tutorial.ExecuteNextTutorialStage(); // the prize is claimed
		Xunit.Assert.Equal(TutorialManager.FeatureTutorialType.None, tutorial.ActiveTutorial);
		Xunit.Assert.True(quests.IsQuestCompleted(70));

		TestGame.Restart();
		// Read from the restarted game's TutorialManager, so the flag came from the save.
		Xunit.Assert.True(TutorialManager.Instance.CasinoTutorialCompleted);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	/// <summary>
	/// Go now without Facebook only warns; GoNowClicked then starts the tutorial directly, once
	/// from the street and once from the closet.
	/// </summary>
	[Fact]
	public void ThePhotoTutorialNeedsFacebookAndOtherwiseWalksFromTheStreetToTheClosetAndCompletesThePhotoQuest()
	{
		Start(PlayerStats.TutorialStage.Completed);
		PlayerQuests quests = PlayerQuests.Instance;
		TutorialManager tutorial = TutorialManager.Instance;
		QuestUIController ui = QuestUIController.Instance;
		MainCamera();
		ui.ShowQuest(quests.AddQuest(71, false)); // "take a photo"
		TestGame.TapButton(ui, "btnGoNow");
		// The warning's text is compared with the localized Facebook prompt, and no tutorial
		// starts.
		Xunit.Assert.Equal(LocalizationText.GetText("EVO_CONNECT_TO_FACEBOOK"), WarningPopUp.Instance.txtMessage.Text); // not signed in
		Xunit.Assert.Equal(TutorialManager.FeatureTutorialType.None, tutorial.ActiveTutorial);
		WarningPopUp.Instance.Close();

		// Calling GoNowClicked skips the quest screen's Facebook check and starts the photo
		// tutorial.
		tutorial.GoNowClicked(Task.TaskType.TakeAPicture); // as the quest screen does once signed in
		Xunit.Assert.Equal("Go to appartment", tutorial.CurrentTutorialStage());
		// Starting from the street sets the player to this point for the walk to the apartment.
		Xunit.Assert.Equal(new Vector3(0.61f, 0.35f, -1.75f), Player.Instance.transform.position);
		// The apartment door's TriggerTutorialAction takes the emulated tap and starts the Closet
		// load.
		new GameObject("ApartmentDoor", typeof(TriggerTutorialAction)).SendMessage("EmulatedOnMouseTap", Vector2.zero);
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal("Closet", LoadingScreen.currentLevel);
		Xunit.Assert.Equal("Tap dress up menu", tutorial.CurrentTutorialStage());
		Xunit.Assert.NotNull(Object.FindObjectOfType(typeof(TutorialMessage))); // its hint outlives the load
		// Each ExecuteNextTutorialStage stands for the action the comment names, one stage per
		// call.
		tutorial.ExecuteNextTutorialStage(); // the dress-up menu opens
		tutorial.ExecuteNextTutorialStage(); // the photo is taken
		Xunit.Assert.Equal("Share photo", tutorial.CurrentTutorialStage());
		tutorial.ExecuteNextTutorialStage(); // and shared
		Xunit.Assert.True(quests.IsQuestCompleted(71));
		Xunit.Assert.Equal(TutorialManager.FeatureTutorialType.None, tutorial.ActiveTutorial);

		// A second run, now in the closet, skips the walk and starts on the dress-up stage.
		tutorial.GoNowClicked(Task.TaskType.TakeAPicture); // started in the closet: no walk
		Xunit.Assert.Equal("Tap dress up menu", tutorial.CurrentTutorialStage());
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	/// <summary>A tutorial view prefab as the sub-tutorials find its parts: the root (with its TutorialMessage and OK button
	/// wired to it), the "MSG" text, the "TutorialArrow" sprites and the popout.</summary>
	static GameObject View(string path, params string[] arrows)
	{
		// The screen from that path with its TutorialMessage; the steps below name and equip its
		// parts so the sub-tutorials can find them.
		GameObject view = Host.Quests.Screen(path, typeof(TutorialMessage));
		TutorialMessage message = view.GetComponent<TutorialMessage>();
		// Renamed "MSG" because Message() finds the shown text by that name.
		message.txtMessage.name = "MSG";
		// A BoxCollider lets the OK button take taps and lets tests look for a sparkle on it.
		message.btnOkay.AddComponent<BoxCollider>();
		message.popOutWindow.AddComponent<EZFake>().name = "PopOut";
		// Each name given becomes a UISprite child of the view; the shop view passes two arrows,
		// the street and first-quest views one.
		foreach (string arrow in arrows) new GameObject(arrow, typeof(UISprite)).transform.parent = view.transform;
		return view;
	}

	/// <summary>The level's GUI root that the dress-up popup is put under.</summary>
	static void GetDressedScreen()
	{
		// A PlayerUI root with an EZScreenCenter child, the place the dress-up popup is put under.
		new GameObject("EZScreenCenter").transform.parent = new GameObject("PlayerUI").transform;
	}

	/// <summary>The text of the tutorial message on screen.</summary>
	static string Message()
	{
		// Returns the first active text named "MSG"; with no message showing it returns null,
		// which tests use to check a message has closed.
		foreach (SpriteText text in Object.FindObjectsOfType(typeof(SpriteText)))
			if (text.name == "MSG" && text.gameObject.active) return text.Text;
		return null;
	}

	/// <summary>
	/// The first-quest tutorial, started by the street sign coming in, hands out quest 1, points to
	/// the party menu, then enables the apartment door that leads to the Closet.
	/// </summary>
	[Fact]
	public void TheFirstQuestTutorialHandsOutQuestOneThenPointsToThePartyMenuAndOpensTheApartmentDoor()
	{
		Start(PlayerStats.TutorialStage.AssignBattleQuest);
		MainCamera();
		StatsTests.NewLevelUpUI();
		HUDController hud = StatsTests.NewHUD();
		// A street sign panel, whose transition starts the first quest below.
		hud.streetSignPanel = new GameObject("StreetSign").AddComponent<UIBistateInteractivePanel>();
		QuestScreenTests.Bar();
		GetDressedScreen();
		GameObject louise = new GameObject("Louise");
		TutorialFirstQuest first = null;
		PlayerLoop.Build(() =>
		{
			// The tutorial controller gets the manager's arrow prefab to show its arrows with.
			new GameObject("Tutorial", typeof(TutorialController)).GetComponent<TutorialController>().arrowPrefab = TutorialManager.Instance.arrowPrefab;
			first = new GameObject("FirstQuest").AddComponent<TutorialFirstQuest>();
			// The message view with one "TutorialArrow" sprite.
			first.msgPrefab = View("Tests/FirstQuestMessage", "TutorialArrow");
			first.npc = louise.transform;
		});
		// Starting the sign's transition is what sets the first-quest tutorial off, three frames
		// later.
		hud.streetSignPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward); // the street's name comes in
		PlayerLoop.Run(3);
		// A destroyed Unity object compares as false, so this checks Louise was removed.
		Xunit.Assert.False(louise); // she walked off with the quest
		Xunit.Assert.True(PlayerQuests.Instance.IsQuestActive(1));
		Xunit.Assert.Equal(LocalizationText.GetText("TUTORIAL_NEW_QUEST"), Message());

		QuestUIController ui = QuestUIController.Instance;
		ui.ShowQuest(PlayerQuests.Instance.GetQuest(1)); // the quest bar's icon opens it
		// The first-quest message is closed before the quest dialog's OK is tapped.
		first.Close();
		TestGame.TapButton(ui, "btnDialogOK");
		Xunit.Assert.Equal(PlayerStats.TutorialStage.AddBattleEvent, PlayerStats.Instance.tutorialStage);
		Xunit.Assert.Equal(LocalizationText.GetText("EVO_TUTORIAL_ENTER_PARTY_MENU"), Message());
		// Walking by tap stays off while the party menu hint is shown.
		Xunit.Assert.False(Player.Instance.GetComponent<ClickToMove>().enabled);

		// The apartment door stays disabled until the message's OK is clicked.
		Xunit.Assert.False(first.apartmentDoorEnabled);
		((TutorialMessage)Object.FindObjectOfType(typeof(TutorialMessage))).OnClickOK(); // the first quest's own message (the scene's, built above)
		Xunit.Assert.Equal(LocalizationText.GetText("EVO_TUTORIAL_ENTER_APARTMENT"), Message());
		Xunit.Assert.True(first.apartmentDoorEnabled);
		// A door whose shop name is Closet; its emulated tap loads that level.
		Door door = new GameObject("ApartmentDoor").AddComponent<Door>();
		door.shopName = "Closet";
		door.SendMessage("EmulatedOnMouseTap", Vector2.zero);
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal("Closet", LoadingScreen.currentLevel);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	/// <summary>The shopping stage with the shop quest latched, as the dispatcher leaves it on entering a shop.</summary>
	static void InAShopOnTheShoppingStage()
	{
		// Starts on the shopping stage with a main camera, as a shop level would have.
		Start(PlayerStats.TutorialStage.Shopping);
		MainCamera();
		// Added by hand because the test player lacks it.
		Player.Instance.gameObject.AddComponent<SetZDepthByHeight>(); // as the player prefab holds it
		TutorialLoadingController.shopQuestId = 20; // latched by the dispatcher
	}

	/// <summary>
	/// In a shop on the shopping stage the tutorial points at the rack and adds quest 20; reaching
	/// level two shows the exit.
	/// </summary>
	[Fact]
	public void TheShopTutorialAddsTheShopQuestAndOnceLevelTwoIsReachedShowsTheWayOut()
	{
		InAShopOnTheShoppingStage();
		// The object named "_Arrow" is the exit carpet, inactive until the way out is shown.
		GameObject exit = new GameObject("_Arrow"); // the exit carpet
		GameObject rack = new GameObject("Rack", typeof(TutorialClothingRackClick));
		// The rack is disabled and put under the scene root, where the shop tutorial looks for it.
		rack.GetComponent<TutorialClothingRackClick>().enabled = false;
		rack.transform.parent = SceneRoot.instance.transform;
		PlayerLoop.Build(() => new GameObject("StoreTutorial").AddComponent<TutorialStoreController>().storeView = View("Tests/StoreView", "TutorialArrow", "TutorialArrow2"));
		PlayerLoop.Run(3);
		Xunit.Assert.Equal(LocalizationText.GetText("TUTORIAL_STORERACK_TEXT"), Message());
		Xunit.Assert.True(PlayerQuests.Instance.IsQuestActive(20));
		Xunit.Assert.False(exit.active);
		Xunit.Assert.False(Player.Instance.GetComponent<ClickToMove>().enabled);

		StatsTests.NewLevelUpUI();
		// 105 experience from a fresh character reaches level two, the level the tutorial waits
		// for.
		PlayerStats.Instance.AddExperience(105); // the first item bought
		PlayerLoop.Run(2);
		Xunit.Assert.Equal(LocalizationText.GetText("EVO_TUTORIAL_LEAVE_SHOP"), Message());
		// Once level two is reached the exit carpet is active again.
		Xunit.Assert.True(exit.active);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void InAShopWithoutTheRackTheShopTutorialSparklesOnTheStore()
	{
		InAShopOnTheShoppingStage();
		TutorialStoreController store = null;
		PlayerLoop.Build(() => (store = new GameObject("StoreTutorial").AddComponent<TutorialStoreController>()).storeView = View("Tests/StoreView", "TutorialArrow", "TutorialArrow2"));
		PlayerLoop.Run(3);
		// Without a rack the tutorial still sets its sparkles, here on the store.
		Xunit.Assert.NotNull(store.sparkles);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	/// <summary>
	/// The street tutorial removes its click blocker after the first walk; reloaded on the flirting
	/// stage, it shows and sparkles the way to Montaigne.
	/// </summary>
	[Fact]
	public void TheStreetTutorialOpensTheShopDoorAfterTheFirstWalkAndInFlirtingPointsToMontaigne()
	{
		Start(PlayerStats.TutorialStage.Shopping);
		MainCamera();
		GameObject montaigne = new GameObject("To Montaigne");
		// The click blocker, removed once the first walk has finished.
		GameObject blocker = new GameObject("TutorialStreetClickBlocker");
		GameObject view = View("Tests/StreetView", "TutorialArrow");
		PlayerLoop.Build(() => new GameObject("StreetTutorial").AddComponent<TutorialStreetViewController>().streetView = view);
		PlayerLoop.Run(3);
		// The street text is formatted with the player's name from the profile.
		Xunit.Assert.Equal(string.Format(LocalizationText.GetText("TUTORIAL_STREET_TEXT"), Profile.Instance.GetString("Name")), Message());
		Xunit.Assert.False(montaigne.active);
		Xunit.Assert.True(blocker);

		Movement walk = Player.Instance.GetComponent<Movement>();
		// A short walk to the right; the message then changes within up to 300 frames.
		walk.MoveTo(Player.Instance.transform.position + new Vector3(0.2f, 0, 0), null);
		Xunit.Assert.True(PlayerLoop.Run(() => Message() == LocalizationText.GetText("EVO_TUTORIAL_ENTER_SHOP"), 300));
		Xunit.Assert.False(blocker); // the shop door can be tapped now

		// Back from the shop and the first quest: the flirting stage sends her on to Montaigne.
		PlayerStats.Instance.SetTutorialStage(PlayerStats.TutorialStage.Flirting);
		// Reloading the street on the flirting stage sets the tutorial up again.
		LoadingScreen.Load("StreetTutorial");
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		// Made again after the load, since the tutorial looks for it in the new level.
		montaigne = new GameObject("To Montaigne");
		PlayerLoop.Build(() => new GameObject("StreetTutorial").AddComponent<TutorialStreetViewController>().streetView = view);
		PlayerLoop.Run(2);
		Xunit.Assert.Equal(LocalizationText.GetText("EVO_TUTORIAL_CHANGE_LOCATION"), Message());
		Xunit.Assert.True(montaigne.active);
		// The way to Montaigne shows and carries a sparkle.
		Xunit.Assert.NotNull(SparkleManager.Instance.FindSparkleInObject(montaigne));
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	/// <summary>
	/// The closet tutorial points at the closet with blockers up and walking off; its OK removes
	/// both, and entering the closet starts the tutorial dress-up event.
	/// </summary>
	[Fact]
	public void TheClosetTutorialPointsAtTheClosetItsOKClosesItAndEnteringStartsTheDressUpEvent()
	{
		Start(PlayerStats.TutorialStage.AddBattleEvent);
		MainCamera();
		LoadingScreen.Load("Closet");
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		GetDressedScreen();
		TutorialClosetController closet = null;
		PlayerLoop.Build(() =>
		{
			new GameObject("Tutorial", typeof(TutorialController)).GetComponent<TutorialController>().arrowPrefab = TutorialManager.Instance.arrowPrefab;
			closet = new GameObject("ClosetTutorial").AddComponent<TutorialClosetController>();
			closet.closetView = View("Tests/ClosetView");
			// The blocker prefab, whose instance shows up as "ClosetBlockers(Clone)", the name
			// Unity gives an instantiated copy.
			closet.clickBlockers = Host.StartScene.Prefab("Tests/ClosetBlockers", typeof(BoxCollider));
			// UISendMessage on OK lets the button's OnClick reach the message's handler.
			closet.closetView.GetComponent<TutorialMessage>().btnOkay.AddComponent<UISendMessage>();
		});
		PlayerLoop.Run(3);
		Xunit.Assert.Equal(LocalizationText.GetText("EVO_TUTORIAL_ENTER_CLOSET"), Message());
		Xunit.Assert.NotNull(GameObject.Find("ClosetBlockers(Clone)"));
		Xunit.Assert.False(Player.Instance.GetComponent<ClickToMove>().enabled);

		TutorialMessage shown = (TutorialMessage)Object.FindObjectOfType(typeof(TutorialMessage));
		shown.btnOkay.SendMessage("OnClick"); // OK
		// After OK no message shows, walking is back on and the blockers are gone.
		Xunit.Assert.Null(Message());
		Xunit.Assert.True(Player.Instance.GetComponent<ClickToMove>().enabled);
		Xunit.Assert.Null(GameObject.Find("ClosetBlockers(Clone)"));

		// A nightlife buff of 11 stands for being dressed for the tutorial's night event.
		PlayerClothes.Instance.clothing.buffNightlife = 11; // dressed for the tutorial's night event
		closet.closetEntered(); // the closet door
		Xunit.Assert.Equal(999, GetDressed.Instance.CurrentEvent().ID); // the tutorial's dress-up event
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	/// <summary>
	/// Taps an EZ GUI button as a finger would, then runs one frame for the reaction.
	/// </summary>
	static void Tap(UIButton button)
	{
		button.OnEZInput(new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP });
		PlayerLoop.Run(1);
	}

	/// <summary>
	/// A new player sees Louise's prompt first, then two customisation messages; the fitting room's
	/// Done sets character creation and its street button loads StreetTutorial on the shopping
	/// stage.
	/// </summary>
	[Fact]
	public void TheFirstLaunchAvatarTutorialExplainsInTwoMessagesAndDoneLeadsToTheStreetInTheShoppingStage()
	{
		// StartFresh, not Start: no character has been created yet.
		TestGame.StartFresh(); // a new player, on the welcome screen's avatar customisation
		GameObject view = View("Tests/CustomizeView");
		view.GetComponent<TutorialMessage>().btnOkay.AddComponent<UIButton>();
		// StyleIcons under the view, which the tutorial hides until its second message.
		new GameObject("StyleIcons").transform.parent = view.transform;
		TutorialCustomizationController tutorial = null;
		PlayerLoop.Build(() => (tutorial = new GameObject("CustomizeTutorial").AddComponent<TutorialCustomizationController>()).customizeView = view);
		PlayerLoop.Run(3);
		Xunit.Assert.Null(Message()); // Louise first asks about news alerts
		LouisePopUpUI prompt = (LouisePopUpUI)Object.FindObjectOfType(typeof(LouisePopUpUI));
		// Answers Louise's prompt so the customisation message can come up, within 100 frames.
		prompt.btn1.SendMessage("OnClick"); // no
		Xunit.Assert.True(PlayerLoop.Run(() => Message() == LocalizationText.GetText("TUTORIAL_CUSTOMIZATION"), 100));
		TutorialMessage shown = (TutorialMessage)Object.FindObjectOfType(typeof(TutorialMessage));
		// Found under the shown message, not the view passed in.
		GameObject icons = shown.transform.FindChild("StyleIcons").gameObject;
		Xunit.Assert.False(icons.active); // hidden until the style points are explained

		UIButton ok = shown.btnOkay.GetComponent<UIButton>();
		// The first OK shows the style points and their icons; the second closes and disables the
		// tutorial.
		Tap(ok);
		Xunit.Assert.Equal(LocalizationText.GetText("TUTORIAL_DRESSING_STATISTICS"), Message());
		Xunit.Assert.True(icons.active);
		Tap(ok);
		Xunit.Assert.Null(Message());
		Xunit.Assert.False(tutorial.enabled);

		// The fitting room's Done shows her with her name; the popup's OK takes her to the street.
		ItemListController room = new GameObject("ItemList").AddComponent<ItemListController>();
		// Disabled so only OnClickDone and GoToStreet run, not its list.
		room.enabled = false; // its list is not needed here
		room.mcName = new GameObject("Name").AddComponent<SpriteText>();
		room.SendMessage("OnClickDone");
		Xunit.Assert.Equal(PlayerStats.Instance.name, room.mcName.Text);
		Xunit.Assert.Equal(PlayerStats.TutorialStage.CharacterCreation, PlayerStats.Instance.tutorialStage);
		room.SendMessage("GoToStreet");
		// The street button moves the stage to Shopping and starts the StreetTutorial load.
		Xunit.Assert.Equal(PlayerStats.TutorialStage.Shopping, PlayerStats.Instance.tutorialStage);
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal("StreetTutorial", LoadingScreen.currentLevel);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	/// <summary>
	/// On the tutorial flirt's first turn only the fashion button's collider stays on, with a
	/// sparkle, while the exit and the background are not clickable.
	/// </summary>
	[Fact]
	public void TheFlirtingTutorialLeavesOnlyTheFashionButtonClickableWithASparkleOnIt()
	{
		Start(PlayerStats.TutorialStage.Flirting);
		GameObject battle = Host.Quests.Screen("Tests/StyleBattleUI", typeof(StyleBattleUIController));
		// Colliders are added so their enabled state can be checked after the tutorial sets them.
		battle.GetComponent<StyleBattleUIController>().fashionButton.AddComponent<BoxCollider>();
		battle.GetComponent<StyleBattleUIController>().exitButtonRoot.AddComponent<BoxCollider>();
		GameObject overlay = Host.Quests.Screen("Tests/FlirtingTutorial", typeof(TutorialUIController));
		// Built together so both screens start in the same frame.
		PlayerLoop.Build(() => { Object.Instantiate(battle); Object.Instantiate(overlay); });
		PlayerLoop.Run(2);
		TutorialUIController tutorial = TutorialUIController.Instance;
		StyleBattleUIController ui = StyleBattleUIController.Instance;
		ui.fashionButton.SetActiveRecursively(true); // the flirt's topics are on screen
		tutorial.StartFlirtingTutorial(); // as the battle does on the tutorial flirt's first turn
		Xunit.Assert.True(ui.fashionButton.GetComponent<BoxCollider>().enabled);
		Xunit.Assert.False(ui.exitButtonRoot.GetComponent<BoxCollider>().enabled);
		Xunit.Assert.False(tutorial.backgroundCollider.enabled);
		Xunit.Assert.Equal(LocalizationText.GetText("TUTORIAL_FLIRTING_3"), tutorial.mainMessageField.Text);
		Xunit.Assert.NotNull(SparkleManager.Instance.FindSparkleInObject(ui.fashionButton));
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	/// <summary>
	/// Go now during a party warns first; leaving ends the party, starts the merge tutorial and
	/// loads the Closet, and the termination flag survives a restart.
	/// </summary>
	[Fact]
	public void GoNowDuringAPartyAsksFirstAndLeavingEndsThePartyAsTerminatedAndStartsTheTutorial()
	{
		Start(PlayerStats.TutorialStage.Completed);
		MainCamera();
		EventsManager events = EventsManager.Instance;
		// The event lists are filled first, so Events_LeMarais has an event to start.
		events.PopulateEvents();
		events.StartEvent(events.Events_LeMarais[0].ID);
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		TutorialManager tutorial = TutorialManager.Instance;
		QuestUIController ui = QuestUIController.Instance;
		ui.ShowQuest(PlayerQuests.Instance.AddQuest(72, false)); // "create an item"
		TestGame.TapButton(ui, "btnGoNow");
		Xunit.Assert.Equal(TutorialManager.FeatureTutorialType.None, tutorial.ActiveTutorial); // asked first
		// Btn1 is the leave choice: the event ends and the merge tutorial starts after one frame.
		WarningPopUp.Instance.SendMessage("OnClickBtn1"); // leave
		PlayerLoop.Run(1);
		Xunit.Assert.Null(events.mActiveEvent);
		Xunit.Assert.Equal(TutorialManager.FeatureTutorialType.MergingItems, tutorial.ActiveTutorial);
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal("Closet", LoadingScreen.currentLevel);
		Xunit.Assert.Equal("Go to Merge Box", tutorial.CurrentTutorialStage());

		TestGame.Restart();
		// The flag is read after a restart, so it was saved with the profile.
		Xunit.Assert.True(TutorialManager.Instance.wasEventTerminated);
	}
	/// <summary>
	/// The boyfriend switch removes the boy before flirting, then after Completed shows the
	/// download message once under itself until a button closes it.
	/// </summary>
	[Fact]
	public void TheBoyfriendSwitchRemovesTheBoyNPCsAndAfterTheTutorialShowsTheDownloadMessageUntilAButtonClosesIt()
	{
		Start(PlayerStats.TutorialStage.Battle); // before PicUp2, the flirting stage
		GameObject boy = new GameObject("Boy", typeof(NPCClick));
		new GameObject("Hair").transform.parent = boy.transform;
		GameObject message = new GameObject("DownloadMessage");
		// Two buttons in the message, which the switch's copy is expected to hold.
		foreach (string name in new[] { "btn", "btn2" }) new GameObject(name, typeof(UIButton)).transform.parent = message.transform;
		BoyfriendNPCSwitch npcSwitch = new GameObject("BoyfriendNPCSwitch").AddComponent<BoyfriendNPCSwitch>();
		npcSwitch.boy = boy.GetComponent<NPCClick>();
		npcSwitch.messagePrefab = message;
		// The boy is gone after three frames on the battle stage.
		PlayerLoop.Run(3);
		Xunit.Assert.False(boy);
		PlayerStats.Instance.SetTutorialStage(PlayerStats.TutorialStage.Completed);
		PlayerLoop.Run(1);
		Xunit.Assert.True(PlayerStats.Instance.showDoanloadMessage);
		UIButton[] buttons = npcSwitch.GetComponentsInChildren<UIButton>();
		Xunit.Assert.Equal(2, buttons.Length); // shown once, under the switch
		// Tapping the second button closes the message and clears showDoanloadMessage.
		Tap(buttons[1]);
		Xunit.Assert.Empty(npcSwitch.GetComponentsInChildren<UIButton>());
		Xunit.Assert.False(PlayerStats.Instance.showDoanloadMessage);
		PlayerLoop.Run(2);
		// Two more frames show the message is not put back.
		Xunit.Assert.Empty(npcSwitch.GetComponentsInChildren<UIButton>()); // not shown again
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	/// <summary>
	/// On the battle stage the resume object loads StreetTutorial only if quest 1 is done when it
	/// checks, and it checks once.
	/// </summary>
	[Fact]
	public void BackFromTheTutorialStyleBattleTheStreetTutorialResumesOnlyOnceQuestOneIsComplete()
	{
		Start(PlayerStats.TutorialStage.Battle);
		new GameObject("Resume", typeof(ResumeTutorialAfterStyleBattle));
		PlayerLoop.Run(3);
		// Ready means no load has started.
		Xunit.Assert.Equal(LoadingScreen.Stage.Ready, LoadingScreen.Instance.stage); // quest 1 is not done: stays
		// Quest 1 is marked completed by adding its ID directly.
		PlayerQuests.Instance.questsCompleted.Add(1);
		PlayerLoop.Run(3);
		// Still Ready: the first resume object does not check again.
		Xunit.Assert.Equal(LoadingScreen.Stage.Ready, LoadingScreen.Instance.stage); // it checked once only

		// A new resume object checks afresh and starts the load.
		new GameObject("Resume", typeof(ResumeTutorialAfterStyleBattle));
		PlayerLoop.Run(1);
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal("StreetTutorial", LoadingScreen.currentLevel);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void TheAvatarTutorialSparklesItsOkButtonOnceThePromptBeforeItCloses()
	{
		TestGame.StartFresh();
		GameObject view = View("Tests/CustomizeView");
		TutorialCustomizationController tutorial = null;
		PlayerLoop.Build(() => (tutorial = new GameObject("CustomizeTutorial").AddComponent<TutorialCustomizationController>()).customizeView = view);
		PlayerLoop.Run(3); // Louise's news alerts prompt is up first
		((LouisePopUpUI)Object.FindObjectOfType(typeof(LouisePopUpUI))).btn1.SendMessage("OnClick");
		Xunit.Assert.True(PlayerLoop.Run(() => Message() == LocalizationText.GetText("TUTORIAL_CUSTOMIZATION"), 100));
		TutorialMessage shown = (TutorialMessage)Object.FindObjectOfType(typeof(TutorialMessage));
		// The sparkle is on the OK button's BoxCollider object, which View added.
		Xunit.Assert.NotNull(SparkleManager.Instance.FindSparkleInObject(shown.btnOkay.GetComponentInChildren<BoxCollider>().gameObject));
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void TheRecapScreenNamesThePlayerAndSparklesItsDoneButtonUntilItCloses()
	{
		Start(PlayerStats.TutorialStage.Completed);
		GameObject screen = new GameObject("Recap");
		GameObject done = new GameObject("Button - Done");
		done.transform.parent = screen.transform;
		// The Done button's collider child, which takes the sparkle.
		GameObject hit = new GameObject("Hit", typeof(BoxCollider));
		hit.transform.parent = done.transform;
		RecapScreen recap = screen.AddComponent<RecapScreen>();
		recap.playerName = new GameObject("Name").AddComponent<SpriteText>();
		PlayerLoop.Run(2);
		Xunit.Assert.Equal(PlayerStats.Instance.name, recap.playerName.Text);
		Xunit.Assert.NotNull(SparkleManager.Instance.FindSparkleInObject(hit)); // on the collider child
		// Object.Destroy takes effect at the end of the frame, so frames run before the check.
		Object.Destroy(screen);
		PlayerLoop.Run(2);
		// Once the recap is gone its sparkle is removed as well.
		Xunit.Assert.Null(SparkleManager.Instance.FindSparkleInObject(hit));

		TutorialManager.Instance.mAlternateStartIndex = 1; // the phone's casino button
		// ResetAlternateTutorialIndex's OnClick sets the index back to -1.
		new GameObject("Back", typeof(ResetAlternateTutorialIndex)).SendMessage("OnClick");
		Xunit.Assert.Equal(-1, TutorialManager.Instance.mAlternateStartIndex);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}
}
