/*
 * Language picker: plain buttons stage a pending language, and a confirmLanguage button applies
 * it, then returns to the previous screen and the last menu.
 */
using UnityEngine;

[AddComponentMenu("UI/Set Language")]
public class UISetLanguage : MonoBehaviour
{
	static UISetLanguage mInstance = null;
	
	public static UISetLanguage Instance
	{
		get 
		{
			return mInstance;
		}
	}
	
    public Languages 	language;
    public bool 		confirmLanguage = false;
	
	UIWidget mWidget;
	bool mIsActive = false;
	
	public bool hideWidgetOnClick = true;

    void Start()
    {
		// Discards any unconfirmed pending choice, here and again on destroy, so the picker opens
		// and closes on the current language.
		LocalizationText.SetNextLanguage(LocalizationText.Language);
		
		mWidget = this.GetComponent<UIWidget>();	
		
		mIsActive = true;
		
		// Only the first instance to start is registered, and only that instance clears the slot.
		if(mInstance == null) mInstance = this;
    }
	
	void OnDestroy()
	{
		LocalizationText.SetNextLanguage(LocalizationText.Language);
		mIsActive = false;
		if(mInstance == this) mInstance = null;
	}
	
	public bool IsActive()
	{
		return mIsActive;
	}
	
    void OnClick()
    {
        if (confirmLanguage)
        {
			LocalizationText.SetLanguage(LocalizationText.NextLanguage);

			LoadingScreen.LoadPrevious();

			if(MenuController.ShowLastMenu())
			{
				MenuController.lastMenu.Show();
			}
        }
        else
        {
			LocalizationText.SetNextLanguage(language);
        }
    }
	
	void Update()
	{
		SettingsMenuController.Instance.Hide();
		
		// Fades in the button whose language is pending and fades out the others; at 60 fps each
		// frame closes about 10/60 of the remaining gap.
		if(mWidget && hideWidgetOnClick)
			mWidget.color.a = Mathf.Lerp(mWidget.color.a, (LocalizationText.NextLanguage == language) ? 1.0f : 0f, Mathf.Clamp01(Time.deltaTime * 10f));
		
		// The hardware back key counts only when LoadingScreen allows it; Backspace always does.
		if(message_reciver_h.getKeyState(message_reciver_h.KEYCODE_BACK))
			if(LoadingScreen.Instance.BackOneTime)
				OnClickBack();
		
		if(Input.GetKeyDown(KeyCode.Backspace))
			OnClickBack();
	}
	
	public void OnClickBack()
	{
		if (this.enabled)
		{
			LoadingScreen.LoadPrevious();
			
			if(MenuController.ShowLastMenu())
			{
				MenuController.lastMenu.Show();
			}
		}
	}
}
