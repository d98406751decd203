/*
 * Level-up popup that queues reached levels, grants the rewards for each level and presents them.
 * DisplayLevelUp pushes the level onto mStack, opens the popup, adds coins and diamonds, and
 * registers tracking events for store and job unlocks. Show reads the top level without removing
 * it, fills the texts, plays the sound, moves the player character into the popup and lays out one
 * icon per reward, which Update then slides into place. Close handles tutorial scene loads and
 * then pops the level and the popup; Hide stops the sound and returns the player to the world.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/UI/Level Up UI")]
public class LevelUpUI : PopUp
{

	private const int montaigneUnlock = 4;
	private const int maraisUnlock = 25;

	#region Data

	public GameObject root;
	
	public SpriteText txtStarLevel;
	public SpriteText txtStarLevelOutline;

	public SpriteText txtLevelRank;

	public GameObject btnOkay;
	public GameObject playerLocation;
	
	public string levelUpString;

	GameObject mSparkle;

	public GameObject iconsRoot;
	
	public GameObject iconDiamondsIncreased;
	public GameObject iconCoinsIncreased;
	public GameObject iconConfidenceIncreased;
	public GameObject iconEnergyIncreased;
	public GameObject iconStreetUnlocked;
	public GameObject iconStoreUnlocked;
	public GameObject iconEventUnlocked;
	public GameObject iconJobUnlocked;

	// For displaying coin bonus
	public SpriteText txtCoinsGained;
	/// <summary>
	/// Captured from txtCoinsGained in Start and passed to the coin label setup each time the icons
	/// are prepared.
	/// </summary>
	Color mOriginalColour = new Color(0, 0, 0);
   
	/// <summary>
	/// Width in local units over which the reward icons are spread.
	/// </summary>
	float mBarLength = 180;

	int mCurrentLevel;
	/// <summary>
	/// True only while a CharacterToGUI added by this popup is on the player; it stops Show from
	/// adding a second one and tells Hide whether to move the player back.
	/// </summary>
	bool mMovedPlayer = false;

	/// <summary>
	/// mUpgrades and mUpgradePositions are parallel lists: the icon at index i slides toward x =
	/// mUpgradePositions[i].
	/// </summary>
	List<GameObject> mUpgrades = new List<GameObject>();
	List<int> mUpgradePositions = new List<int>();

	/// <summary>
	/// Levels waiting to be shown. Show peeks at the top and Close pops it, so a level stays
	/// current until its popup closes.
	/// </summary>
	Stack<int> mStack = new Stack<int>();

	AudioSource mLevelUpSoundSource;

	#endregion
	
	#region Common

	private static LevelUpUI mInstance = null;
	public static LevelUpUI Instance { get { return mInstance; } }

	public override bool stopBGM { get { return true; } }

	void Start()
	{
		
		if(txtCoinsGained)
		{
			mOriginalColour = txtCoinsGained.color;
		}

		// The sparkle is attached to whichever object holds the Okay button's first BoxCollider;
		// DisplayLevelUp removes it once the tutorial reaches EarnedOneCoin.
		if(SparkleManager.Instance && btnOkay)
		{
			GameObject obj = null;
			BoxCollider myCollider = btnOkay.GetComponentInChildren<BoxCollider>();
			if(myCollider)
			{
				obj = (myCollider.gameObject);
			}
			if(obj != null)
			{
				GameObject sparkle = SparkleManager.Instance.CreateSparkleFromScratch(obj, SparkleManager.SparklePrefab.Button, obj.transform, new Vector3(0,0,-5), Quaternion.AngleAxis(180, Vector3.zero), new Vector3(1,1,1));
				mSparkle = sparkle;
			}

		}
	}

	void Update()
	{
		// The first Update registers the instance and hides the popup.
		if ( mInstance == null )
		{
			mInstance = this;
			Hide();
		}

		// Do animations
		for( int i = 0; i < mUpgrades.Count; ++i )
		{
			Transform transform = mUpgrades[i].transform;
			transform.localPosition = Vector3.Lerp( transform.localPosition, new Vector3(mUpgradePositions[i],0,0), Mathf.Clamp01(Time.deltaTime * 5) );
		}

		// Text positions are reapplied every frame, with one layout for Japanese and another for
		// all other languages.
		if (LocalizationText.Language == Languages.JA)
		{
			txtLevelRank.transform.localPosition = new Vector3(-100.50f, 38.49f, -1.00f);
			txtStarLevel.transform.localPosition = new Vector3(-0.3206208f, -1.106606f, -1.003906f);
			txtStarLevelOutline.transform.localPosition = new Vector3(-0.3951214f, -1.162483f, 0.4452515f);
		}
		else
		{
			txtLevelRank.transform.localPosition = new Vector3(-100.50f, 40.99f, -1.00f);
			txtStarLevel.transform.localPosition = new Vector3(-0.4206208f, -1.006606f, -1.003906f);
			txtStarLevelOutline.transform.localPosition = new Vector3(-0.4951214f, -1.062483f, 0.4452515f);
		}
	}

	void OnDestroy()
	{
		if ( mInstance == this )
			mInstance = null;
	}

	#endregion

	#region Icons

	/// <summary>
	/// Makes every icon in mUpgrades visible and every other reward icon invisible.
	/// </summary>
	void ResetIcons()
	{		
		DisplayIcon( iconDiamondsIncreased, mUpgrades.Contains( iconDiamondsIncreased ) );
		DisplayIcon( iconCoinsIncreased, mUpgrades.Contains( iconCoinsIncreased ) );
		DisplayIcon( iconConfidenceIncreased, mUpgrades.Contains( iconConfidenceIncreased ) );
		DisplayIcon( iconEnergyIncreased, mUpgrades.Contains( iconEnergyIncreased ) );
		DisplayIcon( iconStreetUnlocked, mUpgrades.Contains( iconStreetUnlocked ) );
		DisplayIcon( iconStoreUnlocked, mUpgrades.Contains( iconStoreUnlocked ) );
		DisplayIcon( iconEventUnlocked, mUpgrades.Contains( iconEventUnlocked ) );
		DisplayIcon( iconJobUnlocked, mUpgrades.Contains( iconJobUnlocked ) );
	}

	void SetIcon( GameObject icon, Vector3 pos )
	{
		if( icon )
		{
			icon.gameObject.transform.localPosition = pos;
		}
	}

	/// <summary>
	/// Rebuilds the reward list and computes evenly spaced target positions. All icons start at the
	/// same point, and the root is offset so the row ends up centred.
	/// </summary>
	void PrepareIconAnimations()
	{
		mUpgrades.Clear();
		mUpgradePositions.Clear();

		AddRewardedIcons();
		ResetIcons();
		
		int numItems = mUpgrades.Count;

		// AddRewardedIcons always adds the coins and confidence icons, so numItems is at least 2
		// and never zero. With 3 icons, size is 60 and the targets are 0, 60 and 120.
		int size = (int)(mBarLength/numItems);

		// We don't want the icons to overlap, so if there are only 2 we need to just modify the size
		if( numItems == 2 )
			size = (int)(mBarLength/3);

		for (int i = 0; i < numItems; ++i)
		{
			mUpgradePositions.Add(i*size);
		}
		// Midpoint of the row: for 3 icons of size 60 it is 60 × 1.5 − 30 = 60, and for 2 icons it
		// is 30. All icons begin stacked there and spread outward.
		int start = (int)((size*(numItems/2f))-(size/2f));
		foreach(GameObject obj in mUpgrades)
		{
			SetIcon( obj, new Vector3(start, 0, 0) );
		}
		// Shifting the root by −start puts the row's midpoint at x = 0 in the root's parent.
		iconsRoot.transform.localPosition = new Vector3(-start, iconsRoot.transform.localPosition.y, iconsRoot.transform.localPosition.z);
	}

	void AddRewardedIcons()
	{

		// The coin label shows level × 5, the same amount DisplayLevelUp adds with AddCoins.
		UIBonusHelper.PrepCoinRewardForDisplay(txtCoinsGained, mCurrentLevel * 5, mOriginalColour);

		if(PlayerStats.Instance && PlayerStats.Instance.DiamondsRewardAtLevel (PlayerStats.LevelToLevelIndex (mCurrentLevel)) >= 1)
			mUpgrades.Add(iconDiamondsIncreased);

		mUpgrades.Add(iconCoinsIncreased);
		mUpgrades.Add(iconConfidenceIncreased);
		// The energy icon appears only on even levels.
		if(mCurrentLevel%2==0)
			mUpgrades.Add(iconEnergyIncreased);

		// Routine for upgrades

		if(StoreIDs.Instance)
		{
			foreach(StoreID currentID in StoreIDs.Instance.storeIDs)
			{
				// Only the first store that unlocks at this level and is not yet unlocked is
				// checked, so one store icon stands for the unlock.
				if(mCurrentLevel == currentID.unlockLevel && currentID.unlocked == false)
				{
					if(!mUpgrades.Contains(iconStoreUnlocked))
					{
						mUpgrades.Add(iconStoreUnlocked);
					}
					break;
				}
			}

		}


		// Job Unlocks for this level (unlocks on level up).
		if(GridOfJobs.Instance && (GridOfJobs.Instance.DidUnlockJob(mCurrentLevel) != -1)
		   && !mUpgrades.Contains(iconJobUnlocked))
		{
			mUpgrades.Add(iconJobUnlocked);
		}
	}

	/// <summary>
	/// Hidden sprites get white with zero alpha rather than being disabled, while text renderers
	/// are switched off; both searches include inactive children.
	/// </summary>
	void DisplayIcon( GameObject icon, bool show )
	{
		Color fullAlpha = new Color(1,1,1,0);
		if( icon != null )
		{
			UISprite[] sprites = icon.GetComponentsInChildren<UISprite>(true);
			if(sprites != null)
			{
				foreach(UISprite sprite in sprites)
				{
					sprite.color = show ? Color.white : fullAlpha;
				}
			}
			SpriteText[] texts = icon.GetComponentsInChildren<SpriteText>(true);
			if(texts != null)
			{
				foreach(SpriteText text in texts)
				{
					Renderer r = text.gameObject.GetComponent<Renderer>();
					if(r != null)
					{
						r.enabled = (show);
					}
				}
			}
		}
	}

	#endregion
	
	#region PopUp Commands

	public override void Show()
	{
		// Nothing happens on an empty stack. The level is read with Peek, so it stays until Close
		// pops it.
		if(mStack.Count > 0)
		{
			int level = mStack.Peek();
			mCurrentLevel = level;
			SetLevelRankText();
			PlayLevelUpSound();
			if(txtStarLevel && txtStarLevelOutline)
			{
				txtStarLevel.Text = mCurrentLevel.ToString();
				txtStarLevelOutline.Text = mCurrentLevel.ToString();
			}
			base.gameObject.active = true;
			if( root )
				root.SetActiveRecursively( true );

			if(!mMovedPlayer)
			{
				MovePlayerToLevelUpScreen();
			}

			PrepareIconAnimations();
		}	
	}
	
	public override void Hide()
	{
		StopLevelUpSound();

		if( root )
			root.SetActiveRecursively( false );
		
		if(mMovedPlayer)
		{
			MovePlayerBackToWorld();
		}
	}

	#endregion
	#region LEVEL_UP_MANAGER_STUFF

	public void DisplayLevelUp(int level)
	{
		if(mSparkle && PlayerStats.Instance && SparkleManager.Instance && (int)PlayerStats.Instance.tutorialStage >= (int)PlayerStats.TutorialStage.EarnedOneCoin)
		{
			SparkleManager.Instance.RemoveSparkle(mSparkle);
		}

		// Show reads its level from this stack.
		mStack.Push(level);
		Push();
		PlayerStats playerStats = PlayerStats.Instance;
		if(playerStats)
		{
			// Coins are 5 per level, for example 50 at level 10, matching the amount shown on the
			// coin icon.
			playerStats.AddCoins(level * 5);
			playerStats.RewardDiamonds();
		}

		//
		// Unlocked a store from levelling up.
		//
		if(StoreIDs.Instance)
		{
			foreach(StoreID currentID in StoreIDs.Instance.storeIDs)
			{
				if(level == currentID.unlockLevel && currentID.unlocked == false)
				{
										
					FashionistaEventTracker.Instance.RegisterEvent( "Store Unlocked through Gameplay", new object[4] { currentID.GetRegionBITrackingID(),
						StoreIDs.GetBITrackingStoreNameIndex(currentID.sceneName),
						currentID.GetStoreTypeBITrackingID(),
						PlayerStats.LevelToLevelIndex (level) });
					// Only the first matching store is reported.
					break;
				}
			}
		}

		//
		// Unlocked a job from levelling up.
		//
		if(GridOfJobs.Instance && GridOfJobs.Instance.DidUnlockJob(level) != -1)
		{
			// DidUnlockJob returns -1 when no job unlocks at this level; otherwise its result is
			// passed to BiTrackingIndex for the event.
			int bi_job_tracking_id = GridOfJobs.Instance.BiTrackingIndex(GridOfJobs.Instance.DidUnlockJob(level));
			FashionistaEventTracker.Instance.RegisterEvent( "Unlock Job though Gameplay", new object[3] { 8, bi_job_tracking_id, 0} );
		}
	}

	/// <summary>
	/// Hides the HUD with this popup as the mode owner, attaches the player to playerLocation
	/// through a new CharacterToGUI, and starts the victory idle and jump animations.
	/// </summary>
	void MovePlayerToLevelUpScreen()
	{
		HUDController sInstance = HUDController.Instance;
		if(sInstance != null)
		{
			sInstance.SetMode(HUDController.Mode.Hidden, this.gameObject);
		}

		if(Player.Instance != null && playerLocation != null)
		{
			GameObject playerWrapper = Player.Instance.gameObject;
			CharacterToGUI charToGUI = playerWrapper.AddComponent<CharacterToGUI>();
			if(charToGUI)
			{
				charToGUI.SendToGUI(playerLocation.transform);
				mMovedPlayer = true;
			}
			CharacterAnimation anim = playerWrapper.GetComponentInChildren<CharacterAnimation>();
			if(anim != null)
			{
				anim.Play(CharacterAnimation.Girl.BattleVictoryIdle);
				PlayAnimationSequence.Play(anim.gameObject, PlayAnimationSequence.Sequence.BattleVictoryJump);
			}
		}
	}

	/// <summary>
	/// Reverses MovePlayerToLevelUpScreen: removes this popup's HUD mode and destroys the
	/// CharacterToGUI. It re-enables player movement only when a StyleBattle instance exists and is
	/// not in tutorial mode, then releases the character's animations.
	/// </summary>
	void MovePlayerBackToWorld()
	{
		HUDController sInstance = HUDController.Instance;
		if(sInstance != null)
		{
			sInstance.RemoveMode(this.gameObject);
		}

		if(Player.Instance != null)
		{
			GameObject playerWrapper = Player.Instance.gameObject;
			CharacterToGUI charToGUI = playerWrapper.GetComponent<CharacterToGUI>();

			if(charToGUI)
			{
				DestroyImmediate(charToGUI);
				mMovedPlayer = false;
			}

			if(StyleBattle.Instance != null && StyleBattle.Instance.tutorialMode == false)
			{
				Movement playerMovement = Player.Instance.GetComponentInChildren<Movement>();
				if(playerMovement != null)
				{
					playerMovement.enabled = true;
				}
			}
			ReleaseCharacter(playerWrapper);
		}
	}


	/// <summary>
	/// Builds the level-up blog entry and hands its share text to the share popup; OnShareExit runs
	/// when sharing ends.
	/// </summary>
	void OnClickShare()
	{
		if(PlayerBlog.Instance != null)
		{
			Blog.Entry entry = PlayerBlog.Instance.BlogLevelUp(mCurrentLevel);
			if(entry != null)
			{
				ShareUI sharepopup = ShareUI.Instance;
				if(sharepopup != null)
				{
					sharepopup.Share(entry.GetText(Blog.Entry.Location.Share), entry.type.ToString(), OnShareExit, ShareUI.ShareLocations.LevelUp);
				}
			}
		}
	}
	
	void OnShareExit()
	{
		// do 5 star review popup
		if(FiveStarReview.Instance)
			FiveStarReview.Instance.CheckForFiveStartReview(mCurrentLevel, OnFiveStarReviewDone);
		
		Close();
	}
	
	void OnTutorialExit()
	{
	}

	/// <summary>
	/// Posts the level to the timeline and the blog, checks for the review prompt, then closes.
	/// </summary>
	void OnClickOkay()
	{
		// send fb
		OpengraphManager.PostTimeline(OpengraphManager.Types.Level, new string[]{"Level "+mCurrentLevel.ToString()});
		if(PlayerBlog.Instance != null)
			PlayerBlog.Instance.BlogLevelUp(mCurrentLevel);

		// do 5 star review popup
		if(FiveStarReview.Instance)
			FiveStarReview.Instance.CheckForFiveStartReview(mCurrentLevel, OnFiveStarReviewDone);

		Close();
	}
	
	public void OnFiveStarReviewDone()
	{
	}

	/// <summary>
	/// Some tutorial stages load a new scene. AssignBattleQuest advances ACSearchRacks and loads
	/// LatinQuarter, and Flirting at level 3 or below ends any active event and loads
	/// StreetTutorial. The level and the popup are popped in every case.
	/// </summary>
	void Close()
	{
		if ( PlayerStats.Instance )
		{
			if ( PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.AssignBattleQuest )
			{
				Achievement.Advance<ACSearchRacks>(1);
				LoadingScreen.Load( "LatinQuarter" );
			}
			if(PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Flirting )
			{
				if(PlayerStats.Instance.level <= 3) 
				{

					if(EventsManager.Instance && EventsManager.Instance.mActiveEvent != null)
					{
						EventsManager.Instance.EndEvent(false);
					}
					LoadingScreen.Load( "StreetTutorial" );		
				}
			}
		}
		
		if(mStack.Count>0)
			mStack.Pop();
		Pop();
	}
	
	#endregion
	
	/// <summary>
	/// Depth-first: sets the layer on obj and then on every descendant.
	/// </summary>
	void SetLayerRecursively(GameObject obj, int newLayer)
	{
		obj.layer = newLayer;
		
		foreach (Transform child in obj.transform)
		{
			SetLayerRecursively (child.gameObject, newLayer);
		}
	}

	/// <summary>
	/// Resumes random idle animations and destroys the PlayAnimationSequence found under the
	/// character.
	/// </summary>
	public void ReleaseCharacter( GameObject character )
	{		
		
		if( character )
		{
			PlayRandomAnimations random = character.GetComponentInChildren<PlayRandomAnimations>();
			if( random != null )
			{
				random.Resume();
			}
			
			// destroy 
			PlayAnimationSequence sequence = character.GetComponentInChildren<PlayAnimationSequence>();
			if( sequence != null )
			{
				DestroyImmediate( sequence );
			}
		}		
	}

	void SetLevelRankText()
	{
		if(txtLevelRank && PlayerStats.Instance)
		{
			txtLevelRank.Text = PlayerStats.Instance.levelRank;
		}
	}
	
	void PlayLevelUpSound()
	{
		if(GlobalAudioListener.instance)
		{
			// The returned source is kept so StopLevelUpSound can stop this exact sound on Hide.
			mLevelUpSoundSource = GlobalAudioListener.instance.Play(levelUpString);
		}
	}
	
	void StopLevelUpSound()
	{
		if(GlobalAudioListener.instance)
		{
			GlobalAudioListener.instance.StopSound(mLevelUpSoundSource);
		}
	}

}
