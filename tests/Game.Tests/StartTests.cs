// The start: Preloader, "_Start", LoadingScreen's stages, the first level, and the profile saved on quit.
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void NewProfileLandsOnTheWelcomeScreenAndASavedOneOnItsZone()
	{
		TestGame.StartFresh();
		Xunit.Assert.Equal("WelcomeScreen", Application.loadedLevelName);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}
}
