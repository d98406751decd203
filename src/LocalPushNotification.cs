using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the local (on-device) reminders. Each subclass decides in Schedule when its reminder
/// should fire and queues it; PushNotificationManager runs Schedule when the profile is saved and
/// hands the queue to PushNotificationPlugin, which passes it on to the native layer.
/// </summary>
[Serializable]
public abstract class LocalPushNotification
{
	/// <summary>
	/// The values are the notification codes of the "Local PN Status" event, the ones
	/// Settings.TrackLocalPNStatus sends for each alert setting.
	/// </summary>
	public enum Type
	{
		BoyfriendGift = 3,
		BoyfriendHappiness = 4,
		ConfidenceRecharge = 6,
		DailyLotto = 8,
		ContestOver = 9,
	}

	/// <summary>
	/// The opt-in prompts send 2 for "later".
	/// </summary>
	public enum PNStatus
	{
		Off = 0,
		On = 1,
	}

	public enum PNChangedLocation
	{
		Gameplay = 0,
		InGameMenu = 1,
	}

	/// <summary>
	/// When set, queued notifications are spaced at least SPAM_DELAY_MINUTES apart, so several
	/// reminders never arrive together.
	/// </summary>
	public static bool sEnableSpamDelay = true;
	/// <summary>
	/// When set, the queue goes to the native layer on every profile save instead of only when the
	/// application is paused or quits.
	/// </summary>
	public static bool sScheduleImmediately = false;
	public const double SPAM_DELAY_MINUTES = 30.0;

	/// <summary>
	/// A disabled notification is neither scheduled nor asks the player to opt in.
	/// </summary>
	public bool enabled = true;
	/// <summary>
	/// The wordings to choose from; one is picked at random each time the notification is queued.
	/// </summary>
	public List<AlertPrompt> alertPrompts = new List<AlertPrompt>();

	bool mInitialized = false;

	public abstract Type type { get; }
	/// <summary>
	/// The player's alert setting that switches this notification on or off.
	/// </summary>
	public abstract Settings.Options setting { get; }

	public abstract void Schedule(Profile profile, List<QueuedNotification> notifications);

	/// <summary>
	/// Runs OnInitialize once per instance.
	/// </summary>
	public void Initialize()
	{
		if (!mInitialized)
		{
			mInitialized = true;
			OnInitialize();
		}
	}

	protected virtual void OnInitialize()
	{
	}

	/// <summary>
	/// Null when there is no wording to choose from.
	/// </summary>
	public AlertPrompt randomAlertPrompt
	{
		get
		{
			if (alertPrompts == null || alertPrompts.Count == 0)
				return null;
			return alertPrompts[UnityEngine.Random.Range(0, alertPrompts.Count)];
		}
	}

	protected void QueueNotification(List<QueuedNotification> notifications, DateTime time, string alertBody, string alertAction, string userInfo, int applicationIconBadgeNumber)
	{
		notifications.Add(new QueuedNotification(time, alertBody, alertAction, userInfo, applicationIconBadgeNumber));
	}
}
