/*
 * Lists shop entries for one district in a grid. When refresh is set, Update returns every pooled
 * item to the unused, hidden state, calls Refresh, picks location from the ShopListingController
 * tab and moves scrollViewCamera back to its start. PopulateList fills root with a VIP entry, then
 * each store of that location by ascending unlock level, plus cafe and salon entries in Quartier
 * Latin, copying dragToCopy's settings onto each item's UIDrag. GetItem reuses hidden pooled items
 * before making new ones, and OnDisable empties the pool and destroys mRoot.
 */
using UnityEngine;
using System.Collections.Generic;

public class GridOfStores : GridOfIcons {

	/// <summary>
	/// Only stores whose location equals this value are listed; Update overwrites it from the shop
	/// tab on each refresh, and a tab other than the three matched there leaves it unchanged.
	/// </summary>
	public StoreID.StoreLocation location;
	
	public UIDrag dragToCopy = null;
	
	
	public bool debug = false;
	
	public ShopListingController.ShopListTab shopTab;
	
	public bool refresh = false;
	
	public Camera scrollViewCamera = null;
	/// <summary>
	/// Captured in Awake so each refresh can return the camera to where it started.
	/// </summary>
	public Vector3 mCamInitialPosition = new Vector3(0, 0, 0);
		
	/// <summary>
	/// Items made by GetItem; used marks items placed during the current fill and is reset for all
	/// of them at the start of each refresh.
	/// </summary>
	private List<ShopItemContainer> shopItemPool = new List<ShopItemContainer>();
	
	public class ShopItemContainer
	{
		public bool used = false;
		public GameObject shopItem = null;
		
	}
	
	// Use this for initialization
	void Awake () 
	{
		if(scrollViewCamera)
		{
			mCamInitialPosition = scrollViewCamera.transform.localPosition;
		}
		recycleItems = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(refresh)
		{
			foreach(ShopItemContainer container in shopItemPool)
			{
				container.used = false;
				// Hidden here so pooled items not reused by the next fill stay out of view.
				container.shopItem.SetActiveRecursively(false);
			}
			Refresh();
			shopTab = ShopListingController.Instance.tab;
			switch(shopTab)
			{
			case ShopListingController.ShopListTab.QuartierLatin:
				location = StoreID.StoreLocation.QuartierLatin;
				break;
			case ShopListingController.ShopListTab.AvenueMontaigne:
				location = StoreID.StoreLocation.AvenueMontaigne;
				break;
			case ShopListingController.ShopListTab.LeMarais:
				location = StoreID.StoreLocation.LeMarais;
				break;
			}
			if(scrollViewCamera)
			{
				scrollViewCamera.transform.localPosition = mCamInitialPosition;
				scrollViewCamera.enabled = true;
			}
			refresh = false;
			if(TutorialManager.Instance && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.Gambling)
			{
				TutorialManager.Instance.ExecuteNextTutorialStage();
			}
		}
	}
	
	void OnDisable()
	{
		// After this the pool is empty, so GetItem builds new items instead of reusing ones under
		// the destroyed root.
		shopItemPool.Clear();
		Destroy(mRoot);
	}
	
	static int SortStoreByLevel(StoreID a, StoreID b)
	{
		// Negative when a unlocks earlier, so Sort orders ascending: levels 3 and 5 give -2 and
		// put the level 3 store first.
		return a.unlockLevel - b.unlockLevel;
	}
	
	Transform GetItem(Transform root)
	{
		Transform tf = null;
		// Takes the first unused pooled item and reactivates it; only when none is free does
		// AddIcon make a new item, which joins the pool already marked used.
		foreach(ShopItemContainer container in shopItemPool)
		{
			if(!container.used)
			{
				tf = AddIcon(root, container.shopItem);
				container.used = true;
				container.shopItem.SetActiveRecursively(true);
				break;
			}
		}
		
		if(tf == null)
		{
			tf = AddIcon(root);
			if( tf != null)
			{
				ShopItemContainer container = new ShopItemContainer();
				container.shopItem = tf.gameObject;
				container.used = true;
				shopItemPool.Add(container);
			}
		}
		
		return tf;
	}
	
	protected override void PopulateList(Transform root)
	{
		
		Transform tf = GetItem(root);
		
		if(tf == null)
		{
			Debug.Log("tf is null");
		}
		
		// Copies the template's drag settings so this item drags the same target within the same
		// bounds and sliders.
		UIDrag drag = tf.GetComponentInChildren<UIDrag>();
		if (drag != null && dragToCopy != null)
		{
			drag.enabled = dragToCopy.enabled;
			drag.scale = dragToCopy.scale;
			drag.target = dragToCopy.target;
			drag.rootForBounds = dragToCopy.rootForBounds;
			drag.padding = dragToCopy.padding;
			drag.horizontalSlider = dragToCopy.horizontalSlider;
			drag.verticalSlider = dragToCopy.verticalSlider;
		}
		
		ShopListItem shopListItem = tf.GetComponentInChildren<ShopListItem>();
		if(shopListItem != null)
		{
			// The first slot gets the VIP store entry, ahead of any regular store.
			shopListItem.SetVIPStore();
		}
		
		List<StoreID> sortIDs = new List<StoreID>(StoreIDs.Instance.storeIDs);
		sortIDs.Sort(SortStoreByLevel);

		bool cafeSalonAdded = false;
		
		foreach(StoreID store in sortIDs)
		{
			if(store.location == this.location)
			{
				Transform go = GetItem(root);
				if (go == null)
				{
					break;
				}
				
				drag = go.GetComponentInChildren<UIDrag>();
				if (drag != null && dragToCopy != null)
				{
					drag.enabled = dragToCopy.enabled;
					drag.scale = dragToCopy.scale;
					drag.target = dragToCopy.target;
					drag.padding = dragToCopy.padding;
					drag.rootForBounds = dragToCopy.rootForBounds;
					drag.horizontalSlider = dragToCopy.horizontalSlider;
					drag.verticalSlider = dragToCopy.verticalSlider;

				}
				
				ShopListItem item = go.GetComponentInChildren<ShopListItem>();
				if(item != null)
				{
					item.SetStoreData(store);
				}
			}
			// Runs only on the first pass of the loop, so in Quartier Latin the cafe and salon
			// entries follow the lowest-level store when it belongs to this location and precede
			// all stores otherwise; with no store IDs they are never added.
			if(cafeSalonAdded == false)
			{
				if(location == StoreID.StoreLocation.QuartierLatin)
				{
					tf = null;
					tf = GetItem(root);
		
					if(tf == null)
					{
						Debug.Log("tf is null");
					}
					
					drag = null;
					drag = tf.GetComponentInChildren<UIDrag>();
					if (drag != null && dragToCopy != null)
					{
						drag.enabled = dragToCopy.enabled;
						drag.scale = dragToCopy.scale;
						drag.target = dragToCopy.target;
						drag.rootForBounds = dragToCopy.rootForBounds;
						drag.padding = dragToCopy.padding;
						drag.horizontalSlider = dragToCopy.horizontalSlider;
						drag.verticalSlider = dragToCopy.verticalSlider;
					}
					
					ShopListItem listItem = tf.GetComponentInChildren<ShopListItem>();
					if(listItem != null)
					{
						listItem.SetCafe();
					}
					
					tf = null;
					tf = GetItem(root);
		
					if(tf == null)
					{
						Debug.Log("tf is null");
					}
					
					drag = null;
					drag = tf.GetComponentInChildren<UIDrag>();
					if (drag != null && dragToCopy != null)
					{
						drag.enabled = dragToCopy.enabled;
						drag.scale = dragToCopy.scale;
						drag.target = dragToCopy.target;
						drag.rootForBounds = dragToCopy.rootForBounds;
						drag.padding = dragToCopy.padding;
						drag.horizontalSlider = dragToCopy.horizontalSlider;
						drag.verticalSlider = dragToCopy.verticalSlider;
					}
					
					ShopListItem plusListItem = tf.GetComponentInChildren<ShopListItem>();
					if(plusListItem != null)
					{
						plusListItem.SetSalon();
					}
				}
				cafeSalonAdded = true;
			}
		}
		if(dragToCopy != null)
		{
			dragToCopy.UpdateTargetPosition();
		}
	}
}
