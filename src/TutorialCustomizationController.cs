/*
 * Runs the character-creation step of the tutorial. While the player's tutorial stage is
 * CharacterCreation, Update builds the customize view once no popup is open, finds its parts, sets
 * up the player and adds a sparkle to the okay button, with a flag keeping each step to one run.
 * The first button click moves the popout, changes the message and points the button and the okay
 * sender at DestroyTutorial. When the stage changes, Update calls DestroyTutorial, which tears the
 * view down and disables the component.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Tutorial/Customization")]
public class TutorialCustomizationController : MonoBehaviour {
	
	// I retain control over this object, not JobController
	public GameObject customizeView;

	/// <summary>
	/// Set once the view is instantiated; it blocks a second instantiation and lets the message
	/// text be filled in.
	/// </summary>
	bool mPrefabLoaded = false;
	bool mMessageLoaded = false;
	bool mSparklesCreated = false;
	bool mPlayerUpdated = false;
	
	/// <summary>
	/// Local position given to the view after it is parented under SceneRoot.
	/// </summary>
	Vector3 mCustomizePos = new Vector3(-2600.0f, -2000.0f, -720.0f);
	
	GameObject mCustomize = null;
	GameObject mStyleIcons;
	/// <summary>
	/// Holds the sparkle: the okay button's collider object if one is found, otherwise the view
	/// root. Both removal paths need it.
	/// </summary>
	GameObject mCurrentSparkleParent;
	
	SetZDepthByHeight mSetDepth;
	SpriteText msg;
	EZFake mPopOut;
	UIButton mBtn;
	MeshRenderer mOverlay;
	Camera tutorialCamera;
	
	/// <summary>
	/// Only the first instance to run Start sets this; later instances leave it as it is.
	/// </summary>
	private static TutorialCustomizationController mInstance = null;
	public static TutorialCustomizationController Instance
	{
		get
		{
			return mInstance;
		}
	}
	
	public GameObject sparkles
	{
		get
		{
			GameObject sparkleObject = null;
			// Returns null if either the manager or the parent is missing.
			if ( SparkleManager.Instance != null && mCurrentSparkleParent != null ) sparkleObject = SparkleManager.Instance.FindSparkleInObject(mCurrentSparkleParent);
			return sparkleObject;
		}
	}
	
	protected void OnAboutToLoadLevel()
	{
		if( mCurrentSparkleParent != null && SparkleManager.Instance != null )
		{
			SparkleManager.Instance.RemoveSparkleFromObject( mCurrentSparkleParent );
		}
	}
	
	/// <summary>
	/// Switches the HUD into tutorial mode with this object as owner.
	/// </summary>
	void  Start (){
		if(mInstance == null) mInstance = this;
		
		if( HUDController.Instance != null )
		{
			HUDController.Instance.SetMode (HUDController.Mode.Tutorial, gameObject);
		}		
	}
	
	public void DestroyTutorial()
	{
		if( mCurrentSparkleParent != null && SparkleManager.Instance != null )
		{
			SparkleManager.Instance.RemoveSparkleFromObject( mCurrentSparkleParent );
		}
		if(mCustomize != null)
		{
			// DestroyImmediate takes effect at once, so child components of the view then compare
			// equal to null and their blocks below are skipped.
			DestroyImmediate(mCustomize);
			mCustomize = null;
		}
		if(msg != null)
		{
			DestroyImmediate(msg);
			msg = null;
		}
		if(mPopOut != null)
		{
			DestroyImmediate(mPopOut);
			mPopOut = null;
		}
		if(mBtn != null)
		{
			DestroyImmediate(mBtn);
			mBtn = null;
		}
		
		if(tutorialCamera != null)
		{
			DestroyImmediate(tutorialCamera);
			tutorialCamera=null;
		}
		// Stops Update, so the teardown does not run again on every frame once the stage has moved
		// on.
		enabled = false;
	}
	
	/// <summary>
	/// Called by mBtn on its first click, as wired in Update. It expects mPopOut, msg and
	/// mCustomize to be set.
	/// </summary>
	void OnClickFirstMessage()
	{
		Vector3 newPos = new Vector3(mPopOut.transform.position.x, mPopOut.transform.position.y, mPopOut.transform.position.z);
		// Moves the popout 100 units left in world x; for example, x = 30 becomes -70.
		newPos.x -= 100.0f;
		mPopOut.transform.position = newPos;
		msg.Text = LocalizationText.GetText("TUTORIAL_DRESSING_STATISTICS");
		
		if (mBtn != null)
		{
			// The next click on the same button ends the tutorial.
			mBtn.methodToInvoke = "DestroyTutorial";
		}
		
		UISendMessage mOkay = mCustomize.GetComponentInChildren<UISendMessage>();
			if(mOkay != null)
			{
				mOkay.methodName="DestroyTutorial";
			}
		
		if(tutorialCamera != null)
		{
			// Raises the camera from y 17, set at load, to 55 before deactivating it.
			tutorialCamera.transform.localPosition = new Vector3(4f,55f,0f);			
			tutorialCamera.gameObject.SetActiveRecursively(false);
		}
		
		if( mStyleIcons != null )
			mStyleIcons.SetActiveRecursively(true);
	}
	
	void Update () {
		if(PlayerStats.Instance != null && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.CharacterCreation) // Customize state
		{
			if(!mMessageLoaded && mPrefabLoaded && msg)
			{
				msg.Text = LocalizationText.GetText("TUTORIAL_CUSTOMIZATION");
				mMessageLoaded = true;
			}
			
			// Runs once and expects Player.Instance to exist; depth sorting is turned on and
			// click-to-move is turned off.
			if(!mPlayerUpdated)
			{
				ClickToMove mCTM = Player.Instance.gameObject.GetComponent<ClickToMove>();
				SetZDepthByHeight mZDepth = Player.Instance.gameObject.GetComponent<SetZDepthByHeight>();
		
				if(mZDepth != null)
				{
					mZDepth.enabled = true;
				}
				if(mCTM != null)
				{
					mCTM.enabled = false;
				}
				
				mPlayerUpdated = true;
			}
			
			if(!mPrefabLoaded)
			{
				// Called on every frame until the view loads, including frames blocked by a popup.
				RemotePushNotifications.DisplayPrompt();
				
				// While a popup is active, instantiation is retried on later frames.
				if(customizeView != null && !PopUpManager.Instance.Active())
				{
					mCustomize = Instantiate(customizeView) as GameObject;
					mCustomize.transform.parent = SceneRoot.instance.transform;
					mCustomize.transform.localPosition = mCustomizePos;
					SpriteText[] sprites = mCustomize.GetComponentsInChildren<SpriteText>();
					mPopOut = mCustomize.GetComponentInChildren<EZFake>();
					MeshRenderer[] renderers = mCustomize.GetComponentsInChildren<MeshRenderer>();
					mBtn = mCustomize.GetComponentInChildren<UIButton>();
					if (mBtn != null)
					{
						mBtn.scriptWithMethodToInvoke = this;
					}
					if (mBtn != null)
					{
						mBtn.methodToInvoke = "OnClickFirstMessage";
					}
					if (mBtn != null)
					{
						mBtn.FindOuterEdges();
					}
					tutorialCamera = mCustomize.GetComponentInChildren<Camera>();
					if(tutorialCamera != null)
					{
						tutorialCamera.transform.localPosition = new Vector3(4f,17f,0f);
					}
					// If several renderers are named "Overlay", the last one found is used.
					foreach(MeshRenderer mr in renderers)
					{
						if(string.Equals(mr.name,"Overlay")){ mOverlay = mr; }
                    }
					foreach(SpriteText sp in sprites)
					{
						if(string.Compare(sp.name, "MSG") == 0)
						{
							msg = sp;
						}
					}
					
					Transform st = mCustomize.transform.FindChild("StyleIcons");
					if( st != null ) mStyleIcons = st.gameObject;
					if( mStyleIcons != null ) mStyleIcons.SetActiveRecursively(false);
					mPrefabLoaded = true;
				}
			}
			// Retried on each frame until mCustomize exists.
			if(!mSparklesCreated)
			{
				if ( SparkleManager.Instance != null && mCustomize != null )
				{
					mCurrentSparkleParent = mCustomize;
					TutorialMessage msg = mCustomize.GetComponent<TutorialMessage>();
					GameObject messageBtnObj = null; 
					if ( msg != null && msg.btnOkay != null ) messageBtnObj = msg.btnOkay;
					
					BoxCollider boxCollider = null;
					if ( messageBtnObj != null ) boxCollider = messageBtnObj.GetComponentInChildren<BoxCollider>();
					if ( boxCollider != null ) mCurrentSparkleParent = boxCollider.gameObject;
					
					// The sparkle is offset 5 units along local z from its parent.
					SparkleManager.Instance.CreateSparkleFromScratch( mCurrentSparkleParent, SparkleManager.SparklePrefab.Button, mCurrentSparkleParent.transform, new Vector3( 0f, 0f, -5f ), Quaternion.AngleAxis(180f,Vector3.zero) , new Vector3 (1f, 1f, 1f) );
					mSparklesCreated = true;
				}
			}
		}
		else
		{
			DestroyTutorial();
		}
	}
	
	/// <summary>
	/// Does nothing until the view has loaded and an Overlay renderer was found.
	/// </summary>
	public void HideOverlay()
	{
		if(mOverlay != null)
		{
			mOverlay.renderer.enabled = false;
		}
	}
	
	public void ShowOverlay()
	{
		if(mOverlay != null)
		{
			mOverlay.renderer.enabled = true;
		}
	}
	
	/// <summary>
	/// Deactivates the camera's whole GameObject and its children, not only the Camera component.
	/// </summary>
	public void DisableCamera()
	{
		if(tutorialCamera != null)
		{
			tutorialCamera.gameObject.SetActiveRecursively(false);
		}
	}
	
	public void EnableCamera()
	{
		if(tutorialCamera != null)
		{
			tutorialCamera.gameObject.SetActiveRecursively(true);
		}
	}
}
