/*
 * Plays a timed, layered gift-box reveal for a chosen level. PlayAnimation picks that level's
 * timer spec, starts the level's music, clears the per-effect done flags and stores the callbacks.
 * Each frame, Update advances animTimer and starts each effect once, on the first frame its
 * threshold is passed. Update also calls the pop callback once at popTimer. When dismissTimer is
 * reached, Dismiss stops and hides everything, runs the completion and cheat-menu callbacks once,
 * stops the music and plays the end chime. Start hides the effects first, so none shows before its
 * threshold.
 */
using UnityEngine;

public class AnimationController :  MonoBehaviour 
{

	/// <summary>
	/// Receives giftPosition and the spec's scalingTimer, passed through unchanged.
	/// </summary>
	public delegate void GiftPopDelegate(Transform t, float scalingTime);
	public delegate void CompletionDelegate();
	public GiftPopDelegate giftPopDelegate = null;
	public CompletionDelegate completionDelegate = null;
	/// <summary>
	/// Nothing in this class assigns it; Dismiss runs it after the completion callback and then
	/// clears it.
	/// </summary>
	public CompletionDelegate cheatMenuDelegate = null;

	/// <summary>
	/// The level number is appended as text, so level 2 plays "sfx_lottery_animation_video_2".
	/// </summary>
	private string animationBGM = "sfx_lottery_animation_video_";
	private string animationEndChime = "sfx_lottery_chime";

	/// <summary>
	/// Seconds since PlayAnimation, compared each frame against every threshold in
	/// currentTimerSpec.
	/// </summary>
	private float animTimer; //Keep track of how long we've been alive

	/// <summary>
	/// Each flag guards one effect so it starts only once, even though its threshold stays passed
	/// on every later frame.
	/// </summary>
	private bool bgDone = false;
	private bool boxShowDone = false;
	private bool boxOpenDone = false;
	private bool glowDone = false;
	private bool beamsDone = false;
	private bool spiralDone = false;
	private bool confettiDone = false;
	private bool starsDone = false;
	private bool popDone = false;

	private AudioSource animationBGMSource;

	[System.Serializable]
	public class BoxAnimationTimers
	{
		/// <summary>
		/// Thresholds are seconds from the start. Because animTimer is never below 0, the default
		/// -1 fires on the first Update, and a dismissTimer left at -1 dismisses on that first
		/// frame.
		/// </summary>
		public float bgTimer = -1;
		public float boxShowTimer = -1;
		public float boxOpenTimer = -1;
		public float glowTimer = -1;
		public float beamTimer = -1;
		public float spiralTimer = -1;
		public float starTimer = -1;
		public float confettiTimer = -1;
		public float popTimer = -1;
		public float scalingTimer = -1;
		public float dismissTimer = -1;
		
		/// <summary>
		/// The background and the two box steps have no toggle and play whenever their timers pass.
		/// </summary>
		public bool doGlow = false;
		public bool doBeams = false;
		public bool doSpiral = false;
		public bool doStars = false;
		public bool doConfetti = false;

		public Color bgColor = Color.black;
	}

	/// <summary>
	/// Indexed with level-1, so levels 1 to 4 map to entries 0 to 3, and any other non-zero level
	/// throws.
	/// </summary>
	public BoxAnimationTimers[] timerSpecs = new BoxAnimationTimers[4];
	public BoxAnimationTimers currentTimerSpec;

	private bool isAnimating = false;

	public Animation bgAnimation = null;
	public Animation boxAnimation = null;
	public Animation glowAnimation = null;
	public Animation beamAnimation = null;
	public Animation spiralAnimation = null;
	public Animation starAnimation = null;
	public Animation confettiAnimation = null;
	public Material bgMat = null;


	public Transform giftPosition = null;

	public string boxAppearName = "box_appear";
	public string boxOpenName = "box_open";
	public string boxStayName = "box_stay";
	public string boxDisappearName = "box_disappear";
	public string spiralFadeName = "ChangeColor";
	public string spiralMoveName = "Take 001";

	// Use this for initialization
	void Start () 
	{
		//Check our objects to make sure they've been set!
		if(bgAnimation == null || boxAnimation == null || glowAnimation == null || beamAnimation == null ||
		   spiralAnimation == null || confettiAnimation == null || giftPosition == null)
		{
			Debug.LogError("Animation Controller needs all object variables to be set in the editor.");
		}

		//Hide our subanimation components!
	    bgAnimation.gameObject.SetActiveRecursively(false);
		boxAnimation.gameObject.SetActiveRecursively(false);
		glowAnimation.gameObject.SetActiveRecursively(false);
		beamAnimation.gameObject.SetActiveRecursively(false);
		spiralAnimation.gameObject.SetActiveRecursively(false);
		starAnimation.gameObject.SetActiveRecursively(false);
		confettiAnimation.gameObject.SetActiveRecursively(false);
	}

	public void PlayAnimation(int level, GiftPopDelegate popDel, CompletionDelegate completionDel)
	{
		// Level 0 leaves every field untouched, so a running animation keeps going and the new
		// callbacks are never stored.
		if(level == 0)
		{
			return;
		}

		//Play the applicable BGM.
		if(GlobalAudioListener.instance)
		{
			// The returned source is kept so that Dismiss stops this exact clip.
			animationBGMSource = GlobalAudioListener.instance.Play(animationBGM + level);
		}
		
		//Grab the right timer spec to use.
		currentTimerSpec = timerSpecs[(level-1)];
		
		//Start us off at 0
		animTimer = 0;
		isAnimating = true;
		
		//Reset all bools.  These bools are set to true when the needed animation has been played, to prevent
		//it being played multiple times (once enough time has elapsed for it to play).  Once we restart the 
		//animation, we need to reset them so everything gets rolling again.
		bgDone = false;
		boxShowDone = false;
		boxOpenDone = false;
		glowDone = false;
		beamsDone = false;
		spiralDone = false;
		starsDone = false;
		confettiDone = false;
		popDone = false;
		
		//Store our pop delegate for calling later
		giftPopDelegate = popDel;
		// These replace any stored callbacks, so restarting before a dismissal drops the earlier
		// completion callback without calling it.
		completionDelegate = completionDel;
		
		// The tint is applied at once, before the background effect is activated at bgTimer.
		bgMat.SetColor("_Color", currentTimerSpec.bgColor);
	}

	public bool isComplete()
	{
		// Also true before the first PlayAnimation call.
		return !isAnimating;
	}

	/// <summary>
	/// Stops and hides every effect, then clears the completion and cheat-menu callbacks and runs
	/// each of them once.
	/// </summary>
	public void Dismiss()
	{
		// Dismiss can be called early to cut the sequence short; Update also calls it at
		// dismissTimer.
		bgAnimation.Stop();
		boxAnimation.Stop();
		glowAnimation.Stop();
		beamAnimation.Stop();
		spiralAnimation.Stop();
		starAnimation.Stop();
		confettiAnimation.Stop();

		bgAnimation.gameObject.SetActiveRecursively(false);
		boxAnimation.gameObject.SetActiveRecursively(false);
		glowAnimation.gameObject.SetActiveRecursively(false);
		beamAnimation.gameObject.SetActiveRecursively(false);
		spiralAnimation.gameObject.SetActiveRecursively(false);
		starAnimation.gameObject.SetActiveRecursively(false);
		confettiAnimation.gameObject.SetActiveRecursively(false);

		//Make sure the confetti particles get totally erased!
		confettiAnimation.transform.localPosition = Vector3.zero;
		confettiAnimation.particleEmitter.ClearParticles();
		starAnimation.particleEmitter.ClearParticles();

		isAnimating = false;
		giftPopDelegate = null;
		// The callbacks are copied and their fields cleared before invoking them. A callback that
		// calls Dismiss therefore won't rerun them, and one that calls PlayAnimation keeps its
		// newly stored callbacks.
		CompletionDelegate completion = completionDelegate;
		CompletionDelegate cheatMenu = cheatMenuDelegate;
		AudioSource bgmSource = animationBGMSource;
		cheatMenuDelegate = null;
		completionDelegate = null;
		if(completion != null) 
		{
			completion();
		}

		if (cheatMenu != null)
		{
			cheatMenu();
		}


		//Stop the animation BGM and play the end chime.
		if(GlobalAudioListener.instance)
		{
			GlobalAudioListener.instance.StopSound(bgmSource);
			// If a callback started new music through PlayAnimation, the field now holds that
			// newer source, so it is left in place.
			if(animationBGMSource == bgmSource)
			{
				animationBGMSource = null;
			}
			GlobalAudioListener.instance.Play(animationEndChime);
		}
	}

	// Update is called once per frame
	void Update () 
	{
		if(isAnimating)
		{
			// Uses scaled frame time, so every threshold waits while Time.timeScale is 0.
			animTimer += Time.deltaTime;
			
			// The dismissal check runs first, so an effect whose threshold is at or after
			// dismissTimer never starts; with dismissTimer 5, a confettiTimer of 6 never plays.
			if(animTimer >= currentTimerSpec.dismissTimer)
			{
				Dismiss();
			}
			else
			{
				// The checks are independent, so one long frame can start several effects
				// together.
				if(animTimer >= currentTimerSpec.bgTimer && !bgDone)
				{
					bgAnimation.gameObject.SetActiveRecursively(true);
					bgAnimation.Play();
					bgDone = true;
				}

				if(animTimer >= currentTimerSpec.boxShowTimer && !boxShowDone)
				{
					boxAnimation.gameObject.SetActiveRecursively(true);
					boxAnimation.Play(boxAppearName, AnimationPlayMode.Stop);
					boxShowDone = true;
				}

				// Box show and open share boxAnimation; if both thresholds pass on the same frame,
				// box_open is played second in Stop mode and replaces box_appear.
				if(animTimer >= currentTimerSpec.boxOpenTimer && !boxOpenDone)
				{
					boxAnimation.gameObject.SetActiveRecursively(true);
					boxAnimation.Play(boxOpenName, AnimationPlayMode.Stop);
					boxOpenDone = true;
				}

				if(animTimer >= currentTimerSpec.glowTimer && currentTimerSpec.doGlow && !glowDone)
				{
					glowAnimation.gameObject.SetActiveRecursively(true);
					glowAnimation.Play();
					glowDone = true;
				}
				
				if(animTimer >= currentTimerSpec.beamTimer && currentTimerSpec.doBeams && !beamsDone)
				{
					beamAnimation.gameObject.SetActiveRecursively(true);
					beamAnimation.Play();
					beamsDone = true;
				}

				if(animTimer >= currentTimerSpec.spiralTimer && currentTimerSpec.doSpiral && !spiralDone)
				{
					spiralAnimation.gameObject.SetActiveRecursively(true);
					spiralAnimation.Play(spiralFadeName, AnimationPlayMode.Stop);
					// The speed is set after Play and slows the fade to 0.3x, so a 1-second clip
					// lasts about 3.3 seconds.
					spiralAnimation[spiralFadeName].speed = 0.3f;
					spiralDone = true;
				}

				if(animTimer >= currentTimerSpec.starTimer && currentTimerSpec.doStars && !starsDone)
				{
					starAnimation.gameObject.SetActiveRecursively(true);
					starAnimation.Play();
					starsDone = true;
				}

				if(animTimer >= currentTimerSpec.confettiTimer && currentTimerSpec.doConfetti && !confettiDone)
				{
					confettiAnimation.gameObject.SetActiveRecursively(true);
					confettiAnimation.Play();
					confettiDone = true;
				}

				// Without a pop callback this step is skipped. Clearing the callback after use
				// means Dismiss finds it already null.
				if(animTimer >= currentTimerSpec.popTimer && giftPopDelegate != null && !popDone)
				{
					giftPopDelegate(giftPosition, currentTimerSpec.scalingTimer);
					giftPopDelegate = null;
					popDone = true;
				}
			}
		}
	}
}
