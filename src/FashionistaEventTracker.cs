/*
 * Game-specific tracker that is created from a prefab on first access and sends launch telemetry
 * once per instance. SendLaunchEvents first moves events left on disk into the send batches that
 * the base Update delivers. Then, if a profile exists, it either hands a recorded
 * push-notification payload to the plugin or registers a launch event built from profile values.
 * It also registers a device event when none has been stamped or the stamp is over a day old.
 * Start links video-return callbacks to two reward events.
 */
using UnityEngine;

using System;
using System.IO;
using System.Text;
using System.Globalization;
using System.Runtime.InteropServices;


public class FashionistaEventTracker : GameEventTracker
{
	private enum InterruptType
	{
		Quit,
		Sleep,
		StandUp,
		SitDown,
		WaitingForGameStart,
		PushNotification,
		ReturnToMainMenu,
		ConnectionLost,

		Max,
	}

	enum VideoAction{ Stopped = 21434, Watched = 21435, WatchedAndQuit = 21436 }
	// Ids named by the job/merge board buttons and the boyfriend three-day prompt; src holds no numbers for them.
	public enum Clicks { JobBoard, MergeBoard }
	public enum UIBoyfriend3DaysOption { OptionBreakup, Option3DaysContinue }

	private bool mEventsSentAtLaunch = false;

	[DllImport ("androidcore")]
	private static extern IntPtr UnityOS_GetDeviceName();

	[DllImport ("androidcore")]
	public static extern string GetSystemLanguage();

	[DllImport ("androidcore")]
	public static extern IntPtr UnityOS_GetDeviceFirmware();

	/// <summary>
	/// Instantiates the tracker prefab, parents it under the persistent-objects holder and
	/// initializes it. Because mInstance is then set, the base Start skips its own Initialize. If
	/// the prefab fails to load, null is returned and the next access tries again.
	/// </summary>
	public static FashionistaEventTracker Instance
	{
		get
		{
			if(mInstance == null) {
				GameObject trackerPrefab = GameObject.Instantiate(Resources.Load("GameData/EventTracker")) as GameObject;
				if (trackerPrefab == null) {
					UnityEngine.Debug.Log ("Fashionista Event Tracker config is null");
				}
				if(trackerPrefab != null) {
					trackerPrefab.transform.parent = GameObject.Find("_Persistent Objects").transform;
					trackerPrefab.name = "EventTracker";
					mInstance = trackerPrefab.GetComponent<FashionistaEventTracker>();
					mInstance.Initialize();
				}
			}

            return (FashionistaEventTracker)mInstance;
        }
    }

	public override void Initialize ()
	{
		// Uses its own game object as config, so the ListManager the base reads must sit on the
		// same prefab.
		base.Initialize (this.gameObject);
	}

	public override void Start ()
	{
		base.Start ();
		// Every return from a video then registers two events through OnReturnFromVideo.
		SystemPlugin.onReturnFromVideo += OnReturnFromVideo;
	}

	public override string GetGameVersion() {
		return VersionNumber.Instance.GetVersion();
	}

	/// <summary>
	/// Unity calls this method, so the base Update, which sends and saves the queues, runs only
	/// through this call.
	/// </summary>
	void Update()
	{
		base.Update ();
	}

	public void SendLaunchEvents()
	{
		// The flag is set only after every launch event is registered, so later calls do nothing.
		if(!mEventsSentAtLaunch)
		{
			// Queued and merged events, including those reloaded from disk, become send batches
			// first, so they go out before the launch events.
			ForceSend();
			SendBatchedEvents();
			Profile profile = Profile.Instance;

			if(profile)
			{
				bool isStartFromPushNotification = false;
				try
				{
					// At most one marker file is used per launch: the local one wins, and each is
					// deleted after its JSON reaches the plugin. Any exception clears the flag so
					// the normal launch event is still registered.
					if (PushNotificationPlugin.Instance != null && PushNotificationManager.Instance != null) 
					{
						string filePathLocalPN = Application.persistentDataPath + "/StartFromLocalPN.trk";
						string filePathRemotePN = Application.persistentDataPath + "/StartFromRemotePN.trk";
						if(File.Exists(filePathLocalPN))
						{
							string jsonPush = File.ReadAllText(filePathLocalPN);
							
							PushNotificationPlugin.Instance.OnLocalNotification(jsonPush);
							File.Delete(filePathLocalPN);

							isStartFromPushNotification = true;
						}
						else if(File.Exists(filePathRemotePN))
						{
							string jsonPush = File.ReadAllText(filePathRemotePN);
							
							PushNotificationPlugin.Instance.DidReceiveRemotePN(jsonPush);
							File.Delete(filePathRemotePN);

							isStartFromPushNotification = true;
						}
					}
				}
				catch(Exception ex)
				{
					UnityEngine.Debug.Log("ERROR START FROM PN "+ex);
					isStartFromPushNotification = false;
				}
				
				if(!isStartFromPushNotification)
				{
					int timeSpendLastSesion = profile.GetInt("TimeSpentLastSession");
					int minsAfterLastSession = 0;
					string dateLastSessionEnded = profile.GetString("DateLastSessionEnded");
					// An empty stamp leaves 0 minutes; otherwise the gap is rounded up, so 90.2
					// minutes gives 91. The stamp must be in the dd/MM/yyyy HH:mm:ss form or
					// ParseExact throws.
					if(dateLastSessionEnded != string.Empty)
					{
						DateTime currDate = DateTime.Now;
						DateTime dateLast = DateTime.ParseExact(dateLastSessionEnded, "dd/MM/yyyy HH:mm:ss",  CultureInfo.InvariantCulture);
						TimeSpan span = currDate - dateLast;
						minsAfterLastSession = Mathf.CeilToInt((float)span.TotalMinutes);
					}
					
					string language = "EN";
					// Details go in the order the template expects; the language detail is fixed
					// here.
					RegisterEvent("Launch Game (Fashionista)",
					              PlayerStats.Decript(profile.GetString("NPC3")),
					              PlayerStats.Decript(profile.GetString("NPC2")),
					              profile.GetInt("Confidence"), 
					              profile.GetInt("Energy"), 
					              profile.GetInt("Level"),
					              timeSpendLastSesion, 
					              profile.GetInt("AllFollowers"), 
					              minsAfterLastSession, 
					              LoadingScreen.Instance.lastLoadingTimeInSecs,
					              language);
				}
				

				bool userDeviceEventMustBeSended = false;
				string userDeviceSendedAt = profile.GetString("UsersDeviceEventSended");
				if(userDeviceSendedAt!=string.Empty)
				{
					DateTime currDate = DateTime.Now;
					DateTime dateSended = DateTime.ParseExact(userDeviceSendedAt, "dd/MM/yyyy HH:mm:ss",  CultureInfo.InvariantCulture);
					TimeSpan span = currDate - dateSended;

					// A negative span (clock moved back) or one over 24 hours resends and
					// restamps: stamped at 10:00, the next day at 09:00 gives 23 hours and nothing
					// is sent, while 11:00 gives 25 and the event goes out.
					if(span.TotalHours < 0 || span.TotalHours > 24)
					{
						userDeviceEventMustBeSended = true;
						profile.Set("UsersDeviceEventSended", currDate.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture));
					}
				}
				else
				{
					profile.Set("UsersDeviceEventSended", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture));
					userDeviceEventMustBeSended = true;
				}
				
				if(userDeviceEventMustBeSended)
				{
					IntPtr stringPtr = UnityOS_GetDeviceFirmware();
					string firmwareOS = Marshal.PtrToStringAnsi(stringPtr);

					stringPtr = UnityOS_GetDeviceName();
					string deviceName = Marshal.PtrToStringAnsi(stringPtr);

					string systemLang = Application.systemLanguage.ToString();
					RegisterEvent("User's Device", deviceName, firmwareOS, 0, systemLang);
				}
			}

			mEventsSentAtLaunch = true;

			// Special case needed for game restart, this quest sends it back to Fashion Week
			// and delete the save paths
			if	(PlayerQuests.Instance != null 
			    && PlayerQuests.Instance.IsQuestActive(73) 
			    && LoadingScreen.currentLevel == "INT_FASHION_WEEK")
			{
				LoadingScreen.Load ("LatinQuarter");
			}
		}
	}
	
	public void OnApplicationQuit()
	{
	}
	
	public void OnSleep()
	{
	}
	
	// When returning from a push notification to the main menu.
	public void OnPushNotificationReceived()
	{
	}
	
	public void OnReturnToMainMenu()
	{
	}
	
	public void OnConnectionLost()
	{
	}

	private void OnInterrupt(InterruptType interruptType)
	{
	}

	private void OnReturnFromVideo (string action,int diamondReward)
	{
		// Both events carry the same reward amount, and each is dropped if its template is
		// missing.
		Instance.RegisterEvent("Click on Video Ad (Flurry)", diamondReward);
		Instance.RegisterEvent("Get Free Cash",diamondReward);
	}

}
