/*
 * Controls the avatar customization screen. Each frame it turns the scroll view camera off while
 * any menu, popup, warning box or recap window is up, and back on when none is. It locks vertical
 * drag during certain tutorials. It clears the colour filter once the avatar customization tab is
 * left. The filter click handlers keep at most one of the eyes, hair and lips roots active, and
 * mCurrentColourFilter records which one; skin means none.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/Customization Scene Controller")]
public class CustomizationController : MonoBehaviour 
{
    public Camera scrollViewCamera;
	public GameObject scrollView;
    public UISlidingWindow warningMessageBox;
    public GameObject recapWindow;
    public UIDrag drag;

    public GameObject eyesRoot;
    public GameObject hairRoot;
    public GameObject lipsRoot;

    /// <summary>
    /// Null means no filter. Start passes it while still null, which disables all three roots.
    /// </summary>
    private GameObject mCurrentColourFilter = null;

    private void Start()
    {
        EnableColourFilter(mCurrentColourFilter);
    }

    void Update()
    {
        // The camera is left unchanged unless all four of these references are present.
        if (scrollViewCamera != null && PopUpManager.Instance != null && warningMessageBox != null && recapWindow != null)
        {
            bool deactivateNGUI = MenuController.IsAnyMenuActive() || PopUpManager.Instance.Active()
                || warningMessageBox.currentState == warningMessageBox.activeState || recapWindow.active;

            // The active state is only written when it needs to change.
            if (scrollViewCamera.gameObject.active)
            {
                if (deactivateNGUI)
                {
                    scrollViewCamera.gameObject.active = false;
                }
            }
            else
            {
                if (!deactivateNGUI) 
                {
                    scrollViewCamera.gameObject.active = true;
                }
            }
        }

        if (drag != null)
        {
            // && binds tighter than ||, so TutorialManager.Instance is read whenever the
            // PlayerStats test is false. That includes when PlayerStats does not exist.
            if (PlayerStats.Instance && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.AddBattleEvent ||
                TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.FashionWeekRunaway)
            {//disable vertical drag in tutorial
                drag.enabled = false;
            }
            else
            {
                drag.enabled = true;
            }
        }

        // The null test means filters are disabled once on leaving the tab, not every frame.
        if (UISlidingTab.activeTab != UISlidingTab.Tab.AvatarCustomization && mCurrentColourFilter != null)
        {
            DisableAllColourFilters();
            mCurrentColourFilter = null;
        }
    }

    private void OnClickNotDressed()
    {
    }

    private void DisableAllColourFilters()
    {
        if (eyesRoot != null)
        {
            eyesRoot.SetActiveRecursively(false);
        }
        if (hairRoot != null)
        {
            hairRoot.SetActiveRecursively(false);
        }
        if (lipsRoot != null)
        {
            lipsRoot.SetActiveRecursively(false);
        }
    }

    private void EnableColourFilter(GameObject filter)
    {
        // Disabling all roots first means switching from hair to eyes leaves only eyes active.
        DisableAllColourFilters();
        if (filter != null)
        {
            filter.SetActiveRecursively(true);
        }
    }

    private void OnClickEyesFilter()
    {
        // Clicking the filter that is already active does nothing; it does not turn it off.
        if (eyesRoot != mCurrentColourFilter)
        {
            mCurrentColourFilter = eyesRoot;
            EnableColourFilter(mCurrentColourFilter);
        }
    }

    private void OnClickHairFilter()
    {
        if (hairRoot != mCurrentColourFilter)
        {
            mCurrentColourFilter = hairRoot;
            EnableColourFilter(mCurrentColourFilter);
        }
    }

    private void OnClickLipsFilter()
    {
        if (lipsRoot != mCurrentColourFilter)
        {
            mCurrentColourFilter = lipsRoot;
            EnableColourFilter(mCurrentColourFilter);
        }
    }

    private void OnClickSkinFilter()
    {
        mCurrentColourFilter = null;
        DisableAllColourFilters();
    }
}
