// The tutorial stages that other versions' scripts name: a finished player is past all of them, so the gates they guard
// let her through.
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestGame;

public class TutorialGatesTests
{
	const int GuiLayer = 8;

	/// <summary>A tap on the object as the GUI camera's ray over the GUI layer finds it: the EZ GUI control hit takes it.</summary>
	static void GuiTap(GameObject target)
	{
		Camera cam = GUICamera.Instance.GetComponent<Camera>();
		RaycastHit hit;
		if (Physics.Raycast(cam.ScreenPointToRay(cam.WorldToScreenPoint(target.transform.position)), out hit, 1000f, 1 << GuiLayer))
			hit.collider.GetComponent<UIButton>().OnEZInput(new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP });
		PlayerLoop.Run(2);
	}

	/// <summary>The HUD as its prefab holds it, with the My Life and My Boyfriend buttons' colliders on the GUI layer and
	/// their EZ GUI buttons calling the HUD.</summary>
	static HUDController HUD()
	{
		HUDController prefab = StatsTests.NewHUD();
		float x = -2;
		foreach (var (button, method) in new[] { (prefab.btnMyLife, "OnMyLifeClick"), (prefab.btnMyBoyfriend, "OnMyBoyfriendClick") })
		{
			GameObject control = Child(button, "Button", typeof(BoxCollider), typeof(UIButton));
			control.layer = GuiLayer;
			control.transform.position = new Vector3(x += 4, 0, 5);
			control.GetComponent<UIButton>().methodToInvoke = method;
		}
		HUDController hud = null;
		PlayerLoop.Build(() =>
		{
			hud = ((GameObject)Object.Instantiate(prefab.gameObject)).GetComponent<HUDController>();
			Object.DestroyImmediate(prefab.gameObject); // the copy is the HUD the level holds
		});
		foreach (UIButton control in hud.GetComponentsInChildren<UIButton>()) control.scriptWithMethodToInvoke = hud;
		PlayerLoop.Run(2);
		return hud;
	}

	/// <summary>A tap on the street as the level camera's tap gesture reaches the click emulator's raycast.</summary>
	static void StreetTap(Camera cam, Vector3 at)
	{
		TapGestureRecognizer tap = new TapGestureRecognizer();
		tap.AddGestureDelegate(cam.GetComponent<MouseClickEmulator>().OnTapGesture); // as the camera's GestureManager holds it
		tap.Update(new List<GestureManager.Touch> { new GestureManager.Touch { ptr = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP, devicePos = cam.WorldToScreenPoint(at) } } });
		PlayerLoop.Run(2);
	}

	static Door Door(string shopName, bool isEvent = false)
	{
		Door door = Child(null, shopName, typeof(Door)).GetComponent<Door>();
		door.shopName = shopName;
		door.isEvent = isEvent;
		return door;
	}

	static GameObject[] Stars()
	{
		GameObject[] stars = new GameObject[5];
		for (int i = 0; i < 5; i++) stars[i] = new GameObject("Star" + i, typeof(UISprite));
		return stars;
	}

	[Fact]
	public void AFinishedPlayerPassesTheGatesOfTheStagesOtherVersionsName()
	{
		TestGame.StartCreated(); // Completed, on the street
		StatsTests.NewLevelUpUI();
		HUDController hud = HUD();
		Camera cam = null;
		GameObject boy = null;
		PlayerLoop.Build(() =>
		{
			Child(null, "LifestyleMenu(Clone)");
			Child(null, "Smartphone", typeof(SmartphoneUIController));
			// The boyfriend panel and the NPC popup as their prefabs hold them, with their five manliness stars.
			BFGUI bf = Host.Quests.Screen("GUI/TestBFGUI", typeof(BFGUI)).GetComponent<BFGUI>();
			bf.bfNPC.prefab = BFManager.Instance.npcPrefab;
			bf.manlinessStars = Stars();
			bf.manlinessStarOutlines = Stars();
			Object.Instantiate(bf.gameObject);
			NPCPopUp popup = Host.Quests.Screen("GUI/TestNPCPopUp", typeof(NPCPopUp)).GetComponent<NPCPopUp>();
			popup.manlinessStars = Stars();
			Object.Instantiate(popup.gameObject);
			Object.Instantiate(Host.Quests.Screen("GUI/TestNPCUI", typeof(NPC_UIController)));
			// What the street holds: its camera and a boy that the boyfriend switch keeps or removes.
			cam = Child(null, "Main Camera", typeof(Camera), typeof(MouseClickEmulator)).GetComponent<Camera>();
			cam.tag = "MainCamera";
			cam.orthographic = true;
			cam.orthographicSize = 5;
			cam.transform.position = new Vector3(0, 0, -10);
			boy = Child(null, "RANDOMNPCBOY_3", typeof(NPCClick), typeof(NPCMovement), typeof(WearClothes));
			boy.GetComponent<NPCClick>().npcType = NPCClick.NPCType.Boy;
			boy.transform.position = new Vector3(3, 0, 0);
			Child(null, "BoyfriendNPCSwitch", typeof(BoyfriendNPCSwitch)).GetComponent<BoyfriendNPCSwitch>().boy = boy.GetComponent<NPCClick>();
		});
		PlayerLoop.Run(3);

		GuiTap(hud.btnMyLife.GetComponentInChildren<UIButton>().gameObject);
		Xunit.Assert.True(SmartphoneUIController.Instance.IsActive());
		SmartphoneUIController.Instance.OnClickExit();
		GuiTap(hud.btnMyBoyfriend.GetComponentInChildren<UIButton>().gameObject);
		Xunit.Assert.True(BFGUI.Instance.IsActive());
		BFGUI.Instance.Close();

		StreetTap(cam, boy.transform.position + new Vector3(0, 0.55f, 0)); // the boy stands there and takes the tap
		Xunit.Assert.True(NPCPopUp.Instance.IsActive());
		NPCPopUp.Instance.Close();

		Door("LatinQuarter_Party", true).SendMessage("EmulatedOnMouseTap", Vector2.zero);
		Xunit.Assert.True(EventListingsController.Instance.IsActive());
		TapButton(EventListingsController.Instance, "OnClickBack");

		PlayerStats.Instance.AddDiamonds(5);
		Door amour = Door("Int_Amour"); // above her level
		amour.SendMessage("EmulatedOnMouseTap", Vector2.zero);
		WarningPopUp.Instance.SendMessage("OnClickBtn2"); // unlock
		PlayerLoop.Run(2);
		WarningPopUp.Instance.SendMessage("OnClickBtn2"); // yes
		PlayerLoop.Run(2);
		amour.SendMessage("EmulatedOnMouseTap", Vector2.zero);
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal("Int_Amour", LoadingScreen.currentLevel);
		PlayerStats.Instance.coins = 500;
		ShopsTests.BuildShop("Int_Amour", new[] { 1002 }, "AMOUR_rack1");
		ShopsTests.Tap(ShopsTests.Rack("AMOUR_rack1"));
		ShopGUIController.Instance.BuyClothing();
		Xunit.Assert.Equal(1, Store.Instance.PreferredItemsBoughtCount()); // counts towards the store's prize

		Door("INT_FASHION_WEEK").SendMessage("EmulatedOnMouseTap", Vector2.zero);
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		Xunit.Assert.Equal("INT_FASHION_WEEK", LoadingScreen.currentLevel);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}
}
