/*
 * Snaps this transform to activePos or inactivePos, in local or world space, according to whether
 * currentState, set by OnState messages, equals activeState.
 */
using UnityEngine;

[AddComponentMenu("UI/Toggle Position")]
public class UITogglePosition : MonoBehaviour
{
	public Vector3 activePos;
	public Vector3 inactivePos;
	public int currentState = 0;
	public int activeState = 0;
	public float animationSpeed = 10f;
	public bool useLocalPosition = true;
	
	Transform mTrans;
	Vector3 mTargetPos;
	
	void Start () 
	{ 
		mTrans = transform; 
		if (useLocalPosition)			
			mTargetPos = mTrans.localPosition;
		else
			mTargetPos = mTrans.position;
	}
	
	/// <summary>
	/// State change notification sent by the UIToggleState.
	/// </summary>

	void OnState (int state) { currentState = state; }
	
	void Update ()
	{
		// While loading or thumbnail rendering is in progress nothing moves; otherwise the
		// position is assigned outright every frame, with no easing.
		if (LoadingResourceTracker.isLoading == false &&
			DynamicThumbnail.finishedRendering)
		{
			if(useLocalPosition)
			{
				mTargetPos = (currentState == activeState) ? activePos : inactivePos;
				mTrans.localPosition = mTargetPos;
			}
			else
			{
				mTargetPos = (currentState == activeState) ? activePos : inactivePos;
				mTrans.position = mTargetPos;
			}
		} 
	}
}
