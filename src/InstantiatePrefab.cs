using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Instantiate the specified prefab.
/// </summary>

[AddComponentMenu("Common/Instantiate Prefab")]
public class InstantiatePrefab : MonoBehaviour
{
	public GameObject prefab;
	public bool persistent = false;
	public bool unique = false;
	
	protected class Entry
	{
		public GameObject       prefab;
		public InstantiatePrefab  instance;
	}

	// Clarification : used unity Continue to send the prefab to create/load 
	// and the GameObject holding the script to make it possible to track 
	// the creation/loading status 
	protected static List<Entry> mList = new List<Entry>();
	
	
	protected Transform GetUniqueTransform ()
	{
		for (int i = 0, imax = mList.Count; i < imax; ++i)
		{
			Entry ent = mList[i];

			// Matching is by prefab reference, so the first registered spawner of that prefab
			// counts as its unique instance.
			if (ent.prefab == prefab)
			{
				return ent.instance.transform;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Copy the transform of the current object to the already created instance
	/// </summary>
	protected void CopyTo (Transform t)
	{
		int layer = gameObject.layer;
		t.position = transform.position;
		t.rotation = transform.rotation;
		t.localScale = transform.localScale;

		Transform[] ch = t.GetComponentsInChildren<Transform>(true);
		foreach (Transform c in ch) c.gameObject.layer = layer;
		
		// A pending door spawn point overrides the copied transform.
		if(!string.IsNullOrEmpty(Door.targetSpawnPoint))
		{
			GameObject spawnPoint = GameObject.Find(Door.targetSpawnPoint);
			
			if(spawnPoint != null)
			{
				t.position = spawnPoint.transform.position;
				t.rotation = spawnPoint.transform.rotation;
				t.localScale = spawnPoint.transform.localScale;
			}
		}
	}

	/// <summary>
	/// In the awake just check we validate before creating the object
	/// </summary>
	void Awake ()
	{
		if (unique)
		{
			Transform t = GetUniqueTransform();

			if (t != null)
			{
				Movement mov = t.GetComponent<Movement>();
				
				if (mov != null) 
					mov.StopMovement();
				
				CopyTo(t);
				DestroyImmediate(gameObject);
				return; // The prefab has already been created, no need to continue
			}
		}
		if (Validate())
		{
			if (persistent)
			{
				DontDestroyOnLoad(this.gameObject);
				Debug.LogWarning("Creating a persistent object: " + Tools.GetHierarchy(this.gameObject));
			}
			CreateChild();
		}
	}

	/// <summary>
	/// Create a new child object from the prefab with default values for position, scale, layer
	/// </summary>
	protected GameObject CreateChild ()
	{
		Entry ent = new Entry();
		ent.prefab	  = prefab;
		ent.instance  = this;
		// Registered before instantiating, so Awake code in the new prefab already finds this
		// spawner in the list.
		mList.Add(ent);
			
		GameObject go = Instantiate(prefab) as GameObject;
		Transform t = go.transform;  
		t.parent		= transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale    = Vector3.one;
		
		// Keep the same layer
		int layer = gameObject.layer;
		Transform[] ch = go.GetComponentsInChildren<Transform>(true);
		// The whole spawned hierarchy takes the spawner's layer, including inactive children.
		foreach (Transform c in ch) c.gameObject.layer = layer;
		return go;
	}

	void OnDestroy ()
	{
		for (int i = mList.Count; i > 0; )
		{
			Entry ent = mList[--i];

			if (ent.instance == this)
			{
				mList.RemoveAt(i);
				break;
			}
		}
	}
	
	/// <summary>
	/// Allow to be overriden in child classes without creating new content
	/// </summary>
	protected virtual bool Validate ()
	{
		return true;
	}
}
