/*
 * On tap, flags the store as reached from the cafe and opens the HUD energy tab.
 */
using UnityEngine;

public class GotoConsumablesClick : MonoBehaviour
{
	public void EmulatedOnMouseTap()
	{
		if(HUDController.Instance)
		{
			if(PremiumStoreScript.Instance)
			{
				PremiumStoreScript.Instance.arrivedFromCafe = true;
			}
			HUDController.Instance.LoadEnergyTab();
		}
	}
}
