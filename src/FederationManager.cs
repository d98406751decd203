/*
 * Runs the game's federation work through one shared MonoBehaviour that holds two social accounts
 * and one iPhone account. Each account owns authorization tasks for its services and, once a
 * service is authorized, the tasks that depend on it: permissions, push registration, message and
 * gift pulls, and uploads. Awake restores the saved iPhone login and sets a start flag. The first
 * Update then builds every account's tasks plus the service-location tasks. Each later frame,
 * while enabled, ticks location, then authorization, then authorized work. AddPermissionsTask
 * queues one permission request per follower and sends them one at a time, with a delay after any
 * failure.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FederationManager : Blog.BlogSerializer.SerializableMonoBehaviour
{
	/// <summary>
	/// Set by the Instance getter; OnDestroy clears it only when the destroyed object is this one.
	/// </summary>
	private static FederationManager sInstance;
	private SocialAccount mFacebookAccount = null;
	private SocialAccount mLanvoNoAccount = null;
	private IPhoneAccount mIPhoneAccount = null;
	private FederationPlugin.Login mIPhoneLogin;
	/// <summary>
	/// Rebuilt from scratch on the first Update after Awake and ticked every enabled frame after
	/// that.
	/// </summary>
	private List<GetServiceLocationTask> mLocateTasks = new List<GetServiceLocationTask>();
	/// <summary>
	/// Set in Awake and consumed by Update, so task creation happens after Load has restored the
	/// iPhone login. SocialAccount.CreateTasks reads that login.
	/// </summary>
	private bool mStartTask = false;
	
	/// <summary>
	/// Requires an object named "_Persistent Objects" in the scene. Otherwise GameObject.Find
	/// returns null and reading its transform throws. AddComponent runs Awake before sInstance is
	/// assigned, which is why Awake accepts a null sInstance.
	/// </summary>
	public static FederationManager Instance { 
		get {
			if (sInstance == null) {
				{
					GameObject go = new GameObject("_FederationManager");
					Transform objectsParent = GameObject.Find("_Persistent Objects").transform;
					go.transform.parent = objectsParent;
					sInstance = go.AddComponent<FederationManager>();
				}
			}
			return sInstance;
		}
	}

	/// <summary>
	/// Any SNS value other than the two handled cases, NONE included, returns null.
	/// </summary>
	public static SocialAccount GetSocialAccount(SocialPlugin.SNS sns) {
		SocialAccount socialAccount = null;
		if (Instance != null) {
			switch (sns) {
			case SocialPlugin.SNS.FACEBOOK:
				socialAccount = Instance.mFacebookAccount;
				break;
			case SocialPlugin.SNS.LANVONO:
				socialAccount = Instance.mLanvoNoAccount;
				break;
			}
		}
		return socialAccount;
	}

	/// <summary>
	/// Gates only the per-frame ticking in Update; the one-time task creation on the first Update
	/// still runs when this is false.
	/// </summary>
	public static bool sIsEnabled = true;

	/// <summary>
	/// When no username has been loaded, a unique login is generated into the field. It is then
	/// persisted by Write on the next profile save.
	/// </summary>
	public FederationPlugin.Login iPhoneLogin { get { 
			if (string.IsNullOrEmpty(mIPhoneLogin.username)) {
				FederationPlugin.CreateUniqueLogin(ref mIPhoneLogin);
			}
			return mIPhoneLogin;
		} }	

	public SocialAccount facebookAccount { get { return mFacebookAccount; } }
	public SocialAccount lanvonoAccount { get { return mLanvoNoAccount; } }
	public IPhoneAccount iphoneAccount { get { return mIPhoneAccount; } }

	/// <summary>
	/// Holds gifts already pulled from the plugin and deleted there but not yet applied, plus the
	/// deduplicated UIDs and names of their givers.
	/// </summary>
	public class GiftCollection {
		public List<FederationPlugin.Gift> gifts = new List<FederationPlugin.Gift>();
		public List<string> giftGiverUIDs = new List<string>();
		public List<string> giftGiverNames = new List<string>();
	}
	
	/// <summary>
	/// Only builds the account objects; their tasks are created later on the first Update.
	/// </summary>
	public FederationManager() {
		mFacebookAccount = new SocialAccount(this, FederationPlugin.Account.Facebook, SocialPlugin.SNS.FACEBOOK);
		mLanvoNoAccount = new SocialAccount(this, FederationPlugin.Account.LanvoNo, SocialPlugin.SNS.LANVONO);
		mIPhoneAccount = new IPhoneAccount(this);
	}

	#region Asynch tasks
	
	/// <summary>
	/// Base for one-shot plugin requests: subclasses send a request from OnUpdate and pass OnResult
	/// as its callback to record the outcome.
	/// </summary>
	public abstract class AsyncTask {
		public enum State {
			None,
			InProgress,
			Failed,
			Succeeded,
		}
		protected FederationPlugin.Account mAccount;
		protected State mState = State.None;
		/// <summary>
		/// Counts down in seconds of frame time; zero means a retry is allowed.
		/// </summary>
		protected float mRetryTimer = 0;
		protected float mRetryInterval = 30;
		
		public AsyncTask(FederationPlugin.Account account) {
			mAccount = account;
		}
		
		public State state { get { return mState; } }
		
		/// <summary>
		/// The timer is decremented before OnUpdate, so a subclass checking CanRetry sees this
		/// frame's value.
		/// </summary>
		public void Update() {
			UpdateRetryTimer();
			OnUpdate();
		}
		
		protected void UpdateRetryTimer() {
			if (mRetryTimer > 0.0f) {
				// Clamped at zero: a timer of 0.5 with a deltaTime of 0.7 becomes 0, not -0.2.
				mRetryTimer = Mathf.Max(mRetryTimer-Time.deltaTime, 0.0f);
			}
		}
		
		protected void ResetRetryTimer() {
			mRetryTimer = mRetryInterval;
		}
		
		protected bool CanRetry() {
			return mRetryTimer <= 0.0f;
		}
		
		protected abstract void OnUpdate();
		
		/// <summary>
		/// A failure starts the retry countdown. Of the tasks shown here, only AddPermissionTask
		/// leaves Failed, and only when its owner updates it again.
		/// </summary>
		protected void OnResult(FederationPlugin.RequestResult result) {
			
			if (this is UploadCharacterInformationTask) {
				NativeUtils.NativeLog(string.Format("[Character information] Upload result = {0}.\n", result.succeeded));
			}

			if (result.succeeded) {
				mState = State.Succeeded;
			} else {
				ResetRetryTimer();
				mState = State.Failed;
			}
		}
	}
	
	/// <summary>
	/// Groups the per-service authorization tasks of one plugin account with the follow-on tasks
	/// that need those authorizations.
	/// </summary>
	public abstract class Account {
		protected FederationPlugin.Account mAccount;
		protected FederationManager mFederationManager;

		protected AuthorizationTask mAuthService = null;
		protected AuthorizationTask mMessageService = null;

		protected AuthorizationTask mStorageService = null;
		protected RegisterApnsTask mRegisterApnsTask = null;
		protected AddPermissionsTask mAddPermissionsTask = null;

		public Account(FederationManager federationManager, FederationPlugin.Account account) {
			mAccount = account;
			mFederationManager = federationManager;
			
			// Built in the constructor, unlike the other tasks, so UpdateTasks can read
			// isAuthorized without a null check.
			mAuthService = new AuthorizationTask(federationManager, mAccount, FederationPlugin.Service.Auth, FederationPlugin.Service.Auth);
			mMessageService = new AuthorizationTask(federationManager, mAccount, FederationPlugin.Service.Message, FederationPlugin.Service.Message);
			mStorageService = new AuthorizationTask(federationManager, mAccount, FederationPlugin.Service.Storage, FederationPlugin.Service.Storage);
		}

		public abstract SocialPlugin.SNS GetAddPermissionFilter();

		/// <summary>
		/// The AddPermissionsTask constructor subscribes to friend updates and queries the networks
		/// immediately.
		/// </summary>
		public virtual void CreateTasks() {
			mRegisterApnsTask = new RegisterApnsTask(mAccount);
			mAddPermissionsTask = new AddPermissionsTask(mAccount, GetAddPermissionFilter());
		}

		// While we are still authorizing these services, do the authorizing service tasks
		public virtual void UpdateAuthorization() {
			if (mAuthService != null) {
				mAuthService.Update();
			}
			
			if (mMessageService != null) {
				mMessageService.Update();
			}
			
			if (mStorageService != null) {
				mStorageService.Update();
			}
		}
		
		/// <summary>
		/// Each of these three hooks runs only from UpdateTasks, once its matching service reports
		/// authorized.
		/// </summary>
		public virtual void UpdateAuthServiceTasks() {
			if (mAddPermissionsTask != null) {
				mAddPermissionsTask.Update();
			}
		}
		
		public virtual void UpdateMessageServiceTasks() {
			if (mRegisterApnsTask != null) {
				mRegisterApnsTask.Update();
			}
		}
		
		public virtual void UpdateStorageServiceTasks() {
		}
		
		// Once we are authorized for each service, do the relevant tasks
		public void UpdateTasks() {
			if (mAuthService.isAuthorized) {
				UpdateAuthServiceTasks();
			}
			
			if (mMessageService.isAuthorized) {
				UpdateMessageServiceTasks();
			}
			
			if (mStorageService.isAuthorized) {
				{
					UpdateStorageServiceTasks();
				}
			}
		}
	}
	
	/// <summary>
	/// Account for a single social network; mSNS supplies the credential and permission filter and
	/// selects the network for gift notifications.
	/// </summary>
	public class SocialAccount : Account {
		protected SocialPlugin.SNS mSNS = SocialPlugin.SNS.NONE;
		protected UploadIPhoneIDTask mUploadIPhoneIDTask = null;
		protected GetMessagesTask mGetMessagesTask = null;
		protected GetMessagesTask mGetSecureMessagesTask = null;
		protected GiftCollection mInternalGifts = new GiftCollection();
		protected GiftCollection mExternalGifts = new GiftCollection();

		public SocialAccount(FederationManager federationManager, FederationPlugin.Account account, SocialPlugin.SNS sns) : base(federationManager, account) {
			mSNS = sns;
		}
		
		public override SocialPlugin.SNS GetAddPermissionFilter() {
			return mSNS;
		}
		
		public override void CreateTasks() {
			base.CreateTasks();
			
			if (mFederationManager != null) {
				// Reading iPhoneLogin may create a new unique login if none was loaded.
				mUploadIPhoneIDTask = new UploadIPhoneIDTask(mAccount, mFederationManager.iPhoneLogin.username);
			}

			mGetMessagesTask = new GetMessagesTask(mAccount, GetMessagesTask.Inbox.Default);
			mGetSecureMessagesTask = new GetMessagesTask(mAccount, GetMessagesTask.Inbox.Secure);
		}
		
		public override void UpdateMessageServiceTasks() {
			base.UpdateMessageServiceTasks();
			if (mGetMessagesTask != null) {
				mGetMessagesTask.Update();
			}
			if (mGetSecureMessagesTask != null) {
				mGetSecureMessagesTask.Update();
			}

			// Each call also processes both of this account's collections, not just the one passed
			// in.
			CheckForGifts(false, mInternalGifts);
			CheckForGifts(true, mExternalGifts);
		}
		
		public override void UpdateStorageServiceTasks() {
			base.UpdateStorageServiceTasks();
			if (mUploadIPhoneIDTask != null) {
				mUploadIPhoneIDTask.Update();
			}
		}
		
		public void AuthorizeWithFriend(FederationPlugin.Credential friendCredential, string friendUID, FederationPlugin.OnRequestResult resultDelegate) {
			// Asks for storage authorization on behalf of the friend UID, using the friend's
			// credential.
			FederationPlugin.AuthorizeWithFriend(mAccount, FederationPlugin.ToCredential(mSNS), FederationPlugin.Service.Storage, string.Empty, string.Empty, friendUID, friendCredential, resultDelegate);
		}
		
		public bool CanDownloadBlog() {
			return (mStorageService != null && mStorageService.isAuthorized);
		}

		public void GetIPhoneID(FederationPlugin.Credential friendCredential, string friendUID, FederationPlugin.OnRequestResult resultDelegate) {
			FederationPlugin.GetFriendData(mAccount, friendUID, "IPhoneID", resultDelegate);
		}
		
		/// <summary>
		/// These download methods differ only in the friend data key they request.
		/// </summary>
		public void DownloadBlog(FederationPlugin.Credential friendCredential, string friendUID, FederationPlugin.OnRequestResult resultDelegate) {
			FederationPlugin.GetFriendData(mAccount, friendUID, "Blog", resultDelegate);
		}

		public void DownloadCharacterInfo(FederationPlugin.Credential friendCredential, string friendUID, FederationPlugin.OnRequestResult resultDelegate) {
			FederationPlugin.GetFriendData(mAccount, friendUID, "character_information", resultDelegate);
		}

		public void SendGift(string to, GiftManager.GiftType giftType, FederationPlugin.OnRequestResult resultDelegate) {
			// Always sends a quantity of "1" and names the gift by the GiftType name. ParseGift on
			// the receiving side compares that name case-insensitively.
			FederationPlugin.SendGift(mAccount, FederationPlugin.ToCredential(mSNS), FederationPlugin.ToCredential(mSNS), to, SocialPlugin.SNS_GetName(mSNS), SocialPlugin.SNS_GetUID(mSNS), giftType.ToString(), "1", string.Empty, false, resultDelegate);
		}

		public void SendShowdownResult(string to, string message, FederationPlugin.OnRequestResult resultDelegate) {
			FederationPlugin.SendShowdownResult(mAccount, FederationPlugin.ToCredential(mSNS), FederationPlugin.ToCredential(mSNS), to, SocialPlugin.SNS_GetName(mSNS), SocialPlugin.SNS_GetUID(mSNS), message, resultDelegate);
		}
		
		/// <summary>
		/// Does nothing if no SocialNetwork exists for mSNS.
		/// </summary>
		public void SendGiftPN(string to) {
			SocialNetwork network = SocialNetwork.GetNetwork(mSNS);
			if (network != null) {
				string title = string.Empty;
				string locKey = network.giftPNActionLocKey;
				string locFormatKey = "PN_FOLLOWERGIFT";
				string locFormatArg = string.Empty;
				string locActionArg = string.Empty;
				string sender = SocialPlugin.SNS_GetName(mSNS);
				// With a known sender the named format key is used and the name is its argument;
				// otherwise the plain key is sent with an empty argument.
				if (!String.IsNullOrEmpty(sender)) {
					locFormatKey = "PN_FOLLOWERGIFT_NAME";
					locFormatArg = sender;
				}
				FederationPlugin.SendApnsMessage(mAccount, FederationPlugin.ToCredential(mSNS), to, sender, title, PushNotificationPlugin.GetDefaultSound(), locKey, locFormatKey, locFormatArg, locActionArg, null);
			}
		}
		
		public void OnReceivedRemotePN(PushNotificationPlugin.RemotePNType type, string info, bool gameHasStarted) {
			NativeUtils.NativeLog("[Send Message] ReceiveRomotePN");
			SocialNetwork network = SocialNetwork.GetNetwork(mSNS);
			// Only a custom-type notification whose info contains this network's gift action key
			// triggers a recheck, and only of the default inbox. Info must be non-null when that
			// network exists.
			if (type == PushNotificationPlugin.RemotePNType.REMOTE_PN_TYPE_CUSTOM && network != null && info.Contains(network.giftPNActionLocKey)) {
				NativeUtils.NativeLog("[Send Message] ReceiveRomotePN info " + info);
				if (mGetMessagesTask != null) {
					mGetMessagesTask.RecheckMessages();
				}
			}
		}
		
		public bool CanSendGifts() {
			return mMessageService.isAuthorized;
		}
		
		/// <summary>
		/// Pulls from the plugin only when the collection is empty, so gifts still waiting to be
		/// applied are not pulled twice.
		/// </summary>
		public void CheckForGifts(bool isExternal, GiftCollection giftCollection) {
			if (giftCollection != null && giftCollection.gifts != null && giftCollection.giftGiverUIDs != null && giftCollection.giftGiverNames != null) {
				if (giftCollection.gifts.Count == 0) {
					uint numGifts = isExternal ? FederationPlugin.GetNumGiftsSecure(mAccount) : FederationPlugin.GetNumGifts(mAccount);
					if (numGifts > 0) {
						for (uint i = 0; i < numGifts; i++) {
							// A null gift is skipped, but its index is still deleted below.
							FederationPlugin.Gift gift = isExternal ? FederationPlugin.GetGiftSecure(mAccount, i) : FederationPlugin.GetGift(mAccount, i);
							if (gift != null) {
								giftCollection.gifts.Add(gift);
							}
						}
						{
							// Deletes from the highest index down so the lower indices stay valid;
							// with three gifts it deletes 2, 1, then 0. The gifts now exist only
							// in this collection until applied.
							int i = (int) numGifts;
							while (--i >= 0) {
								if (isExternal) {
									FederationPlugin.DeleteGiftSecure(mAccount, (uint ) i, null);
								} else {
									FederationPlugin.DeleteGift(mAccount, (uint ) i, null);
								}
							}
						}
					}
				}
				
				GiftManager giftManager = GiftManager.Instance;
				if (giftManager != null) {
					ProcessInternalGifts(mInternalGifts);
					ProcessExternalGifts(mExternalGifts);
				}
			}
		}

		/// <summary>
		/// Returns true only when the value parses as a uint and the name matches one of four
		/// GiftType names, ignoring case. For name "coinpack" and value "2", numCoinGifts grows by
		/// 2 and COIN is appended. A rejected gift appends no item ID.
		/// </summary>
		private bool ParseGift(FederationPlugin.Gift gift, ref uint numCoinGifts, ref uint numConfidenceGifts, ref uint numEnergyGifts, ref uint numDiamonds, ref List<int> itemIDs)
		{
			bool founGift = false;
			if (gift != null && gift.name != null && gift.value != null) {
				uint giftCount = 0;
				if (UInt32.TryParse(gift.value, out giftCount)) {
					if (gift.name.ToUpper() == GiftManager.GiftType.CoinPack.ToString().ToUpper()) {
                        int itemID = (int)BITrackingManager.ItemIDs.COIN;
                        itemIDs.Add(itemID);
						numCoinGifts += giftCount;
						founGift = true;
						OpengraphManager.PostTimeline(OpengraphManager.Types.FreeBee_Receive, new string[]{gift.from, GiftManager.GiftType.CoinPack.ToString()});
					} else if (gift.name.ToUpper()== GiftManager.GiftType.SmallConfidenceDrink.ToString().ToUpper()) {
                        int itemID = (int)BITrackingManager.ItemIDs.CONFIDENCE;
                        itemIDs.Add(itemID);
						numConfidenceGifts += giftCount;
						founGift = true;
						OpengraphManager.PostTimeline(OpengraphManager.Types.FreeBee_Receive, new string[]{gift.from, GiftManager.GiftType.SmallConfidenceDrink.ToString()});
					} else if (gift.name.ToUpper() == GiftManager.GiftType.SmallEnergyDrink.ToString().ToUpper()) {
                        int itemID = (int)BITrackingManager.ItemIDs.ENERGY;
                        itemIDs.Add(itemID);
						numEnergyGifts += giftCount;
						founGift = true;
						OpengraphManager.PostTimeline(OpengraphManager.Types.FreeBee_Receive, new string[]{gift.from, GiftManager.GiftType.SmallEnergyDrink.ToString()});
					} else if (gift.name.ToUpper() == GiftManager.GiftType.Diamonds.ToString().ToUpper()) {
                        int itemID = (int)BITrackingManager.ItemIDs.PREMIUM;
                        itemIDs.Add(itemID);
						numDiamonds += giftCount;
						founGift = true;
						OpengraphManager.PostTimeline(OpengraphManager.Types.FreeBee_Receive, new string[]{gift.from, GiftManager.GiftType.Diamonds.ToString()});
					} else {
						Debug.Log("Unrecognized gift: " + gift.name);
					}	
				} else {
					Debug.Log("Invalid gift value: " + gift.value);
				}
			}
			
			return founGift;
		}
		
		/// <summary>
		/// Sums every gift in the collection into one ApplyGifts call. If that call returns false,
		/// the gifts stay and are retried on a later call.
		/// </summary>
		public void ProcessInternalGifts(GiftCollection giftCollection) {
			GiftManager giftManager = GiftManager.Instance;
			if (giftManager != null && giftCollection != null && giftCollection.gifts != null && giftCollection.giftGiverUIDs != null && giftCollection.giftGiverNames != null) {
				if (giftCollection.gifts.Count > 0) {
					uint numCoinGift = 0;
					uint numConfidenceGift = 0;
					uint numEnergyGift = 0;
					uint numDiamonds = 0;
					List<int> itemIDs = new List<int>();
					foreach (FederationPlugin.Gift gift in giftCollection.gifts) {
						if (gift != null) {
							if (ParseGift(gift, ref numCoinGift, ref numConfidenceGift, ref numEnergyGift, ref numDiamonds, ref itemIDs)) {
								// Giver lists are deduplicated, so repeated retries do not add the
								// same giver twice.
								if (!giftCollection.giftGiverUIDs.Contains(gift.fromUID)) {
									giftCollection.giftGiverUIDs.Add(gift.fromUID);
								}
								if (!giftCollection.giftGiverNames.Contains(gift.from)) {
									giftCollection.giftGiverNames.Add(gift.from);
								}
							}
						}
					}
					if (giftManager.ApplyGifts(mSNS, false, string.Empty, giftCollection.giftGiverUIDs, giftCollection.giftGiverNames, numCoinGift, numConfidenceGift, numEnergyGift, numDiamonds)) {
						{
							for (int j = 0; j < giftCollection.gifts.Count; ++j) {
								// itemIDs holds one entry per recognized gift. Tracking runs only
								// when every gift was recognized; otherwise no events are sent,
								// though the gifts are still cleared.
								if (itemIDs != null && itemIDs.Count == giftCollection.gifts.Count) {
									int numCoins = 0;
	                                if ((itemIDs[j] == (int)BITrackingManager.ItemIDs.COIN) && GiftManager.Instance) {
	                                    // Each coin gift reports numCoinsToGift coins regardless
	                                    // of the gift's count. numDiamonds below is the total for
	                                    // the whole batch.
	                                    numCoins = GiftManager.Instance.numCoinsToGift;
	                                }
									// Any SNS other than the two handled here is reported as
									// TATSU.
									int externalType = (int)BITrackingManager.ExternalTypes.TATSU;
									if (mSNS == SocialPlugin.SNS.FACEBOOK) {
										externalType = (int)BITrackingManager.ExternalTypes.FACEBOOK;
									} else if (mSNS == SocialPlugin.SNS.LANVONO) {
										externalType = (int)BITrackingManager.ExternalTypes.LANVONO;
									}
									FashionistaEventTracker.Instance.RegisterEvent("Received gift", new object[]{(int)externalType, GetBITrackingCategoryForGift(itemIDs[j]), (int)BITrackingManager.Screens.NOT_APPLICABLE, itemIDs[j], 2, (int)numDiamonds, numCoins});
								}
							}
						}
						// Emptying the collection lets the next CheckForGifts pull again.
						giftCollection.giftGiverUIDs.Clear();
						giftCollection.giftGiverNames.Clear();
						giftCollection.gifts.Clear();
					}
				}
			}
		}
	
		/// <summary>
		/// Applies each gift on its own, with its message and fresh counters. Gifts are removed
		/// only after the loop, so the list is not changed while it is being indexed.
		/// </summary>
		public void ProcessExternalGifts(GiftCollection giftCollection) {
			GiftManager giftManager = GiftManager.Instance;
			List<FederationPlugin.Gift> processedGifts = new List<FederationPlugin.Gift>();
			if (giftManager != null && giftCollection != null && giftCollection.gifts != null && giftCollection.giftGiverUIDs != null && giftCollection.giftGiverNames != null) {
				if (giftCollection.gifts.Count > 0 && processedGifts != null) {
					List<int> itemIDs = new List<int>();
					for (int i = 0; i < giftCollection.gifts.Count; ++i) {
						uint numCoinGift = 0;
						uint numConfidenceGift = 0;
						uint numEnergyGift = 0;
						uint numDiamonds = 0;
						if (giftCollection.gifts[i] != null) {
							if (ParseGift(giftCollection.gifts[i], ref numCoinGift, ref numConfidenceGift, ref numEnergyGift, ref numDiamonds, ref itemIDs)) {
								if (giftManager.ApplyGifts(mSNS, true, giftCollection.gifts[i].message, giftCollection.giftGiverUIDs, giftCollection.giftGiverNames, numCoinGift, numConfidenceGift, numEnergyGift, numDiamonds)) {
									// itemIDs accumulates across gifts. Its count equals i + 1
									// only if every gift up to i was recognized. If gift 0 was
									// unrecognized, gift 1 leaves a count of 1, not 2, so it is
									// not tracked.
									if (itemIDs != null && itemIDs.Count == (i + 1)) {
										int numCoins = 0;
	                                    if ((itemIDs[i] == (int)BITrackingManager.ItemIDs.COIN) && GiftManager.Instance) {
	                                        // Scales by the gift's count: a value of 3 reports 3
	                                        // times numCoinsToGift coins.
	                                        numCoins = ((int) numCoinGift) * GiftManager.Instance.numCoinsToGift;
	                                    }
										FashionistaEventTracker.Instance.RegisterEvent("Received gift", new object[]{(int)BITrackingManager.ExternalTypes.SHARE, GetBITrackingCategoryForGift(itemIDs[i]), (int)BITrackingManager.Screens.NOT_APPLICABLE, itemIDs[i], 0, (int)numDiamonds, numCoins});
									}
									processedGifts.Add(giftCollection.gifts[i]);
								}
							} else {
								// An unrecognized gift is removed without being applied. A
								// recognized gift whose ApplyGifts failed stays for a later call.
								processedGifts.Add(giftCollection.gifts[i]);
							}
						}
					}
					foreach (FederationPlugin.Gift gift in processedGifts) {
						giftCollection.gifts.Remove(gift);
					}
				}
			}
		}
		/// <summary>
		/// Returns OTHER for every item ID.
		/// </summary>
		private int GetBITrackingCategoryForGift(int itemID) {
		
			int category = (int)BITrackingManager.ItemCategories.OTHER;
			return category;
		}

	}

	/// <summary>
	/// Account for the device login. It adds two leaderboard authorization tasks and uploads the
	/// blog and character information once storage is authorized.
	/// </summary>
	public class IPhoneAccount : Account {
		protected AuthorizationTask mLeaderboardService = null;
		protected AuthorizationTask mLeaderboardOverrideService = null;

		protected UploadBlogTask mUploadBlogTask = null;
		protected UploadCharacterInformationTask mUploadCharacterInformationTask = null;

		public IPhoneAccount(FederationManager federationManager) : base(federationManager, FederationPlugin.Account.iPhone) {
			mLeaderboardService = new AuthorizationTask(federationManager, mAccount, FederationPlugin.Service.Leaderboard, FederationPlugin.Service.Leaderboard);
			// Both tasks authorize the Leaderboard service; this one passes LeaderboardOverride as
			// the second service.
			mLeaderboardOverrideService = new AuthorizationTask(federationManager, mAccount, FederationPlugin.Service.Leaderboard, FederationPlugin.Service.LeaderboardOverride);;
		}

		public override SocialPlugin.SNS GetAddPermissionFilter() {
			// NONE makes its AddPermissionsTask accept followers from every network.
			return SocialPlugin.SNS.NONE;
		}

		public override void CreateTasks() {
			base.CreateTasks();
			
			mUploadBlogTask = new UploadBlogTask(mAccount);

			mUploadCharacterInformationTask = new UploadCharacterInformationTask(mAccount);
		}
		
		public override void UpdateAuthorization() {
			base.UpdateAuthorization();
			if (mLeaderboardService != null) {
				mLeaderboardService.Update();
			}
			if (mLeaderboardOverrideService != null) {
				mLeaderboardOverrideService.Update();
			}
		}

		public override void UpdateStorageServiceTasks() {
			base.UpdateStorageServiceTasks();
			if (mUploadBlogTask != null) {
				mUploadBlogTask.Update();
			}

			if (mUploadCharacterInformationTask != null) {
				mUploadCharacterInformationTask.Update();
			}
		}
	}
	#endregion
	
	private void Awake() {
		// Subscribes when this is the current instance or none is set yet. During AddComponent in
		// the Instance getter the field is still null.
		if (sInstance == this || sInstance == null) {
			Profile.onAboutToSave += Save;
			PushNotificationPlugin.onReceivedRemotePN += OnReceivedRemotePN;
		}
		// Restores the saved login through Read before mStartTask lets the first Update create
		// tasks.
		Load(Profile.Instance);
		mStartTask = true;
	}
	
	private void OnDestroy() {
		if (sInstance == this) {
			sInstance = null;	
			Profile.onAboutToSave -= Save;
			PushNotificationPlugin.onReceivedRemotePN -= OnReceivedRemotePN;
		}
	}

	/// <summary>
	/// Key under which Read and Write store this object's data in the profile.
	/// </summary>
	protected override string profileKey { get { return "FederationManager"; } }
	
	protected override void Read(Blog.BlogSerializer serializer) {
		// Fields must be read in the same order Write emits them: username, then password.
		serializer.Read(ref mIPhoneLogin.username);
		serializer.Read(ref mIPhoneLogin.password);
	}
	
	protected override void Write(Blog.BlogSerializer serializer) {
		serializer.Write(mIPhoneLogin.username);
		serializer.Write(mIPhoneLogin.password);
	}
	
	private void Update() {
		if (mStartTask) {
			if (mFacebookAccount != null && mLanvoNoAccount != null && mIPhoneAccount != null) {
				// Runs once; the null check only guards against accounts that were never built.
				mFacebookAccount.CreateTasks();
				mLanvoNoAccount.CreateTasks();
				mIPhoneAccount.CreateTasks();
			}
			
			if (mLocateTasks != null) {
				mLocateTasks.Clear();
				// Four location tasks are built; the LeaderboardOverride service has no location
				// task of its own.
				mLocateTasks.Add(new GetServiceLocationTask(FederationPlugin.Service.Auth));
				mLocateTasks.Add(new GetServiceLocationTask(FederationPlugin.Service.Leaderboard));
				mLocateTasks.Add(new GetServiceLocationTask(FederationPlugin.Service.Message));
				mLocateTasks.Add(new GetServiceLocationTask(FederationPlugin.Service.Storage));
			}
			mStartTask = false;
		}
		
		if (sIsEnabled) {
			{
				// Per frame, location runs first, then authorization for all accounts, then the
				// work that authorized services allow.
				if (mFacebookAccount != null && mLanvoNoAccount != null && mIPhoneAccount != null) {
					if (mLocateTasks != null) {
						foreach (GetServiceLocationTask locateTask in mLocateTasks) {
							if (locateTask != null) {
								locateTask.Update();
							}
						}
					}
					
					mFacebookAccount.UpdateAuthorization();
					mLanvoNoAccount.UpdateAuthorization();
					mIPhoneAccount.UpdateAuthorization();

					mFacebookAccount.UpdateTasks();
					mLanvoNoAccount.UpdateTasks();
					mIPhoneAccount.UpdateTasks();
				}
			}
		}
	}
	
	private void OnReceivedRemotePN(PushNotificationPlugin.RemotePNType type, string info, bool gameHasStarted) {
		// Only the two social accounts react to remote notifications; the iPhone account has no
		// handler.
		if (mFacebookAccount != null && mLanvoNoAccount != null) {
			mFacebookAccount.OnReceivedRemotePN(type, info, gameHasStarted);
			mLanvoNoAccount.OnReceivedRemotePN(type, info, gameHasStarted);
		}
	}
}

/// <summary>
/// Queue of per-follower storage permission grants for one account, sent one at a time; failed
/// requests go to the back after a 30 second pause.
/// </summary>
public class AddPermissionsTask {
	/// <summary>
	/// Grants storage permission to one follower UID on one network. The inherited retry timer is
	/// reset on failure but not checked here; the owning queue's timer spaces the retries.
	/// </summary>
	public class AddPermissionTask : FederationManager.AsyncTask {
		private SocialPlugin.SNS mSNS;
		private string mUID;
		
		public AddPermissionTask(FederationPlugin.Account account, SocialPlugin.SNS sns, string uid) : base(account) {
			mSNS = sns;
			mUID = uid;
		}
		
		public SocialPlugin.SNS sns { get { return mSNS; } }
		
		protected override void OnUpdate() {
			switch (mState) {
			// The request is sent from the None state, and sent again from the Failed state when
			// the owning queue picks this task up once more.
			case State.None:
			case State.Failed:
				mState = State.InProgress;
				FederationPlugin.AddPermission(mAccount, mUID, FederationPlugin.ToCredential(mSNS), FederationPlugin.Service.Storage, OnResult);
				break;
			}
		}
	}

	private FederationPlugin.Account mAccount;
	private List<AddPermissionTask> mTasksToProcess = new List<AddPermissionTask>();
	private AddPermissionTask mCurrentTask = null;
	private float mRetryInterval = 30;
	private float mRetryTimer = 0;
	/// <summary>
	/// NONE accepts follower updates from every network; any other value accepts only that network.
	/// </summary>
	private SocialPlugin.SNS mSNSFilter = SocialPlugin.SNS.NONE;

	public AddPermissionsTask(FederationPlugin.Account account, SocialPlugin.SNS snsFilter) {
		mAccount = account;
		mSNSFilter = snsFilter;
		SocialNetwork.onFriendsUpdated += OnFriendsUpdated;
		// Seeds the queue from networks that already have followers, since earlier update events
		// were missed.
		QueryFriends();
	}
	
	public void OnFriendsUpdated(SocialPlugin.SNS sns, List<Friend> friends, List<Follower> followers) {
		CreateTasks(sns, friends, followers);
	}

	/// <summary>
	/// Replaces all queued tasks for the network with one task per non-null follower; the friends
	/// list is not used. An in-flight task for that network is dropped from tracking.
	/// </summary>
	public void CreateTasks(SocialPlugin.SNS sns, List<Friend> friends, List<Follower> followers) {
		if (mSNSFilter == SocialPlugin.SNS.NONE || mSNSFilter == sns) {
			DeleteTasks(sns);
			
			if (followers != null) {
				foreach (Follower follower in followers) {
					if (follower != null) {
						mTasksToProcess.Add(new AddPermissionTask(mAccount, sns, follower.uid));
					}
				}
			}
		}
	}

	private void DeleteTasks(SocialPlugin.SNS sns) {
		if (mCurrentTask != null && mCurrentTask.sns == sns) {
			mCurrentTask = null;
		}
		
		if (mTasksToProcess != null) {
			// Walks backward so RemoveAt does not shift entries still to be visited; null entries
			// are purged too.
			int i = mTasksToProcess.Count;
			while (--i >= 0) {
				AddPermissionTask task = mTasksToProcess[i];
				if (task != null && task.sns == sns) {
					mTasksToProcess.RemoveAt(i);
				} else if (task == null) {
					mTasksToProcess.RemoveAt(i);
				}
			}
		}
	}

	/// <summary>
	/// The network filter is applied inside CreateTasks, not here.
	/// </summary>
	private void QueryFriends() {
		{
			FacebookNetwork network = FacebookNetwork.Instance;
			if (network != null) {
				CreateTasks(network.sns, network.friends, network.followers);
			}
		}
		{
			LanvoNoNetwork network = LanvoNoNetwork.Instance;
			if (network != null) {
				CreateTasks(network.sns, network.friends, network.followers);
			}
		}
	}
	
	/// <summary>
	/// The current task is updated before a new one is picked, so a success frees the slot and the
	/// next task starts the same frame. After a failure the next start waits until the 30 second
	/// timer reaches zero.
	/// </summary>
	public void Update() {
		if (mTasksToProcess != null) {
			UpdateCurrentTask();
			if (mRetryTimer > 0) {
				mRetryTimer = Mathf.Max(mRetryTimer - Time.deltaTime, 0.0f);
			}
			if (mRetryTimer <= 0.0f && mCurrentTask == null && mTasksToProcess.Count > 0) {
				mCurrentTask = mTasksToProcess[0];
				mTasksToProcess.Remove(mCurrentTask);
			}
		}
	}

	private void UpdateCurrentTask() {
		if (mCurrentTask != null && mTasksToProcess != null) {
			mCurrentTask.Update();
			if (mCurrentTask.state == FederationManager.AsyncTask.State.Succeeded) {
				mCurrentTask = null;
			} else if (mCurrentTask.state == FederationManager.AsyncTask.State.Failed) {
				// Appending the failed task sends it to the back, so every other queued follower
				// gets a turn before it is retried.
				mTasksToProcess.Add(mCurrentTask);
				mCurrentTask = null;
				mRetryTimer = mRetryInterval;
			}
		}
	}
}
