/*
 * Drives the dressing-room item list: it lists the items the player has unlocked in the group
 * chosen by the top tab, and it shows the summed casual, nightlife and formal scores of the
 * equipped clothing on three buttons. The player may not exist yet when Start runs, so Update
 * checks each frame until Player.Instance appears. It then builds the first list, computes the
 * totals and replaces the player's random animations with fitting-room ones, and OnDestroy undoes
 * that. The static sStyleChanged flag, set through ReloadStylePoints, makes the next Update
 * recompute the totals. The Done and Exit handlers load a scene chosen by the tutorial stage.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/UI/Item List Controller")]
public class ItemListController : GenericItemListController
{
	/// <summary>
	/// The values follow the top selection index, so index 0 is Dress through 5 for Accessories;
	/// SetTheListID compares mTopSelection against them.
	/// </summary>
	enum Column { Dress = 0, Top, Bottom, Shoes, Bags, Accessories }
	public UIButton imgHotnessCasual = null;
	public UIButton imgHotnessNightlife = null;
	public UIButton imgHotnessFormal = null;
	public SpriteText itemName = null;

	/// <summary>
	/// Stays false until Update has found the player and done the one-time setup; Start resets it.
	/// </summary>
	bool mIsPlayerLoaded = false;
	bool mHudInitialized = false;

	// When equipping different items, the style score is not automatically loaded in OnItemStateChanged
	// Set this to true if we equip new items and the res function will be called regardless of the changed item wearing state
	public static bool sStyleChanged = false;

	public UIPanel tryOnPopUp;
	public SpriteText mcName;

	private PlayRandomAnimations mDressingRoomAnimations;

	public override void Start()
	{
		if (itemName != null)
		{
			itemName.Text = string.Empty;
		}

		// let the base class do the initialization stuffs
		base.Start();
		
		mIsPlayerLoaded = false;
		sStyleChanged = false;
		// The popup starts hidden, and OnClickDone brings it in during character creation.
		if (tryOnPopUp)
			tryOnPopUp.Dismiss();
	}

	/// <summary>
	/// Removes the fitting-room animation component that Update created, then resumes the player's
	/// own random animations and plays Idle, but only while the player object still exists.
	/// </summary>
	void OnDestroy()
	{
		if (mDressingRoomAnimations)
			DestroyImmediate(mDressingRoomAnimations);

		if (Player.Instance != null && Player.Instance.gameObject != null)
		{
			PlayRandomAnimations mAnimations = Player.Instance.gameObject.GetComponentInChildren<PlayRandomAnimations>();
			if (mAnimations)
				mAnimations.Resume();

			CharacterAnimation mCharacterAnimation = Player.Instance.GetComponentInChildren<CharacterAnimation>();
			if (mCharacterAnimation)
				mCharacterAnimation.Play(CharacterAnimation.Common.Idle);
		}
	}

	public override void Update()
	{
		// Let the base class update the position and scente of the item list
		base.Update();

		if (!mIsPlayerLoaded)
		{	
			// The first pass needs the player's Clothing component, so it waits here and runs only
			// once.
			if (Player.Instance != null && Player.Instance.gameObject != null)
			{
				SetTheListID(mLeftSelection, mTopSelection);
				SetEquippedHotness();
				mIsPlayerLoaded = true;

				PlayRandomAnimations mAnimations = Player.Instance.gameObject.GetComponentInChildren<PlayRandomAnimations>();
				if (mAnimations)
					mAnimations.Suspend();

				// The returned component is kept so that OnDestroy can destroy it.
				mDressingRoomAnimations = PlayRandomAnimations.Play(Player.Instance.gameObject, PlayRandomAnimations.Randomization.FittingRoomIdle);
			}
		}
		// The flag is cleared after use, so several ReloadStylePoints calls in one frame cause a
		// single recompute.
		if (sStyleChanged)
		{
			SetEquippedHotness();
			sStyleChanged = false;
		}
		//setup hud mode
		if(!mHudInitialized
			&& HUDController.Instance
			&& PlayerStats.Instance)
		{
			// During character creation the HUD is hidden, and in every other stage it is Basic;
			// either way the mode is set only once.
			if(PlayerStats.Instance.tutorialStage != PlayerStats.TutorialStage.CharacterCreation)
			{
				HUDController.Instance.SetMode(HUDController.Mode.Basic, gameObject);
				mHudInitialized = true;
			}
			else
			{
				HUDController.Instance.SetMode(HUDController.Mode.Hidden, gameObject);
				mHudInitialized = true;
			}
		}

		if (itemName != null)
		{
			List<GenericItemController> itemControllers = GetSelectedItemControllers();
			// The label changes only when exactly one controller is selected; otherwise it keeps
			// its last text.
			if (itemControllers.Count == 1)
			{
				itemName.Text = itemControllers[0].itemName;
			}
		}
	}

	public static void ReloadStylePoints()
	{
		sStyleChanged = true;
	}

	public override void OnItemSelected(GenericItemController itemController)
	{
		ItemData theItemData = itemController.itemData;
		// Only data wrapped as GenericItemData<Item> updates the label; any other data type is
		// ignored.
		if (theItemData != null  &&  theItemData is GenericItemData<Item>)
		{
			GenericItemData<Item> itemData = (GenericItemData<Item>)theItemData;
			if (itemData.item != null && itemName != null)
			{
				itemName.Text = itemData.item.name;
			}
		}
	}

	public override void RadioButtonSelectedBase(IUIObject obj)
	{
		base.RadioButtonSelectedBase(obj);
		if (itemName != null)
		{
			itemName.Text = string.Empty;
		}
		
		// After a tab change the label is cleared and the list is rebuilt for the current top
		// selection.
		SetTheListID(mLeftSelection, mTopSelection);
	}
	
	/// <summary>
	/// Adds up the three effective scores over every equipped item ID; for example, equipped items
	/// with casual 3 and 5 show "8". It needs a loaded player, which is why Update calls it only
	/// after its player check.
	/// </summary>
	void SetEquippedHotness()
	{
		int totalHotnessCasual = 0;
		int totalHotnessNightlife = 0;
		int totalHotnessFormal = 0;
		Clothing clothing = Player.Instance.gameObject.GetComponentInChildren<Clothing>();
		List<int>	_equippedItems = new List<int>();
		clothing.GetEquippedItems(_equippedItems);
		foreach(var itemID in _equippedItems)
		{
			var item = Database.Instance.GetItem(itemID);
			totalHotnessCasual += item.effectiveCasual;
			totalHotnessNightlife += item.effectiveNightlife;
			totalHotnessFormal += item.effectiveFormal;
		}
		
		// The labels are written only when all three buttons are assigned.
		if (imgHotnessCasual != null && imgHotnessNightlife != null && imgHotnessFormal != null)
		{
			this.imgHotnessCasual.Text = totalHotnessCasual.ToString();
			this.imgHotnessNightlife.Text = totalHotnessNightlife.ToString();
			this.imgHotnessFormal.Text = totalHotnessFormal.ToString();
		}
	}
	
	void SetTheListID(int left, int top)
	{
		switch (top)
		{
		case (int)Column.Dress:
			UpdateList(Item.Group.Dress);
			break;
		case (int)Column.Top:
			UpdateList(Item.Group.Top);
			break;
		case (int)Column.Bottom:
			UpdateList(Item.Group.Bottom);
			break;
		case (int)Column.Shoes:
			UpdateList(Item.Group.Shoes);
			break;
		case (int)Column.Bags:
			UpdateList(Item.Group.Bag);
			break;
		case (int)Column.Accessories:
			UpdateList(Item.Group.Accessory);
			break;
		// Indices outside 0 to 5 fall back to accessories.
		default:
			UpdateList(Item.Group.Accessory);
			break;
		}
	}

	void GoToStreet()
	{
		LoadingScreen.Load("StreetTutorial");
		if (PlayerStats.Instance)
			PlayerStats.Instance.SetTutorialStage(PlayerStats.TutorialStage.Shopping);
	}

	/// <summary>
	/// Does nothing while PlayerClothes reports the player as not dressed. During character
	/// creation it shows the popup, puts the player at a fixed local position and scale, and fills
	/// in the player's name; in any other stage it acts like Exit.
	/// </summary>
	void OnClickDone()
	{
		if (PlayerClothes.Instance != null && !PlayerClothes.Instance.isDressed)
		{
			return;
		}

		if (PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.CharacterCreation)
		{
			if (tryOnPopUp)
				tryOnPopUp.BringIn();
			
			if (Player.Instance)
			{
				SetZDepthByHeight zDepth = Player.Instance.GetComponent<SetZDepthByHeight>();
				// SetZDepthByHeight is switched off before the transform is overwritten.
				if (zDepth)
					zDepth.enabled = false;
				Player.Instance.gameObject.transform.localPosition = new Vector3(-34.4f, -70f, -70f);
				Player.Instance.gameObject.transform.localScale = new Vector3(118f, 118f, 118f);
			}
			
			if (mcName && PlayerStats.Instance)
				mcName.Text = PlayerStats.Instance.name;
		}
		else
		{
			OnClickExit();
		}
	}

	void OnClickExit()
	{
		// The Battle and AssignBattleQuest stages lead to LatinQuarter, and every other stage
		// leads to Closet.
		if (PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Battle || PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.AssignBattleQuest)
		{
			LoadingScreen.Load("LatinQuarter");
		}
		else
		{
			LoadingScreen.Load("Closet");
		}
	}

	void OnClickOkay()
	{

	}


	void UpdateList(Item.Group theGroup)
	{
		int i = 0;
		List<ItemData> shopListData = new List<ItemData>();
		foreach (var item in Database.Instance.items)
		{
			// Keeps only unlocked items of the requested group and leaves out IDs 18000 and 2000.
			if ( PlayerClothes.Instance.HasUnlocked(item.itemID) && item.group == theGroup && (item.itemID != 18000) && item.itemID != 2000)
			{
				// Items are numbered from 0 in database order among the matches only, so three
				// matches get 0, 1 and 2.
				GenericItemData<Item> itemData = new GenericItemData<Item>(item, i++);
				shopListData.Add(itemData);
			}
		}

		LoadItemList(shopListData, listItemPrefab);
	}

	void UnDress()
	{
		// Undressing is skipped whenever a TutorialClosetController instance exists.
		if (!TutorialClosetController.Instance)
		{
		
			if (PlayerClothes.Instance != null)
			{
				PlayerClothes.Instance.Undress();
			}
		}
	}
}
