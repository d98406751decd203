/*
 * Fills one premium-store row from a Consumable: Awake looks up the child widgets once, and
 * SetupItem writes the title, icons, amount, price with its currency icon, and the sale and bonus
 * decorations. HideAll and ShowAll switch the row's visibility. ShowAll calls SetupItem again for
 * the stored item, so icons and decorations that depend on the item come back in the right state.
 * SetupItem also writes a computed rebate back onto the item and raises static promo flags on
 * PremiumStoreScript. Every method relies on the private fields filled in Awake.
 */
using UnityEngine;

public class PremiumStoreItem : MonoBehaviour
{
    /// <summary>
    /// These inspector-assigned sale and bonus widgets are optional: SetupItem tests most of them
    /// before use and leaves unassigned ones alone, and it uses saleStampText only when saleStamp
    /// is assigned.
    /// </summary>
    public SpriteText beforeCostText;
    public SpriteText rebateCostText;
    public GameObject saleStamp;
    public SpriteText saleStampText;
    public UIWidget saleSlash;
    public UIWidget coinSaleIcon;
    public UIWidget diamondSaleIcon;
    public SpriteText percentFreeText;
    public UIPositionOffset priceTextSaleOffset;
    public GameObject percentAddedBackground;
    public SpriteText percentAdded;
    public SpriteText beforeAmountText;
    public UIWidget amountSlash;

    #region privateMembers
    private GameObject buyBtnObject;
    private UIBorderedSprite buyBtn;
    private GameObject buyPressedBtnObject;
    private UIBorderedSprite buyPressedBtn;
    #region title and description
    private GameObject itemDescriptionObject;
    private SpriteText itemDescription;
    private GameObject itemPriceObject;
    private SpriteText itemPrice;
    private GameObject itemTitleObject;
    /// <summary>
    /// Captured once in Awake so SetupItem can place the title relative to a fixed origin each
    /// time, instead of adding offsets on top of earlier ones when the row is reused.
    /// </summary>
    private Vector3 initialItemTitlePos;
    private SpriteText itemTitle;
    #endregion
    private GameObject coinIconObject;
    private UISprite coinIcon;
    private GameObject diamondIconObject;
    private UISprite diamondIcon;
    private GameObject iconObject;
    private UISprite icon;
    private GameObject secondaryIconObject;
    private UISprite secondaryIcon;
    private Consumable m_item;
    private UIBorderedSprite itemBackground;
    #endregion
	#region publicMembers
        public PremiumStoreScript storeScript;
        /// <summary>
        /// Set by SetupItem and read back by ShowAll, which rebuilds the row from it.
        /// </summary>
        public Consumable item
        {
            set
            {
                m_item = value;
            }
            get
            {
                return m_item;
            }
        }
	#endregion

	#region monoBehaviorMethods
		void Awake ()
		{
            // Each child must exist under exactly these names, because the result of every Find is
            // dereferenced at once.
            buyBtnObject = transform.Find("PSBuyButton").gameObject;
            buyBtn = (UIBorderedSprite)buyBtnObject.GetComponent("UIBorderedSprite");
            buyPressedBtnObject = transform.Find("PSBuyButton - Pressed").gameObject;
            buyPressedBtn = (UIBorderedSprite)buyPressedBtnObject.GetComponent("UIBorderedSprite");
            itemDescriptionObject = transform.Find("PSItemDescription").gameObject;
            itemDescription = (SpriteText)itemDescriptionObject.GetComponent("SpriteText");
            itemPriceObject = transform.Find("PSItemPrice").gameObject;
            itemPrice = (SpriteText)itemPriceObject.GetComponent("SpriteText");
            itemTitleObject = transform.Find("PSItemTitle").gameObject;
            itemTitle = (SpriteText)itemTitleObject.GetComponent("SpriteText");
            if(itemTitleObject)
                initialItemTitlePos = itemTitleObject.transform.localPosition;
            coinIconObject = transform.Find("PSItemCoinIcon").gameObject;
            coinIcon = (UISprite)coinIconObject.GetComponent("UISprite");
            diamondIconObject = transform.Find("PSItemDiamondIcon").gameObject;
            diamondIcon = (UISprite)diamondIconObject.GetComponent("UISprite");
            iconObject = transform.Find("PSItemIcon").gameObject;
            icon = (UISprite)iconObject.GetComponent("UISprite");
            secondaryIconObject = transform.Find("PSItemSecondaryIcon").gameObject;
            secondaryIcon = (UISprite)secondaryIconObject.GetComponent("UISprite");
            // The background sprite sits on this object itself, not on a child.
            itemBackground = (UIBorderedSprite)GetComponent("UIBorderedSprite");
		}

		void Update ()
		{
		}
	#endregion

	#region publicMethods
        /// <summary>
        /// Besides hiding the sprites and text, this turns off the buy button's collider so a
        /// hidden row cannot be pressed. The sale stamp, slashes and bonus texts are left
        /// untouched.
        /// </summary>
        public void HideAll()
        {
            if(buyBtn != null)
                buyBtn.enabled = false;
            if(buyBtnObject != null)
                buyBtnObject.collider.enabled = false;
            if(buyPressedBtn != null)
                buyPressedBtn.enabled = false;
            if(itemDescriptionObject != null)
                itemDescription.renderer.enabled = false;
            if(itemPriceObject != null)
                itemPriceObject.renderer.enabled = false;
            if(itemTitleObject != null)
                itemTitleObject.renderer.enabled = false;
            if(coinIcon != null)
                coinIcon.enabled = false;
            if(diamondIcon != null)
                diamondIcon.enabled = false;
            if(secondaryIcon != null)
                secondaryIcon.enabled = false;
            if(icon != null)
                icon.enabled = false;
            if(itemBackground != null)
                itemBackground.enabled = false;
        }
        /// <summary>
        /// The coin, diamond and secondary icons are not switched on here, because whether they
        /// show depends on the item; SetupItem sets them. If no item has been assigned yet, they
        /// stay hidden.
        /// </summary>
        public void ShowAll()
        {
            if(buyBtn != null)
                buyBtn.enabled = true;
            if(buyBtnObject != null)
                buyBtnObject.collider.enabled = true;
            if(buyPressedBtn != null)
                buyPressedBtn.enabled = true;
            if(itemDescriptionObject != null)
                itemDescription.renderer.enabled = true;
            if(itemPriceObject != null)
                itemPriceObject.renderer.enabled = true;
            if(itemTitleObject != null)
                itemTitleObject.renderer.enabled = true;
            if(itemBackground != null)
                itemBackground.enabled = true;
            if(icon != null)
                icon.enabled = true;
            if(m_item != null)
            {
                SetupItem(m_item);
            }
        }

        /// <summary>
        /// Requires a non-null item and a completed Awake. Widgets that depend on the item are set
        /// explicitly on both branches, so a row can be reused for a different item.
        /// </summary>
        public void SetupItem(Consumable item)
        {
            this.item = item;

            // Picks the title from the store product's promoType if it is non-empty, then from the
            // product's title. Without a product, it uses the localized consumableName.
            if(item.IAPProduct != null)
            {
                if(item.IAPProduct.promoType.Length > 0)
                {
                    itemTitle.Text = item.IAPProduct.promoType;
                }
                else
                {
                    itemTitle.Text = item.IAPProduct.title;
                }
               
            }
            else
            {
                itemTitle.Text = LocalizationText.GetText( item.consumableName ) ;
            }
            // The sprite, scale and rotation are copied from the item's own icon, so the row
            // matches that template.
            if(item.icon != null)
            {
                icon.enabled = true;
                icon.CopySprite(item.icon);
                icon.transform.localScale = item.icon.transform.localScale;
                icon.transform.localRotation = item.icon.transform.localRotation;
            }
			else
			{
				icon.enabled = false;
			}
            if(item.secondIcon != null)
            {
                secondaryIcon.CopySprite(item.secondIcon);
                secondaryIcon.transform.localScale = item.secondIcon.transform.localScale;
                secondaryIcon.transform.localRotation = item.secondIcon.transform.localRotation;
                // Moves the title right by the secondary icon's x scale. For example, an initial x
                // of 0.1 and a scale of 0.05 place the title at 0.15. The else branch resets the
                // title to its origin.
                itemTitleObject.transform.localPosition = initialItemTitlePos + new Vector3(secondaryIcon.transform.localScale.x, 0f, 0f);
                secondaryIcon.enabled = true;
            }
            else
            {
                secondaryIcon.enabled = false;
                itemTitleObject.transform.localPosition = initialItemTitlePos;
            }
            // When the amount is not shown, only the renderer is turned off and the old text
            // remains. ShowAll turns this renderer on before calling SetupItem, which turns it off
            // again here.
            if(item.showAmount)
            {
                itemDescription.Text = LocalizationText.GetFormattedNumber( item.amount, false, false ) ;
            }
            else if(itemDescriptionObject != null)
            {
                itemDescription.renderer.enabled = false;
            }

            // Cash prices use the product's localized price string when there is a store product,
            // and otherwise a number formatted with both flags true. Coin cost shows the coin
            // icons, and any other cost type shows the diamond icons.
            if(item.costType == Consumable.CostType.Cash)
            {
                if(item.IAPProduct == null)
                    itemPrice.Text = LocalizationText.GetFormattedNumber( item.GetPrice(), true, true );
                else
                    itemPrice.Text = StoreFrameworkWrapper.getLocalizedPriceForProdictID(item.IAPProduct.localizedPrice);
                
                diamondIcon.enabled = false;
                coinIcon.enabled = false;
                if (diamondSaleIcon)
                    diamondSaleIcon.enabled = false;
                if (coinSaleIcon)
                    coinSaleIcon.enabled = false;
            }
            else if (item.costType == Consumable.CostType.Coins)
            {
                itemPrice.Text = LocalizationText.GetFormattedNumber( item.GetPrice(), false, false ) ;
                diamondIcon.enabled = false;
                coinIcon.enabled = true;
                if (diamondSaleIcon)
                    diamondSaleIcon.enabled = false;
                if (coinSaleIcon)
                    coinSaleIcon.enabled = true;
            }
            else
            {
                itemPrice.Text = LocalizationText.GetFormattedNumber( item.GetPrice(), false, false ) ;
                diamondIcon.enabled = true;
                if (diamondSaleIcon)
                    diamondSaleIcon.enabled = true;
                if (coinSaleIcon)
                    coinSaleIcon.enabled = false;
                coinIcon.enabled = false;
            }

            // onSale means the current price is below beforePrice. The amount comparison counts
            // only when oldAmount is non-zero and the amount has grown.
            bool onSale = item.GetPrice() < item.beforePrice;
            bool showAmount = false;
            if (item.oldAmount != 0 && item.amount > item.oldAmount)
                showAmount = true;

            // Percentage off, truncated toward zero by the int cast: a price-to-before ratio of
            // 0.8 gives (1 - 0.8) * 100 = 20. If the prices are equal, the rebate keeps its
            // earlier value. A higher price gives a negative rebate, but the stamp that displays
            // it is shown only on sale.
            if (item.beforePrice != item.GetPrice())
                item.rebate = (int)((1.0f - (item.GetPrice() / item.beforePrice)) * 100);
            // The old price is always written but hidden unless on sale. Its x position depends on
            // whether the cost is cash, and its z position is kept.
            if (beforeCostText)
			{
                beforeCostText.Hide(!onSale);
                bool isCash = item.costType == Consumable.CostType.Cash;
                if (item.IAPProduct != null)
                {
                    beforeCostText.Text = StoreFrameworkWrapper.getLocalizedPrice(item.beforePrice);
                }
                else
                {
                    beforeCostText.Text = LocalizationText.GetFormattedNumber(item.beforePrice, isCash, isCash);
                }
                if (isCash == true)
                {
                    beforeCostText.transform.localPosition = new Vector3(0f, 0.01996f, beforeCostText.transform.localPosition.z);
                }
                else
                {
                    beforeCostText.transform.localPosition = new Vector3(0.12229f, 0.01996f, beforeCostText.transform.localPosition.z);
                }
			}
            
            // These widgets are shown or hidden through alpha rather than by enabling them.
            if(saleSlash)
                saleSlash.color.a = onSale ? 1 : 0;
            if(amountSlash)
                amountSlash.color.a = showAmount ? 1 : 0;
            if(diamondSaleIcon)
                diamondSaleIcon.color.a = onSale ? 1 : 0;
            if(coinSaleIcon)
                coinSaleIcon.color.a = onSale ? 1 : 0;
			
            // The stamp reads "-20%" for the example above. The static promo flags are only ever
            // set to true here, never cleared.
            if(onSale)
            {
                if(saleStamp)
                {
                    saleStampText.Text = "-" + item.rebate + "%";
                    saleStamp.SetActiveRecursively(true);
                }
                if(item.type == Consumable.Type.Diamonds)
                    PremiumStoreScript.isPromoDiamonds_Active = true;
                else if(item.type == Consumable.Type.Coins)
                    PremiumStoreScript.isPromoCoins_Active = true;
            }
            else
            {
                if(saleStamp)
                {
                    saleStamp.SetActiveRecursively(false);
                    saleStampText.Text = string.Empty;
                }
            }
            if (priceTextSaleOffset)
                priceTextSaleOffset.Set(onSale);
            // The localized "more" text with percentMore appears only when the matching static
            // sale flag on PremiumStoreScript is off and percentMore is positive. Item types other
            // than diamonds and coins get an empty string.
            if(percentFreeText)
            {
                if(item.type == Consumable.Type.Diamonds)
                {
                    if(!(PremiumStoreScript.iapDiamondSaleOn))
                    {
                        percentFreeText.Text = item.percentMore > 0 ? string.Format(LocalizationText.GetText("EVO_UPDATE1_EXTRA_TEXT_MORE"), item.percentMore) : string.Empty ;
                    }
                    else
                    {
                        percentFreeText.Text = string.Empty;
                    }
                }
                else if(item.type == Consumable.Type.Coins)
                {
                    if(!(PremiumStoreScript.iapCoinSaleOn))
                    {
                        percentFreeText.Text = item.percentMore > 0 ? string.Format(LocalizationText.GetText("EVO_UPDATE1_EXTRA_TEXT_MORE"), item.percentMore) : string.Empty ;
                    }
                    else
                    {
                        percentFreeText.Text = string.Empty ;
                    }
                }
                else
                {
                    percentFreeText.Text = string.Empty;
                }
            }

            // The background and the "+N%" label follow showAmount together. The label stays empty
            // when amountFree is not positive.
            if (percentAdded)
            {
                if (percentAddedBackground)
                    percentAddedBackground.SetActiveRecursively(showAmount);
                percentAdded.Hide(!showAmount);
                if (showAmount)
                    percentAdded.Text = item.amountFree > 0 ? ("+" + item.amountFree.ToString() + "%") : string.Empty;
            }

            // With oldAmount 100 and amount 120, this shows "100" and the amount slash above
            // becomes visible.
            if (beforeAmountText)
            {
                beforeAmountText.Hide(!showAmount);
                if (showAmount)
                    beforeAmountText.Text = item.oldAmount.ToString();
            }
        }

	#endregion
}
