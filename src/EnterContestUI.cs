/*
 * Offers entry into the runway contest for a coin fee. The single pop-up is loaded from resources
 * on first use and shows the player's current clothing on a dummy NPC, along with the voting time
 * left. Enter asks the entered contest to enter behind a busy indicator, and the coins are spent
 * only when the callback finds the contest in the entered state. The pop-up then closes and a
 * two-button notice offers OK or sharing, both of which end at the event listings. Change closes
 * the pop-up and loads the fitting room, and Update reopens the pop-up once loading is done.
 */
using UnityEngine;

public class EnterContestUI : PopUp
{
    public Transform avatarTransform;
    public SpriteText timeRemaining;
    public SpriteText numCoinsText;
    public GameObject root;
    public string enterBtnSoundString;
    
    public bool mIsShown = false;
    /// <summary>
    /// Set by OnClickChange and cleared by PushPopUp. While the pop-up is hidden, this flag makes
    /// Update reopen it after the level load.
    /// </summary>
    private bool mRePushMe = false;
    private DummyNPC.NPCMover mNPCMover = null;
    private FullScreenBusyIndicator mBusyIndicator = null;

    private static EnterContestUI sInstance = null;
    public static EnterContestUI Instance
    {
        get
        {
            if (sInstance == null)
            {
                // Instantiated on first access and reused after that. OnDestroy clears the field,
                // so the next access creates a fresh pop-up.
                sInstance = UITools.InstantiatePopUp<EnterContestUI>("GUI/EnterContestUI", "EnterContestUI");
            }

            return sInstance;
        }
    }

	public override bool stopBGM
	{
		get { return true; }
	}
	
    public static void Display()
    {
        EnterContestUI enterContestUI = EnterContestUI.Instance;
        if (enterContestUI != null)
        {
            enterContestUI.PushPopUp();
        }
    }
    
    void OnDestroy()
    {
        if (sInstance == this)
        {
            sInstance = null;
        }
    }
    
    private void PushPopUp()
    {
        mRePushMe = false;
        this.Push();
    }

    /// <summary>
    /// Hides on creation, so the instantiated pop-up stays invisible until Display pushes it.
    /// </summary>
    public void Awake()
    {
        this.Hide();
    }
    
    public override void Show()
    {
        mIsShown = true;

        InitNPCMover();

        if (root)
        {
            root.SetActiveRecursively(true);
        }

        if (numCoinsText != null)
        {
            numCoinsText.Text = ContestManager.Instance.numCoinsToEnter.ToString();
        }

        UpdateTimeRemaining();
    }

    public override void Hide()
    {
        mIsShown = false;

        if (mNPCMover != null)
        {
            mNPCMover.MoveFromScreen();
            mNPCMover = null;
        }

        if (root)
        {
            root.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Closes the pop-up through Exit, which also ends any busy indicator.
    /// </summary>
    public static void StaticHide()
    {
        if (EnterContestUI.Instance)
        {
            EnterContestUI.Instance.Exit();
        }
    }

    private void InitNPCMover()
    {
        if (mNPCMover == null
            && PlayerClothes.Instance != null
            && PlayerClothes.Instance.clothing != null
            && avatarTransform != null
            )
        {
            Clothing.ClothingDescription description = PlayerClothes.Instance.clothing.GetDescription();
            if (description != null)
            {
                mNPCMover = new DummyNPC.NPCMover(DummyNPC.Instance);
                if (mNPCMover != null)
                {
                    mNPCMover.MoveToScreen(avatarTransform, description);
                }
            }
        }
    }

    /// <summary>
    /// Also ends any busy indicator still held after popping.
    /// </summary>
    private void Exit()
    {
        this.Pop();
        StopBusyIndicator();
    }
    
    public void OnClickBack()
    {
        Exit();

        ShowEventListings();
    }

    public void ShowEventListings()
    {
        if (EventListingsController.Instance)
        {
            EventListingsController.Instance.Show();
        }
    }

    public void OnClickExit()
    {
        Exit();
    }
    
    public void OnClickEnter()
    {
        // The coin balance is checked first, and the button sound plays even if the contest cannot
        // be entered. The request is only sent while the contest is in the not-entered state.
        if (PlayerStats.Instance != null
            && PlayerStats.Instance.CanSpendCoins(ContestManager.Instance.numCoinsToEnter)
			)
        {
            PlaySound(enterBtnSoundString);

            if (ContestManager.Instance != null
                && ContestManager.Instance.enteredContest != null
                && ContestManager.Instance.enteredContest.state == ContestManager.EnteredContest.State.NotEntered
                )
            {
                StartBusyIndicator();
                ContestManager.Instance.enteredContest.Enter(new ContestManager.BaseContest.Callback(OnEnterResult));
            }
        }
    }

    private void StartBusyIndicator()
    {
        StopBusyIndicator();
        mBusyIndicator = FullScreenBusyIndicator.Push(true);
    }

    private void StopBusyIndicator()
    {
        if (mBusyIndicator != null)
        {
            mBusyIndicator.End();
            mBusyIndicator = null;
        }
    }

    private void OnEnterResult(bool succeeded)
    {
        // Success is judged from the contest's state rather than from the succeeded argument. Only
        // the entered state spends the entry coins, updates the quest and records the event.
        StopBusyIndicator();

        // Check for errors
        if (ContestManager.Instance != null
            && ContestManager.Instance.enteredContest != null
            && ContestManager.Instance.enteredContest.state == ContestManager.EnteredContest.State.Entered
            )
        {
            if (PlayerStats.Instance != null)
            {
                PlayerStats.Instance.SpendCoins(ContestManager.Instance.numCoinsToEnter);

                if (PlayerQuests.Instance)
                {
                    PlayerQuests.Instance.UpdateEnteredRunwayCompetition();
                }

                FashionistaEventTracker.Instance.RegisterEvent("Runway Contest Started",50);
            }

            OpengraphManager.PostTimeline(OpengraphManager.Types.Runway, new string[0]);
            Exit();
            // Names two handler methods on this component. OK goes to the event listings, and
            // Share opens the share pop-up, whose completion also goes to the event listings.
            WarningPopUp.ShowTwoButton(ContestManager.Instance.enteredContestText.text,
                              ContestManager.Instance.runwayTitle.text,
                              LocalizationText.GetText("GLOBAL_OK"),
                              LocalizationText.GetText("GLOBAL_SHARE"),
                              this,
                              "OnClickPopUpOK",
                              "OnClickPopUpShare",
                              false
                             );
        }
        else
        {
            WarningPopUp.ShowOneButton(
                ContestManager.Instance.errorEnterContestMsg.text,
                ContestManager.Instance.errorEnterContestTitle.text,
                LocalizationText.GetText("GLOBAL_OK")
            );
        }
    }

    public void OnClickPopUpOK()
    {
        ShowEventListings();
    }

    public void OnShareComplete()
    {
        ShowEventListings();
    }

    public void OnClickPopUpShare()
    {
        ShareUI shareUI = ShareUI.Instance;
        if (shareUI != null)
        {
            string message = ContestManager.Instance.enteredContestShareText.text;
            shareUI.Share(
                message,
                Blog.EntryType.Cash.ToString(),
                new ShareUI.OnExitDelegate(OnShareComplete),
                ShareUI.ShareLocations.MyBlog
            );
        }
    }

    public void OnClickChange()
    {
        mRePushMe = true;
        Exit();
        // mRePushMe is set before Exit, so once the pop-up is hidden, Update takes the re-display
        // branch.
        LoadingScreen.Load("Fitting Room");
    }

    private void Update()
    {
        if (mIsShown)
        {
            InitNPCMover();

            if (mNPCMover != null)
            {
                mNPCMover.Update();
            }

            UpdateTimeRemaining();
        }
        else if (mRePushMe)
        {
            // Re-display this menu when done customizing.
            if (LoadingScreen.currentLevel != "Customization" && LoadingScreen.Instance && LoadingScreen.Instance.stage == LoadingScreen.Stage.Ready)
            {
                Display();
            }
        }
    }

    /// <summary>
    /// Uses the voting time left rather than the entered-contest time; the text is blank when that
    /// string is empty.
    /// </summary>
    private void UpdateTimeRemaining()
    {
        if (timeRemaining != null)
        {
            string text = string.Empty;
            string timeRemainingStr = ContestManager.GetVotingTimeRemainingAsString();
            if (!string.IsNullOrEmpty(timeRemainingStr))
            {
                text = string.Format(ContestManager.Instance.timeRemainingText.text, timeRemainingStr);
            }
            timeRemaining.Text = text;
        }
    }

    private void PlaySound(string sound)
    {
        if (GlobalAudioListener.instance != null)
        {
            GlobalAudioListener.instance.Play(sound, 1.0f);
        }
    }
}
