using UnityEngine;

[AddComponentMenu("Scripts/UI/Help Menu Controller")]
public class HelpMenuController : MenuController
{
	public GameObject root = null;

	// Reference to window to detect when window transition has completed
	UISlidingWindow mSlidingWindowRef = null;

	// Used to prevent multiple attempts at enabling text
	bool mMenuShowing = false;
	bool mTextShowing = false;

	// Help Menu's Camera used to draw UI elements
	UnityEngine.Vector3 mCamStartingPos = new UnityEngine.Vector3(-0.06f, 0f, 0f);
	Camera mCamera = null;


	#region Singleton
	/// <summary>
	/// Created lazily from the GUI/HelpMenu resource and parented under "New Menu"; stays null if
	/// the prefab fails to load.
	/// </summary>
	static HelpMenuController sInstance = null;
	public static HelpMenuController Instance
	{
		get
		{
			// Return existing instance
			if (sInstance==null)
			{
			    // If it doesn't exist, try to create one
				GameObject go = GameObject.Instantiate(Resources.Load("GUI/HelpMenu"),
												new Vector3(0f, -2000f, 0f), 
												Quaternion.AngleAxis(0f, Vector3.zero)) as GameObject;
				if (go != null)
				{
					sInstance = go.GetComponent<HelpMenuController>();
					go.name = "HelpMenu";
					Tools.ChangeParent(go, GameObject.Find("New Menu"), true);
				}
			}
			return sInstance;
		}
	}
	#endregion

	
	// Use this for initialization
	void Awake ()
	{
		if (root != null)
		{
			// Get references to needed components
			mSlidingWindowRef = root.GetComponent<UISlidingWindow>();
			mCamera = root.GetComponentInChildren<Camera>();
			if (mCamera)
			{
				mCamStartingPos = mCamera.transform.localPosition;
			}
		}

		// Make sure text is disabled
		EnableText(false);
	}

	void Update()
	{
		// Text stays hidden until the sliding window has reached its active position, then is
		// enabled once.
		if (mMenuShowing && !mTextShowing)
		{
			// Wait until the help menu transition has completed before enabling text
			if (mSlidingWindowRef != null)
			{
				Transform windowTransform = mSlidingWindowRef.transform;
				// Squared distance in the XY plane, so the 0.25 threshold means within 0.5 units
				// of the active position.
				float dist = (windowTransform.localPosition.x-mSlidingWindowRef.activePos.x)*
							 (windowTransform.localPosition.x-mSlidingWindowRef.activePos.x)+
							(windowTransform.localPosition.y-mSlidingWindowRef.activePos.y)*
							(windowTransform.localPosition.y-mSlidingWindowRef.activePos.y);

				const float DIST_THRESHOLD = 0.25f;
				if (dist <= DIST_THRESHOLD && root != null)
				{
					EnableText(true);
				}
			}
		}

		// Prevent menu camera from drawing over popups
		if (mCamera != null && mMenuShowing)
		{
			// Hide the menu camera while a popup is active so it does not render over it;
			// re-checked every frame while the menu is showing.
			if (PopUpManager.Instance && PopUpManager.Instance.Active())
			{
				mCamera.gameObject.active = false;
			}
			else
			{
				mCamera.gameObject.active = true;
			}
		}
	}

	public override void Show()
	{
		// call the base menu controller
		base.Show();
		
		// send message to components
		if (root)
		{
		    root.SendMessage("OnState", (int)UIState.FADE_IN, SendMessageOptions.DontRequireReceiver);
		}
		
		mMenuShowing = true;
		
		// Move cam back to start
		if (mCamera)
		{
			// Resetting the camera before refreshing drag boundaries lets the UIDrag targets be
			// computed from the starting position.
			mCamera.transform.localPosition = mCamStartingPos;
		}

		// Reset drag boundaries
		if (root)
		{
			UIDrag[] drags = root.GetComponentsInChildren<UIDrag>(true);
			foreach (UIDrag drag in drags)
			{
				drag.UpdateTargetPosition();
			}
		}
	}
	
	public override void Hide()
	{
		// call the base menu controller
		base.Hide();
		
		// send message to components
		if (root)
		{
		    root.SendMessage("OnState", (int)UIState.FADE_OUT, SendMessageOptions.DontRequireReceiver);
		}

		// Clearing this stops Update from re-enabling text after the menu is hidden.
		mMenuShowing = false;
		
		// Disable text
		EnableText(false);
	}

	void EnableText(bool enable)
	{
		// Disable any text in the help menu
		if (root != null)
		{
			SpriteText[] texts = root.GetComponentsInChildren<SpriteText>();
			foreach (SpriteText text in texts)
			{
				MeshRenderer mr = text.GetComponent<MeshRenderer>();
				if (mr)
					mr.enabled = enable;
			}
		}
		// Set even when root is null, so Update will not keep retrying.
		mTextShowing = enable;
	}

	#region UIMessages
	public void OnClickBack()
	{
		SettingsMenuController settingsMenu = SettingsMenuController.Instance;
		if (settingsMenu)
			settingsMenu.Show();
	}
	#endregion
}
