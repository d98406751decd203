using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sliding tab animates its appearance if its ID matches 'activeTab'.
/// </summary>

[AddComponentMenu("UI/Sliding Tab")]
public class UISlidingTab : MonoBehaviour
{	
	public enum Tab
	{
		/// <summary>
		/// None is -1, so it sorts before every real tab.
		/// </summary>
		None = -1,
		AvatarCustomization = 0,
		FittingRoom = 1,
		PremiumStore = 2,
		StoreOwner = 3,
		Override = 4,
		Wardrobe, Bottoms, // tabs named by scripts from other versions; no screen of this version opens them
	}
	
	public static Tab activeTab = Tab.None;
	static List<UISlidingTab> mList = new List<UISlidingTab>();
	
	public Vector3 activePos;
	public Vector3 inactivePos;
	public Tab id = Tab.None;
	
	Transform mTrans;
	Vector3 mTargetPos;

	static int Compare (UISlidingTab a, UISlidingTab b)
	{
		if (a.id < b.id) return -1;
		if (a.id > b.id) return 1;
		return 0;
	}
	
	void OnEnable()
	{
	}

	void Start ()
	{
		mTrans = transform;
		mTargetPos = mTrans.localPosition;
		
		// Static list kept sorted by id; a tab joins only once Start has run.
		mList.Add(this);
		mList.Sort(Compare);
	}
	
	void OnDestroy ()
	{
		mList.Remove(this);
		Profile.onAboutToSave -= Save;
	}
	
	/// <summary>
	/// Animate!
	/// </summary>
	
	void Update ()
	{
		// Tabs hold still while resources load or thumbnails render.
		if(!LoadingResourceTracker.isLoading && DynamicThumbnail.finishedRendering)
		{
			mTargetPos = (activeTab == id) ? activePos : inactivePos;
			// Eases at a rate of 5 per second toward the target without ever snapping to it.
			mTrans.localPosition = Vector3.Lerp(mTrans.localPosition, mTargetPos, Mathf.Clamp01(Time.deltaTime * 5f));
		}
	}
	
	void Save (Profile pro)
	{
	}
}
