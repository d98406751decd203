using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the local reminders. On every profile save it asks each reminder whose alert setting is
/// on to queue itself; when the application is paused or quits (or on every save while
/// LocalPushNotification.sScheduleImmediately is set) it replaces the pending notifications with
/// the queue through PushNotificationPlugin. It also records a launch from a notification so that
/// LoadingScreen can track it once the scene is ready.
/// </summary>
public class PushNotificationManager : MonoBehaviour
{
	static PushNotificationManager sInstance = null;

	public List<LocalPushNotification> localNotifications = new List<LocalPushNotification>();

	/// <summary>
	/// Set when the game was launched from a notification; LoadingScreen tracks it and clears it.
	/// </summary>
	public bool fromPN = false;
	public string eventName = string.Empty;
	/// <summary>
	/// The LocalPushNotification.Type of a local notification, or the
	/// PushNotificationPlugin.RemotePNType of a remote one; -1 when the type is unknown.
	/// </summary>
	public int pn_type = -1;

	List<QueuedNotification> mQueue = new List<QueuedNotification>();

	public static PushNotificationManager Instance
	{
		get
		{
			// Created on first use and kept across scene loads.
			if (sInstance == null)
			{
				GameObject go = new GameObject("_PushNotificationManager");
				sInstance = go.AddComponent<PushNotificationManager>();
				DontDestroyOnLoad(go);
			}
			return sInstance;
		}
	}

	void Awake()
	{
		if (sInstance == null)
			sInstance = this;

		// Without a configured list, one of each reminder with its default wording.
		if (localNotifications == null || localNotifications.Count == 0)
		{
			localNotifications = new List<LocalPushNotification>();
			localNotifications.Add(new BoyfriendGiftPN());
			localNotifications.Add(new BoyfriendHappinessPN());
			localNotifications.Add(new ConfidenceRechargePN());
			localNotifications.Add(new DailyLottoPN());
			localNotifications.Add(new ContestOverPN());
		}

		foreach (LocalPushNotification pn in localNotifications)
		{
			if (pn == null)
				continue;
			// The default wording is "PN_<TYPE>_BODY" and "PN_<TYPE>_ACTION", e.g. PN_DAILYLOTTO_BODY.
			if (pn.alertPrompts.Count == 0)
			{
				string prefix = "PN_" + pn.type.ToString().ToUpper();
				pn.alertPrompts.Add(new AlertPrompt(prefix + "_BODY", prefix + "_ACTION"));
			}
			pn.Initialize();
		}

		if (sInstance == this)
		{
			Profile.onAboutToSave += OnAboutToSave;
			Profile.onSaveComplete += OnSaveComplete;
			PushNotificationPlugin.onLocalNotificationLaunch += OnLocalNotificationLaunch;
			PushNotificationPlugin.onReceivedRemotePN += OnReceivedRemotePN;
		}
	}

	void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
			Profile.onAboutToSave -= OnAboutToSave;
			Profile.onSaveComplete -= OnSaveComplete;
			PushNotificationPlugin.onLocalNotificationLaunch -= OnLocalNotificationLaunch;
			PushNotificationPlugin.onReceivedRemotePN -= OnReceivedRemotePN;
		}
	}

	/// <summary>
	/// Rebuilds the queue; each reminder also writes its time into the profile being saved.
	/// </summary>
	void OnAboutToSave(Profile profile)
	{
		mQueue.Clear();
		foreach (LocalPushNotification pn in localNotifications)
		{
			if (pn != null && pn.enabled && Settings.GetOption(pn.setting))
			{
				pn.Schedule(profile, mQueue);
			}
		}
	}

	void OnSaveComplete(Profile profile, Profile.SaveReason saveReason)
	{
		if (saveReason == Profile.SaveReason.ApplicationPause || saveReason == Profile.SaveReason.ApplicationQuit
			|| LocalPushNotification.sScheduleImmediately)
		{
			ScheduleQueuedNotifications();
		}
	}

	/// <summary>
	/// Cancels the pending notifications and schedules the queue in time order, giving each its
	/// id; with the spam delay on, each fires at least LocalPushNotification.SPAM_DELAY_MINUTES
	/// after the one before.
	/// </summary>
	public void ScheduleQueuedNotifications()
	{
		PushNotificationPlugin.CancelAllLocal();
		if (!PushNotificationPlugin.IsLocalSupported())
			return;

		List<QueuedNotification> queue = new List<QueuedNotification>(mQueue);
		queue.Sort(delegate(QueuedNotification a, QueuedNotification b) { return a.time.CompareTo(b.time); });

		DateTime? previous = null;
		for (int i = 0; i < queue.Count; ++i)
		{
			QueuedNotification n = queue[i];
			if (LocalPushNotification.sEnableSpamDelay && previous != null)
			{
				DateTime earliest = ((DateTime)previous).AddMinutes(LocalPushNotification.SPAM_DELAY_MINUTES);
				if (n.time < earliest)
					n.time = earliest;
			}
			previous = n.time;
			n.id = i + 1;
			PushNotificationPlugin.ScheduleLocal(n.time, n.alertBody, n.alertAction, n.userInfo, n.applicationIconBadgeNumber);
			Debug.Log("PushNotificationManager: scheduled #" + n.id + " " + n.userInfo + " at " + n.time);
		}
	}

	/// <summary>
	/// The native layer hands back the notification's user info, the type name, possibly wrapped
	/// in more text.
	/// </summary>
	void OnLocalNotificationLaunch(string info)
	{
		fromPN = true;
		eventName = "Launch Game from Local PN";
		pn_type = -1;
		if (!string.IsNullOrEmpty(info))
		{
			foreach (LocalPushNotification.Type t in Enum.GetValues(typeof(LocalPushNotification.Type)))
			{
				if (info.Contains(t.ToString()))
				{
					pn_type = (int)t;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Only a remote notification that started the game counts as a launch.
	/// </summary>
	void OnReceivedRemotePN(PushNotificationPlugin.RemotePNType type, string info, bool gameHasStarted)
	{
		if (!gameHasStarted)
		{
			fromPN = true;
			eventName = "Launch Game from Remote PN";
			pn_type = (int)type;
		}
	}

	public void TrackLaunchFromPN(string eventName, int pn_type)
	{
		FashionistaEventTracker.Instance.RegisterEvent(eventName, pn_type);
	}
}
