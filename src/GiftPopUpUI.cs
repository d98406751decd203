/*
 * Shows a stack of gift notices through PopUpManager, with one popup instance serving every gift.
 * DisplayGift pushes a GiftPopUpData onto mStack and then pushes the popup itself. When the
 * manager calls Show, the top data is peeked and OnShow fills in the title, message, description,
 * and either an icon or a clothing thumbnail. Okay, back and Share (when online) pop the data and
 * remove the popup, so the manager can re-show whatever lies beneath. The instance registers
 * itself on its first Update and hides itself there; CallbacksDelegate, if set, hears destroy,
 * show and click events.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/UI/PopUps/Gift PopUp UI")]
public class GiftPopUpUI : PopUp
{
	#region Singleton
	/// <summary>
	/// Set by the first instance whose Update runs; cleared in OnDestroy only if it still points at
	/// this instance.
	/// </summary>
	private static GiftPopUpUI mInstance = null;
    public static GiftPopUpUI Instance
    {
        get {
            return mInstance;
        }
    }
	#endregion

    public GameObject root;
    public GameObject clothingItem;
    public SpriteText txtTitle;
    public SpriteText txtMessage;
    public SpriteText txtGiftDescription;
    /// <summary>
    /// Matched against IconType by GameObject name in OnShow: the widget whose name equals
    /// popUpData.icon.ToString(), e.g. "Coin", is enabled and every other widget is disabled.
    /// </summary>
    public List<UIWidget> icons;

    /// <summary>
    /// Holder for one queued gift; mStack keeps these with the most recent DisplayGift on top.
    /// </summary>
    public class GiftPopUpData
    {
        public string message;
        public string title;
        public string description;
        public IconType icon;
        public int clothingID;

        public GiftPopUpData(string title, string message, IconType icon, int clothingID, string description)
        {
            this.message = message;
            this.title = title;
            this.description = description;
            this.icon = icon;
            this.clothingID = clothingID;
        }
    }

    /// <summary>
    /// Default callbacks do nothing; subclass it, override only the events needed, and assign it to
    /// CallbacksDelegate.
    /// </summary>
    public class GiftPopUpCallbacksDelegate
    {
        // Event called just before the GameObject is destroyed
        public virtual void OnDestroy()
        {
        }

        // Event called just after the GiftPopUp is shown
        public virtual void OnShow()
        {
        }
        
        // Event called when the user clicks 'Okay'
        public virtual void OnClickOkay()
        {
        }

        // Event called when the user clicks 'Share'
        public virtual void OnClickShare()
        {
        }
    }
    
    /// <summary>
    /// For an icon to appear, its name as text must equal the name of a widget in icons; None
    /// instead shows clothingItem with clothingID.
    /// </summary>
    public enum IconType
    {
        BadHairDay,
        BoyfriendMotivation,
        ConfidenceDrinkMedium,
        ConfidenceDrinkSmall,
        EnergyDrinkMedium,
        EnergyDrinkSmall,
        FashionTip,
        NastyGossip,
        Coin,
        Diamond,
        None,
    };
    
    /// <summary>
    /// Text handed to ShareUI by OnClickShare; set by SetShareText, cleared on Okay and after a
    /// share, and filled from txtMessage when empty.
    /// </summary>
    private string mShareText;
    /// <summary>
    /// Last in, first out: Show displays Peek(), so a newer gift is shown first, and Close pops the
    /// top entry.
    /// </summary>
    private Stack<GiftPopUpData> mStack = new Stack<GiftPopUpData>();

    GiftPopUpCallbacksDelegate m_CallbacksDelegate;
    public GiftPopUpCallbacksDelegate CallbacksDelegate
    {
        get { return m_CallbacksDelegate; }
        set { m_CallbacksDelegate = value; }
    }

    void OnDestroy()
    {
        if (CallbacksDelegate != null)
        {
            CallbacksDelegate.OnDestroy();
        }

        if (mInstance == this)
        {
            mInstance = null;
        }
    }

    /// <summary>
    /// Registration happens on the first Update, so mOriginalTextColour is captured here before any
    /// bonus colour is applied, and the popup stays hidden until DisplayGift pushes it.
    /// </summary>
    void Update()
    {
        if (mInstance == null)
        {
            mInstance = this;
            mOriginalTextColour = txtGiftDescription != null ? txtGiftDescription.color : Color.white;
            Hide();
        }
    }
    
    /// <summary>
    /// PopUpManager.Push calls Show straight away unless it queues the popup, and Show reads
    /// mStack.Peek(), so the data must be on the stack first.
    /// </summary>
    public void DisplayGift(string title, string message, IconType icon, int clothingID, string description)
    {
        mStack.Push(new GiftPopUpData(title, message, icon, clothingID, description));
        Push();
    }

    /// <summary>
    /// Fills the popup for one gift: icons are toggled by name, clothingItem is shown only for
    /// IconType.None with every UIItem under it set to clothingID, and the texts are copied. Null
    /// text fields are skipped.
    /// </summary>
    public void OnShow(GiftPopUpData popUpData)
    {
        if (icons != null)
        {
            foreach (UIWidget icon in icons)
            {
                if (icon != null)
                {
                    // Only components are toggled; the icon objects' active state is left as it
                    // is.
                    EnableRecursive(icon.gameObject, icon.name == popUpData.icon.ToString());
                }
            }
        }

        if(popUpData.icon == IconType.None)
        {
            if(clothingItem)
            {
                clothingItem.SetActiveRecursively(true);
                UIItem[] uiItems = clothingItem.GetComponentsInChildren<UIItem>(true);
                foreach(UIItem uiItem in uiItems)
                {
                    uiItem.itemID = popUpData.clothingID;
                }

                // Manual refresh until after the popup animation has finished
                ItemThumbnail[] itemThumbnails = clothingItem.GetComponentsInChildren<ItemThumbnail>(true);
                foreach(ItemThumbnail itemThumbnail in itemThumbnails)
                {
                    itemThumbnail.manualRefresh = true;
                }
            }
        }
        else
        {
            if(clothingItem)
            {
                clothingItem.SetActiveRecursively(false);
            }
        }

        if(txtTitle)
        {
            txtTitle.Text = popUpData.title;
        }

        if(txtMessage)
        {
            txtMessage.Text = popUpData.message;
        }

        bool showBonusText = false;

        // The description takes the coin bonus colour only for Coin gifts while PlayerStats
        // reports a coin bonus. Otherwise the colour captured at registration is restored, so a
        // reused popup does not keep the previous gift's colour.
        if (popUpData.icon == IconType.Coin && PlayerStats.Instance != null && 
            PlayerStats.Instance.IsAnyCoinBonusActive())
        {
            showBonusText = true;
        }

        if (txtGiftDescription != null)
        {
            if (showBonusText)
            {
                txtGiftDescription.color = UIBonusHelper.COIN_BONUS_COLOUR;
            }
            else
            {
                txtGiftDescription.color = mOriginalTextColour;
            }
            txtGiftDescription.Text = popUpData.description;
        }
        
        if (CallbacksDelegate != null)
        {
            CallbacksDelegate.OnShow();
        }
    }
    
    /// <summary>
    /// Called by PopUpManager whenever this becomes the top entry, including after a popup above it
    /// is removed. With an empty stack, only root is activated and the previous contents remain.
    /// </summary>
    public override void Show()
    {        
        if (root)
        {
            root.SetActiveRecursively(true);
        }
        
        if (mStack.Count > 0)
        {
            GiftPopUpData popUpData = mStack.Peek();
            OnShow(popUpData);
        }
    }

    public override void Hide()
    {
        if (root)
        {
            root.SetActiveRecursively(false);
        }
    }
    
    /// <summary>
    /// Discards the shown gift; Pop must follow so PopUpManager removes this popup and re-shows
    /// what is below.
    /// </summary>
    private void Close()
    {
        if (mStack.Count > 0)
        {
            mStack.Pop();
        }

        // Make sure text color gets reset to default
        if (txtGiftDescription)
        {
            txtGiftDescription.color = mOriginalTextColour;
        }
    }

    public override void OnClickBack() // called when system 'back' key pressed
    {
        OnClickOkay();
    }

    void OnClickOkay()
    {
        mShareText = string.Empty;
        // Close runs before Pop because of how stacked gifts are re-shown. After two DisplayGift
        // calls the manager holds this popup twice, so Pop re-shows this same popup, and Show must
        // then peek the remaining gift rather than the one just dismissed.
        Close();
        Pop();
        
        if (CallbacksDelegate != null)
        {
            CallbacksDelegate.OnClickOkay();
        }
    }

    void OnClickShare()
    {

        // Offline, the gift and popup stay up while the share below is still attempted; online,
        // the popup closes first as Okay does.
        if (Application.internetReachability != NetworkReachability.NotReachable) 
        {
            Close();
            Pop();
        }
        // Falls back to the displayed message when SetShareText supplied nothing.
        if (string.IsNullOrEmpty(mShareText) && txtMessage && !string.IsNullOrEmpty(txtMessage.Text))
        {
            mShareText = txtMessage.Text;
        }

        if (!string.IsNullOrEmpty(mShareText))
        {
            ShareUI shareUI = ShareUI.Instance;
            if(shareUI != null)
            {
                ShareUI.ShareLocations loc = ShareUI.ShareLocations.GotGift;
                // The share location becomes AchievementCompleted when the title equals this one
                // localized string; every other title shares as GotGift.
                if(string.Equals(txtTitle.text, LocalizationText.GetText("EXTRA_TEXT_061")))
                {
                    loc = ShareUI.ShareLocations.AchievementCompleted;
                }
                shareUI.Share(mShareText, Blog.EntryType.Cash.ToString(), null, loc);
            }
            // Cleared after sharing so the next gift does not reuse this text.
            mShareText = null;
        }

        if (CallbacksDelegate != null)
        {
            CallbacksDelegate.OnClickShare();
        }
    }
    
    /// <summary>
    /// The text is a single field, not stored per gift in mStack, so it applies to whichever gift
    /// is shared next.
    /// </summary>
    public void SetShareText(string text)
    {
        mShareText = text;
    }

    /// <summary>
    /// Sets enabled on every UIWidget and MeshRenderer under go, inactive ones included, so an icon
    /// is hidden without deactivating its object.
    /// </summary>
    void EnableRecursive(GameObject go, bool enable)
    {
        UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>(true);
        foreach (UIWidget widget in widgets)
        {
            widget.enabled = enable;
        }

        MeshRenderer[] renderers = go.GetComponentsInChildren<MeshRenderer>(true);
        foreach (MeshRenderer renderer in renderers)
        {
            renderer.enabled = enable;
        }
    }
}
