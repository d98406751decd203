/*
 * Handles the buy button of one store item, which it reads from the parent's PremiumStoreItem.
 * Cash-priced items start an in-app purchase through the item's PremiumStoreScript and record a
 * click event. Other items first show a Yes/No popup, and Yes runs ProcessInGamePurchase, which
 * spends diamonds or coins, grants the item or boost and records a purchase event. Both paths
 * share the sound, tutorial quest and ID-rewriting helpers.
 */
using UnityEngine;

public class PremiumStoreBuyBtn : MonoBehaviour 
{
	PremiumStoreItem parentItem;
	
	void Start () 
	{		
		// The button must be a direct child of a PremiumStoreItem, because OnClick reads
		// parentItem with no null check.
		parentItem = transform.parent.gameObject.GetComponent<PremiumStoreItem>();
	}
	
	void Update () 
	{	
		
	}
	
	public void OnClick()
	{
		// Only cash-priced items go to the platform store; items priced in diamonds or coins are
		// bought with in-game currency after confirmation.
		if(parentItem.item.costType == Consumable.CostType.Cash)
		{	
			// Type and amount are stored on the shared store script and in the profile before the
			// transaction starts.
			PremiumStoreScript.Instance.itemtype = parentItem.item.type.ToString();
			PremiumStoreScript.Instance.itemamount = parentItem.item.amount;

			if(Profile.Instance != null)
			{
				Profile.Instance.Set("Quantity",PremiumStoreScript.Instance.itemamount);
				Profile.Instance.Set("ItemType",PremiumStoreScript.Instance.itemtype);
			}
			Debug.Log("We've clicked on a cash item");

  			PlaySound("sfx_menu_confirm");

			// When offline, only an alert is shown: no transaction starts and no click event is
			// recorded.
			if (Application.internetReachability == NetworkReachability.NotReachable) 
			{
				StoreFrameworkWrapper.showOkAlert(LocalizationText.GetText("GLOBAL_OK"), "Fashion Icon", LocalizationText.GetText("EXTRA_TEXT_086"));
			}
			else
			{				
				Debug.Log("Going into ProcessInAppPurchase");
				ProcessInAppPurchase();

				// purchaseId tags the click event. The store script's pack location takes
				// precedence over the item type, and an item that matches no case keeps 0.
				int purchaseId = 0;
				PremiumStoreScript.PackLocations packLocation = PremiumStoreScript.Instance.GetPackLocation();
				
				if(packLocation == PremiumStoreScript.PackLocations.Cash)
				{
					purchaseId = 0;
				}
				else if(packLocation == PremiumStoreScript.PackLocations.Coins)
				{
					purchaseId = 1;
				}
				else if(packLocation == PremiumStoreScript.PackLocations.NotEnoughtPrompt)
				{
					// The not-enough prompt location is reset to None here, so only this click is
					// tagged 4 and later clicks fall back to the pack location or item type.
					purchaseId = 4;
					PremiumStoreScript.Instance.SetPackLocation(PremiumStoreScript.PackLocations.None);
				}				
				else if(parentItem.item.type == Consumable.Type.Diamonds)
				{
					purchaseId = 0;
				}
				else if(parentItem.item.type == Consumable.Type.Coins)	
				{
					purchaseId = 1;
				}
			
				// Keeps only the last three characters, so "abcdef" becomes "def"; null or shorter
				// strings are sent unchanged.
				string country = PremiumStoreScript.Instance.currency;
				
				if(country != null && country.Length >= 3 )
					country = country.Substring(country.Length - 3);

				FashionistaEventTracker.Instance.RegisterEvent("Clicks on IAP", 
				new object[]{fixedEcommerceID(parentItem.item.ecommerceID), 					
							 parentItem.item.GetPrice().ToString(), 
							 country,
							 purchaseId
				});
			}				
		}
		else
		{			
			ConfirmInGamePurchase();			
		}
	}
	
	/// <summary>
	/// Rewrites an ecommerce ID into the form sent with the click event. A "pack0" placeholder is
	/// first replaced by a full ID chosen from the item type and an index from 0 to 5; any other
	/// index or type keeps "pack0". Only the text after the last dot is then edited: on a diamond
	/// item the segment "diamondpack03" becomes "Diamondpack03" and then "Diamond Pack 3".
	/// </summary>
	private string fixedEcommerceID(string ecommerceID)
	{
		if(ecommerceID.Trim().Equals("pack0")) //If we receive from the external source a "pack0" we need to replace it with the appropiate values, this can be used for old versions or to avoid the anoying iTune 90 day update (if network drops)
		{
			if(parentItem.item.type == Consumable.Type.Diamonds)
			{
				switch(parentItem.item.index)
				{
				case 0: ecommerceID = "com.ixtarex.fashionistafreemium.diamondpack01";
						break;
				case 1: ecommerceID = "com.ixtarex.fashionistafreemium.diamondpack02";
						break;
				case 2: ecommerceID = "com.ixtarex.fashionistafreemium.diamondpack03";
						break;
				case 3: ecommerceID = "com.ixtarex.fashionistafreemium.diamondpack04";
						break;
				case 4: ecommerceID = "com.ixtarex.fashionistafreemium.diamondpack05";
						break;
				case 5: ecommerceID = "com.ixtarex.fashionistafreemium.diamondpack06";
						break;
				}
			}	
			else if(parentItem.item.type == Consumable.Type.Coins)
			{
				switch(parentItem.item.index)
				{
				case 0: ecommerceID = "com.ixtarex.fashionistafreemium.coinspack01";
						break;
				case 1: ecommerceID = "com.ixtarex.fashionistafreemium.coinspack02";
						break;
				case 2: ecommerceID = "com.ixtarex.fashionistafreemium.coinspack03";
						break;
				case 3: ecommerceID = "com.ixtarex.fashionistafreemium.coinspack04";
						break;
				case 4: ecommerceID = "com.ixtarex.fashionistafreemium.coinspack05";
						break;
				case 5: ecommerceID = "com.ixtarex.fashionistafreemium.coinspack06";
						break;
				}	
			}
		}
		Debug.Log("ecommerceID 1 > " + ecommerceID);
		
		// An ID with no dots gives a single segment, so the whole ID is edited as the last part.
		string[] dots = ecommerceID.Split('.');
		int dotsLength = dots.Length-1;
		string ecommerceIDLastPart = dots[dotsLength]; 
		string ecommerceIDLastPartFixed = string.Empty;
        //Editing the last part of the ID
		if(parentItem.item.type == Consumable.Type.Diamonds)
		{
			if(ecommerceIDLastPart.Contains("diamond"))
			{
				ecommerceIDLastPart = ecommerceIDLastPart.Replace("diamond", "Diamond");//works with newer and older versions of the edited id
			}
		}
		else if(parentItem.item.type == Consumable.Type.Coins)
		{
			if (ecommerceIDLastPart.Contains("coins"))
			{
				ecommerceIDLastPart = ecommerceIDLastPart.Replace("coins", "Coins");//works with newer and older versions of the edited id      
			}			
		}
		// The lowercase check chooses which spelling to replace. A segment already written as
		// "DiamondPack03" has no lowercase "pack", so it takes the else branch and also becomes
		// "Diamond Pack 3".
		if(ecommerceIDLastPart.Contains("pack"))
			ecommerceIDLastPart = ecommerceIDLastPart.Replace("pack0", " Pack ");
		else
			ecommerceIDLastPart = ecommerceIDLastPart.Replace("Pack0", " Pack ");		
		//Replacing the last part of the the full ID
		dots[dotsLength] = ecommerceIDLastPart;
		
		// Reconstructing the ID:
		for(int i = 0; i < dots.Length; i++)
		{
			if(i != 0) ecommerceIDLastPartFixed+=".";  //Revert back to "."
			ecommerceIDLastPartFixed+= dots[i]; 			
		}
		Debug.Log("ecommerceID 2 > " + ecommerceIDLastPartFixed);
		
		return ecommerceIDLastPartFixed;
	}

	/// <summary>
	/// Quest progress is updated before the transaction is handed to the item's store script, so it
	/// does not depend on how the transaction ends.
	/// </summary>
	private void ProcessInAppPurchase()
	{
		UpdateTutorialQuest();
		Debug.Log("Getting the premium store script");
		PremiumStoreScript storeScript = parentItem.storeScript;
		storeScript.StartIAPTransaction(parentItem);
	}
	
	
	private void UpdateTutorialQuest()
	{
		// The quest only counts while the tutorial is at its premium store stage.
		if(PlayerStats.Instance && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.PremiumStore)
		{
			PlayerQuests playerQuests = Player.Instance.GetComponent<PlayerQuests>();
			
			if(playerQuests != null)
  				playerQuests.UpdateConsumableBought();
		}
	}

	/// <summary>
	/// Runs when the player answers Yes in the popup from ConfirmInGamePurchase. The price is cast
	/// to int and spent as diamonds or coins by cost type; if spending fails, nothing is granted,
	/// played or recorded.
	/// </summary>
	private void ProcessInGamePurchase()
	{
		bool purchaseSuccessful = false;
		
		int priceAmount = (int)parentItem.item.GetPrice();
		string sound = string.Empty;
		if(parentItem.item.costType == Consumable.CostType.Diamonds)
		{
			purchaseSuccessful = PlayerStats.Instance.SpendDiamonds(priceAmount);
			sound = "sfx_menu_premium_purchase";
			UpdateTutorialQuest();
		}
		else
		{
			purchaseSuccessful = PlayerStats.Instance.SpendCoins(priceAmount);
			sound = "sfx_menu_buy";
			UpdateTutorialQuest();
		}
			
		if(purchaseSuccessful == false)
		{
			return;
		}
		
		PlaySound(sound);
		
		// purchaseId starts as the database's ecommerceID for this item. int.Parse throws on text
		// that is not a whole number, and the value stays -1 when there is no database, no item or
		// no ID.
		ConsumableDatabase database = ConsumableDatabase.Instance;
		Consumable consumable = null;
		int purchaseId = -1;
		int type = 0;

		if(database != null)
		{
			consumable = database.GetConsumable(parentItem.item.itemID);
			
			if(consumable != null && !string.IsNullOrEmpty(consumable.ecommerceID))
			{
				purchaseId = int.Parse(consumable.ecommerceID);
			}
		}
		
		// Battle items add one of their kind and set a fixed purchaseId and type. Weekly-bonus
		// items start their boost instead. Any other item adds its amount through the item itself.
		if(parentItem.item.type == Consumable.Type.BattleItems)
		{
			PlayerStats playerStats = PlayerStats.Instance;
			if(playerStats)
			{
				switch(parentItem.item.battleItemType)
				{
				case Consumable.BattleItemType.BadHairDay:
					playerStats.AddBadHairDay(1);
					purchaseId = 9;
					break;
				case Consumable.BattleItemType.NastyGossip:
					playerStats.AddNastyGossip(1);	
					purchaseId = 10;
					break;
				case Consumable.BattleItemType.BoyfriendMotivation:
					playerStats.AddMotivation(1);
					purchaseId = 11;
					break;
				}					
			}
			type = 3;
		}
		else if(parentItem.item.bonus != Consumable.WeeklyBonus.NULL)
		{
			switch(parentItem.item.type)
			{
			case Consumable.Type.Coins:
				if(PlayerStats.Instance)
				{
					PlayerStats.Instance.StartCoinsBonus(Tools.GetCurrentTime());
				}
				purchaseId = 6;
				break;
			case Consumable.Type.Confidence:
				if(RegeneratePlayerStats.Instance)
				{
					RegeneratePlayerStats.Instance.confidenceRegen.SetConsumableBoostActive(true);
				}
				purchaseId = 7;
				break;
			case Consumable.Type.Energy:
				if(RegeneratePlayerStats.Instance)
				{
					RegeneratePlayerStats.Instance.energyRegen.SetConsumableBoostActive(true);
				}
				purchaseId = 8;
				break;
			}
			type = 2;
		}
		else
		{
			parentItem.item.AddItem(parentItem.item.amount);
		}

		// The event is only recorded when purchaseId was set, so a plain item with no ecommerceID
		// is granted but not recorded.
		if(purchaseId >= 0)
		{
			int inShopId = 0;
			
			// inShopId comes from the first match in this order: style battle mode, then each
			// arrival flag on the store script, then the item type; any other type keeps 0.
			if(StyleBattle.Instance.StyleBattleModeActive() == true)
			{
				inShopId = 6;				
			}
			else if(PremiumStoreScript.Instance && PremiumStoreScript.Instance.arrivedFromPurse == true)
			{			
				inShopId = 5;
			}
			else if(PremiumStoreScript.Instance && PremiumStoreScript.Instance.arrivedFromCafe == true)
			{
				inShopId = 7;
			}
			else if(PremiumStoreScript.Instance && PremiumStoreScript.Instance.arrivedFromRunningLow == true)
			{
				inShopId = 4;	
			}
			else if(parentItem.item.type == Consumable.Type.Confidence)
			{
                inShopId = 2;
			}
			else if(parentItem.item.type == Consumable.Type.BattleItems)
			{
                inShopId = 2;
			}
			else if(parentItem.item.type == Consumable.Type.Energy)
			{
                inShopId = 3;
			}
            else if(parentItem.item.type == Consumable.Type.Coins)
            {
                inShopId = 1;
            }

			// Battle-item and bonus types keep 3 and 2; otherwise Energy gives 1, while Confidence
			// and every other type give 0.
			if(type != 2 && type != 3)
			{
				if(parentItem.item.type == Consumable.Type.Energy)
				{
					type = 1;
				}
	
				if(parentItem.item.type == Consumable.Type.Confidence)
				{
					type = 0;
				}
			}
            // The price goes into the diamond field or the coin field by cost type, with 0 in the
            // other; a 20-diamond item sends 20 and 0.
            FashionistaEventTracker.Instance.RegisterEvent("Items Purchased form In-Game Shop", 
	                new object[]{purchaseId, 
								inShopId,
								type,
								parentItem.item.costType == Consumable.CostType.Diamonds ? priceAmount : 0,
								parentItem.item.costType == Consumable.CostType.Coins ? priceAmount : 0});
		}

        // Only diamond and coin items call HideAll on the item after purchase.
        if (parentItem.item.type == Consumable.Type.Diamonds || parentItem.item.type == Consumable.Type.Coins)
        {
                parentItem.HideAll();
        }
	}

	private void DisplayBonusWarning(string bonusMessage)
	{
		string title = LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_TITLE");
		
		WarningPopUp.Show(bonusMessage, title, null, null,
			LocalizationText.GetText("GLOBAL_OK"), MessageBox.IconType.None, false, null, null, null, null, null);				
		
		PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Negative);
	}
	
	/// <summary>
	/// A weekly-bonus item is refused with a warning while the same bonus is already running, so a
	/// second boost cannot be stacked on it. Otherwise a Yes/No popup names the item and shows its
	/// price and cost type.
	/// </summary>
	private void ConfirmInGamePurchase()
	{		
		/// confirm with user
		// check for bonus
		if(parentItem.item.bonus != Consumable.WeeklyBonus.NULL)
		{
			switch(parentItem.item.type)
			{
			case Consumable.Type.Coins:
				if(PlayerStats.Instance && PlayerStats.Instance.isCoinBonusActive)
				{
					DisplayBonusWarning(LocalizationText.GetText("EXTRA_TEXT_169"));
					return;
				}
				break;
			case Consumable.Type.Confidence:
				if(RegeneratePlayerStats.Instance && RegeneratePlayerStats.Instance.confidenceRegen.ConsumableBoost)
				{
					DisplayBonusWarning(LocalizationText.GetText("EXTRA_TEXT_170"));
					return;
				}
				break;
			case Consumable.Type.Energy:
				if(RegeneratePlayerStats.Instance && RegeneratePlayerStats.Instance.energyRegen.ConsumableBoost)
				{
					DisplayBonusWarning(LocalizationText.GetText("EXTRA_TEXT_171"));
					return;
				}
				break;
			}
		}
			     	
		string message = string.Format(LocalizationText.GetText("EXTRA_TEXT_050"), LocalizationText.GetText(parentItem.item.consumableName));
				     
		// ProcessInGamePurchase is passed by name with this as its target, so that method must
		// keep its name for the Yes button to reach it.
		WarningPopUp.Show(message, LocalizationText.GetText("JOB_UNLOCK_QUESTION"), 
				          LocalizationText.GetText("GLOBAL_NO"),                     //Canel/No button text
						  LocalizationText.GetText("GLOBAL_YES"),                    //OK/Yes button text, this will be triggering the function ProcessInGamePurchase()
				          null, MessageBox.IconType.None, false, this, null, 				
						  "ProcessInGamePurchase", null, null, -1, 
				          UIButtonColor.ColorType.Purple, UIButtonColor.ColorType.Blue, 
						  UIButtonColor.ColorType.Blue, (int)parentItem.item.GetPrice(),
						  parentItem.item.costType);
		
		PlaySound("sfx_menu_confirm");
	}
	
	/// <summary>
	/// Reloads the HUD tab that matches the item type; battle items use the confidence tab and
	/// other types do nothing.
	/// </summary>
	private void ReloadPremiumMenu()
	{
		// refresh page
		
		HUDController hudController = HUDController.Instance;
		switch(parentItem.item.type)
		{
		case Consumable.Type.Diamonds:
			if(hudController)
			{	
				hudController.LoadDiamondTab();
			}
			break;
		case Consumable.Type.Coins:
			if(hudController)
			{	
				hudController.LoadCoinsTab();
			}
			break;
		case Consumable.Type.Confidence:
			if(hudController)
			{	
				hudController.LoadConfidenceTab();
			}
			break;
		case Consumable.Type.Energy:
			if(hudController)
			{	
				hudController.LoadEnergyTab();
			}
			break;
		case Consumable.Type.BattleItems:
			if(hudController)
			{	
				hudController.LoadConfidenceTab();
			}
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Does nothing when no global audio listener exists.
	/// </summary>
	public void PlaySound(string sound)
	{
		if(GlobalAudioListener.instance != null)
			GlobalAudioListener.instance.Play(sound, 1);
	}
}
