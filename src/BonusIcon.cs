/*
 * Shows the state of one timed bonus, chosen by bonusType, and re-reads it every frame from
 * PlayerStats or RegeneratePlayerStats. While the bonus is active, the icon is dimmed, its clicks
 * are blocked, its premium part is hidden and a 24-hour countdown is shown. Otherwise the texts
 * are cleared and everything is restored, so the icon can be clicked to open the matching HUD tab.
 */
using UnityEngine;
using System;

[AddComponentMenu("Scripts/UI/Bonus Icon")]
public class BonusIcon : MonoBehaviour {
	
	public enum BonusType
	{
		Coins,
		Confidence,
		Energy,
	}
	public BonusType bonusType;
	public GameObject iconRoot;
	public GameObject iconPremiumRoot;
	
	public SpriteText countdownText;
	public SpriteText descriptionText;
	
	System.DateTime startTime;
	
	//
	// Update
	// Inherited from MonoBehaviour
	//
	void Update () 
	{
		UpdateIcon();
	}
	
	/// <summary>
	/// The three cases differ only in the flag and timestamp they read and the description key they
	/// show; a missing stats singleton counts as an inactive bonus.
	/// </summary>
	public void UpdateIcon()
	{
		switch (bonusType)
		{
		case BonusType.Coins:
			if (PlayerStats.Instance && PlayerStats.Instance.isCoinBonusActive)
			{
				GetCountDown(PlayerStats.Instance.coinsBonus);
				if (descriptionText)
				{
					descriptionText.Text = LocalizationText.GetText("PREMIUMSTORE_ITEM_WEEKBOOST_COINS");
				}
				
				// Active bonus: widgets dimmed to 30% alpha, every collider under this object
				// disabled, and the premium root's widgets, text renderers and colliders switched
				// off.
				ChangeAlphaRecursive(iconRoot, true);
				DisableClicking(true);
				HideRecursive(iconPremiumRoot, true);
			}
			else
			{
				// Only descriptionText is optional; countdownText is written without a check and
				// has to be assigned.
				countdownText.Text = string.Empty;
				if (descriptionText)
				{
					descriptionText.Text = string.Empty;
				}
				
				ChangeAlphaRecursive(iconRoot, false);
				DisableClicking(false);
				HideRecursive(iconPremiumRoot, false);
			}
			break;
			
		case BonusType.Confidence:
			if (RegeneratePlayerStats.Instance && RegeneratePlayerStats.Instance.confidenceRegen.ConsumableBoost)
			{
				GetCountDown(RegeneratePlayerStats.Instance.confidenceRegen.ConsumableBoostTimestamp);
				if (descriptionText)
				{
					descriptionText.Text = LocalizationText.GetText("PREMIUMSTORE_ITEM_WEEKBOOST_CONFIDENCE");
				}
				
				ChangeAlphaRecursive(iconRoot, true);
				DisableClicking(true);
				HideRecursive(iconPremiumRoot, true);
			}
			else
			{
				countdownText.Text = string.Empty;
				if (descriptionText)
				{
					descriptionText.Text = string.Empty;
				}
				
				ChangeAlphaRecursive(iconRoot, false);
				DisableClicking(false);
				HideRecursive(iconPremiumRoot, false);
			}
			break;
			
		case BonusType.Energy:
			if (RegeneratePlayerStats.Instance && RegeneratePlayerStats.Instance.energyRegen.ConsumableBoost)
			{
				GetCountDown(RegeneratePlayerStats.Instance.energyRegen.ConsumableBoostTimestamp);
				if (descriptionText)
				{
					descriptionText.Text = LocalizationText.GetText("PREMIUMSTORE_ITEM_WEEKBOOST_ENERGY");
				}
				
				ChangeAlphaRecursive(iconRoot, true);
				DisableClicking(true);
				HideRecursive(iconPremiumRoot, true);
			}
			else
			{
				countdownText.Text = string.Empty;
				if (descriptionText)
				{
					descriptionText.Text = string.Empty;
				}
				
				ChangeAlphaRecursive(iconRoot, false);
				DisableClicking(false);
				HideRecursive(iconPremiumRoot, false);
			}
			break;
			
		default:
			break;
		}
	}
	
	/// <summary>
	/// UpdateIcon disables the colliders while a bonus runs, so this is reachable only while it is
	/// inactive; it does nothing when no HUDController instance exists.
	/// </summary>
	void OnClickIcon()
	{
		HUDController ctrl = HUDController.Instance;
		if (ctrl)
		{
			switch (bonusType)
			{
			case BonusType.Coins:
				ctrl.LoadCoinsTab();
				break;
			
			case BonusType.Confidence:
				ctrl.LoadConfidenceTab();
				break;
				
			case BonusType.Energy:
				ctrl.LoadEnergyTab();
				break;
			}
		}
	}
	
	/// <summary>
	/// True means the bonus is active, which dims the widgets; false restores opaque white.
	/// Inactive children are included, so hidden widgets get the colour too.
	/// </summary>
	void ChangeAlphaRecursive(GameObject root, bool activated)
	{
		Color pickedColor = Color.white;
		if (activated)
		{
			pickedColor = new Color(1,1,1,0.3f);
		}
		
		if (root)
		{
			UIWidget[] widgets = root.GetComponentsInChildren<UIWidget>(true);
			foreach (UIWidget widget in widgets)
			{
				widget.color = pickedColor; 
			}
		}
	}
	
	/// <summary>
	/// Toggles components instead of deactivating GameObjects: widgets, renderers on SpriteText
	/// objects and BoxColliders, including those on inactive children.
	/// </summary>
	void HideRecursive(GameObject root, bool hide)
	{
		if (root)
		{
			UIWidget[] uiWidgetList = root.GetComponentsInChildren<UIWidget>(true);
			if (uiWidgetList != null)
			{
				foreach (UIWidget item in uiWidgetList)
				{
					item.enabled = !hide;
				}
			}
			
			SpriteText[] spriteTextList = root.GetComponentsInChildren<SpriteText>(true);
			if (spriteTextList != null)
			{
				foreach (SpriteText item in spriteTextList)
				{
					Renderer renderer = item.GetComponent<Renderer>();
					if (renderer)
					{
						renderer.enabled = !hide;
					}
				}
			}
			
			BoxCollider[] buttonsList = root.GetComponentsInChildren<BoxCollider>(true);
			foreach (BoxCollider item in buttonsList)
			{
				item.enabled = !hide;
			}
		}
	}
	
	/// <summary>
	/// Covers every BoxCollider under this object's transform, inactive ones included.
	/// </summary>
	void DisableClicking(bool disable)
	{
		BoxCollider[] children =  this.transform.GetComponentsInChildren<BoxCollider>(true);
		
		foreach(BoxCollider bc in children){
			bc.enabled = !disable;
		}
	}
	
	/// <summary>
	/// The countdown ends 24 hours after the given start. A boost started at 08:00 with the clock
	/// at 20:00 the same day shows 12 hours left, formatted by Tools.FormatTimeSpan. Past the end,
	/// the text goes blank while the bonus flag can still keep the icon dimmed.
	/// </summary>
	void GetCountDown(System.DateTime startTime)
	{
		TimeSpan eventDuration = new TimeSpan(24,0,0);
		DateTime endTime = startTime.Add(eventDuration);
		TimeSpan timeDifference = endTime.Subtract(Tools.GetCurrentTime());
		if (timeDifference.CompareTo(TimeSpan.Zero) > 0)
		{
			countdownText.Text = Tools.FormatTimeSpan(timeDifference);
		}
		else
		{
			countdownText.Text = string.Empty;
		}
	}
}
