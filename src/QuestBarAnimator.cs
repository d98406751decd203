using UnityEngine;

[AddComponentMenu("Scripts/UI/Quest Bar/Quest Bar Animator")]
public class QuestBarAnimator : MonoBehaviour 
{
	
	[HideInInspector] public UIBorderedSprite questBarBackground; // The button background
	public bool backgroundShown = false; 			// Whether the background is shown
		
	public Vector3 activeObjectScaleOneItem; 		// The active object scale when we have one item in the list
	public Vector2 activeSpriteSizeOneItem; 		// The active uiBoardedSprite size when we have one item in the list
	
	public Vector3 activeObjectScaleTwoItems; 	// The active object scale when we have two items in the list
	public Vector2 activeSpriteSizeTwoItems; 		// The active uiBoardedSprite size when we have two items in the list
	
	public Vector3 activeObjectScaleThreeItems; 	// The active object scale when we have three items in the list
	public Vector2 activeSpriteSizeThreeItems; 	// The active uiBoardedSprite size when we have three items in the list
	
	public Vector3 activeObjectScaleFourItems; 	// The active object scale when we have four items in the list
	public Vector2 activeSpriteSizeFourItems; 	// The active uiBoardedSprite size when we have four items in the list
	
	public Vector3 activeObjectScaleFiveItems; 	// The active object scale when we have five items in the list
	public Vector2 activeSpriteSizeFiveItems; 	// The active uiBoardedSprite size when we have five items in the list
	
	public Vector3 inactiveObjectScale;			// The inactive object scale
	public Vector2 inactiveSpriteSize;					// The inactive uiBoardedSprite size
		
	private float expandingSpeed = 10.0f; // The speed of which the quest bar is expanded
	private Vector3 mTargetScale; // The target scale
	private Vector2 mTargetSpriteSize; 
	private Transform mTrans;
	private Vector3 mActiveObjectScale; // The active scale when we have the quest bar expanded
	private Vector2 mActiveSpriteSize; 
	
	public delegate void FinishedExpanding();
	public event FinishedExpanding OnFinishedExpanding;
	
	void Start () 
	{
		questBarBackground = this.gameObject.GetComponent<UIBorderedSprite>();
		if (questBarBackground) {
			mTrans = questBarBackground.transform;
		}
	}
	
	/// <summary>
	/// Only sets the flag; Update then animates toward the matching target.
	/// </summary>
	public bool ToggleBackground(bool toggle)
	{
		backgroundShown = toggle;	
		return backgroundShown;
	}
	
	void Update () 
	{
		int numberOfQuests = 0; 
		
		if(QuestBarUI.Instance){
			numberOfQuests = QuestBarUI.Instance.GetNumQuests();
		}
		
		
		// Zero quests use the one-item size. Five or more use the five-item size, except on
		// iPhone, where the four-item size is kept.
		if(numberOfQuests <= 1){
			mActiveObjectScale = activeObjectScaleOneItem;
			mActiveSpriteSize = activeSpriteSizeOneItem;
		} else if (numberOfQuests == 2){
			mActiveObjectScale = activeObjectScaleTwoItems;
			mActiveSpriteSize = activeSpriteSizeTwoItems;
		}else if (numberOfQuests == 3){
			mActiveObjectScale = activeObjectScaleThreeItems;
			mActiveSpriteSize = activeSpriteSizeThreeItems;
		} else if (numberOfQuests == 4){
			mActiveObjectScale = activeObjectScaleFourItems;
			mActiveSpriteSize = activeSpriteSizeFourItems;
		} else if( Tools.IsIPhoneDevice() ) {
			// Handles the case of 5 quests on iPhones
			mActiveObjectScale = activeObjectScaleFourItems;
			mActiveSpriteSize = activeSpriteSizeFourItems;	
		} else {
			mActiveObjectScale = activeObjectScaleFiveItems;
			mActiveSpriteSize = activeSpriteSizeFiveItems;
		}
		
		mTargetScale = backgroundShown ? mActiveObjectScale : inactiveObjectScale;
		mTargetSpriteSize = backgroundShown ? mActiveSpriteSize : inactiveSpriteSize;
		
		if (questBarBackground) {
			// The lerp factor is frame-rate based and clamped to 1. At 60 fps it is about 0.167,
			// so each frame covers a sixth of the remaining distance and the target is approached
			// but never exactly reached.
			questBarBackground.size = Vector2.Lerp(questBarBackground.size, mTargetSpriteSize, Mathf.Clamp01(Time.deltaTime * expandingSpeed));
			mTrans.localScale = Vector3.Lerp(mTrans.localScale, mTargetScale, Mathf.Clamp01(Time.deltaTime * expandingSpeed));
			
			// A 10-unit tolerance lets the callback fire even though the lerp never arrives.
			// Listeners run once and are then cleared, so they must subscribe again for each
			// expansion.
			if (Vector2.Distance(questBarBackground.size, mTargetSpriteSize) <= 10.0f && OnFinishedExpanding != null) {
				OnFinishedExpanding();
				OnFinishedExpanding = null;
			}
		}
	}
}
