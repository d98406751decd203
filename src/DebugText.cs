using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Puts text onscreen in an OnGUI call for testing purposes. Made for Lifestyle, but can be extended
/// to generically handle DebugTexts for whatever app you are writing. this will probably be useful.
/// </summary>
public class DebugText:MonoBehaviour
{
	public delegate void OnGUICallback();
	
	private class Entry
	{
		public GameObject go;
		public OnGUICallback callback;
	}
	
	// Singleton
	private static List<Entry> sEntries = new List<Entry>();
	private static DebugText sInstance = null;
	
	public static DebugText Instance
	{
		get { 
			if( sInstance == null )
			{
				GameObject go = new GameObject( "_DebugText" );
				// Throws if no object named "_Persistent Objects" exists in the scene.
				go.transform.parent = GameObject.Find( "_Persistent Objects" ).transform;
				sInstance = go.AddComponent<DebugText>();
				
				DontDestroyOnLoad( go );
			}
			return sInstance; 
		}
	}
	
	void OnGUI()
	{
		// Each callback runs on every OnGUI event, which can be several times a frame.
		foreach( Entry e in sEntries )
		{
			if( e != null && e.callback != null )
			{
				e.callback();
			}
		}
	}
	
	public static void AddEntry( GameObject go, OnGUICallback callback )
	{
		if( sEntries != null )
		{
			Entry entry = new Entry();
			if( entry != null )
			{
				entry.go = go;
				entry.callback = callback;
				sEntries.Add( entry );
			}
		}
	}
	
	/// <summary>
	/// Removes only the first entry for the object; returning right away keeps the loop from going
	/// on after the list has changed.
	/// </summary>
	public static void RemoveEntry( GameObject go )
	{
		foreach( Entry entry in sEntries )
		{
			if( entry != null )
			{
				if( entry.go == go )
				{
					sEntries.Remove( entry );
					return;
				}
			}
		}
	}
}
