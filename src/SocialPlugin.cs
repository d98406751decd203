/*
 * Wraps a native social-network library for Unity. Static methods forward calls to the functions
 * in Import, cast the SNS enum to uint and log according to verbosity. Calls that start deferred
 * work get a request ID back from native code and pass it to QueueRequest, which keeps a Request
 * in sRequests. Each frame, Update drains results through SNS_ConsumeResult and matches them by ID
 * to fire the caller's delegate, so a SocialPlugin component (created by the Instance getter) must
 * exist before queued results are delivered. String callbacks on that component are parsed into
 * static events and the free-cash award, while ads, free cash and account screens go through
 * Plugin_addServer instead of the imports.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


public class SocialPlugin : MonoBehaviour 
{
    #region Data Types

    /// <summary>
    /// Logging threshold compared with &gt;= in the guarded logs: None prints none of them, Low
    /// prints request dispatches and most calls, and High adds the per-query logs such as
    /// SNS_IsLoggedIn. With the default Low, a check against High fails and a check against Low
    /// passes.
    /// </summary>
    public enum Verbosity
    {
        None,
        Low,
        High
    }

    /// <summary>
    /// Keys accepted by SNS_GetString; the trailing comments pair several entries with LanvoNoError
    /// names.
    /// </summary>
    public enum StringID
    {
        LanvoNo_Error_NoNetwork,                 // ERROR_CONNECTION
        LanvoNo_Error_WrongPassword,             // ERROR_INVALID_USERNAMEORPASSWORD
        LanvoNo_Error_UsernameDNE,               // ERROR_USERNAME_NOTEXISTS
        LanvoNo_Error_ConnectionTimeout,         // Connection timedout
        LanvoNo_Error_Unknown,                   // Everything else
        LanvoNo_Error_NoUsername,
		LanvoNo_Error_NoPassword,
		LanvoNo_Error_ForgotPassword_UsernameDNE,
		LanvoNo_Error_ConnectionLost             // Connection was lost
    };

    public enum SNSErrorCode
    {
        SNS_ERROR_NONE = 0,
        SNS_ERROR_DIALOG_DISMISSED = 1,
    };
    
    /// <summary>
    /// Parsed by name or by number from the second field of the string handed to SNSRequestResult,
    /// so member order fixes each numeric value: EMPTY is 0, ERROR 1, UID 2, and so on up to
    /// TOTAL_SIZE.
    /// </summary>
    public enum SNSRequestType
    {
        SNS_REQUEST_TYPE_EMPTY = 0,
        SNS_REQUEST_TYPE_ERROR,
        SNS_REQUEST_TYPE_UID,
        SNS_REQUEST_TYPE_FRIENDS,
        SNS_REQUEST_TYPE_FRIENDS_IN_GAME,
        SNS_REQUEST_TYPE_FRIENDS_DATA,
        SNS_REQUEST_TYPE_PERMISSION,
        SNS_REQUEST_TYPE_USER_DATA,
        SNS_REQUEST_TYPE_USER_NAMES,
        SNS_REQUEST_TYPE_NAME,
        SNS_REQUEST_TYPE_AVATAR,
        SNS_REQUEST_TYPE_APP_ID,
        SNS_REQUEST_TYPE_PLATFORM_FRIENDS,
        SNS_REQUEST_TYPE_ADD_FRIEND,
        SNS_REQUEST_TYPE_LIKE,
        SNS_REQUEST_TYPE_POST_TO_WALL,
        SNS_REQUEST_TYPE_LOGIN,
        SNS_REQUEST_TYPE_LOGOUT,
        SNS_REQUEST_TYPE_RETREIVE_PASSWORD,
        SNS_REQUEST_TYPE_INIT,
        SNS_REQUEST_TYPE_POST_TO_WALL_WITHOUT_DIALOG,
        SNS_REQUEST_TYPE_POST_TO_FRIENDS_WALL,
        SNS_REQUEST_TYPE_POST_TO_FRIENDS_WALL_WITHOUTDIALOG,
        SNS_REQUEST_TYPE_SEND_MESSAGE_TO,
        SNS_REQUEST_TYPE_POST_REVIEW,
        SNS_REQUEST_TYPE_LIKE_OBJECT,
        SNS_REQUEST_TYPE_GOT_ACHIEVEMENT,
        SNS_REQUEST_TYPE_GET_LEADERBOARD_RANKINGS,
        SNS_REQUEST_TYPE_POST_LEADERBOARD_SCORE,
        SNS_REQUEST_TYPE_GET_USER_LEADERBOARD_RANK,
        SNS_REQUEST_TYPE_GET_USER_LEADERBOARD_SCORE,
        SNS_REQUEST_TYPE_GET_USER_INFO,
        SNS_REQUEST_TYPE_GAME_REQUEST,
        SNS_REQUEST_TYPE_GET_COUNTRY,
        SNS_REQUEST_TYPE_TOTAL_SIZE
    };

    /// <summary>
    /// These ordinals are what every Import call receives after the uint cast, so FACEBOOK goes out
    /// as 3. ClientSNSEnum numbers FACEBOOK as 4 because it has an extra LDAP entry, which is why
    /// incoming values pass through ToSNS. COUNT is 9 and sits before SINA_WEIBO and RENREN.
    /// </summary>
    public enum SNS
    {
        EMPTY, 
        NONE,
        TEST,
        FACEBOOK,
        CENTER,
        LANVONO,
        TWITTER,
        EMAIL,
        SMS,    
        COUNT,
        SINA_WEIBO,
        RENREN
    };

    /// <summary>
    /// Numbering used in the first field of incoming result strings; it is only read in
    /// SNSRequestResult and translated by ToSNS, never sent to native calls.
    /// </summary>
    private enum ClientSNSEnum
    {
        CLIENT_SNS_EMPTY = 0,
        CLIENT_SNS_NONE = 1,
        CLIENT_SNS_TEST = 2,
        CLIENT_SNS_LDAP = 3,
        CLIENT_SNS_FACEBOOK = 4,
        CLIENT_SNS_GAME_CENTER = 5,
        CLIENT_SNS_LANVONO = 6,
        CLIENT_SNS_TWITTER = 7,
        CLIENT_SNS_EMAIL_PHONEBOOK = 8,
        CLIENT_SNS_NUMBER_PHONEBOOK = 9,
        CLIENT_SNS_SINA_WEIBO = 10,
        CLIENT_SNS_RENREN = 11,
        CLIENT_SNS_TOTAL_SIZE = 12
    };

    public enum LanvoNoError
    {
        ERROR_CONNECTION = -2,
        ERROR_NONE = 0,
        ERROR_NO_USERNAME = 46,
        ERROR_NO_PASSWORD = 47,
        ERROR_INVALID_USERNAMEORPASSWORD = 49,
        ERROR_USERNAME_NOTEXISTS = 67
    };

    public delegate void OnReturningFromLanvoNo();
    public delegate void OnReturningFromIGP();
    public delegate void OnSplashScreenFunc(string name);
    /// <summary>
    /// Signature of onSNSRequestResult, raised after SNSRequestResult parses a four-field string;
    /// errorCode is passed through unchanged.
    /// </summary>
    public delegate void OnSNSRequestResult(SNS sns, SNSRequestType snsRequestType, bool success, int errorCode);
    public delegate void OnAwardFreeCash(int amount);
    /// <summary>
    /// Receives a request's outcome at most once: from Update when a native result with the same id
    /// arrives, or immediately from QueueRequest when dispatch failed.
    /// </summary>
    public delegate void OnRequestResult(RequestResult result);

    /// <summary>
    /// Filled by native code through SNS_ConsumeResult, so the field order and sizes must stay in
    /// step with the native struct. MarshalAs U1 marshals succeeded as a single byte instead of the
    /// default four-byte BOOL.
    /// </summary>
    public struct RequestResult
    {
        public int id;
        [MarshalAs(UnmanagedType.U1)]
        public bool succeeded;
        public int errorCode;
    };

    /// <summary>
    /// Pairs a native request ID with the caller's delegate while it waits in sRequests. It is
    /// built InProgress and returns to None after OnResult or OnErrorNotQueued; Update removes the
    /// request from the list rather than checking isInProgress.
    /// </summary>
    public class Request
    {
        public enum State
        {
            None,
            InProgress
        };

        public Request(int requestID, OnRequestResult onRequestResultDelegate)
        {
            mID = requestID;
            mOnRequestResultDelegate = onRequestResultDelegate;
            mState = State.InProgress;
        }

        public int id
        {
            get
            {
                return mID;
            }
        }

        public bool isInProgress
        {
            get
            {
                return mState == State.InProgress;
            }
        }

        /// <summary>
        /// Reports a dispatch failure with a default RequestResult, so the delegate sees id 0,
        /// succeeded false and errorCode 0 rather than the negative ID that failed.
        /// </summary>
        public void OnErrorNotQueued()
        {
            if (mOnRequestResultDelegate != null)
            {
                RequestResult result = new RequestResult();
                mOnRequestResultDelegate(result);
            }

            mState = State.None;
        }

        /// <summary>
        /// Forwards the native result unchanged; with a null delegate only the state resets.
        /// </summary>
        public void OnResult(RequestResult result)
        {
            if (mOnRequestResultDelegate != null)
            {
                mOnRequestResultDelegate(result);
            }

            mState = State.None;
        }

        int mID = -1;
        OnRequestResult mOnRequestResultDelegate;
        State mState;
    };

    #endregion

    #region Internal Members

    // This is placed inside of a class to work around an apparent Unity bug in 2.0 where import declarations
    // at class scope may conflict with the non-import declarations at static scope.
    static class Import
    {
        /// <summary>
        /// Every entry binds to the native library androidcore. A ref int requestID parameter is
        /// how native code hands back the ID that QueueRequest stores and that Update later matches
        /// against results.
        /// </summary>
        [DllImport("androidcore")]
        public static extern bool SNS_Update();
        [DllImport("androidcore")]
        public static extern bool SNS_IsSnsInitialized(uint SN);
        [DllImport("androidcore")]
        public static extern bool SNS_InitSns(uint SN);
        [DllImport("androidcore")]
        public static extern void SNS_Login(ref int requestID, uint SN);
        [DllImport("androidcore")]
        public static extern void SNS_Logout(ref int requestID, uint SN);
        [DllImport("androidcore")]
        public static extern bool SNS_IsLoggedIn(uint SN);
        [DllImport("androidcore")]
        public static extern bool SNS_IsSnsSupported(uint SN);
        [DllImport("androidcore")]
        public static extern string SNS_GetUID(uint SN);
        [DllImport("androidcore")]
        public static extern string SNS_GetName(uint SN);
        [DllImport("androidcore")]
        public static extern uint SNS_GetNumFriends(uint SN, bool inGame);
        [DllImport("androidcore")]
        public static extern string SNS_GetFriendUID(uint SN, uint idx, bool inGame);
        [DllImport("androidcore")]
        public static extern void SNS_RequestFriendAvatars(uint SN);
        [DllImport("androidcore")]
        public static extern void SNS_RequestAvatar(ref int requestID, uint SN, string uid);
        [DllImport("androidcore")]
        public static extern void SNS_GetUserDataAvatar(uint SN, string uid, byte[] buffer, uint bufferSize);
        [DllImport("androidcore")]
        public static extern bool SNS_HasUserDataAvatar(uint SN, string uid, ref uint bufferSize, ref bool hasUnsupportedAvatar);
        [DllImport("androidcore")]
        public static extern string SNS_GetUserName(uint SN, string uid);
        [DllImport("androidcore")]
        public static extern void SNS_RequestUID(ref int requestID, uint SN);
        [DllImport("androidcore")]
        public static extern void SNS_RequestName(ref int requestID, uint SN);
        [DllImport("androidcore")]
        public static extern void SNS_RequestFriends(ref int requestID, uint SN);
        [DllImport("androidcore")]
        public static extern bool SNS_IsRequestFriendsComplete(uint SN, ref bool isSucceeded, ref bool isInProgress);
        [DllImport("androidcore")]
        public static extern void SNS_FacebookLikeApplication();
        [DllImport("androidcore")]
        public static extern void SNS_PostMessageToWall(ref int requestID, uint SN, string msg, string link, string title, string pictureUrl, string description, string actionLabel, string gameName);
        [DllImport("androidcore")]
        public static extern void SNS_PostMessageToWallWithoutDialog(uint SN, string msg, string link, string title, string pictureUrl, string description);
        [DllImport("androidcore")]
        public static extern void SNS_PostMessageToFriendsWall(uint SN, string uid, string msg, string link, string title, string pictureUrl, string description);
        [DllImport("androidcore")]
        public static extern void SNS_SendGameRequestToFriend(ref int requestID, uint SN, string uid, string msg);
        [DllImport("androidcore")]
        public static extern void SNS_LanvoNo_PostOnMyWall(ref int requestID, string msg);
        [DllImport("androidcore")]
        public static extern void SNS_GotAchievement(ref int requestID, int achievementIndex);
        [DllImport("androidcore")]
        public static extern string SNS_LanvoNo_GetUsername();
        [DllImport("androidcore")]
        public static extern string SNS_LanvoNo_GetPassword();
        [DllImport("androidcore")]
        public static extern void SNS_LanvoNo_SetUsername(string str);
        [DllImport("androidcore")]
        public static extern void SNS_LanvoNo_SetPassword(string str);
        [DllImport("androidcore")]
        public static extern void SNS_LanvoNo_SaveUserInfo(bool autoLogin, string username, string password);
        [DllImport("androidcore")]
        public static extern void SNS_SendEmail(string subj, string msg);
        [DllImport("androidcore")]
        public static extern void SNS_SendSMS(string msg);
        [DllImport("androidcore")]
        public static extern void SNS_SendMessageTo(ref int requestID, uint SN, string msg, string uid, string subject, bool isHtml);
        [DllImport("androidcore")]
        public static extern string GetSystemLanguage();
        [DllImport("androidcore")]
        public static extern void SetInActionPhase(bool isInActionPhase);
        [DllImport("androidcore")]
        public static extern bool GetInternetReachability();
        [DllImport("androidcore")]
        public static extern long SNS_GetServerTime();
        [DllImport("androidcore")]
        public static extern void SNS_RequestServerTime(ref int requestID);
        /// <summary>
        /// Update treats a true return as a result having been written into result, and keeps
        /// calling until it returns false.
        /// </summary>
        [DllImport("androidcore")]
        public static extern bool SNS_ConsumeResult(ref RequestResult result);
        [DllImport("androidcore")]
        public static extern void SNS_PostObject(uint sns, string fbapp_namespace, string actionId, string objectId, string object_url);
    }
      
    /// <summary>
    /// Declared outside Import and called only by SNS_StartWelcomeScreen, with the stored language
    /// index.
    /// </summary>
    [DllImport("androidcore")]
    static extern void UnityOS_launchWelcomeScreen(int language);
    
    #endregion

    #region Public Members
    /// <summary>
    /// Static events raised by the instance callbacks in the NonStatic region. Handlers stay
    /// attached across scene loads because the fields are static.
    /// </summary>
    public static event OnReturningFromLanvoNo onReturningFromLanvoNo;
    public static event OnReturningFromIGP onReturningFromIGP;
    public static event OnSplashScreenFunc onSplashScreenFunc;
    public static event OnSNSRequestResult onSNSRequestResult;
    
    /// <summary>
    /// Shared by every log guard in the class; raise to High to see the per-query logs as well.
    /// </summary>
    public static Verbosity verbosity = Verbosity.Low;
    #endregion
    
    #region Private Members
    /// <summary>
    /// True from a SNS_StartAds until the next SNS_StopAds. It is set even when the show call
    /// threw.
    /// </summary>
    private static bool sAdsStarted = false;
    
    /// <summary>
    /// Set only by the Instance getter. Update runs on component instances, so queued results are
    /// consumed only once a SocialPlugin component exists, which reading Instance guarantees.
    /// </summary>
    private static SocialPlugin sInstance = null;
    
    /// <summary>
    /// Single callback slot that each SNS_StartShowFreeCash overwrites. AwardFreeCash calls it and
    /// leaves it in place, so later awards reach the same callback.
    /// </summary>
    private static OnAwardFreeCash mOnAwardFreeCash = null;
    
    /// <summary>
    /// Requests waiting for a native result, in dispatch order. QueueRequest adds one only for a
    /// non-negative ID, and Update removes it when the matching result arrives; results whose id is
    /// not in the list are dropped.
    /// </summary>
    private static List<Request> sRequests = new List<Request>();

    #endregion
    
    #region Properties

    /// <summary>
    /// Last value seen by GetInternetReachability, kept so that a change from reachable to
    /// unreachable can be detected. It starts false, so a loss before the first reachable reading
    /// is never reported.
    /// </summary>
    public static bool m_InternetReachable = false;
    
    /// <summary>
    /// Instance view of the same static flag that adsStarted exposes.
    /// </summary>
    public bool AdsStarted
    {
        get
        {
            return sAdsStarted;
        }
    }
    #endregion
    
    #region Propertiess
    /// <summary>
    /// Creates a GameObject named _SocialPlugin on first access and marks it DontDestroyOnLoad, so
    /// the component survives scene loads and keeps draining results each frame.
    /// </summary>
    public static SocialPlugin Instance 
    {
        get 
        {
            if(sInstance == null)
            {
                GameObject s = new GameObject("_SocialPlugin");
                sInstance = s.AddComponent<SocialPlugin>();
                DontDestroyOnLoad(s);
            }
            return sInstance;
                
        }
    }
    #endregion
    
    #region Public static Non-Plugin API 
    
    
    // This function should only be called once every two frames!
    public static bool GetInternetReachability()
    {
        // NotReachable is the only state counted as offline; both carrier data and local network
        // count as reachable.
        bool retCode = (Application.internetReachability != NetworkReachability.NotReachable);
        // Only the true-to-false transition registers an event. Readings reachable, unreachable,
        // unreachable log one loss, because the second unreachable reading finds
        // m_InternetReachable already false.
        if( m_InternetReachable && !retCode )
        {
            FashionistaEventTracker.Instance.RegisterEvent("Internet Loss");
        }
        m_InternetReachable = retCode;
        return retCode;
    }

    public static string GetSystemLanguage()
    {
        return Import.GetSystemLanguage();
    }
    
    public static void SetInActionPhase(bool isInActionPhase)
    {
		// Logs regardless of verbosity, unlike most wrappers here.
		Debug.Log("SetInActionPhase: " + isInActionPhase);
        Import.SetInActionPhase(isInActionPhase);
    }
    
    #endregion

    #region Public Static Plugin API

    // ------------
    // SNS Service
    // ------------

    public static bool SNS_Update()
    {
        bool success = false;
        
        // Passes the native result straight back to the caller.
        success = Import.SNS_Update();
        
        return success;                 
    }


    public static bool SNS_IsSnsInitialized(SNS sns)
    {
        bool isInitialized = false;
        
        // The cast sends the SNS ordinal, for example 3 for FACEBOOK, not the ClientSNSEnum
        // number.
        isInitialized = Import.SNS_IsSnsInitialized((uint) sns);

        if(verbosity >= Verbosity.High)
        Debug.Log("SocialPlugin.SNS_IsSnsInitialized sns: " + sns.ToString() + " result: " + isInitialized);

        return isInitialized;       
    }
    
    public static bool SNS_InitSns(SNS sns)
    {
        bool isInitialized = false;
        
        isInitialized = Import.SNS_InitSns((uint) sns);
        
        if(verbosity >= Verbosity.High)
        Debug.Log("SocialPlugin.SNS_InitSns sns: " + sns.ToString() + " result: " + isInitialized);

        return isInitialized;       
    }

    /// <summary>
    /// Overload without a callback still queues the request, so its result is consumed and removed
    /// from sRequests.
    /// </summary>
    public static void SNS_Login(SNS sns)
    {
        SNS_Login(sns, null);
    }

    /// <summary>
    /// Pattern shared by every request-style call: start the ID at -1, let native code write the
    /// real ID through ref, log it, then hand it to QueueRequest. If native code leaves the ID at
    /// -1, the delegate hears of the failure at once instead of waiting for Update.
    /// </summary>
    public static void SNS_Login(SNS sns, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Import.SNS_Login(ref requestID, (uint) sns);
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_Login requestID: " + requestID + " sns: " + sns);

        QueueRequest(requestID, resultDelegate);
    }
    
    public static void SNS_Logout(SNS sns)
    {
        SNS_Logout(sns, null);
    }
    
    
    public static void SNS_Logout(SNS sns, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Import.SNS_Logout(ref requestID, (uint) sns);

        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_Logout requestID: " + requestID + " sns: " + sns);

        QueueRequest(requestID, resultDelegate);
    }

    /// <summary>
    /// Synchronous query; nothing is queued, unlike the request methods.
    /// </summary>
    public static bool SNS_IsLoggedIn(SNS sns)
    {
        bool isLoggedIn;
        isLoggedIn = Import.SNS_IsLoggedIn((uint) sns);

        if(verbosity >= Verbosity.High)
        Debug.Log("SocialPlugin.SNS_IsLoggedIn sns: " + sns.ToString() + " result: " + isLoggedIn);

        return isLoggedIn;      
    }

    public static bool SNS_IsSnsSupported(SNS sns)
    {
        bool isSupported = false;
        isSupported = Import.SNS_IsSnsSupported((uint) sns);
        
        if(verbosity >= Verbosity.High)
        Debug.Log("SocialPlugin.SNS_IsSnsSupported sns: " + sns.ToString() + " result: " + isSupported);

        return isSupported;     
    }

    public static string SNS_GetUID(SNS sns)
    {
        string UID = String.Empty;
        UID = Import.SNS_GetUID((uint) sns);
        
        if(verbosity >= Verbosity.High)
        Debug.Log("SocialPlugin.SNS_GetUID sns: " + sns.ToString() + " result: " + UID);

        return UID;     
    }

    public static string SNS_GetName(SNS sns)
    {
        string name = String.Empty;
        name = Import.SNS_GetName((uint) sns);
        
        if(verbosity >= Verbosity.High)
        Debug.Log("SocialPlugin.SNS_GetName sns: " + sns.ToString() + " result: " + name);

        return name;        
    }


    /// <summary>
    /// The count to iterate with SNS_GetFriendUID; pass the same inGame flag to both so they refer
    /// to the same list.
    /// </summary>
    public static uint SNS_GetNumFriends(SNS sns, bool inGame)
    {
        uint numFriends = 0;
        numFriends = Import.SNS_GetNumFriends((uint) sns, inGame);
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_GetNumFriends sns: " + sns.ToString() + " result: " + numFriends);

        return numFriends;
    }
    
    public static string SNS_GetFriendUID(SNS sns, uint idx, bool inGame)
    {
        string friendUID = String.Empty;
        friendUID = Import.SNS_GetFriendUID((uint) sns, idx, inGame);

        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_GetFriendUID sns: " + sns.ToString() + " idx: " + idx.ToString() + " inGame: " + inGame.ToString() + " result: " + friendUID);
        
        return friendUID;
    }
    

    /// <summary>
    /// Nothing comes back, so there is no callback and no entry in sRequests.
    /// </summary>
    public static void SNS_RequestFriendAvatars(SNS sns)
    {
        Import.SNS_RequestFriendAvatars((uint) sns);
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_RequestFriendAvatars sns: " + sns.ToString());
    }
    
    public static void SNS_RequestAvatar(SNS sns, string uid)
    {
        SNS_RequestAvatar(sns, uid, null);
    }
    
    /// <summary>
    /// Queued like SNS_Login; uid selects whose avatar is fetched.
    /// </summary>
    public static void SNS_RequestAvatar(SNS sns, string uid, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Import.SNS_RequestAvatar(ref requestID, (uint) sns, uid);
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_RequestAvatar requestID: " + requestID + " sns: " + sns + " uid: " + uid);

        QueueRequest(requestID, resultDelegate);
    }


    /// <summary>
    /// Polling query: native code writes the two ref flags, which are then echoed into the log
    /// along with the returned bool.
    /// </summary>
    public static bool SNS_IsRequestFriendsComplete(SNS sns, ref bool isSucceeded, ref bool isInProgress)
    {
        bool hasCompleted = false;

        hasCompleted = Import.SNS_IsRequestFriendsComplete((uint) sns, ref isSucceeded, ref isInProgress);

        if(verbosity >= Verbosity.High)		
		Debug.Log ("SocialPlugin.SNS_IsRequestFriendsComplete " + "sns: " + sns + " isSucceeded: " + isSucceeded + " isInProgress: " + isInProgress + " result: " + hasCompleted);

       return hasCompleted;
    }


    /// <summary>
    /// Replaces whatever array the caller passed with a new zero-filled one of bufferSize bytes
    /// before native code writes into it, so the caller's old array is left untouched. The size can
    /// come from SNS_HasUserDataAvatar's ref parameter; a size of zero gives an empty array.
    /// </summary>
    public static void SNS_GetUserDataAvatar(SNS sns, string uid, ref byte[] buffer, uint bufferSize)
    {
        buffer = new byte[bufferSize];
        Import.SNS_GetUserDataAvatar((uint) sns, uid, buffer, bufferSize);
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_GetUserDataAvatar sns: " + sns + " uid: " + uid + " bufferSize: " + bufferSize);
        
    }
    
    /// <summary>
    /// Native code writes bufferSize and hasUnsupportedAvatar through ref, and the bufferSize it
    /// reports can be passed to SNS_GetUserDataAvatar to size the copy.
    /// </summary>
    public static bool SNS_HasUserDataAvatar(SNS sns, string uid, ref uint bufferSize, ref bool hasUnsupportedAvatar)
    {
        bool hasAvatar = false;
        hasAvatar = Import.SNS_HasUserDataAvatar((uint) sns, uid, ref bufferSize, ref hasUnsupportedAvatar);
        
        if(verbosity >= Verbosity.High)
        Debug.Log(string.Format ("SocialPlugin.SNS_HasUserDataAvatar sns: {0} uid: {1} bufferSize: {2} hasUnsupportedAvatar: {3} result: {4}", sns, uid, bufferSize, hasUnsupportedAvatar, hasAvatar));
        
        return hasAvatar;       
    }

    public static void SNS_GetAvatar(SNS sns, ref byte[] buffer, string uid, uint bufferSize, bool large)
	{
		buffer = new byte[bufferSize];
	}

	public static bool SNS_HasAvatar(SNS sns, string uid, ref uint bufferSize, bool large)
	{
		bool hasAvatar = false;
		return hasAvatar;
	}

	// I coded this function as a terminating function since we shouldn't be trying to load the FB avatar from disk if we already tried to load it over the network
	public static void SNS_ManuallyRequestFacebookAvatar(string uid, bool large)
	{
	}
    
    
    public static string SNS_GetUserName(SNS sns, string uid)
    {
        string friendName = String.Empty;
        // Synchronous lookup by uid; with Low verbosity every lookup is logged, which adds up when
        // iterating over a friend list.
        friendName = Import.SNS_GetUserName((uint) sns, uid);
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_GetUserName sns: " + sns + " uid: " + uid + " result: " + friendName);
        
        return friendName;
    }
    
    public static void SNS_RequestUID(SNS sns)
    {
        SNS_RequestUID(sns, null);
    }
    
    public static void SNS_RequestUID(SNS sns, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        // Queued the same way as SNS_Login.
        Import.SNS_RequestUID(ref requestID, (uint) sns);
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_RequestUID requestID: " + requestID + " sns: " + sns);
        
        QueueRequest(requestID, resultDelegate);
    }

    public static void SNS_RequestName(SNS sns)
    {
        SNS_RequestName(sns, null);
    }
    
    public static void SNS_RequestName(SNS sns, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Import.SNS_RequestName(ref requestID, (uint) sns);
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_RequestName requestID: " + requestID + " sns: " + sns);
        
        QueueRequest(requestID, resultDelegate);
    }

    public static void SNS_RequestFriends(SNS sns)
    {
        SNS_RequestFriends(sns, null);
    }

    public static void SNS_RequestFriends(SNS sns, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        // Queued the same way as SNS_Login.
        Import.SNS_RequestFriends(ref requestID, (uint)sns);
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_RequestFriends requestID: " + requestID + " sns: " + sns);
        
        QueueRequest(requestID, resultDelegate);
    }

    public static void SNS_StartIGP()
    {
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_StartIGP");
    }
    

    // -----------
    // UI Service
    // -----------
    public static void SNS_StartWelcomeScreen()
    {
        Debug.Log("JAGF SNS_StartWelcomeScreen");
        // PlayerPrefs.GetInt returns 0 when no Language key has been saved, so the screen is then
        // launched with language 0.
        UnityOS_launchWelcomeScreen(PlayerPrefs.GetInt("Language"));
                
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_StartWelcomeScreen");
    }
    
    public static void SNS_StartAds()
    {
        // While the flag is set, repeated calls do nothing but log.
        if(!sAdsStarted)
        {
			try
			{
                // Any exception from the ad call is caught and logged so the caller keeps running.
                Plugin_addServer.callShow();
			}
			catch
			{
				Debug.Log("-------SocialPlugin.SNS_StartAds------->Failed!");
			}
            // Set even after a failed show, so the show is not tried again until SNS_StopAds
            // clears the flag.
            sAdsStarted = true;
        }

        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_StartAds");
    }
    
    public static void SNS_StopAds()
    {
        // Hiding is only tried after a recorded start.
        if(sAdsStarted)
        {
			try
			{
                 Plugin_addServer.callHide();
			}
			catch
			{
				Debug.Log("-------SocialPlugin.SNS_StopAds------->Failed!");
			}
            // Cleared even if callHide threw, so a later SNS_StartAds will try to show again.
            sAdsStarted = false;
        }
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_StopAds");
    }
    

    public static void SNS_StartShowFreeCash(OnAwardFreeCash onAwardFreeCash, string rewardText)
    {
        // Overwrites any earlier callback; AwardFreeCash calls it when the amount string arrives,
        // and rewardText is only logged.
        mOnAwardFreeCash = onAwardFreeCash;
        
        Plugin_addServer.OpenFreeCash();
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_StartShowFreeCash rewardText: " + rewardText);
    }
    
    public static bool SNS_TestCanShowFreeCash()
    {
        bool success = true;
            
        if(verbosity >= Verbosity.High)
        Debug.Log("SocialPlugin.SNS_TestCanShowFreeCash result: " + success);
        
        return success;     
    }
    
    public static bool SNS_CanShowFreeCash()
    {
        bool success = false;
        
        // Availability comes from Plugin_addServer, not from the native imports.
        success = Plugin_addServer.isFreeCashAvailable();
        
        if(verbosity >= Verbosity.High)
        Debug.Log("SocialPlugin.SNS_CanShowFreeCash result: " + success);
        
        return success;     
    }      

    public static void SNS_FacebookLikeApplication()
    {
        Import.SNS_FacebookLikeApplication();
        // Logged regardless of verbosity, and nothing is queued.
        Debug.Log("SocialPlugin.SNS_FacebookLikeApplication");
    }

    public static void SNS_PostMessageToWall(SNS sns, string msg, string link, string title, string pictureUrl, string description)
    {
        // Short overload passes empty actionLabel and gameName and no callback; the request is
        // still queued so its result gets consumed.
        SNS_PostMessageToWall(sns, msg, link, title, pictureUrl, description, string.Empty, string.Empty, null);
    }

    public static void SNS_PostMessageToWall(SNS sns, string msg, string link, string title, string pictureUrl, string description, string actionLabel, string gameName, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Import.SNS_PostMessageToWall(ref requestID, (uint)sns, msg, link, title, pictureUrl, description, actionLabel, gameName);
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_PostMessageToWall requestID: " + requestID + " sns: " + sns + " msg: " + msg + " link: " + link + " title: " + title + " pictureUrl: " + pictureUrl + " description: " + description + " actionLabel: " + actionLabel + " gameName: " + gameName);

        QueueRequest(requestID, resultDelegate);
    }

    public static void SNS_PostObject(SNS sns, string fbapp_namespace, string actionId, string objectId, string object_url)
    {
        Import.SNS_PostObject((uint) sns, "http://ads.example/redir/?from=FSHM&op=ANMP*game=FSHM&ver=1.0.4&lg=en&country=US&d=device_model&f=4.0.4&udid=000000000000000&ctg=FBOOK|true", OpengraphManager.tempGraph1, OpengraphManager.tempGraph2, OpengraphManager.tempGraph3);
        Debug.Log("\n~~~~~Facebook timeline posted:\n"+sns+",\n"+fbapp_namespace+",\n"+actionId+",\n"+objectId+",\n"+object_url+"\n");
    }
    
    public static void SNS_PostMessageToWallWithoutDialog(SNS sns, string msg, string link, string title, string pictureUrl, string description)
    {
        // No request ID is returned, so there is no callback and nothing is queued.
        Import.SNS_PostMessageToWallWithoutDialog((uint) sns, msg, link, title, pictureUrl, description);
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_PostMessageToWallWithoutDialog sns: " + sns + " msg: " + msg + " link: " + link + " title: " + title + " pictureUrl: " + pictureUrl + " description: " + description);
    }

    public static void SNS_PostMessageToFriendsWall(SNS sns, string uid, string msg, string link, string title, string pictureUrl, string description)
    {
        // Fire-and-forget like SNS_PostMessageToWallWithoutDialog; uid picks the friend whose wall
        // receives the post.
        Import.SNS_PostMessageToFriendsWall((uint) sns, uid, msg, link, title, pictureUrl, description);
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_PostMessageToFriendsWall sns: " + sns + " msg: " + msg + " link: " + link + " title: " + title + " pictureUrl: " + pictureUrl + " description: " + description);
    }

    public static void SNS_SendGameRequestToFriend(SNS sns, string uid, string msg)
    {   
        SNS_SendGameRequestToFriend(sns, uid, msg, null);
    }

    public static void SNS_SendGameRequestToFriend(SNS sns, string uid, string msg, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        // Queued like the other request calls; uid and msg go to native code unchanged.
        Import.SNS_SendGameRequestToFriend(ref requestID, (uint) sns, uid, msg);
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_SendGameRequestToFriend requestID: " + requestID + " sns: " + sns + " uid: " + uid + " msg: " + msg);

        QueueRequest(requestID, resultDelegate);
    }
    
    public static void SNS_SendMessageTo(SNS sns, string msg, string uid, string subject, bool isHtml)
    {
        // Overload without a callback; the request is still queued and consumed.
        SNS_SendMessageTo(sns, msg, uid, subject, isHtml, null);
        
    }
    
    public static void SNS_SendMessageTo(SNS sns, string msg, string uid, string subject, bool isHtml, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        // Queued like the other request calls.
        Import.SNS_SendMessageTo(ref requestID, (uint) sns, msg, uid, subject, isHtml);
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_SendMessageTo sns: " + sns + " msg: " + msg + " uid: " + uid + " subject: " + subject + " isHtml: " + isHtml);
        
        QueueRequest(requestID, resultDelegate);        
    }

    // ---------
    // GLL
    // ---------
    public static void SNS_StartLanvoNoUI()
    {
        // Opens the account screen through Plugin_addServer rather than the native imports.
        Plugin_addServer.openGLive();
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_StartLanvoNoUI");
    }
    
    public static void SNS_LanvoNo_GotoCreateAccount()
    {
        Plugin_addServer.openLanvoNoCreateAccount();
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_LanvoNo_GotoCreateAccount");
    }
    
    public static void SNS_LanvoNo_GotoRecoverPassword()
    {
        Plugin_addServer.openLanvoNoRecoverPassword();
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_LanvoNo_GotoRecoverPassword");
    }
    
    public static void SNS_LanvoNo_PostOnMyWall(string msg)
    {
        SNS_LanvoNo_PostOnMyWall(msg, null);
    }
    
    public static void SNS_LanvoNo_PostOnMyWall(string msg, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        // Takes no SNS value, unlike SNS_PostMessageToWall, and is queued like the other requests.
        Import.SNS_LanvoNo_PostOnMyWall(ref requestID, msg);
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_LanvoNo_PostOnMyWall msg: " + msg + " requestID: " + requestID);
        
        QueueRequest(requestID, resultDelegate);
    }
    
    public static string SNS_GL_GetUsername()
    {
        string GLUsername = String.Empty;
        
        return GLUsername;      
    }
    
    
    public static string SNS_GL_GetPassword()
    {
        string GLPassword = String.Empty;
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_GetGLPassword result: " + GLPassword);
        
        return GLPassword;      
    }
    
    public static string SNS_LanvoNo_GetUsername()
    {
        string GLUsername = String.Empty;
        // Reads the name from Plugin_addServer and pushes it into the native side, so this getter
        // also writes and leaves both holding the same value.
        GLUsername = Plugin_addServer.getGLLliveUser();
        Import.SNS_LanvoNo_SetUsername(GLUsername);
        
        return GLUsername;      
    }
    
    public static string SNS_LanvoNo_GetPassword()
    {
        string GLPassword = String.Empty;
        // Same read-then-push as SNS_LanvoNo_GetUsername, applied to the password.
        GLPassword = Plugin_addServer.getGLLlivePass();
        Import.SNS_LanvoNo_SetPassword(GLPassword);

        // Logs only whether a password exists: an empty string when none, <hidden> otherwise.
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_LanvoNo_GetPassword result: " + (string.IsNullOrEmpty(GLPassword) ? "" : "<hidden>"));
        
        return GLPassword;      
    }
    
    public static void SNS_LanvoNo_SaveUserInfo(bool autoLogin, string username, string password)
    {
        // Writes the same values to the native side and to Plugin_addServer, which is where the
        // two getters above read from.
        Import.SNS_LanvoNo_SaveUserInfo(autoLogin, username, password);
        Plugin_addServer.setUserInfo(username, password);
        
        // The password is masked in the log the same way as in SNS_LanvoNo_GetPassword.
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_LanvoNo_SaveUserInfo autoLogin " + autoLogin + " username: " + username + " password: " + (string.IsNullOrEmpty(password) ? "" : "<hidden>"));
    }
    
    public static void SNS_SendEmail(string subj, string msg)
    {
        Import.SNS_SendEmail(subj, msg);
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_SendEmail subj " + subj +" msg: " + msg);
    }

    public static void SNS_SendSMS(string msg)
    {
        Import.SNS_SendSMS(msg);
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_SendSMS msg: " + msg);
    }

    public static void SNS_SetLanguage(int lang)
    {
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_SetLanguage lang: " + lang);
    }

    public static string SNS_GetReviewURL()
    {
        string reviewURL = String.Empty;
        // The URL comes from Plugin_addServer and is logged at Low verbosity.
        reviewURL = Plugin_addServer.getReviewURL();
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_GetReviewURL result: " + reviewURL);
        
        return reviewURL;
    }

    public static string SNS_GetCustomerCareURL()
    {
        string customerCareUrl = String.Empty;
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_GetCustomerCareURL result: " + customerCareUrl);
        
        return customerCareUrl;
    }
    
    public static string SNS_GetPrivacyPolicyURL()
    {
        string privacyPolicyUrl = String.Empty;
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_GetPrivacyPolicyURL result: " + privacyPolicyUrl);
        
        return privacyPolicyUrl;
    }
    
    
    public static string SNS_GetFacebookInviteURL()
    {
        string faceboolInviteUrl = String.Empty;
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_GetFacebookInviteURL result: " + faceboolInviteUrl);
        
        return faceboolInviteUrl;
    }
    
    public static string SNS_GetLanvoNoInviteURL()
    {
        string LanvoNoInviteUrl = String.Empty;
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_GetLanvoNoInviteURL result: " + LanvoNoInviteUrl);
        
        return LanvoNoInviteUrl;
    }
    
    public static string SNS_GetString(StringID stringID)
    {
        string str = String.Empty;
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_GetString stringID: " + stringID + " result: " + str);
        
        return str;
    }
    
    public static void SNS_RequestServerTime(OnRequestResult resultDelegate)
    {
        int requestID = -1;
        // This is the only overload; pass null to have the result consumed without a callback.
        Import.SNS_RequestServerTime(ref requestID);
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_RequestServerTime requestID: " + requestID);
        
        QueueRequest(requestID, resultDelegate);
    }
    
    public static DateTime? SNS_GetServerTime()
    {
        DateTime? serverTime = null;
        long serverTimeAsLong = 0;            
        
        serverTimeAsLong = Import.SNS_GetServerTime();            
        // The native value is read as seconds after the Unix epoch built below, so 90 gives a UTC
        // DateTime 90 seconds after it. Zero or a negative value leaves serverTime null.
        if(serverTimeAsLong > 0) // Success case
        {
            serverTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            
            if(serverTime.HasValue)
                serverTime = serverTime.Value.AddSeconds(serverTimeAsLong);            
        }
            
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_GetServerTime result: " + serverTimeAsLong + " serverTime: " + ((serverTime.HasValue) ? serverTime.ToString() : "NULL"));
        
        return serverTime;
    }
    #endregion 
    
    #region Static Non-Plugin API
    
    /// <summary>
    /// Static twin of the AdsStarted instance property; both read sAdsStarted.
    /// </summary>
    public static bool adsStarted
    {
        get
        {
            return sAdsStarted;
        }   
    }
        
    #endregion

    #region NonStatic Functions
    
    /// <summary>
    /// This method and the two after it log, then raise their static event only when a handler is
    /// attached; with no handler they do nothing more.
    /// </summary>
    void ReturningFromLanvoNo()
    {
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.ReturningFromLanvoNo");
        
        if(onReturningFromLanvoNo != null)
            onReturningFromLanvoNo();
    }
    
    void ReturningFromIGP()
    {
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.ReturningFromIGP");
        
        if(onReturningFromIGP != null)
            onReturningFromIGP();
    }
    
    void SplashScreenFunc(string name)
    {
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SplashScreenFunc name: " + name);
        
        if(onSplashScreenFunc != null)
            onSplashScreenFunc(name);
    }
    
    /// <summary>
    /// Parses only when a callback is set: "250" calls it with 250, while "abc", an out-of-range
    /// number or null throws, is caught and logged without calling it. An exception thrown by the
    /// callback itself is caught here too and reported as a parsing error.
    /// </summary>
    void AwardFreeCash(string amountAsString)
    {
        try
        {
            if(mOnAwardFreeCash != null)
            {
                int amount = int.Parse(amountAsString);
                mOnAwardFreeCash(amount);
            }
        }
        catch( Exception )
        {
            Debug.LogError("Error parsing: " + amountAsString);
        }
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.AwardFreeCash " + amountAsString);
    }
    
    /// <summary>
    /// Maps by name because the two enums are numbered differently after TEST. A value with no case
    /// keeps the initial SNS.NONE; CLIENT_SNS_LDAP (3), for example, comes back as NONE.
    /// </summary>
    SNS ToSNS(ClientSNSEnum clientSNSEnum)
    {
        SNS retVal = SNS.NONE;
        
        switch (clientSNSEnum)
        {
        case ClientSNSEnum.CLIENT_SNS_EMPTY:
            retVal = SNS.EMPTY;
            break;
        case ClientSNSEnum.CLIENT_SNS_NONE:
            retVal = SNS.NONE;
            break;
        case ClientSNSEnum.CLIENT_SNS_TEST:
            retVal = SNS.TEST;
            break;
        case ClientSNSEnum.CLIENT_SNS_FACEBOOK:
            retVal = SNS.FACEBOOK;
            break;
        case ClientSNSEnum.CLIENT_SNS_GAME_CENTER:
            retVal = SNS.CENTER;
            break;
        case ClientSNSEnum.CLIENT_SNS_LANVONO:
            retVal = SNS.LANVONO;
            break;
        case ClientSNSEnum.CLIENT_SNS_TWITTER:
            retVal = SNS.TWITTER;
            break;
        case ClientSNSEnum.CLIENT_SNS_EMAIL_PHONEBOOK:
            retVal = SNS.EMAIL;
            break;
        case ClientSNSEnum.CLIENT_SNS_NUMBER_PHONEBOOK:
            retVal = SNS.SMS;
            break;
        case ClientSNSEnum.CLIENT_SNS_TOTAL_SIZE:
            retVal = SNS.COUNT;
            break;
        }
        
        return retVal;
    }
    
    void SNSRequestResult(string parametersAsString)
    {
        try
        {
            // Nothing is parsed when no handler is attached, so a malformed string goes unreported
            // in that case.
            if(onSNSRequestResult != null)
            {
                // Expects exactly four '|'-separated fields: client SNS, request type, success as
                // an integer, and error code. For example,
                // "CLIENT_SNS_FACEBOOK|SNS_REQUEST_TYPE_LOGIN|1|0" raises onSNSRequestResult with
                // FACEBOOK, SNS_REQUEST_TYPE_LOGIN, true and 0.
                string[] parameters = parametersAsString.Split('|');
                // Split never returns null; a wrong field count logs an error without raising the
                // event.
                if(parameters != null && parameters.Length == 4)
                {
                    // Enum.Parse ignores case and also accepts numeric text, so both "4" and
                    // "client_sns_facebook" give CLIENT_SNS_FACEBOOK; an unknown name throws and
                    // is caught below.
                    ClientSNSEnum clientSNSEnum = (ClientSNSEnum) Enum.Parse(typeof(ClientSNSEnum), parameters[0], true);
                    SNS sns = ToSNS(clientSNSEnum);
                    
                    SNSRequestType snsRequestType = (SNSRequestType) Enum.Parse(typeof(SNSRequestType), parameters[1], true);
                    // Any nonzero integer counts as success, so "2" is true and "0" is false; text
                    // like "true" makes int.Parse throw.
                    bool success = Convert.ToBoolean(int.Parse(parameters[2]));
                    int errorCode = int.Parse( parameters[3] );
                    
                    onSNSRequestResult(sns, snsRequestType, success, errorCode);
                }
                else
                {
                    Debug.LogError("Error parsing: " + parametersAsString);
                }
            }
        }
        catch( Exception )
        {
            // Also catches exceptions thrown by handlers, which end up logged as a parsing error.
            Debug.LogError("Error parsing: " + parametersAsString);
        }
        
        // Logged whether or not parsing succeeded.
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNSRequestResult " + parametersAsString);
    }
    
    public static void SNS_GotAchievement(int achievementIndex)
    {
        SNS_GotAchievement(achievementIndex, null);
    }
    
    /// <summary>
    /// Takes no SNS value and is queued like the other requests.
    /// </summary>
    public static void SNS_GotAchievement(int achievementIndex, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Import.SNS_GotAchievement(ref requestID, achievementIndex);
        
        if(verbosity >= Verbosity.Low)
        Debug.Log("SocialPlugin.SNS_GotAchievement requestID: " + requestID + " achievementIndex: " + achievementIndex);
        
        QueueRequest(requestID, resultDelegate);
    }
    
    /// <summary>
    /// Every request method funnels through here. A non-negative ID means native code accepted the
    /// request, so it waits in sRequests for Update. A negative ID, including the untouched -1,
    /// fires OnErrorNotQueued at once. Requests with a null delegate are still queued, so their
    /// results are consumed and removed.
    /// </summary>
    static void QueueRequest(int requestID, OnRequestResult resultDelegate)
    {
        Request request = new Request(requestID, resultDelegate);
        
        if (request != null)
        {
            if (requestID >= 0)
            {   //was dispatched correctly
                sRequests.Add(request);
            }
            else
            {   //was not dispatched correctly -> built-in error handling of delegate
                request.OnErrorNotQueued();
            }
        }
    }
    
    /// <summary>
    /// Drains every pending native result each frame: SNS_ConsumeResult is called until it returns
    /// false, and each result goes to the first queued Request with the same id. Results with no
    /// matching id are logged at Low verbosity and then dropped.
    /// </summary>
    void Update()
    {
        bool keepConsumingResults = true;

        while(keepConsumingResults)
        {
            // A fresh struct on each pass keeps fields from the previous result out of this one.
            RequestResult result = new RequestResult();
            keepConsumingResults = Import.SNS_ConsumeResult( ref result );
            
            if(keepConsumingResults)
            {
                if(verbosity >= Verbosity.Low)
                Debug.Log("SocialPlugin.ConsumeResult result.id: " + result.id + " result.succeeded: " + result.succeeded + " result.errorCode: " + result.errorCode);
                
                foreach(Request request in sRequests)
                {
                    if (request.id == result.id)
                    {
                        request.OnResult(result);
                        // Removing an item during foreach would make the enumerator throw on its
                        // next step; the break right after Remove ends the loop before that can
                        // happen.
                        sRequests.Remove(request);
                        break;
                    }
                }
                
                
           }
        }
        
    }
    #endregion
}
