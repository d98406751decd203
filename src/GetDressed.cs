/*
 * Shows a social event's rewards and entry requirements in a popup and compares them with the
 * player's style scores, follower count and boyfriend job. It then sends the player on to the
 * party, the closet, the shop, the boyfriend collection or the social screen. DisplayEvent stores
 * the event and fills the texts before Push. Show activates the root, dresses the host NPC and
 * calls UpdateStats, which runs three requirement checks that share the mPlayer* flags and then
 * picks the buttons, messages and analytics. Choosing to get dressed sets flags and loads the
 * Customization level, and Update calls DisplayEvent again once a later level is ready; during the
 * tutorial a sparkle and an arrow move between the get-dressed and go-to-party buttons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GetDressed : PopUp
{
    /// <summary>
    /// Colour choice for ColorButton: Grey darkens a widget to 0.2 on each colour channel, and
    /// Normal sets it to white.
    /// </summary>
    public enum ButtonColor
    {
        Normal = 0,
        Grey
    }
    
    /// <summary>
    /// Activated in Show and deactivated in Hide; when it is unassigned, both leave the popup's
    /// objects as they are.
    /// </summary>
    public GameObject root;
    
    // Reward
    public SpriteText xpReward;
    public SpriteText coinsReward;
    
    public SpriteText bannerText;
    public SpriteText objectiveText;
    
    // Style
    public GameObject requiredFollowers;
    public UISprite requiredCasualStyle;
    public UISprite requiredFormalStyle;
    public UISprite requiredNightlifeStyle;
    public GameObject requiredJobRoot;
    
    /// <summary>
    /// Receives the event's style threshold as plain digits.
    /// </summary>
    public SpriteText txtRequiredStyle;
    
    public GameObject playerFollowers;
    public UISprite playerCasualStyle;
    public UISprite playerFormalStyle;
    public UISprite playerNightlifeStyle;
    public GameObject playerJobRoot;
    
    /// <summary>
    /// Receives the player's style summed over the event's categories, prefixed with a colour tag
    /// that depends on whether the threshold was reached.
    /// </summary>
    public SpriteText txtPlayerStyle;
    
    /// <summary>
    /// UpdateStats leaves exactly one of btnGoToParty and btnNotEnough active, and only when both
    /// fields are assigned.
    /// </summary>
    public GameObject btnGoToParty;
    public GameObject btnNotEnough;
    /// <summary>
    /// Text chosen by UpdateStats: a missing boyfriend job takes precedence over followers, and
    /// followers take precedence over style.
    /// </summary>
    public SpriteText txtNotEnough;
    public GameObject btnGetDressed;
    
    /// <summary>
    /// Hidden in Show at the AddBattleEvent tutorial stage unless the tutorial clothing item is
    /// equipped.
    /// </summary>
    public GameObject rewardRoot;
    
    // NPC location
    public Transform npcLocation;
    
    /// <summary>
    /// Shown when the event has no host clothes, hidden when the dummy NPC is dressed as the host,
    /// and hidden again by Hide.
    /// </summary>
    public UISprite louise;
    
    // Tutorial
    public GameObject tutorialPrefab;
    /// <summary>
    /// Tutorial message created from tutorialPrefab; it is destroyed when the player leaves through
    /// Get Dressed or Back while the stage is still AddBattleEvent.
    /// </summary>
    private GameObject mTutorial;
    /// <summary>
    /// Set once the message is created and never cleared, so the message appears at most once for
    /// this popup instance.
    /// </summary>
    private bool mTutorialShowed;
    
    /// <summary>
    /// Tutorial arrow. CreateArrow and the UpdateStats branches copy mArrowPos, as last computed by
    /// SetArrowPositionBasedOnBtn, into its world position.
    /// </summary>
    private GameObject mArrow;
    private Vector3 mArrowPos = Vector3.zero;
    
    /// <summary>
    /// Object the tutorial sparkle is parented to. UpdateStats looks the sparkle up here before
    /// moving it to another button, so this field must follow every reparenting.
    /// </summary>
    private GameObject mCurrentSparkleParent;
    
    // Event creation
    public UIButtonColor getDressedButtonColor;
    
    /// <summary>
    /// True from Show until the next Hide, telling Hide to undo the host NPC set-up.
    /// </summary>
    private bool mMovedEventHost;
    /// <summary>
    /// Result of the last UpdateStats pass: UpdateStats sets it true first, and the three checks
    /// may clear it.
    /// </summary>
    private bool mPlayerMeetsRequirements;
    
    /// <summary>
    /// Event on display; only DisplayEvent sets it, and the checks and click handlers read it.
    /// </summary>
    private EventsManager.SocialEvent mCurrentEvent;
    
    /// <summary>
    /// Flags for coming back from the closet. PlayerDressingUp sets mGettingDressed and mRePushMe,
    /// OnAboutToLoadLevel sets mPlayerVisitedCloset, and Update needs all three before it calls
    /// DisplayEvent again.
    /// </summary>
    private bool mGettingDressed;
    private bool mPlayerVisitedCloset;
    private bool mRePushMe;
    
    #region Singleton
    private static GetDressed sInstance = null;
    /// <summary>
    /// Created on first access from the GUI/GetDressed resource, renamed, parented under
    /// PlayerUI/EZScreenCenter and hidden. If the resource fails to load, the getter returns null
    /// and tries again on the next access.
    /// </summary>
    public static GetDressed Instance
    {
        get
        {
            if (sInstance == null)
            {
                GameObject go = Instantiate(Resources.Load("GUI/GetDressed")) as GameObject;
                
                if (go != null)
                {
                    sInstance = go.GetComponent<GetDressed>();
                    go.name = "GetDressed";
                    Tools.ChangeParent(go, GameObject.Find("PlayerUI/EZScreenCenter"), true);
                    // Hidden straight after creation, so the popup stays inactive until Show.
                    sInstance.Hide();
                }
            }
                
            return sInstance;
        }
    }
    #endregion
    
    #region PopUp implementation
    public override bool stopBGM
    {
        get
        {
            return true;
        }
    }
    #endregion
    
    /// <summary>
    /// True from PlayerDressingUp until Update shows the event again after the closet visit.
    /// </summary>
    public bool PlayerGettingDressed()
    {
        return mGettingDressed;
    }
    
    public EventsManager.SocialEvent CurrentEvent()
    {
        return mCurrentEvent;
    }
    
    /// <summary>
    /// Polls every frame for the return from the closet. The current level must no longer be
    /// Customization, the closet must have been visited, both dressing flags must be set and the
    /// loading screen must report Ready. The flags are cleared even when mCurrentEvent is null, so
    /// the block runs once per trip.
    /// </summary>
    private void Update()
    {
        // Show the event again once the player is back from the closet
        if (LoadingScreen.currentLevel != "Customization" && mPlayerVisitedCloset && mGettingDressed && mRePushMe &&
                LoadingScreen.Instance && LoadingScreen.Instance.stage == LoadingScreen.Stage.Ready)
        {
            if (mCurrentEvent != null)
            {
                DisplayEvent(mCurrentEvent);
            }
            
            // Resets the flag that GoToShopListings sets, now that the event is back on screen.
            Store.arrivedFromNotEnoughStyle = false;
            mGettingDressed = false;
            mPlayerVisitedCloset = false;
        }
    }
    
    /// <summary>
    /// Reasons the player cannot attend. DisplayEvent clears the follower and boyfriend flags,
    /// UpdateStyleScores resets the style flag at the start of each pass, and UpdateFollowerScores
    /// only ever sets its flag.
    /// </summary>
    private bool mPlayerNeedsMoreStyle;
    private bool mPlayerNeedsMoreFollowers;
    private bool mPlayerNeedsRightBoyfriend;
    /// <summary>
    /// Stores the event, resets the per-event flags and fills the banner, rewards and objective
    /// before calling Push; the requirement checks run later, in Show. Each text field is optional
    /// and is skipped when unassigned.
    /// </summary>
    public void DisplayEvent(EventsManager.SocialEvent data)
    {
        // Clearing mRePushMe and mPlayerVisitedCloset here, together with the resets in Update,
        // keeps the redisplay in Update from repeating.
        mRePushMe = false;
        mPlayerVisitedCloset = false;
        mCurrentEvent = data;
        mPlayerNeedsMoreFollowers = false;
        mPlayerNeedsRightBoyfriend = false;
        
        // Banner
        if (bannerText)
        {
            bannerText.Text = data.GetLocalizedEventName();
        }
        
        // XP
        if (xpReward)
        {
            xpReward.Text = data.XP.ToString();
        }
        
        // Coins
        if (coinsReward)
        {
            coinsReward.Text = data.coins.ToString();
        }
        
        // Objective
        if (objectiveText)
        {
            // ID 999 is the event that TutorialGettingDressed builds. It gets its own objective
            // text and skips the EventsManager lookup.
            if (data.ID == 999) // tutorial event
            {
                objectiveText.Text = LocalizationText.GetText("EXTRA_TEXT_029");
            }
            else
            {
                EventsManager em = EventsManager.Instance;
                if (em)
                {
                    // Random events use a fixed description. Otherwise the story-celebrity text is
                    // used as a format string, with the host name as its only argument.
                    if (em.IsRandomEvent(data))
                    {
                        objectiveText.Text = LocalizationText.GetText("QUEST_DELIVERY_DESCRIPTION_STORYEVENT");
                    }
                    else
                    {
                        string s = LocalizationText.GetText("QUEST_DELIVERY_DESCRIPTION_STORYCELEBRITY");
                        string n = string.Format(s,data.hostName);
                        objectiveText.Text = n;
            }
                }
            }
        }
        
        Push();
    }
    
    /// <summary>
    /// Marks the closet as visited when LoadingScreen.currentLevel reads Customization at the
    /// moment this runs; Update then waits until the level is something else.
    /// </summary>
    private void OnAboutToLoadLevel()
    {
        if (LoadingScreen.currentLevel == "Customization")
        {
            mPlayerVisitedCloset = true;
        }
    }
    
    #region Unity Callbacks
    void Start()
    {
    }
    
    /// <summary>
    /// Places the arrow to the left of and below the button, using offsets scaled by the button's
    /// local scale, and 50 units lower in z. A button at (100, 50, 0) with scale (1, 1, 1) gives
    /// (15, 25, -50); with scale (2, 2, 1) it gives (-70, 0, -50). A null button leaves mArrowPos
    /// unchanged.
    /// </summary>
    private void SetArrowPositionBasedOnBtn(GameObject btn)
    {
        if (btn != null)
        {
            mArrowPos = new Vector3(btn.transform.position.x - (btn.transform.localScale.x * 85.0f),
                    btn.transform.position.y - (btn.transform.localScale.y * 25.0f),
                    btn.transform.position.z - 50.0f);
        }
    }
    
    /// <summary>
    /// Needs TutorialController for the arrow prefab and does nothing without it. The arrow is made
    /// a child of the button, so it follows the button and is destroyed with it. It is then placed
    /// at mArrowPos in world space, turned 90 degrees about z and given a 15-unit sine movement
    /// along x.
    /// </summary>
    private void CreateArrow(GameObject objToSparkle)
    {
        if (TutorialController.Instance)
        {
            mArrow = Instantiate(TutorialController.Instance.arrowPrefab) as GameObject;
            if (mArrow != null)
            {
                mArrow.transform.parent = objToSparkle.transform;
            
                SetArrowPositionBasedOnBtn(objToSparkle);
                
                // Move the arrow in place
                mArrow.transform.position = mArrowPos;
                
                mArrow.transform.rotation = Quaternion.AngleAxis (90, new Vector3 (0f, 0f, 1f));
                
                SineMovement sm = mArrow.GetComponent<SineMovement>();
                if (sm)
                {
                    sm.movement = new Vector3(15.0f, 0.0f, 0.0f);
                }
            }
        }
    }
    
    /// <summary>
    /// Up to the AddBattleEvent tutorial stage, puts a sparkle and an arrow on the get-dressed
    /// button. The tutorial branches of UpdateStats only act after mCurrentSparkleParent has been
    /// set here, because they find the sparkle through it.
    /// </summary>
    public void ShowTutorialItems()
    {
        if (PlayerStats.Instance && 
                PlayerStats.Instance.tutorialStage <= PlayerStats.TutorialStage.AddBattleEvent)
        {
            // Show sparkle + arrow on the get dressed button
            GameObject btnTobeSparkled = null;
            
            if (btnGetDressed) btnTobeSparkled = btnGetDressed;
            
            // Create sparkle on the next button to tap
            if (SparkleManager.Instance && btnTobeSparkled)
            {
                mCurrentSparkleParent = btnTobeSparkled;
                
                Vector3 btnSize = new Vector3(100, 75, 1);
                
                // The sparkle is parented to the object carrying the button's BoxCollider, and its
                // spread is half the collider size with x negated. A collider of size (200, 60)
                // gives (-100, 30, 1); without a collider the fixed 100 by 75 size above is used.
                BoxCollider bc = btnTobeSparkled.GetComponentInChildren<BoxCollider>();
                if (bc)
                {
                    // Set parent to the button info to that sparkles are in the correct x and y
                    mCurrentSparkleParent = bc.gameObject;

                    // Use the btn size for the sparkle to determine the width it should spread from the center 
                    btnSize = new Vector3(-(bc.size.x * 0.5f), bc.size.y * 0.5f, 1);
                }
                
                SparkleManager.Instance.CreateSparkleFromScratch(mCurrentSparkleParent, 
                    SparkleManager.SparklePrefab.Button, mCurrentSparkleParent.transform, 
                    new Vector3(0, 0, -5), Quaternion.AngleAxis(180.0f, Vector3.zero), btnSize);
                    
                CreateArrow(btnTobeSparkled);
            }
        }
    }
    
    /// <summary>
    /// Runs only once, only at exactly the AddBattleEvent stage and only when tutorialPrefab is
    /// assigned. It creates the message at a fixed world position, hides the message's arrows and
    /// Louise graphic, sets its text and adds a sparkle to its okay button. UpdateStats calls this
    /// on every pass that finds the requirements unmet.
    /// </summary>
    private void ShowTutorialMessage()
    {
        if (mTutorialShowed == false && tutorialPrefab &&
                PlayerStats.Instance && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.AddBattleEvent)
        {
            // Show tutorial message
            mTutorial = (GameObject) Instantiate(tutorialPrefab);
            mTutorial.transform.position = new Vector3(-128, -26, -1600);
            TutorialMessage msg = mTutorial.GetComponent<TutorialMessage>();
            
            if (msg)
            {
                // Hook message to PopOut so that its scale is fixed
                GameObject o = GameObject.Find("PopOut");
                if (o)
                {
                    o.transform.localPosition = new Vector3(0, 0, 0);
                }
                
                foreach (GameObject arr in msg.arrows)
                {
                    if (arr) arr.SetActiveRecursively(false);
                }
                
                GameObject obj = msg.louiseGraphic;
                if (obj) obj.SetActiveRecursively(false);    
                
                // Set the message of the txt
                SpriteText txt = msg.txtMessage;
                if (txt)
                {
                    // Only the text's local y changes, to -2; x and z keep their prefab values.
                    txt.gameObject.transform.localPosition = new Vector3(txt.gameObject.transform.localPosition.x, -2.0f, txt.gameObject.transform.localPosition.z);
                    txt.Text = LocalizationText.GetText("EXTRA_TEXT_026");
                }
                
                // Create a sparkle
                BoxCollider bc = msg.btnOkay.GetComponentInChildren<BoxCollider>();
    
                // Unlike ShowTutorialItems, the x half-size keeps its sign here, and the fallback
                // spread is (1, 1, 1).
                Vector3 btnSize = new Vector3(1, 1, 1);
                if (bc)
                {
                    // Use the btn size for the sparkle to determine the width it should spread from the center 
                    btnSize = new Vector3(bc.size.x * 0.5f, bc.size.y * 0.5f, 1);
                }

                SparkleManager.Instance.CreateSparkleFromScratch(bc.gameObject, 
                    SparkleManager.SparklePrefab.Button, bc.gameObject.transform,
                    new Vector3(0, 0, -5), Quaternion.AngleAxis(180.0f, Vector3.zero), btnSize);
                
                mTutorialShowed = true;
            }
        }
    }
    
    /// <summary>
    /// Reads the mCurrentEvent set by an earlier DisplayEvent. When none is set, ShowEventHost and
    /// UpdateStats leave the display unchanged.
    /// </summary>
    public override void Show()
    {
        // Set before anything else, so the next Hide undoes the host set-up even when no host was
        // shown.
        mMovedEventHost = true;
        
        // PopUp.Show()
		if (root) root.SetActiveRecursively(true);	
        
        // Tutorial
        if (PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.AddBattleEvent)
        {
            // At the AddBattleEvent stage the get-dressed button is hidden, and the rewards stay
            // hidden until the tutorial clothing item is worn.
            btnGetDressed.SetActiveRecursively(false);
            
            if (!PlayerClothes.Instance.clothing.IsEquipped(TutorialController.Instance.tutorialClothingItemID))
            {
                rewardRoot.SetActiveRecursively(false);
            }
        }
        
        // NPC
		if ((npcLocation != null)) ShowEventHost();
		
        // Update
        UpdateStats();
    }
    
    /// <summary>
    /// Undoes Show. When a host may have been moved, it hides Louise, removes the CharacterToGUI
    /// component that ShowEventHost added to the dummy NPC and returns the dummy to Idle. It then
    /// deactivates the root and destroys the tutorial arrow; the tutorial sparkle is left where it
    /// is.
    /// </summary>
    public override void Hide()
    {
        if (mMovedEventHost)
        {
            mMovedEventHost = false;
            
            if (louise) louise.enabled = false;
            
            // Make sure the dummy is animated
            if (DummyNPC.Instance != null && DummyNPC.Instance.dummyNPC != null)
            {
                CharacterToGUI c2GUI = DummyNPC.Instance.dummyNPC.GetComponent<CharacterToGUI>();
                if (c2GUI) DestroyImmediate(c2GUI);
                
                CharacterAnimation ca = DummyNPC.Instance.dummyNPC.GetComponentInChildren<CharacterAnimation>();
                if (ca != null) ca.Play(CharacterAnimation.Common.Idle);
            }
        }


        // PopUp.Hide()
		if (root) root.SetActiveRecursively(false);
        
        if (mArrow) DestroyImmediate(mArrow);
    }
    #endregion
    
    #region Update visuals
    /// <summary>
    /// Needs a current event, PlayerStats and BFManager; without any of them nothing on screen
    /// changes. Style must be checked first, because UpdateStyleScores may set
    /// mPlayerMeetsRequirements back to true while the follower and job checks only clear it.
    /// Checking style later could hide a follower or job shortfall.
    /// </summary>
    private void UpdateStats()
    {
        // Can the player complete the event?
        if (mCurrentEvent != null)
        {
            // Compare the player's stats to the event's
            PlayerStats stats = PlayerStats.Instance;
            if (stats)
            {
                BFManager bfMan = BFManager.Instance;
                if (bfMan)
                {
                    mPlayerMeetsRequirements = true;
                    
                    // Style
                    UpdateStyleScores();
                    
                    // Followers
                    UpdateFollowerScores();
                    
                    // Job requirements
                    UpdateJobRequirements();
                    
                    // Green when style is short and purple otherwise. mPlayerNeedsMoreStyle also
                    // stays true when the event names no style category, so such an event gets
                    // green.
                    if (getDressedButtonColor)
                    {
                        if (mPlayerNeedsMoreStyle)
                        {
                            getDressedButtonColor.SetColor(UIButtonColor.ColorType.Green);
                        }
                        else
                        {
                            getDressedButtonColor.SetColor(UIButtonColor.ColorType.Purple);
                        }
                    }
                    
                    // The first unmet reason, in the order boyfriend, followers, style, picks the
                    // text. When none applies, the text keeps its previous value, and a job
                    // category outside the four cases also leaves it unchanged.
                    if (txtNotEnough)
                    {
                        if (mPlayerNeedsRightBoyfriend)
                        {
                            switch (mCurrentEvent.exclusiveType)
                            {
                            case BFManager.JobCategory.Fashion:
                                txtNotEnough.Text = LocalizationText.GetText("EXTRA_TEXT_075");
                                break;
                            case BFManager.JobCategory.Media:
                                txtNotEnough.Text = LocalizationText.GetText("EXTRA_TEXT_076");
                                break;
                            case BFManager.JobCategory.Music:
                                txtNotEnough.Text = LocalizationText.GetText("EXTRA_TEXT_077");
                                break;
                            case BFManager.JobCategory.Movies:
                                txtNotEnough.Text = LocalizationText.GetText("EXTRA_TEXT_078");
                                break;
                            }
                        }
                        else if (mPlayerNeedsMoreFollowers)
                        {
                            txtNotEnough.Text = LocalizationText.GetText("EXTRA_TEXT_079");
                        }
                        else if (mPlayerNeedsMoreStyle)
                        {
                            txtNotEnough.Text = LocalizationText.GetText("LIFESTYLE_EVENT_OPTION_NOT_HOT_ENOUGH");
                        }
                    }
                    
                    if (btnGoToParty && btnNotEnough)
                    {
                        // Requirements met: the go-to-party button replaces the not-enough button,
                        // and during the tutorial the sparkle and arrow move from the get-dressed
                        // button to it.
                        if (mPlayerMeetsRequirements)
                        {
                            btnNotEnough.SetActiveRecursively(false);
                            btnGoToParty.SetActiveRecursively(true);
                            
                            // Tutorial Stuff
                            if (PlayerStats.Instance && 
                                    PlayerStats.Instance.tutorialStage <= PlayerStats.TutorialStage.AddBattleEvent)
                            {
                                SparkleManager sm = SparkleManager.Instance;
                                if (btnGetDressed && sm && mCurrentSparkleParent)
                                {
                                    // The sparkle is found under its current parent, reparented to
                                    // the go-to-party collider object when there is one, offset by
                                    // (-30, 0, -15), shown and given a fresh timer.
                                    GameObject currentSparkle = sm.FindSparkleInObject(mCurrentSparkleParent);
                                    if (currentSparkle)
                                    {
                                        mCurrentSparkleParent = btnGoToParty;
                                        
                                        BoxCollider bc = btnGoToParty.GetComponentInChildren<BoxCollider>();
                                        if (bc)
                                        {
                                            // Set parent to the button info to that sparkles are in the correct x and y
                                            mCurrentSparkleParent = bc.gameObject;
                                        }
                                        
                                        currentSparkle.transform.parent = mCurrentSparkleParent.transform;
                                        sm.MoveSparkle(currentSparkle, new Vector3(-30, 0, -15));
                                        sm.ShowSparkle(currentSparkle);
                                        sm.ResetSparkleTimer(currentSparkle);
                                    }
                                    
                                    // The arrow is moved if it exists; otherwise a new one is
                                    // created on the go-to-party button.
                                    if (mArrow != null)
                                    {
                                        SetArrowPositionBasedOnBtn(btnGoToParty);
                                        
                                        // Move the arrow in place
                                        mArrow.transform.position = mArrowPos;
                                    }
                                    else
                                    {
                                        CreateArrow(btnGoToParty);
                                    }
                                    
                                    // Deactivating the get-dressed collider's object leaves that
                                    // button without an active collider while the tutorial points
                                    // at the party button.
                                    BoxCollider getDressedBc = btnGetDressed.GetComponentInChildren<BoxCollider>();
                                    if (getDressedBc)
                                    {
                                        getDressedBc.gameObject.active = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Requirements not met: the not-enough button replaces the go-to-party
                            // button, the tutorial message may appear, and the sparkle and arrow
                            // go back to the get-dressed button.
                            btnNotEnough.SetActiveRecursively(true);
                            btnGoToParty.SetActiveRecursively(false);
                            
                            ShowTutorialMessage();
                            
                            // Tutorial Stuff
                            if (PlayerStats.Instance && PlayerStats.Instance.tutorialStage <= PlayerStats.TutorialStage.AddBattleEvent)
                            {
                                SparkleManager sm = SparkleManager.Instance;
                                if (btnGetDressed && sm && mCurrentSparkleParent)
                                {
                                    GameObject currentSparkle = sm.FindSparkleInObject(mCurrentSparkleParent);
                                    if (currentSparkle)
                                    {
                                        mCurrentSparkleParent = btnGetDressed;
                                        
                                        BoxCollider bc = btnGetDressed.GetComponentInChildren<BoxCollider>();
                                        if (bc)
                                        {
                                            // Set parent to the button info to that sparkles are in the correct x and y
                                            mCurrentSparkleParent = bc.gameObject;
                                        }
                                        
                                        currentSparkle.transform.parent = mCurrentSparkleParent.transform;
                                        // The sparkle returns with the same (0, 0, -5) offset that
                                        // ShowTutorialItems first gave it.
                                        sm.MoveSparkle(currentSparkle, new Vector3(0, 0, -5));
                                        sm.ShowSparkle(currentSparkle);
                                        sm.ResetSparkleTimer(currentSparkle);
                                        
                                        // Move the arrow to point to the get dressed button
                                        if (mArrow != null)
                                        {
                                            SetArrowPositionBasedOnBtn(btnGetDressed);
                                            
                                            // Move the arrow in place
                                            mArrow.transform.position = mArrowPos;
                                        }
                                        else
                                        {
                                            CreateArrow(btnGetDressed);
                                        }
                                    }
                                }
                            }
                            
                            // Analytics
                            PlayerClothes pc = PlayerClothes.Instance;
                            
                            int styleTypeInt = (int)mCurrentEvent.GetStyleType();
                            int eventIndex = ListManager.GetIndexByNameInList(
                                FashionistaEventTracker.Instance.listManager.lists,
                                "party_name",
                                mCurrentEvent.eventNameKey);
                            
                            FashionistaEventTracker.Instance.RegisterEvent("Not enough style Prompt", new [] {
                                (object) styleTypeInt,
                                (object) eventIndex,
                                (object) pc.clothing.casual,
                                (object) pc.clothing.nightlife,
                                (object) pc.clothing.formal});
                        }
                    }
                }
            }
        }
    }
    
    // Style
    private void UpdateStyleScores()
    {
        // Style adds up across the event's categories in the order formal, casual, nightlife, and
        // each category is judged on the running sum. Example: threshold 20, formal and nightlife
        // required, formal score 12, nightlife score 10. Formal's 12 is short, so it is greyed and
        // requirements fail; nightlife brings the sum to 22, so it stays white, the style flag
        // clears, requirements pass again and 22 is shown.
        mPlayerNeedsMoreStyle = true;
        
        Clothing c = PlayerClothes.Instance.clothing;
        // If any of the six sprites is unassigned, the whole comparison is skipped and the player
        // still counts as needing more style.
        if (requiredCasualStyle && requiredFormalStyle && requiredNightlifeStyle &&
            playerCasualStyle && playerFormalStyle && playerNightlifeStyle)
        {
            // All six sprites are hidden first and only the event's categories are shown again, so
            // categories from a previous event don't stay on screen.
            requiredCasualStyle.enabled = false;
            requiredFormalStyle.enabled = false;
            requiredNightlifeStyle.enabled = false;
            
            playerCasualStyle.enabled = false;
            playerFormalStyle.enabled = false;
            playerNightlifeStyle.enabled = false;
            
            int playerStyle = 0;
            // Formal
            if (mCurrentEvent.formal)
            {
                playerStyle += c.formal;
                
                requiredFormalStyle.enabled = true;
                playerFormalStyle.enabled = true;
                
                // A shortfall here clears mPlayerMeetsRequirements; a later category that passes
                // on the larger sum sets it again below.
                if (playerStyle < mCurrentEvent.style)
                {
                    mPlayerMeetsRequirements = false;
                    
                    ColorButton(playerFormalStyle.gameObject, ButtonColor.Grey);
                }
                else
                {
                    mPlayerNeedsMoreStyle = false;
                    ColorButton(playerFormalStyle.gameObject, ButtonColor.Normal);
                }
            }
            
            // Casual
            if (mCurrentEvent.casual)
            {
                playerStyle += c.casual;
                
                requiredCasualStyle.enabled = true;
                playerCasualStyle.enabled = true;
                
                if (playerStyle < mCurrentEvent.style)
                {
                    mPlayerMeetsRequirements = false;
                    
                    ColorButton(playerCasualStyle.gameObject, ButtonColor.Grey);
                }
                else
                {
                    mPlayerNeedsMoreStyle = false;
                    ColorButton(playerCasualStyle.gameObject, ButtonColor.Normal);
                }
            }
            
            // Nightlife
            if (mCurrentEvent.night)
            {
                playerStyle += c.nightlife;
                
                requiredNightlifeStyle.enabled = true;
                playerNightlifeStyle.enabled = true;
                
                if (playerStyle < mCurrentEvent.style)
                {
                    mPlayerMeetsRequirements = false;
                    
                    ColorButton(playerNightlifeStyle.gameObject, ButtonColor.Grey);
                }
                else
                {
                    mPlayerNeedsMoreStyle = false;
                    ColorButton(playerNightlifeStyle.gameObject, ButtonColor.Normal);
                }
            }
            
            // Any category that reached the threshold means style passes, which overrides a
            // shortfall recorded on an earlier, smaller sum.
            if (!mPlayerNeedsMoreStyle) mPlayerMeetsRequirements = true;

            if (txtRequiredStyle)
            {
                txtRequiredStyle.Text = mCurrentEvent.style.ToString();
            }
            
            if (txtPlayerStyle)
            {
                // A white tag while style is short, black once the threshold is reached.
                string colorOpen = "[#FFFFFF]";
                
                if (mPlayerNeedsMoreStyle == false)
                {
                    colorOpen = "[#000000]";
                }
                txtPlayerStyle.Text = colorOpen + playerStyle.ToString();
            }
        }
    }
    
    // Followers
    private void UpdateFollowerScores()
    {
        // The player's count is the sum of the two networks' follower lists, each counted only
        // when its instance and list exist, and it is gathered only when the event asks for
        // followers. An event with following 0 hides both follower displays and always passes,
        // since 0 > 0 is false. Example: following 50 with lists of 30 and 15 gives 45, so
        // requirements fail and the player display is greyed.
        int playerFollowersCount = 0;
        
        PlayerStats stats = PlayerStats.Instance;
        if (stats)
        {
            if (mCurrentEvent.following > 0)
            {
                if (FacebookNetwork.Instance != null && FacebookNetwork.Instance.followers != null)
                {
                    playerFollowersCount+= FacebookNetwork.Instance.followers.Count;
                }
                if (LanvoNoNetwork.Instance != null && LanvoNoNetwork.Instance.cachedFollowers != null)
                {
                    playerFollowersCount+= LanvoNoNetwork.Instance.cachedFollowers.Count;
                }
                
                if (requiredFollowers)
                {
                    requiredFollowers.SetActiveRecursively(true);
                    
                    SpriteText txt = requiredFollowers.GetComponentInChildren<SpriteText>();
                    if (txt)
                    {
                        txt.Text = mCurrentEvent.following.ToString();
                    }
                }
                
                if (playerFollowers)
                {
                    playerFollowers.SetActiveRecursively(true);
                    
                    SpriteText txt = playerFollowers.GetComponentInChildren<SpriteText>();
                    if (txt)
                    {
                        txt.Text = playerFollowersCount.ToString();
                    }
                }
            }
            else
            {
                if (requiredFollowers)
                {
                    requiredFollowers.SetActiveRecursively(false);
                }
                
                if (playerFollowers)
                {
                    playerFollowers.gameObject.SetActiveRecursively(false);
                }
            }
            
            if (mCurrentEvent.following > playerFollowersCount)
            {
                mPlayerMeetsRequirements = false;
                mPlayerNeedsMoreFollowers = true;
                // ColorButton ignores a null playerFollowers, so an unassigned display is simply
                // not tinted.
                ColorButton(playerFollowers, ButtonColor.Grey);
            }
            else
            {
                ColorButton(playerFollowers, ButtonColor.Normal);
            }
        }
    }
    
    /// <summary>
    /// Compares the two enum names as strings. A required type of None sets no job condition, and
    /// then mPlayerNeedsRightBoyfriend keeps the false that DisplayEvent gave it. Each widget under
    /// the job roots is enabled only if its GameObject name equals the type name. Example: required
    /// Music with a Fashion boyfriend fails, shows the Music widget on the required side and greys
    /// the Fashion widget on the player side.
    /// </summary>
    private void UpdateJobRequirements()
    {
        BFManager bfMan = BFManager.Instance;
        if (bfMan && playerJobRoot != null && requiredJobRoot != null)
        {
            string requiredType = mCurrentEvent.exclusiveType.ToString();
            string playerType = bfMan.GetBFJobType().ToString();
            
            if (requiredType != "None")
            {
                if (string.Equals(requiredType,playerType) == false)
                {
                    mPlayerMeetsRequirements = false;
                    mPlayerNeedsRightBoyfriend = true;
                }
                else
                {
                    mPlayerNeedsRightBoyfriend = false;
                }
            }
            
            // Players requirements
            UIWidget[] widgets = requiredJobRoot.GetComponentsInChildren<UIWidget>();
            foreach(UIWidget w in widgets )
            {
                w.enabled = string.Equals(requiredType, w.name);
            }
            
            // Players boyfriend's job
            widgets = playerJobRoot.GetComponentsInChildren<UIWidget>();
            foreach(UIWidget w in widgets )
            {
                w.enabled = string.Equals(playerType, w.name);
                // Colour is applied to each player-side widget, whether it was just enabled or
                // not.
                if (mPlayerNeedsRightBoyfriend == false)
                {
                    ColorButton(w.gameObject, ButtonColor.Normal);
                }
                else
                {
                    ColorButton(w.gameObject, ButtonColor.Grey);
                }
            }
        }
    }
    #endregion
    
    #region UI callbacks
    /// <summary>
    /// Before leaving for the closet, asks PlayerClothes whether the style threshold can be met for
    /// one category, chosen in the order formal, casual, nightlife. If it cannot, it shows a
    /// warning that names GoToShopListings and returns. Otherwise it arms the redisplay, fills the
    /// GridOfClothes statics, closes the popup and loads Customization. Without PlayerClothes the
    /// check is skipped.
    /// </summary>
    private void OnClickGetDressed()
    {
        PlayerClothes pc = PlayerClothes.Instance;
        if (pc)
        {
            Clothing.StyleType selectedStyle = Clothing.StyleType.None;
            
            if (mCurrentEvent.formal)
            {
                selectedStyle = Clothing.StyleType.Formal;
            }
            else if (mCurrentEvent.casual)
            {
                selectedStyle = Clothing.StyleType.Casual;
            }
            else if (mCurrentEvent.night)
            {
                selectedStyle = Clothing.StyleType.Nightlife;
            }
            
            if (pc.CanMeetStyleRequirements(mCurrentEvent.style, selectedStyle) == false)
            {
                WarningPopUp.Show(
                    LocalizationText.GetText("EXTRA_TEXT_030"),
                    LocalizationText.GetText("LIFESTYLE_EVENT_OPTION_NOT_HOT_ENOUGH"),
                    LocalizationText.GetText("GLOBAL_NO"),
                    LocalizationText.GetText("GLOBAL_YES"),
                    null,
                    MessageBox.IconType.None,
                    false,this,null,"GoToShopListings",null,null,-1,
                    UIButtonColor.ColorType.Purple,UIButtonColor.ColorType.Green,UIButtonColor.ColorType.Red,
                    0,Consumable.CostType.Diamonds,null);

                return;
            }
        }
        
        // Dress the player
        PlayerDressingUp();
        PlayerStats.Instance.insidePremiumStore = false;
        
        UISlidingTab.activeTab = UISlidingTab.Tab.FittingRoom;
        
        // Also set the grid to display the events requirements
        GridOfClothes.tabToLoad = UISlidingTab.Tab.Override;
        GridOfClothes.page = GridOfClothes.Page.Clothes;
        GridOfClothes.group = Item.Group.Dress;
        GridOfClothes.price = UIItem.Price.None;
		// Later blocks overwrite earlier ones, so formal beats nightlife and nightlife beats
		// casual. An event with both casual and nightlife filters on nightlife, although the check
		// above used casual. With no category set, the include flags keep their previous values.
		if (mCurrentEvent.casual) { 
			GridOfClothes.includeCasual = true; 
			GridOfClothes.includeNightlife = false; 
			GridOfClothes.includeFormal = false; 
        } if (mCurrentEvent.night) { 
			GridOfClothes.includeCasual = false; 
			GridOfClothes.includeNightlife = true; 
			GridOfClothes.includeFormal = false; 
        } if (mCurrentEvent.formal) { 
			GridOfClothes.includeCasual = false; 
			GridOfClothes.includeNightlife = false; 
			GridOfClothes.includeFormal = true; 
        }
        GridOfClothes.sortCriteria = GridOfClothes.SortCriteria.Either;
        GridOfClothes.sortOrder = GridOfClothes.SortOrder.Descending;
        
        Pop();
        
        LoadingScreen.Load("Customization");
        
        if (mTutorial && PlayerStats.Instance && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.AddBattleEvent)
        {
            DestroyImmediate(mTutorial);
        }
    }
    
    /// <summary>
    /// Arms the redisplay only when a Player exists and an event is current; Update then waits for
    /// the closet visit.
    /// </summary>
    private void PlayerDressingUp()
    {
        if (Player.Instance && mCurrentEvent != null)
        {
            mGettingDressed = true;
            mRePushMe = true;
        }
    }
    
    /// <summary>
    /// Named in the warning shown by OnClickGetDressed. It arms the redisplay, but Update only acts
    /// after a Customization visit sets mPlayerVisitedCloset.
    /// </summary>
    private void GoToShopListings()
    {
        Pop();
        
        Store.arrivedFromNotEnoughStyle = true;
        PlayerDressingUp();
        
        ShopListingController slc = ShopListingController.Instance;
        if (slc)
        {
            slc.Show();
        }
    }
    
    /// <summary>
    /// Named in the boyfriend warning of OnClickWarning; closes this popup before opening the
    /// collection.
    /// </summary>
    private void GoToBoyfriendCollection()
    {
        Pop();
        if (BoyfriendCollectionController.Instance)
        {
            BoyfriendCollectionController.Instance.Show();
        }
    }
    
    /// <summary>
    /// Named in the followers warning of OnClickWarning; closes this popup before opening the
    /// social screen.
    /// </summary>
    private void GoToSocial()
    {
        Pop();
        
        SocialUI s = SocialUI.Instance;
        if (s != null)
        {
            s.Show();
        }
    }
    
    /// <summary>
    /// Removes the sparkle from the go-to-party button object, then asks EventsManager to confirm
    /// through its leave-party warning, with GoToPartyCallBack as the continuation.
    /// </summary>
    private void OnClickGoToParty()
    {
        SparkleManager.Instance.RemoveSparkleFromObject(btnGoToParty);
        
        if (EventsManager.Instance)
        {
            EventsManager.Instance.ShowLeavePartyWarning(new EventsManager.CallbackFunction(GoToPartyCallBack));
        }
    }
    
    /// <summary>
    /// Starts the event by its ID, removes the tutorial sparkle while the stage is at or before
    /// RuDemoEvent, and closes the popup. The popup closes even when no event is set.
    /// </summary>
    private void GoToPartyCallBack()
    {
        if (mCurrentEvent != null)
        {
            EventsManager em = EventsManager.Instance;
            if (em)
            {
                em.StartEvent(mCurrentEvent.ID);
            }
        }
        else
        {
            Debug.LogWarning("mCurrentEvent is null");
        }
        
        // Remove the sparkle
        if (PlayerStats.Instance && 
                PlayerStats.Instance.tutorialStage <= PlayerStats.TutorialStage.RuDemoEvent && 
                mCurrentSparkleParent && SparkleManager.Instance)
        {
            SparkleManager.Instance.RemoveSparkleFromObject(mCurrentSparkleParent);
        }
        
        Pop();
    }
    
    /// <summary>
    /// Returns to the event listings, first destroying the tutorial message while the stage is
    /// AddBattleEvent.
    /// </summary>
    private void OnClickBack()
    {
        if (mTutorial && PlayerStats.Instance && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.AddBattleEvent)
        {
            DestroyImmediate(mTutorial);
        }
        
        Pop();
        
        if (EventListingsController.Instance)
        {
            EventListingsController.Instance.Show();
        }
    }
    
    /// <summary>
    /// Explains the first unmet reason, checked in the order boyfriend, followers, anything else;
    /// when all requirements are met, nothing is shown. The boyfriend text falls back to the music
    /// key for a category outside the four cases.
    /// </summary>
    private void OnClickWarning()
    {
        if (mPlayerNeedsRightBoyfriend)
        {
            string bfMsg = LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_BOYFRIEND_MUSIC");
            switch(mCurrentEvent.exclusiveType)
            {
            case BFManager.JobCategory.Movies:
                bfMsg = LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_BOYFRIEND_MOVIE");
                break;
            case BFManager.JobCategory.Fashion:
                bfMsg = LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_BOYFRIEND_FASHION");
                break;
            case BFManager.JobCategory.Media:
                bfMsg = LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_BOYFRIEND_MEDIA");
                break;
            case BFManager.JobCategory.Music:
                bfMsg = LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_BOYFRIEND_MUSIC");
                break;
            }
            
            WarningPopUp.Show(
                bfMsg,
                LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_TITLE"),
                LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_BOYFRIEND_OPTION_LATER"),
                LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_BOYFRIEND_OPTION_GET"), 
                null, 
                MessageBox.IconType.None, 
                false,this,null,"GoToBoyfriendCollection",null,null,-1,
                UIButtonColor.ColorType.Purple,UIButtonColor.ColorType.Green,UIButtonColor.ColorType.Red,
                0,Consumable.CostType.Diamonds,null);
        }
        else if (mPlayerNeedsMoreFollowers)
        {
            WarningPopUp.Show(
                LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_FOLLOWERS"),
                LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_TITLE"),
                LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_FOLLOWERS_OPTION_LATER"),
                LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_FOLLOWERS_OPTION_GET"), 
                null, 
                MessageBox.IconType.None, 
                false,this,null,"GoToSocial",null,null,-1,
                UIButtonColor.ColorType.Purple,UIButtonColor.ColorType.Green,UIButtonColor.ColorType.Red,
                0,Consumable.CostType.Diamonds,null);
        }
        else if (mPlayerMeetsRequirements == false)
        {
            WarningPopUp.ShowOneButton(
                LocalizationText.GetText("EXTRA_TEXT_080"),
                LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_TITLE"),
                LocalizationText.GetText("GLOBAL_OK"));
        }
    }
    #endregion
    
    /// <summary>
    /// Dresses the shared dummy NPC as the event host from hostClothes, a list of item IDs
    /// separated by '*'. Empty entries are dropped and entries that aren't integers are skipped, so
    /// "12*40**x*7" gives 12, 40, 7. An empty string shows Louise instead.
    /// </summary>
    private void ShowEventHost()
    {
        DummyNPC d = DummyNPC.Instance;
        if (d && d.dummyNPC != null && mCurrentEvent != null)
        {
            string charClothes = mCurrentEvent.hostClothes;
            if (charClothes.Length > 0)
            {
                string[] clothToParse = charClothes.Split(new char[] { '*' }, System.StringSplitOptions.RemoveEmptyEntries);

                List<int> clothIDs = new List<int>();
                if (clothToParse != null)
                {
                    for (int i = 0; i < clothToParse.Length; i++)
                    {
                        int value = 0;
                        if (int.TryParse(clothToParse[i], out value))
                        {
                            clothIDs.Add(value);
                        }
                    }
                }

                // Style the dummy
                d.DressDummy(clothIDs, 
                    mCurrentEvent.hostSkinToneID, mCurrentEvent.hostHairColorID, 
                    mCurrentEvent.hostLipColorID, mCurrentEvent.hostEyeColor);

                // Each Show with host clothes adds one of these, and Hide destroys one, so Show
                // and Hide must stay paired.
                CharacterToGUI c2GUI = d.dummyNPC.AddComponent<CharacterToGUI>();
                if (c2GUI)
                {
                    c2GUI.SendToGUI(npcLocation.transform);
                }
                
                // Animate
                CharacterAnimation ca = d.dummyNPC.GetComponentInChildren<CharacterAnimation>();
                if (ca != null)
                    ca.Play(CharacterAnimation.Common.Talk);
                
                // Hidden because the dressed dummy takes the host's place.
                if (louise) louise.enabled = false;
            }
            else
            {
                // Event host is not a custom character, so show Louise
                if (louise) louise.enabled = true;
            }
        }
    }

    /// <summary>
    /// Tints every UIWidget under the object, inactive ones included. A widget carrying
    /// WidgetPreviousColor gets its stored colour whatever colour was asked for, so such widgets
    /// are never greyed here. Any value outside the enum falls through to Normal's white, and a
    /// null object is ignored.
    /// </summary>
    public void ColorButton(GameObject btn, ButtonColor color)
    {
        if (btn != null)
        {
            // Figure out the color we want
            Color col;
            switch(color)
            {
            case ButtonColor.Grey:
                col = new Color(0.2f, 0.2f, 0.2f, 1.0f);
                break;
            default:
            case ButtonColor.Normal:
                col = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                break;
            }

            UIWidget[] widgets = btn.GetComponentsInChildren<UIWidget>(true);
            if (widgets != null)
            {
                foreach(UIWidget w in widgets)
                {
                    // See if there's a bookmark
                    WidgetPreviousColor prevCol = w.GetComponent<WidgetPreviousColor>();
                    if (prevCol)
                    {
                        w.color = prevCol.previousColor;
                    }
                    else
                    {
                        w.color = col;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Public way to close the popup, the same as Pop.
    /// </summary>
    public void Close()
	{
		Pop();
	}
	
	/// <summary>
	/// Builds the fixed tutorial event and shows it. ID 999 selects the tutorial objective in
	/// DisplayEvent. The event asks only for a nightlife style of 11, with no followers and no
	/// boyfriend job, so a nightlife score of exactly 11 passes, since 11 &lt; 11 is false. It then
	/// adds a sparkle to the go-to-party button's collider object, offset by (-50, 0, -5) and sized
	/// from half the collider.
	/// </summary>
	public void TutorialGettingDressed()
	{
	    EventsManager.SocialEvent se = new EventsManager.SocialEvent();
	    se.ID = 999;
	    se.name = "STORYEVENT_1";
	    se.hostNameKey = "TUTORIAL_GIVER";
	    se.eventNameKey = "STORYEVENT_1";
	    se.region = EventsManager.Region.QuartierLatin;
	    se.style = 11;
	    se.following = 0;
	    se.exclusiveType = BFManager.JobCategory.None;
	    se.location = EventsManager.EventLocation.Tutorial;
	    se.XP = 100;
	    se.coins = 150;
	    se.casual = false;
	    se.formal = false;
	    se.night = true;
	    se.hostName = LocalizationText.GetText("TUTORIAL_GIVER");
	    se.celebrityUnlocked = false;
	    se.isCelebrityEvent = false;
	    
	    DisplayEvent(se);
	    
        if (btnGoToParty)
        {
            BoxCollider bc = btnGoToParty.GetComponentInChildren<BoxCollider>();
            
            Vector3 btnSize = new Vector3(1, 1, 1);
            if (bc)
            {
                // Use the btn size for the sparkle to determine the width it should spread from the center 
                btnSize = new Vector3(bc.size.x * 0.5f, bc.size.y * 0.5f, 1);
            }

            SparkleManager.Instance.CreateSparkleFromScratch(bc.gameObject, 
                SparkleManager.SparklePrefab.Button, bc.gameObject.transform,
                new Vector3(-50, 0, -5), Quaternion.AngleAxis(180.0f, Vector3.zero), btnSize);
        }
	}
}
