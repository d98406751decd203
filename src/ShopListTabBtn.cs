using UnityEngine;

	
public class ShopListTabBtn : UIRadioButton
{	
	public ShopListingController.ShopListTab tab;
		
	public void OnClick()
	{

		// This dereferences Instance before the null checks below, so those checks do not guard
		// this line.
		ShopListingController.Instance.tab = tab;
		if (ShopListingController.Instance)
		{
			selected = true;
		}

		// Only change tabs if this button is the select radio button.
		if ( ShopListingController.Instance)
		{
			// If its already selected, skip the update
			if (selected && ShopListingController.Instance.selectedRadioBtn == this)
			{
				return;
			}
			ShopListingController.Instance.selectedRadioBtn = this;
		}
	}

	void OnPress(bool pressed)
	{

	}
}
