/*
 * Asks for a store review when the player stats still allow asking and the level has reached a
 * threshold. The popup receives the names of three handlers; each logs the choice and then runs
 * the stored callback once through OnExit. When no popup is shown, the callback runs at once.
 */
using UnityEngine;
using System.Runtime.InteropServices;

[AddComponentMenu("Scripts/UI/FiveStarReview")]
public class FiveStarReview : MonoBehaviour 
{
	public delegate void CallbackFunction();
	
	private CallbackFunction mCallbackFunction;
    
	public int levelToAskFor5StarReview = 1;

 	/// <summary>
 	/// The first instance to start becomes the shared one; OnDestroy clears it only if it is still
 	/// this one.
 	/// </summary>
 	private static FiveStarReview mInstance = null;
 	public static FiveStarReview Instance { get { return mInstance; } }

    void Start()
	{
		if( mInstance == null )
			mInstance = this;
    }

	void OnDestroy()
	{
		if ( mInstance == this )
			mInstance = null;
	}

	/// <summary>
	/// The callback is stored before the popup so OnExit can run it whichever handler is called.
	/// </summary>
	public void CheckForFiveStartReview( int level, CallbackFunction callbackFunction  )
	{
		mCallbackFunction = callbackFunction;
		
		bool found = false;
		if( ( PlayerStats.Instance != null ) && 
		    ( PlayerStats.Instance.askForReview ) &&
		    ( level >= levelToAskFor5StarReview ) )
		{
			WarningPopUp.Show( 
			   LocalizationText.GetText("REVIEW_REQUEST"),
			   LocalizationText.GetText("REVIEW_REQUEST_TITLE"),
			   LocalizationText.GetText("REVIEW_REQUEST_OPTION_NO"),
			   LocalizationText.GetText("REVIEW_REQUEST_OPTION_OK"),
			   LocalizationText.GetText("REVIEW_REQUEST_OPTION_LATER"),
               MessageBox.IconType.None, false,
			   this,
			   "OnClickDontAskAgain",
			   "OnClickReview",
			   "OnClickNotRightNow", 
			   null,
               -1, UIButtonColor.ColorType.Red, UIButtonColor.ColorType.Green, UIButtonColor.ColorType.Green, 0, Consumable.CostType.Diamonds, null,
               btn1UseDefaultSound: true, btn2UseDefaultSound: true, btn3UseDefaultSound: true,
               btn1Sound: "sfx_menu_back", btn2Sound: null, btn3Sound: "sfx_menu_back");
			found = true;
		}
		
		if(!found)
        {
			OnExit();
        }
	}
	
	/// <summary>
	/// Clearing the callback after running it makes any second call do nothing.
	/// </summary>
	void OnExit ()
	{
		if(mCallbackFunction!=null)
		{
			mCallbackFunction();
			mCallbackFunction = null;
		}
	}

	/// <summary>
	/// Declining stops future requests when stats exist.
	/// </summary>
	void OnClickDontAskAgain()
	{
        if (PlayerStats.Instance)
        {
            PlayerStats.Instance.askForReview = false;
        }

		FashionistaEventTracker.Instance.RegisterEvent("Rate the Game", new object[] {16228, PlayerStats.Instance.followers}); //"Do Not Ask Again", Level of User at Popup
		
		OnExit ();
	}

	void OnClickNotRightNow()
	{
		FashionistaEventTracker.Instance.RegisterEvent("Rate the Game", new object[] {16229, PlayerStats.Instance.followers}); //"Not Now", Level of User at Popup
		OnExit ();
	}

	[DllImport ("androidcore")]
	private static extern void UnityOS_OpenBrowser(string url);

	/// <summary>
	/// Accepting also stops future requests before opening the platform review URL.
	/// </summary>
	void OnClickReview()
	{
		PlayerStats.Instance.askForReview = false;

        string url = SocialPlugin.SNS_GetReviewURL();
		Application.OpenURL(url);
		
		FashionistaEventTracker.Instance.RegisterEvent("Rate the Game", new object[] {16230, PlayerStats.Instance.followers}); //"Yes", Level of User at Popup
		
		OnExit ();
	}
}
