/*
 * One row of the job list: shows a job's name, energy cost, coin reward, XP progress bar, earned
 * ribbons and locked or unlocked state, and handles doing or unlocking the job. SetJobData
 * supplies a JobData object, which is held by reference and changed here, and UpdateJobBar redraws
 * from it on that call and every frame. OnClickDoJob spends energy, adds XP and coins, advances
 * ribbons through three tiers and plays a sparkle effect at the bar. After the effect's wait time
 * it reports the job to quests; until then the list's back, close and drag controls are disabled.
 * Unlocking early goes through a confirmation popup that calls UnlockJob to pay diamonds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Scripts/UI/Jobs/JobItem")]
public class JobItem : MonoBehaviour
{
	public SpriteText txtCoinsEarned = null;
	public SpriteText txtEnergyCost = null;
	public SpriteText txtJobName = null;
	public SpriteText txtDiamondsToUnlock = null;
	public SpriteText txtLevelRequiredToUnlock = null;

	public GameObject ribbon1 = null;
	public GameObject ribbon2 = null;
	public GameObject ribbon3 = null;

	public GameObject ribbon1Outline = null;
	public GameObject ribbon2Outline = null;
	public GameObject ribbon3Outline = null;

	public UISpriteProgressBar barXP = null;
	public GameObject lockedRoot = null;
	public GameObject unlockedRoot = null;
	/// <summary>
	/// Deactivated once the job has three ribbons; nothing in this class activates it again.
	/// </summary>
	public GameObject bs = null;

	public string positiveString = "sfx_menu_close";
	public string negativeString = "sfx_menu_locked";
	
	public UIRageColor backgroundRageColorLocked = null;
	public UIRageColor backgroundRageColorUnlocked = null;
	public RageSpline backgroundRageSpline = null;
	
	JobData mCurrentJobData = null;
	
	/// <summary>
	/// XP needed within each ribbon tier; progress resets to zero when the first and second ribbons
	/// are earned.
	/// </summary>
	int mJobXpRequiredToEarn1st = 15;
	int mJobXpRequiredToEarn2nd = 30;
	int mJobXpRequiredToEarn3rd = 60;
	
	string jobName = string.Empty;

	ButtonExplosionFX mProgressBarExplosionFX = null;
	/// <summary>
	/// World position of the XP bar at Start, used as the base for placing the explosion effect
	/// after a job is done.
	/// </summary>
	Vector3 initialBEFXPos;

	/// <summary>
	/// Passed to PrepCoinRewardForDisplay as the normal colour of the coin text.
	/// </summary>
	protected Color mOriginalTextColour = Color.black;
	
	
	
	
#region MonoBehaviour
	void Start ()
	{
		if(SparkleManager.Instance && barXP)
		{
			GameObject spark = SparkleManager.Instance.GetSelectedPrefab(SparkleManager.SparklePrefab.ButtonExplosion);	
			if(barXP)
			{
				// The sparkle is parented under the XP bar so that OnDestroy can find it among the
				// bar's children and unregister it.
				spark.transform.parent = barXP.transform;
				initialBEFXPos = barXP.transform.position;
				spark.layer = this.gameObject.layer;
				spark.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
			}

			SparkleManager.Instance.AddSparkle(spark);
		}
	}
	
	void OnDestroy()
	{
		if(SparkleManager.Instance && barXP)
		{
	    	// Includes inactive children, so sparkles that are hidden at the time are still
	    	// unregistered.
	    	ButtonExplosionFX[] fxobjs = barXP.GetComponentsInChildren<ButtonExplosionFX>(true);
			
	    	GameObject spark;
			foreach (ButtonExplosionFX spObj in fxobjs)
			{
				spark = spObj.gameObject;
				SparkleManager.Instance.RemoveSparkle(spark);
			}
		}
	}
	
#endregion

	

#region API
	public int GetJobID()
	{
		// -1 means no job data has been set; the other getters below need SetJobData to have run
		// first.
		if (mCurrentJobData != null)
		{	
			return mCurrentJobData.jobID;
		}
		
		return -1;
	}
	
	public int GetXpEarned()
	{
		return mCurrentJobData.xpEarned;
	}
	
	public int GetNumRibbons()
	{
		return mCurrentJobData.numRibbonsEarned;
	}
	
	public int GetUnlocked()
	{
		return mCurrentJobData.unlocked ? 1 : 0;
	}
#endregion



	void Update()
	{
		// Redrawing every frame lets a level-up unlock the job while the list is open.
		UpdateJobBar();
	}

	public void SetJobData(JobData data)
	{
		mCurrentJobData = data;
		// The localized name is cached here and reused by UpdateJobBar and by the mastery
		// notification.
		jobName = LocalizationText.GetText(data.jobNameLocKey);
		
		UpdateJobBar();
	}

	void UpdateJobBar()
	{
		PlayerStats playerStats = PlayerStats.Instance;
		
		if (playerStats && mCurrentJobData != null)
		{
			//If player reaches the required level, show the job as unlocked
			int playerLevel = playerStats.level;
			// Reaching the level sets unlocked on the shared data; nothing here sets it back to
			// false.
			if (playerLevel >= mCurrentJobData.levelRequired)
			{
				mCurrentJobData.unlocked = true;
			}
			
			if (txtDiamondsToUnlock && txtLevelRequiredToUnlock)
			{
				// The diamond cost to unlock early is one diamond per missing level; e.g. required
				// level 10 at level 7 shows 3.
				txtDiamondsToUnlock.Text = (mCurrentJobData.levelRequired - playerLevel).ToString();
				txtLevelRequiredToUnlock.Text = mCurrentJobData.levelRequired.ToString();
			}
		}
		
		if(mCurrentJobData != null)
		{
			if(txtJobName)
			{
				txtJobName.Text = jobName;
			}
			if(txtEnergyCost)
			{
				txtEnergyCost.Text = mCurrentJobData.energyRequired.ToString();
			}
			int rewardCoins = 0;
			// The bar fill is XP divided by the current tier's threshold; e.g. one ribbon and 12
			// XP show 12/30 = 0.4. Two or more ribbons use the threshold of 60.
			switch(mCurrentJobData.numRibbonsEarned)
			{
				case 0:
					if(txtCoinsEarned)
					{
						rewardCoins = mCurrentJobData.coinsEarned0Ribbon;
					}
					if(barXP)
					{
						barXP.SetValue(mCurrentJobData.xpEarned / (float)mJobXpRequiredToEarn1st);
					}
					break;
				case 1:
					if(txtCoinsEarned)
					{
						rewardCoins = mCurrentJobData.coinsEarned1Ribbon;
					}
					if(barXP)
					{
						barXP.SetValue(mCurrentJobData.xpEarned / (float)mJobXpRequiredToEarn2nd);
					}
					break;
				case 2:
				default:
					if( txtCoinsEarned)
					{
						rewardCoins = mCurrentJobData.coinsEarned2Ribbons;
					}
					if(barXP)
					{
						barXP.SetValue(mCurrentJobData.xpEarned / (float)mJobXpRequiredToEarn3rd);
					}
					break;
			}

			// rewardCoins stays 0 when there is no coin text object.
			UIBonusHelper.PrepCoinRewardForDisplay(txtCoinsEarned, rewardCoins, mOriginalTextColour);
			
			// Outlines are shown for all three slots; only the filled ribbon sprites depend on the
			// ribbon count.
			ShowRibbons(ribbon1, ribbon1Outline, mCurrentJobData.numRibbonsEarned >= 1, true);
			ShowRibbons(ribbon2, ribbon2Outline, mCurrentJobData.numRibbonsEarned >= 2, true);
			ShowRibbons(ribbon3, ribbon3Outline, mCurrentJobData.numRibbonsEarned >= 3, true);
			
			if(mCurrentJobData.unlocked)
			{
				if(lockedRoot)
				{
					lockedRoot.SetActiveRecursively(false);
				}
				
				if(unlockedRoot)
				{
					unlockedRoot.SetActiveRecursively(true);
				}
				
				if(backgroundRageSpline && backgroundRageColorUnlocked)
				{	
					backgroundRageColorUnlocked.UpdateRageSpline(backgroundRageSpline, false, true);
				}
			}
			else
			{
				
				if(lockedRoot)
				{
					lockedRoot.SetActiveRecursively(true);
				}
				
				if(unlockedRoot)
				{
					unlockedRoot.SetActiveRecursively(false);
				}
				if(backgroundRageSpline && backgroundRageColorLocked)
				{	
					backgroundRageColorLocked.UpdateRageSpline(backgroundRageSpline, false, true);
				}
			}
			
			if(bs != null)
			{
				if(mCurrentJobData.numRibbonsEarned == 3)
				{
					bs.SetActiveRecursively(false);
				}
			}
		}
		else
		{
			Debug.LogWarning("error: job data not found");
		}
	}

	
	
	
#region Callbacks
	void OnClickDoJob()
	{	
		// HUDController.delay is set first, even when the job then fails for lack of energy.
		if(HUDController.Instance != null)
		{
			HUDController.Instance.delay = true;
		}

		PlayerStats playerStats = PlayerStats.Instance;
		
		if (playerStats && mCurrentJobData != null)
		{
			int energyRequired = mCurrentJobData.energyRequired;
			// On failure only the negative sound plays; stats, XP and events do not change.
			if (!playerStats.SpendEnergy(energyRequired))
			{
				PlaySound(negativeString);
			}
			else
			{
				PlaySound(positiveString);
				
				// XP grows by the energy spent; e.g. at 5 energy, a job with zero ribbons earns
				// its first ribbon on the third run (15 XP).
				mCurrentJobData.xpEarned += energyRequired;
				
				int diamondsGiven = 0;
				switch(mCurrentJobData.numRibbonsEarned)
				{

					case 0:
						// Each case logs the tier the job was done at; the default case logs -1
						// for jobs past the last ribbon.
						FashionistaEventTracker.Instance.RegisterEvent("Do Job", new object[] { 8,  mCurrentJobData.bitrackingIndex, mCurrentJobData.numRibbonsEarned,0,diamondsGiven,mCurrentJobData.coinsEarned0Ribbon,energyRequired });
						if (mCurrentJobData.xpEarned >= mJobXpRequiredToEarn1st)
						{
							mCurrentJobData.xpEarned = 0;
							mCurrentJobData.numRibbonsEarned = 1;
							
							MasteryNotification masteryNotification = MasteryNotification.Instance;
							if (masteryNotification)
							{
								masteryNotification.DisplayMastery(jobName, false, mCurrentJobData.diamondReward);
							}
						}
						
						playerStats.AddCoins(mCurrentJobData.coinsEarned0Ribbon);
						break;
					case 1:
						FashionistaEventTracker.Instance.RegisterEvent("Do Job", new object[] { 8,  mCurrentJobData.bitrackingIndex, mCurrentJobData.numRibbonsEarned,1, diamondsGiven,mCurrentJobData.coinsEarned1Ribbon,energyRequired });
						if (mCurrentJobData.xpEarned >= mJobXpRequiredToEarn2nd)
						{
							mCurrentJobData.xpEarned = 0;	
							mCurrentJobData.numRibbonsEarned = 2;
							
							MasteryNotification masteryNotification = MasteryNotification.Instance;
							if (masteryNotification)
							{
								masteryNotification.DisplayMastery(jobName, false, mCurrentJobData.diamondReward);
							}
						}
						playerStats.AddCoins(mCurrentJobData.coinsEarned1Ribbon);
						break;
					case 2:
						// The third ribbon pays diamondReward instead of resetting XP. The event
						// logged here still reports two ribbons, because it is sent before the
						// count changes.
						if (mCurrentJobData.xpEarned >= mJobXpRequiredToEarn3rd)
						{
							playerStats.AddDiamonds(mCurrentJobData.diamondReward);
							diamondsGiven =  mCurrentJobData.diamondReward; 
							
							FashionistaEventTracker.Instance.RegisterEvent("Do Job", new object[] { 8,  mCurrentJobData.bitrackingIndex, mCurrentJobData.numRibbonsEarned, 2, diamondsGiven ,mCurrentJobData.coinsEarned2Ribbons,energyRequired});
							mCurrentJobData.numRibbonsEarned = 3;
							
							MasteryNotification masteryNotification = MasteryNotification.Instance;
							if (masteryNotification)
							{
								masteryNotification.DisplayMastery(jobName, true, mCurrentJobData.diamondReward);
								
								// achievements.
                            	Achievement.Advance<ACWorkingHard>(1);
							}
						}
						else
						{
							FashionistaEventTracker.Instance.RegisterEvent("Do Job", new object[] { 8,  mCurrentJobData.bitrackingIndex, mCurrentJobData.numRibbonsEarned, 2, diamondsGiven,mCurrentJobData.coinsEarned2Ribbons,energyRequired });
						}
						
						playerStats.AddCoins(mCurrentJobData.coinsEarned2Ribbons);
					
						break;
					// With three ribbons the job keeps paying the top coin rate and has no further
					// XP threshold.
					default:
						{
							playerStats.AddCoins(mCurrentJobData.coinsEarned2Ribbons);
							FashionistaEventTracker.Instance.RegisterEvent("Do Job", new object[] { 8,  mCurrentJobData.bitrackingIndex, mCurrentJobData.numRibbonsEarned, -1, diamondsGiven,mCurrentJobData.coinsEarned2Ribbons,energyRequired});
						}
						break;
				}
				
				// save current state - for QA
				if(Profile.Instance)
				{
					// Marks a pending quest update in the profile; TriggerJobQuestCompleted clears
					// it once the quest is reported.
					Profile.Instance.Set("PendingJobQuestCompleted", "True");
				}
				
				UpdateJobBar();
				// The effect's x is offset from the bar's starting x by the bar's current fill
				// value, and z is fixed at -730.
				Vector3 position = new Vector3(initialBEFXPos.x + barXP.GetValue(),barXP.transform.position.y, -730f);
				ButtonExplosionFX fxRef = this.gameObject.GetComponentInChildren<ButtonExplosionFX>();
				if(!fxRef)
				{
					// Without an effect, the quest update still runs, after a zero-second wait.
					StartCoroutine(TriggerJobQuestCompleted(0f));
				}
				if(fxRef)
				{
					//refresh pos and scale - shouldn't be necessary 
					fxRef.transform.position = position;
					fxRef.transform.localScale = new Vector3(2.0f,2.0f,1.0f);

					//explosion fx
					float waitTime = 0f;
					// Create reports through waitTime how long the effect lasts; this delays both
					// the quest update and the re-enabling of controls.
					GameObject flakeRef = fxRef.Create(ref waitTime);
					
					// event callback.
					StartCoroutine(TriggerJobQuestCompleted(waitTime));
					
					// disable back button untill sparkles are finished.
					JobListingsController jobs = JobListingsController.Instance;
					if (jobs)
					{
						if (jobs.backButton)
						{
							// The list's back and close buttons and its drag components stay
							// disabled until TriggerJobQuestCompleted turns them back on.
							jobs.backButton.collider.enabled = false;
						}
						
						if (jobs.closeButton)
						{
							jobs.closeButton.collider.enabled = false;
						}
						
						UIDrag[] drags = jobs.gameObject.GetComponentsInChildren<UIDrag>(true);
						foreach (UIDrag drag in drags)
						{
							drag.enabled = false;
						}
					}
					
					if(flakeRef)
					{
						ParticleAnimator anim = flakeRef.GetComponent<ParticleAnimator>();
						// Custom sparkle colours replace the particle colour animation only when
						// both arrays have the same length.
						if(anim && sparkleColors != null && sparkleColors.Length == anim.colorAnimation.Length)
						{
							anim.colorAnimation = sparkleColors;
						}
					}
					
				}
			}
		}
	}
	
	/// <summary>
	/// Runs after the sparkle effect: reports the job to PlayerQuests, clears the profile flag and
	/// re-enables the list controls disabled in OnClickDoJob.
	/// </summary>
	IEnumerator TriggerJobQuestCompleted(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		
		if(PlayerQuests.Instance)
		{
			PlayerQuests.Instance.UpdateJobDone();
		}
		
		// save current state - for QA
		if(Profile.Instance)
		{
			Profile.Instance.Set("PendingJobQuestCompleted", null);
		}
		
		// enable back button.
		JobListingsController jobListings = JobListingsController.Instance;
		if (jobListings)
		{
			if (jobListings.backButton)
			{
				jobListings.backButton.collider.enabled = true;
			}
			
			if (jobListings.closeButton)
			{
				jobListings.closeButton.collider.enabled = true;
			}
			
			UIDrag[] drags = jobListings.gameObject.GetComponentsInChildren<UIDrag>(true);
			foreach (UIDrag drag in drags)
			{
				drag.enabled = true;
			}
		}
	}
	
	/// <summary>
	/// Opens a yes/no popup; choosing yes calls UnlockJob on this component by its name.
	/// </summary>
	void OnClickUnlock()
	{
		ShowWarning();
	}

	void UnlockJob()
	{
		PlayerStats playerStats = PlayerStats.Instance;
		if (playerStats)
		{
			// Pays one diamond per missing level; the player's level does not change, so the same
			// amount is logged below.
			if (playerStats.SpendDiamonds(mCurrentJobData.levelRequired - playerStats.level))
			{
				PlaySound(positiveString);
				mCurrentJobData.unlocked = true;
				UpdateJobBar();
				FashionistaEventTracker.Instance.RegisterEvent("Unlock Job with Diamond", new object[] { 8,  mCurrentJobData.bitrackingIndex,0,mCurrentJobData.levelRequired - playerStats.level });
			}
			else
			{
				PlaySound(negativeString);
			}
		}
	}
#endregion

	

#region Helpers
	/// <summary>
	/// Shows or hides every UISprite under the ribbon and under its outline, including inactive
	/// children.
	/// </summary>
	void ShowRibbons(GameObject ribbon, GameObject ribbonOutline, bool showRibbon, bool showRibbonOutline)
	{
		DisplaySprite(ribbon, showRibbon);
		DisplaySprite(ribbonOutline, showRibbonOutline);
	}
	
	void DisplaySprite(GameObject go, bool show)
	{
		if (go != null)
		{	
			UISprite[] sprites = go.GetComponentsInChildren<UISprite>(true);
			if (sprites != null)
			{
				foreach (UISprite s in sprites)
				{
					s.enabled = show;
				}
			}
		}	
	}

	void ShowWarning()
	{
		// Passes this component and "UnlockJob" as the yes target, with the cost type set to
		// diamonds.
		WarningPopUp.Show(LocalizationText.GetText("JOB_UNLOCK_QUESTION"),
							LocalizationText.GetText("JOB_UNLOCK_TITLE"),
							LocalizationText.GetText("GLOBAL_NO"),
							LocalizationText.GetText("GLOBAL_YES"),
							null,
							MessageBox.IconType.None,
							false,	// pauseGameplay
							this,
							null,
							"UnlockJob", // Yes delegateMethod
							null,
							null,	// icon texture
							-1, // timeout
							UIButtonColor.ColorType.Purple,		// flare color
							UIButtonColor.ColorType.Green,		// yes button color
							UIButtonColor.ColorType.Red, 		// No button color
							0,
							Consumable.CostType.Diamonds,
							null,			// RestockTimer - unused
							true,	// focusCamera
							false, // forceCenterForSingleButton
							false, // allowPooling
							"sfx_menu_back",	// dismissSfxID
							null, //inSFX
							null //outSFX
							);
	}

	void PlaySound(string sound)
	{
		// Sounds are skipped without error when no GlobalAudioListener instance exists.
		if (GlobalAudioListener.instance != null)
		{
			GlobalAudioListener.instance.Play(sound, 1.0f);
		}
	}
#endregion

	


#region Data Classes
	/// <summary>
	/// Per-job settings plus progress; the instance is shared with whoever called SetJobData, so
	/// changes made by JobItem are visible to them.
	/// </summary>
	public class JobData
	{
		public int jobID;
		public string jobNameLocKey;
		public int levelRequired;
		public int coinsEarned0Ribbon;
		public int coinsEarned1Ribbon;
		public int coinsEarned2Ribbons;
		public int energyRequired;
		public int diamondReward;
		public int bitrackingIndex;
		
		public bool unlocked = false;
		/// <summary>
		/// XP toward the next ribbon; reset to 0 when the first and second ribbons are earned.
		/// </summary>
		public int xpEarned = 0;
		/// <summary>
		/// Ribbons earned, from 0 to 3; values of 3 or more take the default branches.
		/// </summary>
		public int numRibbonsEarned = 0;
	}
#endregion


	/// <summary>
	/// Five-entry palette, applied to the sparkle particles only when the animator also has five
	/// colour keys.
	/// </summary>
	public Color[] sparkleColors = new Color[5];
}
