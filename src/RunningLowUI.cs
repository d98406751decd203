/*
 * Shows a warning popup when the player lacks coins, diamonds, confidence or energy, and sends the
 * popup's button choices to the store, the inventory or job listings. DisplayRunningLow stores the
 * low type, the missing amount and a tracking index in fields. It then hands WarningPopUp this
 * component plus method names as strings, so the private click handlers are reached by name and
 * read those fields later. A singleton is claimed in Update by whichever instance runs first and
 * cleared in OnDestroy. Static events let other code react to the not-now and inventory choices.
 */
using UnityEngine;

/// <summary>
/// Controller class for the Running Low UI.
/// </summary>
[AddComponentMenu("Scripts/UI/PopUps/Running Low UI")]
public class RunningLowUI : MonoBehaviour 
{
	/// <summary>
	/// Responds to the not now click on the Running Out popup.
	/// </summary>
	public delegate void OnNotNowClickDelegate();
	/// <summary>
	/// Raised from OnClickOkay; the "Not Enough Prompt" tracking event is registered there only
	/// when at least one handler is subscribed.
	/// </summary>
	public static event OnNotNowClickDelegate onNotNowClickDelegate;
	
	/// <summary>
	/// Responds to the go to inventory clicked on the Running Out popup.
	/// </summary>
	public delegate void OnGoToInventoryClickDelegate();
	/// <summary>
	/// Raised from OnClickGoToInventory before the consumable menu is shown.
	/// </summary>
	public static event OnGoToInventoryClickDelegate onGoToInventoryClick;
	
	/// <summary>
	/// Types of currency.
	/// </summary>
	public enum RunningLowType
	{
		Coins,
		Diamonds,
		Confidence,
		Energy,
		None,
	}
	
	/// <summary>
	/// Stays null until some instance runs its first Update, so callers earlier in that frame see
	/// null.
	/// </summary>
	private static RunningLowUI mInstance = null;
	private UISlidingWindow mSlidingWindow;
	private RunningLowType mCurrentLowType;
	/// <summary>
	/// Missing coin or diamond amount handed to the store as a minimum; -1 means none is pending,
	/// and it goes back to -1 once OnClickGetMore passes it on.
	/// </summary>
	private int currencyNeeded = -1;
	/// <summary>
	/// Index sent with "Not Enough Prompt" events: Diamonds 0, Coins 1, Confidence 2, Energy 3;
	/// type None leaves the previous value in place.
	/// </summary>
	private int trackingResourceType = -1;
	
	/// <summary>
	/// Gets the singleton instance of the running low ui controller.
	/// </summary>
	/// <value>
	/// The instance.
	/// </value>
	public static RunningLowUI Instance { get { return mInstance; } }
	
	/// <summary>
	/// Set the instance of the class on update.
	/// </summary>
	void Update () 
    {
		if(mInstance == null)
			mInstance = this;
	}
	
	/// <summary>
	/// Remove the singleton instance once this gameobject is destroyed.
	/// </summary>
	void OnDestroy()
    {
		if(mInstance == this)
			mInstance = null;
	}
	
	/// <summary>
	/// Displays a running low warning message.
	/// </summary>
	/// <param name="type">
	/// The RunningLowType.
	/// </param>
	/// <param name="missingAmount">
	/// Amount missing
	/// </param>
	public void DisplayRunningLow(RunningLowType type, int missingAmount = 0)
	{
		// Stored so OnClickGetMore, which runs later from a popup button, knows which store tab to
		// open.
		mCurrentLowType = type;
		
		MessageBox.IconType icon = MessageBox.IconType.None;
		string message = string.Empty;
		bool useConsumable = false;
		
		ConsumableDatabase datastore = ConsumableDatabase.Instance;
		// Without the consumable database no popup is built, but the negative sound and the shop
		// closing below still run.
		if(datastore)
		{
			switch(type)
			{
			case RunningLowType.Coins:
				trackingResourceType = 1;
				icon = MessageBox.IconType.Coins;
				currencyNeeded = missingAmount;
				// For example, missingAmount 150 is formatted into the first placeholder of the
				// localized coin warning.
				message += string.Format(LocalizationText.GetText("RUNNINGLOW_WARNING_TEXTCOIN"), missingAmount.ToString());
				break;
				
			case RunningLowType.Confidence:
				trackingResourceType = 2;
				icon = MessageBox.IconType.Confidence;
				// If the player owns a confidence consumable, the message points to it and the
				// popup offers the inventory instead of the store.
				if(datastore.PlayerHasConfidenceConsumable() == true)
				{
					message += LocalizationText.GetText("EXTRA_TEXT_018");
					useConsumable = true;
				}
				else
				{
					message = LocalizationText.GetText("RUNNINGLOW_WARNING_TEXTCONFIDENCE");
				}
				break;
				
			case RunningLowType.Diamonds:
				trackingResourceType = 0;
				icon = MessageBox.IconType.Diamonds;
				currencyNeeded = missingAmount;
				message += string.Format(LocalizationText.GetText("RUNNINGLOW_WARNING_TEXTDIAMOND"), missingAmount.ToString());
				break;
				
			case RunningLowType.Energy:
				trackingResourceType = 3;
				icon = MessageBox.IconType.Energy;
				if(datastore.PlayerHasEnergyConsumable() == true)
				{
					message += LocalizationText.GetText("EXTRA_TEXT_019");
					useConsumable = true;
				}
				else
				{
					message = LocalizationText.GetText("RUNNINGLOW_WARNING_TEXTENERGY");
				}
				break;
				
			// None leaves the icon None and the message empty, yet it still reaches the final else
			// branch and shows a popup with store buttons.
			case RunningLowType.None:
			default:
				break;
			}
			
			// In the consumable popup the method names passed are OnClickOkay and
			// OnClickGoToInventory, so no store purchase is offered.
			if(useConsumable == true)
			{
				WarningPopUp.Show(message, 
					LocalizationText.GetText("RUNNINGLOW_WARNING_TITLE"),
					LocalizationText.GetText("REVIEW_REQUEST_OPTION_NO"),
					LocalizationText.GetText("GLOBAL_OK"),
					null,
					icon,
					false,
					this,
					"OnClickOkay",
					"OnClickGoToInventory",
					null,
					null,
					-1,
					UIButtonColor.ColorType.Purple,
					UIButtonColor.ColorType.Green,
					UIButtonColor.ColorType.Red,
					0,
					Consumable.CostType.Diamonds,
					null,
					true,
					true,
					false,
					"sfx_menu_back",
					null,
					null);
			}
			else if(type == RunningLowType.Coins)
			{
				StyleBattle styleBattle = StyleBattle.Instance;
				// During an active style battle the coin popup uses its own text and leaves out
				// the job-listings choice that the other coin popup offers.
				if(styleBattle != null && styleBattle.StyleBattleModeActive() == true)
				{
					WarningPopUp.Show(LocalizationText.GetText("RUNNINGLOW_WARNING_TEXTCOIN_STYLEBATTLE"),
						LocalizationText.GetText("EXTRA_TEXT_020"),
						LocalizationText.GetText("GLOBAL_NOTNOW"),
						LocalizationText.GetText("RUNNINGLOW_WARNING_OPTION_GET"),
						null,
						icon,
						false,
						this,
						"OnClickOkay",
						"OnClickGetMore",
						null,
						null,
						-1,
						UIButtonColor.ColorType.Purple,
						UIButtonColor.ColorType.Green,
						UIButtonColor.ColorType.Red,
						0,
						Consumable.CostType.Diamonds,
						null,
						true,
						true,
						false,
						"sfx_menu_back",
						null,
						null);
				}
				else
				{
					// Only this variant passes a third button label and the OnClickGoToJobListings
					// method name.
					WarningPopUp.Show(message,
						LocalizationText.GetText("EXTRA_TEXT_020"),
						LocalizationText.GetText("GLOBAL_NOTNOW"),
						LocalizationText.GetText("RUNNINGLOW_WARNING_OPTION_GET"),
						LocalizationText.GetText("JOB_DO"),
						icon,
						false,
						this,
						"OnClickOkay",
						"OnClickGetMore",
						"OnClickGoToJobListings",
						null,
						-1,
						UIButtonColor.ColorType.Red,
						UIButtonColor.ColorType.Green,
						UIButtonColor.ColorType.Purple,
						0,
						Consumable.CostType.Diamonds,
						null,
						true,
						true,
						true,
						"sfx_menu_back",
						null,
						null);
				}
			}
			else
			{
				WarningPopUp.Show(message,
					LocalizationText.GetText("EXTRA_TEXT_020"),
					LocalizationText.GetText("GLOBAL_NOTNOW"),
					LocalizationText.GetText("RUNNINGLOW_WARNING_OPTION_GET"),
					null,
					icon,
					false,
					this,
					"OnClickOkay",
					"OnClickGetMore",
					null,
					null,
					-1,
					UIButtonColor.ColorType.Red,
					UIButtonColor.ColorType.Green,
					UIButtonColor.ColorType.Red,
					0,
					Consumable.CostType.Diamonds,
					null,
					true,
					true,
					true,
					"sfx_menu_back",
					null,
					null);
			}
		}
		PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Negative);
		// The shop is closed only when both the quest dialog root and a shop controller exist.
		if(QuestUIController.Instance.dialogRoot && ShopGUIController.Instance)
		{
			ShopGUIController.Instance.Close();
		}
	}
	
	/// <summary>
	/// Responds to going to the inventory.
	/// </summary>
	private void OnClickGoToInventory()
	{
		if(onGoToInventoryClick != null)
			onGoToInventoryClick();
		
		// The inventory opens after the event fires, and only if a consumable menu exists.
		ConsumableMenuController inventory = ConsumableMenuController.Instance;
		if(inventory) 
		{
			inventory.ShowWithoutCloseButton();
		}
	}
	
	/// <summary>
	/// Responds to okay clicked
	/// </summary>
	private void OnClickOkay()
	{
		if(onNotNowClickDelegate != null)
		{
			onNotNowClickDelegate();
			// The second value 1 marks the not-now choice; OnClickGetMore sends 0.
			FashionistaEventTracker.Instance.RegisterEvent("Not Enough Prompt", new object[]{trackingResourceType, 1});
		}
	}
	
	/// <summary>
	/// Responds to the job listings button being clicked
	/// </summary>
	private void OnClickGoToJobListings()
	{
		// When the premium store exists and BFGUI is not showing, the store and the consumable
		// menu are hidden and fromPremiumStore is set to 1 before listings open.
		if(PremiumStoreScript.Instance && !BFGUI.Instance.mIsShow)
		{
			PremiumStoreScript.Instance.HideAll();
			JobListingsController.fromPremiumStore = 1;
			if (ConsumableMenuController.Instance)
				ConsumableMenuController.Instance.Hide();
		}
		EnterContestUI.StaticHide();
		JobListingsController joblistings = JobListingsController.Instance;
		if(joblistings)
		{
			joblistings.Show();
		}
	}

	/// <summary>
	/// Responds to get more be clicked
	/// </summary>
	private void OnClickGetMore()
	{
		if(PlayerStats.Instance != null)
		{
			// Pack location and the arrival flag are set before any tab loads, so the store knows
			// the visit came from this prompt.
			PremiumStoreScript.Instance.SetPackLocation(PremiumStoreScript.PackLocations.NotEnoughtPrompt);
			FashionistaEventTracker.Instance.RegisterEvent("Not Enough Prompt", new object[]{trackingResourceType, 0});

			PremiumStoreScript.Instance.arrivedFromRunningLow = true;
			switch(mCurrentLowType)
			{
				case RunningLowType.Coins:
					if(HUDController.Instance)
					{
						// The minimum is copied, then currencyNeeded is reset to -1 so a later
						// prompt can't reuse a stale amount; for example, 40 missing coins gives
						// MinCoinsNeeded 40.
						PremiumStoreScript.Instance.MinCoinsNeeded = currencyNeeded;
						currencyNeeded = -1;
						HUDController.Instance.LoadCoinsTab();
						if(BFGUI.Instance)
						{
							BFGUI.Instance.Close();
						}
					}
					break;
				// Confidence and energy tabs get no minimum amount, and BFGUI is left open.
				case RunningLowType.Confidence:
					if(HUDController.Instance)
					{
						HUDController.Instance.LoadConfidenceTab();
					}
					break;
				case RunningLowType.Diamonds:
					if(HUDController.Instance)
					{
						PremiumStoreScript.Instance.MinDiamondsNeeded = currencyNeeded;
						currencyNeeded = -1;
						HUDController.Instance.LoadDiamondTab();
						if(BFGUI.Instance)
						{
							BFGUI.Instance.Close();
						}
					}
					break;
				case RunningLowType.Energy: 
					if(HUDController.Instance)
					{
						HUDController.Instance.LoadEnergyTab();
					}
					break;
				case RunningLowType.None: 
				default: 
					break;
			}
		}
	}
}
