using UnityEngine;

/// <summary>
/// Debug script forwards log calls to the Unity console only when
/// isDebugBuild is set, so verbose log text meant to aid the developers
/// stays out of regular builds.
/// </summary>
public static class Debug
{
	// For testing/debugging
	public static bool isDebugBuild = false;
	
	
	/// <summary>
	/// Logs message to the Unity console if development build.
	/// </summary>
	/// <param name="message">Message.</param>
	public static void Log( object message )
	{
		// When isDebugBuild is false every call is dropped, errors included.
		if(isDebugBuild){
			UnityEngine.Debug.Log(message);
		}
	}
	
	public static void Log( object message, Object context )
	{
		if(isDebugBuild){
			UnityEngine.Debug.Log(message, context);
		}
	}
	
	public static void LogError( object message )
	{
		if(isDebugBuild){
			UnityEngine.Debug.LogError(message);
		}
	}
	
	public static void LogError( object message, Object context )
	{
		if(isDebugBuild){
			UnityEngine.Debug.LogError(message, context);
		}
	}
	
	public static void LogWarning( object message )
	{
		if(isDebugBuild){
			// Warnings are logged as text, so a null message throws here even though Log and
			// LogError accept one.
			UnityEngine.Debug.LogWarning(message.ToString());
		}
	}
	
	public static void LogWarning( object message, Object context )
	{
		if(isDebugBuild){
			UnityEngine.Debug.LogWarning(message.ToString(), context);
		}
	}
}
