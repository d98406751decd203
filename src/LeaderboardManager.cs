/*
 * Parses leaderboard JSON with total_entries and a data array of rows into LeaderboardRow and
 * LeaderboardRows, and defines offset-based paging shared by three leaderboard kinds.
 * LeaderboardAll fetches each page from the federation server, and LeaderboardMe does the same for
 * this device's contest entry with paging switched off. LeaderboardFriends waits for a shared
 * follower leaderboard to fill, adds this device's own row, sorts by rank and pages through that
 * cache locally. Every query stores a one-shot callback that SendQueryResult clears before
 * invoking, so each query is answered at most once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JSONSharp;
using JSONSharp.Collections;
using JSONSharp.Values;
using static Blog;

	
public class LeaderboardManager : MonoBehaviour
{
		//==============================================================================
		// Static methods.
		//==============================================================================
		
		public static LeaderboardRow GetLeaderboardRow( string data )
		{
			LeaderboardRow leaderboardRow = null;
			
			LeaderboardRows rows = GetLeaderboardRows(data);
			
			if ( rows != null && rows.list != null && rows.list.Count == 1 ){
				leaderboardRow = rows.list[0];
			}
				
			return leaderboardRow;
		}
	
		//------------------------------------------------------------------------------
		
		public static LeaderboardRows GetLeaderboardRows( string data )
		{
			// Never returns null: null or empty data gives an empty list with totalEntries 0.
			// total_entries is optional and stays 0 when missing, and it can differ from the
			// number of rows parsed. Non-object elements of data are skipped. rank, score,
			// display_name and credential must be present in each row object, but custom may be
			// absent and then becomes an empty string. A root that is not an object makes the cast
			// throw.
			int totalEntries = 0;
			List<LeaderboardRow> list = new List<LeaderboardRow>();

			if ( data != null && data.Length > 0 )
			{
				JSONReader reader = new JSONReader(data);
	
				JSONObjectValue root = (JSONObjectValue)reader.read();
				
				JSONObjectCollection rootObj = root.ToObjectCollection();
				
				JSONNumberValue jsonTotalEntries =  rootObj["total_entries"] as JSONNumberValue;
				if (jsonTotalEntries!=null){
					totalEntries = int.Parse(jsonTotalEntries.Value);	
				}
				
				JSONArrayCollection dataList = rootObj["data"] as JSONArrayCollection;
				
				if (dataList != null){
					for (int i=0; i<dataList.Length; i++){
						JSONObjectValue dataObj = dataList[i] as JSONObjectValue;
						if ( dataObj != null ){
							JSONObjectCollection data2 = dataObj.ToObjectCollection();
							JSONNumberValue jsonRank = data2["rank"] as JSONNumberValue;
							JSONNumberValue jsonScore = data2["score"] as JSONNumberValue;
							JSONStringValue jsonDisplayName = data2["display_name"] as JSONStringValue;
							JSONStringValue jsonCustomData = data2["custom"] as JSONStringValue;
							JSONStringValue jsonCredential = data2["credential"] as JSONStringValue;
						
							// int.Parse on the number's text throws for values that are not whole
							// numbers.
							int rank = int.Parse(jsonRank.Value);
							int score = int.Parse(jsonScore.Value);
							string displayName = jsonDisplayName.Value;
							string credential = jsonCredential.Value;
							string customData = (jsonCustomData != null) ? jsonCustomData.Value : string.Empty;

							
							// Create row.
							list.Add(new LeaderboardRow(rank, score, displayName,credential,customData));
						}
					}
				}
			}
			
		
			// Create rows.
			return new LeaderboardRows(list, totalEntries);
		}
		
	
		//==============================================================================
		// LeaderboardRow class.
		//==============================================================================
		
		public class LeaderboardRow : BlogSerializer.ISerializable
		{
				//==============================================
				// Variables.
				//==============================================
				
				private int mRank;
				/// <summary>
				/// The parsing constructor never sets sns or uId, so they stay NONE and empty until
				/// a caller sets them.
				/// </summary>
				private int mScore;
				private string mDisplayName = string.Empty;
				private string mCredential = string.Empty;
				private string mCustomData = string.Empty;
				private SocialPlugin.SNS mSns = SocialPlugin.SNS.NONE;
				private string mUid = string.Empty;
				
				
				//==============================================
				// Constructors.
				//==============================================
				
				public LeaderboardRow()
				{
				}
				
				/// <summary>
				/// Used by GetLeaderboardRows.
				/// </summary>
				public LeaderboardRow( int rank, int score, string displayName, string credential, string customData )
				{
					mRank = rank;
					mScore = score;
					mDisplayName = displayName;
					mCredential = credential;
					mCustomData = customData;
				}
			
				
				//==============================================
				// Methods.
				//==============================================			
				
				public int rank { get { return mRank; } }
				public int score { get { return mScore; } }
				public string displayName { get { return mDisplayName; } }
				public string credential { get { return mCredential; } }
				public string customData { get { return mCustomData; } }
				public SocialPlugin.SNS sns 
				{
					get { return mSns; } 
					set { mSns = value; }
				}
				public string uId
				{
					get { return mUid; }
					set { mUid = value; }
				}
				
				// For sort list of LeaderboardRow.
				//================================================================
				public static int SortByRank(LeaderboardRow a, LeaderboardRow b)
	    		{
					if ( a.mRank == 0 && b.mRank != 0 ){
						return 1; // b, a
					}else if ( a.mRank != 0 && b.mRank == 0 ){
						return -1; // a, b
					}else if ( a.mRank == 0 && b.mRank == 0 ){
						return 0;
					}else{
	        			return a.mRank.CompareTo(b.mRank);
					}
				}

				
				/// <summary>
				/// The read order must match Write exactly: sns as an int, rank, score, display
				/// name, credential, custom data, uid. Reordering either method corrupts data that
				/// is already saved.
				/// </summary>
				public void Read (BlogSerializer serializer)
				{
					int tmpSNS = 0;
					serializer.Read(ref tmpSNS);
					mSns = (SocialPlugin.SNS)tmpSNS;

					serializer.Read(ref mRank);
					serializer.Read(ref mScore);
					serializer.Read(ref mDisplayName);
					serializer.Read(ref mCredential);
					serializer.Read(ref mCustomData);
					serializer.Read(ref mUid);
				}
				
				public void Write (BlogSerializer serializer)
				{
					int tmpSNS = (int)mSns;
					serializer.Write(tmpSNS);

					serializer.Write(mRank);
					serializer.Write(mScore);
					serializer.Write(mDisplayName);
					serializer.Write(mCredential);
					serializer.Write(mCustomData);
					serializer.Write(mUid);
				}
			
		} // LeaderboardRow.
		
		
	
		//==============================================================================
		// LeaderboardRows class.
		//==============================================================================
		
		public class LeaderboardRows
		{
				//==============================================
				// Variables.
				//==============================================
				
				private int mTotalEntries = 0;
				private List<LeaderboardRow> mList = new List<LeaderboardRow>();
				
				
				//==============================================
				// Constructors.
				//==============================================
				
				public LeaderboardRows( List<LeaderboardRow> list, int totalEntries )
				{
					// Keeps the caller's list object rather than a copy.
					mList = list;
					mTotalEntries = totalEntries;
				}
			
				
				//==============================================
				// Methods.
				//==============================================			
				
				public List<LeaderboardRow> list { get { return mList; } }
				public int totalEntries { get { return mTotalEntries; } }
			
		} // LeaderboardRows.
		
		
	
		//==============================================================================
		// Leaderboard class.
		//==============================================================================
		
		public abstract class Leaderboard
		{
				//==============================================
				// Delegates.
				//==============================================
				
				public delegate void OnQueryResult( bool succeeded, LeaderboardUI.ErrorType errorCode );
				
				
				//==============================================
				// Variables.
				//==============================================
				
				protected string mContestName = string.Empty;
				/// <summary>
				/// Used as the step for both page offsets.
				/// </summary>
				protected int mEntriesPerPage = 10;
				
				protected int mTotalEntries = 0;
				/// <summary>
				/// Null after Reset until a result arrives.
				/// </summary>
				protected List<LeaderboardRow> mList = null;
				
				/// <summary>
				/// Index of the first row of the current page.
				/// </summary>
				protected int mOffset = 0;
				
				/// <summary>
				/// Callback for the query in progress, consumed by SendQueryResult.
				/// </summary>
				protected OnQueryResult mOnQueryResult = null;
				
				
				//==============================================
				// Constructors.
				//==============================================
				
				public Leaderboard( string contestName, int entriesPerPage )
				{
					mContestName = contestName;
					mEntriesPerPage = entriesPerPage;
				}
			
				
				//==============================================
				// Methods.
				//==============================================			
				
				public List<LeaderboardRow> list { get { return mList; } }
				public int totalEntries { get { return mTotalEntries; } }
				
				
				public abstract void Query( OnQueryResult onQueryResult );
				public abstract void QueryPageUp( OnQueryResult onQueryResult );
				public abstract void QueryPageDown( OnQueryResult onQueryResult );

				public abstract void Update();

			

				// Helper to respond to an async query.
				//================================================================
				protected void SendQueryResult( bool succeeded, LeaderboardUI.ErrorType errorCode )
				{
					// Just to be sure we only respond once to a query before
					// this delegate gets overwritten by a future query.
					if ( mOnQueryResult != null )
					{
						OnQueryResult tmpOnQueryResult = mOnQueryResult;
						mOnQueryResult = null;
						
						tmpOnQueryResult(succeeded,errorCode);
					}
				}
				
				
				// We keep a collection of rows each page. We can aggregate one or more pages
				// into a single list accesible via list property.
				//================================================================
				protected virtual void Reset()
				{
					mList = null;
					mTotalEntries = 0;
					
					mOffset = 0;
					
					mOnQueryResult = null;
				}
				
				
				//================================================================
				protected int GetPageDownOffset()
				{
					int maxOffset = Mathf.Max(mTotalEntries-1,0);
					int pageDownOffset = Mathf.Min(mOffset + mEntriesPerPage, maxOffset);
					return pageDownOffset;
				}

				//================================================================
				protected int GetPageUpOffset()
				{
					int pageUpOffset = Mathf.Max(mOffset - mEntriesPerPage, 0);
					return pageUpOffset;
				}
				
				//================================================================
				public virtual bool IsPageUpAvailable()
				{				
					return ( GetPageUpOffset() != mOffset );
				}
				
				
				public virtual bool IsPageDownAvailable()
				{
					return ( GetPageDownOffset() != mOffset );
				}
		} // Leaderboard.
		
		
		
		
		//==============================================================================
		// LeaderboardAll class.
		//==============================================================================
		
		public class LeaderboardAll : Leaderboard
		{
				//==============================================
				// Constructors.
				//==============================================
				
				public LeaderboardAll( string contestName, int entriesPerPage ) : base(contestName,entriesPerPage)
				{
				}

				
				//==============================================
				// Methods.
				//==============================================			
				
				//==============================================
				public override void Query( OnQueryResult onQueryResult )
				{
					Query(0,onQueryResult);
				}
				
				/// <summary>
				/// Reset empties the list before the request, so list is null until OnResult runs.
				/// An empty entry name asks for the whole contest at the given offset and page
				/// size.
				/// </summary>
				protected virtual void Query( int offset, OnQueryResult onQueryResult )
				{
					Reset();

					mOnQueryResult = onQueryResult;
					mOffset = offset;
					
					FederationPlugin.GetLeaderboard(FederationPlugin.Account.iPhone,mContestName,string.Empty,mOffset,mEntriesPerPage,OnResult);
				}

				public override void Update()
				{
				}

				
				
				//==============================================	
				protected void OnResult( FederationPlugin.RequestResult result )
				{
					bool succeeded = false;
					LeaderboardUI.ErrorType errorCode = LeaderboardUI.ErrorType.Unknown;
					
					if ( result.succeeded ){
						LeaderboardRows rows = LeaderboardManager.GetLeaderboardRows(result.data);
						
						if ( rows != null ){
							mTotalEntries = rows.totalEntries;
							mList = rows.list;
							
							succeeded = true;
						
							errorCode = LeaderboardUI.ErrorType.None;
						}
						
						if(mList.Count == 0) 
						{
							succeeded = false;
							errorCode = LeaderboardUI.ErrorType.NotInContest;
						}
					}else if ( result.errorCode == 404 ){
						// Online code returns a 404 when the contest is empty.
						// So we just empty the list.
						mTotalEntries = 0;
						mList = new List<LeaderboardRow>();
						
						succeeded = true;
					}
					
					SendQueryResult(succeeded,errorCode);
				}
				
				
				//==============================================
				public override void QueryPageUp( OnQueryResult onQueryResult )
				{
					// Each page move is a new server request at the new offset.
					Query(GetPageUpOffset(),onQueryResult);
				}
				
				public override void QueryPageDown( OnQueryResult onQueryResult )
				{
					Query(GetPageDownOffset(),onQueryResult);
				}
				
				
		} // LeaderboardAll.
		
		
		
		
		//==============================================================================
		// LeaderboardMe class.
		//==============================================================================
		
		public class LeaderboardMe : LeaderboardAll
		{
				//==============================================
				// Constructors.
				//==============================================
				
				public LeaderboardMe( string contestName, int entriesPerPage ) : base(contestName,entriesPerPage)
				{
				}

				
				//==============================================
				// Methods.
				//==============================================
				
				protected override void Query( int offset, OnQueryResult onQueryResult )
				{
					Reset();

					mOnQueryResult = onQueryResult;
					mOffset = offset;
					
					ContestManager.ContestEntry entry = ContestManager.CreateContestEntry();
					
					if ( entry != null ){
						FederationPlugin.GetLeaderboard(FederationPlugin.Account.iPhone,mContestName,entry.entryName,mOffset,mEntriesPerPage,OnResult);
					}else{
						// There's no queue list.
						// So no leaderboard entry for me.
						SendQueryResult(false,LeaderboardUI.ErrorType.Unknown);
					}	
				}
				
				
				//==============================================
				public override bool IsPageUpAvailable()
				{				
					// Paging is switched off for this leaderboard, although the inherited page
					// queries still send requests if called.
					return false;
				}
				
				
				public override bool IsPageDownAvailable()
				{
					return false;
				}
		} // LeaderboardMe.
		
		
		
	
		//==============================================================================
		// LeaderboardFriends class.
		//==============================================================================
		
		public class LeaderboardFriends : Leaderboard
		{
				//==============================================
				// Variables.
				//==============================================

				private const int mOutOfTimeInterval = 10; // sec

				private List<LeaderboardRow> mCachedList = null;
				
				/// <summary>
				/// Set by the one-argument Query and cleared by Update when it starts the real
				/// query.
				/// </summary>
				bool mNeedSendQuery = false;

				/// <summary>
				/// Holds the caller's callback while waiting, kept apart from mOnQueryResult, which
				/// the next Reset clears.
				/// </summary>
				OnQueryResult mQueryResult = null;
				/// <summary>
				/// Second of the minute, 0 to 59, at which waiting began.
				/// </summary>
				private int mOutOfTimeTimer = 0;

				private bool mRestrictToOnePage = true;
				
				
				//==============================================
				// Constructors.
				//==============================================
				
				public LeaderboardFriends( string contestName, int entriesPerPage ) : base(contestName,entriesPerPage)
				{
				}
			
				
				//==============================================
				// Methods.
				//==============================================
				
				protected override void Reset()
				{
					base.Reset();
					
					mCachedList = null;
				}
				
				/// <summary>
				/// Runs only while a query is waiting, and the owner must call it repeatedly.
				/// Elapsed time is taken from the seconds field and wrapped across a minute
				/// boundary: a start at 58 and a reading of 3 give -55 + 60 = 5. This works only
				/// for waits under a minute.
				/// </summary>
				public override void Update()
				{
					if(mNeedSendQuery)
					{
						int timeElapsed = Tools.GetCurrentTime().Second - mOutOfTimeTimer;
						if(timeElapsed < 0)
						{
							timeElapsed += 60;
						}
						// On even elapsed seconds, the shared follower list is checked under its
						// lock on every call during that second, and the query starts as soon as
						// the list has rows.
						if(timeElapsed % 2 ==0)
						{
							lock(CharacterLoadController.FollowerLeaderboardLock)
							{
								if(CharacterLoadController.mFollowerLeaderboard.Count > 0)
								{
									mNeedSendQuery = false;
									Query(mQueryResult,true,true);
									return;
								}
							}
						}
						
						// After the timeout the query starts anyway; OnResult then reports
						// FollowersNotLoadedYet if the list is still empty.
						if(timeElapsed >= mOutOfTimeInterval)
						{
							mNeedSendQuery = false;
							Query(mQueryResult,true,true);
							return;
						}
					}
				}
				
				
				//==============================================
				public override void Query( OnQueryResult onQueryResult )
				{
					mQueryResult = onQueryResult;
					mOutOfTimeTimer = Tools.GetCurrentTime().Second;
					mNeedSendQuery = true;
					
					
					CharacterLoadController.ReUpdateLeaderboardFollowersList();
				}
				
				
				
				public void Query( OnQueryResult onQueryResult, bool includeSelf, bool restrictToOnePage )
				{
					Reset();

					mOnQueryResult = onQueryResult;
					mRestrictToOnePage = restrictToOnePage;

					mOffset = 0;
					// Overrides the page size given to the constructor; all later paging of the
					// cache uses 5.
					mEntriesPerPage = 5;
					
					ContestManager.ContestEntry entry = ContestManager.CreateContestEntry();
						
					// Fetches only one row with this device's entry name, just to check that login
					// and authentication succeed; the friends' rows come from the follower
					// leaderboard, not from this request. As in LeaderboardMe, a missing entry
					// fires the failure callback at once.
					if ( entry != null ){
						FederationPlugin.GetLeaderboard(FederationPlugin.Account.iPhone,mContestName,entry.entryName,0,1,OnResult);	// Query one just to check the result of login and authentication to federation
					}else{
						SendQueryResult(false,LeaderboardUI.ErrorType.Unknown);
					}
				}
				
				//==============================================	
				protected void OnResult( FederationPlugin.RequestResult result )
				{
					bool succeeded = false;
					LeaderboardUI.ErrorType errorCode = LeaderboardUI.ErrorType.Unknown;
					mCachedList = new List<LeaderboardRow>();

					int followerCount = 0;
					if ( !FacebookNetwork.Instance.IsLoggedIn () && !LanvoNoNetwork.Instance.IsLoggedIn() )
					{
						//Not logged in
						mTotalEntries = 0;
						mList = new List<LeaderboardRow>();
						succeeded = false;
						errorCode = LeaderboardUI.ErrorType.NotInSocialNetwork;			
						SendQueryResult(succeeded,errorCode);
						return;
					}
					
					lock(FacebookNetwork.Instance.FollowerLock)
						followerCount += FacebookNetwork.Instance.followers.Count;
					
					lock(LanvoNoNetwork.Instance.FollowerLock)
						followerCount += LanvoNoNetwork.Instance.followers.Count;
			

					if(followerCount == 0)
					{
						mTotalEntries = 0;
						mList = new List<LeaderboardRow>();
						succeeded = false;
						errorCode = LeaderboardUI.ErrorType.DontHaveFollowers;
						
						SendQueryResult(succeeded,errorCode);
						return;
					}
					
					// The rows are copied under the same lock Update uses, so later changes to the
					// shared list don't touch the cache.
					lock(CharacterLoadController.FollowerLeaderboardLock)
					{
						foreach(LeaderboardRow row in CharacterLoadController.mFollowerLeaderboard)
						{
							mCachedList.Add(row);
						}
					}
						


					if(mCachedList.Count == 0)
					{
						mTotalEntries = 0;
						mList = new List<LeaderboardRow>();
						succeeded = false;
						errorCode = LeaderboardUI.ErrorType.FollowersNotLoadedYet;
						
						SendQueryResult(succeeded,errorCode);
						return;
					}
					
					// Add entry of this device to cachedList
					if( result.succeeded)
					{
						// Added only when the response holds exactly one row.
						LeaderboardRow rows = LeaderboardManager.GetLeaderboardRow(result.data);
						
						if ( rows != null ){
							mCachedList.Add(rows);
						}
					}

					
					if ( mCachedList.Count> 0 ){
						mTotalEntries = mCachedList.Count;
						// Sorting here, after this device's row is added, puts that row among the
						// followers by rank, with unranked rows last.
						mCachedList.Sort(LeaderboardRow.SortByRank);

						UpdateListFromCache();

						succeeded = true;
					}else{
						mTotalEntries = 0;
						mList = new List<LeaderboardRow>();
						succeeded = false;
					}
					
					
					// On success, errorCode is still Unknown at this point.
					SendQueryResult(succeeded,errorCode);
				}
			
				
				// Copy only one page of entries.
				//==============================================
				private void UpdateListFromCache()
				{				
					if ( mCachedList != null ){			
						mList = new List<LeaderboardRow>();
						if(mRestrictToOnePage)
						{
							for ( int i=mOffset; i<mOffset+mEntriesPerPage; ++i )
							{
								if ( i>=0 && i<mCachedList.Count ){
									mList.Add(mCachedList[i]);
								}else{
									break;
								}
							}
						}
						else
						{
							for (int i = 0;i < mCachedList.Count; ++i)
							{
								mList.Add(mCachedList[i]);
								
							}
						}



					}
				}
				
				
				//==============================================
				public override void QueryPageUp( OnQueryResult onQueryResult )
				{	
					mOnQueryResult = onQueryResult;
					mOffset = GetPageUpOffset();
					
					UpdateListFromCache();
					
					SendQueryResult(true,LeaderboardUI.ErrorType.None);
				}
				
				
				public override void QueryPageDown( OnQueryResult onQueryResult )
				{
					// mTotalEntries equals the cache size, so the page-down clamp stops at the
					// last cached row.
					mOnQueryResult = onQueryResult;
					mOffset = GetPageDownOffset();
					
					UpdateListFromCache();
					
					SendQueryResult(true,LeaderboardUI.ErrorType.None);
				}
				
				
		} // LeaderboardFriends.
		
		
}
