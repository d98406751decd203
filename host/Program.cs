// The start: does Unity's part and no more. Loads the first scene (one object holding Preloader), supplies what
// the "_Start" scene holds (scenes are not written), runs the player loop until the first level has loaded,
// prints it, then quits the way Unity does so that the profile saves. The game's servers are the stand-ins of
// stubs/Servers, brought up on this machine.
using System;
using System.IO;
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

		/// <summary>The stand-ins of the game's servers on this machine, started once per process from the data files beside them.</summary>
		public static Servers.StoreServer StoreServer { get; private set; }
		public static Servers.Top10Server Top10Server { get; private set; }
		public static Servers.DlcServer DlcServer { get; private set; }
		public static Servers.AnalyticsServer AnalyticsServer { get; private set; }

		/// <summary>Registers the scenes the host supplies and loads the first one.</summary>
		public static void Boot()
		{
			StartServers();
			PlayerLoop.RegisterScene("Preloader", () => new GameObject("Preloader", typeof(Preloader)));
			PlayerLoop.RegisterScene("_Start", StartScene.Build);
			// Levels are not written: each holds only its scene root, which the game requires of every level.
			PlayerLoop.RegisterScene("*", () => new GameObject(Application.loadedLevelName, typeof(SceneRoot)));
			PlayerLoop.LoadFirstScene("Preloader");
		}

		/// <summary>Brings up the server stand-ins once, and points the host names that the game's code names at them, as a hosts file would.</summary>
		static void StartServers()
		{
			if (StoreServer == null)
			{
				string folder = Path.Combine(AppContext.BaseDirectory, "Servers");
				StoreServer = new Servers.StoreServer(Path.Combine(folder, "StoreServer.json"));
				Top10Server = new Servers.Top10Server(Path.Combine(folder, "Top10Server.json"));
				DlcServer = new Servers.DlcServer(Path.Combine(folder, "DlcServer.json"));
				AnalyticsServer = new Servers.AnalyticsServer();
			}
			foreach (string host in new[] { "eve.example", "eve.config.example", "iap.example", "confirmation.pricing.example" })
				PlayerLoop.MapHost(host, new Uri(StoreServer.Url).Authority);
			PlayerLoop.MapHost("top10.service.example", new Uri(Top10Server.Url).Authority);
			PlayerLoop.MapHost("config.example", new Uri(DlcServer.Url).Authority);
		}

		/// <summary>Runs frames until LoadingScreen has loaded the first level and is ready again.</summary>
		public static bool RunUntilLevelLoaded(int maxFrames = 5000)
		{
			return PlayerLoop.Run(() => Application.loadedLevelName != "Preloader" && Application.loadedLevelName != "_Start"
				&& LoadingScreen.Instance != null && LoadingScreen.Instance.GetLoadingStage() == (int)LoadingScreen.Stage.Ready, maxFrames);
		}
	}
}
