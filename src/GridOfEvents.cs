/*
 * Lays out one icon per social event of the selected region in a grid and keeps the created icon
 * objects in a pool so that later refreshes reuse them. Setting refresh marks every pooled icon
 * free and calls the inherited Refresh. PopulateList, the ListOfIcons hook, then takes free pooled
 * objects first and instantiates new ones through AddIcon only when none are left. Each icon gets
 * the drag settings of dragToCopy and its event data.
 */
using UnityEngine;
using System.Collections.Generic;

public class GridOfEvents : GridOfIcons
{
	/// <summary>
	/// Picks which of the event lists on EventsManager PopulateList reads. Update overwrites it
	/// from the listings tab.
	/// </summary>
	public EventsManager.Region location;
	
	public UIDrag dragToCopy;
	
	
	//just for debugging:
	public bool debug = false;

	public EventListingsController.EventListTab eventTab;

	public bool refresh = false;
	
	public Camera scrollViewCamera;
	
	public Vector3 mCamInitialPosition;
	
	/// <summary>
	/// Every icon object this grid has created. used is cleared on each refresh and set again as
	/// PopulateList hands an entry out.
	/// </summary>
	private List<EventItemContainer> eventItemPool = new List<EventItemContainer>();
	
    private void Awake()
    {
        if (scrollViewCamera)
        {
            mCamInitialPosition = scrollViewCamera.transform.localPosition;
            
        }
		recycleItems = true;
        
    }

	void Update()
	{
		if(refresh == true)
		{
			// The pool is reset before Refresh so that PopulateList can hand these objects out
			// again instead of instantiating new ones.
			foreach(EventItemContainer eic in eventItemPool)
			{
				eic.used = false;
			}
			this.Refresh();
            
            eventTab = EventListingsController.Instance.tab;

            // Only three tabs are mapped here. For any other tab value, location keeps its
            // previous region.
            switch (eventTab)
            {
                case EventListingsController.EventListTab.QuartierLatin:
                    location = EventsManager.Region.QuartierLatin;
                    break;
                case EventListingsController.EventListTab.AvenueMontaigne:
                    location = EventsManager.Region.AvenueMontaigne;
                    break;
                case EventListingsController.EventListTab.LeMarais:
                    location = EventsManager.Region.LeMarais;
                    break;
            }

			// The scroll camera goes back to the position captured in Awake, so a refreshed list
			// is shown from its start.
			if (scrollViewCamera)
			{
				scrollViewCamera.transform.localPosition = mCamInitialPosition;
				scrollViewCamera.enabled = true;
				
			}
			refresh = false;
		}
	}
	
	void OnDisable()
	{
		// The pool is emptied and the inherited mRoot is destroyed, so the next population creates
		// fresh icon objects.
		eventItemPool.Clear();
		Destroy(mRoot);
	}

    protected override void PopulateList(Transform root)
    {
        EventsManager eventsManager = EventsManager.Instance;
        if (eventsManager == null)
        {
            return;
        }
		
		List<EventsManager.SocialEvent> events = new List<EventsManager.SocialEvent>();
		switch(location)
		{
		case EventsManager.Region.QuartierLatin:
			events = eventsManager.Events_QuartierLatin;
			break;
		case EventsManager.Region.AvenueMontaigne:
			events = eventsManager.Events_AvenueMontaigne;
			break;
		case EventsManager.Region.LeMarais:
			events = eventsManager.Events_LeMarais;
			break;	
		case EventsManager.Region.FaubourgSaintHonore:
			events = eventsManager.Events_FaubourgSaintHonore;
			break;	
		
		}

        // With zero or one event, dragging is switched off on the listings controller. Two or more
        // events switch it on.
        if (events.Count <= 1)
        {
            if (EventListingsController.Instance)
            {
                EventListingsController.Instance.setDragState(false);
            }
        }
        else
        {
            if (EventListingsController.Instance)
            {
                EventListingsController.Instance.setDragState(true);
            }
        }

        foreach (EventsManager.SocialEvent socialEvent in events)
        {
			
			Transform iconTransform = null;
			
			// The first free pooled object is reused and placed into the next grid cell by
			// AddIcon(root, obj).
			foreach(EventItemContainer eic in eventItemPool)
			{
				if(eic.used == false)
				{
					iconTransform = AddIcon(root, eic.eventItem);
					eic.used = true;
					break;
				}
			}
			
			// When no pooled object is free, a new one is instantiated and added to the pool
			// already marked used.
			if(iconTransform == null)
			{
				iconTransform = AddIcon(root);
				if(iconTransform != null)
				{
					EventItemContainer eic = new EventItemContainer();
					eic.eventItem = iconTransform.gameObject;
					eic.used = true;
					eventItemPool.Add(eic);
				}
			}
			
			// AddIcon returns null when there is no prefab or the grid is full, so any remaining
			// events get no icon.
			if (iconTransform == null)
			{
				break;
			}

			UIDrag uiDrag = iconTransform.GetComponentInChildren<UIDrag>();
            if (uiDrag != null && dragToCopy != null)
            {
                uiDrag.enabled = dragToCopy.enabled;
                // When dragging is disabled, the icon's BoxCollider is switched off as well, so
                // the icon stops taking input.
                if (!uiDrag.enabled)
                {
                    BoxCollider bc = uiDrag.transform.GetComponent<BoxCollider>();
                    if (bc)
                    {
                        bc.enabled = false;
                    }
                }
                uiDrag.scale = dragToCopy.scale;
                uiDrag.target = dragToCopy.target;
                uiDrag.padding = dragToCopy.padding;
                uiDrag.rootForBounds = dragToCopy.rootForBounds;
                uiDrag.horizontalSlider = dragToCopy.horizontalSlider;
                uiDrag.verticalSlider = dragToCopy.verticalSlider;
            }
            
            EventItem ei = iconTransform.GetComponentInChildren<EventItem>();
            if(ei)
            {
                ei.SetEventData(socialEvent);
            }
        }
        if (dragToCopy != null)
        {
            dragToCopy.UpdateTargetPosition();
        }
    }
	
	public class EventItemContainer
	{
		public bool used;
		public GameObject eventItem;
	}
}
