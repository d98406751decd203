/*
 * Base class for components that rebuild a list of icons under a child GameObject. Refresh clears
 * the old list and asks LoadingResourceTracker to call back once loading finishes. The callback
 * then builds a fresh root under this transform and hands it to the subclass's PopulateList.
 */
using UnityEngine;

public abstract class ListOfIcons : MonoBehaviour
{
	protected bool recycleItems = false;
	
	protected GameObject mRoot = null;
	
	/// <summary>
	/// Setting this to true makes the next Refresh skip its rebuild. Refresh resets it to false
	/// either way, so it suppresses one call only.
	/// </summary>
	public static bool ignoreRefresh = false;
	public static bool isReloading = false;

	protected virtual void Start()
	{
	}
	
	void OnDestroy()
	{
		Clear();
	}

	void OnDisable()
	{
	}

	public void Refresh()
	{
		if(!ignoreRefresh)
		{
			Clear();
			
			LoadingResourceTracker.AddOnFinished(this, OnFinishedLoading);
		}
		ignoreRefresh = false;
	}
	
	void OnFinishedLoading()
	{
		if(!recycleItems)
		{
			if(null != mRoot)
				DestroyImmediate(mRoot);
		}
	
		if(this.enabled && this.gameObject.active)
		{
			// When recycling is on, the existing root is kept and repopulated instead of being
			// recreated.
			if(null == mRoot)
			{
				mRoot = new GameObject("List of Icons");
			}
			Transform trans = mRoot.transform;
			trans.parent = transform;
			trans.localPosition = Vector3.zero;
			trans.localRotation = Quaternion.identity;
			trans.localScale = Vector3.one;
			
			PopulateList(mRoot.transform);
		}
		
		isReloading = false;
	}
	
	public virtual void Clear()
	{
		if(!recycleItems && mRoot != null)
		{
			Destroy(mRoot);
			
			// Unused assets are unloaded only past the purse tutorial step, and then only on the
			// store or fitting-room tab, or on a device Tools does not report as high end.
			if(PlayerStats.Instance && PlayerStats.Instance.tutorialStage > CannabisTutorialTasks.VISITED_PURSE)
			{
				if(UISlidingTab.activeTab == UISlidingTab.Tab.PremiumStore || UISlidingTab.activeTab == UISlidingTab.Tab.FittingRoom || !Tools.IsHighEndDevice())
				{
					Resources.UnloadUnusedAssets();
				}
			}
		}
	}
	
	protected abstract void PopulateList(Transform root);
}
