/*
 * Drives the runway contest panel: every frame it chooses which contest buttons are visible and
 * whether judging is enabled, based on ContestManager's entered and voting contests. The handlers
 * for entering, checking status and judging follow one pattern. If the voting contest's finish
 * time is already known, they open the next screen at once. Otherwise they push a full-screen busy
 * indicator and call Check with a continuation, which ends the indicator and either opens the
 * screen or shows a connection warning. mBusyIndicator holds at most one indicator, and it is
 * ended when the panel is disabled.
 */
using System;
using UnityEngine;

public class RunwayPanelController : MonoBehaviour
{
    /// <summary>
    /// Shown whenever a voting contest exists; judgeButtonStates switches it between its Enabled
    /// and Disabled looks.
    /// </summary>
    [SerializeField]
    private GameObject judgeButton = null;

    [SerializeField]
    private GameObject enterButton = null;

    [SerializeField]
    private GameObject statusButton = null;

    [SerializeField]
    private GameObject leaderboardButton = null;

    [SerializeField]
    private UIStateToggle judgeButtonStates = null;

    /// <summary>
    /// Receives the text showing the wait until the next vote period; it is empty while judging is
    /// enabled.
    /// </summary>
    [SerializeField]
    private SpriteText judgeTimeToWait = null;

    private FullScreenBusyIndicator mBusyIndicator = null;
    /// <summary>
    /// Reset to false on each enable, so Initialize's one-time work runs again every time the panel
    /// is shown.
    /// </summary>
    private bool mIsInitialized = false;

    /// <summary>
    /// The names are passed to UIStateToggle.SetState as strings via ToString, so they must match
    /// the toggle's state names.
    /// </summary>
    private enum JudgeState
    {
        Disabled,
        Enabled
    }

    private void Initialize()
    {
        if (!this.mIsInitialized)
        {
            this.mIsInitialized = true;
            UpdateContestButton();
            UpdateVotingButtons();

            // When IGPWelcomScreen has flagged a pending runway update, it is applied here once
            // per enable, after the buttons are set.
            if (IGPWelcomScreen.mNeedToUpdateRunwayPanel == true)
                IGPWelcomScreen.Instance.UpdateRunwayAction();
        }
    }

    private void OnEnable()
    {
        // Refreshes at once so the buttons are right on the first visible frame; Initialize
        // repeats this on the next Update.
        UpdateContestButton();
        UpdateVotingButtons();
        this.mIsInitialized = false;
    }

    private void OnDisable()
    {
        // Ends any busy indicator still running so it doesn't stay over the screen, and hides the
        // buttons so a later enable starts from hidden.
        StopBusyIndicator();
        if (judgeButton != false)
        {
            judgeButton.SetActiveRecursively(false);
        }
        if (enterButton != false)
        {
            enterButton.SetActiveRecursively(false);
        }
        if (statusButton != false)
        {
            statusButton.SetActiveRecursively(false);
        }
        if (leaderboardButton != false)
        {
            leaderboardButton.SetActiveRecursively(false);
        }
    }

    private void Update()
    {
        // Initialize does its work only on the first Update after enable; the two refreshes then
        // run every frame, so visibility follows changes in contest state.
        Initialize();
        UpdateContestButton();
        UpdateVotingButtons();
    }

    private void UpdateContestButton()
    {
        if (enterButton != null && statusButton != null)
        {
            // Both default to hidden, so with no contest manager or no entered contest neither
            // button shows.
            bool show_enterButton = false;
            bool show_statusButton = false;
            if (ContestManager.Instance != null && ContestManager.Instance.enteredContest != null)
            {
                // Enter shows only for NotEntered and every other state shows status, so exactly
                // one is visible when the data exists.
                show_enterButton = ContestManager.Instance.enteredContest.state == ContestManager.EnteredContest.State.NotEntered;
                show_statusButton = !show_enterButton;
            }
      
            enterButton.SetActiveRecursively(show_enterButton);
            statusButton.SetActiveRecursively(show_statusButton);
        }

    }

    private void UpdateVotingButtons()
    {
        // All referenced objects and a voting contest must exist; otherwise the judge and
        // leaderboard buttons keep whatever state they had.
        if (leaderboardButton != null && judgeButton != null && judgeTimeToWait != null && judgeButtonStates != null && ContestManager.Instance != null && ContestManager.Instance.votingContest != null)
        {
            ContestManager.VotingContest contest = ContestManager.Instance.votingContest;

            JudgeState state = JudgeState.Enabled;
            string timeSubString = String.Empty;
            if (contest.state == ContestManager.VotingContest.State.Ready)
            {
                ContestManager.VotingContestData data = contest.contestData;
                // Judging is disabled only when the contest is Ready, its finish is known, data
                // exists and no votes remain this period; for example, numVotesRemainingThisPeriod
                // 0 disables it and 1 keeps it enabled.
                if (contest.contestFinish != null && data != null && data.numVotesRemainingThisPeriod <= 0)
                {
                    state = JudgeState.Disabled;

                    ServerTime.Time time = data.GetVotePeriodEnd();
                    if (time != null)
                    {
                        // Turns the server's end-of-period time into a local wait, then formats it
                        // into the placeholder of the judge-available text.
                        System.TimeSpan restPeriodWaitTime = ContestManager.EstimateTimeToServerTime(time);
                        string restPeriodTimeText = ContestManager.TimeSpanToString(restPeriodWaitTime);
                        timeSubString = String.Format(ContestManager.Instance.judgeAvailableInTimeText.text, restPeriodTimeText);
                    }
                }
            }

            leaderboardButton.SetActiveRecursively(true);
            judgeButton.SetActiveRecursively(true);
            judgeButtonStates.SetState(state.ToString());
            judgeTimeToWait.Text = timeSubString;
        }
    }

    private void StartBusyIndicator()
    {
        // Ending the previous indicator first keeps one indicator per panel even when start is
        // called twice in a row, as OnClickJudge followed by CanEnterJudge does.
        StopBusyIndicator();
        bool showProgress = true;
        bool useSpinner = true;
        bool useBlocker = true;
        this.mBusyIndicator = FullScreenBusyIndicator.Push(showProgress, useSpinner, useBlocker);
    }

    private void StopBusyIndicator()
    {
        if (this.mBusyIndicator != null)
        {
            this.mBusyIndicator.End();
            this.mBusyIndicator = null;
        }
    }

    private void OnClickAboutRunway()
    {
        EventListingsController.Instance.Close();

        AboutContestUI.Display();
    }

    public void OnClickEnterRunway()
    {
        if (!CheckInternetConnection())
            return;

        // During the fashion week runway tutorial, entering moves the tutorial to its next stage
        // before the contest check.
        if (TutorialManager.Instance != null && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.FashionWeekRunaway)
        {
            TutorialManager.Instance.ExecuteNextTutorialStage();
        }

        if (ContestManager.Instance != null && ContestManager.Instance.votingContest != null)
        {
            // A known finish time means the contest data is already loaded, so the server check is
            // skipped.
            if (ContestManager.Instance.votingContest.contestFinish != null)
                ContinueToEnterContestUI(true);
            else
            {
                StartBusyIndicator();

                // ContinueToEnterContestUI runs when the check completes and ends the busy
                // indicator whatever the outcome.
                ContestManager.Instance.votingContest.Check(ContinueToEnterContestUI);
            }
        }
    }

    private void OnClickFWBanner()
    {
        if (EventsManager.Instance)
        {
            // Passing in a callback to be evaluated later if user decides to leave the party.
            EventsManager.Instance.ShowLeavePartyWarning(new EventsManager.CallbackFunction(GoToFWStore));
        }
    }

    private void GoToFWStore()
    {
        // Fashion week store content must be available locally; otherwise the DLC warning is shown
        // and nothing loads.
        if (!LoadingScreen.Instance.CanEnterShopWithName("INT_FASHION_WEEK"))
        {
            DLCDownloader.ShowDLCWarning();
            return;
        }

        EventListingsController.Instance.Close();
        LoadingScreen.Load("INT_FASHION_WEEK");
    }

    private void ContinueToEnterContestUI(bool succeeded)
    {
        StopBusyIndicator();

        if (succeeded)
        {
            EventListingsController.Instance.Close();

            EnterContestUI.Display();
        }
        else
        {
            // A failed check shows the same no-connection message as CheckInternetConnection.
            WarningPopUp.ShowOneButton(
                LocalizationText.GetText(@"EXTRA_TEXT_041"),
                LocalizationText.GetText(@"EXTRA_TEXT_035"),
                LocalizationText.GetText(@"GLOBAL_OK"));
        }
    }

    private void OnClickStatus()
    {
        // Unlike the enter and judge handlers, this one tests no connectivity first and expects a
        // ContestManager with a voting contest.
        if (ContestManager.Instance.votingContest.contestFinish != null)
            ContinueToEnterContestStatusUI(true);
        else
        {
            StartBusyIndicator();

            ContestManager.Instance.votingContest.Check(ContinueToEnterContestStatusUI);
        }
    }

    private void ContinueToEnterContestStatusUI(bool succeeded)
    {
        StopBusyIndicator();

        if (succeeded)
        {
            EventListingsController.Instance.Close();

            ContestStatusUI.Display();
        }
        else
        {
            WarningPopUp.ShowOneButton(
                LocalizationText.GetText(@"EXTRA_TEXT_041"),
                LocalizationText.GetText(@"EXTRA_TEXT_035"),
                LocalizationText.GetText(@"GLOBAL_OK"));
        }
    }

    public void OnClickJudge()
    {
        if (!CheckInternetConnection())
            return;

        StartBusyIndicator();
        // Passing false means not blocked, so this goes straight to the finish-time check; the
        // true branch would end the indicator and show the DLC warning instead.
        CanEnterJudge(false);
    }

    private void CanEnterJudge(bool isBlocked)
    {
        NativeUtils.NativeLog("Can Enter Judge: " + (!isBlocked));

        if (!isBlocked)
        {
            if (ContestManager.Instance.votingContest.contestFinish != null)
                ContinueToJudgeUI(true);
            else
            {
                // Starting again here replaces the indicator pushed by OnClickJudge.
                StartBusyIndicator();

                ContestManager.Instance.votingContest.Check(ContinueToJudgeUI);
            }
        }
        else
        {
            StopBusyIndicator();
            DLCDownloader.ShowDLCWarning();
        }
    }

    private void ContinueToJudgeUI(bool succeeded)
    {
        StopBusyIndicator();

        if (succeeded)
        {
            // The events list is hidden with HideAndRemain rather than closed, as the enter and
            // status continuations do.
            EventListingsController.Instance.HideAndRemain();

            JudgeUI.Load();
        }
        else
        {
            WarningPopUp.ShowOneButton(
                LocalizationText.GetText(@"EXTRA_TEXT_041"),
                LocalizationText.GetText(@"EXTRA_TEXT_035"),
                LocalizationText.GetText(@"GLOBAL_OK"));
        }
    }

    private void OnClickJudgeDisabled()
    {
        // Title and message come from ContestManager's text objects rather than from
        // LocalizationText keys.
        WarningPopUp.ShowOneButton(
            ContestManager.Instance.judgeDisabledMsg.text,
            ContestManager.Instance.judgeDisabledTitle.text,
            LocalizationText.GetText(@"GLOBAL_OK")
        );
    }

    private void OnClickLeaderboards()
    {
        // Checks Unity's reachability directly instead of going through SocialPlugin, and shows
        // the same warning.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            WarningPopUp.ShowOneButton(
                LocalizationText.GetText(@"EXTRA_TEXT_041"),
                LocalizationText.GetText(@"EXTRA_TEXT_035"),
                LocalizationText.GetText(@"GLOBAL_OK"));

            return;
        }

        // The friends leaderboard tutorial moves on to its "Enter Friends Leaderboard" stage.
        if (TutorialManager.Instance != null && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.FriendsLeaderboard)
            TutorialManager.Instance.ExecuteNextTutorialStage();

        EventListingsController eventsMenu = EventListingsController.Instance;
        eventsMenu.Close();

        LeaderboardUI.Display();
    }

    private bool CheckInternetConnection()
    {
        // Returns false and shows the warning popup when offline; callers just return on false.
        bool hasInternetConnection = SocialPlugin.GetInternetReachability();
        if (!hasInternetConnection)
        {
            WarningPopUp.ShowOneButton(
                LocalizationText.GetText(@"EXTRA_TEXT_041"),
                LocalizationText.GetText(@"EXTRA_TEXT_035"),
                LocalizationText.GetText(@"GLOBAL_OK"));
        }

        return hasInternetConnection;
    }
}
