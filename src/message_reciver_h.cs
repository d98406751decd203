/*
 * Receives string messages from Android through JavaMessage, maps each to its index in keysS, and
 * latches a per-index flag in KeysState that getKeyState reads and clears. FREECASH and onResume
 * also trigger immediate handling. A separate fixed-size FIFO of strings, keyBuffer, is filled by
 * addChar and drained from the front by removeChar and gettP. getRotation asks an Android class,
 * whose name comes from a native library call, for the device rotation.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

public class message_reciver_h : MonoBehaviour 
{
	public const int bufferSize = 25;
	public static String[] keyBuffer = new String[bufferSize];
	public static int bufferIndex = 0;
	
	public static bool shiftPermision = true;

	/// <summary>
	/// Order must match the index constants below, since processMessage uses the position as the
	/// constant; index 0 is the empty string.
	/// </summary>
	public static String[] keysS = new string[]{String.Empty,"KEYCODE_BACK","KEYCODE_MENU","ORIENTATION_LAND","ORIENTATION_R_LAND","onPause","onResume","FREECASH"};
	public const int KEYCODE_NULL = 0;
	public const int KEYCODE_BACK = 1;
	public const int KEYCODE_MENU = 2;
	public const int ORIENTATION_LAND = 3;
	public const int ORIENTATION_R_LAND = 4;
	public const int int_onPause = 5;
	public const int int_onResume = 6;
	public const int FREECASH = 7;

	/// <summary>
	/// One flag per keysS entry, set by processMessage and cleared by getKeyState.
	/// </summary>
	public static bool[] KeysState = new bool[8];

	[DllImport("androidcore")]
	private static extern IntPtr UnityOS_GetPackageGame();
	
	// Use this for initialization
	void Start () 
	{
		for(int i = 0 ; i < bufferSize ;i++)
		{
			keyBuffer[i] = String.Empty;
		}
		bufferIndex=0;

		Debug.Log("<-----------------GO3H_----------------->");
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	void JavaMessage(String message)
	{
		Debug.Log("<-----------------GO3H_----------------->" + message);
		processMessage(message);
	}
	
	/// <summary>
	/// Appends at bufferIndex; once all 25 slots are used, further strings are dropped.
	/// </summary>
	public static void addChar(String message)
	{
		/* overflow */
		if (bufferIndex < bufferSize)
		{
			keyBuffer[bufferIndex] = message;
			bufferIndex++;
		}
	}
	
	public static void removeChar() 
	{
		if (bufferIndex>0)
		{
			// Shifts every entry left by one so index 0 stays the oldest, e.g. [A, B, C] becomes
			// [B, C, empty].
			for(int i = 0; i<bufferIndex - 1;i++)
			{
				keyBuffer[i] = keyBuffer[i+1];	
			}
			keyBuffer[bufferIndex - 1] = String.Empty;
			bufferIndex--;
		}
	}
	
	public static String getKey(int indx)
	{
		return keyBuffer[indx];
	}
	

	public static bool gettP(int inx)
	{
		// Compares the oldest entry with keysS[inx] and consumes it whether or not it matches.
		if(keyBuffer[0].CompareTo(keysS[inx]) == 0)
		{
			removeChar();
			return true;
		}
		removeChar();
		return false;
	}
	
	public void printKeyBuffer()
	{
		String res = String.Empty;
		for(int i = 0;i < bufferIndex;i++)
		{
			res += "["+i+"]"+keyBuffer[i]+",";
		}
		Debug.Log("<--KeyBuffer-->"+res);
	}
	
	public static int getMessageIndex(String message)
	{
		for(int i = 0;i < keysS.Length;i++)
		{
			if(keysS[i].CompareTo(message)==0)
			{
				return i;
			}
		}
		return -1;
	}
	
	public static void processMessage(String message)
	{
		// Unknown messages give -1, set no flag and match no case below.
		int mi = getMessageIndex(message);
		Debug.Log("<--processMessage-->"+mi);
		
		if (mi >= 0)
		{
			KeysState[mi] = true;
		}
		
		
		switch(mi)
		{
			 
	        case FREECASH:
				// A positive amount is awarded, then a clearItems request is sent.
				int cash = Plugin_addServer.retrieveFreeCashAmount();
				if(cash > 0)
				{
                    UIFreeCashButton.OnAwardFreeCash(cash);
					Plugin_addServer.tapRequestAsync("clearItems","clear");					
				}
	            break;
			case int_onResume:
				// Resuming while an in-app purchase is in progress is reported to the store as a
				// purchase error.
				if (PauseMenu.isProcessingIAP)
				{
					PremiumStoreScript.Instance.OnPurchaseError(null);
				}
	            break;
			case int_onPause:
	            break;
	        case KEYCODE_BACK:
				KeysState[mi] = true;
	            break;
	        case KEYCODE_MENU:
				KeysState[mi] = true;
	            break;
		}
	}
	
	public static bool getKeyState(int keyCode)
	{
		// Read-once: a true flag is reset, so a second call returns false until the next matching
		// message.
		if (KeysState[keyCode])
		{
			KeysState[keyCode] = false;
			return true;
		}
		return false;
	}
	
	//Returns the reported rotation from the android device.
	public static int getRotation()
	{
		int rv = 0;
		// Any exception in the Java or native calls is swallowed, leaving the result at 0.
		try
		{
			Debug.Log("--------message_receiver_h_getRotation----------->"+rv);
			AndroidJavaClass jc  = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		 	IntPtr gerPackName = UnityOS_GetPackageGame ();
		 	String PACKAGE = Marshal.PtrToStringAnsi(gerPackName); 
			
			AndroidJavaClass jcC = new AndroidJavaClass(PACKAGE);
			rv = jcC.CallStatic<int>("getRotation");
			
			Debug.Log("--------message_receiver_h_getRotation----------->rv_"+rv);
		}
		catch
		{}
		
		return rv;
	}
}
