/*
 * A popup announcing new shop items, created on first use. The first read of Instance loads the
 * GUI/NewItemsInShopPopUp prefab from Resources, names the copy and hides it. ShowPopUp then
 * activates rootObject and sets both texts directly, without pushing through PopUpManager, and
 * OkButton only hides it again.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/NewItemsInShop PopUp")]
public class NewItemsInShopPopUp : PopUp
{
	#region Singleton
	private static NewItemsInShopPopUp sInstance = null;
    public static NewItemsInShopPopUp Instance
    {
        get
        {
            if (sInstance == null)
            {
                // If the prefab cannot be loaded, sInstance stays null and the next access tries
                // again.
                GameObject go = Instantiate(Resources.Load("GUI/NewItemsInShopPopUp")) as GameObject;
                if (go != null)
                {
                    sInstance = go.GetComponent<NewItemsInShopPopUp>();
                    go.name = "NewItemsInShopPopUp";
                    sInstance.Hide();
                }
            }

            return sInstance;
        }
    }
	#endregion
    
    public SpriteText titleText;
    public SpriteText descText;
    public GameObject rootObject;

    public override bool stopBGM
    {
        get
        {
            return true;
        }
    }

    public override void Show()
    {
        rootObject.SetActiveRecursively(true);
    }

    public override void Hide()
    {
        rootObject.SetActiveRecursively(false);
    }

    public void OkButton()
    {
        Hide();
    }

    public static void ShowPopUp(string title, string desc)
    {
        Instance.Show();
        Instance.titleText.Text = title;
        Instance.descText.Text = desc;
    }
}
