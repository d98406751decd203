/*
 * Implements the LanvoNo social network as one component reached through Instance, which creates
 * its GameObject on first use. Before each external screen opens, the static UI helpers save a
 * logged-in player's login info, raise isInLanvoNoUI and subscribe OnReturningFromLanvoNo, which
 * later lowers the flag. The stored username, password and remember flag are read from the plugin
 * by ReadUserInfo and written back by SaveUserInfo. Logins go through the dialog or
 * LoginWithoutUI, and every result passes through OnLoginResult, which fires the one-shot no-UI
 * callbacks before the base handling.
 */
using UnityEngine;


/// <summary>
/// The LanvoNo social network: a lazily created singleton component, with remembered login info and
/// handling of the external LanvoNo screens.
/// </summary>
public class LanvoNoNetwork : SocialNetwork
{
	public delegate void OnLoginWithoutUIResult (bool succeeded, int errorCode);
	
	/// <summary>
	/// Set only by the Instance getter and cleared only in OnDestroy of that same component.
	/// </summary>
	static LanvoNoNetwork sInstance			= null;
	static bool			 sIsInLanvoNoUI		= false;
	
	/// <summary>
	/// Callbacks are added with +=, so several LoginWithoutUI calls made before a result are all
	/// invoked once by that result.
	/// </summary>
	protected LanvoNoNetwork.OnLoginWithoutUIResult	mOnLoginWithoutUIResult = null;
	
	bool mRememberMe					= false;
	string mUsername					= string.Empty;
	string mPassword					= string.Empty;

	// Public properties
	public string username
    {
        get { return mUsername; }
    }

    public string password
    {
        get { return mPassword; }
    }

	public bool rememberMe
    {
        get { return mRememberMe; }
    }

	public override SocialPlugin.SNS 
	sns
	{
		get { return SocialPlugin.SNS.LANVONO; }
	}

	public override string
	postLink
	{
		get { return SocialPlugin.SNS_GetLanvoNoInviteURL (); }
	}
	
	public override string
	networkName
	{
		get { return LocalizationText.GetText("ONLINE_SNS_IXTAREXLIVE"); }
	}

	public override string 
	iconName
	{
		get { return "IxtarexLive"; }
	}
	
	public override string
	giftPNActionLocKey
	{
		get {return "PN_GIFT_OK_GL";}
	}
	
	protected override string profileKey
	{
		get { return "LanvoNoNetwork"; }
	}
	
	// Static properties
	public static LanvoNoNetwork Instance
	{
		get
		{
			if (sInstance == null)
			{
				GameObject gameObject = new GameObject ("_LanvoNoNetwork");
				// The new component is kept as the singleton, and later Instance reads reuse it
				// until it is destroyed.
				sInstance = gameObject.AddComponent<LanvoNoNetwork>();
			}
			return sInstance;
		}		
	}
    
    public static bool isInLanvoNoUI
    {
        get { return sIsInLanvoNoUI; }
    }

    // Static methods
    public static void StartLanvoNoUI()
    {
        PrepareLanvoNoUI();
        SocialPlugin.SNS_StartLanvoNoUI();
    }

    public static void LanvoNoUI_GotoCreateAccount()
    {
        PrepareLanvoNoUI();
        SocialPlugin.SNS_LanvoNo_GotoCreateAccount();
    }
    
    public static void LanvoNoUI_GotoRecoverPassword()
    {
        PrepareLanvoNoUI();
        SocialPlugin.SNS_LanvoNo_GotoRecoverPassword();
    }
    
    public static void OnReturningFromLanvoNo()
    {
        // Unsubscribes itself, so each PrepareLanvoNoUI call is matched by exactly one return
        // handler.
        SocialPlugin.onReturningFromLanvoNo -= OnReturningFromLanvoNo;
        sIsInLanvoNoUI = false;
    }
    
    static void PrepareLanvoNoUI()
    {
        if (Instance != null && Instance.IsLoggedIn())
        {
            // Saves the login info of a logged-in player before the external LanvoNo screens open.
            SocialPlugin.SNS_LanvoNo_SaveUserInfo(Instance.rememberMe, Instance.username, Instance.password);
        }
        
        // Each public starter calls PrepareLanvoNoUI first, so the flag is raised before the
        // plugin call.
        sIsInLanvoNoUI = true;
        SocialPlugin.onReturningFromLanvoNo += OnReturningFromLanvoNo;
    }

    public void ReadUserInfo()
    {
        mUsername           = SocialPlugin.SNS_LanvoNo_GetUsername();
        mPassword           = SocialPlugin.SNS_LanvoNo_GetPassword();
        // Remember is true when a password is stored or when nothing is stored at all. Username a
        // with an empty password gives false; both empty gives true.
        mRememberMe         = !string.IsNullOrEmpty(mPassword) || (string.IsNullOrEmpty(mUsername) && string.IsNullOrEmpty(mPassword));
    }
    
    public void SaveUserInfo(bool rememberMe, string username, string password)
    {
        mUsername           = username;
        mPassword           = password;
        mRememberMe         = rememberMe;

        SocialPlugin.SNS_LanvoNo_SaveUserInfo(mRememberMe, mUsername, mPassword);
    }

    protected override void StartLogIn (SocialNetwork.OnLoginResultDelegate onLoginResultDelegate)
	{
		// Added with +=, so the delegate passed to each StartLogIn call stays registered alongside
		// earlier ones.
		this.mOnLoginResultDelegate += onLoginResultDelegate;

        LanvoNoLoginUI gliveUI = LanvoNoLoginUI.Instance;
        if (gliveUI != null)
        {
            gliveUI.Show(OnLoginDialogResult);
        }
	}
    
    void OnLoginDialogResult(LanvoNoLoginUI.DialogResult dialogResult)
    {
        // Only Cancel is reported here, as a failure with error code 0; other dialog results make
        // no call from this method.
        if (dialogResult == LanvoNoLoginUI.DialogResult.Cancel)
        {
            base.OnLoginResult(false, 0);
        }
    }
    
    public virtual void LoginWithoutUI(LanvoNoNetwork.OnLoginWithoutUIResult onLoginWithoutUIResult)
    {
    	mOnLoginWithoutUIResult += onLoginWithoutUIResult;
        
    	SendLogIn();
    }
    
    protected override void OnLoginResult (bool succeeded, int errorCode)
    {
    	if (mOnLoginWithoutUIResult != null)
    	{
    		// The callbacks are copied and the field cleared before invoking. A callback that
    		// calls LoginWithoutUI again therefore registers for the next result instead of being
    		// dropped or run for this one.
    		LanvoNoNetwork.OnLoginWithoutUIResult	onLoginWithoutUIResult;
    		onLoginWithoutUIResult = mOnLoginWithoutUIResult;
    		mOnLoginWithoutUIResult = null;
    		onLoginWithoutUIResult(succeeded, errorCode);
    	}

        base.OnLoginResult(succeeded, errorCode);
    }    

    public override void OnShareResult(SocialPlugin.RequestResult result)
	{
		if (result.succeeded)
		{
			WarningPopUp.ShowOneButton (LocalizationText.GetText("EXTRA_TEXT_172"), networkName, LocalizationText.GetText("GLOBAL_OK"));
		}
		else
		{
			WarningPopUp.ShowOneButton (LocalizationText.GetText("EXTRA_TEXT_180"), LocalizationText.GetText("EXTRA_TEXT_035"), LocalizationText.GetText("GLOBAL_OK"));
		}
	}
	
	protected override void Share (string msg, string link, string title, string pictureUrl, string description, SocialPlugin.OnRequestResult resultDelegate)
	{
		// LanvoNo posts are prefixed with a game link heading in HTML.
		msg = "<a href='/glive/games/show-game/gid/1279' class='no_link'><strong>Fashion Icon:&nbsp</strong></a>" + msg;
		SocialPlugin.SNS_LanvoNo_PostOnMyWall (msg, resultDelegate);
	}
	
	protected override void InviteFriend (string uid, string msg, string link, string title, string pictureUrl, string description, SocialPlugin.OnRequestResult resultDelegate)
	{
		FashionistaEventTracker.Instance.RegisterEvent ("Invite Friends", 0);
		// Wraps the message in an anchor: link L and message M give <a href="L">M</a>.
		string linkBuilt = string.Format ("<a href=\"{0}\">{1}</a>", link, msg);
        SocialPlugin.SNS_SendMessageTo (SocialPlugin.SNS.LANVONO, linkBuilt, uid, title, true, resultDelegate);
	}
    
    protected override void OnAwake ()
    {
    	// if not a clone
        if (sInstance == this || sInstance == null)
        {
            // Only the stored singleton, or a component created while none is stored, saves with
            // the profile; any other copy stays unsubscribed.
            Profile.onAboutToSave += Save;
        }
    }
    
    void OnDestroy ()
    {
    	// Matches the OnAwake rule: only the stored singleton clears the static and unsubscribes
    	// Save, so destroying a copy leaves the singleton intact.
    	if (sInstance == this)
    	{
    	    sInstance = null;
        	
        	Profile.onAboutToSave -= Save;
    	}
    }
}
