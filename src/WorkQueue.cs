using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Work Queue Manager.
/// </summary>

[AddComponentMenu("Internal/Work Queue Manager")]
public class WorkQueue : MonoBehaviour
{
	/// <summary>
	/// Created by the first Add. OnDestroy clears it, so the next Add builds a new one.
	/// </summary>
	static WorkQueue mInstance = null;

	/// <summary>
	/// Delegate that executes an incremental amount of work each time it gets activated.
	/// Once it's finished, it returns true to indicate that it's finished working its magic.
	/// </summary>

	public delegate bool DoWorkCallback ();

	class Entry
	{
		public MonoBehaviour mb;
		public DoWorkCallback callback;
	}

	List<Entry> mList = new List<Entry>();

	/// <summary>
	/// Add a workable item to the queue for execution.
	/// </summary>

	static public void Add (MonoBehaviour mb, DoWorkCallback callback)
	{
		// Items with no owner are refused. If the owner is destroyed later, its item is dropped
		// without running.
		if (mb == null) return;

		// Make sure we have an instance
		if (mInstance == null)
		{
			GameObject go = new GameObject("_WorkQueue");
			mInstance = go.AddComponent<WorkQueue>();
			DontDestroyOnLoad(go);
		}

		Entry ent = new Entry();
		ent.mb = mb;
		ent.callback = callback;
		mInstance.mList.Add(ent);
	}

	/// <summary>
	/// Execute work on the first item in the queue.
	/// </summary>

	void Update ()
	{
		// Only the head item works each frame, so items run one at a time in the order added. Its
		// callback repeats every frame until it returns true.
		if (mList.Count > 0)
		{
			Entry ent = mList[0];
			if (ent.mb == null || ent.callback())
			{
				mList.RemoveAt(0);
			}
		}
	}

	/// <summary>
	/// Work queue instance is no longer valid. Set the instance to null.
	/// </summary>

	void OnDestroy () { mInstance = null; }
}
