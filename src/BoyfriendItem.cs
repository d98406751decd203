/*
 * One purchasable boyfriend job tile. SetData, called by the row, stores the job, works out a
 * diamond cost lowered by player level, toggles the locked or unlocked look and picks a category
 * icon from the sprite sheet. Clicking unlock opens a confirmation popup that names BuyBoyfriend
 * as its callback; that method spends the diamonds, logs tracking events and has BFManager create
 * the boyfriend.
 */
using UnityEngine;


public class BoyfriendItem : MonoBehaviour 
{
	public GameObject lockedRoot;
	public GameObject unlockedRoot;
	
	public UISprite iconJob;
	
	public SpriteText txtJobTitle;
	public SpriteText txtCost;
	/// <summary>
	/// Public, but overwritten by SetData with the discounted price; that same value is shown,
	/// charged and tracked.
	/// </summary>
	public int boyfriendCost;
	
	private BFManager.Job mJob;
	
	/// <summary>
	/// The discount is one diamond per player level with a floor of 1: cost 10 at level 4 gives 6,
	/// and at level 12 gives 1. Without PlayerStats the raw cost is kept.
	/// </summary>
	public void SetData(BFManager.Job job, BFManager.JobCategory category, bool locked, int cost)
	{
		mJob = job;
		boyfriendCost = cost;
		PlayerStats ps = PlayerStats.Instance;
		
		if( ps != null )
		{
			boyfriendCost -= ps.level;
			boyfriendCost = Mathf.Max( boyfriendCost, 1 );
		}
			
		if (txtCost)
		{
			txtCost.Text = boyfriendCost.ToString();
		}
		
		if (locked)
		{
			DisplayIcon(lockedRoot, true);
			DisplayIcon(unlockedRoot, false);
		}
		else
		{
			DisplayIcon(lockedRoot, false);
			DisplayIcon(unlockedRoot, true);
		}
		
		if (txtJobTitle)
		{
			txtJobTitle.Text = BFManager.GetBFJobAsString(job, false);
		}
		
		if (iconJob != null)
		{
			switch (category)
			{
			// Each case sets a sprite-sheet rect and a rotation; a category not listed keeps the
			// previous rect and rotation.
			case BFManager.JobCategory.Fashion:
				iconJob.textureRect = new Rect(1174, 622, 50, 120);
				iconJob.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 270));
				break;
			
			case BFManager.JobCategory.Cars:
				iconJob.textureRect = new Rect(1354, 262, 95, 95);
				iconJob.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
				break;
			
			case BFManager.JobCategory.Food:
				iconJob.textureRect = new Rect(1165, 0, 80, 108);
				iconJob.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
				break;
			
			case BFManager.JobCategory.Games:
				iconJob.textureRect = new Rect(935, 416, 94, 86);
				iconJob.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 270));
				break;
						
			case BFManager.JobCategory.Media:
				iconJob.textureRect = new Rect(1284, 800, 86, 118);
				iconJob.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 270));
				break;
			
			case BFManager.JobCategory.Movies:
				iconJob.textureRect = new Rect(1063, 928, 109, 96);
				iconJob.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 270));
				break;
			
			case BFManager.JobCategory.Music:
				iconJob.textureRect = new Rect(1077, 502, 116, 121);
				iconJob.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
				break;
			
			case BFManager.JobCategory.Sports:
				iconJob.textureRect = new Rect(1527, 251, 80, 92);
				iconJob.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 270));
				break;
			}
			
			// The scale follows the rect size: Fashion's 50 by 120 rect gives about 16.95 by
			// 40.68.
			iconJob.gameObject.transform.localScale = new Vector3(iconJob.textureRect.width/2.95f, iconJob.textureRect.height/2.95f, 0);
		}
	}
	
	/// <summary>
	/// Toggles components rather than objects: widgets, SpriteText renderers and colliders,
	/// including those on inactive children; the objects themselves stay active.
	/// </summary>
	void DisplayIcon(GameObject icon, bool show)
	{
		if (icon != null)
		{
			UIWidget[] widgetList = icon.GetComponentsInChildren<UIWidget>(true);
			if (widgetList != null)
			{
				foreach (UIWidget item in widgetList)
				{
					item.enabled = show;
				}
			}
			
			SpriteText[] spriteList = icon.GetComponentsInChildren<SpriteText>(true);
			if (spriteList != null)
			{
				foreach (SpriteText item in spriteList)
				{
					Renderer renderer = item.gameObject.GetComponent<Renderer>();
					if (renderer != null)
					{
						renderer.enabled = show;
					}
				}
			}			
			
			BoxCollider[] colliderList = icon.GetComponentsInChildren<BoxCollider>(true);
			foreach (BoxCollider item in colliderList)
			{
				item.enabled = show;
			}
		}
	}
	
	void OnClickUnlock()
	{
		string bfJob = BFManager.GetBFJobAsString(mJob, false);
		string unlockMessage = LocalizationText.GetText("EXTRA_TEXT_167");
		// Only an uppercase A, E, I, O or U as the first character selects the alternate template;
		// lowercase vowels and other letters keep the default.
		if (!string.IsNullOrEmpty(bfJob))
		{
			char firstLetter = bfJob[0];
			switch (firstLetter)
			{
			case 'A':
			case 'E':
			case 'I':
			case 'O':
			case 'U':
				unlockMessage = LocalizationText.GetText("EXTRA_TEXT_168");
				break;
			}
		}
		
		// The job name fills placeholder {0} of whichever template was chosen.
		unlockMessage = string.Format(unlockMessage, BFManager.GetBFJobAsString(mJob, false));
		
		// The cost shown is the discounted boyfriendCost, labelled as diamonds, and this component
		// together with the method name BuyBoyfriend is passed as the callback target.
		WarningPopUp.Show(unlockMessage, LocalizationText.GetText("EXTRA_TEXT_016"), LocalizationText.GetText("GLOBAL_NO"), 
			LocalizationText.GetText("GLOBAL_YES"), null, MessageBox.IconType.None, 
			false, this, null, "BuyBoyfriend", null, null, -1, 
			UIButtonColor.ColorType.Purple, UIButtonColor.ColorType.Blue, UIButtonColor.ColorType.Blue, 
			boyfriendCost, Consumable.CostType.Diamonds, null, true, false, false, "sfx_menu_back", null, null);
	}
	
	void BuyBoyfriend()
	{
		PlayerStats ps = PlayerStats.Instance;
		// Returns with nothing changed when the spend fails; with no PlayerStats instance the
		// spend is skipped and the purchase still goes ahead.
		if(ps && !ps.SpendDiamonds(boyfriendCost)){return;}		
		
		PlaySound("sfx_menu_premium_purchase");
		
		BFManager bfManager = BFManager.Instance;
		if (bfManager != null)
		{
			// The break-up event reads the current boyfriend's date time and manliness, so it has
			// to run before CreateBoyfriend replaces him; the purchase event afterwards reads the
			// new boyfriend's values.
			if (bfManager.GetRelationshipStatus())
			{
				FashionistaEventTracker.Instance.RegisterEvent("Broke up with Boyfriend", new object[]{1, bfManager.GetDateTimeInSeconds(), bfManager.GetManliness()});
			}
			bfManager.CreateBoyfriend(mJob);
			
			//gs tracking side effect
			FashionistaEventTracker.Instance.RegisterEvent("Buy Boyfriend with Diamonds", new object[]{(int)bfManager.GetBFJobType(), bfManager.GetManliness(), boyfriendCost});
			
		}
	}
	
	public void PlaySound(string sound)
	{
		if ( GlobalAudioListener.instance != null )
		{
			GlobalAudioListener.instance.Play( sound, 1.0f );
		}
	}
}
