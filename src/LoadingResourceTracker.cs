using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Script that keeps track of how many resources are being loaded at any given point in time.
/// </summary>

[AddComponentMenu("Internal/Loading Resource Tracker")]
public class LoadingResourceTracker : MonoBehaviour
{
	/// <summary>
	/// Created lazily by the first Add call and kept alive across scene loads.
	/// </summary>
	static LoadingResourceTracker mInstance = null;

	public delegate bool AreYouDoneCallback ();
	public delegate void OnFinishedLoadingCallback ();

	class ResourceEntry
	{
		public MonoBehaviour script;
		public AreYouDoneCallback fnct;
	}

	class FinishedEntry
	{
		public MonoBehaviour script;
		public OnFinishedLoadingCallback fnct;
	}

	static List<ResourceEntry> mLoadingList = new List<ResourceEntry>();
	static List<ResourceEntry> mManagerList = new List<ResourceEntry>();
	static List<FinishedEntry> mOnFinished = new List<FinishedEntry>();

	float mTimeout;
	int mBusyManagers = 0;
	int mBusyResources = 0;
	static bool mShutdown = false;

	/// <summary>
	/// Whether any resources managed by the LoadingResourceTracker have been added recently, and whether they're still being loaded.
	/// </summary>

	static public bool isLoading { get { return mInstance != null && mInstance.mBusyResources > 0; } }

	/// <summary>
	/// Create the instance of the resource loader.
	/// </summary>

	static void CreateInstance()
	{
		if (mInstance == null)
		{
			GameObject go = new GameObject("_LoadingResources");
			mInstance = go.AddComponent<LoadingResourceTracker>();
			DontDestroyOnLoad(go);
		}
	}

	/// <summary>
	/// Add a new resource to the list. When the specified item signals that it's finished loading, it will be released.
	/// </summary>

	static public void AddResource (MonoBehaviour script, AreYouDoneCallback fnct)
	{
		if (mShutdown) return;

		// Make sure we have an instance
		CreateInstance();
		// Every add pushes the shared deadline to 25 seconds from now, even when the pair is a
		// duplicate.
		mInstance.mTimeout = Time.time + 25f;

		// Each script and callback pair is registered once; repeats are ignored.
		foreach (ResourceEntry entry in mLoadingList)
		{
			if (entry.script == script && entry.fnct == fnct) return;
		}

		ResourceEntry ent = new ResourceEntry();
		ent.script = script;
		ent.fnct = fnct;
		mLoadingList.Add(ent);
		++mInstance.mBusyResources;
	}

	/// <summary>
	/// Add a new resource manager to the list. Unlike regular resources, resource managers will be updated
	/// only to receive notifications when it's finished loading. The primary purpose of this function is
	/// to let the tracker know whether there are any managers being loaded, and if so -- wait until
	/// they're finished loading before unloading other assets.
	/// </summary>

	static public void AddManager (MonoBehaviour script, AreYouDoneCallback fnct)
	{
		if (mShutdown) return;

		// Make sure we have an instance
		CreateInstance();
		++mInstance.mBusyManagers;
		
		foreach (ResourceEntry entry in mManagerList)
		{
			if (entry.script == script && entry.fnct == fnct) return;
		}

		ResourceEntry ent = new ResourceEntry();
		ent.script = script;
		ent.fnct = fnct;
		mManagerList.Add(ent);
	}

	/// <summary>
	/// Add a listner that will get activated once all resources are finished loading.
	/// </summary>

	static public void AddOnFinished (MonoBehaviour script, OnFinishedLoadingCallback cb)
	{
		if (mShutdown) return;

		// Make sure we have an instance
		CreateInstance();

		foreach (FinishedEntry entry in mOnFinished)
		{
			if (entry.script == script && entry.fnct == cb) return;
		}

		FinishedEntry ent = new FinishedEntry();
		ent.script = script;
		ent.fnct = cb;
		mOnFinished.Add(ent);
	}

	/// <summary>
	/// Application is quitting -- no need to garbage collect anything.
	/// </summary>

	void OnApplicationQuit ()
	{
		// This flag stays set, so any Add call made after quit is ignored.
		mShutdown = true;
		mManagerList.Clear();
		mLoadingList.Clear();
		mOnFinished.Clear();
	}

	/// <summary>
	/// Release any assets that are queued up for garbage collection.
	/// </summary>

	void Update ()
	{
		mBusyManagers = 0;
		int count = mManagerList.Count;

		// Walk backwards so RemoveAt does not shift entries that are still to be visited.
		while (count > 0)
		{
			ResourceEntry ent = mManagerList[--count];

			// Entries whose script was destroyed are dropped. Disabled or inactive ones stay but
			// don't count as busy.
			if (ent.script == null)
			{
				mManagerList.RemoveAt(count);
			}
			else if (ent.script.enabled && ent.script.gameObject.active)
			{
				// A null callback counts as never done.
				if (ent.fnct == null || !ent.fnct()) ++mBusyManagers;
			}
		}

		mBusyResources = 0;
		count = mLoadingList.Count;

		while (count > 0)
		{
			ResourceEntry ent = mLoadingList[--count];
			
			if (ent.script != null)
			{
				if (!ent.script.enabled || !ent.script.gameObject.active) continue;

				if (ent.fnct == null || !ent.fnct())
				{
					// Stops at the first unfinished entry before the deadline, so lower-index
					// entries wait a frame and the count is at most 1.
					if (Time.time < mTimeout)
					{
						++mBusyResources;
						break;
					}
					else if (ent.script is SetTexture)
					{
						SetTexture st = ent.script as SetTexture;
						Warning.Add("Timeout on " + ent.script.GetType() + " " + ent.script.name + "\n" + st.path);
					}
					else Warning.Add("Timeout on " + ent.script.GetType() + " " + ent.script.name);
				}
			}

			// Reached when an entry is done, destroyed or timed out. Each removal gives the rest 5
			// more seconds.
			mLoadingList.RemoveAt(count);
			mInstance.mTimeout = Time.time + 5f;
			ent = null;
		}

		// Listeners fire only when nothing is busy. Each runs once, and those whose script was
		// destroyed are dropped without being called.
		if (mBusyManagers == 0 && mBusyResources == 0 && mOnFinished.Count > 0)
		{
			count = mOnFinished.Count;

			while (count > 0)
			{
				FinishedEntry ent = mOnFinished[--count];

				if (ent.script != null && ent.fnct != null)
				{
					ent.fnct();
				}

				mOnFinished.RemoveAt(count);
			}
		}
	}
}
