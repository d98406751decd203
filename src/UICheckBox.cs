/*
 * Shows the checked state as the widget's alpha, 1 or 0, and flips it on each click. Awake fetches
 * the widget before applying initialValue, because the setter logs an error without it.
 */
using UnityEngine;

[AddComponentMenu("UI/UICheckBox")]
[RequireComponent(typeof(UIWidget))]
public class UICheckBox : MonoBehaviour
{
	private UIWidget mWidget;
	
	public bool initialValue = true;
	
	private bool mIsChecked;
	
	public bool isChecked
	{
		get { return mIsChecked; }
		set
		{
			mIsChecked = value;
			if(mWidget != null)
			{
				mWidget.color.a = ( mIsChecked ? 1 : 0 );
			}
			else
			{
				Debug.LogError("Missing widget.  Check: "+Tools.GetHierarchy(gameObject));
			}
		}
	}
	
	void Awake()
	{
		mWidget = GetComponent<UIWidget>();
		isChecked = initialValue;
	}

	void OnClick()
	{
		isChecked = !isChecked;
	}
}
