/*
 * Runs two turn-based minigames between the player and one NPC: a style battle and a flirting
 * round. BeginMiniGame starts a match, or BeginMiniGamePartTwo does so directly on a rematch. The
 * setup teleports both characters to the environment's battle background, moves and zooms the
 * camera, and fills the two MiniGameInfo slots. Update then steps BattleMiniGame or
 * FlirtingMiniGame once per frame as a state machine, while BattleMove, FlirtingMove and WalkAway
 * take the player's input and switch to Animating until the UI reports its animations are done.
 * MiniGameResults picks the winner and shows the results screen, and EndMiniGame restores the
 * world, grants battle rewards, logs analytics events and fires the optional result callback.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using JSONSharp.Collections;
using JSONSharp.Values;


[AddComponentMenu("Game/Style Battle")]
public class StyleBattle : MonoBehaviour
{
	/// <summary>
	/// Turn states for the battle; None means no battle is running, and Results is handled again on
	/// every frame after the match ends until EndMiniGame sets None.
	/// </summary>
	public enum BattleGameState
	{
		PlayerTurn,
		OpponentTurn,
		Animating,
		DownTimeBeforeResults,
		Results,
		None
	}

	/// <summary>
	/// Same shape as BattleGameState but tracked separately for flirting; BeginMiniGamePartTwo and
	/// EndMiniGame set both state fields together.
	/// </summary>
	public enum FlirtingGameState
	{
		PlayerTurn,
		OpponentTurn,
		Animating,
		DownTimeBeforeResults,
		Results,
		None
	}
	
	private enum MiniGameState
	{
		MiniGame,
		None
	}
	
	/// <summary>
	/// In BattleMove, WalkAway and AutoWin end the battle at once and FashionTip changes no health;
	/// None in mMoveToPurchase means no purchase is pending.
	/// </summary>
	public enum BattleMoveType
	{
		StylePose,
		NastyGossip,
		BadHairDay,
		FashionTip,
		BoyfriendMotivation,
		WalkAway,
		AutoWin,
		None
	}
	
	/// <summary>
	/// The integer values 0 and 1 index mBattlers and are cast with (int) throughout, so Player
	/// must stay first and Opponent second.
	/// </summary>
	public enum BattlerType
	{
		Player,
		Opponent
	}
	
	public enum MiniGameType
	{
		Battle,
		Flirting,
		None
	}
	
	/// <summary>
	/// Receives true when the player won; stored by BeginMiniGameWithResultCallback and invoked by
	/// EndMiniGame only when no rematch is requested.
	/// </summary>
	public delegate void OnBattleEnded(bool didPlayerWin);
	
	// singleton
	private static StyleBattle mInstance = null;
	/// <summary>
	/// Set by the first instance whose Start runs and cleared by that instance's OnDestroy, so it
	/// reads null before any Start.
	/// </summary>
	public static StyleBattle Instance
	{
		get { return mInstance; }
	}
	
	private OnBattleEnded mOnBattleEnded;
	
	public MiniGameType currentMiniGameType
	{
		get { return mCurrentMiniGameType; }
	}
	
	/// <summary>
	/// When set, Start prepares the battle UI right away instead of waiting for
	/// BeginMiniGamePartTwo.
	/// </summary>
	public bool debugMode = false;
	public bool tutorialMode = false;
	public bool tutorialFlirting = false;
	/// <summary>
	/// Set in EndMiniGame after any won battle and read by OnApplicationQuit to take the tutorial
	/// battle rewards back.
	/// </summary>
	private bool mTutorialBattleFinished = false;
	public GameObject battleTutorial;
	
	/// <summary>
	/// Idle animation names applied to each character every idle frame; SetRandomBattleIdles and
	/// ResetMiniGameIdles change them.
	/// </summary>
	private string mCurrentPlayerIdleAnimation = CharacterAnimation.Common.Idle.ToString();
	private string mCurrentOpponentIdleAnimation = CharacterAnimation.Common.Idle.ToString(); 
	
	public AudioClip battleBGM;
	public AudioClip flirtBGM;

	/// <summary>
	/// Sound names handed to GlobalAudioListener through PlayMiniGameSound, which skips a null
	/// entry.
	/// </summary>
	public string badHairDaySoundString;
	public string stylePoseSoundString;
	public string nastyGossipSoundString;
	public string motivationSoundString;
	public string fashionTipSoundString;
	public string takeHitSoundString;
	/// <summary>
	/// One entry is picked at random on each flirting move, so the list needs at least one entry.
	/// </summary>
	public List<string> girlFlirtingSoundsString;
	
	/// <summary>
	/// Reaction sounds picked in FlirtingMiniGame by the attraction a topic earned: perfect for
	/// insider info, then 15 or more, 10 or more, and the rest.
	/// </summary>
	public string guyPerfectString;
	public string guyGreatString;
	public string guyAlrightString;
	public string guyPoorString;
	
	public string battleBGMString;
	public string battleVictoryString;
	public string battleVictoryCelebrityString;
	public string battleLoseString;
	public string flirtBGMString;
	public string flirtVictoryString;
	public string flirtLoseString;
	
	public string loadHUDTabString;

	/// <summary>
	/// Plays battleBGM or flirtBGM on loop during a minigame; PlayBGM leaves it alone while it is
	/// already playing.
	/// </summary>
	public AudioSource sourceBGM;

	/// <summary>
	/// Orthographic camera sizes set in BeginMiniGamePartTwo; the previous size is kept in
	/// mPrevZoom and put back in EndMiniGame.
	/// </summary>
	public float battleCameraSize = 0.82f;
	public float flirtCameraSize = 0.82f;
	
	/// <summary>
	/// Added to the background position to get the fight spot in TeleportPlayers, then subtracted
	/// from the characters' midpoint to place the camera; Start swaps in the iPhone value on those
	/// devices.
	/// </summary>
	public Vector3 battleHeightOffset;
	public Vector3 battleHeightOffsetIPhone;
	
	/// <summary>
	/// The start time is taken in BeginMiniGamePartTwo; elapsed whole seconds are computed at
	/// EndMiniGame and when insider info is bought, for analytics.
	/// </summary>
	private DateTime mTimeBattleStarted;
	private DateTime mTimeBattleEnded;
	private int mTimeSpentInSeconds;
	private int mConfidenceSpent;
	/// <summary>
	/// Counts player moves in a battle, including taps that only open the purchase prompt, and is
	/// reset to zero at the end of EndMiniGame.
	/// </summary>
	private int mNumPosesUsed;
	
	/// <summary>
	/// Whether each character's last idle came from the random pick; SetRandomBattleIdles flips
	/// these on every call.
	/// </summary>
	private bool mLastPlayerIdleWasSpecialIdle;
	private bool mLastOpponentIdleWasSpecialIdle;
	
	
	private MiniGameType mCurrentMiniGameType = MiniGameType.None;
	
	private BattleGameState mCurrentBattleState = BattleGameState.None;
	/// <summary>
	/// Holds the state the previous frame started in, so the Results branch can tell its first
	/// frame (value differs from Results) and play the victory sequence and sound only once.
	/// </summary>
	private BattleGameState mLastUpdatedBattleState = BattleGameState.None;
	
	private FlirtingGameState mCurrentFlirtingState = FlirtingGameState.None;
	private FlirtingGameState mLastUpdatedFlirtingState = FlirtingGameState.None;
	
	/// <summary>
	/// Set by each move; in the Animating state it decides whose turn follows and, in flirting,
	/// whether the end check runs.
	/// </summary>
	private BattlerType mLastMoved;
	
	// 2 minigame characters only, player & npc
	private MiniGameInfo[] mBattlers;
	
	// Damage variation (random -x to x)
	private float mRandomDamage = 2.5f;
	
	// Cached npc script
	private GameObject mCurrentNPC;
	
	// List to hold parameters for each npc that is temporarily moved away
	private List<NPCBackupPosition> backupPositions;
	
	// debug NPC attack stuff
	private float mOpponentThinkingTimeValue = 0.0f;
	/// <summary>
	/// The opponent acts on the first frame its accumulated thinking time exceeds this many
	/// seconds.
	/// </summary>
	private float mOpponentThinkingTimeDuration = 0.5f;
	
	private Vector3 cameraPrevPosition;
	private Vector3 playerPrevPosition;
	private Vector3 opponentPrevPosition;
	/// <summary>
	/// Accumulates seconds in DownTimeBeforeResults; results open once it passes
	/// mBattleEndWaitDuration, then it is reset to 0.
	/// </summary>
	private float mBattleEndWait = 0.0f;
	private float mBattleEndWaitDuration = 1.0f; // seconds before showing results screen
	/// <summary>
	/// Camera target and fight spots computed during setup; mFightPos is also the source of the z
	/// value given to both characters.
	/// </summary>
	private Vector3 mCameraPosTo = Vector3.zero;
	private Vector3 mFightPos = Vector3.zero;	// Player position
	private Vector3 mNpcFightPos = Vector3.zero; // position
	
	/// <summary>
	/// Orthographic size before the minigame, restored in EndMiniGame.
	/// </summary>
	private float mPrevZoom;
	
	/// <summary>
	/// Cached camera pan component; disabled every frame during a minigame and re-enabled and reset
	/// in EndMiniGame.
	/// </summary>
	private PanCamera mPanCam = null;

	
	
	/// <summary>
	/// Decided in MiniGameResults and read by the Results states, EndMiniGame and the result
	/// callback.
	/// </summary>
	private bool mDidPlayerWin;

	/// <summary>
	/// Static reward amounts shown on the results screen, granted in EndMiniGame for a won battle,
	/// and subtracted again by OnApplicationQuit in the tutorial case.
	/// </summary>
	public static int xpReward = 15;
	public static int cashReward = 7;
	public static int diamondReward = 1;
	
	/// <summary>
	/// Amounts the PlayerStats add calls returned, reported in the battle-completed analytics
	/// event.
	/// </summary>
	private int mActualXPReward;
	private int mActualCashReward;
	private int mActualDiamondReward;
	
	/// <summary>
	/// Set by WalkAway and cleared at setup; EndMiniGame uses it to log an interrupt event instead
	/// of a completion.
	/// </summary>
	private bool mWalkedAway;
	
	/// <summary>
	/// Price, pending move and currency for the purchase prompt; BattleMove sets the move,
	/// BuyBattleMove fills price and currency, and BoughtMoveToUseImmediately spends them.
	/// </summary>
	private int mCostOfPurchase = 0;
	
	private BattleMoveType mMoveToPurchase = BattleMoveType.None;
	private Consumable.CostType mCostTypeOfPurchase = Consumable.CostType.Coins;
	
	/// <summary>
	/// Only reported as a value in the Flirt analytics event.
	/// </summary>
	public int styleBattleFlirtingCost = 30;
	/// <summary>
	/// Distance between the two fighters; each is placed half of it (0.512 with the default) to
	/// either side of the fight spot.
	/// </summary>
	public float battleDistanceBetweenCharacters = 1.024f;
	
	
	// Flirting
	private BFManager.JobCategory mCurrentFlirtTopic;
	
	/// <summary>
	/// Attraction points indexed by [player topic, NPC topic], filled by SetupTopics; both indices
	/// come from JobCategory casts and must fall within 0 to 7.
	/// </summary>
	private int[,] topicEffectiveness;
	
	/// <summary>
	/// Set by each FlirtingMove; when true, the topic result and attraction are both forced to 30.
	/// </summary>
	private bool mUsedInsiderInfo;
	
	/// <summary>
	/// One-shot flag: the next flirting Update disables the extra buttons and starts the flirting
	/// tutorial, then clears it.
	/// </summary>
	private bool mShowFlirtingTutorial;
	
	/// <summary>
	/// Set when a flirt win replaces an existing boyfriend; passed to the boyfriend popups in
	/// EndMiniGame.
	/// </summary>
	private bool mReplacedBoyfriend;
	
	/// <summary>
	/// Confidence the player loses in the current flirting round, at least 1.
	/// </summary>
	private int mConfidenceDamage;
	
	/// <summary>
	/// Analytics action code: 0 to 3 for battle moves, 4 to 11 for flirting topics, -1 for none.
	/// </summary>
	private int mActionIndex = -1;
	
	/// <summary>
	/// Analytics location code: 0 for battle moves and 1 for flirting moves.
	/// </summary>
	private int mLocationIndex = -1;
	
	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	void OnDestroy()
	{
		// Only the registered instance clears the singleton, so destroying a duplicate leaves the
		// active one in place.
		if ( mInstance == this )
		{
			mInstance = null;
		}
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		// A later instance never replaces an existing one, so the first Start wins.
		if ( mInstance == null ) mInstance = this;
		
		// The offset is swapped once here, before any setup reads it.
		if ( Tools.IsIPhoneDevice() ) battleHeightOffset = battleHeightOffsetIPhone;
		
		// The table must exist before SetupTopics writes into it.
		topicEffectiveness = new int[8,8];
		
		// setup topic effectiveness
		SetupTopics();
		
		
		// Two fresh slots, reused and overwritten by PrepareCharacters at every match start.
		mBattlers = new MiniGameInfo[2];
		mBattlers[0] = new MiniGameInfo();
		mBattlers[1] = new MiniGameInfo();
		
		backupPositions = new List<NPCBackupPosition>();
		
		if ( debugMode )
		{
			StyleBattleUIController.Instance.PrepareMiniGameUI( MiniGameType.Battle );
		}
		
		// fix the "stuck camera" issue that happens when the game gets left mid-battle and returned
		Camera cam = Camera.main;
		// Without a main camera the pan component stays null here, and Update keeps retrying the
		// lookup each frame.
		if ( cam )
		{
			mPanCam = cam.GetComponentInChildren<PanCamera>();
		}
	}
	
	
	/// <summary>
	/// Takes back the battle rewards only when quitting outside a minigame, still on the Battle
	/// tutorial stage, after a battle win has been granted; the static reward amounts are
	/// subtracted, not the amounts actually added.
	/// </summary>
	void OnApplicationQuit()
	{
		// if we quit the game after winning the tutorial style battle - take back the rewards that battle granted
		if ( mCurrentMiniGameType == MiniGameType.None && PlayerStats.Instance && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Battle && mTutorialBattleFinished )
		{
			PlayerStats.Instance.AddCoins( -StyleBattle.cashReward );
			PlayerStats.Instance.AddExperience( -StyleBattle.xpReward );
			PlayerStats.Instance.AddDiamonds( -StyleBattle.diamondReward );
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		// Nothing runs while the type is None; after either minigame branch, music reported as
		// playing by MusicControllerWrapper (with music on) makes StopBGM stop the local source.
		switch ( mCurrentMiniGameType )
		{
			case MiniGameType.Battle:
				// The pan component is disabled on every frame of a battle so nothing can
				// re-enable camera panning mid-match.
				if ( mPanCam )
				{
					mPanCam.enabled = false;
				}
				else
				{
					Camera cam = Camera.main;
					if ( cam )
					{
						mPanCam = cam.GetComponentInChildren<PanCamera>();
					}
				}
				
				// Try to play source BGM - might be globalLoop if we're not in city
				if ( MusicControllerWrapper.GetPlaybackState() != MusicControllerWrapper.PlaybackState.Playing && Settings.GetOption(Settings.Options.MusicOn) && mCurrentBattleState != BattleGameState.Results && mCurrentBattleState != BattleGameState.None ) PlayBGM( battleBGM );
				else if ( sourceBGM && !PauseMenu.mPaused && !sourceBGM.isPlaying ) PlayBGM( battleBGM );

				// PlayBGM above can be reached on many frames but returns early when music is off
				// or the source is already playing, so the clip starts only when it has stopped.
				BattleMiniGame();
			break;
			
			case MiniGameType.Flirting:
				StyleBattleUIController ui = StyleBattleUIController.Instance;
				
				if ( mPanCam )
				{
					mPanCam.enabled = false;
				}
				else
				{
					Camera cam = Camera.main;
					if ( cam )
					{
						mPanCam = cam.GetComponentInChildren<PanCamera>();
					}
				}
				
				// Runs once, since the flag is cleared below; the flag is set only by
				// TutorialFlirtingMiniGame.
				if ( mShowFlirtingTutorial && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Flirting && StyleBattleUIController.Instance )
				{
					ui.DisableButton( ui.musicButton );
					ui.DisableButton( ui.foodButton );
					
					ui.DisableButton( ui.exitButtonRoot );
					
					ui.DisableButton( ui.fashionButton );
					ui.DisableButton( ui.insiderInfoButton );
					
					TutorialUIController.Instance.StartFlirtingTutorial();
					
					// Topic buttons are reshuffled after the tutorial disables the others.
					ui.RandomizeFlirtButtons();
					
					mShowFlirtingTutorial = false;
				}
				
				// Unlike the battle branch, flirting music restarts when the wrapper reports
				// Paused or Stopped, and only before results.
				if ( ( MusicControllerWrapper.GetPlaybackState() == MusicControllerWrapper.PlaybackState.Paused || MusicControllerWrapper.GetPlaybackState() == MusicControllerWrapper.PlaybackState.Stopped )
					&& Settings.GetOption(Settings.Options.MusicOn) && mCurrentFlirtingState != FlirtingGameState.Results && mCurrentFlirtingState != FlirtingGameState.None )
				{
					PlayBGM( flirtBGM );
				}
				else if ( sourceBGM && !PauseMenu.mPaused && !sourceBGM.isPlaying )
				{
					PlayBGM( flirtBGM );
				}

				// State logic runs after the camera and music checks on the same frame.
				FlirtingMiniGame();
			break;
		}
		
		// If digital music is playing, force-stop it!
		if ( MusicControllerWrapper.GetPlaybackState() == MusicControllerWrapper.PlaybackState.Playing && Settings.GetOption(Settings.Options.MusicOn) ) StopBGM();
	}
	
	
	// sets random idles for the player and the NPC, called at the start of each players turn
	// the idle returns to normal for each character, on alternating turns
	private void SetRandomBattleIdles()
	{
		// Stays empty when the player returns to the normal idle, so the opponent's loop below
		// accepts its first pick.
		string alreadyUsed = string.Empty;
		
		// setup player idle
		// if player had special idle, change back to normal idle
		if ( mLastPlayerIdleWasSpecialIdle )
		{
			// set back to normal idle to give other options a chance
			mCurrentPlayerIdleAnimation = CharacterAnimation.Common.Idle.ToString();
			// Each call flips each character between the normal idle and a random pick, so on
			// consecutive calls a character alternates.
			mLastPlayerIdleWasSpecialIdle = false;
		}
		else
		{
			// otherwise player had normal idle, now set a special idle
			mCurrentPlayerIdleAnimation = GetRandomSpecialIdle();
			// Remembered so the opponent cannot receive the same pick on this call.
			alreadyUsed = mCurrentPlayerIdleAnimation;
			mLastPlayerIdleWasSpecialIdle = true;
		}
		
		// setup opponent idle
		// if opponent had special idle, change back to normal idle
		if ( mLastOpponentIdleWasSpecialIdle )
		{
			mCurrentOpponentIdleAnimation = CharacterAnimation.Common.Idle.ToString();
			mLastOpponentIdleWasSpecialIdle = false;
		}
		else
		{
			// set new special idle, checking that its not the same as player already has
			do
			{
				// Repeats until the pick differs from the player's; with four possible names this
				// ends quickly, and it exits on the first try when alreadyUsed is empty.
				mCurrentOpponentIdleAnimation = GetRandomSpecialIdle();
			}
			while ( alreadyUsed == mCurrentOpponentIdleAnimation );
			
			mLastOpponentIdleWasSpecialIdle = true;
		}
	}
	
	/// <summary>
	/// Range with ints excludes the upper bound, so randomNum is 0 to 3 and each value has a case;
	/// the plain idle is one of the four picks, so a "special" idle can still be the normal one.
	/// </summary>
	private string GetRandomSpecialIdle()
	{
		// set a random special idle
		int randomNum = UnityEngine.Random.Range( 0, 4 );
		switch ( randomNum )
		{
			case 0:
				return CharacterAnimation.Common.Idle.ToString();
			
			case 1:
				return CharacterAnimation.Common.Idle01.ToString();
			
			case 2:
				return CharacterAnimation.Common.Idle02.ToString();
		
			case 3:
				return CharacterAnimation.Common.Idle03.ToString();
		}
		
		return string.Empty;
	}
	
	// resets player and opponent back to normal idles during a battle
	private void ResetMiniGameIdles()
	{
		// Marking both as special makes the next SetRandomBattleIdles call drop both characters
		// back to the normal idle first.
		mLastOpponentIdleWasSpecialIdle = true;
		mLastPlayerIdleWasSpecialIdle = true;
		
		// Battle resets to the standing idle and flirting to the talk-breathing idle; with type
		// None only the flags change.
		if ( mCurrentMiniGameType == MiniGameType.Battle )
		{
			mCurrentPlayerIdleAnimation = CharacterAnimation.Common.Idle.ToString();
			mCurrentOpponentIdleAnimation = CharacterAnimation.Common.Idle.ToString();
		} else if ( mCurrentMiniGameType == MiniGameType.Flirting )
		{
			mCurrentPlayerIdleAnimation = CharacterAnimation.Common.TalkBreathing.ToString();
			mCurrentOpponentIdleAnimation = CharacterAnimation.Common.TalkBreathing.ToString();
		}
	}
	
	
	public BattleGameState GetCurrentBattleState()
	{
		return mCurrentBattleState;
	}
	
	public FlirtingGameState GetCurrentFlirtingState()
	{
		return mCurrentFlirtingState;
	}
	
	/// <summary>
	/// Battles the mini game.
	/// </summary>
	private void BattleMiniGame()
	{
		// The UI can be missing, so every UI call below is guarded.
		StyleBattleUIController ui = StyleBattleUIController.Instance;
	
		// The state this frame started in; stored at the end so the next frame can detect its
		// first frame in Results.
		BattleGameState lastBattleState = mCurrentBattleState;
		
		switch ( mCurrentBattleState )
		{
			// Only idles happen here; the turn advances when the UI calls BattleMove, which checks
			// for this state.
			case BattleGameState.PlayerTurn:
			
				// This here to ensure animation is set back to idle after attack animation has finished / after battle victory animation 
				if ( ui != null && !ui.isAnimating )
				{
					// setup idles for player and opponent
					SetRandomBattleIdles();
					
					if ( ui != null ) ui.AnimateCharacter( BattlerType.Player, mCurrentPlayerIdleAnimation );
					if ( ui != null ) ui.AnimateCharacter( BattlerType.Opponent, mCurrentOpponentIdleAnimation );
					
				}
				
			break;
		
			// OpponentMove calls BattleMove, which switches to Animating, so the opponent acts
			// once per turn; the idle refresh below still runs on that frame.
			case BattleGameState.OpponentTurn:
				mOpponentThinkingTimeValue += Time.deltaTime;
				if ( mOpponentThinkingTimeValue > mOpponentThinkingTimeDuration ) OpponentMove();
				
				// This here to ensure animation is set back to idle after attack animation has finished / after battle victory animation 
				if ( ui != null && !ui.isAnimating )
				{
					// setup idles for player and opponent
					SetRandomBattleIdles();
					
					if ( ui != null ) ui.AnimateCharacter( BattlerType.Player, mCurrentPlayerIdleAnimation );
					if ( ui != null ) ui.AnimateCharacter( BattlerType.Opponent, mCurrentOpponentIdleAnimation );
				}
				
			break;

			// Waits until the UI reports no animation; health values were already changed when the
			// move was made, so they can be checked right away.
			case BattleGameState.Animating:
				if ( ui != null && ui.isAnimating ) break;
				else
				{
					// ensure idles are back to normal idles for both characters
					ResetMiniGameIdles();
					if ( ui != null ) ui.AnimateCharacter( BattlerType.Player, mCurrentPlayerIdleAnimation );
					if ( ui != null ) ui.AnimateCharacter( BattlerType.Opponent, mCurrentOpponentIdleAnimation );
					
					// One side at or below 0 ends the battle; MiniGameResults then decides the
					// winner from the player's health alone.
					if ( mBattlers[0].health <= 0 || mBattlers[1].health <= 0 )
					{
						mCurrentBattleState = BattleGameState.DownTimeBeforeResults;
					}
					else
					{
						if ( ui != null ) ui.CloseSpeechBubbles();
					
						// Turns alternate by who moved last: after the player the opponent's timer
						// restarts, and after the opponent the player's buttons are refreshed.
						if ( mLastMoved == BattlerType.Player )
						{
							mOpponentThinkingTimeValue = 0.0f;
							mCurrentBattleState = BattleGameState.OpponentTurn;
						}
						else
						{
							UpdateButtons();
							
							mCurrentBattleState = BattleGameState.PlayerTurn;
							
							// In the Battle tutorial the tutorial controller drives the player's
							// next action instead of refreshing the buttons.
							if ( tutorialMode && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Battle )
							{
								TutorialBattleController.Instance.UseSpecialAction();
							} else
							{
								UpdateButtons();
							}
						}
					}
				}
			break;

			// Keeps the final animation on screen for about one second before the results appear.
			case BattleGameState.DownTimeBeforeResults:
				mBattleEndWait += Time.deltaTime;
				if ( mBattleEndWait > mBattleEndWaitDuration )
				{
					MiniGameResults();
					
					mBattleEndWait = 0;
					mCurrentBattleState = BattleGameState.Results;
				}
			break;

			// Runs on every frame until EndMiniGame: music is stopped and end idles are reapplied,
			// while the victory sequence and sound play only on the first frame.
			case BattleGameState.Results:
				StopBGM();
				
	            // In the Battle tutorial the close and exit buttons are hidden, leaving only the
	            // results screen's own buttons.
	            if ( PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Battle )
				{
					if ( ui != null && ui.closeButton ) ui.closeButton.SetActiveRecursively( false );
					if ( ui != null ) ui.exitButtonRoot.SetActiveRecursively( false );
				}
				
				if ( mDidPlayerWin )
				{
					// On the first Results frame mLastUpdatedBattleState still holds the previous
					// state (DownTimeBeforeResults, or PlayerTurn after WalkAway or AutoWin), so
					// this block runs once.
					if ( mLastUpdatedBattleState != BattleGameState.Results && ui != null )
					{
						ui.PlaySequence( BattlerType.Player, PlayAnimationSequence.Sequence.BattleVictoryJump );
						sourceBGM.Stop();
						
						// A special victory sound plays when the active event has its celebrity
						// unlocked.
						if ( EventsManager.Instance != null && EventsManager.Instance.mActiveEvent != null && EventsManager.Instance.mActiveEvent.celebrityUnlocked )
						{
							PlayMiniGameSound( battleVictoryCelebrityString );
						}
						else
						{
							PlayMiniGameSound( battleVictoryString );
						}
					}
					if ( ui != null ) ui.AnimateCharacter( BattlerType.Player, CharacterAnimation.Girl.BattleVictoryIdle.ToString() );
					if ( ui != null ) ui.AnimateCharacter( BattlerType.Opponent, CharacterAnimation.Girl.BattleDefeatIdle.ToString() );
				} else
				{
					if ( mLastUpdatedBattleState != BattleGameState.Results && ui != null )
					{
						ui.PlaySequence( BattlerType.Opponent, PlayAnimationSequence.Sequence.BattleVictoryJump );
						sourceBGM.Stop();
						
						PlayMiniGameSound( battleLoseString );
					}
					if ( ui != null ) ui.AnimateCharacter( BattlerType.Player, CharacterAnimation.Girl.BattleDefeatIdle.ToString() );
					if ( ui != null ) ui.AnimateCharacter( BattlerType.Opponent, CharacterAnimation.Girl.BattleVictoryIdle.ToString() );
				}
			break;
		}
		
		// Stores the state from the start of this frame, not the one this frame may have switched
		// to.
		mLastUpdatedBattleState = lastBattleState;
	}
	
	/// <summary>
	/// Creates the tutorial view only when no TutorialUIController exists yet, then arms both
	/// tutorial flags for the first flirting round.
	/// </summary>
	private void TutorialFlirtingMiniGame()
	{
		if ( !TutorialUIController.Instance )
		{
			// The view is created from the tutorial prefab, placed, parented under the scene root
			// and hidden until used.
			battleTutorial = (GameObject)Instantiate( TutorialController.Instance.battleViewPrefab );
			battleTutorial.transform.localPosition = new Vector3( 48.0f, -90.0f, -800.0f );
			battleTutorial.transform.parent = SceneRoot.instance.transform;
			
			battleTutorial.SetActiveRecursively( false );
			
			tutorialFlirting = true;
			mShowFlirtingTutorial = true;
		}
	}
	
	
	/// <summary>
	/// Same pattern as BattleMiniGame, except that the opponent's move is the reaction to the
	/// player's topic and the end check runs only after that reaction.
	/// </summary>
	private void FlirtingMiniGame()
	{
		StyleBattleUIController ui = StyleBattleUIController.Instance;
	
		FlirtingGameState lastBattleState = mCurrentFlirtingState;
		
		
		switch ( mCurrentFlirtingState )
		{
			case FlirtingGameState.PlayerTurn:
				// This here to ensure animation is set back to idle after attack animation has finished / after battle victory animation 
				if ( ui != null && !ui.isAnimating )
				{
					SetRandomBattleIdles();
					if ( ui != null ) ui.AnimateCharacter( BattlerType.Player, mCurrentPlayerIdleAnimation );
					if ( ui != null ) ui.AnimateCharacter( BattlerType.Opponent, mCurrentOpponentIdleAnimation );
				}
				
			break;
		
			case FlirtingGameState.OpponentTurn:
				// CalcFlirtingAttraction switches to Animating when an NPC is set, so the reaction
				// happens once per turn.
				mOpponentThinkingTimeValue += Time.deltaTime;
				if ( mOpponentThinkingTimeValue > mOpponentThinkingTimeDuration )
				{
					string emotion = string.Empty;
					int damage = CalcFlirtingAttraction();
					
					if ( ui != null )
					{
						// Attraction is never negative (0, at least 1, or 30), so the last branch
						// catches every value below 10. Example: 18 falls into the "great" branch
						// and 12 into "alright".
						if ( mUsedInsiderInfo )
						{
							ui.AnimateCharacter( BattlerType.Opponent, CharacterAnimation.Common.FlirtPerfect.ToString() );
							ui.AnimateCharacter( BattlerType.Player, CharacterAnimation.Common.FlirtPerfect.ToString() );
							PlayMiniGameSound( guyPerfectString );
							emotion = "happy";
						} else if ( damage >= 15 )
						{
							ui.AnimateCharacter( BattlerType.Opponent, CharacterAnimation.Common.FlirtGreat.ToString() );
							ui.AnimateCharacter( BattlerType.Player, CharacterAnimation.Common.FlirtGreat.ToString() );
							PlayMiniGameSound( guyGreatString );
							emotion = "happy";
						} else if ( damage >= 10 )
						{
							ui.AnimateCharacter( BattlerType.Opponent, CharacterAnimation.Common.FlirtAlright.ToString() );
							ui.AnimateCharacter( BattlerType.Player, CharacterAnimation.Common.FlirtAlright.ToString() );
							PlayMiniGameSound( guyAlrightString );
							emotion = "okay";
						} else if ( damage >= 0 )
						{
							ui.AnimateCharacter( BattlerType.Opponent, CharacterAnimation.Common.FlirtPoor.ToString() );
							ui.AnimateCharacter( BattlerType.Player, CharacterAnimation.Common.FlirtPoor.ToString() );
							PlayMiniGameSound( guyPoorString );
							emotion = "sad";
						}
					}
					
					// Without the UI nothing here runs; with it, emotion is one of the three tags
					// picked above.
					if ( ui != null ) ui.SpeechBubble( BattlerType.Opponent, emotion );
				}
				
				// This here to ensure animation is set back to idle after attack animation has finished / after battle victory animation 
				if ( ui != null && !ui.isAnimating )
				{
					SetRandomBattleIdles();
					if ( ui != null ) ui.AnimateCharacter( BattlerType.Player, mCurrentPlayerIdleAnimation );
					if ( ui != null ) ui.AnimateCharacter( BattlerType.Opponent, mCurrentOpponentIdleAnimation );
				}
				
			break;

			// When animations finish, both characters go back to the talk-breathing idle before
			// the turn changes.
			case FlirtingGameState.Animating:
				if ( ui != null && ui.isAnimating ) break;
				else
				{
					if ( ui != null ) ui.AnimateCharacter( BattlerType.Player, CharacterAnimation.Common.TalkBreathing.ToString() );
					if ( ui != null ) ui.AnimateCharacter( BattlerType.Opponent, CharacterAnimation.Common.TalkBreathing.ToString() );
					
					// The match ends only after the NPC's reaction, when confidence is at or below
					// 0 or attraction has reached 30. Example: with 30 confidence and 5 lost per
					// round, the sixth reaction ends it unless attraction reaches 30 first.
					if ( mLastMoved == BattlerType.Opponent && ( mBattlers[0].health <= 0 || mBattlers[1].health >= 30 ) )
					{
						mCurrentFlirtingState = FlirtingGameState.DownTimeBeforeResults;
						break;
					}
					
					if ( ui != null ) ui.CloseSpeechBubbles();
					
					// After the player's topic the NPC reacts next; after the reaction the topic
					// buttons are reshuffled for the player.
					if ( mLastMoved == BattlerType.Player )
					{
						mOpponentThinkingTimeValue = 0.0f;
						mCurrentFlirtingState = FlirtingGameState.OpponentTurn;
					}
					else
					{
						if ( ui != null ) ui.RandomizeFlirtButtons();
						
						UpdateButtons();
						
						mCurrentFlirtingState = FlirtingGameState.PlayerTurn;
					}
				}
			break;

			// Same one-second wait as the battle before MiniGameResults runs.
			case FlirtingGameState.DownTimeBeforeResults:
				mBattleEndWait += Time.deltaTime;
				if ( mBattleEndWait > mBattleEndWaitDuration )
				{
					MiniGameResults();
					
					mBattleEndWait = 0;
					mCurrentFlirtingState = FlirtingGameState.Results;
				}
			break;

			case FlirtingGameState.Results:
				StopBGM();
				
				if ( mDidPlayerWin )
				{
					if ( mLastUpdatedFlirtingState != FlirtingGameState.Results && ui != null )
					{
						ui.PlaySequence( BattlerType.Player, PlayAnimationSequence.Sequence.BattleVictoryJump );
						sourceBGM.Stop();
						
						PlayMiniGameSound( flirtVictoryString );
					}
					if ( ui != null ) ui.AnimateCharacter( BattlerType.Player, CharacterAnimation.Girl.BattleVictoryIdle.ToString() );
					if ( ui != null ) ui.AnimateCharacter( BattlerType.Opponent, CharacterAnimation.Girl.BattleDefeatIdle.ToString() );
				} else
				{
					// A lost flirt plays the lose sound once but no victory sequence for the NPC.
					if ( mLastUpdatedFlirtingState != FlirtingGameState.Results && ui != null )
					{
						sourceBGM.Stop();

						PlayMiniGameSound( flirtLoseString );
					}
					if ( ui != null ) ui.AnimateCharacter( BattlerType.Player, CharacterAnimation.Girl.BattleDefeatIdle.ToString() );
					if ( ui != null ) ui.AnimateCharacter( BattlerType.Opponent, CharacterAnimation.Girl.BattleVictoryIdle.ToString() );
				}
			break;
		}
		
		mLastUpdatedFlirtingState = lastBattleState;
	}

	/// <summary>
	/// Resolves the NPC's reaction: it rolls the confidence loss and the attraction gain, starts
	/// the damage animations, applies both to mBattlers and hands control to Animating. It returns
	/// the attraction gained, or 0 when no NPC is set.
	/// </summary>
	private int CalcFlirtingAttraction()
	{
		int attraction = 0;
		
		if ( mCurrentNPC != null )
		{
			NPCClick click = mCurrentNPC.GetComponent<NPCClick>();
			
			int topicResult = GetTopicResult();
				
			PlayerStats playerStats = PlayerStats.Instance;
			PlayerClothes playerClothes = PlayerClothes.Instance;
			
			MiniGameInfo player = mBattlers[0];
			MiniGameInfo npc = mBattlers[1];

			if ( playerStats != null && click != null )
			{
				// Player strength is level plus current style score; NPC strength is level plus
				// manliness. These are the two ratios' inputs.
				float playerLevel = playerStats.level + playerClothes.CalculateStyleScore();
				float npcLevel = click.stats.level + click.manlinessScore;
				
				// Confidence loss is (10 ± 2.5) × npcLevel / playerLevel, cut to an int and at
				// least 1. Example: playerLevel 20, npcLevel 10 and a roll of +0.4 give 10.4 × 0.5
				// = 5.2, so 5.
				if ( playerLevel != 0 && npcLevel != 0 )
				{
					// Maths calculation settings are based on the percentage increase required based on level difference
					mConfidenceDamage = (int)(((10.0f+UnityEngine.Random.Range(-mRandomDamage, mRandomDamage))*(npcLevel/playerLevel)) * 1f);
						
					// don't allow 0 damage			// don't allow negative damage
					if ( mConfidenceDamage < 1 ) mConfidenceDamage = 1;
					
					// The player's bonus is playerLevel / npcLevel times a random factor from 1 to
					// 3; with 20 and 10 and a factor of 1.5 that is 3.
					float playerDamage = playerLevel / npcLevel;
					playerDamage *= UnityEngine.Random.Range( 1.0f, 3.0f );
					
					// The topic result is divided by 1.3 and cut to an int: 20 becomes 15, 10
					// becomes 7, 5 becomes 3 and 30 becomes 23. Adding the bonus above to 15 gives
					// an attraction of 18.
					int value = (int)(topicResult / 1.3f);
					float multiple = value + playerDamage; 
						
					attraction = (int)Mathf.Max( 1, multiple );
				} else
				{
					// assuming the player is level 0, but shouldn't ever happen
					attraction = mConfidenceDamage = 30;
				}
			}
			// Insider info and the tutorial each force 30, which fills attraction from 0 in one
			// round.
			if ( mUsedInsiderInfo )
			{
				attraction = 30;
			}
			
			// The tutorial override applies to one round only, since the flag is cleared here.
			if ( tutorialFlirting )
			{
				attraction = 30;
				tutorialFlirting = false;
				if ( TutorialUIController.Instance ) TutorialUIController.Instance.HideSparkle();
			}
			
			StyleBattleUIController ui = StyleBattleUIController.Instance;
			
			// Animations are started from the health values before the change; attraction is
			// passed negated for the NPC and the confidence loss as is for the player.
			if ( ui != null ) ui.DamageAnimation( BattlerType.Opponent, MiniGameType.Flirting, npc.health, -attraction );
			if ( ui != null ) ui.DamageAnimation( BattlerType.Player, MiniGameType.Flirting, player.health, mConfidenceDamage );
			
			// store these here as the changes are only visual until the ui animations has finished
			npc.health += attraction;
			player.health -= mConfidenceDamage;
			
			// Marks the NPC as last mover, which allows the end check in Animating.
			mLastMoved = BattlerType.Opponent;
			mCurrentFlirtingState = FlirtingGameState.Animating;
		}
		
		return attraction;
	}
	
	/// <summary>
	/// Pauses the NPC's wandering and starts a new match of the given type with the same NPC,
	/// skipping StyleBattleManager.
	/// </summary>
	public void Rematch( MiniGameType gameType )
	{
		if ( mCurrentNPC != null )
		{
			NPCMovement movement = mCurrentNPC.GetComponent<NPCMovement>();
			if ( movement != null ) movement.Pause();
			
			BeginMiniGame( mCurrentNPC, gameType, true );
		}
	}
	
	/// <summary>
	/// The callback is stored before the match starts and cleared by EndMiniGame after it fires.
	/// </summary>
	public void BeginMiniGameWithResultCallback( OnBattleEnded onBattleEnded, GameObject npc, MiniGameType gameType, bool rematch )
	{
		mOnBattleEnded = onBattleEnded;
		
		BeginMiniGame( npc, gameType, rematch );
	}

	/// <summary>
	/// Records the type and NPC, then either hands off to StyleBattleManager.Begin for a first
	/// match or runs BeginMiniGamePartTwo directly on a rematch.
	/// </summary>
	public void BeginMiniGame( GameObject npc, MiniGameType gameType, bool rematch )
	{
		mCurrentMiniGameType = gameType;
		mCurrentNPC = npc;

		// disable follower icons if npc is a follower
		foreach ( Transform child in npc.transform )
		{
			// Only the first child whose name contains "FollowerIcon" is hidden; EndMiniGame shows
			// it again.
			if ( child.name.Contains("FollowerIcon") )
			{
				child.gameObject.SetActiveRecursively( false );
				break;
			}
		}
		
		if ( rematch == false )
		{
			if ( StyleBattleManager.Instance ) StyleBattleManager.Instance.Begin();
		} else
		{
			BeginMiniGamePartTwo();
		}
		
	}
	
	/// <summary>
	/// Does the actual match setup, in order: reset flags and timers, teleport both characters,
	/// save and move the camera, prepare UI and stats, set both states to PlayerTurn, enable
	/// buttons or start the tutorial, then switch music.
	/// </summary>
	public void BeginMiniGamePartTwo()
	{
		mWalkedAway = false;
		mReplacedBoyfriend = false;
		
		mTimeBattleStarted = DateTime.Now;
		// Fixed value reported in analytics as confidence spent.
		mConfidenceSpent = 30;

		// Called before PrepareCharacters, with the new type already set, so the idles match the
		// mode.
		ResetMiniGameIdles();

		// If no battle background exists, the setup stops here and neither the camera nor the
		// states change.
		if ( TeleportPlayers() == false ) return;
		
		// Flirting during the Flirting tutorial stage turns on the tutorial path when the tutorial
		// prefab is available.
		if ( mCurrentMiniGameType == MiniGameType.Flirting && PlayerStats.Instance && TutorialController.Instance && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Flirting && TutorialController.Instance.battleViewPrefab != null ) 
		{
			tutorialFlirting = true;
			TutorialFlirtingMiniGame();
		}
		
		Camera cam = Camera.main;
		if ( cam != null )
		{
			// Zoom and position are saved before any change so EndMiniGame can restore them.
			mPrevZoom = cam.orthographicSize;
			
			cameraPrevPosition = cam.transform.position;
			
			PanCamera pan = cam.GetComponent<PanCamera>();
			if ( pan != null ) pan.enabled = false;
		}
		
		StyleBattleUIController ui = StyleBattleUIController.Instance;
		if ( ui != null )
		{
			ui.PreparePlayersForMiniGame( mCurrentNPC );
			
			ui.LockInputToStyleBattle( true );
		}
		
		// After TeleportPlayers both characters sit at (spot.x ± half the distance, spot.y, spot.z
		// + 1), so the midpoint minus the height offset puts the camera at the background's x and
		// y, with z one unit past it.
		mCameraPosTo = Vector3.Lerp( mCurrentNPC.transform.position, Player.Instance.gameObject.transform.position, 0.5f );
		mCameraPosTo = mCameraPosTo - battleHeightOffset;
		cam.transform.position = mCameraPosTo;
		
		if ( mCurrentMiniGameType == MiniGameType.Flirting ) cam.orthographicSize = flirtCameraSize;
		else if ( mCurrentMiniGameType == MiniGameType.Battle ) cam.orthographicSize = battleCameraSize;
		
		PrepareCharacters();
		
		// Both state fields are set; only the one for the current type is stepped by Update.
		mCurrentBattleState = BattleGameState.PlayerTurn;
		mCurrentFlirtingState = FlirtingGameState.PlayerTurn;
		
		// In the Battle tutorial the tutorial controller starts the battle and the buttons are not
		// enabled here.
		if ( PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Battle )
		{
			if ( TutorialBattleController.Instance )
			{
				TutorialBattleController.Instance.StartBattle();
			}
		} else
		{
			ui.EnableButtons();
		}
		// Button refresh and topic shuffling are skipped in either tutorial, which drive the
		// buttons themselves.
		if ( tutorialFlirting == false && PlayerStats.Instance.tutorialStage != PlayerStats.TutorialStage.Battle )
		{
			switch ( mCurrentMiniGameType )
			{
				case MiniGameType.Flirting:
					if ( tutorialFlirting == false && ui != null ) ui.RandomizeFlirtButtons();
					break;
			}
			UpdateButtons();
		}

		// The camera's own audio is paused for both types; flirting also starts its music here,
		// and battle music is started by Update.
		if ( mCurrentMiniGameType == MiniGameType.Battle )
		{
			if ( cam.audio ) cam.audio.Pause();
		}

		if ( mCurrentMiniGameType == MiniGameType.Flirting )
		{
			PlayBGM( flirtBGM );
			
			if ( cam.audio ) cam.audio.Pause();
		}
		
		// The world's background music is paused for this object and un-paused in EndMiniGame.
		Music gameMusic = Music.FindBackgroundMusic();
		if ( gameMusic )
		{
			gameMusic.Pause( this );
		}
	}
	
	
	/// <summary>
	/// Places the player and NPC at fixed spots around the environment's battle background and
	/// saves their old positions for EndMiniGame. It returns false only when the environment or its
	/// background is missing; when the player, NPC or path finding is missing, it returns true
	/// without moving anyone.
	/// </summary>
	private bool TeleportPlayers()
	{
		if ( Player.Instance != null && mCurrentNPC != null && PathFinding.Instance != null )
		{
			Vector3 spot;
			
			EnvironmentLevel level = EnvironmentLevel.Instance;
			
			if ( level != null )
			{
				// A missing background aborts the whole setup through the false return.
				if ( level.styleBattleBackgroundInstance == false )
				{
					Debug.Log ( "missing style battle location for environment" );
					return false;
				}
			} else
			{
				return false;
			}
			
			// The fight spot is the background position raised by the height offset.
			spot = level.styleBattleBackgroundInstance.transform.position + battleHeightOffset;
		
			// The player stands half the distance to the right (+x) and the NPC half to the left
			// (-x).
			mFightPos = new Vector3( spot.x + (battleDistanceBetweenCharacters/2.0f), spot.y, spot.z );
			
			mNpcFightPos = new Vector3( spot.x - (battleDistanceBetweenCharacters/2.0f), spot.y, spot.z );
			
			if ( Player.Instance != null )
			{
				GameObject playerObject = Player.Instance.gameObject;
				Transform t = playerObject.transform;
				playerPrevPosition = t.position;
				// The old position is saved first; both characters get mFightPos.z + 1 so they
				// share one depth.
				t.position = new Vector3( mFightPos.x, mFightPos.y, mFightPos.z+1.0f );
				
				// Stop idle animation
				Movement move = playerObject.GetComponent<Movement>();
				if ( move != null ) move.StopMovement();
				
				// Disable boxcollider so boyfriend doesn't get blocked by the long npc boxcolider
				BoxCollider boxCol = Player.Instance.GetComponentInChildren<BoxCollider>();
				// Colliders and depth scripts are turned off so the characters stay where they
				// were placed; EndMiniGame turns them back on.
				if ( boxCol != null ) boxCol.enabled = false;
				// Disable z position setter script
				SetZDepthByHeight zScript = Player.Instance.GetComponentInChildren<SetZDepthByHeight>();
				if ( zScript ) zScript.enabled = false;
			}
			
			if ( mCurrentNPC != null )
			{
				Transform t = mCurrentNPC.transform;
				opponentPrevPosition = t.position;
				// The NPC's movement is paused as well, so it does not walk away from the fight
				// spot.
				t.position = new Vector3( mNpcFightPos.x, mNpcFightPos.y, mFightPos.z+1.0f );
				
				// Stop current NPC y movement
				NPCMovement move = mCurrentNPC.GetComponent<NPCMovement>();
				if ( move != null ) move.Pause();
				
				// Disable boxcollider so npc doesn't get blocked
				BoxCollider boxCol = mCurrentNPC.GetComponentInChildren<BoxCollider>();
				if ( boxCol != null ) boxCol.enabled = false;
				// Disable z position setter script
				SetZDepthByHeight zScript = mCurrentNPC.GetComponentInChildren<SetZDepthByHeight>();
				if ( zScript ) zScript.enabled = false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Strips diacritics from the name only when the language is French; other languages pass it
	/// through unchanged.
	/// </summary>
	private string GetNameNonAccented( string name )
	{
		string result = string.Empty;
		
		if ( LocalizationText.Language == Languages.FR ) result = LocalizeSpriteText.RemoveDiacritics( name );
		else result = name;
		
		return result;
	}
	
	/// <summary>
	/// Stacks the name one character per line, e.g. "Ana" becomes "A\nn\na"; the final Substring
	/// drops the trailing newline.
	/// </summary>
	private string GetNameAsVerticalNonAccented( string name )
	{
		string vertical = string.Empty;
		string plainName = GetNameNonAccented( name );
		
		foreach ( char letter in plainName )
		{
			char shown = letter;
			// In Japanese one specific character is replaced with ']' when stacked vertically.
			if ( LocalizationText.Language == Languages.JA && letter == '\u30FC' ) shown = ']';
			
			vertical += shown;
			vertical += "\n";
		}
		
		return vertical.Substring( 0, vertical.Length - 1 );
	}
	
	/// <summary>
	/// Fills both MiniGameInfo slots for the new match, logs the start analytics event and pushes
	/// names and health bars to the UI.
	/// </summary>
	private void PrepareCharacters()
	{
		StyleBattleUIController ui = StyleBattleUIController.Instance;
		if ( ui != null ) ui.PrepareMiniGameUI( mCurrentMiniGameType );
		
		PlayerStats playerStats = PlayerStats.Instance;
		
		PlayerClothes playerClothes = PlayerClothes.Instance;
		
		if ( playerStats != null && playerClothes != null )
		{
			MiniGameInfo player = mBattlers[0];
			player.name = GetNameNonAccented( playerStats.name );
			player.level = playerStats.level;
			player.stylePoints = playerClothes.CalculateStyleScore();
			player.closetStylePoints = playerClothes.CalculateClosetScore();
			player.followers = playerStats.followers;
			player.styleBuff = 1.0f;
			
			// Player health starts at 30 in both modes: battle health, or confidence while
			// flirting.
			player.health = 30;
		}
		
		// player2 is the same slot 0 object as player above, so the names and health sent to the
		// UI are the ones just set.
		MiniGameInfo player2 = mBattlers[0];
		MiniGameInfo npc = mBattlers[1];
		
		if ( mCurrentNPC != null )
		{
			NPCClick click = mCurrentNPC.GetComponent<NPCClick>();
			
			if ( click != null )
			{
				// Style battle name = npc name
				// flirting name = bf name
				string name = string.Empty;
				switch ( mCurrentMiniGameType )
				{
					case MiniGameType.Battle:
						// Only the first word is cut off: "A B C" becomes "B C". Flirting shows
						// the boyfriend job text instead of a name.
						name = click.GetLocalizedName();
						// in case the name has a space - take off the first word
						if ( name.IndexOf(" ") != -1 ) name = name.Substring( name.IndexOf(" ")+1 );
						break;
					default:
						BFManager bfManager = BFManager.Instance;
						if ( bfManager != null ) name = BFManager.GetBFJobAsString( click.npcJob, false );
						break;
				}
				
				npc.name = GetNameNonAccented( name );
				npc.level = (int)click.stats.level;
				npc.stylePoints = click.stats.style;
				npc.closetStylePoints = click.stats.closetScore;
				npc.followers = click.stats.followers;
				npc.styleBuff = 1.0f;
				npc.manliness = click.manlinessScore;
				npc.specialBoss = click.stats.superBattler;
				npc.celebrity = click.celebrity;
				
				// A negative index means the NPC is not in the tracked "npc_name" list, and then
				// no start event is logged.
				int npcIndex = ListManager.GetIndexByNameInList(FashionistaEventTracker.Instance.listManager.lists, "npc_name",click.GetNameKey());
				if (mCurrentMiniGameType == MiniGameType.Battle && npcIndex >= 0)
				{
					NPCClick.NPCInteractionType interactionType = NPCClick.NPCInteractionType.RegularNPC;
					// Celebrity is checked last, so it wins over the strong-NPC type when both
					// apply.
					if (click.stats.superBattler)
					{
						interactionType = NPCClick.NPCInteractionType.StrongNPC;
					}
					if (click.celebrity)
					{
						interactionType = NPCClick.NPCInteractionType.Celebrity;
					}
					FashionistaEventTracker.Instance.RegisterEvent("Style Battle Started", new object[]{(int)interactionType, 30, 0});
				}
				if (mCurrentMiniGameType == MiniGameType.Flirting && npcIndex >= 0)
				{
					BFManager.JobCategory category = BFManager.GetJobType(click.npcJob);
					FashionistaEventTracker.Instance.RegisterEvent("Flirt", new object[]{(int)category, (int)click.npcJob, 4, styleBattleFlirtingCost});
				}
				
				// In flirting the NPC's value counts attraction up from 0 to 30, while in battle
				// it is health counting down from 30.
				switch ( mCurrentMiniGameType )
				{
					case MiniGameType.Battle:
						npc.health = 30;
						break;
					case MiniGameType.Flirting:
						npc.health = 0;
						break;
				}
			}
		}
		
		if ( ui != null ) ui.SetNames( player2.name, npc.name );
		// Bars show health as a fraction of 30: 1.0 for the player, and 0 for a flirting NPC.
		if ( ui != null ) ui.SetHealth( BattlerType.Player, ((float)player2.health/30.0f) );
		if ( ui != null ) ui.SetHealth( BattlerType.Opponent, ((float)npc.health/30.0f) );
	}
	
	/// <summary>
	/// Attacks made while the SocialNPC feature tutorial is active always deal 30, for either side.
	/// </summary>
	private void Attack( float power, BattlerType attacker, BattlerType victim )
	{
		if (TutorialManager.Instance != null && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.SocialNPC)
		{
			this.Attack(power, attacker, victim, true);
		}
		else
		{
			this.Attack(power, attacker, victim, false);
		}
	}
	
	/// <summary>
	/// Applies one hit from attacker to victim in battles only. It rolls the damage, applies
	/// tutorial or auto-win overrides, starts the damage animation and subtracts the health.
	/// </summary>
	private void Attack( float power, BattlerType attacker, BattlerType victim, bool autoWin )
	{
		if ( mCurrentMiniGameType != MiniGameType.Battle ) return;
		
		// BattlerType values index mBattlers directly.
		MiniGameInfo leftSide = mBattlers[(int)attacker];
		MiniGameInfo rightSide = mBattlers[(int)victim];

		float leftPower = leftSide.level+leftSide.stylePoints;
		float rightPower = rightSide.level+rightSide.stylePoints;

		// Damage is (10 ± 2.5) × attacker strength / victim strength × power, cut to an int, where
		// strength is level plus style points. Example: 20 vs 20 strength with +1.3 and power 3
		// gives 33.9, so 33, more than a full 30 health.
		int points = (int)(((10.0f+UnityEngine.Random.Range(-mRandomDamage, mRandomDamage))*(leftPower/rightPower)) * power);
        
		// don't allow 0 damage			// don't allow negative damage
		if ( points < 1 ) points = 1;
		
		// In the Battle tutorial the player's first hit is fixed at 10 and every later one at 30,
		// so 30 health goes to 20 and then below 0 on the second hit.
		if ( tutorialMode && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Battle && attacker == BattlerType.Player )
		{
			switch ( TutorialBattleController.Instance.attackNum )
			{
				case 0: points = 10; TutorialBattleController.Instance.attackNum = 1; break;
				case 1: points = 30; break;
			}
		}
		
		if (autoWin == true)
			points = 30;
		
		StyleBattleUIController ui = StyleBattleUIController.Instance;
		// The animation starts from the health before the hit; the value is changed right after,
		// and Animating reads it once the animations end.
		if ( ui != null ) ui.DamageAnimation( victim, MiniGameType.Battle, rightSide.health, points );
		
		rightSide.health -= points;
		
		if ( victim == BattlerType.Player ) PlayMiniGameSound( takeHitSoundString );
	}
	
	/// <summary>
	/// Plain topic move with no insider info and no walk away.
	/// </summary>
	public void FlirtingMove( BFManager.JobCategory move )
	{
		FlirtingMove( move, false, false );
	}
	
	public void FlirtingMove( BFManager.JobCategory move, bool insiderInfo, bool walkAway )
	{
		// Walking away sets confidence to 0 and jumps straight to Results, skipping the turn check
		// and the down time.
		if ( walkAway )
		{
			mBattlers[0].health = 0;
			MiniGameResults();
			mCurrentFlirtingState = FlirtingGameState.Results;
			return;
		}
		
		// The insider flag is stored before the turn checks; GetTopicResult and
		// CalcFlirtingAttraction read it in the NPC's reaction.
		mUsedInsiderInfo = insiderInfo;
		
		if ( Player.Instance == null )
		{
			return;
		}

		// Topic taps outside the player's turn are ignored.
		if ( mCurrentFlirtingState != FlirtingGameState.PlayerTurn )
		{
			return;
		}
		
		if ( mUsedInsiderInfo )
		{
			PlayerStats playerStats = PlayerStats.Instance;
			// Insider info costs one diamond; if spending fails, the move is not made.
			if ( playerStats != null && !playerStats.SpendDiamonds( 1 ) )
			{
				return;
			}
			
			// Calculate time spent in seconds
			mTimeBattleEnded = DateTime.Now;
			TimeSpan timeDiff = mTimeBattleEnded - mTimeBattleStarted;
			mTimeSpentInSeconds = (int)timeDiff.TotalSeconds;
			
			NPCClick click = null;
			if ( mCurrentNPC != null ) click = mCurrentNPC.GetComponent<NPCClick>();
			
			string npc = string.Empty;
			BFManager.Job job = BFManager.Job.END;
			int manliness = 0;
			
			if ( click != null )
			{
				npc = click.GetNameKey();
				job = click.GetBFData().job;
				manliness = click.GetBFData().manliness;
			}
			
			// The diamond-flirt event is logged only for NPCs found in the tracked list.
			int npcIndex = ListManager.GetIndexByNameInList(FashionistaEventTracker.Instance.listManager.lists, "npc_name",npc);
			BFManager.JobCategory jobCat = BFManager.GetJobType(job);
			if (npcIndex >= 0)
			{
				FashionistaEventTracker.Instance.RegisterEvent("Flirt Completed with Diamonds", new object[]{npcIndex, (int)jobCat, (int)job, manliness, 1, mConfidenceSpent});
			}
		}
		
		// register complete action and action data
		mCurrentFlirtTopic = move;
		// Topics map to action codes 4 to 11; location 1 is used for flirting moves.
		mActionIndex = GetFlirtingActionIndex(move);
		mLocationIndex = 1; // location = "NPC Style Battle"
		if (mActionIndex != -1 && mLocationIndex != -1)
		{
			FashionistaEventTracker.Instance.RegisterEvent("Action", new object[]{mActionIndex, mLocationIndex});
		}
		
		StyleBattleUIController ui = StyleBattleUIController.Instance;
		
		mLastMoved = BattlerType.Player;
		
		// Animate girl
		switch ( move )
		{
			case BFManager.JobCategory.Cars:
			case BFManager.JobCategory.Food:
			case BFManager.JobCategory.Media:
			case BFManager.JobCategory.Movies:
			case BFManager.JobCategory.Fashion:
			case BFManager.JobCategory.Games:
			case BFManager.JobCategory.None:
			case BFManager.JobCategory.Sports:
			case BFManager.JobCategory.Music:
			default:
				// Every topic gets one of three talk animations at random; the topic only changes
				// the speech bubble text.
				int randomAnim = UnityEngine.Random.Range( 0, 3 );
				switch ( randomAnim )
				{
					case 0: if ( ui != null ) ui.AnimateCharacter( BattlerType.Player, CharacterAnimation.Common.Talk.ToString() ); break;
					case 1: if ( ui != null ) ui.AnimateCharacter( BattlerType.Player, CharacterAnimation.Girl.Talk02.ToString() ); break;
					case 2: if ( ui != null ) ui.AnimateCharacter( BattlerType.Player, CharacterAnimation.Girl.Talk03.ToString() ); break;
				}
				break;
		}
		
		// speech bubble
		if ( mUsedInsiderInfo )
		{
			if ( ui != null ) ui.SpeechBubble( BattlerType.Player, "insiderinfo" );
		} else
		{
			if ( ui != null ) ui.SpeechBubble( BattlerType.Player, mCurrentFlirtTopic.ToString() );
		}
		
		// Animating holds the turn until the UI finishes; then the NPC's reaction comes next,
		// because mLastMoved is Player.
		mCurrentFlirtingState = FlirtingGameState.Animating;
		
		if ( ui != null ) ui.DisableButtons();
		
		// Range with an int upper bound excludes Count, so the index is always inside the list
		// when it is non-empty.
		PlayMiniGameSound( girlFlirtingSoundsString[UnityEngine.Random.Range(0, girlFlirtingSoundsString.Count)] );
	}
	
	
	/// <summary>
	/// Opens a confirm prompt to buy the move held in mMoveToPurchase; the parameter is not read,
	/// so callers set that field first. Moves without a consumable entry show no prompt.
	/// </summary>
	public void BuyBattleMove( BattleMoveType move )
	{
		string name = string.Empty;
		MessageBox.IconType icon = MessageBox.IconType.None;
		Consumable consumable = null;
		
		ConsumableDatabase database = ConsumableDatabase.Instance;
		
		// Each purchasable move has its own localized name, icon and consumable id.
		switch ( mMoveToPurchase )
		{
			case BattleMoveType.BadHairDay:
				name = LocalizationText.GetText("PREMIUMSTORE_ITEM_POSE_BADHAIRDAY");
				icon = MessageBox.IconType.BadHairDay;
				if ( database ) consumable = database.GetConsumable( 3004 );
				break;
			
			case BattleMoveType.NastyGossip:
				name = LocalizationText.GetText("PREMIUMSTORE_ITEM_POSE_NASTYGOSSIP");
				icon = MessageBox.IconType.NastyGossip;
				if ( database ) consumable = database.GetConsumable( 3006 );
				break;
			
			case BattleMoveType.BoyfriendMotivation:
				name = LocalizationText.GetText("PREMIUMSTORE_ITEM_POSE_BOYFRIENDMOTIVATION");
				icon = MessageBox.IconType.BoyfriendMotivation;
				if ( database ) consumable = database.GetConsumable( 3007 );
				break;
		}
		
		// Price and currency are cached so the confirm callback can charge the amount that was
		// shown.
		if ( consumable != null )
		{
			mCostOfPurchase = (int)consumable.GetPrice();
			mCostTypeOfPurchase = consumable.costType;
			
			PlaySound( "sfx_menu_confirm" );
			// The confirm button calls BoughtMoveToUseImmediately on this object by its name, so
			// renaming that method breaks the prompt.
			WarningPopUp.Show( name, LocalizationText.GetText("PREMIUMSTORE_OPTION_BUY"), LocalizationText.GetText("GLOBAL_NO"), LocalizationText.GetText("GLOBAL_YES"), null, icon, false, this, null, "BoughtMoveToUseImmediately", null, null, -1, UIButtonColor.ColorType.Purple, UIButtonColor.ColorType.Blue, UIButtonColor.ColorType.Purple, mCostOfPurchase, mCostTypeOfPurchase, (RestockTimer)null, true, false, true, "sfx_menu_back", null, null );
		}
	}
	

	/// <summary>
	/// Charges the cached price in the cached currency, adds one of the move and plays it at once
	/// through BattleMove, which takes the item back out of stock. When spending fails nothing
	/// changes, and the player keeps the turn.
	/// </summary>
	private void BoughtMoveToUseImmediately()
	{
		if ( PlayerStats.Instance )
		{
			// spend cost
			// Coin
			if ( mCostTypeOfPurchase == Consumable.CostType.Coins )
			{
				// Coins and diamonds follow the same steps; only the spend call and the purchase
				// sound differ.
				if ( PlayerStats.Instance.SpendCoins( mCostOfPurchase ) )
				{
					PlaySound( "sfx_menu_buy" );
					
					// give move
					if ( mMoveToPurchase == BattleMoveType.BadHairDay )
					{
						PlayerStats.Instance.badHairDay += 1;
					}
					
					if ( mMoveToPurchase == BattleMoveType.NastyGossip )
					{
						PlayerStats.Instance.nastyGossip += 1;
					}
					
					if ( mMoveToPurchase == BattleMoveType.BoyfriendMotivation )
					{
						PlayerStats.Instance.motivation += 1;
					}
					
					// send initial move
					BattleMove( BattlerType.Player, mMoveToPurchase );
				}
			}
			else if ( mCostTypeOfPurchase == Consumable.CostType.Diamonds )
			{
				if ( PlayerStats.Instance.SpendDiamonds( mCostOfPurchase ) )
				{
					PlaySound( "sfx_menu_premium_purchase" );
					
					// give move
					if ( mMoveToPurchase == BattleMoveType.BadHairDay )
					{
						PlayerStats.Instance.badHairDay += 1;
					}
					
					if ( mMoveToPurchase == BattleMoveType.NastyGossip )
					{
						PlayerStats.Instance.nastyGossip += 1;
					}
					
					if ( mMoveToPurchase == BattleMoveType.BoyfriendMotivation )
					{
						PlayerStats.Instance.motivation += 1;
					}
					
					// send initial move
					BattleMove( BattlerType.Player, mMoveToPurchase );
				}
			}
		}
	}
	
	/// <summary>
	/// Resolves one move by either side: it checks the turn, applies damage or healing, plays
	/// animations, sounds, speech and effects, logs the player's action, and switches to Animating.
	/// The special moves need stock for the player and offer a purchase when it is empty; the
	/// opponent uses them with no stock check.
	/// </summary>
	public void BattleMove( BattlerType attacker, BattleMoveType move )
	{
		if ( Player.Instance == null )
		{
			return;
		}

		StyleBattleUIController ui = StyleBattleUIController.Instance;
		
		GameObject leftPlayer = null;
		GameObject rightPlayer = null;
		BattlerType victim;
		
		// reset from previous movements
		mLocationIndex = 0; // battle location is always "move bar"
		
		// The player may move only in PlayerTurn; opponent moves come from OpponentMove and skip
		// this check.
		if ( attacker == BattlerType.Player )
		{
			if ( mCurrentBattleState != BattleGameState.PlayerTurn )
			{
				return;
			}

			if ( Player.Instance != null ) leftPlayer = Player.Instance.gameObject;
			if ( mCurrentNPC != null ) rightPlayer = mCurrentNPC;
			
			victim = BattlerType.Opponent;
		} else
		{
			if ( mCurrentNPC != null ) leftPlayer = mCurrentNPC;
			if ( Player.Instance != null ) rightPlayer = Player.Instance.gameObject;
			
			victim = BattlerType.Player;
		}

		// Recorded before the stock check, so a move that ends in the purchase prompt still leaves
		// the attacker as last mover while the state stays in its turn.
		mLastMoved = attacker;
		
		PlayerStats playerStats = PlayerStats.Instance;
		// The attacker's own slot, used by the healing move.
		MiniGameInfo playerBattler = mBattlers[(int)attacker];
		
		switch ( move )
		{
			// Power multipliers are 1.0 for the pose, 1.5 for bad hair day and 3.0 for nasty
			// gossip.
			case BattleMoveType.StylePose:
				if ( attacker == BattlerType.Player )
				{
					mNumPosesUsed++;
				}
				
				mActionIndex = 0;
				Attack( 1.0f, attacker, victim );

				if ( leftPlayer != null && rightPlayer != null )
				{
					if ( PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Battle && TutorialBattleController.Instance )
					{
						TutorialBattleController.Instance.useSpecialMove = true;
					}
					
					if ( ui != null )
					{
						// One of five attack animations and one of four hit reactions are picked
						// on their own.
						int randomNum = UnityEngine.Random.Range( 0, 5 );
						switch ( randomNum )
						{
							case 0: ui.AnimateCharacter( attacker, CharacterAnimation.Girl.Battle01.ToString() ); break;
							case 1: ui.AnimateCharacter( attacker, CharacterAnimation.Girl.Battle02.ToString() ); break;
							case 2: ui.AnimateCharacter( attacker, CharacterAnimation.Girl.Battle03.ToString() ); break;
							case 3: ui.AnimateCharacter( attacker, CharacterAnimation.Girl.Battle04.ToString() ); break;
							case 4: default: ui.AnimateCharacter( attacker, CharacterAnimation.Girl.Battle05.ToString() ); break;
						}
						
						randomNum = UnityEngine.Random.Range( 0, 4 );
						switch ( randomNum )
						{
							case 0: ui.AnimateCharacter( victim, CharacterAnimation.Girl.BattleHit.ToString() ); break;
							case 1: ui.AnimateCharacter( victim, CharacterAnimation.Girl.BattleHit02.ToString() ); break;
							case 2: ui.AnimateCharacter( victim, CharacterAnimation.Girl.BattleHit03.ToString() ); break;
							case 3: default: ui.AnimateCharacter( victim, CharacterAnimation.Girl.BattleHit04.ToString() ); break;
						}
						
						PlayMiniGameSound( stylePoseSoundString );
						
						ui.SpeechBubble( attacker, "stylepose" );
						ui.CreateBattleFX( leftPlayer, rightPlayer, leftPlayer, ui.stylePoseFX );
					}
				}
				
				break;
			
			case BattleMoveType.NastyGossip:
				if ( attacker == BattlerType.Player )
				{
					mNumPosesUsed++;
				}
				
				mActionIndex = 2;
				
				// With no stock, the move is stored and the purchase prompt opens, and the method
				// returns before any damage or state change.
				if ( attacker == BattlerType.Player )
				{
					if ( playerStats.nastyGossip < 1 )
					{
						mMoveToPurchase = move;
						BuyBattleMove( mMoveToPurchase );
						return;
					}
					
					playerStats.nastyGossip--;
					mMoveToPurchase = BattleMoveType.None;
					mCostOfPurchase = 0;
				}
				
				// Damage is applied even when the characters or UI are missing; only the visuals
				// depend on them.
				Attack( 3.0f, attacker, victim );
				
				if ( leftPlayer != null && rightPlayer != null && ui != null )
				{
					int randomNum = UnityEngine.Random.Range( 0, 2 );
					switch( randomNum )
					{
						case 0:
							ui.AnimateCharacter( attacker, CharacterAnimation.Girl.BattleNastyGossip.ToString() );
							ui.AnimateCharacter( victim, CharacterAnimation.Girl.BattleNastyGossipHit.ToString() );
						break;
					
					
						case 1:
							ui.AnimateCharacter( attacker, CharacterAnimation.Girl.BattleNastyGossip02.ToString() );
							ui.AnimateCharacter( victim, CharacterAnimation.Girl.BattleNastyGossipHit02.ToString() );
						break;
					}
					
					PlayMiniGameSound( nastyGossipSoundString );
					ui.SpeechBubble( attacker, "nastygossip" );
					ui.CreateBattleFX( leftPlayer, rightPlayer, rightPlayer, ui.nastyGossipFX );
				}
			break;
			
			case BattleMoveType.BadHairDay:
				if ( attacker == BattlerType.Player )
				{
					mNumPosesUsed++;
				}
				
				mActionIndex = 1;
				
				if ( attacker == BattlerType.Player )
				{
					if ( playerStats.badHairDay < 1 )
					{
						mMoveToPurchase = move;
						BuyBattleMove( mMoveToPurchase );
						return;
					}
					
					playerStats.badHairDay--;
					mMoveToPurchase = BattleMoveType.None;
					mCostOfPurchase = 0;
				}
				
				Attack( 1.5f, attacker, victim );
				
				if ( leftPlayer != null && rightPlayer != null && ui != null )
				{
					int randomNum = UnityEngine.Random.Range( 0, 2 );
					switch( randomNum )
					{
						case 0:
							ui.AnimateCharacter( attacker, CharacterAnimation.Girl.BattleBadHairDay.ToString() );
							ui.AnimateCharacter( victim, CharacterAnimation.Girl.BattleBadHairDayHit.ToString() );
						break;
					
						case 1:
							ui.AnimateCharacter( attacker, CharacterAnimation.Girl.BattleBadHairDay02.ToString() );
							ui.AnimateCharacter( victim, CharacterAnimation.Girl.BattleBadHairDayHit02.ToString() );
						break;
					}
					
					ui.CreateBattleFX( leftPlayer, rightPlayer, null, ui.badHairDayFX );
					PlayMiniGameSound( badHairDaySoundString );
					ui.SpeechBubble( attacker, "badhairday" );
				}
				break;
			
			// No health changes, but the action event, Animating and button refresh below still
			// run.
			case BattleMoveType.FashionTip:
				break;
			
			case BattleMoveType.BoyfriendMotivation:
				if ( attacker == BattlerType.Player )
				{
					mNumPosesUsed++;
				}
				
				mActionIndex = 3;
				
				if ( attacker == BattlerType.Player )
				{
					if ( playerStats.motivation < 1 )
					{
						mMoveToPurchase = move;
						BuyBattleMove( mMoveToPurchase );
						return;
					}
					
					playerStats.motivation -= 1;
					mMoveToPurchase = BattleMoveType.None;
					mCostOfPurchase = 0;
				}
				
				// heal
				int damage = 30 - playerBattler.health;
				// The healing restores the mover to 30: with health 12 the value is 18, and the
				// animation gets -18. The health itself changes only inside this block, so without
				// the UI or characters no healing happens.
				if ( leftPlayer != null && rightPlayer != null && ui != null )
				{
					ui.CreateBattleFX( leftPlayer, rightPlayer, leftPlayer, ui.boyfriendMotivationFX );
					ui.DamageAnimation( attacker, MiniGameType.Battle, playerBattler.health, -damage );
					
					int randomNum = UnityEngine.Random.Range( 0, 2 );
					switch( randomNum )
					{
						case 0:
							ui.AnimateCharacter( attacker, CharacterAnimation.Girl.BattleBoyfriendMotivation.ToString() );
							ui.AnimateCharacter( victim, CharacterAnimation.Girl.BattleBoyfriendMotivationHit.ToString() );
						break;
					
						case 1:
							ui.AnimateCharacter( attacker, CharacterAnimation.Girl.BattleBoyfriendMotivation02.ToString() );
							ui.AnimateCharacter( victim, CharacterAnimation.Girl.BattleBoyfriendMotivationHit02.ToString() );
						break;
					}
					
					PlayMiniGameSound( motivationSoundString );
					ui.SpeechBubble( attacker, "boyfriendmotivation" );
					
					playerBattler.health += damage;
				}
				
				break;
			
			// Opponent health goes to 0 and results show at once; the Animating switch below is
			// skipped for this move.
			case BattleMoveType.AutoWin:
				// Adding auto-win here
				mBattlers[1].health = 0;
				MiniGameResults();
				mCurrentBattleState = BattleGameState.Results;
				break;

			// Returns right away, so no action event and no button refresh happen after a walk
			// away.
			case BattleMoveType.WalkAway:
				mBattlers[0].health = 0;
				MiniGameResults();
				mCurrentBattleState = BattleGameState.Results;
				return;
		} // switch
		
		// register action event if player selected the action
		if (attacker == BattlerType.Player && mActionIndex != -1 && mLocationIndex != -1)
		{
			FashionistaEventTracker.Instance.RegisterEvent("Action", new object[]{mActionIndex, mLocationIndex});
		}
		
		// let animations finish before updating UI
		if ( move != BattleMoveType.AutoWin ) mCurrentBattleState = BattleGameState.Animating;
		
		// The power-up counts and disabled buttons are refreshed while the animations play.
		if ( playerStats != null && ui != null )
		{
			UpdatePowerUpsCount();
	
			ui.DisableButtons();
		}
	}
	
	/// <summary>
	/// Marks the walk away for analytics, then ends whichever minigame is running with the player
	/// as loser.
	/// </summary>
	public void WalkAway()
	{
		mWalkedAway = true;
		
		if ( mCurrentMiniGameType == MiniGameType.Battle )
		{
			BattleMove( BattlerType.Player, BattleMoveType.WalkAway );
		}
		else
		{
			FlirtingMove( BFManager.JobCategory.None, false, true );
		}
	}

	/// <summary>
	/// Decides the winner, closes the minigame UI and opens the results screen. Battles also notify
	/// a follower NPC; flirting wins also start the new boyfriend relationship.
	/// </summary>
	private void MiniGameResults()
	{
		MiniGameInfo npcInfo = mBattlers[1];
		MiniGameInfo playerInfo = mBattlers[0];
		
		StyleBattleUIController ui = StyleBattleUIController.Instance;
		if ( ui != null ) ui.Close();
		
		switch ( mCurrentMiniGameType )
		{
			case MiniGameType.Battle:
				// A battle is won when the player still has health. WalkAway sets it to 0, and
				// AutoWin leaves it as it is.
				mDidPlayerWin = playerInfo.health > 0;
				
				if ( mDidPlayerWin )
				{
					Achievement.Advance<ACQueenBee>(1);
				}
				
				if ( ui != null ) ui.ShowResultsScreen( MiniGameType.Battle, playerInfo, npcInfo, mDidPlayerWin, xpReward, cashReward, diamondReward );

				if ( mCurrentNPC != null )
				{
					NPCClick click = mCurrentNPC.GetComponent<NPCClick>();
					
					// Followers get a single OK button on the results screen instead of try-again
					// and lose buttons.
					bool isFollower = click.npcType == NPCClick.NPCType.Follower;

					CharacterInformation character = null;
					
					if ( isFollower )
					{
						// set to Okay button for followers
						if ( ui != null )
						{
							ui.tryAgainButton.SetActiveRecursively( false );
							ui.okayButtonLose.SetActiveRecursively( false );
							ui.okayButtonWin.SetActiveRecursively( true );
						}
	
						// find follower
						lock ( CharacterLoadController.FollowerCharacterInfoLock )
						{
							// The shared follower table is read under its lock; the last entry
							// whose unique name matches is used.
							var characters = CharacterLoadController.FollowerCharacterInfo.Values;
							foreach ( CharacterInformation info in characters )
							{
								if ( info.UniqueName == click.stats.uniqueName ) character = info;
							}
						}
					}
					
						
					if ( character != null )
					{
						if (TutorialManager.Instance != null && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.SocialNPC)
						{
							//don't send show down result if we are in social system tutorial
						}
						else
						{
							// The result is sent from the follower's side, so a player win is sent
							// as a loss.
							SendShowdownResultToFollower( character.Sns, character.UId, !mDidPlayerWin, null );
						}
					}
				}
				
				break;
			
			case MiniGameType.Flirting:
				// Flirting is judged only by attraction reaching 30, so a round that both empties
				// confidence and reaches 30 counts as a win.
				mDidPlayerWin = npcInfo.health >= 30;
				
				if ( mDidPlayerWin == true )
				{
					Achievement.Advance<ACBoyCrazy>(1);
					PlayerQuests quests = PlayerQuests.Instance;
					Profile profile = Profile.Instance;
					if ( profile && quests )
					{
						// The manliness value stays stored between the results screen and
						// EndMiniGame, which clears it after the quests are updated.
						profile.Set( "FlirtQuestCompleted", npcInfo.manliness );
						Debug.Log("save flirt event");
					}
					
					// new tutorial stuff
					if ( PlayerStats.Instance && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Flirting )
					{
						PlayerStats.Instance.SetTutorialStage( PlayerStats.TutorialStage.FlirtingCompleted );
					}
					
					
					BFManager bfManager = BFManager.Instance;
					if ( bfManager != null )
					{
						// an existing boyfriend gets replaced
						if ( bfManager.GetRelationshipStatus() == true )
						{
							// Having a boyfriend already logs a break-up and marks him as replaced
							// before the new relationship starts.
							FashionistaEventTracker.Instance.RegisterEvent("Broke up with Boyfriend", new object[]{3, bfManager.GetDateTimeInSeconds(), bfManager.GetManliness()});
							mReplacedBoyfriend = true;
						}
						
						NPCClick click = mCurrentNPC.GetComponent<NPCClick>();
						if ( click != null )
						{
							// The NPC is retagged as the boyfriend; the false argument means
							// nothing is saved here.
							bfManager.StartRelationship( click.GetBFData(), false ); // - don't save anything
							
							click.npcType = NPCClick.NPCType.Boyfriend;
						}
					}
				}
				
				if ( ui != null ) ui.ShowResultsScreen( MiniGameType.Flirting, playerInfo, npcInfo, mDidPlayerWin, xpReward, cashReward, diamondReward );
				
				break;
		}
	}
	
	/// <summary>
	/// Tears down the match in order: follower icon, character and camera positions, NPC movement,
	/// colliders and depth scripts, rewards and quests, analytics, state reset and music. Then, if
	/// no rematch is requested, it calls StyleBattleManager.End and the result callback.
	/// </summary>
	public void EndMiniGame( bool playerWantsRematch )
	{
		StyleBattleUIController ui = StyleBattleUIController.Instance;
		Player player = Player.Instance;
		
		NPCClick npc = null;
		int npcIndex = -1;
		if(mCurrentNPC)
		{
			npc = mCurrentNPC.GetComponent<NPCClick>();
			// The NPC's index in the tracked list decides whether battle completion events are
			// logged.
			npcIndex = ListManager.GetIndexByNameInList(FashionistaEventTracker.Instance.listManager.lists, "npc_name", npc.GetNameKey());
		}
		
		// enable follower icons if npc is a follower
		foreach ( Transform child in mCurrentNPC.transform )
		{
			if ( child.name.Contains("FollowerIcon") && npc != null )
			{
				child.gameObject.SetActiveRecursively( true );
				FollowerIconOffset.SetIconType( child.gameObject, npc.stats.sns, npc.stats.uId );
				break;
			}
		}
		
		if ( ui != null )
		{
			bool playerWonStyleBattle = mCurrentMiniGameType == MiniGameType.Battle && mDidPlayerWin;
			// The UI moves both characters back to the positions saved by TeleportPlayers.
			ui.MovePlayersBackToWorld( playerWonStyleBattle, playerPrevPosition, opponentPrevPosition );
		}
		
		Camera cam = Camera.main;
		// Camera position and zoom are restored, and panning is turned back on and re-centred.
		if ( cam != null ) cam.transform.position = cameraPrevPosition;
				
		if ( cam != null ) cam.orthographicSize = mPrevZoom;
		if ( mPanCam )
		{
			mPanCam.enabled = true;
			mPanCam.ResetTargetPos();
		}
		
		if ( mCurrentNPC != null )
		{
			NPCMovement move = mCurrentNPC.GetComponent<NPCMovement>();
			if ( move != null ) move.Continue();
		}
		
		if ( tutorialMode == false && Player.Instance != null )
		{
			BoxCollider boxCol = Player.Instance.GetComponentInChildren<BoxCollider>();
			if ( boxCol != null ) boxCol.enabled = true;
		}
		
		// The NPC's collider is always re-enabled, while the player's is skipped in tutorial mode.
		if ( mCurrentNPC != null ) mCurrentNPC.GetComponentInChildren<BoxCollider>().enabled = true;
		
		// re-enable Z position script
		SetZDepthByHeight playerZ = Player.Instance.GetComponentInChildren<SetZDepthByHeight>();
		if ( playerZ ) playerZ.enabled = true;
		SetZDepthByHeight npcZ = null;
		if ( mCurrentNPC != null ) npcZ = mCurrentNPC.GetComponentInChildren<SetZDepthByHeight>();
		if ( npcZ ) npcZ.enabled = true;
		
		if ( ui != null ) ui.LockInputToStyleBattle( false );
		
		if ( ui != null ) ui.AnimateCharacter( BattlerType.Player, CharacterAnimation.Common.Idle.ToString() );
		if ( ui != null ) ui.AnimateCharacter( BattlerType.Opponent, CharacterAnimation.Common.Idle.ToString() );
			
		PlayerStats stats = PlayerStats.Instance;
		// Battle rewards are granted only here, on a win, and mark the tutorial battle as finished
		// for OnApplicationQuit.
		if ( mDidPlayerWin && mCurrentMiniGameType == MiniGameType.Battle && stats != null )
		{
			mActualXPReward = stats.AddExperience( xpReward );
			mActualCashReward = stats.AddCoins( cashReward );
			mActualDiamondReward = stats.AddDiamonds( diamondReward );
			mTutorialBattleFinished = true;
		}

		if ( mDidPlayerWin && player != null )
		{
			if ( mCurrentMiniGameType == MiniGameType.Battle )
			{
				PlayerQuests quests = player.GetComponent<PlayerQuests>();
				// Quests are updated with the opponent's style points for battles and with
				// manliness for flirting.
				if ( quests != null ) quests.UpdateStyleBattleWon( mBattlers[1].stylePoints, mCurrentMiniGameType );
			}
			else if ( mCurrentMiniGameType == MiniGameType.Flirting )
			{
				PlayerQuests quests = player.GetComponent<PlayerQuests>();
				if ( quests != null )
				{
					quests.UpdateStyleBattleWon( mBattlers[1].manliness, mCurrentMiniGameType );
				
					Profile profile = Profile.Instance;
					// Clears the value MiniGameResults stored, now that the quest is updated.
					if ( profile ) profile.Set( "FlirtQuestCompleted", null );
				}
				
				BFManager bfManager = BFManager.Instance;
				// The popups are told whether an old boyfriend was replaced.
				if ( bfManager ) bfManager.ShowBoyfriendPopUps( mReplacedBoyfriend );
			}
		}
		
		// Calculate time spent in seconds
		mTimeBattleEnded = DateTime.Now;
		TimeSpan timeDiff = mTimeBattleEnded - mTimeBattleStarted;
		// Elapsed whole seconds since BeginMiniGamePartTwo.
		mTimeSpentInSeconds = (int)timeDiff.TotalSeconds;
		
		if ( sourceBGM ) sourceBGM.Stop();
		
		if ( mCurrentMiniGameType == MiniGameType.Battle )
		{
			Debug.Log("No. of poses: " + mNumPosesUsed);
			Profile.Instance.Set("NumPosesUsed", mNumPosesUsed);
			if (npc.npcType == NPCClick.NPCType.Follower)
			{
				// LANVONO maps to 0 and Facebook to 1. Any other network also logs as 0.
				int snsIndex = 0;
				// The network of a follower NPC is logged as 0 or 1; any other network also logs
				// as 0.
				if (npc.stats.sns == SocialPlugin.SNS.LANVONO)
				{
					snsIndex = 0;
				}
				else if (npc.stats.sns == SocialPlugin.SNS.FACEBOOK)
				{
					snsIndex = 1;
				}
				// The payload holds the loss flag (0 on a win), the seconds, the moves used and
				// the win flag.
				FashionistaEventTracker.Instance.RegisterEvent("Style Battle Completed - With SNS Friend", new object[]{snsIndex, mDidPlayerWin ? 0 : 1, mTimeSpentInSeconds, mNumPosesUsed, mDidPlayerWin ? 1 : 0});
			}
			if (npcIndex >= 0)
			{
				// A walked-away battle logs interrupt code 3 instead of a completion with rewards.
				if( mWalkedAway == false )
				{
					NPCClick.NPCInteractionType interactionType = NPCClick.NPCInteractionType.RegularNPC;
					if (npc.stats.superBattler)
					{
						interactionType = NPCClick.NPCInteractionType.StrongNPC;
					}
					if (npc.celebrity)
					{
						interactionType = NPCClick.NPCInteractionType.Celebrity;
					}
					FashionistaEventTracker.Instance.RegisterEvent("Style Battle Completed", new object[]{(int)interactionType, mDidPlayerWin ? 0 : 1, mTimeSpentInSeconds, mDidPlayerWin ? mActualCashReward : 0, mDidPlayerWin ? mActualXPReward : 0, mConfidenceSpent, mNumPosesUsed});
				} else
				{
					FashionistaEventTracker.Instance.RegisterEvent("Game Interrupt", new object[]{3, mNumPosesUsed}); // 3 = game interrupted during style battle
				}
			}
		}
		
		if ( mCurrentMiniGameType == MiniGameType.Flirting )
		{			
			// Flirting logs interrupt codes 4, 5 and 6 for walk away, win and loss.
			if ( mWalkedAway )
			{
				FashionistaEventTracker.Instance.RegisterEvent("Game Interrupt", new object[]{4, 0});
			}
			else if ( mDidPlayerWin )
			{
				FashionistaEventTracker.Instance.RegisterEvent("Game Interrupt", new object[]{5, 0});
			}
			else if ( !mDidPlayerWin )
			{
				FashionistaEventTracker.Instance.RegisterEvent("Game Interrupt", new object[]{6, 0});
			}
		}
		
		// After this, Update does nothing and StyleBattleModeActive reports false.
		mCurrentBattleState = BattleGameState.None;
		mCurrentFlirtingState = FlirtingGameState.None;
		
		mCurrentMiniGameType = MiniGameType.None;

		mNumPosesUsed = 0;
		
		
		Music gameMusic = Music.FindBackgroundMusic();
		if ( gameMusic )
		{
			gameMusic.UnPause( this );
		}
		

		// On a rematch the manager is not ended and the callback stays set for the following
		// match.
		if ( !playerWantsRematch )
		{
			if ( StyleBattleManager.Instance ) StyleBattleManager.Instance.End();


			if ( mOnBattleEnded != null )
			{
				// The callback is cleared right after it runs, so it fires once per registration.
				mOnBattleEnded( mDidPlayerWin );
				mOnBattleEnded = null;
			}
		}
		
		// The clothing buff timer is updated after every match.
		Clothing equipped = (PlayerClothes.Instance).clothing;
		equipped.UpdateBuffTimer();
	}
	
	/// <summary>
	/// Refreshes buttons during a battle that has not reached Results; flirting is left alone.
	/// </summary>
	public void UpdatePowerUps()
	{
		if ( mCurrentMiniGameType == MiniGameType.Battle )
		{
			// Style pose checkin here cause player might start the game with 0 style pose
			if ( mCurrentBattleState != BattleGameState.Results ) UpdateButtons();
		}
	}
	
	/// <summary>
	/// Enables every button, then disables each special move with no stock: button2 for nasty
	/// gossip, button3 for bad hair day and button5 for motivation.
	/// </summary>
	private void UpdateButtons()
	{
		
		if ( StyleBattleUIController.Instance ) StyleBattleUIController.Instance.EnableButtons();


		PlayerStats playerStats = PlayerStats.Instance;
		StyleBattleUIController ui = StyleBattleUIController.Instance;

		if ( playerStats != null && ui != null )
		{
			if ( playerStats.nastyGossip < 1 ) ui.DisableButton( ui.button2 );
			if ( playerStats.badHairDay < 1 ) ui.DisableButton( ui.button3 );
			if ( playerStats.motivation < 1 ) ui.DisableButton( ui.button5 );

			UpdatePowerUpsCount();
		}
	}
	
	/// <summary>
	/// Battle only: shows the stock of each move in slots 2 to 5, and a purchase icon for each of
	/// the three buyable moves at zero.
	/// </summary>
	private void UpdatePowerUpsCount()
	{
		if ( mCurrentMiniGameType != MiniGameType.Battle ) return;
		
		PlayerStats playerStats = PlayerStats.Instance;
		StyleBattleUIController ui = StyleBattleUIController.Instance;

		if ( playerStats && ui )
		{
			ui.SetItemCount( 2, playerStats.nastyGossip );
			ui.SetItemCount( 3, playerStats.badHairDay );
			ui.SetItemCount( 4, playerStats.fashionTip );
			ui.SetItemCount( 5, playerStats.motivation );
			
			ui.DisplayFreemiumIcons( playerStats.badHairDay == 0, playerStats.nastyGossip == 0, playerStats.motivation == 0 );
		}
	}
	
	/// <summary>
	/// Null names and a missing audio listener are skipped without error.
	/// </summary>
	private void PlayMiniGameSound( string sound )
	{
		if ( sound != null && GlobalAudioListener.instance != null )
		{
			GlobalAudioListener.instance.Play( sound, 1.0f );
		}
	}
	
	/// <summary>
	/// Stops only the local source; wrapper music and world music are handled elsewhere.
	/// </summary>
	public void StopBGM()
	{
		if ( sourceBGM != null ) sourceBGM.Stop();
	}
	
	/// <summary>
	/// Does nothing with music off or while the source already plays, so repeated calls from Update
	/// only restart a stopped clip. The volume is copied once at start.
	/// </summary>
	public void PlayBGM( AudioClip sound )
	{
		if ( sound != null && sourceBGM != null )
		{
			if ( Settings.GetOption(Settings.Options.MusicOn) == false ) return;
			if ( sourceBGM.isPlaying ) return;
			
			sourceBGM.volume = Music.volume; // set the correct volume levels
			sourceBGM.loop = true;
			sourceBGM.clip = sound;
			sourceBGM.Play();
		}
	}
	
	/// <summary>
	/// Pauses every NPC except the current one under the NPC root, saves its position in
	/// backupPositions and parks it at x 2000; ReturnOtherNPCs reverses this.
	/// </summary>
	private void MoveOtherNPCs( Vector3 midpoint )
	{
		if ( mCurrentNPC == null ) return;
		GameObject npcsContainer;
		NPCsData npcsData = NPCsData.Instance;
		if (npcsData != null && npcsData.npcsRoot != null)
		{
			npcsContainer = npcsData.npcsRoot;
		}
		else
		{
			Debug.LogWarning("missing environment script or NPCs are not linked to it");
			return;
		}
		if (npcsContainer != null && backupPositions != null)
		{
			Clothing[] npcs = npcsContainer.GetComponentsInChildren<Clothing>();
			if ( npcs != null )
			{
				foreach ( Clothing npc in npcs )
				{
					// Null entries in the component array are skipped.
					if ( npc != null ) // this is to get around the DLC-NPCs
					{
						GameObject npcGo = npc.gameObject;
						if ( npcGo != mCurrentNPC )
						{
							NPCMovement move = npcGo.GetComponent<NPCMovement>();
							if ( move != null ) move.Pause();
							
							Transform t = npcGo.transform;
							
							NPCBackupPosition bu = new NPCBackupPosition();
							bu.npcGo = npcGo;
							bu.position = t.position;
						
							backupPositions.Add( bu );
						
							t.position = new Vector3( 2000.0f, 0.0f, 0.0f );	
						}
					}
				}
			}
		}
	}
	
	private void ReturnOtherNPCs()
	{
		// Does nothing during the Battle tutorial stage, so stored positions stay in the list
		// until a later call.
		if ( PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Battle ) return;
		
		GameObject npcsContainer;
		NPCsData npcsData = NPCsData.Instance;
		if (npcsData != null)
		{
			npcsContainer = npcsData.npcsRoot;
		}
		else
		{
			Debug.LogWarning("missing environment script");
			return;
		}
		if ( npcsContainer != null && backupPositions != null )
		{
			Clothing[] npcs = npcsContainer.GetComponentsInChildren<Clothing>();
			if ( npcs != null )
			{
				foreach ( Clothing npc in npcs )
				{
					GameObject npcGo = npc.gameObject;
					if ( npcGo != null )
					{
						NPCMovement move = npcGo.GetComponent<NPCMovement>();
						// Movement is resumed for every NPC under the root, the current one
						// included.
						if ( move != null ) move.Continue();
					}
				}
			}
		}
		
		// Positions are restored even when the root is missing; destroyed NPCs are skipped.
		foreach ( NPCBackupPosition bu in backupPositions )
		{
			GameObject go = bu.npcGo;
			if ( go ) go.transform.position = bu.position;
		}
		
		// The list is emptied so the next MoveOtherNPCs starts fresh.
		backupPositions.Clear();			
	}
	
	/// <summary>
	/// Drops a small flat plane at the spot's x and y, at z 5, as a visual marker.
	/// </summary>
	private void DebugShowSpot( Vector3 spot )
	{
		GameObject ok = GameObject.CreatePrimitive( PrimitiveType.Plane );
		ok.transform.position = new Vector3( spot.x, spot.y, 5.0f );
		ok.transform.rotation = Quaternion.Euler( new Vector3( 90.0f, 0, 0 ) );
		ok.transform.localScale = new Vector3( 0.02f, 0.02f, 0.02f );
	}
	
	/// <summary>
	/// One saved NPC and its position before it was parked.
	/// </summary>
	public class NPCBackupPosition
	{
		public Vector3 position;
		public GameObject npcGo;
	}
	
	/// <summary>
	/// Per-match stats of one side, overwritten at every match start by PrepareCharacters.
	/// </summary>
	public class MiniGameInfo
	{
		public string name;
		public int level;
		/// <summary>
		/// Battle health from 30 down to 0; while flirting, the player's confidence from 30 down
		/// and the NPC's attraction from 0 up to 30.
		/// </summary>
		public int health;
		public int stylePoints;
		public int closetStylePoints;
		public int followers;
		public float styleBuff;
		public int manliness;
		public bool specialBoss;
		public bool celebrity;
	}
	
	/// <summary>
	/// Each row is one player topic; by the parameter names, each row gives 20 to the column of its
	/// own name and 5 or 10 to the others.
	/// </summary>
	private void SetupTopics()
	{
		SetupTopicEffectiveness( BFManager.JobCategory.Movies, 20, 10, 10, 5, 10, 5, 10, 5 );
		
		SetupTopicEffectiveness( BFManager.JobCategory.Fashion, 10, 20, 10, 5, 5, 10, 5, 10 );
		
		SetupTopicEffectiveness( BFManager.JobCategory.Media, 10, 10, 20, 10, 5, 5, 10, 5 );
		
		SetupTopicEffectiveness( BFManager.JobCategory.Music, 5, 5, 10, 20, 5, 10, 10, 10 );
		
		SetupTopicEffectiveness( BFManager.JobCategory.Cars, 10, 5, 5, 5, 20, 10, 10, 10 );
		
		SetupTopicEffectiveness( BFManager.JobCategory.Food, 5, 10, 5, 10, 10, 20, 5, 10 );

		SetupTopicEffectiveness( BFManager.JobCategory.Games, 10, 5, 10, 10, 10, 5, 20, 5 );
		
		SetupTopicEffectiveness( BFManager.JobCategory.Sports, 5, 10, 5, 10, 10, 10, 5, 20 );
	}
	
	/// <summary>
	/// Writes one row; the column positions follow the parameter order, movies through sports.
	/// </summary>
	private void SetupTopicEffectiveness( BFManager.JobCategory topic, int movies, int fashion, int media, int music, int cars, int food, int games, int sports )
	{
		topicEffectiveness[(int)topic, 0] = movies;
		topicEffectiveness[(int)topic, 1] = fashion;
		topicEffectiveness[(int)topic, 2] = media;
		topicEffectiveness[(int)topic, 3] = music;
		topicEffectiveness[(int)topic, 4] = cars;
		topicEffectiveness[(int)topic, 5] = food;
		topicEffectiveness[(int)topic, 6] = games;
		topicEffectiveness[(int)topic, 7] = sports;
	}
	
	/// <summary>
	/// Looks up how well the player's last topic fits the NPC's job category, or returns 30 when
	/// insider info was used.
	/// </summary>
	private int GetTopicResult()
	{
		// Cars is the fallback category when the NPC has no click component or no boyfriend
		// manager exists.
		BFManager.JobCategory npcTopic = BFManager.JobCategory.Cars;
		
		NPCClick click = mCurrentNPC.GetComponent<NPCClick>();
		BFManager bfManager = BFManager.Instance;
		if ( click != null && bfManager != null )
		{
			npcTopic = BFManager.GetJobType( click.npcJob );
		}
		
		int topicResult = 0;
		
		if ( mUsedInsiderInfo == false )
		{
			topicResult = topicEffectiveness[(int)mCurrentFlirtTopic, (int)npcTopic];
		}
		else
		{
			// perfect bonus
			topicResult = 30;
		}
		
		return topicResult;
	}
	
	/// <summary>
	/// Style pose by default; a special boss picks a random special move 25% of the time at 15
	/// health or more, and 75% of the time below 15.
	/// </summary>
	private void OpponentMove()
	{
		// default move for a simple NPC
		BattleMoveType move = BattleMoveType.StylePose;
		
		// choose new move for special npcs, higher chance to choose a special move when opponent's health is low
		if (mBattlers[1].specialBoss)
		{
			// when health is 15 or higher, 25% chance to choose special move
			if (mBattlers[1].health >= 15 && UnityEngine.Random.Range (0.0f, 1.0f) <= 0.25f)
				move = GetRandomSpecialAttack();
			// when health is less than 15, 75% chance to choose special move
			if (mBattlers[1].health < 15  && UnityEngine.Random.Range (0.0f, 1.0f) <= 0.75f)
				move = GetRandomSpecialAttack();
		}
		
		// Opponent special moves skip the stock check in BattleMove and always hit.
		BattleMove( BattlerType.Opponent, move );
	}
	
	private BattleMoveType GetRandomSpecialAttack()
	{
		// Range(0,3) yields 0 to 2, one for each of the three special moves.
		int randomSpecialMove = UnityEngine.Random.Range(0,3);
		switch(randomSpecialMove)
		{
			case 0:
				return BattleMoveType.NastyGossip;
			case 1:
				return BattleMoveType.BadHairDay;
			case 2:
				return BattleMoveType.BoyfriendMotivation;
		}
		return BattleMoveType.StylePose;
	}
	
	public MiniGameType GetCurrentMiniGameType()
	{
		return mCurrentMiniGameType;
	}
	
	/// <summary>
	/// True from BeginMiniGame until EndMiniGame resets the type.
	/// </summary>
	public bool StyleBattleModeActive()
	{
		return mCurrentMiniGameType != MiniGameType.None;
	}
	
	/// <summary>
	/// Flirting action codes 4 to 11 continue after the battle codes 0 to 3; any other category
	/// returns -1, and then no action event is logged.
	/// </summary>
	private int GetFlirtingActionIndex(BFManager.JobCategory job)
	{
		switch (job)
		{
			case BFManager.JobCategory.Movies:
				return 4;
			case BFManager.JobCategory.Fashion:
				return 5;
			case BFManager.JobCategory.Food:
				return 6;
			case BFManager.JobCategory.Games:
				return 7;
			case BFManager.JobCategory.Sports:
				return 8;
			case BFManager.JobCategory.Media:
				return 9;
			case BFManager.JobCategory.Cars:
				return 10;
			case BFManager.JobCategory.Music:
				return 11;
			default:
				return -1;
		}
	}
	
	/// <summary>
	/// Plays a named sound at full volume; with no audio listener it does nothing.
	/// </summary>
	public void PlaySound( string sound )
	{
		if ( GlobalAudioListener.instance != null )
		{
			GlobalAudioListener.instance.Play( sound, 1.0f );
		}
	}
	
	/// <summary>
	/// Sends a JSON object with the network name and "1" or "0" for isWin to the given user through
	/// the linked social account; nothing is sent when that network has no account.
	/// </summary>
	public void SendShowdownResultToFollower( SocialPlugin.SNS sns, string uid, bool isWin, FederationPlugin.OnRequestResult resultDelegate)
	{
		FederationManager.SocialAccount account = FederationManager.GetSocialAccount ( sns );
		if ( account != null )
		{
			string snsName = SocialPlugin.SNS_GetName( sns  );

			JSONObjectCollection jdata = new JSONObjectCollection();
			jdata.Add( new JSONStringValue("name"), new JSONStringValue(snsName) );
			// The flag is sent as a string, not a number.
			jdata.Add( new JSONStringValue("isWin"), new JSONStringValue(isWin ? "1" : "0") ); // "1"-pass, "0"-fail
			string data = jdata.PrettyPrint();
			
			account.SendShowdownResult( uid, data, resultDelegate );
		}
	}
}
