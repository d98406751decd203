using System.Collections;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;
using UnityEngine;

// This script follows the loading screen singleton approach
// Having a prefab with this script-ed GameObject allows us to easily re-use the loading screen.
// When the game is launched, the loading screen with this script is activated and stays active until we load the level.
// Once other levels need to be loaded, we only need to call the static functions LoadingScreen.Load with a level name.

[AddComponentMenu( "Game/Loading Screen" )]
public class LoadingScreen : MonoBehaviour
{
    private const int ECOMMERCE_UPDATE_MINUTES = 15;

    private static string mPrevLevel;
    private static string mCurrLevel;
    private static string mNextLevel;

    public string forceLoadLevel;

    private AsyncOperation mOperation;
    private Stage mStage;
    private Camera mCamera;
    private LoadingGraphicsController mGraphicsController;
    private GameObject[] m_gameObjects;

    private Stage m_stabilizeNextStage;
    private bool m_hasBeenGCd;
    private int m_frameCount;
    private double m_lastInterval;
    private double m_startTime;
    private float m_fps;

    public DateTime startedLoading;
    public int lastLoadingTimeInSecs;
    public DateTime enteredRegion;
    public bool trackingRegionTime;

    private bool m_wasGameplayLoadedOnce;

    private float m_targetFPS = 12f;
    private int m_frameInterval = 15;
    private double m_timeout = 1d;
    private bool m_isLoading = true;

    private static LoadingScreen mInstance = null;
    private static int m_lastStreetBITID = 0;
    private static int m_currentSceneBITID = 0;
    private static int m_storeTypeBITID = 1;
    private static SceneSetup mSceneSetup = null;

    public static Type[] ss = new Type[] { Type.GetType("message_reciver_h") };
    public static GameObject object_try = null;
    public static string welcomeScreenName = "WelcomeScreen";

    [DllImport("androidcore", EntryPoint = "UnityOS_CheckPNTrackers")]
    private static extern void UnityOS_CheckPNTrackers();

    [DllImport("androidcore", EntryPoint = "UnityOS_IsSKTPurchasePending")]
    private static extern bool UnityOS_IsSKTPurchasePending();

    public delegate void OnSceneReady(string sceneName);

	public int GetLoadingStage()
	{
        return (int)mStage;
	}
	public bool GetLoadingCamera()
	{
		return mCamera.enabled;
	}
    /// <summary>
	/// Allows to load initial settings for a certain scene, when a SceneRoot instance gets lost.
	/// </summary>
	/// <remarks> @see SceneRoot </remarks>
	public abstract class SceneSetup
	{
		protected SceneSetup()
		{
		}

		public virtual void OnSceneReady( string sceneName )
		{
		}
	}

	public enum Stage
	{
        Ready,
        SetupLoadLevel,
        HideScene,
        Save,
        Cleanup,
        LoadMiscItems,
        LoadingLevel,
        LoadingFinished,
        StabilizeScene,
        ShowScene,
        InitSecondaryEngines,
        LoadingDLC,
    }
	public void DebugLevels()
	{
		Debug.LogError("mPrevLevel: "+mPrevLevel);
		Debug.LogError("mCurrLevel: "+mCurrLevel);
	}

    public bool isLoading
    {
        get { return m_isLoading; }
    }

    public bool wasGameplayLoadedOnce
    {
        get { return m_wasGameplayLoadedOnce; }
    }

	public Stage stage
	{
		get { return mStage; }
		set { mStage = value; }
	}

	public static LoadingScreen Instance
	{
		get { return mInstance; }
	}

	public static string currentLevel
	{
		get { return mCurrLevel; }
	}

	public static string previousLevel
	{
		get { return mPrevLevel; }
	}
    public static int lastStreetBITID
    {
        get { return m_lastStreetBITID; }
    }
    public static int currentSceneBITID
    {
        get { return m_currentSceneBITID; }
    }
    public static int storeTypeBITID
    {
        get { return m_storeTypeBITID; }
    }
    public static int currentStoreTypeBITID
    {
        get { return getStoreTypeBITID(currentLevel); }
    }

    public static int previousStoreTypeBITID
    {
        get { return getStoreTypeBITID(previousLevel); }
    }

    public static int storeNameBITID
    {
        get { return getStoreBITID(currentLevel); }
    }

    

    public static void SetLastLoginDate(DateTime lastLoginDate)
	{
        Profile.Instance.Set("lastLoginDate", lastLoginDate.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture));
	}

	public static string GetLastLoginDateAsString()
	{
        return Profile.Instance.GetString("lastLoginDate");
	}
	
	public static DateTime? GetLastLoginDate()
	{
		try
		{
            return DateTime.ParseExact(GetLastLoginDateAsString(), "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
        }
		catch
		{
			return null;
		}
	}

	public static void Load( string sceneName )
	{
        Load(sceneName, null);
    }

    public static event OnSceneReady onSceneReady;

    public bool BackOneTime = true;
    private bool firstUpdate = true;
    private bool updateHudonLaunch=true;

    bool mInitialLoadingOfGame = true;
    DateTime mOfflinePricingCheck = DateTime.MinValue;
    void OnPricingLoaded(object sender, bool IsLoaded)
    {
        OfflinePricingManager.Instance.PricingLoadedEvent -= OnPricingLoaded;
        
		ClothingInfo.ReadDateTimeItemsFile();
        if (Database.Instance)
		{
            Database.Instance.UpdateClothes();
		}
		ClothingInfo.CheckIfNewDateTimeItemsLoaded();
    }

    public bool CanEnterShopWithName(string shopName)
	{
           bool canEnter= true;
        TextAsset possibleLists = Resources.Load("DataFiles/StoreItems/"+shopName+"_shop_content", typeof(TextAsset)) as TextAsset;
		{
			if( DLCDownloader.NoDLCMode ) 
			{
				return true;
			}
			
			int currentCoins = 0;
			int missingNum = 0;
			if(possibleLists!=null)
			{
                
				string[] itemsToUnlock = possibleLists.text.Split(new char[]{'\n'});
			 	foreach(string idSt in itemsToUnlock)
				{
					if(!string.IsNullOrEmpty(idSt))
					{
						int idStr = int.Parse(idSt);
						bool contained = true;
						canEnter &= contained;
						if(contained)
						{
							currentCoins++;
						}
						else
						{
							missingNum ++;
						}
					}
				}
			}
			if(missingNum==0)
			{
				canEnter = true;
			}

		}
           return canEnter;
	}

    public bool CanEnterLevelWithName(string name)
    {
        return true;
    }

    public static void Load(string sceneName, SceneSetup sceneSetup)
    {
        if (Instance.stage != Stage.Ready)
            return;

        if (Instance.trackingRegionTime)
        {
            int secondsSpent = 0;
            TimeSpan timeSpent = TimeSpan.FromTicks(Tools.GetCurrentTime().Ticks - Instance.enteredRegion.Ticks);
            secondsSpent = (int)timeSpent.TotalSeconds;

            FashionistaEventTracker.Instance.RegisterEvent("Exit region",
                                                            m_lastStreetBITID,
                                                            secondsSpent
                                                          );
            Instance.trackingRegionTime = false;
        }

        if (sceneName == "CharacterCustomize")
        {
            sceneName = "Customization";
            GridOfClothes.tabToLoad = UISlidingTab.Tab.AvatarCustomization;
        }
        else if (sceneName == "Fitting Room")
        {
            sceneName = "Customization";
            GridOfClothes.tabToLoad = UISlidingTab.Tab.FittingRoom;
        }
        else if (sceneName == "PremiumStore")
        {
            sceneName = "Customization";
            GridOfClothes.tabToLoad = UISlidingTab.Tab.PremiumStore;
        }

        if (sceneName == "Customization" 
        && PlayerClothes.Instance)
        {
            PlayerClothes.Instance.StoreLastAppearance();
        }

        if (sceneName == "LatinQuarter")
        {
            m_lastStreetBITID = 0;
            Instance.enteredRegion = Tools.GetCurrentTime();
            Instance.trackingRegionTime = true;
        }
        else if (sceneName == "Montaigne")
        {
            m_lastStreetBITID = 1;
            Instance.enteredRegion = Tools.GetCurrentTime();
            Instance.trackingRegionTime = true;
        }
        else if (sceneName == "LeMarais")
        {
            m_lastStreetBITID = 2;
            Instance.enteredRegion = Tools.GetCurrentTime();
            Instance.trackingRegionTime = true;
        }

        m_currentSceneBITID = getStoreBITID(sceneName);

        if (mInstance == null)
        {
            Debug.LogError("No LoadingScreen present! Did you go not go through Start?");
        }
        else if (SceneRoot.isPresent)
        {
            mNextLevel = sceneName;
            mSceneSetup = sceneSetup;
        }
        else
        {
            Debug.LogError("No scene root present! Please add a SceneRoot script to the root GameObject of " + Application.loadedLevelName);
        }

		if(Instance)
		{
			Instance.stage = Stage.SetupLoadLevel;
		}
    }

    private static void OnOfflinePricingLoaded(object sender, bool wasLoaded)
    {
        Debug.Log("The data was loaded: " + wasLoaded.ToString());
    }

    /// <summary>
    /// Loads up the scene which was loaded before the currently loaded scene (or `LatinQuarter` if last time the game was closed at the customization screen)
    /// </summary>
    public static void LoadPrevious()
    {
        LoadPrevious(null);
    }

    /// <summary>
    /// Loads up the scene which was loaded before the currently loaded scene (or `LatinQuarter` if last time the game was closed at the customization screen)
    /// </summary>
    /// <param name="sceneSetup">The setup for the scene to be loaded</param>
    public static void LoadPrevious(SceneSetup sceneSetup)
    {
        Load(String.IsNullOrEmpty(mPrevLevel) || mPrevLevel == "Customization" ? "LatinQuarter" : mPrevLevel, sceneSetup);
    }

    public void OnApplicationPause(bool isPaused)
    {
        if(!isPaused)
        {
            UIFreeCashButton.VisibilityCheck();
        }
    }
    
    void Awake()
    {
        if(mInstance == null)
        {
            mInstance = this;
            mInitialLoadingOfGame = true;
            mGraphicsController = GetComponent<LoadingGraphicsController>();
            Profile.onAboutToSave += OnAboutToSave;

            mPrevLevel = Profile.Instance.GetString("Previous Zone");
            mNextLevel = Profile.Instance.GetString("Current Zone");
            Debug.Log("Saved level name: " + mNextLevel);

			if( mPrevLevel == "WelcomeScreen" && !Profile.Instance.isFirstLaunch )
			{
				mPrevLevel = null;
			}

			if( mNextLevel == "WelcomeScreen" && !Profile.Instance.isFirstLaunch )
			{
				mNextLevel = null;
			}

			if(!string.IsNullOrEmpty(forceLoadLevel))
			{
				mNextLevel = forceLoadLevel;
				Debug.LogWarning("Overriding the level with "+forceLoadLevel);
			}
			else 
			{
				DateTime? prefs = GetLastLoginDate();
				if(prefs == null)	// first time the game is loaded (or with the WelcomeScreen) 
				{
                    FashionistaEventTracker.Instance.RegisterEvent("First Time Launch the App - (Fashionista)");
				}

                bool isCharHasBeenCreated = Profile.Instance.GetInt("IsCharacterCreated", 0) == 1;

                if (string.IsNullOrEmpty(mNextLevel) || string.Equals(mNextLevel, Application.loadedLevelName) || (!isCharHasBeenCreated))
				{
					if ( !Profile.Instance.isFirstLaunch && (PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Completed))
					{
                        mNextLevel = "LatinQuarter";
					}
					else
					{
                    	Profile.Clear();
                    	GridOfClothes.tabToLoad = UISlidingTab.Tab.AvatarCustomization;
                    	if(LocalizationText.unknownLanguage)
	                    	LocalizationText.SetLanguage(Languages.EN);
                    	mNextLevel = welcomeScreenName;
					}
                }

                if (mNextLevel == "LatinQuarter")
                {
                    m_lastStreetBITID = 0;
                    Instance.enteredRegion = Tools.GetCurrentTime();
                    Instance.trackingRegionTime = true;
                }
                else if (mNextLevel == "Montaigne")
                {
                    m_lastStreetBITID = 1;
                    Instance.enteredRegion = Tools.GetCurrentTime();
                    Instance.trackingRegionTime = true;
                }
                else if (mNextLevel == "LeMarais")
                {
                    m_lastStreetBITID = 2;
                    Instance.enteredRegion = Tools.GetCurrentTime();
                    Instance.trackingRegionTime = true;
                }

			}

            object_try = new GameObject("object_try", ss);


            #if UNITY_ANDROID && !UNITY_EDITOR
			UnityOS_CheckPNTrackers();
            #endif
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    void OnDestroy()
    {
        if (mInstance == this)
        {
            Profile.onAboutToSave -= OnAboutToSave;
            mInstance = null;
        }
    }

    void Start()
    {
        mCamera = GetComponentInChildren<Camera>();

        if (mCamera == null)
        {
            Debug.LogError("Expected to find a camera in the hierarchy of " + name);
            DestroyImmediate(this);
            return;
        }
        object_try.AddComponent( "message_reciver_h" );
    }

    public bool isTutorialBattleDone()
    {
        if (Tools.isLowMotorola)
        {
            return true;
        }
        else if(PlayerStats.Instance != null && PlayerStats.Instance.tutorialStage > PlayerStats.TutorialStage.Battle ){
            return true;
        }
        return false;
    }
    void Update()
    {
        bool skTransactionPending = UnityOS_IsSKTPurchasePending();
      

        if ( skTransactionPending )
        {
			if(Profile.Instance != null && Profile.Instance.GetInt("Quantity", 0) > 0) // Integer reset to 0. Solves double adding.
			{
                string ItemType = Profile.Instance.GetString("ItemType");

                if ( ItemType.Equals("Diamonds"))
                {
                    PlayerStats.Instance.AddDiamonds(Profile.Instance.GetInt("Quantity"));
					 WarningPopUp.ShowOneButtonWithIcon(string.Format(LocalizationText.GetText("PREMIUMSTORE_ONLINE_PURCHASE_SUCCESSFUL"), PlayerStats.Instance.diamonds), LocalizationText.GetText("PN_TITLE"), LocalizationText.GetText("GLOBAL_OK"), this, null, false, MessageBox.IconType.None);
                }
                else
                {
                    PlayerStats.Instance.AddCoins(Profile.Instance.GetInt("Quantity"));
					WarningPopUp.ShowOneButtonWithIcon(string.Format(LocalizationText.GetText("PREMIUMSTORE_ONLINE_PURCHASE_SUCCESSFUL"), PlayerStats.Instance.coins), LocalizationText.GetText("PN_TITLE"), LocalizationText.GetText("GLOBAL_OK"), this, null, false, MessageBox.IconType.None);
                }

				Profile.Instance.Set("Quantity", 0);
            }
        }

        if (mOperation != null && !mOperation.isDone)
        {
            return;
        }
        

        if(Tools.IsHighEndDevice() && BackOneTime && mCamera.enabled && message_reciver_h.getKeyState(message_reciver_h.KEYCODE_BACK)){
           
            mGraphicsController.backKeyLocked.enabled = true ;
            BackOneTime=false;
        }
        
        if (Instance.GetLoadingStage() !=(int) Stage.Ready)
        {
            if (PlayerStats.Instance 
            && (PlayerStats.Instance.tutorialStage > PlayerStats.TutorialStage.Battle))
			{
				if (HUDController.Instance !=null)
				{
					HUDController.Instance.ShowHideSuperFullscreen(false);
					if (updateHudonLaunch )
					{
						HUDController.Instance.UpdateHUDData(HUDController.HUDDataValue.XP);
						HUDController.Instance.UpdateHUDData(HUDController.HUDDataValue.Confidence);
						HUDController.Instance.UpdateHUDData(HUDController.HUDDataValue.Energy);
						updateHudonLaunch = false;
					}
				}
			}
        }


        if (mStage == Stage.Ready)
        {
            if (string.IsNullOrEmpty(mNextLevel))
            {
                return;
            }

            mStage = Stage.HideScene;
            m_isLoading = true;
        }
        else if (mStage == Stage.SetupLoadLevel)
        {
            mStage = Stage.HideScene;
        }
        else if (mStage == Stage.HideScene)
        {
            mCamera.enabled = true;
            mCamera.clearFlags = CameraClearFlags.SolidColor;
            mStage = Stage.Save;
            GlobalAudioListener.instance.StopLoopingSounds();
            Instance.startedLoading = Tools.GetCurrentTime();
        }
        else if (mStage == Stage.Save)
        {
            if (!mInitialLoadingOfGame && !Tools.IsHighEndDevice() && !GlobalAudioListener.instance.AllSoundsStopped())
            {
                return;
            }

            if (mCurrLevel != mNextLevel)
            {
                if (mInitialLoadingOfGame)
                {
                    if (mNextLevel == "JudgeUI")
                    {
                        mNextLevel = mPrevLevel;
                    }
                    if (Tools.isLowMotorola)
                    {
                        mInitialLoadingOfGame = false;
                    }
                }
                else
                {
                    mPrevLevel = mCurrLevel;
                }

                if (mNextLevel != null)
                {
                    mCurrLevel = mNextLevel;
                }
            }

            m_gameObjects = (GameObject[])FindObjectsOfType(typeof(GameObject));
            foreach (GameObject g in m_gameObjects)
            {
                g.SendMessage("OnAboutToLoadLevel", SendMessageOptions.DontRequireReceiver);
            }

            Profile.Instance.Save();
            SceneRoot.Release();

            mStage = Stage.Cleanup;
        }
        else if (mStage == Stage.Cleanup)
        {
            mOperation = null;

            {
                m_gameObjects = (GameObject[])FindObjectsOfType(typeof(GameObject));
                foreach (GameObject g in m_gameObjects)
                {
                    if (!mInitialLoadingOfGame && g != null && g.transform.parent == null && !g.name.StartsWith("_") && !(g.name.Contains("HUD")) && g.name != "StoreFacadeHolder" && g.name != "New Menu"
                    && g.name != "PopUps" && g.name != "Sparkles" && g.name != "DailyLotto" && g.name != "EZAnimator" && g != PlayerStats.Instance.gameObject && g.GetComponent("message_reciver_h")==null)
                    {
                        DestroyImmediate(g);
                    }
                    if (g != null && g.name == "_LoadingScreenFake")
                    {
                        Destroy(g);
                        if (LoadingScreenFake.backPressed)
                        {
                            LoadingScreenFake.backPressed = false;
                            mGraphicsController.backKeyLocked.enabled = true;
                        }
                    }
                }
                m_gameObjects = null;

                if (m_wasGameplayLoadedOnce)
                {
                    System.GC.Collect();
                    mOperation = Resources.UnloadUnusedAssets();
                }

                if (mInitialLoadingOfGame)
                {
                    mOperation = null;
                    mStage = Stage.LoadingLevel;
                }
                else
                {
                    mStage = Stage.LoadMiscItems;
                }
            }
        }
        else if (mStage == Stage.LoadMiscItems)
        {
            mOperation = null;

			if (PlayerStats.Instance)
            {
                if(PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Completed)
                {
                    TimeSpan diff = DateTime.Now - mOfflinePricingCheck;
                    if(!OfflinePricingManager.Instance.IsDataLoaded || diff.TotalMinutes > ECOMMERCE_UPDATE_MINUTES)
					{
                        OfflinePricingManager.Instance.LoadPricingData();
                        OfflinePricingManager.Instance.PricingLoadedEvent += OnPricingLoaded;
                        mOfflinePricingCheck = DateTime.Now;
                    }
                    
                }
            }
            if (!Top10Manager.Instance.IsDataLoaded)
            {
                Top10Manager.Instance.LoadTop10();
            }
            mStage = Stage.LoadingLevel;
        }
        else if (mStage == Stage.LoadingLevel)
        {
            if (mOperation == null)
            {
                Debug.Log(mNextLevel);
                mOperation = Application.LoadLevelAdditiveAsync(mNextLevel);
                mNextLevel = null;
            }

            mStage = Stage.LoadingFinished;
        }
        else if (mStage == Stage.LoadingFinished)
        {
            mOperation = null;

            if (mSceneSetup != null)
            {
                SceneSetup s = mSceneSetup;
                mSceneSetup = null;
                s.OnSceneReady(mCurrLevel);
            }

            Player playerObject = Player.Instance;

            GameObject waypoint = GameObject.Find("Waypoint");

            if (playerObject != null && waypoint != null)
            {
                var movement = playerObject.transform.GetComponent<Movement>();
                if (movement != null)
                {
                    movement.StopMovement();
                }

                if (TutorialManager.Instance
                && (TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.TakingPictures 
                    || TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.FashionWeek)
                && String.Equals(mCurrLevel, "LatinQuarter"))
                {

                }
                else
                {
                    playerObject.transform.position = new Vector3(waypoint.transform.position.x, waypoint.transform.position.y, -waypoint.transform.position.y*5);
                }
                playerObject.transform.rotation = waypoint.transform.rotation;
                playerObject.transform.localScale = waypoint.transform.lossyScale;
                playerObject.gameObject.layer = waypoint.layer;
                Transform[] world = playerObject.gameObject.GetComponentsInChildren<Transform>(true);
                foreach (Transform playerChild in world)
                {
                    playerChild.gameObject.layer = playerObject.gameObject.layer;
                }
                if (!string.IsNullOrEmpty(Door.targetSpawnPoint))
                {
                    GameObject spawnPoint = GameObject.Find(Door.targetSpawnPoint);
                    if (spawnPoint != null)
                    {
                        playerObject.transform.position = new Vector3(spawnPoint.transform.position.x, spawnPoint.transform.position.y, -spawnPoint.transform.position.y * 5);
                        playerObject.transform.rotation = spawnPoint.transform.rotation;
                        playerObject.transform.localScale = spawnPoint.transform.localScale;
                    }
                }
				BFManager.Instance.updateBoyfriendPosition();
            }

            if (mInitialLoadingOfGame || !isTutorialBattleDone())
            {
                mInitialLoadingOfGame = false;
                mStage = Stage.ShowScene;
            }
            else
            {
                if (Tools.IsHighEndDevice() && m_wasGameplayLoadedOnce)
                {
                    mOperation = Resources.UnloadUnusedAssets();
                }
                SetupStabilizeScene(Stage.ShowScene);

                if (!m_wasGameplayLoadedOnce)
                {
                    Update();
                }
            }
        }
        else if (mStage == Stage.StabilizeScene)
        {
            if (!m_wasGameplayLoadedOnce)
            {
                mStage = Stage.ShowScene;
            }
            else if (Tools.IsHighEndDevice())
            {
                StabilizeSceneHighEnd();
            }
            else
            {
                StabilizeScene();
            }
        }
        else if (mStage == Stage.ShowScene)
        {
            mCamera.clearFlags = CameraClearFlags.Depth;
            mCamera.enabled = false;
            mStage = Stage.InitSecondaryEngines;
            m_isLoading = false;
            this.mGraphicsController.backKeyLocked.enabled = false;
            BackOneTime = true;
            TimeSpan timeDifference = TimeSpan.FromTicks(Tools.GetCurrentTime().Ticks - Instance.startedLoading.Ticks);
            Instance.lastLoadingTimeInSecs = (int)timeDifference.TotalSeconds;
            System.Random randomGen = new System.Random();
            int secondsToAdd = 8 + randomGen.Next(10);
            Instance.lastLoadingTimeInSecs += secondsToAdd;

            if (PushNotificationManager.Instance.fromPN)
            {
                PushNotificationManager.Instance.TrackLaunchFromPN(PushNotificationManager.Instance.eventName, PushNotificationManager.Instance.pn_type);
                PushNotificationManager.Instance.fromPN = false;
            }

            FashionistaEventTracker.Instance.SendLaunchEvents();

            if (onSceneReady != null)
            {
                onSceneReady(mCurrLevel);
            }
            Plugin_addServer.tapRequestAsync("retrieveItems", "LoadingScreen");
			
            SocialPlugin.SetInActionPhase(true);
			
			if(!wasGameplayLoadedOnce)
			{
				Plugin_addServer.showLanvoNoWelcomeBanner();
				UIExitPremiumStore.dressed = true;
			}
        }
        else if (mStage == Stage.InitSecondaryEngines)
        {
            mStage = Stage.Ready;
			
			if(!m_wasGameplayLoadedOnce)
			{
				StartCoroutine(InitPlugins());
			}

            m_wasGameplayLoadedOnce = true;
        }

		if (PlayerStats.Instance && PlayerStats.Instance.tutorialStage >= PlayerStats.TutorialStage.celebrity_battle3)
        {
            TimeSpan diff = DateTime.Now - mOfflinePricingCheck;
            if(!OfflinePricingManager.Instance.IsDataLoaded || diff.TotalMinutes > ECOMMERCE_UPDATE_MINUTES)
			{
                OfflinePricingManager.Instance.LoadPricingData();
                OfflinePricingManager.Instance.PricingLoadedEvent += OnPricingLoaded;
                mOfflinePricingCheck = DateTime.Now;
            }
        }
    }

    private System.Collections.IEnumerator InitPlugins()
    {
        float waitTime = 0.4f;

        SystemPlugin systemPlugin = SystemPlugin.Instance;

        yield return new WaitForSeconds(waitTime);
        SocialPlugin socialPlugin = SocialPlugin.Instance;

        yield return new WaitForSeconds(waitTime);
        FederationPlugin federationPlugin = FederationPlugin.Instance;

        yield return new WaitForSeconds(waitTime);
        PushNotificationManager pushNotificationManager = PushNotificationManager.Instance;

        yield return new WaitForSeconds(waitTime);
        PushNotificationPlugin pushNotificationPlugin = PushNotificationPlugin.Instance;

        yield return new WaitForSeconds(waitTime);
        StoreIDs storeIDs = StoreIDs.Instance;

        yield return new WaitForSeconds(waitTime);
        IGPWelcomScreen igpWelcomeScreen = IGPWelcomScreen.Instance;

        yield return new WaitForSeconds(waitTime);
        FederationManager federationManager = FederationManager.Instance;

        yield return new WaitForSeconds(waitTime);
        DebugText debugText = DebugText.Instance;

        yield return new WaitForSeconds(waitTime);
        VersionNumber versionNumber = VersionNumber.Instance;

        yield return new WaitForSeconds(waitTime);
        OfflinePricingManager offlinePricing = OfflinePricingManager.Instance;

        yield return new WaitForSeconds(waitTime);
        Top10Manager top10 = Top10Manager.Instance;

        yield return new WaitForSeconds(waitTime);

        if (LanvoNoNetwork.Instance != null && PlayerStats.Instance != null && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Completed)
        {
            LanvoNoNetwork.Instance.ReadUserInfo();
            LanvoNoNetwork.Instance.SaveUserInfo(LanvoNoNetwork.Instance.rememberMe, LanvoNoNetwork.Instance.username, LanvoNoNetwork.Instance.password);
            LanvoNoNetwork.Instance.LoginWithoutUI(OnLanvoNoLoginResult);
        }
		
        UIFreeCashButton.VisibilityCheck();
    }

    private void OnLanvoNoLoginResult(bool succeeded, int errorCode)
    {
        if (succeeded)
        {
            NativeUtils.NativeLog(" LANVONO LOGIN AT START SUCCEDED ");
        }
        else
        {
            NativeUtils.NativeLog(" LANVONO LOGIN AT START FAILED " + errorCode.ToString());
        }
    }

    void SetupStabilizeScene(Stage nextStage)
    {
        m_stabilizeNextStage = nextStage;

        mStage = Stage.StabilizeScene;
        m_hasBeenGCd = false;

        m_frameCount = 0;
        m_startTime = m_lastInterval = Time.realtimeSinceStartup;
        m_fps = 0.0f;
    }

    void StabilizeScene()
    {
        m_frameCount++;
        if (m_frameCount >= m_frameInterval)
        {
            double dt = Time.realtimeSinceStartup;
            m_fps = (float)((double)m_frameCount / (float)(dt - m_lastInterval));
            m_frameCount = 0;
            m_lastInterval = dt;

            if ((m_fps >= m_targetFPS) || (dt - m_startTime) >= m_timeout)
            {
                if (m_hasBeenGCd)
                {
                    mStage = m_stabilizeNextStage;
                    m_startTime = dt;
                }
                else if (m_wasGameplayLoadedOnce)
                {
                    System.GC.Collect(System.GC.MaxGeneration, System.GCCollectionMode.Forced);
                    Resources.UnloadUnusedAssets();
                    m_hasBeenGCd = true;
                }
            }
        }
    }

    void StabilizeSceneHighEnd()
    {
        double dt = Time.realtimeSinceStartup;
        m_fps = (float)((double)m_frameCount / (float)(dt - m_lastInterval));
        m_lastInterval = dt;

        if ((dt - m_startTime) >= 0.5)
        {
            if ((m_fps >= m_targetFPS) || (dt - m_startTime) >= m_timeout)
            {
                mStage = m_stabilizeNextStage;
                m_startTime = dt;
            }
        }
    }

    void OnAboutToSave(Profile pro)
    {
        if (!string.IsNullOrEmpty(mPrevLevel))
        {
            Profile.Instance.Set("Previous Zone", mPrevLevel);
        }

        if (!string.IsNullOrEmpty(mCurrLevel))
        {
            Profile.Instance.Set("Current Zone", mCurrLevel);
        }
    }

    private static int getStoreBITID(string levelName)
    {
        if (PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Shopping)
        {
            return 14;
        }

        switch (levelName.ToUpper())
        {
            case "CUSTOMIZATION":
            {
                if (OfflinePricingManager.clothingSaleOn)
                {
                    return 17;
                }

                return 16;
            }

            case "INT_BI": return 0;
            case "INT_COUTURE": return 1;
            case "INT_ETOFFE": return 2;
            case "INT_GLAM-MODE": return 3;
            case "INT_L'EMOTION": return 4;
            case "INT_LA-RENARDE": return 5;
            case "INT_AMOUR": return 6;
            case "INT_HE": return 7;
            case "INT_BEF": return 9;
            case "INT_L'ENFANT": return 10;
            case "INT_BEO": return 11;
            case "INT_PENSEE": return 8;
            case "INT_GENIAL": return 12;
            case "INT_SOYEUX": return 13;
            case "INT_VIBRANTE": return 15;
            case "INT_FASHION_WEEK": return 18;
        }
        return 0;
    }

    public static bool IsPlayerOnStreet()
    {
        return currentLevel == "LatinQuarter" || currentLevel == "Montaigne" || currentLevel == "LeMarais";
    }


    public static bool IsItHolidaysNow()
    {
        return ((DateTime.Now.Month == 12 )|| ( DateTime.Now.Month == 1 )  || ( DateTime.Now.Month == 2 ));
    }


    private static int getStoreTypeBITID(string levelName)
    {
        if (!string.IsNullOrEmpty(levelName))
        {
            switch (levelName.ToUpper())
            {
                case "SALON":
                    {
                        return 0;
                    }
                default:
                    {
                        return m_storeTypeBITID;
                    }
            }
        }

        return m_storeTypeBITID;
    }

	public void DisplayLoadingScreen(bool show)
	{
		if(mCamera)
		{
			mCamera.enabled = show;
		}
		
		if(mGraphicsController)
		{
			mGraphicsController.EnableDots(show);
		}
	}
}
