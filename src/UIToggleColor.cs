/*
 * Eases the widget's color toward activeColor when the last OnState value equals activeState,
 * otherwise toward inactiveColor.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
[AddComponentMenu("UI/Toggle Color")]
public class UIToggleColor : MonoBehaviour
{
	public Color activeColor = Color.white;
	public Color inactiveColor = Color.white;
	public int activeState = 0;
	public float animationSpeed = 10f;

	int mState = 0;
	UIWidget mWidget;
	Color mTargetColor;

	void Start () { mWidget = GetComponent<UIWidget>(); mTargetColor = mWidget.color; }
	
	/// <summary>
	/// State change notification sent by the UIToggleState.
	/// </summary>

	void OnState (int state) { mState = state; }
	
	void Update ()
	{
		// Color stays frozen while resources load or thumbnails render; state changes received
		// meanwhile take effect afterwards.
		if (LoadingResourceTracker.isLoading == false &&
			DynamicThumbnail.finishedRendering)
		{
			mTargetColor = (mState == activeState) ? activeColor : inactiveColor;
			mWidget.color = Color.Lerp(mWidget.color, mTargetColor, Mathf.Clamp01(Time.deltaTime * animationSpeed));
		}
	}
}
