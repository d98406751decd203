/*
 * A component whose public OnClick method has an empty body.
 */
using UnityEngine;

public class TakeAvatarPhotoOnClick : MonoBehaviour 
{
	public void OnClick()
	{			
	}
}
