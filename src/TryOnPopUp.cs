using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/UI/Store/Try on Menu")]
public class TryOnPopUp : PopUp 
{
	static TryOnPopUp mInstance = null;
	public static TryOnPopUp Instance { get { return mInstance; } }

	const int MOVE_PLAYER_DELAY = 2;

	public GameObject tryOnRoot; // The game object that this menu will instantiate under
	
	public GameObject 	casualIconHolder;
	public GameObject formalIconHolder;
	public GameObject nightlifeIconHolder;
	public UIWidget 	purchasedIcon;
	public Transform	styleOffset;

	public SpriteText txtItemName;
	public SpriteText txtPrice;
	public SpriteText txtRarity;
	
	public Transform playerLocation;
	
	public Item 	mCurrentItem;
	
	public UISprite coinIcon; // this is the coin icon part of the buy button.
	public UISprite diamondIcon;
	
	public UIPositionOffset buyButtonPositionOffset;
	public UIPositionOffset pricePositionOffset;
	
	public SpriteText beforeCostText;
	public UISaleStamp saleStamp;
	public GameObject saleParent;
	public UISprite coinSaleIcon;
	public UISprite diamondSaleIcon;

	public bool mMovedPlayer = false;

	List<GameObject> mIcons = new List<GameObject>();

	public bool isInTryOn = false;
	
	void Update()
	{
		// The first instance to run Update becomes the shared one and starts hidden with no item.
		if (mInstance == null)
		{
			mInstance = this;
			
			mCurrentItem = null;
			this.Hide();
		}
	
		// With a delay of 2, the first two Updates count it down to 0 and the third calls
		// MovePlayer.
		if (mMovePlayerNextFrame)
		{
			if (mMovePlayerDelay == 0)
			{
				mMovePlayerNextFrame = false;
				MovePlayer ();
			}
			else
			{
				mMovePlayerDelay--;
			}
		}
	}
	
	void OnDestroy()
	{
		if (mInstance == this)
		{
			mInstance = null;
		}
	}
	
	void OnAboutToLoadLevel()
	{
		this.Hide();
	}
	
	public override void Show ()
	{
		isInTryOn = true;
		
		if (tryOnRoot)
			tryOnRoot.SetActiveRecursively (true);

		PreparePopUp ();
	}

	public override void Hide ()
	{
		isInTryOn = false;
		
		if (tryOnRoot)
			tryOnRoot.SetActiveRecursively (false);

		if (mMovedPlayer)
		{
			MovePlayerBack();
		}
	}
	
	void BuyClothing()
	{
		ShopGUIController shop = ShopGUIController.Instance;
		if (shop)
		{
			shop.BuyClothing ();
		}
		// The purchase is handed to the shop before the popup is popped; during the shopping
		// tutorial the arrow is then moved away and reset.
		Pop ();
		
		if (PlayerStats.Instance && 
			PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Shopping)
		{
			TutorialStoreController tutorialStore = TutorialStoreController.Instance;
			if(tutorialStore)
			{
				tutorialStore.MoveAwayArrow ();
				tutorialStore.ResetTutorialPosition ();
			}
		}
	}
	
	void Close ()
	{
		isInTryOn = false;
		Pop ();
	}
	
	public void TryOn (Item item)
	{
		if (item == null)
		{
			Debug.LogWarning ("item is null");
			return;
		}
		
		mCurrentItem = item;

		Push ();
	}
	
	private void PreparePopUp ()
	{
		PlayerClothes playerClothes = PlayerClothes.Instance;
		
		// The purchased marker shows when the player already has this item unlocked.
		if (playerClothes != null && purchasedIcon != null && mCurrentItem != null) 
		{
			purchasedIcon.gameObject.active = playerClothes.HasUnlocked (mCurrentItem.itemID);
		}

		if (PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Shopping)
		{
			// move tutorial arrow
			// spinning sparkles over the button
			TutorialStoreController tutorialStore = TutorialStoreController.Instance;
			if (tutorialStore)
			{
				tutorialStore.MoveArrow (new Vector3 (124.0f, 13.0f, -480.0f), tutorialStore.arrow2);
				GameObject sparkles = tutorialStore.sparkles;
				if (sparkles && SparkleManager.Instance)
				{
					tutorialStore.MoveSparkles (new Vector3 (1.2f, -1.8f, 46f), sparkles);
					SparkleManager.Instance.ScaleSparkle (sparkles, new Vector3 (0.3f, 0.2f, 1.0f));
				}
				tutorialStore.UpdateMsg (LocalizationText.GetText ("TUTORIAL_BUY_TEXT"));
				tutorialStore.MoveStoreView (new Vector3 (0.0f, -42.0f, 0.0f));
			}
			
			// Adding a sparkle ontop of the button
			GameObject sparkle = tutorialStore ? tutorialStore.sparkles : null;
			if (sparkle != null)
			{
				SparkleManager sparkleManager = SparkleManager.Instance;
				if (sparkleManager && buyButtonPositionOffset)
				{
					Transform currentSparkleParent = transform;
						
					// The new sparkle is parented to the buy button's first BoxCollider, including
					// inactive ones, or to this popup if it has none; the old sparkle is removed
					// before a new one is created on the button.
					BoxCollider[] collider = buyButtonPositionOffset.gameObject.GetComponentsInChildren<BoxCollider>(true);
					if (collider != null && collider.Length > 0)
					{
						currentSparkleParent = collider[0].transform;
					}						
					sparkleManager.RemoveSparkle(sparkle);
					sparkle = sparkleManager.CreateSparkleFromScratch (buyButtonPositionOffset.gameObject, 
																	SparkleManager.SparklePrefab.Button, 
																	currentSparkleParent, 
																	new Vector3(0.0f, 0.0f, -5.0f), 
																	Quaternion.AngleAxis(180.0f, Vector3.zero), 
																	new Vector3(1.0f, 1.0f, 1.0f));
					tutorialStore.currentSparkleParent = currentSparkleParent.gameObject;
				}
			}
		}
		
		DummyNPC dummyNPC = DummyNPC.Instance;
		if (dummyNPC)
		{
			GameObject player = dummyNPC.dummyNPC;
			if (player != null && Player.Instance != null)
			{
				Clothing dummyClothing = player.GetComponentInChildren<Clothing> ();
				if (dummyClothing != null)
				{
					dummyClothing.Unequip ();
					
					Clothing playerClothing = Player.Instance.gameObject.GetComponentInChildren<Clothing> ();
					if (playerClothing != null)
					{
						dummyClothing.CopyClothing (playerClothing);
					}
					
					dummyClothing.EquipForThumbnail (mCurrentItem.itemID, true);
				}

				// The move is deferred by MOVE_PLAYER_DELAY frames and carried out by Update.
				mMovePlayerNextFrame = true;
				mMovePlayerDelay = MOVE_PLAYER_DELAY;
			}
		}
		
		bool onSale = mCurrentItem.IsOnSale(UIItem.Price.None);
		
		if (pricePositionOffset)
			pricePositionOffset.Set (onSale);
		
		if (buyButtonPositionOffset)
			buyButtonPositionOffset.Set (onSale);
		
		if (beforeCostText)
			beforeCostText.Text = LocalizationText.GetFormattedNumber
				(mCurrentItem.GetBeforeCost(UIItem.Price.None));
		
		// Premium items show the diamond icons and hide the coin ones; other items do the
		// opposite. The sale versions show only when the item is on sale.
		if (mCurrentItem.isPremium)
		{
			DisplayIcon (diamondIcon, true);
			DisplayIcon (diamondSaleIcon, onSale);
			
			DisplayIcon (coinIcon, false);
			DisplayIcon (coinSaleIcon, false);
			
			if (onSale && saleStamp)
				saleStamp.SetSalePercent (mCurrentItem.GetRebate(UIItem.Price.Diamonds));
		}
		else
		{
			DisplayIcon (diamondIcon, false);
			DisplayIcon (diamondSaleIcon, false);
			
			DisplayIcon (coinIcon, true);
			DisplayIcon (coinSaleIcon, onSale);
			
			if (onSale && saleStamp)
				saleStamp.SetSalePercent (mCurrentItem.GetRebate(UIItem.Price.Coins));
		}
		
		if (txtItemName)
			txtItemName.Text = mCurrentItem.name;
		
		if (txtPrice)
			txtPrice.Text = LocalizationText.GetFormattedNumber
				(mCurrentItem.GetAfterSaleCost(UIItem.Price.None));
		
		
		// In the FashionWeek tutorial all currency icons are hidden and the price text is replaced
		// by a localized free label, moved to x = 15 so it sits where the icon would be.
		if (TutorialManager.Instance != null &&
			TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.FashionWeek)
		{
			DisplayIcon (diamondIcon, false);
			DisplayIcon (diamondSaleIcon, false);
			
			DisplayIcon (coinIcon, false);
			DisplayIcon (coinSaleIcon, false);

			txtPrice.Text = LocalizationText.GetText ("PREMIUMSTORE_GETFREE");
			// need to shift it so it actually looks right :/
			txtPrice.transform.localPosition = new Vector3 (15.0f, txtPrice.transform.localPosition.y, txtPrice.transform.localPosition.z);
		}
		
			
		if (txtRarity)
			txtRarity.Text = mCurrentItem.GetRarityAsString ();
		
		
		if (saleParent)
			saleParent.SetActiveRecursively (onSale);

		if (mCurrentItem != null)
		{
			ShowIcon (casualIconHolder, mCurrentItem.effectiveCasual, 	(mCurrentItem.effectiveCasual > 0));
			ShowIcon (formalIconHolder, mCurrentItem.effectiveFormal, 	(mCurrentItem.effectiveFormal > 0));
			ShowIcon (nightlifeIconHolder, mCurrentItem.effectiveNightlife, (mCurrentItem.effectiveNightlife > 0));
		}

		// Only styles with points above zero are laid out, left to right in casual, formal,
		// nightlife order.
		int numIcons = 0;
		mIcons.Clear ();

		if (mCurrentItem.effectiveCasual > 0)
		{
			mIcons.Add (casualIconHolder);
			numIcons++;
		}
		
		if (mCurrentItem.effectiveFormal > 0)
		{
			mIcons.Add (formalIconHolder);
			numIcons++;
		}
		
		if (mCurrentItem.effectiveNightlife > 0)
		{
			mIcons.Add (nightlifeIconHolder);
			numIcons++;
		}

		float space = 0.6f;
		for (int i = 0; i < numIcons; i++)
		{
			mIcons[i].transform.localPosition = new Vector3 (i * space, 0.0f, 0.0f);
		}

		// Centers the icons by shifting their parent by half their spread. Example: 3 icons sit at
		// 0, 0.6 and 1.2; localAdjust = 0.6 * 1.5 - 0.3 = 0.6, so the parent moves to -0.6 and
		// they end up at -0.6, 0 and 0.6.
		float localAdjust = space * ((numIcons / 2.0f));
		localAdjust -= space / 2.0f;

		styleOffset.transform.localPosition = new Vector3 (-localAdjust, 0.0f, 0.0f);
	}
	
	bool mMovePlayerNextFrame = false;
	int mMovePlayerDelay = 0;
	
	void MovePlayer ()
	{
		DummyNPC dummyNPC = DummyNPC.Instance;
		if (dummyNPC)
		{
			GameObject player = dummyNPC.dummyNPC;
			if (player != null && Player.Instance != null)
			{
				CharacterToGUI charToGUI = player.AddComponent<CharacterToGUI> ();
				if (charToGUI)
				{
					charToGUI.SendToGUI ( playerLocation.transform );
					mMovedPlayer = true;
				}
			}
		}
	}
	
	void ShowIcon ( GameObject iconHolder, int stylePoints, bool show)
	{
		if (!show)
		{
			iconHolder.SetActiveRecursively (false);
			return;
		}
		
		iconHolder.SetActiveRecursively (true);
		SpriteText text = iconHolder.GetComponentInChildren<SpriteText>();
		if (text != null)
		{
			// The label shows the item's points for that style.
			text.Text = (mCurrentItem != null ? stylePoints.ToString () : string.Empty);
		}
	}
	
	/// <summary>
	/// Hides by setting the widget and its child sprites to fully transparent white and turning off
	/// the label renderers, instead of deactivating the objects, so their layout stays in place.
	/// </summary>
	void DisplayIcon(UIWidget icon, bool show)
	{
		Color transparent = new Color (1.0f, 1.0f, 1.0f, 0.0f);
		
		if (icon != null)
		{
			icon.color = (show ? Color.white : transparent);
			
			UISprite[] sprites = icon.GetComponentsInChildren<UISprite> (true);
			if (sprites != null)
			{
				foreach (UISprite sprite in sprites)
				{
					sprite.color = (show ? Color.white : transparent);
				}
			}
			
			SpriteText[] labels = icon.GetComponentsInChildren<SpriteText> (true);
			if (labels != null)
			{
				foreach (SpriteText label in labels)
				{
					Renderer renderer = label.gameObject.GetComponent<Renderer>();

					if ( renderer != null )
					{
						renderer.enabled = show;
					}
				}
			}
		}
	}
	
	
	void SetIconPos (UIWidget icon, Vector3 pos)
	{
		if (icon)
		{
			icon.gameObject.transform.localPosition = pos;
		}
	}
	
	void MovePlayerToPopUp ()
	{
		Player player = Player.Instance;
		if (player)
		{
			if (playerLocation != null)
			{
				CharacterToGUI charToGUI = player.gameObject.AddComponent<CharacterToGUI> ();
				if (charToGUI)
				{
					charToGUI.SendToGUI ( playerLocation.transform );
					mMovedPlayer = true;
				}
			}
		}
	}
	
	void MovePlayerBack ()
	{
		DummyNPC dummyNPC = DummyNPC.Instance;
		if (dummyNPC)
		{
			GameObject player = dummyNPC.dummyNPC;
			if (player != null)
			{
				CharacterToGUI charToGUI = player.GetComponent<CharacterToGUI> ();
				if (charToGUI)
				{
					DestroyImmediate (charToGUI);
					mMovedPlayer = false;
				}
			}
		}
	}
}
