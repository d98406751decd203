/*
 * Runs the street step of the tutorial from Update, branching on the tutorial stage held by
 * PlayerStats. In the Shopping stage it instantiates the street-view prefab under SceneRoot and
 * finds its arrow sprite and "MSG" text by name. It fills in the message, places the camera and
 * player, and hooks Movement.OnFinishedMoving so that OnPlayerMoved sets mPlayerInTargetZone,
 * after which Update swaps the message and moves the arrow. In the Flirting stage it builds the
 * street view again with another message and puts a sparkle on the Montaigne exit. The m-prefixed
 * bools are one-shot guards, so each step runs once however many frames pass.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Tutorial/Street")]
public class TutorialStreetViewController : MonoBehaviour
{
    /// <summary>
    /// The first instance to run Start claims the singleton, and later instances leave it
    /// unchanged.
    /// </summary>
    static TutorialStreetViewController mInstance = null;
    public static TutorialStreetViewController Instance
    {
        get { return mInstance; }
    }

	private UIButton mDoorBtn;
	private UISprite mDoorArrow;
	private SpriteText msg;
	public GameObject streetView;
	public GameObject louiseGraphic;
	
	private GameObject mStreet;	
	private bool mSparklesCreated;
	private bool mArrowLoaded;
	private bool mMessageLoaded;	
	private bool mSetArrowAnimation;
	private bool mPlayerUpdated;
	private bool mDirectingToNextStreet;
	private BoxCollider mBc;
	private bool mPrefabInstantiated;	
	private bool mPlayerInTargetZone;
	private bool mWaitingToProceed;
	private GameObject montaigneExit;
	// Use this for initialization
	void Start ()
	{
		if (mInstance == null)
		{
            mInstance = this;
		}
		
		// This mode is released in OnDisable through RemoveMode with the same gameObject.
		if (HUDController.Instance)
            HUDController.Instance.SetMode(HUDController.Mode.Showdown, this.gameObject);
		
		montaigneExit = GameObject.Find("To Montaigne");
		
		// The exit is looked up before this check, so the Flirting branch can find the object by
		// name later; here it is only hidden.
		if (PlayerStats.Instance && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Shopping)
		{
			// hide montaigne exit
			montaigneExit.SetActiveRecursively(false);
		}
	}
	
	void OnDisable()
	{
		// Destroys the street-view copy this controller instantiated, so disabling the controller
		// does not leave it behind under SceneRoot.
		if (mStreet != null)
		{
			DestroyImmediate(mStreet);
			mStreet = null;
		}
		if (HUDController.Instance)
            HUDController.Instance.RemoveMode( this.gameObject );
	}
	
	/// <summary>
	/// Removes the sparkle registered on the street view, but only when both the view and
	/// SparkleManager exist.
	/// </summary>
	void OnAboutToLoadLevel()
	{
		// remove sparkle first
		if (mStreet && SparkleManager.Instance)
		{
			SparkleManager.Instance.RemoveSparkleFromObject(mStreet);
		}
	}
	
	void Update ()
	{
		if (PlayerStats.Instance && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Shopping)
		{
			// This needs the prefab from a previous frame, so on the frame the view is built the
			// text is not set yet; it is set on the next frame and only then is the hidden view
			// shown.
			if (!mMessageLoaded && mPrefabInstantiated)
			{
				if (msg)
				{
					msg.gameObject.transform.localPosition = new Vector3(msg.gameObject.transform.localPosition.x,
																		-7,
																		msg.gameObject.transform.localPosition.z);
					msg.Text = string.Format(LocalizationText.GetText("TUTORIAL_STREET_TEXT"), Profile.Instance.GetString("Name"));
					mMessageLoaded = true;
					// Re-activates the view that was deactivated right after instantiation, so it
					// first appears with its message already filled in.
					if (mStreet)
						mStreet.SetActiveRecursively(true);
				}
			}
		
			// Runs once: it turns movement on, places the camera at (3, 1.6) and the player at
			// (4.8, 0.5, -2.5), and subscribes OnPlayerMoved.
			if (!mPlayerUpdated)
			{
				ClickToMove ctm = Player.Instance.gameObject.GetComponent<ClickToMove>();
				Movement m = Player.Instance.gameObject.GetComponent<Movement>();
				
				if (m)
					m.enabled = true;
					
				ctm.enabled = true;
				
				// mPlayerUpdated stops this subscription from being added again on later frames.
				m.OnFinishedMoving += OnPlayerMoved;
				// update player position and camera position
				Camera cm = Camera.main;
				
				PanCamera pc = null;
				
				if (cm)
				{
					pc = cm.GetComponentInChildren<PanCamera>();
				}
				
				cm.transform.localPosition = new Vector3(3, 1.6F, cm.transform.localPosition.z);
				
				// PanCamera is turned off so it does not move the camera away from the position
				// just set.
				if (pc)
					pc.enabled = false;
				
				Player.Instance.transform.position = new Vector3(4.8F, 0.5F, -2.5F);
				
				mPlayerUpdated = true;
			}
			
			// set arrow animation
			if (ArrowAnimation.Instance && !mSetArrowAnimation && mDoorArrow)
			{
				// This waits until mDoorArrow has been found in the instantiated view, so it
				// starts on or after the frame that built the view.
				ArrowAnimation.Instance.StartAnmiation(mDoorArrow.transform.position);
				mSetArrowAnimation = true;
			}
			
			if (mStreet == null)
			{
				if (SceneRoot.instance)
				{
					if (streetView)
					{
						mStreet = Instantiate(streetView) as GameObject;
						mPrefabInstantiated = true;
						// localPosition is set before parenting, so Unity keeps the resulting
						// world position when the parent changes.
						mStreet.transform.localPosition = new Vector3(-123f, -25f, -700f);
						mStreet.transform.parent = SceneRoot.instance.transform;

						// get spriteTexts within streetview
						UIButton[] btns = mStreet.GetComponentsInChildren<UIButton>();
						SpriteText[] texts = mStreet.GetComponentsInChildren<SpriteText>();
						// Passing true also finds inactive sprites, so the arrow is found even if
						// it is inactive in the prefab.
						UISprite[] sprites = mStreet.GetComponentsInChildren<UISprite>(true);
						
						foreach(UIButton btn in btns)
						{
							// Buttons named "btn" are moved to x = 1000.
							if (string.Compare(btn.name, "btn") == 0)
							{
								btn.transform.position = new Vector3(1000, 0, 0);
							}
						}
						
						foreach(UISprite sp in sprites)
						{
							if (string.Compare(sp.name, "TutorialArrow") == 0)
							{
								mDoorArrow = sp;
							}
						}
						foreach(SpriteText txt in texts)
						{
							if (string.Compare(txt.name, "MSG") == 0)
							{
								msg = txt;
							}
						}
					}
					
					// Hidden until the message is filled in on a later frame.
					if (mStreet)
						mStreet.SetActiveRecursively(false);
				}
			}
			
			// The sparkle is parented under the street view, so it is shown and hidden together
			// with the view.
			if (!mSparklesCreated && SparkleManager.Instance && mStreet)
			{
				GameObject go = SparkleManager.Instance.GetSelectedPrefab(SparkleManager.SparklePrefab.ClothingRack);
				go.transform.parent = mStreet.transform;
				
				// rotate 180 about Y axis
				go.transform.rotation = Quaternion.AngleAxis(180, new Vector3(0, 1, 0));
				go.transform.position = new Vector3(0.3F, -0.15F, 0);
				go.transform.localScale = new Vector3(0.3F, 0.3F, 1);
				SparkleManager.Instance.AddSparkle(go);
				mSparklesCreated = true;
			}
			
			if (!mArrowLoaded && mDoorArrow)
			{
				mDoorArrow.transform.localPosition = new Vector3(203f, -40f, 0);
				mArrowLoaded = true;
			}
			
			// mPlayerInTargetZone is set by OnPlayerMoved; mWaitingToProceed makes this block run
			// once.
			if ( mPlayerInTargetZone && !mWaitingToProceed )
			{
				msg.Text = LocalizationText.GetText("EVO_TUTORIAL_ENTER_SHOP");
				// update position of arrow
				UpdateArrow(new Vector3(212f, 0f, 0f), new Vector3(0f, 5f, 0), mDoorArrow);
				
				GameObject clickIndicator = GameObject.Find("ClickIndicator");
				if (clickIndicator)
				{
					DestroyImmediate(clickIndicator);
				}
				// Destroying the click blocker lets the player's clicks reach the scene.
				DestroyImmediate(GameObject.Find("TutorialStreetClickBlocker"));
				mWaitingToProceed = true;
			}
		}
		else if (PlayerStats.Instance && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Flirting)
		{
			// Runs once: it frees clicks, places the camera and player, turns click-to-move off
			// and builds a fresh street view.
			if (!mDirectingToNextStreet)
			{
				GameObject go = GameObject.Find("TutorialStreetClickBlocker");
				DestroyImmediate(go);
				
				Camera cm = Camera.main;
				cm.transform.localPosition = new Vector3(-3, -2.8F, 0);
				
				ClickToMove ctm = Player.Instance.gameObject.GetComponent<ClickToMove>();
				if (ctm)
					ctm.enabled = false;
				Player.Instance.transform.position = new Vector3(-2.5F, -3.6F, 16.5F);
				
				mStreet = Instantiate(streetView) as GameObject;
				mStreet.transform.localPosition = new Vector3(-123f, -25f, -700f);
				mStreet.transform.parent = SceneRoot.instance.transform;
				
				SpriteText[] texts = mStreet.GetComponentsInChildren<SpriteText>();
				UISprite[] sprites = mStreet.GetComponentsInChildren<UISprite>(true);
				
				foreach(UISprite sp in sprites)
				{
					if (string.Compare(sp.name, "TutorialArrow") == 0)
					{
						mDoorArrow = sp;
						// Only the UISprite component is destroyed here; the loop stops at the
						// first sprite named "TutorialArrow".
						DestroyImmediate(mDoorArrow);
						break;
					}
				}
				foreach(SpriteText txt in texts)
				{
					if (string.Compare(txt.name, "MSG") == 0)
					{
						msg = txt;
						break;
					}
				}
				
				msg.Text = LocalizationText.GetText("EVO_TUTORIAL_CHANGE_LOCATION");
				
				// attach sparkle to the controller 
				montaigneExit = GameObject.Find("To Montaigne");
				// A sparkle is added only if the exit object exists; the Shopping branch hid it,
				// and GameObject.Find does not return inactive objects.
				if (montaigneExit)
				{
					SparkleManager.Instance.CreateSparkleFromScratch(montaigneExit, 
						SparkleManager.SparklePrefab.ClothingRack, 
						montaigneExit.transform, Vector3.zero, 
						Quaternion.AngleAxis(180, new Vector3(0, 1, 0)),
						new Vector3(0.2F, 0.1F, 1)); // include sparkle rotation, position and scale
				}
				mDirectingToNextStreet = true;
			}
		}
	}
	
    /// <summary>
    /// Fires whenever Movement reports a finished move; the flag is set whatever atDestination
    /// holds, and movement is turned off so the player waits for the next step.
    /// </summary>
    private void OnPlayerMoved(bool atDestination)
    {
        ClickToMove ctm = Player.Instance.gameObject.GetComponent<ClickToMove>();
		Movement m = Player.Instance.gameObject.GetComponent<Movement>();
				
		if (m)
			m.enabled = false;
					
		ctm.enabled = false;
		
		GameObject clickIndicator = GameObject.Find("ClickIndicator");
		if (clickIndicator)
		{
			DestroyImmediate(clickIndicator);
		}
		
		mPlayerInTargetZone = true;
	}
	
	/// <summary>
	/// Any existing SineMovement is removed first, so only the new one makes the arrow bob around
	/// the new base position.
	/// </summary>
	private void UpdateArrow(Vector3 pos, Vector3 factorPos, UISprite arrow)
	{
		SineMovement smv = arrow.GetComponent<SineMovement>();
		if (smv)
		{
			DestroyImmediate(smv);
		}
		arrow.transform.localPosition = pos;
		SineMovement sm = arrow.gameObject.AddComponent<SineMovement>();
		sm.factor = 5.0f;
		sm.movement = factorPos;
	}
	
	/// <summary>
	/// Works like the overload above, but for a button, and it also sets the world rotation.
	/// </summary>
	private void UpdateArrow(SineMovement mov, Vector3 pos, Vector3 factorPos, UIButton arrow, Quaternion rotation)
	{
		SineMovement smv = arrow.GetComponent<SineMovement>();
		if (smv)
		{
			DestroyImmediate(smv);
		}
		arrow.gameObject.transform.localPosition = pos;
		arrow.gameObject.transform.rotation = rotation;
		SineMovement sm = arrow.gameObject.AddComponent<SineMovement>();
		sm.factor = 5.0f;
		sm.movement = factorPos;
	}
}
