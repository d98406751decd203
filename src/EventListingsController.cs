/*
 * Runs the event listings menu as a lazily created singleton that loads its prefab from Resources.
 * DisplayEvents and DisplayRunway pick a tab and call Show, which refreshes the grid and asks
 * EventsManager to populate events. Update then keeps the radio buttons exclusive, locks the tabs
 * during early tutorial stages, refreshes the grid when tab changes and shows the scroll list once
 * the sliding window reaches its active position. It also hides the list camera while a popup is
 * active. Hide, Close and OnClickBack take the menu down and clear the grid.
 */
using UnityEngine;


/// <summary>
/// Shows the event listings menu
/// </summary>
[AddComponentMenu("Scripts/UI/Events/Event Listings Controller")]
public class EventListingsController : MenuController
{
	public enum EventListTab
	{
		QuartierLatin,
		AvenueMontaigne,
		LeMarais,
		Runway,
	}
	
	public UISlidingWindow slideWindow;
	public GameObject eventItemPrefab;

	public Camera scrollListCamera;
	public GameObject scrollList;
	
	public GridOfEvents grid;
	
	public BoxCollider quartierLatinBtn;
	public BoxCollider avenueMontaigneBtn;
	public BoxCollider leMaraisBtn;
	
	/// <summary>
	/// The applied tab. The public tab field is the requested tab, and Update copies it here and
	/// refreshes the grid when the two differ.
	/// </summary>
	private EventListTab mTab;
	
	public EventListTab tab;
	
	public UIRadioButton[] radiobuttons;
	public UIRadioButton selectedRadioBtn;
	/// <summary>
	/// Remembers which selectedRadioBtn was last handled, so the deselect loop in Update only runs
	/// after the selection changes.
	/// </summary>
	public UIRadioButton currentSelectedRadioBtn;
	
	public EventListTabBtn quartierLatinButton;
	public EventListTabBtn runwayButton;
	
	public BoxCollider dragAreaCollider;
	
	public GameObject scrollBarObject;
	public GameObject runwayPanel;
	
	private bool mIsOpen;
	/// <summary>
	/// Set false by Show, and set back to true by Update once the sliding window has settled at
	/// activePos.
	/// </summary>
	private bool mGridIsShowing = true;
	
	
	
	//----------------------------------------
	//	EventListingsController
	//----------------------------------------
	private static EventListingsController sInstance = null;
	
	/// <summary>
	/// The first access instantiates the prefab far below the view at y -2000 and parents it under
	/// "New Menu". If loading fails, null is returned and the next access tries again.
	/// </summary>
	public static EventListingsController Instance
	{
		get
		{
			if (sInstance == null) 
			{
				GameObject go = Instantiate(Resources.Load("GUI/NEW_EventsListings"), new Vector3(0.0f, -2000f, 0.0f), Quaternion.AngleAxis(0, Vector3.zero)) as GameObject;
				
				if( go != null )
				{
					sInstance = go.GetComponent<EventListingsController>();
					go.name = "NEW_EventsListings";
					Tools.ChangeParent(go, GameObject.Find("New Menu"), true);
				}
			}
        	
			return sInstance;
		}
	}
	
	//----------------------------------------
	//	Awake
	//----------------------------------------
	private void Awake()
	{
		// Subscribed here and removed in OnDestroy, so the destroyed menu is not called by the
		// sliding window.
		if (slideWindow)
			slideWindow.OnStartingToPan += OnStartingToPan;
	}
	
	//----------------------------------------
	//	OnDestroy
	//----------------------------------------
	private void OnDestroy()
	{
		if (slideWindow)
			slideWindow.OnStartingToPan -= OnStartingToPan;
	}
	
	//----------------------------------------
	//	OnStartingToPan
	//----------------------------------------
	private void OnStartingToPan()
	{
		//Disable the Runway
		if (runwayPanel)
			runwayPanel.SetActiveRecursively(false);
		
		// EnableListings sets the runway panel to the opposite of its argument. On the Runway tab
		// the panel is therefore turned back on right after being disabled above.
		EnableListings(!(mTab == EventListTab.Runway));
	}
	
	//----------------------------------------
	//	Update
	//----------------------------------------
	protected override void Update()
	{
		// Turns off every radio button except the selected one.
		if(currentSelectedRadioBtn != selectedRadioBtn)
		{
			foreach(UIRadioButton btn in radiobuttons)
			{
				if(btn != selectedRadioBtn)
				{
					btn.selected = false;
					currentSelectedRadioBtn = selectedRadioBtn;
				}
			}
		}
		
		// Every frame the tab colliders are disabled while the tutorial stage is earlier than
		// Battle. Without PlayerStats they stay enabled.
		bool shouldDisable = (PlayerStats.Instance && PlayerStats.Instance.tutorialStage < PlayerStats.TutorialStage.Battle);
		foreach(UIRadioButton btn in radiobuttons)
		{
			BoxCollider buttonsBoxCollider = btn.GetComponent<BoxCollider>();
			if(buttonsBoxCollider)
			{
				buttonsBoxCollider.enabled = !(shouldDisable);
			}
		}
		
		if (mTab != tab)
		{
			mTab = tab;
			if(grid)
				grid.refresh = true;
		}
		
		if(mTab != EventListTab.Runway && !mGridIsShowing)
		{
			// Squared XY distance to activePos of 0.25 or less means within 0.5 units. An offset
			// of (0.3, 0.4) gives 0.09 + 0.16 = 0.25, so the grid is shown.
			if (slideWindow != null && ((slideWindow.transform.localPosition.x - slideWindow.activePos.x)*(slideWindow.transform.localPosition.x - slideWindow.activePos.x) + (slideWindow.transform.localPosition.y - slideWindow.activePos.y)*(slideWindow.transform.localPosition.y - slideWindow.activePos.y)) <= 0.25f)
			{
				if(scrollList) scrollList.SetActiveRecursively(true);
				if(grid) grid.enabled = true;
				mGridIsShowing = true;
			}
		}
		// While the menu is open, the scroll list camera is switched off whenever a popup is
		// active, so the list does not draw over it.
		if (mIsOpen)
		{
			if (PopUpManager.Instance)
			{
				if (PopUpManager.Instance.Active())
				{
					scrollListCamera.gameObject.active = false;
				}
				else
				{
					scrollListCamera.gameObject.active = true;
				}
			}
		}
		
		base.Update();
	}
	
	//----------------------------------------
	//	Show
	//----------------------------------------
	public override void Show()
	{
		base.Show();

		// Tells the components on this object the menu is open with state 1; Hide sends 0.
		base.gameObject.SendMessage("OnState", 1);

		if (grid)
			grid.refresh = true;

		// The grid is not shown yet; Update turns it on once the sliding window reaches its active
		// position.
		mGridIsShowing = false;
		mIsOpen = true;
		
		SetupList();
		
		SocialPlugin.SNS_InitSns(SocialPlugin.SNS.LANVONO);
		
		if (scrollListCamera)
			scrollListCamera.enabled = true;
		
		if(PlayerStats.Instance && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.AddBattleEvent && TutorialFirstQuest.Instance)
			TutorialFirstQuest.Instance.DestorySparkles();
	}
	
	/// <summary>
	/// Sets both tab and mTab, so Update sees no change and Show's own refresh is the only one.
	/// </summary>
	public void DisplayRunway()
	{
		foreach(UIRadioButton btn in radiobuttons)
		{
			btn.selected = false;
		}
		if(runwayButton)
		{
			runwayButton.selected = true;
			selectedRadioBtn = runwayButton;
		}
		tab = mTab = EventListTab.Runway;
		Show();
	}
	
	public void DisplayEvents()
	{
		foreach(UIRadioButton btn in radiobuttons)
		{
			btn.selected = false;
		}
		if(quartierLatinButton)
		{
			quartierLatinButton.selected = true;
			selectedRadioBtn = quartierLatinButton;
		}
		tab = mTab = EventListTab.QuartierLatin;
		Show();
	}
	
	//----------------------------------------
	//	Hide
	//----------------------------------------
	public override void Hide()
	{
		base.Hide();
		
		if (grid)
			grid.enabled = false;
		
		if (scrollListCamera)
			scrollListCamera.enabled = false;
		
		if(scrollList) scrollList.SetActiveRecursively(false);
		
		mIsOpen = false;
		
		base.gameObject.SendMessage("OnState", 0, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Switches the list, drag area and scroll bar together, and sets the runway panel to the
	/// opposite state.
	/// </summary>
	public void EnableListings(bool enableListings)
	{
		if(scrollList) scrollList.SetActiveRecursively(enableListings);
		
		if(dragAreaCollider)
			dragAreaCollider.enabled = enableListings;
		
		if(scrollBarObject)
			scrollBarObject.SetActiveRecursively(enableListings);
		
		//Disable the Runway
		if (runwayPanel)
			runwayPanel.SetActiveRecursively(!enableListings);
	}
	
	//----------------------------------------
	//	SetupList
	//----------------------------------------
	private void SetupList()
	{
		// Showing the menu asks EventsManager, when present, to populate its events.
		EventsManager em = EventsManager.Instance;
		
		if(em)
		{
			em.PopulateEvents();
		}
	}
	
	//----------------------------------------
	//	ButtonClick callbacks
	//----------------------------------------
	public void OnClickBack()
	{
		// Going back hides the menu, clears the grid and returns to the smartphone menu.
		Hide();
		ClearGrid();
		
		if (SmartphoneUIController.Instance)
			SmartphoneUIController.Instance.Show();
	}
	
	public override void Close()
	{
		// During these two feature tutorials Close returns early, leaving the menu and its grid as
		// they are.
		if(TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.FashionWeekRunaway || TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.FriendsLeaderboard)
			return;
		
		base.Close();
		
		ClearGrid();
	}
	
	private void ClearGrid()
	{
		if (grid)
			grid.Clear();
	}
	
	public void setDragState(bool state)
	{
		// Passing true includes inactive children, so drag boxes on hidden objects are switched
		// too.
		UIDrag[] dragBoxes = GetComponentsInChildren<UIDrag>(true);
		foreach(UIDrag dragBox in dragBoxes)
		{
			BoxCollider bc = dragBox.transform.gameObject.GetComponent<BoxCollider>();
			if(bc)
			{
				bc.enabled = state;
			}
			dragBox.enabled = state;
		}
	}
}
