using UnityEngine;
 
public class UTPopupWindowClick : MonoBehaviour 
{
    private void OnClick()
    {
        //tell the TutorialManager we're done by calling the Next Stage
        if(TutorialManager.Instance)
        {
            // Advancing is skipped when no TutorialManager instance exists, so a click outside the
            // tutorial does nothing.
            TutorialManager.Instance.ExecuteNextTutorialStage();
        }
    }
}
