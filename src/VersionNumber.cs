/*
 * Lazily created persistent component that reads a version string from the INI text asset
 * Resources/Version/version in Awake and exposes it through GetVersion and, when draw is set, a
 * debug-text label.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Common/Version Number")]
public class VersionNumber : MonoBehaviour {
	#region Singleton
	static VersionNumber sInstance = null;
	
	public static VersionNumber Instance
	{
		get
		{
			if(sInstance == null)
			{
				GameObject go = new GameObject("_VersionNumber");
				// Requires a scene object named "_Persistent Objects"; the new object is parented
				// under it and kept across scene loads.
				go.transform.parent = GameObject.Find("_Persistent Objects").transform;
				sInstance = go.AddComponent<VersionNumber>();
				DontDestroyOnLoad(go);
			}
			return sInstance;
		}
	}
	#endregion

	private string mVersion = string.Empty;
	public bool draw;

	void Awake()
	{
		TextAsset ini = Resources.Load("Version/version") as TextAsset;
		if(ini != null)
		{
			Dictionary<string, string> dict = Tools.ParseKeyValuePairsFromINI(ini.text, true);
			if(dict != null)
			{
				// When the key is absent, TryGetValue leaves mVersion null, which the next check
				// reports.
				dict.TryGetValue("version", out mVersion);
			}
			if(string.IsNullOrEmpty(mVersion))
			{
				Debug.LogError("Unable to find version key in Resources/Version/version.  Script: " + Tools.GetHierarchy(gameObject));
			}
		}
		else
		{
			Debug.LogError("Unable to find Resources/Version/version.  Script: " + Tools.GetHierarchy(gameObject));
		}
	}

	void OnEnable()
	{
		// Registers OnDebugText while enabled; OnDisable removes the entry by game object.
		DebugText.AddEntry(gameObject, OnDebugText);
	}
	void OnDisable()
	{
		DebugText.RemoveEntry(gameObject);
	}

	void OnDebugText()
	{
		if(draw)
		{
			UI.DrawLabel("version: " + mVersion);
		}
	}

	public string GetVersion()
	{
		return mVersion;
	}
}
