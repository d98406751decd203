/*
 * On click, records an interaction tracking event and asks ShopGUIController to try on clothing,
 * if a controller exists.
 */
using UnityEngine;

	
public class ShopMenuTryBtn : MonoBehaviour
{	
	public void OnClick()
	{
		if (ShopGUIController.Instance)
		{
			FashionistaEventTracker.Instance.RegisterEvent( "Interactions ", new object[] { 3, 3, 0, 0, 0 } );
			ShopGUIController.Instance.TryClothing();
		}
	}
}
