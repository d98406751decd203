using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Managers/Profile")]
public class Profile : MonoBehaviour
{
	/// <summary>
	/// One profile value. It holds only a string, float or int, as enforced by Set.
	/// </summary>
	[Serializable]
	public class Entry
	{
		public string tag;
		public object val;
	}

    public enum SaveReason {
        ApplicationQuit,
        ApplicationPause,
        Other,
    }

    public delegate void OnAboutToSaveDelegate (Profile pro);
    public delegate void OnSaveCompleteDelegate (Profile pro, SaveReason saveReason);
    
    public static event OnAboutToSaveDelegate onAboutToSave;
    public static event OnSaveCompleteDelegate onSaveComplete;
    
	/// <summary>
	/// Current format version for the profile save file.
	/// </summary>
	public int profileVersion = 51;

	public int profileVersionOldDLC = 49;
	
	// version found in the save file, which may
	// not match profileVersion and
	// can be used to write code for migration.
	public int currVersion = -1;

	public bool allowSaving = true;
	
	bool initialized = false;

	public bool isBlockUser = false;

	/// <summary>
	/// Created on first access, and only while the application is playing.
	/// </summary>
	static Profile mInstance = null;
	static char[] cSeparator0 = new char[] { ';'};
	static char[] cSeparator1 = new char[] { '=' };

	List<Entry> mList = new List<Entry>();
	DateTime timeEnded;
	DateTime timeStarted;

	/// <summary>
	/// Gets the singleton instance of the Profile.
	/// </summary>
	public static Profile Instance
	{
		get
		{
			if (mInstance == null && Application.isPlaying)
			{
				GameObject go = new GameObject("_Profile");
				mInstance = go.AddComponent<Profile>();
				DontDestroyOnLoad(go);
				mInstance.Initialize();
			}
			return mInstance;
		}
	}

	/// <summary>
	/// Resets the profile to its initial state.
	/// </summary>
	static public void Reset ()
	{
		// Wipes PlayerPrefs as well as the save files.
		PlayerPrefs.DeleteAll();
		Clear();
	}

	public static void Clear()
	{
		// Both files must go, because Initialize falls back to the temp file when the main one is
		// missing.
		Serializer.StaticDeleteFile("Save.data");
		Serializer.StaticDeleteFile("Save.data.temp");

		// after deleting, clear out the memory state.
		if (mInstance != null) mInstance.mList.Clear();

		Debug.Log("All saved data has been cleared.");
	}

	private bool m_isFirstLaunch;
	
	public bool isFirstLaunch {
		get { return m_isFirstLaunch; } 
	}//is the game being launched for the first time

	/// <summary>
	/// Sets a new value. Saved after the level has been saved.
	/// Only strings, floats and ints are supported.
	/// </summary>

	public void Set (string tag, object val)
	{
		// Tags match case-insensitively, so "Gold" and "gold" name the same entry.
		if (string.IsNullOrEmpty(tag)) return;

		// Null removes the entry. Any other type is rejected with a warning.
		if (val == null || val is string || val is float || val is int)
		{
			foreach (var ent in mList)
			{
				if (string.Equals(ent.tag, tag, StringComparison.OrdinalIgnoreCase))
				{
					if (val == null)
					{
						// val is null, meaning we want to remove it from now on
						mList.Remove(ent);
					}
					else
					{
						// else just update the value
						ent.val = val;
					}
					// Returning right after Remove avoids continuing to enumerate a list that has
					// just been modified.
					return;
				}
			}
			if (val != null)
			{
				var entry = new Entry();
				entry.tag = tag;
				entry.val = val;
				mList.Add(entry);
			}
		}
		else
		{
			Debug.LogWarning(tag + ": Only strings, floats, and ints are supported");
		}
	}

	/// <summary>
    /// Removes the value saved with the specified tag.
    /// </summary>

	public void Remove (string tag)
	{
		foreach (var ent in mList)
		{
			if (string.Equals(ent.tag, tag, StringComparison.OrdinalIgnoreCase))
			{
				mList.Remove(ent);
				return;
			}
		}
	}

	/// <summary>
	/// Gets a previously stored object, or null if it's missing.
	/// </summary>

    object GetObject (string tag)
    {
		foreach (var ent in mList)
		{
			if (string.Equals(ent.tag, tag, StringComparison.OrdinalIgnoreCase))
			{
				return ent.val;
			}
		}
        return null;
    }

	/// <summary>
	/// Gets a previously stored string.
	/// </summary>

	public string GetString(string tag)
	{
		object obj = GetObject(tag);
		return (obj != null && obj is string) ? obj as string : string.Empty;
	}

	/// <summary>
	/// Gets a previously stored string.
	/// </summary>
	
	public string GetStringOrInt(string tag)
	{
		object obj = GetObject(tag);
		return (obj != null) ? obj.ToString() : string.Empty;
	}
	
	/// <summary>
    /// Gets a previously stored float.
    /// </summary>

    public float GetFloat (string tag)
    {
        object obj = GetObject(tag);
        if (obj != null) {
            if (obj is float) return (float)obj;
            else if (obj is int) return (int)obj;
        }
        return 0;
    }

	/// <summary>
    /// Gets a previously stored float, with a potential default value.
    /// </summary>
	
    public float GetFloat (string tag, float defaultValue)
	{
        object obj = GetObject(tag);
        if (obj != null) {
            if (obj is float) return (float)obj;
            else if (obj is int) return (int)obj;
        }
        return defaultValue;
    }

	/// <summary>
    /// Gets a previously stored value.
    /// </summary>

	public int GetInt (string tag)
	{
		object obj = GetObject(tag);
		return (obj != null && obj is int) ? (int)obj : 0;
	}

	/// <summary>
    /// Gets a previously stored value, with a default value if not found in the profile.
    /// </summary>

	public int GetInt (string tag, int defaultValue)
    {
        object obj = GetObject(tag);
        return (obj != null && obj is int) ? (int)obj : defaultValue;
	}

	void Initialize ()
	{
        if (!initialized)
		{
			// Tries the main file first, then the temp copy left by Save. If neither loads, this
			// counts as a first launch and initialized stays false.
			var sr = new Serializer();
			sr.LoadFile("Save.data");
			if (!sr.isLoaded)
			{
				sr.LoadFile("Save.data.temp");
				if (!sr.isLoaded)
				{
                    m_isFirstLaunch = true; //first time launch
                    return;
				}
				else
				{
					Debug.Log("Save appears to be corrupted!");
				}
			}

			var version = sr.ReadInt();
			currVersion = version;

			// When profile version changed, reset everything that could be reset.
			if (version != profileVersion)
			{
				Debug.Log("Profile version changed. Before: " + version + ", now: " + profileVersion);

                // Whenever the stored version differs from profileVersion, the "App Updated" event
                // is sent. This happens for newer as well as older stored versions.
                FashionistaEventTracker.Instance.RegisterEvent("App Updated");
				
				if (version < profileVersion) 
				{
					// Called only when the user's updated the app and new user or daily lesson loaded
					Set("ShopHasNewItems", bool.TrueString);

                    version = profileVersion;
				}
			}

			string data = sr.ReadString();
			sr.Close();

			if (!string.IsNullOrEmpty(data))
			{
				Debug.Log("Profile loaded. Length: " + data.Length);

				var splitter = new SmartProfileSplitter();
				var split = splitter.Split(data);
				foreach (var kv in split) 
				{
					// Empty values are dropped. They load as missing keys.
					if (kv.Value.Length == 0) continue;
					
					var key = kv.Key;
					var val = kv.Value;
					
					// see if it can be parsed as a floating point number
					if (val.Contains("."))
					{
						float floatVal = 0f;
						if (float.TryParse(val, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out floatVal))
						{
							Set(key, floatVal);
							continue;
						}
					}
					
					// see if it can be parsed as an integer
					int intVal = 0;
					if (int.TryParse(val, out intVal))
					{
						Set(key, intVal);
					}
					else
					{
						// Anything that parses as neither float nor int stays a string.
						Set(key, val);
					}
				}
			}
            initialized = true;

            //Cek dlcBlock
            if(GetString("dlcblocked") != null)
                isBlockUser = GetString("dlcblocked").ToLower() == "true";
		}
	}

	void Awake ()
	{
		Initialize();
		timeStarted = DateTime.Now;
	}

    private void OnLowMemory(string text){
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }
    
    /// <summary>
    /// Saves the profile to disk
    /// </summary>

    public void Save ()
	{
        Save(SaveReason.Other);
    }
    
    public void SaveExit ()
    {
        Save(SaveReason.ApplicationQuit);
    }
    
    void Save (SaveReason saveReason)
    {
        // Saving is skipped while PlayerStats or LoadingScreen is absent. In that case neither
        // event fires.
        CharacterInformation.UpdateCurrentInformation();

        if( //do not save if these instances are null
            PlayerStats.Instance == null || 
            LoadingScreen.Instance == null
            ) return;

        // Listeners get a chance to Set values before the list is serialized.
        if (onAboutToSave != null) onAboutToSave(this);

		if (saveReason == SaveReason.ApplicationQuit) {
			timeEnded = DateTime.Now;
			TimeSpan sessionTimeSpan = timeEnded - timeStarted;
        	int timeSpentLastSession = (int)sessionTimeSpan.TotalSeconds;
			// The session length is measured in whole seconds from Awake or from the last
			// ResetSessionTime call.
			Profile.Instance.Set("TimeSpentLastSession", timeSpentLastSession);
			Profile.Instance.Set("DateLastSessionEnded", timeEnded.ToString("dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
		}

		var sb = new StringBuilder();

		foreach (var ent in mList) {
			if (ent != null && ent.val != null) {
				// Writes "tag=value;" for each entry. Only values are escaped, so tags must
				// already avoid ';' and '='.
				sb.Append(ent.tag).Append(cSeparator1[0])
					.Append(StringEscapeUtils.EscapeString(Convert.ToString(ent.val, System.Globalization.CultureInfo.InvariantCulture))).Append(cSeparator0[0]);
			}
		}

        if(string.IsNullOrEmpty( sb.ToString() ) || sb.Length == 0){
            Debug.LogWarning("Nothing to save!");
        }
		else if (allowSaving)
		{
			var sw = new Serializer();
			// The data is written in full to the temp file before the main file is replaced. If
			// the app stops between the delete and the copy, Initialize recovers from the temp
			// file.
			sw.OpenFile("Save.data.temp");
			sw.WriteInt(profileVersion);
			sw.WriteString(sb.ToString());
			sw.Close();

			// Step 2: Delete the old "Save.data"
			sw.DeleteFile("Save.data");

			// Step 3: Copy "Save.data.temp" to "Save.data"
			sw.CopyFile("Save.data.temp", "Save.data");

			Debug.Log("Profile saved to " + Application.persistentDataPath + ". Length: " + sb.Length);
		}
		else Debug.LogWarning("Profile saving has been disabled on " + Tools.GetHierarchy(gameObject));

        // This fires even when nothing was written, for example when the list is empty or saving
        // is disabled.
        if (onSaveComplete != null) onSaveComplete(this, saveReason);
        
        System.GC.Collect();
	}
    
	void OnApplicationQuit ()
	{
		// This is a workaround to not enter twice.
		if (!Tools.isMobilePlatform)
			Save(SaveReason.ApplicationQuit);
	}
    
	void OnApplicationPause (bool paused)
	{
		// Mobile platforms like to kill the app at this point, so save the data
		if (paused) Save(SaveReason.ApplicationPause);
	}

	/// <summary>
	/// Reads a space-separated list of ids. Tokens that are not numbers are skipped.
	/// </summary>
	public List<int> GetProfileList(string name){
		string profileListStr = Profile.Instance.GetStringOrInt(name);

		List<int> clothesList = new List<int>();

		// only spawn character clothes if we have them, none given through script if not
		if (!string.IsNullOrEmpty(profileListStr)) {
			string[] charClothes = profileListStr.Split( new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
			if(charClothes.Length > 0) {
				foreach( string character in charClothes ) {
					int id = 0;
					if( int.TryParse( character, out id ) ) {
						clothesList.Add( id );
					}
				}
			}
		}

		return clothesList;
	}
    
    public void ResetSessionTime()
    {
        this.timeStarted = DateTime.Now;
    }
}
