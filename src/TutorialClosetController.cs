/*
 * Runs a closet tutorial step from Update while the player's tutorial stage is before
 * DressingIn3Slots. Each setup task runs once, gated by its flag. Setup stops the player's
 * click-to-move and creates the closet view under the scene root. It points the view's OK button
 * at DestroyTutorial, adds a bobbing arrow and click blockers, and places the player and camera.
 * It then puts a sparkle on the OK button. After setup, each frame hides or shows the closet, and
 * closetEntered or DestroyTutorial removes the tutorial objects.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Tutorial/Closet")]
public class TutorialClosetController : MonoBehaviour {
	
	// I retain control over this object, not JobController
	public GameObject closetView;
	/// <summary>
	/// Prefab created once during setup as mBlocker and destroyed by deleteClickBlockers.
	/// </summary>
	public GameObject clickBlockers;

	GameObject mCloset = null;
	/// <summary>
	/// The sparkle is attached here: the OK button's collider object if one is found, otherwise the
	/// closet instance.
	/// </summary>
	GameObject mCurrentSparkleParent;
	
	/// <summary>
	/// The first instance to run Start keeps this slot; later instances never replace it.
	/// </summary>
	private static TutorialClosetController mInstance = null;
	public static TutorialClosetController Instance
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
			// Returns null when there is no SparkleManager or no sparkle parent yet.
			if ( SparkleManager.Instance != null && mCurrentSparkleParent != null ) sparkleObject = SparkleManager.Instance.FindSparkleInObject(mCurrentSparkleParent);
			return sparkleObject;
		}
	}


	protected void OnAboutToLoadLevel()
	{
		if( SparkleManager.Instance != null && mCurrentSparkleParent != null )
		{
			SparkleManager.Instance.RemoveSparkleFromObject( mCurrentSparkleParent );
		}
	}
		

	public void Start()
	{
		if( mInstance == null ) mInstance = this;
	}
	
	/// <summary>
	/// Set as the OK button's target during setup. It destroys the closet and its parts, turns
	/// ClickToMove back on and removes the blockers and arrow. Unity's null checks skip parts that
	/// were already destroyed with the closet.
	/// </summary>
	public void DestroyTutorial()
	{
		if( SparkleManager.Instance != null && mCurrentSparkleParent != null )
		{
			SparkleManager.Instance.RemoveSparkleFromObject( mCurrentSparkleParent );
		}
		if(mCloset != null)
		{
			DestroyImmediate(mCloset);
			mCloset = null;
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
		ClickToMove mCTM = Player.Instance.gameObject.GetComponent<ClickToMove>();
		if(mCTM != null)
		{
			mCTM.enabled = true;
		}
		deleteClickBlockers();
		if(mArrow != null)
		{
			DestroyImmediate(mArrow);
		}
	}
	
	/// <summary>
	/// None of these flags is ever reset, so each setup step runs at most once for this component.
	/// </summary>
	bool mPrefabLoaded = false;
	bool mMessageLoaded = false;
	bool mSparklesCreated = false;
	bool mPlayerUpdated = false;
	bool mClosetEntered = false;
	
	SetZDepthByHeight mSetDepth;
	SpriteText msg;
	EZFake mPopOut;
	GameObject mBtn;
	
	Vector3 mClosetPos = new Vector3(2.4f, -60.0f, -720.0f);
	
	void Update () {
		if( PlayerStats.Instance != null && PlayerStats.Instance.tutorialStage < PlayerStats.TutorialStage.DressingIn3Slots )
		{
			// This check comes before the prefab block, so the text is set on the frame after msg
			// is first found.
			if(!mMessageLoaded && mPrefabLoaded && msg )
			{
				msg.Text = LocalizationText.GetText("EVO_TUTORIAL_ENTER_CLOSET");
				mMessageLoaded = true;
			}
			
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
			
			if(!mPrefabLoaded && closetView != null)
			{
				mCloset = Instantiate(closetView) as GameObject;
				mCloset.transform.parent = SceneRoot.instance.transform;
				mCloset.transform.localPosition = mClosetPos;
				SpriteText[] sprites = mCloset.GetComponentsInChildren<SpriteText>();
				mPopOut = mCloset.GetComponentInChildren<EZFake>();
				// mBtn is the closet root itself, and the UISendMessage is looked up among its
				// children.
				mBtn = mCloset; // the OK button's UISendMessage is found below
				if(mBtn != null)
				{
					UISendMessage mOkay = mBtn.GetComponentInChildren<UISendMessage>();
					if(mOkay != null)
					{
						mOkay.targetGO=gameObject;
						mOkay.methodName="DestroyTutorial";
					}
				}
				foreach(SpriteText sp in sprites)
				{
					// Compares names by exact case, and if several children are named MSG the last
					// one found wins.
					if(string.Compare(sp.name, "MSG") == 0)
					{
						msg = sp;
					}
				}
				
				mArrow = Instantiate(TutorialController.Instance.arrowPrefab) as GameObject;
				if(mArrow != null)
				{
				    mArrow.transform.position = new Vector3(0f, 62f, 600f);
				    mArrow.transform.rotation = Quaternion.AngleAxis(0f,new Vector3(0f,0f,1f));
					SineMovement sI = mArrow.GetComponent<SineMovement>();
					if(sI != null)
					{
						// Sets the arrow's bob to 8 units on the y axis.
						sI.movement = new Vector3(0f, 8f, 0f);
					}
				}
				
				Player.Instance.transform.position = new Vector3(0.5f, -0.1f, 0.5f);
				Camera mCam = Camera.main;
				mCam.orthographicSize = 1.3f;
				mCam.transform.localPosition = new Vector3(1.25f,0.3f,mCam.transform.localPosition.z);
				
				PanCamera mPan = null;
				if(mCam != null)
				{
					mPan = mCam.GetComponentInChildren<PanCamera>();
				}
				if(mPan != null)
				{
					mPan.enabled = false;
				}
				mPrefabLoaded = true;
				mBlocker = Instantiate(clickBlockers) as GameObject;
			}
			if(!mSparklesCreated)
			{
				// mSparklesCreated is set even when this block is skipped, so a missing manager or
				// closet means no sparkle is ever made.
				if ( SparkleManager.Instance != null && mCloset != null )
				{
					mCurrentSparkleParent = mCloset;
					TutorialMessage msg = mCloset.GetComponent<TutorialMessage>();
					BoxCollider boxCollider = null;
					if ( msg != null && msg.btnOkay != null ) boxCollider = msg.btnOkay.GetComponentInChildren<BoxCollider>();
					if ( boxCollider != null ) mCurrentSparkleParent = boxCollider.gameObject;
					
					SparkleManager.Instance.CreateSparkleFromScratch( mCurrentSparkleParent, SparkleManager.SparklePrefab.Button, mCurrentSparkleParent.transform, new Vector3( -0.5f, 0.5f, -5f ), Quaternion.AngleAxis(180f,Vector3.zero) , new Vector3 (1f, 1f, 1f) );
				}
				mSparklesCreated = true;
			}
			
			if( mCloset != null )
			{
				// When this is true the closet is deactivated: while the closet is entered, a
				// mini-game runs or any menu is open.
				bool visible = (mClosetEntered == true || (StyleBattle.Instance != null && StyleBattle.Instance.currentMiniGameType != StyleBattle.MiniGameType.None)
					|| MenuController.IsAnyMenuActive() == true );
				mCloset.SetActiveRecursively( !visible );
			}
		}
	}
	
	GameObject mArrow = null;
	
	/// <summary>
	/// Removes the arrow and blockers and hands over to GetDressed; the closet stays until
	/// DestroyTutorial.
	/// </summary>
	public void closetEntered()
	{
		if(mArrow != null)
		{
			DestroyImmediate(mArrow);
		}
		deleteClickBlockers();
		GetDressed.Instance.TutorialGettingDressed();
	}
	
	GameObject mBlocker;
	
	public void deleteClickBlockers()
	{
		DestroyImmediate(mBlocker);
	}
}
