/*
 * Drives the first-quest tutorial as a singleton that keeps the first instance to run Start and
 * switches the HUD to Showdown mode. Update polls the player's tutorial stage. During
 * AssignBattleQuest it removes the NPC, adds a quest to the player's quests, queues it on the
 * quest bar and opens a message window whose arrow is re-placed whenever the quest bar expands or
 * collapses. At AddBattleEvent it shows a second message, and directToApartment swaps in a third
 * one and enables the apartment door. All three Show methods share one message window, guarded by
 * mPrefabInitialized, which Close resets. Sparkles parented under this object are handed back to
 * SparkleManager on level unload or through DestorySparkles.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Tutorial/TutorialFirstQuest")]
public class TutorialFirstQuest : MonoBehaviour
{
	private static TutorialFirstQuest	mInstance			= null;
	public static TutorialFirstQuest	Instance			{get{return mInstance;}}
	
    public GameObject msgPrefab = null;
    public Transform npc = null;
    private bool mShowAnimation = false; //This boolean checks to see if the Hud's quest bar has been animated
    private Quest mQuest = null;
    private string mMsgTxt = null;
    /// <summary>
    /// The window root's position is assigned before it is parented, so this value ends up as its
    /// world position.
    /// </summary>
    private Vector3 mMsgPos = new Vector3(-120, -60, 0);
    private GameObject msgWindow = null;
	/// <summary>
	/// Set from the scene; nothing in this class reads it.
	/// </summary>
	public Door wineCellarDoor = null;

    /// <summary>
    /// Becomes true only in directToApartment.
    /// </summary>
    public bool apartmentDoorEnabled = false;
    private UISprite mArrow = null;
    private GameObject mSecondArrow = null;
    /// <summary>
    /// Rotation and per-frame offsets for the arrow. The positions are filled in once from the
    /// quest bar's transform in Update.
    /// </summary>
    private Quaternion mArrowRotBarExpanded = Quaternion.AngleAxis(250.0f, new Vector3(0, 0, 1.0f));
    private Vector3 mArrowPosBarExpanded;
    private Vector3 mArrowMovementBarExpanded = new Vector3(5.0f, -2.5f, 0.0f);
    private Quaternion mArrowRotBarClosed = Quaternion.AngleAxis(180.0f, new Vector3(0, 0, 1.0f));
    private Vector3 mArrowPosBarClosed;
    private Vector3 mArrowMovementBarClosed = new Vector3(0.0f, 5.0f, 0.0f);
    private bool mPrefabInitialized = false;
    private bool mMsgSet = false;
    /// <summary>
    /// False means the arrow must be re-placed on the next Update. It is cleared whenever the quest
    /// bar's expanded state changes.
    /// </summary>
    private bool mArrowFlipped = false;
    private bool mArrowPositionsSet = false;
    private bool mQuestBarExpanded = true;
    /// <summary>
    /// Guards the AddBattleEvent step in Update so it runs once.
    /// </summary>
    private bool mPointingAtDoor = false;

    // Use this for initialization
    void Start()
    {
		if (mInstance == null)
		{
			mInstance = this;    
		}
		
		//Set the mood to the Showdown because we do not want any superfluous buttons or tabs showing while we are explaining
		//the general details about the game.
		if(HUDController.Instance)
		{
			HUDController.Instance.SetMode(HUDController.Mode.Showdown, this.gameObject);
		}
    }
	
	//We need to get rid of all the Sparkles created by us so that we don't have invalid sparkles left over from this level
	// delegate callback for when the level is about to be loaded away
    void OnAboutToLoadLevel()
    {
        // need to make sure to nuke the sparkles we made, otherwise they have invalid references and bad will happen
        if (SparkleManager.Instance)
        {
            Sparkle[] sparkleList = transform.GetComponentsInChildren<Sparkle>(true);
            foreach (Sparkle spark in sparkleList)
            {
                SparkleManager.Instance.RemoveSparkle(spark.gameObject);
            }
        }
    }

    void Update()
    {
        // mPrefabInitialized is only set inside ShowMSG, which is called further down in this
        // method. The quest text therefore replaces the window text on the frame after the window
        // is created. It is applied once, because mMsgSet is never cleared.
        if (!mMsgSet && mPrefabInitialized && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.AssignBattleQuest)
        {
            mMsgSet = true;
            mMsgTxt = LocalizationText.GetText("TUTORIAL_NEW_QUEST");
            SpriteText[] spriteList = msgWindow.GetComponentsInChildren<SpriteText>();
            foreach (SpriteText msg in spriteList)
            {
                msg.Text = mMsgTxt;
            }
        }
        if (QuestBarUI.Instance)
        {
            // Positions are sampled once, relative to the quest bar. For a bar at (100, 200) the
            // arrow goes to (155, 165, -720) when expanded and (115, 170, -720) when closed.
            if (!mArrowPositionsSet)
            {
                if (QuestBarUI.Instance.transform != null)
                {
                    mArrowPosBarExpanded = new Vector3(QuestBarUI.Instance.transform.position.x + 55.0f, QuestBarUI.Instance.transform.position.y - 35.0f, -720.0f);
                    mArrowPosBarClosed = new Vector3(QuestBarUI.Instance.transform.position.x + 15.0f, QuestBarUI.Instance.transform.position.y - 30.0f, -720.0f);
                }
                mArrowPositionsSet = true;
            }
            if (mQuestBarExpanded != QuestBarUI.Instance.isBarExpanded)
            {
                mArrowFlipped = false;
                mQuestBarExpanded = QuestBarUI.Instance.isBarExpanded;
            }
        }
        // Runs only once ShowMSG has found mArrow. mArrowFlipped limits this to once per change of
        // the bar's state.
        if (mQuestBarExpanded && mArrow && !mArrowFlipped)
        {
            mArrow.transform.rotation = mArrowRotBarExpanded;
            mArrow.transform.position = mArrowPosBarExpanded;
            SineMovement oldMovement = mArrow.GetComponent<SineMovement>();
            if (oldMovement)
            {
                // The old SineMovement is removed with DestroyImmediate rather than the deferred
                // Destroy. It is gone before the replacement is added, so only one oscillation
                // drives the arrow.
                DestroyImmediate(oldMovement);
            }
            SineMovement movement = mArrow.gameObject.AddComponent<SineMovement>();
            if (movement)
            {
                movement.movement = mArrowMovementBarExpanded;
                movement.factor = 5.0f;
            }
            mArrowFlipped = true;
            // The arrow is found hidden in ShowMSG and is revealed here once it sits at the right
            // place for the bar's state.
            mArrow.gameObject.SetActiveRecursively(true);
        }
        else if (!mQuestBarExpanded && mArrow  && !mArrowFlipped)
        {
            mArrow.transform.rotation = mArrowRotBarClosed;
            mArrow.transform.position = mArrowPosBarClosed;
            SineMovement oldMovement = mArrow.GetComponent<SineMovement>();
            if (oldMovement)
            {
                DestroyImmediate(oldMovement);
            }
            SineMovement movement = mArrow.gameObject.AddComponent<SineMovement>();
            if (movement)
            {
                movement.movement = mArrowMovementBarClosed;
                movement.factor = 5.0f;
            }
            mArrowFlipped = true;
            mArrow.gameObject.SetActiveRecursively(true);
        }
        // Everything in this block repeats every frame until the quest has been added and
        // mShowAnimation is set.
        if (!mShowAnimation && QuestBarUI.Instance && PlayerStats.Instance && HUDController.Instance)
        {
            if (npc != null && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.AssignBattleQuest)
            {
                // GetComponentsInChildren<Transform> includes the npc itself, so the whole NPC
                // hierarchy is removed. Destroying a parent also destroys children still in the
                // array, which is why each entry is checked before it is destroyed.
                Transform[] transformList = npc.GetComponentsInChildren<Transform>();
                foreach (Transform trans in transformList)
                {
                    if (trans)
                    {
                        DestroyImmediate(trans.gameObject);
                    }
                }
            }
            // Waits until the street sign panel's State is 0 before giving the quest.
            if (HUDController.Instance.streetSignPanel.State == 0 && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.AssignBattleQuest)
            {
                PlayerQuests playerQuests = Player.Instance.GetComponent<PlayerQuests>();

                // Calls AddQuest with 1 and false. The result is only queued on the quest bar when
                // it is non-null.
                mQuest = playerQuests.AddQuest(1, false);
                QuestBarUI questBar = QuestBarUI.Instance;
                if (questBar != null && mQuest != null)
                {
                    questBar.QueueQuest(mQuest);
                }
                mShowAnimation = true;
				
				ShowMSG();
            }
        }

        // Reuses the window from the first message if it is still open, because ShowSecondMSG only
        // builds a window when mPrefabInitialized is false. The text is then overwritten here.
        if (PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.AddBattleEvent && !mPointingAtDoor)
        {
            ShowSecondMSG();
            if (msgWindow)
            {
                SpriteText[] spriteList = msgWindow.GetComponentsInChildren<SpriteText>();
                foreach (SpriteText msg in spriteList)
                {
                    msg.Text = LocalizationText.GetText("EVO_TUTORIAL_ENTER_PARTY_MENU");
                }
            }
            mPointingAtDoor = true;
        }
    }
	
	private void ShowMSG()
	{
		// Instantiation and the arrow search happen only once per window, until Close resets the
		// flag.
		if (mPrefabInitialized == false)
		{
			if (msgPrefab)
			{
				msgWindow = (GameObject)Instantiate (msgPrefab);
				
				mPrefabInitialized = true;
				
				// Only the root object is moved to the GUI layer; children keep the layers set in
				// the prefab.
				msgWindow.layer = LayerMask.NameToLayer("GUI");
				
				msgWindow.transform.localPosition = mMsgPos;
				msgWindow.transform.parent = SceneRoot.instance.transform;
			}
			if (msgWindow)
			{
				UISprite[] tutorialArrow = null;
				if (msgWindow)
				{
					tutorialArrow = msgWindow.GetComponentsInChildren<UISprite>();
				}
				if (tutorialArrow != null)
				{
					foreach (UISprite arrow in tutorialArrow)
					{
						// Keeps the first sprite named TutorialArrow and hides it. Update shows it
						// once it has been placed.
						if (string.Equals(arrow.name, "TutorialArrow"))
						{
							mArrow = arrow;
							if (mArrow)
							{
								mArrow.gameObject.SetActiveRecursively(false);
							}
							break;
						}
					}
				}
			}
		}
		
		Camera mainCamera = Camera.main;
		PanCamera mPanCam = null;
		if (mainCamera)
		{
			mPanCam = mainCamera.GetComponentInChildren<PanCamera>();
		}
		if (mPanCam)
		{
			// Panning is disabled so the player cannot move the view away while the message is
			// shown.
			mPanCam.enabled = false;
		}
	}
	
	private void ShowSecondMSG()
	{
		// The new arrow is spawned only when this call also creates the window. If the first
		// message's window is still open, no second arrow is made.
		if (mPrefabInitialized == false)
		{
			if (msgPrefab)
			{
				msgWindow = (GameObject)Instantiate(msgPrefab);
				mPrefabInitialized = true;
				msgWindow.layer = LayerMask.NameToLayer("GUI");
				msgWindow.transform.localPosition = new Vector3(-120, -25, -700);
				msgWindow.transform.parent = SceneRoot.instance.transform;
			}
            if (msgWindow)
            {
                UISprite[] tutorialArrow = null;
                if (msgWindow)
                {
                    tutorialArrow = msgWindow.GetComponentsInChildren<UISprite>();
                }
                if (tutorialArrow != null)
                {
                    foreach (UISprite arrow in tutorialArrow)
                    {
						if (string.Equals(arrow.name, "TutorialArrow"))
                        {
                            // Removes only the UISprite component of every child named
                            // TutorialArrow; the GameObjects themselves stay.
                            DestroyImmediate(arrow);
                        }
                    }
                }
            }
            
            // This arrow is not a child of this object, which is why OnDestroy and
            // directToApartment destroy it explicitly.
            mSecondArrow = (Instantiate(TutorialController.Instance.arrowPrefab) as GameObject);
            if (mSecondArrow)
            {
                mSecondArrow.transform.position = new Vector3(55.0f, -40.0f, 0.0f);
                mSecondArrow.transform.rotation = Quaternion.AngleAxis(90.0f, new Vector3(0.0f, 0.0f, 1.0f));
                SineMovement arrowPivot = mSecondArrow.GetComponent<SineMovement>();
                if (arrowPivot)
                {
                    arrowPivot.movement = new Vector3(5.0f, 0.0f, 0.0f);
                }
            }
		}
		
		Camera mainCamera = Camera.main;
		PanCamera mPanCam = null;
		if (mainCamera)
		{
			mPanCam = mainCamera.GetComponentInChildren<PanCamera>();
		}
        // Moves the camera to a fixed view. Panning and click-to-move are then disabled so the
        // player stays at that view.
        mainCamera.transform.localPosition = new Vector3(-1.348976f, -1.17533f, 0.0f);
		if (mPanCam)
		{
			mPanCam.enabled = false;
		}
		
		ClickToMove mClickToMove = Player.Instance.gameObject.GetComponent<ClickToMove>();
		if (mClickToMove)
		{
			mClickToMove.enabled = false;
		}
	}
	
	public void ShowSparkles()
	{
		if (SparkleManager.Instance)
        {
			//Sparkles in pathway
            GameObject closet = SparkleManager.Instance.GetSelectedPrefab(SparkleManager.SparklePrefab.ClothingRack);
			// The first sparkle stays on the Default layer at scene scale. The second goes on the
			// GUI layer at scale 14, placed near the message. Both are parented under this object
			// so DestorySparkles and OnAboutToLoadLevel can find them.
			closet.gameObject.layer = LayerMask.NameToLayer("Default");
            Transform target = closet.transform;
            target.localScale = new Vector3(0.4f, 0.4f, 1.0f);
            // Assigned before parenting, so these coordinates are world positions that the
            // parenting keeps.
            target.localPosition = new Vector3(-5.8f, -1.7f, 1.0f);
            target.parent = this.transform;
			
			//Sparkles in phone
            GameObject closet2 = SparkleManager.Instance.GetSelectedPrefab(SparkleManager.SparklePrefab.ClothingRack);
			closet2.gameObject.layer = LayerMask.NameToLayer("GUI");
            target = closet2.transform;
            target.localScale = new Vector3(14.0f, 14.0f, 1.0f);
            target.localPosition = new Vector3(-112.0f, -80.0f, -701.0f);
            target.rotation = Quaternion.AngleAxis(180.0f, Vector3.zero);
            target.parent = this.transform;
			
			SparkleManager.Instance.AddSparkle(closet);
			SparkleManager.Instance.AddSparkle(closet2);
		}
	}
	
	public void Close()
	{
        if (msgWindow)
        {
            DestroyImmediate(msgWindow);
        }
        // Resetting the flag makes the next Show method build a fresh window and arrow.
        mPrefabInitialized = false;
	}
	
	public void DestorySparkles()
	{
        if (SparkleManager.Instance)
        {
            // Passing true also collects sparkles on inactive children.
            Sparkle[] sparkleList = transform.GetComponentsInChildren<Sparkle>(true);
            foreach (Sparkle spark in sparkleList)
            {
                SparkleManager.Instance.RemoveSparkle(spark.gameObject);
            }
        }
	}
    void OnDestroy()
    {
        if (mSecondArrow)
        {
            DestroyImmediate(mSecondArrow);
        }
    }

    /// <summary>
    /// Closes the dressing and message windows, shows a hint that the player should enter
    /// the apartment, and enables the apartment door.
    /// </summary>
    public void directToApartment()
    {
        // close these windows if they're open
        GetDressed.Instance.Close();
        // Close clears mPrefabInitialized, so ShowThirdMSG creates a new window and arrow instead
        // of reusing the current ones.
        Close();
        if (mSecondArrow)
        {
            // mSecondArrow is overwritten by ShowThirdMSG, so the previous arrow must be destroyed
            // first or it would stay in the scene.
            DestroyImmediate(mSecondArrow);
        }
        ShowThirdMSG();
        if (msgWindow)
        {
            SpriteText[] spriteList = msgWindow.GetComponentsInChildren<SpriteText>();
            foreach (SpriteText msg in spriteList)
            {
                msg.Text = LocalizationText.GetText("EVO_TUTORIAL_ENTER_APARTMENT");
            }
        }
        // now allow the player to proceed
        apartmentDoorEnabled = true;
    }

    /// <summary>
    /// This is like the second message, but also moves the player and the camera
    /// and points the arrow at a different spot
    /// </summary>
    private void ShowThirdMSG()
    {
        if (mPrefabInitialized == false)
        {
            if (msgPrefab)
            {
                msgWindow = (GameObject)Instantiate(msgPrefab);
                mPrefabInitialized = true;
                msgWindow.layer = LayerMask.NameToLayer("GUI");
                msgWindow.transform.localPosition = new Vector3(-120, -25, -700);
                msgWindow.transform.parent = SceneRoot.instance.transform;
            }
            if (msgWindow)
            {
                UISprite[] tutorialArrow = null;
                if (msgWindow)
                {
                    tutorialArrow = msgWindow.GetComponentsInChildren<UISprite>();
                }
                if (tutorialArrow != null)
                {
                    foreach (UISprite arrow in tutorialArrow)
                    {
                        if (string.Equals(arrow.name, "TutorialArrow"))
                        {
                            // nuke the old arrow
                            DestroyImmediate(arrow);
                            // Unlike ShowSecondMSG, only the first matching sprite's component is
                            // removed.
                            break;
                        }
                    }
                }
            }

            mSecondArrow = (Instantiate(TutorialController.Instance.arrowPrefab) as GameObject);
            if (mSecondArrow)
            {
                mSecondArrow.transform.position = new Vector3(-25.0f, -20.0f, 0.0f);
                mSecondArrow.transform.rotation = Quaternion.AngleAxis(90.0f, new Vector3(0.0f, 0.0f, 1.0f));
                SineMovement arrowPivot = mSecondArrow.GetComponent<SineMovement>();
                if (arrowPivot)
                {
                    arrowPivot.movement = new Vector3(10.0f, 0.0f, 0.0f);
                }
            }
        }

        // Player and camera are placed at fixed coordinates regardless of whether a new window was
        // built.
        Player.Instance.transform.position = new Vector3(-1.5f, -0.75f, 3.75f);
        Camera mainCamera = Camera.main;
        PanCamera mPanCam = null;
        if (mainCamera)
        {
            mPanCam = mainCamera.GetComponentInChildren<PanCamera>();
        }
        mainCamera.transform.localPosition = new Vector3(2f, 1.25f, 0.0f);
        if (mPanCam)
        {
            mPanCam.enabled = false;
        }

        ClickToMove mClickToMove = Player.Instance.gameObject.GetComponent<ClickToMove>();
        if (mClickToMove)
        {
            mClickToMove.enabled = false;
        }
    }
}
