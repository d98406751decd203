using System;

/// <summary>
/// A local notification waiting to be handed to PushNotificationPlugin. The notifications are
/// queued first so that PushNotificationManager can order them by time, space them out and give
/// each its id before any reaches the native layer.
/// </summary>
public class QueuedNotification
{
	public DateTime time;
	public string alertBody;
	public string alertAction;
	/// <summary>
	/// The notification type's name; the native layer hands it back when the game is launched
	/// from the notification.
	/// </summary>
	public string userInfo;
	public int applicationIconBadgeNumber;
	/// <summary>
	/// Position in firing order, starting at 1; 0 until the queue is scheduled.
	/// </summary>
	public int id;

	public QueuedNotification(DateTime time, string alertBody, string alertAction, string userInfo, int applicationIconBadgeNumber)
	{
		this.time = time;
		this.alertBody = alertBody;
		this.alertAction = alertAction;
		this.userInfo = userInfo;
		this.applicationIconBadgeNumber = applicationIconBadgeNumber;
	}
}
