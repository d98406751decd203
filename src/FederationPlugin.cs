/*
 * Wraps a native federation library for Unity, with a static API and a single component instance
 * that delivers results. Request methods call an imported native function that writes a request
 * number, log according to verbosity, then pass the number and callback to QueueRequest.
 * QueueRequest either stores a Request in the shared static list or, for a negative number, fires
 * the callback at once with a default failed result. The instance is created on demand by
 * Initialize on a persistent GameObject, and in Update it drains finished native results, routing
 * each to the Request with the same id and then removing that Request. Synchronous queries such as
 * IsAuthorized, GetNumGifts and GetGift return native answers directly, while ToCredential and
 * ToSNS translate between credentials and SocialPlugin networks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;

/// <summary>
/// Serves both as the static request API and, through its single instance, as the per-frame pump
/// for native results; callbacks reach callers only from Update, apart from immediate failures
/// raised in QueueRequest.
/// </summary>
public class FederationPlugin : MonoBehaviour
{

    /// <summary>
    /// Global logging threshold, compared with &gt;= in each method: None silences every log, Low
    /// (the initial value) logs requests, results and gift lookups, and High also logs IsLocated,
    /// IsAuthorized and zero gift counts.
    /// </summary>
    public static Verbosity verbosity = Verbosity.Low;
    
    /// <summary>
    /// Pairs a native request number with the caller's callback while it waits in sRequests; it is
    /// one-shot, moving from InProgress to None after its callback runs.
    /// </summary>
    public class Request
    {
        public Request(int requestID, OnRequestResult onRequestResultDelegate)
        {
            mID = requestID;
            mOnRequestResultDelegate = onRequestResultDelegate;
            mState = State.InProgress;
        }

        public int id
        {
            get { return mID; }
        }

        /// <summary>
        /// True from construction until OnResult or OnErrorNotQueued has run.
        /// </summary>
        public bool isInProgress
        {
            get { return mState == State.InProgress; }
        }

        /// <summary>
        /// Used by QueueRequest when the native call gave no usable number: the callback gets a
        /// default RequestResult, whose succeeded is false, id and errorCode are 0 and data is
        /// null.
        /// </summary>
        public void OnErrorNotQueued()
        {
            if (mOnRequestResultDelegate != null)
            {
                // A null callback is allowed; the state is still cleared below.
                mOnRequestResultDelegate(new RequestResult());
            }
            // The state is cleared only after the callback returns, so isInProgress still reads
            // true while the callback runs.
            mState = State.None;
        }

        /// <summary>
        /// Called from Update once a native result with this id arrives; the result is passed on
        /// unchanged.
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
        OnRequestResult mOnRequestResultDelegate = null;
        State mState = State.None;

        public enum State
        {
            None,
            InProgress,
        }
    }

    /// <summary>
    /// Managed copy of a received gift; unlike GiftStruct it carries the sender's network as
    /// SocialPlugin.SNS rather than as an integer credential.
    /// </summary>
    public class Gift
    {
        public string id;
        public string from;
        public string fromUID;
        public SocialPlugin.SNS fromSN;
        public string name;
        public string value;
        public string message;
        public bool isExternal;

        /// <summary>
        /// Copies every field and turns the numeric credential into a social network value;
        /// credentials other than Facebook and LanvoNo become NONE.
        /// </summary>
        public Gift(GiftStruct giftStruct)
        {
            this.id = giftStruct.id;
            this.from = giftStruct.from;
            this.fromUID = giftStruct.fromUID;
            this.fromSN = ToSNS((FederationPlugin.Credential) giftStruct.fromCredential);
            this.name = giftStruct.name;
            this.value = giftStruct.value;
            this.message = giftStruct.message;
            this.isExternal = giftStruct.isExternal;
        }

		/// <summary>
		/// Left empty for GetGiftSecure, which sets the fields itself and leaves fromSN unset.
		/// </summary>
		public Gift () {}
    }

    /// <summary>
    /// Values are cast to uint and passed to native calls as the account number, so they must match
    /// the native numbering; Default is an alias with the same value 0 as Shared.
    /// </summary>
    public enum Account
    {
        Shared = 0,
        Facebook = 1,
        LanvoNo = 2,
        iPhone = 3,
        Default = Shared
    }

    /// <summary>
    /// Cast to uint for native calls and read back as an int in GiftStruct.fromCredential; Gift
    /// converts that number with ToSNS, where None and iPhone both become NONE.
    /// </summary>
    public enum Credential
    {
        None = 0,
        Facebook = 1,
        LanvoNo = 2,
        iPhone = 3
    }

    /// <summary>
    /// Filled in place by Federation_GetGift and Federation_GetGiftSecure; with sequential layout
    /// the field order is the memory order the native side writes, so reordering or inserting
    /// fields changes what each field receives.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct GiftStruct
    {
        public string id;
        public string from;
        public string fromUID;
        /// <summary>
        /// An int here, not Credential, so the number is taken as written and only cast to
        /// Credential when a Gift is built.
        /// </summary>
        public int fromCredential;
        public string name;
        public string value;
        public string message;
        /// <summary>
        /// U1 marshals the flag as a single byte instead of the default four-byte boolean.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool isExternal;
    }

    /// <summary>
    /// P/Invoke entry points in the native androidcore library. Most asynchronous calls take
    /// requestID by ref and write the number of the queued request into it; the wrappers start it
    /// at -1, so a call that writes nothing, or writes a negative number, ends in an immediate
    /// failure callback.
    /// </summary>
    private static class Import
    {
        [DllImport("androidcore")]
        public static extern void Federation_CreateUniqueLogin(ref Login login);
        
        [DllImport("androidcore")]
        public static extern void Federation_Authorize(ref int requestID, uint account, uint credential, uint service, string username, string password);

        [DllImport("androidcore")]
        public static extern void Federation_AuthorizeWithFriend(ref int requestID, uint account, uint credential, uint service, string username, string password, string friendUsername, uint friendCredential);

        [DllImport("androidcore")]
        public static extern void Federation_AddPermission(ref int requestID, uint account, string username, uint userCredential, uint service);

        [DllImport("androidcore")]
        public static extern void Federation_AddCredentials(ref int requestID, uint account, string username, string password, uint userCredential);

        [DllImport("androidcore")]
        public static extern void Federation_GetServiceLocation(ref int requestID, uint service);

        /// <summary>
        /// Synchronous queries with no request number; their answers come back as return values.
        /// </summary>
        [DllImport("androidcore")]
        public static extern bool Federation_IsLocated(uint service);

        [DllImport("androidcore")]
        public static extern bool Federation_IsAuthorized(uint account, uint service);

        [DllImport("androidcore")]
        public static extern void Federation_DeleteMessage(ref int requestID, uint account, string msgID);

        [DllImport("androidcore")]
        public static extern void Federation_DeleteMessageSecure(ref int requestID, uint account, string msgID);

        [DllImport("androidcore")]
        public static extern void Federation_DeleteAllMessages(ref int requestID, uint account);

        [DllImport("androidcore")]
        public static extern void Federation_DeleteAllMessagesSecure(ref int requestID, uint account);

        [DllImport("androidcore")]
        public static extern void Federation_RegisterApnsEndpoint(ref int requestID, uint account, string endpoint, string locale);

        [DllImport("androidcore")]
        public static extern void Federation_SendApnsMessage(ref int requestID, uint account, uint toCredential, string to, string from, string body, string sound, string action_loc_key, string loc_key, string loc_args, string badge);

        [DllImport("androidcore")]
        public static extern void Federation_SendGift(ref int requestID, uint account, uint fromCredential, uint toCredential, string to, string from, string fromUID, string name, string value, string message, bool isExternal);

        [DllImport("androidcore")]
        public static extern void Federation_GetMessages(ref int requestID, uint account);

        [DllImport("androidcore")]
        public static extern void Federation_GetMessagesSecure(ref int requestID, uint account);

        /// <summary>
        /// Gift counts and entries are read directly from native state, with no request or callback
        /// involved.
        /// </summary>
        [DllImport("androidcore")]
        public static extern uint Federation_GetNumGifts(uint account);

        [DllImport("androidcore")]
        public static extern uint Federation_GetNumGiftsSecure(uint account);

        /// <summary>
        /// Returns whether a gift was written into gift; the wrappers build a Gift only when it
        /// returns true.
        /// </summary>
        [DllImport("androidcore")]
        public static extern bool Federation_GetGift(uint account, uint index, ref GiftStruct gift);

        [DllImport("androidcore")]
        public static extern bool Federation_GetGiftSecure(uint account, uint index, ref GiftStruct gift);

        [DllImport("androidcore")]
        public static extern void Federation_DeleteGift(ref int requestID, uint account, uint index);

        [DllImport("androidcore")]
        public static extern void Federation_DeleteGiftSecure(ref int requestID, uint account, uint index);

        [DllImport("androidcore")]
        public static extern void Federation_PutData(ref int requestID, uint account, string key, string data);

        [DllImport("androidcore")]
        public static extern void Federation_GetData(ref int requestID, uint account, string key);

        [DllImport("androidcore")]
        public static extern void Federation_GetFriendData(ref int requestID, uint account, string username, string key);
        
        /// <summary>
        /// replaceCondition is taken as an int, matching the cast from REPLACE_SCORE_CONDITION.
        /// </summary>
        [DllImport("androidcore")]
        public static extern void Federation_PutLeaderboard(ref int requestID, uint account, string board, string displayName, int score, int replaceCondition, string customData, string entryName, string entryCredential);
        
        [DllImport("androidcore")]
        public static extern void Federation_GetLeaderboard(ref int requestID, uint account, string board, string displayName, int offset, int limit);

        [DllImport("androidcore")]
        public static extern void Federation_ClearLeaderboard(ref int requestID, uint account, string board);
        
        /// <summary>
        /// Polled by Update: returns true and fills result while finished results remain, and false
        /// once none are left.
        /// </summary>
        [DllImport("androidcore")]
        public static extern bool Federation_ConsumeResult(ref RequestResult result);

        [DllImport("androidcore")]
        public static extern void Federation_GetNewsFeed(ref int requestID, uint account, string lang);

        [DllImport("androidcore")]
        public static extern void Federation_GetLotteryInfo(ref int requestID, uint account);

        /// <summary>
        /// Returns a number as well as writing requestID; the wrapper uses only requestID.
        /// </summary>
        [DllImport("androidcore")]
        public static extern uint Federation_CheckLotteryWinners(ref int requestID, uint account);

        [DllImport("androidcore")]
        public static extern uint Federation_GrantLotteryTicket(ref int requestID, uint account, int duration);

        [DllImport("androidcore")]
        public static extern void Federation_ViewLotteryTickets(ref int requestID, uint account);

        [DllImport("androidcore")]
        public static extern void Federation_GetPrizeInfo(ref int requestID, uint account, string name);

        [DllImport("androidcore")]
        public static extern void Federation_GetPreviousWinners(ref int requestID, uint account);

        [DllImport("androidcore")]
        public static extern void Federation_SaveEmailAddress(ref int requestID, uint account, string email);

        /// <summary>
        /// Passes a username and password to the native push-message side; CreateUniqueLogin calls
        /// it right after a login is made.
        /// </summary>
        [DllImport("androidcore")]
        public static extern void UnityOS_APN_SetOnlineUserCredential(string username, string password);
    }

    /// <summary>
    /// Filled by Federation_CreateUniqueLogin; sequential layout keeps username before password as
    /// the native side writes them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Login
    {
        public string username;
        public string password;
    }

    /// <summary>
    /// Receives either a native result routed through Update or, when no request number was issued,
    /// a default failed result from Request.OnErrorNotQueued.
    /// </summary>
    public delegate void OnRequestResult(RequestResult result);

    /// <summary>
    /// Cast to int for Federation_PutLeaderboard, so the implicit values 0, 1 and 2 are what cross
    /// to native code.
    /// </summary>
    public enum REPLACE_SCORE_CONDITION
    {
        REPLACE_SCORE_UNCONDITIONALLY,
        REPLACE_SCORE_IF_HIGHER,
        REPLACE_SCORE_IF_LOWER
    };
    
    /// <summary>
    /// One finished request from Federation_ConsumeResult; id is matched against Request.id in
    /// Update and data holds the payload text.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]  
    public struct RequestResult
    {
        public int id;
        [MarshalAs(UnmanagedType.U1)]
        public bool succeeded;
        public int errorCode;
        public string data;
    }

    /// <summary>
    /// Cast to uint for Authorize, GetServiceLocation, IsLocated and IsAuthorized, so these
    /// explicit numbers are what the native side receives.
    /// </summary>
    public enum Service
    {
        Pandora = 0,
        Auth = 1,
        Leaderboard = 2,
        LeaderboardClear = 3,
        LeaderboardOverride = 4,
        Message = 5,
        LobbyFinder = 6,
        Asset = 7,
        AssetUpload = 8,
        Storage = 9,
        NewsFeed = 10,
        Lottery = 11
    }
	
	public enum Verbosity
	{
		None,
		Low,
		High
	}

    /// <summary>
    /// Set only by Initialize; the persistent GameObject keeps it alive across scene loads.
    /// </summary>
    private static FederationPlugin sInstance = null;
    /// <summary>
    /// Reading it creates the component on first use, which also starts Update delivering results.
    /// </summary>
    public static FederationPlugin Instance
    {
        get
        {
            Initialize();
            return sInstance;
        }
    }

    /// <summary>
    /// Looks up an object named _FederationPlugin first, so an existing scene object is reused
    /// rather than duplicated; otherwise creates one with a fresh component. Once sInstance is set,
    /// later calls do nothing.
    /// </summary>
    public static void Initialize()
    {
        if (sInstance == null)
        {
            GameObject gameObj = GameObject.Find("_FederationPlugin");
            if (gameObj == null)
            {
                gameObj = new GameObject("_FederationPlugin");
                sInstance = gameObj.AddComponent<FederationPlugin>();
            }
            else
            {
                sInstance = gameObj.GetComponent<FederationPlugin>();
            }
            // DontDestroyOnLoad on the component keeps its whole GameObject alive across scene
            // changes, so pending callbacks still arrive after a load.
            DontDestroyOnLoad(sInstance);
        }
    }

    /// <summary>
    /// Synchronous: the native side fills login in place, with no request queued and no callback.
    /// </summary>
    public static void CreateUniqueLogin(ref Login login)
    {
        Import.Federation_CreateUniqueLogin(ref login);
        // The same credentials go to the push-message side, so both use one login.
        Import.UnityOS_APN_SetOnlineUserCredential(login.username, login.password);
        
        if (verbosity >= Verbosity.Low)
        {            
            Debug.Log("FederationPlugin.CreateUniqueLogin login.username: " + login.username);
        }
    }
    
    /// <summary>
    /// Shortcut for the shared account with an empty username and password; a network other than
    /// FACEBOOK or LANVONO is sent as Credential.None.
    /// </summary>
    public static void Authorize(SocialPlugin.SNS sns, Service service, OnRequestResult resultDelegate)
    {
        Authorize(Account.Shared, ToCredential(sns), service, string.Empty, string.Empty, resultDelegate);
    }

    public static void Authorize(Account account, Credential credential, Service service, string username, string password, OnRequestResult resultDelegate)
    {
        // Creating the instance here makes sure Update runs to deliver this request's result;
        // among the request methods only the authorize ones call Initialize, the others rely on it
        // having been called already.
        Initialize();
        // -1 means no number: if the native call does not write a non-negative id, QueueRequest
        // fails the request at once.
        int requestID = -1;
        Import.Federation_Authorize(ref requestID, (uint) account, (uint) credential, (uint) service, username, password);
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log ("FederationPlugin.Authorize account: " + account + " credential: " + credential + " service: " + service + " username: " + username + " requestID: " + requestID);
        }
        QueueRequest(requestID, resultDelegate);
    }

    /// <summary>
    /// Converts both the player's and the friend's networks with ToCredential; for example
    /// friendSNS LANVONO becomes Credential.LanvoNo (2), while any unmapped network becomes None
    /// (0).
    /// </summary>
    public static void AuthorizeWithFriend(SocialPlugin.SNS sns, Service service, string friendUsername, SocialPlugin.SNS friendSNS, OnRequestResult resultDelegate)
    {
        AuthorizeWithFriend(Account.Shared, ToCredential(sns), service, string.Empty, string.Empty, friendUsername, ToCredential(friendSNS), resultDelegate);
    }

    public static void AuthorizeWithFriend(Account account, Credential credential, Service service, string username, string password, string friendUsername, Credential friendCredential, OnRequestResult resultDelegate)
    {
        Initialize();
        int requestID = -1;
        Import.Federation_AuthorizeWithFriend(ref requestID, (uint) account, (uint) credential, (uint) service, username, password, friendUsername, (uint) friendCredential);
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log ("FederationPlugin.AuthorizeWithFriend account: " + account + " credential: " + credential + " service: " + service + " username: " + username + " friendUsername: " + friendUsername + " friendCredential: " + friendCredential + " requestID: " + requestID);
        }
        QueueRequest(requestID, resultDelegate);
    }

    public static void AddPermission(string username, SocialPlugin.SNS sns, Service service, OnRequestResult resultDelegate)
    {
        AddPermission(Account.Shared, username, ToCredential(sns), service, resultDelegate);
    }

    /// <summary>
    /// Does not call Initialize, so resultDelegate receives a native result only once some earlier
    /// call has created the instance.
    /// </summary>
    public static void AddPermission(Account account, string username, Credential userCredential, Service service, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Import.Federation_AddPermission(ref requestID, (uint) account, username, (uint) userCredential, (uint) service);
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log("FederationPlugin.AddPermission account: " + account + " username: " + username + " userCredential: " + userCredential + " service: " + service + " requestID: " + requestID);
        }
        QueueRequest(requestID, resultDelegate);
    }

    /// <summary>
    /// The password is passed to native code but left out of the log line.
    /// </summary>
    public static void AddCredentials(Account account, string username, string password, Credential userCredential, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Import.Federation_AddCredentials(ref requestID, (uint) account, username, password, (uint) userCredential);
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log("FederationPlugin.AddCredentials account: " + account + " username: " + username + " userCredential: " + userCredential + " requestID: " + requestID);
        }
        QueueRequest(requestID, resultDelegate);
    }

    public static void GetServiceLocation(Service service, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Import.Federation_GetServiceLocation(ref requestID, (uint) service);
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log("FederationPlugin.GetServiceLocation service: " + service + " requestID: " + requestID);
        }
        QueueRequest(requestID, resultDelegate);
    }

    /// <summary>
    /// Answers at once from native state without a request; logged only at High verbosity.
    /// </summary>
    public static bool IsLocated(Service service)
    {
        bool result = false;
        result = Import.Federation_IsLocated((uint) service);
        if (verbosity >= Verbosity.High)
        {
            Debug.Log("FederationPlugin.IsLocated service: " + service + " result: " + result);
        }
        return result;
    }

    public static bool IsAuthorized(Service service)
    {
        // Shortcut for the shared account.
        return IsAuthorized(Account.Shared, service);
    }

    public static bool IsAuthorized(Account account, Service service)
    {
        bool result = false;
        result = Import.Federation_IsAuthorized((uint) account, (uint) service);
        if (verbosity >= Verbosity.High)
        {
            Debug.Log("FederationPlugin.IsAuthorized account: " + account + " service: " + service + " result: " + result);
        }
        return result;
    }
    
    /// <summary>
    /// Has no shared-account shortcut; the caller always names the account.
    /// </summary>
    public static void DeleteMessage(Account account, string msgID, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Import.Federation_DeleteMessage(ref requestID, (uint) account, msgID);
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log("FederationPlugin.DeleteMessage account: " + account + " msgID: " + msgID + " requestID: " + requestID);
        }
        QueueRequest(requestID, resultDelegate);
    }
    
    public static void DeleteAllMessages(OnRequestResult resultDelegate)
    {
        DeleteAllMessages(Account.Shared, resultDelegate);
    }

    public static void DeleteAllMessages(Account account, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Import.Federation_DeleteAllMessages(ref requestID, (uint) account);
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log("FederationPlugin.DeleteAllMessages account: " + account + " requestID: " + requestID);
        }
        QueueRequest(requestID, resultDelegate);
    }

    public static void RegisterApnsEndpoint(string endpoint, string locale, OnRequestResult resultDelegate)
    {
        RegisterApnsEndpoint(Account.Shared, endpoint, locale, resultDelegate);
    }

    /// <summary>
    /// Registers the push endpoint and locale for the account and reports through the callback.
    /// </summary>
    public static void RegisterApnsEndpoint(Account account, string endpoint, string locale, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Import.Federation_RegisterApnsEndpoint(ref requestID, (uint) account, endpoint, locale);
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log("FederationPlugin.RegisterApnsEndpoint account: " + account + " endpoint: " + endpoint + " locale: " + locale  + " requestID: " + requestID);
        }

        QueueRequest(requestID, resultDelegate);
    }
    
    public static void SendApnsMessage(SocialPlugin.SNS sns, string to, string from, string body, string sound, string action_loc_key, string loc_key, string loc_args, string badge, OnRequestResult resultDelegate)
    {
        SendApnsMessage(Account.Shared, ToCredential(sns), to, from, body, sound, action_loc_key, loc_key, loc_args, badge, resultDelegate);
    }

    /// <summary>
    /// Every text field goes to native code as given; badge is passed as a string, not a number.
    /// </summary>
    public static void SendApnsMessage(Account account, Credential toCredential, string to, string from, string body, string sound, string action_loc_key, string loc_key, string loc_args, string badge, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Import.Federation_SendApnsMessage(ref requestID, (uint) account, (uint) toCredential, to, from, body, sound, action_loc_key, loc_key, loc_args, badge);
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log("FederationPlugin.SendApnsMessage account: " + account + " toCredential: " + toCredential + " to: " + to + " from: " + from + " body: " + body + " sound: " + sound + " action_loc_key: " + action_loc_key + " loc_key: " +  loc_key  + " loc_args: " +  loc_args  + " badge: " + badge + " requestID: " + requestID);
        }
        QueueRequest(requestID, resultDelegate);
    }

    public static void SendGift(SocialPlugin.SNS sns, string to, string from, string fromUID, string name, string value, string message, bool isExternal, OnRequestResult resultDelegate)
    {
        // Uses the same credential for sender and recipient; for example FACEBOOK makes
        // fromCredential and toCredential both Facebook (1).
        SendGift(Account.Shared, ToCredential(sns), ToCredential(sns), to, from, fromUID, name, value, message, isExternal, resultDelegate);
    }

    public static void SendGift(Account account, Credential fromCredential, Credential toCredential, string to, string from, string fromUID, string name, string value, string message, bool isExternal, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Import.Federation_SendGift(ref requestID, (uint) account, (uint) fromCredential, (uint) toCredential, to, from, fromUID, name, value, message, isExternal);
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log ("FederationPlugin.SendGift account: " + account + " fromCredential: " + fromCredential + " toCredential: " + toCredential + " to: " + to + " from: " + from + " fromUID: " + fromUID + " name: " + name + " value: " + value + " message: " + message + " isExternal: " + isExternal + " requestID: " + requestID);
        }
        QueueRequest(requestID, resultDelegate);
    }

    public static void SendShowdownResult(Account account, Credential fromCredential, Credential toCredential, string to, string from, string fromUID, string message, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log ("FederationPlugin.SendGift account: " + account + " fromCredential: " + fromCredential + " toCredential: " + toCredential + " to: " + to + " from: " + from + " fromUID: " + fromUID + " message: " + message + " requestID: " + requestID);
        }
        QueueRequest(requestID, resultDelegate);
    }

    public static void GetMessages(OnRequestResult resultDelegate)
    {
        GetMessages (Account.Shared, resultDelegate);
    }

    public static void GetMessagesSecure(OnRequestResult resultDelegate)
    {
        GetMessagesSecure (Account.Shared, resultDelegate);
    }

    public static void GetMessages(Account account, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Import.Federation_GetMessages(ref requestID, (uint) account);
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log("FederationPlugin.GetMessages account: " + account + " requestID: " + requestID);
        }      
        QueueRequest(requestID, resultDelegate);
    }

    /// <summary>
    /// Uses a separate native entry point from GetMessages; its result comes back through the
    /// callback in the same way.
    /// </summary>
    public static void GetMessagesSecure(Account account, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Import.Federation_GetMessagesSecure(ref requestID, (uint)account);
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log("FederationPlugin.GetMessagesSecure account: " + account + " requestID: " + requestID);
        }
        QueueRequest(requestID, resultDelegate);
    }

    public static uint GetNumGifts()
    {
        return GetNumGifts(Account.Shared);
    }

    public static uint GetNumGiftsSecure()
    {
        return GetNumGiftsSecure(Account.Shared);
    }

    public static uint GetNumGifts(Account acount)
    {
        uint result = 0;
        result = Import.Federation_GetNumGifts((uint) acount);
        // The log threshold depends on the count: a count of 3 logs at Low, while a count of 0
        // logs only at High, which keeps empty polls out of the Low log.
        Verbosity requiredVerbosity = result > 0 ? Verbosity.Low : Verbosity.High;
        if (verbosity >= requiredVerbosity)
        {
            Debug.Log("FederationPlugin.GetNumGifts acount: " + acount + " result: " + result);
        }
        return result;
    }

    public static uint GetNumGiftsSecure(Account acount)
    {
        uint result = 0;
        result = Import.Federation_GetNumGiftsSecure((uint)acount);
        Verbosity requiredVerbosity = result > 0 ? Verbosity.Low : Verbosity.High;
        if (verbosity >= requiredVerbosity)
        {
            Debug.Log("FederationPlugin.GetNumGiftsSecure acount: " + acount + " result: " + result);
        }
        return result;
    }

    public static Gift GetGift(uint index)
    {
        return GetGift(Account.Shared, index);
    }

    public static Gift GetGiftSecure(uint index)
    {
        return GetGiftSecure(Account.Shared, index);
    }

    /// <summary>
    /// Returns null when the native side reports no gift at index. The log line is written whether
    /// or not a gift was found and reads whatever giftStruct holds.
    /// </summary>
    public static Gift GetGift(Account account, uint index)
    {
        bool hasGift = false;
        GiftStruct giftStruct = new GiftStruct();
        Gift gift = null;
        // giftStruct starts as a default struct, with null strings and zero numbers, before the
        // native call fills it.
        hasGift = Import.Federation_GetGift((uint) account, index, ref giftStruct);

        if (hasGift)
        {
            gift = new Gift(giftStruct);
        }

        if (verbosity >= Verbosity.Low)
        {
            Debug.Log("FederationPlugin.GetGift account: " + account + " index: " + index + " hasGift: " + hasGift + 
                                          " Gift.id: " + giftStruct.id + 
                                          " Gift.from: " + giftStruct.from + 
                                          " Gift.fromUID: " + giftStruct.fromUID + 
                                          " Gift.fromCredential: " + giftStruct.fromCredential + 
                                          " Gift.name: " + giftStruct.name + 
                                          " Gift.value: " + giftStruct.value + 
                                          " Gift.message: " + giftStruct.message + 
                                          " Gift.isExternal: " + giftStruct.isExternal);
        }

        return gift;
    }

    /// <summary>
    /// Builds the Gift from only id, name, value and message: the sender is set to "Customer Care"
    /// with an empty fromUID, isExternal is forced true, and the struct's from, fromUID and
    /// isExternal appear only in the log.
    /// </summary>
    public static Gift GetGiftSecure(Account account, uint index)
    {
        bool hasGift = false;
        GiftStruct giftStruct = new GiftStruct();
        Gift gift = null;
        
        hasGift = Import.Federation_GetGiftSecure((uint) account, index, ref giftStruct);

        if (hasGift)
        {
            gift = new Gift();
            gift.id = giftStruct.id;
            gift.from = "Customer Care";
            gift.fromUID = String.Empty;
            gift.name = giftStruct.name;
            gift.value = giftStruct.value;
            gift.message = giftStruct.message;
            gift.isExternal = true;
        }

        if (verbosity >= Verbosity.Low)
        {
            Debug.Log("FederationPlugin.GetGiftSecure account: " + account + " index: " + index + " hasGift: " + hasGift +
                                                " Gift.id: " + giftStruct.id +
                                                " Gift.from: " + giftStruct.from +
                                                " Gift.fromUID: " + giftStruct.fromUID +
                                                " Gift.name: " + giftStruct.name +
                                                " Gift.value: " + giftStruct.value +
                                                " Gift.message: " + giftStruct.message +
                                                " Gift.isExternal: " + giftStruct.isExternal);
        }

        return gift;
    }

    public static void DeleteGift(uint index, OnRequestResult resultDelegate)
    {
        DeleteGift (Account.Shared, index, resultDelegate);
    }

    public static void DeleteGiftSecure(uint index, OnRequestResult resultDelegate)
    {
        DeleteGiftSecure (Account.Shared, index, resultDelegate);
    }

    /// <summary>
    /// Deletes by position, the same index used with GetGift, and completes through the callback.
    /// </summary>
    public static void DeleteGift(Account account, uint index, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Import.Federation_DeleteGift (ref requestID, (uint) account, index);
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log("FederationPlugin.DeleteGift account: " + account + " index: " + index + " requestID: " + requestID);
        }
        QueueRequest(requestID, resultDelegate);
    }

    public static void DeleteGiftSecure(Account account, uint index, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Import.Federation_DeleteGiftSecure(ref requestID, (uint)account, index);
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log("FederationPlugin.DeleteGift account: " + account + " index: " + index + " requestID: " + requestID);
        }
        QueueRequest(requestID, resultDelegate);
    }

    public static void PutData(string key, string data, FederationPlugin.OnRequestResult resultDelegate)
    {
        PutData(FederationPlugin.Account.Shared, key, data, resultDelegate);
    }

    /// <summary>
    /// The stored data is written to the log in full at Low verbosity.
    /// </summary>
    public static void PutData(FederationPlugin.Account account, string key, string data, FederationPlugin.OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Import.Federation_PutData(ref requestID, (uint)account, key, data);
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log("FederationPlugin.PutData account: " + account + " key: " + key + " data: " + data + " requestID: " + requestID);
        }
        QueueRequest(requestID, resultDelegate);
    }
    
    public static void GetData(string key, FederationPlugin.OnRequestResult resultDelegate)
    {
        GetData(FederationPlugin.Account.Shared, key, resultDelegate);
    }

    public static void GetData(FederationPlugin.Account account, string key, FederationPlugin.OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Import.Federation_GetData(ref requestID, (uint)account, key);
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log("FederationPlugin.GetData account: " + account + " key: " + key + " requestID: " + requestID);
        }
        QueueRequest(requestID, resultDelegate);
    }

    public static void GetFriendData(string username, string key, FederationPlugin.OnRequestResult resultDelegate)
    {
        GetFriendData(FederationPlugin.Account.Shared, username, key, resultDelegate);
    }

    /// <summary>
    /// Reads the key from another user's data, named by username, under the given account.
    /// </summary>
    public static void GetFriendData(FederationPlugin.Account account, string username, string key, FederationPlugin.OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Import.Federation_GetFriendData(ref requestID, (uint)account, username, key);
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log("FederationPlugin.GetFriendData account: " + account + " username: " + username + " key: " + key + " requestID: " + requestID);
        }
        QueueRequest(requestID, resultDelegate);
    }

    public static void PutLeaderboard(string board, string displayName, int score, string customData, OnRequestResult resultDelegate)
    {
        // Defaults to unconditional replacement and an empty entry name and credential.
        PutLeaderboard(board, displayName, score, REPLACE_SCORE_CONDITION.REPLACE_SCORE_UNCONDITIONALLY, customData, string.Empty, string.Empty, resultDelegate);
    }

    public static void PutLeaderboard(string board, string displayName, int score, REPLACE_SCORE_CONDITION replaceCondition, string customData, string entryName, string entryCredential, OnRequestResult resultDelegate)
    {
        PutLeaderboard(Account.Shared, board, displayName, score, replaceCondition, customData, entryName, entryCredential, resultDelegate);
    }

    public static void PutLeaderboard(Account account, string board, string displayName, int score, REPLACE_SCORE_CONDITION replaceCondition, string customData, string entryName, string entryCredential, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        // replaceCondition crosses as its int value; for example REPLACE_SCORE_IF_HIGHER sends 1.
        Import.Federation_PutLeaderboard(ref requestID, (uint) account, board, displayName, score, (int) replaceCondition, customData, entryName, entryCredential);
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log("FederationPlugin.PutLeaderboard account: " + account + " board: " + board + " displayName: " + displayName + " score: " + score + " replaceCondition: " + replaceCondition + " customData: " + customData + " entryName: " + entryName + " entryCredential: " + entryCredential + " requestID: " + requestID);
        }
        QueueRequest(requestID, resultDelegate);
    }

    public static void GetLeaderboard(string board, string displayName, int offset, int limit, OnRequestResult resultDelegate)
    {
        GetLeaderboard(Account.Shared, board, displayName, offset, limit, resultDelegate);
    }

    /// <summary>
    /// offset and limit are passed through unchanged, with no range check here.
    /// </summary>
    public static void GetLeaderboard(Account account, string board, string displayName, int offset, int limit, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Import.Federation_GetLeaderboard(ref requestID, (uint) account, board, displayName, offset, limit);
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log("FederationPlugin.GetLeaderboard account: " + account + " board: " + board + " displayName: " + displayName + " offset: " + offset + " limit: " + limit + " requestID: " + requestID);
        }
        QueueRequest(requestID, resultDelegate);
    }
    
    public static void GetNewsFeed(OnRequestResult resultDelegate, string lang)
    {
        GetNewsFeed(Account.Shared, resultDelegate, lang);
    }

    /// <summary>
    /// lang is forwarded to native code.
    /// </summary>
    public static void GetNewsFeed(Account account, OnRequestResult resultDelegate, string lang)
    {
        int requestID = -1;
        Import.Federation_GetNewsFeed(ref requestID, (uint) account, lang);
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log("FederationPlugin.GetNewsFeed account: " + account + " requestID: " + requestID);
        }
        QueueRequest(requestID, resultDelegate);
    }

    public static void ClearLeaderboard(string board, OnRequestResult resultDelegate)
    {
        ClearLeaderboard(Account.Shared, board, resultDelegate);
    }

    public static void ClearLeaderboard(Account account, string board, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Import.Federation_ClearLeaderboard(ref requestID, (uint) account, board);
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log("FederationPlugin.ClearLeaderboard account: " + account + " board: " + board + " requestID: " + requestID);
        }
        QueueRequest(requestID, resultDelegate);
    }

    public void Federation_OnGetLeaderboard(string data)
    {

    }

    /// <summary>
    /// Only Facebook and LanvoNo have a counterpart; None and iPhone both map to NONE, so converting
    /// iPhone there and back yields Credential.None.
    /// </summary>
    public static SocialPlugin.SNS ToSNS(Credential credential)
    {
        SocialPlugin.SNS sns = SocialPlugin.SNS.NONE;
        switch (credential)
        {
            case Credential.Facebook:
                sns = SocialPlugin.SNS.FACEBOOK;
                break;
            case Credential.LanvoNo:
                sns = SocialPlugin.SNS.LANVONO;
                break;
            default:
                break;
        }
        return sns;
    }

    /// <summary>
    /// Inverse of ToSNS for the two mapped networks; every other SNS value, NONE included, becomes
    /// Credential.None, which is what the SNS-based shortcuts then send.
    /// </summary>
    public static Credential ToCredential(SocialPlugin.SNS sns)
    {
        Credential credential = Credential.None;
        switch (sns)
        {
            case SocialPlugin.SNS.FACEBOOK:
                credential = Credential.Facebook;
                break;
            case SocialPlugin.SNS.LANVONO:
                credential = Credential.LanvoNo;
                break;
            default:
                break;
        }
        return credential;
    }

    /// <summary>
    /// The only place requests enter sRequests. A non-negative id is stored for Update to match,
    /// while a negative id, such as the -1 the wrappers start with, runs the callback before the
    /// calling method returns. Two requests with the same id are both stored, but each result
    /// completes only the first of them.
    /// </summary>
    static void QueueRequest(int requestID, OnRequestResult resultDelegate)
    {
        Request request = new Request(requestID, resultDelegate);
        if (request != null)
        {
            if (requestID >= 0)
            {
                sRequests.Add(request);
            }
            else
            {
                request.OnErrorNotQueued();
            }
        }
    }
    
    /// <summary>
    /// Calls the native view-tickets function; results arrive through the callback.
    /// </summary>
    public static void LotteryViewTokens(Account account, FederationPlugin.OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Import.Federation_ViewLotteryTickets (ref requestID, (uint)account);
        
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log("FederationPlugin.LotteryViewTokens account: " + account + " requestID: " + requestID);
        }
        QueueRequest(requestID, resultDelegate);
    }
    
    /// <summary>
    /// duration is passed through as given; the native call's return value is not used, only the id
    /// written to requestID.
    /// </summary>
    public static void LotteryAddToken(Account account, int duration, FederationPlugin.OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Import.Federation_GrantLotteryTicket (ref requestID, (uint)account, duration);
        
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log("FederationPlugin.LotteryAddToken account: " + account + " duration: " + duration + " requestID: " + requestID);
        }
        QueueRequest(requestID, resultDelegate);
    }
    
    public static void LotteryGetInfo(Account account, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Import.Federation_GetLotteryInfo(ref requestID, (uint) account);
        
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log("FederationPlugin.LotteryGetInfo requestID: " + requestID);
        }
        QueueRequest(requestID, resultDelegate);
    }
    
    /// <summary>
    /// The native call also returns a number, which is not used; only requestID is queued.
    /// </summary>
    public static void LotteryCheckWinners(Account account, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Import.Federation_CheckLotteryWinners (ref requestID, (uint)account);
        
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log("FederationPlugin.LotteryCheckWinners account: " + account + " requestID: " + requestID);
        }
        QueueRequest(requestID, resultDelegate);
    }

    /// <summary>
    /// Makes the same native call as Authorize, fixed to Service.Lottery with an empty username and
    /// password, and also creates the instance first.
    /// </summary>
    public static void LotteryAuthorize(Account account, SocialPlugin.SNS sns, FederationPlugin.OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Initialize();
        Import.Federation_Authorize(ref requestID, (uint) account, (uint) ToCredential(sns), (uint) FederationPlugin.Service.Lottery, string.Empty, string.Empty);

        if (verbosity >= Verbosity.Low)
        {
            Debug.Log("FederationPlugin.LotteryAuthorize account: " + account + " requestID: " + requestID);
        }
        QueueRequest(requestID, resultDelegate);
    }
    
    public static void LotteryGetPrizeInfo(Account account, string name, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        Import.Federation_GetPrizeInfo (ref requestID, (uint)account, name);
        
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log("FederationPlugin.LotteryGetPrizeInfo account: " + account + " requestID: " + requestID + " prizeName: " + name);
        }
        QueueRequest(requestID, resultDelegate);
    }
    
    public static void LotterySaveEmail(Account account, string email, OnRequestResult resultDelegate)
    {
        int requestID = -1;
        // The email address is written to the log at Low verbosity.
        Import.Federation_SaveEmailAddress (ref requestID, (uint)account, email);
        
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log("FederationPlugin.SaveEmailAddress account: " + account + " requestID: " + requestID + " email: " + email);
        }
        QueueRequest(requestID, resultDelegate);
        
    }
    
    public static void LotteryGetPreviousWinners(Account account, FederationPlugin.OnRequestResult resultDelegate)
    {
        
        int requestID = -1;
        Import.Federation_GetPreviousWinners(ref requestID, (uint)account);
        
        if (verbosity >= Verbosity.Low)
        {
            Debug.Log("FederationPlugin.LotteryGetPreviousWinners account: " + account + " requestID: " + requestID);
        }
        QueueRequest(requestID, resultDelegate);
    }

    /// <summary>
    /// Unity calls this each frame while the component is enabled; it empties the native result
    /// queue within one frame, so several results that finished together are delivered in the same
    /// Update.
    /// </summary>
    void Update()
    {
        bool consume = true;
        while (consume)
        {
            // A fresh struct on each pass, so nothing from the previous result remains in a field
            // the native side does not write.
            RequestResult result = new RequestResult();
            consume = Import.Federation_ConsumeResult (ref result);
            if (consume)
            {
                if (verbosity >= Verbosity.Low)
                {
                    Debug.Log("FederationPlugin.ConsumeResult result.id: " + result.id + " result.succeeded: " + result.succeeded + " result.errorCode: " + result.errorCode + " result.data: " + result.data);
                }
                // Linear search by id; a result whose id matches no queued request is logged and
                // then dropped.
                foreach (Request r in sRequests)
                {
                    if (r.id == result.id)
                    {
                        r.OnResult(result);
                        // Removing inside foreach works only because break leaves the loop at
                        // once; continuing the enumeration after Remove would throw
                        // InvalidOperationException.
                        sRequests.Remove(r);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Requests waiting for a native result, shared by the static request methods and Update; an
    /// entry leaves only when a result with its id arrives.
    /// </summary>
    private static List<Request> sRequests = new List<Request>();
}
