/*
 * Radio button that selects an event-list tab. Every click records the tab on the controller. A
 * button that is not yet selected then selects itself and turns listings on for every tab except
 * Runway.
 */
using UnityEngine;

public class EventListTabBtn : UIRadioButton
{
    public EventListingsController.EventListTab tab;
    public void OnClick()
    {
        if(EventListingsController.Instance != null)
        {
            EventListingsController.Instance.tab = tab;
            
            if( selected )
            {
                return;
            }
            
            selected = true;
            EventListingsController.Instance.selectedRadioBtn = this;
            EventListingsController.Instance.EnableListings( tab != EventListingsController.EventListTab.Runway );
        }
    }
    void OnPress (bool pressed)
    {
    }
}
