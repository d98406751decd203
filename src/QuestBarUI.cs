using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// The sidebar is driven from Update, so it keeps working without any outside calls beyond
/// QueueQuest, PushQuest, PopQuest and QuestProgress.
/// </summary>
[AddComponentMenu("Scripts/UI/Questbar UI")]
public class QuestBarUI : MonoBehaviour{
    #region General Variables

    /// <summary>
    /// Height of one icon row. Pushing moves older icons down by cellSize.y, and popping moves the
    /// icons below the removed one back up by the same amount.
    /// </summary>
    public Vector2 cellSize = new Vector2(23,23);
    private List<QuestBarIcon> mListQuestItems = new List<QuestBarIcon>();
    /// <summary>
    /// Quests waiting for PushQueuedQuests, which the bar only runs when no loading screen, pop-up
    /// or menu is active.
    /// </summary>
    private List<Quest> mQueuedQuests = new List<Quest>();
    
    private const int MAX_ICONS = 5;
    /// <summary>
    /// Used instead of MAX_ICONS on iPhone devices (see Awake), so fewer rows fit before the list
    /// has to scroll.
    /// </summary>
    private const int MAX_ICONS_IPHONE = 4;
    
    private int mMaxIcons = MAX_ICONS;
    
    public GameObject scrollList;
    public GameObject questIconPrefab;  // The prefab with the Quest Icon Script. Not to be used for drag and drop purposes.
    
    public UIDrag dragToCopy;           // The drag object to be applied to each Quest Item.
    public BoxCollider dragAreaCollider; // The collider for the background of the questbar; if the mouse leaves this background, the quest bar will be closed.
    
    public UISlider verticalSlider;
    public UISprite maskBottom;
    public UISprite maskTop;
        
    public Transform maxIconPosition;
    public Transform minIconPosition;
    
    public SpriteText pushNotificationText;
    
    public ButtonFX explosionFX;

    public UISprite bluePushNotifier;
    
    public string soundNewQuestString;
    public string soundQuestProgressString;
    public string popUpSoundString;
    #endregion
    
    #region Private Variables

    public int maxIcons {
        get { return mMaxIcons; }
    }
    
    private enum AnimatingState {
        MovingListToZero,
        AnimatingPush,
        AnimatingPop,
        None
    }
    
    private enum IconAction {
        Pop,
        Push
    }
    
    private enum QuestIconAction {
        NewQuest,
        Progress
    }
    
    private class QueuedQuest {
        public IconAction action;
        public Quest quest;
    }

    private class QuestIconActionItem {
        public QuestBarIcon questIcon;
        public QuestIconAction action;
    }
    
    /// <summary>
    /// Push and pop requests that arrive while an animation runs. Update replays them one per
    /// frame, in arrival order, once the state is back to None.
    /// </summary>
    private Queue<QueuedQuest> mQuestQueue = new Queue<QueuedQuest>();

    private bool mExpanded = false;
    private QuestBarAnimator mQuestBarAnimator;
    private bool mSavedQuestsLoaded = false;

    private AnimatingState mCurrentAnimatingState = AnimatingState.None;
    private float mAnimationDuration = 1f;

    private bool mExpanding = false;
    private float scrollListOrigin = 0f;      // The initial position of the scroll list.
    private bool mMouseEventManagerLinked = false;

    private float mAnimationValue;             // The current value for the animation cycle.
    /// <summary>
    /// The index of the icon just below the removed one. Icons from this index down to 0 are
    /// shifted up. It is -1 or less when the removed icon was at index 0 or was not found, and then
    /// no icon animates.
    /// </summary>
    private int mIndexOfIconsToBeShiftedUp;   // The index we should animate from.

    private bool mSparkleHomeButton = false;
    /// <summary>
    /// Time in seconds that the home button sparkle keeps emitting after a new quest or progress
    /// arrives while the bar is closed.
    /// </summary>
    private float mSparkleDuration = 2f;
    private float mSparkleTimer = 0f;

    private bool mShowPushIcon = false;

    private static QuestBarUI mInstance = null;
    public static QuestBarUI Instance
    {
        get { 
            return mInstance;
        }
    }

    /// <summary>
    /// Banner animations that are held back while the bar is closed. Update plays them and clears
    /// this list the next time the bar is expanded.
    /// </summary>
    private List<QuestIconActionItem> questIconActionsQueue = new List<QuestIconActionItem>();

    private bool mHudControllerLinked = false;

    /// <summary>
    /// Set by Hide(bool). Queued quests are only pushed while this is true.
    /// </summary>
    private bool mQuestHomeButtonDisplayed = false;  // Has the quest bar's home button been displayed? Used for launching the queued quest pop up menu.

    #endregion

	/// <summary>
	/// Is the bar expanded?
	/// </summary>
	/// <value>
	/// <c>true</c> if is bar expanded; otherwise, <c>false</c>.
	/// </value>
	public bool isBarExpanded
	{
		get
		{
			return mExpanded;
		}
	}
	
	void Awake()
    {      
        // This runs before Start and Update, so mMaxIcons is already correct before the first
        // scroll bound or mask is computed.
        mMaxIcons = (Tools.IsIPhoneDevice())? MAX_ICONS_IPHONE : MAX_ICONS;
    }

    // Use this for initialization
    void Start()
    {
        // Save the original position of the scroll list.
        scrollListOrigin = scrollList.transform.localPosition.y;
        // Save reference to the animator.
        mQuestBarAnimator = GetComponentInChildren<QuestBarAnimator>();
    }
    
    void OnDestroy()
    {
        // The static instance is only cleared if it still points at this object, so destroying a
        // second copy leaves the live one registered.
        if (mInstance == this)
        {
            mInstance = null;
        }
        
        if (MouseEventManager.Instance)
        {
            MouseEventManager.Instance.OnMouseClick -= OnMouseClick;
        }
    }

    void Update()
    {
        // Make sure visibility is properly set when the quest bar is first loaded.
        if (mInstance == null) {
            // The instance is claimed on the first Update rather than in Awake. Hide then makes
            // sure the bar starts closed, whatever state the prefab was saved in.
            mInstance = this;
            Hide();
        }

		// Link HUDController.
		if (!mHudControllerLinked && HUDController.Instance)
		{
			HUDController.Instance.questBar = this;
			// The flag makes this link happen once, on the first frame HUDController exists.
			mHudControllerLinked = true;
		}

        // Link to mouse event manager.
        if (!mMouseEventManagerLinked && MouseEventManager.Instance)
        {
            MouseEventManager.Instance.OnMouseClick += OnMouseClick;
            // The OnMouseClick subscription is added once here and removed in OnDestroy.
            mMouseEventManagerLinked = true;
        }

        // Load saved quests, if any.
        if (!mSavedQuestsLoaded) {
            PlayerQuests pq = PlayerQuests.Instance;
            if (pq != null && pq.quests != null) {
                foreach (Quest q in pq.quests) {
                    // Saved quests pass newQuest = false, so they add icons without sounds,
                    // banners, sparkle or auto-opening the bar.
                    PushQuest(q, false);
                }
                
                // This is only marked done once PlayerQuests and its list exist, so loading keeps
                // retrying each frame until then.
                mSavedQuestsLoaded = true;
                Hide();
            }
        }

        // This runs every frame so that manual scrolling is clamped and the slider keeps in step.
        UpdateScrollList();

        // Update Quest Queue.
        if (mCurrentAnimatingState == AnimatingState.None) {
            // If we have actions in the queue then dequeue one and perform it.
            if (mQuestQueue.Count > 0) {
                // Only one queued action is handled per frame. A push or pop that starts a new
                // animation sends the actions after it back into the queue.
                QueuedQuest qq = mQuestQueue.Dequeue();
                if (qq.action == IconAction.Pop) {
                    PopQuest(qq.quest);
                }
                else if (qq.action == IconAction.Push) {
                    PushQuest(qq.quest);
                }
            }
        }

        
        if (mCurrentAnimatingState == AnimatingState.MovingListToZero) {
            Transform st = scrollList.transform;
            
            if (st.localPosition.y > scrollListOrigin) {
                // The list slides down at 60 units per second until it reaches its origin, then it
                // is snapped there exactly.
                st.localPosition -= new Vector3(0f, Time.deltaTime * 60f,0f);
            }
            else {
                // set its position to 0 and call it finished.
                st.localPosition = new Vector3(st.localPosition.x, scrollListOrigin, st.localPosition.z);
                mCurrentAnimatingState = AnimatingState.None;
            }
            
            // Nothing else to do here.
        }
        
        if (mCurrentAnimatingState == AnimatingState.AnimatingPop) {
            // The value rises by 2 per second against a duration of 1, so the pop shift takes
            // about half a second.
            mAnimationValue += Time.deltaTime * 2f;

            for (int i = mIndexOfIconsToBeShiftedUp; i >= 0; i--) {
                mListQuestItems[i].Animate(mAnimationValue);
            }
            
            // Animation Complete.
            if (mAnimationValue > mAnimationDuration) {
                for (int i = mIndexOfIconsToBeShiftedUp; i >= 0; i--) {
                    // Each icon is given a final Animate(1f) so that it lands exactly on its
                    // target position, even though the last frame's value went past 1.
                    mListQuestItems[i].Animate(1f);
                }
                
                mCurrentAnimatingState = AnimatingState.None;
            }
        }

        PlayerStats ps = PlayerStats.Instance;
        if (mSparkleHomeButton) {
            mSparkleTimer += Time.deltaTime;

            // Check our timer.
            if (mSparkleTimer > mSparkleDuration) {
                mSparkleTimer = 0f;
                mSparkleHomeButton = false;        
            }
        }

        if (explosionFX) {
            // This is written every frame, so the effect stops as soon as the sparkle timer runs
            // out.
            explosionFX.emit = mSparkleHomeButton;
        }

        if (pushNotificationText) {
            pushNotificationText.Text = mListQuestItems.Count.ToString();
        }

        // Update Queued Quest Banners.
        if (mExpanded && questIconActionsQueue.Count > 0) {
            List<QuestIconActionItem> doneIcons = new List<QuestIconActionItem>();
            foreach (QuestIconActionItem qia in questIconActionsQueue) {
                if (qia.questIcon != null) {
                    // Run the animations.
                    if (qia.action == QuestIconAction.Progress) {
                        qia.questIcon.AnimateBanner(QuestBarIcon.BannerType.Progress);
                    }
                    else if (qia.action == QuestIconAction.NewQuest) {
                        // New-quest banners wait until the tutorial reaches Level3. The item is
                        // still dropped from the queue, so a banner that was skipped never plays
                        // later.
                        if (ps && ps.tutorialStage >= PlayerStats.TutorialStage.Level3) {
                            qia.questIcon.AnimateBanner(QuestBarIcon.BannerType.NewQuest);
                        }
                    }
                }
                
                // Remove this from the queue.
                doneIcons.Add(qia);
            }
            
            // Remove all of the done icons from the queue.
            foreach (QuestIconActionItem qia in doneIcons) {
                questIconActionsQueue.Remove(qia);
            }
        }

        // Check if any quests have been queued for display.
        if (mQueuedQuests.Count > 0                                               // Are there any quests queued?
            && mQuestHomeButtonDisplayed                                          // Has the quest bar's home button been displayed?
            && LoadingScreen.Instance.stage == LoadingScreen.Stage.Ready          // Make sure the loading screen is not in the middle of its stage  
            && PopUpManager.Instance && !PopUpManager.Instance.Active()           // Make sure no other pop up menu is being shown.    
            && !MenuController.IsAnyMenuActive()                                  // Can't be loading another menu.
            && LoadingScreen.currentLevel != "Customization"                      // Not in customization.
            && LoadingScreen.currentLevel != "BlogUI"                             // Not in the blog.
            ) {                                                                   // Queue up the quest pick-ups!
            // A quest pushed here while the bar is closed can open the bar through PushQuest,
            // which is why menus and loading screens are checked first.
            PushQueuedQuests();
        }
        
        UpdatePushNotifier();
    }
    
    private void UpdatePushNotifier() {
        if (questIconActionsQueue.Count == 0) {
            // The blue notifier stays lit only while there are banners still waiting to be shown.
            mShowPushIcon = false;
        }
        
        if (bluePushNotifier != null) {
            bluePushNotifier.color.a = mShowPushIcon ? 1f : 0f;
        }
    }
    
    private void UpdateScrollList() {
        if (scrollList) {
            Transform st = scrollList.transform;
            float minVal = scrollListOrigin;
            float maxVal = scrollListOrigin;
            
            // Compute the max value.
            if (mListQuestItems.Count > mMaxIcons) {
                // Example: 7 icons, a limit of 5 and a cell height of 23 give a scroll range of 2
                // × 23 = 46 above the origin.
                maxVal += (int)(cellSize.y * (mListQuestItems.Count - mMaxIcons));
            }
            
            // Check boundaries
            if (st.localPosition.y <= minVal) {
                st.localPosition = new Vector3(st.localPosition.x, minVal, st.localPosition.z);
            }
            else if (st.localPosition.y >= maxVal) {
                st.localPosition = new Vector3(st.localPosition.x, maxVal, st.localPosition.z);
            }

            // Set the position of the slider.
            if (verticalSlider != null)
				verticalSlider.SendMessage("OnScroll", 1f - ((st.localPosition.y - minVal) / (maxVal - minVal)), SendMessageOptions.DontRequireReceiver);
        }
        
        // Make sure that icons aren't shown outside the mask region.
        if (mExpanded) {
            foreach (QuestBarIcon q in mListQuestItems) {
                GameObject go = q.gameObject;
                // These bounds are compared in world space. An icon is hidden once it goes above
                // minIconPosition or below maxIconPosition.
                if (go.transform.position.y > minIconPosition.position.y) {
                    q.Hide();
                }
                else if (go.transform.position.y < maxIconPosition.position.y) {
                    q.Hide();
                }
                else {
                    q.Show();
                }
            }
        }
    }
    
    #region Public Methods
    
    public void QueueQuest(Quest q) {
        if (q != null) {
            mQueuedQuests.Add(q);
        }
    }
    
    // Add a newly generated quest.
    public void PushQueuedQuests() {      
        PlayerQuests pq = PlayerQuests.Instance;
        if (pq) {
            foreach (Quest q in mQueuedQuests) {
                // Quests that were completed while they sat in the queue are skipped. The whole
                // queue is then cleared either way. If PlayerQuests is missing, the queue is kept
                // for a later try.
                if (!pq.IsQuestCompleted(q.ID)) {
                    PushQuest(q);
                }
            }
            
            mQueuedQuests.Clear();
        }
    }

    // Add a newly generated quest.
    public void PushQuest(Quest q) {
        PushQuest(q, true);
    }
    
    // Add a newly generated quest.
    public void PushQuest(Quest q, bool newQuest) {

        if (q == null) {
            return;
        }
        
        // While an animation runs, the push is deferred, and the duplicate check happens only when
        // the push is replayed.
        if (mCurrentAnimatingState != AnimatingState.None) {
            QueuedQuest qq = new QueuedQuest();
            qq.action = IconAction.Push;
            qq.quest = q;
            mQuestQueue.Enqueue(qq);
        }
        else {
            if (mListQuestItems == null) {
                Debug.LogWarning("listQuestItems is NULL");
                return;
            }
            // Make sure we aren't adding a duplicate quest.
            foreach (QuestBarIcon icon in mListQuestItems) {
                // Quests are matched by ID, so a second push of the same quest is ignored.
                if (icon.questID == q.ID) {
                    return;
                }
            }
            
            // Create a new instance of a QuestIcon using the prefab.
            if (questIconPrefab != null && scrollList != null) {
                var newPanel = Instantiate(questIconPrefab) as GameObject;

                // The prefab needs to have a scrList component to begin with.
                newPanel.transform.parent = scrollList.transform;      // Attach to our scroll list.
                newPanel.transform.localScale = new Vector3(1f, 1f, 1f);
                // A new icon always enters at the top of the list, at local (0,0,0). Index 0 is
                // therefore the oldest icon and the lowest on screen.
                newPanel.transform.localPosition = new Vector3(0f, 0f, 0f);
                
                // Move all previous icons down the stack.
                foreach (QuestBarIcon qbi in mListQuestItems) {
                    qbi.gameObject.transform.localPosition += new Vector3(0f, -cellSize.y, 0f);
                }
                
                newPanel.name = "Quest Icon " + q.ID;
                QuestBarIcon newIcon = newPanel.GetComponent<QuestBarIcon>();
                if (newIcon != null) {
                    newIcon.questID = q.ID;
                    newIcon.SetupQuestIcon();

                    // Play new quest FX.
                    if (newQuest) {
                        PlayQuestUISound(soundNewQuestString);
                    }

                    // If the bar is not expanding we should show it immediately down below after expanding the bar.
                    if (!mExpanded) {
                        newIcon.Hide();

                        // Queue up the new quest animation.
                        if (newQuest) {
                            QuestIconActionItem qia = new QuestIconActionItem();
                            qia.action = QuestIconAction.NewQuest;
                            qia.questIcon = newIcon;
                            questIconActionsQueue.Add(qia);
                            // The bar is closed, so the banner waits in questIconActionsQueue, and
                            // the sparkle and notifier signal that something is pending.
                            mSparkleHomeButton = true;
                            mShowPushIcon = true;
                        }
                    }
                    else {
                        // Before we begin animating the banners, we should wait until the user has spoken to the Questgiver.
                        PlayerStats ps = PlayerStats.Instance;
                        // During the Shopping and Battle tutorial stages, the list does not slide
                        // in and no banner plays.
                        if (ps && ps.tutorialStage != PlayerStats.TutorialStage.Shopping && ps.tutorialStage != PlayerStats.TutorialStage.Battle) {
                            // Move the scroll list down (so that we get the animation for the pop up), then begin the animation so that the scrolllist eases into place.
                            Transform st = scrollList.transform;
                            // The list is raised by one cell so that MovingListToZero can ease it
                            // back down and reveal the new top icon.
                            st.localPosition = new Vector3(st.localPosition.x, st.localPosition.y + cellSize.y, st.localPosition.z);
                            mCurrentAnimatingState = AnimatingState.MovingListToZero;

                            // Play the new quest banner.
                            if (newQuest) {
                                newIcon.AnimateBanner(QuestBarIcon.BannerType.NewQuest);
                            }
                        }
                    }
                    
                    CopyDrag(newPanel.transform);
                    mListQuestItems.Add(newIcon);
                    
                    if (newQuest && !mExpanded) {
                        // A genuinely new quest opens the closed bar. OnClickHomeButton still
                        // refuses to open it while expanding, while the list is empty, or while a
                        // menu is active.
                        OnClickHomeButton();
                    }
                }
            }
        }
    }
    
    // Remove the quest from the scrollList.
    public void PopQuest(Quest q) {

        // Deferred just like PushQuest. GenerateQuests does not run on this path and runs only
        // when the pop is replayed.
        if (mCurrentAnimatingState != AnimatingState.None) {
            QueuedQuest qq = new QueuedQuest();
            qq.action = IconAction.Pop;
            qq.quest = q;
            mQuestQueue.Enqueue(qq);
            
            return;
        }
        else {
            if (mListQuestItems != null) {
                QuestBarIcon icon = null;
                int indexOfIcon = -1;
                
                for (int i = 0; i < mListQuestItems.Count; i++) {
                    if (mListQuestItems[i].questID == q.ID) {
                        indexOfIcon = i;
                        break;
                    }
                }
                
                if (indexOfIcon != -1) {
                    icon = mListQuestItems[indexOfIcon];
                    
                    // Check to see if we need to remove any actions, if any.
                    QuestIconActionItem qia_to_remove = null;
                    foreach (QuestIconActionItem qia in questIconActionsQueue) {
                        // Any pending banner for this icon is removed, so the banner pass in
                        // Update never sees the destroyed icon.
                        if (qia.questIcon == icon) {
                            qia_to_remove = qia;
                        }
                    }
                    if (qia_to_remove != null) {
                        questIconActionsQueue.Remove(qia_to_remove);
                    }
                    
                    // Delete the quest icon from our quest owner.
                    mListQuestItems.RemoveAt(indexOfIcon);
                    // The icon is destroyed immediately rather than at the end of the frame, so
                    // GetComponentsInChildren calls made later in this frame no longer find it.
                    DestroyImmediate(icon.gameObject);
                }
                
                // Animate and move up all the quest icons below it.
                if (mExpanded) {
                    mIndexOfIconsToBeShiftedUp = indexOfIcon - 1; // We want to shift the icons up above.

                    mAnimationValue = 0f;
                    mCurrentAnimatingState = AnimatingState.AnimatingPop;
                    
                    // Move down the quest icons beneath it.
                    for (int i = indexOfIcon-1; i >= 0; i--) {                 
                        // Only icons below the removed one, at lower indices, move up one cell to
                        // close the gap. Icons above it keep their place.
                        mListQuestItems[i].SetUpAnimation(new Vector3(0f, cellSize.y, 0f));
                    }
                    
                    // The masks are turned off once the count drops below the limit. They are
                    // never turned back on here.
                    UpdateMasks();
                }
                else {
                    // Immediately move the icons into position.
                    for (int i = indexOfIcon-1; i >= 0; i--) {
                        mListQuestItems[i].gameObject.transform.localPosition += new Vector3(0f, cellSize.y, 0f);
                    }
                }
            }
        }

        // See if there are quests queued up to take its place
        GenerateQuests();
    }
    
    // Display quest progress.
    public void QuestProgress(int questID) {
        // Don't do this if we are in tutorial mode.
        if (PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Shopping) {
            return;
        }
        
        for (int i = 0; i < mListQuestItems.Count; i++) {
            if (mListQuestItems[i].questID == questID) {

                PlayQuestUISound(soundQuestProgressString);

                // Prompt our animation.
                if (mExpanded) {
                    // While the bar is open, the banner plays at once. While it is closed, the
                    // banner waits like a new-quest banner does.
                    mListQuestItems[i].AnimateBanner(QuestBarIcon.BannerType.Progress);
                }
                else {                  
                    QuestIconActionItem qia = new QuestIconActionItem();
                    qia.action = QuestIconAction.Progress;
                    qia.questIcon = mListQuestItems[i];
                    questIconActionsQueue.Add(qia);
                    mSparkleHomeButton = true;
                    mShowPushIcon = true;
                }
                
                break;
            }
        }
    }

    #endregion
    
    #region Misc Methods

    // Reset the position of the scroll list to zero (prevents the bug when items are not removed from the quest bar when the bar is shown).
    private void ResetScrollToZero() {
        if (scrollList) {
            Transform st = scrollList.transform;

            // should be appr. zero.
            st.localPosition = new Vector3(st.localPosition.x, scrollListOrigin, st.localPosition.z);
        }
        
        // Update the scroll list.
        UpdateScrollList();
    }
    
    #endregion
    
    #region Button Methods
    
    private void OnClickHomeButton() { 
        // Clicks are ignored while the background is still expanding, so a second toggle cannot
        // run partway through.
        if (mExpanding) {
            return;
        }

        PlayQuestUISound(popUpSoundString);

        if (mExpanded) {
            Hide();
        }
        else {
            // The bar only opens when there is at least one icon and no menu is active. Closing is
            // always allowed.
            if (mListQuestItems.Count > 0 && !MenuController.IsAnyMenuActive()) {
                Show();
            }
        }
    }
    
    private void Show() {
        if (mQuestBarAnimator) {
            mQuestBarAnimator.ToggleBackground(true);
        }   
        
        // Start animating the mask cover.
        if (mQuestBarAnimator) {
            mExpanding = true;
            // mExpanded stays false until the animator reports that it has finished, so banners,
            // click handling and icon masking wait for the full open.
            mQuestBarAnimator.OnFinishedExpanding += ShowAfterBackgroundExpanded;
        }
        
        // The list is snapped back to its origin on every open, so a scroll offset left from
        // before cannot hide icons.
        ResetScrollToZero();
        mShowPushIcon = false;
    }
    
    // Show the icons once the background has expanded - this prevents the jitter.
    private void ShowAfterBackgroundExpanded() {
        mExpanding = false;
        mExpanded = true;
        
        foreach (QuestBarIcon q in mListQuestItems) {
            q.Show();
        }
        
        if (dragAreaCollider) {
            dragAreaCollider.enabled = true;
        }
        
        if (verticalSlider) {
            verticalSlider.Hide(false);
            UpdateScrollList();
        }
        
        // Show the masks if needed.
        if (GetNumQuests() >= mMaxIcons) {
            if (maskBottom) {
                maskBottom.enabled = true;
            }
            if (maskTop) {
                maskTop.enabled = true;
            }
        }
    }

    private void Hide()
    {
        if (mQuestBarAnimator) {
            mQuestBarAnimator.ToggleBackground(false);
        }
    
        // Clearing mExpanded here also stops the mask check in UpdateScrollList and the click
        // handling in OnMouseClick.
        mExpanded = false;

        foreach (QuestBarIcon q in mListQuestItems)
        {
            q.Hide();
        }

        if (dragAreaCollider)
        {
            dragAreaCollider.enabled = false;
        }

        if (verticalSlider)
        {
            verticalSlider.Hide(true);
        }
        
        // Hide the masks.
        if (maskBottom) {
            maskBottom.enabled = false;
        }
        if (maskTop) {
            maskTop.enabled = false;
        }
    }
    
    private void UpdateMasks() {
        if (GetNumQuests() < mMaxIcons) {
            if (maskBottom) {
                maskBottom.enabled = false;
            }
            if (maskTop) {
                maskTop.enabled = false;
            }
        }
    }

    public void Hide(bool hide)
    {
        // This switches off every widget, label renderer and collider under the bar, which is more
        // than Hide() does, and it still closes the bar in either case.
        HideRecursive(this.gameObject, hide);
        Hide();
        
        // This is used for queueing up quest pop ups.
        mQuestHomeButtonDisplayed = !hide;
    }

    private void HideRecursive(GameObject root, bool hide)
    {
        if (root)
        {
            // Passing true includes inactive children, so objects that are enabled later still
            // come up in the right state.
            UIWidget[] widgets = root.GetComponentsInChildren<UIWidget>(true);
            foreach (UIWidget widget in widgets)
            {
                widget.enabled = !hide;
            }

            SpriteText[] subLabels = root.GetComponentsInChildren<SpriteText>(true);
            foreach (SpriteText label in subLabels)
            {
                Renderer labelRenderer = label.GetComponent<Renderer>();

                if (labelRenderer)
                {
                    labelRenderer.enabled = !hide;
                }
            }

            BoxCollider[] colliders = root.GetComponentsInChildren<BoxCollider>(true);
            foreach (BoxCollider collider in colliders)
            {
                collider.enabled = !hide;
            }

        }
    }
    /// <summary>
    /// Copies the drag object to the quest item icons on instantiation.
    /// </summary>
    /// <param name='t'>
    /// (New) Quest item object.
    /// </param>
    private void CopyDrag(Transform t)
    {
        UIDrag[] drags = t.GetComponentsInChildren<UIDrag>(true);
        foreach (UIDrag drag in drags)
        {
            if (drag != null && dragToCopy != null)
            {
                // Each icon's drag is set to the shared template's target and sliders, so dragging
                // an icon scrolls the whole list.
                drag.scale = dragToCopy.scale;
                drag.target = dragToCopy.target;
                drag.padding = dragToCopy.padding;
                drag.horizontalSlider = dragToCopy.horizontalSlider;
                drag.verticalSlider = dragToCopy.verticalSlider;
                drag.rootForBounds = dragToCopy.rootForBounds;
            }
        }
    }
    #endregion
    
    #region Quest Methods
    
    // Generate new quests.
    public void GenerateQuests() {
        if (PlayerQuests.Instance) {
            List<Quest> generatedQuests = PlayerQuests.Instance.GetRandomizedQuests();
            foreach (Quest q in generatedQuests) {
                // Generated quests go through QueueQuest, so they appear only under the same
                // conditions that Update checks for queued quests.
                QueueQuest(q);
            }
        }
    }
    
    #endregion
    
    #region Mouse Event Methods

    // Prevent interacting with other elements if the mouse is within the ranges of the quest bar.
    private void OnMouseClick(GameObject mouseTarget) {
        // If there is a pop up displayed, then don't accept any more clicks.
        if (PopUpManager.Instance && PopUpManager.Instance.Active()) {
            return;
        }
        
        // Only check our mouse events if we are expanded (and if we are not in the middle of expanding.)
        if (mExpanded) {
            // Only check our top level objects.
            bool hideAfterClicking = true;
            Transform[] transforms = GetComponentsInChildren<Transform>();
            foreach (Transform t in transforms) {
                if (mouseTarget == t.gameObject) {
                    // A click on any part of the bar keeps it open, while a click elsewhere closes
                    // it.
                    hideAfterClicking = false;
                    break;
                }
            }
            
            // Check the quest icons as well.
            QuestBarIcon[] icons = GetComponentsInChildren<QuestBarIcon>();
            foreach (QuestBarIcon q in icons) {
                if (q.gameObject == mouseTarget) {
                    // A click on a quest icon itself does close the bar, even though the icon is
                    // one of the bar's children.
                    hideAfterClicking = true;
                    break;
                }
            }
            
            if (!mExpanding && hideAfterClicking) {
                Hide();
            }
        }
    }

    // Play sound.
    void PlayQuestUISound(string sound) {
        if (sound != null && GlobalAudioListener.instance != null)
        {
            GlobalAudioListener.instance.Play(sound, 1f);
        }
    }
    #endregion
    #region Misc.

    // Get number of quests.
    public int GetNumQuests() {
        return mListQuestItems.Count;
    }

    // Debug to generate a quest.
    public void CheatGenerateQuest() {
        PushQuest(PlayerQuests.Instance.DebugGenerateQuest());
    }

    #endregion
}
