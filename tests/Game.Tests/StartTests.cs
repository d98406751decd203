// The start, scene loading and the saved profile: Preloader, "_Start", LoadingScreen's stages, the first level,
// the zones kept in the profile, and the profile saved on quit and read back by the next start.
using System;
using System.Globalization;
using UnityEngine;
using Xunit;

public class StartTests
{
	/// <summary>
	/// Starts the load through LoadingScreen and fails the test if the host loop reports that the
	/// level never finished loading, so callers can read the new scene as soon as this returns.
	/// </summary>
	static void LoadAndWait(string scene)
	{
		LoadingScreen.Load(scene);
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded(), "the level did not load");
	}

	[Fact]
	public void NewProfileLandsOnTheWelcomeScreenAndASavedOneOnItsZone()
	{
		TestGame.StartFresh();
		Xunit.Assert.Equal("WelcomeScreen", Application.loadedLevelName);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);

		// The character is created when her name is accepted.
		GameObject nameScreen = new GameObject("NameScreen", typeof(SpriteText), typeof(CheckPlayerName));
		nameScreen.GetComponent<CheckPlayerName>().nameText = nameScreen.GetComponent<SpriteText>();
		nameScreen.GetComponent<SpriteText>().Text = "Ann";
		nameScreen.SendMessage("OnClick");
		PlayerStats.Instance.SetTutorialStage(PlayerStats.TutorialStage.Completed);
		LoadAndWait("Montaigne");
		LoadAndWait("Fitting Room");
		// The scene name asked for and the scene that loads differ here: "Fitting Room" lands on
		// "Customization".
		Xunit.Assert.Equal("Customization", Application.loadedLevelName);
		// LoadPrevious goes back to Montaigne, the zone that was current before the dressing
		// scene.
		LoadingScreen.LoadPrevious();
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal("Montaigne", Application.loadedLevelName);

		TestGame.Restart();
		Xunit.Assert.Equal("Montaigne", Application.loadedLevelName);
		// After the return the profile still names the dressing scene as the previous zone,
		// because it was the last zone left.
		Xunit.Assert.Equal("Customization", Profile.Instance.GetString("Previous Zone"));
		Xunit.Assert.Equal("Ann", Profile.Instance.GetString("Name"));
	}

	[Fact]
	public void NavigationButtonsLoadTheSceneTheyName()
	{
		TestGame.StartFresh();
		GameObject button = new GameObject("Button", typeof(UILoadScene));
		button.GetComponent<UILoadScene>().sceneName = "Casino";
		button.SendMessage("OnClick");
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal("Casino", Application.loadedLevelName);

		// UIStartGame goes through "_Start" first, and one frame is enough for "_Start" to be the
		// loaded level before the next load finishes.
		new GameObject("Start", typeof(UIStartGame)).SendMessage("OnClick");
		PlayerLoop.Run(1);
		Xunit.Assert.Equal("_Start", Application.loadedLevelName);
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal("WelcomeScreen", Application.loadedLevelName);	// "_Start" again leads a new profile back to its first screen
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void ProfileValuesSurviveARestart()
	{
		TestGame.StartFresh();
		// A profile without a created and named character starts over, so the character is made first.
		Profile.Instance.Set("IsCharacterCreated", 1);
		Profile.Instance.Set("Name", "Ann");
		PlayerStats.Instance.SetTutorialStage(PlayerStats.TutorialStage.Completed);
		LoadAndWait("LatinQuarter");
		Profile.Instance.Set("AnInt", 42);
		Profile.Instance.Set("AFloat", 2.5f);
		Profile.Instance.Set("AString", "a=b;c|d&e");
		// The string value holds separator characters, and the list is kept as space-separated
		// numbers that GetProfileList reads back as integers.
		Profile.Instance.Set("AList", "3 5 8");
		PlayerStats.Instance.AddCoins(7);
		int coins = PlayerStats.Instance.coins;

		TestGame.Restart();
		Xunit.Assert.False(Profile.Instance.isFirstLaunch);
		Xunit.Assert.Equal(42, Profile.Instance.GetInt("AnInt"));
		Xunit.Assert.Equal(2.5f, Profile.Instance.GetFloat("AFloat"));
		Xunit.Assert.Equal("a=b;c|d&e", Profile.Instance.GetString("AString"));
		Xunit.Assert.Equal(new[] { 3, 5, 8 }, Profile.Instance.GetProfileList("AList"));
		Xunit.Assert.Equal(coins, PlayerStats.Instance.coins);

		// With the profile cleared, the restart finds no such key, and GetInt gives 0 for it.
		Profile.Clear();
		TestGame.Restart();
		Xunit.Assert.Equal(0, Profile.Instance.GetInt("AnInt"));
	}

	[Fact]
	public void TheLastLoginDateReadsBackWhateverTheMachineCulture()
	{
		TestGame.StartFresh();
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			// de-DE writes dates day first with dots, so this round trip shows that the stored
			// last-login date reads back as written whatever the current culture; the finally
			// restores the culture for the other tests.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			LoadingScreen.SetLastLoginDate(new DateTime(2026, 3, 4));
			Xunit.Assert.Equal(new DateTime(2026, 3, 4), LoadingScreen.GetLastLoginDate());
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}
}
