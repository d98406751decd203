/*
 * Loads social followers' data with two state machines that Update advances once per frame: one
 * downloads each follower's character info, and one fetches each follower's contest leaderboard
 * row. Each machine handles one queued follower at a time. Dequeuing moves it to a pending state,
 * and every callback path, success or failure, ends by setting it back to its load state, so the
 * next frame dequeues the next follower. When a queue empties, results are published to static
 * collections shared under locks, and the machine waits an interval before refilling from both
 * networks. Update also shows queued showdown results one at a time, and Profile save and load
 * events persist the queue that is not yet shown.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using JSONSharp;
using JSONSharp.Values;
using JSONSharp.Collections;

public class CharacterLoadController : MonoBehaviour
{
    /// <summary>
    /// Seconds the PendingLoadingCharacterInfo state accumulates in mLoadCharacterInfoTimer before
    /// returning to StartLoadCharacterInfo.
    /// </summary>
    private const float LoadCharacterInfoInterval = 2.0f;

    private float mLoadCharacterInfoTimer = 0.0f;

    FacebookNetwork mFacebookNetwork = null;
    LanvoNoNetwork mLanvoNoNetwork = null;
    bool was = false;
    /// <summary>
    /// Static so that the static ReUpdateFollowersList can read and reset it without an instance.
    /// </summary>
    private static CharacterLoadState mState;

    /// <summary>
    /// Followers still to be processed in the current character pass. mLoadingFollower is the one
    /// in flight, and every callback reads it to know whose data arrived.
    /// </summary>
    private Queue<Follower> mFollowersToLoad = new Queue<Follower>();
    private Follower mLoadingFollower = null;
    /// <summary>
    /// Device ID returned by GetIPhoneID for the follower in flight; later steps reuse it for
    /// authorization and the download.
    /// </summary>
    private string mIPhoneID = null;

    /// <summary>
    /// Counts expirations of the leaderboard wait timer since the last publish. Once it exceeds 2,
    /// the next pass republishes even if the row count is unchanged. With counts 1, 2 and 3, a
    /// same-size cache is published on the third expiry.
    /// </summary>
    private float mReloadAllLeaderboardFollower = 0.0f;
    /// <summary>
    /// Row count of the last published leaderboard; a later pass with a different non-zero count
    /// triggers a republish.
    /// </summary>
    private int mFollowerLeaderboardAmmount = 0;

    /// <summary>
    /// Device IDs from Facebook followers seen in the current pass, cleared at each reload. A later
    /// non-Facebook follower whose device ID matches one of them is skipped, so the same device is
    /// not loaded twice.
    /// </summary>
    private List<string> mIphoneIDList = new List<string>();
    /// <summary>
    /// Set by OnServerTime; while null, every leaderboard lookup fails and each reload requests the
    /// server time again.
    /// </summary>
    private string mCurrentContestName = null;
    private string mLeaderboardIPhoneID = null;

    private static FollowerLeaderboardLoadState mLeaderbvoardState;
    private Queue<Follower> mLeaderboardFollowersToLoad = new Queue<Follower>();
    private List<string> mLeaderboardIphoneIDList = new List<string>();
    private Follower mLoadingLeaderboardFollower = null;
    /// <summary>
    /// Rows gathered during the current leaderboard pass, guarded by FollowerLeaderboardLock. When
    /// the queue empties they may be copied to mFollowerLeaderboard, and then they are cleared.
    /// </summary>
    private List<LeaderboardManager.LeaderboardRow> mCachedFollowerLeaderboard = new List<LeaderboardManager.LeaderboardRow>();

    /// <summary>
    /// Starts at 40 seconds and is raised to 90 once any follower's character info has been loaded.
    /// </summary>
    private static float ReloadAllCharacterInfoInterval = 40f;
    private static float mReloadAllCharacterInfoTimer = 0.0f;
    /// <summary>
    /// Keyed by GenerateUniqueFollowerName, so a follower's entry is overwritten on later passes;
    /// entries are never removed here. Access it under FollowerCharacterInfoLock.
    /// </summary>
    public static Dictionary<string, CharacterInformation> FollowerCharacterInfo = new Dictionary<string, CharacterInformation>();
    public static object FollowerCharacterInfoLock = new object();

    /// <summary>
    /// Starts at 30 seconds and becomes 60 once a leaderboard row is received directly from the
    /// server.
    /// </summary>
    private static float ReloadAllLeaderboardInfoInterval = 30f;
    private static float mReloadAllLeaderboardInfoTimer = 0.0f;
    /// <summary>
    /// Published rows that other code reads; it is replaced only while FollowerLeaderboardLock is
    /// held.
    /// </summary>
    public static List<LeaderboardManager.LeaderboardRow> mFollowerLeaderboard = new List<LeaderboardManager.LeaderboardRow>();
    public static object FollowerLeaderboardLock = new object();

    /// <summary>
    /// Pending showdown results, oldest first; Update shows and removes the front entry, and the
    /// Profile save event persists what remains.
    /// </summary>
    public static List<ShowDownResult> mShowDownResult = new List<ShowDownResult>();

    /// <summary>
    /// Caches both network singletons and asks for the server time so the contest name can be
    /// derived. Both machines start in their reload states, so the first Update fills both queues.
    /// </summary>
    void Start ()
    {
        mFacebookNetwork = FacebookNetwork.Instance;
        mLanvoNoNetwork = LanvoNoNetwork.Instance;
        ServerTime.Instance.RequestServerTime(OnServerTime);
        mState = CharacterLoadState.StartReloadAllCharacterInfo;
        mLeaderbvoardState = FollowerLeaderboardLoadState.StartReloadAllLeaderboardInfo;
    }
    
    void Update()
    {
    
        // --- For leaderboard followers ----
        switch (mLeaderbvoardState)
        {
            // Refills the leaderboard queue and clears the device IDs recorded in the previous
            // pass, so the duplicate check only spans this pass.
            case FollowerLeaderboardLoadState.StartReloadAllLeaderboardInfo:
            {
                StartReloadAllLeaderboardInfo();
                mLeaderboardIphoneIDList.Clear();
                if (mCurrentContestName == null)
                {
                    ServerTime.Instance.RequestServerTime(OnServerTime);
                }
                mLeaderbvoardState = FollowerLeaderboardLoadState.StartLoadLeaderboardInfo;
            }
            break;
            
        case FollowerLeaderboardLoadState.StartLoadLeaderboardInfo:
        {
            // An empty queue means the pass has finished, either because every follower was
            // processed or because both networks had no followers.
            if (mLeaderboardFollowersToLoad.Count == 0)
            {
                lock (FollowerLeaderboardLock)
                {

                    // Publishes only when this pass cached rows and either their count differs
                    // from the last publish or more than two wait intervals have passed. For
                    // example, with 3 rows published before, a pass with 4 rows publishes, while a
                    // pass with 3 rows and a counter of 1 keeps the old list. An empty cache
                    // always leaves the published list unchanged.
                    if ((mCachedFollowerLeaderboard.Count != mFollowerLeaderboardAmmount &&
                         mCachedFollowerLeaderboard.Count > 0)
                        || (mReloadAllLeaderboardFollower > 2.0f && mCachedFollowerLeaderboard.Count > 0))
                    {
                        mReloadAllLeaderboardFollower = 0.0f;
                        mFollowerLeaderboardAmmount = mCachedFollowerLeaderboard.Count;
                        mFollowerLeaderboard.Clear();
                        foreach (LeaderboardManager.LeaderboardRow follower in mCachedFollowerLeaderboard)
                        {
                            mFollowerLeaderboard.Add(follower);
                            NativeUtils.NativeLog(
                                "[LeaderboardFriends] sns " + follower.sns + "\n");
                            NativeUtils.NativeLog(
                                "[LeaderboardFriends] uId " + follower.uId + "\n");
                            NativeUtils.NativeLog(
                                "[LeaderboardFriends] displayName " + follower.displayName + "\n");
                        }
                        NativeUtils.NativeLog(
                            "[LeaderboardFriends] mFollowerLeaderboardAmmount" + mFollowerLeaderboard.Count + "\n");

                        
                    }
                    // Cleared whether or not it was published, so each pass collects its rows from
                    // scratch.
                    mCachedFollowerLeaderboard.Clear();

                    // A leaderboard quest is offered only when there are published rows, the
                    // player has not entered the contest, the mandatory DLC is present and
                    // PlayerQuests allows one.
                    if (mFollowerLeaderboard.Count > 0
                        && ContestManager.Instance.enteredContest.state == ContestManager.EnteredContest.State.NotEntered
                        && DLCDownloader.IsMandatoryDlcDownloaded()
                        && PlayerQuests.CanAddLeaderboardQuest())
                    {
                        PlayerQuests.AddLeaderboardQuest();
                    }
                }
                mLeaderbvoardState = FollowerLeaderboardLoadState.PendingReloadingAllLeaderboardInfo;
            }
            else
            {
                NativeUtils.NativeLog("[LeaderboardFriends] StartLoadLeaderboardInfo" +
                                      mLeaderboardFollowersToLoad.Count 
                                      + "\n");
                // The state then stays PendingLeaderboardRequests until a callback sets it back to
                // StartLoadLeaderboardInfo.
                mLoadingLeaderboardFollower = mLeaderboardFollowersToLoad.Dequeue();
            
                // Cleared so a device ID left from the previous follower cannot pass the null
                // checks in the later callbacks.
                mLeaderboardIPhoneID = null;
                StartLoadingLeaderboardInfo();
                mLeaderbvoardState = FollowerLeaderboardLoadState.PendingLeaderboardRequests;
            }
            break;
        }
        case FollowerLeaderboardLoadState.PendingReloadingAllLeaderboardInfo:
            {
                // The timer is static, so ReUpdateLeaderboardFollowersList can push it to the full
                // interval from outside.
                mReloadAllLeaderboardInfoTimer += Time.deltaTime;
                if (mReloadAllLeaderboardInfoTimer >= ReloadAllLeaderboardInfoInterval)
                {
                    mReloadAllLeaderboardFollower ++;
                    mReloadAllLeaderboardInfoTimer = 0.0f;
                    mLeaderbvoardState = FollowerLeaderboardLoadState.StartReloadAllLeaderboardInfo;
                }
            }
            break;

            // Nothing happens per frame here; the asynchronous callbacks are what move the machine
            // on.
            case FollowerLeaderboardLoadState.PendingLeaderboardRequests:
            {
            }
            break;
            
            
        }
        
        switch (mState)
        {
            case CharacterLoadState.StartReloadAllCharacterInfo:
            {
                // Refills the character queue and clears the device IDs recorded in the previous
                // pass.
                StartReloadAllCharacterInfo();
                mIphoneIDList.Clear();
                mState = CharacterLoadState.StartLoadCharacterInfo;
            }
            break;

            case CharacterLoadState.StartLoadCharacterInfo:
            {
                // The pass is done. If anything has been loaded, the wait grows to 90 seconds and
                // a social NPC quest may be added.
                if (mFollowersToLoad.Count == 0)
                {
                    lock (FollowerCharacterInfoLock)
                    {
                        NativeUtils.NativeLog(
                            "[Character downloading] Loaded all followers" + FollowerCharacterInfo.Count + "\n");

                        if (FollowerCharacterInfo.Count > 0)
                        {
                            foreach (KeyValuePair<string, CharacterInformation> follower in FollowerCharacterInfo)
                            {
                                NativeUtils.NativeLog("[Character downloading] Loaded follower Name" +
                                                      follower.Value.Name + "\n");
                                NativeUtils.NativeLog("[Character downloading] Loaded follower Sns" +
                                                      follower.Value.Sns + "\n");
                                NativeUtils.NativeLog("[Character downloading] Loaded follower UId" +
                                                      follower.Value.UId + "\n");
                            }
                            ReloadAllCharacterInfoInterval = 90f;
                            if (PlayerQuests.CanAddSocialNPCQuest())
                            {
                                PlayerQuests.AddSocialNPCQuest();
                            }
                        }
                    }
                    mState = CharacterLoadState.PendingReloadingAllInfo;
                }
                else
                {
                    NativeUtils.NativeLog("[Character downloading] mFollowersToLoad.Count " + mFollowersToLoad.Count +
                                          "\n");
                    // One follower per step; StartLoadingCharacterInfo begins the chain of
                    // callbacks that ends by returning the state to StartLoadCharacterInfo.
                    mLoadingFollower = mFollowersToLoad.Dequeue();
                    NativeUtils.NativeLog(string.Format("{0}: {1}\n", mLoadingFollower.sns.ToString(), mLoadingFollower.uid));
                    
                    StartLoadingCharacterInfo();
                    mState = CharacterLoadState.PendingRequests;
                }
            }
            break;

            case CharacterLoadState.PendingReloadingAllInfo:
            {
                // After ReloadAllCharacterInfoInterval seconds in this state, the timer restarts
                // and a new pass begins.
                mReloadAllCharacterInfoTimer += Time.deltaTime;
                if(mReloadAllCharacterInfoTimer >= ReloadAllCharacterInfoInterval)
                {
                    mReloadAllCharacterInfoTimer = 0.0f;
                    mState = CharacterLoadState.StartReloadAllCharacterInfo;
                }
            }
            break;

            case CharacterLoadState.PendingLoadingCharacterInfo:
            {
                // Accumulates frame time toward the 2-second LoadCharacterInfoInterval.
                mLoadCharacterInfoTimer += Time.deltaTime;
                if (mLoadCharacterInfoTimer >= LoadCharacterInfoInterval)
                {
                    mReloadAllCharacterInfoTimer = 0.0f;
                    mState = CharacterLoadState.StartLoadCharacterInfo;
                }
            }
            break;

            // Waiting for a callback; nothing is done per frame.
            case CharacterLoadState.PendingRequests:
            {
            }
            break;
        }

        // Shows at most one result per frame, and only when no showdown UI or menu is open, the
        // premium store exists and is hidden, the tutorial stage is at least 10 and the player is
        // on the street.
        if (mShowDownResult.Count > 0 &&
            !ShowDownResultUI.IsShown() &&
            MenuController.currentMenu == null &&
            PremiumStoreScript.Instance && !PremiumStoreScript.Instance.IsVisible() &&
            PlayerStats.Instance && (int)PlayerStats.Instance.tutorialStage >= 10 && LoadingScreen.IsPlayerOnStreet())
        {
            bool IsWin = mShowDownResult[0].isWin;
            string Name = mShowDownResult[0].name;
            // The entry is removed before it is shown, and the save below persists that removal,
            // so a shown result is not restored on the next load.
            mShowDownResult.RemoveAt(0);
            ShowDownResultUI.OnShowShowdownResult(IsWin, Name);
            Save(Profile.Instance);
        }

    }

    /// <summary>
    /// Facebook followers are enqueued first, so their device IDs are recorded before the other
    /// network's followers are checked against them.
    /// </summary>
    private void StartReloadAllCharacterInfo()
    {
        AddFollowersToLoadingQueue(mFacebookNetwork);
        AddFollowersToLoadingQueue(mLanvoNoNetwork);
    }

    /// <summary>
    /// Holds the network's FollowerLock while enumerating, so its follower list is not changed
    /// mid-copy by code that uses the same lock. A null or empty list adds nothing.
    /// </summary>
    private void AddFollowersToLoadingQueue(SocialNetwork network)
    {
        lock (network.FollowerLock)
        {
            if (network.followers != null && network.followers.Count > 0)
            {
                foreach (var item in network.followers)
                {
                    NativeUtils.NativeLog(item.uid + "\n");
                    mFollowersToLoad.Enqueue(item);
                }
            }
        }
    }

    /// <summary>
    /// Step one of the chain authorizes with the follower's social credential. A missing manager or
    /// account skips the follower through FailedCharacterLoading.
    /// </summary>
    private void StartLoadingCharacterInfo()
    {
        if (FederationManager.Instance != null)
        {
            var account = FederationManager.GetSocialAccount(mLoadingFollower.sns);
            if (account != null) 
            {
                account.AuthorizeWithFriend(
                    FederationPlugin.ToCredential(mLoadingFollower.sns), 
                    mLoadingFollower.uid,
                    OnAuthorizeSocialResult);
                return;
            }
        }
      
        FailedCharacterLoading();
    }

    /// <summary>
    /// Step two asks for the follower's device ID once the social authorization has succeeded.
    /// </summary>
    public void OnAuthorizeSocialResult(FederationPlugin.RequestResult result)
    {
        if (result.succeeded)
        {
            var account = FederationManager.GetSocialAccount(mLoadingFollower.sns);
            if (account != null)
            {
                account.GetIPhoneID(FederationPlugin.ToCredential(mLoadingFollower.sns),
                                    mLoadingFollower.uid, 
                                    OnDownloadIPhoneIDResult);
                return;
            }
        }

        FailedCharacterLoading();
    }

    /// <summary>
    /// Step three records or checks the device ID, then authorizes with it as an iPhone credential.
    /// </summary>
    public void OnDownloadIPhoneIDResult(FederationPlugin.RequestResult result)
    {
        if (result.succeeded)
        {
            var account = FederationManager.GetSocialAccount(mLoadingFollower.sns);
            if (account != null)
            {
                mIPhoneID = result.data;
                // Only IDs of Facebook followers are recorded; for other followers, a match
                // against a recorded ID skips the follower as already loaded.
                if (mLoadingFollower.sns == SocialPlugin.SNS.FACEBOOK)
                {
                    mIphoneIDList.Add(mIPhoneID);
                }
                else
                {
                    foreach (string iphoneId in mIphoneIDList)
                    {
                        if (String.Equals(iphoneId, mIPhoneID))
                        {
                            FailedCharacterLoading();
                            return;
                        }
                    }
                }
                account.AuthorizeWithFriend(
                    FederationPlugin.Credential.iPhone, 
                    mIPhoneID,
                    OnAuthorizeIPhoneResult);
                return;
            }
        }
        FailedCharacterLoading();
    }

    /// <summary>
    /// Step four downloads the character info under the iPhone credential obtained in step three.
    /// </summary>
    public void OnAuthorizeIPhoneResult(FederationPlugin.RequestResult result)
    {
        if (result.succeeded)
        {
            var account = FederationManager.GetSocialAccount(mLoadingFollower.sns);
            if (account != null)
            {
                account.DownloadCharacterInfo(FederationPlugin.Credential.iPhone, 
                                              mIPhoneID,
                                              OnDownloadCharacterInfoResult);
                return;
            }
        }
        FailedCharacterLoading();
    }

    /// <summary>
    /// The final step parses the downloaded text. Empty data counts as a failure, and info that
    /// parses but is not valid is dropped without being stored; either way the machine moves to the
    /// next follower.
    /// </summary>
    public void OnDownloadCharacterInfoResult(FederationPlugin.RequestResult result)
    {
        if (result.succeeded)
        {
            string characterInfoString = result.data;
            if (string.IsNullOrEmpty(characterInfoString))
            {
                FailedCharacterLoading();
                return;
            }

            CharacterInformation characterInfo = new CharacterInformation(characterInfoString);
            characterInfo.Sns = mLoadingFollower.sns;
            characterInfo.UId = mLoadingFollower.uid;
            if (characterInfo.IsValid())
            {
                // Requests the Facebook avatar for the follower's uid so it is fetched alongside
                // the character.
                if (characterInfo.Sns == SocialPlugin.SNS.FACEBOOK)
                    SocialPlugin.SNS_ManuallyRequestFacebookAvatar(characterInfo.UId, true);

                lock (FollowerCharacterInfoLock)
                {
                    // The key joins uid and sns. For example, uid 123 on Facebook gives
                    // "123_FACEBOOK", so the same uid on two networks keeps two entries.
                    string uniqueName = GenerateUniqueFollowerName(mLoadingFollower);
                    characterInfo.UniqueName = uniqueName;
                    FollowerCharacterInfo[uniqueName] = characterInfo;
                }
            }
            mState = CharacterLoadState.StartLoadCharacterInfo;
            return;
        }
        FailedCharacterLoading();
    }  
    
    /// <summary>
    /// Acts only while the machine is waiting, and makes the next Update start a new pass. Because
    /// the timer is left at the full interval, the next time the machine reaches the waiting state
    /// it reloads again on its first frame.
    /// </summary>
    public static void ReUpdateFollowersList()
    {
        if (mState == CharacterLoadState.PendingReloadingAllInfo)
        {
            mReloadAllCharacterInfoTimer = CharacterLoadController.ReloadAllCharacterInfoInterval;
            CharacterLoadController.mState = CharacterLoadState.StartReloadAllCharacterInfo;
        }
    }
    
    /// <summary>
    /// Does not retry: the follower is skipped until the next pass, and the next queued follower is
    /// dequeued on the following frame.
    /// </summary>
    private void FailedCharacterLoading()
    {
        mState = CharacterLoadState.StartLoadCharacterInfo;
    }
    
    private string GenerateUniqueFollowerName(Follower follower)
    {
        return follower.uid + "_" + follower.sns;
    }

    /// <summary>
    /// Same network order as the character pass, which the duplicate device check depends on.
    /// </summary>
    private void StartReloadAllLeaderboardInfo()
    {
        AddFollowersToLeaderboardQueue(mFacebookNetwork);
        AddFollowersToLeaderboardQueue(mLanvoNoNetwork);
    }
    
    private void AddFollowersToLeaderboardQueue(SocialNetwork network)
    {
        lock (network.FollowerLock)
        {
            if (network.followers != null && network.followers.Count > 0)
            {
                foreach (var item in network.followers)
                {
                    mLeaderboardFollowersToLoad.Enqueue(item);
                }
            }
        }
    }
    /// <summary>
    /// Step one of the leaderboard chain authorizes with the follower's social credential.
    /// </summary>
    private void StartLoadingLeaderboardInfo()
    {
        if (FederationManager.Instance != null)
        {
            var account = FederationManager.GetSocialAccount(mLoadingLeaderboardFollower.sns);
            if (account != null) 
            {
                account.AuthorizeWithFriend(FederationPlugin.ToCredential(mLoadingLeaderboardFollower.sns), 
                                    mLoadingLeaderboardFollower.uid,
                                    OnAuthorizeSocialLeaderboardResult);
                return;
            }
        }
        FailedLeaderboardLoading();
    }

    /// <summary>
    /// Step two asks for the follower's device ID.
    /// </summary>
    public void OnAuthorizeSocialLeaderboardResult(FederationPlugin.RequestResult result)
    {
        if (result.succeeded)
        {
            var account = FederationManager.GetSocialAccount(mLoadingLeaderboardFollower.sns);
            if (account != null)
            {
                account.GetIPhoneID(FederationPlugin.ToCredential(mLoadingLeaderboardFollower.sns),
                                    mLoadingLeaderboardFollower.uid, 
                                    OnDownloadLeaderboardIPhoneIDResult);
                return;
            }
        }

        FailedLeaderboardLoading();
    }

    /// <summary>
    /// Step three applies the same duplicate-device check as the character pass, then requests this
    /// device's row in the current contest's leaderboard.
    /// </summary>
    public void OnDownloadLeaderboardIPhoneIDResult(FederationPlugin.RequestResult result)
    {
        if (result.succeeded)
        {
            mLeaderboardIPhoneID = result.data;
            if (mLoadingLeaderboardFollower.sns == SocialPlugin.SNS.FACEBOOK)
            {
                mLeaderboardIphoneIDList.Add(mLeaderboardIPhoneID);
            }
            else
            {
                foreach (string iphoneId in mLeaderboardIphoneIDList)
                {
                    if (String.Equals(iphoneId, mLeaderboardIPhoneID))
                    {
                        FailedLeaderboardLoading();
                        return;
                    }
                }
            }

            // Fails without a contest name, which is unknown until OnServerTime has produced one.
            if (mLeaderboardIPhoneID != null && mCurrentContestName != null)
            {
                NativeUtils.NativeLog("[Character downloading]  AddFriendToLeaderboard \n");
                FederationPlugin.GetLeaderboard(FederationPlugin.Account.iPhone, mCurrentContestName, mLeaderboardIPhoneID,
                                        0, 1, OnAddToLeaderboardResult);
                return;
            }
        }
        FailedLeaderboardLoading();
    }

    /// <summary>
    /// On success, the first row returned is tagged with the follower's sns and uid and cached. If
    /// no rows come back, the row is built instead from the follower's character info through
    /// OnAuthorizeLeaderboardIPhoneResult and OnDownloadLeaderboardInfoResult.
    /// </summary>
    private void OnAddToLeaderboardResult(FederationPlugin.RequestResult result)
    {
        if (result.succeeded)
        {
            LeaderboardManager.LeaderboardRows receivedRows = LeaderboardManager.GetLeaderboardRows(result.data);
            if (receivedRows.list.Count > 0)
            {
                if (mLoadingLeaderboardFollower!=null)
                {
                    receivedRows.list[0].sns = mLoadingLeaderboardFollower.sns;
                    receivedRows.list[0].uId= mLoadingLeaderboardFollower.uid;
                }
                lock (FollowerLeaderboardLock)
                {
                    mCachedFollowerLeaderboard.Add(receivedRows.list[0]);
                }
                ReloadAllLeaderboardInfoInterval = 60f;
                // Despite its name, this call advances to the next follower after a successful
                // fetch too.
                FailedLeaderboardLoading();

            }
            else
            {
                // Fallback path: authorizes with the device ID so the character info can be
                // downloaded.
                var account = FederationManager.GetSocialAccount(mLoadingLeaderboardFollower.sns);
                if (account != null && mLeaderboardIPhoneID!=null) 
                {
                    account.AuthorizeWithFriend(FederationPlugin.Credential.iPhone, mLeaderboardIPhoneID,
                                                OnAuthorizeLeaderboardIPhoneResult);
                    return;
                }
            }
        }
        FailedLeaderboardLoading();
    }
    /// <summary>
    /// Downloads the character info needed to build a row for a follower with no leaderboard entry.
    /// </summary>
    public void OnAuthorizeLeaderboardIPhoneResult(FederationPlugin.RequestResult result)
    {
        if (result.succeeded)
        {
            var account = FederationManager.GetSocialAccount(mLoadingLeaderboardFollower.sns);
            if (account != null && mLeaderboardIPhoneID!=null)
            {
                account.DownloadCharacterInfo(FederationPlugin.Credential.iPhone, 
                                              mLeaderboardIPhoneID,
                                              OnDownloadLeaderboardInfoResult);
                return;
            }
        }
        FailedLeaderboardLoading();
    }
    /// <summary>
    /// Builds a leaderboard row from valid character info, with the contest entry serialized into
    /// the row. Every path, whether the data is empty, invalid or stored, ends by advancing to the
    /// next follower.
    /// </summary>
    public void OnDownloadLeaderboardInfoResult(FederationPlugin.RequestResult result)
    {
        if (result.succeeded)
        {
            string characterInfoString = result.data;
            if (string.IsNullOrEmpty(characterInfoString))
            {
                FailedLeaderboardLoading();
                return;
            }

            CharacterInformation characterInfo = new CharacterInformation(characterInfoString);
            characterInfo.Sns = mLoadingLeaderboardFollower.sns;
            characterInfo.UId = mLoadingLeaderboardFollower.uid;
            if (characterInfo.IsValid())
            {
                ContestManager.ContestEntry newEntry = new ContestManager.ContestEntry(
                    characterInfo.Name, 
                    characterInfo.Sns, 
                    characterInfo.UId,
                    characterInfo.WearingClothes,
                null, null,
                    characterInfo.Level);
                // Receives the contest entry serialized by the Blog serializer; that string
                // becomes the row's payload.
                string jsonStr = string.Empty;
                Blog.BlogSerializer.SerializeToString(ref jsonStr, newEntry);
                LeaderboardManager.LeaderboardRow row =
                    new LeaderboardManager.LeaderboardRow(0,
                                                          0,
                                                          characterInfo.Name,
                                                          null, jsonStr);
                row.sns = characterInfo.Sns;
                row.uId = characterInfo.UId;

                lock (FollowerLeaderboardLock)
                {
                    mCachedFollowerLeaderboard.Add(row);
                }
            }
        }
        FailedLeaderboardLoading();
    }

    /// <summary>
    /// Leaderboard counterpart of ReUpdateFollowersList: it acts only while waiting and starts a
    /// new pass on the next Update.
    /// </summary>
    public static void ReUpdateLeaderboardFollowersList()
    {
        if (mLeaderbvoardState == FollowerLeaderboardLoadState.PendingReloadingAllLeaderboardInfo)
        {
            mReloadAllLeaderboardInfoTimer = CharacterLoadController.ReloadAllLeaderboardInfoInterval;
            mLeaderbvoardState = FollowerLeaderboardLoadState.StartReloadAllLeaderboardInfo;
        }
    }
    
    /// <summary>
    /// Derives the contest name from the contest start for the given server time. A null time
    /// leaves the previous name, and errorCode is not inspected.
    /// </summary>
    void OnServerTime(ServerTime.Time serverTime, int errorCode)
    {
        if (serverTime != null)
        {
            mCurrentContestName = ContestManager.GetContestName(ContestManager.GetContestStart(serverTime.serverTime));
        }
    }

    private void FailedLeaderboardLoading()
    {
        mLeaderbvoardState = FollowerLeaderboardLoadState.StartLoadLeaderboardInfo;
    }
    
    // Serialiser
    
    void Awake()
    {
        // Runs before Start. It subscribes so every profile save includes the pending showdown
        // results, and it restores the saved ones.
        Profile.onAboutToSave += Save;
        Load(Profile.Instance);
    }

    void OnDestroy()
    {
        // Unsubscribes so the profile does not call Save on a destroyed controller.
        Profile.onAboutToSave -= Save;
    }

    private     void Load(Profile profile)
    {
        if (profile != null)
        {
            // Reads the string stored under the same key that Save writes.
            string objAsString = Profile.Instance.GetString("CharacterLoadController");
            SerializeFromString(ref objAsString);
        }
        else
        {
            UnityEngine.Debug.LogError("NULL profile.  Check: " + Tools.GetHierarchy(gameObject));
        }
    }

    private void Save(Profile profile)
    {
        if (profile != null)
        {
            string objAsString = string.Empty;
            SerializeToString(ref objAsString);
            // Stores the serialized showdown queue under "CharacterLoadController", the key that
            // Load reads.
            profile.Set("CharacterLoadController", objAsString);
        }
        else
        {
            UnityEngine.Debug.LogError("NULL profile.  Check: " + Tools.GetHierarchy(gameObject));
        }
    }
    
    
    /// <summary>
    ///   Serialize to/from string
    /// </summary>	
    #region Blog serializer
    private void SerializeToString(ref string objAsString)
    {
        Blog.BlogSerializer serializer = new Blog.BlogSerializer();
        Write(serializer);
        serializer.WriteToString(ref objAsString);
    }
   	
    private void SerializeFromString(ref string objAsString)
    {
        Blog.BlogSerializer serializer = new Blog.BlogSerializer();
        // If the string cannot be parsed, Read is not called and mShowDownResult keeps its current
        // contents.
        if (serializer.ReadFromString(ref objAsString))
        {
            Read(serializer);
        }
    }

    private void Read(Blog.BlogSerializer serializer)
    {
        lock (FollowerLeaderboardLock)
        {
            // Fills the static showdown list from the serializer; each element is read through
            // ShowDownResult.Read.
            serializer.ReadList(ref mShowDownResult);
        }
    }
    
    private void Write(Blog.BlogSerializer serializer)
    {
        lock (FollowerLeaderboardLock)
        {
            // Writes each pending result through ShowDownResult.Write, in queue order.
            serializer.WriteList(mShowDownResult);
        }
    }
    #endregion
    
    
    
    /// <summary>
    /// Parses a JSON object with string fields "name" and "isWin" and queues a showdown result.
    /// Input that is not a JSON object is ignored.
    /// </summary>
    private void HandleShowDownResult(string parameterString)
    {
        JSONReader reader = new JSONReader(parameterString);
        JSONObjectValue obj = reader.read() as JSONObjectValue;
        if (obj == null) return;
        JSONObjectCollection objCol = obj.ToObjectCollection();
        if (objCol == null) return;


        string Name = (objCol["name"] as JSONStringValue).Value;
        string winString = (objCol["isWin"] as JSONStringValue).Value;

        int winStringInt = 0;
        // TryParse leaves 0 when parsing fails, so only the exact number 1 counts as a win: "1"
        // gives true, while "0" or "yes" gives false.
        int.TryParse(winString, out winStringInt);
        
        bool IsWin = winStringInt == 1;
        
        mShowDownResult.Add(new ShowDownResult(IsWin, Name));
    }

}

/// <summary>
/// One showdown outcome. Read and Write must handle the fields in the same order, isWin then name,
/// or saved data is misread.
/// </summary>
public class ShowDownResult : Blog.BlogSerializer.ISerializable
{
    public bool isWin;
    public string name;

    /// <summary>
    /// Gives a blank instance that Read can fill during deserialization.
    /// </summary>
    public ShowDownResult()
    {
        
    }

    public ShowDownResult(bool IsWin, string Name)
    {
        isWin = IsWin;
        name = Name;
    }
    
    public void Read(Blog.BlogSerializer serializer)
    {
        serializer.Read(ref isWin);
        serializer.Read(ref name);
    }

    public void Write(Blog.BlogSerializer serializer)
    {
        serializer.Write(isWin);
        serializer.Write(name);
    }
}
