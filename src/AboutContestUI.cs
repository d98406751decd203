/*
 * Shows a pop-up listing the contest's diamond rewards. Display creates it through the pop-up
 * manager, and PushPopUp copies the per-placement and top-1-percent rewards from the contest
 * manager into the text fields before pushing it. Every close button pops it, which destroys it,
 * and the back button also reshows the event listings.
 */
using UnityEngine;

public class AboutContestUI : PopUp
{
    public SpriteText[] placementRewardAmounts = null;
    public SpriteText top1PercentRewardAmount = null;

    private static AboutContestUI mInstance = null;
    public static AboutContestUI Instance
    {
        get { return mInstance; }
    }

    public override bool destroyOnPop
    {
        get { return true; }
    }

    /// <summary>
    /// Only the first instance to start is recorded; later instances leave the field unchanged.
    /// </summary>
    void Start()
    {
        if (mInstance == null)
        {
            mInstance = this;
        }
    }

    private static AboutContestUI Create()
    {
        AboutContestUI aboutContestUI = null;
        PopUpManager popUpManager = PopUpManager.Instance;
        if (popUpManager != null)
        {
            aboutContestUI = popUpManager.CreatePopUp<AboutContestUI>(popUpManager.aboutContestUI);
        }
        else
        {
            Debug.LogError("NULL PopUpManager");
        }

        return aboutContestUI;
    }

    public static void Display()
    {
        AboutContestUI aboutContestUI = AboutContestUI.Create();
        if (aboutContestUI != null)
        {
            aboutContestUI.PushPopUp();
        }
    }

    private void PushPopUp()
    {
        if (ContestManager.Instance != null
            && ContestManager.Instance.contestDiamondsReward != null
            && placementRewardAmounts != null
            && top1PercentRewardAmount != null
            )
        {
            // Fills only the fields that both arrays cover. With 5 fields and 3 rewards, fields 0
            // to 2 get text and fields 3 and 4 keep their scene text. Null field entries are
            // skipped.
            for (int i = 0; i < placementRewardAmounts.Length; i++)
            {
                if (i >= 0 && i < ContestManager.Instance.contestDiamondsReward.Length)
                {
                    SpriteText text = placementRewardAmounts[i];
                    if (text)
                    {
                        text.Text = ContestManager.Instance.contestDiamondsReward[i].ToString();
                    }
                }
            }

            top1PercentRewardAmount.Text = ContestManager.Instance.top1PercentDiamondsReward.ToString();
        }

        // Pushed even when the rewards could not be filled, so the pop-up still opens with its
        // scene text.
        this.Push();
    }

    public override void Show()
    {
        this.gameObject.SetActiveRecursively(true);
    }

    public override void Hide()
    {
        this.gameObject.SetActiveRecursively(false);
    }

    private void Exit()
    {
        this.Pop();
    }

    /// <summary>
    /// Pops first, then asks the event listings to show if they exist.
    /// </summary>
    public void OnClickBack()
    {
        Exit();

        if (EventListingsController.Instance)
        {
            EventListingsController.Instance.Show();
        }
    }

    public void OnClickExit()
    {
        Exit();
    }

    public void OnClickOK()
    {
        Exit();
    }
}
