/*
 * Shows the status of the contest the player has entered. While the pop-up is shown, it keeps a
 * dummy NPC dressed in the entry's clothing on screen and refreshes the remaining time each frame.
 * The question panel offers to reveal the player's score for a diamond cost. Confirming queries
 * the leaderboard behind a busy indicator, and a valid single result spends the diamonds and
 * switches to the result panel. Show, Hide and Update share the mIsShown flag and the NPC mover;
 * Hide sends the NPC off screen and drops the mover.
 */
using UnityEngine;

public class ContestStatusUI : PopUp
{
    private enum Mode
    {
        ShowQuestion,
        ShowResult
    };

    public Transform avatarTransform;
    public SpriteText timeRemainingText;
    public SpriteText resultText;
    public SpriteText costText;  // diamonds to check status.
    public GameObject root;
    public GameObject questionPanel;
    public GameObject resultPanel;
    public string checkStatusBtnSoundString;

    /// <summary>
    /// Set by Show and cleared by Hide; Update only animates and refreshes while it is true.
    /// </summary>
    private bool mIsShown = false;
    private DummyNPC.NPCMover mNPCMover = null;
    private FullScreenBusyIndicator mBusyIndicator = null;
    /// <summary>
    /// Kept across Hide and Show, so a pop-up reshown after the result appeared shows the result
    /// panel again.
    /// </summary>
    private Mode mMode = Mode.ShowQuestion;
    private LeaderboardManager.LeaderboardMe mLeaderboardMe = null;
    public static ContestStatusUI instance = null;

	public override bool stopBGM
	{
		get { return true; }
	}
	
    public static ContestStatusUI Instance
    {
        get { return instance; }
    }

    public override bool destroyOnPop
    {
        get { return true; }
    }

    private static ContestStatusUI Create()
    {
        ContestStatusUI contestStatusUI = null;
        PopUpManager popUpManager = PopUpManager.Instance;
        if (popUpManager != null)
        {
            contestStatusUI = popUpManager.CreatePopUp<ContestStatusUI>(popUpManager.contestStatusUI);
        }
        else
        {
            Debug.LogError("NULL PopUpManager");
        }

        return contestStatusUI;
    }
    
    /// <summary>
    /// The public static instance is set even if creation failed, which leaves it null; Exit clears
    /// it.
    /// </summary>
    public static void Display()
    {
        ContestStatusUI contestStatusUI = ContestStatusUI.Create();
        if (contestStatusUI != null)
        {
            contestStatusUI.PushPopUp();
        }
        instance = contestStatusUI;
    }
    
    private void PushPopUp()
    {
        this.Push();
    }
    
    public override void Show()
    {
        mIsShown = true;

        InitNPCMover();

        if (root)
        {
            root.SetActiveRecursively(true);
        }
        
        // Show the mode we're in.
        SetMode(mMode, true);

        //--- Update each status after make them visible ---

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
    /// With force false, the call does nothing when the mode is unchanged. The panels are toggled
    /// only if both are set, and the cost text is refreshed only in question mode.
    /// </summary>
    private void SetMode(Mode mode, bool force)
    {
        if (mMode != mode || force)
        {
            mMode = mode;

            if (questionPanel != null && resultPanel != null)
            {
                questionPanel.SetActiveRecursively(mMode == Mode.ShowQuestion);
                resultPanel.SetActiveRecursively(mMode == Mode.ShowResult);
            }

            if (mMode == Mode.ShowQuestion && costText != null)
            {
                costText.Text = ContestManager.Instance.numDiamondsToCheckStatus.ToString();
            }
        }
    }
    
    private void InitNPCMover()
    {
        // Creates the mover once per showing, and only once the player has entered a contest with
        // an entry. Update calls this every frame, so an entry that arrives after Show still gets
        // its NPC.
        if (mNPCMover == null
            && ContestManager.Instance != null
            && ContestManager.Instance.enteredContest != null
            && ContestManager.Instance.enteredContest.state == ContestManager.EnteredContest.State.Entered
            && ContestManager.Instance.enteredContest.contestEntry != null
            && avatarTransform != null
            )
        {
            Clothing.ClothingDescription clothing = ContestManager.Instance.enteredContest.contestEntry.clothingDescription;
            if (clothing != null)
            {
                mNPCMover = new DummyNPC.NPCMover(DummyNPC.Instance);
                if (mNPCMover != null)
                {
                    mNPCMover.MoveToScreen(avatarTransform, clothing);
                }
            }
        }
    }
    
    private void Exit()
    {
		// Cleared before popping, so the static field stops referring to a pop-up that is being
		// destroyed.
		instance = null;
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

    /// <summary>
    /// Acts only when the runway tutorial is the active one; it clears that tutorial's elements and
    /// marks no tutorial active.
    /// </summary>
    public void ClearRunwayTutorial()
    {
        if (TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.FashionWeekRunaway)
        {
            TutorialManager.Instance.ClearTutorialElements();
            TutorialManager.Instance.ActiveTutorial = TutorialManager.FeatureTutorialType.None;
        }
    }

    public void OnClickExit()
    {
        Exit();
    }
    
    public void OnClickResultOK()
    {
        OnClickBack();
    }
    
    public void OnClickQuestionOK()
    {
        // All checks must pass or the tap does nothing. Affordability is only checked here; the
        // diamonds are spent in OnLeaderboardResult after a valid result, so a failed query costs
        // nothing.
        if (ContestManager.Instance != null
            && ContestManager.Instance.enteredContest != null
            && ContestManager.Instance.enteredContest.state == ContestManager.EnteredContest.State.Entered
            && PlayerStats.Instance != null
            && PlayerStats.Instance.CanSpendDiamonds(ContestManager.Instance.numDiamondsToCheckStatus)
            )
        {
            PlaySound(checkStatusBtnSoundString);

            // Asks for the player's own entry in this contest's leaderboard. The result handler
            // accepts only a list of exactly one entry.
            mLeaderboardMe = new LeaderboardManager.LeaderboardMe(ContestManager.Instance.enteredContest.contestName, 1);
            if (mLeaderboardMe != null)
            {
                StartBusyIndicator();
                mLeaderboardMe.Query(new LeaderboardManager.Leaderboard.OnQueryResult(OnLeaderboardResult));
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

    private void OnLeaderboardResult(bool succeeded, LeaderboardUI.ErrorType error)
    {
        StopBusyIndicator();

        // Check for errors
        if (!succeeded)
        {
            WarningPopUp.ShowOneButton(
                ContestManager.Instance.errorContestStatusMsg.text,
                ContestManager.Instance.errorContestStatusTitle.text,
                LocalizationText.GetText("GLOBAL_OK")
            );
        }
        // Everything looks okay...
        // See if we got valid results
        else if (mLeaderboardMe != null
            && mLeaderboardMe.list != null
            && mLeaderboardMe.list.Count == 1
            && resultText != null
            && PlayerStats.Instance != null
            )
        {
            int diamonds = ContestManager.Instance.numDiamondsToCheckStatus;
            PlayerStats.Instance.SpendDiamonds(diamonds);
            FashionistaEventTracker.Instance.RegisterEvent("Pay to check Runway Contest Status", diamonds);

            // The score of the single entry fills the localized result template.
            resultText.Text = string.Format(ContestManager.Instance.contestStatusResult.text, mLeaderboardMe.list[0].score);

            // Show result.
            SetMode(Mode.ShowResult, true);
        }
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

            //--- Check for Updated Status ---

            UpdateTimeRemaining();
        }
    }

    /// <summary>
    /// Leaves the text blank when no remaining time is returned; otherwise the time string fills
    /// the localized template.
    /// </summary>
    private void UpdateTimeRemaining()
    {
        if (timeRemainingText != null)
        {
            string text = string.Empty;
            string timeRemaining = ContestManager.GetEnteredTimeRemainingAsString();
            if (!string.IsNullOrEmpty(timeRemaining))
            {
                text = string.Format(ContestManager.Instance.timeRemainingText.text, timeRemaining);
            }
            timeRemainingText.Text = text;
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
