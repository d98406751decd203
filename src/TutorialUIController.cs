/*
 * Controls the flirting part of the tutorial: a message window, up to five arrow sprites, an OK
 * button and a background collider. Awake caches the message text and enables the collider. On the
 * first Flirting-stage frame Update parks every arrow and bobs the main one. StartFlirtingTutorial
 * clears the icons and shows the message, then calls ShowActionBtn. That method enables only the
 * fashion button, puts a sparkle on it, parks the OK button and disables the collider.
 * mCurrentSparkleParent links the sparkle created there to the Show, Hide and removal calls.
 */
using UnityEngine;

public class TutorialUIController : MonoBehaviour
{
    static TutorialUIController mInstance = null;
    public static TutorialUIController Instance
    {
        get { return mInstance; }
    }
	
	public GameObject okButton;
	public SpriteText mainMessageField;
	public EZFake window;
	
	public UISprite arrow;
	public UISprite arrow1;
	public UISprite arrow2;
	public UISprite arrow3;
	public UISprite arrow4;
	
	public BoxCollider backgroundCollider;
	
	private GameObject mCurrentSparkleParent;

	// fixed arrow positions
	Vector3 mAwayPos = new Vector3(1000, 0, 0);
	/// <summary>
	/// Local positions: the main arrow's base position and the bob offset that SineMovement applies
	/// to it.
	/// </summary>
	Vector3 mArrowPos = new Vector3(-67, 70, -20);
	Vector3 mArrowMovPos = new Vector3(0, 5, 0);
	
	Vector3 mMSGPos = new Vector3(-105, 137, -3);
	Vector3 mWindowPos = new Vector3(-163.5f, 154, 0);
	float mArrowMovFactor = 5.0f;
	
	// messages to display
	private string mTutorialString2 = string.Empty;
	
	// tutorial ordering stuff
	private bool misFirstFilteringChecked = false;
	
	void Awake()
	{
		if ( mInstance == null )
        {
            mInstance = this;
        }
		
		// The localized text is read once in Awake and reused by StartFlirtingTutorial and
		// ShowActionBtn.
		mTutorialString2 = LocalizationText.GetText("TUTORIAL_FLIRTING_3");
		
		if (mainMessageField != null)
		{
			mainMessageField.Text = string.Empty;
		}
		
		if (backgroundCollider)
		{
			// Stays enabled until ShowActionBtn disables it so the fashion button can be used.
			backgroundCollider.enabled = true;
		}
	}
	
	void OnAboutToLoadLevel()
	{
		// remove sparkle first
        if ( SparkleManager.Instance && mCurrentSparkleParent )
        {
            SparkleManager.Instance.RemoveSparkleFromObject(mCurrentSparkleParent);
        }
	}
	
	void OnDestroy()
	{
		// remove sparkle first
        if (SparkleManager.Instance && mCurrentSparkleParent )
        {
            SparkleManager.Instance.RemoveSparkleFromObject(mCurrentSparkleParent);
        }
	}
	
	void Update ()
	{
		
		if (PlayerStats.Instance && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Flirting)
		{
			// Runs once, on the first frame in the Flirting stage: every arrow is parked, then the
			// main arrow is placed and bobs.
			if (!misFirstFilteringChecked)
			{
			    ResetArrows();
			    
			    if (arrow)
				    TransferArrow(arrow, mArrowMovPos, mArrowPos);
				    
				misFirstFilteringChecked = true;
			}
		}
	}
	
	private void OnClick()
	{
		Debug.Log("This");
	}
	
	public void StartFlirtingTutorial()
	{
		if (StyleBattleUIController.Instance)
		{
			// set button to disable
			StyleBattleUIController.Instance.DisableButtons();
		}
		
		// The icons root held by TutorialMessage on this same object is destroyed, if there is
		// one.
		TutorialMessage tuto = gameObject.GetComponent<TutorialMessage>();
		GameObject iconsRoot = null;
		
		if (tuto)
		{
			iconsRoot = tuto.iconsRoot;
		}
		
		if (iconsRoot)
		{
			DestroyImmediate(iconsRoot);
		}
		
		if (mainMessageField && transform)
		{
			mainMessageField.Text = mTutorialString2;
			if (window)
				window.transform.localPosition = mWindowPos;
			mainMessageField.transform.localPosition = mMSGPos;
		}
		
		// The object is activated after its text and positions are set.
		gameObject.SetActiveRecursively(true);
		
		ShowActionBtn();
	}
	
	private void ShowActionBtn()
	{
		if (arrow)
		{
			TransferArrow(arrow, mArrowMovPos, mArrowPos);
		}
		
		if (mainMessageField)
		{
			mainMessageField.Text = mTutorialString2;
		}
		
		// enable buttons
		StyleBattleUIController sbc = StyleBattleUIController.Instance;
		// Buttons were disabled in StartFlirtingTutorial; only the fashion button is enabled again
		// here.
		sbc.EnableButton(sbc.fashionButton, sbc.button2Text);
		
		// attach sparkle to the controller 
		if (SparkleManager.Instance)
		{
		    // Falls back to this object when the fashion button has no BoxCollider in its
		    // children.
		    mCurrentSparkleParent = this.gameObject;
			if (sbc && sbc.fashionButton)
			{
				BoxCollider bc = sbc.fashionButton.GetComponentInChildren<BoxCollider>();
				if (bc)
				{
					mCurrentSparkleParent = bc.gameObject;
				}
			}
			SparkleManager.Instance.CreateSparkleFromScratch(mCurrentSparkleParent,
			    SparkleManager.SparklePrefab.Button, 
			    mCurrentSparkleParent.transform, new Vector3(0.5F, -0.5F, -5F), 
			    Quaternion.AngleAxis(180, Vector3.zero),
			    new Vector3(1F, 1F, 1F)); // include sparkle rotation, position and scale
		
		}
		
		MoveAwayOKBtn();
		
		// give access to button
		if (backgroundCollider)
		{
			// Disabling the collider lets clicks reach the fashion button.
			backgroundCollider.enabled = false;
		}
	}

	public void TransferArrow(UISprite btn, Vector3 mov, Vector3 pos)
	{
		// Removes SineMovement from the sprite and its children, so a repeated call does not stack
		// bobbing.
		SineMovement[] sm = btn.GetComponentsInChildren<SineMovement>();
		foreach(SineMovement smv in sm)
		{
			DestroyImmediate(smv);	
		}
		btn.transform.localPosition = pos;
		SineMovement smObj = btn.gameObject.AddComponent<SineMovement>();
		smObj.movement = mov;
		smObj.factor = mArrowMovFactor;
	}
	
	public void ResetArrows()
	{
		if (arrow)
		    MoveAway(arrow);
		    
		if (arrow1)
			MoveAway(arrow1);
			
		if (arrow2)
			MoveAway(arrow2);
			
		if (arrow3)
			MoveAway(arrow3);
			
		if (arrow4)
			MoveAway(arrow4);
	}
	
	public void ShowSparkle()
	{
		if (SparkleManager.Instance && mCurrentSparkleParent)
		{
			GameObject go = SparkleManager.Instance.FindSparkleInObject(mCurrentSparkleParent);
			if (go)
			{
				SparkleManager.Instance.ShowSparkle(go);
				SparkleManager.Instance.ResetSparkleTimer(go);
			}
		}
	}
	
	public void HideSparkle()
	{
		if (SparkleManager.Instance && mCurrentSparkleParent)
		{
			GameObject go = SparkleManager.Instance.FindSparkleInObject(mCurrentSparkleParent);
			if (go)
			{
				SparkleManager.Instance.HideSparkle(go); // hide sparkle
			}
		}
	}
	
	public void MoveAwayWindow()
	{
		if (window)
			MoveAway(window);
	
		if (SparkleManager.Instance && mCurrentSparkleParent)
		{
			GameObject go = SparkleManager.Instance.FindSparkleInObject(mCurrentSparkleParent);
			if (go)
			{
				SparkleManager.Instance.HideSparkle(go); // hide sparkle
			}
		}
	}
	
	private void MoveAwayOKBtn()
	{
		if (okButton)
			MoveAway(okButton);
	}
	
	private void MoveAway(UISprite btn)
	{
		// Only SineMovement components on the sprite itself are removed before it is parked at
		// mAwayPos (x = 1000).
		SineMovement[] sm = btn.GetComponents<SineMovement>();
		foreach(SineMovement smv in sm)
		{
			DestroyImmediate(smv);	
		}
		btn.transform.localPosition = mAwayPos;
	}
	
	private void MoveAway(GameObject button)
	{
		button.transform.localPosition = mAwayPos;
	}
	
	private void MoveAway(EZFake tab)
	{
		tab.transform.localPosition = mAwayPos;
		// The message field is parked at the same place as the window.
		if (mainMessageField)
			mainMessageField.transform.localPosition = new Vector3(1000,0,0);
	}
}
