/*
 * Drives one cell of the store listing. The cell is set up in one of four modes: a regular store
 * from a StoreID, the VIP store, the cafe or the salon. The mode is recorded in the
 * isPremiumStore, isSalon and isCafe flags. SetLock then switches between the locked and unlocked
 * visuals. A Go tap shows the leave-party warning, and its callback loads the scene for the
 * current mode. An unlock tap opens a diamond-priced confirmation popup that targets this
 * component's UnlockStore.
 */
using UnityEngine;

public class ShopListItem : MonoBehaviour
{
	public GameObject backgroundPremium;
	
	public GameObject backgroundNormal;
	
	public GameObject lockedRoot;

	public GameObject unlockedRoot;
	
	public GameObject saleRibbon;
	
	public BoxCollider actionButton;
	
	public SpriteText storeName;
	
	public string shopSceneName;
	
	public UISprite iconImage;
	
	public UISprite lockImage;
	
	public UISprite starImage;
	
	public UISprite diamondImage;
	
	public SpriteText unlockPrice;
	
	public SpriteText unlockLevel;
	
	public DynamicFontSizeSpriteText unlockText;
	
	public SpriteText btnText;
	
	public Rect iconRectOnAtlas;
	
	public int diamondPrice;
	
	public UIBorderedSprite pressedBtn;
	
	public UIBorderedSprite background;
	
	public bool isPremiumStore;
	
	public bool isSalon;
	
	public bool isCafe;
	
	public Rect salonThumbnailRect;
	
	public Rect cafeThumbnailRect;
	
	public Vector3 salonThumbnailRotation;
	
	public Vector3 cafeThumbnailRotation;

	/// <summary>
	/// Store last passed to SetStoreData. GoToStoreCallBack, OnClickUnlock and UnlockStore read its
	/// scene name, display name and price from here. The VIP, cafe and salon setups leave it
	/// unchanged.
	/// </summary>
	private StoreID mStore;

	public void SetStoreData(StoreID store)
	{
		mStore = store;
		// Unlocks the store once the player's level reaches unlockLevel, for example level 12
		// against unlockLevel 10. The flag is written on the StoreID passed in, not on this cell.
		// Without PlayerStats, the store's existing flag decides.
		if ((bool)PlayerStats.Instance && PlayerStats.Instance.level >= store.unlockLevel)
		{
			store.unlocked = true;
		}
		if (backgroundNormal)
		{
			backgroundNormal.SetActiveRecursively(true);
		}
		if (backgroundPremium)
		{
			backgroundPremium.SetActiveRecursively(false);
		}
		if (storeName)
		{
			// The mode flags are cleared inside the name-label check, so they only return to
			// regular-store mode when storeName is assigned.
			isPremiumStore = (isCafe = (isSalon = false));
			storeName.Text = store.localizedStoreName;
		}
		if (iconImage)
		{
			iconImage.textureRect = store.thumbnail;
			iconImage.transform.localRotation = Quaternion.Euler(new Vector3(iconImage.transform.localRotation.x, iconImage.transform.localRotation.y, store.rotation));
			// A quarter-turn thumbnail swaps its x and y scale, so a scale of (2,1,1) becomes
			// (1,2,1).
			if (store.rotation == 90 || store.rotation == 270)
			{
				iconImage.transform.localScale = new Vector3(iconImage.transform.localScale.y, iconImage.transform.localScale.x, iconImage.transform.localScale.z);
			}
		}
		iconRectOnAtlas = store.thumbnail;
		if (unlockPrice)
		{
			unlockPrice.Text = store.price.ToString();
		}
		diamondPrice = store.price;
		if (unlockLevel)
		{
			unlockLevel.Text = store.unlockLevel.ToString();
		}
		if (btnText)
		{
			btnText.Text = LocalizationText.TryGetText("LIFESTYLE_SHOP_OPTION_GO");
		}
		if (saleRibbon != null)
		{
			saleRibbon.SetActiveRecursively(false);
		}
		SetLock(!store.unlocked);
	}

	/// <summary>
	/// Sets the cell up as the VIP store. The premium background shows unless the controller's
	/// supressVIPStoreHighlight is set. The cell is never locked, and it shows the sale ribbon
	/// while the clothing sale runs.
	/// </summary>
	public void SetVIPStore()
	{
		if (!ShopListingController.Instance.supressVIPStoreHighlight)
		{
			if (backgroundNormal)
			{
				backgroundNormal.SetActiveRecursively(false);
			}
			if (backgroundPremium)
			{
				backgroundPremium.SetActiveRecursively(true);
			}
		}
		else
		{
			if (backgroundNormal)
			{
				backgroundNormal.SetActiveRecursively(true);
			}
			if (backgroundPremium)
			{
				backgroundPremium.SetActiveRecursively(false);
			}
		}
		if (storeName)
		{
			isPremiumStore = true;
			storeName.Text = LocalizationText.TryGetText("EXTRA_TEXT_015");
		}
		if (saleRibbon != null)
		{
			saleRibbon.SetActiveRecursively(OfflinePricingManager.clothingSaleOn);
		}
		SetLock(false);
	}

	public void SetCafe()
	{
		if (backgroundNormal)
		{
			backgroundNormal.SetActiveRecursively(true);
		}
		if (backgroundPremium)
		{
			backgroundPremium.SetActiveRecursively(false);
		}
		if (storeName)
		{
			isCafe = true;
			storeName.Text = LocalizationText.TryGetText("PREMIUMSTORE_CAFE");
		}
		if (iconImage)
		{
			iconImage.textureRect = cafeThumbnailRect;
			iconImage.transform.localRotation = Quaternion.Euler(cafeThumbnailRotation);
		}
		if (saleRibbon != null)
		{
			saleRibbon.SetActiveRecursively(false);
		}
		SetLock(false);
	}

	public void SetSalon()
	{
		if (backgroundNormal)
		{
			backgroundNormal.SetActiveRecursively(true);
		}
		if (backgroundPremium)
		{
			backgroundPremium.SetActiveRecursively(false);
		}
		if (storeName)
		{
			isSalon = true;
			storeName.Text = LocalizationText.TryGetText("PREMIUMSTORE_SALON");
		}
		if (iconImage)
		{
			iconImage.textureRect = salonThumbnailRect;
			iconImage.transform.localRotation = Quaternion.Euler(salonThumbnailRotation);
		}
		if (saleRibbon != null)
		{
			saleRibbon.SetActiveRecursively(false);
		}
		SetLock(false);
	}

	/// <summary>
	/// Shows exactly one of the locked and unlocked roots, and tints the icon grey while the store
	/// is locked.
	/// </summary>
	public void SetLock(bool lockStore)
	{
		if (unlockedRoot)
		{
			unlockedRoot.SetActiveRecursively(!lockStore);
		}
		if (lockedRoot)
		{
			lockedRoot.SetActiveRecursively(lockStore);
		}
		if (iconImage)
		{
			if (lockStore)
			{
				iconImage.color = Color.gray;
			}
			else
			{
				iconImage.color = Color.white;
			}
		}
	}

	public void OnClickGo()
	{
		if (EventsManager.Instance)
		{
			EventsManager.Instance.ShowLeavePartyWarning(GoToStoreCallBack);
		}
	}

	/// <summary>
	/// Runs after the leave-party warning and checks the mode flags in order: VIP, salon, cafe,
	/// then the regular store in mStore. A regular store that cannot be entered shows the DLC
	/// warning and returns early, so the listing stays open. Every other path hides the listing
	/// after starting the load.
	/// </summary>
	private void GoToStoreCallBack()
	{
		if (isPremiumStore)
		{
			if (PlayerStats.Instance)
			{
				PlayerStats.Instance.insidePremiumStore = true;
			}
			if (OfflinePricingManager.clothingSaleOn)
			{
				// The click event code differs depending on whether the clothing sale is running.
				FashionistaEventTracker.Instance.RegisterEvent("Clicks", 54);
			}
			else
			{
				FashionistaEventTracker.Instance.RegisterEvent("Clicks", 53);
			}
			GridOfClothes.StoreName = "VIP Store";
			LoadingScreen.Load("PremiumStore");
		}
		else if (isSalon)
		{
			LoadingScreen.Load("Salon");
		}
		else if (isCafe)
		{
			LoadingScreen.Load("Cafe");
		}
		else
		{
			bool canEnterShop = LoadingScreen.Instance.CanEnterShopWithName(mStore.sceneName);
			if (!canEnterShop)
			{
				DLCDownloader.ShowDLCWarning();
				return;
			}
			LoadingScreen.Load(mStore.sceneName);
		}
		if (ShopListingController.Instance)
		{
			ShopListingController.Instance.Hide();
		}
	}

	public void OnClickUnlock()
	{
		string bodyText = string.Format(LocalizationText.GetText("EXTRA_TEXT_023"), mStore.localizedStoreName);
		// The popup receives this component and the name "UnlockStore" as its target, together
		// with the store price and a diamond cost type.
		WarningPopUp.Show(LocalizationText.GetText("EXTRA_TEXT_024"), bodyText, LocalizationText.GetText("GLOBAL_NO"), LocalizationText.GetText("GLOBAL_YES"), null, MessageBox.IconType.None, false, this, null, "UnlockStore", null, null, -1, UIButtonColor.ColorType.Purple, UIButtonColor.ColorType.Blue, UIButtonColor.ColorType.Blue, mStore.price, Consumable.CostType.Diamonds, null, true, false, true, "sfx_menu_back", null, null);
	}

	private void UnlockStore()
	{
		if ((bool)StoreIDs.Instance)
		{
			StoreID[] storeIDs = StoreIDs.Instance.storeIDs;
			foreach (StoreID storeID in storeIDs)
			{
				// Entries are matched by scene name, so every StoreIDs entry sharing mStore's
				// scene is processed.
				if (!(mStore.sceneName == storeID.sceneName))
				{
					continue;
				}
				// Diamonds are spent once per matching entry. The first failed spend ends the
				// loop, so no later entry is unlocked.
				if ((bool)PlayerStats.Instance && PlayerStats.Instance.SpendDiamonds(storeID.price))
				{
					PlaySound("sfx_menu_premium_purchase");
					storeID.unlocked = true;
					SetLock(false);
					// Maps the location name onto the same numbering as ShopListTab: Quartier
					// Latin 0, Avenue Montaigne 1, Le Marais 2, and -1 for any other location.
					int storeLocation = -1;
					if (storeID.location.ToString().Contains("AvenueMontaigne"))
					{
						storeLocation = 1;
					}
					else if (storeID.location.ToString().Contains("QuartierLatin"))
					{
						storeLocation = 0;
					}
					else if (storeID.location.ToString().Contains("LeMarais"))
					{
						storeLocation = 2;
					}
					FashionistaEventTracker.Instance.RegisterEvent("Store Unlocked with Money", storeLocation, StoreIDs.GetBITrackingStoreNameIndex(storeID.sceneName), PlayerStats.LevelToLevelIndex(PlayerStats.Instance.level), LoadingScreen.storeTypeBITID, storeID.price);
				}
				else
				{
					break;
				}
			}
		}
	}

	private void PlaySound(string sound)
	{
		if (GlobalAudioListener.instance != null)
		{
			GlobalAudioListener.instance.Play(sound, 1f);
		}
	}
}
