// What the "_Start" scene holds, built in code since scenes and prefabs are not written: the loading screen with
// its camera, the "_Persistent Objects" root with the managers that the game's code finds rather than creates,
// and the prefabs that the start path loads from Resources.
using UnityEngine;

namespace Host
{
	public static class StartScene
	{
		public static void Build()
		{
			Prefab("GameData/EventTracker", typeof(ListManager), typeof(FashionistaEventTracker));

			GameObject persistent = new GameObject("_Persistent Objects", typeof(MakePersistent));
			GameObject loading = new GameObject("LoadingScreen", typeof(LoadingGraphicsController), typeof(LoadingScreen));
			new GameObject("LoadingCamera", typeof(Camera)).transform.parent = loading.transform;
			GameObject backKeyLocked = new GameObject("BackKeyLocked", typeof(UISprite));
			backKeyLocked.transform.parent = loading.transform;
			loading.GetComponent<LoadingGraphicsController>().backKeyLocked = backKeyLocked.GetComponent<UISprite>();

			Child(persistent, "GlobalAudioListener", typeof(AudioListener), typeof(GlobalAudioListener));
			Child(persistent, "Music", typeof(Music));
			Child(persistent, "PlayerStats", typeof(PlayerStats), typeof(RegeneratePlayerStats));
			Child(persistent, "ConsumableDatabase", typeof(ConsumableDatabase), typeof(PlayerConsumable));
			Child(persistent, "PlayerQuests", typeof(PlayerQuests));
			Child(persistent, "EventsManager", typeof(EventsManager));
			Child(persistent, "BFManager", typeof(BFManager));
			Child(persistent, "GiftManager", typeof(GiftManager));
			Child(persistent, "Colors", typeof(SkinToneDatabase), typeof(HairColors), typeof(EyeColors), typeof(LipColors));
			Child(persistent, "StyleBattleManager", typeof(StyleBattleManager));
			Child(persistent, "PopUpSounds", typeof(PopUpSounds));
			Child(persistent, "MouseEventManager", typeof(MouseEventManager));
		}

		static GameObject Child(GameObject parent, string name, params System.Type[] components)
		{
			GameObject go = new GameObject(name, components);
			go.transform.parent = parent.transform;
			return go;
		}

		/// <summary>An object that stands for a prefab asset, registered under its Resources path: Instantiate copies it.</summary>
		public static GameObject Prefab(string path, params System.Type[] components)
		{
			GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			go.active = false;
			foreach (System.Type t in components) go.AddComponent(t);
			PlayerLoop.RegisterResource(path, go);
			return go;
		}
	}
}
