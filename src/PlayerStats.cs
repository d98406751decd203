/*
 * Holds the player's progression and currencies as a single scene component: experience and a
 * 60-row level table, coins, diamonds, confidence, energy, power-ups, tutorial stage and bonus
 * timers. Start builds the level table, loads saved values from Profile and subscribes OnSave,
 * which writes the same keys back whenever Profile is about to save, so the two key lists must
 * stay in step. Gameplay code changes values through the Add and Spend methods, which clamp to the
 * current level's caps, move the regeneration deadlines and refresh the HUD. Level-ups queue
 * diamond rewards that RewardDiamonds pays out one at a time later. Saved XP, coins and diamonds
 * pass through Encript and Decript.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

[AddComponentMenu("Game/Player Stats")]
public class PlayerStats : CharacterStats
{
	/// <summary>
	/// One row of the level table; rows are appended in order by AddLevel, so list position is the
	/// level index.
	/// </summary>
	public class Level
	{
		/// <summary>
		/// Cumulative experience at which this level starts, not the amount needed beyond the
		/// previous level.
		/// </summary>
		public int totalExp;
		public int maxConfidence;
		public int maxStyle;
		public int maxEnergy;
		/// <summary>
		/// Running total across levels; DiamondsRewardAtLevel subtracts the previous row's value to
		/// get what one level-up pays.
		/// </summary>
		public int diamondReward;
		/// <summary>
		/// Localization key, turned into display text through LocalizationText.GetText.
		/// </summary>
		public string rank;
	}

	/// <summary>
	/// Grow by every amount passed to AddCoins and AddDiamonds (and by RewardDiamonds), even when
	/// the balance itself hits its cap; they start from these values rather than zero.
	/// </summary>
	public int coinsInc = 555;
	public int diamondsInc = 555;
	public bool resetOnStart;
	public string username = string.Empty;
	public int savedValue;
	public string password = string.Empty;

	public int coins = 100;
	public int diamonds = 2;
	public int EnergyLevel = 20;
	public int maxCoins = 9999;
	public int maxDiamonds = 9999;
	public int nastyGossip, badHairDay, fashionTip, motivation;
	public int energy = 20;
	public int lConfidence, sConfidence, mConfidence;
	public int lEnergy, sEnergy, mEnergy;
	private const float freemiumCoinBonus = 0.5f;
	public const float freemiumConfidenceBonus = 0.5f;
	public const float freemiumEnergyBonus = 0.5f;
	public DateTime coinsBonus;
	public DateTime xPBonus;
	public bool coinsBonusFirstTime = true;
	public bool confidencesFirstTime = true;
	public bool xPBonusFirstTime = true;
	public bool energyBonusFirstTime = true;
	private DateTime timeStartedAfterPause;
	private DateTime timeEndedBeforePause;
	
	/// <summary>
	/// Not serialized by Unity; for a returning player Start fills these from Profile, and OnSave
	/// writes them back as 0 or 1.
	/// </summary>
	[System.NonSerialized] public bool askForReview = true;
	[System.NonSerialized] public bool askForRemotePN = true;
	[System.NonSerialized] public DateTime? lastTimeAskForRemotePN = null;
	[System.NonSerialized] public bool askForEnergyPN = false;
	[System.NonSerialized] public bool askForConfidencePN = false;
	[System.NonSerialized] public bool askForBoyfriendPN = false;
	
	public string defaultName = "Name";
	public List<Item> wearingItems = new List<Item>();
	public bool insidePremiumStore = false;
	public bool visitedClosetFirstTime = false;
	public bool lostStyleBattleFirstTime = false;
	public bool tutorialIGMHintShowed = false;
	public bool showDoanloadMessage = false;
	public int premiumStoreId;

	/// <summary>
	/// Total experience ever earned; compared against Level.totalExp, which is also cumulative.
	/// </summary>
	private int mExperience;
	/// <summary>
	/// Zero-based row in mLevels; the displayed level is this plus one.
	/// </summary>
	private int mLevelIndex;
	/// <summary>
	/// Pending diamond rewards, one entry per level gained or per AddToDiamondRewardQueue call,
	/// drained first-in first-out by RewardDiamonds.
	/// </summary>
	private Queue<int> mDiamondRewardsPerLevel = new Queue<int>();

	public enum TutorialStage
	{
		CharacterCreation = 0,
		Shopping,
		AssignBattleQuest,
		AddBattleEvent,
		Battle,
		AssignPremiumStore,
		PremiumStore,
		Flirting,
		FlirtingCompleted,
		DeletedTutorialStage,
		Completed,
		// Stages named by scripts from other versions. Each stands for the point of this version's
		// tutorial where its checks put that step, or for Completed where this flow has no such
		// step, so a finished player is past all of them. AttributeCheck is only matched exactly
		// and has no step here, so it stands for the stage this flow never sets.
		AttributeCheck = DeletedTutorialStage,
		Intro2 = Shopping,
		IntroLouisePartyQuest = AssignBattleQuest, ShopTutorialComplete1 = AssignBattleQuest, ShopTutorialComplete2 = AssignBattleQuest,
		Closet = AddBattleEvent,
		ChatMouse = Battle, Wardrobe = Battle, DressingIn3Slots = Battle, RuDemoEvent = Battle,
		ChooseItems = Flirting, PicUp2 = Flirting, NormalEvents = Flirting,
		EarnedOneCoin = Completed, RegularHairAnim = Completed, Seven = Completed, Level3 = Completed, Celebrity = Completed, celebrity_battle3 = Completed, Top10Shop = Completed,
	}

	private TutorialStage mTutorialStage = TutorialStage.CharacterCreation;
	private Clothing mCloth;
	private bool mGameHasStarted;
	public float BFJobXPBonus;
	public float BFJobCoinsBonus;
	/// <summary>
	/// Projected time at which the stat will be full again; null while it is already full.
	/// </summary>
	private DateTime? mTimeConfidenceRefilled;
	private DateTime? mTimeEnergyRefilled;
	
	public delegate void OnValueSpentDelegate(int newValue);
	public static event OnValueSpentDelegate onConfidenceSpent;
	public static event OnValueSpentDelegate onEnergySpent;

	public int level { get { return mLevelIndex + 1; } }
	/// <summary>
	/// These caps read from the current row and fall back to 0 if the index is past the table, so
	/// anything clamped to them would be forced to 0.
	/// </summary>
	public int maxEnergy { get { return mLevelIndex < mLevels.Count ? mLevels[mLevelIndex].maxEnergy : 0; } }
	public int maxConfidence { get { return mLevelIndex < mLevels.Count ? mLevels[mLevelIndex].maxConfidence : 0; } }
	public int maxStyle { get { return mLevelIndex < mLevels.Count ? mLevels[mLevelIndex].maxStyle : 0; } }
	public string levelRank { get { return mLevelIndex < mLevels.Count ? LocalizationText.GetText(mLevels[mLevelIndex].rank) : string.Empty; } }
	public TutorialStage tutorialStage { get { return mTutorialStage; } }
	public int getMaxLevel () { return mLevels.Count; }
	
	public float progress 
	{
		get
		{
			// Fraction of the way from the current level's threshold to the next one. At index 1
			// with 101 XP: (101 - 100) / (210 - 100) = 1/110, about 0.009. On the last row there
			// is no next threshold, so this returns 0.
			int nextLevel = mLevelIndex + 1;
			if (nextLevel < mLevels.Count)
			{
				Level current = mLevels[mLevelIndex];
				int expInLevel = mExperience - current.totalExp;
				int expNeeded = mLevels[nextLevel].totalExp - current.totalExp;
				return (float)expInLevel / (float)expNeeded;
			}
			return 0.0f;
		}
	}

	public int currentXP { get { return mExperience; } }

	public List<Level> mLevels = new List<Level>();

	public bool isCoinBonusActive 
	{
		get 
		{
			// True for one day after coinsBonus: a start at 10:00 stays active until 10:00 the
			// next day, compared against Tools.GetCurrentTime.
			return Tools.GetCurrentTime().CompareTo(coinsBonus.AddDays(1)) < 0; 
		}
	}

	public bool gameHasStarted { get { return mGameHasStarted; } }
	public DateTime? timeConfidenceRefilled { get { return mTimeConfidenceRefilled; } }
	public DateTime? timeEnergyRefilled { get { return mTimeEnergyRefilled; } }
	
	/// <summary>
	/// Records when the one-day coin bonus began and marks the first-time offer as used;
	/// isCoinBonusActive reads the stored time.
	/// </summary>
	public void StartCoinsBonus (DateTime startTime)
	{
		coinsBonus = startTime;
		coinsBonusFirstTime = false;
	}
	
	public void StartXPBonus (DateTime startTime)
	{
		xPBonus = startTime;
		xPBonusFirstTime = false;
	}

	private static PlayerStats mInstance = null;
	public static PlayerStats Instance { get { return mInstance; } }
	
	public void SetTutorialStage(TutorialStage stage)
	{
		mTutorialStage = stage;
	}

	/// <summary>
	/// First instance becomes the shared Instance; any later one destroys only this component, not
	/// its GameObject, so it never reaches Start and never subscribes to saving.
	/// </summary>
	void Awake()
	{
		if (mInstance == null)
		{
			mInstance = this;
		}
		else
		{
			DestroyImmediate(this);
		}
	}

	/// <summary>
	/// Called by name through the gift popup opened in Start, so renaming it breaks that callback.
	/// </summary>
	public void ClearFreeCashFlag()
	{
		Profile.Instance.Remove("AwardingCashInProgress");
	}

	void Start()
	{
		// The level table must exist before anything below reads maxConfidence or maxEnergy, which
		// return 0 with an empty table.
		if (mLevels.Count == 0)
		{
			SetupLevels();
		}

		Profile.onAboutToSave += OnSave;
		timeStartedAfterPause = DateTime.Now;

		// With resetOnStart set, nothing is loaded and the inspector defaults stay in place.
		if(resetOnStart == false)
		{
			Profile pro = Profile.Instance;

			string proName = pro.GetString("Name");
			// A saved name marks an existing profile; without one the player is treated as new.
			if (string.IsNullOrEmpty(proName) == false && proName.Length > 0)
			{
				name = proName;
				mLevelIndex = pro.GetInt("Level");
				// These three were written by Encript in OnSave; Decript throws if the stored
				// string holds none of its letters.
				mExperience = Decript(pro.GetString("NPC1"));
				coins = Decript(pro.GetString("NPC2"));
				diamonds = Decript(pro.GetString("NPC3"));
				username = pro.GetString("Username");
				// Now getting the password as int first due to changes in the save and convert back to string.
				password = pro.GetStringOrInt("Password");
				energy = pro.GetInt("Energy");
				confidence = pro.GetInt("Confidence");
				nastyGossip = pro.GetInt("Powerup0");
				badHairDay = pro.GetInt("Powerup1");
				fashionTip = pro.GetInt("Powerup2");
				motivation = pro.GetInt("Powerup3");
				lConfidence = pro.GetInt("lConfidence");
				sConfidence = pro.GetInt("sConfidence");
				mConfidence = pro.GetInt("mConfidence");
				lEnergy = pro.GetInt("lEnergy");
				sEnergy = pro.GetInt("sEnergy");
				mEnergy = pro.GetInt("mEnergy");
				// Stored as the enum's integer, so reordering or renumbering TutorialStage changes
				// what old saves mean.
				mTutorialStage = (TutorialStage)pro.GetInt("TutorialStage");
				askForReview = Convert.ToBoolean(pro.GetInt("askFor5StarReview"));
				askForRemotePN = Convert.ToBoolean(pro.GetInt("askForRemotePN"));
				tutorialIGMHintShowed = Convert.ToBoolean(pro.GetInt("ShowedIGMTutorialHint"));
				
				string strLastAskForRemotePN = pro.GetString("lastTimeAskForRemotePN");
				if(string.IsNullOrEmpty(strLastAskForRemotePN))
				{
					lastTimeAskForRemotePN = null;
				}
				else
				{
					lastTimeAskForRemotePN = DateTime.ParseExact(strLastAskForRemotePN, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
				}
				
				askForEnergyPN = Convert.ToBoolean(pro.GetInt("askForEnergyPN"));
				askForConfidencePN = Convert.ToBoolean(pro.GetInt("askForConfidencePN"));
				askForBoyfriendPN = Convert.ToBoolean(pro.GetInt("askForBoyfriendPN"));
				BFJobXPBonus = pro.GetFloat("BFJobXPBonus");
				BFJobCoinsBonus = pro.GetFloat("BFJobCoinsBonus");
				// ParseExact throws FormatException if the key is missing or malformed, unlike the
				// two refill times below, which stay null when parsing fails.
				coinsBonus = DateTime.ParseExact(pro.GetString("CoinsBonusPurchaseTime"), "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
				DateTime timeConfidenceRefill;
				if (DateTime.TryParseExact(pro.GetString("TimeForConfidenceToRefill"), "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out timeConfidenceRefill))
				{
					mTimeConfidenceRefilled = timeConfidenceRefill;
				}
				DateTime timeEnergyRefill;
				if (DateTime.TryParseExact(pro.GetString("TimeForEnergyToRefill"), "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out timeEnergyRefill))
				{
					mTimeEnergyRefilled = timeEnergyRefill;
				}
				if(pro.GetInt("VisitedClosetFirstTime") == 1)
				{
					visitedClosetFirstTime = true;
				}
				else
				{
					visitedClosetFirstTime = false;
				}
				
				if(pro.GetInt("LostStyleBattleFirstTime") == 1)
				{
					lostStyleBattleFirstTime = true;
				}
				else
				{
					lostStyleBattleFirstTime = false;
				}
				// A player saved before Flirting is put back to fixed values for that point in the
				// tutorial, with confidence and energy refilled to the level's caps.
				// CharacterCreation matches no case and keeps the loaded values.
				if(mTutorialStage < TutorialStage.Flirting)
				{
					switch(mTutorialStage)
					{
					case TutorialStage.Shopping:
						mExperience = 0;
						mLevelIndex = 0;
						diamonds = 2;
						coins = 100;
						confidence = maxConfidence;
						energy = maxEnergy;
						break;
					// The aliases in TutorialStage share these values, so stages such as Closet or
					// Wardrobe land in this case too. Here 101 XP at index 1 is just past that
					// level's 100 threshold.
					case TutorialStage.AssignBattleQuest:
					case TutorialStage.AddBattleEvent:
					case TutorialStage.Battle:
						mExperience = 101;
						mLevelIndex = 1;
						diamonds = 3;
						coins = 197;
						confidence = maxConfidence;
						energy = maxEnergy;
						break;
					}
				}
			}
			else
			{
				name = LocalizationText.GetText(defaultName);
				// Two days in the past puts a new player outside the one-day coin bonus window.
				coinsBonus = DateTime.Now.AddDays(-2);
			}
			// Applies to both branches; a new profile keeps the default CharacterCreation stage,
			// so it is unaffected.
			if ((tutorialStage == TutorialStage.Battle)  && mInstance.nastyGossip > 0)
			{
				mInstance.nastyGossip--;
			}
		}
		// A non-empty value is shown as the gift message; confirming it calls ClearFreeCashFlag,
		// which removes the key.
		if (Profile.Instance.GetString ("AwardingCashInProgress") != string.Empty)
		{
			WarningPopUp.Show(Profile.Instance.GetString ("AwardingCashInProgress"), LocalizationText.GetText("GIFT_TITLE"), LocalizationText.GetText("GLOBAL_OK"), null, null,
				MessageBox.IconType.Diamonds, false, Instance, "ClearFreeCashFlag", null, null, null, -1,
				UIButtonColor.ColorType.Green, UIButtonColor.ColorType.Red, UIButtonColor.ColorType.Red, 0, Consumable.CostType.Diamonds);
		}
		// Pause handling below waits for this, so a pause before Start finishes records no resume
		// event.
		mGameHasStarted = true;
	}

	void OnDestroy()
	{
		// Only the registered instance clears the static reference and unsubscribes, matching the
		// single subscription made in Start.
		if (mInstance == this)
		{
			mInstance = null;
			Profile.onAboutToSave -= OnSave;
		}
	}

	void OnApplicationPause(bool isPaused)
	{
		if(mGameHasStarted)
		{
			if (isPaused)
			{
				timeEndedBeforePause = DateTime.Now;
			}
			else
			{
				// Length of the session that ran before this pause, in whole seconds.
				TimeSpan secondsSinceLastLogin = timeEndedBeforePause - timeStartedAfterPause;
				int backSeconds = (int)secondsSinceLastLogin.TotalSeconds;

				DateTime timeNow = DateTime.Now;
				TimeSpan timeSinceClosed = timeNow - timeEndedBeforePause;

				// Minutes spent paused, rounded up: 90 seconds gives 1.5 and reports 2.
				int backMins = Mathf.CeilToInt((float)timeSinceClosed.TotalMinutes);

				FashionistaEventTracker.Instance.RegisterEvent("Resume Game (Fashionista)", new object[] { diamonds, coins, confidence, energy,
				LevelToLevelIndex(level), backSeconds, followers, backMins, LoadingScreen.Instance.lastLoadingTimeInSecs} );
				
				// Starts timing the next session from the resume.
				timeStartedAfterPause = DateTime.Now;
				Plugin_addServer.tapRequestAsync("retrieveItems", "playerStats_onAppPause");
			}
		}

		// Runs on every pause, whether or not Start has finished.
		if(isPaused)
		{
			int numPosesUsed = 0;
			if(Profile.Instance != null)
				numPosesUsed = Profile.Instance.GetInt("NumPosesUsed");
			Debug.Log("Num poses: " + numPosesUsed);
			FashionistaEventTracker.Instance.RegisterEvent("Game Interrupt", new object[] { 2, numPosesUsed });
		}
	}

	void OnApplicationQuit()
	{
		int numPosesUsed = 0;
		if(Profile.Instance != null)
			numPosesUsed = Profile.Instance.GetInt("NumPosesUsed");
		Debug.Log("Num poses: " + numPosesUsed);
   	    FashionistaEventTracker.Instance.RegisterEvent("Game Interrupt", new object[] { 2, numPosesUsed });		
	}

	/// <summary>
	/// Writes the same keys Start reads, with the same date format and culture, so a change to one
	/// side must be mirrored on the other.
	/// </summary>
	void OnSave (Profile pro)
	{
		// The raw index is saved, not the displayed level number.
		pro.Set("Level", mLevelIndex);

		checkCoins ();
		checkDiamonds ();

		pro.Set("NPC1", Encript(mExperience));
		pro.Set("NPC2", Encript(coins));
		pro.Set("NPC3", Encript(diamonds));
		pro.Set("Username", username);
		pro.Set("Password", password);
		pro.Set("Energy", energy);
		pro.Set("Confidence", confidence);
		pro.Set("Powerup0", nastyGossip);
		pro.Set("Powerup1", badHairDay);
		pro.Set("Powerup2", fashionTip);
		pro.Set("Powerup3", motivation);
		pro.Set("lConfidence", lConfidence);
		pro.Set("sConfidence", sConfidence);
		pro.Set("mConfidence", mConfidence);
		pro.Set("lEnergy", lEnergy);
		pro.Set("sEnergy", sEnergy);
		pro.Set("mEnergy", mEnergy);
		pro.Set("TutorialStage", (int)mTutorialStage);
		pro.Set("askFor5StarReview", Convert.ToInt32(askForReview));
		pro.Set("askForRemotePN", Convert.ToInt32(askForRemotePN));
		pro.Set("lastTimeAskForRemotePN", lastTimeAskForRemotePN != null ? lastTimeAskForRemotePN.Value.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture) : string.Empty);
		pro.Set("askForEnergyPN", Convert.ToInt32(askForEnergyPN));
		pro.Set("askForConfidencePN", Convert.ToInt32(askForConfidencePN));
		pro.Set("askForBoyfriendPN", Convert.ToInt32(askForBoyfriendPN));
		pro.Set("BFJobXPBonus", BFJobXPBonus);
		pro.Set("BFJobCoinsBonus", BFJobCoinsBonus);
		pro.Set("CoinsBonusPurchaseTime", coinsBonus.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture));
		pro.Set("ShowedIGMTutorialHint", Convert.ToInt32(tutorialIGMHintShowed));
		// Written for other readers; Start does not read it back.
		pro.Set("AllFollowers", followers);
		if(visitedClosetFirstTime)
			pro.Set("VisitedClosetFirstTime", 1);
		else
			pro.Set("VisitedClosetFirstTime", 0);
		if(lostStyleBattleFirstTime)
			pro.Set("LostStyleBattleFirstTime", 1);
		else
			pro.Set("LostStyleBattleFirstTime", 0);

		LoadingScreen.SetLastLoginDate(DateTime.Now);
		if (mTimeConfidenceRefilled.HasValue)
		{
			pro.Set("TimeForConfidenceToRefill", mTimeConfidenceRefilled.Value.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture));
		}
		else
		{
			// Storing null for a full stat makes TryParseExact fail on the next load, leaving the
			// refill time unset.
			pro.Set("TimeForConfidenceToRefill", null);
		}
		if (mTimeEnergyRefilled.HasValue)
		{
			pro.Set("TimeForEnergyToRefill", mTimeEnergyRefilled.Value.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture));
		}
		else
		{
			pro.Set("TimeForEnergyToRefill", null);
		}
	}

	void SetupLevels()
	{
		// Arguments are cumulative XP, max confidence, cumulative diamond count, max energy, max
		// style and rank key. The diamond column rises by one per row, so each level-up in this
		// table pays one diamond. Rows must stay in ascending XP order for the level-up loop to
		// work.
		AddLevel( 0,	  122,   0,  20,  16,	"LEVEL_DIVA_TEXT_01" );
		AddLevel( 100,	  124,   1,  21,  25,	"LEVEL_DIVA_TEXT_02" );
		AddLevel( 210,	  126,   2,  21,  41,	"LEVEL_DIVA_TEXT_03" );
		AddLevel( 330,	  128,   3,  22,  41,	"LEVEL_DIVA_TEXT_04" );
		AddLevel( 460,	  130,   4,  22,  66,	"LEVEL_DIVA_TEXT_05" );
		AddLevel( 600,	  132,   5,  23,  66,	"LEVEL_DIVA_TEXT_06" );
		AddLevel( 750,	  134,   6,  23,  66,	"LEVEL_DIVA_TEXT_07" );
		AddLevel( 930,	  136,   7,  24,  92,	"LEVEL_DIVA_TEXT_08" );
		AddLevel( 1140,   138,   8,  24,  92,	"LEVEL_DIVA_TEXT_09" );
		AddLevel( 1400,   140,   9,  25,  92,	"LEVEL_DIVA_TEXT_10" );
		AddLevel( 1700,   142,  10,  25, 117,	"LEVEL_DIVA_TEXT_11" );
		AddLevel( 2100,   144,  11,  26, 117,	"LEVEL_DIVA_TEXT_12" );
		AddLevel( 2500,   146,  12,  26, 117,	"LEVEL_DIVA_TEXT_13" );
		AddLevel( 3000,   148,  13,  27, 142,	"LEVEL_DIVA_TEXT_14" );
		AddLevel( 3500,   150,  14,  27, 142,	"LEVEL_DIVA_TEXT_15" );
		AddLevel( 4100,   152,  15,  28, 142,	"LEVEL_DIVA_TEXT_16" );
		AddLevel( 4700,   154,  16,  28, 184,	"LEVEL_DIVA_TEXT_17" );
		AddLevel( 5400,   156,  17,  29, 184,	"LEVEL_DIVA_TEXT_18" );
		AddLevel( 6100,   158,  18,  29, 184,	"LEVEL_DIVA_TEXT_19" );
		AddLevel( 6900,   160,  19,  30, 184,	"LEVEL_DIVA_TEXT_20" );
		AddLevel( 7800,   162,  20,  30, 184,	"LEVEL_DIVA_TEXT_21" );
		AddLevel( 8700,   164,  21,  31, 225,	"LEVEL_DIVA_TEXT_22" );
		AddLevel( 9700,   166,  22,  31, 225,	"LEVEL_DIVA_TEXT_23" );
		AddLevel( 10700,  168,  23,  32, 225,	"LEVEL_DIVA_TEXT_24" );
		AddLevel( 11800,  170,  24,  32, 225,	"LEVEL_DIVA_TEXT_25" );
		AddLevel( 12900,  172,  25,  33, 225,	"LEVEL_DIVA_TEXT_26" );
		AddLevel( 14100,  174,  26,  33, 284,	"LEVEL_DIVA_TEXT_27" );
		AddLevel( 15400,  176,  27,  34, 284,	"LEVEL_DIVA_TEXT_28" );
		AddLevel( 16700,  178,  28,  34, 284,	"LEVEL_DIVA_TEXT_29" );
		AddLevel( 18100,  180,  29,  35, 284,	"LEVEL_DIVA_TEXT_30" );
		AddLevel( 19600,  182,  30,  35, 284,	"LEVEL_DIVA_TEXT_31" );
		AddLevel( 21100,  184,  31,  36, 284,	"LEVEL_DIVA_TEXT_32" );
		AddLevel( 22700,  186,  32,  36, 284,	"LEVEL_DIVA_TEXT_33" );
		AddLevel( 24400,  188,  33,  37, 325,	"LEVEL_DIVA_TEXT_34" );
		AddLevel( 26100,  190,  34,  37, 325,	"LEVEL_DIVA_TEXT_35" );
		AddLevel( 27900,  192,  35,  38, 325,	"LEVEL_DIVA_TEXT_36" );
		AddLevel( 29800,  194,  36,  38, 325,	"LEVEL_DIVA_TEXT_37" );
		AddLevel( 31800,  196,  37,  39, 325,	"LEVEL_DIVA_TEXT_38" );
		AddLevel( 33800,  198,  38,  39, 367,	"LEVEL_DIVA_TEXT_39" );
		AddLevel( 35900,  200,  39,  40, 367,	"LEVEL_DIVA_TEXT_40" );
		AddLevel( 38100,  202,  40,  40, 367,	"LEVEL_DIVA_TEXT_41" );
		AddLevel( 40300,  204,  41,  41, 367,	"LEVEL_DIVA_TEXT_42" );
		AddLevel( 42600,  206,  42,  41, 367,	"LEVEL_DIVA_TEXT_43" );
		AddLevel( 45000,  208,  43,  42, 442,	"LEVEL_DIVA_TEXT_44" );
		AddLevel( 47500,  210,  44,  42, 442,	"LEVEL_DIVA_TEXT_45" );
		AddLevel( 50100,  212,  45,  43, 442,	"LEVEL_DIVA_TEXT_46" );
		AddLevel( 52700,  214,  46,  43, 442,	"LEVEL_DIVA_TEXT_47" );
		AddLevel( 55400,  216,  47,  44, 442,	"LEVEL_DIVA_TEXT_48" );
		AddLevel( 58200,  218,  48,  44, 442,	"LEVEL_DIVA_TEXT_49" );
		AddLevel( 61100,  220,  49,  45, 442,	"LEVEL_DIVA_TEXT_50" );
		AddLevel( 64000,  222,  50,  45, 442,	"LEVEL_DIVA_TEXT_51" );
		AddLevel( 67000,  224,  51,  46, 442,	"LEVEL_DIVA_TEXT_52" );
		AddLevel( 70100,  226,  52,  46, 501,	"LEVEL_DIVA_TEXT_53" );
		AddLevel( 73300,  228,  53,  47, 501,	"LEVEL_DIVA_TEXT_54" );
		AddLevel( 76600,  230,  54,  47, 501,	"LEVEL_DIVA_TEXT_55" );
		AddLevel( 80000,  232,  55,  48, 501,	"LEVEL_DIVA_TEXT_56" );
		AddLevel( 83400,  234,  56,  48, 501,	"LEVEL_DIVA_TEXT_57" );
		AddLevel( 86900,  236,  57,  49, 501,	"LEVEL_DIVA_TEXT_58" );
		AddLevel( 90500,  238,  58,  49, 501,	"LEVEL_DIVA_TEXT_59" );
		AddLevel( 94200,  240,  59,  50, 509,	"LEVEL_DIVA_TEXT_60" );
	}

	/// <summary>
	/// Parameter order differs from field order: diamonds sits third here, but is stored as
	/// diamondReward.
	/// </summary>
	void AddLevel(int totalExp, int maxConfidence, int diamonds, int maxEnergy, int maxStyle, string levelRank)
	{
		Level level = new Level();
		level.totalExp = totalExp;
		level.maxConfidence = maxConfidence;
		level.maxStyle = maxStyle;
		level.maxEnergy = maxEnergy;
		level.diamondReward = diamonds;
		level.rank = levelRank;
		mLevels.Add(level);
	}
	
	public int AddExperience(int amount) 
	{
		// The returned value includes the bonus, so callers see what was actually added.
		amount = CalculateXPRewardWithBonuses(amount);
		
		Debug.Log("Earned experience: " + amount + " (" + mExperience + ")");
		
		bool leveledUp = false;
		mExperience += amount;
		if (HUDController.Instance)
		{
			HUDController.Instance.UpdateHUDData(HUDController.HUDDataValue.XP);
		}
		// May pass several thresholds at once. From index 0 with 0 XP, adding 250 passes 100 and
		// 210 but stops before 330: two level-ups, two queued rewards and one level-up screen.
		while (mLevels.Count > mLevelIndex + 1 && mExperience >= mLevels[mLevelIndex+1].totalExp)
		{
			if (mLevelIndex + 1 < mLevels.Count)
			{
				Debug.Log("Levelled up!");
				// Increase in the caps for the analytics event; from index 0 to 1 confidence rises
				// 124 - 122 = 2.
				int newMaxConfidence = mLevels[mLevelIndex+1].maxConfidence - mLevels[mLevelIndex].maxConfidence;
				int newMaxEnergy = mLevels[mLevelIndex+1].maxEnergy - mLevels[mLevelIndex].maxEnergy;
				mLevelIndex++;
				// Each level-up refills both stats to the new caps, so any pending refill deadline
				// is cleared.
				confidence = maxConfidence;
				mTimeConfidenceRefilled = null;
				energy = maxEnergy;
				mTimeEnergyRefilled = null;
				int rewardedDiamonds = DiamondsRewardAtLevel(mLevelIndex);
				// Queued rather than paid, so the diamonds only arrive when RewardDiamonds is
				// called.
				mDiamondRewardsPerLevel.Enqueue(rewardedDiamonds);
				EnvironmentLevel environment = EnvironmentLevel.Instance;
				if (environment)
				{
					environment.RefreshDoorLocks();
				}
				if (PlayerQuests.Instance)
				{
					PlayerQuests.Instance.LevelUpQuest(level);
				}
				if (EventsManager.Instance)
				{
					EventsManager.Instance.PurgeRandomEvents();
				}
				// Reported only; no coins are added here. Reaching level 3 reports 15 plus any
				// active coin bonuses.
				int futureCoinReward = CalculateCoinRewardWithBonuses(level * 5);
				PlayerStats playerStats = Instance;
				FashionistaEventTracker.Instance.RegisterEvent("Level Up", new object[] { LevelToLevelIndex(playerStats.level), rewardedDiamonds, futureCoinReward, newMaxConfidence, newMaxEnergy} );
				if (PremiumStoreScript.Instance)
				{
					PremiumStoreScript.Instance.ForceIAPCheck();
				}
				leveledUp = true;
			}
			else
			{
				break;
			}
		}
		if (leveledUp)
		{
			DisplayLevelUpScreen();
		}
		return amount;
	}

	/// <summary>
	/// Takes a level index, not a level number. Index 0 returns -1, and an index past the table
	/// throws ArgumentOutOfRangeException from the list.
	/// </summary>
	public int DiamondsRewardAtLevel(int level)
	{
		if (level >= 1)
		{
			Level old = mLevels[level-1];
			Level newLevel = mLevels[level];
			return newLevel.diamondReward - old.diamondReward;
		}
		return -1;
	}

	public void DisplayLevelUpScreen()
	{
		HUDData hud = HUDData.Instance;
		if (hud != null)
		{
			// The progress bar is reset to zero at the new level; confidence and energy thresholds
			// take the refilled values.
			hud.progress.SetThreshold(HUDData.EncodeProgressAndLevel(0.0f, level));
			hud.confidence.SetThreshold(confidence);
			hud.energy.SetThreshold(energy);
		}
		
		if (HUDController.Instance)
		{
			HUDController.Instance.UpdateHUDData(HUDController.HUDDataValue.Confidence);
			HUDController.Instance.UpdateHUDData(HUDController.HUDDataValue.Energy);
		}

		LevelUpUI levelUp = LevelUpUI.Instance;
		// The popup is skipped while the index is still 0, and shows the level number, index plus
		// one.
		if (levelUp != null && mLevelIndex - 1 != -1)
		{
			levelUp.DisplayLevelUp(mLevelIndex + 1);
		}

		Achievement.Advance<ACTopPops>(mLevelIndex + 1);
	}

	public void RewardDiamonds()
	{
		// Dequeue throws InvalidOperationException if nothing is queued, so every call must follow
		// a queued reward. Unlike AddDiamonds, no maxDiamonds cap is applied here.
		int rewarded = mDiamondRewardsPerLevel.Dequeue();
		diamonds += rewarded;
		diamondsInc += rewarded;
		checkDiamonds ();
		if (HUDController.Instance)
		{
			HUDController.Instance.UpdateHUDData(HUDController.HUDDataValue.Diamonds);
		}
	}
	
	public void AddToDiamondRewardQueue(int diamondsRewarded)
	{
		mDiamondRewardsPerLevel.Enqueue(diamondsRewarded);
	}

	public bool AddConfidence(int amount)
	{
		return AddConfidence(amount, false);
	}
	/// <summary>
	/// Clamps to 0..maxConfidence, so a negative amount also works as a drain. The refill deadline
	/// is reset from now for the whole missing amount and then cleared if the stat came out full.
	/// Returns whether any confidence remains.
	/// </summary>
	public bool AddConfidence(int amount, bool fromRegen)
	{
		int previousConfidence = confidence;
		confidence = Mathf.Clamp(confidence + amount, 0, maxConfidence);

		if (RegeneratePlayerStats.Instance != null)
		{
			float minutesToRegenerateRange = RegeneratePlayerStats.Instance.confidenceRegen.GetMinutesToRegenerateRange(maxConfidence - confidence);
			mTimeConfidenceRefilled = Tools.GetCurrentTime().AddMinutes(minutesToRegenerateRange);
		}

		if (HUDController.Instance)
		{
			HUDController.Instance.UpdateHUDData(HUDController.HUDDataValue.Confidence);
		}
		
		if (fromRegen)
		{
			// Only the part actually gained after clamping is reported: 5 added at 8 of 10 reports
			// 2.
			int gainedConfidence = confidence - previousConfidence;
			if (gainedConfidence > 0) {
				FashionistaEventTracker.Instance.RegisterEvent("Get Reward by Time", new object[] { gainedConfidence, 0} );
			}
		}
		
		if (confidence == maxConfidence)
		{
			mTimeConfidenceRefilled = null;
		}

		return confidence > 0;
	}

	public bool AddEnergy(int amount)
	{
		return AddEnergy(amount, false);
	}
	/// <summary>
	/// Same steps as AddConfidence, for energy and its own regeneration and deadline.
	/// </summary>
	public bool AddEnergy(int amount, bool fromRegen)
	{
		int previousEnergy = energy;
		energy = Mathf.Clamp(energy + amount, 0, maxEnergy);
		if (RegeneratePlayerStats.Instance != null)
		{
			float minutesToRegenerateRange = RegeneratePlayerStats.Instance.energyRegen.GetMinutesToRegenerateRange(maxEnergy - energy);
			mTimeEnergyRefilled = Tools.GetCurrentTime().AddMinutes(minutesToRegenerateRange);
		}

		if (HUDController.Instance)
		{
			HUDController.Instance.UpdateHUDData(HUDController.HUDDataValue.Energy);
		}
		
		if (fromRegen)
		{
			int gainedEnergy = energy - previousEnergy;
			if (gainedEnergy > 0) {
				FashionistaEventTracker.Instance.RegisterEvent("Get Reward by Time", new object[] { 0, gainedEnergy} );
			}
		}
		
		if (energy == maxEnergy)
		{
			mTimeEnergyRefilled = null;
		}
		return energy > 0;
	}

	public int AddCoins(int coinsToAdd)
	{
		return AddCoins(coinsToAdd, true);
	}
	/// <summary>
	/// Coins are capped at maxCoins, but the returned amount and coinsInc use the full adjusted
	/// figure: 9990 plus 20 leaves 9999 and still returns 20.
	/// </summary>
	public int AddCoins(int coinsToAdd, bool considerBonuses)
	{
		int adjustedCoinsToAdd = coinsToAdd;
		if (considerBonuses)
		{
			adjustedCoinsToAdd = CalculateCoinRewardWithBonuses(adjustedCoinsToAdd);
		}
		coins = Mathf.Min(coins + adjustedCoinsToAdd, maxCoins);
		coinsInc += adjustedCoinsToAdd;
		checkCoins ();
		if (HUDController.Instance)
		{
			HUDController.Instance.UpdateHUDData(HUDController.HUDDataValue.Coins);
		}
		return adjustedCoinsToAdd;
	}
	
	/// <summary>
	/// The bonus is a fraction added on top, rounded up: 10 XP with a 0.25 bonus gives 10 + 3 = 13.
	/// A zero or negative bonus leaves the reward unchanged.
	/// </summary>
	public int CalculateXPRewardWithBonuses(int initialReward)
	{
		int calculatedReward = initialReward;
		if(BFJobXPBonus > 0)
		{
			calculatedReward += Mathf.CeilToInt((float)initialReward * BFJobXPBonus);
		}
		return calculatedReward;
	}
	
	/// <summary>
	/// Both bonuses are fractions of the original reward, not compounded. With a 0.1 job bonus and
	/// the timed bonus active, 10 coins gives 10 + 1 + 5 = 16.
	/// </summary>
	public int CalculateCoinRewardWithBonuses(int initialReward)
	{
		int calculatedReward = initialReward;
		calculatedReward += Mathf.CeilToInt((float)initialReward * BFJobCoinsBonus);
		if(isCoinBonusActive)
		{
			calculatedReward += Mathf.CeilToInt((float)initialReward * freemiumCoinBonus);
		}
		return calculatedReward;
	}
	
	public bool IsAnyCoinBonusActive()
	{
		return isCoinBonusActive || BFJobCoinsBonus > 0;
	}

	/// <summary>
	/// Power-up counts are capped at 999; the open battle screen, if any, refreshes its power-up
	/// display.
	/// </summary>
	public int AddNastyGossip(int added)
	{
		nastyGossip = Mathf.Min(nastyGossip + added, 999);
		if (StyleBattle.Instance)
		{
			StyleBattle.Instance.UpdatePowerUps();
		}
		return nastyGossip;
	}
	
	public int AddBadHairDay(int added)
	{
		badHairDay = Mathf.Min(badHairDay + added, 999);
		if (StyleBattle.Instance)
		{
			StyleBattle.Instance.UpdatePowerUps();
		}
		return badHairDay;
	}
	
	public int AddFashionTip(int added)
	{
		fashionTip = Mathf.Min(fashionTip + added, 999);
		return fashionTip;
	}
	
	public int AddMotivation(int added)
	{
		motivation = Mathf.Min(motivation + added, 999);
		if (StyleBattle.Instance)
		{
			StyleBattle.Instance.UpdatePowerUps();
		}
		return motivation;
	}

	/// <summary>
	/// Returns the new balance, whereas AddCoins returns the amount added.
	/// </summary>
	public int AddDiamonds(int diamondsAdded)
	{
		diamonds = Mathf.Min(diamonds + diamondsAdded, maxDiamonds);
		diamondsInc += diamondsAdded;
		checkDiamonds ();
		if (HUDController.Instance)
		{
			HUDController.Instance.UpdateHUDData(HUDController.HUDDataValue.Diamonds);
		}

		return diamonds;
	}

	/// <summary>
	/// Not enough energy changes nothing: the running-low prompt gets the shortfall and the call
	/// returns false.
	/// </summary>
	public bool SpendEnergy(int amount)
	{
		if (amount > energy)
		{
			if (RunningLowUI.Instance != null)
			{
				RunningLowUI.Instance.DisplayRunningLow(RunningLowUI.RunningLowType.Energy, amount - energy);
			}
			return false;
		}
		
		// Spending from full restarts the regeneration tick so the next point is counted from now.
		if (energy == maxEnergy && RegeneratePlayerStats.Instance != null && RegeneratePlayerStats.Instance.energyRegen != null)
		{
			RegeneratePlayerStats.Instance.energyRegen.ResetNextUpdate();
		}
		
		energy -= amount;

		if (HUDController.Instance)
		{
			HUDController.Instance.UpdateHUDData(HUDController.HUDDataValue.Energy);
		}

		if (RegeneratePlayerStats.Instance != null)
		{
			float minutesToRegenerateRange = RegeneratePlayerStats.Instance.energyRegen.GetMinutesToRegenerateRange(amount);
			// Refill time grows by the time for the spent amount, from the existing deadline if
			// one is pending, otherwise from now. Spending 5 from full sets it to now plus the
			// time for 5 points.
			if (mTimeEnergyRefilled.HasValue)
			{
				mTimeEnergyRefilled = mTimeEnergyRefilled.Value.AddMinutes(minutesToRegenerateRange);
			}
			else
			{
				mTimeEnergyRefilled = Tools.GetCurrentTime().AddMinutes(minutesToRegenerateRange);
			}
		}

		// Listeners receive the remaining energy, not the amount spent.
		if (onEnergySpent != null)
		{
			onEnergySpent(energy);
		}

		return true;
	}

	public bool CanSpendEnergy(int amount)
	{
		return amount <= energy;
	}
	
	/// <summary>
	/// Mirrors SpendEnergy for confidence, with its own regeneration, deadline and event.
	/// </summary>
	public bool SpendConfidence(int amount)
	{
		if (amount > confidence)
		{
			if (RunningLowUI.Instance != null)
			{
				RunningLowUI.Instance.DisplayRunningLow(RunningLowUI.RunningLowType.Confidence, amount - confidence);
			}
			return false;
		}
		
		if (confidence == maxConfidence && RegeneratePlayerStats.Instance != null && RegeneratePlayerStats.Instance.confidenceRegen != null)
		{
			RegeneratePlayerStats.Instance.confidenceRegen.ResetNextUpdate();
		}

		confidence -= amount;

		if (HUDController.Instance)
		{
			HUDController.Instance.UpdateHUDData(HUDController.HUDDataValue.Confidence);
		}

		if (RegeneratePlayerStats.Instance != null)
		{
			float minutesToRegenerateRange = RegeneratePlayerStats.Instance.confidenceRegen.GetMinutesToRegenerateRange(amount);
			if (mTimeConfidenceRefilled.HasValue)
			{
				mTimeConfidenceRefilled = mTimeConfidenceRefilled.Value.AddMinutes(minutesToRegenerateRange);
			}
			else
			{
				mTimeConfidenceRefilled = Tools.GetCurrentTime().AddMinutes(minutesToRegenerateRange);
			}
		}

		if (onConfidenceSpent != null)
		{
			onConfidenceSpent(confidence);
		}

		return true;
	}

	/// <summary>
	/// Unlike energy and confidence, a shortfall shows no prompt; success also advances the
	/// shopaholic achievement by the amount spent.
	/// </summary>
	public bool SpendCoins(int amount)
	{
		if (CanSpendCoins(amount))
		{
			coins -= amount;
			if (HUDController.Instance)
			{
				HUDController.Instance.UpdateHUDData(HUDController.HUDDataValue.Coins);
			}
			Achievement.Advance<ACShopaholic>(amount);
			return true;
		}
		return false;
	}

	public bool CanSpendCoins(int amount)
	{
		return amount <= coins;
	}

	public bool SpendDiamonds(int amount)
	{
		if (CanSpendDiamonds(amount))
		{
			diamonds -= amount;
			if (HUDController.Instance)
			{
				HUDController.Instance.UpdateHUDData(HUDController.HUDDataValue.Diamonds);
			}
			return true;
		}
		return false;
	}
	
	public bool CanSpendDiamonds(int amount)
	{
		return amount <= diamonds;
	}

	/// <summary>
	/// Sums the cached follower lists of two networks; a missing network instance logs a warning
	/// and counts as zero.
	/// </summary>
	public int followers
	{
		get {
			int followerCnt = 0;
			if(FacebookNetwork.Instance!=null)
			{
				if(FacebookNetwork.Instance.cachedFollowers != null)
				{
					followerCnt += FacebookNetwork.Instance.cachedFollowers.Count;
				}
			}
			else
			{						
				Debug.LogWarning("NULL FacebookNetwork.Instance.  Check: " + Tools.GetHierarchy(this.gameObject));				
			}	
			
			if(LanvoNoNetwork.Instance!=null)
			{
				if(LanvoNoNetwork.Instance.cachedFollowers != null)
				{
					followerCnt += LanvoNoNetwork.Instance.cachedFollowers.Count;
				}
			}
			else
			{						
				Debug.LogWarning("NULL LanvoNoNetwork.Instance.  Check: " + Tools.GetHierarchy(this.gameObject));				
			}				
			
			return followerCnt;
		}
	}

	/// <summary>
	/// Cumulative XP threshold for a level index: negative gives 0, and past the table gives the
	/// last row's 94200.
	/// </summary>
	public int XPForLevelIndex(int levelIndex)
	{
		if (levelIndex < 0)
		{
			return 0;
		}
		else if (levelIndex < mLevels.Count)
		{
			return mLevels[levelIndex].totalExp;
		}
		return mLevels[mLevels.Count - 1].totalExp;
	}

	/// <summary>
	/// Index 0 and negatives return null; indexes past the table reuse the last row's rank key.
	/// </summary>
	public LocalizationKey RankForLevelIndex(int levelIndex)
	{
		LocalizationKey rank = null;
		if (levelIndex > 0)
		{
			rank = new LocalizationKey();
			if (rank != null)
			{
				if (levelIndex < mLevels.Count)
				{
					rank.key = mLevels[levelIndex].rank;
				}
				else
				{
					rank.key = mLevels[mLevels.Count - 1].rank;
				}
			}
		}
		return rank;
	}
	
	/// <summary>
	/// Level numbers start at 1 and indexes at 0, so level 1 is index 0.
	/// </summary>
	public static int LevelToLevelIndex(int level)
	{
		return (level - 1);
	}
	
	public static int LevelIndexToLevel(int levelIndex)
	{
		return (levelIndex + 1);
	}

	/// <summary>
	/// Digit d of a number is written as text[d]; the ten entries must stay distinct for Decript to
	/// reverse it.
	/// </summary>
	static string[] text = new string[] { "q", "w", "e", "r", "t", "y", "u", "i", "o", "p" };
	/// <summary>
	/// Working values are kept in static fields, so they are shared by every call and hold the last
	/// result afterwards.
	/// </summary>
	static string tmp = string.Empty;
	static int index = 0;
	static string encriptedValue = string.Empty;
	static int decriptedValue = 0;

	/// <summary>
	/// Works on the decimal text one digit at a time. A negative value puts a minus sign in that
	/// text, which Convert.ToInt32 cannot parse, so inputs must be zero or positive.
	/// </summary>
	public static string Encript(int value)
	{
		tmp = value.ToString();
		encriptedValue = string.Empty;

		for (int i = 0; i < tmp.Length; i++)
		{
			index = Convert.ToInt32(tmp.Substring(i, 1));
			encriptedValue += text[index];
		}

		return encriptedValue;
	}

	/// <summary>
	/// Each character is matched against the table and replaced by its position; characters not in
	/// the table are skipped. If none match, the digit string stays empty and Convert.ToInt32
	/// throws FormatException.
	/// </summary>
	public static int Decript(string value)
	{
		tmp = string.Empty;

		for (int i = 0; i < value.Length; i++)
		{
			for (int j = 0; j < text.Length; j++)
			{
				if (value.Substring(i, 1).Equals(text[j]))
				{
					tmp += j.ToString();
					break;
				}
			}
		}

		decriptedValue = Convert.ToInt32(tmp);

		return decriptedValue;
	}

	public void checkCoins()
	{
	}

	public void checkDiamonds()
	{
	}
}
