/*
 * Turns left mouse presses and gesture taps into messages sent to scene objects. Each input casts
 * a ray from this object's camera, up to 1000 units, and sends EmulatedOnMouseDown,
 * EmulatedOnMouseExit, EmulatedOnMouseUp or EmulatedOnMouseTap to the object it hits. Update
 * follows one pressed object through press, hold and release. Taps arrive through the
 * GestureManager delegate that Start registers and OnDestroy removes.
 */
using UnityEngine;

[AddComponentMenu("Game/Click Emulator")]
public class MouseClickEmulator : MonoBehaviour
{
    public bool debugOnMouseTap = false;
	
	Transform mTouchedObject = null;
	Camera mCamera = null;
    GestureManager mGestureManager;
    /// <summary>
    /// Set only when Start registered the delegate, so OnDestroy removes only what was added.
    /// </summary>
    bool mDelegateAdded = false;
	
	void Start()
	{
		mCamera = GetComponent<Camera>();
        mGestureManager = GetComponent<GestureManager>();
	    if (mGestureManager)
	    {
	        mGestureManager.AddTapGestureDelegate(OnTapGesture);
	        mDelegateAdded = true;
	    }
	}

    void OnDestroy()
    {
        if (mGestureManager && mDelegateAdded)
        {
            mGestureManager.RemoveTapGestureDelegate(OnTapGesture);
            mDelegateAdded = false;
        }
    }
	
	void Update()
	{
		if (mCamera)
		{
			// The branches exclude each other. On the press frame the hold branch is skipped even
			// though the button is down, and the release branch runs only once GetMouseButton
			// reports false.
			if (UI.GetNonUIMouseButtonDown(0))
			{
				Ray mouse_ray = mCamera.ScreenPointToRay(Input.mousePosition);
				RaycastHit raycast_hit = new RaycastHit();
				if (Physics.Raycast(mouse_ray, out raycast_hit, 1000.0f))
				{
                    raycast_hit.transform.gameObject.SendMessage("EmulatedOnMouseDown", null, SendMessageOptions.DontRequireReceiver);
					mTouchedObject = raycast_hit.transform;
				}
			}
			else if (Input.GetMouseButton(0))
			{
				if (mTouchedObject)
				{
					Ray mouse_ray = mCamera.ScreenPointToRay(Input.mousePosition);
					RaycastHit raycast_hit = new RaycastHit();
					if (Physics.Raycast(mouse_ray, out raycast_hit, 1000.0f))
					{
						// While the button is held, a ray that hits nothing leaves the press in
						// place; only hitting a different object counts as leaving.
						if (raycast_hit.transform != mTouchedObject)
						{
							mTouchedObject.SendMessage("EmulatedOnMouseExit", null, SendMessageOptions.DontRequireReceiver);					
							mTouchedObject = null;
						}
					}
				}
			}
			else if (Input.GetMouseButtonUp(0))
			{
				Ray mouse_ray = mCamera.ScreenPointToRay(Input.mousePosition);
				RaycastHit raycast_hit = new RaycastHit();
				// Releasing over the same object sends up, and releasing over empty space sends
				// exit. Releasing over a different object sends neither, and mTouchedObject stays
				// set until the next press replaces it.
				if (Physics.Raycast(mouse_ray, out raycast_hit, 1000.0f))
				{
					if (raycast_hit.transform == mTouchedObject)
					{
						mTouchedObject.SendMessage("EmulatedOnMouseUp", null, SendMessageOptions.DontRequireReceiver);
						mTouchedObject = null;
					}
				}
				else
				{
					if (mTouchedObject)
					{
						mTouchedObject.SendMessage("EmulatedOnMouseExit", null, SendMessageOptions.DontRequireReceiver);
						mTouchedObject = null;
					}
				}
			}
		}
	}

    public void OnTapGesture(TapGestureRecognizer recognizer)
    {
        if (debugOnMouseTap)
        {
            Debug.Log(string.Format("{0}: Tap Position: {1}", this.GetType().ToString(), recognizer.position.ToString()));
        }

        // Casts from the tap's screen position rather than Input.mousePosition.
        Ray mouse_ray = mCamera.ScreenPointToRay(recognizer.position);
        RaycastHit raycast_hit = new RaycastHit();
        if (Physics.Raycast(mouse_ray, out raycast_hit, 1000.0f))
        {
            if (debugOnMouseTap)
            {
                Debug.Log(string.Format("{0}: EmulatedOnMouseTap sent to {1}", this.GetType().ToString(), raycast_hit.transform.gameObject.name));
            }

            // Notify the MouseEventManager
            if (MouseEventManager.Instance)
            {
                MouseEventManager.Instance.MouseClick(raycast_hit.transform.gameObject);
            }

            // The tap position is passed as the message argument, after MouseEventManager has been
            // told of the click.
            raycast_hit.transform.gameObject.SendMessage("EmulatedOnMouseTap", recognizer.position,
                                                         SendMessageOptions.DontRequireReceiver);
        }
    }
}
