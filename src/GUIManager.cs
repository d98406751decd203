using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Managers/GUI")]
/// <summary>
/// Attach this script as a parent of GUI elements you want to show and hide at specific times
/// </summary>

public class GUIManager : MonoBehaviour
{
	// Scale value computed whenever the screen resolution changes
	public static float scale = 1f;
	
	public delegate void GUICallback();
	
	private static List<GUIEntry> mGUI = new List<GUIEntry>();
    private static GUIEntry mLoadingScreen = null;
	
	class GUIEntry
	{
		public GameObject go;
		public GUICallback callback;
		public bool onlyRepaint = true;
	}
	
	public static void AddLoadingScreen( GameObject go, GUICallback callback )
	{
		// adds loading screen to it's own list of callbacks, 
		// so it can be excluded when checking mouse pointers (in exception cases)
		mLoadingScreen = new GUIEntry();
        mLoadingScreen.go = go;
        mLoadingScreen.callback = callback;
	}
	
	public static void RemoveLoadingScreen()
	{
		mLoadingScreen = null;
	}
	
	public static void AddGUI (GameObject go, GUICallback callback, bool onlyRepaint)
	{
		GUIEntry entry = new GUIEntry();
		entry.go = go;
		entry.callback = callback;
		entry.onlyRepaint = onlyRepaint;
		mGUI.Add(entry);
	}
	
	public static void RemoveGUI (GUICallback callback)
	{
		// Removes only the first entry with this callback; returning right after Remove keeps the
		// foreach from touching the changed list.
		foreach (GUIEntry entry in mGUI) 
		{
			if (entry.callback == callback) 
			{
				mGUI.Remove(entry);
				break;
			}
		}
	}
	
	private static List<Rect> mUIAreas = new List<Rect>();

	public static void MarkAreaAsUI(Rect rect)
	{
		mUIAreas.Add( rect );
	}
	
	public static bool ContainsMouse()
	{
		Vector2 mousePosition = (Vector2)Input.mousePosition;
		// Input.mousePosition has y up from the bottom while GUI Rects have y down from the top,
		// so y is flipped before testing.
		mousePosition.y = (Screen.height - mousePosition.y);
		
		foreach( Rect area in mUIAreas )
		{
			if( area.Contains( mousePosition ) )
				return true;
		}
		return false;
	}
	
	void OnGUI ()
	{
		// scale = clamp(min side * 0.2, 100, 200) / 200; e.g. a 320px side gives 100/200 = 0.5,
		// 1200px gives 1.0.
		float screenWidth = Mathf.Min (Screen.width, Screen.height);
		screenWidth = Mathf.Min (200f, screenWidth * 0.2f);
		screenWidth = Mathf.Max (screenWidth, 100f);
		
		scale = screenWidth / 200f;

		// Only process the GUI during the repaint event
		bool repaint = (Event.current.type == EventType.repaint);
		if( repaint )
		{
			// UI areas are rebuilt every repaint by the callbacks, so they are cleared first.
			mUIAreas.Clear();
		}
		
		int i = mGUI.Count;

		// Walking backwards lets entries whose GameObject was destroyed be removed in place
		// without skipping any; the last added is drawn first.
		while (i > 0) 
		{
			GUIEntry entry = mGUI[--i];
			
			if (repaint || !entry.onlyRepaint ) 
			{
				if (entry.go != null) 
				{
					entry.callback();
				} 
				else 
				{
					mGUI.RemoveAt(i);
				}
			}
		}

		// Drawn after all other entries so the loading screen appears on top.
		if( repaint && mLoadingScreen != null && mLoadingScreen.go != null )
		{
			mLoadingScreen.callback();
		}
		
	}
}
