// Quest screens and the quest bar: the bar as the HUD holds it (QuestBarUI, its animated background, the icon prefab),
// the mission screen, the quest screen (GUI/QuestUI) with its buttons, completion, rewards and the blog headline.
using UnityEngine;
using Xunit;
using static TestGame;

public class QuestScreenTests
{
	// A created character past the tutorial.
	static PlayerQuests StartCreated()
	{
		TestGame.StartCreated();
		return PlayerQuests.Instance;
	}

	/// <summary>
	/// The quest bar as the HUD holds it: the scroll list, the icon bounds, the background with its animator, the icon prefab
	/// (banner with its text, the random-quest frames named after the icons), shown as the HUD does once it is up.
	/// </summary>
	internal static QuestBarUI Bar()
	{
		GameObject icon = new GameObject("QuestIcon");
		icon.active = false;
		QuestBarIcon iconScript = icon.AddComponent<QuestBarIcon>();
		iconScript.bannerRoot = Child(icon, "Banner");
		Child(iconScript.bannerRoot, "Text", typeof(SpriteText));
		iconScript.randomQuestIconsRoot = Child(icon, "RandomQuestIcons");
		Child(iconScript.randomQuestIconsRoot, "Battle", typeof(UISprite));
		iconScript.celebrityQuestIconsRoot = Child(icon, "CelebrityQuestIcons");
		Child(icon, "Button", typeof(BoxCollider));
		PlayerLoop.RegisterResource("Tests/QuestIcon", icon);

		GameObject go = new GameObject("QuestBar");
		go.active = false;
		QuestBarUI bar = go.AddComponent<QuestBarUI>();
		bar.scrollList = Child(go, "ScrollList");
		bar.minIconPosition = Child(go, "Top").transform;
		bar.minIconPosition.localPosition = new Vector3(0, 100, 0);
		bar.maxIconPosition = Child(go, "Bottom").transform;
		bar.maxIconPosition.localPosition = new Vector3(0, -200, 0);
		bar.pushNotificationText = Child(go, "Count", typeof(SpriteText)).GetComponent<SpriteText>();
		Child(go, "Background", typeof(UIBorderedSprite), typeof(QuestBarAnimator));
		bar.questIconPrefab = icon;
		go.active = true;
		PlayerLoop.Step();
		bar.Hide(false);
		return bar;
	}

	static QuestBarIcon Icon(QuestBarUI bar, int questID)
	{
		Transform t = bar.scrollList.transform.Find("Quest Icon " + questID);
		return t == null ? null : t.GetComponent<QuestBarIcon>();
	}

	[Fact]
	public void AQuestFromTheBarIsIntroducedCompletedRewardedBloggedAndReplacedByTheNextOne()
	{
		PlayerQuests quests = StartCreated();
		PlayerStats stats = PlayerStats.Instance;
		QuestBarUI bar = Bar();
		MissionUIController mission = ((GameObject)Object.Instantiate(Host.Quests.Screen("Tests/MissionUI", typeof(MissionUIController)))).GetComponent<MissionUIController>();
		PlayerLoop.Step();

		bar.QueueQuest(quests.AddQuest(20, false)); // "do 3 jobs" (then quest 61)
		PlayerLoop.Run(10);
		Xunit.Assert.Equal(1, bar.GetNumQuests());
		Xunit.Assert.True(bar.isBarExpanded); // a new quest opens the bar

		Icon(bar, 20).SendMessage("OnClickIcon"); // the first click introduces the story quest
		Xunit.Assert.True(mission.IsActive());
		Xunit.Assert.Equal(quests.GetQuest(20).titleText, mission.missionTitle.Text);
		mission.SendMessage("OnClickOkayButton"); // then the quest screen
		PlayerLoop.Run(2);
		QuestUIController ui = QuestUIController.Instance;
		Xunit.Assert.Same(quests.GetQuest(20), QuestUIController.mCurrentQuest);
		TapButton(ui, "btnDialogOK");

		quests.UpdateJobDone();
		Xunit.Assert.Equal(LocalizationText.GetText("QUEST_HUD_PROGRESS"), Icon(bar, 20).bannerRoot.GetComponentInChildren<SpriteText>().Text);
		int coins = stats.coins, xp = stats.currentXP;
		quests.UpdateJobDone();
		quests.UpdateJobDone(); // the completion screen pays the rewards
		PlayerLoop.Run(2);
		Xunit.Assert.Equal(coins + stats.CalculateCoinRewardWithBonuses(50), stats.coins);
		Xunit.Assert.True(stats.currentXP > xp);
		Xunit.Assert.True(QuestUIController.isCompletedScreenUp);

		TapButton(ui, "btnCompletedOK");
		PlayerLoop.Run(2);
		string headline = QuestUIController.mCurrentQuest.blogStatus1Text;
		Xunit.Assert.Equal(headline, ui.positiveBlog.Text);
		TapButton(ui, "PostBlogPositive"); // closes: the icon leaves the bar, the next quest takes its place
		Xunit.Assert.False(QuestUIController.isCompletedScreenUp);
		Xunit.Assert.Equal(headline, PlayerBlog.Instance.entries[0].GetText(Blog.Entry.Location.Blog));
		Xunit.Assert.DoesNotContain(ui.GetComponentsInChildren<UIButton>(), b => b.collider.enabled); // the closed screen takes no tap
		PlayerLoop.Run(60);
		Xunit.Assert.Null(Icon(bar, 20));
		Xunit.Assert.NotNull(Icon(bar, 61));
		Xunit.Assert.Equal("1", bar.pushNotificationText.Text);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void APlayerAboveLevelFiveWithoutTheLevelSixQuestGetsItOnTheBarOnceTheBarIsUp()
	{
		PlayerQuests quests = StartCreated();
		typeof(PlayerStats).GetField("mLevelIndex", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(PlayerStats.Instance, 5); // level 6
		PlayerLoop.Run(3);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
		QuestBarUI bar = Bar();
		PlayerLoop.Run(10);
		Xunit.Assert.True(quests.IsQuestActive(70));
		Xunit.Assert.NotNull(Icon(bar, 70));
	}

	[Fact]
	public void TheMissionScreenOpensOnlyOnceAndNeverForRandomQuests()
	{
		PlayerQuests quests = StartCreated();
		QuestBarUI bar = Bar();
		MissionUIController mission = ((GameObject)Object.Instantiate(Host.Quests.Screen("Tests/MissionUI", typeof(MissionUIController)))).GetComponent<MissionUIController>();
		quests.AddQuest(61, false);
		quests.CompleteQuest(61); // opens the battle random quests
		PlayerLoop.Run(2);
		QuestUIController.Instance.SendMessage("Close");
		Quest random = quests.quests.Find(q => quests.IsQuestRandom(q.ID)); // queued on the bar as it was generated
		bar.QueueQuest(quests.AddQuest(20, false));
		PlayerLoop.Run(10);
		Xunit.Assert.NotNull(Icon(bar, random.ID));

		Icon(bar, 20).SendMessage("OnClickIcon");
		mission.SendMessage("OnClickOkayButton");
		PlayerLoop.Run(2);
		TapButton(QuestUIController.Instance, "btnDialogOK");
		Icon(bar, 20).SendMessage("OnClickIcon"); // the second time: the quest screen at once
		PlayerLoop.Run(2);
		Xunit.Assert.False(mission.IsActive());
		Xunit.Assert.Same(quests.GetQuest(20), QuestUIController.mCurrentQuest);
		TapButton(QuestUIController.Instance, "btnDialogOK");

		Icon(bar, random.ID).SendMessage("OnClickIcon");
		PlayerLoop.Run(2);
		Xunit.Assert.False(mission.IsActive());
		Xunit.Assert.Same(random, QuestUIController.mCurrentQuest);
		TapButton(QuestUIController.Instance, "btnDialogOK");

		QuestUIController.Instance.ShowQuest(quests.AddQuest(3, false)); // a flirt: no Go now
		PlayerLoop.Run(2);
		Xunit.Assert.False(QuestUIController.Instance.btnGoNow.collider.enabled);
	}
}
