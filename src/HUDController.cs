/*
 * Drives the game's heads-up display: it switches HUD widgets on and off by mode, animates the
 * currency counters and stat bars toward the player's current values, runs the street sign banner
 * and promo icons, and sends the Android back and menu keys to whichever screen is open. One
 * instance registers itself as the singleton in its first Update, which also runs Init; Start must
 * already have cached the child bars and read the device name from the native androidcore library.
 * Callers push modes with SetMode(mode, caller) and pop them with RemoveMode, and ask for bar
 * refreshes through UpdateHUDData. Every frame, Update then advances animations, refill timers,
 * the fullscreen bar state and key handling in a fixed order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[AddComponentMenu("Scripts/UI/HUD/HUDController")]
public class HUDController : MonoBehaviour
{
    /// <summary>
    /// Set by the first controller whose Update runs while this is null, and cleared in OnDestroy
    /// only by that same instance. Instance returns null until that first Update has run.
    /// </summary>
    private static HUDController sInstance;

    /// <summary>
    /// Two slots for the optional buttons. When a free spin exists, SetMode puts the free-spin
    /// button in the bottom slot and the new-shop-items button in the top slot; otherwise the
    /// new-items button takes the bottom slot.
    /// </summary>
    public Transform TopTempPosition;
    public Transform BottomTempPosition;
    /// <summary>
    /// When assigned, Start caches the bar components under the HUD and records its local z, which
    /// ShowHUDAbovePopUp later restores.
    /// </summary>
    public GameObject rootMainHUD;
    public GameObject hudBackgroundParent;
    public GameObject btnMyLife;
    public GameObject btnMyBoyfriend;
    public GameObject btnFreeSpin;
    public GameObject btnNewShopItems;
    public GameObject diamondsBar;
    public GameObject coinsBar;
    public GameObject confidenceProgressBar;
    public GameObject energyProgressBar;
    public GameObject xpProgressBar;
    public GameObject btnIGP;
    /// <summary>
    /// SetMode disables all of these before the Flirting tutorial stage. When isGand is 1 and the
    /// stage is exactly Flirting, only indices 0 and 1 are disabled.
    /// </summary>
    public GameObject[] freemiumBtns;
    /// <summary>
    /// Hidden or shown by each mode in SetMode; both panels are null-checked, so either may be left
    /// unassigned.
    /// </summary>
    public QuestBarUI questBar;
    public StorePanelUIController storePanel;
    /// <summary>
    /// While the stat is below its maximum, these show the minutes and seconds until the next
    /// regeneration tick; they are blanked when the stat is full.
    /// </summary>
    public SpriteText confidenceRefillTimer;
    public SpriteText energyRefillTimer;
    /// <summary>
    /// Shown by Update while the matching sale flag is set, except while the Customization level is
    /// loaded.
    /// </summary>
    public GameObject diamondPromoIcon;
    public GameObject coinPromoIcon;	
	
    /// <summary>
    /// UpdateStreetSign slides this panel in once per scene. It is hidden again on any frame where
    /// it is not pressed and its intro transition is not running.
    /// </summary>
    public UIBistateInteractivePanel streetSignPanel;
    public GameObject streetSign; // Street Banner

    /// <summary>
    /// Each value selects a widget set in the private SetMode. Store has no case of its own and
    /// falls to the default branch, which is the only branch that shows storePanel.
    /// </summary>
    public enum Mode
    {
        Hidden,
        Basic,
        Street,
        Store,
        Showdown,
        Tutorial,
        PremiumStore,
        Menu,
    }
	
    /// <summary>
    /// Returns the last applied mode. After RemoveMode this can be a restored earlier mode rather
    /// than the latest SetMode argument.
    /// </summary>
    public Mode GetMode()
    {
        return mMode;
    }
	
	/// <summary>
	/// Holds -1 until the first Start reads the native code, then 1 when that code equals the
	/// literal compared in Start and 0 otherwise. Because it is static, the query runs once per
	/// process and every controller shares the result.
	/// </summary>
	public static int isGand = -1;
	
    public Transform diamondIconPos;
    public Transform coinIconPos;
    public Transform confidenceIconPos;
    public Transform energyIconPos;

    /// <summary>
    /// Each icon's enabled flag gates its bar: the animated value advances and the sparkles emit
    /// only while the icon is enabled.
    /// </summary>
    public UISprite diamondIcon;
    public UISprite coinIcon;
    public UISprite confidenceIcon;
    public UISprite energyIcon;
    public UISprite xpIcon;

    /// <summary>
    /// Serializable so it can be edited in the inspector. UpdateProgressBar only checks that the
    /// range is non-null before it writes text and the bar value.
    /// </summary>
    [System.Serializable]
    public class ProgressBarRange
    {
        public float min;
        public float max = 1.0f;
    }
    public ProgressBarRange xpBarRange = new ProgressBarRange();
    public ProgressBarRange confidenceBarRange = new ProgressBarRange();
    public ProgressBarRange energyBarRange = new ProgressBarRange();

    public int debugProgressBar = -1;

    /// <summary>
    /// Set to its activeState when Basic is pushed through SetMode(mode, caller), and set back to
    /// state 0 on every RemoveMode call.
    /// </summary>
    public UITogglePosition freemiumBarBasicModePosition;

    /// <summary>
    /// Starts as Street and is changed only by the private SetMode.
    /// </summary>
    private Mode mMode = Mode.Street;
    private bool diamondPromoIconActive = false;
    private bool coinPromoIconActive = false;
    /// <summary>
    /// Written by StreetSignPanelInputDelegate. UpdateStreetSign hides the panel on frames where
    /// this is false.
    /// </summary>
    private bool mStreetSignPressed = false;
    /// <summary>
    /// OnSceneLoaded resets this to false and the frame delay to 1, so the sign waits one Update
    /// before it checks whether loading has finished.
    /// </summary>
    private bool mStreetSignStarted = false;
    private int mStreetSignStartFrameDelay = 0;
    /// <summary>
    /// A one-shot request. SetMode(Tutorial) sets it, and the next Update that finds a
    /// TutorialController consumes it.
    /// </summary>
    private bool mShowTutorial = false;

    /// <summary>
    /// Found in the first Update. In Street mode their enabled state follows the tutorial stage.
    /// </summary>
    private BoxCollider mMyLifeCollider;
    private BoxCollider mMyBFCollider;
    /// <summary>
    /// These start true, so no filled sound plays when a bar is already full the first time it is
    /// seen. UpdateProgressBar clears them only after the displayed value falls below the maximum.
    /// </summary>
    private bool mPlayedSoundConfidence = true;
    private bool mPlayedSoundEnergy = true;
    public string increaseBarSoundString;
    public string barFilledSoundString;
    /// <summary>
    /// A latch that lets the popup sound play once per street-sign transition instead of on every
    /// frame the transition runs.
    /// </summary>
    private bool noMoreSound = false;

    /// <summary>
    /// Sparkle emitters that Init finds under each bar; a bar without one yields null.
    /// UpdateProgressBar then skips the emit flag, while UpdateButton skips the whole counter.
    /// </summary>
    private ButtonFX mDiamondsFX;
    private ButtonFX mCoinsFX;
    private ButtonFX mEnergyFX;
    private ButtonFX mConfidenceFX;
    private ButtonFX mXpFX;
	
    /// <summary>
    /// Each fires once whenever its animated value's CheckAndResetThreshold returns true. Update
    /// passes null for coins and diamonds, so those counters have no explosion.
    /// </summary>
    private ButtonExplosionFX mEnergyExplosionFX;
    private ButtonExplosionFX mConfidenceExplosionFX;
    private ButtonExplosionFX mXpExplosionFX;

    /// <summary>
    /// Each is shown while its bar animates and hidden otherwise. UpdateProgressBar also compares
    /// the tooltip reference against these fields to know which stat it is handling.
    /// </summary>
    private ToolTip mConfidenceToolTip;
    private ToolTip mEnergyToolTip;
    private ToolTip mXpToolTip;

    /// <summary>
    /// True once a bar's displayed value has reached its maximum. Together with the played-sound
    /// flags, they let the filled sound play only once per refill.
    /// </summary>
    private bool mBarMaxedConfidence = false;
    private bool mBarMaxedEnergy = false;
    private bool mBarMaxedExp = false;
    private bool mPlayedSoundExp;

    /// <summary>
    /// The original z of rootMainHUD, captured in Start so ShowHUDAbovePopUp can put the HUD back.
    /// </summary>
    private float mOldZ;

    /// <summary>
    /// A frame countdown set to 5 whenever the requested system-bar state changes. The native
    /// toggle waits until it reaches 0.
    /// </summary>
    private int mTimeToUpdateSuperFS = 0;
    /// <summary>
    /// The requested state of the system bar; mIsShowingSuperFS is the state last sent to native
    /// code.
    /// </summary>
    private bool mShowSuperFS = false;
    private bool mIsShowingSuperFS = false;

    /// <summary>
    /// Filled from the native device name in Start and matched each frame by lowercase substring.
    /// </summary>
    public string deviceName = string.Empty;

    /// <summary>
    /// Cached in Start only when rootMainHUD is assigned. If any is null, the matching bar update
    /// is skipped entirely.
    /// </summary>
    private UIBorderedProgressBar xpBorderedProgressBar;
    private UIBorderedProgressBar confidenceBorderedProgressBar;
    private UIBorderedProgressBar energyBorderedProgressBar;
    private SpriteText coinsText;
    private SpriteText diamondText;

    /// <summary>
    /// Entry points exported by the native androidcore library. The show and hide calls are made
    /// only from UpdateSuperFullscreen.
    /// </summary>
    [DllImport("androidcore", EntryPoint = "UnityOS_FullScreenToggleShowBar")]
    private static extern void UnityOS_FullScreenToggleShowBar();

    [DllImport("androidcore", EntryPoint = "UnityOS_FullScreenToggleHideBar")]
    private static extern void UnityOS_FullScreenToggleHideBar();

    /// <summary>
    /// Returns a pointer to an ANSI string, which Start converts with Marshal.PtrToStringAnsi.
    /// </summary>
    [DllImport("androidcore", EntryPoint = "UnityOS_GetDeviceName")]
    private static extern System.IntPtr UnityOS_GetDeviceName();

    [DllImport("androidcore", EntryPoint = "UnityOS_GetGGICode")]
    private static extern System.IntPtr UnityOS_GetGGICode();
	
    [DllImport("androidcore", EntryPoint = "UnityOS_RequestPurchase")]
    private static extern void UnityOS_RequestPurchase(string productID);
	
    /// <summary>
    /// Returns null until a controller has run its first Update, and again after the registered
    /// controller is destroyed.
    /// </summary>
    public static HUDController Instance
    {
        get
        {
            return sInstance;
        }
    }
	
	public void setJudgeState(bool temp){
		isInJudge = temp;
	}
	
	public bool isInJudge = false;
	/// <summary>
	/// When true, the back key closes job listings through BackAtJobs after two seconds instead of
	/// at once; BackAtJobs resets it to false.
	/// </summary>
	public bool delay = false;
	public bool isInJudgeScreen(){
		return isInJudge;
	}
	
    /// <summary>
    /// Runs before the first Update, so the bars, texts and device name are ready when Init and the
    /// per-frame updates use them.
    /// </summary>
    void Start()
    {
        if (rootMainHUD)
        {
            // Stored so that ShowHUDAbovePopUp(false, z) can return the HUD to this depth after
            // raising it above a popup.
            mOldZ = rootMainHUD.transform.localPosition.z;
            xpBorderedProgressBar = xpProgressBar.GetComponentInChildren<UIBorderedProgressBar>();
            confidenceBorderedProgressBar = confidenceProgressBar.GetComponentInChildren<UIBorderedProgressBar>();
            energyBorderedProgressBar = energyProgressBar.GetComponentInChildren<UIBorderedProgressBar>();
            coinsText = coinsBar.GetComponentInChildren<SpriteText>();
            diamondText = diamondsBar.GetComponentInChildren<SpriteText>();
        }
        // Read once per controller. The per-frame device checks in Update and
        // UpdateSuperFullscreen compare against this string.
        IntPtr pDevice = UnityOS_GetDeviceName();
        deviceName = Marshal.PtrToStringAnsi(pDevice);
		// Because of the static sentinel, only the first controller in a process asks native code
		// for this value.
		if(isGand==-1){
			IntPtr pCode = UnityOS_GetGGICode();
			string GGI_CODE = Marshal.PtrToStringAnsi(pCode);
			if(GGI_CODE.Equals("FSHP")){
				isGand=1;
			}else{
				isGand=0;
			}
		}
    }

    public void GoToCasino()
    {
        LoadingScreen.Load("Casino");
    }

    /// <summary>
    /// Sets the store flags before the scene load so that the premium store scene sees that it was
    /// opened from the HUD.
    /// </summary>
    public void GoToVIPStore()
    {
        if (PlayerStats.Instance)
            PlayerStats.Instance.insidePremiumStore = true;
        GridOfClothes.cameFromHudButton = true;
        LoadingScreen.Load("PremiumStore");
    }

    /// <summary>
    /// Calls the native stop only when the social plugin exists and reports ads as started.
    /// </summary>
    void StopAds()
    {
        if (SocialPlugin.Instance != null && SocialPlugin.adsStarted)
        {
            SocialPlugin.SNS_StopAds();
        }
    }

    /// <summary>
    /// Opens the gems screen of the PremiumStoreScript found under this HUD's parent. Nothing
    /// happens before the Flirting stage, and a tap while that same screen is already visible
    /// returns early instead of replaying the show animation.
    /// </summary>
    public void LoadDiamondTab()
    {
        if (PlayerStats.Instance && PlayerStats.Instance.tutorialStage >= PlayerStats.TutorialStage.Flirting)
        {
            PremiumStoreScript pss = Tools.FindFirstChild<PremiumStoreScript>(gameObject.transform.parent.gameObject);
            if (pss.IsVisible() && pss.MenuID == (int)PremiumStoreScript.ScreenID.Gems)
                return;
            // The store is hidden, switched to the new screen id and localized title, and then
            // shown with a 0.2 second animation; ads stop last.
            pss.HideAll();
            pss.MenuID = (int)PremiumStoreScript.ScreenID.Gems;
            pss.Title = LocalizationText.GetText("EXTRA_TEXT_011");
            pss.ShowAllAnimated(0.2f);
            StopAds();
        }
    }

    /// <summary>
    /// Same flow as LoadDiamondTab, aimed at the cash screen with its own title text.
    /// </summary>
    public void LoadCoinsTab()
    {
        if (PlayerStats.Instance && PlayerStats.Instance.tutorialStage >= PlayerStats.TutorialStage.Flirting)
        {
            PremiumStoreScript pss = Tools.FindFirstChild<PremiumStoreScript>(gameObject.transform.parent.gameObject);
            if (pss.IsVisible() && pss.MenuID == (int)PremiumStoreScript.ScreenID.Cash)
                return;
            pss.HideAll();
            pss.MenuID = (int)PremiumStoreScript.ScreenID.Cash;
            pss.Title = LocalizationText.GetText("EXTRA_TEXT_012");
            pss.ShowAllAnimated(0.2f);
            StopAds();
        }
    }

    /// <summary>
    /// Same flow as LoadDiamondTab, aimed at the confidence screen.
    /// </summary>
    public void LoadConfidenceTab()
    {
        if (PlayerStats.Instance && PlayerStats.Instance.tutorialStage >= PlayerStats.TutorialStage.Flirting)
        {
            PremiumStoreScript pss = Tools.FindFirstChild<PremiumStoreScript>(gameObject.transform.parent.gameObject);
            if (pss.IsVisible() && pss.MenuID == (int)PremiumStoreScript.ScreenID.Confidence)
                return;
            pss.HideAll();
            pss.MenuID = (int)PremiumStoreScript.ScreenID.Confidence;
            pss.Title = LocalizationText.GetText("EXTRA_TEXT_013");
            pss.ShowAllAnimated(0.2f);
            StopAds();
        }
    }

    /// <summary>
    /// Same flow as LoadDiamondTab, aimed at the energy screen.
    /// </summary>
    public void LoadEnergyTab()
    {
        if (PlayerStats.Instance && PlayerStats.Instance.tutorialStage >= PlayerStats.TutorialStage.Flirting)
        {
            PremiumStoreScript pss = Tools.FindFirstChild<PremiumStoreScript>(gameObject.transform.parent.gameObject);
            if (pss.IsVisible() && pss.MenuID == (int)PremiumStoreScript.ScreenID.Energy)
                return;
            pss.HideAll();
            pss.MenuID = (int)PremiumStoreScript.ScreenID.Energy;
            pss.Title = LocalizationText.GetText("EXTRA_TEXT_014");
            pss.ShowAllAnimated(0.2f);
            StopAds();
        }
    }

    /// <summary>
    /// Hides the store with no tutorial or visibility check, so it expects a PremiumStoreScript
    /// under the parent.
    /// </summary>
    public void ExitPremiumTabs()
    {
        PremiumStoreScript store = Tools.FindFirstChild<PremiumStoreScript>(gameObject.transform.parent.gameObject);
        store.HideAll();
    }

    /// <summary>
    /// The overloads let Init pass either a sprite or a GameObject. A null control yields a null
    /// effect instead of a lookup on a missing object.
    /// </summary>
    void InitSparkleFX(ref ButtonFX sparkleFX, SpriteRoot control)
    {
        sparkleFX = control != null ? control.GetComponentInChildren<ButtonFX>() : null;
    }

    void InitSparkleFX(ref ButtonFX sparkleFX, GameObject control)
    {
        sparkleFX = control != null ? control.GetComponentInChildren<ButtonFX>() : null;
    }

    /// <summary>
    /// Same null handling as InitSparkleFX, for the explosion effect used when an animated value
    /// crosses its threshold.
    /// </summary>
    void InitExplosionFX(ref ButtonExplosionFX explosionFX, SpriteRoot control)
    {
        explosionFX = control != null ? control.GetComponentInChildren<ButtonExplosionFX>() : null;
    }

    void InitExplosionFX(ref ButtonExplosionFX explosionFX, GameObject control)
    {
        explosionFX = control != null ? control.GetComponentInChildren<ButtonExplosionFX>() : null;
    }

    /// <summary>
    /// A null control leaves the tooltip null, and every later tooltip use checks for that.
    /// </summary>
    void InitializeToolTip(ref ToolTip toolTip, GameObject control)
    {
        toolTip = (control != null) ? control.GetComponentInChildren<ToolTip>() : null;
    }
    /// <summary>
    /// Runs once, from the first Update that registers this instance. It caches the effects and
    /// tooltips from the bars, applies the default mode and then hides all three tooltips.
    /// </summary>
    void Init()
    {
        InitSparkleFX(ref mCoinsFX, coinsBar);
        InitSparkleFX(ref mDiamondsFX, diamondsBar);
        InitSparkleFX(ref mEnergyFX, energyProgressBar);
        InitSparkleFX(ref mConfidenceFX, confidenceProgressBar);
        InitSparkleFX(ref mXpFX, xpProgressBar);

        InitExplosionFX(ref mEnergyExplosionFX, energyProgressBar);
        InitExplosionFX(ref mConfidenceExplosionFX, confidenceProgressBar);
        InitExplosionFX(ref mXpExplosionFX, xpProgressBar);

        InitializeToolTip(ref mConfidenceToolTip, confidenceProgressBar);
        InitializeToolTip(ref mEnergyToolTip, energyProgressBar);
        InitializeToolTip(ref mXpToolTip, xpProgressBar);

        // Pushes a stack entry owned by this HUD, which RemoveMode falls back to once other
        // callers pop their modes.
        SetDefaultMode();

        if (mXpToolTip)
            mXpToolTip.Hide();

        if (mConfidenceToolTip)
            mConfidenceToolTip.Hide();

        if (mEnergyToolTip)
            mEnergyToolTip.Hide();
    }

    /// <summary>
    /// Called per scene with a localization key for the street name. It fills the sign text,
    /// re-arms the sign's delayed intro, empties the mode stack and applies the default mode again.
    /// </summary>
    public void OnSceneLoaded(string streetName)
    {
        if (streetSign)
        {
            PlayerStats stats = PlayerStats.Instance;
            if (stats)
            {
                SpriteText text = streetSign.GetComponentInChildren<SpriteText>();
                if (text)
                {
                    // The localized text is used as a format string, and its {0} placeholder
                    // receives the player's name from PlayerStats.
                    text.Text = string.Format(LocalizationText.GetText(streetName), stats.name);
                }
            }
        }
        if (streetSignPanel)
        {
            mStreetSignStarted = false;
            mStreetSignStartFrameDelay = 1;
            // The input delegate is added on every scene load, after the started flag and the
            // one-frame delay are reset.
            streetSignPanel.AddInputDelegate(StreetSignPanelInputDelegate);
        }
        // Clearing first leaves the default entry pushed just below as the only one on the stack.
        if (mHudModeStack != null)
            mHudModeStack.Clear();

        SetDefaultMode();
    }

    void StartStreetSign()
    {
        if (streetSignPanel)
        {
            streetSignPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        }
    }

    /// <summary>
    /// Only the registered instance clears the static, so destroying a duplicate leaves the active
    /// HUD reachable.
    /// </summary>
    void OnDestroy()
    {
        if (sInstance == this)
            sInstance = null;
    }

    /// <summary>
    /// Logs the finished transition and registers itself again as a temporary delegate, so it is
    /// called for the next completion too.
    /// </summary>
    void TransitionCompleteDelegate(UIPanelBase panel, EZTransition transition)
    {
        Debug.Log("Transition complete: " + transition.name);
        streetSignPanel.AddTempTransitionDelegate(TransitionCompleteDelegate);
    }

    /// <summary>
    /// A press, move or no-change event, or a drag that hits a collider, marks the sign as held.
    /// Any other event, such as a release, clears the mark so UpdateStreetSign can hide the panel.
    /// </summary>
    void StreetSignPanelInputDelegate(ref POINTER_INFO ptr)
    {
        // only take it when the controls of the street sign has been clicked
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS ||
            ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE ||
            ptr.evt == POINTER_INFO.INPUT_EVENT.NO_CHANGE ||
            (ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG && ptr.hitInfo.collider != null) ||
            ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE)
        {
            mStreetSignPressed = true;
        }
        else
        {
            mStreetSignPressed = false;
        }
    }

    // Inner class to keep track of HUD Modes
    private class HudModeObject
    {
        /// <summary>
        /// One stack entry: the mode and the object that pushed it. RemoveMode matches entries by
        /// this caller reference.
        /// </summary>
        public GameObject caller;
        public Mode hudMode;
    }

    /// <summary>
    /// Removes the oldest entry pushed by caller and applies the mode of the newest remaining
    /// entry. Example: with a stack of Street by HUD, Basic by A and Menu by B, RemoveMode(A)
    /// leaves Street and Menu and applies Menu; RemoveMode(B) then applies Street. If caller has no
    /// entry, or the stack becomes empty, the current mode stays.
    /// </summary>
    public void RemoveMode(GameObject caller)
    {
        HudModeObject objFound = null;
        foreach (HudModeObject hudModeObj in mHudModeStack)
        {
            if (hudModeObj.caller == caller)
            {
                objFound = hudModeObj;
                break;
            }
        }

        // The freemium bar goes back to state 0 even when caller had no entry on the stack.
        if (freemiumBarBasicModePosition)
            freemiumBarBasicModePosition.currentState = 0;

        if (objFound != null)
        {
            mHudModeStack.Remove(objFound);
            if (mHudModeStack.Count > 0)
            {
                HudModeObject previousStackedHud = mHudModeStack[mHudModeStack.Count - 1];
                if (previousStackedHud != null)
                {
                    SetMode(previousStackedHud.hudMode);
                }
            }
        }
    }
	
    /// <summary>
    /// The newest entry is last. OnSceneLoaded clears the list.
    /// </summary>
    private List<HudModeObject> mHudModeStack = new List<HudModeObject>();
    /// <summary>
    /// Pushes a new entry even when the same caller already has one, so a caller that sets two
    /// modes needs two RemoveMode calls to drop both.
    /// </summary>
    public void SetMode(Mode mode, GameObject caller)
    {
        HudModeObject obj = new HudModeObject();
        obj.hudMode = mode;
        obj.caller = caller;
        mHudModeStack.Add(obj);
        if (mode == Mode.Basic && freemiumBarBasicModePosition)
            freemiumBarBasicModePosition.currentState = freemiumBarBasicModePosition.activeState;
        SetMode(mode);
    }

    /// <summary>
    /// Applies a mode at once without touching the stack. It places the optional buttons, enables
    /// the widget set for the mode through UITools.EnableRecursive, shows or hides the quest bar
    /// and store panel, and finally applies tutorial-stage limits to the freemium buttons.
    /// </summary>
    private void SetMode(Mode mode)
    {
        mMode = mode;

        bool hasFreeSpin = Casino.HasFreeSpin();
        bool hasNewShopItems = false;
        // The profile string is parsed only when it is non-empty, and bool.Parse accepts only true
        // or false text. New shop items also count only from the Flirting stage onward.
        if (Profile.Instance.GetString("ShopHasNewItems") != string.Empty)
        {
            hasNewShopItems = bool.Parse(Profile.Instance.GetString("ShopHasNewItems")) && PlayerStats.Instance.tutorialStage >= PlayerStats.TutorialStage.Flirting;
        }
			
        // The buttons are placed even in modes that hide them, so they sit in the right slot when
        // a later mode enables them.
        if (hasFreeSpin)
        {			
            btnFreeSpin.transform.localPosition = BottomTempPosition.localPosition;
            btnNewShopItems.transform.localPosition = TopTempPosition.localPosition;
        }
        else
        {
            btnNewShopItems.transform.localPosition = BottomTempPosition.localPosition;
        }		
		
        switch (mMode)
        {
            // Turns off every widget, including both promo icons, whatever the sale flags say, and
            // hides the quest bar and store panel.
            case Mode.Hidden:
                UITools.EnableRecursive(hudBackgroundParent, false);
                UITools.EnableRecursive(xpProgressBar, false);
                UITools.EnableRecursive(diamondsBar, false);
                UITools.EnableRecursive(coinsBar, false);
                UITools.EnableRecursive(btnIGP, false);
                UITools.EnableRecursive(streetSign, false);
                UITools.EnableRecursive(btnMyLife, false);
                UITools.EnableRecursive(btnFreeSpin, false);
                UITools.EnableRecursive(btnNewShopItems, false);
                UITools.EnableRecursive(btnMyBoyfriend, false);
                UITools.EnableRecursive(confidenceProgressBar, false);
                UITools.EnableRecursive(energyProgressBar, false);
                UITools.EnableRecursive(diamondPromoIcon, false);
                UITools.EnableRecursive(coinPromoIcon, false);
                mShowTutorial = false;

                if (questBar)
                    questBar.Hide(true);

                if (storePanel)
                    storePanel.Hide(true);
                break;
            // Keeps only XP, currencies and the IGP button. Promo icons are turned on when their
            // flags are set; otherwise this mode leaves them as they were.
            case Mode.Basic:
                UITools.EnableRecursive(hudBackgroundParent, false);
                UITools.EnableRecursive(xpProgressBar, true);
                UITools.EnableRecursive(diamondsBar, true);
                UITools.EnableRecursive(coinsBar, true);
                UITools.EnableRecursive(btnIGP, true);
                UITools.EnableRecursive(streetSign, false);
                UITools.EnableRecursive(btnMyLife, false);
                UITools.EnableRecursive(btnFreeSpin, false);
                UITools.EnableRecursive(btnNewShopItems, false);
                UITools.EnableRecursive(btnMyBoyfriend, false);
                UITools.EnableRecursive(confidenceProgressBar, false);
                UITools.EnableRecursive(energyProgressBar, false);
                if (diamondPromoIconActive)
                {
                    UITools.EnableRecursive(diamondPromoIcon, true);
                }
                if (coinPromoIconActive)
                {
                    UITools.EnableRecursive(coinPromoIcon, true);
                }
                mShowTutorial = false;

                if (questBar)
                    questBar.Hide(true);

                if (storePanel)
                    storePanel.Hide(true);
                break;
            // The only mode in which the free-spin and new-items buttons follow their data; every
            // other mode turns them off.
            case Mode.Street:
                UITools.EnableRecursive(hudBackgroundParent, true);
                UITools.EnableRecursive(xpProgressBar, true);
                UITools.EnableRecursive(diamondsBar, true);
                UITools.EnableRecursive(coinsBar, true);
                UITools.EnableRecursive(btnIGP, true);
                UITools.EnableRecursive(btnMyLife, true);
                UITools.EnableRecursive(btnFreeSpin, hasFreeSpin);
                UITools.EnableRecursive(btnNewShopItems, hasNewShopItems);
                UITools.EnableRecursive(btnMyBoyfriend, true);
                UITools.EnableRecursive(streetSign, true);
                UITools.EnableRecursive(confidenceProgressBar, true);
                UITools.EnableRecursive(energyProgressBar, true);
                if (diamondPromoIconActive)
                {
                    UITools.EnableRecursive(diamondPromoIcon, true);
                }
                if (coinPromoIconActive)
                {
                    UITools.EnableRecursive(coinPromoIcon, true);
                }
                mShowTutorial = false;

                if (questBar)
                    questBar.Hide(false);

                if (storePanel)
                    storePanel.Hide(true);
                break;
            // Like Showdown, but the quest bar stays visible and the next Update asks
            // TutorialController to refresh.
            case Mode.Tutorial:
                UITools.EnableRecursive(hudBackgroundParent, true);
                UITools.EnableRecursive(xpProgressBar, true);
                UITools.EnableRecursive(diamondsBar, true);
                UITools.EnableRecursive(coinsBar, true);
                UITools.EnableRecursive(btnIGP, true);
                UITools.EnableRecursive(streetSign, false);
                UITools.EnableRecursive(btnMyLife, false);
                UITools.EnableRecursive(btnFreeSpin, false);
                UITools.EnableRecursive(btnNewShopItems, false);
                UITools.EnableRecursive(btnMyBoyfriend, false);
                UITools.EnableRecursive(confidenceProgressBar, true);
                UITools.EnableRecursive(energyProgressBar, true);
                UITools.EnableRecursive(diamondPromoIcon, false);
                UITools.EnableRecursive(coinPromoIcon, false);
                mShowTutorial = true;

                if (questBar)
                    questBar.Hide(false);

                if (storePanel)
                    storePanel.Hide(true);
                break;
            // Shows the stat bars and currencies but no navigation buttons, sign, quest bar or
            // promo icons.
            case Mode.Showdown:
                UITools.EnableRecursive(hudBackgroundParent, true);
                UITools.EnableRecursive(xpProgressBar, true);
                UITools.EnableRecursive(diamondsBar, true);
                UITools.EnableRecursive(coinsBar, true);
                UITools.EnableRecursive(btnIGP, true);
                UITools.EnableRecursive(btnMyLife, false);
                UITools.EnableRecursive(btnFreeSpin, false);
                UITools.EnableRecursive(btnNewShopItems, false);
                UITools.EnableRecursive(btnMyBoyfriend, false);
                UITools.EnableRecursive(streetSign, false);
                UITools.EnableRecursive(confidenceProgressBar, true);
                UITools.EnableRecursive(energyProgressBar, true);
                UITools.EnableRecursive(diamondPromoIcon, false);
                UITools.EnableRecursive(coinPromoIcon, false);
                mShowTutorial = false;

                if (questBar)
                    questBar.Hide(true);

                if (storePanel)
                    storePanel.Hide(true);
                break;
            // Hides the background and navigation buttons while keeping the stat bars and
            // currencies, so the store screens can be drawn over them.
            case Mode.PremiumStore:
                UITools.EnableRecursive(hudBackgroundParent, false);
                UITools.EnableRecursive(xpProgressBar, true);
                UITools.EnableRecursive(diamondsBar, true);
                UITools.EnableRecursive(coinsBar, true);
                UITools.EnableRecursive(btnIGP, true);
                UITools.EnableRecursive(streetSign, false);
                UITools.EnableRecursive(btnMyLife, false);
                UITools.EnableRecursive(btnFreeSpin, false);
                UITools.EnableRecursive(btnNewShopItems, false);
                UITools.EnableRecursive(btnMyBoyfriend, false);
                UITools.EnableRecursive(confidenceProgressBar, true);
                UITools.EnableRecursive(energyProgressBar, true);
                if (diamondPromoIconActive)
                {
                    UITools.EnableRecursive(diamondPromoIcon, true);
                }
                if (coinPromoIconActive)
                {
                    UITools.EnableRecursive(coinPromoIcon, true);
                }
                mShowTutorial = false;

                if (questBar)
                    questBar.Hide(true);

                if (storePanel)
                    storePanel.Hide(true);
                break;
            // Reached by Store. It matches Street except that the optional buttons are off and
            // storePanel is shown.
            default:
                UITools.EnableRecursive(hudBackgroundParent, true);
                UITools.EnableRecursive(xpProgressBar, true);
                UITools.EnableRecursive(diamondsBar, true);
                UITools.EnableRecursive(coinsBar, true);
                UITools.EnableRecursive(btnIGP, true);
                UITools.EnableRecursive(btnMyLife, true);
                UITools.EnableRecursive(btnFreeSpin, false);
                UITools.EnableRecursive(btnNewShopItems, false);
                UITools.EnableRecursive(btnMyBoyfriend, true);
                UITools.EnableRecursive(streetSign, true);
                UITools.EnableRecursive(confidenceProgressBar, true);
                UITools.EnableRecursive(energyProgressBar, true);
                if (diamondPromoIconActive)
                {
                    UITools.EnableRecursive(diamondPromoIcon, true);
                }
                if (coinPromoIconActive)
                {
                    UITools.EnableRecursive(coinPromoIcon, true);
                }
                mShowTutorial = false;

                if (questBar)
                    questBar.Hide(false);

                if (storePanel)
                    storePanel.Hide(false);
                break;
            // Keeps the background, quest bar and stat bars but hides the navigation buttons and
            // sign.
            case Mode.Menu:
                UITools.EnableRecursive(hudBackgroundParent, true);
                UITools.EnableRecursive(xpProgressBar, true);
                UITools.EnableRecursive(diamondsBar, true);
                UITools.EnableRecursive(coinsBar, true);
                UITools.EnableRecursive(btnIGP, true);
                UITools.EnableRecursive(btnMyLife, false);
                UITools.EnableRecursive(btnFreeSpin, false);
                UITools.EnableRecursive(btnNewShopItems, false);
                UITools.EnableRecursive(btnMyBoyfriend, false);
                UITools.EnableRecursive(streetSign, false);
                UITools.EnableRecursive(confidenceProgressBar, true);
                UITools.EnableRecursive(energyProgressBar, true);
                if (diamondPromoIconActive)
                {
                    UITools.EnableRecursive(diamondPromoIcon, true);
                }
                if (coinPromoIconActive)
                {
                    UITools.EnableRecursive(coinPromoIcon, true);
                }
                mShowTutorial = false;

                if (questBar)
                    questBar.Hide(false);

                if (storePanel)
                    storePanel.Hide(true);
                break;
        }

        // At stage Flirting with isGand equal to 1, only the first two freemium buttons are
        // disabled; at any earlier stage all of them are; at later stages this block leaves them
        // alone.
        if (PlayerStats.Instance != null)
        {
            if (isGand == 1 && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Flirting){
				EnablePremiumButtons2(false);
            }
            else if (PlayerStats.Instance.tutorialStage < PlayerStats.TutorialStage.Flirting)
                EnablePremiumButtons(false);
        }
    }
	
	
    /// <summary>
    /// Toggles only indices 0 and 1 of freemiumBtns. An array with fewer than two entries just
    /// toggles what exists.
    /// </summary>
    public void EnablePremiumButtons2(bool state)
    {
	  int ctn = freemiumBtns.Length;
	  for (int i = 0; i < ctn; i++)
	  {
		  if (i==0 || i==1){
			UITools.EnableRecursive(freemiumBtns[i], state);
		  }
	  }
    }	

    /// <summary>
    /// Toggles every entry of freemiumBtns.
    /// </summary>
    public void EnablePremiumButtons(bool state)
    {
	  int ctn = freemiumBtns.Length;
	  for (int i = 0; i < ctn; i++)
	  {
		  UITools.EnableRecursive(freemiumBtns[i], state);
	  }
    }	

    /// <summary>
    /// Pushes Store when a Store instance exists and Street otherwise, with this HUD as the caller.
    /// </summary>
    public void SetDefaultMode()
    {
        if (Store.Instance)
            SetMode(Mode.Store, gameObject);
        else
            SetMode(Mode.Street, gameObject);
    }

    /// <summary>
    /// The per-frame update of one stat bar (confidence, energy or XP). It advances the animated
    /// value toward currentValue, fires effects, tracks when the bar fills so the filled sound
    /// plays once, shows the tooltip while animating, writes the current/max text and sets the
    /// bordered bar to displayValue divided by maxBarValue. The tooltip argument identifies which
    /// stat's flags are touched.
    /// </summary>
    void UpdateProgressBar(ToolTip tooltipPanel, ref GameObject bar, ButtonFX buttonFX, ButtonExplosionFX explosionFX, HUDAnimatedValue animatedValue, float currentValue, int maxBarValue, bool updateText, ProgressBarRange range, UISprite sprite, UIBorderedProgressBar progressBar)
    {
        if (bar != null && sprite && progressBar)
        {
            bool emit = false;
            float displayValue = currentValue;
            // Without an animated value, the bar simply shows currentValue.
            if (animatedValue != null)
            {
                UpdateAnimatedValue(animatedValue, currentValue, Time.deltaTime, sprite.enabled);
                displayValue = animatedValue.displayValue;
                // Sparkles emit only on frames where the icon is visible and the value is rising.
                emit = (sprite.enabled && animatedValue.isIncreasing);

                if (explosionFX != null && animatedValue.CheckAndResetThreshold())
                {
                    explosionFX.Create();
                }

                // Confidence trace: the bar shown full at start sets the maxed flag, but the
                // played flag is already true, so no sound plays. A later drop below max clears
                // both flags; when the value climbs back to max the flag is set, and on the next
                // frame the filled sound plays once.
                if (tooltipPanel == mConfidenceToolTip)
                {
                    if (!mBarMaxedConfidence)
                    {
                        if (animatedValue.displayValue >= maxBarValue)
                        {
                            mBarMaxedConfidence = true;
                        }
                    }
                    else
                    {
                        if (!mPlayedSoundConfidence)
                        {
                            PlaySound(barFilledSoundString);
                            mPlayedSoundConfidence = true;
                        }
                        if (animatedValue.displayValue < maxBarValue)
                        {
                            mBarMaxedConfidence = false;
                            mPlayedSoundConfidence = false;
                        }
                    }
                    // The exact equality with the target stops further updates. UpdateHUDData has
                    // to set the flag again after the stat changes.
                    if (animatedValue.displayValue == currentValue)
                    {
                        mConfidenceShouldBeUpdating = false;
                    }
                }
                else if (tooltipPanel == mEnergyToolTip)
                {
                    if (!mBarMaxedEnergy)
                    {
                        if (animatedValue.displayValue >= maxBarValue)
                        {
                            mBarMaxedEnergy = true;
                        }
                    }
                    else
                    {
                        if (!mPlayedSoundEnergy)
                        {
                            PlaySound(barFilledSoundString);
                            mPlayedSoundEnergy = true;
                        }
                        if (animatedValue.displayValue < maxBarValue)
                        {
                            mBarMaxedEnergy = false;
                            mPlayedSoundEnergy = false;
                        }
                    }
                    if (animatedValue.displayValue == currentValue)
                    {
                        mEnergyShouldBeUpdating = false;
                    }
                }
                else if (tooltipPanel == mXpToolTip)
                {
                    // XP is treated as full from the player's stored progress rather than from the
                    // displayed value, since the displayed XP value also carries the level.
                    if (!mBarMaxedExp)
                    {                        
                        if (PlayerStats.Instance && PlayerStats.Instance.progress >= 1)
                        {
                            mBarMaxedExp = true;
                        }
                    }
                    else
                    {
                        if (!mPlayedSoundExp)
                        {
                            PlaySound(barFilledSoundString);
                            mPlayedSoundExp = true;
                        }
                        if (animatedValue.displayValue - (int)animatedValue.displayValue < 1.0f)
                        {
                            mBarMaxedExp = false;
                            mPlayedSoundExp = false;
                        }
                    }

                    // The increase sound plays on every frame the XP value rises, unless the HUD
                    // is hidden.
                    if (animatedValue.isIncreasing && mMode != Mode.Hidden)
                    {
                        PlaySound(increaseBarSoundString);
                    }
                    if (animatedValue.displayValue == currentValue)
                    {
                        mXPShouldBeUpdating = false;
                    }
                }
            }

            // The tooltip is shown for as long as the value animates, then hidden.
            if (animatedValue.isAnimating)
            {
                if (tooltipPanel)
                    tooltipPanel.Show();
            }
            else
            {
                if (tooltipPanel)
                    tooltipPanel.Hide();
            }

            if (buttonFX != null)
            {
                buttonFX.emit = emit;
            }
            // Example: a displayValue of 7.3 with maxBarValue 10 writes 8/10, because the current
            // value is rounded up, and sets the bordered bar to 0.73.
            if (bar != null && range != null)
            {
                if (updateText && tooltipPanel)
                {
                    SpriteText text = tooltipPanel.GetComponentInChildren<SpriteText>();
                    if (text)
                    {
                        string fromLevelString = LocalizationText.GetFormattedNumber(Mathf.Ceil(displayValue), false, false);
                        string toLevelString = LocalizationText.GetFormattedNumber(maxBarValue, false, false);
                        text.Text = fromLevelString + "/" + toLevelString;
                    }
                }

                // Update the border progress bar
                progressBar.SetValue(displayValue/maxBarValue);               
            }
        }
    }

    /// <summary>
    /// The per-frame update of a currency counter. It is skipped unless the button, text, sprite
    /// and emitter are all present. The number shown is the animated value truncated to an int, so
    /// 1234.9 displays as the formatted 1234.
    /// </summary>
    void UpdateButton(ref GameObject button, ButtonFX fx, ButtonExplosionFX explosionFX, HUDAnimatedValue animatedValue, float currentValue, UISprite sprite, SpriteText text)
    {
        if (button != null && text && sprite && fx)
        {            
            UpdateAnimatedValue(animatedValue, currentValue, Time.deltaTime, sprite.enabled);                        
            int intValue = (int)animatedValue.displayValue;
            text.Text = LocalizationText.GetFormattedNumber(intValue, false, false);
            fx.emit = (sprite.enabled && animatedValue.isIncreasing);

            if (explosionFX != null && animatedValue.CheckAndResetThreshold())
            {
                explosionFX.Create();
            }

            // The increase sound plays on every frame the counter rises, unless the HUD is hidden.
            if (animatedValue.isIncreasing && mMode != Mode.Hidden)
            {
                PlaySound(increaseBarSoundString);
            }

            // Matches the counter by reference against the coin and diamond fields to clear the
            // right update flag once the animation reaches the stored value.
            if (animatedValue.displayValue == currentValue)
            {
                if (button == coinsBar)
                    mCoinsShouldBeUpdating = false;
                if (button == diamondsBar)
                    mDiamondsShouldBeUpdating = false;                
            }
        }
    }

    /// <summary>
    /// Runs every frame. It first starts the sign once per scene, after the frame delay and after
    /// loading, then manages the popup-sound latch and hides the panel when it is released.
    /// </summary>
    void UpdateStreetSign()
    {
        if (!mStreetSignStarted)
        {
            // Counts down the delay that OnSceneLoaded set to one frame.
            if (mStreetSignStartFrameDelay > 0)
            {
                mStreetSignStartFrameDelay--;
            }
            else
            {
                // Waits while a loading screen exists and is not Ready; with no loading screen,
                // the sign starts at once.
                if (LoadingScreen.Instance == null || LoadingScreen.Instance.stage == LoadingScreen.Stage.Ready)
                {
                    if (streetSign != null)
                    {
                        UIWidget widget = streetSign.GetComponentInChildren<UIWidget>();
                        if (widget != null && widget.enabled)
                        {
                            StartStreetSign();
                        }
                    }
                    // The sign is marked as started even when its widget is disabled, so a sign
                    // hidden at that moment is not brought in later in the same scene.
                    mStreetSignStarted = true;
                }
            }
        }

        if (streetSignPanel != null)
        {
            EZTransition transitionIn = streetSignPanel.GetTransition(UIPanelManager.SHOW_MODE.BringInForward);
            EZTransition transitionOut = streetSignPanel.GetTransition(UIPanelManager.SHOW_MODE.DismissForward);

            // The popup sound plays once when either transition starts, and only in Street or
            // Store mode; the latch blocks repeats during the same transition.
            if (transitionIn.IsRunning() ||
               transitionOut.IsRunning())
            {
                if (!noMoreSound)
                {
                    if (mMode == Mode.Street || mMode == Mode.Store)
                    {
                        PlaySound("sfx_menu_popup");
                    }
                    noMoreSound = true;
                }
            }            

            // The latch is released only once both transitions have stopped, which arms the sound
            // for the next transition.
            if (!transitionIn.IsRunning() &&
                !transitionOut.IsRunning() &&
                noMoreSound)
            {
                noMoreSound = false;
            }

            // Outside the intro, the panel is hidden on any frame it is not held.
            if (!mStreetSignPressed && !transitionIn.IsRunning())
            {
                streetSignPanel.Hide();
            }
        }        
    }


    /// <summary>
    /// Advances the value by the frame time only while its icon is visible, so a hidden bar keeps
    /// its old display and catches up once shown.
    /// </summary>
    void UpdateAnimatedValue(HUDAnimatedValue animatedValue, float value, float secondElapsed, bool isVisible)
    {
        if(isVisible)
        {
            animatedValue.Update(value, secondElapsed);
        }
    }

    /// <summary>
    /// XP uses a value from HUDData that encodes level and progress together. UpdateProgressBar
    /// animates that value with a maximum of 1 and no generic text; this method then decodes the
    /// displayed value into a level and a fraction for the bar, the label and the XP tooltip.
    /// </summary>
    void UpdateXpBar(HUDData hudData, PlayerStats stats)
    {
        // The bar is looked up again on each call. The value set below overwrites what
        // UpdateProgressBar wrote to the same bar through the cached field.
        UIBorderedProgressBar xpBorderedProgressBar = xpProgressBar.GetComponentInChildren<UIBorderedProgressBar>();
        SpriteText xpProgressBarLabel = xpProgressBar.GetComponentInChildren<SpriteText>();
        if(xpProgressBarLabel != null && xpBorderedProgressBar != null && hudData.progress != null)
        {            
            UpdateProgressBar(mXpToolTip, ref xpProgressBar, mXpFX, mXpExplosionFX, hudData.progress, HUDData.EncodeProgressAndLevel(stats.progress, stats.level), 1, false, xpBarRange, xpIcon, this.xpBorderedProgressBar);

            // Update Level info
            float progress = 0;
            int level = 0;
            // Decodes the animated value rather than the player's stats, so the level label and
            // bar fill move with the animation.
            HUDData.DecodeProgressAndLevel(hudData.progress.displayValue, ref progress, ref level);
            xpBorderedProgressBar.SetValue(progress);
            xpProgressBarLabel.Text = level.ToString();

            PlayerStats playerStats = PlayerStats.Instance;
            if (playerStats != null && mXpToolTip != null)
            {
                SpriteText text = mXpToolTip.GetComponentInChildren<SpriteText>();
                if (text != null)
                {
                    // Example: a displayed value of 4.25 gives toLevel 5 and fromLevel 4. For a
                    // whole 4.0 the ceiling and floor are equal, so toLevel is raised to 5 and the
                    // tooltip still spans levels 4 to 5.
                    int toLevel = (int)Mathf.Ceil(hudData.progress.displayValue);
                    if (toLevel == Mathf.Floor(hudData.progress.displayValue))
                    {
                        toLevel += 1;
                    }
                    int fromLevel = toLevel - 1;
                    int fromLevelIndex = PlayerStats.LevelToLevelIndex(fromLevel);
                    int toLevelIndex = PlayerStats.LevelToLevelIndex(toLevel);                                        
                    // Interpolates XP between the two level thresholds by the decoded fraction.
                    // Thresholds of 1000 and 1500 with progress 0.4 give 1200, and the tooltip
                    // then reads 1200/1500 in the localized number format.
                    int displayXP = Mathf.RoundToInt((playerStats.XPForLevelIndex(toLevelIndex) - playerStats.XPForLevelIndex(fromLevelIndex)) * progress + playerStats.XPForLevelIndex(fromLevelIndex));
                    string fromLevelXPString = LocalizationText.GetFormattedNumber(displayXP, false, false);
                    string toLevelXPString = LocalizationText.GetFormattedNumber(playerStats.XPForLevelIndex(toLevelIndex), false, false);
                    text.Text = fromLevelXPString + "/" + toLevelXPString;
                }
            }
        }
    }
	
	/// <summary>
	/// Names the five animated HUD values that UpdateHUDData can refresh.
	/// </summary>
	public enum HUDDataValue
	{
		XP, Diamonds, Coins, Confidence, Energy
	}
	
	/// <summary>
	/// Game code calls this after changing a value to restart its per-frame update. The updater
	/// clears the flag again once the animation reaches the target.
	/// </summary>
	public void UpdateHUDData(HUDDataValue hudDataType)
	{
		switch(hudDataType)
		{
		case HUDDataValue.XP: mXPShouldBeUpdating = true; break;
		case HUDDataValue.Diamonds: mDiamondsShouldBeUpdating = true; break;
		case HUDDataValue.Coins: mCoinsShouldBeUpdating = true; break;
		case HUDDataValue.Confidence: mConfidenceShouldBeUpdating = true; break;
		case HUDDataValue.Energy: mEnergyShouldBeUpdating = true; break;
		}
	}
	
	/// <summary>
	/// All flags start true, so every bar and counter syncs with the player's stats after loading.
	/// </summary>
	private bool mXPShouldBeUpdating = true;
	private bool mDiamondsShouldBeUpdating = true;
	private bool mCoinsShouldBeUpdating = true;
	private bool mConfidenceShouldBeUpdating = true;
	private bool mEnergyShouldBeUpdating = true;
	
    /// <summary>
    /// Records the wanted system-bar state. Only a change resets the 5-frame countdown, so
    /// repeating the same request every frame does not postpone it.
    /// </summary>
    public void ShowHideSuperFullscreen(bool show)
    {
        if (mShowSuperFS != show)
        {
            mShowSuperFS = show;
            mTimeToUpdateSuperFS = 5;
        }
    }

    /// <summary>
    /// After the countdown, on devices whose lowercase name contains one of the listed substrings,
    /// calls the native show or hide entry point only when the state last sent differs from the
    /// request. On other devices no native call is made.
    /// </summary>
    void UpdateSuperFullscreen()
    {
        if (mTimeToUpdateSuperFS > 0)
        {
            mTimeToUpdateSuperFS--;
        }
        else
        {
            if (deviceName.ToLower().Contains("kindle") ||
                deviceName.ToLower().Contains("kfot") ||
                deviceName.ToLower().Contains("kftt") ||
                deviceName.ToLower().Contains("bowser") ||
                deviceName.ToLower().Contains("blaze"))
            {
                if (mShowSuperFS)
                {
                    if (!mIsShowingSuperFS)
                    {
                        UnityOS_FullScreenToggleShowBar();
                        mIsShowingSuperFS = true;
                    }
                }
                else 
                {
                    if (mIsShowingSuperFS)
                    {
                        UnityOS_FullScreenToggleHideBar();
                        mIsShowingSuperFS = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The per-frame driver. In order: registration and one-time Init, banner scaling, street sign,
    /// fullscreen, stat bars and refill timers, the tutorial request, collider gating, promo icons,
    /// the back and menu keys, and finally the dress-up message rewrite.
    /// </summary>
    void Update()
    {
        // The first controller to reach Update while no instance is registered claims the
        // singleton and runs Init. Another controller alive at the same time skips Init for as
        // long as the first stays registered.
        if (sInstance == null)
        {
            sInstance = this;
            Init();

            if (mMyLifeCollider == null &&
                btnMyLife)
            {
                mMyLifeCollider = btnMyLife.GetComponentInChildren<BoxCollider>();
            }
			
            if (mMyBFCollider == null &&
                btnMyBoyfriend)
            {
                mMyBFCollider = btnMyBoyfriend.GetComponentInChildren<BoxCollider>();
            }
        }

        // Any object named HUD Top Banner is scaled to double width on each frame it exists.
        if(GameObject.Find("HUD Top Banner"))
		{
			GameObject hudBanner = GameObject.Find("HUD Top Banner");
			hudBanner.transform.localScale = new Vector3(2f,1f,1f);
		}
		
        UpdateStreetSign();

        UpdateSuperFullscreen();

        // Only four of the substrings tested in UpdateSuperFullscreen are checked here. On
        // matching devices the bar is requested everywhere except in Store mode.
        if (deviceName.ToLower().Contains("kfot") ||
			deviceName.ToLower().Contains("kftt") ||
			deviceName.ToLower().Contains("bowser") ||
			deviceName.ToLower().Contains("blaze"))
        {
			if(mMode == Mode.Store)
			{
				ShowHideSuperFullscreen(false);
			}
			else
			{
				ShowHideSuperFullscreen(true);
			}
        }
        else
        {
			// On other devices, once loading is done, the bar is requested hidden in Street or
			// Store mode or while the level-up or quest popup is pushed; otherwise the previous
			// request stands.
			if(LoadingScreen.Instance.GetLoadingStage() == 0)
			{
				// Street or Casino or Popup
				if(mMode == Mode.Street || mMode == Mode.Store || LevelUpUI.Instance.IsPushed() || QuestUIController.Instance.IsPushed())
				{
					ShowHideSuperFullscreen(false);
				}
			}
        }

        PlayerStats stats = PlayerStats.Instance;
        HUDData hudData = HUDData.Instance;

        if (hudData != null)
        {
			if (stats != null)
			{
				// Each value updates only while its flag is set, and the flags clear once the
				// animation matches the stats.
				if(mXPShouldBeUpdating)
					UpdateXpBar(hudData, stats);
				if(mDiamondsShouldBeUpdating)
					UpdateButton(ref diamondsBar, mDiamondsFX, null, hudData.diamonds, stats.diamonds, diamondIcon, diamondText);
				if(mCoinsShouldBeUpdating)
					UpdateButton(ref coinsBar, mCoinsFX, null, hudData.coins, stats.coins, coinIcon, coinsText);
				if(mConfidenceShouldBeUpdating)
					UpdateProgressBar(mConfidenceToolTip, ref confidenceProgressBar, mConfidenceFX, mConfidenceExplosionFX, hudData.confidence, stats.confidence, stats.maxConfidence, true, confidenceBarRange, confidenceIcon, confidenceBorderedProgressBar);
				if(mEnergyShouldBeUpdating)
					UpdateProgressBar(mEnergyToolTip, ref energyProgressBar, mEnergyFX, mEnergyExplosionFX, hudData.energy, stats.energy, stats.maxEnergy, true, energyBarRange, energyIcon, energyBorderedProgressBar);
			}
            // Example: a next tick 65 seconds away shows 01:05. When the stat is full, the timer
            // text is blanked instead.
            if (stats != null && RegeneratePlayerStats.Instance != null)
            {
                if (stats.confidence < stats.maxConfidence)
                {
                    TimeSpan ts = TimeSpan.Zero;
                    ts = RegeneratePlayerStats.Instance.confidenceRegen.nextUpdate - Tools.GetCurrentTime();

                    if (confidenceRefillTimer != null)
                    {
                        confidenceRefillTimer.Text = TimeSpanToReadableString(ts);
                    }
                }
                else
                {
                    if (confidenceRefillTimer != null)
                    {
                        confidenceRefillTimer.Text = string.Empty;
                    }
                }

                if (stats.energy < stats.maxEnergy)
                {
                    TimeSpan ts = TimeSpan.Zero;
                    ts = RegeneratePlayerStats.Instance.energyRegen.nextUpdate - Tools.GetCurrentTime();

                    if (energyRefillTimer != null)
                    {
                        energyRefillTimer.Text = TimeSpanToReadableString(ts);
                    }
                }
                else
                {
                    if (energyRefillTimer != null)
                    {
                        energyRefillTimer.Text = string.Empty;
                    }
                }
            }
        }

        // Hands the one-shot request from SetMode(Tutorial) to the tutorial controller and clears
        // it, so the refresh runs once per entry into Tutorial mode.
        if (mShowTutorial && TutorialController.Instance != null)
        {
            TutorialController.Instance.UpdateTutorial();
            mShowTutorial = false;
        }

        // In Street mode the My Life and boyfriend buttons stop taking clicks until the tutorial
        // reaches the Closet stage.
        if (mMode == Mode.Street)
        {
            bool disableClick = (PlayerStats.Instance && PlayerStats.Instance.tutorialStage < PlayerStats.TutorialStage.Closet);
            if (mMyLifeCollider)
                mMyLifeCollider.enabled = !disableClick;
            
            if(mMyBFCollider)
                mMyBFCollider.enabled = !disableClick;
        } 

        // The diamond promo flag turns on only while both the sale and the promo are active, but
        // turns off only when the sale ends.
        if (!diamondPromoIconActive && PremiumStoreScript.iapDiamondSaleOn && PremiumStoreScript.isPromoDiamonds_Active)
        {
            diamondPromoIconActive = true;
        }
        else if (diamondPromoIconActive && !PremiumStoreScript.iapDiamondSaleOn)
        {
            diamondPromoIconActive = false;
        }
        // The icon is not turned on while Customization is loaded; an icon already on there stays
        // on.
        if (diamondPromoIconActive && !diamondPromoIcon.active && LoadingScreen.currentLevel != "Customization")
        {
            diamondPromoIcon.SetActiveRecursively(true);
            UITools.EnableRecursive(diamondPromoIcon, true);
        }
        else if (!diamondPromoIconActive && diamondPromoIcon.active)
        {
            diamondPromoIcon.SetActiveRecursively(false);
            UITools.EnableRecursive(diamondPromoIcon, false);
        }
        // The coin promo flag follows the same on and off rules as the diamond flag.
        if (!coinPromoIconActive && PremiumStoreScript.iapCoinSaleOn && PremiumStoreScript.isPromoCoins_Active)
        {
            coinPromoIconActive = true;
        }
        else if (coinPromoIconActive && !PremiumStoreScript.iapCoinSaleOn)
        {
            coinPromoIconActive = false;
        }
        if (coinPromoIconActive && !coinPromoIcon.active && LoadingScreen.currentLevel != "Customization")
        {
            coinPromoIcon.SetActiveRecursively(true);
            UITools.EnableRecursive(coinPromoIcon, true);
        }
        else if (!coinPromoIconActive && coinPromoIcon.active)
        {
            coinPromoIcon.SetActiveRecursively(false);
            UITools.EnableRecursive(coinPromoIcon, false);
        }

        // With fingerId 0, touchCount <= fingerId means no finger is touching the screen. Most
        // back-key actions and the menu key require that.
        int fingerId = 0;

        // The branches below form a priority chain, so only the first open screen that matches
        // handles a back press.
        if (message_reciver_h.getKeyState(message_reciver_h.KEYCODE_BACK))
        {
            if (SettingsMenuController.Instance && SettingsMenuController.Instance.IsActive())
            {
                SettingsMenuController.Instance.Close();
            }
            else if (StyleBattleUIController.Instance.IsActive())
            {
                // During a style battle, back works only past the Closet stage, outside the
                // flirting mini-game or outside the Flirting tutorial stage.
                if (PlayerStats.Instance)
                {
                    // Back either dismisses the first-loss tutorial while its okay button is
                    // active or leaves the battle, and then closes a warning whose title is the
                    // buy-option text.
                    if (PlayerStats.Instance.tutorialStage > PlayerStats.TutorialStage.Closet && StyleBattle.Instance.currentMiniGameType != StyleBattle.MiniGameType.Flirting)
                    {                        
                        if (PlayerStats.Instance.lostStyleBattleFirstTime == false && StyleBattleUIController.Instance.okayButtonLose.active == true){
                            StyleBattleUIController.Instance.DismissTutorial();
                        }
                        else
                        {
                            StyleBattleUIController.Instance.OnClickBack();
                        }
                        if (WarningPopUp.Instance && WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("SHOPPING_TRYBUY_OPTION_BUY")))
                        {
                            WarningPopUp.Instance.Close();
                        }
                    }
                    else if (PlayerStats.Instance.tutorialStage > PlayerStats.TutorialStage.Closet && PlayerStats.Instance.tutorialStage != PlayerStats.TutorialStage.Flirting)
                    {
                        if (PlayerStats.Instance.lostStyleBattleFirstTime == false && StyleBattleUIController.Instance.okayButtonLose.active == true){
                            StyleBattleUIController.Instance.DismissTutorial();
                        }
                        else
                        {
                            StyleBattleUIController.Instance.OnClickBack();
                        }
                        if (WarningPopUp.Instance && WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("FLIRTING_TOPIC_9")))
                        {
                            WarningPopUp.Instance.Close();
                        }
                    }
                }
            }
            else if (Input.touchCount <= fingerId)
            {
                // Job listings close directly only while no warning popup exists.
                if (JobListingsController.Instance && JobListingsController.Instance.IsActive() && !WarningPopUp.Instance)
                {
                    JobListingsController.Instance.OnClickBack();
                }
                else if (LoadingScreen.Instance.GetLoadingStage() == 0 &&
                         (!PlayerStats.Instance || PlayerStats.Instance.tutorialStage > PlayerStats.TutorialStage.Closet) &&
                         !StyleBattle.Instance.tutorialFlirting &&
                         !FollowerListItemController.mViewBlogInProgress)
                {
                    // This block runs only when loading is done, the Closet stage has been passed
                    // or no stats exist, and no flirting tutorial or blog view is in progress.
                    if (GiftPopUpUI.Instance.IsPushed())
                    {
                        GiftPopUpUI.Instance.OnClickBack();
                    }
                    else if (PopUpManager.Instance.Active())
                    {                                                
                        // Warning popups are told apart by comparing their shown title or message
                        // with localized texts. A popup that matches none of the branches ignores
                        // the back key.
                        if (WarningPopUp.Instance)
                        {                            
                            if (WarningPopUp.Instance.IsExitGame())
                            {
                                WarningPopUp.Instance.OnClickBack();
                            }
                            else if (WarningPopUp.Instance.IsRunningLow())
                            {
                                // Besides closing the running-low warning, this deselects any
                                // racks the store had selected.
                                WarningPopUp.Instance.OnClickBack();
                                if (Store.Instance != null)
                                {
                                    Store.Instance.UnselectRacks();
                                }
                            }
                            else if (BFGUI.Instance.IsActive() && !BFManager.Instance.mFlirtEventHappening) // Boyfriend Profile Screen
                            {
                                WarningPopUp.Instance.Close();
                            }
							else if(WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("NEWBOYFRIEND_REPLACEOLD_TITLE")))
							{
                                WarningPopUp.Instance.Close();
                            }
                            else if (WarningPopUp.Instance.diamondCost.enabled && WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("BOY_BREAKUPWITHYOU_WARNING_OPTION_OK")))
                            {
                                WarningPopUp.Instance.OnClickBack();
                            }                            
                            else if (WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_TITLE")))
                            {                                                                                                                                            
                                WarningPopUp.Instance.Close();
                            }
                            else if (WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("BOY_MANAGEMENT_BREAKUP_WARNING_TITLE"))
                                    || WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("NEWFEATURES_TEXT_13")))
                            {   
                                WarningPopUp.Instance.OnClickBack();
                            }
                            else if (WarningPopUp.Instance.txtMessage.text.Equals(LocalizationText.GetText("NEWFEATURES_TEXT_22")))
                            {
                                WarningPopUp.Instance.Close();
                            }
                            else if (WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("EXTRA_TEXT_016")))
                            {
                                WarningPopUp.Instance.Close();
                            }
							else if (WarningPopUp.Instance.txtMessage.text.Equals(LocalizationText.GetText("PREMIUMSTORE_FREEMIUM_PURCHASE_CANCELLED")))
                            {
                                WarningPopUp.Instance.Close();
                            }
                            else if (WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("JOB_UNLOCK_TITLE")))
                            {
                                WarningPopUp.Instance.Close();
                            }
                            else if (WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("GIFT_TITLE")))
                            {
                                WarningPopUp.Instance.Close();
                            }
                            else if (WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("EVO_UPDATE1_LOTTO_TITLE_FREE")))
                            {
                                WarningPopUp.Instance.Close();
                            }
                            else if (WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("LIFESTYLE_PURSE_PURSE_CONFIRM")))
                            {
                                WarningPopUp.Instance.Close();
                            }
                            else if (WarningPopUp.Instance.txtMessage.text.Equals(LocalizationText.GetText("EXTRA_TEXT_041")))
                            {                                																
                                WarningPopUp.Instance.Close();                                
                            }
                            else if (WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("EXTRA_TEXT_035")))
                            {
                                WarningPopUp.Instance.Close();
                            }
                            else if (WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("EXTRA_TEXT_061")))
                            {
                                WarningPopUp.Instance.Close();
                            }
                            else if (WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("ACHIEVEMENT_09_TITLE")))
                            {
                                WarningPopUp.Instance.Close();
                            }
                            else if (WarningPopUp.Instance.txtMessage.text.Equals(LocalizationText.GetText("ACHIEVEMENT_09_TITLE")))
                            {
                                WarningPopUp.Instance.Close();
                            }
                            else if (WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("EXTRA_TEXT_174")))
                            {
                                WarningPopUp.Instance.Close();
                            }
                            else if (WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("NEWFEATURES_TEXT_10")) &&
                                    !BFManager.Instance.mFlirtEventHappening)
                            {
                                WarningPopUp.Instance.Close();
                            }
                            else if (WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("LIFESTYLE_EVENT_OPTION_NOT_HOT_ENOUGH")))
                            {
                                WarningPopUp.Instance.Close();
                            }
                            else if (WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("REVIEW_REQUEST_TITLE")))
                            {
                                // Invokes FiveStarReview's OnClickDontAskAgain by name with no
                                // delay before closing the popup.
                                FiveStarReview.Instance.Invoke("OnClickDontAskAgain", 0f);
                                WarningPopUp.Instance.Close();
                            }
                            else if (WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("JOB_UNLOCK_QUESTION")))
                            {
                                // Cuts the localized text at its last space and accepts any
                                // message containing the rest. For example, a text of Unlocks at
                                // level 5 becomes Unlocks at level, so the final word may differ.
                                string jobLocked = LocalizationText.GetText("EXTRA_TEXT_050");
                                int lastIndexOf = jobLocked.LastIndexOf(" ");
                                jobLocked = jobLocked.Substring(0, lastIndexOf);

                                if (WarningPopUp.Instance.txtMessage.text.Contains(jobLocked))
                                {
                                    WarningPopUp.Instance.Close();
                                }

                            }
                           else if (WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("EXTRA_TEXT_020")))
                            {
                                WarningPopUp.Instance.Close();
                                // Closes the popup, then calls RunningLowUI's OnClickOkay by name
                                // through Invoke.
                                RunningLowUI.Instance.Invoke("OnClickOkay", 0f);
                            }
							else if (WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("STYLEBATTLE_LEAVE_TITLE")) ||
                                     WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("ONLINE_SNS_IXTAREXLIVE")))
                            {
                                WarningPopUp.Instance.Close();
                            }
							else if (WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("STYLEBATTLE_LOSE")))
                            {
                                WarningPopUp.Instance.Close();
                            }
                            else if (WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("PN_STORE_GO")))
                            {
                                WarningPopUp.Instance.Close();
                            }
                            else if (WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("LOCKED_STORE_TITLE")))
                            {
                                WarningPopUp.Instance.Close();
                            }
                            else if (WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("RUNWAY_TEXT_1")))
                            {
                                WarningPopUp.Instance.Close();
                            }
                            else if (ShopListingController.Instance.IsActive() && WarningPopUp.Instance.txtTitle.text.Substring(0, 6).Equals(LocalizationText.GetText("EXTRA_TEXT_023").Substring(0, 6)))
                            {
                                WarningPopUp.Instance.Close();
                            }
                            else if (WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("EXTRA_TEXT_204")))
                            {
                                WarningPopUp.Instance.Close();
                                // Closes the popup and then runs the premium store's OK handler.
                                PremiumStoreScript.Instance.OnClickOK();
                            }
							else if (WarningPopUp.Instance.txtMessage.text.Equals(LocalizationText.GetText("PREMIUMSTORE_FREEMIUM_PURCHASE_ERROR")))
							{
								WarningPopUp.Instance.Close();
							}
                        }
                        else if (PlayerStats.Instance && PlayerStats.Instance.tutorialStage > PlayerStats.TutorialStage.Flirting)
                        {
                            // When both contest objects exist, back closes the About Contest
                            // screen only if its reward data is present; otherwise nothing
                            // happens.
                            if (ContestManager.Instance != null && AboutContestUI.Instance != null)
                            {
                                if (ContestManager.Instance.contestDiamondsReward != null && AboutContestUI.Instance.placementRewardAmounts != null && AboutContestUI.Instance.top1PercentRewardAmount != null)
                                {
                                    AboutContestUI.Instance.OnClickBack();
                                }
                            }
                            else if(TutorialGiftPopUpUI.Instance.isTutorialGiftPopUp)
                            {
                                // A tutorial gift popup is confirmed instead of dismissed.
                                TutorialGiftPopUpUI.Instance.OnClickOkay();
                            }
                            else if (TryOnPopUp.Instance.isInTryOn)
                            {
                                // In try-on, back pops the popup only after the player has been
                                // moved.
                                if (TryOnPopUp.Instance.mMovedPlayer)
                                {
                                    PopUpManager.Instance.OnClickBack();
                                }
                            }
                            else if (LevelUpUI.Instance.IsPushed())
                            {
                                LevelUpUI.Instance.OnClickBack();
                            }
                            else if (ContestStatusUI.Instance != null)
                            {
                                ContestStatusUI.Instance.OnClickBack();
                            }
                            else if (EnterContestUI.Instance.mIsShown && SocialUI.isSocialUI)
                            {
                                PopUpManager.Instance.OnClickBack();
                                EnterContestUI.Instance.ShowEventListings();
                            }
                            else if (TutorialCustomizationController.Instance != null)
                            {
                                if (TutorialCustomizationController.Instance.enabled == false)
                                {
                                    PopUpManager.Instance.OnClickBack();
                                }
                            }
                            else
                            {
                                // Any other popup past the Flirting stage is popped through
                                // PopUpManager.
                                PopUpManager.Instance.OnClickBack();
                            }
                        }
                    }
                    else if (LoadingScreen.currentLevel == "Customization")
                    {
                        // In Customization, an open exit warning is handled first.
                        if (UIExitPremiumStore.Instance.warningMessage.IsShowing())
                        {
                            UIExitPremiumStore.Instance.warningMessage.OnClickBack();
                        }
                        else if (((PlayerClothes.Instance.isDressed && !PlayerClothes.Instance.isWearingLockedItem) ||
                            UISlidingTab.activeTab == UISlidingTab.Tab.FittingRoom && PlayerStats.Instance.tutorialStage > PlayerStats.TutorialStage.Closet) &&
                            (TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.FashionWeekRunaway ||
                             PlayerQuests.Instance.questsCompleted.Contains(74)))
                        {
                            // Reached when the player is dressed without locked items, or the
                            // fitting-room tab is open past the Closet stage (&& binds tighter
                            // than ||), and the runway tutorial is not blocking. Clothes are put
                            // back on before the previous level loads and the last menu is shown.
                            PlayerClothes.Instance.WearPlayerClothes();
                            LoadingScreen.LoadPrevious();
                            if (MenuController.ShowLastMenu())
                            {
                                MenuController.lastMenu.Show();
                            }
                        }
                        else if (UISlidingTab.activeTab == UISlidingTab.Tab.PremiumStore)
                        {
                            // From the premium store tab, back leaves the VIP store through its
                            // own exit handler.
                            UIExitPremiumStore.Instance.onExitVipStore();
                        }                        
                        else
                        {
                            // Any other tab exits the same way as the dressed case, without the
                            // tutorial check.
                            PlayerClothes.Instance.WearPlayerClothes();
                            LoadingScreen.LoadPrevious();
                            if (MenuController.ShowLastMenu())
                            {
                                MenuController.lastMenu.Show();
                            }
                        }
                    }
                    else if (MissionUIController.Instance.IsActive())
                    {
                        MissionUIController.Instance.OnClickBack();
                    }                    
                    else if (SmartphoneUIController.Instance.getWindowState() == 1)
                    {
                        // Phone window state 1 means back runs the phone's exit-game action.
                        SmartphoneUIController.Instance.OnClickExitGame();
                        PlaySound("sfx_menu_confirm");
                    }
                    else if (NPCPopUp.Instance.IsActive() &&
                             !StyleBattle.Instance.tutorialMode)
                    {
                        NPCPopUp.Instance.OnClickExit();
                    }
                    else if (ShopGUIController.Instance.IsActive())
                    {
                        ShopGUIController.Instance.Close();
                    }
                    else if (EventListingsController.Instance.IsActive())
                    {
                        // While the runway tutorial is active, event listings stay open until
                        // quest id 74 is completed.
                        if (TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.FashionWeekRunaway ||
                            PlayerQuests.Instance.questsCompleted.Contains(74))
                        {
                            EventListingsController.Instance.OnClickBack();
                            PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Back);
                        }
                    }
                    else if (ShopListingController.Instance.IsActive())
                    {
                        ShopListingController.Instance.OnClickBack();
                        PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Back);
                    }
                    else if (BFGUI.Instance.mIsShow) // Boyfriend Profile Screen
                    {
                        BFGUI.Instance.Close();
                        PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Back);
                    }
                    else if (MyStatsController.Instance.IsActive())
                    {
                        MyStatsController.Instance.OnClickBack();
                    }
                    else if (PurseMenuController.Instance.IsActive())
                    {
                        PurseMenuController.Instance.OnClickBack();
                        PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Back);
                    }
                    else if (ConsumableMenuController.Instance.IsActive())
                    {
                        ConsumableMenuController.Instance.OnClickBack();
                        PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Back);
                    }
                    else if (AchievementsMenuController.Instance.IsActive())
                    {
                        AchievementsMenuController.Instance.OnClickBack();
                        PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Back);
                    }
                    else if (BoyfriendCollectionController.Instance.IsActive())
                    {
                        BoyfriendCollectionController.Instance.OnClickBack();
                    }
                    else if (SettingsMenuController.Instance.IsActive() && SettingsMenuController.Instance.IsShowing())
                    {
                        SettingsMenuController.Instance.OnClickBack();
                        PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Back);
                    }
                    else if (CelebrityCollectionsController.Instance.IsActive())
                    {
                        CelebrityCollectionsController.Instance.OnClickBack();
                        PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Back);
                    }
                    else if (HelpMenuController.Instance && HelpMenuController.Instance.IsActive())
                    {
                        HelpMenuController.Instance.OnClickBack();
                        PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Back);
                    }
                    else if (NotificationsController.Instance.IsActive())
                    {
                        NotificationsController.Instance.OnClickBack();
                        PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Back);
                    }
                    else if (MergeListingsController.Instance.IsActive() &&
                        TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.MergingItems)
                    {
                        MergeListingsController.Instance.OnClickBack();
                        PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Back);
                    }
                    else if (Casino.isAlive && (TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.Gambling ||
                        PlayerQuests.Instance.questsCompleted.Contains(70)))
                    {
                        // Expects an object named Casino Root with a Casino component whenever
                        // Casino.isAlive is true.
                        GameObject casinoObj = GameObject.Find("Casino Root");
                        Casino cScript = casinoObj.GetComponent<Casino>();

                        // A reward being shown is confirmed first; otherwise the casino prepares
                        // to quit and quits.
                        if (cScript.isRewardShowing())
                        {
                            cScript.HandleOkay();
                        }
                        else
                        {
                            cScript.PrepareToQuit();
                            cScript.Quit();
                            PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Back);
                        }
                    }
                    else if (CreditsController.Instance.IsActive())
                    {
                        AutoMove.resetAbout = true;
                        CreditsController.Instance.OnClickBack();
                        PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Back);
                    }
                    else if (JobListingsController.Instance.IsActive())
                    {
                        // Closing goes through Invoke so that the delay flag can postpone it by
                        // two seconds.
                        if (!PlayerQuests.Instance.IsQuestActive(TutorialController.Instance.jobQuestID) || !Profile.Instance.GetString("PendingJobQuestCompleted").Equals("True")) // If it is a job tutorial, then we do not need to hide job listings
                        {
                            if (delay)
                            {
                                Invoke("BackAtJobs", 2f);
                            }
                            else
                            {
                                Invoke("BackAtJobs", 0f);
                            }
                        }
                    }
                    else if (SmartphoneUIController.Instance.getWindowState() == 0 &&
                             (mMode == Mode.Street || mMode == Mode.Store) &&
                             !SocialUI.isSocialUI &&
                             JobListingsController.jobTutorialHint == 0)
                    {
                        // Check to see if any other tutorial features are active
                        if ((TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.FashionWeek || PlayerQuests.Instance.questsCompleted.Contains(73)) &&
                            (TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.FashionWeekRunaway || PlayerQuests.Instance.questsCompleted.Contains(74)) &&
                            (TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.MergingItems || PlayerQuests.Instance.questsCompleted.Contains(72)) &&
                            (TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.SocialNPC || PlayerQuests.Instance.questsCompleted.Contains(75)) &&
                            (TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.FriendsLeaderboard || PlayerQuests.Instance.questsCompleted.Contains(76)) &&
                            (TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.Gambling || PlayerQuests.Instance.questsCompleted.Contains(70)))
                        {
                            // With the phone closed in Street or Store, back clears NPC popups and
                            // the search bar and opens the phone, unless a feature tutorial is
                            // running without its paired quest id completed.
                            if (NPCPopUp.Instance)
                            {
                                NPCPopUp.Instance.Close();
                            }

                            SearchBarUI.Instance.Reset();
                            OnMyLifeClick();
                            PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Normal);
                        }
                    }
                    else if (ShareUI.Instance != null && ShareUI.Instance.IsActive())
                    {
                        Debug.Log("== SHARE FROM BACK KEY==");
                        ShareUI.Instance.OnClickBack();
                    }
                    else if (SocialUI.isSocialUI)
                    {
                        // Back returns from the friends panel to the social panel, or leaves the
                        // social panel.
                        if (SocialUI.Instance.friendsPanel.gameObject.active && SocialUI.Instance.friendsPanel != null)
                        {
                            PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Back);
                            SocialUI.Instance.ShowSocialPanel();
                            Debug.Log("ShowSocialPanel");
                        }
                        else
                        {
                            PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Back);
                            SocialUI.Instance.OnClickSocialPanelBack();
                            Debug.Log("SocialPanelBack");
                        }
                    }
                    else
                    {
                        Debug.Log("Not handled back key.");
                    }
                }
            }
        }
        // The menu key acts only with no touches, loading finished, the Closet stage passed, no
        // tutorial popups or warnings, and no feature tutorial running without its paired quest id
        // completed.
        if (message_reciver_h.getKeyState(message_reciver_h.KEYCODE_MENU)) // Menu Key
        {
            if (Input.touchCount <= fingerId &&
                LoadingScreen.Instance.GetLoadingStage() == 0 &&
                (!PlayerStats.Instance || PlayerStats.Instance.tutorialStage > PlayerStats.TutorialStage.Closet) &&
                !StyleBattle.Instance.tutorialFlirting &&
                !TutorialGiftPopUpUI.Instance.isTutorialGiftPopUp &&
                !WarningPopUp.Instance &&
                !JobListingsController.Instance.isJobTutorialHint() &&
                (TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.FashionWeek || PlayerQuests.Instance.questsCompleted.Contains(73)) &&
                (TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.MergingItems || PlayerQuests.Instance.questsCompleted.Contains(72)) &&
                (TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.FashionWeekRunaway || PlayerQuests.Instance.questsCompleted.Contains(74)) &&
                (TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.Gambling || PlayerQuests.Instance.questsCompleted.Contains(70)) &&
                (TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.SocialNPC || PlayerQuests.Instance.questsCompleted.Contains(75)) &&
                (TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.FriendsLeaderboard || PlayerQuests.Instance.questsCompleted.Contains(76))
                )
            {
                // In Street or Store with the phone closed, menu closes the shop and NPC popups
                // and opens the phone; with the phone in window state 1, menu hides it.
                if (SmartphoneUIController.Instance.getWindowState() == 0 &&
                (mMode == Mode.Street || mMode == Mode.Store))
                {                    
                    ShopGUIController.Instance.Close();
                    SearchBarUI.Instance.Reset();
                    if (NPCPopUp.Instance.IsActive()) {
                        NPCPopUp.Instance.OnClickExit();
                    }
                    OnMyLifeClick();
                    if (NPCPopUp.Instance)
                    {
                        NPCPopUp.Instance.Close();
                    }
                    PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Normal);
                }
                else if (SmartphoneUIController.Instance.getWindowState() == 1)
                {
                    SmartphoneUIController.Instance.Hide();
                    PlaySound("sfx_menu_confirm");
                }
            }
        }

        // When the dress-up message and a Button - Take Picture object both exist and the message
        // is one of the known warning texts, it is replaced with the text UpdateMessage picks for
        // the current outfit.
        if (GameObject.Find("MSG") && GameObject.Find("Button - Take Picture"))
        {
            GameObject MSG = GameObject.Find("MSG");
            SpriteText CustMSG = MSG.GetComponent<SpriteText>();
            if (CustMSG.text.Equals("Yfeawfwefou can't go out like that! We'll take you to your closet to get properly dressed for your next event on the town.") ||
                CustMSG.text.Equals(LocalizationText.GetText("EVO_UPDATE1_DRESSUP_WARNING_JACKET_NO_TOP")) ||
                CustMSG.text.Equals(LocalizationText.GetText("EVO_UPDATE1_DRESSUP_WARNING_TEXT1")) ||
                CustMSG.text.Equals(LocalizationText.GetText("EVO_UPDATE1_DRESSUP_WARNING_TEXT2")) ||
                CustMSG.text.Equals(LocalizationText.GetText("EVO_UPDATE1_DRESSUP_WARNING_TEXT3")) ||
                CustMSG.text.Equals(LocalizationText.GetText("EVO_UPDATE1_DRESSUP_WARNING_TEXT4")) ||
                CustMSG.text.Equals(LocalizationText.GetText("EVO_UPDATE1_DRESSUP_WARNING_TEXT5")) ||
                CustMSG.text.Equals(LocalizationText.GetText("EVO_UPDATE1_DRESSUP_WARNING_TEXT6")) ||
                CustMSG.text.Equals(LocalizationText.GetText("EVO_UPDATE1_DRESSUP_WARNING_TEXT7")))
            {
                // Both the Text property and the text field are assigned, each from a separate
                // UpdateMessage call.
                CustMSG.Text = UpdateMessage();
                CustMSG.text = UpdateMessage();
            }
        }

    }

    /// <summary>
    /// Called by name through Invoke from the back-key handler, and clears delay so the next back
    /// press closes job listings at once.
    /// </summary>
    void BackAtJobs()
    {
		JobListingsController.Instance.OnClickBack();
		PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Back);
		delay = false;
    }

    /// <summary>
    /// Classifies the equipped items into top, jacket, bottom and shoes and returns the localized
    /// warning for the missing pieces. A complete outfit of top, bottom and shoes matches no branch
    /// and returns an empty string.
    /// </summary>
    string UpdateMessage()
    {
        string message = string.Empty;

        bool isTop = false;
        bool isBottom = false;
        bool isShoes = false;
        bool isJacket = false;
        bool isGoodMix = true;

        Clothing closet = Player.Instance.gameObject.GetComponentInChildren<Clothing>();

        if (Player.Instance && PlayerStats.Instance)
        {

            isTop = false;
            isBottom = false;
            isShoes = false;
            isJacket = false;

            // Filled only when the player has a Clothing component; otherwise no items are
            // classified and every flag stays false.
            List<int> equippedItems = new List<int>();
            if (closet)
            {
                closet.GetEquippedItems(equippedItems);
            }

            List<Item> items = new List<Item>();
            foreach (int itemId in equippedItems)
            {
                // Each equipped id is resolved through the item database before it is classified.
                Item item = Database.Instance.GetItem(itemId);
                items.Add(item);
            }

            // A dress counts as both top and bottom. A jacket counts only as a jacket, so a jacket
            // alone does not satisfy the top check.
            foreach (Item curItem in items)
            {
                if (curItem.group == Item.Group.Top)
                {
                    if (curItem.slot == Limbs.Slot.Jacket)
                    {
                        isJacket = true;
                    }
                    else
                    {
                        isTop = true;
                    }
                }
                else if (curItem.group == Item.Group.Bottom)
                {
                    isBottom = true;
                }
                else if (curItem.group == Item.Group.Dress)
                {
                    isTop = true;
                    isBottom = true;
                }
                else if (curItem.group == Item.Group.Shoes)
                {
                    isShoes = true;
                }
            }

        }

        // The jacket case is tested first: a jacket with bottom and shoes but no top gets its own
        // text. Other jacket outfits ignore the jacket, so a jacket and bottom without shoes gets
        // the same text as a bottom alone.
        if (!isTop && isJacket && isBottom && isShoes)
        {
            if (isGoodMix)
            {
                message = LocalizationText.GetText("EVO_UPDATE1_DRESSUP_WARNING_JACKET_NO_TOP");
            }
            else
            {
                message = LocalizationText.GetText("DRESSUP_WARNING_JACKET_NO_TOP");
            }


        }
        else if (!isTop && !isBottom && !isShoes)
        {
            if (isGoodMix)
            {
                message = LocalizationText.GetText("EVO_UPDATE1_DRESSUP_WARNING_TEXT1");
            }
            else
            {
                message = LocalizationText.GetText("DRESSUP_WARNING_TEXT1");
            }
        }
        else if (!isTop && !isBottom && isShoes)
        {
            if (isGoodMix)
            {
                message = LocalizationText.GetText("EVO_UPDATE1_DRESSUP_WARNING_TEXT2");
            }
            else
            {
                message = LocalizationText.GetText("DRESSUP_WARNING_TEXT2");
            }
        }
        else if (!isTop && isBottom && !isShoes)
        {
            if (isGoodMix)
            {
                message = LocalizationText.GetText("EVO_UPDATE1_DRESSUP_WARNING_TEXT3");
            }
            else
            {
                message = LocalizationText.GetText("DRESSUP_WARNING_TEXT3");
            }
        }
        else if (!isTop && isBottom && isShoes)
        {
            if (isGoodMix)
            {
                message = LocalizationText.GetText("EVO_UPDATE1_DRESSUP_WARNING_TEXT4");
            }
            else
            {
                message = LocalizationText.GetText("DRESSUP_WARNING_TEXT4");
            }
        }
        else if (isTop && !isBottom && !isShoes)
        {
            if (isGoodMix)
            {
                message = LocalizationText.GetText("EVO_UPDATE1_DRESSUP_WARNING_TEXT5");
            }
            else
            {
                message = LocalizationText.GetText("DRESSUP_WARNING_TEXT5");
            }
        }
        else if (isTop && !isBottom && isShoes)
        {
            if (isGoodMix)
            {
                message = LocalizationText.GetText("EVO_UPDATE1_DRESSUP_WARNING_TEXT6");
            }
            else
            {
                message = LocalizationText.GetText("DRESSUP_WARNING_TEXT6");
            }
        }
        else if (isTop && isBottom && !isShoes)
        {
            if (isGoodMix)
            {
                message = LocalizationText.GetText("EVO_UPDATE1_DRESSUP_WARNING_TEXT7");
            }
            else
            {
                message = LocalizationText.GetText("DRESSUP_WARNING_TEXT7");
            }
        }

        return message;
    }

    /// <summary>
    /// Shows total minutes and seconds, each padded to two digits. Hours are folded into minutes
    /// and days are dropped, so 1 h 5 min 7 s gives 65:07.
    /// </summary>
    string TimeSpanToReadableString(TimeSpan timeSpan)
    {
        // In these format items, 00 before the colon is argument index 0, and the 00 after it is
        // the two-digit padding.
        string s = String.Format("{0}{1}", String.Format("{00:00}:", timeSpan.Hours * 60 + timeSpan.Minutes), String.Format("{00:00}", timeSpan.Seconds));
        return s;
    }

    /// <summary>
    /// Ignored during multi-touch. Plugin_addServer.permit is set even when the stage gate then
    /// keeps the phone closed.
    /// </summary>
    public void OnMyLifeClick()
    {
        if (Input.touchCount > 1) return;

        Debug.Log("--------OnMyLifeClick----------->");
        Plugin_addServer.permit = true;
		
		// Open the phone
		if(SmartphoneUIController.Instance!=null && PlayerStats.Instance && PlayerStats.Instance.tutorialStage >= PlayerStats.TutorialStage.Seven)
		{
			// Opening the phone stops any active search and asks for the system bar to be shown.
			if(SmartphoneUIController.Instance)
			{
				SearchableClick.StopSearching();
				SmartphoneUIController.Instance.Show();
				// Toggle fullscreen button for devices
				ShowHideSuperFullscreen(true);
			}
            // The gambling tutorial advances only when its current stage text matches exactly.
            if (TutorialManager.Instance && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.Gambling &&
                TutorialManager.Instance.CurrentTutorialStage() == "Invited to click on lifestyle")
            {
                TutorialManager.Instance.NextTutorialStage();
                TutorialManager.Instance.ExecuteTutorialStage();
            }
		}
    }

    /// <summary>
    /// Opens the boyfriend screen only from tutorial stage Seven onward and only when BFGUI exists.
    /// </summary>
    public void OnMyBoyfriendClick()
    {
        if (BFGUI.Instance != null && PlayerStats.Instance && PlayerStats.Instance.tutorialStage >= PlayerStats.TutorialStage.Seven)
        {
            BFGUI.Instance.Show();
        }
    }

    /// <summary>
    /// Hides the plugin first. Without internet, a one-button warning is shown instead, using
    /// EXTRA_TEXT_174, which the back-key chain also matches as a popup title.
    /// </summary>
    public void OnClickIGP()
    {
		Plugin_addServer.callHide();
		if(SocialPlugin.GetInternetReachability()){
			Plugin_addServer.open_IGP_Freemium();
		}else{
			WarningPopUp.ShowOneButton(LocalizationText.GetText("SOME_EXTRA_NETWORKING_TEXT_01"), LocalizationText.GetText("EXTRA_TEXT_174"), LocalizationText.GetText("GLOBAL_OK"));
		}
    }
	
    /// <summary>
    /// With move true, the HUD goes to the given z; with move false, it returns to the z recorded
    /// in Start.
    /// </summary>
    public void ShowHUDAbovePopUp(bool move, float z)
    {
        if (rootMainHUD)
        {
            float fZ = move ? z : mOldZ;
            rootMainHUD.transform.localPosition = new Vector3(rootMainHUD.transform.localPosition.x, rootMainHUD.transform.localPosition.y, fZ);
        }
    }

    /// <summary>
    /// Plays at full volume through the global listener and does nothing when no listener exists.
    /// </summary>
    public void PlaySound(string sound)
    {
        if (GlobalAudioListener.instance != null)
            GlobalAudioListener.instance.Play(sound, 1f);
    }
}
