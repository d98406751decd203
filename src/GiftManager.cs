/*
 * Sends gifts to friends on social networks and tracks each send, so the same recipient can't get
 * another gift within giftIntervalInHours. It also pays the sender a capped coin reward for each
 * successful send. SendGift creates a GiftInfo, stores it in mGiftsSent and hands its
 * OnRequestResult to the social account. That callback marks the gift Sent or Failed, asks the
 * single GiftManager instance for a reward and reports to the caller's delegate. ApplyGifts
 * handles the receiving side, turning gift counts into coins, diamonds and consumable items.
 * Reward timestamps and the sent-gift list are saved under the "GiftManager" profile key whenever
 * the profile is about to save, and reloaded in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class GiftManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy only by the instance that holds it; GiftInfo callbacks
	/// reach the manager through it.
	/// </summary>
	private static GiftManager sInstance = null;

	public enum GiftType
	{
		CoinPack = 0,
		SmallConfidenceDrink,
		SmallEnergyDrink,
		Diamonds,
		/// <summary>
		/// Alias of Diamonds, so it equals 3; NumExternalGifts follows it and equals 4.
		/// </summary>
		NumInternalGifts = Diamonds,
		NumExternalGifts,
	}

	/// <summary>
	/// Reported to result delegates whenever SendGift does not start a request; GetSendGiftError
	/// maps it to the account message.
	/// </summary>
	public const int NoAccountErrorCode = 404;

	public LocalizationKey sendGiftErrorTitle;
	public LocalizationKey sendGiftErrorMsg;
	public LocalizationKey sendGiftAccountErrorMsg;

	/// <summary>
	/// Together with giftRewardIntervalInHours this caps rewarded sends: with the defaults, at most
	/// 10 sends earn coins in any 24-hour window.
	/// </summary>
	public int numGiftingRewardsPerInterval = 10;
	public int giftRewardIntervalInHours = 24;
	/// <summary>
	/// How long a tracked gift blocks another gift to the same sns and uid.
	/// </summary>
	public int giftIntervalInHours = 24;
	/// <summary>
	/// Coins paid to the sender per rewarded send; numCoinsToGift is what the receiver gets per
	/// coin gift in ApplyGifts.
	/// </summary>
	public int numCoinsToReward = 10;
	public int numCoinsToGift = 50;

	/// <summary>
	/// Item IDs looked up in ConsumableDatabase by UpdateConsumables to resolve the two cached
	/// Consumable fields below.
	/// </summary>
	public int energyConsumableItemID = 4000;
	public int confidenceConsumableItemID = 3000;

	private Consumable mEnergyConsumable;
	private Consumable mConfidenceConsumable;

	/// <summary>
	/// Times of rewarded sends; RequestReward prunes entries older than giftRewardIntervalInHours
	/// before counting them.
	/// </summary>
	private List<System.DateTime> mGiftRewardTimes = new List<System.DateTime>();
	private List<GiftInfo> mGiftsSent = new List<GiftInfo>();

	public delegate void GiftResultDelegate(bool succeeded, int numCoinsRewarded, int errorCode);

	/// <summary>
	/// Record of one gift to one recipient; its state moves from Sending to Sent or Failed when the
	/// social request completes.
	/// </summary>
	public class GiftInfo : Blog.BlogSerializer.ISerializable
	{
		public enum State
		{
			None = 0,
			Sending,
			Sent,
			Failed
		}

		State				mState;
		SocialPlugin.SNS	mSNS;
		string				mUID;
		System.DateTime		mTime;
		
		/// <summary>
		/// Not serialized, so a GiftInfo restored by Read has no delegate to notify.
		/// </summary>
		GiftResultDelegate	mGiftResultDelegate;

		/// <summary>
		/// Leaves every field at its default, with State.None, until Read fills it.
		/// </summary>
		public GiftInfo()
		{
		}

		public GiftInfo(SocialPlugin.SNS sns, string uid, System.DateTime time, GiftResultDelegate giftResultDelegate)
		{
			mState = State.Sending;
			mSNS = sns;
			mUID = uid;
			mTime = time;
			mGiftResultDelegate = giftResultDelegate;
		}

		public State state
		{
			get { return mState; }
		}

		public SocialPlugin.SNS sns
		{
			get { return mSNS; }
		}

		public string uid
		{
			get { return mUID; }
		}

		public System.DateTime time
		{
			get { return mTime; }
		}

		public void SendGiftRemotePN()
		{
			FederationManager.SocialAccount account = FederationManager.GetSocialAccount(sns);
			if (account != null)
			{
				account.SendGiftPN(uid);
			}
		}

		public void OnRequestResult(FederationPlugin.RequestResult result)
		{
			int numCoinsRewarded = 0;

			if (result.succeeded)
			{
				// send a remote PN
				SendGiftRemotePN();
				
				mState = State.Sent;
				if(GiftManager.Instance)
				{
					// Coins come only from RequestReward, which gives none once the per-interval
					// cap is reached; without a manager instance the reward stays 0.
					GiftManager.Instance.RequestReward(mSNS, mUID, out numCoinsRewarded);
				}

				OnGiftSent();
			}
			else
			{
				// Failed gifts are dropped by the next UpdateSentGifts, so the same recipient can
				// be tried again at once.
				mState = State.Failed;
			}

			if (mGiftResultDelegate != null)
			{
				mGiftResultDelegate(result.succeeded, numCoinsRewarded, result.errorCode);
				// Cleared after the call so a repeated result never notifies the caller twice.
				mGiftResultDelegate = null;
			}
		}

		void OnGiftSent()
		{
			// achievement
			Achievement.Advance<ACShare>();
			
			// quest event
			if(PlayerQuests.Instance != null)
			{
				PlayerQuests.Instance.UpdateGiftGiven();
			}
		}
		
		/// <summary>
		/// Reads fields in exactly the order Write writes them: state and sns as ints, then uid and
		/// time; changing one side without the other breaks saved profiles.
		/// </summary>
		public void Read(Blog.BlogSerializer serializer)
		{
			int stateI = 0;
			serializer.Read(ref stateI);
			mState = (State)stateI;

			int snsI = 0;
			serializer.Read(ref snsI);
			mSNS = (SocialPlugin.SNS)snsI;

			serializer.Read(ref mUID);
			serializer.Read(ref mTime);
		}

		public void Write(Blog.BlogSerializer serializer)
		{
			int stateI = (int)mState;
			serializer.Write(stateI);

			int snsI = (int)mSNS;
			serializer.Write(snsI);

			serializer.Write(mUID);
			serializer.Write(mTime);
		}
	};

	public static GiftManager Instance
	{
		get { return sInstance; }
	}
	
	void Awake()
	{
		// Save is subscribed before Load, so every later profile save captures this manager's
		// state.
		sInstance = this;

		Profile.onAboutToSave += Save;		
		
		Load(Profile.Instance);
	}

	void Load(Profile profile)
	{
		if (profile != null) {
			string objAsString = Profile.Instance.GetString("GiftManager");
			SerializeFromString(ref objAsString);

		} else {
			Debug.LogError ("NULL profile.  Check: " + Tools.GetHierarchy (gameObject));
		}
	}

	void Save(Profile profile)
	{
		if (profile != null) {
			string objAsString = string.Empty;
			SerializeToString (ref objAsString);
			profile.Set ("GiftManager", objAsString);

		} else {
			Debug.LogError ("NULL profile.  Check: " + Tools.GetHierarchy (gameObject));
		}
	}

	private void SerializeToString(ref string objAsString)
	{
		Blog.BlogSerializer serializer = new Blog.BlogSerializer();
		Write (serializer);
		serializer.WriteToString(ref objAsString);
	}

	private void SerializeFromString (ref string objAsString)
	{
		Blog.BlogSerializer serializer = new Blog.BlogSerializer ();

		// This returns false if this is the first time we are saving.
		if (serializer.ReadFromString(ref objAsString)) {
			Read (serializer);
		}
	}

	private void Read(Blog.BlogSerializer serializer)
	{
		// Order must match Write: reward times first, then the sent-gift list.
		serializer.Read(ref mGiftRewardTimes);
		serializer.ReadList<GiftInfo>(ref mGiftsSent);
	}

	private void Write(Blog.BlogSerializer serializer)
	{
		serializer.Write(mGiftRewardTimes);
		serializer.WriteList<GiftInfo>(mGiftsSent);
	}

	void OnDestroy()
	{
		if(sInstance == this)
		{
			sInstance = null;

			Profile.onAboutToSave -= Save;	
		}
	}
	
	/// <summary>
	/// Resolves the consumables lazily; while the database is unavailable the fields stay null and
	/// ApplyGifts returns false until a later call finds them.
	/// </summary>
	void UpdateConsumables()
	{
		ConsumableDatabase consumableDB = ConsumableDatabase.Instance;
		if(consumableDB)
		{
			// set the consumables if they haven't been already
			if(mEnergyConsumable == null)
			{
				mEnergyConsumable = consumableDB.GetConsumable(energyConsumableItemID);
			}
			
			if(mConfidenceConsumable == null)
			{
				mConfidenceConsumable = consumableDB.GetConsumable(confidenceConsumableItemID);
			}
		}
	}
	
	/// <summary>
	/// Returns an empty string unless both message keys are assigned; code 404 picks the account
	/// message, any other code the generic one.
	/// </summary>
	public string GetSendGiftError(int errorCode)
	{
		string error = string.Empty;

		if (sendGiftErrorMsg != null && sendGiftAccountErrorMsg != null)
		{
			if (errorCode == NoAccountErrorCode)
			{
				error = sendGiftAccountErrorMsg.text; 
			}
			else
			{
				error = sendGiftErrorMsg.text;
			}
		}

		return error;
	}

	/// <summary>
	/// Credits received gifts to the player and shows them, returning false and applying nothing
	/// unless PlayerStats and both consumables are available. Coin gifts are multiplied by
	/// numCoinsToGift: 3 coin gifts with the default 50 give 150 coins, and that same total is
	/// passed to the display.
	/// </summary>
	public bool ApplyGifts(SocialPlugin.SNS sns,
                        bool isExternal,
                        string message,
                        List<string> giverUIDs,
                        List<string> giverNames,
                        uint numCoinGifts,
                        uint numConfidenceGifts,
                        uint numEnergyGifts,
                        uint numDiamonds)
	{
		UpdateConsumables();
		
		PlayerStats playerStats = PlayerStats.Instance;
		
		if(playerStats != null && mEnergyConsumable != null && mConfidenceConsumable != null)
		{
			// add coins to the player
			playerStats.AddCoins((int)(numCoinGifts * numCoinsToGift));
			
			// add diamonds to the player
			playerStats.AddDiamonds((int)numDiamonds);

			// add energy / confidence restores to the player
			mConfidenceConsumable.AddItem((int)numConfidenceGifts);
			mEnergyConsumable.AddItem((int)numEnergyGifts);
			
			// display gift image
			SocialGiftUI.DisplayGifts(sns, isExternal, message, giverUIDs, giverNames, numCoinGifts * (uint)numCoinsToGift, numConfidenceGifts, numEnergyGifts, numDiamonds);

			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Always pays numCoinsToReward and records the current time; the cap is checked by
	/// RequestReward before it calls this.
	/// </summary>
	void GiveReward(SocialPlugin.SNS sns, string uid, out int numCoinsRewarded)
	{
		numCoinsRewarded = 0;
		
		// play reward animation if rewarded
		if(PlayerStats.Instance != null && mGiftRewardTimes != null)
		{
			// add coins to the player
			numCoinsRewarded = numCoinsToReward;
			PlayerStats.Instance.AddCoins(numCoinsToReward);
			
			// remember when we rewarded it
			mGiftRewardTimes.Add(Tools.GetCurrentTime());
		}
	}
	
	void RequestReward(SocialPlugin.SNS sns, string uid, out int numCoinsRewarded)
	{
		numCoinsRewarded = 0;
		
		if(PlayerStats.Instance != null && mGiftRewardTimes != null)
		{
			// get rid of reward times that are greater than our giftRewardIntervalInHours
			int numRewardTimes = mGiftRewardTimes.Count;
			System.DateTime timeNow = Tools.GetCurrentTime();
			// Walks backward so RemoveAt never shifts an index not yet visited.
			while(numRewardTimes > 0)
			{
				--numRewardTimes;
				
				System.TimeSpan timeSpan = timeNow - mGiftRewardTimes[numRewardTimes];
				// With the default 24 hours, a reward given 25 hours ago is removed while one
				// given 23 hours ago still counts toward the cap.
				if(timeSpan.TotalHours >= giftRewardIntervalInHours)
				{
					mGiftRewardTimes.RemoveAt(numRewardTimes);
				}
			}
			
			// At most numGiftingRewardsPerInterval rewarded sends per window.
			if(mGiftRewardTimes.Count < numGiftingRewardsPerInterval)
			{
				GiveReward(sns, uid, out numCoinsRewarded);
			}
		}
	}
	
	static GiftType GetRandomGiftType()
	{
		// Unity's integer Random.Range excludes its upper bound, so Range(0, 3) yields 0, 1 or 2:
		// CoinPack, SmallConfidenceDrink or SmallEnergyDrink, never Diamonds.
		GiftType randomGiftType = (GiftType)Random.Range(0, (int)GiftType.NumExternalGifts - 1);
		return randomGiftType;
	}

	public void SendRandomGiftFromFollowerPopup(SocialPlugin.SNS sns, string to, GiftResultDelegate resultDelegate)
	{
		// Same as SendRandomGift but flags the analytics event as coming from the follower popup.
		SendGift(sns, to, GetRandomGiftType(), resultDelegate, true);
	}

	public void SendRandomGift(SocialPlugin.SNS sns, string to, GiftResultDelegate resultDelegate)
	{
		SendGift(sns, to, GetRandomGiftType(), resultDelegate);
	}
	
	public void SendGift(SocialPlugin.SNS sns, string to, GiftType giftType, GiftResultDelegate resultDelegate, bool IsSendGiftFromFollowerPopup = false)
	{
		bool succeeded = false;
		
		// A Sending or Sent entry for this sns and uid younger than giftIntervalInHours refuses
		// the send.
		if(CanSendGift(sns, to))
		{
			GiftInfo giftInfo = new GiftManager.GiftInfo(sns, to, Tools.GetCurrentTime(), resultDelegate);
			if (giftInfo != null)
			{
				FederationManager.SocialAccount socialAccount = FederationManager.GetSocialAccount(sns);
				if (socialAccount != null)
				{
					succeeded = true;

					// Added before the request starts, so a second SendGift to the same recipient
					// while this one is pending is refused.
					mGiftsSent.Add(giftInfo);
					
					socialAccount.SendGift(to, giftType, giftInfo.OnRequestResult);

					// Posts a FreeBee_Send timeline entry with the number of tracked gifts and the
					// gift type name, for example "2" and "CoinPack".
					OpengraphManager.PostTimeline(OpengraphManager.Types.FreeBee_Send, new string[] { mGiftsSent.Count.ToString(), giftType.ToString() });		
				}
			}

			// Analytics are registered whenever CanSendGift passed, even if no social account was
			// found; networks other than FACEBOOK and LANVONO report zeros.
			int isFacebookSocial = 0;
			int numFriends = 0;
			int numFollowers = 0;

			if (sns == SocialPlugin.SNS.FACEBOOK)
			{
				isFacebookSocial = 1;
				numFriends = (FacebookNetwork.Instance.friends).Count;
				numFollowers = (FacebookNetwork.Instance.cachedFollowers).Count;
			}
			else if (sns == SocialPlugin.SNS.LANVONO)
			{
				isFacebookSocial = 0;
				numFriends = (LanvoNoNetwork.Instance.friends).Count;
				numFollowers = (LanvoNoNetwork.Instance.cachedFollowers).Count;
			}

			FashionistaEventTracker.Instance.RegisterEvent("Send Gift", new object[]{isFacebookSocial, numFriends, numFollowers, (int)giftType, IsSendGiftFromFollowerPopup ? 1 : 0, numCoinsToReward});
		}
		
		// Covers both a refused recipient and a missing account; either way the caller gets
		// failure, no coins and code 404.
		if(!succeeded && resultDelegate != null)
		{
			resultDelegate(false, 0, NoAccountErrorCode);
		}
	}

	public GiftInfo GetSentGiftInfo(SocialPlugin.SNS sns, string uid)
	{
		// Prunes stale entries first, then returns the first gift matching both sns and uid, or
		// null.
		UpdateSentGifts();
		
		GiftInfo foundGiftInfo = null;
		foreach(GiftInfo giftInfo in mGiftsSent)
		{
			if(giftInfo.sns == sns && giftInfo.uid == uid)
			{
				foundGiftInfo = giftInfo;
				break;
			}
		}
		
		return foundGiftInfo;
	}
	
	public bool CanSendGift(SocialPlugin.SNS sns, string uid)
	{
		bool canSendGift = true;
		
		GiftInfo giftInfo = GetSentGiftInfo(sns, uid);
		if(giftInfo != null)
		{
			canSendGift = false;
		}
		
		return canSendGift;
	}
	
	void UpdateSentGifts()
	{
		if(mGiftsSent != null)
		{
			System.DateTime timeNow = Tools.GetCurrentTime();
			
			int numGifts = mGiftsSent.Count;
			// Iterates from the end so removals skip no entries; null, expired and Failed entries
			// go, while Sending and Sent ones stay until giftIntervalInHours passes.
			while(numGifts > 0)
			{
				--numGifts;
				
				GiftInfo giftInfo = mGiftsSent[numGifts];
				if(giftInfo != null)
				{
					System.DateTime giftTime = giftInfo.time;
					System.TimeSpan timeSpan = timeNow - giftTime;

					// get rid of any gifts past the interval or that failed
					if(timeSpan.TotalHours >= giftIntervalInHours ||
						giftInfo.state == GiftInfo.State.Failed)
					{
						mGiftsSent.RemoveAt(numGifts);
					}
				}
				else
				{
					mGiftsSent.RemoveAt(numGifts);
				}
			}
		}
	}
}
