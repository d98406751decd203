/*
 * Login popup for the LanvoNo network, reached through a lazily created single instance.
 * Show(callback) sets up the network, stores the callback and pushes the popup, and the Show
 * override fills in remembered credentials and pauses background music. A login click checks the
 * fields, hands the credentials to a native plugin, saves or clears the stored username and
 * password, and logs in. The result either exits with OK or shows a message mapped from the error
 * code. Exit calls the stored callback exactly once.
 */
using System.Runtime.InteropServices;
using UnityEngine;

[AddComponentMenu("UI/Social/LanvoNoLoginUI")]
public class LanvoNoLoginUI : PopUp
{
	public enum DialogResult
	{
		OK,
		Cancel
	}

	public delegate void OnDialogResult(DialogResult dialogResult);

	public UIEZInput username;

	public UIEZInput password;

	public UICheckBox remember;

	public LocalizationKey errorTitle;

	private OnDialogResult mOnDialogResult;

	private FullScreenBusyIndicator mBusyIndicator;

	/// <summary>
	/// Cleared in OnDestroy, so the next access to Instance builds a new popup from the prefab.
	/// </summary>
	private static LanvoNoLoginUI sInstance = null;

	public static LanvoNoLoginUI Instance
	{
		get
		{
			if (sInstance == null)
			{
				// Loads the popup prefab from the given resource path the first time it is needed.
				sInstance = UITools.InstantiatePopUp<LanvoNoLoginUI>("GUI/LanvoNoLogin", "LanvoNoLoginUI");
			}
			return sInstance;
		}
	}

	/// <summary>
	/// Native function in the androidcore library that receives the typed credentials before login.
	/// </summary>
	[DllImport("androidcore")]
	private static extern void UnityOS_APN_SetUserCredential(string username, string password);

	private void OnDestroy()
	{
		// Cleared only when this object is the registered instance, so destroying another copy
		// does not lose the live one.
		if (sInstance == this)
		{
			sInstance = null;
		}
	}

	private void Awake()
	{
		// The popup starts hidden until Show is called.
		Hide();
	}

	private void StartBusyIndicator()
	{
		// Ends any indicator already pushed, so this popup never holds more than one.
		StopBusyIndicator();
		mBusyIndicator = FullScreenBusyIndicator.Push(true);
	}

	private void StopBusyIndicator()
	{
		if (mBusyIndicator != null)
		{
			mBusyIndicator.End();
			mBusyIndicator = null;
		}
	}

	public void Show(OnDialogResult onDialogResult)
	{
		SocialPlugin.SNS_InitSns(SocialPlugin.SNS.LANVONO);
		mOnDialogResult = onDialogResult;
		if (LanvoNoNetwork.Instance != null)
		{
			LanvoNoNetwork.Instance.ReadUserInfo();
		}
		Push();
	}

	public override void Show()
	{
		base.gameObject.SetActiveRecursively(true);
		// Fills the fields from PlayerStats only when the user chose to be remembered.
		if (LanvoNoNetwork.Instance.rememberMe)
		{
			username.text = PlayerStats.Instance.username;
			password.text = PlayerStats.Instance.password;
		}
		Music music = Music.FindBackgroundMusic();
		if (music != null)
		{
			// Music is paused with this popup as the key, and Hide unpauses with the same key.
			music.Pause(this);
		}
	}

	public override void Hide()
	{
		base.gameObject.SetActiveRecursively(false);
		Music music = Music.FindBackgroundMusic();
		if (music != null)
		{
			music.UnPause(this);
		}
	}

	private void OnClickLogin()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			WarningPopUp.ShowOneButton(LocalizationText.GetText("SOME_EXTRA_NETWORKING_TEXT_01"), LocalizationText.GetText("EXTRA_TEXT_035"), LocalizationText.GetText("GLOBAL_OK"));
		}
		else if (CheckUsername() && CheckPassword() && LanvoNoNetwork.Instance != null)
		{
			UnityOS_APN_SetUserCredential(username.text, password.text);
			StartBusyIndicator();
			LanvoNoNetwork.Instance.SaveUserInfo(remember.isChecked, username.text, password.text);
			// When remember is unchecked, the stored credentials are blanked before the profile is
			// saved.
			if (remember.isChecked)
			{
				PlayerStats.Instance.username = username.text;
				PlayerStats.Instance.password = password.text;
			}
			else
			{
				PlayerStats.Instance.username = string.Empty;
				PlayerStats.Instance.password = string.Empty;
			}
			Profile.Instance.Save();
			LanvoNoNetwork.Instance.LoginWithoutUI(OnLoginResult);
		}
	}

	public void OnLoginResult(bool success, int errorCode)
	{
		StopBusyIndicator();
		if (success)
		{
			Exit(DialogResult.OK);
			return;
		}
		// Error code to string ID to localized text. For example, code 49 becomes WrongPassword
		// and then the _02 text.
		string @string = GetString(GetErrorStringID(errorCode));
		WarningPopUp.ShowOneButton(@string, errorTitle.text, LocalizationText.GetText("GLOBAL_OK"));
	}

	/// <summary>
	/// Any code not listed, including zero, maps to Unknown.
	/// </summary>
	public SocialPlugin.StringID GetErrorStringID(int errorCode)
	{
		SocialPlugin.StringID result = SocialPlugin.StringID.LanvoNo_Error_Unknown;
		switch (errorCode)
		{
		case -2:
			result = SocialPlugin.StringID.LanvoNo_Error_NoNetwork;
			break;
		case 46:
			result = SocialPlugin.StringID.LanvoNo_Error_NoUsername;
			break;
		case 47:
			result = SocialPlugin.StringID.LanvoNo_Error_NoPassword;
			break;
		case 67:
			result = SocialPlugin.StringID.LanvoNo_Error_UsernameDNE;
			break;
		case 49:
			result = SocialPlugin.StringID.LanvoNo_Error_WrongPassword;
			break;
		}
		return result;
	}

	private void OnClickCancel()
	{
		Exit(DialogResult.Cancel);
	}

	public override void OnClickBack()
	{
		OnClickCancel();
	}

	private void Exit(DialogResult dialogResult)
	{
		StopBusyIndicator();
		Pop();
		if (mOnDialogResult != null)
		{
			// The callback is cleared before it is invoked, so a second Exit, or one called from
			// inside the callback, does not report twice.
			OnDialogResult onDialogResult = mOnDialogResult;
			mOnDialogResult = null;
			onDialogResult(dialogResult);
		}
	}

	private void OnClickCreateAccount()
	{
		LanvoNoNetwork.LanvoNoUI_GotoCreateAccount();
	}

	private void OnClickForgotPassword()
	{
		LanvoNoNetwork.LanvoNoUI_GotoRecoverPassword();
	}

	private bool CheckUsername()
	{
		bool result = true;
		if (string.IsNullOrEmpty(username.text))
		{
			string @string = GetString(SocialPlugin.StringID.LanvoNo_Error_NoUsername);
			WarningPopUp.ShowOneButton(@string, errorTitle.text, LocalizationText.GetText("GLOBAL_OK"));
			result = false;
		}
		return result;
	}

	private bool CheckPassword()
	{
		bool result = true;
		if (string.IsNullOrEmpty(password.text))
		{
			string @string = GetString(SocialPlugin.StringID.LanvoNo_Error_NoPassword);
			WarningPopUp.ShowOneButton(@string, errorTitle.text, LocalizationText.GetText("GLOBAL_OK"));
			result = false;
		}
		return result;
	}

	private string GetString(SocialPlugin.StringID stringID)
	{
		// IDs without a case of their own fall back to the unknown-error text.
		string result = LocalizationText.GetText("SOME_EXTRA_NETWORKING_TEXT_05");
		switch (stringID)
		{
		case SocialPlugin.StringID.LanvoNo_Error_NoNetwork:
			result = LocalizationText.GetText("SOME_EXTRA_NETWORKING_TEXT_01");
			break;
		case SocialPlugin.StringID.LanvoNo_Error_WrongPassword:
			result = LocalizationText.GetText("SOME_EXTRA_NETWORKING_TEXT_02");
			break;
		case SocialPlugin.StringID.LanvoNo_Error_UsernameDNE:
			result = LocalizationText.GetText("SOME_EXTRA_NETWORKING_TEXT_03");
			break;
		case SocialPlugin.StringID.LanvoNo_Error_ConnectionTimeout:
			result = LocalizationText.GetText("SOME_EXTRA_NETWORKING_TEXT_04");
			break;
		case SocialPlugin.StringID.LanvoNo_Error_Unknown:
			result = LocalizationText.GetText("SOME_EXTRA_NETWORKING_TEXT_05");
			break;
		case SocialPlugin.StringID.LanvoNo_Error_NoUsername:
			result = LocalizationText.GetText("SOME_EXTRA_NETWORKING_TEXT_06");
			break;
		case SocialPlugin.StringID.LanvoNo_Error_NoPassword:
			result = LocalizationText.GetText("SOME_EXTRA_NETWORKING_TEXT_07");
			break;
		case SocialPlugin.StringID.LanvoNo_Error_ForgotPassword_UsernameDNE:
			result = LocalizationText.GetText("SOME_EXTRA_NETWORKING_TEXT_08");
			break;
		case SocialPlugin.StringID.LanvoNo_Error_ConnectionLost:
			result = LocalizationText.GetText("SOME_EXTRA_NETWORKING_TEXT_09");
			break;
		}
		return result;
	}
}
