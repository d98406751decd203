using UnityEngine;

/// <summary>
/// Gives the SpriteText on this object its own size and position in one language; in every other
/// language the size and position it had at start are put back.
/// </summary>
public class ResizeTextByLanguage : MonoBehaviour
{
	public Languages languageToLocalize = Languages.EN;
	public float characterSize = 1f;
	public Vector3 localPosition;

	bool mHaveDefaults = false;
	float mDefaultCharacterSize;
	Vector3 mDefaultLocalPosition;

	void Start()
	{
		updateSizing();
	}

	/// <summary>
	/// The language is read from PlayerPrefs "Language", which LocalizationText writes before it
	/// calls this, so it also works while LocalizationText is still being created.
	/// </summary>
	public void updateSizing()
	{
		SpriteText text = GetComponent<SpriteText>();
		if (text == null)
			return;

		if (!mHaveDefaults)
		{
			mDefaultCharacterSize = text.characterSize;
			mDefaultLocalPosition = transform.localPosition;
			mHaveDefaults = true;
		}

		if ((Languages)PlayerPrefs.GetInt("Language", (int)Languages.EN) == languageToLocalize)
		{
			text.SetCharacterSize(characterSize);
			transform.localPosition = localPosition;
		}
		else
		{
			text.SetCharacterSize(mDefaultCharacterSize);
			transform.localPosition = mDefaultLocalPosition;
		}
	}
}
