/*
 * Holds a camera and clothes list that state 1 switches off and any other state switches back on,
 * skipping whichever reference is unset. The first instance to start becomes Instance.
 */
using UnityEngine;


[AddComponentMenu("UI/Disable Scroll List (on state 1)")]
public class UIDisableScrollList : MonoBehaviour
{
	public Camera disableCamera;
	public GridOfClothes clothesList;
	
	private static UIDisableScrollList mInstance = null;
	public static UIDisableScrollList Instance {
		get { return mInstance; }
	}
	
	void Start()
	{
		// Later instances never replace the first one.
		if(mInstance == null)
			mInstance = this;
	}

	//On state 1, disable clothes list and camera; otherwise enable them again.
	public void OnState(int state)
	{
		if(state == 1)
		{
			if(disableCamera != null)
			{
				disableCamera.enabled = false;
			}
			
			if(clothesList != null)
			{
				clothesList.gameObject.SetActiveRecursively(false);
			}
		}
		else
		{
			if(disableCamera != null)
			{
				disableCamera.enabled = true;
			}
			
			if(clothesList != null)
			{
				clothesList.gameObject.SetActiveRecursively(true);
			}
		}
	}
}
