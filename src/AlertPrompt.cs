using System;

/// <summary>
/// One wording of a local notification: the alert body and the alert action (the button text),
/// each held as a localization key and read in the current language when the notification is
/// queued. A body may hold a {0} for a name, as the boyfriend reminders use.
/// </summary>
[Serializable]
public class AlertPrompt
{
	[Serializable]
	public class LocalizedText
	{
		public string key;

		public LocalizedText(string key)
		{
			this.key = key;
		}

		public string text
		{
			get { return LocalizationText.GetText(key); }
		}
	}

	public LocalizedText body;
	public LocalizedText action;

	public AlertPrompt(string bodyKey, string actionKey)
	{
		body = new LocalizedText(bodyKey);
		action = new LocalizedText(actionKey);
	}
}
