using UnityEngine; 
using System.Collections;
using System.Text;

/// <summary>
/// An extension of UIEZInput which is targeted towards the player's name.
/// This is used in a variety of popups and menus.
/// </summary>

[AddComponentMenu("UI/Player Name")]
public class UIPlayerName : UIEZInput
{
	bool mInitialSet = false;
	private FullScreenBusyIndicator mBusyIndicator;

	/// <summary>
	/// Holds a localization key until the first Update, where it is replaced by the translated
	/// text.
	/// </summary>
	public string defaultName = "TUTORIAL_WELCOME_DEFAULT_NAME";
	
	void Awake()
	{
		onEdit += OnTextEdited;
	}
	
	void Update()
	{
		base.Update();

		// Done once in Update rather than Awake, so the profile and localization can be read after
		// they are set up.
		if(mInitialSet == false)
		{
			mInitialSet = true;
			
			defaultName = LocalizationText.GetText(defaultName);
			
			string textToSet = Profile.Instance.GetString("Name");
			
			if(string.IsNullOrEmpty(textToSet))
			{
				textToSet = defaultName;
			}
			
			text = textToSet;
		}

		// Handles a banned-word result raised outside OnTextEdited: it warns, restores the
		// previous name and clears the shared flag so the warning shows only once.
		if (BannedWords.s_badWordFound)
		{
			PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Negative);

			WarningPopUp.ShowOneButton(LocalizationText.GetText("NEWFEATURES_TEXT_22"), 
				LocalizationText.GetText("EXTRA_TEXT_035"), 
				LocalizationText.GetText("GLOBAL_OK"));

			if (PlayerStats.Instance)
			{
				// With no previous text, it falls back to the localized default name from
				// PlayerStats.
				if (string.IsNullOrEmpty(oldText))
				{
					this.text = LocalizationText.GetText(PlayerStats.Instance.defaultName);
				}
				else
				{
					this.text = oldText;
				}
			}

			BannedWords.s_badWordFound = false;

			StopCoroutine("CheckBadWords");
			StopCoroutine("BannedWords.ContainsBannedWord");
		}
	}


	
	/// <summary>
	/// Any earlier indicator is ended first, so only one is ever held by this field.
	/// </summary>
	void StartBusyIndicator()
	{
		StopBusyIndicator();
		mBusyIndicator = FullScreenBusyIndicator.Push(false, true, true, true);
	}
	void StopBusyIndicator()
	{
		if (mBusyIndicator != null)
		{
			mBusyIndicator.End();
			mBusyIndicator = null;
		}
	}
	
	/// <summary>
	/// The busy indicator covers the whole asynchronous banned-word check.
	/// </summary>
	public IEnumerator CheckBadWords(string text)
	{
		StartBusyIndicator();
		yield return StartCoroutine(BannedWords.ContainsBannedWord(text));
		StopBusyIndicator();
	}
	
	/// <summary>
	/// Only a finished, non-empty entry is checked. Edits made while the keyboard is still open are
	/// ignored.
	/// </summary>
	IEnumerator OnTextEdited(string text, bool isKeyboardDone)
	{
		if(isKeyboardDone)
		{
			if(string.IsNullOrEmpty(text) == false)
			{
				//Perhaps we should not have added an edit here...since we have to check EVERY time
				//because users may have checked another input before.
				
				yield return StartCoroutine(CheckBadWords(text));

				if(BannedWords.badWordFound)
				{
					PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Negative);

					WarningPopUp.ShowOneButton(LocalizationText.GetText("NEWFEATURES_TEXT_22"), 
						LocalizationText.GetText("EXTRA_TEXT_035"), 
						LocalizationText.GetText("GLOBAL_OK"));

					if (PlayerStats.Instance)
					{
						if (string.IsNullOrEmpty(oldText))
						{
							this.text = LocalizationText.GetText(PlayerStats.Instance.defaultName);
						}
						else
						{
							this.text = oldText;
						}
					}
					// The shared flag is cleared here so the Update path does not show the same
					// warning a second time.
					BannedWords.s_badWordFound = false;
					
					StopCoroutine("CheckBadWords");
					StopCoroutine("BannedWords.ContainsBannedWord");
				}
				// Update may have met the banned-word result first and put the old name back;
				// then the checked text is not the field's any more and is not assigned.
				else if (this.text == text)
				{
					if (Player.Instance != null)
					{
						// Event value 1 means the name was submitted unchanged, 0 means it
						// changed. This is recorded before the name is assigned.
						if (Player.Instance.name == text)
						{
							FashionistaEventTracker.Instance.RegisterEvent("Rename Character", new object[] { 1 });
						}
						else
						{
							FashionistaEventTracker.Instance.RegisterEvent("Rename Character", new object[] { 0 });
						}
						Player.Instance.name = text;
					}
				}
			}
		}
	}
	
}
