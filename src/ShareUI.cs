/*
 * A popup that shares text on a social network. Share checks connectivity, stores the text and an
 * exit callback, and calls StartShare. StartShare shares straight to Facebook if logged in, opens
 * the LanvoNo post-to-wall screen if that network is logged in, and otherwise shows the popup so
 * the user can pick a network; the click handlers then log in and continue the same way.
 * OnShareResult passes the result to the network and records tracking on success. Exit stops the
 * busy indicator, pops the popup and fires the callback once. mIsHidden decides whether failures
 * and cancels close the popup automatically.
 */
using UnityEngine;

/// <summary>
/// This is a UI with a list of options for sharing, presumably with different
/// social networks.
/// </summary>
[AddComponentMenu("Scripts/UI/ShareUI")]
public class ShareUI : PopUp
{
	public enum ShareLocations
	{
		MyBlog,
		QuestCompleted,
		LevelUp,
		AchievementCompleted,
		GotGift,
		GotBoyfriend
	}
	public delegate void OnExitDelegate();
	
	/// <summary>
	/// Holds the text, icon and location for one share. The network is recorded only inside Share,
	/// so OnShareResult knows which network received the post.
	/// </summary>
	private class Shareable
	{
		private string mText = null;
		private string mIcon = null;
		private SocialNetwork mSocialNetwork = null;
		private ShareLocations mMessageLocation;
		
		/**********************************************************************
		 * Constructor
		 **/
		public Shareable(string text, string icon, ShareLocations msgLocation)
		{
			mText = text;
			mIcon = icon;
			mMessageLocation = msgLocation;
		}

		public string text { get {return mText;} }
		public string icon { get {return mIcon;} }
		public ShareLocations messageLocation { get {return mMessageLocation;} }
		public SocialNetwork socialNetwork { get {return mSocialNetwork;} }	

		/**********************************************************************
		 * Share() 
		 **/
		public void Share(SocialNetwork socialNetwork, SocialPlugin.OnRequestResult resultDelegate)
		{
			// The network is stored even when null; in that case nothing is sent and no result
			// callback follows.
			mSocialNetwork = socialNetwork;
			if (mSocialNetwork != null)
			{
				mSocialNetwork.Share(mText, resultDelegate);
			}
		}
	}
	
	protected bool mIsActive = false;
	
	private FullScreenBusyIndicator mBusyIndicator = null;
	private bool mIsHidden = false;
	
	private Shareable mCurrentShareable = null;
	private OnExitDelegate mOnExitDelegate = null;	
	
	/**********************************************************************
	 * get: Instance 
	 **/
	static private ShareUI sInstance = null;
	/// <summary>
	/// Created on first access from the GUI/ShareUI resource. OnDestroy clears the field, so the
	/// next access builds a new instance.
	/// </summary>
	static public ShareUI Instance 
	{
		get 
		{
			if (sInstance == null)
			{
				sInstance = UITools.InstantiatePopUp<ShareUI>("GUI/ShareUI", "ShareUI");
			}
			return sInstance;
		}
	}
	
	/**********************************************************************
	 * IsActive()
	 */
	public virtual bool IsActive()
	{
		return mIsActive;
	}
	
	/**********************************************************************
	 * Awake()
	 */
	private void Awake()
	{
		// Starts hidden, so the popup stays inactive until it is pushed.
		Hide();
	}
	
	/**********************************************************************
	 * OnDestroy()
	 */
	private void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}
	
	/**********************************************************************
	 * Share() 
	 **/
	public void Share(string text, string icon, OnExitDelegate onExitDelegate, ShareLocations messageLocation)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			// While offline, only a warning appears; any earlier shareable and exit callback are
			// kept.
			WarningPopUp.ShowOneButton(LocalizationText.GetText("EXTRA_TEXT_041"), LocalizationText.GetText("EXTRA_TEXT_035"), LocalizationText.GetText("GLOBAL_OK"));			
		}
		else 
		{
			text = LocalizationText.ReplaceAutoLineFeedCharacters(text); 
			mOnExitDelegate = onExitDelegate;
			mCurrentShareable = new Shareable(text, icon, messageLocation);
			StartShare();
		}
	}
	
	/**********************************************************************
	 * StartShare()
	 */
	private void StartShare()
	{
		FacebookNetwork fb = FacebookNetwork.Instance;
		LanvoNoNetwork gl = LanvoNoNetwork.Instance;
		// If either network instance is missing, nothing is pushed and the exit callback never
		// runs.
		if (fb != null && gl != null)
		{
			if (fb.IsLoggedIn())
			{
				// Pushed but hidden, so the popup sits on the stack without showing while the
				// share goes ahead.
				mIsHidden = true;
				Push();
				DoShare(fb);	
			}
			else if (gl.IsLoggedIn())
			{
				mIsHidden = true;
				Push();
				StartLanvoNoPostToWall();
			}
			else 
			{
				mIsHidden = false;
				Push();
			}
		}
	}
	
	/**********************************************************************
	 * Show()
	 **/
	public override void Show()
	{
		mIsActive = true;
		// The popup counts as active even when mIsHidden keeps its objects switched off.
		gameObject.SetActiveRecursively(!mIsHidden);
	}
	
	/**********************************************************************
	 * Hide()
	 **/
	public override void Hide() 
	{
		mIsActive = false;
		gameObject.SetActiveRecursively(false);
	}
	
	/**********************************************************************
	 * OnClickFacebook()
	 **/
	private void OnClickFacebook()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			WarningPopUp.ShowOneButton(LocalizationText.GetText("EXTRA_TEXT_041"), LocalizationText.GetText("EXTRA_TEXT_035"), LocalizationText.GetText("GLOBAL_OK"));			
		}
		else 
		{
		FacebookNetwork fb = FacebookNetwork.Instance;
		if (fb != null)
		{
			// The share goes ahead only after a successful login; on failure the popup stays open
			// for another choice.
			fb.LogIn(new SocialNetwork.OnLoginResultDelegate(OnContinueFacebookShare));
		}
		}
		
	}
	
	/**********************************************************************
	 * OnClickIxtarexLive()
	 **/
	private void OnClickIxtarexLive()
	{
		LanvoNoNetwork gl = LanvoNoNetwork.Instance;
		if (gl != null)
		{
			// Unlike the Facebook button, this path does not check connectivity before logging in.
			gl.LogIn(new SocialNetwork.OnLoginResultDelegate(OnContinueIxtarexLiveShare));
		}
	}
	
	/**********************************************************************
	 * OnContinueFacebookShare()
	 **/
	private void OnContinueFacebookShare(bool succeeded, int errorCode)
	{
		if (succeeded)
		{
			FacebookNetwork fb = FacebookNetwork.Instance;
			DoShare(fb);
		}
	}
	
	/************************************************************
	 * OnContinueIxtarexLiveShare()
	 */
	private void OnContinueIxtarexLiveShare(bool succeeded, int errorCode)
	{
		if (succeeded)
		{
			StartLanvoNoPostToWall();
		}
	}
	
	/**********************************************************************
	 * StartLanvoNoPostToWall()
	 */
	private void StartLanvoNoPostToWall()
	{
		if (mCurrentShareable != null)
		{
			LanvoNoPostToWallUI postUI = LanvoNoPostToWallUI.Instance;
			if (postUI != null)
			{
				postUI.Show(mCurrentShareable.text, mCurrentShareable.icon, new LanvoNoPostToWallUI.OnExitPostToWallDelegate(OnExitLanvoNoPostToWall));
			}
		}
		else
		{
			Debug.LogWarning("Nothing to share");
		}
	}
	
	/**********************************************************************
	 * OnExitLanvoNoPostToWall()
	 */
	private void OnExitLanvoNoPostToWall(bool clickOK)
	{
		// OK sends the post; Cancel closes only a hidden popup, so a visible one stays open for
		// another choice.
		if (clickOK)
		{
			DoShare(LanvoNoNetwork.Instance);
		}
		else 
		{
			if (mIsHidden)
			{
				Exit();
			}
		}
	}
	
	/**********************************************************************
	 * StartBusyIndicator()
	 */
	private void StartBusyIndicator(bool showConnecting)
	{
		// Any earlier indicator is ended first, so only one is ever held.
		StopBusyIndicator();
		mBusyIndicator = FullScreenBusyIndicator.Push(showConnecting);
	}
	
	/**********************************************************************
	 * StopBusyIndicator()
	 */
	private void StopBusyIndicator()
	{
		if (mBusyIndicator != null)
		{
			mBusyIndicator.End();
			mBusyIndicator = null;
		}
	}
	
	/**********************************************************************
	 * DoShare() 
	 **/
	private void DoShare(SocialNetwork socialNetwork)
	{
		if (mCurrentShareable != null)
		{
			// Only the LanvoNo path shows a busy indicator; OnShareResult and Exit stop it.
			if (socialNetwork == LanvoNoNetwork.Instance)
			{
				StartBusyIndicator(true);
			}
			mCurrentShareable.Share(socialNetwork, new SocialPlugin.OnRequestResult(OnShareResult));
		}
			else
		{
			Debug.LogWarning("Nothing to share");
		}
	}
	
	/**********************************************************************
	 * OnShareResult()
	 **/
	private void OnShareResult(SocialPlugin.RequestResult result)
	{
		// The indicator is stopped whatever the result.
		StopBusyIndicator();
		if (mCurrentShareable != null && mCurrentShareable.socialNetwork != null)
		{
			mCurrentShareable.socialNetwork.OnShareResult(result);
		}
		if (result.succeeded)
		{
			// Both network instances must exist before the stored network is compared with them.
			if (mCurrentShareable != null 
				&& mCurrentShareable.socialNetwork != null 
				&& FacebookNetwork.Instance !=null 
				&& LanvoNoNetwork.Instance != null)
			{
				if (mCurrentShareable.socialNetwork == FacebookNetwork.Instance)
				{
					FacebookNetwork.Instance.SendBITrackingEvent(true, 0, false);
					// Channel 1 is sent for Facebook and 0 for LanvoNo.
					SendTrackingEvent(1, (int) mCurrentShareable.messageLocation);
				}
				else if (mCurrentShareable.socialNetwork == LanvoNoNetwork.Instance)
				{
					LanvoNoNetwork.Instance.SendBITrackingEvent(true, 0, false);
					SendTrackingEvent(0, (int) mCurrentShareable.messageLocation);
				}
			}
			
			mCurrentShareable = null;
			Exit();
			
			// The quest update runs after Exit, so it comes after the exit callback.
			if( PlayerQuests.Instance != null )
			{
				PlayerQuests.Instance.UpdateFacebookShare();
			}
		}
		else
		{
			// On failure, a visible popup stays open so the user can try again.
			if (mIsHidden)
			{
				Exit();
			}
		}
	}
	
	/**********************************************************************
	 * SendTrackingEvent()
	 */
	private void SendTrackingEvent( int channel, int msgLocation)
	{
		// Sends the channel and the ShareLocations index as the event arguments.
		FashionistaEventTracker.Instance.RegisterEvent( "Share Message", new object[] { channel , msgLocation } );
	}
	
	/**********************************************************************
	 * OnClickBack() 
	 **/
	public override void OnClickBack()
	{
		OnClickExit();
	}
	
	/**********************************************************************
	 * OnClickExit() 
	 **/
	private void OnClickExit() 
	{
		Exit();
	}
	
	/**********************************************************************
	 * Exit() 
	 **/
	private void Exit()
	{
		StopBusyIndicator();
		mCurrentShareable = null;
		Pop();
		if (mOnExitDelegate != null)
		{
			// The callback is cleared before it is invoked, so it runs once, and a callback that
			// starts a new Share keeps its new delegate.
			OnExitDelegate onExit = mOnExitDelegate;
			mOnExitDelegate = null;
			onExit();
		}
	}
}
