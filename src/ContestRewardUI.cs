/*
 * Shows the player's contest rank and rewards and lets them claim them. Display creates the pop-up
 * and fills the rank, diamond and coin texts. Claiming asks the entered contest to exit behind a
 * full-screen busy indicator, and only a successful exit adds the stored diamonds and coins to the
 * player and closes the pop-up. A failed exit shows a warning and leaves the pop-up open, so
 * claiming can be tried again. Sharing posts the diamond amount to the player's blog.
 */
using UnityEngine;

public class ContestRewardUI : PopUp
{
    public SpriteText diamondRewardText; // Diamonds available for claiming.
    public SpriteText rankText; // Rank we obtained in the contest.
    public SpriteText coinsRewardText; // Coins rewarded for participating in a contest.
    /// <summary>
    /// Shown only when the coin reward is above zero.
    /// </summary>
    public GameObject coinsRewardItem;

    /// <summary>
    /// Rewards are stored here because they are granted later, in OnContestExit, and the diamond
    /// count is also used in the share text.
    /// </summary>
    private int mRank;
    private int mDiamondsReward = 0;
    private int mCoinsReward = 0;
    private FullScreenBusyIndicator mBusyIndicator = null;
    
    public override bool destroyOnPop
    {
        get { return true; }
    }

    private static ContestRewardUI Create()
    {
        ContestRewardUI contestRewardUI = null;
        PopUpManager popUpManager = PopUpManager.Instance;
        if (popUpManager != null)
        {
            contestRewardUI = popUpManager.CreatePopUp<ContestRewardUI>(popUpManager.contestRewardUI);
        }
        else
        {
            Debug.LogError("NULL PopUpManager");
        }

        return contestRewardUI;
    }

    public static void Display(
            int rank,
            int diamondsReward,
            int coinsReward = 0
        )
    {
        ContestRewardUI contestRewardUI = ContestRewardUI.Create();
        if (contestRewardUI != null)
        {
            contestRewardUI.PushPopUp(rank, diamondsReward, coinsReward);
        }
    }

    private void PushPopUp(int rank, int diamondsReward, int coinsReward)
    {
        mRank = rank;
        mDiamondsReward = diamondsReward;
        mCoinsReward = coinsReward;

        // All four fields must be set or none of the texts are written, but the pop-up is pushed
        // either way. With coinsReward 0, the coin item is hidden.
        if (rankText != null && diamondRewardText != null && coinsRewardText != null && coinsRewardItem != null)
        {
            rankText.Text = mRank.ToString();
            diamondRewardText.Text = diamondsReward.ToString();
            coinsRewardText.Text = coinsReward.ToString();
            coinsRewardItem.active = coinsReward > 0;
        }

        this.Push();
    }
    
    public void OnClickClaimNow()
    {
        if (ContestManager.Instance != null && ContestManager.Instance.enteredContest != null)
        {
            StartBusyIndicator();
            // Nothing is granted here; the rewards wait for the exit callback. With no entered
            // contest, the tap does nothing.
            ContestManager.Instance.enteredContest.Exit(new FederationPlugin.OnRequestResult(OnContestExit));
        }
    }

    public void OnContestExit(FederationPlugin.RequestResult result)
    {
        StopBusyIndicator();
            
        // If our request was successful, proceed with giving the reward.
        if (result.succeeded)
        {
            if (PlayerStats.Instance != null)
            {
                PlayerStats.Instance.AddDiamonds(mDiamondsReward);
                PlayerStats.Instance.AddCoins(mCoinsReward);
            }

            Exit();
        }
        else
        {
            WarningPopUp.ShowOneButton(
                ContestManager.Instance.errorRewardMsg.text,
                ContestManager.Instance.errorRewardTitle.text,
                LocalizationText.GetText("GLOBAL_OK")
            );
        }
    }
    
    public override void Show()
    {
        this.gameObject.SetActiveRecursively(true);
    }

    public override void Hide()
    {
        this.gameObject.SetActiveRecursively(false);
    }
    
    /// <summary>
    /// Also ends a busy indicator if one is still held.
    /// </summary>
    public void Exit()
    {
        StopBusyIndicator();
        this.Pop();
    }

    public void OnClickShare()
    {
        ShareUI shareUI = ShareUI.Instance;
        if (shareUI != null)
        {
            string shareText = ContestManager.Instance.prizeShareText.text;
            // The diamond reward fills placeholder {0} of the localized share text.
            string message = string.Format(shareText, mDiamondsReward);

            shareUI.Share(
                message,
                Blog.EntryType.Cash.ToString(),
                new ShareUI.OnExitDelegate(OnShareComplete),
                ShareUI.ShareLocations.MyBlog
            );
        }
    }

    public void OnShareComplete()
    {
    }

    private void StartBusyIndicator()
    {
        // Ends any indicator already shown, so at most one is held at a time.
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
}
