/*
 * Closes the shop through ShopGUIController on click, but only while this component is enabled.
 */
using UnityEngine;

	
public class ShopMenuCloseBtn : MonoBehaviour
{	
	public void OnClick()
	{
		if (ShopGUIController.Instance && enabled)
		{
			ShopGUIController.Instance.Close();
		}
	}
}
