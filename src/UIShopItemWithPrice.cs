/*
 * Shows one shop item as a button. Start fills the thumbnail, level and price texts from shopItem
 * and hooks the child button up to OnSelected, which equips the item on the player's Clothing.
 * Update hides the renderers every frame while visible is false, finds the player's Clothing once
 * it exists, and shows the "buy" label and selected texture only while selected is true and the
 * item stays equipped.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/Shop Item With Price")]
public class UIShopItemWithPrice : MonoBehaviour
{
	private MeshRenderer mBG;
	private MeshRenderer mThumbnail;
	private UIButton mBtn;
	private Clothing mCloth;
	/// <summary>
	/// Set once Update has found the player's Clothing, so that lookup and the first highlight
	/// happen only once.
	/// </summary>
	private bool mClothExist = false;
	/// <summary>
	/// True when the item's cost is negative; the price text then shows the diamond amount instead.
	/// </summary>
	private bool mDiamondOnly = false;
	
	public Texture seletedItem, unSelectedItem;
	public Item shopItem;
	public bool selected;
	public bool visible = false;
	
	// Use this for initialization
	void Start ()
	{
		mClothExist = false;
		mDiamondOnly = false;
		MeshRenderer[] meshes = this.gameObject.GetComponentsInChildren<MeshRenderer>();	
		SpriteText[] texts = this.gameObject.GetComponentsInChildren<SpriteText>();
		UIButton thumbnailBtn = this.gameObject.GetComponentInChildren<UIButton>();
		UIRadioBtn diamondsOnlyCheckBox = this.gameObject.GetComponentInChildren<UIRadioBtn>();
		
		selected = false;
		
		if(shopItem!= null)
		{
			// A negative cost marks a diamonds-only item and ticks the child radio button.
			if (shopItem.cost < 0)
			{
				diamondsOnlyCheckBox.Value = true;
				mDiamondOnly = true;
			}
			
			// Only the first child renderer named Thumbnail gets the item's thumbnail.
			foreach(MeshRenderer mesh in meshes)
			{
				if(string.Equals(mesh.name,"Thumbnail"))
				{
					DynamicThumbnail.Replace(mesh, shopItem.itemID);
					break;
				}
			}
			
			foreach(SpriteText text in texts)
			{
				if(string.Equals(text.name,"hot"))
				{
					text.Text = shopItem.itemLevel.ToString();
				}
				else if(string.Equals(text.name,"price"))
				{	
					if(mDiamondOnly)
					{
						text.Text = shopItem.diamonds.ToString();	
					}
					else
					{
						text.Text = shopItem.cost.ToString();
					}
				}
			}
			
			// Hides the root and every child renderer, the same as Update does each frame while
			// visible is false.
			if(!visible)
			{
				MeshRenderer[] rootmeshes = this.GetComponents<MeshRenderer>();
				MeshRenderer[] childmeshes = this.GetComponentsInChildren<MeshRenderer>();
				
				foreach(MeshRenderer mesh in rootmeshes)
				{
					mesh.renderer.enabled = false;
				}
				
				foreach(MeshRenderer mesh in childmeshes)
				{
					mesh.renderer.enabled = false;
				}
			}
			
			// Hooks the child button up to call OnSelected on this component.
			thumbnailBtn.scriptWithMethodToInvoke = this;
			thumbnailBtn.methodToInvoke = "OnSelected";
		}
	}
	
	void OnSelected()
	{
		// mCloth stays null until Update finds the player's Clothing, so a click before that
		// looks it up here.
		if(mCloth == null)
		{
			mCloth = (Player.Instance).gameObject.GetComponentInChildren<Clothing>();
			if(mCloth == null)
			{
				return;
			}
		}
		mCloth.Equip(shopItem);
		HighLightBtn();
	}

	// Update is called once per frame
	void Update ()
	{
		if(!visible)
		{
			MeshRenderer[] rootmeshes = this.GetComponents<MeshRenderer>();
			MeshRenderer[] childmeshes = this.GetComponentsInChildren<MeshRenderer>();
			
			foreach(MeshRenderer mesh in rootmeshes)
			{
				mesh.renderer.enabled = false;
			}
			
			foreach(MeshRenderer mesh in childmeshes)
			{
				mesh.renderer.enabled = false;
			}
		}		
		
		// Looks up the player's Clothing every frame until it is found, then highlights the button
		// if the item is already equipped.
		if(!mClothExist && ((Player.Instance).gameObject.GetComponentInChildren<Clothing>() != null))
		{
			mCloth = (Player.Instance).gameObject.GetComponentInChildren<Clothing>();
			HighLightBtn();
			
			mClothExist = true;
		}
		
		// While selected, the buy label is shown. Once the item is no longer equipped, the button
		// goes back to the unselected texture and selected is cleared, which hides the label on
		// the next frame.
		if(selected == true)
		{
			UIButton thumbnailBtn = this.gameObject.GetComponentInChildren<UIButton>();
			SpriteText[] texts = this.gameObject.GetComponentsInChildren<SpriteText>();
			
			foreach(SpriteText text in texts)
			{
				if(string.Equals(text.name,"buy"))
				{
					MeshRenderer mTexts = text.GetComponent<MeshRenderer>();
					mTexts.renderer.enabled = true;
				}
			}
			
			if(mCloth.IsEquipped(shopItem.itemID))
			{
				thumbnailBtn.renderer.material.mainTexture = seletedItem;
			}
			else
			{
				thumbnailBtn.renderer.material.mainTexture = unSelectedItem;
				selected = false;
			}			
		}
		else
		{
			SpriteText[] texts = this.gameObject.GetComponentsInChildren<SpriteText>();
			foreach(SpriteText text in texts)
			{
				if(string.Equals(text.name,"buy"))
				{
					MeshRenderer mTexts = text.GetComponent<MeshRenderer>();
					mTexts.renderer.enabled = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Only ever sets selected, and Update is what clears it. The texture scale and offset are
	/// applied here but are not changed when Update swaps the texture back.
	/// </summary>
	public void HighLightBtn()
	{
		if(mCloth.IsEquipped(shopItem.itemID))
		{
			selected = true;
			UIButton thumbnailBtn = this.gameObject.GetComponentInChildren<UIButton>();
			thumbnailBtn.renderer.material.mainTexture = seletedItem;
			thumbnailBtn.renderer.material.mainTextureScale = new Vector2(2.8f,2.5f);
			thumbnailBtn.renderer.material.mainTextureOffset = new Vector2(0.02f,0.04f);
		}
	}
}
