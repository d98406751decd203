using UnityEngine;

/// <summary>
/// Remote (server) notifications: registering the device with the native layer, and the one-time
/// question that asks the player to turn them on.
/// </summary>
public static class RemotePushNotifications
{
	/// <summary>
	/// PlayerPrefs key set once the player has been asked.
	/// </summary>
	const string PROMPTED_KEY = "RemotePNPrompted";

	public static void Register(bool register)
	{
		if (register)
			PushNotificationPlugin.RegisterRemote();
		else
			PushNotificationPlugin.UnregisterRemote();
	}

	/// <summary>
	/// Asks the player, once per install, whether to turn remote notifications on. Nothing is shown
	/// when they are already on or the question was asked before, so callers may call it every
	/// frame. "Yes" turns the AlertRemote setting on, which registers the device; "No" leaves it off.
	/// </summary>
	public static void DisplayPrompt()
	{
		if (PlayerPrefs.GetInt(PROMPTED_KEY, 0) != 0 || Settings.GetOption(Settings.Options.AlertRemote))
			return;

		PlayerPrefs.SetInt(PROMPTED_KEY, 1);
		LouisePopUpUI.Show(LocalizationText.GetText("PN_REQUEST_PN_REMOTE"),
			LocalizationText.GetText("GLOBAL_NO"), null,
			null, null,
			LocalizationText.GetText("GLOBAL_YES"), new LouisePopUpUI.OnButtonClick(OnClickYes));
	}

	static void OnClickYes()
	{
		Settings.SetOption(Settings.Options.AlertRemote, true);
	}
}
