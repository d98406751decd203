using UnityEngine;

/// <summary>
/// Simple slider functionality.
/// </summary>

[AddComponentMenu("UI/Slider")]
public class UISlider : MonoBehaviour
{
 	public Transform thumb;		// Optional object that will receive position changes from the slider
	public Transform min;
	public Transform max;
	
	UIWidget[] mWidgets;
	bool mVisible = true;

	void Start() 
	{ 
		// Includes inactive children, so widgets hidden at start are still controlled.
		mWidgets = GetComponentsInChildren<UIWidget>(true);
	}

	/// <summary>
	/// Reposition the slider's thumb.
	/// </summary>
	
	void OnScroll (float val)
	{
		if(mWidgets != null)
		{
			foreach(UIWidget child in mWidgets)
			{
				if(child != null)
				{
					// A negative val hides all widgets; Hide(true) overrides any val.
					child.enabled = (val >= 0.0f);
					if (!mVisible)
					{
						child.enabled = false;
					}
				}
			}
			
			// Thumb stays put for negative val; otherwise val is clamped to 0..1, so 0.5 puts it
			// midway between min and max.
			if (thumb != null && min != null && max != null && val >= 0.0f)
				thumb.position = Vector3.Lerp(min.position, max.position, Mathf.Clamp01(val));
		}
	}
	
	public void Hide(bool tf)
	{
		// Hide(false) does not re-enable widgets; they come back on the next OnScroll.
		mVisible = !tf;
			
		if(!mVisible && mWidgets != null)
		{
			foreach(UIWidget child in mWidgets)
			{
				if(child != null)
					child.enabled = false;
			}
		}
	}
}
