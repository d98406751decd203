/*
 * Stores on/off options as bits of one int that is persisted in PlayerPrefs under "Settings" and
 * loaded lazily the first time an option is read or set. SetOption saves and notifies only when
 * the mask actually changes, and only the remote alert option triggers a registration call.
 * TrackLocalPNStatus reports changes in local notification status to the event tracker.
 */
using UnityEngine;

[AddComponentMenu("Game/Settings")]
public class Settings : MonoBehaviour
{
	/// <summary>
	/// All bits stay set until CreateInstance loads the stored mask.
	/// </summary>
	static int mMask = ~0;
	
	public enum Options
	{
		SoundOn=0,
		MusicOn=1,
		AlertEnergy=2,
		AlertConfidence=3,
		AlertBoyfriend=4,
		AlertRestock=5,
		AlertDaily=6,
		AlertRemote=7,
	}
	static Settings mInstance;

	/// <summary>
	/// Creates a persistent object so the load happens only once per run; when no value is saved,
	/// the default mask of 127 is used, with bits 0 to 6 on and remote alerts off.
	/// </summary>
	private static void CreateInstance()
	{
		if (mInstance == null)
		{
			GameObject go = new GameObject("_Settings");
			mInstance = go.AddComponent<Settings>();
			DontDestroyOnLoad(go);
			int defaultMask = GetDefaultMask();
			mMask = PlayerPrefs.GetInt("Settings", defaultMask);
		}
	}

	public static bool GetOption(Options opt)
	{
		if (mInstance == null)
			CreateInstance();

		int bit = (int)opt;

		// Each enum value is a bit index, so MusicOn, which is 1, tests the mask bit with value 2.
		return (mMask & (1 << bit)) != 0;
	}

	public static void SetOption(Options opt, bool val)
	{
		if (mInstance == null)
			CreateInstance();

		int newMask = SetOption(opt, val, mMask);

		if (newMask != mMask)
		{
			mMask = newMask;
			PlayerPrefs.SetInt("Settings", mMask);
			OnOptionChanged(opt, val);
		}
	}

	static void OnOptionChanged(Options opt, bool newValue)
	{
		switch (opt)
		{
		case Options.AlertRemote:
			RemotePushNotifications.Register(newValue);
			break;
		default:
			break;
		}
	}

	static int SetOption(Options opt, bool val, int curentMask)
	{
		int newMask = curentMask;
		int bit = (int)opt;

		// Masking the bit index with 0x1F keeps the shift within 0 to 31 for an int.
		if (val)
		{
			//	Set it
			newMask |= (1 << (bit & 0x1F));
		}
		else
		{
			//	Clear it
			newMask &= ~(1 << (bit & 0x1F));
		}

		return newMask;
	}

	static int GetDefaultMask()
	{
		int mask = 0;
		mask = SetOption(Options.SoundOn, true, mask);
		mask = SetOption(Options.MusicOn, true, mask);
		mask = SetOption(Options.AlertEnergy, true, mask);
		mask = SetOption(Options.AlertConfidence, true, mask);
		mask = SetOption(Options.AlertBoyfriend, true, mask);
		mask = SetOption(Options.AlertRestock, true, mask);
		mask = SetOption(Options.AlertDaily, true, mask);
		mask = SetOption(Options.AlertRemote, false, mask);
		return mask;
	}

	public static void TrackLocalPNStatus(Settings.Options opt, LocalPushNotification.PNStatus pn_status, LocalPushNotification.PNChangedLocation pn_location)
	{
		// Maps each alert to one or two event codes; the sound, music and remote alert options
		// send no event.
		switch (opt)
		{
		case Options.AlertEnergy:
			FashionistaEventTracker.Instance.RegisterEvent("Local PN Status", new object[] { 7, (int)pn_status, (int)pn_location });
			break;
		case Options.AlertConfidence:
			FashionistaEventTracker.Instance.RegisterEvent("Local PN Status", new object[] { 6, (int)pn_status, (int)pn_location });
			break;
		case Options.AlertBoyfriend:
			FashionistaEventTracker.Instance.RegisterEvent("Local PN Status", new object[] { 3, (int)pn_status, (int)pn_location });
			FashionistaEventTracker.Instance.RegisterEvent("Local PN Status", new object[] { 4, (int)pn_status, (int)pn_location });
			break;
		case Options.AlertDaily:
			FashionistaEventTracker.Instance.RegisterEvent("Local PN Status", new object[] { 9, (int)pn_status, (int)pn_location });
			FashionistaEventTracker.Instance.RegisterEvent("Local PN Status", new object[] { 8, (int)pn_status, (int)pn_location });
			break;
		case Options.AlertRestock:
			FashionistaEventTracker.Instance.RegisterEvent("Local PN Status", new object[] { 5, (int)pn_status, (int)pn_location });
			break;
		default:
			break;
		}
	}
	
}
