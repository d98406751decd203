using UnityEngine;

/// <summary>
/// Only one menu is current at a time; showing another hides it, and Hide can hand control back to
/// the previous one through lastMenu.
/// </summary>
[AddComponentMenu("Scripts/UI/Menu Controller")]
public class MenuController : MonoBehaviour
{
	// Keeps a pointer to the last menu shown.
	public static MenuController lastMenu;

	/// <summary>
	/// Set by HideAndRemain; while true, Hide keeps lastMenu so the next Show restores it instead
	/// of taking over.
	/// </summary>
	protected bool mMenuShouldRemain = false;

	// Whether this menu is active
	protected bool mIsActive = false;

	// Reset when the menu is opened,
	protected bool mHUDHidden = true;
	protected bool mMusicPaused = true;

	// Keeps a pointer to the current menu that's shown.
	public static MenuController currentMenu = null;
	
	// Function that checks to see if any menu is active
	public static bool IsAnyMenuActive()
	{
		return currentMenu != null;
	}
	
	// returns whether the menu is active
	public virtual bool IsActive()
	{
		return mIsActive;
	}
	
	/// <summary>
	/// True only when the last menu was hidden with HideAndRemain and is waiting to be shown again.
	/// </summary>
	public static bool ShowLastMenu()
	{
		if (lastMenu != null)
		{
			return lastMenu.mMenuShouldRemain;
		}
		
		return false;
	}
	
	public static void MenuShouldRemain(bool shouldRemain) {
		// Throws if no menu has been shown yet, since lastMenu is then null.
		lastMenu.mMenuShouldRemain = shouldRemain;
	}
	
	// Displays this menu amongst all other menus (it turns off any priors)
	public virtual void Show()
	{
		Debug.Log("Iniciando metodo Show()");
		
		// DEBUG
		if(currentMenu != null)
		{
			Debug.Log("currentMenu ES DIFERENTE DE null");
			// Hiding the old menu can leave lastMenu set when it should remain, so it is cleared
			// here and this menu takes over.
			currentMenu.Hide();
			lastMenu = null;
		}
		// END DEBUG
		
		if(currentMenu == null && lastMenu != null)
		{
			Debug.Log("currentMenu ES IGUAL a null y lastMenu ES DIFERENTE de null");
			// Reached only when a remaining menu was left in lastMenu, so that menu comes back
			// rather than this one.
			currentMenu = lastMenu;
		}
		else
		{
			Debug.Log("currentMenu NO ES null y lastMenu ES IGUAL a null");
			currentMenu = this;
			lastMenu = currentMenu;
		}

		// Set this menu active
		mIsActive = true;

		// Disable the pan camera
		Camera camera = Camera.main;
		PanCamera panCamera = null;
		if (camera)
		{
			panCamera = camera.GetComponentInChildren<PanCamera>();
		}
		if (panCamera)
		{
			panCamera.enabled = false;
		}

		// Read before the flags are cleared below; a restored menu skips the HUD and music update
		// so it does not hide the HUD again.
		bool remainCurrent = lastMenu.mMenuShouldRemain;
		currentMenu.mMenuShouldRemain = false;
		lastMenu.mMenuShouldRemain = false;
		
		// Request a state change from the HUDController

		currentMenu.mHUDHidden = false;
		// Clearing these lets UpdateHUD and UpdateBGM apply the menu mode and pause once, after
		// which they are set back to true.
		currentMenu.mMusicPaused = false;
		lastMenu.mHUDHidden = false;
		lastMenu.mMusicPaused = false;

		//esto es solo util cuando se está en la mision y se cambia a diferente menu, el HUD desaparece.
		if(!remainCurrent)
		{
			UpdateHUD();
			UpdateBGM();
		}
	}

	// Hides the menu
	public virtual void Hide()
	{
		// Set this menu active to false
		// This has to go before the Show() below because this is how the Show() will know when to hide itself
		mIsActive = false;

		// In Customization, and with no current menu, the HUD mode and music are left alone.
		if(!string.Equals(LoadingScreen.currentLevel,"Customization") && currentMenu)
		{
			// Request a state change from the HUDController
			Debug.Log("LA CADENA NO ES Customization");
			if(currentMenu.mHUDHidden)
			{
				Debug.Log("currentMenu.mHUDHidden VALE true");
				if(HUDController.Instance)
				{
					HUDController.Instance.RemoveMode(currentMenu.gameObject);
				}
			}

			// Unpause the background music
			if(currentMenu.mMusicPaused)
			{
				Debug.Log("currentMenu.mMusicPausen VALE true");
				Music bgMusic = Music.FindBackgroundMusic();
				if(bgMusic)
				{
					Debug.Log("bgMusic EN PAUSA");
					bgMusic.UnPause(currentMenu);
				}
			}
		}
		else
		{
			if(string.Equals(LoadingScreen.currentLevel,"Customization"))
			{
				Debug.Log("LA CADENA --SI ES-- Customization");
			}
		    if(!currentMenu)
			{
			    Debug.Log("currentMenu ES NULO");
			}
		}
		
		// Set the current menu to null so that the priors can be shown again
		if(currentMenu != null)
		{
			Debug.Log("CURRENT menu: "+currentMenu);
			// The SocialUI menu is matched by its ToString text and stays current after being
			// hidden.
			if(!string.Equals(currentMenu.ToString(),"SocialUIController (SocialUI)"))
			{
				currentMenu = null;
			}
		}
		if(lastMenu != null)
		{
			Debug.Log("lastMenu será NULL");
			if(!lastMenu.mMenuShouldRemain) {
				Debug.Log("lastMenu --ES-- NULL");
				lastMenu = null;
			}
		}
		
		// Enabled the pan camera
		Camera camera = Camera.main;
		PanCamera panCamera = null;
		if (camera)
		{
			panCamera = camera.GetComponentInChildren<PanCamera>();
		}
		if (panCamera)
		{
			panCamera.enabled = true;
		}
	}

	// Returns control to prior menu
	public void HideAndRemain() {
		mMenuShouldRemain = true;
		Hide();
	}
	
	// Called each frame and is used to update the HUD state and the BGM as needed
	protected virtual void Update()
	{
        // Runs on every menu each frame; the flags make the HUD change and pause happen once per
        // Show, and only when loading is complete.
        UpdateHUD();
        UpdateBGM();
	}
	
	private void UpdateHUD()
	{		
		if(currentMenu && !currentMenu.mHUDHidden && LoadingScreen.Instance && LoadingScreen.Instance.stage == LoadingScreen.Stage.Ready && !string.Equals(LoadingScreen.currentLevel,"Customization"))
		{
			if(HUDController.Instance)
			{
				HUDController.Instance.SetMode(HUDController.Mode.Menu,currentMenu.gameObject);
			}
			// Also tells Hide that a HUD mode was set and must be removed.
			currentMenu.mHUDHidden = true;
		}
	}

	// Update the BGM at the appropriate time
	private void UpdateBGM()
	{		
		if(currentMenu && !currentMenu.mMusicPaused && LoadingScreen.Instance && LoadingScreen.Instance.stage == LoadingScreen.Stage.Ready)
		{
			Music bgMusic = Music.FindBackgroundMusic();
			if(bgMusic)
			{
				bgMusic.Pause(currentMenu);
			}
			// Also tells Hide that the music was paused and must be resumed.
			currentMenu.mMusicPaused = true;
		}
	}
	
	// Closes the menu by destroying it
	public virtual void Close()
	{
        Debug.Log("DENTRO DE LA FUNCION CLOSE");
        
        // Clears the social UI flag before hiding, whichever menu is closing.
        SocialUI.isSocialUI = false;
		
		// Hide this menu if it has never been hidden.
		// This will ensure the Hide functionality is called
		if(currentMenu != null)
		{
			Debug.Log("ESCONDIENDO EL MENU ACTUAL");
			currentMenu.Hide();
		}
	}
}
