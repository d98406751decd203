/*
 * Shows the widget fully while LoadingResourceTracker.isLoading is true, then fades it out and
 * disables it once hidden.
 */
using UnityEngine;

[AddComponentMenu("Common/Loading Symbol")]
[RequireComponent(typeof(UIWidget))]
public class LoadingSymbol : MonoBehaviour
{
	private UIWidget mWidget;
	
	void Start ()
	{
		mWidget = GetComponent<UIWidget>();
	}

	void Update ()
	{
		if (mWidget != null)
		{
			if (LoadingResourceTracker.isLoading)
			{
				mWidget.color.a = 1.0f;
				mWidget.enabled = true;
			}
			else
			{
				// With a 5× rate at 60 fps, alpha loses about 8% per frame and drops below 0.01
				// after roughly 53 frames.
				mWidget.color.a = Mathf.Lerp(mWidget.color.a, 0f, Time.deltaTime * 5f);
				mWidget.enabled = mWidget.color.a > 0.01f;
			}
		}
	}
};
