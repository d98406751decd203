/*
 * On click while enabled, flips each listed object and its children between active and inactive.
 */
using UnityEngine;

[AddComponentMenu("UI/Toggle Active On Click")]
public class UIToggleActiveOnClick : MonoBehaviour
{
	public GameObject[] list;

	void OnClick ()
	{
		if (enabled && list != null)
		{
	    	foreach(GameObject go in list)
			{
				go.SetActiveRecursively(!go.active);
			}
		}
	}
}
