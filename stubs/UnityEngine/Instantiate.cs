// Stand-in for the Unity engine's Instantiate copier (replaces native serialization): deep copy of a GameObject tree with its components' serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	static class GameObjectCloner
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly s_Engine = typeof(Object).Assembly;
		static readonly object s_Skip = new object();

		internal static GameObject Clone(GameObject original, Dictionary<Object, Object> map, Vector3? position, Quaternion? rotation)
		{
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject clone = CloneStructure(original, null, map, pairs);
			clone.m_Name = original.m_Name + "(Clone)";
			foreach (var pair in pairs) CopyFields(pair.Key, pair.Value, map);
			Transform t = clone.transform;
			t.m_LocalPosition = position ?? original.transform.position;
			t.m_LocalRotation = rotation ?? original.transform.rotation;
			t.m_LocalScale = original.transform.m_LocalScale;
			foreach (var pair in pairs)
				if (pair.Value.m_GameObject.m_Active) PlayerLoop.ComponentWentLive(pair.Value);
			return clone;
		}

		static GameObject CloneStructure(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(src.m_Name, true);
			go.m_Active = src.m_Active;
			go.tag = src.tag;
			go.layer = src.layer;
			map[src] = go;
			Transform t = (Transform)go.CreateComponent(typeof(Transform));
			go.SetTransform(t);
			map[src.transform] = t;
			Transform st = src.transform;
			t.m_LocalPosition = st.m_LocalPosition;
			t.m_LocalRotation = st.m_LocalRotation;
			t.m_LocalScale = st.m_LocalScale;
			if (parent != null)
			{
				t.m_Parent = parent;
				parent.m_Children.Add(t);
			}
			PlayerLoop.Register(go);
			foreach (Component c in src.m_Components.ToArray())
			{
				if (c.m_Destroyed || c is Transform) continue;
				Component copy = go.CreateComponent(c.GetType());
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in st.m_Children.ToArray())
				if (!child.m_Destroyed) CloneStructure(child.gameObject, t, map, pairs);
			return go;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			for (Type type = src.GetType(); type != null && type != typeof(Component); type = type.BaseType)
			{
				if (type == typeof(MonoBehaviour)) continue;
				bool engine = type.Assembly == s_Engine;
				foreach (FieldInfo f in type.GetFields(Declared))
				{
					if (f.IsLiteral || f.IsInitOnly) continue;
					if (type == typeof(Behaviour))
					{
						if (f.Name == "m_Enabled") f.SetValue(dst, f.GetValue(src));
						continue;
					}
					if (!engine && !IsSerialized(f)) continue;
					object value = engine ? ShallowCopy(f.GetValue(src), map) : DeepCopy(f.GetValue(src), f.FieldType, map, 0);
					if (value != s_Skip) f.SetValue(dst, value);
				}
			}
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		static object ShallowCopy(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return Remap(o, map);
			if (value is Array a && a.Rank == 1)
			{
				Array copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++)
					if (copy.GetValue(i) is Object e) copy.SetValue(Remap(e, map), i);
				return copy;
			}
			return value;
		}

		static Object Remap(Object o, Dictionary<Object, Object> map)
		{
			Object mapped;
			return map.TryGetValue(o, out mapped) ? mapped : o;
		}

		static object DeepCopy(object value, Type declared, Dictionary<Object, Object> map, int depth)
		{
			// A null value stays null in the copy; Unity's serializer writes a null array, list or
			// serializable class as an empty one, so in Unity such a field of the clone is not
			// null.
			if (value == null) return null;
			if (value is Object o) return Remap(o, map);
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || value is decimal) return value;
			if (t.IsValueType) return value;
			if (depth > 7) return s_Skip;
			if (value is Array a)
			{
				if (a.Rank != 1) return s_Skip;
				Type et = t.GetElementType();
				Array copy = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e = DeepCopy(a.GetValue(i), et, map, depth + 1);
					if (e == s_Skip) return s_Skip;
					copy.SetValue(e, i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = t.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
				{
					object e = DeepCopy(item, et, map, depth + 1);
					if (e == s_Skip) return s_Skip;
					copy.Add(e);
				}
				return copy;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly && !t.IsGenericType)
			{
				object copy = RuntimeHelpers.GetUninitializedObject(t);
				ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				try { if (ctor != null) ctor.Invoke(copy, null); }
				catch (TargetInvocationException) { }
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (FieldInfo f in bt.GetFields(Declared))
					{
						if (f.IsLiteral || f.IsInitOnly || !IsSerialized(f)) continue;
						object v = DeepCopy(f.GetValue(value), f.FieldType, map, depth + 1);
						if (v != s_Skip) f.SetValue(copy, v);
					}
				return copy;
			}
			return s_Skip;
		}
	}
}
