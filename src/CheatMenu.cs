/*
 * An in-game cheat menu drawn with Unity's immediate-mode GUI: adding the component opens it, and
 * destroying the component closes it. Menu pages are parameterless draw methods kept on a stack.
 * OnGUI calls only the top page on each GUI pass, and the buttons push a page, pop back or exit.
 * Values the pages edit live in nested static classes, so they outlast the component and are still
 * there the next time the menu opens. Start also adds a screen-covering collider and a UIButton to
 * this object, and ExitMenu removes both before destroying the menu itself.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Cheat menu, written fast, ugly code.
/// </summary>

[AddComponentMenu("Scripts/Temp/CheatMenu")]
public class CheatMenu : MonoBehaviour
{
    /// <summary>
    /// Signature of one menu page. A page draws its own controls with GUILayout each time OnGUI
    /// calls it, and it acts on any buttons clicked during that pass.
    /// </summary>
    public delegate void OnMenuCallback();

    /// <summary>
    /// Settings for the main page's stat buttons and for the time page's scale slider. Each holds
    /// the amount that the matching Add or Spend button applies, and the sliders overwrite it.
    /// </summary>
    public static class MainMenuData
    {
        public static int xpToAdd = 100;
        public static int deltaDiamonds = 100;
        public static int deltaCoins = 50;
        public static int deltaConfidence = 10;
        public static int deltaEnergy = 10;
        /// <summary>
        /// The slider on the time page keeps this in half steps between 0 and 10. It only takes
        /// effect when "Set Time Scale" is clicked.
        /// </summary>
        public static float timeScale = 1.0f;
    }

    /// <summary>
    /// Text used by the quest page: the ID typed in, and the message shown after "Add quest".
    /// </summary>
    public static class QuestMenuData
    {
        public static string questNumber = string.Empty;
        public static string questResult = string.Empty;
    }

    /// <summary>
    /// State for the memory page. Both stress-test coroutines poll stop, and monoHeap holds the
    /// last heap reading as text.
    /// </summary>
    public static class MemoryMenuData
    {
        public static bool stop = false;
        public static string monoHeap = string.Empty;
    }

    /// <summary>
    /// Text fields of the item page: the typed ID, the looked-up description, and the
    /// space-separated list of store item IDs.
    /// </summary>
    public static class ItemMenuData
    {
        public static string itemID = string.Empty;
        public static string itemInfo = string.Empty;
        public static string itemsInStore = string.Empty;
    }


    /// <summary>
    /// Selection state for the events page. EventIDStrings is filled from EventsManager before the
    /// page is pushed, and EventIDIndex picks one entry of it.
    /// </summary>
    public static class DebugEventsData
    {
        public static int EventIDIndex = 0;
        public static string[] EventIDStrings = null;
        public static string eventData = string.Empty;

        /// <summary>
        /// Index whose data was last loaded into eventData. The value -1 matches no grid cell, so
        /// setting it forces a reload on the next draw.
        /// </summary>
        public static int lastEventIndex = -1;
    }

    /// <summary>
    /// Text typed on the pathways page, passed unchanged to the welcome screen.
    /// </summary>
    public static class DebugWSPathwaysData
    {
        public static string pathwayStr = string.Empty;
    }

    public static class DebugColorSaturation
    {
        public static float floatValue = 0.0f;
        public static string ColorValue = string.Empty;
        public static string ColorFloatString = string.Empty;
    }

    /// <summary>
    /// Values shared by every social-network page. Whatever UID was fetched last becomes the target
    /// of later avatar, post and request buttons.
    /// </summary>
    public static class OnlineMenuData
    {
        /// <summary>
        /// Chosen with a slider whose upper end is numFriends. That upper end stays 0 until
        /// SNS_GetNumFriends has been clicked.
        /// </summary>
        public static uint friendIndex = 0;
        public static uint numFriends = 0;
        /// <summary>
        /// SNS_HasUserDataAvatar writes this and SNS_GetUserDataAvatar reads it, so the first must
        /// run before the second.
        /// </summary>
        public static uint bufferSize = 0;

        /// <summary>
        /// Passed as the in-game flag to the friend count and friend UID calls, and toggled on the
        /// social page.
        /// </summary>
        public static bool inGameFriends = true;

        public static int numFakeFriends = 11;

        public static string uid = string.Empty;
        public static string friendUID = string.Empty;
        public static string name = string.Empty;
        public static string userName = string.Empty;
        public static string password = string.Empty;

        /// <summary>
        /// Contains accented Latin letters. Every post, request and message built on the social
        /// pages starts with this text.
        /// </summary>
        public static string postMsg = "post msg Â À É È Ë Ê Î Ï Ô Ù Û Ç â à é è ë ê î ï ô ù û ç";
        public static string postLink = "http://www.microsoft.com";
        public static string postTitle = "post title";
        public static string postPictureUrl = "http://media01.example/web_mkt/showcase/common/newSocialBtns/gliveIcon.png";
        public static string postDescription = "post description";
        public static string actionLabel = "action label";
        public static string gameName = "game name";
    }

    /// <summary>
    /// Amounts for the fake gift pop-ups. Each is set by its own slider and passed unchanged to
    /// SocialGiftUI.DisplayGifts.
    /// </summary>
    public static class SocialGiftMenuData
    {
        public static uint numDiamonds = 0;
        public static uint numGivers = 1;
        public static uint numCoins = 1;
        public static uint numConfidence = 1;
        public static uint numEnergy = 1;
    }

    /// <summary>
    /// Choices made on the federation page. account goes to AddCredentials and sns goes to
    /// Authorize, while numGifts bounds the gift index slider.
    /// </summary>
    public static class FederationMenuData
    {
        public static FederationPlugin.Account account = FederationPlugin.Account.Shared;
        public static SocialPlugin.SNS sns = SocialPlugin.SNS.FACEBOOK;
        public static uint numGifts = 0;
        public static uint giftIndex = 0;
        /// <summary>
        /// Last gift fetched with GetGift. It is null until then, and the page shows it as "NULL".
        /// </summary>
        public static FederationPlugin.Gift gift = null;

        /// <summary>
        /// Fields of the push message that SendApnsMessage sends, each edited in its own text
        /// field.
        /// </summary>
        public static string pn_body = "body";
        public static string pn_action_loc_key = "action";
        public static string pn_loc_key = string.Empty;
        public static string pn_loc_args = string.Empty;
        public static string pn_badge = string.Empty;

        /// <summary>
        /// Leaderboard name, display name, entry name and credentials used by the leaderboard
        /// buttons on the federation page.
        /// </summary>
        public static string leaderboard = "contest.debug";
        public static string displayName = "Display name";
        public static string entryName = "Entry name";
        public static string credentials = "facebook";

        /// <summary>
        /// Offset and limit used only by "GetLeaderboard (All)". The sliders keep the offset in
        /// 0..10 and the limit in 1..10.
        /// </summary>
        public static int leaderboardOffset = 0;
        public static int leaderboardLimit = 10;
    }

    /// <summary>
    /// Index of the next contest NPC used to dress the dummy. The dress button advances it and
    /// wraps it.
    /// </summary>
    public static class ContestMenuData
    {
        public static int contestNPCIndex = 0;
        public static int numFakeContestants = 10;
    }

    /// <summary>
    /// Number of debug entries the blog page creates, between 0 and 30.
    /// </summary>
    public static class BlogMenuData
    {
        public static int numFakeEntries = 11;
    }

    /// <summary>
    /// Name typed on the options page. The delete button destroys every GameObject with this name,
    /// ignoring case.
    /// </summary>
    public static class OptionsMenuData
    {
        public static string objectToDelete = string.Empty;
    }


    /// <summary>
    /// Shared by every Button call. OnGUI resets it to 8% of the screen height at the start of each
    /// pass, so a 768-pixel screen gives buttons at least 61.44 pixels of height.
    /// </summary>
    private static float sButtonHeight = 20.0f;
    /// <summary>
    /// Returns true only on the GUI pass in which the button is clicked, so each page acts on a
    /// click once.
    /// </summary>
    private static bool Button(string text)
    {
        return GUILayout.Button(text, GUILayout.MinHeight(sButtonHeight));
    }

    /// <summary>
    /// Draws a labelled text field on one row. The label takes at most a quarter of the screen
    /// width, and the edited text is written back through the ref argument.
    /// </summary>
    private static void TextField(string label, ref string text)
    {
        GUILayout.BeginHorizontal();

        GUILayout.Label(label, GUILayout.MaxWidth(Screen.width * 0.25f));
        text = GUILayout.TextField(text);

        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Draws a labelled integer slider whose label shows the current value. The float from
    /// HorizontalSlider is truncated, so dragging to 4.9 stores 4.
    /// </summary>
    private static void Slider(string label, ref int sliderValue, int minValue, int maxValue)
    {
        GUILayout.BeginHorizontal();

        GUILayout.Label(string.Format("{0} ({1})", label, sliderValue), GUILayout.MaxWidth(Screen.width * 0.25f));
        sliderValue = (int)GUILayout.HorizontalSlider(sliderValue, minValue, maxValue);

        GUILayout.EndHorizontal();
    }

	/// <summary>
	/// Components added in Start and removed by ExitMenu. Both stay null when Start found no
	/// camera.
	/// </summary>
	private SpriteRoot mSpriteForCollision = null;
	private BoxCollider mBoxCollider = null;

    /// <summary>
    /// Scroll position of the page area. It is kept between passes, so scrolling survives redraws
    /// and page changes.
    /// </summary>
    private Vector2 mScrollView = Vector2.zero;
    /// <summary>
    /// Page stack. The last element is the page drawn, and an empty stack closes the menu.
    /// </summary>
    private List<OnMenuCallback> mMenuCallbacks = new List<OnMenuCallback>();
	
	/// <summary>
	/// Opens the menu on the main page. It then adds a collider that catches clicks aimed through
	/// the menu, using the UIManager's rayCamera when one exists and the main camera otherwise.
	/// </summary>
	void Start ()
	{
		PushMenu(OnMainMenu);

		Camera camera = Camera.mainCamera;

		// Add the collider so we know when people try to click through the cheat menu
		UIManager uiManager = UITools.uiManager;
		if (uiManager != null && uiManager.rayCamera != null)
		{
			camera = uiManager.rayCamera;
		}

		if (camera != null)
		{
			mBoxCollider = (BoxCollider)gameObject.AddComponent(typeof(BoxCollider));
			// The size is scaled up from the pixel dimensions so the box reaches far beyond the
			// visible area.
			mBoxCollider.size = new Vector3(Screen.width * 100, Screen.height * 100, 1.0f);
			// A Lerp from far to near by 0.99 puts the box close to the near plane: with near 0.3
			// and far 1000 the depth is about 10.3. The box is centred on the world point under
			// the screen's lower-left corner at that depth.
			Vector3 worldPoint = camera.ScreenToWorldPoint(new Vector3(0.0f, 0.0f, Mathf.Lerp(camera.farClipPlane, camera.nearClipPlane, 0.99f)));
			mBoxCollider.center = worldPoint;
			// A UIButton is added beside the collider, and the object is moved to the GUI layer,
			// whose index is looked up by name.
			mSpriteForCollision = (SpriteRoot)gameObject.AddComponent(typeof(UIButton));
			gameObject.layer = LayerMask.NameToLayer("GUI");
		}
		else
		{
			// In this case no collider or UIButton is added, and ExitMenu later finds both fields
			// null.
			Debug.LogError("Camera not found.  Unable to create collider for: " + Tools.GetHierarchy(gameObject));
		}
	}
	
	/// <summary>
	/// Unity calls this once or more per frame. Each pass draws the background, then the top page
	/// followed by the Previous Menu and Exit buttons, all inside a scroll view.
	/// </summary>
	void OnGUI ()
	{
        const float DRAW_MENU_PCT = 0.75f;
        
        // Centres a box covering 75% of each screen dimension. On a 1024 by 768 screen it starts
        // at (128, 96) and measures 768 by 576.
        Rect rect = new Rect(Screen.width * (1.0f - DRAW_MENU_PCT) * 0.5f, Screen.height * (1.0f - DRAW_MENU_PCT) * 0.5f, 
            Screen.width * DRAW_MENU_PCT, Screen.height * DRAW_MENU_PCT);

        // Draw menu background
        GUI.color = new Color(0.2f, 0.2f, 0.2f, 0.4f);
        // Drawn with the dark translucent tint set just above. GUI.color is restored to white
        // afterwards so the page's controls are not tinted.
        GUI.DrawTexture(rect, UI.blankTexture);
        GUI.color = Color.white;

        // Draw buttons to left
        sButtonHeight = Screen.height * 0.08f;

        // Every Begin call here has its matching End below, whatever page is drawn, so the layout
        // groups stay balanced.
        GUILayout.BeginArea(rect);
        mScrollView = GUILayout.BeginScrollView(mScrollView);

        // The column is capped at 70% of the screen width, inside the 75% area.
        GUILayout.BeginVertical(GUILayout.MaxWidth(Screen.width * 0.7f));

        if (mMenuCallbacks.Count > 0)
        {
            // The page runs first, so its buttons appear above the navigation buttons. A page may
            // push, pop or exit during this call.
            mMenuCallbacks[mMenuCallbacks.Count - 1]();
            // Hidden on the main page, because popping the only page would empty the stack and
            // close the menu.
            if (mMenuCallbacks.Count > 1 && Button("Previous Menu"))
            {
                PopMenu();
            }

            if (Button("Exit"))
            {
                ExitMenu();
            }
        }
		
		GUILayout.EndVertical();

		GUILayout.EndScrollView();
		GUILayout.EndArea();
        
		// Checked after all End calls, so closing never leaves a layout group open.
		if (mMenuCallbacks.Count == 0)
		{
			ExitMenu();
		}
    }

    /// <summary>
    /// Root page. It holds one-shot cheats, entries to the other pages and, when PlayerStats
    /// exists, the stat buttons with their amount sliders. Buttons that return stop drawing this
    /// page for the rest of the pass.
    /// </summary>
    private void OnMainMenu()
    {
        //---- MAIN 
        if (Button("Trigger Victory Animation 1(MUST BE IN CASINO SCENE)"))
        {
            GameObject go = GameObject.Find("Casino Root");
            if (go)
            {
                Casino cas = go.GetComponent<Casino>();
                Prize prize = new Prize();
                prize.type = Prize.Type.ClothingItem;
                prize.itemID = 6018;
                cas.mWonItem = prize;

                AnimationController anim = go.GetComponentInChildren<AnimationController>();
                // The casino's sound is muted only when both the global listener instance and the
                // casino's sound source exist.
                if (GlobalAudioListener.instance && cas.mSoundSource)
                {
                    cas.mSoundSource.mute = true;
                }

                if (anim)
                {
                    anim.PlayAnimation(1, cas.ShowPrizeInAnimation, cas.EndVictoryAnimation);
                }
                anim.cheatMenuDelegate = cas.DisplayResult;
            }
            else
            {
                Debug.LogError("No Root!");
            }
            ExitMenu();
        }
        if (Button("Trigger Victory Animation 2(MUST BE IN CASINO SCENE)"))
        {
            GameObject go = GameObject.Find("Casino Root");
            if (go)
            {
                Casino cas = go.GetComponent<Casino>();
                Prize prize = new Prize();
                prize.type = Prize.Type.ClothingItem;
                prize.itemID = 6018;
                cas.mWonItem = prize;

                AnimationController anim = go.GetComponentInChildren<AnimationController>();
                if (GlobalAudioListener.instance && cas.mSoundSource)
                {
                    cas.mSoundSource.mute = true;
                }

                if (anim)
                {
                    anim.PlayAnimation(2, cas.ShowPrizeInAnimation, cas.EndVictoryAnimation);
                }
                anim.cheatMenuDelegate = cas.DisplayResult;
            }
            else
            {
                Debug.LogError("No Root!");
            }
            ExitMenu();
        }
        if (Button("Trigger Victory Animation 3(MUST BE IN CASINO SCENE)"))
        {
            GameObject go = GameObject.Find("Casino Root");
            if (go)
            {
                Casino cas = go.GetComponent<Casino>();
                Prize prize = new Prize();
                prize.type = Prize.Type.ClothingItem;
                prize.itemID = 6018;
                cas.mWonItem = prize;

                AnimationController anim = go.GetComponentInChildren<AnimationController>();
                if (GlobalAudioListener.instance && cas.mSoundSource)
                {
                    cas.mSoundSource.mute = true;
                }

                if (anim)
                {
                    anim.PlayAnimation(3, cas.ShowPrizeInAnimation, cas.EndVictoryAnimation);
                }
                anim.cheatMenuDelegate = cas.DisplayResult;
            }
            else
            {
                Debug.LogError("No Root!");
            }
            ExitMenu();
        }
        //Debug WS Pathways
        if (Button("Debug WS Pathways"))
        {
            PushMenu(WSPathwaysMenu);
        }
        // Show tutorial stage.
        if (Button("Show tutorial Stage"))
        {
            Debug.LogError("Stage: " + PlayerStats.Instance.tutorialStage.ToString());
        }
        // Add/Reset merge items.
        if (Button("Add 5 Merge Items"))
        {
            for (int i = 0; i < MergeItem.numberOfGems.Length; i++)
            {
                MergeItem.numberOfGems[i] += 5;
            }
            for (int i = 0; i < MergeItem.numberOfBases.Length; i++)
            {
                MergeItem.numberOfBases[i] += 5;
            }
        }
        if (Button("Reset Merge Items"))
        {
            for (int i = 0; i < MergeItem.numberOfGems.Length; i++)
            {
                MergeItem.numberOfGems[i] = 0;
            }
            for (int i = 0; i < MergeItem.numberOfBases.Length; i++)
            {
                MergeItem.numberOfBases[i] = 0;
            }
        }

        if (Button("Show levels"))
        {
            // Returns at once, so nothing else on this page is drawn during this pass.
            LoadingScreen.Instance.DebugLevels();
            return;
        }

        if (Button("Test Timeline"))
        {
        }

        // Reset game
        if (Button("Reset Game (SAFER)"))
        {
            // Both reset buttons wipe the profile, one with Clear and one with Reset. Each then
            // loads the "_Start" scene and returns, so nothing else is drawn this pass.
            Profile.Clear();
            Application.LoadLevel("_Start");
            return;
        }
        if (Button("Reset Game (UNSAFE)"))
        {
            Profile.Reset();
            Application.LoadLevel("_Start");
            return;
        }
        if (Button("Unlock non DLC levels (UNSAFE)"))
        {
            // Sets the downloader's static CheatMode flag and stops drawing for this pass.
            DLCDownloader.CheatMode = true;
            return;
        }
        if (Button("OnlineMenu"))
        {
            PushMenu(OnOnlineMenu);
        }
        if (Button("UI"))
        {
            PushMenu(OnUIMenu);
        }

        // The tutorial, clothes, quest, item, event and stat buttons are drawn only while
        // PlayerStats exists.
        PlayerStats playerStats = PlayerStats.Instance;
        if (playerStats != null)
        {
            if (Button("Set Tutorial Completed"))
            {
                // Marks the tutorial completed in the player stats and sets the profile's
                // "IsCharacterCreated" key to 1. Tutorial blockers left in the scene are cleared
                // afterwards.
                playerStats.SetTutorialStage(PlayerStats.TutorialStage.Completed);
                Profile.Instance.Set("IsCharacterCreated", 1);
                // If tutorial for some reason is showing then remove it.
                GameObject go = GameObject.Find("TutorialStreetClickBlocker");
                // GameObject.Find returns one match at a time, so the loop destroys each match and
                // searches again until none is left. DestroyImmediate is needed because a deferred
                // Destroy would leave the object findable, and the loop would never end.
                while (go != null)
                {
                    GameObject.DestroyImmediate(go);
                    go = GameObject.Find("TutorialStreetClickBlocker");
                }

                go = GameObject.Find("TutorialClickBlockers");
                while (go != null)
                {
                    GameObject.DestroyImmediate(go);
                    go = GameObject.Find("TutorialClickBlockers");
                }

                // Loads the "LatinQuarter" scene, records quest 1 as completed, then closes the
                // menu.
                LoadingScreen.Load("LatinQuarter");

                PlayerQuests.Instance.questsCompleted.Add(1);
                ExitMenu();
            }

            if (Button("Print Player Clothes"))
            {
                if (PlayerClothes.Instance != null && PlayerClothes.Instance.clothing != null)
                {
                    // Logs the skin tone, hair colour and lip colour IDs, the eye colour as 0–255
                    // channels, and each equipped item ID on its own line. The menu closes only
                    // when the clothing was found.
                    Clothing.ClothingDescription c = PlayerClothes.Instance.clothing.GetDescription();
                    string items = string.Empty;
                    foreach (int itemID in c.equippedItems)
                    {
                        items += "\n";
                        items += itemID;
                    }
                    Debug.Log(string.Format("Player Clothes...\nSkin Tone:{0}\nHair Color:{1}\nLip Color:{2}\nEye Color: ({3},{4},{5})\nItems[{6}]: {7}",
                        c.skinToneID,
                        c.hairColorID,
                        c.lipColorID,
                        Mathf.RoundToInt(c.eyeColor.r * 255.0f),
                        Mathf.RoundToInt(c.eyeColor.g * 255.0f),
                        Mathf.RoundToInt(c.eyeColor.b * 255.0f),
                        c.equippedItems.Length,
                        items));
                    ExitMenu();
                }
            }

            // Low memory options.
            if (Button("Memory Options"))
            {
                PushMenu(OnMemoryMenu);
            }

            // Add quests, take quests, examine quests.
            if (Button("Add Quest"))
            {
                PushMenu(OnQuestMenu);
            }

            if (Button("Open Random Viral Quest Pool"))
            {
                // Turns on the player's random battle quests and asks the quest bar to generate
                // quests. Both singletons must exist.
                if (PlayerQuests.Instance && QuestBarUI.Instance)
                {
                    PlayerQuests.Instance.enableBattleRandomQuests = true;
                    QuestBarUI.Instance.GenerateQuests();
                }
            }

            // Item look up.
            if (Button("View Item"))
            {
                PushMenu(OnViewItemMenu);
            }

            // Look at events.
            if (Button("Debug Events"))
            {
                if (EventsManager.Instance)
                {
                    // The ID list is fetched before the page is pushed, because the events page
                    // indexes into it on its first draw.
                    DebugEventsData.EventIDStrings = EventsManager.Instance.GetListOfEventIDs();
                    PushMenu(OnDebugEventsMenu);
                }
            }

            //-- STATS
            GUILayout.BeginHorizontal();
            // Each stat row pairs the Add and Spend buttons with a slider below, indented by a
            // tenth of the screen width, that sets the amount. The cast truncates, so the amount
            // is always a whole number within the slider's range.
            if (Button("Add XP " + MainMenuData.xpToAdd))
            {
                playerStats.AddExperience(MainMenuData.xpToAdd);
            }

            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Space(Screen.width * 0.1f);
            // XP amount, from 0 to 500.
            MainMenuData.xpToAdd = (int)GUILayout.HorizontalSlider(MainMenuData.xpToAdd, 0, 500);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            if (Button("Add Diamonds " + MainMenuData.deltaDiamonds))
            {
                playerStats.AddDiamonds(MainMenuData.deltaDiamonds);
            }
            if (Button("Spend Diamonds " + MainMenuData.deltaDiamonds))
            {
                playerStats.SpendDiamonds(MainMenuData.deltaDiamonds);
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Space(Screen.width * 0.1f);
            // Diamond and coin amounts range from 0 to 1000; confidence and energy amounts range
            // from 0 to 100.
            MainMenuData.deltaDiamonds = (int)GUILayout.HorizontalSlider(MainMenuData.deltaDiamonds, 0, 1000);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            if (Button("Add Coins " + MainMenuData.deltaCoins))
            {
                playerStats.AddCoins(MainMenuData.deltaCoins);
            }
            if (Button("Spend Coins " + MainMenuData.deltaCoins))
            {
                playerStats.SpendCoins(MainMenuData.deltaCoins);
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Space(Screen.width * 0.1f);
            MainMenuData.deltaCoins = (int)GUILayout.HorizontalSlider(MainMenuData.deltaCoins, 0, 1000);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            if (Button("Add Confidence " + MainMenuData.deltaConfidence))
            {
                playerStats.AddConfidence(MainMenuData.deltaConfidence);
            }
            if (Button("Spend Confidence " + MainMenuData.deltaConfidence))
            {
                playerStats.SpendConfidence(MainMenuData.deltaConfidence);
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Space(Screen.width * 0.1f);
            MainMenuData.deltaConfidence = (int)GUILayout.HorizontalSlider(MainMenuData.deltaConfidence, 0, 100);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            if (Button("Add Energy " + MainMenuData.deltaEnergy))
            {
                playerStats.AddEnergy(MainMenuData.deltaEnergy);
            }
            if (Button("Spend Energy " + MainMenuData.deltaEnergy))
            {
                playerStats.SpendEnergy(MainMenuData.deltaEnergy);
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Space(Screen.width * 0.1f);
            MainMenuData.deltaEnergy = (int)GUILayout.HorizontalSlider(MainMenuData.deltaEnergy, 0, 100);
            GUILayout.EndHorizontal();
        }

        //-- BOYFRIEND
        if (Button("Boyfriend"))
        {
            PushMenu(OnBoyfriendMenu);
        }

        if (Button("Get All Celebrities"))
        {
            EventsManager em = EventsManager.Instance;
            if (em)
            {
                // Marks every celebrity completed and appends the strings "0" through "9" to
                // completedCelebs. Nothing happens without an EventsManager.
                foreach (EventsManager.CelebrityNPC celeb in em.Celebrities)
                {
                    celeb.completed = true;
                }
                for (int i = 0; i < 10; i++)
                {
                    em.completedCelebs.Add(i.ToString());
                }
            }
        }

        if (Button("StyleBattle"))
        {
            PushMenu(OnStyleBattleMenu);
        }
        //-- SHOP
        if (Button("Store"))
        {
            PushMenu(OnStoreMenu);
        }
        if (Button("Generate Random Quest"))
        {
            if (QuestBarUI.Instance)
            {
                // Delegates to the quest bar's cheat generator, and does nothing when the quest
                // bar is absent.
                QuestBarUI.Instance.CheatGenerateQuest();
            }

        }
        if (Button("Send Unbatched BI-Tracked Events"))
        {
            // The two tracker buttons call ForceSend and SendBatchedEvents on the tracker
            // singleton.
            FashionistaEventTracker.Instance.ForceSend();
        }

        if (Button("Send Batched BI-Tracked Events"))
        {
            FashionistaEventTracker.Instance.SendBatchedEvents();
        }

        if (Button("Change Language"))
        {
            PushMenu(OnLanguageMenu);
        }

        if (Button("Get Powerups"))
        {
            PlayerStats playerStats2 = PlayerStats.Instance;
            if (playerStats2 != null)
            {
                // Sets each of the four power-up counts to 9. The menu closes even when
                // PlayerStats is missing.
                playerStats2.nastyGossip = 9;
                playerStats2.badHairDay = 9;
                playerStats2.fashionTip = 9;
                playerStats2.motivation = 9;
            }
            ExitMenu();
        }

        if (Button("Options"))
        {
            PushMenu(OnOptionsMenu);
        }

        if (Button("All Items"))
        {
            // Unlocks every database item for the player, then closes the menu.
            UnlockAllClothes();
            ExitMenu();
        }

        if (Button("Debug Logs"))
        {
            PushMenu(OnDebugLogMenu);
        }

        if (Button("Blog"))
        {
            PushMenu(OnBlogMenu);
        }

        if (Button("Time"))
        {
            PushMenu(OnTimeMenu);
        }

        if (Button("Bonuses"))
        {
            PushMenu(OnBonusesMenu);
        }

        // Drawn below all buttons on each pass of the main page, unless a button returned earlier.
        UI.DrawLabel("Profile version: " + Profile.Instance.profileVersion);
    }

    private void OnStatsMenu()
    {
       
    }

    /// <summary>
    /// Trigger WS Pathways Cheats 
    /// </summary>
    private void WSPathwaysMenu()
    {
        // Lets a pathway string of up to 300 characters be typed, and hands it to the welcome
        // screen's splash function when the button is clicked. The menu closes whether or not the
        // welcome screen exists.
        GUILayout.BeginHorizontal();
        GUILayout.Label("Pathway: ");
        CheatMenu.DebugWSPathwaysData.pathwayStr = GUILayout.TextArea(CheatMenu.DebugWSPathwaysData.pathwayStr, 300);
        GUILayout.EndHorizontal();

        string pathwayStr;
        if (Button("Trigger WS Pathway"))
        {
            // The pathway is logged through LogError before the call.
            Debug.LogError("Pathway: " + DebugWSPathwaysData.pathwayStr);
            pathwayStr = DebugWSPathwaysData.pathwayStr;
            if (IGPWelcomScreen.Instance)
            {
                IGPWelcomScreen.Instance.OnSplashScreenFunc(pathwayStr);
            }

            ExitMenu();
        }
    }

    /// <summary>
    /// Shows the event IDs as a grid six cells wide, and the data of the selected event in a text
    /// area. The data is fetched again only when the selection changes.
    /// </summary>
    private void OnDebugEventsMenu()
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label("Event Info: ");
        DebugEventsData.eventData = GUILayout.TextArea(DebugEventsData.eventData, 300);
        GUILayout.EndHorizontal();

        // EventIDStrings must be set before this page is drawn. The Debug Events button and
        // Restock both fill it.
        DebugEventsData.EventIDIndex = GUILayout.SelectionGrid(DebugEventsData.EventIDIndex, DebugEventsData.EventIDStrings, 6);

        if (DebugEventsData.lastEventIndex != DebugEventsData.EventIDIndex)
        {
            // Each ID string must parse as an integer, because Int32.Parse throws otherwise.
            int eventId = Int32.Parse(DebugEventsData.EventIDStrings[DebugEventsData.EventIDIndex]);
            DebugEventsData.eventData = EventsManager.Instance.GetEventData(eventId);
        }

        // Recorded after the check, so the next pass reloads only on a new selection.
        DebugEventsData.lastEventIndex = DebugEventsData.EventIDIndex;

        if (Button("Go to Chosen Event"))
        {
            // Shows the chosen event through GetDressed when both singletons exist and the ID
            // matches an event.
            if (GetDressed.Instance && EventsManager.Instance)
            {
                int id = Int32.Parse(DebugEventsData.EventIDStrings[DebugEventsData.EventIDIndex]);
                EventsManager.SocialEvent thisEvent = EventsManager.Instance.FindEvent(id);
                if (thisEvent != null)
                {
                    GetDressed.Instance.DisplayEvent(thisEvent);
                }
            }
        }
        if (Button("Restock Events List"))
        {
            if (EventsManager.Instance)
            {
                // Random events are purged and repopulated, then the ID list is rebuilt.
                // lastEventIndex is reset to -1 so the next pass reloads the selected event's data
                // from the new list.
                EventsManager.Instance.PurgeRandomEvents();
                EventsManager.Instance.PopulateEvents();
                DebugEventsData.EventIDStrings = EventsManager.Instance.GetListOfEventIDs();
                DebugEventsData.lastEventIndex = -1;
            }
        }
    }

    /// <summary>
    /// Item page. It looks up one item by numeric ID, and lists the IDs of every item in every
    /// store collection.
    /// </summary>
    private void OnViewItemMenu()
    {
        //-- Item ID.
        GUILayout.BeginHorizontal();
        GUILayout.Label("Item ID: ");
        // Input is limited to 10 characters.
        ItemMenuData.itemID = GUILayout.TextField(ItemMenuData.itemID, 10);
        GUILayout.EndHorizontal();

        //-- Look up Item ID.
        ItemMenuData.itemInfo = GUILayout.TextArea(ItemMenuData.itemInfo, 300);
        if (Button("Find Item Info"))
        {
            // Empty input clears the description, and non-numeric input shows a message. A numeric
            // ID with no Database leaves the old text in place.
            if (string.IsNullOrEmpty(ItemMenuData.itemID))
            {
                ItemMenuData.itemInfo = string.Empty;
                return;
            }
            else
            {
                int id = 0;
                bool ok = int.TryParse(ItemMenuData.itemID, out id);
                if (!ok)
                {
                    ItemMenuData.itemInfo = "ID must be numeric.";
                    return;
                }
                else
                {
                    if (Database.Instance)
                    {
                        Item item = Database.Instance.GetItem(id);
                        if (item != null)
                        {
                            // Stats are recalculated first, because the effective casual, formal
                            // and nightlife values are read from the item after this call.
                            item.CalculateStats(false);

                            ItemMenuData.itemInfo = "Name: " + item.name + Environment.NewLine +
                                "Cost: " + item.cost + Environment.NewLine +
                                "Diamonds: " + item.diamonds + Environment.NewLine +
                                "Casual: " + item.effectiveCasual + Environment.NewLine +
                                "Formal: " + item.effectiveFormal + Environment.NewLine +
                                "Nightlife: " + item.effectiveNightlife + Environment.NewLine +
                                "Unlock level: " + item.unlockLevel;
                        }
                        else
                        {
                            // Shown when the database returns no item for that ID.
                            ItemMenuData.itemInfo = "Invalid item ID.";
                        }

                    }
                }
            }
        }

        //-- Store Items.
        GUILayout.BeginHorizontal();
        GUILayout.Label("Store Items: ");
        ItemMenuData.itemsInStore = GUILayout.TextArea(ItemMenuData.itemsInStore, 300);
        GUILayout.EndHorizontal();

        if (Button("List Store Items"))
        {
            if (Store.Instance)
            {
                // The list is rebuilt from empty on each click, with each ID followed by a space,
                // as in "12 15 ".
                ItemMenuData.itemsInStore = string.Empty;
                foreach (Store.ItemCollection col in Store.Instance.storeCollections)
                {
                    foreach (int itemID in col.items)
                    {
                        ItemMenuData.itemsInStore = ItemMenuData.itemsInStore + itemID + " ";
                    }
                }
            }
            else
            {
                ItemMenuData.itemsInStore = "No Store detected.";
            }
        }
    }

    /// <summary>
    /// Memory page. It forces unloads and collections, reads the managed heap size, and starts or
    /// stops two coroutines that repeatedly open and close UI screens.
    /// </summary>
    private void OnMemoryMenu()
    {
        //-- Resources.UnloadUnusedAssets.
        GUILayout.BeginHorizontal();
        if (Button("Resources.UnloadUnusedAssets"))
        {
            // Unity's unused-asset unload. A separate button below runs a managed garbage
            // collection.
            Resources.UnloadUnusedAssets();
        }
        GUILayout.EndHorizontal();

        //-- GC.Collect.
        GUILayout.BeginHorizontal();
        if (Button("Mono Garbage Collect"))
        {
            GC.Collect();
        }
        GUILayout.EndHorizontal();

        //-- GetTotalMemory.
        GUILayout.BeginHorizontal();
        if (Button("Mono Heap Memory"))
        {
            // GetTotalMemory(true) collects before measuring. The first division is on whole
            // numbers and the second on doubles, so 52,428,800 bytes gives 51,200, then 50
            // megabytes.
            MemoryMenuData.monoHeap = (GC.GetTotalMemory(true) / 1024 / 1024.0).ToString();
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        // The reading stays editable and is capped at 20 characters.
        MemoryMenuData.monoHeap = GUILayout.TextField(MemoryMenuData.monoHeap, 20);
        GUILayout.EndHorizontal();
		
		// Job controller
		GUILayout.BeginHorizontal();
		if (Button("Job Menu Test"))
		{
			// Both tests clear the shared stop flag before starting, and Stop Test sets it, which
			// ends every running test at its next check. The coroutines run on this component, so
			// closing the menu ends them too.
			MemoryMenuData.stop = false;
			StartCoroutine(Test());
		}
		GUILayout.EndHorizontal();

		// Lifestyle controller
		GUILayout.BeginHorizontal();
		if (Button("LifeStyle Menu Test"))
		{
			MemoryMenuData.stop = false;
			StartCoroutine(LifestyleMenuTest());
		}
		GUILayout.EndHorizontal();
		
		// Stop the test!
		GUILayout.BeginHorizontal();
		if (Button("Stop Test"))
		{
			MemoryMenuData.stop = true;
		}
		GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Opens and closes the job listings once per second, for up to 10,000 cycles. The stop flag is
    /// checked at the top of each cycle, so a stop takes effect within about two seconds.
    /// </summary>
    private IEnumerator Test()
    {
        float delay = 1.0f;
        for (int i = 0; i < 10000; ++i)
		{
			if (MemoryMenuData.stop)
			{
				break;
			}
		
            JobListingsController.Instance.Show();
            yield return new WaitForSeconds(delay);
            JobListingsController.Instance.Close();
            yield return new WaitForSeconds(delay);
        }
    }
	
	/// <summary>
	/// Same cycle as Test, but it opens and closes the smartphone UI instead.
	/// </summary>
	private IEnumerator LifestyleMenuTest()
    {
        float delay = 1.0f;
        for (int i = 0; i < 10000; ++i)
		{
			if (MemoryMenuData.stop)
			{
				break;
			}
		
            SmartphoneUIController.Instance.Show();
            yield return new WaitForSeconds(delay);
            SmartphoneUIController.Instance.Close();
            yield return new WaitForSeconds(delay);
        }
    }

    /// <summary>
    /// Quest page. It adds a quest by numeric ID unless that quest is already active or already
    /// completed.
    /// </summary>
    private void OnQuestMenu()
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label("Quest ID: ");
        // Input is capped at two characters.
        QuestMenuData.questNumber = GUILayout.TextField(QuestMenuData.questNumber, 2);
        GUILayout.EndHorizontal();

        QuestMenuData.questResult = GUILayout.TextArea(QuestMenuData.questResult, 300);

        if (Button("Add quest"))
        {
            if (string.IsNullOrEmpty(QuestMenuData.questNumber))
            {
                QuestMenuData.questNumber = string.Empty;
            }
            else
            {
                // The lookup runs only when the quest bar and PlayerQuests both exist. The result
                // text reports a non-numeric ID, an active quest or a completed one.
                if (QuestBarUI.Instance && PlayerQuests.Instance)
                {
                    int id = 0;
                    bool ok = int.TryParse(QuestMenuData.questNumber, out id);
                    if (!ok)
                    {
                        QuestMenuData.questResult = "ID must be numeric.";
                    }
                    else
                    {
                        // Check to see if active or completed already.
                        bool active = true;
                        // active starts true and means the quest may be added. A match in the
                        // active list or the completed list clears it. When both lists match, the
                        // "already completed" message is the one left.
                        foreach (Quest q in PlayerQuests.Instance.quests)
                        {
                            if (q.ID == id)
                            {
                                QuestMenuData.questResult = "Quest already active.";
                                active = false;
                                break;
                            }
                        }
                        if (PlayerQuests.Instance.questsCompleted.Contains(id))
                        {
                            QuestMenuData.questResult = "Quest already completed.";
                            active = false;
                        }
                        if (active)
                        {
                            // The quest that AddQuest returns, called with false as its second
                            // argument, is pushed onto the quest bar.
                            QuestBarUI.Instance.PushQuest(PlayerQuests.Instance.AddQuest(id, false));
                            QuestMenuData.questResult = "Quest added.";
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// UI page. It hides the HUD by registering a Hidden mode under this menu's GameObject, or
    /// removes that mode. HUDController must exist.
    /// </summary>
    private void OnUIMenu()
    {
        //-- HUD.
        if (HUDController.Instance != null)
        {
            if (Button("Set HUD Mode Hidden"))
            {
                // Any mode already registered under this object is removed before the Hidden mode
                // is set.
                HUDController.Instance.RemoveMode(this.gameObject);
                HUDController.Instance.SetMode(HUDController.Mode.Hidden, this.gameObject);
            }
            if (Button("Remove HUD Mode"))
            {
                HUDController.Instance.RemoveMode(this.gameObject);
            }
        }
    }

    /// <summary>
    /// Time page. It adds fake hours to the game clock, backdates the casino free spin, and sets
    /// Time.timeScale.
    /// </summary>
    private void OnTimeMenu()
    {
        if (Button("Fake 24 hours"))
        {
            Tools.AddFakeHours(24.0f);
        }

        if (Button("Fake 12 hours"))
        {
            Tools.AddFakeHours(12.0f);
        }

        if (Button("Fake 1 hour"))
        {
            Tools.AddFakeHours(1.0f);
        }

        if (Button("Fake 5 minutes"))
        {
            // Minutes are passed as fractions of an hour, so 5/60 is about 0.083 hours.
            Tools.AddFakeHours(5.0f / 60.0f);
        }

        if (Button("Fake 1 minute"))
        {
            Tools.AddFakeHours(1.0f / 60.0f);
        }
        
        if (Button("Fake Last Free Spin Yesterday"))
        {
            // Sets the last free spin to one day before the current game time.
            Casino.SetLastFreeSpinDate(Tools.GetCurrentTime().AddDays(-1));
        }

        if (Button("Super fast"))
        {
            // Runs the game at 99 times normal speed; the Normal button restores 1. Both buttons
            // close the menu.
            Time.timeScale = 99f;
            ExitMenu();
        }

        if (Button("Normal"))
        {
            Time.timeScale = 1.0f;
            ExitMenu();
        }
        GUILayout.BeginHorizontal();
        if (Button("Set Time Scale " + MainMenuData.timeScale))
        {
            Time.timeScale = MainMenuData.timeScale;
            ExitMenu();
        }
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Space(Screen.width * 0.1f);
        // The slider runs over twice the scale, from 0 to 20, and its value is truncated, then
        // halved. The scale therefore moves in steps of 0.5 from 0 to 10: dragging to 7.8 gives 7
        // and a scale of 3.5.
        MainMenuData.timeScale = 0.5f * (int)(GUILayout.HorizontalSlider(MainMenuData.timeScale * 2.0f, 0.0f, 20.0f));
        GUILayout.EndHorizontal();

        if (Button("Server Time"))
        {
            PushMenu(OnServerTimeMenu);
        }
    }

    /// <summary>
    /// Bonuses page. It starts the coin bonus at the current game time, or starts it two days in
    /// the past.
    /// </summary>
    private void OnBonusesMenu()
    {
        if (Button("Add Coin Bonus"))
        {
            if (PlayerStats.Instance != null)
            {
                PlayerStats.Instance.StartCoinsBonus(Tools.GetCurrentTime());
            }
        }

        if (Button("Remove Coin Bonus"))
        {
            if (PlayerStats.Instance != null)
            {
                // The start is backdated by two days from the system clock, so any bonus that
                // lasts less than two days is already over.
                PlayerStats.Instance.StartCoinsBonus(DateTime.Now.AddDays(-2));
            }
        }
    }


    /// <summary>
    /// Logs the server time on success, and the error code when serverTime is null.
    /// </summary>
    private void OnServerTimeResult(ServerTime.Time serverTime, int errorCode)
    {
        if (serverTime != null)
        {
            Debug.Log("Got server time: " + serverTime.serverTime);
        }
        else
        {
            Debug.Log("Error getting server time: " + errorCode);
        }
    }

    /// <summary>
    /// Server time page. It toggles ServerTime.useLocalTime, requests the time with the logging
    /// callback, and adds hours to ServerTime.addHours.
    /// </summary>
    private void OnServerTimeMenu()
    {
        ServerTime.useLocalTime = GUILayout.Toggle(ServerTime.useLocalTime, "Use Local Time");

        if (Button("Query Server Time"))
        {
            ServerTime.Instance.RequestServerTime(OnServerTimeResult);
        }

        if (Button("Fake 1 week"))
        {
            // One week is 7 times 24 hours. The additions accumulate until Clear Cheats sets the
            // offset back to 0.
            ServerTime.addHours += 168;
        }
        if (Button("Fake 24 hours"))
        {
            ServerTime.addHours += 24;
        }
        if (Button("Fake 12 hours"))
        {
            ServerTime.addHours += 12;
        }
        if (Button("Fake 1 hour"))
        {
            ServerTime.addHours += 1;
        }
        if (Button("Clear Cheats"))
        {
            ServerTime.addHours = 0;
        }
    }

    private void OnStoreMenu()
    {
        if (Button("Fake New Items"))
        {
            // The profile stores the flag as the text "True".
            Profile.Instance.Set("ShopHasNewItems", true.ToString());
        }

        if (Button("UnlockStoreList"))
        {
            // Calls the shop listing's own cheat.
            ShopListingController.Instance.Cheat();
        }
    }

    private void OnLanguageMenu()
    {
        // Language page. Each button passes one SystemLanguage value to
        // LocalizationText.SetLanguage.
        if (Button("English"))
        {
            LocalizationText.SetLanguage(SystemLanguage.English);
        }
        if (Button("French"))
        {
            LocalizationText.SetLanguage(SystemLanguage.French);
        }
        if (Button("German"))
        {
            LocalizationText.SetLanguage(SystemLanguage.German);
        }
        if (Button("Italian"))
        {
            LocalizationText.SetLanguage(SystemLanguage.Italian);
        }
        if (Button("Spanish"))
        {
            LocalizationText.SetLanguage(SystemLanguage.Spanish);
        }
        if (Button("Portuguese"))
        {
            LocalizationText.SetLanguage(SystemLanguage.Portuguese);
        }
        if (Button("Japanese"))
        {
            LocalizationText.SetLanguage(SystemLanguage.Japanese);
        }
        if (Button("Chinese"))
        {
            LocalizationText.SetLanguage(SystemLanguage.Chinese);
        }
        if (Button("Korean"))
        {
            LocalizationText.SetLanguage(SystemLanguage.Korean);
        }
        if (Button("Russian"))
        {
            LocalizationText.SetLanguage(SystemLanguage.Russian);
        }
    }

    private void OnBoyfriendMenu()
    {
        BFManager bfMgr = BFManager.Instance;
        // Drawn only when a BFManager exists and its relationship status is true. There is one
        // button per BFManager.Job value, labelled with its job type, and each sets that job.
        if (bfMgr != null && bfMgr.GetRelationshipStatus())
        {
            UI.DrawLabel("Boyfriend Job:");
            var jobs = Enum.GetValues(typeof(BFManager.Job));
            foreach (BFManager.Job j in jobs)
            {
                if (Button(j.ToString() + " Category: " + BFManager.GetJobType(j)))
                {
                    bfMgr.SetBFJob(j);
                }
            }
        }
    }

    private void OnOptionsMenu()
    {
        // Options page. It draws a toggle for each Settings.Options value, followed by deletion of
        // GameObjects by name.
        var options = Enum.GetValues(typeof(Settings.Options));
        foreach (Settings.Options option in options)
        {
            // Each pass reads the setting and draws it. Only when the toggle changes is the new
            // value saved and tracked, as On or Off with the in-game-menu location.
            bool prevValue = Settings.GetOption(option);
            bool curValue = GUILayout.Toggle(prevValue, option.ToString());
            if (curValue != prevValue)
            {
                LocalPushNotification.PNStatus newStatus = LocalPushNotification.PNStatus.Off;
                if (curValue == true)
                {
                    newStatus = LocalPushNotification.PNStatus.On;
                }

                Settings.SetOption(option, curValue);
                Settings.TrackLocalPNStatus(option, newStatus, LocalPushNotification.PNChangedLocation.InGameMenu);
            }
        }

        GUILayout.BeginHorizontal();
        GUILayout.Label("GameObject to Delete : ");
        // Text box for GameObject name input
        OptionsMenuData.objectToDelete = GUILayout.TextArea(OptionsMenuData.objectToDelete, 300);

        if (Button("delete"))
        {
            // FindObjectsOfTypeAll also returns inactive objects and objects that are not in a
            // scene.
            UnityEngine.Object[] allObjects =
                Resources.FindObjectsOfTypeAll(typeof(UnityEngine.GameObject));
            List<UnityEngine.Object> objectsToBeDeleted = new List<UnityEngine.Object>();
            for (int i = 0; i < allObjects.Length; i++)
            {
                GameObject gObj = (allObjects[i] as GameObject);

                // Names are compared after ToUpper, so "Player" matches "PLAYER". Matches are
                // collected first and destroyed in a second loop, once the search over the array
                // is done.
                if (gObj.name.ToUpper() == OptionsMenuData.objectToDelete.ToUpper())
                {
                    objectsToBeDeleted.Add(allObjects[i]);
                }
            }
            for (int i = 0; i < objectsToBeDeleted.Count; i++)
            {
                // DestroyImmediate removes each match at once rather than at the end of the frame.
                UnityEngine.Object.DestroyImmediate(objectsToBeDeleted[i]);
            }
        }
        GUILayout.EndHorizontal();

    }

    private void OnStyleBattleMenu()
    {
        // Style battle page. AutoWin is drawn only while a StyleBattle exists, and it closes the
        // menu only if the battle UI controller exists.
        StyleBattle styleBattle = StyleBattle.Instance;
        if (styleBattle)
        {
            if (Button("AutoWin"))
            {
                StyleBattleUIController bc = StyleBattleUIController.Instance;
                if (bc)
                {
                    bc.ButtonAutoWin();
                    ExitMenu();
                }
            }
        }
    }

    private void OnDebugLogMenu()
    {
        // Debug page. Its toggles are bound directly to Debug.isDebugBuild, UIMouse.debugClicks
        // and the FPS and version displays; the last two appear only when their singletons exist.
        Debug.isDebugBuild = GUILayout.Toggle(Debug.isDebugBuild, "Enable Unity Logs");
        UIMouse.debugClicks = GUILayout.Toggle(UIMouse.debugClicks, "Log Clicks");

        if (HUDFPS.Instance)
        {
            HUDFPS.Instance.drawFPS = GUILayout.Toggle(HUDFPS.Instance.drawFPS, "Draw FPS");
        }

        if (VersionNumber.Instance)
        {
            VersionNumber.Instance.draw = GUILayout.Toggle(VersionNumber.Instance.draw, "Draw Version");
        }
    }

    private void OnBlogMenu()
    {
        // Blog page. It needs PlayerBlog and its entry list.
        if (PlayerBlog.Instance != null && PlayerBlog.Instance.entries != null)
        {
            Slider("Num Fake Blog Entries: ", ref BlogMenuData.numFakeEntries, 0, 30);
            if (Button("Create Fake Blog Entries"))
            {
                // Existing entries are cleared, then numFakeEntries debug entries are added with
                // indexes 0 through n-1. A count of 0 leaves the blog empty.
                PlayerBlog.Instance.entries.Clear();
                for (int i = 0; i < BlogMenuData.numFakeEntries; ++i)
                {
                    PlayerBlog.Instance.AddDebugEntry(i);
                }
                ExitMenu();
            }

            if (ExternalBlog.Instance != null && Button("Goto Fake External Blog"))
            {
                string json = string.Empty;
                // The player blog is turned into its upload string and loaded into the external
                // blog, which is then opened. Nothing happens if GetUploadString returns false.
                if (PlayerBlog.Instance.GetUploadString(ref json))
                {
                    ExternalBlog.Instance.SerializeFromString(ref json);
                    BlogUIController.GoToBlog(BlogUIController.BlogType.External);
                }
            }
        }
    }

    private void OnOnlineMenu()
    {
        // Online page. It links to the test pages for each service, plus single buttons for device
        // IDs, free cash, ads, invite and review URLs, and app data.
        if (Button("Test Push Notification API"))
        {
            PushMenu(OnPushNotificationMenu);
        }

        if (Button("Test Federation"))
        {
            PushMenu(OnFederationMenu);
        }

        if (Button("Test Facebook"))
        {
            PushMenu(OnFacebookMenu);
        }

        if (Button("Test GL Live"))
        {
            PushMenu(OnLanvoNoMenu);
        }

        if (Button("Test Email"))
        {
            PushMenu(OnEmailMenu);
        }

        if (Button("Test SMS"))
        {
            PushMenu(OnSmsMenu);
        }

        if (Button("Test Contest"))
        {
            PushMenu(OnContestMenu);
        }

        if (Button("Test Gifting"))
        {
            PushMenu(OnSocialGiftMenu);
        }

        if (Button("Get GL DID"))
        {
            SystemPlugin.GetGLDID();
        }

        if (Button("Get Mac"))
        {
            SystemPlugin.GetMac();
        }

        if (Button("ShowFreeCash"))
        {
            // The award callback is the free cash button's static handler, and "1 Diamond" is
            // passed as the text.
            SocialPlugin.SNS_StartShowFreeCash(UIFreeCashButton.OnAwardFreeCash, "1 Diamond");
        }

        if (Button("CanShowFreeCash"))
        {
            SocialPlugin.SNS_CanShowFreeCash();
        }


        if (Button("OpenIGP"))
        {
            Debug.Log("--------open_IGP----------->");
            Plugin_addServer.open_IGP_Freemium();
            ExitMenu();
        }

        if (Button("Start Welcome Screen"))
        {
            SocialPlugin.SNS_StartWelcomeScreen();
            ExitMenu();
        }

        // The label names the action a click performs, showing "off" while the ad server is
        // enabled.
        if (Button("GUI Ads " + (AdServer.Instance.enabled ? "off" : "on")))
        {
            AdServer.Instance.enabled = !AdServer.Instance.enabled;
        }

        if (Button("Start Ads"))
        {
            // Native ads are permitted and the GUI ad server is turned off before SNS_StartAds.
            // Stop Ads also turns the GUI ad server off.
            Plugin_addServer.permit = true;
            AdServer.Instance.enabled = false;
            SocialPlugin.SNS_StartAds();
        }

        if (Button("Stop Ads"))
        {
            AdServer.Instance.enabled = false;
            SocialPlugin.SNS_StopAds();
        }

        if (Button("SNS_GetFacebookInviteURL"))
        {
            SocialPlugin.SNS_GetFacebookInviteURL();
        }
        if (Button("SNS_GetLanvoNoInviteURL"))
        {
            SocialPlugin.SNS_GetLanvoNoInviteURL();
        }
        if (Button("SNS_GetReviewURL"))
        {
            SocialPlugin.SNS_GetReviewURL();
        }

        if (Button("Localization"))
        {
            PushMenu(OnOnlineLocalizationMenu);
        }

        if (Button("Test Review Link"))
        {
            // The review URL is fetched and opened with Application.OpenURL.
            string url = SocialPlugin.SNS_GetReviewURL();
            Application.OpenURL(url);
        }

        if (Button("Refresh App Data"))
        {
            DLCDownloader.RefreshAppData();
        }
    }

    private void OnOnlineLocalizationMenu()
    {
        // Localization page. It draws two rows of buttons per Languages value: one sets the game's
        // language, the other passes the value's integer to SNS_SetLanguage. One SNS_GetString
        // button per string ID follows.
        GUILayout.BeginHorizontal();
        UI.DrawLabel("SetLanguage: ");
        var languages = Enum.GetValues(typeof(Languages));
        foreach (Languages l in languages)
        {
            if (Button(l.ToString()))
            {
                LocalizationText.SetLanguage(l);
            }
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        UI.DrawLabel("SNS_SetLanguage: ");
        foreach (Languages l in languages)
        {
            if (Button(l.ToString()))
            {
                // The cast passes the enum's numeric value.
                SocialPlugin.SNS_SetLanguage((int)l);
            }
        }
        GUILayout.EndHorizontal();

        var stringIDs = Enum.GetValues(typeof(SocialPlugin.StringID));
        foreach (SocialPlugin.StringID id in stringIDs)
        {
            if (Button("SNS_GetString: " + id.ToString()))
            {
                SocialPlugin.SNS_GetString(id);
            }
        }
    }

    private void OnPushNotificationMenu()
    {
        // Push notification page. It covers remote registration, local notifications scheduled a
        // fixed time ahead, one local notification per type, verbosity, and two scheduling flags.
        if (Button("Register Remote PN"))
        {
            // The three remote buttons register, unregister or prompt, then close the menu.
            RemotePushNotifications.Register(true);
            ExitMenu();
        }

        if (Button("Unregister Remote PN"))
        {
            RemotePushNotifications.Register(false);
            ExitMenu();
        }

        if (Button("Prompt Remote PN"))
        {
            RemotePushNotifications.DisplayPrompt();
            ExitMenu();
        }

        if (Button("Is Local Supported"))
        {
            Debug.Log("PushNotificationPlugin.IsLocalSupported: " + PushNotificationPlugin.IsLocalSupported());
        }

        if (Button("Schedule Local Notification (30 secs)"))
        {
            // Each fire date is the device's DateTime.Now plus the seconds named in the button
            // label, and the body text repeats that count.
            DateTime fireDate = DateTime.Now;
            fireDate = fireDate.AddSeconds(30);
            PushNotificationPlugin.ScheduleLocal(fireDate, "Alert Body 30 secs", "Alert Action", "User Info", 0);
            Debug.Log("Schedule Local Notification (30 secs)");
        }

        if (Button("Schedule Local Notification (31 secs)"))
        {
            DateTime fireDate = DateTime.Now;
            fireDate = fireDate.AddSeconds(31);
            PushNotificationPlugin.ScheduleLocal(fireDate, "Alert Body 31 secs", "Alert Action", "User Info", 0);
            Debug.Log("Schedule Local Notification (31 secs)");
        }

        if (Button("Schedule Local Notification (60 secs)"))
        {
            DateTime fireDate = DateTime.Now;
            fireDate = fireDate.AddSeconds(60);
            PushNotificationPlugin.ScheduleLocal(fireDate, "Alert Body 60 secs", "Alert Action", "User Info", 0);
            Debug.Log("Schedule Local Notification (60 secs)");
        }

        UI.DrawLabel("Schedule Specific Local PN (30 secs):");
        int maxPerRow = 4;
        int currRow = 1;
        GUILayout.BeginHorizontal();
        var types = Enum.GetValues(typeof(LocalPushNotification.Type));
        foreach (LocalPushNotification.Type t in types)
        {
            // Each type's notification fires 30 seconds later. Its body is "Local PN: " plus the
            // type name, its action is "Yes", and its user info is the bare type name.
            if (Button(t.ToString()))
            {
                DateTime fireDate = DateTime.Now;
                fireDate = fireDate.AddSeconds(30);
                String s = t.ToString();
                String description = "Local PN: " + s;
                PushNotificationPlugin.ScheduleLocal(fireDate, description, "Yes", s, 0);
                Debug.Log("Schedule Local Notification (30 secs) : " + description);
            }
            ++currRow;
            if (currRow == maxPerRow)
            {
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
            }
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        // The label shows the current verbosity, and each button beside it sets one value.
        UI.DrawLabel("Verbosity " + PushNotificationPlugin.sVerbosity.ToString());
        var verbosities = Enum.GetValues(typeof(PushNotificationPlugin.Verbosity));
        foreach (PushNotificationPlugin.Verbosity v in verbosities)
        {
            if (Button(v.ToString()))
            {
                PushNotificationPlugin.sVerbosity = v;
            }
        }
        GUILayout.EndHorizontal();

        // These toggles are bound straight to LocalPushNotification's static flags.
        LocalPushNotification.sEnableSpamDelay = GUILayout.Toggle(LocalPushNotification.sEnableSpamDelay, "Enable Spam Delay");
        LocalPushNotification.sScheduleImmediately = GUILayout.Toggle(LocalPushNotification.sScheduleImmediately, "Schedule PNs immediately");
    }

    private void OnEmailMenu()
    {
        // Email page: the shared social controls for EMAIL, plus a test send with a fixed subject
        // and body.
        OnSocialMenu(SocialPlugin.SNS.EMAIL);

        if (Button("SNS_SendEmail"))
        {
            string subject = "subject";
            string msg = "email message";
            SocialPlugin.SNS_SendEmail(subject, msg);
        }
    }

    private void OnSmsMenu()
    {
        // SMS page: the shared social controls for SMS, plus a test send with a fixed message.
        OnSocialMenu(SocialPlugin.SNS.SMS);

        if (Button("SNS_SendSMS"))
        {
            string msg = "sms message";
            SocialPlugin.SNS_SendSMS(msg);
        }
    }

    private void OnFederationResult(FederationPlugin.RequestResult result)
    {
        // Logs the request ID, success flag and data of each federation request made from these
        // pages.
        Debug.Log("OnFederationRequestResult: mID: " + result.id + " mSucceeded: " + result.succeeded + " mData: " + result.data);
    }

    private void OnFederationMenu()
    {
        // Federation page. It picks an account and a network, then exercises authorization, stored
        // data, messages, gifts, push messages and leaderboards. Requests report through
        // OnFederationResult.
        FederationManager.sIsEnabled = GUILayout.Toggle(FederationManager.sIsEnabled, "Enable Federation Manager");

        GUILayout.BeginHorizontal();
        UI.DrawLabel("Account: " + FederationMenuData.account.ToString());
        var accounts = Enum.GetValues(typeof(FederationPlugin.Account));
        foreach (FederationPlugin.Account acct in accounts)
        {
            if (Button(acct.ToString()))
            {
                // The chosen account is used by the AddCredentials buttons, and the chosen SNS
                // only by Authorize.
                FederationMenuData.account = acct;
            }
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        UI.DrawLabel("SNS: " + FederationMenuData.sns.ToString());
        var snss = Enum.GetValues(typeof(SocialPlugin.SNS));
        foreach (SocialPlugin.SNS acct in snss)
        {
            if (Button(acct.ToString()))
            {
                FederationMenuData.sns = acct;
            }
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        UI.DrawLabel("Authorize: ");
        var services = Enum.GetValues(typeof(FederationPlugin.Service));
        foreach (FederationPlugin.Service service in services)
        {
            if (Button(service.ToString()))
            {
                // There is one button per service, and IsAuthorized below uses the same list.
                FederationPlugin.Authorize(FederationMenuData.sns, service, OnFederationResult);
            }
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        UI.DrawLabel("IsAuthorized: ");
        foreach (FederationPlugin.Service service in services)
        {
            if (Button(service.ToString()))
            {
                FederationPlugin.IsAuthorized(service);
            }
        }
        GUILayout.EndHorizontal();

        if (Button("PutData"))
        {
            FederationPlugin.PutData("test key", "test value", OnFederationResult);
        }

        if (Button("GetData"))
        {
            FederationPlugin.GetData("test key", OnFederationResult);
        }

        if (Button("GetFriendData"))
        {
            // friendUID comes from SNS_GetFriendUID on a social page, and stays empty until then.
            FederationPlugin.GetFriendData(CheatMenu.OnlineMenuData.friendUID, "test key", OnFederationResult);
        }

        if (Button("AddPermission"))
        {
            FederationPlugin.AddPermission(CheatMenu.OnlineMenuData.friendUID, SocialPlugin.SNS.FACEBOOK, FederationPlugin.Service.Storage, OnFederationResult);
        }

        GUILayout.BeginHorizontal();
        UI.DrawLabel("AddCredentials: ");
        if (Button("Facebook"))
        {
            FederationPlugin.AddCredentials(FederationMenuData.account, string.Empty, string.Empty, FederationPlugin.Credential.Facebook, OnFederationResult);
        }
        if (Button("GL Live"))
        {
            FederationPlugin.AddCredentials(FederationMenuData.account, string.Empty, string.Empty, FederationPlugin.Credential.LanvoNo, OnFederationResult);
        }
        GUILayout.EndHorizontal();

        if (Button("AuthorizeWithFriend"))
        {
            FederationPlugin.AuthorizeWithFriend(SocialPlugin.SNS.FACEBOOK, FederationPlugin.Service.Storage, CheatMenu.OnlineMenuData.friendUID, SocialPlugin.SNS.FACEBOOK, OnFederationResult);
        }

        if (Button("DeleteAllMessages"))
        {
            FederationPlugin.DeleteAllMessages(OnFederationResult);
        }

        if (Button("SendGift"))
        {
            // Sends a SmallConfidenceDrink gift on FACEBOOK to the last fetched uid. The next
            // button sends the same gift to the player's own FACEBOOK UID.
            GiftManager.Instance.SendGift(SocialPlugin.SNS.FACEBOOK, CheatMenu.OnlineMenuData.uid, GiftManager.GiftType.SmallConfidenceDrink, null, false);
        }

        if (Button("SendGift (to self)"))
        {
            GiftManager.Instance.SendGift(SocialPlugin.SNS.FACEBOOK, SocialPlugin.SNS_GetUID(SocialPlugin.SNS.FACEBOOK), GiftManager.GiftType.SmallConfidenceDrink, null, false);
        }

        if (Button("GetMessages"))
        {
            FederationPlugin.GetMessages(OnFederationResult);
        }

        if (Button("GetMessagesSecure"))
        {
            FederationPlugin.GetMessagesSecure(OnFederationResult);
        }

        if (Button("GetNumGifts"))
        {
            // The count sets the upper end of the gift index slider below.
            FederationMenuData.numGifts = FederationPlugin.GetNumGifts();
        }
        if (Button("GetNumGiftsSecure"))
        {
            FederationMenuData.numGifts = FederationPlugin.GetNumGiftsSecure();
        }

        GUILayout.BeginHorizontal();
        if (Button("GetGift " + FederationMenuData.giftIndex))
        {
            FederationMenuData.gift = FederationPlugin.GetGift(FederationMenuData.giftIndex);
        }
        if (Button("DeleteGift " + FederationMenuData.giftIndex))
        {
            FederationPlugin.DeleteGift(FederationMenuData.giftIndex, OnFederationResult);
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Space(Screen.width * 0.1f);
        // The float is truncated to a whole index.
        FederationMenuData.giftIndex = (uint)GUILayout.HorizontalSlider(FederationMenuData.giftIndex, 0, FederationMenuData.numGifts);
        GUILayout.EndHorizontal();

        UI.DrawLabel("Data: Num Gifts: " + FederationMenuData.numGifts);
        UI.DrawLabel("Data: UID: " + CheatMenu.OnlineMenuData.uid);
        if (FederationMenuData.gift != null)
        {
            UI.DrawLabel("Data: Gift - id: " + FederationMenuData.gift.id + " from: " + FederationMenuData.gift.from + " fromUID: " + FederationMenuData.gift.fromUID +
                " name: " + FederationMenuData.gift.name + " value: " + FederationMenuData.gift.value + " message: " + FederationMenuData.gift.message +
                " isExternal: " + FederationMenuData.gift.isExternal);
        }
        else
        {
            UI.DrawLabel("Data: Gift: NULL");
        }

        TextField("pn_body", ref FederationMenuData.pn_body);
        TextField("pn_action_loc_key", ref FederationMenuData.pn_action_loc_key);
        TextField("pn_loc_key", ref FederationMenuData.pn_loc_key);
        TextField("pn_loc_args", ref FederationMenuData.pn_loc_args);
        TextField("pn_badge", ref FederationMenuData.pn_badge);

        // Drawn only when a push plugin instance exists. A click registers the device token and
        // locale, but only when the token is not empty.
        if (PushNotificationPlugin.Instance != null && Button("RegisterApnsEndPoint " + PushNotificationPlugin.Instance.registeredDevice))
        {
            if (string.IsNullOrEmpty(PushNotificationPlugin.Instance.registeredDevice) == false)
            {
                FederationPlugin.RegisterApnsEndpoint(PushNotificationPlugin.Instance.registeredDevice, PushNotificationPlugin.Instance.registeredLocale, OnFederationResult);
            }
        }

        if (Button("SendApnsMessage"))
        {
            // Sends to the last fetched uid, with the player's FACEBOOK name, the plugin's default
            // sound, and the five edited fields.
            FederationPlugin.SendApnsMessage(SocialPlugin.SNS.FACEBOOK, CheatMenu.OnlineMenuData.uid, SocialPlugin.SNS_GetName(SocialPlugin.SNS.FACEBOOK),
                FederationMenuData.pn_body, PushNotificationPlugin.GetDefaultSound(),
                FederationMenuData.pn_action_loc_key, FederationMenuData.pn_loc_key, FederationMenuData.pn_loc_args,
                FederationMenuData.pn_badge, OnFederationResult);
        }

        TextField("leaderboard", ref FederationMenuData.leaderboard);
        TextField("displayName", ref FederationMenuData.displayName);
        TextField("entryName", ref FederationMenuData.entryName);
        TextField("credentials", ref FederationMenuData.credentials);
        Slider("leaderboard offset", ref FederationMenuData.leaderboardOffset, 0, 10);
        Slider("leaderboard limit", ref FederationMenuData.leaderboardLimit, 1, 10);
        GUILayout.BeginHorizontal();
        if (Button("GetLeaderboard (All)"))
        {
            // "All" uses the slider offset and limit. "Entry" asks for one row of entryName, and
            // "Me" asks for one row with an empty entry name.
            FederationPlugin.GetLeaderboard(FederationMenuData.leaderboard, string.Empty, FederationMenuData.leaderboardOffset, FederationMenuData.leaderboardLimit, OnFederationResult);
        }
        if (Button("GetLeaderboard (Entry)"))
        {
            FederationPlugin.GetLeaderboard(FederationMenuData.leaderboard, FederationMenuData.entryName, 0, 1, OnFederationResult);
        }
        if (Button("GetLeaderboard (Me)"))
        {
            FederationPlugin.GetLeaderboard(FederationMenuData.leaderboard, string.Empty, 0, 1, OnFederationResult);
        }
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        if (Button("PutLeaderboard (Me)"))
        {
            // Both buttons put a score of 0 with unconditional replace. "Me" passes an empty entry
            // and empty credentials. "Entry" passes entryName and the credentials, with custom
            // data naming the entry.
            FederationPlugin.PutLeaderboard(FederationMenuData.leaderboard, FederationMenuData.displayName, 0, FederationPlugin.REPLACE_SCORE_CONDITION.REPLACE_SCORE_UNCONDITIONALLY, "custom data (me)", string.Empty, string.Empty, OnFederationResult);
        }
        if (Button("PutLeaderboard (Entry)"))
        {
            FederationPlugin.PutLeaderboard(FederationMenuData.leaderboard, FederationMenuData.displayName, 0, FederationPlugin.REPLACE_SCORE_CONDITION.REPLACE_SCORE_UNCONDITIONALLY,
                string.Format("custom data ({0})", FederationMenuData.entryName), FederationMenuData.entryName, FederationMenuData.credentials, OnFederationResult);
        }
        GUILayout.EndHorizontal();
        if (Button("ClearLeaderboard"))
        {
            FederationPlugin.ClearLeaderboard(FederationMenuData.leaderboard, OnFederationResult);
        }

        GUILayout.BeginHorizontal();
        UI.DrawLabel("Verbosity " + FederationPlugin.verbosity.ToString());
        var verbosities = Enum.GetValues(typeof(FederationPlugin.Verbosity));
        foreach (FederationPlugin.Verbosity v in verbosities)
        {
            if (Button(v.ToString()))
            {
                FederationPlugin.verbosity = v;
            }
        }
        GUILayout.EndHorizontal();
    }

    private void OnFacebookMenu()
    {
        // FACEBOOK page. It has the shared social controls, a toggle of FacebookNetwork's enabled
        // flag (which in Unity decides whether its Update runs), and a like-application call.
        OnSocialMenu(SocialPlugin.SNS.FACEBOOK);

        FacebookNetwork fbNetwork = FacebookNetwork.Instance;
        if (fbNetwork != null)
        {
            fbNetwork.enabled = GUILayout.Toggle(fbNetwork.enabled, "Update FacebookNetwork");
        }

        if (Button("SNS_FacebookLikeApplication"))
        {
            SocialPlugin.SNS_FacebookLikeApplication();
        }
    }

    private void OnSocialResult(SocialPlugin.RequestResult result)
    {
        // Logs the ID, success flag and error code of a social request.
        Debug.Log("OnSocialRequestResult: id: " + result.id + " succeeded: " + result.succeeded + " errorCode: " + result.errorCode);
    }

    private void OnSocialMenu(SocialPlugin.SNS sns)
    {
        // Shared page body for one network, used by the email, SMS, FACEBOOK and LanvoNo pages.
        // Stored results go into OnlineMenuData, which all these pages share, so a UID fetched on
        // one page is used by the others.
        if (Button("SNS_Login"))
        {
            SocialPlugin.SNS_Login(sns);
        }

        if (Button("SNS_Logout"))
        {
            SocialPlugin.SNS_Logout(sns);
        }

        if (Button("SNS_IsLoggedIn"))
        {
            SocialPlugin.SNS_IsLoggedIn(sns);
        }

        if (Button("SNS_IsSnsSupported"))
        {
            SocialPlugin.SNS_IsSnsSupported(sns);
        }

        if (Button("SNS_RequestUID"))
        {
            SocialPlugin.SNS_RequestUID(sns);
        }

        if (Button("SNS_RequestName"))
        {
            SocialPlugin.SNS_RequestName(sns);
        }

        if (Button("SNS_RequestFriends"))
        {
            SocialPlugin.SNS_RequestFriends(sns);
        }

        if (Button("SNS_IsRequestFriendsComplete"))
        {
            bool succeeded = false;
            bool complete = false;

            SocialPlugin.SNS_IsRequestFriendsComplete(sns, ref succeeded, ref complete);
        }

        if (Button("SNS_GetNumFriends"))
        {
            CheatMenu.OnlineMenuData.numFriends = SocialPlugin.SNS_GetNumFriends(sns, CheatMenu.OnlineMenuData.inGameFriends);
        }

        if (Button("SNS_GetUID"))
        {
            // Stores the player's own UID as the target of later calls.
            CheatMenu.OnlineMenuData.uid = SocialPlugin.SNS_GetUID(sns);
        }

        GUILayout.BeginHorizontal();
        UI.DrawLabel("Friend Index: " + CheatMenu.OnlineMenuData.friendIndex);
        GUILayout.Space(Screen.width * 0.1f);
        // Ranges from 0 to numFriends, with the float truncated to a whole index.
        CheatMenu.OnlineMenuData.friendIndex = (uint)GUILayout.HorizontalSlider(CheatMenu.OnlineMenuData.friendIndex, 0, CheatMenu.OnlineMenuData.numFriends);
        GUILayout.EndHorizontal();

        if (Button("SNS_GetFriendUID"))
        {
            // The friend's UID becomes both the target uid and the friendUID used by the
            // federation page.
            CheatMenu.OnlineMenuData.uid = SocialPlugin.SNS_GetFriendUID(sns, CheatMenu.OnlineMenuData.friendIndex, CheatMenu.OnlineMenuData.inGameFriends);
            CheatMenu.OnlineMenuData.friendUID = CheatMenu.OnlineMenuData.uid;
        }

        if (Button("SNS_RequestFriendAvatars"))
        {
            SocialPlugin.SNS_RequestFriendAvatars(sns);
        }

        if (Button("SNS_RequestAvatar"))
        {
            SocialPlugin.SNS_RequestAvatar(sns, CheatMenu.OnlineMenuData.uid);
        }

        if (Button("SNS_PostMessageToWall"))
        {
            // The post and message buttons append a timestamp in day/month/year
            // hours:minutes:seconds form. Posts made a second or more apart therefore carry
            // different text.
            SocialPlugin.SNS_PostMessageToWall(sns, CheatMenu.OnlineMenuData.postMsg + " with dialog " + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"),
                CheatMenu.OnlineMenuData.postLink, CheatMenu.OnlineMenuData.postTitle,
                CheatMenu.OnlineMenuData.postPictureUrl, CheatMenu.OnlineMenuData.postDescription,
                CheatMenu.OnlineMenuData.actionLabel, CheatMenu.OnlineMenuData.gameName, null);
        }

        if (Button("SNS_PostMessageToWallWithoutDialog"))
        {
            SocialPlugin.SNS_PostMessageToWallWithoutDialog(sns, CheatMenu.OnlineMenuData.postMsg + " no dialog " + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"),
                CheatMenu.OnlineMenuData.postLink, CheatMenu.OnlineMenuData.postTitle,
                CheatMenu.OnlineMenuData.postPictureUrl, CheatMenu.OnlineMenuData.postDescription);
        }

        if (Button("SNS_PostMessageToFriendsWall"))
        {
            SocialPlugin.SNS_PostMessageToFriendsWall(sns, CheatMenu.OnlineMenuData.uid, CheatMenu.OnlineMenuData.postMsg + " friend wall " + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"),
                CheatMenu.OnlineMenuData.postLink, CheatMenu.OnlineMenuData.postTitle,
                CheatMenu.OnlineMenuData.postPictureUrl, CheatMenu.OnlineMenuData.postDescription);
        }

        if (Button("SNS_SendGameRequestToFriend"))
        {
            SocialPlugin.SNS_SendGameRequestToFriend(sns, CheatMenu.OnlineMenuData.uid, CheatMenu.OnlineMenuData.postMsg + " game request " + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"));
        }

        if (Button("SNS_SendMessageTo"))
        {
            SocialPlugin.SNS_SendMessageTo(sns, "Send Msg: " + CheatMenu.OnlineMenuData.postMsg + " " + CheatMenu.OnlineMenuData.postLink + " " + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"),
                CheatMenu.OnlineMenuData.uid, CheatMenu.OnlineMenuData.postTitle, true);
        }

        UI.DrawLabel("Data: Num Friends: " + CheatMenu.OnlineMenuData.numFriends);
        UI.DrawLabel("Data: UID: " + CheatMenu.OnlineMenuData.uid);
        UI.DrawLabel("Data: Username: " + CheatMenu.OnlineMenuData.userName);
        UI.DrawLabel("Data: Password: " + CheatMenu.OnlineMenuData.password);

        CheatMenu.OnlineMenuData.inGameFriends = GUILayout.Toggle(CheatMenu.OnlineMenuData.inGameFriends, "Parameter: In Game");

        if (Button("SNS_HasUserDataAvatar"))
        {
            bool isData = false;
            // Writes the needed buffer size into OnlineMenuData.bufferSize, which
            // SNS_GetUserDataAvatar then reads, so run this first.
            SocialPlugin.SNS_HasUserDataAvatar(sns, CheatMenu.OnlineMenuData.uid, ref CheatMenu.OnlineMenuData.bufferSize, ref isData);
        }

        if (Button("SNS_GetUserDataAvatar"))
        {
            byte[] buffer = null;
            SocialPlugin.SNS_GetUserDataAvatar(sns, CheatMenu.OnlineMenuData.uid, ref buffer, CheatMenu.OnlineMenuData.bufferSize);
            Debug.Log("Got Avatar Data: " + buffer.Length);
        }

        if (Button("SNS_GetName"))
        {
            CheatMenu.OnlineMenuData.name = SocialPlugin.SNS_GetName(sns);
        }

        if (Button("SNS_GetUserName"))
        {
            CheatMenu.OnlineMenuData.userName = SocialPlugin.SNS_GetUserName(sns, CheatMenu.OnlineMenuData.uid);
        }

        // The fake friend controls appear only when the network has a SocialNetwork object. The
        // count slider runs from 0 to 200, and its value also feeds Use Test Social Network.
        SocialNetwork network = SocialNetwork.GetNetwork(sns);
        if (network != null)
        {
            GUILayout.BeginHorizontal();
            if (Button("Set Num Fake Friends " + CheatMenu.OnlineMenuData.numFakeFriends))
            {
                network.CreateFakeFriends(CheatMenu.OnlineMenuData.numFakeFriends);
                ExitMenu();
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Space(Screen.width * 0.1f);
            CheatMenu.OnlineMenuData.numFakeFriends = (int)GUILayout.HorizontalSlider(CheatMenu.OnlineMenuData.numFakeFriends, 0, 200);
            GUILayout.EndHorizontal();
        }

        if (Button("Use Test Social Network"))
        {
            SocialUI socialUI = SocialUI.Instance;
            if (socialUI)
            {
                socialUI.UseTestSocialNetwork(CheatMenu.OnlineMenuData.numFakeFriends);
                ExitMenu();
            }
        }

        if (Button("SNS_RequestServerTime"))
        {
            SocialPlugin.SNS_RequestServerTime(OnSocialResult);
        }

        if (Button("SNS_GetServerTime"))
        {
            SocialPlugin.SNS_GetServerTime();
        }

        if (Button("Test busy indicator"))
        {
            // The busy indicator is pushed, and its removal is scheduled on CoroutineManager
            // rather than on this component. The five-second wait therefore survives ExitMenu
            // destroying the menu right after.
            CoroutineManager.Add(EndBusyIndicator(FullScreenBusyIndicator.Push(true), 5.0f));
            ExitMenu();
        }

        GUILayout.BeginHorizontal();
        UI.DrawLabel("Verbosity " + SocialPlugin.verbosity.ToString());
        var verbosities = Enum.GetValues(typeof(SocialPlugin.Verbosity));
        foreach (SocialPlugin.Verbosity v in verbosities)
        {
            if (Button(v.ToString()))
            {
                SocialPlugin.verbosity = v;
            }
        }
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Waits waitTime seconds, then ends the indicator if Push returned one.
    /// </summary>
    private IEnumerator EndBusyIndicator(FullScreenBusyIndicator busyIndicator, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        if (busyIndicator != null)
        {
            busyIndicator.End();
        }
    }

    private void OnLanvoNoMenu()
    {
        // LanvoNo page. It has the shared social controls, a toggle of LanvoNoNetwork's enabled
        // flag, and calls into its UI and user info.
        OnSocialMenu(SocialPlugin.SNS.LANVONO);

        LanvoNoNetwork lanvoNoNetwork = LanvoNoNetwork.Instance;
        if (lanvoNoNetwork != null)
        {
            lanvoNoNetwork.enabled = GUILayout.Toggle(lanvoNoNetwork.enabled, "Update LanvoNoNetwork");
        }

        if (Button("SNS_StartLanvoNoUI"))
        {
            LanvoNoNetwork.StartLanvoNoUI();
        }

        if (Button("SNS_LanvoNo_GotoCreateAccount"))
        {
            LanvoNoNetwork.LanvoNoUI_GotoCreateAccount();
        }

        if (Button("SNS_LanvoNo_GotoRecoverPassword"))
        {
            LanvoNoNetwork.LanvoNoUI_GotoRecoverPassword();
        }

        if (Button("SNS_LanvoNo_PostOnMyWall"))
        {
            SocialPlugin.SNS_LanvoNo_PostOnMyWall(CheatMenu.OnlineMenuData.postMsg + " " + CheatMenu.OnlineMenuData.postLink + " " + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"));
        }

        if (Button("SNS_LanvoNo_GetUsername"))
        {
            // The username and password read here are shown by the shared page's labels.
            // SaveUserInfo passes them back, with false as its first argument.
            CheatMenu.OnlineMenuData.userName = SocialPlugin.SNS_LanvoNo_GetUsername();
        }

        if (Button("SNS_LanvoNo_GetPassword"))
        {
            CheatMenu.OnlineMenuData.password = SocialPlugin.SNS_LanvoNo_GetPassword();
        }

        if (Button("SNS_LanvoNo_SaveUserInfo"))
        {
            SocialPlugin.SNS_LanvoNo_SaveUserInfo(false, CheatMenu.OnlineMenuData.userName, CheatMenu.OnlineMenuData.password);
        }

        if (Button("SNS_GotAchievement"))
        {
            SocialPlugin.SNS_GotAchievement(0, OnSocialResult);
        }
    }

    private void OnContestMenu()
    {
        // Contest page. It holds buttons that open contest UIs and close the menu, debug flags,
        // and state and actions for the entered contest, voting contest and faceoff. A
        // dummy-dressing cycle over contest NPCs and leaderboard queries follow. Everything below
        // the UI row requires ContestManager.
        GUILayout.BeginHorizontal();
        UI.DrawLabel("Show UI:");
        if (Button("Enter Contest"))
        {
            EnterContestUI.Display();
            ExitMenu();
        }
        if (Button("Contest Status"))
        {
            ContestStatusUI.Display();
            ExitMenu();
        }
        if (Button("Judge"))
        {
            JudgeUI.Load();
            ExitMenu();
        }
        if (Button("Leaderboard"))
        {
            LeaderboardUI.Display();
            ExitMenu();
        }
        if (Button("Judge Reward"))
        {
            // Opens the judge reward with the manager's judgeCoinsReward and a null second
            // argument.
            JudgeRewardUI.Display(ContestManager.Instance.judgeCoinsReward, null);
            ExitMenu();
        }
        GUILayout.EndHorizontal();

        if (ContestManager.Instance != null)
        {
            // These toggles are bound straight to ContestManager's static flags.
            ContestManager.sUseDebugContest = GUILayout.Toggle(ContestManager.sUseDebugContest, "Use Debug Contest");
            ContestManager.sShowBusyIndicators = GUILayout.Toggle(ContestManager.sShowBusyIndicators, "Show Busy Indicators");

            if (ContestManager.Instance.enteredContest != null)
            {
                UI.DrawLabel("Entered Contest State: " + ContestManager.Instance.enteredContest.state.ToString());
                if (Button("Enter"))
                {
                    ContestManager.Instance.enteredContest.Enter();
                }
                if (Button("Exit (Note: leaderboard entry is NOT deleted)"))
                {
                    ContestManager.Instance.enteredContest.Exit();
                }
                if (Button("Debug Clear Leaderboard (for all users)"))
                {
                    ContestManager.Instance.DebugClearLeaderboard();
                }
                if (Button("Debug Reset Contest Voting"))
                {
                    ContestManager.Instance.DebugResetVotingContest();
                }
            }

            if (ContestManager.Instance.votingContest != null)
            {
                UI.DrawLabel("Voting Contest State: " + ContestManager.Instance.votingContest.state.ToString());
                GUILayout.BeginHorizontal();
                if (Button("Check"))
                {
                    ContestManager.Instance.votingContest.Check();
                }
                GUILayout.EndHorizontal();

                if (Button("Debug Clear Leaderboard"))
                {
                    ContestManager.Instance.DebugClearLeaderboard();
                }
            }

            if (ContestManager.Instance.faceoff != null)
            {
                UI.DrawLabel("Faceoff State: " + ContestManager.Instance.faceoff.state.ToString());
                GUILayout.BeginHorizontal();
                if (Button("Select Contestants"))
                {
                    ContestManager.Instance.faceoff.SelectContestants();
                }
                if (Button("Vote left"))
                {
                    ContestManager.Instance.faceoff.Vote(true);
                }
                if (Button("Vote right"))
                {
                    ContestManager.Instance.faceoff.Vote(false);
                }
                GUILayout.EndHorizontal();
            }

            // The slider covers every valid NPC index, from 0 to Length - 1.
            Slider("Contest NPC Index", ref ContestMenuData.contestNPCIndex, 0, ContestNPCs.Instance.npcs.Length - 1);

            if (DummyNPC.Instance != null && ContestMenuData.contestNPCIndex >= 0 && ContestMenuData.contestNPCIndex < ContestNPCs.Instance.npcs.Length)
            {
                ContestNPC cnpc = ContestNPCs.Instance.npcs[ContestMenuData.contestNPCIndex];
                if (cnpc != null && Button("Dress Dummy with next contest NPC: " + cnpc.name))
                {
                    DummyNPC.Instance.DressDummy(cnpc.clothing);
                    // After dressing, the index advances and wraps: with five NPCs, index 4 goes
                    // to 5 and then back to 0.
                    ContestMenuData.contestNPCIndex = (ContestMenuData.contestNPCIndex + 1);
                    if (ContestMenuData.contestNPCIndex >= ContestNPCs.Instance.npcs.Length)
                    {
                        ContestMenuData.contestNPCIndex = 0;
                    }
                }
            }

            if (Button("Reset Leaderboards"))
            {
                ContestManager.Instance.ResetLeardboards(5);
            }

            // The query buttons appear only when all three leaderboards exist, and each query is
            // sent with a null result callback.
            if (ContestManager.Instance.leaderboardAll != null && ContestManager.Instance.leaderboardMe != null && ContestManager.Instance.leaderboardFriends != null)
            {
                GUILayout.BeginHorizontal();
                if (Button("Query All"))
                {
                    ContestManager.Instance.leaderboardAll.Query((LeaderboardManager.Leaderboard.OnQueryResult)null);
                }
                if (Button("Query Me"))
                {
                    ContestManager.Instance.leaderboardMe.Query((LeaderboardManager.Leaderboard.OnQueryResult)null);
                }
                if (Button("Query Friends"))
                {
                    ContestManager.Instance.leaderboardFriends.Query((LeaderboardManager.Leaderboard.OnQueryResult)null);
                }
                GUILayout.EndHorizontal();
            }
        }
    }

    private void OnSocialGiftMenu()
    {
        // Gift pop-up page. Sliders set the number of givers and each reward amount, and buttons
        // show the gift pop-up in its internal or external form, then close the menu.
        GUILayout.BeginHorizontal();
        UI.DrawLabel("Num Givers: " + SocialGiftMenuData.numGivers);
        GUILayout.Space(Screen.width * 0.1f);
        // Givers range 0..10, coins 0..999, and confidence, energy and diamonds 0..20. Each float
        // is truncated to a whole count.
        SocialGiftMenuData.numGivers = (uint)GUILayout.HorizontalSlider(SocialGiftMenuData.numGivers, 0, 10);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        UI.DrawLabel("Num Coins: " + SocialGiftMenuData.numCoins);
        GUILayout.Space(Screen.width * 0.1f);
        SocialGiftMenuData.numCoins = (uint)GUILayout.HorizontalSlider(SocialGiftMenuData.numCoins, 0, 999);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        UI.DrawLabel("Num Confidence: " + SocialGiftMenuData.numConfidence);
        GUILayout.Space(Screen.width * 0.1f);
        SocialGiftMenuData.numConfidence = (uint)GUILayout.HorizontalSlider(SocialGiftMenuData.numConfidence, 0, 20);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        UI.DrawLabel("Num Energy: " + SocialGiftMenuData.numEnergy);
        GUILayout.Space(Screen.width * 0.1f);
        SocialGiftMenuData.numEnergy = (uint)GUILayout.HorizontalSlider(SocialGiftMenuData.numEnergy, 0, 20);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        UI.DrawLabel("Num Diamonds: " + SocialGiftMenuData.numDiamonds);
        GUILayout.Space(Screen.width * 0.1f);
        SocialGiftMenuData.numDiamonds = (uint)GUILayout.HorizontalSlider(SocialGiftMenuData.numDiamonds, 0, 20);
        GUILayout.EndHorizontal();

        if (Button("Display Internal Pop Up"))
        {
            List<string> givers = new List<string>();
            // Builds the names "Giver 0" to "Giver n-1", and the same list is passed for both list
            // arguments.
            for (int i = 0; i < SocialGiftMenuData.numGivers; ++i) givers.Add("Giver " + i);
            SocialGiftUI.DisplayGifts(SocialPlugin.SNS.FACEBOOK, false, "Ignore", givers, givers, SocialGiftMenuData.numCoins, SocialGiftMenuData.numConfidence, SocialGiftMenuData.numEnergy, SocialGiftMenuData.numDiamonds);
            givers.Clear();
            ExitMenu();
        }

        if (Button("Display External Pop Up"))
        {
            List<string> givers = new List<string>();
            for (int i = 0; i < SocialGiftMenuData.numGivers; ++i) givers.Add("Giver " + i);
            // Differs from the internal pop-up only by passing true and "External Message".
            SocialGiftUI.DisplayGifts(SocialPlugin.SNS.FACEBOOK, true, "External Message", givers, givers, SocialGiftMenuData.numCoins, SocialGiftMenuData.numConfidence, SocialGiftMenuData.numEnergy, SocialGiftMenuData.numDiamonds);
            givers.Clear();
            ExitMenu();
        }
    }

    void UnlockAllClothes()
    {
        // Unlocks every item in the database for the player, and returns without effect if either
        // singleton is missing.
        if (Database.Instance == null || PlayerClothes.Instance == null)
        {
            return;
        }

        foreach (Item item in Database.Instance.items)
        {
            PlayerClothes.Instance.Unlock(item.itemID);
        }         
    }

    private void PushMenu(OnMenuCallback onMenuCallback)
    {
        // The pushed page is drawn from the next GUI pass on. Pushing the same page twice stacks
        // it twice.
        mMenuCallbacks.Add(onMenuCallback);
    }

    private void PopMenu()
    {
        // Drops the top page, and does nothing on an empty stack. Once the stack is empty, OnGUI
        // closes the menu.
        if (mMenuCallbacks.Count > 0)
        {
            mMenuCallbacks.RemoveAt(mMenuCallbacks.Count - 1);
        }
    }

    private void ExitMenu()
    {
        // Closes the menu: removes the collider and UIButton added in Start, then destroys this
        // component. Unity's Destroy takes effect at the end of the frame, so the current OnGUI
        // pass finishes drawing. The page stack goes with the component, while the static menu
        // data stays.
        if (mSpriteForCollision)
        {
            Destroy(mSpriteForCollision);
            mSpriteForCollision = null;
        }

        if (mBoxCollider)
        {
            Destroy(mBoxCollider);
            mBoxCollider = null;
        }

        Destroy(this);
    }
}
