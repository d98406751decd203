/*
 * Provides the Facebook-specific parts of SocialNetwork: its SNS id, localized name, icon, profile
 * key, push-notification key and a share link built from version, demo and operator codes read
 * from Plugin_addServer. Invites are sent as SocialPlugin game requests and shares as wall posts.
 * A failed share shows a warning popup unless the dialog was dismissed. A single instance is
 * created on demand on its own GameObject, and while it is the stored instance, Save stays
 * subscribed to Profile.onAboutToSave.
 */
using UnityEngine;

public class FacebookNetwork : SocialNetwork
{
	private string mDemoCode = string.Empty;
	private string mOperatorCode = string.Empty;
	private string mVersionName = string.Empty;
	
	#region Singleton
	private static FacebookNetwork sInstance = null;
	/// <summary>
	/// The GameObject and component are created on first access, and the component is stored only
	/// after AddComponent returns.
	/// </summary>
	public static FacebookNetwork Instance { get { if (sInstance == null){ var go = new GameObject("_FacebookNetwork");sInstance = go.AddComponent<FacebookNetwork>();} return sInstance; } }
	#endregion
	
	public override SocialPlugin.SNS sns { get { return SocialPlugin.SNS.FACEBOOK; } }
	
	public override string postLink 
	{ 
		get 
		{
			// Each code is fetched once and then cached, but a code that comes back empty is
			// fetched again on every read.
			if (string.IsNullOrEmpty(mVersionName))
			{
				mVersionName = Plugin_addServer.getVersionName();
			}
			if (string.IsNullOrEmpty(mDemoCode))
			{
				mDemoCode = Plugin_addServer.getDemoCode();
			}
			if (string.IsNullOrEmpty(mOperatorCode))
			{
				mOperatorCode = Plugin_addServer.getOperatorCode();
			}
			// The demo code fills both the from and the game parameters.
			return  "http://ingameads.example/redir/?from=" + mDemoCode + "&op=" + mOperatorCode + "&game=" + mDemoCode + "&ver=" + mVersionName + "&lg=LAN&country=COUN&d=DEV&f=FIRMWARE&udid=PHONEID&ctg=FBOOK|true";
		}        
	}
	
#region Abstract interface implementation

	public override string networkName { get { return LocalizationText.GetText("ONLINE_SNS_FACEBOOK"); } }
	public override string iconName { get { return "Facebook"; } }
	
#endregion
	
	
#region Call backs
	public override string giftPNActionLocKey { get { return "PN_GIFT_OK_FB"; } }
	
#endregion
	
	protected override string profileKey { get { return "FacebookNetwork"; } }
	
	protected override void InviteFriend( string uid, string msg, string link, string title, string pictureUrl, string description, SocialPlugin.OnRequestResult resultDelegate )
	{
		FashionistaEventTracker.Instance.RegisterEvent("Invite Friends", new object[] {1});
		// Only uid and msg reach the request; link, title, picture and description are dropped,
		// and the event is counted before any result is known.
		SocialPlugin.SNS_SendGameRequestToFriend(sns,uid,msg,resultDelegate);
	}

	/// <summary>
	/// msg is passed twice, and a localized title replaces the title argument.
	/// </summary>
	protected override void Share( string msg, string link, string title, string pictureUrl, string description, SocialPlugin.OnRequestResult resultDelegate )
	{
		// Share a post.
		PostMessageToWall(msg,link,msg,pictureUrl,description,string.Empty,LocalizationText.GetText("FACEBOOK_POST_TITLE"),resultDelegate);
	}
	
	public override void OnShareResult(SocialPlugin.RequestResult result)
	{
		if ( result.succeeded )
		{
		}
		else if ( result.errorCode != (int)SocialPlugin.SNSErrorCode.SNS_ERROR_NONE && result.errorCode != (int)SocialPlugin.SNSErrorCode.SNS_ERROR_DIALOG_DISMISSED )
		{
			// Error popup.
			WarningPopUp.ShowOneButton(LocalizationText.GetText("EXTRA_TEXT_180"), LocalizationText.GetText("EXTRA_TEXT_035"),LocalizationText.GetText("GLOBAL_OK"));
		}
	}

#region MonoBehaviour Callbacks
	protected override void OnAwake()
	{
		// A null sInstance lets a component subscribe before Instance has stored it; a later
		// component that is not the stored one never subscribes, so Save is added only once.
		if( this == sInstance || sInstance == null )
		{
			// We register to onAboutToSave in OnAwake cos we don't wanna event to be added a billion times if the object is recreated a billion times.
			Profile.onAboutToSave += Save;
		}
	}

	void OnDestroy()
	{
		if ( this == sInstance )
		{
			sInstance = null;

			Profile.onAboutToSave -= Save;
		}
	}
#endregion
}
