// The texts that ship (Files/en, Files/fr): a story quest's intro and dialog, the job board, a level-up post and the
// achievements menu show their rows, in English and, once French is chosen on the language screen, in French.
using UnityEngine;
using Xunit;

public class TextsTests
{
	/// <summary>
	/// From a created character: quest 20's intro (title, intro) and dialog (title, story) opened from the quest bar, the
	/// first job of the job board, the level-3 rank on the level-up popup and its blog post, and Queen Bee's menu row title.
	/// </summary>
	static string[] ShownTexts()
	{
		QuestBarUI bar = QuestScreenTests.Bar();
		MissionUIController mission = ((GameObject)Object.Instantiate(Host.Quests.Screen("Tests/MissionUI", typeof(MissionUIController)))).GetComponent<MissionUIController>();
		PlayerLoop.Step();
		bar.QueueQuest(PlayerQuests.Instance.AddQuest(20, false));
		PlayerLoop.Run(10);
		bar.scrollList.transform.Find("Quest Icon 20").SendMessage("OnClickIcon");
		string[] intro = { mission.missionTitle.Text, mission.missionDescription.Text };
		mission.SendMessage("OnClickOkayButton");
		PlayerLoop.Run(2);
		QuestUIController quest = QuestUIController.Instance;

		// the job board: its grid and a job row as the job list prefab holds them
		GameObject row = TestGame.Child(null, "JobItem", typeof(JobItem));
		JobItem job = row.GetComponent<JobItem>();
		job.txtJobName = TestGame.Child<SpriteText>(row, "Name");
		job.barXP = TestGame.Child(row, "BarXP", typeof(UISprite), typeof(UISpriteProgressBar)).GetComponent<UISpriteProgressBar>();
		PlayerLoop.RegisterResource("Tests/JobItem", row);
		GameObject board = new GameObject("JobBoard");
		board.active = false;
		GridOfJobs grid = board.AddComponent<GridOfJobs>();
		grid.prefab = row;
		grid.maxColumns = 1;
		grid.maxRows = 30;
		grid.scrollViewCamera = TestGame.Child(board, "ScrollCamera", typeof(Camera)).GetComponent<Camera>();
		board.active = true;
		PlayerLoop.Step();
		grid.Refresh();
		PlayerLoop.Run(() => board.GetComponentsInChildren<JobItem>().Length > 0, 300);

		LevelUpUI levelUp = StatsTests.NewLevelUpUI();
		PlayerStats.Instance.AddExperience(105);
		levelUp.SendMessage("OnClickOkay");
		PlayerStats.Instance.AddExperience(105);	// level 3
		string rank = levelUp.txtLevelRank.Text;
		levelUp.SendMessage("OnClickOkay");	// posts the level-up on her blog

		AchievementMenuItem achievement = ((GameObject)Object.Instantiate(AchievementTests.AchievementRow())).GetComponent<AchievementMenuItem>();
		achievement.SetData(Achievement.list.Find(a => a is ACQueenBee));

		Xunit.Assert.Empty(PlayerLoop.Exceptions);
		return new[] { intro[0], intro[1], quest.titleTextDialog.Text, quest.questTextDialog.Text, board.GetComponentInChildren<JobItem>().txtJobName.Text,
			rank, PlayerBlog.Instance.entries[0].GetText(Blog.Entry.Location.Blog), achievement.achievementTitle.Text };
	}

	[Fact]
	public void AQuestsScreensTheJobBoardALevelUpPostAndTheAchievementsMenuShowTheirTexts()
	{
		TestGame.StartCreated();
		Xunit.Assert.Equal(new[] { "A Working Girl", "A girl has to earn her own money. Why not take a few jobs?", "A Working Girl",
			"Fashion isn't free. Open the job board on your phone and do a few jobs to earn some coins.", "Flyer Girl",
			"Trendsetter", "I reached level 3: Trendsetter!", "Queen Bee" }, ShownTexts());
	}

	[Fact]
	public void AfterChoosingFrenchThoseScreensShowFrench()
	{
		TestGame.StartCreated();
		try
		{
			UISetLanguage french = new GameObject("FR").AddComponent<UISetLanguage>();
			french.language = Languages.FR;
			UISetLanguage confirm = new GameObject("Confirm").AddComponent<UISetLanguage>();
			confirm.confirmLanguage = true;
			french.SendMessage("OnClick");
			confirm.SendMessage("OnClick");
			french.gameObject.active = confirm.gameObject.active = false;	// the language screen is left
			Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());

			Xunit.Assert.Equal(new[] { "Une fille qui travaille", "Une fille doit gagner son propre argent. Pourquoi ne pas faire quelques petits boulots ?",
				"Une fille qui travaille", "La mode, ça coûte cher. Ouvre le tableau des boulots sur ton téléphone et fais quelques petits boulots pour gagner des pièces.",
				"Distributrice de flyers", "Lanceuse de tendances", "J'ai atteint le niveau 3 : Lanceuse de tendances !", "Reine des abeilles" },
				System.Array.ConvertAll(ShownTexts(), s => s.Replace('\u00A0', ' ')));
		}
		finally { LocalizationText.SetLanguage(Languages.EN); }
	}
}
