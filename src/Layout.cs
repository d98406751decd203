/*
 * Snapshots the local position, rotation and scale of every active LayoutObject in the scene into
 * serializable entries and puts them back later. SaveLayout replaces all entries; RestoreLayout
 * matches each found object to its entry by reference and leaves objects without an entry
 * untouched.
 */
using UnityEngine;
using System;

[AddComponentMenu("Scripts/UI/Layout")]
public class Layout : MonoBehaviour
{
	[Serializable]
	public class Entry
	{
		public LayoutObject layoutObject;
		public Vector3 localPosition;
		public Quaternion localRotation;
		public Vector3 localScale;

		public Entry(LayoutObject layoutObjectParam)
		{
			layoutObject = layoutObjectParam;
			Transform t = layoutObject.transform;
			localPosition = t.localPosition;
			localRotation = t.localRotation;
			localScale = t.localScale;
		}
	}

	/// <summary>
	/// Starts empty, so restoring or printing before any save does nothing.
	/// </summary>
	public Entry[] entries = new Entry[0];
	
	
	public void SaveLayout()
	{
		LayoutObject[] layoutObjects = FindObjectsOfType(typeof(LayoutObject)) as LayoutObject[];
		
		entries = new Entry[layoutObjects.Length];
		
		int index = 0;
		foreach (LayoutObject layoutObject in layoutObjects)
		{
			entries[index++] = new Entry(layoutObject);
		}
	}

	public void RestoreLayout()
	{
		LayoutObject[] layoutObjects = FindObjectsOfType(typeof(LayoutObject)) as LayoutObject[];

		foreach (LayoutObject layoutObject in layoutObjects)
		{
			Entry entry = FindEntry(layoutObject);
			
			if (entry != null)
			{
				layoutObject.ApplyLayout(entry.localPosition, entry.localRotation, entry.localScale);
			}
		}
	}

	public void PrintLayout()
	{
		foreach (Entry entry in entries)
		{
			Debug.Log(string.Format("Entry: {0} Position: {1}", Tools.GetHierarchy(entry.layoutObject.gameObject), entry.localPosition.ToString()));
		}
	}
	
	private Entry FindEntry(LayoutObject layoutObject)
	{
		Entry entryFound = null;
		foreach (Entry entry in entries)
		{
			// Linear search returning the first matching entry, or null when none matches.
			if (entry.layoutObject == layoutObject)
			{ 
				entryFound = entry;
				break;
			}
		}
		
		return entryFound;
	}
}
