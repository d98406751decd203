// Moving in the world, the camera bounds, the menus, the popups, the cheat menu and the merged meshes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// Exercises the game's world components in a running scene. Covered are tap-to-move path
/// following, tap routing through gestures, spawner placement, camera clamping and panning, pinch
/// and drag recognizers, list scrolling, popups and menus, the cheat-menu loader, mesh merging,
/// saving on exit, the debug log switch and small visual effects. Each test calls
/// TestGame.StartFresh before anything else. Scene objects are created through Child and
/// PlayerLoop.Build, and frames are then advanced with PlayerLoop.Run or Step before checking
/// positions, flags or texts. The LevelCamera, Fingers and Quad helpers build the camera, the touch
/// lists and the meshes that several tests share.
/// </summary>
public class WorldTests
{
	/// <summary>An orthographic camera looking at the level from in front, as the levels hold it.</summary>
	static Camera LevelCamera(float size)
	{
		Camera cam = Child(null, "Level Camera", typeof(Camera)).GetComponent<Camera>();
		// The MainCamera tag is what makes Unity's Camera.main return this camera.
		cam.gameObject.tag = "MainCamera";
		cam.orthographic = true;
		cam.orthographicSize = size;
		// Placed at z = -10 so the level, built at z = 0, lies in front of it.
		cam.transform.position = new Vector3(0, 0, -10);
		return cam;
	}

	// ---- Moving by tapping ----

	[Fact]
	public void TappingTheGroundWalksThePlayerAroundTheBlocksThroughEveryWaypoint()
	{
		TestGame.StartFresh();
		Camera cam = LevelCamera(5);
		PathFinding ground = null;
		GameObject surface = null;
		PlayerLoop.Build(() =>
		{
			ground = Child(null, "Ground", typeof(PathFinding)).GetComponent<PathFinding>();
			// The walkable area spans x from -4 to 4 and y from -3 to 3.
			ground.walkableArea = new Rect(-4, -3, 8, 6);
			// The first block covers x -1.5..-0.5 and y -3..0.5, the second x 0.5..1.5 and y
			// -0.5..3, so the straight line along y = 0 from x = -3 to x = 3 crosses both and the
			// path has to bend around them.
			ground.blockedAreas = new[] { new Rect(-1.5f, -3, 1, 3.5f), new Rect(0.5f, -0.5f, 1, 3.5f) };
			surface = Child(null, "Floor", typeof(BoxCollider), typeof(ClickToMoveSurface));
		});
		PlayerLoop.Run(2);
		Transform player = Player.Instance.transform;
		player.position = new Vector3(-3, 0, 0);
		Vector3 target = new Vector3(3, 0, 0);
		// The path is asked for before the tap, so the test knows which corners the walk must
		// pass.
		Vector3[] waypoints = ground.GetPath(player.position, target).ToArray();
		Xunit.Assert.True(waypoints.Length > 4, "the blocks should put corners on the way");

		surface.SendMessage("EmulatedOnMouseTap", (Vector2)cam.WorldToScreenPoint(target));
		// One entry per waypoint holds the smallest distance the player has come to it; MaxValue
		// means not yet approached.
		float[] closest = waypoints.Select(w => float.MaxValue).ToArray();
		for (int frame = 0; frame < 900; frame++)
		{
			PlayerLoop.Step();
			Vector2 at = player.position;
			// Checked every frame, so even a single frame spent cutting through a block fails the
			// test.
			Xunit.Assert.DoesNotContain(ground.blockedAreas, r => r.Contains(at));
			for (int i = 0; i < waypoints.Length; i++) closest[i] = Math.Min(closest[i], Vector2.Distance(at, waypoints[i]));
		}
		Xunit.Assert.True(Vector2.Distance(player.position, target) < 0.01f, "ended at " + player.position);
		// The first waypoint is left out; every other one must have been passed within 0.05 units.
		Xunit.Assert.All(closest.Skip(1), d => Xunit.Assert.True(d < 0.05f, "a waypoint was skipped"));
	}

	[Fact]
	public void ATapGestureIsRoutedToTheObjectHitAndReportedToTheMouseEventManager()
	{
		TestGame.StartFresh();
		Camera cam = LevelCamera(5);
		GameObject surface = null;
		MouseClickEmulator emulator = null;
		PlayerLoop.Build(() =>
		{
			Child(null, "Ground", typeof(PathFinding)).GetComponent<PathFinding>().walkableArea = new Rect(-4, -3, 8, 6);
			surface = Child(null, "Floor", typeof(BoxCollider), typeof(ClickToMoveSurface));
			// The floor spans x from -4 to 4, so the tap at x = 4.5 below lands beside it and
			// reaches no object.
			surface.GetComponent<BoxCollider>().size = new Vector3(8, 6, 0.1f);
			emulator = cam.gameObject.AddComponent<MouseClickEmulator>();
		});
		PlayerLoop.Run(2);
		var clicked = new List<GameObject>();
		// Every object the manager reports as clicked is gathered here, so the test sees both the
		// count and which object it was.
		MouseEventManager.Instance.OnMouseClick += clicked.Add;
		var tap = new TapGestureRecognizer();
		tap.AddGestureDelegate(emulator.OnTapGesture); // as the camera's GestureManager holds it
		Player.Instance.transform.position = new Vector3(-3, 0, 0);
		Vector3 target = new Vector3(3, 1, 0);
		// Builds a TAP pointer at the screen position of a world point, the same shape the gesture
		// manager hands the recognizer.
		POINTER_INFO at(Vector3 p) => new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP, devicePos = cam.WorldToScreenPoint(p) };

		tap.Update(new List<GestureManager.Touch> { new GestureManager.Touch { ptr = at(new Vector3(4.5f, 0, 0)) } }); // off the floor
		Xunit.Assert.Empty(clicked);
		tap.Update(new List<GestureManager.Touch> { new GestureManager.Touch { ptr = at(target) } });
		Xunit.Assert.Equal(new[] { surface }, clicked);
		PlayerLoop.Run(600);
		Xunit.Assert.True(Vector2.Distance(Player.Instance.transform.position, target) < 0.05f); // within a screen pixel of the tap
	}

	[Fact]
	public void AUniquePrefabIsSpawnedOnceOnTheSpawnersLayerAndASecondSpawnerMovesItToItsSpot()
	{
		TestGame.StartFresh();
		Door.targetSpawnPoint = string.Empty;
		GameObject prefab = Child(null, "Fountain");
		Child(prefab, "Basin");
		InstantiatePrefab Spawner(string name, Vector3 at)
		{
			GameObject spot = Child(null, name);
			spot.active = false; // as the scene holds it: the inspector fields are set before Awake
			// Layer 9 is the value every transform of the spawned copy is later checked against.
			spot.layer = 9;
			spot.transform.position = at;
			InstantiatePrefab spawner = spot.AddComponent<InstantiatePrefab>();
			spawner.prefab = prefab;
			spawner.unique = true;
			spot.active = true;
			return spawner;
		}
		InstantiatePrefab first = Spawner("Spawn A", new Vector3(1, 2, 0));
		// The spawned copy is expected to become the spawner's first child, placed at the
		// spawner's position.
		Transform fountain = first.transform.GetChild(0);
		Xunit.Assert.Equal(new Vector3(1, 2, 0), fountain.position);
		Xunit.Assert.All(fountain.GetComponentsInChildren<Transform>(true), t => Xunit.Assert.Equal(9, t.gameObject.layer));

		InstantiatePrefab second = Spawner("Spawn B", new Vector3(-3, 0, 0));
		// Unity's overloaded == reports a destroyed component as null, so Assert.Null, which sees
		// the still-existing C# object, would not work here.
		Xunit.Assert.True(second == null); // the second spawner removes itself
		Xunit.Assert.Equal(1, first.transform.childCount);
		Xunit.Assert.Equal(new Vector3(-3, 0, 0), first.transform.position); // the one instance moved to the new spot
	}

	[Fact]
	public void ATapOnABlockedSpotDoesNotMoveThePlayer()
	{
		TestGame.StartFresh();
		Camera cam = LevelCamera(5);
		GameObject surface = null;
		PlayerLoop.Build(() =>
		{
			PathFinding ground = Child(null, "Ground", typeof(PathFinding)).GetComponent<PathFinding>();
			// This rect covers x 1..3 and y -1..1, so the target (2, 0) lies inside it.
			ground.blockedAreas = new[] { new Rect(1, -1, 2, 2) };
			surface = Child(null, "Floor", typeof(BoxCollider), typeof(ClickToMoveSurface));
		});
		PlayerLoop.Run(2);
		Transform player = Player.Instance.transform;
		player.position = new Vector3(-2, 0, 0);
		// The message goes straight to the floor, so no raycast or collider size is involved.
		surface.SendMessage("EmulatedOnMouseTap", (Vector2)cam.WorldToScreenPoint(new Vector3(2, 0, 0)));
		PlayerLoop.Run(60);
		// After 60 frames the player must be exactly where it started.
		Xunit.Assert.Equal(new Vector3(-2, 0, 0), player.position);
	}

	[Fact]
	public void AMoveToWhereThePlayerStandsFinishesAtOnceWithOrWithoutPathFinding()
	{
		TestGame.StartFresh();
		Movement walk = Player.Instance.GetComponent<Movement>();
		// Null means the callback has not run yet, so a missing call fails the test instead of
		// passing as false.
		bool? reached = null;
		walk.MoveTo(Player.Instance.transform.position, false, r => reached = r);
		PlayerLoop.Run(2);
		Xunit.Assert.True(reached);
		reached = null;
		walk.MoveTo(Player.Instance.transform.position, true, r => reached = r); // no path finding in this level
		PlayerLoop.Run(2);
		Xunit.Assert.True(reached);
	}

	[Fact]
	public void TheCameraIsPushedBackInsideItsLowerAndUpperBounds()
	{
		TestGame.StartFresh();
		Camera cam = LevelCamera(2);
		CameraBounds bounds = null;
		PlayerLoop.Build(() =>
		{
			bounds = Child(null, "Bounds", typeof(CameraBounds)).GetComponent<CameraBounds>();
			bounds.lowerBounds = new[] { new Vector2(-10, -1), new Vector2(10, -1) };
			bounds.upperBounds = new[] { new Vector2(-10, 6), new Vector2(10, 6) };
		});
		PlayerLoop.Run(1);
		// With size 2 the view reaches 2 units above and below the centre. At y = 0 its lower edge
		// of -2 sits under the bound of -1, so the centre is pushed up to -1 + 2 = 1.
		bounds.ClampCameraPosition(cam);
		Xunit.Assert.Equal(1f, cam.transform.position.y, 3);

		cam.transform.position = new Vector3(3, 5, -10);
		bounds.ClampCameraPosition(cam);
		// At y = 5 the upper edge of 7 passes the bound of 6, so the centre drops to 6 - 2 = 4.
		// The x of 3 is left alone.
		Xunit.Assert.Equal(4f, cam.transform.position.y, 3);
		Xunit.Assert.Equal(3f, cam.transform.position.x);
	}

	[Fact]
	public void AManualPanMovesTheCameraToTheSpotButKeepsTheViewOnTheBackground()
	{
		TestGame.StartFresh();
		Camera cam = LevelCamera(2);
		PanCamera pan = null;
		PlayerLoop.Build(() =>
		{
			GameObject background = Child(null, "Background", typeof(MeshFilter), typeof(MeshRenderer));
			Mesh mesh = new Mesh();
			mesh.vertices = new[] { new Vector3(-10, -10, 0), new Vector3(10, -10, 0), new Vector3(-10, 10, 0), new Vector3(10, 10, 0) };
			mesh.triangles = new[] { 0, 2, 1, 1, 2, 3 };
			background.GetComponent<MeshFilter>().sharedMesh = mesh;
			pan = cam.gameObject.AddComponent<PanCamera>();
			pan.background = background;
		});
		PlayerLoop.Run(2);
		Player.Instance.transform.position = Vector3.zero;
		// The target x of 100 lies far past the background, which reaches only to x = 10.
		pan.ManualPan(new Vector3(100, 3, 0));
		PlayerLoop.Run(150);
		// The half width of an orthographic view is its size times the screen aspect. The camera's
		// x therefore stops at 10 minus that, while y = 3 is kept because it lies well inside ±10
		// minus the size of 2.
		float halfWidth = 2f * Screen.width / Screen.height;
		Xunit.Assert.Equal(10f - halfWidth, cam.transform.position.x, 2);
		Xunit.Assert.Equal(3f, cam.transform.position.y, 2);
	}

	/// <summary>
	/// Each pair is a finger's start and current screen position. It becomes a DRAG pointer whose
	/// inputDelta is the distance moved since the start.
	/// </summary>
	static List<GestureManager.Touch> Fingers(params (Vector2 from, Vector2 to)[] fingers)
	{
		return fingers.Select(f => new GestureManager.Touch { ptr = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.DRAG, origPos = f.from, devicePos = f.to, inputDelta = f.to - f.from } }).ToList();
	}

	[Fact]
	public void TwoFingersSpreadingZoomAndSmallJitterIsIgnored()
	{
		var pinch = new PinchGestureRecognizer();
		var seen = new List<(PinchGestureRecognizer.PinchMode, float)>();
		pinch.AddGestureDelegate(r => seen.Add((r.pinchMode, r.pinchRatio)));
		// The fingers start 100 px apart and end 200 px apart, a ratio of 2, so a Spread of 2 is
		// reported.
		pinch.Update(Fingers((new Vector2(100, 100), new Vector2(50, 100)), (new Vector2(200, 100), new Vector2(250, 100))));
		// The gap goes from 100 to 99 px, a ratio of 0.99. The expected list has no entry for it,
		// so this jitter must be dropped.
		pinch.Update(Fingers((new Vector2(100, 100), new Vector2(101, 100)), (new Vector2(200, 100), new Vector2(200, 100))));
		// The gap goes from 100 to 60 px, a ratio of 0.6, which is reported as a Pinch.
		pinch.Update(Fingers((new Vector2(100, 100), new Vector2(120, 100)), (new Vector2(200, 100), new Vector2(180, 100))));
		Xunit.Assert.Equal(new[] { (PinchGestureRecognizer.PinchMode.Spread, 2f), (PinchGestureRecognizer.PinchMode.Pinch, 0.6f) }, seen);
	}

	[Fact]
	public void ADragContinuesWhileTheFingerRestsButNotAfterItLifts()
	{
		var drag = new DragGestureRecognizer();
		int calls = 0;
		drag.AddGestureDelegate(r => calls++);
		List<GestureManager.Touch> resting = Fingers((new Vector2(0, 0), new Vector2(10, 0)));
		// The same finger is marked as not having changed, the state of a finger that rests in
		// place.
		resting[0].ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
		drag.Update(resting);
		// A resting finger with no drag started before produces no call.
		Xunit.Assert.Equal(0, calls);
		// A real drag gives the first call and a resting finger after it gives the second. The
		// empty list lifts the finger, so the resting update after that must not count, which
		// leaves the total at 2.
		drag.Update(Fingers((new Vector2(0, 0), new Vector2(10, 0))));
		drag.Update(resting);
		drag.Update(new List<GestureManager.Touch>());
		drag.Update(resting);
		Xunit.Assert.Equal(2, calls);
	}

	[Fact]
	public void DraggingAListScrollsItsCameraToTheContentEdgeAndMovesTheScrollThumb()
	{
		TestGame.StartFresh();
		UIDrag drag = null;
		Camera listCam = null;
		UISlider slider = null;
		PlayerLoop.Build(() =>
		{
			listCam = Child(null, "List Camera", typeof(Camera)).GetComponent<Camera>();
			listCam.orthographic = true;
			listCam.orthographicSize = 1;
			listCam.transform.position = new Vector3(0, 0, -10);
			GameObject rows = Child(null, "Rows");
			foreach (float y in new[] { 0f, -5f, -10f })
				Child(rows, "Row", typeof(BoxCollider)).transform.position = new Vector3(0, y, 0);
			slider = Child(null, "Slider", typeof(UISlider)).GetComponent<UISlider>();
			slider.thumb = Child(slider.gameObject, "Thumb").transform;
			slider.max = Child(slider.gameObject, "Top").transform;
			slider.min = Child(slider.gameObject, "Bottom").transform;
			// Only the bottom end is moved. The top stays at the origin, so the two ends of the
			// track differ.
			slider.min.position = new Vector3(5, -4, 0);
			drag = Child(null, "Drag area", typeof(UIDrag)).GetComponent<UIDrag>();
			drag.target = listCam.transform;
			drag.rootForBounds = rows.transform;
			drag.verticalSlider = slider.gameObject;
		});
		PlayerLoop.Run(2);

		drag.SendMessage("OnDrag", new Vector3(0, -100, 0));
		// The camera's half height is 1, so the lowest centre that still shows content is -10.5 +
		// 1 = -9.5, and the thumb must sit at the bottom end.
		Xunit.Assert.Equal(-9.5f, listCam.transform.position.y, 3);
		Xunit.Assert.Equal(slider.min.position, slider.thumb.position);
		drag.SendMessage("OnDrag", new Vector3(0, 100, 0));
		// Dragging back clamps the centre at the top edge, 0.5 - 1 = -0.5, with the thumb at the
		// top end.
		Xunit.Assert.Equal(-0.5f, listCam.transform.position.y, 3);
		Xunit.Assert.Equal(slider.max.position, slider.thumb.position);
	}

	// ---- Popups ----

	/// <summary>Stands for a screen that asks a question and keeps the answer its button named.</summary>
	public class Asker : MonoBehaviour
	{
		/// <summary>
		/// Records each answer in the order the popup's buttons call the methods.
		/// </summary>
		public List<string> answers = new List<string>();
		void OnYes() { answers.Add("yes"); }
		void OnNo() { answers.Add("no"); }
	}

	[Fact]
	public void AWarningPopUpsButtonCallsTheMethodItNamesAndClosesIt()
	{
		TestGame.StartFresh();
		Asker asker = Child(null, "Asker", typeof(Asker)).GetComponent<Asker>();
		// Button 1 is labelled No and calls OnNo, button 2 is labelled Yes and calls OnYes. The
		// message text goes to txtMessage.
		WarningPopUp.ShowTwoButton("Sell it?", "Shop", "No", "Yes", asker, "OnNo", "OnYes", false);
		WarningPopUp popUp = WarningPopUp.Instance;
		Xunit.Assert.Equal("Sell it?", popUp.txtMessage.Text);
		Xunit.Assert.True(popUp.IsPushed());

		// Button 2 is the one that has to lead to the recorded "yes".
		popUp.SendMessage("OnClickBtn2");
		PlayerLoop.Run(2);
		Xunit.Assert.Equal(new[] { "yes" }, asker.answers);
		Xunit.Assert.False(PopUpManager.Instance.Active());
		Xunit.Assert.Null(WarningPopUp.Instance);
	}

	[Fact]
	public void ASecondPopUpStacksInFrontAndClosingItShowsTheFirstAgain()
	{
		TestGame.StartFresh();
		Asker asker = Child(null, "Asker", typeof(Asker)).GetComponent<Asker>();
		WarningPopUp.ShowTwoButton("First", "One", "No", "Yes", asker, "OnNo", "OnYes", false);
		WarningPopUp first = WarningPopUp.Instance;
		// Opens a second popup of a different kind while the first is still showing. Its single
		// button adds "louise".
		LouisePopUpUI.Show("Second", "Yes", () => asker.answers.Add("louise"), null, null, null, null);
		LouisePopUpUI second = (LouisePopUpUI)UnityEngine.Object.FindObjectOfType(typeof(LouisePopUpUI));

		// The test takes a smaller local z as being in front of the first popup.
		Xunit.Assert.True(second.transform.localPosition.z < first.transform.localPosition.z);
		// While the second popup shows, the first popup's root is expected to be turned off.
		Xunit.Assert.False(first.root.active);
		second.btn1.GetComponent<UIInvokeWhenClicked>().SendMessage("OnClick");
		PlayerLoop.Run(3);
		Xunit.Assert.Equal(new[] { "louise" }, asker.answers);
		// Once the second popup closes, the first must be showing and pushed again.
		Xunit.Assert.True(first.root.active);
		Xunit.Assert.True(first.IsPushed());
	}

	[Fact]
	public void TheMasteryPopUpShowsTheRewardWhenMaxedEvenAfterAnIncreaseHidIt()
	{
		TestGame.StartFresh();
		Child(Child(null, "PlayerUI"), "EZScreenCenter");
		MasteryNotification mastery = MasteryNotification.Instance;
		// Calling without the maxed flag must leave the reward text hidden.
		mastery.DisplayMastery("Chef", false, 0);
		Xunit.Assert.True(mastery.IsPushed());
		Xunit.Assert.Equal("Chef", mastery.txtDialogJob.Text);
		Xunit.Assert.False(mastery.txtReward.gameObject.active);
		TapButton(mastery, "OnClickOkay");
		Xunit.Assert.False(mastery.IsPushed());
		Xunit.Assert.Throws<InvalidOperationException>(() => TapButton(mastery, "OnClickOkay")); // hidden, it takes no tap

		// The maxed call has to show the reward again even though the earlier call hid it, with
		// the diamond count shown as text.
		mastery.DisplayMastery("Chef", true, 5);
		Xunit.Assert.Equal("5", mastery.txtDiamonds.Text);
		Xunit.Assert.True(mastery.txtReward.gameObject.active);
	}

	// ---- Menus ----

	[Fact]
	public void ThePurseOpensTheStatsScreenAndBackReturnsToThePurse()
	{
		TestGame.StartFresh();
		PurseMenuController purse = PurseMenuController.Instance;
		purse.Show();
		TapButton(purse, "OnClickStats");
		// The stats screen is expected to become both active and the current menu.
		Xunit.Assert.True(MyStatsController.Instance.IsActive());
		Xunit.Assert.Same(MyStatsController.Instance, MenuController.currentMenu);

		TapButton(MyStatsController.Instance, "OnClickBack");
		Xunit.Assert.False(MyStatsController.Instance.IsActive());
		Xunit.Assert.Same(purse, MenuController.currentMenu);
	}

	// ---- Cheat menu and debug ----

	[Fact]
	public void LoadCheatMenuLoadsTheCheatMenuOntoItsObject()
	{
		TestGame.StartFresh();
		LevelCamera(5);
		// The loader is expected to add a CheatMenu and a BoxCollider to its own object within two
		// frames.
		GameObject loader = Child(null, "Cheats", typeof(LoadCheatMenu));
		PlayerLoop.Run(2);
		Xunit.Assert.NotNull(loader.GetComponent<CheatMenu>());
		Xunit.Assert.NotNull(loader.GetComponent<BoxCollider>());
	}

	// ---- Merged meshes ----

	static MeshRenderer Quad(GameObject parent, string name, Material mat, float x)
	{
		GameObject go = Child(parent, name, typeof(MeshFilter), typeof(MeshRenderer));
		// Each quad is one unit square, and the offsets keep them apart along x.
		go.transform.localPosition = new Vector3(x, 0, 0);
		Mesh mesh = new Mesh();
		mesh.vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 0) };
		mesh.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
		mesh.triangles = new[] { 0, 2, 1, 1, 2, 3 };
		go.GetComponent<MeshFilter>().sharedMesh = mesh;
		MeshRenderer ren = go.GetComponent<MeshRenderer>();
		ren.sharedMaterial = mat;
		return ren;
	}

	[Fact]
	public void MergingKeepsTheGeometryOfEveryMaterialGroup()
	{
		TestGame.StartFresh();
		Material wood = new Material(Shader.Find("Diffuse")) { name = "wood" };
		Material glass = new Material(Shader.Find("Diffuse")) { name = "glass" };
		GameObject root = Child(null, "Shop front");
		// Two quads share each material, four vertices apiece.
		Quad(root, "w1", wood, 0); Quad(root, "w2", wood, 2);
		Quad(root, "g1", glass, 4); Quad(root, "g2", glass, 6);
		MergeAllMeshes merge = root.AddComponent<MergeAllMeshes>();
		merge.Merge(true);
		PlayerLoop.Run(1);

		MeshRenderer[] merged = root.GetComponentsInChildren<MeshRenderer>();
		// Merging is expected to leave one renderer per material. The names are sorted so their
		// order does not matter.
		Xunit.Assert.Equal(new[] { "glass", "wood" }, merged.Select(r => r.sharedMaterial.name).OrderBy(n => n));
		foreach (MeshRenderer r in merged)
			Xunit.Assert.Equal(8, r.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
	}

	[Fact]
	public void ThePhonesExitSavesTheSessionAndClosesTheGame()
	{
		TestGame.StartFresh();
		SmartphoneUIController phone = null;
		PlayerLoop.Build(() =>
		{
			Child(null, "LifestyleMenu(Clone)");
			phone = Child(null, "Smartphone", typeof(SmartphoneUIController)).GetComponent<SmartphoneUIController>();
		});
		PlayerLoop.Run(1);
		// Leaving the game first asks through the warning popup, which is checked as the exit
		// kind.
		phone.OnClickExitGame();
		Xunit.Assert.True(WarningPopUp.Instance.IsExitGame());

		WarningPopUp.Instance.SendMessage("OnClickBtn2");
		PlayerLoop.Run(2);
		// Confirming with button 2 must store a non-empty end-of-session value and write Save.data
		// to the persistent data path.
		Xunit.Assert.NotEqual(string.Empty, Profile.Instance.GetString("DateLastSessionEnded"));
		Xunit.Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "Save.data")));
	}

	[Fact]
	public void TheNewItemsPopUpShowsItsTextsAndOkHidesIt()
	{
		TestGame.StartFresh();
		NewItemsInShopPopUp.ShowPopUp("New in!", "Ten new dresses");
		NewItemsInShopPopUp popUp = NewItemsInShopPopUp.Instance;
		Xunit.Assert.True(popUp.rootObject.active);
		Xunit.Assert.Equal("Ten new dresses", popUp.descText.Text);
		TapButton(popUp, "OkButton");
		Xunit.Assert.False(popUp.rootObject.active);
		// Once hidden, a second tap on OK is expected to throw.
		Xunit.Assert.Throws<InvalidOperationException>(() => TapButton(popUp, "OkButton"));
	}

	[Fact]
	public void TheGamesOwnLogStaysSilentUntilDebugBuildIsOn()
	{
		TestGame.StartFresh();
		var output = new System.IO.StringWriter();
		System.IO.TextWriter console = Console.Out;
		// Console output is swapped for a buffer so the log lines can be searched afterwards.
		Console.SetOut(output);
		try
		{
			global::Debug.Log("quiet line");
			global::Debug.isDebugBuild = true;
			global::Debug.Log("loud line");
		}
		finally
		{
			// isDebugBuild is static, so it is reset here to keep later tests quiet. The console
			// is restored even if logging throws.
			global::Debug.isDebugBuild = false;
			Console.SetOut(console);
		}
		Xunit.Assert.DoesNotContain("quiet line", output.ToString());
		Xunit.Assert.Contains("loud line", output.ToString());
	}

	// ---- Effects ----

	[Fact]
	public void EffectsLeaveTheStateTheySet()
	{
		TestGame.StartFresh();
		GameObject sorted = null, icon = null;
		Spin spin = null;
		PlayerLoop.Build(() =>
		{
			sorted = Child(null, "Sorted", typeof(SetZDepthByHeight));
			sorted.transform.position = new Vector3(1, 2, 0);
			spin = Child(null, "Spinner", typeof(Spin)).GetComponent<Spin>();
			spin.rpm = new Vector3(0, 0, 1);
			icon = Child(null, "Click Icon", typeof(ClickIcon));
			ClickIcon click = icon.GetComponent<ClickIcon>();
			click.dot = Child(icon, "Dot", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
			click.ring = Child(icon, "Ring", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
			click.dot.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
			click.ring.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		});
		// Both expected values equal -5 times the height: y = 2 gives z = -10 and, after the move
		// to y = -1, z = 5.
		Xunit.Assert.Equal(-10f, sorted.transform.position.z);
		// The move also sets z to -10, so the 5 expected after one frame must come from the
		// component.
		sorted.transform.position = new Vector3(1, -1, -10);
		PlayerLoop.Run(1);
		Xunit.Assert.Equal(5f, sorted.transform.position.z);

		PlayerLoop.Run(5);
		MeshRenderer ring = icon.transform.Find("Ring").GetComponent<MeshRenderer>();
		Xunit.Assert.True(icon.transform.Find("Dot").localScale.x > 0f);
		// Partway through, the ring has to be neither fully opaque nor fully faded.
		Xunit.Assert.InRange(ring.material.color.a, 0.01f, 0.99f);
		Xunit.Assert.True(spin.transform.localRotation.eulerAngles.z > 0f);
		PlayerLoop.Run(10);
		// Unity's bool conversion is false for a destroyed object, so after 15 frames in all the
		// click icon must have removed itself.
		Xunit.Assert.False(icon);
	}

	[Fact]
	public void SwayFacingAndToggleColourEffectsLeaveTheStateTheySet()
	{
		TestGame.StartFresh();
		Camera cam = LevelCamera(5);
		GameObject sway = null, badge = null, label = null;
		PlayerLoop.Build(() =>
		{
			sway = Child(null, "Sway", typeof(SineMovement));
			sway.transform.localPosition = new Vector3(0, 1, 0);
			// A swing of 0.5 around the start height of 1 keeps y between 0.5 and 1.5. Checking
			// that y is not 1 shows it has moved.
			sway.GetComponent<SineMovement>().movement = new Vector3(0, 0.5f, 0);
			GameObject npc = Child(null, "NPC");
			npc.transform.position = new Vector3(2, 0, 0);
			badge = Child(npc, "Badge", typeof(FaceCamera));
			badge.transform.localPosition = new Vector3(0, 1.5f, 0);
			label = Child(null, "Label", typeof(UISprite), typeof(UIToggleColor));
			label.GetComponent<UIToggleColor>().activeColor = Color.red;
			label.GetComponent<UIToggleColor>().activeState = 1;
		});
		// State 1 matches activeState, so the label should take the active red.
		label.SendMessage("OnState", 1);
		PlayerLoop.Run(60);
		Xunit.Assert.InRange(sway.transform.localPosition.y, 0.5f, 1.5f);
		Xunit.Assert.NotEqual(1f, sway.transform.localPosition.y);
		Xunit.Assert.Equal(new Vector3(2, 1.5f, 0), badge.transform.position); // kept above its parent
		// The badge is expected to face the camera turned a half circle about y, while keeping its
		// place 1.5 units above the NPC.
		Xunit.Assert.Equal((cam.transform.rotation * Quaternion.Euler(0f, 180f, 0f)).eulerAngles, badge.transform.rotation.eulerAngles);
		Color c = label.GetComponent<UISprite>().color;
		Xunit.Assert.True(c.r > 0.99f && c.g < 0.01f, "colour " + c.r + "," + c.g);
	}
}
