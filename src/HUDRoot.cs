using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This script should be placed on the root game object of the hierarchy that you want to
/// be able to show and hide easily at a later time.
/// </summary>

[AddComponentMenu("Game/HUD Root")]
public class HUDRoot : MonoBehaviour
{
	static List<HUDRoot> mList = new List<HUDRoot>();

	Transform[] mActiveObjects;

	/// <summary>
	/// Shows or hides the HUD. Only has an effect when exactly one HUDRoot exists in the scene.
	/// </summary>

	public static void Show (bool val)
	{
		// With no root, or with several, Show does nothing.
		if (mList.Count == 1)
		{
			mList[0].Activate(val);
		}
	}

	void Activate (bool val)
	{
		if (val)
		{
			if (mActiveObjects != null)
			{
				foreach (Transform t in mActiveObjects)
				{
					if (t != null) t.gameObject.active = true;
				}
				mActiveObjects = null;
			}
		}
		else if (mActiveObjects == null)
		{
			// Only objects that are active right now are collected, this root included. Objects
			// that were already hidden stay hidden after showing.
			mActiveObjects = GetComponentsInChildren<Transform>(false);
			foreach (Transform t in mActiveObjects) t.gameObject.active = false;
		}
	}
	
	void Awake ()
	{
		// A new root hides every root already registered.
		foreach (HUDRoot h in mList) h.Activate(false);
		mList.Add(this);
	}

	void OnDestroy ()
	{
		mList.Remove(this);
	}
}
