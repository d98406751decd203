/*
 * Settings menu that keeps the music and sound-effect sliders in step with the on/off options,
 * pushes their values into Music.volume and GlobalAudioListener.sfxVolume each frame, and saves
 * them into the Profile. Start loads the saved volumes and subscribes OnSave to
 * Profile.onAboutToSave; OnDestroy unsubscribes. Each slider's defaultVal holds the last value
 * used while its option was on. That value restores the slider when the option is turned back on,
 * and it is what gets saved. Other handlers open sub-menus, external pages and native browser
 * views.
 */
using UnityEngine;
using System.Runtime.InteropServices;

/// <summary>
/// This is Settings Menu Controller class
/// </summary>
[AddComponentMenu("Scripts/UI/Settings Menu Controller")]
public class SettingsMenuController : MenuController
{
	private static SettingsMenuController mInstance = null; // Singleton instance of this gameobject

	public UISettingsSlider musicVolume; // Music volume controller
	public UISettingsSlider soundVolume; // Sound volume controller

	private UIClickSound mMusicClickSound = null;
	private UIToggleState mGameSoundToggle = null;
	private bool mVolumesSaved = false;
	private bool mIsShowing = false;
	
	/// <summary>
	/// Gets the singleton instance of the Settings Menu Controller
	/// </summary>
	public static SettingsMenuController Instance
	{
		get
		{
			return mInstance;
		}
	}
	
	// Use this for initialization
	void Start()
	{
		Profile.onAboutToSave += OnSave;
		
		Profile pro = Profile.Instance;
		if(pro != null)
		{
			// A positive "Volumes Saved" flag means the stored volumes came from an earlier save;
			// otherwise the loaded values are set but each slider keeps its own default.
			int volumesSaved = pro.GetInt("Volumes Saved");
			if(volumesSaved > 0)
			{
				mVolumesSaved = true;
			}
			
			if(musicVolume)
			{
				musicVolume.SetCurrentValue(pro.GetFloat("Music volume"));
				if(mVolumesSaved == true)
				{
					musicVolume.defaultVal = musicVolume.currentVal;
				}
				mMusicClickSound = musicVolume.GetComponent<UIClickSound>();
			}
			if(soundVolume)
			{
				soundVolume.SetCurrentValue(pro.GetFloat("SoundFX volume"));
				if(mVolumesSaved == true)
				{
					soundVolume.defaultVal = soundVolume.currentVal;
				}
			}
		}
		mGameSoundToggle = GetComponentInChildren<UIToggleState>();
		SetToggleState();
		this.gameObject.name = "_GameSettingsMenu";
	}
	
	/// <summary>
	/// Clears the singleton instance and stops listening for profile saves
	/// </summary>
	void OnDestroy()
	{
		if(mInstance == this)
			mInstance = null;
		Profile.onAboutToSave -= OnSave;
	}
	
	// Update is called once per frame
	protected override void Update ()
	{
		if(mInstance == null)
			mInstance = this;
		if(musicVolume)
		{
			if(Settings.GetOption(Settings.Options.MusicOn))
			{
				// After music is turned back on, the slider sits at 0 from the off branch, so
				// defaultVal is restored; for example 0.7 before off, 0 while off, then 0.7 again.
				if(musicVolume.currentVal == 0.0f)
				{
					musicVolume.SetCurrentValue(musicVolume.defaultVal);
				}
				Music.volume = musicVolume.currentVal;
				// Copying currentVal into defaultVal every frame while on is what remembers the
				// value for the off/on round trip and for OnSave.
				musicVolume.defaultVal = musicVolume.currentVal; 
				musicVolume.EnableSlider(true);
			}
			else
			{
				Music.volume = 0f;
				musicVolume.SetCurrentValue(0f);
				musicVolume.EnableSlider(false);
			}
		}
		if(soundVolume)
		{
			if(Settings.GetOption(Settings.Options.SoundOn))
			{
				if(soundVolume.currentVal == 0.0f)
				{
					soundVolume.SetCurrentValue(soundVolume.defaultVal);
				}
                GlobalAudioListener.sfxVolume = soundVolume.currentVal;
				soundVolume.defaultVal = soundVolume.currentVal;
				soundVolume.EnableSlider(true);
			}
			else
			{
				soundVolume.SetCurrentValue(0f);
				soundVolume.EnableSlider(false);
			}
		}
		if(mMusicClickSound && musicVolume && soundVolume)
		{
			if(soundVolume.currentVal > 0.0f)
			{
				// Click volume is music divided by sound; for example music 0.5 and sound 0.8 give
				// 0.625. With sound at 0, the division is skipped and the music value is used as
				// is.
				mMusicClickSound.volume = musicVolume.currentVal/soundVolume.currentVal;
			}
			else
			{
				mMusicClickSound.volume = musicVolume.currentVal;
			}
		}
		base.Update();
	}
	
	/// <summary>
	/// Shows the menu
	/// </summary>
	public override void Show()
	{
		base.Show();
		// Sends 1 on show and 0 on hide to components on this object; DontRequireReceiver means no
		// error if none handles OnState.
		this.gameObject.SendMessage("OnState", 1, SendMessageOptions.DontRequireReceiver);
		mIsShowing = true;
	}
	
	/// <summary>
	/// Hides the menu
	/// </summary>
	public override void Hide()
	{
		base.Hide();
		this.gameObject.SendMessage("OnState", 0, SendMessageOptions.DontRequireReceiver);
		mIsShowing = false;
	}
	
	public bool IsShowing()
	{
		return mIsShowing;
	}
	
	/// <summary>
	/// Back Button functionality
	/// </summary>
	public void OnClickBack()
    {
		// Saving first fires OnSave and stores the volumes; if there is no purse menu, the
		// settings menu stays open.
		Profile.Instance.Save();
		PurseMenuController purseMenu = PurseMenuController.Instance;
		if(purseMenu)
		{
			this.Hide();
			purseMenu.Show();
		}
	}
	
	/// <summary>
	/// Toggles the music
	/// </summary>
	private void OnClickGameSound()
   	{
    	// Pauses music only when music is on and currently playing; the toggle's click volume is
    	// then refreshed.
    	if(Settings.GetOption(Settings.Options.MusicOn) == true && MusicControllerWrapper.GetPlaybackState() == MusicControllerWrapper.PlaybackState.Playing)
    	{
        	MusicControllerWrapper.Pause();
    	}
		SetToggleState();
	}
	
	/// <summary>
	/// Sets the click sound volume of the game sound toggle
	/// </summary>
	private void SetToggleState()
    {
		if(mGameSoundToggle != null)
		{
			UIClickSound audio = mGameSoundToggle.GetComponent<UIClickSound>();
			if(audio != null)
			{
				// The toggle's click volume is 1 when sound is off and 0 when it is on.
				if(Settings.GetOption(Settings.Options.SoundOn) == false)
				{
					audio.volume = 1.0f;
				}
				else
				{
					audio.volume = 0.0f;
				}
			}
		}
	}
	
	private void OnClickLanguage()
    {
		// Set before Hide so the flag is already in place while the menu hides.
		mMenuShouldRemain = true;
		Hide();
	}

	private void LoadNotifications()
    {
		if(NotificationsController.Instance)
		{
			NotificationsController.Instance.Show();
		}
	}
	
	private void LoadCredits()
    {
		if(CreditsController.Instance)
		{
			CreditsController.Instance.Show();
		}
	}
	
	private void LoadCustomerSupport()
    {
		FashionistaEventTracker.Instance.RegisterEvent("Clicks", new object[]{18});
		
		// Each native call returns a pointer to an ANSI string, which is copied into a managed
		// string.
		System.IntPtr codePtr = UnityOS_GetGGICode();
		string ggiCode = Marshal.PtrToStringAnsi(codePtr);
		
		codePtr = UnityOS_GetOperatorCode();
		string operatorCode = Marshal.PtrToStringAnsi(codePtr);
		
		codePtr = UnityOS_GetDeviceID();
		string deviceId = Marshal.PtrToStringAnsi(codePtr);
		// The device identifier is Base64-encoded before it is added as a query parameter.
		string encodedImei = EcommerceManager.encodeToBase64(deviceId);
		
		string supportUrl = "http://ingameads.publisher.example/redir/?from=" + ggiCode + "&op=" + operatorCode + "&ctg=SUPPORT&opref=" + encodedImei;
		
		object[] languageArgs = new object[]{PlayerPrefs.GetInt("Language")};
		// PlayerPrefs returns 0 when "Language" is unset; the value is passed on to the native
		// browser call.
		int language = int.Parse(languageArgs[0].ToString());
		UnityOS_OpenBrowser(supportUrl, language);
	}
	
	private void LoadPrivacyPolicy()
    {
		FashionistaEventTracker.Instance.RegisterEvent("Clicks", new object[]{59});
		Application.OpenURL("http://ingameads.publisher.example/redir/?from=FASH&op=IPHO&ctg=PRIVACY");
	}
	
	private void LoadHelp()
    {
		if(HelpMenuController.Instance)
		{
			HelpMenuController.Instance.Show();
		}
	}
	
	private void OnSave(Profile pro)
    {
		if(musicVolume)
		{
			// defaultVal is stored rather than currentVal, so a slider sitting at 0 because its
			// option is off still saves its last used level.
			pro.Set("Music volume", musicVolume.defaultVal);
		}
		if(soundVolume)
		{
			pro.Set("SoundFX volume", soundVolume.defaultVal);
		}
		
		mVolumesSaved = true;
		int setVolumeSaved = 0;
		if(mVolumesSaved == true)
		{
			setVolumeSaved = 1;
		}
		// Always 1 after any save, so the next Start uses the stored volumes as the slider
		// defaults.
		pro.Set("Volumes Saved", setVolumeSaved);
	}
	
	public void UserMusicPlaybackStateChanged()
	{
		Music backgroundMusic = Music.FindBackgroundMusic();
		if (backgroundMusic)
		{
			backgroundMusic.HandleInGameMusic();
		}
	}
	
	public void SetAudioState(string state)
	{
		Music backgroundMusic = Music.FindBackgroundMusic();
		if(backgroundMusic)
		{
			// "0" pauses and "1" unpauses; other numbers do nothing, and non-numeric text makes
			// int.Parse throw.
			int musicState = int.Parse(state);
			if (musicState == 0)
			{
				backgroundMusic.Pause(this);
			}
			else if (musicState == 1)
			{
				backgroundMusic.UnPause(this);
			}
		}
	}

	/// <summary>
	/// Functions from the native androidcore library, resolved when first called.
	/// </summary>
	[DllImport ("androidcore")]
	private static extern System.IntPtr UnityOS_GetDeviceID();
	
	[DllImport ("androidcore")]
	private static extern System.IntPtr UnityOS_GetGGICode();
	
	[DllImport ("androidcore")]
	private static extern System.IntPtr UnityOS_GetOperatorCode();
	
	[DllImport ("androidcore")]
	private static extern void UnityOS_OpenBrowser(string url, int language);
}
