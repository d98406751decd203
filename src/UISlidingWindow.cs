using UnityEngine;

[AddComponentMenu("UI/Sliding Window")]
public class UISlidingWindow : MonoBehaviour
{
	public int currentState;		// This value will be passed through OnState
	public int activeState;			// The value currentState needs to be in order to start animation
	public static class State { public const int Closed = 0, Opened = 1; } // currentState values: 1 shows a window whose activeState is 1, 0 hides it
	
	public Vector3 activePos;		// Position of window when it's opened
	public Vector3 inactivePos;		// Position of window when it's closed	
	
	public delegate void ShowWindowDelegate();
	public event ShowWindowDelegate OnFinishShowWindow;
	
	public delegate void StartWindowPanningDelegate();
	public event StartWindowPanningDelegate OnStartingToPan;
	
	bool mWindowOpening;			// Window is expanding
	bool mWindowClosing;			// Window is closing
	Transform mTrans;				// Position of window
	Transform[] mChildren;			// All objects child consisting of renderer
	
	int mLastState;					// Last state's window is in
	
	bool mFinishedPanning = false;
	
	public float animationSpeed = 10f;

	void Awake()
	{
		// Set before Start so the starting state triggers no transition; a window that starts in
		// activeState stays hidden until the state changes.
		mLastState = currentState;
	}
	
	void Start()
	{
		mTrans = transform;	
		// Cached once; children added later are not shown or hidden by SetActive.
		mChildren = GetComponentsInChildren<Transform>();
		
		// Always starts with its children hidden.
		SetActive(false);
    }
	
	void OnState(int state)
	{
		currentState = state;
	}
	
	void Update()
	{
		if(!LoadingResourceTracker.isLoading && DynamicThumbnail.finishedRendering)
		{
			// Only a change of value starts a transition; repeating the same state does nothing.
			if(mLastState != currentState)	// State changed
			{
				mLastState = currentState;
				mFinishedPanning = false;
				
				if(currentState == activeState)
				{
					mWindowOpening = true;
					mWindowClosing = false;
					// Children are shown before sliding begins, so the window is visible while it
					// moves in.
					SetActive(true);
					
					if(OnStartingToPan != null)
						OnStartingToPan.Invoke();
				}
				else
				{
					mWindowOpening = false;
					mWindowClosing = true;
				}
			}
			
			// In the active state, all movement pauses until the loading screen stage is None;
			// closing is not held back.
			bool windowDoneAnimating = (currentState == activeState);
			
			if(windowDoneAnimating && LoadingScreen.Instance)
			{
				if(LoadingScreen.Instance.stage != LoadingScreen.Stage.Ready)
				{
					return;	
				}
			}
			
			if(mWindowOpening)
			{
				mTrans.localPosition = Vector3.Lerp(mTrans.localPosition, activePos, Mathf.Clamp01(Time.deltaTime * animationSpeed));
				// Snaps once within 0.1% of the full travel; e.g. a travel of 500 snaps within
				// 0.5.
				if(Vector3.Distance(mTrans.localPosition, activePos) <= 0.001f * Vector3.Distance(activePos, inactivePos))
				{
					mTrans.localPosition = activePos;
					mFinishedPanning = true;
				}
			}		
		
			if(mWindowClosing)
			{
				mTrans.localPosition = Vector3.Lerp(mTrans.localPosition, inactivePos, Mathf.Clamp01(Time.deltaTime * animationSpeed));
				if(Vector3.Distance(mTrans.localPosition, inactivePos) <= 0.001f * Vector3.Distance(activePos, inactivePos))
				{
					mTrans.localPosition = inactivePos;
					mFinishedPanning = true;
				}
			}
			
			// Children are hidden only after the window reaches inactivePos.
			if(mWindowClosing && mFinishedPanning)
			{
				SetActive(false);
				mWindowClosing = false;
			}
			
			// OnFinishShowWindow fires once per opening, because mWindowOpening is cleared right
			// after.
			if(mWindowOpening && mFinishedPanning)
			{
				if(OnFinishShowWindow != null)
					OnFinishShowWindow.Invoke();
				mWindowOpening = false;
			}
		}
	}
	
	/// <summary>
	/// Skips mTrans itself so this object stays active and Update keeps running.
	/// </summary>
	void SetActive(bool enabled)
	{
		foreach(Transform item in mChildren)
		{
			if(item != mTrans)
				item.gameObject.active = enabled;	
		}
	}
}
