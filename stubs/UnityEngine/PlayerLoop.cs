// Stand-in for the Unity engine's player loop (replaces the native frame loop): scenes, frames, lifecycle messages, coroutines, Invoke, deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The entry the host and the tests drive the stand-in engine with.</summary>
	public static class PlayerLoop
	{
		/// <summary>Game seconds one frame lasts (before Time.timeScale).</summary>
		public static float FrameTime = 1f / 30f;

		/// <summary>Exceptions thrown by game code that the loop caught and logged, as Unity does.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		public static bool IsQuitting { get; private set; }

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static readonly List<string> s_SceneOrder = new List<string>();
		static readonly List<Component> s_Deferred = new List<Component>();
		static int s_DeferDepth;
		static PendingLoad s_PendingLoad;
		static bool s_QuitRequested;

		class InvokeEntry
		{
			public MonoBehaviour Owner;
			public string Method;
			public float Due;
			public float Repeat;
		}

		class PendingLoad
		{
			public string Name;
			public bool Additive;
			public AsyncOperation Operation;
		}

		// ---- scenes ----

		/// <summary>Says what a scene holds: the action builds its objects when the scene loads ("*": every scene not named).</summary>
		public static void RegisterScene(string name, Action build)
		{
			if (!s_Scenes.ContainsKey(name)) s_SceneOrder.Add(name);
			s_Scenes[name] = build;
		}

		/// <summary>Points a host name that the game's code names at an address on this machine ("127.0.0.1:port"), as a hosts file would.</summary>
		public static void MapHost(string host, string address)
		{
			WWW.s_Hosts[host] = address;
		}

		/// <summary>Makes Resources.Load(path) return the given asset (a prefab the host builds in code, say).</summary>
		public static void RegisterResource(string path, Object asset)
		{
			GameObject go = asset as GameObject;
			if (go != null) MakeAsset(go);
			Resources.Register(path, asset);
		}

		/// <summary>Takes a GameObject tree out of the scene, as a prefab asset is: no lifecycle, not found, kept across loads; its copies come alive.</summary>
		internal static void MakeAsset(GameObject go)
		{
			go.m_IsAsset = true;
			s_Objects.Remove(go);
			foreach (Component c in go.GetComponents<Component>())
			{
				s_Deferred.Remove(c);
				if (c is MonoBehaviour mb) s_Behaviours.Remove(mb);
			}
			go.m_Active = true;
			foreach (Transform child in go.transform) MakeAsset(child.gameObject);
		}

		/// <summary>Loads the first scene at once, as the player does at start (no OnLevelWasLoaded for it, as in Unity).</summary>
		public static void LoadFirstScene(string name)
		{
			IsQuitting = false;
			s_QuitRequested = false;
			DoLoad(name, false, false);
		}

		internal static AsyncOperation RequestLoad(string name, bool additive)
		{
			var op = new AsyncOperation();
			s_PendingLoad = new PendingLoad { Name = name, Additive = additive, Operation = op };
			return op;
		}

		static void DoLoad(string name, bool additive, bool sendLoaded)
		{
			if (!additive)
			{
				foreach (GameObject go in s_Objects.ToArray())
					if (!go.m_Destroyed && go.transform.m_Parent == null && !go.m_KeepOnLoad) go.DestroyNow();
				s_Destroys.RemoveAll(d => !d.Key);
			}
			int level = s_SceneOrder.IndexOf(name);
			Application.s_LoadedLevelName = name;
			Application.s_LoadedLevel = level;
			Action build;
			// A name with no build action and no "*" entry still unloads the old scene and sets
			// the loaded level to that name with index -1 here; Unity refuses to load a scene that
			// is not in the build settings and logs an error instead.
			if ((s_Scenes.TryGetValue(name, out build) || s_Scenes.TryGetValue("*", out build)) && build != null)
				Build(build);
			if (!sendLoaded) return;
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (IsAlive(mb)) Call(mb, "OnLevelWasLoaded", level);
		}

		/// <summary>Runs an action that creates objects, then wakes them (Awake, OnEnable) once it is done, so fields it sets are there for Awake.</summary>
		public static void Build(Action build)
		{
			s_DeferDepth++;
			try { build(); }
			catch (Exception e) { LogException(e); }
			finally { s_DeferDepth--; }
			if (s_DeferDepth == 0) FlushDeferred();
		}

		// ---- frames ----

		/// <summary>Runs one frame.</summary>
		public static void Step()
		{
			Time.s_FrameCount++;
			Time.s_Time += FrameTime * Time.timeScale;
			// Real time advances by exactly FrameTime per frame here, not by the wall clock that
			// Unity's Time.realtimeSinceStartup reads, so a test's speed does not change what the
			// game sees.
			Time.s_RealTime += FrameTime;
			Time.s_DeltaTime = FrameTime * Time.timeScale;

			StartPass();

			float frameDelta = Time.s_DeltaTime;
			// Catch-up fixed steps have no limit here, so a large FrameTime or Time.timeScale runs
			// many FixedUpdates in one frame; Unity caps a frame's step by Time.maximumDeltaTime,
			// which also bounds how many fixed steps it runs.
			while (Time.fixedDeltaTime > 0f && Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time)
			{
				Time.s_FixedTime += Time.fixedDeltaTime;
				Time.s_DeltaTime = Time.fixedDeltaTime;
				UpdatePass("FixedUpdate");
				ResumeCoroutines(Phase.Fixed);
			}
			Time.s_DeltaTime = frameDelta;

			UpdatePass("Update");
			RunInvokes();
			ResumeCoroutines(Phase.Update);
			UpdatePass("LateUpdate");
			ResumeCoroutines(Phase.EndOfFrame);
			RunDestroys();

			if (s_PendingLoad != null)
			{
				PendingLoad load = s_PendingLoad;
				s_PendingLoad = null;
				DoLoad(load.Name, load.Additive, true);
				// A requested load completes at the end of the same frame that asked for it, with
				// progress jumping from 0 to 1; in Unity an asynchronous load runs over later
				// frames and reports progress along the way.
				load.Operation.m_IsDone = true;
				load.Operation.m_Progress = 1f;
			}
			// Changed PlayerPrefs reach the file at the end of each frame here; Unity writes them
			// only on PlayerPrefs.Save or when the application quits.
			PlayerPrefs.SaveIfChanged();
			if (s_QuitRequested) Quit();
		}

		/// <summary>Runs the given number of frames (stops early when the game quits).</summary>
		public static void Run(int frames)
		{
			for (int i = 0; i < frames && !IsQuitting; i++) Step();
		}

		/// <summary>Runs frames until the predicate holds or maxFrames have run; says whether it held.</summary>
		public static bool Run(Func<bool> until, int maxFrames)
		{
			for (int i = 0; i < maxFrames && !IsQuitting; i++)
			{
				if (until()) return true;
				Step();
			}
			return until();
		}

		/// <summary>Ends the game: OnApplicationPause(true) and OnApplicationQuit to every script.</summary>
		public static void Quit()
		{
			if (IsQuitting) return;
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (IsAlive(mb)) Call(mb, "OnApplicationPause", true);
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (IsAlive(mb)) Call(mb, "OnApplicationQuit", null);
			PlayerPrefs.Save();
			IsQuitting = true;
		}

		internal static void RequestQuit() { s_QuitRequested = true; }

		/// <summary>Destroys every object and forgets scenes, timers and the clock, so a test starts clean.</summary>
		public static void Reset()
		{
			// OnDestroy may create objects again (a singleton's lazy getter), so destroy until none are left.
			for (int pass = 0; pass < 5 && s_Objects.Count > 0; pass++)
				foreach (GameObject go in s_Objects.ToArray())
					if (!go.m_Destroyed && go.transform.m_Parent == null) go.DestroyNow();
			foreach (GameObject go in s_Objects.ToArray()) go.m_Destroyed = true;
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_Destroys.Clear();
			s_Scenes.Clear();
			s_SceneOrder.Clear();
			s_Deferred.Clear();
			s_DeferDepth = 0;
			s_PendingLoad = null;
			s_QuitRequested = false;
			IsQuitting = false;
			Exceptions.Clear();
			Time.ResetClock();
			Application.s_LoadedLevelName = "";
			Application.s_LoadedLevel = -1;
			PlayerPrefs.Forget();
		}

		// ---- registry ----

		internal static void Register(GameObject go)
		{
			if (go.m_Registered) return;
			go.m_Registered = true;
			s_Objects.Add(go);
		}

		internal static void Unregister(GameObject go)
		{
			s_Objects.Remove(go);
		}

		internal static GameObject[] LiveObjects()
		{
			return s_Objects.ToArray();
		}

		internal static void AddBehaviour(MonoBehaviour mb) { s_Behaviours.Add(mb); }

		internal static void ForgetComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			s_Behaviours.Remove(mb);
			s_Invokes.RemoveAll(i => i.Owner == (object)mb);
			foreach (Coroutine co in s_Coroutines)
				if (co.m_Owner == (object)mb) co.m_Stopped = true;
		}

		static bool IsAlive(Component c)
		{
			return !c.m_Destroyed && c.m_GameObject != null && c.m_GameObject.m_Active && c.m_Awoken;
		}

		static bool IsRunning(MonoBehaviour mb)
		{
			return IsAlive(mb) && mb.m_Enabled;
		}

		static readonly Dictionary<string, Type> s_TypeByName = new Dictionary<string, Type>();

		internal static Type FindComponentType(string name)
		{
			Type found;
			if (s_TypeByName.TryGetValue(name, out found)) return found;
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
					if (t != null && (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t))
					{
						found = t;
						break;
					}
				if (found != null) break;
			}
			if (found != null) s_TypeByName[name] = found;
			return found;
		}

		// ---- lifecycle ----

		internal static void ComponentWentLive(Component c)
		{
			if (s_DeferDepth > 0)
			{
				s_Deferred.Add(c);
				return;
			}
			WakeNow(c);
		}

		static void FlushDeferred()
		{
			while (s_Deferred.Count > 0)
			{
				Component[] batch = s_Deferred.ToArray();
				s_Deferred.Clear();
				foreach (Component c in batch) WakeNow(c);
			}
		}

		static void WakeNow(Component c)
		{
			if (c.m_Destroyed || c.m_GameObject == null || c.m_GameObject.m_Destroyed || !c.m_GameObject.m_Active) return;
			if (!c.m_Awoken)
			{
				c.m_Awoken = true;
				Call(c, "Awake", null);
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && IsRunning(mb) && !mb.m_EnableCalled)
			{
				mb.m_EnableCalled = true;
				Call(mb, "OnEnable", null);
			}
		}

		internal static void ComponentWentDead(Component c, bool deactivated)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			if (mb.m_EnableCalled)
			{
				mb.m_EnableCalled = false;
				Call(mb, "OnDisable", null);
			}
			if (deactivated) StopCoroutines(mb, null, null);
		}

		static void StartPass()
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Started && IsRunning(mb)) EnsureStarted(mb);
		}

		static void EnsureStarted(MonoBehaviour mb)
		{
			if (mb.m_Started) return;
			mb.m_Started = true;
			Call(mb, "Start", null);
		}

		static void UpdatePass(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!IsRunning(mb)) continue;
				MethodInfo m = FindMessage(mb.GetType(), message, false);
				if (m == null) continue;
				EnsureStarted(mb);
				if (IsRunning(mb)) Invoke(mb, m, null, false);
			}
		}

		// ---- messages ----

		static readonly Dictionary<(Type, string), MethodInfo[]> s_Methods = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] FindMethods(Type type, string name)
		{
			MethodInfo[] found;
			if (s_Methods.TryGetValue((type, name), out found)) return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition() && SameParameters(o, m)))
						list.Add(m);
			found = list.ToArray();
			s_Methods[(type, name)] = found;
			return found;
		}

		static bool SameParameters(MethodInfo a, MethodInfo b)
		{
			ParameterInfo[] pa = a.GetParameters(), pb = b.GetParameters();
			if (pa.Length != pb.Length) return false;
			for (int i = 0; i < pa.Length; i++)
				if (pa[i].ParameterType != pb[i].ParameterType) return false;
			return true;
		}

		static MethodInfo FindMessage(Type type, string name, bool hasValue, object value = null)
		{
			MethodInfo[] methods = FindMethods(type, name);
			if (methods.Length == 0) return null;
			if (hasValue)
				foreach (MethodInfo m in methods)
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null : ps[0].ParameterType.IsInstanceOfType(value)))
						return m;
				}
			foreach (MethodInfo m in methods)
				if (m.GetParameters().Length == 0) return m;
			return methods[0];
		}

		/// <summary>Calls a message method on a script if it has one; a method returning IEnumerator starts as a coroutine.</summary>
		internal static bool Call(Component c, string name, object arg)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return false;
			MethodInfo m = FindMessage(mb.GetType(), name, arg != null, arg);
			if (m == null) return false;
			Invoke(mb, m, arg, true);
			return true;
		}

		static object Invoke(MonoBehaviour mb, MethodInfo m, object arg, bool startCoroutine)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				if (arg != null && !pt.IsInstanceOfType(arg))
				{
					try { arg = Convert.ChangeType(arg, pt); }
					catch (Exception)
					{
						Debug.LogError("Failed to call function " + m.Name + " of class " + mb.GetType().Name + ": the argument has the wrong type");
						return null;
					}
				}
				if (arg == null && pt.IsValueType) arg = Activator.CreateInstance(pt);
				args = new[] { arg };
			}
			object result = null;
			try
			{
				result = m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException ?? e);
				return null;
			}
			if (startCoroutine && result is IEnumerator routine && !mb.m_Destroyed)
				StartCoroutine(mb, routine, null);
			return result;
		}

		internal static IEnumerator CallForEnumerator(MonoBehaviour mb, string name, object value)
		{
			MethodInfo m = FindMessage(mb.GetType(), name, value != null, value);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) return null;
			return Invoke(mb, m, value, false) as IEnumerator;
		}

		internal static bool Deliver(GameObject go, string name, object value)
		{
			if (go == null || go.m_Destroyed || !go.m_Active) return false;
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c.m_Destroyed || !(c is MonoBehaviour)) continue;
				if (Call(c, name, value)) received = true;
			}
			return received;
		}

		internal static void LogException(Exception e)
		{
			if (Exceptions.Count >= 1000) Exceptions.RemoveAt(0);
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
		{
			s_Invokes.Add(new InvokeEntry { Owner = mb, Method = method, Due = Time.s_Time + Math.Max(0f, time), Repeat = repeat });
		}

		internal static void CancelInvokes(MonoBehaviour mb, string method)
		{
			s_Invokes.RemoveAll(i => i.Owner == (object)mb && (method == null || i.Method == method));
		}

		internal static bool IsInvoking(MonoBehaviour mb, string method)
		{
			return s_Invokes.Exists(i => i.Owner == (object)mb && (method == null || i.Method == method));
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry entry in s_Invokes.ToArray())
			{
				if (!s_Invokes.Contains(entry) || entry.Due > Time.s_Time) continue;
				if (entry.Owner.m_Destroyed)
				{
					s_Invokes.Remove(entry);
					continue;
				}
				if (entry.Repeat > 0f) entry.Due += entry.Repeat;
				else s_Invokes.Remove(entry);
				MethodInfo m = FindMessage(entry.Owner.GetType(), entry.Method, false);
				if (m == null) Debug.LogError("Trying to Invoke method: " + entry.Owner.GetType().Name + "." + entry.Method + " couldn't be called.");
				else Invoke(entry.Owner, m, null, true);
			}
		}

		// ---- coroutines ----

		enum Phase { Fixed, Update, EndOfFrame }

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			var co = new Coroutine { m_Owner = owner, m_MethodName = methodName, m_Routine = routine };
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName, IEnumerator routine)
		{
			foreach (Coroutine co in s_Coroutines)
			{
				if (co.m_Owner != (object)owner) continue;
				if (methodName != null && co.m_MethodName != methodName) continue;
				if (routine != null && co.m_Routine != routine) continue;
				co.m_Stopped = true;
			}
		}

		static void Advance(Coroutine co)
		{
			co.m_Waiting = null;
			while (!co.m_Stopped && co.m_Stack.Count > 0)
			{
				IEnumerator top = co.m_Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					LogException(e);
					co.m_Stopped = true;
					break;
				}
				if (!moved)
				{
					co.m_Stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					co.m_Stack.Push(nested);
					continue;
				}
				if (y is Coroutine other && (other.m_Done || other.m_Stopped)) continue;
				co.m_Waiting = y ?? s_Frame;
				co.m_WakeTime = y is WaitForSeconds w ? Time.s_Time + w.m_Seconds : 0f;
				co.m_StepFrame = Time.s_FrameCount;
				return;
			}
			co.m_Done = true;
			s_Coroutines.Remove(co);
		}

		static readonly object s_Frame = new object();

		static void ResumeCoroutines(Phase phase)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Stopped || co.m_Owner.m_Destroyed)
				{
					co.m_Stopped = true;
					s_Coroutines.Remove(co);
					continue;
				}
				if (IsDue(co, phase)) Advance(co);
				if (co.m_Stopped) s_Coroutines.Remove(co);
			}
		}

		static bool IsDue(Coroutine co, Phase phase)
		{
			object w = co.m_Waiting;
			if (w is WaitForFixedUpdate) return phase == Phase.Fixed;
			if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
			if (phase != Phase.Update) return false;
			if (w is WaitForSeconds) return Time.s_Time >= co.m_WakeTime && co.m_StepFrame < Time.s_FrameCount;
			if (w is WWW www) return www.isDone;
			if (w is AsyncOperation op) return op.isDone;
			if (w is Coroutine other) return other.m_Done || other.m_Stopped;
			return co.m_StepFrame < Time.s_FrameCount;
		}

		// ---- Destroy ----

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.s_Time + Math.Max(0f, delay)));
		}

		static void RunDestroys()
		{
			foreach (var d in s_Destroys.ToArray())
			{
				if (d.Value > Time.s_Time) continue;
				s_Destroys.Remove(d);
				if (d.Key) d.Key.DestroyNow();
			}
		}
	}
}
