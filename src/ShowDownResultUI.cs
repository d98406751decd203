/*
 * Shows the result popup for a friends style battle. The popup is a singleton loaded from
 * Resources, and its root object is toggled instead of the base popup being shown or hidden.
 * OnShowShowdownResult shows the popup and fills in the title and description. On a win it also
 * grants and displays the StyleBattle rewards and hides the lose buttons; on a loss it hides the
 * win buttons.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/ShowDownResult UI")]
public class ShowDownResultUI : PopUp
{
	public SpriteText xpRewardCompleted;
	
	public SpriteText coinRewardCompleted;
	
	public SpriteText diamondRewardCompleted;
	
	public SpriteText title1completed;
	
	public SpriteText title2completed;
	
	public SpriteText completionTextCompleted;
	
	public GameObject congratulationRewardItems;
	
	public GameObject rootObject;
	
	public GameObject winButtons;
	
	public GameObject loseButtons;
	

	private static ShowDownResultUI sInstance = null;

	public static ShowDownResultUI Instance
	{
		get
		{
			// Created on first access and hidden straight away, so the root starts inactive until
			// OnShowShowdownResult shows it.
			if (sInstance == null)
			{
				UnityEngine.Object prefab = Resources.Load("GUI/ShowDownResultUI");
				GameObject gameObject = UnityEngine.Object.Instantiate(prefab) as GameObject;
				if (gameObject != null)
				{
					sInstance = gameObject.GetComponent<ShowDownResultUI>();
					gameObject.name = "ShowDownResultUI";
					sInstance.Hide();
				}
			}
			return sInstance;
		}
	}

	public override bool stopBGM
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// Visibility depends only on rootObject's active state, which IsShown also reads.
	/// </summary>
	public override void Show()
	{
		rootObject.SetActiveRecursively(true);
	}

	public override void Hide()
	{
		rootObject.SetActiveRecursively(false);
	}

	public void OkButton()
	{
		Hide();
	}

	public void GetMoreStyleButton()
	{
		if (PlayerStats.Instance)
		{
			PlayerStats.Instance.insidePremiumStore = true;
		}
		LoadingScreen.Load("PremiumStore");
	}

	/// <summary>
	/// Goes through Instance, so asking creates the popup if none exists yet.
	/// </summary>
	public static bool IsShown()
	{
		return Instance.rootObject.active;
	}

	public static void OnShowShowdownResult(bool isWin, string OpponentName)
	{
		string title = LocalizationText.GetText(isWin ? "UPDATE_3_FRIENDS_BATTLE_WIN_TITLE" : "STYLEBATTLE_LOSE");
		string description = null;
		Instance.Show();
		if (isWin)
		{
			description = string.Format(LocalizationText.GetText("UPDATE_3_FRIENDS_BATTLE_WIN_DESC"), OpponentName, null);
			PlayerStats instance = PlayerStats.Instance;
			// Rewards are only granted and written to the labels when a StyleBattle instance
			// exists. The amounts come from StyleBattle's static reward fields.
			if (StyleBattle.Instance != null)
			{
				instance.AddExperience(StyleBattle.xpReward);
				instance.AddCoins(StyleBattle.cashReward);
				instance.AddDiamonds(StyleBattle.diamondReward);
				Instance.xpRewardCompleted.Text = StyleBattle.xpReward.ToString();
				Instance.coinRewardCompleted.Text = StyleBattle.cashReward.ToString();
				Instance.diamondRewardCompleted.Text = StyleBattle.diamondReward.ToString();
			}
			Instance.loseButtons.SetActiveRecursively(false);
		}
		else
		{
			description = string.Format(LocalizationText.GetText("UPDATE_3_FRIENDS_BATTLE_LOOSE_DESC"), OpponentName);
			Instance.winButtons.SetActiveRecursively(false);
		}
		Instance.title1completed.Text = title;
		Instance.title2completed.Text = string.Empty;
		Instance.completionTextCompleted.Text = description;
	}
}
