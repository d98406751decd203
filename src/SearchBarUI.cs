using UnityEngine;

/// <summary>
/// Controlls the green progress bar that shows up on the top of the socializing player
/// </summary>

[AddComponentMenu("Scripts/UI/Store/Search Bar Controller")]
public class SearchBarUI : MonoBehaviour 
{
    /// <summary>
	/// Delegate to handle custom callback functions in case something has to execute when the searching is done.
	/// </summary>
	public delegate void CallbackFunction();
	
	/// <summary>
	/// Root object toggled to show or hide the bar; the bar itself may live elsewhere in the
	/// children.
	/// </summary>
	public GameObject searchBarRoot = null;
	
	private static SearchBarUI mInstance = null;
	private UISpriteProgressBar mSearchbar = null;
	/// <summary>
	/// Progress per second; at 0.5 a search fills from 0 to 1 in about 2 seconds.
	/// </summary>
	private float mSearchingSpeed = 0.5f;
	private CallbackFunction mCallbackFunction = null;
	private float mSearchingCounter = 0.0f;
	private bool searchOn = false;
	
	/// <summary>
	/// Gets the instance of the Search Bar UI Controller
	/// </summary>
	/// <value>
	/// The instance.
	/// </value>
	public static SearchBarUI Instance
	{
		get
		{
			return mInstance;
		}
	}
	
	void Awake()
	{
		mSearchbar = GetComponentInChildren<UISpriteProgressBar>();
	}
	
	void OnDestroy()
   	{
		if (mInstance == this)
			mInstance = null;
	}

    void Update()
    {
        if (mInstance == null)
        {
            // The first Update also hides the bar so it does not show before any search starts.
            mInstance = this;
            Hide();
        }
        if (searchOn)
        {
            // Example: at 60 fps, each frame adds about 0.0083, reaching 1.0 after about 120
            // frames.
            mSearchingCounter += (Time.deltaTime * mSearchingSpeed);
            if (mSearchbar != null)
            {
                mSearchbar.SetValue(mSearchingCounter);
            }

            RepositionAbovePlayerHead();
            if (mSearchingCounter >= 1.0f)
            {
                CallbackFunction callback = mCallbackFunction;
                searchOn = false;
                Reset();
                if (callback != null)
                {
                    // The callback runs after Reset clears the state, so it may start a new Search
                    // that keeps running.
                    callback();
                }
            }
            else
            {
                Show();
            }
        }

    }
	
	/// <summary>
	/// Shows the search bar
	/// </summary>
	public void Show()
    {
		if(searchBarRoot)
		{
			searchBarRoot.gameObject.SetActiveRecursively(true);
		}
	}
	
	/// <summary>
	/// Hide the search bar
	/// </summary>
	public void Hide()
    {
		if(searchBarRoot)
		{
			searchBarRoot.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Resets all data and hide
	/// </summary>
	public void Reset()
    {
		mSearchingCounter = 0.0f;
		mCallbackFunction = null;
		searchOn = false;
		Hide();
		CharacterAnimation playerBehaviour = Player.Instance.GetComponentInChildren<CharacterAnimation>();
		if(playerBehaviour != null)
		{
			playerBehaviour.Play(CharacterAnimation.Common.Idle);
		}
	}
	
	/// <summary>
	/// Main function, starts searching, also its the root of all things to come
	/// </summary>
	/// <param name='callbackFunction'>
	/// Callback function.
	/// </param>
	public void Search(CallbackFunction callbackFunction)
    {
		mCallbackFunction = callbackFunction;
		searchOn = true;
		mSearchingCounter = 0.0f;
	}
	
	/// <summary>
	/// Forces the searching to end and complete
	/// </summary>
	public void ForceFinish()
    {
		// Takes effect on the next Update while a search is running; with no search running it
		// does nothing.
		mSearchingCounter = 1.0f;
	}
	
	/// <summary>
	/// Projects the position above the player depending on direction it's facing
	/// </summary>
	private void RepositionAbovePlayerHead()
    {
		Transform bar = gameObject.transform;
		Transform player = Player.Instance.transform;
		
		Vector3 position = player.position;
		// This is the quaternion's y component, not an angle in degrees; 1 means a 180-degree turn
		// about y.
		float rotation_y = player.localRotation.y;
		float scale_x = player.localScale.x;
		// These are for adjusting the view if the character is facing the other way
		if((scale_x > 0 && rotation_y == 1.0f) || (scale_x < 0 && rotation_y == 0f))
		{
			position += new Vector3(-0.25f, 1.1f , 0.0f);
		}
		else
		{
			position += new Vector3(0.25f, 1.1f , 0.0f);
		}
		bar.position = TranslateWorldToGUI(position, -800.0f, 11.0f);
	}
	
	/// <summary>
	/// Mathematical calculation used to project the correct point in the world to where it ought to be in UI space
	/// </summary>
	/// <returns>
	/// The world to GUI.
	/// </returns>
	/// <param name='worldPos'>
	/// World position.
	/// </param>
	/// <param name='z'>
	/// Z offset, for adjusting depth sorting.
	/// </param>
	private Vector3 TranslateWorldToGUI(Vector3 worldPos, float z, float popUpSize ) 
	{
		Camera _worldCamera = Camera.main;	// Camera rendering the 3d world
		GUICamera temp = GUICamera.Instance;
		Camera _GUICamera = null;
		if(temp)
		{
			_GUICamera = temp.GetComponent<Camera>();					// Camera rendering the 2d GUI.
		}
	    if( _worldCamera != null && _GUICamera != null )
		{
	        Vector3 worldCamPos = _worldCamera.transform.position;
	        float worldSize = _worldCamera.orthographicSize;
	        float guiSize = _GUICamera.orthographicSize;
	
	        // popUpSize is in GUI units and is converted to world units before being added to the
	        // world y offset.
	        float popUpConversion = popUpSize*(worldSize/guiSize);
			// Scales the camera-relative offset by guiSize/worldSize; x is negated, so the GUI
			// camera's x is mirrored relative to the world.
			return new Vector3( (guiSize/worldSize)*-( worldPos.x - worldCamPos.x ),(guiSize/worldSize)*( worldPos.y - worldCamPos.y + popUpConversion ), z);
		}
		else
		{
	        Debug.LogWarning("Camera not found");
			// Falls back to the origin when either camera is missing, so the bar appears at the
			// GUI centre.
			return new Vector3(0f,0f,0f);
		}

	}
}
