/*
 * Popup that announces a daily lottery prize: it shows one icon chosen by reward type, tints the
 * reward text when a matching bonus is active, and slides a window open or closed. Setup waits for
 * the first Update, which records the label's starting colour and hides the window. The buttons
 * then pop the popup and hand control back to DailyLotto.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/UI/PopUps/Daily Lottery Winner PopUp UI")]
public class DailyLottoWinnerUI : PopUp
{
    public GameObject root;
    public List<UISprite> icons;
    public SpriteText txtReward;

    private UISlidingWindow mSlidingWindow;
    private bool mInitialized;
	private bool mActive;

    public enum IconType
    {
        Diamonds,
        Coins,
        XP,
        None
    }

    public override bool hudOnTop
	{
		get
		{
			return true;
		}
	}

    public override bool autoSetHudMode
    {
        get
        {
            return false;
        }
    }

    private void Update()
    {
        if (!mInitialized)
        {
            // Runs once; before it, Show and Hide leave the window alone because it has not been
            // looked up yet.
            mInitialized = true;

            if(txtReward)
            {
                // copy original text colour from i18n label
                mOriginalTextColour = txtReward.color;
            }

            mSlidingWindow = root.GetComponent<UISlidingWindow>();
            Hide();
        }
    }

    public void DisplayWinner(IconType icon, string rewardText)
    {
        if (icons != null)
        {
            foreach (UISprite i in icons)
            {
                if (i != null)
                {
                    // A sprite stays visible only if its object's name equals the enum name, so
                    // IconType.Coins shows the sprite named "Coins" and hides the rest.
                    EnableRecursive(i.gameObject, (i.name == icon.ToString()));
                }
            }
        }

        if (txtReward)
        {
            if (PlayerStats.Instance)
            {
                // Coin rewards get the bonus colour while any coin bonus is active, and XP rewards
                // while the XP bonus is above zero; every other case restores the captured colour.
                if (icon == IconType.Coins && PlayerStats.Instance.IsAnyCoinBonusActive())
                {
                    txtReward.SetColor(UIBonusHelper.COIN_BONUS_COLOUR);
                }
                else if (icon == IconType.XP && PlayerStats.Instance.BFJobXPBonus > 0f)
                {
                    txtReward.SetColor(UIBonusHelper.COIN_BONUS_COLOUR);
                }
                else
                {
                    txtReward.SetColor(mOriginalTextColour);
                }

            }

            txtReward.Text = rewardText;
        }

        Push();
    }

    public override void Show()
    {
        if (mSlidingWindow)
        {
			mActive = true;
            mSlidingWindow.currentState = mSlidingWindow.activeState;
        }
    }

    public override void Hide()
    {
        if (mSlidingWindow)
        {
			mActive = false;
            mSlidingWindow.currentState = (int)UISlidingWindow.State.Closed;
        }
        // reset text color
        if(txtReward)
        {
            txtReward.color = mOriginalTextColour;
        }
    }

    public override void OnClickBack()
	{
		// Acts only while the window is open, so it does nothing once Hide has run.
		if (mActive)
		{
			OnClickOkay();
		}
	}

    public void OnClickOkay()
    {
        Pop();
        
        if (DailyLotto.Instance)
        {
            DailyLotto.Instance.OnOkay();
        }
    }

    public void OnClickSpinAgain()
    {
        // The popup is removed only when DailyLotto accepts the new spin.
        if (DailyLotto.Instance && DailyLotto.Instance.OnSpinAgain())
        {
            Pop();
        }
    }

    private void EnableRecursive(GameObject root, bool enable)
    {
        // Passing true includes inactive children; the sprites' enabled flag is toggled, not their
        // objects' active state.
        UISprite[] sprites = root.GetComponentsInChildren<UISprite>(true);
        foreach(UISprite sprite in sprites)
        {
            sprite.enabled = enable;
        }

    }
}
