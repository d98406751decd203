/*
 * Button handler that switches the clothes grid to the premium-store tab, if the grid exists.
 */
using UnityEngine;

public class GetDressedShopBtn : MonoBehaviour
{
	void OnClickGoShopping()
	{
		if( GridOfClothes.Instance )
		{
			GridOfClothes.Instance.LoadTab( UISlidingTab.Tab.PremiumStore );
		}
	}
}
