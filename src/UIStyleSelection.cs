/*
 * Fades the widget's color, and the fill colors of an optional RageSpline on the same object,
 * toward selectedColor or notSelectedColor depending on whether GridOfClothes currently includes
 * this style.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
[AddComponentMenu("UI/Style Selection")]
public class UIStyleSelection : MonoBehaviour
{
	public enum Style
	{
		Casual,
		Formal,
		Nightlife
	};
	
	public Style style;
	public Color selectedColor = Color.white;
	public Color notSelectedColor = Color.grey;
	
	UIWidget mWidget;
	RageSpline mRageSpline;
	
	void Start ()
	{
		mWidget = GetComponent<UIWidget>();
		mRageSpline = GetComponent<RageSpline>();
	}
	
	void Update ()
	{
		bool includeStyle = false;
		switch(style)
		{
		case Style.Casual:
			includeStyle = GridOfClothes.includeCasual;
			break;
		case Style.Formal:
			includeStyle = GridOfClothes.includeFormal;
			break;
		case Style.Nightlife:	
			includeStyle = GridOfClothes.includeNightlife;
			break;
		}
		
		// Lerp by deltaTime*8 closes about 13% of the remaining gap per frame at 60 fps,
		// approaching the target without landing on it exactly.
		if (mWidget)
			mWidget.color = Color.Lerp(mWidget.color, (includeStyle ? selectedColor : notSelectedColor), Time.deltaTime * 8f);
	
		if (mRageSpline)
		{
			// The mesh is rebuilt only while both fill colors differ from the target; once either
			// matches exactly, both stop fading.
			if (mRageSpline.fillColor1 != (includeStyle ? selectedColor : notSelectedColor)
			 && mRageSpline.fillColor2 != (includeStyle ? selectedColor : notSelectedColor))
			{
			    mRageSpline.fillColor1 = Color.Lerp(mRageSpline.fillColor1, (includeStyle ? selectedColor : notSelectedColor), Time.deltaTime * 8f);
				mRageSpline.fillColor2 = Color.Lerp(mRageSpline.fillColor2, (includeStyle ? selectedColor : notSelectedColor), Time.deltaTime * 8f);
				mRageSpline.RefreshMesh();
			}
		}
	}	
}
