/*
 * Runs the on-screen side of a two-character mini-game, either a style battle or a flirting round.
 * It shows and hides groups of UI objects per screen, passes button presses to StyleBattle,
 * animates damage numbers, health bars and character clips, and fills speech bubbles and a results
 * panel. Start builds one element list for each MiniGameScreen value from Battle to
 * FlirtingResultsLose, and every show or hide call walks one of those lists. From what each method
 * reads, the expected order is PreparePlayersForMiniGame, then PrepareMiniGameUI, then the move,
 * damage and speech calls, and finally ShowResultsScreen. The exit, rematch and share handlers end
 * the game, and MovePlayersBackToWorld returns the characters. Update advances every timer each
 * frame and reports through isAnimating whether anything is still moving.
 */
using UnityEngine;
using System.Collections.Generic;

[
    AddComponentMenu("Scripts/UI/Style Battle UI Controller")
]
public class StyleBattleUIController : MonoBehaviour {
    
	/// <summary>
	/// Picks the tint for ColorButton, ChangeButtonColor and ChangeTextColor. Each switch handles
	/// only some values. A value without a case falls to the white default in ColorButton, but
	/// leaves the material colour unchanged in the two Change methods.
	/// </summary>
	public enum ButtonColor{
		Normal,
		Grey,
		Pink,
		Black
	}
	
	/// <summary>
	/// Collider whose enabled state LockInputToStyleBattle sets; Start switches it off so the scene
	/// begins unlocked.
	/// </summary>
	public BoxCollider backgroundCollider;
	
	public GameObject exitButtonRoot;
	
	/// <summary>
	/// Player bar. SetHealth feeds it a 0..1 fraction mapped through healthBarRange, and Start
	/// fills it to 1.
	/// </summary>
	public UISpriteProgressBar leftHealthBar;
	public GameObject leftHealthBarRoot;	
	
	/// <summary>
	/// Opponent bar on the battle screens. SetHealth writes the same value here and to
	/// rightAttractionBar, so both stay in step whichever one is visible.
	/// </summary>
	public UISpriteProgressBar rightHealthBar;
	public GameObject rightHealthBarRoot;
	
	/// <summary>
	/// Opponent bar used by the flirting screens (lists 3, 4 and 5). It shares its value with
	/// rightHealthBar.
	/// </summary>
	public UISpriteProgressBar rightAttractionBar;
	public GameObject rightAttractionBarRoot;
	
	public GameObject speechBubble;
	
	/// <summary>
	/// Text child found under speechBubble in Start. It stays null when no bubble is assigned, and
	/// every use checks for that.
	/// </summary>
	private SpriteText txtSpeechBubble;
	
	/// <summary>
	/// Set to true by ShowScreen and false by HideScreen. It reflects whichever of those ran last,
	/// not whether any screen is actually visible; HideResultsScreen, for example, leaves it false.
	/// </summary>
	private bool mActive = false;
	
	public Transform speechBubblePosition;
	
	/// <summary>
	/// Inspector-editable range. SetHealth maps a health fraction into it: with min 0.2 and max
	/// 0.8, a fraction of 0.5 reaches the bar as 0.5 and a fraction of 1 as 0.8.
	/// </summary>
	[System.Serializable]
	public class ProgressBarRange{
		public float min = 0f;
		public float max = 1f;
	}
	
	public ProgressBarRange healthBarRange = new ProgressBarRange();
	
	/// <summary>
	/// True while a results screen is on display. Update clears it by hiding the results when any
	/// menu opens, and sets it again when the results come back.
	/// </summary>
	private bool mResultsAreShowing = false;
	
	public GameObject button1;
	public GameObject button2;
	public GameObject button3;
	public UIButton button4;
	public GameObject button5;
	
	/// <summary>
	/// Count badges. SetItemCount shows each one only while its button's count is non-zero.
	/// </summary>
	public GameObject button2QuantityParent;
	public GameObject button3QuantityParent;
	public GameObject button5QuantityParent;
	
	/// <summary>
	/// Premium markers toggled by DisplayFreemiumIcons: btn2 follows the gossip flag, btn3 the
	/// bad-hair-day flag and btn5 the motivation flag.
	/// </summary>
	public GameObject btn2PremiumIcon;
	public GameObject btn3PremiumIcon;
	public GameObject btn5PremiumIcon;
	
	public UIButton buttonAutoWin;
	public UIButton diamondsAutoWin;
	
	/// <summary>
	/// Registered in all six screen lists. Start puts it on the Default layer, and Update keeps it
	/// at x 0, y 0 and z equal to the player's z minus 1.
	/// </summary>
	public SimpleSprite overlay;
	
	/// <summary>
	/// The two icon roots hold the floating damage numbers. Their local positions at Start become
	/// the start points of every text animation.
	/// </summary>
	public GameObject leftDamageIconRoot;
	public GameObject rightDamageIconRoot;
	public GameObject leftDamageIndicator;
	public GameObject rightDamageIndicator;
	/// <summary>
	/// Stands in for rightDamageIconRoot when the opponent takes damage outside the battle
	/// mini-game. It starts from the same position as rightDamageIconRoot.
	/// </summary>
	public GameObject rightAttractionIconRoot;
	
	public GameObject speechBubbleOverlayStylePose;
	public GameObject speechBubbleOverlayNastyGossip;
	public GameObject speechBubbleOverlayBadHairDay;
	public GameObject speechBubbleOverlayBoyfriendMotivation;
	
	public bool debugBattle;
	
	public GameObject carsButton;
	public GameObject fashionButton;
	public GameObject foodButton;
	public GameObject gamesButton;
	public GameObject mediaButton;
	public GameObject moviesButton;
	public GameObject musicButton;
	public GameObject sportsButton;
	public GameObject insiderInfoButton;
	
	/// <summary>
	/// Slot anchors for the three flirting topics. SetFlirtingButton moves the chosen topic button
	/// onto a slot and puts its label 20 units lower.
	/// </summary>
	public Transform button1Position;
	public Transform button2Position;
	public Transform button3Position;
	
	public UISprite iconCars;
	public UISprite iconFashion;
	public UISprite iconFilm;
	public UISprite iconFood;
	public UISprite iconGames;
	public UISprite iconMedia;
	public UISprite iconMusic;
	public UISprite iconSports;
	public UISprite iconSad;
	public UISprite iconHappy;
	public UISprite iconOkay;
	public UISprite iconInsiderInfo;
		
	public SpriteText button1Text;
	public SpriteText button2Text;
	public SpriteText button3Text;
	public SpriteText button4Text;
	
	public SpriteText button1TextShadow;
	public SpriteText button2TextShadow;
	public SpriteText button3TextShadow;
	public SpriteText button4TextShadow;
	
	public SpriteText liquorDiamondCostText;
	
	public GameObject resultsBox;
	public GameObject banner;
	public GameObject closeButton;
	
	public GameObject okayButtonWin;
	public GameObject okayButtonWinGray;
	public GameObject okayButtonLose;
	public SpriteText winningText;
	
	public GameObject tryAgainButton;
	
	public GameObject rewardCoin;
	public GameObject rewardXP;
	public GameObject rewardDiamond;
	public SpriteText losingText;
	
	public UIButton bannerSparkles;
	
	public SpriteText flirtingResultsText;
	
	public GameObject shareButton;
	
	/// <summary>
	/// ShowResultsScreen starts emission on a win: hearts for flirting, both sparkle emitters for
	/// battle. Close stops them all and clears their particles.
	/// </summary>
	public ParticleEmitter flirtResultsHearts;
	public ParticleEmitter battleResultsSparkles;
	public ParticleEmitter battleResultsSparkles2;
	
	
	/// <summary>
	/// Object that received the tutorial sparkle on a win. Close removes the sparkle from it, and
	/// the reference itself is kept.
	/// </summary>
	GameObject mCurrentSparkleParent = null;
	/// <summary>
	/// Values are cast to int to index mScreenElements. Only Battle to FlirtingResultsLose (0 to 5)
	/// have lists, because mNumScreens is 6. Mingling, MinglingResults and None must never reach
	/// ShowScreen or HideScreen; Update checks for None before it calls ShowScreen.
	/// </summary>
	private enum MiniGameScreen{
		Battle,
		BattleResultsWin,
		BattleResultsLose,
		Flirting,
		FlirtingResultsWin,
		FlirtingResultsLose,
		Mingling,
		MinglingResults,
		None
	}
	
	/// <summary>
	/// Survives HideResultsScreen, so Update can reopen the same results after a menu closes. Only
	/// OnClickExitResults and Rematch set it back to None.
	/// </summary>
	MiniGameScreen mCurrentResultsScreen =  MiniGameScreen.None;
	
	public Transform leftPlayerLocation;
	public Transform rightPlayerLocation;	
	
	public GameObject boyfriendMotivationFX;
	public GameObject nastyGossipFX;
	public GameObject badHairDayFX;
	public GameObject fashionTipFX;
	public GameObject stylePoseFX;
	
	public GameObject tutorialPrefab;
	
	/// <summary>
	/// Instance made from tutorialPrefab after the first battle loss. DismissTutorial destroys it.
	/// mTutorialShowed stops a second copy while this controller lives.
	/// </summary>
	private GameObject mTutorial;
	private bool mTutorialShowed;
	
	int mNumScreens = 6;
	/// <summary>
	/// One list per screen. The Add*Elements methods fill them, and the same GameObject can sit in
	/// several lists. Hiding any list therefore also hides shared pieces such as the health bar
	/// roots and overlay, even when another screen still uses them.
	/// </summary>
	private List<GameObject>[] mScreenElements;
	
	/// <summary>
	/// Recomputed from zero each Update. Any running text, bar, FX or character animation sets it
	/// for that frame, and the isAnimating property exposes it.
	/// </summary>
	private bool mIsAnimating;
	
	/// <summary>
	/// For each timer, Value counts the seconds since it started and Duration is the end time.
	/// Value / Duration is the interpolation fraction, and the flag drops once Value reaches
	/// Duration.
	/// </summary>
	private bool mIsAnimatingPlayerDamageText;
	private float mAnimatingPlayerDamageTextValue = 0f;
	private float mAnimatingPlayerDamageTextDuration = 0f;
	
	private bool mIsAnimatingOpponentDamageText;
	private float mAnimatingOpponentDamageTextValue = 0f;
	private float mAnimatingOpponentDamageTextDuration = 0f;

	/// <summary>
	/// Begin points are read in Start. End points are recomputed on each DamageAnimation as 10
	/// units up and 10 sideways from the begin point.
	/// </summary>
	private Vector3 mPlayerTextBegin = new Vector3( 0, 0, 0 );
	private Vector3 mPlayerTextEnd = new Vector3( 0, 0, 0 );
	
	private Vector3 mOpponentTextBegin = new Vector3( 0, 0, 0 );
	private Vector3 mOpponentTextEnd = new Vector3( 0, 0, 0 );
	
	/// <summary>
	/// Local positions of the face icons at Start. SpeechBubble adds them to the overlay position,
	/// so each face keeps its authored offset from the bubble.
	/// </summary>
	Vector3 mInitialHappyFacePos;
	Vector3 mInitialOkayFacePos;
	Vector3 mInitialSadFacePos;
	
	/// <summary>
	/// These fields hold raw health values, not fractions. Update divides the interpolated value by
	/// 30 before passing it to SetHealth.
	/// </summary>
	private bool mIsAnimatingPlayerHealthBar;
	private float mAnimatingPlayerHealthBegin = 0f;
	private float mAnimatingPlayerHealthEnd = 0f;
	private float mAnimatingPlayerHealthValue = 0f;
	private float mAnimatingPlayerHealthDuration = 0f;

	private bool mIsAnimatingOpponentHealthBar;
	private float mAnimatingOpponentHealthBegin = 0f;
	private float mAnimatingOpponentHealthEnd = 0f;
	private float mAnimatingOpponentHealthValue = 0f;
	private float mAnimatingOpponentHealthDuration = 0f;
	
	/// <summary>
	/// Colour of the coin reward text as authored. It is read once in Start and handed to the three
	/// reward display helpers.
	/// </summary>
	private Color mOriginalCoinTextColour = Color.white;
	
	/// <summary>
	/// Set by the first controller whose Start runs; later ones leave it alone. OnDestroy clears it
	/// only when the destroyed object is that instance.
	/// </summary>
	static StyleBattleUIController mInstance = null;
	
    public static StyleBattleUIController Instance 
    {
        get 
        {
            return mInstance;
        }
    }
	
	//-------------------------------------
    public bool IsActive() { return mActive; }
	
    //-------------------------------------
    public bool isAnimating { get { return mIsAnimating; } }
	
	//-------------------------------------------
	void OnDestroy()
	{
        // A second, non-singleton copy being destroyed must not null out the live instance.
        if(mInstance == this)
        {
                mInstance = null;
		}
    }
	
	
	//-------------------------------------------
	void Start()
	{
		if(mInstance == null)
		{
			mInstance = this;
		}
		
		// iconHappy, iconOkay, iconSad and rewardCoin are used here without null checks, so Start
		// needs all four assigned.
		mInitialHappyFacePos = iconHappy.gameObject.transform.localPosition;
		mInitialOkayFacePos  = iconOkay.gameObject.transform.localPosition;
		mInitialSadFacePos  = iconSad.gameObject.transform.localPosition;
		
		// Creates an empty list for every screen before the Add*Elements calls and Close walk
		// them.
		mScreenElements = new List<GameObject>[mNumScreens];
		
		for( int i = 0; i < mNumScreens; ++i)
		{
			mScreenElements[i] = new List<GameObject>();
		}
		
		if( speechBubble != null ) 
		{
			txtSpeechBubble = speechBubble.GetComponentInChildren<SpriteText>();
		}
		
		SpriteText coinText = rewardCoin.GetComponentInChildren<SpriteText>();
		if( null != coinText )
		{
			mOriginalCoinTextColour = coinText.color;
		}
		// GetRandomFlirtingTopic reads both lists, so they must exist before RandomizeFlirtButtons
		// runs.
		topicsTaken = new List<BFManager.JobCategory>();
		topicsTakenLastRound = new List<BFManager.JobCategory>();
		
		// Slot 0 holds the player and slot 1 the NPC, as PrepareMiniGameUI fills them.
		// AnimateCharacter and PlaySequence index these arrays with (int)BattlerType.
		mIsAnimatingCharacter = new bool[2];
		mAnimatingCharacterValue = new float[2];
		mAnimatingCharacterDuration = new float[2];
		mAnimatingCharacter = new GameObject[2];

		if( leftHealthBar )
		{
			leftHealthBar.SetValue( 1f );
		}
		
		if( rightHealthBar )
		{
			rightHealthBar.SetValue( 1f );
		}
		
		// Registers each screen's objects, then Close deactivates everything registered, so no
		// screen shows until ShowScreen or ShowResultsScreen is called.
		AddBattleElements();
		AddResultsElements();
		AddFlirtingElements();
		
		Close();
		
		if( backgroundCollider )
		{
			backgroundCollider.enabled = false;	
		}
		
		if( leftDamageIconRoot )
		{
			// These begin points are read after Close has deactivated the roots. Deactivation
			// leaves localPosition alone, so the authored spots are kept.
			mPlayerTextBegin = leftDamageIconRoot.transform.localPosition;
		}
		
		if( rightDamageIconRoot )
		{
			mOpponentTextBegin = rightDamageIconRoot.transform.localPosition;
		}
		
		mIsAnimating = false;
		
		if( overlay )
		{
			overlay.gameObject.layer = LayerMask.NameToLayer("Default");	
       	}
	}
	
	//-------------------------------------------
	void Update () 
	{	
		// When a menu opens over a results screen, the results are hidden but
		// mCurrentResultsScreen is kept. Once no menu is active, the next branch shows them again,
		// provided a mini-game is still running.
		if (MenuController.IsAnyMenuActive()) 
		{
			if(mResultsAreShowing)
			{
				HideResultsScreen();
			}
		}
		else if ( !mResultsAreShowing && mCurrentResultsScreen != MiniGameScreen.None && StyleBattle.Instance 
			&& StyleBattle.Instance.currentMiniGameType != StyleBattle.MiniGameType.None )
		{
			ShowScreen(mCurrentResultsScreen);
			mResultsAreShowing = true;
		}
		
		// Cleared every frame; the blocks below set it again only for animations still in
		// progress.
		mIsAnimating = false;
		
		if( mIsAnimatingPlayerDamageText )
		{
			mIsAnimating = true;
			
			mAnimatingPlayerDamageTextValue += Time.deltaTime;
			
			// Vector3.Lerp clamps its fraction to 0..1, so the frame that overshoots lands exactly
			// on the end point. Example: begin (0,0,0), end (-10,10,0), 0.8 s into 1.6 s gives
			// (-5,5,0).
			leftDamageIconRoot.transform.localPosition = Vector3.Lerp( mPlayerTextBegin, mPlayerTextEnd, mAnimatingPlayerDamageTextValue / mAnimatingPlayerDamageTextDuration );
			
			// Finishing either side's text animation deactivates both sides' icon roots, the
			// attraction icon and both damage indicators.
			if(mAnimatingPlayerDamageTextValue >= mAnimatingPlayerDamageTextDuration)
			{
				if( null != leftDamageIconRoot )
				{
					leftDamageIconRoot.SetActiveRecursively(false);
				}
				
				if( null != rightDamageIconRoot )
				{
					rightDamageIconRoot.SetActiveRecursively(false);
				}
				
				if( null != rightAttractionIconRoot )
				{
					rightAttractionIconRoot.SetActiveRecursively(false);
				}
				
				if( null != leftDamageIndicator )
				{
					leftDamageIndicator.SetActiveRecursively(false);
				}
				
				if( null != rightDamageIndicator )
				{
					rightDamageIndicator.SetActiveRecursively(false);
				}
				
				mIsAnimatingPlayerDamageText = false;
			}
		}
		
		// Both opponent roots move together because DamageAnimation shows only one of them,
		// depending on the mini-game type. The other one is inactive and moves unseen.
		if( mIsAnimatingOpponentDamageText )
		{
			mIsAnimating = true;
			
			mAnimatingOpponentDamageTextValue += Time.deltaTime;
			
			if( rightDamageIconRoot )
			{
				rightDamageIconRoot.transform.localPosition = Vector3.Lerp( mOpponentTextBegin, mOpponentTextEnd, mAnimatingOpponentDamageTextValue / mAnimatingOpponentDamageTextDuration );
			}
			
			if( rightAttractionIconRoot )
			{
				rightAttractionIconRoot.transform.localPosition = Vector3.Lerp( mOpponentTextBegin, mOpponentTextEnd, mAnimatingOpponentDamageTextValue / mAnimatingOpponentDamageTextDuration );
			}
			
			if(mAnimatingOpponentDamageTextValue >= mAnimatingOpponentDamageTextDuration)
			{
				if( null != leftDamageIconRoot )
				{
					leftDamageIconRoot.SetActiveRecursively(false);
				}
				
				if( null != rightDamageIconRoot )
				{
					rightDamageIconRoot.SetActiveRecursively(false);
				}
				
				if( null != rightAttractionIconRoot )
				{
					rightAttractionIconRoot.SetActiveRecursively(false);
				}
				
				if( null != leftDamageIndicator )
				{
					leftDamageIndicator.SetActiveRecursively(false);
				}
				
				if( null != rightDamageIndicator )
				{
					rightDamageIndicator.SetActiveRecursively(false);
				}
				
				mIsAnimatingOpponentDamageText = false;
			}
		}
		
		if( mIsAnimatingPlayerHealthBar )
		{
			mIsAnimating = true;
			
			mAnimatingPlayerHealthValue += Time.deltaTime;
			
			// Example: begin 30, end 24, duration 0.5. At 0.25 s, Mathf.Lerp gives 27, and 27 / 30
			// = 0.9 is sent to SetHealth. The clamped Lerp holds the last frame at 24 / 30 = 0.8.
			SetHealth( StyleBattle.BattlerType.Player, Mathf.Lerp( mAnimatingPlayerHealthBegin, mAnimatingPlayerHealthEnd, mAnimatingPlayerHealthValue / mAnimatingPlayerHealthDuration ) / 30f );
			
			if(mAnimatingPlayerHealthValue >= mAnimatingPlayerHealthDuration)
			{
				mIsAnimatingPlayerHealthBar = false;
			}
		}
		
		if( mIsAnimatingOpponentHealthBar )
		{
			mIsAnimating = true;
			
			mAnimatingOpponentHealthValue += Time.deltaTime;
			
			SetHealth( StyleBattle.BattlerType.Opponent, Mathf.Lerp( mAnimatingOpponentHealthBegin, mAnimatingOpponentHealthEnd, mAnimatingOpponentHealthValue / mAnimatingOpponentHealthDuration ) / 30f );
			
			if(mAnimatingOpponentHealthValue >= mAnimatingOpponentHealthDuration)
			{
				mIsAnimatingOpponentHealthBar = false;
			}
		}
		
		// The effect made by CreateBattleFX keeps the frame marked as animating until its IsDone
		// reports true. The character timers below can still set the flag afterwards.
		if( mBattleFX != null )
		{
			mIsAnimating = !mBattleFX.IsDone();
		}
		
		// AnimateCharacter starts these timers. When one expires, StopAnimation puts that
		// character back into the idle or talking loop for the current mini-game.
		if( mIsAnimatingCharacter[0] )
		{
			mIsAnimating = true;
			
			mAnimatingCharacterValue[0] += Time.deltaTime;
			
			if(mAnimatingCharacterValue[0] >= mAnimatingCharacterDuration[0])
			{
				StopAnimation(mAnimatingCharacter[0]);
				
				mIsAnimatingCharacter[0] = false;
			}
		}
		
		if( mIsAnimatingCharacter[1] )
		{
			mIsAnimating = true;
			
			mAnimatingCharacterValue[1] += Time.deltaTime;
			
			if(mAnimatingCharacterValue[1] >= mAnimatingCharacterDuration[1])
			{
				StopAnimation(mAnimatingCharacter[1]);
				
				mIsAnimatingCharacter[1] = false;
			}
		}
		
		// Keeps the overlay centred at x 0, y 0 and one unit below the player's z, so it follows
		// the player's depth every frame.
		if( overlay != null && Player.Instance != null )
		{
			GameObject playerObject = Player.Instance.gameObject;
			GameObject overlayObject = overlay.gameObject;
	
			overlayObject.transform.position = new Vector3( 0, 0 , playerObject.transform.position.z - 1f );
		}
	}
	
	//-------------------------------------------
	void Button1()
	{
		// During the battle tutorial stage, a press first clears the tutorial pointer and overlay,
		// then sends the move.
		if(StyleBattle.Instance.tutorialMode && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Battle)
		{
			TutorialBattleController.Instance.MoveAwayTutorial();
			TutorialBattleController.Instance.RemoveOverLay();
		}
		if( StyleBattle.Instance != null )
		{
			StyleBattle.Instance.BattleMove( StyleBattle.BattlerType.Player, StyleBattle.BattleMoveType.StylePose );
		}
	}
	
	//-------------------------------------------
	void Button2()
	{
		// Same tutorial clean-up as Button1, followed by the NastyGossip move.
		if(StyleBattle.Instance.tutorialMode && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Battle)
		{
			TutorialBattleController.Instance.MoveAwayTutorial();
			TutorialBattleController.Instance.RemoveOverLay();
		}
		if( StyleBattle.Instance != null )
		{
			StyleBattle.Instance.BattleMove( StyleBattle.BattlerType.Player, StyleBattle.BattleMoveType.NastyGossip );
		}
	}
	
	//-------------------------------------------
	void Button3()
	{
		if( StyleBattle.Instance != null )
		{
			StyleBattle.Instance.BattleMove( StyleBattle.BattlerType.Player, StyleBattle.BattleMoveType.BadHairDay );
		}
	}
	
	//-------------------------------------------
	void Button4()
	{
		if( StyleBattle.Instance != null )
		{
			StyleBattle.Instance.BattleMove( StyleBattle.BattlerType.Player, StyleBattle.BattleMoveType.FashionTip );
		}
	}
	
	//-------------------------------------------
	void Button5()
	{
		if( StyleBattle.Instance != null )
		{
			StyleBattle.Instance.BattleMove( StyleBattle.BattlerType.Player, StyleBattle.BattleMoveType.BoyfriendMotivation );
		}
	}
	
	//-------------------------------------------
	public void ButtonAutoWin()
	{
		// Charges one diamond before sending the AutoWin move. A failed spend returns with no move
		// sent.
		if( StyleBattle.Instance != null )
		{
			PlayerStats playerStats = PlayerStats.Instance;
			if( null != playerStats )
			{
				if( !playerStats.SpendDiamonds( 1 ) )
				{
					return;
				}
			}
			if( StyleBattle.Instance != null )
			{
				StyleBattle.Instance.BattleMove( StyleBattle.BattlerType.Player, StyleBattle.BattleMoveType.AutoWin );
			}
		}
	}
	
	//-------------------------------------------
	void FlirtCars()
	{
		// Each Flirt handler sends one fixed topic to StyleBattle.FlirtingMove and keeps nothing
		// locally.
		if( StyleBattle.Instance != null )
		{
			StyleBattle.Instance.FlirtingMove( BFManager.JobCategory.Cars );
		}
	}
	
	//-------------------------------------------
	void FlirtFood()
	{
		if( StyleBattle.Instance != null )
		{
			StyleBattle.Instance.FlirtingMove( BFManager.JobCategory.Food );
		}
	}
	
	//-------------------------------------------
	void FlirtMedia()
	{
		if( StyleBattle.Instance != null )
		{
			StyleBattle.Instance.FlirtingMove( BFManager.JobCategory.Media );
		}
	}
	
	//-------------------------------------------
	void FlirtSports()
	{
		if( StyleBattle.Instance != null )
		{
			StyleBattle.Instance.FlirtingMove( BFManager.JobCategory.Sports );
		}
	}
	
	//-------------------------------------------
	void FlirtMovies()
	{
		if( StyleBattle.Instance != null )
		{
			StyleBattle.Instance.FlirtingMove( BFManager.JobCategory.Movies );
		}
	}
	
	//-------------------------------------------
	void FlirtGames()
	{
		if( StyleBattle.Instance != null )
		{
			StyleBattle.Instance.FlirtingMove( BFManager.JobCategory.Games );
		}
	}
	
	//-------------------------------------------
	void FlirtMusic()
	{
		if( StyleBattle.Instance != null )
		{
			StyleBattle.Instance.FlirtingMove( BFManager.JobCategory.Music );
		}
	}
	
	//-------------------------------------------
	void FlirtFashion()
	{
		if( StyleBattle.Instance != null )
		{
			StyleBattle.Instance.FlirtingMove( BFManager.JobCategory.Fashion );
			// In the flirting tutorial, the tutorial object is destroyed immediately after the
			// Fashion topic is played.
			if(StyleBattle.Instance.tutorialFlirting && TutorialUIController.Instance && StyleBattle.Instance && StyleBattle.Instance.battleTutorial!=null)
			{
				GameObject.DestroyImmediate(StyleBattle.Instance.battleTutorial);
			}
		}
	}
	
	//-------------------------------------------
	void FlirtInsiderInfo()
	{
		// The confirm callback is named by the string "UseInsiderInfo", so renaming that method
		// silently breaks the popup.
		WarningPopUp.Show( LocalizationText.GetText( "NEWFEATURES_TEXT_2" ), LocalizationText.GetText( "FLIRTING_TOPIC_9" ), LocalizationText.GetText( "GLOBAL_NO" ), LocalizationText.GetText( "GLOBAL_YES" ), null, MessageBox.IconType.None, false, this, null, "UseInsiderInfo", null, null, -1, UIButtonColor.ColorType.Purple, UIButtonColor.ColorType.Green, UIButtonColor.ColorType.Red, 0, Consumable.CostType.Diamonds, null, false, true, false, null, null, null );
	}
	
	//-------------------------------------------
	void UseInsiderInfo()
	{

		PlaySound( "sfx_menu_premium_purchase" );

		if(StyleBattle.Instance != null)
		{
			// Sends topic None with the two flags as given, unlike the topic buttons, which use
			// the one-argument call.
			StyleBattle.Instance.FlirtingMove( BFManager.JobCategory.None, true, false );
		}
	}
	
	//-------------------------------------------
	public void RandomizeFlirtButtons()
	{
		// All eight topic buttons are hidden first, so only the three placed by SetFlirtingButton
		// end up visible.
		HideFlirtingButtons();
		
		topicsTaken.Clear();
		
		// Each draw adds its pick to topicsTaken, so the three topics differ from each other and
		// from the previous round's three.
		flirtingTopic1 = GetRandomFlirtingTopic();
		flirtingTopic2 = GetRandomFlirtingTopic();
		flirtingTopic3 = GetRandomFlirtingTopic();
		
		// The round's picks replace the previous ones, so the next call excludes exactly these
		// three. The picks are recorded even in the tutorial branch, where other topics are shown.
		topicsTakenLastRound.Clear();
		topicsTakenLastRound.Add( flirtingTopic1 );
		topicsTakenLastRound.Add( flirtingTopic2 );
		topicsTakenLastRound.Add( flirtingTopic3 );

		// the flirting tutorial always offers the same fixed topics
		if(StyleBattle.Instance.tutorialFlirting)
		{
			SetFlirtingButton( BFManager.JobCategory.Music, 1 );
			SetFlirtingButton( BFManager.JobCategory.Fashion, 2 );
			SetFlirtingButton( BFManager.JobCategory.Food, 3 );
		}
		else
		{
			SetFlirtingButton( flirtingTopic1, 1 );
			SetFlirtingButton( flirtingTopic2, 2 );
			SetFlirtingButton( flirtingTopic3, 3 );
		}
	}
	
	//-------------------------------------------
	private void HideFlirtingButtons()
	{
		// Leaves insiderInfoButton untouched; its visibility depends only on the flirting screen
		// list.
		if( null != carsButton )
		{
			carsButton.SetActiveRecursively( false );
		}
		
		if( null != fashionButton )
		{
			fashionButton.SetActiveRecursively( false );
		}
		
		if( null != foodButton )
		{
			foodButton.SetActiveRecursively( false );
		}
		
		if( null != gamesButton )
		{
			gamesButton.SetActiveRecursively( false );
		}
		
		if( null != mediaButton )
		{
			mediaButton.SetActiveRecursively( false );
		}
		
		if( null != moviesButton )
		{
			moviesButton.SetActiveRecursively( false );
		}
		
		if( null != musicButton )
		{
			musicButton.SetActiveRecursively( false );
		}
		
		if( null != sportsButton )
		{
			sportsButton.SetActiveRecursively( false );
		}
	}
	
	//-------------------------------------------
	private void SetFlirtingButton( BFManager.JobCategory topic, int button )
	{
		// Stays at the origin if button is not 1, 2 or 3, and the topic's button is then moved
		// there.
		Vector3 buttonPosition = new Vector3( 0, 0 , 0 );
		
		// Every button label is unhidden on each call, so labels hidden by Close come back as soon
		// as the first slot is set.
		if( button1Text )
		{
			button1Text.Hide(false);
		}
		
		if( button1TextShadow )
		{
			button1TextShadow.Hide(false);
		}
		
		if( button2Text )
		{
			button2Text.Hide(false);
		}
		
		if( button2TextShadow )
		{
			button2TextShadow.Hide(false);
		}
		
		if( button3Text )
		{
			button3Text.Hide(false);
		}
		
		if( button3TextShadow )
		{
			button3TextShadow.Hide(false);
		}
		
		if( button4Text )
		{
			button4Text.Hide(false);
		}
		
		if( button4TextShadow )
		{
			button4TextShadow.Hide(false);
		}
		
		if( liquorDiamondCostText)
		{
			liquorDiamondCostText.Hide(false);
		}
		
		switch( button )
		{
			case 1:		
				buttonPosition = button1Position.transform.localPosition;
					
				if( button1Text )
				{
					button1Text.Text = BFManager.GetFlirtingTopicAsString( topic );
					// The label sits 20 units below the slot anchor the topic button is moved to.
					button1Text.transform.localPosition = (buttonPosition + new Vector3( 0f, -20f, 0f ));
				}
				
				if( button1TextShadow )
				{
					button1TextShadow.Text = BFManager.GetFlirtingTopicAsString( topic );
				}
			break;
			
			case 2:		
				buttonPosition = button2Position.transform.localPosition;
				
				if( button2Text )
				{
					button2Text.Text = BFManager.GetFlirtingTopicAsString( topic );
					button2Text.transform.localPosition = (buttonPosition + new Vector3( 0f, -20f, 0f ));
				}
				
				if( button2TextShadow )
				{
					button2TextShadow.Text = BFManager.GetFlirtingTopicAsString( topic );
				}
			break;
			
			case 3:		
				buttonPosition = button3Position.transform.localPosition;
				
				if( button3Text )
				{
					button3Text.Text = BFManager.GetFlirtingTopicAsString( topic );
					button3Text.transform.localPosition = (buttonPosition + new Vector3( 0f, -20f, 0f ));
				}
				
				if( button3TextShadow )
				{
					button3TextShadow.Text = BFManager.GetFlirtingTopicAsString( topic );
				}
			break;
		}
		
		// A topic with no case here, such as None, activates and moves no button.
		switch( topic )
		{
			case BFManager.JobCategory.Cars:	
				if( null != carsButton )
				{
					carsButton.SetActiveRecursively( true );
				}
				
				if( null != carsButton )
				{
					carsButton.transform.localPosition = buttonPosition;
				}
			break;
			
			case BFManager.JobCategory.Fashion:	
				if( null != fashionButton )
				{
					fashionButton.SetActiveRecursively( true );
				}
				
				if( null != fashionButton )
				{
					fashionButton.transform.localPosition = buttonPosition;
				}
			break;
			
			case BFManager.JobCategory.Food:	
				if( null != foodButton )
				{
					foodButton.SetActiveRecursively( true );
				}
				
				if( null != foodButton )
				{
					foodButton.transform.localPosition = buttonPosition;
				}
			break;
			
			case BFManager.JobCategory.Games:	
				if( null != gamesButton )
				{
					gamesButton.SetActiveRecursively( true );
				}
				
				if( null != gamesButton )
				{
					gamesButton.transform.localPosition = buttonPosition;
				}
			break;
			
			case BFManager.JobCategory.Media:	
				if( null != mediaButton )
				{
					mediaButton.SetActiveRecursively( true );
				}
				
				if( null != mediaButton )
				{
					mediaButton.transform.localPosition = buttonPosition;
				}
			break;
			
			case BFManager.JobCategory.Movies:	
				if( null != moviesButton )
				{
					moviesButton.SetActiveRecursively( true );
				}
				
				if( null != moviesButton )
				{
					moviesButton.transform.localPosition = buttonPosition;
				}
			break;
			
			case BFManager.JobCategory.Music:	
				if( null != musicButton )
				{
					musicButton.SetActiveRecursively( true );
				}
				
				if( null != musicButton )
				{
					musicButton.transform.localPosition = buttonPosition;
				}
			break;
			
			case BFManager.JobCategory.Sports:	
				if( null != sportsButton )
				{
					sportsButton.SetActiveRecursively( true );
				}
				
				if( null != sportsButton )
				{
					sportsButton.transform.localPosition = buttonPosition;
				}
			break;
		}
	}
	
	//-------------------------------------------
	BFManager.JobCategory GetRandomFlirtingTopic()
	{
		// Keeps drawing until a category is in neither taken list. With eight values and at most
		// six excluded (three last round plus up to two already picked), at least two remain free
		// on every draw.
		BFManager.JobCategory randomTopic = BFManager.JobCategory.Cars;
		
		while( true )
		{
			// Random.Range with int arguments excludes the upper bound, so the cast sees the
			// values 0 to 7.
			randomTopic = (BFManager.JobCategory)UnityEngine.Random.Range( 0, 8 );
			
			if( !topicsTaken.Contains( randomTopic ) && 
				!topicsTakenLastRound.Contains( randomTopic ) )
			{
				topicsTaken.Add( randomTopic );
				break;
			}
		}
		
		return randomTopic;
	}
	
	//-------------------------------------------
	public void DisableButtons()
	{		
		// Greys every label and the diamond cost text. The five battle buttons are only
		// recoloured, while the exit, topic and insider buttons also lose their colliders.
		ChangeTextColor( button1Text, ButtonColor.Grey );
		ChangeTextColor( button2Text, ButtonColor.Grey );
		ChangeTextColor( button3Text, ButtonColor.Grey );
		ChangeTextColor( button4Text, ButtonColor.Grey );
		
		ChangeTextColor( button1TextShadow, ButtonColor.Grey );
		ChangeTextColor( button2TextShadow, ButtonColor.Grey );
		ChangeTextColor( button3TextShadow, ButtonColor.Grey );
		ChangeTextColor( button4TextShadow, ButtonColor.Grey );
		
		ChangeTextColor( liquorDiamondCostText, ButtonColor.Grey );
		
		DisableButton( button1 );
		DisableButton( button2 );
		DisableButton( button3 );
		DisableButton( button5 );
		DisableButton( exitButtonRoot );
		
		DisableButtonClicking( exitButtonRoot );
		
		DisableButton( carsButton );
		DisableButtonClicking( carsButton );
		
		DisableButton( fashionButton );
		DisableButtonClicking( fashionButton );
		
		DisableButton( foodButton );
		DisableButtonClicking( foodButton );
		
		DisableButton( gamesButton );
		DisableButtonClicking( gamesButton );
		
		DisableButton( mediaButton );
		DisableButtonClicking( mediaButton );
		
		DisableButton( moviesButton );
		DisableButtonClicking( moviesButton );
		
		DisableButton( musicButton );
		DisableButtonClicking( musicButton );
		
		DisableButton( sportsButton );
		DisableButtonClicking( sportsButton );
		
		DisableButton( insiderInfoButton );
		DisableButtonClicking( insiderInfoButton );
	}
	
	//-------------------------------------------
	public void EnableButtons()
	{
		// Labels return to white. Shadows are passed Black, a colour ChangeTextColor has no case
		// for.
		ChangeTextColor( button1Text, ButtonColor.Normal );
		ChangeTextColor( button2Text, ButtonColor.Normal );
		ChangeTextColor( button3Text, ButtonColor.Normal );
		ChangeTextColor( button4Text, ButtonColor.Normal );
		
		ChangeTextColor( button1TextShadow, ButtonColor.Black );
		ChangeTextColor( button2TextShadow, ButtonColor.Black );
		ChangeTextColor( button3TextShadow, ButtonColor.Black );
		ChangeTextColor( button4TextShadow, ButtonColor.Black );
		
		ChangeTextColor( liquorDiamondCostText, ButtonColor.Normal );
		
		EnableButton( button1, null );
		EnableButton( button2, null );
		EnableButton( button3, null );
		EnableButton( button5, null );
		EnableButton( exitButtonRoot, null );
		
		EnableButton( carsButton, null );
		EnableButton( fashionButton, null );
		EnableButton( foodButton, null );
		EnableButton( gamesButton, null );
		EnableButton( mediaButton, null );
		EnableButton( moviesButton, null );
		EnableButton( musicButton, null );
		EnableButton( sportsButton, null );
		
		// The insider button gets a pink outline; its body stays Normal.
		EnableButton( insiderInfoButton, null, ButtonColor.Pink );
	}
	
	//-------------------------------------------
	public void EnableButton( GameObject btn, SpriteText text, ButtonColor outlineColor )
	{
		// Recolouring happens only when btn is set. Collider enabling runs regardless and checks
		// for null itself.
		if( btn )
		{
			ColorButton( btn, ButtonColor.Normal, outlineColor );
		}
		
		if( text )
		{
			ChangeTextColor( text, ButtonColor.Normal );
		}
		
		EnableButtonClicking( btn );
	}
	
	//-------------------------------------------
	public void EnableButton( GameObject btn, SpriteText text )
	{
		EnableButton( btn, text, ButtonColor.Normal );
	}
	
	//-------------------------------------------
	public void EnableButtonClicking( GameObject btn )
	{
		if( btn != null)
		{
			// The true argument includes inactive children, so colliders on hidden parts of the
			// button are switched back on as well.
			BoxCollider[] colliders = btn.GetComponentsInChildren<BoxCollider>( true );
			
			foreach( BoxCollider col in colliders )
			{
				col.enabled = true;
			}
		}
	}
	
	//-------------------------------------------
	public void DisplayFreemiumIcons( bool badhairday, bool gossip, bool motivation )
	{
		if( btn3PremiumIcon )
		{
			btn3PremiumIcon.SetActiveRecursively( badhairday );
		}
		
		if( btn2PremiumIcon )
		{
			btn2PremiumIcon.SetActiveRecursively( gossip );
		}
		
		if( btn5PremiumIcon )
		{
			btn5PremiumIcon.SetActiveRecursively( motivation );
		}
	}
	
	//-------------------------------------------
	public void DisableButton( GameObject btn )
	{
		if( btn != null)
		{
			// Half-grey at half alpha. It is applied to every UIWidget under the button, including
			// inactive ones, without looking at WidgetPreviousColor.
			Color color = new Color( 0.5f, 0.5f, 0.5f, 0.5f );
			
			UIWidget[] spriteTextRenderers = btn.GetComponentsInChildren<UIWidget>( true );
			
			if( null != spriteTextRenderers )
			{
				 foreach( UIWidget spriteText in spriteTextRenderers )
				 {
					spriteText.color = color;
				 }
			}
		}
	}
	
	//-------------------------------------------
	public void DisableButtonClicking( GameObject btn )
	{
		if( btn != null)
		{
			BoxCollider[] colliders = btn.GetComponentsInChildren<BoxCollider>( true );
			
			if( null != colliders )
			{
				foreach( BoxCollider col in colliders )
				{
					col.enabled = false;
				}
			}
		}
	}
	
	//-------------------------------------------
	public void ColorButton( GameObject btn, ButtonColor color )
	{
		// Uses the same colour for the body and the outline.
		ColorButton( btn, color, color );
	}
	
	//-------------------------------------------
	public void ColorButton( GameObject btn, ButtonColor buttonC, ButtonColor outlineC )
	{
		if( btn != null)
		{
			Color color;
			switch(buttonC)
			{
				case ButtonColor.Grey:
					color = new Color( 0.5f, 0.5f, 0.5f, 0.5f );
				break;
				case ButtonColor.Pink:
					color = new Color( 1f, 0.55f , 0.82f );
				break;
				default:
					color = new Color( 1f, 1f, 1f, 1f );
				break;
			}
			Color outlineColor;
			switch(outlineC)
			{
				case ButtonColor.Grey:
					outlineColor = new Color( 0.5f, 0.5f, 0.5f, 0.5f );
					break;
				case ButtonColor.Pink:
					outlineColor = new Color( 1f, 0.55f , 0.82f );
					break;
				default:
					outlineColor = new Color( 1f, 1f, 1f, 1f );
					break;
			}
			UIWidget[] sprites = btn.GetComponentsInChildren<UIWidget>( true );
			
			if( null != sprites )
			{
				foreach( UIWidget sprite in sprites )
				{
					// Only a widget whose GameObject is named exactly "Outline" takes the outline
					// colour; every other widget takes the body colour.
					Color c = (sprite.gameObject.name == "Outline") ? outlineColor : color;
					// A WidgetPreviousColor component overrides both computed colours, and its
					// stored previousColor is applied instead.
					WidgetPreviousColor previousDisplay = sprite.GetComponent<WidgetPreviousColor>();
					
					if( null != previousDisplay )
					{
						sprite.color = previousDisplay.previousColor;
					}
					else
					{
						sprite.color = c;
					}
				}
			}
			
			// Labels go black for every colour except Grey, which uses the same half-grey as the
			// disabled body.
			Color textColor;
			switch(buttonC)
			{
				case ButtonColor.Grey:
					textColor = new Color( 0.5f, 0.5f, 0.5f, 0.5f );
					break;
				default:
					textColor = new Color( 0f, 0f, 0f, 1f );
					break;
			}
			SpriteText[] texts = btn.GetComponentsInChildren<SpriteText>( true );
			
			if( null != texts )
			{
				foreach( SpriteText txt in texts )
				{
					txt.color = textColor;
				}
			}
		}
	}
	
	//-------------------------------------------
	private void ChangeButtonColor( UIButton button, ButtonColor color )
	{
		// Tints every MeshRenderer material under the button. Only Grey and Normal change
		// anything.
		if( button != null)
		{
			MeshRenderer[] mr = button.gameObject.GetComponentsInChildren<MeshRenderer>();
			
			foreach( MeshRenderer meshRenderer in mr )
			{
				if( meshRenderer && meshRenderer.material )
				{
					switch( color )
					{
						case ButtonColor.Grey:
							meshRenderer.material.color = new Color( 0.5f, 0.5f, 0.5f, 0.5f );
						break;
						
						case ButtonColor.Normal:
							meshRenderer.material.color = new Color( 1f, 1f, 1f, 1f );
						break;
					}
				}
			}
		}
	}
	
	//-------------------------------------------
	private void ChangeTextColor( SpriteText text, ButtonColor color )
	{
		if( text != null)
		{
			// Sets the material colour of the text's renderers. Grey here is darker (0.3) than the
			// 0.5 grey used for button bodies.
			MeshRenderer[] mr = text.gameObject.GetComponentsInChildren<MeshRenderer>();
			
			foreach( MeshRenderer meshRenderer in mr )
			{
				if( meshRenderer && meshRenderer.material )
				{
					switch( color )
					{
						case ButtonColor.Grey:
							meshRenderer.material.color = new Color( 0.3f, 0.3f, 0.3f, 0.5f );
						break;
						
						case ButtonColor.Normal:
							meshRenderer.material.color = new Color( 1f, 1f, 1f, 1f );
						break;
					}
				}
			}
		}
	}
	
	//-------------------------------------------
	public void SetItemCount( int whichButton, int howMany )
	{
		// Case 1 writes only the first active SpriteText. Cases 2, 3 and 5 write every SpriteText,
		// including inactive ones, and show the count badge only for a non-zero count. Any other
		// number does nothing.
		switch( whichButton )
		{
			case 1:
				if( button1 != null)
				{
					SpriteText text  = button1.GetComponentInChildren<SpriteText>();
					
					if( null != text )
					{
						text.Text = howMany.ToString();
					}
				}
			break;
			
			case 2:
				if( button2 != null)
				{
					SpriteText[] text  = button2.GetComponentsInChildren<SpriteText>( true );
					
					if( null != text )
					{
						foreach( SpriteText txt in text )
						{
							txt.Text = howMany.ToString();
						}
					}
					
					if( null != button2QuantityParent )
					{
						// Example: SetItemCount(2, 0) writes "0" but hides button2QuantityParent;
						// a count of 3 writes "3" and shows it.
						UITools.EnableRecursive( button2QuantityParent, 0 != howMany );
					}
				}
			break;
			
			case 3:

				if( button3 != null)
				{
					SpriteText[] text  = button3.GetComponentsInChildren<SpriteText>( true );
					
					if( null != text )
					{
						foreach( SpriteText txt in text )
						{
							txt.Text = howMany.ToString();
						}
					}
					
					if( null != button3QuantityParent )
					{
						UITools.EnableRecursive( button3QuantityParent, 0 != howMany );
					}
				}
			break;
			
			case 5:
				if( button5 != null)
				{	
					SpriteText[] text  = button5.GetComponentsInChildren<SpriteText>( true );
					
					if( null != text )
					{
						foreach( SpriteText txt in text )
						{
							txt.Text = howMany.ToString();
						}
					}
					
					if( null != button5QuantityParent )
					{
						UITools.EnableRecursive( button5QuantityParent, 0 != howMany );
					}
				}
			break;
		}
	}
	
	//-------------------------------------------
	public void SetHealth( StyleBattle.BattlerType who, float h )
	{
		// The player fills the left bar. Any other BattlerType fills both right-hand bars with the
		// same mapped value.
		if( who == StyleBattle.BattlerType.Player )
		{
			if( leftHealthBar )
			{
				leftHealthBar.SetValue( Mathf.Lerp( healthBarRange.min, healthBarRange.max, h ) );
			}
		}
		else 
		{
			if( rightHealthBar )
			{
				rightHealthBar.SetValue( Mathf.Lerp( healthBarRange.min, healthBarRange.max, h ) );
			}
			
			if( rightAttractionBar )
			{
				rightAttractionBar.SetValue( Mathf.Lerp( healthBarRange.min, healthBarRange.max, h ) );
			}
		}
	}
	
	//-------------------------------------------
	public void SetNames( string leftName, string rightName )
	{
		// Names are upper-cased before display. The right name goes to both the health bar and the
		// attraction bar labels.
		if( leftHealthBarRoot != null)
		{
			SpriteText text  = leftHealthBarRoot.GetComponentInChildren<SpriteText>();
			
			if( null != text )
			{
				text.Text = leftName.ToUpper();
			}
		}
		
		if( rightHealthBarRoot != null)
		{
			SpriteText text  = rightHealthBarRoot.GetComponentInChildren<SpriteText>();
			
			if( null != text )
			{
				text.Text = rightName.ToUpper();
			}
		}
		
		if( rightAttractionBarRoot != null)
		{
			SpriteText text  = rightAttractionBarRoot.GetComponentInChildren<SpriteText>();
			
			if( null != text )
			{
				text.Text = rightName.ToUpper();
			}
		}
	}
	
	//-------------------------------------------
	public void DamageAnimation( StyleBattle.BattlerType who, StyleBattle.MiniGameType miniGameType, int currentHealth, int damage )
	{
		// A negative animation time makes the full overload use its default of 0.5 s for the
		// health bar.
		DamageAnimation( who, miniGameType, currentHealth, damage, -1.0f );
	}
	
	/// <summary>
	/// Shows the floating number for the side that was hit, and starts a 1.6 s text drift and a bar
	/// tween from currentHealth to currentHealth - damage. Positive damage is shown as "-damage".
	/// Zero or negative damage is shown as "+" followed by its magnitude.
	/// </summary>
	public void DamageAnimation( StyleBattle.BattlerType who, StyleBattle.MiniGameType miniGameType, int currentHealth, int damage, float healthAnimTime )
	{
		if( who == StyleBattle.BattlerType.Player )
		{
			if( null != leftDamageIconRoot )
			{
				// The root is reactivated and put back at its begin point, so each hit restarts
				// the drift from the same place.
				leftDamageIconRoot.SetActiveRecursively( true );
			}
			
			if( null != leftDamageIconRoot )
			{
				leftDamageIconRoot.transform.localPosition = mPlayerTextBegin;
			}
			
			if( damage > 0 )
			{
				if( null != leftDamageIconRoot )
				{
					SpriteText text  = leftDamageIconRoot.GetComponentInChildren<SpriteText>();
					
					if( null != text )
					{
						text.Text = (-damage ).ToString();
					}
				}
				
				// The red indicator appears only in the battle mini-game and only for real damage.
				if( miniGameType == StyleBattle.MiniGameType.Battle && null != leftDamageIndicator )
				{
					leftDamageIndicator.SetActiveRecursively( true );
				}
			}
			else
			{
				if( null != leftDamageIconRoot )
				{
					SpriteText text  = leftDamageIconRoot.GetComponentInChildren<SpriteText>();
					
					if( null != text )
					{
						// Example: damage -5 (a heal) shows "+5", and the bar tweens upward from
						// currentHealth to currentHealth + 5. Damage 0 shows "+0".
						text.Text = "+" + (-damage ).ToString();
					}
				}
			}
			
			mIsAnimatingPlayerDamageText = true;
			mAnimatingPlayerDamageTextValue = 0f;
			mAnimatingPlayerDamageTextDuration = 1.6f;
			
			mIsAnimating = true;
			
			// The player's number drifts 10 units left and 10 up. The opponent's drifts 10 right
			// and 10 up.
			mPlayerTextEnd = new Vector3( mPlayerTextBegin.x - 10, mPlayerTextBegin.y + 10 , mPlayerTextBegin.z );
			
			// Example: currentHealth 30 and damage 6 tween the bar from 30 to 24. Update turns
			// that into a fill going from 1.0 to 0.8.
			mAnimatingPlayerHealthBegin = currentHealth;
			mAnimatingPlayerHealthEnd = currentHealth - damage;
			
			mIsAnimatingPlayerHealthBar = true;
			mAnimatingPlayerHealthDuration = healthAnimTime > 0.0f ? healthAnimTime : 0.5f;
			mAnimatingPlayerHealthValue = 0f;
			
			mIsAnimating = true;
		}
		else
		{
			GameObject opponentIconRoot = null;
			// The battle uses the damage icon; any other mini-game uses the attraction icon, which
			// Update moves along the same path.
			if( miniGameType == StyleBattle.MiniGameType.Battle )
			{
				opponentIconRoot = rightDamageIconRoot;
			}
			else
			{
				opponentIconRoot = rightAttractionIconRoot;
			}
			
			if( null != opponentIconRoot )
			{
				opponentIconRoot.SetActiveRecursively( true );
			}
			
			if( null != opponentIconRoot )
			{
				opponentIconRoot.transform.localPosition = mOpponentTextBegin;
			}
			
			if( damage > 0 )
			{
				if( null != opponentIconRoot )
				{
					SpriteText text  = opponentIconRoot.GetComponentInChildren<SpriteText>();
					
					if( null != text )
					{
						text.Text = (-damage ).ToString();
					}
				}
				
				if( miniGameType == StyleBattle.MiniGameType.Battle && null != rightDamageIndicator )
				{
					rightDamageIndicator.SetActiveRecursively( true );
				}
			}
			else
			{
				if( null != opponentIconRoot )
				{
					SpriteText text  = opponentIconRoot.GetComponentInChildren<SpriteText>();
					
					if( null != text )
					{
						text.Text = "+" + (-damage ).ToString();
					}
				}
			}

			mIsAnimatingOpponentDamageText = true;
			mAnimatingOpponentDamageTextValue = 0f;
			mAnimatingOpponentDamageTextDuration = 1.6f;
			
			mIsAnimating = true;
			
			mOpponentTextEnd = new Vector3( mOpponentTextBegin.x + 10, mOpponentTextBegin.y + 10 , mOpponentTextBegin.z );
			
			mAnimatingOpponentHealthBegin = currentHealth;
			mAnimatingOpponentHealthEnd = currentHealth - damage;
			
			mIsAnimatingOpponentHealthBar = true;
			mAnimatingOpponentHealthDuration = healthAnimTime > 0.0f ? healthAnimTime : 0.5f;
			mAnimatingOpponentHealthValue = 0f;
			
			mIsAnimating = true;
		}
	}

	/// <summary>
	/// Only the most recent effect is held. Update polls it to keep isAnimating true until it
	/// finishes.
	/// </summary>
	private BattleFX mBattleFX;	
	
	//-------------------------------------------
	public void CreateBattleFX(  GameObject attackerObject, GameObject victimObject, GameObject fxParent, GameObject fxPrefab )
	{
		if( attackerObject != null && victimObject != null && fxPrefab != null )
		{
			// With any of the attacker, victim or prefab missing, no effect is created and
			// mBattleFX keeps its previous value.
			mBattleFX = BattleFX.Create( attackerObject, victimObject, fxParent, fxPrefab );
		}
	}
	
	/// <summary>
	/// Indexed by (int)BattlerType. Start sizes them to two, and PrepareMiniGameUI fills the
	/// character slots.
	/// </summary>
	private bool[] mIsAnimatingCharacter;
	private float[] mAnimatingCharacterValue;
	private float[] mAnimatingCharacterDuration;
	private GameObject[] mAnimatingCharacter;
	
	//-------------------------------------------
	public void PlaySequence( StyleBattle.BattlerType who, PlayAnimationSequence.Sequence sequence )
	{
		// Nothing plays until PrepareMiniGameUI has put a character in this slot.
		GameObject animatingCharacter = mAnimatingCharacter[ (int) who ] ;
		
		if( animatingCharacter!= null )
		{
			PlayAnimationSequence.Play( animatingCharacter, PlayAnimationSequence.Sequence.BattleVictoryJump );
		}
	}
	
	//-------------------------------------------
	public void AnimateCharacter( StyleBattle.BattlerType who, string animation )
	{
		if( mAnimatingCharacter[ (int) who ] != null )
		{
			// The clip plays at once. Its timer is set to the clip length minus 0.25 s, after
			// which Update calls StopAnimation to go back to the idle loop.
			CharacterAnimation charAnim = mAnimatingCharacter[ (int) who ].GetComponentInChildren<CharacterAnimation>();
			
			if( charAnim != null )
			{
				charAnim.Play( animation );
				
				mIsAnimatingCharacter[ (int) who ] = true;
			
				mAnimatingCharacterValue[ (int) who ] = 0f;
				
				GameObject animatingCharacter = charAnim.gameObject;
				

       			Animation anim = animatingCharacter.GetComponentInChildren<Animation>();
    			
      			if( anim != null )
      			{
					AnimationClip clip = anim.GetClip( animation );
					
					if( null != clip )
					{
						// Example: a 1.5 s clip gives a 1.25 s timer. If the clip is not found,
						// the timer keeps its previous duration, which is 0 at first, so the
						// character is stopped on the next Update.
						mAnimatingCharacterDuration[ (int) who ] = clip.length - 0.25f;
					}
      			}
				
				mIsAnimating = true;
			}
		}
	}
	
	//-------------------------------------------
	public void StopAnimation( GameObject character )
	{
		// Chooses the resting loop by mini-game: Idle for a battle, TalkBreathing for flirting.
		// Any other type leaves the current clip running.
		if( character != null )
		{
			CharacterAnimation charAnim = character.GetComponentInChildren<CharacterAnimation>();
			
			if( charAnim != null )
			{
				StyleBattle curStyleBattleInstance = StyleBattle.Instance;
				if( null != curStyleBattleInstance )
				{
					StyleBattle.MiniGameType miniGameType = curStyleBattleInstance.GetCurrentMiniGameType();
					if( miniGameType == StyleBattle.MiniGameType.Battle )
					{
						charAnim.Play(CharacterAnimation.Common.Idle);
					}
					else if( miniGameType == StyleBattle.MiniGameType.Flirting )
					{
						charAnim.Play(CharacterAnimation.Common.TalkBreathing);
					}
				}
			}
		}
	}
	
	
	//-------------------------------------------
	public void PrepareMiniGameUI( StyleBattle.MiniGameType gameType )
	{
		// Clears walkedAway, so a new game can show the leave warning again and uses the normal
		// losing-reason text.
		walkedAway = false;
		if( HUDController.Instance != null )
		{
			HUDController.Instance.SetMode( HUDController.Mode.Showdown, gameObject );
		}
		
		switch( gameType )
		{
			case StyleBattle.MiniGameType.Battle:
				ShowScreen( MiniGameScreen.Battle );
			break;
			
			case StyleBattle.MiniGameType.Flirting:
				ShowScreen( MiniGameScreen.Flirting );
			break;
		}
		
		// ShowScreen has just activated every element in the list, including the damage icons and
		// indicators. These lines hide them until DamageAnimation needs them.
		if( null != leftDamageIconRoot )
		{
			leftDamageIconRoot.SetActiveRecursively( false );
		}
		
		if( null != rightDamageIconRoot )
		{
			rightDamageIconRoot.SetActiveRecursively( false );
		}
		
		if( null != rightAttractionIconRoot )
		{
			rightAttractionIconRoot.SetActiveRecursively( false );
		}
		
		if( null != leftDamageIndicator )
		{
			leftDamageIndicator.SetActiveRecursively( false );
		}
		
		if( null != rightDamageIndicator )
		{
			rightDamageIndicator.SetActiveRecursively( false );
		}
		
		// Relies on PreparePlayersForMiniGame having set mCurrentNPC already. Otherwise slot 1
		// keeps the character from the previous game.
		if( Player.Instance != null )
		{
        	mAnimatingCharacter[0] = Player.Instance.gameObject;
		}
		
		if( mCurrentNPC != null )
		{
        	mAnimatingCharacter[1] = mCurrentNPC;	
		}
	}
	
	/// <summary>
	/// Opponent set by PreparePlayersForMiniGame. It is used again when exiting results and when
	/// moving characters back, and it may be destroyed there.
	/// </summary>
	private GameObject mCurrentNPC;
	

	/// <summary>
	/// Set by OnClickClose. It blocks a second leave warning and switches the losing text to the
	/// walked-away message.
	/// </summary>
	bool walkedAway = false;
	//-------------------------------------------
	public void OnClickBack()
	{
		// Back is ignored while moves are playing, during the opponent's turn, and in the pause
		// before flirting results.
		if( (StyleBattle.Instance.GetCurrentBattleState() == StyleBattle.BattleGameState.Animating
			 || StyleBattle.Instance.GetCurrentBattleState() == StyleBattle.BattleGameState.OpponentTurn
			 || StyleBattle.Instance.GetCurrentFlirtingState() == StyleBattle.FlirtingGameState.Animating
			 || StyleBattle.Instance.GetCurrentFlirtingState() == StyleBattle.FlirtingGameState.OpponentTurn
			 || StyleBattle.Instance.GetCurrentFlirtingState() == StyleBattle.FlirtingGameState.DownTimeBeforeResults))
		{
			return;
		}
		
		// Acts only when the phone window is closed, the HUD is in Showdown mode and a mini-game
		// is running.
		if( SmartphoneUIController.Instance.getWindowState() == (int) UISlidingWindow.State.Closed && HUDController.Instance.GetMode() == HUDController.Mode.Showdown &&
			StyleBattle.Instance.currentMiniGameType != StyleBattle.MiniGameType.None )
		{
			// check and see if the result of the _previous_ battle is showing
			// if yes, then close the pop-up
			if( mResultsAreShowing )
			{
				if( mCurrentResultsScreen == MiniGameScreen.BattleResultsWin ||
		      	    mCurrentResultsScreen == MiniGameScreen.BattleResultsLose ||
		      	    mCurrentResultsScreen == MiniGameScreen.FlirtingResultsWin ||
					mCurrentResultsScreen == MiniGameScreen.FlirtingResultsLose )
				{
					OnClickExitResults();
				}
			}
			else if(!walkedAway && !Instance.IsInvoking())
			{
				// Shows the leave warning only if the player has not already walked away and this
				// instance has no pending Invoke.
				ShowWarning();
			}
		}
	}
	
	//-------------------------------------------
	public void OnClickCancel()
	{
		WarningPopUp.Instance.Close();
	}
	
	/// <summary>
	/// Reached through the leave popup by the method name "OnClickClose". Setting walkedAway first
	/// makes the results screen that follows use the walked-away text.
	/// </summary>
	void OnClickClose()
	{
		walkedAway = true;
		if(StyleBattle.Instance != null)
		{
			StyleBattle.Instance.WalkAway();
		}
	}
	//-------------------------------------------
	void OnClickExitResults()
	{
		// During the social-NPC tutorial, closing results advances the tutorial stage and
		// completes that quest.
		if( TutorialManager.Instance != null && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.SocialNPC )
		{
			TutorialManager.Instance.ExecuteNextTutorialStage();

			if(PlayerQuests.Instance)
			{
				PlayerQuests.Instance.FinishSocialNPCQuest();
			}
		}
		
		// mCurrentNPC must still exist here, so this needs to run before MovePlayersBackToWorld
		// destroys it.
		NPCClick npcClick = mCurrentNPC.GetComponent<NPCClick>();
		
		if(null != npcClick && (mCurrentResultsScreen == MiniGameScreen.BattleResultsWin || mCurrentResultsScreen == MiniGameScreen.FlirtingResultsWin))
		{
			if(npcClick.IsMale())
			{
				NPCClick.BoyFriendData boyFreind = npcClick.GetBFData();
				
				OpengraphManager.PostTimeline(OpengraphManager.Types.Boyfriend, new string[] {LocalizationText.GetText(boyFreind.name), BFManager.GetBFJobAsString(boyFreind.job), boyFreind.manliness.ToString()});
			}

			if(npcClick.npcType == NPCClick.NPCType.Follower)
			{
				// Posts the win count as the stored BattlesWonAgainstFollowers plus one. Example:
				// a stored 4 posts "5".
				OpengraphManager.PostTimeline(OpengraphManager.Types.Battle, new string[] {(Profile.Instance.GetInt("BattlesWonAgainstFollowers") + 1).ToString()});
			}
		}
		
		// The results are hidden before EndMiniGame, and mCurrentResultsScreen is cleared last.
		// The posting checks above need its value, and clearing it stops Update from reopening the
		// results.
		HideResultsScreen();
		
		if( StyleBattle.Instance != null )
		{
			StyleBattle.Instance.EndMiniGame( false );
		}
		
		if( HUDController.Instance != null )
		{
			HUDController.Instance.RemoveMode( gameObject );
		}
		
		mCurrentResultsScreen = MiniGameScreen.None;
	}
	
	//-------------------------------------------
	void OnClickShare()
	{
		// OnClickExitResults is handed to ShareUI as its completion callback, so sharing also
		// closes the results.
		ShareUI shareUI = ShareUI.Instance;
		if( null != shareUI && BFManager.Instance )
		{
			// use a localized posting message and try to fill in the current Boyfriend's
			// filler because ShareUI uses this
			string btlWonPosting = LocalizationText.GetText("FACEBOOK_POST_NEWBOYFRIEND");
			// The format arguments are the player's name, the boyfriend's name twice and his job,
			// in that order.
			string posting = string.Format(btlWonPosting, Player.Instance.name, BFManager.Instance.GetName(), BFManager.Instance.GetName(), BFManager.Instance.GetBFJob());
			shareUI.Share(posting, Blog.EntryType.Cash.ToString(), OnClickExitResults, ShareUI.ShareLocations.GotBoyfriend );
		}
	}
	
	//-------------------------------------------
	public void AcquireCharacter( GameObject character )
	{
		// Suspends idle random animations so mini-game clips are not interrupted. ReleaseCharacter
		// resumes them.
		if( character )
		{
			PlayRandomAnimations randomAnims = character.GetComponentInChildren<PlayRandomAnimations>();
			
			if( null != randomAnims )
			{
				randomAnims.Suspend();
			}
		}
	}
	
	//-------------------------------------------
	public void ReleaseCharacter( GameObject character )
	{
		if( character )
		{
			PlayRandomAnimations randomAnims = character.GetComponentInChildren<PlayRandomAnimations>();
			
			if( null != randomAnims )
			{
				randomAnims.Resume();
			}
			
			// Any PlayAnimationSequence component added during the game is removed so it stops
			// driving the character.
			PlayAnimationSequence animSeq = character.GetComponentInChildren<PlayAnimationSequence>();
			
			if( null != animSeq )
			{
				Destroy( animSeq );
			}
		}
	}
	
	/// <summary>
	/// Undoes PreparePlayersForMiniGame. The NPC is either destroyed or put back at its old
	/// position in Idle; the player is released, moved back, set to Idle and, outside the tutorial,
	/// given movement again.
	/// </summary>
	public void MovePlayersBackToWorld( bool destroyNPC, Vector3 playerPrevPosition, Vector3 opponentPrevPosition )
	{			
		if( destroyNPC )
		{
			if(EventsManager.Instance && EventsManager.Instance.mActiveEvent!=null)
			{
				foreach( EventsManager.RandomNPC npc in EventsManager.Instance.mActiveEvent.randomNPCs )
				{
					// Event NPCs are matched to the opponent by GameObject name, and every match
					// is marked defeated before the object is destroyed.
					if( npc.name == mCurrentNPC.name )
						npc.defeated = true;
				}
			}
			DestroyImmediate( mCurrentNPC );
		}
		else if( mCurrentNPC != null )
		{
			ReleaseCharacter( mCurrentNPC );
			mCurrentNPC.transform.position = opponentPrevPosition;
			
			CharacterAnimation charAnim = mCurrentNPC.GetComponentInChildren<CharacterAnimation>();
			
			if( charAnim != null )
			{
				charAnim.Play( CharacterAnimation.Common.Idle );
			}
		}
		
		if( Player.Instance != null )
		{
			GameObject character = Player.Instance.gameObject;
			ReleaseCharacter( character );

			// Movement is re-enabled only outside the tutorial, mirroring
			// PreparePlayersForMiniGame, which disables it only outside the tutorial.
			if(!StyleBattle.Instance.tutorialMode)
			{
				Movement playerMovement = Player.Instance.GetComponentInChildren<Movement>();
				if( null != playerMovement )
				{
					playerMovement.enabled = true;
				}
			}
			
			character.transform.position = playerPrevPosition;
			CharacterAnimation charAnim = character.GetComponentInChildren<CharacterAnimation>();
			
			if( charAnim != null )
			{
				charAnim.Play( CharacterAnimation.Common.Idle );
			}
		}
	}	
	
	//-------------------------------------------
	public void LockInputToStyleBattle( bool lockInput )
	{
		// Enabling the background collider while locked lets it catch presses over the scene;
		// Start leaves it off.
		if( backgroundCollider )
		{
			backgroundCollider.enabled = lockInput;
		}
	}
	
	//-------------------------------------------
	public void PreparePlayersForMiniGame( GameObject npc )
	{
		// Stores the opponent for PrepareMiniGameUI and the exit handlers, then sets both
		// characters to a neutral facing and Idle.
		mCurrentNPC = npc;
		
		if( mCurrentNPC != null )
		{
			Transform npcTransform = mCurrentNPC.transform;
			npcTransform.localScale = new Vector3( 1, 1, 1);
			npcTransform.localRotation = Quaternion.Euler( new Vector3( 0, 0, 0 ));
			AcquireCharacter( mCurrentNPC );
			                                                                 
			CharacterAnimation charAnim = mCurrentNPC.GetComponentInChildren<CharacterAnimation>();
			
			if( charAnim != null )
			{
				charAnim.Play( CharacterAnimation.Common.Idle );
			}
		}
		
		if( Player.Instance != null )
		{
			GameObject player = Player.Instance.gameObject;
			Transform playerTransform = player.transform;
			if(!StyleBattle.Instance.tutorialMode)
			{
				Movement playerMovement = Player.Instance.GetComponentInChildren<Movement>();
				// This Movement component is not null-checked, unlike the one in
				// MovePlayersBackToWorld, so the player object needs one outside the tutorial.
				playerMovement.enabled = false;
			}
			
			// The player's x scale of -1 mirrors it, while the NPC keeps scale 1, so the two are
			// posed against each other.
			playerTransform.localScale = new Vector3( -1, 1, 1);
			playerTransform.localRotation = Quaternion.Euler( new Vector3( 0, 0, 0 ));
			AcquireCharacter( Player.Instance.gameObject );
			
			CharacterAnimation charAnim = Player.Instance.gameObject.GetComponentInChildren<CharacterAnimation>();
			
			if( charAnim != null )
			{
				charAnim.Play( CharacterAnimation.Common.Idle );
			}
		}
	}
	
	//-------------------------------------------
	public void Close()
	{
		// Deactivates every element of all six lists, hides the button labels, stops the results
		// particles and removes any tutorial sparkle. Start calls it to begin hidden, and
		// HideResultsScreen calls it on the way out.
		for( int i = 0; i < mScreenElements.Length; ++i)
		{
			foreach( GameObject element in mScreenElements[i] )
			{
				if( element != null )
				{
					element.SetActiveRecursively( false );
				}
			}
		}
		
		if( button1Text )
		{
			button1Text.Hide(true);
		}
		
		if( button2Text )
		{
			button2Text.Hide(true);
		}
		
		if( button3Text )
		{
			button3Text.Hide(true);
		}
		
		if( button4Text )
		{
			button4Text.Hide(true);
		}
		
		if( button1TextShadow )
		{
			button1TextShadow.Hide(true);
		}
		
		if( button2TextShadow )
		{
			button2TextShadow.Hide(true);
		}
		
		if( button3TextShadow )
		{
			button3TextShadow.Hide(true);
		}
		
		if( button4TextShadow )
		{
			button4TextShadow.Hide(true);
		}
		
		if( liquorDiamondCostText)
		{
			liquorDiamondCostText.Hide(true);
		}
		
		if( flirtResultsHearts != null )
		{
			flirtResultsHearts.emit = false;
			flirtResultsHearts.ClearParticles();
		}
		
		if( battleResultsSparkles != null )
		{
			battleResultsSparkles.emit = false;
			battleResultsSparkles.ClearParticles();
		}
		
		if( battleResultsSparkles2 != null )
		{
			battleResultsSparkles2.emit = false;
			battleResultsSparkles2.ClearParticles();
		}
		
		if( SparkleManager.Instance && mCurrentSparkleParent )
		{
			SparkleManager.Instance.RemoveSparkleFromObject( mCurrentSparkleParent );
		}
	}
	
	//-------------------------------------------
	public void ShowResultsScreen( StyleBattle.MiniGameType gameType, StyleBattle.MiniGameInfo player, StyleBattle.MiniGameInfo opponent, bool didPlayerWin, int xp, int cash, int diamond )
	{
		// Defaults to BattleResultsLose, so a game type other than Battle or Flirting shows the
		// battle loss screen.
		MiniGameScreen resultsScreen = MiniGameScreen.BattleResultsLose;
		
		if( didPlayerWin )
		{
			if( gameType == StyleBattle.MiniGameType.Battle )
			{
				resultsScreen = MiniGameScreen.BattleResultsWin;
			}
			else if( gameType == StyleBattle.MiniGameType.Flirting )
			{
				resultsScreen = MiniGameScreen.FlirtingResultsWin;
			}
		}
		else
		{
			if( gameType == StyleBattle.MiniGameType.Battle )
			{
				resultsScreen = MiniGameScreen.BattleResultsLose;
			}
			else if( gameType == StyleBattle.MiniGameType.Flirting )
			{
				resultsScreen = MiniGameScreen.FlirtingResultsLose;
			}
		}
		
		// Activates the chosen list directly, without ShowScreen, so mActive and the speech
		// bubbles stay as they were.
		foreach( GameObject element in mScreenElements[ (int) resultsScreen ] )
		{
			if( element != null )
			{
				element.SetActiveRecursively( true );
			}
		}
		
		// These are set together so Update does not reopen the same screen while it is already
		// showing.
		mCurrentResultsScreen = resultsScreen;
		mResultsAreShowing = true;

		if( didPlayerWin )
		{
			if( banner != null )
			{
				SpriteText text = banner.GetComponentInChildren<SpriteText>();
				
				if( gameType == StyleBattle.MiniGameType.Flirting )
				{
					text.Text = LocalizationText.GetText( "FLIRTING_WIN" );
				}
				else
				{
					text.Text = LocalizationText.GetText( "STYLEBATTLE_WIN" );
				}
			}
			
			// The three reward texts are formatted by UIBonusHelper with the coin text colour read
			// in Start.
			if( rewardXP )
			{
				SpriteText text = rewardXP.GetComponentInChildren<SpriteText>();
				UIBonusHelper.PrepXPRewardForDisplay(text, xp, mOriginalCoinTextColour);
			}
			
			if( rewardCoin )
			{
				SpriteText text = rewardCoin.GetComponentInChildren<SpriteText>();
				UIBonusHelper.PrepCoinRewardForDisplay(text, cash, mOriginalCoinTextColour);
			}
			
			if( rewardDiamond )
			{
				SpriteText text = rewardDiamond.GetComponentInChildren<SpriteText>();
				UIBonusHelper.PrepDiamondRewardForDisplay(text, diamond, mOriginalCoinTextColour);
			}
			
			if( flirtingResultsText )
			{
				flirtingResultsText.Text = LocalizationText.GetText( "FLIRTING_WIN_REWARD" );
			}
			
			if( gameType == StyleBattle.MiniGameType.Flirting )
			{
				if( flirtResultsHearts != null )
				{
					flirtResultsHearts.emit = true;
				}
				
				// Before the tutorial is complete, a sparkle is put on the grey OK button, or on
				// its child that holds the BoxCollider if there is one.
				if( PlayerStats.Instance && PlayerStats.Instance.tutorialStage < PlayerStats.TutorialStage.Completed && SparkleManager.Instance && okayButtonWinGray )
				{
		      		mCurrentSparkleParent = okayButtonWinGray;
					
					BoxCollider collider = okayButtonWinGray.GetComponentInChildren<BoxCollider>();
					
					if( collider )
					{
			      		mCurrentSparkleParent = collider.gameObject;
					}
					
		      		// Close later removes this sparkle using mCurrentSparkleParent.
		      		SparkleManager.Instance.CreateSparkleFromScratch( mCurrentSparkleParent, SparkleManager.SparklePrefab.Button, mCurrentSparkleParent.transform, new Vector3( 0, 0, -5 ), Quaternion.AngleAxis( 180, Vector3.zero ), new Vector3( 1, 1, 1 ));
				}
			}
			else
			{
				if( battleResultsSparkles != null )
				{
					battleResultsSparkles.emit = true;
				}
				
				if( battleResultsSparkles2 != null )
				{
					battleResultsSparkles2.emit = true;
				}
				
				if( PlayerStats.Instance && PlayerStats.Instance.tutorialStage < PlayerStats.TutorialStage.Completed && SparkleManager.Instance && okayButtonWin )
				{
		      		mCurrentSparkleParent = okayButtonWin;
					
					BoxCollider collider = okayButtonWin.GetComponentInChildren<BoxCollider>();
					
					if( collider )
					{
			      		mCurrentSparkleParent = collider.gameObject;
					}
					
		      		SparkleManager.Instance.CreateSparkleFromScratch( mCurrentSparkleParent, SparkleManager.SparklePrefab.Button, mCurrentSparkleParent.transform, new Vector3( 0, 0, -5 ), Quaternion.AngleAxis( 180, Vector3.zero ), new Vector3( 1, 1, 1 ));
				}
			}
		}
		else
		{
			// Walking away overrides the comparison of style points, level and followers.
			if(walkedAway)
			{	
				if( losingText )
				{
					losingText.Text = LocalizationText.GetText( "EXTRA_TEXT_027" );
				}
			}
			else
			{
				// The losing reason is the first stat in which the opponent is higher, checked in
				// the order style points, level, followers.
				if( opponent.stylePoints > player.stylePoints )
				{
					if( losingText )
					{
						losingText.Text = LocalizationText.GetText( "STYLEBATTLE_LOSE_REASON_STYLE" );
					}
				}
				else if( opponent.level > player.level )
				{
					if( losingText )
					{
						losingText.Text = LocalizationText.GetText( "STYLEBATTLE_LOSE_REASON_LEVEL" );
					}
				}
				else if( opponent.followers > player.followers )
				{
					if( losingText )
					{
						losingText.Text = LocalizationText.GetText( "EXTRA_TEXT_027" );
					}
				}
				else
				{
					if( losingText )
					{
						losingText.Text = LocalizationText.GetText( "EXTRA_TEXT_027" );
					}
				}
				
				// first time lost battle, show tutorial
				if ( PlayerStats.Instance && !PlayerStats.Instance.lostStyleBattleFirstTime && gameType == StyleBattle.MiniGameType.Battle && !mTutorialShowed )
				{						
					// On the first battle loss a tutorial panel is created at a fixed world
					// position. Its OK button sends "DismissTutorial" to this object, so that
					// method name must not change.
					if (tutorialPrefab)
					{
						mTutorial = Instantiate( tutorialPrefab ) as GameObject;
						mTutorial.transform.position = new Vector3( 2.4f, -60f, -1600f );
					
						TutorialMessage tutorialMessage = mTutorial.GetComponent<TutorialMessage>();
						if (tutorialMessage)
						{
							SpriteText text = tutorialMessage.txtMessage;
							if (text)
							{
								text.Text = LocalizationText.GetText("EXTRA_TEXT_027");
							}
							
							GameObject okayButton = tutorialMessage.btnOkay;
							if (okayButton)
							{
								UISendMessage uiSendMessage = okayButton.GetComponentInChildren<UISendMessage>();
								if (uiSendMessage)
								{
									uiSendMessage.targetGO = gameObject;
									uiSendMessage.methodName = "DismissTutorial";
								}
							}
						}
							
						// This guard lasts only for this controller's lifetime. The lasting flag,
						// lostStyleBattleFirstTime, is set in DismissTutorial.
						mTutorialShowed = true;
					}
				}
			}
			
			// This text is registered only in the flirting result lists, so setting it on a battle
			// loss does not change what is shown.
			if( flirtingResultsText )
			{
				flirtingResultsText.Text = LocalizationText.GetText( "FLIRTING_LOSE_REASON" );
			}
			
			if( banner != null )
			{
				SpriteText text = banner.GetComponentInChildren<SpriteText>();
				
				if( text )
				{
					text.Text = LocalizationText.GetText( "STYLEBATTLE_LOSE" );
				}
			}
		}
	}
	
	//-------------------------------------------
	void ShowScreen( MiniGameScreen screen )
	{
		// Activates the list for the screen and then closes all speech bubbles. Activating the
		// battle list turns the bubble and its overlays on, and CloseSpeechBubbles hides them
		// again.
		mActive = true;
		foreach( GameObject element in mScreenElements[ (int) screen ] )
		{
			if( element != null )
			{
				element.SetActiveRecursively( true );
			}
		}
		
		CloseSpeechBubbles();
				
		if( screen == MiniGameScreen.Battle )
		{
			PlayerStats playerStats = PlayerStats.Instance;
			if( null != playerStats )
			{
				// At the battle tutorial stage, the button counts are refreshed from PlayerStats
				// and button 2's count is set to zero.
				if( playerStats.tutorialStage == PlayerStats.TutorialStage.Battle )
				{
					SetItemCount( 2, 0 );
					SetItemCount( 3, playerStats.badHairDay );
					SetItemCount( 4, playerStats.fashionTip );
					SetItemCount( 5, playerStats.motivation );
				}
			}
		}
	}
	
	//-------------------------------------------
	void HideScreen( MiniGameScreen screen )
	{
		// Deactivating one list also hides any element it shares with other lists, such as the
		// health bar roots and the overlay.
		mActive = false;
		foreach( GameObject element in mScreenElements[ (int) screen ] )
		{
			if( element != null )
			{
				element.SetActiveRecursively( false );
			}
		}
	}
	
	//-------------------------------------------
	public void DismissTutorial()
	{
		// Destroys the tutorial panel and records the first loss as seen. It is called through
		// UISendMessage by name.
		if (mTutorialShowed && mTutorial)
		{
			DestroyImmediate(mTutorial);
			if (PlayerStats.Instance)
			{
				PlayerStats.Instance.lostStyleBattleFirstTime = true;
			}
		}
	}
	
	//-------------------------------------------
	public void Rematch()
	{
		// A rematch costs 30 confidence. If the spend fails, nothing changes and the results stay
		// on screen.
		if( PlayerStats.Instance != null )
		{
			if( !PlayerStats.Instance.SpendConfidence(30) )
			{
				return;
			}
		}
		
		HideResultsScreen();
		
		if( StyleBattle.Instance != null )
		{
			// The type is read before EndMiniGame(true) runs and then passed to Rematch.
			StyleBattle.MiniGameType gameType = StyleBattle.Instance.GetCurrentMiniGameType();
			
			StyleBattle.Instance.EndMiniGame( true );
			
			StyleBattle.Instance.Rematch( gameType );
		}
		
		if( HUDController.Instance != null )
		{
			HUDController.Instance.RemoveMode( gameObject );
		}
		
		mCurrentResultsScreen = MiniGameScreen.None;
	}	
	
	
	//-------------------------------------------
	public void HideResultsScreen()
	{
		// Hides all four results lists, whichever one is showing, then runs Close and clears
		// mResultsAreShowing. mCurrentResultsScreen is left set.
		HideScreen( MiniGameScreen.BattleResultsWin );
		HideScreen( MiniGameScreen.BattleResultsLose );
		HideScreen( MiniGameScreen.FlirtingResultsWin );
		HideScreen( MiniGameScreen.FlirtingResultsLose );
		
		Close();
		mResultsAreShowing = false;
	}
	
	//-------------------------------------------
	public void HideBattleScreen()
	{
		// Deactivates only the battle list and leaves mActive unchanged.
		foreach( GameObject element in mScreenElements[ (int) MiniGameScreen.Battle ] )
		{
			if( element != null )
			{
				element.SetActiveRecursively( false );
			}
		}
	}
	
	//-------------------------------------------
	public void SpeechBubble( StyleBattle.BattlerType who, string attack )
	{
		// Same as the full overload with no extra height.
		SpeechBubble( who, attack, 0 );
	}
	
	//-------------------------------------------
	// This didn't feel very scalable, I think we wanted speechbubbles from the player too.
	public void SpeechBubble( StyleBattle.BattlerType who, string attack, float heightOffset )
	{
		// Positions the bubble for the speaker, sets its text, and places the overlay or icon that
		// matches attack. It does not hide overlays from earlier calls; CloseSpeechBubbles does
		// that.
		if( speechBubble != null )
		{
			speechBubble.SetActiveRecursively( true );
		}
		
		Vector3 bubblePosition = new Vector3( 0, 0, 0);
		Vector3 overlayPoseition = new Vector3(0,0,0);

		// Starts from the anchor's local position plus heightOffset, and the opponent's bubble
		// sits 50 units lower. Without an anchor or bubble, everything is placed at the origin.
		if(speechBubblePosition && speechBubble!=null)
		{
			bubblePosition = speechBubblePosition.transform.localPosition;
			bubblePosition.y += heightOffset;
			if( who == StyleBattle.BattlerType.Opponent  )
			{
				bubblePosition.y -= 50;
			}
		}
		else
		{
			Debug.LogWarning("missing speech bubble position gameobject");
		}

		if( who == StyleBattle.BattlerType.Player )
		{
			if(speechBubble!=null)
			{
				UISprite background = speechBubble.GetComponent<UISprite>();
				// Some of the bg sprites are set to not trim whitespace
				// They're used for the flirt speech bubbles since they're sprites
				// that need to be aligned with the text rather than using text padding stuff
				// pretty much tells us whether there are two different speech bubbles.
				if(background)speechBubble.transform.localRotation = Quaternion.Euler( new Vector3(0,0,90));

				SpriteText bubbleText = speechBubble.GetComponentInChildren<SpriteText>();
				
				// The text's counter-rotation cancels the bubble's rotation, so the text stays
				// upright while the bubble shape turns.
				if(bubbleText)bubbleText.transform.localRotation = Quaternion.Euler( new Vector3(0,0,-90));
				
				bubblePosition.x -= 8;
				if(txtSpeechBubble)
				{
					Transform txt = txtSpeechBubble.transform;
					// Max(y, -y) forces the text's y offset positive for the player; the opponent
					// and bad-hair-day cases force it negative with Min.
					txt.localPosition = new Vector3(txt.localPosition.x, Mathf.Max(txt.localPosition.y,-txt.localPosition.y), txt.localPosition.z);
					if(attack == "badhairday")
					{
						if(background)speechBubble.transform.localRotation = Quaternion.Euler( new Vector3(0,0,270));
						
						if(bubbleText)bubbleText.transform.localRotation = Quaternion.Euler( new Vector3(0,0,-270));
						
						txt.localPosition = new Vector3(txt.localPosition.x, Mathf.Min(txt.localPosition.y,-txt.localPosition.y), txt.localPosition.z);
						// Bad hair day flips the player's bubble to 270 degrees and drops it 50
						// units, and its overlay sits a further 10 lower.
						bubblePosition.y -= 50;
					}
				}
			}
			overlayPoseition = bubblePosition;
			if(attack == "badhairday")
			{
				overlayPoseition = overlayPoseition + new Vector3(0,-10,0);
			}
		}
		else
		{
			if(speechBubble!=null)
			{
				UISprite background = speechBubble.GetComponent<UISprite>();
				if(background)
				{
					speechBubble.transform.localRotation = Quaternion.Euler( new Vector3(0,0,270));
					SpriteText bubbleText = speechBubble.GetComponentInChildren<SpriteText>();
					if(bubbleText)
					{
						bubbleText.transform.localRotation = Quaternion.Euler( new Vector3(0,0,-270));
					}
				}

				bubblePosition.x += 8;
				if(txtSpeechBubble)
				{
					Transform txt = txtSpeechBubble.transform;
					txt.localPosition = new Vector3(txt.localPosition.x, Mathf.Min(txt.localPosition.y,-txt.localPosition.y), txt.localPosition.z);
				}
			}
			// Example: anchor (100,40,0), no offset, opponent. The bubble goes to (108,-10,0) and
			// the overlay base to (108,-20,0). A stylepose overlay then adds 13 and lands at
			// (108,-7,0).
			overlayPoseition = bubblePosition + new Vector3(0,-10,0);
		}
		
		if( speechBubble )
		{
			speechBubble.transform.localPosition = bubblePosition;
		}
		
		// Text is cleared first, so an attack without text of its own, such as "fashiontip" or an
		// unknown string, leaves the bubble empty.
		if( txtSpeechBubble != null )
		{
			txtSpeechBubble.Text = string.Empty;
		}
		
		// Matches exact, case-sensitive strings. Lower-case values select battle moves and faces,
		// and capitalised values select topic icons.
		switch( attack )
		{
			case "stylepose":
				if( txtSpeechBubble != null )
				{
					txtSpeechBubble.Text = LocalizationText.GetText( "STYLEBATTLE_STYLEPOSE" );
				}
				
				if( speechBubbleOverlayStylePose != null )
				{
					speechBubbleOverlayStylePose.SetActiveRecursively( true );
					speechBubbleOverlayStylePose.transform.localPosition = overlayPoseition + new Vector3(0,13,0);
				}
			break;
			
			case "nastygossip":
				if( txtSpeechBubble != null )
				{
					txtSpeechBubble.Text = string.Empty;
				}
				
				if( speechBubbleOverlayNastyGossip != null )
				{
					speechBubbleOverlayNastyGossip.SetActiveRecursively( true );
					speechBubbleOverlayNastyGossip.transform.localPosition = overlayPoseition + new Vector3(0,13,0);
				}
			break;
			
			case "badhairday":
				if( txtSpeechBubble != null )
				{
					txtSpeechBubble.Text = LocalizationText.GetText( "STYLEBATTLE_BADHAIRDAY" );
				}
				
				if( speechBubbleOverlayBadHairDay != null )
				{
					speechBubbleOverlayBadHairDay.SetActiveRecursively( true );
					speechBubbleOverlayBadHairDay.transform.localPosition = overlayPoseition + new Vector3(0,13,0);

				}
			break;
			
			case "fashiontip":
			break;
			
			case "boyfriendmotivation":
				if( txtSpeechBubble != null )
				{
					txtSpeechBubble.Text = LocalizationText.GetText( "STYLEBATTLE_BOYFRIENDMOTIVATION" );
				}
				
				if( speechBubbleOverlayBoyfriendMotivation != null )
				{
					speechBubbleOverlayBoyfriendMotivation.SetActiveRecursively( true );
					speechBubbleOverlayBoyfriendMotivation.transform.localPosition = overlayPoseition;
				}
			break;
			
			case "Cars":
				if( iconCars != null )
				{
					iconCars.enabled = true;
					iconCars.gameObject.transform.localPosition = overlayPoseition;
				}
			break;
			
			case "Movies":
				if( iconFilm != null )
				{
					iconFilm.enabled = true;
					iconFilm.transform.localPosition = overlayPoseition;
				}
			break;
			
			case "Food":
				if( iconFood != null )
				{
					iconFood.enabled = true;
					iconFood.transform.localPosition = overlayPoseition;
				}
			break;
			
			case "Games":
				if( iconGames != null )
				{
					iconGames.enabled = true;
					iconGames.transform.localPosition = overlayPoseition;
				}
			break;
			
			case "Media":
				if( iconMedia != null )
				{
					iconMedia.enabled = true;
					iconMedia.transform.localPosition = overlayPoseition;
				}
			break;
			
			case "Music":
				if( iconMusic != null )
				{
					iconMusic.enabled = true;
					iconMusic.transform.localPosition = overlayPoseition + new Vector3( 0, 4, 0 );
				}
			break;
			
			case "Sports":
				if( iconSports != null )
				{
					iconSports.enabled = true;
					iconSports.transform.localPosition = overlayPoseition;
				}
			break;
			
			case "Fashion":
				if( iconFashion != null )
				{
					iconFashion.enabled = true;
					iconFashion.transform.localPosition = overlayPoseition;
				}
			break;
			
			// Each face keeps its authored offset from Start, added to the overlay base.
			case "happy":
				if( iconHappy != null )
				{
					iconHappy.enabled = true;
					iconHappy.transform.localPosition = overlayPoseition + mInitialHappyFacePos;
				}
			break;
			
			case "okay":
				if( iconOkay != null )
				{
					iconOkay.enabled = true;
					iconOkay.transform.localPosition = overlayPoseition + mInitialOkayFacePos;
				}
			break;
			
			case "sad":
				if( iconSad != null )
				{
					iconSad.enabled = true;
					iconSad.transform.localPosition = overlayPoseition + mInitialSadFacePos;
				}
			break;
			
			case "insiderinfo":
				if( iconInsiderInfo != null )
				{
					iconInsiderInfo.enabled = true;
					// The insider icon is pulled 5 units toward negative z relative to the overlay
					// base.
					iconInsiderInfo.transform.localPosition = overlayPoseition + new Vector3( 0, 0, -5 );
				}
			break;
			
			default:
				if( txtSpeechBubble != null )
				{
					txtSpeechBubble.Text = string.Empty;
				}
			break;
		}
	}
	
	//-------------------------------------------
	public void CloseSpeechBubbles()
	{
		// Bubble and overlays are deactivated, but topic and face icons only have their sprite
		// disabled, so their GameObjects stay active with the flirting list.
		if( speechBubble )
		{
			speechBubble.SetActiveRecursively( false );
		}
		
		if( speechBubbleOverlayStylePose )
		{
			speechBubbleOverlayStylePose.SetActiveRecursively( false );
		}
		
		if( speechBubbleOverlayNastyGossip )
		{
			speechBubbleOverlayNastyGossip.SetActiveRecursively( false );
		}
		
		if( speechBubbleOverlayBadHairDay )
		{
			speechBubbleOverlayBadHairDay.SetActiveRecursively( false );
		}
		
		if( speechBubbleOverlayBoyfriendMotivation )
		{
			speechBubbleOverlayBoyfriendMotivation.SetActiveRecursively( false );
		}
		
		if( iconCars != null )
		{
			iconCars.enabled = false;
		}
		
		if( iconFashion != null )
		{
			iconFashion.enabled = false;
		}
		
		if( iconFilm != null )
		{
			iconFilm.enabled = false;
		}
		
		if( iconFood != null )
		{
			iconFood.enabled = false;
		}
		
		if( iconGames != null )
		{
			iconGames.enabled = false;
		}
		
		if( iconMedia != null )
		{
			iconMedia.enabled = false;
		}
		
		if( iconMusic != null )
		{
			iconMusic.enabled = false;
		}
		
		if( iconSports != null )
		{
			iconSports.enabled = false;
		}
		
		if( iconHappy != null )
		{
			iconHappy.enabled = false;
		}
		
		if( iconOkay != null )
		{
			iconOkay.enabled = false;
		}
		
		if( iconSad != null )
		{
			iconSad.enabled = false;
		}
		
		if( iconInsiderInfo != null )
		{
			iconInsiderInfo.enabled = false;
		}
	}
	
	//-------------------------------------------
	void AddBattleElements()
	{
		// Builds list 0 (Battle): the move buttons, premium icons, auto-win controls, exit, both
		// health bars, damage icons and indicators, overlay, speech bubble and its four overlays.
		if( button1 != null)
		{
			mScreenElements[0].Add( button1.gameObject );
		}
		
		if( button2 != null)
		{
			mScreenElements[0].Add( button2.gameObject );
		}
		
		if( button3 != null)
		{
			mScreenElements[0].Add( button3.gameObject );
		}
		
		if( button4 != null)
		{
			mScreenElements[0].Add( button4.gameObject );
		}
		
		if( button5 != null)
		{
			mScreenElements[0].Add( button5.gameObject );
		}
		
		if( btn2PremiumIcon != null)
		{
			mScreenElements[0].Add( btn2PremiumIcon );
		}
		
		if( btn3PremiumIcon != null)
		{
			mScreenElements[0].Add( btn3PremiumIcon );
		}
		
		if( btn5PremiumIcon != null)
		{
			mScreenElements[0].Add( btn5PremiumIcon );
		}
		
		if( buttonAutoWin != null)
		{
			mScreenElements[0].Add( buttonAutoWin.gameObject );
		}
		
		if(diamondsAutoWin != null)
		{
			mScreenElements[0].Add( diamondsAutoWin.gameObject );
		}
		
		if( exitButtonRoot != null)
		{
			mScreenElements[0].Add( exitButtonRoot );
		}
		
		if( leftHealthBarRoot != null)
		{
			mScreenElements[0].Add( leftHealthBarRoot );
		}
		
		if( rightHealthBarRoot != null)
		{
			mScreenElements[0].Add( rightHealthBarRoot );
		}
		
		if( leftDamageIconRoot != null)
		{
			mScreenElements[0].Add( leftDamageIconRoot );
		}
		
		if( rightDamageIconRoot != null)
		{
			mScreenElements[0].Add( rightDamageIconRoot );
		}
		
		if( leftDamageIndicator != null)
		{
			mScreenElements[0].Add( leftDamageIndicator );
		}
		
		if( rightDamageIndicator != null)
		{
			mScreenElements[0].Add( rightDamageIndicator );
		}
		
		if( overlay != null)
		{
			mScreenElements[0].Add( overlay.gameObject );
		}
		
		if( speechBubble != null)
		{
			mScreenElements[0].Add(  speechBubble.gameObject );
		}
		
		if( speechBubbleOverlayStylePose != null)
		{
			mScreenElements[0].Add(  speechBubbleOverlayStylePose );
		}
		
		if( speechBubbleOverlayNastyGossip != null)
		{
			mScreenElements[0].Add(  speechBubbleOverlayNastyGossip );
		}
		
		if( speechBubbleOverlayBadHairDay != null)
		{
			mScreenElements[0].Add(  speechBubbleOverlayBadHairDay );
		}
		
		if( speechBubbleOverlayBoyfriendMotivation != null)
		{
			mScreenElements[0].Add(  speechBubbleOverlayBoyfriendMotivation );
		}
		
		// Resets the overlay to the world origin; Update moves it to the player's depth every
		// frame.
		if( overlay != null)
		{
			overlay.transform.position = new Vector3( 0, 0 , 0 );
		}
		
	}
	
	//-------------------------------------------
	void AddFlirtingElements()
	{
		// Builds list 3 (Flirting): all topic and insider buttons, exit, the left bar, the
		// attraction bar and icon, the overlay, every topic and face icon, and the bubble.
		if( carsButton != null)
		{
			mScreenElements[3].Add( carsButton );
		}
		
		if( fashionButton != null)
		{
			mScreenElements[3].Add( fashionButton );
		}
		
		if( foodButton != null)
		{
			mScreenElements[3].Add( foodButton );
		}
		
		if( gamesButton != null)
		{
			mScreenElements[3].Add( gamesButton );
		}
		
		if( mediaButton != null)
		{
			mScreenElements[3].Add( mediaButton );
		}
		
		if( moviesButton != null)
		{
			mScreenElements[3].Add( moviesButton );
		}
		
		if( musicButton != null)
		{
			mScreenElements[3].Add( musicButton );
		}
		
		if( sportsButton != null)
		{
			mScreenElements[3].Add( sportsButton );
		}
		
		if( insiderInfoButton != null)
		{
			mScreenElements[3].Add( insiderInfoButton );
		}
		
		if( exitButtonRoot != null)
		{
			mScreenElements[3].Add( exitButtonRoot );
		}
		
		if( leftHealthBarRoot != null)
		{
			mScreenElements[3].Add( leftHealthBarRoot );
		}
		
		if( leftDamageIconRoot != null)
		{
			mScreenElements[3].Add( leftDamageIconRoot );
		}
		
		if( rightAttractionIconRoot != null)
		{
			mScreenElements[3].Add( rightAttractionIconRoot );
		}
		
		if( leftDamageIndicator != null)
		{
			mScreenElements[3].Add( leftDamageIndicator );
		}
		
		if( overlay != null)
		{
			mScreenElements[3].Add( overlay.gameObject );
		}
		
		if( rightAttractionBarRoot != null)
		{
			mScreenElements[3].Add( rightAttractionBarRoot );
		}
		
		if( iconCars != null)
		{
			mScreenElements[3].Add( iconCars.gameObject );
		}
		
		if( iconFashion != null)
		{
			mScreenElements[3].Add( iconFashion.gameObject );
		}
		
		if( iconFilm != null)
		{
			mScreenElements[3].Add( iconFilm.gameObject );
		}
		
		if( iconFood != null)
		{
			mScreenElements[3].Add( iconFood.gameObject );
		}
		
		if( iconGames != null)
		{
			mScreenElements[3].Add( iconGames.gameObject );
		}
		
		if( iconMedia != null)
		{
			mScreenElements[3].Add( iconMedia.gameObject );
		}
		
		if( iconMusic != null)
		{
			mScreenElements[3].Add( iconMusic.gameObject );
		}
		
		if( iconSports != null)
		{
			mScreenElements[3].Add( iconSports.gameObject );
		}
		
		if( iconHappy != null)
		{
			mScreenElements[3].Add( iconHappy.gameObject );
		}
		
		if( iconOkay != null)
		{
			mScreenElements[3].Add( iconOkay.gameObject );
		}
		
		if( iconSad != null)
		{
			mScreenElements[3].Add( iconSad.gameObject );
		}
		
		if( iconInsiderInfo != null)
		{
			mScreenElements[3].Add( iconInsiderInfo.gameObject );
		}
		
		if( speechBubble != null)
		{
			mScreenElements[3].Add(  speechBubble.gameObject );
		}
		
		if( overlay != null)
		{
			overlay.transform.position = new Vector3( 0, 0 , 0 );
		}
		
	}

	//-------------------------------------------
	void AddResultsElements()
	{
		// Builds lists 1 and 2 (battle win and loss) and 4 and 5 (flirting win and loss). Win
		// lists get the OK buttons and reward or flirting text, loss lists get the lose OK and
		// try-again buttons, and all four share the results box, banner, close button and overlay.
		if( resultsBox != null)
		{
			mScreenElements[1].Add( resultsBox );
		}

		if( banner != null)
		{
			mScreenElements[1].Add( banner );
		}
		
		if( closeButton != null)
		{
			mScreenElements[1].Add( closeButton );
		}
		
		if( okayButtonWin != null)
		{
			mScreenElements[1].Add( okayButtonWin );
		}
		
		if( winningText != null)
		{
			mScreenElements[1].Add( winningText.gameObject );
		}
		
		if( rewardCoin != null)
		{
			mScreenElements[1].Add( rewardCoin );
		}
		
		if( rewardXP != null)
		{
			mScreenElements[1].Add( rewardXP );
		}
		
		if( rewardDiamond != null)
		{
			mScreenElements[1].Add( rewardDiamond );
		}
		
		if( bannerSparkles != null)
		{
			mScreenElements[1].Add( bannerSparkles.gameObject );
		}
		
		if( leftHealthBarRoot != null)
		{
			mScreenElements[1].Add( leftHealthBarRoot );
		}
		
		if( rightHealthBarRoot != null)
		{
			mScreenElements[1].Add( rightHealthBarRoot );
		}
		
		if( resultsBox != null)
		{
			mScreenElements[2].Add( resultsBox );
		}

		if( banner != null)
		{
			mScreenElements[2].Add( banner );
		}
		
		if( closeButton != null)
		{
			mScreenElements[2].Add( closeButton );
		}
		
		if( okayButtonLose != null)
		{
			mScreenElements[2].Add( okayButtonLose );
		}
		
		if( tryAgainButton != null)
		{
			mScreenElements[2].Add( tryAgainButton );
		}
		
		if( losingText != null)
		{
			mScreenElements[2].Add( losingText.gameObject );
		}
		
		if( leftHealthBarRoot != null)
		{
			mScreenElements[2].Add( leftHealthBarRoot );
		}
		
		if( rightHealthBarRoot != null)
		{
			mScreenElements[2].Add( rightHealthBarRoot );
		}
		
		if( overlay != null)
		{
			mScreenElements[2].Add( overlay.gameObject );
		}
		
		// The overlay is added to every results list, so any results screen shows it behind the
		// panel.
		if( overlay != null)
		{
			mScreenElements[1].Add( overlay.gameObject );
		}
		
		if( overlay != null)
		{
			mScreenElements[4].Add( overlay.gameObject );
		}
		
		if( overlay != null)
		{
			mScreenElements[5].Add( overlay.gameObject );
		}
		
		if( resultsBox != null)
		{
			mScreenElements[4].Add( resultsBox );
		}

		if( banner != null)
		{
			mScreenElements[4].Add( banner );
		}
		
		if( closeButton != null)
		{
			mScreenElements[4].Add( closeButton );
		}
		
		if( okayButtonWinGray != null)
		{
			mScreenElements[4].Add( okayButtonWinGray );
		}
		
		if( flirtingResultsText != null)
		{
			mScreenElements[4].Add( flirtingResultsText.gameObject );
		}
		
		if( shareButton != null)
		{
			mScreenElements[4].Add( shareButton );
		}
		
		if( bannerSparkles != null)
		{
			mScreenElements[4].Add( bannerSparkles.gameObject );
		}
		
		if( leftHealthBarRoot != null)
		{
			mScreenElements[4].Add( leftHealthBarRoot );
		}

		if( rightAttractionBarRoot != null)
		{
			mScreenElements[4].Add( rightAttractionBarRoot );
		}
		
		if( resultsBox != null)
		{
			mScreenElements[5].Add( resultsBox );
		}

		if( banner != null)
		{
			mScreenElements[5].Add( banner );
		}
		
		if( closeButton != null)
		{
			mScreenElements[5].Add( closeButton );
		}
		
		if( okayButtonLose != null)
		{
			mScreenElements[5].Add( okayButtonLose );
		}
		
		if( tryAgainButton != null)
		{
			mScreenElements[5].Add( tryAgainButton );
		}
		
		if( flirtingResultsText != null)
		{
			mScreenElements[5].Add( flirtingResultsText.gameObject );
		}
		
		if( leftHealthBarRoot != null)
		{
			mScreenElements[5].Add( leftHealthBarRoot );
		}

		if( rightAttractionBarRoot != null)
		{
			mScreenElements[5].Add( rightAttractionBarRoot );
		}
	}

	/// <summary>
	/// The three topics drawn by the latest RandomizeFlirtButtons call.
	/// </summary>
	BFManager.JobCategory flirtingTopic1;
	BFManager.JobCategory flirtingTopic2;
	BFManager.JobCategory flirtingTopic3;
	
	/// <summary>
	/// topicsTaken holds this round's picks while drawing; topicsTakenLastRound holds the previous
	/// round's three so they are not offered twice in a row.
	/// </summary>
	List<BFManager.JobCategory> topicsTaken;
	List<BFManager.JobCategory> topicsTakenLastRound;
	
	public void ShowWarning()
	{
		// During the social-NPC tutorial, the leave prompt is suppressed entirely.
		if(TutorialManager.Instance && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.SocialNPC)
		{
			return;
		}
		// The Yes button's action is named by the string "OnClickClose", so renaming that method
		// breaks leaving.
		WarningPopUp.Show( LocalizationText.GetText("STYLEBATTLE_LEAVE_QUESTION"),
			LocalizationText.GetText("STYLEBATTLE_LEAVE_TITLE"),
			LocalizationText.GetText("GLOBAL_YES"),
			LocalizationText.GetText("GLOBAL_NO"), 
			null, MessageBox.IconType.None, false, this,
			"OnClickClose", null, null, null, -1, UIButtonColor.ColorType.Green, UIButtonColor.ColorType.Purple, UIButtonColor.ColorType.Red, 0, Consumable.CostType.Diamonds, null, true, true, false, null, "sfx_menu_back", null  ); // leave now
		PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Normal);
	}
	
	public void PlaySound( string sound )
	{
		// Does nothing when no GlobalAudioListener exists. Otherwise the named clip plays at
		// volume 1.
		if( GlobalAudioListener.instance != null )
		{
			GlobalAudioListener.instance.Play(sound, 1.0f);
		}
	}
}
