/*
 * Base component for one social network. After login, each Update drives four retrying request
 * tasks, for UID, name, avatar and friends. The avatar and friends tasks are only created once the
 * UID callback has filled mUID. The friends result rebuilds followers and friends, refreshes a
 * cached follower list that is persisted with the cached UID, reports new followers in a popup and
 * through achievements and quests, and broadcasts both lists on a static event. Login, logout and
 * login failures are also sent to an event tracker.
 */
using System.Collections.Generic;
using UnityEngine;

using static Blog;

public class SNSRequestUIDTask : SocialNetwork.AsyncTask
{
    public SNSRequestUIDTask(SocialPlugin.SNS sns, ResultDelegate resultDelegate) : base(sns, resultDelegate)
    {}

    protected override void OnUpdate()
    {
        // None sends the request and moves to InProgress. OnResult then moves the task to
        // Succeeded or Failed. Failed goes back to None once the retry timer reaches zero, so the
        // request is sent again on the following Update, and Succeeded stays as it is.
        switch (mState)
        {
            case State.None:
                mState = State.InProgress;
                SocialPlugin.SNS_RequestUID(mSNS, OnResult);
                break;

            case State.Failed:
                if (CanRetry()) { mState = State.None; }
                break;

            case State.Succeeded:
            default: break;
        }
    }
}

public class SNSRequestNameTask : SocialNetwork.AsyncTask
{
    public SNSRequestNameTask(SocialPlugin.SNS sns, ResultDelegate resultDelegate) : base(sns, resultDelegate)
    {}
    
    protected override void OnUpdate()
    {
        // Same retry cycle as SNSRequestUIDTask, for the player's name.
        switch (mState)
        {
            case State.None:
                mState = State.InProgress;
                SocialPlugin.SNS_RequestName(mSNS, OnResult);
                break;
            
            case State.Failed:
                if (CanRetry()) { mState = State.None; }
                break;
            
            case State.Succeeded:
            default: break;
        }
    }
}

public class SNSRequestAvatarTask : SocialNetwork.AsyncTask
{
    /// <summary>
    /// Fixed at construction, so a later UID change does not reach this task until the task is
    /// replaced.
    /// </summary>
    private string mUID = string.Empty;
	
    public SNSRequestAvatarTask(SocialPlugin.SNS sns, string uid, ResultDelegate resultDelegate) : base(sns, resultDelegate)
    {
        mUID = uid;
    }
    
    protected override void OnUpdate()
    {
        switch (mState)
        {
            case State.None:
                mState = State.InProgress;
                SocialPlugin.SNS_RequestAvatar(mSNS, mUID, OnResult);
                break;
            
            case State.Failed:
                if (CanRetry()) { mState = State.None; }
                break;
            
            case State.Succeeded:
            default: break;
        }
    }
}

public class SNSRequestFriendsTask : SocialNetwork.AsyncTask
{
    public SNSRequestFriendsTask(SocialPlugin.SNS sns, ResultDelegate resultDelegate) : base(sns, resultDelegate)
    {}
    
    protected override void OnUpdate()
    {
        // Same retry cycle as SNSRequestUIDTask, for the friend list.
        switch (mState)
        {
            case State.None:
                mState = State.InProgress;
                SocialPlugin.SNS_RequestFriends(mSNS, OnResult);
                break;
            
            case State.Failed:
                if (CanRetry()) { mState = State.None; }
                break;
            
            case State.Succeeded:
            default: break;
        }
    }
}

public abstract class SocialNetwork : Blog.BlogSerializer.SerializableMonoBehaviour
{
    public delegate void OnLoginResultDelegate(bool succeeded, int errorCode);
	protected OnLoginResultDelegate mOnLoginResultDelegate = null;

	public abstract class AsyncTask
    {
        public enum State { None, InProgress, Failed, Succeeded }
        
        public delegate void ResultDelegate(SocialPlugin.RequestResult result);
        protected State mState = State.None;
        
        /// <summary>
        /// In seconds, because the timer is decreased by Time.deltaTime.
        /// </summary>
        protected float mRetryInterval = 30.0f;
        protected float mRetryTimer = 0.0f;

        protected SocialPlugin.SNS mSNS = SocialPlugin.SNS.NONE;
        
        protected ResultDelegate mResultDelegate = null;
        
        public AsyncTask(SocialPlugin.SNS sns, ResultDelegate resultDelegate)
        {
            mSNS            = sns;
            mResultDelegate = resultDelegate;
        }
        
        public State state { get { return mState; } }

        /// <summary>
        /// The task still records its state when the plugin answers, but no handler is called.
        /// </summary>
        public void RemoveDelegate()
        {
            mResultDelegate = null;
        }
        
        /// <summary>
        /// The timer ticks before OnUpdate. After a failure sets it to 30, at 60 fps it reaches
        /// zero after about 1800 frames, and Mathf.Max keeps it from going below zero.
        /// </summary>
        public void Update()
        {
            UpdateRetryTimer();
            OnUpdate();
        }
        
        protected void UpdateRetryTimer()
        {
            if (mRetryTimer > 0.0f)
            {
                mRetryTimer = Mathf.Max(mRetryTimer - Time.deltaTime, 0.0f);
            }
        }

        protected void ResetRetryTimer()
        {
            mRetryTimer = mRetryInterval;
        }

        protected bool CanRetry()
        {
            return mRetryTimer <= 0.0f;
        }

        /// <summary>
        /// The state is set before the delegate runs, so a delegate that reads state already sees
        /// the outcome.
        /// </summary>
        protected void OnResult(SocialPlugin.RequestResult result)
        {
            if (result.succeeded) { mState = State.Succeeded; }
            else
            {
                ResetRetryTimer();
                mState = State.Failed;
            }
            
            if (mResultDelegate != null)
            {
                mResultDelegate(result);
            }
        }

        protected abstract void OnUpdate();
    }

	public delegate void OnFriendsUpdated(SocialPlugin.SNS sns, List<Friend> friends, List<Follower> followers);
    /// <summary>
    /// Static and shared by every network; the sns argument tells subscribers which network sent
    /// the lists.
    /// </summary>
    public static event OnFriendsUpdated onFriendsUpdated;
    public List<Friend> friends { get { return mFriends; } }
	
    public List<Follower> followers { get { return mFollowers; } }
    public List<CachedFollower> cachedFollowers { get { return mCachedFollowers; } }
    public SocialAvatar avatar { get { return mAvatar; } }
	
	protected List<Friend>			mFriends		= new List<Friend>();
	protected List<Follower>		mFollowers		= new List<Follower>();
	protected List<CachedFollower>	mCachedFollowers= new List<CachedFollower>();
	/// <summary>
	/// Taken around the clearing and refilling of mFollowers in OnRequestFriendsResult.
	/// </summary>
	public System.Object FollowerLock = new System.Object();
    
    private SocialAvatar mAvatar = new SocialAvatar();

    public string uid { get { return mUID; } }
    public string cachedUID { get { return mCachedUID; } }
    
    private string mUID = string.Empty;
    /// <summary>
    /// SetUID only overwrites it with non-empty values, so Reset and logout keep it.
    /// </summary>
    private string mCachedUID = string.Empty; // gets saved

    public virtual string postPictureUrl { get { return "http://cdn.example/games/mobile/fashionista/post_icon_app.png"; } }
    /// <summary>
    /// Overridable defaults for share and invite posts; the share title falls back to the invite
    /// title.
    /// </summary>
    public virtual string postTitle { get { return invitePostTitle; } }
    public virtual string postDescription { get { return string.Empty; } }
    public virtual string invitePostMsg { get { return LocalizationText.GetText("FACEBOOK_POST_CALLTOACTION"); } }
    public virtual string invitePostTitle { get { return LocalizationText.GetText("FACEBOOK_POST_TITLE"); } }
    public virtual string invitePostDescription { get { return string.Empty; } }

    /// <summary>
    /// Each task is null until the first Update after login. ResetTasks sets them back to null, and
    /// the next logged-in Update recreates them.
    /// </summary>
    private SNSRequestUIDTask mRequestUIDTask;
    private SNSRequestNameTask mRequestNameTask;
    private SNSRequestAvatarTask mRequestAvatarTask;
    private SNSRequestFriendsTask mRequestFriendsTask;
    
    private enum InitializationState
    {
        None,
        RequestUID,
        RequestName,
        RequestAvatar,
        RequestFriends,
        Initialized
    }

    public abstract SocialPlugin.SNS sns { get; }
    public abstract string networkName { get; }
    public abstract string iconName { get; }
    public abstract string giftPNActionLocKey { get; }
    public abstract string postLink { get; }

    public virtual void OnShareResult(SocialPlugin.RequestResult result)
    {}

    protected abstract void Share(string msg, string link, string title, string pictureUrl, string description, SocialPlugin.OnRequestResult resultDelegate);
    protected abstract void InviteFriend(string uid, string msg, string link, string title, string pictureUrl, string description, SocialPlugin.OnRequestResult resultDelegate);
    
    /// <summary>
    /// True only when all four tasks exist and have succeeded. It stays false before the UID
    /// arrives, because the avatar and friends tasks do not exist yet.
    /// </summary>
    public virtual bool IsInitialized()
    {
        return (mRequestUIDTask != null && mRequestUIDTask.state == SocialNetwork.AsyncTask.State.Succeeded) &&
               (mRequestNameTask != null && mRequestNameTask.state == SocialNetwork.AsyncTask.State.Succeeded) &&
               (mRequestAvatarTask != null && mRequestAvatarTask.state == SocialNetwork.AsyncTask.State.Succeeded) &&
               (mRequestFriendsTask != null && mRequestFriendsTask.state == SocialNetwork.AsyncTask.State.Succeeded);
    }
    
    /// <summary>
    /// True while any task is in Failed; it turns false again once the retry timer sends that task
    /// back to None.
    /// </summary>
    public virtual bool IsFailed()
    {
        return (mRequestUIDTask != null && mRequestUIDTask.state == SocialNetwork.AsyncTask.State.Failed) ||
               (mRequestNameTask != null && mRequestNameTask.state == SocialNetwork.AsyncTask.State.Failed) ||
               (mRequestAvatarTask != null && mRequestAvatarTask.state == SocialNetwork.AsyncTask.State.Failed) ||
               (mRequestFriendsTask != null && mRequestFriendsTask.state == SocialNetwork.AsyncTask.State.Failed);
    }

    public virtual void DumpStates()
    {
        NativeUtils.NativeLog(" mRequestUIDTask: " + (mRequestUIDTask != null ? mRequestUIDTask.state.ToString() : "null"));
        NativeUtils.NativeLog(" mRequestNameTask: " + (mRequestNameTask != null ? mRequestNameTask.state.ToString() : "null"));
        NativeUtils.NativeLog(" mRequestAvatarTask: " + (mRequestAvatarTask != null ? mRequestAvatarTask.state.ToString() : "null"));
        NativeUtils.NativeLog(" mRequestFriendsTask: " + (mRequestFriendsTask != null ? mRequestFriendsTask.state.ToString() : "null"));
    }

    private bool mIsLoggedIn = false;
    /// <summary>
    /// The plugin is asked on every call; the field only mirrors its latest answer.
    /// </summary>
    public bool IsLoggedIn()
    {
        bool isLoggedInNow = SocialPlugin.SNS_IsLoggedIn(sns);
        if (isLoggedInNow != mIsLoggedIn)
        {
            mIsLoggedIn = isLoggedInNow;
        }
        return mIsLoggedIn;
    }
    
    /// <summary>
    /// mCachedFollowers and mCachedUID survive, because SetUID with an empty string leaves the
    /// cached UID alone.
    /// </summary>
    public virtual void Reset()
    {
        ResetTasks();

        mFriends.Clear();
        mFollowers.Clear();
        mAvatar.Reset();

        SetUID(string.Empty);

		m_IsFolloversLoad  = false;
		m_IsUIDLoad		   = false;
		m_IsLoginBIEventSends = false;
    }

    /// <summary>
    /// Subscribes to the plugin's result event, loads the persisted cache from Profile, then runs
    /// the subclass hook.
    /// </summary>
    private void Awake()
    {
        SocialPlugin.onSNSRequestResult += OnSNSRequestResult;

        Load(Profile.Instance);

        OnAwake();
    }

    protected virtual void OnAwake()
    {
    }

    protected override void Read(BlogSerializer serializer)
    {
        // The read order must match Write.
        serializer.ReadList(ref mCachedFollowers);
        serializer.Read(ref mCachedUID);
    }

    protected override void Write(BlogSerializer serializer)
    {
        serializer.WriteList(mCachedFollowers);
        serializer.Write(mCachedUID);
    }
    
	/// <summary>
	/// When already logged in, the callback gets success with error code 0 right away, without a
	/// Reset.
	/// </summary>
	public virtual void LogIn(OnLoginResultDelegate onLoginResultDelegate) 
	{
		if (!IsLoggedIn())
		{
			Reset();
			StartLogIn(onLoginResultDelegate);
		}
		else if (onLoginResultDelegate != null)
		{
			onLoginResultDelegate(true, 0);
		}
	}
	
	protected virtual void StartLogIn(OnLoginResultDelegate onLoginResultDelegate) 
	{
		// Callbacks are combined, so several pending logins share one result; OnLoginResult(bool,
		// int) clears them.
		mOnLoginResultDelegate += onLoginResultDelegate;
		SendLogIn();
	}
	
	protected virtual void SendLogIn()
	{
		// Login is only sent when SNS_InitSns reports success.
		if (SocialPlugin.SNS_InitSns(sns)) 
		{
			SocialPlugin.SNS_Login(sns, OnLoginResult);
		}
	}

    public void LogOut(SocialPlugin.OnRequestResult resultDelegate)
    {
        // Sent with isLogout true, before the plugin logout.
        SendBITrackingEvent(false, 0, true);
        SocialPlugin.SNS_Logout(sns, resultDelegate);
		// Clearing this lets Update send the login tracking event again after the next login.
		m_IsLoginBIEventSends = false;
		m_IsFolloversLoad	 = false;
		m_IsUIDLoad			 = false;		
    }

    protected void PostMessageToWall(string msg, string link, string title, string pictureUrl, string description, string actionLabel, string gameName, SocialPlugin.OnRequestResult resultDelegate)
    {
        SocialPlugin.SNS_PostMessageToWall(sns, msg, link, title, pictureUrl, description, actionLabel, gameName, resultDelegate);
    }

    protected void PostMessageToWallWithoutDialog(string msg, string link, string title, string pictureUrl, string description)
    {
        SocialPlugin.SNS_PostMessageToWallWithoutDialog(sns, msg, link, title, pictureUrl, description);
    }

    protected void PostMessageToFriendsWall(string uid, string msg, string link, string title, string pictureUrl, string description)
    {
        SocialPlugin.SNS_PostMessageToFriendsWall(sns, uid, msg, link, title, pictureUrl, description);
    }

    /// <summary>
    /// Setting mUID here lets UpdateRequestAvatar and UpdateRequestFriends create their tasks on a
    /// later Update.
    /// </summary>
    private void OnRequestUIDResult(SocialPlugin.RequestResult result)
    {
        if (result.succeeded)
        {
            string uid = SocialPlugin.SNS_GetUID(sns);
            SetUID(uid);

			m_IsUIDLoad = true;
        }
    }
    
	/// <summary>
	/// The plugin list queried with true gives followers, and with false gives friends. A friend
	/// UID already in mFollowers is left out of mFriends; for example, followers {a, b} and friends
	/// {b, c} give mFriends {c}. SetCachedFollowers runs after the followers are rebuilt and before
	/// the friends are, because it compares the new followers with the old cache. On failure
	/// nothing changes, and the task's retry sends the request again.
	/// </summary>
	private void OnRequestFriendsResult(SocialPlugin.RequestResult result)
    {
		if( result.succeeded )
		{
	        lock( FollowerLock )
	        {
	            mFollowers.Clear();
				
				uint numFollowers = SocialPlugin.SNS_GetNumFriends(sns, true);
				for (uint i = 0; i < numFollowers; ++i)
            	{
            	    Follower follower = new Follower(SocialPlugin.SNS_GetFriendUID(sns, i, true), sns, this);
            	    mFollowers.Add(follower);
            	}
			
				mFollowers.Sort(Friend.SortByName);
	        }
			
			SetCachedFollowers();
			
	        mFriends.Clear();
			
	        uint numFriends = SocialPlugin.SNS_GetNumFriends(sns, false);
	        for (uint i = 0; i < numFriends; ++i)
	        {
	            string friendUID = SocialPlugin.SNS_GetFriendUID(sns, i, false);
				
	            if (mFollowers.Find(follower => follower.uid == friendUID) == null) 
	                mFriends.Add(new Friend(friendUID, sns, this));
	        }
			
	        mFriends.Sort(Friend.SortByName);
			
		    SendFriendsUpdated(sns, mFriends, mFollowers);
		}
    }

    private void UpdateRequestUID()
    {
        if (mRequestUIDTask == null)
        {
            mRequestUIDTask = new SNSRequestUIDTask(sns, OnRequestUIDResult);
        }
        
        if (mRequestUIDTask != null)
        {
            mRequestUIDTask.Update();
        }
    }

    private void UpdateRequestName()
    {
        if (mRequestNameTask == null)
        {
			// No handler is given, so only this task's state matters, through IsInitialized and
			// IsFailed.
			mRequestNameTask = new SNSRequestNameTask(sns, null);			
        }
        
        if (mRequestNameTask != null)
        {
            mRequestNameTask.Update();
        }
    }

    private void UpdateRequestAvatar()
    {
        // Needs a non-empty mUID, because the avatar request is made for that UID.
        if (mRequestAvatarTask == null && !string.IsNullOrEmpty(mUID))
        {
            mRequestAvatarTask = new SNSRequestAvatarTask(sns, mUID, null);
        }
        
        if (mRequestAvatarTask != null)
        {
            mRequestAvatarTask.Update();
        }
    }

    private void UpdateRequestFriends()
    {
        if (mRequestFriendsTask == null && !string.IsNullOrEmpty(mUID))
        {
            mRequestFriendsTask = new SNSRequestFriendsTask(sns, OnRequestFriendsResult);
        }

        if (mRequestFriendsTask != null)
        {
            mRequestFriendsTask.Update();
        }
    }

    /// <summary>
    /// Dropping the delegates before setting the tasks to null stops answers to requests sent
    /// before the reset from reaching the handlers.
    /// </summary>
    private void ResetTasks()
    {
        if (mRequestUIDTask != null)
        {
            mRequestUIDTask.RemoveDelegate();
            mRequestUIDTask = null; // remove & set to null mean waiting for the next try
        }
        
        if (mRequestNameTask != null)
        {
            mRequestNameTask.RemoveDelegate();
            mRequestNameTask = null; // remove & set to null mean waiting for the next try
        }
        
        if (mRequestAvatarTask != null)
        {
            mRequestAvatarTask.RemoveDelegate();
            mRequestAvatarTask = null; // remove & set to null mean waiting for the next try
        }

        if (mRequestFriendsTask != null)
        {
            mRequestFriendsTask.RemoveDelegate();
            mRequestFriendsTask = null; // remove & set to null mean waiting for the next try
        }
    }
    
    /// <summary>
    /// SNS_Update and UpdateAvatar run on every frame, even when logged out; the task updates run
    /// only while logged in.
    /// </summary>
    protected void Update()
    {
        if (IsLoggedIn())
        {
            UpdateRequestUID();
            UpdateRequestName();
            UpdateRequestAvatar();
            UpdateRequestFriends();
			
			if (!m_IsLoginBIEventSends && !string.IsNullOrEmpty(uid) && !string.IsNullOrEmpty(SocialPlugin.SNS_GetName(sns)))
			{
				// Send BI event once the UID and the network name are available
				// This is to make sure that once the user has logged in we pass valid information to the BI
				SendBITrackingEvent(true, 0,false);
				// Cleared in Reset and LogOut, so the event is sent once for each login.
				m_IsLoginBIEventSends = true;
			}
        }
		

		SocialPlugin.SNS_Update();
        UpdateAvatar();
    }
    
    private void UpdateAvatar()
    {
        if (mAvatar != null)
        {
            mAvatar.Update(IsLoggedIn(), sns, mUID, false);
        }
    }
	
	/// <summary>
	/// Copies the old cache, rebuilds it from the current followers, and collects the names of
	/// followers whose UID was not in the old cache. Because the cache is loaded from Profile on
	/// Awake, followers gained between sessions count as new, and with an empty cache every
	/// follower counts as new. The popup text key depends on how many are new: one, two, three, or
	/// four and more. For example, six new followers use EXTRA_TEXT_085 with the first four names.
	/// </summary>
	private void SetCachedFollowers()
	{
		// Taken before the rebuild, so UpdateFollowerCounts can compare the old size with the new
		// one.
		int initialNumCachedFollowers = mCachedFollowers != null ? mCachedFollowers.Count : 0;
		int finalNumCachedFollowers	  = 0;

		List<CachedFollower> newCachedFollwers = new List<CachedFollower>(mCachedFollowers);
		List<string> newFollowersName = new List<string>();

		mCachedFollowers	= new List<CachedFollower>();

		if (mCachedFollowers != null && mFollowers != null && newCachedFollwers != null && newFollowersName != null)
		{
			foreach (Follower follower in mFollowers)
			{
				if (follower != null)
				{
					CachedFollower cachedFollower = new CachedFollower(follower.uid);
					
					mCachedFollowers.Add(cachedFollower);
					
					if (newCachedFollwers.Find(cf => cf.mUID == follower.uid) == null)
						newFollowersName.Add(follower.name);
				}
			}

			m_IsFolloversLoad  = true;
			// Counts only non-null followers.
			finalNumCachedFollowers = mCachedFollowers.Count;
			// Check for follower related achievements
			UpdateFollowerCounts(initialNumCachedFollowers, finalNumCachedFollowers);

			string message = string.Empty;
			string snsName = networkName;
			
			if (newFollowersName.Count == 1)
			{
				message = string.Format(LocalizationText.GetText("EXTRA_TEXT_082"), newFollowersName[0]);
			}
			else if (newFollowersName.Count == 2)
			{
				message = string.Format(LocalizationText.GetText("EXTRA_TEXT_083"), newFollowersName[0], newFollowersName[1]);
			}
			else if (newFollowersName.Count == 3)
			{
				message = string.Format(LocalizationText.GetText("EXTRA_TEXT_084"), newFollowersName[0], newFollowersName[1], newFollowersName[2]);
			}
			else if (newFollowersName.Count >= 4)
			{
				message = string.Format(LocalizationText.GetText("EXTRA_TEXT_085"), newFollowersName[0], newFollowersName[1], newFollowersName[2], newFollowersName[3]);
			}

			// With no new names, the message stays empty and no popup or sound plays.
			if (!string.IsNullOrEmpty(message))
			{
				PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Friend);
				WarningPopUp.ShowOneButton(message, snsName, LocalizationText.GetText("GLOBAL_OK"));
	
			}

			if (PlayerQuests.Instance != null)
			{
				PlayerQuests.Instance.UpdateLoginToSocialNetwork();
			}
		}		
	}

	/// <summary>
	/// The achievement is advanced with the total, and the quest once per net gained follower. For
	/// example, going from 5 to 8 calls UpdateFollowerAdded three times. Losing two followers and
	/// gaining two gives a delta of 0, so no quest update happens.
	/// </summary>
	public void UpdateFollowerCounts(int prevNumFollowers, int currNumFollowers)
	{
		int followerDelta = currNumFollowers - prevNumFollowers;
		Achievement.Advance<ACMsPopular>(currNumFollowers);

		// Check if we increased our follower count, if we did then update the requirements of the quest
		if (followerDelta > 0)
		{
			for (int i = 0; i < followerDelta; i++)
			{
				if (PlayerQuests.Instance)
				{
					PlayerQuests.Instance.UpdateFollowerAdded();
				}
			}
		}
	}
	
	private bool m_IsFolloversLoad  = false;
	private bool m_IsUIDLoad		= false;
	private bool m_IsLoginBIEventSends = false;	// To avoid sending multiple events once logged in.
	
	
    private FullScreenBusyIndicator mBusyIndicator;

    /// <summary>
    /// Only one indicator is kept: any previous one is ended first. OnSNSRequestResult ends it when
    /// any result arrives for this network.
    /// </summary>
    private void StartBusyIndicator()
    {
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
    
    /// <summary>
    /// Fills in the network's invite defaults and shows the busy indicator while the request runs.
    /// </summary>
    public void InviteFriend(string friendUid, SocialPlugin.OnRequestResult resultDelegate)
    {
        StartBusyIndicator();
        InviteFriend(friendUid, invitePostMsg, postLink, invitePostTitle, postPictureUrl, invitePostDescription, resultDelegate);
    }
    
    /// <summary>
    /// Uses the network's post defaults and does not show the busy indicator.
    /// </summary>
    public void Share(string text, SocialPlugin.OnRequestResult resultDelegate)
    {
        Share(text, postLink, postTitle, postPictureUrl, postDescription, resultDelegate);
    }

    public void UpdateNetworkIcon(UIStateToggle btnNetworkIcon)
    {
        if (btnNetworkIcon != null)
        {
            btnNetworkIcon.SetState(iconName);
        }
    }
    
    protected void OnLoginResult(SocialPlugin.RequestResult result)
    {
        // Success needs both the plugin result and a logged-in state at this moment.
        bool success = result.succeeded && IsLoggedIn();

        if (success)
        {
            // Starts the UID and name tasks at once, so they do not wait for the next Update.
            UpdateRequestUID();
            UpdateRequestName();

            if (ShareUI.Instance != null && ShareUI.Instance.IsPushed()) { ShareUI.Instance.OnClickBack(); }
        }

		// The tracking event is sent only when the plugin reports failure. A plugin success
		// without a login state still gives the callback false, but sends no event.
		if (!result.succeeded)
		{
			// Send BI Event
			SendBITrackingEvent(false, result.errorCode, false);
		}

		OnLoginResult(success, result.errorCode);
    }

    protected virtual void OnLoginResult(bool succeeded, int errorCode)
    {
		if (mOnLoginResultDelegate != null)
		{
			// Copied and cleared before the call, so a callback that calls LogIn again registers
			// for a fresh result.
			OnLoginResultDelegate onLoginResultDelegate = mOnLoginResultDelegate;
			
			mOnLoginResultDelegate = null;
			
			onLoginResultDelegate(succeeded, errorCode);
		}
    }

    /// <summary>
    /// Any request type and outcome for this network ends the busy indicator; results for other
    /// networks are ignored.
    /// </summary>
    private void OnSNSRequestResult(SocialPlugin.SNS network, SocialPlugin.SNSRequestType snsRequestType, bool success, int errorCode)
    {
        if (sns != network)
        {
            return;
        }
        
        StopBusyIndicator();
    }

    private void SetUID(string uid)
    {
        mUID = uid;
        
        if (!string.IsNullOrEmpty(uid))
        {
            mCachedUID = uid;
        }
    }
    
    /// <summary>
    /// Replaces both lists with numbered entries, for example fake_friend_0 and fake_friend_1 for
    /// 2. It then runs the same cache, popup and broadcast path as a real result, so the fake
    /// followers are reported as new.
    /// </summary>
    public void CreateFakeFriends(int numPhonies)
    {
        mFriends = new List<Friend>();
        for (uint index = 0; index < numPhonies; ++index)
        {
            Friend friend = new Friend("fake_friend_" + index, sns, this);
            friend.name = "Fake Friend " + index;
            mFriends.Add(friend);
        }
        
        mFollowers = new List<Follower>();
        for (uint index = 0; index < numPhonies; ++index)
        {
            Follower follower = new Follower("fake_follower_" + index, sns, this);
            follower.name = "Fake Follower " + index;
            mFollowers.Add(follower);
        }
        
        SetCachedFollowers();

        SendFriendsUpdated(sns, mFriends, mFollowers);
    }
    
    private static void SendFriendsUpdated(SocialPlugin.SNS sns, List<Friend> friends, List<Follower> followers)
    {
        if (onFriendsUpdated != null)
        {
            onFriendsUpdated(sns, friends, followers);
        }
    }

    /// <summary>
    /// Returns null for any network other than the two handled here.
    /// </summary>
    public static SocialNetwork GetNetwork(SocialPlugin.SNS sns)
    {
        SocialNetwork network = null;
        
        if (sns == SocialPlugin.SNS.LANVONO)
        {
            network = LanvoNoNetwork.Instance;
        }
        else if (sns == SocialPlugin.SNS.FACEBOOK)
        {
            network = FacebookNetwork.Instance;
        }

        return network;
    }

    /// <summary>
    /// Checks the persisted cached list, so it can answer before the live follower list has loaded.
    /// </summary>
    public static bool IsFollower(SocialPlugin.SNS sns, string uid)
    {
        bool isFollower = false;
        SocialNetwork network = GetNetwork(sns);
        if (network != null && network.cachedFollowers != null)
        {
            isFollower = (network.cachedFollowers.Find(follower => follower.mUID == uid) == null) ? false : true;
        }
        return isFollower;
    }
    /// <summary>
    /// There are three branches: logout, success, and failure. On success, the event's arguments
    /// differ depending on whether a share or post UI is open, since a connection then counts as a
    /// share rather than a login. On failure, the UID is replaced by "None", and the network name
    /// is also "None" when it is empty. The numeric arguments are passed to the tracker as they
    /// stand.
    /// </summary>
    public void SendBITrackingEvent(bool succeeded, int errorCode, bool isLogout)
    {
		// Get the Social Network Name
		string networkname = SocialPlugin.SNS_GetName(sns);
		// Get the Social Network UID
		string uidnetwork = uid;

        // Id tags used by the event tracker: 1 for the FACEBOOK network and 0 otherwise; LANVONO
        // ids also get a "lanvono:" prefix.
        int networkid = 0;
        if (sns == SocialPlugin.SNS.FACEBOOK)
        {
            networkid = 1;
        }
		else if (sns == SocialPlugin.SNS.LANVONO)
		{
            networkid = 0;
			uidnetwork = "lanvono:" + uidnetwork;
		}


        if (isLogout)
		{
            FashionistaEventTracker.Instance.RegisterEvent("Connect to Social Network", networkid, 2, 1, 2, uidnetwork, networkname);
            return;
        }
        else if (succeeded)
        {
			// Check if it's share/post to wall or login at the startup
			if (  (ShareUI.Instance != null && ShareUI.Instance.IsPushed() ) || 
			      (LanvoNoPostToWallUI.Instance != null && LanvoNoPostToWallUI.Instance.IsPushed()) )
			{
				Debug.Log("Share/Post");
				// Send BI Event SHARE/POST
                FashionistaEventTracker.Instance.RegisterEvent("Connect to Social Network", networkid, 0, 0, 3, uidnetwork, networkname);
			}
			else
			{
				Debug.Log("Others");
				// Send BI Event LOGIN
                FashionistaEventTracker.Instance.RegisterEvent("Connect to Social Network", networkid, 0, 1, 3, uidnetwork, networkname);
			}

        }
        else
        {
            int failmode = 2;
            // -2 and any code not listed keep failmode 2; the four listed codes set it to 1.
            switch (errorCode)
            {
                case -2:
                    failmode = 2;
                    break;

                case 46:
                case 47:
                case 49:
                case 67:
                    failmode = 1;
                    break;

                default:
                    break;
            }
		
			if (string.IsNullOrEmpty(networkname))
			{
                FashionistaEventTracker.Instance.RegisterEvent("Connect to Social Network", networkid, 1, 1, failmode, "None", "None");
			}
			else
			{
                FashionistaEventTracker.Instance.RegisterEvent("Connect to Social Network", networkid, 1, 1, failmode, "None", networkname);
			}
        }

		
    }

}
