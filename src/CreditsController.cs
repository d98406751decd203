/*
 * The credits screen, created as a singleton on first access from GUI/CreditsMenu. Show sends
 * OnState 1, asks a native function whether to show the Korean table, and fills in the version
 * text. Hide destroys the whole instance and clears sInstance, so the next access loads a fresh
 * copy. While the screen is showing, Update turns the scroll view camera off whenever a popup is
 * active.
 */
using UnityEngine;
using System.Runtime.InteropServices;

[AddComponentMenu("Scripts/UI/Credits Controller")]
public class CreditsController : MenuController
{
	private static CreditsController sInstance = null;
    public static CreditsController Instance
    {
        get
        {
            if (sInstance == null)
            {
                // load the CreditsMenu UI
                GameObject obj = (GameObject)GameObject.Instantiate(
                    Resources.Load("GUI/CreditsMenu"),
                    new Vector3(0.0f, -2000.0f, 0.0f),
                    Quaternion.AngleAxis(0.0f, Vector3.zero)
				);
                
                if (obj != null)
                {
                	sInstance = obj.GetComponent<CreditsController>();
					obj.name = "CreditsMenu";
					Tools.ChangeParent(obj, GameObject.Find("New Menu"));
                }
            }
            
            return sInstance;
        }
    }

    private Camera mScrollViewCamera = null;

    public UISprite koreanTable;
    public SpriteText txtVersion;

    private bool mIsShowing = false;

    /// <summary>
    /// Resolved from the native library "androidcore" through P/Invoke. Show calls it every time
    /// the screen opens.
    /// </summary>
    [DllImport ("androidcore")]
    private static extern bool UnityOS_isKoreanVersion();

    void Awake()
    {
        if (mScrollViewCamera == null)
            mScrollViewCamera = GetComponentInChildren<Camera>();
    }

    void Update()
    {
        if (mScrollViewCamera != null && mIsShowing)
        {
	        // The camera is switched every frame while showing, so it comes back as soon as the
	        // popup closes.
	        if((PopUpManager.Instance && PopUpManager.Instance.Active()))
	        {
	            mScrollViewCamera.gameObject.active = false;
	        }
	        else
	        {
	        	mScrollViewCamera.gameObject.active = true;
	        }
        }
    }

    public override void Show()
	{
		base.Show();

        gameObject.SendMessage("OnState", 1, SendMessageOptions.DontRequireReceiver);

	    if( UnityOS_isKoreanVersion() )
	    {
	        ShowKoreanTable(true);
	    }
	    else
	    {
	        ShowKoreanTable(false);
	    }
		
		if(txtVersion && VersionNumber.Instance)
		{
			// EXTRA_TEXT_010 is used as a format string, with the version number filled into its
			// {0} placeholder.
			txtVersion.Text = string.Format(LocalizationText.GetText("EXTRA_TEXT_010"), VersionNumber.Instance.GetVersion());
		}

        mIsShowing = true;
	}

	public bool IsShowing()
	{
		return mIsShowing;
	}

	public override void Hide ()
	{
		base.Hide ();

        gameObject.SendMessage("OnState", 0, SendMessageOptions.DontRequireReceiver);

        mIsShowing = false;

        // Destroy takes effect at the end of the frame, but the reference is cleared at once, so
        // Instance creates a new copy on the next access.
        if (sInstance != null)
        {
            Destroy(sInstance.gameObject);
            sInstance = null;
        }
	}

    public void OnClickBack()
    {
        SettingsMenuController settingsMenuScript = SettingsMenuController.Instance;
        // Back only closes the credits when a settings menu is available to return to.
        if (settingsMenuScript)
        {
            Hide();
            settingsMenuScript.Show();
        }
    }

    public void Close()
    {
        Hide();
    }

    private void ShowKoreanTable( bool state )
    {
        if( koreanTable )
        {
            koreanTable.enabled = state;
        }
    }
}
