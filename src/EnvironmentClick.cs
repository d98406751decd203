/*
 * Lets the player search a scene prop (a poster, magazine rack or food table) once for a reward,
 * until the prop is restocked. Start hides the object until the quest in mQuestIDtoActivateClick
 * is completed. After that, Update links to MouseEventManager and, once loading ends, adds a
 * sparkle, registers with MagazineRackManager and calls Restock or ObjectSearched depending on the
 * region's stock data. A tap goes to the base class, and on arrival OnFinishedMoving starts the
 * search bar. Its FinishSearching callback spends energy, marks the prop searched and grants a
 * reward chosen by type. hasBeenSearched gates every tap and search.
 */
using UnityEngine;

[AddComponentMenu("Game/Searchable/Environment Click")]
public class EnvironmentClick : SearchableClick
{
	/// <summary>
	/// Quest that must be completed before this prop becomes visible; it is read only in Start.
	/// </summary>
	const int mQuestIDtoActivateClick = 9;
	public enum EnvironmentType
	{
		Poster,
		MagazineRack,
		FoodTable,
	}
	
	public EnvironmentType type;
	
	//Which region of magazine racks it belongs to
	public MagazineRackManager.Region regionOfObject;

	public Transform standLocation; //Move the mannequin to this for the magazine rack
	/// <summary>
	/// When true, taps and searches are ignored; ObjectSearched sets it and Restock clears it.
	/// </summary>
	public bool hasBeenSearched;

	/// <summary>
	/// Guards the one-time setup in Update. Start also sets it when it hides the object, so a
	/// hidden prop never runs that setup.
	/// </summary>
	bool mObjectInitialized = false;

	/// <summary>
	/// Reward icon and text chosen by FinishSearching and read by ShowItemFound, so both must be
	/// assigned before ShowItemFound is called.
	/// </summary>
	MessageBox.IconType mGiftRewardIcon;
	string mGiftRewardText;

	/// <summary>
	/// Records that OnMouseClick is already subscribed, so Update adds the handler only once.
	/// </summary>
	bool mMouseEventManagerLinked = false;
	
	protected override void Start()
	{
		base.Start();

		if (PlayerQuests.Instance)
		{
			if(!PlayerQuests.Instance.IsQuestCompleted(mQuestIDtoActivateClick))
			{
				// Setting the flag before deactivating keeps the Update setup from running for a
				// prop the player may not use yet.
				mObjectInitialized = true;
				gameObject.SetActiveRecursively(false);
			}
		}
	}

	//-------------------------------------------------------------------------
	void Update()
	{
		// Subscribing here rather than in Start lets the prop wait until MouseEventManager exists.
		// A second subscription would run OnMouseClick twice per click.
		if (!mMouseEventManagerLinked)
		{
			if (MouseEventManager.Instance)
			{
				MouseEventManager.Instance.OnMouseClick += OnMouseClick;
				mMouseEventManagerLinked = true;
			}
		}
		
		// Setup waits until LoadingResourceTracker reports that loading has finished, then runs
		// once.
		if (!mObjectInitialized && !LoadingResourceTracker.isLoading)
		{
			//To see where it is
			if (SparkleManager.Instance)
			{
				SparkleManager.Instance.CreateSparkleFromScratch(
					gameObject,
					SparkleManager.SparklePrefab.ClothingRack,
					gameObject.transform,
					Vector3.zero,
					Quaternion.AngleAxis(180, new Vector3(0, 1, 0)),
					new Vector3(0.1f, 0.1f, 0.1f));
			}

			//register this object with the magazine rack manager
			MagazineRackManager.Instance.SetCurrentRack(this);

			//If stock data in magazine racks didn't retrieve, then just leave things unsearched.
			if (MagazineRackManager.Instance.GetStockData(regionOfObject))
			{
				// Stock data for this region was retrieved, so the prop starts searchable with its
				// sparkle shown; otherwise it starts as already searched.
				Restock();
			}
			else
			{
				ObjectSearched();
			}

			mObjectInitialized = true;
		}
	}

	//-------------------------------------------------------------------------
	void OnDestroy()
	{
		if (MouseEventManager.Instance)
		{
			// Removes the handler so the manager stops calling into this destroyed component.
			MouseEventManager.Instance.OnMouseClick -= OnMouseClick;
		}
		
		if (SparkleManager.Instance)
		{
			SparkleManager.Instance.RemoveSparkleFromObject(base.gameObject);
		}
	}
	
	//-------------------------------------------------------------------------
	public void Restock()
	{
		// Makes the prop searchable again: the flag is cleared, the highlight reacts again and the
		// sparkle is shown with its timer reset.
		hasBeenSearched = false;

		if (mHighlight != null)
		{
			mHighlight.reactive = true;
		}

		if (SparkleManager.Instance)
		{
			GameObject sparkle = SparkleManager.Instance.FindSparkleInObject(this.gameObject);
			
			if (sparkle)
			{
				SparkleManager.Instance.ShowSparkle(sparkle);
			}

			SparkleManager.Instance.ResetSparkleTimer(sparkle);
		}
	}

	//-------------------------------------------------------------------------
	public void ObjectSearched()
	{
		// Mirror of Restock: blocks further searches, turns off the highlight reaction and hides
		// the sparkle.
		hasBeenSearched = true;

		if (mHighlight != null)
		{
			mHighlight.reactive = false;
		}

		if (SparkleManager.Instance)
		{
			GameObject sparkle = SparkleManager.Instance.FindSparkleInObject(this.gameObject);
			
			if (sparkle)
			{
				SparkleManager.Instance.HideSparkle(sparkle);
			}
		}
	}

	//-------------------------------------------------------------------------------------
	protected override void EmulatedOnMouseTap(Vector2 screenPos)
	{
		// An already searched prop ignores taps entirely, so the base class never starts moving
		// toward it.
		if (hasBeenSearched == true)
		{
			return;
		}
		if (mHighlight != null)
		{
			mHighlight.slightlyDarkened = true;
		}

		base.EmulatedOnMouseTap(screenPos);		
	}

	//-------------------------------------------------------------------------
	protected override void OnFinishedMoving(bool reachedDestination)
	{
		// The search only starts after the mover reports arrival; an interrupted move starts
		// nothing.
		if (!reachedDestination)
		{
			return;
		}
			
		// The base handling runs only when SearchObject actually began a search.
		if (SearchObject())
		{
			base.OnFinishedMoving(reachedDestination);
		}
	}

	//Called by the mouse event Manager
	//-------------------------------------------------------------------------
	void OnMouseClick(GameObject mouseTarget)
	{
		// Any click reported by the manager stops the current search, including clicks on other
		// objects.
		StopSearching();
		
		//Lose the darken-slightly highlight since the hit reactive lost the mouse.
		if (mouseTarget != this && mHighlight)
		{
			mHighlight.slightlyDarkened = false;
		}
	}

	//-------------------------------------------------------------------------
	bool SearchObject()
	{
		//Check if already searched
		if (hasBeenSearched == true)
		{
			return false;
		}

		PlayerStats playerStats = PlayerStats.Instance;
		if(playerStats != null)
		{		
			// Energy is only checked here; it is spent in FinishSearching after the bar completes.
			// Without PlayerStats the check is skipped.
			if (!playerStats.CanSpendEnergy(1))
			{
				return false;
			}
		}

		SearchBarUI searchBar = SearchBarUI.Instance;
		if (searchBar)
		{
			// FinishSearching is passed as the bar's completion callback, so rewards and the
			// energy cost come later, not in this call.
			searchBar.Search(FinishSearching);
		}

		return true;
	}
	
	//-------------------------------------------------------------------------
	void FinishSearching()
	{
		PlayerStats playerStats = PlayerStats.Instance;
		if (playerStats != null)
		{
			playerStats.AddExperience(1);
			// Costs are fixed: one XP gained and one energy spent per search, matching the -1 and
			// +1 indicators below.
			playerStats.SpendEnergy(1);
		}
		if (PlayerQuests.Instance)
		{
			PlayerQuests.Instance.UpdateMagazineRackSearched();
		}

		Notifications notificationsManager = Notifications.Instance;
		if (notificationsManager)
		{
			notificationsManager.SpawnIndicator(-1, Indicator.Icon.Energy);
			notificationsManager.SpawnIndicator(1, Indicator.Icon.XP);
		}

		// Reported before the null checks below, so the rack manager counts the search even if no
		// reward follows.
		MagazineRackManager.Instance.RackSearched(regionOfObject);
		
		ConsumableDatabase consumableDatabase = ConsumableDatabase.Instance;
		if (mHighlight != null)
		{
			mHighlight.slightlyDarkened = false;
		}

		PlayerStats stats = PlayerStats.Instance;
		// Returning here skips ObjectSearched, so hasBeenSearched stays false and the prop can be
		// searched again.
		if(stats == null || consumableDatabase == null)
		{
			return;
		}

		CharacterAnimation animation = Player.Instance.GetComponentInChildren<CharacterAnimation>();
		if(animation != null)
		{
			animation.Play(CharacterAnimation.Common.Idle);
		}

		// Marked searched before the reward popups, so a tap while a popup is open is ignored.
		ObjectSearched();

		if (type == EnvironmentType.Poster)
		{
			EventsManager events = EventsManager.Instance;
			if (events)
			{
				// A poster gives no item; it offers a popup whose OK path targets this object with
				// the method name "OnGoToEvent" as a string, so renaming that method needs this
				// string changed too.
				WarningPopUp.Show(LocalizationText.GetText("QUEST_DELIVERY_DESCRIPTION_STORYEVENT"), LocalizationText.GetText("ENVIRONMENTALINTERACTION3_SPECIALINVITE"), LocalizationText.GetText("GLOBAL_LATER"), LocalizationText.GetText("GLOBAL_OK"), null, MessageBox.IconType.None, true, this, null, "OnGoToEvent",
					null, null, -1, UIButtonColor.ColorType.Purple, UIButtonColor.ColorType.Green, UIButtonColor.ColorType.Purple, 0, Consumable.CostType.Diamonds, null, true, true, false, "sfx_menu_back", null, null);
			}
		}
		else if (type == EnvironmentType.MagazineRack)
		{
			// Random.Range(0, 3) on ints yields 0, 1 or 2, each equally likely, and every case
			// overwrites this starting value.
			int eventTemplate = 12;
			switch (Random.Range(0, 3))
			{
			case 0:
				eventTemplate = 10;
				mGiftRewardIcon = MessageBox.IconType.NastyGossip;
				mGiftRewardText = LocalizationText.GetText("ENVIRONMENTALINTERACTION1_DESCRIPTION1");
				stats.AddNastyGossip(1);
				break;
			case 1:
				eventTemplate = 9;
				mGiftRewardIcon = MessageBox.IconType.BadHairDay;
				mGiftRewardText = LocalizationText.GetText("ENVIRONMENTALINTERACTION1_DESCRIPTION2");
				stats.AddBadHairDay(1);
				break;
			case 2:
				eventTemplate = 11;
				mGiftRewardIcon = MessageBox.IconType.BoyfriendMotivation;
				mGiftRewardText = LocalizationText.GetText("ENVIRONMENTALINTERACTION1_DESCRIPTION4");
				stats.AddMotivation(1);
				break;
			}

			if(PlayerStats.Instance)
			{					
				FashionistaEventTracker.Instance.RegisterEvent("Interactions ", 0, 2, 0, 1, 1);
			}
			// eventTemplate carries the value chosen in the switch, for example 9 when case 1 gave
			// a bad hair day.
			FashionistaEventTracker.Instance.RegisterEvent("Rewards Earned", 1, 0, eventTemplate, 6, 0, 0, 0);
			
			ShowItemFound();
		}
		else if (type == EnvironmentType.FoodTable)
		{			
			// Gives 0 to 99. For example, 0–39 (40%) gives small energy, 40–79 (40%) small
			// confidence, 80–89 (10%) medium energy and 90–99 (10%) medium confidence, so 85
			// yields a medium energy drink.
			int howMuch = Random.Range(0, 100);
			if (howMuch < 40)
			{
				mGiftRewardIcon = MessageBox.IconType.EnergyDrinkSmall;
				mGiftRewardText = LocalizationText.GetText("ENVIRONMENTALINTERACTION1_DESCRIPTION5");
				consumableDatabase.AddConsumable(ConsumableDatabase.ConsumableID.SmallEnergy, 1);
			}
			else if (howMuch < 80)
			{
				mGiftRewardIcon = MessageBox.IconType.ConfidenceDrinkSmall;
				mGiftRewardText = LocalizationText.GetText("ENVIRONMENTALINTERACTION1_DESCRIPTION6");
				consumableDatabase.AddConsumable(ConsumableDatabase.ConsumableID.SmallConfidence, 1);
			}
			else if (howMuch < 90)
			{
				mGiftRewardIcon = MessageBox.IconType.EnergyDrinkMedium;
				mGiftRewardText = LocalizationText.GetText("ENVIRONMENTALINTERACTION1_DESCRIPTION7");
				consumableDatabase.AddConsumable(ConsumableDatabase.ConsumableID.MediumEnergy, 1);
			}
			else
			{
				mGiftRewardIcon = MessageBox.IconType.ConfidenceDrinkMedium;
				mGiftRewardText = LocalizationText.GetText("ENVIRONMENTALINTERACTION1_DESCRIPTION8");
				consumableDatabase.AddConsumable(ConsumableDatabase.ConsumableID.MediumConfidence, 1);
			}

			ShowItemFound();
		}
	}
	
	//-------------------------------------------------------------------------
	private void OnGoToEvent()
	{
		if( EventListingsController.Instance != null )
		{
			EventListingsController.Instance.Show();
		}
	}
	
	//-------------------------------------------------------------------------
	private void ShowItemFound()
	{
		// Uses the icon and text stored by FinishSearching, with a single claim button, and plays
		// the positive popup sound.
		WarningPopUp.Show(mGiftRewardText, LocalizationText.GetText("STOREHOST_COLLECTION_FOUND"), null, null, LocalizationText.GetText("GIFT_OPTION_CLAIM"), mGiftRewardIcon,
			false, null, null, null, null, null, -1, UIButtonColor.ColorType.Green, UIButtonColor.ColorType.Green, UIButtonColor.ColorType.Green);
		PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Positive);
	}
}
