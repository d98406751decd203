// The start: does Unity's part and no more. Loads the first scene (one object holding Preloader), supplies what
// the "_Start" scene holds (scenes are not written), runs the player loop until the first level has loaded,
// prints it, then quits the way Unity does so that the profile saves.
using System;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Boot();
			bool loaded = RunUntilLevelLoaded();
			Console.WriteLine("Profile: " + (Profile.Instance.isFirstLaunch ? "new" : "read from the last save"));
			Console.WriteLine("Level: " + Application.loadedLevelName);
			if (PlayerStats.Instance != null)
				Console.WriteLine("Player level: " + PlayerStats.Instance.level + ", coins: " + PlayerStats.Instance.coins + ", diamonds: " + PlayerStats.Instance.diamonds);
			PlayerLoop.Quit();
			return loaded ? 0 : 1;
		}

		/// <summary>Registers the scenes the host supplies and loads the first one.</summary>
		public static void Boot()
		{
			PlayerLoop.RegisterScene("Preloader", () => new GameObject("Preloader", typeof(Preloader)));
			PlayerLoop.RegisterScene("_Start", StartScene.Build);
			// Levels are not written: each holds only its scene root, which the game requires of every level.
			PlayerLoop.RegisterScene("*", () => new GameObject(Application.loadedLevelName, typeof(SceneRoot)));
			PlayerLoop.LoadFirstScene("Preloader");
		}

		/// <summary>Runs frames until LoadingScreen has loaded the first level and is ready again.</summary>
		public static bool RunUntilLevelLoaded(int maxFrames = 5000)
		{
			return PlayerLoop.Run(() => Application.loadedLevelName != "Preloader" && Application.loadedLevelName != "_Start"
				&& LoadingScreen.Instance != null && LoadingScreen.Instance.GetLoadingStage() == (int)LoadingScreen.Stage.Ready, maxFrames);
		}
	}
}
