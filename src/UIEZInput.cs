/*
 * A text field that stores a length-limited string and shows it masked or with a caret on its
 * SpriteText. On Android, selecting it opens a native keyboard that Update polls each frame. The
 * result goes through EditText, which filters characters and starts every onEdit handler as a
 * coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

[AddComponentMenu("UI/Input (EZ Text)")]
public class UIEZInput : MonoBehaviour
{
	public int maxLength = 0;
	
	public bool isPassword = false;
	
	public SpriteText textSprite;
	
	/// <summary>
	/// Each handler returns a coroutine and receives the stored text and whether the keyboard
	/// finished.
	/// </summary>
	public delegate IEnumerator OnEdit(string text, bool isKeyboardDone);

	public event OnEdit onEdit;
	
	#region Android Code
	private bool mSelected = false;
	
	/// <summary>
	/// Set when the native keyboard opens and cleared once Update has read its text, so polling
	/// only runs in between.
	/// </summary>
	private bool mOpened = false;
	[System.Runtime.InteropServices.DllImport ("androidcore")]
    private static extern void UnityOS_showKeyboard(
		int visible	/* bool*/,
        string text, 
        int maxLength,
		int x,
		int y,
		int w,
		int h);

    [System.Runtime.InteropServices.DllImport ("androidcore")]
    private static extern System.IntPtr UnityOS_getKeyboardText();
	
	[System.Runtime.InteropServices.DllImport ("androidcore")]
    private static extern int UnityOS_isReturnKeyboard();

	[System.Runtime.InteropServices.DllImport ("androidcore")]
    private static extern int UnityOS_isKeyboardRequired();
	#endregion
	
	private string mText = string.Empty;
	
	public string oldText = string.Empty;
	
	public string text
	{
		get {
			return mText;
		}
		set {
			// A maxLength of zero or less means no limit; with 5, "abcdefg" is stored as "abcde".
			// Every assignment refreshes the display.
			if (maxLength > 0 && value.Length > maxLength)
			{
				mText = value.Substring(0, maxLength);
			}
			else mText = value;
			UpdateDisplayText();
		}
	}

	void UpdateDisplayText()
	{
		Debug.Log("Texto: " + (isPassword ? string.Empty : text));
		
		string actual = text;
		// Masks keep the text's length: three characters show as three '@' under KO and as three
		// '*' otherwise.
		if(isPassword)
		{
			if(LocalizationText.Language == Languages.KO)
			{
				actual = new string('@',text.Length);	
			}
			else
			{
				actual = new string('*',text.Length);
			}
		}
			
		// The trailing bar acts as a caret while the field is selected.
		if (textSprite != null) textSprite.Text = mSelected ? actual+"|" : actual;
	}
	
	void Start()
	{
		BannedWords.PopulateBannedWordList();
		if (textSprite == null) textSprite = GetComponent<SpriteText>();
		UpdateDisplayText();
	}
	
	private bool mUpdate = true;

	void OnSelect(bool selected)
	{		
		mUpdate = true;
		//Only update if the text sprite exists, the selection changed and the component is enabled
		if (textSprite != null && mSelected != selected && enabled && gameObject.active)
		{
			mSelected = selected;

			// This tutorial advances on any change of selection, whether the field is selected or
			// deselected.
			if(TutorialManager.Instance != null && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.CarlaGossiBlogTutorial)
			{
				TutorialManager.Instance.ExecuteNextTutorialStage();
			}
			
			//If was not selected, but is selected now, open up keyboard
			if (mSelected == true)
			{
				// The native keyboard opens only when isKeyboardRequired reports 0. oldText keeps
				// the text from before editing.
				if ((Application.platform == RuntimePlatform.Android) && (UnityOS_isKeyboardRequired() == 0))
				{
					oldText = text;
					UnityOS_showKeyboard((isPassword)?2:1, text, maxLength, 0, 0, Screen.width, 50);
					mOpened = true;
					Debug.Log("UnityOS_showKeyboard: " + (isPassword ? string.Empty : text));
				}
			}
			else
			{
				// Just deselected
				UpdateDisplayText();
			}
		}
		// Clearing mUpdate on deselect stops Update's second branch from reading back keyboard
		// text, so only the done button can still deliver it.
		if (!selected) mUpdate = false;
	}

	void OnInput(string input)
	{
	}
	
	protected void Update()
	{
		if ((Application.platform == RuntimePlatform.Android) && mOpened)
		{
			//Done button
			if (UnityOS_isReturnKeyboard() == 1)
			{
				Debug.Log("UnityOS_isReturnKeyboard == 1");
				mOpened = false;
				System.IntPtr doneBuff = UnityOS_getKeyboardText();
				text = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(doneBuff);
				EditText(text, true);
				UpdateDisplayText();
			}
			else if (UnityOS_isKeyboardRequired() == 0 && mUpdate == true)
			{
				Debug.Log("UnityOS_isKeyboardRequired == 0");
				mOpened = false;
				System.IntPtr buff = UnityOS_getKeyboardText();
				text = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(buff);
				EditText(text, true);
			}
		}
	}
	
	public void EditText(string newText, bool isKeyboardDone)
	{
		Debug.Log("EditText: " + (isPassword ? string.Empty : newText));
        // The text is truncated first and stripped second, so the stored text can end up shorter
        // than maxLength.
        text = newText;
		if(LocalizationText.Language != Languages.RU)
		{
			// Outside RU, every character above U+00FF is removed.
			text = Regex.Replace(text, @"[^\u0000-\u00FF]", string.Empty);	
		}
		SendEditEvent(isKeyboardDone);
	}
	
	void SendEditEvent(bool isKeyboardDone)
	{
		Debug.Log("SendEditEvent");
		if (onEdit != null) foreach (OnEdit handler in onEdit.GetInvocationList()) StartCoroutine(handler(mText, isKeyboardDone));
		OnTextChanged();
	}
	
	protected virtual void OnTextChanged()
	{
	}
}
