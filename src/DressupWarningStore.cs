/*
 * Shows a dressup warning about bought clothes and remembers that it is showing. Opening sets the
 * flag, sends OnState Opened to this object's components and sets the main text. The back button
 * clears the flag, reloads the fitting-room tab if the flag was set, then sends OnState Closed.
 */
using UnityEngine;

public class DressupWarningStore : MonoBehaviour
{
    public SpriteText mainText;

    private bool mDressUpWarningWithBoughtClothes = false;

    public void ShowDressupWarningWithBoughtClothes()
    {
        mDressUpWarningWithBoughtClothes = true;
        gameObject.SendMessage("OnState", UISlidingWindow.State.Opened, SendMessageOptions.DontRequireReceiver);
        if (mainText != null)
        {
            mainText.Text = LocalizationText.GetText("EXTRA_TEXT_038");
        }
    }




    void Update()
    {
    
    }



    public bool IsShowing()
    {
        return mDressUpWarningWithBoughtClothes;
    }

    public void OnClickBack()
    {
        Close();
        gameObject.SendMessage("OnState", UISlidingWindow.State.Closed, SendMessageOptions.DontRequireReceiver);

    }

   void Close()
    {
        // Only the first Close after a show reloads the tab; later calls find the flag already
        // false.
        if (mDressUpWarningWithBoughtClothes == true)
        {
            mDressUpWarningWithBoughtClothes = false;
            if (GridOfClothes.Instance)
            {
                GridOfClothes.Instance.LoadTab(UISlidingTab.Tab.FittingRoom);
            }
        }
    }
}
