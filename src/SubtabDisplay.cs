/*
 * Switches the store's subtab filter between the default and specials versions when
 * GridOfClothes.group changes, but only while the PremiumStore tab is active.
 */
using UnityEngine;

public class SubtabDisplay : MonoBehaviour
{
    public GameObject defaultFilter;
    public GameObject specialsFilter;
    Item.Group currentGroup;
    // Use this for initialization
    void Start()
    {
        currentGroup = GridOfClothes.group;
    }

    // Update is called once per frame
    void Update()
    {
        if (currentGroup != GridOfClothes.group)
        {
            currentGroup = GridOfClothes.group;
            // currentGroup is updated even on other tabs, so a group change made there is not
            // applied when the store tab later opens.
            if (UISlidingTab.activeTab == UISlidingTab.Tab.PremiumStore)
            {
                bool isSpecialsFilter = currentGroup == Item.Group.Specials;
                defaultFilter.SetActiveRecursively(!isSpecialsFilter);
                specialsFilter.SetActiveRecursively(isSpecialsFilter);
            }
        }
    }
}
