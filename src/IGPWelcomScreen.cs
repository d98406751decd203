using UnityEngine;

[AddComponentMenu("Scripts/UI/IGPWelcomScreen")]
public class IGPWelcomScreen : MonoBehaviour
{
	#region PUBLIC
	
	/// <summary>
	/// Created on first use under "_Persistent Objects"; that object has to exist at that moment.
	/// </summary>
	public static IGPWelcomScreen Instance
	{
		get
		{
			if (sInstance == null)
				sInstance = new GameObject("_IGPWelcomScreen"){ transform = { parent = GameObject.Find("_Persistent Objects").transform }}.AddComponent<IGPWelcomScreen>();
			
			return sInstance;
		}
	}

	/// <summary>
	/// Passed to the leave-party warning; mSceneName and the clothes page and group have to be set
	/// before this runs.
	/// </summary>
	public void GoToStoreCallBack()
	{
		if (PlayerStats.Instance)
		{
			PlayerStats.Instance.insidePremiumStore = true;
		}
		mNeedToUpdateStoreGrid = true;
		LoadingScreen.Load(mSceneName);
	}
	
	/// <summary>
	/// Applies the page and group picked by a welcome-screen link once, then clears the request.
	/// </summary>
	public void UpdateStoreGrid()
	{
		if (mNeedToUpdateStoreGrid)
		{
			GridOfClothes.page	= mClothesPage;
			GridOfClothes.group	= mClothesGroup;
			mNeedToUpdateStoreGrid = false;
		}
	}

	/// <summary>
	/// Clicks the free cash button for a "get_free_cash" link, if that button is present in the
	/// loaded scene.
	/// </summary>
	public void TriggerFreeCash()
	{
		if (mGetFreeCash)
		{
			GameObject go = GameObject.Find("Button - FreeCash");
			if (go)
			{
				UIFreeCashButton freeCash = go.GetComponentInChildren<UIFreeCashButton>();

				if (freeCash)
				{
					freeCash.OnClickFreeCash();
				}
			}
			mGetFreeCash = false;
		}
	}

	/// <summary>
	/// Handles a pending runway link; the flag is cleared even when the panel is not found, so the
	/// request is not retried.
	/// </summary>
	public void UpdateRunwayAction()
	{
		if(mNeedToUpdateRunwayPanel)
		{
			GameObject go = GameObject.Find("Runway Panel");
			if(go)
			{
				RunwayPanelController runwayPanelController = go.GetComponentInChildren<RunwayPanelController>();

				if(runwayPanelController)
				{
					if(mJudge)
						runwayPanelController.OnClickJudge();
					else
						runwayPanelController.OnClickEnterRunway();
				}
				else
				{
					Debug.LogError("Can't find RunwayPanelController");
				}
			}
		}
		mNeedToUpdateRunwayPanel = false;
	}

	#endregion

	#region PRIVATE / PROTECTED
	private static IGPWelcomScreen sInstance;

	// Update Store Grid
	public static	bool				mNeedToUpdateStoreGrid;
	private			GridOfClothes.Page	mClothesPage	= GridOfClothes.Page.Clothes;
	private			Item.Group			mClothesGroup	= Item.Group.AllClothing;
	
	// Run Way Panel
	public static 	bool 				mNeedToUpdateRunwayPanel;

	// Free Cash
	private bool						mGetFreeCash	= false;
	
	// Judge
	private bool						mJudge			= false;
	
	// To change scene
	private string						mSceneName		= string.Empty;
	#endregion

	void Awake() 
	{
		LoadingScreen.onSceneReady		+= OnSceneReady;
		SocialPlugin.onSplashScreenFunc	+= OnSplashScreenFunc;
	}
	
	/// <summary>
	/// Static, so the welcome screen opens at most once per app session.
	/// </summary>
	private static bool sCanDisplayThisSession	= true;
	
	void OnSceneReady(string sceneName)
	{
		SceneRoot sceneRoot = SceneRoot.instance;
		if(sceneRoot != null)
		{
			if(sceneRoot.allowWelcomeScreen)
			{
				PlayerStats playerStats = PlayerStats.Instance;
				TutorialManager tutorialManager = TutorialManager.Instance;
				
				if(playerStats != null && tutorialManager != null)
				{
					// Only after the tutorial is graduated and while no feature tutorial is
					// active, so the welcome screen cannot interrupt one.
					if(playerStats.tutorialStage >= PlayerStats.TutorialStage.Completed && 
						tutorialManager.ActiveTutorial == TutorialManager.FeatureTutorialType.None && 
						sCanDisplayThisSession == true)
					{
						sCanDisplayThisSession	= false;
						SocialPlugin.SNS_StartWelcomeScreen();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Maps a welcome-screen link name to a scene load, a panel or a purchase tab; unknown names
	/// only log a warning.
	/// </summary>
	public void OnSplashScreenFunc(string name)
	{
		SceneRoot sceneRoot = SceneRoot.instance;
		if(sceneRoot != null)
		{
			if(sceneRoot.allowWelcomeScreen)
			{
				// Closes the purse menu first so it does not stay open over the screen being
				// opened.
				if(PurseMenuController.Instance.IsActive())
				{
					PurseMenuController.Instance.Hide();
				}
				switch(name)
				{
				// navigate to premium market at entry page
				case "market_enter":
					LoadingScreen.Load("PremiumStore");
					break;
						
				// navigate to premium market at new in page
				case "market_new":
					GridOfClothes.cameFromHudButton = true;
					LoadingScreen.Load("PremiumStore");
					break;
						
				// navigate to exclusive shoppping page
				case "market_hotdeals":
				case "market_sales":
					LoadingScreen.Load("PremiumStore");
					break;
						
				// navigate to purse/ IAP cash
				case "iap_cash":
					if(HUDController.Instance != null)
						HUDController.Instance.LoadDiamondTab();
					else
						Debug.LogError("NULL HUDController.Instance.  Check: " + Tools.GetHierarchy(gameObject));
					break;
						
				// navigate to purse/ IAP coins
				case "iap_coins":
					if(HUDController.Instance != null)
						HUDController.Instance.LoadCoinsTab();
					else
						Debug.LogError("NULL HUDController.Instance.  Check: " + Tools.GetHierarchy(gameObject));
					break;
						
				// navigate to purse/ IAP energy
				case "iap_energy":
					if(HUDController.Instance != null)
						HUDController.Instance.LoadEnergyTab();
					else
						Debug.LogError("NULL HUDController.Instance.  Check: " + Tools.GetHierarchy(gameObject));
					break;
						
				// navigate to purse/ IAP confidence
				case "iap_confidence":
					if(HUDController.Instance != null)
						HUDController.Instance.LoadConfidenceTab();
					else
						Debug.LogError("NULL HUDController.Instance.  Check: " + Tools.GetHierarchy(gameObject));
					break;
						
				// navigate to party screen
				case "parties":
					if(EventListingsController.Instance != null)
						EventListingsController.Instance.Show();
					else
						Debug.LogError("NULL EventListingsController.Instance.  Check: " + Tools.GetHierarchy(gameObject));
					break;

				// navigate to Runway panel
				case "runway_menu":
					if (EventListingsController.Instance != null)
					{
						EventListingsController.Instance.DisplayRunway();
					}
					break;

				// navigate to Runway panel for immediante Judging
				case "runway_judge":
					if (EventListingsController.Instance != null)
					{
						mJudge = true;
						mNeedToUpdateRunwayPanel = true;
						EventListingsController.Instance.DisplayRunway();
					}
					break;

				// navigate to Runway panel for immediate Graduation
				case "runway_enter":
					if (EventListingsController.Instance != null)
					{
						mJudge = false;
						mNeedToUpdateRunwayPanel = true;
						EventListingsController.Instance.DisplayRunway();
					}
					break;
						
				// navigate to vip quater latin available to everyone
				case "vip_quartier_latin":
					// Store links with a leave-party check only store the scene here; the load
					// happens in GoToStoreCallBack.
					mSceneName = "PremiumStore";
					if (EventsManager.Instance)
					{
						EventsManager.Instance.ShowLeavePartyWarning(GoToStoreCallBack);
					}
					break; 
						
				// navigate to salon page
				case "salon":
					LoadingScreen.Load("Salon");
					break;
					
				// navigate to cafe page
				case "cafe":
					LoadingScreen.Load("Cafe");
					break;
					
				// navigate to mon_joli sublocation
				case "mon_joli":
					LoadingScreen.Load("Int_BEO");
					break;

				// navigate to casino
				case "casino":
					LoadingScreen.Load("Casino");
					break;
					
				// navigate to vibrante sublocation
				case "vibrante":
					LoadingScreen.Load("INT_VIBRANTE");
					break;
						
				// navigate to majestique sublocation
				case "majestique":
					LoadingScreen.Load("INT_L'ENFANT");
					break;
						
				// navigate to lamour_toujours sublocation
				case "lamour_toujours":
					LoadingScreen.Load("INT_AMOUR");
					break;
						
				// navigate to songe sublocation
				case "songe":
					LoadingScreen.Load("INT_SOYEUX");
					break;
						
				// navigate to madame sublocation
				case "madame":
					LoadingScreen.Load("INT_HE");
					break;
						
				// navigate to aux_beaux_bijoux sublocation
				case "aux_beaux_bijoux":
					LoadingScreen.Load("INT_BI");
					break;
						
				// navigate to mademoiselle sublocation
				case "mademoiselle":
					LoadingScreen.Load("INT_BEF");
					break;
						
				// navigate to rendez-vous sublocation
				case "rendez-vous":
					LoadingScreen.Load("INT_GENIAL");
					break;
						
				// navigate to la_renarde sublocation
				case "la_renarde":
					LoadingScreen.Load("INT_La-Renarde");
					break;
						
				// navigate to couture sublocation
				case "couture":
					LoadingScreen.Load("INT_Couture");
					break;
						
				// navigate to glam_mode sublocation
				case "glam_mode":
					LoadingScreen.Load("INT_Glam-Mode");
					break;
						
				// navigate to etoffe sublocation
				case "etoffe":
					LoadingScreen.Load("INT_Etoffe");
					break;
						
				// navigate to jouvenelle sublocation
				case "jouvenelle":
					LoadingScreen.Load("INT_Pensee");
					break;
						
				// navigate to lemotion sublocation
				case "lemotion":
					LoadingScreen.Load("INT_L'emotion");
					break;
						
				// navigate to quartier latin
				case "quartier_latin":
					LoadingScreen.Load("LatinQuarter");
					break;
						
				// navigate to ave_montaigne
				case "ave_montaigne":
					LoadingScreen.Load("Montaigne");
					break;
						
				// navigate to le_marais
				case "le_marais":
					LoadingScreen.Load("LeMarais");
					break;
						
				// navigate to job
				case "job":
					if(JobListingsController.Instance != null)
						JobListingsController.Instance.Show();
					break;
						
				// to blog
				case "blog":
					BlogUIController.GoToBlog(BlogUIController.BlogType.Player);
					break;
						
				// to friends
				case "friends":
					if(SocialUI.Instance != null)
						SocialUI.Instance.Show();
					break;
						
				// navigate to vip quater latin "NEW"
				case "vip_quartier_latin_new":
					mSceneName = "PremiumStore";
					// Read by UpdateStoreGrid after GoToStoreCallBack sets mNeedToUpdateStoreGrid.
					mClothesPage = GridOfClothes.Page.WhatsNew;
					mClothesGroup = Item.Group.Specials;
					if (EventsManager.Instance)
					{
						EventsManager.Instance.ShowLeavePartyWarning(GoToStoreCallBack);
					}
					break; 
						
				// navigate to vip quater latin clothes "Dress"
				case "vip_quartier_latin_dresses":
					mSceneName = "PremiumStore";
					mClothesPage = GridOfClothes.Page.Clothes;
					mClothesGroup = Item.Group.Dress;
					if (EventsManager.Instance)
					{
						EventsManager.Instance.ShowLeavePartyWarning(GoToStoreCallBack);
					}
					break; 
						
				// navigate to vip quater latin clothes "Top"
				case "vip_quartier_latin_tops":
					mSceneName = "PremiumStore";
					mClothesPage = GridOfClothes.Page.Clothes;
					mClothesGroup = Item.Group.Top;
					if (EventsManager.Instance)
					{
						EventsManager.Instance.ShowLeavePartyWarning(GoToStoreCallBack);
					}
					break; 
						
				// navigate to vip quater latin clothes "Shoes"
				case "vip_quartier_latin_shoes":
					mSceneName = "PremiumStore";
					mClothesPage = GridOfClothes.Page.Clothes;
					mClothesGroup = Item.Group.Shoes;
					if (EventsManager.Instance)
					{
						EventsManager.Instance.ShowLeavePartyWarning(GoToStoreCallBack);
					}
					break; 
						
				// navigate to vip quater latin clothes "Accessories"
				case "vip_quartier_latin_accessories":
					mSceneName = "PremiumStore";
					mClothesPage = GridOfClothes.Page.Clothes;
					mClothesGroup = Item.Group.Accessory;
					if (EventsManager.Instance)
					{
						EventsManager.Instance.ShowLeavePartyWarning(GoToStoreCallBack);
					}
					break;

				//navigate to vip quater latin clothes "Get Cash"
				case "get_free_cash":
					mSceneName = "PremiumStore";
					mGetFreeCash = true;
					if (EventsManager.Instance)
					{
						EventsManager.Instance.ShowLeavePartyWarning(GoToStoreCallBack);
					}
					break;

				default:
					Debug.LogWarning("IGPWelcomScreen.OnSplashScreenFunc: link not allowed in this scene: " + name);
					break;
				}
			}
		}
	}
}
