// Screens reached from their buttons on a named player past the tutorial: the purse's celebrity collection, a warning's third button and a poster's invitation.
using UnityEngine;
using Xunit;

public class ScreensTests
{
	[Fact]
	public void ThePursesCelebritiesButtonListsARowPerCategoryOnTheFirstTap()
	{
		TestGame.StartCreated();
		EventsManager.Instance.Celebrities[0].completed = true;	// Miss Gala's party won
		PurseMenuController.Instance.Show();
		TestGame.TapButton(PurseMenuController.Instance, "OnClickCelebrities");
		CelebrityCollectionsController menu = CelebrityCollectionsController.Instance;
		Xunit.Assert.True(PlayerLoop.Run(() => menu.GetComponentsInChildren<CelebrityListItem>().Length > 0, 300), "no rows");
		CelebrityListItem[] rows = menu.GetComponentsInChildren<CelebrityListItem>();
		Xunit.Assert.Equal(new[] { "FamousFaces", "PaparazziMagnets", "SparklingSuperstars" }, System.Array.ConvertAll(rows, r => r.categoryTxt.Text));
		PlayerLoop.Run(2);	// the rows start and fill their icons
		Xunit.Assert.Equal(new[] { "Miss Gala", "?" }, System.Array.ConvertAll(new[] { rows[0], rows[1] }, r => r.GetComponentInChildren<CelebrityIcon>().npcName.Text));
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void WithAHUDUpAWarningsThirdButtonLabelledToStayOpenRunsItsMethod()
	{
		StatsTests.StartNamedPlayer();
		StatsTests.NewHUD();
		FiveStarReview review = TestGame.Child(null, "Review", typeof(FiveStarReview)).GetComponent<FiveStarReview>();
		PlayerLoop.Run(1);
		// A third button labelled EXTRA_TEXT_068 keeps the warning open: only the comparison of the label's text can match it.
		WarningPopUp.Show(LocalizationText.GetText("REVIEW_REQUEST"), LocalizationText.GetText("REVIEW_REQUEST_TITLE"), null, null, LocalizationText.GetText("EXTRA_TEXT_068"),
			MessageBox.IconType.None, false, review, null, null, "OnClickNotRightNow", null);
		WarningPopUp.Instance.SendMessage("OnClickBtn3");
		PlayerLoop.Run(2);
		Xunit.Assert.Contains(FashionistaEventTracker.Instance.queuedEvents, e => e.template.name == "Rate the Game" && (int)e.details[0].value == 16229);
	}

	[Fact]
	public void APostersSpecialInvitationOkOpensTheEventListings()
	{
		TestGame.StartCreated();
		EnvironmentClick poster = Scenery(EnvironmentClick.EnvironmentType.Poster);
		poster.SendMessage("EmulatedOnMouseTap", Vector2.zero);
		PlayerLoop.Run(150);	// the walk and the search bar
		WarningPopUp.Instance.btn2.GetComponent<UIInvokeWhenClicked>().SendMessage("OnClick");	// OK
		PlayerLoop.Run(2);
		Xunit.Assert.Same(EventListingsController.Instance, MenuController.currentMenu);
		Xunit.Assert.True(EventListingsController.Instance.IsActive());
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	/// <summary>A scenery object of the street scene with its stand point, and the search bar, with scenery searches open.</summary>
	internal static EnvironmentClick Scenery(EnvironmentClick.EnvironmentType type)
	{
		PlayerQuests.Instance.questsCompleted.Add(9);	// scenery searches open
		EnvironmentClick target = null;
		PlayerLoop.Build(() =>
		{
			target = TestGame.Child(null, type.ToString(), typeof(EnvironmentClick)).GetComponent<EnvironmentClick>();
			target.type = type;
			TestGame.Child(target.gameObject, "StandPoint").transform.position = new Vector3(1, 0, 0);
			GameObject bar = TestGame.Child(null, "SearchBar", typeof(SearchBarUI));
			bar.GetComponent<SearchBarUI>().searchBarRoot = TestGame.Child(bar, "Root");
		});
		PlayerLoop.Run(2);
		return target;
	}
}
