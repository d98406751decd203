/*
 * On iPhone devices only, applies iphoneSetting as this camera's viewport rect and, unless
 * iphoneSize is -1, sets its orthographic size.
 */
using UnityEngine;

public class UIIPhoneCameraSetting : MonoBehaviour
{
	public Rect iphoneSetting;
	public float iphoneSize = -1;

	// Use this for initialization
	void Start ()
	{
		if (Tools.IsIPhoneDevice())
		{
			var cam = gameObject.GetComponent<Camera>();
			if (cam)
			{
				cam.rect = iphoneSetting;
				if (iphoneSize != -1)
				{
					cam.orthographicSize = iphoneSize;
				}
			}
		}
	}
}
