using UnityEngine;

/// <summary>
/// Attach this script to a game object to have it read the list of downloadable content packs (saved on the device
/// and bundled with the game), add a Unity Asset Bundle component for each entry and store the merged list persistently.
/// </summary>

[AddComponentMenu("Game/DLC System")]
public class DLCSystem : MonoBehaviour
{
	public bool loadRemoteDLCs = true;
	public bool loadLocalDLCs = true;
	public bool saveAllDLCs = true;

	string playerPrefsName = "DLC List";

	/// <summary>
	/// Gather the content list, create the bundle components, then remove this script.
	/// </summary>
	private void Start ()
	{
		// Entries saved on the device are added first, so a bundled entry with the same path and
		// object name only raises the saved revision and never adds a second component.
		if (loadLocalDLCs)
		{
			string saved = PlayerPrefs.GetString(playerPrefsName);
			
			if (!string.IsNullOrEmpty(saved))
			{
				ParseAndAdd(saved);
			}
		}

		if (loadRemoteDLCs)
		{
			// The bundled list is read under the remote flag, and uses the same "DLC List" name as
			// the saved key.
			TextAsset txt = Resources.Load("DLC List") as TextAsset;

			if (txt != null)
			{
				ParseAndAdd(txt.text);
			}
		}

		// Save the loaded content to ensure that there aren't multiple different sets of content
		if (saveAllDLCs)
		{
			Save();
		}
		else
		{
			PlayerPrefs.DeleteKey(playerPrefsName);
		}
		
		// DestroyImmediate removes only this script; the bundle components added above stay on the
		// object and load on their own.
		DestroyImmediate(this);
	}

	void ParseAndAdd (string savedString)
	{
		string[] lines = savedString.Split('\n');
		
		foreach (string line in lines)
		{
			// Each line must be "path|revision|objectName". A trailing newline gives an empty
			// line, which is only logged as malformed.
			string[] parts = line.Split('|');

			if (parts.Length == 3)
			{
				int revision = 0;
				// A revision that does not parse stays 0.
				int.TryParse(parts[1], out revision);
				AddDLC(parts[0].Trim(), revision, parts[2].Trim());
			}
			else
			{
				Debug.Log("Malformed line: " + line);
			}
		}
	}

	void AddDLC (string path, int revision, string gameObjectName)
	{
		UnityAssetBundle[] dlcs = GetComponents<UnityAssetBundle>();
		
		foreach (UnityAssetBundle dlc in dlcs)
		{
			if (string.Equals(dlc.path, path) && string.Equals(dlc.gameObjectName, gameObjectName))
			{
				// Duplicate entries merge, keeping the higher revision. For example, revisions 2
				// and 5 for the same path and name keep 5.
				dlc.revision = Mathf.Max(dlc.revision, revision);
				return;
			}
		}
		
		UnityAssetBundle uab = gameObject.AddComponent<UnityAssetBundle>();
		
		uab.path = path;
		uab.revision = revision;
		uab.gameObjectName = gameObjectName;
	}
	
	void Save ()
	{
		UnityAssetBundle[] dlcs = GetComponents<UnityAssetBundle>();
		string saved = string.Empty;
		bool first = true;
		
		foreach (UnityAssetBundle dlc in dlcs)
		{
			if (!first)
			{
				saved += "\n";
			}
			
			saved += dlc.path + "|" + dlc.revision + "|" + dlc.gameObjectName;
			first = false;
		}
		
		// No bundle components means an empty string, so the key is deleted rather than stored
		// empty.
		if (!string.IsNullOrEmpty(saved))
		{
			PlayerPrefs.SetString(playerPrefsName, saved);
		}
		else
		{
			PlayerPrefs.DeleteKey(playerPrefsName);
		}
	}
}
