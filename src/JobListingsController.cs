/*
 * Job listings menu that drives a GridOfJobs child. The grid is enabled only while the menu is
 * shown, its state is saved to the profile on Hide, and it is cleared on back or close. The first
 * Update registers the component as the static instance and subscribes to the running-low
 * inventory click. Static flags carry premium-store context from one opening to the next. Leaving
 * the menu can show a one-time tutorial hint once the tutorial job quest is completed.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/Jobs/Job Listings Controller")]
public class JobListingsController : MenuController 
{
	public GameObject scrollList;
	/// <summary>
	/// Copied into mGrid in Awake; the rest of the class works through mGrid.
	/// </summary>
	public GridOfJobs mPublicGrid;
	public BoxCollider closeButton;
	public BoxCollider backButton;
	GameObject mTutorialHint;
	
#region MENU_CONTROLLER_INHERITANCE
	/// <summary>
	/// Assigned on the first Update, not in Awake, so Instance stays null until this component has
	/// updated once; OnDestroy clears it only when it still points here.
	/// </summary>
	private static JobListingsController mInstance = null;
	public static JobListingsController Instance { get { return mInstance; } }
	GridOfJobs mGrid;
	/// <summary>
	/// Set by OnGoToInventoryForMoreEnergy only while this menu is the current menu; Show resets
	/// it.
	/// </summary>
	bool mLeftToGetEnergy;
	bool mActive; 
	public bool IsActive() { return mActive; }
	public bool isJobTutorialHint() { if(jobTutorialHint > 0) return true; return false; }
	public bool leftToGetEnergy { get { return mLeftToGetEnergy; } }
	bool isFromBF = false;

	/// <summary>
	/// Any positive value makes isJobTutorialHint true; DismissTutorial reopens the smartphone UI
	/// only for exactly 1 and then resets the value to 0.
	/// </summary>
	public static int jobTutorialHint = 0;
	/// <summary>
	/// On the next Hide, any nonzero value becomes backPremiumStore = true, and Hide then resets
	/// this to 0; Show clears backPremiumStore again.
	/// </summary>
	public static int fromPremiumStore = 0;
	public static bool backPremiumStore = false;

	void Awake()
	{
		mGrid = mPublicGrid;
	}
	void Update()
	{
		if(mInstance == null)
		{
			mInstance = this;
			GridOfJobs[] grids = GetComponentsInChildren<GridOfJobs>(true);
			
			if(mGrid != null)
			{
				// The grid stays disabled until OnState(1) arrives from Show.
				mGrid.enabled = false;
			}
			
			RunningLowUI.onGoToInventoryClick += OnGoToInventoryForMoreEnergy;
		}
	}
	void OnDestroy()
	{
		if (mInstance == this)
		{
			mInstance = null;
		}
	}
	
	/// <summary>
	/// Receives the SendMessage from Show (1) and Hide (0). If no grid is set it looks up the first
	/// child GridOfJobs, and any state other than 1 disables the grid.
	/// </summary>
	void OnState( int state )
	{
		if( !mGrid ) 
		{ 
			mGrid = GetComponentInChildren<GridOfJobs>();
		}
		if( mGrid )
		{
			mGrid.enabled = state == 1;
		}
	}	

	public override void Show()
	{
		Debug.Log("OnJobShow");
		mActive = true;
		JobListingsController.backPremiumStore = false;

		base.Show();
		// mGrid is used here without a null check, so Awake or OnState must already have set it.
		mGrid.SetupList();
		mLeftToGetEnergy = false;
		base.gameObject.SendMessage( "OnState", 1, SendMessageOptions.DontRequireReceiver );
		
		// Entered from the BF screen: characters go back to the world and the super-fullscreen HUD
		// is turned off. HUDController.Instance is used only when it exists; the log line and the
		// call are both guarded.
		if(BFGUI.Instance.mIsShow)
		{
			isFromBF = true;
			BFGUI.Instance.MoveCharactersToWorld();
			if(HUDController.Instance != null)
			{
				Debug.Log("OnShowFullScreen");
				HUDController.Instance.ShowHideSuperFullscreen(false);
			}
		}
	}
	
	public override void Hide()
	{

		mActive = false;
		mGrid.Save( Profile.Instance );
		base.Hide();
		base.gameObject.SendMessage( "OnState", 0, SendMessageOptions.DontRequireReceiver );
		if(JobListingsController.fromPremiumStore != 0)
		{
			JobListingsController.backPremiumStore = true;
		}
		JobListingsController.fromPremiumStore = 0;
		
	}
#endregion
	
	public void OnClickBack()
	{
		isFromBF = false;
		
		Hide();
		ClearGrid();
		
		SmartphoneUIController sInstance = SmartphoneUIController.Instance;
		if(sInstance  != null)
			sInstance.Show();
		
		// The hint appears only while tutorialIGMHintShowed is false and the completed quests
		// contain the tutorial job quest ID; setting the flag keeps later back or close clicks
		// from showing it again.
		if(PlayerStats.Instance && PlayerStats.Instance.tutorialIGMHintShowed == false)
		{
			Profile avatarData = Profile.Instance;
			if(avatarData != null && TutorialController.Instance)
			{
				PlayerQuests questManager = PlayerQuests.Instance;
				if(questManager != null && questManager.questsCompleted.Count > 0)
				{
					foreach(int questId in questManager.questsCompleted)
					{
						if (questId == TutorialController.Instance.jobQuestID)
						{
							ShowTutorialHint();
							PlayerStats.Instance.tutorialIGMHintShowed =true;
						}
					}

				}
			}

		}
	}
	
	void OnGoToInventoryForMoreEnergy()
	{
		if( MenuController.currentMenu && MenuController.currentMenu == this )
		{
			mLeftToGetEnergy = true;
		}
	}
	
	/// <summary>
	/// Runs the same one-time hint check as OnClickBack, then closes through the base class and
	/// clears the grid, without calling Hide or reopening the smartphone UI.
	/// </summary>
	override public void Close()
	{
		if(PlayerStats.Instance && PlayerStats.Instance.tutorialIGMHintShowed == false)
		{
			Profile avatarData = Profile.Instance;
			if(avatarData && TutorialController.Instance)
			{
				PlayerQuests questManager = PlayerQuests.Instance;
				if(questManager && questManager.questsCompleted.Count > 0)
				{
					foreach(int questId in questManager.questsCompleted)
					{
						if (questId == TutorialController.Instance.jobQuestID)
						{
							ShowTutorialHint();
							PlayerStats.Instance.tutorialIGMHintShowed =true;
						}
					}
					
				}
			}
			
		}

		base.Close();
		ClearGrid();
	}
	
	void ClearGrid()
	{
		if( mGrid != null )
		{			
			mGrid.Clear();
		}
	}
	
	/// <summary>
	/// Each step is skipped when its prefab or component is missing. The Okay button is rewired to
	/// call DismissTutorial on this object, which destroys the instance kept in mTutorialHint.
	/// </summary>
	void ShowTutorialHint()
	{	
		SmartphoneUIController sInstance = SmartphoneUIController.Instance;
		if(sInstance != null && sInstance.tutorialHintPrefab != null)
		{
			mTutorialHint = Instantiate(sInstance.tutorialHintPrefab) as GameObject;
			if(mTutorialHint != null)
			{
				mTutorialHint.transform.localPosition = new Vector3(0f,0f,-720f);
				TutorialMessage tutorialMessage = mTutorialHint.GetComponent<TutorialMessage>();
				if(tutorialMessage != null)
				{
					SpriteText txtMessage = tutorialMessage.txtMessage;
					if(txtMessage != null)
					{
						txtMessage.Text = LocalizationText.GetText("TUTORIAL_HOW_TO_REACH_INGAME_MENU");
					}
					
					GameObject btnOkay = tutorialMessage.btnOkay;
					if(btnOkay )
					{
						UISendMessage sendMessage = btnOkay.GetComponentInChildren<UISendMessage>();
						if(sendMessage != null)
						{
							sendMessage.targetGO = this.gameObject;
							sendMessage.methodName = "DismissTutorial";
						}				
					}	

					BoxCollider collider = tutorialMessage.backgroundCollider;
					if(collider != null)
					{
						collider.transform.Translate(0f,-50f,0f);
					}
				}

			}	
		}

	}
	
	void DismissTutorial()
	{
		if(mTutorialHint != null)
		{
			DestroyImmediate(mTutorialHint);

			if(jobTutorialHint == 1)
			{
				SmartphoneUIController sInstance = SmartphoneUIController.Instance;
				if(sInstance)
					sInstance.Show();
			}

			jobTutorialHint = 0;
		}
	}


}
