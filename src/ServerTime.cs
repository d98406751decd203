/*
 * Supplies a server timestamp and converts server times to estimated local times.
 * RequestServerTime either answers at once from the local clock or gathers callers in
 * mOnServerTimeDelegate, so that only the first caller while one is pending asks the plugin.
 * OnServerTimeResult turns the plugin's answer into a local-minus-server delta. SendResult stores
 * that delta in the singleton and fires the gathered callbacks once. Each Time object recomputes
 * its local estimate from that stored delta whenever it is read.
 */
using UnityEngine;
using static Blog;

public class ServerTime
{
	/// <summary>
	/// Added to the plugin's time only when greater than zero, before the delta is taken; for
	/// example, 2 turns a 10:00 reading into 12:00.
	/// </summary>
	public static int addHours = 0;

	/// <summary>
	/// When true, RequestServerTime calls back before returning, with the local clock and a zero
	/// delta.
	/// </summary>
	public static bool useLocalTime = false;

	private static ServerTime sInstance = null;
	
	/// <summary>
	/// serverTime is null when the request failed or the plugin gave no time.
	/// </summary>
	public delegate void OnServerTimeDelegate(Time serverTime, int errorCode);
	/// <summary>
	/// Non-null while a plugin request is pending; it holds every callback waiting on that one
	/// result.
	/// </summary>
	protected OnServerTimeDelegate mOnServerTimeDelegate = null;

	/// <summary>
	/// Null until the first result that has both a time and a delta; it is shared by every Time
	/// instance through Instance.
	/// </summary>
	private System.TimeSpan? mEstimatedDeltaServerToLocal = null;

	public class Time : BlogSerializer.ISerializable
	{
		private System.DateTime mServerTime;
		private System.DateTime mEstimatedLocalTime;

		public Time()
		{
		}
		
		public Time(System.DateTime serverTime, System.DateTime estimatedLocalTime)
		{
			mServerTime = serverTime;
			mEstimatedLocalTime = estimatedLocalTime;
		}
		
		public System.DateTime serverTime
		{
			get { return mServerTime; }
		}
		
		public System.DateTime estimatedLocalTime
		{
			// Refreshed from the singleton's latest delta on each read; the stored or deserialized
			// value is kept while no delta exists.
			get { UpdateEstimatedLocalTime(); return mEstimatedLocalTime; }
		}
		
		public System.TimeSpan deltaServerToLocal
		{
			// For example, an estimated local time of 12:05 against a server time of 12:00 gives
			// plus five minutes.
			get { UpdateEstimatedLocalTime(); return mEstimatedLocalTime - serverTime; }
		}
		
		public void Read(BlogSerializer serializer)
		{
			// The fields must be read in the same order that Write writes them.
			serializer.Read(ref mServerTime);
			serializer.Read(ref mEstimatedLocalTime);
		}
		
		public void Write(BlogSerializer serializer)
		{
			serializer.Write(mServerTime);
			serializer.Write(mEstimatedLocalTime);
		}
		
		private void UpdateEstimatedLocalTime()
		{
			// Reading through Instance creates the singleton if it does not exist yet.
			System.DateTime? newEstimatedLocalTime = ServerTime.Instance.EstimateLocalTime(mServerTime);

			if (newEstimatedLocalTime != null)
			{
				mEstimatedLocalTime = (System.DateTime)newEstimatedLocalTime;
			}
		}
	}

	public static ServerTime Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new ServerTime();
			}

			return sInstance;
		}
	}

	public void RequestServerTime(OnServerTimeDelegate onServerTimeDelegate)
	{
		if (useLocalTime)
		{
			System.DateTime? serverTime = Tools.GetCurrentTime();
			System.TimeSpan? deltaServerToLocal = System.TimeSpan.Zero;

			// This also stores the zero delta, so later Time reads equal their server time.
			SendResult(ref onServerTimeDelegate, serverTime, deltaServerToLocal, 0);
		}
		else
		{
			if (mOnServerTimeDelegate != null)
			{
				mOnServerTimeDelegate += onServerTimeDelegate;
			}
			else
			{
				mOnServerTimeDelegate += onServerTimeDelegate;
				SocialPlugin.SNS_RequestServerTime(new SocialPlugin.OnRequestResult(OnServerTimeResult));
			}
		}
	}

	/// <summary>
	/// The field is passed by ref so it is cleared before the callbacks run; a callback that calls
	/// RequestServerTime again therefore starts a new request instead of joining the finished one.
	/// </summary>
	private void SendResult(ref OnServerTimeDelegate onServerTimeDelegate, System.DateTime? serverTime, System.TimeSpan? deltaServerToLocal, int errorCode)
	{
		if (onServerTimeDelegate != null)
		{
			OnServerTimeDelegate onServerTimeDelegateTemp = onServerTimeDelegate;

			onServerTimeDelegate = null;

			Time results = null;

			// If either value is missing, the callbacks get a null Time with the error code, and
			// the stored delta is left unchanged.
			if (serverTime != null && deltaServerToLocal != null)
			{
				mEstimatedDeltaServerToLocal = (System.TimeSpan)deltaServerToLocal;

				results = new Time((System.DateTime)serverTime, EstimateLocalTime((System.DateTime)serverTime, (System.TimeSpan)deltaServerToLocal));
			}

			onServerTimeDelegateTemp(results, errorCode);
		}
	}

	private void OnServerTimeResult(SocialPlugin.RequestResult result)
	{
		if (result.succeeded)
		{
			System.DateTime? serverTime = SocialPlugin.SNS_GetServerTime();
			System.TimeSpan? deltaServerToLocal = null;

			if (serverTime != null)
			{
				if ( addHours>0 )
				{
					serverTime = ((System.DateTime) serverTime).AddHours( addHours );
				}

				// For example, a server time of 10:00 against a local time of 10:03 gives a delta
				// of plus three minutes.
				deltaServerToLocal = Tools.GetCurrentTime() - (System.DateTime)serverTime;
			}

			SendResult(ref mOnServerTimeDelegate, serverTime, deltaServerToLocal, result.errorCode);
		}
		else
		{
			SendResult(ref mOnServerTimeDelegate, null, null, result.errorCode);
		}
	}

	public System.DateTime EstimateLocalTime(System.DateTime serverTime, System.TimeSpan deltaServerToLocal)
	{
		return serverTime + deltaServerToLocal;
	}

	public System.DateTime? EstimateLocalTime(System.DateTime serverTime)
	{
		if (mEstimatedDeltaServerToLocal != null)
		{
			System.TimeSpan? deltaServerToLocal = mEstimatedDeltaServerToLocal;
			
			// The result is only null when no delta has been stored yet.
			return deltaServerToLocal != null ? serverTime + (System.TimeSpan)deltaServerToLocal : (System.DateTime?)null;
		}
		
		return null;
	}
}
