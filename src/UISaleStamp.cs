/*
 * Shows a discount stamp. A zero or negative percent hides it; otherwise the percent is written as
 * text and the inner and border sprites are tinted by band. The stamp can also show free ribbon
 * text instead.
 */
using UnityEngine;

/// <summary>
/// Toggles sale stamp visibility and sets up the rebate amount.
/// </summary>

public class UISaleStamp : MonoBehaviour
{
	public UISprite border;
	public UISprite inner;
	public SpriteText rebate;
	
	public void SetSalePercent(int percent)
	{
		// All three parts must be assigned, or the call does nothing.
		if(border != null && inner != null && rebate != null)
		{
			bool show = percent > 0;
			rebate.Hide(!show);
			
			Color hide = new Color(0,0,0,0);
			
			// The text is written even when the stamp is hidden; 25 gives "-25%".
			rebate.Text = "-" + percent + "%";
				
			if(show)
			{
				// Bands are checked from the highest down: 35 fails the 50 and 40 tests and takes
				// the 30 band. Values below 10 use the same colours as 10 to 19.
				if(percent >= 50)
				{
					inner.color = new Color(155f/255f,40f/255f,255f/255f);
					border.color = new Color(226f/255f,126f/255f,255f/255f);
				}
				else if(percent >= 40)
				{
					inner.color = new Color(64f/255f,152f/255f,33f/255f);
					border.color = new Color(187f/255f,255f/255f,130f/255f);
				}
				else if(percent >= 30)
				{
					inner.color = new Color(179f/255f,174f/255f,80f/255f);
					border.color = new Color(255f/255f,241f/255f,2f/255f);
				}
				else if(percent >= 20)
				{
					inner.color = new Color(255f/255f,75f/255f,2f/255f);
					border.color = new Color(254f/255f,204f/255f,0f/255f);
				}
				else if(percent >= 10)
				{
					// DEFAULT
					inner.color = new Color(126f/255f,167f/255f,171f/255f);
					border.color = new Color(134f/255f,254f/255f,1f);
				}
				else
				{
					inner.color = new Color(126f/255f,167f/255f,171f/255f);
					border.color = new Color(134f/255f,254f/255f,1f);
				}
			}
			else
			{
				// The sprites are hidden with a fully transparent colour, since only the text is
				// hidden with Hide.
				inner.color = hide;
				border.color = hide;
			}
		}
	}
	
	public void DisableSale()
	{
		// A value of zero falls into the hidden branch.
		SetSalePercent(0);
	}
	
	public void SetSaleRibbonText(string text)
	{
		if(border != null && inner != null && rebate != null)
		{
			// Shows the text whatever percent was set before, and gives both sprites the same
			// colour.
			rebate.Hide(false);
			
			rebate.Text = text;
			inner.color = new Color(1f,80f/255f,80f/255f);
			border.color = new Color(1f,80f/255f,80f/255f);	
		}
	}
}
