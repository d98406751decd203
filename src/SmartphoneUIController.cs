/*
 * Drives the in-game phone menu. It extends MenuController and keeps one static instance. Show and
 * Hide are mirrored onto a sliding window's state, and button clicks are routed to other singleton
 * screens, scene loads or an exit confirmation. Start collects the lifestyle menu's transforms,
 * hides the menu and, on devices whose name matches certain substrings, seeds the master volume
 * slider from the native plugin. Each frame, Update keeps that slider and the native master volume
 * in step, reacting to pause and to the music and sound options, then calls the base update.
 */
using UnityEngine;
using System.Runtime.InteropServices;


/// <summary>
/// Smartphone UI controller.
/// </summary>
[AddComponentMenu("Scripts/UI/Smartphone UI Controller")]
public class SmartphoneUIController : MenuController
{
	/// <summary>
	/// Only the first instance to start claims this. Later ones leave it alone, and OnDestroy
	/// clears it only if it still points at the destroyed component.
	/// </summary>
	static SmartphoneUIController mInstance = null;
	public static SmartphoneUIController Instance { get { return mInstance; } }
	
	UISlidingWindow mWindow;
	
	/// <summary>
	/// True only while the menu is shown and no object named SocialPanel existed when Show ran.
	/// </summary>
	bool m_IsNeedShowAds = false;
	public bool IsNeedShowAds { get { return m_IsNeedShowAds; } }
	
	void Start()
	{
		if( mInstance == null )
		{
			mInstance = this;
		}
		// GameObject.Find only finds active objects, so the lifestyle menu must exist and be
		// active when Start runs. The true flag also collects inactive children, which Update
		// searches for the volume slider.
		lifeStyle = GameObject.Find ("LifestyleMenu(Clone)");
		Buttons = lifeStyle.GetComponentsInChildren<Transform>(true);
		
		// mWindow is still null here, so this Hide only runs the base hide and clears the ads flag
		// without touching any window state.
		Hide();
		mWindow = transform.GetComponent<UISlidingWindow>();

		if( masterVolume )
		{
			// The native call returns a pointer to an ANSI string, which becomes deviceName for
			// the checks in Update and OnApplicationPause. Without a masterVolume slider this
			// block is skipped, deviceName stays empty, and none of those substring checks can
			// match.
			System.IntPtr deviceNamePtr = UnityOS_GetDeviceName();
			deviceName = Marshal.PtrToStringAnsi( deviceNamePtr );
			
			if(deviceName.ToLower().Contains("kindle") || deviceName.ToLower().Contains("kfot") || deviceName.ToLower().Contains("bowser"))
			{
				masterVolume.SetCurrentValue(UnityOS_GetMasterVolume());
				// defaultVal is the level that Update restores when sound is switched back on
				// after the slider was zeroed.
				masterVolume.defaultVal = masterVolume.currentVal;
			}
		}
	}

	void OnDestroy()
	{
		if( mInstance == this )
		{
			mInstance = null;
		}
	}
	
	
	public override void Show ()
	{
		base.Show ();

		// Cleared so Update can detect when the window has slid into place. It turns true again
		// once the window is within 0.5 units of activePos.
		mWindowIsShowing = false;
		if(GameObject.Find("SocialPanel") == null)
		{
			m_IsNeedShowAds = true;
		}
		else
		{
			m_IsNeedShowAds = false;
		}
		if(mWindow)
		{
			mWindow.currentState = UISlidingWindow.State.Opened;
		}
	}
	
	public override void Hide ()
	{
		base.Hide ();
		m_IsNeedShowAds = false;
		if(mWindow)
		{
			mWindow.currentState = UISlidingWindow.State.Closed;
		}
	}

	/// <summary>
	/// Receives the sliding window's state as an int. Opened shows the menu and any other state
	/// hides it, and Show and Hide then write the state back to mWindow.
	/// </summary>
	void OnState(int state)
	{
		if( state == (int) UISlidingWindow.State.Opened )
		{
			Show();
		} else
		{
			Hide();
		}
	}
	
	public int getWindowState()
	{
		if(mWindow)
		{
			return (int) mWindow.currentState;
		}
		// 0 is returned when no sliding window component was found on this object.
		return 0;
	}
	
	public UISettingsSlider masterVolume;
	
	[DllImport ("androidcore")]
	static extern int UnityOS_GetMasterVolume();
	
	[DllImport ("androidcore")]
	static extern void UnityOS_SetMasterVolume(int volume);
	
	[DllImport ("androidcore")]
	static extern bool UnityOS_IsPaused();
	
	[DllImport ("androidcore")]
	static extern System.IntPtr UnityOS_GetDeviceName();
	
	string deviceName = string.Empty;
	/// <summary>
	/// Starts true, so the position check in Update is skipped until Show has cleared it.
	/// </summary>
	bool mWindowIsShowing = true;
	bool wasPaused;
	protected override void Update ()
	{
		// On devices whose name matches these substrings, the general volume slider and its
		// children are deactivated on every frame.
		if(deviceName.ToLower().Contains("kftt") || deviceName.ToLower().Contains("blaze"))
		{
			foreach (Transform child in Buttons) 
			{
				if (child.name.Equals ("Volume Slider - General")) 
				{
					child.gameObject.SetActiveRecursively(false);
				}
			}
		}

		if(!mWindowIsShowing && mWindow != null)
		{
			Vector3 posDif = mWindow.transform.localPosition - mWindow.activePos;
			// Compares the squared x/y distance against 0.25, which means within 0.5 units; z is
			// ignored. Example: an offset of (0.3, 0.4) gives 0.09 + 0.16 = 0.25, which counts as
			// arrived.
			if( posDif.x * posDif.x + posDif.y * posDif.y <= 0.25f )
			{
				mWindowIsShowing= true;
			}
		}
		
		if( masterVolume )
		{
			if(deviceName.ToLower().Contains("kindle") || deviceName.ToLower().Contains("kfot") || deviceName.ToLower().Contains("bowser"))
			{
				//kindle code to control the master volume of the app
				if(UnityOS_IsPaused())
				{
					// While the native side reports a pause, only this flag is set. The first
					// unpaused frame afterwards re-reads the native volume instead of pushing the
					// slider's value, so a level changed outside the app is kept.
					wasPaused = true;
				}
				else if(wasPaused)
				{
					masterVolume.SetCurrentValue(UnityOS_GetMasterVolume());
					masterVolume.defaultVal = masterVolume.currentVal;
					wasPaused = false;
				}
				else if(Settings.GetOption(Settings.Options.MusicOn) || Settings.GetOption(Settings.Options.SoundOn))
				{
					// After sound is switched back on, the slider is still at 0 from the else
					// branch below, so it is restored from defaultVal before being pushed.
					if(masterVolume.currentVal == 0)
					{
						masterVolume.SetCurrentValue(masterVolume.defaultVal);
					}
					
					// The slider's value is truncated to int for the native setter, and defaultVal
					// follows every value pushed.
					UnityOS_SetMasterVolume((int)masterVolume.currentVal);
					masterVolume.defaultVal = masterVolume.currentVal;
					masterVolume.EnableSlider(true);
				}
				else
				{
					// With both music and sound off, the slider is zeroed and disabled. defaultVal
					// is left untouched so it can be restored later.
					masterVolume.SetCurrentValue(0);
					masterVolume.EnableSlider(false);
				}
				//end of kindle code
			}
		}
		
		// The base update always runs after the volume handling.
		base.Update();
	}
	
	/// <summary>
	/// Runs on both pause and resume. Either way, the slider and defaultVal are re-read from the
	/// native volume.
	/// </summary>
	void OnApplicationPause(bool isPaused)
	{
		if( masterVolume )
		{
			if(deviceName.ToLower().Contains("kindle") || deviceName.ToLower().Contains("kfot") || deviceName.ToLower().Contains("bowser"))
			{
				//kindle code to control the master volume of the app
				masterVolume.SetCurrentValue(UnityOS_GetMasterVolume());
				masterVolume.defaultVal = masterVolume.currentVal;
				//end of kindle code
			}
		}
	}
	
	public GameObject tutorialHintPrefab;
	
    void OnClickPurse()
    {
        if (PurseMenuController.Instance)
        {
        	PurseMenuController.Instance.Show();
        }
    }
    
    void OnClickBlog()
    {
		mMenuShouldRemain = true;
		Hide();
		
		BlogUIController.GoToBlog(BlogUIController.BlogType.Player);
    }
	
	void OnClickCloset() 
	{
		if(EventsManager.Instance)
		{
			// The closet scene loads only through GoToClosetCallback, after the leave-party
			// warning is confirmed. With no EventsManager the click does nothing.
			EventsManager.Instance.ShowLeavePartyWarning(new EventsManager.CallbackFunction(GoToClosetCallback));
		}
	}
	
	void GoToClosetCallback()
	{
		Hide();
			
		LoadingScreen.Load("Closet");	
	}
	
	public void OnClickEvents()
	{
		if(EventListingsController.Instance)
		{
			EventListingsController.Instance.Show();
		}
	}
	
	void OnClickJob()
	{
		if(JobListingsController.Instance)
		{
			JobListingsController.Instance.Show();
		}
	}
	
	void OnClickCasino()
	{
		// Fashionista Event Tracker
		FashionistaEventTracker.Instance.RegisterEvent("Clicks", 38);
		// While the casino tutorial is unfinished and is not already the active tutorial, the
		// click starts quest 70 and shows its screen instead of loading the casino.
		if( TutorialManager.Instance && !TutorialManager.Instance.CasinoTutorialCompleted 
			&& TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.Gambling )
		{
			PlayerQuests playerQuests = PlayerQuests.Instance;	
			bool hasQuest = false;
			// Linear scan so that quest 70 is added only once.
			foreach(Quest quest in playerQuests.quests)
			{
				if(quest.ID == 70)
				{
					hasQuest = true;
					break;
				}
			}
			
			if(!hasQuest)
			{
				// AddQuest can return null, in which case nothing is queued, but GetQuest below is
				// still tried.
				Quest quest = PlayerQuests.Instance.AddQuest(70, false);
				if(QuestBarUI.Instance && quest != null)
				{
					QuestBarUI.Instance.QueueQuest(quest);
				}
			}
			
			QuestUIController questUI = QuestUIController.Instance;
			MissionUIController missionUIController = MissionUIController.Instance;
			if(playerQuests != null && questUI != null && missionUIController)
			{
				if(TutorialManager.Instance)
				{
					TutorialManager.Instance.mAlternateStartIndex = 1;
				}
				Quest quest = playerQuests.GetQuest(70);
				if(quest != null)
				{
					// The first showing of a non-random quest uses the mission screen. Later
					// showings, and random quests, use the quest screen. Both paths set the flag,
					// so the mission screen appears at most once.
					if(!quest.missionScreenShowed && !playerQuests.IsQuestRandom(quest.ID))
					{
						missionUIController.ShowQuest(quest);
						quest.missionScreenShowed = true;
					}
					else
					{
						questUI.ShowQuest(quest);
						quest.missionScreenShowed = true;
					}				
				}
			}
			// In the tutorial path the menu hides even when the quest or UI singletons were
			// missing.
			Hide();
		}
		else if( EventsManager.Instance )
		{
			EventsManager.Instance.ShowLeavePartyWarning(new EventsManager.CallbackFunction(GoToCasinoCallback));
		}
	}
	
	void GoToCasinoCallback()
	{
		Hide();
			
		// When the gambling tutorial is active, the load carries an object that advances the
		// tutorial once the casino scene has loaded.
		if(TutorialManager.Instance && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.Gambling)
		{
			LoadingScreen.Load("Casino", new TutorialManager.ExecuteNextTutorialStageAfterLoadingScene());
		}
		else
		{
			LoadingScreen.Load("Casino");
		}
	}
	
	void OnClickLanvoNo()
	{
		// Without internet reachability, a one-button warning is shown instead of opening the UI.
		if (SocialPlugin.GetInternetReachability ()) {
			LanvoNoNetwork.StartLanvoNoUI();
		}
		else {
			WarningPopUp.ShowOneButton(
				LocalizationText.GetText("SOME_EXTRA_NETWORKING_TEXT_01"),
				LocalizationText.GetText("EXTRA_TEXT_174"),
				LocalizationText.GetText("GLOBAL_OK")
			);
		}
	}
		
	void OnClickShops()
	{
		if(ShopListingController.Instance)
		{
			ShopListingController.Instance.Show();
		}
	}

	void OnClickSocial()
	{
		SocialUI socialUI = SocialUI.Instance;
		if( socialUI != null )
		{
			// Ads are turned off as soon as the social panel opens, in line with the SocialPanel
			// check in Show.
			m_IsNeedShowAds = false;
			socialUI.Show();
		}
	}

	public void OnClickExit()
	{
		Hide();
	} 
	
	public void OnClickExitGame()
	{
		Debug.LogWarning("OnClickExitGame!");
		// The confirm button targets this component with the method name ExitGame given as a
		// string, so renaming ExitGame breaks the yes button.
		WarningPopUp.Show(
			LocalizationText.GetText("LIFESTYLE_EXIT_MESSAGE"),
			LocalizationText.GetText("LIFESTYLE_EXIT_TITLE"),
			LocalizationText.GetText("LIFESTYLE_EXIT_LATER"),
			LocalizationText.GetText("GLOBAL_YES"),
			null,
			WarningPopUp.IconType.None,
			false,
			this,
			null,
			"ExitGame",
			null,
			null,
			-1,
			UIButtonColor.ColorType.Grey,
			UIButtonColor.ColorType.Green,
			UIButtonColor.ColorType.Blue
		);
	}
	
	/// <summary>
	/// Empty; it only serves as the result callback for the logout in ExitGame.
	/// </summary>
	void FakeResult(SocialPlugin.RequestResult result)
	{				
		
	}
	
	void ExitGame()
	{
		FacebookNetwork facebookNetwork = FacebookNetwork.Instance;
		
		// A logged-in social session is logged out, and the social plugin updated once, before the
		// profile is saved.
		if(facebookNetwork != null && facebookNetwork.IsLoggedIn())
		{
			facebookNetwork.LogOut(FakeResult);
			
			SocialPlugin.SNS_Update();
		}
		
		// Call the profile save on exit function
		Profile.Instance.SaveExit();
		
		//Call apllication quit on all go
		UnityEngine.Object[] allObjects = GameObject.FindObjectsOfType(typeof(GameObject));
		// Every active GameObject receives OnApplicationQuit before the native close, so quit
		// handlers run even though the app is ended through the plugin. Objects without a receiver
		// are allowed.
		for(int numObj=0; numObj<allObjects.Length; numObj++)
		{
			((GameObject)allObjects[numObj]).SendMessage("OnApplicationQuit",  SendMessageOptions.DontRequireReceiver);
		}
		
		// Ends the application
        Debug.LogWarning("Exiting game...");
		Plugin_addServer.closeApplication();
	}
	
	UnityEngine.GameObject lifeStyle;
	UnityEngine.Transform[] Buttons = null;
	
	void OnClickBuyCash()
	{
		HUDController hudController = HUDController.Instance;
		if(hudController)
		{
			hudController.LoadDiamondTab();
		}
	}
}
