/*
 * Full-screen busy popup created through the PopUpManager. A chain of Push overloads fills in
 * defaults (colliders and indicator on, no override transform, no overlay) and ends in Begin,
 * which stores the options, starts or stops the busy indicator and pushes the popup. Show applies
 * the fade, collider and overlay settings. Each frame, when showConnecting is set, the connecting
 * panel fades in over one second. End stops the indicator and pops the popup, which is destroyed
 * on pop.
 */
using UnityEngine;

[AddComponentMenu("UI/FullScreenBusyIndicator")]
public class FullScreenBusyIndicator : PopUp
{
    [SerializeField]
	private BusyIndicator busyIndicator;
    [SerializeField]
    private GameObject connectingPanel;
    [SerializeField]
    private BoxCollider backgroundCollider;

    [SerializeField]
    private UISprite overlay;

    private bool mShowConnecting;
    private bool mShowOverlay;
    /// <summary>
    /// Collected once in Awake, including inactive children, so the fade can reach them while they
    /// are hidden.
    /// </summary>
    private UIWidget[] mWidgetsToFade;
    private SpriteText[] mTextToFade;
    private Transform mOverrideColliderTransform;

	private bool mEnableColliders = true;
	private bool mShowIndicator = true;
	
	private const float secondsBeforeShowConnecting = 1f;
	/// <summary>
	/// Counts down from one second and is restarted in Begin.
	/// </summary>
	private float mShowConnectingTimer = secondsBeforeShowConnecting;
	
	public override bool destroyOnPop { get { return true; } }

    private static FullScreenBusyIndicator Create()
    {
        FullScreenBusyIndicator popup = null;

        PopUpManager popUpManager = PopUpManager.Instance;
        if (popUpManager != null)
        {
            popup = popUpManager.CreatePopUp<FullScreenBusyIndicator>(popUpManager.fullScreenBusyIndicator);
        }
        else
        {
            Debug.LogError("NULL PopUpManager");
        }

        return popup;
    }

    /// <summary>
    /// Returning false leaves other popups visible beneath this one.
    /// </summary>
    public override bool hideOtherPopUps { get { return false; } }

    void Awake()
    {
        if (connectingPanel != null)
        {
            mWidgetsToFade = connectingPanel.GetComponentsInChildren<UIWidget>(true);
            mTextToFade = connectingPanel.GetComponentsInChildren<SpriteText>(true);
        }
    }

    public static FullScreenBusyIndicator Push(bool showConnecting)
    {
        return Push(showConnecting, true);
    }

    public static FullScreenBusyIndicator Push(bool showConnecting, bool enableColliders)
    {
        return Push(showConnecting, enableColliders, true);
	}

    public static FullScreenBusyIndicator Push(bool showConnecting, bool enableColliders, bool showIndicator)
    {
        return Push(showConnecting, enableColliders, showIndicator, null, false);
    }

    public static FullScreenBusyIndicator Push(bool showConnecting, bool enableColliders, bool showIndicator, bool showOverlay)
    {
        return Push(showConnecting, enableColliders, showIndicator, null, showOverlay);
    }

    public static FullScreenBusyIndicator Push(bool showConnecting, bool enableColliders, bool showIndicator, Transform overrideColliderTransform, bool showOverlay)
    {
        // Create returns null when there is no PopUpManager; that null is passed back to the
        // caller and nothing is begun.
        FullScreenBusyIndicator pop = Create();
        if (pop != null)
        {
            pop.Begin(showConnecting, enableColliders, showIndicator, overrideColliderTransform, showOverlay);
        }
        return pop;
    }

    public void Update()
    {
        UpdateConnecting();
    }

    private void UpdateConnecting()
    {
        float alpha = 0f;
        // Without showConnecting, alpha stays 0, so the panel stays faded out and its text stays
        // hidden.
        if (mShowConnecting)
        {
            if (mShowConnectingTimer > 0f)
            {
                mShowConnectingTimer = Mathf.Max(mShowConnectingTimer - Time.deltaTime, 0f);
                // Alpha is the fraction of the delay that has elapsed. Example: 0.25 s in, the
                // timer reads 0.75 and alpha is 1 - 0.75/1 = 0.25.
                alpha = 1f - (mShowConnectingTimer / secondsBeforeShowConnecting);
            }
            else
            {
                alpha = 1f;
            }
        }
        UpdateConnectingAlpha(alpha);
    }

    private void SetupOverlay()
    {
        if (overlay != null)
        {
            overlay.enabled = mShowOverlay;
        }
    }

    private void SetupCollider()
    {
        if (backgroundCollider != null)
        {
            backgroundCollider.enabled = mEnableColliders;
            // When an override transform is given, the blocking collider is moved and rotated to
            // match it.
            if(mOverrideColliderTransform != null)
            {
                backgroundCollider.gameObject.transform.position = mOverrideColliderTransform.position;
                backgroundCollider.gameObject.transform.rotation = mOverrideColliderTransform.rotation;
            }
        }
    }

    private void UpdateConnectingAlpha(float alpha)
    {
        if (mWidgetsToFade != null)
        {
            foreach (UIWidget tex in mWidgetsToFade)
            {
                Color c = tex.color;
                c.a = alpha;
                tex.color = c;
            }
        }

        if (mTextToFade != null)
        {
            foreach (SpriteText tex in mTextToFade)
            {
                // Text does not follow alpha smoothly. It stays hidden while alpha is below 1 and
                // is unhidden only once the fade completes.
                if (alpha == 1 && tex.IsHidden())
                {
                    tex.Hide(false);
                }
                else if (alpha < 1)
                {
                    tex.Hide(true);
                }
            }
        }
    }
    
	public override void Show ()
	{
        // The fade is applied before the object is activated, and the collider and overlay
        // settings after it.
        UpdateConnecting();
	    gameObject.SetActiveRecursively(true);
        SetupCollider();
        SetupOverlay();
	}

	public override void Hide ()
	{
        gameObject.SetActiveRecursively(false);
	}

    private void Begin(bool showConnecting, bool enableColliders, bool showIndicator, Transform overrideColliderTransform, bool showOverlay)
    {
        mOverrideColliderTransform = overrideColliderTransform;
		mShowIndicator = showIndicator;
		
		if( busyIndicator != null )
		{
			if( mShowIndicator )
			{
				busyIndicator.isBusy = true;
			}
			else
			{
				busyIndicator.isBusy = false;
				busyIndicator.FinishAnimation();
			}
		}

        mShowConnecting = showConnecting;
		mShowConnectingTimer = secondsBeforeShowConnecting;
        mEnableColliders = enableColliders;
        mShowOverlay = showOverlay;
        // Push comes after every option is stored; Show reads mEnableColliders, mShowOverlay and
        // the connecting flags.
        Push();
    }

    public void End()
    {
		if( busyIndicator != null )
		{
			busyIndicator.isBusy = false;
		}
        Pop();
    }
}
