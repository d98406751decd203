/*
 * Sets a warning message on a sliding dressup window based on what the player is wearing. Start
 * caches the player's Clothing component and this object's UISlidingWindow. Update calls
 * UpdateMessage once each time the window reaches Opened and clears the flag when it reaches
 * Closed, so the text refreshes once per opening. UpdateMessage sorts the equipped items into top,
 * bottom, shoes and jacket flags and picks one localized warning from them, using a
 * picture-specific key when WarningForPictures is set. A locked-item warning can then replace that
 * text.
 */
using System.Collections.Generic;
using UnityEngine;
public class DressupWarningMessageController : MonoBehaviour
{
    public SpriteText warningTxt;
    public bool WarningForPictures;

    private Clothing mClothing;
    private bool hasTop;
    private bool hasBottom;
    private bool hasShoes;
    //flag to list whether the top item is a jacket
    private bool topIsJacket;

    /// <summary>
    /// Set after a message is written, so Update does not rebuild it every frame while the window
    /// stays open. It is reset when the window closes.
    /// </summary>
    private bool msgUpdated;

    /// <summary>
    /// Static, so it holds the window of whichever instance ran Start last, and every instance's
    /// Update reads that shared reference.
    /// </summary>
    public static UISlidingWindow window;

    void Start()
    {
        if (Player.Instance)
        {
            mClothing = Player.Instance.gameObject.GetComponentInChildren<Clothing>();
        }
        window = gameObject.GetComponent<UISlidingWindow>();
    }

    void Update()
    {
        if (window)
        {
            // just showing, lets update the message
            if (!msgUpdated && window.currentState == UISlidingWindow.State.Opened)
            {
                UpdateMessage();
            }

            // hiding, now we can update
            if (msgUpdated && window.currentState == UISlidingWindow.State.Closed)
            {
                msgUpdated = false;
            }
        }

    }




    void UpdateMessage()
    {
        if (Player.Instance && PlayerStats.Instance)
        {

            // The flags are reset only when both player and stats exist. Otherwise the values from
            // the previous call are reused for the choice below.
            hasTop = false;
            hasBottom = false;
            hasShoes = false;
            topIsJacket = false;
        
            // Equipped item ids are read into a fresh list, and each id is then resolved through
            // the item database.
            List<int> itemIds = new List<int>();
            if (mClothing)
            {
                mClothing.GetEquippedItems(itemIds);
            }
            
            List<Item> itemLs = new List<Item>();
        
            foreach (int id in itemIds)
            {
                Item item = Database.Instance.GetItem(id);
                itemLs.Add(item);

            }

            foreach (Item item in itemLs)
            {
                if (item.group == Item.Group.Top)
                {
                    // A jacket sets topIsJacket rather than hasTop, so the jacket-without-top case
                    // can be told apart from a real top.
                    if (item.slot == Limbs.Slot.Jacket)
                    {
                        topIsJacket = true;

                    }
                    else
                    {
                        hasTop = true;
                    }
                }
                else if (item.group == Item.Group.Bottom)
                {
                    hasBottom = true;
                }
                else if (item.group == Item.Group.Dress)
                {
                    // A dress counts as both a top and a bottom.
                    hasTop = true;
                    hasBottom = true;
                }
                else if (item.group == Item.Group.Shoes)
                {
                    hasShoes = true;
                }



            }
        }



        // This case is checked first: a jacket with bottom and shoes but no other top. Otherwise
        // the chain continues, so for example jacket plus shoes falls into the shoes-only branch.
        if (!hasTop && topIsJacket && hasBottom && hasShoes)
        {
            
            if (WarningForPictures)    
            {
                warningTxt.Text = LocalizationText.GetText("EVO_UPDATE1_DRESSUP_WARNING_JACKET_NO_TOP");
                
            }
            else
            {
                warningTxt.Text = LocalizationText.GetText("DRESSUP_WARNING_JACKET_NO_TOP");
            }

        }

        else if (!hasTop && !hasBottom && !hasShoes)
        {
            
            if (WarningForPictures)    
            {
                warningTxt.Text = LocalizationText.GetText("EVO_UPDATE1_DRESSUP_WARNING_TEXT1");
                
            }
            else
            {
                warningTxt.Text = LocalizationText.GetText("DRESSUP_WARNING_TEXT1");
            }

        }
        //if only shoes
        else if (!hasTop && !hasBottom && hasShoes)
        {

            if (WarningForPictures)
            {
                warningTxt.Text = LocalizationText.GetText("EVO_UPDATE1_DRESSUP_WARNING_TEXT2");
            }
            else
            {
                warningTxt.Text = LocalizationText.GetText("DRESSUP_WARNING_TEXT2");
            }
        }
        //if only bottom
        else if (!hasTop && hasBottom && !hasShoes)
        {

            if (WarningForPictures)
            {
                warningTxt.Text = LocalizationText.GetText("EVO_UPDATE1_DRESSUP_WARNING_TEXT3");
            }
            else
            {
                warningTxt.Text = LocalizationText.GetText("DRESSUP_WARNING_TEXT3");
            }
        }
        //if no top
        else if (!hasTop && hasBottom && hasShoes)
        {

            if (WarningForPictures)
            {
                warningTxt.Text = LocalizationText.GetText("EVO_UPDATE1_DRESSUP_WARNING_TEXT4");
            }
            else
            {
                warningTxt.Text = LocalizationText.GetText("DRESSUP_WARNING_TEXT4");
            }
        }
        //if only top
        else if (hasTop && !hasBottom && !hasShoes)
        {

            if (WarningForPictures)
            {
                warningTxt.Text = LocalizationText.GetText("EVO_UPDATE1_DRESSUP_WARNING_TEXT5");
            }
            else
            {
                warningTxt.Text = LocalizationText.GetText("DRESSUP_WARNING_TEXT5");
            }
        }
        //if no bottom
        else if (hasTop && !hasBottom && hasShoes)
        {

            if (WarningForPictures)
            {
                warningTxt.Text = LocalizationText.GetText("EVO_UPDATE1_DRESSUP_WARNING_TEXT6");
            }
            else
            {
                warningTxt.Text = LocalizationText.GetText("DRESSUP_WARNING_TEXT6");
            }
        }
        //if no shoes
        else if (hasTop && hasBottom && !hasShoes)
        {

            // When top, bottom and shoes are all present, no branch matches and the label keeps
            // whatever text it already had.
            if (WarningForPictures)
            {
                warningTxt.Text = LocalizationText.GetText("EVO_UPDATE1_DRESSUP_WARNING_TEXT7");
            }
            else
            {
                warningTxt.Text = LocalizationText.GetText("DRESSUP_WARNING_TEXT7");
            }
        }


        // This check runs after the outfit branches, so the locked-item text overrides any of
        // them.
        var playerClothes = PlayerClothes.Instance;
        if (playerClothes != null && playerClothes.isWearingLockedItem)
        {
            warningTxt.Text = LocalizationText.GetText("EXTRA_TEXT_043");
        }

        msgUpdated = true;
    }
}
