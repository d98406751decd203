// Merging: the merge board as its scene holds it (MergeListingsController on a sliding window, GridOfRecipes with its
// MergeItem cards), a merge that spends a gem and a ring base for a style boost, the override question, saving, and
// the merge tutorial's repair at start.
using UnityEngine;
using Xunit;

public class MergeTests
{
	// A created character past the tutorial, so that the profile is kept across a restart.
	static void StartCreated()
	{
		TestGame.StartCreated();
	}

	/// <summary>The merge board: the controller on its sliding window, the recipe grid under it with its scroll camera and card prefab.</summary>
	internal static MergeListingsController Board()
	{
		GameObject board = (GameObject)Object.Instantiate(Host.Quests.Screen("Tests/MergeBoard", typeof(MergeListingsController)));
		UISlidingWindow window = board.AddComponent<UISlidingWindow>();
		window.activeState = UISlidingWindow.State.Opened;
		window.inactivePos = new Vector3(0, -500, 0);
		MergeListingsController controller = board.GetComponent<MergeListingsController>();
		GameObject gridObject = new GameObject("GridOfRecipes");
		gridObject.active = false;
		gridObject.transform.parent = controller.scrollList.transform;
		GridOfRecipes grid = gridObject.AddComponent<GridOfRecipes>();
		grid.prefab = Host.Quests.Screen("Tests/MergeItem", typeof(MergeItem));
		grid.scrollViewCamera = new GameObject("ScrollCamera", typeof(Camera)).GetComponent<Camera>();
		grid.scrollViewCamera.transform.parent = gridObject.transform;
		grid.slidingWindow = window;
		gridObject.active = true;
		PlayerLoop.Step(); // the controller claims Instance and its grid, the window hides its children
		return controller;
	}

	/// <summary>Opens the board (the phone's merge button) and waits until the cards are listed, in recipe order.</summary>
	static MergeItem[] Open(MergeListingsController board)
	{
		board.Show();
		return Cards(board);
	}

	internal static MergeItem[] Cards(MergeListingsController board)
	{
		PlayerLoop.Run(() => board.GetComponentsInChildren<MergeItem>().Length > 0, 300);
		PlayerLoop.Step(); // the cards start
		return board.GetComponentsInChildren<MergeItem>();
	}

	// The override question's "yes", and the frame its Invoke runs in.
	static void Yes()
	{
		WarningPopUp.Instance.SendMessage("OnClickBtn2");
		PlayerLoop.Run(2);
	}

	[Fact]
	public void AMergeSpendsAGemAndARingBaseStartsTheBoostAndTheCountsSurviveARestart()
	{
		StartCreated();
		MergeItem.numberOfGems[(int)MergeItem.TypesOfGems.Green] = 2;
		MergeItem.numberOfBases[(int)MergeItem.TypesOfBases.RingStat10] = 1;
		MergeListingsController board = Board();
		MergeItem[] cards = Open(board);
		Xunit.Assert.Equal(30, cards.Length);
		MergeItem greenOn10 = cards[6 + 1]; // six gems per base: RingStat10 row, Green
		Xunit.Assert.Equal("X2", greenOn10.txtNumberOfGems.Text);

		greenOn10.SendMessage("OnClickDoMerge");
		Clothing clothes = PlayerClothes.Instance.clothing;
		Xunit.Assert.Equal(10, clothes.buffNightlife);
		Xunit.Assert.Equal(0, clothes.buffCasual);
		Xunit.Assert.True(Clothing.isBuffActive);
		Xunit.Assert.Equal("3", board.txtBattlesLeft.Text);
		Xunit.Assert.Equal("X1", greenOn10.txtNumberOfGems.Text);
		Xunit.Assert.Equal("X0", greenOn10.txtNumberOfBases.Text);

		TestGame.Restart();
		Xunit.Assert.Equal("0|1|0|0|0|0", Profile.Instance.GetString("numberOfGems"));
		Board();
		Xunit.Assert.Equal(1, MergeItem.GetNumberOfGems(MergeItem.TypesOfGems.Green));
		Xunit.Assert.Equal(0, MergeItem.GetNumberOfBases(MergeItem.TypesOfBases.RingStat10));
		Xunit.Assert.Equal(3, Clothing.buffedBattlesLeft);
		Xunit.Assert.True(Clothing.isBuffActive);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void AnActiveBoostIsOnlyReplacedAfterTheQuestionAndNeverWithoutABase()
	{
		StartCreated();
		MergeItem.numberOfGems[(int)MergeItem.TypesOfGems.Blue] = 3;
		MergeItem.numberOfBases[(int)MergeItem.TypesOfBases.RingStat5] = 1;
		MergeItem.numberOfBases[(int)MergeItem.TypesOfBases.RingStat40] = 1;
		MergeItem[] cards = Open(Board());
		Clothing clothes = PlayerClothes.Instance.clothing;
		cards[5].SendMessage("OnClickDoMerge"); // Blue on RingStat5: casual and formal +5
		Xunit.Assert.Equal(5, clothes.buffFormal);

		cards[24 + 5].SendMessage("OnClickDoMerge"); // Blue on RingStat40 asks first
		Xunit.Assert.Equal(5, clothes.buffCasual);
		Xunit.Assert.Equal(1, MergeItem.numberOfBases[(int)MergeItem.TypesOfBases.RingStat40]);
		Yes();
		Xunit.Assert.Equal(40, clothes.buffCasual);
		Xunit.Assert.Equal(40, clothes.buffFormal);
		Xunit.Assert.Equal(1, MergeItem.numberOfGems[(int)MergeItem.TypesOfGems.Blue]);

		cards[5].SendMessage("OnClickDoMerge"); // no RingStat5 base left: the last base value must not be reused
		Yes();
		Xunit.Assert.Equal(0, MergeItem.numberOfBases[(int)MergeItem.TypesOfBases.RingStat5]);
		Xunit.Assert.Equal(1, MergeItem.numberOfGems[(int)MergeItem.TypesOfGems.Blue]);
		Xunit.Assert.Equal(40, clothes.buffCasual);
	}

	[Fact]
	public void ABoardBuiltAgainListsEachRecipeOnce()
	{
		StartCreated();
		MergeListingsController board = Board();
		Xunit.Assert.Equal(30, Open(board).Length);
		Object.Destroy(board.gameObject); // leaving the scene
		PlayerLoop.Step();
		Xunit.Assert.Equal(30, Open(Board()).Length);
	}

	[Fact]
	public void AnUnfinishedMergeTutorialTakesItsRingBaseBackOnceNotOnEveryLaunch()
	{
		StartCreated();
		TutorialManager tutorial = TutorialManager.Instance;
		tutorial.StartTutorial(TutorialManager.FeatureTutorialType.MergingItems);
		tutorial.RunStageMethod(0); // the "View Merge Screen" stage hands one ring base
		Xunit.Assert.True(tutorial.MergeTutorialRingBaseGiven);

		TestGame.Restart(); // quit in the middle of the tutorial: the base is taken back
		Xunit.Assert.False(TutorialManager.Instance.MergeTutorialRingBaseGiven);

		TestGame.Restart();
		Xunit.Assert.Equal(0, MergeItem.numberOfBases[0]); // nothing more is taken
		Xunit.Assert.Equal(0, MergeItem.numberOfGems[0]);
	}
}
