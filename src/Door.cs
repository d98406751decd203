/*
 * Handles a tap on a door and decides whether, and to which scene, the player leaves.
 * EmulatedOnMouseTap either shows a leave-event warning that is given OnClickLeave as its callback
 * name, or goes straight to LoadLevel. LoadLevel may instead show a locked-store popup that leads
 * through ConfirmUnlockStore to UnlockStore, which spends diamonds and asks the parent DoorLock to
 * refresh. Otherwise LoadLevel checks tutorial stages and active feature tutorials in a fixed
 * order, and the first branch that matches decides whether LoadingScreen.Load runs, with which
 * name, or whether the door stays shut.
 */
using UnityEngine;
using System;

/// <summary>
/// Door script transports you to the store scene.
/// </summary>
[AddComponentMenu("Game/Door")]
public class Door : MonoBehaviour
{
	/// <summary>
	/// The level to load.
	/// </summary>
    public string shopName;
    /// <summary>
    /// Copied into the static targetSpawnPoint just before a shop is loaded.
    /// </summary>
    public string spawnPointName;
    
    /// <summary>
    /// Written to PlayerStats.premiumStoreId only when loadPremiumStore is true; when it is false,
    /// insidePremiumStore is cleared instead.
    /// </summary>
    public int premiumTabId = 0;
    public bool loadPremiumStore = false;
	/// <summary>
	/// Event doors open the event listings instead of loading a scene once the tutorial allows it,
	/// and DoorLock checks event unlock state for them instead of store level.
	/// </summary>
	public bool isEvent = false;

    private string leaveWarningSound = "sfx_menu_popup";
    private string leaveNoWarningSound = "sfx_location_transition";

    /// <summary>
    /// Static, so the value set by any Door is shared by all of them and outlives this instance
    /// across the scene load.
    /// </summary>
    public static string targetSpawnPoint = string.Empty;

    /// <summary>
    /// While an event is running the tap only shows a warning and returns; LoadLevel then runs only
    /// if the popup triggers OnClickLeave.
    /// </summary>
    void EmulatedOnMouseTap(Vector2 screenPos)
	{
        if (EventsManager.Instance && EventsManager.Instance.mActiveEvent != null)
	    {
            PlaySound(leaveWarningSound);
	        WarningPopUp.Show(LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_LEAVING_PARTY"),
	                          LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_TITLE"), 
	                          LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_LEAVING_PARTY_OK"), 
	                          LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_LEAVING_PARTY_CANCEL"), 
	                          null, 
	                          MessageBox.IconType.None, 
	                          false, 
	                          this, 
	                          "OnClickLeave", 
	                          null, 
	                          null, 
	                          null, 
	                          -1, 
	                          UIButtonColor.ColorType.Red, 
	                          UIButtonColor.ColorType.Green, 
	                          UIButtonColor.ColorType.Purple, 
	                          0, 
	                          Consumable.CostType.Diamonds,
	                          null,
	                          false,
	                          true,
	                          true,
	                          null,
	                          null,
	                          "sfx_menu_back"
	                          );
            // Without this return the level would load before the player answers the warning.
            return;
	    }

        LoadLevel();    
	}

	private void OnClickLeave()
	{
		// Ends the running event with EndEvent(true) before loading; with no EventsManager the tap
		// does nothing.
		if( EventsManager.Instance )
		{
			EventsManager.Instance.EndEvent(true);
			LoadLevel();
		}
	}

    /// <summary>
    /// Looks up the price and localized name of the store whose sceneName equals shopName. If no
    /// entry matches, price stays 0 and the name stays empty, so the popup shows a zero cost and a
    /// blank name. The popup receives "UnlockStore" as its callback name.
    /// </summary>
    void ConfirmUnlockStore()
    {
        int price = 0;
        string storeName = string.Empty;
        if (StoreIDs.Instance)
        {
            foreach (StoreID storeId in StoreIDs.Instance.storeIDs)
            {
                if (!string.IsNullOrEmpty(shopName) && string.Equals(storeId.sceneName, shopName))
                {
                    price = storeId.price;
                    storeName = storeId.localizedStoreName;
                    break;
                }
            }
        }

        // EXTRA_TEXT_023 is used as a format string, with the store name as argument 0.
        string confirmMessage = string.Format(LocalizationText.GetText("EXTRA_TEXT_023"), storeName);

        WarningPopUp.Show(LocalizationText.GetText("EXTRA_TEXT_024"), confirmMessage, LocalizationText.GetText("GLOBAL_NO"), LocalizationText.GetText("GLOBAL_YES"), null,
           MessageBox.IconType.None, false, this, null, "UnlockStore", null, null, -1, UIButtonColor.ColorType.Green, UIButtonColor.ColorType.Blue, UIButtonColor.ColorType.Blue, price, Consumable.CostType.Diamonds,
               null);
    }

    /// <summary>
    /// Spends the matching store's diamond price through PlayerStats. On success the store is
    /// marked unlocked and the DoorLock on this door's parent is refreshed, so the locked and
    /// unlocked models swap. If spending fails or PlayerStats is missing, it returns with nothing
    /// changed.
    /// </summary>
    void UnlockStore()
    {
        if (StoreIDs.Instance)
        {
            foreach (StoreID storeId in StoreIDs.Instance.storeIDs)
            {
                if (!string.IsNullOrEmpty(shopName) && string.Equals(storeId.sceneName, shopName))
                {
                    if (PlayerStats.Instance && PlayerStats.Instance.SpendDiamonds(storeId.price))
                    {
                        storeId.unlocked = true;
                        PlaySound("sfx_menu_premium_purchase");

                        // DoorLock lives on the parent because it holds this door's GameObject as
                        // its unlockedDoor.
                        Transform parent = transform.parent;
                        DoorLock doorLock = null;
                        if (parent)
                        {
                            doorLock = parent.GetComponent<DoorLock>();
                        }

                        if (doorLock)
                        {
                            doorLock.RefreshLock();
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }

    }

	/// <summary>
	/// Loads the level with the name stored in shopName.
	/// </summary>
	void LoadLevel()
    {
        // The lock check applies only from the Celebrity stage on, outside a store and with no
        // active event. For example, at player level 4 a store with unlockLevel 6 that is not yet
        // bought shows the locked popup, whose callback name is ConfirmUnlockStore, and returns.
        // At level 6 the checks below run instead.
        PlayerStats ps = PlayerStats.Instance;

        // Cleared on every tap, before any check can return early.
        Store.arrivedFromNotEnoughStyle = false;

        if (ps != null && ps.tutorialStage >= PlayerStats.TutorialStage.Celebrity && Store.Instance == null &&
            EventsManager.Instance && EventsManager.Instance.mActiveEvent == null && StoreIDs.Instance)
        {
            foreach (StoreID storeId in StoreIDs.Instance.storeIDs)
            {
                if (!string.IsNullOrEmpty(shopName) && string.Equals(storeId.sceneName, shopName))
                {
                    if (ps != null && ps.level < storeId.unlockLevel && storeId.unlocked == false)
                    {
                        string localizedUnlockText = LocalizationText.GetText("LOCKED_STORE_DESCRIPTION");
                        WarningPopUp.Show(string.Format(localizedUnlockText, storeId.unlockLevel),
                                      LocalizationText.GetText("LOCKED_STORE_TITLE"),
                                      LocalizationText.GetText("GLOBAL_OK"),
                                      LocalizationText.GetText("EXTRA_TEXT_037"),
                                      null,
                                      MessageBox.IconType.None, false,
                                      this, null, "ConfirmUnlockStore", null, null, -1,
                                      UIButtonColor.ColorType.Green, UIButtonColor.ColorType.Blue, UIButtonColor.ColorType.Blue, storeId.price, Consumable.CostType.Diamonds);

                        return;
                    }
                }
            }
        }

        // Before the Celebrity stage the fashion week door does nothing. ToUpper makes the name
        // match regardless of case.
        if( ps.tutorialStage < PlayerStats.TutorialStage.Celebrity )
        {
            if( string.Equals( shopName.ToUpper(), "INT_FASHION_WEEK" ) )
            {
                return;
            }
        }

        // If LoadingScreen reports that this scene cannot be entered, a DLC warning is shown
        // instead of loading.
        bool canEnterShopWithName = LoadingScreen.Instance.CanEnterShopWithName(shopName);

        if (!canEnterShopWithName)
        {
            DLCDownloader.ShowDLCWarning();
            return;
        }

        // In the shop tutorial during the Shopping stage, the door acts as the tutorial's exit
        // through TutorialStoreController and never loads a scene itself.
        if( LoadingScreen.currentLevel == "ShopTutorial" && ps.tutorialStage == PlayerStats.TutorialStage.Shopping)          // preventing player to use the door
        {
            if( TutorialStoreController.Instance != null )
            {
                TutorialStoreController.Instance.OnClickExit();
            }
            return;
        }

		// At the AddBattleEvent stage, an event door first destroys any object named PopOut and
		// then opens the event listings.
		if( isEvent && ps.tutorialStage == PlayerStats.TutorialStage.AddBattleEvent )
		{
			if( EventListingsController.Instance )
			{
				GameObject dressUpPopOut = GameObject.Find("PopOut");
				if(dressUpPopOut != null)
				{
					UnityEngine.Object.DestroyImmediate(dressUpPopOut);
					
				}
				EventListingsController.Instance.Show();
			}
			return;
		}
		// Event doors do nothing up to the Battle stage and open the listings from NormalEvents
		// on. An event door at any other stage falls through to the shop-name branches below.
		if( isEvent && ps.tutorialStage <= PlayerStats.TutorialStage.Battle )
		{
			return;
		}
		else if( isEvent && ps.tutorialStage >= PlayerStats.TutorialStage.NormalEvents )
		{
			if( EventListingsController.Instance != null )
			{
				EventListingsController.Instance.Show();
			}
			return; 
		}
		else if( LoadingScreen.currentLevel == "StreetTutorial" && ps.tutorialStage == PlayerStats.TutorialStage.Flirting && string.Equals(shopName, "Montaigne") )
        {
			// entering Montaigne by the street tutorial
			LoadingScreen.Load( shopName );
			// Runs after LoadingScreen.Load is called. It re-enables Movement if present, then
			// ClickToMove, and shows the tutorial gift.
			ClickToMove ctm = Player.Instance.gameObject.GetComponent<ClickToMove>();
			Movement movement = Player.Instance.gameObject.GetComponent<Movement>();
			if( movement )
			{
				movement.enabled = true;
			}
			ctm.enabled = true;
			TutorialGiftPopUpUI.Instance.DisplayGift();
		}	
		else if( !string.IsNullOrEmpty( shopName ) )
        {
            // save premium status
            if (loadPremiumStore && ps)
            {
                // Records which premium tab to open, so PlayerStats knows the next store is the
                // premium one.
                ps.premiumStoreId = premiumTabId;
                ps.insidePremiumStore = true;
            }
            else if (!loadPremiumStore && ps)
            {
                ps.insidePremiumStore = false;
            }

			// Enabling spawn point in store
			targetSpawnPoint = spawnPointName;
			
            // If the door carries a UIClickSound, OnUnpress is called on it before any load.
            UIClickSound button = GetComponent<UIClickSound>();
            if (button != null)
            {
                button.OnUnpress();
            }


            // During the Battle stage only BattleTutorial and Fitting Room load. Every other door
            // only logs.
            if (ps.tutorialStage == PlayerStats.TutorialStage.Battle)
            {
				if( string.Equals(shopName, "BattleTutorial") )
                {
                    LoadingScreen.Load("BattleTutorial");
                }
			    else if( string.Equals(shopName, "Fitting Room") )
                {
                    LoadingScreen.Load(shopName);
			    }
                else
                {
                    Debug.Log("Door blocked by tutorial");
                }
			}
			else if( ps.tutorialStage == PlayerStats.TutorialStage.AddBattleEvent && !isEvent )
            {
				// At AddBattleEvent, non-event doors load Closet only while the first quest's
				// apartment door is enabled, and always load LatinQuarter, Fitting Room and
				// CharacterCustomize.
				if( TutorialFirstQuest.Instance && TutorialFirstQuest.Instance.apartmentDoorEnabled &&
                        string.Equals(shopName, "Closet") )
				{
					LoadingScreen.Load( shopName );
				}
				else if( string.Equals(shopName, "LatinQuarter") || string.Equals(shopName, "Fitting Room") ||
                        string.Equals(shopName, "CharacterCustomize") )
                {
                    LoadingScreen.Load(shopName);
			    }
                else
                {
                    Debug.Log("Door blocked by tutorial");
                }
			}
			else if( ps.tutorialStage == PlayerStats.TutorialStage.Flirting 
					&& string.Equals( shopName, "ShopTutorial") )
			{
				Debug.Log("Door blocked by tutorial");
			}
            else if (TutorialManager.Instance && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.TakingPictures)
            {
                // During the TakingPictures tutorial only Closet and Fitting Room load, and they
                // pass an ExecuteNextTutorialStageAfterLoadingScene to Load. Other doors silently
                // do nothing.
                if (string.Equals(shopName, "Closet") || string.Equals(shopName, "Fitting Room"))
                {
                    LoadingScreen.Load(shopName, new TutorialManager.ExecuteNextTutorialStageAfterLoadingScene());
                }
            }
            else if (TutorialManager.Instance && ( 
                TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.MergingItems || 
                TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.Gambling||
                TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.SocialNPC))
            {
                // doors stay closed during these tutorials
            }
            else if (shopName.ToUpper() == "INT_FASHION_WEEK")
            {
                // This branch comes before the generic FashionWeek tutorial branch, so the fashion
                // week door is handled here even while that tutorial is active.
                FashionistaEventTracker.Instance.RegisterEvent("Clicks", 58);

                if (TutorialManager.Instance && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.FashionWeek)
                {
                    LoadingScreen.Load(shopName, new TutorialManager.ExecuteNextTutorialStageAfterLoadingScene());
                }
                else if( PlayerQuests.Instance.IsQuestActive(73) )
                {
                    // While the quest with ID 73 is active, the tap starts the fashion week
                    // tutorial through GoNowClicked instead of loading.
                    TutorialManager.Instance.FashionWeekTutorialStartsOnClickOnBanner = true;
                    TutorialManager.Instance.GoNowClicked(73);
                }
                else
                {
                    PlaySound(leaveNoWarningSound);
                    LoadingScreen.Load(shopName);
                }
            }
			else if( TutorialManager.Instance != null && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.FashionWeek )
			{
				// Any other door does nothing during the FashionWeek tutorial. This stage check
				// has an empty body.
				if( TutorialManager.Instance.CurrentTutorialStage() == "Go to Fashion Week Store" )
				{
					// the tutorial shows a popup on FashionWeekController on its start to navigate the character to the first shop
				}
			}
			else if( TutorialManager.Instance != null && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.FashionWeekRunaway )
			{
				// During FashionWeekRunaway a door loads only when the stage name matches this
				// exact string.
				if( TutorialManager.Instance.CurrentTutorialStage() == "Enter in flitting room" )
				{
					// player needs to enter in a fitting room to proceed the TUTORIAL
					LoadingScreen.Load(shopName, new TutorialManager.ExecuteNextTutorialStageAfterLoadingScene());
				}
			}
            else if (string.Equals(shopName, "Fitting Room") || string.Equals(shopName, "CharacterCustomize"))
            {
                // Before the Celebrity stage, entering Fitting Room notifies
                // TutorialClosetController first.
                if( string.Equals(shopName, "Fitting Room") && PlayerStats.Instance.tutorialStage < PlayerStats.TutorialStage.Celebrity)
                {
                    TutorialClosetController.Instance.closetEntered();
                }

                
                LoadingScreen.Load(shopName);
            }
            else
            {
                // "PreviousLevel" resolves to the last level if it was one of the three street
                // scenes, and to LatinQuarter otherwise. For example, coming from Closet loads
                // LatinQuarter. The field itself is overwritten, so a later tap on the same door
                // loads the resolved name and does not resolve "PreviousLevel" again.
                if (string.Equals(shopName, "PreviousLevel"))
                {
                    if (string.Equals(LoadingScreen.previousLevel, "LatinQuarter") ||
                        string.Equals(LoadingScreen.previousLevel, "Montaigne") ||
                        string.Equals(LoadingScreen.previousLevel, "LeMarais"))
                    {
                        shopName = LoadingScreen.previousLevel;
                    }
                    else
                    {
                        shopName = "LatinQuarter";
                    }
                }

            	PlaySound(leaveNoWarningSound);
                LoadingScreen.Load(shopName);
			}
		}
		else
		{
			// Reached when shopName is null or empty.
			Debug.LogWarning("No destination set on the Door script");
		}
    }

    /// <summary>
    /// With no GlobalAudioListener instance no sound plays. Volume is always 1.
    /// </summary>
    private void PlaySound(string sound)
    {
        if (GlobalAudioListener.instance != null)
        {
            GlobalAudioListener.instance.Play(sound, 1f);
        }
    }
}
