// NGUI stand-in: camera input that sends OnHover, OnPress and OnClick to the collider under the mouse (replaces UIMouse).
using UnityEngine;

public class UIMouse : MonoBehaviour
{
	/// <summary>
	/// Logs every click with the clicked object's name.
	/// </summary>
	public static bool debugClicks;

	public float rayDepth = 1000f;

	Camera mCam;
	GameObject mHover;
	GameObject mPressed;
	bool mDown;

	void Start()
	{
		mCam = GetComponent<Camera>();
	}

	/// <summary>
	/// The object under the mouse gets OnHover(true) when the mouse comes over it and
	/// OnHover(false) when it leaves. A press sends OnPress(true) to it; the release sends
	/// OnPress(false) to the same object, and OnClick too when the mouse is still over it.
	/// </summary>
	void Update()
	{
		if (mCam == null)
			return;

		GameObject hit = null;
		RaycastHit hitInfo;
		if (Physics.Raycast(mCam.ScreenPointToRay(Input.mousePosition), out hitInfo, rayDepth) && hitInfo.collider != null)
			hit = hitInfo.collider.gameObject;

		if (hit != mHover && !mDown)
		{
			if (mHover != null)
				mHover.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver);
			mHover = hit;
			if (mHover != null)
				mHover.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
		}

		bool down = Input.GetMouseButton(0);
		if (down && !mDown)
		{
			mPressed = hit;
			if (mPressed != null)
				mPressed.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		}
		else if (!down && mDown && mPressed != null)
		{
			mPressed.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			if (hit == mPressed)
			{
				if (debugClicks)
					Debug.Log("Click on " + mPressed.name);
				mPressed.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
			mPressed = null;
		}
		mDown = down;
	}
}
