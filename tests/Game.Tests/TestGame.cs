// Boots the game as the host does, in a fresh save folder, so that each test runs through the game's own start.
using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
	/// <summary>Starts the game from nothing in a new save folder and runs until the first level has loaded.</summary>
	public static void StartFresh()
	{
		PlayerLoop.Reset();
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
		Start();
	}

	/// <summary>Quits the way Unity does (so the profile saves), then starts again on the same save folder.</summary>
	public static void Restart()
	{
		PlayerLoop.Quit();
		PlayerLoop.Reset();
		Start();
	}

	static void Start()
	{
		PlayerLoop.Exceptions.Clear();
		Host.Program.Boot();
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded(), "the first level did not load");
	}
}
