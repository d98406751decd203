/*
 * Holds up to two item buttons, top and bottom, in one container row and wires them to a list
 * controller. Initialize stores the controller, asks it for the item controllers under this
 * object, and hands each button the controller, this container and its item. The one-item overload
 * sets up only the top button. OnClearList tells whichever buttons were found to remove
 * themselves.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/Generic Item Container")]
public class GenericItemContainer : MonoBehaviour
{
    GenericItemListController mItemListController;
    GenericItemController mBottomBtn;
    GenericItemController mTopBtn;

    public void OnClearList()
    {
        if (mTopBtn)
        {
            mTopBtn.OnRemoveFromList();
        }

        if (mBottomBtn)
        {
            mBottomBtn.OnRemoveFromList();
        }
    }

    public void Initialize(GenericItemListController itemListController, ItemData topItem, ItemData bottomItem)
    {
        mItemListController = itemListController;
       
        FindButtons();

        if (mTopBtn)
        {
            mTopBtn.Initialize(mItemListController, gameObject, topItem);
         }

        if (mBottomBtn)
        {
            mBottomBtn.Initialize(itemListController, gameObject, bottomItem);
        }
    }

    public void Initialize(GenericItemListController itemListController, ItemData topItem)
    {
        mItemListController = itemListController;

        FindButtons();

        if (mTopBtn)
        {
            mTopBtn.Initialize(mItemListController, gameObject, topItem);
        }
    }

    void FindButtons()
    {
        // Without a controller no lookup happens, and any buttons found earlier are kept.
        if (mItemListController)
        {
            GenericItemController[] buttons = mItemListController.GetItemControllers(gameObject);
            foreach (GenericItemController btn in buttons)
            {
                if (btn != null)
                {
                    // A controller named exactly TopItem becomes the top button. Any other becomes
                    // the bottom one, so when there are several others the last one wins.
                    if (string.Compare(btn.name, "TopItem") == 0)
                    {
                        mTopBtn = btn;
                    }
                    else
                    {
                        mBottomBtn = btn;
                    }
                }
            }
        }

    }
}
