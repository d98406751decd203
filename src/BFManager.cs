/*
 * Keeps the state of the player's single current boyfriend in a scene singleton: the relationship
 * flag, appearance, job, manliness, happiness, gift schedule, kiss and cheap-gift timers, and a
 * bit mask of every job ever dated. Awake rebuilds that state from space-separated profile
 * strings, and Save writes the same layout back when Profile raises onAboutToSave. Update drives
 * the time-based parts each frame: it respawns the boyfriend NPC, hands out scheduled gifts
 * through BFGiftGiving, opens the three-day prompt, and shows flirt or breakup warnings that
 * AddHappiness has flagged. Warning popups call back into this class by method name, and a stack
 * records which warning is open so that follow-up dialogs can reopen it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Singleton script. Used for managing the player's boyfriend. Any code that requires variables associated with the player's current boyfriend should access the information through here
/// </summary>
[AddComponentMenu("Game/Boyfriend Manager")]
public class BFManager : MonoBehaviour
{
    /// <summary>
    /// BreakUp logs these reasons as their int value. It picks ThreeDayWarning when the breakup
    /// came from the three-day prompt and DidNotPayDiamonds otherwise.
    /// </summary>
    public enum BFBreakupReason
    {
        DidNotPayDiamonds,
        BoughtNew,
        BrokeUpFromMenu,
        FlirtedWithAnother,
        ThreeDayWarning
    }

    /// <summary>
    /// Declared in the same order as the four-job blocks of Job, so (int)job / 4 equals the
    /// category's int value for every real job. For example, Tenor is 14, which gives 3, Music.
    /// GetJobType returns None for Job.END.
    /// </summary>
    public enum JobCategory
    {
        Movies,
        Fashion,
        Media,
        Music,
        Cars,
        Food,
        Games,
        Sports,
        None,
    }

    /// <summary>
    /// Jobs sit in blocks of four, one block per JobCategory in that enum's order, giving values 0
    /// to 31 with END at 32. StartRelationship relies on this layout for its bonus ranges and
    /// achievement offsets. The int value of each job is also its bit in the unlock mask saved
    /// under BFUnlocks, so reordering would shift saved unlocks, while the current job itself is
    /// saved by name.
    /// </summary>
    public enum Job
    {
        // Movies
        Actor,
        Director,
        MovieCritic,
        Screenwriter,

        // Fashion
        Model,
        Designer,
        Stylist,
        Photographer,

        // Media
        Blogger,
        Reporter,
        MagazineEditor,
        Journalist,

        // Music
        RockStar,
        DJ,
        Tenor,
        Idol,

        // Cars
        Trucker,
        StuntRacer,
        Mechanic,
        BusDriver,

        // Food
        Chef,
        Dietitian,
        Farmer,
        Waiter,

        // Games
        ChessMaster,
        PokerStar,
        Contestant,
        PoolShark,

        // Sports
        Athlete,
        Referee,
        Timekeeper,
        Scorekeeper,

        /// <summary>
        /// Marks that there is no current boyfriend: mBFJob starts with it and EndRelationship sets
        /// it. It is also one past the last real job, which StartRelationship uses as an upper
        /// bound.
        /// </summary>
        END
    }

    public enum Unlocked
    {
        MovieEvents,
        FashionShow,
        MediaEvents,
        MuscialEvents,
        None
    }

    public enum Bonus
    {
        Coins,
        Followers,
        Condifence,
        Energy,
        None
    }

    /// <summary>
    /// Raised from AddHappiness after the value is clamped. Direct writes to mHappiness in
    /// StartRelationship, OnFightForBoyfriendEnded and Awake do not raise it.
    /// </summary>
    public delegate void OnHappinessUpdatedDelegate(float newValue);
    public static event OnHappinessUpdatedDelegate onHappinessUpdated;

    /// <summary>
    /// Diamond price of refilling happiness. It is passed to the warning popups as the displayed
    /// cost and spent by PayForHappiness.
    /// </summary>
    public const int rechargeBoyfriendHappinessCost = 5;

    /// <summary>
    /// Set by the first Awake, and cleared in OnDestroy only when the destroyed component is that
    /// same instance.
    /// </summary>
    private static BFManager mInstance;

    public static BFManager Instance
    {
        get
        {
            return mInstance;
        }
    }

    public GameObject npcPrefab;
    public GameObject maleNPCPrefab;
    /// <summary>
    /// The boyfriend NPC in the scene. Whenever it is missing while a relationship is active,
    /// Update rebuilds it through InstantiateBoyfriend.
    /// </summary>
    public GameObject boyfriendInstance;
    /// <summary>
    /// When the three-day prompt clock last restarted; Update compares its age against
    /// mDaysUntilBreakupPrompt.
    /// </summary>
    private DateTime mTimePromptAppeared;

    /// <summary>
    /// Both delays are whole hours, compared against floored elapsed hours in CanKiss and
    /// CanGiveCheapGift.
    /// </summary>
    public static float kissDelay = 3f; //hours
    public static float cheapGiftDelay = 3f; //real hours

    private bool mIsInRelationship;
    private int mSkinToneID;
    private int mHairColorID;
    private int mLipColorID;

    private DateTime mStartTime; //when the player started gifting
    private DateTime mLastKiss; //kissing countdown
    private DateTime mLastCheapGiftTime; //cheap gifting countdown
    /// <summary>
    /// Time the next scheduled gift is due. SetupNextGiftTime sets it and Update compares it with
    /// the current time.
    /// </summary>
    private DateTime mNextGiftTime;
    /// <summary>
    /// Item IDs worn by the boyfriend. InstantiateBoyfriend equips them in list order, and Save
    /// writes them under BFClothingList.
    /// </summary>
    private List<int> mClothList = new List<int>();
    private BFGiftGiving mBFGiftGiving;

    /// <summary>
    /// Bit i set means a boyfriend with Job value i has been dated at least once. It is loaded from
    /// BFUnlocks, and this class only ever adds bits to it.
    /// </summary>
    private int mUnlockedJobs;
    /// <summary>
    /// All 32 bits set, which is -1 as an int, built in Awake; the unlock mask equals it only when
    /// every job bit is present.
    /// </summary>
    private int mFullUnlock;
    /// <summary>
    /// Gift progression for the current boyfriend: mGiftLevel is the next level to hand out and
    /// mMaxGiftLevel the last one. SetGiftLevel starts them at category index + 1 and category
    /// index + 6, and gifts stop once mGiftLevel passes mMaxGiftLevel.
    /// </summary>
    private int mGiftLevel = 1;
    private int mMaxGiftLevel = 1;
    /// <summary>
    /// Gifts per boyfriend; both the span between the two gift levels and the count in
    /// GetNumGiftsGiven come from it.
    /// </summary>
    private int mMaxDifferentGiftsPerBF = 6;
    /// <summary>
    /// Set by SpawnBoyfriend together with mNewBoyfriend. Once the new object has its components,
    /// Update finishes the spawn and clears both.
    /// </summary>
    private bool mSpawningBoyfriend;
    private GameObject mNewBoyfriend;
    private RandomEventsGenData mRandomEventsGenData;
    /// <summary>
    /// SpawnBoyfriend refreshes this only when an EventsManager exists; otherwise it keeps the
    /// event from the previous call.
    /// </summary>
    private EventsManager.SocialEvent mRandomEvent;

    /// <summary>
    /// Days between three-day prompts, measured from mTimePromptAppeared. It is also exposed as
    /// timeUntilGiftsStop.
    /// </summary>
    private float mDaysUntilBreakupPrompt = 3f;
    /// <summary>
    /// Set when PayForHappiness cannot spend the diamonds. RepeatBreakupWarning, hooked to the
    /// store and inventory close events in Awake, then reopens the matching warning and clears this
    /// flag.
    /// </summary>
    private bool mbWaitingForDiamondPurchase = false;
    /// <summary>
    /// Set when the player cannot afford the style battle; RepeatBreakupWarning then reopens the
    /// flirting warning.
    /// </summary>
    private bool mbWaitingForConfidence = false;

    public GameObject girlOpponentPrefab;
    private GameObject mGirlOpponent;
    /// <summary>
    /// True once the three-day prompt has been shown. It blocks another prompt until a resume from
    /// pause or a new relationship clears it.
    /// </summary>
    private bool mAnsweredBFOver3DaysPopUp;
    /// <summary>
    /// While true, Update holds back flirt and breakup warnings. OnClickContinue or EndRelationship
    /// clears it.
    /// </summary>
    private bool mOver3DaysHappening;
    /// <summary>
    /// Also used as a localization key: GetName and the popups pass it through
    /// LocalizationText.GetText.
    /// </summary>
    private string mName = "Bob";
    private float mHappiness = 0.8f; //from 0.0f to 1.0f
    private int mManliness = 50;
    private Job mBFJob = Job.END;
    private Color mEyeColor = WearClothes.defaultEyeColor;

    //clothing gifts
    public int clothingGiftA = 4038;
    public int clothingGiftB = 4037;
    public int clothingGiftC = 1032;
    public int clothingGiftD = 7005;
    public int clothingGiftE = 13033;
    public int clothingGiftF = 17101;
    public int clothingGiftG = 17012;
    public int clothingGiftH = 6125;
    public int clothingGiftI = 7042;
    public int clothingGiftJ = 7003;
    /// <summary>
    /// Per-category clothing IDs returned by GetCategoryReward. Any category not matched there,
    /// including None, gets clothingGiftSports.
    /// </summary>
    public int clothingGiftCars = 6013;
    public int clothingGiftFood = 13035;
    public int clothingGiftFashion = 6122;
    public int clothingGiftGames = 7053;
    public int clothingGiftMedia = 7051;
    public int clothingGiftMovies = 17013;
    public int clothingGiftMusic = 4039;
    public int clothingGiftSports = 1033;

    /// <summary>
    /// Gates the gift schedule in Update and the nextGiftTime property. It turns off when the gift
    /// levels run out or the three-day prompt opens. Winning the fight or PayForHappiness turns it
    /// back on while levels remain.
    /// </summary>
    private bool mBFWillGiveGifts = true;
    /// <summary>
    /// ResetAvailableHair fills this with at most one ID taken from the boyfriend's clothes.
    /// </summary>
    public List<int> usedHairStyles = new List<int>();
    /// <summary>
    /// The Happening flags mark an event in progress, from the moment AddHappiness triggers it
    /// until it is resolved; this blocks the other event and the three-day prompt. The Completed
    /// flags make each event fire once per relationship and are saved under BFEvents.
    /// </summary>
    public bool mFlirtEventHappening = false;
    private bool mBreakupEventHappening = false;
    private bool mFlirtEventCompleted = false;
    private bool mBreakupEventCompleted = false;
    /// <summary>
    /// Rival name chosen by IssueGirlFlirtingWarning and kept so that a reopened warning shows the
    /// same name. SpawnFemaleOpponent names the rival with it and then empties it.
    /// </summary>
    private string mNameOfGirlCompetition = string.Empty;
    /// <summary>
    /// One-shot requests from AddHappiness asking Update to open a warning once no popup is active.
    /// Update clears each flag before showing its warning.
    /// </summary>
    private bool flirtEventTriggered;
    private bool breakupEventTriggered;
    /// <summary>
    /// Set when the player chooses breakup from the three-day prompt, so BreakUp logs
    /// ThreeDayWarning as the reason. BreakUp clears it.
    /// </summary>
    private bool tracking3Days;

    /// <summary>
    /// Records which warning popup is open. Each warning method pushes its type, and the handlers
    /// for its buttons pop it. OnClickBreakup and OnClickPayForHappiness use the popped type to
    /// know which warning to reopen if the player backs out.
    /// </summary>
    private Stack<BFWarningMessageType> mWarningMsgs = new Stack<BFWarningMessageType>();
    private enum BFWarningMessageType
    {
        BFHitOn,
        BFWantsToLeave,
        BFNoMoreNewGifts,
        None
    }
    /// <summary>
    /// Which of the three breakup texts IssueBreakupWarning shows; -1 means none has been chosen
    /// yet. It stays fixed until BreakUp or PayForHappiness resets it, so a reopened warning keeps
    /// its text.
    /// </summary>
    private int mBreakupWarningMessageIndex = -1;

    void OnDestroy()
    {
        // Only the live singleton detaches from the profile save event; a duplicate never
        // subscribed to it.
        if (mInstance == this)
        {
            mInstance = null;
            Profile.onAboutToSave -= Save;
        }
    }

    /// <summary>
    /// called when the script is initialized 
    /// </summary>
    void Awake()
    {
        // The first instance becomes the singleton. A later one removes only this component with
        // DestroyImmediate and returns before subscribing to events or reading the profile.
        if (mInstance == null)
        {
            mInstance = this;
        }
        else
        {
            DestroyImmediate(this);
            return;
        }
        Profile.onAboutToSave += Save;
        // Closing the store, the running-low dialog or the inventory gives RepeatBreakupWarning a
        // chance to reopen a warning the player left in order to buy diamonds or confidence.
        PremiumStoreScript.onCloseButtonClick += RepeatBreakupWarning;
        RunningLowUI.onNotNowClickDelegate += RepeatBreakupWarning;
        ConsumableMenuController.mOnCloseInventory += RepeatBreakupWarning;

	    string data;

        // The name has its own profile key, so a saved name is restored even when BFManager_data
        // is missing.
        string bfNameInProfile = Profile.Instance.GetString("BFManager_BFName");
        if (!string.IsNullOrEmpty(bfNameInProfile))
        {
            mName = bfNameInProfile;
        }

        data = Profile.Instance.GetString("BFManager_data"); //retrieves BFManager data from profile

        //Each boyfriend job gets a flag in a bit mask. The "full unlock" number has every flag set,
        //so comparing against it tells whether every boyfriend type has been unlocked.
        mFullUnlock = 0;
        // Each pass sets one bit, and i & 31 keeps the shift in range, so after 32 passes every
        // bit is set.
        for (int i = 0; i < 32; i++)
        {
            mFullUnlock |= (1 << (i & 31));
        }
        mUnlockedJobs = Profile.Instance.GetInt("BFUnlocks");

        mClothList = new List<int>();

        // Tokens follow the layout written by Save. Token 0 is the relationship flag, 1 happiness,
        // 2 the job name and 3 manliness. Five dates follow, each taking two tokens because the
        // format contains a space: 4-5 start, 6-7 next gift, 8-9 last kiss, 10-11 last cheap gift
        // and 12-13 prompt time. Tokens 14-16 are the skin, hair and lip IDs, 17-20 the eye colour
        // r, g, b, a, and 21-22 the gift level and max gift level.
        if (!string.IsNullOrEmpty(data)) //we have save data
        {
            string[] data_split = data.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries); //split it by spaces

            // The reads below go up to index 22, so the string must hold all 23 tokens that Save
            // writes. The number parses are not wrapped and throw on a malformed token.
            if (data_split.Length > 1) //we have save data
            {
                mIsInRelationship = data_split[0] != "0" ? true : false;
                mHappiness = float.Parse(data_split[1]);
                // The job is stored by name, so Enum.Parse keeps working if Job values are
                // renumbered, but not if a job is renamed.
                mBFJob = (Job)Enum.Parse(typeof(Job), data_split[2]);
                mManliness = int.Parse(data_split[3]);

                // A date that fails to parse leaves the field at its default DateTime instead of
                // stopping the load. The four dates after it are handled the same way.
                try
                {
                    mStartTime = DateTime.ParseExact(data_split[4] + " " + data_split[5], "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                }
                catch
                {

                }

                try
                {
                    mNextGiftTime = DateTime.ParseExact(data_split[6] + " " + data_split[7], "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                }
                catch
                {

                }

                try
                {
                    mLastKiss = DateTime.ParseExact(data_split[8] + " " + data_split[9], "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                }
                catch
                {

                }

                try
                {
                    mLastCheapGiftTime = DateTime.ParseExact(data_split[10] + " " + data_split[11], "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                }
                catch
                {

                }
                try
                {
                    mTimePromptAppeared = DateTime.ParseExact(data_split[12] + " " + data_split[13], "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                }
                catch
                {

                }
                mSkinToneID = int.Parse(data_split[14]);
                mHairColorID = int.Parse(data_split[15]);
                mLipColorID = int.Parse(data_split[16]);
                Color eyeColor = new Color(float.Parse(data_split[17]), float.Parse(data_split[18]), float.Parse(data_split[19]), float.Parse(data_split[20]));
                mEyeColor = eyeColor;

                mGiftLevel = int.Parse(data_split[21]);
                mMaxGiftLevel = int.Parse(data_split[22]);
                // Clothing IDs live under their own key as space-separated integers; tokens that
                // are not integers are skipped.
                string clothList = Profile.Instance.GetString("BFClothingList");
                if (!string.IsNullOrEmpty(clothList))
                {
                    string[] clothList_split = clothList.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries); //split it by spaces
                    if (clothList_split.Length > 0) //we have clothing data
                    {
                        foreach (string clothID in clothList_split)
                        {
                            int curID = 0;
                            if(int.TryParse(clothID, out curID))
                            {
                                mClothList.Add(curID);
                            }
                        }
                    }
                }
            }
        }

        // Two flags, flirt completed then breakup completed, written by Save as 1 or 0 under
        // BFEvents.
        string events = Profile.Instance.GetString("BFEvents");
        string[] events_split = events.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries); //split it by spaces
        if (events_split.Length > 1) //we have save data
        {
            mFlirtEventCompleted = events_split[0] != "0" ? true : false;
            mBreakupEventCompleted = events_split[1] != "0" ? true : false;
        }
        
        // BFGiftGiving is added here at runtime and used by SetGiftLevel, Update and DebugGift.
        mBFGiftGiving = gameObject.AddComponent<BFGiftGiving>();

        // A loaded boyfriend who has already handed out every gift stays without gifts; for
        // example, level 8 with a max of 7.
        if (mIsInRelationship && mGiftLevel > mMaxGiftLevel)
        {
            mBFWillGiveGifts = false;
        }
    }

    void OnApplicationPause(bool isPaused)
    {
        // Resuming the app re-arms the three-day prompt, so Update can show it again on the first
        // frame where three days have passed.
        if (!isPaused)
        {
            mAnsweredBFOver3DaysPopUp = false;
        }
    }

    /// <summary>
    /// called every frame. Mainly used for boyfriend spawning.
    /// </summary>
    void Update()
    {
        // Nothing in Update runs while the loading camera is up and the loading stage is below 7.
        if (LoadingScreen.Instance && LoadingScreen.Instance.GetLoadingCamera() && LoadingScreen.Instance.GetLoadingStage() < 7)
        {
            return;
        }
        if (mIsInRelationship) //player already has a boyfriend
        {
            if(!boyfriendInstance && Player.Instance) //player doesn't have a boyfriend instance
            {
                NPCsData curNPCs = NPCsData.Instance;
                //sometimes we don't initialize fast enough, so being at the start page would skip this.
                if(curNPCs != null && curNPCs.boyfriendPointsOfInterest != null)
                {
                    // Rebuilds the saved boyfriend from the stored appearance and clothes, for
                    // example after a scene load or after EndRelationship destroyed the old NPC.
                    InstantiateBoyfriend();
                }
            }

            // Gifts need positive happiness, remaining gift levels, and a scene other than
            // customization or language that is not loading.
            if (mHappiness > 0.0f && mBFWillGiveGifts && LoadingScreen.currentLevel != "Customization" && !LoadingScreen.Instance.isLoading && LoadingScreen.currentLevel != "Language")
            {
                // When the due time has passed, one gift is given, the level advances, and the
                // next due time is computed from the new level. Example: a Movies boyfriend starts
                // at level 1 with start time S and a first gift at about S + 12 h. That gift moves
                // the level to 2, so the next one is due at S + 24 h.
                if (DateTime.Compare(mNextGiftTime, Tools.GetCurrentTime()) <= 0) //give gift
                {
                    if (mBFGiftGiving)
                    {
                        mBFGiftGiving.GiveGiftBasedOnLevel(mGiftLevel);
                    }
                    ++mGiftLevel;
                    SetupNextGiftTime();
                    if (mGiftLevel > mMaxGiftLevel)
                    {
                        mBFWillGiveGifts = false;
                    }
                }
            }

            // Three-day prompt: once mDaysUntilBreakupPrompt days have passed since
            // mTimePromptAppeared and no flirt or breakup event is running, the prompt opens, its
            // clock restarts and gifts stop. Example: with prompt time T, a check at T + 72 h
            // gives 3.0 days and opens it.
            DateTime currentTime = Tools.GetCurrentTime();
            TimeSpan dateDifference = currentTime - mTimePromptAppeared;
            float daysSincePrompt = (float)dateDifference.TotalDays;
            
            // don't let the player wait forever.
            if (daysSincePrompt >= mDaysUntilBreakupPrompt && LoadingScreen.currentLevel != "Customization" && LoadingScreen.currentLevel != "Language" && !mAnsweredBFOver3DaysPopUp && !mFlirtEventHappening && !mBreakupEventHappening)
            {
                mOver3DaysHappening = true;
                ShowThreeDayWarning();
                mTimePromptAppeared = Tools.GetCurrentTime();

                // just prevent some bad game states
                mBFWillGiveGifts = false;
            }

            //Flirting with the other girl and warning when the boyfriend wants to leave take first proority.
            //If both would play, we want to show the girl one first. Thus we don't need to check these in a particular order.
            
            if (flirtEventTriggered && !mOver3DaysHappening && !PopUpManager.Instance.Active() && LoadingScreen.currentLevel != "Language" && LoadingScreen.currentLevel != "Customization")
            {
                // The flag is cleared before the popup opens, so each request shows its warning
                // once. Both this and the breakup check wait until no popup is active and the
                // three-day prompt is not running.
                flirtEventTriggered = false;
                IssueGirlFlirtingWarning();
            }

            if (breakupEventTriggered && !mOver3DaysHappening && !PopUpManager.Instance.Active() && LoadingScreen.currentLevel != "Language" && LoadingScreen.currentLevel != "Customization")
            {
                breakupEventTriggered = false;
                IssueBreakupWarning();
            }
        }

        // Second half of SpawnBoyfriend. The check repeats each frame until the new NPC has
        // NPCClick, NPCMovement and Clothing. It then copies the stored appearance onto his
        // clothes and starts the relationship with the NPC's own data.
        if (mSpawningBoyfriend && mNewBoyfriend)
        {
            NPCClick npcClick = mNewBoyfriend.GetComponent<NPCClick>();
            BFManager instance = BFManager.Instance;
            NPCMovement npcMovement = mNewBoyfriend.GetComponent<NPCMovement>();
            Clothing bfClothes = mNewBoyfriend.GetComponentInChildren<Clothing>();

            if (npcClick && instance && npcMovement && bfClothes)
            {
                bfClothes.mSkinToneID = mSkinToneID;
                bfClothes.mHairColorID = mHairColorID;
                bfClothes.mLipColorID = mLipColorID;
                bfClothes.eyeColor = mEyeColor;

                mSpawningBoyfriend = false;
                // StartRelationship ends any current relationship first and shows the replacement
                // notice.
                instance.StartRelationship(npcClick.GetBFData(), true);
                if (PlayerQuests.Instance)
                {
                    if (PlayerStats.Instance && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Flirting)
                    {
                        PlayerStats.Instance.SetTutorialStage(PlayerStats.TutorialStage.FlirtingCompleted);
                    }
                    // Completes the flirting tutorial stage if the player is on it, and reports a
                    // won flirting battle to the quests, passing the boyfriend's manliness.
                    PlayerQuests.Instance.UpdateStyleBattleWon(npcClick.GetBFData().manliness, StyleBattle.MiniGameType.Flirting);
                }
                npcMovement.Idle(5.0f);
                mNewBoyfriend = null;

                GridOfBoyfriends gbf = GridOfBoyfriends.Instance;
                if (gbf)
                {
                    // Asks the boyfriend grid to refresh on its next frame.
                    gbf.updateListNextFrame = true;
                }
            }
        }
    }

    private void OnClickOkay()
    {

    }

    /// <summary>
    /// Turns the boyfriend NPC back into an ordinary boy NPC; no relationship state is changed
    /// here.
    /// </summary>
    public void RemoveCurrentBoyfriend()
    {
        if (boyfriendInstance != null)
        {
            NPCClick npcClick = boyfriendInstance.GetComponent<NPCClick>();
            if (npcClick != null)
            {
                npcClick.npcType = NPCClick.NPCType.Boy;
            }
        }
    }

    /// <summary>
    /// Example: a manliness category with index 2 gives levels 3 through 8, which is six gifts.
    /// SetupNextGiftTime switches on the absolute level, so higher categories reach its default
    /// 12-hour branch sooner. Nothing changes if BFGiftGiving is missing.
    /// </summary>
    private void SetGiftLevel(int manliness)
    {
        if (mBFGiftGiving)
        {
            int index = (int)mBFGiftGiving.GetManlinessCategory(manliness);
            mGiftLevel = index + 1;
            mMaxGiftLevel = index + mMaxDifferentGiftsPerBF;
        }
    }

    /// <summary>
    /// Ends any current relationship, then resets timers and event flags. It marks the boyfriend as
    /// defeated in the active event, copies his data, and sets up gifts and the job bonus. It
    /// records the job in the unlock mask along with achievements and collection rewards, links the
    /// NPC, and optionally shows the replacement popup.
    /// </summary>
    public void StartRelationship(NPCClick.BoyFriendData bfData, bool showPopUp)
    {
        bool replacedBoyfriend = mIsInRelationship;
        if (mIsInRelationship) //player is currently in a relationship
        {
            EndRelationship(false);
        }

        // Sets both timers back by their delays, so kissing and cheap gifts are allowed at once.
        ResetCountdowns();                  //reset countdowns for kissing and cheap gifting
        mStartTime = Tools.GetCurrentTime();               //set start time
        // Runs before SetGiftLevel, so it sees the old level. After EndRelationship that level is
        // 0, which takes the default branch and puts the first gift 12 hours from now.
        SetupNextGiftTime();
        mIsInRelationship = true;
        mBFWillGiveGifts = true;
        mAnsweredBFOver3DaysPopUp = false;
        mFlirtEventCompleted = false;
        mBreakupEventCompleted = false;
        mFlirtEventHappening = false;
        mBreakupEventHappening = false;
        mTimePromptAppeared = Tools.GetCurrentTime();

        //make sure the player can't fight the current boyfriend
        if (EventsManager.Instance != null && EventsManager.Instance.mActiveEvent != null)
        {
            // Matching is by name against the NPCs of the active event.
            foreach (EventsManager.RandomNPC npc in EventsManager.Instance.mActiveEvent.randomNPCs)
            {
                if (npc.name == bfData.name)
                {
                    npc.defeated = true;
                }
            }
        }
        mName = bfData.name;                //set boyfriend name
        mHappiness = 1.0f;                  //happy :)
        mBFJob = bfData.job;                //store his job
        mManliness = bfData.manliness;
        mSkinToneID = bfData.skinToneID;
        mHairColorID = bfData.hairColorID;
        mLipColorID = bfData.lipColorID;
        mEyeColor = bfData.eyeColor;
        mClothList = bfData.clothList;

        SetGiftLevel(mManliness);
        RemoveBFJobBonuses();
        // Job bonuses by value range, following the category blocks of Job. Cars (16-19) gives a
        // 0.1 coin bonus, Food (20-23) a 0.1 XP bonus, Games (24-27) the confidence regeneration
        // boost and Sports (28-31) the energy boost. Movies, Fashion, Media and Music get none
        // here. RemoveBFJobBonuses runs first, so only one bonus applies.
        if (bfData.job > Job.Idol && bfData.job < Job.Chef)
        {
            if (PlayerStats.Instance)
            {
                PlayerStats.Instance.BFJobCoinsBonus = 0.1f;
            }
        }
        else if (bfData.job > Job.BusDriver && bfData.job < Job.ChessMaster)
        {
            if (PlayerStats.Instance)
            {
                PlayerStats.Instance.BFJobXPBonus = 0.1f;
            }
        }
        else if (bfData.job > Job.Waiter && bfData.job < Job.Athlete)
        {
            if (RegeneratePlayerStats.Instance)
            {
                RegeneratePlayerStats.Instance.confidenceRegen.SetBFBoostActive(true);
            }
        }
        else if (bfData.job > Job.PoolShark && bfData.job < Job.END)
        {
            if (RegeneratePlayerStats.Instance)
            {
                RegeneratePlayerStats.Instance.energyRegen.SetBFBoostActive(true);
            }
        }

        //If this job is new, advance the matching achievement.

        int oldMask = mUnlockedJobs;
        // Adds this job's bit. The mask changes only for a job never dated before, and that change
        // gates the achievements and rewards below.
        mUnlockedJobs |= 1 << ((int)bfData.job & 31);
        if (mUnlockedJobs != oldMask)
        {
            // Each achievement covers one block of four jobs and receives the job's position
            // within its block. Example: Tenor is 14, which falls in 12-15, so ACWithTheBand
            // advances with 2.
            if ((int)bfData.job < 4)
            {
                Achievement.Advance<ACStarDate>((int)bfData.job);
            }
            else if ((int)bfData.job < (4 + 4))
            {
                Achievement.Advance<ACSharpBoys>((int)bfData.job - 4);
            }
            else if ((int)bfData.job < (4 + 4 + 4))
            {
                Achievement.Advance<ACThisJustIn>((int)bfData.job - 8);
            }
            else if ((int)bfData.job < (4 + 4 + 4 + 4))
            {
                Achievement.Advance<ACWithTheBand>((int)bfData.job - 12);
            }
            else if ((int)bfData.job < (4 + 4 + 4 + 4 + 4))
            {
                Achievement.Advance<ACCurvesHandled>((int)bfData.job - 16);
            }
            else if ((int)bfData.job < (4 + 4 + 4 + 4 + 4 + 4))
            {
                Achievement.Advance<ACLoveHungry>((int)bfData.job - 20);
            }
            else if ((int)bfData.job < (4 + 4 + 4 + 4 + 4 + 4 + 4))
            {
                Achievement.Advance<ACPlayingAround>((int)bfData.job - 24);
            }
            else if ((int)bfData.job < (4 + 4 + 4 + 4 + 4 + 4 + 4 + 4))
            {
                Achievement.Advance<ACPlayToWin>((int)bfData.job - 28);
            }

            // A collection reward is granted when this new job completes its category, that is,
            // when all four of its jobs have their bits set.
            JobCategory category = GetJobType(bfData.job);

            if (IsCategoryUnlocked(category))
            {
                BoyfriendCollectionController controller = BoyfriendCollectionController.Instance;
                if (controller)
                {
                    controller.CollectionReward(category);
                }
            }
        }

        // Reached only when all 32 job bits are set.
        if (mUnlockedJobs == mFullUnlock)
        {
            Debug.Log("TODO: Show some kind of a notification for unlocking every boyfriend type");
            Debug.Log("Got all guys!");
        }


        // With no NPC reference, boyfriendInstance is left as it is. If EndRelationship destroyed
        // the old one, Update rebuilds it with InstantiateBoyfriend.
        if (bfData.npcReference != null) //the player has set an instance of an npc as his boyfriend (normal)
        {
            boyfriendInstance = bfData.npcReference;
        }

        if (showPopUp == true)
        {
            ShowBoyfriendPopUps(replacedBoyfriend);
        }
    }

    /// <summary>
    /// Clears every job bonus. It runs at the start and end of each relationship so that a bonus
    /// from an earlier boyfriend does not carry over.
    /// </summary>
    private void RemoveBFJobBonuses()
    {
        if (PlayerStats.Instance)
        {
            PlayerStats.Instance.BFJobCoinsBonus = 0f;
            PlayerStats.Instance.BFJobXPBonus = 0f;
        }
        if (RegeneratePlayerStats.Instance)
        {
            RegeneratePlayerStats.Instance.confidenceRegen.SetBFBoostActive(false);
            RegeneratePlayerStats.Instance.energyRegen.SetBFBoostActive(false);
        }
    }

    /// <summary>
    /// Same as SpawnBoyfriend; the relationship itself starts on a later frame in Update.
    /// </summary>
    public void CreateBoyfriend(Job job)
    {
        SpawnBoyfriend(job);
    }

    /// <summary>
    /// Rebuilds the boyfriend from stored data. It equips mClothList in order, applies the stored
    /// skin, hair, lip and eye values, assigns the boyfriend points of interest, marks an added
    /// NPCClick as Boyfriend, places him beside the player and parents him under the scene's NPC
    /// root. It returns early when there is no player or npcPrefab.
    /// </summary>
    public void InstantiateBoyfriend()
    {
        if (Player.Instance == null || npcPrefab == null)
        {
            return; //player has not been instatiated yet, or player forgot to put in npcPrefab
        }

        // The game object is named after the stored name key.
        boyfriendInstance = (GameObject)Instantiate(npcPrefab);
        boyfriendInstance.name = mName; //name the game object the boyfriend's name so we know which game object is the boyfriend in testing
        Clothing bfClothes = boyfriendInstance.GetComponent<Clothing>();
        if (bfClothes == null) //clothing script has not been added, add it and set proper values
        {
            bfClothes = boyfriendInstance.AddComponent<Clothing>();
        }
        foreach (int clothingID in mClothList)
        {
            bfClothes.Equip(clothingID);
        }
        bfClothes.mSkinToneID = mSkinToneID;
        bfClothes.mHairColorID = mHairColorID;
        bfClothes.mLipColorID = mLipColorID;
        bfClothes.eyeColor = mEyeColor;
        
        NPCsData curNpcsData = NPCsData.Instance;
        NPCMovement cachedNPCMovement;
        if (curNpcsData != null && curNpcsData.boyfriendPointsOfInterest != null)
        {
            cachedNPCMovement = boyfriendInstance.GetComponent<NPCMovement>();
            if (cachedNPCMovement == null)
            {
                cachedNPCMovement = boyfriendInstance.AddComponent<NPCMovement>();
            }
            cachedNPCMovement.pointsOfInterest = curNpcsData.boyfriendPointsOfInterest;
        }

        NPCClick npcClick = boyfriendInstance.AddComponent<NPCClick>();
        if (npcClick != null)
        {
            npcClick.npcType = NPCClick.NPCType.Boyfriend;
        }

        Transform t = boyfriendInstance.transform;
        if (t != null)
        {
            // He goes 0.3 units to the player's right if that is passable, else 0.3 to the left,
            // else onto the player. In the closet environment he is moved to (2000, 0, 0) instead.
            t.position = Player.Instance.gameObject.transform.position;
            PathFinding pathFinding = PathFinding.Instance;
            if (pathFinding != null)
            {
                Vector3 posA = t.position + new Vector3(0.3f, 0, 0);
                Vector3 posB = t.position + new Vector3(-0.3f, 0, 0);
                if (pathFinding.IsPassable(posA))
                {
                    t.position = posA;
                }
                else if (pathFinding.IsPassable(posB))
                {
                    t.position = posB;
                }
            }
            if (SceneRoot.instance && SceneRoot.instance.environmentName == "LOCATION_CLOSET")
			{
                t.position = new Vector3(2000,0,0);
			}
        }

        //make him relative to the NPC section of the environment
        if (curNpcsData != null)
        {
            // Falls back to the scene root when the NPC root is absent.
            GameObject npcs = curNpcsData.npcsRoot;
            if (npcs != null)
            {
                boyfriendInstance.transform.parent = npcs.transform;
            }
            else
            {
                boyfriendInstance.transform.parent = SceneRoot.instance.gameObject.transform;
            }
        }
        else
        {
            Debug.LogWarning("this scene needs an environment script");
            boyfriendInstance.transform.parent = SceneRoot.instance.gameObject.transform;
        }
    }

    public bool GetRelationshipStatus()
    {
        return mIsInRelationship;
    }

    public List<int> GetClothList()
    {
        return mClothList;
    }

    public void SetRelationshipStatus(bool status)
    {
        mIsInRelationship = status;
    }

    /// <summary>
    /// mName doubles as a localization key. Both name getters return an empty string when there is
    /// no relationship.
    /// </summary>
    public string GetName()
    {
        return mIsInRelationship ? LocalizationText.GetText(mName) : string.Empty;
    }

    public string GetNameKey()
    {
        return mIsInRelationship ? mName : string.Empty;
    }

    ///get happiness value for bf, returns a value of 0.0f to 1.0f
    public float GetHappiness()
    {
        return mHappiness;
    }

    /// <summary>
    /// Gifts handed out so far. Example: category index 2 starts at level 3 of max 8, giving 6 - (8
    /// - 2) = 0. After two gifts the level is 5 and the result is 6 - (8 - 4) = 2.
    /// </summary>
    public int GetNumGiftsGiven()
    {
        return (mMaxDifferentGiftsPerBF - (mMaxGiftLevel - (mGiftLevel - 1)));
    }

    ///get star rating (1-5)
    public int GetStarRating()
    {
        // Each full 100 manliness adds a star, capped at 5. For example, 0-99 gives 1, 250 gives
        // 3, and 400 or more gives 5.
        int result = (int)(mManliness / 100.0f) + 1;
        if (result > 5)
        {
            result = 5;
        }
        return result;
    }

    /// <summary>
    /// Ignored outside a relationship. Outside the customization and language scenes, it compares
    /// truncated copies of the value before and after the change to detect threshold crossings. It
    /// then applies the change, clamps it to 0..1 and raises onHappinessUpdated.
    /// </summary>
    public void AddHappiness(float addPoints)
    {
        if (!mIsInRelationship)
        {
            return;
        }

        // don't start flirting or breakup event when we are customizing first boyfriend
        if (LoadingScreen.currentLevel != "Customization" && LoadingScreen.currentLevel != "Language")
        {
            // Both values are truncated to hundredths before the threshold tests. Example: 0.257
            // with a change of -0.1 becomes 0.25 before and 0.15 after, which crosses 0.2.
            float currentHapp = (float)(Math.Truncate(mHappiness * 100.0) / 100.0);
            float happ = (float)(Math.Truncate((mHappiness + addPoints) * 100.0) / 100.0);

            //not valid on buying diamonds to keep bf
            if (!mFlirtEventHappening && !mBreakupEventHappening)
            {
                // Crossing below 0.2 starts the flirt event; otherwise, falling from above 0 to 0
                // or less starts the breakup event. Each fires once per relationship. A single
                // drop from 0.5 to -0.1 starts only the flirt event. From 0.1, a change of -0.5
                // starts the breakup event, since 0.1 is already under 0.2.
                if (currentHapp >= 0.2f && happ < 0.2f && mFlirtEventCompleted == false)
                {
                    mFlirtEventHappening = true;
                    flirtEventTriggered = true;
                }
                else if (currentHapp > 0.0f && happ <= 0.0f && mBreakupEventCompleted == false)
                {
                    mBreakupEventHappening = true;
                    breakupEventTriggered = true;
                }
            }
        }

        // Clamping comes after the event checks, so a crossing is detected from the unclamped sum
        // even though the stored value stops at 0.
        mHappiness += addPoints;
        mHappiness = Mathf.Clamp01(mHappiness);

        if (onHappinessUpdated != null)
        {
            onHappinessUpdated(mHappiness);
        }
    }

    private void OnClickShowBFManager()
    {
        if (BFGUI.Instance)
        {
            BFGUI.Instance.Show();
        }
    }

    /// <summary>
    /// Spawns the rival and, if a style battle is available, charges its confidence cost and starts
    /// the battle with OnFightForBoyfriendEnded as the callback. When the stack is not empty, one
    /// entry is popped on every path through this method.
    /// </summary>
    private void OnClickFightForBoyfriend()
    {
        mGirlOpponent = SpawnFemaleOpponent();
        if (mGirlOpponent != null && StyleBattle.Instance != null)
        {
            if (PlayerStats.Instance != null)
            {
                // Confidence is spent only when the opponent and style battle are available; on
                // failure the battle does not start, the rival is removed and the warning is
                // offered again later.
                if (PlayerStats.Instance.SpendConfidence(StyleBattle.Instance.styleBattleFlirtingCost) == false)
                {
                    // not enough confidence to fight; wait until the player comes back
                    mbWaitingForConfidence = true;
                    // Popping here keeps the stack in step, since the reopened warning pushes a
                    // new BFHitOn entry.
                    Destroy(mGirlOpponent);
                    if (mWarningMsgs != null && mWarningMsgs.Count > 0)
                    {
                        mWarningMsgs.Pop();
                    }
                    return;
                }
            }
            mbWaitingForConfidence = false;
            if (MenuController.IsAnyMenuActive())
            {
                MenuController.currentMenu.Hide();
            }
            StyleBattle.Instance.BeginMiniGameWithResultCallback(OnFightForBoyfriendEnded, mGirlOpponent, StyleBattle.MiniGameType.Battle, false);
        }
        if (mWarningMsgs != null && mWarningMsgs.Count > 0)
        {
            mWarningMsgs.Pop();
        }
    }

    /// <summary>
    /// Losing removes the rival and ends the relationship with BFGUI shown. Winning restarts gifts
    /// if levels remain, lifts happiness to at least 0.2 without raising onHappinessUpdated, and
    /// marks the flirt event done so it does not fire again for this boyfriend. Either way, the
    /// flirt event is no longer in progress.
    /// </summary>
    void OnFightForBoyfriendEnded(bool didPlayerWin)
    {
        if (didPlayerWin == false)
        {
            if (mGirlOpponent)
            {
                Destroy(mGirlOpponent);
            }
            EndRelationship(true);
        }
        else
        {
            if (mGiftLevel <= mMaxGiftLevel)
            {
                mBFWillGiveGifts = true;
            }
            if (mHappiness < 0.2f)
            {
                mHappiness = 0.2f;
            }
            mFlirtEventCompleted = true;
        }
        mFlirtEventHappening = false;
    }

    /// <summary>
    /// Confirmation for a breakup chosen from a warning. The popped warning type picks
    /// functionOnOk, the method that reopens that warning; BreakUp is the other callback. Choosing
    /// breakup from the three-day prompt also logs that option and sets tracking3Days.
    /// </summary>
    private void OnClickBreakup()
    {
        string functionOnOk = string.Empty;
        BFWarningMessageType msgType = BFWarningMessageType.None;
        if (mWarningMsgs != null && mWarningMsgs.Count > 0)
        {
            msgType = mWarningMsgs.Pop();
        }
        // These strings name methods of this class and are passed with this to WarningPopUp.
        // Renaming any of those methods means changing the strings too.
        switch (msgType)
        {
            case BFWarningMessageType.BFHitOn:
                functionOnOk = "IssueGirlFlirtingWarning";
                break;

            case BFWarningMessageType.BFWantsToLeave:
                functionOnOk = "IssueBreakupWarning";
                break;

            case BFWarningMessageType.BFNoMoreNewGifts:
            {
                functionOnOk = "ShowThreeDayWarning";
                tracking3Days = true;
                FashionistaEventTracker.Instance.RegisterEvent("Boyfriend - 3 days Prompt", new object[] { (int)FashionistaEventTracker.UIBoyfriend3DaysOption.OptionBreakup });
                break;

            }
        }

        WarningPopUp.Show(string.Format(LocalizationText.GetText("BOY_MANAGEMENT_BREAKUP_WARNING_DESCRIPTION"), LocalizationText.GetText(mName)),
                          LocalizationText.GetText("BOY_MANAGEMENT_BREAKUP_WARNING_TITLE"),
                          LocalizationText.GetText("BOY_MANAGEMENT_BREAKUP_WARNING_OPTION_NO"),
                          LocalizationText.GetText("BOY_MANAGEMENT_BREAKUP_WARNING_OPTION_OK"),
                          null,
                          MessageBox.IconType.None,
                          false,
                          this,
                          functionOnOk, "BreakUp", null, null,
                          -1,
                          UIButtonColor.ColorType.Purple, UIButtonColor.ColorType.Green, UIButtonColor.ColorType.Red,
                          0, Consumable.CostType.Diamonds,
                          null,
                          true, true, false,
                          "sfx_menu_back", null, null);
        PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Normal);
    }

    /// <summary>
    /// The flag is true only on the street outside a style battle, and it is passed to
    /// EndRelationship as its showBFGUI argument. Resetting the message index lets the next breakup
    /// warning pick a new text.
    /// </summary>
    private void BreakUp()
    {
        bool replaceNpc = LoadingScreen.IsPlayerOnStreet() && StyleBattle.Instance.StyleBattleModeActive() == false;
        EndRelationship(replaceNpc);
        mBreakupWarningMessageIndex = -1;

        // EndRelationship leaves mStartTime untouched, so GetDateTimeInSeconds still measures the
        // ended relationship for the log.
        int reason = 0;
        if (tracking3Days)
        {
            reason = (int)BFBreakupReason.ThreeDayWarning;
        }
        else
        {
            reason = (int)BFBreakupReason.DidNotPayDiamonds;
        }
        FashionistaEventTracker.Instance.RegisterEvent(
            "Broke up with Boyfriend", new object[] { reason, GetDateTimeInSeconds(), GetManliness() }
        );
        tracking3Days = false;
    }

    /// <summary>
    /// Asks whether to pay rechargeBoyfriendHappinessCost diamonds. PayForHappiness is the confirm
    /// callback, and functionOnOk, chosen from the popped warning type, reopens that warning.
    /// </summary>
    private void OnClickPayForHappiness()
    {
        string functionOnOk = string.Empty;
        BFWarningMessageType msgType = BFWarningMessageType.None;
        if (mWarningMsgs != null && mWarningMsgs.Count > 0)
        {
            msgType = mWarningMsgs.Pop();
        }

        switch (msgType)
        {
            case BFWarningMessageType.BFHitOn:
                functionOnOk = "IssueGirlFlirtingWarning";
                break;

            case BFWarningMessageType.BFWantsToLeave:
                functionOnOk = "IssueBreakupWarning";
                break;

            case BFWarningMessageType.BFNoMoreNewGifts:
                functionOnOk = "ShowThreeDayWarning";
                break;
        }

        WarningPopUp.Show(LocalizationText.GetText("JOB_UNLOCK_QUESTION"),
                          LocalizationText.GetText("BOY_BREAKUPWITHYOU_WARNING_OPTION_OK"),
                          LocalizationText.GetText("GLOBAL_NO"),
                          LocalizationText.GetText("GLOBAL_YES"),
                          null,
                          MessageBox.IconType.None,
                          false,
                          this,
                          functionOnOk, "PayForHappiness", null, null,
                          -1,
                          UIButtonColor.ColorType.Purple, UIButtonColor.ColorType.Green, UIButtonColor.ColorType.Red,
                          rechargeBoyfriendHappinessCost, Consumable.CostType.Diamonds,
                          null,
                          true, true, false,
                          "sfx_menu_back", null, null);
        PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Normal);
    }

    /// <summary>
    /// Gifts are switched back on before the diamond check, so they resume even when the purchase
    /// fails. On success, happiness goes to 1.0 through AddHappiness and whichever event is running
    /// is marked done. On failure, mbWaitingForDiamondPurchase lets RepeatBreakupWarning reopen the
    /// warning after the store closes.
    /// </summary>
    private void PayForHappiness()
    {
        if (mGiftLevel <= mMaxGiftLevel)
        {
            mBFWillGiveGifts = true;
        }
        PlayerStats stats = PlayerStats.Instance;
        if (stats.SpendDiamonds(rechargeBoyfriendHappinessCost))
        {
            AddHappiness(1.0f);
            mbWaitingForDiamondPurchase = false;
            if (mFlirtEventHappening)
            {
                mFlirtEventHappening = false;
                mFlirtEventCompleted = true;
            }
            else if (mBreakupEventHappening)
            {
                mBreakupEventHappening = false;
                mBreakupEventCompleted = true;
            }
        }
        else
        {
            mbWaitingForDiamondPurchase = true;
        }
        mBreakupWarningMessageIndex = -1;

        // The analytics event is logged only for a paid refill, and only when the name key is
        // found in the npc_name list.
        int npcID = ListManager.GetIndexByNameInList(FashionistaEventTracker.Instance.listManager.lists, "npc_name", mName);
        if (npcID >= 0 && !mbWaitingForDiamondPurchase)
        {
            FashionistaEventTracker.Instance.RegisterEvent(
                "Mentain Boyfriend with Diamond",
                new object[] { npcID, (int)GetJobType(mBFJob), (int)mBFJob, mManliness, rechargeBoyfriendHappinessCost }
            );
        }
    }

    /// <summary>
    /// Returns an empty string for None; GetFlirtingTopicAsString below follows the same pattern.
    /// </summary>
    public static string GetBFCategoryAsString(JobCategory category)
    {
        switch (category)
        {
            case JobCategory.Cars:
                return LocalizationText.GetText("BOY_JOB_CARS");

            case JobCategory.Fashion:
                return LocalizationText.GetText("BOY_JOB_FASHION");

            case JobCategory.Food:
                return LocalizationText.GetText("BOY_JOB_FOOD");

            case JobCategory.Games:
                return LocalizationText.GetText("BOY_JOB_GAMES");

            case JobCategory.Media:
                return LocalizationText.GetText("BOY_JOB_MEDIA");

            case JobCategory.Movies:
                return LocalizationText.GetText("BOY_JOB_MOVIES");

            case JobCategory.Music:
                return LocalizationText.GetText("BOY_JOB_MUSIC");

            case JobCategory.Sports:
                return LocalizationText.GetText("BOY_JOB_SPORTS");
        }
        return string.Empty;
    }

    /// Localized flirting topic for a job category.
    public static string GetFlirtingTopicAsString(JobCategory category)
    {
        switch (category)
        {
            case JobCategory.Cars:
                return LocalizationText.GetText("FLIRTING_TOPIC_5");
            
            case JobCategory.Fashion:
                return LocalizationText.GetText("FLIRTING_TOPIC_2");
            
            case JobCategory.Food:
                return LocalizationText.GetText("FLIRTING_TOPIC_6");
            
            case JobCategory.Games:
                return LocalizationText.GetText("FLIRTING_TOPIC_8");
            
            case JobCategory.Media:
                return LocalizationText.GetText("FLIRTING_TOPIC_3");
            
            case JobCategory.Movies:
                return LocalizationText.GetText("FLIRTING_TOPIC_4");
            
            case JobCategory.Music:
                return LocalizationText.GetText("FLIRTING_TOPIC_1");
            
            case JobCategory.Sports:
                return LocalizationText.GetText("FLIRTING_TOPIC_7");
        }
        return string.Empty;
    }

    /// <summary>
    /// Every real job has its own key. END and any other value fall to the default branch, which
    /// reuses the Scorekeeper key. _FromEnglish is forwarded to LocalizationText.GetText.
    /// </summary>
    public static string GetBFJobAsString(Job job, bool _FromEnglish = false)
    {
        switch (job)
        {
            case Job.Actor:
                return LocalizationText.GetText("BOY_JOB_MOVIES1", _FromEnglish);
            
            case Job.Director:
                return LocalizationText.GetText("BOY_JOB_MOVIES2", _FromEnglish);
            
            case Job.Screenwriter:
                return LocalizationText.GetText("BOY_JOB_MOVIES4", _FromEnglish);
            
            case Job.Model:
                return LocalizationText.GetText("BOY_JOB_FASHION1", _FromEnglish);
            
            case Job.Designer:
                return LocalizationText.GetText("BOY_JOB_FASHION2", _FromEnglish);
            
            case Job.Stylist:
                return LocalizationText.GetText("BOY_JOB_FASHION3", _FromEnglish);
            
            case Job.Photographer:
                return LocalizationText.GetText("BOY_JOB_FASHION4", _FromEnglish);
            
            case Job.Blogger:
                return LocalizationText.GetText("BOY_JOB_MEDIA1", _FromEnglish);
            
            case Job.Reporter:
                return LocalizationText.GetText("BOY_JOB_MEDIA2", _FromEnglish);
            
            case Job.Journalist:
                return LocalizationText.GetText("BOY_JOB_MEDIA4", _FromEnglish);
            
            case Job.DJ:
                return LocalizationText.GetText("BOY_JOB_MUSIC2", _FromEnglish);
            
            case Job.Tenor:
                return LocalizationText.GetText("BOY_JOB_MUSIC3", _FromEnglish);
            
            case Job.Idol:
                return LocalizationText.GetText("BOY_JOB_MUSIC4", _FromEnglish);
            
            case Job.Trucker:
                return LocalizationText.GetText("BOY_JOB_CARS1", _FromEnglish);
            
            case Job.Mechanic:
                return LocalizationText.GetText("BOY_JOB_CARS3", _FromEnglish);
            
            case Job.BusDriver:
                return LocalizationText.GetText("BOY_JOB_CARS4", _FromEnglish);
            
            case Job.Chef:
                return LocalizationText.GetText("BOY_JOB_FOOD1", _FromEnglish);
            
            case Job.Dietitian:
                return LocalizationText.GetText("BOY_JOB_FOOD2", _FromEnglish);
            
            case Job.Farmer:
                return LocalizationText.GetText("BOY_JOB_FOOD4", _FromEnglish);
            
            case Job.Waiter:
                return LocalizationText.GetText("BOY_JOB_FOOD3", _FromEnglish);
            
            case Job.Contestant:
                return LocalizationText.GetText("BOY_JOB_GAMES3", _FromEnglish);
            
            case Job.Athlete:
                return LocalizationText.GetText("BOY_JOB_SPORTS1", _FromEnglish);
            
            case Job.Referee:
                return LocalizationText.GetText("BOY_JOB_SPORTS2", _FromEnglish);
            
            case Job.Timekeeper:
                return LocalizationText.GetText("BOY_JOB_SPORTS3", _FromEnglish);
            
            case Job.Scorekeeper:
                return LocalizationText.GetText("BOY_JOB_SPORTS4", _FromEnglish);
            
            case Job.MovieCritic:
                return LocalizationText.GetText("BOY_JOB_MOVIES3", _FromEnglish);
            
            case Job.MagazineEditor:
                return LocalizationText.GetText("BOY_JOB_MEDIA3", _FromEnglish);
            
            case Job.RockStar:
                return LocalizationText.GetText("BOY_JOB_MUSIC1", _FromEnglish);
            
            case Job.StuntRacer:
                return LocalizationText.GetText("BOY_JOB_CARS2", _FromEnglish);
            
            case Job.ChessMaster:
                return LocalizationText.GetText("BOY_JOB_GAMES1", _FromEnglish);
            
            case Job.PokerStar:
                return LocalizationText.GetText("BOY_JOB_GAMES2", _FromEnglish);
            
            case Job.PoolShark:
                return LocalizationText.GetText("BOY_JOB_GAMES4", _FromEnglish);
            
            default:
                return LocalizationText.GetText("BOY_JOB_SPORTS4", _FromEnglish);
        }
    }

    /// <summary>
    /// With no relationship mBFJob is END, which yields the Scorekeeper text from the default
    /// branch.
    /// </summary>
    public string GetBFJob()
    {
        return GetBFJobAsString(mBFJob);
    }

    public void SetBFJob(Job job)
    {
        mBFJob = job;
    }

    /// get start time of relationship
    public DateTime GetDatingTime()
    {
        return mStartTime;
    }

    /// <summary>
    /// Whole seconds since mStartTime, truncated toward zero by the int cast.
    /// </summary>
    public int GetDateTimeInSeconds()
    {
        TimeSpan timeDifference = System.TimeSpan.FromTicks(Tools.GetCurrentTime().Ticks - mStartTime.Ticks);
        int totalDuration = (int)timeDifference.TotalSeconds;
        return totalDuration;
    }

    public JobCategory GetBFJobType()
    {
        return GetJobType(mBFJob);
    }

    /// <summary>
    /// Inverse of GetJobs. Values outside the 32 jobs, including END, give None.
    /// </summary>
    public static BFManager.JobCategory GetJobType(Job job)
    {
        switch (job)
        {
            case Job.Trucker:
            case Job.StuntRacer:
            case Job.Mechanic:
            case Job.BusDriver:
                return BFManager.JobCategory.Cars;
            case Job.Chef:
            case Job.Dietitian:
            case Job.Farmer:
            case Job.Waiter:
                return BFManager.JobCategory.Food;
            case Job.ChessMaster:
            case Job.PokerStar:
            case Job.Contestant:
            case Job.PoolShark:
                return BFManager.JobCategory.Games;
            case Job.Athlete:
            case Job.Referee:
            case Job.Timekeeper:
            case Job.Scorekeeper:
                return BFManager.JobCategory.Sports;
            case Job.Actor:
            case Job.Director:
            case Job.MovieCritic:
            case Job.Screenwriter:
                return BFManager.JobCategory.Movies;
            case Job.Model:
            case Job.Designer:
            case Job.Stylist:
            case Job.Photographer:
                return BFManager.JobCategory.Fashion;
            case Job.Blogger:
            case Job.Reporter:
            case Job.MagazineEditor:
            case Job.Journalist:
                return BFManager.JobCategory.Media;
            case Job.RockStar:
            case Job.DJ:
            case Job.Tenor:
            case Job.Idol:
                return BFManager.JobCategory.Music;
            default:
                return JobCategory.None;
        }
    }

    /// <summary>
    /// Returns a new list holding the category's four jobs in enum order, or an empty list for
    /// None.
    /// </summary>
    public static List<Job> GetJobs(JobCategory category)
    {
        List<Job> jobs = new List<Job>();
        switch (category)
        {
            case JobCategory.Cars:
                jobs.Add(Job.Trucker);
                jobs.Add(Job.StuntRacer);
                jobs.Add(Job.Mechanic);
                jobs.Add(Job.BusDriver);
                return jobs;
            case JobCategory.Food:
                jobs.Add(Job.Chef);
                jobs.Add(Job.Dietitian);
                jobs.Add(Job.Farmer);
                jobs.Add(Job.Waiter);
                return jobs;
            case JobCategory.Games:
                jobs.Add(Job.ChessMaster);
                jobs.Add(Job.PokerStar);
                jobs.Add(Job.Contestant);
                jobs.Add(Job.PoolShark);
                return jobs;
            case JobCategory.Sports:
                jobs.Add(Job.Athlete);
                jobs.Add(Job.Referee);
                jobs.Add(Job.Timekeeper);
                jobs.Add(Job.Scorekeeper);
                return jobs;
            case JobCategory.Movies:
                jobs.Add(Job.Actor);
                jobs.Add(Job.Director);
                jobs.Add(Job.MovieCritic);
                jobs.Add(Job.Screenwriter);
                return jobs;
            case JobCategory.Fashion:
                jobs.Add(Job.Model);
                jobs.Add(Job.Designer);
                jobs.Add(Job.Stylist);
                jobs.Add(Job.Photographer);
                return jobs;
            case JobCategory.Media:
                jobs.Add(Job.Blogger);
                jobs.Add(Job.Reporter);
                jobs.Add(Job.MagazineEditor);
                jobs.Add(Job.Journalist);
                return jobs;
            case JobCategory.Music:
                jobs.Add(Job.RockStar);
                jobs.Add(Job.DJ);
                jobs.Add(Job.Tenor);
                jobs.Add(Job.Idol);
                return jobs;
        }
        return jobs;
    }

    /// <summary>
    /// Fixed cost per job; END and any unlisted value return 0.
    /// </summary>
    public int GetCost(Job job)
    {
        switch (job)
        {
            case Job.Trucker:
                return 23;
            
            case Job.StuntRacer:
                return 45;
            
            case Job.Mechanic:
                return 30;
            
            case Job.BusDriver:
                return 25;
            
            case Job.Chef:
                return 45;
            
            case Job.Dietitian:
                return 23;
            
            case Job.Farmer:
                return 20;
            
            case Job.Waiter:
                return 19;
            
            case Job.ChessMaster:
                return 19;
            
            case Job.PokerStar:
                return 27;
            
            case Job.Contestant:
                return 100;
            
            case Job.PoolShark:
                return 60;
            
            case Job.Athlete:
                return 19;
            
            case Job.Referee:
                return 28;
            
            case Job.Timekeeper:
                return 80;
            
            case Job.Scorekeeper:
                return 16;
            
            case Job.Actor:
                return 6;
            
            case Job.Director:
                return 6;
            
            case Job.MovieCritic:
                return 21;
            
            case Job.Screenwriter:
                return 6;
            
            case Job.Model:
                return 5;
            
            case Job.Designer:
                return 13;
            
            case Job.Stylist:
                return 5;
            
            case Job.Photographer:
                return 5;
            
            case Job.Blogger:
                return 9;
            
            case Job.Reporter:
                return 46;
            
            case Job.MagazineEditor:
                return 21;
            
            case Job.Journalist:
                return 14;
            
            case Job.RockStar:
                return 16;
            
            case Job.DJ:
                return 17;
            
            case Job.Tenor:
                return 65;
            
            case Job.Idol:
                return 21;
            
            default:
                return 0;
        }
    }

    /// <summary>
    /// Returns an empty string when the job has no category. That is the case with no relationship,
    /// since mBFJob is then END.
    /// </summary>
    public string GetBonus()
    {
        string bonus = string.Empty;
        switch (GetJobType(mBFJob))
        {
            case JobCategory.Cars:
                bonus = LocalizationText.GetText("BOY_MANAGEMENT_REWARD_CARS");
                break;
            case JobCategory.Food:
                bonus = LocalizationText.GetText("BOY_MANAGEMENT_REWARD_FOOD");
                break;
            case JobCategory.Games:
                bonus = LocalizationText.GetText("BOY_MANAGEMENT_REWARD_GAMES");
                break;
            case JobCategory.Sports:
                bonus = LocalizationText.GetText("BOY_MANAGEMENT_REWARD_SPORTS");
                break;
            case JobCategory.Movies:
                bonus = LocalizationText.GetText("BOY_MANAGEMENT_REWARD_MOVIES");
                break;
            case JobCategory.Fashion:
                bonus = LocalizationText.GetText("BOY_MANAGEMENT_REWARD_FASHION");
                break;
            case JobCategory.Media:
                bonus = LocalizationText.GetText("BOY_MANAGEMENT_REWARD_MEDIA");
                break;
            case JobCategory.Music:
                bonus = LocalizationText.GetText("BOY_MANAGEMENT_REWARD_MUSIC");
                break;
        }
        return bonus;
    }

    /// <summary>
    /// Kissed and GaveCheapGift restart the countdowns checked by CanKiss and CanGiveCheapGift,
    /// using the time the caller supplies.
    /// </summary>
    public void Kissed(DateTime kissTime)
    {
        mLastKiss = kissTime;
    }

    public void GaveCheapGift(DateTime giftTime)
    {
        mLastCheapGiftTime = giftTime;
    }

    /// check if player can kiss boyfriend
    public bool CanKiss()
    {
        // Elapsed hours are floored before the comparison. Example: with kissDelay 3, 2 h 59 min
        // floors to 2 and is refused, while 3 h 0 min is allowed. Unlike CanGiveCheapGift, this
        // does not check the relationship flag.
        TimeSpan timeDifference = System.TimeSpan.FromTicks(Tools.GetCurrentTime().Ticks - mLastKiss.Ticks);
        float hoursDifference = Mathf.Floor((float)timeDifference.TotalHours);
        if (hoursDifference >= kissDelay)
        {
            return true;
        }

        return false;
    }

    public int GetSecsSinceLastKiss()
    {
        TimeSpan timeDifference = System.TimeSpan.FromTicks(Tools.GetCurrentTime().Ticks - mLastKiss.Ticks);
        int secsDifference = (int)timeDifference.TotalSeconds;

        return secsDifference;
    }

    /// Can player give boyfriend a cheap gift
    public bool CanGiveCheapGift()
    {
        // No cheap gifts without a boyfriend; otherwise the same floored-hour rule as CanKiss
        // applies, using cheapGiftDelay.
        if (!mIsInRelationship)
        {
            return false;
        }

        TimeSpan timeDifference = System.TimeSpan.FromTicks(Tools.GetCurrentTime().Ticks - mLastCheapGiftTime.Ticks);
        float hoursDifference = Mathf.Floor((float)timeDifference.TotalHours);
        if (hoursDifference >= cheapGiftDelay)
        {
            return true;
        }

        return false;
    }

    public int GetManliness()
    {
        return mManliness;
    }


    public DateTime GetKissCountdownStartTime()
    {
        return mLastKiss;
    }

    public DateTime GetCheapGiftCountdownStartTime()
    {
        return mLastCheapGiftTime;
    }

    /// ends current relationship
    public void EndRelationship(bool showBFGUI)
    {
        // Resets the job, the relationship flag and every event and waiting flag, and refreshes
        // BFGUI when asked. It then destroys the NPC, clears job bonuses and zeroes both gift
        // levels. Name, appearance, clothes, happiness, mStartTime and the unlock mask are left as
        // they were.
        mBFJob = Job.END;
        mIsInRelationship = false;
        mbWaitingForDiamondPurchase = false;
        mbWaitingForConfidence = false;
        mFlirtEventCompleted = false;
        mBreakupEventCompleted = false;
        mFlirtEventHappening = false;
        mBreakupEventHappening = false;
        mOver3DaysHappening = false;
        flirtEventTriggered = false;
        breakupEventTriggered = false;
        if (BFGUI.Instance && showBFGUI)
        {
            BFGUI.Instance.UpdateStatus();
            BFGUI.Instance.Show();
        }
        if (boyfriendInstance != null)  //boyfriendInstance still exists
        {
            RemoveBoyfriendNPC();
        }
        RemoveBFJobBonuses();
        // With both levels at 0, the next SetupNextGiftTime call takes its 12-hour default.
        mGiftLevel = 0;
        mMaxGiftLevel = 0;
    }

    void RemoveBoyfriendNPC()
    {
        // Only an active NPC is torn down: it and all its children are deactivated, then it is
        // destroyed with DestroyImmediate. An inactive one is left in place.
        if (boyfriendInstance.active)
        {
            boyfriendInstance.active = false;
            Transform[] transforms = boyfriendInstance.GetComponentsInChildren<Transform>(true);
            for (int i = 0; i < transforms.Length; ++i)
            {
                transforms[i].gameObject.active = false;
            }
            DestroyImmediate(boyfriendInstance);
        }
    }

    /// <summary>
    /// Writes the 23-token layout that Awake reads. Dates use an invariant dd/MM/yyyy HH:mm:ss
    /// format, so each date becomes two tokens, and the job is written by name. Clothes, name,
    /// unlock mask and event flags go under their own keys.
    /// </summary>
    private void Save(Profile pro)
    {
        string value;

        value = (mIsInRelationship ? "1" : "0") + " " +
                mHappiness.ToString() + " " +
                mBFJob.ToString() + " " +
                mManliness + " " +
                mStartTime.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + " " +
                mNextGiftTime.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + " " +
                mLastKiss.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + " " +
                mLastCheapGiftTime.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + " " +
                mTimePromptAppeared.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + " " +
                mSkinToneID.ToString() + " " +
                mHairColorID.ToString() + " " +
                mLipColorID.ToString() + " " +
                mEyeColor.r.ToString() + " " +
                mEyeColor.g.ToString() + " " +
                mEyeColor.b.ToString() + " " +
                mEyeColor.a.ToString() + " " +
                mGiftLevel + " " + mMaxGiftLevel;

        pro.Set("BFManager_data", value);
        value = string.Empty;
        foreach (int clothingID in mClothList)
        {
            // Each ID is followed by a space; Awake drops the empty trailing entry when it splits
            // the string.
            value += clothingID + " ";
        }
        pro.Set("BFClothingList", value);
        pro.Set("BFManager_BFName", mName);

        pro.Set("BFUnlocks", mUnlockedJobs);

        string events = (mFlirtEventCompleted ? "1" : "0") + " " + (mBreakupEventCompleted ? "1" : "0");
        pro.Set("BFEvents", events);
    }

    /// <summary>
    ///   Reset the countdowns for kissing, cheap gifting
    /// </summary>
    public void ResetCountdowns()
    {
        mLastKiss = Tools.GetCurrentTime().AddHours(-kissDelay); // we can do it right away
        mLastCheapGiftTime = Tools.GetCurrentTime().AddHours(-cheapGiftDelay); // we can do it right away
    }

    /// <summary>
    /// Due times for levels 2 to 6 are fixed offsets from mStartTime: 24, 36, 48, 60 and 72 hours.
    /// Any other level, including 0, 1 and anything above 6, is due 12 hours from now. Example:
    /// level 4 with start S is due at S + 48 h, and if that has already passed, Update gives the
    /// gift on its next frame.
    /// </summary>
    private void SetupNextGiftTime()
    {
        switch (mGiftLevel)
        {
            case 2:
                mNextGiftTime = mStartTime.AddHours(24);
                break;
            case 3:
                mNextGiftTime = mStartTime.AddHours(24 + 12);
                break;
            case 4:
                mNextGiftTime = mStartTime.AddHours(48);
                break;
            case 5:
                mNextGiftTime = mStartTime.AddHours(48 + 12);
                break;
            case 6:
                mNextGiftTime = mStartTime.AddHours(72);
                break;
            default:
                mNextGiftTime = Tools.GetCurrentTime().AddHours(12);
                break;
        }
    }

    /// <summary>
    /// Gives the current-level gift at once without touching mNextGiftTime. It still advances the
    /// level and stops gifts after the last one.
    /// </summary>
    public void DebugGift()
    {
        if (mBFGiftGiving)
        {
            mBFGiftGiving.GiveGiftBasedOnLevel(mGiftLevel);
        }
        ++mGiftLevel;
        if (mGiftLevel > mMaxGiftLevel)
        {
            mBFWillGiveGifts = false;
        }
    }

    /// <summary>
    /// Counts the bits that are set in the given mask.
    /// </summary>
    private static int CountPositiveBits(int mask)
    {
        // Tests each of the 32 bit positions; for mFullUnlock, which is -1, the count is 32.
        int count = 0;
        for (int i = 0; i < 32; i++)
        {
            if ((mask & (1 << i)) != 0)
            {
                count++;
            }
        }
        return count;
    }

    public int unlockMask {
        get {
            return mUnlockedJobs;
        }
    }

    /// <summary>
    /// One entry per bit of mFullUnlock, so 32 entries, where entry i tells whether Job value i is
    /// unlocked.
    /// </summary>
    public List<bool> unlockList {
        get {
            int num = CountPositiveBits(mFullUnlock);
            List<bool> list = new List<bool>();
            for (int i = 0; i < num; i++)
            {
                list.Add((mUnlockedJobs & (1 << i)) != 0 ? true : false);
            }
            return list;
        }
    }

    /// <summary>
    /// Reads the same bit that StartRelationship sets for the job.
    /// </summary>
    public bool IsJobUnlocked(Job job)
    {
        return (unlockMask & (1 << (int)job)) != 0 ? true : false;
    }

    /// <summary>
    /// True only if every job of the category is unlocked. For None, GetJobs returns an empty list,
    /// so the result is true.
    /// </summary>
    public bool IsCategoryUnlocked(JobCategory category)
    {
        List<Job> jobList = GetJobs(category);
        bool isCategoryUnlocked = true;
        foreach (Job job in jobList)
        {
            if (!IsJobUnlocked(job))
            {
                isCategoryUnlocked = false;
            }
        }
        return isCategoryUnlocked;
    }

    /// <summary>
    /// Share of unlocked jobs. Example: 8 of 32 bits set gives 0.25.
    /// </summary>
    public float unlockProgress
    {
        get
        {
            return (float)CountPositiveBits(mUnlockedJobs) / (float)CountPositiveBits(mFullUnlock);
        }
    }


    /// <summary>
    /// Null while there is no relationship or gifts have stopped.
    /// </summary>
    public DateTime? nextGiftTime
    {
        get
        {
            return (mIsInRelationship && mBFWillGiveGifts) ? mNextGiftTime : (DateTime?)null;
        }
    }

    public int hairColorID
    {
        get
        {
            return mHairColorID;
        }
    }

    public int skinToneID
    {
        get
        {
            return mSkinToneID;
        }
    }

    /// <summary>
    /// Returns the three-day prompt interval in days, since the prompt is what turns gifts off in
    /// Update.
    /// </summary>
    public float timeUntilGiftsStop
    {
        get
        {
            return mDaysUntilBreakupPrompt;
        }
    }

    public int GetCategoryReward(JobCategory category)
    {
        switch (category)
        {
            case JobCategory.Cars:
                return clothingGiftCars;

            case JobCategory.Fashion:
                return clothingGiftFashion;

            case JobCategory.Food:
                return clothingGiftFood;

            case JobCategory.Games:
                return clothingGiftGames;

            case JobCategory.Media:
                return clothingGiftMedia;

            case JobCategory.Movies:
                return clothingGiftMovies;

            case JobCategory.Music:
                return clothingGiftMusic;

            default:
                return clothingGiftSports;
        }
    }

    /// <summary>
    /// Shows the replacement notice only when an earlier boyfriend was replaced and the player is
    /// at or past the FlirtingCompleted tutorial stage. The name in it is the new boyfriend's,
    /// since StartRelationship has already stored his name.
    /// </summary>
    public void ShowBoyfriendPopUps(bool replacedBoyfriend)
    {
        PlayerStats ps = PlayerStats.Instance;
        if (ps != null && ps.tutorialStage >= PlayerStats.TutorialStage.FlirtingCompleted && replacedBoyfriend && BFGUI.Instance && Instance)
        {
            WarningPopUp.ShowOneButtonWithSoundSettings(
                string.Format(LocalizationText.GetText("NEWBOYFRIEND_REPLACEOLD_DESCRIPTION"), Instance.GetName()),
                LocalizationText.GetText("NEWBOYFRIEND_REPLACEOLD_TITLE"),
                LocalizationText.GetText("NEWBOYFRIEND_REPLACEOLD_OPTION_OK"), true, BFGUI.Instance.breakupSoundString);
        }
    }

    /// <summary>
    /// First half of spawning a new boyfriend for a job. It instantiates the male prefab and
    /// generates a random male from an event for his name and looks. It writes those onto his
    /// NPCClick and clothing set and into this manager's fields, then sets mNewBoyfriend and
    /// mSpawningBoyfriend so that Update can start the relationship.
    /// </summary>
    public void SpawnBoyfriend(Job job)
    {
        NPCsData curNpcsData = NPCsData.Instance;

        // The random spawn point is kept unless there is a player. With a player, a passable spot
        // 0.3 units to the right, or else to the left, replaces it. The closet environment moves
        // him to (2000, 0, 0).
        Vector3 position = curNpcsData.GetRandomSpawnPoint();
        WearRandomBoyClothesSets.ResetClaimedGroups();

        Player player = Player.Instance;
        if (player)
        {
            Vector3 playerPos = player.gameObject.transform.position;
            PathFinding pf = PathFinding.Instance;
            if (pf)
            {
                Vector3 posA = playerPos + new Vector3(0.3f, 0, 0);
                Vector3 posB = playerPos + new Vector3(-0.3f, 0, 0);
                bool isAPassable = pf.IsPassable(posA);
                bool isBPassable = pf.IsPassable(posB);
                if (isAPassable)
                {
                    position = posA;
                }
                else if (isBPassable)
                {
                    position = posB;
                }
            }
            if (SceneRoot.instance && SceneRoot.instance.environmentName == "LOCATION_CLOSET")
            {
                position = new Vector3(2000, 0, 0);
            }
        }

        if (maleNPCPrefab == null)
        {
            Debug.Log("maleNPCPrefab is null");
            return;
        }


        GameObject boyfriend = (GameObject)Instantiate(maleNPCPrefab, position, Quaternion.identity);
        mRandomEventsGenData = RandomEventsGenData.Instance;
        EventsManager eventsManager = EventsManager.Instance;
        if (eventsManager)
        {
            // The event is randomized from the player's level minus one and a random region.
            mRandomEvent = mRandomEventsGenData.RandomizeEvent(PlayerStats.Instance.level - 1, eventsManager.GetRandomRegion(), true);
        }
        if (mRandomEvent != null)
        {
            EventsManager.RandomNPC randomNPC = mRandomEventsGenData.GenerateRandomMale(mRandomEvent);
            boyfriend.name = randomNPC.name;
            NPCClick npcClick = boyfriend.GetComponent<NPCClick>();

            if (npcClick)
            {
                npcClick.npcType = NPCClick.NPCType.Boyfriend;
                npcClick.npcJob = job;

                npcClick.manlinessScore = randomNPC.manliness;
                npcClick.skinToneID = randomNPC.skinToneID;
                npcClick.hairColorID = randomNPC.hairColorID;
                npcClick.lipColorID = randomNPC.lipColorID;
                npcClick.eyeColor = randomNPC.eyeColor;

                mBFJob = npcClick.npcJob;
                mManliness = npcClick.manlinessScore;
                mSkinToneID = npcClick.skinToneID;
                mHairColorID = npcClick.hairColorID;
                mLipColorID = npcClick.lipColorID;
                mEyeColor = npcClick.eyeColor;

                WearRandomBoyClothesSets wear = boyfriend.GetComponent<WearRandomBoyClothesSets>();
                if (wear)
                {
                    wear.skinToneID = randomNPC.skinToneID;
                    wear.hairColorID = randomNPC.hairColorID;
                    wear.lipColorID = randomNPC.lipColorID;
                    wear.eyeColor = randomNPC.eyeColor;
                }

                NPCMovement nPCMovement = boyfriend.GetComponent<NPCMovement>();
                // Falls back to a random points-of-interest set when the scene has no boyfriend
                // set.
                if (curNpcsData && curNpcsData.boyfriendPointsOfInterest)
                {
                    nPCMovement.pointsOfInterest = curNpcsData.boyfriendPointsOfInterest;
                }
                else
                {
                    Debug.Log("boyfriend nodes not found!");
                    if (curNpcsData != null)
                    {
                        nPCMovement.pointsOfInterest = curNpcsData.GetRandomPOISet(ref nPCMovement.currentPOISet);
                    }
                }

                mSpawningBoyfriend = true;
                if (curNpcsData.npcsRoot != null)
                {
                    boyfriend.transform.parent = curNpcsData.npcsRoot.transform;
                }
                else
                {
                    Debug.Log("no npcs in environment hierarchy (for boyfriend to become a child in)");
                }
                mNewBoyfriend = boyfriend;
            }
        }
    }

    /// <summary>
    /// Picks a rival name only if none is pending, using keys RANDOMNPCGIRL_1 to RANDOMNPCGIRL_112,
    /// since Random.Range with ints excludes its upper bound. The popup offers three callbacks:
    /// fight, pay diamonds, or break up.
    /// </summary>
    void IssueGirlFlirtingWarning()
    {
        if (string.IsNullOrEmpty(mNameOfGirlCompetition))
        {
            int randomNumber = UnityEngine.Random.Range(1, 113);
            mNameOfGirlCompetition = LocalizationText.GetText("RANDOMNPCGIRL_" + randomNumber);
        }

        string description = string.Empty;
        description = string.Format(LocalizationText.GetText("NEWFEATURES_TEXT_11"), mNameOfGirlCompetition);

        WarningPopUp.Show(description,
                          LocalizationText.GetText("NEWFEATURES_TEXT_10"),
                          LocalizationText.GetText("NEWFEATURES_TEXT_12"),
                          string.Format(LocalizationText.GetText("NEWFEATURES_TEXT_14"), string.Empty),
                          LocalizationText.GetText("NEWFEATURES_TEXT_13"),
                          MessageBox.IconType.None,
                          false,
                          this,
                          "OnClickFightForBoyfriend", "OnClickPayForHappiness", "OnClickBreakup", null,
                          -1,
                          UIButtonColor.ColorType.Green, UIButtonColor.ColorType.Blue, UIButtonColor.ColorType.Red,
                          rechargeBoyfriendHappinessCost, Consumable.CostType.Diamonds,
                          null,
                          true, true, true,
                          null, null, null);
        PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Normal);
        // Pushed after the popup is shown so that its button handlers can pop it.
        mWarningMsgs.Push(BFWarningMessageType.BFHitOn);
    }

    void IssueBreakupWarning()
    {
        string description = string.Empty;
        // Store which message we have selected so we can re-show the same in case diamond purchase is aborted. Switching messages is weird and something we don't want.
        if (mBreakupWarningMessageIndex == -1)
        {
            // Random.Range(0, 3) with ints yields 0, 1 or 2, one per description key below.
            mBreakupWarningMessageIndex = UnityEngine.Random.Range(0, 3);
        }

        switch (mBreakupWarningMessageIndex)
        {
            case 0:
                description = string.Format(LocalizationText.GetText("BOY_BREAKUPWITHYOU_WARNING_DESCRIPTION1"), GetName());
                break;

            case 1:
                description = string.Format(LocalizationText.GetText("BOY_BREAKUPWITHYOU_WARNING_DESCRIPTION2"), GetName());
                break;

            case 2:
                description = string.Format(LocalizationText.GetText("BOY_BREAKUPWITHYOU_WARNING_DESCRIPTION3"), GetName());
                break;
        }

        WarningPopUp.Show(description,
                          LocalizationText.GetText("BOY_BREAKUPWITHYOU_WARNING_TITLE"),
                          LocalizationText.GetText("GLOBAL_NO"),
                          LocalizationText.GetText("GLOBAL_YES"),
                          null,
                          MessageBox.IconType.None,
                          false,
                          this,
                          "OnClickBreakup", "OnClickPayForHappiness", null, null,
                          -1,
                          UIButtonColor.ColorType.Green, UIButtonColor.ColorType.Blue, UIButtonColor.ColorType.Blue,
                          rechargeBoyfriendHappinessCost, Consumable.CostType.Diamonds,
                          null,
                          true, true, false,
                          "sfx_menu_back", null, null);
        PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Normal);
        mWarningMsgs.Push(BFWarningMessageType.BFWantsToLeave);
    }

    /// <summary>
    /// Runs when the store, the running-low dialog or the inventory closes. A pending diamond
    /// purchase reopens the flirting warning if happiness is in (0, 0.2], or the breakup warning if
    /// it is 0 or below. A pending confidence shortfall reopens the flirting warning. Each flag is
    /// cleared after use.
    /// </summary>
    private void RepeatBreakupWarning()
    {
        if (mbWaitingForDiamondPurchase)
        {
            if (mHappiness > 0.0f && mHappiness <= 0.2f)
            {
                IssueGirlFlirtingWarning();
            }
            else if (mHappiness <= 0.0f)
            {
                IssueBreakupWarning();
            }
            mbWaitingForDiamondPurchase = false;
        }
        if (mbWaitingForConfidence)
        {
            IssueGirlFlirtingWarning();
            mbWaitingForConfidence = false;
        }
    }

    /// <summary>
    /// The localized name is passed twice to the format string. The callbacks are OnClickBreakup
    /// and OnClickContinue, and the cost is 0 coins. mAnsweredBFOver3DaysPopUp blocks a repeat from
    /// Update until it is cleared.
    /// </summary>
    void ShowThreeDayWarning()
    {
        string description = string.Format(LocalizationText.GetText("NEWFEATURES_TEXT_16"), LocalizationText.GetText(mName), LocalizationText.GetText(mName));
        WarningPopUp.Show(description,
                          LocalizationText.GetText("NEWFEATURES_TEXT_15"),
                          LocalizationText.GetText("NEWFEATURES_TEXT_13"),
                          LocalizationText.GetText("NEWFEATURES_TEXT_17"),
                          null,
                          MessageBox.IconType.None,
                          false,
                          this,
                          "OnClickBreakup", "OnClickContinue", null, null,
                          -1,
                          UIButtonColor.ColorType.Green, UIButtonColor.ColorType.Purple, UIButtonColor.ColorType.Blue,
                          0, Consumable.CostType.Coins,
                          null,
                          true, true, false,
                          null, "sfx_menu_back", null);
        PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Normal);
        mAnsweredBFOver3DaysPopUp = true;
        mWarningMsgs.Push(BFWarningMessageType.BFNoMoreNewGifts);
    }

    /// <summary>
    /// Keeping the boyfriend clears mOver3DaysHappening so that queued flirt or breakup warnings
    /// can show. Gifts stay off, because Update turned them off when the prompt opened.
    /// </summary>
    private void OnClickContinue()
    {
        if (mWarningMsgs != null && mWarningMsgs.Count > 0)
        {
            mWarningMsgs.Pop();
        }
        mOver3DaysHappening = false;
        FashionistaEventTracker.Instance.RegisterEvent(
            "Boyfriend - 3 days Prompt", new object[] { (int)FashionistaEventTracker.UIBoyfriend3DaysOption.Option3DaysContinue }
        );
    }

    /// <summary>
    /// Builds the rival for OnClickFightForBoyfriend. She is placed beside the player the same way
    /// as a spawned boyfriend. Level, style, closet score and followers are drawn in ranges
    /// starting two below the player's values, and she gets a random outfit, random colours and the
    /// pending rival name. Returns null when no prefab is set.
    /// </summary>
    GameObject SpawnFemaleOpponent()
    {
        if (girlOpponentPrefab == null)
        {
            return null;
        }

        NPCsData curNpcsData = NPCsData.Instance;

        Vector3 position = curNpcsData.GetRandomSpawnPoint();
        Player player = Player.Instance;
        if (player)
        {
            Vector3 playerPos = player.gameObject.transform.position;
            PathFinding pf = PathFinding.Instance;
            if (pf)
            {
                Vector3 posA = playerPos + new Vector3(0.3f, 0, 0);
                Vector3 posB = playerPos + new Vector3(-0.3f, 0, 0);
                bool isAPassable = pf.IsPassable(posA);
                bool isBPassable = pf.IsPassable(posB);
                if (isAPassable)
                {
                    position = posA;
                }
                else if (isBPassable)
                {
                    position = posB;
                }
            }
        }

        int level = 0;
        int style = 0;
        int closetScore = 0;
        int followers = 0;

        PlayerStats ps = PlayerStats.Instance;
        PlayerClothes pc = PlayerClothes.Instance;
        if (ps != null && pc != null)
        {
            level = (int)UnityEngine.Random.Range(ps.level - 2, (ps.level + 3));
            style = (int)UnityEngine.Random.Range(pc.CalculateStyleScore() - 2, (pc.CalculateStyleScore() + 3 + 3));
            closetScore = (int)UnityEngine.Random.Range(pc.CalculateClosetScore() - 2, (pc.CalculateClosetScore() + 3 + 3));
            followers = (int)UnityEngine.Random.Range(ps.followers - 2, (ps.followers + 3));
        }

        GameObject girl = (GameObject)Instantiate(girlOpponentPrefab, position, Quaternion.AngleAxis(180.0f, new Vector3(0, 1, 0)));
        girl.name = mNameOfGirlCompetition;
        NPCMovement nPCMovement = girl.GetComponent<NPCMovement>();
        nPCMovement.pointsOfInterest = curNpcsData.GetRandomPOISet(ref nPCMovement.currentPOISet);
        girl.AddComponent<NPCClick>();
        NPCClick npcClick = girl.GetComponent<NPCClick>();
        npcClick.npcType = NPCClick.NPCType.StyleBattler;
        npcClick.stats.level = level;
        // Random.Range with int bounds excludes the upper one, so the index runs from 0 to the
        // StyleType count minus two.
        npcClick.stats.styleType = (Clothing.StyleType)UnityEngine.Random.Range(0, Enum.GetValues(typeof(Clothing.StyleType)).Length - 1);
        npcClick.stats.style = style;
        npcClick.stats.closetScore = closetScore;
        npcClick.stats.followers = followers;
        npcClick.stats.confidence = 50;
        npcClick.stats.superBattler = false;

        // All three item filters are drawn around the rival's style value.
        int randStyle = UnityEngine.Random.Range(style - 2, style + 3);
        int randScore = UnityEngine.Random.Range(style - 2, style + 3);
        int randCloset = UnityEngine.Random.Range(style - 2, style + 3);

        List<Item> clothings = new List<Item>();

        // Even odds of a short dress or of pants with a shirt; boots, hair, eyes and mouth are
        // added in every case.
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            clothings.Add(Database.Instance.GetRandomItem(Limbs.Slot.Dress_Short, randStyle, randScore, randCloset));
        }
        else
        {
            clothings.Add(Database.Instance.GetRandomItem(Limbs.Slot.Pants, randStyle, randScore, randCloset));
            clothings.Add(Database.Instance.GetRandomItem(Limbs.Slot.Shirt, randStyle, randScore, randCloset));
        }

        Limbs.Slot hairType = Limbs.Slot.ShortHair;
        if (UnityEngine.Random.Range(0, 2) > 0)
        {
            hairType = Limbs.Slot.LongHair;
        }

        clothings.Add(Database.Instance.GetRandomItem(Limbs.Slot.Boots_Short, randStyle, randScore, randCloset));
        clothings.Add(Database.Instance.GetRandomItem(hairType, randStyle, randScore, randCloset));

        Item eyes;
        // Draws again until the key does not start with BF_; the mouth below uses the same rule.
        while (true)
        {
            eyes = Database.Instance.GetRandomItem(Limbs.Slot.Eyes, randStyle, randScore, randCloset);
            if (eyes.key.StartsWith("BF_") == false)
            {
                break;
            }
        }
        clothings.Add(eyes);

        Item mouth;
        while (true)
        {
            mouth = Database.Instance.GetRandomItem(Limbs.Slot.Mouth, randStyle, randScore, randCloset);
            if (mouth.key.StartsWith("BF_") == false)
            {
                break;
            }
        }
        clothings.Add(mouth);

        WearClothes wearClothes = girl.GetComponent<WearClothes>();
        wearClothes.clothesIDs = new int[clothings.Count];
        int index = 0;
        foreach (Item i in clothings)
        {
            wearClothes.clothesIDs[index] = i.itemID;
            ++index;
        }

        // Colour IDs are drawn from 0 to 7.
        wearClothes.skinToneID = UnityEngine.Random.Range(0, 8);
        wearClothes.hairColorID = UnityEngine.Random.Range(0, 8);
        wearClothes.lipColorID = UnityEngine.Random.Range(0, 8);

        if (SceneRoot.instance)
        {
            SpawnStreetNPCs spawn = SceneRoot.instance.GetComponentInChildren<SpawnStreetNPCs>();
            if (spawn)
            {
                girl.transform.parent = spawn.transform;
            }
        }
        // Clearing the name makes the next flirting warning pick a new rival.
        mNameOfGirlCompetition = string.Empty;

        return girl;
    }

    /// <summary>
    /// Repositions the existing boyfriend beside the player, using the same right, left, on-player
    /// order and closet override as InstantiateBoyfriend.
    /// </summary>
    public void updateBoyfriendPosition()
    {
        if (Instance.boyfriendInstance)
        {
            Transform t = boyfriendInstance.transform;
            if (t != null)
            {
                t.position = Player.Instance.gameObject.transform.position;
                PathFinding pathFinding = PathFinding.Instance;
                if (pathFinding != null)
                {
                    Vector3 posA = t.position + new Vector3(0.3f, 0, 0);
                    Vector3 posB = t.position + new Vector3(-0.3f, 0, 0);
                    if (pathFinding.IsPassable(posA))
                    {
                        t.position = posA;
                    }
                    else if (pathFinding.IsPassable(posB))
                    {
                        t.position = posB;
                    }
                }
                if (SceneRoot.instance && SceneRoot.instance.environmentName == "LOCATION_CLOSET")
                {
                    t.position = new Vector3(2000, 0, 0);
                }
            }
        }
    }


    /// <summary>
    /// Rebuilds usedHairStyles from the boyfriend's clothes. The first ID between 22000 and 22004
    /// inclusive is recorded and the loop stops, so the list holds at most one ID. It stays empty
    /// when there is no relationship.
    /// </summary>
    public void ResetAvailableHair()
    {
        usedHairStyles = new List<int>();
        if (Instance.GetRelationshipStatus())
        {
            List<int> clothes = Instance.GetClothList();
            foreach (int item in clothes)
            {
                if (item >= 22000 && item <= 22004)
                {
                    if (!usedHairStyles.Contains(item))
                    {
                        usedHairStyles.Add(item);
                    }
                    break;
                }
            }
        }
    }
}
