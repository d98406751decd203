using UnityEngine;

/// <summary>
/// Viewport camera manipulation script allows you to use a camera to
/// override a specific portion of the screen, be it a picture or some 3D objects.
/// </summary>

[AddComponentMenu("UI/Viewport Camera")]
[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
	/// <summary>
	/// Optional target that the UIViewport will try to match, mostly used for sizing.
	/// </summary>

	public Transform topLeft;
	public Transform bottomRight;


	public bool useMainCamera;
	

	Camera mCam;
	
	// Use this for initialization
	void Start () 
	{
		mCam = camera;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (topLeft != null && bottomRight != null)
		{
			GUICamera guiCam = GUICamera.Instance;
			if(guiCam)
			{
				Camera cam = guiCam.GetComponent<Camera>();
		
				// useMainCamera projects the corners through Camera.main instead of the GUI
				// camera.
				if (useMainCamera)
				{
					cam = Camera.main;
				}

				// Screen position
				Vector3 topLeftPos = cam.WorldToScreenPoint(topLeft.position);
				Vector3 bottomRightPos = cam.WorldToScreenPoint(bottomRight.position);
				// Screen y grows upward, so the bottom-right corner gives the bottom and the
				// height is top minus bottom. Example: on a 1024x768 screen, corners at (256,600)
				// and (768,200) give the rect (0.25, 0.26, 0.5, 0.52).
				Rect r = new Rect(topLeftPos.x/(float)Screen.width, bottomRightPos.y/(float)Screen.height, 
								  (bottomRightPos.x-topLeftPos.x)/(float)Screen.width, (topLeftPos.y-bottomRightPos.y)/(float)Screen.height);
				
				if (r != mCam.rect)
					mCam.rect = r;
		
			}
		}
	}
}
