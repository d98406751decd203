/*
 * Drives the relationship panel. With a boyfriend it shows his name, job icon, happiness face and
 * bar, star rating, dating time and gift countdowns, and offers kiss, coin gift, diamond gift and
 * break-up actions. When single it shows the single-state text and a party button instead. Show
 * slides the window in, and Update waits until the window reaches its active position before
 * moving the player and boyfriend models into the panel; Hide moves them back. Every frame Update
 * refreshes the buttons and texts from BFManager. Each action changes BFManager state, plays
 * animations, sounds and effects, then locks the buttons for the animation's length.
 */
using UnityEngine;
using System;

/// <summary>
/// This script controls the boyfriend manager UI
/// </summary>
 [AddComponentMenu("Scripts/UI/Boyfriend Manager UI")]
public class BFGUI : MenuController
{
    /// <summary>
    /// Set by the first instance to run Start and cleared only when that same instance is
    /// destroyed, so a second BFGUI never replaces it.
    /// </summary>
    private static BFGUI mInstance = null;
	/// <summary>
	/// Stays null until Start has run, so callers during the first frame must check it.
	/// </summary>
	public static BFGUI Instance { get { return mInstance; } }

    /// <summary>
    /// Filled as "name (job)" by UpdateStatus and cleared when the player is single.
    /// </summary>
    public SpriteText bfNameAndJob = null;
    public SpriteText datingTime = null;
    public SpriteText timeUntilNextGift = null;
    /// <summary>
    /// Single-state texts: UpdateStatus hides them in a relationship and shows them otherwise.
    /// </summary>
    public SpriteText noBFText = null;
    public SpriteText singleTitle = null;
    public SpriteText singleMsg = null;
    public SpriteText manliness = null;
    public InstantiatePrefab bfNPC = null;    
    public UISprite manlinessIcon = null;
    public UISprite manlinessGiftRatingIcon = null;

    /// <summary>
    /// Button colliders are enabled and disabled to turn clicks on and off; their visuals are
    /// recolored separately by the Enable...Button methods.
    /// </summary>
    public BoxCollider kissBtn = null;
    public UISprite kissIcon = null;
    public UISprite kissGradient = null;

    public BoxCollider coinGiftBtn = null;
    public UISprite coinGiftIcon = null;
    public UISprite coinGiftGradient = null;
    public UISprite coinGiftCoinIcon = null;
    public SpriteText coinGiftCoinText = null;

    public UISprite diamondGiftGradient = null;
    public UISprite diamondGiftIcon = null;
    public UISprite diamondGiftDiamondIcon = null;
    public SpriteText diamondGiftText = null;

    public UISprite breakupGradient = null;
    public UISprite breakupIcon = null;

    public BoxCollider diamondGiftBtn = null;
    public BoxCollider breakUpBtn = null;
    public BoxCollider goToPartyBtn = null;
   
    /// <summary>
    /// UpdateHappiness enables only one face at a time; all three are turned off when single.
    /// </summary>
    public UISprite happyFace = null;
    public UISprite okayFace = null;
    public UISprite sadFace = null;
    public SpriteText happinessText = null;
    public SpriteText kissCountDown = null;
    public SpriteText cheapGiftCountDown = null;
    /// <summary>
    /// Show the coin and diamond prices "300" and "5", which match the amounts SendGift and
    /// SendBigGift spend; both are cleared when single.
    /// </summary>
    public SpriteText price1 = null;
    public SpriteText price2 = null;

    /// <summary>
    /// Sound names handed to GlobalAudioListener through PlaySound.
    /// </summary>
    public string premiumSoundString = null;
    public string kissSoundString = null;
    public string happySoundString = null;
    public string breakupSoundString = null;

    /// <summary>
    /// Panel slots that CharacterToGUI sends the player and boyfriend models to in
    /// MoveCharactersToPhone.
    /// </summary>
    public Transform playerLocation = null;
    public Transform boyfriendLocation = null;

    /// <summary>
    /// Parent of one UISprite per job type, each named after a job type value. UpdateStatus reads
    /// its children without a null check, so it must be assigned.
    /// </summary>
    public GameObject jobIcons = null;

    /// <summary>
    /// Marked serializable so the range can be set in the inspector; UpdateHappiness maps happiness
    /// 0..1 onto min..max of the bar.
    /// </summary>
    [Serializable]
    public class ProgressBarRange
    {
        public float min = 0.0f;
        public float max = 1.0f; 
    }

    public ProgressBarRange happinessBarRange = new ProgressBarRange();
    public UIBorderedProgressBar happinessProgressBar = null;
    /// <summary>
    /// Filled with whole dating hours divided by mTotalTimeForGiftLevelIncrease in
    /// GetDatingTimeString.
    /// </summary>
    public UIBorderedProgressBar datingProgressBar = null;

    /// <summary>
    /// Show and Hide set currentState to 1 and 0, and Update compares the window's local position
    /// with activePos to know when the slide-in has finished.
    /// </summary>
    public UISlidingWindow window = null;
    public GameObject boyfriendComponentsRoot = null;
    public GameObject singleComponentsRoot = null;
    public GameObject kissFX = null;
    public GameObject smallGiftFX = null;
    public GameObject largeGiftFX = null;
    public GameObject datingProgressRoot = null; 
    /// <summary>
    /// Labels along the dating bar; Show gives them the hour values 12, 24, 36 and so on.
    /// </summary>
    public SpriteText[] datingProgressMarkers = null;

    /// <summary>
    /// Used by DisplayStarRating: the outlines are tinted or made transparent as a group, and the
    /// stars are lit one per rating point.
    /// </summary>
    public GameObject[] manlinessStarOutlines = null;
    public GameObject[] manlinessStars = null;
    /// <summary>
    /// Star colors for the shown state; hidden stars use white with zero alpha instead.
    /// </summary>
    Color mStarOutlineColor = new Color(0.63f, 0.4f, 0.4f, 1.0f);
    Color mStarColor = new Color(1.0f, 0.94f, 0.0f, 1.0f);

    /// <summary>
    /// The Enable...Button methods swap each icon and gradient between these pairs to show a button
    /// as usable or greyed.
    /// </summary>
    Color enabledIconColor = new Color(1.0f, 1.0f, 1.0f);
    Color disabledIconColor = new Color(0.57f, 0.57f, 0.57f);

    Color enabledGradientColor = new Color(0.57f, 0.57f, 0.57f);
    Color disabledGradientColor = new Color(0.39f, 0.53f, 0.78f);
    
    /// <summary>
    /// Set once UpdateGUIStats has first built the dating texts.
    /// </summary>
    bool mDatingTimeUpdate = false;
    /// <summary>
    /// Set once Update has called Hide, which happens on the first frame the window reference is
    /// assigned.
    /// </summary>
    bool mPanelHided = false;
    Vector3 mPreviousPos = Vector3.zero;
    ClickToMove mClickMove = null;
    SetZDepthByHeight mSetDepth = null;
    SetZDepthByHeight mBFDepth = null;
    /// <summary>
    /// False from Show until the window reaches activePos and the characters are moved into the
    /// panel.
    /// </summary>
    bool mCharactersShowing = true;

    /// <summary>
    /// mInRelationship is read once in Update and refreshed by UpdateStatus; the action methods
    /// return early when it is false.
    /// </summary>
    bool mStatusChecked = false;
    bool mInRelationship = false;

    System.DateTime mStartTime;
    /// <summary>
    /// Gates the kiss and cheap-gift countdown texts; Show sets it only when in a relationship, and
    /// Hide, Close and the single layout clear it.
    /// </summary>
    bool mShowCountDowns = false;
    /// <summary>
    /// True between Show and Hide; Update refreshes stats only while it is set.
    /// </summary>
    public bool mIsShow = false;
    private Vector3 mBFLocation;
    //lock buttons while a character is playing an animation
    float mButtonLockDuration = 0.0f;

    /// <summary>
    /// Registers the singleton in Start, so Instance stays null until this runs.
    /// </summary>
    void Start()
    {
        if (mInstance == null)
        {
            mInstance = this;
        }
    }

    /// <summary>
    /// Clears the singleton only if it points at this object, leaving another instance's
    /// registration intact.
    /// </summary>
    void OnDestroy()
    {
        if (mInstance == this)
        {
            mInstance = null;
        }
    }
    
    /// <summary>
    /// Static and shared: Show sets it false and MoveCharactersToPhone sets it true, so Close does
    /// nothing while the window is still sliding in.
    /// </summary>
    public static bool canCloseBFGUI = true;


    /// <summary>
    /// Runs five steps every frame in order: button lock countdown, the one-time move of the
    /// characters into the panel, a one-time relationship check, a one-time Hide, and the stats
    /// refresh while shown.
    /// </summary>
    void Update()
    {
        // While the lock runs, UpdateButtons is skipped so the buttons an action disabled stay
        // disabled. When the lock reaches zero it is clamped, all buttons are re-enabled, and
        // UpdateButtons then narrows kiss and coin gift back to their cooldowns.
        if (mButtonLockDuration > 0.0f)
        {
            mButtonLockDuration -= Time.deltaTime;
            if (mButtonLockDuration <= 0.0f)
            {
                mButtonLockDuration = 0.0f;
                EnableButtons(true);
                UpdateButtons();
            }
        }
        else
        {
            UpdateButtons();
        }

        if (!mCharactersShowing && mIsShow && window != null)
        {
            // Squared distance check: the window counts as arrived within 0.5 units of activePos.
            // For example, offsets of 0.3 and 0.4 give 0.09 + 0.16 = 0.25, which passes.
            if ((window.transform.localPosition.x - window.activePos.x) * (window.transform.localPosition.x - window.activePos.x) + (window.transform.localPosition.y - window.activePos.y) * (window.transform.localPosition.y - window.activePos.y) <= 0.25f)
            {
                MoveCharactersToPhone();
                mCharactersShowing = true;

                // The player model is set to idle once it is placed in the panel.
                CharacterAnimation anim = Player.Instance.gameObject.GetComponentInChildren<CharacterAnimation>();
                if (anim)
                {
                    anim.Play(CharacterAnimation.Common.Idle);
                }
                
            }
        }

        // Waits until BFManager exists, then reads the relationship status once; later changes
        // reach mInRelationship through UpdateStatus.
        if (!mStatusChecked)
        {
            if (BFManager.Instance)
            {
                mInRelationship = BFManager.Instance.GetRelationshipStatus();
                mStatusChecked = true;
            }
        }

        // Hide runs once, on the first frame the window is assigned. If the panel is not shown
        // yet, this only resets the popup priority and the fullscreen HUD state.
        if (!mPanelHided)
        {
            if (window)
            {
                Hide();
                mPanelHided = true;
            }
        }

        // The time strings are rebuilt every frame while shown, so the dating time and countdowns
        // tick live.
        if (mIsShow && mInRelationship)
        {
            UpdateGUIStats();
            GetDatingTimeString();
            GetTimeUntilNextGiftString();
        }
    }


    /// <summary>
    /// Sets the kiss and coin gift buttons from BFManager's checks and re-enables the break-up
    /// collider when in a relationship. The diamond gift button is not touched, so it keeps
    /// whatever EnableButtons or UpdateStatus last set.
    /// </summary>
    private void UpdateButtons()
    {
        if (BFManager.Instance)
        {
            EnableKissButton(BFManager.Instance.CanKiss());
            if (mInRelationship)
            {
                breakUpBtn.enabled = true;
            }
        }

        if (BFManager.Instance)
        {
            EnableCoinGiftButton(BFManager.Instance.CanGiveCheapGift());
        }
    }


    /// <summary>
    /// Opens the event listings; this panel is not hidden here.
    /// </summary>
    void OnClickGoToParty()
    {
        if (EventListingsController.Instance)
        {
            EventListingsController.Instance.Show();
        }
    }




    /// <summary>
    /// Confirm path of the coin gift popup. SpendCoins(300) must succeed first; if it fails nothing
    /// else happens. Then the gift time is recorded, happiness rises by 0.5, both characters play
    /// the gift animation, and the happy sound follows the premium sound 1.45 s later.
    /// </summary>
    void SendGift()
    {
        PlayerStats ps = PlayerStats.Instance;
        BFManager bfMgr = BFManager.Instance;
        if (ps != null && bfMgr != null)
        {
            if(!ps.SpendCoins(300))
                return;

            // Only this coin path records a gift time with BFManager; the diamond gift does not.
            bfMgr.GaveCheapGift(Tools.GetCurrentTime());
            bfMgr.AddHappiness(0.5f);


            PlayAnimation(Character.Player, CharacterAnimation.Common.Gift);
            PlayAnimation(Character.Boyfriend, CharacterAnimation.Common.Gift);
           
            PlaySound(premiumSoundString);
            PlaySound(happySoundString, 1.45f);


            if (Player.Instance && bfMgr.boyfriendInstance)
            {
                // Runs the smallGiftFX effect between the player and boyfriend objects.
                BattleFX.Create(Player.Instance.gameObject, bfMgr.boyfriendInstance, Player.Instance.gameObject, smallGiftFX, null);

               
                Player p = Player.Instance;
                if (p && bfMgr.boyfriendInstance)
                {
                    CharacterAnimation player = p.GetComponentInChildren<CharacterAnimation>();
                    CharacterAnimation other = bfMgr.boyfriendInstance.GetComponentInChildren<CharacterAnimation>();

                    if (player && other)
                    {
                        // Buttons stay locked for the longer of the two gift clips. For example,
                        // clips of 1.2 s and 1.8 s give a 1.8 s lock, which Update counts down.
                        mButtonLockDuration = Mathf.Max(player.GetClipDuration(CharacterAnimation.Common.Gift.ToString()),
                            other.GetClipDuration(CharacterAnimation.Common.Gift.ToString()));
                        EnableButtons(false);
                    }
                }

            }

            // Records the purchase with its coin cost for event tracking.
            FashionistaEventTracker.Instance.RegisterEvent("Buy Cheap Gift", 300);
        }
    }

    /// <summary>
    /// Toggles the collider so clicks stop, and recolors the icon and gradient. Nothing changes if
    /// kissBtn is unassigned, even when the sprites are set.
    /// </summary>
    void EnableKissButton(bool enable)
    {
        if (kissBtn)
        {
            kissBtn.enabled = enable;


            if (kissIcon)
            {               
                kissIcon.color = enable ? enabledIconColor : disabledIconColor;
            }

            if (kissGradient)
            {
                kissGradient.color = enable ? enabledGradientColor : disabledGradientColor;
            }
        }
    }
    /// <summary>
    /// Besides the colors, hides the diamond icon and price text while disabled.
    /// </summary>
    void EnableDiamondGiftButton(bool enable)
    {
        if (diamondGiftBtn)
        {
            diamondGiftBtn.enabled = enable;

            if (diamondGiftIcon)
            {
                diamondGiftIcon.color = enable ? enabledIconColor : disabledIconColor;
            }

            if (diamondGiftGradient)
            {
                diamondGiftGradient.color = enable ? enabledGradientColor : disabledGradientColor; 
            }

            if (diamondGiftDiamondIcon)
            {
                diamondGiftDiamondIcon.enabled = enable;
            }

            if(diamondGiftText)
            {
				diamondGiftText.Hide(!enable);
            }
        }
    }
    /// <summary>
    /// Besides the colors, hides the coin icon and coin price text while disabled.
    /// </summary>
    void EnableCoinGiftButton(bool enable)
    {
        if (coinGiftBtn)
        {
            coinGiftBtn.enabled = enable;

            if (coinGiftIcon)
            {
                coinGiftIcon.color = enable ? enabledIconColor : disabledIconColor;
            }

            if (coinGiftCoinIcon)
            {
                coinGiftCoinIcon.enabled = enable;
            }
            if (coinGiftCoinText)
            {
			    coinGiftCoinText.Hide(!enable);
            }
            if (coinGiftGradient)
            {
                coinGiftGradient.color = enable ? enabledGradientColor : disabledGradientColor;                
            }
        }
    }
    void EnableBreakUpButton(bool enable)
    {
        if (breakUpBtn)
        {
            breakUpBtn.enabled = enable;

            if (breakupIcon)
            {
                breakupIcon.color = enable ? enabledIconColor : disabledIconColor;
            }

            if (breakupGradient)
            {
                breakupGradient.color = enable ? enabledGradientColor : disabledGradientColor;
            }
        }
    }

    /// <summary>
    /// Locks or unlocks every action button around an animation. Unlocking enables all four, and
    /// the UpdateButtons call that follows in Update narrows kiss and coin gift back to their
    /// cooldowns.
    /// </summary>
    void EnableButtons(bool enable)
    {
        EnableKissButton(enable);
        EnableDiamondGiftButton(enable);
        EnableCoinGiftButton(enable);
        EnableBreakUpButton(enable);
    }

    /// <summary>
    /// Diamond gift: spends 5 diamonds or stops, then adds 1.0 happiness. Unlike SendGift it
    /// records no gift time, so only diamonds and the animation lock limit it.
    /// </summary>
    void SendBigGift()
    {
        PlayerStats ps = PlayerStats.Instance;
        BFManager bfMgr = BFManager.Instance;
        if (ps != null && bfMgr != null)
        {
            if (!ps.SpendDiamonds(5))
                return;

            bfMgr.AddHappiness(1.0f);

            PlayAnimation(Character.Player, CharacterAnimation.Common.Gift);
            PlayAnimation(Character.Boyfriend, CharacterAnimation.Common.Gift);

            PlaySound(premiumSoundString);
            PlaySound(happySoundString, 1.45f);

            if (Player.Instance && bfMgr.boyfriendInstance)
            {
                // Uses largeGiftFX where the coin gift uses smallGiftFX.
                BattleFX.Create(Player.Instance.gameObject, bfMgr.boyfriendInstance, Player.Instance.gameObject, largeGiftFX, null);

                Player p = Player.Instance;
                if (p && bfMgr.boyfriendInstance)
                {
                    CharacterAnimation player = p.GetComponentInChildren<CharacterAnimation>();
                    CharacterAnimation other = bfMgr.boyfriendInstance.GetComponentInChildren<CharacterAnimation>();

                    if (player && other)
                    {
                        mButtonLockDuration = Mathf.Max(player.GetClipDuration(CharacterAnimation.Common.Gift.ToString()),
                            other.GetClipDuration(CharacterAnimation.Common.Gift.ToString()));

                        Debug.Log("disable coin");
                        EnableButtons(false);
                    }
                }

            }

            FashionistaEventTracker.Instance.RegisterEvent("Buy Expensive Gift", 5);
        }
    }

    /// <summary>
    /// Asks for confirmation before a coin gift. The popup receives this component and the method
    /// name "SendGift" as a string, so renaming SendGift breaks the confirm path without a compile
    /// error.
    /// </summary>
    void ShowGiftWarning()
    {
        if (!mInRelationship) return;

        WarningPopUp.Show(String.Format(LocalizationText.GetText("EXTRA_TEXT_009"), BFManager.Instance.GetName()),
                           LocalizationText.GetText("FACEBOOK_POST_SENDGIFT"),
                           LocalizationText.GetText("GLOBAL_NO"), LocalizationText.GetText("GLOBAL_YES"), null,
                           MessageBox.IconType.None, false,
                           this, null, "SendGift", null, null, -1,
                           UIButtonColor.ColorType.Purple, UIButtonColor.ColorType.Green, UIButtonColor.ColorType.Red, 0, Consumable.CostType.Diamonds, null, true, true, false, "sfx_menu_back", null, null);
        PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Positive);
    }
    
    /// <summary>
    /// Same popup for the diamond gift; its confirm path reaches SendBigGift by its name string.
    /// </summary>
    void ShowBigGiftWarning()
    {
        if (!mInRelationship) return;

        WarningPopUp.Show(String.Format(LocalizationText.GetText("EXTRA_TEXT_009"), BFManager.Instance.GetName()),
                           LocalizationText.GetText("FACEBOOK_POST_SENDGIFT"),
                           LocalizationText.GetText("GLOBAL_NO"), LocalizationText.GetText("GLOBAL_YES"), null,
                           MessageBox.IconType.None, false,
                           this, null, "SendBigGift", null, null, -1,
                           UIButtonColor.ColorType.Purple, UIButtonColor.ColorType.Green, UIButtonColor.ColorType.Red, 0, Consumable.CostType.Diamonds, null, true, true, false, "sfx_menu_back", null, null);
        PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Positive);
    }
    

    /// <summary>
    /// Kiss action: logs an interaction, adds 0.1 happiness, records the kiss time, and locks the
    /// buttons for the kiss clips. The achievement advance and the sounds after the BFManager block
    /// run even when BFManager is missing.
    /// </summary>
    void Kiss()
    {
        if (!mInRelationship) return;

        BFManager bfm = BFManager.Instance;
        if (bfm)
        {
            if (PlayerStats.Instance)
            {
                // The seconds since the last kiss are reported only once the achievement whose
                // first ID is 94 has at least one ribbon; otherwise 0 is sent.
                bool isGreaterThan10Secs = false;
                foreach (Achievement a in Achievement.list)
                {
                    if (a.achievementIDs.Length != 0 && a.achievementIDs[0] == 94 && a.earnedRibbons >= 1)
                    {
                        isGreaterThan10Secs = true;
                        break;
                    }
                }

                int secsToUse = bfm.GetSecsSinceLastKiss();
                if (!isGreaterThan10Secs)
                    secsToUse = 0;

                FashionistaEventTracker.Instance.RegisterEvent("Interactions ", 1, 4, secsToUse, 0, 0);
            }
            
            
			bfm.AddHappiness(0.1f);
            // Kissed receives the current time, and the kiss button is disabled right away rather
            // than waiting for UpdateButtons.
            bfm.Kissed(Tools.GetCurrentTime());
            EnableKissButton(false);
            PlayAnimation(Character.Player, CharacterAnimation.Common.Kiss);
            PlayAnimation(Character.Boyfriend, CharacterAnimation.Common.Kiss);

            if (Player.Instance && bfm.boyfriendInstance)
            {
                BattleFX.Create(Player.Instance.gameObject, bfm.boyfriendInstance, Player.Instance.gameObject, kissFX, null);

                Player p = Player.Instance;
                if (p && bfm.boyfriendInstance)
                {
                    CharacterAnimation player = p.GetComponentInChildren<CharacterAnimation>();
                    CharacterAnimation other = bfm.boyfriendInstance.GetComponentInChildren<CharacterAnimation>();


                    if (player && other)
                    {
                        mButtonLockDuration = Mathf.Max(player.GetClipDuration(CharacterAnimation.Common.Kiss.ToString()),
                            other.GetClipDuration(CharacterAnimation.Common.Kiss.ToString()));
                        EnableButtons(false);
                    }
                }

            }
        }

        Achievement.Advance<ACFirstKiss>(1);

        PlaySound(kissSoundString);
        // The happy sound starts 2.3 s after the kiss sound.
        PlaySound(happySoundString, 2.3f);
    }

    /// <summary>
    /// Break-up confirmation. The popup's confirm path reaches BreakUp by its method name string,
    /// and a negative sound plays as it opens.
    /// </summary>
    void ShowWarning()
    {
        if (!mInRelationship) return;

        WarningPopUp.ShowTwoButtonWithSoundSettings(String.Format(LocalizationText.GetText("BOY_MANAGEMENT_BREAKUP_WARNING_DESCRIPTION"), BFManager.Instance.GetName()),
                           LocalizationText.GetText("BOY_MANAGEMENT_BREAKUP_WARNING_TITLE"), LocalizationText.GetText("GLOBAL_NO"), 
                           LocalizationText.GetText("GLOBAL_YES"), this, null, "BreakUp", false, true, true);
        PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Negative);
    }
    

    /// <summary>
    /// Plays the break-up animation, logs the event and ends the relationship. The tracker reads
    /// the dating seconds and manliness before EndRelationship(true) runs, so they describe the
    /// relationship being ended. mInRelationship is not changed here; UpdateStatus refreshes it.
    /// </summary>
    void BreakUp()
    {
        CharacterAnimation anim = Player.Instance.GetComponentInChildren<CharacterAnimation>();
        if (anim != null)
        {
            anim.Play(CharacterAnimation.Girl.BreakingUp);
        }

        if (BFManager.Instance)
        {
            FashionistaEventTracker.Instance.RegisterEvent("Broke up with Boyfriend", 2, BFManager.Instance.GetDateTimeInSeconds(), BFManager.Instance.GetManliness());
            BFManager.Instance.EndRelationship(true);
        }
        if (PlayerStats.Instance)
        {
            FashionistaEventTracker.Instance.RegisterEvent("Interactions ", 2, 4, 0, 0, 0);
        }
         
        PlaySound(breakupSoundString);
    }

    //-------------------------------NGUI, non-event methods below---------------------
    public override void Show()
    {
        // Shows the panel but leaves the characters in the world until Update sees the window
        // arrive. canCloseBFGUI stays false until then, so Close is ignored mid-slide.
        base.Show();
        mIsShow = true;
        canCloseBFGUI = false;
        mCharactersShowing = false;
        

        if (jobIcons)
        {
            jobIcons.SetActiveRecursively(true);
        }

        // UpdateStatus runs before the countdown flag is checked because it refreshes
        // mInRelationship.
        UpdateStatus();

        if (window)
            window.currentState = 1;

        if (mInRelationship)
        {
            mShowCountDowns = true;
        }

        if (datingProgressMarkers != null)
        {
            // Marker i, counted from 1, gets 12 * i hours, so the markers read 12, 24, 36 and so
            // on inside the localized format.
            for (int i = 1; i <= datingProgressMarkers.Length; i++)
            {
                datingProgressMarkers[i - 1].Text = String.Format(LocalizationText.GetText("NEWFEATURES_TEXT_5"), 12 * i);
            }
        }

        PopUpManager pm = PopUpManager.Instance;
        if (pm)
        {
            // Raises the minimum enabled popup priority to Medium while the panel is open; Hide
            // sets it back to Low.
            pm.minimumPriorityLevelEnabled = PopUpManager.PriorityLevel.Medium;
        }

        if (HUDController.Instance != null)
            HUDController.Instance.ShowHideSuperFullscreen(true);
    }

    public override void Hide()
    {
        // The teardown runs only when the panel is shown, so repeated Hide calls don't move the
        // characters back twice. The popup priority and HUD reset below run on every call.
        if (mIsShow)
        {
            base.Hide();
            mShowCountDowns = false;
            if (window)
                window.currentState = 0;
            MoveCharactersToWorld();
            mIsShow = false;
        }

        PopUpManager pm = PopUpManager.Instance;
        if (pm)
        {
            pm.minimumPriorityLevelEnabled = PopUpManager.PriorityLevel.Low;
        }

        if (HUDController.Instance != null)
            HUDController.Instance.ShowHideSuperFullscreen(false);
    }

    public void Close()
    {
        if (canCloseBFGUI)
        {
            Hide();
            mShowCountDowns = false;            
        }        
    }

    /// <summary>
    /// Adds a CharacterToGUI to the player and the boyfriend and sends each to its panel slot, and
    /// disables their PlayRandomAnimations so random animations pause while they are in the panel.
    /// Each call adds a new CharacterToGUI; the mCharactersShowing flag keeps it to once per Show.
    /// </summary>
    private void MoveCharactersToPhone()
    {
        if (Player.Instance)
        {
            GameObject player = Player.Instance.gameObject;
            CharacterToGUI playerToGUI = player.AddComponent<CharacterToGUI>();
            if (playerToGUI)
            {
                playerToGUI.SendToGUI(playerLocation.transform);
            }

            PlayRandomAnimations propsHolder = player.GetComponentInChildren<PlayRandomAnimations>();
            if (propsHolder)
            {
                propsHolder.enabled = false;
            }
        }

        if (BFManager.Instance)
        {
            GameObject bfGO = BFManager.Instance.boyfriendInstance;
            if (bfGO)
            {
                CharacterToGUI bfToGUI = bfGO.AddComponent<CharacterToGUI>();
                if (bfToGUI)
                {
                    bfToGUI.SendToGUI(boyfriendLocation.transform);
                }

                PlayRandomAnimations propsHolder = bfGO.GetComponentInChildren<PlayRandomAnimations>();
                if (propsHolder)
                {
                    propsHolder.enabled = false;
                }
            }
        }

        // Only now may the panel close, since the characters are in place for
        // MoveCharactersToWorld to undo.
        canCloseBFGUI = true;
    }

    /// <summary>
    /// Reverses MoveCharactersToPhone by destroying one CharacterToGUI per character and
    /// re-enabling random animations. DestroyImmediate removes the component in the same frame
    /// instead of at the end of the frame.
    /// </summary>
    public void MoveCharactersToWorld()
    {
        if (Player.Instance)
        {
            CharacterToGUI playerToGUI = Player.Instance.GetComponent<CharacterToGUI>();
            if (playerToGUI)
            {
                GameObject.DestroyImmediate(playerToGUI);
            }

            PlayRandomAnimations propsHolder = Player.Instance.gameObject.GetComponentInChildren<PlayRandomAnimations>();
            if (propsHolder)
            {
                propsHolder.enabled = true;
            }
        }

        if (BFManager.Instance)
        {
            GameObject bfGO = BFManager.Instance.boyfriendInstance;
            if (bfGO)
            {
                CharacterToGUI bfToGUI = bfGO.GetComponent<CharacterToGUI>();
                if (bfToGUI)
                {
                    GameObject.DestroyImmediate(bfToGUI);
                }

                PlayRandomAnimations propsHolder = bfGO.GetComponentInChildren<PlayRandomAnimations>();
                if (propsHolder)
                {
                    propsHolder.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Refreshes the happiness display and, while countdowns are on, the kiss and cheap-gift
    /// timers. The dating texts are built here once, and afterwards by Update.
    /// </summary>
    void UpdateGUIStats()
    {
        BFManager bfm = BFManager.Instance;
        if(!bfm)
            return;

        UpdateHappiness();


        if (mShowCountDowns && kissCountDown != null && mIsShow && BFManager.Instance && cheapGiftCountDown != null)
        {
            // The delays are cast to whole hours, because SetCountDownTimeString builds its
            // TimeSpan from hours.
            SetCountDownTimeString(BFManager.Instance.GetKissCountdownStartTime(), (int)BFManager.kissDelay, kissCountDown);
            SetCountDownTimeString(BFManager.Instance.GetCheapGiftCountdownStartTime(), (int)BFManager.cheapGiftDelay, cheapGiftCountDown);
        }

        if (!mDatingTimeUpdate)
        {
            if (datingTime)
            {
                GetDatingTimeString();
                GetTimeUntilNextGiftString();
                mDatingTimeUpdate = true;
            }
        }
    }

    /// <summary>
    /// Switches the panel between the relationship and single layouts from BFManager's status.
    /// jobIcons must be assigned, since its children are read first. The kiss button is not enabled
    /// here; UpdateButtons does that each frame from CanKiss.
    /// </summary>
    public void UpdateStatus()
    {
        UISprite[] jobIconSprites = jobIcons.GetComponentsInChildren<UISprite>();
        if(BFManager.Instance)
        {
            mInRelationship = BFManager.Instance.GetRelationshipStatus();
        }
        if (mInRelationship)
        {
            if (price1)
            {
                price1.Text = "300";
            }
            if (price2)
            {
                price2.Text = "5";
            }

            //Setup UI Elements
            SetIconStates(true);
            ShowProperJobIcon(jobIconSprites);
            if (coinGiftBtn) 
            {
                coinGiftBtn.enabled = true;
            }
            if (diamondGiftBtn) 
            {
                diamondGiftBtn.enabled = true;
            }
            if (breakUpBtn)
            {
                breakUpBtn.enabled = true;
            }
            if (goToPartyBtn)
            {
                // The party button is only for single players, so its parent's visuals are hidden
                // and its collider is disabled.
                SetButtonState(goToPartyBtn.transform.parent.gameObject, false);
                goToPartyBtn.enabled = false;
            }

            BFManager bf = BFManager.Instance;
            if(bf != null)
            {
                if (bfNameAndJob)
                {
                    bfNameAndJob.Text = bf.GetName() + " (" + bf.GetBFJob() + ")";
                }

                if (manliness)
                {
                    manliness.Text = bf.GetManliness().ToString();
                }
                // The score passed here is the manliness value; the number of stars lit comes from
                // BFManager's star rating.
                DisplayStarRating(true, bf.GetManliness());
                DisplayDatingProgress(true);
            }

            if (price1)
            {
                price1.Text = "300";
            }
            if (price2)
            {
                price2.Text = "5";
            }

            // Hides the single-state texts and components.
            if (singleTitle)
            {
                singleTitle.Hide(true);
            }
            if (singleMsg)
            {
                singleMsg.Hide(true);
            }
            if (noBFText)
            {
                noBFText.Hide(true);
            }
            if (singleComponentsRoot)
            {
                singleComponentsRoot.SetActiveRecursively(false);
            }
        }
        else
        {
            // Single layout: shows the single texts, clears every relationship text, and turns off
            // the faces and action colliders. mShowCountDowns is cleared so UpdateGUIStats stops
            // writing countdowns.
            if (singleTitle)
            {
                singleTitle.Hide(false);
            }
            if (singleMsg)
            {
                singleMsg.Hide(false);
            }
            if (noBFText)
            {
                noBFText.Hide(false);
            }
            if (bfNameAndJob)
            {
                bfNameAndJob.Text = string.Empty;
            }
            if (datingTime)
            {
                datingTime.Text = string.Empty;
            }
            if (timeUntilNextGift)
            {
                timeUntilNextGift.Text = string.Empty;
            }
            mShowCountDowns = false;
            if (kissCountDown)
            {
                kissCountDown.Text = string.Empty;
            }
            if (cheapGiftCountDown)
            {
                cheapGiftCountDown.Text = string.Empty;
            }
            if (price1)
            {
                price1.Text = string.Empty;
            }
            if (price2)
            {
                price2.Text = string.Empty;
            }
            if (manliness)
            {
                manliness.Text = string.Empty;
            }
            
            DisplayStarRating(false, 0);
            DisplayDatingProgress(false);
            SetIconStates(false);
            if (boyfriendComponentsRoot)
            {
                boyfriendComponentsRoot.SetActiveRecursively(false);
            }
            if (happyFace)
            {
                happyFace.enabled = false;
            }
            if (okayFace)
            {
                okayFace.enabled = false;
            }
            if (sadFace)
            {
                sadFace.enabled = false;
            }
            if (kissBtn) 
            {
                kissBtn.enabled = false;
            }
            if (coinGiftBtn)
            {
                coinGiftBtn.enabled = false;
            }
            if (diamondGiftBtn)
            {
                diamondGiftBtn.enabled = false;
            }
            if (breakUpBtn)
            {
                breakUpBtn.enabled = false;
            }
            if (goToPartyBtn)
            {
                // Shows the party button's parent visuals and enables its collider, the reverse of
                // the relationship branch.
                SetButtonState(goToPartyBtn.transform.parent.gameObject, true);
                goToPartyBtn.enabled = true;
            }

            // All job icons are hidden, since there is no job to show.
            foreach(UISprite icon in jobIconSprites)
            {
                icon.enabled = false;
            }
        }
    }

    /// <summary>
    /// Returns to the smartphone screen. The smartphone UI is shown even when Close was blocked by
    /// canCloseBFGUI.
    /// </summary>
    public void OnClickBack()
    {
        Close();

        if (SmartphoneUIController.Instance)
        {
            SmartphoneUIController.Instance.Show();
        }
    }

    /// <summary>
    /// Builds the dating text from the time since GetDatingTime. Each unit is the floored total, so
    /// the text uses the largest unit that reaches 1: 50 hours gives days 2 and the plural text, 30
    /// hours gives days 1 and the singular day text, and 90 minutes gives hours 1. Under one
    /// second, the text stays empty.
    /// </summary>
    void GetDatingTimeString()
    {

        DateTime relationshipstart = BFManager.Instance.GetDatingTime();
        TimeSpan timeSince = TimeSpan.FromTicks(Tools.GetCurrentTime().Ticks - relationshipstart.Ticks);


        float days = Mathf.Floor((float)timeSince.TotalDays);
        float hours = Mathf.Floor((float)timeSince.TotalHours);
        float mins = Mathf.Floor((float)timeSince.TotalMinutes);
        float seconds = Mathf.Floor((float)timeSince.TotalSeconds);

        if (datingProgressBar)
        {
            // Whole dating hours over mTotalTimeForGiftLevelIncrease: 36 hours gives 36 / 72 =
            // 0.5.
            datingProgressBar.SetValue2(hours / mTotalTimeForGiftLevelIncrease);
        }


        datingTime.Text = "";

        if (days > 1)
        {
            datingTime.Text = LocalizationText.GetText("BOY_MANAGEMENT_DATING") + " " + String.Format(LocalizationText.GetText("BOY_MANAGEMENT_DATING_TIMEDAYS"), days);
        }
        else if (days == 1)
        {
            datingTime.Text = LocalizationText.GetText("BOY_MANAGEMENT_DATING") + " " + String.Format(LocalizationText.GetText("BOY_MANAGEMENT_DATING_TIMEDAY"), days);
        }
        else  if(hours > 1)
        {
            datingTime.Text = LocalizationText.GetText("BOY_MANAGEMENT_DATING") + " " + String.Format(LocalizationText.GetText("BOY_MANAGEMENT_DATING_TIMEHOURS"), hours);
        }
        else if(hours == 1)
        {
            datingTime.Text = LocalizationText.GetText("BOY_MANAGEMENT_DATING") + " " + String.Format(LocalizationText.GetText("BOY_MANAGEMENT_DATING_TIMEHOUR"), hours);
        }
        else if(mins > 1)
        {
            datingTime.Text = LocalizationText.GetText("BOY_MANAGEMENT_DATING") + " " + String.Format(LocalizationText.GetText("BOY_MANAGEMENT_DATING_TIMEMINUTES"), mins);
        }
        else if(mins == 1)
        {
            datingTime.Text = LocalizationText.GetText("BOY_MANAGEMENT_DATING") + " " + String.Format(LocalizationText.GetText("BOY_MANAGEMENT_DATING_TIMEMINUTE"), mins);
        }
        else if(seconds > 1)
        {
            datingTime.Text = LocalizationText.GetText("BOY_MANAGEMENT_DATING") + " " + String.Format(LocalizationText.GetText("BOY_MANAGEMENT_DATING_TIMESECONDS"), seconds);
        }
        else if(seconds == 1)
        {
            datingTime.Text = LocalizationText.GetText("BOY_MANAGEMENT_DATING") + " " + String.Format(LocalizationText.GetText("BOY_MANAGEMENT_DATING_TIMESECOND"), seconds);
        }

    }

    /// <summary>
    /// Shows a fixed text once the dating days reach timeUntilGiftsStop. Otherwise it shows the
    /// hours and minutes until nextGiftTime, or empty text when there is no next gift time or no
    /// BFManager.
    /// </summary>
    void GetTimeUntilNextGiftString()
    {
        if(BFManager.Instance)
        {
            DateTime? relationshipstartN = BFManager.Instance.GetDatingTime();
            if (relationshipstartN.HasValue)
            {
                DateTime relationshipstart = relationshipstartN.Value;
                TimeSpan timeSince = TimeSpan.FromTicks(Tools.GetCurrentTime().Ticks - relationshipstart.Ticks);

                float days = Mathf.Floor((float)timeSince.TotalDays);

                if (days >= BFManager.Instance.timeUntilGiftsStop)
                {
                    timeUntilNextGift.Text = LocalizationText.GetText("NEWFEATURES_TEXT_4");
                    return;
                }
                else
                {
                    DateTime? nextGiftTimeNull = BFManager.Instance.nextGiftTime;
                    if (nextGiftTimeNull.HasValue)
                    {
                        DateTime nextGiftTime = nextGiftTimeNull.Value;
                        // The current time is moved back 60 seconds before subtracting, which adds
                        // a minute to the shown wait. A gift due 2 h 30 m from now gives a span of
                        // minus 2 h 31 m, shown as 2 hours and 31 minutes after Abs. Only the
                        // Hours and Minutes components are used, so whole days are left out.
                        DateTime before = Tools.GetCurrentTime().AddSeconds((double)-60.0f);
                        
                        TimeSpan timeUntilGift = TimeSpan.FromTicks(before.Ticks - nextGiftTime.Ticks);
                        int hours = (int)Mathf.Abs((float)timeUntilGift.Hours);
                        int mins = (int)Mathf.Abs((float)timeUntilGift.Minutes);

                        string hoursStr = string.Empty;
                        string minsStr = string.Empty;

                        // The singular text is used only for exactly 1; 0 and every other count
                        // use the plural form.
                        if (hours != 1)
                        {
                            hoursStr = String.Format(LocalizationText.GetText("BOY_MANAGEMENT_DATING_TIMEHOURS"), hours);
                        }
                        else
                        {
                            hoursStr = String.Format(LocalizationText.GetText("BOY_MANAGEMENT_DATING_TIMEHOUR"), hours);
                        }

                        if (mins != 1)
                        {
                            minsStr = String.Format(LocalizationText.GetText("BOY_MANAGEMENT_DATING_TIMEMINUTES"), mins);
                        }
                        else
                        {
                            minsStr = String.Format(LocalizationText.GetText("BOY_MANAGEMENT_DATING_TIMEMINUTE"), mins);
                        }

						timeUntilNextGift.Text = LocalizationText.GetText("NEWFEATURES_TEXT_3") + "\n" + hoursStr + ", " + minsStr;
                    }
                    else
                    {
                        timeUntilNextGift.Text = string.Empty;
                    }
                }
                
            }
            else
            {
                timeUntilNextGift.Text = string.Empty;
            }
        }
        else
        {
            timeUntilNextGift.Text = string.Empty;
        }
    }

    /// <summary>
    /// delay counts hours, since it becomes TimeSpan(delay, 0, 0). Example: a start of 10:00 with
    /// delay 4 gives an end of 14:00, so at 12:30 the text is "1:30:00". Once the end has passed,
    /// or the remaining time is exactly zero, the text is cleared.
    /// </summary>
    void SetCountDownTimeString(DateTime startTime, int delay, SpriteText text)
    {
        TimeSpan delayTimeSpan = new TimeSpan(delay, 0, 0);
        DateTime endTime = startTime.Add(delayTimeSpan);
        TimeSpan remaining = endTime.Subtract(Tools.GetCurrentTime());
        if (remaining.CompareTo(TimeSpan.Zero) > 0)
        {
            text.Text = ToReadableString(remaining);
        }
        else
        {
            text.Text = string.Empty;
        }
    }

	/// <summary>
	/// Above 0.7 the happy face shows, above 0.4 the okay face, otherwise the sad face; 0.7 itself
	/// counts as okay and 0.4 as sad. The bar lerps between happinessBarRange min and max: min 0.2,
	/// max 1.0 and happiness 0.5 give 0.6. Mathf.Lerp clamps happiness to 0..1. Nothing updates
	/// without a happiness bar.
	/// </summary>
	public void UpdateHappiness()
	{
		BFManager bfm = BFManager.Instance;
        if (bfm && happinessProgressBar)
        {
			float happiness = bfm.GetHappiness();
			if (happiness > 0.7f)
			{
				if (happinessText)
				{
                    happinessText.gameObject.SetActiveRecursively(true);
                    happinessText.Text = LocalizationText.GetText("BOY_MANAGEMENT_HAPPY");
                }
				if (happyFace)
				{
					happyFace.enabled = true;
				}
				if (okayFace)
				{
					okayFace.enabled = false;
				}
				if (sadFace)
				{
					sadFace.enabled = false;
				}
			}
			else if (happiness > 0.4f)
			{
				if (happinessText)
				{
                    happinessText.gameObject.SetActiveRecursively(true);
                    happinessText.Text = LocalizationText.GetText("BOY_MANAGEMENT_BORED");
                }
				if (happyFace)
				{
					happyFace.enabled = false;
				}
				if (okayFace)
				{
					okayFace.enabled = true;
				}
				if (sadFace)
				{
					sadFace.enabled = false;
				}
			}
			else
			{
				if (happinessText)
				{
                    happinessText.gameObject.SetActiveRecursively(true);
                    happinessText.Text = LocalizationText.GetText("BOY_MANAGEMENT_UPSET");
                }
				if (happyFace)
				{
					happyFace.enabled = false;
				}
				if (okayFace)
				{
					okayFace.enabled = false;
				}
				if (sadFace)
				{
					sadFace.enabled = true;
				}
			}
			happinessProgressBar.SetValue(Mathf.Lerp(happinessBarRange.min, happinessBarRange.max, happiness));
		}
	}

    /// <summary>
    /// Formats as H:MM:SS, with hours unpadded and minutes and seconds padded to two digits;
    /// "{00:00}" means argument 0 with format 00. For example, 1 h 5 m 9 s gives "1:05:09", and
    /// zero parts are still printed, so 30 s gives "0:00:30". Only the Hours component is used, so
    /// spans of a day or more lose their days.
    /// </summary>
    private string ToReadableString(TimeSpan span)
    {
        string formatted = string.Format("{0}{1}{2}",
            span.Hours > 0 ? string.Format("{0:0}:", span.Hours) : string.Format("{0:0}:", span.Hours),
            span.Minutes > 0 ? string.Format("{00:00}:", span.Minutes) : string.Format("{00:00}:", span.Minutes),
            span.Seconds > 0 ? string.Format("{00:00}", span.Seconds) : string.Format("{00:00}", span.Seconds));

        if (formatted.EndsWith(", "))
        {
            formatted = formatted.Substring(0, formatted.Length - 2);
        }

        return formatted;
    }

    /// <summary>
    /// Chooses which model PlayAnimation drives: the Player singleton or BFManager's
    /// boyfriendInstance.
    /// </summary>
    public enum Character
    {
        Player,
        Boyfriend
    }

    /// <summary>
    /// Plays the animation on the first CharacterAnimation found under the chosen object, and does
    /// nothing when that object or component is missing.
    /// </summary>
    void PlayAnimation(Character who, CharacterAnimation.Common animation)
    {
        GameObject charObj = null;

        switch (who)
        {
            case Character.Player:
                if (Player.Instance)
                {
                    charObj = Player.Instance.gameObject;
                }
                break;
            case Character.Boyfriend:
                if (BFManager.Instance)
                {
                    charObj = BFManager.Instance.boyfriendInstance;
                }
                break;
        }

        if (charObj != null)
        {
            CharacterAnimation charAnims = charObj.GetComponentInChildren<CharacterAnimation>();
            if (charAnims)
            {
                charAnims.Play(animation);
            }
        }
    }
	
	//play sound immediately
	public void PlaySound(string sound)
	{
		// Both overloads pass 1.5f with the sound name, and do nothing when there is no
		// GlobalAudioListener.
		if (GlobalAudioListener.instance != null)
		{
			GlobalAudioListener.instance.Play(sound, 1.5f);
		}
	}

    //play sound that delays
	void PlaySound(string sound, float delay)
	{
		if (GlobalAudioListener.instance != null)
		{
			// Passes the delay through, which lets the gift and kiss methods start the happy sound
			// after the action sound.
			GlobalAudioListener.instance.Play(sound, 1.5f, delay);
		}
	}
	
    /// <summary>
    /// Shows or hides the relationship-only visuals: the happiness text renderer, the manliness
    /// icons, every bordered sprite beside the two progress bars, and each action button's visuals
    /// through SetButtonState. Colliders are not touched here; UpdateStatus and the Enable methods
    /// handle clicks.
    /// </summary>
    void SetIconStates(bool state)
    {
        if (happinessText)
        {
            MeshRenderer textMesh = happinessText.GetComponent<MeshRenderer>();
            if (textMesh)
            {
                textMesh.enabled = state;
            }
        }
        if (manlinessIcon)
        {
            UISprite sprite = manlinessIcon.GetComponent<UISprite>();
            if(sprite)
            {
                sprite.enabled = state;
            }
        }
        if (manlinessGiftRatingIcon)
        {
            UISprite sprite = manlinessGiftRatingIcon.GetComponent<UISprite>();
            if(sprite)
            {
                sprite.enabled = state;
            }
        }
        if (happinessProgressBar)
        {
            // Walks from the bar's parent with inactive children included, so the bar's frame and
            // its siblings switch together.
            UIBorderedSprite[] borderedSprites = happinessProgressBar.transform.parent.gameObject.GetComponentsInChildren<UIBorderedSprite>(true);
            foreach(UIBorderedSprite sprite in borderedSprites)
            {
                sprite.enabled = state;
            }
        }

        if (datingProgressBar)
        {
            UIBorderedSprite[] borderedSprites = datingProgressBar.transform.parent.gameObject.GetComponentsInChildren<UIBorderedSprite>(true);
            foreach (UIBorderedSprite sprite in borderedSprites)
            {
                sprite.enabled = state;
            }
        }


        if (kissBtn)
        {
            SetButtonState(kissBtn, state);
        }
        if (coinGiftBtn)
        {
            SetButtonState(coinGiftBtn, state);
        }
        if (diamondGiftBtn)
        {
            SetButtonState(diamondGiftBtn, state);
        }
        if (breakUpBtn)
        {
            SetButtonState(breakUpBtn, state);
        }
    }

    /// <summary>
    /// Switches every renderer and sprite under the button's parent, inactive objects included, so
    /// the icon, gradient and labels hide together. The Renderer pass also covers the MeshRenderers
    /// handled first, since MeshRenderer is a Renderer.
    /// </summary>
    void SetButtonState(BoxCollider button, bool state)
    {
        MeshRenderer[] meshes = button.transform.parent.gameObject.GetComponentsInChildren<MeshRenderer>(true);
        foreach(MeshRenderer mesh in meshes)
        {
            mesh.enabled = state;
        }
        UISprite[] sprites = button.transform.parent.gameObject.GetComponentsInChildren<UISprite>(true);
        if (sprites != null)
        {
            foreach (UISprite sprite in sprites)
            {
                sprite.enabled = state;
            }
        }
        UIBorderedSprite[] borderedSprites = button.transform.parent.gameObject.GetComponentsInChildren<UIBorderedSprite>(true);
        if (borderedSprites != null)
        {
            foreach (UIBorderedSprite borderedSprite in borderedSprites)
            {
                borderedSprite.enabled = state;
            }
        }

        Renderer[] labels = button.transform.parent.gameObject.GetComponentsInChildren<Renderer>(true);
        if (labels != null)
        {
            foreach (Renderer label in labels)
            {
                label.enabled = state;
            }
        }
    }

    /// <summary>
    /// GameObject overload, used for the party button's parent: switches meshes, sprites and
    /// bordered sprites, plus the mesh renderer of each SpriteText label.
    /// </summary>
    void SetButtonState(GameObject icon, bool state)
    {
        MeshRenderer[] meshes = icon.gameObject.GetComponentsInChildren<MeshRenderer>(true);
        foreach (MeshRenderer mesh in meshes)
        {
            mesh.enabled = state;
        }

        if (icon)
        {
            UISprite[] sprites = icon.GetComponentsInChildren<UISprite>(true);
            foreach (UISprite sprite in sprites)
            {
                sprite.enabled = state;
            }
            UIBorderedSprite[] borderedSprites = icon.GetComponentsInChildren<UIBorderedSprite>(true);
            foreach (UIBorderedSprite borderedSprite in borderedSprites)
            {
                borderedSprite.enabled = state;
            }
            SpriteText[] labels = icon.GetComponentsInChildren<SpriteText>(true);
            foreach (SpriteText label in labels)
            {
                MeshRenderer labelMesh = label.transform.GetComponent<MeshRenderer>();
                if (labelMesh)
                {
                    labelMesh.enabled = state;
                }
            }
        }
    }

    /// <summary>
    /// Enables only the icon whose GameObject name equals the text of BFManager's job type and
    /// disables all others. If no name matches, no job icon shows.
    /// </summary>
    void ShowProperJobIcon(UISprite[] jIcons)
    {
        BFManager bfm = BFManager.Instance;
        if (bfm)
        {
            foreach (UISprite jIcon in jIcons)
            {                    
                if (jIcon.gameObject.name == bfm.GetBFJobType().ToString())
                {
                    jIcon.enabled = true;
                }
                else
                {
                    jIcon.enabled = false;
                }
            }
        }        
    }

    /// <summary>
    /// Outlines get the outline color when shown and transparent white when hidden. All stars are
    /// hidden first, then the first stars up to BFManager's star rating are lit; for example, a
    /// rating of 3 with five star objects lights indexes 0 to 2. The rating must not exceed the
    /// number of star objects, since the second loop indexes the array directly.
    /// </summary>
    void DisplayStarRating(bool show, int manlinessScore)
    {
        Color hideColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        if (manlinessStarOutlines != null)
        {
            int length = manlinessStarOutlines.Length;
            for (int i = 0; i < length; ++i)
            {
                UIWidget widget = manlinessStarOutlines[i].GetComponent<UIWidget>();
                if (widget)
                {
                    widget.color = show ? mStarOutlineColor : hideColor;
                }
            }
        }

        int starAmount = 0;
        BFManager bfm = BFManager.Instance;
        if (bfm)
        {
            starAmount = bfm.GetStarRating();
        }

        if (manlinessStars != null)
        {
            int length = manlinessStars.Length;

            for (int i = 0; i < length; ++i)
            {
                UIWidget widget = manlinessStars[i].GetComponent<UIWidget>();
                if (widget)
                {
                    widget.color = hideColor;
                }
            }

            for (int i = 0; i < starAmount; ++i)
            {
                UIWidget widget = manlinessStars[i].GetComponent<UIWidget>();
                if (widget)
                {
                    widget.color = show ? mStarColor : hideColor;
                }
            }
        }
    }

    /// <summary>
    /// Turns every widget and renderer under datingProgressRoot on or off, inactive ones included.
    /// </summary>
    void DisplayDatingProgress(bool show)
    {
        if (datingProgressRoot)
        {
            UIWidget[] widgets = datingProgressRoot.GetComponentsInChildren<UIWidget>(true);
            if (widgets != null)
            {
                foreach (UIWidget widget in widgets)
                {
                    widget.enabled = show;
                }
            }
            Renderer[] renderers = datingProgressRoot.GetComponentsInChildren<Renderer>(true);
            if (renderers != null)
            {
                foreach (Renderer renderer in renderers)
                {
                    renderer.enabled = show;
                }
            }
        }
    }

    /// <summary>
    /// Hours of dating that fill the dating bar: 72 hours gives 72 / 72 = 1.0.
    /// </summary>
    float mTotalTimeForGiftLevelIncrease = 72.0f;
}
