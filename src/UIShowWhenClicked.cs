/*
 * Fades this widget and every non-null listed widget toward full alpha while pressed and toward
 * zero after release; disabling snaps them all to zero so they start hidden when re-enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIShowWhenClicked : MonoBehaviour 
{
	private UIWidget 			mWidget;
	public	List<UIWidget>		affectedScripts	= new List<UIWidget>();
	
	float mTarget = 0f;

	void Start()
	{
		mWidget = GetComponent<UIWidget>();
	}
	
	void OnPress (bool pressed)
	{
		mTarget = pressed ? 1f : 0f;
	}

	void Update ()
	{
		if(mWidget) mWidget.color.a = Mathf.Lerp(mWidget.color.a, mTarget, Mathf.Clamp01(Time.deltaTime * 10f));
		if(affectedScripts != null)
		{
			foreach(UIWidget item in affectedScripts)
			{
				if(item != null)
				{
					item.color.a = Mathf.Lerp(item.color.a, mTarget, Mathf.Clamp01(Time.deltaTime*10f));
				}
			}
		}
	}
	
	void OnDisable()
	{
		if(mWidget)	mWidget.color.a = 0.0f;
		if(affectedScripts != null)
		{
			foreach(UIWidget item in affectedScripts)
			{
				if(item != null)
				{
					item.color.a = 0.0f;
				}
			}
		}
	}
}
