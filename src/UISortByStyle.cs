/*
 * Style buttons that switch the clothes grid's sort criteria: clicking a style selects it, and
 * clicking it again while it is active restores the criteria saved in mLast.
 */
using UnityEngine;

[AddComponentMenu("UI/Sort By Style")]
public class UISortByStyle : MonoBehaviour
{
	public enum Style
	{
		Casual = 0,
		Formal = 1,
		Nightlife = 2,
	}

    public Style style = Style.Casual;
	/// <summary>
	/// Static, so every instance shares one saved criteria, and each instance's Start overwrites it
	/// with the criteria in force at that moment.
	/// </summary>
	static GridOfClothes.SortCriteria	mLast;

    void Start()
    {
		mLast = GridOfClothes.sortCriteria;
    }

    void OnClick()
    {
		if(style == Style.Casual)
		{
			if(GridOfClothes.sortCriteria != GridOfClothes.SortCriteria.Casual)
			{
				GridOfClothes.sortCriteria = GridOfClothes.SortCriteria.Casual;
			}
			else
			{
				GridOfClothes.sortCriteria = mLast;
			}
		}
		else if(style == Style.Formal)
		{
			if(GridOfClothes.sortCriteria != GridOfClothes.SortCriteria.Formal)
			{
				GridOfClothes.sortCriteria = GridOfClothes.SortCriteria.Formal;
			}
			else
			{
				GridOfClothes.sortCriteria = mLast;
			}
		}
		else if(style == Style.Nightlife)
		{
			if(GridOfClothes.sortCriteria != GridOfClothes.SortCriteria.Nightlife)
			{
				GridOfClothes.sortCriteria = GridOfClothes.SortCriteria.Nightlife;
			}
			else
			{
				GridOfClothes.sortCriteria = mLast;
			}
		}
    }
}
