/*
 * Runs step-by-step feature tutorials as a singleton Unity component. A start call fills a list of
 * stage records for one tutorial, and each execute call first tears down the previous stage's
 * arrows, message popup and click blockers, then spawns the ones recorded for the stage at
 * stageIndex. The index starts at -1, so runs are driven by advance-then-execute calls, made
 * directly or from a scene-ready callback after a scene load. Advancing past the last stage sets
 * that tutorial's completion flag when a PlayerQuests instance exists. The flags are read from the
 * player profile on start and written back whenever the profile is about to save, and Start
 * adjusts item and gem counts left by an unfinished tutorial.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("UpdateTutorials/TutorialManager")]
public class TutorialManager : MonoBehaviour {
	#region arrows
	/// <summary>
	/// Instantiated once per TutorialArrow in the current stage; an optional SineMovement component
	/// on the copy receives that arrow's movement vector.
	/// </summary>
	public GameObject arrowPrefab;										// tutorial direction/attention arrow
	/// <summary>
	/// Null when no arrows are shown. DestroyArrows destroys every entry and resets it to null, and
	/// ExecuteTutorialStage recreates it on demand.
	/// </summary>
	private List<GameObject> mArrows;									// holds active arrows
	#endregion

	#region popups
	/// <summary>
	/// Expected to carry a TutorialMessage component with txtMessage and btnOkay filled in, because
	/// both popup code paths use them directly.
	/// </summary>
	public GameObject messagePopupPrefab;								// tutorial message popup
	/// <summary>
	/// At most one popup exists at a time: ShowMessagePopup and ExecuteTutorialStage destroy the
	/// previous one before assigning a new instance.
	/// </summary>
	private GameObject mMessagePopup;									// holds active message popup
	#endregion

	#region blockers
	/// <summary>
	/// Every blocker is a copy of this prefab placed at fixed coordinates. Its size is the prefab's
	/// own localScale plus a per-blocker increment, so changing the prefab's scale changes the size
	/// of every blocker.
	/// </summary>
	public GameObject genericBlockerPrefab;								// tutorial click blocker
	/// <summary>
	/// Null between stages and for stages without blockers. ApplyBlockers creates it before
	/// ApplyBlocker adds to it, and RemoveCurrentBlockers destroys its contents and nulls it.
	/// </summary>
	private List<GameObject> mActiveBlockers;							// holds active click blocker
	#endregion

	#region camera
	/// <summary>
	/// Null unless SpawnTutorialCamera has built one. ExecuteTutorialStage spawns or destroys it to
	/// match each stage's enableTutorialCamera flag, and finishing a tutorial destroys it.
	/// </summary>
	public GameObject tutorialCamera;									// spawned tutorial camera
	#endregion
	
	/// <summary>
	/// Set by the first instance whose Start runs; Instance returns null before that.
	/// </summary>
	private static TutorialManager mInstance = null;
	// singleton instance
	public static TutorialManager Instance {
		get {
			return mInstance;
		}
	}

	/// <summary>
	/// StartTutorial switches on these values to choose a stage builder. When the last stage is
	/// passed, ExecuteTutorialStage switches on ActiveTutorial to set the matching completion flag.
	/// </summary>
	public enum FeatureTutorialType {
		None					=0,						// no tutorial
		MergingItems			=1,						// Merging items quest
		Gambling				=2,						// Casino quest
		TakingPictures			=3,						// Camera quest
		FashionWeek				=4,						// Fashion Week quest
		FashionWeekRunaway		=5,						// Fashion Week runway event
		CarlaGossiBlogTutorial	=6,
		SocialNPC				=7,						// Style battle with NPC1 quest
		FriendsLeaderboard		=8,						// Friends Leaderboard 
		_invalid,									// named by UIDrag as "never block"; no tutorial has it
	}
	/// <summary>
	/// Set by StartTutorial, or to None for an unrecognised value, and reset to None on completion
	/// or by ResetTutorial.
	/// </summary>
	public FeatureTutorialType ActiveTutorial;			// holds the active tutorial sequence

	/// <summary>
	/// In ExecuteTutorialStage, NoPopup is the one value that suppresses a stage popup.
	/// OKButtonDisabled hides the button, and OKButtonEnabled leaves the prefab's button as it is.
	/// </summary>
	public enum MessagePopupType {
		NoPopup					=0,						// no popup in this stage
		OKButtonDisabled		=1,						// message panel with inactive OK button; need to go to the next tutorial stage via some other means
		OKButtonEnabled			=2,						// default option with OK button that goes to next tutorial stage when clicked
	}
	
	/// <summary>
	/// Each value maps to one case in ApplyBlocker that spawns between one and four blocker objects
	/// at fixed positions and sizes.
	/// </summary>
	public enum ClickBlocker {
		// Lifestyle screen click blockers and group sets
		GUI_MyBF				=0,						// my bf link at the top
		GUI_Lifestyle			=1,						// lifestyle link at the top
		GUI_UpperDock			=2,						// all links at the top				
		GUI_Customization_Upper	=3,						// upper half of the customization screen
		GUI_AllButLifeStyle		=4,						// lifestyle only
		GUI_AllButShopsButton	=5,						// shops button
		GUI_AllButCasinoButton	=6,						// casino button
		/// <summary>
		/// Used instead of GUI_AllButCasinoButton when Tools.IsIPhoneDevice() is true. It goes with
		/// the iPhone casino arrow at x 133.64 instead of 102.50.
		/// </summary>
		GUI_AllButCasinoButtonIPhone = 7,
		// Merging items click blockers and group sets
		MERGE_MergeItemButton	=8,						// Merge Item Button to display the merging screen
		/// <summary>
		/// The iPhone counterpart chosen in the View Merge Screen stage. Its blocker sits at (800,
		/// -625) instead of (643.99, -485.46) and grows by the same size increment.
		/// </summary>
		MERGE_MergeItemButton_IPhone=9,
		
		// Gambling click blockers and group sets
		GAMBLE_AllButTopMessage	=10,					// in the casino only the top message
		GAMBLE_BetButtons		=11,					// bet toggle buttons
		
		// Taking photo
		PHOTO_Back				=12,					// back button after taking the photo
		
		// Fashion Week
		SHOP_FASHION_WEEK		=13,					// all items but the fashion week rack
		
		// Fashion Week Runway Event
		POPUP_EventListingsButEnterRunway = 14,			// listing popup all buttons but Enter Runway button

		/// <summary>
		/// Used by the Wear fw item stage; ApplyBlocker spawns three blockers for it.
		/// </summary>
		GUI_FittingRoomAllbutTabsAndVipStoreButton = 15,

		GUI_EDIT_BLOG = 16,
					
		RUNWAY_AllButLeaderboard = 17,

		LEADERBOARD_AllButFriends = 18,
		GUI_NewItemsShop = 19,
	}
	
	public enum ClickBlockerSet {
		None					=0,						// no blockers
		AllowOnlyLifestyle		=1,						// only the lifestyle-related links are enabled
		AllowOnlyApartmentDoor	=2,						// only the exit apartment link is enabled
	}
	/// <summary>
	/// Plain data for one arrow. ExecuteTutorialStage copies position, rotation and scale onto a
	/// spawned arrowPrefab, hands arrowSineMovement to its SineMovement component and assigns the
	/// layer by name.
	/// </summary>
	public class TutorialArrow {
		public Vector3 arrowPos;						// arrow position on screen
		public Quaternion arrowAngle;					// arrow angle
		public Vector3 arrowSineMovement;				// how many units along the axes each tick of the sine wave takes the arrow
		public Vector3 arrowScale;						// The scale of the arrow once it's displayed
		/// <summary>
		/// Resolved with LayerMask.NameToLayer when the arrow is spawned, so the name has to exist
		/// in the project's layer list. The Share photo stage uses Water, the same layer as the
		/// PHOTO_Back blocker.
		/// </summary>
		public string arrowLayer = "GUI";				// arrow layer name
	}
	/// <summary>
	/// One step of a tutorial. Each Set method fills a group of fields and raises that group's
	/// flag, and ExecuteTutorialStage reads a group only when its flag is true. A stage built from
	/// just a name therefore shows nothing, allows panning and adds no blockers.
	/// </summary>
	public class UpdateTutorialStage {
		public string stageName = string.Empty;			// stage name
		
		// arrow stuff
		public bool arrowActive  					= false;// is there an arrow in this stage?
		/// <summary>
		/// Null until the first SetArrow call. Several calls add several arrows that are shown
		/// together, as in the View Merge Screen and Klick on rack stages.
		/// </summary>
		public List<TutorialArrow> arrows;								// arrow data
		
		// message box stuff
		public bool dialogueActive					= false;// is there a dionaley box in this stage?
		public string popupText						= string.Empty;// popup message text	
		public Vector3 popupPosition;					// where to put the popup in the world
		/// <summary>
		/// Defaults to NoPopup, the enum's zero value; SetDialogue sets it together with
		/// dialogueActive.
		/// </summary>
		public MessagePopupType includesOKButton;		// does the popup have an OK button?
		
		// camera positioning
		public bool repositionCamera				= false;// reposition camera in this stage?
		public bool enableTutorialCamera			= false;// enable tutorial camera in this stage?
		/// <summary>
		/// Applied to Camera.main's localPosition, together with cameraOrthSize as its
		/// orthographicSize, only when repositionCamera is true.
		/// </summary>
		public Vector3 cameraPos;						// where to reposition camera
		public float cameraOrthSize;					// new camera orthographic size

		// player positioning
		public bool repositionPlayer				= false;// reposition player in this stage?
		/// <summary>
		/// Assigned as the world position of Player.Instance when repositionPlayer is set; skipped
		/// when no Player instance exists.
		/// </summary>
		public Vector3 playerPos;						// where to reposition player:
		
		// panning
		public bool enablePanning					= true;// is panning enabled or disabled in this stage
		
		// the stuff to block
		public List<ClickBlocker> whatToBlock;			// what click blockers are going to be applied in this stage
		
		// stage method
		public int indexOfMethodToRun				= -1;// index of the method to run in this stage; -1 for none
		
		/// <summary>
		/// Only the name is required; it is what CurrentTutorialStage returns while this stage is
		/// current.
		/// </summary>
		public UpdateTutorialStage(string name) {
			stageName = name;
		}
		
		/// <summary>
		/// Creates the list on first use. Blockers are applied in insertion order and duplicates
		/// are kept, so adding one value twice spawns its objects twice.
		/// </summary>
		public void AddBlocker(ClickBlocker blocker) {
			if(whatToBlock == null) 
				whatToBlock = new List<ClickBlocker>();
			whatToBlock.Add(blocker);
		}
		
		/// <summary>
		/// Shorthand that puts the arrow on the GUI layer with the default scale from the
		/// four-argument overload.
		/// </summary>
		public void SetArrow(Vector3 arrPos, Quaternion arrAngle, Vector3 arrMove) {
			SetArrow(arrPos, arrAngle, arrMove, "GUI");
		}
		
		public void SetArrow(Vector3 arrPos, Quaternion arrAngle, Vector3 arrMove, string layer) {
			// Default arrow scale is (14.6, 25, 1). Unlike blocker sizes, arrow scale replaces the
			// prefab's localScale rather than adding to it.
			SetArrow(arrPos, arrAngle, arrMove, layer, new Vector3(14.6f, 25f, 1f));
		}
		
		/// <summary>
		/// Appends an arrow rather than replacing one and sets arrowActive, so calling it twice on
		/// a stage shows two arrows.
		/// </summary>
		public void SetArrow(Vector3 arrPos, Quaternion arrAngle, Vector3 arrMove, string layer, Vector3 scale) {			
			if (arrows == null) {
				arrows = new List<TutorialArrow>();
			}
			TutorialArrow newArrow = new TutorialArrow();
			newArrow.arrowPos = arrPos;
			newArrow.arrowAngle = arrAngle;
			newArrow.arrowSineMovement = arrMove;
			newArrow.arrowLayer = layer;
			newArrow.arrowScale = scale;
			arrows.Add(newArrow);
			arrowActive  				= true;
		}
		
		/// <summary>
		/// Passing NoPopup still sets dialogueActive, but ExecuteTutorialStage then shows nothing
		/// because it also checks the popup type.
		/// </summary>
		public void SetDialogue(string msg, Vector3 msgPos, MessagePopupType msgType) {
			dialogueActive				= true;
			popupText					= msg;
			popupPosition				= msgPos;
			includesOKButton			= msgType;
		}
		
		/// <summary>
		/// The size becomes Camera.main.orthographicSize, which only changes the view of an
		/// orthographic camera.
		/// </summary>
		public void SetCamera(Vector3 camPos, float camSize) {
			repositionCamera			= true;
			cameraPos					= camPos;
			cameraOrthSize				= camSize;
		}
		
		public void SetPlayerPosition(Vector3 pos) {
			repositionPlayer			= true;
			playerPos					= pos;
		}
	}
	
	/// <summary>
	/// Rebuilt by StartTutorial for each tutorial. stageIndex indexes into it, and an index equal
	/// to its Count means the last stage has just been passed.
	/// </summary>
	private List<UpdateTutorialStage> tutorialStages            = new List<UpdateTutorialStage>();	// holds data for each tutorial stage
	
	/// <summary>
	/// Advanced by NextTutorialStage before each execute, so -1 leads to stage 0. Callers that skip
	/// stages set it to one less than the stage they want shown.
	/// </summary>
	public int stageIndex                                      = -1;                                // starts with -1 when no tutorial is active
	
	/// <summary>
	/// Persisted completion and reward flags: Start reads each one from the profile and Save writes
	/// it back under the same key.
	/// </summary>
	public bool CasinoTutorialCompleted = false;
	/// <summary>
	/// Cleared when the gambling tutorial starts. If Start finds it true while
	/// CasinoTutorialCompleted is false, it takes one gem back from numberOfGems[0].
	/// </summary>
	public bool firstGamblingTutorialPrizeWon = false;

	public bool MergeItemsTutorialCompleted = false;
	/// <summary>
	/// Set by stage method 0 when it adds one base to numberOfBases[0]. Start uses it to take that
	/// base back if the merge tutorial was left unfinished.
	/// </summary>
	public bool MergeTutorialRingBaseGiven = false;
	/// <summary>
	/// When Start finds the merge tutorial unfinished and this is true, one gem is added to
	/// numberOfGems[0].
	/// </summary>
	public bool MergeTutorialBuffGiven = false;
	
	public bool FashionWeekTutorialCompleted = false;
	/// <summary>
	/// Not persisted. When true, quest 73 skips the Go to Fashion Week Store stage and loads
	/// INT_FASHION_WEEK straight into Klick on rack.
	/// </summary>
	public bool FashionWeekTutorialStartsOnClickOnBanner = false;
	//tutorial after dress catwalk
	public bool FashionWeekRunawayTutorialCompleted = false;
	public bool SocialNPCTutorialCompleted = false;
	public bool FriendsLeaderboardTutorialCompleted = false;
		
	/// <summary>
	/// Read by GoNowClicked for the lottery-wheel task, which presets stageIndex to it before
	/// loading Casino. GoNowClicked and ResetTutorial set it back to -1, so each value serves one
	/// start.
	/// </summary>
	public int mAlternateStartIndex            = -1;                                 // used as a work-around to allow some tutorials to be presented via different triggers

	/// <summary>
	/// Stored by GoNowClickedDuringEvent and consumed by OnClickLeave once the player confirms
	/// leaving the event.
	/// </summary>
	public Task.TaskType GotoTask               = Task.TaskType.None;			// holds task type of task initiated at the quest board that is not yet actuall being executed
	
	private string leaveWarningSound            = "sfx_menu_popup";					// warning sound when attempting to leave an event prematurely
	/// <summary>
	/// Set by Start when the merge tutorial is unfinished. Update polls it so the buff reset waits
	/// until a PlayerClothes instance exists instead of needing one during Start.
	/// </summary>
	private bool pendingBuffReset = false;
	
	/// <summary>
	/// Set by OnClickLeave after an event is ended and saved with the profile; nothing in this
	/// class sets it back to false.
	/// </summary>
	public bool wasEventTerminated = false;

	//! \brief Fetch current tutorial stage name
	/*!
	*/
	public string CurrentTutorialStage() {
		// Returns empty for -1, for an index past the last stage, or when no stages are loaded, so
		// empty means no stage is being shown.
		if(stageIndex > -1 && stageIndex < tutorialStages.Count) {
			return tutorialStages[stageIndex].stageName;
		}
		return (string.Empty);
	}
	
	private void Start() {
		// Only the first instance registers as the singleton; a later one still subscribes Save
		// and loads the flags into its own fields.
		if(!mInstance) {
			mInstance = this;
		}
		// Save runs on every Profile.onAboutToSave. The key strings read below must match those in
		// Save character for character, or saved progress would read back as false.
		Profile.onAboutToSave += new Profile.OnAboutToSaveDelegate(Save);
		CasinoTutorialCompleted = GetBooleanFromProfile("CasinoTutorialCompleted");
		firstGamblingTutorialPrizeWon = GetBooleanFromProfile("firstGamblingTutorialPrizeWon");
		
		MergeItemsTutorialCompleted = GetBooleanFromProfile("MergeItemsTutorialCompleted");
		MergeTutorialRingBaseGiven = GetBooleanFromProfile("MergeTutorialRingBaseGiven");
		MergeTutorialBuffGiven = GetBooleanFromProfile("MergeTutorialBuffGiven");
		
		wasEventTerminated = GetBooleanFromProfile("wasEventTerminated");
		
		FashionWeekTutorialCompleted = GetBooleanFromProfile("FashionWeekTutorialCompleated");
		FashionWeekRunawayTutorialCompleted = GetBooleanFromProfile("FashionWeekRunawayTutorialCompleated");
		SocialNPCTutorialCompleted = GetBooleanFromProfile("SocialNPCTutorialCompleted");
		FriendsLeaderboardTutorialCompleted = GetBooleanFromProfile("FriendsLeaderboardTutorialCompleted");

		// Reset progress if user got a number of gems and did no complete the gambling tutorial
		// Happens when quitting before completing tutorial after an IAP in store
		if(!CasinoTutorialCompleted &&  firstGamblingTutorialPrizeWon)
		{
			firstGamblingTutorialPrizeWon = false;
			// Worked case: flags False and True with numberOfGems[0] at 5 leave 4 gems and a
			// cleared prize flag, so the tutorial can grant the prize again.
			MergeItem.numberOfGems[0] = MergeItem.numberOfGems[0] - 1;
		}
		// Reset progress if user is stuck on the merge items quest
		if(!MergeItemsTutorialCompleted)
		{
			pendingBuffReset = true;
			// Only one of the two adjustments runs: when both flags are true, numberOfGems[0]
			// gains one and numberOfBases[0] is left unchanged.
			if(MergeTutorialBuffGiven)
				MergeItem.numberOfGems[0] = MergeItem.numberOfGems[0] + 1;
			else if(MergeTutorialRingBaseGiven)
				MergeItem.numberOfBases[0] = MergeItem.numberOfBases[0] - 1;
			// Cleared like the casino flag above, so the refund runs once and not on every launch.
			MergeTutorialBuffGiven = MergeTutorialRingBaseGiven = false;
		}
	}

	/// <summary>
	/// Missing or empty keys read as false. Any other value goes through bool.Parse, which accepts
	/// True or False in any letter case and throws FormatException otherwise, so the strings Save
	/// writes with ToString round-trip.
	/// </summary>
	private bool GetBooleanFromProfile(string itemKey)
	{
		bool resultData = false;
		
		string profileData = Profile.Instance.GetString(itemKey);
		if (!string.IsNullOrEmpty(profileData))
		{
			resultData = bool.Parse(profileData);		
		}
		return resultData;
	}

	/// <summary>
	/// Runs every frame but does its work at most once per pending reset, because the flag is
	/// cleared right after ResetBuffs.
	/// </summary>
	private void Update()
	{
		if(pendingBuffReset && PlayerClothes.Instance)
		{
			PlayerClothes.Instance.clothing.ResetBuffs();
			pendingBuffReset = false;
		}
	}
	
	
	#region stage data
	//! \brief Load click blockers and assets for each stage of Get Some Gamble on tutorial
	/*!
	*/
	public void UpdateStagesDataGambling() {
		#region Invited to click on lifestyle
		// Stages are appended in play order. This tutorial yields six, at indices 0 to 5,
		// whichever device branch runs, so the execute call that reaches index 6 completes it.
		UpdateTutorialStage newStage = new UpdateTutorialStage("Invited to click on lifestyle");
		newStage.SetArrow(new Vector3(-70f, -80f, -700f), Quaternion.AngleAxis(-90f, new Vector3(0,0,1)), new Vector3(8f, 0f, 0f));
		newStage.SetDialogue(LocalizationText.GetText("EVO_UPDATE1_TUTQUEST1_STEP1"), new Vector3(0, 25, -1400), MessagePopupType.OKButtonDisabled);
		newStage.AddBlocker(ClickBlocker.GUI_AllButLifeStyle);
		newStage.enablePanning = false;
		tutorialStages.Add(newStage);
		#endregion

		#region Invited to click on Casino
		// The device check runs when stages are built. The iPhone branch moves the arrow from x
		// 102.50 to 133.64 and swaps in the iPhone casino blocker.
		if(!(Tools.IsIPhoneDevice())){
			newStage = new UpdateTutorialStage("Invited to click on Casino");
			newStage.SetArrow(new Vector3(102.5017f, 9.536845f, -700f), Quaternion.AngleAxis(-45f, new Vector3(0,0,1)), new Vector3(-5f, -5f, 0f));
			newStage.AddBlocker(ClickBlocker.GUI_UpperDock);
			newStage.AddBlocker(ClickBlocker.GUI_AllButCasinoButton);
			newStage.enablePanning = false;
			tutorialStages.Add(newStage);
		}
		else {
			newStage = new UpdateTutorialStage("Invited to click on Casino");
			newStage.SetArrow(new Vector3(133.6417f, 9.536845f, -700f), Quaternion.AngleAxis(-45f, new Vector3(0,0,1)), new Vector3(-5f, -5f, 0f));
			newStage.AddBlocker(ClickBlocker.GUI_UpperDock);
			newStage.AddBlocker(ClickBlocker.GUI_AllButCasinoButtonIPhone);			
			newStage.enablePanning = false;
			tutorialStages.Add(newStage);
		}
		#endregion
		
		#region Given 5 Diamonds
		// Given 5 Diamonds and Explain Bets use OKButtonEnabled, so their popups keep the OK
		// button, and panning is disabled for both.
		newStage = new UpdateTutorialStage("Given 5 Diamonds");
		newStage.SetDialogue(LocalizationText.GetText("EVO_UPDATE1_TUTQUEST1_STEP2"), new Vector3(0, -63, -1400), MessagePopupType.OKButtonEnabled);
		newStage.AddBlocker(ClickBlocker.GUI_UpperDock);
		newStage.AddBlocker(ClickBlocker.GAMBLE_AllButTopMessage);
		newStage.enablePanning = false;
		tutorialStages.Add(newStage);
		#endregion

		#region Explain Bets
		newStage = new UpdateTutorialStage("Explain Bets");
		
		newStage.SetDialogue(LocalizationText.GetText("EVO_UPDATE1_TUTQUEST1_STEP4"), new Vector3(0, 5, -1400), MessagePopupType.OKButtonEnabled);
		newStage.AddBlocker(ClickBlocker.GUI_UpperDock);
		newStage.AddBlocker(ClickBlocker.GAMBLE_AllButTopMessage);
		newStage.enablePanning = false;
		tutorialStages.Add(newStage);
		#endregion
				
		#region Spin
		// No arrow or popup, and panning keeps its default of true; only the GUI_UpperDock and
		// GAMBLE_BetButtons blockers are spawned.
		newStage = new UpdateTutorialStage("Spin");
		newStage.AddBlocker(ClickBlocker.GUI_UpperDock);
		newStage.AddBlocker(ClickBlocker.GAMBLE_BetButtons);
		tutorialStages.Add(newStage);
		#endregion
		
		#region Finish Quest
		// This is the last stage. Advancing past it calls UpdateLotteryWheelSpun on PlayerQuests
		// and sets CasinoTutorialCompleted.
		newStage = new UpdateTutorialStage("Finish Quest");
		newStage.AddBlocker(ClickBlocker.GUI_UpperDock);
		newStage.enablePanning = false;
		tutorialStages.Add(newStage);
		#endregion
	}
	#endregion

	#region stage data
	//! \brief Load click blockers and assets for each stage of TakingPictures tutorial
	/*!
	*/
	private void UpdateStagesDataTakingPictures() {
		#region Go to appartment
		// Four stages at indices 0 to 3. The Closet shortcut in GoNowClicked presets stageIndex to
		// 0, so play starts at Tap dress up menu, index 1.
		UpdateTutorialStage newStage = new UpdateTutorialStage("Go to appartment");
		newStage.SetPlayerPosition(new Vector3(0.61f, 0.35f, -1.75f));
		newStage.enablePanning = false;
		newStage.SetCamera(new Vector3(1.5f, 0.5f, 0f), 2.9f);
		newStage.SetArrow(new Vector3(0f, 0f, -700f), Quaternion.AngleAxis(-110f, new Vector3(0,0,1)), new Vector3(8f, 0f, 0f));
		newStage.AddBlocker(ClickBlocker.GUI_Lifestyle);
		newStage.AddBlocker(ClickBlocker.GUI_MyBF);
		newStage.AddBlocker(ClickBlocker.GUI_UpperDock);
		tutorialStages.Add(newStage);
		#endregion

		#region Tap dress up
		newStage = new UpdateTutorialStage("Tap dress up menu");
		newStage.SetArrow(new Vector3(0f, 0f, -700f), Quaternion.AngleAxis(-110f, new Vector3(0,0,1)), new Vector3(8f, 0f, 0f));
		newStage.SetDialogue(LocalizationText.GetText("EVO_UPDATE1_TUTQUEST2_STEP1"), new Vector3(0, -50, -1400), MessagePopupType.OKButtonDisabled);
		newStage.AddBlocker(ClickBlocker.GUI_Lifestyle);
		newStage.AddBlocker(ClickBlocker.GUI_MyBF);
		newStage.AddBlocker(ClickBlocker.GUI_UpperDock);
		newStage.SetPlayerPosition(new Vector3(0f, 0f, 0f));
		newStage.enablePanning = false;
		newStage.SetCamera(new Vector3(0.1f, 0.4f, 7.713662f), 1.7f);
		tutorialStages.Add(newStage);
		#endregion
		
		#region Tap camera button
		newStage = new UpdateTutorialStage("Tap camera button");
		newStage.AddBlocker(ClickBlocker.GUI_Customization_Upper);
		newStage.SetArrow(new Vector3(70f, -50f, -700f), Quaternion.AngleAxis(0f, new Vector3(0,0,1)), new Vector3(0f, 5f, 0f));
		tutorialStages.Add(newStage);
		#endregion
		
		#region Share photo
		newStage = new UpdateTutorialStage("Share photo");
		newStage.AddBlocker(ClickBlocker.PHOTO_Back);
		// This arrow sits on the Water layer at x 1456, next to the PHOTO_Back blocker at x 1450
		// on the same layer, rather than on GUI like the other arrows.
		newStage.SetArrow(new Vector3(1456, -55, -178), Quaternion.AngleAxis(270f, new Vector3(0,0,1)), new Vector3(5f, 0f, 0f), "Water");
		tutorialStages.Add(newStage);		
		#endregion
	}
	#endregion

	#region stage data
	//! \brief Load click blockers and assets for each stage of Merging Ring tutorial
	/*!
	*/
	private void UpdateStagesDataMergingItems() {
		#region Go to Merge Box
		// Four stages. View Merge Screen runs stage method 0, which grants the ring base. The last
		// three turn on the tutorial camera, whose x of -1305 lies near these stages' arrows and
		// popups.
		UpdateTutorialStage newStage = new UpdateTutorialStage("Go to Merge Box");
		newStage.SetPlayerPosition(new Vector3(0.7f, -0.5f, 2.35f));
		newStage.enablePanning = false;
		newStage.SetCamera(new Vector3(0.7f, 0f, 7.7f), 0.76f);
		newStage.SetArrow(new Vector3(45f, 18f, -700f), Quaternion.AngleAxis(0f, new Vector3(0,0,1)), new Vector3(0f, 8f, 0f));
		newStage.AddBlocker(ClickBlocker.GUI_Lifestyle);
		newStage.AddBlocker(ClickBlocker.GUI_MyBF);
		newStage.AddBlocker(ClickBlocker.GUI_UpperDock);
		tutorialStages.Add(newStage);
		#endregion

		#region View Merge Screen
		// The two branches differ only in the arrow x positions and in which merge-button blocker
		// is used.
		if(Tools.IsIPhoneDevice()){
			newStage = new UpdateTutorialStage("View Merge Screen");
			newStage.enablePanning = false;
			newStage.SetCamera(new Vector3(0.7f, 0f, 7.7f), 0.76f);
			newStage.SetArrow(new Vector3(-1319.88f, 25, -890), Quaternion.AngleAxis(0f, new Vector3(0,0,1)), new Vector3(0f, 8f, 0f));
			newStage.SetArrow(new Vector3(-1412.9f, 25, -890), Quaternion.AngleAxis(0f, new Vector3(0,0,1)), new Vector3(0f, 8f, 0f));
			newStage.SetDialogue(LocalizationText.GetText("EVO_UPDATE1_MERGETUT_STEP2"), new Vector3(-1308, -78, -703), MessagePopupType.OKButtonEnabled);
			newStage.AddBlocker(ClickBlocker.GUI_UpperDock);
			newStage.AddBlocker(ClickBlocker.MERGE_MergeItemButton_IPhone);
			newStage.enableTutorialCamera = true;
			// indexOfMethodToRun 0 makes ExecuteTutorialStage call RunStageMethod(0) after the
			// stage's visuals are set up.
			newStage.indexOfMethodToRun = 0;
			tutorialStages.Add(newStage);
		}
		else {
			newStage = new UpdateTutorialStage("View Merge Screen");
			newStage.enablePanning = false;
			newStage.SetCamera(new Vector3(0.7f, 0f, 7.7f), 0.76f);
			newStage.SetArrow(new Vector3(-1315, 25, -890), Quaternion.AngleAxis(0f, new Vector3(0,0,1)), new Vector3(0f, 8f, 0f));
			newStage.SetArrow(new Vector3(-1386f, 25, -890), Quaternion.AngleAxis(0f, new Vector3(0,0,1)), new Vector3(0f, 8f, 0f));
			newStage.SetDialogue(LocalizationText.GetText("EVO_UPDATE1_MERGETUT_STEP2"), new Vector3(-1308, -78, -703), MessagePopupType.OKButtonEnabled);
			newStage.AddBlocker(ClickBlocker.GUI_UpperDock);
			newStage.AddBlocker(ClickBlocker.MERGE_MergeItemButton);
			newStage.enableTutorialCamera = true;
			newStage.indexOfMethodToRun = 0;
			tutorialStages.Add(newStage);
		}
		#endregion
				
		#region Select Ring
		if(Tools.IsIPhoneDevice()){
			newStage = new UpdateTutorialStage("Merge Ring");
			newStage.enablePanning = false;
			newStage.SetCamera(new Vector3(0.7f, 0f, 7.7f), 0.76f);
			newStage.SetArrow(new Vector3(-1180f, -5f, -700f), Quaternion.AngleAxis(-90f, new Vector3(0,0,1)), new Vector3(4.5f, 0f, 0f));
			newStage.SetDialogue(LocalizationText.GetText("EVO_UPDATE1_MERGETUT_STEP3"), new Vector3(-1308, -78, -703), MessagePopupType.OKButtonDisabled);
			newStage.AddBlocker(ClickBlocker.GUI_UpperDock);
			newStage.enableTutorialCamera = true;
			tutorialStages.Add(newStage);
		}
		else {
			newStage = new UpdateTutorialStage("Merge Ring");
			newStage.enablePanning = false;
			newStage.SetCamera(new Vector3(0.7f, 0f, 7.7f), 0.76f);
			newStage.SetArrow(new Vector3(-1209f, -5, -700), Quaternion.AngleAxis(-90f, new Vector3(0,0,1)), new Vector3(4.5f, 0f, 0f));
			newStage.SetDialogue(LocalizationText.GetText("EVO_UPDATE1_MERGETUT_STEP3"), new Vector3(-1308, -78, -703), MessagePopupType.OKButtonDisabled);
			newStage.AddBlocker(ClickBlocker.GUI_UpperDock);
			newStage.enableTutorialCamera = true;
			tutorialStages.Add(newStage);			
		}
		#endregion
				
		#region Show Boost
		// This is the last merge stage. Advancing past it calls UpdateItemsMerged on PlayerQuests
		// and sets MergeItemsTutorialCompleted.
		newStage = new UpdateTutorialStage("Show Boost");
		newStage.enablePanning = false;
		newStage.SetCamera(new Vector3(0.7f, 0f, 7.7f), 0.76f);
		newStage.SetArrow(new Vector3(105f, 35f, -700f), Quaternion.AngleAxis(-90f, new Vector3(0,0,1)), new Vector3(4.5f, 0f, 0f));
		newStage.SetDialogue(LocalizationText.GetText("EVO_UPDATE1_MERGETUT_STEP4"), new Vector3(-1308, -78, -703), MessagePopupType.OKButtonEnabled);
		newStage.AddBlocker(ClickBlocker.GUI_UpperDock);
		newStage.AddBlocker(ClickBlocker.MERGE_MergeItemButton);
		newStage.enableTutorialCamera = true;
		tutorialStages.Add(newStage);
		#endregion
	}
	#endregion

	#region stage data
	//! \brief Load click blockers and assets for each stage of Fashion Week Preview tutorial
	/*!
	*/
	private void UpdateStagesDataFashionWeek() {
		#region Go to Fashion Week Store
		// Three stages. When the tutorial starts from the banner, stage 0 is skipped and
		// INT_FASHION_WEEK is loaded directly into Klick on rack.
		UpdateTutorialStage newStage = new UpdateTutorialStage("Go to Fashion Week Store");
		newStage.SetPlayerPosition(new Vector3(2.3f, 0.6f, -3.2f));
		newStage.enablePanning = false;
		newStage.SetCamera(new Vector3(4f, 0.9f, 7.7f), 1.9f);
		newStage.SetArrow(new Vector3(-70, 35, -700), Quaternion.AngleAxis(0f, new Vector3(0,0,1)), new Vector3(0f, 8f, 0f));
		newStage.AddBlocker(ClickBlocker.GUI_Lifestyle);
		newStage.AddBlocker(ClickBlocker.GUI_MyBF);
		newStage.AddBlocker(ClickBlocker.GUI_UpperDock);
		tutorialStages.Add(newStage);
		#endregion		
		
		#region Klick on Fashion Week Rack
		// SHOP_FASHION_WEEK spawns four blockers in the shop, and two arrows are shown at once
		// here.
		newStage = new UpdateTutorialStage("Klick on rack");
		newStage.enablePanning = false;
		newStage.SetCamera(new Vector3(0f, 0f, 7.7f), 1.9f);
		newStage.SetArrow(new Vector3(5f, 0f, -700f), Quaternion.AngleAxis(0f, new Vector3(0,0,1)), new Vector3(0f, 8f, 0f));
		newStage.SetArrow(new Vector3(-45, 60, -700), Quaternion.AngleAxis(0f, new Vector3(0,0,1)), new Vector3(0f, 8f, 0f));
		newStage.AddBlocker(ClickBlocker.GUI_Lifestyle);
		newStage.AddBlocker(ClickBlocker.GUI_MyBF);
		newStage.AddBlocker(ClickBlocker.GUI_UpperDock);
		newStage.AddBlocker(ClickBlocker.SHOP_FASHION_WEEK);
		tutorialStages.Add(newStage);	
		#endregion
		
		#region Buy Item
		// After this stage, completion re-enables PanCamera on Camera.main and moves the price
		// labels of ShopGUIController and TryOnPopUp to x 24 and 36.
		newStage = new UpdateTutorialStage("Buy item");
		newStage.enablePanning = false;
		newStage.SetCamera(new Vector3(0f, 0f, 7.7f), 1.9f);
		newStage.AddBlocker(ClickBlocker.GUI_Lifestyle);
		newStage.AddBlocker(ClickBlocker.GUI_MyBF);
		newStage.AddBlocker(ClickBlocker.GUI_UpperDock);
		newStage.AddBlocker(ClickBlocker.SHOP_FASHION_WEEK);
		tutorialStages.Add(newStage);
		#endregion
	}
	#endregion

	#region stage data
	//! \brief Load click blockers and assets for each stage of Fashion Week Preview tutorial
	/*!
	*/
	private void UpdateStagesDataFashionWeekRunaway() {
		#region Go to fitting room
		// Three stages, started by quest 74 in the Closet scene.
		UpdateTutorialStage newStage = new UpdateTutorialStage("Enter in flitting room");
		newStage.enablePanning = false;
		newStage.SetCamera(new Vector3(1f, 0.5f, 7.7f), 1.2f);
		newStage.SetArrow(new Vector3(-20, 55, -700), Quaternion.AngleAxis(0f, new Vector3(0,0,1)), new Vector3(0f, 8f, 0f));
		newStage.SetDialogue(LocalizationText.GetText("FW_Runway_1"), new Vector3(0, -60, -1400), MessagePopupType.OKButtonDisabled);
		newStage.AddBlocker(ClickBlocker.GUI_Lifestyle);
		newStage.AddBlocker(ClickBlocker.GUI_MyBF);
		newStage.AddBlocker(ClickBlocker.GUI_UpperDock);
		newStage.AddBlocker(ClickBlocker.SHOP_FASHION_WEEK);
		tutorialStages.Add(newStage);	
		#endregion		

		#region Wear fashion week dress
		newStage = new UpdateTutorialStage("Wear fw item");
		// Uses the five-argument SetArrow to place the arrow on the GUI Scroll View layer with
		// scale (100, 200, 100) instead of the default (14.6, 25, 1).
		newStage.SetArrow(new Vector3(100, -520, -700), Quaternion.AngleAxis(-180f, new Vector3(0,0,1)), new Vector3(0f, 10f, 0f), "GUI Scroll View", new Vector3(100f, 200f, 100f));
		newStage.AddBlocker(ClickBlocker.GUI_FittingRoomAllbutTabsAndVipStoreButton);
		tutorialStages.Add(newStage);
		#endregion		
		

		#region Login in LanvoNo
		newStage = new UpdateTutorialStage("Login in LanvoNo");
		newStage.enablePanning = false;
		newStage.SetArrow(new Vector3(-45, 15, -700), Quaternion.AngleAxis(0f, new Vector3(0,0,1)), new Vector3(0f, 8f, 0f));
		newStage.AddBlocker(ClickBlocker.POPUP_EventListingsButEnterRunway);
		tutorialStages.Add(newStage);	
		#endregion		

		
	}
	#endregion

	/// <summary>
	/// Four stages, loaded by quest 75. Only the third stage has a popup, and only the first two
	/// also add GUI_NewItemsShop.
	/// </summary>
	private void UpdateStagesDataSocialNPC()
	{
		#region Generate follower
		UpdateTutorialStage newStage = new UpdateTutorialStage("Generate Follower NPC");
		newStage.enablePanning = false;
		newStage.SetCamera(new Vector3(1f, 0.5f, 7.7f), 2.9f);
		newStage.SetArrow(new Vector3(-22f, -15, -700), Quaternion.AngleAxis(0f, new Vector3(0,0,1)), new Vector3(0f, 8f, 0f));
		newStage.AddBlocker(ClickBlocker.GUI_Lifestyle);
		newStage.AddBlocker(ClickBlocker.GUI_MyBF);
		newStage.AddBlocker(ClickBlocker.GUI_UpperDock);
		newStage.AddBlocker(ClickBlocker.GUI_NewItemsShop);
		tutorialStages.Add(newStage);
		#endregion		
		#region Dialog
		newStage = new UpdateTutorialStage("Follower PopUp");
		newStage.enablePanning = false;
		newStage.SetCamera(new Vector3(1f, 0.5f, 7.7f), 2.9f);
		newStage.SetArrow(new Vector3(40f, -10, -700), Quaternion.AngleAxis(-90f, new Vector3(0,0,1)), new Vector3(8f, 0f, 0f));
		newStage.AddBlocker(ClickBlocker.GUI_Lifestyle);
		newStage.AddBlocker(ClickBlocker.GUI_MyBF);
		newStage.AddBlocker(ClickBlocker.GUI_UpperDock);
		newStage.AddBlocker(ClickBlocker.GUI_NewItemsShop);
		tutorialStages.Add(newStage);
		#endregion		
		#region Battle
		newStage = new UpdateTutorialStage("StyleBattle with Follower");
		newStage.AddBlocker(ClickBlocker.GUI_UpperDock);
		newStage.SetDialogue(LocalizationText.GetText("UPDATE_3_SOCIAL_NPC_BATTLE"), new Vector3(0, -60, -1400), MessagePopupType.OKButtonEnabled);
		tutorialStages.Add(newStage);
		#endregion		
		#region End
		newStage = new UpdateTutorialStage("StyleBattle end");
		newStage.AddBlocker(ClickBlocker.GUI_UpperDock);
		tutorialStages.Add(newStage);
		#endregion		
	}
	/// <summary>
	/// Two stages. The second stage's arrow at z -1590 and its LEADERBOARD_AllButFriends blockers
	/// at z -1600 use depths different from the -700 and -667 used elsewhere.
	/// </summary>
	private void UpdateStagesDataFriendsLeaderboard()
	{
		#region menu
		UpdateTutorialStage newStage = new UpdateTutorialStage("Runway Menu");

		newStage.SetArrow(new Vector3(25f, -25, -700), Quaternion.AngleAxis(90f, new Vector3(0,0,1)), new Vector3(8f, 0f, 0f));
		newStage.AddBlocker(ClickBlocker.RUNWAY_AllButLeaderboard);
		tutorialStages.Add(newStage);
		#endregion		
		#region Menu
		newStage = new UpdateTutorialStage("Enter Friends Leaderboard");
		newStage.SetArrow(new Vector3(-40f, 40f, -1590), Quaternion.AngleAxis(90f, new Vector3(0,0,1)), new Vector3(8f, 0f, 0f));
		newStage.AddBlocker(ClickBlocker.LEADERBOARD_AllButFriends);
		tutorialStages.Add(newStage);
		#endregion		

	}
	/// <summary>
	/// A single stage: the first execute after BlogUI loads shows it, and the next one ends the
	/// tutorial without setting any completion flag, since the completion switch has no case for
	/// it.
	/// </summary>
	private void UpdateStagesCarlaGossiBlog()
	{
		#region Menu
		UpdateTutorialStage newStage = new UpdateTutorialStage("Edit blog");

		newStage.SetArrow(new Vector3(100, 40, -700), Quaternion.AngleAxis(-90f, new Vector3(0,0,1)), new Vector3(8f, 0f, 0f), "GUI", new Vector3(25f, 50f, 0f));
		newStage.AddBlocker(ClickBlocker.GUI_EDIT_BLOG);
		tutorialStages.Add(newStage);
		#endregion		

	}
	//! \brief Return camera for use on finding screen bounds for popup blocker
	/*!
	    \return camera
	*/
	private Camera GetMainCam() {
		// Scans Camera.allCameras and keeps the last one named Main Camera, returning null when
		// none matches. It matches by object name, unlike Camera.main, which uses the MainCamera
		// tag.
		Camera relCam = null;
		foreach(Camera cam in Camera.allCameras) {
			if(cam.gameObject.name == "Main Camera") {
				relCam = cam;
			}
		}
		
		return relCam;
	}
	
	//! \brief Apply blockers to specified area
	/*!
		\param blockers array containing blocker data
	*/
	private void ApplyBlockers(List<ClickBlocker> blockers) {
		// Always clears the previous blockers first. A null list leaves mActiveBlockers null,
		// which RemoveCurrentBlockers treats as nothing to remove.
		RemoveCurrentBlockers();
		
		if(blockers != null)
		{
			// ApplyBlocker adds to this list without creating it, so the list has to exist before
			// the loop.
			mActiveBlockers = new List<GameObject>();
			foreach(ClickBlocker blocker in blockers) {
				ApplyBlocker(blocker);
			}
		}
	}
	
	//! \brief Apply blocker to specified area
	/*!
		\param cb the click blocker
	*/
	private void ApplyBlocker(ClickBlocker cb) {
		// Each case instantiates copies of genericBlockerPrefab at fixed positions, grows their
		// localScale by a fixed amount, sets a named layer and records them in mActiveBlockers for
		// removal. Worked example: with a prefab scale of (1, 1, 1), GUI_Lifestyle ends up at
		// scale (71, 54, 1), centred at (-174, -96, -667).
		switch(cb) {
			#region lifestyle screen
			case ClickBlocker.GUI_Lifestyle:
				GameObject blockerLifestyle = (GameObject)Instantiate(genericBlockerPrefab, new Vector3(-174f, -96f, -667f),  Quaternion.AngleAxis(0, new Vector3(0,0,1)));
				blockerLifestyle.transform.localScale += new Vector3(70f, 53f, 0f);
				blockerLifestyle.layer = LayerMask.NameToLayer("GUI");
				blockerLifestyle.name = "Blocker_GUI_Lifestyle";
				mActiveBlockers.Add(blockerLifestyle);			
				break;
				
			case ClickBlocker.GUI_MyBF:
				GameObject blockerMybf = (GameObject)Instantiate(genericBlockerPrefab, new Vector3(180f, -98f, -667f),  Quaternion.AngleAxis(0, new Vector3(0,0,1)));
				blockerMybf.transform.localScale += new Vector3(70f, 53f, 0f);
				blockerMybf.layer = LayerMask.NameToLayer("GUI");
				blockerMybf.name = "Blocker_GUI_MyBF";
				mActiveBlockers.Add(blockerMybf);			
				break;
				
			// Most blockers sit at z -667. This one and the blog blockers use -700, and the
			// leaderboard ones use -1600.
			case ClickBlocker.GUI_UpperDock:
				GameObject blockerUpperDock = (GameObject)Instantiate(genericBlockerPrefab, new Vector3(4f, 86f, -700f),  Quaternion.AngleAxis(0, new Vector3(0,0,1)));
				blockerUpperDock.transform.localScale += new Vector3(250f, 53f, 0f);
				blockerUpperDock.layer = LayerMask.NameToLayer("GUI");
				blockerUpperDock.name = "Blocker_GUI_UpperDock";
				mActiveBlockers.Add(blockerUpperDock);			
				break;
				
			case ClickBlocker.GUI_Customization_Upper:
				GameObject blockerCustomizationUpper = (GameObject)Instantiate(genericBlockerPrefab, new Vector3(4f, 93f, -667f),  Quaternion.AngleAxis(0, new Vector3(0,0,1)));
				blockerCustomizationUpper.transform.localScale += new Vector3(212f, 15f, 0f);
				blockerCustomizationUpper.layer = LayerMask.NameToLayer("GUI");
				blockerCustomizationUpper.name = "Blocker_GUI_Customization_Upper";
				mActiveBlockers.Add(blockerCustomizationUpper);			
				break;
			#endregion

			#region merging items

			// merge ring button
			case ClickBlocker.MERGE_MergeItemButton:
				GameObject blockerMergeButtonPrefab = (GameObject)Instantiate(genericBlockerPrefab, new Vector3(643.9918f, -485.4627f, -667f), Quaternion.AngleAxis(0f, new Vector3(0f, 0f, 1f)));
				blockerMergeButtonPrefab.transform.localScale += new Vector3(212f, 65f, 0f);
				blockerMergeButtonPrefab.layer = LayerMask.NameToLayer("GUI");
				blockerMergeButtonPrefab.name = "Blocker_MERGE_MergeItemButton";
				mActiveBlockers.Add(blockerMergeButtonPrefab);
				break;
			case ClickBlocker.MERGE_MergeItemButton_IPhone:
				GameObject blockerMergeButtonPrefab_IPhone = (GameObject)Instantiate(genericBlockerPrefab, new Vector3(800f, -625f, -667f), Quaternion.AngleAxis(0f, new Vector3(0f, 0f, 1f)));
				blockerMergeButtonPrefab_IPhone.transform.localScale += new Vector3(212f, 65f, 0f);
				blockerMergeButtonPrefab_IPhone.layer = LayerMask.NameToLayer("GUI");
				blockerMergeButtonPrefab_IPhone.name = "Blocker_MERGE_MergeItemButton";
				mActiveBlockers.Add(blockerMergeButtonPrefab_IPhone);
				break;
			#endregion
			
			#region all GUI but lifestyle
			// Spawns two blockers, named with the _upper and _lower suffixes, and nothing else.
			case ClickBlocker.GUI_AllButLifeStyle:
				GameObject blockerGUIAllButLifestyle = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(13.57162f, 34.21353f, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerGUIAllButLifestyle.transform.localScale += new Vector3(269.8118f, 122.2144f, 0f);
				blockerGUIAllButLifestyle.layer = LayerMask.NameToLayer("GUI");
				blockerGUIAllButLifestyle.name = "Blocker_GUI_AllButLifeStyle_upper";
				mActiveBlockers.Add(blockerGUIAllButLifestyle);
				
				blockerGUIAllButLifestyle = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(110.9499f, -79.39026f, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerGUIAllButLifestyle.transform.localScale += new Vector3(269.8118f, 53.58199f, 0f);
				blockerGUIAllButLifestyle.layer = LayerMask.NameToLayer("GUI");
				blockerGUIAllButLifestyle.name = "Blocker_GUI_AllButLifeStyle_lower";
				mActiveBlockers.Add(blockerGUIAllButLifestyle);	
				break;
			#endregion
			
			#region all buttons but shops button
			case ClickBlocker.GUI_AllButShopsButton:
				GameObject blockerAllButShopsButton = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(4f, -41.3f, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerAllButShopsButton.transform.localScale += new Vector3(212f, 53f, 0f);
				blockerAllButShopsButton.layer = LayerMask.NameToLayer("GUI");
				blockerAllButShopsButton.name = "Blocker_GUI_AllButShopsButton_bottom";
				mActiveBlockers.Add(blockerAllButShopsButton);
				
				blockerAllButShopsButton = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(-84.54501f, 23.02332f, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerAllButShopsButton.transform.localScale += new Vector3(59.22f, 34f, 0f);
				blockerAllButShopsButton.layer = LayerMask.NameToLayer("GUI");
				blockerAllButShopsButton.name = "Blocker_GUI_AllButShopsButton_left";
				mActiveBlockers.Add(blockerAllButShopsButton);
				
				blockerAllButShopsButton = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(45.86f, 23.02332f, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerAllButShopsButton.transform.localScale += new Vector3(59.22f, 34f, 0f);
				blockerAllButShopsButton.layer = LayerMask.NameToLayer("GUI");
				blockerAllButShopsButton.name = "Blocker_GUI_AllButShopsButton_right";
				mActiveBlockers.Add(blockerAllButShopsButton);
				break;
			#endregion
			
			#region all buttons but casino button
			// Four blockers around a gap. Compared with the iPhone case below, the left and bottom
			// pieces are narrower, and the right piece sits 39.68 units further left.
			case ClickBlocker.GUI_AllButCasinoButton:
				GameObject blockerAllButCasinoButton = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(4f, 36.89256f, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerAllButCasinoButton.transform.localScale += new Vector3(336.7032f, 53.2931f, 0f);
				blockerAllButCasinoButton.layer = LayerMask.NameToLayer("GUI");
				blockerAllButCasinoButton.name = "Blocker_GUI_AllButCasinoButton_top";
				mActiveBlockers.Add(blockerAllButCasinoButton);

				blockerAllButCasinoButton = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(-59.15364f, -24.57905f, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerAllButCasinoButton.transform.localScale += new Vector3(159.1261f, 92.01146f, 0f);
				blockerAllButCasinoButton.layer = LayerMask.NameToLayer("GUI");
				blockerAllButCasinoButton.name = "Blocker_GUI_AllButCasinoButton_left";
				mActiveBlockers.Add(blockerAllButCasinoButton);

				blockerAllButCasinoButton = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(141.8112f, -22.35864f, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerAllButCasinoButton.transform.localScale += new Vector3(60.22f, 35f, 0f);
				blockerAllButCasinoButton.layer = LayerMask.NameToLayer("GUI");
				blockerAllButCasinoButton.name = "Blocker_GUI_AllButCasinoButton_right";
				mActiveBlockers.Add(blockerAllButCasinoButton);

				blockerAllButCasinoButton = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(78.79033f, -80.69204f, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerAllButCasinoButton.transform.localScale += new Vector3(120.3339f, 50.623f, 0f);
				blockerAllButCasinoButton.layer = LayerMask.NameToLayer("GUI");
				blockerAllButCasinoButton.name = "Blocker_GUI_AllButCasinoButton_bottom";
				mActiveBlockers.Add(blockerAllButCasinoButton);
				break;
				
			case ClickBlocker.GUI_AllButCasinoButtonIPhone:
				GameObject blockerAllButCasinoButtonIPhone = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(4f, 36.89256f, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerAllButCasinoButtonIPhone.transform.localScale += new Vector3(336.7032f, 53.2931f, 0f);
				blockerAllButCasinoButtonIPhone.layer = LayerMask.NameToLayer("GUI");
				blockerAllButCasinoButtonIPhone.name = "Blocker_GUI_AllButCasinoButton_top";
				mActiveBlockers.Add(blockerAllButCasinoButtonIPhone);

				blockerAllButCasinoButtonIPhone = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(-59.15364f, -24.57905f, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerAllButCasinoButtonIPhone.transform.localScale += new Vector3(188.6013f, 92.01146f, 0f);
				blockerAllButCasinoButtonIPhone.layer = LayerMask.NameToLayer("GUI");
				blockerAllButCasinoButtonIPhone.name = "Blocker_GUI_AllButCasinoButton_left";
				mActiveBlockers.Add(blockerAllButCasinoButtonIPhone);

				blockerAllButCasinoButtonIPhone = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(181.4941f, -22.35864f, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerAllButCasinoButtonIPhone.transform.localScale += new Vector3(60.22f, 35f, 0f);
				blockerAllButCasinoButtonIPhone.layer = LayerMask.NameToLayer("GUI");
				blockerAllButCasinoButtonIPhone.name = "Blocker_GUI_AllButCasinoButton_right";
				mActiveBlockers.Add(blockerAllButCasinoButtonIPhone);

				blockerAllButCasinoButtonIPhone = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(1.575802f, -80.69204f, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerAllButCasinoButtonIPhone.transform.localScale += new Vector3(273.5078f, 50.623f, 0f);
				blockerAllButCasinoButtonIPhone.layer = LayerMask.NameToLayer("GUI");
				blockerAllButCasinoButtonIPhone.name = "Blocker_GUI_AllButCasinoButton_bottom";
				mActiveBlockers.Add(blockerAllButCasinoButtonIPhone);
				break;
			#endregion
			
			#region all buttons but top message in casino
			case ClickBlocker.GAMBLE_AllButTopMessage:
				GameObject blockerAllButCasinoTopMessage = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(4f, -41.3f, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerAllButCasinoTopMessage.transform.localScale += new Vector3(212f, 180.5495f, 0f);
				blockerAllButCasinoTopMessage.layer = LayerMask.NameToLayer("GUI");
				blockerAllButCasinoTopMessage.name = "Blocker_GAMBLE_AllButTopMessage_bottom";
				mActiveBlockers.Add(blockerAllButCasinoTopMessage);		
				break;
				
			case ClickBlocker.GAMBLE_BetButtons:
				GameObject blockerBetButtons = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(-95f, -65f, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerBetButtons.transform.localScale += new Vector3(70f, 40f, 0f);
				blockerBetButtons.layer = LayerMask.NameToLayer("GUI");
				blockerBetButtons.name = "Blocker_GAMBLE_BetButtons";
				mActiveBlockers.Add(blockerBetButtons);		
				break;
			#endregion
			
			#region make up scene
			// Placed on the Water layer at x 1450, matching the Share photo arrow, instead of the
			// GUI layer used by the other blockers.
			case ClickBlocker.PHOTO_Back:
				GameObject blockerPhotoBack = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(1450, 93, -667), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerPhotoBack.transform.localScale += new Vector3(212f, 53f, 0f);
				blockerPhotoBack.layer = LayerMask.NameToLayer("Water");
				blockerPhotoBack.name = "Blocker_PHOTO_Back";
				mActiveBlockers.Add(blockerPhotoBack);		
				break;
			#endregion
			
			#region Fashion Week
			case ClickBlocker.SHOP_FASHION_WEEK:
			
				GameObject blockerFashionWeekRack = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(-140, 35, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerFashionWeekRack.transform.localScale += new Vector3(100f, 150f, 0f);
				blockerFashionWeekRack.layer = LayerMask.NameToLayer("GUI");
				blockerFashionWeekRack.name = "Blocker_SHOP_Dresses_1";
				mActiveBlockers.Add(blockerFashionWeekRack);
				
				blockerFashionWeekRack = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(110, 0, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerFashionWeekRack.transform.localScale += new Vector3(100f, 150f, 0f);
				blockerFashionWeekRack.layer = LayerMask.NameToLayer("GUI");
				blockerFashionWeekRack.name = "Blocker_SHOP_Dresses_2";
				mActiveBlockers.Add(blockerFashionWeekRack);
				
				blockerFashionWeekRack = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(60, 60, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerFashionWeekRack.transform.localScale += new Vector3(100f, 60f, 0f);
				blockerFashionWeekRack.layer = LayerMask.NameToLayer("GUI");
				blockerFashionWeekRack.name = "Blocker_SHOP_Dresses_3";
				mActiveBlockers.Add(blockerFashionWeekRack);
				
				blockerFashionWeekRack = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(-80, -65, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerFashionWeekRack.transform.localScale += new Vector3(70, 40, 0f);
				blockerFashionWeekRack.layer = LayerMask.NameToLayer("GUI");
				blockerFashionWeekRack.name = "Blocker_SHOP_Dresses_4";
				mActiveBlockers.Add(blockerFashionWeekRack);		
				break;	
			#endregion

				case ClickBlocker.GUI_NewItemsShop:
				{
				GameObject blockerAllButFWR = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(180, -20, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerAllButFWR.transform.localScale += new Vector3(70, 40, 0f);
				blockerAllButFWR.layer = LayerMask.NameToLayer("GUI");
				blockerAllButFWR.name = "Blocker_NewItemsShop_1";
				mActiveBlockers.Add(blockerAllButFWR);		
				break;	
				}

			#region Fashion Week Runaway
			// Four blockers framing a gap: upper and lower strips at y 60 and -105, plus left and
			// right blocks at x -150 and 75.
			case ClickBlocker.POPUP_EventListingsButEnterRunway:
				GameObject blockerAllButEnterRunway = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(4, 60, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerAllButEnterRunway.transform.localScale += new Vector3(212f, 80f, 0f);
				blockerAllButEnterRunway.layer = LayerMask.NameToLayer("GUI");
				blockerAllButEnterRunway.name = "Blocker_GUI_Upper";
				mActiveBlockers.Add(blockerAllButEnterRunway);
				
				blockerAllButEnterRunway = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(-150, 0, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerAllButEnterRunway.transform.localScale += new Vector3(100f, 100f, 0f);
				blockerAllButEnterRunway.layer = LayerMask.NameToLayer("GUI");
				blockerAllButEnterRunway.name = "Blocker_GUI_Left";
				mActiveBlockers.Add(blockerAllButEnterRunway);
				
				blockerAllButEnterRunway = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(75, 0, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerAllButEnterRunway.transform.localScale += new Vector3(100f, 100f, 0f);
				blockerAllButEnterRunway.layer = LayerMask.NameToLayer("GUI");
				blockerAllButEnterRunway.name = "Blocker_GUI_Right";
				mActiveBlockers.Add(blockerAllButEnterRunway);
				
				blockerAllButEnterRunway = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(4, -105, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerAllButEnterRunway.transform.localScale += new Vector3(212f, 80f, 0f);
				blockerAllButEnterRunway.layer = LayerMask.NameToLayer("GUI");
				blockerAllButEnterRunway.name = "Blocker_GUI_Lower";
				mActiveBlockers.Add(blockerAllButEnterRunway);
				break;	
			#endregion

			case ClickBlocker.GUI_FittingRoomAllbutTabsAndVipStoreButton:
				GameObject blockerTabsAndVIPStore = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(-50f, 75f, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerTabsAndVIPStore.transform.localScale += new Vector3(120f, 40f, 0f);
				blockerTabsAndVIPStore.layer = LayerMask.NameToLayer("GUI");
				blockerTabsAndVIPStore.name = "Blocker_GUI_TabsAndVipButton";
				mActiveBlockers.Add(blockerTabsAndVIPStore);
				
				blockerTabsAndVIPStore = (GameObject)Instantiate(genericBlockerPrefab, 
						new Vector3(165f, -56.7f, -667f), 
						Quaternion.AngleAxis(0, new Vector3(0,0,1))
						);
				blockerTabsAndVIPStore.transform.localScale += new Vector3(150f, 190f, 0f);
				blockerTabsAndVIPStore.layer = LayerMask.NameToLayer("GUI");
				blockerTabsAndVIPStore.name = "Blocker_GUI_UndressAndStyleButtons";
				mActiveBlockers.Add(blockerTabsAndVIPStore);
				
				blockerTabsAndVIPStore = (GameObject)Instantiate(genericBlockerPrefab, 
						new Vector3(142f, 94.6f, -667f), 
						Quaternion.AngleAxis(0, new Vector3(0,0,1))
						);
				blockerTabsAndVIPStore.transform.localScale += new Vector3(36.3f, 12f, 0f);
				blockerTabsAndVIPStore.layer = LayerMask.NameToLayer("GUI");
				blockerTabsAndVIPStore.name = "Blocker_GUI_IxtarexButton";
				mActiveBlockers.Add(blockerTabsAndVIPStore);
				break;
				
			case ClickBlocker.GUI_EDIT_BLOG:
			{
				GameObject blockerNamePanel = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(4, 115, -700), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
					);
				blockerNamePanel.transform.localScale += new Vector3(250f, 50f, 0f);
				blockerNamePanel.layer = LayerMask.NameToLayer("GUI");
				blockerNamePanel.name = "Blocker_GUI_BlogUpper";
				mActiveBlockers.Add(blockerNamePanel);
				
				
				GameObject blockerBlogBottom = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(4, -50, -700), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
					);
				blockerBlogBottom.transform.localScale += new Vector3(250f, 100f, 0f);
				blockerBlogBottom.layer = LayerMask.NameToLayer("GUI");
				blockerBlogBottom.name = "Blocker_GUI_BlogBottom";
				mActiveBlockers.Add(blockerBlogBottom);			
				break;
			}

			case ClickBlocker.RUNWAY_AllButLeaderboard:
				GameObject blockerStartUpper = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(-63, 6, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerStartUpper.transform.localScale += new Vector3(150f, 150f, 0f);
				blockerStartUpper.layer = LayerMask.NameToLayer("GUI");
				blockerStartUpper.name = "Blocker_RUNWAY_1";
				mActiveBlockers.Add(blockerStartUpper);
				
				blockerStartUpper = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(140, 6, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerStartUpper.transform.localScale += new Vector3(50f, 150f, 0f);
				blockerStartUpper.layer = LayerMask.NameToLayer("GUI");
				blockerStartUpper.name = "Blocker_RUNWAY_2";
				mActiveBlockers.Add(blockerStartUpper);
				
				blockerStartUpper = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(76, 59, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerStartUpper.transform.localScale += new Vector3(100f, 80f, 0f);
				blockerStartUpper.layer = LayerMask.NameToLayer("GUI");
				blockerStartUpper.name = "Blocker_RUNWAY_3";
				mActiveBlockers.Add(blockerStartUpper);
				
				blockerStartUpper = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(82, -75, -667f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerStartUpper.transform.localScale += new Vector3(70f, 40f, 0f);
				blockerStartUpper.layer = LayerMask.NameToLayer("GUI");
				blockerStartUpper.name = "Blocker_RUNWAY_4";
				mActiveBlockers.Add(blockerStartUpper);
			break;
			
			case ClickBlocker.LEADERBOARD_AllButFriends:
				GameObject blockerLeftMenu = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(-125, 6, -1600f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerLeftMenu.transform.localScale += new Vector3(140f, 150f, 0f);
				blockerLeftMenu.layer = LayerMask.NameToLayer("GUI");
				blockerLeftMenu.name = "Blocker_LEADERBOARD_1";
				mActiveBlockers.Add(blockerLeftMenu);
				
				blockerLeftMenu = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(118, 6, -1600f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerLeftMenu.transform.localScale += new Vector3(130f, 150f, 0f);
				blockerLeftMenu.layer = LayerMask.NameToLayer("GUI");
				blockerLeftMenu.name = "Blocker_LEADERBOARD_2";
				mActiveBlockers.Add(blockerLeftMenu);
				
				blockerLeftMenu = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(20, 86, -1600f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerLeftMenu.transform.localScale += new Vector3(100, 45, 0f);
				blockerLeftMenu.layer = LayerMask.NameToLayer("GUI");
				blockerLeftMenu.name = "Blocker_LEADERBOARD_3";
				mActiveBlockers.Add(blockerLeftMenu);		
				
				blockerLeftMenu = (GameObject)Instantiate(genericBlockerPrefab, 
					new Vector3(0, -40, -1600f), 
					Quaternion.AngleAxis(0, new Vector3(0,0,1))
				);
				blockerLeftMenu.transform.localScale += new Vector3(70f, 90f, 0f);
				blockerLeftMenu.layer = LayerMask.NameToLayer("GUI");
				blockerLeftMenu.name = "Blocker_LEADERBOARD_4";
				mActiveBlockers.Add(blockerLeftMenu);		
			break;
			
			// Reached only by integer values outside the declared members, since every
			// ClickBlocker member has a case above; nothing is spawned.
			default:
			
			break;
		}
	}

	/// <summary>
	/// Centres one blocker on the screen midpoint as seen by the camera named Main Camera, and
	/// grows its scale by (5, 4, 0). It adds to mActiveBlockers directly, so that list must already
	/// exist when this is called.
	/// </summary>
	private void BlockWholeScreen()
	{
		Camera relCam = GetMainCam();
		// ScreenToWorldPoint at the near clip plane gives the world point under the screen centre;
		// its z is then replaced with 30.
		Vector3 tmpPos = relCam.ScreenToWorldPoint(new Vector3(Screen.width/2, Screen.height/2, relCam.nearClipPlane));
		tmpPos.z = 30;
		GameObject tmpClicker = (GameObject)Instantiate(genericBlockerPrefab, 
				tmpPos, 
				Quaternion.AngleAxis(0, new Vector3(0,0,1))
		);
		tmpClicker.transform.localScale += new Vector3(5f, 4f, 0f);
		mActiveBlockers.Add(tmpClicker);
	}
	//! \brief Remove current click-blockers
	/*!
	*/
	public void RemoveCurrentBlockers() {
		// Destroy is deferred to the end of the frame, so the old blockers can remain for the rest
		// of the current frame even though the list is dropped at once.
		if(mActiveBlockers != null) {
			foreach(GameObject blocker in mActiveBlockers) {
				Destroy(blocker);
			}
			mActiveBlockers = null;
		}
	}
	
	// call this if tutorial needs to go forward but also needs to reload the current scene
	// first call NextTutorialStage(); to increment the state index
	// then follow by calling ExecuteTutorialStage(); after calling LoadingScreen.Load
	public void ExecuteNextTutorialStage() {
		// Advance, then show: with stageIndex at -1 after StartTutorial, this shows stage 0.
		NextTutorialStage();
		ExecuteTutorialStage();
	}
	//! \brief move to the next tutorial stage
	/*!
	*/
	public void NextTutorialStage() {
		// Does nothing when no stages are loaded, so stageIndex stays -1 for None. Otherwise it
		// increments with no upper bound, and ExecuteTutorialStage handles an index past the end.
		if(tutorialStages.Count > 0) {
			stageIndex++;
		}
	}

	/// <summary>
	/// Maps indexOfMethodToRun values to actions; only 0 exists, and other indices do nothing.
	/// Method 0 adds one ring base and records that it did, so Start can take the base back if the
	/// tutorial is left unfinished.
	/// </summary>
	public void RunStageMethod(int indexOfMethod)
	{
		switch(indexOfMethod)
		{
			// add in the ring
			case 0:
				MergeItem.numberOfBases[0] = MergeItem.numberOfBases[0] + 1;
				MergeTutorialRingBaseGiven = true;
				break;
			
			default:
				break;
		}
	}

	//! \brief execute the current tutorial stage
	/*!
	*/
	public void ExecuteTutorialStage() {
		#region remove current assets
		// The previous stage's arrows, popup and blockers are cleared first, so even the
		// completion path leaves no stage visuals behind.
		DestroyArrows();
		
		if(mMessagePopup) {
			Destroy(mMessagePopup);
		}
		RemoveCurrentBlockers();
		#endregion
		
		#region return if there are no more stages else start the next
		// No stages are loaded, for example after StartTutorial(None) or with an unrecognised
		// value, so nothing more happens.
		if(tutorialStages == null || tutorialStages.Count == 0) {
			return;
		}
		
		// An index one past the last stage means the tutorial is finished. Without a PlayerQuests
		// instance this branch is skipped, and the bounds check below returns instead, leaving
		// ActiveTutorial and stageIndex unchanged.
		if (stageIndex >= tutorialStages.Count &&  PlayerQuests.Instance)
		{
	 		// None and the blog tutorial match no case here, so no flag is set for them.
	 		switch(ActiveTutorial) {
			case FeatureTutorialType.TakingPictures:
				PlayerQuests.Instance.UpdateTakeAPicture(); //for photo tut
					break;
	
	 			case FeatureTutorialType.Gambling:
				PlayerQuests.Instance.UpdateLotteryWheelSpun(); //for gambling tutorial
				CasinoTutorialCompleted = true;
					break;
	
	 			case FeatureTutorialType.MergingItems:
				PlayerQuests.Instance.UpdateItemsMerged(); //for Merging Items
				MergeItemsTutorialCompleted = true;
				break;
	
			case FeatureTutorialType.FashionWeek:
				Camera camera = Camera.main;
				PanCamera fashionWeekPan = null;
				if (camera) 
					fashionWeekPan = camera.GetComponentInChildren<PanCamera>();
				if (fashionWeekPan) 
					fashionWeekPan.enabled = true;
				
				FashionWeekTutorialCompleted = true;
				// Moves the two price labels horizontally to x 24 and x 36, keeping their y and z.
				ShopGUIController.Instance.txtPrice.transform.localPosition = new Vector3(24f, ShopGUIController.Instance.txtPrice.transform.localPosition.y, ShopGUIController.Instance.txtPrice.transform.localPosition.z);
				TryOnPopUp.Instance.txtPrice.transform.localPosition = new Vector3(36f, TryOnPopUp.Instance.txtPrice.transform.localPosition.y, TryOnPopUp.Instance.txtPrice.transform.localPosition.z);
				break;
				
			case FeatureTutorialType.FashionWeekRunaway:
				FashionWeekRunawayTutorialCompleted = true;
				break;
			case FeatureTutorialType.SocialNPC:
				SocialNPCTutorialCompleted = true;
				break;
				
			case FeatureTutorialType.FriendsLeaderboard:
				FriendsLeaderboardTutorialCompleted = true;
				break;
			}
	
			// The stage list itself is kept, so setting -1 lets NextTutorialStage start the same
			// list from stage 0 again.
			ActiveTutorial = FeatureTutorialType.None;
			stageIndex = -1;
			if(tutorialCamera != null)
			DestroyTutorialCamera();
	
			return;
		}
		
		// Panning is switched on here and later set to the stage's enablePanning. If the stage
		// lookup below returns early, panning stays on.
		Camera c = Camera.main;
		PanCamera pan = null;
		if(c)
			pan = c.GetComponentInChildren<PanCamera>();
		if(pan)
			pan.enabled = true;
		#endregion
		
		#region load blockers
		// Guards the stage lookups below against -1 and against an index past the end.
		if(tutorialStages == null || tutorialStages.Count == 0 || stageIndex < 0 || stageIndex >= tutorialStages.Count) {
			return;
		}
		ApplyBlockers(tutorialStages[stageIndex].whatToBlock);
		#endregion
		
		#region load arrow
		if(tutorialStages[stageIndex].arrowActive) {
			if(mArrows == null) {
				mArrows = new List<GameObject>();
			}
			
			// arrows is non-null whenever arrowActive is true, because only SetArrow raises the
			// flag and it creates the list first.
			foreach(TutorialArrow arrow in tutorialStages[stageIndex].arrows) {
				GameObject newarrow = Instantiate(arrowPrefab) as GameObject;
				if(newarrow) {
					newarrow.transform.position = arrow.arrowPos;
					newarrow.transform.rotation = arrow.arrowAngle;
					newarrow.transform.localScale = arrow.arrowScale;
					SineMovement smt = newarrow.GetComponent<SineMovement>();
					if(smt) {
						smt.movement = arrow.arrowSineMovement;
					}
					newarrow.layer = LayerMask.NameToLayer(arrow.arrowLayer);
					mArrows.Add(newarrow);
				}
			}
		}
		#endregion
		
		#region load messages
		if(tutorialStages[stageIndex].dialogueActive) {
			// Both checks are needed: dialogueActive means SetDialogue was called, and a NoPopup
			// type passed to it still suppresses the popup.
			if(tutorialStages[stageIndex].includesOKButton != MessagePopupType.NoPopup) {
				mMessagePopup = Instantiate(messagePopupPrefab) as GameObject;
				if(mMessagePopup) {
					mMessagePopup.transform.position = tutorialStages[stageIndex].popupPosition;
					TutorialMessage tm = mMessagePopup.GetComponent<TutorialMessage>();
					tm.txtMessage.Text = tutorialStages[stageIndex].popupText;
					// OKButtonDisabled hides the button and its children; OKButtonEnabled keeps
					// the prefab's button.
					if(tutorialStages[stageIndex].includesOKButton == MessagePopupType.OKButtonDisabled) {
						tm.btnOkay.SetActiveRecursively(false);
					}
				}
			}
		}
		#endregion
		
		#region other settings
		#region camera panning
		if(pan)
			pan.enabled = tutorialStages[stageIndex].enablePanning;
		#endregion
		
		#region camera
		// Moves Camera.main itself, fetched above, by local position.
		if(tutorialStages[stageIndex].repositionCamera) {
			c.transform.localPosition = tutorialStages[stageIndex].cameraPos;
			c.orthographicSize = tutorialStages[stageIndex].cameraOrthSize;
		}

		//	Spawn the tutorial camera when necessary:
		if(tutorialStages[stageIndex].enableTutorialCamera && tutorialCamera == null)
		{
			// The camera is kept across consecutive stages that want it: it is spawned only when
			// none exists and destroyed only when a stage does not ask for it.
			SpawnTutorialCamera();
		}
		else if(!tutorialStages[stageIndex].enableTutorialCamera && tutorialCamera != null)
		{
			DestroyTutorialCamera();
		}
		#endregion
		
		#region player
		if(tutorialStages[stageIndex].repositionPlayer) {
			if(Player.Instance) {
				Player.Instance.transform.position = tutorialStages[stageIndex].playerPos;
			}
		}
		
		#region stage method
		// The stage method runs last, after blockers, arrows, popup, camera and player have been
		// set up.
		if(tutorialStages[stageIndex].indexOfMethodToRun > -1)
		{
			RunStageMethod(tutorialStages[stageIndex].indexOfMethodToRun);
		}
		#endregion
		#endregion
		
		#endregion
	}
	
	//! \brief remove all assets from current stage
	/*!
	*/
	public void ClearTutorialElements() {
		// Removes arrows, blockers and the popup and turns panning back on. It leaves stageIndex,
		// ActiveTutorial and the stage list as they are.
		DestroyArrows();
		RemoveCurrentBlockers();
		if(mMessagePopup) {
				DestroyImmediate(mMessagePopup);//prevent not fading out if we leavescene
		}
		#region camera
		Camera camera = Camera.main;
		PanCamera pan = null;
		if (camera)
			pan = camera.GetComponentInChildren<PanCamera>();
		if(pan)
			pan.enabled = true;
		#endregion	
		
	}
	
	//! \brief destroy current instance of arrow
	/*!
	*/
	public void DestroyArrows() {
		// Uses DestroyImmediate, so the old arrows are gone before the next stage's arrows are
		// spawned within the same call.
		if(mArrows != null) {
			foreach(GameObject arrow in mArrows) {
				DestroyImmediate(arrow);
			}
			mArrows = null;
		}
	}
	
	//! \brief start specified tutorial
	/*!
	    \param newTutorial the tutorial to start
	*/
	public void StartTutorial(FeatureTutorialType newTutorial) {
		// Only loads stage data and flags. Nothing is shown until a following
		// ExecuteNextTutorialStage, called directly or from the scene-ready callback after a load.
		tutorialStages.Clear();
		stageIndex = -1;
		#region load sequence stage data
		tutorialStages = new List<UpdateTutorialStage>();
	
	    stageIndex = -1;
		switch(newTutorial) {
		case FeatureTutorialType.Gambling:
			UpdateStagesDataGambling();
			// Starting either reward-giving tutorial clears its reward flags, so Start's
			// reconciliation acts only on rewards given during the latest attempt.
			firstGamblingTutorialPrizeWon = false;
			ActiveTutorial				= newTutorial;
			break;
		case FeatureTutorialType.MergingItems:
			UpdateStagesDataMergingItems();
			MergeTutorialRingBaseGiven	= false;
			MergeTutorialBuffGiven		= false;
			ActiveTutorial				= newTutorial;
			break;
		case FeatureTutorialType.TakingPictures:
			UpdateStagesDataTakingPictures();
			ActiveTutorial				= newTutorial;
			break;
		case FeatureTutorialType.FashionWeek:
			UpdateStagesDataFashionWeek();
			ActiveTutorial				= newTutorial;
			break;
		case FeatureTutorialType.FashionWeekRunaway:
			UpdateStagesDataFashionWeekRunaway();
			ActiveTutorial				= newTutorial;
			break;
		case FeatureTutorialType.SocialNPC:
			UpdateStagesDataSocialNPC();
			ActiveTutorial				= newTutorial;
			break;
		case FeatureTutorialType.FriendsLeaderboard:
			UpdateStagesDataFriendsLeaderboard();
			ActiveTutorial				= newTutorial;
			break;
			
		case FeatureTutorialType.CarlaGossiBlogTutorial:
			UpdateStagesCarlaGossiBlog();
			ActiveTutorial				= newTutorial;
			break;
			
		case FeatureTutorialType.None:
			ActiveTutorial				= newTutorial;
			break;
			
		// Reached by _invalid or any undeclared value. It logs an error, and with no stages
		// loaded, later advance and execute calls do nothing.
		default:
			Debug.LogError("Unrecognized tutorial sequence; setting to no tutorial.");
			ActiveTutorial				= FeatureTutorialType.None;
			break;
		}
		#endregion
	}
	//! \brief Spawn a tutorial camera with an orthographic view that neatly frames the whole player and the buttons on the right.
	//! Uses UIMouse and a MouseClickEmulator to emulate touches at places where the Main Camera's eye would be (and beyond),
	//! allowing any button click to be forwarded to the Main Camera's eye.
	/*!
	*/
	public void SpawnTutorialCamera()
	{
		// Builds the camera in code: orthographic size 110 at (-1305, 0, -1079.75), clear flags
		// Nothing so it draws over the image already rendered, and depth 9 so it renders after
		// cameras with a lower depth.
		tutorialCamera = new GameObject("Tutorial Camera");
		tutorialCamera.transform.position = new Vector3(-1305, 0, -1079.75f);
		tutorialCamera.AddComponent<Camera>();
		tutorialCamera.camera.clearFlags = CameraClearFlags.Nothing;
		tutorialCamera.camera.orthographic = true;
		tutorialCamera.camera.orthographicSize = 110;
		tutorialCamera.camera.depth = 9;
		tutorialCamera.AddComponent<UIMouse>();
		tutorialCamera.AddComponent<MouseClickEmulator>();
	}
	//! \brief Destroy the inserted tutorial camera
	/*!
	*/
	public void DestroyTutorialCamera()
	{
		// DestroyImmediate removes the camera within the call, and nulling the field lets the next
		// stage that asks for a camera spawn a new one.
		DestroyImmediate(tutorialCamera);
		tutorialCamera = null;
	}
	//! \brief Proceed to next tutorial stage from popup
	/*!
	*/
	public void TutorialPopupButtonClicked() {
		// Same as ExecuteNextTutorialStage: advances and shows the next stage, or completes the
		// tutorial after the last one.
		ExecuteNextTutorialStage();
	}
	
	//! \brief Proceed to the selected task
	/*!
	    \param taskType Specific task selected from Quest Board
	*/
	public void GoNowClicked(Task.TaskType taskType) {
		// Handles three task types. Any other type only resets mAlternateStartIndex.
		if(taskType == Task.TaskType.SpinLotteryWheel) {
			StartTutorial(FeatureTutorialType.Gambling);
			
			#region special case if this tutorial is being called from Party Scene
			if(mAlternateStartIndex > -1) 
			{
				// Example: with mAlternateStartIndex at 1, stageIndex becomes 1, and the callback
				// after Casino loads shows stage 2, Given 5 Diamonds, skipping the lifestyle and
				// casino prompts.
				stageIndex = mAlternateStartIndex;
				LoadingScreen.Load("Casino", new ExecuteNextTutorialStageAfterLoadingScene());
			}
			else
			{
				ExecuteNextTutorialStage();
			}
			#endregion
		}
		else if(taskType == Task.TaskType.TakeAPicture) {
			StartTutorial(FeatureTutorialType.TakingPictures);

			// Already in Closet: stageIndex 0 makes the next execute show Tap dress up menu and
			// skip Go to appartment. Elsewhere, LatinQuarter is loaded first unless it is already
			// the current level.
			if(LoadingScreen.currentLevel == "Closet")
			{
				stageIndex = 0;
				ExecuteNextTutorialStage();
			}
			else if(LoadingScreen.currentLevel != "LatinQuarter") {
				LoadingScreen.Load("LatinQuarter", new ExecuteNextTutorialStageAfterLoadingScene());
			}
			else {
				ExecuteNextTutorialStage();
			}
		}
		else if(taskType == Task.TaskType.MergeItems) {			
			StartTutorial(FeatureTutorialType.MergingItems);
			
			// Closet is loaded first unless it is already the current level; in either case stage
			// 0 is shown after the advance.
			if(LoadingScreen.currentLevel != "Closet") {
				LoadingScreen.Load("Closet", new ExecuteNextTutorialStageAfterLoadingScene());
			}
			else {
				ExecuteNextTutorialStage();
			}
		}


		// Cleared on every call, including calls for other task types, so a stored alternate start
		// is used at most once.
		mAlternateStartIndex = -1;
	}

	/// <summary>
	/// Each recognised quest id starts its own tutorial: 73 FashionWeek, 74 FashionWeekRunaway
	/// unless it is completed, 6 the blog tutorial, 75 SocialNPC, and 76 FriendsLeaderboard when an
	/// EventListingsController exists. Any other id does nothing.
	/// </summary>
	public void GoNowClicked(int questID)
	{
		if (questID == 73)
		{
			StartTutorial(FeatureTutorialType.FashionWeek);
		
			if(FashionWeekTutorialStartsOnClickOnBanner)
			{
				// Advances to 0 now, so the scene-ready callback shows stage 1, Klick on rack.
				NextTutorialStage();
				LoadingScreen.Load("INT_FASHION_WEEK", new ExecuteNextTutorialStageAfterLoadingScene());
				return;
			}
		
			if(LoadingScreen.currentLevel != "LatinQuarter")
			{
				LoadingScreen.Load("LatinQuarter", new ExecuteNextTutorialStageAfterLoadingScene());
				return;//otherwise first two tutorial messages overlap
			}
		
			ExecuteNextTutorialStage();
		}
	
		// Does nothing once FashionWeekRunawayTutorialCompleted is true, so the runway tutorial
		// runs only until it has been completed.
		if(questID == 74 && !Instance.FashionWeekRunawayTutorialCompleted)
		{
				StartTutorial(FeatureTutorialType.FashionWeekRunaway);
			
				if(LoadingScreen.currentLevel != "Closet")
				{
					LoadingScreen.Load("Closet", new ExecuteNextTutorialStageAfterLoadingScene());
					return;
				}
				
				ExecuteNextTutorialStage();
		}
		#region Carla Gossi tutorial
		if(6 == questID)
		{
			StartTutorial(FeatureTutorialType.CarlaGossiBlogTutorial);
			BlogUIController.blogType = BlogUIController.BlogType.Player; // carla blogging
			LoadingScreen.Load("BlogUI", new ExecuteNextTutorialStageAfterLoadingScene());
			return;
		}
		#endregion
		
		if (75 == questID)
		{
			StartTutorial(FeatureTutorialType.SocialNPC);
			// Unlike the other cases, this loads LatinQuarter even when it is already the current
			// level.
			LoadingScreen.Load("LatinQuarter", new ExecuteNextTutorialStageAfterLoadingScene());
			return;
		}
		
		if (76 == questID && EventListingsController.Instance)
		{
		    // Shows the runway listing before starting, then executes stage 0 at once without a
		    // scene load.
		    EventListingsController.Instance.DisplayRunway();
			StartTutorial(FeatureTutorialType.FriendsLeaderboard);
			Instance.ExecuteNextTutorialStage();
		}
	}
	
	//! \brief Proceed to the selected task
	//! Show a warning popup that leaving the event will be counted as a fail
	/*!
	    \param taskType Specific task selected from Quest Board
	*/
	public void GoNowClickedDuringEvent(Task.TaskType taskType) {
		// Nothing starts yet. The task is stored, and the warning popup receives this component
		// and the name OnClickLeave, which is that private method's only reference in this class.
		PlaySound(leaveWarningSound);
		GotoTask					= taskType;
		WarningPopUp.Show(LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_LEAVING_PARTY"), LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_TITLE"), LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_LEAVING_PARTY_OK"), LocalizationText.GetText("LIFESTYLE_EVENT_WARNING_LEAVING_PARTY_CANCEL"), null, MessageBox.IconType.None, false, this, "OnClickLeave",null,null,null, -1, UIButtonColor.ColorType.Red, UIButtonColor.ColorType.Green, UIButtonColor.ColorType.Purple, 0, Consumable.CostType.Diamonds, null, false, true, false, null, "sfx_menu_back", null);
	}
	//! \brief End the current event and proceed to the selected task
	/*!
	*/
	private void OnClickLeave() {
		// Ends the event, records wasEventTerminated for saving, and replays the stored task
		// through GoNowClicked. Without an EventsManager instance it does nothing, and GotoTask
		// stays set.
		if(EventsManager.Instance) 
		{
			EventsManager.Instance.EndEvent(true);
			wasEventTerminated = true;
			this.GoNowClicked(GotoTask);
		}
	}
	
	//! \brief Play the specified sound using global audio listener
	/*!
	*/
	private void PlaySound(string sound) {
		// Skips the sound when no GlobalAudioListener exists; the volume is fixed at 1.
		if(GlobalAudioListener.instance != null) 
		{
			GlobalAudioListener.instance.Play(sound, 1f);
		}
	}

	/// <summary>
	/// The Profile argument is not used; values go through Profile.Instance. bool.ToString gives
	/// True or False, which GetBooleanFromProfile parses back.
	/// </summary>
	private void Save(Profile pro)
	{
		Profile.Instance.Set("CasinoTutorialCompleted", CasinoTutorialCompleted.ToString());
		Profile.Instance.Set("firstGamblingTutorialPrizeWon", firstGamblingTutorialPrizeWon.ToString());
		Profile.Instance.Set("MergeItemsTutorialCompleted", MergeItemsTutorialCompleted.ToString());
		Profile.Instance.Set("MergeTutorialRingBaseGiven", MergeTutorialRingBaseGiven.ToString());
		Profile.Instance.Set("MergeTutorialBuffGiven", MergeTutorialBuffGiven.ToString());
		Profile.Instance.Set("wasEventTerminated", wasEventTerminated.ToString());
		
		Profile.Instance.Set("FashionWeekTutorialCompleated", FashionWeekTutorialCompleted.ToString());
		Profile.Instance.Set("FashionWeekRunawayTutorialCompleated", FashionWeekRunawayTutorialCompleted.ToString());
		Profile.Instance.Set("SocialNPCTutorialCompleted", SocialNPCTutorialCompleted.ToString());
		Profile.Instance.Set("FriendsLeaderboardTutorialCompleted", FriendsLeaderboardTutorialCompleted.ToString());
		
	}

	/// <summary>
	/// Keeps the loaded stage list, so a later NextTutorialStage would start it again from stage 0
	/// while ActiveTutorial stays None.
	/// </summary>
	public void ResetTutorial()
	{
		ActiveTutorial = FeatureTutorialType.None;
		stageIndex = -1;
		mAlternateStartIndex = -1;
		ClearTutorialElements();
	}

	/// <summary>
	/// Shows a popup outside the stage data. Unlike ExecuteTutorialStage, it also shows one for
	/// NoPopup, and the next ExecuteTutorialStage or HideMessagePopup removes it.
	/// </summary>
	public void ShowMessagePopup(string msg, Vector3 msgPos, MessagePopupType msgType)
	{
		if(mMessagePopup) 
		{
			DestroyImmediate(mMessagePopup);
		}
	
		mMessagePopup = Instantiate(messagePopupPrefab) as GameObject;
		if(mMessagePopup) 
		{
			mMessagePopup.transform.position		= msgPos;
			TutorialMessage tm						= mMessagePopup.GetComponent<TutorialMessage>();
			tm.txtMessage.Text						= msg;
			if(msgType == MessagePopupType.OKButtonDisabled) 
			{
					tm.btnOkay.SetActiveRecursively(false);
			}
		}
	}

	/// <summary>
	/// DestroyImmediate removes the popup within the call, after which the field compares as null
	/// through Unity's object equality.
	/// </summary>
	public void HideMessagePopup()
	{
		if(mMessagePopup) 
		{
			DestroyImmediate(mMessagePopup);//prevent not fading out if we leavescene
		}

	}
	
	//! \brief Called when a scene is initialized through the loading screen, triggers the next tutorial stage
	/*!
	*/
	public class ExecuteNextTutorialStageAfterLoadingScene : LoadingScreen.SceneSetup {
		/// <summary>
		/// Runs once the loaded scene is ready and advances the tutorial, so callers set stageIndex
		/// to one less than the stage they want shown before starting the load.
		/// </summary>
		public override void OnSceneReady(string sceneName)
		{
			if (TutorialManager.Instance != null) 
			{
				TutorialManager.Instance.ExecuteNextTutorialStage();
			}
		}
	}
}
