/*
 * Update builds the store tutorial step by step, each step guarded by its own flag. It finds the
 * clothing rack, instantiates storeView under SceneRoot, finds the arrows and MSG text, marks the
 * shop GUI and Store as tutorial, and freezes click-to-move. It then puts a sparkle on the rack
 * and, on the next frame, completes the shop quest. Once the player reaches level 2 it moves the
 * sparkle to the exit marker and shows the leave-shop text. Other tutorial code drives it through
 * the public move and show methods. OnClickExit sets the next stage, loads the next scene and
 * tears everything down through DestoryTutorial.
 */
using UnityEngine;

/// <summary>
/// The shop tutorial.  Most of this is in the editor, but this is the script
/// that hooks it up deeper into the rest of the game.
/// 
/// Makes messages, arrows and sparkles for inside the store,
/// and leads the player out of the store once level 2 is reached.
/// </summary>
[AddComponentMenu("Scripts/Tutorial/Store")]
public class TutorialStoreController : MonoBehaviour
{
	private static TutorialStoreController	mInstance			    	= null;
	public static TutorialStoreController	Instance			        {get{return mInstance;}}
	
	public GameObject storeView = null;

    /// <summary>
    /// Returns null unless SparkleManager exists and a parent has been recorded. Otherwise it
    /// returns the sparkle SparkleManager finds on that parent: the rack, the store or the exit
    /// marker.
    /// </summary>
    public GameObject sparkles
    {
        get
        {
            GameObject result = null;
            if (SparkleManager.Instance && mCurrentSparkleParent)
            {
                result = SparkleManager.Instance.FindSparkleInObject(mCurrentSparkleParent);
            }
            return result;
        }
    }
    public GameObject currentSparkleParent { set { mCurrentSparkleParent = value; } }

    public void SetTutorialClothingItem(Item item)
    {
        // The item must be non-null, because its itemID is copied to TutorialController.
        mClothingItem = item;
        if (TutorialController.Instance)
        {
            TutorialController.Instance.tutorialClothingItemID = mClothingItem.itemID;
        }
    }
	
	private bool mPrefabLoaded			                = false;
	private bool mMessageLoaded			                = false;
	private bool mShopGUIUpdate			                = false;
	private bool mShopUpdate			                = false;
    private bool mSparklesCreated                       = false;
    private bool mPlayerUpdated                         = false;
    private bool mWaitForLeaveStore                     = false;

	/// <summary>
	/// Home position of the store view. ResetTutorialPosition returns it here after MoveStoreView
	/// offsets.
	/// </summary>
	private Vector3 mStorePos			                = new Vector3(-200, -40, -1000);
	private SetZDepthByHeight mSetDepth                 = null;
    private SpriteText msg                              = null;
    public UISprite arrow                               = null;
    public UISprite arrow2                              = null;
    private UIButton mRack                              = null;
    private Vector3 mAwayPos;
    private UIButton mBtn                               = null;
    private SineMovement mMovement                      = null;
    private GameObject mStore                           = null;
    private GameObject mIcons                           = null;
    private GameObject mCurrentSparkleParent            = null;
	private Item mClothingItem							= null;
	private Vector3	mArrowPos 							= new Vector3(170, -20, 0);
    private TutorialClothingRackClick mClothingRack     = null;
    private GameObject mPopout                          = null;
    private GameObject mExitArrow                       = null;

    // Use this for initialization
	void Start ()
	{
		if (mInstance == null)
		{
			mInstance = this;    
		}

        // Off-screen parking spot used by MoveAwayArrow.
        mAwayPos = new Vector3(1000, 0, 0);
		
		//Set the mood to the showdown because we want to limit the buttons that are available during the tutorial.
		if (HUDController.Instance)
		{
            HUDController.Instance.SetMode(HUDController.Mode.Showdown, this.gameObject);
		}

        // hold onto this for resetting stuff later
        mExitArrow = GameObject.Find("_Arrow");
        if (mExitArrow)
        {
            mExitArrow.active = false;
        }
        Camera mCam = Camera.main;
        if (mCam)
        {
            // Zooms the camera in for the store; the level 2 step widens it to 2.
            mCam.orthographicSize = 1.7f;
        }
	}
	
	//We need to get rid of all the Sparkles created by us so that we don't have invalid sparkles left over from this level
    // delegate callback for when the level is about to be loaded away
    void OnAboutToLoadLevel()
    {
        // need to make sure to nuke the sparkles we made, otherwise they have invalid references and bad will happen
        if (mStore && SparkleManager.Instance)
        {
            SparkleManager.Instance.RemoveSparkleFromObject(mStore);
        }
    }

	public void DestoryTutorial()
	{
        if (mStore && SparkleManager.Instance)
        {
            SparkleManager.Instance.RemoveSparkleFromObject(mStore);
        }
		if (HUDController.Instance)
		{
			HUDController.Instance.RemoveMode(this.gameObject);
		}
		
		mInstance = null;
	}
	
	// Update is called once per frame
	void Update ()
	{
        if (SceneRoot.instance && mClothingRack == null)
        {
            mClothingRack = SceneRoot.instance.GetComponentInChildren<TutorialClothingRackClick>();
        }
		// DestoryTutorial clears mInstance, which stops all of this per-frame work.
		if (mInstance != null)
		{
            // msg is found by the store-view step further down, so this runs on a later frame. If
            // no MSG text exists it is retried every frame.
            if (!mMessageLoaded && mPrefabLoaded)
            {
                mPopout = GameObject.Find("PopOut");
                mPopout.transform.localPosition = new Vector3(0, 105, 0);
				if (msg)
				{
					msg.Text = LocalizationText.GetText("TUTORIAL_STORERACK_TEXT");
					mMessageLoaded = true;
					
					// finish the old quest
					PlayerQuests questManager = Player.Instance.GetComponent<PlayerQuests>();
                    if (questManager)
                    {
                        // Looks the quest up by the id that TutorialLoadingController stored at
                        // the Shopping stage.
                        Quest quest = questManager.GetQuest(TutorialLoadingController.shopQuestId);
                        questManager.AddQuest(quest.ID, false);
                    }
				}
            }
            if (!mPlayerUpdated)
            {
                ClickToMove mPlayerClick = Player.Instance.gameObject.GetComponent<ClickToMove>();
                SetZDepthByHeight mPlayerDepth = Player.Instance.gameObject.GetComponent<SetZDepthByHeight>();
                // Runs once. Depth sorting stays on, while click-to-move is switched off so the
                // player cannot walk during the store tutorial.
                mPlayerDepth.enabled = true;
                mPlayerClick.enabled = false;
                mPlayerUpdated = true;
            }
			if (!mShopGUIUpdate && ShopGUIController.Instance)
			{
				ShopGUIController.Instance.isTutorial = true;
				mShopGUIUpdate = true;
			}
			if (!mShopUpdate && Store.Instance)
			{
				Store.Instance.isTutorial = true;
				mShopUpdate = true;
			}
			if (mPrefabLoaded == false && storeView)
			{
                TutorialMessage storeMessage = null;
                SpriteText[] spriteList = null;
                UISprite[] arrowList = null;

				// Instantiated once, under SceneRoot and at mStorePos.
				mStore = (Instantiate(storeView) as GameObject);
                if (mStore)
                {
                    mStore.transform.parent       = SceneRoot.instance.transform;
                    mStore.transform.localPosition    = mStorePos;
                    spriteList = mStore.GetComponentsInChildren<SpriteText>();
                    arrowList = mStore.GetComponentsInChildren<UISprite>(true); //the 'true' includes inactive game objects
                    storeMessage = mStore.GetComponent<TutorialMessage>();
                    if (storeMessage)
                    {
                        mIcons = storeMessage.iconsRoot;
                    }
					// Called after mIcons is read from the TutorialMessage, so the icons root is
					// shown if one is set.
					ShowIcons(true);
                }
                if (arrowList != null)
                {
					foreach (UISprite item in arrowList)
					{
						if (string.Equals(item.name, "TutorialArrow"))
						{
                            arrow = item;
                            arrow.transform.localPosition = mArrowPos;
						}
						else if (string.Equals(item.name, "TutorialArrow2"))
						{
                            arrow2 = item;
                            // TutorialArrow2 is parked at x = 1000, out of view, until MoveArrow
                            // brings it in.
                            arrow2.transform.localPosition = new Vector3(1000, 449.1f, 0);
						}
					}
                }
                if (spriteList != null)
                {
					foreach (SpriteText item in spriteList)
					{
                        // The last text named MSG in the hierarchy wins.
                        if (string.Compare(item.name, "MSG") == 0)
						{
						msg = item;}
					}
                }
				mPrefabLoaded = true;
			}
            // mCurrentSparkleParent is the object the sparkle is placed on (the rack when found),
            // so the sparkles property can find it again.
            if (!mSparklesCreated && SparkleManager.Instance && mStore)
            {
                // Needs mStore, so this runs only after the store view exists. If the rack has not
                // been found yet, the sparkle goes on the store root instead.
                Transform target = mStore.transform;
                GameObject origin = this.gameObject;
                // stand on clothing rack while ticket is visible
                if (mClothingRack)
                {
                    target = mClothingRack.transform;
                    origin = mClothingRack.gameObject;
                }
                SparkleManager.Instance.CreateSparkleFromScratch(origin, SparkleManager.SparklePrefab.ClothingRack,
                                                                 target, Vector3.zero, Quaternion.AngleAxis(180, new Vector3(0, 1, 0)), new Vector3(0.2f, 0.1f, 1));
                mCurrentSparkleParent = target.gameObject;
                mSparklesCreated = true;
            }
            // the exit shop button
            if (!mWaitForLeaveStore && PlayerStats.Instance.level >= 2)
            {
                if (SparkleManager.Instance && mStore)
                {
                    Transform target = mStore.transform;
                    GameObject origin = this.gameObject;
                    // stand on exit carpet
                    if (mExitArrow)
                    {
                        target = mExitArrow.transform;
                        origin = mExitArrow.gameObject;
                    }
                    SparkleManager.Instance.CreateSparkleFromScratch(origin, SparkleManager.SparklePrefab.ClothingRack,
                                                                     target, Vector3.zero, Quaternion.AngleAxis(180, new Vector3(0, 1, 0)), new Vector3(0.2f, 0.1f, 1));
                    // Records the exit marker so the sparkles property finds the exit sparkle from
                    // now on.
                    mCurrentSparkleParent = mExitArrow.gameObject;
                }
                ShowTutorial(true);
                ShowIcons(false);
                if (!mPopout)
                {
                    mPopout = GameObject.Find("PopOut");
                }
				mPopout.transform.localPosition = new Vector3(0, 105, 0);
                if (msg)
                {
                    msg.Text = LocalizationText.GetText("EVO_TUTORIAL_LEAVE_SHOP");
                }
                MoveAwayArrow();
                mExitArrow.active = true;
                Camera.main.orthographicSize = 2;
                mWaitForLeaveStore = true;
            }
		}
	}
	
	public void ResetTutorialPosition()
	{
		// Undoes any MoveStoreView offsets.
		mStore.transform.localPosition = mStorePos;
        // put the clothing rack sparkle back in place
        SparkleManager mSparMan = SparkleManager.Instance;
        if (mSparMan && mClothingRack)
        {
            GameObject sparkle = mSparMan.FindSparkleInObject(mClothingRack.gameObject);
            if (sparkle)
            {
                // Puts the rack sparkle back on the Default layer, at zero offset and 180° around
                // y. Its x scale is -0.2, whereas it was created with 0.2.
                mSparMan.SetLayerRecursively(sparkle, true, "Default");
                mSparMan.MoveSparkle(sparkle, Vector3.zero);
                mSparMan.RotateSparkle(sparkle, Quaternion.AngleAxis(180, new Vector3(0, 1, 0)));
                mSparMan.ScaleSparkle(sparkle, new Vector3(-0.2f, 0.1f, 1));
            }
        }
	}
	
	public void MoveAwayArrow()
	{
		if (arrow)
		{
			// GetComponent returns a single SineMovement for arrow, while every SineMovement on
			// arrow2 is removed. Both arrows are then left without oscillation at (1000, 0, 0).
			mMovement = arrow.GetComponent<SineMovement>();
			
			DestroyImmediate(mMovement);
			arrow.transform.position = mAwayPos;	
		}
		if (arrow2)
		{
			SineMovement[] mMovementList = arrow2.GetComponents<SineMovement>();
			foreach (SineMovement mMove in mMovementList)
			{
				DestroyImmediate(mMove);
			}
			arrow2.transform.position = mAwayPos;
		}
	}
	
	public void UpdateMsg(string txt)
	{
		if (msg)
		{
			msg.Text = txt;
		}
	}
	
	public void MoveMsgBox(Vector3 newPos)
	{
        // Requires mPopout, which is only found once the message is loaded or the level 2 step has
        // run.
        mPopout.transform.localPosition = newPos;
	}
	
	public void MoveArrow(Vector3 pos, UISprite sprite)
	{
        if (sprite)
        {
            // The old SineMovement is removed first, so the arrow gets exactly one fresh
            // horizontal oscillation (amplitude 5, factor 5) at its new spot.
            sprite.transform.localPosition = pos;
            
            SineMovement movement = sprite.gameObject.GetComponent<SineMovement>();
            if (movement)
            {
                DestroyImmediate(movement);
            }
            
            movement = sprite.gameObject.AddComponent<SineMovement>();
            movement.movement = new Vector3(5, 0, 0);
            movement.factor = 5;

			// move the shop menu to a fixed depth for layer sorting
			Vector3 shopMenuPos = ShopGUIController.Instance.shopMenuRoot.transform.position;
			// Requires ShopGUIController.Instance; only the z of the shop menu root changes.
			shopMenuPos.z = -19.0f;
			ShopGUIController.Instance.shopMenuRoot.transform.position = shopMenuPos;
        }
	}
	
	public void MoveSparkles(Vector3 pos, GameObject spark)
	{
        if (spark && SparkleManager.Instance)
        {
            SparkleManager.Instance.MoveSparkle(spark, pos);
			// The sparkle timer is reset after each move.
			SparkleManager.Instance.ResetSparkleTimer(spark);
        }
	}

    #region objectcontrol

	public void MoveStoreView(Vector3 offset)
	{
        if (mStore)
        {
            // Offsets add up. Two calls with (0, 100, 0) starting from (-200, -40, -1000) leave
            // the store at (-200, 160, -1000).
            mStore.transform.localPosition += offset;
        }
	}
		
	public void ShowIcons(bool state)
	{
        if (mIcons)
        {
            // Does nothing while no icons root has been found.
            mIcons.SetActiveRecursively(state);
        }
	}
	
	public void ShowTutorial(bool state)
	{
        if (mStore)
        {
            mStore.SetActiveRecursively(state);
        }
	}

    #endregion objectcontrol
    public void OnClickExit()
    {
        // Removes the exit sparkle, then hands over to the AssignBattleQuest stage, which
        // TutorialFirstQuest waits for in the LatinQuarter scene.
        SparkleManager.Instance.RemoveSparkleFromObject(mExitArrow);
        PlayerStats.Instance.SetTutorialStage(PlayerStats.TutorialStage.AssignBattleQuest);
        LoadingScreen.Load("LatinQuarter");
        DestoryTutorial();
    }
}
