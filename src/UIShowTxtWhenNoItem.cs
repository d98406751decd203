/*
 * Shows a localized text while showTxt is set, writing it only once per showing; categoryName is
 * rewritten each frame from singular labels to lowercase plurals, which match no branch
 * afterwards, and a null categoryName keeps the text hidden.
 */
using UnityEngine;

public class UIShowTxtWhenNoItem : MonoBehaviour 
{
	public SpriteText txt;
	public bool showTxt;
	public string categoryName;
	
	bool mTxtShowed;

	void Update ()
	{
		if(categoryName == "Accessory")
			categoryName = "accessories";
		else if(categoryName == "Dress")
			categoryName = "dresses";
		else if(categoryName == "Top")
			categoryName = "tops";
		else if(categoryName == "Bottom")
			categoryName = "bottoms";
		else if(categoryName == "Shoes")
			categoryName = "shoes";
		
		if(txt)
		{
			if(showTxt && !mTxtShowed && categoryName != null)
			{
				txt.gameObject.SetActiveRecursively(true);
				mTxtShowed = true;
				txt.Text = LocalizationText.GetText("DRESSUP_HAVE_NONE");
			}
			
			if(!showTxt)	
			{
				txt.gameObject.SetActiveRecursively(false);
				mTxtShowed = false;
			}
		}
	}
}
