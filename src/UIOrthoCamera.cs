using UnityEngine;

/// <summary>
/// This script lets you build 2D interfaces using an orthographic camera, so that the widgets are
/// pixel-perfect. Ideally you will want your camera size to be an even number, so the scale is 2.
///  
/// 768 x 640 -- would be (640/2) == 320 <-- Medium
/// 1024 x 768 -- (768/2) == 384          <-- Large
/// 
/// </summary>

[AddComponentMenu("UI/Orthographic Camera")]
[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class UIOrthoCamera : MonoBehaviour
{

	

    Camera mCam;
	public float scale = 1f;
	

    void Start()
    {
        mCam = camera;
        mCam.orthographic = true;
    }

    /// <summary>
    /// Recomputed every frame so the ortho size follows screen and viewport changes; one world unit
    /// maps to one pixel when scale is 1. Example: a full-height viewport on a 640-pixel screen
    /// gives (640 * 0.5) * 1 = 320.
    /// </summary>
    void Update()
    {
        float yMin = mCam.rect.yMin * Screen.height;
        float yMax = mCam.rect.yMax * Screen.height;

        // Half the viewport height in pixels, because orthographicSize is half the vertical view
        // extent.
        float desired = ((yMax - yMin) * 0.5f) * scale;

        // The size is only written when it really differs, so floating-point noise does not assign
        // it every frame.
        if (!Mathf.Approximately(mCam.orthographicSize, desired))
        {
            mCam.orthographicSize = desired;
        }
    }
}
