// Language, settings and sound: the language screen and the localized texts, the settings menu's toggles and sliders, sounds and music.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class LanguageTests
{
	static SpriteText Label(string key)
	{
		// The key is set only after the components exist, so each test runs a frame before it
		// reads the label's text.
		GameObject go = new GameObject(key, typeof(SpriteText), typeof(MeshRenderer), typeof(LocalizeSpriteText));
		go.GetComponent<LocalizeSpriteText>().key = key;
		return go.GetComponent<SpriteText>();
	}

	// A volume slider as the settings menu prefab holds it: a bar with its sprite, and a knob.
	static UISettingsSlider Slider(GameObject menu, float barX)
	{
		GameObject go = new GameObject("Slider");
		// The slider is built inactive and switched on only after bar, knob and values are set, so
		// its Awake and OnEnable find them filled in.
		go.active = false;
		go.transform.parent = menu.transform;
		GameObject bar = new GameObject("Bar", typeof(UIBorderedSprite));
		bar.GetComponent<UIBorderedSprite>().size = new Vector2(200f, 20f);
		bar.transform.parent = go.transform;
		// A barX other than zero puts the bar off the slider's centre, which is the case the
		// knob-drag test checks with 100.
		bar.transform.localPosition = new Vector3(barX, 0f, 0f);
		GameObject knob = new GameObject("Knob");
		knob.transform.parent = go.transform;
		UISettingsSlider slider = go.AddComponent<UISettingsSlider>();
		slider.bar = bar;
		slider.knob = knob;
		slider.maxVal = 1f;
		slider.defaultVal = 1f;
		go.active = true;
		return slider;
	}

	static SettingsMenuController SettingsMenu()
	{
		GameObject go = new GameObject("SettingsMenu");
		SettingsMenuController menu = go.AddComponent<SettingsMenuController>();
		menu.musicVolume = Slider(go, 0f);
		menu.soundVolume = Slider(go, 0f);
		// One frame lets the menu and both sliders set themselves up before a test drives them.
		PlayerLoop.Run(1);
		return menu;
	}

	// Past character creation and the tutorial, out on the street: the start keeps this profile.
	static void RestartFromTheStreet()
	{
		Profile.Instance.Set("IsCharacterCreated", 1);
		PlayerStats.Instance.SetTutorialStage(PlayerStats.TutorialStage.Completed);
		LoadingScreen.Load("Montaigne");
		Xunit.Assert.True(Host.Program.RunUntilLevelLoaded());
		// The restart keeps this profile, so the game comes back as a created player past the
		// tutorial, on the street level loaded just before.
		TestGame.Restart();
	}

	[Fact]
	public void ChoosingFrenchOnTheLanguageScreenRelocalizesTheTextsAndReturnsToTheSettingsMenu()
	{
		TestGame.StartFresh();
		try
		{
			SpriteText title = Label("EXTRA_TEXT_035");
			// Kept across level loads, so the label is still there to check once the language
			// screen and the settings menu have come and gone.
			UnityEngine.Object.DontDestroyOnLoad(title.gameObject);
			SettingsMenuController settings = SettingsMenu();
			settings.Show();
			settings.SendMessage("OnClickLanguage");

			UISetLanguage french = new GameObject("FR").AddComponent<UISetLanguage>();
			french.language = Languages.FR;
			UISetLanguage confirm = new GameObject("Confirm").AddComponent<UISetLanguage>();
			confirm.confirmLanguage = true;
			PlayerLoop.Run(1);
			Xunit.Assert.Equal("Warning", title.Text);

			// Picking French alone changes nothing: the language stays English until the confirm
			// button is clicked.
			french.SendMessage("OnClick");
			Xunit.Assert.Equal(Languages.EN, LocalizationText.Language);
			confirm.SendMessage("OnClick");
			Xunit.Assert.True(settings.IsShowing());
			PlayerLoop.Run(1);
			// After a frame the label shows its French text, and the choice is saved as the enum's
			// int under "Language".
			Xunit.Assert.Equal("Attention", title.Text);
			Xunit.Assert.Equal((int)Languages.FR, PlayerPrefs.GetInt("Language"));
			Xunit.Assert.Empty(PlayerLoop.Exceptions);
		}
		finally { LocalizationText.SetLanguage(Languages.EN); }
	}

	[Fact]
	public void TheLanguageFileMarksLineBreaksKeepsPunctuationOnItsWordAndMissingKeysStayEmpty()
	{
		TestGame.StartFresh();
		try
		{
			Xunit.Assert.Equal("That name is not allowed.\nPlease choose another one.", LocalizationText.GetText("NEWFEATURES_TEXT_22"));
			// A missing key gives an empty string from GetText, but TryGetText hands back the key
			// itself.
			Xunit.Assert.Equal("", LocalizationText.GetText("NO_SUCH_KEY"));
			Xunit.Assert.Equal("NO_SUCH_KEY", LocalizationText.TryGetText("NO_SUCH_KEY"));
			Xunit.Assert.Equal("$12,345", LocalizationText.GetFormattedNumber(12345f, true));
			SpriteText label = Label("NO_SUCH_KEY");
			// A label whose key has no text keeps the text set by hand, even after the language
			// changes.
			label.Text = "kept";

			LocalizationText.SetLanguage(Languages.FR);
			PlayerLoop.Run(1);
			Xunit.Assert.Equal("kept", label.Text);
			// French keeps a non-breaking space before "!", so the mark never wraps onto a line of
			// its own.
			Xunit.Assert.EndsWith("un autre\u00A0!", LocalizationText.GetText("NEWFEATURES_TEXT_22"));
			// French capitals lose their accents, small letters keep them.
			Xunit.Assert.Equal("Ecris un nom, s'il te plaît.", LocalizationText.GetText("EXTRA_TEXT_033"));
			// Passing true returns the English text whatever the current language is.
			Xunit.Assert.Equal("Please enter a name.", LocalizationText.GetText("EXTRA_TEXT_033", true));
			// The same call puts "$" before the number in English, but "€" after it in French.
			Xunit.Assert.Equal("9999 €", LocalizationText.GetFormattedNumber(9999f, true));
		}
		finally { LocalizationText.SetLanguage(Languages.EN); }
	}

	[Fact]
	public void SoundOffAndTheMusicVolumeAreKeptAfterRestart()
	{
		TestGame.StartFresh();
		try
		{
			GameObject toggle = new GameObject("Sound", typeof(UIToggleState), typeof(UISetting));
			PlayerLoop.Run(1);
			Xunit.Assert.Equal(1, toggle.GetComponent<UIToggleState>().currentState);
			toggle.SendMessage("OnClick");
			Xunit.Assert.False(Settings.GetOption(Settings.Options.SoundOn));
			// SoundOn is stored as bit 0 of the "Settings" int in PlayerPrefs.
			Xunit.Assert.Equal(0, PlayerPrefs.GetInt("Settings") & 1);

			SettingsMenuController menu = SettingsMenu();
			Xunit.Assert.Equal(1f, Music.volume);
			// A leftward drag from full volume moves the music to 0.75.
			menu.musicVolume.SendMessage("OnDrag", new Vector3(-20f, 0f, 0f));
			PlayerLoop.Run(1);
			Xunit.Assert.Equal(0.75f, Music.volume, 3);
			// With sound switched off, the sound slider reads 0.
			Xunit.Assert.Equal(0f, menu.soundVolume.currentVal);
			// Leaving by Back and then restarting checks that both the music volume and sound-off
			// outlast the session.
			menu.OnClickBack();

			RestartFromTheStreet();
			Xunit.Assert.False(Settings.GetOption(Settings.Options.SoundOn));
			Xunit.Assert.True(Settings.GetOption(Settings.Options.MusicOn));
			menu = SettingsMenu();
			Xunit.Assert.Equal(0.75f, menu.musicVolume.currentVal, 3);
			Xunit.Assert.Equal(0.75f, Music.volume, 3);
		}
		finally { Music.volume = 1f; }
	}

	[Fact]
	public void AKnobDraggedOnABarOffCentreStaysOnThatBar()
	{
		TestGame.StartFresh();
		UISettingsSlider slider = Slider(new GameObject("Menu"), 100f);
		PlayerLoop.Run(1);
		// Starting at 1, a zero drag keeps the value, and a drag far past the bar's left end
		// clamps it at 0 and not below.
		slider.SetCurrentValue(1f);
		slider.SendMessage("OnDrag", Vector3.zero);
		Xunit.Assert.Equal(1f, slider.currentVal, 3);
		slider.SendMessage("OnDrag", new Vector3(-1000f, 0f, 0f));
		Xunit.Assert.Equal(0f, slider.currentVal, 3);
	}

	[Fact]
	public void SoundsAndMusicFollowTheirSettingsAndTheSoundVolume()
	{
		TestGame.StartFresh();
		GlobalAudioListener audio = GlobalAudioListener.instance;
		GlobalAudioListener.sfxVolume = 0.5f;
		try
		{
			// The source's volume is the global sfxVolume times the given volume: 0.5 × 0.8 = 0.4.
			AudioSource sfx = audio.Play("sfx_menu_back", 0.8f);
			Xunit.Assert.Equal("sfx_menu_back", sfx.clip.name);
			Xunit.Assert.Equal(0.4f, sfx.volume, 3);
			Xunit.Assert.True(sfx.isPlaying);
			Xunit.Assert.False(sfx.loop);
			Xunit.Assert.True(audio.PlayMusic("m_holidays_store", 1f).loop);
			// PlayLoop plays on another looping source, leaving the one-shot source as it was.
			audio.PlayLoop(sfx.clip, 1f);
			Xunit.Assert.Contains(audio.GetComponents<AudioSource>(), s => s != sfx && s.clip == sfx.clip && s.loop && s.isPlaying);

			Settings.SetOption(Settings.Options.SoundOn, false);
			Xunit.Assert.Null(audio.Play("sfx_menu_back"));
			// With sound off, a plain Play returns null, but passing true plays anyway.
			Xunit.Assert.NotNull(audio.Play("sfx_menu_back", 1f, true));
			// Music is governed only by MusicOn, so it still plays with sound off until MusicOn is
			// cleared too.
			Xunit.Assert.NotNull(audio.PlayMusic("m_holidays_store", 1f));
			Settings.SetOption(Settings.Options.MusicOn, false);
			Xunit.Assert.Null(audio.PlayMusic("m_holidays_store", 1f));
		}
		finally { GlobalAudioListener.sfxVolume = 1f; }
	}

	[Fact]
	public void BackgroundMusicPlaysItsTrackAtTheMusicVolumeAndHoldsWhilePaused()
	{
		TestGame.StartFresh();
		try
		{
			Music music = new GameObject("Music", typeof(AudioSource), typeof(Music)).GetComponent<Music>();
			music.tracks = new[] { new Music.Track { clip = Resources.Load("Sounds/Music/m_holidays_store") as AudioClip, volume = 0.8f } };
			AudioSource source = music.GetComponent<AudioSource>();
			Music.volume = 0.5f;
			PlayerLoop.Run(1);
			Xunit.Assert.True(source.isPlaying);
			// The track's volume scales the music volume: 0.8 × 0.5 = 0.4.
			Xunit.Assert.Equal(0.4f, source.volume, 3);

			music.Pause(music);
			// The pause is checked only after three frames have run.
			PlayerLoop.Run(3);
			Xunit.Assert.False(source.isPlaying);
			music.UnPause(music);
			PlayerLoop.Run(1);
			Xunit.Assert.True(source.isPlaying);

			Music.volume = 0.01f;
			PlayerLoop.Run(1);
			// Near-silent music is muted rather than played at 0.01 scaled down.
			Xunit.Assert.True(source.mute);
		}
		finally { Music.volume = 1f; }
	}

	[Fact]
	public void TheSettingsMenusCreditsHelpAndNotificationsButtonsOpenTheirScreens()
	{
		TestGame.StartFresh();
		SettingsMenuController menu = SettingsMenu();
		menu.SendMessage("LoadCredits");
		Xunit.Assert.True(CreditsController.Instance.IsShowing());
		menu.SendMessage("LoadHelp");
		// Help and Notifications become the current menu, while Credits shows itself on its own.
		Xunit.Assert.Same(HelpMenuController.Instance, MenuController.currentMenu);
		menu.SendMessage("LoadNotifications");
		Xunit.Assert.Same(NotificationsController.Instance, MenuController.currentMenu);
		Xunit.Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void ThePrivacyButtonOpensThePolicyPage()
	{
		TestGame.StartFresh();
		SettingsMenuController menu = SettingsMenu();
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		// Console output is captured to see what the menu asked to open, and it is restored in
		// finally even if the call throws.
		Console.SetOut(output);
		try { menu.SendMessage("LoadPrivacyPolicy"); }
		finally { Console.SetOut(console); }
		Xunit.Assert.Contains("OpenURL: http://ingameads.publisher.example/redir/?from=FASH&op=IPHO&ctg=PRIVACY", output.ToString());
	}
}
