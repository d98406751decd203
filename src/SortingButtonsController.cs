/*
 * Keeps three sorting buttons in step with whichever sliding tab is active. Update polls
 * UISlidingTab.activeTab every frame and calls SetMode only when it differs from the last tab
 * applied. On the Wardrobe tab the buttons are shown only once the tutorial has progressed far
 * enough, and they can't be clicked and have no outlines. On every other tab they are shown with
 * outlines, and they are clickable except during the AddBattleEvent tutorial stage.
 */
using UnityEngine;

public class SortingButtonsController : MonoBehaviour
{
    public GameObject casualRoot;
    public GameObject formalRoot;
    public GameObject nightlifeRoot;
    public UIWidget casualOutline;
    public UIWidget formalOutline;
    public UIWidget nightlifeOutline;

    /// <summary>
    /// Starts at None, so the first Update applies the active tab. If activeTab is also None at
    /// that point, SetMode does not run until the tab changes.
    /// </summary>
    UISlidingTab.Tab currentTab = UISlidingTab.Tab.None;

    void Update()
    {
        // Only comparing against the last applied tab keeps SetMode's SetActiveRecursively and
        // collider work from running again on every frame.
        if (currentTab != UISlidingTab.activeTab)
            SetMode(UISlidingTab.activeTab);
    }

    public void SetMode(UISlidingTab.Tab tab)
    {
        currentTab = tab;

        switch (currentTab)
        {
            case UISlidingTab.Tab.Wardrobe:
                PlayerStats playerStatsForSorting = PlayerStats.Instance;
                if (playerStatsForSorting)
                {
                    // The >= compares enum values by their declared order, so every stage declared
                    // at or after IntroLouisePartyQuest reveals the buttons. If
                    // PlayerStats.Instance is missing, the roots keep whatever active state they
                    // had before.
                    bool isRevealed = playerStatsForSorting.tutorialStage >= PlayerStats.TutorialStage.IntroLouisePartyQuest;
                    if (casualRoot)
                    {
                        casualRoot.SetActiveRecursively(isRevealed);
                        BoxCollider casualCollider = casualRoot.GetComponent<BoxCollider>();
                        if (casualCollider) casualCollider.enabled = false;
                    }
                    if (formalRoot)
                    {
                        formalRoot.SetActiveRecursively(isRevealed);
                        BoxCollider formalCollider = formalRoot.GetComponent<BoxCollider>();
                        if (formalCollider) formalCollider.enabled = false;
                    }
                    if (nightlifeRoot)
                    {
                        nightlifeRoot.SetActiveRecursively(isRevealed);
                        BoxCollider nightlifeCollider = nightlifeRoot.GetComponent<BoxCollider>();
                        if (nightlifeCollider) nightlifeCollider.enabled = false;
                    }
                }
                // These run even without PlayerStats, so the outlines are always off on the
                // Wardrobe tab.
                if (casualOutline) casualOutline.enabled = false;
                if (formalOutline) formalOutline.enabled = false;
                if (nightlifeOutline) nightlifeOutline.enabled = false;
                break;
            default:
                // Defaults to true, so the buttons stay clickable when PlayerStats.Instance is
                // missing.
                bool newCollidingEnabled = true;

                PlayerStats playerStatsForSorting2 = PlayerStats.Instance;
                if (playerStatsForSorting2 != null)
                {
                    // Only the exact AddBattleEvent stage turns the colliders off. Any other
                    // stage, earlier or later, leaves them on.
                    newCollidingEnabled = !(playerStatsForSorting2.tutorialStage == PlayerStats.TutorialStage.AddBattleEvent);
                }

                if (casualRoot)
                {
                    casualRoot.SetActiveRecursively(true);
                    BoxCollider casualCollider = casualRoot.GetComponent<BoxCollider>();
                    if (casualCollider) casualCollider.enabled = newCollidingEnabled;
                }
                if (formalRoot)
                {
                    formalRoot.SetActiveRecursively(true);
                    BoxCollider formalCollider = formalRoot.GetComponent<BoxCollider>();
                    if (formalCollider) formalCollider.enabled = newCollidingEnabled;
                }
                if (nightlifeRoot)
                {
                    nightlifeRoot.SetActiveRecursively(true);
                    BoxCollider nightlifeCollider = nightlifeRoot.GetComponent<BoxCollider>();
                    if (nightlifeCollider) nightlifeCollider.enabled = newCollidingEnabled;
                }
                if (casualOutline) casualOutline.enabled = true;
                if (formalOutline) formalOutline.enabled = true;
                if (nightlifeOutline) nightlifeOutline.enabled = true;
                break;
        }
    }
}
