/*
 * Bridges Unity code to the native "androidcore" library to schedule and cancel local
 * notifications and to register or unregister for remote push. The static methods call the native
 * entry points directly and log according to the shared static verbosity level. Replies arrive as
 * strings passed to the public instance methods of the component that Instance creates. Those
 * methods split the text on '|' and raise the matching static events.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class PushNotificationPlugin : MonoBehaviour {

	/// <summary>
	/// Shared by every log check in the class and defaults to None. Until it is raised, only the
	/// unconditional warnings and errors in the parsing methods are printed.
	/// </summary>
	public static PushNotificationPlugin.Verbosity sVerbosity;
	
	private static PushNotificationPlugin sInstance = null;
	
	/// <summary>
	/// Set only by OnRegisterRemote after a well-formed two-part reply, so it stays null until
	/// then.
	/// </summary>
	private string mRegisteredDevice;
	private string mRegisteredLocale;
	
	#region Custom delegates

	public delegate void OnLocalNotificationLaunch(string type);
	public static event OnLocalNotificationLaunch onLocalNotificationLaunch;

	public enum RemotePNType {
		REMOTE_PN_TYPE_PLAY = 0,
		REMOTE_PN_TYPE_IGPCODE = 1,
		REMOTE_PN_TYPE_SUSPENDED = 2,
		REMOTE_PN_TYPE_CUSTOM = 3,
	}
	/// <summary>
	/// type, info and gameHasStarted are the three '|'-separated fields parsed in
	/// DidReceiveRemotePN.
	/// </summary>
	public delegate void OnReceivedRemotePN(RemotePNType type, string info, bool gameHasStarted);
	public static event OnReceivedRemotePN onReceivedRemotePN;

	public delegate void OnRegisterRemoteDelegate(string device, string locale);
	public static event OnRegisterRemoteDelegate onRegisterRemote;

	#endregion

	static class Import {
		[DllImport("androidcore")]
		public static extern void PushNotification_ScheduleLocal(string delay, string alertBody, string alertAction, string userInfo, int applicationIconBadgeNumber);
		[DllImport("androidcore")]
		public static extern void PushNotification_CancelAllLocal();
		
		[DllImport("androidcore")]
		public static extern void PushNotification_RegisterRemote();
		[DllImport("androidcore")]
		public static extern void PushNotification_UnregisterRemote();
	}
	
	public string registeredDevice {
		get { return mRegisteredDevice; }
	}
	
	public string registeredLocale {
		get { return mRegisteredLocale; }
	}

	public enum Verbosity{
		None,
		Low,
		High
	}

	/// <summary>
	/// Creates the component lazily on a new GameObject that survives scene loads. Later reads
	/// return the same component.
	/// </summary>
	public static PushNotificationPlugin Instance
	{
		get { 
			if (sInstance == null)
			{
				GameObject go = new GameObject("_PushNotificationPlugin");
				sInstance = go.AddComponent<PushNotificationPlugin>();
				DontDestroyOnLoad(go);
			}
		
			return sInstance;
		}
	}

	/// <summary>
	/// Always returns true; the check only feeds the High-verbosity log.
	/// </summary>
	public static bool IsLocalSupported() {
		bool result = false;
		result = true;
        if (sVerbosity >= Verbosity.High) { Debug.Log("PushNotificationPlugin.IsLocalSupported result: " + result); }
		return result;
	}

	public static void ScheduleLocal(System.DateTime time, string alertBody, string alertAction, string userInfo, int applicationIconBadgeNumber)
	{
		// The delay is measured against local DateTime.Now, so time must be local. For example,
		// 10.7 s ahead truncates to 10, then becomes 11. A time 2.5 s in the past becomes -2, then
		// -1, so a negative string is sent.
		System.TimeSpan delay = time.Subtract(System.DateTime.Now);
		int delaySecond = (int)delay.TotalSeconds;
		++delaySecond;
		
		Import.PushNotification_ScheduleLocal(delaySecond.ToString(), alertBody, alertAction, userInfo, applicationIconBadgeNumber);

		if (sVerbosity >= Verbosity.High) { 
			Debug.Log(string.Format(
				"PushNotificationPlugin.ScheduleLocal time:{0} body:{1} action:{2} info:{3}, badge:{4}",
				time.ToString(), alertBody, alertAction, userInfo, applicationIconBadgeNumber
				)); 
		}

	}

	public static void CancelAllLocal()
	{
		Import.PushNotification_CancelAllLocal();
		if(sVerbosity >= Verbosity.High) {
			Debug.Log(string.Format("PushNotificationPlugin.CancelAllLocal"));
		}
	}

	public static void RegisterRemote() {
		Import.PushNotification_RegisterRemote();
		if(sVerbosity >= Verbosity.Low) { Debug.Log("PushNotificationPlugin.RegisterRemote"); }
	}
	
	public static void UnregisterRemote() {
		Import.PushNotification_UnregisterRemote();
		if(sVerbosity >= Verbosity.Low) { Debug.Log("PushNotificationPlugin.UnregisterRemote"); }
	}

	public static string GetDefaultSound() {
		string result = string.Empty;
		if(sVerbosity >= Verbosity.Low) { Debug.Log("PushNotificationPlugin.GetDefaultSound result: " + result); }
		return result;
	}

	public void OnLocalNotification(string type){
		if(onLocalNotificationLaunch != null){
			onLocalNotificationLaunch(type);
		}
		if(sVerbosity >= Verbosity.Low) { Debug.Log("PushNotificationPlugin.OnLocalNotification " + type); }
	}

	public void DidReceiveRemotePN(string parametersAsString){
		Debug.LogWarning("DidReceiveRemotePN");
		try{
			// Expects "type|info|flag". Enum.Parse matches the type name ignoring case, or a
			// numeric value. Any flag other than exactly "true" counts as false. An info field
			// containing '|' gives more than three pieces and is rejected. A null input throws in
			// Split and is caught below.
			string[] pieces = parametersAsString.Split('|');
			if(pieces != null && pieces.Length == 3){
				RemotePNType type = (RemotePNType)System.Enum.Parse(typeof(RemotePNType), pieces[0], true);
				string info = pieces[1];
				bool gameHasStarted = false;
				if(pieces[2] == "true"){
					gameHasStarted = true;
				}
				Debug.LogWarning(type.ToString());
				Debug.LogWarning(info);
				Debug.LogWarning(gameHasStarted.ToString());
				if(onReceivedRemotePN != null){
					Debug.LogWarning("onReceuvedRemotePN is not null");
					onReceivedRemotePN(type, info, gameHasStarted);
				}
			}else{
				Debug.LogError("Error parsing: " + parametersAsString);
			}
		}catch(System.Exception){
			Debug.LogError("Error parsing: " + parametersAsString);
		}
		// Runs after parsing whether or not it succeeded.
		if(sVerbosity >= Verbosity.Low) { 
			Debug.Log("PushNotificationPlugin.DidReceiveRemotePN " + parametersAsString); 
		}
	}

	void OnRegisterRemote(string parametersAsString){
		try{
			// Expects exactly "device|locale". On a malformed reply, the stored device and locale
			// keep their earlier values and no event fires.
			string[] pieces = parametersAsString.Split('|');
			if(pieces != null && pieces.Length == 2){
				mRegisteredDevice = pieces[0];
				mRegisteredLocale = pieces[1];
				if(onRegisterRemote != null){
					onRegisterRemote(mRegisteredDevice, mRegisteredLocale);	
				}
			}else{
				Debug.LogError("Error parsing: " + parametersAsString);
			}
		}catch(System.Exception){
			Debug.LogError("Error parsing: " + parametersAsString);
		}
		if(sVerbosity >= Verbosity.Low) { 
			Debug.Log("PushNotificationPlugin.OnRegisterRemote " + parametersAsString); 
		}
	}
	
}
