// Stand-in for UnityEngine.PlayerPrefs (replaces the platform's preference store): kept in a text file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		// One entry a line: kind (i, f or s), a tab, the escaped key, a tab, the escaped value.
		const string FileName = "PlayerPrefs.txt";
		static Dictionary<string, object> s_Values;
		static bool s_Dirty;

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values == null) Load();
				return s_Values;
			}
		}

		/// <summary>
		/// The store is one text file in Application.persistentDataPath; Unity keeps PlayerPrefs in
		/// a per-platform store, such as the registry on Windows, not in that folder.
		/// </summary>
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue;
		}

		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float f ? f : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key)) s_Dirty = true;
		}

		public static void DeleteAll()
		{
			Values.Clear();
			s_Dirty = true;
			Save();
		}

		public static void Save()
		{
			if (s_Values == null || !s_Dirty) return;
			var sb = new StringBuilder();
			foreach (var pair in s_Values)
			{
				string kind = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
				string value = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture)
					: Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				sb.Append(kind).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			string path = FilePath;
			File.WriteAllText(path + ".tmp", sb.ToString(), new UTF8Encoding(false));
			File.Move(path + ".tmp", path, true);
			s_Dirty = false;
		}

		static void Set(string key, object value)
		{
			if (key == null) throw new ArgumentNullException("key");
			Values[key] = value;
			s_Dirty = true;
		}

		static void Load()
		{
			s_Values = new Dictionary<string, object>();
			s_Dirty = false;
			string path = FilePath;
			if (!File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				string key = Unescape(parts[1]), value = Unescape(parts[2]);
				int i;
				float f;
				if (parts[0] == "i" && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) s_Values[key] = i;
				else if (parts[0] == "f" && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) s_Values[key] = f;
				else if (parts[0] == "s") s_Values[key] = value;
			}
		}

		/// <summary>Writes what changed and drops the values held in memory, so the next read comes from the file.</summary>
		internal static void Forget()
		{
			Save();
			s_Values = null;
		}

		/// <summary>Writes the values if they changed since the last write (the loop calls it each frame).</summary>
		internal static void SaveIfChanged()
		{
			if (s_Dirty) Save();
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			var sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
