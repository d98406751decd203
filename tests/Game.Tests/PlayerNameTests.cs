// Naming the player: the name field (UIPlayerName), its OK button (CheckPlayerName), the HUD label and the banned-word list.
using System.Collections;
using UnityEngine;
using Xunit;

public class PlayerNameTests
{
	UIPlayerName mInput;
	CheckPlayerName mOk;

	// The name popup as its prefab holds it: the field with its label, and the OK button that checks the label.
	void ShowNamePopup()
	{
		GameObject field = new GameObject("NameInput", typeof(SpriteText), typeof(UIPlayerName));
		mInput = field.GetComponent<UIPlayerName>();
		mOk = new GameObject("OK").AddComponent<CheckPlayerName>();
		mOk.nameText = field.GetComponent<SpriteText>();
		mOk.nameToUpdate = mInput;
		PlayerLoop.Run(2);
	}

	// The device keyboard hands its text over when it closes.
	void Type(string name)
	{
		mInput.EditText(name, true);
		PlayerLoop.Run(3);
	}

	[Fact]
	public void AGoodNameIsKeptAndShownAfterRestartAndABannedOneIsRefused()
	{
		TestGame.StartFresh();
		ShowNamePopup();
		Xunit.Assert.Equal("Player", mInput.text);

		Type("Anna");
		mOk.SendMessage("OnClick");
		Xunit.Assert.Equal("Anna", Player.Instance.name);
		Xunit.Assert.Equal("Anna", Profile.Instance.GetString("Name"));

		Type("Anna the Badword");
		Xunit.Assert.Equal("Player", mInput.text);
		Xunit.Assert.Equal("Anna", Player.Instance.name);
		Xunit.Assert.Equal(LocalizationText.GetText("NEWFEATURES_TEXT_22"), WarningPopUp.Instance.txtMessage.Text);

		// Past character creation and the tutorial, out on the street: the start keeps this profile.
		Profile.Instance.Set("IsCharacterCreated", 1);
		PlayerStats.Instance.SetTutorialStage(PlayerStats.TutorialStage.Completed);
		LoadingScreen.Load("Montaigne");
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		TestGame.Restart();
		SpriteText hud = new GameObject("PlayerName", typeof(SpriteText), typeof(UIPlayerNameText)).GetComponent<SpriteText>();
		PlayerLoop.Run(1);
		Xunit.Assert.Equal("Anna", hud.Text);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void ABannedWordLateInTheListIsStillRefusedWhenTheCheckSpansFrames()
	{
		TestGame.StartFresh();
		ShowNamePopup();
		Type("Anna");
		// The list is long enough that the check yields before it reaches "twerp".
		Type("Anna the Twerp");
		Xunit.Assert.Equal("Player", mInput.text);
		Xunit.Assert.Equal("Anna", Player.Instance.name);
		Xunit.Assert.False(BannedWords.badWordFound);
	}

	[Fact]
	public void AnEmptyNameIsRefusedAndTheDefaultShownButNotSaved()
	{
		TestGame.StartFresh();
		ShowNamePopup();
		mOk.nameText.Text = "   ";
		mOk.SendMessage("OnClick");
		Xunit.Assert.Equal(LocalizationText.GetText("EXTRA_TEXT_033"), WarningPopUp.Instance.txtMessage.Text);
		Xunit.Assert.Equal("Player", mOk.nameText.Text);
		Xunit.Assert.Equal("", Profile.Instance.GetString("Name"));
	}

	[Theory]
	[InlineData("so-BADWORD!", true)]
	[InlineData("a very rude phrase", true)]
	[InlineData("badwords", false)]
	[InlineData("Anna", false)]
	public void BannedWordsMatchWholeWordsInAnyCaseBetweenDelimiters(string text, bool banned)
	{
		BannedWords.PopulateBannedWordList();
		IEnumerator check = BannedWords.ContainsBannedWord(text);
		while (check.MoveNext()) { }
		Xunit.Assert.Equal(banned, BannedWords.badWordFound);
	}
}
