/*
 * Each handler flips one of the three shared style filters. Update turns all three back on once
 * every one is off, so after a frame at least one style is always included.
 */
using UnityEngine;

[AddComponentMenu("UI/Customization Style Toggler")]
public class UICustomizationStyleToggle : MonoBehaviour
{
	void OnClickCasual()
	{
		GridOfClothes.includeCasual = !GridOfClothes.includeCasual;
	}
	
	void OnClickNightlife()
	{
		GridOfClothes.includeNightlife = !GridOfClothes.includeNightlife;
	}
	
	void OnClickFormal()
	{
		GridOfClothes.includeFormal = !GridOfClothes.includeFormal;
	}
	
	void Update()
	{
		if(!GridOfClothes.includeCasual && 
			!GridOfClothes.includeFormal && 
			!GridOfClothes.includeNightlife)
		{
			GridOfClothes.includeNightlife = true;
			GridOfClothes.includeFormal = true;
			GridOfClothes.includeCasual = true;
		}
	}
}
