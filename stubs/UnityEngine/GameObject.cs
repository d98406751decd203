// Stand-in for UnityEngine.GameObject (replaces the Unity engine's native game object): components, activity, find, messages.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_Active = true;
		internal bool m_KeepOnLoad;
		internal bool m_Registered;
		internal bool m_IsAsset;	// part of a prefab asset: its components never go live
		Transform m_Transform;
		string m_Tag = "Untagged";
		int m_Layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, null) { }

		public GameObject(string name, params Type[] components)
		{
			m_Name = name ?? "";
			m_Transform = (Transform)CreateComponent(typeof(Transform));
			PlayerLoop.Register(this);
			if (components != null)
				foreach (Type t in components) AddComponent(t);
		}

		internal GameObject(string name, bool withoutTransform)
		{
			m_Name = name ?? "";
		}

		internal void SetTransform(Transform t) { m_Transform = t; }

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }

		public bool active
		{
			get { return m_Active; }
			set
			{
				if (m_Active == value) return;
				m_Active = value;
				foreach (Component c in m_Components.ToArray())
					if (value) PlayerLoop.ComponentWentLive(c);
					else PlayerLoop.ComponentWentDead(c, true);
			}
		}

		public void SetActiveRecursively(bool state)
		{
			active = state;
			if (m_Transform == null) return;
			foreach (Transform child in m_Transform.m_Children.ToArray())
				if (!child.m_Destroyed) child.gameObject.SetActiveRecursively(state);
		}

		/// <summary>
		/// Any string is accepted as a tag here, and null becomes "Untagged"; Unity throws a
		/// UnityException when a tag is set that is not defined in the project's tag list.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
		public int layer { get { return m_Layer; } set { m_Layer = value; } }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(string className)
		{
			Type t = PlayerLoop.FindComponentType(className);
			if (t == null)
			{
				Debug.LogError("AddComponent asking for invalid class name '" + className + "'");
				return null;
			}
			return AddComponent(t);
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent: '" + componentType + "' is not a component type that can be added");
				return null;
			}
			if (componentType == typeof(Transform)) return m_Transform;
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type need in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (need != null && GetComponent(need) == null) AddComponent(need);
			Component c = CreateComponent(componentType);
			if (m_Active && !m_IsAsset) PlayerLoop.ComponentWentLive(c);
			return c;
		}

		internal Component CreateComponent(Type type)
		{
			Component c = (Component)RuntimeHelpers.GetUninitializedObject(type);
			c.m_GameObject = this;
			m_Components.Add(c);
			if (c is MonoBehaviour mb && !m_IsAsset) PlayerLoop.AddBehaviour(mb);
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			try
			{
				if (ctor != null) ctor.Invoke(c, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			if (c is MonoBehaviour) FillSerializedCollections(c);
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && c is T t) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)GetComponentInChildren(typeof(T));
		}

		public Component GetComponentInChildren(Type type)
		{
			var list = new List<Component>();
			CollectInChildren(type, false, list, true);
			return list.Count > 0 ? list[0] : null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, list, false);
			var result = new T[list.Count];
			for (int i = 0; i < list.Count; i++) result[i] = (T)(object)list[i];
			return result;
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var list = new List<Component>();
			CollectInChildren(type, includeInactive, list, false);
			return ToTypedArray(list, type);
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_Transform; t != null; t = t.parent)
			{
				if (!t.gameObject.m_Active) continue;
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		internal void CollectInChildren(Type type, bool includeInactive, List<Component> list, bool firstOnly)
		{
			if (m_Destroyed) return;
			if (includeInactive || m_Active)
			{
				foreach (Component c in m_Components)
					if (!c.m_Destroyed && type.IsInstanceOfType(c))
					{
						list.Add(c);
						if (firstOnly) return;
					}
			}
			if (m_Transform == null) return;
			foreach (Transform child in m_Transform.m_Children)
			{
				child.gameObject.CollectInChildren(type, includeInactive, list, firstOnly);
				if (firstOnly && list.Count > 0) return;
			}
		}

		static Component[] ToTypedArray(List<Component> list, Type type)
		{
			Type element = typeof(Component).IsAssignableFrom(type) ? type : typeof(Component);
			Array a = Array.CreateInstance(element, list.Count);
			for (int i = 0; i < list.Count; i++) a.SetValue(list[i], i);
			return (Component[])a;
		}

		// ---- messages ----

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = PlayerLoop.Deliver(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = Broadcast(methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		bool Broadcast(string methodName, object parameter)
		{
			bool received = PlayerLoop.Deliver(this, methodName, parameter);
			foreach (Transform child in m_Transform.m_Children.ToArray())
				if (!child.m_Destroyed && child.gameObject.Broadcast(methodName, parameter)) received = true;
			return received;
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = m_Transform; t != null; t = t.parent)
				if (PlayerLoop.Deliver(t.gameObject, methodName, value)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }

		// ---- finding ----

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in PlayerLoop.LiveObjects())
			{
				if (!go.m_Active || go.m_Name != parts[parts.Length - 1]) continue;
				Transform t = go.m_Transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--)
				{
					t = t.parent;
					ok = t != null && t.gameObject.m_Name == parts[i];
				}
				if (ok && rooted && t.parent != null) ok = false;
				if (ok) return go;
			}
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives null here because the tag strings are only compared;
		/// Unity throws a UnityException for a tag that is not defined in the project.
		/// </summary>
		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject go in PlayerLoop.LiveObjects())
				if (go.m_Active && go.m_Tag == tag) return go;
			return null;
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			// Here every primitive gets a BoxCollider and no mesh is assigned to the MeshFilter;
			// Unity fills in the shape's mesh and gives a sphere a SphereCollider, a capsule or
			// cylinder a CapsuleCollider and a plane a MeshCollider.
			go.AddComponent<BoxCollider>();
			return go;
		}

		// ---- destruction ----

		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			if (m_Transform != null)
				foreach (Transform child in m_Transform.m_Children.ToArray())
					child.gameObject.DestroyNow();
			for (int i = m_Components.Count - 1; i >= 0; i--)
				if (!(m_Components[i] is Transform)) m_Components[i].DestroyNow();
			if (m_Transform != null)
			{
				m_Transform.SetParentInternal(null, false);
				m_Transform.m_Destroyed = true;
			}
			m_Destroyed = true;
			PlayerLoop.Unregister(this);
		}

		// Unity's serializer never leaves a serialized array or list null: a new script holds empty ones.
		static void FillSerializedCollections(Component c)
		{
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || f.GetValue(c) != null) continue;
					if (f.FieldType.IsArray && f.FieldType.GetArrayRank() == 1)
						f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
					else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
						f.SetValue(c, Activator.CreateInstance(f.FieldType));
				}
		}
	}
}
