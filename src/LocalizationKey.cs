/*
 * Serializable text reference: text returns placeholderText while key is null or empty, otherwise
 * the localized string for key.
 */
using System;

[Serializable]
public class LocalizationKey
{
	public string key = string.Empty;
	public string placeholderText = string.Empty;
	
	public LocalizationKey() { }
	public LocalizationKey(string theKey) { key = theKey; }
	
	public string text
	{
		get
		{
			if (string.IsNullOrEmpty(key))
			{
				return placeholderText;
			}
			else
			{
				return LocalizationText.GetText(key);
			}
		}
	}
}
