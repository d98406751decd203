/*
 * Runs a weekly runway contest kept on a federation server: a player enters the current week as a
 * leaderboard row, judges pairs of contestants, and gets a diamond and coin prize when the week
 * closes. Each contest is keyed by a name derived from the Sunday that starts its week, computed
 * from ServerTime, so entering, judging and leaderboard queries agree on the same week unless the
 * debug contest is switched on. Long actions are chains of callbacks named PartN, where each step
 * waits on one server reply and hands its handler to the next. Most operation classes clear their
 * completion delegate before calling it, so it fires at most once. ContestManager is a persistent
 * singleton that ticks EnteredContest and VotingContest every frame so they re-sync once their
 * period has passed, and it writes both into the player profile before each save.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Profile-backed singleton component; Read and Write persist both contest objects, and the nested
/// classes reach shared configuration and rewards through Instance.
/// </summary>
[AddComponentMenu("Social/Contest/ContestManager")]
public class ContestManager : Blog.BlogSerializer.SerializableMonoBehaviour
{
    /// <summary>
    /// Identifies a friend already shown in a faceoff. Entries in VotingContestData.selectedFriends
    /// are matched on both fields, so the same uid on another SNS counts as a different friend.
    /// </summary>
    public class ContestFriend : Blog.BlogSerializer.ISerializable
    {
        public SocialPlugin.SNS mSNS = SocialPlugin.SNS.NONE;
        public string mUID = string.Empty;

        public ContestFriend()
        {
        }

        public ContestFriend (SocialPlugin.SNS sns, string uid)
        {
            mSNS = sns;
            mUID = uid;
        }

        /// <summary>
        /// Reads in the order Write emits, uid first and then the SNS as an int cast back to the
        /// enum; changing either order breaks stored voting records.
        /// </summary>
        public void Read (Blog.BlogSerializer serializer)
        {
            serializer.Read (ref mUID);
            int newSNS = (int)mSNS;
            serializer.Read (ref newSNS);
            mSNS = (SocialPlugin.SNS)newSNS;
        }

        public void Write (Blog.BlogSerializer serializer)
        {
            serializer.Write (mUID);
            serializer.Write ((int)mSNS);
        }
    }

    /// <summary>
    /// Week window of one contest: its name plus start and finish as server times paired with local
    /// estimates. An empty name means no contest, which EnteredContest maps to NotEntered and
    /// VotingContest to Unknown.
    /// </summary>
    public class EnteredContestData : Blog.BlogSerializer.ISerializable
    {
        private string mContestName = string.Empty;
        private ServerTime.Time mContestStart;
        private ServerTime.Time mContestFinish;

        public EnteredContestData()
        {
        }

        public string contestName
        {
            get
            {
                return mContestName;
            }
        }

        public ServerTime.Time contestStart
        {
            get
            {
                return mContestStart;
            }
        }

        public ServerTime.Time contestFinish
        {
            get
            {
                return mContestFinish;
            }
        }

        /// <summary>
        /// Stamps the week containing the given server time onto this record, or clears it when the
        /// time is null.
        /// </summary>
        public virtual void SetContestDetails (ServerTime.Time serverTime)
        {
            if (serverTime != null)
            {
                // The start is the most recent Sunday at midnight and the finish seven days later;
                // a Wednesday server time gives the preceding Sunday and the following Sunday.
                DateTime contestStart = GetContestStart (serverTime.serverTime);
                DateTime contestFinish = GetContestFinish (contestStart);

                // Each boundary also gets a local clock estimate by adding deltaServerToLocal; the
                // Update methods compare Tools.GetCurrentTime against that estimate.
                mContestStart = new ServerTime.Time(contestStart, contestStart + serverTime.deltaServerToLocal);
                mContestFinish = new ServerTime.Time(contestFinish, contestFinish + serverTime.deltaServerToLocal);
                mContestName = GetContestName (contestStart);
            }
            else
            {
                // Nulls and an empty name put the record back in the no-contest state used by both
                // state properties.
                mContestStart = null;
                mContestFinish = null;
                mContestName = string.Empty;
            }
        }

        /// <summary>
        /// Name, start, finish; Write emits the same order and subclasses append their own fields
        /// after it.
        /// </summary>
        public virtual void Read (Blog.BlogSerializer serializer)
        {
            serializer.Read (ref mContestName);
            serializer.Read<ServerTime.Time> (ref mContestStart);
            serializer.Read<ServerTime.Time> (ref mContestFinish);
        }

        public virtual void Write (Blog.BlogSerializer serializer)
        {
            serializer.Write (mContestName);
            serializer.Write<ServerTime.Time> (mContestStart);
            serializer.Write<ServerTime.Time> (mContestFinish);
        }
    }

    /// <summary>
    /// Adds the player's judging budget: votes cast in the current period of one day, counted
    /// against NumVotesPerPeriod, and the friends already shown in faceoffs.
    /// </summary>
    public class VotingContestData : EnteredContestData
    {
        private int mNumVotesThisPeriod = 0;
        /// <summary>
        /// Null means no vote has opened a period yet; set by the first AddVote of a period.
        /// </summary>
        private ServerTime.Time mVotePeriodStart;
        /// <summary>
        /// Shared with Faceoff.FetchUnselectedFriend, which appends to it directly; it is stored
        /// whenever this record is serialized.
        /// </summary>
        private List<ContestFriend> mSelectedFriends = new List<ContestFriend> ();

        public VotingContestData()
        {
        }

        public List<ContestFriend> selectedFriends
        {
            get
            {
                return mSelectedFriends;
            }
        }

        public int numVotesThisPeriod
        {
            get
            {
                return mNumVotesThisPeriod;
            }
        }

        public int numVotesRemainingThisPeriod
        {
            get
            {
                // With NumVotesPerPeriod at 15, 12 votes leave 3; the clamp keeps the result at 0
                // once the count reaches 15 or more, since AddVote itself never checks the limit.
                return Mathf.Max (NumVotesPerPeriod - mNumVotesThisPeriod, 0);
            }
        }

        public ServerTime.Time GetVotePeriodEnd()
        {
            // A period lasts one day from its first vote, so both clocks of the end are the start
            // plus one day; null when no period is open.
            return mVotePeriodStart != null ? new ServerTime.Time(mVotePeriodStart.serverTime.AddDays (1.0), mVotePeriodStart.estimatedLocalTime.AddDays (1.0)) : null;
        }

        public void AddVote (ServerTime.Time serverTime)
        {
            // Only the first vote of a period stamps its start; later votes in that period leave
            // it as it is.
            if (mVotePeriodStart == null)
            {
                mVotePeriodStart = serverTime;
            }

            mNumVotesThisPeriod++;

            // If the stored period had already ended before this vote, the reset clears both count
            // and start, so the following vote opens a fresh period.
            UpdateVotePeriod (serverTime);
        }

        public override void SetContestDetails(ServerTime.Time serverTime)
        {
            // Stamps the week first, then drops a vote period that has expired by this server
            // time.
            base.SetContestDetails (serverTime);

            if (serverTime != null)
            {
                UpdateVotePeriod (serverTime);
            }
        }

        private void UpdateVotePeriod (ServerTime.Time serverTime)
        {
            ServerTime.Time votePeriodEnd = GetVotePeriodEnd ();

            // Compared on server time and strictly: a time exactly one day after the first vote
            // still belongs to the old period.
            if (votePeriodEnd != null && serverTime.serverTime > votePeriodEnd.serverTime)
            {
                ResetVotePeriod ();
            }
        }

        private void ResetVotePeriod()
        {
            mVotePeriodStart = null;
            mNumVotesThisPeriod = 0;
        }

        /// <summary>
        /// Base fields come first, then count, period start and friend list; this must stay the
        /// same order as Write for stored records to load.
        /// </summary>
        public override void Read(Blog.BlogSerializer serializer)
        {
            base.Read (serializer);
            
            serializer.Read (ref mNumVotesThisPeriod);
            serializer.Read<ServerTime.Time> (ref mVotePeriodStart);
            serializer.ReadList<ContestFriend> (ref mSelectedFriends);
        }

        public override void Write(Blog.BlogSerializer serializer)
        {
            base.Write (serializer);
            
            serializer.Write (mNumVotesThisPeriod);
            serializer.Write<ServerTime.Time> (mVotePeriodStart);
            serializer.WriteList<ContestFriend> (mSelectedFriends);
        }
    }

    /// <summary>
    /// Votes allowed per one-day period, counted from the first vote of the period.
    /// </summary>
    public const int NumVotesPerPeriod = 15;

    // /////////////////////////////////////
    // VOTING CONTEST - Handles voting contest data
    // /////////////////////////////////////
    public class VotingContest : BaseContest
    {
        /// <summary>
        /// Derived from the contest name in state, not stored.
        /// </summary>
        public enum State
        {
            Unknown,
            Ready
        }

        /// <summary>
        /// Seconds to wait after any sync started by Update before another may start.
        /// </summary>
        private const float UpdateRetryInterval = 60.0f;

        /// <summary>
        /// Replaced wholesale by each successful sync rather than updated in place.
        /// </summary>
        private VotingContestData mContestData = new VotingContestData();
        /// <summary>
        /// True while a sync started by Update is in flight.
        /// </summary>
        private bool mUpdating = false;
        private float mUpdateRetryTimer = 0.0f;

        public VotingContest()
        {
        }

        public VotingContest.State state
        {
            get
            {
                // Relies on the enum order: 0 is Unknown, meaning no contest name yet, and 1 is
                // Ready.
                return (VotingContest.State)(string.IsNullOrEmpty (contestName) ? 0 : 1);
            }
        }

        public string contestName
        {
            get
            {
                return mContestData != null ? mContestData.contestName : string.Empty;
            }
        }

        public ServerTime.Time contestFinish
        {
            get
            {
                return mContestData != null ? mContestData.contestFinish : null;
            }
        }

        public VotingContestData contestData
        {
            get
            {
                return mContestData;
            }
        }

        public void Update()
        {
            if (mUpdateRetryTimer > 0.0f)
            {
                // Counts the cooldown down by frame time, clamped at zero.
                mUpdateRetryTimer = Mathf.Max (mUpdateRetryTimer - Time.deltaTime, 0.0f);
            }

            // A re-sync starts only when none is running, the cooldown has run out and there is
            // data to inspect.
            if (!mUpdating &&
                mUpdateRetryTimer <= 0.0f &&
                mContestData != null)
            {
                ServerTime.Time votePeriodEnd = mContestData.GetVotePeriodEnd ();

                // Fires once the local estimate of the vote period end has passed. After the
                // re-read, SetContestDetails drops the expired period, GetVotePeriodEnd returns
                // null and this branch stops firing.
                if (votePeriodEnd != null && Tools.GetCurrentTime() > votePeriodEnd.estimatedLocalTime)
                {
                    // Set before Check so later frames do not start a second sync while the server
                    // calls are pending.
                    mUpdating = true;

                    Check (OnUpdateDone);
                }
            }
        }

        private void OnUpdateDone(bool succeeded)
        {
            // Runs whether the sync succeeded or not; either way the next attempt waits
            // UpdateRetryInterval seconds.
            mUpdating = false;
            mUpdateRetryTimer = UpdateRetryInterval;
        }

        /// <summary>
        /// Syncs this player's voting record. On success the fetched record replaces mContestData
        /// and callback gets true; on failure callback gets false and the old data stays.
        /// </summary>
        public void Check(ContestManager.BaseContest.Callback callback = null)
        {
            Debug.Log("VotingContest.Check");

            // The SyncOperation issues its first server request from its constructor, so nothing
            // is stored here; its callbacks carry it back to CheckPart2.
            new SyncOperation (CheckPart2, callback);
        }

        private void CheckPart2(bool succeeded, SyncOperation operation)
        {
            Debug.Log("VotingContest.CheckPart2");

            if (operation != null)
            {
                if (succeeded)
                {
                    // The new data is adopted before the parent callback runs, so callers see it
                    // inside their callback.
                    UpdateData (operation);

                    operation.CompleteParentOperation (true);
                }
                else
                {
                    operation.CompleteParentOperation (false);
                }
            }
        }

        private void UpdateData(SyncOperation operation)
        {
            // Swaps references rather than copying, so objects obtained earlier from contestData
            // keep pointing at the old record.
            mContestData = operation.contestData;
        }

        public override void Read(Blog.BlogSerializer serializer)
        {
            // Restores the voting record saved with the profile; ContestManager.Read calls this
            // after the entered contest.
            serializer.Read<VotingContestData> (ref mContestData);
        }

        public override void Write(Blog.BlogSerializer serializer)
        {
            serializer.Write<VotingContestData> (mContestData);
        }

        /// <summary>
        /// Fetches server time, then the voting record stored under VotingContestKey, and stamps
        /// the current week on it.
        /// </summary>
        private class SyncOperation : ChildOperation
        {
            public delegate void OnOperationComplete(bool succeeded, SyncOperation operation);

            private OnOperationComplete mOnOperationComplete;
            private VotingContestData mContestData;
            /// <summary>
            /// Kept so the week can be stamped on a record that arrives after the time request has
            /// finished.
            /// </summary>
            private ServerTime.Time mLastServerTime;

            public SyncOperation (OnOperationComplete onOperationComplete, BaseContest.Callback parentCallback) : base(parentCallback)
            {
                mOnOperationComplete = onOperationComplete;

                // The request goes out from the constructor, so mOnOperationComplete has to be
                // assigned before it, as it is above.
                ServerTime.Instance.RequestServerTime (SyncPart2);
            }

            public VotingContestData contestData
            {
                get
                {
                    return mContestData;
                }
            }

            /// <summary>
            /// Clears the delegate before invoking it, so the owner is told only once.
            /// </summary>
            private void CompleteOperation(bool succeeded)
            {
                if (mOnOperationComplete != null)
                {
                    OnOperationComplete tmp = mOnOperationComplete;
                    mOnOperationComplete = null;

                    tmp (succeeded, this);
                }
            }

            /// <summary>
            /// Stores the time and tries to stamp it at once; on the first call mContestData is
            /// still null, so the stamping that counts happens again in SyncPart3.
            /// </summary>
            private void SetLastServerTime (ServerTime.Time serverTime)
            {
                mLastServerTime = serverTime;

                UpdateContestTime ();
            }

            private void UpdateContestTime()
            {
                if (mLastServerTime != null && mContestData != null)
                {
                    mContestData.SetContestDetails (mLastServerTime);
                }
            }

            /// <summary>
            /// Without a server time the week cannot be computed, so the sync fails before any data
            /// request.
            /// </summary>
            private void SyncPart2(ServerTime.Time serverTime, int errorCode)
            {
                Debug.Log ("SyncPart2");

                if (serverTime != null)
                {
                    SetLastServerTime (serverTime);

                    FederationPlugin.GetData (FederationPlugin.Account.iPhone, VotingContestKey, SyncPart3);
                }
                else
                {
                    CompleteOperation (false);
                }
            }

            private void SyncPart3(FederationPlugin.RequestResult result)
            {
                Debug.Log ("SyncPart3");

                if (result.succeeded)
                {
                    // A record that deserializes to null is replaced by an empty one below, so a
                    // week can still be stamped on it.
                    Blog.BlogSerializer.SerializeFromString<VotingContestData> (ref result.data, ref mContestData);

                    if (mContestData == null)
                    {
                        mContestData = new VotingContestData ();
                    }

                    // Stamping the current week also drops a vote period that ended before this
                    // server time.
                    UpdateContestTime ();

                    CompleteOperation (true);
                }
                else if (result.errorCode == 404)
                {
                    // A 404 means no voting record is stored for this player yet; it counts as
                    // success with a fresh record for the current week.
                    mContestData = new VotingContestData ();

                    UpdateContestTime ();

                    CompleteOperation (true);
                }
                else
                {
                    // Other errors fail the sync and leave the manager's data unchanged.
                    CompleteOperation (false);
                }
            }

            /// <summary>
            /// Finishes with true when nothing needs downloading; otherwise fails and shows the DLC
            /// warning.
            /// </summary>
            private void SyncPart4_CheckDLCFinish(bool needDownload)
            {
                Debug.Log("SyncPart4_CheckDLC");

                if (!needDownload)
                {
                    CompleteOperation (true);
                }
                else
                {
                    CompleteOperation (false);
                    DLCDownloader.ShowDLCWarning ();
                }
            }
        }
    }

    // /////////////////////////////////////
    // BASE CONTEST - Base contest state management
    // /////////////////////////////////////
    public abstract class BaseContest : Blog.BlogSerializer.ISerializable
    {
        /// <summary>
        /// Result delegate for contest operations; true means the whole chain finished.
        /// </summary>
        public delegate void Callback (bool succeeded);

        /// <summary>
        /// Holds the caller's callback so a later operation in a chain can finish it, as
        /// EnterOperation and CheckClosureOperation do with a callback first given to a
        /// SyncOperation.
        /// </summary>
        protected class ChildOperation
        {
            private BaseContest.Callback mParentCallback;

            public ChildOperation(BaseContest.Callback parentCallback)
            {
                mParentCallback = parentCallback;
            }

            public BaseContest.Callback parentCallback
            {
                get
                {
                    return mParentCallback;
                }
            }

            /// <summary>
            /// Clears the callback before invoking it, so repeated calls, including ones made from
            /// inside the callback, report only the first result.
            /// </summary>
            public void CompleteParentOperation(bool succeeded)
            {
                if (mParentCallback != null)
                {
                    BaseContest.Callback tmp = mParentCallback;
                    mParentCallback = null;

                    tmp (succeeded);
                }
            }
        }

        /// <summary>
        /// Called through ContestManager.Read and Write; each subclass reads its fields in the
        /// order it writes them.
        /// </summary>
        public abstract void Read (Blog.BlogSerializer serializer);
        public abstract void Write (Blog.BlogSerializer serializer);

        protected BaseContest()
        {
        }
    }

    // /////////////////////////////////////
    // ENTERED CONTEST - Login name, user name, clothing
    // /////////////////////////////////////
    public class EnteredContest : BaseContest
    {
        /// <summary>
        /// Set by GetEnteredTimeRemainingAsString when the local countdown reaches zero.
        /// CheckClosureOperation then accepts closure even if server time has not passed the stored
        /// finish, and clears the flag when it closes.
        /// </summary>
        public static bool forceClosure = false;
        /// <summary>
        /// Derived from the contest name: a non-empty name gives Entered (0), an empty or missing
        /// one NotEntered (1).
        /// </summary>
        public enum State
        {
            Entered,
            NotEntered
        }

        /// <summary>
        /// Seconds between closure checks, applied after each check started by Update whatever its
        /// result.
        /// </summary>
        private const float CheckClosureRetryInterval = 60.0f;

        /// <summary>
        /// Rebuilt from the current player by each sync rather than read from the server; null
        /// after Exit or when either half of a sync result is missing.
        /// </summary>
        private ContestEntry mContestEntry;
        /// <summary>
        /// The week of the contest the player entered; replaced by each sync and set to null by
        /// Exit.
        /// </summary>
        private EnteredContestData mContestData = new EnteredContestData ();
        private float mCheckClosureRetryTimer = 0.0f;
        /// <summary>
        /// True while a closure check started by Update is in flight; OnCheckClosureDone clears it.
        /// </summary>
        public bool mCheckingClosure = false;

        public EnteredContest()
        {
        }

        public EnteredContest.State state
        {
            get
            {
                return (EnteredContest.State)(string.IsNullOrEmpty (contestName) ? 1 : 0);
            }
        }

        public string contestName
        {
            get
            {
                return mContestData != null ? mContestData.contestName : string.Empty;
            }
        }

        public ServerTime.Time contestFinish
        {
            get
            {
                return mContestData != null ? mContestData.contestFinish : null;
            }
        }

        public ContestEntry contestEntry
        {
            get
            {
                return mContestEntry;
            }
        }

        public EnteredContestData contestData
        {
            get
            {
                return mContestData;
            }
        }

        /// <summary>
        /// Ticks the cooldown, then starts a closure check once the local estimate of the finish
        /// has passed; while contestFinish stays in the past it retries every
        /// CheckClosureRetryInterval seconds.
        /// </summary>
        public void Update()
        {
            if (mCheckClosureRetryTimer > 0.0f)
            {
                mCheckClosureRetryTimer = Mathf.Max (mCheckClosureRetryTimer - Time.deltaTime, 0.0f);
            }

            if (!mCheckingClosure &&
                mCheckClosureRetryTimer <= 0.0f &&
                contestFinish != null &&
                Tools.GetCurrentTime() > contestFinish.estimatedLocalTime)
            {
                mCheckingClosure = true;

                CheckClosure (OnCheckClosureDone);
            }
        }

        /// <summary>
        /// Callback for checks started by Update; it releases the in-flight flag and starts the
        /// cooldown whether or not the check succeeded.
        /// </summary>
        public void OnCheckClosureDone(bool succeeded)
        {
            mCheckingClosure = false;
            mCheckClosureRetryTimer = CheckClosureRetryInterval;
        }

        /// <summary>
        /// Runs a sync and then the closure check; callback gets true only when the contest closed
        /// and OnContestClosed has run.
        /// </summary>
        public void CheckClosure(ContestManager.BaseContest.Callback callback)
        {
            Debug.Log("EnteredContest.CheckClosure");

            new SyncOperation (CheckClosurePart2, callback);
        }

        private void CheckClosurePart2(bool succeeded, SyncOperation operation)
        {
            Debug.Log("EnteredContest.CheckClosurePart2");

            if (operation != null)
            {
                if (succeeded)
                {
                    // The synced entry and data are adopted before the closure check, so a player
                    // whose server record is gone ends up NotEntered even if the check then fails.
                    UpdateData(operation);

                    // The closure check reads the sync's leaderboard row and contest data and
                    // inherits its parent callback.
                    new CheckClosureOperation (CheckClosurePart3, operation);
                }
                else
                {
                    operation.CompleteParentOperation (false);
                }
            }
        }

        private void CheckClosurePart3(bool succeeded, CheckClosureOperation operation)
        {
            Debug.Log("EnteredContest.CheckClosurePart3");

            if (operation != null)
            {
                if (succeeded)
                {
                    // Prizes are handled before the callback runs, so the caller sees the state
                    // after the reward or Exit.
                    OnContestClosed (operation.rank, operation.totalEntries);
                }

                operation.CompleteParentOperation (succeeded);
            }
        }

        /// <summary>
        /// Both overloads adopt entry and data as a pair, nulls included.
        /// </summary>
        private void UpdateData(SyncOperation operation)
        {
            mContestEntry = operation.contestEntry;
            mContestData = operation.contestData;
        }

        private void UpdateData(EnterOperation operation)
        {
            mContestEntry = operation.contestEntry;
            mContestData = operation.contestData;
        }

        /// <summary>
        /// Writes an empty string under EnteredContestKey and clears local state at once, without
        /// waiting for resultDelegate, so state reads NotEntered immediately.
        /// </summary>
        public void Exit(FederationPlugin.OnRequestResult resultDelegate = null)
        {
            FederationPlugin.PutData (FederationPlugin.Account.iPhone, EnteredContestKey, string.Empty, resultDelegate);

            mContestEntry = null;
            mContestData = null;
        }

        /// <summary>
        /// Syncs first and enters only when no contest name is stored for the player. The callback
        /// gets false when already entered or when any step fails.
        /// </summary>
        public void Enter(ContestManager.BaseContest.Callback callback = null)
        {
            Debug.Log ("EnteredContest.Enter");

            new SyncOperation (EnterPart2, callback);
        }

        private void EnterPart2(bool succeeded, SyncOperation operation)
        {
            Debug.Log("EnteredContest.EnterPart2");

            if (operation != null)
            {
                if (succeeded)
                {
                    UpdateData(operation);

                    // After UpdateData the state reflects the server copy, so a player with any
                    // stored contest name is not entered again.
                    if (state == State.NotEntered)
                    {
                        // The EnterOperation receives the same parent callback; the
                        // SyncOperation's copy is not used again on this path.
                        new EnterOperation (EnterPart3, operation.parentCallback);
                    }
                    else
                    {
                        operation.CompleteParentOperation (false);
                    }
                }
                else
                {
                    operation.CompleteParentOperation (false);
                }
            }
        }

        private void EnterPart3(bool succeeded, EnterOperation operation)
        {
            Debug.Log("EnteredContest.EnterPart3");

            if (operation != null)
            {
                if (succeeded)
                {
                    UpdateData(operation);

                    operation.CompleteParentOperation (true);
                }
                else
                {
                    operation.CompleteParentOperation (false);
                }
            }
        }

        /// <summary>
        /// Computes the prize for the final rank, adds the fashion week bonus when enabled, and
        /// either shows the reward or leaves the contest when there is nothing to award.
        /// </summary>
        private void OnContestClosed(int rank, int totalEntries)
        {
            if (ContestManager.Instance != null)
            {
                // Base diamonds come from the rank table or the top 1 percent rule in
                // GetDiamondsRewardForRank.
                int diamondsReward = ContestManager.Instance.GetDiamondsRewardForRank (rank, totalEntries);
                int coinReward = 0;
                if (ContestManager.Instance.useFWSpecialPrizes)
                {
                    // Ranks 1 to 3 get fixed diamond and coin bonuses; any other rank that is a
                    // multiple of 1000, such as 1000 or 2000, gets only the diamond bonus from
                    // fashionWeekThouthandsPlaceRewardDiamonds.
                    switch (rank)
                    {
                        case 1:
                            diamondsReward += ContestManager.Instance.fashionWeekFirstPlaceRewardDiamonds;
                            coinReward += ContestManager.Instance.fashionWeekFirstPlaceRewardCoins;
                            break;
                        case 2:
                            diamondsReward += ContestManager.Instance.fashionWeekSecondPlaceRewardDiamonds;
                            coinReward += ContestManager.Instance.fashionWeekSecondPlaceRewardCoins;
                            break;
                        case 3:
                            diamondsReward += ContestManager.Instance.fashionWeekThirdPlaceRewardDiamonds;
                            coinReward += ContestManager.Instance.fashionWeekThirdPlaceRewardCoins;
                            break;
                        default:
                            if ((rank % 1000) == 0)
                            {
                                diamondsReward += ContestManager.Instance.fashionWeekThouthandsPlaceRewardDiamonds;
                            }

                            break;
                    }
                    // Prizes should only be given to the first one to end the contest.                    
                    ContestManager.Instance.useFWSpecialPrizes = false;
                }

                // Only post this story if there was a reward.
                if (diamondsReward > 0 || coinReward > 0)
                {
                    // On this branch the contest data is left in place; only the branch below
                    // calls Exit.
                    ContestRewardUI.Display(rank, diamondsReward, coinReward);
                    OpengraphManager.PostTimeline(OpengraphManager.Types.Contest, new string[] { rank.ToString() }); // OG_Contest wants one entry and does not read it
                }
                else
                {
                    // With no prize the player is taken out of the contest, clearing the server
                    // record and local state.
                    Exit(null);
                }

            }
        }

        /// <summary>
        /// Entry then data, matching Write; the profile copy lets state and contestFinish be known
        /// before the first sync.
        /// </summary>
        public override void Read(Blog.BlogSerializer serializer)
        {
            serializer.Read<ContestEntry> (ref mContestEntry);
            serializer.Read<EnteredContestData> (ref mContestData);
        }

        public override void Write(Blog.BlogSerializer serializer)
        {
            serializer.Write<ContestEntry> (mContestEntry);
            serializer.Write<EnteredContestData> (mContestData);
        }

        /// <summary>
        /// Reads the EnteredContestKey record and, when it names a contest, fetches this player's
        /// own leaderboard row for it; entry, data and row are exposed through properties for the
        /// callbacks.
        /// </summary>
        private class SyncOperation : ChildOperation
        {
            public delegate void OnOperationComplete(bool succeeded, SyncOperation operation);

            private OnOperationComplete mOnOperationComplete;
            private LeaderboardManager.LeaderboardRows mLeaderboardResult;
            private ContestEntry mContestEntry;
            private EnteredContestData mContestData;

            public SyncOperation (OnOperationComplete onOperationComplete, BaseContest.Callback parentCallback) : base(parentCallback)
            {
                mOnOperationComplete = onOperationComplete;

                // The entry comes from the current player, so its entryName, the login username,
                // is what the leaderboard lookup uses; it is null when the player is unauthorized
                // or stats or clothing are missing.
                mContestEntry = CreateContestEntry ();

                FederationPlugin.GetData (FederationPlugin.Account.iPhone, EnteredContestKey, SyncPart2);
            }

            public LeaderboardManager.LeaderboardRows leaderboardResult
            {
                get
                {
                    return mLeaderboardResult;
                }
            }

            public ContestEntry contestEntry
            {
                get
                {
                    return mContestEntry;
                }
            }

            public EnteredContestData contestData
            {
                get
                {
                    return mContestData;
                }
            }

            private void CompleteOperation(bool succeeded)
            {
                // Entry and data are kept only as a pair; if either is missing both are cleared,
                // so callers never get a contest without an entry or the reverse.
                if (mContestEntry == null || mContestData == null)
                {
                    mContestEntry = null;
                    mContestData = null;
                }

                if (mOnOperationComplete != null)
                {
                    OnOperationComplete tmp = mOnOperationComplete;
                    mOnOperationComplete = null;

                    tmp (succeeded, this);
                }
            }

            private void SyncPart2(FederationPlugin.RequestResult result)
            {
                Debug.Log ("SyncPart2");

                if (result.succeeded)
                {
                    // Fills mContestData from the stored string; a null result is handled just
                    // below.
                    Blog.BlogSerializer.SerializeFromString<EnteredContestData> (ref result.data, ref mContestData);

                    if (mContestData != null)
                    {
                        SyncPart3 ();
                    }
                    else
                    {
                        // A record that deserializes to null makes the sync succeed with no
                        // contest, and CompleteOperation then drops the entry too.
                        CompleteOperation (true);
                    }
                }
                else if (result.errorCode == 404)
                {
                    // A 404 means nothing is stored, which is a valid not-entered result rather
                    // than an error.
                    CompleteOperation (true);
                }
                else
                {
                    CompleteOperation (false);
                }
            }

            /// <summary>
            /// Requires leaderboard authorization, a contest name and an entry; any missing piece
            /// fails the sync and logs which one.
            /// </summary>
            private void SyncPart3()
            {
                Debug.Log ("SyncPart3");

                bool authorized = FederationPlugin.IsAuthorized (FederationPlugin.Account.iPhone, FederationPlugin.Service.Leaderboard);
                bool hasEntry = (mContestEntry != null);
                bool hasContestName = (mContestData != null && !string.IsNullOrEmpty (mContestData.contestName));

                if (authorized &&
                    hasContestName &&
                    hasEntry)
                {
                    // An entry name with start 0 and count 1 asks for this player's own row, which
                    // carries the rank used at closure.
                    FederationPlugin.GetLeaderboard (FederationPlugin.Account.iPhone, mContestData.contestName, mContestEntry.entryName, 0, 1, SyncPart4);
                }
                else
                {
                    Debug.LogError (string.Format ("EnteredContest.SyncOperation: Failed.  Authorized: {0} HasContestName: {1} HasContestEntry: {2}", authorized, hasContestName, hasEntry));

                    CompleteOperation (false);
                }
            }

            private void SyncPart4(FederationPlugin.RequestResult result)
            {
                Debug.Log ("SyncPart4");

                if (result.succeeded)
                {
                    LeaderboardManager.LeaderboardRows leaderboardResult = LeaderboardManager.GetLeaderboardRows (result.data);
                    if (leaderboardResult != null)
                    {
                        // Only a single row is stored for the closure check; any other count still
                        // succeeds but leaves leaderboardResult null, which later makes
                        // CheckClosureOperation fail.
                        if (leaderboardResult.list != null && leaderboardResult.list.Count == 1)
                        {
                            mLeaderboardResult = leaderboardResult;
                            CompleteOperation (true);
                        }
                        else
                        {
                            CompleteOperation (true);
                        }
                    }
                    else
                    {
                        CompleteOperation (false);
                    }
                }
                else if (result.errorCode == 404)
                {
                    // No row for this player on the leaderboard also counts as success, without a
                    // leaderboard result.
                    CompleteOperation (true);
                }
                else
                {
                    CompleteOperation (false);
                }
            }
        }

        /// <summary>
        /// Decides whether the synced contest has ended and, if so, captures the player's final
        /// rank and the total entry count for the reward.
        /// </summary>
        private class CheckClosureOperation : ChildOperation
        {
            public delegate void OnOperationComplete(bool succeeded, CheckClosureOperation operation);

            private OnOperationComplete mOnOperationComplete;
            private SyncOperation mSyncOperation;
            private int mRank = 0;
            private int mTotalEntries = 0;

            /// <summary>
            /// Inherits the sync operation's parent callback, or none when the sync operation is
            /// null.
            /// </summary>
            public CheckClosureOperation (OnOperationComplete onOperationComplete, SyncOperation syncOperation) : base(syncOperation != null ? syncOperation.parentCallback : null)
            {
                Debug.Log ("CheckClosureOperation");

                mOnOperationComplete = onOperationComplete;
                mSyncOperation = syncOperation;

                // Only a single-row leaderboard result can close; otherwise it fails inside the
                // constructor, which calls CheckClosurePart3 before returning.
                if (mSyncOperation != null &&
                    mSyncOperation.leaderboardResult != null &&
                    mSyncOperation.leaderboardResult.list != null &&
                    mSyncOperation.leaderboardResult.list.Count == 1)
                {
                    ServerTime.Instance.RequestServerTime (CheckClosurePart2);
                }
                else
                {
                    CompleteOperation (false);
                }
            }

            public int rank
            {
                get
                {
                    return mRank;
                }
            }

            public int totalEntries
            {
                get
                {
                    return mTotalEntries;
                }
            }

            private void CompleteOperation(bool succeeded)
            {
                if (mOnOperationComplete != null)
                {
                    OnOperationComplete tmp = mOnOperationComplete;
                    mOnOperationComplete = null;

                    tmp (succeeded, this);
                }
            }

            private void CheckClosurePart2(ServerTime.Time serverTime, int errorCode)
            {
                Debug.Log ("CheckClosurePart2");

                // Closure needs fresh server time past the stored finish, or forceClosure; the row
                // and data are checked again because this runs in a later callback.
                if (serverTime != null &&
                    mSyncOperation != null &&
                    mSyncOperation.leaderboardResult != null &&
                    mSyncOperation.leaderboardResult.list != null &&
                    mSyncOperation.leaderboardResult.list.Count == 1 &&
                    mSyncOperation.contestData != null &&
                    (serverTime.serverTime > mSyncOperation.contestData.contestFinish.serverTime || forceClosure == true ))
                {
                    // The override is used up by one closure.
                    forceClosure = false;
                    // Rank is one-based as reported by the leaderboard; GetDiamondsRewardForRank
                    // turns it into a table index.
                    mRank = mSyncOperation.leaderboardResult.list [0].rank;
                    mTotalEntries = mSyncOperation.leaderboardResult.totalEntries;

                    // This amount only goes to the event tracker; OnContestClosed computes the
                    // granted prize again, with bonuses.
                    int reward = 0;
                    if (ContestManager.Instance)
                    {
                        reward = ContestManager.Instance.GetDiamondsRewardForRank(mRank, mTotalEntries);
                    }
                    int score = mSyncOperation.leaderboardResult.list[0].score;
                    int numFollowers = 0;
                    if (PlayerStats.Instance)
                    {
                        numFollowers = PlayerStats.Instance.followers;
                    }
                    FashionistaEventTracker.Instance.RegisterEvent("Runway Contest Completed", numFollowers, score, mRank, reward);

                    CompleteOperation (true);
                }
                else
                {
                    CompleteOperation (false);
                }
            }
        }

        /// <summary>
        /// Enters the current week: builds the entry from the player, writes the week record under
        /// EnteredContestKey, then creates the player's leaderboard row with score 0.
        /// </summary>
        private class EnterOperation : ChildOperation
        {
            public delegate void OnOperationComplete(bool succeeded, EnterOperation operation);

            private OnOperationComplete mOnOperationComplete;
            private ContestEntry mContestEntry;
            private EnteredContestData mContestData;

            public EnterOperation (OnOperationComplete onOperationComplete, BaseContest.Callback parentCallback) : base(parentCallback)
            {
                Debug.Log ("EnterOperation");

                mOnOperationComplete = onOperationComplete;

                // With no entry no server call is made, and the callback fires from inside the
                // constructor.
                mContestEntry = CreateContestEntry ();
                if (mContestEntry != null)
                {
                    ServerTime.Instance.RequestServerTime (EnterPart2);
                }
                else
                {
                    Debug.LogError ("ContestManager.EnteredContest: Unable to create entry");
                    CompleteOperation (false);
                }
            }

            public ContestEntry contestEntry
            {
                get
                {
                    return mContestEntry;
                }
            }

            public EnteredContestData contestData
            {
                get
                {
                    return mContestData;
                }
            }

            private void CompleteOperation(bool succeeded)
            {
                if (mOnOperationComplete != null)
                {
                    OnOperationComplete tmp = mOnOperationComplete;
                    mOnOperationComplete = null;

                    tmp (succeeded, this);
                }
            }

            private void EnterPart2(ServerTime.Time serverTime, int errorCode)
            {
                Debug.Log ("EnterPart2");

                if (serverTime != null)
                {
                    // The week comes from this server time: its Sunday start, the finish seven
                    // days later and the matching contest name.
                    mContestData = new EnteredContestData ();
                    mContestData.SetContestDetails (serverTime);

                    EnterPart3 ();
                }
                else
                {
                    CompleteOperation (false);
                }
            }

            private void EnterPart3()
            {
                Debug.Log ("EnterPart3");

                if (mContestData != null)
                {
                    string data = string.Empty;
                    Blog.BlogSerializer.SerializeToString<EnteredContestData> (ref data, mContestData);

                    // The week record is written before the leaderboard row; EnterPart4 continues
                    // only if this write succeeded.
                    FederationPlugin.PutData (FederationPlugin.Account.iPhone, EnteredContestKey, data, EnterPart4);
                }
                else
                {
                    CompleteOperation (false);
                }
            }

            private void EnterPart4(FederationPlugin.RequestResult result)
            {
                Debug.Log ("EnterPart4");

                // Authorization and the contest name are checked again here, after the record
                // write.
                if (result.succeeded &&
                    mContestEntry != null &&
                    mContestData != null &&
                    !string.IsNullOrEmpty (mContestData.contestName) &&
                    FederationPlugin.IsAuthorized (FederationPlugin.Account.iPhone, FederationPlugin.Service.Leaderboard))
                {
                    string entryData = string.Empty;
                    Blog.BlogSerializer.SerializeToString<ContestEntry> (ref entryData, mContestEntry);

                    // Score 0 with unconditional replacement resets the row for this entry name;
                    // the serialized entry goes in as custom data, which faceoffs and votes decode
                    // to rebuild the contestant.
                    FederationPlugin.PutLeaderboard(FederationPlugin.Account.iPhone,
                        mContestData.contestName,
                        mContestEntry.displayName, 
                        0,
                        FederationPlugin.REPLACE_SCORE_CONDITION.REPLACE_SCORE_UNCONDITIONALLY,
                        entryData,
                        mContestEntry.entryName,
                        mContestEntry.credential,
                        EnterPart5);
                }
                else
                {
                    CompleteOperation (false);
                }
            }

            private void EnterPart5(FederationPlugin.RequestResult result)
            {
                Debug.Log("EnterPart5");

                if (result.succeeded)
                {
                    CompleteOperation (true);
                }
                else
                {
                    CompleteOperation (false);
                }
            }
        }
    }

    // /////////////////////////////////////
    // VOTE - Vote operation, contains flow states
    // /////////////////////////////////////
    public class Vote
    {
        /// <summary>
        /// One judging decision: counts it in the player's voting record, then raises the winner's
        /// score and win count and the loser's loss count on the contest leaderboard.
        /// </summary>
        public delegate void OnVoteResult(bool succeeded);

        private ContestEntry mWinner;
        private ContestEntry mLoser;
        private string mContestName;
        private OnVoteResult mOnVoteResult;

        /// <summary>
        /// Winner and loser need entry names for their leaderboard steps; NPC entries skip theirs.
        /// </summary>
        public Vote(ContestEntry winner, ContestEntry loser, string contestName, OnVoteResult onVoteResult)
        {
            mWinner = winner;
            mLoser = loser;
            mContestName = contestName;
            mOnVoteResult = onVoteResult;
        }

        /// <summary>
        /// Cleared before invoking, so the caller is told at most once even if several steps
        /// report.
        /// </summary>
        private void OnResult(bool succeeded)
        {
            if (mOnVoteResult != null)
            {
                OnVoteResult tmp = mOnVoteResult;
                mOnVoteResult = null;

                tmp (succeeded);
            }
        }

        public void Submit()
        {
            ServerTime.Instance.RequestServerTime (SubmitPart1);
        }

        /// <summary>
        /// The vote is counted in local data before the server write, so numVotesThisPeriod rises
        /// even when PutData fails.
        /// </summary>
        private void SubmitPart1(ServerTime.Time serverTime, int errorCode)
        {
            if (serverTime != null &&
                ContestManager.Instance != null &&
                ContestManager.Instance.votingContest != null &&
                ContestManager.Instance.votingContest.contestData != null)
            {
                VotingContestData votingData = ContestManager.Instance.votingContest.contestData;
                votingData.AddVote (serverTime);

                string data = string.Empty;
                Blog.BlogSerializer.SerializeToString (ref data, votingData);

                // The whole voting record is rewritten, including selectedFriends picked during
                // faceoffs.
                FederationPlugin.PutData (FederationPlugin.Account.iPhone, VotingContestKey, data, SubmitPart2);
            }
            else
            {
                OnResult (false);
            }
        }

        /// <summary>
        /// Continues only after the record write succeeded.
        /// </summary>
        private void SubmitPart2(FederationPlugin.RequestResult result)
        {
            if (result.succeeded &&
                mWinner != null &&
                mLoser != null &&
                !string.IsNullOrEmpty (mWinner.entryName))
            {
                StartSubmitWinner ();
            }
            else
            {
                OnResult (false);
            }
        }

        /// <summary>
        /// An NPC winner has no leaderboard row, so its update is skipped; entries decoded from
        /// custom data never have isNPC set, since ContestEntry does not serialize it.
        /// </summary>
        private void StartSubmitWinner()
        {
            if(!mWinner.isNPC)
                FederationPlugin.GetLeaderboard (FederationPlugin.Account.iPhone, mContestName, mWinner.entryName, 0, 1, SubmitPart3);
            else
                StartSubmitLoser();
        }

        /// <summary>
        /// Reads the winner's current row for both its score and its stored entry, then writes an
        /// updated copy.
        /// </summary>
        private void SubmitPart3(FederationPlugin.RequestResult result)
        {
            if (result.succeeded)
            {
                LeaderboardManager.LeaderboardRows leaderboardResult = LeaderboardManager.GetLeaderboardRows (result.data);
                if (leaderboardResult != null &&
                    leaderboardResult.list != null &&
                    leaderboardResult.list.Count == 1)
                {
                    string customData = leaderboardResult.list [0].customData;
                    ContestEntry winnerEntry = null;
                    Blog.BlogSerializer.SerializeFromString<ContestEntry> (ref customData, ref winnerEntry);

                    if (winnerEntry != null)
                    {
                        // The win count lives inside the custom data; the score is the separate
                        // counter raised below.
                        winnerEntry.numWins++;

                        string winnerData = customData;
                        Blog.BlogSerializer.SerializeToString<ContestEntry> (ref winnerData, winnerEntry);

                        // Score goes up by one per win, for example 4 to 5;
                        // REPLACE_SCORE_IF_HIGHER keeps the server from lowering it.
                        FederationPlugin.PutLeaderboard(
                            FederationPlugin.Account.iPhone,
                            mContestName,
                            winnerEntry.displayName,
                            leaderboardResult.list[0].score + 1,
                            FederationPlugin.REPLACE_SCORE_CONDITION.REPLACE_SCORE_IF_HIGHER,
                            winnerData,
                            winnerEntry.entryName,
                            winnerEntry.credential,
                            SubmitPart4);

                        return;
                    }
                }
            }

            OnResult (false);
        }

        /// <summary>
        /// Requires the winner write to succeed and a loser entry name before the loser is touched.
        /// </summary>
        private void SubmitPart4(FederationPlugin.RequestResult result)
        {
            if (result.succeeded && mWinner != null && mLoser != null && !string.IsNullOrEmpty (mLoser.entryName))
            {
                StartSubmitLoser ();
            }
            else
            {
                OnResult (false);
            }
        }

        private void StartSubmitLoser()
        {
            if (!mLoser.isNPC)
                FederationPlugin.GetLeaderboard (FederationPlugin.Account.iPhone, mContestName, mLoser.entryName, 0, 1, SubmitPart5);
            else
                FinishSubmit(true);
        }

        private void SubmitPart5(FederationPlugin.RequestResult result)
        {
            if (result.succeeded)
            {
                LeaderboardManager.LeaderboardRows leaderboardResult = LeaderboardManager.GetLeaderboardRows (result.data);
                if (leaderboardResult != null &&
                    leaderboardResult.list != null &&
                    leaderboardResult.list.Count == 1)
                {
                    string customData = leaderboardResult.list [0].customData;
                    ContestEntry loserEntry = null;
                    Blog.BlogSerializer.SerializeFromString<ContestEntry> (ref customData, ref loserEntry);

                    if (loserEntry != null)
                    {
                        // Only the loss count inside the custom data changes for the loser.
                        loserEntry.numLosses++;

                        string loserData = customData;
                        Blog.BlogSerializer.SerializeToString<ContestEntry> (ref loserData, loserEntry);

                        // The same score is written back unconditionally, so only the custom data
                        // changes.
                        FederationPlugin.PutLeaderboard(
                            FederationPlugin.Account.iPhone,
                            mContestName,
                            loserEntry.displayName,
                            leaderboardResult.list[0].score,
                            FederationPlugin.REPLACE_SCORE_CONDITION.REPLACE_SCORE_UNCONDITIONALLY,
                            loserData,
                            loserEntry.entryName,
                            loserEntry.credential,
                            SubmitPart6);

                        return;
                    }
                }
            }

            OnResult (false);
        }

        private void SubmitPart6(FederationPlugin.RequestResult result)
        {
            FinishSubmit (result.succeeded);
        }

        /// <summary>
        /// Success also advances the judging quest before the caller hears the result.
        /// </summary>
        private void FinishSubmit(bool succeeded)
        {
            if (succeeded)
            {
                Debug.Log ("Vote successful");

                if (PlayerQuests.Instance != null)
                {
                    PlayerQuests.Instance.UpdateJudgedRunwayCompetition();
                }
            }

            OnResult (succeeded);
        }
    }

    // /////////////////////////////////////
    // FACEOFF - Handles contestants data for display
    // /////////////////////////////////////
    public class Faceoff
    {
        /// <summary>
        /// Selecting while a pick is underway; Ready when both contestants are set; NoContestants
        /// when the friend path finds fewer than two entries; Error for any failed step.
        /// </summary>
        public enum State
        {
            Unknown,
            Selecting,
            Ready,
            NoContestants,
            Error
        }

        public delegate void OnOperationComplete(bool succeeded);

        /// <summary>
        /// Number of recently shown outfits remembered so near-identical looks are replaced.
        /// </summary>
        private const int ClothingHistorySize = 30;

        private Faceoff.State mState = State.Unknown;
        private ContestEntry mLeftContestant;
        private ContestEntry mRightContestant;
        private OnOperationComplete mOnOperationComplete;
        /// <summary>
        /// Friends from the friends leaderboard not yet shown; built once per Faceoff and shrunk as
        /// friends are picked.
        /// </summary>
        private List<ContestFriend> mUnselectedFriends;
        private string mContestName = string.Empty;
        /// <summary>
        /// Queried once per Faceoff for the contest name current at that time.
        /// </summary>
        private LeaderboardManager.LeaderboardFriends mLeaderboardFriends;
        /// <summary>
        /// Zero-based leaderboard positions of the two contestants; the right one is always moved
        /// off the left one's position.
        /// </summary>
        private int mLeftIndex;
        private int mRightIndex;
        private List<Clothing.ClothingDescription> mClothingHistory = new List<Clothing.ClothingDescription>();
        /// <summary>
        /// Latest Vote, replaced by each call to Vote.
        /// </summary>
        private Vote mVote = null;

        public Faceoff()
        {
        }

        public State state
        {
            get
            {
                return mState;
            }
        }

        public ContestEntry leftContestant
        {
            get
            {
                return mLeftContestant;
            }
        }

        public ContestEntry rightContestant
        {
            get
            {
                return mRightContestant;
            }
        }

        public bool IsBusy()
        {
            return mState == State.Selecting;
        }

        /// <summary>
        /// Leaving Selecting finishes the pending SelectContestants call: Error reports false,
        /// Ready and NoContestants report true.
        /// </summary>
        private void SetState(State newState)
        {
            State oldState = mState;

            if (oldState != newState)
            {
                Debug.Log (string.Format ("Faceoff new state:{0} old state:{1}", newState.ToString(), oldState.ToString()));
                mState = newState;

                if (oldState == State.Selecting)
                {
                    CompleteOperation (newState != State.Error);
                }
            }
        }

        private void CompleteOperation(bool succeeded)
        {
            if (mOnOperationComplete != null)
            {
                OnOperationComplete tmp = mOnOperationComplete;
                mOnOperationComplete = null;

                tmp (succeeded);
            }
        }

        /// <summary>
        /// Picks two contestants for display; the callback gets true when the state becomes Ready
        /// or NoContestants and false on Error or when a pick is already pending.
        /// </summary>
        public void SelectContestants(OnOperationComplete onOperationComplete = null)
        {
            Debug.Log ("Faceoff.SelectContestants");

            // A pending callback means a pick is in progress; the new caller is refused without
            // disturbing the existing callback.
            if (mOnOperationComplete != null)
            {
                Debug.LogError ("ContestManager.Faceoff: Delegate already set");

                if (onOperationComplete != null)
                {
                    onOperationComplete (false);
                }
                
                return;
            }

            mOnOperationComplete = onOperationComplete;

            // Reached when no callback was pending but the state is still Selecting, for example
            // after an earlier call made without a callback.
            if (IsBusy())
            {
                Debug.LogError("ContestManager.Faceoff: Operation already in progress");

                CompleteOperation (false);
            }
            else
            {
                SetState (State.Selecting);

                // The contest name is resolved from fresh server time, so the faceoff uses the
                // current week.
                new ContestNameRequest (SelectContestantsPart2);
            }
        }

        private void SelectContestantsPart2(bool succeeded, int errorCode, string contestName)
        {
            Debug.Log ("Faceoff.SelectContestantsPart2");

            if (succeeded)
            {
                mContestName = contestName;

                // Friend data is queried only once per Faceoff; later picks reuse it, and with
                // friend features off the friend path is skipped.
                if (sEnableFriendFeatures && mLeaderboardFriends == null)
                {
                    // Passes 10 as the entries-per-page value, the same parameter ResetLeardboards
                    // fills from its argument.
                    mLeaderboardFriends = new LeaderboardManager.LeaderboardFriends (mContestName, 10);

                    mLeaderboardFriends.Query (SelectContestantsPart3, false, false);
                }
                else
                {
                    SelectContestantsPart3 (true, LeaderboardUI.ErrorType.None);
                }
            }
            else
            {
                SetState (State.Error);
            }
        }

        private void SelectContestantsPart3(bool succeeded, LeaderboardUI.ErrorType error)
        {
            Debug.Log ("Faceoff.SelectContestantsPart3");

            if (succeeded)
            {
                UpdateFriendsList ();

                // A friend not shown before becomes the left contestant; with none left, both
                // sides come from random leaderboard positions.
                string selectedFriend = FetchUnselectedFriend ();
                if (!string.IsNullOrEmpty (selectedFriend))
                {
                    FederationPlugin.GetLeaderboard (FederationPlugin.Account.iPhone, mContestName, selectedFriend, 0, 1, SelectFriendContestantsPart4);
                }
                else
                {
                    // An empty entry name with start 0 and count 1 fetches the first row; the next
                    // step uses only its totalEntries.
                    FederationPlugin.GetLeaderboard (FederationPlugin.Account.iPhone, mContestName, string.Empty, 0, 1, SelectRandomContestantsPart4);
                }
            }
            else
            {
                SetState (State.Error);
            }
        }

        private void SelectFriendContestantsPart4(FederationPlugin.RequestResult result)
        {
            Debug.Log ("Faceoff.SelectFriendContestantsPart4");

            State errorState = State.Error;

            if (result.succeeded)
            {
                LeaderboardManager.LeaderboardRows leaderboardRows = LeaderboardManager.GetLeaderboardRows (result.data);

                if (leaderboardRows != null)
                {
                    // Fewer than two entries cannot form a pair; this path reports NoContestants
                    // instead of falling back to NPCs.
                    if (leaderboardRows.totalEntries < 2)
                    {
                        errorState = State.NoContestants;
                    }
                    else if (leaderboardRows.list != null && leaderboardRows.list.Count == 1 && leaderboardRows.list [0] != null)
                    {
                        LeaderboardManager.LeaderboardRow row = leaderboardRows.list [0];
                        string customData = row.customData;

                        Blog.BlogSerializer.SerializeFromString<ContestEntry> (ref customData, ref mLeftContestant);

                        if (mLeftContestant != null)
                        {
                            // The friend's one-based rank gives its zero-based index, clamped at
                            // 0.
                            mLeftIndex = Mathf.Max (row.rank - 1, 0);
                            // Integer Random.Range excludes the upper bound, so the index is in 0
                            // to totalEntries-1; a clash with the left is moved up one, wrapping
                            // to 0. With 5 entries, left index 4 and a draw of 4 give 5, which
                            // wraps to 0.
                            mRightIndex = UnityEngine.Random.Range (0, leaderboardRows.totalEntries);

                            if (mRightIndex == mLeftIndex)
                            {
                                mRightIndex++;

                                if (mRightIndex >= leaderboardRows.totalEntries)
                                {
                                    mRightIndex = 0;
                                }
                            }

                            // Fetches the single row at mRightIndex; SelectContestantsPart6
                            // finishes the pair.
                            FederationPlugin.GetLeaderboard (FederationPlugin.Account.iPhone, mContestName, string.Empty, mRightIndex, 1, SelectContestantsPart6);

                            return;
                        }
                    }
                }
            }
            
            SetState (errorState);
        }

        /// <summary>
        /// Builds an NPC entry, passing the other contestant's outfit to
        /// ContestNPCs.SelectRandomContestant; returns null when there is no NPC source or none is
        /// returned.
        /// </summary>
        private ContestEntry CreateNpcContestant( ContestEntry otherContestant = null)
        {
            ContestEntry entry = null;

            if(ContestNPCs.Instance != null)
            {
                ContestNPC npc = ContestNPCs.Instance.SelectRandomContestant(otherContestant != null ? otherContestant.clothingDescription : null);

                if (npc != null)
                {
                    entry = new ContestEntry(npc);
                }
            }

            return entry;
        }

        /// <summary>
        /// The right NPC is chosen against the left one's outfit; either may be null, which callers
        /// check.
        /// </summary>
        private void CreateNPCContestants()
        {
            Debug.Log("Faceoff: Contestants are not available, creating new contestants");
            // Create NPC contest entries
            mLeftContestant = CreateNpcContestant();
            mRightContestant = CreateNpcContestant(mLeftContestant);
        }

        private void SelectRandomContestantsPart4(FederationPlugin.RequestResult result)
        {
            Debug.Log ("Faceoff.SelectRandomContestantsPart4");

            State errorState = State.Error;

            if (result.succeeded)
            {
                LeaderboardManager.LeaderboardRows leaderboardRows = LeaderboardManager.GetLeaderboardRows (result.data);

                if (leaderboardRows != null)
                {
                    // With fewer than two real entries the faceoff uses two NPCs instead of
                    // failing.
                    if (leaderboardRows.totalEntries < 2)
                    {
                        CreateNPCContestants();
                        if (mLeftContestant != null && mRightContestant != null)
                        {
                            SetState(State.Ready);
                            return;
                        }
                    }
                    else
                    {
                        // Two random indices made distinct as on the friend path; the left row is
                        // fetched first and SelectRandomContestantsPart5 then fetches the right.
                        mLeftIndex = UnityEngine.Random.Range(0, leaderboardRows.totalEntries);
                        mRightIndex = UnityEngine.Random.Range(0, leaderboardRows.totalEntries);

                        if (mRightIndex == mLeftIndex)
                        {
                            mRightIndex++;

                            if (mRightIndex >= leaderboardRows.totalEntries)
                            {
                                mRightIndex = 0;
                            }
                        }

                        FederationPlugin.GetLeaderboard (FederationPlugin.Account.iPhone, mContestName, string.Empty, mLeftIndex, 1, SelectRandomContestantsPart5);

                        return;
                    }
                }
            }
            else if (result.errorCode == 404)
            {
                // A 404 for the leaderboard is handled like too few entries, with two NPCs.
                CreateNPCContestants();
                if (mLeftContestant != null && mRightContestant != null)
                {
                    SetState(State.Ready);
                    return;
                }

            }
            
            SetState (errorState);
        }

        private void SelectRandomContestantsPart5(FederationPlugin.RequestResult result)
        {
            Debug.Log ("Faceoff.SelectRandomContestantsPart5");

            if (result.succeeded)
            {
                // A one-row request is decoded with GetLeaderboardRow; a row or entry that does
                // not decode sets Error.
                LeaderboardManager.LeaderboardRow row = LeaderboardManager.GetLeaderboardRow (result.data);

                if (row != null)
                {
                    string customData = row.customData;

                    Blog.BlogSerializer.SerializeFromString<ContestEntry> (ref customData, ref mLeftContestant);

                    if (mLeftContestant != null)
                    {
                        FederationPlugin.GetLeaderboard (FederationPlugin.Account.iPhone, mContestName, string.Empty, mRightIndex, 1, SelectContestantsPart6);

                        return;
                    }
                }
            }
            
            SetState (State.Error);
        }

        private void SelectContestantsPart6(FederationPlugin.RequestResult result)
        {
            Debug.Log ("Faceoff.SelectContestantsPart6");

            if (result.succeeded)
            {
                LeaderboardManager.LeaderboardRow row = LeaderboardManager.GetLeaderboardRow (result.data);

                if (row != null)
                {
                    string customData = row.customData;

                    Blog.BlogSerializer.SerializeFromString<ContestEntry> (ref customData, ref mRightContestant);

                    // The right entry must decode and the pair must pass ValidateContestants,
                    // which may swap either side for an NPC.
                    if (mRightContestant != null && ValidateContestants())
                    {
                        SetState (State.Ready);
                        return;
                    }
                }
            }
            
            SetState (State.Error);
        }

        /// <summary>
        /// Newest first; once the list passes ClothingHistorySize the oldest are dropped from the
        /// end, so the 31st outfit pushes out the first.
        /// </summary>
        private void AddClothingHistory(Clothing.ClothingDescription desc)
        {
            if (mClothingHistory != null && desc != null)
            {
                mClothingHistory.Insert (0, desc);

                while (mClothingHistory.Count > ClothingHistorySize)
                {
                    mClothingHistory.RemoveAt (mClothingHistory.Count - 1);
                }
            }
        }

        /// <summary>
        /// True on the first stored outfit that IsClothingTooSimilar matches; a null description is
        /// never too similar.
        /// </summary>
        private bool IsTooSimilarToHistory(Clothing.ClothingDescription desc)
        {
            bool tooSimilar = false;

            if (desc != null)
            {
                foreach (Clothing.ClothingDescription history in mClothingHistory)
                {
                    if (ContestManager.IsClothingTooSimilar (desc, history))
                    {
                        tooSimilar = true;
                        break;
                    }
                }
            }

            return tooSimilar;
        }

        /// <summary>
        /// Replaces with NPCs any contestant seen recently, with no letter in its display name, or
        /// too close to the other. Outfits of kept contestants go into the history; NPC
        /// replacements do not.
        /// </summary>
        private bool ValidateContestants()
        {
            if (mLeftContestant != null && mRightContestant != null)
            {
                bool replaceLeft = false;
                bool replaceRight = false;

                // Compare outfits to history
                if (IsTooSimilarToHistory (mLeftContestant.clothingDescription))
                {
                    Debug.Log ("Faceoff: Left outfit has already been voted on");
                    replaceLeft = true;
                }

                if (IsTooSimilarToHistory (mRightContestant.clothingDescription))
                {
                    Debug.Log("Faceoff: Right outfit has already been voted on");
                    replaceRight = true;
                }

                // The pattern counts only ASCII letters, so a name written entirely in another
                // script is treated as having none.
                Regex rx = new Regex(@"[A-Za-z]");

                if (!rx.IsMatch(mLeftContestant.displayName))
                {
                    Debug.Log ("Faceoff: Left name does not have letters: " + mLeftContestant.displayName);
                    replaceLeft = true;

                }

                if (!rx.IsMatch(mRightContestant.displayName))
                {
                    Debug.Log ("Faceoff: Right name does not have letters: " + mRightContestant.displayName);
                    replaceRight = true;
                }

                // Compare the two outfit sets
                if (!replaceLeft && !replaceRight &&
                    IsClothingTooSimilar (mLeftContestant.clothingDescription, mRightContestant.clothingDescription))
                {
                    Debug.Log ("Faceoff: Left and right outfits are too similar");
                    // Only two otherwise acceptable contestants are compared with each other;
                    // Random.Range(0, 2) flips a coin for which side is replaced.
                    int replaceIndex = UnityEngine.Random.Range (0, 2);
                    if (replaceIndex == 0)
                    {
                        replaceLeft = true;
                    }
                    else
                    {
                        replaceRight = true;
                    }
                }

                if (replaceLeft)
                {
                    Debug.Log ("Faceoff: Replacing left contestant");
                    // A new left NPC is matched against the right outfit only when the right is
                    // kept; when both are replaced it is picked without reference.
                    mLeftContestant = CreateNpcContestant(!replaceRight ? mRightContestant : null);
                }
                else
                {
                    AddClothingHistory (mLeftContestant.clothingDescription);
                }

                if (replaceRight)
                {
                    Debug.Log ("Faceoff: Replacing right contestant");
                    // The right replacement is matched against the current left, which may already
                    // be an NPC.
                    mRightContestant = CreateNpcContestant(mLeftContestant);
                }
                else
                {
                    AddClothingHistory (mRightContestant.clothingDescription);
                }
            }

            // False when any NPC creation returned null, which makes SelectContestantsPart6 set
            // Error.
            return mLeftContestant != null && mRightContestant != null;
        }

        /// <summary>
        /// Runs only the first time friend data is available; later calls keep the shrinking list.
        /// Rows whose custom data does not decode are skipped.
        /// </summary>
        private void UpdateFriendsList()
        {
            if (mUnselectedFriends == null && mLeaderboardFriends != null && mLeaderboardFriends.list != null)
            {
                mUnselectedFriends = new List<ContestFriend> ();

                foreach (LeaderboardManager.LeaderboardRow row in mLeaderboardFriends.list)
                {
                    if (row != null)
                    {
                        string customData = row.customData;

                        ContestEntry entry = null;
                        Blog.BlogSerializer.SerializeFromString<ContestEntry> (ref customData, ref entry);

                        if (entry != null)
                        {
                            mUnselectedFriends.Add( new ContestFriend( entry.sns, entry.uid ) );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the entry name of a random friend not yet in selectedFriends and records the
        /// pick there, or an empty string when none qualifies or voting data is missing.
        /// </summary>
        private string FetchUnselectedFriend()
        {
            string selectedFriend = string.Empty;

            if (mUnselectedFriends != null &&
                ContestManager.Instance != null &&
                ContestManager.Instance.votingContest != null &&
                ContestManager.Instance.votingContest.contestData != null)
            {
                VotingContestData votingData = ContestManager.Instance.votingContest.contestData;
                List<ContestFriend> previouslySelectedFriends = votingData.selectedFriends;

                if (previouslySelectedFriends != null)
                {
                    // Remove all the selected friends from the unselected list
                    for (int index = mUnselectedFriends.Count - 1; index >= 0; index-- )
                    {
                        ContestFriend unselected = mUnselectedFriends [index];
                        if (unselected != null)
                        {
                            // Friends match on uid and SNS together; the loop runs backwards so
                            // RemoveAt does not skip the element after a removed one.
                            if (previouslySelectedFriends.Find( item => { return item.mUID == unselected.mUID && item.mSNS == unselected.mSNS;} ) != null)
                            {
                                mUnselectedFriends.RemoveAt (index);
                            }
                        }
                    }

                    // Select a random item and remove it from the unselected
                    if (mUnselectedFriends.Count > 0)
                    {
                        int selectedIndex = UnityEngine.Random.Range (0, mUnselectedFriends.Count);

                        // The pick goes into the voting record's list, so it is stored when that
                        // record is next written, for example by a Vote.
                        previouslySelectedFriends.Add (mUnselectedFriends [selectedIndex]);
                        // GetEntryName returns the uid, which is the entry name used to fetch that
                        // friend's row.
                        selectedFriend = GetEntryName (mUnselectedFriends [selectedIndex].mSNS, mUnselectedFriends [selectedIndex].mUID);

                        mUnselectedFriends.RemoveAt (selectedIndex);
                    }
                }
            }

            return selectedFriend;
        }

        /// <summary>
        /// Submits a vote for the left or right contestant; unless the state is Ready and both
        /// contestants are set it returns without calling onVoteResult.
        /// </summary>
        public void Vote(bool left, Vote.OnVoteResult onVoteResult = null)
        {
            if (mState != State.Ready)
            {
                Debug.LogError ("ContestManager.Faceoff.Vote: State must be Ready");
                return;
            }

            ContestEntry winner = left ? mLeftContestant : mRightContestant;
            ContestEntry loser = left ? mRightContestant : mLeftContestant;

            if (winner != null && loser != null)
            {
                mVote = new Vote (winner, loser, mContestName, onVoteResult);

                if (mVote != null)
                {
                    mVote.Submit ();
                }
            }
        }
    }

    // /////////////////////////////////////
    // CONTEST NAME REQUEST - Handles getting the contest name from time information
    // /////////////////////////////////////
    private class ContestNameRequest
    {
        /// <summary>
        /// Resolves the current week's contest name from server time; on failure the name is empty
        /// and errorCode comes from ServerTime.
        /// </summary>
        public delegate void OnGetContestName(bool succeeded, int errorCode, string contestName);

        private OnGetContestName mOnGetContestName;

        public ContestNameRequest(OnGetContestName resultDelegate)
        {
            mOnGetContestName = resultDelegate;

            ServerTime.Instance.RequestServerTime (OnServerTime);
        }

        private void OnServerTime(ServerTime.Time serverTime, int errorCode)
        {
            bool succeeded = false;
            string contestName = string.Empty;

            if (serverTime != null)
            {
                succeeded = true;
                // Same rule as EnteredContestData.SetContestDetails: the Sunday-based week start
                // gives the name.
                contestName = GetContestName (GetContestStart (serverTime.serverTime));
            }

            if (mOnGetContestName != null)
            {
                mOnGetContestName (succeeded, errorCode, contestName);
            }
        }
    }

    // /////////////////////////////////////
    // CONTEST ENTRY - Serializable contestant data
    // /////////////////////////////////////
    public class ContestEntry : Blog.BlogSerializer.ISerializable
    {
        private string mDisplayName = string.Empty;
        private string mEntryName = string.Empty;
        private Clothing.ClothingDescription mClothingDescription;
        private SocialPlugin.SNS mSNS = SocialPlugin.SNS.NONE;
        private string mUID = string.Empty;
        private int mNumWins = 0;
        private int mNumLosses = 0;
        private string mFacebookUID = string.Empty;
        private string mLanvoNoUID = string.Empty;
        private int mLevel = 0;
        /// <summary>
        /// Not part of Read or Write, so only entries built from a ContestNPC have it set; decoded
        /// entries read false.
        /// </summary>
        private bool mIsNPC = false;

        public ContestEntry()
        {
        }

        /// <summary>
        /// NPC entries use the NPC name as display name and uid, so entryName is that name too,
        /// with level 1 and no linked network UIDs.
        /// </summary>
        public ContestEntry(ContestNPC contestNPC)
            : this(contestNPC.name, SocialPlugin.SNS.NONE, contestNPC.name, contestNPC.clothing, string.Empty, string.Empty, 1)
        {
            mIsNPC = true;
        }

        public ContestEntry(
            string displayName,
            SocialPlugin.SNS sns,
            string uid,
            Clothing.ClothingDescription desc,
            string cachedFacebookUID,
            string cachedLanvoNoUID,
            int level)
        {
            mDisplayName = displayName;
            // entryName equals uid through GetEntryName and keys the leaderboard row.
            mEntryName = GetEntryName (sns, uid);
            mClothingDescription = desc;
            mSNS = sns;
            mUID = uid;
            mNumWins = 0;
            mNumLosses = 0;
            mFacebookUID = cachedFacebookUID;
            mLanvoNoUID = cachedLanvoNoUID;
            mLevel = level;
        }

        public string displayName
        {
            get
            {
                return mDisplayName;
            }
        }

        public string entryName
        {
            get
            {
                return mEntryName;
            }
        }

        /// <summary>
        /// Every entry sends the same fixed credential with its leaderboard writes.
        /// </summary>
        public string credential
        {
            get
            {
                return "contest";
            }
        }

        public Clothing.ClothingDescription clothingDescription
        {
            get
            {
                return mClothingDescription;
            }
        }

        public SocialPlugin.SNS sns
        {
            get
            {
                return mSNS;
            }
        }

        public string uid
        {
            get
            {
                return mUID;
            }
        }

        public int numWins
        {
            get
            {
                return mNumWins;
            }
            
            set
            {
                mNumWins = value;
            }
        }

        public int numLosses
        {
            get
            {
                return mNumLosses;
            }
            set
            {
                mNumLosses = value;
            }
        }

        public string facebookUID
        {
            get
            {
                return mFacebookUID;
            }
        }

        public string lanvonoUID
        {
            get
            {
                return mLanvoNoUID;
            }
        }

        public bool isNPC
        {
            get
            {
                return mIsNPC;
            }
        }

        public int level
        {
            get
            {
                return mLevel;
            }
            set
            {
                mLevel = value;
            }
        }

        /// <summary>
        /// Field order must match Write exactly; leaderboard custom data and saved profiles are
        /// both read with it.
        /// </summary>
        public void Read(Blog.BlogSerializer serializer)
        {
            serializer.Read (ref mDisplayName);
            serializer.Read (ref mEntryName);
            serializer.Read<Clothing.ClothingDescription> (ref mClothingDescription);

            int newNS = (int)mSNS;
            serializer.Read (ref newNS);
            mSNS = (SocialPlugin.SNS)newNS;

            serializer.Read (ref mUID);
            serializer.Read (ref mNumWins);
            serializer.Read (ref mNumLosses);
            serializer.Read (ref mFacebookUID);
            serializer.Read (ref mLanvoNoUID);
            serializer.Read (ref mLevel);
        }

        public void Write(Blog.BlogSerializer serializer)
        {
            serializer.Write (mDisplayName);
            serializer.Write (mEntryName);
            serializer.Write<Clothing.ClothingDescription> (mClothingDescription);
            serializer.Write ((int)mSNS);
            serializer.Write (mUID);
            serializer.Write (mNumWins);
            serializer.Write (mNumLosses);
            serializer.Write (mFacebookUID);
            serializer.Write (mLanvoNoUID);
            serializer.Write (mLevel);
        }
    }

    // Contests general

    public LocalizationKey runwayTitle;

    public LocalizationKey enteredContestText;

    public LocalizationKey enteredContestShareText;

    public LocalizationKey prizeShareText;

    public LocalizationKey timeRemainingText;

    public LocalizationKey judgeStatText;

    public LocalizationKey judgeDisabledTitle;

    public LocalizationKey judgeDisabledMsg;
    
    public LocalizationKey judgeAvailableInTimeText;

    public LocalizationKey chooseYourFavoriteTitle;

    public LocalizationKey clickAGirlTitle;

    public LocalizationKey winnerMsg;

    public LocalizationKey loserMsg;

    public LocalizationKey castMoreVotesMsg;

    // Error messages

    public LocalizationKey errorNoContestantsTitle;

    public LocalizationKey errorNoContestantsMsg;

    public LocalizationKey errorSelectContestantsTitle;

    public LocalizationKey errorSelectContestantsMsg;

    public LocalizationKey errorVoteTitle;

    public LocalizationKey errorVoteMsg;

    public LocalizationKey errorRewardTitle;

    public LocalizationKey errorRewardMsg;

    public LocalizationKey errorEnterContestTitle;

    public LocalizationKey errorEnterContestMsg;

    public LocalizationKey errorLeaderboardTitle;

    public LocalizationKey errorLeaderboardMsg;

    public LocalizationKey errorContestStatusTitle;

    public LocalizationKey errorContestStatusMsg;

    public LocalizationKey contestStatusResult;

    // Comment support

    public LocalizationKey[] winnerComments;
    public LocalizationKey[] loserComments;

    // Rewards

    public int[] contestDiamondsReward;

    /// <summary>
    /// Diamonds for ranks beyond the contestDiamondsReward table that fall inside the top 1
    /// percent; see GetDiamondsRewardForRank.
    /// </summary>
    public int top1PercentDiamondsReward;

    /// <summary>
    /// Editor context-menu action that overwrites both comment arrays with the default key lists.
    /// </summary>
    [ContextMenu("Set Default Result Comments")]
    void SetDefaultComments()
    {
        this.winnerComments = DefaultWinnerComments();
        this.loserComments = DefaultLoserComments();
    }

    private static LocalizationKey[] DefaultWinnerComments()
    {
        // Fifty keys numbered 1 to 50; the loser list below has 25.
        LocalizationKey[] keys = new LocalizationKey[50];
        for (int i = 0; i < keys.Length; i++)
        {
            keys[i] = new LocalizationKey();
            // +1 is because RUNWAY_TEXT_POSE_OPTIONS_GOOD starts with 1
            keys[i].key = "RUNWAY_TEXT_POSE_OPTIONS_GOOD_" + (i + 1).ToString();
        }
        return keys;
    }

    private static LocalizationKey[] DefaultLoserComments()
    {
        LocalizationKey[] keys = new LocalizationKey[25];
        for (int i = 0; i < keys.Length; i++)
        {
            keys[i] = new LocalizationKey();
            // +1 is because RUNWAY_TEXT_POSE_OPTIONS_BAD starts with 1
            keys[i].key = "RUNWAY_TEXT_POSE_OPTIONS_BAD_" + (i + 1).ToString();
        }
        return keys;
    }

    public int numDiamondsToCheckStatus = 1;     // Cost of seeing your human ranking

    // Cost to enter the contest
    public int numCoinsToEnter = 50;

    public int judgeCoinsReward = 200;

    public float secondsToDisplayVoteResult = 2.0f;

    private LeaderboardManager.LeaderboardAll mLeaderboardAll = null;
    private LeaderboardManager.LeaderboardMe mLeaderboardMe = null;
    private LeaderboardManager.LeaderboardFriends mLeaderboardFriends = null;
    private VotingContest mVotingContest = new VotingContest ();
    private EnteredContest mEnteredContest = new EnteredContest();
    private Faceoff mFaceoff = new Faceoff();
    /// <summary>
    /// Read and cleared by the first OnContestClosed that applies the bonuses.
    /// </summary>
    private bool mUseFashionWeekSpecialPrizes = false;

    /// <summary>
    /// Page size for the three leaderboards, set by ResetLeardboards.
    /// </summary>
    private int mLeaderboardEntriesPerPage = 5;

    // The fashion week specific settings for the prizes
    public int fashionWeekFirstPlaceRewardCoins = 0;
    public int fashionWeekFirstPlaceRewardDiamonds = 0;

    public int fashionWeekSecondPlaceRewardCoins = 0;
    public int fashionWeekSecondPlaceRewardDiamonds  = 0;

    public int fashionWeekThirdPlaceRewardCoins  = 0;
    public int fashionWeekThirdPlaceRewardDiamonds  = 0;

    public int fashionWeekThouthandsPlaceRewardDiamonds  = 0;

    public static bool sShowBusyIndicators = true;
    public static bool sEnableFriendFeatures;
    public static bool sUseDebugContest;
    private static ContestManager sInstance;
    private const string ContestVersion = "version(0.4)";
    /// <summary>
    /// Contest names are this prefix followed by the week start as day-month-year, so each week has
    /// its own leaderboard.
    /// </summary>
    private const string ContestPrefix = "contest."+ContestVersion+".";
    /// <summary>
    /// Server data keys for the player's entered-contest record and voting record.
    /// </summary>
    private const string EnteredContestKey = "contest.entered";
    private const string VotingContestKey = "contest.voting";

    // ////

    public VotingContest votingContest
    {
        get
        {
            return mVotingContest;
        }
    }

    public EnteredContest enteredContest
    {
        get
        {
            return mEnteredContest;
        }
    }

    public Faceoff faceoff
    {
        get
        {
            return mFaceoff;
        }
    }

    public LeaderboardManager.Leaderboard leaderboardAll
    {
        get
        {
            return mLeaderboardAll;
        }
    }

    public LeaderboardManager.LeaderboardMe leaderboardMe
    {
        get
        {
            return mLeaderboardMe;
        }
    }

    public LeaderboardManager.LeaderboardFriends leaderboardFriends
    {
        get
        {
            return mLeaderboardFriends;
        }
    }

    public bool useFWSpecialPrizes
    {
        get
        {
            return mUseFashionWeekSpecialPrizes;
        }
        set
        {
            mUseFashionWeekSpecialPrizes = value;
        }
    }

    /// <summary>
    /// Lazily creates the manager from the GameData/ContestManager prefab in Resources, renames it
    /// and keeps it across scene loads; returns null if instantiation does not yield a GameObject.
    /// </summary>
    public static ContestManager Instance
    {
        get
        {
            if (sInstance == null)
            {
                GameObject managerObject = UnityEngine.Object.Instantiate (Resources.Load ("GameData/ContestManager")) as GameObject;

                if (managerObject != null)
                {
                    sInstance = managerObject.GetComponent<ContestManager> ();
                    managerObject.name = "_ContestManager";
                    DontDestroyOnLoad (managerObject);
                }
            }

            return sInstance;
        }
    }

    protected override string profileKey
    {
        get
        {
            return "ContestManager";
        }
    }

    private void Awake()
    {
        // Awake runs during Instantiate, before Instance stores the component, so sInstance is
        // still null for the first manager and it subscribes to profile saves.
        if (sInstance == this || sInstance == null)
        {
            Profile.onAboutToSave += Save;
        }

        // Every instance loads its state from the profile, including one that does not subscribe.
        Load (Profile.Instance);
    }

    /// <summary>
    /// Only the registered instance unsubscribes and frees the slot, so a later Instance call
    /// creates a new manager.
    /// </summary>
    private void OnDestroy()
    {
        if (sInstance == this)
        {
            sInstance = null;
            Profile.onAboutToSave -= Save;
        }
    }

    /// <summary>
    /// Drives the closure and voting re-sync timers once per frame.
    /// </summary>
    public void Update()
    {
        if (mEnteredContest != null)
        {
            mEnteredContest.Update ();
        }

        if (mVotingContest != null)
        {
            mVotingContest.Update ();
        }
    }

    /// <summary>
    /// Entered contest before voting contest; Write uses the same order and saved profiles depend
    /// on it.
    /// </summary>
    protected override void Read(Blog.BlogSerializer serializer)
    {
        serializer.Read<EnteredContest> (ref mEnteredContest);
        serializer.Read<VotingContest> (ref mVotingContest);
    }

    protected override void Write(Blog.BlogSerializer serializer)
    {
        serializer.Write<EnteredContest> (mEnteredContest);
        serializer.Write<VotingContest> (mVotingContest);
    }
    
    /// <summary>
    /// Drops the current leaderboards at once; new ones for the current week appear only after the
    /// contest name request succeeds and stay null if it fails.
    /// </summary>
    public void ResetLeardboards(int leaderboardEntriesPerPage)
    {
        mLeaderboardEntriesPerPage = leaderboardEntriesPerPage;

        mLeaderboardAll = null;
        mLeaderboardMe = null;
        mLeaderboardFriends = null;

        new ContestNameRequest (OnResetLeaderboardsPart1);
    }

    private void OnResetLeaderboardsPart1(bool succeeded, int errorCode, string contestName)
    {
        if (succeeded)
        {
            mLeaderboardAll = new LeaderboardManager.LeaderboardAll(contestName, mLeaderboardEntriesPerPage);
            mLeaderboardMe = new LeaderboardManager.LeaderboardMe (contestName, mLeaderboardEntriesPerPage);
            mLeaderboardFriends = new LeaderboardManager.LeaderboardFriends (contestName, mLeaderboardEntriesPerPage);
        }
    }
   
    /// <summary>
    /// Debug chain: authorizes for clearing with the stored login if needed, clears the entered
    /// contest's leaderboard, then empties both server records.
    /// </summary>
    public void DebugClearLeaderboard()
    {
        if (FederationManager.Instance != null)
        {
            if (!FederationPlugin.IsAuthorized (FederationPlugin.Account.iPhone, FederationPlugin.Service.LeaderboardClear))
            {
                FederationPlugin.Login iphoneLogin = FederationManager.Instance.iPhoneLogin;
                FederationPlugin.Authorize (FederationPlugin.Account.iPhone, FederationPlugin.Credential.iPhone, FederationPlugin.Service.LeaderboardClear, iphoneLogin.username, iphoneLogin.password, DebugClearLeaderboardPart2);
            }
            else
            {
                DebugClearLeaderboardPart3 ();
            }
        }
    }
    
    public void DebugClearLeaderboardPart2(FederationPlugin.RequestResult requestResult)
    {
        if (requestResult.succeeded)
        {
            DebugClearLeaderboardPart3 ();
        }
    }
    
    /// <summary>
    /// Needs an entered contest name; without one nothing is cleared and the resets do not run.
    /// </summary>
    public void DebugClearLeaderboardPart3()
    {
        if (enteredContest != null && !string.IsNullOrEmpty (enteredContest.contestName))
        {
            FederationPlugin.ClearLeaderboard (FederationPlugin.Account.iPhone, enteredContest.contestName, DebugClearLeaderboardPart4);
        }
    }

    /// <summary>
    /// Runs the resets whatever the clear request reported.
    /// </summary>
    public void DebugClearLeaderboardPart4(FederationPlugin.RequestResult result)
    {
        DebugResetEnteredContest();
        DebugResetVotingContest();
    }

    /// <summary>
    /// Empties the voting record, then starts Check straight away without waiting for the PutData
    /// result.
    /// </summary>
    public void DebugResetVotingContest()
    {
        FederationPlugin.PutData (FederationPlugin.Account.iPhone, VotingContestKey, string.Empty, null);
        
        if(ContestManager.Instance != null && ContestManager.Instance.votingContest != null)
            ContestManager.Instance.votingContest.Check(null);
    }

    public void DebugResetEnteredContest()
    {
        FederationPlugin.PutData (FederationPlugin.Account.iPhone, EnteredContestKey, string.Empty, null);
    }

    /// <summary>
    /// Adds numFakes leaderboard rows named Fake 0 onward, each wearing the player's current outfit
    /// with score 0; resultDelegate is called once per row.
    /// </summary>
    public void DebugCreateFakeContestants(int numFakes, FederationPlugin.OnRequestResult resultDelegate)
    {
        if (enteredContest != null &&
            !string.IsNullOrEmpty (enteredContest.contestName) &&
            PlayerClothes.Instance != null &&
            PlayerClothes.Instance.clothing != null)
        {
            Clothing.ClothingDescription desc = PlayerClothes.Instance.clothing.GetDescription ();

            for (int i = 0; i < numFakes; i++)
            {
                ContestEntry fakeEntry = new ContestEntry( "Fake " + i, SocialPlugin.SNS.TEST, "Fake " + i, desc, string.Empty, string.Empty, 1);

                string fakeData = string.Empty;
                Blog.BlogSerializer.SerializeToString<ContestEntry> (ref fakeData, fakeEntry);

                FederationPlugin.PutLeaderboard(FederationPlugin.Account.iPhone,
                    enteredContest.contestName,
                    fakeEntry.displayName,
                    0,
                    FederationPlugin.REPLACE_SCORE_CONDITION.REPLACE_SCORE_UNCONDITIONALLY,
                    fakeData,
                    fakeEntry.entryName,
                    fakeEntry.credential,
                    resultDelegate);
            }
        }
    }

    /// <summary>
    /// Ranks inside the contestDiamondsReward table get their listed amount; past it, ranks in the
    /// top 1 percent get top1PercentDiamondsReward and all others 0.
    /// </summary>
    public int GetDiamondsRewardForRank(int rank, int totalEntries)
    {
        int diamondsReward = 0;

        // One-based rank to index; rank 0 or less maps to index 0.
        int rankIndex = Mathf.Max (rank - 1, 0);

        if (contestDiamondsReward != null &&
            rankIndex >= 0 && rankIndex < contestDiamondsReward.Length)
        {
            diamondsReward = contestDiamondsReward [rankIndex];
        }
        else
        {
            // Integer division: 2500 entries give 25, so with a 10-entry table rank 20 (index 19)
            // earns the top 1 percent reward and rank 30 earns nothing. Below 100 entries the
            // threshold is 0 and no rank qualifies.
            int top1PercentIndex = totalEntries / 100;

            if (rankIndex < top1PercentIndex)
            {
                diamondsReward = top1PercentDiamondsReward;
            }
        }

        return diamondsReward;
    }

    // ////

    public static DateTime GetContestStart(DateTime time)
    {
        // Walks back one day at a time to the most recent Sunday, then drops the time of day; a
        // Wednesday afternoon steps back three days to Sunday midnight, and a Sunday stays on its
        // own day.
        DateTime contestStart = time;

        while (contestStart.DayOfWeek != DayOfWeek.Sunday)
        {
            contestStart = contestStart.AddDays (-1.0);
        }

        contestStart = contestStart.Date;

        return contestStart;
    }

    public static DateTime GetContestFinish(DateTime time)
    {
        // Seven days after the start, which is the next Sunday at midnight.
        return time.AddDays (7.0);
    }

    public static string GetContestName(DateTime contestStart)
    {
        // With sUseDebugContest every week shares one fixed debug contest name instead of a dated
        // one.
        return sUseDebugContest ? "contest.debug" : ContestPrefix + contestStart.ToString("dd-MM-yyyy");
    }

    /// <summary>
    /// Builds the local player's entry: username as uid and entry name, stats name as display name,
    /// current outfit, cached Facebook and LanvoNo UIDs and level. Logs and returns null when any
    /// source is missing.
    /// </summary>
    public static ContestEntry CreateContestEntry()
    {
        ContestEntry entry = null;

        if (FederationManager.Instance != null && FederationPlugin.IsAuthorized (FederationPlugin.Account.iPhone, FederationPlugin.Service.Leaderboard))
        {
            string username = FederationManager.Instance.iPhoneLogin.username;

            if (FacebookNetwork.Instance != null && LanvoNoNetwork.Instance != null && PlayerClothes.Instance != null && PlayerClothes.Instance.clothing != null)
            {
                Clothing.ClothingDescription desc = PlayerClothes.Instance.clothing.GetDescription ();

                if (PlayerStats.Instance != null)
                {
                    string nickname = PlayerStats.Instance.name;

                    entry = new ContestEntry (
                        nickname,
                        SocialPlugin.SNS.NONE,
                        username,
                        desc,
                        FacebookNetwork.Instance.cachedUID,
                        LanvoNoNetwork.Instance.cachedUID,
                        PlayerStats.Instance.level
                    );
                }
                else
                {
                    Debug.LogError ("ContestManager.CreateContestEntry: No player stats");
                }
            }
            else
            {
                Debug.LogError ("ContestManager.CreateContestEntry: No player clothing");
            }
        }
        else
        {
            Debug.LogError ("ContestManager.CreateContestEntry: Leaderboard not authorized");
        }

        return entry;
    }

    /// <summary>
    /// Entry names are the uid alone, so the same uid on two SNS gives the same name.
    /// </summary>
    public static string GetEntryName(SocialPlugin.SNS sns, string uid)
    {
        // Not using sns because we're just using the uid to query
        return uid;
    }

    /// <summary>
    /// Time left until the local estimate of a server time, never negative; a null time gives zero.
    /// </summary>
    public static TimeSpan EstimateTimeToServerTime(ServerTime.Time serverTime)
    {
        TimeSpan diff = TimeSpan.Zero;

        if (serverTime != null)
        {
            diff = serverTime.estimatedLocalTime - Tools.GetCurrentTime ();

            if (diff < TimeSpan.Zero)
            {
                diff = TimeSpan.Zero;
            }
        }

        return diff;
    }

    public static string TimeSpanToString(TimeSpan timeSpan)
    {
        // Days fold into hours, so 1 day, 2 hours, 3 minutes and 4 seconds prints 26:03:04.
        return string.Format ("{0:D2}:{1:D2}:{2:D2}",(timeSpan.Days * 24) + timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
    }

    /// <summary>
    /// Countdown text for the entered contest, or empty when no finish time is known.
    /// </summary>
    public static string GetEnteredTimeRemainingAsString()
    {
        string timeLeft = string.Empty;

        if (ContestManager.Instance != null && 
            ServerTime.Instance != null &&
            ContestManager.Instance.enteredContest != null &&
            ContestManager.Instance.enteredContest.contestFinish != null)
        {
            TimeSpan timeUntilFinish = EstimateTimeToServerTime (ContestManager.Instance.enteredContest.contestFinish);
            
            timeLeft = TimeSpanToString (timeUntilFinish);

            // EnteredContest.Update starts the closure check, one at a time and with its retry interval.
            if (timeUntilFinish <= TimeSpan.Zero)
            {
                // Lets the closure check treat the contest as finished even if server time has not
                // yet passed the stored finish.
                EnteredContest.forceClosure = true;
            }
        }

        return timeLeft;
    }

    /// <summary>
    /// Voting countdown text; unlike the entered countdown it sets no flag.
    /// </summary>
    public static string GetVotingTimeRemainingAsString()
    {
        string timeLeft = string.Empty;

        if (ContestManager.Instance != null && 
            ServerTime.Instance != null &&
            ContestManager.Instance.votingContest != null &&
            ContestManager.Instance.votingContest.contestFinish != null)
        {
            TimeSpan timeUntilFinish = EstimateTimeToServerTime (ContestManager.Instance.votingContest.contestFinish);

            timeLeft = TimeSpanToString (timeUntilFinish);
        }

        return timeLeft;
    }

    /// <summary>
    /// Two outfits are too similar when they share a dress, or share both a top and a bottom;
    /// shared shoes or other items alone never count. Null descriptions or item lists give false.
    /// </summary>
    public static bool IsClothingTooSimilar(Clothing.ClothingDescription desc1, Clothing.ClothingDescription desc2)
    {
        bool result = false;

        List<int> same = new List<int> ();

        // Look for items that are the same
        if (desc1 != null && desc1.equippedItems != null &&
            desc2 != null && desc2.equippedItems != null &&
            same != null)
        {
            foreach (int itemID1 in desc1.equippedItems)
            {
                foreach (int itemID2 in desc2.equippedItems)
                {
                    if (itemID1 == itemID2)
                    {
                        same.Add (itemID1);
                        // Each item of the first outfit is recorded once per occurrence, however
                        // often it repeats in the second.
                        break;
                    }
                }
            }

            bool matchingDressGroup = false;
            bool matchingTopGroup = false;
            bool matchingBottomGroup = false;

            foreach (int itemID in same)
            {
                // Items the database does not return are ignored.
                Item item = Database.Instance.GetItem (itemID);

                if (item != null)
                {
                    matchingDressGroup = matchingDressGroup || item.group == Item.Group.Dress;
                    matchingTopGroup = matchingTopGroup || item.group == Item.Group.Top;
                    matchingBottomGroup = matchingBottomGroup || item.group == Item.Group.Bottom;

                    // Stops at the first decisive match: shared top and shoes stay false, and
                    // adding a shared bottom makes it true.
                    if(matchingDressGroup || (matchingTopGroup && matchingBottomGroup))
                    {
                        result = true;
                        break;
                    }
                }
            }
        }

        return result;
    }
}
