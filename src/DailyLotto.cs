/*
 * Runs a daily prize wheel as a pop-up: the player drags the wheel with the mouse, releases it to
 * coast to a stop, and wins the prize under the final angle. Display or SpinAgain clears the
 * per-spin state, reads the saved list of clothing items already won, prepares the prizes and
 * starts the Spin coroutine. Spin drives the rotation, plays a tick sound as prize boundaries
 * pass, then calls DistributePrize and stores the next bonus time and login streak in the Profile.
 * Show and Hide swap the background music, the HUD mode and a copy of the player character shown
 * beside the wheel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Daily Lotto/Daily Lotto")]
public class DailyLotto : PopUp
{
	/// <summary>
	/// Degrees per frame removed from the coasting speed; Spin adds up to 0.05 of random extra to
	/// it each spin.
	/// </summary>
	public float damping = 0.05f;
	/// <summary>
	/// Upper clamp, in degrees per frame, for the speed the wheel keeps after release.
	/// </summary>
	public float maximumSpeed = 180.0f;
	/// <summary>
	/// Scales mouse movement in pixels into degrees of wheel rotation per frame.
	/// </summary>
	public float wheelSensitivity = 0.50f;
	
	//Number of maximum consecutive days that can be logged in.
	private const int MAX_CONSECUTIVE_DAYS = 5;
	
	//How far up the wheel goes on our first frame
	private float mCurrentWheelRotation = -160.0f;
	
	public DailyLottoWinnerUI winnerPopUp = null;
	
	//The lotto wheel graphic..
	public UIButton wheel = null;
	public GameObject wheel2 = null;
	public UIProgressBar multiplierBar = null;
	public UIProgressBar checkmarkBar = null;
	public SpriteText consecutiveDaysText = null;
	public UISprite progressArrow1 = null;
	public UISprite progressArrow2 = null;
	public UISprite progressArrow3 = null;
	public UISprite progressArrow4 = null;
	public UISprite progressArrow5 = null;
	public float minimumSpeed = 0.0f;

	public Prize[] prizes = null;
	/// <summary>
	/// Mouse position from the previous frame; Vector3.zero means no previous sample, so the next
	/// delta reads as zero.
	/// </summary>
	private Vector3 mPreviousPosition;
	/// <summary>
	/// Start angle of each prize, copied in StartSpin; PlayTickSound plays a tick when the wheel
	/// passes one of these.
	/// </summary>
	private float[] mTickAngles;
	/// <summary>
	/// The damping actually used while coasting: damping plus a random amount chosen once per spin.
	/// </summary>
	private float mDampingWithRandomness;
	/// <summary>
	/// True while a paid extra spin runs, so Spin keeps the streak it already computed.
	/// </summary>
	private bool spinningAgain = false;
	private int consecutiveDays = 0;
	/// <summary>
	/// Ids of clothing items already won, loaded from the "DailyLottoItemsGiven" profile key and
	/// saved back by SaveGivenItems.
	/// </summary>
	private List<int> mItemsAlreadyGiven = new List<int>();
	/// <summary>
	/// Clothing id chosen for this spin, or -1 when no unwon item is left.
	/// </summary>
	private int randomPrizeItem = -1;
	
	/// <summary>
	/// Pool of clothing ids the wheel can award; each can be won once across sessions.
	/// </summary>
	public int[] RandomItems = null;
	
	public string wheelTickSoundString = null;
	public string lottoBGMString = null;
	public GameObject exitButtonRoot = null;
	public GameObject playerLocation = null;
	public GameObject sparkleLocation = null;
	public GameObject root = null;
	
	//If we already sent the character to the screen.
	private bool mMovedCharacter = false;
	
	//If we need to update the graphics for consecutive days.
	private bool mUpdateConsecutiveDaysGraphics = false;
	
	private bool mSetUpSparkles = false;
	
	private AudioSource mSoundSource = null;
	
	//Lazy singleton.
	private static DailyLotto sInstance = null;
	/// <summary>
	/// Loads the "GUI/Daily Lotto Root" prefab on first access and parents it under the scene
	/// object named "DailyLotto"; stays null if the load fails.
	/// </summary>
	public static DailyLotto Instance
	{
		get
		{
			if (sInstance == null)
			{
				GameObject o = Instantiate(Resources.Load("GUI/Daily Lotto Root")) as GameObject;
				if (o != null)
				{
					sInstance = o.GetComponentInChildren<DailyLotto>();
					o.name = "Daily Lotto Root";
					Tools.ChangeParent(o, GameObject.Find("DailyLotto"), true);
				}
			}
			return sInstance;
		}
	}
	
	//Is the wheel active?
	private bool mActive = false;
	public bool isBackActive = false;
	public bool IsActive()
	{
		return mActive;
	}
	
	//Animation stuff for the girl.
	private bool mIsAnimating = false;
	private bool mIsAnimatingCharacter = false;
	private float mAnimatingCharacterValue = 0.0f;
	private float mAnimatingCharacterDuration = 0.0f;
	private GameObject mAnimatingCharacter = null;
	public bool isAnimating
	{
		get { return mIsAnimating; }
	}
	
	public override bool hiddenByOtherPopUps
	{
		get { return false; }
	}
	
	public override bool hudOnTop
	{
		get { return true; }
	}

	public override bool autoSetHudMode
	{
		get
		{
			return false;
		}
	}
		
	//Lotto should have low priority.
	public override PopUpManager.PriorityLevel priorityLevel
	{
		get { return PopUpManager.PriorityLevel.Low; }
	}
	
	// Use this for initialization
	void Awake () 
	{
		// The saved position is reapplied by HackPosition in Show, keeping only the current z.
		mOriginalPosition = transform.localPosition;
		InitializeLotto();
		Hide();
	}
	
	/// <summary>
	/// Sets up sparkles at sparkleLocation and advances the character animation timer by one
	/// frame's delta, returning the character to idle once the clip length is reached.
	/// </summary>
	private void OnDisplay()
	{
		mIsAnimating = false;
		
		if (SparkleManager.Instance && sparkleLocation != null)
		{
			GameObject o = SparkleManager.Instance.GetSelectedPrefab(SparkleManager.SparklePrefab.ClothingRack);
			if (o)
			{
				SparkleManager.Instance.AddSparkle(o);
				Tools.ChangeParent(o, sparkleLocation, true);
				SparkleManager.Instance.ScaleSparkle(o, new Vector3(3, 3, 3));
			}
		}
		
		SetUpSparkles();
		
		if (mIsAnimatingCharacter)
		{
			mIsAnimating = true;
			
			mAnimatingCharacterValue += Time.deltaTime;
			if (mAnimatingCharacterValue >= mAnimatingCharacterDuration)
			{
				StopAnimation(mAnimatingCharacter);
				mIsAnimatingCharacter = false;
			}
		}
	}
	
	/// <summary>
	/// Resets per-spin state; it must run before StartSpin, which appends saved ids to
	/// mItemsAlreadyGiven.
	/// </summary>
	void InitializeLotto()
	{
		randomPrizeItem = -1;
		mDampingWithRandomness = damping;
		mItemsAlreadyGiven.Clear();
	}
	
	/// <summary>
	/// Marks the wheel active, re-enables the exit button, then prepares and starts a spin before
	/// pushing the pop-up.
	/// </summary>
	public void Display() 
	{
		mActive = true;
		ToggleButtonEnabled(exitButtonRoot, true);
		isBackActive = true;

		InitializeLotto();
		StartSpin();
		OnDisplay();
		Push();
	}

	private void HackPosition()
	{
		transform.localPosition = new Vector3(mOriginalPosition.x, mOriginalPosition.y, transform.localPosition.z);		
	}

	/// <summary>
	/// Pauses the scene music, starts the wheel music if enabled in Settings, switches the HUD to
	/// PremiumStore mode and shows the character and the root hierarchy.
	/// </summary>
	public override void Show()
	{
		Music music = Music.FindBackgroundMusic();
		if (music)
		{
			music.Pause(this);
		}
		
		if (Settings.GetOption(Settings.Options.MusicOn))
		{
			PlayBGM(lottoBGMString);
		}

		HackPosition();
		HUDController hudController = HUDController.Instance;

		if (hudController)
		{
			hudController.SetMode(HUDController.Mode.PremiumStore, gameObject);
		}

		MoveCharacterToScreen();
		
		if (root)
		{
			root.SetActiveRecursively(true);
		}
		else
		{
			Debug.LogError("Missing root.  Check: " + Tools.GetHierarchy(gameObject));
		}
	}
	
	/// <summary>
	/// Reverses Show: removes the HUD mode, detaches the character, hides the root, stops the wheel
	/// music and resumes the scene music.
	/// </summary>
	public override void Hide()
	{
		HUDController hudController = HUDController.Instance;
		
		if (hudController)
		{
			hudController.RemoveMode(gameObject);
		}
		
		MoveCharacterFromScreen();

		if (root)
		{
			root.SetActiveRecursively(false);
		}
		else
		{
			Debug.LogError("Missing root.  Check: " + Tools.GetHierarchy(gameObject));
		}

		StopBGM();
		Music music = Music.FindBackgroundMusic();
		if (music)
		{
			music.UnPause(this);
		}
	}
	
	/// <summary>
	/// Dresses the shared dummy NPC like the player and sends it to playerLocation; mMovedCharacter
	/// stops a second CharacterToGUI from being added.
	/// </summary>
	private void MoveCharacterToScreen()
	{
		if (!mMovedCharacter)
		{
			DummyNPC instance = DummyNPC.Instance;
			if (instance)
			{
				GameObject npc = instance.dummyNPC;
				if (npc && Player.Instance)
				{
					//Put the NPC in their underwear.
					Clothing clothingNPC = npc.GetComponentInChildren<Clothing>();
					if (clothingNPC != null)
					{
						clothingNPC.Unequip();
						
						//Change their clothes based off the player's clothes.
						Clothing clothingPlayer =  Player.Instance.gameObject.GetComponentInChildren<Clothing>();
						if (clothingPlayer != null)
						{
							clothingNPC.CopyClothing(clothingPlayer);
						}
					}
					
					// The NPC is also kept as the target for AnimateCharacter.
					CharacterToGUI character = npc.AddComponent<CharacterToGUI>();
					
					if (character)
					{
						character.SendToGUI(playerLocation.transform);
						
						mMovedCharacter = true;
						
						mAnimatingCharacter = npc;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Destroys the CharacterToGUI component at once so a later Show can add a new one.
	/// </summary>
	private void MoveCharacterFromScreen()
	{
		DummyNPC instance = DummyNPC.Instance;
		if (instance)
		{
			GameObject npc = instance.dummyNPC;
			if (npc)
			{
				CharacterToGUI character = npc.GetComponent<CharacterToGUI>();
				if (character)
				{
					//Remove the character;
					DestroyImmediate(character);
					mMovedCharacter = false;
				}
			}
		}
	}
	
	
	private void RemoveSparkle()
	{
		if (SparkleManager.Instance)
		{
			SparkleManager.Instance.RemoveSparkleFromObject(gameObject);
		}
	}
	
	
	
	private Vector3 mOriginalPosition = Vector3.zero;
	
	void OnDestroy()
	{
		RemoveSparkle();
	}
	public void StartSpin()
	{
		// Adds the saved ids to mItemsAlreadyGiven, which its callers first clear with
		// InitializeLotto.
		string startingValue = Profile.Instance.GetString("DailyLottoItemsGiven");
		if (!String.IsNullOrEmpty(startingValue))
		{
			string[] list = startingValue.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
			
			if (list.Length > 0)
			{
				foreach (string number in list)
				{
					int val = 0;
					if (int.TryParse(number, out val))
					{
						mItemsAlreadyGiven.Add(val);
					}
				}
			}
		}
		
		// Picks at random until an id not yet won comes up; the loop only runs while some pool
		// entry is still unwon.
		if (mItemsAlreadyGiven.Count < RandomItems.Length)
		{
			int randomIndex;
			do
			{
				randomIndex = UnityEngine.Random.Range(0, RandomItems.Length);
			}
			while(mItemsAlreadyGiven.Contains(RandomItems[randomIndex]));
			
			randomPrizeItem = RandomItems[randomIndex];
		}
		
		
		UnityEngine.Random.seed = (int)DateTime.Now.Ticks;
		mTickAngles = new float[prizes.Length];				
		for (int i = 0; i < prizes.Length; i++)
		{
			mTickAngles[i] = prizes[i].startAngle;
			
			// Clothing prizes get this spin's item; when InitializeRandom leaves no item, the slot
			// pays coins instead.
			if (prizes[i].type == Prize.Type.ClothingItem)
			{
				prizes[i].InitializeRandom(randomPrizeItem);
				
				//If we didn't find a prize, just give them coins.
				if (prizes[i].itemID == -1)
				{
					prizes[i].type = Prize.Type.Coins;
				}
			}
		}
		StartCoroutine(Spin());
	}
	
	
	/// <summary>
	/// Redraws the streak display once after Spin requests it: all five arrows are hidden, then the
	/// first consecutiveDays of them are shown again.
	/// </summary>
	void Update()
	{
		if (mUpdateConsecutiveDaysGraphics)
		{
			mUpdateConsecutiveDaysGraphics = false;
			
			if (progressArrow1)
				progressArrow1.gameObject.SetActiveRecursively(false);
			
			if (progressArrow2)
				progressArrow2.gameObject.SetActiveRecursively(false);
			
			if (progressArrow3)
				progressArrow3.gameObject.SetActiveRecursively(false);
			
			if (progressArrow4)
				progressArrow4.gameObject.SetActiveRecursively(false);
			
			if (progressArrow5)
				progressArrow5.gameObject.SetActiveRecursively(false);

			// Example: a streak of 3 shows arrows 1 to 3 and the DAILYWHEEL_DAY3 text.
			if (consecutiveDays >= 1)
			{
				if (progressArrow1)
					progressArrow1.gameObject.SetActiveRecursively(true);
				else
					Debug.LogError("Failure");
			}
			
			if (consecutiveDays >= 2 && progressArrow2)
				progressArrow2.gameObject.SetActiveRecursively(true);
			
			if (consecutiveDays >= 3 && progressArrow3)
				progressArrow3.gameObject.SetActiveRecursively(true);
			
			if (consecutiveDays >= 4 && progressArrow4)
				progressArrow4.gameObject.SetActiveRecursively(true);
			
			if (consecutiveDays >= 5 && progressArrow5)
				progressArrow5.gameObject.SetActiveRecursively(true);
			
			
			// Values outside 1 to 5 leave the text unchanged.
			if (consecutiveDaysText)
			{
				switch (consecutiveDays)
				{
					case 1:
						consecutiveDaysText.Text = LocalizationText.GetText("DAILYWHEEL_DAY1");
						break;
					case 2:
						consecutiveDaysText.Text = LocalizationText.GetText("DAILYWHEEL_DAY2");
						break;
					case 3:
						consecutiveDaysText.Text = LocalizationText.GetText("DAILYWHEEL_DAY3");
						break;
					case 4:
						consecutiveDaysText.Text = LocalizationText.GetText("DAILYWHEEL_DAY4");
						break;
					case 5:
						consecutiveDaysText.Text = LocalizationText.GetText("DAILYWHEEL_DAY5");
						break;
				}
			}
		}
	}
	
	//Sets up the sparkles.
	private void SetUpSparkles()
	{
		// mSetUpSparkles only turns true once the layer change succeeds, so failed attempts are
		// retried on the next call.
		if (SparkleManager.Instance && sparkleLocation && !mSetUpSparkles)
		{
			GameObject sparkles = SparkleManager.Instance.FindSparkleInObject(sparkleLocation);
			if (sparkles != null)
			{
				//Make the sparkles very small.
				ParticleEmitter pe = sparkles.GetComponentInChildren<ParticleEmitter>();
				if (pe)
				{
					pe.minSize = 10;
					pe.maxSize = 12;
				}
				
				// Moves the sparkles onto this object's layer.
				mSetUpSparkles = SparkleManager.Instance.SetLayerRecursively(sparkles, true, LayerMask.LayerToName(gameObject.layer));
			}
		}
	}
    
	/// <summary>
	/// Plays the named clip on the displayed character and records its length so OnDisplay can
	/// return it to idle.
	/// </summary>
	public void AnimateCharacter(string animation)
	{
		if (mAnimatingCharacter != null)
		{
			CharacterAnimation ca = mAnimatingCharacter.GetComponentInChildren<CharacterAnimation>();
			if (ca != null)
			{
				ca.Play(animation);
				
				mIsAnimatingCharacter = true;
				mAnimatingCharacterValue = 0.0f;
				
				GameObject so = ca.gameObject;
				Animation a = so.GetComponentInChildren<Animation>();
				if (a != null)
				{
					AnimationClip clip = a.GetClip(animation);
					if (clip != null)
					{
						// Example: a 2.0 second clip ends the animation after 1.9 seconds of
						// accumulated time.
						mAnimatingCharacterDuration = clip.length - 0.1f;
					}
				}
				mIsAnimating = true;
			}
		}
	}
	
	public void StopAnimation(GameObject character)
	{
		if (character != null)
		{
			CharacterAnimation ca = character.GetComponentInChildren<CharacterAnimation>();
			if (ca != null)
			{
				ca.Play(CharacterAnimation.Common.Idle);
			}
		}
	}
	
	/// <summary>
	/// Runs one spin in three phases: wait for a press, follow the drag, then coast down to zero
	/// speed and pay out.
	/// </summary>
	IEnumerator Spin()
	{
		DebugUtils.Assert(wheel != null, "The Wheel object is not set.");
		
		// A paid extra spin keeps the streak read at the first spin.
		if (!spinningAgain)
		{
			consecutiveDays = GetConsecutiveDaysLoggedIn();
			mUpdateConsecutiveDaysGraphics = true;
		}

		// Clearing the previous mouse position while unpressed makes the first pressed frame
		// report a zero delta.
		while (wheel.controlState != UIButton.CONTROL_STATE.ACTIVE)
		{
			mPreviousPosition = Vector3.zero;
			yield return null;
		}
		
		Vector3 wheelScreenPosition = Vector3.zero;
		
		DebugUtils.Assert(GUICamera.Instance != null, "GUI Camera not found.");
		if (GUICamera.Instance != null)
		{
			Camera guiCamera = GUICamera.Instance.GetComponent<Camera>();
			DebugUtils.Assert(guiCamera != null, "No camera in GUI Camera instance.");
			if (guiCamera != null)
			{
				wheelScreenPosition = guiCamera.WorldToScreenPoint(wheel.transform.position);
			}
		}
		
		float lastWheelRotation = 0;
		float wheelRotationSpeed = 0;
		float rotation = 0;
		
		bool exitingDraggableRegion = false;

		// Keeps following the drag while pressed, and after release keeps waiting until the last
		// drag moved at least 5 degrees, so a tiny flick does not start a spin.
		while (wheel.controlState == UIButton.CONTROL_STATE.ACTIVE || Mathf.Abs(rotation) < 5)
		{	
			if (wheel.controlState == UIButton.CONTROL_STATE.ACTIVE)
			{
				WheelTouch touch = GetInputValue();
				
				//Check to see if we've moved too far outside the wheel to count.
				if (Mathf.Abs(touch.position.x - wheelScreenPosition.x) / Screen.width > 0.25 ||
					Mathf.Abs(touch.position.y - wheelScreenPosition.y) / Screen.height > 0.25)
				{
					// Example: on a 1024 pixel wide screen, a pointer more than 256 pixels left or
					// right of the wheel centre ends the drag.
					exitingDraggableRegion = true;
				}
				
				
				// Example: a 20 pixel move with sensitivity 0.5 gives 10 degrees; speed is that
				// value clamped to minimumSpeed to maximumSpeed.
				rotation = touch.deltaPosition.magnitude * wheelSensitivity;
				
				wheelRotationSpeed = Mathf.Clamp(rotation, minimumSpeed, maximumSpeed);
				// Dragging down negates the direction and being left of the centre negates it
				// again, so down on the left spins the positive way.
				if (touch.deltaPosition.y < 0)
				{
					rotation = -rotation;
					wheelRotationSpeed = -wheelRotationSpeed;
				}
				if (touch.position.x < wheelScreenPosition.x)
				{
					rotation = -rotation;
					wheelRotationSpeed = -wheelRotationSpeed;
				}
				
				//Speed it up just a bit if we hit the edge.
				if (exitingDraggableRegion)
				{
					// Leaving the region adds a random boost of up to 25 percent to the release
					// speed.
					wheelRotationSpeed *= UnityEngine.Random.Range(1.0f, 1.25f);
				}

				lastWheelRotation = mCurrentWheelRotation;
				mCurrentWheelRotation = MathUtils.FitAngle(mCurrentWheelRotation + rotation);

				PlayTickSound(lastWheelRotation, mCurrentWheelRotation, wheelRotationSpeed);
				wheel.transform.Rotate(new Vector3(0, 0, rotation));
				
				if (wheel2)
				{
					wheel2.transform.Rotate(new Vector3(0, 0, rotation));
				}
				if (exitingDraggableRegion) { break; }
			}
			else
			{
				// While released, the next press starts from a zero delta instead of jumping from
				// the old position.
				mPreviousPosition = Vector3.zero;
			}
			yield return null;
		}
		
		if (exitButtonRoot != null)
		{
			ToggleButtonEnabled(exitButtonRoot, false);
			isBackActive = false;
		}
		
		// Example: damping 0.05 plus a random 0.03 gives 0.08, so a release speed of 10 coasts
		// about 125 frames.
		mDampingWithRandomness = damping + UnityEngine.Random.Range(0.0f, 0.05f);
		
		AnimateCharacter(CharacterAnimation.Girl.QuestGiverCongratulations.ToString());
		
		// Speed steps toward zero by the damping each frame and snaps to zero once smaller than
		// one step, so the loop always ends.
		while (wheelRotationSpeed != 0)
		{
			lastWheelRotation = mCurrentWheelRotation;
			mCurrentWheelRotation = MathUtils.FitAngle(mCurrentWheelRotation + wheelRotationSpeed);
			
			PlayTickSound(lastWheelRotation, mCurrentWheelRotation, wheelRotationSpeed);
			wheel.transform.Rotate(new Vector3(0, 0, wheelRotationSpeed));
			if (wheel2)
			{
				wheel2.transform.Rotate(new Vector3(0, 0, wheelRotationSpeed));
			}
			if (wheelRotationSpeed > 0)
			{
				wheelRotationSpeed -= mDampingWithRandomness;
			}
			else if (wheelRotationSpeed < 0)
			{
				wheelRotationSpeed += mDampingWithRandomness;
			}
			if (Mathf.Abs(wheelRotationSpeed) < mDampingWithRandomness)
			{
				wheelRotationSpeed = 0;
			}
			yield return null;
		}
		
		// Rewards are handed out only after the wheel has fully stopped, using the final angle.
		DailyLottoCheck.SetLastLoginDate(Tools.GetCurrentTime());
		
		DistributePrize(mCurrentWheelRotation, consecutiveDays);
		DateTime dt = DateTime.Now;
		// The next bonus time is stored 30 seconds from now; GetConsecutiveDaysLoggedIn measures
		// the streak window from it.
		dt = dt.AddSeconds(30);
		Profile.Instance.Set("NextBonusTime", dt.ToString());
		// Stored one higher so the next spin inside the window reads the increased streak.
		Profile.Instance.Set("ConsecutiveDays", consecutiveDays+1);
	}

	/// <summary>
	/// Greys out a button and disables its colliders, or restores full colour and colliders;
	/// inactive children are included.
	/// </summary>
	private static void ToggleButtonEnabled(GameObject btn, bool on)
	{
		if (btn != null) 
		{ 
			Color buttonColor;
			if (on)
			{
				buttonColor = new Color(1, 1, 1, 1);
			}
			else
			{
				buttonColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
			}
				
			UIWidget[] widgets = btn.GetComponentsInChildren<UIWidget>(true);
			if (widgets != null)
			{
				foreach (UIWidget widget in widgets)
				{
					widget.color = buttonColor;
				}
			}

			BoxCollider[] boxColliders = btn.GetComponentsInChildren<BoxCollider>(true);
			foreach (BoxCollider collider in boxColliders)
			{
				collider.enabled = on;
			}
		}
	}
	
	/// <summary>
	/// Checks each tick angle against the range the wheel just swept and plays a tick for each
	/// match.
	/// </summary>
	void PlayTickSound(float lastRotation, float currentRotation, float speed)
	{
		// Swapping for negative speed keeps the range passed to IsAngleInRange in the same order
		// as for forward spins.
		if (speed < 0)
		{
			float temp = currentRotation;
			currentRotation = lastRotation;
			lastRotation = temp;
		}
		
		for (int i = 0; i < mTickAngles.Length; i++)
		{
			if (MathUtils.IsAngleInRange(mTickAngles[i], lastRotation, currentRotation) && GlobalAudioListener.instance)
			{
				GlobalAudioListener.instance.Play(wheelTickSoundString, 1.0f);
			}
		}
	}

	/// <summary>
	/// Returns 1 unless a next bonus time is saved; then, within 2 days of it, the saved streak,
	/// capped at MAX_CONSECUTIVE_DAYS.
	/// </summary>
	int GetConsecutiveDaysLoggedIn()
	{
		int retDays = 1;
		if (!String.IsNullOrEmpty(Profile.Instance.GetString("NextBonusTime")))
		{
			DateTime prevLogIn = DateTime.Parse(Profile.Instance.GetString("NextBonusTime"));
			TimeSpan ts = DateTime.Now - prevLogIn;
			
			if (ts.TotalDays < 2)
			{
				retDays = Profile.Instance.GetInt("ConsecutiveDays");
			}

			// Example: a saved streak of 7 becomes 5.
			if (retDays > MAX_CONSECUTIVE_DAYS)
			{
				retDays = MAX_CONSECUTIVE_DAYS;
			}
		}
		return retDays;
	}
	
	private class WheelTouch
	{
		public Vector3 position;
		public Vector3 deltaPosition;
	}
	
	/// <summary>
	/// Builds one frame of mouse input; the delta is zero when no earlier sample is stored.
	/// </summary>
	WheelTouch GetInputValue()
	{
		WheelTouch touch = new WheelTouch();
		touch.position = Input.mousePosition;
		
		if (mPreviousPosition != Vector3.zero)
		{
			touch.deltaPosition = Input.mousePosition - mPreviousPosition;
		}
		else
		{
			touch.deltaPosition = mPreviousPosition;
		}
		
		mPreviousPosition = Input.mousePosition;
		
		return touch;
	}
	
	/// <summary>
	/// Returns the first prize whose CanClaim accepts the current wheel angle, or null when none
	/// does.
	/// </summary>
	Prize CurrentPrizeOnTicker()
	{
		Prize retPrize = null;
		for (int i = 0; i < prizes.Length; i++)
		{
			retPrize = prizes[i];
			if (retPrize.CanClaim(mCurrentWheelRotation))
			{
				return retPrize;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Claims the first prize whose CanClaim accepts the final angle, records a clothing win, logs
	/// an analytics event and shows the winner pop-up.
	/// </summary>
	void DistributePrize(float rotation, int multiplier)
	{
		Prize prizeToClaim = null;
		
		for (int i = 0; i < prizes.Length; i++)
		{
			prizeToClaim = prizes[i];
			if (prizeToClaim.CanClaim(rotation))
			{
				for (int m = 0; m < (prizeToClaim.type == Prize.Type.Coins || prizeToClaim.type == Prize.Type.Experience ? multiplier : 1); m++) prizeToClaim.Claim(); // the streak multiplies coins and experience, as tracked below
				
				// Clothing wins are saved at once so the item is skipped on later spins.
				if (prizeToClaim.type == Prize.Type.ClothingItem && randomPrizeItem != -1)
				{
					mItemsAlreadyGiven.Add(randomPrizeItem);
					SaveGivenItems();
				}
				break;
			}
		}
		
		DebugUtils.Assert(prizeToClaim != null, "The Prize should never be null.");
		
		string prizeText = String.Empty;
		// Diamonds show the raw amount; other prizes format their text with the streak multiplier.
		if (prizeToClaim.type == Prize.Type.Diamonds)
		{
			prizeText = prizeToClaim.amount.ToString();
		}
		else
		{
			prizeText = prizeToClaim.ToString(multiplier);
		}
		
		DailyLottoWinnerUI.IconType icon = DailyLottoWinnerUI.IconType.None;
		if (prizeToClaim.type == Prize.Type.Diamonds)
		{
			icon = DailyLottoWinnerUI.IconType.Diamonds;
			
			PlayerStats ps = PlayerStats.Instance;
			if (ps)
			{
				// The event fields carry the streak minus one, current player stats, level index
				// and the won diamonds, coins and XP, with zero for types not won.
				FashionistaEventTracker.Instance.RegisterEvent("Daily Spin Bonus", new object[]{ consecutiveDays - 1, ps.diamonds, ps.coins, ps.confidence, ps.energy, PlayerStats.LevelToLevelIndex( ps.level ), prizeToClaim.amount, 0, 0});
			}
		}
		else if (prizeToClaim.type == Prize.Type.Coins)
		{
			icon = DailyLottoWinnerUI.IconType.Coins;
			
			PlayerStats ps = PlayerStats.Instance;
			if (ps)
			{
				// Coins are logged as amount times streak after PlayerStats applies its bonuses;
				// XP below is handled the same way.
				FashionistaEventTracker.Instance.RegisterEvent("Daily Spin Bonus", new object[]{ consecutiveDays - 1, ps.diamonds, ps.coins, ps.confidence, ps.energy, PlayerStats.LevelToLevelIndex( ps.level ), 0, PlayerStats.Instance.CalculateCoinRewardWithBonuses(prizeToClaim.amount * consecutiveDays), 0});
			}
		}
		else if (prizeToClaim.type == Prize.Type.Experience)
		{
			icon = DailyLottoWinnerUI.IconType.XP;

			PlayerStats ps = PlayerStats.Instance;
			if (ps)
			{
				FashionistaEventTracker.Instance.RegisterEvent("Daily Spin Bonus", new object[]{ consecutiveDays - 1, ps.diamonds, ps.coins, ps.confidence, ps.energy, PlayerStats.LevelToLevelIndex( ps.level ), 0, 0, PlayerStats.Instance.CalculateXPRewardWithBonuses(prizeToClaim.amount * consecutiveDays)});
			}
		}

		if (winnerPopUp)
		{
			winnerPopUp.DisplayWinner(icon, prizeText);
		}
	}

	/// <summary>
	/// Writes ids as space-separated text, e.g. "12 40 "; StartSpin drops the empty trailing entry
	/// when reading.
	/// </summary>
	void SaveGivenItems()
	{
		string ids = String.Empty;
		foreach (int val in mItemsAlreadyGiven)
		{
			ids += val + " ";
		}
		Profile.Instance.Set("DailyLottoItemsGiven", ids);
	}
	
	/// <summary>
	/// Asks the player to confirm leaving; the yes choice is named by the string
	/// "OnClickYesForWarning" rather than by a method reference.
	/// </summary>
	void ExitWheelOfFortune()
	{
		WarningPopUp.ShowTwoButton(LocalizationText.GetText("STYLEBATTLE_LEAVE_QUESTION"),
			LocalizationText.GetText("STYLEBATTLE_LEAVE_TITLE"),
			LocalizationText.GetText("GLOBAL_NO"),
			LocalizationText.GetText("GLOBAL_YES"),
				this, null, "OnClickYesForWarning", false
		);
		PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Normal);
	}
	private void OnClickYesForWarning()
	{
		Exit();
	}
	
	/// <summary>
	/// Clears active state, records the login date so the wheel counts as used, removes sparkles
	/// and pops the pop-up.
	/// </summary>
	void Exit()
	{
		mActive = false;
		isBackActive = false;
		
		DailyLottoCheck.SetLastLoginDate(Tools.GetCurrentTime());
		RemoveSparkle();
		spinningAgain = false;
		
		Pop();
	}
	
	//Exit logic
	public override void OnClickBack()
	{
		ExitWheelOfFortune();
	}

	/// <summary>
	/// Runs a fresh spin while keeping the current streak, and re-enables the exit button that the
	/// previous spin disabled.
	/// </summary>
	public void SpinAgain()
	{
		spinningAgain = true;
		InitializeLotto();
		StartSpin();
		
		if (exitButtonRoot != null)
		{
			ToggleButtonEnabled(exitButtonRoot, true);
			isBackActive = true;
		}
	}
	
	public void OnOkay()
	{
		Exit();
	}
	
	/// <summary>
	/// Charges one diamond for an extra spin; returns false only when a PlayerStats instance exists
	/// and the spend fails.
	/// </summary>
	public bool OnSpinAgain()
	{
		PlayerStats ps = PlayerStats.Instance;
		if (ps != null && !ps.SpendDiamonds(1))
		{
			return false;
		}
		FashionistaEventTracker.Instance.RegisterEvent("Pay Diamonds to Spin Again", new object[]{ 1 });
		SpinAgain();
		
		return true;
	}
	
	//Sounds.
	public void PlayBGM(string sound)
	{
		// The returned source is kept so StopBGM can stop this track.
		if (sound != null)
		{
			mSoundSource = GlobalAudioListener.instance.PlayMusic(sound, 1.0f);
		}
	}
	
	public void StopBGM()
	{
		if (GlobalAudioListener.instance)
		{
			GlobalAudioListener.instance.StopSound(mSoundSource);
		}
	}
}
