using UnityEngine;

[AddComponentMenu("Scripts/UI/PopUps/LouisePopUpUI")]
public class LouisePopUpUI : MessageBox
{
	// OnButtonClick Delegate
	public delegate void OnButtonClick();

	#region Private Variables

	/// <summary>
	/// The three callbacks are held per instance and are only reachable through the method names
	/// passed to MessageBox.Show as strings, so renaming OnClickButton1..3 silently breaks the
	/// buttons.
	/// </summary>
	private OnButtonClick mOnButtonClick1 = null;
	private OnButtonClick mOnButtonClick2 = null;
	private OnButtonClick mOnButtonClick3 = null;

	#endregion



	//=============================================
	// SHOW                                        
	//=============================================
	public override bool destroyOnPop
	{
		// This PopUp should destroy itself when popped
		get { return true; }
	}
	
	// The buttons call back on this popup itself through Invoke, which runs on a later frame; the close is queued
	// the same way, so that the popup is destroyed after its callback has run rather than before it.
	protected override void Close(bool afterInvoke)
	{
		if (afterInvoke) Invoke("Close", 0f);
	}

	// 
	// CREATE
	// Instantiates & returns a new PopUp instance
	//
	private static LouisePopUpUI Create()
	{
		LouisePopUpUI instance = null;				// LouisePopUpUI instance
		PopUpManager manager = PopUpManager.Instance;					// Screen manager


		// Do we have a valid screen manager?
		if (manager != null)
		{
			// Create a new UI instance
			instance = manager.CreatePopUp<LouisePopUpUI>(manager.louisePopUpPrefab);
		}
		else
		{
			Debug.LogError("NULL PopUpManager");
		}

		// Returns null when there is no PopUpManager; Show then quietly does nothing.
		return instance;
	}

	//
	// SHOW
	// Instantiates & shows a LouisePopUpUI
	//
	public static void Show(string  message,
		string btn1Text, OnButtonClick btn1Delegate, 
		string btn2Text, OnButtonClick btn2Delegate, 
		string btn3Text, OnButtonClick btn3Delegate)
	{
		// Create a new UI instance
		LouisePopUpUI instance = Create();

		
		// Do we have a valid instance?
		if (instance != null)
		{
			// Set Delegates
			instance.mOnButtonClick1 = btn1Delegate;
			// A null delegate is allowed; the matching OnClickButton method then does nothing.
			instance.mOnButtonClick2 = btn2Delegate;
			instance.mOnButtonClick3 = btn3Delegate;

			// Show the UI
            instance.Show(message, string.Empty, btn1Text, btn2Text, btn3Text, MessageBox.IconType.None, false,
					      instance, "OnClickButton1", "OnClickButton2", "OnClickButton3", string.Empty);
		}
	}

	//=============================================
	// INTERNAL UI METHODS                         
	//=============================================

	
	//
	// ON CLICK BUTTON
	//
	void OnClickButton1()
	{
		// Do we have a valid callback?
		if (mOnButtonClick1 != null)
		{
			// Copying the callback and clearing the field before invoking means each button fires
			// its delegate at most once per popup, even on a double tap or when the callback
			// re-enters this popup.
			OnButtonClick onButtonClick;

			// Retrieve callback
			onButtonClick = mOnButtonClick1;
			
			// Reset callback
			mOnButtonClick1 = null;
			
			// Invoke callback
			onButtonClick();
		}
	}
	void OnClickButton2()
	{
		// Do we have a valid callback?
		if (mOnButtonClick2 != null)
		{
			OnButtonClick onButtonClick;

			// Retrieve callback
			onButtonClick = mOnButtonClick2;
			
			// Reset callback
			mOnButtonClick2 = null;
			
			// Invoke callback
			onButtonClick();
		}
	}
	void OnClickButton3()
	{
		// Do we have a valid callback?
		if (mOnButtonClick3 != null)
		{
			OnButtonClick onButtonClick;

			// Retrieve callback
			onButtonClick = mOnButtonClick3;
			
			// Reset callback
			mOnButtonClick3 = null;
			
			// Invoke callback
			onButtonClick();
		}
	}
}
