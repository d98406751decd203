using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Simple console warning manager.
/// </summary>

[AddComponentMenu("Internal/Warning Manager")]
public class Warning : MonoBehaviour
{
	static List<string> mLog = new List<string>();

	/// <summary>
	/// Add a new line to the warning log.
	/// </summary>

	static public void Add (string text)
	{
		// Null or empty text is logged as "<null>".
		if (string.IsNullOrEmpty(text)) text = "<null>";
		// Logged only in the editor or outside play mode; player builds stay silent.
		if (Application.isEditor || !Application.isPlaying) Debug.LogWarning(text);
	}

	/// <summary>
	/// Display all log entries on the screen.
	/// </summary>

	void OnGUI () { foreach (string str in mLog) GUILayout.Label(str); }

	/// <summary>
	/// Cleanup the warning log when the application quits.
	/// </summary>

	void OnApplicationQuit () { mLog.Clear(); }
}
