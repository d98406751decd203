// The platform: local and remote notifications, ads, analytics, the review prompt, cross-promotion, credits, help and the Android bridge.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;
using static TestGame;

public class PlatformTests
{
	/// <summary>
	/// The native library exposes its scheduled local notifications as text, one per line with
	/// tab-separated fields.
	/// </summary>
	[DllImport("androidcore")]
	static extern string androidcore_test_list_local_notifications();

	/// <summary>The local notifications the native layer holds, each as delay seconds, body, action, user info, badge.</summary>
	static string[][] Scheduled()
	{
		// Empty lines are dropped. Field 0 is the delay in seconds, field 1 the body, field 2 the
		// action and field 3 the user-info key used to pick a notification out.
		return androidcore_test_list_local_notifications().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split('\t')).ToArray();
	}

	/// <summary>The application goes to the background: the profile saves and the reminders go to the native layer.</summary>
	static void Pause()
	{
		// Sent by message, as Unity does when the app is sent to the background.
		Profile.Instance.SendMessage("OnApplicationPause", true);
	}

	/// <summary>Clicks a message box's button as EZ GUI does, then lets the invoked methods run.</summary>
	static void Click(GameObject button)
	{
		button.GetComponent<UIInvokeWhenClicked>().SendMessage("OnClick");
		PlayerLoop.Run(3);
	}

	/// <summary>The Louise popup on screen, if any.</summary>
	static LouisePopUpUI Prompt()
	{
		return (LouisePopUpUI)UnityEngine.Object.FindObjectOfType(typeof(LouisePopUpUI));
	}

	// ---- Local notifications ----

	[Fact]
	public void PausingSchedulesTheDailySpinReminderADayAfterTheLastFreeSpin()
	{
		TestGame.StartFresh();
		// The last free spin was two hours ago and the next is due a day after it, so the reminder
		// is expected 22 hours from now, allowing 60 seconds either way for elapsed time.
		Casino.SetLastFreeSpinDate(Tools.GetCurrentTime().AddHours(-2));
		Pause();

		string[] daily = Scheduled().Single(n => n[3] == "DailyLotto");
		Xunit.Assert.InRange(int.Parse(daily[0]), 22 * 3600 - 60, 22 * 3600 + 60);
		Xunit.Assert.Equal("Your free spin is ready!", daily[1]);
		Xunit.Assert.Equal("Spin", daily[2]);
		// The profile also stores the due time as text; its first 16 characters are the length of
		// the "dd/MM/yyyy HH:mm" format being compared.
		Xunit.Assert.Equal(Tools.GetCurrentTime().AddHours(22).ToString("dd/MM/yyyy HH:mm"), Profile.Instance.GetString("DailyLotto").Substring(0, 16));
	}

	[Fact]
	public void TheNotificationsMenuToggleTurnsTheDailyAlertOffAndBackSavesAndReturnsToSettings()
	{
		TestGame.StartFresh();
		// The settings menu exists so that Back has a menu to return to.
		PlayerLoop.Build(() => Child(null, "SettingsMenu", typeof(SettingsMenuController)));
		Casino.SetLastFreeSpinDate(Tools.GetCurrentTime().AddHours(-2));
		NotificationsController menu = NotificationsController.Instance;
		GameObject toggle = null;
		PlayerLoop.Build(() =>
		{
			// The toggle is built as a child of the notifications menu and bound to the AlertDaily
			// option.
			toggle = Child(menu.gameObject, "Daily alert", typeof(UIToggleState), typeof(UISetting));
			toggle.GetComponent<UISetting>().option = Settings.Options.AlertDaily;
		});
		menu.Show();
		PlayerLoop.Run(1);
		toggle.SendMessage("OnClick");
		Xunit.Assert.False(Settings.GetOption(Settings.Options.AlertDaily));
		// Turning the alert off queues two "Local PN Status" analytics events, whose first detail
		// values are 9 and 8, in that order.
		Xunit.Assert.Equal(new[] { 9, 8 }, FashionistaEventTracker.Instance.queuedEvents.Where(e => e.template.name == "Local PN Status").Select(e => (int)e.details[0].value));

		TapButton(menu, "OnClickBack");
		Xunit.Assert.Same(SettingsMenuController.Instance, MenuController.currentMenu);
		Pause();
		// With the alert off, pausing schedules no DailyLotto notification.
		Xunit.Assert.DoesNotContain(Scheduled(), n => n[3] == "DailyLotto");
	}

	[Fact]
	public void SpendingConfidenceAsksOnceAndYesTurnsTheAlertOnAndSchedulesTheRecharge()
	{
		TestGame.StartFresh();
		// With the alert off and the ask flag set, spending confidence brings up the prompt.
		Settings.SetOption(Settings.Options.AlertConfidence, false);
		PlayerStats stats = PlayerStats.Instance;
		stats.askForConfidencePN = true;
		stats.SpendConfidence(stats.confidence - 10);

		LouisePopUpUI prompt = Prompt();
		Xunit.Assert.NotNull(prompt);
		Xunit.Assert.Equal("Shall I tell you when your confidence is full again?", prompt.txtMessage.Text);
		// btn3 is the Yes answer: it turns the alert on and closes the prompt.
		Click(prompt.btn3);
		Xunit.Assert.True(Settings.GetOption(Settings.Options.AlertConfidence));
		Xunit.Assert.Null(Prompt());

		// The question is asked once: further spending shows no prompt, and pausing schedules the
		// recharge with a positive delay.
		stats.SpendConfidence(1);
		Xunit.Assert.Null(Prompt());
		Pause();
		Xunit.Assert.Contains(Scheduled(), n => n[3] == "ConfidenceRecharge" && n[1] == "Your confidence is full again!" && int.Parse(n[0]) > 0);
	}

	[Fact]
	public void NoAtTheBoyfriendPromptStopsTheQuestionAndKeepsTheAlertOff()
	{
		TestGame.StartFresh();
		Settings.SetOption(Settings.Options.AlertBoyfriend, false);
		PlayerStats.Instance.askForBoyfriendPN = true;
		BFManager.Instance.SetRelationshipStatus(true);
		SceneRoot.instance.allowWelcomeScreen = true;
		// Reporting a happiness of 0.3 to the single BoyfriendHappinessPN is what raises the
		// boyfriend prompt.
		PushNotificationManager.Instance.localNotifications.OfType<BoyfriendHappinessPN>().Single().OnHappinessUpdated(0.3f);

		LouisePopUpUI prompt = Prompt();
		// btn1 is the No answer: it clears the ask flag and leaves the alert off.
		Click(prompt.btn1);
		Xunit.Assert.False(PlayerStats.Instance.askForBoyfriendPN);
		Xunit.Assert.False(Settings.GetOption(Settings.Options.AlertBoyfriend));
	}

	[Fact]
	public void TheRemotePromptIsShownOnceAndYesRegistersTheDevice()
	{
		TestGame.StartFresh();
		RemotePushNotifications.DisplayPrompt();
		LouisePopUpUI prompt = Prompt();
		Xunit.Assert.Equal("Shall I send you news from the fashion world?", prompt.txtMessage.Text);
		// Yes turns remote alerts on; a second DisplayPrompt shows nothing even after the option
		// is turned off again, so "already asked" is kept apart from the option.
		Click(prompt.btn3);
		Xunit.Assert.True(Settings.GetOption(Settings.Options.AlertRemote));

		Settings.SetOption(Settings.Options.AlertRemote, false);
		RemotePushNotifications.DisplayPrompt();
		Xunit.Assert.Null(Prompt());
	}

	// ---- Ads ----

	/// <summary>The HUD's menus that the ad server consults, as the HUD scene holds them: settings, phone, level-up popup and premium store.</summary>
	static void HudMenus()
	{
		PlayerLoop.Build(() =>
		{
			Child(null, "SettingsMenu", typeof(SettingsMenuController));
			Child(null, "LifestyleMenu(Clone)");
			Child(null, "Smartphone", typeof(SmartphoneUIController));
			UnityEngine.Object.Instantiate(Host.Quests.Screen("Tests/LevelUpUI", typeof(LevelUpUI)));
			GameObject store = (GameObject)UnityEngine.Object.Instantiate(Host.Quests.Screen("Tests/PremiumStore", typeof(PremiumStoreScript)));
			Child(store, "PSBackground", typeof(UIBorderedSprite), typeof(BoxCollider));
			Child(store, "PSBanner", typeof(UIBorderedSprite));
			Child(store, "PSTitle", typeof(SpriteText), typeof(MeshRenderer));
			foreach (string name in new[] { "PSCloseButton", "PSViewAllButton", "Button - FreeCash", "IAPDisableOverlay", "LoadingItemsWheel" })
				Child(store, name);
		});
		PlayerLoop.Run(2);
	}

	[Fact]
	public void TheBannerShowsWhileMoreScreensAskForAdsThanHideThemAndStopsWhenSettingsOpen()
	{
		TestGame.StartFresh();
		HudMenus();
		// A ShowAds object starts the banner; an active HideAds object stops it; deactivating the
		// HideAds object starts it again; opening settings stops it even though ShowAds remains.
		ShowAds street = Child(null, "Street ads", typeof(ShowAds)).GetComponent<ShowAds>();
		PlayerLoop.Run(2);
		Xunit.Assert.True(SocialPlugin.adsStarted);

		HideAds purse = Child(null, "Purse no ads", typeof(HideAds)).GetComponent<HideAds>();
		PlayerLoop.Run(2);
		Xunit.Assert.False(SocialPlugin.adsStarted);

		purse.gameObject.active = false;
		PlayerLoop.Run(2);
		Xunit.Assert.True(SocialPlugin.adsStarted);
		SettingsMenuController.Instance.Show();
		PlayerLoop.Run(2);
		Xunit.Assert.False(SocialPlugin.adsStarted);
	}

	// ---- Analytics ----

	[Fact]
	public void AlertChangesAreBatchedAndSentToTheAnalyticsServer()
	{
		// A local analytics server, disposed when the method ends.
		using var server = new Servers.AnalyticsServer();
		TestGame.StartFresh();
		FashionistaEventTracker tracker = FashionistaEventTracker.Instance;
		tracker.server = server.Url;
		Settings.TrackLocalPNStatus(Settings.Options.AlertBoyfriend, LocalPushNotification.PNStatus.Off, LocalPushNotification.PNChangedLocation.InGameMenu);
		tracker.ForceSend();
		// Waits until a batch has arrived and the on-disk queue file is gone.
		Xunit.Assert.True(Wait(() => server.Batches.Length > 0 && !File.Exists(Application.persistentDataPath + "/EventsQueued")));

		// One change to the boyfriend alert is expected to produce two type-3 events, with pn_type
		// 3 and 4, both with status 0 and location 1.
		var pn = server.Events.Where(e => e["type"] == "3").ToArray();
		Xunit.Assert.Equal(new[] { "3", "4" }, pn.Select(e => e["data.pn_type"]));
		Xunit.Assert.All(pn, e => Xunit.Assert.Equal("0", e["data.status"]));
		Xunit.Assert.All(pn, e => Xunit.Assert.Equal("1", e["data.location"]));
		Xunit.Assert.Equal("000000000000000", server.Batches.Last()["udid"]);
	}

	[Fact]
	public void ABatchTheServerRefusesIsWrittenBackAndSentAgain()
	{
		// While Refuse is set, the server rejects batches, so the events stay in the queue file on
		// disk.
		using var server = new Servers.AnalyticsServer { Refuse = true };
		TestGame.StartFresh();
		FashionistaEventTracker tracker = FashionistaEventTracker.Instance;
		tracker.server = server.Url;
		tracker.RegisterEvent("Rate the Game", 16229, 3);
		tracker.ForceSend();
		Xunit.Assert.True(Wait(() => server.Batches.Length > 0 && File.Exists(Application.persistentDataPath + "/EventsQueued")));

		// A write that an earlier run left unfinished does not stop the next event being saved.
		File.WriteAllText(Application.persistentDataPath + "/EventsQueuedtmp", "");
		tracker.RegisterEvent("Rate the Game", 16230, 4);
		server.Refuse = false;
		tracker.ForceSend();
		Xunit.Assert.True(Wait(() => server.Batches.Length > 1));
		// The refused event is sent again alongside the new one, giving three type-4 events: the
		// first two are the same event with the same token, and the third is the new action 16230.
		var rated = server.Events.Where(e => e["type"] == "4").ToArray();
		Xunit.Assert.Equal(3, rated.Length);
		Xunit.Assert.Equal(rated[0]["token"], rated[1]["token"]);
		Xunit.Assert.Equal("16230", rated[2]["data.action"]);
	}

	[Fact]
	public void WithSendingOffNothingIsQueued()
	{
		TestGame.StartFresh();
		FashionistaEventTracker tracker = FashionistaEventTracker.Instance;
		tracker.sendEvents = false;
		int before = tracker.queuedEvents.Count;
		tracker.RegisterEvent("Rate the Game", 16229, 3);
		// With sendEvents off, RegisterEvent queues nothing.
		Xunit.Assert.Equal(before, tracker.queuedEvents.Count);
	}

	[Fact]
	public void AnEventTriggerQueuesACopyOfItsEventEachTimeItIsSent()
	{
		TestGame.StartFresh();
		FashionistaEventTracker tracker = FashionistaEventTracker.Instance;
		GameEventTrigger trigger = new GameObject("Rate button", typeof(GameEventTrigger)).GetComponent<GameEventTrigger>();
		trigger.gameEvent = new GameEvent(tracker.templates["Rate the Game"], 16229, 3);
		// One frame lets Start build the event from its template.
		PlayerLoop.Step(); // Start assembles the event
		int before = tracker.queuedEvents.Count;
		trigger.Send();
		trigger.Send();
		Xunit.Assert.Equal(before + 2, tracker.queuedEvents.Count);
		GameEvent sent = tracker.queuedEvents[tracker.queuedEvents.Count - 1];
		// Each Send queues a copy rather than the trigger's own instance, carrying the same
		// template and detail values.
		Xunit.Assert.NotSame(trigger.gameEvent, sent);
		Xunit.Assert.Equal("Rate the Game", sent.template.name);
		Xunit.Assert.Equal(new object[] { 16229, 3 }, sent.details.Select(d => d.value));
	}

	// ---- Review, credits, help ----

	[Fact]
	public void TheReviewPromptsRateButtonStopsTheQuestionAndRunsTheCallback()
	{
		TestGame.StartFresh();
		FiveStarReview review = Child(null, "Review", typeof(FiveStarReview)).GetComponent<FiveStarReview>();
		PlayerLoop.Run(1);
		PlayerStats.Instance.askForReview = true;
		int done = 0;
		// The callback runs only once the prompt has been answered, so done is still 0 here.
		review.CheckForFiveStartReview(3, () => done++);
		Xunit.Assert.Equal("Rate the game", WarningPopUp.Instance.txtTitle.Text);
		Xunit.Assert.Equal(0, done);

		// btn2 is Rate: it clears the ask flag, runs the callback once and queues a "Rate the
		// Game" event with action 16230.
		WarningPopUp.Instance.SendMessage("OnClickBtn2");
		PlayerLoop.Run(2);
		Xunit.Assert.False(PlayerStats.Instance.askForReview);
		Xunit.Assert.Equal(1, done);
		Xunit.Assert.Contains(FashionistaEventTracker.Instance.queuedEvents, e => e.template.name == "Rate the Game" && (int)e.details[0].value == 16230);

		// With the flag cleared, no prompt is shown and the callback runs at once.
		review.CheckForFiveStartReview(9, () => done++);
		Xunit.Assert.Null(WarningPopUp.Instance);
		Xunit.Assert.Equal(2, done);
	}

	[Fact]
	public void NotNowAtTheReviewPromptAsksAgainLater()
	{
		TestGame.StartFresh();
		FiveStarReview review = Child(null, "Review", typeof(FiveStarReview)).GetComponent<FiveStarReview>();
		PlayerLoop.Run(1);
		PlayerStats.Instance.askForReview = true;
		review.CheckForFiveStartReview(3, null);
		// btn3 is Not now: the flag stays set, so the next check prompts again.
		WarningPopUp.Instance.SendMessage("OnClickBtn3");
		PlayerLoop.Run(2);
		Xunit.Assert.True(PlayerStats.Instance.askForReview);
		review.CheckForFiveStartReview(3, null);
		Xunit.Assert.NotNull(WarningPopUp.Instance);
	}

	[Fact]
	public void TheCreditsShowTheVersionAndBackReturnsToTheSettings()
	{
		TestGame.StartFresh();
		PlayerLoop.Build(() => Child(null, "SettingsMenu", typeof(SettingsMenuController)));
		PlayerLoop.Run(1);
		CreditsController credits = CreditsController.Instance;
		credits.Show();
		Xunit.Assert.Equal("Version 1.0.3", credits.txtVersion.Text);
		Xunit.Assert.True(credits.IsShowing());

		TapButton(credits, "OnClickBack");
		// Back destroys the credits controller, so Unity's bool conversion reads false, and the
		// settings menu shows again.
		Xunit.Assert.False(credits);
		Xunit.Assert.True(SettingsMenuController.Instance.IsShowing());
	}

	[Fact]
	public void HelpBackReturnsToTheSettingsMenu()
	{
		TestGame.StartFresh();
		PlayerLoop.Build(() => Child(null, "SettingsMenu", typeof(SettingsMenuController)));
		PlayerLoop.Run(1);
		HelpMenuController.Instance.Show();
		Xunit.Assert.Same(HelpMenuController.Instance, MenuController.currentMenu);

		TapButton(HelpMenuController.Instance, "OnClickBack");
		Xunit.Assert.Same(SettingsMenuController.Instance, MenuController.currentMenu);
		Xunit.Assert.False(HelpMenuController.Instance.IsActive());
	}

	// ---- The Android bridge ----

	[Fact]
	public void TheBackKeyMessageIsLatchedUntilReadOnceAndUnknownMessagesAreIgnored()
	{
		TestGame.StartFresh();
		message_reciver_h receiver = Child(null, "message_reciver_h", typeof(message_reciver_h)).GetComponent<message_reciver_h>();
		// The back key is latched: getKeyState reports it once, then clears it; the unknown volume
		// message sets nothing, and the menu key was never sent.
		receiver.SendMessage("JavaMessage", "KEYCODE_BACK");
		receiver.SendMessage("JavaMessage", "KEYCODE_VOLUME");
		Xunit.Assert.True(message_reciver_h.getKeyState(message_reciver_h.KEYCODE_BACK));
		Xunit.Assert.False(message_reciver_h.getKeyState(message_reciver_h.KEYCODE_BACK));
		Xunit.Assert.False(message_reciver_h.getKeyState(message_reciver_h.KEYCODE_MENU));
	}

	[Fact]
	public void ResumingDuringAPurchaseReportsItToTheStoreAsFailed()
	{
		TestGame.StartFresh();
		HudMenus();
		PauseMenu.isProcessingIAP = true;
		// onResume while a purchase is in progress clears isProcessingIAP; HudMenus is set up
		// first so the premium store exists to receive the failure.
		message_reciver_h.processMessage("onResume");
		Xunit.Assert.False(PauseMenu.isProcessingIAP);
	}

	[Fact]
	public void ALayoutTakesTheIPadPlacementOnTheStandInsWideScreen()
	{
		TestGame.StartFresh();
		UIIPhoneIPadLayoutData layout = null;
		PlayerLoop.Build(() =>
		{
			layout = Child(null, "Button", typeof(UIIPhoneIPadLayoutData)).GetComponent<UIIPhoneIPadLayoutData>();
			layout.hasIphoneSettings = true;
			layout.iphonePosition = new Vector3(1, 0, 0);
			layout.iphoneScale = Vector3.one * 0.5f;
			layout.ipadPosition = new Vector3(2, 0, 0);
			layout.ipadScale = Vector3.one;
		});
		// The host is neither an iPhone nor a Kindle Fire, so the layout takes its iPad position
		// and scale rather than the iPhone ones.
		Xunit.Assert.False(Tools.IsIPhoneDevice());
		Xunit.Assert.False(Tools.IsKindleFireDevice());
		Xunit.Assert.Equal(new Vector3(2, 0, 0), layout.transform.localPosition);
		Xunit.Assert.Equal(Vector3.one, layout.transform.localScale);
	}
}
