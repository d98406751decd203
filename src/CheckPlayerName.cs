/*
 * Each frame, enables the listed scripts only while the trimmed name text is non-empty. On click,
 * an empty name plays a negative sound, shows a warning and falls back to the localized default
 * name; a non-empty name goes to the player object and is saved to the profile together with the
 * character-created flag.
 */
using UnityEngine;

public class CheckPlayerName : MonoBehaviour {
	public SpriteText nameText;
	public SpriteText nameText2;
	public UIPlayerName nameToUpdate;
	public MonoBehaviour[] affectedScripts;
	
	private bool mNameIsEmpty;

	private void Update() {
		if (affectedScripts != null && nameText != null) {
			mNameIsEmpty = string.IsNullOrEmpty(nameText.Text.Trim());
			
			if (affectedScripts != null) {
				foreach (MonoBehaviour script in affectedScripts) {
					if (script != null) {
						script.enabled = !mNameIsEmpty;
					}
				}
			}
		}
	}

	private void OnClick() {
		if (enabled && (nameText != null)) {
			if (string.IsNullOrEmpty(nameText.Text.Trim())) {
				PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Negative);
				WarningPopUp.ShowOneButton(LocalizationText.GetText("EXTRA_TEXT_033"), LocalizationText.GetText("EXTRA_TEXT_035"), LocalizationText.GetText("GLOBAL_OK"));

				// The early return skips the profile writes, so the default name is applied on
				// screen and to the player but is not saved.
				nameText.Text = LocalizationText.GetText(PlayerStats.Instance.defaultName);
				if (nameText2 != null) {
					nameText2.Text = nameText.Text;
				}
				
				if (Player.Instance != null) {
					Player.Instance.name = nameText.Text;
				}
				return;
			}
			
			if (Player.Instance) {
				Player.Instance.name = nameText.Text;
			}
			Profile.Instance.Set("Name", nameText.Text);
			Profile.Instance.Set("IsCharacterCreated", 1);
			
			if (nameText != null && nameToUpdate != null) {
				nameToUpdate.text = nameText.text;
			}
		}
	}
}
