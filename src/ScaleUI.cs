/*
 * Stretches the object's x scale so a layout designed at 960 by 640 keeps its proportions on any
 * screen aspect, recomputing only when the screen size changes.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/Scale UI")]
public class ScaleUI : MonoBehaviour
{
	public float originalWidth = 960f;
	public float originalHeight = 640f;
	
	private float mWidth;
	private float mHeight;
	private float mRatio;

	// Use this for initialization
	void Start ()
	{
		mRatio = originalWidth / originalHeight;
		
		Update();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (mWidth != Screen.height || mHeight != Screen.width)
		{
			mWidth = Screen.height;
			mHeight = Screen.width;
			
			// mHeight holds the screen width and mWidth the screen height, so a 1136 by 640 screen
			// gives 1.775 / 1.5, about 1.18.
			transform.localScale = new Vector3(mHeight / mWidth / mRatio, 1f, 1f);
		}
	}
}
