/*
 * Tutorial popup whose OK button passes control on to the tutorial flow and then removes the
 * popup.
 */
using UnityEngine;

public class TutorialMessage : MonoBehaviour
{
    public GameObject[] arrows;
    public BoxCollider backgroundCollider;
    public GameObject popOutWindow;
    public GameObject btnOkay;
    public SpriteText txtMessage;
    public GameObject louiseGraphic; //Louise.
    public GameObject pinkOutlineBackground; //For the Tutorial Choice box to set background color
    public GameObject iconsRoot;

    public void OnClickOK()
    {
        // TutorialFirstQuest takes priority. TutorialManager is notified only when it is absent.
        if (TutorialFirstQuest.Instance)
            TutorialFirstQuest.Instance.directToApartment();
        else if (TutorialManager.Instance)
            TutorialManager.Instance.TutorialPopupButtonClicked();

        // Runs after the callback, so the popup still exists while the callback is handled.
        DestroyImmediate(this.gameObject);
    }
}
