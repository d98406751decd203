/*
 * Runs a slide-out store info panel. The arrow click toggles panelActive and flips the arrow, and
 * Update eases panelRoot toward onPosition or offPosition every frame. While the panel is open,
 * Update also refreshes the restock timer and the racks-searched and preferred-items counts from
 * the Store singleton. Restock asks for confirmation in a popup whose confirm calls
 * OnClickRestockStore, which spends diamonds before restocking.
 */
using UnityEngine;

/// <summary>
/// Store panel UI controller.
/// </summary>
[AddComponentMenu("Scripts/UI/Store Panel UI Controller")]
public class StorePanelUIController : MonoBehaviour
{
	/// <summary>
	/// Changed only through OnClickArrow. OnAboutToLoadLevel uses that same toggle to close the
	/// panel before a level loads.
	/// </summary>
	bool panelActive = false;
	public GameObject panelRoot = null;
	public UISprite arrow = null;
	public SpriteText txtRestockTimer = null;
	
	public SpriteText txtRacksSearched = null;
	public SpriteText txtUniqueItemsBought = null;
	
	public Transform offPosition = null;
	public Transform onPosition = null;
	
	Vector3 mTargetPos = Vector3.zero;
	/// <summary>
	/// Multiplied by the frame time to give the fraction of the remaining distance covered each
	/// frame.
	/// </summary>
	float animationSpeed = 3.0f;
	
	public string restockConfirmedSoundString = null;
	public string negativeString = null;
	
	// ===========================================================
	
	void OnAboutToLoadLevel()
	{
		if(panelActive)
		{
			// Close the panel
			OnClickArrow();
		}
	}
	
	// ===========================================================
	
    // Update is called once per frame
    void Update () 
	{
		if(panelActive)
		{
			UpdateRestockTimer();
			
			Store store = Store.Instance;
			
			if(store)
			{
				if(txtRacksSearched)
				{
					// Shown as searched over total; for example, 3 of 8 racks reads 3/8.
					txtRacksSearched.Text = string.Format("{0}/{1}", store.NumberOfRacksSearched, store.NumberOfRacks);
				}
				
				if(txtUniqueItemsBought)
				{
					txtUniqueItemsBought.Text = string.Format("{0}/{1}", store.PreferredItemsBoughtCount(), store.UniqueItems);
				}
			}
		}
		
		if(panelRoot != null && onPosition != null && offPosition != null)
		{
			mTargetPos = panelActive ? onPosition.localPosition : offPosition.localPosition;
			
			// Runs whether the panel is open or closed. Each frame it covers deltaTime × 3 of the
			// remaining gap, clamped to 1, so the panel slows near the target. Example: at 30 fps
			// the fraction is 0.1, so a 100-unit gap shrinks to 90, then 81.
			panelRoot.transform.localPosition = 
				Vector3.Lerp(panelRoot.transform.localPosition, 
								 mTargetPos, 
								 Mathf.Clamp01(Time.deltaTime * animationSpeed));
		}
	}
	
	void UpdateRestockTimer()
	{
		// Fills in the restock timer
		if(txtRestockTimer && Store.Instance)
		{
			txtRestockTimer.Text = Store.Instance.GetRestockTimerText();
		}
	}
	
	// ===========================================================
	
	public void Hide(bool tf)
	{
		if( panelRoot )
		{
			// Hide(true) deactivates the panel tree and Hide(false) reactivates it. panelActive
			// and the slide target are left unchanged.
			panelRoot.SetActiveRecursively(!tf);
		}
	}
	
	public void OnClickArrow()
	{
		panelActive = !panelActive;
		arrow.flipX = !arrow.flipX;
	}
	
	void OnClickRestock()
	{
		if(Store.Instance)
		{
			// The negative sound is used unless the player holds at least restockPrice diamonds;
			// an exact match counts as enough.
			string soundOnClick = negativeString;
			if (Store.Instance.restockPrice <= PlayerStats.Instance.diamonds)
			{
				soundOnClick = restockConfirmedSoundString;
			}
			
			// The confirm button targets this component with OnClickRestockStore named as a
			// string, so renaming that method breaks the confirm button.
			WarningPopUp.Show(
				LocalizationText.GetText("SHOPPING_RESTOCK_DESCRIPTION"),
				LocalizationText.GetText("SHOPPING_RESTOCK_TITLE"),
				LocalizationText.GetText("GLOBAL_NOTNOW"), 
				LocalizationText.GetText("SHOPPING_RESTOCK_OPTION_OK"),
				null, 
				WarningPopUp.IconType.Diamonds,
				false,
				this,
				null,
				"OnClickRestockStore",
				
				null,
				null,
				-1,
	
				UIButtonColor.ColorType.Purple,
				UIButtonColor.ColorType.Blue,
				UIButtonColor.ColorType.Blue,
				Store.Instance.restockPrice,
				Consumable.CostType.Diamonds,
				Store.Instance.GetRestockTimer(), 
				true,
				true,
				true,
				null,
				soundOnClick,
				null);
		}
	}
	
	public void OnClickRestockStore()
	{
		PlayerStats ps = PlayerStats.Instance;
		Store store = Store.Instance;
		
		if(ps != null && store != null)
		{
			// When SpendDiamonds reports failure, the method returns and the store is not
			// restocked.
			if(ps.SpendDiamonds(store.restockPrice) == false)
			{
				return;
			}
			
			store.RestockStore(true, store.restockPrice);
		}
	}

    public void OnClickRack()
    {
        RacksSearchedPopUpUI racksSearchedPopup = RacksSearchedPopUpUI.Instance;
        Store store = Store.Instance;

        if (racksSearchedPopup && store != null)
		{
			if (store.NumberOfRacksSearched == store.NumberOfRacks)
			{
				racksSearchedPopup.DisplayAllRacksSearched(-1, false);
			}
			else
			{
				// The first argument is twice the rack count; for example, 5 racks with 2 searched
				// passes 10, 2, 5.
				racksSearchedPopup.DisplayRacksSearching(store.NumberOfRacks * 2, store.NumberOfRacksSearched, store.NumberOfRacks);
			}
		}
	}
	
	public void OnClickStoreTag()
	{
		if( Store.Instance )
		{
			Store.arrivedFromStoreInfo = true;
			Store.Instance.LoadStoreCollection();
		}
	}
}
