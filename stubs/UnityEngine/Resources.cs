// Stand-in for UnityEngine.Resources, TextAsset, AsyncOperation, AssetBundle and Caching (replaces the engine's asset store): files from a Resources folder beside the game.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal float m_Progress;

		public bool isDone { get { return m_IsDone; } }

		internal static AsyncOperation Done()
		{
			return new AsyncOperation { m_IsDone = true, m_Progress = 1f };
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		public TextAsset() : this(new byte[0]) { }

		internal TextAsset(byte[] bytes)
		{
			m_Bytes = bytes ?? new byte[0];
		}

		public string text
		{
			get
			{
				int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
			}
		}

		public byte[] bytes { get { return m_Bytes; } }

		public override string ToString() { return text; }
	}

	public sealed class Resources
	{
		static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		/// <summary>The folder Resources.Load reads: "Resources" beside the game's assemblies.</summary>
		internal static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		internal static void Register(string path, Object asset)
		{
			s_Registered[path] = asset;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path)) return null;
			Type type = systemTypeInstance ?? typeof(Object);
			path = path.Replace('\\', '/').Trim('/');
			Object registered;
			if (s_Registered.TryGetValue(path, out registered) && registered && type.IsInstanceOfType(registered))
				return registered;
			// Only TextAsset loads read from disk here, so any type TextAsset can't satisfy gives
			// null unless registered, unlike Unity, which loads any asset type from its Resources.
			if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
			string file = FindFile(path);
			if (file == null) return null;
			var asset = new TextAsset(File.ReadAllBytes(file));
			asset.name = Path.GetFileName(path);
			return asset;
		}

		static string FindFile(string path)
		{
			string full = Path.Combine(Folder, path.Replace('/', Path.DirectorySeparatorChar));
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string name = Path.GetFileName(full);
			foreach (string candidate in Directory.GetFiles(dir))
			{
				string fileName = Path.GetFileName(candidate);
				if (fileName.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
				if (string.Equals(Path.GetFileNameWithoutExtension(fileName), name, StringComparison.OrdinalIgnoreCase)) return candidate;
			}
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// This runs a collection at once and returns a finished operation, unlike Unity, which
			// unloads asynchronously.
			GC.Collect();
			return AsyncOperation.Done();
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return Object.Collect(type, true);
		}
	}

	public sealed class AssetBundle : Object
	{
		readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		internal byte[] m_Data;

		public static AssetBundle CreateFromFile(string path)
		{
			if (!File.Exists(path)) return null;
			// Nothing fills the asset table from the bundle data, so Contains gives false and Load
			// gives null for every name, unlike Unity.
			return new AssetBundle { m_Data = File.ReadAllBytes(path), name = Path.GetFileName(path) };
		}

		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			var request = new AssetBundleCreateRequest();
			request.m_Bundle = binary == null ? null : new AssetBundle { m_Data = binary };
			request.m_IsDone = true;
			request.m_Progress = 1f;
			return request;
		}

		public bool Contains(string name) { return m_Assets.ContainsKey(name); }

		public Object Load(string name) { return Load(name, typeof(Object)); }

		public Object Load(string name, Type type)
		{
			Object asset;
			return m_Assets.TryGetValue(name, out asset) && asset && type.IsInstanceOfType(asset) ? asset : null;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object asset in m_Assets.Values) DestroyImmediate(asset);
			m_Assets.Clear();
			m_Destroyed = true;
		}
	}

	public sealed class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle m_Bundle;
		public AssetBundle assetBundle { get { return m_Bundle; } }
	}

	public sealed class Caching
	{
		/// <summary>
		/// This clears nothing and always returns true, unlike Unity, which deletes cached bundles.
		/// </summary>
		public static bool CleanCache() { return true; }
	}
}
