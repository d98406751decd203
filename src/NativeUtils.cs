/*
 * Static helpers that log through Debug.Log and build the persistent assets folder path.
 */
using UnityEngine;

public class NativeUtils {

	public static void NativeLog(string s)
	{
		Debug.Log(s);
	}
	
	public static string GetLoadedAssetsPath()
	{
		return Application.persistentDataPath+"/assets/";
	}
}
