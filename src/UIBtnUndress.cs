/*
 * On start, if the current screen resolution is wider than 1000, overwrites the sibling
 * UISlidingTab's active position with a fixed vector.
 */
using UnityEngine;


[AddComponentMenu("UI/Sliding Tab2")]
public class UIBtnUndress : MonoBehaviour
{
	public Vector3 mTargetPos;
	
	Transform mTrans;
	
	
	void OnEnable ()
	{
	}

	// Use this for initialization
	void Start () {
		mTrans = transform;
		
		// Replaces any value set for this field in the Inspector.
		mTargetPos = new Vector3(442, -287, 0);
		
		UISlidingTab mSlidingTab = GetComponent<UISlidingTab>();
		int screenWidth = Screen.currentResolution.width;
		
		if((float)screenWidth > 1000)
		{
			mSlidingTab.activePos = mTargetPos;
		}
	}
	
	void OnDestroy () {
	}

	// Update is called once per frame
	void Update () {
	}
}
