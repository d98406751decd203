// Stand-in for UnityEngine.Object (replaces the Unity engine's native object): names, null-on-destroy, Instantiate, Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId = 1;
		static readonly List<WeakReference<Object>> s_Assets = new List<WeakReference<Object>>();

		internal string m_Name = "";
		internal bool m_Destroyed;
		readonly int m_InstanceId;

		public Object()
		{
			m_InstanceId = s_NextId++;
			if (!(this is GameObject) && !(this is Component))
			{
				lock (s_Assets)
				{
					if (s_Assets.Count > 4096 && (s_Assets.Count & 1023) == 0)
						s_Assets.RemoveAll(w => !w.TryGetTarget(out _));
					s_Assets.Add(new WeakReference<Object>(this));
				}
			}
		}

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value ?? ""; }

		public int GetInstanceID() { return m_InstanceId; }

		public override bool Equals(object o)
		{
			Object other = o as Object;
			if ((object)other == null && o != null) return false;
			return CompareBaseObjects(this, other);
		}
		public override int GetHashCode() { return m_InstanceId; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }

		static bool CompareBaseObjects(Object x, Object y)
		{
			bool xNull = IsNull(x), yNull = IsNull(y);
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static implicit operator bool(Object exists) { return !IsNull(exists); }
		public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
		public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }

		// ---- creation ----

		public static Object Instantiate(Object original)
		{
			return Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original, null, null);
		}

		static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp != null) go = comp.gameObject;
			if (go == null)
			{
				Object copy = (Object)original.MemberwiseCloneObject();
				copy.m_Name = original.m_Name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = GameObjectCloner.Clone(go, map, position, rotation);
			return comp != null ? (Object)map[comp] : clone;
		}

		internal object MemberwiseCloneObject()
		{
			Object copy = (Object)MemberwiseClone();
			typeof(Object).GetField("m_InstanceId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, s_NextId++);
			lock (s_Assets) s_Assets.Add(new WeakReference<Object>(copy));
			return copy;
		}

		// ---- destruction ----

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			PlayerLoop.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			DestroyImmediate(obj, false);
		}

		/// <summary>
		/// The allowDestroyingAssets argument is ignored in this stub, so an asset is destroyed the
		/// same way as a scene object, whereas Unity refuses to destroy an asset unless that
		/// argument is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			obj.DestroyNow();
		}

		internal virtual void DestroyNow()
		{
			m_Destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target)) return;
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			go.transform.root.gameObject.m_KeepOnLoad = true;
		}

		// ---- finding ----

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return Collect(type, false);
		}

		internal static Object[] Collect(Type type, bool includeInactiveAndAssets)
		{
			var found = new List<Object>();
			foreach (GameObject go in PlayerLoop.LiveObjects())
			{
				if (!includeInactiveAndAssets && !go.active) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				if (typeof(Component).IsAssignableFrom(type) || type.IsAssignableFrom(typeof(Component)))
					foreach (Component c in go.m_Components)
						if (!c.m_Destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			if (includeInactiveAndAssets && !typeof(GameObject).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type))
			{
				lock (s_Assets)
					foreach (var w in s_Assets)
						if (w.TryGetTarget(out Object o) && !o.m_Destroyed && type.IsInstanceOfType(o)) found.Add(o);
			}
			Type elementType = typeof(Object).IsAssignableFrom(type) ? type : typeof(Object);
			Array result = Array.CreateInstance(elementType, found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}
	}
}
