/*
 * Drives one consumable icon in the consumables menu. Update looks up the Consumable by
 * consumableItemID and finds the quantity text, and keeps retrying each frame until both are
 * found. OnClickIcon routes a click: battle items, and energy or confidence the player does not
 * own, open a premium store tab. An owned item whose stat is already full shows a notice.
 * Otherwise a yes/no popup appears, and its confirm calls OnUseItem. OnUseItem spends one unit,
 * adds the stat and logs a tracking event. UpdateInventory, driven by the menu controller,
 * refreshes the count text and the premium icon.
 */
using UnityEngine;
using System;

[AddComponentMenu("Scripts/UI/Consumable Item")]
public class ConsumableItem : MonoBehaviour
{
	/// <summary>
	/// This is the key passed to ConsumableDatabase.GetConsumable.
	/// </summary>
	public int consumableItemID = 0;
	public GameObject iconPremium;
	
	private Consumable mConsumablePrefab;
	private SpriteText mTxtQuantity;
	
	public void Update()
	{
		// The lookup repeats every frame while it is null, so the item still works if the database
		// appears after this component.
		if(mConsumablePrefab == null)
		{
			if(ConsumableDatabase.Instance)
				mConsumablePrefab = ConsumableDatabase.Instance.GetConsumable(consumableItemID);
		}
		
		if(mTxtQuantity==null)
		{
			mTxtQuantity = GetComponentInChildren<SpriteText>();
		}
	}
	
	public void OnClickIcon()
	{
		PlayerStats playerStats = PlayerStats.Instance;

		// Before the prefab is resolved a click does nothing except play the Normal sound at the
		// end.
		if(playerStats != null && mConsumablePrefab != null)
		{
			switch(mConsumablePrefab.type)
			{
				case Consumable.Type.BattleItems:
				{
					LoadConfidenceTab();
					break;
				}
				
				case Consumable.Type.Energy:
				{
					if(mConsumablePrefab.ownedAmount > 0)
					{
						PlayerStats stats = PlayerStats.Instance;
						if(stats)
						{
							// This is an equality test, so an energy value above maxEnergy goes to
							// the confirm popup instead.
							if(stats.energy == stats.maxEnergy)
							{
								ShowAlreadyMaxWarning(LocalizationText.GetText("EXTRA_TEXT_070"));
							}
							else
							{
								ShowWarning();
							}
						}
					}
					else
					{
						LoadEnergyTab();
						PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Positive);
					}
				
					break;
				}
				case Consumable.Type.Confidence:
				{
					if(mConsumablePrefab.ownedAmount > 0)
					{
						PlayerStats stats = PlayerStats.Instance;
						if(stats)
						{
							if(stats.confidence == stats.maxConfidence)
							{
								ShowAlreadyMaxWarning(LocalizationText.GetText("EXTRA_TEXT_069"));
							}
							else
							{
								ShowWarning();
							}
						}
					}
					else
					{
						LoadConfidenceTab();
						PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Positive);
					}
				
					
					break;
				}
			}
		}
		
		// This plays on every click, in addition to any sound a branch above already played.
		PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Normal);
	}
	
	void ShowAlreadyMaxWarning(string message)
	{
		WarningPopUp.ShowOneButton( 
			message,
			LocalizationText.GetText("EXTRA_TEXT_035"),
			LocalizationText.GetText("GLOBAL_OK") );		
		PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Negative);
	}
	
	void ShowWarning()
	{
		// The popup is given this component and the method name "OnUseItem" as its confirm target.
		// That string has to stay in step with the method below.
		WarningPopUp.Show(LocalizationText.GetText("JOB_UNLOCK_QUESTION"), 
			LocalizationText.GetText("LIFESTYLE_PURSE_PURSE_CONFIRM"), 
			LocalizationText.GetText("GLOBAL_NO"), 
			LocalizationText.GetText("GLOBAL_YES"), 
			null, 
			MessageBox.IconType.None,
			false, // disable while showing
			this,
			null,
			"OnUseItem", null, null);
		
		PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Positive);
	}
	
	public void OnUseItem()
	{
		PlayerStats playerStats = PlayerStats.Instance;
		
		if(playerStats != null && mConsumablePrefab != null)
		{
			// The unit is spent before the type switch, so a battle item loses one owned unit and
			// nothing else happens.
			mConsumablePrefab.ownedAmount--;
			// A non-numeric ecommerceID throws here, after the unit has already been deducted.
			int itemID = int.Parse(mConsumablePrefab.ecommerceID);
			int amountARemoved = 0;
			
			switch(mConsumablePrefab.type)
			{
				case Consumable.Type.BattleItems:
				{
					break;
				}
				
				case Consumable.Type.Energy:
				{
					amountARemoved = mConsumablePrefab.addEnergy;
					if(mConsumablePrefab.fillUpEnergy)
					{
						// The logged amount is the gap to full. For example, with maxEnergy 100
						// and energy 30 it logs 70, while AddEnergy below is passed 100.
						amountARemoved = playerStats.maxEnergy - playerStats.energy;
					}
					
					playerStats.AddEnergy(mConsumablePrefab.fillUpEnergy ? 
						playerStats.maxEnergy : mConsumablePrefab.addEnergy);
					
					FashionistaEventTracker.Instance.RegisterEvent("Use Consumable Item", new object[] {
						(int)Payout.PayoutLocation.OutfitScreen,
						itemID,
						PlayerStats.LevelToLevelIndex(playerStats.level),
						0, // conf to replenish
						amountARemoved  // energy to replenish
					});
				
					break;
				}
				
				case Consumable.Type.Confidence:
				{
					amountARemoved = mConsumablePrefab.addConfidence;
					if(mConsumablePrefab.fillUpConfidence)
					{
						// Works like the energy case: with maxConfidence 50 and confidence 20 it
						// logs 30, while AddConfidence is passed 50.
						amountARemoved = playerStats.maxConfidence - playerStats.confidence;
					}
					
					playerStats.AddConfidence(mConsumablePrefab.fillUpConfidence ? 
						playerStats.maxConfidence : mConsumablePrefab.addConfidence);
					
					FashionistaEventTracker.Instance.RegisterEvent("Use Consumable Item", new object[] {
						(int)Payout.PayoutLocation.OutfitScreen,
						itemID,
						PlayerStats.LevelToLevelIndex(playerStats.level),
						amountARemoved, // conf to replenish
						0 // energy to replenish
					});
				
				
					break;
				}
			}
		}
	}
	
	public void UpdateInventory()
	{
		// Nothing is refreshed until the text, the prefab and the premium icon are all present.
		if(mTxtQuantity && mConsumablePrefab && iconPremium!=null)
		{
			// Battle Items use a different system for managing their quantity
			if(mConsumablePrefab.type == Consumable.Type.BattleItems)
			{
				PlayerStats pStats = PlayerStats.Instance;
				
				switch(mConsumablePrefab.battleItemType)
				{
					case Consumable.BattleItemType.BadHairDay:
					{
						// A count of zero gives empty text and shows the premium icon. For
						// example, 3 shows "3" and hides the icon.
						mTxtQuantity.Text = pStats.badHairDay>0 ? pStats.badHairDay.ToString() : string.Empty;
						DisplayIcon(iconPremium, pStats.badHairDay==0);
						break;
					}
					
					case Consumable.BattleItemType.NastyGossip:
					{
						mTxtQuantity.Text = pStats.nastyGossip>0 ? pStats.nastyGossip.ToString() : string.Empty;
						DisplayIcon(iconPremium, pStats.nastyGossip==0);
						break;
					}
					
					case Consumable.BattleItemType.BoyfriendMotivation:
					{
						mTxtQuantity.Text = pStats.motivation>0 ? pStats.motivation.ToString() : string.Empty;
						DisplayIcon(iconPremium, pStats.motivation==0);
						break;
					}
				}
			}
			else
			{
				mTxtQuantity.Text = mConsumablePrefab.ownedAmount>0 ? mConsumablePrefab.ownedAmount.ToString() : string.Empty;
				DisplayIcon(iconPremium, mConsumablePrefab.ownedAmount==0);
			}
		}
	}
	
	/// <summary>
	/// Toggles every UISprite under the icon, inactive ones included, rather than activating or
	/// deactivating the GameObject.
	/// </summary>
	void DisplayIcon(GameObject icon, bool show)
	{
		if(icon != null)
		{
			UISprite[] uiSprites = (UISprite[])icon.GetComponentsInChildren(typeof(UISprite), true);
			
			if(uiSprites != null)
			{
				foreach(UISprite uis in uiSprites)
				{
					uis.enabled = show;
				}
			}
		}
	}
	
	void LoadConfidenceTab()
	{
		HUDController hud = HUDController.Instance;
		if(hud)
		{
			if (PremiumStoreScript.Instance)
			{
				// The store's arrivedFromPurse flag is set before the tab opens, so it is already
				// set when the tab loads.
				PremiumStoreScript.Instance.arrivedFromPurse = true;
			}
			
			hud.LoadConfidenceTab();
		}
	}
	
	void LoadEnergyTab()
	{
		HUDController hud = HUDController.Instance;
		if(hud)
		{
			if (PremiumStoreScript.Instance)
			{
				PremiumStoreScript.Instance.arrivedFromPurse = true;
			}
			
			hud.LoadEnergyTab();
		}
	}
}
