/*
 * Binds a toggle to one boolean setting: each frame the toggle is set from Settings, toggle state
 * changes write the setting back, and clicks report the change for tracking.
 */
using UnityEngine;

[RequireComponent(typeof(UIToggleState))]
[AddComponentMenu("UI/Setting")]
public class UISetting : MonoBehaviour
{
	public Settings.Options option;
	
	UIToggleState mToggle;
	int mCurrentState;
	
	void Awake()
	{
		mToggle = GetComponent<UIToggleState>();
		Update();
	}
	
	void Update()
	{
		mToggle.SetCurrentState((Settings.GetOption(option))? 1 : 0);
	}
	
	void OnState(int state)
	{
		Settings.SetOption(option, (state == 1)? true : false);
		mCurrentState = state;
	}
	
	void OnClick()
	{
		// Reports the last state received through OnState; before any arrives it is 0, so Off.
		LocalPushNotification.PNStatus status = LocalPushNotification.PNStatus.Off;
		if(mCurrentState == 1)
			status = LocalPushNotification.PNStatus.On;
		
		Settings.TrackLocalPNStatus(option, 
									status, 
									LocalPushNotification.PNChangedLocation.InGameMenu);
	}
}
