/*
 * Shows or hides a free-cash button and handles its reward flow. Awake collects every descendant
 * transform, runs the static VisibilityCheck, and sets each descendant active or inactive from the
 * result. While enabled, the component listens to SystemPlugin.onChangeFreeCashButtonState to
 * switch the buttons' colliders. A click shows an alert when offline and otherwise starts the
 * SocialPlugin free-cash flow, whose callback adds diamonds, records events, and shows a popup
 * whose OK button calls ClearFreeCashFlag on PlayerStats.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class UIFreeCashButton : MonoBehaviour {
	public static bool shouldBeVisible = false;
	public static bool debugCanShowFreeCash = true;
	/// <summary>
	/// Repositioning to mTargetPos happens only when the screen resolution is wider than 1000
	/// pixels and mustUpdatePos is set.
	/// </summary>
	public static bool mIsVisible = true;
	
	bool mIsRegistered = false;
	
	private List<Transform> mChildren = new List<Transform>();
	
	[DllImport("androidcore")]
	private static extern System.IntPtr UnityOS_GetGGI();
	
	[DllImport("androidcore")]
	private static extern System.IntPtr UnityOS_GetGGICode();
	
	public Vector3 mTargetPos;
	public bool mustUpdatePos;
	private Transform mTrans;

	
	// Use this for initialization
	void Start () 
	{
		int mWidth = Screen.currentResolution.width;
				
		if(mWidth>1000)
		{	
			if(mustUpdatePos)
			{
				mTrans = transform;
				mTrans.transform.localPosition = mTargetPos;
			}
		}
	}
	
	void Awake()
	{		
		if(mChildren != null)
		{
			Transform[] childTransforms = GetComponentsInChildren<Transform>(true);
			if(childTransforms != null)
			{
				foreach (var t in childTransforms) 
				{
					// GetComponentsInChildren includes this object's own transform, which is
					// skipped so that only descendants are toggled.
					if (t != this.gameObject.transform)
					{
						mChildren.Add(t);
					}
				}
			}
			
			// The visibility flag is static, so this check sets it for every instance before this
			// one applies it.
			VisibilityCheck();
			
			foreach (var t2 in mChildren) 
			{
				t2.gameObject.active = shouldBeVisible;
			}
		}
	}
	
	// Check and set the buttons' visibility
	public static void VisibilityCheck()
	{
		string unityGGI = "";

		System.IntPtr tempptr = UnityOS_GetGGI();
		unityGGI = Marshal.PtrToStringAnsi (tempptr);
		
		// shouldBeVisible becomes true only when the native string equals this literal exactly;
		// any other value hides the button.
		if(unityGGI.Equals("51033"))
		{
			shouldBeVisible = true;
			Debug.Log ("shouldBeVisible= " + shouldBeVisible);
		}
		else
		{
			shouldBeVisible = false;
			Debug.Log ("shouldBeVisible= " + shouldBeVisible);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{

	}
	
	void OnEnable()
	{
		SystemPlugin.onChangeFreeCashButtonState += EnableClickForFreeCash;
		
		// The flag lets OnDisable and OnDestroy both call the unregister step while removing the
		// handler only once.
		mIsRegistered = true;
	}
	
	void UnregisterEnableClickForFreeCash()
	{
		if(mIsRegistered)
		{
			SystemPlugin.onChangeFreeCashButtonState -= EnableClickForFreeCash;
			
			mIsRegistered = false;
		}
	}
	
	void OnDisable()
	{
		UnregisterEnableClickForFreeCash();
	}
	
	void OnDestroy()
	{
		UnregisterEnableClickForFreeCash();
	}
	
	public void OnClickFreeCash()
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			StoreFrameworkWrapper.showOkAlert(LocalizationText.GetText("GLOBAL_OK"), LocalizationText.GetText("PN_TITLE"), LocalizationText.GetText("EXTRA_TEXT_086"));
		}
		else
		{
			SocialPlugin.SNS_StartShowFreeCash(OnAwardFreeCash, LocalizationText.GetText("EXTRA_TEXT_051"));
		}
	}
	
	public static void OnAwardFreeCash(int amount)
	{
		PlayerStats playerStats = PlayerStats.Instance;
		
		if(playerStats)
		{
			int diamondReward = amount;
			
			string rewardText = string.Format(LocalizationText.GetText("DAILYWHEEL_REWARD_DIAMOND"), diamondReward);
			
			// An amount of exactly 1 replaces the formatted count with a separate text.
			if(diamondReward == 1)
			{
				rewardText = LocalizationText.GetText("EXTRA_TEXT_051");
			}
			
			// The reward text is saved under AwardingCashInProgress before the diamonds are added.
			// The popup's OK button then calls ClearFreeCashFlag on PlayerStats.
			Profile.Instance.Set("AwardingCashInProgress", rewardText);
			
			playerStats.AddDiamonds(diamondReward);
			
			FashionistaEventTracker.Instance.RegisterEvent("Click on Video Ad (Flurry)", true, diamondReward);
			FashionistaEventTracker.Instance.RegisterEvent("Get Free Cash", true, diamondReward);
			
			WarningPopUp.Show(	    rewardText, 
									LocalizationText.GetText("GIFT_TITLE"), 
									LocalizationText.GetText("GLOBAL_OK"), 
									null, 
									null, 
									MessageBox.IconType.Diamonds, 
									false, 
									PlayerStats.Instance, 
									"ClearFreeCashFlag", 
									null, 
									null, 
									null);	
		}
	}
	
	/// <summary>
	/// Only colliders are switched, so the buttons stay visible but stop taking clicks when the
	/// state is false.
	/// </summary>
	private void EnableClickForFreeCash(bool state)
	{
		if(mChildren != null)
		{
			foreach (var t in mChildren) 
			{
				BoxCollider[] colliders = t.GetComponentsInChildren<BoxCollider>(true);
				
				if(colliders != null)
				{
					foreach (var tt in colliders) 
					{
						tt.enabled = state;
					}
				}
			}
		}
	}
}
