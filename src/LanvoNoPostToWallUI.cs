/*
 * Post-to-wall prompt popup, created once from the GUI/LanvoNoPostToWall resource; the static
 * reference is cleared when the instance is destroyed. Show stores the text, icon and callback and
 * pushes the popup, and the next Update writes the text and icon into the label and icon toggle.
 * Cancel and exit report false. Share reports true only when the network is reachable. Every exit
 * pops the popup.
 */
using UnityEngine;

[AddComponentMenu("UI/LanvoNoPostToWallUI")]
public class LanvoNoPostToWallUI : PopUp
{
	public delegate void OnExitPostToWallDelegate( bool clickOK );
	
    private static LanvoNoPostToWallUI sInstance = null;
    public static LanvoNoPostToWallUI Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = UITools.InstantiatePopUp<LanvoNoPostToWallUI>("GUI/LanvoNoPostToWall", "LanvoNoPostToWallUI");
            }
            return sInstance;
        }
    }

    public override bool hideOtherPopUps
    {
        get { return true; }
    }

    void OnDestroy ()
    {
        if(sInstance == this)
        {
            sInstance = null;
        }
    }

    void Awake()
    {
        // The popup starts hidden until it is pushed.
        Hide();
    }
	
	string mPostIcon = string.Empty;
	string mPostText = string.Empty;
	
	public UIStateToggle postIcon;
	public SpriteText postText;
	
	OnExitPostToWallDelegate mExitDelegate;
	
	public void Show( string text, string icon, OnExitPostToWallDelegate exitDelegate )
	{
		// Clearing this flag makes the next Update copy the new text and icon into the controls,
		// once.
		mControlsStarted = false;
		mPostText = text;
		mPostIcon = icon;
		Push();
		
		mExitDelegate = exitDelegate;
	}
	
	bool mControlsStarted = false;
	
	public void Update()
	{
		if( !mControlsStarted )
		{
			mControlsStarted = true;
			
			if( postText != null && postIcon != null )
			{
		    	postText.Text = mPostText;
		   		postIcon.SetState( mPostIcon );
			}
			else
			{
				Debug.LogError("NULL postText/postIcon.  Check: " + Tools.GetHierarchy( gameObject ) );
			}
		}
	}
	
    public override void Show()
    {
        gameObject.SetActiveRecursively(true);
    }

    public override void Hide()
    {
        gameObject.SetActiveRecursively(false);
    }

    void OnClickCancel()
    {
        Exit(false);
    }

    void OnClickExit()
    {
        Exit(false);
    }

    void OnClickShare()
    {
        // With no network, the popup stays open and a one-button warning is shown instead.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            WarningPopUp.ShowOneButton(
                LocalizationText.GetText("EXTRA_TEXT_041"),
                LocalizationText.GetText("EXTRA_TEXT_035"),
                  LocalizationText.GetText("GLOBAL_OK"));
        }
        else
        {
            Exit(true);
        }
    }
    
    void Exit( bool clickOK )
    {
        if(mExitDelegate != null)
        {
            // The delegate is cleared before it is invoked, so it runs at most once per Show even
            // if the callback leads back into Exit.
            OnExitPostToWallDelegate copy = mExitDelegate;
            mExitDelegate = null;
            
            copy(clickOK);
        }
        
        Pop();
    }
}
