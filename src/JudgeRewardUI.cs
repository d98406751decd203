/*
 * Shows the coin reward for finishing judging and grants it when the player confirms. Display
 * builds the pop-up, stores the coin amount and an exit callback, fills the texts and pushes it.
 * OnClickOK adds the coins to PlayerStats, pops the pop-up, then runs the callback.
 */
using UnityEngine;

/// <summary>
/// show the JUDGE! reward
/// </summary>
public class JudgeRewardUI : PopUp 
{
	public SpriteText youJudgedText;
	public SpriteText coinRewardText;

  	public delegate void OnExitDelegate();
	
	private OnExitDelegate mOnExitDelegate = null;

	private int mCoinReward = 0;

	public override bool destroyOnPop
	{
		get { return true; }
	}
	
	private static JudgeRewardUI Create()
	{
		JudgeRewardUI popup = null;
		
		PopUpManager popupManager = PopUpManager.Instance;
		if (popupManager != null)
		{
			popup = popupManager.CreatePopUp<JudgeRewardUI>(popupManager.judgeRewardUI);
		}
		else
		{
			Debug.LogError("NULL PopUpManager");
		}
		
		return popup;
	}
	
	public static void Display(int coinReward, OnExitDelegate onExitDelegate)
	{
		JudgeRewardUI popup = Create();
		if(popup != null)
		{
			popup.PushPopUp(coinReward, onExitDelegate);
		}	
	}
	
	private void PushPopUp(int coinReward, OnExitDelegate onExitDelegate)
	{
		mCoinReward = coinReward;
		// The callback is cleared right after it runs in OnClickOK, so it fires at most once per
		// pop-up.
		mOnExitDelegate = onExitDelegate;

		if (youJudgedText != null && coinRewardText != null)
		{
			UIBonusHelper.PrepCoinRewardForDisplay(coinRewardText, mCoinReward, Color.black);
		
			youJudgedText.Text = string.Format(
				LocalizationText.GetText("RUNWAY_TEXT_27"), 15);
		}
	
		Push();
	}
	
	public void OnClickOK()
	{
		// Coins are added before Pop. Within this class only OnClickOK calls ApplyReward, so the
		// coins are granted only through OK.
		ApplyReward();
	
		Pop();
	
		if (mOnExitDelegate != null)
		{
			mOnExitDelegate();
			mOnExitDelegate = null;
		}
	}
	
	public void ApplyReward()
	{
		if(PlayerStats.Instance != null)
		{
			PlayerStats.Instance.AddCoins(mCoinReward);
		}		
	}

	override public void Show()
	{
		gameObject.SetActiveRecursively(true);
	}
	
	override public void Hide()
	{
		gameObject.SetActiveRecursively(false);
	}
}
