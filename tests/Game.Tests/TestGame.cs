// Boots the game as the host does, in a fresh save folder, so that each test runs through the game's own start.
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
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

	/// <summary>Starts fresh with a created, named character past the tutorial, on the given level: the level load saves
	/// the profile, so a restart keeps her.</summary>
	public static void StartCreated(string level = "LatinQuarter")
	{
		StartFresh();
		Create(level);
	}

	/// <summary>Makes the started player a created, named character past the tutorial, and loads the level.</summary>
	public static void Create(string level = "LatinQuarter")
	{
		Profile.Instance.Set("IsCharacterCreated", 1);
		Profile.Instance.Set("Name", "Ann");
		PlayerStats.Instance.SetTutorialStage(PlayerStats.TutorialStage.Completed);
		LoadingScreen.Load(level);
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded(), "the level did not load");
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
		ResetGameStatics();
		PlayerLoop.Exceptions.Clear();
		Host.Program.Boot();
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded(), "the first level did not load");
	}

	/// <summary>Runs frames until the condition holds, for up to ten seconds of real time (a server answers on its own thread).</summary>
	public static bool Wait(Func<bool> until)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!until())
		{
			if (clock.Elapsed.TotalSeconds > 10) return false;
			PlayerLoop.Step();
			System.Threading.Thread.Sleep(1);
		}
		return true;
	}

	/// <summary>Taps the screen's shown EZ GUI button of that name, as a finger does: its collider takes the touch, the button calls its method.</summary>
	public static void TapButton(Component screen, string name)
	{
		System.Linq.Enumerable.Single(screen.GetComponentsInChildren<UIButton>(), b => b.name == name && b.collider.enabled).OnEZInput(new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP });
		PlayerLoop.Run(2);
	}

	/// <summary>A new object holding the components, put under the parent (none: a root), as a scene or prefab holds it.</summary>
	public static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>A new object under the parent, given the component once it is there.</summary>
	public static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	/// <summary>Gives the game's static fields the values a new process starts with.</summary>
	static void ResetGameStatics()
	{
		foreach (Type t in typeof(Profile).Assembly.GetTypes())
		{
			if (t.ContainsGenericParameters) continue;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			if (t.TypeInitializer == null) continue;
			// Reflection no longer reruns a type initializer, so a small method calls it.
			DynamicMethod rerun = new DynamicMethod("Rerun", null, Type.EmptyTypes, t.Module, true);
			ILGenerator il = rerun.GetILGenerator();
			il.Emit(OpCodes.Call, t.TypeInitializer);
			il.Emit(OpCodes.Ret);
			((Action)rerun.CreateDelegate(typeof(Action)))();
		}
	}
}
