using UnityEngine;

#if UNITY_ANDROID
#endif

public class SystemPlugin : MonoBehaviour {
	
	#region Public enum
	
	public delegate void OnReturnFromVideoDelegate(string action, int diamondReward);
	public delegate void OnChangeFreeCashButtonState(bool state);
	
	public enum Verbosity{
		None = 0,
		Low = 1,
		High = 2
	}; 
	
	#endregion
	
	#region Properties / Variables & Events
	
	public static Verbosity verbosity = SystemPlugin.Verbosity.Low;
	
	public static event OnReturnFromVideoDelegate onReturnFromVideo;
	public static event OnChangeFreeCashButtonState onChangeFreeCashButtonState;
	
	private static SystemPlugin sInstance;
	
	#endregion
	
	#region Single properties
	
	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>
	/// The instance.
	/// </value>
	public static SystemPlugin Instance {
		get {
			if(sInstance==null){
				var obj = new GameObject("_SystemPlugin");
				sInstance = obj.AddComponent<SystemPlugin>();
				DontDestroyOnLoad(obj);
			}
			return sInstance;
		}
	}
	
	#endregion
	
	#region Main methods
	
	/// <summary>
	/// Shows the alert.
	/// </summary>
	/// <param name='buttonCaption'>
	/// Title caption of button alert.
	/// </param>
	/// <param name='title'>
	/// Title of Alert message.
	/// </param>
	/// <param name='body'>
	/// Message to alert.
	/// </param>
	/// <param name="responseObjectName">Response object name.</param>
	/// <param name="responseMethodName">Response method name.</param>
	public static void ShowAlert(string buttonCaption, string title, string body, string responseObjectName, string responseMethodName)
	{
		if(verbosity >= Verbosity.Low) 
			Debug.Log("SystemPlugin.ShowAlert buttonCaption: " + buttonCaption 
				+ " title: " + title 
				+ " body: " + body 
				+ " responseObjectName: " + responseObjectName
				+ " responseMethodName: " + responseMethodName);
	} 
	
	/// <summary>
	/// Gets the mac.
	/// </summary>
	/// <returns>
	/// The mac.
	/// </returns>
	public static string GetMac()
	{
		var result = string.Empty;
		
		if(verbosity >= Verbosity.Low) Debug.Log("SystemPlugin.GetMac result: " + result);
		
		return result;
	} 
	
	/// <summary>
	/// Gets the GLDI ds.
	/// </summary>
	/// <returns>
	/// The GLDI ds.
	/// </returns>
	public static string GetGLDID () {
		var result = string.Empty;
		
		if(verbosity >= Verbosity.Low) Debug.Log("SystemPlugin.GetGLDIDs result: " + result);

		return result;
	}
	
	#endregion
	
	#region CallBack Methods
	
	private void ReturnFromVideo (string parametersAsString) {
		int maxSpliteds = 2;
		
		string action = string.Empty;
		int diamondReward = 0;
		
		var parameters = parametersAsString.Split('|');
		
		if(parameters.Length > maxSpliteds - 1){
			
			action = parameters[0];
			
			if(!string.IsNullOrEmpty(parameters[1]))
				int.TryParse( parameters[1], out diamondReward );
					
		}

		if(onReturnFromVideo!=null)
			onReturnFromVideo(action, diamondReward);
	}
	
	private void ChangeFreeCashButtonState(string parameterString){
		int value = 1;
		int.TryParse( parameterString, out value );
		
		bool state = (value == 1);
		
		if(onChangeFreeCashButtonState != null)
			onChangeFreeCashButtonState(state);
	}
	
	#endregion
}
