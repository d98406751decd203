/*
 * Runs a prize-wheel scene in which the player flicks a wheel by touch, pays the wheel's diamond
 * bid or uses a once-a-day free spin, and receives a weighted random prize. Start either restores
 * an unclaimed prize from the profile keys "Casino.wit" and "Casino.windex" and shows it, or
 * starts the Spin coroutine. OnDrag collects touch deltas that Spin drains each frame through
 * GetInputValue. When the flick is released, Spin picks the prize, computes a landing angle and a
 * constant deceleration, saves the prize as a receipt, animates the wheel and calls DisplayResult.
 * HandleOkay and HandleQuit claim the prize, clear the receipt and either start a new spin or flag
 * a quit that Update performs later.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class Casino : MonoBehaviour 
{
	/// <summary>
	/// Degrees added per whole revolution when CalculateTotalRotation pads the landing angle with
	/// extra turns.
	/// </summary>
	private const int SpinDecrementFrequency = 360;

	/// <summary>
	/// Alternating wedge colors used by SetWheel, which checks segments in order with plain on even
	/// indexes and plainAlt on odd ones.
	/// </summary>
	public Color plain;
	public Color plainAlt;
	/// <summary>
	/// Overrides the alternating color for any segment whose prize type is ClothingItem.
	/// </summary>
	public Color boxHighlight;
	
	public AudioSource mSoundSource;
	
	public string wheelTickSoundString;
	public string lottoBGMString;

    public string positiveButtonSound;
    public string negativeButtonSound;
    public string backButtonSound;

    public GameObject leaveButton;

	public Camera wheelCamera;
	
	/// <summary>
	/// Speed limits in degrees per second. A flick slower than minimumSpeed keeps the drag phase of
	/// Spin going, and a released speed is clamped into the range from minimumSpeed to
	/// maximumSpeed, keeping its sign.
	/// </summary>
	public float minimumSpeed = 0;
	public float maximumSpeed = 0;

    public string popupSound = "sfx_menu_popup";

    public float wheelSensitivity = 0.5f;

    /// <summary>
    /// Drag input gathered since Spin last read it: the latest screen position and the summed
    /// movement delta.
    /// </summary>
    private class WheelTouch
    {
        public Vector3 position;
        public Vector3 deltaPosition;
    }
    /// <summary>
    /// Lets ShowFreeSpinPopup show the popup once; it is cleared after showing and set again when a
    /// free spin is used, so the next daily spin can prompt again.
    /// </summary>
    private static bool isNeeedShowFreeSpinPopup = true;

    /// <summary>
    /// Set true in Start and false in Quit, so other code can tell whether the scene is running.
    /// </summary>
    public static bool isAlive;

	private WheelTouch mTouch;
	/// <summary>
	/// Adds each drag delta onto the pending touch until Spin takes it. Several drags in one frame
	/// therefore add up to one movement, and the first drag after a read starts a new record. The
	/// position comes from touch 0, so this relies on a touch being active when it is called.
	/// </summary>
	public void OnDrag(Vector3 delta) {
		if (mTouch == null) {
			mTouch = new WheelTouch();
			mTouch.deltaPosition = delta;
		} else
			mTouch.deltaPosition += delta;

		mTouch.position = Input.GetTouch(0).position;
	}
	/// <summary>
	/// Hands over the pending drag and clears it. A null result means no drag arrived since the
	/// previous call, and Spin uses that to detect release.
	/// </summary>
	private WheelTouch GetInputValue() {
		WheelTouch savedTouch = mTouch;
		mTouch = null;
		return savedTouch;
	}

    /// <summary>
    /// Clears the receipts of outstanding lottery spins.
    /// </summary>
	private void ClearReceipts() {
        // Removing both receipt keys and saving means a later Start takes the fresh-spin branch
        // instead of restoring a prize.
        Profile.Instance.Remove("Casino.wit");
        Profile.Instance.Remove("Casino.windex");
        Profile.Instance.Save();
	}
	
	private void Start() {
		isAlive = true;

        //Check if the script is called by the tutorial manager
        if (TutorialManager.Instance && TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.Gambling && !TutorialManager.Instance.CasinoTutorialCompleted)
        {
            TutorialManager.Instance.StartTutorial(TutorialManager.FeatureTutorialType.Gambling);
            TutorialManager.Instance.stageIndex = 2;
            TutorialManager.Instance.ExecuteNextTutorialStage();
        }

        // Resets per-visit state. The premium-button flag starts true so LateUpdate only calls the
        // HUD when the spinning state actually changes.
        shouldQuit = false;
        isRewardActive = false;
        mIsCurrentlySpinning = false;
        mPremButtonStateON = true;
		
		// Wheel definitions come from an instance of the prefab. Quit destroys that instance, so
		// wheels must not be read after quitting.
		wheelDataObj = (GameObject) Instantiate(wheelDataPrefab);
		wheels = wheelDataObj.GetComponent<CasinoWheelDefinitions>().wheels;


        if (Settings.GetOption(Settings.Options.MusicOn))
        {
            PlayBGM(lottoBGMString);
        }
		// Tracked wheel angle in degrees; it starts at zero here and the spin code keeps it
		// current.
		mCurrentWheelRotation = 0;
		wheelObject.localRotation = new Quaternion (wheelObject.localRotation.x, wheelObject.localRotation.y, mCurrentWheelRotation, wheelObject.localRotation.w);
		
		animationDummyBase.SetActiveRecursively(false);
		
		
		// Dresses the casino avatar in a copy of the player's current clothing.
		Clothing clothing = casinoAvatar.GetComponentInChildren<Clothing>();
		
		clothing.Unequip();
		clothing.CopyClothing(PlayerClothes.Instance.clothing);
		
		rewardDialog.SetActiveRecursively(false);
		
		// A saved receipt means a spin finished but its prize was never claimed. Bidding and the
		// leave button are disabled, so the player has to claim through the result dialog. Spin is
		// not started in this branch; HandleOkay starts it.
		if (Profile.Instance.GetString("Casino.wit") != string.Empty) 
		{
			
			mBiddingEnabled = false;
			leaveButton.SetActiveRecursively(false);
			
			mWonItem = Prize.PrizeFromString(Profile.Instance.GetString("Casino.wit"));
			mCurrentWheelIndex = Profile.Instance.GetInt("Casino.windex");
			
			// SetWheel redirects index 0 when no free spin is ready, so a receipt saved with index
			// 0 is shown on wheel 1 in that case.
			SetWheel(mCurrentWheelIndex);
			
			isRewardActive = true;
			DisplayResult();
			
		} else 
		{
			// Fresh visit: SetWheel(0) asks for the free wheel and falls back to wheel 1 when no
			// free spin is available.
			SetWheel(0);
			StartSpin();
		}
	}

    /// <summary>
    /// Shows the free-spin popup only while a spin is available, the flag allows it, no loading is
    /// in progress, the player is on the street and no style battle is active. The flag is cleared
    /// only if the popup instance exists and was shown.
    /// </summary>
    public static void ShowFreeSpinPopup()
    {
        if (HasFreeSpin() && isNeeedShowFreeSpinPopup && !LoadingScreen.Instance.isLoading && LoadingScreen.IsPlayerOnStreet() && !StyleBattle.Instance.StyleBattleModeActive())
        {
            CasinoFreeSpinUI fsUI = CasinoFreeSpinUI.Instance;
            if (fsUI != null)
            {
                fsUI.Show();
                isNeeedShowFreeSpinPopup = false;
            }
        }
    }

    #region FreeSpinLogic
    /// <summary>
    /// returns true if the player has a free spin available
    /// </summary>
    public static bool HasFreeSpin()
    {
        // With no stored or parseable date, the last spin is taken as now, which gives a zero-day
        // difference and no free spin. TimeSpan.Days truncates, so 23h59m since the last spin
        // gives 0 and 24h gives 1.
        DateTime lastSpin = GetLastFreeSpinDate() == null? Tools.GetCurrentTime():(DateTime)GetLastFreeSpinDate();
        return Tools.GetCurrentTime().Subtract(lastSpin).Days >= 1;
    }

    public static void SetLastFreeSpinDate(DateTime lastFreeSpinDate)
    {
        // The format must match the ParseExact pattern in GetLastFreeSpinDate exactly. The
        // invariant culture keeps the slashes and colons from being replaced by locale separators.
        Profile.Instance.Set("lastFreeSpinDate", lastFreeSpinDate.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture));
    }

    private static string GetLastFreeSpinDateAsString()
    {
        string rawDate = Profile.Instance.GetString("lastFreeSpinDate");
        // The first read after the casino tutorial is complete, with nothing stored, stamps the
        // current time. The first daily free spin therefore arrives one day later. Before the
        // tutorial is done an empty string is returned, so parsing fails.
        if (rawDate == string.Empty && TutorialManager.Instance.CasinoTutorialCompleted)
        {
            SetLastFreeSpinDate(Tools.GetCurrentTime());
            return Profile.Instance.GetString("lastFreeSpinDate");
        }

        return rawDate;
    }


    /// <summary>
    /// Any parse failure, including an empty string, returns null. Callers treat null as "just spun
    /// now".
    /// </summary>
    public static DateTime? GetLastFreeSpinDate()
    {
        try
        {
            return DateTime.ParseExact(GetLastFreeSpinDateAsString(), "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Time left until the next free spin: the last spin plus one day, minus now. For example, a
    /// last spin 20 hours ago gives 4 hours. The result goes negative once a spin is overdue and is
    /// a full day when no date is stored.
    /// </summary>
    public static TimeSpan GetTimeUntilFreeSpin()
    {
        DateTime lastSpin = GetLastFreeSpinDate() == null? Tools.GetCurrentTime():(DateTime)GetLastFreeSpinDate();
        return lastSpin.AddDays(1) - Tools.GetCurrentTime();
    }
    #endregion

	/// <summary>
	/// Handles quitting out of the scene.
	/// </summary>
    public void Quit()
    {
        if (GlobalAudioListener.instance)
        {
            GlobalAudioListener.instance.Play(backButtonSound, 1);
        }

        //explicitly destroy them now to avoid overlap
        DestroyImmediate(wheelDataObj);

        StopBGM();

        //Check if the script is called by the tutorial manager
        if (TutorialManager.Instance && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.Gambling) {
            TutorialManager.Instance.RemoveCurrentBlockers();
            if (TutorialManager.Instance.wasEventTerminated)
            {
                TutorialManager.Instance.wasEventTerminated = false;
                LoadingScreen.Load("LatinQuarter", new TutorialManager.ExecuteNextTutorialStageAfterLoadingScene());
            }
            else
            {
                LoadingScreen.LoadPrevious(new TutorialManager.ExecuteNextTutorialStageAfterLoadingScene());
            }
            
        }
        else
        {
            string prevLevel = LoadingScreen.previousLevel;
            Debug.Log("Previous Level: " + prevLevel);
            // Returning to the previous scene is skipped when an event was terminated or the
            // previous scene was BlogUI; LatinQuarter is loaded instead.
            if (TutorialManager.Instance.wasEventTerminated || prevLevel.Equals("BlogUI"))
            {
                TutorialManager.Instance.wasEventTerminated = false;
                LoadingScreen.Load("LatinQuarter");
            }
            else
            {
                LoadingScreen.LoadPrevious();
            }
        }

        // Removes the HUD mode that LateUpdate keeps registering for this object every frame.
        if (HUDController.Instance != null)
        {
            HUDController.Instance.RemoveMode(gameObject);
        }

        Casino.isAlive = false;

		// Records a click event with the event tracker.
		FashionistaEventTracker.Instance.RegisterEvent("Clicks", new object[] {55});
    }
	
	private void StartSpin () 
	{
		StartCoroutine(Spin());
	}
	
	/// <summary>
	/// Set by PrepareToQuit. Update calls Quit only once the level-up UI is no longer pushed, so a
	/// level-up from a claimed prize can finish first.
	/// </summary>
	private bool shouldQuit;
	
	int mWonItemIndex;
	int mCurrentWheelIndex;

	/// <summary>
	/// Update runs three timers in order: return the avatar to idle when its clip ends, grow the
	/// prize display, and perform any deferred quit.
	/// </summary>
	private void Update() 
	{
		if(mIsAnimatingCharacter)
		{
			mAnimatingCharacterValue += Time.deltaTime;
			if(mAnimatingCharacterValue >= mAnimatingCharacterDuration)
			{
				StopAnimation(casinoAvatar);
				mIsAnimatingCharacter = false;
			}
		}
		
		// scaleTimer counts down from timeToFullScale, so t = scaleTimer / timeToFullScale goes
		// from 1 to 0. Lerp(target, zero, t) then grows the object from zero to targetScale. With
		// a 1 s timer, after 0.25 s t is 0.75 and the scale is 25% of the target.
		if(scaleTimer > 0)
		{
			scaleTimer -= Time.deltaTime;
			switch (mWonItem.type) 
			{
				case Prize.Type.ClothingItem:
					animationDummyBase.transform.localScale = Vector3.Lerp(targetScale, Vector3.zero, scaleTimer / timeToFullScale);
				break;
				case Prize.Type.Consumable:
					origSprite.transform.localScale = Vector3.Lerp(targetScale, Vector3.zero, scaleTimer / timeToFullScale);
				break;
				case Prize.Type.Merge:
					evoSprite.transform.localScale = Vector3.Lerp(targetScale, Vector3.zero, scaleTimer / timeToFullScale);
				break;
				case Prize.Type.Pose:
					origSprite.transform.localScale = Vector3.Lerp(targetScale, Vector3.zero, scaleTimer / timeToFullScale);
				break;
				// For prize types without a display object, Update returns here. While scaleTimer
				// is positive this also skips the quit check below.
				default:
				return;
			}
		}

        // Quitting waits until the level-up UI is no longer pushed.
        if (shouldQuit && !LevelUpUI.Instance.IsPushed())
        {
            Quit();
            shouldQuit = false;
        }
		
	}
	
	
	/// <summary>
	/// Prize from the latest spin or restored receipt. The reward dialog, the scale animation and
	/// both claim handlers read it.
	/// </summary>
	public Prize mWonItem;

    /// <summary>
    /// Last premium-button state sent to the HUD, so LateUpdate calls EnablePremiumButtons only
    /// when the state changes.
    /// </summary>
    private bool mPremButtonStateON;

    public GameObject mActiveIcon;
    /// <summary>
    /// Every frame this forces the HUD into Showdown mode owned by this object, disables premium
    /// buttons while a spin is in progress, and shows either a countdown to the next free spin or
    /// nothing.
    /// </summary>
    private void LateUpdate()
    {
        if (HUDController.Instance != null && HUDController.Instance.GetMode() != HUDController.Mode.Showdown)
        {
            HUDController.Instance.SetMode(HUDController.Mode.Showdown, gameObject);
        }

        if (HUDController.Instance != null && !mIsCurrentlySpinning && !mPremButtonStateON)
        {
            mPremButtonStateON = true;
            HUDController.Instance.EnablePremiumButtons(true);
        }
        else if (HUDController.Instance != null && mIsCurrentlySpinning && mPremButtonStateON)
        {
            mPremButtonStateON = false;
            HUDController.Instance.EnablePremiumButtons(false);
        }

        //Check if tutorial is active
        if (TutorialManager.Instance && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.Gambling)
        {
            biddingTimer.Text = string.Empty;
            availableSpinText.Hide(true);
        }
        //Is the player waiting for a free spin
        else if (!HasFreeSpin())
        {
            biddingTimer.Text = Tools.FormatTimeSpan(GetTimeUntilFreeSpin());
            availableSpinText.Hide(false);
        }
        //Player has a Free spin available
        else
        {
            biddingTimer.Text = string.Empty;
            availableSpinText.Hide(true);
        }
    }


    /// <summary>
    /// Keeps the returned AudioSource so StopBGM and EndVictoryAnimation can reach the same music
    /// track.
    /// </summary>
    public void PlayBGM(string sound)
    {
        if (sound != null)
        {
            mSoundSource = GlobalAudioListener.instance.PlayMusic(sound, 1);
        }
    }

    public void StopBGM()
    {
        if (GlobalAudioListener.instance)
        {
            GlobalAudioListener.instance.StopSound(mSoundSource);
        }
    }

	/// <summary>
	/// Number of wedges on the wheel; each covers 45 degrees, which is why angles elsewhere are
	/// multiples of 45.
	/// </summary>
	private const int wheelWidthSegmentCount = 8;

	/// <summary>
	/// Plays at most one tick per call when the wheel passes a wedge boundary. For negative speed
	/// the two angles are swapped so the range always runs from the smaller side.
	/// </summary>
	private void PlayTickSound (float lastRotation, float currentRotation, float speed) 
	{
		if (speed < 0) {
			float temp = currentRotation;
			currentRotation = lastRotation;
			lastRotation = temp;
		}
		
		// With 8 wedges, loop runs from -4 to 3, so the boundaries tested are -180, -135, … 135
		// degrees. Each is checked against the span between the previous and current rotation, and
		// the loop stops after the first boundary found.
		for (int loop = -wheelWidthSegmentCount >> 1; loop < wheelWidthSegmentCount >> 1; loop++) 
		{
			if (MathUtils.IsAngleInRange(45*loop, lastRotation, currentRotation) && GlobalAudioListener.instance)
				{
					GlobalAudioListener.instance.Play(wheelTickSoundString, 1);
					break;
				}
		}
	}
	
	/// <summary>
	/// A prize can be won unless it is clothing the player has already unlocked. It must also have
	/// itemID 0 or an item that exists in the Database.
	/// </summary>
	private bool IsValidWinnable (Prize p) {
		return !(p.type == Prize.Type.ClothingItem && PlayerClothes.Instance.unlocked.Contains(p.itemID)) && (p.itemID == 0 || Database.Instance.GetItem(p.itemID) != null);
	}
	
	
	/// <summary>
	/// Picks the most expensive winnable clothing prize; prizes of other types are ignored. The
	/// comparison is strict and starts at 0, so ties keep the earlier entry and items costing 0
	/// never qualify. A null result makes SetWheel show a fallback merge-base prize.
	/// </summary>
	private Prize FindTopPrize (List<CasinoResult> options) {
		Prize topPrize = null;
		int maxCost = 0;
		
		for (int loop = 0; loop < options.Count; loop++) {
			if (options[loop] == null || !IsValidWinnable(options[loop].prize))
			continue;
			
			if (options[loop].prize.type == Prize.Type.ClothingItem) {
				Item item = Database.Instance.GetItem(options[loop].prize.itemID);
				if (item == null) {
					continue;
				}
				
				if (item.cost > maxCost) {
					maxCost = item.cost;
					topPrize = options[loop].prize;
				}
			}
		}
		
		return topPrize;
	}
	
	/// <summary>
	/// Weighted draw over winnable options, where chance is a relative weight. For example, with
	/// valid weights 1 and 3, total is 4. A draw of 2.5 fails the first option (2.5 &gt; 1) and
	/// leaves 1.5, which falls within the second option's 3. The first loop also keeps the last
	/// valid option as the result in case the draw passes every remaining weight.
	/// </summary>
	private Prize GetRandomPrize (List<CasinoResult> options) 
	{
		CasinoResult result = null;

		float total = 0;
		for (int loop = 0; loop < options.Count; loop++) 
		{
			if (!IsValidWinnable(options[loop].prize))
				continue;
			
			total += options[loop].chance;
			result = options[loop];
		}
		
		total = UnityEngine.Random.Range (0, total);

		for (int loop = 0; loop < options.Count; loop++) 
		{
			if (!IsValidWinnable(options[loop].prize))
				continue;
			
			if (total <= options[loop].chance) {
				result = options[loop];
				break;
			} else {
				total -= options[loop].chance;
			}
		}
		
		return result.prize;
	}
	
	
	/// <summary>
	/// Chooses the wedge the wheel will land on for a prize. Coins and Experience must match both
	/// type and amount; other types match on type only. When several wedges match, one is picked at
	/// random.
	/// </summary>
	public int SegmentForPrize(Prize p) 
	{
		WheelSegment[] segments = wheels[mCurrentWheelIndex].segments;
		List<int> potentialSegments = new List<int>();
		
		for (int loop = 0; loop < segments.Length; loop++) 
		{
			if (p.type == Prize.Type.Coins || p.type == Prize.Type.Experience) {
				if (segments[loop].type == p.type && segments[loop].amount == p.amount)
					potentialSegments.Add(loop);
			} else {
				if (segments[loop].type == p.type)
					potentialSegments.Add(loop);
			}
		}
		
		// With no matching wedge, an error is logged and wedge 0 is used, so the wheel can stop on
		// a wedge that differs from the prize awarded.
		if (potentialSegments.Count == 0) 
		{
			Debug.LogError("No segment available for " + p.type.ToString() + p.amount.ToString());
			return 0;
		}
		
		return potentialSegments[UnityEngine.Random.Range(0, potentialSegments.Count)];
	}
	
	/*
	 * Returns total amount of degrees to spin the wheel clockwise. Negative if wheel is spinning in the opposite direction.
	 * startingVelocity is the speed in degrees per seconds
	 */
	private float CalculateTotalRotation (int segmentIndex, float startingVelocity) {
		// One extra full turn per 90 deg/s of release speed, truncated, with the sign of the
		// speed. For example, 400 deg/s gives 4 turns and -400 gives -4.
		int numRevolutions = (int)(Mathf.Abs(startingVelocity)/90.0);
		
		numRevolutions *= startingVelocity >= 0 ? 1 : -1;
		
		// Aims at the wedge's angle (index × 45) plus an integer offset from -20 to 19, so the
		// wheel stops off-centre within the wedge.
		int targetRotation = UnityEngine.Random.Range(-20, 20) + segmentIndex * 45;
		
		// For example, wedge 3 with offset +5 gives 140. With the wheel at 30 and rotationOffset
		// 0, totalRotation is 110, and 4 turns add 1440 for a total of 1550.
		float totalRotation = targetRotation - (int) mCurrentWheelRotation-rotationOffset;
		
		if (totalRotation > 360)
			totalRotation -= 360;
		
		totalRotation += numRevolutions * SpinDecrementFrequency;
		
		return totalRotation;
	}
	
	/*
	 * Returns amount of degrees per second per second that the velocity needs to decrement.
	 * rotationAmount is the degrees to rotate.
	 */
	private float CalculateVelocityDecrement (float startingVelocity, float rotationAmount) {
		float secPerRevolution = rotationAmount/360;
		
		float angularVelocity = startingVelocity/secPerRevolution;
		
		//Velocity decrement in degrees per second per second
		return (angularVelocity/360)*(-startingVelocity)/2;
	}
	
	/// <summary>
	/// Degrees subtracted from every landing target in CalculateTotalRotation.
	/// </summary>
	public float rotationOffset = 0.0f;
	
	/// <summary>
	/// Prefab carrying CasinoWheelDefinitions. Start instantiates it into wheelDataObj, and Quit
	/// destroys that instance.
	/// </summary>
	public GameObject wheelDataPrefab;
	private GameObject wheelDataObj;
	
	private Wheel[] wheels;
	
	public Transform wheelObject;

    private bool isFreeSpin;
	/// <summary>
	/// Switches the displayed wheel. It sets the bid, hides the bid button for the current wheel,
	/// colors the wedges, shows the top prize and decides whether this spin is free.
	/// </summary>
	private void SetWheel(int wheelIndex) 
	{
        // Without a free spin, a request for wheel 0 stays on the current paid wheel, or becomes
        // wheel 1 when the current wheel is 0. For example, from wheel 2 it stays 2, and from 0 it
        // becomes 1.
        if(wheelIndex == 0 && !HasFreeSpin())
        {
            wheelIndex = mCurrentWheelIndex == 0? 1: mCurrentWheelIndex;
        }

        //Force the free wheel for tutorial
        if (TutorialManager.Instance && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.Gambling)
        {
            wheelIndex = 0;
        }

        if (wheelIndex >= 0 && wheelIndex < wheels.Length) 
		{
			mCurrentWheelIndex = wheelIndex;
			mCurrentBid = wheels[mCurrentWheelIndex].requiredBid;
			
			lowBidButton.SetActiveRecursively(true);
			midBidButton.SetActiveRecursively(true);
			highBidButton.SetActiveRecursively(true);
			
			if (mCurrentWheelIndex == 0) 
			{
				lowBidButton.SetActiveRecursively(false);
			} else if (mCurrentWheelIndex == 1) 
			{
				midBidButton.SetActiveRecursively(false);
			} else if (mCurrentWheelIndex == 2) 
			{
				highBidButton.SetActiveRecursively(false);
			}
			
			bool switcher = true;
			Color targetColor;
			
			WheelSegment[] segments = wheels[mCurrentWheelIndex].segments;
			List<CasinoResult> results = wheels[mCurrentWheelIndex].results;
			
			NativeUtils.NativeLog("Current wheel index \t\t= "+mCurrentWheelIndex);
			NativeUtils.NativeLog("Results for wheel Count  = "+results.Count);
			// Walks the wheel's child objects and styles each child named "Wedge" plus its index
			// with segments[loop]. The child count must not exceed the number of segments, and the
			// children must follow that naming.
			for (int loop = 0; loop < wheelObject.GetChildCount() ; loop++) 
			{
				if (switcher) {
					targetColor = plain;
				} else {
					targetColor = plainAlt;
				}
				
				switcher = !switcher;
				if (segments[loop].type == Prize.Type.ClothingItem)
				{
					targetColor = boxHighlight;
				}
				
				wheelObject.FindChild("Wedge"+loop).GetComponent<CasinoWedge>().SetWedge(segments[loop], targetColor);
				
			}

			// Shows the most valuable clothing prize on this wheel. If there is none, a RingStat40
			// merge base is shown instead, drawn at 1.5 times its texture rectangle size.
			topPrize = FindTopPrize(results);

			if (topPrize == null)
			{
				topPrize = new Prize();
				topPrize.type = Prize.Type.Merge;
				topPrize.isMergeBase = true;
				topPrize.baseType = MergeItem.TypesOfBases.RingStat40;


				topPrizeDisplayArea.SetActiveRecursively(true);
				topPrizeInfo.gameObject.SetActiveRecursively(false);

				topPrizeDisplayName.Text = MergeItem.GetNameForBase(topPrize.baseType);
				topPrizeMerge.enabled = true;
				topPrizeMerge.textureRect = MergeItem.GetRectForBase(MergeItem.TypesOfBases.RingStat40);
				topPrizeMerge.transform.localScale = new Vector3(topPrizeMerge.textureRect.width * 1.5f, topPrizeMerge.textureRect.height * 1.5f, 1f);
			}
			else
			{
				topPrizeDisplayArea.SetActiveRecursively(true);
				
				topPrizeDisplayName.Text = topPrize.GetClothingName();
				topPrizeInfo.itemID = topPrize.itemID;
				topPrizeMerge.enabled = false;

				topPrizeInfo.UpdateThumbnail();
			}
			
			
			
			// A spin is free on wheel 0 with a daily spin ready, or at any time during the
			// tutorial. In those cases the bid is set to 0 so Spin charges nothing.
			if((mCurrentWheelIndex == 0 && HasFreeSpin())
               || (TutorialManager.Instance && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.Gambling))
            {
                isFreeSpin = true;
                mCurrentBid = 0;
                mActiveIcon.SetActiveRecursively(true);
            }
            else
            {
                mActiveIcon.SetActiveRecursively(false);
                isFreeSpin = false;
            }
		} else 
		{
			Debug.LogError("Invalid wheelIndex: " + wheelIndex);
		}
	}
	
	private float mCurrentWheelRotation;
	
	/// <summary>
	/// Re-applies the current wheel. This re-runs the free-spin redirect, so after a claim the free
	/// wheel falls back to a paid one if the daily spin was just used.
	/// </summary>
	private void ResetWheel() 
	{
		SetWheel(mCurrentWheelIndex);
	}
	
	/// <summary>
	/// Diamonds charged when a flick is released. It comes from the wheel's requiredBid and is 0
	/// for free spins.
	/// </summary>
	int mCurrentBid = 0;

	public GameObject lowBidButton;
	public GameObject midBidButton;
	public GameObject highBidButton;

	public SpriteText biddingTimer;
	public SpriteText availableSpinText;
	
	public UISprite evoSprite;
	public UISprite origSprite;
	public AnimationController boxAnimation;
	bool isRewardActive;
	public GameObject rewardDialog;
	
	/// <summary>
	/// Level 0 is the free wheel, so choosing it only works while a daily free spin is ready;
	/// otherwise a negative sound plays.
	/// </summary>
	void SetBidLow() 
	{
        if (HasFreeSpin())
        {
			SetBid(0);
		}
        else if (GlobalAudioListener.instance)
        {
            GlobalAudioListener.instance.Play(negativeButtonSound, 1);
        }
	}
	
	void SetBidMid() 
	{
		SetBid(1);
	}
	
	void SetBidHigh() 
	{
		SetBid(2);
	}
	
	/// <summary>
	/// Changes wheel only when it differs from the current one and bidding is open, which is during
	/// the drag phase of Spin. Otherwise it plays the negative sound.
	/// </summary>
	void SetBid (int level) 
	{
		if (mCurrentWheelIndex != level && mBiddingEnabled) 
		{
            if (GlobalAudioListener.instance)
            {
                GlobalAudioListener.instance.Play(positiveButtonSound, 1);
            }
			SetWheel(level);
		}
        else if (GlobalAudioListener.instance)
        {
            GlobalAudioListener.instance.Play(negativeButtonSound, 1);
        }
	}
	
	/// <summary>
	/// Coroutine for a whole spin. It reads drag input until release, charges the bid, picks the
	/// prize, saves a receipt, decelerates the wheel onto the chosen wedge and shows the result.
	/// </summary>
	public IEnumerator Spin() 
	{
		// Fixed step used for the post-release animation. It is doubled on slower devices so the
		// wheel covers the same angle in fewer frames.
		float dt = Time.fixedDeltaTime;
		
		//low end devices need a frame time that's X times more than usual. Change the multiplier as needed
		if (!Tools.IsHighEndDevice()) 
		{
			dt *= 2;
		}
		
		mBiddingEnabled = true;

        leaveButton.SetActiveRecursively(true);
		Vector3 wheelScreenPosition = Vector3.zero;
		wheelScreenPosition = wheelCamera.WorldToScreenPoint(wheelObject.TransformPoint(Vector3.zero));
		
		float lastWheelRotation = 0;
		float wheelRotationSpeed = 0.0f;
		float rotation = 0;
		
		WheelTouch touch = GetInputValue();
		
		// Stays in the drag phase while the latest read had input or the last flick speed is below
		// minimumSpeed. The wheel is released on the first frame without new drag input once a
		// fast enough flick was made, or by the break further down.
		while (touch != null || Mathf.Abs(rotation) < minimumSpeed) 
		{
			touch = GetInputValue();
			
			if (touch != null) 
			{
				if(TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.Gambling)
				{
					// Outside the tutorial, drags are ignored while a popup is open or the player
					// cannot afford the bid. The still non-null touch keeps the loop running.
					if (PopUpManager.Instance.Active() || !PlayerStats.Instance.CanSpendDiamonds(mCurrentBid)) 
					{
						yield return null;
						continue;
					}
				}

				// Angles are measured around the wheel's screen centre, from the previous finger
				// point (position minus delta) to the current one.
				Vector2 touchRelativePosition = new Vector2(touch.position.x - wheelScreenPosition.x,
					touch.position.y - wheelScreenPosition.y);
                Vector3 touchPrevPosition = touch.position - touch.deltaPosition;
				Vector3 contactPointOnWheel = (Vector3)new Vector2(touchPrevPosition.x-wheelScreenPosition.x, 
					touchPrevPosition.y-wheelScreenPosition.y);

				// Acos gives 0 to 180 degrees. Both angles are negated together when the current
				// point is below the centre, which gives a signed angle.
				float oldAngle = MathUtils.RadiansToDegrees(Mathf.Acos(contactPointOnWheel.x/contactPointOnWheel.magnitude));
				float newAngle = MathUtils.RadiansToDegrees(Mathf.Acos(touchRelativePosition.x/touchRelativePosition.magnitude));
				
				if (touchRelativePosition.y < 0) 
				{
					oldAngle = -oldAngle;
					newAngle = -newAngle;
				}
				
				// Converts the angle step into degrees per second using the fixed time step. For
				// example, 4 degrees in a 0.02 s step is 200 deg/s. The wheel turns by rotation ×
				// fixedDeltaTime, which is the raw angle step, so it follows the finger.
				rotation = newAngle - oldAngle;
				rotation /= Time.fixedDeltaTime;
				
				
				if (rotation < 0) 
				{
					wheelRotationSpeed = Mathf.Clamp(rotation, - maximumSpeed, -minimumSpeed);
				} else 
				{
					wheelRotationSpeed = Mathf.Clamp(rotation, minimumSpeed, maximumSpeed);
				}
				
				lastWheelRotation = mCurrentWheelRotation;
				
				mCurrentWheelRotation = MathUtils.FitAngle(mCurrentWheelRotation + rotation * Time.fixedDeltaTime);
				
				
				wheelObject.Rotate(new Vector3(0, 0, rotation * Time.fixedDeltaTime));
				
				// A finger more than a fifth of the screen width or a third of the height from the
				// wheel centre releases the wheel at once.
				if (Mathf.Abs(touchRelativePosition.x) > Screen.width / 5 || Mathf.Abs(touchRelativePosition.y) > Screen.height / 3) 
				{
					break;
				}
				
				PlayTickSound(lastWheelRotation, mCurrentWheelRotation, wheelRotationSpeed);
				
			}
			
			yield return null;
		}

        // Release point: the HUD premium buttons turn off, bidding and leaving are closed, and the
        // avatar plays its congratulation clip.
        mIsCurrentlySpinning = true;

		mBiddingEnabled = false;

        leaveButton.SetActiveRecursively(false);
		AnimateCharacter(CharacterAnimation.Girl.QuestGiverCongratulations.ToString());
		
		/* Subtract from player's balance */
		if(TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.Gambling)
		{
 			PlayerStats.Instance.SpendDiamonds(mCurrentBid);
		}

        // Stamping the date here starts the next one-day cooldown and allows the free-spin popup
        // to show again later.
        if(isFreeSpin || TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.Gambling)
        {
            SetLastFreeSpinDate(Tools.GetCurrentTime());
            isNeeedShowFreeSpinPopup = true;
        }
		
		//Pick item that the player won
        //If the tutorial is active make sure the player gets an orange gem first
        if (TutorialManager.Instance && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.Gambling)
        {
            mWonItem = new Prize();
            mWonItem.type = Prize.Type.Merge;
            mWonItem.gemType = MergeItem.TypesOfGems.Orange;
        }
        else
        {
            mWonItem = GetRandomPrize(wheels[mCurrentWheelIndex].results);
        }
		// The prize is chosen first and the landing wedge is derived from it, so the animation
		// only displays a result that is already fixed.
		int spinResultSegmentIndex = SegmentForPrize(mWonItem);
		
		yield return null;
		
		// All later angles are measured from this release angle; the wheel ends at releaseRotation
		// + targetRotation.
		float releaseRotation = mCurrentWheelRotation;
		
		float targetRotation = CalculateTotalRotation(spinResultSegmentIndex, wheelRotationSpeed);
		float trackedRotation = 0; //tracked amount we have been rotated by since release
		float velocityDecrement = CalculateVelocityDecrement(wheelRotationSpeed, targetRotation);
		
		//Save current casino state.
        if (TutorialManager.Instance && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.Gambling)
        {
        }
        else
        {
            Profile.Instance.Set("Casino.wit", mWonItem.ToString());
            Profile.Instance.Set("Casino.windex", mCurrentWheelIndex);
            Profile.Instance.Save();
        }

		// Maps requiredBid to an index for the event tracker: 0 gives 3, 5 gives 0, 10 gives 1 and
		// 20 gives 2. Any other bid is reported as 0.
		int bidIndex = 0;
		switch (wheels[mCurrentWheelIndex].requiredBid) 
		{
			case 0:
				bidIndex = 3;
			break;
			case 5:
				bidIndex = 0;
			break;
			case 10:
				bidIndex = 1;
			break;
			case 20:
				bidIndex = 2;
			break;
		
		}
		
		FashionistaEventTracker.Instance.RegisterEvent("Lottery Started", new object[] {bidIndex});
		
		// Each step moves the wheel by speed × dt, adds the same amount to trackedRotation, and
		// then reduces the speed by the constant deceleration.
		while (wheelRotationSpeed != 0) 
		{
			
			lastWheelRotation = mCurrentWheelRotation;
			
			mCurrentWheelRotation = MathUtils.FitAngle(mCurrentWheelRotation + wheelRotationSpeed * dt);
			
			wheelObject.Rotate(new Vector3(0, 0, wheelRotationSpeed * dt));
			
			
			trackedRotation += wheelRotationSpeed * dt;
			wheelRotationSpeed += velocityDecrement * dt;
			
			// If the next step would overshoot the target, the wheel is snapped in two frames:
			// first to 75% of the remaining distance, then exactly onto the target. For example,
			// target 1550 with 1500 tracked puts the wheel at 1537.5 past the release angle, then
			// at 1550.
			if (Mathf.Abs(trackedRotation + wheelRotationSpeed * dt) > Mathf.Abs(targetRotation)) 
			{
				
				mCurrentWheelRotation = MathUtils.FitAngle((targetRotation-trackedRotation)*.75f+trackedRotation + releaseRotation);
				
				
				wheelObject.rotation    = Quaternion.Euler(0, 0, mCurrentWheelRotation);
				
				yield return null;
				mCurrentWheelRotation = MathUtils.FitAngle(targetRotation+releaseRotation);
				
				wheelObject.rotation    = Quaternion.Euler(0, 0, mCurrentWheelRotation);
				yield return null;
				break;
			}
			
			PlayTickSound(lastWheelRotation, mCurrentWheelRotation, wheelRotationSpeed);
			yield return null;
		}
		
		// Short pause on the landed wedge before the result appears.
		yield return new WaitForSeconds(0.5f);
		
		/* Get animation class for wheel */
		int animationClass = 0;
		animationClass = FindAnimationClass(mWonItem);
		
		
		
		// The prize reveal (boxAnimation) is played from the cheat menu only, so the music is
		// not muted here: EndVictoryAnimation, which would unmute it, never runs in play.

        //Advance the tutorial after the first spin during tutorial
        if (TutorialManager.Instance && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.Gambling && !TutorialManager.Instance.firstGamblingTutorialPrizeWon)
        {
            TutorialManager.Instance.ExecuteNextTutorialStage();
        }

	    if (GlobalAudioListener.instance)
        {
            GlobalAudioListener.instance.Play(popupSound, 1f);
        }
	
	    // Marking the reward active lets isRewardShowing report it while the dialog is up.
	    isRewardActive = true;
	    DisplayResult();
	}

	/// <summary>
	/// Character clip timer: Update counts the value up to the duration and then returns the avatar
	/// to idle.
	/// </summary>
	private bool mIsAnimatingCharacter;
	private float mAnimatingCharacterValue;
	private float mAnimatingCharacterDuration;

    /// <summary>
    /// Target display scales. Consumable, pose and merge targets are these factors multiplied by
    /// the icon's own scale or texture size.
    /// </summary>
    private Vector3 targetScaleCharacter = new Vector3(.5f, .5f, 1f);
    private Vector3 targetScaleOrig = new Vector3(.008625f, .008625f, 1f);
    private Vector3 targetScaleEvo = new Vector3(.001725f, .001725f, 1f);

    /// <summary>
    /// True only during the drag phase of Spin; SetBid refuses wheel changes at any other time.
    /// </summary>
    private bool mBiddingEnabled;
	
	public GameObject casinoAvatar;
	public GameObject playerLocation;
	
	/// <summary>
	/// Position in this list is the animation class. FindAnimationClass returns the first entry
	/// whose slot list contains the clothing item's slot.
	/// </summary>
	public List<ListContainer> AnimationClassToSlotMapping;
	public GameObject animationDummyBase;
	
	/// <summary>
	/// scaleTimer counts down to zero while timeToFullScale keeps the start value; Update uses
	/// their ratio to grow the prize.
	/// </summary>
	private float scaleTimer = 0;
	private float timeToFullScale = 0;
	private Vector3 targetScale;
	
	/// <summary>
	/// Prepares the display object for the won prize at zero scale and records its target scale.
	/// The timers are set last, so Update starts growing it on the next frame. Types not listed
	/// return before the timers are set, so nothing animates for them.
	/// </summary>
	public void ShowPrizeInAnimation(Transform targetLocation, float scalingTimer) 
	{
		switch (mWonItem.type) 
		{
		case Prize.Type.ClothingItem:
			// Clothing prizes show a dummy wearing the player's outfit plus the won item, turned
			// 180 degrees to face the camera and grown to half scale.
			Clothing clothing = animationDummyBase.GetComponent<Clothing>();

			clothing.Unequip();
			clothing.CopyClothing(PlayerClothes.Instance.clothing);
			clothing.Equip(mWonItem.itemID);
			// Passing the dummy's own layer copies the root's layer onto all of its children.
			SetLayerRecursively(animationDummyBase, animationDummyBase.layer);
			animationDummyBase.SetActiveRecursively(true);
			
			animationDummyBase.transform.localRotation = Quaternion.Euler(0, 180, 0);
			animationDummyBase.transform.localPosition = new Vector3(0.05f,0,0);
			
			animationDummyBase.transform.localScale = new Vector3(0, 0, 1);
			
			targetScale = targetScaleCharacter;
			
			break;
		case Prize.Type.Consumable:
			UISprite consumableIcon = ConsumableDatabase.Instance.GetConsumable(mWonItem.itemID).icon;
            origSprite.enabled = true;
			origSprite.CopySprite(consumableIcon);
			origSprite.gameObject.transform.rotation = consumableIcon.gameObject.transform.rotation;
			origSprite.gameObject.transform.localPosition = new Vector3(0.035f,0,0);
			origSprite.gameObject.transform.localScale = new Vector3(0, 0, 1);
			// The target keeps the icon's own proportions, scaled by the same factor on each axis.
			targetScale = new Vector3(consumableIcon.transform.localScale.x * targetScaleOrig.x, consumableIcon.transform.localScale.y * targetScaleOrig.y, 1f);
			break;
		case Prize.Type.Merge:
            evoSprite.enabled = true;
			evoSprite.gameObject.transform.rotation = Quaternion.Euler(0,0,0);
			origSprite.gameObject.transform.localPosition = new Vector3(0.035f,0,0);
			
			// Merge bases and gems use different texture rectangles; the target scale follows the
			// chosen rectangle's size.
			if(mWonItem.isMergeBase)
			{
				evoSprite.textureRect = MergeItem.GetRectForBase(mWonItem.baseType);
				evoSprite.transform.localScale = new Vector3(0, 0, 1);
				targetScale = new Vector3(evoSprite.textureRect.width*targetScaleEvo.x, evoSprite.textureRect.height*targetScaleEvo.y, 1f);
			}
			else
			{
				evoSprite.textureRect = MergeItem.GetRectForGem(mWonItem.gemType);
				evoSprite.transform.localScale = new Vector3(0, 0, 1);
				targetScale = new Vector3(evoSprite.textureRect.width*targetScaleEvo.x, evoSprite.textureRect.height*targetScaleEvo.y, 1f);
			}
			
			break;
		case Prize.Type.Pose:
			UISprite poseIcon = ConsumableDatabase.Instance.GetConsumable(mWonItem.itemID).icon;
            origSprite.enabled = true;
			origSprite.CopySprite(poseIcon);
			origSprite.gameObject.transform.rotation = poseIcon.gameObject.transform.rotation;
			origSprite.gameObject.transform.localPosition = new Vector3(0.035f,0,0);
			origSprite.gameObject.transform.localScale = new Vector3(0, 0, 1);
			targetScale = new Vector3(poseIcon.transform.localScale.x * targetScaleOrig.x, poseIcon.transform.localScale.y * targetScaleOrig.y, 1f);
			break;
		default:
			return;
		}
		
		scaleTimer = scalingTimer;
		timeToFullScale = scalingTimer;
	}
	
	/// <summary>
	/// Hides every prize display and unmutes the music track kept by PlayBGM.
	/// </summary>
	public void EndVictoryAnimation() {
		
		animationDummyBase.SetActiveRecursively(false);
        evoSprite.enabled = false;
        origSprite.enabled = false;
		if (GlobalAudioListener.instance && mSoundSource) {
            mSoundSource.mute = false;
        }
	}
	
	/// <summary>
	/// Clothing returns the index of the first mapping entry containing the item's slot, or 0 if
	/// none does. Consumable, merge and pose prizes return 1, and everything else returns 0.
	/// </summary>
	int FindAnimationClass(Prize p) 
	{
		if (p.type == Prize.Type.ClothingItem) 
		{
			Item item = Database.Instance.GetItem(p.itemID);
			
			for (int loop = 0; loop < AnimationClassToSlotMapping.Count; loop++) 
			{
				if (AnimationClassToSlotMapping[loop].subList.Contains(item.slot)) 
				{
					return loop;
				}
			}
		} else if (p.type == Prize.Type.Consumable || p.type == Prize.Type.Merge || p.type == Prize.Type.Pose) 
		{
            return 1;
        }
		
		return 0;
	}
	
	/// <summary>
	/// Wraps a list so a list of lists can be edited in the Unity inspector, which does not
	/// serialize nested lists directly.
	/// </summary>
	[Serializable]
	public class ListContainer {
		public List<Limbs.Slot> subList;
	}

    /// <summary>
    /// Only sets a flag; Update performs the quit once the level-up UI is gone.
    /// </summary>
    public void PrepareToQuit()
    {
		shouldQuit = true;
    }

    /// <summary>
    /// True while a prize result is waiting to be claimed.
    /// </summary>
    public bool isRewardShowing()
    {
        return isRewardActive;
    }

	/// <summary>
	/// Claims the prize from the result dialog and leaves the scene. It reports the outcome, claims
	/// the prize, clears the receipt, resets the wheel, hides the dialog and defers the quit to
	/// Update.
	/// </summary>
	public void HandleQuit()
    {
		int bidIndex = 0;
		int wonItemPlacement = 0;
		// Default consumable code reported when the prize is not a pose or consumable.
		int consumableID = 12;
		int clothingID = 0;
		int xp = 0;
		int coins = 0;
		switch (wheels[mCurrentWheelIndex].requiredBid) 
		{
			case 0:
				bidIndex = 3;
			break;
			case 5:
				bidIndex = 0;
			break;
			case 10:
				bidIndex = 1;
			break;
			case 20:
				bidIndex = 2;
			break;
		
		}
		
		// Placement codes for the report: 50 coins gives 0, 100 coins gives 2, 50 XP gives 1, 100
		// XP gives 3, pose 4, consumable 5, merge 6 and clothing 7. Coin or XP amounts other than
		// 50 and 100 keep placement 0.
		if (mWonItem.type == Prize.Type.Coins) 
		{
			if (mWonItem.amount == 50) 
			{
				wonItemPlacement = 0;
			} else if (mWonItem.amount == 100) 
			{
				wonItemPlacement = 2;
			}	
			coins = mWonItem.amount;
		} else if (mWonItem.type == Prize.Type.Experience) 
		{
			if (mWonItem.amount == 50) 
			{
				wonItemPlacement = 1;
			} else if (mWonItem.amount == 100) 
			{
				wonItemPlacement = 3;
			}
			xp = mWonItem.amount;
		} else if (mWonItem.type == Prize.Type.Pose) 
		{
			wonItemPlacement = 4;
			
			Consumable found = ConsumableDatabase.Instance.GetConsumable(mWonItem.itemID);
			// Poses report 9, 10 or 11 for the three battle item types listed and keep 12 for any
			// other.
			if (found.battleItemType == Consumable.BattleItemType.BadHairDay) 
			{
				consumableID = 9;
			} else if (found.battleItemType == Consumable.BattleItemType.NastyGossip) 
			{
				consumableID = 10;
			} else if (found.battleItemType == Consumable.BattleItemType.BoyfriendMotivation) 
			{
				consumableID = 11;
			}
		} else if (mWonItem.type == Prize.Type.Consumable) 
		{
			wonItemPlacement = 5;
			// The consumable's ecommerceID must be a numeric string for int.Parse.
			consumableID = int.Parse(ConsumableDatabase.Instance.GetConsumable(mWonItem.itemID).ecommerceID);
		} else if (mWonItem.type == Prize.Type.Merge) 
		{
			wonItemPlacement = 6;
		} else if (mWonItem.type == Prize.Type.ClothingItem) 
		{
			wonItemPlacement = 7;
			clothingID = Database.Instance.GetItem(mWonItem.itemID).bi_tracking_ID;
		}
		
		FashionistaEventTracker.Instance.RegisterEvent("Lottery Completed", new object[] {bidIndex, wonItemPlacement, consumableID, clothingID, coins, xp, wheels[mCurrentWheelIndex].requiredBid});
		
		// The prize is claimed before the receipt is cleared.
		mWonItem.Claim();
		
		ClearReceipts();
		mIsCurrentlySpinning = false;
		
		ResetWheel();
		
		rewardDialog.SetActiveRecursively(false);
		
		PrepareToQuit();
    }

    /// <summary>
    /// Claims the prize and spins again. It reports the same outcome fields as HandleQuit, claims,
    /// clears the receipt, hides the dialog, advances the tutorial if it is active, then resets the
    /// wheel and starts a new Spin coroutine.
    /// </summary>
    public void HandleOkay()
    {
		int bidIndex = 0;
		int wonItemPlacement = 0;
		int consumableID = 12;
		int clothingID = 0;
		int xp = 0;
		int coins = 0;
		switch (wheels[mCurrentWheelIndex].requiredBid) 
		{
			case 0:
				bidIndex = 3;
			break;
			case 5:
				bidIndex = 0;
			break;
			case 10:
				bidIndex = 1;
			break;
			case 20:
				bidIndex = 2;
			break;
		
		}
		
		if (mWonItem.type == Prize.Type.Coins) 
		{
			if (mWonItem.amount == 50) 
			{
				wonItemPlacement = 0;
			} else if (mWonItem.amount == 100) 
			{
				wonItemPlacement = 2;
			}	
			coins = mWonItem.amount;
		} else if (mWonItem.type == Prize.Type.Experience) 
		{
			if (mWonItem.amount == 50) 
			{
				wonItemPlacement = 1;
			} else if (mWonItem.amount == 100) 
			{
				wonItemPlacement = 3;
			}
			xp = mWonItem.amount;
		} else if (mWonItem.type == Prize.Type.Pose) 
		{
			wonItemPlacement = 4;
			
			Consumable found = ConsumableDatabase.Instance.GetConsumable(mWonItem.itemID);
			if (found.battleItemType == Consumable.BattleItemType.BadHairDay) 
			{
				consumableID = 9;
			} else if (found.battleItemType == Consumable.BattleItemType.NastyGossip) 
			{
				consumableID = 10;
			} else if (found.battleItemType == Consumable.BattleItemType.BoyfriendMotivation) 
			{
				consumableID = 11;
			}
		} else if (mWonItem.type == Prize.Type.Consumable) 
		{
			wonItemPlacement = 5;
			consumableID = int.Parse(ConsumableDatabase.Instance.GetConsumable(mWonItem.itemID).ecommerceID);
		} else if (mWonItem.type == Prize.Type.Merge) 
		{
			wonItemPlacement = 6;
		} else if (mWonItem.type == Prize.Type.ClothingItem) 
		{
			wonItemPlacement = 7;
			clothingID = Database.Instance.GetItem(mWonItem.itemID).bi_tracking_ID;
		}
		
		FashionistaEventTracker.Instance.RegisterEvent("Lottery Completed", new object[] {bidIndex, wonItemPlacement, consumableID, clothingID, coins, xp, wheels[mCurrentWheelIndex].requiredBid});
        mIsCurrentlySpinning = false;
        mWonItem.Claim();
		ClearReceipts();
		
		rewardDialog.SetActiveRecursively(false);

        //Check if the script is called by the tutorial manager
        if (TutorialManager.Instance && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.Gambling)
        {
            TutorialManager.Instance.ExecuteNextTutorialStage();
        }

		// ResetWheel runs before the new spin so its free-spin redirect and bid apply to that
		// spin.
		ResetWheel();
		StartSpin();
		isRewardActive = false;
    }

	public SpriteText instructionText;
	public SpriteText titleText;
	
	public ItemDisplayArea middleItem;

    public GameObject okayButton;
    public GameObject quitButton;
	
	Prize topPrize;
	public GameObject topPrizeDisplayArea;
	public SpriteText topPrizeDisplayName;
	public ItemThumbnail topPrizeThumbnail;
	public UIItem topPrizeInfo;
	public UISprite topPrizeMerge;
	
	/// <summary>
	/// Group of reward dialog widgets. Populate sets the name and message, then shows the icon
	/// matching the prize type and hides the others.
	/// </summary>
	[System.Serializable()]
	public class ItemDisplayArea {
		
		public GameObject root;
		public GameObject name;
		
		public SpriteText nameText;
		public SpriteText messageText;
		
		public GameObject coinIcon;
		public GameObject xpIcon;
		public GameObject diamondIcon;
		public UISprite consumableIconSprite;
		public GameObject consumableIcon;
		public UISprite mergeIconSprite;
		public GameObject mergeIcon;
		public GameObject styleParent;
		public GameObject casualStyleSprite;
		public GameObject formalStyleSprite;
		public GameObject nightStyleSprite;
		public GameObject topStylePosition;
		public GameObject midStylePosition;
		public GameObject botStylePosition;
		
		public GameObject clothingThumbnailObj;
		public ItemThumbnail clothingThumbnailThumb;
		public UIItem clothingUI;
		
		public void Populate(Prize prize) {
			
			nameText.Text = prize.ItemDescription();
			
			messageText.Text = prize.Message();
			
			// The style icons are hidden for every prize; only non-base merge gems turn individual
			// style sprites back on.
			styleParent.SetActiveRecursively(false);
			
			switch (prize.type) {
				case Prize.Type.Coins:
			
					xpIcon.SetActiveRecursively(false);
					diamondIcon.SetActiveRecursively(false);
					consumableIcon.SetActiveRecursively(false);
                    consumableIconSprite.enabled = false;
                    mergeIconSprite.enabled = false;
					mergeIcon.SetActiveRecursively(false);
					clothingThumbnailObj.SetActiveRecursively(false);
					
				break;
				
				case Prize.Type.Experience:
					
					coinIcon.SetActiveRecursively(false);
					diamondIcon.SetActiveRecursively(false);
					consumableIcon.SetActiveRecursively(false);
                    consumableIconSprite.enabled = false;
					mergeIcon.SetActiveRecursively(false);
                    mergeIconSprite.enabled = false;
					
					clothingThumbnailObj.SetActiveRecursively(false);
				
				break;
				
				case Prize.Type.Consumable:
				
                    xpIcon.SetActiveRecursively(false);
                    coinIcon.SetActiveRecursively(false);
                    diamondIcon.SetActiveRecursively(false);
                    consumableIconSprite.enabled = true;
                    mergeIconSprite.enabled = false;
                    mergeIcon.SetActiveRecursively(false);
					
					UISprite icon = ConsumableDatabase.Instance.GetConsumable(prize.itemID).icon;
					
					consumableIconSprite.CopySprite(icon);
					consumableIconSprite.gameObject.transform.rotation = icon.gameObject.transform.rotation;
					// The icon is shown at eight times the source icon's scale, keeping its
					// rotation.
					consumableIconSprite.gameObject.transform.localScale = icon.gameObject.transform.localScale * 8;
					
					clothingThumbnailObj.SetActiveRecursively(false);
				
				break;
				
				case Prize.Type.Pose:
				
					xpIcon.SetActiveRecursively(false);
					coinIcon.SetActiveRecursively(false);
					diamondIcon.SetActiveRecursively(false);
					consumableIcon.SetActiveRecursively(true);
					consumableIconSprite.enabled = true;
					mergeIconSprite.enabled = false;
					mergeIcon.SetActiveRecursively(false);
					
					UISprite icon2 = ConsumableDatabase.Instance.GetConsumable(prize.itemID).icon;
					
					consumableIconSprite.CopySprite(icon2);
					consumableIconSprite.gameObject.transform.rotation = icon2.gameObject.transform.rotation;
					consumableIconSprite.gameObject.transform.localScale = icon2.gameObject.transform.localScale * 8;
					
					clothingThumbnailObj.SetActiveRecursively(false);
				
				break;
				
				case Prize.Type.ClothingItem:
				
					xpIcon.SetActiveRecursively(false);
					coinIcon.SetActiveRecursively(false);
					diamondIcon.SetActiveRecursively(false);
					consumableIcon.SetActiveRecursively(false);
                    consumableIconSprite.enabled = false;
                    mergeIconSprite.enabled = false;
					mergeIcon.SetActiveRecursively(false);
					
					clothingThumbnailObj.SetActiveRecursively(true);
					
					clothingUI.itemID = prize.itemID;
					clothingUI.UpdateThumbnail();
					
				break;
				
				case Prize.Type.Merge:
				
					xpIcon.SetActiveRecursively(false);
					coinIcon.SetActiveRecursively(false);
					diamondIcon.SetActiveRecursively(false);
					consumableIcon.SetActiveRecursively(false);
                    consumableIconSprite.enabled = false;
                    mergeIconSprite.enabled = true;

                    if (prize.isMergeBase)
                    {
                        mergeIconSprite.textureRect = MergeItem.GetRectForBase(prize.baseType);
                        mergeIconSprite.transform.localScale = new Vector3(mergeIconSprite.textureRect.width * 1.5f, mergeIconSprite.textureRect.height * 1.5f, 1f);
                    }
                    else
                    {
                        mergeIconSprite.textureRect = MergeItem.GetRectForGem(prize.gemType);
                        mergeIconSprite.transform.localScale = new Vector3(mergeIconSprite.textureRect.width * 1.5f, mergeIconSprite.textureRect.height * 1.5f, 1f);
						
						// The gem's first style is placed at the top position and its second style
						// at the middle position.
						switch (MergeItem.GetFirstStyleForGem((MergeItem.TypesOfGems)(prize.gemType)))
						{
								
							case Clothing.StyleType.Casual:
								casualStyleSprite.transform.position = topStylePosition.transform.position;
								casualStyleSprite.SetActiveRecursively(true);
								break;
							case Clothing.StyleType.Formal:
								formalStyleSprite.transform.position = topStylePosition.transform.position;
								formalStyleSprite.SetActiveRecursively(true);
								break;
							case Clothing.StyleType.Nightlife:
								nightStyleSprite.transform.position = topStylePosition.transform.position;
								nightStyleSprite.SetActiveRecursively(true);
								break;
						}
						switch (MergeItem.GetSecondStyleForGem((MergeItem.TypesOfGems)(prize.gemType)))
						{
							case Clothing.StyleType.Casual:
								casualStyleSprite.transform.position = midStylePosition.transform.position;
								casualStyleSprite.SetActiveRecursively(true);
								break;
							case Clothing.StyleType.Formal:
								formalStyleSprite.transform.position = midStylePosition.transform.position;
								formalStyleSprite.SetActiveRecursively(true);
								break;
							case Clothing.StyleType.Nightlife:
								nightStyleSprite.transform.position = midStylePosition.transform.position;
								nightStyleSprite.SetActiveRecursively(true);
								break;
						}
						
                    }

					clothingThumbnailObj.SetActiveRecursively(false);
					
					clothingUI.itemID = prize.itemID;
					clothingUI.UpdateThumbnail();
					
				break;
			}
		}
	}
	
	/// <summary>
	/// Opens the reward dialog with localized win texts and fills it from mWonItem. Both the
	/// receipt restore in Start and the end of Spin call it.
	/// </summary>
	public void DisplayResult() 
	{	
		rewardDialog.SetActiveRecursively(true);

        titleText.Text = LocalizationText.GetText("EVO_UPDATE1_LOTTO_TITLE_WIN");
        instructionText.Text = LocalizationText.GetText("EVO_UPDATE1_LOTTO_INSTRUCT_SPIN_AGAIN");

		middleItem.Populate(mWonItem);
	}
	
    /// <summary>
    /// Sets the layer on the object and on every descendant, depth first.
    /// </summary>
    void SetLayerRecursively(GameObject obj, int newLayer)
    {
        obj.layer = newLayer;
        foreach( Transform child in obj.transform )
            SetLayerRecursively( child.gameObject, newLayer );
    }
	
	/// <summary>
	/// Plays a clip on the avatar and starts the timer Update uses to return to idle. The duration
	/// is the clip length minus 0.1 s. If the clip is not found, the previous duration is kept; it
	/// starts at 0, so the avatar then returns to idle on the next Update.
	/// </summary>
	public void AnimateCharacter(string animation) {
        if(casinoAvatar != null) {
            CharacterAnimation animationController = casinoAvatar.GetComponentInChildren<CharacterAnimation>();
            if(animationController != null) {
                animationController.Play(animation);
			
                mIsAnimatingCharacter = true;
                mAnimatingCharacterValue = 0;
                GameObject character = animationController.gameObject;
                Animation animComponent = character.GetComponentInChildren<Animation>();
                if(animComponent != null) {
                    animComponent.cullingType = AnimationCullingType.BasedOnRenderers;
                    AnimationClip ac = animComponent.GetClip(animation);
                    if(ac != null)
                        mAnimatingCharacterDuration = ac.length - 0.1f;
                }
            }
        }
    }
	
	/// <summary>
	/// Puts the character's animation controller back to idle; a missing character or controller is
	/// ignored.
	/// </summary>
	public void StopAnimation(GameObject character) {
        if(character != null) {
            CharacterAnimation animationController = character.GetComponentInChildren<CharacterAnimation>();
            if(animationController != null)
                animationController.Play(CharacterAnimation.Common.Idle);
        }
    }
	
	/// <summary>
	/// One weighted prize entry. The weights are not normalized; GetRandomPrize sums them over the
	/// winnable entries only.
	/// </summary>
	[Serializable()]
	public class CasinoResult {
		public float chance = 0;
		public Prize prize;
	}
	
	/// <summary>
	/// What a wedge displays. The amount only matters for Coins and Experience, which
	/// SegmentForPrize matches by amount.
	/// </summary>
	[Serializable()]
	public class WheelSegment {
		public Prize.Type type;
		public int amount;
	}
	
	/// <summary>
	/// One selectable wheel: its diamond cost, the eight wedges drawn on it and the prize pool
	/// drawn from. Every prize in results needs a matching wedge for SegmentForPrize.
	/// </summary>
	[Serializable()]
	public class Wheel {
		
		public int requiredBid;
		public WheelSegment[] segments = new WheelSegment[8];
		
		public List<CasinoResult> results;
	}
	
	/// <summary>
	/// True from flick release until the prize is claimed; LateUpdate disables the HUD premium
	/// buttons while it is set.
	/// </summary>
	private bool mIsCurrentlySpinning;
}
