// EZ GUI stand-in: a radio button; turning one on turns off the others of its group under the same parent (replaces UIRadioBtn).
using UnityEngine;

public class UIRadioBtn : AutoSpriteControlBase
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
	public float delay;
	/// <summary>
	/// Buttons with the same number under the same parent form one group.
	/// </summary>
	public int radioGroup;
	/// <summary>
	/// Lets a tap turn an on button off again.
	/// </summary>
	public bool allowToggleOff;

	protected bool radioBtnState;

	/// <summary>
	/// Setting it on turns the rest of the group off first; a change then calls the value-changed
	/// delegates, so the button turned on is reported after the ones turned off.
	/// </summary>
	public bool Value
	{
		get { return radioBtnState; }
		set
		{
			bool prevValue = radioBtnState;
			radioBtnState = value;
			if (radioBtnState)
				PopOtherButtonsInGroup();
			if (prevValue != radioBtnState && changeDelegate != null)
				changeDelegate(this);
		}
	}

	void PopOtherButtonsInGroup()
	{
		if (transform.parent == null)
			return;
		foreach (UIRadioBtn btn in transform.parent.GetComponentsInChildren<UIRadioBtn>(true))
		{
			if (btn != this && btn.radioGroup == radioGroup && btn.transform.parent == transform.parent && btn.Value)
				btn.Value = false;
		}
	}

	/// <summary>
	/// A tap turns the button on (or off again, with allowToggleOff), then calls methodToInvoke.
	/// </summary>
	protected override void OnInput(POINTER_INFO ptr)
	{
		if (ptr.evt != whenToInvoke)
			return;
		Value = allowToggleOff ? !radioBtnState : true;
		if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
			scriptWithMethodToInvoke.Invoke(methodToInvoke, delay);
	}
}
