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
			Analytics.Configure(Prefab("GameData/EventTracker", typeof(ListManager), typeof(FashionistaEventTracker)));
			Contest.Configure(Prefab("GameData/ContestManager", typeof(ContestManager)));
			Stores.Register();
			// Blank font art: the glyph pages LocalizationText swaps by language and the materials the texts are drawn with.
			foreach (string page in new[] { "QuicksandB_0", "QuicksandS_0", "MatisseElegantPro_0", "MatisseElegantProS_0", "EunjinB_0", "EunjinSB_0", "WenQuanYi_0", "WenQuanYiS_0", "PT_Sans_0", "PT_SansS_0" })
				PlayerLoop.RegisterResource("Fonts/" + page, new Texture2D(1, 1) { name = page });
			foreach (string mat in new[] { "FontMat", "FontMatSmall", "FontMatBig" })
				PlayerLoop.RegisterResource("Fonts/" + mat, new Material(Shader.Find("Unlit/Transparent")) { name = mat, mainTexture = new Texture2D(1, 1) });
			// Blank one-second sounds for the clips the code names.
			foreach (string clip in new[] { "SFX/sfx_menu_back", "SFX/sfx_menu_negative", "SFX/sfx_camera_shutter", "Music/m_holidays_store" })
				PlayerLoop.RegisterResource("Sounds/" + clip, AudioClip.Create(clip.Substring(clip.IndexOf('/') + 1), 44100, 1, 44100, false, false));

			GameObject persistent = new GameObject("_Persistent Objects", typeof(MakePersistent));
			// Before the player, so that the popups PlayerStats shows when it starts find the manager's instance.
			PopUps.Build(Child(persistent, "PopUpManager", typeof(PopUpManager)));

			// The player: the level cleanup spares PlayerStats' object, so it lives from here on.
			GameObject player = new GameObject("Player", typeof(Player), typeof(PlayerStats), typeof(RegeneratePlayerStats), typeof(PlayerClothes),
				typeof(PlayerQuests), typeof(ClickToMove), typeof(Movement));
			Child(player, "Model", typeof(Animation), typeof(Clothing), typeof(CharacterAnimation), typeof(BoxCollider));
			// Blank clips for the girl's animations (the model's art is not written), so that her sequences can queue them.
			foreach (string clip in System.Enum.GetNames(typeof(CharacterAnimation.Girl))) player.GetComponentInChildren<Animation>().AddClip(new AnimationClip(), clip);
			new GameObject("_GUICamera", typeof(Camera), typeof(GUICamera));

			Child(persistent, "GlobalAudioListener", typeof(AudioListener), typeof(GlobalAudioListener));
			Child(persistent, "Music", typeof(Music));
			Consumables.Build(Child(persistent, "ConsumableDatabase", typeof(ConsumableDatabase), typeof(PlayerConsumable)));
			Child(persistent, "EventsManager", typeof(EventsManager));
			Child(persistent, "BFManager", typeof(BFManager));
			Boyfriends.Build(persistent);
			Social.Configure(Child(persistent, "GiftManager", typeof(GiftManager)));
			Child(persistent, "CharacterLoadController", typeof(CharacterLoadController));
			Child(persistent, "Colors", typeof(SkinToneDatabase), typeof(HairColors), typeof(EyeColors), typeof(LipColors));
			Wardrobe.Build(persistent, player);
			Child(persistent, "StyleBattleManager", typeof(StyleBattleManager));
			Child(persistent, "PopUpSounds", typeof(PopUpSounds));
			Child(persistent, "MouseEventManager", typeof(MouseEventManager));
			Tutorials.Build(Child(persistent, "TutorialManager", typeof(TutorialManager)));
			Menus.Register();
			Screens.Register();
			Child(persistent, "DLCDownloader", typeof(DLCDownloader));
			Child(persistent, "SparkleManager", typeof(SparkleManager));
			Quests.Build(persistent);
			// Blank stand-ins for the celebrity NPC prefabs that GameData/CelebrityEventsData names.
			foreach (string celeb in new[] { "MissGala", "NickyWelthie", "KarenBrown" }) Prefab("Celebrities/" + celeb);
			Achievements(Child(persistent, "Achievements", typeof(ACLifeOfParty), typeof(ACQueenBee), typeof(ACBoyCrazy), typeof(ACFriendsHighPlaces),
				typeof(ACBiggerBag), typeof(ACShopaholic), typeof(ACSearchRacks), typeof(ACGossipGirl), typeof(ACMsPopular), typeof(ACShare),
				typeof(ACDressThePart), typeof(ACTopPops), typeof(ACFinestOnly), typeof(ACMovies), typeof(ACCatwalk), typeof(ACCamsFlashing),
				typeof(ACBackstagePass), typeof(ACStarDate), typeof(ACSharpBoys), typeof(ACThisJustIn), typeof(ACWithTheBand), typeof(ACLoveHungry),
				typeof(ACCurvesHandled), typeof(ACPlayingAround), typeof(ACPlayToWin), typeof(ACCatchEmAll), typeof(ACWorkingHard)));

			// Last, so that the managers it reads in Awake are already awake.
			GameObject loading = new GameObject("_LoadingScreen", typeof(LoadingGraphicsController), typeof(LoadingScreen));
			new GameObject("LoadingCamera", typeof(Camera)).transform.parent = loading.transform;
			GameObject backKeyLocked = new GameObject("BackKeyLocked", typeof(UISprite));
			backKeyLocked.transform.parent = loading.transform;
			loading.GetComponent<LoadingGraphicsController>().backKeyLocked = backKeyLocked.GetComponent<UISprite>();
		}

		/// <summary>
		/// The achievements' inspector data: ids in the order of their ACHIEVEMENT_nn titles (the menu sorts by id), and
		/// `stages` arrays of five, which the Start methods that fill stages[0..4] expect (the others replace the array).
		/// </summary>
		static void Achievements(GameObject go)
		{
			float id = 1;
			foreach (Achievement a in go.GetComponents<Achievement>())
			{
				a.id = id++;
				a.stages = new int[5];
			}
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
