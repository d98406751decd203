/*
 * Shows a pop-up listing the fashion week contest prize amounts per placing. Display asks
 * PopUpManager to build it from the manager's fwRewardsContestUI prefab, PushPopUp copies the
 * reward values from ContestManager into the text slots and pushes it, and every button closes it
 * with Pop. Because destroyOnPop is true, each Display builds a fresh instance.
 */
using UnityEngine;

/// <summary>
/// show rewards for fashion week contest entries
/// </summary>
public class FashionWeekRewardsContestUI : PopUp 
{
	public SpriteText[] placementRewardAmounts;

	public override bool destroyOnPop
	{
		get { return true; }
	}

	/// <summary>
	/// Returns null and logs an error when there is no PopUpManager, so Display then shows nothing.
	/// </summary>
	private static FashionWeekRewardsContestUI Create()
	{
		FashionWeekRewardsContestUI popup = null;
		
		PopUpManager popupManager = PopUpManager.Instance;
		if (popupManager != null)
		{
			popup = popupManager.CreatePopUp<FashionWeekRewardsContestUI>(popupManager.fwRewardsContestUI);
		}
		else
		{
			Debug.LogError("NULL PopUpManager");
		}
		
		return popup;
	}
	

	public static void Display()
	{
		FashionWeekRewardsContestUI popup = Create();
		if(popup != null)
		{
			popup.PushPopUp();
		}
	}
	
	private void PushPopUp()
	{
		// The array needs at least seven entries: indexes 0–5 hold diamonds then coins for first,
		// second and third place, and index 6 holds the diamonds-only value of the last field.
		if(ContestManager.Instance != null && ContestManager.Instance.contestDiamondsReward != null && placementRewardAmounts != null)
		{
			placementRewardAmounts[0].Text = ContestManager.Instance.fashionWeekFirstPlaceRewardDiamonds.ToString();
			placementRewardAmounts[1].Text = ContestManager.Instance.fashionWeekFirstPlaceRewardCoins.ToString();
			placementRewardAmounts[2].Text = ContestManager.Instance.fashionWeekSecondPlaceRewardDiamonds.ToString();
			placementRewardAmounts[3].Text = ContestManager.Instance.fashionWeekSecondPlaceRewardCoins.ToString();
			placementRewardAmounts[4].Text = ContestManager.Instance.fashionWeekThirdPlaceRewardDiamonds.ToString();
			placementRewardAmounts[5].Text = ContestManager.Instance.fashionWeekThirdPlaceRewardCoins.ToString();
			placementRewardAmounts[6].Text = ContestManager.Instance.fashionWeekThouthandsPlaceRewardDiamonds.ToString();
		}
		
		// Push runs even when the guard fails, so the pop-up then shows whatever text the prefab
		// already holds.
		Push();
	}
	
	override public void Show()
	{
		gameObject.SetActiveRecursively(true);
	}
	
	override public void Hide()
	{
		gameObject.SetActiveRecursively(false);
	}
	
	private void Exit()
	{
		Pop();
	}
	
	#region button handling
	
	/// <summary>
	/// Unlike Exit and OK, Back also shows the event listings again if that controller exists.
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
	
	#endregion
}
